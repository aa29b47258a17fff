// Stand-in for the game server: entry point. Listens on 127.0.0.1 (port 14444 or the first
// command-line argument), one thread per client, plus a ticker for respawns and monster attacks.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StubServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 14444;
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Stub game server listening on 127.0.0.1:" + port);
			new Thread(() => { while (true) { Thread.Sleep(500); lock (World.Lock) { try { Handlers.Tick(); } catch (Exception e) { Console.WriteLine("tick failed: " + e.Message); } } } }) { IsBackground = true }.Start();
			while (true)
			{
				var c = listener.AcceptTcpClient();
				c.NoDelay = true;
				var s = new Session(c);
				new Thread(s.Run) { IsBackground = true }.Start();
			}
		}
	}
}
