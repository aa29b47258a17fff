/*
 * Turns one frame of keypad and pointer state from Game3.CCanvas into cursor moves and soft-key
 * commands. The cursor lives in the shared fields TabIndex, FocusDepth, select and CursorRow, and
 * the commands in left and center. At FocusDepth 0 the commands are rebuilt from the panel flags
 * before any key is read, so a tab switch in the same frame nulls them again. Above 0 one
 * navigation mode is picked by the panel flags, and a key a mode leaves uncleared also reaches the
 * generic item grid. Pointer handling runs after the keypad and can overwrite what the keys set,
 * with BuildSoftKeys called after most cursor moves.
 */
using Auth;
using Library;
using Game3;
using model;
using network;
using player;
using System;
using System.Runtime.CompilerServices;
namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// This runs once per frame. Keypad input comes first: soft keys and tab switching at
		/// FocusDepth 0, and navigation inside the content at FocusDepth 1 and 2. Pointer input
		/// follows, then all key and pointer state is cleared.
		/// </summary>
		public void HandleInput()
		{
			// Both key and pointer flags are cleared only inside these two checks. A frame with an
			// ActiveDialog, or one where HasBlockingDialog() returns false, leaves keyHold and the
			// pointer flags exactly as they were.
			if (Game3.CCanvas.ActiveDialog == null)
            {
                if (HasBlockingDialog())
                {
                    // Depth 0 is the tab header. left and center are set to null on every such
                    // frame and then rebuilt by the chain of ifs below. Several of those ifs can
                    // match at once, and each writes left, so the last one that matches sets the
                    // key.
                    if (FocusDepth == 0)
                    {
                        // self is only another reference to this, so writes through self.left and
                        // left change the same field.
                        GameScr self = this;
                        left = null;
                        center = null;
                        // While IsFetchingFirst is true nothing else at depth 0 runs. No soft key
                        // is offered, and keys 8, 4 and 6 cannot enter the content or switch tabs.
                        if (!IsFetchingFirst)
                        {
                            // This three-way chain picks the base left command. With HasBoxData
                            // set and a TabIndex other than 0 or 1, left stays null; the blocks
                            // after the chain can still set it.
                            if (HasBoxData)
                            {
                                if (TabIndex == 0)
                                {
                                    left = new model.Command(model.CString.v, 11115);
                                }
                                else if (TabIndex == 1)
                                {
                                    left = new model.Command(model.CString.v, 11116);
                                }
                            }
                            else if (TabIndex == 1 && IsTradeWindowOpen && OwnTradeStage == 0)
                            {
                                left = ConfirmCommand;
                            }
                            else if (TabIndex == 1 && !cW_Renamed_Field && !cX_Renamed_Field && !IsListOpen && !IsAlertOpen && !IsAddingItems && !IsFilterOpen && !IsBagOpen && !IsMenuOpen && !IsPanelOpen && !IsTradeWindowOpen && !IsFetchingSecond && !IsStallFormOpen)
                            {
                                left = new model.Command(model.CString.aa, 110221);
                            }

                            // This counts the non-null CombineItems by their info.index, 455 or
                            // 456, and counts Kind 26 items separately. stoneIndex keeps the index
                            // of the last Kind 26 item met, not the largest.
                            if (IsAlertOpen && TabIndex == 0)
                            {
                                int firstCount = 0;
                                int secondCount = 0;
                                int stoneCount = 0;
                                short stoneIndex = 0;
                                for (int slot = 0; slot < CombineItems.Length; slot++)
                                {
                                    model.Item item;
                                    if ((item = CombineItems[slot]) != null)
                                    {
                                        if (item.info.index == 455)
                                        {
                                            firstCount++;
                                        }
                                        else if (item.info.index == 456)
                                        {
                                            secondCount++;
                                        }
                                        else if (item.info.Kind == 26)
                                        {
                                            stoneCount++;
                                            stoneIndex = item.info.index;
                                        }
                                    }
                                }
                                // Nine items of either index qualify on their own. Otherwise three
                                // items need exactly one Kind 26 item: for 455 its index must be
                                // 10 or more, for 456 it must be 11 or more. Example: three 456
                                // items plus one stone of index 10 fail, while the same stone with
                                // three 455 items passes. Two stones give stoneCount 2, which
                                // fails both stone clauses.
                                if (firstCount >= 9 || secondCount >= 9 || (stoneIndex >= 10 && firstCount >= 3 && stoneCount == 1) || (stoneIndex >= 11 && secondCount >= 3 && stoneCount == 1))
                                {
                                    left = new model.Command(model.CString.bZ, 1600);
                                }
                            }
                            // The loop stops at the second non-null slot. A single filled slot, or
                            // an empty array, leaves left as the earlier blocks set it.
                            if (IsListOpen && TabIndex == 0)
                            {
                                int filled = 0;
                                for (int slot = 0; slot < CombineItems.Length; slot++)
                                {
                                    if (CombineItems[slot] != null)
                                    {
                                        filled++;
                                        if (filled >= 2)
                                        {
                                            left = new model.Command(model.CString.bZ, 11062);
                                            break;
                                        }
                                    }
                                }
                            }
                            // The loop breaks at the first non-null material, so one filled slot
                            // is enough, wherever it sits in UpgradeMaterials.
                            if (IsAddingItems && TabIndex == 0 && UpgradeItem != null)
                            {
                                int slot = 0;
                                while (slot < UpgradeMaterials.Length)
                                {
                                    if (UpgradeMaterials[slot] != null)
                                    {
                                        // The center key gets an empty label but the same action
                                        // id as left, so either key starts action 110981. It needs
                                        // an UpgradeItem and at least one filled UpgradeMaterials slot.
                                        center = new model.Command("", 110981);
                                        left = new model.Command(model.CString.bZ, 110981);
                                        break;
                                    }
                                    slot++;
                                }
                            }
                            // The && order matters. InputField is tested for null before
                            // InputField.Text is read, and the xu value of myChar() must be at
                            // least 5000 for the 15002 command to appear.
                            if (IsStallFormOpen && TabIndex == 0 && CraftItem != null && InputField != null && !InputField.Text.Equals("") && player.Char.myChar().xu >= 5000L)
                            {
                                left = new model.Command(model.CString.al, 15002);
                            }
                            // The left key appears only when every CraftIngredients slot is
                            // filled. The first null slot nulls left and stops the loop, even if
                            // an earlier block had set it. Example with three slots [a, null, c]:
                            // left becomes null at slot 1 and slot 2 is never checked. An empty
                            // array skips the loop and leaves left unchanged.
                            if (IsFilterOpen && TabIndex == 0 && FocusDepth == 0)
                            {
                                int slot = 0;
                                while (slot < CraftIngredients.Length)
                                {
                                    if (CraftIngredients[slot] == null)
                                    {
                                        self.left = null;
                                        break;
                                    }
                                    if (slot == CraftIngredients.Length - 1)
                                    {
                                        self.left = new model.Command(model.CString.bZ, 140131);
                                    }
                                    slot++;
                                }
                            }
                            // On tab 0 with the bag open, this command replaces whatever earlier
                            // blocks set, but only when aI_Renamed_Field exists and its level is
                            // positive.
                            if (IsBagOpen && TabIndex == 0 && aI_Renamed_Field != null && aI_Renamed_Field.level > 0)
                            {
                                self.left = new model.Command(model.CString.bZ, 11105);
                            }
                            // In the trade window on tab 0, OwnTradeStage picks between self.fx
                            // and self.fy. Any other stage keeps the value left already has.
                            if (IsTradeWindowOpen && TabIndex == 0)
                            {
                                if (self.OwnTradeStage == 0)
                                {
                                    self.left = self.fx;
                                }
                                else if (self.OwnTradeStage == 1 && self.PartnerTradeStage > 0 && self.TradeConfirmTime - (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L <= 0L)
                                {
                                    // TradeConfirmTime is compared in whole seconds since
                                    // 1970-01-01. DateTime ticks are 100 ns, and
                                    // 621355968000000000 is the tick count of that date, so
                                    // subtracting it and dividing by 10,000 (to ms) and then by
                                    // 1,000 gives seconds: 10,000,000 ticks become 1,000 ms, which
                                    // become 1 s. The claim key appears only in state 1, with a
                                    // positive PartnerTradeStage, once the end time is reached (the
                                    // difference is zero or less).
                                    self.left = self.fy;
                                }
                            }
                            // The checks for keys 8, 4 and 6 are separate ifs, not else-ifs, so
                            // several held keys are all handled in one frame. Key 8 enters the
                            // content at select 0 with CursorRow -1. The first step in the
                            // row-based lists then lands on row 0 going down, or wraps to the last
                            // row going up.
                            if (Game3.CCanvas.keyHold[8])
                            {
                                FocusDepth = 1;
                                select = 0;
                                CursorRow = -1;
                                Scroller.Reset();
                                SkillPanel.Reset();
                                self.BuildSoftKeys();
                            }
                            // Key 4 steps TabIndex down, and the wrap target depends on which tab
                            // set is active. hH sets the count while IsFetchingSecond is true, cF
                            // while cW_Renamed_Field is set, and two tabs (0 and 1) otherwise.
                            // Example with cW_Renamed_Field false: tab 0 goes to -1 and then to 1.
                            // Only the lower bound can be crossed here, so only it is checked.
                            if (Game3.CCanvas.keyHold[4])
                            {
                                select = 0;
                                CursorRow = -1;
                                TabIndex--;
                                Scroller.Reset();
                                SkillPanel.Reset();
                                if (IsFetchingSecond)
                                {
                                    if (TabIndex < 0)
                                    {
                                        TabIndex = model.CString.hH.Length - 1;
                                    }
                                    // After the wrap, the new TabIndex is sent with
                                    // SendThreeBytesOp29. StallListings is then dropped and select
                                    // set to -1, so the listing key handlers at depth 1 do nothing
                                    // until StallListings is non-null again.
                                    network.GameService.GetInstance().SendThreeBytesOp29(28, 0, TabIndex);
                                    StallListings = null;
                                    select = -1;
                                }
                                else if (!cX_Renamed_Field && !IsNetworkBusy)
                                {
                                    if (TabIndex < 0)
                                    {
                                        if (cW_Renamed_Field)
                                        {
                                            TabIndex = model.CString.cF.Length - 1;
                                        }
                                        else
                                        {
                                            TabIndex = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    TabIndex = 0;
                                }
                                // The commands stay null for the rest of this frame. The depth-0
                                // block above rebuilds them next frame from the new TabIndex.
                                left = null;
                                center = null;
                                // RequestTabData runs on every left press while cW_Renamed_Field
                                // is set, after the wrap, even when the tab index ends up the
                                // same.
                                if (cW_Renamed_Field)
                                {
                                    RequestTabData();
                                }
                                // When cX_Renamed_Field pins TabIndex to 0, this request goes out
                                // on each press for as long as BagTabTwoItems is still null.
                                if (cX_Renamed_Field && BagTabTwoItems == null && TabIndex == 0)
                                {
                                    network.GameService.GetInstance().SendByteOpMinus103(35);
                                }
                            }
                            // Key 6 mirrors key 4 and wraps at the upper bound instead. Example:
                            // with hH of length 4 and IsFetchingSecond true, tab 3 becomes 4 and
                            // then 0 before the request is sent.
                            if (Game3.CCanvas.keyHold[6])
                            {
                                select = 0;
                                CursorRow = -1;
                                TabIndex++;
                                Scroller.Reset();
                                SkillPanel.Reset();
                                if (IsFetchingSecond)
                                {
                                    if (TabIndex > model.CString.hH.Length - 1)
                                    {
                                        TabIndex = 0;
                                    }
                                    network.GameService.GetInstance().SendThreeBytesOp29(28, 0, TabIndex);
                                    StallListings = null;
                                    select = -1;
                                }
                                else if (!cX_Renamed_Field && !IsNetworkBusy)
                                {
                                    if (cW_Renamed_Field)
                                    {
                                        if (TabIndex > model.CString.cF.Length - 1)
                                        {
                                            TabIndex = 0;
                                        }
                                    }
                                    else if (TabIndex > 1)
                                    {
                                        TabIndex = 0;
                                    }
                                }
                                else
                                {
                                    TabIndex = 0;
                                }
                                left = null;
                                center = null;
                                if (cW_Renamed_Field)
                                {
                                    RequestTabData();
                                }
                                if (cX_Renamed_Field && BagTabTwoItems == null && TabIndex == 0)
                                {
                                    network.GameService.GetInstance().SendByteOpMinus103(35);
                                }
                            }
                        }
                    }
                    else if (FocusDepth > 0)
                    {
                        // The skill panel moves only CursorRow and SkillPanel, with keys 2 and 8.
                        // Because the generic item grid sits in the else branch, no key reaches it
                        // while IsSkillPanelOpen is true.
                        if (IsSkillPanelOpen)
                        {
                            if (Game3.CCanvas.keyHold[2])
                            {
                                if ((CursorRow = CursorRow - 1) < 0)
                                {
                                    // Skill rows wrap over 0..ScrollItemCount-1. The scroll offset is the
                                    // row times the row height SkillPanel.RowHeight.
                                    CursorRow = ScrollItemCount - 1;
                                }
                                // Example: ScrollItemCount 5 and CursorRow 0. Up makes it -1,
                                // which wraps to 4, and the panel scrolls to 4 * RowHeight.
                                SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
                            }
                            else if (Game3.CCanvas.keyHold[8])
                            {
                                // Coming from the CursorRow -1 set on entry, the first down press
                                // lands on row 0 and scrolls to offset 0.
                                if ((CursorRow = CursorRow + 1) >= ScrollItemCount)
                                {
                                    CursorRow = 0;
                                }
                                SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
                            }
                        }
                        else
                        {
                            // Each mode below sets clearKeys once it has used the keys, and only
                            // then are the keys cleared before the generic grid. Where it is set
                            // to !HasPointerEvents, a device with pointer events keeps the keys
                            // held, and the generic grid below also acts on them in the same
                            // frame.
                            bool clearKeys = false;
                            if (IsNetworkBusy)
                            {
                                if (Game3.CCanvas.keyHold[2])
                                {
                                    if ((CursorRow = CursorRow - 1) < 0)
                                    {
                                        // This list wraps over ScrollItemCount + 1 positions, 0
                                        // through ScrollItemCount, one more than the skill panel rows above.
                                        CursorRow = ScrollItemCount;
                                    }
                                    Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                                }
                                else if (Game3.CCanvas.keyHold[8])
                                {
                                    // Example: with ScrollItemCount 3, CursorRow 3 moves to 4,
                                    // which is greater than 3, so it wraps to 0 and the list
                                    // scrolls back to the top.
                                    if ((CursorRow = CursorRow + 1) > ScrollItemCount)
                                    {
                                        CursorRow = 0;
                                    }
                                    Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                                }
                                clearKeys = !Game3.CCanvas.HasPointerEvents;
                            }
                            else if (IsTradeWindowOpen && TabIndex == 0)
                            {
                                // Tab 0 of the timed panel is two side-by-side grids of 3 columns
                                // and 4 rows (select 0..11, row = select / 3). FocusDepth 1 is the
                                // left grid and FocusDepth 2 the right.
                                if (FocusDepth == 1)
                                {
                                    if (Game3.CCanvas.keyHold[4])
                                    {
                                        // Left in the left grid wraps from 0 to 11 and stays at
                                        // FocusDepth 1. Only the right key crosses into the other
                                        // grid.
                                        if ((select = select - 1) < 0)
                                        {
                                            select = 11;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[6])
                                    {
                                        // Right from the last column (2, 5, 8 or 11) moves to the
                                        // first column of the same row in the right grid, which is
                                        // select minus 2. Any other cell steps forward, and 11
                                        // wraps to 0.
                                        if (select == 2)
                                        {
                                            FocusDepth = 2;
                                            select = 0;
                                        }
                                        else if (select == 5)
                                        {
                                            FocusDepth = 2;
                                            select = 3;
                                        }
                                        else if (select == 8)
                                        {
                                            FocusDepth = 2;
                                            select = 6;
                                        }
                                        else if (select == 11)
                                        {
                                            FocusDepth = 2;
                                            select = 9;
                                        }
                                        else if (select == 14)
                                        {
                                            FocusDepth = 2;
                                            select = 12;
                                        }
                                        else if ((select = select + 1) >= 12)
                                        {
                                            select = 0;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[8])
                                    {
                                        // Down moves one row only while the target stays within
                                        // 0..11. Example: select 10 would become 13, so it stays
                                        // at 10.
                                        if (select + 3 <= 11)
                                        {
                                            select += 3;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[2])
                                    {
                                        // Up from the top row (0..2) returns to the tab header at
                                        // select 0. Lower rows move up by 3.
                                        if (select >= 0 && select < 3)
                                        {
                                            FocusDepth = 0;
                                            select = 0;
                                        }
                                        else if (select - 3 >= 0)
                                        {
                                            select -= 3;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                }
                                else if (FocusDepth == 2)
                                {
                                    if (Game3.CCanvas.keyHold[4])
                                    {
                                        // Left from the first column of the right grid (0, 3, 6 or
                                        // 9) goes back to the left grid's last column in the same
                                        // row, which is select plus 2.
                                        if (select == 0)
                                        {
                                            FocusDepth = 1;
                                            select = 2;
                                        }
                                        else if (select == 3)
                                        {
                                            FocusDepth = 1;
                                            select = 5;
                                        }
                                        else if (select == 6)
                                        {
                                            FocusDepth = 1;
                                            select = 8;
                                        }
                                        else if (select == 9)
                                        {
                                            FocusDepth = 1;
                                            select = 11;
                                        }
                                        else if (select == 12)
                                        {
                                            FocusDepth = 1;
                                            select = 14;
                                        }
                                        else if ((select = select - 1) < 0)
                                        {
                                            select = 11;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[6])
                                    {
                                        // Right in the right grid never crosses back; 11 wraps to
                                        // 0 inside it. Example: select 2 moves to 3, the first
                                        // cell of the next row.
                                        if ((select = select + 1) >= 12)
                                        {
                                            select = 0;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[8])
                                    {
                                        if (select + 3 <= 11)
                                        {
                                            select += 3;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                    else if (Game3.CCanvas.keyHold[2])
                                    {
                                        if (select >= 0 && select < 3)
                                        {
                                            FocusDepth = 0;
                                            select = 0;
                                        }
                                        else if (select - 3 >= 0)
                                        {
                                            select -= 3;
                                        }
                                        left = null;
                                        center = null;
                                        BuildSoftKeys();
                                    }
                                }
                                clearKeys = !Game3.CCanvas.HasPointerEvents;
                            }
                            else if (IsFetchingFirst)
                            {
                                // A 3 by 3 grid, select 0..8. Left and right wrap between 0 and 8.
                                // Down adds 3 only while the result is below 9, so select 7 stays.
                                // Up subtracts 3 only when the result is not negative. This mode
                                // never changes FocusDepth, so up from the top row stays put.
                                if (Game3.CCanvas.keyHold[4])
                                {
                                    if ((select = select - 1) < 0)
                                    {
                                        select = 8;
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[6])
                                {
                                    if ((select = select + 1) > 8)
                                    {
                                        select = 0;
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[8])
                                {
                                    if (select + 3 < 9)
                                    {
                                        select += 3;
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[2] && select - 3 >= 0)
                                {
                                    select -= 3;
                                }
                                clearKeys = !Game3.CCanvas.HasPointerEvents;
                            }
                            else if (IsStallFormOpen && TabIndex == 0)
                            {
                                // clearKeys is left false in this mode, so the same key also
                                // reaches the generic grid below, and BuildSoftKeys runs on every
                                // frame here whether or not a key was held.
                                if (Game3.CCanvas.keyHold[2])
                                {
                                    // The craft panel's FocusDepth is clamped to 0..2. Up from
                                    // level 1 returns to the tab header.
                                    if ((FocusDepth = FocusDepth - 1) < 0)
                                    {
                                        FocusDepth = 0;
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[8] && (FocusDepth = FocusDepth + 1) > 2)
                                {
                                    FocusDepth = 2;
                                }
                                BuildSoftKeys();
                            }
                            else if (IsFetchingSecond)
                            {
                                // In the listing, keys 4 and 6 jump 5 rows and keys 8 and 2 move 1
                                // row. Example with 12 listings: from select 3, left gives -2 and
                                // wraps to 11. From select 9, right gives 14 and wraps to 0. With
                                // StallListings null, no key moves the cursor.
                                if (Game3.CCanvas.keyHold[4])
                                {
                                    if (StallListings != null)
                                    {
                                        if ((select = select - 5) < 0)
                                        {
                                            select = StallListings.Length - 1;
                                        }
                                        Scroller.ScrollTo(select * Scroller.RowHeight);
                                        BuildSoftKeys();
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[6])
                                {
                                    if (StallListings != null)
                                    {
                                        if ((select = select + 5) >= StallListings.Length)
                                        {
                                            select = 0;
                                        }
                                        Scroller.ScrollTo(select * Scroller.RowHeight);
                                        BuildSoftKeys();
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[8])
                                {
                                    if (StallListings != null)
                                    {
                                        if ((select = select + 1) >= StallListings.Length)
                                        {
                                            select = 0;
                                        }
                                        Scroller.ScrollTo(select * Scroller.RowHeight);
                                        BuildSoftKeys();
                                    }
                                }
                                else if (Game3.CCanvas.keyHold[2] && StallListings != null)
                                {
                                    // Up from row 0 returns to the tab header and leaves select at
                                    // -1, the same value a tab change sets.
                                    if ((select = select - 1) < 0)
                                    {
                                        FocusDepth = 0;
                                    }
                                    Scroller.ScrollTo(select * Scroller.RowHeight);
                                    BuildSoftKeys();
                                }
                                // Unlike the other modes, this one clears the keys whether or not
                                // the device has pointer events, so the generic grid never acts on
                                // a listing key.
                                Game3.CCanvas.ClearKeyPressed();
                                Game3.CCanvas.ClearKeyHold();
                            }
                            else if ((IsAddingItems || IsFilterOpen) && FocusDepth == 1 && TabIndex == 0)
                            {
                                // At depth 1 these two panels have a two-cell row, select 0 or 1.
                                // Left and right toggle between the cells, down enters the grid at
                                // depth 2 with select 0, and up returns to the header.
                                if (Game3.CCanvas.keyHold[4])
                                {
                                    if ((select = select - 1) < 0)
                                    {
                                        select = 1;
                                    }
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                else if (Game3.CCanvas.keyHold[6])
                                {
                                    if ((select = select + 1) > 1)
                                    {
                                        select = 0;
                                    }
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                else if (Game3.CCanvas.keyHold[8])
                                {
                                    FocusDepth = 2;
                                    select = 0;
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                else if (Game3.CCanvas.keyHold[2])
                                {
                                    FocusDepth = 0;
                                    select = 0;
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                clearKeys = !Game3.CCanvas.HasPointerEvents;
                            }
                            else if ((IsBagOpen || IsMenuOpen || IsPanelOpen) && FocusDepth == 1 && TabIndex == 0)
                            {
                                if (Game3.CCanvas.keyHold[8])
                                {
                                    FocusDepth = 2;
                                    select = 0;
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                else if (Game3.CCanvas.keyHold[2])
                                {
                                    FocusDepth = 0;
                                    select = 0;
                                    left = null;
                                    center = null;
                                    BuildSoftKeys();
                                }
                                clearKeys = true;
                            }
                            if (clearKeys)
                            {
                                Game3.CCanvas.ClearKeyPressed();
                                Game3.CCanvas.ClearKeyHold();
                            }
                            // This is the generic item grid: slotCount cells, Columns per row, row
                            // = select / Columns. The scroll offset is row * Scroller.RowHeight; with
                            // Columns 6 and select 13 that is row 2, so 2 * h. Columns must be
                            // non-zero or the division throws.
                            int slotCount = GetItemSlotCount();
                            if (Game3.CCanvas.keyHold[4])
                            {
                                if ((select = select - 1) < 0)
                                {
                                    // Left from select 0 wraps to the last slot. Example: with 18
                                    // slots select becomes 17, and with Columns 6 it scrolls to
                                    // row 2. If slotCount is 0, select becomes -1.
                                    select = slotCount - 1;
                                }
                                left = null;
                                center = null;
                                BuildSoftKeys();
                                Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
                            }
                            else if (Game3.CCanvas.keyHold[6])
                            {
                                // With slotCount 0, right sets select to 1, which is at least 0,
                                // so it falls back to 0.
                                if ((select = select + 1) >= slotCount)
                                {
                                    select = 0;
                                }
                                left = null;
                                center = null;
                                BuildSoftKeys();
                                Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
                            }
                            else if (Game3.CCanvas.keyHold[8])
                            {
                                // Down moves a full row only when the target index exists.
                                // Example: with Columns 6 and 20 slots, select 15 would become 21,
                                // past the last index 19, so it stays.
                                if (select + Columns <= slotCount - 1)
                                {
                                    select += Columns;
                                }
                                left = null;
                                center = null;
                                BuildSoftKeys();
                                Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
                            }
                            else if (Game3.CCanvas.keyHold[2])
                            {
                                // Up from the top row leaves the grid. For the flagged panels on
                                // tab 0 it returns to FocusDepth 1, where the depth-1 modes above
                                // for those flags take over. For the rest it goes to the tab
                                // header.
                                if (select >= 0 && select < Columns)
                                {
                                    FocusDepth = 0;
                                    select = 0;
                                    if ((IsAddingItems || IsBagOpen || IsMenuOpen || IsPanelOpen || IsFilterOpen) && TabIndex == 0)
                                    {
                                        FocusDepth = 1;
                                    }
                                }
                                else if (select - Columns >= 0)
                                {
                                    select -= Columns;
                                }
                                left = null;
                                center = null;
                                BuildSoftKeys();
                                Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
                            }
                        }
                    }
                    // Pointer input is handled only on devices with pointer events, while
                    // MenuScreen.IsActive is false and no canvas dialog is open.
                    if (Game3.CCanvas.HasPointerEvents && !Game3.CCanvas.MenuScreen.IsActive && Game3.CCanvas.ActiveDialog == null)
                    {
                        // Tab switching by pointer needs a release inside the header strip,
                        // PopupWidth by AreaHeight at PopupX, PopupY. With the skill panel open it
                        // is skipped on screens narrower than 320.
                        if (Game3.CCanvas.isPointerJustRelease && Game3.CCanvas.IsPointerInRectStrict(PopupX, PopupY, PopupWidth, AreaHeight))
                        {
                            if (!IsSkillPanelOpen || Game3.CCanvas.ScreenWidth >= 320)
                            {
                                if (Game3.CCanvas.IsPointerClick)
                                {
                                    // The two 60 by 40 hit boxes lie at ButtonBaseX - 80 to - 20
                                    // and ButtonBaseX + 10 to + 70, so they cannot both match. A
                                    // click anywhere in the strip still resets FocusDepth, closes
                                    // the skill panel and resets Scroller.
                                    if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX - 80, PopupY + 5, 60, 40))
                                    {
                                        select = 0;
                                        TabIndex--;
                                        BuildSoftKeys();
                                    }
                                    if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX + 10, PopupY + 5, 60, 40))
                                    {
                                        select = 0;
                                        TabIndex++;
                                        BuildSoftKeys();
                                    }
                                    FocusDepth = 0;
                                    if (!HasBlockingDialog())
                                    {
                                        if (TabIndex < 0)
                                        {
                                            TabIndex = model.CString.ck.Length - 1;
                                        }
                                        if (TabIndex > model.CString.ck.Length - 1)
                                        {
                                            TabIndex = 0;
                                        }
                                    }
                                    else
                                    {
                                        // These wraps match the keypad rules, with two
                                        // differences. The IsFetchingSecond branch does not drop
                                        // StallListings, and cX_Renamed_Field pins TabIndex to 0
                                        // after the chain. Example with cW_Renamed_Field false and
                                        // no busy flag: a tap on the right box from tab 1 gives 2,
                                        // which wraps to 0.
                                        if (cW_Renamed_Field)
                                        {
                                            if (TabIndex < 0)
                                            {
                                                TabIndex = model.CString.cF.Length - 1;
                                            }
                                            else if (TabIndex > model.CString.cF.Length - 1)
                                            {
                                                TabIndex = 0;
                                            }
                                            RequestTabData();
                                        }
                                        else if (IsFetchingSecond)
                                        {
                                            if (TabIndex < 0)
                                            {
                                                TabIndex = model.CString.hH.Length - 1;
                                            }
                                            else if (TabIndex > model.CString.hH.Length - 1)
                                            {
                                                TabIndex = 0;
                                            }
                                            network.GameService.GetInstance().SendThreeBytesOp29(28, 0, TabIndex);
                                            select = -1;
                                        }
                                        else if (!cX_Renamed_Field && !IsNetworkBusy)
                                        {
                                            if (TabIndex < 0)
                                            {
                                                TabIndex = 1;
                                            }
                                            else if (TabIndex > 1)
                                            {
                                                TabIndex = 0;
                                            }
                                        }
                                        else
                                        {
                                            TabIndex = 0;
                                        }
                                        if (cX_Renamed_Field)
                                        {
                                            TabIndex = 0;
                                        }
                                    }
                                    IsSkillPanelOpen = false;
                                    Scroller.Reset();
                                }
                            }
                        }
                        if (IsSkillPanelOpen)
                        {
                            // Whenever the returned Selection is enabled or visible, CursorRow
                            // follows its SelectedIndex and focus moves into the content, even if
                            // the row did not change.
                            Auth.Selection skillSelection = SkillPanel.TrackPointer();
                            if (skillSelection.IsEnabled || skillSelection.IsVisible)
                            {
                                CursorRow = skillSelection.SelectedIndex;
                                FocusDepth = 1;
                            }
                        }
                        // With the skill panel open, the list and grid pointer handling below runs
                        // only on high-resolution screens.
                        if (!IsSkillPanelOpen || Game3.CCanvas.IsHighResolution)
                        {
                            if (IsNetworkBusy)
                            {
                                Auth.Selection selection = Scroller.TrackPointer();
                                if (selection.IsVisible || selection.IsEnabled)
                                {
                                    // CursorRow is compared first, so BuildSoftKeys runs only when
                                    // the pointer reaches a new row, not on every frame it rests
                                    // on one.
                                    if (CursorRow != selection.SelectedIndex)
                                    {
                                        FocusDepth = 1;
                                        CursorRow = selection.SelectedIndex;
                                        BuildSoftKeys();
                                    }
                                }
                            }
                            else if (!cX_Renamed_Field && !cW_Renamed_Field && !HasBoxData && !IsCommandOpen && !HasRecipeData && !HasFoodData && !HasQuestData && !HasEventData && !cY_Renamed_Field && !cZ_Renamed_Field && !da_Renamed_Field && !db_Renamed_Field && !dc_Renamed_Field && !dd_Renamed_Field && !de_Renamed_Field && !df_Renamed_Field && !dg_Renamed_Field && !HasPetData && !HasSkillData && !HasMountData && !HasTitleData && !HasFashionData && !HasEffectData)
                            {
                                if (IsTradeWindowOpen)
                                {
                                    if (TabIndex == 0)
                                    {
                                        // The left grid starts at PopupX + 4. The right one is
                                        // aligned to the right edge: PopupWidth - 3 - 3 * CellSize
                                        // leaves room for three cells and a 3 px margin.
                                        this.HandlePointerSelect(PopupX + 4, PopupY + AreaHeight + 15, 3, 4, 1);
                                        // The last arguments, 1 and 2, are the FocusDepth values
                                        // the keypad code uses for the left and right grid, and 3
                                        // and 4 match its 3-column, 4-row layout.
                                        this.HandlePointerSelect(PopupX + PopupWidth - 3 - 3 * CellSize, PopupY + AreaHeight + 15, 3, 4, 2);
                                    }
                                    else if (TabIndex == 1)
                                    {
                                        Auth.Selection selection = Scroller.TrackPointer();
                                        // Here a row is taken only when it differs from select, so
                                        // touching the current row again does not rebuild the soft
                                        // keys.
                                        if ((selection.IsVisible || selection.IsEnabled) && select != selection.SelectedIndex)
                                        {
                                            FocusDepth = 1;
                                            select = selection.SelectedIndex;
                                            BuildSoftKeys();
                                        }
                                    }
                                }
                                else if (!IsListOpen && !IsAlertOpen)
                                {
                                    if (!IsBagOpen && !IsMenuOpen && !IsPanelOpen)
                                    {
                                        if (!IsAddingItems && !IsFilterOpen)
                                        {
                                            if (IsStallFormOpen)
                                            {
                                                if (TabIndex == 0)
                                                {
                                                    // The single cell at PopupX + 75, PopupY + 69 moves
                                                    // focus to depth 1. The InputField rectangle moves
                                                    // it to depth 2 and switches the field to a text
                                                    // box. Both need a click that has just been
                                                    // released.
                                                    if (Game3.CCanvas.IsPointerInRectStrict(PopupX + 75, PopupY + 69, CellSize, CellSize))
                                                    {
                                                        if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
                                                        {
                                                            FocusDepth = 1;
                                                            BuildSoftKeys();
                                                        }
                                                    }
                                                    else if (Game3.CCanvas.IsPointerInRectStrict(InputField.x, InputField.y, InputField.width, InputField.height) && Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
                                                    {
                                                        FocusDepth = 2;
                                                        InputField.doChangeToTextBox();
                                                        BuildSoftKeys();
                                                    }
                                                }
                                                else if (TabIndex == 1)
                                                {
                                                    Auth.Selection selection = Scroller.TrackPointer();
                                                    if ((selection.IsVisible || selection.IsEnabled) && select != selection.SelectedIndex)
                                                    {
                                                        FocusDepth = 1;
                                                        select = selection.SelectedIndex;
                                                        BuildSoftKeys();
                                                    }
                                                }
                                            }
                                            else if (IsFetchingFirst && Game3.CCanvas.IsPointerInRectStrict(ContentX, ContentY, 120, 120) && Game3.CCanvas.isPointerJustRelease && Game3.CCanvas.IsPointerClick)
                                            {
                                                // The 120 by 120 box holds 3 by 3 cells of 40 px, so
                                                // select = column + row * 3, matching the keypad's
                                                // 0..8. Example: a press 85 px right and 50 px below
                                                // ContentX, ContentY gives 85/40 = 2 and 50/40 = 1,
                                                // so select is 2 + 1 * 3 = 5.
                                                select = (Game3.CCanvas.PressX - ContentX) / 40 + (Game3.CCanvas.PressY - ContentY) / 40 * 3;
                                                FocusDepth = 1;
                                                BuildSoftKeys();
                                                PreviewShopItem();
                                            }
                                        }
                                        else if (TabIndex == 0)
                                        {
                                            // Two 29 px slots share the row at PopupY + 32, at x +
                                            // 45 and x + 100. Tapping them sets select to 0 or 1,
                                            // the same two cells the keypad's depth-1 mode
                                            // toggles.
                                            int leftSlotX = PopupX + 45;
                                            int slotY = PopupY + 32;
                                            int rightSlotX = PopupX + 100;
                                            if (Game3.CCanvas.isPointerJustRelease)
                                            {
                                                if (Game3.CCanvas.IsPointerInRectStrict(leftSlotX, slotY, 29, 29))
                                                {
                                                    FocusDepth = 1;
                                                    select = 0;
                                                    Library.Music.play(1, 10f);
                                                    BuildSoftKeys();
                                                }
                                                if (Game3.CCanvas.IsPointerInRectStrict(rightSlotX, slotY, 29, 29))
                                                {
                                                    FocusDepth = 1;
                                                    select = 1;
                                                    Library.Music.play(1, 10f);
                                                    BuildSoftKeys();
                                                    if (IsListOpen && TabIndex == 0)
                                                    {
                                                        for (int slot = 0; slot < CombineItems.Length; slot++)
                                                        {
                                                            if (CombineItems[slot] != null)
                                                            {
                                                                center = new model.Command(model.CString.bf, 11062);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                // The grid starts below two header rows, at PopupY +
                                                // 2 * AreaHeight + 5, and is PopupHeight - 3 *
                                                // AreaHeight tall.
                                                if (Game3.CCanvas.IsPointerInRectStrict(PopupX, PopupY + 2 * AreaHeight + 5, PopupWidth, PopupHeight - AreaHeight * 3))
                                                {
                                                    // The last argument 2 matches the FocusDepth that
                                                    // key 8 enters from the two-cell row, and 6 by 3 are
                                                    // the column and row counts of this grid.
                                                    this.HandlePointerSelect(PopupX, PopupY + 2 * AreaHeight + 5, 6, 3, 2);
                                                }
                                            }
                                        }
                                        else if (TabIndex == 1)
                                        {
                                            Auth.Selection selection = Scroller.TrackPointer();
                                            if ((selection.IsVisible || selection.IsEnabled) && select != selection.SelectedIndex)
                                            {
                                                FocusDepth = 1;
                                                select = selection.SelectedIndex;
                                                BuildSoftKeys();
                                            }
                                        }
                                    }
                                    else if (TabIndex == 0)
                                    {
                                        // A tap on the cell just above the content selects it at
                                        // depth 1, with no click or release check. The 6 by 4 grid
                                        // below is passed to HandlePointerSelect on every frame.
                                        if (Game3.CCanvas.IsPointerInRectStrict(PopupX + 74, ContentY - CellSize - 3, CellSize, CellSize))
                                        {
                                            FocusDepth = 1;
                                            select = 0;
                                            BuildSoftKeys();
                                        }
                                        this.HandlePointerSelect(PopupX + 4, PopupY + 2 * AreaHeight + 5, 6, 4, 2);
                                    }
                                    else if (TabIndex == 1)
                                    {
                                        Auth.Selection selection = Scroller.TrackPointer();
                                        if ((selection.IsVisible || selection.IsEnabled) && select != selection.SelectedIndex)
                                        {
                                            FocusDepth = 1;
                                            select = selection.SelectedIndex;
                                            BuildSoftKeys();
                                        }
                                    }
                                }
                                else if (TabIndex == 0)
                                {
                                    // With the list or alert open, the 6 by 4 grid starts right
                                    // under one header row, at PopupY + AreaHeight + 3, and uses 1
                                    // as its last argument.
                                    this.HandlePointerSelect(PopupX + 4, PopupY + AreaHeight + 3, 6, 4, 1);
                                }
                                else if (TabIndex == 1)
                                {
                                    Auth.Selection selection = Scroller.TrackPointer();
                                    if ((selection.IsVisible || selection.IsEnabled) && select != selection.SelectedIndex)
                                    {
                                        FocusDepth = 1;
                                        select = selection.SelectedIndex;
                                        BuildSoftKeys();
                                    }
                                }
                            }
                            else
                            {
                                // For panels that have data or list flags, tapping a list row
                                // selects it, clears the soft keys and closes the skill panel; the
                                // row already selected is taken again while the focus is on the tabs.
                                Auth.Selection selection = Scroller.TrackPointer();
                                if (selection.IsVisible || selection.IsEnabled)
                                {
                                    // The FocusDepth == 0 clause lets the current row be taken
                                    // again after the focus has gone back to the tabs, which also
                                    // clears the soft keys and closes the skill panel.
                                    if (select != selection.SelectedIndex || FocusDepth == 0)
                                    {
                                        FocusDepth = 1;
                                        select = selection.SelectedIndex;
                                        left = null;
                                        center = null;
                                        IsSkillPanelOpen = false;
                                        BuildSoftKeys();
                                    }
                                }
                            }
                        }
                    }
                    // This is the last step of every frame that passed both checks at the top.
                    // Keys that earlier modes left held are dropped here, together with the
                    // pointer state.
                    Game3.CCanvas.ClearKeyPressed();
                    Game3.CCanvas.ClearKeyHold();
                }
            }
		}
	}
}
