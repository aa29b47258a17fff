/*
 * Handles input and builds soft keys for the game screen's tabbed panel, chat lines, trade alerts
 * and several lists. HandleTabInput reads held keys, then pointer state. It updates the shared
 * TabIndex, FocusDepth, CursorRow and select fields, scrolls Scroller or SkillPanel, and sends a
 * network request when a tab is entered. It calls RefreshCommands to rebuild the soft keys, and on
 * every path past its first check it clears key state at the end. The other Refresh methods set
 * the left and center Command fields from the current row, and the boolean predicates combine many
 * static flags to decide whether touch or the menu is blocked. The Show prompt methods open input,
 * confirmation or menu dialogs whose commands carry action numbers.
 */
using System;
using Auth;
using Library;
using model;
using network;
using player;
using Char = player.Char;

#pragma warning disable RCS1036
#pragma warning disable SA1201

namespace screen;

public sealed partial class GameScr : CScreen, IActionListener, IChatListener
{
    /// <summary>
    /// Handles keys and touch for the tabbed panel. FocusDepth: 0 is the tab header and
    /// higher values are inside the tab. Keys 2 and 8 move up and down, 4 and 6 move left and
    /// right.
    /// </summary>
    private void HandleTabInput()
    {
        // Returns before any key or pointer handling, so the key clearing at the end of this
        // method is also skipped when IsStepActive is unset.
        if (!IsStepActive)
        {
            return;
        }

        // At FocusDepth 0, keys 4 and 6 change tab and key 8 enters the current tab.
        if (FocusDepth is 0)
        {
            if (Game3.CCanvas.keyHold[8])
            {
                // Without Char.af, key 8 leaves focus on the header, but select, CursorRow and
                // both scrollers are still reset.
                if (Char.af is null)
                {
                    FocusDepth = 0;
                }
                else
                {
                    FocusDepth = 1;
                }

                select = 0;
                CursorRow = -1;
                // On tab 0 the selection starts at Char.af.e instead of 0.
                if (TabIndex is 0 && Char.af is not null)
                {
                    select = Char.af.e;
                }

                Scroller.Reset();
                SkillPanel.Reset();
            }

            // Key 4 resets the selection and scrollers, then steps back one tab with wrap.
            // Example: with CString.fC of length 5, TabIndex 0 becomes -1 and wraps to 4.
            if (Game3.CCanvas.keyHold[4])
            {
                select = 0;
                CursorRow = -1;
                TabIndex--;
                Scroller.Reset();
                SkillPanel.Reset();
                if (TabIndex < 0)
                {
                    TabIndex = CString.fC.Length - 1;
                }

                // Both bounds are checked, so TabIndex always ends in 0 to CString.fC.Length - 1,
                // whatever its prior value.
                if (TabIndex >= CString.fC.Length)
                {
                    TabIndex = 0;
                }

                // Entering tab 1 while IsBusy sends the -112 request and clears IsBusy, so the
                // request goes out once. Tabs 2 and 4 send -111, tab 3 sends -114, and tab 0 sends
                // nothing.
                if (TabIndex is 1 && IsBusy)
                {
                    network.GameService.GetInstance().SendEmptyOpMinus112();
                    IsBusy = false;
                }
                else
                {
                    if (TabIndex is 2)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus111();
                    }
                    else if (TabIndex is 3)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus114();
                    }
                    else if (TabIndex is 4)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus111();
                    }
                }

                // Each tab change sets the popup bounds again with 175 and 200.
                SetPopupBounds(175,200);
            }

            // Mirrors key 4 in the other direction. Example: with length 5, TabIndex 4 becomes 5
            // and wraps to 0.
            if (Game3.CCanvas.keyHold[6])
            {
                select = 0;
                CursorRow = -1;
                TabIndex++;
                Scroller.Reset();
                SkillPanel.Reset();
                if (TabIndex < 0)
                {
                    TabIndex = CString.fC.Length - 1;
                }

                if (TabIndex >= CString.fC.Length)
                {
                    TabIndex = 0;
                }

                if (TabIndex is 1 && IsBusy)
                {
                    network.GameService.GetInstance().SendEmptyOpMinus112();
                    IsBusy = false;
                }
                else
                {
                    if (TabIndex is 2)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus111();
                    }
                    else if (TabIndex is 3)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus114();
                    }
                    else if (TabIndex is 4)
                    {
                        network.GameService.GetInstance().SendEmptyOpMinus111();
                    }
                }

                SetPopupBounds(175,200);
            }

            // While focus is on the header, the soft keys are rebuilt every call, after any tab
            // change has been applied.
            RefreshCommands();
        }
        else if (ShowItemInfo)
        {
            // With ShowItemInfo set, keys 2 and 8 move CursorRow over ScrollItemCount rows and
            // scroll SkillPanel instead of Scroller.
            if (Game3.CCanvas.keyHold[2])
            {
                // Up from row 0 wraps to the last row. Example: cH 6 goes from 0 to 5 and scrolls
                // to 5 * SkillPanel.RowHeight.
                if (--CursorRow < 0)
                {
                    CursorRow = ScrollItemCount - 1;
                }

                SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
            }
            else if (Game3.CCanvas.keyHold[8])
            {
                // Down past the last row wraps to 0. Example: with ScrollItemCount 6, row 5 goes
                // to 0 and the scroll offset becomes 0.
                if (++CursorRow >= ScrollItemCount)
                {
                    CursorRow = 0;
                }

                SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
            }
        }
        else
        {
            // Because CursorRow -1 is raised to 0 before the switch, the first key 8 press after
            // entering a tab moves the cursor from -1 to row 1.
            if (CursorRow < 0)
            {
                CursorRow = 0;
            }

            switch (TabIndex)
            {
                // Tab 2 is a grid over Char.af.p with Columns entries per row, and select is the
                // flat index. Keys 4 and 6 wrap across the whole array. Key 8 moves a full row
                // only if that index exists.
                case 2:
                {
                    if (Char.af is not null && Char.af.p is not null)
                    {
                        if (Game3.CCanvas.keyHold[4])
                        {
                            // Example: with 10 entries, select 0 wraps to 9.
                            if (--select < 0)
                            {
                                select = Char.af.p.Length - 1;
                            }
                        }
                        else if (Game3.CCanvas.keyHold[6])
                        {
                            if (++select >= Char.af.p.Length)
                            {
                                select = 0;
                            }
                        }
                        else if (Game3.CCanvas.keyHold[8])
                        {
                            // Example: with 10 entries and Columns 4, select 7 would become 11,
                            // which is past 9, so it stays at 7.
                            if (select + Columns <= Char.af.p.Length - 1)
                            {
                                select += Columns;
                            }
                        }
                        else if (Game3.CCanvas.keyHold[2])
                        {
                            // Up from the first grid row hands focus back to the tab header (FocusDepth 0)
                            // instead of wrapping.
                            if (select >= 0 && select < Columns)
                            {
                                FocusDepth = 0;
                                select = 0;
                            }
                            else if (select - Columns >= 0)
                            {
                                select -= Columns;
                            }
                        }

                        // Scrolls to the grid row of the selection. Example: select 7 with Columns
                        // 4 is row 1, so the offset is 1 * Scroller.RowHeight.
                        Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
                    }

                    break;
                }

                // Tab 0 with FocusDepth other than 1 falls through to the default row handling.
                case 0 when FocusDepth is 1:
                {
                    // At depth 1 on tab 0, key 8 goes to depth 2, which later uses the default row
                    // handling. Key 2 goes back to the header at depth 0.
                    if (Game3.CCanvas.keyHold[8])
                    {
                        FocusDepth++;
                    }
                    else if (Game3.CCanvas.keyHold[2])
                    {
                        FocusDepth--;
                    }

                    break;
                }

                // Tab 4 moves CursorRow with keys 2 and 8 like the default case. Keys 4 and 6 move
                // SelectedIndex over ChatMessages and clamp rather than wrap.
                case 4:
                {
                    if (Game3.CCanvas.keyHold[2])
                    {
                        // Up from row 0 leaves the tab for the header and marks no row with -1.
                        if (CursorRow is 0)
                        {
                            FocusDepth--;
                            CursorRow = -1;
                        }
                        else
                        {
                            CursorRow--;
                        }

                        Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                    }
                    else if (Game3.CCanvas.keyHold[8])
                    {
                        if (++CursorRow >= ScrollItemCount)
                        {
                            CursorRow = 0;
                        }

                        Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                    }
                    else if (Game3.CCanvas.keyHold[4])
                    {
                        SelectedIndex--;
                        if (SelectedIndex < 0)
                        {
                            SelectedIndex = 0;
                        }
                    }
                    else if (Game3.CCanvas.keyHold[6])
                    {
                        // Example: with 3 messages, SelectedIndex 2 stays at 2. With no messages,
                        // the clamp sets SelectedIndex to -1.
                        SelectedIndex++;
                        if (SelectedIndex > ChatMessages.size() - 1)
                        {
                            SelectedIndex = (sbyte)(ChatMessages.size() - 1);
                        }
                    }

                    break;
                }
                // Covers tabs 1 and 3, tab 0 at any depth other than 1, and any other index.
                default:
                {
                    if (Game3.CCanvas.keyHold[2])
                    {
                        if (CursorRow is 0)
                        {
                            FocusDepth--;
                            CursorRow = -1;
                        }
                        else
                        {
                            CursorRow--;
                        }

                        Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                        // On tab 1, each key 2 press while IsBusy sends the -112 request once and
                        // clears IsBusy.
                        if (TabIndex is 1 && IsBusy)
                        {
                            network.GameService.GetInstance().SendEmptyOpMinus112();
                            IsBusy = false;
                        }
                    }
                    else if (Game3.CCanvas.keyHold[8])
                    {
                        if (++CursorRow >= ScrollItemCount)
                        {
                            CursorRow = 0;
                        }

                        Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                    }

                    break;
                }
            }

            RefreshCommands();
        }

        // Pointer handling runs after key handling, so a tap can override key focus in the same
        // call. It needs pointer events, no active dialog and an inactive menu screen.
        if (Game3.CCanvas.HasPointerEvents && Game3.CCanvas.ActiveDialog is null && !Game3.CCanvas.MenuScreen.IsActive)
        {
            if (Game3.CCanvas.isPointerJustRelease)
            {
                // A tap anywhere in the header strip counts. On screens narrower than 320 it is
                // ignored while ShowItemInfo is set.
                if (Game3.CCanvas.IsPointerInRectStrict(PopupX, PopupY, PopupWidth, AreaHeight) && (!ShowItemInfo || Game3.CCanvas.ScreenWidth >= 320))
                {
                    // Tab changes from a tap happen only on a click that has just been released.
                    if (Game3.CCanvas.IsPointerClick)
                    {
                        // The back and forward arrows are 60x40 boxes at ButtonBaseX - 90 and
                        // ButtonBaseX + 20. A tap elsewhere in the strip still resets ShowItemInfo and the
                        // scrollers and sets FocusDepth to 1 without changing tab.
                        if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX - 90,PopupY + 5,60,40))
                        {
                            select = 0;
                            TabIndex--;
                            CursorRow = 0;
                        }

                        if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX + 20,PopupY + 5,60,40))
                        {
                            select = 0;
                            TabIndex++;
                            CursorRow = 0;
                        }

                        ShowItemInfo = false;
                        Scroller.Reset();
                        SkillPanel.Reset();
                        // The two arrow boxes do not overlap (-90 to -30 and +20 to +80 from
                        // ButtonBaseX), so one tap moves at most one tab before this wrap.
                        if (TabIndex < 0)
                        {
                            TabIndex = CString.fC.Length - 1;
                        }

                        if (TabIndex > CString.fC.Length - 1)
                        {
                            TabIndex = 0;
                        }

                        // Unlike key navigation, a tap lands directly inside the tab at FocusDepth
                        // 1.
                        FocusDepth = 1;
                        if (TabIndex is 1 && IsBusy)
                        {
                            network.GameService.GetInstance().SendEmptyOpMinus112();
                            IsBusy = false;
                        }
                        else if (TabIndex is 2)
                        {
                            // Here tab 2 sends the -111 request only when Char.af exists and its p
                            // is null, while key navigation sends it on every entry to tab 2.
                            if (Char.af is not null && Char.af.p is null)
                            {
                                network.GameService.GetInstance().SendEmptyOpMinus111();
                            }
                        }

                        if (TabIndex is 3)
                        {
                            network.GameService.GetInstance().SendEmptyOpMinus114();
                        }

                        if (TabIndex is 4)
                        {
                            network.GameService.GetInstance().SendEmptyOpMinus111();
                        }

                        SetPopupBounds(175, 200);
                        RefreshCommands();
                    }
                }

                // On tab 4, ChatMessages.size() slots lie in a row starting half a ClickSize left
                // of ClickX, each ClickSize wide plus a 5 gap. Example: with ClickSize 30 and
                // ClickX 100, x is 85, and a pointer at 160 gives slot 75 / 35 = 2.
                if (TabIndex is 4)
                {
                    int x = ClickX - ClickSize/2;
                    int y = ClickY - ClickSize/2;
                    int width = ((ClickSize + 5) * ChatMessages.size());
                    int height = ClickSize;
                    if (Game3.CCanvas.IsPointerInRectStrict(x, y, width, height))
                    {
                        int slot = (Game3.CCanvas.PointerX - x) / (ClickSize + 5);
                        x = slot;
                        // Keeps SelectedIndex inside ChatMessages when the rounded slot is out of
                        // range.
                        if (slot >= 0 && x < ChatMessages.size())
                        {
                            SelectedIndex = (sbyte)x;
                        }
                    }
                }
            }

            Selection selection;
            // With ShowItemInfo set, a SkillPanel touch that is enabled or visible moves CursorRow
            // and puts focus inside the tab.
            if (ShowItemInfo)
            {
                selection = SkillPanel.TrackPointer();
                if (selection.IsEnabled || selection.IsVisible)
                {
                    CursorRow = selection.SelectedIndex;
                    FocusDepth = 1;
                }
            }

            // With ShowItemInfo set, the list scroller still reacts unless Game3.CCanvas.i is set.
            if (!ShowItemInfo || !Game3.CCanvas.IsSmallScreen)
            {
                switch (TabIndex)
                {
                    case 2:
                    {
                        // A tap on a tab 2 grid entry both selects it and dispatches 1509 at once,
                        // the same action the tab 2 center soft key uses.
                        selection = Scroller.TrackPointer();
                        if (selection.IsEnabled || selection.IsVisible)
                        {
                            select = selection.SelectedIndex;
                            FocusDepth = 1;
                            this.DispatchCommand(1509, null);
                        }

                        break;
                    }
                    // On tab 0, a released click on the five-cell strip at PopupX + 18, PopupY +
                    // 32 selects Char.af.e. Other tab 0 touches go to the default branch.
                    case 0 when Game3.CCanvas.IsPointerInRectStrict(PopupX + 18,PopupY + 32,5 * CellSize,CellSize)
                                  && Game3.CCanvas.isPointerJustRelease
                                  && Game3.CCanvas.IsPointerClick:
                    {
                        if (Char.af is not null)
                        {
                            select = Char.af.e;
                            FocusDepth = 1;
                        }

                        break;
                    }
                    default:
                    {
                        // Tabs 0 and 3 track the list only when ShowItemInfo is unset. Tab 0 puts
                        // focus at depth 2 and tab 3 at depth 1, and the list scrolls to the row
                        // only when the selection is visible.
                        switch (TabIndex)
                        {
                            case 0:
                            case 3:
                            {
                                if (!ShowItemInfo)
                                {
                                    selection = Scroller.TrackPointer();
                                    if (selection.IsEnabled || selection.IsVisible)
                                    {
                                        CursorRow = selection.SelectedIndex;
                                        FocusDepth = TabIndex is 0 ? 2 : 1;
                                        if (selection.IsVisible)
                                        {
                                            Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                                        }
                                    }
                                }

                                break;
                            }
                            // Tab 1 tracks touches only with a non-empty FriendList and rebuilds
                            // the soft keys through BuildSoftKeys instead of RefreshCommands.
                            case 1 when FriendList.size() is not 0:
                            {
                                selection = Scroller.TrackPointer();
                                if (selection.IsEnabled || selection.IsVisible)
                                {
                                    CursorRow = selection.SelectedIndex;
                                    BuildSoftKeys();
                                }

                                break;
                            }
                        }

                        break;
                    }
                }
            }
        }

        // Clears pressed and held keys so the same key is not handled again on the next call.
        Game3.CCanvas.ClearKeyPressed();
        Game3.CCanvas.ClearKeyHold();
    }

    /// <summary>
    /// Reads FriendList at CursorRow without a bounds check. RefreshCommands checks the bounds
    /// before calling it.
    /// </summary>
    private static FriendEntry GetSelectedItem() => FriendList.elementAt(CursorRow);

    /// <summary>
    /// Rebuilds the left and center soft keys for the current tab and row. Nothing changes while ShowItemInfo
    /// is set. Both keys are cleared first, so a tab with no match shows none.
    /// </summary>
    private void RefreshCommands()
    {
        // Leaving both keys untouched here keeps whatever soft keys were set while the item info
        // panel is open.
        if (ShowItemInfo)
        {
            return;
        }

        left = center = null;

        // On tab 0 the left key label depends on Char.myChar().ae being 4, 3 or 2, and all three
        // use action 14004. Any other value leaves no left key.
        if (TabIndex is 0)
        {
            if (Char.myChar().ae is 4)
            {
                left = new Command(CString.gn[0], 14004);
            }

            if (Char.myChar().ae is 3)
            {
                left = new Command(CString.gn[1], 14004);
            }

            if (Char.myChar().ae is 2)
            {
                left = new Command(CString.gn[2], 14004);
            }

            // A center command appears only when giaToc is set. With FocusDepth 1 it is action 140101,
            // otherwise 14010.
            if (!Char.myChar().giaToc.Equals(""))
            {
                center = FocusDepth is 1
                             ? new Command(CString.T, 140101)
                             : new Command(CString.gp[3], 14010);
                return;
            }
        }
        else
        {
            switch (TabIndex)
            {
                // Tab 1 acts only when CursorRow is inside FriendList. The left key label follows
                // ae: 4 uses gn[0], 3 uses gn[1], and any other value uses gn[4], all with action
                // 14005.
                case 1 when FriendList.size() > 0
                            && CursorRow >= 0
                            && CursorRow < FriendList.size():
                {
                    FriendEntry friend;
                    if ((friend = GetSelectedItem()) is not null)
                    {
                        if (Char.myChar().ae is 4)
                        {
                            left = new Command(CString.gn[0], 14005);
                        }

                        if (Char.myChar().ae is 3)
                        {
                            left = new Command(CString.gn[1], 14005);
                        }

                        if (Char.myChar().ae is not 4 and not 3)
                        {
                            left = new Command(CString.gn[4], 14005);
                        }

                        // There is no command on this character's own entry. While ShowOnlineOnly is set it
                        // appears only on pages other than 0.
                        if (!friend.Text.Equals(Char.myChar().name) && (!ShowOnlineOnly || PageIndex is not 0))
                        {
                            center = new Command(CString.bs, 14006, friend.Text);
                        }
                    }

                    break;
                }
                case 2 when FocusDepth is 1:
                {
                    // Returns with both keys cleared when Char.af or its p array is missing.
                    if (Char.af is null || Char.af.p is null)
                    {
                        return;
                    }

                    // Tab 2 at depth 1 gets left action 1508. The center action 1509 appears only
                    // below high resolution, labelled CString.T with pointer events and an empty
                    // label otherwise.
                    left = new Command(CString.bs, 1508);
                    if (!Game3.CCanvas.IsHighResolution)
                    {
                        center = new Command(Game3.CCanvas.HasPointerEvents ? CString.T : "", 1509);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Acts only while DialogVisible is set and no dialog is active. The flag records a row change
    /// by key or touch, and only then is the selected chat line parsed for a link or a name.
    /// </summary>
    private void HandleChatInput()
    {
        if (DialogVisible && Game3.CCanvas.ActiveDialog is null)
        {
            bool flag = false;
            if (Game3.CCanvas.keyHold[8])
            {
                // Rows wrap both ways. With ChatLines empty the row becomes 0 or -1, and the
                // bounds check below then skips the parsing.
                if (++CursorRow >= ChatLines.size())
                {
                    CursorRow = 0;
                }

                flag = true;
            }
            else
            {
                if (Game3.CCanvas.keyHold[2])
                {
                    if (--CursorRow < 0)
                    {
                        CursorRow = ChatLines.size() - 1;
                    }

                    flag = true;
                }
            }

            if (flag)
            {
                // Key state is cleared here only when a key moved the row.
                Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
                Game3.CCanvas.ClearKeyPressed();
                Game3.CCanvas.ClearKeyHold();
            }

            if (Game3.CCanvas.HasPointerEvents)
            {
                Selection selection;
                if ((selection = Scroller.TrackPointer()).IsEnabled || selection.IsVisible)
                {
                    CursorRow = selection.SelectedIndex;
                    flag = true;
                }
            }

            // Without pointer events, when the selected log has Id 2 and row 0 is selected, a
            // 120051 command carrying that log becomes the chat menu command. If the row also
            // changed in this call, the parsing below then sets it back to null.
            if (IsDialogOpen && !Game3.CCanvas.HasPointerEvents)
            {
                ChatLog log;
                if ((log = MenuController.GetInstance().GetSelected()).Id == 2 && CursorRow is 0)
                {
                    ChatScreen.GetInstance().MenuCommand = new Command(CString.E, 120051, log);
                }
            }

            if (flag && CursorRow >= 0 && CursorRow < ChatLines.size())
            {
                // HideLabel, LinkUrl, center and the chat menu command are cleared first, so
                // values from the previously selected line do not remain.
                string text = ChatLines.elementAt(CursorRow);
                HideLabel = null;
                LinkUrl = null;
                center = null;
                ChatScreen.GetInstance().MenuCommand = null;
                int index;
                if ((index = text.IndexOf("http://", StringComparison.Ordinal)) >= 0)
                {
                    SupportClass.WriteLine("currentLine: " + text);
                    LinkUrl = text.Substring(index);
                    center = new Command(CString.O, 12000);
                    if (!Game3.CCanvas.HasPointerEvents)
                    {
                        ChatScreen.GetInstance().MenuCommand = new Command(CString.O, null, 12000, null);
                    }
                }
                else if (text.IndexOf("@", StringComparison.Ordinal) >= 0)
                {
                    // Drops the first two characters and trims, then takes the text after the
                    // first '@' up to the next space, or to the end when there is none. Example:
                    // "xxhi @Bob ok" becomes "hi @Bob ok", index 3, tail "@Bob ok", space at 4,
                    // end 7, so HideLabel is Substring(4, 3) = "Bob".
                    index = (text = text.Substring(2).Trim()).IndexOf("@", StringComparison.Ordinal);
                    string tail;
                    int spaceIndex = (tail = text.Substring(index)).IndexOf(" ", StringComparison.Ordinal);
                    int end = spaceIndex;
                    if (spaceIndex <= 0)
                    {
                        end = index + tail.Length;
                    }
                    else
                    {
                        end += index;
                    }

                    HideLabel = text.Substring(index + 1, end - (index + 1));
                    // A name gets center action 12009 unless it is empty, this character's own
                    // name, CString.hI, or the first five characters of CString.hI. Otherwise both
                    // HideLabel and center are cleared.
                    if (!HideLabel.Equals("") && !HideLabel.Equals(Char.myChar().name) && !HideLabel.Equals(CString.hI.Substring(0, 5))
                        && !HideLabel.Equals(CString.hI))
                    {
                        center = new Command(CString.bs, 12009, HideLabel);
                        if (!Game3.CCanvas.HasPointerEvents)
                        {
                            ChatScreen.GetInstance().MenuCommand = new Command(CString.bs, null, 12009, HideLabel);
                        }
                    }
                    else
                    {
                        HideLabel = null;
                        center = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// While IsDialogOpen, keys 4 and 6 and taps on the two arrow boxes step the MenuController
    /// selection back or forward, then refresh the shown detail through ShowAlertDetail. This
    /// method does not clear key state.
    /// </summary>
    private void HandleTradeInput()
    {
        if (!IsDialogOpen)
        {
            return;
        }

        bool flag = false;
        if (Game3.CCanvas.keyHold[4])
        {
            flag = true;
            MenuController.GetInstance().MovePrevious();
        }
        else if (Game3.CCanvas.keyHold[6])
        {
            flag = true;
            MenuController.GetInstance().MoveNext();
        }

        if (flag)
        {
            ShowAlertDetail();
        }

        if (Game3.CCanvas.HasPointerEvents && Game3.CCanvas.IsPointerInRectStrict(PopupX,PopupY,PopupWidth,AreaHeight))
        {
            // As in the tab header, taps are ignored on screens narrower than 320 while
            // ShowItemInfo is set.
            if (!ShowItemInfo || Game3.CCanvas.ScreenWidth >= 320)
            {
                if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
                {
                    if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX - 90,
                        PopupY + 5,
                        60,
                        40))
                    {
                        MenuController.GetInstance().MovePrevious();
                        ShowAlertDetail();
                        // Only tap navigation plays sound 1. Key navigation is silent.
                        Music.play(1, 10f);
                    }

                    if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX + 20,
                        PopupY + 5,
                        60,
                        40))
                    {
                        MenuController.GetInstance().MoveNext();
                        ShowAlertDetail();
                        Music.play(1, 10f);
                    }
                }
            }
        }
    }

    private void RefreshCharCommands()
    {
        // Needs a selected row and a non-empty charVector, otherwise both keys are cleared.
        if (CursorRow >= 0 && charVector.size() > 0)
        {
            // When Char.d(ActiveCharIndex) matches the row, only left is set to 14002 and center
            // keeps its previous value. Any other row gets 14003 on both keys.
            if (Char.d(ActiveCharIndex) == CursorRow)
            {
                left = new Command(CString.bt, 14002);
            }
            else
            {
                left = new Command(CString.bs, 14003);
                center = new Command("", 14003);
            }
        }
        else
        {
            left = center = null;
        }
    }

    private void RefreshItemCommands()
    {
        // Needs non-empty Entries, a selected row and ScrollItemCount above 0. Then center gets
        // action 14024 and left gets 14025.
        if (Entries.size() > 0 && CursorRow >= 0 && ScrollItemCount > 0)
        {
            center = new Command(CString.h, 14024);
            left = new Command(CString.i, 14025);
        }
        else
        {
            center = null;
            left = null;
        }
    }

    private void RefreshSellCommand()
    {
        // Uses the same conditions as RefreshItemCommands but sets only the center key, to 14021,
        // and leaves left as it was.
        if (Entries.size() > 0 && CursorRow >= 0 && ScrollItemCount > 0)
        {
            center = new Command(CString.bs, 14021);
        }
        else
        {
            center = null;
        }
    }

    private void RefreshLotCommand()
    {
        // Checks Records instead of Entries, and sets center to 11078 or clears it.
        if (Records.size() > 0 && CursorRow >= 0 && ScrollItemCount > 0)
        {
            center = new Command(CString.bs, 11078);
        }
        else
        {
            center = null;
        }
    }

    private void RefreshStockCommand()
    {
        // Also requires CursorRow below PendingInvites.size() before setting center action 11079.
        if (PendingInvites.size() > 0 && CursorRow >= 0 && ScrollItemCount > 0 && CursorRow < PendingInvites.size())
        {
            center = new Command(CString.bs, 11079);
        }
        else
        {
            center = null;
        }
    }

    /// <summary>
    /// Needs a non-empty BagItems with CursorRow inside it. -1 means no row. When the first entry
    /// carries this character's playerId, other rows get action 11080; otherwise they get 12009. Rows
    /// with this character's playerId never get one.
    /// </summary>
    private void RefreshMemberCommand()
    {
        center = null;
        if (CursorRow is -1)
        {
            return;
        }

        PartyMember member;
        // Element 0 decides the branch: when it is this character, other members get 11080;
        // otherwise they get 12009 with the member's name.
        if (BagItems.elementAt(0).CharId == Char.myChar().playerId)
        {
            if ((member = BagItems.elementAt(CursorRow)).CharId != Char.myChar().playerId)
            {
                center = new Command(CString.bs, 11080, member.Name);
            }
        }
        else if ((member = BagItems.elementAt(CursorRow)).CharId != Char.myChar().playerId)
        {
            center = new Command(CString.bs, 12009, member.Name);
        }
    }

    /// <summary>
    /// True when any one of the listed flags is set. IsInteractionBlocked uses it as its last test.
    /// </summary>
    private static bool HasActivePanel() => IsTransitioning || IsFetchingFirst || ShowItemInfo || IsCharPanelOpen || cW_Renamed_Field || cX_Renamed_Field || IsFetchingSecond || HasSkillData || cY_Renamed_Field || cZ_Renamed_Field || da_Renamed_Field || db_Renamed_Field
                                 || dc_Renamed_Field || dd_Renamed_Field || de_Renamed_Field || df_Renamed_Field || dg_Renamed_Field || HasPetData || HasMountData || HasTitleData || HasFashionData || HasEffectData || HasQuestData
                                 || HasEventData || HasRecipeData || HasFoodData || IsAddingItems || IsStallFormOpen || IsFilterOpen || IsBagOpen || IsMenuOpen || IsPanelOpen || IsListOpen || IsAlertOpen
                                 || HasBoxData || IsCommandOpen || IsTradeWindowOpen || DialogVisible || IsAwaitingReply || IsNetworkBusy || IsPartyListOpen || IsStepActive || IsNearbyListOpen || IsQuestPanelOpen || IsFriendListOpen
                                 || IsDuelListOpen || IsEnemyListOpen || HasTarget || IsDialogOpen || IsScreenLocked;

    /// <summary>
    /// Touch is blocked without pointer events. It is also blocked while waiting on the network,
    /// while chat or a dialog is open, or while any panel is active. On high resolution it is
    /// blocked when ReviveCommand is the center command.
    /// </summary>
    private bool IsInteractionBlocked() => !Game3.CCanvas.HasPointerEvents || Char.isLoadingMap || IsAwaitingReply || IsNetworkBusy
                         || ChatScreen.GetInstance().IsOpen
                         || ((ReviveCommand == center && Game3.CCanvas.IsHighResolution)
                             || (Game3.CCanvas.ActiveDialog is not null || effect.ChatEff.instance is not null
                                                            || Game3.CCanvas.MenuScreen.IsActive
                                                            || HasActivePanel()));

    /// <summary>
    /// The same flags as HasBlockingOverlay without ShowItemInfo and IsCharPanelOpen.
    /// </summary>
    public static bool HasBlockingDialog() => IsNetworkBusy || cW_Renamed_Field || IsFetchingFirst || cX_Renamed_Field || HasSkillData || cY_Renamed_Field || cZ_Renamed_Field || da_Renamed_Field || db_Renamed_Field || dc_Renamed_Field || dd_Renamed_Field || de_Renamed_Field
                               || df_Renamed_Field || dg_Renamed_Field || HasPetData || HasMountData || HasTitleData || HasFashionData || HasEffectData || HasQuestData || HasEventData || HasRecipeData || HasFoodData
                               || IsAddingItems || IsFetchingSecond || IsStallFormOpen || IsFilterOpen || IsBagOpen || IsMenuOpen || IsPanelOpen || IsListOpen || IsAlertOpen || HasBoxData || IsCommandOpen
                               || IsTradeWindowOpen;

    /// <summary>
    /// Compared with HasActivePanel, this leaves out IsTransitioning, IsStepActive, DialogVisible,
    /// IsAwaitingReply, HasTarget, IsScreenLocked and the dialog, list and quest panel flags.
    /// </summary>
    private static bool HasBlockingOverlay() => IsNetworkBusy || ShowItemInfo || IsFetchingFirst || IsCharPanelOpen || cW_Renamed_Field || cX_Renamed_Field || HasSkillData || cY_Renamed_Field || cZ_Renamed_Field || da_Renamed_Field || db_Renamed_Field ||
                                dc_Renamed_Field || dd_Renamed_Field || de_Renamed_Field || df_Renamed_Field || dg_Renamed_Field || HasPetData || HasMountData || HasTitleData || HasFashionData || HasEffectData || HasQuestData ||
                                HasEventData || HasRecipeData || HasFoodData || IsAddingItems || IsFetchingSecond || IsStallFormOpen || IsFilterOpen || IsBagOpen || IsMenuOpen || IsPanelOpen || IsListOpen ||
                                IsAlertOpen || HasBoxData || IsCommandOpen || IsTradeWindowOpen;

    /// <summary>
    /// IsCharPanelOpen locks only tabs 1 to 4. IsStepActive locks every tab but 2.
    /// </summary>
    private static bool IsMenuLocked() => IsTransitioning || (IsCharPanelOpen && TabIndex is > 0 and < 5) || IsNetworkBusy || IsAwaitingReply ||
                                (IsStepActive && TabIndex is 0 or 1 or 3 or 4) || HasTarget || IsPartyListOpen || IsNearbyListOpen || IsFriendListOpen || IsDuelListOpen || IsEnemyListOpen
                                || IsQuestPanelOpen || IsDialogOpen || DialogVisible || IsScreenLocked;

    private static void ShowSellPrompt(Item item)
    {
        // The 11055 command carries the item, so whatever handles the input dialog gets both the
        // entered text and the item.
        Command command = new Command(CString.bf, 11055, item);
        Game3.CCanvas.InputDialog.Show(CString.et, command, 1);
    }

    private static void ShowUseItemPrompt(Item item)
    {
        // An equipped item with level above 0 only gets a confirmation box with action 110561,
        // which carries no item. This check runs before the stack check.
        if (item.level > 0 && item.Eqiup)
        {
            Game3.CCanvas.DialogBox.SetContent(CString.eJ, null, new Command(CString.D, 110561), null);
            Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
            return;
        }

        // A stack of more than one asks for input under action 110562. A single item gets a menu
        // dialog with 11061 carrying the item and a second command with action 1.
        if (item.numb > 1)
        {
            Command command = new Command(CString.bf, 110562, item);
            Game3.CCanvas.InputDialog.Show(CString.et, command, 1);
            return;
        }

        Game3.CCanvas.ShowMenuDialog(CString.eD, new Command(CString.ae, 11061, item), new Command(CString.ar, 1));
    }

    private static void ShowExitPrompt()
    {
        // The exit, disband and kick prompts share the CString.es title and input mode 1. They
        // differ only in action: 11042, 110361 and 11043.
        Command command = new Command(CString.bf, 11042);
        Game3.CCanvas.InputDialog.Show(CString.es, command, 1);
    }

    private static void ShowDisbandPrompt()
    {
        Command command = new Command(CString.bf, 110361);
        Game3.CCanvas.InputDialog.Show(CString.es, command, 1);
    }

    private static void ShowKickPrompt()
    {
        Command command = new Command(CString.bf, 11043);
        Game3.CCanvas.InputDialog.Show(CString.es, command, 1);
    }
}
