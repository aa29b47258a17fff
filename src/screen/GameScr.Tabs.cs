/*
 * Works out how many grid cells the open item panel should lay out, asks the server for the
 * contents of the current tab, and chooses the left command for the selected bag item. All three
 * read shared static screen state: a set of boolean flags that say which item list is showing,
 * plus TabIndex, Columns and select. GetItemSlotCount turns one array's length into a whole number
 * of grid rows. Panel-open flags can replace that count with a fixed size, and a floor applies to
 * everything else.
 */
using System;
using Auth;
using model;
using network;
using player;

namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// Returns a cell count, not an item count. It takes the length of whichever item array
		/// matches the active flag and rounds it up to a full row of Columns cells. Box data or bag
		/// tab 1 can then replace that figure. Fixed sizes for open panels on tab 0 take priority
		/// over both. Any other result is raised to at least 30.
		/// </summary>
		private static int GetItemSlotCount()
		{
			// Stays 0 if no flag is set, or if an exception is thrown before any assignment;
			// either way the floor of 30 below then applies.
			int ab = 0;
			try
			{
				// The flags are tested as one else-if chain, so only the first true flag picks the
				// array, even if several are set at once.
				if (cX_Renamed_Field)
				{
					if (GameScr.BagTabTwoItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.BagTabTwoItems.Length;
					}
					else
					{
						// This is the round-up-to-a-full-row step that every branch repeats. For
						// example, with Columns 5 and 12 items: 12 / 5 = 2 by integer division,
						// plus 1 gives 3 rows, times 5 gives 15 cells. Lengths that are already
						// exact multiples keep their value.
						ab = (GameScr.BagTabTwoItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (cW_Renamed_Field)
				{
					// Inside this flag, the tab picks the array. A TabIndex other than 0, 1 or 2
					// leaves ab unchanged.
					if (GameScr.TabIndex == 0)
					{
						if (GameScr.BagTabOneItems.Length % GameScr.Columns == 0)
						{
							ab = GameScr.BagTabOneItems.Length;
						}
						else
						{
							ab = (GameScr.BagTabOneItems.Length / GameScr.Columns + 1) * GameScr.Columns;
						}
					}
					else if (GameScr.TabIndex == 1)
					{
						if (GameScr.EquipmentShopItems.Length % GameScr.Columns == 0)
						{
							ab = GameScr.EquipmentShopItems.Length;
						}
						else
						{
							ab = (GameScr.EquipmentShopItems.Length / GameScr.Columns + 1) * GameScr.Columns;
						}
					}
					else if (GameScr.TabIndex == 2)
					{
						if (GameScr.JewelShopItems.Length % GameScr.Columns == 0)
						{
							ab = GameScr.JewelShopItems.Length;
						}
						else
						{
							ab = (GameScr.JewelShopItems.Length / GameScr.Columns + 1) * GameScr.Columns;
						}
					}
				}
				else if (cY_Renamed_Field)
				{
					if (GameScr.ArmorItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.ArmorItems.Length;
					}
					else
					{
						ab = (GameScr.ArmorItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (cZ_Renamed_Field)
				{
					if (GameScr.Inventory.Length % GameScr.Columns == 0)
					{
						ab = GameScr.Inventory.Length;
					}
					else
					{
						ab = (GameScr.Inventory.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (da_Renamed_Field)
				{
					if (GameScr.x2_Renamed_Field.Length % GameScr.Columns == 0)
					{
						ab = GameScr.x2_Renamed_Field.Length;
					}
					else
					{
						ab = (GameScr.x2_Renamed_Field.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (db_Renamed_Field)
				{
					if (GameScr.ArmorItems2.Length % GameScr.Columns == 0)
					{
						ab = GameScr.ArmorItems2.Length;
					}
					else
					{
						ab = (GameScr.ArmorItems2.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (dc_Renamed_Field)
				{
					if (GameScr.BootItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.BootItems.Length;
					}
					else
					{
						ab = (GameScr.BootItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (dd_Renamed_Field)
				{
					if (GameScr.A2_Renamed_Field.Length % GameScr.Columns == 0)
					{
						ab = GameScr.A2_Renamed_Field.Length;
					}
					else
					{
						ab = (GameScr.A2_Renamed_Field.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (de_Renamed_Field)
				{
					if (GameScr.MaterialItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.MaterialItems.Length;
					}
					else
					{
						ab = (GameScr.MaterialItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (df_Renamed_Field)
				{
					if (GameScr.BeltItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.BeltItems.Length;
					}
					else
					{
						ab = (GameScr.BeltItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (dg_Renamed_Field)
				{
					if (GameScr.CapeItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.CapeItems.Length;
					}
					else
					{
						ab = (GameScr.CapeItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasPetData)
				{
					if (GameScr.PetItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.PetItems.Length;
					}
					else
					{
						ab = (GameScr.PetItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasMountData)
				{
					if (GameScr.MountItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.MountItems.Length;
					}
					else
					{
						ab = (GameScr.MountItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasTitleData)
				{
					if (GameScr.TitleItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.TitleItems.Length;
					}
					else
					{
						ab = (GameScr.TitleItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasFashionData)
				{
					if (GameScr.FashionItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.FashionItems.Length;
					}
					else
					{
						ab = (GameScr.FashionItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasEffectData)
				{
					if (GameScr.EffectItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.EffectItems.Length;
					}
					else
					{
						ab = (GameScr.EffectItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasSkillData)
				{
					if (GameScr.PetItems2.Length % GameScr.Columns == 0)
					{
						ab = GameScr.PetItems2.Length;
					}
					else
					{
						ab = (GameScr.PetItems2.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasQuestData)
				{
					if (GameScr.MountItems2.Length % GameScr.Columns == 0)
					{
						ab = GameScr.MountItems2.Length;
					}
					else
					{
						ab = (GameScr.MountItems2.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasEventData)
				{
					if (GameScr.EventItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.EventItems.Length;
					}
					else
					{
						ab = (GameScr.EventItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasRecipeData)
				{
					if (GameScr.M2_Renamed_Field.Length % GameScr.Columns == 0)
					{
						ab = GameScr.M2_Renamed_Field.Length;
					}
					else
					{
						ab = (GameScr.M2_Renamed_Field.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				else if (HasFoodData)
				{
					if (GameScr.CraftItems.Length % GameScr.Columns == 0)
					{
						ab = GameScr.CraftItems.Length;
					}
					else
					{
						ab = (GameScr.CraftItems.Length / GameScr.Columns + 1) * GameScr.Columns;
					}
				}
				// Runs after the chain, so box data replaces whatever count the chain chose, with
				// no rounding to a row.
				if (HasBoxData)
				{
					ab = player.Char.myChar().boxItems.Length;
				}
				// This also replaces the value, and it is checked last. On tab 1 it uses the raw
				// bag length unless the cW flag is set, in which case the shop array chosen above
				// is kept.
				if (GameScr.TabIndex == 1 && !GameScr.cW_Renamed_Field)
				{
					ab = player.Char.myChar().bagItems.Length;
				}
			}
			catch (Exception)
			{
			}
			// The fixed sizes here return early on tab 0 and skip the floor of 30. On other tabs
			// they fall through to the computed count.
			if (IsListOpen || IsAlertOpen || IsBagOpen || IsMenuOpen || IsPanelOpen)
			{
				if (GameScr.TabIndex == 0)
				{
					return 24;
				}
			}
			// Checked only after the earlier group, so if flags from both groups are set on tab 0,
			// the result is 24.
			if (IsAddingItems || IsFilterOpen)
			{
				if (GameScr.TabIndex == 0)
				{
					return 18;
				}
			}
			// Minimum grid size. For example, 15 cells from the rounding example become 30, while
			// 35 stays 35.
			if (ab < 30)
			{
				ab = 30;
			}
			return ab;
		}

		/// <summary>
		/// Sends one byte-code request for tabs 0 to 3, one code per tab. Any other TabIndex sends
		/// nothing.
		/// </summary>
		private static void RequestTabData()
		{
			if (GameScr.TabIndex == 0)
			{
				GameService.GetInstance().SendByteOpMinus103(14);
				return;
			}
			if (GameScr.TabIndex == 1)
			{
				GameService.GetInstance().SendByteOpMinus103(15);
				return;
			}
			if (GameScr.TabIndex == 2)
			{
				GameService.GetInstance().SendByteOpMinus103(32);
				return;
			}
			if (GameScr.TabIndex == 3)
			{
				GameService.GetInstance().SendByteOpMinus103(34);
			}
		}

		/// <summary>
		/// select must be a valid index into bagItems, or the array access throws. A stack with
		/// more than one item gets command id 11072, and a single item gets 11073. Both commands
		/// use the same label.
		/// </summary>
		private void SetBagItemCommand()
		{
			if (player.Char.myChar().bagItems[GameScr.select].numb > 1)
			{
				this.left = new Command(CString.al, 11072);
				return;
			}
			this.left = new Command(CString.al, 11073);
		}
	}
}
