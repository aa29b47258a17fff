// Stand-in for the game server: shops and trade (NPC menus that open the shop panels, the general
// store with its bag tab for selling, player stalls 102/103/105, the trade finish 46, the lucky
// wheel dialog 53/92, the card flip -28/-72) and crafting (upgrade 21, stone combining 19/20,
// the transfer forms 22/111/112/110 and the three-slot form -28/-88). Registered after the
// built-in handlers (Handlers.cs), so a handler here replaces the built-in one for the same command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	// The crafting templates and the ten tables of the data blob (network/MessageHandler.GameData.cs
	// LoadRmsAndTables: aW, aX, aY, aZ, ba, bb, bc, bd, be, bf). No dependency on Handlers, so
	// World's static constructor may call it.
	public static class Craft
	{
		// stones at template ids 0-11: the client reads a stone's tier from its template id (aW and ba
		// by template id, the combine form's target is the entry after the sum's); the items that
		// stood there move up by Moved (17-28). The gear is above the ids the client reads as a
		// class's gear (40-93, GameScr DrawItemPanel), as the world's gear is for every class.
		public const int Stones = 12, Moved = 17, Sword = 94, Coat = 95, GoldSword = 96;
		public const int Scroll1 = 269, Scroll3 = 271, Ticket = 340, Rune = 454, Charm1 = 455, Charm3 = 457;
		public const int Levels = 17;

		public static void Templates(ItemT[] items)
		{
			for (int i = 0; i < Stones; i++)
			{
				items[i + Moved] = items[i];
				items[i] = new ItemT { Name = "Da cap " + (i + 1), Kind = 26, Price = 30 * Pow3(i) };
			}
			items[Stones] = new ItemT { Name = "Vat pham " + Stones, Kind = 20 };
			items[Sword] = new ItemT { Name = "Kiem bac", Kind = 1, Lv = 10, Atk = 25, Extra = 14, Price = 600 };
			items[Coat] = new ItemT { Name = "Ao da", Kind = 2, Lv = 10, Def = 8, Extra = 2, Price = 500 };
			items[GoldSword] = new ItemT { Name = "Kiem vang", Kind = 1, Lv = 50, Atk = 60, Extra = 14, Price = 500 };
			for (int i = Scroll1; i <= Scroll3; i++) items[i] = new ItemT { Name = "Giay chuyen cap " + (i - Scroll1 + 1), Kind = 20, Price = 200 };
			items[Ticket] = new ItemT { Name = "The lat bai", Kind = 20, Price = 50, Stack = true };
			// one bag slot a rune: the rune form counts twenty items (GameService op 112)
			items[Rune] = new ItemT { Name = "Phu luyen", Kind = 20, Price = 10 };
			for (int i = Charm1; i <= Charm3; i++) items[i] = new ItemT { Name = "Bua cap " + (i - Charm1 + 1), Kind = 20, Price = 50 * (i - Charm1 + 1) };
		}

		static int Pow3(int k) { int p = 1; while (k-- > 0) p *= 3; return p; }

		// aW: stone points by template id (a stone of tier k is worth three of tier k - 1); ba: the
		// combine price of the resulting stone; by item level: aX/aY/aZ the points for 100 % (armour,
		// jewel, weapon), bb/bc/bd the coin cost, be the cap of the chance in %, bf the luong of the
		// protected upgrade.
		public static int[] Points()
		{
			return Enumerable.Range(0, Stones).Select(k => 10 * Pow3(k)).ToArray();
		}

		public static int[][] Tables()
		{
			var ba = Enumerable.Range(0, Stones).Select(k => 100 * k * k).ToArray();
			Func<Func<int, int>, int[]> lv = f => Enumerable.Range(0, Levels).Select(f).ToArray();
			return new[]
			{
				Points(), lv(l => 20 * (l + 1) * (l + 1)), lv(l => 20 * (l + 1) * (l + 1)), lv(l => 20 * (l + 1) * (l + 1)), ba,
				lv(l => 200 * (l + 1)), lv(l => 150 * (l + 1)), lv(l => 250 * (l + 1)), lv(l => Math.Max(10, 100 - 20 * l)), lv(l => l),
			};
		}

		// The divisor and coin tables the client picks by kind (Item.IsArmorSlot/IsAccessorySlot/IsHelmetSlot).
		public static int Table(int kind)
		{
			if (kind == 0 || kind == 2 || kind == 4 || kind == 6 || kind == 8) return 0;
			if (kind == 3 || kind == 5 || kind == 7 || kind == 9) return 1;
			return kind == 1 ? 2 : -1;
		}

		// Highest level an item of this required level reaches (model/Item.cs GetRequiredTier).
		public static int Tier(int lv)
		{
			if (lv <= 0 || lv >= 60) return 16;
			return lv < 20 ? 4 : lv < 40 ? 8 : lv < 50 ? 12 : 14;
		}
	}

	public sealed class Stall { public int Id, Seller, Price; public string Name; public Slot It; public long Until; }

	public static partial class Handlers
	{
		static readonly List<Stall> Stalls = new List<Stall>();
		static int nextStall = 1;
		const int StallFee = 500, StallSeconds = 3600;

		// lucky wheel: one round at a time; bets by character id
		static long wheelEnd;
		static readonly Dictionary<int, int> Bets = new Dictionary<int, int>();
		// the players whose wheel dialog is open (53 sent, 92: 102 not yet)
		static readonly HashSet<Session> WheelOpen = new HashSet<Session>();
		static string lastWinner = "";
		const int WheelSeconds = 60, WheelKind = 1;

		static partial void RegisterShops()
		{
			Action<Session, R> npcMenu, op92;
			Table.TryGetValue(Key(29, Plain), out npcMenu);
			Table.TryGetValue(Key(92, Plain), out op92);
			InGame(29, Plain, (s, r) => ShopMenu(s, r, npcMenu));
			InGame(46, Plain, TradeDone);
			InGame(102, Plain, StallPut);
			InGame(105, Plain, StallBuy);
			InGame(92, Plain, (s, r) => Wheel(s, r, op92));
			InGame(-28, -72, CardFlip);
			InGame(21, Plain, Upgrade);
			InGame(19, Plain, (s, r) => Combine(s, r, true));
			InGame(20, Plain, (s, r) => Combine(s, r, false));
			InGame(22, Plain, Dismantle);
			InGame(111, Plain, CharmUp);
			InGame(112, Plain, RuneUp);
			InGame(110, Plain, CharmCombine);
			InGame(-28, -88, MoveLevel);
		}

		// ---------------- NPC menus (op 29: b npc, b menu, b sub) ----------------
		// Ba Hoa: 0 potions (panel 14), 1 sell (20), 2 stall (36 put up / 103 list), 3 card flip (38),
		// 4 lucky wheel (53). Ong Ren: 0 equipment (15), 1 sell (20), 2 upgrade (10 / 31 protected),
		// 3 combine (11 xu / 12 xu+yen / 43 charms), 4 transfer (13 dismantle / 44 charms / 45 runes / 33 three slots).
		// The stall tabs send (28, 0, tab). Anything else goes to the handler registered before.
		static void ShopMenu(Session s, R r, Action<Session, R> next)
		{
			int tpl = r.B(), menu = r.B(), sub = r.Left > 0 ? r.B() : 0;
			if (tpl == 28 && menu == 0) { s.Send(StallList(sub)); return; }
			if (tpl > 1)
			{
				if (next != null) next(s, new R(new[] { (byte)tpl, (byte)menu, (byte)sub }));
				return;
			}
			if (NearNpc(s, tpl) == null) { s.Say("Hay lai gan hon."); return; }
			int[][] types = tpl == 0
				? new[] { new[] { 14 }, new[] { 20 }, new[] { 36, -103 }, new[] { 38 }, new[] { -53 } }
				: new[] { new[] { 15 }, new[] { 20 }, new[] { 10, 31 }, new[] { 11, 12, 43 }, new[] { 13, 44, 45, 33 } };
			if (menu < 0 || menu >= types.Length || sub < 0 || sub >= types[menu].Length) { s.Say("Chuc nang chua co."); return; }
			int type = types[menu][sub];
			if (type == -103) s.Send(StallList(0));
			else if (type == -53) { WheelRound(); WheelOpen.Add(s); s.Send(WheelMsg(s)); }
			else s.Send(new W(30).B(type));
		}

		// ---------------- trade finish (op 46) ----------------
		// As the built-in one, but the offered items are already out of the client's bag (the trade
		// window holds them), so only the received ones go out (8), then 58 with the new xu.
		static void TradeDone(Session s, R r)
		{
			var t = s.Trade; if (t == null || !t.OfferA || !t.OfferB) return;
			if (t.A == s) t.OkA = true; else t.OkB = true;
			(t.A == s ? t.B : t.A).Send(new W(46));
			if (!t.OkA || !t.OkB) return;
			Ch a = t.A.Me, b = t.B.Me;
			var ga = t.ItemsA.Select(i => a.Bag[i]).ToList(); var gb = t.ItemsB.Select(i => b.Bag[i]).ToList();
			if (ga.Contains(null) || gb.Contains(null) || a.Bag.Count(x => x == null) + ga.Count < gb.Count || b.Bag.Count(x => x == null) + gb.Count < ga.Count || a.Xu < t.XuA || b.Xu < t.XuB)
			{ t.A.Say("Giao dich that bai: khong du cho hoac tien."); t.B.Say("Giao dich that bai: khong du cho hoac tien."); EndTrade(t, true); return; }
			foreach (int i in t.ItemsA) a.Bag[i] = null;
			foreach (int i in t.ItemsB) b.Bag[i] = null;
			Give(t.A, gb); Give(t.B, ga);
			a.Xu += t.XuB - t.XuA; b.Xu += t.XuA - t.XuB;
			t.A.Send(new W(58).I(a.Xu)); t.B.Send(new W(58).I(b.Xu));
			EndTrade(t, false);
		}

		// ---------------- player stalls ----------------
		// Tabs of the stall list (CString.hH): weapons, clothes, jewels, others.
		static int StallTab(ItemT t) { int k = Craft.Table(t.Kind); return k == 2 ? 0 : k == 0 ? 1 : k == 1 ? 2 : 3; }

		// S->C 103: b tab, i count, count x (i id, i seconds left, us amount, utf seller, i price, s template)
		static W StallList(int tab)
		{
			Stalls.RemoveAll(x => x.Until < World.Now && Expire(x));
			var l = Stalls.Where(x => StallTab(x.It.T) == tab).ToList();
			var w = new W(103).B(tab).I(l.Count);
			foreach (var x in l) w.I(x.Id).I((int)((x.Until - World.Now) / 1000)).S(x.It.Qty).U(x.Name).I(x.Price).S(x.It.Tpl);
			return w;
		}

		// An expired stall goes back to its seller's chest (or stays listed when the chest is full).
		static bool Expire(Stall x)
		{
			var c = World.FindChar(x.Name);
			int i = c == null ? -1 : Array.IndexOf(c.Box, null);
			if (i < 0) return false;
			c.Box[i] = x.It;
			return true;
		}

		// op 102: b bag index, i price. The stall costs StallFee xu (the client offers the key only from 5000 xu).
		static void StallPut(Session s, R r)
		{
			int i = r.B(), price = r.I(); var c = s.Me;
			if (i < 0 || i >= c.Bag.Length || c.Bag[i] == null) return;
			if (c.Bag[i].Locked) { s.Say("Vat pham da khoa, khong the bay ban."); return; }
			if (price <= 0) { s.Say("Gia ban khong hop le."); return; }
			if (c.Xu < StallFee) { s.Say("Can " + StallFee + " xu de bay ban."); return; }
			c.Xu -= StallFee;
			Stalls.Add(new Stall { Id = nextStall++, Seller = c.Id, Name = c.Name, Price = price, It = c.Bag[i], Until = World.Now + StallSeconds * 1000L });
			c.Bag[i] = null;
			s.Send(new W(102).B(i).I(c.Xu));
		}

		// op 105: i stall id. The buyer pays xu, the seller gets them; the item goes to the buyer's bag.
		static void StallBuy(Session s, R r)
		{
			int id = r.I(); var c = s.Me;
			var x = Stalls.FirstOrDefault(k => k.Id == id);
			if (x == null) { s.Say("Vat pham da duoc ban."); return; }
			if (x.Seller == c.Id) { s.Say("Khong the mua vat pham cua chinh minh."); return; }
			if (c.Xu < x.Price) { s.Say("Khong du xu."); return; }
			int i = Array.IndexOf(c.Bag, null);
			if (i < 0) { s.Say("Hanh trang da day."); return; }
			Stalls.Remove(x);
			c.Xu -= x.Price;
			c.Bag[i] = x.It;
			var seller = World.FindChar(x.Name);
			if (seller != null) seller.Xu += x.Price;
			var so = World.FindOnline(x.Seller);
			if (so != null) { so.MoneyMsg(); so.Say(c.Name + " da mua " + x.It.T.Name + " voi gia " + x.Price + " xu."); }
			s.MoneyMsg();
			s.SlotMsg(i);
			s.Send(StallList(StallTab(x.It.T)));
		}

		// ---------------- lucky wheel (53 "typemoi", answered by op 92) ----------------
		// op 92: s code (100 bet / 101 refresh / 102 close), utf text, b kind. The General menu's
		// gift code sends the same 100 (CCanvas 1700): without an open wheel it is a gift code. Other
		// codes (the teleport scroll's 279) go to the handler registered before.
		static void Wheel(Session s, R r, Action<Session, R> next)
		{
			int code = r.S(); string text = r.U();
			if (code < 100 || code > 102 || r.Left < 1)
			{
				var w = new W(0).S(code).U(text);
				if (next != null) next(s, new R(w.Data));
				return;
			}
			r.B();
			if (code == 100 && !WheelOpen.Contains(s)) { s.Say("Ma qua tang " + text.Trim() + " khong hop le hoac da het han."); return; }
			WheelRound();
			if (code == 102) { WheelOpen.Remove(s); s.Send(new W(57)); return; }
			if (code == 100)
			{
				int n;
				if (!int.TryParse(text.Trim(), out n) || n <= 0) { s.Say("So xu khong hop le."); return; }
				if (n > s.Me.Xu) { s.Say("Khong du xu."); return; }
				s.Me.Xu -= n;
				int had; Bets.TryGetValue(s.Me.Id, out had); Bets[s.Me.Id] = had + n;
				s.MoneyMsg();
			}
			s.Send(WheelMsg(s));
		}

		// Ends a finished round: the winner is drawn in proportion to the bets and gets the whole pot.
		static void WheelRound()
		{
			if (World.Now < wheelEnd) return;
			if (Bets.Count > 0)
			{
				int pot = Bets.Values.Sum(), roll = Rnd.Next(pot);
				int win = Bets.First(kv => (roll -= kv.Value) < 0).Key;
				var c = World.Accounts.Values.SelectMany(a => a.Chars).FirstOrDefault(x => x.Id == win);
				if (c != null)
				{
					c.Xu += pot; lastWinner = c.Name + " thang " + pot;
					var o = World.FindOnline(win);
					if (o != null) { o.MoneyMsg(); o.Say("Ban thang vong quay: " + pot + " xu."); }
				}
				Bets.Clear();
			}
			wheelEnd = World.Now + WheelSeconds * 1000L;
		}

		// 53: utf "typemoi", utf title, s seconds left, utf heading, s own chance %, utf own share,
		// s players, utf body, b kind, utf last winner
		static W WheelMsg(Session s)
		{
			int pot = Bets.Values.Sum(), mine; Bets.TryGetValue(s.Me.Id, out mine);
			return new W(53).U("typemoi").U("Vong quay may man").S((int)((wheelEnd - World.Now) / 1000)).U("Tong giai: " + pot + " xu")
				.S(pot == 0 ? 0 : mine * 100 / pot).U(mine + "/" + pot).S(Bets.Count)
				.U("Dat xu de tham gia. Het gio, mot nguoi thang ca giai theo ty le xu da dat.").B(WheelKind).U(lastWinner);
		}

		// ---------------- card flip (-28/-72: b card) ----------------
		// Each flip uses one ticket; the nine cards are drawn from the store's goods and the chosen
		// one goes to the bag.
		static void CardFlip(Session s, R r)
		{
			int pick = r.B(); var c = s.Me;
			int t = Array.FindIndex(c.Bag, x => x != null && x.Tpl == Craft.Ticket);
			if (t < 0) { s.Say("Ban khong co " + World.Items[Craft.Ticket].Name + "."); return; }
			if (pick < 0 || pick > 8) return;
			int[] pool = { 24, 26, 0, 0, 0, 1, 1, 2, 25, 27 };
			var cards = Enumerable.Range(0, 9).Select(k => pool[Rnd.Next(pool.Length)]).ToArray();
			if (Array.IndexOf(c.Bag, null) < 0 && !c.Bag.Any(x => x != null && x.Tpl == cards[pick] && x.T.Stack)) { s.Say("Hanh trang da day."); return; }
			var w = new W(-28, -72);
			foreach (int k in cards) w.S(k);
			s.Send(w);
			// 7 / 10, not 8: the client has already counted the ticket off (GameScr.aG)
			if (--c.Bag[t].Qty > 0) s.Send(new W(7).B(t).S(c.Bag[t].Qty));
			else { c.Bag[t] = null; s.Send(new W(10).B(t)); }
			s.AddItem(cards[pick], 1);
		}

		// ---------------- crafting ----------------
		static List<int> Rest(R r) { var l = new List<int>(); while (r.Left > 0) l.Add(r.B()); return l; }
		static bool Valid(Ch c, IEnumerable<int> idx) { return idx.Distinct().Count() == idx.Count() && idx.All(i => i >= 0 && i < c.Bag.Length && c.Bag[i] != null); }

		// The client keeps the items it put on a form out of its bag; 57 (ClearState) puts them back
		// before the consumed slots are removed (10) and the results added (8).
		static void Consume(Session s, IEnumerable<int> idx)
		{
			s.Send(new W(57));
			foreach (int i in idx) { s.Me.Bag[i] = null; s.SlotMsg(i); }
		}

		// Coin costs are paid from yen first, then xu (as the shop does).
		static void Pay(Ch c, int cost) { int y = Math.Min(cost, c.Yen); c.Yen -= y; c.Xu -= cost - y; }

		// op 21: bool protected, b item, b stones... The chance is the one the upgrade form shows:
		// points * 100 / table[level], capped by be[level], times 1.5 when protected (costs bf[level]
		// luong). Success raises the level by one; the stones are used up either way.
		static void Upgrade(Session s, R r)
		{
			bool prot = r.Bo(); int i = r.B(); var stones = Rest(r); var c = s.Me;
			if (!Valid(c, stones.Concat(new[] { i })) || stones.Count == 0) return;
			var it = c.Bag[i]; int k = Craft.Table(it.T.Kind), lv = it.Level;
			if (it.T.Kind > 9 || it.T.Lv < 10 || k < 0 || lv >= Craft.Tier(it.T.Lv)) { s.Say("Vat pham nay khong the nang cap."); return; }
			if (stones.Any(x => c.Bag[x].T.Kind != 26)) { s.Say("Chi dung da de nang cap."); return; }
			var tb = Craft.Tables();
			int cost = tb[5 + k][lv], gold = prot ? tb[9][lv] : 0;
			if (cost > c.Xu + c.Yen) { s.Say("Khong du xu."); return; }
			if (gold > c.Luong) { s.Say("Khong du luong."); return; }
			int chance = Math.Min(stones.Sum(x => tb[0][c.Bag[x].Tpl]) * 100 / tb[1 + k][lv], tb[8][lv]);
			if (prot) chance = (int)(chance * 1.5);
			bool ok = Rnd.Next(100) < chance;
			Pay(c, cost); c.Luong -= gold;
			foreach (int x in stones) c.Bag[x] = null;
			if (ok) it.Level++;
			s.Send(new W(21).B(ok ? 1 : 0).I(c.Luong).I(c.Xu).I(c.Yen).B(it.Level));
		}

		// op 19 (price in xu) / op 20 (price in xu and yen): b stones... The result is the stone after
		// the highest one whose points the sum exceeds (GameScr TryBuySelectedItems), at price ba[it],
		// with the chance the form shows (sum * 100 / aW[it], GameScr DrawSellPanel); the stones and
		// the price are used up either way.
		static void Combine(Session s, R r, bool xuOnly)
		{
			var idx = Rest(r); var c = s.Me;
			if (!Valid(c, idx)) return;
			if (idx.Count < 2 || idx.Any(x => c.Bag[x].T.Kind != 26)) { s.Say("Can it nhat 2 vien da."); return; }
			int[] w = Craft.Points(), ba = Craft.Tables()[4];
			int sum = idx.Sum(x => w[c.Bag[x].Tpl]), j = w.Length - 1;
			while (j >= 0 && sum <= w[j]) j--;
			if (j >= w.Length - 1) j = w.Length - 2;
			int price = ba[j + 1];
			if (price > (xuOnly ? c.Xu : c.Xu + c.Yen)) { s.Say("Khong du tien."); return; }
			if (xuOnly) c.Xu -= price; else Pay(c, price);
			Consume(s, idx);
			s.MoneyMsg();
			if (Rnd.Next(100) < sum * 100 / w[j + 1]) s.AddItem(j + 1, 1);
			else s.Say("Ghep da that bai.");
		}

		// Stones an upgraded item is worth: half the points of its levels, in the biggest stones first
		// (GameScr ShowInventoryMenu's preview).
		static List<int> Pieces(Slot it)
		{
			var tb = Craft.Tables(); int k = Craft.Table(it.T.Kind), sum = 0;
			for (int l = 0; l < it.Level; l++) sum += tb[1 + k][l];
			sum /= 2;
			var l2 = new List<int>();
			for (int j = tb[0].Length - 1; j >= 0; j--) while (sum >= tb[0][j]) { sum -= tb[0][j]; l2.Add(j); }
			return l2;
		}

		// op 22: b item. The item goes back to level 0 and gives its stones; reply 22: b n, n x (b slot, s template).
		static void Dismantle(Session s, R r)
		{
			int i = r.B(); var c = s.Me;
			if (!Valid(c, new[] { i })) return;
			var it = c.Bag[i];
			if (it.T.Kind > 9 || it.Level == 0 || Craft.Table(it.T.Kind) < 0) { s.Say("Vat pham chua nang cap."); return; }
			var p = Pieces(it);
			var free = Enumerable.Range(0, c.Bag.Length).Where(x => c.Bag[x] == null).Take(p.Count).ToList();
			if (free.Count < p.Count) { s.Say("Hanh trang khong du cho."); return; }
			it.Level = 0;
			var w = new W(22).B(p.Count);
			for (int k = 0; k < p.Count; k++) { c.Bag[free[k]] = new Slot { Tpl = p[k] }; w.B(free[k]).S(p[k]); }
			s.Send(w);
		}

		// The charm form's offer by the item's option 85 (Slot.Stage, GameScr DrawUpgradePanel): the
		// chance in %, the fee in yen and the charms of grade stage / 3 + 1 it takes.
		static readonly int[] CharmRates = { 60, 45, 34, 26, 20, 15, 11, 8, 6 }, CharmFees = { 150000, 247500, 408375, 673819, 1111801, 2056832, 4010822, 7420021, 12243035 }, CharmCounts = { 3, 5, 9, 4, 7, 10, 5, 7, 9 };

		// op 111: b item, b charms (455..457)... The offer of the item's stage: the fee and the charms
		// are used up either way; success raises the level (up to the tier) and the stage by one.
		// Reply 112: b slot, b level.
		static void CharmUp(Session s, R r)
		{
			int i = r.B(); var charms = Rest(r); var c = s.Me;
			if (!Valid(c, charms.Concat(new[] { i }))) return;
			var it = c.Bag[i]; int n = it.Stage, grade = Craft.Charm1 + n / 3;
			if (it.T.Kind > 9 || Craft.Table(it.T.Kind) < 0 || n >= CharmRates.Length) { s.Say("Vat pham nay khong the nang cap."); return; }
			if (charms.Count < CharmCounts[n] || charms.Any(x => c.Bag[x].Tpl != grade)) { s.Say("Can " + CharmCounts[n] + " " + World.Items[grade].Name + "."); return; }
			if (it.Level >= Craft.Tier(it.T.Lv)) { s.Say("Vat pham da dat cap toi da."); return; }
			if (c.Yen < CharmFees[n]) { s.Say("Khong du yen."); return; }
			c.Yen -= CharmFees[n];
			bool ok = Rnd.Next(100) < CharmRates[n];
			if (ok) { it.Level++; it.Stage++; }
			Consume(s, charms.Take(CharmCounts[n]));
			s.MoneyMsg();
			s.Send(new W(112).B(i).B(it.Level));
			if (!ok) s.Say("Nang cap that bai.");
		}

		// op 112: b item, b runes (454, at least 20): one level above 11 for twenty runes.
		static void RuneUp(Session s, R r)
		{
			int i = r.B(); var runes = Rest(r); var c = s.Me;
			if (!Valid(c, runes.Concat(new[] { i }))) return;
			var it = c.Bag[i];
			if (runes.Count < 20 || runes.Any(x => c.Bag[x].Tpl != Craft.Rune)) { s.Say("Can 20 " + World.Items[Craft.Rune].Name + "."); return; }
			if (it.T.Kind > 9 || it.Level <= 11 || it.Level >= Craft.Tier(it.T.Lv)) { s.Say("Vat pham khong the luyen."); return; }
			it.Level++;
			Consume(s, runes.Take(20));
			s.Send(new W(112).B(i).B(it.Level));
		}

		// op 110: [b stone 10/11], b charms (455/456)...: nine charms of one grade make one of the
		// next; with a stone of template 10 (grade 1 charms) or 11 (grade 2; the form takes no other
		// stone, GameScr TryCraftItems) three do, and the stone is used up.
		static void CharmCombine(Session s, R r)
		{
			var idx = Rest(r); var c = s.Me;
			if (!Valid(c, idx)) return;
			var ch = idx.Where(x => c.Bag[x].Tpl == Craft.Charm1 || c.Bag[x].Tpl == Craft.Charm1 + 1).ToList();
			var stone = idx.Where(x => c.Bag[x].Tpl == 10 || c.Bag[x].Tpl == 11).ToList();
			int need = stone.Count > 0 ? 3 : 9;
			if (ch.Count != need || stone.Count > 1 || ch.Count + stone.Count != idx.Count) { s.Say("Can " + need + " bua cung cap."); return; }
			int top = ch.Max(x => c.Bag[x].Tpl);
			if (ch.Any(x => c.Bag[x].Tpl != top) || stone.Count > 0 && c.Bag[stone[0]].Tpl - 10 != top - Craft.Charm1) { s.Say("Can " + need + " bua cung cap" + (stone.Count > 0 ? " hop voi da." : ".")); return; }
			Consume(s, idx);
			s.AddItem(top + 1, 1);
		}

		// -28/-88: b upgraded item, b level-0 item, b scroll (269..271). The level moves to the second
		// item (down by 2 / 1 / 0 for the three scrolls, capped by its tier); reply -28/-88: b slot,
		// b level, b slot, b level.
		static void MoveLevel(Session s, R r)
		{
			int a = r.B(), b = r.B(), sc = r.B(); var c = s.Me;
			if (!Valid(c, new[] { a, b, sc })) return;
			Slot x = c.Bag[a], y = c.Bag[b], p = c.Bag[sc];
			if (x.T.Kind > 9 || y.T.Kind > 9 || x.Level == 0 || y.Level != 0 || p.Tpl < Craft.Scroll1 || p.Tpl > Craft.Scroll3) { s.Say("Sai vat pham chuyen cap."); return; }
			if (Craft.Table(x.T.Kind) != Craft.Table(y.T.Kind)) { s.Say("Hai vat pham phai cung loai."); return; }
			y.Level = Math.Min(Craft.Tier(y.T.Lv), Math.Max(0, x.Level - (Craft.Scroll3 - p.Tpl)));
			x.Level = 0;
			s.Send(new W(-28, -88).B(a).B(x.Level).B(b).B(y.Level));
			if (--p.Qty <= 0) c.Bag[sc] = null;
			s.SlotMsg(sc);
		}
	}
}
