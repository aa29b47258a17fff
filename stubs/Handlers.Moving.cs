// Stand-in for the game server: the moving jobs (walk and jump, change map, change zone,
// teleport items, map screen). Registered after the built-in handlers (Handlers.cs), so a
// handler here replaces the built-in one for the same command.
using System;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		// zones per map (the grid of reply 36), players that fill a zone, the village the go-to items lead to
		const int ZoneCount = 10, ZoneFull = 20, VillageMap = 8;

		static partial void RegisterMoving()
		{
			InGame(1, Plain, Walk);
			InGame(-17, Plain, (s, r) => ToExit(s, 48));
			InGame(36, Plain, (s, r) => Zones(s));
			InGame(28, Plain, ChangeZone);
			InGame(12, Plain, GoToItem);
			InGame(92, Plain, GoToPlayer);
		}

		static bool Inside(Session s, Way w, int near)
		{
			return s.Me.X >= w.L - near && s.Me.X <= w.R + near && s.Me.Y >= w.T - near && s.Me.Y <= w.B + near;
		}

		// op 1: the others on the map see the move (Move); a character standing in an exit goes through it.
		static void Walk(Session s, R r)
		{
			Move(s, r);
			if (s.Me.Hp > 0 && s.Map.Ways.Any(w => Inside(s, w, 0))) ToExit(s, 0);
		}

		// op -17 (and a walk into an exit): the exit within `near` px leads to the next map. A closed
		// exit puts the character back beside it (52) with a notice.
		static void ToExit(Session s, int near)
		{
			var way = s.Map.Ways.FirstOrDefault(w => Inside(s, w, near));
			MapI dest;
			if (way == null) { s.Say("Khong co loi ra o day."); return; }
			if (!World.Maps.TryGetValue(way.To, out dest))
			{
				s.Me.X = way.L < 100 ? way.R + 40 : way.L - 40;
				s.Send(new W(52).S(s.Me.X).S(s.Me.Y));
				s.Say("Duong toi ban do " + way.To + " chua mo.");
				return;
			}
			var entry = dest.Ways.First(w => w.To == s.Map.Id);
			Jump(s, dest, 0, entry.L < 100 ? entry.R + 48 : entry.L - 48, dest.GroundY);
		}

		// A map or zone change as the client reads it: -16 (leaving: loading screen, input off),
		// -18 with the map and 3 for each player of the zone, then 52 (own position: screen and input back).
		static void Jump(Session s, MapI m, int zone, int x, int y)
		{
			s.Send(new W(-16));
			s.LeaveMap();
			s.Zone = zone;
			s.EnterMap(m, x, y);
			s.Send(new W(52).S(x).S(y));
			Console.WriteLine("[" + s.Me.Name + "] map " + m.Id + " zone " + zone + " at " + x + "," + y);
		}

		// op 36: the zone grid of this map, per zone the players and the parties in it.
		static void Zones(Session s)
		{
			var w = new W(36).B(ZoneCount);
			for (int z = 0; z < ZoneCount; z++)
			{
				var here = s.Map.Players.Where(p => p.Zone == z).ToList();
				w.B(here.Count).B(here.Where(p => p.Party != null).Select(p => p.Party).Distinct().Count());
			}
			s.Send(w);
		}

		// op 28 (zone, -1): the same map again, in the chosen zone.
		static void ChangeZone(Session s, R r)
		{
			int z = r.B();
			if (z < 0 || z >= ZoneCount) { s.Say("Khu " + z + " khong ton tai."); return; }
			if (z == s.Zone) { s.Say("Ban dang o khu " + z + "."); return; }
			if (s.Map.Players.Count(p => p.Zone == z) >= ZoneFull) { s.Say("Khu " + z + " da day."); return; }
			Jump(s, s.Map, z, s.Me.X, s.Me.Y);
		}

		// One use of a go-to item (bag slot i): 18 takes it from the bag; item 37 is not used up.
		static void UseUp(Session s, int i)
		{
			var b = s.Me.Bag[i];
			if (b.Tpl == 37) return;
			if (--b.Qty <= 0) s.Me.Bag[i] = null;
			s.Send(new W(18).B(i).S(1));
		}

		// op 12 (bag index, choice): the go-to menu of items 35 and 37; 0 the village, 1 the school,
		// 2 the map behind the nearest open exit.
		static void GoToItem(Session s, R r)
		{
			int i = r.B(), choice = r.B();
			var c = s.Me;
			if (i < 0 || i >= c.Bag.Length || c.Bag[i] == null || c.Bag[i].Tpl != 35 && c.Bag[i].Tpl != 37) { s.Say("Khong the dung vat pham nay."); return; }
			MapI dest = null;
			int x = 200;
			if (choice == 0) dest = World.Maps[VillageMap];
			else if (choice == 2)
			{
				var way = s.Map.Ways.Where(w => World.Maps.ContainsKey(w.To)).OrderBy(w => Math.Abs((w.L + w.R) / 2 - c.X)).FirstOrDefault();
				if (way != null)
				{
					dest = World.Maps[way.To];
					var entry = dest.Ways.First(w => w.To == s.Map.Id);
					x = entry.L < 100 ? entry.R + 48 : entry.L - 48;
				}
			}
			if (dest == null) { s.Say(choice == 1 ? "Chua co truong nao mo." : "Khong co ban do nao gan day."); return; }
			if (dest == s.Map) { s.Say("Ban dang o " + dest.Name + "."); return; }
			UseUp(s, i);
			Jump(s, dest, 0, x, dest.GroundY);
		}

		// op 92 (item 279, name): a scroll from the bag takes the character to the named player's map,
		// zone and position.
		static void GoToPlayer(Session s, R r)
		{
			int item = r.S();
			string name = r.U();
			if (item != 279) { Console.WriteLine("[" + s.Me.Name + "] unhandled 92 for " + item); return; }
			var c = s.Me;
			int i = Array.FindIndex(c.Bag, b => b != null && b.Tpl == 279);
			if (i < 0) { s.Say("Khong co " + World.Items[279].Name + " trong hanh trang."); return; }
			var o = World.FindOnline(name);
			if (o == null || o.Map == null) { s.Say(name + " khong truc tuyen."); return; }
			if (o == s) { s.Say("Khong the tim chinh minh."); return; }
			UseUp(s, i);
			Jump(s, o.Map, o.Zone, o.Me.X, o.Me.Y);
		}
	}
}
