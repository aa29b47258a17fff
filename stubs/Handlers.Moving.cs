// Stand-in for the game server: the moving jobs (walk and jump, change map, change zone,
// teleport items, map screen). Registered after the built-in handlers (Handlers.cs), so a
// handler here replaces the built-in one for the same command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		static partial void RegisterMoving()
		{
			InGame(1, Plain, (s, r) => { Move(s, r); Console.WriteLine("[" + s.Me.Name + "] at " + s.Me.X + "," + s.Me.Y + " map " + s.Map.Id); });
		}
	}
}
