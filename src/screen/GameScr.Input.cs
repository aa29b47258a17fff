/*
 * Handles one frame of player input on the game screen, reading the shared pointer flags and the
 * keyPressed and keyHold arrays on Game3.CCanvas. Pointer taps are hit-tested against on-screen
 * buttons, which turn them into the same key flags the keypad sets, and against world objects,
 * which become targets. The later stages then run in a fixed order: auto-attack timing, soft-key
 * commands, grid and list selection, the tabbed character panel, the quest panel, chat text, trade
 * blocking, and finally movement and hotkeys by character state. Many stages clear the key arrays
 * once they have acted, so a stage further down does not act on the same key in the same frame.
 */
namespace screen
{
	using System;

	public sealed partial class GameScr : CScreen, model.IActionListener, Auth.IChatListener
	{
		public override void input()
		{
			// Nothing at all is read while the menu screen is active or a notice is counting down,
			// so keys pressed then stay set in the arrays.
			if (!Game3.CCanvas.MenuScreen.IsActive && !screen.Notice.IsCountingDown)
			{
				// i is reused throughout: as a loop counter for the hit tests, to hold the
				// previous select on tab 4, and to hold the typed character for chat.
				int i;
				if (Game3.CCanvas.HasPointerEvents && !screen.ChatScreen.GetInstance().IsOpen && !Game3.CCanvas.MenuScreen.IsActive)
				{
					// -1 means no strip was hit. Later the same variable carries the skill-bar
					// slot computed from the press position.
					int clickedIndex = -1;
					if (Game3.CCanvas.IsPointerClick)
					{
						// fX2 and fY2 give the corners of 100 by 12 strips, and the first strip
						// whose rectangle holds the pointer on release is taken. After a strip is
						// handled its coordinates are set to -1.
						for (i = 0; i < fX2.Length; i++)
						{
							if (Game3.CCanvas.IsPointerInRectStrict(fX2[i], fY2[i], 100, 12) && Game3.CCanvas.isPointerJustRelease)
							{
								clickedIndex = i;
								break;
							}
						}
					}
					if (clickedIndex != -1 && !HasActivePanel() && !HasBlockingDialog() && !HasBlockingOverlay())
					{
						// Strip 0 runs only when MenuController has labels. It scans MenuItems
						// from index 3 for the first entry whose Name equals any label and selects
						// that index. For example, if MenuItems[5].Name matches Labels[0],
						// SelectIndex(5) is called. If nothing matches, -1 is selected and the
						// detail is still shown.
						if (clickedIndex == 0)
						{
							if (model.MenuController.GetInstance().Labels.size() > 0)
							{
								model.MenuController menu = model.MenuController.GetInstance();
								clickedIndex = -1;
								for (i = 3; i < menu.MenuItems.size(); i++)
								{
									model.ChatLog entry = menu.MenuItems.elementAt(i);
									for (int j = 0; j < menu.Labels.size(); j++)
									{
										if (entry.Name.Equals(menu.Labels.elementAt(j)))
										{
											clickedIndex = i;
											break;
										}
									}
									if (clickedIndex != -1)
									{
										break;
									}
								}
								model.MenuController.GetInstance().SelectIndex(clickedIndex);
								ShowAlertDetail();
								fX2[0] = fY2[0] = -1;
							}
						}
						else
						{
							// Any other strip selects item 1 in the narrow layout and item 3 in
							// the wide one. In neither layout no item is selected, but the detail
							// still opens.
							if (model.MenuController.IsNarrowLayout)
							{
								model.MenuController.GetInstance().SelectIndex(1);
							}
							else if (model.MenuController.IsWideLayout)
							{
								model.MenuController.GetInstance().SelectIndex(3);
							}
							ShowAlertDetail();
							fX2[1] = fY2[1] = -1;
						}
					}
					// handled records whether a UI control consumed the tap. Only while it stays
					// false does a tap fall through to world targeting further down. SoftKeyFocus
					// is cleared each frame and set again only by the button the pointer is over.
					bool handled = false;
					CScreen.SoftKeyFocus = -1;
					// A release inside the minimap rectangle opens the map.
					if (Game3.CCanvas.IsPointerInRectStrict(Maps.TileMap.MiniMapX, Maps.TileMap.MiniMapY, Maps.TileMap.MiniMapWidth, Maps.TileMap.MiniMapHeight))
					{
						if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
						{
							ShowMapIfNeeded();
							handled = true;
						}
					}
					if (Game3.CCanvas.HasPointerEvents && (!Game3.CCanvas.MenuScreen.IsActive || !Game3.CCanvas.IsSmallScreen) && Game3.CCanvas.ActiveDialog == null && effect.ChatEff.instance == null && !Game3.CCanvas.MenuScreen.IsActive && !HasActivePanel())
					{
						// The 34 by 34 chat button takes focus 15 while hovered. It plays a sound
						// and opens chat on release.
						if (Game3.CCanvas.IsPointerInRectStrict(sidePanelX, sidePanelY, 34, 34))
						{
							CScreen.SoftKeyFocus = 15;
							if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
							{
								Library.Music.play(1, 10f);
								screen.ChatScreen.GetInstance().Open(model.CString.gC[0]);
								handled = true;
							}
						}
						// While interaction is blocked, the pad, the buttons, the skill bar and
						// world targeting are all skipped.
						if (!IsInteractionBlocked())
						{
							// maAm selects between the normal controls and a three-button mode in
							// which the same rectangles send sendMa codes.
							if (!player.Char.myChar().maAm)
							{
								// With aE2 false, the on-screen pad goes to TouchMapper.ProcessTouch(). The fixed
								// buttons below are used only when it is true.
								if (!aE2)
								{
									TouchMapper.ProcessTouch();
								}
								else
								{
									// Each fixed button holds its keyPressed flag while the
									// pointer is inside it and drops it when the pointer is down
									// elsewhere. The movement code reads 2 as jump, 1 and 3 as
									// jumps to the left and right, and 4 and 6 as left and right.
									// Each press also calls ResetTarget.
									if (Game3.CCanvas.IsPointerInRectStrict(layoutIndex, eH, 34, 34))
									{
										CScreen.SoftKeyFocus = 3;
										Game3.CCanvas.keyPressed[2] = true;
										ResetTarget();
										handled = true;
									}
									else if (Game3.CCanvas.IsPointerDown)
									{
										Game3.CCanvas.keyPressed[2] = false;
									}
									if (Game3.CCanvas.IsPointerInRectStrict(layoutIndex - 30, eH, 30, 34))
									{
										Game3.CCanvas.keyPressed[1] = true;
										ResetTarget();
										handled = true;
									}
									else if (Game3.CCanvas.IsPointerDown)
									{
										Game3.CCanvas.keyPressed[1] = false;
									}
									if (Game3.CCanvas.IsPointerInRectStrict(layoutIndex + 34, eH, 30, 34))
									{
										Game3.CCanvas.keyPressed[3] = true;
										ResetTarget();
										handled = true;
									}
									else if (Game3.CCanvas.IsPointerDown)
									{
										Game3.CCanvas.keyPressed[3] = false;
									}
									if (Game3.CCanvas.IsPointerInRectStrict(ey, ez, 34, 34))
									{
										CScreen.SoftKeyFocus = 4;
										Game3.CCanvas.keyPressed[4] = true;
										ResetTarget();
										handled = true;
									}
									else if (Game3.CCanvas.IsPointerDown)
									{
										Game3.CCanvas.keyPressed[4] = false;
									}
									if (Game3.CCanvas.IsPointerInRectStrict(eC - 5, PendingDelay, 40, 34))
									{
										CScreen.SoftKeyFocus = 6;
										Game3.CCanvas.keyPressed[6] = true;
										ResetTarget();
										handled = true;
									}
									else if (Game3.CCanvas.IsPointerDown)
									{
										Game3.CCanvas.keyPressed[6] = false;
									}
									// The 54 by 54 button keeps keyPressed[5] set while the
									// pointer is over it. Only a release sets keyHold[5], which
									// drives the auto-attack toggle and the attack in the movement
									// code.
									if (Game3.CCanvas.IsPointerInRectStrict(eE, eF, 54, 54))
									{
										Game3.CCanvas.keyPressed[5] = true;
										CScreen.SoftKeyFocus = 5;
										if (Game3.CCanvas.isPointerJustRelease)
										{
											Game3.CCanvas.keyHold[5] = true;
											handled = true;
										}
									}
								}
							}
							else
							{
								// Three of the same rectangles become sendMa codes, each on
								// release: (ey, ez) sends 0, the jump button sends 1 and the (eC -
								// 5, PendingDelay) button sends 2. Pressed keys are cleared
								// afterwards so no movement follows.
								if (Game3.CCanvas.IsPointerInArea(ey, ez, 34, 34) && Game3.CCanvas.isPointerJustRelease)
								{
									sendMa(0);
									Game3.CCanvas.ClearKeyPressed();
								}
								if (Game3.CCanvas.IsPointerInArea(layoutIndex, eH, 34, 34) && Game3.CCanvas.isPointerJustRelease)
								{
									sendMa(1);
									Game3.CCanvas.ClearKeyPressed();
								}
								if (Game3.CCanvas.IsPointerInArea(eC - 5, PendingDelay, 40, 34) && Game3.CCanvas.isPointerJustRelease)
								{
									sendMa(2);
									Game3.CCanvas.ClearKeyPressed();
								}
							}
							// These three buttons appear only when s is above 1. They raise
							// keyHold[11], which runs CheckBagCharm, and keyHold[10], which runs
							// CheckBagFlag, and the third calls u() on our character. A long press
							// on the third one also opens the item screen further down.
							if (player.Char.myChar().s > 1)
							{
								if (Game3.CCanvas.IsPointerInRectStrict(eK, eL, 34, 34))
								{
									CScreen.SoftKeyFocus = 11;
									if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
									{
										Game3.CCanvas.keyHold[11] = true;
										handled = true;
									}
								}
								if (Game3.CCanvas.IsPointerInRectStrict(eI, RetryCount, 34, 34))
								{
									CScreen.SoftKeyFocus = 10;
									if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
									{
										Library.Music.play(1, 10f);
										Game3.CCanvas.keyHold[10] = true;
										handled = true;
									}
								}
								if (Game3.CCanvas.IsPointerInRectStrict(eM, eN, 34, 34))
								{
									CScreen.SoftKeyFocus = 13;
									if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
									{
										player.Char.myChar().u();
										Library.Music.play(1, 10f);
										handled = true;
									}
								}
							}
							// The skill bar needs at least two skills. It is a horizontal strip of
							// 30 px slots, or, when spriteHeight is false, also a vertical
							// column of 25 px slots.
							if (player.Char.myChar().mySkills.size() >= 2 && (Game3.CCanvas.IsPointerInRectStrict(slotBaseX + SlotOffsetsX[0], SlotOffsetsY[0], SkillList.Length * 30, 30) || (!Game3.CCanvas.IsLargeScreen && Game3.CCanvas.IsPointerInRectStrict(slotBaseX + SlotOffsetsX[0], SlotOffsetsY[0], 30, SkillList.Length * 25))))
							{
								// The slot index comes from the press offset divided by the slot
								// size. On a large screen the strip is horizontal: a press 75 px
								// right of slotBaseX + SlotOffsetsX[0] gives 75 / 30 = 2.
								// Otherwise the strip is vertical and the offset is measured from
								// eR + SlotOffsetsY[0] in 25 px steps.
								if (Game3.CCanvas.IsPointerClick && Game3.CCanvas.isPointerJustRelease)
								{
									if (!Game3.CCanvas.IsLargeScreen)
									{
										clickedIndex = (Game3.CCanvas.PressY - (eR + SlotOffsetsY[0])) / 25;
									}
									else
									{
										clickedIndex = (Game3.CCanvas.PressX - (slotBaseX + SlotOffsetsX[0])) / 30;
									}
									cycleIndex = clickedIndex;
									if (select < 0)
									{
										select = 0;
									}
									// Only the top end is clamped, to the last entry of SkillList.
									// The chosen skill is used at once and SkipPlayerMenu is set.
									if (cycleIndex > SkillList.Length - 1)
									{
										cycleIndex = SkillList.Length - 1;
									}
									handled = true;
									useSkill(SkillList[cycleIndex], false);
									SkipPlayerMenu = true;
								}
							}
							// Lifting the pointer releases every direction flag the pad buttons
							// set, so the character stops when the finger is lifted.
							if (Game3.CCanvas.isPointerJustRelease)
							{
								Game3.CCanvas.keyPressed[1] = false;
								Game3.CCanvas.keyPressed[2] = false;
								Game3.CCanvas.keyPressed[3] = false;
								Game3.CCanvas.keyPressed[4] = false;
								Game3.CCanvas.keyPressed[6] = false;
							}
							// An unconsumed tap is tested against bosses, NPCs, other characters
							// and dropped items, in that order. Each loop stops at its first hit,
							// but the later loops still run, so when hit boxes overlap the last
							// category hit wins. For example, a tap over both a boss and an item
							// ends with actItemRoi set and actBossTD null.
							if (!handled && !HasActivePanel() && !HasBlockingDialog() && !HasBlockingOverlay() && Game3.CCanvas.IsPointerClick)
							{
								for (i = 0; i < bosses.size(); i++)
								{
									Maps.Boss boss = bosses.elementAt(i);
									// Hit boxes are centred on x and rise from y by the sprite or
									// body height, so y is treated as the feet.
									if (boss.IsOnScreen() && Game3.CCanvas.IsPointerInRect(boss.x - boss.width / 2, boss.y - boss.spriteHeight, boss.width, boss.spriteHeight) && Game3.CCanvas.isPointerJustRelease)
									{
										player.Char.myChar().actBossTD = boss;
										player.Char.myChar().q2();
										player.Char.myChar().actChar = null;
										player.Char.myChar().actItemRoi = null;
										player.Char.x2 = true;
										break;
									}
								}
								i = 0;
								while (i < npcVector.size())
								{
									player.NonPlayerCharacter npc = npcVector.elementAt(i);
									if (npc.m2() && Game3.CCanvas.IsPointerInRect(npc.x - npc.ag / 2, npc.y - npc.bodyHeight, npc.ag, npc.bodyHeight) && Game3.CCanvas.isPointerJustRelease)
									{
										player.Char.myChar().actBossTD = null;
										player.Char.myChar().q2();
										player.Char.myChar().actNPC = npc;
										player.Char.myChar().actChar = null;
										player.Char.myChar().actItemRoi = null;
										player.Char.x2 = true;
										break;
									}
									i++;
								}
								i = 0;
								while (i < charVector.size())
								{
									player.Char character = charVector.elementAt(i);
									if (character.m2() && !character.v2() && Game3.CCanvas.IsPointerInRect(character.x - character.ag / 2, character.y - character.bodyHeight, character.ag, character.bodyHeight) && Game3.CCanvas.isPointerJustRelease)
									{
										player.Char.myChar().actBossTD = null;
										player.Char.myChar().q2();
										player.Char.myChar().actChar = character;
										player.Char.myChar().actItemRoi = null;
										player.Char.x2 = true;
										break;
									}
									i++;
								}
								i = 0;
								while (i < itemRoiVector.size())
								{
									model.ItemRoi itemRoi = itemRoiVector.elementAt(i);
									// Item boxes are a fixed 24 by 24, centred horizontally on x
									// and lying directly above y.
									if (Game3.CCanvas.IsPointerInRect(itemRoi.x - 12, itemRoi.y - 24, 24, 24) && Game3.CCanvas.isPointerJustRelease)
									{
										player.Char.myChar().actBossTD = null;
										player.Char.myChar().q2();
										player.Char.myChar().actChar = null;
										player.Char.myChar().actItemRoi = itemRoi;
										player.Char.x2 = true;
										break;
									}
									i++;
								}
							}
						}
					}
				}
				// Auto-attack timing is skipped on map 130 and while the boss skill is ready.
				if (Maps.TileMap.mapID != 130 && !IsBossSkillReady())
				{
					// 621355968000000000 is the .NET tick count at the Unix epoch, and dividing by
					// 10000 turns ticks into milliseconds, so now is Unix time in milliseconds.
					long now = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
					bool autoToggled = false;
					// Any direction hold cancels the pickup countdown and switches auto-attack
					// off.
					if (Game3.CCanvas.keyHold[2] || Game3.CCanvas.keyHold[4] || Game3.CCanvas.keyHold[6] || Game3.CCanvas.keyHold[1] || Game3.CCanvas.keyHold[3])
					{
						itemPickupState = 0;
						if (isAutoAttacking)
						{
							player.Char.myChar().bD2 = false;
							isAutoAttacking = false;
						}
					}
					// The attack key works in three ways. With itemPickupState at 0, a second
					// press within 800 ms arms state 10 and consumes the key: presses at 1000 and
					// 1500 are 500 ms apart. This needs a boss target, a current skill with enough
					// MP that is either learned or has no level cap, and itemBodys[1]. If the
					// state is already armed, the key turns auto-attack on unless it is already on
					// or state is 14. Otherwise it resets everything. LastTickMs is updated on
					// every press.
					if (Game3.CCanvas.keyHold[5] && !HasActivePanel())
					{
						if (itemPickupState == 0)
						{
							if (now - LastTickMs < 800L)
							{
								// The mp check is true when actSkill is null, but the next clause
								// also requires actSkill to be non-null, so a current skill is
								// always needed.
								if ((player.Char.myChar().actSkill == null || player.Char.myChar().mp >= player.Char.myChar().actSkill.mpUse) && (player.Char.myChar().actSkill != null && (player.Char.myChar().actSkill.info.lvMax <= 0 || player.Char.myChar().actSkill.level != 0) && player.Char.myChar().itemBodys[1] != null) && player.Char.myChar().actBossTD != null)
								{
									itemPickupState = 10;
									Game3.CCanvas.keyHold[5] = false;
								}
							}
						}
						else if (!isAutoAttacking && player.Char.myChar().state != 14)
						{
							isAutoAttacking = !isAutoAttacking;
							player.Char.myChar().bD2 = !player.Char.myChar().bD2;
							autoToggled = true;
						}
						else
						{
							itemPickupState = 0;
							if (isAutoAttacking)
							{
								player.Char.myChar().bD2 = false;
								isAutoAttacking = false;
							}
							Game3.CCanvas.keyHold[6] = false;
							Game3.CCanvas.keyHold[4] = false;
						}
						LastTickMs = now;
					}
					// Skipped on the frame the toggle fires. While the state is armed and a boss
					// or item is targeted, the attack runs every tenth frame. The state counts
					// down but stops at 1, so 10 becomes 1 after nine frames and then stays armed
					// until a reset.
					if (!autoToggled)
					{
						if (Game3.CCanvas.nRun % 10 == 0 && itemPickupState > 0 && (player.Char.myChar().actBossTD != null || player.Char.myChar().actItemRoi != null))
						{
							RunAutoAttack(true);
						}
						if (itemPickupState > 1)
						{
							itemPickupState--;
						}
					}
				}
				// On touch screens, a long press on the (eM, eN) button opens the item screen. On
				// keypads the same happens when keyPressed[13] stays down past the press timeout.
				// Neither happens while a target is set.
				if (Game3.CCanvas.HasPointerEvents)
				{
					if (Game3.CCanvas.IsPointerDown && !Game3.CCanvas.isPointerJustRelease && Game3.CCanvas.IsPointerInRectStrict(eM, eN, 34, 34) && !HasTarget && Game3.CCanvas.IsPointerClick && Game3.CCanvas.IsPressTimedOut())
					{
						ShowItemScreen();
					}
				}
				else if (Game3.CCanvas.keyPressed[13] && !HasTarget && Game3.CCanvas.IsPressTimedOut())
				{
					ShowItemScreen();
				}
				// While a chat effect is shown, only its action command responds, to the centre
				// key. The left and right soft keys are ignored.
				if (effect.ChatEff.instance != null)
				{
					model.Command instance = effect.ChatEff.instance.ActionCommand;
					if ((Game3.CCanvas.keyHold[5] || CScreen.IsCommandPressed(instance)) && instance != null)
					{
						Game3.CCanvas.isPointerJustRelease = false;
						Game3.CCanvas.keyHold[5] = false;
						CScreen.SoftKeyFocus = -1;
						if (instance != null)
						{
							instance.Perform();
						}
					}
				}
				else if (!screen.ChatScreen.GetInstance().IsOpen)
				{
					if (Game3.CCanvas.keyHold[12] || CScreen.IsCommandPressed(Game3.CCanvas.curScr.left))
					{
						if (left != null)
						{
							Game3.CCanvas.isPointerJustRelease = false;
							Game3.CCanvas.IsPointerClick = false;
							Game3.CCanvas.keyHold[12] = false;
							CScreen.SoftKeyFocus = -1;
							if (left != null)
							{
								Library.Music.play(1, 10f);
								left.Perform();
							}
						}
					}
					if (Game3.CCanvas.keyHold[13] || CScreen.IsCommandPressed(Game3.CCanvas.curScr.right))
					{
						if (right != null)
						{
							Game3.CCanvas.isPointerJustRelease = false;
							Game3.CCanvas.IsPointerClick = false;
							Game3.CCanvas.keyHold[13] = false;
							CScreen.SoftKeyFocus = -1;
							if (right != null)
							{
								Library.Music.play(1, 10f);
								right.Perform();
							}
						}
					}
					if ((Game3.CCanvas.keyHold[5] || CScreen.IsCommandPressed(Game3.CCanvas.curScr.center)) && center != null)
					{
						Game3.CCanvas.isPointerJustRelease = false;
						Game3.CCanvas.keyHold[5] = false;
						CScreen.SoftKeyFocus = -1;
						if (center != null)
						{
							Library.Music.play(1, 10f);
							center.Perform();
						}
					}
				}
				else
				{
					if (screen.ChatScreen.GetInstance().SendCommand != null && (Game3.CCanvas.keyHold[12] || CScreen.IsCommandPressed(screen.ChatScreen.GetInstance().SendCommand)) && screen.ChatScreen.GetInstance().SendCommand != null)
					{
						Library.Music.play(1, 10f);
						screen.ChatScreen.GetInstance().SendCommand.Perform();
					}
					if (screen.ChatScreen.GetInstance().BackCommand != null && (Game3.CCanvas.keyHold[13] || CScreen.IsCommandPressed(screen.ChatScreen.GetInstance().BackCommand)) && screen.ChatScreen.GetInstance().BackCommand != null)
					{
						Library.Music.play(1, 10f);
						screen.ChatScreen.GetInstance().BackCommand.Perform();
					}
					if (screen.ChatScreen.GetInstance().MenuCommand != null && (Game3.CCanvas.keyHold[5] || CScreen.IsCommandPressed(screen.ChatScreen.GetInstance().MenuCommand)) && screen.ChatScreen.GetInstance().MenuCommand != null)
					{
						Library.Music.play(1, 10f);
						screen.ChatScreen.GetInstance().MenuCommand.Perform();
					}
				}
				// Grid over ReceivedValues. Left/right wrap around. Up/down move by Columns and stay
				// put at the edges. The scroll target is the row, select / Columns. For example,
				// select 12 with 5 columns scrolls to row 2.
				if (IsAwaitingReply && Game3.CCanvas.ActiveDialog == null)
				{
					bool moved = false;
					if (Game3.CCanvas.keyHold[4])
					{
						if (--select < 0)
						{
							select = ReceivedValues.Length - 1;
						}
						moved = true;
					}
					else if (Game3.CCanvas.keyHold[6])
					{
						if (++select >= ReceivedValues.Length)
						{
							select = 0;
						}
						moved = true;
					}
					else if (Game3.CCanvas.keyHold[8])
					{
						if (select + Columns <= ReceivedValues.Length - 1)
						{
							select += Columns;
						}
						moved = true;
					}
					else if (Game3.CCanvas.keyHold[2])
					{
						if (select - Columns >= 0)
						{
							select -= Columns;
						}
						moved = true;
					}
					// After a key move the keys are cleared, so the list and panel handling below
					// does not move again on the same press.
					if (moved)
					{
						Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
						Game3.CCanvas.ClearKeyPressed();
						Game3.CCanvas.ClearKeyHold();
					}
					// Pointer tracking can replace the key selection. The sound plays only when
					// the selection reports IsVisible.
					if (Game3.CCanvas.HasPointerEvents)
					{
						Auth.Selection selection = Scroller.TrackPointer();
						if (selection.IsEnabled || selection.IsVisible)
						{
							select = selection.SelectedIndex;
							if (selection.IsVisible)
							{
								Library.Music.play(1, 10f);
							}
						}
					}
				}
				// Only one list panel is driven per frame. IsFetchingSecond is handled first, then
				// IsPartyListOpen, IsNearbyListOpen, IsFriendListOpen, IsEnemyListOpen, HasTarget, IsDuelListOpen and IsTransitioning, in that order. When the IsPartyListOpen
				// list is empty, navigation and key clearing are skipped.
				if (IsTransitioning || IsPartyListOpen || IsNearbyListOpen || IsFriendListOpen || IsEnemyListOpen || HasTarget || IsDuelListOpen || IsFetchingSecond)
				{
					// In this mode only the pointer is read, and the key arrays are not cleared
					// here.
					if (IsFetchingSecond)
					{
						if (IsFetchingSecond)
						{
							Auth.Selection selection = Scroller.TrackPointer();
							if (selection.IsEnabled || selection.IsVisible)
							{
								select = selection.SelectedIndex;
								// A pointer selection past the end of StallListings counts as
								// no selection (-1). A valid one moves focus into the list.
								if (selection.SelectedIndex >= StallListings.Length)
								{
									select = -1;
								}
								if (select >= 0)
								{
									FocusDepth = 1;
								}
								// Soft keys are rebuilt after any pointer change, including one
								// that clears the selection.
								BuildSoftKeys();
							}
						}
					}
					else if (!IsPartyListOpen || BagItems.size() != 0)
					{
						if (IsPartyListOpen)
						{
							// The bag, nearby-player, character and entry lists stop at their
							// ends. The IsFriendListOpen and IsEnemyListOpen lists (length cH_Renamed_Field) wrap around.
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= BagItems.size())
								{
									CursorRow = BagItems.size() - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshMemberCommand();
						}
						else if (IsNearbyListOpen)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= NearbyPlayers.size())
								{
									CursorRow = NearbyPlayers.size() - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshPartyCommands();
						}
						else if (IsFriendListOpen)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= ScrollItemCount)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = ScrollItemCount - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshStockCommand();
						}
						else if (IsEnemyListOpen)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= ScrollItemCount)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = ScrollItemCount - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshLotCommand();
						}
						else if (HasTarget)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= charVector.size())
								{
									CursorRow = charVector.size() - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							// On devices without pointer events, a positive ActiveCharIndex
							// scrolls to the cursor row again every frame.
							if (ActiveCharIndex > 0 && !Game3.CCanvas.HasPointerEvents)
							{
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshCharCommands();
						}
						else if (IsDuelListOpen)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= Entries.size())
								{
									CursorRow = Entries.size() - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshSellCommand();
						}
						else if (IsTransitioning)
						{
							if (Game3.CCanvas.keyHold[8])
							{
								if (++CursorRow >= Entries.size())
								{
									CursorRow = Entries.size() - 1;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (--CursorRow < 0)
								{
									CursorRow = 0;
								}
								Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
							}
							RefreshItemCommands();
						}
						// Pointer rows are checked against each list's own size. Note that the
						// friend and enemy lists are measured by PendingInvites and Records here,
						// while key navigation uses ScrollItemCount. A row at or past the size
						// sets the cursor to -1.
						if (Game3.CCanvas.HasPointerEvents && Game3.CCanvas.ActiveDialog == null && !Game3.CCanvas.MenuScreen.IsActive)
						{
							int itemCount = 0;
							if (IsPartyListOpen)
							{
								itemCount = BagItems.size();
							}
							else if (IsFriendListOpen)
							{
								itemCount = PendingInvites.size();
							}
							else if (IsEnemyListOpen)
							{
								itemCount = Records.size();
							}
							else if (IsNearbyListOpen)
							{
								itemCount = NearbyPlayers.size();
							}
							else if (HasTarget)
							{
								itemCount = charVector.size();
							}
							else if (IsDuelListOpen)
							{
								itemCount = Entries.size();
							}
							else if (IsTransitioning)
							{
								itemCount = Entries.size();
							}
							Auth.Selection selection = Scroller.TrackPointer();
							if (selection.IsEnabled || selection.IsVisible)
							{
								CursorRow = selection.SelectedIndex;
								if (selection.SelectedIndex >= itemCount)
								{
									CursorRow = -1;
								}
								if (CursorRow >= 0 && selection.IsVisible)
								{
									Library.Music.play(1, 10f);
								}
								if (IsPartyListOpen)
								{
									RefreshMemberCommand();
								}
								else if (IsFriendListOpen)
								{
									RefreshStockCommand();
								}
								else if (IsEnemyListOpen)
								{
									RefreshLotCommand();
								}
								else if (HasTarget)
								{
									RefreshCharCommands();
								}
								else if (IsDuelListOpen)
								{
									RefreshSellCommand();
								}
								else if (IsTransitioning)
								{
									RefreshItemCommands();
								}
							}
						}
						// Keys are cleared after any list is handled, so the panels and the
						// movement code below ignore this frame's presses.
						Game3.CCanvas.ClearKeyPressed();
						Game3.CCanvas.ClearKeyHold();
					}
				}
				HandleInput();
				// Tabbed panel. When FocusDepth is 0, focus is on the tab strip: left/right
				// switch tabs, and down enters the tab. When CurrentPlayer is not our own
				// character (playerId differs), only tabs 3 to 5 are reachable and they wrap among
				// themselves. Example: left from 3 goes to 5. For our own character, all tabs in
				// CString.ck wrap.
				if (IsCharPanelOpen && TabIndex != -1 && Game3.CCanvas.ActiveDialog == null)
				{
					// On the tab strip, the centre and left soft keys are cleared every frame, and
					// only tab 0 gets a left command. Down enters the tab with the cursor and both
					// scrollers reset. StartBattle runs after every tab switch, and UpdateSoftKeys
					// runs every frame here.
					if (FocusDepth == 0)
					{
						GameScr gameScr;
						left = (gameScr = this).center = null;
						if (TabIndex == 0)
						{
							left = new model.Command(model.CString.aa, 110221);
						}
						if (Game3.CCanvas.keyHold[8])
						{
							FocusDepth = 1;
							select = 0;
							CursorRow = 0;
							Scroller.Reset();
							SkillPanel.Reset();
						}
						if (Game3.CCanvas.keyHold[4])
						{
							select = 0;
							CursorRow = -1;
							TabIndex--;
							Scroller.Reset();
							SkillPanel.Reset();
							if (CurrentPlayer.playerId != player.Char.myChar().playerId)
							{
								if (TabIndex < 3)
								{
									TabIndex = 5;
								}
							}
							else
							{
								if (TabIndex < 0)
								{
									TabIndex = model.CString.ck.Length - 1;
								}
							}
							StartBattle();
						}
						if (Game3.CCanvas.keyHold[6])
						{
							select = 0;
							CursorRow = -1;
							TabIndex++;
							Scroller.Reset();
							SkillPanel.Reset();
							if (CurrentPlayer.playerId != player.Char.myChar().playerId)
							{
								if (TabIndex > 5)
								{
									TabIndex = 3;
								}
							}
							else
							{
								if (TabIndex > model.CString.ck.Length - 1)
								{
									TabIndex = 0;
								}
							}
							StartBattle();
						}
						UpdateSoftKeys();
					}
					else if (ShowItemInfo)
					{
						if (Game3.CCanvas.keyHold[2])
						{
							if (--CursorRow < 0)
							{
								CursorRow = ScrollItemCount - 1;
							}
							SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (++CursorRow >= ScrollItemCount)
							{
								CursorRow = 0;
							}
							SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
						}
					}
					else if (TabIndex == 0)
					{
						if (Game3.CCanvas.keyHold[4])
						{
							if (--select < 0)
							{
								select = player.Char.myChar().bagItems.Length - 1;
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
							Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[6])
						{
							if (++select >= player.Char.myChar().bagItems.Length)
							{
								select = 0;
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
							Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (select + Columns <= player.Char.myChar().bagItems.Length - 1)
							{
								select += Columns;
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
							Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[2])
						{
							if (select >= 0 && select < Columns)
							{
								FocusDepth = 0;
								select = 0;
							}
							else if (select - Columns >= 0)
							{
								select -= Columns;
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
							Scroller.ScrollTo(select / Columns * Scroller.RowHeight);
						}
					}
					else if (TabIndex == 1)
					{
						// Up steps CursorRow down to -1, and the next up leaves for the tab strip.
						// For example, rows 1, 0 and -1 take three presses before focus returns to
						// the strip.
						if (Game3.CCanvas.keyHold[2])
						{
							if (FocusDepth == 1 && CursorRow == -1)
							{
								FocusDepth--;
							}
							else if (FocusDepth == 1 && CursorRow >= 0)
							{
								CursorRow--;
							}
							SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
						}
						else if (!Game3.CCanvas.keyHold[8])
						{
							// Left and right change the selected skill, wrapping over
							// mInfo.skills, when FocusDepth is 1. They scroll the skill list to
							// it, reset SkillPanel and put the cursor on row 0.
							if (Game3.CCanvas.keyHold[4])
							{
								CursorRow = -1;
								if (FocusDepth == 1 && --select < 0)
								{
									select = player.Char.myChar().mInfo.skills.Length - 1;
								}
								GameScr gameScr;
								(gameScr = this).center = null;
								gameScr.left = null;
								UpdateSoftKeys();
								Scroller.ScrollTo(select * Scroller.RowHeight);
								SkillPanel.Reset();
								CursorRow = 0;
							}
							else if (Game3.CCanvas.keyHold[6])
							{
								CursorRow = -1;
								if (FocusDepth == 1 && ++select >= player.Char.myChar().mInfo.skills.Length)
								{
									select = 0;
								}
								GameScr gameScr;
								(gameScr = this).center = null;
								gameScr.left = null;
								UpdateSoftKeys();
								Scroller.ScrollTo(select * Scroller.RowHeight);
								SkillPanel.Reset();
								CursorRow = 0;
							}
						}
						else
						{
							if (FocusDepth == 0)
							{
								FocusDepth++;
							}
							else if (FocusDepth == 1)
							{
								// Down wraps the detail cursor over ScrollItemCount.
								if (++CursorRow >= ScrollItemCount)
								{
									CursorRow = 0;
								}
								SkillPanel.ScrollTo(CursorRow * SkillPanel.RowHeight);
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
						}
					}
					else if (TabIndex == 2)
					{
						// This tab moves FocusDepth itself over rows 1 to 4, and down wraps
						// from 4 back to 1. Up from row 1 reaches 0, which is the tab strip.
						if (Game3.CCanvas.keyHold[2])
						{
							FocusDepth--;
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (++FocusDepth >= 5)
							{
								FocusDepth = 1;
							}
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
						}
					}
					else if (TabIndex == 3)
					{
						// A cursor left at -1 by the tab strip is moved to the first row before
						// keys are read. Up from row 0 returns to the strip, and down wraps.
						if (CursorRow < 0)
						{
							CursorRow = 0;
						}
						if (Game3.CCanvas.keyHold[2])
						{
							if (CursorRow == 0)
							{
								FocusDepth--;
								CursorRow = -1;
							}
							else
							{
								CursorRow--;
							}
							Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (++CursorRow >= ScrollItemCount)
							{
								CursorRow = 0;
							}
							Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
						}
					}
					else if (TabIndex == 4)
					{
						// i keeps the old select so soft keys are rebuilt only when the cell
						// changes. Cells 0 to 8 form a two-wide grid: up and down step by 2, and
						// up from 0 or 1 returns to the strip. Cells 9, 10 and 15 have fixed
						// jumps, for example 9 down goes to 15 and 15 down goes to 0. Cells 11 to
						// 14 form a run in which up and left step back and right and down step
						// forward.
						i = select;
						if (select != 11 && select != 12 && select != 13 && select != 14)
						{
							if (select == 9)
							{
								if (Game3.CCanvas.keyHold[2])
								{
									select -= 2;
								}
								else if (Game3.CCanvas.keyHold[8])
								{
									select = 15;
								}
								else if (Game3.CCanvas.keyHold[4])
								{
									select--;
								}
								else if (Game3.CCanvas.keyHold[6])
								{
									select++;
								}
							}
							else if (select == 10)
							{
								if (Game3.CCanvas.keyHold[2])
								{
									select -= 2;
								}
								else if (Game3.CCanvas.keyHold[4])
								{
									select--;
								}
								else if (Game3.CCanvas.keyHold[6] || Game3.CCanvas.keyHold[8])
								{
									select++;
								}
							}
							else if (select == 15)
							{
								if (Game3.CCanvas.keyHold[2])
								{
									select = 9;
								}
								else if (Game3.CCanvas.keyHold[4])
								{
									select--;
								}
								else if (Game3.CCanvas.keyHold[8] || Game3.CCanvas.keyHold[6])
								{
									select = 0;
								}
							}
							else if (Game3.CCanvas.keyHold[2])
							{
								if (select <= 1)
								{
									select = 0;
									FocusDepth = 0;
								}
								else
								{
									select -= 2;
								}
							}
							else if (Game3.CCanvas.keyHold[8])
							{
								if ((select += 2) > 15)
								{
									select = 0;
								}
							}
							else if (Game3.CCanvas.keyHold[4])
							{
								if (--select < 0)
								{
									select = 15;
								}
							}
							else if (Game3.CCanvas.keyHold[6])
							{
								if (++select > 11)
								{
									select = 0;
								}
							}
						}
						else if (!Game3.CCanvas.keyHold[2] && !Game3.CCanvas.keyHold[4])
						{
							if (Game3.CCanvas.keyHold[6] || Game3.CCanvas.keyHold[8])
							{
								select++;
							}
						}
						else
						{
							select--;
						}
						if (i != select)
						{
							GameScr gameScr;
							(gameScr = this).center = null;
							gameScr.left = null;
							UpdateSoftKeys();
						}
					}
					else if (TabIndex == 5)
					{
						// Tab 5 has cells 0 to 4. Up from 4, or from 0, returns to the strip with
						// select 0. Right sends 0 or 1 to 4 and anything else to 2. Left sends 2
						// or 3 to 4 and anything else to 0. Down steps forward and wraps from 3 to
						// 0.
						if (Game3.CCanvas.keyHold[2])
						{
							if (select == 4)
							{
								select = 0;
								FocusDepth--;
							}
							else if (--select < 0)
							{
								select = 0;
								FocusDepth--;
							}
							UpdateSoftKeys();
						}
						else if (Game3.CCanvas.keyHold[4])
						{
							if (select >= 2 && select != 4)
							{
								select = 4;
							}
							else
							{
								select = 0;
							}
							UpdateSoftKeys();
						}
						else if (Game3.CCanvas.keyHold[6])
						{
							if (select < 2)
							{
								select = 4;
							}
							else
							{
								select = 2;
							}
							UpdateSoftKeys();
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (++select >= 4)
							{
								select = 0;
							}
							UpdateSoftKeys();
						}
					}
					if (Game3.CCanvas.HasPointerEvents)
					{
						HandleInput2();
					}
					// The panel consumes all keys once it is open, whether or not one of them
					// moved the selection.
					Game3.CCanvas.ClearKeyPressed();
					Game3.CCanvas.ClearKeyHold();
				}
				HandleTabInput();
				if (IsQuestPanelOpen)
				{
					// Down from the tab strip enters the list with the cursor at -1. The clamp on
					// the next frame turns it into row 0.
					if (FocusDepth == 0)
					{
						if (FocusDepth == 0 && Game3.CCanvas.keyHold[8])
						{
							FocusDepth = 1;
							CursorRow = -1;
							Scroller.Reset();
							SkillPanel.Reset();
						}
					}
					else
					{
						if (CursorRow < 0)
						{
							CursorRow = 0;
						}
						if (Game3.CCanvas.keyHold[2])
						{
							if (CursorRow == 0)
							{
								FocusDepth--;
								CursorRow = -1;
							}
							else
							{
								CursorRow--;
							}
							Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
						}
						else if (Game3.CCanvas.keyHold[8])
						{
							if (++CursorRow >= ScrollItemCount)
							{
								CursorRow = 0;
							}
							Scroller.ScrollTo(CursorRow * Scroller.RowHeight);
						}
					}
					// A pointer selection sets the row directly and puts focus in the list.
					if (Game3.CCanvas.HasPointerEvents)
					{
						Auth.Selection selection = Scroller.TrackPointer();
						if (selection.IsEnabled || selection.IsVisible)
						{
							CursorRow = selection.SelectedIndex;
							FocusDepth = 1;
						}
					}
				}
				HandleChatInput();
				HandleTradeInput();
				// Any held key cancels the pending myMove.
				if (player.Char.myChar().myMove != null)
				{
					for (int key = 0; key < Game3.CCanvas.keyHold.Length; key++)
					{
						if (Game3.CCanvas.keyHold[key])
						{
							player.Char.myChar().myMove = null;
							break;
						}
					}
				}
				// A typed character is fed to the chat field and then consumed. The back command's
				// caption switches between two strings depending on whether the field holds text.
				if (screen.ChatScreen.GetInstance().IsOpen && Game3.CCanvas.keyAsciiPress != 0)
				{
					screen.ChatScreen chat = screen.ChatScreen.GetInstance();
					i = Game3.CCanvas.keyAsciiPress;
					if (chat.IsOpen)
					{
						chat.ChatField.keyPressed(i);
					}
					if (chat.ChatField.Text.Equals(""))
					{
						chat.BackCommand.Caption = model.CString.D;
					}
					else
					{
						chat.BackCommand.Caption = model.CString.S;
					}
					Game3.CCanvas.keyAsciiPress = 0;
				}
				// While IsTradeDialogReady is set, all keys are consumed here and movement and hotkeys are
				// skipped.
				if (IsTradeDialogReady)
				{
					Game3.CCanvas.ClearKeyPressed();
					Game3.CCanvas.ClearKeyHold();
					return;
				}
				if (!Game3.CCanvas.MenuScreen.IsActive && !HasBlockingOverlay() && !player.Char.w2)
				{
					// keyHold[10] and keyHold[11], from the on-screen buttons, run the bag checks.
					// Typing '6' (54) or '7' (55) on a qwerty keyboard does the same.
					if (Game3.CCanvas.keyHold[10])
					{
						Game3.CCanvas.keyHold[10] = false;
						CheckBagFlag();
						Game3.CCanvas.ClearKeyHold();
					}
					if (Game3.CCanvas.keyHold[11])
					{
						Game3.CCanvas.keyHold[11] = false;
						CheckBagCharm();
						Game3.CCanvas.ClearKeyHold();
					}
					if (Game3.CCanvas.keyAsciiPress != 0 && Library.TField.isQwerty)
					{
						if (Game3.CCanvas.keyAsciiPress == 54)
						{
							CheckBagFlag();
							Game3.CCanvas.keyAsciiPress = 0;
							Game3.CCanvas.ClearKeyHold();
						}
						else if (Game3.CCanvas.keyAsciiPress == 55)
						{
							CheckBagCharm();
							Game3.CCanvas.keyAsciiPress = 0;
							Game3.CCanvas.ClearKeyHold();
						}
					}
					// When attackEffect is set, none of the movement or hotkey handling below runs.
					if (player.Char.myChar().attackEffect == null)
					{
						if (!player.Char.myChar().maAm)
						{
							// State 1 is standing. Up jumps in place and 1 or 3 jump sideways
							// through ResetMoveState with 0, -4 or 4. Left and right first reverse
							// moveLR if it points the other way and only start walking (state 2 at
							// Speed) on a later frame. For example, with moveLR at 1, left only
							// turns. None of these moves happen while bD2 or bF2 is set.
							if (player.Char.myChar().state == 1)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								else if (Game3.CCanvas.keyPressed[2])
								{
									if (!player.Char.myChar().bD2 && !player.Char.myChar().bF2)
									{
										ResetMoveState(0);
									}
								}
								else if (Game3.CCanvas.keyPressed[1])
								{
									player.Char.myChar().moveLR = -1;
									if (!player.Char.myChar().bD2 && !player.Char.myChar().bF2)
									{
										ResetMoveState(-4);
									}
								}
								else if (Game3.CCanvas.keyPressed[3])
								{
									player.Char.myChar().moveLR = 1;
									if (!player.Char.myChar().bD2 && !player.Char.myChar().bF2)
									{
										ResetMoveState(4);
									}
								}
								else if (Game3.CCanvas.keyPressed[4])
								{
									player.Char.myChar().aL2 = false;
									if (player.Char.myChar().moveLR == 1)
									{
										player.Char.myChar().moveLR = -1;
									}
									else if (!player.Char.myChar().bD2 && !player.Char.myChar().bF2)
									{
										player.Char.myChar().state = 2;
										player.Char.myChar().speedX = -player.Char.myChar().Speed;
									}
								}
								else if (Game3.CCanvas.keyPressed[6])
								{
									player.Char.myChar().aL2 = false;
									if (player.Char.myChar().moveLR == -1)
									{
										player.Char.myChar().moveLR = 1;
									}
									else if (!player.Char.myChar().bD2 && !player.Char.myChar().bF2)
									{
										player.Char.myChar().state = 2;
										player.Char.myChar().speedX = player.Char.myChar().Speed;
									}
								}
							}
							else if (player.Char.myChar().state == 2)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								else if (Game3.CCanvas.keyPressed[2])
								{
									// Jumping from a walk starts upward speed at -10 when ak is
									// set and -8 otherwise. It enters state 3 and resets airJumps
									// so a double jump is possible.
									player.Char.myChar().speedY = (player.Char.myChar().ak ? (-10) : (-8));
									player.Char.myChar().state = 3;
									player.Char.myChar().airJumps = 0;
								}
								else if (Game3.CCanvas.keyPressed[1])
								{
									player.Char.myChar().moveLR = -1;
									player.Char.myChar().speedY = (player.Char.myChar().ak ? (-10) : (-8));
									player.Char.myChar().speedX = -4;
									player.Char.myChar().state = 3;
									player.Char.myChar().airJumps = 0;
								}
								else if (Game3.CCanvas.keyPressed[3])
								{
									player.Char.myChar().moveLR = 1;
									player.Char.myChar().speedY = (player.Char.myChar().ak ? (-10) : (-8));
									player.Char.myChar().speedX = 4;
									player.Char.myChar().state = 3;
									player.Char.myChar().airJumps = 0;
								}
								else
								{
									if (Game3.CCanvas.keyPressed[4])
									{
										if (player.Char.myChar().moveLR == 1)
										{
											player.Char.myChar().moveLR = -1;
										}
										else
										{
											player.Char.myChar().speedX = -player.Char.myChar().Speed;
										}
									}
									else if (Game3.CCanvas.keyPressed[6])
									{
										if (player.Char.myChar().moveLR == -1)
										{
											player.Char.myChar().moveLR = 1;
										}
										else
										{
											player.Char.myChar().speedX = player.Char.myChar().Speed;
										}
									}
								}
							}
							else if (player.Char.myChar().state == 3)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								// In the air, the diagonal keys 1 and 3 also steer left and right,
								// turning first when the direction differs.
								if (Game3.CCanvas.keyPressed[4] || Game3.CCanvas.keyPressed[1])
								{
									if (player.Char.myChar().moveLR == 1)
									{
										player.Char.myChar().moveLR = -1;
									}
									else
									{
										player.Char.myChar().speedX = -player.Char.myChar().Speed;
									}
								}
								else if (Game3.CCanvas.keyPressed[6] || Game3.CCanvas.keyPressed[3])
								{
									if (player.Char.myChar().moveLR == -1)
									{
										player.Char.myChar().moveLR = 1;
									}
									else
									{
										player.Char.myChar().speedX = player.Char.myChar().Speed;
									}
								}
								// This is a double jump, and only when ak is set: one extra jump
								// per airborne phase (airJumps counts it). It is allowed only after the
								// upward speed has decayed above -4. The first jump starts at -10
								// or -8 and the second at -7.
								if ((Game3.CCanvas.keyPressed[2] || Game3.CCanvas.keyPressed[1] || Game3.CCanvas.keyPressed[3]) && (player.Char.myChar().ak && player.Char.myChar().airJumps == 0 && player.Char.myChar().speedY > -4))
								{
									player.Char.myChar().airJumps++;
									player.Char.myChar().speedY = -7;
								}
							}
							else if (player.Char.myChar().state == 4)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								// In state 4, holding up clears all held keys.
								if (Game3.CCanvas.keyHold[2])
								{
									Game3.CCanvas.ClearKeyHold();
								}
								if (Game3.CCanvas.keyPressed[4])
								{
									if (player.Char.myChar().moveLR == 1)
									{
										player.Char.myChar().moveLR = -1;
									}
									else
									{
										player.Char.myChar().speedX = -player.Char.myChar().Speed;
									}
								}
								else if (Game3.CCanvas.keyPressed[6])
								{
									if (player.Char.myChar().moveLR == -1)
									{
										player.Char.myChar().moveLR = 1;
									}
									else
									{
										player.Char.myChar().speedX = player.Char.myChar().Speed;
									}
								}
							}
							else if (player.Char.myChar().state == 10)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								// State 10 always jumps at -10 whatever ak is, and steers at a
								// fixed 5 instead of Speed.
								if (Game3.CCanvas.keyPressed[2])
								{
									player.Char.myChar().speedY = -10;
									player.Char.myChar().state = 3;
									player.Char.myChar().airJumps = 0;
								}
								else if (Game3.CCanvas.keyPressed[4])
								{
									if (player.Char.myChar().moveLR == 1)
									{
										player.Char.myChar().moveLR = -1;
									}
									else
									{
										player.Char.myChar().speedX = -5;
									}
								}
								else if (Game3.CCanvas.keyPressed[6])
								{
									if (player.Char.myChar().moveLR == -1)
									{
										player.Char.myChar().moveLR = 1;
									}
									else
									{
										player.Char.myChar().speedX = 5;
									}
								}
							}
							else if (player.Char.myChar().state == 7)
							{
								// In state 7 the attack key is swallowed without attacking, and
								// steering runs at Speed reduced by 2.
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
								}
								if (Game3.CCanvas.keyPressed[4])
								{
									if (player.Char.myChar().moveLR == 1)
									{
										player.Char.myChar().moveLR = -1;
									}
									else
									{
										player.Char.myChar().speedX = -player.Char.myChar().Speed + 2;
									}
								}
								else if (Game3.CCanvas.keyPressed[6])
								{
									if (player.Char.myChar().moveLR == -1)
									{
										player.Char.myChar().moveLR = 1;
									}
									else
									{
										player.Char.myChar().speedX = player.Char.myChar().Speed - 2;
									}
								}
							}
							else if (player.Char.myChar().state == 11)
							{
								if (Game3.CCanvas.keyHold[5])
								{
									Game3.CCanvas.keyHold[5] = false;
									RunAutoAttack(false);
								}
								if (Game3.CCanvas.keyPressed[2])
								{
									player.Char.myChar().speedY = -10;
									player.Char.myChar().state = 3;
									player.Char.myChar().airJumps = 0;
								}
							}
							// keyHold[8] cycles to the next skill unless the same frame typed '8'
							// (56).
							if (Game3.CCanvas.keyHold[8] && Game3.CCanvas.keyAsciiPress != 56)
							{
								Game3.CCanvas.keyHold[8] = false;
								CycleNextSkill();
							}
						}
						else
						{
							HandleMagicCodeKeys();
						}
						// Typed '1' to '5' (ASCII 49 to 53) fire hotkey slots em[0] to em[4]. An
						// empty slot does nothing but still sets SkipPlayerMenu. Any other
						// character opens chat with that character as the first input.
						if (Game3.CCanvas.keyAsciiPress != 0)
						{
							if (Game3.CCanvas.keyAsciiPress == 49)
							{
								SkipPlayerMenu = true;
								if (em[0] != null)
								{
									useSkill(em[0], true);
								}
							}
							else if (Game3.CCanvas.keyAsciiPress == 50)
							{
								SkipPlayerMenu = true;
								if (em[1] != null)
								{
									useSkill(em[1], true);
								}
							}
							else if (Game3.CCanvas.keyAsciiPress == 51)
							{
								SkipPlayerMenu = true;
								if (em[2] != null)
								{
									useSkill(em[2], true);
								}
							}
							else if (Game3.CCanvas.keyAsciiPress == 52)
							{
								SkipPlayerMenu = true;
								if (em[3] != null)
								{
									useSkill(em[3], true);
								}
							}
							else if (Game3.CCanvas.keyAsciiPress == 53)
							{
								SkipPlayerMenu = true;
								if (em[4] != null)
								{
									useSkill(em[4], true);
								}
							}
							else
							{
								screen.ChatScreen.GetInstance().StartInput(Game3.CCanvas.keyAsciiPress, this, model.CString.gC[0]);
							}
							Game3.CCanvas.keyAsciiPress = 0;
						}
						// All held keys are cleared at the end of the frame once movement and
						// hotkeys have been handled.
						Game3.CCanvas.ClearKeyHold();
					}
				}
			}
		}
	}
}
