/*
 * Resolves an image id to pixels: if FrameData gives a region that fits one of the loaded Sheets,
 * Draw cuts it from that sheet. Otherwise Draw uses a per-id cache entry, filled from the record
 * store, by StoreImage, or after the id is passed to SendIntOpMinus115. IsReady and Draw share
 * GetOrLoad and RetryIfStale and stamp drawnAt, which PruneExpired uses to drop idle entries.
 * Initialize and LoadImages must run first, because HasSheetRegion indexes FrameData and Sheets
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Auth;
using Library;
using Game3;
using network;
using javax.microedition.lcdui;

namespace model
{
	public sealed class BigImage
	{
		private static KeyedTable<int, ImageCacheEntry> Cache = new KeyedTable<int, ImageCacheEntry>();

		/// <summary>
		/// One row per id: sheet index, then the x, y, width and height passed to drawRegion.
		/// </summary>
		public static int[][] FrameData;

		private static Image[] Sheets;

		private static long NowMillis()
		{
			// Converts 100 ns DateTime ticks to milliseconds counted from the Unix epoch; drawnAt
			// and requestedAt use this scale.
			return (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		}

		public static void PruneExpired()
		{
		    try {
                // Keys are collected first and removed after the loop, so the table is not changed
                // while its enumerator runs; 180000 ms is three minutes since the last stamp, and
                // any exception ends the prune silently.
                List<int> expired = new List<int>();
                var keys = Cache.keys();
                while (keys.MoveNext()) {
                    int key = keys.Current.Key;
                    var entry = Cache.get(key);
                    if (NowMillis() - entry.drawnAt > 180000L) {
                        expired.Add(key);
                    }
                }
                foreach (int key in expired) {
                    Cache.remove(key);
                }
            } catch (Exception) {
            }
		}

		public static void ClearImages()
		{
			  Sheets = null;
              System.GC.Collect();
		}

		public static void LoadImages()
		{
			// Old sheets are released and collected before the new ones load; column 0 of
			// FrameData picks one of these five, index 0 to 4.
			Sheets = null;
            System.GC.Collect();
			Sheets = new Image[]
			{
				CCanvas.loadImage("/img/Big0.png"),
				CCanvas.loadImage("/img/Big1.png"),
				CCanvas.loadImage("/img/Big2.png"),
				CCanvas.loadImage("/img/Big3.png"),
				CCanvas.loadImage("/img/Big4.png")
			};
		}

        public static void Initialize() {
            LoadFrameData();
        }

		private static void LoadFrameData()
		{
			try
			{
				MyDataInputStream myDataInputStream = new MyDataInputStream(new MemoryStream(Rms.loadRMS("nj_image")));
				// Record layout is a short row count, then one unsigned byte and four shorts (9
				// bytes) per row; on a read error the trace is written and FrameData may be left
				// incomplete.
				short num = myDataInputStream.readShort();
				FrameData = new int[num][];
				for (int i = 0; i < num; i++)
				{
					FrameData[i] = new int[5];
				}
				for (int j = 0; j < num; j++)
				{
					FrameData[j][0] = myDataInputStream.readUnsignedByte();
					FrameData[j][1] = myDataInputStream.readShort();
					FrameData[j][2] = myDataInputStream.readShort();
					FrameData[j][3] = myDataInputStream.readShort();
					FrameData[j][4] = myDataInputStream.readShort();
				}
			}
			catch (Exception exception)
			{
                SupportClass.WriteStackTrace(exception);
			}
		}

		public static void StoreImage(int id, byte[] data)
		{
			ImageCacheEntry entry;
			if ((entry = Cache.get(id)) == null)
			{
				entry = new ImageCacheEntry();
				Cache.put(id, entry);
			}
			entry.image = MessageHandler.createImage(data);
			if (GameMidlet.Mode != 1)
			{
				// Saved under the id's decimal string, the key GetOrLoad reads back, except when
				// GameMidlet.Mode is 1.
				Rms.saveRMS(Convert.ToString(id), data);
			}
		}

		private static bool HasSheetRegion(int id)
		{
			if (id >= FrameData.Length)
			{
				return false;
			}
			Image sheet = Sheets[FrameData[id][0]];
			int width = mGraphics.getWidth(sheet);
			int height = mGraphics.getHeight(sheet);
			return FrameData[id][1] < width && FrameData[id][3] < width && FrameData[id][2] < height && FrameData[id][4] < height;
		}

		private static void RequestImage(ImageCacheEntry entry, int id)
		{
			entry.requestedAt = NowMillis();
			GameService.GetInstance().SendIntOpMinus115(id);
		}

		private static ImageCacheEntry GetOrLoad(int id, out bool created)
		{
			ImageCacheEntry entry = Cache.get(id);
			created = entry == null;
			if (created)
			{
				entry = new ImageCacheEntry();
				Cache.put(id, entry);
				entry.image = MessageHandler.createImage(Rms.loadRMS(Convert.ToString(id)));
				// A request goes out only when the stored bytes yield no image.
				if (entry.image == null)
				{
					RequestImage(entry, id);
				}
			}
			return entry;
		}

		private static bool RetryIfStale(ImageCacheEntry entry, int id)
		{
			// Re-requests at most once per 60000 ms while the entry still has no image.
			if (entry.image == null && NowMillis() - entry.requestedAt > 60000L)
			{
				RequestImage(entry, id);
				return true;
			}
			return false;
		}

		public static bool IsReady(int id)
		{
			if (HasSheetRegion(id))
			{
				return true;
			}
			bool created;
			ImageCacheEntry entry = GetOrLoad(id, out created);
			entry.drawnAt = NowMillis();
			// A just-created entry reports not ready even if the record store supplied its image;
			// the next call sees it.
			if (created)
			{
				return false;
			}
			if (entry.image != null)
			{
				return true;
			}
			return !RetryIfStale(entry, id);
		}

        public static int GetDuration(int id)
        {
            return FrameData[id][4];
        }

		public static void Draw(mGraphics g, int id, int x, int y, int transform, int anchor)
		{
			if (HasSheetRegion(id))
			{
				g.drawRegion(Sheets[FrameData[id][0]], FrameData[id][1], FrameData[id][2], FrameData[id][3], FrameData[id][4], transform, x, y, anchor);
				return;
			}
			bool created;
			ImageCacheEntry entry = GetOrLoad(id, out created);
			// A new entry already made any needed request in GetOrLoad, so only existing entries
			// are retried.
			if (!created)
			{
				RetryIfStale(entry, id);
			}
			if (entry.image != null)
			{
				g.drawRegion(entry.image, 0, 0, mGraphics.getWidth(entry.image), mGraphics.getHeight(entry.image), transform, x, y, anchor);
			}
			entry.drawnAt = NowMillis();
		}
	}
}
