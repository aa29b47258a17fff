/*
 * Wraps a Graphics so game code works in logical pixels: each position and size passed in is
 * multiplied by the shared static zoomLevel, and each clip, translation or image size read back is
 * divided by it. TCanvas sets zoomLevel while content loads, and CRes.resetTranslate relies on
 * these scaled reads to undo a translation. Colors, arc angles, transforms and anchors pass
 * through unscaled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using javax.microedition.lcdui;
using Game3;

namespace Library
{
	public class mGraphics
	{
		public mGraphics(Graphics g)
		{
			this.BaseGraphics = g;
			// Line thickness is fixed from zoomLevel when the wrapper is built, 1 at zoom 1 and 2
			// otherwise; a later change to zoomLevel does not update it.
			if (mGraphics.zoomLevel == 1)
			{
				this.BaseGraphics.thickness = 1;
				return;
			}
			this.BaseGraphics.thickness = 2;
		}

		public virtual int ClipHeight
		{
			get
			{
				// Integer division truncates, e.g. an underlying clip of 641 pixels at zoom 2
				// reads as 320.
				return this.BaseGraphics.ClipHeight / mGraphics.zoomLevel;
			}
		}

		public virtual int ClipWidth
		{
			get
			{
				return this.BaseGraphics.ClipWidth / mGraphics.zoomLevel;
			}
		}

		public virtual int ClipX
		{
			get
			{
				return this.BaseGraphics.ClipX / mGraphics.zoomLevel;
			}
		}

		public virtual int ClipY
		{
			get
			{
				return this.BaseGraphics.ClipY / mGraphics.zoomLevel;
			}
		}

		public virtual int TranslateX
		{
			get
			{
				return this.BaseGraphics.TranslateX / mGraphics.zoomLevel;
			}
		}

		public virtual int TranslateY
		{
			get
			{
				return this.BaseGraphics.TranslateY / mGraphics.zoomLevel;
			}
		}

		public static int getWidth(Image img)
		{
			int result;
			if (img == null)
			{
				// A null image measures 0 wide and 0 high instead of failing.
				result = 0;
			}
			else
			{
				result = img.Width / mGraphics.zoomLevel;
			}
			return result;
		}

		public static int getHeight(Image img)
		{
			int result;
			if (img == null)
			{
				result = 0;
			}
			else
			{
				result = img.Height / mGraphics.zoomLevel;
			}
			return result;
		}

		public virtual void drawArc(int x, int y, int w, int h, int color, int stArg, int edArg)
		{
			this.BaseGraphics.setColor(color);
			// Only the box is scaled; the start and end angles are passed as given.
			this.BaseGraphics.drawArc(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel, stArg, edArg);
		}

		public virtual void drawImage(Image img)
		{
			// Draws with no position argument and no zoom scaling.
			this.BaseGraphics.drawImage(img);
		}

		public virtual void drawImage(Image img, int x, int y, int anchor)
		{
			this.BaseGraphics.drawImage(img, x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, anchor);
		}

		public virtual void drawLine(int x1, int y1, int x2, int y2)
		{
			this.BaseGraphics.drawLine(x1 * mGraphics.zoomLevel, y1 * mGraphics.zoomLevel, x2 * mGraphics.zoomLevel, y2 * mGraphics.zoomLevel);
		}

		public virtual void drawRect(int x, int y, int w, int h)
		{
			this.BaseGraphics.drawRect(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel);
		}

		public virtual void drawRegion(Image img, int xc, int yc, int wc, int hc, int transform, int x, int y, int anchor)
		{
			// Both the source rectangle inside the image and the target point are multiplied, so
			// region coordinates are given in logical units of the image.
			this.BaseGraphics.drawRegion(img, xc * mGraphics.zoomLevel, yc * mGraphics.zoomLevel, wc * mGraphics.zoomLevel, hc * mGraphics.zoomLevel, transform, x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, anchor);
		}

		public virtual void drawRoundRect(int x, int y, int w, int h, int rx, int ry)
		{
			this.BaseGraphics.drawRoundRect(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel, rx * mGraphics.zoomLevel, ry * mGraphics.zoomLevel);
		}

		public virtual void drawString(string s, int x, int y, int anchor, TemFont font)
		{
			// Only the position is scaled; the glyph size comes from the TemFont.
			this.BaseGraphics.drawString(s, x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, anchor, font);
		}

		public virtual void fillRect(int x, int y, int w, int h)
		{
			this.BaseGraphics.fillRect(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel);
		}

		public virtual void fillRoundRect(int x, int y, int w, int h, int rx, int ry)
		{
			this.BaseGraphics.fillRoundRect(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel, rx * mGraphics.zoomLevel, ry * mGraphics.zoomLevel);
		}

		public virtual void setClip(int x, int y, int w, int h)
		{
			this.BaseGraphics.setClip(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel);
		}

		public virtual void setColor(int color)
		{
			this.BaseGraphics.setColor(color);
		}

		public virtual void setColor(int red, int green, int blue)
		{
			this.BaseGraphics.setColor(red, green, blue);
		}

		public virtual void translate(int x, int y)
		{
			this.BaseGraphics.translate(x * mGraphics.zoomLevel, y * mGraphics.zoomLevel);
		}

		/// <summary>
		/// Anchor values are distinct single bits, so a vertical and a horizontal anchor can be
		/// OR-ed together; SOLID and DOTTED are line styles, not anchors.
		/// </summary>
		public const int BASELINE = 64;

		public const int BOTTOM = 32;

		public const int DOTTED = 1;

		public const int HCENTER = 1;

		public const int LEFT = 4;

		public const int RIGHT = 8;

		public const int SOLID = 0;

		public const int TOP = 16;

		public const int VCENTER = 2;

		public Graphics BaseGraphics;

		/// <summary>
		/// Shared by every mGraphics and by TCanvas input handling; 1 until TCanvas.checkZoomLevel
		/// changes it.
		/// </summary>
		public static int zoomLevel = 1;
	}
}
