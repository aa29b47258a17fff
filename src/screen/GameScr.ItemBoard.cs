/*
 * Paints the popup panels of the game screen and checks item requests before they are sent to the
 * server. Each Paint method draws only while its own open flag is set and picks what to draw from
 * TabIndex; several tabs hand off to the shared DrawBagPanel, DrawSellPanel and DrawFramePanel
 * drawers. Layout lives in static fields that these methods both read and overwrite
 * (PopupX/Y/Width/Height, ContentX/Y, Rows, CellSize), so each method sets ContentX and Rows
 * before drawing cells. The selection state select and FocusDepth is shared by the painters,
 * GetItemByTab and DrawButtonLabel. The Try methods count and price the chosen items, then show a
 * dialog, ask for confirmation or call a GameService send method.
 */
using System;

using Library;
using Game3;
using Auth;

namespace screen
{
	public sealed partial class GameScr : CScreen, model.IActionListener, Auth.IChatListener
    {
		/// <summary>
		/// Draws the trade window only while IsTradeWindowOpen is set. Tab 0 draws two 3-column by
		/// 4-row grids side by side, the player's own on the left and the partner's on the right,
		/// each with its stage labels, xu amount and items. Tab 1 shows the bag panel under the
		/// same titles. Any other tab value draws nothing.
		/// </summary>
		private void PaintItemBoard(mGraphics g)
        {
			if (IsTradeWindowOpen)
            {
				if (TabIndex == 0)
                {
					try
					{
						// The frame goes first so the grid fills, icons and text drawn after it
						// appear on top.
						UiPainter.DrawFrame(screen.GameScr.PopupX, screen.GameScr.PopupY, screen.GameScr.PopupWidth, screen.GameScr.PopupHeight, g);
						// The side arrows are requested only when cI holds more than one title,
						// that is, when there is another tab to switch to.
						screen.GameScr.DrawButtonLabel(g, model.CString.cI[(int)TabIndex], model.CString.cI.Length > 1);
						// The left grid starts 3 px right of the popup edge and 45 px below its
						// top. ContentY is not changed again in this method, so both grids and
						// their labels share the same vertical positions.
						screen.GameScr.ContentX = screen.GameScr.PopupX + 3;
						screen.GameScr.ContentY = screen.GameScr.PopupY + 45;
						screen.GameScr.Rows = 4;
                        // The player's name sits 12 px above the grid's top edge, left-aligned
                        // with anchor 0.
                        mFont.Tahoma7Yellow.drawString(g, player.Char.myChar().name, GameScr.ContentX + 1, GameScr.ContentY - 12, 0);
						int labelX = screen.GameScr.ContentX;
						// Draws the stage labels "1", "2", "3" 20 px apart under the grid. The
						// label whose index equals OwnTradeStage is drawn in the blue font and the
						// rest in grey. For example, stage 1 highlights "2".
						for (int i = 0; i < 3; i++)
						{
							if (i == (int)this.OwnTradeStage)
							{
								mFont.Tahoma7Blue1.drawString(g, Convert.ToString(i + 1), labelX + 2 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 8, 0);
							}
							else
							{
								mFont.Tahoma7Grey.drawString(g, Convert.ToString(i + 1), labelX + 2 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 8, 0);
							}
							// Only indices 0 and 1 draw the image, 12 px to the right of their
							// label, so it appears twice, between the three labels.
							if (i < 2)
							{
								model.BigImage.Draw(g, 942, labelX + 14 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 13, 0, Auth.AnchorFlags.g);
							}
						}
						// The xu amount is grouped with FormatThousands and drawn 4 px below the
						// last grid row (ContentY + Rows * CellSize + 4). The stage labels sit
						// lower, at Rows * (CellSize + 3) + 8.
						mFont.Tahoma7White.drawString(g, NinjaUtil.FormatThousands(Convert.ToString(this.OwnTradeXu)) + " " + model.CString.ev, screen.GameScr.ContentX, screen.GameScr.ContentY + screen.GameScr.Rows * screen.GameScr.CellSize + 4, 0);
						// The background colour under the grid follows the stage. For a stage
						// value outside 0–2, none of these branches run and g keeps whatever
						// colour it already had.
						if (this.OwnTradeStage == 0)
						{
							g.setColor(0);
						}
						if (this.OwnTradeStage == 1)
						{
							g.setColor(210986);
						}
						if (this.OwnTradeStage == 2)
						{
							g.setColor(805690);
						}
						// The fill is one pixel wider than the grid on every side: width 3 *
						// CellSize + 3 and height 4 * CellSize + 3, since CellSize << 2 is 4 *
						// CellSize. The height is fixed at four rows and does not read Rows.
						g.fillRect(screen.GameScr.ContentX - 1, screen.GameScr.ContentY - 1, screen.GameScr.CellSize * 3 + 3, (screen.GameScr.CellSize << 2) + 3);
						// Every one of the 12 cells gets the empty-cell image centred with anchor
						// 3, then an outline, whether or not an item occupies it.
						for (int i = 0; i < screen.GameScr.Rows; i++)
						{
							for (int j = 0; j < 3; j++)
							{
								model.BigImage.Draw(g, 154, screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, 0, 3);
								g.setColor(12281361);
								g.drawRect(screen.GameScr.ContentX + j * screen.GameScr.CellSize, screen.GameScr.ContentY + i * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
							}
						}
						// FocusDepth 1 highlights the left grid and 2 the right grid (line
						// 143), using the same select index.
						if (screen.GameScr.FocusDepth == 1)
						{
							// select is row-major over 3 columns. For example, select 7 gives row
							// 2 and col 1.
							int row = screen.GameScr.select / 3;
							int col = screen.GameScr.select - row * 3;
							g.setColor(16777215);
							g.drawRect(screen.GameScr.ContentX + col * screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
						}
						// Item i fills the cell at row i / 3, column i % 3. Null slots are
						// skipped, and entries past index 11 would fall below the 4 drawn rows.
						if (screen.GameScr.OwnTradeItems != null)
						{
							for (int i = 0; i < screen.GameScr.OwnTradeItems.Length; i++)
							{
								model.Item item = screen.GameScr.OwnTradeItems[i];
								if (item != null)
								{
									int row = i / 3;
									int col = i - row * 3;
									// Only items whose IsPreview is false get the filled cell
									// background, drawn inset by 1 px so the outline stays
									// visible.
									if (!item.IsPreview)
									{
										g.setColor(12083);
										g.fillRect(screen.GameScr.ContentX + col * screen.GameScr.CellSize + 1, screen.GameScr.ContentY + row * screen.GameScr.CellSize + 1, screen.GameScr.CellSize - 1, screen.GameScr.CellSize - 1);
									}
									model.BigImage.Draw(g, item.info.idBigImg, screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, 0, 3);
									// Stack counts show only above 1. They are right-aligned with
									// anchor 1 at the cell's right edge and raised by the font
									// height from its bottom.
									if (item.numb > 1)
									{
										mFont.NumberYellow.drawString(g, Convert.ToString(item.numb), screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize - mFont.NumberYellow.Height, 1);
									}
									if (item.numb > 1)
									{
										mFont.NumberYellow.drawString(g, Convert.ToString(item.numb), screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize - mFont.NumberYellow.Height, 1);
									}
								}
							}
						}
						// Moves the grid to the popup's right side: ContentX = PopupX + PopupWidth
						// - 2 - 3 * CellSize, so the grid's right edge ends 2 px inside the popup
						// edge.
						screen.GameScr.ContentX = screen.GameScr.PopupX + screen.GameScr.PopupWidth - 2 - screen.GameScr.CellSize * 3;
						screen.GameScr.Rows = 4;
						// The partner's name is right-aligned with anchor 1 against the same edge,
						// mirroring the left name.
						mFont.Tahoma7Yellow.drawString(g, this.TradePartnerName, screen.GameScr.PopupX + screen.GameScr.PopupWidth - 2, screen.GameScr.ContentY - 12, 1);
						// Starts the partner's labels 63 px left of the popup's right edge. Three
						// labels 20 px apart then span the last 60 px.
						int rightLabelX = screen.GameScr.PopupX + screen.GameScr.PopupWidth - 3 - 60;
						for (int i = 0; i < 3; i++)
						{
							if (i == (int)this.PartnerTradeStage)
							{
								mFont.Tahoma7Blue1.drawString(g, Convert.ToString(i + 1), rightLabelX + 2 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 8, 0);
							}
							else
							{
								mFont.Tahoma7Grey.drawString(g, Convert.ToString(i + 1), rightLabelX + 2 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 8, 0);
							}
							if (i < 2)
							{
								model.BigImage.Draw(g, 942, rightLabelX + 14 + i * 20, screen.GameScr.ContentY + screen.GameScr.Rows * (screen.GameScr.CellSize + 3) + 13, 0, Auth.AnchorFlags.g);
							}
						}
						// The partner's xu amount is right-aligned with anchor 1 at the popup
						// edge, while the own amount is left-aligned.
						mFont.Tahoma7White.drawString(g, NinjaUtil.FormatThousands(Convert.ToString(this.PartnerTradeXu)) + " " + model.CString.ev, screen.GameScr.PopupX + screen.GameScr.PopupWidth - 2, screen.GameScr.ContentY + screen.GameScr.Rows * screen.GameScr.CellSize + 4, 1);
						if (this.PartnerTradeStage == 0)
						{
							g.setColor(0);
						}
						if (this.PartnerTradeStage == 1)
						{
							g.setColor(210986);
						}
						if (this.PartnerTradeStage == 2)
						{
							g.setColor(805690);
						}
						g.fillRect(screen.GameScr.ContentX - 1, screen.GameScr.ContentY - 1, screen.GameScr.CellSize * 3 + 3, (screen.GameScr.CellSize << 2) + 3);
						for (int i = 0; i < screen.GameScr.Rows; i++)
						{
							for (int j = 0; j < 3; j++)
							{
								model.BigImage.Draw(g, 154, screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, 0, 3);
								g.setColor(12281361);
								g.drawRect(screen.GameScr.ContentX + j * screen.GameScr.CellSize, screen.GameScr.ContentY + i * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
							}
						}
						// The highlight uses the same row and column math as the left grid, so a
						// select value points to the matching cell on whichever side FocusDepth
						// chooses.
						if (screen.GameScr.FocusDepth == 2)
						{
							int row = screen.GameScr.select / 3;
							int col = screen.GameScr.select - row * 3;
							g.setColor(16777215);
							g.drawRect(screen.GameScr.ContentX + col * screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
						}
						// Same per-item drawing as the left grid, using PartnerTradeItems and the
						// right-hand ContentX.
						if (screen.GameScr.PartnerTradeItems != null)
						{
							for (int i = 0; i < screen.GameScr.PartnerTradeItems.Length; i++)
							{
								model.Item item = screen.GameScr.PartnerTradeItems[i];
								if (item != null)
								{
									int row = i / 3;
									int col = i - row * 3;
									if (!item.IsPreview)
									{
										g.setColor(12083);
										g.fillRect(screen.GameScr.ContentX + col * screen.GameScr.CellSize + 1, screen.GameScr.ContentY + row * screen.GameScr.CellSize + 1, screen.GameScr.CellSize - 1, screen.GameScr.CellSize - 1);
									}
									model.BigImage.Draw(g, item.info.idBigImg, screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, 0, 3);
									if (item.numb > 1)
									{
										mFont.NumberYellow.drawString(g, Convert.ToString(item.numb), screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize - mFont.NumberYellow.Height, 1);
									}
									if (item.numb > 1)
									{
										mFont.NumberYellow.drawString(g, Convert.ToString(item.numb), screen.GameScr.ContentX + col * screen.GameScr.CellSize + screen.GameScr.CellSize, screen.GameScr.ContentY + row * screen.GameScr.CellSize + screen.GameScr.CellSize - mFont.NumberYellow.Height, 1);
									}
								}
							}
						}
						// Converts local clock ticks to whole seconds since the Unix epoch.
						// 621355968000000000 is the tick count at 1970-01-01, there are 10,000
						// ticks per millisecond, and 1000 milliseconds per second.
						// TradeConfirmTime is compared in that same unit.
						long now = (DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L;
						// Seconds left before TradeConfirmTime. For example, TradeConfirmTime 1000
						// with now at 995 gives 5. A value of 0 or less hides the countdown.
						long remaining = this.TradeConfirmTime - now;
						// The countdown shows only while time remains and both sides' choice
						// values are 1. It returns early, so the OwnTradeStage == 0 text below
						// never shows in the same frame.
						if (remaining > 0L && this.OwnTradeStage == 1 && this.PartnerTradeStage == 1)
						{
							mFont.Tahoma7White.drawString(g, model.CString.u + " " + remaining + " " + model.CString.eT, screen.GameScr.PopupX + screen.GameScr.PopupWidth / 2, screen.GameScr.PopupY + screen.GameScr.PopupHeight - 13, 2);
							return;
						}
						// While OwnTradeStage is 0, the cd text is centred with anchor 2, 13 px
						// above the popup's bottom edge.
						if (this.OwnTradeStage == 0)
						{
							mFont.Tahoma7White.drawString(g, model.CString.cd, screen.GameScr.PopupX + screen.GameScr.PopupWidth / 2, screen.GameScr.PopupY + screen.GameScr.PopupHeight - 13, 2);
							return;
						}
					}
					catch (Exception ex)
					{
                        // A failure anywhere in the drawing is logged with its stack trace. The
                        // rest of the window is skipped for this call, and the method returns.
                        SupportClass.WriteStackTrace(ex);
					}
					return;
				}
				// Tab 1 of the trade window reuses the bag panel, titled with the same cI strings.
				if (TabIndex == 1)
				{
					this.DrawBagPanel(g, model.CString.cI);
				}
			}
		}
		/// <summary>
		/// While IsListOpen is set, tab 0 shows the sell panel and tab 1 the bag panel, both titled
		/// with cD. Other tab values draw nothing.
		/// </summary>
		private void PaintNotice(mGraphics g)
		{
			if (IsListOpen)
			{
				if (TabIndex == 0)
				{
					this.DrawSellPanel(g, model.CString.cD);
					return;
				}
				if (TabIndex == 1)
				{
					this.DrawBagPanel(g, model.CString.cD);
				}
			}
		}
		/// <summary>
		/// Same two-tab layout as PaintNotice, but gated on IsAlertOpen and titled with cJ.
		/// </summary>
		private void PaintPrompt(mGraphics g)
		{
			if (IsAlertOpen)
			{
				if (TabIndex == 0)
				{
					this.DrawSellPanel(g, model.CString.cJ);
					return;
				}
				if (TabIndex == 1)
				{
					this.DrawBagPanel(g, model.CString.cJ);
				}
			}
		}
		/// <summary>
		/// While HasBoxData is set, tab 0 shows the box panel and tab 1 the bag panel. Tab 0 shows
		/// a loading icon and the t text until boxItems is non-null, then the xuGui amount and the
		/// box item grid.
		/// </summary>
		private void PaintBoxPanel(mGraphics g)
		{
			if (HasBoxData)
			{
				if (TabIndex == 0)
				{
					try
					{
						// The clip is applied before the frame so the panel is drawn in the
						// clipped area.
						ApplyCameraClip(g);
						this.DrawFramePanel(g, model.CString.cE, false);
						if (player.Char.myChar().boxItems == null)
						{
							Game3.CCanvas.DrawLoadingIcon(screen.GameScr.PopupX + 90, screen.GameScr.PopupY + 75, g, false);
							mFont.Tahoma7BWhite.drawString(g, model.CString.t, screen.GameScr.PopupX + 90, screen.GameScr.PopupY + 90, 2);
						}
						else
						{
							// The xuGui amount is grouped with FormatThousands and centred 18 px
							// above the popup's bottom edge.
							mFont.Tahoma7White.drawString(g, model.CString.bY + ": " + NinjaUtil.FormatThousands(Convert.ToString(player.Char.myChar().xuGui)), screen.GameScr.PopupX + screen.GameScr.PopupWidth / 2, screen.GameScr.PopupY + screen.GameScr.PopupHeight - 18, 2);
							this.DrawItemGrid(g, player.Char.myChar().boxItems);
						}
					}
					catch (Exception ex)
					{
                        SupportClass.WriteStackTrace(ex);
					}
					return;
				}
				if (TabIndex == 1)
				{
					this.DrawBagPanel(g, model.CString.cE);
				}
			}
		}
		/// <summary>
		/// While IsCommandOpen is set, tab 0 draws a grid of item ids from AutoMNG.itemNhat and tab
		/// 1 the bag panel, both titled cE2.
		/// </summary>
		private void PaintAutoPickPanel(mGraphics g)
		{
			if (IsCommandOpen)
			{
				if (TabIndex == 0)
				{
					ApplyCameraClip(g);
					this.DrawFramePanel(g, model.CString.cE2, false);
					this.DrawItemIdGrid(g, player.AutoMNG.itemNhat);
					return;
				}
				if (TabIndex == 1)
				{
					this.DrawBagPanel(g, model.CString.cE2);
				}
			}
		}
        /// <summary>
        /// Draws the stat panel only when TabIndex is 2. It lists one boxed row for each entry of
        /// ab, and draws a class-dependent description line while a row is selected.
        /// </summary>
        private void PaintCharacterInfo(mGraphics g)
        {
            if (TabIndex == 2)
            {
                // Translating by the negative of the current translation brings the origin back to
                // (0, 0), so the absolute Popup coordinates below land where intended.
                g.translate(-g.TranslateX, -g.TranslateY);
                UiPainter.DrawFrame(screen.GameScr.PopupX, screen.GameScr.PopupY, screen.GameScr.PopupWidth, screen.GameScr.PopupHeight, g);
                screen.GameScr.DrawButtonLabel(g, model.CString.ck[(int)TabIndex], true);
                mFont.Tahoma8BBold.drawString(g, model.CString.dX, screen.GameScr.PopupX + 10, screen.GameScr.PopupY + 33, 0);
                mFont.Tahoma8BBold.drawString(g, player.Char.myChar().G + "", screen.GameScr.PopupX + screen.GameScr.PopupWidth - 10, screen.GameScr.PopupY + 33, 1);
                // Row height is a fifth of the popup height after 80 px of header and margins.
                // Rows step by num + 4 from PopupY + 52. For example, PopupHeight 200 gives num 24
                // and rows at 52, 80, 108 and so on.
                int num = (screen.GameScr.PopupHeight - 80) / 5;
                for (int i = 0; i < player.Char.myChar().ab.Length; i++)
                {
                    // Each row is outlined in AccentColor. The selected row is first filled dark
                    // and then outlined in white.
                    g.setColor(UiPainter.AccentColor);
                    // FocusDepth is a 1-based row selection; 0 means no row is selected.
                    if (screen.GameScr.FocusDepth > 0 && (int)(screen.GameScr.FocusDepth - 1) == i)
                    {
                        g.setColor(UiPainter.DarkPanelColor);
                        g.fillRect(screen.GameScr.PopupX + 5, screen.GameScr.PopupY + 52 + i * (num + 4), screen.GameScr.PopupWidth - 10, num);
                        g.setColor(UiPainter.WhiteColor);
                    }
                    g.drawRect(screen.GameScr.PopupX + 5, screen.GameScr.PopupY + 52 + i * (num + 4), screen.GameScr.PopupWidth - 10, num);
                    // Values are right-aligned and dQ labels left-aligned. (num - 10) / 2 centres
                    // a line about 10 px tall inside the row. dQ must have at least as many
                    // entries as ab.
                    mFont.Tahoma7BWhite.drawString(g, player.Char.myChar().ab[i] + "", screen.GameScr.PopupX + screen.GameScr.PopupWidth - 10, screen.GameScr.PopupY + 52 + (num - 10) / 2 + i * (num + 4), 1);
                    mFont.Tahoma7BWhite.drawString(g, model.CString.dQ[i], screen.GameScr.PopupX + 10, screen.GameScr.PopupY + 52 + (num - 10) / 2 + i * (num + 4), 0);
                }
                // The description goes where a fifth row would be (index 4). clazzId 0 always
                // shows gy[0]. Odd classes 1, 3 and 5 index gz, and even classes 2, 4 and 6 index
                // gA, both by FocusDepth - 1. Any other class draws nothing.
                if (screen.GameScr.FocusDepth > 0)
                {
                    switch (player.Char.myChar().mInfo.clazzId)
                    {
                        case 0:
                            mFont.Tahoma7Green.drawString(g, model.CString.gy[0], screen.GameScr.PopupX + 10, screen.GameScr.PopupY + 52 + (num - 10) / 2 + 4 * (num + 4), 0);
                            return;
                        case 1:
                        case 3:
                        case 5:
                            mFont.Tahoma7Green.drawString(g, model.CString.gz[screen.GameScr.FocusDepth - 1], screen.GameScr.PopupX + 10, screen.GameScr.PopupY + 52 + (num - 10) / 2 + 4 * (num + 4), 0);
                            return;
                        case 2:
                        case 4:
                        case 6:
                            mFont.Tahoma7Green.drawString(g, model.CString.gA[screen.GameScr.FocusDepth - 1], screen.GameScr.PopupX + 10, screen.GameScr.PopupY + 52 + (num - 10) / 2 + 4 * (num + 4), 0);
                            return;
                        default:
                            return;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the item at index select in the array chosen by idShop, or null. A negative
        /// select gives null. Most cases check the array length first. Cases 3, 4, 5, 10, 11, 43,
        /// 44 and 45 index directly, and the catch turns any out-of-range index or null array into
        /// null.
        /// </summary>
        private static model.Item GetItemByTab(int idShop)
        {
            try
            {
                if (screen.GameScr.select < 0)
                {
                    return null;
                }
                // Cases 11 and 43 both read CombineItems, and cases 44 and 45 share
                // aA_Renamed_Field. An idShop not listed falls through to null.
                switch (idShop)
                {
                    case 2:
                        if (screen.GameScr.PetItems2.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.PetItems2[screen.GameScr.select];
                        }
                        break;
                    case 3:
                        return player.Char.myChar().bagItems[screen.GameScr.select];
                    case 4:
                        return player.Char.myChar().boxItems[screen.GameScr.select];
                    case 5:
                        return screen.GameScr.CurrentPlayer.itemBodys[screen.GameScr.select];
                    case 6:
                        if (screen.GameScr.MountItems2.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.MountItems2[screen.GameScr.select];
                        }
                        break;
                    case 7:
                        if (screen.GameScr.EventItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.EventItems[screen.GameScr.select];
                        }
                        break;
                    case 8:
                        if (screen.GameScr.M2_Renamed_Field.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.M2_Renamed_Field[screen.GameScr.select];
                        }
                        break;
                    case 9:
                        if (screen.GameScr.CraftItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.CraftItems[screen.GameScr.select];
                        }
                        break;
                    case 10:
                        return screen.GameScr.UpgradeMaterials[screen.GameScr.select];
                    case 11:
                        return screen.GameScr.CombineItems[screen.GameScr.select];
                    case 14:
                        if (screen.GameScr.BagTabOneItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.BagTabOneItems[screen.GameScr.select];
                        }
                        break;
                    case 15:
                        if (screen.GameScr.EquipmentShopItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.EquipmentShopItems[screen.GameScr.select];
                        }
                        break;
                    case 16:
                        if (screen.GameScr.MountItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.MountItems[screen.GameScr.select];
                        }
                        break;
                    case 17:
                        if (screen.GameScr.TitleItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.TitleItems[screen.GameScr.select];
                        }
                        break;
                    case 18:
                        if (screen.GameScr.FashionItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.FashionItems[screen.GameScr.select];
                        }
                        break;
                    case 19:
                        if (screen.GameScr.EffectItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.EffectItems[screen.GameScr.select];
                        }
                        break;
                    case 20:
                        if (screen.GameScr.ArmorItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.ArmorItems[screen.GameScr.select];
                        }
                        break;
                    case 21:
                        if (screen.GameScr.Inventory.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.Inventory[screen.GameScr.select];
                        }
                        break;
                    case 22:
                        if (screen.GameScr.x2_Renamed_Field.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.x2_Renamed_Field[screen.GameScr.select];
                        }
                        break;
                    case 23:
                        if (screen.GameScr.ArmorItems2.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.ArmorItems2[screen.GameScr.select];
                        }
                        break;
                    case 24:
                        if (screen.GameScr.BootItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.BootItems[screen.GameScr.select];
                        }
                        break;
                    case 25:
                        if (screen.GameScr.A2_Renamed_Field.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.A2_Renamed_Field[screen.GameScr.select];
                        }
                        break;
                    case 26:
                        if (screen.GameScr.MaterialItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.MaterialItems[screen.GameScr.select];
                        }
                        break;
                    case 27:
                        if (screen.GameScr.BeltItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.BeltItems[screen.GameScr.select];
                        }
                        break;
                    case 28:
                        if (screen.GameScr.CapeItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.CapeItems[screen.GameScr.select];
                        }
                        break;
                    case 29:
                        if (screen.GameScr.PetItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.PetItems[screen.GameScr.select];
                        }
                        break;
                    case 32:
                        if (screen.GameScr.JewelShopItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.JewelShopItems[screen.GameScr.select];
                        }
                        break;
                    case 34:
                        if (screen.GameScr.TradeItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.TradeItems[screen.GameScr.select];
                        }
                        break;
                    case 35:
                        if (screen.GameScr.BagTabTwoItems.Length > screen.GameScr.select)
                        {
                            return screen.GameScr.BagTabTwoItems[screen.GameScr.select];
                        }
                        break;
                    case 43:
                        return screen.GameScr.CombineItems[screen.GameScr.select];
                    case 44:
                    case 45:
                        return screen.GameScr.aA_Renamed_Field[screen.GameScr.select];
                }
            }
            catch (Exception)
            {
            }
            // Reached when idShop is unlisted, when select is past a length-checked array, or
            // after any exception.
            return null;
        }
		/// <summary>
		/// Draws a title pill centred on the screen width, not the popup. Its width is the text
		/// width + 22 and its height 24, with the left edge at the centre minus half the text width
		/// minus 12.
		/// </summary>
		private static void DrawButtonLabel(mGraphics g, string title, bool arrow)
		{
			int hw = screen.GameScr.ScreenWidth / 2;
			g.setColor(UiPainter.DarkPanelColor);
			g.fillRoundRect(hw - mFont.Tahoma8BBold.getWidth(title) / 2 - 12, screen.GameScr.PopupY + 4, mFont.Tahoma8BBold.getWidth(title) + 22, 24, 6, 6);
			// Arrows show when the arrow flag is set and either no item is focused or the device
			// has pointer events.
			if ((screen.GameScr.FocusDepth == 0 || Game3.CCanvas.HasPointerEvents) & arrow)
			{
				// For the first four of every eight nRun ticks, each arrow moves 2 px outward,
				// which makes them pulse. For example, nRun 10 gives 10 % 8 = 2, so they are
				// shifted; nRun 13 gives 5, so they are not.
				model.BigImage.Draw(g, 989, hw - mFont.Tahoma8BBold.getWidth(title) / 2 - 15 - 7 - ((Game3.CCanvas.nRun % 8 <= 3) ? 2 : 0), screen.GameScr.PopupY + 16, 2, Auth.AnchorFlags.g);
				model.BigImage.Draw(g, 989, hw + mFont.Tahoma8BBold.getWidth(title) / 2 + 15 + 5 + ((Game3.CCanvas.nRun % 8 <= 3) ? 2 : 0), screen.GameScr.PopupY + 16, 0, Auth.AnchorFlags.g);
			}
			// A white outline marks that no item is selected (FocusDepth 0).
			g.setColor((screen.GameScr.FocusDepth == 0) ? UiPainter.WhiteColor : UiPainter.AccentColor);
			g.drawRoundRect(hw - mFont.Tahoma8BBold.getWidth(title) / 2 - 12, screen.GameScr.PopupY + 4, mFont.Tahoma8BBold.getWidth(title) + 22, 24, 6, 6);
			mFont.Tahoma8BBold.drawString(g, title, hw, screen.GameScr.PopupY + 9, 2);
		}
        /// <summary>
        /// While IsAwaitingReply is set, draws a scrollable grid with one cell for each
        /// ReceivedValues entry, each labelled with its index. Below it, the status text and the
        /// selected entry's value and count are shown.
        /// </summary>
        private void PaintItemGrid(mGraphics g)
        {
            if (IsAwaitingReply)
            {
                ApplyCameraClip(g);
                this.DrawFramePanel(g, new string[]  {
					model.CString.fx
				}, false);
                mFont.Tahoma7Yellow.drawString(g, Maps.TileMap.StatusText, screen.GameScr.PopupX + screen.GameScr.PopupWidth / 2, screen.GameScr.PopupY + screen.GameScr.PopupHeight - 25, 2);
                // Guards the read of both arrays at select. ReceivedCounts is read at the same
                // index and must be at least as long as ReceivedValues.
                if (screen.GameScr.select >= 0 && screen.GameScr.select < screen.GameScr.ReceivedValues.Length)
                {
                    mFont.Tahoma7White.drawString(g, string.Concat(new object[]
					{
						model.CString.fy,
						": ",
						screen.GameScr.ReceivedValues[screen.GameScr.select],
						", ",
						model.CString.fz,
						": ",
						screen.GameScr.ReceivedCounts[screen.GameScr.select]
					}), screen.GameScr.PopupX + screen.GameScr.PopupWidth / 2, screen.GameScr.PopupY + screen.GameScr.PopupHeight - 13, 2);
                }
                // Row and column of the selected cell in a grid Columns cells wide.
                int num = screen.GameScr.select / screen.GameScr.Columns;
                int num2 = screen.GameScr.select % screen.GameScr.Columns;
                // Rows is the item count divided by Columns, rounded up, with a minimum of 5 so the
                // 5-row viewport is always filled. For example, 23 values with Columns 6 give 4 rows,
                // which is raised to 5.
                screen.GameScr.Rows = screen.GameScr.ReceivedValues.Length / screen.GameScr.Columns;
                if (screen.GameScr.ReceivedValues.Length % screen.GameScr.Columns > 0)
                {
                    screen.GameScr.Rows++;
                }
                if (screen.GameScr.Rows < 5)
                {
                    screen.GameScr.Rows = 5;
                }
                // The scroller covers all Rows rows of CellSize each but shows a window of Columns
                // * CellSize + 2 by 5 * CellSize + 2. After ApplyClip, rows outside that window
                // are cut off.
                screen.GameScr.Scroller.SetWindow(screen.GameScr.Rows, screen.GameScr.CellSize, screen.GameScr.ContentX, screen.GameScr.ContentY, screen.GameScr.Columns * screen.GameScr.CellSize + 2, 5 * screen.GameScr.CellSize + 2, true, 6);
                screen.GameScr.Scroller.ApplyClip(g);
                // num3 walks the values in row-major order. Cells past the last value still get an
                // outline but no image or number.
                int num3 = 0;
                for (int i = 0; i < screen.GameScr.Rows; i++)
                {
                    for (int j = 0; j < screen.GameScr.Columns; j++)
                    {
                        g.setColor(12281361);
                        g.drawRect(screen.GameScr.ContentX + j * screen.GameScr.CellSize, screen.GameScr.ContentY + i * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
                        if (num3 < screen.GameScr.ReceivedValues.Length)
                        {
                            model.BigImage.Draw(g, 154, screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, 0, 3);
                            if (screen.GameScr.ReceivedValues[num3] >= 20)
                            {
                                // The text is the cell's index, not its value. The value only
                                // picks the font: 20 or more is red, 15–19 yellow, and below 15
                                // white. For example, a value of 17 draws its index in yellow.
                                mFont.Tahoma7BRed.drawString(g, num3 + "", screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2 - 4, 2);
                            }
                            else
                            {
                                if (screen.GameScr.ReceivedValues[num3] >= 15)
                                {
                                    mFont.Tahoma7BYellow.drawString(g, num3 + "", screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2 - 4, 2);
                                }
                                else
                                {
                                    mFont.Tahoma7BWhite.drawString(g, num3 + "", screen.GameScr.ContentX + j * screen.GameScr.CellSize + screen.GameScr.CellSize / 2, screen.GameScr.ContentY + i * screen.GameScr.CellSize + screen.GameScr.CellSize / 2 - 4, 2);
                                }
                            }
                            num3++;
                        }
                    }
                }
                // The highlight is drawn after all cells so it stays on top. It uses num and num2,
                // the row and column worked out before the loop.
                if (screen.GameScr.select >= 0)
                {
                    g.setColor(16777215);
                    g.drawRect(screen.GameScr.ContentX + num2 * screen.GameScr.CellSize, screen.GameScr.ContentY + num * screen.GameScr.CellSize, screen.GameScr.CellSize, screen.GameScr.CellSize);
                }
            }
        }
        /// <summary>
        /// Checks the items in CombineItems before sending them. It counts the non-null items and
        /// sums their StoneValues by info.index, rejects any item whose index is 11, requires at
        /// least two items, checks the price against the player's funds, and then asks for
        /// confirmation or sends directly.
        /// </summary>
        private static void TryBuySelectedItems()
        {
            int num = 0;
            int num2 = 0;
            bool anyFlagged = false;
            bool anyUnflagged = false;
            for (int i = 0; i < screen.GameScr.CombineItems.Length; i++)
            {
                if (screen.GameScr.CombineItems[i] != null)
                {
                    num++;
                    // info.index is used directly as an index into StoneValues, so every combined
                    // item's index must fall within that array.
                    num2 += screen.GameScr.StoneValues[(int)screen.GameScr.CombineItems[i].info.index];
                    // The index is added to the sum before this check, but the method returns at
                    // once, so that sum is never used.
                    if ((int)screen.GameScr.CombineItems[i].info.index == 11)
                    {
                        Game3.CCanvas.DialogBox.SetContent(model.CString.fd, null, new model.Command(model.CString.D, 1), null);
                        Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                        return;
                    }
                }
                if (screen.GameScr.CombineItems[i] != null && screen.GameScr.CombineItems[i].IsPreview)
                {
                    anyFlagged = true;
                }
                if (screen.GameScr.CombineItems[i] != null && !screen.GameScr.CombineItems[i].IsPreview)
                {
                    anyUnflagged = true;
                }
            }
            // With zero or one item there is nothing to combine, so the eZ dialog opens instead.
            if (num <= 1)
            {
                Game3.CCanvas.DialogBox.SetContent(model.CString.eZ, null, new model.Command(model.CString.D, 1), null);
                Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                return;
            }
            int j;
            // Scans the thresholds from the top down for the highest j whose value the sum
            // exceeds; j ends at -1 when the sum exceeds none. For example, with StoneValues =
            // {0,10,20,40}: a sum of 25 gives j = 2, a sum of 0 gives j = -1, and a sum of 50
            // gives j = 3.
            for (j = screen.GameScr.StoneValues.Length - 1; j >= 0; j--)
            {
                if (num2 > (int)screen.GameScr.StoneValues[j])
                {
                    break;
                }
            }
            // Clamps j to Length - 2 so that j + 1 never passes the last threshold index. A sum of
            // 50 in the example above therefore prices at StoneCombineCosts[3], the same as a sum of 25.
            if (j >= screen.GameScr.StoneValues.Length - 1)
            {
                j = screen.GameScr.StoneValues.Length - 2;
            }
            if (screen.GameScr.CombineXuOnly)
            {
                // With CombineXuOnly set, only xu counts toward the price. The other branch
                // lets xu and yen together cover it.
                if (screen.GameScr.StoneCombineCosts[j + 1] > player.Char.myChar().xu)
                {
                    Game3.CCanvas.DialogBox.SetContent(model.CString.ff, null, new model.Command(model.CString.D, 1), null);
                    Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                    return;
                }
                // In the xu-only branch, any item with IsPreview set brings up the accept dialog
                // with code 88813. With no such item, the items are sent at once with op 19.
                if (anyFlagged)
                {
                    Game3.CCanvas.ShowAcceptDialog(model.CString.fe, 88813, screen.GameScr.CombineItems, 8882, null);
                    return;
                }
                network.GameService.GetInstance().SendItemIndexesOp19(screen.GameScr.CombineItems);
                return;
            }
            else
            {
                if (screen.GameScr.StoneCombineCosts[j + 1] > player.Char.myChar().xu + player.Char.myChar().yen)
                {
                    Game3.CCanvas.DialogBox.SetContent(model.CString.ff, null, new model.Command(model.CString.D, 1), null);
                    Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                    return;
                }
                // In the xu-and-yen branch, the test is reversed: any item with IsPreview false
                // brings up the accept dialog with code 88814. Otherwise the items are sent with
                // op 20.
                if (anyUnflagged)
                {
                    Game3.CCanvas.ShowAcceptDialog(model.CString.fe, 88814, screen.GameScr.CombineItems, 8882, null);
                    return;
                }
                network.GameService.GetInstance().SendItemIndexesOp20(screen.GameScr.CombineItems);
                return;
            }
        }
        /// <summary>
        /// Checks the craft items in CombineItems. It counts items with index 455 (num), items with
        /// index 456 (num2) and other items of Kind 26 (num3), and keeps the last Kind-26 item's
        /// index in num4, which stays 0 when there is none. The message order is: more than one
        /// Kind-26 item, then count limits, then too few, then two blocked pairings. If every check
        /// passes, the items are sent with op 110.
        /// </summary>
        private static void TryCraftItems()
        {
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            short num4 = 0;
            for (int i = 0; i < screen.GameScr.CombineItems.Length; i++)
            {
                model.Item item;
                if ((item = screen.GameScr.CombineItems[i]) != null)
                {
                    if (item.info.index == 455)
                    {
                        num++;
                    }
                    else
                    {
                        if (item.info.index == 456)
                        {
                            num2++;
                        }
                        else
                        {
                            if (item.info.Kind == 26)
                            {
                                num3++;
                                num4 = item.info.index;
                            }
                        }
                    }
                }
            }
            if (num3 > 1)
            {
                Game3.CCanvas.ShowMessage(model.CString.lif);
                return;
            }
            // Each of the two counts may be at most 9. When num4 is 10 or more, both must also be
            // at most 3. For example, num4 12 with four 455 items fails here and shows ik.
            if (num <= 9 && num2 <= 9)
            {
                if (num4 < 10 || (num <= 3 && num2 <= 3))
                {
                    // At least three 455/456 items are needed in total. For example, num4 0 with
                    // five 455 and two 456 items passes, because the total is 7.
                    if (num + num2 < 3)
                    {
                        Game3.CCanvas.ShowMessage(model.CString.ij);
                        return;
                    }
                    // Two pairings are refused with ig: num4 10 with exactly three 456 items, and
                    // num4 11 with exactly three 455 items. Every other case is sent.
                    if (num4 != 10 || num2 != 3)
                    {
                        if (num4 != 11 || num != 3)
                        {
                            network.GameService.GetInstance().SendSpecialItemsOp110(screen.GameScr.CombineItems);
                            return;
                        }
                    }
                    Game3.CCanvas.ShowMessage(model.CString.ig);
                    return;
                }
            }
            Game3.CCanvas.ShowMessage(model.CString.ik);
        }
        /// <summary>
        /// Looks up a step code in QuestStepMaps. The row is chosen by s. The column is 0 when
        /// mainNV is null, otherwise nvStep + 1. When s is at least bn3.Length, the result is -3.
        /// </summary>
        public static sbyte GetNextStepCode()
        {
            if ((int)player.Char.myChar().s >= screen.GameScr.bn3.Length)
            {
                return -3;
            }
            sbyte b;
            if (player.Char.myChar().mainNV == null)
            {
                b = screen.GameScr.QuestStepMaps[(int)player.Char.myChar().s][0];
            }
            else
            {
                b = screen.GameScr.QuestStepMaps[(int)player.Char.myChar().s][player.Char.myChar().mainNV.nvStep + 1];
            }
            // A table entry of -1 is replaced by class: clazzId 0 with s 9 gives -2, classes 0–2
            // give 1, classes 3–4 give 72 and classes 5–6 give 27. Any other class keeps -1.
            if (b == -1)
            {
                if (player.Char.myChar().mInfo.clazzId == 0 && player.Char.myChar().s == 9)
                {
                    return -2;
                }
                if (player.Char.myChar().mInfo.clazzId == 0 || player.Char.myChar().mInfo.clazzId == 1 || player.Char.myChar().mInfo.clazzId == 2)
                {
                    return 1;
                }
                if (player.Char.myChar().mInfo.clazzId == 3 || player.Char.myChar().mInfo.clazzId == 4)
                {
                    return 72;
                }
                if (player.Char.myChar().mInfo.clazzId == 5 || player.Char.myChar().mInfo.clazzId == 6)
                {
                    return 27;
                }
            }
            return b;
        }

        /// <summary>
        /// Same lookup as GetNextStepCode but reading bn3. The -1 fallbacks are 9, 10 and 11 by
        /// class group, and any exception also returns -1. Callers therefore cannot tell a thrown
        /// exception from a -1 kept for another class.
        /// </summary>
        public static sbyte GetNextStepCodeSafe()
        {
            try
            {
                if ((int)player.Char.myChar().s >= screen.GameScr.bn3.Length)
                {
                    return -3;
                }
                sbyte b;
                if (player.Char.myChar().mainNV == null)
                {
                    b = screen.GameScr.bn3[(int)player.Char.myChar().s][0];
                }
                else
                {
                    b = screen.GameScr.bn3[(int)player.Char.myChar().s][player.Char.myChar().mainNV.nvStep + 1];
                }
                if (b == -1)
                {
                    if (player.Char.myChar().mInfo.clazzId == 0 && player.Char.myChar().s == 9)
                    {
                        return -2;
                    }
                    if (player.Char.myChar().mInfo.clazzId == 0 || player.Char.myChar().mInfo.clazzId == 1 || player.Char.myChar().mInfo.clazzId == 2)
                    {
                        return 9;
                    }
                    if (player.Char.myChar().mInfo.clazzId == 3 || player.Char.myChar().mInfo.clazzId == 4)
                    {
                        return 10;
                    }
                    if (player.Char.myChar().mInfo.clazzId == 5 || player.Char.myChar().mInfo.clazzId == 6)
                    {
                        return 11;
                    }
                }
                return b;
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Checks an upgrade of UpgradeItem. It adds up the StoneValues of the Kind-26 materials,
        /// then takes the cost and the required points for the item's level from the table set its
        /// slot chooses. Messages are shown in a fixed order: short of xu and yen, then short of
        /// luong, then a confirmation when the material ratio is over 250. Only after all of these
        /// does it send.
        /// </summary>
        private void TryUpgradeEnhancement()
        {
            int num = 0;
            for (int i = 0; i < screen.GameScr.UpgradeMaterials.Length; i++)
            {
                if (screen.GameScr.UpgradeMaterials[i] != null && screen.GameScr.UpgradeMaterials[i].info.Kind == 26)
                {
                    num += screen.GameScr.StoneValues[(int)screen.GameScr.UpgradeMaterials[i].info.index];
                }
            }
            bool flag = false;
            bool flag2 = false;
            int num2 = 0;
            // Only one of q, r and s picks the price and requirement tables for UpgradeItem's level. If
            // none holds, flag stays false and num2 stays 0, so the request goes straight to
            // sending.
            if (screen.GameScr.UpgradeItem.IsArmorSlot())
            {
                if (screen.GameScr.ArmorUpgradeCosts[(int)screen.GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
                {
                    flag = true;
                }
                // num2 is the material sum as a percentage of the level's required points. For
                // example, 300 points against 200 required gives 150. The slot tables must have an
                // entry for the item's level, and the point value must not be 0.
                num2 = num * 100 / screen.GameScr.ArmorUpgradePoints[(int)screen.GameScr.UpgradeItem.level];
            }
            else
            {
                if (screen.GameScr.UpgradeItem.IsAccessorySlot())
                {
                    if (screen.GameScr.AccessoryUpgradeCosts[(int)screen.GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
                    {
                        flag = true;
                    }
                    num2 = num * 100 / screen.GameScr.AccessoryUpgradePoints[(int)screen.GameScr.UpgradeItem.level];
                }
                else
                {
                    if (screen.GameScr.UpgradeItem.IsHelmetSlot())
                    {
                        if (screen.GameScr.HelmetUpgradeCosts[(int)screen.GameScr.UpgradeItem.level] > player.Char.myChar().xu + player.Char.myChar().yen)
                        {
                            flag = true;
                        }
                        num2 = num * 100 / screen.GameScr.HelmetUpgradePoints[(int)screen.GameScr.UpgradeItem.level];
                    }
                }
            }
            // The luong check applies only when BonusActive is set, and uses UpgradeBonusGold at
            // the item's level.
            if (screen.GameScr.BonusActive)
            {
                if (screen.GameScr.UpgradeBonusGold[(int)screen.GameScr.UpgradeItem.level] > player.Char.myChar().luong)
                {
                    flag2 = true;
                }
            }
            if (flag)
            {
                screen.ScrollBanner.ShowWithFont(model.CString.fh, 15, mFont.Tahoma7Red);
                return;
            }
            if (flag2)
            {
                screen.ScrollBanner.ShowWithFont(model.CString.fg, 15, mFont.Tahoma7Red);
                return;
            }
            // More than 250 percent brings up the accept dialog with code 88815 instead of
            // sending. For example, 600 points against 200 required gives 300.
            if (num2 > 250)
            {
                Game3.CCanvas.ShowAcceptDialog(model.CString.fi, 88815, null, 8882, null);
                return;
            }
            screen.GameScr.SendUpgradeRequest();
        }

        /// <summary>
        /// When UpgradeItem's IsPreview is false, a two-command menu opens (ae with id 11063, ar
        /// with id 1) instead of sending. Otherwise it sends the item, the materials and the
        /// BonusActive flag.
        /// </summary>
        public static void SendUpgradeRequest()
        {
            if (!screen.GameScr.UpgradeItem.IsPreview)
            {
                Game3.CCanvas.ShowMenuDialog(model.CString.fj, new model.Command(model.CString.ae, 11063), new model.Command(model.CString.ar, 1));
                return;
            }
            network.GameService.GetInstance().SendItemWithListAndFlag(screen.GameScr.UpgradeItem, screen.GameScr.UpgradeMaterials, screen.GameScr.BonusActive);
        }

        /// <summary>
        /// Chooses how to send aI_Renamed_Field with the items in aA_Renamed_Field. When a menu is
        /// open, op 111 is sent; when a panel is open, op 112. Otherwise, level 0 is refused with
        /// fk, and the bag must have room for the items before a confirmation menu opens.
        /// </summary>
        private static void TryTransferItems()
        {
            if (screen.GameScr.IsMenuOpen)
            {
                network.GameService.GetInstance().SendItemWithFilteredListOp111(screen.GameScr.aI_Renamed_Field, screen.GameScr.aA_Renamed_Field);
                return;
            }
            if (screen.GameScr.IsPanelOpen)
            {
                network.GameService.GetInstance().SendItemWithCountedListOp112(screen.GameScr.aI_Renamed_Field, screen.GameScr.aA_Renamed_Field);
                return;
            }
            if (screen.GameScr.aI_Renamed_Field.level == 0)
            {
                Game3.CCanvas.DialogBox.SetContent(model.CString.fk, null, new model.Command(model.CString.D, 1), null);
                Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                return;
            }
            // num starts at -1, so one empty bag slot is held back. For example, three empty slots
            // give num 2, and three non-null items then exceed it and show fl.
            int num = -1;
            int num2 = 0;
            for (int i = 0; i < player.Char.myChar().bagItems.Length; i++)
            {
                if (player.Char.myChar().bagItems[i] == null)
                {
                    num++;
                }
            }
            for (int i = 0; i < screen.GameScr.aA_Renamed_Field.Length; i++)
            {
                if (screen.GameScr.aA_Renamed_Field[i] != null)
                {
                    num2++;
                }
            }
            if (num2 > num)
            {
                Game3.CCanvas.DialogBox.SetContent(model.CString.fl, null, new model.Command(model.CString.D, 1), null);
                Game3.CCanvas.ActiveDialog = Game3.CCanvas.DialogBox;
                return;
            }
            // The confirm command with id 11087 carries aI_Renamed_Field, for whatever handles
            // that command id.
            Game3.CCanvas.ShowMenuDialog(model.CString.fm, new model.Command(model.CString.ae, 11087, screen.GameScr.aI_Renamed_Field), new model.Command(model.CString.ar, 1));
        }

        /// <summary>
        /// Selects the item as if from shop id 3, whatever idShop is passed. When lt is given, the
        /// left command is replaced by a new one that keeps lt's caption and uses id 11040.
        /// </summary>
        private void ShowItemMenu(int idShop, model.Item item, model.Command lt, model.Command rt)
        {
            this.SelectItem(3, item);
            if (lt != null)
            {
                this.left = new model.Command(lt.Caption, 11040);
            }
        }
		/// <summary>
		/// Hides the dialog, clears its subtitle, text lines and centre command, then calls
		/// ClearState for the remaining state.
		/// </summary>
		public void ClearMessage()
		{
			DialogVisible = false;
			this.Subtitle = null;
			this.ChatLines = null;
			this.center = null;
			this.ClearState();
		}
		/// <summary>
		/// Opens the info panel for item and does nothing when item is null. The panel is 120 by
		/// 120, raised to 138 high on pointer devices that are not small screens. When details are
		/// needed, one or more requests go out, and then the soft-key commands are adjusted.
		/// </summary>
		private void SelectItem(int idShop, model.Item item)
		{
			if (item != null)
			{
				this.SelectedItem = item;
				screen.GameScr.ItemTextWidth = 120;
				screen.GameScr.PanelHeight = 120;
				if (Game3.CCanvas.HasPointerEvents && !Game3.CCanvas.IsSmallScreen)
				{
					screen.GameScr.PanelHeight += 18;
				}
				ShowItemInfo = true;
				SkillPanel.Reset();
				CursorRow = 0;
				// Details are requested from the server only when ExpireMillis is 0.
				if (item.ExpireMillis == 0L)
				{
					// This send does not depend on the branch below. While a menu or panel is
					// open, an item with ExpireMillis 0 therefore causes two requests.
					if (screen.GameScr.IsMenuOpen || screen.GameScr.IsPanelOpen)
					{
						network.GameService.GetInstance().SendByteAndByteOp42((int)item.KindCode, (int)item.index);
					}
					if (IsFetchingSecond)
					{
						network.GameService.GetInstance().SendIntOp104((int)item.Position);
					}
					else
					{
						// Own items are requested by idShop. Another player's items are requested
						// through their playerId.
						if (screen.GameScr.CurrentPlayer.playerId == player.Char.myChar().playerId)
						{
							network.GameService.GetInstance().SendByteAndByteOp42(idShop, (int)item.index);
						}
						else
						{
							network.GameService.GetInstance().SendIntAndByteOp94((int)screen.GameScr.CurrentPlayer.playerId, (int)item.index);
						}
					}
				}
				// Shop id 5 also calls w() on the player's own character after the detail
				// requests.
				if (idShop == 5)
				{
					player.Char.myChar().w();
				}
				// Without pointer events, or on pointer devices that are small screens, on
				// character panel tabs 1–3 while IsCharPanelOpen is set, or on tab 0 while
				// IsStepActive is set, only gz remains as a soft command: centre is set to gz and
				// left and right are cleared.
				if (!Game3.CCanvas.HasPointerEvents || (Game3.CCanvas.HasPointerEvents && (Game3.CCanvas.IsSmallScreen || (IsCharPanelOpen && TabIndex > 0 && TabIndex < 4) || (IsStepActive && TabIndex == 0))))
				{
					this.center = screen.GameScr.gz;
					this.right = null;
					this.left = null;
				}
				// Clears pressed and held keys, so input already registered is not handled again
				// once the panel is shown.
				Game3.CCanvas.ClearKeyPressed();
				Game3.CCanvas.ClearKeyHold();
			}
		}
        /// <summary>
        /// Opens a message dialog in a 175 by 200 popup, or 175 by 140 when yesno is set. The only
        /// command is the right one, D with id 3. title is stored in Subtitle, and subtitle is
        /// wrapped into ChatLines.
        /// </summary>
        public void ShowMessageDialog(string title, string subtitle, bool yesno)
        {
            screen.Notice.Reset();
            DialogVisible = true;
            this.IsTradeDialogReady = true;
            CursorRow = 0;
            SetPopupBounds(175, 200);
            if (yesno)
            {
                screen.GameScr.PopupHeight -= 60;
            }
            this.right = new model.Command(model.CString.D, 3);
            // The chained assignment sets center to null and then left to that same null.
            this.left = (this.center = null);
            this.Subtitle = title;
            // Wrapping uses PopupWidth - 30, so it must run after SetPopupBounds. With the width
            // of 175 set there, lines wrap at 145 px.
            this.ChatLines = mFont.Tahoma7.WrapLines(subtitle, screen.GameScr.PopupWidth - 30);
        }
	}
}
