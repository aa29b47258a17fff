/*
 * Handles item and menu actions for the game screen, mostly by moving Item objects between the
 * player's bagItems array and staging arrays: UpgradeItem and UpgradeMaterials, CraftIngredients,
 * and the trade arrays OwnTradeItems and aI_Renamed_Field. A moved item keeps its own index, so
 * putting it back writes bagItems[item.index] and the bag slot it came from is nulled while it is
 * staged. Most moves end by clearing left and center and calling BuildSoftKeys, which rebuilds the
 * soft keys from the new state. Many menus are built as an ElementVector of Commands and opened
 * with CCanvas.MenuScreen.Open. Typed numbers come from CCanvas.InputDialog and, after parsing and
 * bounds checks, go to the server through GameService.GetInstance(). Trade uses shared fields:
 * OwnTradeXu and OwnTradeItems go out in SendReadyRequest, and OwnTradeStage, PartnerTradeStage
 * and TradeConfirmTime decide which commands ShowConditionalMenu offers.
 */
using System;
using Char = player.Char;
using Game3;
using model;
using network;
using Auth;
using Library;
using Maps;

namespace screen {
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener {
        /// <summary>
        /// Moves the selected bag item into the refine area. Equipment with lvRequire &gt;= 10 and
        /// info.id &lt; 10 becomes UpgradeItem. Items with info.id 26 or 28 go to UpgradeMaterials.
        /// Anything else gets a dialog. Every item keeps its bag index, so it can go back to
        /// bagItems[item.index].
        /// </summary>
        private void UseSelectedBagItem() {
            // Expects bagItems[select] to hold an item; every branch below reads it without a null
            // check.
            if (Char.myChar().bagItems[select].Eqiup) {
                if (Char.myChar().bagItems[select].info.lvRequire >= 10 && Char.myChar().bagItems[select].info.Kind < 10) {
                    // The tier check runs before UpgradeItem is touched, so a refused item stays
                    // in the bag. For example, level 5 with a required tier of 5 stops here with
                    // dialog eg.
                    if (Char.myChar().bagItems[select].level >= Char.myChar().bagItems[select].GetRequiredTier()) {
                        CCanvas.DialogBox.SetContent(CString.eg, null, new Command(CString.D, 2), null);
                        CCanvas.ActiveDialog = CCanvas.DialogBox;
                        return;
                    }
                    // With no UpgradeItem yet, the selected item moves into it and its bag slot
                    // empties.
                    if (UpgradeItem == null) {
                        UpgradeItem = Char.myChar().bagItems[select];
                        Char.myChar().bagItems[select] = null;
                    } else {
                        // The selected slot is cleared before the old UpgradeItem is written back
                        // at its own index, so the old item returns to the slot it came from, not
                        // to select.
                        Item item = Char.myChar().bagItems[select];
                        Char.myChar().bagItems[select] = null;
                        Char.myChar().bagItems[UpgradeItem.index] = UpgradeItem;
                        UpgradeItem = item;
                    }
                    // Clearing left and center makes BuildSoftKeys compute both keys again from
                    // the changed refine state.
                    this.left = (this.center = null);
                    this.BuildSoftKeys();
                    return;
                }
                // Reached by equipment that fails the lvRequire or Kind test; nothing moves.
                CCanvas.DialogBox.SetContent(CString.ef, null, new Command(CString.D, 2), null);
                CCanvas.ActiveDialog = CCanvas.DialogBox;
                return;
            } else if (Char.myChar().bagItems[select].info.Kind != 26 && Char.myChar().bagItems[select].info.Kind != 28) {
                CCanvas.DialogBox.SetContent(CString.ed, null, new Command(CString.D, 2), null);
                CCanvas.ActiveDialog = CCanvas.DialogBox;
                return;
            }
            // UpgradeMaterials holds at most one Kind 28 item: a new one replaces the one already
            // there, which goes back to its bag index. This branch returns without BuildSoftKeys,
            // because the number of filled slots is unchanged.
            if (Char.myChar().bagItems[select].info.Kind == 28) {
                int i = 0;
                while (i < UpgradeMaterials.Length) {
                    if (UpgradeMaterials[i] != null && UpgradeMaterials[i].info.Kind == 28) {
                        Item item2 = Char.myChar().bagItems[select];
                        Char.myChar().bagItems[select] = null;
                        Char.myChar().bagItems[UpgradeMaterials[i].index] = UpgradeMaterials[i];
                        UpgradeMaterials[i] = item2;
                        return;
                    }
                    i++;
                }
            }
            // Otherwise the item takes the first empty material slot. For example, [A, null, null]
            // puts it at index 1.
            for (int j = 0; j < UpgradeMaterials.Length; j++) {
                if (UpgradeMaterials[j] == null) {
                    UpgradeMaterials[j] = Char.myChar().bagItems[select];
                    Char.myChar().bagItems[select] = null;
                    this.left = (this.center = null);
                    this.BuildSoftKeys();
                    return;
                }
            }
            // Every material slot is full, so dialog ej is shown and the item stays in the bag.
            CCanvas.DialogBox.SetContent(CString.ej, null, new Command(CString.D, 2), null);
            CCanvas.ActiveDialog = CCanvas.DialogBox;
        }

        /// <summary>
        /// Puts bagItems[select] into CraftIngredients[pos]. If the slot is occupied, its item goes
        /// back to the bag at its own index, which is the same swap pattern UseSelectedBagItem uses
        /// for UpgradeItem.
        /// </summary>
        private void SwapItemIntoSlot(int pos) {
            if (CraftIngredients[pos] == null) {
                CraftIngredients[pos] = Char.myChar().bagItems[select];
                Char.myChar().bagItems[select] = null;
            } else {
                Item item = Char.myChar().bagItems[select];
                Char.myChar().bagItems[select] = null;
                Char.myChar().bagItems[CraftIngredients[pos].index] = CraftIngredients[pos];
                CraftIngredients[pos] = item;
            }
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// Chooses the craft slot from the selected item. Equipment with level 0 or below goes to
        /// slot 1, and equipment with a higher level goes to slot 0; for example, level 3 lands in
        /// slot 0. Non-equipment is accepted only with info.index 269, 270 or 271 and goes to slot
        /// 2.
        /// </summary>
        private void ChooseSlotForSelectedItem() {
            if (Char.myChar().bagItems[select].Eqiup) {
                if (Char.myChar().bagItems[select].level <= 0) {
                    this.SwapItemIntoSlot(1);
                    return;
                }
                this.SwapItemIntoSlot(0);
                return;
            } else {
                if (Char.myChar().bagItems[select].info.index != 269 && Char.myChar().bagItems[select].info.index != 270 && Char.myChar().bagItems[select].info.index != 271) {
                    // Any other non-equipment item gets dialog ee and is not moved.
                    CCanvas.DialogBox.SetContent(CString.ee, null, new Command(CString.D, 2), null);
                    CCanvas.ActiveDialog = CCanvas.DialogBox;
                    return;
                }
                this.SwapItemIntoSlot(2);
                return;
            }
        }

        /// <summary>
        /// Expects CraftIngredients[2] to be filled; the item is read before the slot is cleared so
        /// its index is still at hand.
        /// </summary>
        private void ReturnSlotTwoItemToBag() {
            Item item = CraftIngredients[2];
            CraftIngredients[2] = null;
            Char.myChar().bagItems[item.index] = item;
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// Here select indexes CraftIngredients, not the bag; the item returns to the bag slot
        /// stored in its own index.
        /// </summary>
        private void UnequipSelectedSlot() {
            Item item = CraftIngredients[select];
            CraftIngredients[select] = null;
            Char.myChar().bagItems[item.index] = item;
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// The item given by GetItemByTab(10) is written back to the bag at its index while
        /// UpgradeMaterials[select] is emptied.
        /// </summary>
        private void UnequipItemFromPack() {
            Item item = GetItemByTab(10);
            UpgradeMaterials[select] = null;
            Char.myChar().bagItems[item.index] = item;
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// The first command is always present. The second is added at most once, because the loop
        /// breaks at the first filled material, and only when UpgradeItem is set.
        /// </summary>
        private static void ShowRefineMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ag, 111001));
            if (UpgradeItem != null) {
                for (int i = 0; i < UpgradeMaterials.Length; i++) {
                    if (UpgradeMaterials[i] != null) {
                        vt.addElement(new Command(CString.bZ, 110981));
                        break;
                    }
                }
            }
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// leftCommand is already in the list before the loop runs. The loop adds the extra command
        /// only if it reaches the last index without meeting an empty slot. With slots [X, Y,
        /// null], index 2 is empty, so the left field is cleared and no command is added.
        /// </summary>
        private void ShowSlotMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(leftCommand);
            for (int i = 0; i < CraftIngredients.Length; i++) {
                if (CraftIngredients[i] == null) {
                    left = null;
                    break;
                }
                if (i == CraftIngredients.Length - 1) {
                    vt.addElement(new Command(CString.bZ, 140131));
                }
            }
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// fz is always offered. The extra command appears once if any material slot is filled, and
        /// unlike ShowRefineMenu it does not need UpgradeItem.
        /// </summary>
        private void ShowPackMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(fz);
            for (int i = 0; i < UpgradeMaterials.Length; i++) {
                if (UpgradeMaterials[i] != null) {
                    vt.addElement(new Command(CString.bZ, 110981));
                    break;
                }
            }
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// Both commands carry the item as their argument, so the handler for either choice
        /// receives it.
        /// </summary>
        private static void ShowItemConfirmMenu(Item item) {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ap, 110921, (object) item));
            vt.addElement(new Command(CString.aq, 110922, (object) item));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// The cursor row and scroller reset before the mode changes. ActionCode 0 becomes 1, and
        /// any other value becomes 0.
        /// </summary>
        private static void ToggleSelectionMode() {
            CursorRow = 0;
            Scroller.Reset();
            if (ActionCode == 0) {
                ActionCode = 1;
                return;
            }
            ActionCode = 0;
        }

        /// <summary>
        /// Resets the tab, the info flag and the soft keys to LeftCommand and BackCommand, then
        /// runs ClearState and doBanThan in that order.
        /// </summary>
        private void ReloadCharacterScreen() {
            TabIndex = 0;
            ShowItemInfo = false;
            left = this.LeftCommand;
            right = this.BackCommand;
            center = null;
            System.GC.Collect();
            this.ClearState();
            this.doBanThan();
        }

        /// <summary>
        /// Offers two commands, 110851 and 110852, labelled ap and aq.
        /// </summary>
        private static void ShowConfirmMenu2() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ap, 110851));
            vt.addElement(new Command(CString.aq, 110852));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowSecondConfirmMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.bb, 110841));
            vt.addElement(new Command(CString.bc, 110842));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowOkMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ey, 110821));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// The two labels come from the first two entries of CString.hm.
        /// </summary>
        private static void ShowTwoChoiceMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.hm[0], 110811));
            vt.addElement(new Command(CString.hm[1], 110812));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// 110811 puts the skill under the cursor of the skill tab on the number keys 1 to 5 (em,
        /// saved as "KSkill"), 110812 on the on-screen skill bar (SkillList, "OSkill"): in the
        /// first free slot, or in the last one when all are taken; a skill already there stays
        /// where it is. The slots go to the server with -30/-67, which sends them back (-30/-65)
        /// at the next login.
        /// </summary>
        private void AssignSkillSlot(bool keys) {
            // The skill id under select in mInfo.skills is passed through Char.myChar().a; a null
            // result ends the method at the next check.
            player.Skill skill = Char.myChar().a(Char.myChar().mInfo.skills[select]);
            // keys picks the array that is both changed and sent: em when true, SkillList when
            // false.
            player.Skill[] slots = keys ? em : SkillList;
            // Array.IndexOf compares references, so nothing changes and nothing is sent when this
            // same skill object is already in a slot.
            if (skill == null || Array.IndexOf(slots, skill) >= 0) {
                return;
            }
            int i = Array.IndexOf(slots, null);
            // The first empty slot is used. When none is empty the last slot is overwritten; for
            // example, with five full slots [A,B,C,D,E] the new skill replaces E.
            slots[(i < 0) ? slots.Length - 1 : i] = skill;
            byte[] ids = new byte[slots.Length];
            for (i = 0; i < slots.Length; i++) {
                // Each slot becomes one byte, in slot order, with 255 standing for an empty slot.
                ids[i] = (slots[i] == null) ? (byte) 255 : (byte) slots[i].info.id;
            }
            GameService.GetInstance().SendFileData(keys ? "KSkill" : "OSkill", ids, 0);
        }

        /// <summary>
        /// url goes to two of the five commands as their argument; the others carry none.
        /// </summary>
        private static void ShowFriendOptionsMenu(string url) {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.gr[0], 110801));
            vt.addElement(new Command(CString.gr[1], 110802));
            vt.addElement(new Command(CString.gr[2], 110803, (object) url));
            vt.addElement(new Command(CString.fV[7], 12002, (object) url));
            vt.addElement(new Command(CString.fV[6], 110804));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowTwoChoiceMenuB() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.bb, 140011));
            vt.addElement(new Command(CString.bc, 140012));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// The confirm command carries url; the other command has id 1 and no argument.
        /// </summary>
        private static void ShowInvitePrompt(string url) {
            CCanvas.ShowMenuDialog(CString.gx, new Command(CString.ae, 1107921, (object) url), new Command(CString.ar, 1));
        }

        private static void ShowSelectedModelMenu() {
            // Reads PendingInvites at CursorRow without a bounds check, so CursorRow must point at
            // an existing entry.
            NamedCode entry = PendingInvites.elementAt(CursorRow);
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.fV[6], 1108041, (object) entry.Name));
            vt.addElement(new Command(CString.at, 12002, (object) entry.Name));
            // An entry with Code 4 gets two commands, bf and bg; any other code gets three, gu, x
            // and S. All of them carry the entry name.
            if (entry.Code == 4) {
                vt.addElement(new Command(CString.bf, 1107931, (object) entry.Name));
                vt.addElement(new Command(CString.bg, 1107932, (object) entry.Name));
            } else {
                vt.addElement(new Command(CString.gu, 110791, (object) entry.Name));
                vt.addElement(new Command(CString.x, 14020, (object) entry.Name));
                vt.addElement(new Command(CString.S, 110792, (object) entry.Name));
            }
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// Only runs when CursorRow is inside Entries. A null entry sends the fixed placeholder
        /// text instead of a name. Any exception, such as a failed cast to ChatLine, is swallowed,
        /// and ClearState is then skipped.
        /// </summary>
        private void SendSelectedEntry(sbyte w) {
            if (CursorRow >= 0 && CursorRow < Entries.size()) {
                try {
                    ChatLine line;
                    string text;
                    if ((line = (ChatLine) Entries.elementAt(CursorRow)) != null) {
                        text = line.name;
                    } else {
                        text = "raned=null";
                    }
                    // w is widened from sbyte to short, so negative codes keep their sign.
                    GameService.GetInstance().SendShortAndStringOp92((short) w, text);
                    this.ClearState();
                } catch (Exception) {}
            }
        }

        /// <summary>
        /// The same Entries list is cast to TextRecord here, and there is no catch, so an entry of
        /// another type throws.
        /// </summary>
        private static void SendSelectedIdRequest() {
            if (CursorRow < 0 || CursorRow >= Entries.size()) {
                return;
            }
            GameService.GetInstance().SendByteOp100(((TextRecord) Entries.elementAt(CursorRow)).Id);
        }

        /// <summary>
        /// Builds the same first entries as ShowSelectedModelMenu, but from Records and with other
        /// command ids, and with no branch on Code.
        /// </summary>
        private static void ShowTradeOptionsMenu() {
            NamedCode entry = Records.elementAt(CursorRow);
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.fV[6], 1108041, (object) entry.Name));
            vt.addElement(new Command(CString.at, 12002, (object) entry.Name));
            vt.addElement(new Command(CString.gu, 11076, (object) entry.Name));
            vt.addElement(new Command(CString.x, 14020, (object) entry.Name));
            vt.addElement(new Command(CString.S, 11077, (object) entry.Name));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowConfirmPrompt(string url) {
            CCanvas.ShowMenuDialog(CString.gx, new Command(CString.ae, 110771, (object) url), new Command(CString.ar, 1));
        }

        /// <summary>
        /// Closes the text dialog state: the open flag, the subtitle, the chat lines and the center
        /// key, then ClearState.
        /// </summary>
        private void ClearPendingSelection() {
            IsDialogOpen = false;
            Subtitle = null;
            ChatLines = null;
            center = null;
            this.ClearState();
        }

        /// <summary>
        /// Sends text with w through NinjaUtil.SendSms, then resets the same dialog fields as
        /// ClearPendingSelection.
        /// </summary>
        private void ApplyUtilityAction(short w, string text) {
            NinjaUtil.SendSms(text, w);
            IsDialogOpen = false;
            Subtitle = null;
            ChatLines = null;
            center = null;
            this.ClearState();
        }

        private static void ShowThreeOptionMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.al, 110721));
            vt.addElement(new Command(CString.am, 110722));
            vt.addElement(new Command(CString.an, 110723));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// member.IsNew chooses the second command: ge for a new member, gd otherwise.
        /// </summary>
        private static void ShowStatusMenu(PartyMember member) {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.gb, 110701));
            if (!member.IsNew) {
                vt.addElement(new Command(CString.gd, 110702));
            } else {
                vt.addElement(new Command(CString.ge, 110703));
            }
            CCanvas.MenuScreen.Open(vt);
        }

        private void ClearPendingSelectionAndRefresh() {
            IsDialogOpen = false;
            Subtitle = null;
            ChatLines = null;
            center = null;
            this.ClearState();
        }

        /// <summary>
        /// Passes content to NinjaUtil.Ignore before the usual dialog reset.
        /// </summary>
        private void ApplyUtilityText(string content) {
            NinjaUtil.Ignore(content);
            IsDialogOpen = false;
            Subtitle = null;
            ChatLines = null;
            center = null;
            this.ClearState();
        }

        /// <summary>
        /// UpgradeItem, the whole UpgradeMaterials array and BonusActive go out in one request
        /// after the input dialog is reset.
        /// </summary>
        private static void SubmitCurrentTrade() {
            CCanvas.ResetDialogInput();
            GameService.GetInstance().SendItemWithListAndFlag(UpgradeItem, UpgradeMaterials, BonusActive);
        }

        /// <summary>
        /// Sends the item's bag index with the amount.
        /// </summary>
        private static void ConfirmDropItem(Item item, int amount) {
            CCanvas.ResetDialogInput();
            GameService.GetInstance().SendByteAndOptionalInt(item.index, amount);
        }

        // The amount the sell confirm (11058) sends: the typed count or the whole stack.
        private static int SellAmount;

        private static void SendTransferRequest(Item item) {
            CCanvas.ResetDialogInput();
            GameService.GetInstance().SendItemIndexOp22(item);
        }

        /// <summary>
        /// Sets SellAmount to the full stack before the confirm dialog; a stack of 12 sells 12.
        /// </summary>
        private static void ConfirmSellAll(Item item) {
            SellAmount = item.numb;
            CCanvas.ShowMenuDialog(CString.eD, new Command(CString.ae, 11058, (object) item), new Command(CString.ar, 1));
        }

        /// <summary>
        /// doBanThan runs only when CurrentPlayer is the player's own character.
        /// </summary>
        private void ReloadAfterSelection() {
            TabIndex = 0;
            ShowItemInfo = false;
            this.ClearState();
            if (CurrentPlayer.playerId == Char.myChar().playerId) {
                this.doBanThan();
            }
        }

        /// <summary>
        /// The bounds check keeps a stale cycleIndex from indexing past SkillList.
        /// </summary>
        private void UseSelectedSkill() {
            if (cycleIndex >= 0 && cycleIndex < SkillList.Length) {
                this.useSkill(SkillList[cycleIndex], false);
            }
        }

        /// <summary>
        /// Blank input returns without resetting, so the dialog stays open. Non-numeric input,
        /// including numbers too large for Int32 that make Parse throw, and values of 0 or below
        /// reset the dialog. A count above the stack shows eN and keeps the input. With numb 10,
        /// "4" sets SellAmount to 4 and "11" is refused.
        /// </summary>
        private static void PromptItemQuantity(Item item) {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals("")) {
                return;
            }
            int num;
            try {
                num = Int32.Parse(text);
            } catch (Exception) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num <= 0) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num > item.numb) {
                CCanvas.ShowMessage(CString.eN);
                return;
            }
            CCanvas.ResetDialogInput();
            SellAmount = num;
            CCanvas.ShowMenuDialog(CString.eD, new Command(CString.ae, 11058, (object) item), new Command(CString.ar, 1));
        }

        /// <summary>
        /// Unlike PromptItemQuantity, blank input opens dialog eI, and the count is not compared
        /// with item.numb before it is sent.
        /// </summary>
        private static void PromptTransferItem(Item item) {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals("")) {
                CCanvas.DialogBox.SetContent(CString.eI, null, new Command(CString.D, 1), null);
                CCanvas.ActiveDialog = CCanvas.DialogBox;
                return;
            }
            int num;
            try {
                num = Int32.Parse(text);
            } catch (Exception) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num <= 0) {
                CCanvas.ResetDialogInput();
                return;
            }
            // Sends the item's KindCode, its index and the parsed count.
            GameService.GetInstance().SendByteByteOptionalShort(item.KindCode, item.index, num);
            CCanvas.ResetDialogInput();
        }

        private void RefreshAreaAndRequest() {
            // select is read before ClearState runs, and the saved value is what goes into
            // LastZoneIndex.
            int num = select;
            this.ClearState();
            LastZoneIndex = num;
            GameService.GetInstance().SendEmptyOp36();
        }

        /// <summary>
        /// Starts at element 1 because element 0 of fH[3] is the label ProcessSelectedGift uses to
        /// open this choice. Every other label becomes a command carrying the item.
        /// </summary>
        private static void ShowItemSubMenu(Item item)
        {
            ElementVector<Command> vt = new ElementVector<Command>();
            for (int i = 1; i < CString.fH[3].Length; i++)
            {
                vt.addElement(new Command(CString.fH[3][i], 110531, (object) item));
            }
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowToggleMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            // Each label gets the M or N suffix from the matching MenuController flag, so the text
            // shows the current state of that toggle.
            vt.addElement(new Command(CString.gG + (MenuController.IsWorldChatOff ? CString.M : CString.N), 120061));
            vt.addElement(new Command(CString.gH + (MenuController.IsPrivateChatOff ? CString.M : CString.N), 120062));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// Each MenuItems entry becomes a command whose argument is its list position i, followed
        /// by two fixed commands. IsListMenuOpen is set after the menu opens.
        /// </summary>
        private static void ShowListMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            for (int i = 0; i < MenuController.GetInstance().MenuItems.size(); i++) {
                ChatLog log = MenuController.GetInstance().MenuItems.elementAt(i);
                vt.addElement(new Command(log.Name, 12001, (object) i));
            }
            vt.addElement(new Command(CString.hk, 12006));
            vt.addElement(new Command(CString.hl, 12008));
            CCanvas.MenuScreen.Open(vt);
            IsListMenuOpen = true;
        }

        /// <summary>
        /// Opens the detail popup for the selected ChatLog with a 175 by 200 popup.
        /// </summary>
        private void ShowAlertDetail() {
            ChatLog log = MenuController.GetInstance().GetSelected();
            IsDialogOpen = true;
            DialogVisible = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            // Without pointer input, a popup less than 40 pixels from the bottom is moved up 52;
            // for example, ScreenHeight 320 and DetailY 290 leave 30, so DetailY becomes 238.
            if (CCanvas.ScreenHeight - this.DetailY < 40 && !CCanvas.HasPointerEvents) {
                this.DetailY -= 52;
            }
            right = new Command(CString.D, 11066);
            left = (center = null);
            // Pointer devices get a left command (12005). Other devices open the chat input at
            // once through ShowStatusMessage.
            if (!CCanvas.HasPointerEvents) {
                this.ShowStatusMessage();
            } else {
                left = new Command(CString.at, 12005);
            }
            // Only a log with Id 2 gets the center command, which carries the log itself.
            if (log.Id == 2) {
                center = new Command(CString.E, 120051, (object) log);
            }
            ChatScreen.GetInstance().MenuCommand = null;
            Subtitle = log.Name;
            ChatLines = log.Lines;
            // Showing the log clears its label. Id 1 also clears IsNarrowLayout and Id 4 clears
            // IsWideLayout, before the view scrolls to the last line.
            MenuController.GetInstance().RemoveLabel(log.Name);
            if (log.Id == 1) {
                MenuController.IsNarrowLayout = false;
            }
            if (log.Id == 4) {
                MenuController.IsWideLayout = false;
            }
            this.ScrollChatToBottom();
        }

        /// <summary>
        /// Ids 0, 1, 3 and 4 open the chat screen with a fixed title from gC, gD, gE or gF. Id 2
        /// uses the log's own name, and any other id opens nothing.
        /// </summary>
        private void ShowStatusMessage() {
            ChatLog log = MenuController.GetInstance().GetSelected();
            if (log.Id == 0) {
                ChatScreen.GetInstance().Open(CString.gC[0]);
            }
            if (log.Id == 1) {
                ChatScreen.GetInstance().Open(CString.gD[0]);
            }
            if (log.Id == 2) {
                ChatScreen.GetInstance().Open(log.Name);
            }
            if (log.Id == 3) {
                ChatScreen.GetInstance().Open(CString.gE[0]);
            }
            if (log.Id == 4) {
                ChatScreen.GetInstance().Open(CString.gF[0]);
            }
        }

        private void OpenPlatformUrl() {
            GameMidlet.Instance.platformRequest(LinkUrl);
        }

        /// <summary>
        /// Sends the current bag index select after the input dialog is reset.
        /// </summary>
        private static void SendSelectedItemAction() {
            CCanvas.ResetDialogInput();
            GameService.GetInstance().UseBagPotion(select);
        }

        private static void SendPrimaryRequest() {
            GameService.GetInstance().SendEmptyOpMinus106();
        }

        private static void SendSecondaryRequest() {
            GameService.GetInstance().SendEmptyOpMinus88();
        }

        private static void SendResetRequest() {
            // CursorRow goes back to 0 before the request, so the list that follows is read from
            // its top.
            CursorRow = 0;
            GameService.GetInstance().SendEmptyOpMinus77();
        }

        private static void SendSelectedEntryRequest() {
            // Both the bounds check and the null check must pass before a name is sent.
            if (CursorRow < 0 || CursorRow >= NearbyPlayers.size()) {
                return;
            }
            PartyMember member;
            if ((member = NearbyPlayers.elementAt(CursorRow)) != null) {
                GameService.GetInstance().SendStringOp23(member.Name);
            }
        }

        /// <summary>
        /// Maps menu choice to the byte sent: 1 sends 0, 2 sends 1 and 3 sends 3. Any other n sends
        /// nothing.
        /// </summary>
        private static void SendModeRequest(int n) {
            switch (n) {
            default:
                break;
            case 1:
                GameService.GetInstance().SendByteOpMinus93(0);
                break;
            case 2:
                GameService.GetInstance().SendByteOpMinus93(1);
                break;
            case 3:
                GameService.GetInstance().SendByteOpMinus93(3);
                break;
            }
        }

        /// <summary>
        /// Checks the typed amount against xu, the coins carried. Zero xu always fails, and so does
        /// an amount above xu. For example, xu 500 and input 600 show eL, and the input is not
        /// reset.
        /// </summary>
        private static void SendXuDepositRequest() {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals("")) {
                CCanvas.ResetDialogInput();
                return;
            }
            int num;
            try {
                num = Int32.Parse(text);
            } catch (Exception) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num <= 0) {
                CCanvas.ResetDialogInput();
                return;
            }
            // The int amount is widened to long before it is compared with xu.
            if (Char.myChar().xu != 0L && (long) num <= Char.myChar().xu) {
                GameService.GetInstance().SendIntOpMinus105(num);
                CCanvas.ResetDialogInput();
                return;
            }
            CCanvas.ShowMessage(CString.eL);
        }

        /// <summary>
        /// This only moves coins locally from xu into OwnTradeXu, and sends nothing. The total
        /// reaches the server later, in SendReadyRequest. For example, xu 500 and input 200 leave
        /// xu 300 and add 200 to OwnTradeXu.
        /// </summary>
        private void DepositXu() {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals("")) {
                CCanvas.ResetDialogInput();
                return;
            }
            int num;
            try {
                num = Int32.Parse(text);
            } catch (Exception) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num <= 0) {
                CCanvas.ResetDialogInput();
                return;
            }
            // Uses the same bounds test as SendXuDepositRequest. On failure it shows eK and keeps
            // the input.
            if (Char.myChar().xu != 0L && (long) num <= Char.myChar().xu) {
                OwnTradeXu += num;
                Char.myChar().xu -= num;
                CCanvas.ResetDialogInput();
                return;
            }
            CCanvas.ShowMessage(CString.eK);
        }

        /// <summary>
        /// Mirrors SendXuDepositRequest, but it checks against xuGui and shows eM when the amount
        /// is over that balance.
        /// </summary>
        private static void WithdrawXuGui() {
            string text = CCanvas.InputDialog.Field.Text;
            if (text.Trim().Equals("")) {
                CCanvas.ResetDialogInput();
                return;
            }
            int num;
            try {
                num = Int32.Parse(text);
            } catch (Exception) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (num <= 0) {
                CCanvas.ResetDialogInput();
                return;
            }
            if (Char.myChar().xuGui != 0L && (long) num <= Char.myChar().xuGui) {
                GameService.GetInstance().SendIntOpMinus104(num);
                CCanvas.ResetDialogInput();
                return;
            }
            CCanvas.ShowMessage(CString.eM);
        }

        private static void ShowSettingsMenu2() {
            ElementVector<Command> vt = new ElementVector<Command>();
            // The labels are gk[0], gk[1] and gk[3]; gk[2] is not offered.
            vt.addElement(new Command(CString.gk[0], 11000651));
            vt.addElement(new Command(CString.gk[1], 11000652));
            vt.addElement(new Command(CString.gk[3], 11000653));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// Lists gl entries in the order 6, 3, 1, 2, 0, each with its own command id.
        /// </summary>
        private static void doTinhNang() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.gl[6], 1100067));
            vt.addElement(new Command(CString.gl[3], 1100062));
            vt.addElement(new Command(CString.gl[1], 1100063));
            vt.addElement(new Command(CString.gl[2], 1100064));
            vt.addElement(new Command(CString.gl[0], 1100065));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// UpdateFrame runs before the command, and an unset right key does nothing.
        /// </summary>
        private void RunRightCommand() {
            this.UpdateFrame();
            if (right != null) {
                right.Perform();
            }
        }

        private void RunLeftCommand() {
            this.UpdateFrame();
            if (left != null) {
                left.Perform();
            }
        }

        private void RunCharacterAction(int n) {
            // Only acts when actChar is set and actChar.v2() is false. Each case from 1 to 10
            // sends one request or runs one local action for that target, and any other n does
            // nothing.
            if (Char.myChar().actChar != null && !Char.myChar().actChar.v2()) {
                switch (n) {
                default:
                    return;
                case 1:
                    GameService.GetInstance().SendStringOp79(Char.myChar().actChar.name);
                    return;
                case 2:
                    GameService.GetInstance().SendIntOp43(Char.myChar().actChar.playerId);
                    return;
                case 3:
                    GameService.GetInstance().SendIntOp65(Char.myChar().actChar.playerId);
                    return;
                case 4:
                    GameService.GetInstance().SendIntOp68(Char.myChar().actChar.playerId);
                    return;
                case 5:
                    this.UseSkillOnTarget(Char.myChar().actChar.playerId);
                    return;
                case 6:
                    GameService.GetInstance().SendStringOp59(Char.myChar().actChar.name);
                    return;
                case 7:
                    GameService.GetInstance().SendStringAndByteOp93(Char.myChar().actChar.name, 0);
                    // Case 7 is the only one that also runs ClearState after sending.
                    gI().ClearState();
                    return;
                case 8:
                    GameService.GetInstance().SendIntOpMinus63(Char.myChar().actChar.playerId);
                    return;
                case 9:
                    GameService.GetInstance().SendIntOpMinus61(Char.myChar().actChar.playerId);
                    return;
                case 10:
                    // Toggles the flag and records the current target's playerId alongside it.
                    Char.isFollowing = !Char.isFollowing;
                    Char.followTargetId = Char.myChar().actChar.playerId;
                    return;
                }
            }
        }

        public void UseSkillOnTarget(int n) {
            // Ticks count 100 ns units, so dividing by 10000 gives milliseconds. The server
            // request is throttled to one per 500 ms: with the last send at 1000 and now at 1400,
            // the 400 ms gap is not over 500, so nothing is sent.
            if ((DateTime.Now.Ticks - 621355968000000000L) / 10000L - lastSkillRequestTime > 500L) {
                GameService.GetInstance().SendIntOpMinus79(n);
                lastSkillRequestTime = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
            }
            // The local useSkill runs even when the request was throttled. Tile flag bit 2 at the
            // character's pixel picks argument 0, and without it the argument is 1.
            if ((TileMap.GetFlagsAtPixel(Char.myChar().x, Char.myChar().y) & 2) == 2) {
                Char.myChar().useSkill(ChatBoxes[49], 0);
                return;
            }
            Char.myChar().useSkill(ChatBoxes[49], 1);
        }

        /// <summary>
        /// Resets the menu controller, closes the session, stops all music and sets the AppState
        /// fields. Elapsed is set 1000 ms past the current millisecond count.
        /// </summary>
        private static void ForceLogout() {
            CCanvas.ShowDefaultMessage();
            MenuController.GetInstance();
            MenuController.Reset();
            Session_ME.GetInstance().close();
            Music.stopAll();
            AppState.Score = 9999;
            AppState.Elapsed = (DateTime.Now.Ticks - 621355968000000000L) / 10000L + 1000L;
            AppState.Paused = true;
        }

        private static void ShowExitConfirm() {
            // The confirm command is 1100041; the other command has id 1.
            CCanvas.ShowMenuDialog(CString.bA, new Command(CString.ae, 1100041), new Command(CString.ar, 1));
        }

        /// <summary>
        /// Uses fY entries 1 to 3; entry 0 is not offered.
        /// </summary>
        private static void ShowHelpMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.fY[1], 110381));
            vt.addElement(new Command(CString.fY[2], 110382));
            vt.addElement(new Command(CString.fY[3], 110383));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void SendRefreshRequest() {
            GameService.GetInstance().SendEmptyOpMinus107();
        }

        /// <summary>
        /// select indexes OwnTradeItems here; the item returns to the bag at its own index.
        /// </summary>
        private void RestoreSelectedItem() {
            Item item = OwnTradeItems[select];
            OwnTradeItems[select] = null;
            Char.myChar().bagItems[item.index] = item;
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// After the pending item returns to the bag, aA_Renamed_Field is emptied in place, but
        /// only when neither IsMenuOpen nor IsPanelOpen is set and the array exists.
        /// </summary>
        private void RestorePendingItem() {
            Item item = aI_Renamed_Field;
            Char.myChar().bagItems[item.index] = item;
            aI_Renamed_Field = null;
            if (!IsMenuOpen && !IsPanelOpen && aA_Renamed_Field != null) {
                for (int i = 0; i < aA_Renamed_Field.Length; i++) {
                    aA_Renamed_Field[i] = null;
                }
            }
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// Expects UpgradeItem to be set; it returns to its bag index and the refine slot is
        /// emptied.
        /// </summary>
        private void RestoreCurrentItem() {
            Item item = UpgradeItem;
            Char.myChar().bagItems[item.index] = item;
            UpgradeItem = null;
            left = center = null;
            BuildSoftKeys();
        }

        private void RestoreSlotItem() {
            Item item = CraftIngredients[select];
            Char.myChar().bagItems[item.index] = item;
            CraftIngredients[select] = null;
            left = center = null;
            BuildSoftKeys();
        }

        /// <summary>
        /// Marks this side as stage 2 after sending the request. The notice shows only when both
        /// sides have reached stage 2.
        /// </summary>
        private void ConfirmReadyState() {
            GameService.GetInstance().SendEmptyOp46();
            OwnTradeStage = 2;
            if (gI().OwnTradeStage >= 2 && gI().PartnerTradeStage >= 2) {
                Notice.ShowDefault();
            }
        }

        private void SendReadyRequest() {
            // OwnTradeXu and the trade items go out together before this side is marked ready,
            // state 1. The left key then becomes the confirm command.
            GameService.GetInstance().SendIntAndItemIndexes((int) OwnTradeXu, OwnTradeItems);
            OwnTradeStage = 1;
            if (gI().OwnTradeStage == 1 && gI().PartnerTradeStage == 1) {
                // When both sides are at OwnTradeStage 1, TradeConfirmTime is set to the current Unix second
                // plus 5. ShowConditionalMenu holds back the confirm command until that time has
                // passed.
                gI().TradeConfirmTime = (int) ((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L + 5L);
            }
            // fy is also the command ShowConditionalMenu offers once the timer passes, so the left
            // key and the menu point to the same step.
            left = this.fy;
        }

        /// <summary>
        /// Passes the trade slot's item to SelectItem with tab 3.
        /// </summary>
        private void StashSelectedItem() {
            Item item = OwnTradeItems[select];
            this.SelectItem(3, item);
        }

        private void MoveItemToStorage() {
            // Items with IsPreview cannot be traded. Others fill the first free OwnTradeItems
            // slot. When all slots are full, dialog ei is shown.
            if (Char.myChar().bagItems[select].IsPreview) {
                CCanvas.DialogBox.SetContent(CString.ea, null, new Command(CString.D, 2), null);
                CCanvas.ActiveDialog = CCanvas.DialogBox;
                return;
            }
            for (int i = 0; i < OwnTradeItems.Length; i++) {
                if (OwnTradeItems[i] == null) {
                    OwnTradeItems[i] = Char.myChar().bagItems[select];
                    Char.myChar().bagItems[select] = null;
                    left = center = null;
                    BuildSoftKeys();
                    return;
                }
            }
            CCanvas.DialogBox.SetContent(CString.ei, null, new Command(CString.D, 2), null);
            CCanvas.ActiveDialog = CCanvas.DialogBox;
        }

        /// <summary>
        /// Offers centerCommand followed by ConfirmCommand.
        /// </summary>
        private void ShowPairMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(this.centerCommand);
            vt.addElement(this.ConfirmCommand);
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// thirdCommand is always listed. Stage 0 adds centerCommand. Stage 1 adds fy only when the
        /// partner is past stage 0 and TradeConfirmTime has passed: with a TradeConfirmTime of
        /// 1005, second 1003 leaves 2 and fy is held back, while second 1005 leaves 0 and fy is
        /// shown.
        /// </summary>
        private void ShowConditionalMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(this.thirdCommand);
            if (OwnTradeStage == 0) {
                vt.addElement(this.centerCommand);
            } else if (OwnTradeStage == 1 && PartnerTradeStage > 0 && TradeConfirmTime - (DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L <= 0L) {
                vt.addElement(this.fy);
            }
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// item and item2 refer to the same object. Any exception in the checks or menus below is
        /// swallowed.
        /// </summary>
        private static void ProcessSelectedGift() {
            try {
                Item item = GetItemByTab(3);
                Item item2 = item;
                // gtinh 2 fits any character. Any other gtinh must equal sex. The level check
                // comes only after this test passes.
                if (item.info.gtinh != 2 && item2.info.gtinh != Char.myChar().sex) {
                    CCanvas.DialogBox.SetContent(CString.fa, null, new Command(CString.D, 1), null);
                    CCanvas.ActiveDialog = CCanvas.DialogBox;
                } else if (item2.info.lvRequire > Char.myChar().level) {
                    CCanvas.DialogBox.SetContent(CString.fc, null, new Command(CString.D, 1), null);
                    CCanvas.ActiveDialog = CCanvas.DialogBox;
                } else {
                    // Equipment or special-group items that are not previews go to the confirm
                    // dialog (11051). Preview items fall through to the index checks below.
                    if (item2.Eqiup || item2.IsSpecialGroup()) {
                        if (!item2.IsPreview) {
                            CCanvas.ShowMenuDialog(CString.eC, new Command(CString.ae, 11051, (object) null), new Command(CString.ar, 1));
                            return;
                        }
                    }
                    // Index 35 or 37 opens a choice menu, and 514 or 515 opens a two-field text
                    // dialog whose commands go to CCanvas.instance. Any other item is used
                    // directly by its bag index.
                    if (item2.info.index != 35 && item2.info.index != 37) {
                        if (item2.info.index == 514) {
                            CCanvas.TextDialog.SetTitles("Đến: ", "Lời chúc: ");
                            CCanvas.TextDialog.Setup("Chúc tết", new Command(CString.D, (IActionListener) CCanvas.instance, 8882, (object) null), new Command("Gửi", (IActionListener) CCanvas.instance, 1608, (object) null), 0, 0);
                        } else if (item2.info.index == 515) {
                            CCanvas.TextDialog.SetTitles("Đến: ", "Lời chúc: ");
                            CCanvas.TextDialog.Setup("Chúc tết", new Command(CString.D, (IActionListener) CCanvas.instance, 8882, (object) null), new Command("Gử\u00ADi", (IActionListener) CCanvas.instance, 16081, (object) null), 0, 0);
                        } else {
                            GameService.GetInstance().UseBagPotion(select);
                        }
                    } else {
                        ElementVector<Command> vt = new ElementVector<Command>();
                        // The first three fH groups give commands carrying the item. fH[3][0]
                        // leads on to ShowItemSubMenu's choices (11053), and fH[4][0] carries no
                        // argument.
                        for (int i = 0; i < 3; i++) {
                            vt.addElement(new Command(CString.fH[i][0], 11052, (object) item2));
                        }
                        vt.addElement(new Command(CString.fH[3][0], 11053, (object) item2));
                        vt.addElement(new Command(CString.fH[4][0], 11054));
                        CCanvas.MenuScreen.Open(vt);
                    }
                }
            } catch (Exception) {
            }
        }

        private static void PromptSplitStack() {
            // Splitting needs a stack of more than one. The command carries select as a string for
            // the input handler.
            if (Char.myChar().bagItems[select] != null && Char.myChar().bagItems[select].numb > 1) {
                CCanvas.InputDialog.Show(CString.hf, new Command(CString.au, (IActionListener) CCanvas.instance, 88835, (object) Convert.ToString(select)), 1);
            }
        }

        private static void RequestSelectedItemAction() {
            if (Char.myChar().bagItems[select] != null) {
                // Items with IsPreview show a banner instead of sending the request.
                if (Char.myChar().bagItems[select].IsPreview) {
                    ScrollBanner.Show(CString.fO);
                    return;
                }
                GameService.GetInstance().SendByteOpMinus12(select);
            }
        }

        private void ShowSelectedItemMenu() {
            // Works only while the focus is inside the tab (FocusDepth 1). The left key
            // is offered only on high-resolution screens.
            if (FocusDepth == 1) {
                Item item = GetItemByTab(3);
                if (CCanvas.IsHighResolution) {
                    this.ShowItemMenu(3, item, dropCommand, null);
                    return;
                }
                this.ShowItemMenu(3, item, null, null);
            }
        }

        /// <summary>
        /// The drop, use and last commands are always present; split is added only for stacks
        /// larger than one.
        /// </summary>
        private void ShowItemActionMenu() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(this.dropCommand);
            vt.addElement(this.useCommand);
            if (Char.myChar().bagItems[select] != null && Char.myChar().bagItems[select].numb > 1) {
                vt.addElement(this.splitCommand);
            }
            vt.addElement(new Command(CString.aa, 110221));
            CCanvas.MenuScreen.Open(vt);
        }

        /// <summary>
        /// Each reply menu offers the ap and aq labels with its own pair of command ids.
        /// </summary>
        private static void ShowReplyMenuA() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ap, 140221));
            vt.addElement(new Command(CString.aq, 140222));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowReplyMenuB() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ap, 110201));
            vt.addElement(new Command(CString.aq, 110202));
            CCanvas.MenuScreen.Open(vt);
        }

        private static void ShowReplyMenuC() {
            ElementVector<Command> vt = new ElementVector<Command>();
            vt.addElement(new Command(CString.ap, 110181));
            vt.addElement(new Command(CString.aq, 110182));
            CCanvas.MenuScreen.Open(vt);
        }
    }
}
