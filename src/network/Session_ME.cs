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
                doWaitReConn();
				GameService.GetInstance().SendStringOp126(name);
			}
		}
		internal class NetworkInit : IThreadRunnable
		{
			private Session_ME enclosingInstance;
			private string host;
			private int port;
			internal NetworkInit(Session_ME enclosingInstance, string var2, int var3)
			{
				this.enclosingInstance = enclosingInstance;
				this.host = var2;
				this.port = var3;
			}
			public void Run()
			{
				this.enclosingInstance.isCancel = false;
				new SupportClass.ThreadClass(new AnonymousClassRunnable(this.enclosingInstance)).Start();
				this.enclosingInstance.connecting = true;
				SupportClass.ThreadClass.Current().Priority = System.Threading.ThreadPriority.Lowest;
				this.enclosingInstance.connected = true;
				try
				{
					this.enclosingInstance.socket = new mSocket(this.host, this.port);
					new SupportClass.ThreadClass(this.enclosingInstance.sender).Start();
					this.enclosingInstance.collectorThread = new SupportClass.ThreadClass(new MessageCollector(this.enclosingInstance));
					this.enclosingInstance.collectorThread.Start();
					this.enclosingInstance.timeConnected = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
					this.enclosingInstance.doSendMessage(new Message(-27));
					this.enclosingInstance.connecting = false;
					this.enclosingInstance.messageHandler.onConnectOK();
				}
				catch (System.Exception)
				{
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
					long var2 = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
					Session_ME.doWaitConn(20000L);
					if ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000L - var2 >= 20000L)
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
							sbyte var3 = @is.readByte();
							if (this.enclosingInstance.getKeyComplete)
							{
								var3 = (sbyte)this.enclosingInstance.readKey((byte)var3);
							}
							int var4;
							byte var5;
							byte var6;
							byte var7;
							byte var8;
							if ((int) var3 == -32)
							{
								var3 = @is.readByte();
								if (this.enclosingInstance.getKeyComplete)
								{
									var3 = (sbyte)this.enclosingInstance.readKey((byte)var3);
								}
								var5 = this.enclosingInstance.readKey((byte)@is.readByte());
								var6 = this.enclosingInstance.readKey((byte)@is.readByte());
								var7 = this.enclosingInstance.readKey((byte)@is.readByte());
								var8 = this.enclosingInstance.readKey((byte)@is.readByte());
								var4 = ((var5 & 255) << 24) + ((var6 & 255) << 16) + ((var7 & 255) << 8) + (var8 & 255);
							}
							else if (this.enclosingInstance.getKeyComplete)
							{
								var5 = (byte)@is.readByte();
								var6 = (byte)@is.readByte();
								var4 = ((this.enclosingInstance.readKey((byte) var5) & 255) << 8) + (this.enclosingInstance.readKey((byte) var6) & 255);
							}
							else
							{
								var4 = @is.readUnsignedShort();
							}
							byte[] var9 = new byte[var4];
							int var11 = 0;
							int var12 = 0;
							while (var12 != -1 && var11 < var4)
							{
								if ((var12 = @is.read(var9, var11, var4 - var11)) > 0)
								{
									var11 += var12;
									this.enclosingInstance.recvByteCount = this.enclosingInstance.recvByteCount + var11 + 5;
									int var10 = this.enclosingInstance.recvByteCount + this.enclosingInstance.sendByteCount;
									this.enclosingInstance.strRecvByteCount = (var10/1024) + "." + (var10 % 1024 / 102) + "Kb";
								}
							}
							if (this.enclosingInstance.getKeyComplete)
							{
								var4 = 0;
								while (var4 < var9.Length)
								{
									var9[var4] = this.enclosingInstance.readKey(var9[var4]);
									var4++;
								}
							}
							Message var14 = new Message(var3, var9);
							try
							{
								if ((int) var14.command == -27)
								{
									this.getKey(var14);
								}
								else
								{
									this.enclosingInstance.messageHandler.onMessage(var14);
								}
							}
							catch (System.Exception var15)
							{
								SupportClass.WriteStackTrace(var15);
							}
							continue;
						}
					}
					catch (System.Exception var16)
					{
						SupportClass.WriteStackTrace(var16);
					}
					break;
				}
				if (this.enclosingInstance.connected)
				{
					if (this.enclosingInstance.socket != null)
					{
						this.enclosingInstance.cleanNetwork();
					}
					if (this.enclosingInstance.messageHandler != null)
					{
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
			private void getKey(Message var1)
			{
				byte var2 = (byte) var1.reader().readByte();
				this.enclosingInstance.key = new byte[var2];
				int var3 = 0;
				while (var3 < var2)
				{
					this.enclosingInstance.key[var3] = (byte) var1.reader().readByte();
					var3++;
				}
				var3 = 0;
				while (var3 < this.enclosingInstance.key.Length - 1)
				{
					this.enclosingInstance.key[var3 + 1] ^= this.enclosingInstance.key[var3];
					var3++;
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
			public void AddMessage(Message var1)
			{
				sendingMessage.addElement(var1);
			}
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
		
		public void sendMessage(Message var1)
		{
			sender.AddMessage(var1);
		}
		private void doSendMessage(Message mss)
		{
			lock (this)
			{
				byte[] var2 = mss.Data;
				try
				{
					MyDataOutputStream var3 = this.socket.OutputStream;
					if (this.getKeyComplete)
					{
						var3.writeByte(this.writeKey((byte)mss.command));
					}
					else
					{
						var3.writeByte(mss.command);
					}
					if (var2 != null)
					{
						int var4 = var2.Length;
						if ((int) mss.command != -31 && this.getKeyComplete)
						{
							var3.writeByte(this.writeKey((byte)(var4 >> 8)));
							var3.writeByte(this.writeKey((byte)var4));
						}
						else
						{
							var3.writeShort(var4);
						}
						if (this.getKeyComplete)
						{
							for (int var5 = 0; var5 < var2.Length; var5++)
							{
								var2[var5] = this.writeKey(var2[var5]);
							}
						}
						var3.write(var2);
						this.sendByteCount += 5 + var2.Length;
					}
					else
					{
						var3.writeShort(0);
						this.sendByteCount += 5;
					}
					var3.flush();
				}
				catch (System.Exception var6)
				{
					SupportClass.WriteStackTrace(var6);
				}
			}
		}
		private byte writeKey(byte var1)
		{
			byte[] var2 = this.key;
			Session_ME var3 = this;
			byte var4 = curW;
			this.curW = (byte)(var3.curW + 1);
			var1 = (byte)(var2[(int)var4] & 255 ^ var1 & 255);
			if (this.curW >= this.key.Length)
			{
				this.curW = (byte)(this.curW % this.key.Length);
			}
			return var1;
		}
		public void close()
		{
			AutoMNG.Instance.end();
			this.cleanNetwork();
		}
		private void cleanNetwork()
		{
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
			catch (System.Exception var1)
			{
				SupportClass.WriteStackTrace(var1);
			}
		}
		

		private byte readKey(byte var1)
		{
			byte[] var2 = this.key;
			Session_ME var3 = this;
			byte var4 = curR;
			this.curR = (byte)(var3.curR + 1);
			var1 = (byte)(var2[(int)var4] & 255 ^ var1 & 255);
			if (this.curR >= this.key.Length)
			{
				this.curR = (byte)(this.curR % this.key.Length);
			}
			return var1;
		}
		public void doReconnect(int second)
		{
            this.reconnect = true;
			close();
			new SupportClass.ThreadClass(new Reconnect(this, second)).Start();
		}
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
