/*
 * Dispatches one decoded server message by its command code and applies it to the client's shared
 * static state: the local character, the other characters, bosses, ground items, bag and box
 * slots, trade, quest and chat panels, and map data. Every case reads its fields from
 * `mss.reader()` in exactly the order the server wrote them, so adding, skipping or reordering a
 * read shifts every later field in that message. Optional trailing fields are read inside their
 * own try blocks, and an exception there leaves a default in place. Any other exception ends the
 * case and is logged by the outer catch. The finally block then releases the message unless
 * `lastMss` is holding a message back.
 */
using Auth;
using System;
using System.Linq;
using javax.microedition.lcdui;
using model;


namespace network
{
    public sealed partial class MessageHandler : IMessageHandler
    {
        /// <summary>
        /// Handles a single message. Nothing is returned; all effects are writes to static or
        /// singleton state. Each case is expected to consume only its own fields. Cases that look
        /// up a character or boss by id usually stop early when the lookup returns null, and the
        /// fields after that id are then left unread, which is harmless because the message is
        /// discarded afterwards.
        /// </summary>
        public void onMessage(Message mss)
        {
            // The outer try makes any unexpected read or null failure inside a case abandon only
            // the rest of that case. The command is logged, and processing of later messages
            // carries on.
            try
            {
                switch (mss.command)
                {
                    // Commands -30, -29 and -28 are handed whole to other handlers of this class.
                    // Those handlers read the payload themselves, so nothing is read here first.
                    case -30:
                        this.DispatchMessage(mss);
                        break;

                    case -29:
                        cmdNotLogin(mss);
                        break;

                    case -28:
                        this.HandleMessage(mss);
                        break;

                    // Shows a server text, and when the text starts with `reAfter[0]` it also
                    // schedules a reconnect whose delay is taken from the text.
                    case -26:
                        {
                            string text = mss.reader().readUTF();
                            Game3.CCanvas.ShowMessage(text);
                            // `reAfter[0]` marks the start of the delay value and `reAfter[1]`
                            // marks its end. The number between them is trimmed and parsed.
                            if (text.StartsWith(reAfter[0]))
                            {
                                // If the substring or the parse throws, for example because
                                // `reAfter[1]` is absent and `IndexOf` returns -1 (a negative
                                // length), `delay` stays 0 and the reconnect still happens with a
                                // delay of 1.
                                int delay = 0;
                                try
                                {
                                    // Worked trace: for a text made of `reAfter[0]`, then " 30 ",
                                    // then `reAfter[1]`, the substring starts right after the
                                    // prefix and ends before the marker, giving " 30 ". It trims
                                    // to "30" and parses to 30.
                                    text = text.Substring(reAfter[0].Length, text.IndexOf(reAfter[1]) - reAfter[0].Length).Trim();
                                    delay = int.Parse(text);
                                }
                                catch (Exception ex)
                                {
                                    SupportClass.WriteStackTrace(ex);
                                }
                                // The value passed is always one more than the parsed delay. A
                                // parsed 30 reconnects with 31, and a failed parse reconnects with
                                // 1.
                                Session_ME.GetInstance().doReconnect(delay + 1);
                            }
                            break;
                        }
                    // A server notice goes to the scrolling message bar for 150 units. The same
                    // text is also recorded under the `gE[0]` chat entry with the `hI` label, so
                    // it stays in the chat history.
                    case -25:
                        {
                            string text = mss.reader().readUTF();
                            screen.MessageBar.Enqueue(text, 150, Library.mFont.Tahoma7BYellow);
                            model.MenuController.GetInstance().SetEntryValue(model.CString.gE[0], model.CString.hI, text);
                            break;
                        }
                    // A banner text from the server is shown in the yellow Tahoma font with
                    // duration 50. Nothing else is stored.
                    case -24:
                        {
                            string str = mss.reader().readUTF();
                            screen.ScrollBanner.ShowWithFont(str, 50, Library.mFont.Tahoma7Yellow);
                            break;
                        }
                    // A chat bubble over a speaker. The id is matched against the local character
                    // first because `GetCharById` is used only for the other characters.
                    case -23:
                        {
                            int charId = mss.reader().readInt();
                            string text = mss.reader().readUTF();
                            player.Char speaker;
                            if (player.Char.myChar().playerId == charId)
                            {
                                speaker = player.Char.myChar();
                            }
                            else
                            {
                                speaker = screen.GameScr.GetCharById(charId);
                            }
                            // An unknown speaker drops the message silently. The text has already
                            // been read, so the stream position no longer matters.
                            if (speaker == null)
                            {
                                break;
                            }
                            // The bubble is created for 100 units and the line is added to the
                            // `gC[0]` chat log under the speaker's name.
                            effect.ChatEff.Create(text, 100, speaker);
                            model.MenuController.GetInstance().SetEntryValue(model.CString.gC[0], speaker.name, text);
                            break;
                        }
                    // A private message. The sender's name serves as both the entry key and the
                    // label, so every sender gets their own conversation entry.
                    case -22:
                        {
                            string sender = mss.reader().readUTF();
                            string content = mss.reader().readUTF();
                            model.MenuController.GetInstance().SetEntryValue(sender, sender, content);
                            // A new-message label is added only when the player is not already
                            // reading this sender. That means either no dialog is open, or the
                            // selected entry has a different name. The label is also suppressed
                            // while private chat is switched off.
                            if (!screen.GameScr.IsDialogOpen || !model.MenuController.GetInstance().GetSelected().Name.Equals(sender))
                            {
                                if (!model.MenuController.IsPrivateChatOff)
                                {
                                    model.MenuController.GetInstance().AddLabel(sender);
                                }
                            }
                            break;
                        }
                    // A world chat line is always logged under `gE[0]`. It reaches the on-screen
                    // bar, prefixed "sender: ", only while world chat is on, and it is shown for
                    // 80 units.
                    case -21:
                        {
                            string sender = mss.reader().readUTF();
                            string text = mss.reader().readUTF();
                            model.MenuController.GetInstance().SetEntryValue(model.CString.gE[0], sender, text);
                            if (!model.MenuController.IsWorldChatOff)
                            {
                                screen.MessageBar.Enqueue(sender + ": " + text, 80, Library.mFont.Tahoma7BYellow);
                            }
                            break;
                        }
                    // A line for the `gD[0]` channel. The narrow layout flag is raised unless the
                    // dialog is open with the entry whose Id is 1 selected, so a line arriving in
                    // the tab already on view raises nothing.
                    case -20:
                        {
                            string sender = mss.reader().readUTF();
                            string text = mss.reader().readUTF();
                            model.MenuController.GetInstance().SetEntryValue(model.CString.gD[0], sender, text);
                            if (!screen.GameScr.IsDialogOpen || (model.MenuController.GetInstance().GetSelected().Id != 1))
                            {
                                model.MenuController.IsNarrowLayout = true;
                            }
                            break;
                        }
                    // The same pattern as the previous case for the `gF[0]` channel. The wide
                    // layout flag is raised unless the entry with Id 4 is selected in an open
                    // dialog.
                    case -19:
                        {
                            string sender = mss.reader().readUTF();
                            string text = mss.reader().readUTF();
                            model.MenuController.GetInstance().SetEntryValue(model.CString.gF[0], sender, text);
                            if (!screen.GameScr.IsDialogOpen || (model.MenuController.GetInstance().GetSelected().Id != 4))
                            {
                                model.MenuController.IsWideLayout = true;
                            }
                            break;
                        }
                    // Loads a new map. The canvas is paused and the old map's transfer list is
                    // emptied, then `GC.Collect` runs before the new map header is read and its
                    // tiles are loaded.
                    case -18:
                        {
                            Game3.CCanvas.IsPaused = true;
                            screen.GameScr.b();
                            Maps.TileMap.chuyenMaps.removeAllElements();
                            GC.Collect();
                            // The header fields are read in a fixed order: map id (unsigned byte),
                            // map type, state, direction, status text and counter.
                            // `ReloadTileImages` is called only after all of them are stored,
                            // because it runs after the map id and type are set.
                            Maps.TileMap.mapID = (short)mss.reader().readUnsignedByte();
                            Maps.TileMap.MapType = mss.reader().readByte();
                            Maps.TileMap.SignedState = mss.reader().readByte();
                            Maps.TileMap.SignedDirection = mss.reader().readByte();
                            Maps.TileMap.StatusText = mss.reader().readUTF();
                            Maps.TileMap.SignedCounter = mss.reader().readByte();
                            Maps.TileMap.ReloadTileImages();
                            // `loadMap` and `readMap` have to run in this order: `readMap`
                            // consumes the rest of the message after the map itself is loaded. Any
                            // failure in either one lands in the catch below.
                            try
                            {
                                Maps.TileMap.loadMap();
                                readMap(mss);
                                // If the local character has a `thuCuoi`, it is snapped to the
                                // character's x and to 40 units above the character's y, so it
                                // does not trail behind from its position on the previous map.
                                if (player.Char.myChar().thuCuoi != null)
                                {
                                    player.Char.myChar().thuCuoi.x = player.Char.myChar().x;
                                    player.Char.myChar().thuCuoi.y = player.Char.myChar().y - 40;
                                }
                            }
                            catch (Exception ex)
                            {
                                // On failure the map id is logged and sent back to the server
                                // through `SendByteOpMinus109`.
                                SupportClass.WriteLine("Load map" + Maps.TileMap.mapID + " err: " + ex.ToString());
                                GameService.GetInstance().SendByteOpMinus109((int)Maps.TileMap.mapID);
                                // Storing the message in `lastMss` before returning makes the
                                // finally block skip `cleanup`, so this message object is kept
                                // intact. The finally block still runs despite the return.
                                lastMss = mss;
                                return;
                            }
                            break;
                        }
                    // Prepares for a map change. It raises the static `w2` and `isLoadingMap`
                    // flags, clears the countdown, and drops every current target: boss, NPC,
                    // character and ground item.
                    case -16:
                        player.Char.w2 = true;
                        player.Char.isLoadingMap = true;
                        screen.GameScr.gI().TimeLeftStart = 0;
                        screen.GameScr.gI().TimeLeftSeconds = 0;
                        player.Char.myChar().actBossTD = null;
                        player.Char.myChar().actNPC = null;
                        player.Char.myChar().actChar = null;
                        player.Char.myChar().actItemRoi = null;
                        player.Char.myChar().be2.removeAllElements();
                        // -9999 is the value this handler always uses for "no duel opponent" and
                        // "no foe". The duel-end and foe-clear cases reset to the same number.
                        player.Char.myChar().duelOpponentId = -9999;
                        player.Char.myChar().foeId = -9999;
                        screen.GameScr.b();
                        Game3.CCanvas.ReleaseImages();
                        // `BagItems` is emptied only when it holds at most one entry. A longer
                        // list survives the map change.
                        if (screen.GameScr.BagItems.size() <= 1)
                        {
                            screen.GameScr.BagItems.removeAllElements();
                        }
                        // `ClearState` runs before `center` is nulled, so the screen's state reset
                        // happens first and the centre panel is dropped last.
                        screen.GameScr.gI().ClearState();
                        screen.GameScr.gI().center = null;
                        break;

                    // Removes a ground item by its short id. Only the first match is removed, and
                    // an id that is not found does nothing.
                    case -15:
                        {
                            short itemId = mss.reader().readShort();
                            for (int index = 0; index < screen.GameScr.itemRoiVector.size(); index++)
                            {
                                if (screen.GameScr.itemRoiVector.elementAt(index).id == itemId)
                                {
                                    screen.GameScr.itemRoiVector.removeElementAt(index);
                                    break;
                                }
                            }
                            break;
                        }
                    // The local character picks up a ground item. Any pending pickup target is
                    // cleared first, and the matching item is sent flying to a point 10 units
                    // above the character.
                    case -14:
                        {
                            player.Char.myChar().actItemRoi = null;
                            short itemId = mss.reader().readShort();
                            for (int index = 0; index < screen.GameScr.itemRoiVector.size(); index++)
                            {
                                model.ItemRoi roi = screen.GameScr.itemRoiVector.elementAt(index);
                                if (roi.id == itemId)
                                {
                                    roi.SetTarget(player.Char.myChar().x, player.Char.myChar().y - 10);
                                    // Only Kind 19 items carry an extra unsigned-short amount. It
                                    // is read only on this path and added to `yen`. For example,
                                    // `yen` 500 with an amount of 120 becomes 620. The banner is
                                    // skipped for item index 238.
                                    if (roi.info.Kind == 19)
                                    {
                                        int amount = mss.reader().readUnsignedShort();
                                        player.Char.myChar().yen += amount;
                                        if (roi.info.index != 238)
                                        {
                                            screen.ScrollBanner.Show(model.CString.eH + " " + amount + " " + model.CString.ew);
                                        }
                                    }
                                    else if ((roi.info.Kind == 25) && (roi.info.index != 238))
                                    {
                                        screen.ScrollBanner.ShowWithFont(model.CString.eH + " " + roi.info.name, 15, Library.mFont.Tahoma7Yellow);
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    // Another character picks up a ground item. The picker's id is read only after
                    // the item is found, so an unknown item leaves that int unread.
                    case -13:
                        {
                            short itemId = mss.reader().readShort();
                            for (int index = 0; index < screen.GameScr.itemRoiVector.size(); index++)
                            {
                                model.ItemRoi roi = screen.GameScr.itemRoiVector.elementAt(index);
                                if (roi.id == itemId)
                                {
                                    player.Char picker = screen.GameScr.GetCharById(mss.reader().readInt());
                                    if (picker == null)
                                    {
                                        break;
                                    }
                                    roi.SetTarget(picker.x, picker.y - 10);
                                    // The picker turns to face the item. An item with a smaller x
                                    // sets `moveLR` to -1, and a larger x sets it to 1. An equal x
                                    // leaves the facing as it was.
                                    if (roi.x < picker.x)
                                    {
                                        picker.moveLR = -1;
                                    }
                                    else if (roi.x > picker.x)
                                    {
                                        picker.moveLR = 1;
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    // The local character drops a bag item. C# evaluates the constructor arguments
                    // left to right, so the reads happen in this order: item id, then two more
                    // shorts after the bag item's own index and the character's x/y.
                    case -12:
                        {
                            sbyte bagIndex = mss.reader().readByte();
                            screen.GameScr.itemRoiVector.addElement(new model.ItemRoi(mss.reader().readShort(), player.Char.myChar().bagItems[bagIndex].info.index, player.Char.myChar().x, player.Char.myChar().y, mss.reader().readShort(), mss.reader().readShort()));
                            // The bag slot is cleared only after its `info.index` has been copied
                            // into the new ground item, because nulling it first would make that
                            // read fail.
                            player.Char.myChar().bagItems[bagIndex] = null;
                            break;
                        }
                    // A stats update for the local character: `hchien`, then two shorts for `a2`,
                    // then an optional long for `h`. If the long read throws, the previous `h` and
                    // its follow-up `screen.GameScr.a` call are both skipped.
                    case -11:
                        player.Char.myChar().hchien = mss.reader().readByte();
                        player.Char.myChar().a2(mss.reader().readShort(), mss.reader().readShort());
                        try
                        {
                            player.Char.myChar().h = mss.reader().readLong();
                            screen.GameScr.a(player.Char.myChar().h, true);
                        }
                        catch (Exception)
                        {
                        }
                        // `bl2` is reset whether or not the optional long was present.
                        player.Char.myChar().bl2 = 0;
                        break;

                    // If a saved position is pending in `bK2`/`bL2` (either one non-zero), the
                    // character is moved there and both are zeroed so it is applied only once.
                    // After that `mx()` runs and `w2` is lowered.
                    case -10:
                        if ((player.Char.myChar().bK2 != 0) || (player.Char.myChar().bL2 != 0))
                        {
                            player.Char.myChar().x = player.Char.myChar().bK2;
                            player.Char.myChar().y = player.Char.myChar().bL2;
                            player.Char.myChar().bL2 = 0;
                            player.Char.myChar().bK2 = 0;
                        }
                        player.Char.myChar().mx();
                        player.Char.w2 = false;
                        break;

                    // A signed `yen` change. `LastYenGain` keeps the raw delta. The floating label
                    // shows "+50" for 50, "-20" for -20 (the minus comes from the number itself)
                    // and "0" for 0, and it is drawn 10 units above the top of the body.
                    case -8:
                        {
                            int amount = mss.reader().readInt();
                            player.Char.myChar().yen += amount;
                            screen.GameScr.gI().LastYenGain = amount;
                            screen.GameScr.AddLabel((amount > 0 ? ("+" + amount) : ("" + amount)), player.Char.myChar().x, (player.Char.myChar().y - player.Char.myChar().bodyHeight) - 10, 0, -2, 1);
                            break;
                        }
                    // Moves an amount from `yen` to `xu`. An amount of 100 raises `xu` by 100 and
                    // lowers `yen` by 100, and the label always shows a leading "+".
                    case -7:
                        {
                            int amount = mss.reader().readInt();
                            player.Char.myChar().xu += amount;
                            player.Char.myChar().yen -= amount;
                            screen.GameScr.AddLabel("+" + amount, player.Char.myChar().x, (player.Char.myChar().y - player.Char.myChar().bodyHeight) - 10, 0, -2, 1);
                            break;
                        }
                    // Another character drops an item at their own position. If the character is
                    // unknown, the item fields are never read and no ground item is added.
                    case -6:
                        {
                            player.Char dropper = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (dropper == null)
                            {
                                break;
                            }
                            screen.GameScr.itemRoiVector.addElement(new model.ItemRoi(mss.reader().readShort(), mss.reader().readShort(), dropper.x, dropper.y, mss.reader().readShort(), mss.reader().readShort()));
                            break;
                        }
                    // Respawns a boss. Its drawn position is reset to `curX`/`curY`, `state` is
                    // set to 5 and the dying flag is cleared. Both `hp` and `hpmax` take the
                    // received value, so the boss starts at full health.
                    case -5:
                        try
                        {
                            Maps.Boss boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            if (boss != null)
                            {
                                boss.hpFrame = mss.reader().readByte();
                                boss.typeBoss = mss.reader().readByte();
                                boss.x = boss.curX;
                                boss.y = boss.curY;
                                boss.state = 5;
                                boss.isDying = false;
                                boss.hp = mss.reader().readInt();
                                boss.hpmax = boss.hp;
                                // The spawn effect depends on the boss's info index. Index 202
                                // plays effect 148 (0x94) with mode 0, and every other boss plays
                                // effect 60 with mode 1.
                                if (boss.Info.index == 202)
                                {
                                    effect.MoveEffect.moveEff(0x94, boss.x, boss.y, 0);
                                }
                                else
                                {
                                    effect.MoveEffect.moveEff(60, boss.x, boss.y, 1);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SupportClass.WriteStackTrace(ex);
                        }
                        break;

                    // A boss death. The id read is wrapped so that a failed read or lookup just
                    // leaves `boss` null. Only a boss whose `state` is not already 0 is killed, so
                    // a repeated death message changes nothing.
                    case -4:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                            }
                            if ((boss != null) && (boss.state != 0))
                            {
                                boss.Die();
                                try
                                {
                                    // A negative damage value is turned into its magnitude plus
                                    // 32767 (0x7fff). For example, -5 becomes 5 + 32767 = 32772,
                                    // and positive values pass through unchanged.
                                    int damage = mss.reader().readInt();
                                    if (damage < 0)
                                    {
                                        damage = Library.CRes.abs(damage) + 0x7fff;
                                    }
                                    // The boolean chooses the label style: 3 when true, 5 when
                                    // false. The label is drawn at the boss's x and above its
                                    // sprite height.
                                    if (mss.reader().readBoolean())
                                    {
                                        screen.GameScr.AddLabel("-" + damage, boss.x, boss.y - boss.spriteHeight, 0, -2, 3);
                                    }
                                    else
                                    {
                                        screen.GameScr.AddLabel("-" + damage, boss.x, boss.y - boss.spriteHeight, 0, -2, 5);
                                    }
                                    // The death drop is built at the boss's position. Its
                                    // constructor reads four shorts left to right: two before the
                                    // position arguments and two after.
                                    model.ItemRoi drop = new model.ItemRoi(mss.reader().readShort(), mss.reader().readShort(), boss.x, boss.y, mss.reader().readShort(), mss.reader().readShort());
                                    screen.GameScr.itemRoiVector.addElement(drop);
                                    // If the drop lands within 24 units (0x18) of the local
                                    // character on both axes, `actChar` is cleared. For example,
                                    // offsets of dx 10 and dy 30 keep the target, while dx 10 and
                                    // dy 20 clear it.
                                    if ((Library.CRes.abs((int)(drop.y - player.Char.myChar().y)) < 0x18) && (Library.CRes.abs((int)(drop.x - player.Char.myChar().x)) < 0x18))
                                    {
                                        player.Char.myChar().actChar = null;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            break;
                        }
                    // A boss attacks the local character. A failed id read is logged and leaves
                    // `boss` null, and in that case the damage and skill fields are left unread.
                    case -3:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                                SupportClass.WriteLine("----err null:NPC_ATTACK_ME");
                            }
                            if (boss != null)
                            {
                                // The second int is optional. If it is absent or the read throws,
                                // it is treated as 0.
                                int damage = mss.reader().readInt();
                                int extraDamage;
                                try
                                {
                                    extraDamage = mss.reader().readInt();
                                }
                                catch (Exception)
                                {
                                    extraDamage = 0;
                                }
                                // A boss whose `pendingAttack` is set applies the hit at once and
                                // plays its special effect. Otherwise the two values are stored as
                                // the boss's attack power and the hit is left to the boss's own
                                // targeting through `SetTarget`.
                                if (boss.pendingAttack)
                                {
                                    player.Char.myChar().a(damage, extraDamage, false, -1);
                                    boss.PlaySpecialEffect();
                                }
                                else
                                {
                                    boss.attackPowerMin = damage;
                                    boss.attackPowerMax = extraDamage;
                                    boss.SetTarget(player.Char.myChar());
                                }
                                // The skill triple (id, level, type) is always read and applied
                                // once the boss is known, whichever branch ran above.
                                short skillId = mss.reader().readShort();
                                sbyte skillLevel = mss.reader().readByte();
                                sbyte skillType = mss.reader().readByte();
                                boss.SetSkill(skillId, skillLevel, skillType);
                            }
                            break;
                        }
                    // A boss attacks another character. Both lookups have to succeed; otherwise
                    // the case stops and the remaining fields are not read.
                    case -2:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                            }
                            if (boss == null)
                            {
                                break;
                            }
                            player.Char target = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (target == null)
                            {
                                break;
                            }
                            // The server sends the target's remaining hp, not the damage. The
                            // damage is derived from the difference. With target hp 500 and
                            // `hpLeft` 420, `attackPowerMin` becomes 80, and 420 is stored in
                            // `pendingHp`.
                            int hpLeft = mss.reader().readInt();
                            boss.attackPowerMin = target.hp - hpLeft;
                            target.pendingHp = hpLeft;
                            // The target's mp is an optional trailing int. A failed read keeps the
                            // old mp.
                            try
                            {
                                target.mp = mss.reader().readInt();
                            }
                            catch (Exception)
                            {
                            }
                            // As with attacks on the local character, a pending attack hits
                            // immediately with the derived damage, and otherwise the boss is
                            // pointed at the target.
                            if (boss.pendingAttack)
                            {
                                target.a(boss.attackPowerMin, 0, false, -1);
                                boss.PlaySpecialEffect();
                            }
                            else
                            {
                                boss.SetTarget(target);
                            }
                            short skillId = mss.reader().readShort();
                            sbyte skillLevel = mss.reader().readByte();
                            sbyte skillType = mss.reader().readByte();
                            boss.SetSkill(skillId, skillLevel, skillType);
                            break;
                        }
                    // A boss takes damage. Its new hp comes first, then the damage shown in the
                    // label, using the same negative-value rule as the death case.
                    case -1:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                            }
                            if (boss == null)
                            {
                                break;
                            }
                            boss.hp = mss.reader().readInt();
                            int damage = mss.reader().readInt();
                            if (damage < 0)
                            {
                                damage = Library.CRes.abs(damage) + 0x7fff;
                            }
                            bool critical = mss.reader().readBoolean();
                            // `typeBoss` and `hpmax` are optional. If either read throws, the
                            // values read so far are kept and the label is still shown.
                            try
                            {
                                boss.typeBoss = mss.reader().readByte();
                                boss.hpmax = mss.reader().readInt();
                            }
                            catch (Exception)
                            {
                            }
                            if (critical)
                            {
                                screen.GameScr.AddLabel("-" + damage, boss.x, boss.y - boss.spriteHeight, 0, -2, 3);
                            }
                            else
                            {
                                screen.GameScr.AddLabel("-" + damage, boss.x, boss.y - boss.spriteHeight, 0, -2, 5);
                            }
                            break;
                        }
                    // Refreshes another character's `hchien` and the two values passed to `a2`. If
                    // the character is the one stored in `followTargetId`, the static
                    // `m2_Renamed_Field` flag is raised.
                    case 0:
                        {
                            player.Char target = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (target != null)
                            {
                                target.hchien = mss.reader().readByte();
                                if (target.playerId == player.Char.followTargetId)
                                {
                                    player.Char.m2_Renamed_Field = true;
                                }
                                target.a2(mss.reader().readShort(), mss.reader().readShort());
                                // The local character stops targeting this character after the
                                // update.
                                if (player.Char.myChar().actChar == target)
                                {
                                    player.Char.myChar().actChar = null;
                                }
                            }
                            break;
                        }
                    // Starts another character walking to a destination. The search walks
                    // `charVector` in order and stops at the first match.
                    case 1:
                        {
                            int charId = mss.reader().readInt();
                            for (int index = 0; index < screen.GameScr.charVector.size(); index++)
                            {
                                player.Char other = null;
                                try
                                {
                                    // A failed cast or element read is logged and leaves `other`
                                    // null.
                                    other = (player.Char)screen.GameScr.charVector.elementAt(index);
                                }
                                catch (Exception)
                                {
                                    SupportClass.WriteLine("Char null");
                                }
                                // A null slot ends the whole search, not just that slot.
                                // Characters stored after it are never checked, and their
                                // destination shorts stay unread.
                                if (other == null)
                                {
                                    break;
                                }
                                if (other.playerId == charId)
                                {
                                    other.destX = mss.reader().readShort();
                                    other.destY = mss.reader().readShort();
                                    other.a(other.destX, other.destY);
                                    // `f` is stamped with the current time in milliseconds since
                                    // the Unix epoch: `DateTime` ticks are 100 ns, so subtracting
                                    // the epoch's tick count and dividing by 10000 gives
                                    // milliseconds.
                                    other.f = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                                    break;
                                }
                            }
                            break;
                        }
                    // Another character leaves the map. An exit effect is chosen from the
                    // character's visibility flags before the character is removed from
                    // `charVector` and from the party bookkeeping.
                    case 2:
                        {
                            int charId = mss.reader().readInt();
                            for (int index = 0; index < screen.GameScr.charVector.size(); index++)
                            {
                                player.Char other = screen.GameScr.charVector.elementAt(index);
                                if ((other != null) && (other.playerId == charId))
                                {
                                    // A visible character with `c_Renamed_Field` set and `bP2`
                                    // clear plays effect 60. A visible character with `v2()` true
                                    // and `c_Renamed_Field` clear plays effect 141. Any other
                                    // character leaves with no effect.
                                    if ((!other.invisible && other.c_Renamed_Field) && !other.bP2)
                                    {
                                        effect.MoveEffect.moveEff(60, other.x, other.y, 1);
                                    }
                                    else if ((!other.invisible && other.v2()) && !other.c_Renamed_Field)
                                    {
                                        effect.MoveEffect.moveEff(0x8d, other.x, other.y, 0);
                                    }
                                    screen.GameScr.charVector.removeElementAt(index);
                                    model.PartyMember.ClearCharacter(charId);
                                    break;
                                }
                            }
                            break;
                        }
                    // A new character enters. The id is read here and the rest of the player
                    // record is read by `ReadPlayerInfo`. The character is added to `charVector`
                    // only when that call reports success.
                    case 3:
                        {
                            player.Char newChar = new player.Char();
                            newChar.playerId = mss.reader().readInt();
                            if (ReadPlayerInfo(newChar, mss))
                            {
                                screen.GameScr.charVector.addElement(newChar);
                            }
                            break;
                        }
                    // Another character casts a skill on bosses and then on characters. The skill
                    // slot is chosen from `ChatBoxes` by a byte index.
                    case 4:
                        {
                            player.Char caster = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (caster == null)
                            {
                                break;
                            }
                            // Bit 2 of the tile flags under the caster selects the second argument
                            // of `useSkill`: 0 when the bit is set and 1 when it is clear.
                            if ((Maps.TileMap.GetFlagsAtPixel((int)caster.x, (int)caster.y) & 2) == 2)
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 0);
                            }
                            else
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 1);
                            }
                            // A set `X2_Renamed_Field` is consumed here. It is cleared, `aP2` gets
                            // the current epoch-millisecond time and effect 60 is attached to the
                            // caster.
                            if (caster.X2_Renamed_Field)
                            {
                                caster.X2_Renamed_Field = false;
                                caster.aP2 = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                                effect.MoveEffect.SpawnFollowing(60, caster, 1);
                            }
                            // A set `W2` is turned into `Y2`, so the flag moves from one field to
                            // the other rather than being dropped.
                            if (caster.W2)
                            {
                                caster.W2 = false;
                                caster.Y2 = true;
                            }
                            // The boss list is counted explicitly. The first boss decides which
                            // way the caster faces: 1 when the caster's x is at or left of the
                            // boss's x, and -1 otherwise.
                            sbyte bossCount = mss.reader().readByte();
                            caster.targetBosses = new Maps.Boss[bossCount];
                            for (int index = 0; index < caster.targetBosses.Length; index++)
                            {
                                Maps.Boss targetBoss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                                caster.targetBosses[index] = targetBoss;
                                if (index == 0)
                                {
                                    if (caster.x <= targetBoss.x)
                                    {
                                        caster.moveLR = 1;
                                    }
                                    else
                                    {
                                        caster.moveLR = -1;
                                    }
                                }
                            }
                            // This assumes at least one boss was sent. With a count of 0,
                            // `targetBosses[0]` throws and the outer catch ends the case, so no
                            // character targets are read.
                            caster.actBossTD = caster.targetBosses[0];
                            // Character targets are not counted. Up to 10 ids are read until a
                            // read throws, and the counter then holds the number of ids that were
                            // read in full.
                            player.Char[] targets = new player.Char[10];
                            int count = 0;
                            try
                            {
                                for (count = 0; count < targets.Length; count++)
                                {
                                    player.Char targetChar;
                                    int targetId = mss.reader().readInt();
                                    // A target id equal to the local character's id resolves to
                                    // the local character, because `GetCharById` covers only the
                                    // other characters.
                                    if (targetId == player.Char.myChar().playerId)
                                    {
                                        targetChar = player.Char.myChar();
                                    }
                                    else
                                    {
                                        targetChar = screen.GameScr.GetCharById(targetId);
                                    }
                                    targets[count] = targetChar;
                                    // The first character target turns the caster again by the
                                    // same rule as the first boss, so when character targets are
                                    // present they decide the final facing.
                                    if (count == 0)
                                    {
                                        if (caster.x <= targetChar.x)
                                        {
                                            caster.moveLR = 1;
                                        }
                                        else
                                        {
                                            caster.moveLR = -1;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // Example: if three ids are read and the fourth read throws, `count`
                            // is 3, `targetChars` gets exactly those three and the first becomes
                            // `actChar`. With no ids, the caster's character targets are left as
                            // they were.
                            if (count > 0)
                            {
                                caster.targetChars = new player.Char[count];
                                for (int index = 0; index < caster.targetChars.Length; index++)
                                {
                                    caster.targetChars[index] = targets[index];
                                }
                                caster.actChar = caster.targetChars[0];
                            }
                            break;
                        }
                    // Adds experience to the local character. `i` is zeroed and the gain is added
                    // to `h`. The level is captured before `screen.GameScr.a` runs so that a level
                    // change caused by that call can be detected.
                    case 5:
                        {
                            long exp = mss.reader().readLong();
                            player.Char.myChar().i = 0L;
                            player.Char.myChar().h += exp;
                            int oldLevel = player.Char.myChar().level;
                            screen.GameScr.a(player.Char.myChar().h, true);
                            // A level change, detected by comparing against the captured value,
                            // attaches effect 58 (0x3a) to the local character.
                            if (oldLevel != player.Char.myChar().level)
                            {
                                effect.MoveEffect.SpawnFollowing(0x3a, player.Char.myChar(), 1);
                            }
                            screen.GameScr.AddLabel("+" + exp, player.Char.myChar().x, player.Char.myChar().y - player.Char.myChar().bodyHeight, 0, -2, 2);
                            // Gains of 1,000,000 (0xf4240) or more also get a banner. A gain of
                            // 999,999 shows only the floating label.
                            if (exp >= 0xf4240L)
                            {
                                screen.ScrollBanner.ShowWithFont(model.CString.eH + " " + exp + " " + model.CString.cW, 20, Library.mFont.Tahoma7Yellow);
                            }
                            break;
                        }
                    // Adds a ground item from four shorts, passed to the constructor in the order
                    // they are read.
                    case 6:
                        screen.GameScr.itemRoiVector.addElement(new model.ItemRoi(mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort()));
                        break;

                    // Sets the stack count of an existing bag slot. The slot index is read first,
                    // then the new count. The slot has to be occupied, or the assignment fails and
                    // the outer catch ends the case.
                    case 7:
                        player.Char.myChar().bagItems[mss.reader().readByte()].numb = mss.reader().readShort();
                        break;

                    // Places a new item in a bag slot. The fields arrive in a fixed order: item
                    // id, preview flag, level (only for items whose `Eqiup` is true), locked flag,
                    // and an optional count.
                    case 8:
                        {
                            sbyte bagIndex = mss.reader().readByte();
                            player.Char.myChar().bagItems[bagIndex] = new model.Item();
                            player.Char.myChar().bagItems[bagIndex].KindCode = 3;
                            player.Char.myChar().bagItems[bagIndex].index = bagIndex;
                            player.Char.myChar().bagItems[bagIndex].info = model.ItemManager.Find(mss.reader().readShort());
                            player.Char.myChar().bagItems[bagIndex].IsPreview = mss.reader().readBoolean();
                            // `Eqiup` is checked after `info` is set, so an item only reads its
                            // level byte when its definition says it should. Getting this order
                            // wrong would misalign every field that follows.
                            if (player.Char.myChar().bagItems[bagIndex].Eqiup)
                            {
                                player.Char.myChar().bagItems[bagIndex].level = mss.reader().readByte();
                            }
                            player.Char.myChar().bagItems[bagIndex].IsLocked = mss.reader().readBoolean();
                            // A missing or unreadable count makes the item a single one.
                            try
                            {
                                player.Char.myChar().bagItems[bagIndex].numb = mss.reader().readUnsignedShort();
                            }
                            catch (Exception)
                            {
                                player.Char.myChar().bagItems[bagIndex].numb = 1;
                            }
                            // The running totals on `GameScr` follow bag contents by item Kind and
                            // index. Kind 16 (0x10) feeds `nHP` and Kind 17 (0x11) feeds `nMP`.
                            // Indices 590, 591 (0x24f), 592 (0x250) and 593 (0x251) feed `nTX`,
                            // `nTV`, `nTTX` and `nTTV`, and index 340 feeds `FlipTicketCount`.
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x10)
                            {
                                screen.GameScr.nHP += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x11)
                            {
                                screen.GameScr.nMP += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 590)
                            {
                                screen.GameScr.nTX += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x24f)
                            {
                                screen.GameScr.nTV += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x250)
                            {
                                screen.GameScr.nTTX += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x251)
                            {
                                screen.GameScr.nTTV += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 340)
                            {
                                screen.GameScr.gI().FlipTicketCount += player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            // While the trade window is open, the item name is appended to
                            // `TradeReceivedText`, with ", " between names. Starting empty, items
                            // A and B give "A" and then "A, B". This text is announced when the
                            // trade finishes.
                            if (screen.GameScr.IsTradeWindowOpen)
                            {
                                if (screen.GameScr.gI().TradeReceivedText.Equals(""))
                                {
                                    screen.GameScr gameScr = screen.GameScr.gI();
                                    gameScr.TradeReceivedText += player.Char.myChar().bagItems[bagIndex].info.name;
                                }
                                else
                                {
                                    screen.GameScr gameScr = screen.GameScr.gI();
                                    gameScr.TradeReceivedText += ", " + player.Char.myChar().bagItems[bagIndex].info.name;
                                }
                            }
                            else if (player.Char.myChar().bagItems[bagIndex].info.Kind != 20)
                            {
                                screen.ScrollBanner.Show(model.CString.eH + " " + player.Char.myChar().bagItems[bagIndex].info.name);
                            }
                            break;
                        }
                    // Adds to an existing stack. The slot index is an unsigned byte and the amount
                    // is an optional short that defaults to 1.
                    case 9:
                        {
                            model.Item item = player.Char.myChar().bagItems[mss.reader().readUnsignedByte()];
                            short amount;
                            try
                            {
                                amount = mss.reader().readShort();
                            }
                            catch (Exception)
                            {
                                amount = 1;
                            }
                            // The stack and the running totals both grow by the same amount. A
                            // stack of 3 with an amount of 2 becomes 5, and `nHP` rises by 2 for a
                            // Kind 16 item.
                            item.numb += amount;
                            if (item.info.Kind == 0x10)
                            {
                                screen.GameScr.nHP += amount;
                            }
                            if (item.info.Kind == 0x11)
                            {
                                screen.GameScr.nMP += amount;
                            }
                            if (item.info.index == 590)
                            {
                                screen.GameScr.nTX += amount;
                            }
                            if (item.info.index == 0x24f)
                            {
                                screen.GameScr.nTV += amount;
                            }
                            if (item.info.index == 0x250)
                            {
                                screen.GameScr.nTTX += amount;
                            }
                            if (item.info.index == 0x251)
                            {
                                screen.GameScr.nTTV += amount;
                            }
                            if (item.info.index == 340)
                            {
                                screen.GameScr.gI().FlipTicketCount += amount;
                            }
                            // Dialog input is reset before the trade text and banner are updated.
                            Game3.CCanvas.ResetDialogInput();
                            if (screen.GameScr.IsTradeWindowOpen)
                            {
                                if (screen.GameScr.gI().TradeReceivedText.Equals(""))
                                {
                                    screen.GameScr gameScr = screen.GameScr.gI();
                                    gameScr.TradeReceivedText += item.info.name;
                                }
                                else
                                {
                                    screen.GameScr gameScr = screen.GameScr.gI();
                                    gameScr.TradeReceivedText += ", " + item.info.name;
                                }
                            }
                            else if (item.info.Kind != 20)
                            {
                                screen.ScrollBanner.Show(model.CString.eH + " " + item.info.name);
                            }
                            break;
                        }
                    // Removes a bag item entirely. The full remaining count is subtracted from the
                    // matching running totals before the slot is nulled.
                    case 10:
                        {
                            sbyte bagIndex = mss.reader().readByte();
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x10)
                            {
                                screen.GameScr.nHP -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x11)
                            {
                                screen.GameScr.nMP -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 590)
                            {
                                screen.GameScr.nTX -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x24f)
                            {
                                screen.GameScr.nTV -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x250)
                            {
                                screen.GameScr.nTTX -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x251)
                            {
                                screen.GameScr.nTTV -= player.Char.myChar().bagItems[bagIndex].numb;
                            }
                            player.Char.myChar().bagItems[bagIndex] = null;
                            // While a blocking dialog is shown, only the `center` and `left`
                            // panels are dropped. Otherwise the whole screen state is cleared.
                            if (screen.GameScr.HasBlockingDialog())
                            {
                                screen.GameScr.gI().center = null;
                                screen.GameScr.gI().left = null;
                            }
                            else
                            {
                                screen.GameScr.gI().ClearState();
                            }
                            break;
                        }
                    // Equips an item from the bag. Kind 24 (0x18) resets the notice first, and the
                    // slot is read before `a(int)` is called on it.
                    case 11:
                        {
                            sbyte bagIndex = mss.reader().readByte();
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x18)
                            {
                                screen.Notice.Reset();
                            }
                            player.Char.myChar().a((int)bagIndex);
                            // `readParam` consumes the character's stat block, and after it come
                            // two shorts for `J2_Renamed_Field` and `K2_Renamed_Field`. The soft
                            // keys are rebuilt last.
                            player.Char.myChar().readParam(mss);
                            player.Char.myChar().J2_Renamed_Field = mss.reader().readShort();
                            player.Char.myChar().K2_Renamed_Field = mss.reader().readShort();
                            screen.GameScr.gI().UpdateSoftKeys();
                            break;
                        }
                    // Sets all three currencies to absolute values, in the order `xu`, `yen`,
                    // `luong`.
                    case 13:
                        player.Char.myChar().xu = mss.reader().readInt();
                        player.Char.myChar().yen = mss.reader().readInt();
                        player.Char.myChar().luong = mss.reader().readInt();
                        Game3.CCanvas.ResetDialogInput();
                        break;

                    // Takes part of a stack away. `yen` is set absolutely, and the amount is an
                    // optional short defaulting to 1 that is subtracted from the stack and from
                    // the running totals.
                    case 14:
                        {
                            model.Item item = player.Char.myChar().bagItems[mss.reader().readByte()];
                            player.Char.myChar().yen = mss.reader().readInt();
                            short amount;
                            try
                            {
                                amount = mss.reader().readShort();
                            }
                            catch (Exception)
                            {
                                amount = 1;
                            }
                            item.numb -= amount;
                            if (item.info.Kind == 0x10)
                            {
                                screen.GameScr.nHP -= amount;
                            }
                            if (item.info.Kind == 0x11)
                            {
                                screen.GameScr.nMP -= amount;
                            }
                            if (item.info.index == 590)
                            {
                                screen.GameScr.nTX -= amount;
                            }
                            if (item.info.index == 0x24f)
                            {
                                screen.GameScr.nTV -= amount;
                            }
                            if (item.info.index == 0x250)
                            {
                                screen.GameScr.nTTX -= amount;
                            }
                            if (item.info.index == 0x251)
                            {
                                screen.GameScr.nTTV -= amount;
                            }
                            // A stack that falls to 0 or below frees its slot. The slot is found
                            // through the item's own `index` field, not the byte read at the
                            // start.
                            if (item.numb <= 0)
                            {
                                player.Char.myChar().bagItems[item.index] = null;
                            }
                            screen.GameScr.gI().center = null;
                            screen.GameScr.gI().left = null;
                            screen.GameScr.gI().BuildSoftKeys();
                            Game3.CCanvas.ResetDialogInput();
                            break;
                        }
                    // Commands 15, 16 and 17 move items between body, box and bag. The `Char`
                    // methods named here parse those messages themselves.
                    case 15:
                        player.Char.myChar().itemBodyToBag(mss);
                        break;

                    case 0x10:
                        player.Char.myChar().itemBoxToBag(mss);
                        break;

                    case 0x11:
                        player.Char.myChar().itemBagToBox(mss);
                        break;

                    // Uses an item from the bag. The amount is an optional short that stays 1 if
                    // the read throws.
                    case 0x12:
                        {
                            sbyte bagIndex = mss.reader().readByte();
                            short amount = 1;
                            try
                            {
                                amount = mss.reader().readShort();
                            }
                            catch (Exception)
                            {
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x18)
                            {
                                screen.Notice.Reset();
                            }
                            // For Kind 16 and 17 items, `nHP` and `nMP` drop by exactly one, while
                            // the index-based totals drop by the full amount.
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x10)
                            {
                                screen.GameScr.nHP--;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.Kind == 0x11)
                            {
                                screen.GameScr.nMP--;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 590)
                            {
                                screen.GameScr.nTX -= amount;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x24f)
                            {
                                screen.GameScr.nTV -= amount;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x250)
                            {
                                screen.GameScr.nTTX -= amount;
                            }
                            if (player.Char.myChar().bagItems[bagIndex].info.index == 0x251)
                            {
                                screen.GameScr.nTTV -= amount;
                            }
                            // Example: a stack of 5 used with an amount of 1 becomes 4. A stack of
                            // 1, or any stack no larger than the amount, has its slot cleared
                            // instead.
                            if (player.Char.myChar().bagItems[bagIndex].numb > amount)
                            {
                                player.Char.myChar().bagItems[bagIndex].numb -= amount;
                            }
                            else
                            {
                                player.Char.myChar().bagItems[bagIndex] = null;
                            }
                            // The soft keys are refreshed only while the character panel is open.
                            if (screen.GameScr.IsCharPanelOpen)
                            {
                                screen.GameScr.gI().UpdateSoftKeys();
                            }
                            break;
                        }
                    // Commands 19 and 20 go to the static overload of `itemBagToBox`. The boolean
                    // passed differs between them (true for 19, false for 20). The `myChar()` call
                    // before it discards its result.
                    case 0x13:
                        player.Char.myChar();
                        player.Char.itemBagToBox(mss, true);
                        break;

                    case 20:
                        player.Char.myChar();
                        player.Char.itemBagToBox(mss, false);
                        break;

                    // The result of an upgrade attempt. The result byte comes first, followed by
                    // absolute `luong`, `xu` and `yen`.
                    case 21:
                        {
                            sbyte result = mss.reader().readByte();
                            player.Char.myChar().luong = mss.reader().readInt();
                            player.Char.myChar().xu = mss.reader().readInt();
                            player.Char.myChar().yen = mss.reader().readInt();
                            // The new level byte is read only while an upgrade item is selected.
                            // After the level is stored, the item is marked as preview and its
                            // expiry is checked through `ClearExpiryIfInvalid`.
                            if (screen.GameScr.UpgradeItem != null)
                            {
                                screen.GameScr.UpgradeItem.level = mss.reader().readByte();
                                screen.GameScr.UpgradeItem.IsPreview = true;
                                screen.GameScr.UpgradeItem.ClearExpiryIfInvalid();
                                // A result of 1 also starts the animation at item image 53 (0x35)
                                // from frame 0.
                                if (result == 1)
                                {
                                    screen.GameScr.Animation = screen.GameScr.ItemImages[0x35];
                                    screen.GameScr.AnimationFrame = 0;
                                }
                            }
                            // All material slots are emptied whatever the result.
                            if (screen.GameScr.UpgradeMaterials != null)
                            {
                                for (int index = 0; index < screen.GameScr.UpgradeMaterials.Length; index++)
                                {
                                    screen.GameScr.UpgradeMaterials[index] = null;
                                }
                            }
                            screen.GameScr.gI().center = null;
                            screen.GameScr.gI().left = null;
                            screen.GameScr.gI().HandleInput();
                            Game3.CCanvas.ResetDialogInput();
                            // The banner shows `eO[0]` plus the new level in white when the result
                            // is 1, and `eO[1]` plus the level in red otherwise.
                            if (result == 1)
                            {
                                screen.ScrollBanner.ShowWithFont(model.CString.eO[0] + screen.GameScr.UpgradeItem.level, 20, Library.mFont.Tahoma7White);
                            }
                            else
                            {
                                screen.ScrollBanner.ShowWithFont(model.CString.eO[1] + screen.GameScr.UpgradeItem.level, 20, Library.mFont.Tahoma7Red);
                            }
                            break;
                        }
                    // Several items come back into the bag at once. The `aA_Renamed_Field` slots
                    // are cleared first, then each returned item is placed at the bag index the
                    // server gives.
                    case 0x16:
                        {
                            sbyte count = mss.reader().readByte();
                            string str = model.CString.ad;
                            for (int index = 0; index < screen.GameScr.aA_Renamed_Field.Length; index++)
                            {
                                screen.GameScr.aA_Renamed_Field[index] = null;
                            }
                            for (int index = 0; index < count; index++)
                            {
                                // Each returned item has KindCode 3, count 1 and an expiry of -1,
                                // and takes its preview flag from `aI_Renamed_Field`.
                                model.Item item = new model.Item();
                                item.KindCode = 3;
                                item.index = mss.reader().readByte();
                                item.info = model.ItemManager.Find(mss.reader().readShort());
                                item.ExpireMillis = -1L;
                                item.numb = 1;
                                item.IsPreview = screen.GameScr.aI_Renamed_Field.IsPreview;
                                player.Char.myChar().bagItems[item.index] = item;
                                // The banner text starts from `CString.ad` and lists the names
                                // with ", " between them. Two items A and B give `ad` + "A, B",
                                // with no separator after the last.
                                str = str + item.info.name;
                                if (index < (count - 1))
                                {
                                    str = str + ", ";
                                }
                            }
                            // `aI_Renamed_Field` has its level reset to 0 and its expiry checked,
                            // and then the panels, soft keys and input are reset before the banner
                            // and animation 66 (0x42) start.
                            screen.GameScr.aI_Renamed_Field.level = 0;
                            screen.GameScr.aI_Renamed_Field.ClearExpiryIfInvalid();
                            screen.GameScr.gI().center = null;
                            screen.GameScr.gI().left = null;
                            screen.GameScr.gI().BuildSoftKeys();
                            Game3.CCanvas.ResetDialogInput();
                            screen.ScrollBanner.Show(str);
                            screen.GameScr.Animation = screen.GameScr.ItemImages[0x42];
                            screen.GameScr.AnimationFrame = 0;
                            break;
                        }
                    // A request from a named player opens an accept dialog with action codes 8889
                    // and 8882 (0x22b2). The name is passed as the accept argument.
                    case 0x17:
                        {
                            string name = mss.reader().readUTF();
                            Game3.CCanvas.ShowAcceptDialog(name + " " + model.CString.fu, 8889, name, 0x22b2, null);
                            break;
                        }
                    // A batch of position and hp updates. All four fields of an entry are read
                    // before the lookup, so an unknown id is skipped without misaligning the
                    // entries after it.
                    case 0x19:
                        {
                            sbyte count = mss.reader().readByte();
                            for (int index = 0; index < count; index++)
                            {
                                int charId = mss.reader().readInt();
                                short x = mss.reader().readShort();
                                short y = mss.reader().readShort();
                                int hp = mss.reader().readInt();
                                player.Char other = screen.GameScr.GetCharById(charId);
                                if (other != null)
                                {
                                    other.x = x;
                                    other.y = y;
                                    other.hp = hp;
                                    // Updated characters get the same epoch-millisecond stamp in
                                    // `f` as characters that are moved.
                                    other.f = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                                }
                            }
                            break;
                        }
                    // Sets `bl2` and `bm2` on the local character from two unsigned shorts.
                    case 0x1a:
                        player.Char.myChar().bl2 = mss.reader().readUnsignedShort();
                        player.Char.myChar().bm2 = mss.reader().readUnsignedShort();
                        break;

                    // A boss pulls a character toward itself. `pullTo` holds 0 followed by the
                    // boss's x and y cast to short. Both the boss and the character have to exist,
                    // or the outer catch ends the case.
                    case 0x1b:
                        {
                            Maps.Boss boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            int charId = mss.reader().readInt();
                            player.Char other;
                            if (charId == player.Char.myChar().playerId)
                            {
                                other = player.Char.myChar();
                            }
                            else
                            {
                                other = screen.GameScr.GetCharById(charId);
                            }
                            other.pullTo = new short[3];
                            other.pullTo[0] = 0;
                            other.pullTo[1] = (short)boss.x;
                            other.pullTo[2] = (short)boss.y;
                            // `bF2` is cleared whenever a pull is set up. The point-pull case does
                            // the same.
                            other.bF2 = false;
                            break;
                        }
                    // The byte is handed to `PerformCommand`, which decides what it does.
                    case 30:
                        screen.GameScr.gI().PerformCommand(mss.reader().readByte());
                        break;

                    // Loads the storage box. `xuGui` comes first, then the slot count, which sets
                    // the array size and so the number of slot records that follow.
                    case 0x1f:
                        player.Char.myChar().xuGui = mss.reader().readInt();
                        player.Char.myChar().boxItems = new model.Item[mss.reader().readUnsignedByte()];
                        for (int slot = 0; slot < player.Char.myChar().boxItems.Length; slot++)
                        {
                            short defId = mss.reader().readShort();
                            // An item id of -1 marks an empty slot, and no further fields follow
                            // it. Other slots carry preview, optional level, locked and count
                            // fields, in the same layout as the bag item message.
                            if (defId != -1)
                            {
                                player.Char.myChar().boxItems[slot] = new model.Item();
                                player.Char.myChar().boxItems[slot].KindCode = 4;
                                player.Char.myChar().boxItems[slot].index = slot;
                                player.Char.myChar().boxItems[slot].info = model.ItemManager.Find(defId);
                                player.Char.myChar().boxItems[slot].IsPreview = mss.reader().readBoolean();
                                if (player.Char.myChar().boxItems[slot].Eqiup)
                                {
                                    player.Char.myChar().boxItems[slot].level = mss.reader().readByte();
                                }
                                player.Char.myChar().boxItems[slot].IsLocked = mss.reader().readBoolean();
                                player.Char.myChar().boxItems[slot].numb = mss.reader().readShort();
                            }
                        }
                        break;

                    // A shop or list refill chosen by a type byte. Every type has the same layout:
                    // a count byte, then an unsigned-byte index and a short item id per entry.
                    // Each branch replaces one array on `GameScr` entirely.
                    case 0x21:
                        {
                            sbyte type = mss.reader().readByte();
                            // In every branch the item's KindCode equals the type byte, so later
                            // code can tell which list an item came from. An unrecognised type
                            // reads nothing more and changes nothing.
                            if (type == 14)
                            {
                                screen.GameScr.BagTabOneItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.BagTabOneItems.Length; num++)
                                {
                                    screen.GameScr.BagTabOneItems[num] = new model.Item();
                                    screen.GameScr.BagTabOneItems[num].KindCode = 14;
                                    screen.GameScr.BagTabOneItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.BagTabOneItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 15)
                            {
                                screen.GameScr.EquipmentShopItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.EquipmentShopItems.Length; num++)
                                {
                                    screen.GameScr.EquipmentShopItems[num] = new model.Item();
                                    screen.GameScr.EquipmentShopItems[num].KindCode = 15;
                                    screen.GameScr.EquipmentShopItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.EquipmentShopItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x20)
                            {
                                screen.GameScr.JewelShopItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.JewelShopItems.Length; num++)
                                {
                                    screen.GameScr.JewelShopItems[num] = new model.Item();
                                    screen.GameScr.JewelShopItems[num].KindCode = 0x20;
                                    screen.GameScr.JewelShopItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.JewelShopItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x22)
                            {
                                screen.GameScr.TradeItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.TradeItems.Length; num++)
                                {
                                    screen.GameScr.TradeItems[num] = new model.Item();
                                    screen.GameScr.TradeItems[num].KindCode = 0x22;
                                    screen.GameScr.TradeItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.TradeItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x23)
                            {
                                screen.GameScr.BagTabTwoItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.BagTabTwoItems.Length; num++)
                                {
                                    screen.GameScr.BagTabTwoItems[num] = new model.Item();
                                    screen.GameScr.BagTabTwoItems[num].KindCode = 0x23;
                                    screen.GameScr.BagTabTwoItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.BagTabTwoItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 20)
                            {
                                screen.GameScr.ArmorItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.ArmorItems.Length; num++)
                                {
                                    screen.GameScr.ArmorItems[num] = new model.Item();
                                    screen.GameScr.ArmorItems[num].KindCode = type;
                                    screen.GameScr.ArmorItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.ArmorItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x15)
                            {
                                screen.GameScr.Inventory = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.Inventory.Length; num++)
                                {
                                    screen.GameScr.Inventory[num] = new model.Item();
                                    screen.GameScr.Inventory[num].KindCode = type;
                                    screen.GameScr.Inventory[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.Inventory[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x16)
                            {
                                screen.GameScr.x2_Renamed_Field = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.x2_Renamed_Field.Length; num++)
                                {
                                    screen.GameScr.x2_Renamed_Field[num] = new model.Item();
                                    screen.GameScr.x2_Renamed_Field[num].KindCode = type;
                                    screen.GameScr.x2_Renamed_Field[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.x2_Renamed_Field[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x17)
                            {
                                screen.GameScr.ArmorItems2 = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.ArmorItems2.Length; num++)
                                {
                                    screen.GameScr.ArmorItems2[num] = new model.Item();
                                    screen.GameScr.ArmorItems2[num].KindCode = type;
                                    screen.GameScr.ArmorItems2[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.ArmorItems2[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x18)
                            {
                                screen.GameScr.BootItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.BootItems.Length; num++)
                                {
                                    screen.GameScr.BootItems[num] = new model.Item();
                                    screen.GameScr.BootItems[num].KindCode = type;
                                    screen.GameScr.BootItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.BootItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x19)
                            {
                                screen.GameScr.A2_Renamed_Field = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.A2_Renamed_Field.Length; num++)
                                {
                                    screen.GameScr.A2_Renamed_Field[num] = new model.Item();
                                    screen.GameScr.A2_Renamed_Field[num].KindCode = type;
                                    screen.GameScr.A2_Renamed_Field[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.A2_Renamed_Field[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x1a)
                            {
                                screen.GameScr.MaterialItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.MaterialItems.Length; num++)
                                {
                                    screen.GameScr.MaterialItems[num] = new model.Item();
                                    screen.GameScr.MaterialItems[num].KindCode = type;
                                    screen.GameScr.MaterialItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.MaterialItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x1b)
                            {
                                screen.GameScr.BeltItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.BeltItems.Length; num++)
                                {
                                    screen.GameScr.BeltItems[num] = new model.Item();
                                    screen.GameScr.BeltItems[num].KindCode = type;
                                    screen.GameScr.BeltItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.BeltItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x1c)
                            {
                                screen.GameScr.CapeItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.CapeItems.Length; num++)
                                {
                                    screen.GameScr.CapeItems[num] = new model.Item();
                                    screen.GameScr.CapeItems[num].KindCode = type;
                                    screen.GameScr.CapeItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.CapeItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x1d)
                            {
                                screen.GameScr.PetItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.PetItems.Length; num++)
                                {
                                    screen.GameScr.PetItems[num] = new model.Item();
                                    screen.GameScr.PetItems[num].KindCode = type;
                                    screen.GameScr.PetItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.PetItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x10)
                            {
                                screen.GameScr.MountItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.MountItems.Length; num++)
                                {
                                    screen.GameScr.MountItems[num] = new model.Item();
                                    screen.GameScr.MountItems[num].KindCode = type;
                                    screen.GameScr.MountItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.MountItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x11)
                            {
                                screen.GameScr.TitleItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.TitleItems.Length; num++)
                                {
                                    screen.GameScr.TitleItems[num] = new model.Item();
                                    screen.GameScr.TitleItems[num].KindCode = type;
                                    screen.GameScr.TitleItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.TitleItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x12)
                            {
                                screen.GameScr.FashionItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.FashionItems.Length; num++)
                                {
                                    screen.GameScr.FashionItems[num] = new model.Item();
                                    screen.GameScr.FashionItems[num].KindCode = type;
                                    screen.GameScr.FashionItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.FashionItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 0x13)
                            {
                                screen.GameScr.EffectItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.EffectItems.Length; num++)
                                {
                                    screen.GameScr.EffectItems[num] = new model.Item();
                                    screen.GameScr.EffectItems[num].KindCode = type;
                                    screen.GameScr.EffectItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.EffectItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 2)
                            {
                                screen.GameScr.PetItems2 = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.PetItems2.Length; num++)
                                {
                                    screen.GameScr.PetItems2[num] = new model.Item();
                                    screen.GameScr.PetItems2[num].KindCode = type;
                                    screen.GameScr.PetItems2[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.PetItems2[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 6)
                            {
                                screen.GameScr.MountItems2 = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.MountItems2.Length; num++)
                                {
                                    screen.GameScr.MountItems2[num] = new model.Item();
                                    screen.GameScr.MountItems2[num].KindCode = type;
                                    screen.GameScr.MountItems2[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.MountItems2[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 7)
                            {
                                screen.GameScr.EventItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.EventItems.Length; num++)
                                {
                                    screen.GameScr.EventItems[num] = new model.Item();
                                    screen.GameScr.EventItems[num].KindCode = type;
                                    // Type 7 entries are also marked as preview items. Type 9 does
                                    // the same, and the other types leave the flag at its default.
                                    screen.GameScr.EventItems[num].IsPreview = true;
                                    screen.GameScr.EventItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.EventItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 8)
                            {
                                screen.GameScr.M2_Renamed_Field = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.M2_Renamed_Field.Length; num++)
                                {
                                    screen.GameScr.M2_Renamed_Field[num] = new model.Item();
                                    screen.GameScr.M2_Renamed_Field[num].KindCode = type;
                                    screen.GameScr.M2_Renamed_Field[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.M2_Renamed_Field[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            else if (type == 9)
                            {
                                screen.GameScr.CraftItems = new model.Item[mss.reader().readByte()];
                                for (int num = 0; num < screen.GameScr.CraftItems.Length; num++)
                                {
                                    screen.GameScr.CraftItems[num] = new model.Item();
                                    screen.GameScr.CraftItems[num].KindCode = type;
                                    screen.GameScr.CraftItems[num].IsPreview = true;
                                    screen.GameScr.CraftItems[num].index = mss.reader().readUnsignedByte();
                                    screen.GameScr.CraftItems[num].info = model.ItemManager.Find(mss.reader().readShort());
                                }
                            }
                            break;
                        }
                    // Builds a menu from captions, each paired with a short action value. A
                    // non-empty title is shown as a message dialog first. Every command uses
                    // action code 88819 and carries its short as the command's data.
                    case 0x22:
                        {
                            Library.ElementVector<model.Command> ms = new Library.ElementVector<model.Command>();
                            string title = mss.reader().readUTF();
                            if (!title.Equals(""))
                            {
                                screen.GameScr.gI().ShowMessageDialog(null, title, true);
                            }
                            sbyte count = mss.reader().readByte();
                            for (int index = 0; index < count; index++)
                            {
                                string caption = mss.reader().readUTF();
                                short actionData = mss.reader().readShort();
                                model.Command value = new model.Command(caption, (model.IActionListener)Game3.CCanvas.instance, 88819, actionData);
                                ms.addElement(value);
                            }
                            Game3.CCanvas.MenuScreen.Open(ms);
                            break;
                        }
                    // `a(mss)` on the screen instance reads the rest of this message itself.
                    case 0x24:
                        screen.GameScr.gI().a(mss);
                        break;

                    // Stores the trade partner's name, then resets the screen.
                    case 0x25:
                        screen.GameScr.gI().TradePartnerName = mss.reader().readUTF();
                        screen.GameScr.gI().ResetScreen();
                        break;

                    // An NPC speaks. The text is read and shown only when the NPC with that id is
                    // also the local character's current `actNPC`. Otherwise the text stays
                    // unread.
                    case 0x26:
                        {
                            short npcId = mss.reader().readShort();
                            for (int index = 0; index < screen.GameScr.npcVector.size(); index++)
                            {
                                player.NonPlayerCharacter npc = screen.GameScr.npcVector.elementAt(index);
                                if ((npc.myInfo.id == npcId) && npc.Equals(player.Char.myChar().actNPC))
                                {
                                    string text = mss.reader().readUTF();
                                    // The chat is added through `ChatEff.Add` with duration 1000
                                    // (0x3e8). The next case uses `ChatEff.Create` with the same
                                    // duration.
                                    effect.ChatEff.Add(text, 0x3e8, npc);
                                    break;
                                }
                            }
                            break;
                        }
                    // An NPC speaks and offers options. The text, the option count and each option
                    // string are read only for the active NPC and are passed to `screen.GameScr.a`
                    // along with the NPC.
                    case 0x27:
                        {
                            short npcId = mss.reader().readShort();
                            for (int index = 0; index < screen.GameScr.npcVector.size(); index++)
                            {
                                player.NonPlayerCharacter npc = screen.GameScr.npcVector.elementAt(index);
                                if ((npc.myInfo.id == npcId) && npc.Equals(player.Char.myChar().actNPC))
                                {
                                    effect.ChatEff.Create(mss.reader().readUTF(), 0x3e8, npc);
                                    string[] options = new string[mss.reader().readByte()];
                                    for (int option = 0; option < options.Length; option++)
                                    {
                                        options[option] = mss.reader().readUTF();
                                    }
                                    screen.GameScr.gI();
                                    screen.GameScr.a(options, npc);
                                    break;
                                }
                            }
                            break;
                        }
                    // Builds an NPC menu from a list of strings that has no count. Key state is
                    // cleared so a held key cannot select an entry at once.
                    case 40:
                        {
                            screen.Notice.Reset();
                            Game3.CCanvas.ClearKeyPressed();
                            Game3.CCanvas.ClearKeyHold();
                            Library.ElementVector<model.Command> commands = new Library.ElementVector<model.Command>();
                            try
                            {
                                // The loop ends only when a read throws at the end of the strings.
                                // All the remaining work is done in the catch block, so this case
                                // depends on that exception.
                                while (true)
                                {
                                    commands.addElement(new model.Command(mss.reader().readUTF(), (model.IActionListener)Game3.CCanvas.instance, 88822, null));
                                }
                            }
                            catch (Exception)
                            {
                                // With no active NPC the method returns without opening a menu.
                                // The finally block still runs.
                                if (player.Char.myChar().actNPC == null)
                                {
                                    return;
                                }
                                // After the server's entries (action 88822, no data), each entry
                                // of the NPC's `controlString` is added with action 88820, using
                                // its first string as the caption and the whole array as data.
                                for (int index = 0; index < player.Char.myChar().actNPC.myInfo.controlString.Length; index++)
                                {
                                    string[] control = player.Char.myChar().actNPC.myInfo.controlString[index];
                                    commands.addElement(new model.Command(control[0], (model.IActionListener)Game3.CCanvas.instance, 88820, control));
                                }
                                Game3.CCanvas.MenuScreen.Open(commands);
                            }
                            break;
                        }
                    // `requestItemInfo` reads the item details from this message.
                    case 0x2a:
                        requestItemInfo(mss);
                        break;

                    // A request from a character on the map opens an accept dialog with actions
                    // 88810 and 88811, passing the character id. A request from an unknown id is
                    // ignored.
                    case 0x2b:
                        {
                            int charId = mss.reader().readInt();
                            player.Char other = screen.GameScr.GetCharById(charId);
                            if (other != null)
                            {
                                Game3.CCanvas.ShowAcceptDialog(other.name + " " + model.CString.fo, 88810, charId, 88811, null);
                            }
                            break;
                        }
                    // The partner's trade offer arrives. The partner's stage becomes 1, their `xu`
                    // is stored, and up to 12 items are read into a fresh array.
                    case 0x2d:
                        {
                            screen.GameScr.gI().PartnerTradeStage = 1;
                            screen.GameScr.gI().PartnerTradeXu = mss.reader().readInt();
                            screen.GameScr.PartnerTradeItems = new model.Item[12];
                            sbyte count = mss.reader().readByte();
                            // The item count has to be at most 12. A larger count throws on the
                            // thirteenth slot and the outer catch ends the case.
                            for (int index = 0; index < count; index++)
                            {
                                screen.GameScr.PartnerTradeItems[index] = new model.Item();
                                screen.GameScr.PartnerTradeItems[index].KindCode = 3;
                                screen.GameScr.PartnerTradeItems[index].index = index;
                                screen.GameScr.PartnerTradeItems[index].info = model.ItemManager.Find(mss.reader().readShort());
                                screen.GameScr.PartnerTradeItems[index].IsPreview = false;
                                if (screen.GameScr.PartnerTradeItems[index].Eqiup)
                                {
                                    screen.GameScr.PartnerTradeItems[index].level = mss.reader().readByte();
                                }
                                screen.GameScr.PartnerTradeItems[index].IsLocked = mss.reader().readBoolean();
                                screen.GameScr.PartnerTradeItems[index].numb = mss.reader().readShort();
                            }
                            // When both sides have reached stage 1, `TradeConfirmTime` is set to
                            // the current Unix time in whole seconds plus 5, from the epoch
                            // milliseconds divided by 1000.
                            if ((screen.GameScr.gI().OwnTradeStage == 1) && (screen.GameScr.gI().PartnerTradeStage == 1))
                            {
                                screen.GameScr gameScr = screen.GameScr.gI();
                                long ticks = DateTime.Now.Ticks;
                                gameScr.TradeConfirmTime = (int)((((ticks - 621355968000000000L) / 10000L) / 1000L) + 5L);
                            }
                            break;
                        }
                    // The partner confirms with stage 2. The default notice is shown only when the
                    // local side is already at stage 2 or higher as well.
                    case 0x2e:
                        screen.GameScr.gI().PartnerTradeStage = 2;
                        if ((screen.GameScr.gI().OwnTradeStage >= 2) && (screen.GameScr.gI().PartnerTradeStage >= 2))
                        {
                            screen.Notice.ShowDefault();
                        }
                        break;

                    // Replaces the main quest. The screen shakes for 150 frames, and the quest id,
                    // step, name and detail are followed by a list of step names.
                    case 0x2f:
                        {
                            Game3.CCanvas.ShakeFrames = 150;
                            short questId = mss.reader().readShort();
                            sbyte step = mss.reader().readByte();
                            string questName = mss.reader().readUTF();
                            string questDetail = mss.reader().readUTF();
                            string[] stepNames = new string[mss.reader().readByte()];
                            short[] stepCounts = new short[stepNames.Length];
                            short requirement = -1;
                            // An empty step name leaves its slot null rather than holding "". Each
                            // step count starts at -1.
                            for (int index = 0; index < stepNames.Length; index++)
                            {
                                string stepName = mss.reader().readUTF();
                                stepCounts[index] = -1;
                                if (!stepName.Equals(""))
                                {
                                    stepNames[index] = stepName;
                                }
                            }
                            // The requirement and the per-step counts are optional. If a read
                            // throws partway through, the counts read so far are kept and the rest
                            // stay -1.
                            try
                            {
                                requirement = mss.reader().readShort();
                                for (int index = 0; index < stepNames.Length; index++)
                                {
                                    stepCounts[index] = mss.reader().readShort();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            player.Char.myChar().mainNV = new model.MainQuest(questId, step, questName, questDetail, stepNames, stepCounts, requirement);
                            // `c(0x15)` runs after the new quest is stored. The NPC targets are
                            // reset only when an NPC is active.
                            player.Char.myChar().c(0x15);
                            if (player.Char.myChar().actNPC != null)
                            {
                                player.NonPlayerCharacter.ResetNpcTargets();
                            }
                            break;
                        }
                    // Advances the main quest by one step, with `numHas` starting again at 0. This
                    // does nothing when there is no main quest.
                    case 0x30:
                        if (player.Char.myChar().mainNV != null)
                        {
                            Game3.CCanvas.ShakeFrames = 100;
                            player.Char.myChar().mainNV.nvStep++;
                            player.Char.myChar().mainNV.numHas = 0;
                            // An active NPC's chat bubble is removed once the step reaches 2 or
                            // more.
                            if (((player.Char.myChar().actNPC != null) && (player.Char.myChar().actNPC.chatBubble != null)) && (player.Char.myChar().mainNV.nvStep >= 2))
                            {
                                player.Char.myChar().actNPC.chatBubble = null;
                            }
                            // Reaching the last step calls `c(61)` (0x3d), and any earlier step
                            // calls `c(21)` (0x15). For example, with 4 step names, moving from
                            // step 2 to 3 gives 3 >= 4 - 1, so `c(61)` runs.
                            if (player.Char.myChar().mainNV.nvStep >= (player.Char.myChar().mainNV.nvSteps.Length - 1))
                            {
                                player.Char.myChar().c(0x3d);
                            }
                            else
                            {
                                player.Char.myChar().c(0x15);
                            }
                            // NPC targets are reset here whether or not an NPC is active.
                            player.NonPlayerCharacter.ResetNpcTargets();
                        }
                        break;

                    // Finishes the main quest: `s` is incremented, the quest is dropped and `my()`
                    // is called.
                    case 0x31:
                        player.Char.myChar().s++;
                        player.Char.myChar().mainNV = null;
                        player.Char.my();
                        break;

                    // Updates the quest progress count. A main quest has to be present, or the
                    // assignment throws and the outer catch ends the case.
                    case 50:
                        Game3.CCanvas.ShakeFrames = 50;
                        player.Char.myChar().mainNV.numHas = mss.reader().readShort();
                        if (player.Char.myChar().actNPC != null)
                        {
                            player.NonPlayerCharacter.ResetNpcTargets();
                        }
                        break;

                    // Sets a boss's hp and shows an empty label in style 4 above it. An unknown
                    // boss leaves the hp field unread.
                    case 0x33:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                            }
                            if (boss != null)
                            {
                                boss.hp = mss.reader().readInt();
                                screen.GameScr.AddLabel("", boss.x, boss.y - boss.spriteHeight, 0, -2, 4);
                            }
                            break;
                        }
                    // Ends the map loading that the map-change reset started. Both static flags
                    // are lowered and the spawn position is stored as both the current and the
                    // previous position.
                    case 0x34:
                        player.Char.isLoadingMap = false;
                        player.Char.w2 = false;
                        player.Char.myChar().x = mss.reader().readShort();
                        player.Char.myChar().y = mss.reader().readShort();
                        player.Char.myChar().preX = player.Char.myChar().x;
                        player.Char.myChar().preY = player.Char.myChar().y;
                        break;

                    // Shows a server dialog after clearing the screen state. The title "typemoi"
                    // selects the longer countdown layout; any other title is followed only by an
                    // icon string.
                    case 0x35:
                        {
                            screen.GameScr.gI().ClearState();
                            string title = mss.reader().readUTF();
                            if (!title.Equals("typemoi"))
                            {
                                string icon = mss.reader().readUTF();
                                screen.GameScr.gI().ShowMessageDialog(title, icon, false);
                                break;
                            }
                            // The countdown layout is read in this order: three text/short pairs,
                            // a content string, a flag byte and a final string. The call passes
                            // them in a different order, with the last text before the flag.
                            string firstText = mss.reader().readUTF();
                            short firstValue = mss.reader().readShort();
                            string secondText = mss.reader().readUTF();
                            short secondValue = mss.reader().readShort();
                            string thirdText = mss.reader().readUTF();
                            short thirdValue = mss.reader().readShort();
                            string content = mss.reader().readUTF();
                            sbyte flag = mss.reader().readByte();
                            string lastText = mss.reader().readUTF();
                            screen.GameScr.gI().ShowCountdownDialog(firstText, firstValue, secondText, secondValue, thirdText, thirdValue, content, lastText, flag);
                            break;
                        }
                    // The four strings are read in the order of the parameters, because C#
                    // evaluates arguments left to right.
                    case 0x36:
                        Game3.CCanvas.GetInstance().ShowConfirmDialog(mss.reader().readUTF(), mss.reader().readUTF(), mss.reader().readUTF(), mss.reader().readUTF());
                        break;

                    // The SMS dialog reads two strings, a short and two more strings, in parameter
                    // order.
                    case 0x37:
                        Game3.CCanvas.GetInstance().ShowSmsDialog(mss.reader().readUTF(), mss.reader().readUTF(), mss.reader().readShort(), mss.reader().readUTF(), mss.reader().readUTF());
                        break;

                    // Resets dialog input and clears the screen state. This message carries no
                    // fields.
                    case 0x39:
                        Game3.CCanvas.ResetDialogInput();
                        screen.GameScr.gI().ClearState();
                        break;

                    // Completes a trade. Both item lists are dropped, and any `xu` received from
                    // the partner is added to the trade text and shown as a floating label in
                    // style 6.
                    case 0x3a:
                        {
                            screen.GameScr.OwnTradeItems = null;
                            screen.GameScr.PartnerTradeItems = null;
                            if (screen.GameScr.gI().PartnerTradeXu > 0)
                            {
                                screen.GameScr gameScr = screen.GameScr.gI();
                                // With `PartnerTradeXu` 500, ", 500 " and `CString.ev` are
                                // appended to `TradeReceivedText`. The separator is added even
                                // when nothing was appended before.
                                gameScr.TradeReceivedText = gameScr.TradeReceivedText + ", " + screen.GameScr.gI().PartnerTradeXu + " " + model.CString.ev;
                                screen.GameScr.AddLabel("+" + screen.GameScr.gI().PartnerTradeXu, player.Char.myChar().x, player.Char.myChar().y - player.Char.myChar().bodyHeight - 10, 0, -2, 6);
                            }
                            // Both `xu` offers are zeroed in a single chained assignment, and the
                            // new `xu` total is then read as an absolute value.
                            screen.GameScr.gI().OwnTradeXu = screen.GameScr.gI().PartnerTradeXu = 0;
                            screen.GameScr.gI().ClearState();
                            player.Char.myChar().xu = mss.reader().readInt();
                            screen.Notice.Reset();
                            // The combined text is announced only when something was received.
                            if (!screen.GameScr.gI().TradeReceivedText.Equals(""))
                            {
                                screen.ScrollBanner.Show(model.CString.eH + " " + screen.GameScr.gI().TradeReceivedText);
                            }
                            break;
                        }
                    // A friend request. It is always queued in `PendingRequests` and announced in
                    // white.
                    case 0x3b:
                        {
                            string name = mss.reader().readUTF();
                            model.NamedCode request = new model.NamedCode(name, 4);
                            screen.GameScr.PendingRequests.addElement(request);
                            screen.ScrollBanner.ShowWithFont(name + " " + model.CString.dE, 20, Library.mFont.Tahoma7White);
                            // While the friend list is open, the request is also added to
                            // `PendingInvites` unless an invite with the same name is already
                            // there. The list is then sorted with `SortCandidates(0)` and the
                            // cursor and scroller go back to the top.
                            if (screen.GameScr.IsFriendListOpen)
                            {
                                bool found = false;
                                for (int index = 0; index < screen.GameScr.PendingInvites.size(); index++)
                                {
                                    if (screen.GameScr.PendingInvites.elementAt(index).Name.Equals(name))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    screen.GameScr.PendingInvites.addElement(request);
                                    screen.GameScr.gI();
                                    screen.GameScr.SortCandidates(0);
                                    screen.GameScr.CursorRow = 0;
                                    screen.GameScr.Scroller.Reset();
                                }
                            }
                            break;
                        }
                    // Another character casts a skill on bosses only, and becomes
                    // `Maps.Boss.focusChar`. A missing caster ends the case before any skill data
                    // is read.
                    case 60:
                        {
                            player.Char caster = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (caster != null)
                            {
                                Maps.Boss.focusChar = caster;
                            }
                            if (caster == null)
                            {
                                break;
                            }
                            if ((Maps.TileMap.GetFlagsAtPixel((int)caster.x, (int)caster.y) & 2) == 2)
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 0);
                            }
                            else
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 1);
                            }
                            // Unlike the mixed-target case, the `X2_Renamed_Field` flag is
                            // consumed only when `bH2` is at least 500. For the `W2` flag the
                            // effect is added only when `bH2` is above 500, so exactly 500 passes
                            // the first check but not the second.
                            if (caster.X2_Renamed_Field && (caster.bH2 >= 500))
                            {
                                caster.X2_Renamed_Field = false;
                                caster.aP2 = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                                effect.MoveEffect.SpawnFollowing(60, caster, 1);
                            }
                            if (caster.W2)
                            {
                                caster.W2 = false;
                                caster.Y2 = true;
                                if (caster.bH2 > 500)
                                {
                                    effect.MoveEffect.SpawnFollowing(60, caster, 1);
                                }
                            }
                            // Up to 10 boss ids are read until a read throws. A null boss at the
                            // first position throws when its x is read, and that leaves the count
                            // at 0.
                            Maps.Boss[] targets = new Maps.Boss[10];
                            int count = 0;
                            try
                            {
                                for (count = 0; count < targets.Length; count++)
                                {
                                    Maps.Boss targetBoss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                                    targets[count] = targetBoss;
                                    if (count == 0)
                                    {
                                        if (caster.x <= targetBoss.x)
                                        {
                                            caster.moveLR = 1;
                                        }
                                        else
                                        {
                                            caster.moveLR = -1;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // With three bosses read, `targetBosses` holds exactly those three and
                            // the first becomes `actBossTD`. With none, the caster's boss targets
                            // are left as they were.
                            if (count > 0)
                            {
                                caster.targetBosses = new Maps.Boss[count];
                                for (int index = 0; index < caster.targetBosses.Length; index++)
                                {
                                    caster.targetBosses[index] = targets[index];
                                }
                                caster.actBossTD = caster.targetBosses[0];
                            }
                            break;
                        }
                    // Another character casts a skill on characters only. The flag handling
                    // matches the boss-only case, except that the `W2` effect is always spawned.
                    case 0x3d:
                        {
                            player.Char caster = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (caster == null)
                            {
                                break;
                            }
                            if ((Maps.TileMap.GetFlagsAtPixel((int)caster.x, (int)caster.y) & 2) == 2)
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 0);
                            }
                            else
                            {
                                caster.useSkill(screen.GameScr.ChatBoxes[mss.reader().readByte()], 1);
                            }
                            if (caster.X2_Renamed_Field)
                            {
                                caster.X2_Renamed_Field = false;
                                caster.aP2 = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
                                if (caster.bH2 >= 500)
                                {
                                    effect.MoveEffect.SpawnFollowing(60, caster, 1);
                                }
                            }
                            if (caster.W2)
                            {
                                caster.W2 = false;
                                caster.Y2 = true;
                                effect.MoveEffect.SpawnFollowing(60, caster, 1);
                            }
                            // As in the mixed case, up to 10 character ids are read until a read
                            // throws, the local character is resolved by id, and the first target
                            // sets the facing.
                            player.Char[] targets = new player.Char[10];
                            int count = 0;
                            try
                            {
                                for (count = 0; count < targets.Length; count++)
                                {
                                    player.Char targetChar;
                                    int targetId = mss.reader().readInt();
                                    if (targetId == player.Char.myChar().playerId)
                                    {
                                        targetChar = player.Char.myChar();
                                    }
                                    else
                                    {
                                        targetChar = screen.GameScr.GetCharById(targetId);
                                    }
                                    targets[count] = targetChar;
                                    if (count == 0)
                                    {
                                        if (caster.x <= targetChar.x)
                                        {
                                            caster.moveLR = 1;
                                        }
                                        else
                                        {
                                            caster.moveLR = -1;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            if (count > 0)
                            {
                                caster.targetChars = new player.Char[count];
                                for (int index = 0; index < caster.targetChars.Length; index++)
                                {
                                    caster.targetChars[index] = targets[index];
                                }
                                caster.actChar = caster.targetChars[0];
                            }
                            break;
                        }
                    // Updates a character's hp and shows the damage. For the local character the
                    // label styles are 7, 8 and 0; for any other character they are 4, 3 and 5.
                    case 0x3e:
                        {
                            int charId = mss.reader().readInt();
                            if (charId == player.Char.myChar().playerId)
                            {
                                player.Char target = player.Char.myChar();
                                target.hp = mss.reader().readInt();
                                int damage = mss.reader().readInt();
                                int extra = 0;
                                // mp and an extra damage value are optional and are read together.
                                // If mp is read but the extra value is not, the extra stays 0.
                                try
                                {
                                    target.mp = mss.reader().readInt();
                                    extra = mss.reader().readInt();
                                }
                                catch (Exception)
                                {
                                }
                                // The two damages are added before the label is chosen. For
                                // example, 40 plus 10 shows "-50" in the positive style, while -30
                                // plus 0 is negated to 30 and shows "-30" in the negative style. A
                                // total of 0 shows an empty label.
                                damage += extra;
                                if (damage == 0)
                                {
                                    screen.GameScr.AddLabel("", target.x, target.y - target.bodyHeight, 0, -2, 7);
                                }
                                else if (damage < 0)
                                {
                                    damage = -damage;
                                    screen.GameScr.AddLabel("-" + damage, target.x, target.y - target.bodyHeight, 0, -2, 8);
                                }
                                else
                                {
                                    screen.GameScr.AddLabel("-" + damage, target.x, target.y - target.bodyHeight, 0, -2, 0);
                                }
                            }
                            else
                            {
                                // An unknown character stops the case before its fields are read.
                                // The local character is never looked up through `GetCharById`.
                                player.Char target = screen.GameScr.GetCharById(charId);
                                if (target == null)
                                {
                                    break;
                                }
                                target.hp = mss.reader().readInt();
                                int damage = mss.reader().readInt();
                                int extra = 0;
                                try
                                {
                                    target.mp = mss.reader().readInt();
                                    extra = mss.reader().readInt();
                                }
                                catch (Exception)
                                {
                                }
                                damage += extra;
                                if (damage == 0)
                                {
                                    screen.GameScr.AddLabel("", target.x, target.y - target.bodyHeight, 0, -2, 4);
                                }
                                else if (damage < 0)
                                {
                                    damage = -damage;
                                    screen.GameScr.AddLabel("-" + damage, target.x, target.y - target.bodyHeight, 0, -2, 3);
                                }
                                else
                                {
                                    screen.GameScr.AddLabel("-" + damage, target.x, target.y - target.bodyHeight, 0, -2, 5);
                                }
                            }
                            break;
                        }
                    // Builds a menu from strings until `avalable()` reports no bytes left. Each
                    // command uses action code 88817 and carries no data.
                    case 0x3f:
                        {
                            Library.ElementVector<model.Command> commands = new Library.ElementVector<model.Command>();
                            while (mss.reader().avalable() > 0)
                            {
                                commands.addElement(new model.Command(mss.reader().readUTF(), (model.IActionListener)Game3.CCanvas.instance, 88817, null));
                            }
                            Game3.CCanvas.MenuScreen.Open(commands);
                            break;
                        }
                    // Pulls a character to a point. `pullTo` holds 0 followed by the target x and
                    // y. The first character has to exist, or the outer catch ends the case.
                    case 0x40:
                        {
                            int charId = mss.reader().readInt();
                            player.Char other;
                            if (charId == player.Char.myChar().playerId)
                            {
                                other = player.Char.myChar();
                            }
                            else
                            {
                                other = screen.GameScr.GetCharById(charId);
                            }
                            other.pullTo = new short[3];
                            other.pullTo[0] = 0;
                            short targetX = mss.reader().readShort();
                            short targetY = mss.reader().readShort();
                            other.pullTo[1] = targetX;
                            other.pullTo[2] = targetY;
                            other.bF2 = false;
                            // An optional second character id follows. That character is placed
                            // directly on the same point, and a missing id is logged and ignored.
                            try
                            {
                                charId = mss.reader().readInt();
                                if (charId == player.Char.myChar().playerId)
                                {
                                    other = player.Char.myChar();
                                }
                                else
                                {
                                    other = screen.GameScr.GetCharById(charId);
                                }
                                other.x = targetX;
                                other.y = targetY;
                            }
                            catch (Exception ex)
                            {
                                SupportClass.WriteStackTrace(ex);
                            }
                            break;
                        }
                    // A request from a character on the map opens an accept dialog with actions
                    // 88812 and 8882, passing the character object.
                    case 0x41:
                        {
                            player.Char other = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (other != null)
                            {
                                Game3.CCanvas.ShowAcceptDialog(other.name + " " + model.CString.fr, 88812, other, 0x22b2, null);
                            }
                            break;
                        }
                    // Starts a duel between two ids. When the local character is not one of them,
                    // both characters are looked up and each gets the other as opponent. Both have
                    // to exist.
                    case 0x42:
                        {
                            int firstId = mss.reader().readInt();
                            int secondId = mss.reader().readInt();
                            if ((firstId != player.Char.myChar().playerId) && (secondId != player.Char.myChar().playerId))
                            {
                                screen.GameScr.GetCharById(firstId).duelOpponentId = secondId;
                                screen.GameScr.GetCharById(secondId).duelOpponentId = firstId;
                            }
                            else if (firstId == player.Char.myChar().playerId)
                            {
                                player.Char.myChar().duelOpponentId = secondId;
                                player.Char.myChar().actNPC = null;
                                player.Char.myChar().actBossTD = null;
                                player.Char.myChar().actItemRoi = null;
                                player.Char.myChar().actChar = screen.GameScr.GetCharById(player.Char.myChar().duelOpponentId);
                                player.Char.myChar().actChar.duelOpponentId = player.Char.myChar().playerId;
                                screen.GameScr.gI().SavedActiveCharIndex = screen.GameScr.gI().ActiveCharIndex;
                                screen.GameScr.gI().ActiveCharIndex = secondId;
                                player.Char.x2 = true;
                            }
                            else if (secondId == player.Char.myChar().playerId)
                            {
                                player.Char.myChar().duelOpponentId = firstId;
                                player.Char.myChar().actNPC = null;
                                player.Char.myChar().actBossTD = null;
                                player.Char.myChar().actItemRoi = null;
                                player.Char.myChar().actChar = screen.GameScr.GetCharById(player.Char.myChar().duelOpponentId);
                                player.Char.myChar().actChar.duelOpponentId = player.Char.myChar().playerId;
                                screen.GameScr.gI().SavedActiveCharIndex = screen.GameScr.gI().ActiveCharIndex;
                                screen.GameScr.gI().ActiveCharIndex = firstId;
                                player.Char.x2 = true;
                            }
                            break;
                        }
                    // Ends a duel. The first id is the side whose hp the server reports. A
                    // positive `hpLeft` gives that side result 29 (0x1d) and the other side 89
                    // (0x59); otherwise both sides get 59 (0x3b).
                    case 0x43:
                        {
                            int firstId = mss.reader().readInt();
                            int secondId = mss.reader().readInt();
                            int hpLeft = 0;
                            try
                            {
                                hpLeft = mss.reader().readInt();
                            }
                            catch (Exception)
                            {
                            }
                            // As the first id, the local character takes `hpLeft` as its hp. The
                            // banner shows `dT` with the opponent's name for a positive result and
                            // `dU` otherwise, and only when the opponent is known.
                            if (firstId == player.Char.myChar().playerId)
                            {
                                player.Char opponent = screen.GameScr.GetCharById(secondId);
                                if (hpLeft > 0)
                                {
                                    if (opponent != null)
                                    {
                                        screen.ScrollBanner.Show(model.CString.getString(model.CString.dT, opponent.name));
                                    }
                                    player.Char.myChar().hp = hpLeft;
                                    player.Char.myChar().duelResult = 0x1d;
                                    if (opponent != null)
                                    {
                                        opponent.duelResult = 0x59;
                                    }
                                }
                                else
                                {
                                    if (opponent != null)
                                    {
                                        opponent.duelResult = 0x3b;
                                    }
                                    player.Char.myChar().duelResult = 0x3b;
                                    if (opponent != null)
                                    {
                                        screen.ScrollBanner.Show(model.CString.getString(model.CString.dU, opponent.name));
                                    }
                                }
                                // The opponent is cleared with the -9999 sentinel.
                                // `ActiveCharIndex` is restored from `SavedActiveCharIndex` when
                                // one was saved, which is then reset to -1; otherwise it becomes
                                // -1.
                                player.Char.myChar().duelOpponentId = -9999;
                                player.Char.myChar().actChar = null;
                                if (screen.GameScr.gI().SavedActiveCharIndex >= 0)
                                {
                                    screen.GameScr.gI().ActiveCharIndex = screen.GameScr.gI().SavedActiveCharIndex;
                                    screen.GameScr.gI().SavedActiveCharIndex = -1;
                                }
                                else
                                {
                                    screen.GameScr.gI().ActiveCharIndex = -1;
                                }
                                if (opponent != null)
                                {
                                    opponent.duelOpponentId = -9999;
                                }
                            }
                            else if (secondId == player.Char.myChar().playerId)
                            {
                                player.Char opponent = screen.GameScr.GetCharById(firstId);
                                if (hpLeft > 0)
                                {
                                    if (opponent != null)
                                    {
                                        opponent.hp = hpLeft;
                                    }
                                    if (opponent != null)
                                    {
                                        opponent.duelResult = 0x1d;
                                    }
                                    player.Char.myChar().duelResult = 0x59;
                                    if (opponent != null)
                                    {
                                        screen.ScrollBanner.Show(model.CString.getString(model.CString.dS, opponent.name));
                                    }
                                }
                                else
                                {
                                    if (opponent != null)
                                    {
                                        opponent.duelResult = 0x3b;
                                    }
                                    player.Char.myChar().duelResult = 0x3b;
                                    if (opponent != null)
                                    {
                                        screen.ScrollBanner.Show(model.CString.getString(model.CString.dU, opponent.name));
                                    }
                                }
                                if (opponent != null)
                                {
                                    opponent.duelOpponentId = -9999;
                                }
                                player.Char.myChar().duelOpponentId = -9999;
                                player.Char.myChar().actChar = null;
                                if (screen.GameScr.gI().SavedActiveCharIndex >= 0)
                                {
                                    screen.GameScr.gI().ActiveCharIndex = screen.GameScr.gI().SavedActiveCharIndex;
                                    screen.GameScr.gI().SavedActiveCharIndex = -1;
                                }
                                else
                                {
                                    screen.GameScr.gI().ActiveCharIndex = -1;
                                }
                            }
                            else
                            {
                                player.Char winner = screen.GameScr.GetCharById(firstId);
                                player.Char loser = screen.GameScr.GetCharById(secondId);
                                if (hpLeft > 0)
                                {
                                    if (winner != null)
                                    {
                                        winner.hp = hpLeft;
                                    }
                                    if (winner != null)
                                    {
                                        winner.duelResult = 0x1d;
                                    }
                                    if (loser != null)
                                    {
                                        loser.duelResult = 0x59;
                                    }
                                }
                                else
                                {
                                    if (winner != null)
                                    {
                                        winner.duelResult = 0x3b;
                                    }
                                    if (loser != null)
                                    {
                                        loser.duelResult = 0x3b;
                                    }
                                }
                                if (winner != null)
                                {
                                    winner.duelOpponentId = -9999;
                                }
                                if (loser != null)
                                {
                                    loser.duelOpponentId = -9999;
                                }
                            }
                            break;
                        }
                    // Another character attacks the local character. That character is made the
                    // local character's target and gets the local id as its `foeId`, and a red
                    // banner names them.
                    case 0x44:
                        {
                            player.Char attacker = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (attacker != null)
                            {
                                attacker.foeId = player.Char.myChar().playerId;
                                player.Char.myChar().actNPC = null;
                                player.Char.myChar().actBossTD = null;
                                player.Char.myChar().actItemRoi = null;
                                player.Char.myChar().actChar = attacker;
                                player.Char.x2 = true;
                                screen.ScrollBanner.ShowWithFont(attacker.name + model.CString.dW, 20, Library.mFont.Tahoma7Red);
                            }
                            break;
                        }
                    // Sets the local character's `foeId` and targets that character. A target that
                    // is not on the map leaves `actChar` null.
                    case 0x45:
                        player.Char.myChar().foeId = mss.reader().readInt();
                        player.Char.myChar().actNPC = null;
                        player.Char.myChar().actBossTD = null;
                        player.Char.myChar().actItemRoi = null;
                        player.Char.myChar().actChar = screen.GameScr.GetCharById(player.Char.myChar().foeId);
                        player.Char.x2 = true;
                        break;

                    // Clears a character's `foeId`. If the id read throws, the local character is
                    // cleared instead. An id that is not on the map makes the assignment throw,
                    // and the outer catch ends the case.
                    case 70:
                        {
                            player.Char other = player.Char.myChar();
                            try
                            {
                                other = screen.GameScr.GetCharById(mss.reader().readInt());
                            }
                            catch (Exception)
                            {
                            }
                            other.foeId = -9999;
                            break;
                        }
                    // Subtracts a long from the local character's `i` and shows it as a "+" label
                    // in style 2.
                    case 0x47:
                        {
                            long tien = mss.reader().readLong();
                            player.Char.myChar().i -= tien;
                            screen.GameScr.AddLabel("+" + tien, player.Char.myChar().x, player.Char.myChar().y - player.Char.myChar().bodyHeight, 0, -2, 2);
                            break;
                        }
                    // Sets the local character's `hchien` and the values passed to `a2`. `h` is
                    // then reset to `b(level - 1)` before `i` is read and `a(h, true)` runs.
                    case 0x48:
                        player.Char.myChar().hchien = mss.reader().readByte();
                        player.Char.myChar().a2(mss.reader().readShort(), mss.reader().readShort());
                        player.Char.myChar().h = screen.GameScr.b(player.Char.myChar().level - 1);
                        player.Char.myChar().i = mss.reader().readLong();
                        screen.GameScr.a(player.Char.myChar().h, true);
                        break;

                    // Adds a named range to `Parties`. The effect at creation passes `Min` and
                    // `Max` where the other effect calls pass an x and a y.
                    case 0x4b:
                        {
                            player.NamedRange range = new player.NamedRange(mss.reader().readUTF(), mss.reader().readShort(), mss.reader().readShort());
                            screen.GameScr.Parties.addElement(range);
                            effect.MoveEffect.moveEff(60, range.Min, range.Max, 1);
                            break;
                        }
                    // Points a boss at a party range. An unknown range stops the case before the
                    // skill fields are read.
                    case 0x4c:
                        {
                            Maps.Boss boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            if (boss != null)
                            {
                                player.NamedRange range = screen.GameScr.GetPartyById((int)mss.reader().readShort());
                                if (range == null)
                                {
                                    break;
                                }
                                short skillId = mss.reader().readShort();
                                sbyte skillLevel = mss.reader().readByte();
                                sbyte skillType = mss.reader().readByte();
                                boss.SetAltTarget(range);
                                boss.SetSkill(skillId, skillLevel, skillType);
                            }
                            break;
                        }
                    // Removes a party by its position in `Parties`, then plays the same effect as
                    // when it was added.
                    case 0x4d:
                        {
                            player.NamedRange range = screen.GameScr.Parties.elementAt(mss.reader().readShort());
                            screen.GameScr.Parties.removeElement(range);
                            effect.MoveEffect.moveEff(60, range.Min, range.Max, 1);
                            break;
                        }
                    // Removes a boss without calling `Die()`. `state` is set to 0 directly, effect
                    // 60 plays, and a drop is added using the same 24-unit rule for dropping
                    // `actChar` as the death case.
                    case 0x4e:
                        {
                            Maps.Boss boss = null;
                            try
                            {
                                boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            }
                            catch (Exception)
                            {
                            }
                            if ((boss != null) && (boss.state != 0))
                            {
                                boss.state = 0;
                                effect.MoveEffect.moveEff(60, boss.x, boss.y, 1);
                                model.ItemRoi drop = new model.ItemRoi(mss.reader().readShort(), mss.reader().readShort(), boss.x, boss.y, mss.reader().readShort(), mss.reader().readShort());
                                screen.GameScr.itemRoiVector.addElement(drop);
                                if ((Library.CRes.abs((int)(drop.y - player.Char.myChar().y)) < 0x18) && (Library.CRes.abs((int)(drop.x - player.Char.myChar().x)) < 0x18))
                                {
                                    player.Char.myChar().actChar = null;
                                }
                            }
                            break;
                        }
                    // A request carrying a character id and name opens an accept dialog with
                    // actions 8887 (0x22b7) and 8888 (0x22b8). The id is passed to both.
                    case 0x4f:
                        {
                            int charId = mss.reader().readInt();
                            string name = mss.reader().readUTF();
                            Game3.CCanvas.ShowAcceptDialog(name + " " + model.CString.ft, 0x22b7, charId, 0x22b8, charId);
                            break;
                        }
                    // Rebuilds `BagItems` as up to 6 `PartyMember` entries. The flag is shared by
                    // all of them, and the list ends at the first entry whose read throws.
                    case 0x52:
                        {
                            screen.GameScr.BagItems.removeAllElements();
                            bool flag1 = mss.reader().readBoolean();
                            try
                            {
                                for (int i = 0; i < 6; i++)
                                {
                                    screen.GameScr.BagItems.addElement(new model.PartyMember(mss.reader().readInt(), mss.reader().readByte(), mss.reader().readUTF(), flag1));
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // The trade commands are refreshed here and after the list is emptied
                            // by the next case.
                            screen.GameScr.gI().RefreshTradeCommands();
                            break;
                        }
                    case 0x53:
                        screen.GameScr.BagItems.removeAllElements();
                        screen.GameScr.gI().RefreshTradeCommands();
                        break;

                    // A friend response. Any existing entry with the name is removed first. Code 0
                    // announces the response and appends it to `PendingInvites`.
                    case 0x54:
                        {
                            model.NamedCode item = new model.NamedCode(mss.reader().readUTF(), mss.reader().readByte());
                            screen.GameScr.gI();
                            screen.GameScr.RemoveEntryByName(item.Name);
                            if (item.Code == 0)
                            {
                                screen.ScrollBanner.Show(model.CString.dF + " " + item.Name + " " + model.CString.dG);
                                screen.GameScr.PendingInvites.addElement(item);
                            }
                            else if (item.Code == 1)
                            {
                                for (int index = 0; index < screen.GameScr.PendingInvites.size(); index++)
                                {
                                    if (screen.GameScr.PendingInvites.elementAt(index).Name.Equals(item.Name))
                                    {
                                        screen.GameScr.PendingInvites.removeElementAt(index);
                                        break;
                                    }
                                }
                                screen.ScrollBanner.Show(model.CString.dH + " " + item.Name + " " + model.CString.bG);
                                item.Code = 3;
                                screen.GameScr.PendingInvites.insertElementAt(item, 0);
                            }
                            // While the friend list is open, it is sorted and scrolled back to the
                            // top after the change.
                            if (screen.GameScr.IsFriendListOpen)
                            {
                                screen.GameScr.gI();
                                screen.GameScr.SortCandidates(0);
                                screen.GameScr.CursorRow = 0;
                                screen.GameScr.Scroller.Reset();
                            }
                            break;
                        }
                    // Commands 85, 86 and 91 set one boolean on a boss. A boss that cannot be
                    // found throws, and the outer catch ends the case.
                    case 0x55:
                        Maps.Boss.getBoss(mss.reader().readUnsignedByte()).hasMarker = mss.reader().readBoolean();
                        break;

                    case 0x56:
                        Maps.Boss.getBoss(mss.reader().readUnsignedByte()).hasWings = mss.reader().readBoolean();
                        break;

                    // Sets the target and skill of a character's `thuCuoi`. The owner is resolved
                    // by id, including the local character, and the case stops when no owner is
                    // found.
                    case 0x57:
                        {
                            int charId = mss.reader().readInt();
                            player.Char owner;
                            if (charId == player.Char.myChar().playerId)
                            {
                                owner = player.Char.myChar();
                            }
                            else
                            {
                                owner = screen.GameScr.GetCharById(charId);
                            }
                            if (owner == null)
                            {
                                break;
                            }
                            int bossId = mss.reader().readUnsignedByte();
                            short skillId = mss.reader().readShort();
                            sbyte skillLevel = mss.reader().readByte();
                            sbyte skillType = mss.reader().readByte();
                            sbyte targetType = 0;
                            int targetCharId = -1;
                            // The target type is optional and defaults to 0, meaning a boss. Only
                            // type 1 is followed by a character id. A failed read is logged and
                            // keeps type 0.
                            try
                            {
                                if ((targetType = mss.reader().readByte()) == 1)
                                {
                                    targetCharId = mss.reader().readInt();
                                }
                            }
                            catch (Exception ex)
                            {
                                SupportClass.WriteStackTrace(ex);
                            }
                            // Nothing is applied when the owner has no `thuCuoi`, even though
                            // every field has been read.
                            if (owner.thuCuoi != null)
                            {
                                if (targetType == 0)
                                {
                                    Maps.Boss targetBoss = Maps.Boss.getBoss(bossId);
                                    owner.thuCuoi.SetGuardBoss(targetBoss);
                                }
                                else
                                {
                                    player.Char targetChar = screen.GameScr.GetCharById(targetCharId);
                                    owner.thuCuoi.SetGuardTarget(targetChar);
                                }
                                owner.thuCuoi.SetSkill(skillId, skillLevel, skillType);
                            }
                            break;
                        }
                    // Revives a character at full hp and mp and places it at the given point
                    // before `mx()` runs. An unknown character other than the local one stops the
                    // case.
                    case 0x58:
                        {
                            int charId = mss.reader().readInt();
                            player.Char target;
                            if (charId == player.Char.myChar().playerId)
                            {
                                target = player.Char.myChar();
                            }
                            else
                            {
                                target = screen.GameScr.GetCharById(charId);
                                if (target == null)
                                {
                                    break;
                                }
                            }
                            target.hp = target.hpmax;
                            target.mp = target.mpmax;
                            target.x = mss.reader().readShort();
                            target.y = mss.reader().readShort();
                            target.mx();
                            break;
                        }
                    // Sets a boss's `hasAura`, or does nothing for an unknown boss.
                    case 0x59:
                        {
                            Maps.Boss boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            if (boss != null)
                            {
                                boss.hasAura = mss.reader().readBoolean();
                            }
                            break;
                        }
                    // Sets a boss's frozen flag. When the flag is cleared, effect 77 (0x4d) plays
                    // 9 units above the boss.
                    case 90:
                        {
                            Maps.Boss boss = Maps.Boss.getBoss(mss.reader().readUnsignedByte());
                            boss.isFrozen = mss.reader().readBoolean();
                            if (!boss.isFrozen)
                            {
                                effect.MoveEffect.moveEff(0x4d, boss.x, boss.y - 9, 1);
                            }
                            break;
                        }
                    case 0x5b:
                        Maps.Boss.getBoss(mss.reader().readUnsignedByte()).isStunned = mss.reader().readBoolean();
                        break;

                    // Opens an input dialog for an item. The command uses action 88818 and carries
                    // the item id.
                    case 0x5c:
                        {
                            string text = mss.reader().readUTF();
                            short itemId = mss.reader().readShort();
                            Game3.CCanvas.InputDialog.Show(text, new model.Command(model.CString.bf, (model.IActionListener)Game3.CCanvas.instance, 88818, itemId), 0);
                            break;
                        }
                    // Fills `CurrentPlayer` with a character's full details. For the local
                    // character, `CurrentPlayer` is the local character object itself, so these
                    // reads overwrite the local character's own fields.
                    case 0x5d:
                        {
                            int charId = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer = new player.Char();
                            if (player.Char.myChar().playerId == charId)
                            {
                                screen.GameScr.CurrentPlayer = player.Char.myChar();
                            }
                            else
                            {
                                // For others, an existing character is reused, or a blank one is
                                // made when the id is unknown. The id and `state` 1 are set and
                                // `K()` is called before any field is read.
                                player.Char other = screen.GameScr.GetCharById(charId);
                                if (other == null)
                                {
                                    screen.GameScr.CurrentPlayer = new player.Char();
                                }
                                else
                                {
                                    screen.GameScr.CurrentPlayer = other;
                                }
                                screen.GameScr.CurrentPlayer.playerId = charId;
                                screen.GameScr.CurrentPlayer.state = 1;
                                screen.GameScr.gI().K();
                            }
                            screen.GameScr.CurrentPlayer.name = mss.reader().readUTF();
                            screen.GameScr.CurrentPlayer.bodyPartId = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.sex = mss.reader().readByte();
                            // The class info is looked up from `clazzInfos` by a byte index, so an
                            // out-of-range byte throws and ends the case.
                            screen.GameScr.CurrentPlayer.mInfo = screen.GameScr.clazzInfos[mss.reader().readByte()];
                            screen.GameScr.CurrentPlayer.hchien = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.hp = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.hpmax = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.mp = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.mpmax = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.speed = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.hoaChong = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.bangChong = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.phongChong = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.tanCong = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.giamThuong = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.chinhXac = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.knNe = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.crit = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.phanDon = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.cuongKhac = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.haKhac = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.level = mss.reader().readUnsignedByte();
                            screen.GameScr.CurrentPlayer.diemHoatDong = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.giaToc = mss.reader().readUTF();
                            // The `ae` byte is present only when `giaToc` is not empty.
                            // `diemHoatDong` is read twice, and the second read is the one that is
                            // kept.
                            if (!screen.GameScr.CurrentPlayer.giaToc.Equals(""))
                            {
                                screen.GameScr.CurrentPlayer.ae = mss.reader().readByte();
                            }
                            screen.GameScr.CurrentPlayer.diemHoatDong = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.J = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.L = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.N = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.P = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.R = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.K = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.M = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.O = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.Q = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.S = mss.reader().readShort();
                            screen.GameScr.CurrentPlayer.nvNgay = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.taThuCon = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.vaoHangCon = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.W = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.X = mss.reader().readByte();
                            // Equipment is read into 16 slots. Each entry's slot comes from its
                            // item Kind, not from the loop counter. The loop ends at the first
                            // failed read, and the equipment read so far is kept.
                            screen.GameScr.CurrentPlayer.itemBodys = new model.Item[0x10];
                            try
                            {
                                screen.GameScr.CurrentPlayer.k();
                                for (int index = 0; index < screen.GameScr.CurrentPlayer.itemBodys.Length; index++)
                                {
                                    model.ItemInfo info = model.ItemManager.Find(mss.reader().readShort());
                                    sbyte slot = info.Kind;
                                    screen.GameScr.CurrentPlayer.itemBodys[slot] = new model.Item();
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].index = slot;
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].KindCode = 5;
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].info = info;
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].IsPreview = true;
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].level = mss.reader().readByte();
                                    screen.GameScr.CurrentPlayer.itemBodys[slot].property = mss.reader().readByte();
                                    // Slots 1, 2 and 6 also set the weapon, head and leg part ids
                                    // from the item's `Extra` value.
                                    if (slot == 1)
                                    {
                                        screen.GameScr.CurrentPlayer.weaponPartId = screen.GameScr.CurrentPlayer.itemBodys[slot].info.Extra;
                                    }
                                    else if (slot == 2)
                                    {
                                        screen.GameScr.CurrentPlayer.headPartId = screen.GameScr.CurrentPlayer.itemBodys[slot].info.Extra;
                                    }
                                    else if (slot == 6)
                                    {
                                        screen.GameScr.CurrentPlayer.legPartId = screen.GameScr.CurrentPlayer.itemBodys[slot].info.Extra;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        }
                    // `ReadItemBodyInfo` reads the payload of command 94.
                    case 94:
                        ReadItemBodyInfo(mss);
                        break;

                    // A signed `xu` change, labelled the same way as the `yen` change: "+N" for
                    // positive amounts and the plain number otherwise.
                    case 0x5f:
                        {
                            int amount = mss.reader().readInt();
                            player.Char.myChar().xu += amount;
                            screen.GameScr.AddLabel((amount > 0 ? ("+" + amount) : ("" + amount)), player.Char.myChar().x, (player.Char.myChar().y - player.Char.myChar().bodyHeight) - 10, 0, -2, 1);
                            break;
                        }
                    // Adds a side quest. The constructor arguments are read left to right, as a
                    // byte, two ints, two strings and two unsigned bytes.
                    case 0x60:
                        {
                            model.NvPhu quest = new model.NvPhu(mss.reader().readByte(), mss.reader().readInt(), mss.reader().readInt(), mss.reader().readUTF(), mss.reader().readUTF(), mss.reader().readUnsignedByte(), mss.reader().readUnsignedByte());
                            player.Char.myChar().nvPhus.addElement(quest);
                            player.Char.myChar().c(0x15);
                            break;
                        }
                    // Updates a side quest's progress. When `num` reaches `Requirement` exactly,
                    // `c(0x3d)` is called. The count is read only if the quest is found.
                    case 0x61:
                        {
                            sbyte questId = mss.reader().readByte();
                            for (int index = 0; index < player.Char.myChar().nvPhus.size(); index++)
                            {
                                model.NvPhu quest = player.Char.myChar().nvPhus.elementAt(index);
                                if (quest.id == questId)
                                {
                                    quest.num = mss.reader().readInt();
                                    if (quest.num == quest.Requirement)
                                    {
                                        player.Char.myChar().c(0x3d);
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    // Removes the first side quest with the id, then calls `c(0x15)` whether or
                    // not a quest was removed.
                    case 0x62:
                        {
                            sbyte questId = mss.reader().readByte();
                            for (int index = 0; index < player.Char.myChar().nvPhus.size(); index++)
                            {
                                if (player.Char.myChar().nvPhus.elementAt(index).id == questId)
                                {
                                    player.Char.myChar().nvPhus.removeElementAt(index);
                                    break;
                                }
                            }
                            player.Char.myChar().c(0x15);
                            break;
                        }
                    // A request from a character on the map opens an accept dialog with actions
                    // 88840 and 8882.
                    case 0x63:
                        {
                            player.Char other = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (other != null)
                            {
                                Game3.CCanvas.ShowAcceptDialog(other.name + " " + model.CString.fs, 88840, other, 0x22b2, null);
                            }
                            break;
                        }
                    // Replaces `Entries` with records of id, name and text. A record whose reads
                    // throw is skipped and the loop goes on to the next one, so later records can
                    // misalign.
                    case 100:
                        {
                            screen.GameScr.Entries.removeAllElements();
                            sbyte count = mss.reader().readByte();
                            for (int index = 0; index < count; index++)
                            {
                                try
                                {
                                    Auth.TextRecord record = new Auth.TextRecord();
                                    record.Id = mss.reader().readByte();
                                    record.Name = mss.reader().readUTF();
                                    record.Text = mss.reader().readUTF();
                                    screen.GameScr.Entries.addElement(record);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            screen.GameScr.gI().ShowInviteScreen();
                            break;
                        }
                    // Sets three more fields of `CurrentPlayer`. A failure is logged and leaves
                    // the remaining fields as they were.
                    case 0x65:
                        try
                        {
                            screen.GameScr.CurrentPlayer.T = mss.reader().readInt();
                            screen.GameScr.CurrentPlayer.Y = mss.reader().readByte();
                            screen.GameScr.CurrentPlayer.Z = mss.reader().readByte();
                        }
                        catch (Exception ex)
                        {
                            SupportClass.WriteStackTrace(ex);
                        }
                        break;

                    // Removes a bag item after an action that costs `xu`. The slot's item becomes
                    // `CraftItem`, but an empty slot keeps whatever `CraftItem` was already set.
                    case 0x66:
                        {
                            model.Item item = player.Char.myChar().bagItems[mss.reader().readByte()];
                            if (item != null)
                            {
                                screen.GameScr.CraftItem = item;
                            }
                            player.Char.myChar().xu = mss.reader().readInt();
                            // The removed item's count is subtracted from the running totals by
                            // the same Kind and index rules as full removal. `CraftItem` is
                            // cleared so the removal happens only once.
                            if (screen.GameScr.CraftItem != null)
                            {
                                if (screen.GameScr.CraftItem.info.Kind == 0x10)
                                {
                                    screen.GameScr.nHP -= screen.GameScr.CraftItem.numb;
                                }
                                if (screen.GameScr.CraftItem.info.Kind == 0x11)
                                {
                                    screen.GameScr.nMP -= screen.GameScr.CraftItem.numb;
                                }
                                if (screen.GameScr.CraftItem.info.index == 590)
                                {
                                    screen.GameScr.nTX -= screen.GameScr.CraftItem.numb;
                                }
                                if (screen.GameScr.CraftItem.info.index == 0x24f)
                                {
                                    screen.GameScr.nTV -= screen.GameScr.CraftItem.numb;
                                }
                                if (screen.GameScr.CraftItem.info.index == 0x250)
                                {
                                    screen.GameScr.nTTX -= screen.GameScr.CraftItem.numb;
                                }
                                if (screen.GameScr.CraftItem.info.index == 0x251)
                                {
                                    screen.GameScr.nTTV -= screen.GameScr.CraftItem.numb;
                                }
                                player.Char.myChar().bagItems[screen.GameScr.CraftItem.index] = null;
                                screen.GameScr.CraftItem = null;
                                screen.GameScr.gI().ClearState();
                                screen.ScrollBanner.Show(model.CString.hy);
                            }
                            Game3.CCanvas.ResetDialogInput();
                            break;
                        }
                    // Loads stall listings. `TabIndex` comes first, then the listing count, which
                    // is checked before the array is allocated.
                    case 0x67:
                        {
                            screen.GameScr.TabIndex = mss.reader().readByte();
                            int length = mss.reader().readInt();
                            SupportClass.WriteLine("LENGHT ITEMSTANDS ----> " + length);
                            // Every listing needs more than one byte, so a count that is negative
                            // or larger than the bytes remaining cannot be valid. It throws
                            // `EndOfStreamException`, which the outer catch logs.
                            if ((length < 0) || (length > mss.reader().avalable()))
                            {
                                throw new System.IO.EndOfStreamException();
                            }
                            screen.GameScr.StallListings = new model.ItemStand[length];
                            for (int i = 0; i < screen.GameScr.StallListings.Length; i++)
                            {
                                screen.GameScr.StallListings[i] = new model.ItemStand();
                                screen.GameScr.StallListings[i].Stored = new model.Item();
                                screen.GameScr.StallListings[i].Stored.Position = mss.reader().readInt();
                                // `StartTime` is stamped on the client in whole Unix seconds and
                                // `Duration` comes from the server, so listings are timed from
                                // when the message arrives.
                                screen.GameScr.StallListings[i].StartTime = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
                                screen.GameScr.StallListings[i].Duration = mss.reader().readInt();
                                screen.GameScr.StallListings[i].Stored.numb = mss.reader().readUnsignedShort();
                                screen.GameScr.StallListings[i].Label = mss.reader().readUTF();
                                screen.GameScr.StallListings[i].Price = mss.reader().readInt();
                                screen.GameScr.StallListings[i].Stored.info = model.ItemManager.Find(mss.reader().readShort());
                            }
                            // After loading, `PerformCommand(0x25)` is called with 37.
                            screen.GameScr.gI().PerformCommand(0x25);
                            break;
                        }
                    // `ReadEquippedItemInfo` reads the payload of command 104.
                    case 0x68:
                        ReadEquippedItemInfo(mss);
                        break;

                    // A request from a character on the map opens an accept dialog with actions
                    // 88841 and 8882.
                    case 0x6a:
                        {
                            player.Char other = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (other != null)
                            {
                                Game3.CCanvas.ShowAcceptDialog(other.name + " " + model.CString.hM, 88841, other, 0x22b2, null);
                            }
                            break;
                        }
                    // Shows an accept dialog with the server's text. Its accept action, 8890
                    // (0x22ba), carries the type byte.
                    case 0x6b:
                        {
                            sbyte type = mss.reader().readByte();
                            Game3.CCanvas.ShowAcceptDialog(mss.reader().readUTF(), 0x22ba, type, 0x22b2, null);
                            break;
                        }
                    // The local character's `b(mss)` reads the payload.
                    case 0x6c:
                        player.Char.myChar().b(mss);
                        break;

                    // Builds an NPC menu from a counted list. Each entry is an array of strings
                    // whose first string is the caption. Entries read before a failure are kept.
                    case 0x6d:
                        {
                            screen.Notice.Reset();
                            Game3.CCanvas.ClearKeyPressed();
                            Game3.CCanvas.ClearKeyHold();
                            Library.ElementVector<model.Command> ms = new Library.ElementVector<model.Command>();
                            try
                            {
                                sbyte menu = mss.reader().readByte();
                                for (int index = 0; index < menu; index++)
                                {
                                    string[] controlString = new string[mss.reader().readByte()];
                                    for (int part = 0; part < controlString.Length; part++)
                                    {
                                        controlString[part] = mss.reader().readUTF();
                                    }
                                    ms.addElement(new model.Command(controlString[0], (model.IActionListener)Game3.CCanvas.instance, 88820, controlString));
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // The menu is opened only while an NPC is active, and its contents are
                            // discarded otherwise.
                            if (player.Char.myChar().actNPC == null)
                            {
                                break;
                            }
                            Game3.CCanvas.MenuScreen.Open(ms);
                            break;
                        }
                    // Sets a bag item's level and sets `ExpireMillis` to 0. The slot has to be
                    // occupied.
                    case 0x70:
                        {
                            model.Item item = player.Char.myChar().bagItems[mss.reader().readByte()];
                            item.level = mss.reader().readByte();
                            item.ExpireMillis = 0L;
                            break;
                        }
                    case 0x72:
                        screen.GameScr.gI().MysteryQuestType = mss.reader().readByte();
                        break;

                    case 0x74:
                        {
                            player.Char other = screen.GameScr.GetCharById(mss.reader().readInt());
                            if (other != null)
                            {
                                ReadPlayerInfo(other, mss);
                            }
                            break;
                        }
                    // Loads map decoration data. On low-graphics devices the whole message is
                    // skipped unread, and the finally block still releases it.
                    case 0x75:
                        if (Game3.CCanvas.IsLowGraphics)
                        {
                            break;
                        }
                        try
                        {
                            // Summons, cached images and the three pending tile lists are cleared
                            // before any new data is read.
                            Maps.Boss.summons.removeAllElements();
                            Maps.TileMap.ImageCache.clear();
                            screen.GameScr.PendingTasksB.removeAllElements();
                            screen.GameScr.PendingTasksC.removeAllElements();
                            screen.GameScr.PendingTasksA.removeAllElements();
                            sbyte imageCount = mss.reader().readByte();
                            for (int index = 0; index < imageCount; index++)
                            {
                                // Each image is stored in the cache under its numeric id written
                                // as a decimal string. Its length is checked against the bytes
                                // remaining before the buffer is allocated, using the same bound
                                // as the stall listings.
                                short imageId = mss.reader().readShort();
                                string name = System.Convert.ToString(imageId);
                                int imageLength = mss.reader().readInt();
                                if ((imageLength < 0) || (imageLength > mss.reader().avalable()))
                                {
                                    throw new System.IO.EndOfStreamException();
                                }
                                byte[] buffer = new byte[imageLength];
                                mss.reader().read(buffer, 0, buffer.Length);
                                Image image = createImage(buffer);
                                Maps.TileMap.ImageCache.put(name, image);
                            }
                            // Three tile lists follow. Each has an unsigned-byte count and then
                            // type, x and y bytes per tile, and they fill `PendingTasksB`, `C` and
                            // `A` in that order.
                            int tileCount = mss.reader().readUnsignedByte();
                            for (int index = 0; index < tileCount; index++)
                            {
                                int tileType = mss.reader().readUnsignedByte();
                                int tileX = mss.reader().readUnsignedByte();
                                int tileY = mss.reader().readUnsignedByte();
                                Auth.MapTile tile = new Auth.MapTile(tileX, tileY);
                                tile.TileImageId = tileType;
                                screen.GameScr.PendingTasksB.addElement(tile);
                            }
                            tileCount = mss.reader().readUnsignedByte();
                            for (int index = 0; index < tileCount; index++)
                            {
                                int tileType = mss.reader().readUnsignedByte();
                                int tileX = mss.reader().readUnsignedByte();
                                int tileY = mss.reader().readUnsignedByte();
                                Auth.MapTile tile = new Auth.MapTile(tileX, tileY);
                                tile.TileImageId = tileType;
                                screen.GameScr.PendingTasksC.addElement(tile);
                            }
                            tileCount = mss.reader().readUnsignedByte();
                            for (int index = 0; index < tileCount; index++)
                            {
                                int tileType = mss.reader().readUnsignedByte();
                                int tileX = mss.reader().readUnsignedByte();
                                int tileY = mss.reader().readUnsignedByte();
                                Auth.MapTile tile = new Auth.MapTile(tileX, tileY);
                                tile.TileImageId = tileType;
                                screen.GameScr.PendingTasksA.addElement(tile);
                            }
                        }
                        catch (Exception ex)
                        {
                            SupportClass.WriteStackTrace(ex);
                        }
                        break;

                    // Stores the login name and password under the record-store keys "acc" and
                    // "pass", and mirrors them in `AccountData`, where the other two fields are
                    // cleared.
                    case 0x76:
                        {
                            string str = mss.reader().readUTF();
                            Library.Rms.saveRMSString("acc", str);
                            string text2 = mss.reader().readUTF();
                            Library.Rms.saveRMSString("pass", text2);
                            screen.AccountData.fa = str;
                            screen.AccountData.fb = text2;
                            screen.AccountData.c = "";
                            screen.AccountData.k = "";
                            // `GameScr.show()` is called unless the name starts with "tmpusr".
                            if (!str.StartsWith("tmpusr"))
                            {
                                screen.GameScr.gI().show();
                            }
                            break;
                        }
                    // A three-way mode. -1 enables the `bi2` state and reads an int. Above 360,
                    // `bX_Renamed_Field` is set; at 360 or below, the local character's position
                    // is recorded in `cj`/`ck`.
                    case 0x77:
                        {
                            sbyte mode = mss.reader().readByte();
                            if (mode == -1)
                            {
                                screen.GameScr.bi2 = true;
                                screen.GameScr.a(true);
                                screen.GameScr.cl_Renamed_Field = mss.reader().readInt();
                                if (screen.GameScr.cl_Renamed_Field > 360)
                                {
                                    screen.GameScr.bX_Renamed_Field = true;
                                }
                                else
                                {
                                    screen.GameScr.bX_Renamed_Field = false;
                                    screen.GameScr.cj_Renamed_Field = player.Char.myChar().x;
                                    screen.GameScr.ck_Renamed_Field = player.Char.myChar().y;
                                }
                            }
                            else if (mode == 0)
                            {
                                player.Char other = screen.GameScr.GetCharById(mss.reader().readInt());
                                if (other != null)
                                {
                                    effect.MoveEffect.moveEff(0x8d, other.x, other.y, 2);
                                    short targetX = mss.reader().readShort();
                                    other.destX = targetX;
                                    short targetY = mss.reader().readShort();
                                    other.destY = targetY;
                                    effect.MoveEffect.moveEff(0x8d, other.x, other.y, 2);
                                }
                            }
                            else
                            {
                                screen.GameScr.bi2 = false;
                                screen.GameScr.itemPickupState = 0;
                            }
                            break;
                        }
                    // Replaces `Entries` with lines of name, number and text, skipping any line
                    // whose reads throw, then shows the request screen.
                    case 0x79:
                        {
                            screen.GameScr.Entries.removeAllElements();
                            int count = mss.reader().readUnsignedByte();
                            for (int index = 0; index < count; index++)
                            {
                                try
                                {
                                    Auth.ChatLine line = new Auth.ChatLine();
                                    line.name = mss.reader().readUTF();
                                    line.number = mss.reader().readInt();
                                    line.text = mss.reader().readUTF();
                                    screen.GameScr.Entries.addElement(line);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            screen.GameScr.gI().ShowRequestScreen();
                            break;
                        }
                    // A sub-dispatch on a type byte: 0 adds a mob, 1 and 3 add effects, and 2
                    // loads effect images. Each helper reads its own payload, and any other type
                    // reads nothing more.
                    case 0x7a:
                        {
                            sbyte type = mss.reader().readByte();
                            if (type == 0)
                            {
                                addMob(mss);
                            }
                            else if (type == 1)
                            {
                                addEffAuto(mss);
                            }
                            else if (type == 2)
                            {
                                getImgEffAuto(mss);
                            }
                            else if (type == 3)
                            {
                                addEffAuto2(mss);
                            }
                            break;
                        }
                    // Sets display flags. Type 0 and 1 switch `ShowSecondaryInfo`. Type 2 turns
                    // `IsShowingDebug` on and stores 0 under "isKiemduyet". Any other type turns
                    // it off and stores 1.
                    case 0x7b:
                        {
                            sbyte type = mss.reader().readByte();
                            if (type == 0)
                            {
                                Game3.CCanvas.ShowSecondaryInfo = true;
                            }
                            else if (type == 1)
                            {
                                Game3.CCanvas.ShowSecondaryInfo = false;
                            }
                            else if (type == 2)
                            {
                                Game3.CCanvas.IsShowingDebug = true;
                                Library.Rms.saveRMSInt("isKiemduyet", 0);
                            }
                            else
                            {
                                Game3.CCanvas.IsShowingDebug = false;
                                Library.Rms.saveRMSInt("isKiemduyet", 1);
                            }
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                // The command code is logged before the stack trace, so a failing case can be
                // identified.
                SupportClass.WriteLine("ERROR COMAND: " + mss.command);
                SupportClass.WriteStackTrace(exception);
            }
            finally
            {
                // A message is released only while `lastMss` is null. The failed map load stores
                // its message there, so that message, and every later message handled while
                // `lastMss` stays set, is left unreleased here.
                if ((mss != null) && (lastMss == null))
                {
                    mss.cleanup();
                }
            }
        }
    }
}
