/*
 * Adapts MIDP-style 2D drawing calls to an XNA SpriteBatch, keeping a running translation and a
 * clip rectangle stored in device pixels. Each draw call adds the translation, then trims its
 * target rectangle or line to the clip before queuing it on the batch. Lines and filled rectangles
 * stretch a 1x1 white texture, while rounded rectangles and arcs are rasterised into a fresh
 * texture on every call. Begin must be called before any draw and End after, because every draw
 * goes through the same SpriteBatch; Begin also resets translation and clip.
 */
using System;

using Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Game3;
using javax.microedition.lcdui.game;

namespace javax.microedition.lcdui
{
	public class Graphics
	{
		/// <summary>
		/// Used as the line height in drawLine and as the ring width of round rectangles and arcs;
		/// it is public, so a change applies to the next draw.
		/// </summary>
		public int thickness = 2;

		/// <summary>
		/// These are bit flags; drawImage and drawRegion switch on their sums, e.g. 20 is TOP|LEFT,
		/// 3 is HCENTER|VCENTER and 40 is BOTTOM|RIGHT.
		/// </summary>
		public const int BASELINE = 64;
		public const int BOTTOM = 32;
		public const int DOTTED = 1;
		public const int HCENTER = 1;
		public const int VCENTER = 2;
		public const int LEFT = 4;
		public const int RIGHT = 8;
		public const int TOP = 16;
		public const int SOLID = 0;

		GraphicsDevice graphics;
		SpriteBatch canvas;
		Color currColor;
		Texture2D pixel;
		RasterizerState scissorState = new RasterizerState { ScissorTestEnable = true };
		short maxWidth, maxHeight;
		int transX, transY;
		/// <summary>
		/// Stored with the translation already added. clipped is set false only in the constructor,
		/// so once any clip is set, draws keep testing against it.
		/// </summary>
		Rectangle clip;
		bool clipped;
		short clipX1, clipY1;
		int clipX2, clipY2;
		/// <summary>
		/// Scratch values shared by clipRect and setClip; they hold nothing between calls.
		/// </summary>
		int translatedX1, translatedY1;
		int translatedX2, translatedY2;

		public Graphics (GraphicsDevice graphics)
		{
			// Masking with short.MaxValue keeps the low 15 bits, so the stored size is never
			// negative.
			maxWidth = (short)(graphics.Viewport.Width & short.MaxValue);
			maxHeight = (short)(graphics.Viewport.Height & short.MaxValue);

			this.clipped = false;
			this.clip = new Rectangle (0, 0, maxWidth, maxHeight);
			this.currColor = Color.Black;

			this.graphics = graphics;
			this.canvas = new SpriteBatch (graphics);
			pixel = new Texture2D (graphics, 1, 1, false, SurfaceFormat.Color);
			pixel.SetData (new Color[] { Color.White });

			reset ();
		}

		private void reset ()
		{
			this.transX = this.transY = 0;
			this.setClip (0, 0, maxWidth, maxHeight);
		}

		public virtual void Begin ()
		{
			reset ();
			this.canvas.Begin ();
		}

		public virtual void End ()
		{
			this.canvas.End ();
			GC.Collect ();
		}

		public virtual void ResetTarget ()
		{
			graphics.SetRenderTarget (null);
		}

		/// <summary>
		/// Reads 0xRRGGBB and ignores the top byte, so the colour is always opaque; 0x336699 gives
		/// (51, 102, 153).
		/// </summary>
		public virtual void setColor (int color)
		{
			currColor = new Color ((color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF);
		}

		public virtual void setColor (int red, int green, int blue)
		{
			if (red < 0 || red > 255 || green < 0 || green > 255 || blue < 0 || blue > 255) {
				throw new System.ArgumentOutOfRangeException ("Value out of range");
			}
			currColor = new Color (red, green, blue);
		}

		/// <summary>
		/// Adds to the current offset and touches neither the stored clip nor anything already
		/// drawn.
		/// </summary>
		public virtual void translate (int x, int y)
		{
			transX += x;
			transY += y;
		}

		/// <summary>
		/// Narrows the current clip to its intersection with the translated rectangle. With clip
		/// (0,0,240,320) and no translation, clipRect(10,20,100,50) moves clip.X to 10 and clip.Y
		/// to 20, cuts the right and bottom edges to 110 and 70, and leaves width 100 and height
		/// 50.
		/// </summary>
		public void clipRect (int x, int y, int width, int height)
		{
			if (width <= 0 || height <= 0) {
				clip.Width = 0;
				clip.Height = 0;
				clipped = true;
				return;
			}

			translatedX1 = x + transX;
			translatedY1 = y + transY;

			// A negative sum while x and transX are both non-negative can only come from int
			// overflow, so it is pushed to the far edge instead of zero.
			if (translatedX1 < 0) {
				translatedX1 = x < 0 || transX < 0 ? 0 : maxWidth;
			}
			if (translatedY1 < 0) {
				translatedY1 = y < 0 || transY < 0 ? 0 : maxHeight;
			}

			clipX2 = clip.X + clip.Width;
			clipY2 = clip.Y + clip.Height;

			// The new rectangle starts past the current clip's far edge, so the intersection is
			// empty.
			if (clipX2 < translatedX1 || clipY2 < translatedY1) {
				clip.Width = 0;
				clip.Height = 0;
				clipped = true;
				return;
			}

			if (translatedX1 > clip.X) {
				clip.X = (short)(translatedX1 & short.MaxValue);
				clipped = true;
			}
			if (translatedY1 > clip.Y) {
				clip.Y = (short)(translatedY1 & short.MaxValue);
				clipped = true;
			}

			// Far corner computed from the raw inputs again, with the same overflow rule as the
			// near corner.
			translatedX2 = x + transX + width;
			translatedY2 = y + transY + height;

			if (translatedX2 < 0) {
				translatedX2 = x < 0 || transX < 0 ? 0 : maxWidth;
			}
			if (translatedY2 < 0) {
				translatedY2 = y < 0 || transY < 0 ? 0 : maxHeight;
			}

			if (translatedX2 < clip.X || translatedY2 < clip.Y) {
				clip.Width = 0;
				clip.Height = 0;
				clipped = true;
				return;
			}

			if (translatedX2 <= clipX2) {
				clipX2 = translatedX2;
				clipped = true;
			}
			if (translatedY2 <= clipY2) {
				clipY2 = translatedY2;
				clipped = true;
			}

			// clipX2 and clipY2 are absolute right and bottom edges at this point; subtracting the
			// new origin turns them into a width and height.
			if (clipped) {
				clipX2 -= clip.X;
				clipY2 -= clip.Y;
				clip.Width = (short)(clipX2 <= 0 ? 0 : clipX2 & short.MaxValue);
				clip.Height = (short)(clipY2 <= 0 ? 0 : clipY2 & short.MaxValue);
			}
		}

		/// <summary>
		/// Replaces the clip outright instead of intersecting it, and limits it to the viewport.
		/// reset calls it with the full viewport after clearing the translation.
		/// </summary>
		public void setClip (int x, int y, int width, int height)
		{
			if (width <= 0 || height <= 0) {
				clip.X = clip.Y = clip.Width = clip.Height = 0;
				clipped = true;
				return;
			}

			translatedX1 = x + transX;
			translatedY1 = y + transY;

			if (translatedX1 < 0) {
				translatedX1 = x < 0 || transX < 0 ? 0 : maxWidth;
			}
			if (translatedY1 < 0) {
				translatedY1 = y < 0 || transY < 0 ? 0 : maxHeight;
			}

			clipX1 = (short)(translatedX1 & short.MaxValue);
			clipY1 = (short)(translatedY1 & short.MaxValue);

			// A start at or beyond the viewport's right or bottom edge leaves nothing visible.
			if (translatedX1 >= maxWidth || translatedY1 >= maxHeight) {
				clip.X = clip.Y = clip.Width = clip.Height = 0;
				clipped = true;
				return;
			}

			clip.X = clipX1;
			clip.Y = clipY1;

			translatedX2 = x + transX + width;
			translatedY2 = y + transY + height;

			if (translatedX2 < 0) {
				translatedX2 = x < 0 || transX < 0 ? 0 : maxWidth;
			}
			if (translatedY2 < 0) {
				translatedY2 = y < 0 || transY < 0 ? 0 : maxHeight;
			}

			// The subtraction binds before the mask, so the width is (x2 - x1) & 0x7FFF.
			clip.Width = (short)(translatedX2 - clipX1 & short.MaxValue);
			clip.Height = (short)(translatedY2 - clipY1 & short.MaxValue);

			if (clip.Width > maxWidth) {
				clip.Width = maxWidth;
			}
			if (clip.Height > maxHeight) {
				clip.Height = maxHeight;
			}
			// clipped is only ever set true here, never cleared, even when the clip covers the
			// whole viewport.
			if (clip.X > 0 || clip.Y > 0 || clip.Width < maxWidth || clip.Height < maxHeight) {
				clipped = true;
			}
		}

		/// <summary>
		/// Reported in the caller's coordinates, so the translation is taken back out.
		/// </summary>
		public virtual int ClipX {
			get {
				return clip.X - transX;
			}
		}

		public virtual int ClipY {
			get {
				return clip.Y - transY;
			}
		}

		public virtual int ClipWidth {
			get {
				return clip.Width;
			}
		}

		public virtual int ClipHeight {
			get {
				return clip.Height;
			}
		}

		public virtual int TranslateX {
			get {
				return transX;
			}
		}

		public virtual int TranslateY {
			get {
				return transY;
			}
		}

		/// <summary>
		/// Outcode of a point against the clip: bit 1 left of it, 2 right of it, 4 above it, 8
		/// below it. A point exactly on the right or bottom edge counts as inside.
		/// </summary>
		int encode (int x, int y)
		{
			int code = 0;

			if (x < clip.X)
				code |= 0x1;
			if (x > clip.X + clip.Width)
				code |= 0x2;
			if (y < clip.Y)
				code |= 0x4;
			if (y > clip.Y + clip.Height)
				code |= 0x8;

			return code;
		}

		/// <summary>
		/// For a pixel in one of the four corner squares, each rx + thickness wide, returns the
		/// centre of that corner's ellipse; anywhere else it returns Vector2.Zero, which the caller
		/// reads as "not in a corner".
		/// </summary>
		public Vector2 Origin (int x, int y, int width, int height, int rx, int ry, int thickness)
		{
			if (x < rx + thickness) {
				if (y < ry + thickness) {
					return new Vector2 (rx + thickness, ry + thickness);
				} else if (y > height - ry - thickness) {
					return new Vector2 (rx + thickness, height - ry - thickness);
				}
			} else if (x > width - rx - thickness) {
				if (y < ry + thickness) {
					return new Vector2 (width - rx - thickness, ry + thickness);
				} else if (y > height - ry - thickness) {
					return new Vector2 (width - rx - thickness, height - ry - thickness);;
				}
			}
			return Vector2.Zero;
		}

		/// <summary>
		/// Builds a width by height texture in currColor. Outside the corners a pixel is set if
		/// fill is on or it lies within thickness of an edge. In the corners it is set inside the
		/// ellipse of radii rx + thickness, and for an outline only outside the smaller ellipse of
		/// radii rx.
		/// </summary>
		public virtual Texture2D CreateRoundedRectangleTexture (int width, int height, int rx, int ry, int thickness, bool fill)
		{
			Texture2D shape = new Texture2D (graphics, width, height, false, SurfaceFormat.Color);
			Color[] data = new Color[width * height];

			for (int w = 0; w < width; ++w) {
				for (int h = 0; h < height; ++h) {
					Vector2 or = Origin (w, h, width, height, rx, ry, thickness);
					if (or.Equals (Vector2.Zero)) {
						data [w + width * h] = fill || w < thickness || h < thickness || w > width - thickness || h > height - thickness ? currColor : Color.Transparent;
					} else {
						// Offsets from the corner centre to the pixel; the ellipse test squares
						// them, so the sign does not matter.
						float dx = or.X - w, dy = or.Y - h;
						float outer = (dx * dx) / (rx * rx) + (dy * dy) / (ry * ry) - 1;
						float inner = (dx * dx) / ((rx + thickness) * (rx + thickness)) + (dy * dy) / ((ry + thickness) * (ry + thickness)) - 1;
						data [w + width * h] = (fill ? inner <= 0 : outer >= 0 && inner <= 0) ? currColor : Color.Transparent;
					}
				}
			}
			shape.SetData (data);
			return shape;
		}

		public virtual Texture2D CreateArc (int width, int height, int stArg, int edArg, int thickness, bool fill)
		{
			Texture2D shape = new Texture2D (graphics, width, height, false, SurfaceFormat.Color);
			// The arc's ellipse is centred in the texture with radii of half the width and height,
			// using integer halving.
			int rx = width >> 1;
			int ry = height >> 1;
			Color[] data = new Color[width * height];

			for (int w = 0; w < width; ++w) {
				for (int h = 0; h < height; ++h) {
					// outer is at most 0 inside the full ellipse; inner is at least 0 outside the
					// ellipse shrunk by thickness, so an outline keeps the ring between them.
					float dx = rx - w, dy = ry - h;
					float outer = (dx * dx) / (rx * rx) + (dy * dy) / (ry * ry) - 1;
					float inner = (dx * dx) / ((rx - thickness) * (rx - thickness)) + (dy * dy) / ((ry - thickness) * (ry - thickness)) - 1;
					// Degrees counter-clockwise from the positive x axis, with screen y flipped,
					// so a pixel straight above the centre gives 90. The angle is moved by whole
					// turns into stArg..stArg + 360 before it is compared with edArg.
					int arg = (int)((Math.Atan2(ry - h, w - rx) * 180) / Math.PI);
					// With stArg 0, a pixel straight below the centre gives -90, which becomes
					// ((-90 % 360) + 360) % 360 = 270 and falls outside an edArg of 90.
					arg = ((arg - stArg) % 360 + 360) % 360 + stArg;
					data [w + width * h] = (fill ? outer <= 0 : outer <= 0 && inner >= 0) && arg >= stArg && arg <= edArg ? currColor : Color.Transparent;
				}
			}
			shape.SetData (data);
			return shape;
		}

		/// <summary>
		/// Adds the translation, trims the line to the clip, then draws it as the pixel texture
		/// stretched to the line's length and rotated to its angle.
		/// </summary>
		public virtual void drawLine (int x1, int y1, int x2, int y2)
		{
			x1 += transX;
			y1 += transY;
			x2 += transX;
			y2 += transY;

			if (clipped) {
				while (true) {
					int encode1, encode2;

					encode1 = encode (x1, y1);
					encode2 = encode (x2, y2);
					// Both ends are inside the clip, so the line is drawn as it is.
					if ((encode1 == 0) && (encode2 == 0)) {
						break;
					}
					// Both ends lie beyond the same clip edge, so no part of the line can be
					// visible.
					if ((encode1 & encode2) != 0) {
						return;
					}
					// The ends are swapped so that point 1 is always the outside one; only point 1
					// is moved toward the clip each pass.
					if (encode1 == 0) {
						int tmpX, tmpY;

						tmpX = x1;
						x1 = x2;
						x2 = tmpX;
						tmpY = y1;
						y1 = y2;
						y2 = tmpY;
						encode1 = encode2;
					}
					if ((encode1 & 0x1) != 0) {
						// Slides point 1 along the line to the clip edge by integer proportion.
						// From (-10,0) to (10,20) with clip.X 0, y1 grows by 10*20/20 = 10.
						y1 += (clip.X - x1) * (y2 - y1) / (x2 - x1);
						x1 = clip.X;
					}
					if ((encode1 & 0x2) != 0) {
						y1 += (clip.X + clip.Width - x1) * (y2 - y1) / (x2 - x1);
						x1 = clip.X + clip.Width;
					}
					if ((encode1 & 0x4) != 0) {
						x1 += (clip.Y - y1) * (x2 - x1) / (y2 - y1);
						y1 = clip.Y;
					}
					if ((encode1 & 0x8) != 0) {
						x1 += (clip.Y + clip.Height - y1) * (x2 - x1) / (y2 - y1);
						y1 = clip.Y + clip.Height;
					}
				}
			}
			Vector2 dx = new Vector2 (x1, y1);
			Vector2 dy = new Vector2 (x2, y2);
			float distance = Vector2.Distance (dx, dy);
			float angle = (float)Math.Atan2 (dy.Y - dx.Y, dy.X - dx.X);
			// The origin is the top-left of the pixel, so the thickness extends to one side of the
			// line and not about its centre.
			this.canvas.Draw (pixel, dx, null, currColor, angle, Vector2.Zero, new Vector2 (distance, thickness), SpriteEffects.None, 0);
		}

		/// <summary>
		/// Four lines through drawLine, each trimmed to the clip and drawn thickness pixels thick.
		/// </summary>
		public virtual void drawRect (int x, int y, int w, int h)
		{
			this.drawLine (x, y, x + w, y);
			this.drawLine (x + 1, y, x + 1, y + h);
			this.drawLine (x, y + h, x + w, y + h);
			this.drawLine (x + w, y, x + w, y + h);
		}

		public virtual void drawRoundRect (int x, int y, int w, int h, int rx, int ry)
		{
			x += transX;
			y += transY;
			Rectangle rect = new Rectangle (x, y, w, h);
			Vector2 pos;

			// Outside the clip nothing is drawn; a partial overlap is cut down to the visible
			// part.
			if (clipped && !clip.Contains (rect)) {
				if (!clip.Intersects (rect)) {
					return;
				}
				rect = Rectangle.Intersect (clip, rect);
			}

			// pos is where the visible part lands on screen; subtracting the shape's origin turns
			// rect into the source region inside the texture. For x = -10 and clip.X = 0, the
			// screen X is 0 and the source X is 10.
			pos = new Vector2 (rect.X, rect.Y);
			rect.X -= x;
			rect.Y -= y;

			// The texture is built at full size on each call and tinted white, so currColor from
			// the texture is kept as it is.
			this.canvas.Draw (CreateRoundedRectangleTexture (w, h, rx, ry, thickness, false), pos, rect, Color.White);
		}

		public virtual void drawArc (int x, int y, int w, int h, int stArg, int edArg)
		{
			x += transX;
			y += transY;
			Rectangle rect = new Rectangle (x, y, w, h);
			Vector2 pos;

			if (clipped && !clip.Contains (rect)) {
				if (!clip.Intersects (rect)) {
					return;
				}
				rect = Rectangle.Intersect (clip, rect);
			}

			pos = new Vector2 (rect.X, rect.Y);
			rect.X -= x;
			rect.Y -= y;

			this.canvas.Draw (CreateArc (w, h, stArg, edArg, thickness, false), pos, rect, Color.White);
		}

		public virtual void fillRect (int x, int y, int w, int h)
		{
			x += transX;
			y += transY;
			Rectangle rect = new Rectangle (x, y, w, h);

			if (clipped && !clip.Contains (rect)) {
				if (!clip.Intersects (rect)) {
					return;
				}
				rect = Rectangle.Intersect (clip, rect);
			}

			// Fills by stretching the 1x1 white texture over the clipped rectangle and tinting it
			// currColor.
			this.canvas.Draw (pixel, rect, null, currColor);
		}

		public virtual void fillRoundRect (int x, int y, int w, int h, int rx, int ry)
		{
			x += transX;
			y += transY;
			Rectangle rect = new Rectangle (x, y, w, h);
			Vector2 pos;

			if (clipped && !clip.Contains (rect)) {
				if (!clip.Intersects (rect)) {
					return;
				}
				rect = Rectangle.Intersect (clip, rect);
			}

			pos = new Vector2 (rect.X, rect.Y);
			rect.X -= x;
			rect.Y -= y;

			this.canvas.Draw (CreateRoundedRectangleTexture (w, h, rx, ry, thickness, true), pos, rect, Color.White);
		}

		public virtual void fillArc (int x, int y, int w, int h, int stArg, int edArg)
		{
			x += transX;
			y += transY;
			Rectangle rect = new Rectangle (x, y, w, h);
			Vector2 pos;

			if (clipped && !clip.Contains (rect)) {
				if (!clip.Intersects (rect)) {
					return;
				}
				rect = Rectangle.Intersect (clip, rect);
			}

			pos = new Vector2 (rect.X, rect.Y);
			rect.X -= x;
			rect.Y -= y;

			this.canvas.Draw (CreateArc (w, h, stArg, edArg, thickness, true), pos, rect, Color.White);
		}

		/// <summary>
		/// Stretches the image over the whole viewport, ignoring the translation and the clip.
		/// </summary>
		public virtual void drawImage (Image img)
		{
			this.canvas.Draw (img.Texture, new Rectangle (0, 0, maxWidth, maxHeight), null, Color.White);
		}

		public virtual void drawImage (Image img, int x, int y, int anchor)
		{
			if (img != null) {
				int w = img.Width, h = img.Height;
				// Sets how much to shift left and up from (x,y): the full width or height for
				// RIGHT or BOTTOM, half for the centres, and none for LEFT or TOP or any value not
				// listed.
				switch (anchor) {
				case 3:
					w >>= 1;
					h >>= 1;
					break;
				case 6:
					w = 0;
					h >>= 1;
					break;
				case 10:
					h >>= 1;
					break;
				case 17:
					w >>= 1;
					h = 0;
					break;
				case 20:
					w = 0;
					h = 0;
					break;
				case 24:
					h = 0;
					break;
				case 33:
					w >>= 1;
					break;
				case 36:
					w = 0;
					break;
				case 40:
					break;
				default:
					h = 0;
					w = 0;
					break;

				}
				x += -w + transX;
				y += -h + transY;
				Rectangle rect = new Rectangle (x, y, img.Width, img.Height);
				Vector2 pos;

				if (clipped && !clip.Contains (rect)) {
					if (!clip.Intersects (rect)) {
						return;
					}
					rect = Rectangle.Intersect (clip, rect);
				}
				pos = new Vector2 (rect.X, rect.Y);
				rect.X -= x;
				rect.Y -= y;

				this.canvas.Draw (img.Texture, pos, rect, Color.White);
			}
		}

		/// <summary>
		/// Copies lent ints starting at argb[off] into a new w by h texture, swapping red and blue
		/// for the texture's byte order. It then draws the texture trimmed to the clip like the
		/// other image calls.
		/// </summary>
		public virtual void drawRGB (int[] argb, int off, int lent, int x, int y, int w, int h, bool alpha)
		{
			if (argb != null) {
				Texture2D temp = new Texture2D (graphics, w, h, false, SurfaceFormat.Color);
				int[] pixels = new int[lent];
				for (int i = 0; i < lent; i++) {
					pixels [i] = Image.SwapRedBlue (argb [off + i]);
				}
				temp.SetData (pixels, 0, lent);
				Rectangle rect = new Rectangle (x + transX, y + transY, w, h);
				Vector2 pos;
				if (clipped && !clip.Contains (rect)) {
					if (!clip.Intersects (rect)) {
						return;
					}
					rect = Rectangle.Intersect (clip, rect);
				}
				pos = new Vector2 (rect.X, rect.Y);
				rect.X -= x + transX;
				rect.Y -= y + transY;

				this.canvas.Draw (temp, pos, rect, Color.White);
			}
		}

		public virtual void drawRegion (Image img, int xc, int yc, int wc, int hc, int xoay, int x, int y, int anchor)
		{
			if (img != null) {
				int w = wc, h = hc;
				// The four quarter-turn transforms swap the width and height of the region on
				// screen, so the anchor is worked out on the swapped size.
				switch (xoay) {
				case Sprite.TRANS_ROT90:
				case Sprite.TRANS_ROT270:
				case Sprite.TRANS_MIRROR_ROT270:
				case Sprite.TRANS_MIRROR_ROT90:
					w = hc;
					h = wc;
					break;

				}
				int wr = w, hr = h;
				switch (anchor) {
				case 3:
					wr >>= 1;
					hr >>= 1;
					break;
				case 6:
					wr = 0;
					hr >>= 1;
					break;
				case 10:
					hr >>= 1;
					break;
				case 17:
					wr >>= 1;
					hr = 0;
					break;
				case 20:
					wr = 0;
					hr = 0;
					break;
				case 24:
					hr = 0;
					break;
				case 33:
					wr >>= 1;
					break;
				case 36:
					wr = 0;
					break;
				case 40:
					break;
				default:
					hr = 0;
					wr = 0;
					break;
				}

				SpriteEffects flipMode = SpriteEffects.None;
				float angle = 0f;
				// Rotation is about the top-left corner. The wr and hr subtractions move the draw
				// point so the turned image still covers the area the anchor chose; a half turn
				// (3) moves it right and down by the full width and height.
				switch (xoay) {
				case 1:
					flipMode = SpriteEffects.FlipHorizontally;
					angle = (float)Math.PI;
					wr -= w;
					hr -= h;
					break;
				case 2:
					flipMode = SpriteEffects.FlipHorizontally;
					break;
				case 3:
					angle = (float)Math.PI;
					wr -= w;
					hr -= h;
					break;
				case 4:
					flipMode = SpriteEffects.FlipHorizontally;
					angle = (float)Math.PI + (float)(Math.PI / 2);
					hr -= h;
					break;
				case 5:
					angle = (float)(Math.PI / 2);
					wr -= w;
					break;
				case 6:
					angle = (float)Math.PI + (float)(Math.PI / 2);
					hr -= h;
					break;
				case 7:
					flipMode = SpriteEffects.FlipHorizontally;
					angle = (float)(Math.PI / 2);
					wr -= w;
					break;

				}
				x += -wr + transX;
				y += -hr + transY;

				// A turned image is trimmed to the clip by the scissor test.
				if (clipped && angle != 0f) {
					this.canvas.End ();
					graphics.ScissorRectangle = clip;
					// The scissor state is the only way this batch can trim a rotated sprite, so
					// it is flushed and restarted. It resumes with a plain Begin, so a later draw
					// runs with default batch settings.
					this.canvas.Begin (SpriteSortMode.Deferred, null, null, null, scissorState);
					this.canvas.Draw (img.Texture, new Vector2 (x, y), new Rectangle (xc, yc, wc, hc), Color.White, angle, Vector2.Zero, 1f, flipMode, 1f);
					this.canvas.End ();
					this.canvas.Begin ();
					return;
				}

				// The unrotated path trims by hand, using the region's own size wc by hc.
				Rectangle rect = new Rectangle (x, y, wc, hc);
				Vector2 pos;

				if (clipped && !clip.Contains (rect)) {
					if (!clip.Intersects (rect)) {
						return;
					}
					rect = Rectangle.Intersect (clip, rect);
				}

				pos = new Vector2 (rect.X, rect.Y);
				// Moves the trimmed rectangle back into the image's space, offset by the region's
				// corner (xc, yc).
				rect.X -= x - xc;
				rect.Y -= y - yc;
				
				this.canvas.Draw (img.Texture, pos, rect, Color.White, angle, Vector2.Zero, 1f, flipMode, 1f);
			}
		}

		/// <summary>
		/// Measures the text and treats y as its vertical middle. Anchor 1 shifts left by the full
		/// width, 2 by half the width, and any other value not at all.
		/// </summary>
		public virtual void drawString (String s, int x, int y, int anchor, TemFont font)
		{
			Vector2 textSize = font.MeasureString (s);
			int X = (int)textSize.X, Y = (int)textSize.Y >> 1;
			if (anchor != 1) {
				if (anchor == 2) {
					X >>= 1;
				} else {
					X = 0;
				}
			}
			x += -X + transX;
			y += -Y + transY;

			// Keeps only the characters whose left edge and bottom lie inside the clip, stepping
			// by each glyph's width. The draw point moves to the first one kept, and if none is
			// kept nothing is drawn.
			if (clipped) {
				String newString = "";
				X = x;
				Y = y + (int)textSize.Y;
				for (int i = 0; i < s.Length; i++) {
					Microsoft.Xna.Framework.Graphics.SpriteFont.Glyph gly = font.getGlyph (s [i]);
					if (clip.Contains (X, Y)) {
						if (newString.Length == 0) {
							x = X;
						}
						newString += s [i];
					}
					X += (int)(gly.Width);
				}
				if (newString.Length == 0) {
					return;
				}
				s = newString;
			}

			this.canvas.DrawString (font.Font, s, new Vector2 (x, y), currColor);
		}
	}
}
