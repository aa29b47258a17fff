/*
 * Draws the scrollable popup panels of the game screen: the chat log, the nearby-player list, the
 * party list, the item-stand listings, the friend and enemy lists, and the quest panel. Each panel
 * checks its own open flag, draws a frame and title, and sets the shared static layout fields
 * ContentX and ContentY. It then sizes the shared Scroller with a row count and row height, clips
 * to the scroll window, and draws each row at its index times the row height. ScrollItemCount and
 * CursorRow are shared by every panel, and CenterOffset carries the running text y within a draw.
 * ScrollChatToBottom depends on the ContentY that the last chat draw left.
 */
using System;
using Game3;
using model;
using Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using player;
using Auth;
using Maps;

namespace screen
{
	public sealed partial class GameScr : CScreen, IActionListener, IChatListener
	{
		/// <summary>
		/// Moves the chat cursor to the last line and scrolls so that this row is the scroll
		/// target. With an empty ChatLines, CursorRow becomes -1, and DrawChatPanel then hides the
		/// cursor arrow.
		/// </summary>
		public void ScrollChatToBottom()
		{
			// These Scroller.SetWindow arguments must stay the same as the ones in DrawChatPanel, or the
			// scroll range will differ between the two. ContentY is whatever the last panel draw
			// left in it, so this call should come after the chat panel has been drawn at least
			// once.
			GameScr.ScrollItemCount = this.ChatLines.size();
			GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, 12, GameScr.PopupX, GameScr.ContentY + 12, GameScr.PopupWidth, GameScr.PopupHeight - 42 - ((this.Subtitle != null) ? 10 : 0), true, 1);
			// Example: with 30 chat lines, CursorRow is 29, and the scroll target is 29 *
			// RowHeight, which is 348 when RowHeight is 12.
			GameScr.CursorRow = this.ChatLines.size() - 1;
			GameScr.Scroller.ScrollTo(GameScr.CursorRow * GameScr.Scroller.RowHeight);
		}

		/// <summary>
		/// Draws only while ChatLines exists and DialogVisible is set. Text starts 15 px in from
		/// the popup corner, and 10 px lower when a Subtitle is shown. The scroll window begins one
		/// 12 px row below ContentY and is PopupHeight - 42 tall, 10 px less with a subtitle.
		/// Example: PopupY 50 with a subtitle gives ContentY 75 and a window top of 87.
		/// </summary>
		private void DrawChatPanel(mGraphics g)
		{
			bool flag = this.ChatLines != null && GameScr.DialogVisible;
			if (flag)
			{
				ApplyCameraClip(g);
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				bool flag2 = this.Subtitle != null;
				if (flag2)
				{
					DrawButtonLabel(g, this.Subtitle, GameScr.IsDialogOpen);
				}
				GameScr.ContentX = GameScr.PopupX + 15;
				GameScr.ContentY = GameScr.PopupY + 15;
				bool flag3 = this.Subtitle != null;
				if (flag3)
				{
					GameScr.ContentY += 10;
				}
				GameScr.ScrollItemCount = this.ChatLines.size();
				GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, 12, GameScr.PopupX, GameScr.ContentY + 12, GameScr.PopupWidth, GameScr.PopupHeight - 42 - ((this.Subtitle != null) ? 10 : 0), true, 1);
				GameScr.Scroller.ApplyClip(g);
				// CenterOffset is the running y. It is incremented before each draw, so the first
				// line lands at ContentY + 12, the same top as the scroll window.
				this.CenterOffset = GameScr.ContentY;
				bool flag4 = this.ChatLines != null;
				if (flag4)
				{
					// The font is chosen once, before the loop, so a colour prefix on one line
					// also applies to every later line until another prefix changes it. Example:
					// "c1Hello" followed by "World" draws both words in Tahoma7BYellow.
					mFont mFont = mFont.Tahoma7White;
					for (int i = 0; i < this.ChatLines.size(); i++)
					{
						string text = this.ChatLines.elementAt(i);
						// A null line ends the loop, so no line after it is drawn in this frame.
						bool flag5 = text == null;
						if (flag5)
						{
							break;
						}
						bool flag6 = mFont == null;
						if (flag6)
						{
							break;
						}
						// A line that begins with "c" and a digit from 0 to 9 has those two
						// characters removed and switches the font. A line that begins with "c"
						// followed by anything else is drawn in full with the current font.
						bool flag7 = text.StartsWith("c");
						if (flag7)
						{
							bool flag8 = text.StartsWith("c0");
							if (flag8)
							{
								text = text.Substring(2);
								mFont = mFont.Tahoma7White;
							}
							else
							{
								bool flag9 = text.StartsWith("c1");
								if (flag9)
								{
									text = text.Substring(2);
									mFont = mFont.Tahoma7BYellow;
								}
								else
								{
									bool flag10 = text.StartsWith("c2");
									if (flag10)
									{
										text = text.Substring(2);
										mFont = mFont.Tahoma7BWhite;
									}
									else
									{
										bool flag11 = text.StartsWith("c3");
										if (flag11)
										{
											text = text.Substring(2);
											mFont = mFont.Tahoma7Yellow;
										}
										else
										{
											bool flag12 = text.StartsWith("c4");
											if (flag12)
											{
												text = text.Substring(2);
												mFont = mFont.Tahoma7BRed;
											}
											else
											{
												bool flag13 = text.StartsWith("c5");
												if (flag13)
												{
													text = text.Substring(2);
													mFont = mFont.Tahoma7Red;
												}
												else
												{
													bool flag14 = text.StartsWith("c6");
													if (flag14)
													{
														text = text.Substring(2);
														mFont = mFont.Tahoma7Grey;
													}
													else
													{
														bool flag15 = text.StartsWith("c7");
														if (flag15)
														{
															text = text.Substring(2);
															mFont = mFont.Tahoma7;
														}
														else
														{
															bool flag16 = text.StartsWith("c8");
															if (flag16)
															{
																text = text.Substring(2);
																mFont = mFont.Tahoma7Blue;
															}
															else
															{
																bool flag17 = text.StartsWith("c9");
																if (flag17)
																{
																	text = text.Substring(2);
																	mFont = mFont.Tahoma7Green;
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
						// Each line is drawn 12 px below the previous one, matching the row height
						// of 12 given to SetWindow.
						mFont.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
					}
					// The arrow sits at ContentY + 13 + CursorRow * 12, next to the cursor's row.
					// A negative CursorRow draws no arrow.
					bool flag18 = GameScr.CursorRow >= 0;
					if (flag18)
					{
						BigImage.Draw(g, 942, GameScr.ContentX - 5, GameScr.ContentY + 12 + 1 + GameScr.CursorRow * 12, 0, AnchorFlags.b);
					}
				}
			}
		}

		/// <summary>
		/// Shown only while IsNearbyListOpen is set. An empty list shows the CString.gj text,
		/// centered 40 px below the popup top. Otherwise the rows are CellSize tall and five cells
		/// are visible. Each row shows an icon and "Name - bz: Level (Extra)". The page counter is
		/// drawn in both cases.
		/// </summary>
		private void DrawNearbyPlayers(mGraphics g)
		{
			bool cS = GameScr.IsNearbyListOpen;
			if (cS)
			{
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				DrawButtonLabel(g, CString.dz, false);
				GameScr.ContentX = GameScr.PopupX + 5;
				GameScr.ContentY = GameScr.PopupY + 40;
				bool flag = GameScr.NearbyPlayers.size() == 0;
				if (flag)
				{
					mFont.Tahoma7White.drawString(g, CString.gj, GameScr.PopupX + GameScr.PopupWidth / 2, GameScr.PopupY + 40, 2);
				}
				else
				{
					g.setColor(6425);
					// The backing rectangle starts 2 px above and to the left of the content
					// origin. Its height is five cells plus 8 px, so it covers the visible rows
					// with a margin.
					g.fillRect(GameScr.ContentX - 2, GameScr.ContentY - 2, GameScr.PopupWidth - 6, GameScr.CellSize * 5 + 8);
					ApplyCameraClip(g);
					// The scroll window is CellSize * 5 + 4 tall, and the clip below is 2 px
					// taller. Example: with CellSize 30, the window is 154 px and the clip is 156
					// px.
					GameScr.Scroller.SetWindow(GameScr.NearbyPlayers.size(), GameScr.CellSize, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 4, true, 1);
					GameScr.Scroller.ApplyClip(g, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 6);
					// When the list is empty, this line is not reached, so ScrollItemCount keeps
					// the value that an earlier panel draw left.
					GameScr.ScrollItemCount = GameScr.NearbyPlayers.size();
					for (int i = 0; i < GameScr.NearbyPlayers.size(); i++)
					{
						PartyMember member = GameScr.NearbyPlayers.elementAt(i);
						// Both branches place the row at the same y, because CursorRow equals i
						// when the highlight branch is taken. Only the fill and outline colours
						// differ.
						bool flag2 = GameScr.CursorRow == i;
						if (flag2)
						{
							g.setColor(UiPainter.HighlightColor);
							g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
							g.setColor(16777215);
							g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
						}
						else
						{
							g.setColor(UiPainter.PanelColor);
							g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
							g.setColor(13932896);
							g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
						}
						// The icon is centered in the cell 12 px in from the content edge. The
						// text starts at +22 px and 6 px above the cell's vertical middle.
						BigImage.Draw(g, 647, GameScr.ContentX + 12, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
						mFont.Tahoma7White.drawString(g, member.Name + " - " + CString.bz + ": " + member.Level + " (" + member.Extra + ")", GameScr.ContentX + 22, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
					}
				}
				DrawPageCounter(g);
			}
		}

		/// <summary>
		/// Uses the same five-cell layout as the nearby list, but reads its PartyMember rows from
		/// BagItems and takes each icon from member.ImageId. An entry without a Character is drawn
		/// as its name alone in green. An entry with a Character also shows its level, in yellow
		/// for row 0 and in white for the other rows.
		/// </summary>
		private void DrawPartyList(mGraphics g)
		{
			bool cR = GameScr.IsPartyListOpen;
			if (cR)
			{
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				DrawButtonLabel(g, CString.dy, false);
				GameScr.ContentX = GameScr.PopupX + 5;
				GameScr.ContentY = GameScr.PopupY + 40;
				// An empty list shows CString.gh and leaves ScrollItemCount unchanged.
				bool flag = GameScr.BagItems.size() == 0;
				if (flag)
				{
					mFont.Tahoma7White.drawString(g, CString.gh, GameScr.PopupX + GameScr.PopupWidth / 2, GameScr.PopupY + 40, 2);
				}
				else
				{
					g.setColor(6425);
					g.fillRect(GameScr.ContentX - 2, GameScr.ContentY - 2, GameScr.PopupWidth - 6, GameScr.CellSize * 5 + 8);
					ApplyCameraClip(g);
					GameScr.Scroller.SetWindow(GameScr.BagItems.size(), GameScr.CellSize, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 4, true, 1);
					GameScr.Scroller.ApplyClip(g, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 6);
					GameScr.ScrollItemCount = GameScr.BagItems.size();
					for (int i = 0; i < GameScr.BagItems.size(); i++)
					{
						PartyMember member = GameScr.BagItems.elementAt(i);
						bool flag2 = GameScr.CursorRow == i;
						if (flag2)
						{
							g.setColor(UiPainter.HighlightColor);
							g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
							g.setColor(16777215);
							g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
						}
						else
						{
							g.setColor(UiPainter.PanelColor);
							g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
							g.setColor(13932896);
							g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
						}
						BigImage.Draw(g, member.ImageId, GameScr.ContentX + 12, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
						// The level is read from member.Character, so the name-only branch is the
						// one taken when Character is null.
						bool flag3 = member.Character == null;
						if (flag3)
						{
							mFont.Tahoma7Green.drawString(g, member.Name, GameScr.ContentX + 22, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
						}
						else
						{
							// Only index 0 is drawn in yellow. Every other member with a Character
							// is drawn in white.
							bool flag4 = i == 0;
							if (flag4)
							{
								mFont.Tahoma7Yellow.drawString(g, member.Name + " - " + CString.bz + ": " + member.Character.level, GameScr.ContentX + 22, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
							}
							else
							{
								mFont.Tahoma7White.drawString(g, member.Name + " - " + CString.bz + ": " + member.Character.level, GameScr.ContentX + 22, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
							}
						}
					}
				}
				DrawPageCounter(g);
			}
		}

		/// <summary>
		/// Shown while IsFetchingSecond is set. The title is chosen by TabIndex from CString.hH.
		/// Rows are CellSize tall with five visible. Each row holds an item slot, its label and
		/// price, and its remaining time.
		/// </summary>
		private void DrawItemStands(mGraphics g)
		{
			bool flag = GameScr.IsFetchingSecond;
			if (flag)
			{
				// The row width i is the full popup width, or half of it plus 20 on
				// high-resolution canvases. Example: PopupWidth 180 gives 110 in high resolution.
				int i = GameScr.PopupWidth;
				bool isHighRes = CCanvas.IsHighResolution;
				if (isHighRes)
				{
					i = GameScr.PopupWidth / 2 + 20;
				}
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				DrawButtonLabel(g, CString.hH[GameScr.TabIndex], CCanvas.HasPointerEvents || GameScr.FocusDepth == 0);
				g.setColor(6425);
				g.fillRect(GameScr.ContentX - 2, GameScr.ContentY - 2, i - 6, GameScr.CellSize * 5 + 4);
				// A null StallListings counts as still loading: it shows the loading icon and
				// CString.t, then returns without a page counter. An empty array instead shows
				// CString.gi and the page counter.
				bool flag2 = GameScr.StallListings == null;
				if (flag2)
				{
					CCanvas.DrawLoadingIcon(GameScr.PopupX + 90, GameScr.PopupY + 75, g, false);
					mFont.Tahoma7BWhite.drawString(g, CString.t, GameScr.PopupX + 90, GameScr.PopupY + 90, 2);
					return;
				}
				ItemStand[] array = GameScr.StallListings;
				GameScr.ContentX = GameScr.PopupX + 5;
				GameScr.ContentY = GameScr.PopupY + 33;
				// Entries that are null, or whose Stored or Stored.info is null, take no row
				// drawing but keep their index, so later rows stay at j * CellSize.
				bool flag3 = array.Length != 0;
				if (flag3)
				{
					GameScr.ScrollItemCount = array.Length;
					ApplyCameraClip(g);
					GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, GameScr.CellSize, GameScr.ContentX, GameScr.ContentY, i - 3, GameScr.CellSize * 5, true, 1);
					GameScr.Scroller.ApplyClip(g, GameScr.ContentX, GameScr.ContentY, i - 3, GameScr.CellSize * 5 + 2);
					for (int j = 0; j < array.Length; j++)
					{
						ItemStand itemStand = array[j];
						ItemStand itemStand2 = itemStand;
						bool flag4 = itemStand != null;
						if (flag4)
						{
							bool flag5 = itemStand2.Stored != null;
							if (flag5)
							{
								bool flag6 = itemStand2.Stored.info != null;
								if (flag6)
								{
									// Converts DateTime.Now ticks to whole seconds since the Unix
									// epoch: 10000 ticks per millisecond and 1000 milliseconds per
									// second.
									int num = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
									// Draws only rows whose top, j * CellSize, is between one cell
									// above ScrollOffset and five cells plus 4 px below it.
									// Example: with CellSize 30 and ScrollOffset 60, the range is
									// 30 up to, but not including, 214, so rows 1 to 7 are drawn.
									bool flag7 = j * GameScr.CellSize >= GameScr.Scroller.ScrollOffset - GameScr.CellSize && j * GameScr.CellSize < GameScr.Scroller.ScrollOffset + GameScr.CellSize * 5 + 4;
									if (flag7)
									{
										bool flag8 = GameScr.select == j;
										if (flag8)
										{
											g.setColor(UiPainter.HighlightColor);
											g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.select * GameScr.CellSize + 2, i - 15, GameScr.CellSize - 4);
											g.setColor(16777215);
											g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.select * GameScr.CellSize + 2, i - 15, GameScr.CellSize - 4);
										}
										else
										{
											g.setColor(UiPainter.PanelColor);
											g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + j * GameScr.CellSize + 2, i - 15, GameScr.CellSize - 4);
											g.setColor(13932896);
											g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + j * GameScr.CellSize + 2, i - 15, GameScr.CellSize - 4);
										}
										// The item slot is a black square one cell wide inside the
										// row. Its outline switches to the selected colour when
										// GameScr.select matches this row.
										g.setColor(0);
										g.fillRect(GameScr.ContentX + 4, GameScr.ContentY + j * GameScr.CellSize + 4, GameScr.CellSize - 1, GameScr.CellSize - 8);
										g.setColor((GameScr.select == j) ? 16777215 : 12281361);
										g.drawRect(GameScr.ContentX + 4, GameScr.ContentY + j * GameScr.CellSize + 4, GameScr.CellSize - 1, GameScr.CellSize - 8);
										BigImage.Draw(g, itemStand2.Stored.info.idBigImg, GameScr.ContentX + GameScr.CellSize / 2, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2, 0, 3);
										// A quantity is shown only above 1. It is right-anchored
										// at the slot's right edge, just below the cell's middle.
										bool flag9 = itemStand2.Stored.numb > 1;
										if (flag9)
										{
											mFont.NumberYellow.drawString(g, Convert.ToString(itemStand2.Stored.numb), GameScr.ContentX + GameScr.CellSize, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 + 2, 1);
										}
										// The remaining time is itemStand2.Duration minus the seconds
										// elapsed since itemStand2.StartTime. For example, with Duration = 3600
										// and StartTime = now - 600, it is 3000. Below 60, including
										// negative values, the row shows the blue hF/hG pair;
										// otherwise it shows hE and the formatted duration.
										num = itemStand2.Duration - (num - itemStand2.StartTime);
										// The label and price lines sit about 11 px apart around
										// the cell's middle, and both are offset by the
										// NumberYellow font height. The price is passed through
										// FormatThousands before the currency text is added.
										mFont.Tahoma7White.drawString(g, CString.hD + ": " + itemStand2.Label, GameScr.ContentX + GameScr.CellSize + 7, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height - 2, 0);
										mFont.Tahoma7White.drawString(g, CString.ao + ": " + NinjaUtil.FormatThousands(Convert.ToString(itemStand2.Price)) + " " + CString.ev, GameScr.ContentX + GameScr.CellSize + 7, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height + 9, 0);
										bool flag10 = num < 60;
										if (flag10)
										{
											mFont.Tahoma7Blue.drawString(g, CString.hF, GameScr.ContentX + i - 30, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height - 2, 2);
											mFont.Tahoma7Blue.drawString(g, CString.hG, GameScr.ContentX + i - 30, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height + 9, 2);
										}
										else
										{
											mFont.Tahoma7Green.drawString(g, CString.hE, GameScr.ContentX + i - 30, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height - 2, 2);
											mFont.Tahoma7Green.drawString(g, NinjaUtil.FormatDuration(num), GameScr.ContentX + i - 30, GameScr.ContentY + j * GameScr.CellSize + GameScr.CellSize / 2 - mFont.NumberYellow.Height + 9, 2);
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// The empty case still sets ScrollItemCount, here to 0.
					GameScr.ScrollItemCount = array.Length;
					mFont.Tahoma7White.drawString(g, CString.gi, GameScr.PopupX + i / 2, GameScr.PopupY + 40, 2);
				}
				DrawPageCounter(g);
			}
		}

		/// <summary>
		/// Draws the selected list with one fixed title and an empty-list message. Rows are five
		/// cells tall and can be filtered by ShowOnlineOnly. After the loop, the scroller is sized
		/// again with the number of rows that passed the filter.
		/// </summary>
		private void DrawFriendList(mGraphics g)
		{
			// IsFriendListOpen takes precedence: it selects dB[0] with PendingInvites. Otherwise
			// IsEnemyListOpen selects dB[1] with Records.
			bool flag = GameScr.IsFriendListOpen || GameScr.IsEnemyListOpen;
			if (flag)
			{
				string text = GameScr.IsFriendListOpen ? CString.dB[0] : CString.dB[1];
				// Both lists hold NamedCode entries. Code decides the colour and whether a row is
				// shown under ShowOnlineOnly.
				ElementVector<NamedCode> entries = GameScr.IsFriendListOpen ? GameScr.PendingInvites : GameScr.Records;
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				DrawButtonLabel(g, text, false);
				bool flag2 = entries.size() > 0;
				if (flag2)
				{
					GameScr.ContentX = GameScr.PopupX + 5;
					GameScr.ContentY = GameScr.PopupY + 40;
					g.setColor(6425);
					g.fillRect(GameScr.ContentX - 2, GameScr.ContentY - 2, GameScr.PopupWidth - 6, GameScr.CellSize * 5 + 8);
					ApplyCameraClip(g);
					GameScr.Scroller.SetWindow(entries.size(), GameScr.CellSize, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 4, true, 1);
					GameScr.Scroller.ApplyClip(g, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 6);
					GameScr.ScrollItemCount = entries.size();
					// num counts only the entries that pass the filter. Row positions still use
					// the entry index i.
					int num = 0;
					for (int i = 0; i < entries.size(); i++)
					{
						NamedCode entry = entries.elementAt(i);
						// When ShowOnlineOnly is set, only entries with Code 3 are drawn and
						// counted.
						bool flag3 = !GameScr.ShowOnlineOnly || entry.Code == 3;
						if (flag3)
						{
							// Codes 1 and 2 use green, 3 uses white, and 4 uses red. Any other
							// code stays grey.
							mFont mFont = mFont.Tahoma7Grey;
							bool flag4 = entry.Code == 1 || entry.Code == 2;
							if (flag4)
							{
								mFont = mFont.Tahoma7Green;
							}
							else
							{
								bool flag5 = entry.Code == 3;
								if (flag5)
								{
									mFont = mFont.Tahoma7White;
								}
								else
								{
									bool flag6 = entry.Code == 4;
									if (flag6)
									{
										mFont = mFont.Tahoma7Red;
									}
								}
							}
							// The visible range is one cell above ScrollOffset to five cells plus
							// 8 px below it, 4 px more than in the item-stand panel.
							bool flag7 = i * GameScr.CellSize >= GameScr.Scroller.ScrollOffset - GameScr.CellSize && i * GameScr.CellSize < GameScr.Scroller.ScrollOffset + GameScr.CellSize * 5 + 8;
							if (flag7)
							{
								bool flag8 = GameScr.CursorRow == i;
								if (flag8)
								{
									g.setColor(UiPainter.HighlightColor);
									g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
									g.setColor(16777215);
									g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + GameScr.CursorRow * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
								}
								else
								{
									g.setColor(UiPainter.PanelColor);
									g.fillRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
									g.setColor(13932896);
									g.drawRect(GameScr.ContentX + 2, GameScr.ContentY + i * GameScr.CellSize + 2, GameScr.PopupWidth - 15, GameScr.CellSize - 4);
								}
								// A code-4 row also gets CString.dD in blue, right-anchored 15 px
								// from the popup's right edge.
								bool flag9 = entry.Code == 4;
								if (flag9)
								{
									// The name blinks. When CCanvas.nRun % 10 is 8 or 9, it uses
									// the red font chosen above, and on the other eight values it
									// uses yellow.
									bool flag10 = CCanvas.nRun % 10 > 7;
									if (flag10)
									{
										mFont.drawString(g, entry.Name, GameScr.ContentX + 8, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
									}
									else
									{
										mFont.Tahoma7Yellow.drawString(g, entry.Name, GameScr.ContentX + 8, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
									}
									mFont.Tahoma7Blue.drawString(g, CString.dD, GameScr.ContentX + GameScr.PopupWidth - 15, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 1);
								}
								else
								{
									mFont.drawString(g, entry.Name, GameScr.ContentX + 8, GameScr.ContentY + i * GameScr.CellSize + GameScr.CellSize / 2 - 6, 0);
								}
							}
							num++;
						}
					}
					// This second SetWindow replaces the first one's full entry count. Example: 10
					// entries, 4 with Code 3 and ShowOnlineOnly set, size the window for 4 rows.
					GameScr.ScrollItemCount = num;
					GameScr.Scroller.SetWindow(num, GameScr.CellSize, GameScr.ContentX, GameScr.ContentY, GameScr.PopupWidth - 3, GameScr.CellSize * 5 + 4, true, 1);
				}
				else
				{
					// The empty message follows the same rule as the title: dC for the friend
					// list, dR otherwise.
					mFont.Tahoma7White.drawString(g, GameScr.IsFriendListOpen ? CString.dC : CString.dR, GameScr.PopupX + GameScr.PopupWidth / 2, GameScr.PopupY + 40, 2);
				}
				DrawPageCounter(g);
			}
		}

		/// <summary>
		/// Tab 0 shows the main quest, or a hint toward the next step when there is none. Tab 1
		/// shows the side quests and the optional MysteryQuestType lines. Rows are 12 px apart.
		/// ScrollItemCount counts the lines that are drawn and finally sizes the window.
		/// </summary>
		private void DrawQuestPanel(mGraphics g)
		{
			bool cQ = GameScr.IsQuestPanelOpen;
			if (cQ)
			{
				// The count starts at 0 each frame, and the first Scroller.SetWindow call below sees that
				// 0. The real line count is only applied by the call at the end, so a change in
				// length takes effect on the next frame.
				GameScr.ScrollItemCount = 0;
				ApplyCameraClip(g);
				UiPainter.DrawFrame(GameScr.PopupX, GameScr.PopupY, GameScr.PopupWidth, GameScr.PopupHeight, g);
				DrawButtonLabel(g, CString.ds[GameScr.TabIndex], false);
				GameScr.ContentX = GameScr.PopupX + 10;
				GameScr.ContentY = GameScr.PopupY + 32;
				bool flag = GameScr.TabIndex == 0;
				if (flag)
				{
					// result marks the first unfinished step, which is drawn yellow. Every
					// unfinished step after it is grey, and finished steps are white.
					bool result = false;
					GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, 12, GameScr.PopupX, GameScr.PopupY + 32, GameScr.PopupWidth, GameScr.PopupHeight - 40, true, 1);
					GameScr.Scroller.ApplyClip(g);
					bool flag2 = player.Char.myChar().mainNV != null;
					if (flag2)
					{
						// The first currNV line resets CenterOffset to ContentY, and each later
						// line adds 12.
						for (int i = 0; i < player.Char.myChar().mainNV.currNV.Length; i++)
						{
							mFont.Tahoma7BWhite.drawString(g, player.Char.myChar().mainNV.currNV[i], GameScr.ContentX, (i == 0) ? (this.CenterOffset = GameScr.ContentY) : (this.CenterOffset += 12), 0);
							GameScr.ScrollItemCount++;
						}
						// num keeps the index of the most recent non-null step. A later null slot
						// uses it to repeat that step's text.
						int num = 0;
						for (int j = 0; j < player.Char.myChar().mainNV.nvSteps.Length; j++)
						{
							bool flag3 = player.Char.myChar().mainNV.nvSteps[j] != null;
							if (flag3)
							{
								num = j;
								string text = "- " + player.Char.myChar().mainNV.nvSteps[j];
								// A require value of -1 means the step has no progress counter, so
								// only the step text is shown.
								bool flag4 = player.Char.myChar().mainNV.require[j] != -1;
								if (flag4)
								{
									// The current step shows numHas/require. Example: nvStep 2,
									// numHas 3 and require[2] 5 give "- text 3/5", drawn yellow if
									// it is the first unfinished step. When numHas reaches 5, it
									// is drawn white.
									bool flag5 = player.Char.myChar().mainNV.nvStep == j;
									if (flag5)
									{
										text = string.Concat(text, " ", player.Char.myChar().mainNV.numHas, "/", player.Char.myChar().mainNV.require[j]);
										bool flag6 = player.Char.myChar().mainNV.numHas == player.Char.myChar().mainNV.require[j];
										if (flag6)
										{
											mFont.Tahoma7White.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
										}
										else
										{
											mFont mFont = mFont.Tahoma7Grey;
											bool flag7 = !result;
											if (flag7)
											{
												result = true;
												mFont = mFont.Tahoma7Yellow;
											}
											mFont.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
										}
									}
									else
									{
										// Earlier steps show require/require in white. Later steps
										// show "0/require".
										bool flag8 = player.Char.myChar().mainNV.nvStep > j;
										if (flag8)
										{
											text = string.Concat(text, " ", player.Char.myChar().mainNV.require[j], "/", player.Char.myChar().mainNV.require[j]);
											mFont.Tahoma7White.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
										}
										else
										{
											text += " 0/" + player.Char.myChar().mainNV.require[j];
											mFont mFont2 = mFont.Tahoma7Grey;
											bool flag9 = !result;
											if (flag9)
											{
												result = true;
												mFont2 = mFont.Tahoma7Yellow;
											}
											mFont2.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
										}
									}
								}
								else
								{
									bool flag10 = player.Char.myChar().mainNV.nvStep > j;
									if (flag10)
									{
										mFont.Tahoma7White.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
									}
									else
									{
										mFont mFont3 = mFont.Tahoma7Grey;
										bool flag11 = !result;
										if (flag11)
										{
											result = true;
											mFont3 = mFont.Tahoma7Yellow;
										}
										mFont3.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
									}
								}
								GameScr.ScrollItemCount++;
							}
							else
							{
								// A null slot at or after nvStep redraws the last non-null step's
								// text at the current y. It does not advance y or count a row.
								bool flag12 = player.Char.myChar().mainNV.nvStep <= j;
								if (flag12)
								{
									string text = "- " + player.Char.myChar().mainNV.nvSteps[num];
									mFont mFont4 = mFont.Tahoma7Grey;
									bool flag13 = !result;
									if (flag13)
									{
										result = true;
										mFont4 = mFont.Tahoma7Yellow;
									}
									mFont4.drawString(g, text, GameScr.ContentX + 5, this.CenterOffset, 0);
								}
							}
						}
						// A 5 px gap separates the step list from the detail lines.
						this.CenterOffset += 5;
						for (int k = 0; k < player.Char.myChar().mainNV.DetailLines.Length; k++)
						{
							mFont.Tahoma7White.drawString(g, player.Char.myChar().mainNV.DetailLines[k], GameScr.ContentX, this.CenterOffset += 12, 0);
							GameScr.ScrollItemCount++;
						}
					}
					else
					{
						// With no main quest, the two step codes pick the hint. A -3 from either
						// code selects CString.fX[3]. Otherwise the text is built from the NPC
						// name at index b2 and the map name at index b, or is CString.fZ.
						sbyte b = GetNextStepCode();
						sbyte b2 = GetNextStepCodeSafe();
						string text;
						bool flag14 = b != -3 && b2 != -3;
						if (flag14)
						{
							// mainNV is null in this branch, so fZ is chosen only when s is 9 and
							// clazzId is 0.
							bool flag15 = player.Char.myChar().mainNV != null || player.Char.myChar().s != 9 || player.Char.myChar().mInfo.clazzId != 0;
							if (flag15)
							{
								bool flag16 = b2 < 0 || b < 0;
								if (flag16)
								{
									// Returning here skips the cursor arrow and the closing
									// SetWindow, so the window keeps the count of 0 set at the
									// start of this frame.
									return;
								}
								text = CString.fX[0] + NonPlayerCharacter.npcs[(int)b2].name + CString.fX[1] + TileMap.mapNames[(int)b] + CString.fX[2];
							}
							else
							{
								text = CString.fZ;
							}
						}
						else
						{
							text = CString.fX[3];
						}
						// The hint is wrapped to 150 px. The first wrapped line resets
						// CenterOffset to ContentY, and each wrapped line adds one row.
						string[] array = mFont.Tahoma7White.WrapToArray(text, 150);
						for (int l = 0; l < array.Length; l++)
						{
							bool flag17 = l == 0;
							if (flag17)
							{
								mFont.Tahoma7White.drawString(g, array[l], GameScr.ContentX + 5, this.CenterOffset = GameScr.ContentY, 0);
							}
							else
							{
								mFont.Tahoma7White.drawString(g, array[l], GameScr.ContentX + 5, this.CenterOffset += 12, 0);
							}
							GameScr.ScrollItemCount++;
						}
					}
					// The cursor arrow is only drawn when FocusDepth is 1 and there is at
					// least one counted row.
					bool flag18 = GameScr.FocusDepth == 1 && GameScr.CursorRow >= 0 && GameScr.ScrollItemCount > 0;
					if (flag18)
					{
						BigImage.Draw(g, 942, GameScr.ContentX - 8, GameScr.ContentY + 2 + GameScr.CursorRow * 12, 0, AnchorFlags.b);
					}
					// This call uses PopupHeight - 44, while the first call used -40, so the
					// window height set here is the one that holds until the next draw.
					GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, 12, GameScr.PopupX, GameScr.PopupY + 32, GameScr.PopupWidth, GameScr.PopupHeight - 44, true, 1);
				}
				else
				{
					bool flag19 = GameScr.TabIndex == 1;
					if (flag19)
					{
						// Starting one row above ContentY makes the first pre-increment land
						// exactly on ContentY.
						this.CenterOffset = GameScr.ContentY - 12;
						// This first window is sized by the number of side quests. The call at the
						// end replaces it with the counted rows.
						GameScr.Scroller.SetWindow(player.Char.myChar().nvPhus.size(), 12, GameScr.PopupX, GameScr.PopupY + 32, GameScr.PopupWidth, GameScr.PopupHeight - 44, true, 1);
						GameScr.Scroller.ApplyClip(g);
						GameScr.ScrollItemCount = 0;
						for (int m = 0; m < player.Char.myChar().nvPhus.size(); m++)
						{
							NvPhu quest = player.Char.myChar().nvPhus.elementAt(m);
							mFont.Tahoma7BWhite.drawString(g, quest.typeString, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
							string text2 = "";
							// Ids 0 and 3 share CString.cY. Ids 0, 1, 3, 4 and 5 append the boss
							// name found at bossID in Boss.infos. Any id not listed leaves the
							// goal text empty.
							switch (quest.id)
							{
							case 0:
							case 3:
								text2 = CString.cY + " " + Maps.Boss.infos[quest.bossID].name;
								break;
							case 1:
								text2 = CString.cZ + " " + Maps.Boss.infos[quest.bossID].name;
								break;
							case 2:
								text2 = CString.hJ;
								break;
							case 4:
								text2 = CString.da + " " + Maps.Boss.infos[quest.bossID].name;
								break;
							case 5:
								text2 = CString.db + " " + Maps.Boss.infos[quest.bossID].name;
								break;
							case 6:
								text2 = CString.dc;
								break;
							}
							// Id 6 shows no num/Requirement counter. For every id, the line is white only
							// when num equals Requirement, and yellow otherwise.
							bool flag20 = quest.id == 6;
							if (flag20)
							{
								bool flag21 = quest.num == quest.Requirement;
								if (flag21)
								{
									mFont.Tahoma7White.drawString(g, text2, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								}
								else
								{
									mFont.Tahoma7Yellow.drawString(g, text2, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								}
							}
							else
							{
								bool flag22 = quest.num == quest.Requirement;
								if (flag22)
								{
									mFont.Tahoma7White.drawString(g, string.Concat(new object[]
									{
										text2,
										" ",
										quest.num,
										"/",
										quest.Requirement
									}), GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								}
								else
								{
									mFont.Tahoma7Yellow.drawString(g, string.Concat(new object[]
									{
										text2,
										" ",
										quest.num,
										"/",
										quest.Requirement
									}), GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								}
							}
							// Each quest counts as three rows (type, goal, note), whatever the
							// note's length. ItemTextWidth is set to PopupWidth - 25 just before
							// DrawWrappedText draws the note. An extra 12 px gap follows each
							// quest.
							GameScr.ScrollItemCount += 3;
							GameScr.ItemTextWidth = GameScr.PopupWidth - 25;
							this.DrawWrappedText(g, mFont.Tahoma7White, quest.Note, GameScr.ContentX + 5, this.CenterOffset += 12, 0);
							this.CenterOffset += 12;
						}
						// When MysteryQuestType is positive, a heading is drawn, plus one fixed
						// line for types 1 to 8. Any other positive value draws only the heading.
						// None of these lines are added to ScrollItemCount.
						bool flag23 = this.MysteryQuestType > 0;
						if (flag23)
						{
							mFont.Tahoma7White.drawString(g, "Nhiệm vụ bí ẩn", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
							int num2 = this.MysteryQuestType;
							int num3 = num2;
							switch (num3)
							{
							case 1:
								mFont.Tahoma7White.drawString(g, "- Nâng hiếu chiến lên 1.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 2:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành hang động 1 lần.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 3:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành tà thú 1 lần.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 4:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành 1 lần nâng cấp.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 5:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành 10 nhiệm vụ hàng ngày.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 6:
								mFont.Tahoma7White.drawString(g, "- Lấy 1000 điểm chiến trường.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 7:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành 1 lần thất thú ải.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							case 8:
								mFont.Tahoma7White.drawString(g, "- Hoàn thành 3 lần quay số.", GameScr.ContentX + 5, this.CenterOffset += 12, 0);
								break;
							}
						}
						bool flag24 = GameScr.FocusDepth == 1 && GameScr.CursorRow >= 0 && GameScr.ScrollItemCount > 0;
						if (flag24)
						{
							BigImage.Draw(g, 942, GameScr.ContentX - 8, GameScr.ContentY + 2 + GameScr.CursorRow * 12, 0, AnchorFlags.b);
						}
						// One more row is counted before the final window size is set. Example:
						// two side quests give 3 + 3 + 1 = 7 rows.
						GameScr.ScrollItemCount++;
						GameScr.Scroller.SetWindow(GameScr.ScrollItemCount, 12, GameScr.PopupX, GameScr.PopupY + 32, GameScr.PopupWidth, GameScr.PopupHeight - 44, true, 1);
					}
				}
			}
		}

		/// <summary>
		/// Wraps text to the popup width less 20 px. Example: PopupWidth 180 gives a 160 px wrap
		/// width.
		/// </summary>
		private static string[] WrapToPanelWidth(mFont font, string text)
		{
			return font.WrapToArray(text, GameScr.PopupWidth - 20);
		}

		/// <summary>
		/// Draws lines with a carried-over font, where only the prefixes c0, c1 and c2 switch it.
		/// Here c2 selects Tahoma7Green, while the chat panel maps c2 to Tahoma7BWhite. The first
		/// line is always drawn at y and is not counted. Each later line moves y by 12 and adds 12
		/// to CenterOffset and 1 to ScrollItemCount.
		/// </summary>
		private void DrawColorCodedLines(mGraphics g, mFont font, string[] lines, int x, int y, int startY)
		{
			// startY is replaced by y on entry, so the visibility test always measures from the
			// first line's y.
			startY = y;
			for (int i = 0; i < lines.Length; i++)
			{
				string text = lines[i];
				// A prefix changes the font for this line and for every later line until another
				// prefix appears.
				bool flag = text.StartsWith("c");
				if (flag)
				{
					bool flag2 = text.StartsWith("c0");
					if (flag2)
					{
						text = text.Substring(2);
						font = mFont.Tahoma7White;
					}
					else
					{
						bool flag3 = text.StartsWith("c1");
						if (flag3)
						{
							text = text.Substring(2);
							font = mFont.Tahoma7Yellow;
						}
						else
						{
							bool flag4 = text.StartsWith("c2");
							if (flag4)
							{
								text = text.Substring(2);
								font = mFont.Tahoma7Green;
							}
						}
					}
				}
				// The first line skips the visibility test and does not advance y or CenterOffset.
				bool flag5 = i == 0;
				if (flag5)
				{
					font.drawString(g, text, x, y, 0);
				}
				else
				{
					// The test uses Scroller.RowHeight as the row height, while y always moves 12 px.
					// Lines outside the window still advance y so that later lines keep their
					// positions.
					bool flag6 = i * GameScr.Scroller.RowHeight + startY >= GameScr.Scroller.ScrollOffset - 12 && i * GameScr.Scroller.RowHeight < GameScr.Scroller.ScrollOffset + GameScr.PopupHeight - 44;
					if (flag6)
					{
						y += 12;
						font.drawString(g, text, x, y, 0);
					}
					else
					{
						y += 12;
					}
					this.CenterOffset += 12;
					GameScr.ScrollItemCount++;
				}
			}
		}
	}
}
