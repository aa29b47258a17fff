/*
 * Paints the skill bar and the equipment and stats popup tabs of the game screen, sets screen
 * layout fields, and stores floating labels and effects in shared tables. PaintSkillBar,
 * PaintEquipment and PaintStats each return early unless their own conditions hold, such as
 * TabIndex 4 or 5 for the popups. They place everything from shared fields such as slotBaseX,
 * PopupX, PopupY and CellSize. LoadLayout computes defaults from the screen width and then calls
 * LayoutSidePanel, which overwrites several of them on pointer devices. AddLabel, AddEffect and
 * TrySetEffect only store data; nothing in these methods draws or frees those entries.
 */
namespace screen
{
    using Auth;
    using effect;
    using Library;
    using Game3;
    using Maps;
    using model;
    using player;
    using javax.microedition.lcdui;

    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Draws one slot per entry of SkillList, but only when nothing covers the play area: no
        /// active dialog, no chat effect, no menu or panel, and the centre command is not
        /// SpecialCommand. SkillBarVisible gates the bar in every case. Each slot sits at slotBaseX
        /// plus its SlotOffsetsX and SlotOffsetsY entries, so moving a slot means changing those
        /// arrays, not this loop.
        /// </summary>
        private void PaintSkillBar(mGraphics g)
        {
            if ((CCanvas.ActiveDialog == null) && ((ChatEff.instance == null) && ((!CCanvas.MenuScreen.IsActive && !HasActivePanel()) && (this.center != this.SpecialCommand))))
            {
                        // The skill-count check applies only when pointer events exist; without
                        // them the bar is painted even with zero or one skill.
                        if (!CCanvas.HasPointerEvents || (Char.myChar().mySkills.size() >= 2))
                        {
                            if (!SkillBarVisible)
                            {
                                return;
                            }
                            for (int i = 0; i < SkillList.Length; i++)
                            {
                                // On small screens the y offset is rewritten on every paint, so a
                                // change of MessageBar.BarHeight moves the bar at once: with no
                                // message bar the slots sit at y 55, and with a 12-pixel bar at y
                                // 67.
                                if (CCanvas.IsSmallScreen)
                                {
                                    if (MessageBar.BarHeight > 0)
                                    {
                                        SlotOffsetsY[i] = 0x37 + MessageBar.BarHeight;
                                    }
                                    else
                                    {
                                        SlotOffsetsY[i] = 0x37;
                                    }
                                }
                                // Large touch screens use the skillBarFrame image; all others get
                                // a 25-by-25 outline that starts one pixel up and left of the
                                // 24-pixel slot, so it runs along the slot edges.
                                if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen)
                                {
                                    g.drawImage(skillBarFrame, (slotBaseX + SlotOffsetsX[i]) - 1, SlotOffsetsY[i] - 1, 0);
                                }
                                else
                                {
                                    g.setColor(0xffcc88);
                                    g.drawRect((slotBaseX + SlotOffsetsX[i]) - 1, SlotOffsetsY[i] - 1, 0x19, 0x19);
                                }
                                Skill skill = SkillList[i];
                                // The cursor slot blinks: nRun % 10 above 5 holds for residues 6
                                // to 9, so the slot is filled white for 4 ticks of every 10, and
                                // not at all while a blocking dialog is up.
                                if ((i == this.cycleIndex) && (!HasBlockingDialog() && ((CCanvas.nRun % 10) > 5)))
                                {
                            g.setColor(0xffffff);
                            g.fillRect(slotBaseX + SlotOffsetsX[i] + 1, SlotOffsetsY[i] + 1, 0x16, 0x16);
                                }
                                else if (!CCanvas.HasPointerEvents)
                        {
                                    // Without pointer events a slot that is not blinking is
                                    // cleared to black; on touch devices it is left untouched, so
                                    // the frame drawn just before stays visible.
                                    g.setColor(0);
                            g.fillRect(slotBaseX + SlotOffsetsX[i], SlotOffsetsY[i], 0x18, 0x18);
                        }
                            if (skill != null)
                                {
                                    // The character's active skill gets a red outline with the
                                    // same size and position as the plain outline, drawn over it.
                                    if (skill == Char.myChar().actSkill)
                        {
                                        g.setColor(0xff0000);
                                        g.drawRect((slotBaseX + SlotOffsetsX[i]) - 1, SlotOffsetsY[i] - 1, 0x19, 0x19);
                        }
                                    // skill.paint receives the slot centre, 12 pixels in from the
                                    // slot's top-left corner on each axis.
                                    skill.paint(slotBaseX + SlotOffsetsX[i] + 12, SlotOffsetsY[i] + 12, g);
                                }
                            }
                        }
                    }
                }

        /// <summary>
        /// Stores a floating label in the lowest of the five slots whose labelState is -1, the
        /// value this code treats as free. When all five are busy the label is dropped and nothing
        /// reports it. A claimed slot starts at state 0, timer 0 and offset -2; nothing here sets a
        /// slot back to -1.
        /// </summary>
        public static void AddLabel(string text, int x, int y, int slot, int index, int color)
            {
            slot = -1;
            index = 0;
            while (index < 5)
            {
                if (labelState[index] == -1)
                {
                    slot = index;
                    break;
                }
                index++;
            }
            if (slot != -1)
            {
                labelColors[slot] = color;
                labels[slot] = text;
                labelX[slot] = x;
                labelY[slot] = y;
                labelTimer[slot] = 0;
                labelOffset[slot] = -2;
                labelState[slot] = 0;
            }
        }

        /// <summary>
        /// Appends a BuffInfo for id and value to floatTexts; unlike the label and effect tables,
        /// no slot limit is checked here, so every call adds an entry.
        /// </summary>
        public static void AddEffect(int id, int value)
        {
            floatTexts.addElement(new BuffInfo(id, value));
        }

        /// <summary>
        /// Claims one of two effect entries and reports whether it succeeded. Entry 0 is used when
        /// its state is -1; otherwise entry 1 is tried. For example effectState {0, -1} picks index
        /// 1 and returns true, while {0, 0} picks index 1, finds it busy and returns false without
        /// changing anything.
        /// </summary>
        public static bool TrySetEffect(int x, int y, int value)
        {
            int index = (effectState[0] != -1) ? 1 : 0;
            if (effectState[index] != -1)
            {
                return false;
            }
            // Setting state 0 marks the entry busy, so the next call moves on to the other entry.
            effectState[index] = 0;
            effectValue[index] = value;
            effectX[index] = x;
            effectY[index] = y;
            return true;
        }

        /// <summary>
        /// Computes the layout fields from the screen width, then lets LayoutSidePanel override
        /// them. The two corner images are loaded only on the first call, when cornerImages is
        /// still null, but their widths are read again on every call.
        /// </summary>
        private void LoadLayout()
            {
                if (cornerImages == null)
                {
                cornerImages = new Image[2];
                for (int i = 0; i < 2; i++)
                    {
                        cornerImages[i] = CCanvas.loadImage("/u/c" + i + ".png");
                    }
                }
                cornerWidthLeft = mGraphics.getWidth(cornerImages[0]);
                cornerWidthRight = mGraphics.getWidth(cornerImages[1]);
                // cornerRightX is the width left over after both corners, plus one: with a
                // 176-pixel screen and corners 20 and 24 wide it is 176 - 20 - 24 + 1 = 133.
                cornerRightX = (ScreenWidth - cornerWidthLeft) - cornerWidthRight +1 ;
                layoutHeight = 0x3f;
            layoutTopY = ChatBoxY + 7;
            // layoutLeftX works out to ScreenWidth - 99, and layoutRightX to ScreenWidth - 48.
            layoutLeftX = ((ScreenWidth - 84) - 30) + 15;
            layoutRightX = (ScreenWidth - 0x2c) - 4;
                layoutGap = 5;
                // Screens wider than 176 pixels, tested on CCanvas.ScreenWidth, move the corner
                // and both layout edges 50 pixels left, move layoutLeftX a further 15 and make the
                // layout 15 pixels taller. For a 240-pixel screen: layoutLeftX = 240 - 99 - 65 =
                // 76, layoutRightX = 240 - 48 - 50 = 142, layoutHeight = 63 + 15 = 78.
                if (CCanvas.ScreenWidth > 0xb0)
                {
                    cornerRightX -= 50;
                    layoutLeftX -= 50;
                    layoutRightX -= 50;
                layoutHeight += 15;
                    layoutLeftX -= 15;
                }
                // This call has to stay last. On pointer devices it replaces layoutLeftX,
                // layoutRightX, layoutTopY and layoutHeight from above, so there only
                // cornerRightX, the corner widths and layoutGap come from this method.
                this.LayoutSidePanel();
            }

        /// <summary>
        /// Applies the touch-screen layout and does nothing on devices without pointer events,
        /// where the values from LoadLayout stay in place. It fixes the layout box at x 82, height
        /// 52 and padding 57, with its right edge 61 pixels in from the screen edge.
        /// </summary>
        private void LayoutSidePanel()
        {
            if (CCanvas.HasPointerEvents)
            {
                layoutLeftX = 0x52;
                layoutPadding = 0x39;
                layoutHeight = 0x34;
                // With the debug overlay shown the top is fixed at 25; otherwise it is 10 pixels
                // below the message bar, so it follows BarHeight.
                layoutTopY = CCanvas.IsShowingDebug ? 0x19 : (10 + MessageBar.BarHeight);
                layoutRightX = ScreenWidth - 0x3d;
                // On small screens the side panel starts two pixels left of the screen middle and
                // 50 pixels below Counter. Larger screens pin it 100 pixels from the right edge
                // just under the message bar, and also move LeftCommand down past the bar.
                if (CCanvas.IsSmallScreen)
                {
                    sidePanelX = (ScreenWidth / 2) - 2;
                    sidePanelY = Counter + 50;
                }
                else
                {
                    LeftCommand.Y = 6 + MessageBar.BarHeight;
                    sidePanelX = ScreenWidth - 100;
                    sidePanelY = 2 + MessageBar.BarHeight;
                }
                // The tile map gets a width 60 pixels less than the canvas, and its second
                // argument follows the same debug-or-bar rule as layoutTopY, with 16 in place of
                // 25.
                TileMap.SetViewSize(CCanvas.ScreenWidth - 60, CCanvas.IsShowingDebug ? 0x10 : MessageBar.BarHeight, 60, 0x2a);
            }
        }

        /// <summary>
        /// Draws the equipment tab (TabIndex 4) and returns at once for any other tab. It paints
        /// sixteen labelled cells, then the worn items from CurrentPlayer.itemBodys over them, then
        /// the selection box, and last a character preview built from body parts, so later steps
        /// cover earlier ones.
        /// </summary>
        private void PaintEquipment(mGraphics g)
        {
            if (TabIndex == 4)
            {
                // Undoing the current translation puts the origin back at the screen corner, so
                // all Popup coordinates below are absolute.
                g.translate(-g.TranslateX, -g.TranslateY);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                g.setColor(UiPainter.PanelColor);
                DrawButtonLabel(g, CString.ck[TabIndex], true);
                // Until itemBodys is set, only a loading icon and text are shown; the early return
                // skips the cells, items, selection and preview.
                if (CurrentPlayer.itemBodys == null)
                {
                    CCanvas.DrawLoadingIcon(PopupX + 90, PopupY + 75, g, false);
                    mFont.Tahoma7BWhite.drawString(g, CString.t, PopupX + (PopupWidth / 2), PopupY + 90, 2);
                    return;
                }
                g.setColor(0xcf9f38);
                // The outline's top and height depend on resolution: offsets 87 and 76 in high
                // resolution, 34 and 128 otherwise.
                g.drawRect(PopupX + 0x21, PopupY + (CCanvas.IsHighResolution ? 0x57 : 0x22), PopupWidth - 0x43, CCanvas.IsHighResolution ? 0x4c : 0x80);
                // cell is the row pitch, two less than CellSize; each cell is filled cell - 1
                // square, which leaves a one-pixel gap between rows.
                int cell = CellSize - 2;
                int column = 0;
                // Even indices 0 to 8 run down the left edge and odd 1 to 9 down the right edge,
                // both at row i / 2. Indices 10 to 15 fill a bottom row (row 5) from left to right
                // using the column counter. For example i = 7 sits in the right column at row 3, y
                // = PopupY + 35 + 3 * cell + 1.
                for (int i = 0; i < 0x10; i++)
                {
                    switch (i)
                    {
                        case 0:
                        case 2:
                        case 4:
                        case 6:
                        case 8:
                            g.setColor(0);
                            g.fillRect(PopupX + 4 + 1, PopupY + 0x23 + ((i / 2) * cell) + 1, cell - 1, cell - 1);
                            if (CString.eE[i].Length > 1)
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], ((PopupX + 7) + 11), ((PopupY + 0x24) + ((i / 2) * cell)) + 2, 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[i][1], (PopupX + 7) + 11, ((((PopupY + 0x24) + ((i / 2) * cell)) + 2) + 9), 2);
                                break;
                            }
                            mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], ((PopupX + 7) + 11), ((((PopupY + 0x24) + ((i / 2) * cell)) + 2) + 5), 2);
                            break;

                        case 1:
                        case 3:
                        case 5:
                        case 7:
                        case 9:
                            g.setColor(0);
                            g.fillRect(((PopupX + PopupWidth) - cell) - 4, ((PopupY + 0x23) + ((i / 2) * cell)) + 1, cell - 1, cell - 1);
                            if (CString.eE[i].Length > 1)
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], (((PopupX + PopupWidth) - (cell / 2)) - 4), ((PopupY + 0x24) + ((i / 2) * cell)) + 2, 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[i][1], (((PopupX + PopupWidth) - (cell / 2)) - 4), ((((PopupY + 0x24) + ((i / 2) * cell)) + 2) + 9), 2);
                                break;
                            }
                            mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], (((PopupX + PopupWidth) - (cell / 2)) - 4), ((((PopupY + 0x24) + ((i / 2) * cell)) + 2) + 5), 2);
                            break;

                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                            {
                                // Bottom-row cells step by cell + 2, so with cell 22 the six cells
                                // start at PopupX + 5, 29, 53, 77, 101 and 125.
                                int x = ((PopupX + 4) + 1) + (column * (cell + 2));
                                int y = (PopupY + 0x23) + (cell * 5) + 1;
                                g.setColor(0);
                                g.fillRect(x, (PopupY + 0x23) + (cell * 5) + 1, cell - 1, cell - 1);
                                if (CString.eE[i].Length > 1)
                                {
                                    mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], x + (cell / 2), y + 2, 2);
                                    mFont.Tahoma7Grey.drawString(g, CString.eE[i][1], x + (cell / 2), (y + 2) + 9, 2);
                                }
                                else
                                {
                                    mFont.Tahoma7Grey.drawString(g, CString.eE[i][0], x + (cell / 2), (y + 2) + 5, 2);
                                }
                                column++;
                                break;
                            }
                    }
                }
                if (CurrentPlayer.itemBodys != null)
                {
                    for (sbyte b = 0; b < CurrentPlayer.itemBodys.Length; b = (sbyte)(b + 1))
                    {
                        Item item = CurrentPlayer.itemBodys[b];
                        // Items whose index falls outside 0 to 15 get no position below, but their
                        // animation frame still advances.
                        if (item != null)
                        {
                            // An item with no image group gets a fixed entry of ItemImages, so the
                            // animation step below has Group.Items to wrap on.
                            if (item.Group == null)
                            {
                                item.Group = ItemImages[0x38];
                            }
                            // Even indices 0 to 10 go in the left column at row index / 2. Index
                            // 10 gives x PopupX + 3 and y PopupY + 34 + 5 * cell, the same spot
                            // the bottom-row formula below gives for column 1, so it lines up with
                            // the first bottom-row cell.
                            if ((item.index == 0) || (item.index == 2) || (item.index == 4) || (item.index == 6) || (item.index == 8) || (item.index == 10))
                            {
                                int left = PopupX + 4;
                                int top = (PopupY + 0x22) + ((item.index / 2) * cell);
                                this.DrawItemSlotLevel(g, item, left - 1, top, 0, 1);
                            }
                            else if ((((item.index == 1) || (item.index == 3)) || ((item.index == 5) || (item.index == 7))) || (item.index == 9))
                            {
                                // Odd indices 1 to 9 use the right column at row index / 2, the
                                // same rows as their label cells.
                                int slotX = ((PopupX + PopupWidth) - cell) - 5;
                                int slotY = (PopupY + 0x23) + ((item.index / 2) * cell);
                                this.DrawItemSlotLevel(g, item, slotX - 1, slotY - 1, 0, 1);
                            }
                            else if (((item.index == 11) || (item.index == 12)) || ((item.index == 13) || (item.index == 14)) || (item.index == 15))
                            {
                                if (item.index == 11)
                                {
                                    column = 2;
                                }
                                else if (item.index == 12)
                                {
                                    column = 3;
                                }
                                else if (item.index == 13)
                                {
                                    column = 4;
                                }
                                else if (item.index == 14)
                                {
                                    column = 5;
                                }
                                else if (item.index == 15)
                                {
                                    column = 6;
                                }
                                // Columns 2..6 for indices 11..15 sit one ahead of the label
                                // counter. With CellSize 24 (cell 22), index 11 gives rowX =
                                // PopupX + 3 + 48 - 22 = PopupX + 29, the same x as the label for
                                // slot 11, which used counter 1.
                                int rowX = (((PopupX + 2) + 1) + (column * (cell + 2))) - cell;
                                int rowY = (PopupY + 0x23) + (cell * 5);
                                this.DrawItemSlotLevel(g, item, rowX - 2, rowY - 1, 0, 1);
                            }
                            // Every 4th frame each worn item steps its animation frame and wraps
                            // at the length of Group.Items. This runs inside paint, so
                            // the speed follows how often paint runs per nRun tick.
                            if ((CCanvas.nRun % 4) == 0)
                            {
                                item.Extra++;
                                if (item.Extra >= item.Group.Items.Length)
                                {
                                    item.Extra = 0;
                                }
                            }
                        }
                    }
                }
                // Only the cell at select gets a white box and the selector, and only while
                // FocusDepth is 1; a select outside 0 to 15 draws nothing. The positions repeat
                // the cell formulas above.
                for (int j = 0; j < 0x10; j++)
                {
                    if ((FocusDepth == 1) && (j == select))
                    {
                        switch (j)
                        {
                            case 0:
                            case 2:
                            case 4:
                            case 6:
                            case 8:
                                g.setColor(0xffffff);
                                g.drawRect(PopupX + 4, PopupY + 0x23 + ((j / 2) * cell), cell, cell);
                                DrawSelector((PopupX + 5) - 2, ((PopupY + 0x23) + ((j / 2) * cell)) - 1, g);
                                break;

                            case 1:
                            case 3:
                            case 5:
                            case 7:
                            case 9:
                                g.setColor(0xffffff);
                                g.drawRect(((PopupX + PopupWidth) - cell) - 4 - 1, PopupY + 0x23 + ((j / 2) * cell), cell, cell);
                                DrawSelector((((PopupX + PopupWidth) - cell) - 4) - 2, ((PopupY + 0x23) + ((j / 2) * cell)) - 1, g);
                                break;

                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                                // Here index 10 maps to column 1, so indices 10 to 15 use columns
                                // 1 to 6 and boxX matches the item position for that index. With
                                // cell 22, j = 10 gives boxX = PopupX + 3 + 24 - 22 = PopupX + 5.
                                if (j == 10)
                                {
                                    column = 1;
                                }
                                else if (j == 11)
                                {
                                    column = 2;
                                }
                                else if (j == 12)
                                {
                                    column = 3;
                                }
                                else if (j == 13)
                                {
                                    column = 4;
                                }
                                else if (j == 14)
                                {
                                    column = 5;
                                }
                                else if (j == 15)
                                {
                                    column = 6;
                                }
                                int boxX = (((PopupX + 2) + 1) + (column * (cell + 2))) - cell;
                                int boxY = (PopupY + 0x23) + (cell * 5);
                                g.setColor(0xffffff);
                                g.drawRect(boxX - 1, boxY, cell, cell);
                                DrawSelector((boxX - 2), boxY - 1, g);
                                break;
                        }
                    }
                }
                // The pose index (airJumps % 15) < 5 ? 0 : 1 keeps pose 0 for 5 of every 15 ticks and
                // pose 1 for the other 10; for example airJumps = 17 gives 2, so pose 0. In
                // poseTable[pose][layer], [0] picks the frame, [1] is added to x and [2] is subtracted
                // from y.
                int offsetY = CCanvas.IsHighResolution ? -25 : 0x10;
                // The four parts are looked up by the player's body, leg, head and weapon part
                // ids; an item worn at index 11 replaces the main part with the part numbered by
                // its info.Extra.
                BodyPart mainPart = BodyParts[CurrentPlayer.bodyPartId];
                BodyPart secondPart = BodyParts[CurrentPlayer.legPartId];
                BodyPart thirdPart = BodyParts[CurrentPlayer.headPartId];
                BodyPart fourthPart = BodyParts[CurrentPlayer.weaponPartId];
                if ((CurrentPlayer.itemBodys != null) && (CurrentPlayer.itemBodys[11] != null))
                {
                    mainPart = BodyParts[CurrentPlayer.itemBodys[11].info.Extra];
                }
                // The main part is used only if it has at least 8 frames, none of them null, and
                // every frame image is ready. Otherwise it falls back to Char.c2 of the own
                // character's sex, so the preview never draws a missing frame.
                if ((mainPart.Slots != null) && (mainPart.Slots.Length >= 8))
                {
                    for (int k = 0; k < mainPart.Slots.Length; k++)
                    {
                        if ((mainPart.Slots[k] == null) || !BigImage.IsReady(mainPart.Slots[k].ImageId))
                        {
                            mainPart = Char.c2(Char.myChar().sex);
                            break;
                        }
                    }
                }
                else
                {
                    mainPart = Char.c2(Char.myChar().sex);
                }
                // When n2 returns an array, the entry at the own character's bn2 is drawn first,
                // 16 pixels below the main part's layer-0 position. It is shifted left by 2, 9 or
                // 12 pixels for bn2 0, 1 or 2, and any other bn2 uses the 9-pixel shift.
                int[] colors = CurrentPlayer.n2();
                if (colors != null)
                {
                    if (Char.myChar().bn2 == 0)
                    {
                        BigImage.Draw(g, colors[Char.myChar().bn2], ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][1]) + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dx) - 2, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][2] + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dy + 0x10, 0, 0);
                    }
                    else if (Char.myChar().bn2 == 1)
                    {
                        BigImage.Draw(g, colors[Char.myChar().bn2], ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][1]) + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dx) - 9, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][2] + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dy + 0x10, 0, 0);
                    }
                    else if (Char.myChar().bn2 == 2)
                    {
                        BigImage.Draw(g, colors[Char.myChar().bn2], ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][1]) + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dx) - 12, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][2] + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dy + 0x10, 0, 0);
            }
            else
            {
                        BigImage.Draw(g, colors[Char.myChar().bn2], ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][1]) + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dx) - 9, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][2] + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dy + 0x10, 0, 0);
                    }
                }
                // Draw order sets the layering. The image above and this first b2 call go
                // underneath, and then the parts for layer 3, layer 0, layer 1 and layer 2 follow,
                // each covering the earlier ones. Every b2 and c2 call takes x from layer 2 and
                // the third part's Dx, but y from layer 1 and the second part's Dy, plus 5.
                CurrentPlayer.b2(g, (ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][1]) + thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].Dx + 0x12, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][2] + secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].Dy + 5);
                BigImage.Draw(g, fourthPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][3][0]].ImageId, (ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][3][1]) + fourthPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][3][0]].Dx, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][3][2] + fourthPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][3][0]].Dy, 0, 0);
                BigImage.Draw(g, mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].ImageId, (ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][1]) + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dx, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][2] + mainPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][0][0]].Dy, 0, 0);
                BigImage.Draw(g, secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].ImageId, (ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][1]) + secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].Dx, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][2] + secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].Dy, 0, 0);
                BigImage.Draw(g, thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].ImageId, (ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][1]) + thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].Dx, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][2] + thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].Dy, 0, 0);
                // The second b2 call and the c2 call come after all the parts, so they are painted
                // on top; they differ from the first b2 only in the x offset, 5 and 22 instead of
                // 18.
                CurrentPlayer.b2(g, ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][1]) + thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].Dx) + 5, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][2] + secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].Dy + 5);
                CurrentPlayer.c2(g, ((ButtonBaseX + Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][1]) + thirdPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][2][0]].Dx) + 0x16, (HalfScreenHeight + offsetY) - Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][2] + secondPart.Slots[Char.poseTable[(CurrentPlayer.airJumps % 15) < 5 ? 0 : 1][1][0]].Dy + 5);
            }
        }

        /// <summary>
        /// Draws the stats tab (TabIndex 5) for the item in mountItems[4]: its name and property
        /// icons, cells for the other mount entries, a preview image, then the level and two bars
        /// filled from the item's options. With no item at index 4 everything still draws, with
        /// level 0 and empty bars.
        /// </summary>
        private void PaintStats(mGraphics g)
        {
            if (TabIndex == 5)
            {
                g.translate(-g.TranslateX, -g.TranslateY);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                g.setColor(UiPainter.PanelColor);
                DrawButtonLabel(g, CString.ck[TabIndex], true);
                ApplyCameraClip(g);
                g.setColor(0);
                // Three nested rectangles: a 171-wide black fill, a 168-wide outline one pixel
                // inside it, and a 166-wide fill in the panel colour inside that.
                g.fillRect(PopupX + 2, PopupY + 0x1f, 0xab, PopupHeight - 0x22);
                g.setColor(0xcf9f38);
                g.drawRect(PopupX + 3, PopupY + 0x20, 0xa8, PopupHeight - 0x25);
                g.setColor(UiPainter.PanelColor);
                g.fillRect(PopupX + 4, PopupY + 0x22, 0xa6, PopupHeight - 0x27);
                if (CurrentPlayer.mountItems[4] != null)
                {
                    mFont.Tahoma7BWhite.drawString(g, CurrentPlayer.mountItems[4].info.name, PopupX + 90, ContentY + 2, 2);
                    // property + 1 icons, 12 px apart, are centered on PopupX + 90. For example,
                    // property 2 gives 3 icons at PopupX + 72, 84 and 96.
                    for (int i = 0; i < (CurrentPlayer.mountItems[4].property + 1); i++)
                    {
                        BigImage.Draw(g, 0x274, (PopupX + 90) + (i * 12) - (((CurrentPlayer.mountItems[4].property + 1) * 12) / 2), ContentY + 20, 0, 3);
                    }
                }
                else
                {
                    mFont.Tahoma7BWhite.drawString(g, CString.ib, PopupX + 90, ContentY + 2, 2);
                }
                // The loop stops one short of mountItems.Length, so the last entry never gets a cell
                // here.
                for (int j = 0; j < (CurrentPlayer.mountItems.Length -1); j++)
                {
                    if (CurrentPlayer.mountItems[j] != null)
                    {
                        this.DrawItemSlot(g, CurrentPlayer.mountItems[j], buttonXs[j], buttonYs[j]);
                    }
                    else
                    {
                        g.setColor(0x1919);
                        g.fillRect(buttonXs[j] - 1, buttonYs[j] - 1, CellSize + 3, CellSize + 3);
                        // An empty cell shows a two-line hint from CString.eE chosen by the cell
                        // and by l2(). Cell 0 uses entry 22 when l2() holds and 19 otherwise, cell
                        // 1 uses 20 or 16, cell 2 uses 21 or 17, and cell 3 uses 23 or 18. Empty
                        // cells from 4 on get only the dark fill.
                        if (j == 0)
                        {
                            if (CurrentPlayer.l2())
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x16][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x16][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                            else
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x13][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x13][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                        }
                        else if (j == 1)
                        {
                            if (CurrentPlayer.l2())
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[20][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[20][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                            else
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x10][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x10][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                        }
                        else if (j == 2)
                        {
                            if (CurrentPlayer.l2())
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x15][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x15][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                            else
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x11][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x11][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                        }
                        else if (j == 3)
                        {
                            if (CurrentPlayer.l2())
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x17][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x17][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                            else
                            {
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x12][0], buttonXs[j] + (CellSize / 2), ((buttonYs[j] + (CellSize / 2)) - 10), 2);
                                mFont.Tahoma7Grey.drawString(g, CString.eE[0x12][1], buttonXs[j] + (CellSize / 2), buttonYs[j] + (CellSize / 2) + 2, 2);
                            }
                        }
                    }
                    // A cell outline turns white only when it is selected, FocusDepth is 1 and the
                    // selection is below 4.
                    if (((select == j) && (FocusDepth == 1)) && (select < 4))
                    {
                        g.setColor(0xffffff);
                    }
                    else
                    {
                        g.setColor(0xbb6611);
                    }
                    g.drawRect(buttonXs[j], buttonYs[j], CellSize, CellSize);
                }
                // The preview box sits 7 pixels right of the first cell and 5 pixels above it, and
                // measures 84 by 75 pixels.
                int x = buttonXs[0] + CellSize + 7;
                int y = buttonYs[0] - 5;
                g.setColor(0x1919);
                g.fillRect(x, y, 0x54, 0x4b);
                // The preview box highlights for select 4 whatever FocusDepth holds.
                if (select == 4)
                {
                    g.setColor(0xffffff);
                }
                else
                {
                    g.setColor(0xbb6611);
                }
                g.drawRect(x, y, 0x54, 0x4b);
                int firstValue = 0;
                int secondValue = 0;
                int firstBar = 0;
                int secondBar = 0;
                int level = 0;
                // A preview image is chosen by info.index and property only for the indices tested
                // below; any other item shows no image. All previews are drawn at offset (45, 35)
                // inside the box.
                if (CurrentPlayer.mountItems[4] != null)
                {
                    // l2() is checked before p(), so when both hold only the l2 branch runs.
                    if (CurrentPlayer.l2())
                    {
                        if (CurrentPlayer.mountItems[4].info.index == 0x1e5)
                        {
                            if (CurrentPlayer.mountItems[4].property < 2)
                            {
                                BigImage.Draw(g, 0x708, x + 0x2d, y + 0x23, 0, 3);
                            }
                            else
                            {
                                BigImage.Draw(g, 0x80f, x + 0x2d, y + 0x23, 0, 3);
                            }
                        }
                        else if (CurrentPlayer.mountItems[4].info.index == 0x20c)
                        {
                            if (CurrentPlayer.mountItems[4].property < 2)
                            {
                                BigImage.Draw(g, 0x813, x + 0x2d, y + 0x23, 0, 3);
                            }
                            else
                            {
                                BigImage.Draw(g, 0x817, x + 0x2d, y + 0x23, 0, 3);
                            }
                        }
                    }
                    else if (CurrentPlayer.p())
                    {
                        if (CurrentPlayer.mountItems[4].info.index == 0x1bb)
                        {
                            if (CurrentPlayer.mountItems[4].property < 2)
                            {
                                // nRun % 20 > 15 holds for residues 16 to 19, so the alternate
                                // image shows for 4 ticks of every 20 and the other image for 16.
                                if ((CCanvas.nRun % 20) > 15)
                                {
                                    BigImage.Draw(g, 0x709, x + 0x2d, y + 0x23, 0, 3);
                                }
                                else
                                {
                                    BigImage.Draw(g, 0x70a, x + 0x2d, y + 0x23, 0, 3);
                                }
                            }
                            else if ((CCanvas.nRun % 20) > 15)
                            {
                                BigImage.Draw(g, 0x820, x + 0x2d, y + 0x23, 0, 3);
                            }
                            else
                            {
                                BigImage.Draw(g, 0x821, x + 0x2d, y + 0x23, 0, 3);
                            }
                        }
                        else if (CurrentPlayer.mountItems[4].info.index == 0x20b)
                        {
                            if ((CCanvas.nRun % 20) > 15)
                            {
                                BigImage.Draw(g, 0x80e, x + 0x2d, y + 0x23, 0, 3);
                            }
                            else
                            {
                                BigImage.Draw(g, 0x80d, x + 0x2d, y + 0x23, 0, 3);
                            }
                        }
                    }
                    // Scans the item's Options for HitLabel entries whose Value.index is 65 or 66.
                    // If either appears more than once the last one wins, and a missing one leaves
                    // its value at 0.
                    if (CurrentPlayer.mountItems[4].Options != null)
                    {
                        for (int k = 0; k < CurrentPlayer.mountItems[4].Options.size(); k++)
                        {
                            HitLabel hit = (HitLabel)CurrentPlayer.mountItems[4].Options.elementAt(k);
                            if (hit.Value.index == 0x41)
                            {
                                firstValue = hit.Hits;
                            }
                            else if (hit.Value.index == 0x42)
                            {
                                secondValue = hit.Hits;
                            }
                        }
                    }
                    // A value of 1000 fills the full 85-pixel bar, using integer division: a value
                    // of 500 gives 500 * 85 / 1000 = 42.5, stored as 42.
                    firstBar = (firstValue * 0x55) / 0x3e8;
                    secondBar = (secondValue * 0x55) / 0x3e8;
                    // The shown level is one higher than the stored level, so a stored 0 displays
                    // as 1; without an item it stays 0.
                    level = CurrentPlayer.mountItems[4].level + 1;
                }
                // The text block starts 112 pixels below ContentY; the second row is 15 pixels
                // lower and the third 17 pixels lower again, and each value or bar sits 70 pixels
                // right of its label.
                x = ContentX + 5;
                y = ContentY + 0x70;
                mFont.Tahoma7BWhite.drawString(g, CString.by + ": ", x, y, 0);
                mFont.Tahoma7BWhite.drawString(g, System.Convert.ToString(level), x + 70, y, 0);
                string label = null;
                // The two bar labels switch with l2(), the same flag that picks the empty-cell
                // hints and the preview images.
                if (CurrentPlayer.l2())
                {
                    label = CString.iq + ": ";
                    y += 15;
                    mFont.Tahoma7BWhite.drawString(g, label, x, y, 0);
                }
                else
                {
                    label = CString.cW + ": ";
                    y += 15;
                    mFont.Tahoma7BWhite.drawString(g, label, x, y, 0);
                }
                // Each bar is drawn as a dark background, then a fill of the computed width, then
                // an outline, with the value/1000 text centred 43 pixels into the 85-pixel bar.
                g.setColor(0x1919);
                g.fillRect(x + 70, y, 0x55, 14);
                g.setColor(0x5ad0d);
                g.fillRect(x + 70, y, firstBar, 14);
                g.setColor(0x4e4c4a);
                g.drawRect(x + 70, y, 0x55, 14);
                mFont.Tahoma7White.drawString(g, firstValue + "/" + 0x3e8, (x + 70) + 0x2b, y + 2, 2);
                if (CurrentPlayer.l2())
                {
                    label = CString.ir + ": ";
                    y += 0x11;
                    mFont.Tahoma7BWhite.drawString(g, label, x, y, 0);
                }
                else
                {
                    label = CString.ia + ": ";
                    y += 0x11;
                    mFont.Tahoma7BWhite.drawString(g, label, x, y, 0);
                }
                g.setColor(0x1919);
                g.fillRect(x + 70, y, 0x55, 14);
                g.setColor(0xff0000);
                g.fillRect(x + 70, y, secondBar, 14);
                g.setColor(0x4e4c4a);
                g.drawRect(x + 70, y, 0x55, 14);
                mFont.Tahoma7White.drawString(g, secondValue + "/" + 0x3e8, (x + 70) + 0x2b, y + 2, 2);
            }
        }
    }
}
