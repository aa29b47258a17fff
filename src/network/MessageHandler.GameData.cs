/*
 * Decodes game data that the server sends as byte arrays and map messages, and stores it in the
 * client's shared static tables. Each private loader wraps its bytes in a MyDataInputStream and
 * reads fields in a fixed order, so it depends on the sender writing exactly that layout.
 * LoadClazzInfos resolves skill properties against the skillTemplates it has just filled, and
 * readMap indexes Boss.infos, so the loaders must run before map data is parsed. waitMap blocks a
 * thread for up to ten seconds on waitMapObj. readMap wakes it through notifyWaitMap when it
 * finishes, whether or not its body throws.
 */
using System;
using System.IO;
using System.Threading;
using javax.microedition.lcdui;

namespace network
{
    public sealed partial class MessageHandler : IMessageHandler
    {

        /// <summary>
        /// Reads a version byte, then a counted list of hit values, then a short-counted list of
        /// items, registering each item with ItemManager.
        /// </summary>
        private static void LoadHitValuesAndItems(byte[] ht)
        {
            Library.MyDataInputStream dis = new Library.MyDataInputStream(new MemoryStream(ht));
            screen.GameScr.ItemVersion = (byte)dis.readByte();
            screen.GameScr.hitValues = new model.HitValue[dis.readByte()];

            for (int i = 0; i < screen.GameScr.hitValues.Length; i++)
            {
                screen.GameScr.hitValues[i] = new model.HitValue();
                // Each entry's index equals its array position, so later code can go from an entry
                // back to its slot.
                screen.GameScr.hitValues[i].index = i;
                screen.GameScr.hitValues[i].Label = dis.readUTF();
                screen.GameScr.hitValues[i].Amount = dis.readByte();
            }

            // Item IDs are never read from the stream: they are the loop positions 0 to count-1,
            // so the sender must write items in ID order.
            short soLuongItem = dis.readShort();
            for (short itemID = 0; itemID < soLuongItem; itemID++)
            {
                // C# evaluates arguments left to right, so the nine reads consume the stream in
                // the order the constructor parameters are listed.
                model.ItemManager.Register(new model.ItemInfo(itemID, dis.readByte(), dis.readByte(), dis.readUTF(), dis.readUTF(), dis.readByte(), dis.readShort(), dis.readShort(), dis.readBoolean()));

            }
        }

        /// <summary>
        /// Parses a four-level tree: skill templates, then classes, each class's skills, each
        /// skill's level caps, and each cap's properties. Every count comes directly before the
        /// entries it sizes.
        /// </summary>
        private static void LoadClazzInfos(byte[] ht)
        {
            Library.MyDataInputStream dis = new Library.MyDataInputStream(new MemoryStream(ht));
            screen.GameScr.SkillVersion = (byte)dis.readByte();
            // This count is read unsigned, so up to 255 templates fit. Each template's Code is its
            // position, which matches the unsigned index read for each property below.
            screen.GameScr.skillTemplates = new Auth.NamedValue[dis.readUnsignedByte()];
            for (int i = 0; i < screen.GameScr.skillTemplates.Length; i++)
            {
                screen.GameScr.skillTemplates[i] = new Auth.NamedValue();
                screen.GameScr.skillTemplates[i].Code = i;
                screen.GameScr.skillTemplates[i].Label = dis.readUTF();

            }
            // Class IDs are array positions, as with templates.
            screen.GameScr.clazzInfos = new player.ClazzInfo[dis.readByte()];
            for (int clazzID = 0; clazzID < screen.GameScr.clazzInfos.Length; clazzID++)
            {
                player.ClazzInfo ci = new player.ClazzInfo();
                ci.clazzId = clazzID;

                ci.clazz = dis.readUTF();
                ci.skills = new player.SkillInfo[dis.readByte()];
                for (int si = 0; si < ci.skills.Length; si++)
                {
                    //skill
                    player.SkillInfo skillInfo = new player.SkillInfo();
                    skillInfo.id = dis.readByte();
                    skillInfo.name = dis.readUTF();
                    skillInfo.lvMax = dis.readByte();
                    skillInfo.useType = dis.readByte();
                    skillInfo.isBigImg = dis.readShort();
                    // Detail text is wrapped to 100 pixels when the screen is 128 wide or at most
                    // 208 tall, and to 150 otherwise. For example, 176x208 gives 100 and 240x320
                    // gives 150.
                    skillInfo.detail = Library.mFont.Tahoma7White.WrapToArray(dis.readUTF(), (Game3.CCanvas.ScreenWidth == 128 || Game3.CCanvas.ScreenHeight <= 208) ? 100 : 150);

                    skillInfo.skillCaps = new player.Skill[dis.readByte()];

                    for (int s = 0; s < skillInfo.skillCaps.Length; s++)
                    {
                        //cap
                        player.Skill s2 = new player.Skill();
                        s2.id = dis.readShort();
                        // Each cap keeps a reference back to its parent SkillInfo, so a cap alone
                        // is enough to find the skill's name and description.
                        s2.info = skillInfo;
                        s2.level = dis.readByte();
                        s2.RequiredLevel = dis.readByte();
                        s2.mpUse = dis.readShort();
                        s2.timeSpeed = dis.readInt();
                        s2.RangeX = dis.readShort();
                        s2.RangeY = dis.readShort();
                        s2.Impact = dis.readByte();
                        s2.propertis = new player.SkillPro[dis.readByte()]; //số nguyên nhận từ server

                        for (int k = 0; k < s2.propertis.Length; k++)
                        {
                            //thuoc tinh cua cap skill
                            s2.propertis[k] = new player.SkillPro();
                            s2.propertis[k].param = dis.readShort(); //số nguyên nhận từ server
                            // The template index comes from the stream. An index at or beyond
                            // skillTemplates.Length throws, the exception leaves this method, and
                            // the rest of the data stays unread.
                            s2.propertis[k].Template = screen.GameScr.skillTemplates[dis.readUnsignedByte()]; //số nguyên nhận từ server
                        }

                        // setInfoSkill runs only once the cap's properties are filled, and before
                        // the cap is stored in skillCaps.
                        Auth.SkillManager.setInfoSkill(s2);
                        skillInfo.skillCaps[s] = s2;
                    }
                    ci.skills[si] = skillInfo;
                }
                screen.GameScr.clazzInfos[clazzID] = ci;
            }
        }

        /// <summary>
        /// Reads map names, then NPC definitions with their nested control strings, then boss
        /// definitions, all into static arrays.
        /// </summary>
        private static void LoadNpcsAndBosses(byte[] ht)
        {
            Library.MyDataInputStream dis = new Library.MyDataInputStream(new MemoryStream(ht));
            SupportClass.WriteLine("loi menu (createMap - controller)");
            screen.GameScr.MapVersion = (byte)dis.readByte();
            Maps.TileMap.mapNames = new String[dis.readUnsignedByte()];

            for (int i = 0; i < Maps.TileMap.mapNames.Length; i++)
            {
                Maps.TileMap.mapNames[i] = dis.readUTF();

            }

            player.NonPlayerCharacter.npcs = new player.NPCInfo[dis.readByte()];
            for (sbyte npcID = 0; npcID < player.NonPlayerCharacter.npcs.Length; npcID++)
            {
                player.NonPlayerCharacter.npcs[npcID] = new player.NPCInfo();
                // NPC IDs are array positions, not values read from the stream.
                player.NonPlayerCharacter.npcs[npcID].id = npcID;
                player.NonPlayerCharacter.npcs[npcID].name = dis.readUTF();
                player.NonPlayerCharacter.npcs[npcID].BodySetId = dis.readShort();
                player.NonPlayerCharacter.npcs[npcID].HeadSetId = dis.readShort();
                player.NonPlayerCharacter.npcs[npcID].LegSetId = dis.readShort();

                // controlString is jagged: an outer count, then for each row its own count
                // followed by that many strings, so rows can have different lengths.
                player.NonPlayerCharacter.npcs[npcID].controlString = new String[dis.readByte()][];
                for (int i = 0; i < player.NonPlayerCharacter.npcs[npcID].controlString.Length; i++)
                {
                    player.NonPlayerCharacter.npcs[npcID].controlString[i] = new String[dis.readByte()];
                    for (int j = 0; j < player.NonPlayerCharacter.npcs[npcID].controlString[i].Length; j++)
                    {
                        player.NonPlayerCharacter.npcs[npcID].controlString[i][j] = dis.readUTF();
                    }
                }
            }
            int len;
            // The unsigned count is read once into len and reused as the loop bound.
            Maps.Boss.infos = new Maps.BossInfo[len = dis.readUnsignedByte()];
            for (int i = 0; i < len; i++)
            {
                Maps.Boss.infos[i] = new Maps.BossInfo();
                // index is the array position. readMap later finds an entry with
                // Boss.infos[boss.id], so this array must be loaded before any map message is
                // parsed.
                Maps.Boss.infos[i].index = (short)i;
                Maps.Boss.infos[i].Tier = dis.readByte();
                Maps.Boss.infos[i].name = dis.readUTF();
                Maps.Boss.infos[i].hpmax = dis.readInt();
                Maps.Boss.infos[i].ActionType = dis.readByte();
                Maps.Boss.infos[i].AiMode = dis.readByte();
            }
        }

        /// <summary>
        /// Saves five raw payloads to record storage, then fills the quest step tables, the
        /// experience table, nine integer tables and the status-effect templates, in that fixed
        /// stream order.
        /// </summary>
        private static void LoadRmsAndTables(byte[] ht)
        {
            Library.MyDataInputStream dis = new Library.MyDataInputStream(new MemoryStream(ht));
            screen.GameScr.DataVersion = (byte)dis.readByte();
            // Each ReadStreamPayload call consumes one payload, so the five keys are bound to
            // payloads only by their position in the stream.
            Library.Rms.saveRMS("nj_arrow", Library.NinjaUtil.ReadStreamPayload(dis));
            Library.Rms.saveRMS("nj_effect", Library.NinjaUtil.ReadStreamPayload(dis));
            Library.Rms.saveRMS("nj_image", Library.NinjaUtil.ReadStreamPayload(dis));
            Library.Rms.saveRMS("nj_part", Library.NinjaUtil.ReadStreamPayload(dis));
            Library.Rms.saveRMS("nj_skill", Library.NinjaUtil.ReadStreamPayload(dis));

            // The main-quest tables (GameScr.GetNextStepCodeSafe / GetNextStepCode): per quest s,
            // per step, the NPC (bn3) and the map (QuestStepMaps) to go to. They share the outer length, and
            // each inner pair is read interleaved, one byte to each per step.
            screen.GameScr.QuestStepMaps = new sbyte[(screen.GameScr.bn3 = new sbyte[dis.readByte()][]).Length][];
            for (int i = 0; i < screen.GameScr.bn3.Length; i++)
            {
                screen.GameScr.bn3[i] = new sbyte[dis.readByte()];
                screen.GameScr.QuestStepMaps[i] = new sbyte[screen.GameScr.bn3[i].Length];
                for (int j = 0; j < screen.GameScr.bn3[i].Length; j++)
                {
                    screen.GameScr.bn3[i][j] = dis.readByte();
                    screen.GameScr.QuestStepMaps[i][j] = dis.readByte();

                }
            }

            // The count is unsigned here, so up to 255 entries are allowed, and each entry is an
            // 8-byte long.
            screen.GameScr.exps = new long[dis.readUnsignedByte()];
            for (int i = 0; i < screen.GameScr.exps.Length; i++)
            {
                screen.GameScr.exps[i] = dis.readLong();

            }

            // This table and the eight that follow share one layout: a count byte, then that many
            // 4-byte ints. Reordering these blocks would misread every table after the change.
            screen.GameScr.StoneValues = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.StoneValues.Length; i++)
            {
                screen.GameScr.StoneValues[i] = dis.readInt();

            }

            screen.GameScr.ArmorUpgradePoints = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.ArmorUpgradePoints.Length; i++)
            {
                screen.GameScr.ArmorUpgradePoints[i] = dis.readInt();

            }
            screen.GameScr.AccessoryUpgradePoints = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.AccessoryUpgradePoints.Length; i++)
            {
                screen.GameScr.AccessoryUpgradePoints[i] = dis.readInt();

            }
            screen.GameScr.HelmetUpgradePoints = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.HelmetUpgradePoints.Length; i++)
            {
                screen.GameScr.HelmetUpgradePoints[i] = dis.readInt();

            }
            screen.GameScr.StoneCombineCosts = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.StoneCombineCosts.Length; i++)
            {
                screen.GameScr.StoneCombineCosts[i] = dis.readInt();

            }
            screen.GameScr.ArmorUpgradeCosts = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.ArmorUpgradeCosts.Length; i++)
            {
                screen.GameScr.ArmorUpgradeCosts[i] = dis.readInt();

            }
            screen.GameScr.AccessoryUpgradeCosts = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.AccessoryUpgradeCosts.Length; i++)
            {
                screen.GameScr.AccessoryUpgradeCosts[i] = dis.readInt();

            }
            screen.GameScr.HelmetUpgradeCosts = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.HelmetUpgradeCosts.Length; i++)
            {
                screen.GameScr.HelmetUpgradeCosts[i] = dis.readInt();

            }
            screen.GameScr.UpgradeChanceCaps = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.UpgradeChanceCaps.Length; i++)
            {
                screen.GameScr.UpgradeChanceCaps[i] = dis.readInt();

            }
            screen.GameScr.UpgradeBonusGold = new int[dis.readByte()];
            for (int i = 0; i < screen.GameScr.UpgradeBonusGold.Length; i++)
            {
                screen.GameScr.UpgradeBonusGold[i] = dis.readInt();

            }
            // Status-effect templates are last in the stream. Each one reads an id byte, a mode
            // byte, a string and a short icon ID.
            model.StatusEffect.Templates = new Auth.Slot[dis.readByte()];
            for (int i = 0; i < model.StatusEffect.Templates.Length; i++)
            {
                model.StatusEffect.Templates[i] = new Auth.Slot();
                model.StatusEffect.Templates[i].Id = dis.readByte();
                model.StatusEffect.Templates[i].Mode = dis.readByte();
                // This string is read and discarded only to keep the stream aligned for IconId.
                dis.readUTF();
                model.StatusEffect.Templates[i].IconId = dis.readShort();

            }
        }

        /// <summary>
        /// Wraps image decoding so that any failure gives null instead of an exception. A null data
        /// array also gives null, because data.Length throws inside the try. Callers must check the
        /// result for null.
        /// </summary>
        public static Image createImage(byte[] data)
        {
            try
            {
                return Image.createImage(data, 0, data.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The flag is raised before locking, so a later notifyWaitMap knows a waiter exists. The
        /// thread then waits until a pulse arrives or 10000 ms pass, whichever comes first.
        /// </summary>
        public static void waitMap()
        {
            waitMap_Renamed_Field = true;
            lock (waitMapObj)
            {
                try
                {
                    Monitor.Wait(waitMapObj, 10000);
                }
                catch (ThreadInterruptedException)
                {

                }

            }

        }

        /// <summary>
        /// Pulses only when a waiter has raised the flag. PulseAll wakes every thread blocked in
        /// waitMap, and the flag is then cleared for the next map.
        /// </summary>
        public static void notifyWaitMap()
        {
            if (waitMap_Renamed_Field)
            {
                lock (waitMapObj)
                {
                    Monitor.PulseAll(waitMapObj);

                }
                waitMap_Renamed_Field = false;
            }

        }

        /// <summary>
        /// Parses a map-entry message in a fixed order: player position, map transitions, bosses,
        /// parties, NPCs, ground items, then an optional status text and tile labels. It then sets
        /// up the screen and always wakes any waitMap caller.
        /// </summary>
        private static void readMap(Message mss)
        {
            try
            {
                player.Auto.currTATL.removeAllElements();
                player.Auto.hetMP = false;
                player.Auto.hitByTA = false;
                player.Auto.hitByTL = false;
                player.Auto.hitByTT = false;
                player.Char mainCharInfo = player.Char.myChar();
                // x and preX, and y and preY, get the same value, so the character starts on the
                // new map with no leftover movement from the old position.
                short num = mss.reader().readShort();
                mainCharInfo.preX = num;
                mainCharInfo.x = num;
                num = mss.reader().readShort();
                mainCharInfo.preY = num;
                mainCharInfo.y = num;
                sbyte b = mss.reader().readByte();
                for (int i = 0; i < (int)b; i++)
                {
                    Maps.TileMap.chuyenMaps.addElement(new Maps.ChuyenMapInfo(mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort()));
                }
                b = mss.reader().readByte();
                for (int j = 0; j < (int)b; j++)
                {
                    // Sixteen fields are read left to right into the Boss constructor, and the
                    // final false is not read from the stream. boss.id then selects the matching
                    // Boss.infos entry.
                    Maps.Boss boss = new Maps.Boss((sbyte)j, mss.reader().readBoolean(), mss.reader().readBoolean(), mss.reader().readBoolean(), mss.reader().readBoolean(), mss.reader().readBoolean(), mss.reader().readUnsignedByte(), mss.reader().readByte(), mss.reader().readInt(), mss.reader().readUnsignedByte(), mss.reader().readInt(), mss.reader().readShort(), mss.reader().readShort(), mss.reader().readByte(), mss.reader().readByte(), mss.reader().readBoolean(), false);
                    Maps.BossInfo bossInfo = Maps.Boss.infos[(int)boss.id];
                    // Only bosses with a nonzero Tier are spread out. Every third one, j = 0, 3, 6
                    // and so on, faces -1 and the rest face 1. x moves by 10 - j % 20: j=0 gives
                    // +10, j=5 gives +5, j=19 gives -9 and j=25 gives +5, so offsets stay between
                    // -9 and +10.
                    if (bossInfo.Tier != 0)
                    {
                        if (j % 3 == 0)
                        {
                            boss.facing = -1;
                        }
                        else
                        {
                            boss.facing = 1;
                        }
                        boss.x += 10 - (j % 20);
                    }
                    screen.GameScr.bosses.addElement(boss);
                    // bossInfos keeps one entry per distinct info, and only for bosses that are
                    // not big.
                    if (!boss.isBig && !screen.GameScr.bossInfos.contains(bossInfo))
                    {
                        screen.GameScr.bossInfos.addElement(bossInfo);
                    }
                }
                player.Auto.refreshTATL();
                b = mss.reader().readByte();
                for (int k = 0; k < (int)b; k++)
                {
                    screen.GameScr.Parties.addElement(new player.NamedRange(mss.reader().readUTF(), mss.reader().readShort(), mss.reader().readShort()));
                }
                b = mss.reader().readByte();
                for (int l = 0; l < (int)b; l++)
                {
                    screen.GameScr.npcVector.addElement(new player.NonPlayerCharacter(l, mss.reader().readByte(), (int)mss.reader().readShort(), (int)mss.reader().readShort(), mss.reader().readByte()));
                }
                b = mss.reader().readByte();
                for (int m = 0; m < (int)b; m++)
                {
                    // An item is added only if no entry already in itemRoiVector has the same id.
                    // The scan checks every entry even after a match is found.
                    model.ItemRoi itemRoi = new model.ItemRoi(mss.reader().readShort(), mss.reader().readShort(), (int)mss.reader().readShort(), (int)mss.reader().readShort());
                    bool flag = false;
                    for (int n = 0; n < screen.GameScr.itemRoiVector.size(); n++)
                    {
                        if (((model.ItemRoi)screen.GameScr.itemRoiVector.elementAt(n)).id == itemRoi.id)
                        {
                            flag = true;
                        }
                    }
                    if (!flag)
                    {
                        screen.GameScr.itemRoiVector.addElement(itemRoi);
                    }
                }
                screen.GameScr.a(false);
                // The status text has its own try. If the message ends before it, PendingText
                // stays null and StatusText keeps its previous value, and parsing goes on.
                try
                {
                    Maps.TileMap.PendingText = null;
                    Maps.TileMap.StatusText = (Maps.TileMap.PendingText = mss.reader().readUTF());
                }
                catch (Exception)
                {
                }
                try
                {
                    // Labels are cleared first so none carry over from the previous map. Each tile
                    // becomes the key tileY * width + tileX: with a width of 50, tile (3, 2) gives
                    // 103.
                    Maps.TileMap.TileLabels.clear();
                    int count = mss.reader().readUnsignedByte();
                    for (int m = 0; m < count; m++)
                    {
                        int tileX = mss.reader().readUnsignedByte();
                        int tileY = mss.reader().readUnsignedByte();
                        Maps.TileMap.TileLabels.put(tileY * Maps.TileMap.width + tileX, "location");
                    }
                }
                catch (Exception ex)
                {
                    SupportClass.WriteStackTrace(ex);
                }
                Maps.TileMap.LoadTileFlags(Maps.TileMap.MapType);
                mainCharInfo.statusMe = 0;
                mainCharInfo.state = 4;
                screen.GameScr.gI().loadMapScreen();
                Game3.CCanvas.SetBackgroundType((int)Maps.TileMap.SignedState);
                player.Char.isNhanban = false;
                player.Char.isTeleport = false;
                Game3.CCanvas.ClearKeyPressed();
                Game3.CCanvas.ClearKeyHold();
                // The game screen and zone notice are shown only when no multi-map move is under
                // way, or when the move has reached its final map.
                if (!Maps.TileMap.doMoveMap || Maps.TileMap.endMap == Maps.TileMap.mapID)
                {
                    screen.GameScr.gI().show();
                    screen.Notice.Reset();
                    screen.Notice.Show(Maps.TileMap.StatusText, model.CString.zone + " " + Maps.TileMap.SignedCounter, 30);
                    model.PartyMember.RefreshCharacters();
                    Game3.CCanvas.ResetDialogInput();
                }
                Game3.CCanvas.IsPaused = false;
            }
            catch (Exception ex2)
            {
                SupportClass.WriteStackTrace(ex2);
            }
            // Runs after both success and a caught failure, so a thread in waitMap is released
            // without waiting for its 10-second timeout.
            notifyWaitMap();
        }
    }
}
