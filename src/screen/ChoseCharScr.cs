/*
 * Character selection screen with three slots side by side, shared through GetInstance. Per-slot
 * arrays (names, levels, part ids, class ids) are filled elsewhere before show, and a null name
 * marks an empty slot. Input moves the selection with key slots 4 and 6 or a pointer press over
 * the row. Releasing the pointer inside the row starts a five-frame countdown in update, after
 * which vaogame either sends the selected name to the server and pauses behind a message, or opens
 * CreateCharScr for an empty slot. show frees the tile set and jumps straight to creation when no
 * slot holds a name.
 */
using System;
using Game3;
using Library;
using model;
using network;
using Maps;
using Auth;
using Microsoft.Xna.Framework;

namespace screen
{
    public sealed class ChoseCharScr : CScreen, IActionListener
    {
        public static ChoseCharScr instance;
        /// <summary>
        /// Name last sent to the server by vaogame.
        /// </summary>
        public static string lastSelect = "";

        /// <summary>
        /// Slot 0 to 2, or -1 after a pointer release outside the row. Keys wrap 2 to 0 and 0 to 2.
        /// </summary>
        public int SelectedIndex;
        /// <summary>
        /// Indexed by slot; paint reads entries 0 to 2 of each, so every array needs at least
        /// three.
        /// </summary>
        public int[] BodyIds;
        public int[] LegIds;
        public int[] HairIds;
        public int[] WeaponIds;
        public int[] Levels;
        public string[] Names;
        public string[] Descriptions;
        public sbyte[] ClassIds;

        int slotWidth;
        int slotHeight;
        int slotGap;
        int startX; // start pos Ox
        int startY; // start pos Oy 
        Command enterCommand; // lenh vao game
        /// <summary>
        /// Frames left before vaogame runs; 0 means nothing is pending.
        /// </summary>
        int enterDelay = 0;

        public static ChoseCharScr GetInstance()
        {
            if (instance == null)
            {
                instance = new ChoseCharScr();
            }
            return instance;
        }

        /// <summary>
        /// Cleared by show as soon as any name is non-null.
        /// </summary>
        public bool AllSlotsEmpty = true;

        public ChoseCharScr()
        {
            // Layout example for a 176 px keyboard screen: slotWidth 48, so startX = ((176 - 144)
            // >> 1) - 5 = 11.
            slotWidth = 48;
            slotHeight = 85;
            if (CCanvas.ScreenWidth < 160)
                slotWidth = 32;

            slotGap = 7;
            startX = (CCanvas.ScreenWidth - 3 * slotWidth >> 1) - 5;
            startY = CCanvas.HalfHeight - (slotHeight >> 1) + 10;

            // Larger pointer layout. At width 480: startX = ((480 - 222) >> 1) - 20 = 109. At
            // width 240 the narrow branch gives ((240 - 222) >> 1) - 6 = 3.
            if (CCanvas.HasPointerEvents && CCanvas.ScreenWidth > 200)
            {
                slotWidth = 74;
                slotGap = 25;
                slotHeight = 110;
                startX = (CCanvas.ScreenWidth - 3 * slotWidth >> 1) - 20;
                startY = CCanvas.HalfHeight - (slotHeight >> 1);
                if (CCanvas.ScreenWidth < 320)
                {
                    slotGap = 6;
                    startX = (CCanvas.ScreenWidth - 3 * slotWidth >> 1) - 6;
                }
            }
            // Commands.
            this.left = null;
            this.enterCommand = new Command(CString.bs, this, 1000, null);
            this.center = new Command("", this, 1000, null);
            this.right = new Command(CString.as_Renamed, this, 1001, null);

            // Keyboard devices enter through the left soft key. Pointer devices drop left and
            // center and select by tapping a slot.
            left = enterCommand;
            if (CCanvas.HasPointerEvents)
            {
                center = null;
                left = null;
            }

            // Giving right an explicit X and Y makes IsCommandPressed hit-test it there instead of
            // in the bottom-right slot. At width 480, X is 328.
            if (CCanvas.HasPointerEvents && CCanvas.ScreenWidth >= 320)
            {
                right.X = CCanvas.ScreenWidth / 2 + 88;
                right.Y = CCanvas.ScreenHeight - 26;
            }
        }

        void vaogame()
        {
            // Requires SelectedIndex in 0 to 2; update calls this only when it is at least 0.
            if (Names[SelectedIndex] != null)
            {
                lastSelect = Names[SelectedIndex];
                GameService.GetInstance().SendStringOp126(Names[SelectedIndex]);
                CCanvas.ShowMessageWithClose(CString.t);
                CCanvas.IsPaused = true;
            }
            else
            {
                CreateCharScr.b().show();
            }
        }

        public override void input()
        {
            // Soft keys are handled first by the base class.
            base.input();
            if (CCanvas.keyHold[6])
            {
                this.SelectedIndex++;
                if (this.SelectedIndex >= 3)
                {
                    this.SelectedIndex = 0;
                }
            }
            if (CCanvas.keyHold[4])
            {
                this.SelectedIndex--;
                if (this.SelectedIndex < 0)
                {
                    this.SelectedIndex = 2;
                }
            }
            if (CCanvas.IsPointerDown && CCanvas.IsPointerInRectStrict(this.startX, this.startY, 3 * (this.slotWidth + this.slotGap), this.slotHeight))
            {
                int num;
                // Slot index from pointer x. With startX 109 and a stride of 99, x = 300 gives 191
                // / 99 = 1. The hit rectangle includes the trailing gap, so the index is clamped
                // to 0 to 2.
                if ((num = (CCanvas.PointerX - this.startX) / (this.slotWidth + this.slotGap)) > 2)
                {
                    num = 2;
                }
                if (num < 0)
                {
                    num = 0;
                }
                this.SelectedIndex = num;
            }
            // A release inside the row schedules entry. A release outside clears the selection,
            // which also stops a pending entry, since update checks SelectedIndex >= 0.
            if (CCanvas.isPointerJustRelease)
            {
                if (CCanvas.IsPointerInRectStrict(this.startX, this.startY, 3 * (this.slotWidth + this.slotGap), this.slotHeight))
                {
                    enterDelay = 5;
                }
                else
                {
                    this.SelectedIndex = -1;
                }
            }
            // Held keys are cleared after being read, so one press moves the selection one slot.
            CCanvas.ClearKeyPressed();
            CCanvas.ClearKeyHold();
        }

        public override void update()
        {
            // Advances the shared GameScr.CameraX by one each frame and wraps it to 100 once it
            // passes 3 * ScreenWidth + 100.
            if (++GameScr.CameraX > CCanvas.ScreenWidth * 3 + 100)
            {
                GameScr.CameraX = 100;
            }

            if (enterDelay > 0)
            {
                enterDelay--;
                if (enterDelay == 0 && SelectedIndex >= 0)
                {
                    vaogame();
                }
            }
        }
        public override void show()
        {
            // Releases tile data and collects garbage before switching screens.
            TileMap.ReleaseTileSet();
            SupportClass.WriteLine("Load data size: " + Session_ME.GetInstance().strRecvByteCount);
            GC.Collect();
            base.show();
            for (int i = 0; i < Names.Length; i++)
            {
                if (Names[i] != null)
                {
                    AllSlotsEmpty = false;
                    break;
                }
            }

            if (AllSlotsEmpty)
                CreateCharScr.b().show();
        }

        /// <summary>
        /// Row 0 of poseTable for the frame gives the slot index and x and y offsets. The y offset
        /// is subtracted, so a positive value draws the part higher.
        /// </summary>
        private static void DrawPart(mGraphics g, BodyPart part, int frame, int x, int y)
        {
            var info = player.Char.poseTable[0][frame];
            var piece = part.Slots[info[0]];
            BigImage.Draw(g, piece.ImageId, x + info[1] + piece.Dx, y - info[2] + piece.Dy, 0, 0);
        }

        public override void paint(mGraphics g)
        {
            g.setColor(0);
            g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
            CCanvas.DrawBackground(g);
            int i = 0;
            while (i < 3)
            {
                if (this.SelectedIndex == i)
                {
                    UiPainter.FillHighlight(this.startX + (i * (this.slotWidth + this.slotGap)), this.startY, slotWidth, slotHeight, g);
                }
                else
                {
                    UiPainter.FillPanel(this.startX + (i * (this.slotWidth + this.slotGap)), this.startY, slotWidth, slotHeight, g);
                }
                UiPainter.DrawFrameOutline(this.startX + (i * (this.slotWidth + this.slotGap)), this.startY, slotWidth, slotHeight, g);
                i++;
            }

            i = 0;
            while (i < 3)
            {
                if (Names[i] != null)
                {
                    BodyPart body = GameScr.BodyParts[BodyIds[i]];
                    BodyPart leg = GameScr.BodyParts[LegIds[i]];
                    BodyPart hair = GameScr.BodyParts[HairIds[i]];
                    BodyPart weapon = GameScr.BodyParts[WeaponIds[i]];
                    // A body part with fewer than 8 slots, or with any slot missing or its image
                    // not ready, is replaced by the part player.Char.c2 returns for the slot's
                    // class id.
                    if (body.Slots != null && body.Slots.Length >= 8)
                    {
                        for (int j = 0; j < body.Slots.Length; j++)
                        {
                            if (body.Slots[j] == null || !BigImage.IsReady(body.Slots[j].ImageId))
                            {
                                body = player.Char.c2(ClassIds[i]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        body = player.Char.c2(ClassIds[i]);
                    }
                    int x = startX + (i * (slotWidth + slotGap)) + slotWidth / 2;
                    int y;
                    // Without pointer events, the figure sits lower and only the selected slot's
                    // name, level and description are drawn, centered above the row. With pointer
                    // events, each slot shows its own text beneath the figure, and the description
                    // only when the screen is wider than 200 px.
                    if (!CCanvas.HasPointerEvents)
                    {
                        y = startY + slotHeight / 2 + 16;
                        // Draw order is weapon, body, leg, hair, so later parts cover earlier
                        // ones.
                        DrawPart(g, weapon, 3, x, y);
                        DrawPart(g, body, 0, x, y);
                        DrawPart(g, leg, 1, x, y);
                        DrawPart(g, hair, 2, x, y);

                        if (SelectedIndex == i)
                        {
                            mFont.Tahoma8BBold.drawString(g, CString.fL[0] + ": " + Names[i], CCanvas.HalfWidth, startY - 45, 2);
                            mFont.Tahoma7BWhite.drawString(g, CString.fL[1] + ": " + Levels[i], CCanvas.HalfWidth, startY - 28, 2, mFont.Tahoma7);
                            mFont.Tahoma7BWhite.drawString(g, Descriptions[i], CCanvas.HalfWidth, startY - 16, 2, mFont.Tahoma7);
                        }
                    }
                    else
                    {
                        y = startY + slotHeight / 2 - 5;
                        DrawPart(g, weapon, 3, x, y);
                        DrawPart(g, body, 0, x, y);
                        DrawPart(g, leg, 1, x, y);
                        DrawPart(g, hair, 2, x, y);
                        mFont.Tahoma8BBold.drawString(g, Names[i], x, startY + slotHeight / 2 + 5, 2);
                        mFont.Tahoma7BWhite.drawString(g, CString.fL[1] + ": " + Levels[i], x, startY + slotHeight / 2 + 22, 2);
                        if (CCanvas.ScreenWidth > 200)
                        {
                            mFont.Tahoma7BWhite.drawString(g, Descriptions[i], x, startY + slotHeight / 2 + 34, 2);
                        }
                    }
                }
                i++;
            }
            // Draws the bottom bar and soft-key labels over the slots.
            base.paint(g);
        }

        /// <summary>
        /// Action ids come from the commands built in the constructor: 1000 enters with the
        /// selected slot, and 1001 closes the session before calling ReturnToCharSelect.
        /// </summary>
        public void perform(int idAction, object p)
        {
            switch (idAction)
            {
                case 1000:
                    vaogame();
                    return;
                case 1001:
                    Session_ME.GetInstance().close();
                    CCanvas.instance.ReturnToCharSelect();
                    return;
            }
        }
    }
}
