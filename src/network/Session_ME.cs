/*
 * Runs a client socket session on background threads. connect starts a setup thread that opens the
 * socket, starts a sending loop and a receiving loop, sends a key request and arms a 20-second
 * watchdog. Until the key reply arrives, frames travel plain. After that, every header and payload
 * byte is XORed with the key, using separate read and write positions. Outgoing messages wait in
 * Sender until the key is set. Failures and drops go to the message handler, and doReconnect
 * closes the session and replays the login after a countdown.
 */
using effect;
using Library;
using Game3;
using player;
using screen;
using System;
using System.Threading;

namespace network
{
	public sealed class Session_ME : ISession
	{
		/// <summary>
		/// Copies the account values and the last selected name when created. It then counts down,
		/// reconnects to the last host and port, sends the login, and blocks until notifyWaitReConn
		/// before sending the name.
		/// </summary>
		internal class Reconnect : IThreadRunnable
		{
			private Session_ME enclosingInstance;
			internal int second;
			internal string accountName;
			internal string pass;
			internal string name;
			internal Reconnect(Session_ME enclosingInstance, int second)
			{
				this.enclosingInstance = enclosingInstance;
				this.second = second;

				accountName = screen.AccountData.fa;
				pass = screen.AccountData.fb;
				name = ChoseCharScr.lastSelect;
			}
			public void Run()
			{
				try
				{
					// Shows one message per second from second down to 0, so doReconnect(5) shows
					// six messages over about six seconds.
					while (second >= 0)
					{
						CCanvas.ShowMessage("Reconnect: " + second + "s");
						SupportClass.ThreadClass.Sleep(1000);
						second--;
					}
				}
				catch (Exception e)
				{
					SupportClass.WriteStackTrace(e);
				}
				CCanvas.ShowNoticeDialog();
				CCanvas.IsPaused = true;
				enclosingInstance.connect(enclosingInstance.lastConnect, enclosingInstance.lastConnectPort);
				GameService.GetInstance().SendLoginCredentials(accountName, pass, "1.4.3");
                // This wait has no timeout, so the name is sent only after notifyWaitReConn wakes
                // this thread.
                doWaitReConn();
				GameService.GetInstance().SendStringOp126(name);
			}
		}
		internal class NetworkInit : IThreadRunnable
		{
			private Session_ME enclosingInstance;
			private string host;
			private int port;
			internal NetworkInit(Session_ME enclosingInstance, string host, int port)
			{
				this.enclosingInstance = enclosingInstance;
				this.host = host;
				this.port = port;
			}
			public void Run()
			{
				this.enclosingInstance.isCancel = false;
				// The watchdog starts before the socket opens, so its 20-second window covers the
				// whole attempt.
				new SupportClass.ThreadClass(new AnonymousClassRunnable(this.enclosingInstance)).Start();
				this.enclosingInstance.connecting = true;
				SupportClass.ThreadClass.Current().Priority = System.Threading.ThreadPriority.Lowest;
				// Set before the socket exists because Sender.Run exits as soon as connected is
				// false.
				this.enclosingInstance.connected = true;
				try
				{
					this.enclosingInstance.socket = new mSocket(this.host, this.port);
					new SupportClass.ThreadClass(this.enclosingInstance.sender).Start();
					this.enclosingInstance.collectorThread = new SupportClass.ThreadClass(new MessageCollector(this.enclosingInstance));
					this.enclosingInstance.collectorThread.Start();
					this.enclosingInstance.timeConnected = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
					// The key request bypasses the Sender queue, which holds everything until the
					// key arrives. getKeyComplete is still false here, so it goes out unencoded.
					this.enclosingInstance.doSendMessage(new Message(-27));
					this.enclosingInstance.connecting = false;
					this.enclosingInstance.messageHandler.onConnectOK();
				}
				catch (System.Exception)
				{
					// On failure this waits half a second and reports only if the watchdog has not
					// already cancelled and reported the attempt.
					SupportClass.ThreadClass.Sleep(500);
					if (!this.enclosingInstance.isCancel && this.enclosingInstance.messageHandler != null)
					{
						this.enclosingInstance.close();
						this.enclosingInstance.messageHandler.onConnectionFail();
					}
				}
			}
			private class AnonymousClassRunnable: IThreadRunnable
			{
				private Session_ME enclosingInstance;
				public AnonymousClassRunnable(Session_ME enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				public void Run()
				{
					long startTime = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
					Session_ME.doWaitConn(20000L);
					// An early notifyWaitConn returns before 20 seconds and skips this. A full
					// timeout while still connecting aborts the attempt. Otherwise, with reconnect
					// set and another screen current, it starts a 5-second reconnect.
					if ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L - startTime >= 20000L)
					{
						if (this.enclosingInstance.connecting)
						{
							try
							{
								this.enclosingInstance.socket.close();
							}
							catch (System.Exception)
							{
							}
							this.enclosingInstance.isCancel = true;
							this.enclosingInstance.connecting = false;
							this.enclosingInstance.connected = false;
							this.enclosingInstance.messageHandler.onConnectionFail();
						}
						else if (this.enclosingInstance.reconnect && (object)CCanvas.curScr != (object)GameScr.gI())
						{
							enclosingInstance.doReconnect(5);
						}
					}
				}
			}
		}
		internal class MessageCollector : IThreadRunnable
		{
			private Session_ME enclosingInstance;
			public MessageCollector(Session_ME enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public void Run()
			{
				while (true)
				{
					try
					{
						if (this.enclosingInstance.Connected)
						{
							MyDataInputStream @is = this.enclosingInstance.socket.InputStream;
							sbyte command = @is.readByte();
							if (this.enclosingInstance.getKeyComplete)
							{
								command = (sbyte)this.enclosingInstance.readKey((byte)command);
							}
							int size;
							byte byte1;
							byte byte2;
							byte byte3;
							byte byte4;
							// Command -32 marks a long frame: the real command byte follows, then
							// a 4-byte big-endian size, each byte passed through readKey.
							if (command == -32)
							{
								command = @is.readByte();
								if (this.enclosingInstance.getKeyComplete)
								{
									command = (sbyte)this.enclosingInstance.readKey((byte)command);
								}
								byte1 = this.enclosingInstance.readKey((byte)@is.readByte());
								byte2 = this.enclosingInstance.readKey((byte)@is.readByte());
								byte3 = this.enclosingInstance.readKey((byte)@is.readByte());
								byte4 = this.enclosingInstance.readKey((byte)@is.readByte());
								size = ((byte1 & 255) << 24) + ((byte2 & 255) << 16) + ((byte3 & 255) << 8) + (byte4 & 255);
							}
							else if (this.enclosingInstance.getKeyComplete)
							{
								byte1 = (byte)@is.readByte();
								byte2 = (byte)@is.readByte();
								// The two size bytes are big-endian: 0x01 then 0x2C gives 256 + 44
								// = 300.
								size = ((this.enclosingInstance.readKey(byte1) & 255) << 8) + (this.enclosingInstance.readKey(byte2) & 255);
							}
							else
							{
								size = @is.readUnsignedShort();
							}
							byte[] data = new byte[size];
							int received = 0;
							int count = 0;
							// read can return fewer bytes than asked, so this loops until the
							// frame is full or the stream returns -1.
							while (count != -1 && received < size)
							{
								if ((count = @is.read(data, received, size - received)) > 0)
								{
									received += count;
									this.enclosingInstance.recvByteCount = this.enclosingInstance.recvByteCount + received + 5;
									int totalBytes = this.enclosingInstance.recvByteCount + this.enclosingInstance.sendByteCount;
									this.enclosingInstance.strRecvByteCount = (totalBytes/1024) + "." + (totalBytes % 1024 / 102) + "Kb";
								}
							}
							if (this.enclosingInstance.getKeyComplete)
							{
								size = 0;
								while (size < data.Length)
								{
									data[size] = this.enclosingInstance.readKey(data[size]);
									size++;
								}
							}
							Message message = new Message(command, data);
							try
							{
								// The -27 reply carries the key and is consumed here instead of
								// going to the handler.
								if (message.command == -27)
								{
									this.getKey(message);
								}
								else
								{
									this.enclosingInstance.messageHandler.onMessage(message);
								}
							}
							catch (System.Exception e)
							{
								// A handler exception is logged and reading continues; only stream
								// errors or a lost connection end the loop.
								SupportClass.WriteStackTrace(e);
							}
							continue;
						}
					}
					catch (System.Exception ex)
					{
						SupportClass.WriteStackTrace(ex);
					}
					break;
				}
				// connected is still true only if neither close nor cleanNetwork ran, so a
				// deliberate close reports nothing.
				if (this.enclosingInstance.connected)
				{
					if (this.enclosingInstance.socket != null)
					{
						this.enclosingInstance.cleanNetwork();
					}
					if (this.enclosingInstance.messageHandler != null)
					{
						// A drop more than 500 ms after connecting counts as a disconnect; a
						// quicker one counts as a failed connection.
						if ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L - this.enclosingInstance.timeConnected > 500L)
						{
							this.enclosingInstance.messageHandler.onDisconnected();
						}
						else
						{
							this.enclosingInstance.messageHandler.onConnectionFail();
						}
					}
				}
			}
			/// <summary>
			/// Reads a length byte and that many key bytes, then turns the key into running XORs:
			/// {1, 2, 4} becomes {1, 3, 7}. Setting getKeyComplete last switches both directions to
			/// encoded traffic.
			/// </summary>
			private void getKey(Message message)
			{
				byte keyLength = (byte) message.reader().readByte();
				this.enclosingInstance.key = new byte[keyLength];
				int i = 0;
				while (i < keyLength)
				{
					this.enclosingInstance.key[i] = (byte) message.reader().readByte();
					i++;
				}
				i = 0;
				while (i < this.enclosingInstance.key.Length - 1)
				{
					this.enclosingInstance.key[i + 1] ^= this.enclosingInstance.key[i];
					i++;
				}
				this.enclosingInstance.getKeyComplete = true;
			}
		}
		private class Sender : IThreadRunnable
		{
			private Session_ME enclosingInstance;
			private ElementVector<Message> sendingMessage;
			public Sender(Session_ME enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				sendingMessage = new ElementVector<Message>();
			}
			public void AddMessage(Message message)
			{
				sendingMessage.addElement(message);
			}
			/// <summary>
			/// Polls every 10 ms while connected and sends queued messages in arrival order, but
			/// only once the key is set.
			/// </summary>
			public void Run()
			{
				while (this.enclosingInstance.connected)
				{
					if (this.enclosingInstance.getKeyComplete)
					{
						while (this.sendingMessage.size() > 0)
						{
							Message message = this.sendingMessage.elementAt(0);
							this.sendingMessage.removeElementAt(0);
							this.enclosingInstance.doSendMessage(message);
						}
					}
					SupportClass.ThreadClass.Sleep(10);
				}
			}
		}
		public static Session_ME instance = new Session_ME();
		public mSocket socket;
		public IMessageHandler messageHandler;
		public bool connected;
		public bool connecting;
        public bool reconnect;
		public bool isCancel;
		private Session_ME.Sender sender;
		public SupportClass.ThreadClass initThread;
		public SupportClass.ThreadClass collectorThread;
		public string strRecvByteCount = "";
		public int sendByteCount;
		public int recvByteCount;
		internal bool getKeyComplete;
		public byte[] key;
		/// <summary>
		/// Separate positions into key for incoming and outgoing bytes, each cycling from 0;
		/// cleanNetwork resets both.
		/// </summary>
		private byte curR;
		private byte curW;
		internal long timeConnected;
		public string lastConnect;
		public int lastConnectPort;
		private static object waitConn = new object();
		private static object waitReConn = new object();
		public Session_ME()
		{
			sender = new Session_ME.Sender(this);
		}
		
		public bool Connected
		{
			get
			{
				return connected;
			}
		}
		
		public IMessageHandler MessageHandler
		{
			set
			{
				messageHandler = value;
			}
		}

		public static Session_ME GetInstance()
		{
			return Session_ME.instance;
		}
		
		/// <summary>
		/// Ignored while a connection exists or is being made. It records the host and port so
		/// Reconnect can reuse them.
		/// </summary>
		public void connect(string host, int port)
		{
			SupportClass.WriteLine("connect to " + host + " : " + port);
			if (!connected && !connecting)
			{
				getKeyComplete = false;
				socket = null;
				initThread = new SupportClass.ThreadClass(new NetworkInit(this, lastConnect = host, lastConnectPort = port));
				initThread.Start();
			}
		}
		
		public void sendMessage(Message message)
		{
			sender.AddMessage(message);
		}
		private void doSendMessage(Message mss)
		{
			// Locks so the setup thread's direct key request and the Sender thread never
			// interleave frame bytes.
			lock (this)
			{
				byte[] data = mss.Data;
				try
				{
					MyDataOutputStream output = this.socket.OutputStream;
					if (this.getKeyComplete)
					{
						output.writeByte(this.writeKey((byte)mss.command));
					}
					else
					{
						output.writeByte(mss.command);
					}
					if (data != null)
					{
						int length = data.Length;
						// Command -31 always writes its length unencoded, even after the key is
						// set. Other lengths are encoded, high byte then low byte.
						if (mss.command != -31 && this.getKeyComplete)
						{
							output.writeByte(this.writeKey((byte)(length >> 8)));
							output.writeByte(this.writeKey((byte)length));
						}
						else
						{
							output.writeShort(length);
						}
						if (this.getKeyComplete)
						{
							for (int i = 0; i < data.Length; i++)
							{
								data[i] = this.writeKey(data[i]);
							}
						}
						output.write(data);
						this.sendByteCount += 5 + data.Length;
					}
					else
					{
						output.writeShort(0);
						this.sendByteCount += 5;
					}
					output.flush();
				}
				catch (System.Exception e)
				{
					SupportClass.WriteStackTrace(e);
				}
			}
		}
		/// <summary>
		/// XORs b with the key byte at curW and advances curW, wrapping to 0: with a 3-byte key,
		/// positions run 0, 1, 2, 0.
		/// </summary>
		private byte writeKey(byte b)
		{
			byte index = curW;
			this.curW = (byte)(this.curW + 1);
			b = (byte)(this.key[index] & 255 ^ b & 255);
			if (this.curW >= this.key.Length)
			{
				this.curW = (byte)(this.curW % this.key.Length);
			}
			return b;
		}
		public void close()
		{
			AutoMNG.Instance.end();
			this.cleanNetwork();
		}
		private void cleanNetwork()
		{
			// Dropping the key and positions means a later connection stays unencoded until its
			// own key arrives.
			this.key = null;
			this.curR = 0;
			this.curW = 0;
			try
			{
				this.connected = false;
				this.connecting = false;
				if (this.socket != null)
				{
					this.socket.close();
					this.socket = null;
				}
				this.collectorThread = null;
				System.GC.Collect();
			}
			catch (System.Exception e)
			{
				SupportClass.WriteStackTrace(e);
			}
		}
		

		/// <summary>
		/// Same cycling XOR as writeKey on its own position, so incoming bytes must be decoded in
		/// the order they were encoded.
		/// </summary>
		private byte readKey(byte b)
		{
			byte index = curR;
			this.curR = (byte)(this.curR + 1);
			b = (byte)(this.key[index] & 255 ^ b & 255);
			if (this.curR >= this.key.Length)
			{
				this.curR = (byte)(this.curR % this.key.Length);
			}
			return b;
		}
		/// <summary>
		/// The Reconnect object reads the saved account values when it is built, after close() has
		/// run.
		/// </summary>
		public void doReconnect(int second)
		{
            this.reconnect = true;
			close();
			new SupportClass.ThreadClass(new Reconnect(this, second)).Start();
		}
		/// <summary>
		/// Waits until notifyWaitConn pulses or the timeout passes. An interrupt is swallowed, so
		/// the caller tells the cases apart by elapsed time.
		/// </summary>
		private static void doWaitConn(long milisecond)
		{
			lock (waitConn)
			{
				try
				{
					System.Threading.Monitor.Wait(waitConn, (int) milisecond);
				}
				catch (ThreadInterruptedException)
				{
				}
			}
		}
		private static void doWaitReConn()
		{
			lock (Session_ME.waitReConn)
			{
				try
				{
					System.Threading.Monitor.Wait(waitReConn);
				}
				catch (ThreadInterruptedException)
				{
				}
			}
		}
		public static void notifyWaitConn()
		{
			lock (Session_ME.waitConn)
			{
				System.Threading.Monitor.PulseAll(Session_ME.waitConn);
			}
		}
		public static void notifyWaitReConn()
		{
			lock (Session_ME.waitReConn)
			{
				System.Threading.Monitor.PulseAll(Session_ME.waitReConn);
			}
		}
	}
}
