/*
 * Handles the player's skill use and auto-attack step, the bag-item reminder banners, and the
 * in-place sorting of several shared lists. useSkill resets the skill-bar cursor, sends the server
 * message for the chosen skill, stores it as actSkill and, for most skill types, calls
 * RunAutoAttack. RunAutoAttack looks at the selected boss, NPC, character or dropped item in that
 * order of precedence. Each time it either sets a walk target through myMove, opens a menu, sends
 * a request, or marks the attack as possible. Only in that last case does it fire the skill at the
 * end. CycleNextSkill moves cycleIndex over SkillList, and the sort methods reorder lists with
 * nested exchange loops that swap elements through setElementAt.
 */
using System;
using model;
using Game3;
using Maps;
using player;
using network;
using effect;
using Library;
using Auth;
namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Drops the current pick-up mode and stops auto-attacking, so that a later CheckBagCharm
        /// or CheckBagFlag call sees itemPickupState as 0.
        /// </summary>
        private void ResetTarget()
        {
            GameScr.itemPickupState = 0;
            // The chained assignment first sets bD2 on the player's character to false and then
            // stores that same false in isAutoAttacking, so both flags end up cleared together.
            this.isAutoAttacking = (player.Char.myChar().bD2 = false);
        }

        /// <summary>
        /// Does nothing when e(17) returns true. Otherwise it looks for a kind-17 item in the bag.
        /// If one exists, banner fS is shown; if none exists, banner fT is shown unless
        /// itemPickupState is 1. At most one banner is shown per call.
        /// </summary>
        public static void CheckBagCharm()
        {
            if (!player.Char.myChar().e(17))
            {
                for (int i = 0; i < player.Char.myChar().bagItems.Length; i++)
                {
                    // Empty bag slots are skipped. The first matching item ends the method, so the
                    // remaining slots are not scanned once a match is found.
                    if (player.Char.myChar().bagItems[i] != null && player.Char.myChar().bagItems[i].info.Kind == 17)
                    {
                        screen.ScrollBanner.Show(model.CString.fS);
                        return;
                    }
                }
                // With itemPickupState equal to 1, the missing-item banner is suppressed. Any
                // other value, including the 0 set by ResetTarget, lets it show.
                if (GameScr.itemPickupState != 1)
                {
                    screen.ScrollBanner.Show(model.CString.fT);
                }
            }
        }

        /// <summary>
        /// Works like CheckBagCharm but for item kind 16 and banner fU. It first returns silently
        /// while a status effect with template id 21 still has at least two seconds left.
        /// </summary>
        public static void CheckBagFlag()
        {
            // Gives the current time in whole seconds since the Unix epoch. The epoch tick count
            // is subtracted, the result is divided by 10000 to get milliseconds and then by 1000
            // to get seconds, and it is narrowed to int.
            int now = (int)((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
            int i;
            for (i = 0; i < player.Char.myChar().statusEffects.size(); i++)
            {
                model.StatusEffect effect = (model.StatusEffect)player.Char.myChar().statusEffects.elementAt(i);
                // Time left is Seconds minus the seconds elapsed since Amount, so Amount serves as
                // a start time on the same second scale. Example: Amount 1000, Seconds 30 and now
                // 1027 give 30 - 27 = 3, which is at least 2, so the method returns with no
                // banner. At now 1029 the time left is 1, so the scan goes on.
                if (effect.Template.Id == 21 && effect.Seconds - (now - effect.Amount) >= 2)
                {
                    return;
                }
            }
            // The same bag scan as in CheckBagCharm, with kind 16 instead of 17. The index i is
            // reused from the status-effect loop above and is reset to 0 here.
            if (!player.Char.myChar().e(16))
            {
                for (i = 0; i < player.Char.myChar().bagItems.Length; i++)
                {
                    if (player.Char.myChar().bagItems[i] != null && player.Char.myChar().bagItems[i].info.Kind == 16)
                    {
                        screen.ScrollBanner.Show(model.CString.fS);
                        return;
                    }
                }
                if (GameScr.itemPickupState != 1)
                {
                    screen.ScrollBanner.Show(model.CString.fU);
                }
            }
        }

        /// <summary>
        /// RunAutoAttack calls this only after a target is found in range. A true result turns the
        /// attack into a one-entry menu instead of a skill use.
        /// </summary>
        private static bool IsBossSkillReady()
        {
            // The boss index and fightMode must pair exactly: 142 with 4, or 143 with 5. Any other
            // combination is false, and so is having no boss selected.
            return player.Char.myChar().actBossTD != null && ((player.Char.myChar().actBossTD.Info.index == 142 && player.Char.myChar().fightMode == 4) || (player.Char.myChar().actBossTD.Info.index == 143 && player.Char.myChar().fightMode == 5));
        }

        /// <summary>
        /// Runs one auto-attack decision for the active skill. In state 14 it skips every target
        /// check and only updates lastSkill. Otherwise each branch either walks toward the target,
        /// opens a menu, sends a request, shows a banner, or sets canAttack. Key buffers are
        /// cleared in most branches that act on a target.
        /// </summary>
        private void RunAutoAttack(bool isNewSkill)
        {
            if (player.Char.myChar().state != 14)
            {
                // This stays false unless a branch confirms that the target is within the skill's
                // range. The skill is fired at the end only when it is true.
                bool canAttack = false;
                // Auto-attack is blocked outright during a notice countdown, while bE2, w2 or bF2
                // is set, or for boss ids 97/98 when fightMode is 4 and ids 96/99 when fightMode is 5. This
                // test uses the boss id. IsBossSkillReady tests Info.index, so the two number sets
                // are separate.
                if (!screen.Notice.IsCountingDown && !player.Char.myChar().bE2 && !player.Char.w2 && !player.Char.myChar().bF2 && !(player.Char.myChar().actBossTD != null && ((player.Char.myChar().actBossTD.id == 97 && player.Char.myChar().fightMode == 4) || (player.Char.myChar().actBossTD.id == 98 && player.Char.myChar().fightMode == 4) || (player.Char.myChar().actBossTD.id == 96 && player.Char.myChar().fightMode == 5) || (player.Char.myChar().actBossTD.id == 99 && player.Char.myChar().fightMode == 5))))
                {
                    // A useType 2 skill with no NPC selected skips all target, facing and range
                    // handling. The decision depends only on CanUseSkill, with no walking.
                    if (player.Char.myChar().actSkill != null && player.Char.myChar().actSkill.info.useType == 2 && player.Char.myChar().actNPC == null)
                    {
                        canAttack = CanUseSkill();
                    }
                    else if (player.Char.myChar().attackEffect == null && (player.Char.myChar().actChar == null || !player.Char.myChar().actChar.v2()) && (player.Char.myChar().actBossTD != null || player.Char.myChar().actNPC != null || player.Char.myChar().actChar != null || player.Char.myChar().actItemRoi != null))
                    {
                        // When a boss is selected it takes priority, and any NPC, character or
                        // dropped item that is also selected is ignored on this pass.
                        if (player.Char.myChar().actBossTD != null)
                        {
                            if (player.Char.myChar().actSkill != null)
                            {
                                // With slot 1 of itemBodys empty, only the gw banner is shown.
                                // There is no walking and no attack.
                                if (player.Char.myChar().itemBodys[1] == null)
                                {
                                    screen.ScrollBanner.Show(model.CString.gw);
                                }
                                else if (player.Char.myChar().actBossTD.state != 1 && player.Char.myChar().actBossTD.state != 0 && player.Char.myChar().actSkill.info.useType != 4 && CanUseSkill())
                                {
                                    // The player turns toward the boss. Equal x values fall
                                    // through to -1.
                                    if ((int)player.Char.myChar().x < player.Char.myChar().actBossTD.x)
                                    {
                                        player.Char.myChar().moveLR = 1;
                                    }
                                    else
                                    {
                                        player.Char.myChar().moveLR = -1;
                                    }
                                    // Absolute distances make the range test the same on either
                                    // side of the boss.
                                    int dx = System.Math.Abs((int)player.Char.myChar().x - player.Char.myChar().actBossTD.x);
                                    int dy = System.Math.Abs((int)player.Char.myChar().y - player.Char.myChar().actBossTD.y);
                                    // Horizontal speed is zeroed before the range decision, so the
                                    // player stops drifting whether it then walks through myMove
                                    // or attacks.
                                    player.Char.myChar().speedX = 0;
                                    // With NoiCong set, the range test is a plain rectangle and
                                    // the walk target is the boss's own x, with no offset.
                                    if (player.Char.myChar().NoiCong)
                                    {
                                        // Example: with RangeX 50 and RangeY 30, dx 60 makes the
                                        // player walk, while dx 40 and dy 20 mark the attack as
                                        // possible.
                                        if (dx > player.Char.myChar().actSkill.RangeX || dy > player.Char.myChar().actSkill.RangeY)
                                        {
                                            player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actBossTD.x, (int)player.Char.myChar().y);
                                            CCanvas.ClearKeyPressed();
                                            CCanvas.ClearKeyHold();
                                        }
                                        else
                                        {
                                            CCanvas.ClearKeyPressed();
                                            CCanvas.ClearKeyHold();
                                            canAttack = true;
                                        }
                                    }
                                    else
                                    {
                                        // Skills 24, 40 and 42 need only the rectangular range.
                                        // They skip the extra height condition that the else
                                        // branch applies to every other skill.
                                        if ((player.Char.myChar().actSkill.info.id == 24 || player.Char.myChar().actSkill.info.id == 40 || player.Char.myChar().actSkill.info.id == 42) && dx <= player.Char.myChar().actSkill.RangeX && dy <= player.Char.myChar().actSkill.RangeY)
                                        {
                                            CCanvas.ClearKeyPressed();
                                            CCanvas.ClearKeyHold();
                                            player.Char.myChar().speedX = 0;
                                            canAttack = true;
                                        }
                                        else
                                        {
                                            // For other skills, being in range is not enough when
                                            // the player's y is more than 10 below the boss's y.
                                            // Example: boss y 100 and player y 85 make the player
                                            // walk even when in range, because 85 < 90. Player y
                                            // 95 lets the attack go ahead.
                                            if (dx > player.Char.myChar().actSkill.RangeX || dy > player.Char.myChar().actSkill.RangeY || player.Char.myChar().y < player.Char.myChar().actBossTD.y - 10)
                                            {
                                                // The walk target is offset 12 px by the boss facing
                                                // value. Example: boss x 200 with facing -1 gives a
                                                // target x of 188. The player's own y is kept, so
                                                // only x changes.
                                                player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actBossTD.x + (int)player.Char.myChar().actBossTD.facing * 12, (int)player.Char.myChar().y);
                                                CCanvas.ClearKeyPressed();
                                                CCanvas.ClearKeyHold();
                                            }
                                            else
                                            {
                                                CCanvas.ClearKeyPressed();
                                                CCanvas.ClearKeyHold();
                                                player.Char.myChar().speedX = 0;
                                                canAttack = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An NPC target uses no skill range. A fixed box of 60 by 40 px
                            // decides whether to interact or to walk.
                            if (player.Char.myChar().actNPC != null)
                            {
                                if ((int)player.Char.myChar().x < player.Char.myChar().actNPC.x)
                                {
                                    player.Char.myChar().moveLR = 1;
                                }
                                else
                                {
                                    player.Char.myChar().moveLR = -1;
                                }
                                // The NPC is turned toward the player, the opposite of the
                                // player's moveLR. When both x values are equal, the player faces
                                // -1 and the NPC faces 1.
                                if ((int)player.Char.myChar().x < player.Char.myChar().actNPC.x)
                                {
                                    player.Char.myChar().actNPC.moveLR = -1;
                                }
                                else
                                {
                                    player.Char.myChar().actNPC.moveLR = 1;
                                }
                                int dx = System.Math.Abs((int)player.Char.myChar().x - player.Char.myChar().actNPC.x);
                                int dy = System.Math.Abs((int)player.Char.myChar().y - player.Char.myChar().actNPC.y);
                                // Both comparisons are strict. Example: dx 59 and dy 39 trigger
                                // the interaction, but dx 60 makes the player walk instead.
                                if (dx < 60 && dy < 40)
                                {
                                    CCanvas.ClearKeyPressed();
                                    CCanvas.ClearKeyHold();
                                    // NPC id 13 shows the notice first and then sends the empty op
                                    // 36 message. Any other NPC sends op 40 with its id first and
                                    // then shows the notice.
                                    if (player.Char.myChar().actNPC.myInfo.id == 13)
                                    {
                                        screen.Notice.ShowDefault();
                                        network.GameService.GetInstance().SendEmptyOp36();
                                    }
                                    else
                                    {
                                        network.GameService.GetInstance().SendShortOp40((int)player.Char.myChar().actNPC.myInfo.id);
                                        screen.Notice.ShowDefault();
                                    }
                                }
                                else
                                {
                                    // The walk target keeps the player's own y, so only the
                                    // horizontal position is approached.
                                    player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actNPC.x, (int)player.Char.myChar().y);
                                    CCanvas.ClearKeyPressed();
                                    CCanvas.ClearKeyHold();
                                }
                            }
                            else if (player.Char.myChar().actChar != null)
                            {
                                // A character target goes through b2(actChar). A false result
                                // leads to the interaction menu and a true result leads to the
                                // skill attack path below.
                                if ((int)player.Char.myChar().x < player.Char.myChar().actChar.x)
                                {
                                    player.Char.myChar().moveLR = 1;
                                }
                                else
                                {
                                    player.Char.myChar().moveLR = -1;
                                }
                                int dx = System.Math.Abs((int)player.Char.myChar().x - player.Char.myChar().actChar.x);
                                int dy = System.Math.Abs((int)player.Char.myChar().y - player.Char.myChar().actChar.y);
                                if (!player.Char.myChar().b2(player.Char.myChar().actChar))
                                {
                                    // The menu needs the target within 60 px horizontally and 40
                                    // px vertically, and a playerId of 0 or more.
                                    if (dx < 60 && dy < 40 && player.Char.myChar().actChar.playerId >= 0)
                                    {
                                        // Only pressed keys are cleared here. Held keys are left
                                        // as they are, unlike the other branches in this method.
                                        CCanvas.ClearKeyPressed();
                                        // The menu opens only when the target is in state 14 or 5,
                                        // or when TileMap.SignedDirection is not 1. Otherwise
                                        // nothing happens, and the player does not walk either,
                                        // because the target is already in reach.
                                        if (player.Char.myChar().actChar.state == 14 || player.Char.myChar().actChar.state == 5 || TileMap.SignedDirection != 1)
                                        {
                                            // SkipPlayerMenu works as a one-shot skip. When it
                                            // is set, one menu opening is suppressed, and the flag
                                            // is cleared either way.
                                            if (!this.SkipPlayerMenu)
                                            {
                                                // Entries are added in a fixed order: fV[6] and
                                                // fV[4] first, then the optional fV[8] and fV[9],
                                                // then fV[7], the optional fV[11] toggle, the
                                                // state-dependent entries, and fV[3] last. Each
                                                // entry carries its own numeric command code.
                                                ElementVector<Command> commands = new ElementVector<Command>();
                                                commands.addElement(new Command(CString.fV[6], 110397));
                                                commands.addElement(new Command(CString.fV[4], 110391));
                                                // fV[8] is added when the player's own ae is 2, 3 or
                                                // 4 and the target's giaToc is an empty string.
                                                if (player.Char.myChar().ae == 4 || player.Char.myChar().ae == 3 || player.Char.myChar().ae == 2)
                                                {
                                                    if (player.Char.myChar().actChar.giaToc.Equals(""))
                                                    {
                                                        commands.addElement(new Command(CString.fV[8], 110398));
                                                    }
                                                }
                                                // This is the mirror of the check above: fV[9] is
                                                // added when the target's ae is 2, 3 or 4 and the
                                                // player's own giaToc is empty.
                                                if (player.Char.myChar().actChar.ae == 4 || player.Char.myChar().actChar.ae == 3 || player.Char.myChar().actChar.ae == 2)
                                                {
                                                    if (player.Char.myChar().giaToc.Equals(""))
                                                    {
                                                        commands.addElement(new Command(CString.fV[9], 110399));
                                                    }
                                                }
                                                // This entry carries the target's name as the
                                                // command's object argument, along with code 12004.
                                                commands.addElement(new Command(CString.fV[7], 12004, (object)player.Char.myChar().actChar.name));
                                                // Only clazzId 6 gets this toggle entry. Its label
                                                // shows CString.M or CString.N depending on
                                                // Char.isFollowing.
                                                if (player.Char.myChar().mInfo.clazzId == 6)
                                                {
                                                    commands.addElement(new Command(CString.fV[11] + ": " + (!player.Char.isFollowing ? CString.M : CString.N), 1103991));
                                                }
                                                // A target in neither state 14 nor state 5 gets the
                                                // three entries fV[0] to fV[2]. A target in state 14
                                                // or 5 instead gets fV[5], but only when the active
                                                // skill's useType is 4.
                                                if (player.Char.myChar().actChar.state != 14 && player.Char.myChar().actChar.state != 5)
                                                {
                                                    commands.addElement(new Command(CString.fV[0], 110392));
                                                    commands.addElement(new Command(CString.fV[1], 110393));
                                                    commands.addElement(new Command(CString.fV[2], 110394));
                                                }
                                                else
                                                {
                                                    if (player.Char.myChar().actSkill.info.useType == 4)
                                                    {
                                                        commands.addElement(new Command(CString.fV[5], 110395));
                                                    }
                                                }
                                                // fV[3] is added in every case, so it is always the
                                                // last menu entry.
                                                commands.addElement(new Command(CString.fV[3], 110396));
                                                CCanvas.MenuScreen.Open(commands);
                                            }
                                            this.SkipPlayerMenu = false;
                                        }
                                    }
                                    else
                                    {
                                        // The target is out of reach or has a negative playerId,
                                        // so the player walks toward its x at the player's own
                                        // height.
                                        player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actChar.x, (int)player.Char.myChar().y);
                                        CCanvas.ClearKeyPressed();
                                        CCanvas.ClearKeyHold();
                                    }
                                }
                                else if (player.Char.myChar().actSkill != null)
                                {
                                    // The skill path for a character works like the boss path. An
                                    // empty body slot 1 shows gw, and CanUseSkill must pass before
                                    // any facing or range work is done.
                                    if (player.Char.myChar().itemBodys[1] == null)
                                    {
                                        screen.ScrollBanner.Show(model.CString.gw);
                                    }
                                    else if (CanUseSkill())
                                    {
                                        if ((int)player.Char.myChar().x < player.Char.myChar().actChar.x)
                                        {
                                            player.Char.myChar().moveLR = 1;
                                        }
                                        else
                                        {
                                            player.Char.myChar().moveLR = -1;
                                        }
                                        player.Char.myChar().speedX = 0;
                                        // With NoiCong set, a plain rectangular test against
                                        // RangeX and RangeY decides between walking to the
                                        // target's exact x and attacking.
                                        if (player.Char.myChar().NoiCong)
                                        {
                                            if (dx > player.Char.myChar().actSkill.RangeX || dy > player.Char.myChar().actSkill.RangeY)
                                            {
                                                player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actChar.x, (int)player.Char.myChar().y);
                                                CCanvas.ClearKeyPressed();
                                                CCanvas.ClearKeyHold();
                                            }
                                            else
                                            {
                                                CCanvas.ClearKeyPressed();
                                                CCanvas.ClearKeyHold();
                                                canAttack = true;
                                            }
                                        }
                                        else
                                        {
                                            // Skills 24, 40 and 42 again attack on rectangular
                                            // range alone, the same as in the boss branch.
                                            if ((player.Char.myChar().actSkill.info.id == 24 || player.Char.myChar().actSkill.info.id == 40 || player.Char.myChar().actSkill.info.id == 42) && dx <= player.Char.myChar().actSkill.RangeX && dy <= player.Char.myChar().actSkill.RangeY)
                                            {
                                                CCanvas.ClearKeyPressed();
                                                CCanvas.ClearKeyHold();
                                                player.Char.myChar().speedX = 0;
                                                canAttack = true;
                                            }
                                            else
                                            {
                                                // Unlike the boss test, this height check has no 10
                                                // px margin. Any player y smaller than the target's
                                                // y makes the player walk. Example: target y 100 and
                                                // player y 99 make the player walk even when in
                                                // range.
                                                if (dx > player.Char.myChar().actSkill.RangeX || dy > player.Char.myChar().actSkill.RangeY || player.Char.myChar().y < player.Char.myChar().actChar.y)
                                                {
                                                    // The walk target is offset 12 px by the target's
                                                    // moveLR rather than by a facing value. Example:
                                                    // target x 300 with moveLR 1 gives a target x of
                                                    // 312.
                                                    player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actChar.x + player.Char.myChar().actChar.moveLR * 12, (int)player.Char.myChar().y);
                                                    CCanvas.ClearKeyPressed();
                                                    CCanvas.ClearKeyHold();
                                                }
                                                else
                                                {
                                                    CCanvas.ClearKeyPressed();
                                                    CCanvas.ClearKeyHold();
                                                    player.Char.myChar().speedX = 0;
                                                    canAttack = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A dropped item is handled only while the player's own state is
                                // 1. In any other state this branch does nothing.
                                if (player.Char.myChar().actItemRoi != null && player.Char.myChar().state == 1)
                                {
                                    if ((int)player.Char.myChar().x < player.Char.myChar().actItemRoi.x)
                                    {
                                        player.Char.myChar().moveLR = 1;
                                    }
                                    else
                                    {
                                        player.Char.myChar().moveLR = -1;
                                    }
                                    int dx = System.Math.Abs((int)player.Char.myChar().x - player.Char.myChar().actItemRoi.x);
                                    int dy = System.Math.Abs((int)player.Char.myChar().y - player.Char.myChar().actItemRoi.y);
                                    // The normal reach is dx up to 35 inclusive with dy under 35.
                                    // Any nonzero itemPickupState widens it to 48 on both axes,
                                    // inclusive. Example: dx 40 and dy 10 pick up the item only
                                    // when itemPickupState is not 0.
                                    if ((dx <= 35 && dy < 35) || (GameScr.itemPickupState != 0 && dx <= 48 && dy <= 48))
                                    {
                                        CCanvas.ClearKeyPressed();
                                        CCanvas.ClearKeyHold();
                                        // Only the pick-up request with the item id is sent. This
                                        // method does not remove the item locally.
                                        network.GameService.GetInstance().SendShortOpMinus14(player.Char.myChar().actItemRoi.id);
                                    }
                                    else
                                    {
                                        player.Char.myChar().myMove = new player.MoveAct(player.Char.myChar().actItemRoi.x, (int)player.Char.myChar().y);
                                        CCanvas.ClearKeyPressed();
                                        CCanvas.ClearKeyHold();
                                    }
                                }
                            }
                        }
                    }
                }
                // The checks below can still replace the attack with a menu before the skill is
                // fired.
                if (canAttack)
                {
                    // Even when a skill is in range, boss index 142 with fightMode 4, or 143 with fightMode 5,
                    // shows a single-command menu instead of attacking, and returns early.
                    if (GameScr.IsBossSkillReady())
                    {
                        ElementVector<Command> bossCommands = new ElementVector<Command>();
                        bossCommands.addElement(new Command(model.CString.io, 151301));
                        CCanvas.MenuScreen.Open(bossCommands);
                        return;
                    }
                    // Boss index 144 on map 130 also opens a single-command menu instead of
                    // attacking. It uses label is_Renamed but the same command code, 151301, as
                    // the menu above.
                    if (player.Char.myChar().actBossTD != null && player.Char.myChar().actBossTD.Info.index == 144 && TileMap.mapID == 130)
                    {
                        ElementVector<Command> mapCommands = new ElementVector<Command>();
                        mapCommands.addElement(new Command(model.CString.is_Renamed, 151301));
                        CCanvas.MenuScreen.Open(mapCommands);
                        return;
                    }
                    // The skill is fired through the character's useSkill with the ChatBoxes entry
                    // at the active skill's id, and 0 as the second argument. ChatBoxes therefore
                    // needs an entry at every skill id that can reach this line.
                    player.Char.myChar().useSkill(GameScr.ChatBoxes[(int)player.Char.myChar().actSkill.info.id], 0);
                    // cb records whether this attack came from a newly chosen skill, as passed in
                    // by useSkill.
                    player.Char.myChar().cb = isNewSkill;
                    // X2_Renamed_Field works as a one-shot flag. The first attack after it is set
                    // clears it and stamps aP2.
                    if (player.Char.myChar().X2_Renamed_Field)
                    {
                        player.Char.myChar().X2_Renamed_Field = false;
                        // This timestamp is in milliseconds since the Unix epoch, because it omits
                        // the division by 1000 that CheckBagFlag uses for seconds.
                        player.Char.myChar().aP2 = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                        // Effect 60 is spawned on the player only when bH2 is at least 500. Below
                        // that, only the flag reset and the timestamp take place.
                        if (player.Char.myChar().bH2 >= 500)
                        {
                            MoveEffect.SpawnFollowing(60, player.Char.myChar(), 1);
                        }
                    }
                    // Setting Y2 to true stops this block from running again on later attacks
                    // while Y2 stays true. W2 is cleared at the same moment.
                    if (player.Char.myChar().l2() && !player.Char.myChar().Y2)
                    {
                        player.Char.myChar().W2 = false;
                        player.Char.myChar().Y2 = true;
                        MoveEffect.SpawnFollowing(60, player.Char.myChar(), 1);
                    }
                }
            }
            // This runs even when state 14 skipped everything above. Unless the skill is new, lastSkill
            // keeps a copy of the active skill.
            if (!isNewSkill)
            {
                player.Char.myChar().lastSkill = player.Char.myChar().actSkill;
            }
        }

        /// <summary>
        /// Moves the skill-bar cursor to the next filled slot and shows the bar. It does not make
        /// the skill at that slot active.
        /// </summary>
        private void CycleNextSkill()
        {
            // ElapsedTicks holds the count of non-null entries in SkillList for this method.
            this.ElapsedTicks = 0;
            for (int i = 0; i < GameScr.SkillList.Length; i++)
            {
                if (GameScr.SkillList[i] != null)
                {
                    this.ElapsedTicks++;
                }
            }
            // With zero or one skill there is nothing to cycle. ScrollBanner.IsIdle is called and
            // cycleIndex is left unchanged.
            if (this.ElapsedTicks <= 1)
            {
                screen.ScrollBanner.IsIdle();
                return;
            }
            // When the bar is hidden, or useSkill has reset cycleIndex to -1, the cursor is placed
            // on actSkill by reference before it is advanced. If actSkill is not in the list, the
            // old value stays, so -1 becomes 0 after the increment.
            if (!GameScr.SkillBarVisible || this.cycleIndex == -1)
            {
                GameScr.SkillBarVisible = true;
                for (int i = 0; i < GameScr.SkillList.Length; i++)
                {
                    if ((object)GameScr.SkillList[i] == (object)player.Char.myChar().actSkill)
                    {
                        this.cycleIndex = i;
                        break;
                    }
                }
            }
            // The cursor wraps at the end of the array. Example: with Length 5, index 4 becomes 5
            // and then 0.
            this.cycleIndex++;
            if (this.cycleIndex >= GameScr.SkillList.Length)
            {
                this.cycleIndex = 0;
            }
            // Landing on an empty slot sends the cursor back to 0. Any null slot therefore ends a
            // pass through the list, and slots after it are not reached.
            if (GameScr.SkillList[this.cycleIndex] == null)
            {
                this.cycleIndex = 0;
            }
            // The screen's center command is set to code 11059 with an empty label.
            base.center = new Command("", 11059);
            return;
        }

        /// <summary>
        /// Selects a skill and, for most useTypes, runs an attack step right away. The skill-bar
        /// cursor is reset first, so the next CycleNextSkill call re-locates the active skill.
        /// </summary>
        public void useSkill(player.Skill tpS, bool isNewSkill)
        {
            this.cycleIndex = -1;
            if (tpS != null)
            {
                // A useType 4 skill with a character selected sends no op 41 message. If
                // actChar.v2() is true the method returns at once without changing actSkill. A
                // target in a state other than 14 or 5 sends nothing but still becomes the active
                // skill below.
                if (tpS.info.useType == 4 && player.Char.myChar().actChar != null)
                {
                    if (player.Char.myChar().actChar.v2())
                    {
                        return;
                    }
                    if (player.Char.myChar().actChar.state == 14 || player.Char.myChar().actChar.state == 5)
                    {
                        // For a target in state 14 or 5, op -79 with the target's playerId is
                        // sent, and then ChatBoxes entry 49 is used whatever skill was passed.
                        network.GameService.GetInstance().SendIntOpMinus79(player.Char.myChar().actChar.playerId);
                        // Bit 2 of the tile flags at the player's pixel picks the second argument.
                        // Example: flags 6 have that bit set and give 0, while flags 5 do not and
                        // give 1.
                        if ((TileMap.GetFlagsAtPixel((int)player.Char.myChar().x, (int)player.Char.myChar().y) & 2) == 2)
                        {
                            player.Char.myChar().useSkill(GameScr.ChatBoxes[49], 0);
                        }
                        else
                        {
                            player.Char.myChar().useSkill(GameScr.ChatBoxes[49], 1);
                        }
                    }
                }
                else
                {
                    network.GameService.GetInstance().SendShortOp41((int)tpS.info.id);
                }
            }
            // A null skill leaves only the cursor reset done above. actSkill and the current state
            // are left as they were.
            if (tpS == null)
            {
                return;
            }
            // ClearState runs for every useType except 2. A useType 2 skill keeps the current
            // state, which RunAutoAttack then checks only through CanUseSkill.
            if (tpS.info.useType != 2)
            {
                this.ClearState();
            }
            player.Char.myChar().actSkill = tpS;
            // When an automation is active, a useType 1 skill also becomes the automation's
            // current skill id.
            if (tpS.info.useType == 1 && player.AutoMNG.currAuto != null)
            {
                player.Auto.currSkillId = tpS.info.id;
            }
            // With an NPC selected, or for any useType 4 skill, no attack step runs. In those
            // cases lastSkill is not updated by this call either.
            if (player.Char.myChar().actNPC == null && tpS.info.useType != 4)
            {
                this.RunAutoAttack(isNewSkill);
            }
            return;
        }

        /// <summary>
        /// Sorts PendingInvites when listIndex is 0 and Records for any other value. The order is
        /// descending by Code, and ties are ordered by Name ascending with ordinal comparison.
        /// Example: (3,"x"),(7,"b"),(7,"a") becomes (7,"a"),(7,"b"),(3,"x") after three swaps.
        /// </summary>
        public static void SortCandidates(int listIndex)
        {
            ElementVector<model.NamedCode> list = (listIndex != 0) ? GameScr.Records : GameScr.PendingInvites;
            // Lists with fewer than two elements skip the loop entirely and are left untouched.
            for (int i = 0; i < list.size() - 1; i++)
            {
                model.NamedCode first = (model.NamedCode)list.elementAt(i);
                for (int j = i + 1; j < list.size(); j++)
                {
                    model.NamedCode second = (model.NamedCode)list.elementAt(j);
                    if (second.Code > first.Code)
                    {
                        // The swap also updates the locals, so first keeps holding the element now
                        // stored at position i for the remaining comparisons of the inner loop.
                        model.NamedCode temp = second;
                        second = first;
                        first = temp;
                        list.setElementAt(temp, i);
                        list.setElementAt(second, j);
                    }
                    else
                    {
                        if (second.Code == first.Code && string.CompareOrdinal(first.Name, second.Name) > 0)
                        {
                            model.NamedCode temp = second;
                            second = first;
                            first = temp;
                            list.setElementAt(temp, i);
                            list.setElementAt(second, j);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sorts FriendList in one of three modes set by ShowOnlineOnly and cN_Renamed_Field. The
        /// keys are e, c, f, g and b, all descending, and then d by ascending ordinal.
        /// </summary>
        public static void SortRankEntries()
        {
            // Like the other sorts, this compares position i against every later position and
            // swaps in place, using O(n²) comparisons.
            for (int i = 0; i < GameScr.FriendList.size() - 1; i++)
            {
                model.FriendEntry current = (model.FriendEntry)GameScr.FriendList.elementAt(i);
                for (int j = i + 1; j < GameScr.FriendList.size(); j++)
                {
                    model.FriendEntry other = (model.FriendEntry)GameScr.FriendList.elementAt(j);
                    // With ShowOnlineOnly set and cN clear, entries with e come first. Among them the order is
                    // c, f, g, b, then d. Two entries without e are never swapped with each other.
                    if (GameScr.ShowOnlineOnly && !GameScr.cN_Renamed_Field)
                    {
                        // An active entry moves ahead of an inactive one before any other key is
                        // looked at.
                        if (other.IsActive && !current.IsActive)
                        {
                            model.FriendEntry temp = other;
                            other = current;
                            current = temp;
                            GameScr.FriendList.setElementAt(temp, i);
                            GameScr.FriendList.setElementAt(other, j);
                        }
                        else
                        {
                            if (other.IsActive && current.IsActive)
                            {
                                // Among active entries, the chain is PosY, then Value, then Extra,
                                // then PosX, all descending. Text ascending decides only when all
                                // four are equal.
                                if (other.PosY > current.PosY)
                                {
                                    model.FriendEntry temp = other;
                                    other = current;
                                    current = temp;
                                    GameScr.FriendList.setElementAt(temp, i);
                                    GameScr.FriendList.setElementAt(other, j);
                                }
                                else
                                {
                                    if (other.PosY == current.PosY)
                                    {
                                        if (other.Value > current.Value)
                                        {
                                            model.FriendEntry temp = other;
                                            other = current;
                                            current = temp;
                                            GameScr.FriendList.setElementAt(temp, i);
                                            GameScr.FriendList.setElementAt(other, j);
                                        }
                                        else
                                        {
                                            if (current.Value == other.Value)
                                            {
                                                if (other.Extra > current.Extra)
                                                {
                                                    model.FriendEntry temp = other;
                                                    other = current;
                                                    current = temp;
                                                    GameScr.FriendList.setElementAt(temp, i);
                                                    GameScr.FriendList.setElementAt(other, j);
                                                }
                                                else
                                                {
                                                    if (current.Extra == other.Extra)
                                                    {
                                                        if (other.PosX > current.PosX)
                                                        {
                                                            model.FriendEntry temp = other;
                                                            other = current;
                                                            current = temp;
                                                            GameScr.FriendList.setElementAt(temp, i);
                                                            GameScr.FriendList.setElementAt(other, j);
                                                        }
                                                        else
                                                        {
                                                            if (current.PosX == other.PosX && string.CompareOrdinal(current.Text, other.Text) > 0)
                                                            {
                                                                model.FriendEntry temp = other;
                                                                other = current;
                                                                current = temp;
                                                                GameScr.FriendList.setElementAt(temp, i);
                                                                GameScr.FriendList.setElementAt(other, j);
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
                    else
                    {
                        // With cN_Renamed_Field set, Extra becomes the first key after any active
                        // grouping, followed by Value and PosY.
                        if (GameScr.cN_Renamed_Field)
                        {
                            if (GameScr.ShowOnlineOnly)
                            {
                                if (other.IsActive && !current.IsActive)
                                {
                                    model.FriendEntry temp = other;
                                    other = current;
                                    current = temp;
                                    GameScr.FriendList.setElementAt(temp, i);
                                    GameScr.FriendList.setElementAt(other, j);
                                }
                                else
                                {
                                    if (other.IsActive && current.IsActive)
                                    {
                                        if (other.Extra > current.Extra)
                                        {
                                            model.FriendEntry temp = other;
                                            other = current;
                                            current = temp;
                                            GameScr.FriendList.setElementAt(temp, i);
                                            GameScr.FriendList.setElementAt(other, j);
                                        }
                                        else
                                        {
                                            if (current.Extra == other.Extra)
                                            {
                                                if (other.Value > current.Value)
                                                {
                                                    model.FriendEntry temp = other;
                                                    other = current;
                                                    current = temp;
                                                    GameScr.FriendList.setElementAt(temp, i);
                                                    GameScr.FriendList.setElementAt(other, j);
                                                }
                                                else
                                                {
                                                    if (current.Value == other.Value)
                                                    {
                                                        if (other.PosY > current.PosY)
                                                        {
                                                            model.FriendEntry temp = other;
                                                            other = current;
                                                            current = temp;
                                                            GameScr.FriendList.setElementAt(temp, i);
                                                            GameScr.FriendList.setElementAt(other, j);
                                                        }
                                                        else
                                                        {
                                                            // PosX is not an ordering key in this chain. It only
                                                            // gates the Text tie-break. Example: two entries
                                                            // equal on Extra, Value and PosY but with PosX 1 and
                                                            // 2 are never swapped, whatever their Text.
                                                            if (other.PosY == current.PosY && current.PosX == other.PosX && string.CompareOrdinal(current.Text, other.Text) > 0)
                                                            {
                                                                model.FriendEntry temp = other;
                                                                other = current;
                                                                current = temp;
                                                                GameScr.FriendList.setElementAt(temp, i);
                                                                GameScr.FriendList.setElementAt(other, j);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With cN set and ShowOnlineOnly clear, there is no e grouping: g, f, c, then
                                // d when b is equal.
                                if (other.Extra > current.Extra)
                                {
                                    model.FriendEntry temp = other;
                                    other = current;
                                    current = temp;
                                    GameScr.FriendList.setElementAt(temp, i);
                                    GameScr.FriendList.setElementAt(other, j);
                                }
                                else
                                {
                                    if (current.Extra == other.Extra)
                                    {
                                        if (other.Value > current.Value)
                                        {
                                            model.FriendEntry temp = other;
                                            other = current;
                                            current = temp;
                                            GameScr.FriendList.setElementAt(temp, i);
                                            GameScr.FriendList.setElementAt(other, j);
                                        }
                                        else
                                        {
                                            if (current.Value == other.Value)
                                            {
                                                if (other.PosY > current.PosY)
                                                {
                                                    model.FriendEntry temp = other;
                                                    other = current;
                                                    current = temp;
                                                    GameScr.FriendList.setElementAt(temp, i);
                                                    GameScr.FriendList.setElementAt(other, j);
                                                }
                                                else
                                                {
                                                    // As above, Text decides the order only when both
                                                    // PosY and PosX match.
                                                    if (other.PosY == current.PosY && current.PosX == other.PosX && string.CompareOrdinal(current.Text, other.Text) > 0)
                                                    {
                                                        model.FriendEntry temp = other;
                                                        other = current;
                                                        current = temp;
                                                        GameScr.FriendList.setElementAt(temp, i);
                                                        GameScr.FriendList.setElementAt(other, j);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With neither flag set, there is no active grouping. The order is
                            // PosY, Value, Extra and PosX descending, then Text ascending, the
                            // same chain as the first mode.
                            if (other.PosY > current.PosY)
                            {
                                model.FriendEntry temp = other;
                                other = current;
                                current = temp;
                                GameScr.FriendList.setElementAt(temp, i);
                                GameScr.FriendList.setElementAt(other, j);
                            }
                            else
                            {
                                if (other.PosY == current.PosY)
                                {
                                    if (other.Value > current.Value)
                                    {
                                        model.FriendEntry temp = other;
                                        other = current;
                                        current = temp;
                                        GameScr.FriendList.setElementAt(temp, i);
                                        GameScr.FriendList.setElementAt(other, j);
                                    }
                                    else
                                    {
                                        if (current.Value == other.Value)
                                        {
                                            if (other.Extra > current.Extra)
                                            {
                                                model.FriendEntry temp = other;
                                                other = current;
                                                current = temp;
                                                GameScr.FriendList.setElementAt(temp, i);
                                                GameScr.FriendList.setElementAt(other, j);
                                            }
                                            else
                                            {
                                                if (current.Extra == other.Extra)
                                                {
                                                    if (other.PosX > current.PosX)
                                                    {
                                                        model.FriendEntry temp = other;
                                                        other = current;
                                                        current = temp;
                                                        GameScr.FriendList.setElementAt(temp, i);
                                                        GameScr.FriendList.setElementAt(other, j);
                                                    }
                                                    else
                                                    {
                                                        if (current.PosX == other.PosX && string.CompareOrdinal(current.Text, other.Text) > 0)
                                                        {
                                                            model.FriendEntry temp = other;
                                                            other = current;
                                                            current = temp;
                                                            GameScr.FriendList.setElementAt(temp, i);
                                                            GameScr.FriendList.setElementAt(other, j);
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
            }
        }

        /// <summary>
        /// Sorts the player's myActSkills in place by info.id, ascending. Skills with equal ids are
        /// never swapped with each other. Example: ids 9, 2, 5 become 2, 5, 9.
        /// </summary>
        public static void SortSkillsById()
        {
            for (int i = 0; i < player.Char.myChar().myActSkills.size() - 1; i++)
            {
                player.Skill skill = (player.Skill)player.Char.myChar().myActSkills.elementAt(i);
                for (int j = i + 1; j < player.Char.myChar().myActSkills.size(); j++)
                {
                    player.Skill skill2 = (player.Skill)player.Char.myChar().myActSkills.elementAt(j);
                    // Only a strictly smaller id causes a swap. After the swap, skill holds the
                    // new element at i for the later comparisons.
                    if (skill2.info.id < skill.info.id)
                    {
                        player.Skill skill3 = skill2;
                        skill2 = skill;
                        skill = skill3;
                        player.Char.myChar().myActSkills.setElementAt(skill3, i);
                        player.Char.myChar().myActSkills.setElementAt(skill2, j);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a jump. The direction argument becomes the horizontal speed as given, and the
        /// vertical speed comes from ak.
        /// </summary>
        private static void ResetMoveState(int direct)
        {
            // The starting speedY is -10 when ak is set and -8 otherwise. airJumps is reset to 0 and the
            // state becomes 3.
            player.Char.myChar().speedY = ((!player.Char.myChar().ak) ? -8 : -10);
            // direct is stored without scaling or clamping, so callers pass the exact horizontal
            // speed they want.
            player.Char.myChar().speedX = direct;
            player.Char.myChar().state = 3;
            player.Char.myChar().airJumps = 0;
        }
    }
}
