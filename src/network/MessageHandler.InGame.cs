/*
 * Decodes in-game server messages and applies them to shared client state: the player's own
 * character, other characters found by id, status effects, bag and equipment, mounts, money, NPCs
 * and several name lists. DispatchMessage reads a one-byte command and switches on it. Each case
 * then pulls fields from message.reader() in a fixed order that must match what the sender wrote.
 * Some fields are present only depending on values read earlier, such as a non-empty clan string,
 * an item's kind or an effect's mode. Results go into Char.myChar(), GameScr statics and
 * GameScr.gI(), CCanvas and AutoMNG, and the character load also sends follow-up requests through
 * GameService.
 */
using System;
// using Jars;
using Auth;
using Library;
using Maps;
using model;
using screen;
using player;
using effect;
using Game3;
using Char = player.Char;

namespace network
{
    public sealed partial class MessageHandler : IMessageHandler
    {

        
        /// <summary>
        /// The first byte of the payload selects the case, and every later read consumes the next
        /// field. A case must therefore read exactly the fields its sender wrote, in the same
        /// order, or every following value is misread. Cases end with either return or break, which
        /// behave the same here because nothing follows the switch.
        /// </summary>
        private void DispatchMessage(Message message)
        {

            // One try wraps the whole dispatch. A malformed or short message stops at the failing
            // read, and the outer catch logs it. Anything assigned before the failure stays
            // applied.
            try
            {
                // The command byte is signed, so the handled codes run from -128 upward plus 115.
                // The codes listed just before default, and any unknown code, are accepted without
                // reading any further fields.
                switch (message.reader().readByte())
                {
                    case -128:
                        // Stats for another character: hp and hpmax as ints, then level as an
                        // unsigned byte (0–255). If the id is not among GameScr's characters, the
                        // remaining fields are left unread and the message simply ends.
                        Char levelChar = GameScr.GetCharById(message.reader().readInt());
                        if (levelChar != null)
                        {
                            levelChar.hp = message.reader().readInt();
                            levelChar.hpmax = message.reader().readInt();
                            levelChar.level = message.reader().readUnsignedByte();
                        }

                        return;
                    case -127:
                        // Full load of the own character. The visible-character and itemRoiVector
                        // lists are emptied first, so the scene is rebuilt from later messages.
                        // CurrentPlayer is pointed at myChar before any of its fields are filled.
                        GameScr.charVector.removeAllElements();
                        GameScr.itemRoiVector.removeAllElements();
                        GameScr.CurrentPlayer = Char.myChar();
                        Char.myChar().playerId = message.reader().readInt();
                        Char.myChar().giaToc = message.reader().readUTF();
                        // The ae byte is sent only when the clan string is non-empty. With an
                        // empty giaToc the next byte is already s, so a wrong test here would
                        // shift every field after it.
                        if (!Char.myChar().giaToc.Equals(""))
                        {
                            Char.myChar().ae = message.reader().readByte();
                        }
                        Char.myChar().s = message.reader().readByte();
                        Char.myChar().sex = message.reader().readByte();
                        Char.myChar().bodyPartId = message.reader().readShort();
                        Char.myChar().speed = message.reader().readByte();
                        Char.myChar().name = message.reader().readUTF();
                        Char.myChar().hchien = message.reader().readByte();
                        Char.myChar().fightMode = message.reader().readByte();
                        Char.myChar().hpmax = message.reader().readInt();
                        Char.myChar().hp = message.reader().readInt();
                        Char.myChar().mpmax = message.reader().readInt();
                        Char.myChar().mp = message.reader().readInt();
                        Char.myChar().h = message.reader().readLong();
                        Char.myChar().i = message.reader().readLong();
                        // GameScr.a receives the long just stored in h, together with true. It is
                        // called before the remaining fields are read.
                        GameScr.a(Char.myChar().h, true);
                        Char.myChar().J2_Renamed_Field = message.reader().readShort();
                        Char.myChar().K2_Renamed_Field = message.reader().readShort();
                        // The class byte indexes GameScr.clazzInfos directly. A value outside the
                        // array throws, and the outer catch abandons the rest of the load.
                        Char.myChar().mInfo = GameScr.clazzInfos[(int)message.reader().readByte()];
                        Char.myChar().G = message.reader().readShort();
                        Char.myChar().ab[0] = message.reader().readShort();
                        Char.myChar().ab[1] = message.reader().readShort();
                        Char.myChar().ab[2] = message.reader().readInt();
                        Char.myChar().ab[3] = message.reader().readInt();
                        Char.myChar().H = message.reader().readShort();
                        // Both skill lists are emptied before refilling, but actSkill is not
                        // reset. A skill chosen earlier therefore stays selected, and the loop
                        // fills actSkill only when it is still null.
                        Char.myChar().mySkills.removeAllElements();
                        Char.myChar().myActSkills.removeAllElements();
                        // The count and the loop counter are both signed bytes. A count of zero or
                        // below reads no skill ids, and at most 127 can be read.
                        sbyte skillCount = message.reader().readByte();
                        sbyte i;
                        for (i = 0; i < skillCount; i = (sbyte)(i + 1))
                        {
                            // Each short is a skill id resolved through SkillManager.a. The
                            // resulting Skill is appended to mySkills unconditionally, whatever
                            // its use type.
                            Skill skill = SkillManager.a(message.reader().readShort());
                            if (Char.myChar().actSkill == null)
                            {
                                Char.myChar().actSkill = skill;
                            }
                            Char.myChar().mySkills.addElement(skill);
                            // Only skills with useType 1 to 4 reach myActSkills, and only if lvMax
                            // is 0 or the skill has a level above 0. For example, a skill with
                            // lvMax 5 at level 0 stays in mySkills but is left out of myActSkills.
                            if (skill.info.useType == 1 || skill.info.useType == 4 || skill.info.useType == 2 || skill.info.useType == 3)
                            {
                                if (skill.info.lvMax == 0 || (skill.info.lvMax > 0 && skill.level > 0))
                                {
                                    // For every qualifying skill whose info id is 0,
                                    // SendShortOp41(0) is sent before the skill is added. It can
                                    // be sent more than once if several such skills arrive.
                                    if (skill.info.id == 0)
                                    {
                                        GameService.GetInstance().SendShortOp41((sbyte)0);
                                    }
                                    Char.myChar().myActSkills.addElement(skill);
                                }
                            }
                        }
                        // The lists are sorted after the loop, so their final order does not
                        // depend on the order in which the ids arrived.
                        GameScr.SortSkillsById();
                        // The skill keys and bars saved at the server come back as -30/-65.
                        GameService.GetInstance().SendStringOpMinus65("KSkill");
                        GameService.GetInstance().SendStringOpMinus65("OSkill");
                        GameService.GetInstance().SendStringOpMinus65("CSkill");
                        // The three currency fields arrive as 32-bit ints and are stored into xu,
                        // yen and luong in that order.
                        Char.myChar().xu = message.reader().readInt();
                        Char.myChar().yen = message.reader().readInt();
                        Char.myChar().luong = message.reader().readInt();
                        // The bag size is an unsigned byte, so a bag can have 0 to 255 slots, and
                        // the bag array is replaced outright. The six item counters are zeroed
                        // here so that they total only the items in this load.
                        Char.myChar().bagItems = new Item[message.reader().readUnsignedByte()];
                        GameScr.nMP = 0;
                        GameScr.nHP = 0;
                        GameScr.nTX = 0;
                        GameScr.nTV = 0;
                        GameScr.nTTX = 0;
                        GameScr.nTTV = 0;
                        // The loop runs once per bag slot. Each slot starts with an item id, and
                        // the fields after it vary with that item's info.
                        for (int slot = 0; slot < Char.myChar().bagItems.Length; slot++)
                        {

                            short itemId;
                            // An id of -1 marks an empty slot. Nothing else is sent for it, so the
                            // loop moves straight to the next slot's id.
                            if ((itemId = message.reader().readShort()) == -1)
                            {
                                continue;
                            }
                            // Bag entries get KindCode 3, and their index equals their slot
                            // position.
                            Char.myChar().bagItems[slot] = new Item();
                            Char.myChar().bagItems[slot].KindCode = 3;
                            Char.myChar().bagItems[slot].index = slot;
                            Char.myChar().bagItems[slot].info = ItemManager.Find(itemId);
                            // Bag items carry their own IsPreview flag from the wire. Body and
                            // mount items below always get true instead.
                            Char.myChar().bagItems[slot].IsPreview = message.reader().readBoolean();
                            // The level byte is present only when the item is Eqiup or
                            // IsSpecialGroup, both judged from the ItemManager entry. The wire
                            // layout therefore depends on the client's item table agreeing with
                            // the sender's.
                            if (Char.myChar().bagItems[slot].Eqiup || Char.myChar().bagItems[slot].IsSpecialGroup())
                            {
                                Char.myChar().bagItems[slot].level = message.reader().readByte();
                            }
                            Char.myChar().bagItems[slot].IsLocked = message.reader().readBoolean();
                            // numb is an unsigned short (0–65535) and feeds the running totals
                            // below.
                            Char.myChar().bagItems[slot].numb = message.reader().readUnsignedShort();
                            // Totals by item: kind 16 adds to nHP, kind 17 adds to nMP, and item
                            // indexes 590, 591, 592 and 593 add to nTX, nTV, nTTX and nTTV. For
                            // example, two stacks of kind 16 with numb 5 and 3 give nHP 8.
                            if (Char.myChar().bagItems[slot].info.Kind == 16)
                            {
                                GameScr.nHP += Char.myChar().bagItems[slot].numb;
                            }
                            if (Char.myChar().bagItems[slot].info.Kind == 17)
                            {
                                GameScr.nMP += Char.myChar().bagItems[slot].numb;
                            }
                            if (Char.myChar().bagItems[slot].info.index == 590)
                            {
                                GameScr.nTX += Char.myChar().bagItems[slot].numb;
                            }
                            if (Char.myChar().bagItems[slot].info.index == 591)
                            {
                                GameScr.nTV += Char.myChar().bagItems[slot].numb;
                            }
                            if (Char.myChar().bagItems[slot].info.index == 592)
                            {
                                GameScr.nTTX += Char.myChar().bagItems[slot].numb;
                            }
                            if (Char.myChar().bagItems[slot].info.index == 593)
                            {
                                GameScr.nTTV += Char.myChar().bagItems[slot].numb;
                            }
                            // Item index 340 adds its stack count to FlipTicketCount on the
                            // GameScr instance, while the other totals are static fields.
                            if (Char.myChar().bagItems[slot].info.index == 340)
                            {
                                GameScr.gI().FlipTicketCount += Char.myChar().bagItems[slot].numb;
                            }
                        }
                        // The body array always has 16 slots. Each item is stored at the index
                        // given by its info.Kind, not by loop position, so an item of Kind 2 lands
                        // in itemBodys[2] whichever of the 16 wire entries carried it.
                        Char.myChar().itemBodys = new Item[16];
                        // This inner try keeps an equipment failure local: the error is logged,
                        // and the flags and part ids below are still read from wherever the reader
                        // stopped.
                        try
                        {
                            // k() is called on the own character after the new body array exists
                            // and before any body item is placed into it.
                            Char.myChar().k();
                            for (i = 0; i < Char.myChar().itemBodys.Length; i = (sbyte)(i + 1))
                            {
                                short itemId;
                                if ((itemId = message.reader().readShort()) == -1)
                                {
                                    continue;
                                }
                                ItemInfo bodyInfo = ItemManager.Find(itemId);
                                sbyte id;
                                // Kind is cast to a signed byte and used as the array index. A
                                // Kind of 16 or more throws into the inner catch, which ends the
                                // equipment loop.
                                Char.myChar().itemBodys[id = (sbyte)bodyInfo.Kind] = new Item();
                                Char.myChar().itemBodys[id].index = id;
                                Char.myChar().itemBodys[id].KindCode = 5;
                                Char.myChar().itemBodys[id].info = bodyInfo;
                                Char.myChar().itemBodys[id].IsPreview = true;
                                Char.myChar().itemBodys[id].level = message.reader().readByte();
                                Char.myChar().itemBodys[id].property = message.reader().readByte();
                                // Kinds 1, 2 and 6 set weaponPartId, headPartId and legPartId from
                                // info.Extra. The override ids read after this loop can replace
                                // them.
                                if (id == 1)
                                {
                                    Char.myChar().weaponPartId = Char.myChar().itemBodys[id].info.Extra;
                                }
                                else if (id == 2)
                                {
                                    Char.myChar().headPartId = Char.myChar().itemBodys[id].info.Extra;
                                }
                                else if (id == 6)
                                {
                                    Char.myChar().legPartId = Char.myChar().itemBodys[id].info.Extra;
                                }
                                
                            }
                        }
                        catch (Exception e)
                        {
                            // The stack trace is logged, and the case continues with the two
                            // booleans after the equipment section.
                            SupportClass.WriteStackTrace(e);
                        }
                        // These two booleans are read unconditionally. They decide below whether
                        // g3 or h3 is called.
                        Char.myChar().c_Renamed_Field = message.reader().readBoolean();
                        Char.myChar().bP2 = message.reader().readBoolean();
                        // Four override part ids always follow, in the order body, weapon, head,
                        // leg; a negative value keeps the current part. For example, {-1, 12, -1,
                        // -1} changes only weaponPartId to 12, and bodyPartId keeps the short read
                        // near the start of the load.
                        short[] partIds1 = { message.reader().readShort(), message.reader().readShort(), message.reader().readShort(), message.reader().readShort() };
                        if (partIds1[0] >= 0)
                        {
                            Char.myChar().bodyPartId = partIds1[0];
                        }
                        if (partIds1[1] >= 0)
                        {
                            Char.myChar().weaponPartId = partIds1[1];
                        }
                        if (partIds1[2] >= 0)
                        {
                            Char.myChar().headPartId = partIds1[2];
                        }
                        if (partIds1[3] >= 0)
                        {
                            Char.myChar().legPartId = partIds1[3];
                        }
                        // c_Renamed_Field takes precedence. g3 runs when it is true, h3 runs only
                        // when it is false and bP2 is true, and neither runs when both are false.
                        if (Char.myChar().c_Renamed_Field)
                        {
                            GameScr.g3();
                        }
                        else if (Char.myChar().bP2)
                        {
                            GameScr.h3();
                        }

                        // state is set to 4 only after every other field has been filled.
                        Char.myChar().state = 4;
                        // The auto-sell preference is stored per character under the name followed
                        // by "vci", and any positive stored int turns it on. This must run after
                        // name has been read.
                        GameScr.AutoSellOn = Rms.loadRMSInt(Char.myChar().name + "vci") > 0;
                        return;
                    case -126:
                        // readParam consumes its own leading fields first. The four ab values, the
                        // class byte, H and G follow; here H comes before G, the opposite of the
                        // full load.
                        Char.myChar().readParam(message);
                        Char.myChar().ab[0] = message.reader().readShort();
                        Char.myChar().ab[1] = message.reader().readShort();
                        Char.myChar().ab[2] = message.reader().readInt();
                        Char.myChar().ab[3] = message.reader().readInt();
                        // c(61) is invoked once the ab values are stored and before mInfo is
                        // replaced.
                        Char.myChar().c(61);
                        Char.myChar().mInfo = GameScr.clazzInfos[(int)message.reader().readByte()];
                        Char.myChar().H = message.reader().readShort();
                        Char.myChar().G = message.reader().readShort();
                        Char.myChar().mySkills.removeAllElements();
                        Char.myChar().myActSkills.removeAllElements();
                        // Here both skill lists and actSkill are cleared, and no skills are read
                        // in this case.
                        Char.myChar().actSkill = null;
                        return;
                    case -125:
                        Char.myChar().readParam(message);
                        // hp and mp are restored to their maxima unless the character is in state
                        // 14 or 5. In those two states the current values are kept.
                        if (Char.myChar().state != 14 && Char.myChar().state != 5)
                        {
                            Char.myChar().hp = Char.myChar().hpmax;
                            Char.myChar().mp = Char.myChar().mpmax;
                        }
                        // A failure while reading skills is logged inside this try, so the AutoMNG
                        // notification after it still runs.
                        try
                        {
                            Char.myChar().H = message.reader().readShort();
                            Char.myChar().mySkills.removeAllElements();
                            Char.myChar().myActSkills.removeAllElements();
                            sbyte learnedCount = message.reader().readByte();
                            sbyte i1;
                            for (i1 = 0; i1 < learnedCount; i1 = (sbyte)(i1 + 1))
                            {
                                Skill skill = SkillManager.a(message.reader().readShort());
                                // The first skill fills an empty actSkill. If a later skill has
                                // equal info to the current actSkill, actSkill is switched to that
                                // new object, so the selection survives the reload while pointing
                                // at the refreshed Skill. If nothing matches, the old object stays
                                // selected.
                                if (Char.myChar().actSkill == null)
                                {
                                    Char.myChar().actSkill = skill;
                                }
                                else if (skill.info.Equals(Char.myChar().actSkill.info))
                                {
                                    Char.myChar().actSkill = skill;
                                }
                                Char.myChar().mySkills.addElement(skill);
                                if (skill.info.useType == 1 || skill.info.useType == 4 || skill.info.useType == 2 || skill.info.useType == 3)
                                {
                                    if (skill.info.lvMax == 0 || (skill.info.lvMax > 0 && skill.level > 0))
                                    {
                                        if (skill.info.id == 0)
                                        {
                                            GameService.GetInstance().SendShortOp41((sbyte)0);
                                        }
                                        Char.myChar().myActSkills.addElement(skill);
                                    }
                                }
                            }
                            GameScr.SortSkillsById();
                            // With the character panel open, CursorRow is set to -1 and the soft
                            // keys are rebuilt to match the new skill list.
                            if (GameScr.IsCharPanelOpen)
                            {
                                GameScr.CursorRow = (sbyte)-1;
                                GameScr.gI().UpdateSoftKeys();
                            }
                            // The log line reports how many skills mySkills now holds.
                            SupportClass.WriteLine("LOAD XONG ME LOAD SKILL " + Char.myChar().mySkills.size());
                        }
                        catch (Exception e2)
                        {
                            SupportClass.WriteStackTrace(e2);
                        }
                        
                        // This call sits outside the try, so anything waiting on the skill list is
                        // notified even when reading failed.
                        AutoMNG.notifyWaitSkill();
                        return;
                    case -124:
                        Char.myChar().readParam(message);
                        // After readParam, h is read as a long and passed to GameScr.a exactly as
                        // in the full load. H, G and the four ab values follow.
                        Char.myChar().h = message.reader().readLong();
                        GameScr.a(Char.myChar().h, true);
                        Char.myChar().H = message.reader().readShort();
                        Char.myChar().G = message.reader().readShort();
                        Char.myChar().ab[0] = message.reader().readShort();
                        Char.myChar().ab[1] = message.reader().readShort();
                        Char.myChar().ab[2] = message.reader().readInt();
                        Char.myChar().ab[3] = message.reader().readInt();
                        return;
                    case -123:
                        // The three currencies, hp and mp are all overwritten from ints, followed
                        // by one flag byte.
                        Char.myChar().xu = message.reader().readInt();
                        Char.myChar().yen = message.reader().readInt();
                        Char.myChar().luong = message.reader().readInt();
                        Char.myChar().hp = message.reader().readInt();
                        Char.myChar().mp = message.reader().readInt();
                        // A flag of 1 calls ResetMagicCode and sets maAm. Any other value clears
                        // maAm and calls AutoMNG.notifyMa.
                        if (message.reader().readByte() == 1)
                        {
                            GameScr.gI().ResetMagicCode();
                            Char.myChar().maAm = true;
                        }
                        else
                        {
                            Char.myChar().maAm = false;
                            AutoMNG.notifyMa();
                        }
                        return;
                    case -122:
                        Char.myChar().hp = message.reader().readInt();
                        return;
                    case -121:
                        Char.myChar().mp = message.reader().readInt();
                        return;
                    case -120:
                        SupportClass.WriteLine("PLAYER LOAD ALL");
                        Char fullChar;
                        // ReadPlayerInfo reads the rest of the layout for the found character. If
                        // the id is unknown, those fields stay unread.
                        if ((fullChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            ReadPlayerInfo(fullChar, message);
                        }

                        return;
                    case -119:
                        Char hpChar;
                        if ((hpChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            hpChar.hp = message.reader().readInt();
                            hpChar.hpmax = message.reader().readInt();
                        }

                        return;
                    case -117:
                        Char partChar1;
                        if ((partChar1 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar1.hp = message.reader().readInt();
                            partChar1.hpmax = message.reader().readInt();
                            partChar1.J2_Renamed_Field = message.reader().readShort();
                            partChar1.K2_Renamed_Field = message.reader().readShort();
                            // The part id is stored before it is tested, so -1 itself is kept in
                            // weaponPartId and l() is then called. Case -116 does the same with
                            // headPartId and m(), and case -113 with legPartId and n().
                            if ((partChar1.weaponPartId = message.reader().readShort()) == -1)
                            {
                                partChar1.l();
                            }
                        }

                        return;
                    case -116:
                        Char partChar2;
                        if ((partChar2 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar2.hp = message.reader().readInt();
                            partChar2.hpmax = message.reader().readInt();
                            partChar2.J2_Renamed_Field = message.reader().readShort();
                            partChar2.K2_Renamed_Field = message.reader().readShort();
                            if ((partChar2.headPartId = message.reader().readShort()) == -1)
                            {
                                partChar2.m();
                            }
                        }

                        return;
                    case -113:
                        Char partChar3;
                        if ((partChar3 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar3.hp = message.reader().readInt();
                            partChar3.hpmax = message.reader().readInt();
                            partChar3.J2_Renamed_Field = message.reader().readShort();
                            partChar3.K2_Renamed_Field = message.reader().readShort();
                            if ((partChar3.legPartId = message.reader().readShort()) == -1)
                            {
                                partChar3.n();
                            }
                        }

                        return;
                    case -112:
                        // Same hp, hpmax, J2 and K2 prefix as the part-update cases, but without a
                        // part id.
                        Char posChar;
                        if ((posChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            posChar.hp = message.reader().readInt();
                            posChar.hpmax = message.reader().readInt();
                            posChar.J2_Renamed_Field = message.reader().readShort();
                            posChar.K2_Renamed_Field = message.reader().readShort();
                        }

                        return;
                    case -111:
                        Char hpOnlyChar;
                        if ((hpOnlyChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            hpOnlyChar.hp = message.reader().readInt();
                        }

                        return;
                    case -110:
                        Char reviveChar;
                        if ((reviveChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            reviveChar.hp = message.reader().readInt();
                            reviveChar.hpmax = message.reader().readInt();
                            // x and destX receive the same short, and so do y and destY, so the
                            // current and target positions agree at once.
                            reviveChar.x = (reviveChar.destX = message.reader().readShort());
                            reviveChar.y = (reviveChar.destY = message.reader().readShort());
                            // The character is set to state 1, and effect 20 is attached to it
                            // with SpawnFollowing.
                            reviveChar.state = (sbyte)1;
                            MoveEffect.SpawnFollowing(20, reviveChar, 2);
                        }

                        return;
                    case -109:
                        Char.myChar().readParam(message);
                        // Same hp and mp restore rule as case -125, with the same exceptions for
                        // states 14 and 5.
                        if (Char.myChar().state != 14 && Char.myChar().state != 5)
                        {
                            Char.myChar().hp = Char.myChar().hpmax;
                            Char.myChar().mp = Char.myChar().mpmax;
                        }
                        Char.myChar().G = message.reader().readShort();
                        Char.myChar().ab[0] = message.reader().readShort();
                        Char.myChar().ab[1] = message.reader().readShort();
                        Char.myChar().ab[2] = message.reader().readInt();
                        Char.myChar().ab[3] = message.reader().readInt();
                        // Anything waiting on this update is notified through AutoMNG only after G
                        // and the four ab values are stored.
                        AutoMNG.notifyWaitTN();
                        return;
                    case -107:
                        Char.myChar().bagSort();
                        return;
                    case -106:
                        Char.myChar().boxSort();
                        return;
                    case -105:
                        // A deposit moves the amount from xu to xuGui, widened to long. For
                        // example, xu 5000, xuGui 0 and a deposit of 1200 leave 3800 and 1200.
                        int deposit = message.reader().readInt();
                        Char.myChar().xu -= (long)deposit;
                        Char.myChar().xuGui += (long)deposit;
                        return;
                    case -104:
                        // A withdrawal is the reverse move, from xuGui back to xu.
                        int withdrawal = message.reader().readInt();
                        Char.myChar().xuGui -= (long)withdrawal;
                        Char.myChar().xu += (long)withdrawal;
                        return;
                    case -102:
                        // The bag slot named by the byte is emptied first. The skill named by the
                        // following short is then added, using the same use-type and level filter
                        // as the full load.
                        Char.myChar().bagItems[(int)message.reader().readByte()] = null;
                        Skill newSkill = SkillManager.a(message.reader().readShort());
                        Char.myChar().mySkills.addElement(newSkill);
                        if (newSkill.info.useType == 1 || newSkill.info.useType == 4 || newSkill.info.useType == 2 || newSkill.info.useType == 3)
                        {
                            if (newSkill.info.lvMax == 0 || (newSkill.info.lvMax > 0 && newSkill.level > 0))
                            {
                                if (newSkill.info.id == 0)
                                {
                                    GameService.GetInstance().SendShortOp41((sbyte)0);
                                }
                                Char.myChar().myActSkills.addElement(newSkill);
                            }
                        }
                        GameScr.gI();
                        GameScr.SortSkillsById();
                        // After sorting, GameScr.gI().a receives the new skill and the soft keys
                        // are rebuilt. actSkill is not changed here.
                        GameScr.gI().a(newSkill);
                        GameScr.gI().UpdateSoftKeys();
                        ScrollBanner.Show(CString.gZ + " " + newSkill.info.name);
                        break;
                    case -101:
                        // Arguments are evaluated left to right, which fixes the wire order:
                        // template byte, an int subtracted from the current time, another int, and
                        // a short. The constant is the .NET tick count at the Unix epoch, and
                        // dividing by 10000 and then 1000 turns ticks into whole seconds. For
                        // example, at 1,000,000 seconds since the epoch an int of 30 gives
                        // 999,970. DateTime.Now is local time.
                        StatusEffect status = new StatusEffect(message.reader().readByte(), (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L - message.reader().readInt()), message.reader().readInt(), message.reader().readShort());
                        Char.myChar().statusEffects.addElement(status);
                        // Mode 7 adds the effect's Slot to knNe. Cases -100 and -99 subtract it
                        // again.
                        if (status.Template.Mode == 7)
                        {
                            Char.myChar().knNe += status.Slot;
                        }
                        else if (status.Template.Mode != 12 && status.Template.Mode != 11)
                        {
                            // Only modes 14, 2 and 3 carry an x,y position after the effect
                            // fields, so the reads here must follow the mode. Held and pressed
                            // keys are cleared before that position is applied.
                            if (status.Template.Mode == 14)
                            {
                                CCanvas.ClearKeyHold();
                                CCanvas.ClearKeyPressed();
                                Char.myChar().x = message.reader().readShort();
                                Char.myChar().y = message.reader().readShort();
                                Char.myChar().state = 1;
                                Char.myChar().bD2 = true;
                                MoveEffect.SpawnTimed(76, Char.myChar(), status.Seconds);
                            }
                            else if (status.Template.Mode == 1)
                            {
                                MoveEffect.SpawnTimed(48, Char.myChar(), status.Seconds);
                            }
                            else if (status.Template.Mode == 2)
                            {
                                CCanvas.ClearKeyHold();
                                CCanvas.ClearKeyPressed();
                                Char.myChar().x = message.reader().readShort();
                                Char.myChar().y = message.reader().readShort();
                                Char.myChar().state = 1;
                                Char.myChar().bD2 = true;
                                Char.myChar().bE2 = true;
                            }
                            else if (status.Template.Mode == 3)
                            {
                                CCanvas.ClearKeyHold();
                                CCanvas.ClearKeyPressed();
                                Char.myChar().x = message.reader().readShort();
                                Char.myChar().y = message.reader().readShort();
                                Char.myChar().state = 1;
                                // Mode 3 sets Char.w2, which is static and so shared by all
                                // characters, not a field of myChar.
                                Char.w2 = true;
                                MoveEffect.SpawnTimed(43, Char.myChar(), status.Seconds);
                            }

                        }
                        else
                        {
                            // Modes 11 and 12 make the own character invisible and play effect 60
                            // at its current position.
                            Char.myChar().invisible = true;
                            effect.MoveEffect.moveEff((sbyte)60, Char.myChar().x, Char.myChar().y, (sbyte)1);
                        }
                        break;
                    case -100:
                        // The byte indexes StatusEffect.Templates. The search matches on Mode, not
                        // Id, so an effect of the same mode is replaced by this template.
                        Slot template = StatusEffect.Templates[(int)message.reader().readByte()];
                        for (int i2 = 0; i2 < Char.myChar().statusEffects.size(); i2++)
                        {
                            StatusEffect active;
                            // Only the first effect with a matching mode is updated, because both
                            // branches break. If none matches, the time, duration and Slot fields
                            // are left unread.
                            if ((active = Char.myChar().statusEffects.elementAt(i2)).Template.Mode == template.Mode)
                            {
                                if (active.Template.Mode == 7)
                                {
                                    Char.myChar().knNe -= active.Slot;
                                }
                                // For mode 7, the old Slot leaves knNe before the new one is
                                // added. For example, old 10 and new 15 change knNe by +5.
                                active.Template = template;
                                // The start moment uses the same seconds-since-epoch conversion as
                                // case -101.
                                active.Amount = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L - message.reader().readInt());
                                // The duration arrives in milliseconds and is truncated to whole
                                // seconds, so 15500 becomes 15.
                                active.Seconds = message.reader().readInt() / 1000;
                                active.Slot = message.reader().readShort();
                                if (active.Template.Mode == 7)
                                {
                                    Char.myChar().knNe += active.Slot;
                                    break;
                                }
                                break;
                            }
                        }
                        // ClearState runs whenever the character panel is closed, whether or not
                        // an effect matched.
                        if (!GameScr.IsCharPanelOpen)
                        {
                            GameScr.gI().ClearState();
                        }

                        break;
                    case -99:
                        sbyte myEffectId;
                        // Effects are removed by template Id, not by mode.
                        myEffectId = message.reader().readByte();
                        status = null;
                        // The first effect with that Id is removed, and knNe is reduced first if
                        // it is a mode-7 effect.
                        for (int i3 = 0; i3 < Char.myChar().statusEffects.size(); i3++)
                        {
                            if ((status = Char.myChar().statusEffects.elementAt(i3)).Template.Id == myEffectId)
                            {
                                if (status.Template.Mode == 7)
                                {
                                    Char.myChar().knNe -= status.Slot;
                                }
                                Char.myChar().statusEffects.removeElementAt(i3);
                                break;
                            }
                        }
                        // Trailing fields depend on the removed effect's mode. Modes 0 and 12 send
                        // hp and mp, modes 4, 13 and 17 send hp, and mode 23 sends hp and hpmax.
                        // Modes 11, 14, 2 and 3 send nothing and only reset their flags.
                        if (status.Template.Mode != 0 && status.Template.Mode != 12)
                        {
                            if (status.Template.Mode != 4 && status.Template.Mode != 13 && status.Template.Mode != 17)
                            {
                                if (status.Template.Mode == 23)
                                {
                                    Char.myChar().hp = message.reader().readInt();
                                    Char.myChar().hpmax = message.reader().readInt();
                                }
                                else if (status.Template.Mode == 11)
                                {
                                    Char.myChar().invisible = false;
                                    effect.MoveEffect.moveEff((sbyte)60, Char.myChar().x, Char.myChar().y, (sbyte)1);
                                }
                                else if (status.Template.Mode == 14)
                                {
                                    Char.myChar().bD2 = false;
                                }
                                else if (status.Template.Mode == 2)
                                {
                                    Char.myChar().bD2 = false;
                                    Char.myChar().bE2 = false;
                                    // Effect 77 is placed 9 units above the character's position.
                                    effect.MoveEffect.moveEff((sbyte)77, Char.myChar().x, Char.myChar().y - 9, (sbyte)1);
                                }
                                else if (status.Template.Mode == 3)
                                {
                                    Char.w2 = false;
                                }
                            }
                            else
                            {
                                Char.myChar().hp = message.reader().readInt();
                            }
                        }
                        else
                        {
                            Char.myChar().hp = message.reader().readInt();
                            Char.myChar().mp = message.reader().readInt();
                            if (status.Template.Mode == 0)
                            {
                                // Mode 0 shows the CString.fR banner after hp and mp are read.
                                ScrollBanner.Show(CString.fR);
                            }
                            else if (status.Template.Mode == 12)
                            {
                                Char.myChar().invisible = false;
                                effect.MoveEffect.moveEff((sbyte)60, Char.myChar().x, Char.myChar().y, (sbyte)1);
                            }
                        }
                        break;
                    case -98:
                        // This catch is empty, so a failure in this case is dropped without being
                        // logged, unlike at the outer catch.
                        try
                        {
                            Char effectChar;
                            if ((effectChar = GameScr.GetCharById(message.reader().readInt())) != null)
                            {
                                // Same argument order and time conversion as case -101, but the
                                // new effect is added to another character's list.
                                status = new StatusEffect(message.reader().readByte(), (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L - message.reader().readInt()), message.reader().readInt(), message.reader().readShort());
                                effectChar.statusEffects.addElement(status);
                                if (status.Template.Mode != 12 && status.Template.Mode != 11)
                                {
                                    if (status.Template.Mode == 14)
                                    {
                                        // For other characters, destX and destY are set along with
                                        // x and y, and no key state is cleared.
                                        effectChar.x = (effectChar.destX = message.reader().readShort());
                                        effectChar.y = (effectChar.destY = message.reader().readShort());
                                        effectChar.state = (sbyte)1;
                                        effect.MoveEffect.SpawnTimed(76, effectChar, status.Seconds);
                                    }
                                    else if (status.Template.Mode == 1)
                                    {
                                        effect.MoveEffect.SpawnTimed(48, effectChar, status.Seconds);
                                    }
                                    else if (status.Template.Mode == 2)
                                    {
                                        effectChar.x = (effectChar.destX = message.reader().readShort());
                                        effectChar.y = (effectChar.destY = message.reader().readShort());
                                        effectChar.state = (sbyte)1;
                                        // Mode 2 on another character sets only bE2. The
                                        // own-character path also sets bD2.
                                        effectChar.bE2 = true;
                                    }
                                    else if (status.Template.Mode == 3)
                                    {
                                        effectChar.x = (effectChar.destX = message.reader().readShort());
                                        effectChar.y = (effectChar.destY = message.reader().readShort());
                                        effectChar.state = (sbyte)1;
                                        effect.MoveEffect.SpawnTimed(43, effectChar, status.Seconds);
                                    }
                                }
                                else
                                {
                                    // Modes 11 and 12 hide the other character and play effect 60
                                    // where it stands.
                                    effectChar.invisible = true;
                                    effect.MoveEffect.moveEff((sbyte)60, effectChar.x, effectChar.y, (sbyte)1);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case -97:
                        try
                        {
                            Char effectUpdateChar;
                            if ((effectUpdateChar = GameScr.GetCharById(message.reader().readInt())) != null)
                            {
                                Slot newTemplate = StatusEffect.Templates[(int)message.reader().readByte()];
                                // The first entry of that character's list is always the one
                                // overwritten, whichever effect it is. An empty list throws into
                                // the empty catch.
                                status = effectUpdateChar.statusEffects.elementAt(0);
                                status.Template = newTemplate;
                                status.Amount = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L - message.reader().readInt());
                                // The duration is in milliseconds and is truncated to whole
                                // seconds, as in case -100.
                                status.Seconds = message.reader().readInt() / 1000;
                                status.Slot = message.reader().readShort();
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case -96:
                        Char effectEndChar;
                        sbyte effectId;
                        if ((effectEndChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            effectId = message.reader().readByte();
                            status = null;
                            // The first effect whose template Id matches is removed. status is
                            // null only when the list was empty, and in that case no trailing
                            // fields are read.
                            for (int i4 = 0; i4 < effectEndChar.statusEffects.size(); i4++)
                            {
                                if ((status = effectEndChar.statusEffects.elementAt(i4)).Template.Id == effectId)
                                {
                                    effectEndChar.statusEffects.removeElementAt(i4);
                                    break;
                                }
                            }
                            // The trailing fields follow the same mode rules as case -99, except
                            // that mode 11 also carries a position here.
                            if (status != null)
                            {
                                if (status.Template.Mode == 0)
                                {
                                    effectEndChar.hp = message.reader().readInt();
                                    effectEndChar.mp = message.reader().readInt();
                                }
                                else if (status.Template.Mode == 11)
                                {
                                    // The mode-11 position is read as unsigned shorts (0–65535),
                                    // unlike the signed shorts used for positions elsewhere.
                                    effectEndChar.x = (effectEndChar.destX = message.reader().readUnsignedShort());
                                    effectEndChar.y = (effectEndChar.destY = message.reader().readUnsignedShort());
                                    effectEndChar.invisible = false;
                                    MoveEffect.moveEff((sbyte)60, effectEndChar.x, effectEndChar.y, (sbyte)1);
                                }
                                else if (status.Template.Mode == 12)
                                {
                                    effectEndChar.hp = message.reader().readInt();
                                    effectEndChar.mp = message.reader().readInt();
                                    effectEndChar.invisible = false;
                                    MoveEffect.moveEff((sbyte)60, effectEndChar.x, effectEndChar.y, (sbyte)1);
                                }
                                else if (status.Template.Mode != 4 && status.Template.Mode != 13 && status.Template.Mode != 17)
                                {
                                    if (status.Template.Mode == 23)
                                    {
                                        effectEndChar.hp = message.reader().readInt();
                                        effectEndChar.hpmax = message.reader().readInt();
                                    }
                                    else if (status.Template.Mode == 2)
                                    {
                                        effectEndChar.bE2 = false;
                                        MoveEffect.moveEff((sbyte)77, effectEndChar.x, effectEndChar.y - 9, (sbyte)1);
                                    }
                                }
                                else
                                {
                                    effectEndChar.hp = message.reader().readInt();
                                }

                            }

                        }

                        break;
                    case -95:
                        // The remaining-time value is stored as an int taken from the wire.
                        GameScr.gI().TimeLeftSeconds = message.reader().readInt();
                        // The start moment is stored as whole seconds since the epoch, using the
                        // same tick conversion and cast to int.
                        GameScr.gI().TimeLeftStart = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L);
                        return;
                    case -94:
                        sbyte npcIndex;
                        npcIndex = message.reader().readByte();
                        // The byte indexes npcVector directly, so it must be a valid position in
                        // that list.
                        NonPlayerCharacter npc = GameScr.npcVector.elementAt(npcIndex);
                        npc.state = message.reader().readByte();
                        // An NPC whose info id is 31 entering state 15 also gets an effect added
                        // at its position.
                        if (npc.myInfo.id == 31 && npc.state == 15)
                        {
                            GameScr.AddEffect(npc.x, npc.y);
                        }
                        return;
                    case -92:
                        Char typeChar;
                        int typeCharId;
                        // The own id is served by myChar directly, without a lookup. Any other id
                        // goes through GetCharById and is skipped if not found.
                        if ((typeCharId = message.reader().readInt()) == Char.myChar().playerId)
                        {
                            typeChar = Char.myChar();
                        }
                        else
                        {
                            typeChar = GameScr.GetCharById((int)typeCharId);
                        }
                        if (typeChar != null)
                        {
                            typeChar.fightMode = message.reader().readByte();
                        }
                        break;
                    case -91:
                        // The bag grows by copying the old slots into a new array whose size is an
                        // unsigned byte. The new size must be at least the old length. For
                        // example, growing from 30 to 36 keeps slots 0–29 and leaves 30–35 null.
                        Item[] enlarged = new Item[message.reader().readUnsignedByte()];
                        for (int i5 = 0; i5 < Char.myChar().bagItems.Length; i5++)
                        {
                            enlarged[i5] = Char.myChar().bagItems[i5];
                        }
                        Char.myChar().bagItems = enlarged;
                        // After the copy, the slot named by the next byte is emptied, and the
                        // banner then shows the new bag length.
                        Char.myChar().bagItems[message.reader().readUnsignedByte()] = null;
                        ScrollBanner.Show(CString.bL + " " + Char.myChar().bagItems.Length + " " + CString.cf);
                        break;
                    case -90:
                        // Only the first NPC in state 15 is set back to state 1.
                        for (int i6 = 0; i6 < GameScr.npcVector.size(); i6++)
                        {
                            NonPlayerCharacter shopNpc;
                            if ((shopNpc = GameScr.npcVector.elementAt(i6)).state == 15)
                            {
                                shopNpc.state = 1;
                                break;
                            }
                        }
                        sbyte shopResult;
                        // Result 1 shows the CString.bM banner, result 2 shows CString.bN, and any
                        // other value shows nothing.
                        if ((shopResult = message.reader().readByte()) == 1)
                        {
                            ScrollBanner.ShowWithFont(CString.bM, 20, mFont.Tahoma7Yellow);
                        }
                        else if (shopResult == 2)
                        {
                            ScrollBanner.ShowWithFont(CString.bN, 20, mFont.Tahoma7Yellow);
                        }
                        break;
                    case -89:
                        // The pause is lifted before the text is read. A failed read is ignored,
                        // and the notice and dialog resets still run.
                        CCanvas.IsPaused = false;
                        try
                        {
                            ScrollBanner.ShowWithFont(message.reader().readUTF(), 20, mFont.Tahoma7Yellow);
                        }
                        catch (Exception)
                        {
                        }
                        // Notice.Reset and ResetDialogInput run after the banner, whether or not
                        // the text was read.
                        Notice.Reset();
                        CCanvas.ResetDialogInput();
                        break;
                    case -87:
                        sbyte selected;
                        selected = message.reader().readByte();
                        // The byte indexes GameScr.BagItems, and that entry swaps places with
                        // entry 0. For example, selecting 2 in [A, B, C] gives [C, B, A].
                        PartyMember chosen = GameScr.BagItems.elementAt(selected);
                        // Entry 0 is written into the selected position before the chosen entry is
                        // written into position 0, so neither entry is lost.
                        GameScr.BagItems.setElementAt(GameScr.BagItems.elementAt(0), (int)selected);
                        GameScr.BagItems.setElementAt(chosen, 0);
                        GameScr.gI().RefreshTradeCommands();
                        ScrollBanner.ShowWithFont(chosen.Name + CString.gs, 20, mFont.Tahoma7Yellow);
                        return;
                    case -86:
                        GameScr.BagItems.removeAllElements();
                        GameScr.gI().RefreshTradeCommands();
                        ScrollBanner.ShowWithFont(CString.gt, 20, mFont.Tahoma7Yellow);
                        return;
                    case -85:
                        GameScr.PendingInvites.removeAllElements();
                        try
                        {
                            // No count is sent. Name and byte pairs are read until the reader
                            // throws at the end of the payload, so the catch is the normal exit.
                            for (; ; )
                            {
                                // Both reads complete before NamedCode is constructed, so a read
                                // that fails midway never adds a partial entry.
                                GameScr.PendingInvites.addElement(new NamedCode(message.reader().readUTF(), message.reader().readByte()));
                            }
                        }
                        catch (Exception)
                        {
                            // Once reading ends, every entry of PendingRequests is appended, and
                            // the combined list is sorted with SortCandidates(0).
                            for (int i7 = 0; i7 < GameScr.PendingRequests.size(); i7++)
                            {
                                GameScr.PendingInvites.addElement(GameScr.PendingRequests.elementAt(i7));
                            }
                            GameScr.gI();
                            GameScr.SortCandidates(0);
                        }
                        break;
                    case -84:
                        GameScr.Records.removeAllElements();
                        try
                        {
                            for (; ; )
                            {
                                // Same read-until-exhausted pattern as case -85, filling Records.
                                // The list is then sorted with SortCandidates(1).
                                GameScr.Records.addElement(new NamedCode(message.reader().readUTF(), message.reader().readByte()));
                            }
                        }
                        catch (Exception)
                        {
                            GameScr.gI();
                            GameScr.SortCandidates(1);
                        }
                        break;
                    case -83:
                        string inviteName;
                        inviteName = message.reader().readUTF();
                        // Only the first invite whose name matches is removed. RemoveEntryByName
                        // is also called for that name, and the cursor goes back to row 0.
                        for (int i8 = 0; i8 < GameScr.PendingInvites.size(); i8++)
                        {
                            if (((NamedCode)GameScr.PendingInvites.elementAt(i8)).Name.Equals(inviteName))
                            {
                                GameScr.CursorRow = (sbyte)0;
                                GameScr.PendingInvites.removeElementAt(i8);
                                GameScr.gI();
                                GameScr.RemoveEntryByName(inviteName);
                                break;
                            }
                        }
                        // When the friend list is open, it is re-sorted and both the cursor and
                        // the scroller are reset.
                        if (GameScr.IsFriendListOpen)
                        {
                            GameScr.gI();
                            GameScr.SortCandidates(0);
                            GameScr.CursorRow = (sbyte)0;
                            GameScr.Scroller.Reset();
                        }
                        break;
                    case -82:
                        string recordName;
                        recordName = message.reader().readUTF();
                        // The first record whose name matches is removed, and Records is re-sorted
                        // whether or not a match was found.
                        for (int i9 = 0; i9 < GameScr.Records.size(); i9++)
                        {
                            if (((NamedCode)GameScr.Records.elementAt(i9)).Name.Equals(recordName))
                            {
                                GameScr.CursorRow = (sbyte)0;
                                GameScr.Records.removeElementAt(i9);
                                break;
                            }
                        }
                        GameScr.gI();
                        GameScr.SortCandidates(1);
                        break;
                    case -81:
                        Char.myChar().hchien = message.reader().readByte();
                        // actChar is cleared whenever hchien changes.
                        Char.myChar().actChar = null;
                        break;
                    case -80:
                        Char.myChar().itemBodys[(int)message.reader().readByte()] = null;
                        break;
                    case -78:
                        // The effect id is read as a short and played once at the own character's
                        // position.
                        effect.MoveEffect.moveEff(message.reader().readShort(), Char.myChar().x, Char.myChar().y, (sbyte)1);
                        break;
                    case -77:
                        try
                        {
                            // NearbyPlayers is emptied first. Entries of byte, byte, string and
                            // byte are then read until the payload runs out.
                            GameScr.NearbyPlayers.removeAllElements();
                            for (; ; )
                            {
                                // The catch that ends the loop also calls RefreshPartyCommands, so
                                // the party commands are rebuilt every time this case runs.
                                GameScr.NearbyPlayers.addElement(new PartyMember(message.reader().readByte(), message.reader().readByte(), message.reader().readUTF(), message.reader().readByte()));
                            }
                        }
                        catch (Exception)
                        {
                            GameScr.gI().RefreshPartyCommands();
                        }
                        break;
                    case -76:
                        // This sets IsNew on the first BagItems entry. An empty list throws to the
                        // outer catch.
                        GameScr.BagItems.firstElement().IsNew = message.reader().readBoolean();
                        return;
                    case -75:
                        Char.myChar().boxItems[(int)message.reader().readByte()] = null;
                        break;
                    case -74:
                        Notice.ShowText(message.reader().readUTF());
                        break;
                    case -73:
                        // Boss.getBoss receives an unsigned byte, and effect 67 is played at the
                        // boss's position.
                        Boss boss = Boss.getBoss(message.reader().readUnsignedByte());
                        effect.MoveEffect.moveEff((sbyte)67, boss.x, boss.y, (sbyte)1);
                        break;
                    case -72:
                        Char.myChar().luong = message.reader().readInt();
                        break;
                    case -71:
                        int goldGain;
                        goldGain = message.reader().readInt();
                        Char.myChar().luong += (long)goldGain;
                        // The gain label is drawn 10 units above the top of the body. For example,
                        // with y 200 and bodyHeight 50 it appears at 140.
                        GameScr.AddLabel("+" + goldGain, Char.myChar().x, Char.myChar().y - Char.myChar().bodyHeight - 10, (sbyte)0, (sbyte)-2, (sbyte)6);
                        ScrollBanner.ShowWithFont(CString.eH + " " + goldGain + " " + CString.dk, 20, mFont.Tahoma7Yellow);
                        break;
                    case -70:
                        break;
                    case -69:
                        // The flag byte is sent only when the mount id is above 0. In that case a
                        // Boss is built 40 units above the character and set to state 5; otherwise
                        // thuCuoi is cleared.
                        int mountId = message.reader().readByte();
                        if (mountId > 0)
                        {
                            sbyte mountFlag = message.reader().readByte();
                            short s3 = (short)Char.myChar().x;
                            short s4 = (short)(Char.myChar().y - 40);
                            // This Boss is built the same way for the own mount and for other
                            // characters' mounts.
                            Char.myChar().thuCuoi = new Boss(-1, false, false, false, false, false, mountId, (sbyte)1, 0, 0, 0, s3, s4, (sbyte)4, 0, mountFlag != 0, false);
                            Char.myChar().thuCuoi.state = 5;
                        }
                        else
                        {
                            Char.myChar().thuCuoi = null;
                        }

                        break;
                    case -68:
                        Char mountChar;
                        if ((mountChar = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            // For other characters the mount id is an unsigned byte, and the flag
                            // is always read, even when the mount is being removed.
                            short s5 = (short)message.reader().readUnsignedByte();
                            sbyte mountFlag;
                            mountFlag = message.reader().readByte();
                            if (s5 > 0)
                            {
                                short s6 = (short)mountChar.x;
                                short s7 = (short)(mountChar.y - 40);
                                mountChar.thuCuoi = new Boss(-1, false, false, false, false, false, s5, (sbyte)1, 0, 0, 0, s6, s7, (sbyte)4, 0, mountFlag != 0, false);
                                mountChar.thuCuoi.state = 5;
                            }
                            else
                            {
                                mountChar.thuCuoi = null;
                            }
                        }

                        break;
                    case -65:
                        // A named block of data: a string name, an int length, then that many
                        // bytes, then one trailing byte.
                        string fileName = message.reader().readUTF();
                        byte[] data;
                        // A length of 0 turns data into null, so the handlers below receive null
                        // when there is no stored content.
                        message.reader().read(data = new byte[message.reader().readInt()], 0, data.Length);
                        if (data.Length == 0)
                        {
                            data = null;
                        }

                        try
                        {
                            // The trailing byte is discarded. If reading it fails, the failure is
                            // logged and dispatch still continues.
                            message.reader().readByte();
                        }
                        catch (Exception localException22)
                        {
                            SupportClass.WriteStackTrace(localException22);
                        }

                        // The name selects the GameScr handler: KSkill goes to b, OSkill to a and
                        // CSkill to c, matching the three requests sent during the full load. Any
                        // other name is ignored.
                        if (fileName.Equals("KSkill"))
                        {
                            GameScr.gI().b(data);
                        }
                        else if (fileName.Equals("OSkill"))
                        {
                            GameScr.gI().a(data);
                        }
                        else if (fileName.Equals("CSkill"))
                        {
                            GameScr.gI().c(data);
                        }
                        break;
                    case -64:
                        Char partChar0;
                        if ((partChar0 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar0.hp = message.reader().readInt();
                            partChar0.hpmax = message.reader().readInt();
                            partChar0.J2_Renamed_Field = message.reader().readShort();
                            partChar0.K2_Renamed_Field = message.reader().readShort();
                            partChar0.bodyPartId = message.reader().readShort();
                        }
                        break;
                    case -63:
                        int inviterId;
                        Char inviteChar;
                        // The inviter id is kept in its own variable because the dialog needs it
                        // after the lookup.
                        if ((inviteChar = GameScr.GetCharById(
                            inviterId = message.reader().readInt())) != null)
                        {
                            // The dialog text is the inviter's name plus CString.fp formatted with
                            // the received string. The inviter id goes to ShowAcceptDialog
                            // together with the codes 88830 and 88811.
                            CCanvas.ShowAcceptDialog(inviteChar.name + " " + CString
                                .getString(CString.fp, message.reader().readUTF()), 88830, inviterId, 88811, null);
                        }

                        break;
                    case -62:
                        Char clanChar;
                        int clanCharId;
                        // When the id is the own character's, c(21) is called after the clan name
                        // and ae are stored.
                        if ((clanCharId = message.reader().readInt()) == Char.myChar().playerId)
                        {
                            Char.myChar().giaToc = message.reader().readUTF();
                            Char.myChar().ae = message.reader().readByte();
                            Char.myChar().c(21);
                        }
                        else
                        {
                            clanChar = GameScr.GetCharById(clanCharId);
                            clanChar.giaToc = message.reader().readUTF();
                            clanChar.ae = message.reader().readByte();
                        }
                        break;
                    case -61:
                        // The requester id is read only while AutoSellOn is set. Otherwise the
                        // rest of the message is left unread.
                        if (GameScr.AutoSellOn)
                        {
                            int requesterId;
                            Char requestChar;
                            if ((requestChar = GameScr.GetCharById(requesterId = message.reader().readInt())) != null)
                            {
                                CCanvas.ShowAcceptDialog(requestChar.name + " " + CString.fq, 88831, requesterId, 88811, null);
                            }

                        }

                        break;
                    case -59:
                        int hpCharId;
                        Char hpMaxChar;
                        // The own id is served by myChar directly, and any other id goes through
                        // GetCharById.
                        if ((hpCharId = message.reader().readInt()) == Char.myChar().playerId)
                        {
                            hpMaxChar = Char.myChar();
                        }
                        else
                        {
                            hpMaxChar = GameScr.GetCharById(hpCharId);
                        }
                        hpMaxChar.hp = message.reader().readInt();
                        hpMaxChar.hpmax = message.reader().readInt();
                        break;
                    case -58:
                        GameScr.gI().ClearState();
                        CCanvas.FlashTimer = 70;
                        CCanvas.IsFlashing = true;
                        // The flash is set to 70 here, against 40 in case -57. Effect 119 is
                        // placed at ButtonBaseX and HalfScreenHeight plus the camera offsets,
                        // which turns a screen point into a world position.
                        effect.MoveEffect.moveEff((sbyte)119, GameScr.ButtonBaseX + GameScr.CameraX, GameScr.HalfScreenHeight + GameScr.CameraY, (sbyte)1);
                        break;
                    case -57:
                        CCanvas.FlashTimer = 40;
                        CCanvas.IsFlashing = true;
                        break;
                    case -56:
                        Char partChar4;
                        if ((partChar4 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar4.hp = message.reader().readInt();
                            partChar4.hpmax = message.reader().readInt();
                            // The unsigned short is cast to short, so values above 32767 wrap to
                            // negative; for example, 40000 becomes -25536.
                            partChar4.bs2 = (short)message.reader().readUnsignedShort();
                        }
                        break;
                    case -55:
                        Char partChar5;
                        if ((partChar5 = GameScr.GetCharById(message.reader().readInt())) != null)
                        {
                            partChar5.hp = message.reader().readInt();
                            partChar5.hpmax = message.reader().readInt();
                            // Same wrap as case -56, stored in bt2 instead of bs2.
                            partChar5.bt2 = (short)message.reader().readUnsignedShort();
                        }
                        break;
                    case -54:
                        int equipCharId = message.reader().readInt();
                        Char equipChar;
                        if (Char.myChar().playerId == equipCharId)
                        {
                            equipChar = Char.myChar();
                        }
                        else
                        {
                            equipChar = GameScr.GetCharById(equipCharId);
                        }
                        if (equipChar != null)
                        {
                            // A fresh five-slot array is created and all three flags are cleared
                            // before reading. A character with nothing matching in slot 4
                            // therefore ends with every flag false.
                            equipChar.mountItems = new Item[5];
                            equipChar.X2_Renamed_Field = equipChar.W2 = equipChar.Y2 = false;
                            for (int slotIndex = 0; slotIndex < equipChar.mountItems.Length; slotIndex++)
                            {
                                short itemId;
                                if ((itemId = message.reader().readShort()) == -1)
                                {
                                    continue;
                                }
                                equipChar.mountItems[slotIndex] = new Item();
                                equipChar.mountItems[slotIndex].KindCode = 41;
                                equipChar.mountItems[slotIndex].index = slotIndex;
                                equipChar.mountItems[slotIndex].info = ItemManager.Find(itemId);
                                equipChar.mountItems[slotIndex].level = message.reader().readByte();
                                // Each non-empty slot carries a level byte, a long ExpireMillis
                                // and a property byte, followed by a count of options.
                                equipChar.mountItems[slotIndex].ExpireMillis = message.reader().readLong();
                                equipChar.mountItems[slotIndex].property = message.reader().readByte();
                                equipChar.mountItems[slotIndex].IsPreview = true;
                                // Only slot 4 sets flags: item index 485 or 524 sets Y2, index 443
                                // or 523 sets X2_Renamed_Field, and any other index sets neither.
                                if (slotIndex == 4)
                                {
                                    if (equipChar.mountItems[slotIndex].info.index != 485 && equipChar.mountItems[slotIndex].info.index != 524)
                                    {
                                        if (equipChar.mountItems[slotIndex].info.index == 443 || equipChar.mountItems[slotIndex].info.index == 523)
                                        {
                                            equipChar.X2_Renamed_Field = true;
                                        }
                                    }
                                    else
                                    {
                                        equipChar.Y2 = true;
                                    }
                                }
                                // Each option is a byte and a short, wrapped in a HitLabel. A
                                // count of zero leaves an empty Options list.
                                sbyte optionCount = message.reader().readByte();
                                equipChar.mountItems[slotIndex].Options = new ElementVector<HitLabel>();
                                for (int optionIndex = 0; optionIndex < optionCount; optionIndex++)
                                {
                                    equipChar.mountItems[slotIndex].Options.addElement(new HitLabel(message.reader().readByte(), message.reader().readShort()));
                                }
                            }
                        }
                        break;
                    case 115:
                        // Same field layout as the full load in case -127, with three differences.
                        // The character and item lists are not cleared, lastSkill is reset, and no
                        // KSkill, OSkill or CSkill requests are sent.
                        SupportClass.WriteLine("UPDATE INFO ME");
                        GameScr.CurrentPlayer = Char.myChar();
                        // lastSkill is cleared before any fields are read. The full load in case
                        // -127 does not touch it.
                        Char.myChar().lastSkill = null;
                        Char.myChar().playerId = message.reader().readInt();
                        Char.myChar().giaToc = message.reader().readUTF();
                        // The same rule applies here: the ae byte is present only when the clan
                        // string is non-empty.
                        if (!Char.myChar().giaToc.Equals(""))
                        {
                            Char.myChar().ae = (sbyte)message.reader().readByte();
                        }
                        Char.myChar().s = (sbyte)message.reader().readByte();
                        Char.myChar().sex = (sbyte)message.reader().readByte();
                        Char.myChar().bodyPartId = (short)message.reader().readShort();
                        Char.myChar().speed = (sbyte)message.reader().readByte();
                        Char.myChar().name = message.reader().readUTF();
                        Char.myChar().hchien = (sbyte)message.reader().readByte();
                        Char.myChar().fightMode = (sbyte)message.reader().readByte();
                        Char.myChar().hpmax = (int)message.reader().readInt();
                        Char.myChar().hp = (int)message.reader().readInt();
                        Char.myChar().mpmax = (int)message.reader().readInt();
                        Char.myChar().mp = (int)message.reader().readInt();
                        Char.myChar().h = (long)message.reader().readLong();
                        Char.myChar().i = (long)message.reader().readLong();
                        GameScr.a(Char.myChar().h, true);
                        Char.myChar().J2_Renamed_Field = (short)message.reader().readShort();
                        Char.myChar().K2_Renamed_Field = (short)message.reader().readShort();
                        Char.myChar().mInfo = GameScr.clazzInfos[(int)message.reader().readByte()];
                        Char.myChar().G = (short)message.reader().readShort();
                        Char.myChar().ab[0] = (short)message.reader().readShort();
                        Char.myChar().ab[1] = message.reader().readShort();
                        Char.myChar().ab[2] = (int)message.reader().readInt();
                        Char.myChar().ab[3] = (int)message.reader().readInt();
                        Char.myChar().H = message.reader().readShort();
                        Char.myChar().mySkills.removeAllElements();
                        Char.myChar().myActSkills.removeAllElements();
                        // The same signed-byte count is used, with the same use-type and level
                        // filter for myActSkills as in case -127.
                        sbyte infoSkillCount = (sbyte)message.reader().readByte();
                        for (sbyte k = 0; k < infoSkillCount; k = (sbyte)(k + 1))
                        {
                            Skill skill = SkillManager.a(message.reader().readShort());
                            if (Char.myChar().actSkill == null)
                            {
                                Char.myChar().actSkill = skill;
                            }
                            Char.myChar().mySkills.addElement(skill);
                            if (skill.info.useType == 1 || skill.info.useType == 4 || skill.info.useType == 2 || skill.info.useType == 3)
                            {
                                if (skill.info.lvMax == 0 || (skill.info.lvMax > 0 && skill.level > 0))
                                {
                                    if (skill.info.id == 0)
                                    {
                                        GameService.GetInstance().SendShortOp41((sbyte)0);
                                    }
                                    Char.myChar().myActSkills.addElement(skill);
                                }
                            }
                        }
                        GameScr.SortSkillsById();
                        Char.myChar().xu = (long)message.reader().readInt(); //tien, luong, ..
                        Char.myChar().yen = (long)message.reader().readInt();
                        Char.myChar().luong = (long)message.reader().readInt();
                        Char.myChar().bagItems = new Item[message.reader().readUnsignedByte()]; //items
                        GameScr.nMP = 0;
                        GameScr.nHP = 0;
                        GameScr.nTX = 0;
                        GameScr.nTV = 0;
                        GameScr.nTTX = 0;
                        GameScr.nTTV = 0;
                        // The bag layout and the item totals are the same as in case -127.
                        for (int k1 = 0; k1 < Char.myChar().bagItems.Length; k1++)
                        {
                            short s8;
                            if ((s8 = message.reader().readShort()) == -1)
                            {
                                continue;
                            }
                            Char.myChar().bagItems[k1] = new Item();
                            Char.myChar().bagItems[k1].KindCode = 3;
                            Char.myChar().bagItems[k1].index = k1;
                            Char.myChar().bagItems[k1].info = ItemManager.Find(s8);
                            Char.myChar().bagItems[k1].IsPreview = message.reader().readBoolean();
                            if (Char.myChar().bagItems[k1].Eqiup || Char.myChar().bagItems[k1].IsSpecialGroup())
                            {
                                Char.myChar().bagItems[k1].level = (sbyte)message.reader().readByte();
                            }
                            Char.myChar().bagItems[k1].IsLocked = message.reader().readBoolean();
                            Char.myChar().bagItems[k1].numb = message.reader().readUnsignedShort();
                            if (Char.myChar().bagItems[k1].info.Kind == 16)
                            {
                                GameScr.nHP += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.Kind == 17)
                            {
                                GameScr.nMP += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.index == 590)
                            {
                                GameScr.nTX += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.index == 591)
                            {
                                GameScr.nTV += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.index == 592)
                            {
                                GameScr.nTTX += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.index == 593)
                            {
                                GameScr.nTTV += Char.myChar().bagItems[k1].numb;
                            }
                            if (Char.myChar().bagItems[k1].info.index == 340)
                            {
                                GameScr.gI().FlipTicketCount += Char.myChar().bagItems[k1].numb;
                            }
                        }
                        // The body items are again stored by info.Kind in a fresh 16-slot array,
                        // with failures confined to the inner try.
                        Char.myChar().itemBodys = new Item[16];
                        try
                        {
                            Char.myChar().k();
                            // The counter is an int but is stepped through a signed-byte cast,
                            // which still gives 16 iterations.
                            for (int k2 = 0; k2 < Char.myChar().itemBodys.Length; k2 = (sbyte)(k2 + 1))
                            {
                                short s8;
                                if ((s8 = message.reader().readShort()) == -1)
                                {
                                    continue;
                                }
                                ItemInfo bodyInfo;
                                sbyte id;
                                // Find, the Kind lookup and the index cast are done in one
                                // expression. A Kind of 16 or more throws into the inner catch.
                                Char.myChar().itemBodys[id = (sbyte)(bodyInfo = ItemManager.Find(s8)).Kind] = new Item();
                                Char.myChar().itemBodys[id].index = id;
                                Char.myChar().itemBodys[id].KindCode = 5;
                                Char.myChar().itemBodys[id].info = bodyInfo;
                                Char.myChar().itemBodys[id].IsPreview = true;
                                Char.myChar().itemBodys[id].level = message.reader().readByte();
                                Char.myChar().itemBodys[id].property = message.reader().readByte();
                                if (id == 1)
                                {
                                    Char.myChar().weaponPartId = Char.myChar().itemBodys[id].info.Extra;
                                }
                                else if (id == 2)
                                {
                                    Char.myChar().headPartId = Char.myChar().itemBodys[id].info.Extra;
                                }
                                else if (id == 6)
                                {
                                    Char.myChar().legPartId = Char.myChar().itemBodys[id].info.Extra;
                                }

                            }
                        }
                        catch (Exception localException)
                        {
                            SupportClass.WriteStackTrace(localException);
                        }
                        // The two booleans and four override part ids follow, with the same rule
                        // as case -127: a negative id keeps the current part.
                        Char.myChar().c_Renamed_Field = message.reader().readBoolean();
                        Char.myChar().bP2 = message.reader().readBoolean();
                        short[] partIds2;
                        if ((partIds2 = new short[] { message.reader().readShort(), message.reader().readShort(), message.reader().readShort(), message.reader().readShort() })[0] >= 0)
                        {
                            Char.myChar().bodyPartId = partIds2[0];
                        }
                        if (partIds2[1] >= 0)
                        {
                            Char.myChar().weaponPartId = partIds2[1];
                        }
                        if (partIds2[2] >= 0)
                        {
                            Char.myChar().headPartId = partIds2[2];
                        }
                        if (partIds2[3] >= 0)
                        {
                            Char.myChar().legPartId = partIds2[3];
                        }
                        // The skills are sorted again after the part ids, and then g3 or h3 is
                        // chosen by the same precedence as in case -127.
                        GameScr.SortSkillsById();
                        if (Char.myChar().c_Renamed_Field)
                        {
                            GameScr.g3();
                        }
                        else if (Char.myChar().bP2)
                        {
                            GameScr.h3();
                        }
                        Char.myChar().state = 4;
                        GameScr.AutoSellOn = Rms.loadRMSInt(Char.myChar().name + "vci") > 0;
                        break;
                    // These codes are accepted without reading any of their payload.
                    case -118:
                        break;
                    case -115:
                        break;
                    case -114:
                        break;
                    case -108:
                        break;
                    case -103:
                        break;
                    case -93:
                        break;
                    case -88:
                        break;
                    case -79:
                        break;
                    case -67:
                        break;
                    case -66:
                        break;
                    case -60:
                        break;
                    // Unknown codes are ignored, and their payload stays unread.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged, and any fields already assigned by the case stay in
                // place.
                SupportClass.WriteStackTrace(e);
            }
        }
    }
}
