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

	private static bool ReadPlayerInfo(Char pl, Message mss) {
			try
			{
				pl.giaToc = mss.reader().readUTF();
				if (!pl.giaToc.Equals(""))
				pl.ae = mss.reader().readByte();
				pl.invisible = mss.reader().readBoolean();
				pl.fightMode = mss.reader().readByte();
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
				if (f == -1) pl.thuCuoi = null;
				else
				{
					short k = (short)pl.x;
					short l = (short)(pl.y - 40);
					pl.thuCuoi = new Boss(-1, false, false, false, false, false, f, 1, 0, 0, 0, k, l, 4, 0, false, false);
					pl.thuCuoi.state = 5;
				}
				Char s = pl;
				int m = (pl.destX = mss.reader().readShort());
				s.x = m;
				Char v = pl;
				m = (pl.destY = mss.reader().readShort());
				v.y = m;
				pl.J2_Renamed_Field = mss.reader().readShort();
				pl.K2_Renamed_Field = mss.reader().readShort();
				sbyte h = mss.reader().readByte();
				int i = 0;
				while (i < h)
				{
					StatusEffect n = new StatusEffect(mss.reader().readByte(), mss.reader().readInt(), mss.reader().readInt(), mss.reader().readShort());
					pl.statusEffects.addElement(n);
					if (n.Template.Mode == 12 || n.Template.Mode == 11) pl.invisible = true;
					i++;
				}
				if (!pl.invisible) MoveEffect.SpawnFollowing(60, pl, 1);
				if (pl.hp == 0)
				{
					pl.state = 14;
					if (Char.myChar().playerId == pl.playerId) GameScr.gI().ClearState();
				}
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
				short[] z = new short[]{mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort(), mss.reader().readShort()};
				j = z;
				if (z[0] >= 0) pl.bodyPartId = j[0];
				if (j[1] >= 0) pl.weaponPartId = j[1];
				if (j[2] >= 0) pl.headPartId = j[2];
				if (j[3] >= 0) pl.legPartId = j[3];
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

	  private static void requestItemInfo(Message var0)
	  {
		try
		{
		  sbyte f = var0.reader().readByte();
		  int h = var0.reader().readUnsignedByte();
		  Item i = null;
		  switch (f)
		  {
  
		  case 2:
			  i = GameScr.PetItems2[h];
			  break;
		  case 3:
			  if ((i = Char.myChar().bagItems[h]) == null)
			  {
				  if (GameScr.aI_Renamed_Field != null && GameScr.aI_Renamed_Field.index == h)
				  {
					  i = GameScr.aI_Renamed_Field;
				  }
				  if (GameScr.UpgradeItem != null && GameScr.UpgradeItem.index == h)
				  {
					  i = GameScr.UpgradeItem;
				  }
				  if (GameScr.CraftItem != null && GameScr.CraftItem.index == h)
				  {
					  i = GameScr.CraftItem;
				  }
				  int j;
				  if (i == null && GameScr.UpgradeMaterials != null)
				  {
					  j = 0;
					  while (j < GameScr.UpgradeMaterials.Length)
					  {
						  if (GameScr.UpgradeMaterials[j] != null && GameScr.UpgradeMaterials[j].index == h)
						  {
							  i = GameScr.UpgradeMaterials[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (i == null && GameScr.CraftIngredients != null)
				  {
					  j = 0;
					  while (j < GameScr.CraftIngredients.Length)
					  {
						  if (GameScr.CraftIngredients[j] != null && GameScr.CraftIngredients[j].index == h)
						  {
							  i = GameScr.CraftIngredients[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (i == null && GameScr.CombineItems != null)
				  {
					  j = 0;
					  while (j < GameScr.CombineItems.Length)
					  {
						  if (GameScr.CombineItems[j] != null && GameScr.CombineItems[j].index == h)
						  {
							  i = GameScr.CombineItems[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (i == null && GameScr.OwnTradeItems != null)
				  {
					  j = 0;
					  while (j < GameScr.OwnTradeItems.Length)
					  {
						  if (GameScr.OwnTradeItems[j] != null && GameScr.OwnTradeItems[j].index == h)
						  {
							  i = GameScr.OwnTradeItems[j];
							  break;
						  }
						  j++;
					  }
				  }
				  if (i == null && GameScr.aA_Renamed_Field != null)
				  {
					  j = 0;
					  while (j < GameScr.aA_Renamed_Field.Length)
					  {
						  if (GameScr.aA_Renamed_Field[j] != null && GameScr.aA_Renamed_Field[j].index == h)
						  {
							  i = GameScr.aA_Renamed_Field[j];
							  break;
						  }
						  j++;
					  }
				  }
			  }
			  break;
		  case 4:
			  i = Char.myChar().boxItems[h];
			  break;
		  case 5:
			  i = Char.myChar().itemBodys[h];
			  break;
		  case 6:
			  i = GameScr.MountItems2[h];
			  break;
		  case 7:
			  i = GameScr.EventItems[h];
			  break;
		  case 8:
			  i = GameScr.M2_Renamed_Field[h];
			  break;
		  case 9:
			  i = GameScr.CraftItems[h];
			  break;
		  case 14:
			  i = GameScr.BagTabOneItems[h];
			  break;
		  case 15:
			  i = GameScr.EquipmentShopItems[h];
			  break;
		  case 16:
			  i = GameScr.MountItems[h];
			  break;
		  case 17:
			  i = GameScr.TitleItems[h];
			  break;
		  case 18:
			  i = GameScr.FashionItems[h];
			  break;
		  case 19:
			  i = GameScr.EffectItems[h];
			  break;
		  case 20:
			  i = GameScr.ArmorItems[h];
			  break;
		  case 21:
			  i = GameScr.Inventory[h];
			  break;
		  case 22:
			  i = GameScr.x2_Renamed_Field[h];
			  break;
		  case 23:
			  i = GameScr.ArmorItems2[h];
			  break;
		  case 24:
			  i = GameScr.BootItems[h];
			  break;
		  case 25:
			  i = GameScr.A2_Renamed_Field[h];
			  break;
		  case 26:
			  i = GameScr.MaterialItems[h];
			  break;
		  case 27:
			  i = GameScr.BeltItems[h];
			  break;
		  case 28:
			  i = GameScr.CapeItems[h];
			  break;
		  case 29:
			  i = GameScr.PetItems[h];
			  break;
		  case 30:
			  i = GameScr.PartnerTradeItems[h];
			  break;
		  case 32:
			  i = GameScr.JewelShopItems[h];
			  break;
		  case 34:
			  i = GameScr.TradeItems[h];
			  break;
		  case 35:
			  i = GameScr.BagTabTwoItems[h];
			  break;
		  case 39:
			  i = Char.af.p[GameScr.select];
			  break;
		  }
		  i.ExpireMillis = var0.reader().readLong();
		  if (i.IsConsumableType())
		  {
			  i.SellYen = var0.reader().readInt();
		  }
		  else if (i.IsBuffKind() || i.IsCraftKind() || i.IsCardKind() || i.IsBadgeKind() || i.IsMaskKind() || i.IsFragmentKind())
		  {
			  i.BuyCoin = var0.reader().readInt();
			  i.BuyYen = var0.reader().readInt();
			  i.muaLuong = var0.reader().readInt();
		  }
		  if (!i.Eqiup && !i.IsSpecialGroup())
		  {
			  if (i.info.index == 233)
			  {
  
				  i.img = createImage(Library.NinjaUtil.ReadMessageBody(var0));
			  }
			  else if (i.info.index == 234)
			  {
  
				  i.img = createImage(Library.NinjaUtil.ReadMessageBody(var0));
			  }
			  else if (i.info.index == 235)
			  {
				  i.img = createImage(Library.NinjaUtil.ReadMessageBody(var0));
			  }
		  }
		  else
		  {
			  i.property = var0.reader().readByte();
			  i.Options = new ElementVector<HitLabel>();
			  try
			  {
				  for (;;)
				  {
					  i.Options.addElement(new HitLabel(var0.reader().readByte(), var0.reader().readShort()));
				  }
			  }
			  catch (Exception)
			  {
			  }
		  }
		  if (f == 5)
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

	  private static void addMob(Message var0)
	  {
		try
		{
		  sbyte f = var0.reader().readByte();
		  for (int h = 0; h < f; h++)
		  {
			  short z = (short)var0.reader().readUnsignedByte();
			  bool i = var0.reader().readBoolean();
			  bool j = var0.reader().readBoolean();
			  bool k = var0.reader().readBoolean();
			  bool l = var0.reader().readBoolean();
			  bool m = var0.reader().readBoolean();
			  int n = var0.reader().readUnsignedByte();
			  sbyte o = var0.reader().readByte();
			  int p = var0.reader().readInt();
			  int q = var0.reader().readUnsignedByte();
			  int r = var0.reader().readInt();
			  short s = (short)var0.reader().readShort();
			  short t = (short)var0.reader().readShort();
			  sbyte u = var0.reader().readByte();
			  sbyte v = var0.reader().readByte();
			  bool w = var0.reader().readBoolean();
			  Boss x = new Boss(z, i, j, k, l, m, n, o, p, q, r, s, t, u, v, w, true);
			  BossInfo y = Boss.infos[x.id];
			  if (y.Tier != 0)
			  {
				if (h % 3 == 0)
					x.facing = -1;
				else
					x.facing = 1;
				x.x += 10 - (h % 20);
			  }
			  GameScr.bosses.addElement(x);
			  if (!x.isBig && !GameScr.bossInfos.contains(y))
			  {
				  GameScr.bossInfos.addElement(y);
			  }
		  }
		}
		catch (Exception aa)
		{
		  SupportClass.WriteStackTrace(aa);
		  SupportClass.WriteLine("err addMob");
		}
	  }

	  private static void addEffAuto(Message var0)
	  {
		try
		{
		  short k = (short)var0.reader().readUnsignedByte();
		  short f = (short)var0.reader().readShort();
		  short h = (short)var0.reader().readShort();
		  sbyte i = var0.reader().readByte();
		  short j = (short)var0.reader().readShort();
		  EffAuto.add(k, (int)f, (int)h, i, j, 1);
		}
		catch (Exception l)
		{
		  SupportClass.WriteStackTrace(l);
		  SupportClass.WriteLine("err add effAuto");
		}
	  }

	  private static void addEffAuto2(Message var0)
	  {
		try
		{
		  short i = (short)var0.reader().readUnsignedByte();
		  short f = (short)var0.reader().readShort();
		  byte[] h = null;
		  if (f > 0)
		  {
			h = new byte[f];
			var0.reader().read(h, 0, h.Length);
		  }
		  EffAuto.add(i, h);
		}
		catch (Exception j)
		{
		  SupportClass.WriteStackTrace(j);
		  SupportClass.WriteLine("err add effAuto");
		}
	  }

	  private static void getImgEffAuto(Message var0)
	  {
		try
		{
		  sbyte h = (sbyte)var0.reader().readUnsignedByte();
		  byte[] f = Library.NinjaUtil.ReadMessagePayload(var0);
		  EffAuto.a(h, f);
		}
		catch (Exception i)
		{
		  SupportClass.WriteStackTrace(i);
		  SupportClass.WriteLine("err getImgEffAuto");
		}
	  }
	}
}
