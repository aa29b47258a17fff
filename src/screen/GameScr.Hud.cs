/*
 * Draws the game screen's overlays: a scrollable popup of toggle rows, two list popups, buff
 * timers, a left-hand column about the player and the current target, and the touch buttons. Each
 * Draw method tests its own guard flag or screen state and draws nothing when that test fails. The
 * list popups write the shared ContentX, ContentY and ScrollItemCount fields each time they draw,
 * and they read CursorRow and Scroller from the class. ApplyCameraClip is called between sections
 * to reset translation and clipping. CCanvas.IsHighResolution decides where buff timers and the
 * map lines appear: when it is false, DrawBuffIcons draws them down the right edge; when it is
 * true, DrawPlayerInfo draws them in the left column.
 */
using Auth;
using Library;
using Maps;
using Game3;
using model;
using player;
using System;
using Char = player.Char;

namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Draws while IsNetworkBusy holds. It shows 22 rows, hT[0] to hT[21], each pairing a label
        /// with a Char toggle flag. Some rows also carry a value box. The rows scroll inside
        /// Scroller's window, and a cursor marker and a hint line are added.
        /// </summary>
        private void DrawStatusPanel(mGraphics g)
        {
            if (IsNetworkBusy)
            {
                // Resets translation and clip first, so the frame lands at PopupX/PopupY in screen
                // coordinates whatever a previous section left translated.
                ApplyCameraClip(g);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                // When FocusDepth is 1 the content box is filled and outlined in one colour;
                // otherwise it gets only an outline, in another colour.
                if (FocusDepth == 1)
                {
                    g.setColor(UiPainter.DarkPanelColor);
                    // The content box is inset 7 px at each side, starts 32 px below the popup top
                    // and is PopupHeight - 55 tall; with PopupWidth 200 it is 186 px wide.
                    g.fillRect(PopupX + 7, PopupY + 32, PopupWidth - 14, PopupHeight - 55);
                    g.setColor(16777215);
                }
                else
                {
                    g.setColor(10249521);
                }
                g.drawRect(PopupX + 7, PopupY + 32, PopupWidth - 14, PopupHeight - 55);
                DrawButtonLabel(g, CString.gl[7], false);
                // ContentX/ContentY are class fields. They must be set here, before the rows and
                // the cursor marker read them.
                ContentX = PopupX + 17;
                ContentY = PopupY + 45;
                // 21 is the index of the last row. SetWindow therefore gets ScrollItemCount + 1 =
                // 22 items, one for each DrawStatRow call below; adding or removing a row means
                // changing both numbers.
                ScrollItemCount = 21;
                // The scroll window starts 39 px below the popup top and is PopupHeight - 63 tall,
                // so it sits inside the content box drawn above.
                Scroller.SetWindow(ScrollItemCount + 1, 30, PopupX, PopupY + 39, PopupWidth, PopupHeight - 63, true, 1);
                // From here the rows are drawn under the scroller's clip, so rows outside the
                // visible window are cut off.
                Scroller.ApplyClip(g);
                // Rows 0 to ScrollItemCount start at ContentY and step 30 px. The scroller above
                // and the cursor marker below use the same 30 px step, so all three must change
                // together.
                int rowY = ContentY;
                // The value box shows the number with a percent sign, e.g. hpMin 30 gives "30%".
                DrawStatRow(g, CString.hT[0], Char.tuDungHP, Char.hpMin + "%", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[1], Char.tuDungMP, Char.mpMin + "%", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[2], Char.tuAn, Convert.ToString(Char.tuAnCap), ContentX, rowY);
                rowY += 30;
                // An empty value string tells DrawStatRow to draw no value box, only the check box
                // and label.
                DrawStatRow(g, CString.hT[3], Char.dungChieuHoTro, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[4], Char.dungPhanThan, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[5], Char.nhatYen, "", ContentX, rowY);
                rowY += 30;
                // Level rows prefix the number with "LV: ", e.g. nhatHMLv 3 gives "LV: 3".
                DrawStatRow(g, CString.hT[6], Char.nhatHPMP, "LV: " + Char.nhatHMLv, ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[7], Char.nhatDa, "LV: " + Char.nhatDaLv, ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[8], Char.luyenDa, "LV: " + Char.luyenDaLv, ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[9], Char.nhatTB, "LV: " + Char.nhatTBLv, ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[10], Char.nhatVPNV, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[11], Char.koNhat, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[12], Char.hoisinh, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[13], Char.tsMapTrong, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[14], Char.autoMuaThucAn, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[15], Char.tuSatHetMP, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[16], Char.autoReconnect, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[17], Char.nextBossNull, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[18], Char.tinhAnh, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[19], Char.thuLinh, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[20], Char.tiemNang, "", ContentX, rowY);
                rowY += 30;
                DrawStatRow(g, CString.hT[21], Char.kiNang, "", ContentX, rowY);
                // The marker is drawn only for keyboard navigation (no pointer events), at depth 1
                // and with a valid row. Its y is ContentY + 2 + CursorRow * 30, so CursorRow 3
                // puts it at ContentY + 92. It is still under the scroller's clip.
                if (FocusDepth == 1 && CursorRow >= 0 && !CCanvas.HasPointerEvents)
                {
                    BigImage.Draw(g, 942, ContentX - 8, ContentY + 2 + CursorRow * 30, 0, AnchorFlags.b);
                }
                // Drops the scroller's clip so the hint line near the popup's bottom edge is not
                // cut off.
                ApplyCameraClip(g);
                // Pointer devices get hint hV and key devices hU. It is drawn at the popup's
                // horizontal middle with anchor 2, 17 px above the bottom.
                mFont.Tahoma7Green.drawString(g, CCanvas.HasPointerEvents ? CString.hV : CString.hU, PopupX + PopupWidth / 2, PopupY + PopupHeight - 17, 2);
            }
        }

        /// <summary>
        /// Draws one toggle row at (x, y): a 12x12 box, crossed by two diagonals when flag is set,
        /// then the label at x + 18. When val is not "", a 30x20 value box is drawn at x + 115. val
        /// must not be null, because val.Equals is called on it; callers pass "" for "no value".
        /// </summary>
        private static void DrawStatRow(mGraphics g, string s, bool flag, string val, int x, int y)
        {
            g.setColor(16777215);
            g.fillRect(x, y, 12, 12);
            if (flag)
            {
                g.setColor(9650442);
                // The two lines run corner to corner inside the box, (x+2, y+2)-(x+9, y+9) and
                // (x+2, y+9)-(x+9, y+2), leaving a 2 px margin.
                g.drawLine(x + 2, y + 2, x + 9, y + 9);
                g.drawLine(x + 2, y + 9, x + 9, y + 2);
            }
            // Set flags draw in white and unset flags in grey. The value text reuses the same font
            // as the label.
            mFont font = flag ? mFont.Tahoma7White : mFont.Tahoma7Grey;
            mFont valueFont = font;
            font.drawString(g, s, x + 18, y, 0);
            if (!val.Equals(""))
            {
                // The box starts 3 px above the row's y so the 20 px box surrounds the 7 pt text.
                // Its border colour also follows flag.
                g.setColor(UiPainter.HighlightColor);
                g.fillRect(x + 115, y - 3, 30, 20);
                g.setColor(flag ? 16777215 : 0);
                g.drawRect(x + 115, y - 3, 30, 20);
                // The value text is drawn at x + 133 with anchor 2, inside the box, which spans x
                // + 115 to x + 145.
                valueFont.drawString(g, val, x + 133, y + 2, 2);
            }
        }

        /// <summary>
        /// Draws while IsDuelListOpen holds. Each TextRecord in Entries becomes one row reading
        /// "Name vs Text", with the row at CursorRow highlighted and a page counter at the end.
        /// </summary>
        private void DrawTeamList(mGraphics g)
        {
            if (IsDuelListOpen)
            {
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, CString.bh, false);
                ContentX = PopupX + 5;
                ContentY = PopupY + 40;
                // An empty list shows only message gi and returns early. Scroller, ScrollItemCount
                // and the page counter are then left untouched for that frame.
                if (Entries.size() == 0)
                {
                    mFont.Tahoma7White.drawString(g, CString.gi, PopupX + PopupWidth / 2, PopupY + 40, 2);
                    return;
                }
                g.setColor(-16770791);
                // The background is sized for five visible rows: with CellSize 30 it is 158 px
                // tall. The scroll window (CellSize * 5 + 4) and the clip (CellSize * 5 + 6) fit
                // inside it.
                g.fillRect(ContentX - 2, ContentY - 2, PopupWidth - 6, CellSize * 5 + 8);
                // Translation and clip are reset after the background and before the scroller sets
                // its own clip.
                ApplyCameraClip(g);
                Scroller.SetWindow(Entries.size(), CellSize, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 4, true, 1);
                Scroller.ApplyClip(g, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 6);
                // ScrollItemCount is the full entry count, not just the visible five.
                ScrollItemCount = Entries.size();
                for (int i = 0; i < Entries.size(); i++)
                {
                    TextRecord record = null;
                    // If elementAt throws, or the element is not a TextRecord (the cast throws),
                    // record stays null and the row is skipped. Its slot stays empty, because
                    // positions use i and not a separate counter.
                    try
                    {
                        record = (TextRecord)Entries.elementAt(i);
                    }
                    catch (Exception)
                    {
                    }
                    if (record != null)
                    {
                        // Each row rectangle is inset 2 px on every side of its CellSize cell and
                        // is PopupWidth - 15 wide. The selected row is filled with the highlight
                        // colour; the others use the panel colour with their own border.
                        if (CursorRow == i)
                        {
                            g.setColor(UiPainter.HighlightColor);
                            g.fillRect(ContentX + 2, ContentY + CursorRow * CellSize + 2, PopupWidth - 15, CellSize - 4);
                            g.setColor(16777215);
                            g.drawRect(ContentX + 2, ContentY + CursorRow * CellSize + 2, PopupWidth - 15, CellSize - 4);
                        }
                        else
                        {
                            g.setColor(UiPainter.PanelColor);
                            g.fillRect(ContentX + 2, ContentY + i * CellSize + 2, PopupWidth - 15, CellSize - 4);
                            g.setColor(13932896);
                            g.drawRect(ContentX + 2, ContentY + i * CellSize + 2, PopupWidth - 15, CellSize - 4);
                        }

                        // Three columns around m = ContentX + (PopupWidth - 10) / 2: Name at m -
                        // PopupWidth/4, " vs " at m, Text at m + PopupWidth/4. With PopupWidth 200
                        // and ContentX = PopupX + 5, these fall at PopupX + 50, PopupX + 100 and
                        // PopupX + 150.
                        mFont.Tahoma7Yellow.drawString(g, record.Name, ContentX + (PopupWidth - 10) / 2 - PopupWidth / 4, ContentY + i * CellSize + CellSize / 2 - 6, 2);
                        mFont.Tahoma7BRed.drawString(g, " vs ", ContentX + (PopupWidth - 10) / 2, ContentY + i * CellSize + CellSize / 2 - 6, 2);
                        mFont.Tahoma7Yellow.drawString(g, record.Text, ContentX + (PopupWidth - 10) / 2 + PopupWidth / 4, ContentY + i * CellSize + CellSize / 2 - 6, 2);
                    }
                }
                // The page counter is drawn only for a non-empty list, because the empty case
                // returned above.
                DrawPageCounter(g);
            }
        }

        /// <summary>
        /// Draws while HasTarget holds. It lists charVector with the same frame, background, scroll
        /// window and row boxes as DrawTeamList, but each row shows an icon and "name - bz: level"
        /// in a colour that depends on the character.
        /// </summary>
        private void DrawCharacterList(mGraphics g)
        {
            if (HasTarget)
            {
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, CString.bh, false);
                ContentX = PopupX + 5;
                ContentY = PopupY + 40;
                // An empty vector shows message fb and returns before Scroller and ScrollItemCount
                // are updated.
                if (charVector.size() == 0)
                {
                    mFont.Tahoma7White.drawString(g, CString.fb, PopupX + PopupWidth / 2, PopupY + 40, 2);
                    return;
                }
                g.setColor(-16770791);
                g.fillRect(ContentX - 2, ContentY - 2, PopupWidth - 6, CellSize * 5 + 8);
                ApplyCameraClip(g);
                Scroller.SetWindow(charVector.size(), CellSize, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 4, true, 1);
                Scroller.ApplyClip(g, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 6);
                ScrollItemCount = charVector.size();
                for (int i = 0; i < charVector.size(); i++)
                {
                    Char character = null;
                    // Three cases come out of this block. When v2() returns true, the row is
                    // skipped by continue. When elementAt throws or returns null (calling v2 then
                    // throws), character stays null and the row is skipped. When v2() itself
                    // throws, character is already assigned, so the row is still drawn.
                    try
                    {
                        if ((character = charVector.elementAt(i)).v2())
                        {
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (character != null)
                    {
                        if (CursorRow == i)
                        {
                            g.setColor(UiPainter.HighlightColor);
                            g.fillRect(ContentX + 2, ContentY + CursorRow * CellSize + 2, PopupWidth - 15, CellSize - 4);
                            g.setColor(16777215);
                            g.drawRect(ContentX + 2, ContentY + CursorRow * CellSize + 2, PopupWidth - 15, CellSize - 4);
                        }
                        else
                        {
                            g.setColor(UiPainter.PanelColor);
                            g.fillRect(ContentX + 2, ContentY + i * CellSize + 2, PopupWidth - 15, CellSize - 4);
                            g.setColor(13932896);
                            g.drawRect(ContentX + 2, ContentY + i * CellSize + 2, PopupWidth - 15, CellSize - 4);
                        }
                        // The icon sits 12 px into the row at the row's vertical middle, and the
                        // text starts at ContentX + 22, to its right.
                        BigImage.Draw(g, 647, ContentX + 12, ContentY + i * CellSize + CellSize / 2, 0, 3);
                        // A positive ActiveCharIndex that equals playerId marks the row yellow, so
                        // index 0 never highlights. Otherwise state 14 is grey and every other
                        // state is green.
                        if (ActiveCharIndex > 0 && ActiveCharIndex == character.playerId)
                        {
                            mFont.Tahoma7Yellow.drawString(g, character.name + " - " + CString.bz + ": " + character.level, ContentX + 22, ContentY + i * CellSize + CellSize / 2 - 6, 0);
                        }
                        else if (character.state == 14)
                        {
                            mFont.Tahoma7Grey.drawString(g, character.name + " - " + CString.bz + ": " + character.level, ContentX + 22, ContentY + i * CellSize + CellSize / 2 - 6, 0);
                        }
                        else
                        {
                            mFont.Tahoma7Green.drawString(g, character.name + " - " + CString.bz + ": " + character.level, ContentX + 22, ContentY + i * CellSize + CellSize / 2 - 6, 0);
                        }
                    }
                }
                // Like the team list, the counter appears only when the vector is not empty.
                DrawPageCounter(g);
            }
        }

        /// <summary>
        /// Draws the right-edge column. When CCanvas.IsHighResolution is false, it shows buff icons
        /// with countdowns, four optional counters, a timer and map-specific lines. At any
        /// resolution it then lists BagItems members. Any exception ends the method silently for
        /// that frame.
        /// </summary>
        private void DrawBuffIcons(mGraphics g)
        {
            try
            {
                // Whole seconds since the Unix epoch, read from the local clock (DateTime.Now, not
                // UtcNow). status.Amount and TimeLeftStart are subtracted from this, so they
                // must be on the same clock and unit.
                int now = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
                // y is the running top of the column; every later section draws at y and then
                // moves it down.
                int y = 5;
                // The default top is 5. With pointer events and spriteHeight, the top moves
                // below the message bar.
                if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen)
                {
                    y = 45 + screen.MessageBar.BarHeight;
                }
                // On small screens with more than four active skills the column is pushed 25 px
                // lower.
                if (CCanvas.IsSmallScreen && Char.myChar().myActSkills.size() > 4)
                {
                    y += 25;
                }
                ApplyCameraClip(g);
                // On high-resolution screens this block is skipped, because DrawPlayerInfo draws
                // the same buffs and map lines on the left.
                if (!CCanvas.IsHighResolution)
                {
                    int remaining;
                    int slot = 0;
                    for (; slot < Char.myChar().statusEffects.size(); slot++)
                    {
                        StatusEffect status = Char.myChar().statusEffects.elementAt(slot);
                        // Icons run leftward from ScreenWidth - 13 in 26 px steps: slot * 13 << 1
                        // parses as (slot * 13) << 1 because * binds tighter than <<. So slot 2
                        // sits at ScreenWidth - 65.
                        BigImage.Draw(g, status.Template.IconId, CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 14, 0, 33);
                        int elapsed = now - status.Amount;
                        int left = status.Seconds - (now - status.Amount);
                        // elapsed, left and remaining all equal Seconds - (now - Amount). For
                        // Seconds 60 and Amount 15 s ago, FormatDuration gets 45. Once the value
                        // goes negative, only the icon is drawn.
                        remaining = status.Seconds - elapsed;
                        if (left >= 0)
                        {
                            mFont.Tahoma7White.drawString(g, NinjaUtil.FormatDuration(remaining), CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 15, 2, mFont.Tahoma7Grey);
                        }
                    }
                    // The four counters take the slots after the buffs in a fixed order: nTX, nTV,
                    // nTTX, nTTV. Each positive one draws its own image with the count and bumps
                    // slot, so the next one shifts 26 px further left.
                    if (nTX > 0)
                    {
                        BigImage.Draw(g, 2479, CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 14, 0, 33);
                        mFont.Tahoma7White.drawString(g, Convert.ToString(nTX), CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 15, 2, mFont.Tahoma7Grey);
                        slot++;
                    }
                    if (nTV > 0)
                    {
                        BigImage.Draw(g, 2480, CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 14, 0, 33);
                        mFont.Tahoma7White.drawString(g, Convert.ToString(nTV), CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 15, 2, mFont.Tahoma7Grey);
                        slot++;
                    }
                    if (nTTX > 0)
                    {
                        BigImage.Draw(g, 2481, CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 14, 0, 33);
                        mFont.Tahoma7White.drawString(g, Convert.ToString(nTTX), CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 15, 2, mFont.Tahoma7Grey);
                        slot++;
                    }
                    if (nTTV > 0)
                    {
                        BigImage.Draw(g, 2492, CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 14, 0, 33);
                        mFont.Tahoma7White.drawString(g, Convert.ToString(nTTV), CCanvas.ScreenWidth - 13 - (slot * 13 << 1), y + 15, 2, mFont.Tahoma7Grey);
                        slot++;
                    }
                    // remaining is reused here for the TimeLeftSeconds/TimeLeftStart countdown, which is drawn only while
                    // it is above zero.
                    remaining = TimeLeftSeconds - (now - TimeLeftStart);
                    // The 27 px drop depends only on statusEffects, so when only counters are
                    // showing the text below starts on their row.
                    if (Char.myChar().statusEffects.size() > 0)
                    {
                        y += 27;
                    }
                    // The timer line is right-anchored at ScreenWidth - 2 and appears only while
                    // time remains. Each drawn line then advances y by 12.
                    if (remaining > 0)
                    {
                        mFont.Tahoma7White.drawString(g, CString.bi + ": " + NinjaUtil.FormatDuration(remaining), CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                        y += 12;
                    }
                    // Which map line is shown depends on TileMap.SignedDirection and
                    // TileMap.mapID. SignedDirection 1 shows two lines (bj and bk).
                    // SignedDirection 2, or mapID 114, 115 or 116, shows the single bl: bv line.
                    // SignedDirection 3 on any other map shows bl: s2 and a dM entry. Every other
                    // SignedDirection value shows nothing.
                    if (TileMap.SignedDirection == 1)
                    {
                        mFont.Tahoma7White.drawString(g, CString.bj + ": " + Char.myChar().bl2, CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                        y += 12;
                        mFont.Tahoma7White.drawString(g, CString.bk + ": " + Char.myChar().bm2, CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                        y += 12;
                    }
                    else if (TileMap.SignedDirection != 2 && TileMap.mapID != 114 && TileMap.mapID != 115 && TileMap.mapID != 116)
                    {
                        if (TileMap.SignedDirection == 3)
                        {
                            mFont.Tahoma7White.drawString(g, CString.bl + ": " + player.Char.s2, CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                            y += 12;
                            // Char.c2() must return an index inside dM. An out-of-range index
                            // throws into the outer catch, and the member list below is then not
                            // drawn for that frame.
                            mFont.Tahoma7White.drawString(g, CString.dM[player.Char.c2()], CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                            y += 12;
                        }
                    }
                    else
                    {
                        mFont.Tahoma7White.drawString(g, CString.bl + ": " + player.Char.bv, CCanvas.ScreenWidth - 2, y, 1, mFont.Tahoma7Grey);
                        y += 12;
                    }
                }
                // The member list is drawn only with at least one member, a screen wider than 128
                // px and no blocking dialog. It continues from the current y.
                if (BagItems.size() > 0 && CCanvas.ScreenWidth > 128 && !HasBlockingDialog())
                {
                    // Pre-subtracting 18 makes the first member with a Character land exactly on
                    // the current y. For example, y 5 becomes -13 and then 5 again after the +=
                    // 18.
                    y -= 18;
                    int i = 0;
                    for (; i < BagItems.size(); i++)
                    {
                        PartyMember member;
                        if ((member = BagItems.elementAt(i)).Character != null)
                        {
                            string label = member.Name + "(" + member.Character.level + ")";
                            int x = CCanvas.ScreenWidth - 14;
                            // Members with a Character take an 18 px row: a "Name(level)" label
                            // anchored at ScreenWidth - 14, a drawing at ScreenWidth - 41 and the
                            // member image at ScreenWidth - 7.
                            y += 18;
                            mFont.Tahoma7White.drawString(g, label, x, y, 1, mFont.Tahoma7Grey);
                            member.Character.a(g, CCanvas.ScreenWidth - 41, y + 12);
                            BigImage.Draw(g, member.ImageId, CCanvas.ScreenWidth - 7, y + 9, 0, 3);
                        }
                        else
                        {
                            // Members without a Character take a shorter 16 px step, with the name
                            // in green drawn 5 px lower and the image 11 px lower.
                            y += 16;
                            mFont.Tahoma7Green.drawString(g, member.Name, CCanvas.ScreenWidth - 14, y + 5, 1, mFont.Tahoma7Grey);
                            BigImage.Draw(g, member.ImageId, CCanvas.ScreenWidth - 7, y + 11, 0, 3);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shifts by the negation of g's current TranslateX/TranslateY, then sets a clip of full
        /// screen width running from y = -200 to ScreenHeight. Drawing can therefore reach up to
        /// 200 px above the screen top but not past its sides.
        /// </summary>
        public static void ApplyCameraClip(mGraphics g)
        {
            g.translate(-g.TranslateX, -g.TranslateY);
            g.setClip(0, -200, CCanvas.ScreenWidth, 200 + CCanvas.ScreenHeight);
        }

        /// <summary>
        /// Draws the left-hand text column when no menu, notice or panel is open. In order it shows
        /// high-resolution buffs and a timer, G/H gains at low levels, the auto mode, position,
        /// label and layout notices, a quest or fight line, the target line, and high-resolution
        /// map lines. Each line first adds 12 to y and is then drawn at the new y. Exceptions are
        /// swallowed.
        /// </summary>
        private void DrawPlayerInfo(mGraphics g)
        {
            try
            {
                if (!CCanvas.MenuScreen.IsActive && !screen.Notice.visible && !HasActivePanel())
                {
                    // Starting at -7 puts the first 12 px line at y = 5, matching the right
                    // column's default top.
                    int y = -7;
                    int x = 3;
                    // Equal to: SkillBarVisible and (no pointer events, or spriteHeight
                    // unset). In that case the text moves 30 px right.
                    if ((!CCanvas.HasPointerEvents || (CCanvas.HasPointerEvents && !CCanvas.IsLargeScreen)) && SkillBarVisible)
                    {
                        x += 30;
                    }
                    // With pointer events the column starts below the message bar, with 35 px more
                    // on small screens.
                    if (CCanvas.HasPointerEvents)
                    {
                        y = 38 + screen.MessageBar.BarHeight;
                        if (CCanvas.IsSmallScreen)
                        {
                            y += 35;
                        }
                    }
                    // Only translation is reset here; the clip set by an earlier section is kept.
                    g.translate(-g.TranslateX, -g.TranslateY);
                    int num;
                    string text, line;
                    // High-resolution layout: buffs and counters run rightward from x + 13 in 26
                    // px steps, mirroring DrawBuffIcons, which skips them in this mode. Slot 2,
                    // for example, sits at x + 65.
                    if (CCanvas.IsHighResolution)
                    {
                        int now = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
                        int slot = 0;
                        for (; slot < Char.myChar().statusEffects.size(); slot++)
                        {
                            StatusEffect status = Char.myChar().statusEffects.elementAt(slot);
                            BigImage.Draw(g, status.Template.IconId, x + 13 + (slot * 13 << 1), y + 27, 0, 33);
                            int elapsed = now - status.Amount;
                            int left = status.Seconds - (now - status.Amount);
                            num = status.Seconds - elapsed;
                            if (left >= 0)
                            {
                                mFont.Tahoma7White.drawString(g, NinjaUtil.FormatDuration(num), x + 13 + (slot * 13 << 1), y + 28, 2, mFont.Tahoma7Grey);
                            }
                        }
                        if (nTX > 0)
                        {
                            BigImage.Draw(g, 2479, x + 13 + (slot * 13 << 1), y + 27, 0, 33);
                            mFont.Tahoma7White.drawString(g, Convert.ToString(nTX), x + 13 + (slot * 13 << 1), y + 28, 2, mFont.Tahoma7Grey);
                            slot++;
                        }
                        if (nTV > 0)
                        {
                            BigImage.Draw(g, 2480, x + 13 + (slot * 13 << 1), y + 27, 0, 33);
                            mFont.Tahoma7White.drawString(g, Convert.ToString(nTV), x + 13 + (slot * 13 << 1), y + 28, 2, mFont.Tahoma7Grey);
                            slot++;
                        }
                        if (nTTX > 0)
                        {
                            BigImage.Draw(g, 2481, x + 13 + (slot * 13 << 1), y + 27, 0, 33);
                            mFont.Tahoma7White.drawString(g, Convert.ToString(nTTX), x + 13 + (slot * 13 << 1), y + 28, 2, mFont.Tahoma7Grey);
                            slot++;
                        }
                        if (nTTV > 0)
                        {
                            BigImage.Draw(g, 2492, x + 13 + (slot * 13 << 1), y + 27, 0, 33);
                            mFont.Tahoma7White.drawString(g, Convert.ToString(nTTV), x + 13 + (slot * 13 << 1), y + 28, 2, mFont.Tahoma7Grey);
                            slot++;
                        }
                        num = TimeLeftSeconds - (now - TimeLeftStart);
                        if (Char.myChar().statusEffects.size() > 0)
                        {
                            y += 27;
                        }
                        // The left timer line uses the column's "advance then draw" order, unlike
                        // the right column, which draws and then advances.
                        if (num > 0)
                        {
                            text = CString.bi + ": " + NinjaUtil.FormatDuration(num);
                            y += 12;
                            mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // The G and H lines are shown only while the player's level is 20 or lower,
                    // and only when each value is positive.
                    if (Char.myChar().level <= 20)
                    {
                        if (Char.myChar().G > 0)
                        {
                            line = "+" + Char.myChar().G + " " + CString.bd;
                            y += 12;
                            mFont.Tahoma7Yellow.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                        if (Char.myChar().H > 0)
                        {
                            line = "+" + Char.myChar().H + " " + CString.be;
                            y += 12;
                            mFont.Tahoma7Yellow.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // The auto line alternates font with CCanvas.nRun % 10: remainders 8 and 9
                    // draw red, 0 to 7 yellow.
                    if (AutoMNG.currAuto != null)
                    {
                        y += 12;
                        (CCanvas.nRun % 10 > 7 ? mFont.Tahoma7Red : mFont.Tahoma7Yellow).drawString(g, AutoMNG.currAuto.ToString(), x, y, 0, mFont.Tahoma7Grey);
                    }
                    // Shows currVT over the size of positionXList, e.g. "Vị trí: 2/5".
                    if (AutoMNG.attackOnPositionChange)
                    {
                        y += 12;
                        mFont.Tahoma7Yellow.drawString(g, "Vị trí: " + AutoMNG.currVT + "/" + AutoMNG.positionXList.size(), x, y, 0, mFont.Tahoma7Grey);
                    }
                    // fX2[0]/fY2[0] store this line's x and the same y that drawString is about to
                    // use (y + 12). This line turns red for nRun % 10 from 5 to 9, so it is red
                    // half of the time, more often than the auto line.
                    if (MenuController.GetInstance().Labels.size() > 0)
                    {
                        fX2[0] = x;
                        fY2[0] = y + 12;
                        line = "+" + MenuController.GetInstance().Labels.size() + " " + CString.aY;
                        if (CCanvas.nRun % 10 > 4)
                        {
                            y += 12;
                            mFont.Tahoma7Red.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else
                        {
                            y += 12;
                            mFont.Tahoma7Yellow.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // aZ[0] is used when both layout flags are set, aZ[1] for wide only and aZ[2]
                    // for narrow only. fX2[1]/fY2[1] record the position the same way as for index
                    // 0.
                    if (MenuController.IsWideLayout || MenuController.IsNarrowLayout)
                    {
                        line = "";
                        fX2[1] = x;
                        fY2[1] = y + 12;
                        if (MenuController.IsWideLayout && MenuController.IsNarrowLayout)
                        {
                            line = CString.aZ[0];
                        }
                        else if (MenuController.IsWideLayout)
                        {
                            line = CString.aZ[1];
                        }
                        else if (MenuController.IsNarrowLayout)
                        {
                            line = CString.aZ[2];
                        }
                        if (CCanvas.nRun % 10 > 7)
                        {
                            y += 12;
                            mFont.Tahoma7Red.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else
                        {
                            y += 12;
                            mFont.Tahoma7Yellow.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // Outside SignedDirection 3 the column shows quest progress. With mainNV set
                    // it shows the current step text; otherwise it shows the next map's name.
                    if (TileMap.SignedDirection != 3)
                    {
                        if (Char.myChar().A())
                        {
                            if (Char.myChar().mainNV != null)
                            {
                                line = Char.myChar().mainNV.nvSteps[Char.myChar().mainNV.nvStep];
                                num = 0;
                                // Walks back from nvStep until it finds a non-null step, so the
                                // text of the last filled step is shown. At least one non-null
                                // entry must exist at or before nvStep; otherwise the index goes
                                // below zero and the outer catch ends the column.
                                while (line == null)
                                {
                                    num++;
                                    line = Char.myChar().mainNV.nvSteps[Char.myChar().mainNV.nvStep - num];
                                }
                                // A require of -1 means no counter is appended. Otherwise numHas 3
                                // with require 10 gives "step text 3/10".
                                if (Char.myChar().mainNV.require[Char.myChar().mainNV.nvStep] != -1)
                                {
                                    line = line + " " + Char.myChar().mainNV.numHas + "/" + Char.myChar().mainNV.require[Char.myChar().mainNV.nvStep];
                                }
                                // The step line draws yellow for nRun % 10 from 5 to 9 while
                                // ShakeFrames is positive, and white otherwise.
                                if (CCanvas.ShakeFrames > 0 && CCanvas.nRun % 10 > 4)
                                {
                                    y += 12;
                                    mFont.Tahoma7Yellow.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                                }
                                else
                                {
                                    y += 12;
                                    mFont.Tahoma7White.drawString(g, line, x, y, 0, mFont.Tahoma7Grey);
                                }
                            }
                            else
                            {
                                sbyte mapIndex;
                                // A negative code from GetNextStepCode hides the line. Otherwise
                                // the code indexes TileMap.mapNames.
                                if ((mapIndex = GetNextStepCode()) >= 0)
                                {
                                    text = CString.du + " " + TileMap.mapNames[mapIndex];
                                    y += 12;
                                    mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                                }
                            }
                        }
                    }
                    else if (Char.myChar().actChar != null)
                    {
                        // With SignedDirection 3, actChar is checked before actBossTD, so a boss
                        // line is shown only when actChar is null. fightMode 4 gives dv, 5 gives
                        // dw, and any other mode shows nothing.
                        if (Char.myChar().actChar.fightMode == 4)
                        {
                            y += 12;
                            mFont.Tahoma7White.drawString(g, CString.dv, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else if (Char.myChar().actChar.fightMode == 5)
                        {
                            y += 12;
                            mFont.Tahoma7White.drawString(g, CString.dw, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    else if (Char.myChar().actBossTD != null)
                    {
                        // Boss id 96 maps to dw and 97 to dv, the reverse pairing of fightMode 4/5
                        // above. Every other boss id shows dx.
                        if (Char.myChar().actBossTD.id == 96)
                        {
                            y += 12;
                            mFont.Tahoma7White.drawString(g, CString.dw, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else if (Char.myChar().actBossTD.id == 97)
                        {
                            y += 12;
                            mFont.Tahoma7White.drawString(g, CString.dv, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else
                        {
                            y += 12;
                            mFont.Tahoma7White.drawString(g, CString.dx, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // The target line prefers actBossTD, then actNPC, then actChar. Only one of
                    // them is drawn.
                    if (Char.myChar().actBossTD != null)
                    {
                        string bossText = Char.myChar().actBossTD.Info.name + " lv" + Char.myChar().actBossTD.level;
                        // HP numbers are appended for every boss except ids 0, 142 and 143, which
                        // show only name and level.
                        if (Char.myChar().actBossTD.id != 0 && Char.myChar().actBossTD.id != 142 && Char.myChar().actBossTD.id != 143)
                        {
                            bossText = bossText + ": " + Char.myChar().actBossTD.hp + "/" + Char.myChar().actBossTD.hpmax;
                        }
                        g.setColor(Char.myChar().actBossTD.HPColor);
                        y += 12;
                        // A 5x5 swatch filled with the boss's HPColor is drawn 3 px below the
                        // line's top and outlined; the text starts 12 px to its right.
                        g.fillRect(x, y + 3, 5, 5);
                        g.setColor(0);
                        g.drawRect(x, y + 3, 5, 5);
                        mFont.Tahoma7White.drawString(g, bossText, x + 12, y, 0, mFont.Tahoma7Grey);
                    }
                    else if (Char.myChar().actNPC != null)
                    {
                        y += 12;
                        mFont.Tahoma7Yellow.drawString(g, Char.myChar().actNPC.myInfo.name, x, y, 0, mFont.Tahoma7Grey);
                    }
                    else if (Char.myChar().actChar != null)
                    {
                        // Character targets get the same swatch, coloured from actChar.o2(), and
                        // always show hp/hpmax.
                        g.setColor(Char.myChar().actChar.o2());
                        y += 12;
                        g.fillRect(x, y + 3, 5, 5);
                        g.setColor(0);
                        g.drawRect(x, y + 3, 5, 5);
                        mFont.Tahoma7White.drawString(g, Char.myChar().actChar.name + " lv" + Char.myChar().actChar.level + ": " + Char.myChar().actChar.hp + "/" + Char.myChar().actChar.hpmax, x + 12, y, 0, mFont.Tahoma7Grey);
                    }
                    // Same SignedDirection/mapID rules as the right column's map lines, used here
                    // because DrawBuffIcons skips them at high resolution.
                    if (CCanvas.IsHighResolution)
                    {
                        if (TileMap.SignedDirection == 1)
                        {
                            text = CString.bj + ": " + Char.myChar().bl2;
                            y += 12;
                            mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                            text = CString.bk + ": " + Char.myChar().bm2;
                            y += 12;
                            mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                        }
                        else if (TileMap.SignedDirection != 2 && TileMap.mapID != 114 && TileMap.mapID != 115 && TileMap.mapID != 116)
                        {
                            if (TileMap.SignedDirection == 3)
                            {
                                text = CString.bl + ": " + Char.s2;
                                y += 12;
                                mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                                text = CString.dM[Char.c2()];
                                y += 12;
                                mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                            }
                        }
                        else
                        {
                            text = CString.bl + ": " + Char.bv;
                            y += 12;
                            mFont.Tahoma7White.drawString(g, text, x, y, 0, mFont.Tahoma7Grey);
                        }
                    }
                    // Resets translation again so later drawing starts from the origin.
                    g.translate(-g.TranslateX, -g.TranslateY);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the touch controls only with pointer events, no active dialog, no ChatEff
        /// instance, no active menu and no panel. The chat image is always drawn. The movement
        /// controls, the three optional buttons and the right button are added only when
        /// IsInteractionBlocked returns false. A button's pressed image is drawn over it when
        /// CScreen.SoftKeyFocus holds that button's code.
        /// </summary>
        private void DrawHeroHud(mGraphics g)
        {
            if (CCanvas.HasPointerEvents && !(CCanvas.MenuScreen.IsActive && CCanvas.IsSmallScreen) && (CCanvas.ActiveDialog == null && effect.ChatEff.instance == null) && !CCanvas.MenuScreen.IsActive && !HasActivePanel())
            {
                ApplyCameraClip(g);
                g.drawImage(ChatImage, sidePanelX + 17, sidePanelY + 17, 3);
                if (!IsInteractionBlocked())
                {
                    // aE2 off draws the two images at TouchMapper's positions. aE2 on draws three arrow
                    // buttons from one image (ArrowImage) at different transforms, with a highlighted
                    // version when SoftKeyFocus points at that button (4, 6, 3).
                    if (!aE2)
                    {
                        TouchKeyMapper keys = TouchMapper;
                        // Both images are drawn at anchor 3 at TouchMapper's start and target
                        // positions.
                        g.drawImage(AnalogBaseImage, keys.startX, keys.startY, 3);
                        g.drawImage(AnalogStickImage, keys.targetX, keys.targetY, 3);
                    }
                    else
                    {
                        // Each button draws ButtonImage, then the arrow cut from ArrowImage, then
                        // the pressed pair on top when focused. The arrow offsets differ per
                        // button: +15/+16, +17/+16 and +17/+14.
                        g.drawImage(ButtonImage, ey, ez, 0);
                        g.drawRegion(ArrowImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 3, ey + 15, ez + 16, 3);
                        if (CScreen.SoftKeyFocus == 4)
                        {
                            g.drawImage(ButtonPressedImage, ey, ez, 0);
                            // ArrowPressedImage is cut using ArrowImage's width and height, so both images must be the
                            // same size.
                            g.drawRegion(ArrowPressedImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 3, ey + 15, ez + 16, 3);
                        }
                        g.drawImage(ButtonImage, eC, PendingDelay, 0);
                        g.drawRegion(ArrowImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 0, eC + 17, PendingDelay + 16, 3);
                        if (CScreen.SoftKeyFocus == 6)
                        {
                            g.drawImage(ButtonPressedImage, eC, PendingDelay, 0);
                            g.drawRegion(ArrowPressedImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 0, eC + 17, PendingDelay + 16, 3);
                        }
                        g.drawImage(ButtonImage, layoutIndex, eH, 0);
                        g.drawRegion(ArrowImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 7, layoutIndex + 17, eH + 14, 3);
                        if (CScreen.SoftKeyFocus == 3)
                        {
                            g.drawImage(ButtonPressedImage, layoutIndex, eH, 0);
                            g.drawRegion(ArrowPressedImage, 0, 0, mGraphics.getWidth(ArrowImage), mGraphics.getHeight(ArrowImage), 7, layoutIndex + 17, eH + 14, 3);
                        }
                    }
                    // The extra three buttons (focus codes 10, 11 and 13) appear only while
                    // myChar().s is greater than 1. The first two show nHP and nMP in NumberWhite
                    // at offset +22/+20.
                    if (Char.myChar().s > 1)
                    {
                        g.drawImage(ButtonImage, eI, RetryCount, 0);
                        if (CScreen.SoftKeyFocus == 10)
                        {
                            g.drawImage(ButtonPressedImage, eI, RetryCount, 0);
                        }
                        g.drawImage(CursorImage, eI + 16, RetryCount + 15, 3);
                        mFont.NumberWhite.drawString(g, nHP + "", eI + 22, RetryCount + 20, 1);
                        g.drawImage(ButtonImage, eK, eL, 0);
                        if (CScreen.SoftKeyFocus == 11)
                        {
                            g.drawImage(ButtonPressedImage, eK, eL, 0);
                        }
                        g.drawImage(FrameImage, eK + 16, eL + 15, 3);
                        mFont.NumberWhite.drawString(g, nMP + "", eK + 22, eL + 20, 1);
                        g.drawImage(ButtonImage, eM, eN, 0);
                        if (CScreen.SoftKeyFocus == 13)
                        {
                            g.drawImage(ButtonPressedImage, eM, eN, 0);
                        }
                        g.drawImage(HeaderImage, eM + 16, eN + 16, 3);
                    }
                    // The right button is drawn whenever the controls are, with focus code 5
                    // swapping in RightPressedImage on top.
                    g.drawImage(RightImage, eE, eF, 0);
                    if (CScreen.SoftKeyFocus == 5)
                    {
                        g.drawImage(RightPressedImage, eE, eF, 0);
                    }
                }
            }
        }
    }
}
