/*
 * Draws a language-choice panel over a scrolling map background and saves the chosen language.
 * show sizes and centres the panel, picks a background type and creates the select and back
 * commands, update pans the background camera and wraps it, and input changes selected from keys
 * or a tap. perform stores the choice, reloads the strings, clears stored data, rebuilds the
 * screens and shows the loading screen.
 */
using System;
using Library;
using model;
using Game3;

namespace screen
{
    public sealed class LanguageScreen : CScreen, model.IActionListener
    {
        private int w;
        private int h;
        private int x;
        private int y;

        public override void show()
        {
            GameScr.ScreenHeight = Game3.CCanvas.ScreenHeight;
            if (Game3.CCanvas.BgType == 2)
            {
                Game3.CCanvas.SetBackgroundType(0);
            }
            else
            {
                Game3.CCanvas.SetBackgroundType((int)Maps.TileMap.SignedState);
            }
            base.show();
            if (GameScr.instance != null)
            {
                GameScr.instance = null;
            }
            // Picks a value from 0 to 8 from the current time (ticks less a fixed constant,
            // divided into milliseconds, modulo 9); 5 and 6 are both replaced by 4.
            if ((Maps.TileMap.SignedState = (sbyte)((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L % 9L)) == 5 || Maps.TileMap.SignedState == 6)
            {
                Maps.TileMap.SignedState = 4;
            }
            GameScr.a(true);
            GameScr.CameraX = 100;
            w = 170;
            h = 175;
            // Uses a smaller panel on 128-pixel-wide screens or ones 208 pixels tall or less;
            // screens 250 pixels tall or less also shift it up 10 pixels.
            if (Game3.CCanvas.ScreenWidth == 128 || Game3.CCanvas.ScreenHeight <= 208)
            {
                w = 126;
                h = 160;
            }
            x = Game3.CCanvas.ScreenWidth / 2 - w / 2;
            y = Game3.CCanvas.ScreenHeight / 2 - h / 2;
            if (Game3.CCanvas.ScreenHeight <= 250)
            {
                y -= 10;
            }
            // Touch devices get an empty caption for the select command, and start with no row
            // selected instead of row 0.
            center = new model.Command(Game3.CCanvas.HasPointerEvents ? "" : CString.SELECT, (model.IActionListener)this, 1000, (object)null);
            right = new model.Command(CString.BACK, (model.IActionListener)Game3.CCanvas.instance, 8885, (object)null);
            selected = -1;
            if (!Game3.CCanvas.HasPointerEvents)
            {
                selected = 0;
            }
            // On touch screens at least 320 pixels wide, the two commands are placed near the
            // bottom, either side of the centre.
            if (Game3.CCanvas.HasPointerEvents && Game3.CCanvas.ScreenWidth >= 320)
            {
                center.X = Game3.CCanvas.ScreenWidth / 2 - 35;
                right.X = Game3.CCanvas.ScreenWidth / 2 + 88;
                center.Y = right.Y = Game3.CCanvas.ScreenHeight - 26;
            }
        }
        public override void paint(mGraphics g)
        {
            g.setColor(0);
            g.fillRect(0, 0, Game3.CCanvas.ScreenWidth, Game3.CCanvas.ScreenHeight);
            Game3.CCanvas.DrawBackground(g);
            Auth.UiPainter.DrawFrame(x, y, w, h, g);
            g.setColor(Auth.UiPainter.DarkPanelColor);
            // The title box is 22 pixels wider than the title text and starts 12 pixels left of
            // the text's left edge.
            g.fillRoundRect(Game3.CCanvas.HalfWidth - mFont.Tahoma8BBold.getWidth(CString.newLanguage) / 2 - 12, y + 7, mFont.Tahoma8BBold.getWidth(CString.newLanguage) + 22, 24, 6, 6);
            g.setColor(Auth.UiPainter.HighlightColor);
            g.drawRoundRect(Game3.CCanvas.HalfWidth - mFont.Tahoma8BBold.getWidth(CString.newLanguage) / 2 - 12, y + 7, mFont.Tahoma8BBold.getWidth(CString.newLanguage) + 22, 24, 6, 6);
            Library.mFont.Tahoma8BBold.drawString(g, CString.newLanguage,Game3.CCanvas.HalfWidth, y + 12, 2);
            string[] languages = CString.languages;
            int num;
            num = y + 50;
            for (int i = 0; i < languages.Length; i++)
            {
                g.setColor(Auth.UiPainter.DarkPanelColor);
                // Rows start 50 pixels below the panel top and are 28 pixels high, placed 35
                // pixels apart; the selected row is filled in the highlight colour.
                g.fillRect(x + 10, num + i * 35, w - 20, 28);
                g.setColor(5720393);
                g.drawRect(x + 10, num + i * 35, w - 20, 28);
                if (i == selected)
                {
                    g.setColor(Auth.UiPainter.HighlightColor);
                    g.fillRect(x + 10, num + i * 35, w - 20, 28);
                    g.setColor(11053224);
                    g.drawRect(x + 10, num + i * 35, w - 20, 28);
                }
                Library.mFont.Tahoma7BWhite.drawString(g, languages[i], x + w / 2, num + i * 35 + 8, 2);
            }
            base.paint(g);
            Auth.UiPainter.DrawCommandLabels(g, left, center, right);
        }
        public override void update()
        {
            // Pans the background one pixel per update and restarts at 100 after ScreenWidth * 3 +
            // 100, for example after 820 on a 240-pixel screen.
            if ((GameScr.CameraX = GameScr.CameraX + 1) > Game3.CCanvas.ScreenWidth * 3 + 100)
            {
                GameScr.CameraX = 100;
            }
            base.update();
        }
        public override void input()
        {
            // Any of the four keys 2, 4, 6 and 8 toggles between the two rows; from -1 the first
            // press selects row 0.
            if (Game3.CCanvas.keyHold[2] || Game3.CCanvas.keyHold[4] || Game3.CCanvas.keyHold[6] || Game3.CCanvas.keyHold[8])
            {
                int num;
                if (selected != 0)
                {
                    num = 0;
                }
                else
                {
                    num = 1;
                }
                selected = num;
            }
            // The touch area covers two 35-pixel rows starting 45 pixels below the panel top; a
            // click picks row (PointerY - y - 45) / 35, so 0 or 1.
            if (Game3.CCanvas.isPointerJustRelease && Game3.CCanvas.IsPointerInRectStrict(x + 10, y + 45, w - 10, 70))
            {
                if (Game3.CCanvas.IsPointerClick)
                {
                    selected = (Game3.CCanvas.PointerY - (y + 45)) / 35;
                }
                // A release in the area confirms even when it was not a click, and then uses the
                // row that was already selected.
                perform(1000, null);
            }
            base.input();
            Game3.CCanvas.ClearKeyHold();
        }
        public void perform(int idAction, object p)
        {
            if (idAction == 1000)
            {
                Game3.CCanvas.ActiveDialog = null;
                int num;
                // Any value other than 0 selects language 1, including -1 when nothing was chosen.
                if (selected == 0)
                {
                    num = 0;
                }
                else
                {
                    num = 1;
                }
                CString.isLanguage = num;
                idAction = num;
                // The choice is saved before the strings are reloaded, then stored data is
                // cleared, the screens are rebuilt and the loading screen is shown, in that order.
                Library.Rms.saveRMSInt("indLanguage",  idAction);
                CString.init();
                Library.Rms.clearAll();
                Game3.CCanvas.instance.InitScreens();
                Game3.CCanvas.LoadingScreen.show();
            }
        }
        private int selected = -1;
    }
}
