/*
 * A splash screen that fills the screen with black and draws a logo. After 50 update calls it
 * builds the other screens and moves on. The static constructor loads the logo. If loading fails,
 * the error is written out, logo stays null, and only the black fill is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
// using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using javax.microedition.lcdui;
using Library;
using Game3;
using model;
using Maps;

namespace screen
{
	public sealed class SplashScr : CScreen
	{
		public static Image logo;
		/// <summary>
		/// Resetting the counter here gives each showing the full 50 updates.
		/// </summary>
		public override void show()
		{
			SplashScr.frameCount = 0;
			SplashScr.duration = 50;
			base.show();
		}
		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			if (SplashScr.logo != null)
			{
				g.drawImage(SplashScr.logo);
			}
		}
		public override void update()
		{
			// After InitScreens, a stored "indLanguage" value of 0 or more leads to the loading
			// screen. Any other value leads to the server screen.
			if (++SplashScr.frameCount >= SplashScr.duration)
			{
				CCanvas.instance.InitScreens();
				if (Rms.loadRMSInt("indLanguage") >= 0)
				{
					CCanvas.LoadingScreen.show();
					return;
				}
				CCanvas.ServerScreen.show();
			}
		}

		private static int frameCount = 0;
		private static int duration = 50;
		static SplashScr()
		{
			try
			{
				SplashScr.logo = Image.createImage("njOnline.jpg");
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}
	}
}
