/*
 * Draws the contents of a tabbed popup and turns pointer taps on it into tab, row and slot
 * selections. PaintScreen draws the frame and the tab label, then branches on TabIndex: five slots
 * and text rows from player.Char.af, a scrolled list of FriendEntry rows, an item grid, a wrapped
 * text block, or the reward panel. The painter writes ScrollItemCount, ContentX/ContentY and the
 * Scroller window on every frame. DrawPageCounter and the input handler then read that state,
 * together with the shared TabIndex, select, CursorRow and FocusDepth. HandleInput2 first handles
 * the tab arrows, which reset both scrollers, and then passes the tap to the handling for the
 * current tab.
 */
using System;

using Auth;
using Library;
using Game3;
using model;
using screen;
using player;

namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// Draws nothing unless IsStepActive is set. After the frame and label, the TabIndex
		/// branches cover 0 to 4, so any other tab shows only the frame and its label.
		/// </summary>
		private void PaintScreen(mGraphics g)
		{

			if (IsStepActive)
			{
				ApplyCameraClip(g);
				UiPainter.DrawFrame(PopupX, PopupY, PopupWidth, PopupHeight, g);

				// TabIndex is used directly as an index into CString.fC, so it must stay within
				// that array while a popup is painted.
				DrawButtonLabel(g, CString.fC[TabIndex], true);
				if (TabIndex == 0)
				{
					// Without profile data or with an empty ScrollOffsetX, the tab shows only
					// the gi message and reports a single row.
					if (player.Char.af != null && player.Char.af.ClanName != null && !player.Char.af.ClanName.Equals(""))
					{
						// The five slots take their images from this table, in order, up to af.e.
						// Slots at or past af.e draw image 1697 instead. For example, af.e = 3
						// shows the first three table images and then 1697 twice.
						int[] avt = { 1692, 1693, 1694, 1695, 1696 };
						for (int j = 0; j < avt.Length; j++)
						{
							g.setColor(0x1919);
							// Slot j starts at PopupX + 18 + j * CellSize and is CellSize - 2
							// wide, which leaves a 2 px gap between slots. With CellSize 24, slot
							// 2 starts at PopupX + 66.
							g.fillRect(PopupX + j * CellSize + 18, PopupY + 32, CellSize - 2,
									CellSize - 2);
							// FocusDepth 1 highlights the avatar slot at select. A value of
							// 2 highlights the detail box below.
							if (FocusDepth == 1 && j == select)
							{
								g.setColor(0xffffff);
							}
							else
							{
								g.setColor(0xBB6611);
							}
							g.drawRect(PopupX + j * CellSize + 18, PopupY + 32, CellSize - 2,
									CellSize - 2);
							if (j > player.Char.af.e - 1)
							{
								BigImage.Draw(g, 1697, PopupX + j * CellSize + 18 + CellSize / 2,
										PopupY + 32 + CellSize / 2, 0, 3);
							}
							else
							{
								BigImage.Draw(g, avt[j], PopupX + j * CellSize + 18 + CellSize / 2,
										PopupY + 32 + CellSize / 2, 0, 3);
							}

						}
						if (FocusDepth == 2)
						{
							g.setColor(UiPainter.DarkPanelColor);
							g.fillRect(PopupX + 7, PopupY + 60, PopupWidth - 14, PopupHeight - 68);
							g.setColor(0xffffff);
						}
						else
						{
							g.setColor(0x9C6531);
						}
						g.drawRect(PopupX + 7, PopupY + 60, PopupWidth - 14,
								PopupHeight - 68);

						ContentX = PopupX + 17;
						ContentY = PopupY + 62;
						// The row count is fixed at 12 however many lines are drawn below. The
						// scroller's row height of 12 matches the 12 px step that each text line
						// adds to ContentY.
						ScrollItemCount = 12;
						Scroller.SetWindow(ScrollItemCount, 12, PopupX, PopupY + 62, PopupWidth, PopupHeight - 72, true, 1);
						// The clip is set before the text so that rows scrolled outside the detail
						// box are cut off.
						Scroller.ApplyClip(g);
						mFont.Tahoma7BYellow.drawString(g, CString.fD[0] + player.Char.af.ClanName, ContentX, ContentY, 0);
						mFont.Tahoma7Blue1.drawString(g, CString.fD[1] + player.Char.af.j, ContentX, ContentY += 12, 0);
						// Shows af.n over a limit computed from af.d. For example, af.d = 3 gives
						// "n/60" (3 * 5 + 45).
						mFont.Tahoma7White.drawString(g, CString.fD[2]
								+ player.Char.af.n + "/" + (player.Char.af.d * 5 + 45), ContentX, ContentY += 12, 0);
						mFont.Tahoma7White.drawString(g, CString.fD[3] + player.Char.af.d, ContentX, ContentY += 12, 0);
						mFont.Tahoma7White.drawString(g,
								CString.fD[4] + player.Char.af.b + "/"
										+ player.Char.af.c, ContentX, ContentY += 12, 0);
						// The three numeric values are turned into strings and grouped by
						// FormatThousands, and each is followed by CString.ev.
						mFont.Tahoma7White.drawString(g, CString.fD[5] + NinjaUtil.FormatThousands(System.Convert.ToString(player.Char.af.g)) + " " + CString.ev, ContentX, ContentY += 12, 0);
						mFont.Tahoma7White.drawString(g, CString.fD[8] + NinjaUtil.FormatThousands(System.Convert.ToString(player.Char.af.h)) + " " + CString.ev, ContentX, ContentY += 12, 0);
						mFont.Tahoma7White.drawString(g, CString.fD[9] + NinjaUtil.FormatThousands(System.Convert.ToString(player.Char.af.i)) + " " + CString.ev, ContentX, ContentY += 12, 0);
						// Whether a line is wrapped is decided against ItemTextWidth - 10, which
						// only the tab 3 branch sets in the code shown. The wrap itself uses
						// PopupWidth - 20.
						if (mFont.Tahoma7White.getWidth(CString.fD[10] + player.Char.af.f + " " + CString.fB) > ItemTextWidth - 10)
						{
							DrawWrappedTextAt(g, mFont.Tahoma7White, CString.fD[10] + player.Char.af.f + " " + CString.fB, ContentX, ContentY += 12, 0, PopupWidth - 20);
						}
						else
						{
							mFont.Tahoma7White.drawString(g, CString.fD[10] + player.Char.af.f + " " + CString.fB, ContentX, ContentY += 12, 0);
						}
						if (mFont.Tahoma7White.getWidth(CString.fD[12] + player.Char.af.o + " " + CString.fB) > ItemTextWidth - 10)
						{
							DrawWrappedTextAt(g, mFont.Tahoma7White, CString.fD[12] + player.Char.af.o + " " + CString.fB, ContentX, ContentY += 12, 0, PopupWidth - 20);
						}
						else
						{
							mFont.Tahoma7White.drawString(g, CString.fD[12] + player.Char.af.o + " " + CString.fB, ContentX, ContentY += 12, 0);
						}
						mFont.Tahoma7White.drawString(g, CString.fD[6]
								+ player.Char.af.k, ContentX,
								ContentY += 12, 0);
						// The af.m text is wrapped on the first paint and the cached lines are
						// reused on later frames for as long as PromptLines stays non-null.
						if (PromptLines == null)
						{
							PromptLines = WrapToPanelWidth(mFont.Tahoma7Yellow, player.Char.af.m);
						}
						DrawColorCodedLines(g, mFont.Tahoma7Yellow, PromptLines, ContentX, ContentY += 12, 0);
						if (FocusDepth == 2 && CursorRow >= 0)
						{
							// The marker's y comes from PopupY rather than the running ContentY,
							// so it lines up with the scroller rows: CursorRow 3 puts it at PopupY
							// + 100.
							BigImage.Draw(g, 942, ContentX - 8, PopupY + 62 + 2 + CursorRow * 12, 0, AnchorFlags.b);
						}
						Scroller.SetWindow(ScrollItemCount, 12, PopupX, PopupY + 62, PopupWidth, PopupHeight - 72, true, 1);
					}
					else
					{
						// Reports a single row so that the scroller and the page counter still
						// have a count when only the gi message is shown.
						ScrollItemCount = 1;
						mFont.Tahoma7White.drawString(g, CString.gi, PopupX + PopupWidth / 2,
								PopupY + 40, 2);
					}
				}
				else if (TabIndex == 1)
				{
					ContentX = PopupX + 5;
					ContentY = PopupY + 32;
					if (FriendList.size() == 0)
					{
						mFont.Tahoma7White.drawString(g, CString.gi, PopupX +
								(PopupWidth / 2), PopupY + 40, 2);
						// Returning here skips SetWindow and the page counter, so ScrollItemCount
						// keeps whatever value an earlier frame left in it.
						return;
					}
					g.setColor(0x1919);
					// The background is sized for five visible rows plus padding. With CellSize 24
					// it is 128 px tall.
					g.fillRect(ContentX - 2, ContentY - 2, PopupWidth - 6, CellSize * 5 + 8);
					ApplyCameraClip(g);
					Scroller.ApplyClip(g, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 6);
					// PageIndex is restarted on each frame and serves as a running count of listed
					// entries.
					PageIndex = 0;
					for (int i = 0; i < FriendList.size(); i++)
					{
						FriendEntry mess = FriendList.elementAt(i);
						// When ShowOnlineOnly is set, only entries with e true are listed.
						// PageIndex counts only the listed entries, so it gives both the on-screen
						// row and the final row count.
						if ((!ShowOnlineOnly || mess.IsActive))
						{
							// Each row is CellSize + CellSize / 2 tall. With CellSize 24 that is
							// 36, and a row is drawn only if its shown offset lies in [scroll - 36,
							// scroll + 128). Rows outside that range are skipped but still
							// counted.
							if (PageIndex * ((CellSize + CellSize / 2)) >= Scroller.ScrollOffset - (CellSize + CellSize / 2) && PageIndex * ((CellSize + CellSize / 2)) < Scroller.ScrollOffset + CellSize * 5 + 8)
							{
								// The highlight's y is computed from CursorRow, which equals
								// PageIndex here, so the highlighted row sits where the plain row
								// would have been drawn.
								if (CursorRow == PageIndex)
								{
									g.setColor(UiPainter.HighlightColor);
									g.fillRect(ContentX + 2, ContentY + CursorRow * ((CellSize + CellSize / 2)) + 2, PopupWidth - 15,
											CellSize + CellSize / 2 - 4);
									g.setColor(0xFFFFFF);
									g.drawRect(ContentX + 2, ContentY + CursorRow * ((CellSize + CellSize / 2)) + 2, PopupWidth - 15,
											CellSize + CellSize / 2 - 4);
								}
								else
								{
									g.setColor(UiPainter.PanelColor);
									g.fillRect(ContentX + 2, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 2, PopupWidth - 15,
											CellSize + CellSize / 2 - 4);
									g.setColor(0xD49960);
									g.drawRect(ContentX + 2, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 2, PopupWidth - 15,
											CellSize + CellSize / 2 - 4);
								}
								// Within a row the icon is centred at +13, the badge at +30, and
								// the three text lines are at +5, +16 and +26, all inside the 36
								// px row that CellSize 24 gives.
								BigImage.Draw(g, mess.ImageId, ContentX + 12,
										ContentY + PageIndex * ((CellSize + CellSize / 2)) + 13, 0,
										3);
								// PosY values 4, 3, 2 and 1 each pick a badge image and a label:
								// go[0], go[1], go[2] and go[3] in that order. Any other value
								// draws no badge and no label, and its text starts further left at
								// ContentX + 22.
								if (mess.PosY == 4)
								{
									BigImage.Draw(g, 1216, ContentX + 12,
											ContentY + PageIndex * ((CellSize + CellSize / 2)) + 30, 0,
											3);
									if (mess.IsActive)
									{
										// Active rows draw the label with the overload that also
										// takes Tahoma7Grey and draw the other lines in white,
										// green and blue. Inactive rows draw every line in plain
										// grey.
										mFont.Tahoma7Yellow.drawString(g, CString.go[0] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0, mFont.Tahoma7Grey);
										mFont.Tahoma7White.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Green.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Blue1.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
									else
									{
										mFont.Tahoma7Grey.drawString(g, CString.go[0] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
								}
								else if (mess.PosY == 3)
								{
									BigImage.Draw(g, 1215, ContentX + 12,
											ContentY + PageIndex * ((CellSize + CellSize / 2)) + 30, 0,
											3);
									if (mess.IsActive)
									{
										mFont.Tahoma7Yellow.drawString(g, CString.go[1] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0, mFont.Tahoma7Grey);
										mFont.Tahoma7White.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Green.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Blue1.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
									else
									{
										mFont.Tahoma7Grey.drawString(g, CString.go[1] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
								}
								else if (mess.PosY == 2)
								{
									BigImage.Draw(g, 1217, ContentX + 12,
											ContentY + PageIndex * ((CellSize + CellSize / 2)) + 30, 0,
											3);
									if (mess.IsActive)
									{
										mFont.Tahoma7Yellow.drawString(g, CString.go[2] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0, mFont.Tahoma7Grey);
										mFont.Tahoma7White.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Green.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Blue1.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
									else
									{
										mFont.Tahoma7Grey.drawString(g, CString.go[2] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
								}
								else if (mess.PosY == 1)
								{
									BigImage.Draw(g, 1214, ContentX + 12,
											ContentY + PageIndex * ((CellSize + CellSize / 2)) + 30, 0,
											3);
									if (mess.IsActive)
									{
										mFont.Tahoma7Yellow.drawString(g, CString.go[3] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0, mFont.Tahoma7Grey);
										mFont.Tahoma7White.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Green.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Blue1.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
									else
									{
										mFont.Tahoma7Grey.drawString(g, CString.go[3] + " ", ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 45,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
								}
								else
								{
									if (mess.IsActive)
									{
										mFont.Tahoma7White.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Green.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Blue1.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
									else
									{
										mFont.Tahoma7Grey.drawString(g,
												mess.Text + " - " + CString.bz + ": " + mess.PosX, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 5, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[7] + mess.Value, ContentX + 22,
												ContentY + PageIndex * ((CellSize + CellSize / 2)) + 16, 0);
										mFont.Tahoma7Grey.drawString(g,
												CString.fD[11] + mess.Extra, ContentX + 22, ContentY + PageIndex * ((CellSize + CellSize / 2)) + 26,
												0);
									}
								}
							}
							PageIndex++;
						}
					}
					// The window is sized to the counted rows. For example, 7 listed entries with
					// CellSize 24 give 252 px of content in a 124 px window.
					Scroller.SetWindow(PageIndex, CellSize + CellSize / 2, ContentX, ContentY, PopupWidth - 3, CellSize * 5 + 4, true, 1);
					// The page counter and the input code read this count of listed entries.
					ScrollItemCount = PageIndex;
					DrawPageCounter(g);
				}
				else if (TabIndex == 3)
				{
					// Besides a clan name, this branch needs af.l to be non-empty. Otherwise it
					// falls through to the gi message.
					if (player.Char.af != null && player.Char.af.ClanName != null && !player.Char.af.ClanName.Equals("") && !player.Char.af.l.Equals(""))
					{
						ScrollItemCount = 1;
						ContentX = PopupX + 17;
						ContentY = PopupY + 34;
						ItemTextWidth = PopupWidth - 30;
						Scroller.ApplyClip(g);
						if (PromptOptions == null)
						{
							// The af.l text is wrapped once and reused on later frames for as long
							// as PromptOptions stays non-null.
							PromptOptions = WrapToPanelWidth(mFont.Tahoma7White, player.Char.af.l);
						}
						DrawColorCodedLines(g, mFont.Tahoma7White, PromptOptions, ContentX, ContentY, 0);
						if (FocusDepth == 1 && CursorRow >= 0)
						{
							// The marker sits at PopupY + 36 + CursorRow * 12, so CursorRow 2 puts
							// it at PopupY + 60.
							BigImage.Draw(g, 942, ContentX - 8, PopupY + 34 + 2 + CursorRow * 12, 0, AnchorFlags.b);
						}
						Scroller.SetWindow(ScrollItemCount, 12, PopupX, PopupY + 35, PopupWidth, PopupHeight - 44, true, 1);
					}
					else
					{
						ScrollItemCount = 1;
						mFont.Tahoma7White.drawString(g, CString.gi, PopupX + PopupWidth / 2,
								PopupY + 40, 2);
					}

				}
				else if (TabIndex == 2)
				{
					ContentX = PopupX + 3;
					ContentY = PopupY + 32;

					g.setColor(0x1919);
					// The background is Columns cells wide and five cells tall, with a 1 px border
					// on each side.
					g.fillRect(ContentX - 1, ContentY - 1, Columns * CellSize + 3, 5 * CellSize + 3);
					Item[] arrItem;
					if (player.Char.af != null && player.Char.af.p != null)
					{
						arrItem = player.Char.af.p;
					}
					else
					{
						// When there is no data, the grid gets a 30-element array whose entries
						// are all null.
						arrItem = new Item[30];
					}
					DrawItemGrid(g, arrItem);
				}
				else if (TabIndex == 4)
				{
					PaintRewardPanel(g);
				}
			}
		}

		/// <summary>
		/// Shows a 1-based "current/total" counter near the bottom of the popup. The current value
		/// comes from CursorRow, or from select while IsFetchingSecond is set, and is capped at
		/// ScrollItemCount: CursorRow 4 of 7 shows "5/7", and CursorRow 9 of 7 shows "7/7". A
		/// negative position or a count of zero draws nothing.
		/// </summary>
		private static void DrawPageCounter(mGraphics g)
		{
			ApplyCameraClip(g);
			int current = CursorRow;
			if (IsFetchingSecond)
			{
				current = select;
			}
			if (current >= 0 && ScrollItemCount > 0)
			{
				current = current + 1 < ScrollItemCount ? current + 1 : ScrollItemCount;
				mFont.Tahoma7Yellow.drawString(g, current + "/" + ScrollItemCount, PopupX + PopupWidth / 2,
						PopupY + PopupHeight - 12, 2, mFont.Tahoma7Grey);
			}
		}

		/// <summary>
		/// Handles nothing while a menu or dialog is open. Tab arrows are checked first; after
		/// that, the current tab either takes the tap and returns, or lets the method finish.
		/// </summary>
		private void HandleInput2()
		{
			if (!Game3.CCanvas.MenuScreen.IsActive && Game3.CCanvas.ActiveDialog == null)
			{
				// On screens narrower than 320 px, tab taps are ignored while ShowItemInfo is
				// set.
				if (Game3.CCanvas.isPointerJustRelease
						&& Game3.CCanvas.IsPointerInRectStrict(PopupX, PopupY, PopupWidth, AreaHeight) && (!ShowItemInfo || Game3.CCanvas.ScreenWidth >= 320))
				{
					if (Game3.CCanvas.IsPointerClick)
					{
						// The two 60x40 arrow boxes lie on either side of ButtonBaseX and do not
						// overlap. The left box lowers TabIndex by one and the right box raises it
						// by one.
						if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX - 90, PopupY + 5, 60, 40))
						{
							select = 0;
							TabIndex--;
							Library.Music.play(1, 10f);
						}
						if (Game3.CCanvas.IsPointerInRectStrict(ButtonBaseX + 20, PopupY + 5, 60, 40))
						{
							select = 0;
							TabIndex++;
							Library.Music.play(1, 10f);
						}
						// These resets run for any click inside the strip, even one that misses
						// both arrows, so such a click still clears ShowItemInfo, both scrollers
						// and the selection.
						ShowItemInfo = false;
						Scroller.Reset();
						SkillPanel.Reset();
						if (CurrentPlayer.playerId != player.Char.myChar().playerId)
						{
							// When another player is shown, only tabs 3 through the last are
							// reachable, and the index wraps within that range. With six
							// CString.ck entries, pressing left from 3 gives 2, which wraps to 5.
							if (TabIndex < 3)
							{
								TabIndex = CString.ck.Length - 1;
							}
							if (TabIndex > CString.ck.Length - 1)
							{
								TabIndex = 3;
							}
						}
						else
						{
							// For the player's own character, the index wraps over the whole range
							// 0 to ck.Length - 1.
							if (TabIndex < 0)
							{
								TabIndex = CString.ck.Length - 1;
							}
							if (TabIndex > (CString.ck.Length - 1))
							{
								TabIndex = 0;
							}
						}
						FocusDepth = 1;
						// select -1 leaves no entry chosen on the new tab.
						select = -1;
						StartBattle();
					}
				}
				Selection p;
				if (ShowItemInfo)
				{
					// While ShowItemInfo is set, SkillPanel gets the pointer before any tab does.
					// A hit copies its row into CursorRow.
					p = SkillPanel.TrackPointer();
					if (p.IsEnabled || p.IsVisible)
					{
						CursorRow = p.SelectedIndex;
						FocusDepth = 1;
					}
					// When ShowItemInfo and i_Renamed_Field are both set, the skill panel
					// takes the input and the per-tab handling is skipped.
					if (Game3.CCanvas.IsSmallScreen)
					{
						return;
					}
				}
				if (TabIndex == 0)
				{
					p = Scroller.TrackPointer();
					if (p.IsEnabled || p.IsVisible)
					{
						// Reacts only when the scroller's selection changes. Repeated events on
						// the same row just keep FocusDepth at 1.
						if (select != p.SelectedIndex)
						{
							select = p.SelectedIndex;
							// The left and center soft keys are cleared before anything rebuilds
							// them for the new selection.
							left = center = null;
							if (Game3.CCanvas.IsSmallScreen)
							{
								UpdateSoftKeys();
							}
							else if (GetItemByTab(3) != null)
							{
								Library.Music.play(1, 10f);
								ShowSelectedItemMenu();
							}
							else
							{
								ShowItemInfo = false;
								left = CancelCommand2;
							}
						}
						FocusDepth = 1;
						return;
					}
				}
				else if (TabIndex == 1)
				{
					p = Scroller.TrackPointer();
					if (p.IsEnabled || p.IsVisible)
					{
						if (select != p.SelectedIndex)
						{
							select = p.SelectedIndex;
							// An index at or past the number of skills clears the selection, and
							// the sound plays only for a valid row.
							if (p.SelectedIndex >= player.Char.myChar().mInfo.skills.Length)
							{
								select = -1;
							}
							left = center = null;
							UpdateSoftKeys();
							SkillPanel.Reset();
							CursorRow = 0;
							if (select >= 0)
							{
								Library.Music.play(1, 10f);
							}
						}
						FocusDepth = 1;
						return;
					}
					// Reached only when the main Scroller ignored the pointer. The skill panel's
					// row then becomes CursorRow.
					p = SkillPanel.TrackPointer();
					if ((p.IsEnabled || p.IsVisible) && CursorRow != p.SelectedIndex)
					{
						CursorRow = p.SelectedIndex;
					}
				}
				else if (TabIndex == 2)
				{
					if (Game3.CCanvas.isPointerJustRelease
							&& Game3.CCanvas.IsPointerInRectStrict(PopupX + 5, PopupY + 52, PopupWidth - 10, 130) && Game3.CCanvas.IsPointerClick)
					{
						// Rows are 32 px bands starting at PopupY + 52, numbered from 1: a tap 48
						// px down gives 48 / 32 = 1, then row 2.
						int row = (Game3.CCanvas.PointerY - (PopupY + 52)) / 32;
						row++;
						// Tapping the row that is already selected opens a menu with two commands.
						// The first tap on a row only selects it.
						if (row == index)
						{
							ElementVector<Command> v = new ElementVector<Command>();
							v.addElement(new Command(CString.bb, 11064));
							v.addElement(new Command(CString.bc, 11065));
							Game3.CCanvas.MenuScreen.Open(v);
						}
						FocusDepth = row;
						index = row;
						Library.Music.play(1, 10f);
						UpdateSoftKeys();
						return;
					}
				}
				else if (TabIndex == 3)
				{
					p = Scroller.TrackPointer();
					if (p.IsEnabled || p.IsVisible)
					{
						CursorRow = p.SelectedIndex;
						FocusDepth = 1;
						return;
					}
				}
				else if (TabIndex == 4)
				{
					if (Game3.CCanvas.isPointerJustRelease)
					{
						FocusDepth = 1;
						if (Game3.CCanvas.IsPointerInRectStrict(PopupX + 4, PopupY + 35, CellSize, 130))
						{
							// In C# the shift binds after the division, so the left column gives
							// even indexes: 60 px down with CellSize 24 gives 60 / 24 = 2, then
							// select 4.
							select = (Game3.CCanvas.PointerY - (PopupY + 35)) / CellSize << 1;
							left = center = null;
							Library.Music.play(1, 10f);
							UpdateSoftKeys();
						}
						if (Game3.CCanvas.IsPointerInRectStrict(PopupX + PopupWidth - 30, PopupY + 35, CellSize, 130))
						{
							// The right column gives odd indexes (row * 2 + 1) and is measured
							// from the press position PressY rather than PointerY.
							select = ((Game3.CCanvas.PressY - (PopupY + 35)) / CellSize << 1) + 1;
							left = center = null;
							Library.Music.play(1, 10f);
							UpdateSoftKeys();
						}
						if (Game3.CCanvas.IsPointerInRectStrict(PopupX + 4, PopupY + 165, PopupWidth - 8, CellSize))
						{
							// Slots in the bottom strip are numbered from 10 by column, measured
							// from PressX. An offset of 50 px with CellSize 24 gives column 2, so
							// select is 12.
							int column = (Game3.CCanvas.PressX - (PopupX + 4)) / CellSize;
							column += 10;
							select = column;
							left = center = null;
							Library.Music.play(1, 10f);
							UpdateSoftKeys();
							return;
						}
					}
				}
				else if (TabIndex == 5)
				{
					if (Game3.CCanvas.isPointerJustRelease)
					{
						// Each slot is tested against its own buttonXs/buttonYs position. Slot 4
						// uses an 84x75 box and the other slots use a CellSize square.
						for (int l = 0; l < buttonXs.Length; l++)
						{
							if (l == 4)
							{
								if (Game3.CCanvas.IsPointerInRectStrict(buttonXs[l], buttonYs[l], 84, 75) && Game3.CCanvas.IsPointerClick)
								{
									FocusDepth = 1;
									select = 4;
									UpdateSoftKeys();
									if (!Game3.CCanvas.IsSmallScreen)
									{
										if (center != null)
										{
											// On larger screens, the center command is read after
											// UpdateSoftKeys has run for the new select, and it is
											// dispatched at once only when it exists.
											this.DispatchCommand(center.ActionId, center.Data);
										}
									}
								}

							}
							else
							{
								if (Game3.CCanvas.IsPointerInRectStrict(buttonXs[l], buttonYs[l], CellSize,
										CellSize)
										&& Game3.CCanvas.IsPointerClick)
								{
									FocusDepth = 1;
									select = l;
									UpdateSoftKeys();
									if (!Game3.CCanvas.IsSmallScreen)
									{
										// The command runs only when that slot of mountItems holds
										// something. An empty slot clears ShowItemInfo
										// instead.
										if (CurrentPlayer.mountItems[select] != null)
										{
											// On larger screens, a slot dispatches the center
											// command only when its mountItems entry is non-null.
											this.DispatchCommand(center.ActionId, center.Data);
										}
										else
										{
											ShowItemInfo = false;
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

}
