/*
 * Paints the game screen's popup panels: a 3x3 card grid, and several two-tab panels whose tab 1
 * is always the bag view from DrawBagPanel. Each Paint method returns at once unless its own
 * static open flag on GameScr is set, then branches on GameScr.TabIndex; any other tab value draws
 * nothing. All methods share static layout and focus state on GameScr: PopupX/Y/Width/Height,
 * CellSize, Columns, FocusDepth and select. Several also write ContentX, ContentY and Rows before
 * drawing, so any later reader of those fields sees the values from the most recent paint. The
 * refine tab also works out and shows a success chance and costs from the item and materials in
 * its slots.
 */
using Auth;
using Library;
using model;
using screen;
using System;
using System.Runtime.CompilerServices;

namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// Draws the card grid popup only while IsFetchingFirst is set. The first pass lays down
		/// nine empty cells. The second pass, per slot, shows either the slot's item, or a reveal
		/// state for about one second after CardFlipTime, plus selection and blink borders. A
		/// footer line shows FlipTicketCount.
		/// </summary>
		private void PaintMain(mGraphics g)
		{
			if (!IsFetchingFirst)
			{
				return;
			}
			ApplyCameraClip(g);
			UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
			// On high resolution the inner panel covers about half the popup. For example, a
			// PopupWidth of 200 gives 200 / 2 + 20 = 120 instead of 200.
			int width = GameScr.PopupWidth;
			if (Game3.CCanvas.IsHighResolution)
			{
				width = GameScr.PopupWidth / 2 + 20;
			}
			// Three nested rectangles inset by 7, 8 and 9 pixels per side (widths shrink by 14, 16
			// and 18) give a filled area, a one-pixel outline and a panel-colored interior.
			g.setColor(0);
			g.fillRect(GameScr.PopupX + 7, GameScr.PopupY + 31, width - 14, GameScr.PopupHeight - 58);
			g.setColor(-3170504);
			g.drawRect(GameScr.PopupX + 8, GameScr.PopupY + 32, width - 16, GameScr.PopupHeight - 60);
			g.setColor(UiPainter.PanelColor);
			g.fillRect(GameScr.PopupX + 9, GameScr.PopupY + 33, width - 18, GameScr.PopupHeight - 62);
			this.DrawFramePanel(g, CString.hK, false);
			// These static fields are assigned here and used by both loops below. They keep these
			// values after the method returns.
			GameScr.ContentX = GameScr.PopupX + 33;
			GameScr.ContentY = GameScr.PopupY + 40;
			// Cells sit on a 40-pixel pitch and are 29x29 with two inner layers. Cell (row i,
			// column j) has its top-left at (ContentX + 40j, ContentY + 10 + 40i), so i = 1, j = 2
			// lands at (ContentX + 80, ContentY + 50).
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					g.setColor(UiPainter.DarkPanelColor);
					g.fillRect(GameScr.ContentX + j * 40, GameScr.ContentY + 10 + i * 40, 29, 29);
					g.setColor(-6527695);
					g.drawRect(GameScr.ContentX + j * 40, GameScr.ContentY + 10 + i * 40, 29, 29);
					g.setColor(-6737152);
					g.fillRect(GameScr.ContentX + j * 40 + 2, GameScr.ContentY + 12 + i * 40, 26, 26);
					g.setColor(UiPainter.DarkPanelColor);
					g.fillRect(GameScr.ContentX + j * 40 + 4, GameScr.ContentY + 14 + i * 40, 22, 22);
					BigImage.Draw(g, 1414, GameScr.ContentX + j * 40 + 20 - 5, GameScr.ContentY + i * 40 + 20 + 4, 0, AnchorFlags.g);
				}
			}
			// Walks the same nine cells by linear index in row-major order. For example, i = 7
			// gives row = 7 / 3 = 2 and col = 7 - 6 = 1.
			for (int i = 0; i < 9; i++)
			{
				int row = i / 3;
				int col = i - row * 3;
				// With ItemCodes null, the loop only draws selection borders, and only when
				// FocusDepth is 1.
				if (GameScr.ItemCodes != null)
				{
					g.setColor(-16770791);
					g.fillRect(GameScr.ContentX + col * 40 + 4, GameScr.ContentY + 14 + row * 40, 22, 22);
					g.setColor((i == GameScr.select) ? -1 : -6527695);
					g.drawRect(GameScr.ContentX + col * 40 + 4, GameScr.ContentY + 14 + row * 40, 21, 21);
					BigImage.Draw(g, 154, GameScr.ContentX + col * 40 + 17 - 3, GameScr.ContentY + 7 + row * 40 + 17, 0, 3);
					// Subtracting 621355968000000000 ticks and dividing by 10000 ticks per
					// millisecond gives milliseconds since the Unix epoch. While fewer than 1000
					// ms have passed since CardFlipTime, only slot W shows its item. Every other
					// slot shows image 1414, the same image the first pass puts in every cell.
					if ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L - this.CardFlipTime < 1000L)
					{
						if (i == GameScr.W_Renamed_Field)
						{
							BigImage.Draw(g, ItemManager.GetBigImageId((int)GameScr.ItemCodes[GameScr.W_Renamed_Field]), GameScr.ContentX + col * 40 + 17 - 3, GameScr.ContentY + 7 + row * 40 + 17, 0, 3);
						}
						else
						{
							BigImage.Draw(g, 1414, GameScr.ContentX + col * 40 + 17 - 2, GameScr.ContentY + 7 + row * 40 + 17, 0, AnchorFlags.g);
						}
					}
					else if ((int)GameScr.ItemCodes[i] >= 0 && (int)GameScr.ItemCodes[i] < ItemManager.Items.size())
					{
						BigImage.Draw(g, ItemManager.GetBigImageId((int)GameScr.ItemCodes[i]), GameScr.ContentX + col * 40 + 17 - 3, GameScr.ContentY + 7 + row * 40 + 17, 0, 3);
					}
					else
					{
						BigImage.Draw(g, ItemManager.GetBigImageId(242), GameScr.ContentX + col * 40 + 17 - 3, GameScr.ContentY + 7 + row * 40 + 17, 0, 3);
					}
					// Painting also writes state. Whenever LastYenGain is positive, the CardAmounts entry for slot W
					// is replaced by LastYenGain's text on every frame.
					if (GameScr.W_Renamed_Field == i && this.LastYenGain > 0)
					{
						this.CardAmounts[i] = System.Convert.ToString(this.LastYenGain);
					}
					// Cell borders are drawn only when FocusDepth is 1; otherwise continue skips the
					// drawRect at the end of the loop.
					if (GameScr.FocusDepth != 1)
					{
						continue;
					}
					// Slot W blinks. nRun % 10 > 4 holds for remainders 5 through 9, so the border
					// takes -3368653 for five frames out of every ten. In the other five frames it
					// falls through to the select or highlight color.
					if (GameScr.W_Renamed_Field == i && Game3.CCanvas.nRun % 10 > 4)
					{
						g.setColor(-3368653);
					}
					else if (i == GameScr.select)
					{
						g.setColor(-1);
					}
					else
					{
						g.setColor(UiPainter.HighlightColor);
					}
				}
				else
				{
					if (GameScr.FocusDepth != 1)
					{
						continue;
					}
					g.setColor((i == GameScr.select) ? -1 : UiPainter.HighlightColor);
				}
				// Reached only when FocusDepth is 1, for both the ItemCodes and no-ItemCodes
				// branches. Each cell gets exactly one border, colored by the branch above.
				g.drawRect(GameScr.ContentX + col * 40, GameScr.ContentY + 10 + row * 40, 29, 29);
			}
			// The count is appended to CString.hL and placed at the popup's horizontal middle, 20
			// pixels above its bottom edge.
			Library.mFont.Tahoma7Yellow.drawString(g, string.Concat(CString.hL, this.FlipTicketCount), GameScr.PopupX + GameScr.PopupWidth / 2, GameScr.PopupY + GameScr.PopupHeight - 20, 2);
		}

		/// <summary>
		/// Shown only when HasRecipeData is set. Tab 0 draws the shop panel over M2_Renamed_Field
		/// with the CString.cy titles; tab 1 shows the bag with the same titles.
		/// </summary>
		private void PaintSkillsTab(mGraphics g)
		{
			if (!GameScr.HasRecipeData)
			{
				return;
			}
			if (GameScr.TabIndex == 0)
			{
				this.DrawShopPanel(g, CString.cy, GameScr.M2_Renamed_Field);
				return;
			}
			if (GameScr.TabIndex != 1)
			{
				return;
			}
			this.DrawBagPanel(g, CString.cy);
		}

		/// <summary>
		/// Same layout as PaintSkillsTab, gated by HasFoodData. Tab 0 lists CraftItems with the
		/// CString.cz titles.
		/// </summary>
		private void PaintPotionsTab(mGraphics g)
		{
			if (!GameScr.HasFoodData)
			{
				return;
			}
			if (GameScr.TabIndex == 0)
			{
				this.DrawShopPanel(g, CString.cz, GameScr.CraftItems);
				return;
			}
			if (GameScr.TabIndex != 1)
			{
				return;
			}
			this.DrawBagPanel(g, CString.cz);
		}

		/// <summary>
		/// Gated by IsAddingItems. Tab 0 draws the refine view: the current item in the left slot,
		/// a next-level preview in the right slot, a material grid of Rows by Columns cells, cost
		/// and chance text under the grid, and an optional animation over the left slot. Exceptions
		/// in tab 0 are caught and passed to SupportClass.WriteStackTrace, so a failing frame is
		/// logged rather than thrown to the caller.
		/// </summary>
		private void PaintRefineTab(mGraphics g)
		{
			if (!GameScr.IsAddingItems)
			{
				return;
			}
			if (GameScr.TabIndex != 0)
			{
				if (GameScr.TabIndex != 1)
				{
					return;
				}
				this.DrawBagPanel(g, CString.cA);
				return;
			}
			else
			{
				string[] titles = CString.cA;
				mGraphics mGraphics = g;
				GameScr self = this;
				try
				{
					// Rows is static, so setting it to 3 here also changes the layout of any later
					// code that reads it. PaintCraftTab sets it to 5.
					GameScr.Rows = 3;
					UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, mGraphics);
					DrawButtonLabel(mGraphics, titles[GameScr.TabIndex], titles.Length > 1);
					GameScr.ContentX = GameScr.PopupX + 3;
					// The two slots sit just above the grid. For example, with PopupY 10 and
					// CellSize 24, ContentY = 10 + 34 + 24 = 68 and slotY = 68 - 24 - 3 = 41.
					GameScr.ContentY = GameScr.PopupY + 34 + GameScr.CellSize;
					int leftX = GameScr.PopupX + 45;
					int rightX = GameScr.PopupX + 100;
					int slotY = GameScr.ContentY - GameScr.CellSize - 3;
					if (GameScr.UpgradeItem != null)
					{
						self.DrawItemSlot(mGraphics, GameScr.UpgradeItem, leftX, slotY);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
						// The current level is written as "(+level)" just left of the left slot.
						Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
						{
							"(+",
							GameScr.UpgradeItem.level,
							")"
						}), leftX - 5, slotY + GameScr.CellSize / 2 - 5, 1);
					}
					else
					{
						mGraphics.setColor(6425);
						mGraphics.fillRect(leftX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(mGraphics, 154, leftX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					BigImage.Draw(mGraphics, 942, leftX + 43, GameScr.ContentY - 15, 0, AnchorFlags.g);
					// While IsAtLevel returns false, the right slot previews the item through
					// DrawItemSlotLevel with arguments 1 and 0, labelled level + 1. Otherwise it
					// shows an empty slot.
					if (GameScr.UpgradeItem != null && !GameScr.UpgradeItem.IsAtLevel())
					{
						self.DrawItemSlotLevel(mGraphics, GameScr.UpgradeItem, rightX, slotY, 1, 0);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
						Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
						{
							"(+",
							GameScr.UpgradeItem.level + 1,
							")"
						}), rightX + GameScr.CellSize + 10, slotY + GameScr.CellSize / 2 - 5, 0);
					}
					else
					{
						mGraphics.setColor(6425);
						mGraphics.fillRect(rightX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(mGraphics, 154, rightX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					// FocusDepth of 1 highlights one of the two top slots. FocusDepth of 2 highlights a grid cell
					// further down.
					if (GameScr.FocusDepth == 1)
					{
						if (GameScr.select == 0)
						{
							mGraphics.setColor(16777215);
							mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
						}
						if (GameScr.select == 1)
						{
							mGraphics.setColor(16777215);
							mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
						}
					}
					// The text under the grid has three cases. With no item, three CString.cN
					// lines are shown. When IsAtLevel is true, only cN[3] is shown. Otherwise the
					// coin cost, extra cost and chance lines are shown.
					if (GameScr.UpgradeItem != null)
					{
						if (GameScr.UpgradeItem.IsAtLevel())
						{
							if (!Game3.CCanvas.IsHighResolution)
							{
								Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.cN[3], GameScr.PopupX + GameScr.PopupWidth / 2, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 2);
							}
							else
							{
								Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.cN[3], GameScr.PopupX + 7, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
							}
						}
						else
						{
							// Only items whose info.id is 26 count. Each adds StoneValues indexed by its
							// info.index; an empty grid gives 0 and therefore 0%.
							int stoneTotal = 0;
							// Example: two qualifying materials whose StoneValues entries are 10
							// and 30 give stoneTotal = 40. Any other material adds nothing.
							for (int j = 0; j < GameScr.UpgradeMaterials.Length; j++)
							{
								if (GameScr.UpgradeMaterials[j] != null && GameScr.UpgradeMaterials[j].info.Kind == 26)
								{
									stoneTotal += GameScr.StoneValues[(int)GameScr.UpgradeMaterials[j].info.index];
								}
							}
							// extraCost stays 0 unless BonusActive is set. That line then reads 0
							// and turns red only if luong is below 0.
							int extraCost = 0;
							// q(), r() and s() choose the divisor table (ArmorUpgradePoints, AccessoryUpgradePoints, HelmetUpgradePoints) and the coin
							// table (ArmorUpgradeCosts, AccessoryUpgradeCosts, HelmetUpgradeCosts). If none of them is true, no cost or chance lines
							// are drawn.
							if (GameScr.UpgradeItem.IsArmorSlot())
							{
								// Integer division; the cap applies before the bonus, so a bonus
								// chance can pass the cap. Example: stoneTotal 40 and a divisor of
								// 80 give 4000 / 80 = 50. A cap of 40 cuts that to 40, and the
								// bonus raises it to (int)(40 * 1.5) = 60. The item's level
								// indexes every table here.
								int chance = stoneTotal * 100 / GameScr.ArmorUpgradePoints[GameScr.UpgradeItem.level];
								if (chance > GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level])
								{
									chance = GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level];
								}
								if (GameScr.BonusActive)
								{
									chance = (int)((double)chance * 1.5);
									extraCost = GameScr.UpgradeBonusGold[GameScr.UpgradeItem.level];
								}
								// The coin cost turns red when it exceeds xu and yen combined, and
								// yellow otherwise. The three lines sit 5, 17 and 29 pixels below
								// the grid.
								if (GameScr.ArmorUpgradeCosts[GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.ArmorUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.ArmorUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								if (extraCost > player.Char.myChar().luong)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
								{
									CString.cT,
									": ",
									chance,
									"%"
								}), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 29, 0);
							}
							else if (GameScr.UpgradeItem.IsAccessorySlot())
							{
								int chance = stoneTotal * 100 / GameScr.AccessoryUpgradePoints[GameScr.UpgradeItem.level];
								if (chance > GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level])
								{
									chance = GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level];
								}
								if (GameScr.BonusActive)
								{
									chance = (int)((double)chance * 1.5);
									extraCost = GameScr.UpgradeBonusGold[GameScr.UpgradeItem.level];
								}
								if (GameScr.AccessoryUpgradeCosts[GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.AccessoryUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.AccessoryUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								if (extraCost > player.Char.myChar().luong)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
								{
									CString.cT,
									": ",
									chance,
									"%"
								}), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 29, 0);
							}
							else if (GameScr.UpgradeItem.IsHelmetSlot())
							{
								int chance = stoneTotal * 100 / GameScr.HelmetUpgradePoints[GameScr.UpgradeItem.level];
								if (chance > GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level])
								{
									chance = GameScr.UpgradeChanceCaps[GameScr.UpgradeItem.level];
								}
								if (GameScr.BonusActive)
								{
									chance = (int)((double)chance * 1.5);
									extraCost = GameScr.UpgradeBonusGold[GameScr.UpgradeItem.level];
								}
								if (GameScr.HelmetUpgradeCosts[GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.HelmetUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cQ, NinjaUtil.FormatThousands(System.Convert.ToString(GameScr.HelmetUpgradeCosts[GameScr.UpgradeItem.level]))), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5, 0);
								}
								if (extraCost > player.Char.myChar().luong)
								{
									Library.mFont.Tahoma7Red.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								else
								{
									Library.mFont.Tahoma7Yellow.drawString(mGraphics, CString.getString(CString.cR, System.Convert.ToString(extraCost)), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 17, 0);
								}
								Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
								{
									CString.cT,
									": ",
									chance,
									"%"
								}), GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 29, 0);
							}
						}
					}
					else
					{
						// No item selected: cN[0], cN[1] and cN[2] are stacked 12 pixels apart
						// under the grid.
						for (int i = 0; i < 3; i++)
						{
							Library.mFont.Tahoma7White.drawString(mGraphics, CString.cN[i], GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 5 + i * 12, 0);
						}
					}
					// Columns is not assigned in this method, so the grid width uses whatever
					// value GameScr already holds. The dark backing is one pixel larger than the
					// grid on each side.
					mGraphics.setColor(0);
					mGraphics.fillRect(GameScr.ContentX - 1, GameScr.ContentY - 1, GameScr.Columns * GameScr.CellSize + 3, GameScr.Rows * GameScr.CellSize + 3);
					for (int i = 0; i < GameScr.Rows; i++)
					{
						for (int j = 0; j < GameScr.Columns; j++)
						{
							BigImage.Draw(mGraphics, 154, GameScr.ContentX + j * GameScr.CellSize + GameScr.CellSize / 2, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
							mGraphics.setColor(12281361);
							mGraphics.drawRect(GameScr.ContentX + j * GameScr.CellSize, GameScr.ContentY + i * GameScr.CellSize, GameScr.CellSize, GameScr.CellSize);
						}
					}
					// Maps select to a cell in row-major order. For example, select 7 with Columns
					// 6 gives row 1 and column 1. This highlight is drawn over the empty grid but
					// before the material icons.
					if (GameScr.FocusDepth == 2)
					{
						int i = GameScr.select / GameScr.Columns;
						int j = GameScr.select - i * GameScr.Columns;
						mGraphics.setColor(16777215);
						mGraphics.drawRect(GameScr.ContentX + j * GameScr.CellSize, GameScr.ContentY + i * GameScr.CellSize, GameScr.CellSize, GameScr.CellSize);
					}
					// Materials fill the grid in row-major order, and a null entry leaves its cell
					// empty. Only items with IsPreview false get the 12083 backing fill behind the
					// icon.
					for (int i = 0; i < GameScr.UpgradeMaterials.Length; i++)
					{
						Item item;
						if ((item = GameScr.UpgradeMaterials[i]) != null)
						{
							int row = i / GameScr.Columns;
							int col = i - row * GameScr.Columns;
							if (!item.IsPreview)
							{
								mGraphics.setColor(12083);
								mGraphics.fillRect(GameScr.ContentX + col * GameScr.CellSize + 1, GameScr.ContentY + row * GameScr.CellSize + 1, GameScr.CellSize - 1, GameScr.CellSize - 1);
							}
							BigImage.Draw(mGraphics, item.info.idBigImg, GameScr.ContentX + col * GameScr.CellSize + GameScr.CellSize / 2, GameScr.ContentY + row * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
						}
					}
					// Each frame's Tertiary is the image to draw, and Primary and Secondary offset
					// it from the left slot's center. Because && short-circuits, the frame
					// advances only on even nRun values, so a 10-item animation lasts about 20
					// paints. On reaching the end, the frame resets and Animation is cleared, so
					// it plays once.
					if (GameScr.Animation != null)
					{
						BigImage.Draw(mGraphics, GameScr.Animation.Items[GameScr.AnimationFrame].Tertiary, leftX + GameScr.CellSize / 2 + GameScr.Animation.Items[GameScr.AnimationFrame].Primary + 1, slotY + GameScr.CellSize / 2 + 9 + GameScr.Animation.Items[GameScr.AnimationFrame].Secondary, 0, 3);
						if (Game3.CCanvas.nRun % 2 == 0 && ++GameScr.AnimationFrame >= GameScr.Animation.Items.Length)
						{
							GameScr.AnimationFrame = 0;
							GameScr.Animation = null;
						}
					}
				}
				catch (System.Exception ex)
				{
					global::SupportClass.WriteStackTrace(ex);
				}
				return;
			}
		}

		/// <summary>
		/// Gated by IsStallFormOpen; tab 1 shows the bag with the CString.cB titles. Tab 0 draws
		/// one item slot with its stack count, two hint lines whose color follows the player's xu,
		/// and the InputField. Exceptions are logged the same way as in the refine tab.
		/// </summary>
		private void PaintCraftTab(mGraphics g)
		{
			if (!GameScr.IsStallFormOpen)
			{
				return;
			}
			if (GameScr.TabIndex != 0)
			{
				if (GameScr.TabIndex != 1)
				{
					return;
				}
				this.DrawBagPanel(g, CString.cB);
				return;
			}
			else
			{
				string[] titles = CString.cB;
				mGraphics graphics = g;
				GameScr self = this;
				try
				{
					// Sets the shared Rows to 5, even though this view draws no grid.
					GameScr.Rows = 5;
					UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, graphics);
					self.DrawFramePanel(graphics, titles, false);
					graphics.setColor(6693376);
					graphics.fillRect(GameScr.PopupX + 3, GameScr.PopupY + 32, 168, 140);
					graphics.setColor(13408563);
					graphics.drawRect(GameScr.PopupX + 3, GameScr.PopupY + 32, 168, 140);
					int slotX = GameScr.PopupX + 74;
					int slotY = GameScr.PopupY + 40 + GameScr.CellSize;
					Library.mFont.Tahoma7White.drawString(graphics, CString.fP, slotX + GameScr.CellSize / 2, slotY - GameScr.CellSize / 2 - 4, 2);
					// The slot draws over the same backing and image 154 as an empty slot, then
					// adds the item. Its border uses the focus color whenever FocusDepth is 1,
					// without checking select.
					if (GameScr.CraftItem != null)
					{
						graphics.setColor(6425);
						graphics.fillRect(slotX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(graphics, 154, slotX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						self.DrawItemSlot(graphics, GameScr.CraftItem, slotX, slotY);
						// A count is written only for stacks of 2 or more, to the right of the
						// slot's middle.
						if ((int)GameScr.CraftItem.numb > 1)
						{
							Library.mFont.NumberYellow.drawString(graphics, System.Convert.ToString((int)GameScr.CraftItem.numb), slotX + GameScr.CellSize, slotY + GameScr.CellSize / 2 + 6, 1);
						}
						graphics.setColor((GameScr.FocusDepth == 1) ? 16777215 : 12281361);
						graphics.drawRect(slotX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					else
					{
						graphics.setColor(6425);
						graphics.fillRect(slotX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(graphics, 154, slotX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						graphics.setColor(12281361);
						graphics.drawRect(slotX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					Library.mFont.Tahoma7White.drawString(graphics, CString.fQ, slotX + GameScr.CellSize / 2, slotY + 3 * GameScr.CellSize / 2 + 2, 2);
					// Both hint lines turn red when xu is below 5000, and are white otherwise.
					if (player.Char.myChar().xu < 5000)
					{
						Library.mFont.Tahoma7Red.drawString(graphics, CString.hz, slotX + GameScr.CellSize / 2, GameScr.PopupY + GameScr.PopupHeight - 25, 2);
						Library.mFont.Tahoma7Red.drawString(graphics, CString.hA, slotX + GameScr.CellSize / 2, GameScr.PopupY + GameScr.PopupHeight - 13, 2);
					}
					else
					{
						Library.mFont.Tahoma7White.drawString(graphics, CString.hz, slotX + GameScr.CellSize / 2, GameScr.PopupY + GameScr.PopupHeight - 25, 2);
						Library.mFont.Tahoma7White.drawString(graphics, CString.hA, slotX + GameScr.CellSize / 2, GameScr.PopupY + GameScr.PopupHeight - 13, 2);
					}
					// The field is moved to a fixed offset from the popup on every paint, so its
					// position follows PopupX and PopupY when they change.
					self.InputField.x = GameScr.PopupX + 40;
					self.InputField.y = GameScr.PopupY + 130;
					self.InputField.paint(graphics);
				}
				catch (System.Exception ex)
				{
					global::SupportClass.WriteStackTrace(ex);
				}
				return;
			}
		}

		/// <summary>
		/// Gated by IsFilterOpen. Tab 0 draws CraftIngredients[0] in the left slot and a preview of
		/// CraftIngredients[1] in the right slot. CraftIngredients[2] goes in the first grid cell,
		/// with three CString.bU lines below. Exceptions are logged the same way as in the refine
		/// tab.
		/// </summary>
		private void PaintUpgradeTab(mGraphics g)
		{
			if (!GameScr.IsFilterOpen)
			{
				return;
			}
			if (GameScr.TabIndex != 0)
			{
				if (GameScr.TabIndex != 1)
				{
					return;
				}
				this.DrawBagPanel(g, CString.cA);
				return;
			}
			else
			{
				string[] titles = CString.cC;
				mGraphics mGraphics = g;
				GameScr self = this;
				try
				{
					GameScr.Rows = 3;
					UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, mGraphics);
					DrawButtonLabel(mGraphics, titles[GameScr.TabIndex], titles.Length > 1);
					GameScr.ContentX = GameScr.PopupX + 3;
					GameScr.ContentY = GameScr.PopupY + 34 + GameScr.CellSize;
					int leftX = GameScr.PopupX + 45;
					int rightX = GameScr.PopupX + 100;
					int slotY = GameScr.ContentY - GameScr.CellSize - 3;
					if (GameScr.CraftIngredients[0] != null)
					{
						self.DrawItemSlot(mGraphics, GameScr.CraftIngredients[0], leftX, slotY);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
						Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
						{
							"(+",
							GameScr.CraftIngredients[0].level,
							")"
						}), leftX - 5, slotY + GameScr.CellSize / 2 - 5, 1);
					}
					else
					{
						mGraphics.setColor(6425);
						mGraphics.fillRect(leftX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(mGraphics, 154, leftX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					BigImage.Draw(mGraphics, 942, leftX + 43, GameScr.ContentY - 15, 0, AnchorFlags.g);
					Item item;
					if (GameScr.CraftIngredients[1] != null)
					{
						// The preview is built from the object mClone returns, and only that
						// object's level is changed. It takes entry 0's level only when both share
						// Kind and entry 1's lvRequire is at least entry 0's. Example: entry 0 at
						// +7 with lvRequire 30 and entry 1 at +0 with lvRequire 40 shows (+7).
						// With lvRequire 20 it stays (+0).
						item = GameScr.CraftIngredients[1].mClone();
						if (GameScr.CraftIngredients[0] != null && GameScr.CraftIngredients[0].info.Kind == item.info.Kind && GameScr.CraftIngredients[1].info.lvRequire >= GameScr.CraftIngredients[0].info.lvRequire)
						{
							item.level = GameScr.CraftIngredients[0].level;
						}
						self.DrawItemSlot(mGraphics, item, rightX, slotY);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
						Library.mFont.Tahoma7Yellow.drawString(mGraphics, string.Concat(new object[]
						{
							"(+",
							item.level,
							")"
						}), rightX + GameScr.CellSize + 10, slotY + GameScr.CellSize / 2 - 5, 0);
					}
					else
					{
						mGraphics.setColor(6425);
						mGraphics.fillRect(rightX - 1, slotY - 1, GameScr.CellSize + 3, GameScr.CellSize + 3);
						BigImage.Draw(mGraphics, 154, rightX + GameScr.CellSize / 2, slotY + GameScr.CellSize / 2, 0, 3);
						mGraphics.setColor(12281361);
						mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
					}
					if (GameScr.FocusDepth == 1)
					{
						if (GameScr.select == 0)
						{
							mGraphics.setColor(16777215);
							mGraphics.drawRect(leftX, slotY, GameScr.CellSize, GameScr.CellSize);
						}
						if (GameScr.select == 1)
						{
							mGraphics.setColor(16777215);
							mGraphics.drawRect(rightX, slotY, GameScr.CellSize, GameScr.CellSize);
						}
					}
					mGraphics.setColor(0);
					mGraphics.fillRect(GameScr.ContentX - 1, GameScr.ContentY - 1, GameScr.Columns * GameScr.CellSize + 3, GameScr.Rows * GameScr.CellSize + 3);
					for (int j = 0; j < GameScr.Rows; j++)
					{
						for (int k = 0; k < GameScr.Columns; k++)
						{
							BigImage.Draw(mGraphics, 154, GameScr.ContentX + k * GameScr.CellSize + GameScr.CellSize / 2, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
							mGraphics.setColor(12281361);
							mGraphics.drawRect(GameScr.ContentX + k * GameScr.CellSize, GameScr.ContentY + j * GameScr.CellSize, GameScr.CellSize, GameScr.CellSize);
						}
					}
					item = GameScr.CraftIngredients[2];
					if (item != null)
					{
						// 0 / Columns is 0 and col is 0, so the third ingredient always lands in
						// the top-left grid cell.
						int row = 0 / GameScr.Columns;
						int col = 0 - row * GameScr.Columns;
						if (!item.IsPreview)
						{
							mGraphics.setColor(12083);
							mGraphics.fillRect(GameScr.ContentX + col * GameScr.CellSize + 1, GameScr.ContentY + row * GameScr.CellSize + 1, GameScr.CellSize - 1, GameScr.CellSize - 1);
						}
						BigImage.Draw(mGraphics, item.info.idBigImg, GameScr.ContentX + col * GameScr.CellSize + GameScr.CellSize / 2, GameScr.ContentY + row * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
					}
					// The three lines step down by 12 pixels, starting 10 pixels below the grid.
					Library.mFont.Tahoma7White.drawString(mGraphics, "- " + CString.bU[0], GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 10, 0);
					Library.mFont.Tahoma7White.drawString(mGraphics, "  " + CString.bU[1], GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 22, 0);
					Library.mFont.Tahoma7White.drawString(mGraphics, "- " + CString.bU[2], GameScr.ContentX, GameScr.ContentY + GameScr.Rows * GameScr.CellSize + 34, 0);
					// Drawn after the ingredient icon and the text, so the focus border stays on
					// top of the cell.
					if (GameScr.FocusDepth == 2)
					{
						int row = GameScr.select / GameScr.Columns;
						int col = GameScr.select - row * GameScr.Columns;
						mGraphics.setColor(16777215);
						mGraphics.drawRect(GameScr.ContentX + col * GameScr.CellSize, GameScr.ContentY + row * GameScr.CellSize, GameScr.CellSize, GameScr.CellSize);
					}
				}
				catch (System.Exception ex)
				{
					global::SupportClass.WriteStackTrace(ex);
				}
				return;
			}
		}

		/// <summary>
		/// Gated by IsBagOpen. Tab 0 hands drawing to DrawUpgradePanel with the CString.cH titles;
		/// tab 1 shows the bag with the same titles.
		/// </summary>
		private void PaintEnhanceHint(mGraphics g)
		{
			if (!GameScr.IsBagOpen)
			{
				return;
			}
			if (GameScr.TabIndex == 0)
			{
				this.DrawUpgradePanel(g, CString.cH);
				return;
			}
			if (GameScr.TabIndex != 1)
			{
				return;
			}
			this.DrawBagPanel(g, CString.cH);
		}

		/// <summary>
		/// Same dispatch as PaintEnhanceHint, gated by IsPanelOpen, using the CString.cK titles for
		/// both tabs.
		/// </summary>
		private void PaintSpecialInfo(mGraphics g)
		{
			if (!GameScr.IsPanelOpen)
			{
				return;
			}
			if (GameScr.TabIndex == 0)
			{
				this.DrawUpgradePanel(g, CString.cK);
				return;
			}
			if (GameScr.TabIndex != 1)
			{
				return;
			}
			this.DrawBagPanel(g, CString.cK);
		}

		/// <summary>
		/// Same dispatch, gated by IsMenuOpen, using the CString.cL titles for both tabs.
		/// </summary>
		private void PaintGuide(mGraphics g)
		{
			if (!GameScr.IsMenuOpen)
			{
				return;
			}
			if (GameScr.TabIndex == 0)
			{
				this.DrawUpgradePanel(g, CString.cL);
				return;
			}
			if (GameScr.TabIndex != 1)
			{
				return;
			}
			this.DrawBagPanel(g, CString.cL);
		}
	}
}
