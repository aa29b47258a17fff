using System;
using System.IO;
using Auth;
using Game3;
using javax.microedition.lcdui;
using Library;
using network;

namespace effect
{
	/// <summary>
	/// Animation whose picture and frames the server sends (message 122, types 2 and 3) and that
	/// the server or a boss skill then plays at a map position (type 1). The frame data is laid out
	/// like a big boss's: parts cut from the one image, frames that place parts, and the order the
	/// frames play in. An effect asked for before both have arrived waits, see b() and c().
	/// </summary>
	public class EffAuto : Effect
	{
		/// <summary>
		/// Image and frame data per effect id. Either may still be missing.
		/// </summary>
		private sealed class Template
		{
			public Image Image;

			public BossPart[] Parts;

			public BossMove[] Frames;

			public short[] Sequence;

			public bool IsReady
			{
				get
				{
					return this.Image != null && this.Frames != null && this.Frames.Length > 0;
				}
			}
		}

		private static KeyedTable<int, Template> templates = new KeyedTable<int, Template>();

		/// <summary>
		/// Effects asked for before their template was complete.
		/// </summary>
		private static ElementVector<EffAuto> waiting = new ElementVector<EffAuto>();

		/// <summary>
		/// How long a waiting effect is kept, in milliseconds.
		/// </summary>
		private const long WaitLimit = 5000L;

		private Template template;

		private int x;

		private int y;

		private int loopCount;

		private int direction;

		/// <summary>
		/// 0 plays loopCount passes; otherwise the effect cycles until this time (milliseconds).
		/// </summary>
		private long endTime;

		private int seconds;

		private long requestedAt;

		private int step;

		private static long NowMillis()
		{
			return (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		}

		private static Template Get(int id)
		{
			Template t = templates.get(id);
			if (t == null)
			{
				t = new Template();
				templates.put(id, t);
			}
			return t;
		}

		/// <summary>
		/// Plays effect id at (x, y): loop passes through its frames, or, when seconds is above 0,
		/// for that many seconds. direction -1 mirrors it.
		/// </summary>
		public static void add(short id, int x, int y, int loop, int seconds, int direction)
		{
			EffAuto eff = new EffAuto();
			eff.x = x;
			eff.y = y;
			eff.loopCount = loop;
			eff.seconds = seconds;
			eff.direction = direction;
			eff.template = Get(id);
			eff.requestedAt = NowMillis();
			if (eff.template.IsReady)
			{
				eff.Start();
			}
			else
			{
				waiting.addElement(eff);
			}
		}

		/// <summary>
		/// Stores the frame data of effect id: a byte part count, per part a byte (unused) and the
		/// unsigned bytes x, y, width, height of its region in the image; a short frame count, per
		/// frame a byte step count and per step the shorts dx, dy and the byte part index; then a
		/// short count of frame indices giving the play order. Null data leaves the effect without
		/// frames.
		/// </summary>
		public static void add(short id, byte[] data)
		{
			Template t = Get(id);
			if (data == null)
			{
				return;
			}
			MyDataInputStream dis = new MyDataInputStream(new MemoryStream(data));
			BossPart[] parts = new BossPart[dis.readByte()];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = new BossPart();
				dis.readByte();
				parts[i].x = dis.readUnsignedByte();
				parts[i].y = dis.readUnsignedByte();
				parts[i].width = dis.readUnsignedByte();
				parts[i].height = dis.readUnsignedByte();
			}
			BossMove[] frames = new BossMove[dis.readShort()];
			for (int i = 0; i < frames.Length; i++)
			{
				frames[i] = new BossMove();
				int steps = dis.readByte();
				frames[i].partX = new short[steps];
				frames[i].partY = new short[steps];
				frames[i].partIndex = new sbyte[steps];
				for (int k = 0; k < steps; k++)
				{
					frames[i].partX[k] = dis.readShort();
					frames[i].partY[k] = dis.readShort();
					frames[i].partIndex[k] = dis.readByte();
				}
			}
			short[] sequence = new short[dis.readShort()];
			for (int i = 0; i < sequence.Length; i++)
			{
				sequence[i] = dis.readShort();
			}
			t.Parts = parts;
			t.Frames = frames;
			t.Sequence = sequence;
		}

		/// <summary>
		/// Stores the image of effect id. The id travels as an unsigned byte, so it is read back
		/// from the signed value.
		/// </summary>
		public static void a(sbyte id, byte[] data)
		{
			Get(id & 0xff).Image = MessageHandler.createImage(data);
		}

		/// <summary>
		/// Starts the waiting effects whose template is now complete.
		/// </summary>
		public static void b()
		{
			for (int i = waiting.size() - 1; i >= 0; i--)
			{
				EffAuto eff = waiting.elementAt(i);
				if (eff.template.IsReady)
				{
					waiting.removeElementAt(i);
					eff.Start();
				}
			}
		}

		/// <summary>
		/// Drops the waiting effects whose template has not come within WaitLimit.
		/// </summary>
		public static void c()
		{
			long now = NowMillis();
			for (int i = waiting.size() - 1; i >= 0; i--)
			{
				if (now - waiting.elementAt(i).requestedAt > WaitLimit)
				{
					waiting.removeElementAt(i);
				}
			}
		}

		private void Start()
		{
			if (this.seconds > 0)
			{
				this.endTime = NowMillis() + this.seconds * 1000L;
			}
			Effect.ActiveEffects.addElement(this);
		}

		private int FrameCount
		{
			get
			{
				return this.template.Sequence.Length > 0 ? this.template.Sequence.Length : this.template.Frames.Length;
			}
		}

		public override void update()
		{
			if (++this.step >= this.FrameCount)
			{
				this.step = 0;
				if (this.endTime == 0L && --this.loopCount <= 0)
				{
					Effect.ActiveEffects.removeElement(this);
					return;
				}
			}
			if (this.endTime != 0L && NowMillis() > this.endTime)
			{
				Effect.ActiveEffects.removeElement(this);
			}
		}

		/// <summary>
		/// Places each part of the current frame at its offset; mirrored effects flip the parts and
		/// the x offsets, anchored top-right instead of top-left.
		/// </summary>
		public override void paint(mGraphics g)
		{
			if (!CCanvas.IsPointInView(this.x, this.y))
			{
				return;
			}
			int frameIndex = this.template.Sequence.Length > 0 ? this.template.Sequence[this.step] : this.step;
			BossMove frame = this.template.Frames[frameIndex];
			for (int k = 0; k < frame.partX.Length; k++)
			{
				BossPart part = this.template.Parts[frame.partIndex[k]];
				if (this.direction >= 0)
				{
					g.drawRegion(this.template.Image, part.x, part.y, part.width, part.height, 0, this.x + frame.partX[k], this.y + frame.partY[k], 20);
				}
				else
				{
					g.drawRegion(this.template.Image, part.x, part.y, part.width, part.height, 2, this.x - frame.partX[k], this.y + frame.partY[k], 24);
				}
			}
		}
	}
}
