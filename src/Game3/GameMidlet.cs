using System;
using System.IO;
using System.Linq;
using javax.microedition.midlet;
using System.Text;
using Library;
using player;
using screen;

namespace Game3
{
	public class GameMidlet : MIDlet
	{
		public GameMidlet()
		{
		}

		/// <summary>
		/// These four arrays are parallel: entry i of ServerAddresses, ServerPorts, ServerFlags and
		/// ServerIndexes describes the same server, so they must keep the same length and order.
		/// </summary>
		public static string[] ServerAddresses = new string[]
		{
			"203.0.113.1",
			"203.0.113.2",
			"203.0.113.3",
			"203.0.113.3",
			"203.0.113.4",
			"203.0.113.5",
			"203.0.113.1",
			"203.0.113.6"
		};

		public static int[] ServerPorts = new int[]
		{
			14444,
			14444,
			14444,
			14444,
			14444,
			14444,
			14444,
			14444
		};

		public static sbyte[] ServerFlags = new sbyte[]
		{
			0,
			0,
			0,
			1,
			0,
			0,
			0,
			0
		};

		public static int[] ServerIndexes = new int[]
		{
			0,
			1,
			2,
			3,
			4,
			5,
			0,
			0
		};

		public static sbyte Mode = 1;

		public static sbyte Channel = 0;

		public static int DefaultPort = 14444;

		public static string ServerHost = "";

		public static sbyte ProviderId = 0;

		public static string AgentData;

		public static GameMidlet Instance;

		public static sbyte Level = 0;

		public static bool IsDebug = false;

		public static bool IsEnabled;

		public static string model;

		/// <summary>
		/// "host:port" (or just "host") read from Assets/server.txt. When it is present it is used
		/// in place of the chosen entry's address, so a test points the client at its own server
		/// (e.g. "127.0.0.1:14444"); when the file is missing or empty the entry's address stands.
		/// </summary>
		public static string ServerOverride = "";

		/// <summary>
		/// Runs from the TCanvas constructor, before Initialize and LoadContent, so Instance and
		/// the agent and provider values exist before init() and load().
		/// </summary>
		public static void initGame()
		{
			Instance = new GameMidlet();
			model = "";
			AgentData = ReadResource("agent.txt");
			// provider.txt must hold a whole number in sbyte range (-128..127); sbyte.Parse throws
			// on anything else, including the empty string ReadResource returns on failure.
			ProviderId = sbyte.Parse(ReadResource("provider.txt"));
			ServerOverride = ReadResource("server.txt").Trim();
			SupportClass.WriteLine(string.Concat(new object[]
			{
				"AGENT: ",
				AgentData,
				", PROVIDER: ",
				ProviderId
			}));
			network.Session_ME.GetInstance().MessageHandler = network.MessageHandler.GetInstance();
		}

		/// <summary>
		/// Takes entry index of the four parallel arrays: its address and port for ConnectServer and
		/// its flag as the Level byte of the login (entries 2 and 3 share one address and differ
		/// only there). ServerOverride, when set, replaces the address and, if it has one, the port.
		/// </summary>
		public static void SelectServer(int index)
		{
			ServerHost = ServerAddresses[index];
			DefaultPort = ServerPorts[index];
			Level = ServerFlags[index];
			if (!ServerOverride.Equals(""))
			{
				int colon = ServerOverride.LastIndexOf(':');
				if (colon > 0)
				{
					ServerHost = ServerOverride.Substring(0, colon);
					DefaultPort = int.Parse(ServerOverride.Substring(colon + 1));
				}
				else
				{
					ServerHost = ServerOverride;
				}
			}
		}

		public void exit()
		{
			CCanvas.ResourceLoaded = false;
			GC.Collect();
			notifyDestroyed();
		}

		private static string ReadResource(string name)
		{
			// name must be non-empty, or name[0] throws. A leading slash is dropped before the
			// resource lookup.
			if (name[0] == '/')
			{
				name = name.Substring(1);
			}
			try
			{
				Stream stream = Library.Rms.getResourceAsStream(name);
				// The buffer holds only the bytes left after the current position, so the whole
				// remaining stream is decoded as UTF-8.
				byte[] buffer = new byte[(int)(stream.Length - stream.Position)];
				SupportClass.ReadInput(stream, buffer, 0, buffer.Length);
				name = System.Text.Encoding.GetEncoding("UTF-8").GetString(buffer, 0, buffer.Length);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
				name = "";
			}
			return name;
		}

		public static void DispatchName(string name)
		{
			if (name != null && !name.Equals(""))
			{
				NinjaUtil.Ignore(name);
			}
		}

		public static void SendMessageTo(string body, string addr)
		{
		}
	}
}
