/*
 * Maps command action ids to GameScr handlers and GameService requests; a command fired without
 * its own listener arrives in DispatchCommand, whose switch runs one handler per id. Many handlers
 * read the shared select cursor or CursorRow to choose a slot or row, so these must be set before
 * the command fires. The payload p is cast to the type its id expects (string, Item, PartyMember,
 * ChatLog or int), so a command must carry the matching object. Sub-menu ids are mostly the parent
 * id times ten plus an entry number, as 110001 under 11000.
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
		/// Runs the action of a command built without a listener (Command.Perform). Each id calls
		/// the helper that carries it out; ids the screen does not know do nothing.
		/// </summary>
		public void  DispatchCommand(int idAction, Object p)
		{
			// A payload of the wrong type makes a cast throw InvalidCastException out of this
			// method, since nothing here catches it.
			switch (idAction)
			{
			// Dialog keys: 1 and 2 close the dialog, 3 closes the message popup.
			case 1:
			case 2:
				CCanvas.ResetDialogInput();
				break;
			case 3:
				ClearMessage();
				break;

			// Main menu (11000) and its entries.
			case 11000:
				doMenu();
				break;
			// Main menu entries are 11000 times ten plus a digit, and their own entries repeat the
			// rule, as 1100041 under 110004.
			case 110001:
				doBanThan();
				break;
			case 110002:
				ShowMapIfNeeded();
				break;
			case 110003:
				doTongHop();
				break;
			case 110004:
				ShowExitConfirm();
				break;
			case 1100041:
				ForceLogout();
				break;
			case 110006:
				doTinhNang();
				break;
			case 110016:
				RefreshAreaAndRequest();
				break;
			case 11067:
				// The select cursor is passed as is to moveRegion.
				moveRegion(select);
				break;
			case 1100181:
				CCanvas.SecondaryScreen.show();
				break;
			case 110018:
				ShowListMenu();
				break;
			case 1100011:
				// Ids 1100011 to 1100016 open panels 0 to 5, the panel being the id minus 1100011.
				OpenOwnPanel(0);
				break;
			case 1100012:
				OpenOwnPanel(1);
				break;
			case 1100013:
				OpenOwnPanel(2);
				break;
			case 1100014:
				OpenOwnPanel(3);
				break;
			case 1100015:
				OpenOwnPanel(4);
				break;
			case 1100016:
				OpenOwnPanel(5);
				break;
			case 1100032:
				ShowChoiceScreen();
				break;
			case 110019:
				ToggleTabIndex();
				break;
			case 1100033:
				StartTrade();
				break;
			case 1100034:
				ShowAmountInput();
				break;
			case 1701:
				ShowAmountInput();
				break;
			case 1702:
				SendDialogClose();
				break;
			case 11021:
				ClearState();
				break;
			case 11025:
				UpdateFrame();
				break;
			case 11060:
				ReloadAfterSelection();
				break;
			case 11086:
				ReloadCharacterScreen();
				break;

			// Reply menus of the paired soft keys.
			case 11005:
				ShowReplyMenu7();
				break;
			case 11008:
				ShowReplyMenu6();
				break;
			case 11010:
				ShowReplyMenu5();
				break;
			case 11012:
				ShowReplyMenu4();
				break;
			case 11014:
				ShowReplyMenu3();
				break;
			case 11016:
				ShowReplyMenu2();
				break;
			case 11018:
				ShowReplyMenuC();
				break;
			case 11020:
				ShowReplyMenuB();
				break;
			case 13002:
				ShowReplyMenu1();
				break;
			case 14019:
				ShowYesNoMenu();
				break;
			case 14022:
				ShowReplyMenuA();
				break;

			// Character list and targets.
			case 11001:
				Char.myChar().u();
				break;
			case 14002:
				ClearTarget();
				break;
			case 14003:
				SelectCharacter();
				break;
			case 110391:
				// Ids 110391 to 110399 pass their last digit, 1 to 9, and 1103991 passes 10.
				RunCharacterAction(1);
				break;
			case 110392:
				RunCharacterAction(2);
				break;
			case 110393:
				RunCharacterAction(3);
				break;
			case 110394:
				RunCharacterAction(4);
				break;
			case 110395:
				RunCharacterAction(5);
				break;
			case 110396:
				RunCharacterAction(6);
				break;
			case 110397:
				RunCharacterAction(7);
				break;
			case 110398:
				RunCharacterAction(8);
				break;
			case 110399:
				RunCharacterAction(9);
				break;
			case 1103991:
				RunCharacterAction(10);
				break;
			case 12009:
				// For 12009, 14020 and 1108041, p must be a string name.
				ShowCharacterMenu((string) p);
				break;
			case 14020:
				GoToPlayer((string) p);
				break;
			case 1108041:
				ViewPlayerInfo((string) p);
				break;
			case 110804:
			case 110805:
				// Both ids run the same invite and neither reads p.
				InviteMember();
				break;
			case 12002:
			case 12004:
				ChatScreen.GetInstance().Open((string) p);
				break;

			// Skills, skill points and slot points.
			case 11059:
				UseSelectedSkill();
				break;
			case 11081:
				ShowTwoChoiceMenu();
				break;
			case 110811:
				// AssignSkillSlot gets true for 110811 and false for 110812.
				AssignSkillSlot(true);
				break;
			case 110812:
				AssignSkillSlot(false);
				break;
			case 14001:
				ShowTwoChoiceMenuB();
				break;
			case 140011:
				AddOneSkillPoint();
				break;
			case 140012:
				ShowDefendCommand();
				break;
			case 11003:
				SubmitSkillAmount();
				break;
			case 11084:
				ShowSecondConfirmMenu();
				break;
			case 110841:
			case 11064:
				// 110841 and 11064 share one handler, as do 110842 and 11065 below.
				AddOneSlotPoint();
				break;
			case 110842:
			case 11065:
				ShowAttackCommand();
				break;
			case 11006:
				SubmitSlotAmount();
				break;
			case 110854:
				ShowConfirmMenu2();
				break;
			case 110851:
			case 110852:
				// idAction - 110851 gives 0 or 1, and the mode toggles only when that differs from
				// ActionCode: 110852 with ActionCode 0 toggles, while 110852 with ActionCode 1
				// does nothing.
				if (ActionCode != idAction - 110851)
				{
					ToggleSelectionMode();
				}
				break;
			case 11038:
				ShowHelpMenu();
				break;
			case 110381:
				// These two ids send empty requests and change no local state.
				GameService.GetInstance().SendEmptyOpMinus9();
				break;
			case 110382:
				GameService.GetInstance().SendEmptyOpMinus10();
				break;

			// Features menu (110006).
			case 1100061:
				ShowTradeScreen();
				break;
			case 1100062:
				ShowPartyScreen();
				break;
			case 1100063:
				ShowLeaveScreen();
				break;
			case 1100064:
				ShowDisbandScreen();
				break;
			case 1100065:
				ShowSettingsMenu2();
				break;
			case 11000651:
				// Ids 11000651 to 11000653 send modes 1 to 3, the id's last digit.
				SendModeRequest(1);
				break;
			case 11000652:
				SendModeRequest(2);
				break;
			case 11000653:
				SendModeRequest(3);
				break;
			case 1100067:
				ShowTradeRoleMenu();
				break;
			case 11000671:
				// 88836 goes to CCanvas.perform, so CCanvas, not this switch, handles this entry.
				CCanvas.instance.perform(88836, null);
				break;
			case 11000672:
				ShowCodeUnlockInput();
				break;
			case 11000673:
				ShowCodeRemoveInput();
				break;
			case 11000674:
				ShowCodeChangeForm();
				break;

			// Name lists and the op 59 request.
			case 11044:
				ShowSettingsMenu();
				break;
			case 110441:
				ShowDialogCommand();
				break;
			case 11002:
				SubmitTextInput();
				break;
			case 14017:
				ShowAutoPickToggle();
				break;
			case 11078:
				ShowTradeOptionsMenu();
				break;
			case 11079:
				ShowSelectedModelMenu();
				break;
			case 11077:
				ShowConfirmPrompt((string) p);
				break;
			case 110792:
				ShowInvitePrompt((string) p);
				break;
			case 1107921:
				// The dialog input is reset first, then p is sent as a string.
				CCanvas.ResetDialogInput();
				GameService.GetInstance().SendStringOpMinus83((string) p);
				break;
			case 110771:
				CCanvas.ResetDialogInput();
				GameService.GetInstance().SendStringOpMinus82((string) p);
				break;
			case 1107931:
			case 110803:
				// Both ids send the same op 59 request with p.
				GameService.GetInstance().SendStringOp59((string) p);
				break;
			case 1107932:
				RemoveEntryByName((string) p);
				break;
			case 11076:
			case 110791:
				GameService.GetInstance().SendStringOp79((string) p);
				break;
			case 14021:
				SendSelectedIdRequest();
				break;
			// The reward buttons of the -28/-83 and -28/-80 dialogs (MessageHandler.PreGame.cs).
			case 1000:
				GameService.GetInstance().SendEmptyOpMinus82();
				break;
			case 2000:
				GameService.GetInstance().SendEmptyOpMinus79();
				break;

			// Party.
			case 11045:
				ShowNearbyMenu();
				break;
			case 110451:
				SendSelectedEntryRequest();
				break;
			case 110452:
				SendResetRequest();
				break;
			case 11046:
				ShowNearbyPlayerMenu();
				break;
			case 11047:
				ShowConfirmPair();
				break;
			case 11070:
				ShowStatusMenu((PartyMember) p);
				break;
			case 11080:
				ShowFriendOptionsMenu((string) p);
				break;
			case 110471:
				SendSecondaryRequest();
				break;
			case 11071:
			case 110701:
				GameService.GetInstance().SendEmptyOp83();
				break;
			case 110702:
			case 110703:
				// 110702 sends true and 110703 sends false.
				GameService.GetInstance().SendBoolOpMinus76(idAction == 110702);
				break;
			case 110801:
				// CursorRow must point at the intended row before 110801 or 110802 fires.
				GameService.GetInstance().SendByteOpMinus86(CursorRow);
				break;
			case 110802:
				GameService.GetInstance().SendByteOpMinus87(CursorRow);
				break;

			// Clan.
			case 14004:
				ShowGuildMenu();
				break;
			case 14005:
				ShowPlayerMenu();
				break;
			case 14006:
				SendFriendRequest();
				break;
			case 14007:
				ShowAutoPickMenu();
				break;
			case 14009:
				ShowFriendMenu();
				break;
			case 140041:
				// These input dialogs route their confirm to CCanvas.instance with 88832 or 88833,
				// so the entered text is handled there; the last argument is 0 for the first and 1
				// for the second.
				CCanvas.InputDialog.Show(CString.gp[2], new Command(CString.bf, CCanvas.instance, 88832, null), 0);
				break;
			case 140042:
				CCanvas.InputDialog.Show(CString.gp[5], new Command(CString.bf, CCanvas.instance, 88833, null), 1);
				break;
			case 140094:
				GameService.GetInstance().SendStringOpMinus93((string) p);
				break;
			case 140091:
				GameService.GetInstance().SendStringAndByteOpMinus94((string) p, 3);
				break;
			case 140092:
				GameService.GetInstance().SendStringAndByteOpMinus94((string) p, 2);
				break;
			case 140093:
				GameService.GetInstance().SendStringAndByteOpMinus94((string) p, 0);
				break;
			case 14008:
				GameService.GetInstance().SendEmptyOpMinus92();
				break;
			case 140043:
				GameService.GetInstance().SendEmptyOpMinus91();
				break;
			case 140095:
				GameService.GetInstance().SendStringOpMinus70((string) p);
				break;
			case 140096:
				GameService.GetInstance().SendStringOpMinus87((string) p);
				break;
			case 140044:
				GameService.GetInstance().SendEmptyOpMinus62();
				break;
			case 140071:
				// ShowOnlineOnly flips in memory only; unlike AutoSellOn below, nothing here saves
				// it.
				ShowOnlineOnly = !ShowOnlineOnly;
				break;
			case 11000665:
				// AutoSellOn is stored as 1 or 0 under the local character's name plus vci, so
				// each character keeps its own value: a character named A turning it on stores 1
				// under Avci.
				AutoSellOn = !AutoSellOn;
				Rms.saveRMSInt(Char.myChar().name + "vci", AutoSellOn ? 1 : 0);
				break;

			// Chat tabs and links.
			case 11066:
				ClearPendingSelection();
				break;
			case 12000:
				OpenPlatformUrl();
				break;
			case 12005:
				ShowStatusMessage();
				break;
			case 12006:
				ShowToggleMenu();
				break;
			case 12007:
			case 120081:
				ShowMapChangeDialog();
				break;
			case 12008:
				ShowOkCancelMenu();
				break;
			case 12001:
				// p must be a boxed int, and the index is selected first so ShowAlertDetail runs
				// with it already in place.
				MenuController.GetInstance().SelectIndex((int) p);
				ShowAlertDetail();
				break;
			case 120051:
				// p is a ChatLog here, and only its Name reaches ViewPlayerInfo.
				ViewPlayerInfo(((ChatLog) p).Name);
				break;
			case 120061:
				// Both chat flags are static on MenuController and flip on each press.
				MenuController.IsWorldChatOff = !MenuController.IsWorldChatOff;
				break;
			case 120062:
				MenuController.IsPrivateChatOff = !MenuController.IsPrivateChatOff;
				break;
			case 120071:
			case 120072:
				CCanvas.instance.perform(88816, null);
				break;

			// Automatic play options.
			case 1510:
				ToggleOption();
				break;
			case 1100077:
				RemovePickupItem();
				break;
			case 1100079:
				AddPickupItem();
				break;

			// Bag: use, sort, sell, buy.
			case 110221:
				SendRefreshRequest();
				break;
			case 11022:
			case 11040:
				ShowItemActionMenu();
				break;
			case 11023:
				ShowSelectedItemMenu();
				break;
			case 11026:
				ProcessSelectedGift();
				break;
			case 11024:
				PromptSplitStack();
				break;
			case 110244:
				RequestSelectedItemAction();
				break;
			case 11051:
				SendSelectedItemAction();
				break;
			case 11053:
				ShowItemSubMenu((Item) p);
				break;
			case 11052:
			case 110531:
				// Sends p's bag index with the current row of CCanvas.MenuScreen as the second
				// byte.
				GameService.GetInstance().SendByteByteOp12(((Item) p).index, CCanvas.MenuScreen.indexRow);
				break;
			case 11072:
				ShowThreeOptionMenu();
				break;
			case 11073:
			case 110723:
				// These ids act on the bag slot at select and ignore p.
				ShowUseItemPrompt(Char.myChar().bagItems[select]);
				break;
			case 110721:
				// The confirm command carries the bag item with id 11061, which comes back to this
				// switch and calls ConfirmDropItem with a count of 1; the cancel command's id 1
				// resets the dialog input.
				Game3.CCanvas.ShowMenuDialog(CString.eD, new Command(CString.ae, 11061, Char.myChar().bagItems[select]), new Command(CString.ar, 1));
				break;
			case 110722:
				ConfirmSellAll(Char.myChar().bagItems[select]);
				break;
			case 110561:
				CCanvas.ResetDialogInput();
				break;
			case 110562:
				PromptItemQuantity((Item) p);
				break;
			case 11058:
				// 11058 passes SellAmount as the count, while 11061 below always passes 1.
				ConfirmDropItem((Item) p, SellAmount);
				break;
			case 11061:
				ConfirmDropItem((Item) p, 1);
				break;
			case 11092:
				ShowItemConfirmMenu((Item) p);
				break;
			case 110921:
				// KindCode is narrowed to sbyte before it picks the tab.
				UseTabItem((sbyte) ((Item) p).KindCode);
				break;
			case 110922:
				ShowSellPrompt((Item) p);
				break;

			// NPC shop panels: the left key opens buy one / buy several, the center key views.
			case 11004:
				// Each tab's use and sell ids equal a reply-menu id above times ten plus 1 or 2:
				// 11005 gives 110051 and 110052 for tab 25, and 14022 gives 140221 and 140222 for
				// tab 34.
				SelectTabItem(25);
				break;
			case 110051:
				UseTabItem(25);
				break;
			case 110052:
				ShowSellPromptForTab(25);
				break;
			case 11007:
				SelectTabItem(24);
				break;
			case 110081:
				UseTabItem(24);
				break;
			case 110082:
				ShowSellPromptForTab(24);
				break;
			case 11009:
				SelectTabItem(23);
				break;
			case 110101:
				UseTabItem(23);
				break;
			case 110102:
				ShowSellPromptForTab(23);
				break;
			case 11011:
				SelectTabItem(22);
				break;
			case 110121:
				UseTabItem(22);
				break;
			case 110122:
				ShowSellPromptForTab(22);
				break;
			case 11013:
				SelectTabItem(21);
				break;
			case 110141:
				UseTabItem(21);
				break;
			case 110142:
				ShowSellPromptForTab(21);
				break;
			case 11015:
				SelectTabItem(20);
				break;
			case 110161:
				UseTabItem(20);
				break;
			case 110162:
				ShowSellPromptForTab(20);
				break;
			case 11017:
				SelectTabItem(15);
				break;
			case 110181:
				UseTabItem(15);
				break;
			case 110182:
				ShowSellPromptForTab(15);
				break;
			case 11019:
				SelectTabItem(14);
				break;
			case 110201:
				UseTabItem(14);
				break;
			case 110202:
				ShowSellPromptForTab(14);
				break;
			case 13001:
				SelectTabItem(32);
				break;
			case 130021:
				UseTabItem(32);
				break;
			case 130022:
				ShowSellPromptForTab(32);
				break;
			case 14023:
				SelectTabItem(34);
				break;
			case 140221:
				UseTabItem(34);
				break;
			case 140222:
				ShowSellPromptForTab(34);
				break;
			case 14018:
				SelectTabItem(35);
				break;
			case 140191:
				UseTabItem(35);
				break;
			case 140192:
				ShowSellPromptForTab(35);
				break;
			case 11055:
				PromptTransferItem((Item) p);
				break;

			// Item views: the same call the high-resolution path makes at once.
			case 11088:
				SelectItem(26, (Item) p);
				break;
			case 11089:
				SelectItem(27, GetItemByTab(27));
				break;
			case 11090:
				SelectItem(28, GetItemByTab(28));
				break;
			case 11091:
				SelectItem(29, GetItemByTab(29));
				break;
			case 110923:
				SelectItem(16, GetItemByTab(16));
				break;
			case 110924:
				SelectItem(17, GetItemByTab(17));
				break;
			case 110925:
				SelectItem(18, GetItemByTab(18));
				break;
			case 110926:
				SelectItem(19, GetItemByTab(19));
				break;
			case 11093:
				SelectItem(2, GetItemByTab(2));
				break;
			case 11094:
				SelectItem(6, GetItemByTab(6));
				break;
			case 11095:
				SelectItem(7, GetItemByTab(7));
				break;
			case 11096:
				SelectItem(8, GetItemByTab(8));
				break;
			case 11097:
				SelectItem(9, GetItemByTab(9));
				break;
			case 11101:
				// 11101 and 11108 look up tabs 10 and 11 but show the item as view type 3, the
				// type the bag, craft and upgrade views also use.
				SelectItem(3, GetItemByTab(10));
				break;
			case 11104:
				SelectItem(3, (Item) p);
				break;
			case 11108:
				SelectItem(3, GetItemByTab(11));
				break;
			case 11110:
				// select indexes PartnerTradeItems as is and must lie within the array.
				SelectItem(30, PartnerTradeItems[select]);
				break;
			case 11111:
				SelectItem(4, GetItemByTab(4));
				break;
			case 11114:
				SelectItem(3, Char.myChar().bagItems[select]);
				break;
			case 14016:
				SelectItem(3, CraftIngredients[select]);
				break;
			case 140161:
				// The second ingredient view reads two slots past select, so select 0 shows
				// CraftIngredients[2].
				SelectItem(3, CraftIngredients[select + 2]);
				break;
			case 1501:
				SelectItem(3, CraftItem);
				break;
			case 1602:
				SelectItem(43, GetItemByTab(43));
				break;
			case 1509:
				SelectItem(39, Char.af.p[select]);
				break;

			// Storage chest and trade coins.
			case 11048:
				SendPrimaryRequest();
				break;
			case 11115:
				ShowDeclineMenu();
				break;
			case 11116:
				ShowAcceptMenu();
				break;
			case 11049:
				ShowKickPrompt();
				break;
			case 11050:
				ShowExitPrompt();
				break;
			case 111101:
				GameService.GetInstance().SendByteOp16(select);
				break;
			case 11113:
				GameService.GetInstance().SendByteOp17(select);
				break;
			case 11042:
				SendXuDepositRequest();
				break;
			case 11043:
				WithdrawXuGui();
				break;
			case 11036:
				ShowDisbandPrompt();
				break;
			case 110361:
				DepositXu();
				break;

			// Refine (main item and materials).
			case 11034:
				RestoreCurrentItem();
				break;
			case 11099:
				// UseSecondSlot is set before SelectItem, so the view runs with the slot flag
				// already chosen; 110991 below sets it true for the same item.
				UseSecondSlot = false;
				SelectItem(3, UpgradeItem);
				break;
			case 110991:
				UseSecondSlot = true;
				SelectItem(3, UpgradeItem);
				break;
			case 11098:
				ShowPackMenu();
				break;
			case 11100:
				ShowRefineMenu();
				break;
			case 111001:
				UnequipItemFromPack();
				break;
			case 11102:
				UseSelectedBagItem();
				break;
			case 110981:
				TryUpgradeEnhancement();
				break;
			case 11063:
				SubmitCurrentTrade();
				break;

			// Combine.
			case 11062:
				TryBuySelectedItems();
				break;
			case 1600:
				TryCraftItems();
				break;
			case 11107:
				ShowChestMenuSecond();
				break;
			case 1601:
				ShowChestMenu();
				break;
			case 111071:
				TakeItemFromChest();
				break;
			case 11109:
				PutScrollInChest();
				break;
			case 1603:
				PutItemInChest();
				break;

			// Transfer and the three-slot craft.
			case 11087:
				SendTransferRequest((Item) p);
				break;
			case 11103:
				ShowInventoryMenu();
				break;
			case 11035:
				RestorePendingItem();
				break;
			case 111031:
			case 11105:
			case 1604:
				// Three ids share TryTransferItems.
				TryTransferItems();
				break;
			case 11106:
				UseBagItem();
				break;
			case 1605:
				RetrieveStoredItem();
				break;
			case 1606:
				TryStoreBagItem();
				break;
			case 14012:
				ChooseSlotForSelectedItem();
				break;
			case 14013:
				ShowSlotMenu();
				break;
			case 14014:
				UnequipSelectedSlot();
				break;
			case 140151:
				ReturnSlotTwoItemToBag();
				break;
			case 140131:
				SendCraftRequest();
				break;

			// Player stall.
			case 1500:
				ReturnMovingItem();
				break;
			case 1503:
				PickMovingItem();
				break;
			case 1504:
				ShowConfirmMenu();
				break;
			case 15041:
				ShowPartyMenu();
				break;
			case 150411:
				// SortStandBy gets 1 to 3, the id's last digit.
				SortStandBy(1);
				break;
			case 150412:
				SortStandBy(2);
				break;
			case 150413:
				SortStandBy(3);
				break;
			case 15042:
				BuyStandItem();
				break;
			case 15002:
				PutUpStandItem();
				break;
			case 1505:
				// The view shows the Stored item of the stall listing at select.
				SelectItem(37, StallListings[select].Stored);
				break;

			// Card flip.
			case 1506:
				GameService.GetInstance().SendSelectedOpMinus72();
				break;
			case 1507:
				PreviewShopItem();
				break;
			// Talk to a boss or enter its gate (GameScr.Skills.cs).
			case 151301:
				// actBossTD must be set before this id fires, since its index is read without a
				// check.
				GameService.GetInstance().actBoss(Char.myChar().actBossTD.index);
				break;

			// Trade window: add, lock, ready, view, remove, confirm.
			case 11027:
				MoveItemToStorage();
				break;
			case 11028:
				ShowConditionalMenu();
				break;
			case 11029:
				SendReadyRequest();
				break;
			case 11030:
				StashSelectedItem();
				break;
			case 11032:
				ShowPairMenu();
				break;
			case 11033:
				ConfirmReadyState();
				break;
			case 11037:
				RestoreSelectedItem();
				break;

			// Equipment tab.
			case 11082:
				ShowOkMenu();
				break;
			case 110821:
				GameService.GetInstance().SendByteOp15(select);
				break;
			case 11083:
				SelectItem(5, GetItemByTab(5));
				break;

			// Mount tab.
			case 1516:
				GameService.GetInstance().SendByteOp108(select);
				break;
			case 1515:
				// Reads CurrentPlayer.mountItems at the select cursor.
				SelectItem(41, CurrentPlayer.mountItems[select]);
				break;
			}
		}
	}
}
