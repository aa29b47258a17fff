/*
 * Shows a horizontal strip of 60-pixel command buttons along the bottom of the screen and lets the
 * player pick one with keys or touch. Open lays the strip out, UpdateInput runs each frame to move
 * the selection, drag the strip, fling it or start a confirm countdown, UpdateScrolling eases the
 * drawn offset, slides the strip and fires the chosen command when the countdown ends, and Draw
 * paints the buttons shifted by that offset. The scroll values x, x0, xTo and maxw are static, so
 * every CommandMenu instance shares them. perform(1000) edits the list given to Open in place,
 * rebuilding it from the menu entries that remain.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Library;
using javax.microedition.lcdui;
using model;
using player;

namespace screen
{
    public sealed class CommandMenu : model.IActionListener
    {
        public static void  loadImage()
        {
            // Both button images are static fields, so they are loaded once and shared by every
            // menu; btnlF is drawn for the selected column and btnl for the rest.
            btnl = Game3.CCanvas.loadImage("/hd/btnlBig0.png");
            btnlF = Game3.CCanvas.loadImage("/hd/btnlBig1.png");
        }

        public bool IsActive;
        private ElementVector<model.Command> listcmd;
        /// <summary>
        /// Index of the selected column, or -1 when none is selected; touch devices start at -1, so
        /// nothing is highlighted until a tap or long press.
        /// </summary>
        public int indexRow;
        private int xF;
        private int yF;
        private int WCmd;
        private int HCmd;
        private int strY;
        /// <summary>
        /// Scroll target in pixels, kept between 0 and xTo; x0 is the offset actually drawn and is
        /// eased toward x by UpdateScrolling.
        /// </summary>
        private static int x;
        private static int x0;
        /// <summary>
        /// Largest scroll offset: strip width minus screen width, never below 0.
        /// </summary>
        private static int xTo;
        private static int maxw;
        private model.Command cmdMsg1, cmdMsg2, cmdLoad;
        private static Image btnl;
        private static Image btnlF;
        /// <summary>
        /// When set, taps outside the strip, the close key and cmdMsg2 no longer close the menu.
        /// </summary>
        internal bool isInputLocked;
        private int curW, cmtoX, cmdx;
        /// <summary>
        /// The last three pointer X positions, newest first, used to tell a tap from a drag and to
        /// size a fling.
        /// </summary>
        private int[] cmRun;
        /// <summary>
        /// True from the moment a press lands inside the strip until it is released.
        /// </summary>
        private bool isDownload;
        /// <summary>
        /// True when the press stopped a fling that was still moving, so that press neither selects
        /// nor starts a new fling.
        /// </summary>
        private bool isUp;
        /// <summary>
        /// Confirm countdown in updates; UpdateScrolling counts it down and performs the selected
        /// command when it reaches 0.
        /// </summary>
        private int cmyLim;
        /// <summary>
        /// Fling speed in hundredths of a pixel per update; cmxMove carries the sixteenths left
        /// over while x0 eases toward x.
        /// </summary>
        private int cmvx, cmxTo, cmxMove;

        public CommandMenu()
        {
            cmdMsg1 = new model.Command(CString.CHOOSE, 0);
            // The help command is built only for devices without pointer events and sits at the
            // bottom right, just above the command bar.
            cmdMsg2 = Game3.CCanvas.HasPointerEvents ? null : new model.Command(CString.HELP, 0, Game3.CCanvas.ScreenWidth - 71, Game3.CCanvas.ScreenHeight - screen.CScreen.CmdHeight + 1);
            cmdLoad = null;
            cmRun = new int[3];
        }
        public void  Open(ElementVector<model.Command> listcmd)
        {
            isInputLocked = false;
            effect.ChatEff.instance = null;
            Notice.Reset();
            // An empty list leaves every field as it was, including IsActive, so the menu does not
            // open.
            if (listcmd.size() != 0)
            {
                this.listcmd = listcmd;
                this.WCmd = 60;
                this.HCmd = 60;
                for (int i = 0; i < listcmd.size(); i++)
                {
                    model.Command cmd = (model.Command)listcmd.elementAt(i);
                    // Captions wider than 52 pixels (button width minus 8) are wrapped into
                    // Options, which Draw then shows as several lines.
                    if (Library.mFont.Tahoma7Yellow.getWidth(cmd.Caption) > this.WCmd - 8)
                    {
                        cmd.Options = Library.mFont.Tahoma7Yellow.WrapToArray(cmd.Caption, this.WCmd - 8);
                    }
                }
                // Centres the strip: a 240-pixel screen with 3 commands gives (240 - 180) / 2 =
                // 30; with 5 commands the result is -30, so it is raised to 1 and the strip
                // scrolls.
                xF = (Game3.CCanvas.ScreenWidth - listcmd.size() * this.WCmd) / 2;
                if (xF <= 0)
                {
                    xF = 1;
                }
                yF = Game3.CCanvas.ScreenHeight - HCmd - (Auth.UiPainter.BarHeight + 1);
                if (Game3.CCanvas.HasPointerEvents)
                {
                    yF -= 3;
                }
                strY = yF;
                IsActive = true;
                indexRow = 0;
                // With 5 commands on a 240-pixel screen, xTo is 300 - 240 = 60; when every button
                // fits, it becomes 0 and the strip cannot scroll.
                if ((xTo = (this.listcmd.size() * this.WCmd - Game3.CCanvas.ScreenWidth)) < 0)
                {
                    xTo = 0;
                }
                x = 0;
                x0 = 0;
                maxw = 50;
                // curW is the touch area width and is capped at screen width minus 2, so for 5
                // commands on 240 pixels it is 238 rather than 299.
                curW = listcmd.size() * this.WCmd - 1;
                if (curW > Game3.CCanvas.ScreenWidth - 2)
                {
                    curW = Game3.CCanvas.ScreenWidth - 2;
                }
                if (Game3.CCanvas.HasPointerEvents) indexRow = -1;
            }
        }
        public void  UpdateInput()
        {
            if (IsActive)
            {
                bool changeComItem = false;
                // Keys 2 and 4 move the selection one column back and keys 8 and 6 one column
                // forward, both wrapping around the ends; only one branch runs per update.
                if ((!Game3.CCanvas.keyHold[2] && !Game3.CCanvas.keyHold[4]))
                {
                    if (!(Game3.CCanvas.keyHold[8] || Game3.CCanvas.keyHold[6]))
                    {
                        // Key 5 runs the load command when one was built last update; if there is
                        // none, it starts a 2-update countdown after which UpdateScrolling
                        // performs the selected command.
                        if (Game3.CCanvas.keyHold[5])
                        {
                            if (cmdLoad != null)
                            {
                                if (cmdLoad.ActionId > 0)
                                {
                                    // Load commands whose listener is the game screen go through
                                    // its DispatchCommand; any other listener is handled by this
                                    // menu's perform.
                                    if ((object)cmdLoad.Listener == (object)GameScr.gI())
                                    {
                                        GameScr.gI().DispatchCommand(cmdLoad.ActionId, cmdLoad.Data);
                                    }
                                    else
                                    {
                                        perform(cmdLoad.ActionId, cmdLoad.Data);
                                    }
                                }
                            }
                            else
                            {
                                cmyLim = 2;
                            }
                        }
                        else if (Game3.CCanvas.keyHold[12])
                        {
                            if (cmdMsg1.ActionId > 0)
                            {
                                perform(cmdMsg1.ActionId, cmdMsg1.Data);
                            }
                            else
                            {
                                cmyLim = 2;
                            }
                        }
                        else if (!isInputLocked && (Game3.CCanvas.keyHold[13] || CScreen.IsCommandPressed(cmdMsg2)))
                        {
                            IsActive = false;
                            Notice.Reset();
                        }
                    }
                    else
                    {
                        changeComItem = true;
                        indexRow++;
                        if (indexRow > listcmd.size() - 1)
                        {
                            indexRow = 0;
                        }
                    }
                }
                else
                {
                    changeComItem = true;
                    indexRow--;
                    if (indexRow < 0)
                    {
                        indexRow = (listcmd.size() - 1);
                    }
                }
                // cmdLoad is rebuilt on every update, so it only ever reflects the row that is
                // selected now.
                cmdLoad = null;
                // On key devices with the list menu open, a selected caption whose menu entry has
                // Id 2 gets a load command with action 1000 aimed at this menu.
                if (GameScr.IsListMenuOpen && !Game3.CCanvas.HasPointerEvents && indexRow != -1)
                {
                    model.Command ct = (model.Command)listcmd.elementAt(indexRow);
                    model.ChatLog entry = model.MenuController.GetInstance().FindEntry(ct.Caption);
                    model.ChatLog _entry = entry;
                    if (entry != null && _entry.Id == 2)
                    {
                        cmdLoad = new model.Command(CString.LOAD_CAPTION, (model.IActionListener)this, 1000, (object)_entry);
                    }
                }
                if (changeComItem)
                {
                    // Keeps the selected column near mid-screen: on a 240-pixel screen, row 3
                    // gives 3 * 60 + 60 - 120 = 120, which is clamped to xTo.
                    if ((x = (indexRow * this.WCmd + this.WCmd - Game3.CCanvas.ScreenWidth / 2)) > xTo)
                    {
                        x = xTo;
                    }
                    if (x < 0)
                    {
                        x = 0;
                    }
                    // At either end the drawn offset jumps straight to the target instead of
                    // easing, so wrapping from the last column to the first does not animate
                    // across the whole strip.
                    if (indexRow == listcmd.size() - 1 || indexRow == 0)
                    {
                        x0 = x;
                    }
                }
                // A release outside the strip that did not start a drag closes the menu and
                // consumes the release.
                if (!isInputLocked && (Game3.CCanvas.isPointerJustRelease && !Game3.CCanvas.IsPointerInArea(xF, yF, curW, HCmd) && !isDownload))
                {
                    cmtoX = cmdx = 0;
                    isDownload = false;
                    IsActive = false;
                    Game3.CCanvas.isPointerJustRelease = false;
                    return;
                }
                // A new press inside the strip starts a drag: the history is filled with the press
                // X, and any running fling is stopped.
                if (Game3.CCanvas.IsPointerDown)
                {
                    if (!isDownload && Game3.CCanvas.IsPointerInArea(xF, yF, curW, HCmd))
                    {
                        for (int i = 0; i < cmRun.Length; i++)
                        {
                            cmRun[i] = Game3.CCanvas.PointerX;
                        }
                        cmdx = Game3.CCanvas.PointerX;
                        isDownload = true;
                        isUp = cmvx != 0;
                        cmvx = 0;
                    }
                    else if (isDownload)
                    {
                        cmtoX++;
                        // A press held for more than 5 updates without moving from its start
                        // selects the column under the pointer; cmdx is set to -1000 so the check
                        // cannot match again during this press.
                        if (cmtoX > 5 && cmdx == Game3.CCanvas.PointerX && !isUp)
                        {
                            cmdx = -1000;
                            // Column under the pointer: with x = 60, xF = 1 and PointerX = 100,
                            // (60 + 100 - 1) / 60 = 2.
                            indexRow = (x + Game3.CCanvas.PointerX - xF) / this.WCmd;
                        }
                        int deltama;
                        // Any movement since the last update clears the selection, so a drag never
                        // leaves a column chosen.
                        if ((deltama = Game3.CCanvas.PointerX - cmRun[0]) != 0 && indexRow != -1)
                        {
                            indexRow = -1;
                        }
                        for (int i = cmRun.Length - 1; i > 0; i--)
                        {
                            cmRun[i] = cmRun[i - 1];
                        }
                        cmRun[0] = Game3.CCanvas.PointerX;
                        // x follows the finger inversely and is clamped, while x0 keeps the raw
                        // drag; beyond either bound x0 moves only half the distance, which gives
                        // the overshoot UpdateScrolling later pulls back.
                        if ((x -= deltama) < 0)
                        {
                            x = 0;
                        }
                        if (x > xTo)
                        {
                            x = xTo;
                        }
                        if (x0 < 0 || x0 > xTo)
                        {
                            deltama /= 2;
                        }
                        x0 -= deltama;
                    }
                }
                if (Game3.CCanvas.isPointerJustRelease && isDownload)
                {
                    int deltama;
                    // deltama is the distance moved since the last update, made positive.
                    if ((deltama = (Game3.CCanvas.PointerX - cmRun[0])) < 0)
                    {
                        deltama = -deltama;
                    }
                    Game3.CCanvas.isPointerJustRelease = false;
                    // A tap moved less than 20 pixels since the last update and since the press,
                    // and did not stop a fling; it selects the column under the pointer and
                    // performs it after 10 updates.
                    if (deltama < 20 && CRes.abs(Game3.CCanvas.PointerX - cmdx) < 20 && !isUp)
                    {
                        cmvx = 0;
                        x = x0;
                        cmdx = -1000;
                        indexRow = (x + Game3.CCanvas.PointerX - xF) / this.WCmd;
                        cmtoX = 0;
                        cmyLim = 10;
                    }
                    else if (indexRow != -1 && cmtoX > 5)
                    {
                        cmtoX = 0;
                        cmyLim = 1;
                    }
                    else if (indexRow == -1 && !isUp)
                    {
                        // A release past either bound snaps the target back into range; x0 then
                        // eases to it.
                        if (x0 < 0)
                        {
                            x = 0;
                        }
                        else if (x0 > xTo)
                        {
                            x = xTo;
                        }
                        else
                        {
                            sbyte addx;
                            // Sums the last three moves; over 10 pixels one way gives a fling of
                            // 1000 the opposite way, so the strip keeps moving with the finger
                            // after release.
                            if ((deltama = (Game3.CCanvas.PointerX - cmRun[0]) + (cmRun[0] - cmRun[1]) + (cmRun[1] - cmRun[2])) > 10)
                            {
                                addx = 10;
                            }
                            else if (deltama < -10)
                            {
                                addx = -10;
                            }
                            else
                            {
                                addx = 0;
                            }
                            cmvx = -addx * 100;
                        }
                    }
                    isDownload = false;
                    cmtoX = 0;
                    Game3.CCanvas.isPointerJustRelease = false;
                }
                // Held and pressed keys are cleared after every active update, so screens handled
                // later in the same frame do not see them.
                Game3.CCanvas.ClearKeyHold();
                Game3.CCanvas.ClearKeyPressed();
            }
        }
        public void  Draw(mGraphics g)
        {
            try
            {
                // Resets the graphics translation to the origin, then shifts left by the drawn
                // offset x0 so every button is drawn at its strip position.
                g.translate(-g.TranslateX, -g.TranslateY);
                g.translate(-x0, 0);
                int i;
                if (Game3.CCanvas.HasPointerEvents)
                {
                    for (i = 0; i < listcmd.size(); i++)
                    {
                        if (i == indexRow)
                        {
                            // On touch devices the buttons sit at strY; on key devices they are
                            // drawn 23 pixels higher.
                            g.drawImage(btnlF, xF + i * this.WCmd + 1, strY + 1, 0);
                        }
                        else
                        {
                            g.drawImage(btnl, xF + i * this.WCmd + 1, strY + 1, 0);
                        }
                        string[] content;
                        if ((content = ((model.Command)listcmd.elementAt(i)).Options) == null)
                        {
                            content = new string[] { ((model.Command)listcmd.elementAt(i)).Caption };
                        }
                        // Centres the caption lines in the 60-pixel button with 14 pixels per
                        // line: two lines start (60 - 28) / 2 + 1 = 17 pixels below the top.
                        int yS = strY + (HCmd - content.Length * 14) / 2 + 1;
                        for (int j = 0; j < content.Length; j++)
                        {
                            if (GameScr.IsListMenuOpen)
                            {
                                if (model.MenuController.GetInstance().HasLabel(content[j]))
                                {
                                    // Captions that MenuController marks with a label blink: red
                                    // when nRun % 10 is 6 to 9, yellow otherwise.
                                    if (Game3.CCanvas.nRun % 10 > 5)
                                    {
                                        mFont.Tahoma7Red.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                    }
                                    else
                                    {
                                        mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                    }
                                }
                                else
                                {
                                    mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                }
                            }
                            else
                            {
                                mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                            }
                        }
                    }
                }
                else
                {
                    for (i = 0; i < listcmd.size(); i++)
                    {
                        if (i == indexRow)
                        {
                            g.drawImage(btnlF, xF + i * this.WCmd + 1, strY + 1 - 23, 0);
                        }
                        else
                        {
                            g.drawImage(btnl, xF + i * this.WCmd + 1, strY + 1 - 23, 0);
                        }
                        string[] content;
                        if ((content = ((model.Command)listcmd.elementAt(i)).Options) == null)
                        {
                            content = new string[] { ((model.Command)listcmd.elementAt(i)).Caption };
                        }
                        int yS = strY + (HCmd - content.Length * 14) / 2 + 1 - 23;
                        for (int j = 0; j < content.Length; j++)
                        {
                            if (GameScr.IsListMenuOpen)
                            {
                                if (model.MenuController.GetInstance().HasLabel(content[j]))
                                {
                                    if (Game3.CCanvas.nRun % 10 > 5)
                                    {
                                        mFont.Tahoma7Red.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                    }
                                    else
                                    {
                                        mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                    }
                                }
                                else
                                {
                                    mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                                }
                            }
                            else
                            {
                                mFont.Tahoma7Yellow.drawString(g, content[j], xF + i * this.WCmd + this.WCmd / 2 - 2, yS + j * 14, 2);
                            }
                        }
                    }
                }
                // The translation is reset to the origin again so later drawing is not shifted by
                // x0.
                g.translate(-g.TranslateX, -g.TranslateY);
            }
            catch (Exception ex)
            {
                // An exception while drawing is passed to WriteStackTrace, so the frame is not
                // aborted.
                SupportClass.WriteStackTrace(ex);
            }
        }
        public void  UpdateScrolling()
        {
            // A fling moves the target by cmvx / 100 pixels per update and loses a tenth each
            // time: 1000 gives 10, 9, 8, 7 pixels and so on, stopping once the speed falls below
            // 100.
            if (cmvx != 0 && !isDownload)
            {
                if ((x += cmvx / 100) < 0)
                {
                    x = 0;
                }
                else if (x > xTo)
                {
                    x = xTo;
                }
                else
                {
                    // While the fling stays in range, the drawn offset follows it exactly; on
                    // hitting a bound, x0 eases to it instead.
                    x0 = x;
                }
                cmvx = cmvx * 9 / 10;
                if (cmvx < 100 && cmvx > -100)
                {
                    cmvx = 0;
                }
            }
            if (x0 != x && !isDownload)
            {
                // Eases x0 by a quarter of the gap per update, counted in sixteenths with the
                // remainder kept in cmxMove: a gap of 60 moves 15 pixels, then a gap of 45 moves
                // 11 and carries 4.
                cmxTo = x - x0 << 2;
                cmxMove += cmxTo;
                x0 += cmxMove >> 4;
                cmxMove &= 15;
            }
            // Slides the strip up to yF, covering half of the remaining distance each update but
            // at least 1 pixel.
            if (strY > yF)
            {
                int d;
                if ((d = (strY - yF) >> 1) <= 0)
                {
                    d = 1;
                }
                strY -= d;
            }
            // maxw halves on every update until it reaches 0: 50, 25, 12, 6, 3, 1, 0.
            if (maxw != 0)
            {
                if ((maxw = maxw >> 1) < 0)
                {
                    maxw = 0;
                }
            }
            if (cmyLim > 0)
            {
                cmyLim--;
                // While counting down, IsListMenuOpen is cleared every update, which stops the blinking
                // and the cmdLoad lookup.
                GameScr.IsListMenuOpen = false;
                if (cmyLim == 0)
                {
                    IsActive = false;
                    // The countdown ends by closing the menu and, when a column is selected,
                    // running that command's Perform.
                    if (indexRow >= 0)
                    {
                        model.Command ct = (model.Command)listcmd.elementAt(indexRow);
                        if (ct != null)
                        {
                            ct.Perform();
                        }
                    }
                }
            }
        }
        public void  perform(int idAction, object p)
        {
            // Action 1000 comes from the load command; any other action id is ignored.
            if (idAction == 1000)
            {
                model.ChatLog ct = (model.ChatLog)p;
                // Rebuilds the caller's list in place: the chosen entry loses its label and is
                // removed, each remaining entry becomes a 12001 command with its index as data,
                // and two fixed commands, 12006 and 12008, are added last.
                listcmd.removeAllElements();
                model.MenuController.GetInstance().RemoveLabel(ct.Name);
                model.MenuController.GetInstance().MenuItems.removeElement(ct);
                // idAction is reused as the loop counter from here on.
                idAction = 0;
                while (idAction < model.MenuController.GetInstance().MenuItems.size())
                {
                    model.ChatLog _ct = (model.ChatLog)model.MenuController.GetInstance().MenuItems.elementAt(idAction);
                    listcmd.addElement(new model.Command(_ct.Name, (model.IActionListener)null, 12001, (object)idAction));
                    idAction++;
                }
                listcmd.addElement(new model.Command(CString.NOT_USE_KHI, (model.IActionListener)null, 12006, (object)null));
                listcmd.addElement(new model.Command(CString.ATTACK_SUI, (model.IActionListener)null, 12008, (object)null));
                for (idAction = 0; idAction < listcmd.size(); idAction++)
                {
                    model.Command cm = (model.Command)listcmd.elementAt(idAction);
                    if (Library.mFont.Tahoma7Yellow.getWidth(cm.Caption) > this.WCmd - 8)
                    {
                        cm.Options = Library.mFont.Tahoma7Yellow.WrapToArray(cm.Caption, this.WCmd - 8);
                    }
                }
                // The scroll bound and target are recomputed for the new length; xF and curW keep
                // the values set in Open.
                if ((xTo = (listcmd.size() * this.WCmd - Game3.CCanvas.ScreenWidth)) < 0)
                {
                    xTo = 0;
                }
                if ((x = (indexRow * this.WCmd + this.WCmd - Game3.CCanvas.ScreenWidth / 2)) > xTo)
                {
                    x = xTo;
                }
                if (x < 0)
                {
                    x = 0;
                }
                if (indexRow == listcmd.size() - 1 || indexRow == 0)
                {
                    x0 = x;
                }
            }
        }
    }
}
