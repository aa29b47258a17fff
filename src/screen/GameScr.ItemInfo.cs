/*
 * Draws the item-information panel of the game screen and chooses the soft-key commands for its
 * tabs. DrawItemPanel sizes the panel and lets UpdatePanelBounds replace that layout on high
 * resolution. It then paints the frame through DrawPanelBackground and writes rows from top to
 * bottom, with CenterOffset as the running y and LineCount as the row count that ends up in
 * SkillPanel.SetWindow for scrolling. Long rows go through DrawWrappedText, which adds their
 * continuation lines to both counters. PanelX, PanelY, ItemTextWidth and PanelHeight are static
 * and outlive a frame, so a width widened while rows are drawn shapes the next frame's background.
 * UpdateSoftKeys sets left, center and right from TabIndex, FocusDepth, select and whether
 * CurrentPlayer is the own character.
 */
#region Using Directives

using System;
using Library;
using Game3;
// using state;
// using menu;

using Auth;
using model;
using player;
using Char = player.Char;

#endregion

namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Screen size used to centre the panel before UpdatePanelBounds or the 2-pixel lower
        /// bounds adjust it. Centring reads these fields, while the width and height clamps read
        /// CCanvas.ScreenWidth and CCanvas.ScreenHeight.
        /// </summary>
        public static int ScreenWidth;
        public static int ScreenHeight;
        /// <summary>
        /// Indexed by a class number from 1 to 6 worked out from the item index, so it needs at
        /// least seven entries whenever a class row is drawn.
        /// </summary>
        public static ClazzInfo[] clazzInfos;
        /// <summary>
        /// Row count of the item panel, passed to SkillPanel.SetWindow after the last row. Each row drawn
        /// must bump it once, and wrapped lines are added inside DrawWrappedText.
        /// </summary>
        private static int LineCount;
        /// <summary>
        /// Item the panel describes. DrawItemPanel draws no item rows unless it and its info are
        /// non-null and ShowItemInfo is set. The set-bonus row reads this item's property even when
        /// an upgraded preview copy is being described.
        /// </summary>
        public Item SelectedItem;
        /// <summary>
        /// Two craft slots compared by DrawItemPanel. Both must be non-null, with non-null info,
        /// before a level-0 equipment piece is previewed at slot 0's level.
        /// </summary>
        public static Item[] CraftIngredients;
        /// <summary>
        /// When set on tab 0, the panel describes SelectedItem.Upgrade(level + 1) instead of the
        /// item itself, unless IsAtLevel() holds.
        /// </summary>
        private static bool ShowNextLevel;
        /// <summary>
        /// Shared blink phase. It picks between two star images for levels 8 and up and, while
        /// false, makes a level 15+ name be redrawn in white. It flips only while an equipment item
        /// is being drawn.
        /// </summary>
        private static bool BlinkOn;
        /// <summary>
        /// Switch for the item rows. UpdateSoftKeys clears it on tab 0 or tab 4 when the focused
        /// slot is empty, so no description is left from a previous selection.
        /// </summary>
        public static bool ShowItemInfo;
        /// <summary>
        /// On tab 0 at high resolution, makes UpdatePanelBounds take position and width from
        /// CellSize instead of the fixed 175-pixel offset.
        /// </summary>
        public static bool IsWidePanel;
        /// <summary>
        /// Character whose items tabs 4 and 5 show. Comparing its playerId with the own character's
        /// decides which commands appear. It must be set before UpdateSoftKeys runs, because the
        /// right-key choice at the end reads it on each call.
        /// </summary>
        public static Char CurrentPlayer;
        /// <summary>
        /// Text per list entry. It is read at index select and formatted with thousands separators
        /// for item index 12 while IsFetchingFirst holds.
        /// </summary>
        public String[] AmountTexts;
        private static int layoutIndex;
        private int index;
        /// <summary>
        /// Right soft key used when CurrentPlayer is not the own character.
        /// </summary>
        private Command ReturnCommand;
        /// <summary>
        /// Running y of the last row drawn. Callers pass it as CenterOffset += 12, and
        /// DrawWrappedText adds 12 more for each continuation line it draws, so the next row lands
        /// below the wrapped text.
        /// </summary>
        private int CenterOffset;
        /// <summary>
        /// Panel geometry. ItemTextWidth is both the panel width and the wrap width. On low
        /// resolution DrawItemPanel may widen it, then clamps it to the screen and keeps PanelX and
        /// PanelY at 2 or more.
        /// </summary>
        private static int PanelX;
        private static int PanelY;
        private static int ItemTextWidth;
        private static int PanelHeight;
        /// <summary>
        /// Tab 0 commands. CancelCommand2 is used when the GetItemByTab(3) slot is empty;
        /// ConfirmCommand3 and ActionCommand are used when it holds an item.
        /// </summary>
        private Command CancelCommand2;
        private Command ActionCommand;
        private Command ConfirmCommand3;

        /// <summary>
        /// Draws text wrapped to the panel width, with the first line at y. Only continuation lines
        /// count toward LineCount and move CenterOffset, so the caller accounts for the first line
        /// itself. Example: a three-line string at y 50 with every line visible draws at 50, 62 and
        /// 74, adds 2 to LineCount and adds 24 to CenterOffset.
        /// </summary>
        private void DrawWrappedText(mGraphics g, mFont font, String text, int x, int y, int anchor) {
            int margin;
            // The level 15 name redraw in DrawItemPanel repeats this test to predict wrapping.
            // Both must stay the same for its 12-pixel correction to match.
            if (CCanvas.HasPointerEvents && CCanvas.ScreenWidth >= 320) {
                margin = 20;
            } else {
                margin = 10;
            }
            // startY keeps the first line's y for the visibility test while y advances.
            var startY = y;
            // The wrap width comes from the static ItemTextWidth at call time, so a row drawn
            // after a width change wraps to the new width.
            String[] lines = font.WrapToArray(text, ItemTextWidth - margin);
            int i = 0;
            for (; i < lines.Length; ++i) {
                if (i == 0) {
                    // The first line skips the scroll-window test; only the clip applied by the
                    // caller limits it.
                    font.drawString(g, lines[i], x, y, anchor);
                } else {
                    // Continuation lines are drawn only inside the scrolled window, with 12 px of
                    // slack above it and 44 px held back below it. For example, with Scroller.RowHeight
                    // 12, startY 40 and ScrollOffset 0, line 2 is tested at 64. y still moves 12
                    // for hidden lines so later lines keep their place. CenterOffset moves only
                    // for lines actually drawn.
                    if (i * Scroller.RowHeight + startY >= Scroller.ScrollOffset - 12 && i * Scroller.RowHeight < Scroller.ScrollOffset + PopupHeight - 44) {
                        var line = lines[i];
                        y += 12;
                        font.drawString(g, line, x, y, anchor);
                        CenterOffset += 12;
                    } else {
                        y += 12;
                    }
                    // Counted whether it is drawn or not, so the scroll window sees the whole
                    // height of the text.
                    LineCount++;
                }
            }
        }
        /// <summary>
        /// Wraps like DrawWrappedText, but to an explicit maxWidth and always with anchor 0. The
        /// startY argument is replaced by y at once, so the value passed in never reaches the
        /// visibility test.
        /// </summary>
        private void DrawWrappedTextAt(mGraphics g, mFont font, String text, int x, int y, int startY, int maxWidth)
        {
            startY = y;
            var lines = font.WrapToArray(text, maxWidth);
            int i = 0;
            for (; i < lines.Length; ++i)
            {
                if (i == 0)
                {
                    font.drawString(g, lines[i], x, y, 0);
                }
                else
                {
                    // Same window test as DrawWrappedText: 12 pixels of slack above the scroll
                    // offset and 44 held back below the popup height.
                    if (i * Scroller.RowHeight + startY >= Scroller.ScrollOffset - 12 && i * Scroller.RowHeight < Scroller.ScrollOffset + PopupHeight - 44)
                    {
                        String line = lines[i];
                        y += 12;
                        font.drawString(g, line, x, y, 0);
                        CenterOffset += 12;
                    }
                    else
                    {
                        y += 12;
                    }
                    // Continuation lines are counted here too, drawn or not, and the caller counts
                    // the first line.
                    LineCount++;
                }
            }
        }

        /// <summary>
        /// Paints the panel for the current frame. The steps run in this order: widen and clamp the
        /// width, centre the position, let UpdatePanelBounds override it, draw the background, and
        /// only then write rows, ending with SkillPanel.SetWindow receiving LineCount. Rows written
        /// after a low-resolution widening wrap to the wider width, while the background keeps the
        /// width it had earlier in this frame.
        /// </summary>
        private void DrawItemPanel(mGraphics g)
        {
            if (CCanvas.IsHighResolution)
            {
                // On high resolution, while the menu is not locked and an overlay, panel or dialog
                // is active, the panel frame is drawn with CString.bu at its middle, 20 pixels
                // above centre. No return follows, so item rows may still be drawn afterwards.
                if (!IsMenuLocked())
                {
                    if (HasBlockingOverlay() || HasActivePanel() || HasBlockingDialog())
                    {
                        UpdatePanelBounds();
                        GameScr.DrawPanelBackground(g);
                        ApplyCameraClip(g);
                        this.DrawWrappedText(g, mFont.Tahoma7White, CString.bu, GameScr.PanelX + GameScr.ItemTextWidth / 2, GameScr.PanelY + GameScr.PanelHeight / 2 - 20, 2);
                    }
                }
            }
            if (GameScr.ShowItemInfo && SelectedItem != null && SelectedItem.info != null)
            {
                Item item = SelectedItem;
                // Example: a +5 item with ShowNextLevel set on tab 0 is described as +6.
                if (GameScr.ShowNextLevel && !SelectedItem.IsAtLevel() && TabIndex == 0)
                {
                    item = SelectedItem.Upgrade(SelectedItem.level + 1);
                }
                // When both craft slots hold the same id and slot 1 needs at least slot 0's level,
                // a level-0 equipment piece is previewed at slot 0's upgrade level.
                if (GameScr.IsFilterOpen && TabIndex == 0 && GameScr.FocusDepth == 1 && item.Eqiup && item.level == 0 && GameScr.CraftIngredients[0] != null && GameScr.CraftIngredients[1] != null && GameScr.CraftIngredients[0].info.Kind == GameScr.CraftIngredients[1].info.Kind && GameScr.CraftIngredients[1].info.lvRequire >= GameScr.CraftIngredients[0].info.lvRequire)
                {
                    item = SelectedItem.Upgrade(GameScr.CraftIngredients[0].level);
                }
                ApplyCameraClip(g);
                int width;
                // On low resolution only, the width is estimated at 5 pixels per character of each
                // option description, so a 40-character description asks for 200 pixels. The check
                // uses ExpireMillis != 0, like the option rows further down.
                if (item.ExpireMillis != 0 && item.Options != null && item.Options.size() > 0)
                {
                    int i = 0;
                    while (i < item.Options.size())
                    {
                        width = item.Options.elementAt(i).Describe().Length * 5;
                        if (width > ItemTextWidth && !CCanvas.IsHighResolution)
                        {
                            ItemTextWidth = width;
                        }
                        ++i;
                    }
                }
                // The bold name plus 10 pixels of margin may widen the panel too, again only on
                // low resolution.
                width = mFont.Tahoma7BWhite.getWidth(item.info.name) + 10;
                if (width > ItemTextWidth && !CCanvas.IsHighResolution)
                {
                    ItemTextWidth = width;
                }
                // Clamping comes after all widening and keeps 2 pixels free on each side. With
                // CCanvas.ScreenWidth 176 the width is at most 172.
                if (ItemTextWidth > CCanvas.ScreenWidth - 4)
                {
                    ItemTextWidth = CCanvas.ScreenWidth - 4;
                }
                // On high resolution UpdatePanelBounds sets the height again afterwards, to 138,
                // 75 or 161, so this clamp holds only where it leaves the height alone.
                if (PanelHeight > CCanvas.ScreenHeight - 4)
                {
                    PanelHeight = CCanvas.ScreenHeight - 4;
                }
                // Centred on ScreenWidth and ScreenHeight: ScreenWidth 176 and width 172 give
                // PanelX 2. UpdatePanelBounds may then replace these values on high resolution.
                PanelX = ScreenWidth / 2 - ItemTextWidth / 2;
                PanelY = ScreenHeight / 2 - PanelHeight / 2;
                UpdatePanelBounds();
                // The lower bounds of 2 are applied after UpdatePanelBounds, so they hold for the
                // high-resolution layouts as well.
                if (PanelX < 2)
                {
                    PanelX = 2;
                }
                if (PanelY < 2)
                {
                    PanelY = 2;
                }
                GameScr.DrawPanelBackground(g);
                // Step mode on tab 0 replaces the item rows with two text rows. When Char.af is
                // null in this mode, nothing but the background is drawn and SetWindow is not
                // called this frame.
                if (GameScr.IsStepActive && TabIndex == 0)
                {
                    if (Char.af != null)
                    {
                        // Starting 9 above the panel puts the first row at PanelY + 3 after the +=
                        // 12, the same start as the normal layout.
                        CenterOffset = PanelY - 9;
                        LineCount = 2;
                        GameScr.SkillPanel.ApplyClip(g, PanelX, PanelY + 2, ItemTextWidth, PanelHeight - 2);
                        // This width is set after the background and SkillPanel.SetWindow have already
                        // used ItemTextWidth for this frame, so it takes effect on the next frame.
                        ItemTextWidth = mFont.Tahoma7White.getWidth(CString.hS[Char.af.e][1]) + 10;
                        var i = 0;
                        while (i < 2)
                        {
                            // The rows land at PanelY + 3 and PanelY + 15.
                            mFont.Tahoma7White.drawString(g, CString.hS[Char.af.e][i], PanelX + 8, CenterOffset += 12, 0);
                            ++i;
                        }
                        // The cursor marker sits at PanelY + 5 + CursorRow * 12, following the
                        // 12-pixel rows, so row 2 puts it at PanelY + 29. It is shown only without
                        // touch, or on touch screens narrower than 320.
                        if (CursorRow >= 0)
                        {
                            if (!CCanvas.HasPointerEvents || CCanvas.HasPointerEvents && CCanvas.ScreenWidth < 320)
                            {
                                BigImage.Draw(g, 942, PanelX + 1, PanelY + 5 + CursorRow * 12, 0, AnchorFlags.b);
                            }
                        }
                        // The return keeps the item rows below from being drawn in step mode.
                        GameScr.SkillPanel.SetWindow(LineCount, 12, GameScr.PanelX, GameScr.PanelY + 2, GameScr.ItemTextWidth, GameScr.PanelHeight - 4, true, 1);
                        return;
                    }
                }
                else
                {
                    // The clip starts 2 pixels below the panel top, the same area later handed to
                    // SetWindow.
                    GameScr.SkillPanel.ApplyClip(g, GameScr.PanelX, GameScr.PanelY + 2, GameScr.ItemTextWidth, GameScr.PanelHeight - 2);
                    // Starts at 3 because the name, lock-state and level rows below add nothing to
                    // LineCount themselves, while the other rows add one each.
                    LineCount = 3;
                    CenterOffset = PanelY + 3;
                    // Name colour by level: 0 white, 1 to 3 blue, 4 to 7 green, 8 to 11 yellow, 12
                    // to 14 purple, 15 and up red. Example: +9 is yellow. Special-group items stay
                    // white.
                    mFont nameFont = mFont.Tahoma7BWhite;
                    if (!item.IsSpecialGroup())
                    {
                        if (item.level > 0 && item.level < 4)
                        {
                            nameFont = mFont.Tahoma7BBlue;
                        }
                        else if (item.level >= 4 && item.level < 8)
                        {
                            nameFont = mFont.Tahoma7BGreen;
                        }
                        else if (item.level >= 8 && item.level < 12)
                        {
                            nameFont = mFont.Tahoma7BYellow;
                        }
                        else if (item.level >= 12 && item.level < 15)
                        {
                            nameFont = mFont.Tahoma7BPurple;
                        }
                        else if (item.level >= 15)
                        {
                            nameFont = mFont.Tahoma7BRed;
                        }
                    }
                    // The picture is drawn before any text, so the text lies over it. Its y is
                    // CenterOffset + PanelHeight - 10, which at this point is PanelY + PanelHeight
                    // - 7.
                    if (item.img != null)
                    {
                        g.drawRegion(item.img, 0, 0, mGraphics.getWidth(item.img), mGraphics.getHeight(item.img), 0, GameScr.PanelX + GameScr.ItemTextWidth / 2, CenterOffset + GameScr.PanelHeight - 10, 33);
                    }
                    if (item.IsSpecialGroup())
                    {
                        this.DrawWrappedText(g, nameFont, item.info.name, GameScr.PanelX + 8, CenterOffset, 0);
                    }
                    else
                    {
                        // Levels above 0 are appended to the name, so level 7 adds " +7".
                        this.DrawWrappedText(g, nameFont, item.info.name + (item.level > 0 ? " +" + item.level : ""), GameScr.PanelX + 8, CenterOffset, 0);
                    }
                    // For level 15 and up, while BlinkOn is false the name is drawn a second time
                    // in white over the red one. BlinkOn changes only further down, so this uses
                    // the phase left from an earlier frame.
                    if (item.level >= 15 && !GameScr.BlinkOn && !item.IsSpecialGroup())
                    {
                        // The first draw moved CenterOffset by 12 for each visible continuation
                        // line. Stepping back 12 once puts the second line of a two-line name back
                        // in the same place.
                        if (nameFont.WrapToArray(item.info.name + (item.level > 0 ? " +" + item.level : ""), GameScr.ItemTextWidth - (CCanvas.HasPointerEvents && CCanvas.ScreenWidth >= 320 ? 20 : 10)).Length > 1)
                        {
                            CenterOffset -= 12;
                        }
                        if (item.IsSpecialGroup())
                        {
                            this.DrawWrappedText(g, mFont.Tahoma7BWhite, item.info.name, GameScr.PanelX + 8, CenterOffset, 0);
                        }
                        else
                        {
                            this.DrawWrappedText(g, mFont.Tahoma7BWhite, item.info.name + (item.level > 0 ? " +" + item.level : ""), GameScr.PanelX + 8, CenterOffset, 0);
                        }
                    }
                    int starCount;
                    int star;
                    // Equipment gets a star row. starCount is level / 2 + 1, so level 7 gives 4.
                    // Stars sit 10 pixels apart from PanelX + 12. An extra image after them marks
                    // odd levels from 4 up, while in the 1 to 3 tier only level 3 gets it.
                    if (item.Eqiup)
                    {
                        CenterOffset += 12;
                        ++GameScr.LineCount;
                        // Both branches flip the flag, so it changes on each frame where nRun is a
                        // multiple of 5, whatever its previous value.
                        if (GameScr.BlinkOn && CCanvas.nRun % 5 == 0)
                        {
                            GameScr.BlinkOn = !GameScr.BlinkOn;
                        }
                        else if (!GameScr.BlinkOn && CCanvas.nRun % 5 == 0)
                        {
                            GameScr.BlinkOn = !GameScr.BlinkOn;
                        }
                        starCount = (int)(item.level / 2 + 1);
                        if (item.level == 0)
                        {
                            star = 0;
                            while (star < starCount)
                            {
                                // Example: level 0 draws one image at PanelX + 12.
                                BigImage.Draw(g, 633, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                ++star;
                            }
                        }
                        else if (item.level > 0 && item.level < 4)
                        {
                            star = 0;
                            while (star < starCount)
                            {
                                BigImage.Draw(g, 625, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                ++star;
                            }
                            if (item.level == 3)
                            {
                                // Example: level 3 draws two stars at PanelX + 12 and + 22 and the
                                // extra image at + 32.
                                BigImage.Draw(g, 635, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                            }
                        }
                        else if (item.level >= 4 && item.level < 8)
                        {
                            star = 0;
                            while (star < starCount)
                            {
                                BigImage.Draw(g, 626, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                ++star;
                            }
                            if (item.level % 2 != 0)
                            {
                                BigImage.Draw(g, 636, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                            }
                        }
                        else if (item.level >= 8 && item.level < 12)
                        {
                            // From level 8 up, each tier alternates between two images as BlinkOn
                            // flips.
                            star = 0;
                            while (star < starCount)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 627, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 628, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                ++star;
                            }
                            if (item.level % 2 != 0)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 637, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 638, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                            }
                        }
                        else if (item.level >= 12 && item.level < 15)
                        {
                            star = 0;
                            while (star < starCount)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 629, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 630, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                ++star;
                            }
                            if (item.level % 2 != 0)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 639, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 640, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                            }
                        }
                        else
                        {
                            star = 0;
                            while (star < starCount)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 631, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 632, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                ++star;
                            }
                            if (item.level % 2 != 0)
                            {
                                if (GameScr.BlinkOn)
                                {
                                    BigImage.Draw(g, 641, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                                else
                                {
                                    BigImage.Draw(g, 642, GameScr.PanelX + 12 + starCount * 10, CenterOffset + 5, 0, AnchorFlags.g);
                                }
                            }
                        }
                    }
                    else if (item.IsSpecialGroup() && Char.myChar().mountItems[4] != null)
                    {
                        CenterOffset += 12;
                        starCount = Char.myChar().mountItems[4].property + 1;
                        for (star = 0; star < starCount; ++star)
                        {
                            BigImage.Draw(g, 633, GameScr.PanelX + 12 + star * 10, CenterOffset + 5, 0, AnchorFlags.g);
                        }
                    }
                    // Lock-state row, with the text chosen by IsLocked.
                    mFont.Tahoma7White.drawString(g, item.IsLocked ? CString.cX : CString.dd, GameScr.PanelX + 8, CenterOffset += 12, 0);
                    // Requirement text. Kind 12 uses bR. lvRequire 10 or more with Kind below 10
                    // uses bP at level 0 and shows nothing once the item is upgraded. Every other
                    // case uses bQ. Example: Kind 3, lvRequire 20 and level 2 give no row.
                    if (item.Eqiup || item.IsSpecialGroup())
                    {
                        String requirement;
                        if (item.info.Kind == 12)
                        {
                            requirement = CString.bR;
                        }
                        else if (item.info.lvRequire >= 10 && item.info.Kind < 10)
                        {
                            if (item.level == 0)
                            {
                                requirement = CString.bP;
                            }
                            else
                            {
                                requirement = null;
                            }
                        }
                        else
                        {
                            requirement = CString.bQ;
                        }
                        if (requirement != null)
                        {
                            this.DrawWrappedText(g, mFont.Tahoma7White, requirement, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            ++GameScr.LineCount;
                        }
                    }
                    // Only gtinh 0 or 1 shows a gender row, since it indexes CString.fw directly.
                    // It is red when it differs from the player's sex.
                    if (item.info.gtinh == 0 || item.info.gtinh == 1)
                    {
                        if (item.info.gtinh == Char.myChar().sex)
                        {
                            mFont.Tahoma7White.drawString(g, CString.fw[(int)item.info.gtinh], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            ++GameScr.LineCount;
                        }
                        else
                        {
                            mFont.Tahoma7Red.drawString(g, CString.fw[(int)item.info.gtinh], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            ++GameScr.LineCount;
                        }
                    }
                    // The level row is skipped when the own level is -1. It is red when the own
                    // level is below lvRequire, for example 29 against 30.
                    if (Char.myChar().level != -1)
                    {
                        if (Char.myChar().level >= item.info.lvRequire)
                        {
                            this.DrawWrappedText(g, mFont.Tahoma7White, CString.dq + " " + item.info.lvRequire, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                        else
                        {
                            this.DrawWrappedText(g, mFont.Tahoma7Red, CString.dq + " " + item.info.lvRequire, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                    }
                    // Class from the item index: six groups, each a run of nine indexes plus five
                    // single ids. Example: 50 gives 2, 401 gives 5, and 100 gives 0, which draws
                    // no class row.
                    int itemIndex = item.info.index;
                    int requiredClazz = 0;
                    if (itemIndex >= 40 && itemIndex <= 48 || itemIndex == 311 || itemIndex == 375 || itemIndex == 397 || itemIndex == 552 || itemIndex == 558)
                    {
                        requiredClazz = 1;
                    }
                    else if (itemIndex >= 49 && itemIndex <= 57 || itemIndex == 312 || itemIndex == 376 || itemIndex == 398 || itemIndex == 553 || itemIndex == 559)
                    {
                        requiredClazz = 2;
                    }
                    else if (itemIndex >= 58 && itemIndex <= 66 || itemIndex == 313 || itemIndex == 377 || itemIndex == 399 || itemIndex == 554 || itemIndex == 560)
                    {
                        requiredClazz = 3;
                    }
                    else if (itemIndex >= 67 && itemIndex <= 75 || itemIndex == 314 || itemIndex == 378 || itemIndex == 400 || itemIndex == 555 || itemIndex == 561)
                    {
                        requiredClazz = 4;
                    }
                    else if (itemIndex >= 76 && itemIndex <= 84 || itemIndex == 315 || itemIndex == 379 || itemIndex == 401 || itemIndex == 556 || itemIndex == 562)
                    {
                        requiredClazz = 5;
                    }
                    else if (itemIndex >= 85 && itemIndex <= 93 || itemIndex == 316 || itemIndex == 380 || itemIndex == 402 || itemIndex == 557 || itemIndex == 563)
                    {
                        requiredClazz = 6;
                    }
                    if (requiredClazz > 0)
                    {
                        // White when the own clazzId equals the required class, red otherwise.
                        if (Char.myChar().mInfo.clazzId == requiredClazz)
                        {
                            mFont.Tahoma7White.drawString(g, CString.dr + " " + GameScr.clazzInfos[requiredClazz].clazz, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                        else
                        {
                            mFont.Tahoma7Red.drawString(g, CString.dr + " " + GameScr.clazzInfos[requiredClazz].clazz, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                        GameScr.LineCount++;
                    }
                    // Indexes 420, 421 and 422 accept the class pairs 1 and 2, 3 and 4, and 5 and
                    // 6, and show eG[1], eG[2] and eG[3]. The row is red when the own class is
                    // outside the pair.
                    if (!item.IsSpecialGroup())
                    {
                        if (item.info.index == 420)
                        {
                            if (Char.myChar().mInfo.clazzId != 1 && Char.myChar().mInfo.clazzId != 2)
                            {
                                mFont.Tahoma7Red.drawString(g, CString.eG[1], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else
                            {
                                mFont.Tahoma7White.drawString(g, CString.eG[1], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            GameScr.LineCount++;
                        }
                        else if (item.info.index == 421)
                        {
                            if (Char.myChar().mInfo.clazzId != 3 && Char.myChar().mInfo.clazzId != 4)
                            {
                                mFont.Tahoma7Red.drawString(g, CString.eG[2], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else
                            {
                                mFont.Tahoma7White.drawString(g, CString.eG[2], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            GameScr.LineCount++;
                        }
                        else if (item.info.index == 422)
                        {
                            if (Char.myChar().mInfo.clazzId != 5 && Char.myChar().mInfo.clazzId != 6)
                            {
                                mFont.Tahoma7Red.drawString(g, CString.eG[3], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else
                            {
                                mFont.Tahoma7White.drawString(g, CString.eG[3], GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            GameScr.LineCount++;
                        }
                    }
                    if (item.ExpireMillis > 0)
                    {
                        // The expiry row uses GetExpiryDate() unless any of IsBuffKind()..IsFragmentKind() holds or KindCode is 39,
                        // in which case it uses GetRemainingText(). Both paths may widen the panel on low
                        // resolution.
                        if (!item.IsBuffKind() && !item.IsCraftKind() && !item.IsCardKind() && !item.IsBadgeKind() && !item.IsMaskKind() && !item.IsFragmentKind() && item.KindCode != 39)
                        {
                            // On low resolution the text plus 10 pixels may widen the panel before
                            // drawing, so this row wraps to the new width.
                            if ((width = mFont.Tahoma7.getWidth(CString.de + ": " + item.GetExpiryDate()) + 10) > ItemTextWidth && !CCanvas.IsHighResolution)
                            {
                                ItemTextWidth = width;
                            }
                            this.DrawWrappedText(g, mFont.Tahoma7Yellow, CString.de + ": " + item.GetExpiryDate(), PanelX + 8, CenterOffset += 12, 0);
                        }
                        else
                        {
                            if ((width = mFont.Tahoma7.getWidth(CString.de + ": " + item.GetRemainingText()) + 10) > ItemTextWidth && !CCanvas.IsHighResolution)
                            {
                                ItemTextWidth = width;
                            }
                            this.DrawWrappedText(g, mFont.Tahoma7Yellow, CString.de + ": " + item.GetRemainingText(), PanelX + 8, CenterOffset += 12, 0);
                        }
                        GameScr.LineCount++;
                    }
                    // detail is compared with an empty string, so it must be non-null. An empty
                    // detail skips the row.
                    if (!item.info.detail.Equals(""))
                    {
                        this.DrawWrappedText(g, mFont.Tahoma7White, item.info.detail, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        GameScr.LineCount++;
                    }
                    // Only the first positive buy price is shown, in the order BuyCoin, BuyYen,
                    // muaLuong, and only when one of IsBuffKind()..IsFragmentKind() holds. When IsConsumableType() is true or KindCode
                    // is 37, the sell price SellYen is shown instead.
                    if (!item.IsConsumableType() && item.KindCode != 37)
                    {
                        if (item.IsBuffKind() || item.IsCraftKind() || item.IsCardKind() || item.IsBadgeKind() || item.IsMaskKind() || item.IsFragmentKind())
                        {
                            if (item.BuyCoin > 0)
                            {
                                // IsFragmentKind() items phrase the BuyCoin price with dh instead of dg, and only
                                // this variant may widen the panel.
                                if (item.IsFragmentKind())
                                {
                                    if ((width = mFont.Tahoma7.getWidth(CString.getString(CString.dh, NinjaUtil.FormatThousands(Convert.ToString(item.BuyCoin)))) + 10) > ItemTextWidth && !CCanvas.IsHighResolution)
                                    {
                                        ItemTextWidth = width;
                                    }
                                    mFont.Tahoma7Yellow.drawString(g, CString.getString(CString.dh, NinjaUtil.FormatThousands(Convert.ToString(item.BuyCoin))), PanelX + 8, CenterOffset += 12, 0);
                                }
                                else
                                {
                                    mFont.Tahoma7Yellow.drawString(g, CString.getString(CString.dg, NinjaUtil.FormatThousands(Convert.ToString(item.BuyCoin))), PanelX + 8, CenterOffset += 12, 0);
                                }
                                GameScr.LineCount++;
                            }
                            else if (item.BuyYen > 0)
                            {
                                mFont.Tahoma7Yellow.drawString(g, CString.getString(CString.di, NinjaUtil.FormatThousands(Convert.ToString(item.BuyYen))), PanelX + 8, CenterOffset += 12, 0);
                                GameScr.LineCount++;
                            }
                            else if (item.muaLuong > 0)
                            {
                                mFont.Tahoma7Yellow.drawString(g, CString.getString(CString.dj, NinjaUtil.FormatThousands(Convert.ToString(item.muaLuong))), PanelX + 8, CenterOffset += 12, 0);
                                GameScr.LineCount++;
                            }
                        }
                    }
                    else
                    {
                        // SellYen is shown in this branch even when it is 0.
                        mFont.Tahoma7Yellow.drawString(g, CString.getString(CString.df, NinjaUtil.FormatThousands(Convert.ToString(item.SellYen))), PanelX + 8, CenterOffset += 12, 0);
                        GameScr.LineCount++;
                    }
                    // Kind 33 shows level + 1 after CString.by, so level 0 reads 1.
                    if (item.info.Kind == 33)
                    {
                        mFont.Tahoma7Yellow.drawString(g, CString.by + ": " + (item.level + 1), PanelX + 8, CenterOffset += 12, 0);
                        GameScr.LineCount++;
                    }
                    // A non-zero property shows CString.eG[property], the same array the
                    // class-pair rows above use.
                    if (item.Eqiup && item.property != 0)
                    {
                        mFont.Tahoma7Blue1.drawString(g, CString.eG[item.property], GameScr.PanelX + 8, CenterOffset += 12, 0);
                        ++GameScr.LineCount;
                    }
                    // This check uses ExpireMillis != 0, while the expiry row above uses ExpireMillis > 0, so a
                    // negative ExpireMillis still lists options.
                    if (item.ExpireMillis != 0L && item.Options != null && item.Options.size() > 0)
                    {
                        // These two flags make each header row appear only once: before the first
                        // option with Amount 2, and before the first with Amount 3 to 7.
                        bool setShown = false;
                        bool upgradeShown = false;
                        int optionIndex = 0;
                        while (optionIndex < item.Options.size())
                        {
                            HitLabel option = item.Options.elementAt(optionIndex);
                            if (!setShown && option.Value.Amount == 2)
                            {
                                setShown = true;
                                // Built from CString.fI names picked by Kind, each followed by
                                // CString.fK[SelectedItem.property]. Kinds not listed get only the
                                // prefix.
                                String setText = CString.fJ[0] + ": ";
                                if (item.info.Kind == 1)
                                {
                                    setText = setText + CString.fI[(int)item.info.Kind] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 0)
                                {
                                    setText = setText + CString.fI[6] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[5] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 6)
                                {
                                    setText = setText + CString.fI[0] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[5] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 5)
                                {
                                    setText = setText + CString.fI[0] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[6] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 2)
                                {
                                    setText = setText + CString.fI[8] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[7] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 8)
                                {
                                    setText = setText + CString.fI[2] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[7] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 7)
                                {
                                    setText = setText + CString.fI[2] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[8] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 4)
                                {
                                    setText = setText + CString.fI[3] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[9] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 3)
                                {
                                    setText = setText + CString.fI[4] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[9] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                else if (item.info.Kind == 9)
                                {
                                    setText = setText + CString.fI[4] + "(" + CString.fK[SelectedItem.property] + "), " + CString.fI[3] + "(" + CString.fK[SelectedItem.property] + ")";
                                }
                                // The margin here is 15 pixels instead of 10.
                                if ((width = mFont.Tahoma7White.getWidth(setText) + 15) > ItemTextWidth && !CCanvas.IsHighResolution)
                                {
                                    ItemTextWidth = width;
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7White, setText, PanelX + 8, CenterOffset += 12, 0);
                                ++GameScr.LineCount;
                            }
                            if (!upgradeShown && option.Value.Amount > 2 && option.Value.Amount < 8)
                            {
                                upgradeShown = true;
                                mFont.Tahoma7White.drawString(g, CString.fJ[1], GameScr.PanelX + 8, CenterOffset += 12, 0);
                                ++GameScr.LineCount;
                            }
                            // Colour choice: option index 65 and 66 are checked first, then Amount
                            // 0, 1 and 8. Amount 2 to 7 is green once its level threshold is met
                            // and grey otherwise. Example: Amount 4 is green on a +9 item and grey
                            // on a +7 item.
                            if (option.Value.index == 65)
                            {
                                String text;
                                if (item.info.index == 485)
                                {
                                    // For item index 485 the text has CString.cW replaced by
                                    // CString.iq.
                                    text = NinjaUtil.ReplaceAll(option.Describe(), CString.cW, CString.iq);
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Blue, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else if (option.Value.index == 66)
                            {
                                String text;
                                if (item.info.index == 485)
                                {
                                    text = NinjaUtil.ReplaceAll(option.Describe(), CString.ia, CString.ir);
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Blue1, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else if (option.Value.Amount == 0)
                            {
                                String text;
                                if (item.IsUsableKind())
                                {
                                    text = option.BuildRangeText();
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Blue1, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else if (option.Value.Amount == 1)
                            {
                                String text;
                                if (item.IsUsableKind())
                                {
                                    text = option.BuildRangeText();
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Green, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else if (option.Value.Amount == 8)
                            {
                                if (option.Value.index == 85)
                                {
                                    String text;
                                    if (item.IsUsableKind())
                                    {
                                        text = option.BuildRangeText();
                                    }
                                    else
                                    {
                                        // Hits replaces each "#" in the label, so Hits 30 turns
                                        // "#" into "30".
                                        text = NinjaUtil.ReplaceAll(option.Value.Label, "#", Convert.ToString(option.Hits));
                                    }
                                    this.DrawWrappedText(g, mFont.Tahoma7Yellow, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                                }
                                else
                                {
                                    item.IsUsableKind();
                                    // Amount 8 options other than index 85 use BuildRangeText
                                    // whatever IsUsableKind returns.
                                    this.DrawWrappedText(g, mFont.Tahoma7BBlue, option.BuildRangeText(), GameScr.PanelX + 8, CenterOffset += 12, 0);
                                }
                            }
                            else if (option.Value.Amount == 2 && item.KindCode == 5 && option.Hits == 1 || option.Value.Amount == 3 && item.level >= 4 || option.Value.Amount == 4 && item.level >= 8 || option.Value.Amount == 5 && item.level >= 12 || option.Value.Amount == 6 && item.level >= 14 || option.Value.Amount == 7 && item.level >= 16)
                            {
                                String text;
                                if (item.IsUsableKind())
                                {
                                    text = option.BuildRangeText();
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Green, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            else
                            {
                                String text;
                                if (item.IsUsableKind())
                                {
                                    text = option.BuildRangeText();
                                }
                                else
                                {
                                    text = option.Describe();
                                }
                                this.DrawWrappedText(g, mFont.Tahoma7Grey, text, GameScr.PanelX + 8, CenterOffset += 12, 0);
                            }
                            // One row per option. Continuation lines were already added inside
                            // DrawWrappedText.
                            ++GameScr.LineCount;
                            ++optionIndex;
                        }
                    }
                    // This block adds one to LineCount whether it draws zero, one or two rows.
                    // Index 12 reads AmountTexts[select], so select must be a valid index there.
                    if (GameScr.IsFetchingFirst)
                    {
                        if (item.info.index == 12)
                        {
                            mFont.Tahoma7Red.drawString(g, NinjaUtil.FormatThousands(this.AmountTexts[select]) + " " + CString.ew, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                        if (item.info.Kind >= 0 && item.info.Kind <= 9)
                        {
                            mFont.Tahoma7Yellow.drawString(g, CString.hN, GameScr.PanelX + 8, CenterOffset += 12, 0);
                        }
                        GameScr.LineCount++;
                    }
                    // Same cursor marker and touch-screen rule as in step mode.
                    if (GameScr.CursorRow >= 0)
                    {
                        if (!CCanvas.HasPointerEvents || CCanvas.HasPointerEvents && CCanvas.ScreenWidth < 320)
                        {
                            BigImage.Draw(g, 942, GameScr.PanelX + 1, GameScr.PanelY + 5 + GameScr.CursorRow * 12, 0, AnchorFlags.b);
                        }
                    }
                    // SetWindow gets a row height of 12 and an area 2 pixels in from the top, 4
                    // pixels shorter than the panel.
                    GameScr.SkillPanel.SetWindow(GameScr.LineCount, 12, GameScr.PanelX, GameScr.PanelY + 2, GameScr.ItemTextWidth, GameScr.PanelHeight - 4, true, 1);
                }
            }
        }
        /// <summary>
        /// Draws three layers: a black fill 2 pixels beyond the panel, a fixed-colour outline 1
        /// pixel beyond it, then the panel fill. Example: PanelX 100 and width 200 give black from
        /// 98 to 302, an outline from 99 to 301 and the fill from 100 to 299.
        /// </summary>
        private static void DrawPanelBackground(mGraphics g) {
            ApplyCameraClip(g);
            g.setColor(0);
            g.fillRect(GameScr.PanelX - 2, GameScr.PanelY - 2, GameScr.ItemTextWidth + 5, GameScr.PanelHeight + 5);
            g.setColor(13606712);
            g.drawRect(GameScr.PanelX - 1, GameScr.PanelY - 1, GameScr.ItemTextWidth + 2, GameScr.PanelHeight + 2);
            g.setColor(UiPainter.PanelColor);
            g.fillRect(GameScr.PanelX, GameScr.PanelY, GameScr.ItemTextWidth, GameScr.PanelHeight);
        }
        /// <summary>
        /// Replaces the panel geometry only on high resolution and outside step mode on tab 0;
        /// otherwise it leaves the centred values alone. Its results stay in the static fields for
        /// later frames.
        /// </summary>
        private static void UpdatePanelBounds()
        {
            if (CCanvas.IsHighResolution) {
                if (!GameScr.IsStepActive || GameScr.TabIndex != 0) {
                    // The default panel sits right of the list. With PopupWidth 400 it is 221 wide
                    // and ends at PopupX + 396.
                    GameScr.PanelX = GameScr.PopupX + 175;
                    GameScr.ItemTextWidth = GameScr.PopupWidth - 179;
                    // The top sits 33 below the popup top, with a fixed height of 138.
                    GameScr.PanelY = GameScr.PopupY + 33;
                    GameScr.PanelHeight = 138;
                    // Example: CellSize 24 gives PanelX = PopupX + 78 and a width of PopupWidth -
                    // 155, leaving about three cells plus a small margin on each side.
                    if (GameScr.IsWidePanel && GameScr.TabIndex == 0) {
                        GameScr.PanelX = GameScr.PopupX + 6 + 3 * GameScr.CellSize;
                        GameScr.ItemTextWidth = GameScr.PopupWidth - (11 + 6 * GameScr.CellSize);
                    }
                    // The character panel (IsCharPanelOpen) overrides position and size on tab 4
                    // and only the height on tab 5. Each returns so nothing later can undo it.
                    if (GameScr.IsCharPanelOpen) {
                        if (GameScr.TabIndex == 4) {
                            GameScr.PanelX = GameScr.PopupX + 33;
                            GameScr.PanelY = GameScr.PopupY + 87;
                            GameScr.ItemTextWidth = GameScr.PopupWidth - 67;
                            GameScr.PanelHeight = 75;
                            return;
                        }
                        if (GameScr.TabIndex == 5) {
                            GameScr.PanelHeight = 161;
                            return;
                        }
                    }
                }
            }
        }
        public void UpdateSoftKeys() {
            // center is cleared on each call, so only the branches below that set it keep a centre
            // command.
            center = null;
            // With FocusDepth 0, tabs 1, 3 and 4 clear left and return before right is set, so
            // right keeps its previous command. Tabs 0 and 2 in that state leave left as it was.
            if (FocusDepth == 0) {
                if(TabIndex == 1 || TabIndex == 3 || TabIndex == 4) {
                    left = null;
                    return;
                }
            }
            switch (TabIndex) {
                case 0: {
                    // Tab 0 with focus: an item in the GetItemByTab(3) slot gives ConfirmCommand3,
                    // plus ActionCommand in the centre without touch or on narrow touch screens.
                    // An empty slot hides the panel and offers CancelCommand2.
                    if (FocusDepth == 1) {
                        if (GetItemByTab(3) != null) {
                            left = ConfirmCommand3;
                            if ((CCanvas.HasPointerEvents && CCanvas.ScreenWidth < 320) || !CCanvas.HasPointerEvents) {
                                center = ActionCommand;
                            }
                        }
                        else {
                            GameScr.ShowItemInfo = false;
                            left = CancelCommand2;
                        }
                    }
                    break;
                }
                case 1: {
                    if (FocusDepth == 1) {
                        left = null;
                        // select must index mInfo.skills. The command 14001 appears only while the
                        // skill level is below lvMax, and the centre command only for useType 1 to
                        // 4.
                        if (select >= 0) {
                            SkillInfo skillInfo;
                            Skill skill = Char.myChar().a(skillInfo = Char.myChar().mInfo.skills[select]);
                            if (skill != null) {
                                if (skill.level < skillInfo.lvMax) {
                                    left = new Command(CString.bb, 14001);
                                }
                                if (skill.info.useType == 1 || skill.info.useType == 4 || skill.info.useType == 2 || skill.info.useType == 3) {
                                    center = new Command(CString.bv, 11081);
                                }
                                else {
                                    center = null;
                                }
                            }
                        }
                        break;
                    }
                    break;
                }
                case 2: {
                    // Both commands carry 11084, and the centre one has an empty label.
                    if ((FocusDepth) > 0) {
                        left = new Command(CString.bb, 11084);
                        center = new Command("", 11084);
                    }
                    break;
                }
                case 3: {
                    // Reached only with FocusDepth other than 0, because tab 3 returns earlier in
                    // that case.
                    left = null;
                    center = new Command(CString.ce, 110854);
                    break;
                }
                case 4: {
                    // For the own character a left command 11082 appears. On high resolution the
                    // item goes straight to SelectItem(5, item) instead of getting a centre
                    // command; elsewhere the centre gets 11083. An empty slot hides the panel.
                    if (FocusDepth == 1) {
                        left = null;
                        Item item;
                        if ((item = GetItemByTab(5)) != null) {
                            if (CurrentPlayer.playerId == Char.myChar().playerId) {
                                left = new Command(CString.bs, 11082);
                                if (CCanvas.IsHighResolution) {
                                    this.SelectItem(5, item);
                                }
                                else {
                                    center = new Command(CString.T, 11083);
                                }
                            }
                            else if (CCanvas.IsHighResolution) {
                                this.SelectItem(5, item);
                            }
                            else {
                                center = new Command(CString.T, 11083);
                            }
                        }
                        else {
                            GameScr.ShowItemInfo = false;
                        }
                        break;
                    }
                    break;
                }
                case 5: {
                    left = null;
                    // Tab 5 needs a focused, non-empty mountItems slot. The left command is only for the
                    // own character, and the centre label is empty on high resolution.
                    if (FocusDepth == 1 && select >= 0 && CurrentPlayer.mountItems[select] != null) {
                        if (Char.myChar().playerId == CurrentPlayer.playerId) {
                            left = new Command(CString.ag, 1516);
                        }
                        center = new Command(((CCanvas.IsHighResolution) ? "" : CString.T), 1515);
                        break;
                    }
                    break;
                }
            }
            // The own character gets a new command 11086 on each call, and anyone else gets
            // ReturnCommand. CurrentPlayer must be non-null here.
            if (CurrentPlayer.playerId == Char.myChar().playerId) {
                right = new Command(CString.bI, 11086);
                return;
            }
            right = this.ReturnCommand;
        }
    }
}
