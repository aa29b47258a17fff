using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Game3;
using Library;
using network;
using screen;
using Xunit;

// The client is full of static state: no two tests may run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaRa.Tests
{
	/// <summary>
	/// Tests that drive the running client belong to this collection: [Collection("Game")].
	/// </summary>
	[CollectionDefinition("Game", DisableParallelization = true)]
	public class GameCollection
	{
	}

	/// <summary>
	/// One real client for the whole test run, on its own thread, against the stand-in server
	/// (a child process on a free 127.0.0.1 port), in a temp folder with a copy of Assets/.
	/// Everything that touches the client runs on the game thread through Run/Until.
	/// </summary>
	public static class Harness
	{
		public static string Root, Dir;
		public static int Port;
		public static CCanvas Game;
		static Process server;
		static Thread thread;
		static volatile bool stopping;
		static int frameCount;
		static Exception startError;
		public static Exception LastFrameError;
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static readonly StringBuilder serverLog = new StringBuilder();
		static readonly StringWriter clientLog = new StringWriter();
		static readonly object startLock = new object();
		static int accounts;

		/// <summary>Starts the stand-in and the client once; later calls return at once.</summary>
		public static void Start()
		{
			lock (startLock)
			{
				if (thread == null)
				{
					Root = FindRoot();
					Port = FreePort();
					Dir = Path.Combine(Path.GetTempPath(), "peltara_" + Guid.NewGuid().ToString("N").Substring(0, 8));
					CopyDir(Path.Combine(Root, "Assets"), Path.Combine(Dir, "Assets"));
					File.WriteAllText(Path.Combine(Dir, "Assets", "server.txt"), "127.0.0.1:" + Port);
					StartServer();
					Directory.SetCurrentDirectory(Dir);
					Console.SetOut(TextWriter.Synchronized(clientLog));
					AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
					var ready = new ManualResetEventSlim();
					thread = new Thread(() => Loop(ready)) { IsBackground = true, Name = "game" };
					thread.Start();
					if (!ready.Wait(60000))
					{
						startError = new TimeoutException("the client did not start within 60 s");
					}
				}
				if (startError != null)
				{
					throw new InvalidOperationException("client start failed: " + startError);
				}
			}
		}

		/// <summary>
		/// Game.Run would also run MonoGame's queue of work that other threads hand to the UI thread
		/// (textures made while a network message is read); RunOneFrame does not, so the loop does.
		/// </summary>
		static readonly MethodInfo runUiQueue = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

		static void Loop(ManualResetEventSlim ready)
		{
			try
			{
				Game = new CCanvas();
				Game.RunOneFrame();
				runUiQueue.Invoke(null, null);
			}
			catch (Exception e)
			{
				startError = e;
				ready.Set();
				return;
			}
			ready.Set();
			while (!stopping)
			{
				Action a;
				while (queue.TryDequeue(out a))
				{
					a();
				}
				try
				{
					Game.RunOneFrame();
					runUiQueue.Invoke(null, null);
				}
				catch (Exception e)
				{
					LastFrameError = e;
				}
				frameCount++;
			}
		}

		public static void Stop()
		{
			stopping = true;
			try
			{
				if (server != null && !server.HasExited)
				{
					server.StandardInput.Close();
				}
			}
			catch (Exception)
			{
			}
			try
			{
				Directory.Delete(Dir, true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Runs f on the game thread between two frames and returns its result.</summary>
		public static T Run<T>(Func<T> f)
		{
			Start();
			if (Thread.CurrentThread == thread)
			{
				return f();
			}
			T result = default(T);
			Exception error = null;
			var done = new ManualResetEventSlim();
			queue.Enqueue(() =>
			{
				try { result = f(); }
				catch (Exception e) { error = e; }
				done.Set();
			});
			if (!done.Wait(30000))
			{
				Assert.Fail("the game thread did not answer within 30 s (" + State() + ")");
			}
			if (error != null)
			{
				throw new Exception("on the game thread: " + error.Message, error);
			}
			return result;
		}

		public static void Run(Action a)
		{
			Run<bool>(() => { a(); return true; });
		}

		/// <summary>Waits until the condition holds (checked on the game thread once a frame).</summary>
		public static void Until(Func<bool> condition, double seconds = 10, string what = "the condition")
		{
			var watch = Stopwatch.StartNew();
			while (!Run(condition))
			{
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					Assert.Fail("timed out after " + seconds + " s waiting for " + what + " (" + State() + ")");
				}
			}
		}

		/// <summary>Lets n frames pass.</summary>
		public static void Frames(int n)
		{
			// Runs queued one after another may fall between the same two frames: count the frames.
			int end = Run(() => frameCount) + n;
			while (Run(() => frameCount) < end)
			{
				Thread.Sleep(1);
			}
		}

		/// <summary>The current screen, the open dialog's text and the stand-in's last lines, for failure messages.</summary>
		public static string State()
		{
			string scr = CCanvas.curScr == null ? "none" : CCanvas.curScr.GetType().Name;
			string dlg = CCanvas.ActiveDialog == null ? "none" : CCanvas.ActiveDialog.GetType().Name + " " + DialogText();
			string log;
			lock (serverLog)
			{
				log = serverLog.ToString();
			}
			if (log.Length > 600)
			{
				log = log.Substring(log.Length - 600);
			}
			string client = ClientLog;
			if (client.Length > 1500)
			{
				client = client.Substring(client.Length - 1500);
			}
			return "screen " + scr + ", dialog " + dlg + (LastFrameError != null ? ", last frame error " + LastFrameError.Message : "") + ", stand-in log: " + log.Replace('\n', '|') + "\nclient log: " + client;
		}

		/// <summary>The rows of the open command menu (its private list).</summary>
		public static ElementVector<model.Command> MenuRows()
		{
			return (ElementVector<model.Command>) typeof(CommandMenu).GetField("listcmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CCanvas.MenuScreen);
		}

		/// <summary>Picks the row of the open command menu that runs dispatcher id, as the menu does when it closes on it.</summary>
		public static void PickMenu(int id)
		{
			Until(() => CCanvas.MenuScreen.IsActive, 10, "the menu with " + id);
			Run(() =>
			{
				var rows = MenuRows();
				int row = 0;
				while (row < rows.size() && rows.elementAt(row).ActionId != id) row++;
				Assert.True(row < rows.size(), "no row " + id + " in the menu");
				CCanvas.MenuScreen.indexRow = row;
				CCanvas.MenuScreen.IsActive = false;
				rows.elementAt(row).Perform();
			});
			Frames(2);
		}

		/// <summary>The text of the open message box (CCanvas.DialogBox), or "".</summary>
		public static string DialogText()
		{
			object box = CCanvas.ActiveDialog;
			if (box == null)
			{
				return "";
			}
			// TextDialog keeps its lines in a private field; read whatever string content it holds.
			var sb = new StringBuilder();
			foreach (FieldInfo f in box.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(box);
				if (v is string s)
				{
					sb.Append(s).Append(' ');
				}
				else if (v is string[] arr)
				{
					sb.Append(string.Join(" ", arr)).Append(' ');
				}
			}
			return sb.ToString().Trim();
		}

		/// <summary>What the client wrote to the console (SupportClass.WriteLine, stack traces).</summary>
		public static string ClientLog
		{
			get { return clientLog.ToString(); }
		}

		public static string ServerLog
		{
			get { lock (serverLog) { return serverLog.ToString(); } }
		}

		// ---------------- input as a user gives it ----------------

		static void Call(string method, params object[] args)
		{
			typeof(CCanvas).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Game, args);
		}

		/// <summary>Taps at game coordinates (the logical 320x240 screen).</summary>
		public static void Tap(int x, int y)
		{
			Run(() => Call("onPointerPressed", x, y));
			Frames(2);
			Run(() => Call("onPointerReleased", x, y));
			Frames(3);
		}

		/// <summary>Drags the pointer from (x, y0) to (x, y1), as a finger scrolls a list.</summary>
		public static void Drag(int x, int y0, int y1)
		{
			Run(() => Call("onPointerPressed", x, y0));
			Frames(2);
			Run(() => Call("onPointerDragged", x, y1));
			Frames(2);
			Run(() => Call("onPointerReleased", x, y1));
			Frames(3);
		}

		/// <summary>Taps a soft key where it is drawn, or performs it when it has no position.</summary>
		public static void TapCommand(Func<model.Command> command)
		{
			var pos = Run(() => { var c = command(); return c == null ? null : new int[] { c.X, c.Y }; });
			Assert.True(pos != null, "no such command (" + State() + ")");
			if (pos[0] != 0 && pos[1] != 0)
			{
				Tap(pos[0] + screen.CScreen.CmdWidth / 2, pos[1] + screen.CScreen.CmdHeight / 2);
			}
			else
			{
				Run(() => command().Perform());
				Frames(2);
			}
		}

		/// <summary>
		/// Where a map point (x, y - 10) is on the screen once the camera, which follows the player
		/// smoothly, stands still: a tap there hits what stands at the point.
		/// </summary>
		public static int[] StillOnScreen(Func<int[]> point)
		{
			int[] pos = null, last;
			do
			{
				last = pos;
				if (last != null) Frames(3);
				pos = Run(() => { int[] p = point(); return new[] { p[0] - GameScr.CameraX, p[1] - GameScr.CameraY - 10 }; });
			}
			while (last == null || last[0] != pos[0] || last[1] != pos[1]);
			return pos;
		}

		/// <summary>Presses and releases one key code (TCanvas codes: -1..-4 arrows, -5 fire, 19 backspace, else a character).</summary>
		public static void Key(int code)
		{
			Run(() => Call("onKeyPressed", code));
			Frames(1);
			Run(() => Call("onKeyReleased", code));
			Frames(1);
		}

		/// <summary>Types text into whatever has the keys, after n backspaces.</summary>
		public static void Type(string text, int erase = 0)
		{
			Run(() =>
			{
				for (int i = 0; i < erase; i++) { Call("onKeyPressed", 19); Call("onKeyReleased", 19); }
				foreach (char ch in text) { Call("onKeyPressed", (int)ch); Call("onKeyReleased", (int)ch); }
			});
			Frames(1);
		}

		// ---------------- the start jobs, through the client's own screens ----------------

		public static string NewName(string prefix)
		{
			return prefix + Port % 1000 + Interlocked.Increment(ref accounts);
		}

		/// <summary>Waits out the splash; on the language screen picks row 0 (Tiếng Việt) by a tap.</summary>
		public static void ToLoginScreen()
		{
			Until(() => !(CCanvas.curScr is SplashScr) && CCanvas.curScr != null, 20, "the splash to end");
			if (Run(() => CCanvas.curScr is LanguageScreen))
			{
				Tap(160, 89);
			}
			if (!Run(() => CCanvas.curScr is AccountData))
			{
				// The way back a user has: leave the account (ChoseCharScr's back, id 1001).
				Run(() => { Session_ME.GetInstance().close(); CCanvas.instance.ReturnToCharSelect(); });
			}
			Run(() => { CCanvas.ActiveDialog = null; });
			Until(() => CCanvas.curScr is AccountData, 10, "the login screen");
		}

		/// <summary>
		/// Logs in from the login screen by keys and the login soft key; returns when the character
		/// list (or creation, for an account with none) is shown. A new account when user is null.
		/// </summary>
		public static string Login(string user = null, string pass = "pw123")
		{
			user = user ?? NewName("acc");
			ToLoginScreen();
			Type(user, 40);
			Key(-2);
			Type(pass, 40);
			TapCommand(() => CCanvas.curScr.center);
			Until(() => CCanvas.curScr is ChoseCharScr || CCanvas.curScr is CreateCharScr, 20, "the character list after login");
			return user;
		}

		/// <summary>Creates a character on the creation screen (opening it from the list if needed).</summary>
		public static string CreateChar(string name = null)
		{
			name = name ?? NewName("Nin");
			if (Run(() => CCanvas.curScr is ChoseCharScr))
			{
				Run(() =>
				{
					var list = ChoseCharScr.GetInstance();
					list.SelectedIndex = Array.IndexOf(list.Names, null);
					list.perform(1000, null);
				});
			}
			Until(() => CCanvas.curScr is CreateCharScr, 10, "the creation screen");
			Run(() => { CCanvas.ActiveDialog = null; });
			Type(name, 20);
			TapCommand(() => CCanvas.curScr.center);
			Until(() => CCanvas.curScr is ChoseCharScr && Array.IndexOf(ChoseCharScr.GetInstance().Names, name) >= 0, 10, "the list with " + name);
			return name;
		}

		/// <summary>Selects the named character (the list's enter command) and waits for the game screen on its map.</summary>
		public static void EnterGame(string name)
		{
			Run(() =>
			{
				var list = ChoseCharScr.GetInstance();
				list.SelectedIndex = Array.IndexOf(list.Names, name);
				list.perform(1000, null);
			});
			Until(() => CCanvas.curScr is GameScr && !CCanvas.IsPaused && Maps.TileMap.mapID >= 0 && player.Char.myChar() != null && player.Char.myChar().name == name, 20, "the game screen with " + name);
			Run(() => { CCanvas.ActiveDialog = null; });
		}

		/// <summary>New account, new character, in the game: returns the character's name.</summary>
		public static string NewPlayer()
		{
			Login();
			string name = CreateChar();
			EnterGame(name);
			return name;
		}

		// ---------------- set-up ----------------

		static string FindRoot()
		{
			var d = new DirectoryInfo(AppContext.BaseDirectory);
			while (d != null && !(Directory.Exists(Path.Combine(d.FullName, "stubs")) && Directory.Exists(Path.Combine(d.FullName, "Assets"))))
			{
				d = d.Parent;
			}
			if (d == null)
			{
				throw new DirectoryNotFoundException("no folder with stubs/ and Assets/ above " + AppContext.BaseDirectory);
			}
			return d.FullName;
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		static void CopyDir(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
			{
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			}
			foreach (string d in Directory.GetDirectories(from))
			{
				CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
			}
		}

		static void StartServer()
		{
			string dll = Path.Combine(Root, "stubs", "bin", "Debug", "net10.0", "StubServer.dll");
			if (!File.Exists(dll))
			{
				throw new FileNotFoundException("build the stand-in first: dotnet build stubs/StubServer.csproj", dll);
			}
			// The shell ends the stand-in when the test process goes away and its stdin pipe closes,
			// even when the test host is killed without running ProcessExit.
			var info = new ProcessStartInfo("/bin/sh") { WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			info.ArgumentList.Add("-c");
			info.ArgumentList.Add("dotnet \"$0\" \"$1\" & p=$!; cat > /dev/null; kill $p");
			info.ArgumentList.Add(dll);
			info.ArgumentList.Add(Port.ToString());
			server = Process.Start(info);
			var listening = new ManualResetEventSlim();
			DataReceivedEventHandler log = (s, e) =>
			{
				if (e.Data == null) return;
				lock (serverLog) serverLog.Append(e.Data).Append('\n');
				if (e.Data.Contains("listening")) listening.Set();
			};
			server.OutputDataReceived += log;
			server.ErrorDataReceived += log;
			server.BeginOutputReadLine();
			server.BeginErrorReadLine();
			if (!listening.Wait(30000))
			{
				throw new TimeoutException("the stand-in did not start: " + ServerLog);
			}
		}
	}

	/// <summary>
	/// A second player for two-player jobs: a raw connection to the same stand-in, framed and keyed
	/// as network/Session_ME does it. Bodies are written with the client's MyDataOutputStream.
	/// </summary>
	public sealed class RawPlayer : IDisposable
	{
		readonly TcpClient tcp;
		readonly MyDataInputStream input;
		readonly MyDataOutputStream output;
		byte[] key;
		int r, w;
		readonly List<Message> received = new List<Message>();
		public string Name;

		public RawPlayer()
		{
			Harness.Start();
			tcp = new TcpClient("127.0.0.1", Harness.Port);
			input = new MyDataInputStream(tcp.GetStream());
			output = new MyDataOutputStream(tcp.GetStream());
			output.writeByte(-27);
			output.writeShort(0);
			output.flush();
			input.readByte();
			byte[] body = new byte[input.readUnsignedShort()];
			ReadFully(body);
			key = new byte[body[0]];
			Array.Copy(body, 1, key, 0, key.Length);
			for (int i = 0; i < key.Length - 1; i++)
			{
				key[i + 1] ^= key[i];
			}
			new Thread(ReadLoop) { IsBackground = true }.Start();
		}

		void ReadFully(byte[] b)
		{
			int n = 0;
			while (n < b.Length)
			{
				int k = input.read(b, n, b.Length - n);
				if (k <= 0) throw new EndOfStreamException();
				n += k;
			}
		}

		byte K(byte b, ref int i) { byte v = (byte)(b ^ key[i]); i = (i + 1) % key.Length; return v; }

		void ReadLoop()
		{
			try
			{
				while (true)
				{
					sbyte cmd = (sbyte)K((byte)input.readByte(), ref r);
					int len;
					if (cmd == -32)
					{
						cmd = (sbyte)K((byte)input.readByte(), ref r);
						len = 0;
						for (int i = 0; i < 4; i++) len = (len << 8) | K((byte)input.readByte(), ref r);
					}
					else
					{
						len = K((byte)input.readByte(), ref r) << 8;
						len |= K((byte)input.readByte(), ref r);
					}
					byte[] body = new byte[len];
					ReadFully(body);
					for (int i = 0; i < len; i++) body[i] = K(body[i], ref r);
					lock (received) { received.Add(new Message(cmd, body)); Monitor.PulseAll(received); }
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Sends one message: command (and sub-command for -28/-29/-30 when sub is given), then the body.</summary>
		public void Send(int cmd, Action<MyDataOutputStream> body, int sub = 999)
		{
			var m = new MemoryStream();
			var dos = new MyDataOutputStream(m);
			if (sub != 999) dos.writeByte((sbyte)sub);
			if (body != null) body(dos);
			dos.flush();
			byte[] data = m.ToArray();
			lock (this)
			{
				output.writeByte((sbyte)K((byte)cmd, ref w));
				output.writeByte((sbyte)K((byte)(data.Length >> 8), ref w));
				output.writeByte((sbyte)K((byte)data.Length, ref w));
				for (int i = 0; i < data.Length; i++) data[i] = K(data[i], ref w);
				output.write(data);
				output.flush();
			}
		}

		/// <summary>
		/// Waits for the first not yet taken message with this command (and sub-command as its first
		/// byte) that matches; it is taken out of the queue, with the reader past the sub-command.
		/// </summary>
		public Message WaitFor(int cmd, int sub = 999, Func<Message, bool> match = null, double seconds = 10)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			lock (received)
			{
				while (true)
				{
					for (int i = 0; i < received.Count; i++)
					{
						var m = received[i];
						if (m.command != (sbyte)cmd) continue;
						var copy = new Message(m.command, m.Data);
						if (sub != 999 && copy.reader().readByte() != (sbyte)sub) continue;
						if (match != null)
						{
							var probe = new Message(m.command, m.Data);
							if (sub != 999) probe.reader().readByte();
							if (!match(probe)) continue;
						}
						received.RemoveAt(i);
						return copy;
					}
					var left = end - DateTime.Now;
					if (left <= TimeSpan.Zero)
					{
						Assert.Fail("second player: no message " + cmd + (sub != 999 ? "/" + sub : "") + " within " + seconds + " s");
					}
					Monitor.Wait(received, left);
				}
			}
		}

		/// <summary>Logs in (a new account at the stand-in), creates a character and enters the map: op -29/-127, -28/-125, -28/-126.</summary>
		public RawPlayer Join(string name = null)
		{
			Name = name ?? Harness.NewName("Two");
			string user = "raw" + Name;
			Send(-29, o => { o.writeUTF(user); o.writeUTF("pw"); o.writeUTF("1.4.3"); o.writeUTF(""); o.writeUTF(""); o.writeUTF(""); o.writeByte(0); }, -127);
			WaitFor(-28, -123);
			Send(-28, o => { o.writeUTF(Name); o.writeByte(0); o.writeByte(0); }, -125);
			WaitFor(-28, -126);
			Send(-28, o => o.writeUTF(Name), -126);
			WaitFor(-18);
			return this;
		}

		public void Dispose()
		{
			try { tcp.Close(); } catch (Exception) { }
		}
	}
}
