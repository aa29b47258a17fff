// Stand-in for the game server: the small in-memory world (templates, maps, accounts,
// characters, monsters, ground items) and the data blobs the client's loaders read
// (network/MessageHandler.GameData.cs LoadRmsAndTables / LoadNpcsAndBosses / LoadClazzInfos /
// LoadHitValuesAndItems).
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public sealed class ItemT { public string Name, Detail; public int Kind, Lv = 1, Gender = 2, Icon, Extra, Price, Hp, Mp, Atk, Def; public bool Stack; }
	public sealed class SkillT { public int Id, Info, Level, Req, Mp, Time, RangeX, RangeY, Dmg, Opt; }
	// Book: the item template that teaches the skill (0: it comes with joining the class)
	public sealed class SkillInfoT { public int Id, LvMax, UseType, Icon, Book; public string Name, Detail; public List<SkillT> Levels = new List<SkillT>(); }
	public sealed class ClassT { public string Name; public List<SkillInfoT> Skills = new List<SkillInfoT>(); }
	public sealed class MobT { public string Name; public int Hp, Lv, Exp, Atk; }
	public sealed class NpcT { public string Name; public int Body, Head, Leg; public string[][] Menu; }
	public sealed class ShopT { public int Type; public int[] Items; }

	public sealed class Slot { public int Tpl, Level, Qty = 1, Stage; public bool Locked; public ItemT T { get { return World.Items[Tpl]; } } }
	public sealed class Way { public int L, T, R, B, To; }
	public sealed class Mob { public int Idx, Tpl, Hp, HpMax, Lv, X, Y; public long DeadUntil, NextHit; public Session Target; public bool Alive { get { return Hp > 0; } } }
	public sealed class NpcI { public int Tpl, X, Y; }
	public sealed class Ground { public int Id, Tpl, X, Y, Qty, Owner; public long Expire; }

	public sealed class MapI
	{
		public int Id, Type, W = 60, H = 12; public string Name; public byte[] Tiles;
		public List<Way> Ways = new List<Way>(); public List<Mob> Mobs = new List<Mob>(); public List<NpcI> Npcs = new List<NpcI>();
		public List<Ground> Items = new List<Ground>(); public List<Session> Players = new List<Session>();
		public int GroundY { get { return 10 * 24; } }
	}

	public sealed class Ch
	{
		public int Id, Gender, Head, Cls, Map = 8, X = 200, Y = 240, Hp, Mp, Xu, Yen, Luong, Pot, SkillPts, ActSkill;
		public int[] Stats = new int[4];
		public long Exp; public string Name;
		public List<int> Skills = new List<int>();
		public Slot[] Bag = new Slot[30], Body = new Slot[16], Box = new Slot[30], Mounts = new Slot[5];
		public int BoxXu, QuestStep;
		public List<string> Friends = new List<string>();
		// the players who killed this one outside a duel (the enemy list, -30/-84)
		public List<string> Enemies = new List<string>();
		public int Level { get { int l = 1; while (l < World.Exps.Length && Exp >= World.Exps[l]) l++; return l; } }
		public int HpMax { get { return 100 + Level * 20 + Stats[2] * 10 + Body.Where(s => s != null).Sum(s => s.T.Def * 5); } }
		public int MpMax { get { return 50 + Level * 10 + Stats[3] * 10; } }
		public int Atk { get { return 8 + Level * 3 + Stats[0] * 2 + Body.Where(s => s != null).Sum(s => s.T.Atk); } }
		public int Def { get { return Stats[1] + Body.Where(s => s != null).Sum(s => s.T.Def); } }
		public int Speed { get { return Mounts[4] != null ? 6 : 4; } }
	}

	public sealed class Account { public string User, Pass, Email; public List<Ch> Chars = new List<Ch>(); }

	public static class World
	{
		public static readonly object Lock = new object();
		public const int DataVer = 7, MapVer = 4, SkillVer = 6, ItemVer = 7;
		public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		public static readonly List<Session> Online = new List<Session>();
		public static readonly Dictionary<int, MapI> Maps = new Dictionary<int, MapI>();
		public static int NextCharId = 1000, NextGroundId = 1;
		public static long Now { get { return Environment.TickCount64; } }

		// option 85 at the id the charm form reads (Slot.Stage, Craft in Handlers.Shops.cs); fillers between
		public static readonly string[] OptNames = new[] { "Tan cong +#", "Phong thu +#", "HP toi da +#" }.Concat(Enumerable.Range(3, 82).Select(i => "Thuoc tinh " + i)).Concat(new[] { "Nang bua +#" }).ToArray();
		public static readonly ItemT[] Items =
		{
			new ItemT { Name = "Non vai", Kind = 0, Def = 2, Price = 100 },
			new ItemT { Name = "Kiem go", Kind = 1, Atk = 5, Extra = 15, Price = 150 },
			new ItemT { Name = "Ao vai", Kind = 2, Def = 3, Extra = 2, Price = 120 },
			new ItemT { Name = "Gang tay vai", Kind = 3, Def = 1, Price = 80 },
			new ItemT { Name = "Giay vai", Kind = 4, Def = 1, Price = 80 },
			new ItemT { Name = "Quan vai", Kind = 6, Def = 2, Extra = 4, Price = 100 },
			new ItemT { Name = "Kiem sat", Kind = 1, Lv = 5, Atk = 15, Extra = 14, Price = 800 },
			new ItemT { Name = "Binh HP nho", Kind = 16, Hp = 60, Price = 20, Stack = true },
			new ItemT { Name = "Binh HP vua", Kind = 16, Hp = 200, Price = 60, Stack = true, Lv = 5 },
			new ItemT { Name = "Binh MP nho", Kind = 17, Mp = 40, Price = 20, Stack = true },
			new ItemT { Name = "Binh MP vua", Kind = 17, Mp = 150, Price = 60, Stack = true, Lv = 5 },
			new ItemT { Name = "Yen", Kind = 19, Stack = true },
			new ItemT { Name = "Da mai", Kind = 26, Price = 30, Stack = true },
			new ItemT { Name = "Ao lua nu", Kind = 2, Gender = 0, Def = 4, Extra = 3, Price = 200 },   // Gender: 0 female, 1 male, 2 any
			new ItemT { Name = "Ngua go", Kind = 33, Extra = 1, Price = 500 },   // mount: Extra = its monster template
			new ItemT { Name = "Giap nam", Kind = 2, Gender = 1, Def = 5, Extra = 3, Price = 250 },
		};
		public static readonly MobT[] MobTs =
		{
			new MobT { Name = "Tho trang", Hp = 60, Lv = 1, Exp = 10, Atk = 3 },
			new MobT { Name = "Soi xam", Hp = 200, Lv = 3, Exp = 30, Atk = 8 },
			new MobT { Name = "Ong vang", Hp = 120, Lv = 2, Exp = 20, Atk = 5 },
			new MobT { Name = "Gau nau", Hp = 600, Lv = 6, Exp = 80, Atk = 15 },
		};
		public static readonly NpcT[] NpcTs =
		{
			new NpcT { Name = "Ba Hoa", Body = 2, Head = 1, Leg = 0, Menu = new[] { new[] { "Mua thuoc" }, new[] { "Ban vat pham" }, new[] { "Sap hang", "Bay ban", "Xem sap hang" }, new[] { "Lat the" }, new[] { "Vong quay" } } },
			new NpcT { Name = "Ong Ren", Body = 3, Head = 5, Leg = 4, Menu = new[] { new[] { "Mua trang bi" }, new[] { "Ban vat pham" }, new[] { "Nang cap", "Thuong", "Bao ve bang luong" }, new[] { "Ghep da", "Tra bang xu", "Tra bang xu va yen", "Ghep bua" }, new[] { "Chuyen hoa", "Tach da", "Dung bua", "Dung 20 phu", "Chuyen cap" } } },
			new NpcT { Name = "Co Thu Kho", Body = 6, Head = 10, Leg = 7, Menu = new[] { new[] { "Ruong do" } } },
			new NpcT { Name = "Truong Lang", Body = 8, Head = 11, Leg = 9, Menu = new[] { new[] { "Nhiem vu" }, new[] { "Vao truong", "Truong Kiem", "Truong Tieu" }, new[] { "Noi chuyen" }, new[] { "Tu dong", "Tuy chon", "Danh sach nhat" } } },
			new NpcT { Name = "Ong Do", Body = 18, Head = 11, Leg = 19, Menu = new[] { new[] { "Hoi chuyen" }, new[] { "Doi khu" }, new[] { "Phan thuong" }, new[] { "Do vui" }, new[] { "Dich chuyen", "Rung Thong", "Nui Da" }, new[] { "Cau do" } } },
			new NpcT { Name = "Ba Tin", Body = 12, Head = 10, Leg = 13, Menu = new[] { new[] { "Nhiem vu phu" }, new[] { "Loi dai" }, new[] { "Xep hang" }, new[] { "Thu thach" }, new[] { "Qua cap do" } } },
		};
		// shop list type (S->C 33 / C->S -30/-103) -> item template indexes; the position is the shop index
		public static readonly ShopT[] Shops = { new ShopT { Type = 14, Items = new[] { 24, 25, 26, 27 } }, new ShopT { Type = 15, Items = new[] { 17, 18, 19, 20, 21, 22, 23 } }, new ShopT { Type = 20, Items = new[] { 0, 1, 2, 3, 94, 95, 269, 270, 271, 340, 454, 455, 456, 457, 96 } } };
		// body part table (nj_part): type per part id; 0/1/2/3 have 8/18/10/2 frames (model/BodyPart.cs)
		public static readonly int[] PartTypes = { 2, 0, 1, 1, 2, 0, 1, 2, 1, 2, 0, 0, 1, 2, 3, 3, 3, 3, 1, 2 };
		public static readonly long[] Exps = Enumerable.Range(0, 60).Select(i => 50L * i * (i + 1)).ToArray();
		public static readonly List<ClassT> Classes = new List<ClassT>();
		public static readonly Dictionary<int, SkillT> Skills = new Dictionary<int, SkillT>();
		public const int QuestMob = 0, QuestCount = 5, MaMob = 219, SkillBook = 16;

		static SkillInfoT Info(ClassT c, int id, string name, int useType, int mp, int rx, int ry, int dmg, int opt, params int[] ids)
		{
			var si = new SkillInfoT { Id = id, Name = name, LvMax = ids.Length, UseType = useType, Icon = 2000 + id, Detail = name };
			for (int i = 0; i < ids.Length; i++)
			{
				var s = new SkillT { Id = ids[i], Info = id, Level = i + 1, Req = 1 + i * 5, Mp = mp + i * 3, Time = 600, RangeX = rx, RangeY = ry, Dmg = dmg * (i + 1), Opt = opt };
				si.Levels.Add(s); Skills[s.Id] = s;
			}
			c.Skills.Add(si);
			return si;
		}

		static World()
		{
			var c0 = new ClassT { Name = "Chua vao truong" }; Info(c0, 0, "Danh thuong", 1, 0, 40, 30, 5, 0, 0); Classes.Add(c0);
			var c1 = new ClassT { Name = "Truong Kiem" }; Info(c1, 1, "Chem gio", 1, 5, 60, 30, 12, 0, 10, 11, 12); Info(c1, 2, "Kien cuong", 0, 0, 0, 0, 3, 1, 20, 21, 22); Info(c1, 6, "Kiem khi", 1, 8, 90, 30, 18, 0, 60, 61).Book = SkillBook; Classes.Add(c1);
			var c2 = new ClassT { Name = "Truong Tieu" }; Info(c2, 3, "Phi tieu", 1, 5, 150, 40, 10, 0, 30, 31, 32); Info(c2, 4, "Than toc", 0, 0, 0, 0, 20, 2, 40, 41, 42); Classes.Add(c2);
			AddMap(8, "Lang Tre", 1, new[] { 7, 9 }, new[] { 0, 1, 2, 3 }, new[] { 0, 0, 0 });
			Maps[8].Npcs.Add(new NpcI { Tpl = 4, X = 120, Y = Maps[8].GroundY });   // Ong Do, Ba Tin (Handlers.Character.cs)
			Maps[8].Npcs.Add(new NpcI { Tpl = 5, X = 825, Y = Maps[8].GroundY });
			AddMap(9, "Rung Thong", 2, new[] { 8, 10 }, new int[0], new[] { 1, 1, 1, 2, 2 });
			AddMap(10, "Nui Da", 3, new[] { 9, 11 }, new[] { 3 }, new[] { 3, 3, 1, 1 });
			// the teleport items at the template ids the client checks (35/37: the go-to menu, 279: go to a player)
			Items = Items.Concat(Enumerable.Range(Items.Length, Math.Max(0, 280 - Items.Length)).Select(i => new ItemT { Name = "Vat pham " + i, Kind = 20 })).ToArray();
			Items[35] = new ItemT { Name = "Giay dich chuyen", Kind = 20, Price = 50, Stack = true };
			Items[37] = new ItemT { Name = "Giay dich chuyen vinh vien", Kind = 20, Price = 500 };
			Items[279] = new ItemT { Name = "Phu tim ban", Kind = 20, Price = 100, Stack = true };
			Items[SkillBook] = new ItemT { Name = "Sach Kiem khi", Kind = 20, Price = 300 };   // used (op 11): -30/-102 (Handlers.Items.cs)
			// the crafting and card-flip templates at the ids the client checks (Craft, Handlers.Shops.cs);
			// the templates 0-11 above move to 17-28 there (Craft.Moved)
			Items = Items.Concat(Enumerable.Range(Items.Length, Math.Max(0, 458 - Items.Length)).Select(i => new ItemT { Name = "Vat pham " + i, Kind = 20 })).ToArray();
			Craft.Templates(Items);
		}

		// waysTo lists the destinations in the order of the client's route table TileMap.mapGT[id]
		static void AddMap(int id, string name, int type, int[] waysTo, int[] npcs, int[] mobs)
		{
			var m = new MapI { Id = id, Name = name, Type = type };
			m.Tiles = new byte[m.W * m.H];
			for (int x = 0; x < m.W; x++) { m.Tiles[10 * m.W + x] = 1; m.Tiles[11 * m.W + x] = 2; }
			for (int x = 14; x < 20; x++) m.Tiles[7 * m.W + x] = 3; // a ledge
			int gy = m.GroundY, wpx = m.W * 24;
			m.Ways.Add(new Way { L = 0, T = gy - 72, R = 24, B = gy, To = waysTo[0] });
			m.Ways.Add(new Way { L = wpx - 24, T = gy - 72, R = wpx, B = gy, To = waysTo[1] });
			for (int i = 0; i < npcs.Length; i++) m.Npcs.Add(new NpcI { Tpl = npcs[i], X = 300 + i * 150, Y = gy });
			for (int i = 0; i < mobs.Length; i++)
			{
				var t = MobTs[mobs[i]];
				m.Mobs.Add(new Mob { Idx = i, Tpl = mobs[i], Hp = t.Hp, HpMax = t.Hp, Lv = t.Lv, X = 900 + i * 100, Y = gy });
			}
			Maps[id] = m;
		}

		public static Ch FindChar(string name)
		{
			foreach (var a in Accounts.Values) foreach (var c in a.Chars) if (c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) return c;
			return null;
		}
		public static Session FindOnline(string name) { return Online.FirstOrDefault(s => s.Me != null && s.Me.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); }
		public static Session FindOnline(int id) { return Online.FirstOrDefault(s => s.Me != null && s.Me.Id == id); }

		public static Ch NewChar(string name, int gender, int head)
		{
			var c = new Ch { Id = NextCharId++, Name = name, Gender = gender, Head = head, Xu = 1000, Yen = 500 };
			c.Skills.Add(0);
			c.Bag[0] = new Slot { Tpl = 24, Qty = 5 };
			c.Bag[1] = new Slot { Tpl = 26, Qty = 5 };
			c.Bag[2] = new Slot { Tpl = 18 };
			c.Bag[3] = new Slot { Tpl = 13 };
			c.Bag[4] = new Slot { Tpl = 14 };
			c.Bag[5] = new Slot { Tpl = 35, Qty = 3 };
			c.Bag[6] = new Slot { Tpl = 37 };
			c.Bag[7] = new Slot { Tpl = 279 };
			c.Bag[8] = new Slot { Tpl = 15 };
			c.Bag[9] = new Slot { Tpl = 23 };
			c.Body[2] = new Slot { Tpl = 19 };
			c.Body[6] = new Slot { Tpl = 22 };
			c.Hp = c.HpMax; c.Mp = c.MpMax;
			return c;
		}

		// ---- data blobs ----
		static byte[] Table(Func<W, W> f) { return f(new W(0)).Data; }

		public static byte[] DataBlob()
		{
			var w = new W(0).B(DataVer);
			w.Blob(Table(t => t.S(0)));                  // nj_arrow: s count (none)
			w.Blob(Table(t => { t.S(180); for (int i = 0; i < 180; i++) t.B(1).S(3000 + i).B(0).B(0); return t; }));   // nj_effect: s count; count x (b frames; frames x (s imageId, b dx, b dy)), ids up to the client's 179
			w.Blob(Table(t => t.S(0)));                  // nj_image: s count 0 -> every image id comes by -28/-115
			w.Blob(Table(t =>                            // nj_part: s n; n x (b type; frames(type) x (s imageId, b dx, b dy))
			{
				t.S(PartTypes.Length);
				int[] frames = { 8, 18, 10, 2 };
				foreach (int ty in PartTypes) { t.B(ty); for (int f = 0; f < frames[ty]; f++) t.S(100 + ty * 20 + f).B(0).B(0); }
				return t;
			}));
			w.Blob(Table(t =>                            // nj_skill: s n; n x (s id, s iconImageId, b nFrames(0)), id = skill template id
			{
				t.S(50);
				for (int i = 0; i < 50; i++) t.S(i).S(2000 + i).B(0);
				return t;
			}));
			Handlers.QuestTables(w);                     // bn3/bo: per main quest and step the NPC and the map (Handlers.Character.cs)
			// the client's table holds each level's own experience (GameScr.a sums it); Exps is the running total
			w.B(Exps.Length); for (int i = 0; i < Exps.Length; i++) w.L(Exps[i] - (i > 0 ? Exps[i - 1] : 0));
			foreach (int[] t in Craft.Tables()) { w.B(t.Length); foreach (int v in t) w.I(v); }   // aW..bf (Craft, Handlers.Shops.cs)
			string[] eff = { "Hoi HP", "Hoi MP", "Tang toc" };
			w.B(eff.Length); for (int i = 0; i < eff.Length; i++) w.B(0).B(i).U(eff[i]).S(30);
			return w.Data;
		}

		public static byte[] MapBlob()
		{
			var w = new W(0).B(MapVer);
			int n = Maps.Keys.Max() + 2;
			w.B(n);
			for (int i = 0; i < n; i++) w.U(Maps.ContainsKey(i) ? Maps[i].Name : "Vung dat " + i);
			w.B(NpcTs.Length);
			foreach (var t in NpcTs)
			{
				w.U(t.Name).S(t.Body).S(t.Head).S(t.Leg).B(t.Menu.Length);
				foreach (var row in t.Menu) { w.B(row.Length); foreach (var s in row) w.U(s); }
			}
			w.B(MaMob + 1);                              // the templates, up to the code check's monster
			for (int i = 0; i <= MaMob; i++) w.B(0).U(i < MobTs.Length ? MobTs[i].Name : "Ma").I(i < MobTs.Length ? MobTs[i].Hp : 1).B(0).B(0);
			return w.Data;
		}

		public static byte[] SkillBlob()
		{
			var w = new W(0).B(SkillVer).B(OptNames.Length);
			foreach (var s in OptNames) w.U(s);
			w.B(Classes.Count);
			foreach (var c in Classes)
			{
				w.U(c.Name).B(c.Skills.Count);
				foreach (var si in c.Skills)
				{
					w.B(si.Id).U(si.Name).B(si.LvMax).B(si.UseType).S(si.Icon).U(si.Detail).B(si.Levels.Count);
					foreach (var s in si.Levels) w.S(s.Id).B(s.Level).B(s.Req).S(s.Mp).I(s.Time).S(s.RangeX).S(s.RangeY).B(1).B(1).S(s.Dmg).B(s.Opt);
				}
			}
			return w.Data;
		}

		public static byte[] ItemBlob()
		{
			var w = new W(0).B(ItemVer).B(OptNames.Length);
			foreach (var s in OptNames) w.U(s).B(1);
			w.S(Items.Length);
			for (int i = 0; i < Items.Length; i++)
			{
				var t = Items[i];
				w.B(t.Kind).B(t.Gender).U(t.Name).U(t.Detail ?? t.Name).B(t.Lv).S(1000 + i).S(t.Extra).Bo(t.Stack);
			}
			return w.Data;
		}

		public static byte[] Layout(MapI m)
		{
			var w = new W(0).B(m.W).B(m.H);
			return w.Raw(m.Tiles).Data;
		}
	}
}
