/*
 * Reads server messages into client state: a player's full appearance and status record, the
 * detail block of an item picked by list and slot, a batch of mobs, and auto-effect definitions
 * and images. Each reader pulls fields from the message reader in a fixed order, so the reads must
 * match the sender's layout exactly, and one skipped or extra read shifts every later field.
 * ReadPlayerInfo swallows any exception and returns false, while the other readers catch and log
 * with a tag naming the reader. Results go into shared static collections on GameScr and into
 * Char, Boss, Item and EffAuto objects.
 */
using System;
using Library;
using Game3;
using model;
using player;
using screen;
using effect;
using Maps;
using Char = player.Char;

namespace network
{
public sealed partial class MessageHandler : IMessageHandler {

	/// <summary>
	/// Fills pl from one player record and returns true; if any read or lookup throws it returns
	/// false, and fields set before the throw keep their new values.
	/// </summary>
	private static bool ReadPlayerInfo(Char pl, Message mss) {
			try
			{
				pl.giaToc = mss.reader().readUTF();
				// The ae byte is in the stream only when giaToc is non-empty, so every later read
				// depends on this branch.
				if (!pl.giaToc.Equals(""))
				pl.ae = mss.reader().readByte();
				pl.invisible = mss.reader().readBoolean();
				pl.fightMode = mss.reader().readByte();
				// The byte indexes GameScr.clazzInfos directly; a value outside the array throws,
				// and the method returns false.
				pl.mInfo = GameScr.clazzInfos[(int)mss.reader().readByte()];
				pl.sex = mss.reader().readByte();
				pl.bodyPartId = mss.reader().readShort();
				pl.name = mss.reader().readUTF();
				pl.hp = mss.reader().readInt();
				pl.hpmax = mss.reader().readInt();
				pl.level = mss.reader().readUnsignedByte();
				pl.weaponPartId = mss.reader().readShort();
				pl.headPartId = mss.reader().readShort();
				pl.legPartId = mss.reader().readShort();
				sbyte f = mss.reader().readByte();
				if (pl.weaponPartId == -1) pl.l();
				if (pl.headPartId == -1) pl.m();
				if (pl.legPartId == -1) pl.n();
				// When f is not -1, thuCuoi is built from pl.x and pl.y before the new position
				// below is read, so it is placed 40 above pl's previous position, with f as its id
				// argument.
				if (f == -1) pl.thuCuoi = null;
				else
				{
					short k = (short)pl.x;
					short l = (short)(pl.y - 40);
					pl.thuCuoi = new Boss(-1, false, false, false, false, false, f, 1, 0, 0, 0, k, l, 4, 0, false, false);
					pl.thuCuoi.state = 5;
				}
				Char s = pl;
				// Each coordinate is written to both the destination and the current position, so
				// the player appears at its target with no walk from an old spot.
				int m = (pl.destX = mss.reader().readShort());
				s.x = m;
				Char v = pl;
				m = (pl.destY = mss.reader().readShort());
				v.y = m;
				pl.J2_Renamed_Field = mss.reader().readShort();
				pl.K2_Renamed_Field = mss.reader().readShort();
				// h counts status effects, each read as byte, int, int, short; a template mode of
				// 11 or 12 forces invisible to true even when the earlier flag was false.
				sbyte h = mss.reader().readByte();
				int i = 0;
				while (i < h)
				{
					StatusEffect n = new StatusEffect(mss.reader().readByte(), mss.reader().readInt(), mss.reader().readInt(), mss.reader().readShort());
					pl.statusEffects.addElement(n);
					if (n.Template.Mode == 12 || n.Template.Mode == 11) pl.invisible = true;
					i++;
				}
				// The follow effect 60 spawns only when neither the flag nor any status effect
				// made pl invisible.
				if (!pl.invisible) MoveEffect.SpawnFollowing(60, pl, 1);
				// A player read with 0 hp gets state 14, and the local screen state is cleared
				// only when that player is the local character.
				if (pl.hp == 0)
				{
					pl.state = 14;
					if (Char.myChar().playerId == pl.playerId) GameScr.gI().ClearState();
				}
				// Matches when pl's id is the negation of the local id (local 42, pl -42); only
				// the first NPC with pl's name gets state 15 and loses its chat bubble.
				if (pl.playerId == -Char.myChar().playerId)
				{
					for (i = 0; i < GameScr.npcVector.size(); i++)
					{
						NonPlayerCharacter o;
						if ((o = GameScr.npcVector.elementAt(i)).myInfo.name.Equals(pl.name))
						{
							o.state = 15;
							o.chatBubble = null;
							break;
						}
					}
				}
				pl.c_Renamed_Field = mss.reader().readBoolean();
				pl.bP2 = mss.reader().readBoolean();
				if (pl.v2()) MoveEffect.moveEff(141, pl.x, pl.y, 0);
				short[] j;
				// Four override part ids follow; a negative value keeps the id read earlier, so 3,
				// -1, -1, -1 changes only bodyPartId to 3.
				short[] z = new short[]{mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort()};
				j = z;
				if (z[0] >= 0) pl.bodyPartId = j[0];
				if (j[1] >= 0) pl.weaponPartId = j[1];
				if (j[2] >= 0) pl.headPartId = j[2];
				if (j[3] >= 0) pl.legPartId = j[3];
				// Links pl into the first entry of GameScr.BagItems whose CharId equals
				// pl.playerId; entries after it are not checked.
				for (int p = 0; p < GameScr.BagItems.size(); p++)
				{
					PartyMember q;
					if ((q = GameScr.BagItems.elementAt(p)).CharId == pl.playerId)
					{
						q.Character = pl;
						break;
					}
				}
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}
	private static string[] reAfter = new string[]{"Bạn chỉ có thể vào lại game sau ", " giây nữa"};

	private static string cantToMap = "Bạn chưa thể đi đến khu vực này.Hãy hoàn thành nhiệm vụ trước.";

	private static string cantToMap2 = "Cửa này vẫn chưa được mở.";

	public static bool waitMap_Renamed_Field = false;

	private static object waitMapObj = new object();

	public MessageHandler()
	{
	}

	  /// <summary>
	  /// Fills the detail fields of an item already held on the client: a signed byte picks the
	  /// list, an unsigned byte (0 to 255) picks the slot, and the rest of the message is read in
	  /// the order below.
	  /// </summary>
	  private static void requestItemInfo(Message message)
	  {
		try
		{
		  sbyte listType = message.reader().readByte();
		  int index = message.reader().readUnsignedByte();
		  Item item = null;
		  switch (listType)
		  {
  
		  case 2:
			  item = GameScr.PetItems2[index];
			  break;
		  case 3:
			  // For list 3 an empty bag slot falls back to other holders; of the three single
			  // items, a later match overwrites an earlier one, so CraftItem wins over UpgradeItem
			  // and aI_Renamed_Field, and each array is scanned only while nothing has matched,
			  // taking its first match.
			  if ((item = Char.myChar().bagItems[index]) == null)
			  {
				  if (GameScr.aI_Renamed_Field != null && GameScr.aI_Renamed_Field.index == index)
				  {
					  item = GameScr.aI_Renamed_Field;
				  }
				  if (GameScr.UpgradeItem != null && GameScr.UpgradeItem.index == index)
				  {
					  item = GameScr.UpgradeItem;
				  }
				  if (GameScr.CraftItem != null && GameScr.CraftItem.index == index)
				  {
					  item = GameScr.CraftItem;
				  }
				  int j;
				  if (item == null && GameScr.UpgradeMaterials != null)
				  {
					  j = 0;
					  while (j < GameScr.UpgradeMaterials.Length)
					  {
						  if (GameScr.UpgradeMaterials[j] != null && GameScr.UpgradeMaterials[j].index == index)
						  {
							  item = GameScr.UpgradeMaterials[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (item == null && GameScr.CraftIngredients != null)
				  {
					  j = 0;
					  while (j < GameScr.CraftIngredients.Length)
					  {
						  if (GameScr.CraftIngredients[j] != null && GameScr.CraftIngredients[j].index == index)
						  {
							  item = GameScr.CraftIngredients[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (item == null && GameScr.CombineItems != null)
				  {
					  j = 0;
					  while (j < GameScr.CombineItems.Length)
					  {
						  if (GameScr.CombineItems[j] != null && GameScr.CombineItems[j].index == index)
						  {
							  item = GameScr.CombineItems[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (item == null && GameScr.OwnTradeItems != null)
				  {
					  j = 0;
					  while (j < GameScr.OwnTradeItems.Length)
					  {
						  if (GameScr.OwnTradeItems[j] != null && GameScr.OwnTradeItems[j].index == index)
						  {
							  item = GameScr.OwnTradeItems[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (item == null && GameScr.aA_Renamed_Field != null)
				  {
					  j = 0;
					  while (j < GameScr.aA_Renamed_Field.Length)
					  {
						  if (GameScr.aA_Renamed_Field[j] != null && GameScr.aA_Renamed_Field[j].index == index)
						  {
							  item = GameScr.aA_Renamed_Field[j];
							  break;
						  }
						  j++;
					  }
				  }
			  }
			  break;
		  case 4:
			  item = Char.myChar().boxItems[index];
			  break;
		  case 5:
			  item = Char.myChar().itemBodys[index];
			  break;
		  case 6:
			  item = GameScr.MountItems2[index];
			  break;
		  case 7:
			  item = GameScr.EventItems[index];
			  break;
		  case 8:
			  item = GameScr.M2_Renamed_Field[index];
			  break;
		  case 9:
			  item = GameScr.CraftItems[index];
			  break;
		  case 14:
			  item = GameScr.BagTabOneItems[index];
			  break;
		  case 15:
			  item = GameScr.EquipmentShopItems[index];
			  break;
		  case 16:
			  item = GameScr.MountItems[index];
			  break;
		  case 17:
			  item = GameScr.TitleItems[index];
			  break;
		  case 18:
			  item = GameScr.FashionItems[index];
			  break;
		  case 19:
			  item = GameScr.EffectItems[index];
			  break;
		  case 20:
			  item = GameScr.ArmorItems[index];
			  break;
		  case 21:
			  item = GameScr.Inventory[index];
			  break;
		  case 22:
			  item = GameScr.x2_Renamed_Field[index];
			  break;
		  case 23:
			  item = GameScr.ArmorItems2[index];
			  break;
		  case 24:
			  item = GameScr.BootItems[index];
			  break;
		  case 25:
			  item = GameScr.A2_Renamed_Field[index];
			  break;
		  case 26:
			  item = GameScr.MaterialItems[index];
			  break;
		  case 27:
			  item = GameScr.BeltItems[index];
			  break;
		  case 28:
			  item = GameScr.CapeItems[index];
			  break;
		  case 29:
			  item = GameScr.PetItems[index];
			  break;
		  case 30:
			  item = GameScr.PartnerTradeItems[index];
			  break;
		  case 32:
			  item = GameScr.JewelShopItems[index];
			  break;
		  case 34:
			  item = GameScr.TradeItems[index];
			  break;
		  case 35:
			  item = GameScr.BagTabTwoItems[index];
			  break;
		  case 39:
			  item = Char.af.p[GameScr.select];
			  break;
		  }
		  // Every item reads its expiry long first; consumables then read one int into SellYen,
		  // the six kinds in the next test read three ints, and other kinds read nothing more
		  // here.
		  item.ExpireMillis = message.reader().readLong();
		  if (item.IsConsumableType())
		  {
			  item.SellYen = message.reader().readInt();
		  }
		  else if (item.IsBuffKind() || item.IsCraftKind() || item.IsCardKind() || item.IsBadgeKind() || item.IsMaskKind() || item.IsFragmentKind())
		  {
			  item.BuyCoin = message.reader().readInt();
			  item.BuyYen = message.reader().readInt();
			  item.muaLuong = message.reader().readInt();
		  }
		  // Items neither Eqiup nor in the special group read no option block; only info.index
		  // 233, 234 or 235 turn the body returned by NinjaUtil.ReadMessageBody into item.img.
		  if (!item.Eqiup && !item.IsSpecialGroup())
		  {
			  if (item.info.index == 233)
			  {
  
				  item.img = createImage(Library.NinjaUtil.ReadMessageBody(message));
			  }
			  else if (item.info.index == 234)
			  {
  
				  item.img = createImage(Library.NinjaUtil.ReadMessageBody(message));
			  }
			  else if (item.info.index == 235)
			  {
				  item.img = createImage(Library.NinjaUtil.ReadMessageBody(message));
			  }
		  }
		  else
		  {
			  // Equipable or special items read one property byte, then byte and short pairs until
			  // the reader throws; that throw is the loop's only exit and is swallowed, so Options
			  // keeps every pair read in full.
			  item.property = message.reader().readByte();
			  item.Options = new ElementVector<HitLabel>();
			  try
			  {
				  for (;;)
				  {
					  item.Options.addElement(new HitLabel(message.reader().readByte(), message.reader().readShort()));
				  }
			  }
			  catch (Exception)
			  {
			  }
		  }
		  if (listType == 5)
		  {
			  Char.myChar().w();
		  }
		}
		catch (Exception m)
		{
		  SupportClass.WriteStackTrace(m);
		  SupportClass.WriteLine("Controller.requestItemInfo()");
		}
	  }

	  /// <summary>
	  /// Reads a signed count byte and then that many 17-field mob records, appending a Boss for
	  /// each to GameScr.bosses; a negative count adds nothing.
	  /// </summary>
	  private static void addMob(Message message)
	  {
		try
		{
		  sbyte count = message.reader().readByte();
		  for (int index = 0; index < count; index++)
		  {
			  short bossIndex = (short)message.reader().readUnsignedByte();
			  bool marker = message.reader().readBoolean();
			  bool wings = message.reader().readBoolean();
			  bool aura = message.reader().readBoolean();
			  bool frozen = message.reader().readBoolean();
			  bool stunned = message.reader().readBoolean();
			  int bossId = message.reader().readUnsignedByte();
			  sbyte hpFrame = message.reader().readByte();
			  int hp = message.reader().readInt();
			  int level = message.reader().readUnsignedByte();
			  int hpMax = message.reader().readInt();
			  short posX = message.reader().readShort();
			  short posY = message.reader().readShort();
			  sbyte startState = message.reader().readByte();
			  sbyte bossType = message.reader().readByte();
			  bool big = message.reader().readBoolean();
			  Boss boss = new Boss(bossIndex, marker, wings, aura, frozen, stunned, bossId, hpFrame, hp, level, hpMax, posX, posY, startState, bossType, big, true);
			  // An exception from here on ends the batch, but mobs already added in earlier passes
			  // stay in GameScr.bosses.
			  BossInfo info = Boss.infos[boss.id];
			  // Mobs with a non-zero Tier are spread by index: indexes 0, 3, 6 and so on face -1,
			  // the rest face 1, and x shifts by 10 - index % 20, so index 0 moves +10, index 12
			  // moves -2 and index 25 moves +5.
			  if (info.Tier != 0)
			  {
				if (index % 3 == 0)
					boss.facing = -1;
				else
					boss.facing = 1;
				boss.x += 10 - (index % 20);
			  }
			  GameScr.bosses.addElement(boss);
			  // bossInfos gains an entry only for mobs that are not big, and contains keeps one
			  // entry per BossInfo.
			  if (!boss.isBig && !GameScr.bossInfos.contains(info))
			  {
				  GameScr.bossInfos.addElement(info);
			  }
		  }
		}
		catch (Exception e)
		{
		  SupportClass.WriteStackTrace(e);
		  SupportClass.WriteLine("err addMob");
		}
	  }

	  private static void addEffAuto(Message message)
	  {
		try
		{
		  // The id is sent unsigned, so it ranges from 0 to 255 before it is narrowed to short.
		  short id = (short)message.reader().readUnsignedByte();
		  short x = message.reader().readShort();
		  short y = message.reader().readShort();
		  sbyte loop = message.reader().readByte();
		  short seconds = message.reader().readShort();
		  EffAuto.add(id, x, y, loop, seconds, 1);
		}
		catch (Exception e)
		{
		  SupportClass.WriteStackTrace(e);
		  SupportClass.WriteLine("err add effAuto");
		}
	  }

	  private static void addEffAuto2(Message message)
	  {
		try
		{
		  short id = (short)message.reader().readUnsignedByte();
		  short length = message.reader().readShort();
		  byte[] data = null;
		  // A length of zero or less skips the read and passes null data to EffAuto.add.
		  if (length > 0)
		  {
			data = new byte[length];
			message.reader().read(data, 0, data.Length);
		  }
		  EffAuto.add(id, data);
		}
		catch (Exception e)
		{
		  SupportClass.WriteStackTrace(e);
		  SupportClass.WriteLine("err add effAuto");
		}
	  }

	  private static void getImgEffAuto(Message message)
	  {
		try
		{
		  // The unsigned byte is cast to sbyte, so values 128 to 255 become negative: 200 becomes
		  // -56.
		  sbyte id = (sbyte)message.reader().readUnsignedByte();
		  byte[] data = Library.NinjaUtil.ReadMessagePayload(message);
		  EffAuto.a(id, data);
		}
		catch (Exception e)
		{
		  SupportClass.WriteStackTrace(e);
		  SupportClass.WriteLine("err getImgEffAuto");
		}
	  }
	}
}
