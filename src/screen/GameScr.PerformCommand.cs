/*
 * Turns menu command ids into screen state, finds characters and parties in the shared static
 * lists, sends chat text to the call that matches its channel, and maps pointer presses onto an
 * item grid. PerformCommand sets static flags such as TabIndex and a per-panel boolean. When the
 * item array for that panel is still null, it asks the server through SendByteOpMinus103, passing
 * the command id itself. Most of this state is static, so it is shared by every GameScr instance.
 * HandlePointerSelect acts only while one of the panel flags that PerformCommand can set is true.
 * SendChat and CancelChat both work through IsDialogOpen and the ChatScreen singleton.
 */
using System;

using Library;
using screen;

namespace screen
{
	public sealed partial class GameScr : CScreen, model.IActionListener, Auth.IChatListener
	{
		/// <summary>
		/// Resets FocusDepth and the right soft key before the switch, so every command starts from the
		/// same state. An unknown id only gets these resets and the popup bounds at the end.
		/// </summary>
		public void PerformCommand(int commandId)
		{
			GameScr.FocusDepth = 0;
			this.right = this.ReturnCommand;
			switch (commandId)
			{
			// Cases 2 to 9 and 16 to 29 follow one pattern: TabIndex 0, one flag, and a request
			// with the case's own id only when the array the case checks is null. For example, id
			// 2 sends only while PetItems2 is null. An array that is already filled is reused
			// without a request.
			case 2:
				GameScr.TabIndex = 0;
				GameScr.HasSkillData = true;
				if (GameScr.PetItems2 == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(2);
				}
				break;
			case 4:
				GameScr.TabIndex = 0;
				GameScr.HasBoxData = true;
				if (player.Char.myChar().boxItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(4);
				}
				break;
			case 6:
				GameScr.TabIndex = 0;
				GameScr.HasQuestData = true;
				if (GameScr.MountItems2 == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(6);
				}
				break;
			case 7:
				GameScr.TabIndex = 0;
				GameScr.HasEventData = true;
				if (GameScr.EventItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(7);
				}
				break;
			case 8:
				GameScr.TabIndex = 0;
				GameScr.HasRecipeData = true;
				if (GameScr.M2_Renamed_Field == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(8);
				}
				break;
			case 9:
				GameScr.TabIndex = 0;
				GameScr.HasFoodData = true;
				if (GameScr.CraftItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(9);
				}
				break;
			case 10:
				GameScr.TabIndex = 0;
				GameScr.IsAddingItems = true;
				// Every time this case runs it allocates a new 18-slot array, so materials placed
				// before are dropped. Case 31 does the same and also sets BonusActive.
				GameScr.UpgradeMaterials = new model.Item[18];
				break;
			case 11:
				GameScr.TabIndex = 0;
				GameScr.IsListOpen = true;
				// Cases 11 and 12 differ only in CombineXuOnly. Both set IsListOpen and replace
				// CombineItems with an empty 24-slot array.
				GameScr.CombineXuOnly = true;
				GameScr.CombineItems = new model.Item[24];
				break;
			case 12:
				GameScr.TabIndex = 0;
				GameScr.IsListOpen = true;
				GameScr.CombineXuOnly = false;
				GameScr.CombineItems = new model.Item[24];
				break;
			case 13:
				GameScr.TabIndex = 0;
				GameScr.IsBagOpen = true;
				// Cases 13, 44 and 45 put a new 24-slot array into the same field. They differ
				// only in which open flag they set.
				GameScr.aA_Renamed_Field = new model.Item[24];
				break;
			case 14:
				// Cases 14, 15, 32 and 34 set the same flag and differ in TabIndex: 0, 1, 2 and 3.
				// Each one requests its own array when that array is null.
				GameScr.cW_Renamed_Field = true;
				GameScr.TabIndex = 0;
				if (GameScr.BagTabOneItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(14);
				}
				break;
			case 15:
				GameScr.cW_Renamed_Field = true;
				GameScr.TabIndex = 1;
				if (GameScr.EquipmentShopItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(15);
				}
				break;
			case 16:
				GameScr.TabIndex = 0;
				GameScr.HasMountData = true;
				if (GameScr.MountItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(16);
				}
				break;
			case 17:
				GameScr.TabIndex = 0;
				GameScr.HasTitleData = true;
				if (GameScr.TitleItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(17);
				}
				break;
			case 18:
				GameScr.TabIndex = 0;
				GameScr.HasFashionData = true;
				if (GameScr.FashionItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(18);
				}
				break;
			case 19:
				GameScr.TabIndex = 0;
				GameScr.HasEffectData = true;
				if (GameScr.EffectItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(19);
				}
				break;
			case 20:
				GameScr.TabIndex = 0;
				GameScr.cY_Renamed_Field = true;
				if (GameScr.ArmorItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(20);
				}
				break;
			case 21:
				GameScr.TabIndex = 0;
				GameScr.cZ_Renamed_Field = true;
				if (GameScr.Inventory == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(21);
				}
				break;
			case 22:
				GameScr.TabIndex = 0;
				GameScr.da_Renamed_Field = true;
				if (GameScr.x2_Renamed_Field == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(22);
				}
				break;
			case 23:
				GameScr.TabIndex = 0;
				GameScr.db_Renamed_Field = true;
				if (GameScr.ArmorItems2 == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(23);
				}
				break;
			case 24:
				GameScr.TabIndex = 0;
				GameScr.dc_Renamed_Field = true;
				if (GameScr.BootItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(24);
				}
				break;
			case 25:
				GameScr.TabIndex = 0;
				GameScr.dd_Renamed_Field = true;
				if (GameScr.A2_Renamed_Field == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(25);
				}
				break;
			case 26:
				GameScr.TabIndex = 0;
				GameScr.de_Renamed_Field = true;
				if (GameScr.MaterialItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(26);
				}
				break;
			case 27:
				GameScr.TabIndex = 0;
				GameScr.df_Renamed_Field = true;
				if (GameScr.BeltItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(27);
				}
				break;
			case 28:
				GameScr.TabIndex = 0;
				GameScr.dg_Renamed_Field = true;
				if (GameScr.CapeItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(28);
				}
				break;
			case 29:
				GameScr.TabIndex = 0;
				GameScr.HasPetData = true;
				if (GameScr.PetItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(29);
				}
				break;
			case 31:
				GameScr.TabIndex = 0;
				GameScr.IsAddingItems = true;
				GameScr.BonusActive = true;
				GameScr.UpgradeMaterials = new model.Item[18];
				break;
			case 32:
				GameScr.cW_Renamed_Field = true;
				GameScr.TabIndex = 2;
				if (GameScr.JewelShopItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(32);
				}
				break;
			case 33:
				GameScr.TabIndex = 0;
				GameScr.IsFilterOpen = true;
				GameScr.CraftIngredients = new model.Item[3];
				break;
			case 34:
				GameScr.cW_Renamed_Field = true;
				GameScr.TabIndex = 3;
				if (GameScr.TradeItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(34);
				}
				break;
			case 35:
				// This is the only case that sets cX_Renamed_Field, and it pairs that flag with a
				// fetch of BagTabTwoItems.
				GameScr.cX_Renamed_Field = true;
				GameScr.TabIndex = 0;
				if (GameScr.BagTabTwoItems == null)
				{
					network.GameService.GetInstance().SendByteOpMinus103(35);
				}
				break;
			case 36:
				GameScr.TabIndex = 0;
				GameScr.IsStallFormOpen = true;
				// CraftItem is cleared and a new input field is built on every call, so any text
				// typed earlier is lost. The field takes at most 9 characters, is 100 wide and is
				// two pixels taller than one line.
				GameScr.CraftItem = null;
				this.InputField = new Library.TField();
				this.InputField.MaxTextLength = 9;
				this.InputField.IputType = 1;
				this.InputField.width = 100;
				this.InputField.height = CScreen.LineHeight + 2;
				break;
			case 37:
				// Cases 37, 38 and 40 leave TabIndex alone and call BuildSoftKeys after their
				// flags are set. Case 37 keeps the FocusDepth of 0 set at the top.
				GameScr.IsFetchingSecond = true;
				this.BuildSoftKeys();
				break;
			case 38:
				// ItemCodes is cleared before the fetch flag is set. Cases 38 and 40 then raise
				// FocusDepth to 1, which overrides the reset at the start of the method.
				GameScr.ItemCodes = null;
				GameScr.IsFetchingFirst = true;
				GameScr.FocusDepth = 1;
				this.BuildSoftKeys();
				break;
			case 40:
				GameScr.IsNetworkBusy = true;
				GameScr.FocusDepth = 1;
				// The cursor goes back to the first row so a new list opens at its top.
				GameScr.CursorRow = 0;
				this.BuildSoftKeys();
				break;
			case 43:
				GameScr.TabIndex = 0;
				GameScr.IsAlertOpen = true;
				GameScr.CombineItems = new model.Item[24];
				break;
			case 44:
				GameScr.TabIndex = 0;
				GameScr.IsMenuOpen = true;
				GameScr.aA_Renamed_Field = new model.Item[24];
				break;
			case 45:
				GameScr.TabIndex = 0;
				GameScr.IsPanelOpen = true;
				GameScr.aA_Renamed_Field = new model.Item[24];
				break;
			case 46:
				GameScr.TabIndex = 0;
				GameScr.IsCommandOpen = true;
				break;
			}
			// This runs after every id, including ids no case matches, so the popup is always
			// sized with 175 and 200.
			SetPopupBounds(175, 200);
		}

		/// <summary>
		/// Scans in order and returns the first char whose playerId matches, or null if none does.
		/// </summary>
		public static player.Char GetCharById(int id)
		{
			// This is a linear scan that reads the list size again on each pass, so the cost grows
			// with the number of chars.
			for (int i = 0; i < GameScr.charVector.size(); i++)
			{
				player.Char character;
				if ((character = GameScr.charVector.elementAt(i)).playerId == id)
				{
					return character;
				}
			}
			return null;
		}

		/// <summary>
		/// index is used as a position in Parties, not matched against an id. Null is returned only
		/// when the list is empty.
		/// </summary>
		public static player.NamedRange GetPartyById(int index)
		{
			if (GameScr.Parties.size() <= 0)
			{
				return null;
			}
			// index is handed to elementAt without a range check. With a non-empty list, an index
			// below 0 or at least the size gets whatever elementAt does for it.
			return GameScr.Parties.elementAt(index);
		}

		/// <summary>
		/// text is the typed text and channel the chosen channel. Empty text sends nothing.
		/// </summary>
		public void SendChat(string text, string channel)
		{
			// The chat screen closes before the text is checked, so even empty text closes it when
			// no dialog is open or pointer events are on.
			if (!GameScr.IsDialogOpen || Game3.CCanvas.HasPointerEvents)
			{
				ChatScreen.GetInstance().IsOpen = false;
			}
			// Equals is called on text and channel themselves, so neither may be null.
			if (!text.Equals(""))
			{
				// The channel is compared with the first element of each CString array in turn,
				// and the first match decides the branch.
				if (channel.Equals(model.CString.gC[0]))
				{
					// parseLChat sees the text first. If it returns true, the text is not sent to
					// the server.
					if (!player.AutoMNG.Instance.parseLChat(text))
					{
						network.GameService.GetInstance().SendStringOpMinus23(text);
						return;
					}
				}
				else
				{
					if (channel.Equals(model.CString.gD[0]))
					{
						// With an empty BagItems the message fA is shown in the selected menu
						// entry, and nothing is sent.
						if (GameScr.BagItems.size() == 0)
						{
							model.MenuController.GetInstance().GetSelected().AddWrappedText(model.CString.fA);
							return;
						}
						network.GameService.GetInstance().SendStringOpMinus20(text);
						return;
					}
					else if (channel.Equals(model.CString.gE[0]))
					{
						network.GameService.GetInstance().SendStringOpMinus21(text);
						return;
					}
					else if (channel.Equals(model.CString.gF[0]))
					{
						// An empty giaToc shows the message fF, and nothing is sent.
						if (player.Char.myChar().giaToc.Equals(""))
						{
							model.MenuController.GetInstance().GetSelected().AddWrappedText(model.CString.fF);
							return;
						}
						network.GameService.GetInstance().SendStringOpMinus19(text);
						return;
					}
					else
					{
						// Any other channel is passed as its own string with the text. The own name
						// and text are recorded against that channel before sending.
						model.MenuController.GetInstance().SetEntryValue(channel, player.Char.myChar().name, text);
						// This is the one branch with no return. Nothing follows it, so the method
						// simply ends.
						network.GameService.GetInstance().SendTwoStringsOpMinus22(channel, text);
					}
				}
			}
		}

		/// <summary>
		/// Only acts while IsDialogOpen is set and clears it, so repeated calls do nothing.
		/// </summary>
		public void CancelChat()
		{
			if (GameScr.IsDialogOpen)
			{
				// The message is cleared before IsDialogOpen is reset and MenuCommand is set to
				// null.
				this.ClearMessage();
				GameScr.IsDialogOpen = false;
				ChatScreen.GetInstance().MenuCommand = null;
			}
		}

		/// <summary>
		/// columns and rows are the grid size in cells, and focusDepth is stored in FocusDepth while the pointer is
		/// inside.
		/// </summary>
		private void HandlePointerSelect(int x, int y, int columns, int rows, int focusDepth)
		{
			// The method reacts only while at least one of these nine panel flags is set.
			// Otherwise the pointer is ignored.
			if (GameScr.IsListOpen || GameScr.IsAlertOpen || GameScr.IsMenuOpen || GameScr.IsPanelOpen || GameScr.IsBagOpen || GameScr.IsTradeWindowOpen || GameScr.IsAddingItems || GameScr.IsFilterOpen || GameScr.IsStallFormOpen)
			{
				// Cell counts become pixels here: columns times CellSize gives the width, and rows
				// is reused to hold the height.
				int width = columns * GameScr.CellSize;
				rows *= GameScr.CellSize;
				// The scroller is reset whenever a panel is open, even when the pointer is outside
				// the grid.
				GameScr.Scroller.Reset();
				if (Game3.CCanvas.IsPointerInRectStrict(x, y, width, rows))
				{
					// FocusDepth is set while the pointer is inside the grid, even without a
					// click.
					GameScr.FocusDepth = focusDepth;
					if (Game3.CCanvas.IsPointerClick)
					{
						// The cell index is column + row × columns. Example: with CellSize 20, columns 6
						// and the press 45,70 past the origin, 2 + 3×6 = 20. An index whose row
						// reaches Rows leaves select unchanged. x holds the index from here on.
						if ((x = (Game3.CCanvas.PressX - x) / GameScr.CellSize + (Game3.CCanvas.PressY - y) / GameScr.CellSize * columns) / GameScr.Columns < GameScr.Rows)
						{
							GameScr.select = x;
						}
						// The left and center soft keys are cleared here, and BuildSoftKeys below
						// builds them again from the new selection.
						this.left = (this.center = null);
						if (GameScr.IsTradeWindowOpen)
						{
							// With IsTradeWindowOpen set, select is kept at or below 11, and a negative value
							// also becomes 11.
							if (GameScr.select < 0)
							{
								GameScr.select = 11;
							}
							if (GameScr.select > 11)
							{
								GameScr.select = 11;
							}
						}
						// The sound plays only when the pointer has just been released, not on
						// every click frame.
						if (Game3.CCanvas.isPointerJustRelease)
						{
							Library.Music.play(1, 10f);
						}
						this.BuildSoftKeys();
					}
				}
			}
		}
	}
}
