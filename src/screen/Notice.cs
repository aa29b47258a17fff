/*
 * A static notice box drawn at the top center of the screen. Show stores the title, subtitle and
 * timer and makes the box visible. ShowDefault and ShowText also switch on countdown mode with
 * 5000 ticks. Tick lowers the timer and calls Reset when it reaches zero. paint draws the box,
 * using TileMap.PendingText in place of the title whenever that is set.
 */
using Library;
using Game3;
using Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
// using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace screen
{
	public sealed class Notice
	{
		internal static bool visible;
		private static string title;
		private static string subtitle;
		private static int timer;
		public static bool IsCountingDown;

		/// <summary>
		/// A null text leaves everything unchanged. Show never clears IsCountingDown, so that mode
		/// lasts until Reset. A time of 0 or less is never counted down, and the notice stays until
		/// Reset is called.
		/// </summary>
		public static void Show(string text, string subText, int time)
		{
			if (text != null)
			{
				Notice.visible = true;
				Notice.title = text;
				Notice.subtitle = subText;
				Notice.timer = time;
			}
		}

		public static void ShowDefault()
		{
			Notice.Show(model.CString.t, null, 5000);
			Notice.IsCountingDown = true;
		}

		public static void ShowText(string text)
		{
			Notice.Show(text, null, 5000);
			Notice.IsCountingDown = true;
		}

		public static void paint(mGraphics g)
		{
			string text = Notice.title;
			if (TileMap.PendingText != null)
			{
				text = TileMap.PendingText;
			}
			// Countdown notices start at 5000 and stay hidden for their first 10 ticks. All
			// notices are hidden while GameScr.DialogVisible is set.
			if (Notice.visible && (!Notice.IsCountingDown || Notice.timer <= 4990) && !GameScr.DialogVisible)
			{
				Auth.UiPainter.DrawFrame(CCanvas.HalfWidth - 64, 10, 128, 40, g);
				// In countdown mode a loading icon sits left of the text. Otherwise a subtitle
				// adds a second, smaller line below the title.
				if (Notice.IsCountingDown)
				{
					CCanvas.DrawLoadingIcon(CCanvas.HalfWidth - mFont.Tahoma8BBold.getWidth(text) / 2 - 10, 30, g, false);
					mFont.Tahoma8BBold.drawString(g, text, CCanvas.HalfWidth + 5, 23, 2);
					return;
				}
				if (Notice.subtitle != null)
				{
					mFont.Tahoma8BBold.drawString(g, text, CCanvas.HalfWidth, 18, 2);
					mFont.Tahoma7White.drawString(g, Notice.subtitle, CCanvas.HalfWidth, 32, 2);
					return;
				}
				mFont.Tahoma8BBold.drawString(g, text, CCanvas.HalfWidth, 23, 2);
			}
		}

		public static void Tick()
		{
			// A timer starting at 5000 reaches zero on the 5000th call, and the notice is then
			// cleared.
			if (Notice.timer > 0 && --Notice.timer == 0)
			{
				Notice.Reset();
			}
		}

		public static void Reset()
		{
			Notice.title = "";
			Notice.subtitle = null;
			Notice.IsCountingDown = false;
			Notice.timer = 0;
			Notice.visible = false;
		}
	}

}
