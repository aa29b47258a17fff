/*
 * Handles part of the in-game screen: short reply menus, item and point actions that read the
 * canvas input dialog and send requests through GameService, and hand-drawn popups for an entry
 * list, a countdown dialog and a reward panel. Almost all state is static and shared across the
 * partial class, so the paint methods read fields such as PopupX, PopupWidth, CursorRow, Scroller
 * and the ElementVector lists that other code fills. ShowCountdownDialog has to run before
 * PaintCountdownDialog draws anything, because painting requires ChatLines and IsScreenLocked;
 * CloseCountdownDialog clears both. On hide, skill slot ids are packed into byte arrays and sent
 * to the server. The static constructor reads stored version bytes and sizes the label, effect and
 * skill arrays before the type is first used.
 */
using System;
using Auth;
using Library;
using Game3;
using model;
using effect;
using player;
using Maps;
using network;
using screen;
using Char = player.Char;
namespace screen {
	public sealed partial class GameScr:CScreen, IActionListener, IChatListener {
		/// <summary>
		/// Both idAction and p are ignored, so every command routed here sends the canvas back to
		/// character selection.
		/// </summary>
		public void  perform(int idAction, Object p) {
            CCanvas.instance.ReturnToCharSelect();
        }
		
		
		/// <summary>
		/// Each ShowReplyMenu opens a menu with the same two labels, ap and aq. Each pair of
		/// command codes differs only in its last digit, 1 for the first entry and 2 for the second
		/// (here 130021 and 130022). CCanvas.MenuScreen handles the choice.
		/// </summary>
		private static void  ShowReplyMenu1()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 130021));
            v.addElement(new Command(CString.aq, 130022));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu2()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110161));
            v.addElement(new Command(CString.aq, 110162));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu3()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110141));
            v.addElement(new Command(CString.aq, 110142));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu4()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110121));
            v.addElement(new Command(CString.aq, 110122));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu5()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110101));
            v.addElement(new Command(CString.aq, 110102));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu6()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110081));
            v.addElement(new Command(CString.aq, 110082));
            CCanvas.MenuScreen.Open(v);
        }

		private static void  ShowReplyMenu7()
        {
            ElementVector<Command> v = new ElementVector<Command>();
            v.addElement(new Command(CString.ap, 110051));
            v.addElement(new Command(CString.aq, 110052));
            CCanvas.MenuScreen.Open(v);
        }

        /// <summary>
        /// The tab must resolve to an item, because its KindCode and index are read directly; the
        /// trailing 1 is the count sent with them.
        /// </summary>
        private static void UseTabItem(sbyte tab)
        {
            Item item = GetItemByTab(tab);
            GameService.GetInstance().SendByteByteOptionalShort(item.KindCode, item.index, 1);
        }

        private void ShowSellPromptForTab(sbyte tab)
        {
            ShowSellPrompt(GetItemByTab(tab));
        }

        private void SelectTabItem(sbyte tab)
        {
            Item item = GetItemByTab(tab);
            this.SelectItem(item.KindCode, item);
        }

        /// <summary>
        /// A blank or all-space entry shows message el and leaves the dialog open. Non-numeric and
        /// non-positive entries clear the field without any message. A valid entry goes to the G
        /// check below. Example with G = 5: "3" sends 3 and resets the dialog, while "7" shows ek.
        /// </summary>
        private static void SubmitSlotAmount()
        {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals(""))
            {
                CCanvas.ShowMessage(CString.el);
                return;
            }
            int amount;
            try
            {
                // int.Parse throws for text such as "abc" or for values outside the int range such
                // as "99999999999"; the catch turns both into a silent reset.
                amount = int.Parse(text);
            }
            catch (Exception)
            {
                CCanvas.ResetDialogInput();
                return;
            }
            // Zero and negative amounts are rejected here, so only amounts of 1 or more reach the
            // send.
            if (amount <= 0)
            {
                CCanvas.ResetDialogInput();
                return;
            }
            // The amount is sent only when G is not zero and the amount does not exceed G. The
            // slot sent is one less than the selected row cG (rows are numbered from 1).
            if (Char.myChar().G != 0 && amount <= Char.myChar().G)
            {
                GameService.GetInstance().SendByteAndShortOp109(FocusDepth - 1, amount);
                CCanvas.ResetDialogInput();
                return;
            }
            CCanvas.ShowMessage(CString.ek);
        }

        /// <summary>
        /// "Cộng 1 điểm" on the points tab: one point to the selected row, under the same rule as
        /// SubmitSlotAmount.
        /// </summary>
        private static void AddOneSlotPoint()
        {
            // Taken together the two checks mean G must be at least 1. A negative G fails the
            // second check and shows ek.
            if (Char.myChar().G != 0 && 1 <= Char.myChar().G)
            {
                GameService.GetInstance().SendByteAndShortOp109(FocusDepth - 1, 1);
                return;
            }
            CCanvas.ShowMessage(CString.ek);
        }

        /// <summary>
        /// "Cộng 1 điểm" on the skills tab: one skill point to the skill at index select, under the
        /// same rule as SubmitSkillAmount.
        /// </summary>
        private static void AddOneSkillPoint()
        {
            // As with G, the two checks mean H must be at least 1 before a single skill point is
            // sent.
            if (Char.myChar().H != 0 && 1 <= Char.myChar().H)
            {
                // The static select picks the entry in mInfo.skills, so it must be a valid index
                // into that array when this runs.
                GameService.GetInstance().SendShortAndByteOp108(Char.myChar().mInfo.skills[select].id, 1);
                return;
            }
            CCanvas.ShowMessage(CString.ek);
        }

        /// <summary>
        /// "Xem thông tin" on a named list entry: asks op 93 for that player's info and closes the
        /// list, as RunCharacterAction(7) does for the target.
        /// </summary>
        private void ViewPlayerInfo(string name)
        {
            GameService.GetInstance().SendStringAndByteOp93(name, 0);
            ClearState();
        }

        /// <summary>
        /// Whenever H is nonzero, any parsed amount up to H is accepted, including zero or negative
        /// ones. Example with H = 4: "2" sends 2 for the selected skill, and "6" shows el and makes
        /// DialogBox the active dialog.
        /// </summary>
        private static void SubmitSkillAmount()
        {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals(""))
            {
                CCanvas.ShowMessage(CString.el);
                return;
            }
            int amount;
            try
            {
                amount = int.Parse(text);
            }
            catch (Exception)
            {
                CCanvas.ResetDialogInput();
                return;
            }
            // The skill id is taken from mInfo.skills[select] at submit time, so select must still
            // point at the skill that was chosen when the dialog opened.
            if (Char.myChar().H != 0 && amount <= Char.myChar().H)
            {
                GameService.GetInstance().SendShortAndByteOp108(Char.myChar().mInfo.skills[select].id, amount);
                CCanvas.ResetDialogInput();
                return;
            }
            CCanvas.ShowMessage(CString.el);
            CCanvas.ActiveDialog = CCanvas.DialogBox;
        }

        /// <summary>
        /// Only blank input is refused, with message eq. Otherwise the text is sent as typed,
        /// without trimming, and the dialog is reset.
        /// </summary>
        private static void SubmitTextInput()
        {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals(""))
            {
                CCanvas.ShowMessage(CString.eq);
                return;
            }
            GameService.GetInstance().SendStringOp59(text);
            CCanvas.ResetDialogInput();
        }
				
		/// <summary>
		/// Switches to tab 3, marks the popup open, sizes it with SetPopupBounds(175, 200) and puts
		/// ReturnCommand on the right soft key.
		/// </summary>
		public void  OpenThirdTab()
        {
            UpdateSoftKeys();
            TabIndex = 3;
            IsPopupOpen = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
        }

        /// <summary>
        /// Draws nothing unless IsTransitioning is set. The list is a window three rows high that
        /// Scroller can move through. Each entry is cast to ChatLine, and an entry whose cast
        /// throws is skipped, so other object types in Entries are simply not drawn.
        /// </summary>
        private void PaintEntryList(mGraphics g)
        {
            if (IsTransitioning)
            {
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                DrawButtonLabel(g, CString.h, false);
                ContentX = PopupX + 5;
                ContentY = PopupY + 40;
                // An empty list shows only the centred gi message, 40 px below the popup top.
                if (Entries.size() == 0)
                {
                    mFont.Tahoma7White.drawString(g, CString.gi, PopupX + PopupWidth / 2, PopupY + 40, 2);
                }
                else
                {
                    g.setColor(-16770791);
                    // The backdrop is CellSize * 3 + 8 high, 92 px with the default CellSize of
                    // 28, which is room for three rows.
                    g.fillRect(ContentX - 2, ContentY - 2, PopupWidth - 6, CellSize * 3 + 8);
                    ApplyCameraClip(g);
                    // Scroller gets the full entry count so that more than three entries can be
                    // scrolled; ScrollItemCount mirrors the same count for the shared scroll
                    // logic.
                    Scroller.SetWindow(Entries.size(), CellSize, ContentX, ContentY, PopupWidth - 3, (CellSize * 3) + 4, true, 1);
                    Scroller.ApplyClip(g, ContentX, ContentY, PopupWidth - 3, (CellSize * 3) + 6);
                    ScrollItemCount = Entries.size();
                    for (int i = 0; i < Entries.size(); i++)
                    {
                        ChatLine ob = null;

                        try
                        {
                            ob = (ChatLine)Entries.elementAt(i);
                        }
                        catch (System.Exception e)
                        {
                        }
                        if (ob != null)
                        {
                            // CursorRow equals i in this branch, so the highlight lands on the
                            // same row as the plain box would. A CursorRow of -1 matches no row.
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
                            // One line holds three items: the name a quarter-width left of centre,
                            // a dash at centre, and label g with the number a quarter-width right;
                            // the text sits 15 px lower. Example with PopupWidth 175: (175 - 10) /
                            // 2 = 82 and 175 / 4 = 43, so the three are drawn at ContentX + 39, +
                            // 82 and + 125.
                            mFont.Tahoma7Yellow.drawString(g, ob.name, ContentX + (PopupWidth - 10) / 2 - PopupWidth / 4, ContentY + i * CellSize + CellSize / 2 - 10, 2);
                            mFont.Tahoma7Yellow.drawString(g, "-", ContentX + (PopupWidth - 10) / 2, ContentY + i * CellSize + CellSize / 2 - 10, 2);
                            mFont.Tahoma7Yellow.drawString(g, CString.g + ": " + ob.number, ContentX + (PopupWidth - 10) / 2 + PopupWidth / 4, ContentY + i * CellSize + CellSize / 2 - 10, 2);
                            mFont.Tahoma7White.drawString(g, ob.text, ContentX + PopupWidth / 2, ContentY + i * CellSize + CellSize / 2 + 5, 2);
                        }
                    }
                }
            }
        }

        private static void SendDialogClose()
        {
            // Sends code 102 with an empty string and the current DialogType, so the server
            // receives the kind given to ShowCountdownDialog.
            GameService.GetInstance().SendShortStringByteOp92((short)102, "", DialogType);
        }

        private void RequestDialogRefresh()
        {
            // Setting IsSwitching stops PaintCountdownDialog from re-running its timing checks, so
            // code 101 is sent once rather than on every frame. ShowCountdownDialog clears the
            // flag when the next dialog data arrives.
            IsSwitching = true;
            GameService.GetInstance().SendShortStringByteOp92((short)101, "", DialogType);
        }

        private static void ShowAmountInput()
        {
            short data = 1;
            // Opens the amount field with a command whose code 1700 goes to CCanvas.instance,
            // carrying the short value 1.
            CCanvas.InputDialog.Show(CString.e, new Command(CString.f, CCanvas.instance, 1700, data), 1);
        }

        /// <summary>
        /// Stores every argument in static fields for PaintCountdownDialog and puts commands 1701
        /// and 1702 on the centre and right keys. It builds a body marked with the c3 and c0
        /// prefixes that the paint loop maps to fonts, and wraps it to PopupWidth - 30. The start
        /// time is recorded so the countdown can be worked out on every frame.
        /// </summary>
        public void ShowCountdownDialog(string title, short seconds, string heading, short percent, string fraction, short count, string body, string note, sbyte kind)
        {
            Notice.Reset();
            IsScreenLocked = true;
            IsTradeDialogReady = true;
            CursorRow = 0;
            SetPopupBounds(175, 200);
            left = null;
            center = new Command(CString.f, 1701);
            right = new Command(CString.D, 1702);
            DialogType = kind;
            Subtitle = title;
            CountdownSeconds = seconds;
            DialogHeading = heading;
            ProgressPercent = percent;
            ProgressFraction = fraction;
            DialogCount = count;
            DialogBody = body;
            DialogNote = note;
            // An empty note gives an empty line; any other note is framed by strings c and ev.
            string noteLine = DialogNote == "" ? "" : CString.c + DialogNote + CString.ev;
            string text = "c3" + DialogHeading + "\n" + CString.d + count + "\n" + noteLine + "\n\nc0" + DialogBody;
            ChatLines = mFont.Tahoma7.WrapLines(text, PopupWidth - 30);
            // Subtracting 621355968000000000 ticks and dividing by 10000 turns .NET ticks into
            // milliseconds since the Unix epoch. DateTime.Now is local time, so this value is only
            // compared with others computed the same way.
            DialogStartTime = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
            CountdownText = FormatCountdown(DialogStartTime, CountdownSeconds);
            // Clearing IsSwitching lets the paint loop resume its countdown and refresh checks for
            // the new dialog.
            IsSwitching = false;
        }

        /// <summary>
        /// Works out the whole seconds left, then formats them. Below one minute the result is two
        /// digits with "s" (7 gives "07s", 45 gives "45s"). From one minute up it is minutes and
        /// seconds with a zero pad where needed (75 gives "01:15", 605 gives "10:05"). Integer
        /// division truncates, so 900 ms left counts as 0 and returns "".
        /// </summary>
        private static string FormatCountdown(long startTime, int seconds)
        {
            long remaining = (startTime + seconds * 1000 - (DateTime.Now.Ticks - 621355968000000000L) / 10000L) / 1000L;
            if (remaining > 0L)
            {
                long minutes = remaining / 60L;
                long rest = remaining % 60L;
                if (minutes <= 0L)
                {
                    if (remaining >= 10L)
                    {
                        return remaining + "s";
                    }
                    return "0" + remaining + "s";
                }
                if (minutes >= 10L)
                {
                    if (rest < 0L || rest >= 10L)
                    {
                        return minutes + ":" + rest;
                    }
                    return minutes + ":0" + rest;
                }
                if (rest < 0L || rest >= 10L)
                {
                    return "0" + minutes + ":" + rest;
                }
                return "0" + minutes + ":0" + rest;
            }
            return "";
        }

        private void CloseCountdownDialog()
        {
            // Clearing IsScreenLocked and ChatLines stops PaintCountdownDialog from drawing. All
            // three soft keys are removed before ClearState runs.
            IsScreenLocked = false;
            Subtitle = null;
            ChatLines = null;
            center = null;
            left = null;
            right = null;
            ClearState();
        }

        private void PaintCountdownDialog(mGraphics g)
        {
            if (ChatLines != null && IsScreenLocked)
            {
                if (!IsSwitching)
                {
                    // The text is recomputed only when DialogCount is above 1. Otherwise it keeps
                    // the value set in ShowCountdownDialog.
                    if (DialogCount > 1)
                    {
                        CountdownText = FormatCountdown(DialogStartTime, CountdownSeconds);
                    }
                    // An empty text means the countdown has run out, and a refresh is requested;
                    // IsSwitching then freezes these checks until ShowCountdownDialog runs again.
                    if (CountdownText == "")
                    {
                        RequestDialogRefresh();
                    }
                    long remaining = (DialogStartTime + CountdownSeconds * 1000 - (DateTime.Now.Ticks - 621355968000000000L) / 10000L) / 1000L;
                    // With more than 8 seconds left, a refresh is requested on each multiple of 5
                    // (25, 20, 15, 10 and so on). The IsSwitching flag makes this fire once rather
                    // than on every frame of that second.
                    if (remaining > 8L && remaining % 5L == 0L)
                    {
                        RequestDialogRefresh();
                    }
                    // In the last ten seconds the centre command 1701 is removed, so it can no
                    // longer be chosen.
                    if (remaining <= 10L)
                    {
                        center = null;
                    }
                    // The countdown turns from bold yellow to bold red at 20 seconds or less.
                    if (remaining <= 20L)
                    {
                        DefaultFont = mFont.Tahoma7BRed;
                    }
                    else
                    {
                        DefaultFont = mFont.Tahoma7BYellow;
                    }
                }
                ApplyCameraClip(g);
                UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);
                if (Subtitle != null)
                {
                    DrawButtonLabel(g, Subtitle, IsTitleHighlighted);
                }
                ContentX = PopupX + 15;
                ContentY = PopupY + 15;
                if (Subtitle != null)
                {
                    ContentY += 10;
                }
                DefaultFont.drawString(g, CountdownText, PopupX + PopupWidth / 2, ContentY + 12, 2);
                mFont.Tahoma7Yellow.drawString(g, CString.b, PopupX + PopupWidth / 2, ContentY + 30, 2);
                int barCenter = PopupX + PopupWidth / 2;
                int barY = ContentY + 42;
                int barWidth = PopupWidth / 2;
                // The whole and fractional parts are joined as text, for example 40 and "25" give
                // "40.25%".
                string percentText = ProgressPercent + "." + ProgressFraction + "%";
                g.setColor(0);
                g.fillRect(barCenter - barWidth / 2, barY, barWidth, 12);
                // The filled width is a share of half the popup width, with at least 1 px.
                // Example: PopupWidth 175 gives a 87 px bar, and 40% fills 40 * 87 / 100 = 34 px.
                // The clip limits the red fill to that width, and ApplyCameraClip restores the
                // clip before the label is drawn.
                int filled = ProgressPercent * barWidth / 100;
                if (filled <= 0)
                {
                    filled = 1;
                }
                g.setClip(barCenter - barWidth / 2, barY, filled, 12);
                g.setColor(16711680);
                g.fillRect(barCenter - barWidth / 2, barY, barWidth, 12);
                ApplyCameraClip(g);
                mFont.Tahoma7Yellow.drawString(g, percentText, PopupX + PopupWidth / 2, barY, 2);
                ScrollItemCount = ChatLines.size();
                // The wrapped lines scroll in rows 12 px high, starting 48 px below ContentY. The
                // window is 10 px shorter when a subtitle takes space at the top.
                Scroller.SetWindow(ScrollItemCount, 12, PopupX, ContentY + 48, PopupWidth, PopupHeight - 42 - (Subtitle != null ? 10 : 0), true, 1);
                Scroller.ApplyClip(g);
                // CenterOffset is advanced by 12 before each line is drawn, so the first line
                // appears at ContentY + 60.
                CenterOffset = ContentY + 48;
                mFont font = mFont.Tahoma7White;
                for (int i = 0; i < ChatLines.size(); i++)
                {
                    string line = ChatLines.elementAt(i);
                    // A null element ends the drawing of the remaining lines.
                    if (line == null)
                    {
                        break;
                    }
                    // A leading c0 to c9 picks the font and is stripped. A line without a prefix
                    // keeps the font of the line before it, so a colour set on one wrapped line
                    // carries onto its continuation lines.
                    if (line.StartsWith("c0"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7White;
                    }
                    else if (line.StartsWith("c1"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7BYellow;
                    }
                    else if (line.StartsWith("c2"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7BWhite;
                    }
                    else if (line.StartsWith("c3"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7Yellow;
                    }
                    else if (line.StartsWith("c4"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7BRed;
                    }
                    else if (line.StartsWith("c5"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7Red;
                    }
                    else if (line.StartsWith("c6"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7Grey;
                    }
                    else if (line.StartsWith("c7"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7;
                    }
                    else if (line.StartsWith("c8"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7Blue;
                    }
                    else if (line.StartsWith("c9"))
                    {
                        line = line.Substring(2);
                        font = mFont.Tahoma7Green;
                    }
                    font.drawString(g, line, PopupX + PopupWidth / 2, CenterOffset += 12, 2);
                }
            }
        }
		
		public override void  show()
        {
            // Starts the map music and clears the session's reconnect flag before the base screen
            // is shown.
            TileMap.PlayMapMusic();
            Session_ME.GetInstance().reconnect = false;
            base.show();
        }
		
		public override void  OnHide()
        {
            // Empty slots are stored as 255. Each id is cast to a byte, which keeps only its low 8
            // bits, so ids must stay within 0 to 254 to come back distinct from the empty marker
            // (id 300 would be stored as 44).
            SkillIds = new byte[SkillList.Length];
            for (int i = 0; i < SkillList.Length; i++)
            {
                if (SkillList[i] == null)
                {
                    SkillIds[i] = 255;
                    continue;
                }
                SkillIds[i] = (byte)SkillList[i].info.id;
            }
            EquippedSkillIds = new byte[EquippedSkills.Length];
            for (int i = 0; i < EquippedSkills.Length; i++)
            {
                if (EquippedSkills[i] == null)
                {
                    EquippedSkillIds[i] = 255;
                    continue;
                }
                EquippedSkillIds[i] = (byte)EquippedSkills[i].info.id;
            }
            // Both are kept at the server (-30/-67) and come back at the next login (-30/-65).
            GameService.GetInstance().SendFileData("OSkill", SkillIds, 0);
            GameService.GetInstance().SendFileData("CSkill", EquippedSkillIds, 0);
        }
		
		public void  ResetMagicCode()
        {
            // Six -1 entries mark a buffer with no codes entered yet.
            MagicCodeBuffer = new sbyte[]{- 1, - 1, - 1, - 1, - 1, - 1};
        }
		
		private void  HandleMagicCodeKeys()
        {
            // Keys 4, 2 and 6 give codes 0, 1 and 2. Only the first of them found pressed, in that
            // order, is used per call. Clearing the key state stops the same press from being sent
            // again on the next frame.
            if (CCanvas.keyPressed[4])
            {
                sendMa(0);
                CCanvas.ClearKeyPressed();
            }
            else if (CCanvas.keyPressed[2])
            {
                sendMa(1);
                CCanvas.ClearKeyPressed();
            }
            else if (CCanvas.keyPressed[6])
            {
                sendMa(2);
                CCanvas.ClearKeyPressed();
            }
        }
						
		/// <summary>
		/// Shifts the buffer left by one and puts ma in the last cell, so the buffer always holds
		/// the six most recent codes; only the new code is sent. Example: [-1,-1,-1,-1,-1,0]
		/// followed by sendMa(2) becomes [-1,-1,-1,-1,0,2].
		/// </summary>
		private void  sendMa(sbyte ma)
        {
            for (int i = 0; i < MagicCodeBuffer.Length; i++)
            {
                if (i != MagicCodeBuffer.Length - 1)
                {
                    MagicCodeBuffer[i] = MagicCodeBuffer[i + 1];
                }
                else
                {
                    MagicCodeBuffer[i] = ma;
                    GameService.GetInstance().SendByteOpFlag4(ma);
                }
            }
        }

        /// <summary>
        /// Lays out an image box, a text or progress area and a row of icons from the popup bounds,
        /// then draws the ListItem at SelectedIndex. With no valid selection only the empty box is
        /// drawn. Any exception raised while painting is caught and logged, so a bad item never
        /// stops the frame loop.
        /// </summary>
        private void PaintRewardPanel(mGraphics g)
        {
            try
            {
                ScrollItemCount = 1;
                PanelSpan = PopupWidth;
                PanelX2 = PopupHeight;
                PanelLeft = PopupX;
                PanelTop = PopupY;
                ImageBoxX = PanelLeft + 25;
                ImageBoxY = PanelTop + 60;
                ImageBoxWidth = PanelSpan - 50;
                ImageBoxHeight = 70;
                PanelWidth = PanelSpan - 49;
                PanelHeight2 = 10;
                PanelY2 = CCanvas.HalfWidth - PanelWidth / 2;
                ProgressBarY = ImageBoxY + ImageBoxHeight - PanelHeight2;
                ClickSize = 18;
                // Icons are ClickSize + 5 = 23 px apart, and the row starts (n - 1) * 11 px left
                // of HalfWidth. Example with three icons: their centres fall at HalfWidth - 22, +
                // 1 and + 24.
                ClickX = CCanvas.HalfWidth - (ChatMessages.size() - 1) * ((ClickSize + 5) / 2);
                ClickY = PanelTop + PanelX2 - ClickSize / 2 - 5;
                ListItem item;
                if (ChatMessages.size() > 0 && SelectedIndex < ChatMessages.size())
                {
                    item = (ListItem)ChatMessages.elementAt(SelectedIndex);
                }
                else
                {
                    item = null;
                }
                if (item == null)
                {
                    g.setColor(13606712);
                    g.drawRect(ImageBoxX - 1, ImageBoxY - 1, ImageBoxWidth + 1, ImageBoxHeight + 1);
                    g.setClip(ImageBoxX, ImageBoxY, ImageBoxWidth, ImageBoxHeight);
                    g.setColor(6425);
                    g.fillRect(ImageBoxX, ImageBoxY, ImageBoxWidth, ImageBoxHeight);
                }
                else
                {
                    mFont.Tahoma7BWhite.drawString(g, item.Title, CCanvas.HalfWidth, PanelTop + 35, 2);
                    g.setColor(13606712);
                    g.drawRect(ImageBoxX - 1, ImageBoxY - 1, ImageBoxWidth + 1, ImageBoxHeight + 1);
                    g.setClip(ImageBoxX, ImageBoxY, ImageBoxWidth, ImageBoxHeight);
                    g.setColor(6425);
                    g.fillRect(ImageBoxX, ImageBoxY, ImageBoxWidth, ImageBoxHeight);
                    BigImage.Draw(g, item.Row, ImageBoxX + ImageBoxWidth / 2, ImageBoxY + ImageBoxHeight / 2 - 10, 0, 3);
                    ApplyCameraClip(g);
                    if (item.Level >= 0)
                    {
                        // When Level is 0 or more, the panel shows the time left since CreatedAt,
                        // unless the formatted text equals the localized ayytema string.
                        RemainingTimeText = CRes.FormatRemainingTime(item.CreatedAt, item.Level);
                        if (!RemainingTimeText.Equals(iosStr.Instance.getString(CString.ayytema)))
                        {
                            mFont.Tahoma7Yellow.drawString(g, item.Caption + " " + RemainingTimeText, ImageBoxX, ProgressBarY + 15, 0);
                        }
                        else
                        {
                            // While that string is shown, hitPoints drops by one per paint. Every
                            // 100 paints an empty -111 request is sent and the counter is reset,
                            // which spaces the requests out instead of sending one each frame.
                            hitPoints--;
                            if (hitPoints <= 0)
                            {
                                GameService.GetInstance().SendEmptyOpMinus111();
                                hitPoints = 100;
                            }
                        }
                    }
                    else
                    {
                        // A negative Level draws Kind copies of image 628, 12 px apart and shifted
                        // left by Kind * 6 px so the group sits around PanelLeft + 95.
                        for (int i = 0; i < item.Kind; i++)
                        {
                            BigImage.Draw(g, 628, PanelLeft + 95 + i * 12 - (item.Kind * 6), PanelTop + 50, 0, 3);
                        }
                        // The bar fill is Offset's share of PanelWidth. Example: Offset 3, Limit
                        // 10 and PanelWidth 126 give 37 px. A Limit of 0 throws
                        // DivideByZeroException, which the outer catch logs, and the rest of the
                        // panel is skipped.
                        int p = (item.Offset * PanelWidth) / item.Limit;
                        g.setColor(2506246);
                        g.fillRect(PanelY2, ProgressBarY, PanelWidth, PanelHeight2);
                        g.setColor(371981);
                        g.fillRect(PanelY2, ProgressBarY, p, PanelHeight2);
                        g.setColor(13606712);
                        g.drawRect(PanelY2, ProgressBarY, PanelWidth, PanelHeight2);
                        mFont.Tahoma7White.drawString(g, item.Offset + "/" + item.Limit, PanelY2 + PanelWidth / 2, ProgressBarY, 2);
                        for (int i = 0; i < item.Entries.size(); i++)
                        {
                            string s = (string)item.Entries.elementAt(i);
                            mFont.Tahoma7Yellow.drawString(g, s, ImageBoxX + ImageBoxWidth / 2, ProgressBarY + 15 + i * 10, 2);
                        }
                    }
                    for (int i = 0; i < ChatMessages.size(); i++)
                    {
                        ListItem ob;
                        if (ChatMessages.size() > 0 && i <= ChatMessages.size())
                        {
                            ob = (ListItem)ChatMessages.elementAt(i);
                        }
                        else
                        {
                            ob = null;
                        }
                        if (ob != null)
                        {
                            g.setColor(0);
                            g.fillRect(ClickX + i * (ClickSize + 5) - ClickSize / 2, ClickY - ClickSize / 2, ClickSize, ClickSize);
                            BigImage.Draw(g, 154, ClickX + i * (ClickSize + 5), ClickY, 0, 3);
                            g.setColor(12281361);
                            g.drawRect(ClickX + i * (ClickSize + 5) - ClickSize / 2, ClickY - ClickSize / 2, ClickSize, ClickSize);
                            BigImage.Draw(g, ob.Column, ClickX + i * (ClickSize + 5), ClickY, 0, 3);
                        }
                    }
                    // The white frame is drawn after all icons so that it sits on top of the
                    // selected one.
                    g.setColor(16777215);
                    g.drawRect(ClickX + SelectedIndex * (ClickSize + 5) - ClickSize / 2, ClickY - ClickSize / 2, ClickSize, ClickSize);
                }
            }
            catch (System.Exception e)
            {
                SupportClass.WriteLine("e:" + e.ToString());
            }
        }

        public void AddPanelItem(ListItem item)
        {
            ChatMessages.addElement(item);
        }
        public void ClearPanelItems()
        {
            ChatMessages.removeAllElements();
        }

        public void actNPC(int id) {
            // Nothing happens when no NPC with this id is on the map. Otherwise the character
            // walks to it, remembers it as actNPC and sends its id in request 40.
            NonPlayerCharacter np = getNPCNear(id);
            if (np != null) {
                Char.myChar().moveTo(np.x, np.y);
                Char.myChar().actNPC = np;
                GameService.GetInstance().SendShortOp40(np.myInfo.id);
            }
        }
        /// <summary>
        /// Returns null when npcVector holds no NPC with this id. The first match is always taken;
        /// a later match replaces the current one when either its x distance or its y distance
        /// alone is smaller. Example: a best so far at distances (10, 50) is replaced by one at
        /// (20, 5), because 5 &lt; 50.
        /// </summary>
        public NonPlayerCharacter getNPCNear(int id) {
            Char c = Char.myChar();
            int khoangCachX = -1;
            int khoangCachY = -1;
            NonPlayerCharacter rNpc = null;
            for (int i = 0; i < npcVector.size(); i++) {
                NonPlayerCharacter npc = (NonPlayerCharacter) npcVector.elementAt(i);
                if (npc != null && id == npc.myInfo.id) {
                    int kcX = Math.Abs(npc.x - c.x);
                    int kcY = Math.Abs(npc.y - c.y);
                    if (khoangCachX == -1 || kcX  < khoangCachX || kcY < khoangCachY) {
                        khoangCachX = kcX;
                        khoangCachY = kcY;
                        rNpc = npc;
                    }
                }
            }
            return rNpc;
        }
        public static void  chatAlone(string chat)
        {
            // Shows the text as a chat effect over the player's own character, with label leo in
            // brackets in front, for a duration of 1000.
            ChatEff.Add("[" + CString.leo + "] " + chat, 1000, Char.myChar());
        }

        public void moveRegion(int region) {
			// The walk, the request and the wait for the map run on a new thread, so the caller
			// returns at once.
			new SupportClass.ThreadClass(new AnonymousClassRunnable1(region)).Start();
		}

        /// <summary>
        /// The touch-screen images load only when CCanvas.HasPointerEvents is set; otherwise those
        /// fields keep their earlier values. The eye and fire images load in both cases.
        /// </summary>
        public static void loadImage() {
            CCanvas.DebugImage = CCanvas.loadImage("/plus12.png");
            EggImage = CCanvas.loadImage("/trung1.png");
            SelectorImage = CCanvas.loadImage("/u/select.png");
            TextFieldImage = CCanvas.loadImage("/hd/tf.png");
            EffectImage132 = CCanvas.loadImage("/eff/g132.png");
            EffectImage10 = CCanvas.loadImage("/eff/g10.png");
            EffectImage6 = CCanvas.loadImage("/eff/g6.png");
            EffectImage99 = CCanvas.loadImage("/eff/g99.png");
            EffectImage9 = CCanvas.loadImage("/eff/g9.png");
            if (CCanvas.HasPointerEvents)
            {
                ButtonImage = CCanvas.loadImage("/hd/button.png");
                ButtonPressedImage = CCanvas.loadImage("/hd/button2.png");
                CursorImage = CCanvas.loadImage("/hd/hpp.png");
                FrameImage = CCanvas.loadImage("/hd/mpp.png");
                RightImage = CCanvas.loadImage("/hd/right.png");
                RightPressedImage = CCanvas.loadImage("/hd/right2.png");
                skillBarFrame = CCanvas.loadImage("/hd/skill.png");
                LeftButtonImage = CCanvas.loadImage("/hd/btnl.png");
                LeftButtonFocusImage = CCanvas.loadImage("/hd/btnlf.png");

                ArrowImage = CCanvas.loadImage("/hd/arrow.png");
                ArrowPressedImage = CCanvas.loadImage("/hd/arrow2.png");
                ChatImage = CCanvas.loadImage("/hd/chat.png");
                HeaderImage = CCanvas.loadImage("/hd/focus.png");
                BackgroundImage = CCanvas.loadImage("/hd/menu.png");
                TopBarImage = CCanvas.loadImage("/hd/topbar.png");
                TransparentImage = CCanvas.loadImage("/hd/transparent.png");
                MapBorderImage = CCanvas.loadImage("/hd/mapborder.png");
                AnalogBaseImage = CCanvas.loadImage("/hd/analog1.png");
                AnalogStickImage = CCanvas.loadImage("/hd/analog2.png");
            }
            EyeImage = CCanvas.loadImage("/hd/mat.png");
            FireImage = CCanvas.loadImage("/hd/lua.png");
        }

		public static ElementVector<ItemTemplate> FxList = new ElementVector<ItemTemplate>();
		public static ElementVector<FriendEntry> FriendList = new ElementVector<FriendEntry>();
		public static ElementVector<PartyMember> BagItems = new ElementVector<PartyMember>();
		public static ElementVector<PartyMember> NearbyPlayers = new ElementVector<PartyMember>();
		public static ElementVector<NamedCode> PendingInvites = new ElementVector<NamedCode>();
		/// <summary>
		/// Entries holds plain objects; PaintEntryList draws only those that cast to ChatLine.
		/// </summary>
		public static ElementVector<object> Entries = new ElementVector<object>();
		public static ElementVector<NamedCode> PendingRequests = new ElementVector<NamedCode>();
		public static ElementVector<NamedCode> Records = new ElementVector<NamedCode>();
		public static ElementVector<Char> charVector = new ElementVector<Char>();
		public static ElementVector<ItemRoi> itemRoiVector = new ElementVector<ItemRoi>();
		public static ElementVector<ShopItem> ActiveEffects = new ElementVector<ShopItem>();
		public static ElementVector<ItemTemplate> ExtraTemplates = new ElementVector<ItemTemplate>();
		public static ElementVector<Boss> bosses = new ElementVector<Boss>();
		public static ElementVector<BossInfo> bossInfos = new ElementVector<BossInfo>();
		public static ElementVector<NonPlayerCharacter> npcVector = new ElementVector<NonPlayerCharacter>();
		public static ElementVector<NamedRange> Parties = new ElementVector<NamedRange>();
		public static ElementVector<BuffInfo> floatTexts = new ElementVector<BuffInfo>();
		/// <summary>
		/// Row height for PaintEntryList, where it also sets the three-row window height.
		/// </summary>
		public static int CellSize = 28;
		public static int SelectedSlot = 0;

		public static int ScrollItemCount;

		/// <summary>
		/// select indexes mInfo.skills for the skill point methods. CursorRow -1 leaves every
		/// entry-list row unhighlighted.
		/// </summary>
		public static int select = 0;
		public static int CursorRow = -1;

		public static int TabIndex = 0;
		public static int HoverIndex = - 1;

        public static readonly PanelDrawer SkillPanel = new PanelDrawer();
		/// <summary>
		/// The entry list and the countdown dialog share Scroller, and each paint call sets its
		/// window before applying the clip.
		/// </summary>
		public static readonly PanelDrawer Scroller = new PanelDrawer();
        public static readonly TouchKeyMapper TouchMapper = new TouchKeyMapper();
        
		public static bool Flag1 = false;
		public static bool Flag2 = false;
        public static bool AutoSellOn = true;

		public static bool Flag3 = false;
        public static bool Flag4 = true;
        public static bool IsTransitioning = false;
        public static bool Flag5 = false;
        public static bool Flag6;
		public static bool Flag7 = false;
        public static bool Flag8 = false;
        public static bool Flag9 = false;
        public static bool Flag10;
        public static bool Flag11 = false;
        public static bool Flag12 = false;
        public static bool Flag13;
        public static bool Flag14 = false;
        public static bool IsPopupOpen;
        public static bool Flag15 = false;
        public static bool Flag16 = false;
        public static bool Flag17;
        public static bool Flag18;
        public static bool Flag19;
        public static bool Flag20;
        public static bool Flag21;
        public static bool Flag22;
        public static bool Flag23;
        public static bool Flag24;
        public static bool Flag25;
        public static bool HasPetData = false;
        public static bool HasMountData = false;
        public static bool HasTitleData = false;
        public static bool HasFashionData = false;
        public static bool HasEffectData = false;
        public static bool HasSkillData = false;
        public static bool HasQuestData;
        public static bool HasEventData = false;
        public static bool HasRecipeData = false;
        public static bool HasFoodData = false;
        public static bool IsAddingItems = false;
        public static bool IsFilterOpen = false;
        public static bool BonusActive = false;
        public static bool IsListOpen = false;
        public static bool HasBoxData = false;
        public static bool IsCommandOpen = false;
        public static bool IsBagOpen = false;
        public static bool HasTarget = false;
        public static bool Flag26 = false;
        public static bool IsAwaitingReply = false;
        public static bool IsNetworkBusy = false;
        public static bool IsTitleHighlighted = false;
        public static bool IsStepActive = false;
        public static bool IsBusy = false;
        public static bool IsFetchingFirst = false;
        public static bool IsFetchingSecond = false;
        /// <summary>
        /// Set by ShowCountdownDialog and cleared by CloseCountdownDialog; PaintCountdownDialog
        /// draws only while it is set.
        /// </summary>
        public static bool IsScreenLocked = false;
        public static int ActionCode = 0;
        public static int TradeRole = 0;

        public static int SecondaryIndex;
        /// <summary>
        /// Stores the kind passed to ShowCountdownDialog and is sent back with each op 92 request.
        /// </summary>
        public static sbyte DialogType;
        /// <summary>
        /// Filled from stored records in the static constructor; each stays 0 when its record is
        /// missing.
        /// </summary>
        public static byte DataVersion = 0;
        public static byte MapVersion = 0;
        public static byte SkillVersion = 0;
        public static byte ItemVersion = 0;
        public static ElementVector<MapTile> PendingTasksA = new ElementVector<MapTile>();
        public static ElementVector<MapTile> PendingTasksB = new ElementVector<MapTile>();
        public static ElementVector<MapTile> PendingTasksC = new ElementVector<MapTile>();
        public static bool FollowCharacter = false;

        public static bool Flag27 = false;

        static GameScr()
        {
            // Only the first byte of each stored record is used as the version. A record that
            // returns null leaves its version at 0.
            byte[] data1 = Library.Rms.loadRMS("dataVersion");
            byte[] data2 = Library.Rms.loadRMS("mapVersion");
            byte[] data3 = Library.Rms.loadRMS("skillVersion");
            byte[] data4 = Library.Rms.loadRMS("itemVersion");
            if (data1 != null)
            {
                DataVersion = data1[0];
            }
            if (data2 != null)
            {
                MapVersion = data2[0];
            }
            if (data3 != null)
            {
                SkillVersion = data3[0];
            }
            if (data4 != null)
            {
                ItemVersion = data4[0];
            }
            // Three equipped skill slots and five list slots; OnHide sends arrays of these same
            // lengths.
            EquippedSkills = new Skill[3];
            SkillList = new Skill[5];
            ShakeStep = 0;
            labelX = new int[5];
            labelY = new int[5];
            labelTimer = new int[5];
            labelOffset = new int[5];
            labelState = new int[5];
            labels = new string[5];
            // Eight label colours serve five label slots, and labelState -1 below marks a label
            // slot as unused.
            labelColors = new int[8];
            // Two effect slots; -1 marks a free slot (see TrySetEffect).
            effectState = new int[2];
            effectValue = new int[2];
            effectX = new int[2];
            effectY = new int[2];
            for (int i = 0; i < 2; i++)
            {
                effectState[i] = -1;
            }
            for (int i = 0; i < 5; i++)
            {
                labelState[i] = -1;
            }
            // Field initializers run before this body, so these assignments are the values that
            // stand; both match the initializers declared below.
            PopupWidth = 140;
            PopupHeight = 160;
            Columns = 6;
            SecondaryIndex = 0;
            DialogType = 0;
        }
        public static int Columns;
        public static int PopupX;
        public static int PopupY;
        public static int PopupWidth = 140;
        public static int PopupHeight = 160;

        private partial class AnonymousClassRunnable1 : IThreadRunnable
        {
            /// <summary>
            /// The region is captured when the runnable is built, so the thread uses the value
            /// passed to moveRegion.
            /// </summary>
            private int region;

            public AnonymousClassRunnable1(int region)
            {
                this.region = region;
            }

            /// <summary>
            /// Walks to the zone keeper (NPC 13) when it is on this map, asks the server for
            /// zone region and waits until the new zone's map has been read.
            /// </summary>
            public void Run()
            {
                try
                {
                    NonPlayerCharacter npc = GameScr.gI().getNPCNear(13);
                    if (npc != null)
                    {
                        Char.myChar().moveTo(npc.x, npc.y);
                        SupportClass.ThreadClass.Sleep(5L);
                    }
                    // The region is sent with -1 as the second value. waitMap then blocks only
                    // this worker thread, and any exception is printed as a stack trace instead of
                    // ending the program.
                    GameService.GetInstance().SendTwoByteValues(region, -1);
                    MessageHandler.waitMap();
                }
                catch (Exception ex)
                {
                    SupportClass.WriteStackTrace(ex);
                }
            }
        }
    }
}
