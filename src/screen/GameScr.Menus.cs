/*
 * Handles the game screen's bag, stall, chest and player menus. Each handler moves an item between
 * the character's bagItems array and a holding slot or array on GameScr, opens a list of numbered
 * Commands through CCanvas.MenuScreen.Open, or sends one request through GameService. Handlers
 * share static state on GameScr. select and CursorRow mark the chosen row. CraftItem,
 * aI_Renamed_Field, aA_Renamed_Field and CombineItems hold items taken out of the bag.
 * StallListings holds the stall entries. A held item goes back to the bag slot stored in its index
 * field. Many handlers then clear left and center and call BuildSoftKeys so the soft keys match
 * the new state.
 */
using System;
using model;
using player;
using screen;
using Game3;
using Library;
using Auth;
using Char = player.Char;
namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// Picks one of three outcomes for the selected bag item. An item with info.index 454 goes
		/// into aA_Renamed_Field. An item above level 11 becomes the single held aI_Renamed_Field
		/// item and is reported with op 42. Anything else shows CString.in_Renamed.
		/// </summary>
		private void TryStoreBagItem()
		{
			try
			{
				// Any exception here, such as an empty selected bag slot, is caught below and only
				// its stack trace is written.
				if (Char.myChar().bagItems[GameScr.select].info.index == 454)
				{
					if (GameScr.aA_Renamed_Field == null)
					{
						// The array is created on first use with 24 slots, so later calls keep
						// what earlier calls stored.
						GameScr.aA_Renamed_Field = new Item[24];
					}
					int i = 0;
					while (i < GameScr.aA_Renamed_Field.Length)
					{
						// Only slots 0 to 19 are filled by this loop. If all twenty are taken, i
						// reaches 20, CString.ej is shown and nothing moves, even though slots 20
						// to 23 exist.
						if (i == 20)
						{
							CCanvas.ShowMessage(CString.ej);
							break;
						}
						if (GameScr.aA_Renamed_Field[i] == null)
						{
							GameScr.aA_Renamed_Field[i] = Char.myChar().bagItems[GameScr.select];
							Char.myChar().bagItems[GameScr.select] = null;
							// Both soft keys are cleared before BuildSoftKeys so it rebuilds them
							// for the slot that is now empty.
							this.left = (this.center = null);
							this.BuildSoftKeys();
							break;
						}
						i++;
					}
				}
				else if (Char.myChar().bagItems[GameScr.select].level > 11)
				{
					// With no held item, the selected item simply moves out of the bag into the
					// holding field.
					if (GameScr.aI_Renamed_Field == null)
					{
						GameScr.aI_Renamed_Field = Char.myChar().bagItems[GameScr.select];
						Char.myChar().bagItems[GameScr.select] = null;
					}
					else
					{
						// A swap keeps at most one held item. The old one returns to the bag slot
						// in its own index, then the new one takes its place. Example: an item
						// from slot 7 is held and slot 2 is chosen; slot 2 empties, slot 7 gets
						// its item back, and the slot-2 item is held.
						Item item = Char.myChar().bagItems[GameScr.select];
						Char.myChar().bagItems[GameScr.select] = null;
						Char.myChar().bagItems[GameScr.aI_Renamed_Field.index] = GameScr.aI_Renamed_Field;
						GameScr.aI_Renamed_Field = item;
					}
					// The request carries the held item's KindCode and its bag index, whichever
					// branch above ran.
					network.GameService.GetInstance().SendByteAndByteOp42(GameScr.aI_Renamed_Field.KindCode, GameScr.aI_Renamed_Field.index);
				}
				else
				{
					CCanvas.ShowMessage(CString.in_Renamed);
				}
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Reverses a store into aA_Renamed_Field. The item is fetched through GetItemByTab(44)
		/// before slot select is cleared, then returned to the bag position held in its index.
		/// </summary>
		private void RetrieveStoredItem()
		{
			Item item = GetItemByTab(44);
			GameScr.aA_Renamed_Field[GameScr.select] = null;
			Char.myChar().bagItems[item.index] = item;
			this.left = (this.center = null);
			this.BuildSoftKeys();
		}

		/// <summary>
		/// The pick-up list (AutoMNG.itemNhat, panel 46): the selected bag item's kind goes into the
		/// first free slot unless it is listed already; a listed slot is emptied.
		/// </summary>
		private void AddPickupItem()
		{
			// The list stores item kinds (info.index), not bag positions, so two bag items of one
			// kind share an entry.
			short id = Char.myChar().bagItems[GameScr.select].info.index;
			int free = -1;
			for (int i = 0; i < AutoMNG.itemNhat.Length; i++)
			{
				if (AutoMNG.itemNhat[i] == id)
				{
					// A kind already listed ends the method at once, even when a free slot was
					// found earlier in the scan.
					return;
				}
				// Zero or a negative value counts as free, and only the first such slot is
				// remembered. With a full list and no match, nothing changes and no message
				// appears.
				if (free < 0 && AutoMNG.itemNhat[i] <= 0)
				{
					free = i;
				}
			}
			if (free >= 0)
			{
				AutoMNG.itemNhat[free] = id;
			}
		}

		private void RemovePickupItem()
		{
			// Here select indexes the pick-up list itself, not the bag. Writing 0 makes the slot
			// free for AddPickupItem.
			AutoMNG.itemNhat[GameScr.select] = 0;
			this.BuildSoftKeys();
		}

		/// <summary>
		/// Flips the Char flag for option row CursorRow (rows 0 to 21). Any other row does nothing.
		/// </summary>
		private static void ToggleOption()
		{
			switch (GameScr.CursorRow)
			{
			case 0:
				Char.tuDungHP = !Char.tuDungHP;
				// Rows 0 to 2 cannot stay on while TradeRole is 1. The flag is forced back to
				// false and the CString.hZ banner appears, so pressing them in that role always
				// leaves them off.
				if (GameScr.TradeRole == 1)
				{
					Char.tuDungHP = false;
					ScrollBanner.ShowWithFont(CString.hZ, 20, mFont.Tahoma7Yellow);
				}
				return;
			case 1:
				Char.tuDungMP = !Char.tuDungMP;
				if (GameScr.TradeRole == 1)
				{
					Char.tuDungMP = false;
					ScrollBanner.ShowWithFont(CString.hZ, 20, mFont.Tahoma7Yellow);
				}
				return;
			case 2:
				Char.tuAn = !Char.tuAn;
				if (GameScr.TradeRole == 1)
				{
					Char.tuAn = false;
					ScrollBanner.ShowWithFont(CString.hZ, 20, mFont.Tahoma7Yellow);
				}
				return;
			case 3:
				Char.dungChieuHoTro = !Char.dungChieuHoTro;
				return;
			case 4:
				Char.dungPhanThan = !Char.dungPhanThan;
				return;
			case 5:
				// Turning on any of the pick-up flags on rows 5, 6, 7, 9 or 10 turns koNhat off.
				// Turning them off leaves koNhat alone.
				if ((Char.nhatYen = !Char.nhatYen))
				{
					Char.koNhat = false;
				}
				return;
			case 6:
				if ((Char.nhatHPMP = !Char.nhatHPMP))
				{
					Char.koNhat = false;
				}
				return;
			case 7:
				if ((Char.nhatDa = !Char.nhatDa))
				{
					Char.koNhat = false;
				}
				return;
			case 8:
				Char.luyenDa = !Char.luyenDa;
				return;
			case 9:
				if ((Char.nhatTB = !Char.nhatTB))
				{
					Char.koNhat = false;
				}
				return;
			case 10:
				if ((Char.nhatVPNV = !Char.nhatVPNV))
				{
					Char.koNhat = false;
				}
				return;
			case 11:
				// Row 11 is the other side of that rule. Turning koNhat on clears those same five
				// flags, so this method never leaves koNhat on together with any of them.
				if ((Char.koNhat = !Char.koNhat))
				{
					Char.nhatDa = false;
					Char.nhatHPMP = false;
					Char.nhatYen = false;
					Char.nhatTB = false;
					Char.nhatVPNV = false;
				}
				return;
			case 12:
				Char.hoisinh = !Char.hoisinh;
				return;
			case 13:
				Char.tsMapTrong = !Char.tsMapTrong;
				return;
			case 14:
				Char.autoMuaThucAn = !Char.autoMuaThucAn;
				return;
			case 15:
				Char.tuSatHetMP = !Char.tuSatHetMP;
				return;
			case 16:
				Char.autoReconnect = !Char.autoReconnect;
				return;
			case 17:
				Char.nextBossNull = !Char.nextBossNull;
				return;
			case 18:
				Char.tinhAnh = !Char.tinhAnh;
				return;
			case 19:
				Char.thuLinh = !Char.thuLinh;
				return;
			case 20:
				Char.tiemNang = !Char.tiemNang;
				return;
			case 21:
				Char.kiNang = !Char.kiNang;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Builds a throwaway Item whose info comes from the code at ItemCodes[select] and hands it
		/// to SelectItem with 38. Without ItemCodes, nothing happens.
		/// </summary>
		private void PreviewShopItem()
		{
			if (GameScr.ItemCodes != null)
			{
				Item item = new Item();
				item.info = ItemManager.Find(GameScr.ItemCodes[GameScr.select]);
				this.SelectItem(38, item);
			}
		}

		/// <summary>
		/// An exchange sort over every pair i &lt; j. For each pair it checks price, then name,
		/// then level, with 1 and 2 picking opposite directions. Price 1 and level 1 put the higher
		/// value first. Name 1 puts names in ascending ordinal order. Example with SortByValue 1
		/// and prices [5, 9, 7]: i=0 swaps with j=1 to give [9, 5, 7]; i=1 swaps with j=2 to give
		/// [9, 7, 5].
		/// </summary>
		private void SortStandItems()
		{
			// With every key at 0 the array stays in its current order.
			if (this.SortByLevel == 0 && this.SortByValue == 0 && this.SortByName == 0)
			{
				return;
			}
			// An array of zero or one entry skips the loop, since i < Length - 1 is false at once.
			for (int i = 0; i < GameScr.StallListings.Length - 1; i++)
			{
				for (int j = i + 1; j < GameScr.StallListings.Length; j++)
				{
					if (this.SortByValue == 1)
					{
						if (GameScr.StallListings[i].Price < GameScr.StallListings[j].Price)
						{
							ItemStand itemStand = GameScr.StallListings[i];
							GameScr.StallListings[i] = GameScr.StallListings[j];
							GameScr.StallListings[j] = itemStand;
						}
					}
					else if (this.SortByValue == 2)
					{
						if (GameScr.StallListings[i].Price > GameScr.StallListings[j].Price)
						{
							ItemStand itemStand = GameScr.StallListings[i];
							GameScr.StallListings[i] = GameScr.StallListings[j];
							GameScr.StallListings[j] = itemStand;
						}
					}
					if (this.SortByName == 1)
					{
						// Equal names never swap, so entries with one name keep whatever order the
						// earlier checks left.
						if (!GameScr.StallListings[i].Stored.info.name.Equals(GameScr.StallListings[j].Stored.info.name))
						{
							if (string.CompareOrdinal(GameScr.StallListings[i].Stored.info.name, GameScr.StallListings[j].Stored.info.name) > 0)
							{
								ItemStand itemStand = GameScr.StallListings[i];
								GameScr.StallListings[i] = GameScr.StallListings[j];
								GameScr.StallListings[j] = itemStand;
							}
						}
					}
					else if (this.SortByName == 2 && !GameScr.StallListings[i].Stored.info.name.Equals(GameScr.StallListings[j].Stored.info.name) && string.CompareOrdinal(GameScr.StallListings[i].Stored.info.name, GameScr.StallListings[j].Stored.info.name) < 0)
					{
						ItemStand itemStand = GameScr.StallListings[i];
						GameScr.StallListings[i] = GameScr.StallListings[j];
						GameScr.StallListings[j] = itemStand;
					}
					if (this.SortByLevel == 1)
					{
						if (GameScr.StallListings[i].Stored.info.lvRequire < GameScr.StallListings[j].Stored.info.lvRequire)
						{
							ItemStand itemStand = GameScr.StallListings[i];
							GameScr.StallListings[i] = GameScr.StallListings[j];
							GameScr.StallListings[j] = itemStand;
						}
					}
					else if (this.SortByLevel == 2 && GameScr.StallListings[i].Stored.info.lvRequire > GameScr.StallListings[j].Stored.info.lvRequire)
					{
						ItemStand itemStand = GameScr.StallListings[i];
						GameScr.StallListings[i] = GameScr.StallListings[j];
						GameScr.StallListings[j] = itemStand;
					}
				}
			}
		}

		/// <summary>
		/// Offers the three sort keys. Their codes 150411 to 150413 are the ones SortStandBy's
		/// summary maps to price, name and level.
		/// </summary>
		private static void ShowPartyMenu()
		{
			ElementVector<Command> v = new ElementVector<Command>();
			v.addElement(new Command(CString.hv, 150411));
			v.addElement(new Command(CString.hx, 150412));
			v.addElement(new Command(CString.hw, 150413));
			CCanvas.MenuScreen.Open(v);
		}

		private static void ShowConfirmMenu()
		{
			ElementVector<Command> v = new ElementVector<Command>();
			v.addElement(new Command(CString.aa, 15041));
			v.addElement(new Command(CString.ap, 15042));
			CCanvas.MenuScreen.Open(v);
		}

		/// <summary>
		/// Puts CraftItem back at the bag position in its index and empties the holding field.
		/// Unlike other returns it does not call BuildSoftKeys.
		/// </summary>
		private void ReturnMovingItem()
		{
			Char.myChar().bagItems[GameScr.CraftItem.index] = GameScr.CraftItem;
			GameScr.CraftItem = null;
			this.left = (this.center = null);
		}

		/// <summary>
		/// 150411 (price), 150412 (name), 150413 (level): the chosen key turns to mode 1, or from 1
		/// to 2 when it is already on; the other two keys go back to 0.
		/// </summary>
		private void SortStandBy(int key)
		{
			// Pressing one key repeatedly alternates 1, 2, 1, 2. From 2, the test SortByValue == 1
			// is false, so the mode goes back to 1. A key outside 1 to 3 sets all three to 0, and
			// SortStandItems then returns without sorting.
			this.SortByValue = key == 1 ? (this.SortByValue == 1 ? 2 : 1) : 0;
			this.SortByName = key == 2 ? (this.SortByName == 1 ? 2 : 1) : 0;
			this.SortByLevel = key == 3 ? (this.SortByLevel == 1 ? 2 : 1) : 0;
			this.SortStandItems();
		}

		private static void BuyStandItem()
		{
			// Sends the Position of the stored item in the listing under select, not the listing's
			// array index.
			network.GameService.GetInstance().SendIntOp105(GameScr.StallListings[GameScr.select].Stored.Position);
		}

		/// <summary>
		/// 15002 is offered only with a chosen item and a positive price in InputField (see
		/// BuildSoftKeys).
		/// </summary>
		private void PutUpStandItem()
		{
			network.GameService.GetInstance().SendItemIndexAndIntOp102(GameScr.CraftItem, int.Parse(this.InputField.Text));
		}

		private static void PickMovingItem()
		{
			// Works like the aI_Renamed_Field swap in TryStoreBagItem, but for CraftItem. An empty
			// slot does nothing, and a preview or locked item shows CString.eb and stays in the
			// bag.
			Item item = Char.myChar().bagItems[GameScr.select];
			if (item != null)
			{
				if (!item.IsPreview && !item.IsLocked)
				{
					if (GameScr.CraftItem == null)
					{
						GameScr.CraftItem = Char.myChar().bagItems[GameScr.select];
						Char.myChar().bagItems[GameScr.select] = null;
						return;
					}
					item = Char.myChar().bagItems[GameScr.select];
					Char.myChar().bagItems[GameScr.select] = null;
					Char.myChar().bagItems[GameScr.CraftItem.index] = GameScr.CraftItem;
					GameScr.CraftItem = item;
					return;
				}
				else
				{
					CCanvas.ShowMessage(CString.eb);
				}
			}
		}

		private static void ShowYesNoMenu()
		{
			ElementVector<Command> v = new ElementVector<Command>();
			v.addElement(new Command(CString.ap, 140191));
			v.addElement(new Command(CString.aq, 140192));
			CCanvas.MenuScreen.Open(v);
		}

		private static void ShowOkCancelMenu()
		{
			ElementVector<Command> v = new ElementVector<Command>();
			v.addElement(new Command(CString.W, null, 120081, null));
			v.addElement(new Command(CString.X, null, 12007, null));
			CCanvas.MenuScreen.Open(v);
		}

		/// <summary>
		/// MapMode 1 picks one pair of titles, text and second command (120071). Any other value
		/// picks the other set with 120072. Both versions share the 8882 command sent to the
		/// canvas.
		/// </summary>
		private void ShowMapChangeDialog()
		{
			if (this.MapMode == 1)
			{
				CCanvas.TextDialog.SetTitles(CString.hh, CString.hg);
				CCanvas.TextDialog.Setup(CString.hd, new Command(CString.D, CCanvas.GetInstance(), 8882, null), new Command(CString.Y, null, 120071, null), 0, 0);
				return;
			}
			CCanvas.TextDialog.SetTitles(CString.hi, CString.hj);
			CCanvas.TextDialog.Setup(CString.he, new Command(CString.D, CCanvas.GetInstance(), 8882, null), new Command(CString.au, null, 120072, null), 0, 0);
		}

		/// <summary>
		/// Removes at most one entry from each list. In PendingInvites it removes the first entry
		/// with the name and Code 4; in PendingRequests it removes the first entry with the name,
		/// whatever its code. Each loop stops right after its removal, so later indexes are never
		/// read after the shift.
		/// </summary>
		public static void RemoveEntryByName(string text)
		{
			for (int i = 0; i < GameScr.PendingInvites.size(); i++)
			{
				NamedCode entry = GameScr.PendingInvites.elementAt(i);
				if (entry.Name.Equals(text) && entry.Code == 4)
				{
					GameScr.PendingInvites.removeElementAt(i);
					break;
				}
			}
			for (int j = 0; j < GameScr.PendingRequests.size(); j++)
			{
				NamedCode entry2 = GameScr.PendingRequests.elementAt(j);
				if (entry2.Name.Equals(text))
				{
					GameScr.PendingRequests.removeElementAt(j);
					break;
				}
			}
		}

		private static void ShowAutoPickMenu()
		{
			ElementVector<Command> v = new ElementVector<Command>();
			// The label shows CString.N or CString.M after the first gp entry, depending on
			// ShowOnlineOnly. The same 140071 entry appears in the two menus that follow.
			v.addElement(new Command(CString.gp[0] + ": " + (GameScr.ShowOnlineOnly ? CString.N : CString.M), 140071));
			v.addElement(new Command(CString.gq, 140072));
			CCanvas.MenuScreen.Open(v);
		}

		private static void ShowAutoPickToggle()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.gp[0] + ": " + (GameScr.ShowOnlineOnly ? CString.N : CString.M), 140071));
			CCanvas.MenuScreen.Open(myVT);
		}

		private static void ShowSettingsMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.gv, 110441));
			myVT.addElement(new Command(CString.gp[0] + ": " + (GameScr.ShowOnlineOnly ? CString.N : CString.M), 140071));
			CCanvas.MenuScreen.Open(myVT);
		}

		/// <summary>
		/// TradeRole 0 gives only the Q command. Role 1 gives J plus the gW and gV commands, and
		/// role 2 only gW and gV. Any other role opens an empty menu.
		/// </summary>
		private static void ShowTradeRoleMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			if (GameScr.TradeRole == 0)
			{
				myVT.addElement(new Command(CString.Q, 11000671));
			}
			else if (GameScr.TradeRole == 1)
			{
				myVT.addElement(new Command(CString.J, 11000672));
			}
			if (GameScr.TradeRole == 1 || GameScr.TradeRole == 2)
			{
				myVT.addElement(new Command(CString.gW, 11000674));
				myVT.addElement(new Command(CString.gV, 11000673));
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		/// <summary>
		/// The forms of the account code entries: unlock and remove ask for the code (88837,
		/// 88839), change asks for the old and the new one (88838).
		/// </summary>
		private static void ShowCodeUnlockInput()
		{
			CCanvas.InputDialog.Show(CString.gR, new Command(CString.bf, CCanvas.instance, 88837, null), 1);
		}

		private static void ShowCodeRemoveInput()
		{
			CCanvas.InputDialog.Show(CString.gR, new Command(CString.bf, CCanvas.instance, 88839, null), 1);
		}

		private static void ShowCodeChangeForm()
		{
			// The two strings become the titles of the dialog's two fields. The final 1, 1
			// arguments go to Setup as given.
			CCanvas.TextDialog.SetTitles("Mã cũ", "Mã mới");
			CCanvas.TextDialog.Setup(CString.gW, new Command(CString.D, CCanvas.instance, 8882, null), new Command(CString.bf, CCanvas.instance, 88838, null), 1, 1);
		}

		private static void ShowConfirmPair()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.ga, 110471));
			myVT.addElement(new Command(CString.gl[4], 1100061));
			CCanvas.MenuScreen.Open(myVT);
		}

		/// <summary>
		/// All three CraftIngredients slots must hold items, because each one's bag index is read
		/// to build op -88. Dialog input is reset before sending.
		/// </summary>
		private static void SendCraftRequest()
		{
			CCanvas.ResetDialogInput();
			network.GameService.GetInstance().SendThreeBytesOpMinus88(GameScr.CraftIngredients[0].index, GameScr.CraftIngredients[1].index, GameScr.CraftIngredients[2].index);
		}

		/// <summary>
		/// Only ae values 3 and 4 get commands. Other values open an empty menu. FocusDepth 1 adds
		/// 140044 at the top, ae 4 alone adds 140043, and the last entry shows AutoSellOn as
		/// CString.N or CString.M.
		/// </summary>
		private static void ShowGuildMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			if (Char.myChar().ae == 3 || Char.myChar().ae == 4)
			{
				if (GameScr.FocusDepth == 1)
				{
					myVT.addElement(new Command(CString.gp[8], 140044));
				}
				myVT.addElement(new Command(CString.gp[2], 140041));
				myVT.addElement(new Command(CString.gp[5], 140042));
				if (Char.myChar().ae == 4)
				{
					myVT.addElement(new Command(CString.gp[4], 140043));
				}
				myVT.addElement(new Command(CString.fV[10] + ": " + (GameScr.AutoSellOn ? CString.N : CString.M), 11000665));
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		private static void ShowNearbyPlayerMenu()
		{
			// No menu opens for an empty row or for the player's own name, so a player cannot
			// target themselves.
			PartyMember member = GameScr.NearbyPlayers.elementAt(GameScr.CursorRow);
			if (member != null && !Char.myChar().name.Equals(member.Name))
			{
				ElementVector<Command> myVT = new ElementVector<Command>();
				myVT.addElement(new Command(CString.fV[6], 1108041, member.Name));
				myVT.addElement(new Command(CString.at, 12002, member.Name));
				myVT.addElement(new Command(CString.gr[2], 110803, member.Name));
				CCanvas.MenuScreen.Open(myVT);
			}
		}

		private static void ShowNearbyMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.gg, 110452));
			// The 110451 entry is added only when NearbyPlayers has at least one entry.
			if (GameScr.NearbyPlayers.size() > 0)
			{
				myVT.addElement(new Command(CString.gf, 110451));
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		private static void ShowFriendMenu()
		{
			// Both commands carry the Text of the friend at CursorRow as their argument.
			FriendEntry friend = GameScr.FriendList.elementAt(GameScr.CursorRow);
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.gn[1], 140091, friend.Text));
			myVT.addElement(new Command(CString.gn[2], 140092, friend.Text));
			CCanvas.MenuScreen.Open(myVT);
		}

		private void SendFriendRequest()
		{
			// CursorRow must be a valid FriendList position before GetSelectedItem is used. A null
			// entry or empty Text also sends nothing.
			if (GameScr.CursorRow < 0 || GameScr.CursorRow >= GameScr.FriendList.size())
			{
				return;
			}
			FriendEntry friend = GetSelectedItem();
			if (friend == null || friend.Text.Equals(""))
			{
				return;
			}
			// Op 93 with the name and 0, the same call InviteMember makes, then the step flag and
			// screen state are cleared.
			network.GameService.GetInstance().SendStringAndByteOp93(friend.Text, 0);
			GameScr.IsStepActive = false;
			GameScr.gI().ClearState();
		}

		private void ShowPlayerMenu()
		{
			FriendEntry friend = GetSelectedItem();
			ElementVector<Command> myVT = new ElementVector<Command>();
			SupportClass.WriteLine("TileMap.mapID: " + Maps.TileMap.mapID);
			// ae 4, ae 3 and all other values build different lists. Entries with PosY 4 get only
			// the closing commands. Maps 98 and 104 use gp[7] with 140096 in place of gp[6] with
			// 140095.
			if (Char.myChar().ae == 4)
			{
				if (friend.PosY != 4)
				{
					// PosY 2 or 3 gets CString.gJ with 140093; any other PosY except 4 gets
					// CString.gI with 14009.
					if (friend.PosY == 3 || friend.PosY == 2)
					{
						myVT.addElement(new Command(CString.gJ, 140093, friend.Text));
					}
					else
					{
						myVT.addElement(new Command(CString.gI, 14009, friend.Text));
					}
					if (Maps.TileMap.mapID == 98 || Maps.TileMap.mapID == 104)
					{
						myVT.addElement(new Command(CString.gp[7], 140096, friend.Text));
					}
					else
					{
						myVT.addElement(new Command(CString.gp[6], 140095, friend.Text));
					}
					myVT.addElement(new Command(CString.gK, 140094, friend.Text));
				}
				myVT.addElement(new Command(CString.R, 14007));
			}
			else if (Char.myChar().ae == 3)
			{
				// With ae 3, the member commands are also withheld for the player's own entry.
				if (friend.PosY != 4 && !friend.Text.Equals(Char.myChar().name))
				{
					myVT.addElement(new Command(CString.gK, 140094, friend.Text));
					if (Maps.TileMap.mapID == 98 || Maps.TileMap.mapID == 104)
					{
						myVT.addElement(new Command(CString.gp[7], 140096, friend.Text));
					}
					else
					{
						myVT.addElement(new Command(CString.gp[6], 140095, friend.Text));
					}
				}
				myVT.addElement(new Command(CString.R, 14007));
				myVT.addElement(new Command(CString.gp[1], 14008, friend.Text));
			}
			else
			{
				myVT.addElement(new Command(CString.R, 14007));
				myVT.addElement(new Command(CString.gp[1], 14008, friend.Text));
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		private static bool HasTeleportScroll()
		{
			// Returns true at the first bag item with info.index 279 that the character's level
			// allows. Example: lvRequire 30 at level 29 is skipped and the scan goes on.
			for (int i = 0; i < Char.myChar().bagItems.Length; i++)
			{
				Item item = Char.myChar().bagItems[i];
				if (item != null && item.info.index == 279 && item.info.lvRequire <= Char.myChar().level)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes to the named player with a teleport scroll (item 279): op 92 with the item id and
		/// the name. Without a scroll the character may use, nothing is sent.
		/// </summary>
		private static void GoToPlayer(string name)
		{
			if (HasTeleportScroll())
			{
				network.GameService.GetInstance().SendShortAndStringOp92((short) 279, name);
			}
		}

		private static void ShowCharacterMenu(string name)
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			// Only the first of the five commands is built without the name argument.
			myVT.addElement(new Command(CString.fV[6], 110805));
			myVT.addElement(new Command(CString.at, 12002, name));
			myVT.addElement(new Command(CString.gu, 110791, name));
			myVT.addElement(new Command(CString.x, 14020, name));
			myVT.addElement(new Command(CString.gr[2], 110803, name));
			CCanvas.MenuScreen.Open(myVT);
		}

		private void StartTrade()
		{
			// Sets the busy flags, drops any pending prompt and sizes the popup to 175 by 200
			// before asking the server with op -113.
			GameScr.IsStepActive = true;
			GameScr.IsBusy = true;
			GameScr.cN_Renamed_Field = false;
			this.PromptLines = (this.PromptOptions = null);
			SetPopupBounds(175, 200);
			this.BuildSoftKeys();
			// right is assigned after BuildSoftKeys, so this ReturnCommand is what the right key
			// holds when the method ends.
			this.right = this.ReturnCommand;
			network.GameService.GetInstance().SendEmptyOpMinus113();
		}

		private static void ShowTradeOptions()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.fC[0], 11000661));
			myVT.addElement(new Command(CString.fC[1], 11000662));
			myVT.addElement(new Command(CString.fC[2], 11000663));
			myVT.addElement(new Command(CString.fC[3], 11000664));
			myVT.addElement(new Command(CString.fC[4], 11000666));
			CCanvas.MenuScreen.Open(myVT);
		}

		private void ClearTarget()
		{
			// Clears the character target and its related flags; ActiveCharIndex -1 means nothing
			// is chosen.
			Char.myChar().actChar = null;
			Char.x2 = false;
			this.ActiveCharIndex = -1;
			GameScr.HasTarget = false;
			this.ClearState();
		}

		private void SelectCharacter()
		{
			Char @char = GameScr.charVector.elementAt(GameScr.CursorRow);
			// When v2() is false, the character becomes the only target. The boss and dropped-item
			// targets are cleared and q2 is called on the player. ClearState runs whether or not
			// the target changed.
			if (!@char.v2())
			{
				this.ActiveCharIndex = @char.playerId;
				Char.myChar().actBossTD = null;
				Char.myChar().q2();
				Char.myChar().actItemRoi = null;
				Char.x2 = true;
				GameScr.HasTarget = false;
				Char.myChar().actChar = @char;
			}
			this.ClearState();
		}

		private void ToggleTabIndex()
		{
			// Any value other than 0 maps to 0, so the index always ends as 0 or 1. The cursor
			// returns to the top and QuestTabIndex follows the new tab.
			if (GameScr.TabIndex == 0)
			{
				GameScr.TabIndex = 1;
			}
			else
			{
				GameScr.TabIndex = 0;
			}
			GameScr.CursorRow = 0;
			this.QuestTabIndex = GameScr.TabIndex;
		}

		private static void InviteMember()
		{
			// The row comes from BagItems at CursorRow. A row with no Character, or the player's
			// own Char object by reference, sends nothing.
			PartyMember member = GameScr.BagItems.elementAt(GameScr.CursorRow);
			if (member.Character == null || (object)member.Character == (object)Char.myChar())
			{
				return;
			}
			network.GameService.GetInstance().SendStringAndByteOp93(member.Character.name, 0);
			GameScr.IsPartyListOpen = false;
			GameScr.gI().ClearState();
		}

		private static void ShowAcceptMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.aa, 110221));
			myVT.addElement(new Command(CString.ai, 11050));
			CCanvas.MenuScreen.Open(myVT);
		}

		private static void ShowDeclineMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.aa, 11048));
			myVT.addElement(new Command(CString.ah, 11049));
			CCanvas.MenuScreen.Open(myVT);
		}

		private void PutItemInChest()
		{
			// Only chest material is accepted: items of Kind 26 or info.index 455 or 456. Other
			// items get a dialog, CString.id for 457 and CString.ie otherwise.
			if (Char.myChar().bagItems[GameScr.select].info.Kind != 26 && Char.myChar().bagItems[GameScr.select].info.index != 455 && Char.myChar().bagItems[GameScr.select].info.index != 456)
			{
				string text;
				if (Char.myChar().bagItems[GameScr.select].info.index == 457)
				{
					text = CString.id;
				}
				else
				{
					text = CString.ie;
				}
				CCanvas.DialogBox.SetContent(text, null, new Command(CString.D, 2), null);
			}
			else
			{
				// A Kind 26 item with an index below 10 is refused with CString.ih before anything
				// moves.
				if (Char.myChar().bagItems[GameScr.select].info.Kind == 26 && Char.myChar().bagItems[GameScr.select].info.index < 10)
				{
					CCanvas.ShowMessage(CString.ih);
					return;
				}
				// num ends as the index of the last non-Kind-26 item in CombineItems and num2 as
				// their count, and flag records whether slot 12 is taken. The rules below use
				// these three values.
				short num = 0;
				int num2 = 0;
				bool flag = GameScr.CombineItems[12] != null;
				for (int i = 0; i < GameScr.CombineItems.Length; i++)
				{
					if (GameScr.CombineItems[i] != null && GameScr.CombineItems[i].info.Kind != 26)
					{
						num = GameScr.CombineItems[i].info.index;
						num2++;
					}
				}
				for (int i = 0; i < GameScr.CombineItems.Length; i++)
				{
					if (GameScr.CombineItems[i] == null)
					{
						// A Kind 26 item always goes into slot 12, whichever empty slot the loop
						// found. An item already in slot 12 returns to its bag position first.
						if (Char.myChar().bagItems[GameScr.select].info.Kind == 26)
						{
							if (GameScr.CombineItems[12] == null)
							{
								GameScr.CombineItems[12] = Char.myChar().bagItems[GameScr.select];
								Char.myChar().bagItems[GameScr.select] = null;
							}
							else
							{
								Item item = Char.myChar().bagItems[GameScr.select];
								Char.myChar().bagItems[GameScr.select] = null;
								Char.myChar().bagItems[GameScr.CombineItems[12].index] = GameScr.CombineItems[12];
								GameScr.CombineItems[12] = item;
							}
						}
						else if (num > 0 && Char.myChar().bagItems[GameScr.select].info.index != num)
						{
							CCanvas.ShowMessage(CString.ii);
						}
						else if (flag && num2 >= 3 || num2 >= 9)
						{
							CCanvas.ShowMessage(CString.ik);
						}
						else
						{
							GameScr.CombineItems[i] = Char.myChar().bagItems[GameScr.select];
							Char.myChar().bagItems[GameScr.select] = null;
						}
						// Every outcome at the first empty slot, refused or placed, rebuilds the
						// soft keys and returns.
						this.left = (this.center = null);
						this.BuildSoftKeys();
						return;
					}
				}
				CCanvas.DialogBox.SetContent(CString.ej, null, new Command(CString.D, 2), null);
			}
			// Only the two DialogBox paths reach this line; the returns above leave the active
			// dialog as it was.
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		private void PutScrollInChest()
		{
			// Accepts Kind 26 only and places it in the first empty CombineItems slot, with no
			// slot-12 rule. A full array shows CString.ej.
			if (Char.myChar().bagItems[GameScr.select].info.Kind != 26)
			{
				CCanvas.DialogBox.SetContent(CString.ec, null, new Command(CString.D, 2), null);
				CCanvas.ActiveDialog = CCanvas.DialogBox;
				return;
			}
			for (int i = 0; i < GameScr.CombineItems.Length; i++)
			{
				if (GameScr.CombineItems[i] == null)
				{
					GameScr.CombineItems[i] = Char.myChar().bagItems[GameScr.select];
					Char.myChar().bagItems[GameScr.select] = null;
					this.left = (this.center = null);
					this.BuildSoftKeys();
					return;
				}
			}
			CCanvas.DialogBox.SetContent(CString.ej, null, new Command(CString.D, 2), null);
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		private void TakeItemFromChest()
		{
			// The chest version of RetrieveStoredItem. It reads tab 11 and empties CombineItems at
			// select.
			Item item = GetItemByTab(11);
			GameScr.CombineItems[GameScr.select] = null;
			Char.myChar().bagItems[item.index] = item;
			this.left = (this.center = null);
			this.BuildSoftKeys();
		}

		private static void ShowChestMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.ag, 111071));
			// The second command (1600 here, 11062 in ShowChestMenuSecond) appears only while at
			// least one CombineItems slot holds an item.
			for (int i = 0; i < GameScr.CombineItems.Length; i++)
			{
				if (GameScr.CombineItems[i] != null)
				{
					myVT.addElement(new Command(CString.bZ, 1600));
					break;
				}
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		private static void ShowChestMenuSecond()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(new Command(CString.ag, 111071));
			for (int i = 0; i < GameScr.CombineItems.Length; i++)
			{
				if (GameScr.CombineItems[i] != null)
				{
					myVT.addElement(new Command(CString.bZ, 11062));
					break;
				}
			}
			CCanvas.MenuScreen.Open(myVT);
		}

		private void UseBagItem()
		{
			try
			{
				// When IsMenuOpen is true, items 455 to 457 go to aA_Renamed_Field, other
				// equipment or special-group items become the held item, and anything else gets
				// CString.il. When it is false, equipment above level 0 is held and its stone
				// preview is built.
				if (GameScr.IsMenuOpen)
				{
					if (!Char.myChar().bagItems[GameScr.select].Eqiup && !Char.myChar().bagItems[GameScr.select].IsSpecialGroup() && Char.myChar().bagItems[GameScr.select].info.index != 455 && Char.myChar().bagItems[GameScr.select].info.index != 456 && Char.myChar().bagItems[GameScr.select].info.index != 457)
					{
						CCanvas.DialogBox.SetContent(CString.il, null, new Command(CString.D, 2), null);
						CCanvas.ActiveDialog = CCanvas.DialogBox;
					}
					else if (Char.myChar().bagItems[GameScr.select].info.index != 455 && Char.myChar().bagItems[GameScr.select].info.index != 456 && Char.myChar().bagItems[GameScr.select].info.index != 457)
					{
						HitLabel itemOption = null;
						int num = 0;
						// The loop assigns itemOption in its condition. It stops with the first
						// option whose Value.index is 85, or ends with null if none has one.
						// Example: options with indexes [3, 85] stop at num 1 with the second
						// option.
						while (num < Char.myChar().bagItems[GameScr.select].Options.size() && (itemOption = Char.myChar().bagItems[GameScr.select].Options.elementAt(num)).Value.index != 85)
						{
							itemOption = null;
							num++;
						}
						// An option 85 with Hits of 9 or more blocks the item with CString.iu.
						if (itemOption != null && itemOption.Hits >= 9)
						{
							CCanvas.ShowMessage(CString.iu);
						}
						else
						{
							if (GameScr.aI_Renamed_Field == null)
							{
								GameScr.aI_Renamed_Field = Char.myChar().bagItems[GameScr.select];
								Char.myChar().bagItems[GameScr.select] = null;
							}
							else
							{
								Item item = Char.myChar().bagItems[GameScr.select];
								Char.myChar().bagItems[GameScr.select] = null;
								Char.myChar().bagItems[GameScr.aI_Renamed_Field.index] = GameScr.aI_Renamed_Field;
								GameScr.aI_Renamed_Field = item;
							}
							network.GameService.GetInstance().SendByteAndByteOp42(GameScr.aI_Renamed_Field.KindCode, GameScr.aI_Renamed_Field.index);
						}
					}
					else
					{
						if (GameScr.aA_Renamed_Field == null)
						{
							GameScr.aA_Renamed_Field = new Item[24];
						}
						for (int i = 0; i < GameScr.aA_Renamed_Field.Length; i++)
						{
							if (GameScr.aA_Renamed_Field[i] == null)
							{
								GameScr.aA_Renamed_Field[i] = Char.myChar().bagItems[GameScr.select];
								Char.myChar().bagItems[GameScr.select] = null;
								this.left = (this.center = null);
								this.BuildSoftKeys();
								break;
							}
							// The message appears only when the last slot is taken. Because the
							// loop breaks on the first free slot, that happens only when all 24
							// are full.
							if (i == GameScr.aA_Renamed_Field.Length - 1)
							{
								CCanvas.ShowMessage(CString.ej);
							}
						}
					}
				}
				else if (Char.myChar().bagItems[GameScr.select].Eqiup && Char.myChar().bagItems[GameScr.select].level > 0)
				{
					if (GameScr.aI_Renamed_Field == null)
					{
						GameScr.aI_Renamed_Field = Char.myChar().bagItems[GameScr.select];
						Char.myChar().bagItems[GameScr.select] = null;
					}
					else
					{
						Item item = Char.myChar().bagItems[GameScr.select];
						Char.myChar().bagItems[GameScr.select] = null;
						Char.myChar().bagItems[GameScr.aI_Renamed_Field.index] = GameScr.aI_Renamed_Field;
						GameScr.aI_Renamed_Field = item;
					}
					if (GameScr.aI_Renamed_Field != null)
					{
						// The points are the sum of the first level entries of the table for the
						// item's slot kind. Items of none of the three kinds give 0. Example:
						// level 3 with table values 10, 20 and 30 gives 60, and halving gives 30.
						int num = 0;
						if (GameScr.aI_Renamed_Field.IsArmorSlot())
						{
							for (int j = 0; j < GameScr.aI_Renamed_Field.level; j++)
							{
								num += GameScr.ArmorUpgradePoints[j];
							}
						}
						else if (GameScr.aI_Renamed_Field.IsAccessorySlot())
						{
							for (int k = 0; k < GameScr.aI_Renamed_Field.level; k++)
							{
								num += GameScr.AccessoryUpgradePoints[k];
							}
						}
						else if (GameScr.aI_Renamed_Field.IsHelmetSlot())
						{
							for (int l = 0; l < GameScr.aI_Renamed_Field.level; l++)
							{
								num += GameScr.HelmetUpgradePoints[l];
							}
						}
						num /= 2;
						int num2 = 0;
						// Replaces any earlier contents with new preview stones. The largest
						// StoneValues entry that still fits is taken first, and num3 is both the
						// table position and the item id passed to ItemManager.Find.
						GameScr.aA_Renamed_Field = new Item[24];
						for (int num3 = GameScr.StoneValues.Length - 1; num3 >= 0; num3--)
						{
							if (num >= GameScr.StoneValues[num3])
							{
								GameScr.aA_Renamed_Field[num2] = new Item();
								GameScr.aA_Renamed_Field[num2].KindCode = 3;
								GameScr.aA_Renamed_Field[num2].info = ItemManager.Find((short)num3);
								GameScr.aA_Renamed_Field[num2].IsPreview = GameScr.aI_Renamed_Field.IsPreview;
								GameScr.aA_Renamed_Field[num2].ExpireMillis = -1L;
								num -= GameScr.StoneValues[num3];
								// num3++ cancels the loop's num3--, so the same stone is tried
								// again while it still fits. Example with values 1, 5 and 20 and
								// 47 points: 20, 20, 5, 1, 1.
								num3++;
								num2++;
							}
						}
					}
					this.left = (this.center = null);
					this.BuildSoftKeys();
				}
				else
				{
					CCanvas.DialogBox.SetContent(CString.eh, null, new Command(CString.D, 2), null);
					CCanvas.ActiveDialog = CCanvas.DialogBox;
				}
			}
			catch (Exception)
			{
				CCanvas.DialogBox.SetContent(CString.il, null, new Command(CString.D, 2), null);
				CCanvas.ActiveDialog = CCanvas.DialogBox;
			}
		}

		private void ShowInventoryMenu()
		{
			ElementVector<Command> myVT = new ElementVector<Command>();
			myVT.addElement(this.CloseCommand);
			// The second command, 111031, is offered only while an item is held in
			// aI_Renamed_Field.
			if (GameScr.aI_Renamed_Field != null)
			{
				myVT.addElement(new Command(CString.bZ, 111031));
			}
			CCanvas.MenuScreen.Open(myVT);
		}
	}
}
