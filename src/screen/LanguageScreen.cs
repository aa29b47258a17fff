using System;
using lib;
using model;
using main;

namespace screen
{
    /// <summary>
    /// Language picker with two rows. Choosing a row saves its index, reloads the strings and
    /// rebuilds the screens.
    /// </summary>
    public sealed class LanguageScreen : CScreen, model.IActionListener
    {
        private int w;
        private int h;
        private int x;
        private int y;

        public override void show()
        {
            GameScr.ScreenHeight = main.CCanvas.ScreenHeight;
            if (main.CCanvas.BgType == 2)
            {
                main.CCanvas.SetBackgroundType(0);
            }
            else
            {
                main.CCanvas.SetBackgroundType((int)map.TileMap.SignedState);
            }
            base.show();
            if (GameScr.instance != null)
            {
                GameScr.instance = null;
            }
            // The background state comes from the current Unix-time milliseconds mod 9, with 5 and
            // 6 replaced by 4. The background type above was set from the previous value.
            if ((map.TileMap.SignedState = (sbyte)((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L % 9L)) == 5 || map.TileMap.SignedState == 6)
            {
                map.TileMap.SignedState = 4;
            }
            GameScr.Prepare(true);
            GameScr.CameraX = 100;
            w = 170;
            h = 175;
            // Small screens use a smaller panel.
            if (main.CCanvas.ScreenWidth == 128 || main.CCanvas.ScreenHeight <= 208)
            {
                w = 126;
                h = 160;
            }
            x = main.CCanvas.ScreenWidth / 2 - w / 2;
            y = main.CCanvas.ScreenHeight / 2 - h / 2;
            if (main.CCanvas.ScreenHeight <= 250)
            {
                y -= 10;
            }
            // On touch screens the centre caption is empty; tapping a row acts instead.
            center = new model.Command(main.CCanvas.HasPointerEvents ? "" : CString.SELECT, (model.IActionListener)this, 1000, (object)null);
            right = new model.Command(CString.BACK, (model.IActionListener)main.CCanvas.instance, 8885, (object)null);
            // -1 leaves no row highlighted until the user taps.
            selected = -1;
            if (!main.CCanvas.HasPointerEvents)
            {
                selected = 0;
            }
            if (main.CCanvas.HasPointerEvents && main.CCanvas.ScreenWidth >= 320)
            {
                center.X = main.CCanvas.ScreenWidth / 2 - 35;
                right.X = main.CCanvas.ScreenWidth / 2 + 88;
                center.Y = right.Y = main.CCanvas.ScreenHeight - 26;
            }
        }
        public override void paint(mGraphics g)
        {
            g.setColor(0);
            g.fillRect(0, 0, main.CCanvas.ScreenWidth, main.CCanvas.ScreenHeight);
            main.CCanvas.DrawBackground(g);
            Auth.UiPainter.DrawFrame(x, y, w, h, g);
            g.setColor(Auth.UiPainter.FillColor);
            g.fillRoundRect(main.CCanvas.HalfWidth - mFont.Tahoma8BBold.getWidth(CString.newLanguage) / 2 - 12, y + 7, mFont.Tahoma8BBold.getWidth(CString.newLanguage) + 22, 24, 6, 6);
            g.setColor(Auth.UiPainter.BorderColor);
            g.drawRoundRect(main.CCanvas.HalfWidth - mFont.Tahoma8BBold.getWidth(CString.newLanguage) / 2 - 12, y + 7, mFont.Tahoma8BBold.getWidth(CString.newLanguage) + 22, 24, 6, 6);
            lib.mFont.Tahoma8BBold.drawString(g, CString.newLanguage,main.CCanvas.HalfWidth, y + 12, 2);
            string[] languages = CString.languages;
            int num;
            num = y + 50;
            for (int i = 0; i < languages.Length; i++)
            {
                g.setColor(Auth.UiPainter.FillColor);
                g.fillRect(x + 10, num + i * 35, w - 20, 28);
                g.setColor(5720393);
                g.drawRect(x + 10, num + i * 35, w - 20, 28);
                if (i == selected)
                {
                    g.setColor(Auth.UiPainter.BorderColor);
                    g.fillRect(x + 10, num + i * 35, w - 20, 28);
                    g.setColor(11053224);
                    g.drawRect(x + 10, num + i * 35, w - 20, 28);
                }
                lib.mFont.Tahoma7BWhite.drawString(g, languages[i], x + w / 2, num + i * 35 + 8, 2);
            }
            base.paint(g);
            Auth.UiPainter.DrawCommandLabels(g, left, center, right);
        }
        public override void update()
        {
            if ((GameScr.CameraX = GameScr.CameraX + 1) > main.CCanvas.ScreenWidth * 3 + 100)
            {
                GameScr.CameraX = 100;
            }
            base.update();
        }
        public override void input()
        {
            // Any direction key toggles between rows 0 and 1; from -1 it goes to 0.
            if (main.CCanvas.keyHold[2] || main.CCanvas.keyHold[4] || main.CCanvas.keyHold[6] || main.CCanvas.keyHold[8])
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
            // The hit area covers both 35 px rows from y+45, so the row index is 0 or 1. A release
            // that is not a click performs with the current selection.
            if (main.CCanvas.isPointerJustRelease && main.CCanvas.IsPointerInRectStrict(x + 10, y + 45, w - 10, 70))
            {
                if (main.CCanvas.IsPointerClick)
                {
                    selected = (main.CCanvas.PointerY - (y + 45)) / 35;
                }
                perform(1000, null);
            }
            base.input();
            main.CCanvas.ClearKeyHold();
        }
        public void perform(int idAction, object p)
        {
            if (idAction == 1000)
            {
                main.CCanvas.ActiveDialog = null;
                int num;
                // Anything but 0, including -1, maps to language 1.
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
                // Stored under "indLanguage" as 0 or 1.
                lib.Rms.saveRMSInt("indLanguage",  idAction);
                CString.init();
                lib.Rms.clearAll();
                main.CCanvas.instance.InitScreens();
                main.CCanvas.LoadingScreen.show();
            }
        }
        private int selected = -1;
    }
}
