// Stand-in for the game server: the item jobs (use, equip and unequip, mounts, split, details,
// storage chest). Registered after the built-in handlers (Handlers.cs), so a handler here
// replaces the built-in one for the same command. Pick-up (-14), drop (-12), sort (-30/-107,
// -30/-106) and the chest coins (-30/-105, -30/-104) stay as Handlers.cs answers them.
// Each answer is written in the layout the client's reader takes:
//   11  b bag index, i hpmax, i mpmax, b speed, s 0, s 0      (MessageHandler.2 case 11, Char.a, readParam)
//   15  b body slot, b bag index                              (Char.itemBodyToBag)
//   16  b box index, b bag index                              (Char.itemBoxToBag)
//   17  b bag index, b box index                              (Char.itemBagToBox)
//   108 b mount slot, b bag index                             (Char.b(Message))
//   -30/-124 the stat block after an unequip (readParam, exp, points)
//   42 / 94 / 104 the item details (MessageHandler.5 requestItemInfo, MessageHandler ReadItemBodyInfo / ReadEquippedItemInfo);
//       42 for a shop's list type (14, 15, 20) answers that shop's stock with its buy prices, for 39 the clan store's item
//   -30/-102 b bag index, s skill id: a skill book teaches its skill
//   -30/-54 the five mount slots, -30/-69 / -30/-68 the ridden mount (own / another player's)
using System;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		static partial void RegisterItems()
		{
			InGame(11, Plain, UseOrEquip);
			InGame(15, Plain, TakeOff);
			InGame(108, Plain, TakeOffMount);
			InGame(-28, -85, Split);
			InGame(42, Plain, (s, r) => { int f = r.B(), i = r.UB(); var shop = World.Shops.FirstOrDefault(x => x.Type == f); if (shop != null) { if (i < shop.Items.Length) s.Send(Details(new W(42).B(f).B(i).L(-1), new Slot { Tpl = shop.Items[i] }, true)); return; } Slot[] a = f == 3 ? s.Me.Bag : f == 4 ? s.Me.Box : f == 5 ? s.Me.Body : f == 39 ? ClanOf(s.Me)?.Store.ToArray() : null; if (a == null || i >= a.Length || a[i] == null) return; s.Send(Details(new W(42).B(f).B(i).L(-1), a[i])); });
			InGame(94, Plain, (s, r) => { var o = World.FindOnline(r.I()); int i = r.UB(); if (o == null || i >= o.Me.Body.Length || o.Me.Body[i] == null) { s.Say("Nguoi choi khong truc tuyen."); return; } s.Send(Details(new W(94).B(i).L(-1), o.Me.Body[i])); });
			InGame(104, Plain, (s, r) => { int id = r.I(); var x = Stalls.FirstOrDefault(t => t.Id == id); if (x == null) { s.Say("Vat pham da duoc ban."); return; } var w = new W(104).I(id).I(Math.Max(1, x.It.T.Price / 4)); if (x.It.T.Kind <= 15) Options(w.B(x.It.Level).B(0), x.It); s.Send(w); });
			InGame(16, Plain, (s, r) => MoveBox(s, r.B(), false));
			InGame(17, Plain, (s, r) => MoveBox(s, r.B(), true));
		}

		// Options shown in the detail panels (42, 94, 104, -30/-54), from the template (World.OptNames: 0 attack, 1 defence, 2 hp)
		// and, on gear, 85 the charm form's stage.
		static W Options(W w, Slot it)
		{
			var t = it.T;
			if (t.Atk > 0) w.B(0).S(t.Atk + it.Level);
			if (t.Def > 0) w.B(1).S(t.Def + it.Level).B(2).S(t.Def * 5);
			if (t.Kind <= 9) w.B(85).S(it.Stage);
			return w;
		}

		// 42 / 94 tail: i sell price (yen), then for equipment and mount items b property and the options.
		// A shop's stock (42 with the shop's list type) has the three buy prices instead: i xu, i yen (the price), i luong.
		static W Details(W w, Slot it, bool shop = false)
		{
			if (shop) w.I(0).I(it.T.Price).I(0);
			else w.I(Math.Max(1, it.T.Price / 4));
			if (it.T.Kind <= 15 || it.T.Kind >= 29 && it.T.Kind <= 33) Options(w.B(0), it);
			return w;
		}

		static bool IsMount(ItemT t) { return t.Kind >= 29 && t.Kind <= 33; }

		// Op 11: potions are drunk (18 takes one from the stack), equipment goes on (11), a mount item
		// goes into its mount slot (-30/-54). The gender and level of the template must fit.
		static void UseOrEquip(Session s, R r)
		{
			int i = r.B(); var c = s.Me;
			if (i < 0 || i >= c.Bag.Length || c.Bag[i] == null) return;
			var it = c.Bag[i]; var t = it.T;
			if (t.Gender != 2 && t.Gender != c.Gender) { s.Say("Vat pham khong hop gioi tinh."); return; }
			if (c.Level < t.Lv) { s.Say("Can dat cap " + t.Lv + "."); return; }
			if (t.Kind == 16 || t.Kind == 17)
			{
				if (c.Hp <= 0) return;
				if (--it.Qty <= 0) c.Bag[i] = null;
				s.Send(new W(18).B(i).S(1));
				if (t.Kind == 16) { c.Hp = Math.Min(c.HpMax, c.Hp + t.Hp); s.Send(new W(-30, -122).I(c.Hp)); s.ToOthers(new W(-30, -119).I(c.Id).I(c.Hp).I(c.HpMax)); }
				else { c.Mp = Math.Min(c.MpMax, c.Mp + t.Mp); s.Send(new W(-30, -121).I(c.Mp)); }
				return;
			}
			if (t.Kind <= 15)
			{
				c.Bag[i] = c.Body[t.Kind];
				c.Body[t.Kind] = it;
				c.Hp = Math.Min(c.Hp, c.HpMax); c.Mp = Math.Min(c.Mp, c.MpMax);
				s.Send(new W(11).B(i).I(c.HpMax).I(c.MpMax).B(c.Speed).S(0).S(0));
				s.ToOthers(Session.PlayerMsg(116, s));
				s.ToOthers(new W(-30, -119).I(c.Id).I(c.Hp).I(c.HpMax));
				return;
			}
			if (IsMount(t))
			{
				int k = t.Kind - 29;
				c.Bag[i] = c.Mounts[k];
				c.Mounts[k] = it;
				// 11 first, while the client's slot still holds the item (it reads its kind; Char.a
				// leaves a non-equipment item where it is), then the mount slots and the bag slot.
				s.Send(new W(11).B(i).I(c.HpMax).I(c.MpMax).B(c.Speed).S(0).S(0));
				s.ToMap(Mounts(s));
				s.SlotMsg(i);
				if (k == 4) Ride(s);
				return;
			}
			// a skill book teaches its skill of the own class at level 1: -30/-102 b bag index, s skill id
			var book = World.Classes.SelectMany(k => k.Skills).FirstOrDefault(k => k.Book == it.Tpl);
			if (book != null)
			{
				if (!World.Classes[c.Cls].Skills.Contains(book)) { s.Say("Sach nay khong danh cho truong cua ban."); return; }
				if (c.Skills.Any(id => World.Skills[id].Info == book.Id)) { s.Say("Ban da hoc " + book.Name + "."); return; }
				c.Bag[i] = null;
				c.Skills.Add(book.Levels[0].Id);
				s.Send(new W(-30, -102).B(i).S(book.Levels[0].Id));
				return;
			}
			s.Say("Khong the dung vat pham nay.");
		}

		// Op 15: the worn item at body slot k goes to the first free bag slot.
		static void TakeOff(Session s, R r)
		{
			int k = r.B(); var c = s.Me;
			if (k < 0 || k >= c.Body.Length || c.Body[k] == null) return;
			int i = Array.IndexOf(c.Bag, null);
			if (i < 0) { s.Say("Hanh trang da day."); return; }
			c.Bag[i] = c.Body[k]; c.Body[k] = null;
			c.Hp = Math.Min(c.Hp, c.HpMax); c.Mp = Math.Min(c.Mp, c.MpMax);
			s.Send(new W(15).B(k).B(i));
			s.Send(Stats(s));
			s.ToOthers(Session.PlayerMsg(116, s));
			s.ToOthers(new W(-30, -119).I(c.Id).I(c.Hp).I(c.HpMax));
		}

		// Op 108: the item in mount slot k goes to the first free bag slot.
		static void TakeOffMount(Session s, R r)
		{
			int k = r.B(); var c = s.Me;
			if (k < 0 || k >= c.Mounts.Length || c.Mounts[k] == null) return;
			int i = Array.IndexOf(c.Bag, null);
			if (i < 0) { s.Say("Hanh trang da day."); return; }
			c.Bag[i] = c.Mounts[k]; c.Mounts[k] = null;
			s.Send(new W(108).B(k).B(i));
			s.ToOthers(Mounts(s));
			if (k == 4) Ride(s);
			s.Send(Stats(s));
		}

		// -30/-124: readParam (hpmax, mpmax, speed), exp, skill points, potential points, the four stats.
		static W Stats(Session s)
		{
			var c = s.Me;
			return new W(-30, -124).I(c.HpMax).I(c.MpMax).B(c.Speed).L(c.Exp).S(c.SkillPts).S(c.Pot).S(c.Stats[0]).S(c.Stats[1]).I(c.Stats[2]).I(c.Stats[3]);
		}

		// -30/-54: i char id; 5 x (s template or -1; b level, l expiry (-1: none), b property, b n, n x (b, s)).
		public static W Mounts(Session s)
		{
			var w = new W(-30, -54).I(s.Me.Id);
			foreach (var m in s.Me.Mounts)
			{
				if (m == null) { w.S(-1); continue; }
				w.S(m.Tpl).B(m.Level).L(-1).B(0);
				var o = Options(new W(0), m).Data;
				w.B(o.Length / 3).Raw(o);
			}
			return w;
		}

		// The ridden mount (slot 4; its template's Extra is the monster template): -30/-69 to the
		// rider, -30/-68 to the others on the map.
		static void Ride(Session s)
		{
			var m = s.Me.Mounts[4];
			int id = m == null ? 0 : m.T.Extra;
			var own = new W(-30, -69).B(id);
			if (id > 0) own.B(0);
			s.Send(own);
			s.ToOthers(new W(-30, -68).I(s.Me.Id).B(id).B(0));
		}

		// On entering a map (Session.EnterMap): the mount slots and ridden mounts of everyone there.
		public static void ShowMounts(Session s)
		{
			s.Send(Mounts(s));
			if (s.Me.Mounts[4] != null) Ride(s);
			foreach (var o in s.Others)
			{
				o.Send(Mounts(s));
				s.Send(Mounts(o));
				if (o.Me.Mounts[4] != null) s.Send(new W(-30, -68).I(o.Me.Id).B(o.Me.Mounts[4].T.Extra).B(0));
			}
		}

		// -28/-85: b bag index, i quantity; the quantity moves to a new slot (7 for the old stack, 8 for the new).
		static void Split(Session s, R r)
		{
			int i = r.B(), n = r.I(); var c = s.Me;
			if (i < 0 || i >= c.Bag.Length || c.Bag[i] == null || n <= 0 || n >= c.Bag[i].Qty) { s.Say("So luong khong hop le."); return; }
			int j = Array.IndexOf(c.Bag, null);
			if (j < 0) { s.Say("Hanh trang da day."); return; }
			var it = c.Bag[i];
			it.Qty -= n;
			c.Bag[j] = new Slot { Tpl = it.Tpl, Level = it.Level, Locked = it.Locked, Qty = n };
			s.Send(new W(7).B(i).S(it.Qty));
			s.SlotMsg(j);
		}

		// Ops 16 (box -> bag) and 17 (bag -> box): the item moves to the first free slot on the other side.
		static void MoveBox(Session s, int from, bool toBox)
		{
			var c = s.Me;
			Slot[] src = toBox ? c.Bag : c.Box, dst = toBox ? c.Box : c.Bag;
			if (from < 0 || from >= src.Length || src[from] == null) return;
			int to = Array.IndexOf(dst, null);
			if (to < 0) { s.Say(toBox ? "Ruong da day." : "Hanh trang da day."); return; }
			dst[to] = src[from]; src[from] = null;
			s.Send(new W(toBox ? 17 : 16).B(from).B(to));
		}
	}
}
