#region

using Auth;
using Game3;
using Library;
using Maps;
using model;
using network;
using player;
using Exception = System.Exception;
using Math = System.Math;

#endregion

namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IAccountClient
    {
        public string[] XuAmounts = new[]
                                        {
                                            "10000", "20000", "30000", "50000", "100000", "200000", "500000",
                                            "1000000", "5000000"
                                        };

        public string promptText = string.Empty;

        public string tradeText = string.Empty;

        public int ActiveCharIndex = -1;

        public int pendingIndex = -1;

        private readonly int pageSize = 6;

        private readonly int[] markerXs = new int[2];

        private readonly int[] markerYs = new int[2];

        private int cycleIndex = -1;

        private readonly int[] LevelColors = new[]
                                                 {
                                                     0, 0, 0, 0, 600841, 600841, 667658, 667658, 3346944,
                                                     3346688, 4199680, 5052928, 3276851, 3932211, 4587571, 5046280,
                                                     6684682, 3359744
                                                 };

        /// <summary>
        /// Each row holds six values, one for each entry in BandSizes.
        /// </summary>
        private readonly int[][] ActionTexts = new[]
                                                   {
                                                       new[] { 18687, 16869, 15052, 13235, 11161, 9344 },
                                                       new[] { 45824, 39168, 32768, 26112, 19712, 13056 },
                                                       new[] { 16744192, 15037184, 13395456, 11753728, 10046464, 8404992 },
                                                       new[] { 13500671, 12058853, 10682572, 9371827, 7995545, 6684800 },
                                                       new[] { 16711705, 15007767, 13369364, 11730962, 10027023, 8388621 }
                                                   };

        private readonly int[] BandSizes = new[] { 2, 1, 1, 1, 1, 1 };

        public string[] maStr = new[] { "LEFT", "UP", "RIGHT" };

        private int LastZoneIndex = -1;

        public GameScr()
        {
            // ci is the center key shown after a reset while the player is dead or in state 14 or
            // 5, as set in ClearState.
            ci_Renamed_Field = new Command(CString.fY[0], 11038);
            AreaHeight = 30;
            MapMode = 0;
            PendingText = string.Empty;
            DefaultFont = mFont.d2;
            gX = new sbyte[] { -1, -1, -1, -1, -1, -1 };
            SelectedIndex = 0;
            ChatMessages = new ElementVector<ListItem>();
            hq = string.Empty;
            // Cells shrink to 20 on 128-wide screens and on any screen 208 pixels high or less.
            if (CCanvas.ScreenWidth == 128 || CCanvas.ScreenHeight <= 208)
            {
                CellSize = 20;
            }

            er = new Command(CString.bf, 11002);
            eq = new Command(CString.cV, 11003);
            // Commands labelled this way show text only on touch screens. Elsewhere their label is
            // the empty string and they are triggered by key.
            ge = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11004);
            gd = new Command(CString.ap, 11005);
            ep = new Command(CString.cV, 11006);
            gc = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11007);
            gb = new Command(CString.ap, 11008);
            SelectCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11009);
            CancelCommand = new Command(CString.ap, 11010);
            fY = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11011);
            ConfirmCommand2 = new Command(CString.ap, 11012);
            fW = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11013);
            MenuCommand = new Command(CString.ap, 11014);
            buyHpCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11015);
            buyItemCommand = new Command(CString.ap, 11016);
            RightCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11017);
            useItemCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 13001);
            LeftCommand2 = new Command(CString.ap, 11018);
            ffR = new Command(CString.ap, 13002);
            fM = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11019);
            fL = new Command(CString.ap, 11020);
            ffJ = new Command(CString.ap, 14022);
            ffK = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 14023);
            fO = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 14018);
            fN = new Command(CString.ap, 14019);
            ReturnCommand = new Command(CString.D, 11021);
            ConfirmCommand3 = new Command(CString.bs, 11022);
            ActionCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11023);
            gA = new Command(CString.ab, 11024);
            gB = new Command(CString.ac, 110244);
            gz = new Command(CString.D, 11025);
            gx = new Command(CString.Z, 11026);
            CancelCommand2 = new Command(CString.aa, 110221);
            ffH = new Command(CString.bs, 11027);
            ffG = new Command(CString.bs, 11028);
            centerCommand = new Command(CString.bs, 11029);
            ffE = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11030);
            new Command(CString.bI, 11021);
            LeftCommand = new Command(CString.v, 11000);
            cB_Renamed_Field = new Command("Focus", 11001);
            fx = new Command(CString.cO, 11032);
            fy = new Command(CString.bf, 11033);
            fz = new Command(CString.ag, 11034);
            leftCommand = new Command(CString.ag, 14014);
            CloseCommand = new Command(CString.ag, 11035);
            ConfirmCommand = new Command(CString.aj, 11036);
            thirdCommand = new Command(CString.ag, 11037);
            new Command("240", 110381);
            new Command("360", 1103911);
            new Command("Toàn Map", 110401);
            // On touch layouts with h set, the left key becomes an icon near the top-right corner,
            // or bottom-centre when i is set, and cB is placed at the screen's far corner.
            if (CCanvas.HasPointerEvents && CCanvas.h_Renamed_Field)
            {
                LeftCommand.X = ScreenWidth - 135;
                LeftCommand.Y = 6;
                LeftCommand.Icon = BackgroundImage;
                cB_Renamed_Field.X = ScreenWidth;
                cB_Renamed_Field.Y = ScreenHeight;
                if (CCanvas.i_Renamed_Field)
                {
                    LeftCommand.X = (ScreenWidth / 2) - 38;
                    LeftCommand.Y = ScreenHeight - 34;
                }
            }

            cB_Renamed_Field.Icon = CCanvas.loadImage("/u/fc.png");
            left = LeftCommand;
            right = cB_Renamed_Field;
        }

        /// <summary>
        /// aP stays set only on a touch screen at least 320 wide that is not in either of the two
        /// tab states listed. While a blocking dialog is up, the right key is always forced to
        /// ReturnCommand.
        /// </summary>
        private void UpdateFrame()
        {
            if (!CCanvas.HasPointerEvents || (CCanvas.HasPointerEvents && (CCanvas.ScreenWidth < 320 || ((aQ_Renamed_Field && TabIndex > 0) || (IsStepActive && TabIndex == 0))))
            )
            {
                aP_Renamed_Field = false;
            }

            cL_Renamed_Field = false;
            if (HasBlockingDialog())
            {
                BuildSoftKeys();
                right = ReturnCommand;
                return;
            }

            UpdateSoftKeys();
        }

        private void ShowAttackCommand()
        {
            // The attack prompt appears for cG values 1 to 4, or always on touch screens. The
            // defend prompt below needs 1 to 4 on every device.
            if ((cG_Renamed_Field > 0 && cG_Renamed_Field <= 4) || CCanvas.HasPointerEvents)
            {
                CCanvas.InputDialog.a(CString.er, ep, 1);
            }
        }

        private void ShowDefendCommand()
        {
            if (cG_Renamed_Field > 0 && cG_Renamed_Field <= 4)
            {
                CCanvas.InputDialog.a(CString.er, eq, 1);
            }
        }

        private void ShowDialogCommand()
        {
            if (aO_Renamed_Field)
            {
                CCanvas.InputDialog.a(CString.bF, er, 0);
            }
        }

        private void StartBattle()
        {
            aQ_Renamed_Field = true;
            SetPopupBounds(175, 200);
            UpdateSoftKeys();
            // Op93 is sent only on tab 3, and only when CurrentPlayer shares the local player's
            // cc2.
            if (TabIndex == 3 && CurrentPlayer.cc2 == Char.myChar().cc2)
            {
                GameService.GetInstance().SendStringAndByteOp93(CurrentPlayer.name, 0);
            }

            if (TabIndex == 5)
            {
                // Tab 5 uses a 2×2 button grid, with columns 126 pixels apart and rows 35 pixels
                // apart. A fifth button sits CellSize + 7 to the right of the first and 5 pixels
                // higher.
                buttonXs = new int[5];
                buttonYs = new int[5];
                ContentX = PopupX + 5;
                ContentY = PopupY + 35;
                buttonXs[0] = ContentX + 5;
                buttonYs[0] = ContentY + 35;
                buttonXs[1] = ContentX + 5;
                buttonYs[1] = ContentY + 70;
                buttonXs[2] = ContentX + 131;
                buttonYs[2] = ContentY + 35;
                buttonXs[3] = ContentX + 131;
                buttonYs[3] = ContentY + 70;
                buttonXs[4] = buttonXs[0] + CellSize + 7;
                buttonYs[4] = buttonYs[0] - 5;
            }

            right = new Command(CString.bI, 11060);
        }

        private void doBanThan()
        {
            Scroller.a();
            SkillPanel.a();
            cL_Renamed_Field = false;
            cw_Renamed_Field = new Command(CString.ck[0], 1100011);
            cx_Renamed_Field = new Command(CString.ck[1], 1100012);
            cy_Renamed_Field = new Command(CString.ck[2], 1100013);
            cA_Renamed_Field = new Command(CString.ck[3], 1100014);
            cz_Renamed_Field = new Command(CString.ck[4], 1100015);
            var commands = new ElementVector<Command>();
            commands.addElement(cw_Renamed_Field);
            commands.addElement(cx_Renamed_Field);
            commands.addElement(cy_Renamed_Field);
            commands.addElement(cA_Renamed_Field);
            commands.addElement(cz_Renamed_Field);
            commands.addElement(new Command(CString.ck[5], 1100016));
            CCanvas.MenuScreen.a(commands);
        }

        private static void doTongHop()
        {
            var commands = new ElementVector<Command>();
            commands.addElement(new Command(CString.gm[0], 110002));
            commands.addElement(new Command(CString.gm[1], 1100032));
            commands.addElement(new Command(CString.gm[2], 1100033));
            commands.addElement(new Command(CString.e, 1100034));
            commands.addElement(new Command(CString.R, LoginScr.b(), 1004, null));
            CCanvas.MenuScreen.a(commands);
        }

        private static void doMenu()
        {
            var commands = new ElementVector<Command>();
            // The account-verification entry is listed only at level 3 or higher, and only when
            // AccountData.b() also holds.
            if (Char.myChar().level >= 3 && AccountData.b())
            {
                commands.addElement(new Command("Xác thực tài khoản", 1100181));
            }

            commands.addElement(new Command(CString.dI[1], 110001));
            commands.addElement(new Command(CString.dI[3], 110003));
            commands.addElement(new Command(CString.dI[6], 110006));
            commands.addElement(new Command(CString.dI[18], 110018));
            commands.addElement(new Command("Tự sát", 110020));
            commands.addElement(new Command(CString.dI[16], 110016));
            commands.addElement(new Command(CString.dI[4], 110004));
            CCanvas.MenuScreen.a(commands);
        }

        private void ShowChoiceScreen()
        {
            // Every Show method calls ClearState first, because it returns held items and resets
            // TabIndex, left and right. Only after that are this screen's own flag and keys set.
            ClearState();
            cQ_Renamed_Field = true;
            TabIndex = cC_Renamed_Field;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.dI[2], 110002);
            center = new Command(CString.ce, 110019);
        }

        private void ShowTradeScreen()
        {
            ClearState();
            cS_Renamed_Field = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            GameService.GetInstance().SendEmptyOpMinus77();
            RefreshPartyCommands();
        }

        private void ShowItemScreen()
        {
            ClearState();
            // An ActiveCharIndex of 0 counts as no selection, like any negative value, and is
            // reset to −1 with the cursor on row 0.
            if (ActiveCharIndex > 0)
            {
                CursorRow = Char.d(ActiveCharIndex);
            }
            else
            {
                CursorRow = 0;
                ActiveCharIndex = -1;
            }

            HasTarget = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
        }

        private void ShowPartyScreen()
        {
            ClearState();
            cR_Renamed_Field = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            RefreshTradeCommands();
        }

        public void ShowRequestScreen()
        {
            ClearState();
            IsTransitioning = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = center = null;
            CursorRow = 0;
        }

        public void ShowInviteScreen()
        {
            ClearState();
            cT_Renamed_Field = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = center = null;
            CursorRow = 0;
        }

        private void ShowLeaveScreen()
        {
            ClearState();
            aO_Renamed_Field = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.bh, 11044);
            center = null;
            CursorRow = 0;
            GameService.GetInstance().SendEmptyOpMinus85();
        }

        private void ShowDisbandScreen()
        {
            ClearState();
            cU_Renamed_Field = true;
            dO = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.bh, 14017);
            center = null;
            CursorRow = 0;
            GameService.GetInstance().SendEmptyOpMinus84();
        }

        /// <summary>
        /// This runs only while the screen opened by ShowTradeScreen (cS) is up. The center key is
        /// offered only when the cursor is on a valid row whose member name differs from the local
        /// player's.
        /// </summary>
        public void RefreshPartyCommands()
        {
            if (!cS_Renamed_Field)
            {
                return;
            }

            left = center = null;
            left = new Command(CString.v, 11045);
            if (NearbyPlayers.size() <= 0 || CursorRow < 0 || CursorRow >= NearbyPlayers.size())
            {
                return;
            }

            PartyMember member = NearbyPlayers.elementAt(CursorRow);
            if (member != null && !Char.myChar().name.Equals(member.d))
            {
                center = new Command(CString.bs, 11046);
            }
        }

        /// <summary>
        /// This runs only under cR. It always resets the cursor to row 0. An empty list gets
        /// command 11047, and otherwise the first entry's a2, compared against the local cc2, picks
        /// between the two left commands.
        /// </summary>
        public void RefreshTradeCommands()
        {
            if (!cR_Renamed_Field)
            {
                return;
            }

            left = center = null;
            CursorRow = 0;
            if (BagItems.size() == 0)
            {
                center = null;
                left = new Command(CString.v, 11047);
                return;
            }

            PartyMember leader;
            if ((leader = BagItems.firstElement()).a2 == Char.myChar().cc2)
            {
                left = new Command(CString.gc, 11070, leader);
            }
            else
            {
                left = new Command(CString.gb, 11071);
            }
        }

        private static void ShowMapIfNeeded()
        {
            // The map screen opens for any SignedDirection other than 1.
            if (TileMap.SignedDirection != 1)
            {
                MapScr.b().show();
            }
        }

        /// <summary>
        /// Reads a count byte, then that many value/count byte pairs. If reading fails, the error
        /// is logged, the arrays keep whatever was read, and the popup still opens.
        /// </summary>
        public void a(Message mss)
        {
            Notice.Reset();
            try
            {
                ReceivedValues = new int[mss.reader().readByte()];
                ReceivedCounts = new int[ReceivedValues.Length];
                for (int i = 0; i < ReceivedValues.Length; i++)
                {
                    ReceivedValues[i] = mss.reader().readByte();
                    ReceivedCounts[i] = mss.reader().readByte();
                }
            }
            catch (Exception ex)
            {
                SupportClass.WriteStackTrace(ex);
            }

            IsAwaitingReply = true;
            select = TileMap.SignedCounter;
            SetPopupBounds(175, 200);
            left = new Command(CString.bs, 11067);
            center = new Command(string.Empty, 11067);
            right = ReturnCommand;
        }

        public void ResetScreen()
        {
            try
            {
                // ClearState must run before aR is set. This way the old session's items are
                // returned first, and the next ClearState returns this session's twelve-slot
                // offers and sends op57.
                ClearState();
                tradeText = string.Empty;
                bg_Renamed_Field = 0;
                bg_Renamed_Field = bh_Renamed_Field = bi_Renamed_Field = bj_Renamed_Field = 0;
                aR_Renamed_Field = true;
                aB_Renamed_Field = new Item[12];
                aC_Renamed_Field = new Item[12];
                TabIndex = 0;
                SetPopupBounds(175, 200);
                right = ReturnCommand;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works out the view size, the camera start, the visible tile window and the soft-key
        /// positions from the canvas size. The camera and tile ranges depend on the current map and
        /// the player's position, so this must run after both are set.
        /// </summary>
        public static void a(bool fullScreen)
        {
            ScreenWidth = CCanvas.ScreenWidth;
            if (!CCanvas.HasPointerEvents || !CCanvas.h_Renamed_Field)
            {
                bT2 = 36;
                if (CCanvas.HasPointerEvents)
                {
                    bT2 += 3;
                }
            }
            else
            {
                bT2 = 8;
            }

            // Without touch, bT2 is 36, giving 320 − 36 − 20 = 264 for a 320-pixel canvas; touch
            // without h gives bT2 = 39. Later lines can override this, and the 160 → 150 case
            // comes last, so it wins even in full screen.
            ScreenHeight = CCanvas.ScreenHeight - bT2 - 20;
            if (fullScreen)
            {
                ScreenHeight = CCanvas.ScreenHeight;
            }

            if (CCanvas.HasPointerEvents && CCanvas.h_Renamed_Field)
            {
                ScreenHeight = CCanvas.ScreenHeight;
            }

            if (CCanvas.ScreenHeight == 160)
            {
                ScreenHeight = 150;
            }

            ChatBoxWidth = ScreenWidth;
            if (CCanvas.ScreenWidth > 176)
            {
                ChatBoxWidth -= 50;
            }

            ChatBoxY = CCanvas.ScreenHeight - UiPainter.BarHeight - bT2;
            ButtonBaseX = ScreenWidth >> 1;
            HalfScreenHeight = ScreenHeight >> 1;
            TwoThirdsHeight = 2 * ScreenHeight / 3;
            SixthScreenWidth = ScreenWidth / 6;
            TilesAcrossView = (ScreenWidth / TileMap.TileSize) + 2;
            TilesDownView = (ScreenHeight / TileMap.TileSize) + 2;
            // The extra column is tested against 24 pixels rather than TileSize. With 24-pixel
            // tiles, a width of 240 gives 10 + 2 = 12 columns and a width of 250 gives 10 + 2 + 1
            // = 13.
            if (ScreenWidth % 24 != 0)
            {
                TilesAcrossView++;
            }

            maxCameraX = (TileMap.width - 1) * TileMap.TileSize - ScreenWidth;
            maxCameraY = (TileMap.height - 1) * TileMap.TileSize - ScreenHeight;
            if (CCanvas.HasPointerEvents && CCanvas.h_Renamed_Field)
            {
                maxCameraY += 60;
            }

            // The camera leads the player by a sixth of the width in the facing direction. For
            // example, x 500 on a 240 width gives 500 − 120 + 40 × moveLR, which is 420 when
            // moveLR is 1.
            CameraX = SkillTargetX = Char.myChar().x - ButtonBaseX + (SixthScreenWidth * Char.myChar().moveLR);
            CameraY = SkillTargetY = Char.myChar().y - TwoThirdsHeight;
            // The left edge is held at 24 rather than 0. The max clamp runs after it, so on a map
            // narrower than the view the upper limit wins and CameraX can still drop below 24.
            if (CameraX < 24)
            {
                CameraX = 24;
            }

            if (CameraX > maxCameraX)
            {
                CameraX = maxCameraX;
            }

            if (CameraY < 0)
            {
                CameraY = 0;
            }

            if (CameraY > maxCameraY)
            {
                CameraY = maxCameraY;
            }

            // The tile window starts one column left of the camera, but never below 0. width and
            // height are taken before CameraY2 is floored.
            if ((CameraX2 = (CameraX / TileMap.TileSize) - 1) < 0)
            {
                CameraX2 = 0;
            }

            CameraY2 = CameraY / TileMap.TileSize;
            width = CameraX2 + TilesAcrossView;
            height = CameraY2 + TilesDownView;
            if (CameraY2 < 0)
            {
                CameraY2 = 0;
            }

            if (height > TileMap.height - 1)
            {
                height = TileMap.height - 1;
            }

            // The scroll limits are four times the visible tile span, capped at the map size.
            // MapOffset and ViewOffset then start two screens before the player and end at the map
            // edge.
            if ((TileMap.ScrollLimitX = (width - CameraX2) << 2) > TileMap.width)
            {
                TileMap.ScrollLimitX = TileMap.width;
            }

            if ((TileMap.ScrollLimitY = (height - CameraY2) << 2) > TileMap.height)
            {
                TileMap.ScrollLimitY = TileMap.height;
            }

            if ((TileMap.MapOffsetX = ((Char.myChar().x - (2 * ScreenWidth)) / TileMap.TileSize)) < 0)
            {
                TileMap.MapOffsetX = 0;
            }

            if ((TileMap.MapOffsetY = TileMap.MapOffsetX + TileMap.ScrollLimitX) > TileMap.width)
            {
                TileMap.MapOffsetY = TileMap.width;
            }

            if ((TileMap.ViewOffsetX = ((Char.myChar().y - (2 * ScreenHeight)) / TileMap.TileSize)) < 0)
            {
                TileMap.ViewOffsetX = 0;
            }

            if ((TileMap.ViewOffsetY = TileMap.ViewOffsetX + TileMap.ScrollLimitY) > TileMap.height)
            {
                TileMap.ViewOffsetY = TileMap.height;
            }

            ChatScreen.GetInstance().Callback = instance;
            ChatScreen.GetInstance().ChatField.y = CCanvas.ScreenHeight - 35 - ChatScreen.GetInstance().ChatField.height;
            if (!CCanvas.HasPointerEvents || !CCanvas.h_Renamed_Field)
            {
                TileMap.SetViewSize(CCanvas.ScreenWidth - 51, ChatBoxY - 4, 50, 40);
            }
            else
            {
                TileMap.SetViewSize(CCanvas.ScreenWidth - 60, 0, 60, 42);
            }

            if (CCanvas.HasPointerEvents)
            {
                Counter = ScreenHeight - 88;
                sidePanelX = ScreenWidth - 100;
                sidePanelY = 2;
                if (CCanvas.i_Renamed_Field)
                {
                    sidePanelX = (ScreenWidth / 2) - 2;
                    sidePanelY = Counter + 50;
                }

                ey = 1;
                ez = Counter + 50;
                eC = 42;
                PendingDelay = Counter + 50;
                eE = ScreenWidth - 50;
                eF = Counter + 35;
                layoutIndex = 22;
                eH = Counter + 19;
                eI = ScreenWidth - 74;
                RetryCount = Counter + 13;
                eK = ScreenWidth - 85;
                eL = Counter + 50;
                eM = ScreenWidth - 37;
                eN = Counter - 1;
                if (CCanvas.ScreenWidth >= 360)
                {
                    eH -= 5;
                    layoutIndex += 6;
                    eC += 12;
                    eN -= 2;
                    RetryCount -= 2;
                    eI -= 2;
                    eK -= 2;
                }
            }

            SlotOffsetsX = new int[SkillList.Length];
            SlotOffsetsY = new int[SkillList.Length];

            if (CCanvas.HasPointerEvents)
            {
                if (CCanvas.i_Renamed_Field)
                {
                    slotBaseX = 2;
                    eR = 55;
                }
                else
                {
                    if (CCanvas.ScreenWidth <= 320)
                    {
                        // Centres the skill row on the screen. For 5 slots and ButtonBaseX 160
                        // this is 160 − 62 = 98, and on screens 320 wide or less it is moved 15
                        // further left, to 83.
                        slotBaseX = ButtonBaseX - (SkillList.Length * 25 / 2) - 15;
                    }
                    else
                    {
                        slotBaseX = ButtonBaseX - (SkillList.Length * 25 / 2);
                    }

                    eR = Counter + 58;
                }

                eS = 5;
                // With touch, slots sit in one row, one every 25 + eS = 30 pixels. The early
                // return keeps the vertical layout below, 25 pixels per slot, for non-touch
                // screens only.
                for (var i = 0; i < SlotOffsetsX.Length; i++)
                {
                    SlotOffsetsX[i] = i * (25 + eS);
                    SlotOffsetsY[i] = eR;
                }

                return;
            }

            slotBaseX = 0;
            for (var i = 0; i < SlotOffsetsY.Length; i++)
            {
                SlotOffsetsX[i] = 2;
                SlotOffsetsY[i] = 2 + (i * 25);
            }
        }

        public static void AttackNearestNpc()
        {
            NonPlayerCharacter npc = instance.getNPCNear(13);
            if (npc != null)
            {
                if (Math.Abs(npc.x - Char.myChar().x) <= 150 || Math.Abs(npc.y - Char.myChar().y) <= 150)
                {
                    Char.myChar().moveTo(npc.x > 150 ? npc.x - 150 : npc.x + 150, npc.y);
                }
            }

            GameService.GetInstance().SendEmptyOp36();
        }

        /// <summary>
        /// The MP check comes first, and only it may trigger an automatic attack, when tuSatHetMP
        /// is set. The method returns true only for an active skill that is either levelled or has
        /// lvMax ≤ 0, while itemBodys[1] is filled.
        /// </summary>
        private static bool CanUseSkill()
        {
            if (Char.myChar().actSkill != null && Char.myChar().mp < Char.myChar().actSkill.mpUse)
            {
                ScrollBanner.Show(CString.dZ);
                if (Char.tuSatHetMP)
                {
                    AttackNearestNpc();
                }

                return false;
            }

            if (Char.myChar().actSkill != null)
            {
                if (Char.myChar().actSkill.info.lvMax <= 0 || Char.myChar().actSkill.level != 0)
                {
                    if (Char.myChar().itemBodys[1] == null)
                    {
                        chatAlone(CString.fN);
                        return false;
                    }

                    return true;
                }
            }

            chatAlone(CString.fM);
            return false;
        }

        /// <summary>
        /// Puts every item held by an open panel back into its bag slot, keyed by the item's own
        /// index, then clears all panel flags and soft keys. The restore blocks must stay ahead of
        /// the flag resets, because those flags decide which held arrays are returned.
        /// </summary>
        public void ClearState()
        {
            if (Char.myChar().bagItems != null)
            {
                int i;
                if (IsListOpen || IsAlertOpen)
                {
                    if (ay_Renamed_Field != null)
                    {
                        for (i = 0; i < ay_Renamed_Field.Length; i++)
                        {
                            if (ay_Renamed_Field[i] != null)
                            {
                                Char.myChar().bagItems[ay_Renamed_Field[i].index] = ay_Renamed_Field[i];
                                ay_Renamed_Field[i] = null;
                            }
                        }
                    }
                }

                if (IsAddingItems)
                {
                    if (aH_Renamed_Field != null)
                    {
                        Char.myChar().bagItems[aH_Renamed_Field.index] = aH_Renamed_Field;
                        aH_Renamed_Field = null;
                    }

                    if (az_Renamed_Field != null)
                    {
                        for (i = 0; i < az_Renamed_Field.Length; i++)
                        {
                            if (az_Renamed_Field[i] != null)
                            {
                                Char.myChar().bagItems[az_Renamed_Field[i].index] = az_Renamed_Field[i];
                                az_Renamed_Field[i] = null;
                            }
                        }
                    }
                }

                if (aM_Renamed_Field && CraftItem != null)
                {
                    Char.myChar().bagItems[CraftItem.index] = CraftItem;
                    CraftItem = null;
                }

                if (IsFilterOpen && CraftIngredients != null)
                {
                    for (i = 0; i < CraftIngredients.Length; i++)
                    {
                        if (CraftIngredients[i] != null)
                        {
                            Char.myChar().bagItems[CraftIngredients[i].index] = CraftIngredients[i];
                            CraftIngredients[i] = null;
                        }
                    }
                }

                // The single item aI is returned for any of the three panels. The aA entries go
                // back to the bag only while IsMenuOpen or IsPanelOpen is set; with IsBagOpen
                // alone they are just cleared.
                if (IsBagOpen || IsPanelOpen || IsMenuOpen)
                {
                    if (aI_Renamed_Field != null)
                    {
                        Char.myChar().bagItems[aI_Renamed_Field.index] = aI_Renamed_Field;
                        aI_Renamed_Field = null;
                    }

                    if (aA_Renamed_Field != null)
                    {
                        for (i = 0; i < aA_Renamed_Field.Length; i++)
                        {
                            if (aA_Renamed_Field[i] != null)
                            {
                                if (IsMenuOpen || IsPanelOpen)
                                {
                                    Char.myChar().bagItems[aA_Renamed_Field[i].index] = aA_Renamed_Field[i];
                                }

                                aA_Renamed_Field[i] = null;
                            }
                        }
                    }
                }

                // Only a positive bi amount is credited back to xu. aB items return to their
                // slots, while aC entries are only cleared and never written into the bag.
                if (aR_Renamed_Field)
                {
                    Notice.Reset();
                    if (bi_Renamed_Field > 0)
                    {
                        Char.myChar().xu += bi_Renamed_Field;
                    }

                    if (aB_Renamed_Field != null)
                    {
                        for (i = 0; i < aB_Renamed_Field.Length; i++)
                        {
                            if (aB_Renamed_Field[i] != null)
                            {
                                Char.myChar().bagItems[aB_Renamed_Field[i].index] = aB_Renamed_Field[i];
                                aB_Renamed_Field[i] = null;
                            }
                        }
                    }

                    if (aC_Renamed_Field != null)
                    {
                        for (i = 0; i < aC_Renamed_Field.Length; i++)
                        {
                            aC_Renamed_Field[i] = null;
                        }
                    }
                }
            }

            // This reads aR before it is cleared further down, so op57 goes out once for each
            // close of a screen opened by ResetScreen. Moving the reset above this check would
            // stop the message.
            if (aR_Renamed_Field)
            {
                GameService.GetInstance().SendEmptyOp57();
            }

            CCanvas.MenuScreen.c2 = false;

            ChatScreen chat = ChatScreen.GetInstance();
            chat.ChatField.Text = string.Empty;
            chat.IsOpen = false;
            ChatScreen.GetInstance().MenuCommand = null;
            if (!CCanvas.HasPointerEvents)
            {
                cV_Renamed_Field = false;
            }

            aL_Renamed_Field = false;
            BonusActive = false;
            dO = false;

            IsAwaitingReply = false;
            IsNetworkBusy = false;
            aQ_Renamed_Field = false;
            aP_Renamed_Field = false;
            cQ_Renamed_Field = false;
            cR_Renamed_Field = false;
            aT_Renamed_Field = false;
            IsStepActive = false;
            IsFetchingFirst = false;
            IsBusy = false;
            HasTarget = false;

            cS_Renamed_Field = false;
            aO_Renamed_Field = false;
            IsFetchingSecond = false;

            cT_Renamed_Field = false;
            IsTransitioning = false;
            cU_Renamed_Field = false;
            aN_Renamed_Field = false;
            IsScreenLocked = false;

            bg_Renamed_Field = 0;
            cW_Renamed_Field = false;
            cX_Renamed_Field = false;
            cY_Renamed_Field = false;
            cZ_Renamed_Field = false;
            da_Renamed_Field = false;
            db_Renamed_Field = false;
            dc_Renamed_Field = false;
            dd_Renamed_Field = false;
            de_Renamed_Field = false;
            df_Renamed_Field = false;
            dg_Renamed_Field = false;
            HasPetData = false;
            HasMountData = false;
            HasTitleData = false;
            HasFashionData = false;
            HasEffectData = false;
            HasSkillData = false;
            HasQuestData = false;
            HasEventData = false;
            HasRecipeData = false;
            HasFoodData = false;
            IsAddingItems = false;
            aM_Renamed_Field = false;
            IsFilterOpen = false;
            IsPanelOpen = false;
            IsMenuOpen = false;
            IsBagOpen = false;
            aR_Renamed_Field = false;
            IsAlertOpen = false;
            IsListOpen = false;
            HasBoxData = false;
            IsCommandOpen = false;
            TabIndex = 0;
            select = 0;
            LastZoneIndex = -1;
            CursorRow = -1;
            ScrollItemCount = 0;
            cG_Renamed_Field = 0;
            bg_Renamed_Field = bh_Renamed_Field = 0;
            left = LeftCommand;
            right = cB_Renamed_Field;
            buttonXs = buttonYs = null;
            center = null;
            // A dead player, or one in state 14 or 5, always gets ci as the center key after a
            // reset, so every panel close leaves that command in place.
            if (Char.myChar().hp <= 0 || Char.myChar().state == 14 || Char.myChar().state == 5)
            {
                if (CCanvas.i_Renamed_Field)
                {
                    ci_Renamed_Field.a_Renamed_Field = string.Empty;
                }

                center = ci_Renamed_Field;
            }

            Scroller.a();
        }

        public override void keyPressed(int keyCode)
        {
            // A focused input field gets the key first, and the base screen still receives the
            // same key afterwards.
            if (InputField != null && InputField.isFocus)
            {
                InputField.keyPressed(keyCode);
            }

            base.keyPressed(keyCode);
        }
    }
}
