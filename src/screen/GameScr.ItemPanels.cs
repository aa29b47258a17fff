/*
 * Draws the item-related popups of the game screen: the skill list with its level details, the bag
 * and item-id grids, the shop grid, the upgrade slot with its fee line, and the stone-combine grid
 * with its cost and progress lines. Each panel method paints the popup frame and tab label and
 * sets the shared ContentX and ContentY origin. The grid panels then set Rows and draw a Columns
 * by Rows grid of CellSize cells, so a grid method must run after the frame step that fixed that
 * origin. Items are placed either by their own index or by array position, and FocusDepth with
 * select picks the cell that gets the white highlight. Item cells drawn through DrawItemSlotLevel
 * get an animated glow whose phase comes from Game3.CCanvas.nRun. The upgrade and combine panels
 * share Animation and AnimationFrame for a one-shot effect.
 */
namespace screen
{
    using Library;
    using Auth;
    using System;

    public sealed partial class GameScr : CScreen, IChatListener, model.IActionListener
    {
        /// <summary>
        /// Draws the skills tab, and only when TabIndex is 1: a top strip of skill icons scrolled
        /// by Scroller, then, once FocusDepth is 1 and select points at a skill, that skill's text
        /// in a clipped SkillPanel area. ContentX and ContentY are set here and shifted partway
        /// through, so by the time the detail lines are drawn they hold the text origin.
        /// </summary>
        private void DrawSkillDetail(Library.mGraphics g)
        {
            if (TabIndex == 1)
            {
                ApplyCameraClip(g);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, model.CString.ck[TabIndex], true);
                mFont.Tahoma7BWhite.drawString(g, model.CString.dY, (int) (PopupX + 10), (int) (PopupY + 0x20), 0);
                mFont.Tahoma7BWhite.drawString(g, player.Char.myChar().H.ToString(), (int) ((PopupX + PopupWidth) - 10), (int) (PopupY + 0x20), 1);
                g.setColor(0);
                // A black strip one cell tall (CellSize + 3) backs the icon row, and the 0xbb6611
                // outline is drawn one pixel inside it.
                g.fillRect((int) (PopupX + 4), (int) (PopupY + 0x2c), (int) (PopupWidth - 7), (int) ((CellSize + 3)));
                g.setColor(0xbb6611);
                g.drawRect((int) (PopupX + 5), (int) (PopupY + 0x2d), (int) (PopupWidth - 10), (int) (CellSize));
                // Any focus deeper than the tab outlines the detail area under the icon strip. Its
                // height, PopupHeight - 0x40 - CellSize, leaves room for the strip and the
                // margins.
                if (FocusDepth > 0)
                {
                    g.setColor(UiPainter.AccentColor);
                    g.drawRect((int) (PopupX + 5), (int) (((PopupY + 0x30) + CellSize)), (int) (PopupWidth - 10), (int) ((((PopupHeight - 0x40) - CellSize))));
                }
                // The icon count comes straight from mInfo.skills, so the strip and the Scroller
                // window grow with the character's skill list.
                int skillInSet = player.Char.myChar().mInfo.skills.Length;
                ContentX = PopupX + 5;
                ContentY = PopupY + 0x2d;
                // Sets a window of skillInSet entries, each CellSize + 2 wide, starting one pixel
                // inside ContentX and one cell high. The icons below use the same CellSize + 2
                // step, so entry i sits at ContentX + i * (CellSize + 2).
                Scroller.SetWindow(skillInSet, CellSize + 2, ContentX + 1, ContentY, (PopupWidth - 12), CellSize + 2, false, 1);
                Scroller.ApplyClip(g);
                for (int i = 0; i < skillInSet; i++)
                {
                    // Each icon is centered in its cell: if CellSize were 24, icon 2 would be
                    // centered at ContentX + 2 * 26 + 12 = ContentX + 64.
                    model.BigImage.Draw(g, player.Char.myChar().mInfo.skills[i].isBigImg, ContentX + (i * (CellSize + 2)) + (CellSize / 2), ContentY + (CellSize / 2), 0, 3);
                    // Only at FocusDepth 1 does the selected icon get the inner white frame and
                    // the selector image.
                    if ((FocusDepth == 1) && (i == select))
                    {
                        g.setColor(0xffffff);
                        g.drawRect((ContentX + (i * (CellSize + 2))) + 2, ContentY + 2, CellSize - 4, (CellSize - 4));
                        DrawSelector(ContentX + (i * (CellSize + 2)), ContentY, g);
                    }
                }
                // Shifts the origin to where the detail text starts. CenterOffset and the cursor
                // row below are measured from this shifted ContentY.
                ContentX += 8;
                ContentY += 6;
                if ((FocusDepth == 1) && (select >= 0))
                {
                    // Resets the clip from the Scroller strip back to the camera before the
                    // SkillPanel clip is applied.
                    ApplyCameraClip(g);
                    player.SkillInfo info = player.Char.myChar().mInfo.skills[select];
                    // Counts the text lines drawn below at 12 pixels each: name, the detail lines,
                    // use type, max level and the level line, so 4 + detail.Length. It is bumped
                    // once more when the next level is shown, then passed to SkillPanel.SetWindow together
                    // with the 12-pixel line height.
                    ScrollItemCount = 4 + info.detail.Length;
                    // The result of a(info) is taken as the character's current skill for this
                    // entry. When it is null, the first branch shows a preview level instead.
                    player.Skill skill = player.Char.myChar().a(info);
                    int x = PopupX;
                    int y = (ContentY + CellSize) + 2;
                    int w = PopupWidth - 6;
                    // The detail area begins two pixels below the shifted icon row and is 70 +
                    // CellSize shorter than the popup.
                    int h = ((PopupHeight - 70) - CellSize);
                    SkillPanel.ApplyClip(g, x, y, w, h);
                    // Each text line pre-increments CenterOffset by 12, so the first line lands at
                    // ContentY + 30 and line n (counting from 0) at ContentY + 18 + 12 * (n + 1).
                    CenterOffset = ContentY + 18;
                    if (skill == null)
                    {
                        // Without a current skill, the preview uses skillCaps[1] when there is
                        // more than one cap, else skillCaps[0]. Its level goes on the red line,
                        // and its values feed both detail calls. The name is drawn in bold red
                        // here and in bold white when the skill is known.
                        skill = (info.skillCaps.Length > 1) ? info.skillCaps[1] : info.skillCaps[0];
                        mFont.Tahoma7BRed.drawString(g, info.name, ContentX + 5, CenterOffset += 12, 0);
                        for (int j = 0; j < info.detail.Length; j++)
                        {
                            mFont.Tahoma7White.drawString(g, info.detail[j], ContentX + 5, CenterOffset += 12, 0);
                        }
                        mFont.Tahoma7White.drawString(g, model.CString.dJ[info.useType], ContentX + 5, CenterOffset += 12, 0);
                        mFont.Tahoma7White.drawString(g, model.CString.ldo + ": " + info.lvMax, ContentX + 5, CenterOffset += 12, 0);
                        mFont.Tahoma7Red.drawString(g, model.CString.getString(model.CString.dm, Convert.ToString(skill.level)), ContentX + 5, CenterOffset += 12, 0);
                        this.DrawSkillDetail(g, skill);
                        this.DrawSkillProperties(g, skill);
                    }
                    else
                    {
                        mFont.Tahoma7BWhite.drawString(g, info.name, ContentX + 5, CenterOffset += 12, 0);
                        for (int k = 0; k < info.detail.Length; k++)
                        {
                            mFont.Tahoma7White.drawString(g, info.detail[k], ContentX + 5, CenterOffset += 12, 0);
                        }
                        mFont.Tahoma7White.drawString(g, model.CString.dJ[info.useType], ContentX + 5, CenterOffset += 12, 0);
                        mFont.Tahoma7White.drawString(g, model.CString.ldo + ": " + info.lvMax, ContentX + 5, CenterOffset += 12, 0);
                        // At lvMax only the blue CString.dp line and the current values are drawn.
                        // Below lvMax the current values are followed by the next cap's line and
                        // values.
                        if (skill.level == info.lvMax)
                        {
                            mFont.Tahoma7Blue.drawString(g, model.CString.dp, ContentX + 5, CenterOffset += 12, 0);
                            this.DrawSkillDetail(g, skill);
                            this.DrawSkillProperties(g, skill);
                        }
                        else
                        {
                            mFont.Tahoma7Blue.drawString(g, model.CString.getString(model.CString.dn, Convert.ToString(skill.level)), ContentX + 5, CenterOffset += 12, 0);
                            this.DrawSkillDetail(g, skill);
                            this.DrawSkillProperties(g, skill);
                            // Finds the first cap equal to skill and stops with index one past it,
                            // so skillCaps[index] is the next level. If skill equals skillCaps[1]
                            // of three caps, the loop breaks with index at 2.
                            int index = 0;
                            while (index < info.skillCaps.Length)
                            {
                                if (info.skillCaps[index].Equals(skill))
                                {
                                    index++;
                                    break;
                                }
                                index++;
                            }
                            // The next level's line uses the same red dm format as the preview
                            // case.
                            mFont.Tahoma7Red.drawString(g, model.CString.getString(model.CString.dm, Convert.ToString(info.skillCaps[index].level)), ContentX + 5, CenterOffset += 12, 0);
                            this.DrawSkillDetail(g, info.skillCaps[index]);
                            ScrollItemCount++;
                            this.DrawSkillProperties(g, info.skillCaps[index]);
                        }
                    }
                    // The SkillPanel window is set after drawing, from this frame's line count,
                    // with 12-pixel rows over the x, y, w, h area clipped above.
                    SkillPanel.SetWindow(ScrollItemCount, 12, x, y, w, h, true, 1);
                    // A CursorRow of 0 or more draws image 0x3ae beside text row CursorRow, at
                    // ContentY + 0x20 + 12 * CursorRow. That is two pixels below the y the row's
                    // text was drawn at, ContentY + 30 + 12 * CursorRow.
                    if (CursorRow >= 0)
                    {
                        model.BigImage.Draw(g, 0x3ae, ContentX + 2, ContentY + 0x20 + (CursorRow * 12), 0, AnchorFlags.c);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the bag: the frame with money totals, then the character's bagItems grid at the
        /// origin DrawFramePanel set. Any exception is written out with
        /// SupportClass.WriteStackTrace, and the rest of the panel is skipped for this frame.
        /// </summary>
        private void DrawBagPanel(Library.mGraphics g, string[] tabs)
        {
            try
            {
                ApplyCameraClip(g);
                DrawFramePanel(g, tabs, true);
                DrawItemGrid(g, player.Char.myChar().bagItems);
            }
            catch (Exception exception)
            {
                SupportClass.WriteStackTrace(exception);
            }
        }

        /// <summary>
        /// Draws a grid of items placed by each item's own index, with stack counts and the focused
        /// cell highlighted. ContentX and ContentY must be set first, as DrawFramePanel does.
        /// </summary>
        private void DrawItemGrid(Library.mGraphics g, model.Item[] items)
        {
            // Integer division takes the slot array as whole rows: with 6 columns, 36 slots give 6
            // rows.
            Rows = items.Length / Columns;
            // The scroll window shows 5 rows of CellSize at a time over Rows total rows.
            Scroller.SetWindow(Rows, CellSize, ContentX, ContentY, Columns * CellSize, 5 * CellSize, true, 6);
            // The clip is two pixels larger than the window so the cell outlines on the right and
            // bottom edges stay inside it.
            Scroller.ApplyClip(g, ContentX, ContentY, Scroller.Width + 2, Scroller.Height + 2);
            // The first pass paints every cell empty (base image 0x9a and a 0xbb6611 outline), so
            // slots with no item still show.
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    model.BigImage.Draw(g, 0x9a, (ContentX + (j * CellSize)) + (CellSize / 2), (ContentY + (i * CellSize)) + (CellSize / 2), 0, 3);
                    g.setColor(0xbb6611);
                    g.drawRect(ContentX + (j * CellSize), ContentY + (i * CellSize), CellSize, CellSize);
                }
            }
            for (int k = 0; k < items.Length; k++)
            {
                model.Item item;
                if ((item = items[k]) != null)
                {
                    // The cell comes from item.index, not k: with 6 columns, index 14 gives row 2
                    // and col 14 - 12 = 2.
                    int row = item.index / Columns;
                    int col = item.index - (row * Columns);
                    this.DrawItemSlot(g, item, ContentX + (col * CellSize), ContentY + (row * CellSize));
                    // Counts appear only for stacks above 1. They are drawn with anchor 1 at the
                    // cell's right edge, raised by the font height from the cell's bottom.
                    if (item.numb > 1)
                    {
                        mFont.NumberYellow.drawString(g, Convert.ToString(item.numb), (ContentX + (col * CellSize)) + CellSize, ((ContentY + (row * CellSize)) + CellSize) - mFont.NumberYellow.Height, 1);
                    }
                }
            }
            // The highlight splits select into row and column the same way as item.index. At
            // FocusDepth 0 no highlight is drawn.
            if ((FocusDepth > 0) && (select >= 0))
            {
                int row = select / Columns;
                int col = select - (row * Columns);
                g.setColor(0xffffff);
                g.drawRect(ContentX + (col * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                DrawSelector(ContentX + (col * CellSize), ContentY + (row * CellSize), g);
            }
        }

        /// <summary>
        /// Same layout as DrawItemGrid but from raw item ids. The cell is the array position k,
        /// only ids above 0 are drawn, and the icon comes from ItemManager.Find, so an id it does
        /// not find leaves an empty cell. No counts or slot backgrounds are drawn.
        /// </summary>
        private void DrawItemIdGrid(Library.mGraphics g, short[] itemIds)
        {
            Rows = itemIds.Length / Columns;
            Scroller.SetWindow(Rows, CellSize, ContentX, ContentY, Columns * CellSize, 5 * CellSize, true, 6);
            Scroller.ApplyClip(g, ContentX, ContentY, Scroller.Width + 2, Scroller.Height + 2);
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    model.BigImage.Draw(g, 0x9a, (ContentX + (j * CellSize)) + (CellSize / 2), (ContentY + (i * CellSize)) + (CellSize / 2), 0, 3);
                    g.setColor(0xbb6611);
                    g.drawRect(ContentX + (j * CellSize), ContentY + (i * CellSize), CellSize, CellSize);
                }
            }
            for (int k = 0; k < itemIds.Length; k++)
            {
                short id;
                if ((id = itemIds[k]) > 0)
                {
                    int row = k / Columns;
                    int col = k - (row * Columns);
                    model.ItemInfo info;
                    if ((info = model.ItemManager.Find(id)) != null)
                    {
                        model.BigImage.Draw(g, info.idBigImg, (ContentX + (col * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                    }
                }
            }
            if ((FocusDepth > 0) && (select >= 0))
            {
                int row = select / Columns;
                int col = select - (row * Columns);
                g.setColor(0xffffff);
                g.drawRect(ContentX + (col * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                DrawSelector(ContentX + (col * CellSize), ContentY + (row * CellSize), g);
            }
        }

        /// <summary>
        /// Draws SelectorImage starting 5 pixels above and left of the cell's top-left corner.
        /// </summary>
        private static void DrawSelector(int x, int y, Library.mGraphics g)
        {
            g.drawImage(SelectorImage, x - 5, y - 5, 0);
        }

        /// <summary>
        /// Together with WobbleX, maps a tick to a point on the outline of a square of side
        /// CellSize - 2, going once around every 4 * (CellSize - 2) ticks. This gives the vertical
        /// part: 0 in the first quarter, rising from 0 in the second, span in the third and falling
        /// in the fourth.
        /// </summary>
        private static int WobbleY(int tick)
        {
            int span = CellSize - 2;
            // If CellSize were 24, span would be 22 and the period 88. Tick 30 gives phase 30, in
            // the second quarter, so this returns 30 % 22 = 8 while WobbleX returns 22.
            int phase = tick % (span * 4);
            tick = phase;
            if ((phase >= 0) && (tick < span))
            {
                return 0;
            }
            if ((span <= tick) && (tick < (span << 1)))
            {
                return (tick % span);
            }
            if ((span << 1) <= tick && tick < (span * 3))
            {
                return span;
            }
            // The fourth quarter ends here, as does any negative tick, since its C# remainder
            // stays negative and matches none of the first three ranges.
            return (span - (tick % span));
        }

        /// <summary>
        /// Horizontal part of the same square path, a quarter period ahead of WobbleY: it rises in
        /// the first quarter, holds span in the second, falls in the third and is 0 in the fourth.
        /// With screen y growing down, the pair walks the top edge left to right, the right edge
        /// down, the bottom edge right to left and the left edge up.
        /// </summary>
        private static int WobbleX(int tick)
        {
            int span = CellSize - 2;
            int phase = tick % (span * 4);
            tick = phase;
            if ((phase >= 0) && (tick < span))
            {
                return (tick % span);
            }
            if ((span <= tick) && (tick < (span << 1)))
            {
                return span;
            }
            if ((span << 1) <= tick && tick < (span * 3))
            {
                return (span - (tick % span));
            }
            // A negative tick, whose C# remainder stays negative, also ends here and gives 0.
            return 0;
        }

        /// <summary>
        /// Draws a shop listing: the frame with money, then either a loading icon with CString.t
        /// while items is null, or the item grid. Any exception stops drawing for the frame without
        /// being written anywhere.
        /// </summary>
        private void DrawShopPanel(Library.mGraphics g, string[] tabs, model.Item[] items)
        {
            try
            {
                ApplyCameraClip(g);
                DrawFramePanel(g, tabs, true);
                if (items == null)
                {
                    Game3.CCanvas.DrawLoadingIcon((PopupX + 90), (PopupY + 75), g, false);
                    mFont.Tahoma7BWhite.drawString(g, model.CString.t, PopupX + 90, PopupY + 90, 2);
                }
                else
                {
                    // Up to 30 items keep Rows at 5, the visible window height. More items use
                    // ceiling division, so with 6 columns 31 items give 5 + 1 = 6 rows.
                    if (items.Length <= 30)
                    {
                        Rows = 5;
                    }
                    else if (items.Length % Columns == 0)
                    {
                        Rows = items.Length / Columns;
                    }
                    else
                    {
                        Rows = (items.Length / Columns) + 1;
                    }
                    Scroller.SetWindow(Rows, CellSize, ContentX, ContentY, Columns * CellSize, 5 * CellSize, true, 6);
                    Scroller.ApplyClip(g, ContentX, ContentY, Scroller.Width + 2, Scroller.Height + 2);
                    for (int i = 0; i < Rows; i++)
                    {
                        for (int j = 0; j < Columns; j++)
                        {
                            model.BigImage.Draw(g, 0x9a, (ContentX + (j * CellSize)) + (CellSize / 2), (ContentY + (i * CellSize)) + (CellSize / 2), 0, 3);
                            g.setColor(0xbb6611);
                            g.drawRect(ContentX + (j * CellSize), ContentY + (i * CellSize), CellSize, CellSize);
                        }
                    }
                    for (int k = 0; k < items.Length; k++)
                    {
                        model.Item item;
                        if ((item = items[k]) != null)
                        {
                            // Placement uses item.index as in DrawItemGrid, so items need not be
                            // in array order.
                            int row = item.index / Columns;
                            int col = item.index - (row * Columns);
                            // Items whose IsPreview is false get a 0x2f33 tinted cell under
                            // the icon.
                            if (!item.IsPreview)
                            {
                                g.setColor(0x2f33);
                                g.fillRect((ContentX + (col * CellSize)) + 1, (ContentY + (row * CellSize)) + 1, CellSize - 1, CellSize - 1);
                                // The tint covers the empty-cell image drawn in the first pass, so
                                // that image is drawn again before the item icon.
                                model.BigImage.Draw(g, 0x9a, (ContentX + (col * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                            }
                            // Shop icons are drawn directly, without the level glow of
                            // DrawItemSlot and without a stack count.
                            model.BigImage.Draw(g, item.info.idBigImg, (ContentX + (col * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                        }
                    }
                    if ((FocusDepth > 0) && (select >= 0))
                    {
                        int row = select / Columns;
                        int col = select - (row * Columns);
                        g.setColor(0xffffff);
                        g.drawRect(ContentX + (col * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                        DrawSelector(ContentX + (col * CellSize), ContentY + (row * CellSize), g);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Paints the popup frame, the money lines, the tab label and the dark backing of the grid.
        /// It also sets ContentX and ContentY to the grid origin, 3 pixels right of and 0x20 below
        /// the popup corner, which the grid methods called after it rely on.
        /// </summary>
        private void DrawFramePanel(Library.mGraphics g, string[] tabs, bool showMoney)
        {
            UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
            if (showMoney)
            {
                // The xu and yen totals sit 26 pixels above the popup bottom, xu at the left and
                // yen with anchor 1 at the right. The status line below goes 14 pixels above the
                // bottom.
                mFont.Tahoma7White.drawString(g, model.CString.ev + ": " + NinjaUtil.FormatThousands(Convert.ToString(player.Char.myChar().xu)), PopupX + 6, (PopupY + PopupHeight) - 26, 0);
                mFont.Tahoma7White.drawString(g, model.CString.ew + ": " + NinjaUtil.FormatThousands(Convert.ToString(player.Char.myChar().yen)), (PopupX + PopupWidth) - 6, (PopupY + PopupHeight) - 26, 1);
                // Only one bottom line shows, by priority: IsTradeWindowOpen, then IsListOpen, then
                // IsBagOpen, else the luong total.
                if (IsTradeWindowOpen)
                {
                    // Blinks: the text is drawn only when nRun % 10 is 5 to 9, so for five of
                    // every ten values of nRun.
                    if ((Game3.CCanvas.nRun % 10) > 4)
                    {
                        mFont.Tahoma7Yellow.drawString(g, model.CString.cc, (int) (PopupX + (PopupWidth / 2)), (int) ((PopupY + PopupHeight) - 14), 2);
                    }
                }
                else if (IsListOpen)
                {
                    if ((Game3.CCanvas.nRun % 10) > 4)
                    {
                        mFont.Tahoma7Yellow.drawString(g, model.CString.ca, (int) (PopupX + (PopupWidth / 2)), (int) ((PopupY + PopupHeight) - 14), 2);
                    }
                }
                else if (IsBagOpen)
                {
                    if ((Game3.CCanvas.nRun % 10) > 4)
                    {
                        mFont.Tahoma7Yellow.drawString(g, model.CString.cb, (int) (PopupX + (PopupWidth / 2)), (int) ((PopupY + PopupHeight) - 14), 2);
                    }
                }
                else
                {
                    mFont.Tahoma7Yellow.drawString(g, model.CString.ex + ": " + NinjaUtil.FormatThousands(Convert.ToString(player.Char.myChar().luong)), (int) (PopupX + (PopupWidth / 2)), (int) ((PopupY + PopupHeight) - 14), 2);
                }
            }
            // The label call is told whether there is more than one tab.
            DrawButtonLabel(g, tabs[TabIndex], tabs.Length > 1);
            ContentX = PopupX + 3;
            ContentY = PopupY + 0x20;
            g.setColor(0x1919);
            // Backs a grid area 5 rows high, matching the 5 * CellSize height the grid methods
            // pass to Scroller.SetWindow.
            g.fillRect(ContentX - 1, ContentY - 1, (Columns * CellSize) + 3, (5 * CellSize) + 3);
        }

        /// <summary>
        /// Draws an item slot with the item's own level and no inset.
        /// </summary>
        private void DrawItemSlot(Library.mGraphics g, model.Item item, int x, int y)
        {
            this.DrawItemSlotLevel(g, item, x, y, 0, 0);
        }

        /// <summary>
        /// Draws one item cell at x, y: a background chosen by level, an animated glow when the
        /// summed level is above 0, then the icon on top. level is added to item.level, and inset
        /// shrinks the background fill by that many pixels on each side. Items in the special group
        /// skip the background and glow and get only the icon.
        /// </summary>
        private void DrawItemSlotLevel(Library.mGraphics g, model.Item item, int x, int y, int level, int inset)
        {
            if (!item.IsSpecialGroup())
            {
                // The summed level decides everything below; at 0 or less only the plain
                // background is drawn.
                if ((level += item.level) > 0)
                {
                    // From level 4 up the cell is filled from LevelColors[level], so LevelColors
                    // needs an entry for each level reached. Lower levels use the preview-based
                    // background.
                    if (level >= 4)
                    {
                        g.setColor(LevelColors[level]);
                        g.fillRect((x + 1) + inset, (y + 1) + inset, (CellSize - 1) - (inset * 2), (CellSize - 1) - (inset * 2));
                        model.BigImage.Draw(g, 0x9a, x + (CellSize / 2), y + (CellSize / 2), 0, 3);
                    }
                    else
                    {
                        DrawItemSlotBackground(g, item, x, y, inset);
                    }
                    if (level > 0)
                    {
                        int centerX = x + (CellSize / 2);
                        int centerY = y + (CellSize / 2);
                        int span = CellSize - 2;
                        // Colour tier: levels 1-3 use 0, 4-7 use 1, 8-11 use 2, 12-14 use 3, and
                        // 15 or more use 4, picking the row of ActionTexts.
                        int index = (level < 4) ? 0 : ((level < 8) ? 1 : ((level < 12) ? 2 : ((level > 14) ? 4 : 3)));
                        // First trail: one square per BandSizes entry along the Wobble path, a
                        // square of side span centered on the cell. Each band lags the previous
                        // one by 4 ticks, so the bands follow one another as a tail.
                        for (int i = 0; i < this.BandSizes.Length; i++)
                        {
                            int px = (centerX - (span / 2)) + WobbleX(Game3.CCanvas.nRun - (i << 2));
                            int py = (centerY - (span / 2)) + WobbleY(Game3.CCanvas.nRun - (i << 2));
                            g.setColor(this.ActionTexts[index][i]);
                            g.fillRect(px - (this.BandSizes[i] / 2), py - (this.BandSizes[i] / 2), this.BandSizes[i], this.BandSizes[i]);
                        }
                        // At levels 4 and 8, the first level of tiers 1 and 2, a second trail half
                        // a period (2 * span ticks) behind uses the previous tier's colours.
                        if ((level == 4) || (level == 8))
                        {
                            for (int j = 0; j < this.BandSizes.Length; j++)
                            {
                                int px = (centerX - (span / 2)) + WobbleX(Game3.CCanvas.nRun - (span << 1) - (j << 2));
                                int py = (centerY - (span / 2)) + WobbleY(Game3.CCanvas.nRun - (span << 1) - (j << 2));
                                g.setColor(this.ActionTexts[index - 1][j]);
                                g.fillRect(px - (this.BandSizes[j] / 2), py - (this.BandSizes[j] / 2), this.BandSizes[j], this.BandSizes[j]);
                            }
                        }
                        // Extra trails in the current tier's colours, a quarter period apart. This
                        // one, at half a period, is drawn for every level but 1, 4 and 8. The
                        // next, at a quarter period, is skipped for 1, 2, 4, 5, 8, 9 and 12. The
                        // last, at three quarters, appears only for 7, 11, 14 and levels from 16.
                        // So the trail count climbs within a tier: level 5 shows 2, 6 shows 3 and
                        // 7 shows 4.
                        switch (level)
                        {
                            case 1:
                            case 4:
                            case 8:
                                break;

                            default:
                                for (int k = 0; k < this.BandSizes.Length; k++)
                                {
                                    int px = (centerX - (span / 2)) + WobbleX(Game3.CCanvas.nRun - (span << 1) - (k << 2));
                                    int py = (centerY - (span / 2)) + WobbleY(Game3.CCanvas.nRun - (span << 1) - (k << 2));
                                    g.setColor(this.ActionTexts[index][k]);
                                    g.fillRect(px - (this.BandSizes[k] / 2), py - (this.BandSizes[k] / 2), this.BandSizes[k], this.BandSizes[k]);
                                }
                                break;
                        }
                        switch (level)
                        {
                            case 1:
                            case 4:
                            case 8:
                            case 12:
                            case 2:
                            case 5:
                            case 9:
                                break;

                            default:
                                for (int m = 0; m < this.BandSizes.Length; m++)
                                {
                                    int px = (centerX - (span / 2)) + WobbleX(Game3.CCanvas.nRun - span - (m << 2));
                                    int py = (centerY - (span / 2)) + WobbleY(Game3.CCanvas.nRun - span - (m << 2));
                                    g.setColor(this.ActionTexts[index][m]);
                                    g.fillRect(px - (this.BandSizes[m] / 2), py - (this.BandSizes[m] / 2), this.BandSizes[m], this.BandSizes[m]);
                                }
                                break;
                        }
                        switch (level)
                        {
                            case 1:
                            case 4:
                            case 8:
                            case 12:
                            case 2:
                            case 5:
                            case 9:
                            case 13:
                            case 3:
                            case 6:
                            case 10:
                            case 15:
                                break;

                            default:
                                for (int n = 0; n < this.BandSizes.Length; n++)
                                {
                                    int px = (centerX - (span / 2)) + WobbleX(Game3.CCanvas.nRun - (span * 3) - (n << 2));
                                    int py = (centerY - (span / 2)) + WobbleY(Game3.CCanvas.nRun - (span * 3) - (n << 2));
                                    g.setColor(this.ActionTexts[index][n]);
                                    g.fillRect(px - (this.BandSizes[n] / 2), py - (this.BandSizes[n] / 2), this.BandSizes[n], this.BandSizes[n]);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    DrawItemSlotBackground(g, item, x, y, inset);
                }
            }
            // The icon is drawn last, over any background and glow. For special-group items it is
            // the only thing drawn.
            model.BigImage.Draw(g, item.info.idBigImg, x + (CellSize / 2), y + (CellSize / 2), 0, 3);
        }

        /// <summary>
        /// Fills the cell inside its outline, 0x2f33 unless IsPreview and 0x1919 when it is, shrunk
        /// by inset on each side, then redraws the empty-cell image over the fill. For CellSize 24
        /// and inset 2, the fill is 18 pixels square and starts 3 pixels in.
        /// </summary>
        private static void DrawItemSlotBackground(Library.mGraphics g, model.Item item, int x, int y, int inset)
        {
            if (!item.IsPreview)
            {
                g.setColor(0x2f33);
            }
            else
            {
                g.setColor(0x1919);
            }
            g.fillRect((x + 1) + inset, (y + 1) + inset, (CellSize - 2) - (inset * 2), (CellSize - 2) - (inset * 2));
            model.BigImage.Draw(g, 0x9a, x + (CellSize / 2), y + (CellSize / 2), 0, 3);
        }

        /// <summary>
        /// Draws the upgrade popup: one target slot at the top, a 4-row grid of aA_Renamed_Field
        /// items below it placed by array position, the focus highlight and any running Animation
        /// over the slot. While IsMenuOpen, it adds a fee line read from the slot item's options.
        /// Exceptions are written out with SupportClass.WriteStackTrace.
        /// </summary>
        private void DrawUpgradePanel(Library.mGraphics g, string[] tabs)
        {
            try
            {
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, tabs[TabIndex], tabs.Length > 1);
                ContentX = PopupX + 3;
                // The grid starts one cell plus 0x22 below the popup top, leaving room for the
                // slot row.
                ContentY = (PopupY + 0x22) + CellSize;
                int slotX = PopupX + 0x4a;
                // The slot sits CellSize + 3 above the grid and 0x4a pixels in from the left, so
                // slotY works out to PopupY + 0x1f.
                int slotY = (ContentY - CellSize) - 3;
                Rows = 4;
                // A filled slot goes through DrawItemSlot for its level glow; an empty one gets
                // the dark backing and the empty-cell image.
                if (aI_Renamed_Field != null)
                {
                    this.DrawItemSlot(g, aI_Renamed_Field, slotX, slotY);
                }
                else
                {
                    g.setColor(0x1919);
                    g.fillRect(slotX - 1, slotY - 1, CellSize + 3, CellSize + 3);
                    model.BigImage.Draw(g, 0x9a, slotX + (CellSize / 2), slotY + (CellSize / 2), 0, 3);
                }
                g.setColor(0xbb6611);
                g.drawRect(slotX, slotY, CellSize, CellSize);
                g.setColor(0x1919);
                g.fillRect(ContentX - 1, ContentY - 1, (CellSize * Columns) + 3, (CellSize * Rows) + 3);
                for (int i = 0; i < Rows; i++)
                {
                    for (int j = 0; j < Columns; j++)
                    {
                        model.BigImage.Draw(g, 0x9a, (ContentX + (j * CellSize)) + (CellSize / 2), (ContentY + (i * CellSize)) + (CellSize / 2), 0, 3);
                        g.setColor(0xbb6611);
                        g.drawRect(ContentX + (j * CellSize), ContentY + (i * CellSize), CellSize, CellSize);
                    }
                }
                // Grid items sit at their array position k, not at item.index, and get no level
                // glow.
                for (int k = 0; k < aA_Renamed_Field.Length; k++)
                {
                    model.Item item;
                    if ((item = aA_Renamed_Field[k]) != null)
                    {
                        int row = k / Columns;
                        int col = k - (row * Columns);
                        if (!item.IsPreview)
                        {
                            g.setColor(0x2f33);
                            g.fillRect((ContentX + (col * CellSize)) + 1, (ContentY + (row * CellSize)) + 1, CellSize - 1, CellSize - 1);
                        }
                        model.BigImage.Draw(g, item.info.idBigImg, (ContentX + (col * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                    }
                }
                // FocusDepth 1 highlights the upgrade slot; 2 highlights the grid cell at
                // select.
                if (FocusDepth == 1)
                {
                    g.setColor(0xffffff);
                    g.drawRect(slotX, slotY, CellSize, CellSize);
                }
                else if (FocusDepth == 2)
                {
                    int row = select / Columns;
                    int col = select - (row * Columns);
                    g.setColor(0xffffff);
                    g.drawRect(ContentX + (col * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                }
                if (Animation != null)
                {
                    // AnimationFrame, not FocusDepth, is the frame index into
                    // Animation.Items. Each item supplies image c2 and offsets a2 and b2 from the
                    // slot center.
                    model.BigImage.Draw(g, Animation.Items[AnimationFrame].Tertiary, (slotX + (CellSize / 2)) + Animation.Items[AnimationFrame].Primary, (slotY + (CellSize / 2)) + Animation.Items[AnimationFrame].Secondary, 0, 3);
                    // AnimationFrame advances only on even values of nRun. After the last frame
                    // the animation is cleared and the frame index reset, so it plays once.
                    // DrawSellPanel reads and advances the same two fields.
                    if (Game3.CCanvas.nRun % 2 == 0)
                    {
                        AnimationFrame++;
                        if (AnimationFrame >= Animation.Items.Length)
                        {
                            AnimationFrame = 0;
                            Animation = null;
                        }
                    }
                }
                if (IsMenuOpen && (aI_Renamed_Field != null))
                {
                    // Looks for the option whose Value.index is 85. label is reset to null after
                    // each miss, so it stays null when none matches.
                    model.HitLabel label = null;
                    for (int m = 0; m < aI_Renamed_Field.Options.size(); m++)
                    {
                        label = (model.HitLabel)aI_Renamed_Field.Options.elementAt(m);
                        if (label.Value.index == 85)
                        {
                            break;
                        }
                        label = null;
                    }
                    if (label != null)
                    {
                        // Three parallel 9-entry tables are indexed by label.Hits, so Hits must be
                        // 0 to 8. Hits 4, for example, shows 5 as the count, 20 in the rate text,
                        // a fee of 1111801 and 7 of CString.it[2].
                        int[] rates = new int[] { 60, 45, 34, 26, 20, 15, 11, 8, 6 };
                        int[] fees = new int[] { 150000, 247500, 408375, 673819, 1111801, 2056832, 4010822, 7420021, 12243035 };
                        sbyte[] amounts = new sbyte[] { 3, 5, 9, 4, 7, 10, 5, 7, 9 };
                        mFont.Tahoma7Yellow.drawString(g, model.CString.ip + ": " + NinjaUtil.FormatThousands(Convert.ToString(label.Hits + 1)), ContentX + 1, ContentY + 0x72, 0);
                        mFont.Tahoma7Yellow.drawString(g, model.CString.cU + rates[label.Hits] + "%)", ContentX + 70, ContentY + 0x72, 0);
                        // The fee carries the same CString.ew label that DrawFramePanel puts
                        // before yen. The last word is it[1] for Hits 0-2, it[2] for 3-5 and it[3]
                        // for 6-8.
                        mFont.Tahoma7Yellow.drawString(g, model.CString.w + ": " + NinjaUtil.FormatThousands(Convert.ToString(fees[label.Hits])) + " " + model.CString.ew + ", " + amounts[label.Hits] + " " + (((label.Hits < 3) ? model.CString.it[1] : ((label.Hits < 6) ? model.CString.it[2] : model.CString.it[3]))), ContentX + 1, ContentY + 0x7e, 0);
                    }
                    else
                    {
                        // Without that option, a red CString.il line is drawn in its place.
                        mFont.Tahoma7Red.drawString(g, model.CString.il, ContentX + 1, ContentY + 120, 0);
                    }
                }
            }
            catch (Exception exception)
            {
                SupportClass.WriteStackTrace(exception);
            }
        }

        /// <summary>
        /// Draws the combine popup over a 4-row grid of CombineItems placed by array position. With
        /// IsListOpen, the lines under the grid show the result tier, its cost (red when it can't
        /// be paid) and progress toward the next StoneValues threshold; otherwise they show three
        /// CString.ic lines. Any running Animation is drawn over the first cell, and exceptions are
        /// written out with SupportClass.WriteStackTrace.
        /// </summary>
        private void DrawSellPanel(Library.mGraphics g, string[] tabs)
        {
            try
            {
                ApplyCameraClip(g);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, tabs[TabIndex], tabs.Length > 1);
                ContentX = PopupX + 3;
                ContentY = PopupY + 0x20;
                g.setColor(0x1919);
                Rows = 4;
                if (IsListOpen)
                {
                    // total sums the StoneValues of every non-null item, count counts those items,
                    // and anyFlagged records whether any of them is IsPreview.
                    int total = 0;
                    int count = 0;
                    int tier = 0;
                    bool anyFlagged = false;
                    for (int i = 0; i < CombineItems.Length; i++)
                    {
                        if (CombineItems[i] == null)
                        {
                            continue;
                        }
                        if (CombineItems[i].IsPreview)
                        {
                            anyFlagged = true;
                        }
                        // Each item adds the StoneValues entry at its info.index; the same array holds the
                        // tier thresholds used below.
                        total += StoneValues[CombineItems[i].info.index];
                        count++;
                    }
                    if (total > 0)
                    {
                        // Walks down from the top tier while total is at most StoneValues[tier]. It stops
                        // at the highest tier whose threshold total exceeds, or at -1. If StoneValues were
                        // {10, 40, 100} and total were 50, tier would end at 1.
                        tier = StoneValues.Length - 1;
                        while ((tier >= 0) && (total <= StoneValues[tier]))
                        {
                            tier--;
                        }
                    }
                    // Clamped to Length - 2 so tier + 1 stays a valid index into StoneValues and StoneCombineCosts. When
                    // total is 0, tier stays 0.
                    if (tier >= (StoneValues.Length - 1))
                    {
                        tier = StoneValues.Length - 2;
                    }
                    // If total is at most StoneValues[0], the walk ends at -1. The lines below
                    // then use StoneCombineCosts[0] and StoneValues[0], and the tier shown is 1.
                    if (CombineXuOnly)
                    {
                        // With more than one item, the tier line reads tier + 2: in the {10, 40,
                        // 100} example with total 50 it shows 3. CString.I is added only when
                        // anyFlagged.
                        if (count > 1)
                        {
                            mFont.Tahoma7Yellow.drawString(g, model.CString.cP + " " + (tier + 2) + " " + (anyFlagged ? model.CString.I : ""), ContentX + 3, (ContentY + (Rows * CellSize)) + 9, 0);
                            // The fee is StoneCombineCosts[tier + 1] in the CString.cS format, red
                            // when it is above the character's xu and yellow otherwise.
                            if (StoneCombineCosts[tier + 1] > player.Char.myChar().xu)
                            {
                                mFont.Tahoma7Red.drawString(g, model.CString.getString(model.CString.cS, NinjaUtil.FormatThousands(Convert.ToString(StoneCombineCosts[tier + 1]))), ContentX + 3, (ContentY + (Rows * CellSize)) + 0x15, 0);
                            }
                            else
                            {
                                mFont.Tahoma7Yellow.drawString(g, model.CString.getString(model.CString.cS, NinjaUtil.FormatThousands(Convert.ToString(StoneCombineCosts[tier + 1]))), ContentX + 3, (ContentY + (Rows * CellSize)) + 0x15, 0);
                            }
                            // Progress toward the next threshold. In the example above this is 50
                            // * 100 / StoneValues[2] = 50%. A total above the top threshold yields more
                            // than 100%.
                            mFont.Tahoma7Yellow.drawString(g, model.CString.cT + ": " + ((total * 100) / StoneValues[tier + 1]) + "%", ContentX + 3, (ContentY + (Rows * CellSize)) + 0x21, 0);
                        }
                        else
                        {
                            // With at most one item, cM[1] and cM[2] are drawn 12 pixels apart.
                            for (int j = 1; j <= 2; j++)
                            {
                                mFont.Tahoma7White.drawString(g, model.CString.cM[j], ContentX + 3, ((ContentY + (Rows * CellSize)) + 5) + ((j - 1) * 12), 0);
                            }
                        }
                    }
                    else if (count > 1)
                    {
                        mFont.Tahoma7Yellow.drawString(g, model.CString.cP + " " + (tier + 2) + " " + model.CString.I, ContentX + 3, (ContentY + (Rows * CellSize)) + 9, 0);
                        // Without CombineXuOnly, the fee is compared against xu plus yen, and
                        // the CString.I note is always added.
                        if (StoneCombineCosts[tier + 1] > (player.Char.myChar().xu + player.Char.myChar().yen))
                        {
                            mFont.Tahoma7Red.drawString(g, model.CString.getString(model.CString.cQ, NinjaUtil.FormatThousands(Convert.ToString(StoneCombineCosts[tier + 1]))), ContentX + 3, (ContentY + (Rows * CellSize)) + 0x15, 0);
                        }
                        else
                        {
                            mFont.Tahoma7Yellow.drawString(g, model.CString.getString(model.CString.cQ, NinjaUtil.FormatThousands(Convert.ToString(StoneCombineCosts[tier + 1]))), ContentX + 3, (ContentY + (Rows * CellSize)) + 0x15, 0);
                        }
                        mFont.Tahoma7Yellow.drawString(g, model.CString.cT + ": " + ((total * 100) / StoneValues[tier + 1]) + "%", ContentX + 3, (ContentY + (Rows * CellSize)) + 0x21, 0);
                    }
                    else
                    {
                        // Here all three cM lines, 0 to 2, are drawn.
                        for (int k = 0; k < 3; k++)
                        {
                            mFont.Tahoma7White.drawString(g, model.CString.cM[k], ContentX + 3, ((ContentY + (Rows * CellSize)) + 5) + (k * 12), 0);
                        }
                    }
                }
                else
                {
                    mFont.Tahoma7White.drawString(g, model.CString.ic[0], ContentX + 3, (ContentY + (Rows * CellSize)) + 9, 0);
                    mFont.Tahoma7White.drawString(g, model.CString.ic[1], ContentX + 3, (ContentY + (Rows * CellSize)) + 0x15, 0);
                    mFont.Tahoma7White.drawString(g, model.CString.ic[2], ContentX + 3, (ContentY + (Rows * CellSize)) + 0x21, 0);
                }
                // The grid is filled black and drawn after the text lines. All of those lines sit
                // below Rows * CellSize, so the two do not overlap.
                g.setColor(0);
                g.fillRect(ContentX, ContentY, (Columns * CellSize) + 1, (Rows * CellSize) + 1);
                for (int row = 0; row < Rows; row++)
                {
                    for (int m = 0; m < Columns; m++)
                    {
                        model.BigImage.Draw(g, 0x9a, (ContentX + (m * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                        g.setColor(0xbb6611);
                        g.drawRect(ContentX + (m * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                    }
                }
                for (int n = 0; n < CombineItems.Length; n++)
                {
                    model.Item item;
                    if ((item = CombineItems[n]) != null)
                    {
                        int row = n / Columns;
                        int col = n - (row * Columns);
                        // Non-preview items get a 0x455555 fill under the icon. The empty-cell
                        // image is not drawn again over it here.
                        if (!item.IsPreview)
                        {
                            g.setColor(0x455555);
                            g.fillRect((ContentX + (col * CellSize)) + 1, (ContentY + (row * CellSize)) + 1, CellSize - 1, CellSize - 1);
                        }
                        model.BigImage.Draw(g, item.info.idBigImg, (ContentX + (col * CellSize)) + (CellSize / 2), (ContentY + (row * CellSize)) + (CellSize / 2), 0, 3);
                    }
                }
                // Highlights the cell at select whenever FocusDepth is above 0.
                if (FocusDepth > 0)
                {
                    int row = select / Columns;
                    int col = select - (row * Columns);
                    g.setColor(0xffffff);
                    g.drawRect(ContentX + (col * CellSize), ContentY + (row * CellSize), CellSize, CellSize);
                }
                if (Animation != null)
                {
                    // The animation is centered on the first grid cell, shifted 1 pixel right and
                    // 9 down, and it advances and clears just as in DrawUpgradePanel.
                    model.BigImage.Draw(g, Animation.Items[AnimationFrame].Tertiary, ((ContentX + (CellSize / 2)) + Animation.Items[AnimationFrame].Primary) + 1, ((ContentY + (CellSize / 2)) + 9) + Animation.Items[AnimationFrame].Secondary, 0, 3);
                    if (Game3.CCanvas.nRun % 2 == 0)
                    {
                        AnimationFrame++;
                        if (AnimationFrame >= Animation.Items.Length)
                        {
                            AnimationFrame = 0;
                            Animation = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SupportClass.WriteStackTrace(exception);
            }
        }
    }
}
