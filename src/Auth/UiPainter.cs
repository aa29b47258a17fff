/*
 * Static drawing helpers for shared UI pieces: soft-key command labels, the bottom bar, tiled
 * text-input fields, check boxes and bordered dialog frames. Each helper draws straight onto the
 * mGraphics it is given and reads screen size, fonts and images from CCanvas, CScreen and GameScr.
 * Several helpers branch on CCanvas.HasPointerEvents. Touch devices get image buttons and
 * decorated frame corners, while key-only devices get plain text labels and a painted bottom bar.
 * Colours set here, and the clip set by paintInputTf, are still in effect on return, so callers
 * set their own afterwards.
 */
namespace Auth
{
	using Game3;
	using model;
	using screen;
	using javax.microedition.lcdui;
	using Library;

	public sealed class UiPainter
	{
		/// <summary>
		/// Colours are packed RGB ints as passed to setColor; PanelColor fills DrawFrame and
		/// FillPanel, HighlightColor fills FillHighlight.
		/// </summary>
		public static int PanelColor = 6562304;
		public static int HighlightColor = 9581056;
		public static int DarkPanelColor = 3937280;
		public static int AccentColor = 15224576;
		public static int WhiteColor = 16777215;
		/// <summary>
		/// Height in pixels of the key-device bottom bar drawn by DrawBottomBar.
		/// </summary>
		public static int BarHeight = 24;

		/// <summary>
		/// Draws up to three soft-key commands along the bottom strip; a null command is simply
		/// skipped.
		/// </summary>
		public static void DrawCommandLabels(mGraphics g, Command left, Command center, Command right)
		{
			// Touch devices use a smaller yellow font and drop the text 3 px into the CmdHeight
			// strip instead of 1.
			mFont font = CCanvas.HasPointerEvents?mFont.Tahoma7BYellow:mFont.Tahoma8BBold;
			int offset = CCanvas.HasPointerEvents?3:1;
			if (!CCanvas.HasPointerEvents)
			{
				if (left != null)
				{
					// Key devices draw text only: the left caption at x=5, the centre one at half
					// width and the right one ending 5 px from the edge, each with its own
					// alignment code.
					font.drawString(g, left.Caption, 5, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 0);
				}
				if (center != null)
				{
					font.drawString(g, center.Caption, CCanvas.HalfWidth, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 2);
				}
				if (right != null)
				{
					// A right command with an icon shows the icon instead of its caption.
					if (right.Icon != null)
					{
						g.drawImage(right.Icon, CCanvas.ScreenWidth - 5, CCanvas.ScreenHeight - 11, 10);
						return;
					}
					font.drawString(g, right.Caption, CCanvas.ScreenWidth - 5, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 1);
					return;
				}
			}
			else
			{
				// On touch devices, a command whose caption measures zero width is not drawn at
				// all.
				if (left != null && font.getWidth(left.Caption) > 0)
				{
					// A command with both X and Y positive paints itself at its own place;
					// otherwise it gets the default button slot.
					if (left.X > 0 && left.Y > 0)
					{
						left.Paint(g);
					}
					else
					{
						// SoftKeyFocus 0, 1 or 2 marks the left, centre or right slot as focused
						// and picks the focus image for that slot.
						if (CScreen.SoftKeyFocus == 0)
						{
							g.drawImage(GameScr.LeftButtonFocusImage, 1, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
						}
						else
						{
							g.drawImage(GameScr.LeftButtonImage, 1, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
						}
						// The caption is centred at x=35 over the button drawn from x=1.
						font.drawString(g, left.Caption, 35, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 2);
					}
				}
				if (center != null && font.getWidth(center.Caption) > 0)
				{
					if (center.X > 0 && center.Y > 0)
					{
						center.Paint(g);
					}
					else
					{
						if (CScreen.SoftKeyFocus == 1)
						{
							g.drawImage(GameScr.LeftButtonFocusImage, CCanvas.HalfWidth - 35, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
						}
						else
						{
							g.drawImage(GameScr.LeftButtonImage, CCanvas.HalfWidth - 35, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
						}
						font.drawString(g, center.Caption, CCanvas.HalfWidth, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 2);
					}
				}
				if (right != null && font.getWidth(right.Caption) > 0)
				{
					if (right.X > 0 && right.Y > 0)
					{
						right.Paint(g);
						return;
					}
					// All three slots share the same button and focus images; only the x position
					// differs.
					if (CScreen.SoftKeyFocus == 2)
					{
						g.drawImage(GameScr.LeftButtonFocusImage, CCanvas.ScreenWidth - 71, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
					}
					else
					{
						g.drawImage(GameScr.LeftButtonImage, CCanvas.ScreenWidth - 71, CCanvas.ScreenHeight - CScreen.CmdHeight + 1, 0);
					}
					font.drawString(g, right.Caption, CCanvas.ScreenWidth - 35, CCanvas.ScreenHeight - CScreen.CmdHeight + 4 + offset, 2);
				}
			}
		}

		public static void DrawBottomBar(mGraphics g)
		{
			// Only key devices get the bar: a black strip BarHeight+1 px tall, then a grey 1 px
			// line. With BarHeight 24 the strip starts at ScreenHeight-24 and the line sits at
			// ScreenHeight-23.
			if (!CCanvas.HasPointerEvents)
			{
				g.setColor(0);
				g.fillRect(0, CCanvas.ScreenHeight - BarHeight, CCanvas.ScreenWidth, BarHeight + 1);
				g.setColor(8947848);
				g.fillRect(0, CCanvas.ScreenHeight - (BarHeight - 1), CCanvas.ScreenWidth, 1);
			}
		}

		/// <summary>
		/// Builds a text field from 29x27 cells of TextFieldImage. The focused look takes source
		/// rows 81, 108 and 135 for left cap, middle and right cap, and the unfocused look takes
		/// rows 0, 27 and 54. The text is drawn last at (x2, y2).
		/// </summary>
		public static void paintInputTf(mGraphics g, bool focus, int x, int y, int w, int h, int x2, int y2, string text)
		{
			g.setColor(0);
			int i;
			if (focus)
			{
				g.drawRegion(GameScr.TextFieldImage, 0, 81, 29, 27, 0, x, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 135, 29, 27, 0, x + w - 29, y, 0);
				// This middle tile is pinned at w-58 to cover the gap left by the whole-tile loop.
				// With w=150 the loop draws 3 tiles ending at x+116, and this tile spans x+92 to
				// x+121, meeting the right cap.
				g.drawRegion(GameScr.TextFieldImage, 0, 108, 29, 27, 0, x + w - 58, y, 0);
				i = 0;
				for (; i < (w - 58) / 29; i++)
				{
					g.drawRegion(GameScr.TextFieldImage, 0, 108, 29, 27, 0, x + 29 + i * 29, y, 0);
				}
			}
			else
			{
				g.drawRegion(GameScr.TextFieldImage, 0, 0, 29, 27, 0, x, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 54, 29, 27, 0, x + w - 29, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 27, 29, 27, 0, x + w - 58, y, 0);
				i = 0;
				for (; i < (w - 58) / 29; i++)
				{
					g.drawRegion(GameScr.TextFieldImage, 0, 27, 29, 27, 0, x + 29 + i * 29, y, 0);
				}
			}
			// The clip keeps long text inside the field border, and it is still set when the
			// method returns.
			g.setClip(x + 3, y + 1, w - 4, h);
			mFont.Tahoma8BBold.drawString(g, text, x2, y2, 0);
		}

		/// <summary>
		/// Same tiling as paintInputTf, but with no height and no clip, so text can run past the
		/// field.
		/// </summary>
		public static void paintInputTf2(mGraphics g, bool focus, int x, int y, int w, int x2, int y2, string text)
		{
			g.setColor(0);
			int i;
			if (focus)
			{
				g.drawRegion(GameScr.TextFieldImage, 0, 81, 29, 27, 0, x, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 135, 29, 27, 0, x + w - 29, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 108, 29, 27, 0, x + w - 58, y, 0);
				i = 0;
				for (; i < (w - 58) / 29; i++)
				{
					g.drawRegion(GameScr.TextFieldImage, 0, 108, 29, 27, 0, x + 29 + i * 29, y, 0);
				}
			}
			else
			{
				g.drawRegion(GameScr.TextFieldImage, 0, 0, 29, 27, 0, x, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 54, 29, 27, 0, x + w - 29, y, 0);
				g.drawRegion(GameScr.TextFieldImage, 0, 27, 29, 27, 0, x + w - 58, y, 0);
				i = 0;
				for (; i < (w - 58) / 29; i++)
				{
					g.drawRegion(GameScr.TextFieldImage, 0, 27, 29, 27, 0, x + 29 + i * 29, y, 0);
				}
			}
			mFont.Tahoma8BBold.drawString(g, text, x2, y2, 0);
		}

		/// <summary>
		/// A focused box gets a 14x14 coloured halo 2 px outside the 10x10 white box. A checked box
		/// shows a 6x6 coloured square inset by 2 px.
		/// </summary>
		public static void DrawCheckBox(mGraphics g, int x, int y, bool isChecked, bool isFocused)
		{
			if (isFocused)
			{
				g.setColor(9650442);
				g.fillRect(x - 2, y - 2, 14, 14);
			}
			g.setColor(16777215);
			g.fillRect(x, y, 10, 10);
			if (isChecked)
			{
				g.setColor(9650442);
				g.fillRect(x + 2, y + 2, 6, 6);
			}
		}

		/// <summary>
		/// Draws a framed dialog with centred text lines one font height apart; unlike the other
		/// helpers it needs an instance.
		/// </summary>
		public void DrawDialog(mGraphics g, int x, int y, int width, int height, string[] lines, Image icon)
		{
			if (icon == null)
			{
				DrawFrame(x, y, width, height, g);
				// The first line starts 20 px minus one font height below y; height is then reused
				// as the line counter.
				y = y + 20 - mFont.Tahoma8BBold.Height;
				height = 0;
				for (; height < lines.Length; height++)
				{
					mFont.Tahoma8BBold.drawString(g, lines[height], x + width / 2, y, 2);
					y += mFont.Tahoma8BBold.Height;
				}
			}
			else
			{
				// With an icon the frame grows upward by the icon's height, and the text moves up
				// by the same amount, so it keeps its offset from the frame's new top.
				DrawFrame(x, y - mGraphics.getHeight(icon), width, height + mGraphics.getHeight(icon), g);
				g.drawImage(icon, x + width / 2, y + height / 2 - 4, 33);
				y = y + 20 - mFont.Tahoma8BBold.Height;
				height = 0;
				for (; height < lines.Length; height++)
				{
					mFont.Tahoma8BBold.drawString(g, lines[height], x + width / 2, y - mGraphics.getHeight(icon), 2);
					y += mFont.Tahoma8BBold.Height;
				}
			}
		}

		public static void DrawFrame(int x, int y, int width, int height, mGraphics g)
		{
			g.setColor(PanelColor);
			g.fillRect(x, y, width, height);
			g.setColor(0);
			g.drawRect(x - 2, y - 2, width + 3, height + 3);
			g.setColor(13948116);
			g.drawRect(x - 1, y - 1, width + 1, height + 1);
			g.setColor(5720393);
			g.drawRect(x, y, width - 1, height - 1);
			// Touch devices also get corner art. BdImages[0] is drawn at the top-left and reused
			// with transform codes 2, 1 and 3 for the other corners, and BdImages[1] sits centred
			// above the top edge.
			if (CCanvas.HasPointerEvents)
			{
				g.drawImage(CCanvas.BdImages[0], x - 4, y - 3, 20);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 2, x + width + 4, y - 3, AnchorFlags.c);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 1, x - 4, y + height + 3, AnchorFlags.e);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 3, x + width + 4, y + height + 3, AnchorFlags.f);
				g.drawImage(CCanvas.BdImages[1], x + width / 2, y - 4, AnchorFlags.a);
			}
		}

		/// <summary>
		/// Same border and corners as DrawFrame but without the fill, so whatever is already drawn
		/// inside stays visible.
		/// </summary>
		public static void DrawFrameOutline(int x, int y, int width, int height, mGraphics g)
		{
			g.setColor(0);
			g.drawRect(x - 2, y - 2, width + 3, height + 3);
			g.setColor(13948116);
			g.drawRect(x - 1, y - 1, width + 1, height + 1);
			g.setColor(5720393);
			g.drawRect(x, y, width - 1, height - 1);
			if (CCanvas.HasPointerEvents)
			{
				g.drawImage(CCanvas.BdImages[0], x - 4, y - 3, 20);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 2, x + width + 4, y - 3, AnchorFlags.c);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 1, x - 4, y + height + 3, AnchorFlags.e);
				g.drawRegion(CCanvas.BdImages[0], 0, 0, CCanvas.ImageWidth, CCanvas.ImageHeight, 3, x + width + 4, y + height + 3, AnchorFlags.f);
				g.drawImage(CCanvas.BdImages[1], x + width / 2, y - 4, AnchorFlags.a);
			}
		}

		/// <summary>
		/// A plain PanelColor rectangle with no border, matching DrawFrame's fill.
		/// </summary>
		public static void FillPanel(int x, int y, int width, int height, mGraphics g)
		{
			g.setColor(PanelColor);
			g.fillRect(x, y, width, height);
		}

		public static void FillHighlight(int x, int y, int width, int height, mGraphics g)
		{
			g.setColor(HighlightColor);
			g.fillRect(x, y, width, height);
		}
	}

}
