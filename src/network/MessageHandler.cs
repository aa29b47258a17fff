/*
 * Handles connection events and reads item detail messages into item objects that already exist.
 * When Char.autoReconnect is set, both a failed connection and a disconnect call doReconnect(5). A
 * disconnect first stops AutoMNG and returns to character select. Both item readers read fixed
 * fields in order, then read option pairs until the reader throws, which ends the list.
 */
using Library;
using Game3;
using model;
using player;
using screen;
namespace network
{
	public sealed partial class MessageHandler : IMessageHandler
	{
		private static MessageHandler instance;
		private Message lastMss;
		/// <summary>
		/// Creates the shared instance on the first call and returns that same object on later
		/// calls.
		/// </summary>
		public static MessageHandler GetInstance()
		{
			if (MessageHandler.instance == null)
			{
				MessageHandler.instance = new MessageHandler();
			}
			return MessageHandler.instance;
		}
		public void onConnectOK()
		{
			Session_ME.notifyWaitConn();
			SupportClass.WriteLine("Connect ok");
		}
		public void onConnectionFail()
		{
			SupportClass.WriteLine("ConnectFailse");
			if (Char.autoReconnect)
			{
				Session_ME.instance.doReconnect(5);
				return;
			}
			CCanvas.ShowMessageWithAction(CString.bC, 8884, null);
		}
		public void onDisconnected()
		{
			SupportClass.WriteLine("DisConnect");
			AutoMNG.Instance.end();
			CCanvas.instance.ReturnToCharSelect();
			if (Char.autoReconnect)
			{
				Session_ME.instance.doReconnect(5);
			}
		}
		private static void ReadItemBodyInfo(Message message)
		{
			try
			{
				// Unsigned byte index into the current player's itemBodys. An out-of-range index
				// is caught by the outer handler and logged.
				int num = (int)message.reader().readUnsignedByte();
				Item item = GameScr.CurrentPlayer.itemBodys[num];
				item.ExpireMillis = message.reader().readLong();
				item.SellYen = message.reader().readInt();
				item.property = message.reader().readByte();
				item.Options = new ElementVector<HitLabel>();
				try
				{
					// Reads (byte, short) option pairs until the message runs out. The exception
					// that follows is swallowed as the end of the list.
					for (;;)
					{
						item.Options.addElement(new HitLabel(message.reader().readByte(), message.reader().readShort()));
					}
				}
				catch (System.Exception)
				{
				}
			}
			catch (System.Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}
		private static void ReadEquippedItemInfo(Message message)
		{
			try
			{
				Item item = null;
				int num = message.reader().readInt();
				// Takes the first stall listing whose stored item has the Position just read.
				for (int i = 0; i < GameScr.StallListings.Length; i++)
				{
					if (GameScr.StallListings[i].Stored.Position == num)
					{
						item = GameScr.StallListings[i].Stored;
						break;
					}
				}
				item.KindCode = 37;
				item.ExpireMillis = -1L;
				item.SellYen = message.reader().readInt();
				// Level, property and options are read only when item.Eqiup is set.
				if (item.Eqiup)
				{
					item.Options = new ElementVector<HitLabel>();
					try
					{
						item.level = message.reader().readByte();
						item.property = message.reader().readByte();
						for (;;)
						{
							item.Options.addElement(new HitLabel(message.reader().readByte(), message.reader().readShort()));
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			catch (System.Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}
	}
}
