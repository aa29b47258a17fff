/*
 * Builds and sends the client's outgoing game requests through one shared instance. Each public
 * method creates a Message with an opcode, writes its fields in a fixed order through writer(),
 * hands the message to the session obtained from Session_ME, and usually calls cleanup afterwards.
 * Three private helpers put a command byte first in the payload under the outer opcodes -29, -28
 * and -30. Many requests therefore share an outer opcode and are told apart by that first byte.
 * Most methods catch write or send exceptions, log them through SupportClass.WriteStackTrace and
 * return normally, so callers see no failure. Login sends the client description before the
 * credentials, and a few requests also open a dialog box or change local screen state.
 */
using System;
using model;
using player;
using Library;
using Game3;
using Maps;
using screen;

namespace network
{
	/// <summary>
	/// Singleton whose senders all write through the one session field bound when the instance is
	/// built.
	/// </summary>
	public sealed class GameService
	{
		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call.
		/// Building it also runs the session field initializer, so Session_ME.GetInstance() is
		/// first asked for a session here.
		/// </summary>
		public static GameService GetInstance()
		{
				if (instance == null)
				{
					instance = new GameService();
				}
			return instance;
		}
		
		
		/// <summary>
		/// Starts a message under outer opcode -29 and writes the command as the first payload
		/// byte. For example, command -122 yields -29 and then -122 before any fields. This family
		/// carries the client-info, login, token and multi-string requests below.
		/// </summary>
		private static Message CreateCommandMessage(sbyte command)
		{
			Message msg;
			(msg = new Message(unchecked((sbyte) - 29))).writer().writeByte(command);
			return msg;
		}
		
		/// <summary>
		/// Same shape as CreateCommandMessage but under outer opcode -28. SendStringOp126 and
		/// SendStringAndTwoBytes write this same prefix by hand instead of calling here.
		/// </summary>
		private static Message CreateSubCommandMessage(sbyte command)
		{
			Message msg;
			(msg = new Message(unchecked((sbyte) - 28))).writer().writeByte(command);
			return msg;
		}

		/// <summary>
		/// Same shape under outer opcode -30. Several command numbers appear both here and under
		/// -28 with different payloads, so the outer opcode is what separates them.
		/// </summary>
		private static Message CreateExtendedMessage(sbyte command)
		{
			Message msg;
			(msg = new Message(unchecked((sbyte) - 30))).writer().writeByte(command);
			return msg;
		}
		
		/// <summary>
		/// Sends the client description as command -125 under -29. The fields have no tags, so the
		/// order and width of each write below define the layout.
		/// </summary>
		public void SendClientInfo()
		{
			try
			{
				Message msg;
				(msg = CreateCommandMessage(unchecked((sbyte) - 125))).writer().writeByte(GameMidlet.Mode);
				// Zoom level, canvas readiness, screen width and height, keyboard type and pointer
				// support follow the mode byte, each read at call time from static state.
				msg.writer().writeByte(mGraphics.zoomLevel);
				msg.writer().writeBoolean(CCanvas.IsReady);
				msg.writer().writeInt(CCanvas.ScreenWidth);
				msg.writer().writeInt(CCanvas.ScreenHeight);
				msg.writer().writeBoolean(TField.isQwerty);
				msg.writer().writeBoolean(CCanvas.HasPointerEvents);
				msg.writer().writeUTF(GameMidlet.model);
				// Two constant zero fields, a byte and then an int, sit between the model string
				// and the language byte.
				msg.writer().writeByte(0);
				msg.writer().writeInt(0);
				msg.writer().writeByte(CString.isLanguage);
				msg.writer().writeInt(GameMidlet.ProviderId);
				msg.writer().writeUTF(GameMidlet.AgentData);
				// Only IOException is caught. Any other exception from the writers or the session
				// reaches the caller, and cleanup is skipped on either failure path.
				session.sendMessage(msg);
				msg.cleanup();
				return;
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
				return;
			}

		}

		public void SendLoginCredentials(string user, string pass, string info)
		{
			// The client-info request always goes out first, so the two messages are sent back to
			// back in this order. SendClientInfo swallows its own IOException, so the credentials
			// are still sent if that first request failed.
			this.SendClientInfo();
			try
			{
				Message msg;
				(msg = CreateCommandMessage(unchecked((sbyte) - 127))).writer().writeUTF(user);
				msg.writer().writeUTF(pass);
				msg.writer().writeUTF(info);
				// Two UTF fields are written empty. They are followed by the string stored locally
				// under the key "random" and then the level byte.
				msg.writer().writeUTF("");
				msg.writer().writeUTF("");
				msg.writer().writeUTF(Rms.loadRMSString("random"));
				msg.writer().writeByte(GameMidlet.Level);
				session.sendMessage(msg);
				msg.cleanup();
				return;
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
				return;
			}
		}

		/// <summary>
		/// Uses plain opcode 118 with no command prefix and catches every exception type, unlike
		/// the -29 requests. SendShortAndStringOp118 uses the same opcode with a string-then-short
		/// layout.
		/// </summary>
		public void SendRegisterInfo(string first, string second, string third)
		{
			try
			{
				Message msg;
				(msg = new Message((sbyte) 118)).writer().writeUTF(first);
				msg.writer().writeUTF(second);
				msg.writer().writeUTF(third);
				session.sendMessage(msg);
				msg.cleanup();
				return;
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
				return;
			}
		}

		
		
		/// <summary>
		/// Sends the token as command -122 under -29. The -28 family also has a -122 command, with
		/// no payload.
		/// </summary>
		public void SendSessionToken(string token)
		{
			try
			{
				Message msg;
				(msg = CreateCommandMessage(unchecked((sbyte) - 122))).writer().writeUTF(token);
				session.sendMessage(msg);
				msg.cleanup();
				return;
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
				return;
			}
		}
		
		/// <summary>
		/// Sends opcode -17 with an empty payload. There is no try here, so any exception from the
		/// session propagates to the caller.
		/// </summary>
		public void chuyenMap()
		{
			Message msg = new Message(unchecked((sbyte) - 17));
			session.sendMessage(msg);
			msg.cleanup();
		}

		/// <summary>
		/// Opcode 28 with two byte fields, first then second. Every exception is swallowed without
		/// logging, and cleanup runs only when sending succeeded.
		/// </summary>
		public void SendTwoByteValues(int first, int second)
		{
			Message msg = new Message(28);
			try
			{
				msg.writer().writeByte(first);
				msg.writer().writeByte(second);
				session.sendMessage(msg);
				msg.cleanup();
			}
			catch (Exception)	
			{

			}
		}

		/// <summary>
		/// Sends a target position under opcode 1 as two 16-bit fields, x then y.
		/// </summary>
		public void moveTo(int x, int y)
		{
			try
			{
				Message message = new Message(1);
				message.writer().writeShort(x);
				message.writer().writeShort(y);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Builds the -28 prefix by hand and writes sub-command -126, giving the same bytes
		/// CreateSubCommandMessage would produce. The send sits after the try, so it runs even when
		/// a write threw, sending whatever was written so far.
		/// </summary>
		public void SendStringOp126(string s)
		{
			Message msg = new Message(unchecked((sbyte) - 28));
			try
			{
				msg.writer().writeByte(-126);
				msg.writer().writeUTF(s);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			session.sendMessage(msg);
		}
		
		/// <summary>
		/// Uses the same hand-built -28 prefix with sub-command -125, then writes the string and
		/// two bytes. As in SendStringOp126, the send happens whether or not the writes succeeded.
		/// </summary>
		public void SendStringAndTwoBytes(string s, int first, int second)
		{
			Message msg = new Message(unchecked((sbyte) - 28));
			try
			{
				msg.writer().writeByte(-125);
				msg.writer().writeUTF(s);
				msg.writer().writeByte(first);
				msg.writer().writeByte(second);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			session.sendMessage(msg);
		}
		
		/// <summary>
		/// Sub-command -108 under -28 with a one-byte id. From here on most senders share one
		/// pattern: build inside the try, log any exception, and call cleanup in finally whether or
		/// not the send succeeded.
		/// </summary>
		public void getBossImage(int id)
		{
			Message message = null;
			try
			{
				message = CreateSubCommandMessage(unchecked((sbyte) - 108));
				message.writer().writeByte(id);
				session.sendMessage(message);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				message.cleanup();
			}
		}
		
		
		/// <summary>
		/// Opcode 42 with two single-byte fields, i then j.
		/// </summary>
		public void SendByteAndByteOp42(int i, int j)
		{
			Message msg = null;
			try
			{
				msg = new Message(42);
				msg.writer().writeByte(i);
				msg.writer().writeByte(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// Opcode 94: a 32-bit int followed by one byte.
		/// </summary>
		public void SendIntAndByteOp94(int i, int j)
		{
			Message msg = null;
			try
			{
				msg = new Message(94);
				msg.writer().writeInt(i);
				msg.writer().writeByte(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -109 under -30: a byte first, then a 16-bit short.
		/// </summary>
		public void SendByteAndShortOp109(int i, int j)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 109));
				msg.writer().writeByte(i);
				msg.writer().writeShort(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -108 under -30, with the field order reversed from SendByteAndShortOp109: a
		/// short first, then a byte.
		/// </summary>
		public void SendShortAndByteOp108(int i, int j)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 108));
				msg.writer().writeShort(i);
				msg.writer().writeByte(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// One-byte payload under opcode 15. SendByteOp16 and SendByteOp17 below differ only in the
		/// opcode.
		/// </summary>
		public void SendByteOp15(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(15);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Plain opcode 108 with one byte. This is not the -30 command -108 used by
		/// SendShortAndByteOp108.
		/// </summary>
		public void SendByteOp108(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(108);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOp16(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(16);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOp17(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(17);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Sends the bag slot under opcode 11. It then checks the local bag: if that slot holds an
		/// item of kind 24, the game screen state is cleared and an empty notice is shown.
		/// </summary>
		public void UseBagPotion(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(11);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
			// This check reads local state right after the send, not any reply. It sits outside
			// the try, so an index outside bagItems throws to the caller even though the message
			// has already gone out.
			bool flag = player.Char.myChar().bagItems[i] != null && player.Char.myChar().bagItems[i].info.Kind == 24;
			if (flag)
			{
				GameScr.gI().ClearState();
				Notice.ShowText("");
			}
		}

		/// <summary>
		/// CCanvas.DialogBox.ShowDialog() runs before the message is built, so it happens even if sending
		/// then fails.
		/// </summary>
		public void SendByteAndOptionalInt(int i, int j)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(14);
				msg.writer().writeByte(i);
				// The int is appended only when j is above 1. For example, (3, 5) sends byte 3
				// then int 5, while (3, 1) or (3, 0) sends byte 3 alone.
				bool flag = j > 1;
				if (flag)
				{
					msg.writer().writeInt(j);
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 13: two bytes, plus a short only when k is above 1. For example, (2, 4, 10)
		/// writes 2, 4 and short 10, while (2, 4, 1) writes just 2 and 4. The dialog is shown
		/// before the message is built.
		/// </summary>
		public void SendByteByteOptionalShort(int i, int j, int k)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(13);
				msg.writer().writeByte(i);
				msg.writer().writeByte(j);
				bool flag = k > 1;
				if (flag)
				{
					msg.writer().writeShort(k);
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendShortOp41(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(41);
				msg.writer().writeShort(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus77()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 77));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOp36()
		{
			Message msg = null;
			try
			{
				msg = new Message(36);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteByteOp12(int i, int j)
		{
			Message msg = null;
			try
			{
				msg = new Message(12);
				msg.writer().writeByte(i);
				msg.writer().writeByte(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendShortOp40(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(40);
				msg.writer().writeShort(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendThreeBytesOp29(int i, int j, int k)
		{
			Message msg = null;
			try
			{
				msg = new Message(29);
				msg.writer().writeByte(i);
				msg.writer().writeByte(j);
				msg.writer().writeByte(k);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		public void SendShortOp34(short i)
		{
			Message msg = null;
			try
			{
				msg = new Message(34);
				msg.writer().writeShort(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendShortAndStringOp92(short i, string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(92);
				msg.writer().writeShort(i);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOpMinus103(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 103));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus107()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 107));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus106()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 106));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOpMinus105(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 105));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOpMinus104(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 104));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendItemIndexesOp19(Item[] arr)
		{
			// The dialog opens before the message is built, so it appears even if the send later
			// fails.
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(19);
				// Writes one index byte per non-null item, in array order, with no count in front.
				// For example, slots [3, null, 7] write 3 then 7, so the entry count is given only
				// by the message length.
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null;
					if (flag)
					{
						msg.writer().writeByte(arr[i].index);
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 21: the flag comes first, then the main item's index, then the indexes of the
		/// non-null items in arr, with no count. A null main item throws before sending, and the
		/// exception is logged.
		/// </summary>
		public void SendItemWithListAndFlag(Item item, Item[] arr, bool flag)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(21);
				msg.writer().writeBoolean(flag);
				msg.writer().writeByte(item.index);
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag2 = arr[i] != null;
					if (flag2)
					{
						msg.writer().writeByte(arr[i].index);
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Same layout as SendItemIndexesOp19, but under opcode 20.
		/// </summary>
		public void SendItemIndexesOp20(Item[] arr)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(20);
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null;
					if (flag)
					{
						msg.writer().writeByte(arr[i].index);
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 22 with just the item's index byte, sent after the dialog is shown.
		/// </summary>
		public void SendItemIndexOp22(Item item)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(22);
				msg.writer().writeByte(item.index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 44 with one int. SendIntOp99, SendIntOp106, SendIntOp66, SendIntOp43 and several
		/// others below use the same one-int layout with other opcodes.
		/// </summary>
		public void SendIntOp44(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(44);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp99(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(99);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp106(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(106);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 107 with a single byte.
		/// </summary>
		public void SendByteOp107(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(107);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		public void SendIntOp66(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(66);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 56 with no payload, so the opcode alone makes up the request. SendEmptyOp57 and
		/// SendEmptyOp46 follow the same form.
		/// </summary>
		public void SendEmptyOp56()
		{
			Message msg = null;
			try
			{
				msg = new Message(56);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOp57()
		{
			Message msg = null;
			try
			{
				msg = new Message(57);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOp46()
		{
			Message msg = null;
			try
			{
				msg = new Message(46);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 45: the int i, then a count byte, then that many item index bytes.
		/// </summary>
		public void SendIntAndItemIndexes(int i, Item[] arr)
		{
			Message msg = null;
			try
			{
				msg = new Message(45);
				msg.writer().writeInt(i);
				// Once its value is written, i is reused as the counter. The first loop counts the
				// non-null entries so the count byte matches what the second loop writes. For
				// example, i = 500 and slots [2, null, 9] write int 500, byte 2, then bytes 2 and
				// 9.
				i = 0;
				int j;
				for (j = 0; j < arr.Length; j++)
				{
					bool flag = arr[j] != null;
					if (flag)
					{
						i++;
					}
				}
				msg.writer().writeByte(i);
				j = 0;
				for (; j < arr.Length; j++)
				{
					bool flag2 = arr[j] != null;
					if (flag2)
					{
						msg.writer().writeByte(arr[j].index);
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Picks the opcode from which lists are non-empty. With both lists, type 1 gives opcode 4
		/// and type 2 gives 73; bosses alone give 60; characters alone give 61. Type 0 or two empty
		/// lists send nothing. Every exception is swallowed without logging.
		/// </summary>
		public void SendHitBosses(ElementVector<Boss> bosses, ElementVector<player.Char> chars, int type)
		{
			Message message = null;
			if (type != 0)
			{
				try
				{
					// If both lists are non-empty but type is neither 1 nor 2, message stays null.
					// The first writer call then throws into the empty catch, so nothing is sent.
					if (bosses.size() > 0 && chars.size() > 0)
					{
						if (type == 1)
						{
							message = new Message(4);
						}
						else if (type == 2)
						{
							message = new Message(73);
						}
						// Only the boss list gets a count. The boss indexes follow, then one int
						// per character slot, with -1 for a null slot and no character count. For
						// example, bosses 2 and 5 with characters [id 100, null] under type 1 give
						// opcode 4 and then bytes 2, 2, 5 and ints 100, -1.
						message.writer().writeByte(bosses.size());
						// The type parameter is reused as the loop counter once the opcode has
						// been chosen.
						type = 0;
						Boss boss;
						player.Char char_;
						while (type < bosses.size())
						{
							boss = bosses.elementAt(type);
							message.writer().writeByte(boss.index);
							type++;
						}
						for (type = 0; type < chars.size(); type++) {
					        if ((char_ = chars.elementAt(type)) != null)
					        {
					          message.writer().writeInt(char_.playerId);
					        }
					        else
					        {
					          message.writer().writeInt(-1);
					        }
					      }
					}
					else if (bosses.size() > 0)
					{
						// Bosses only: one index byte per boss with no count. The counter is
						// advanced before each write, which does not change the order written.
						message = new Message(60);
						type = 0;
						Boss boss;
						while (type < bosses.size())
						{
							boss = bosses.elementAt(type);
							type++;
							message.writer().writeByte(boss.index);
						}
					}
					else if (chars.size() > 0)
					{
						// Characters only: one int id per character with no count. Unlike the
						// mixed case, a null character throws here, and the empty catch absorbs
						// it, so nothing is sent.
						message = new Message(61);
						type = 0;
						player.Char char_;
						while (type < chars.size())
						{
							char_ = chars.elementAt(type);
							type++;
							message.writer().writeInt(char_.playerId);
						}
					}
					// message stays null when type is nonzero but both lists are empty, and this
					// guard skips the send in that case.
					if (message != null)
					{
						session.sendMessage(message);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Plain opcode -14 with a 16-bit value. Negative plain opcodes here and in the next few
		/// methods are passed to Message without the unchecked cast used elsewhere.
		/// </summary>
		public void SendShortOpMinus14(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(-14);
				msg.writer().writeShort(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Plain opcode -12 with one byte.
		/// </summary>
		public void SendByteOpMinus12(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(-12);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus9()
		{
			Message msg = null;
			try
			{
				msg = new Message(-9);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus10()
		{
			Message msg = null;
			try
			{
				msg = new Message(-10);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 47 carries i then j as bytes.
		/// </summary>
		public void SendByteByteOp47(int i, int j, int k)
		{
			Message msg = null;
			try
			{
				msg = new Message(47);
				msg.writer().writeByte(i);
				msg.writer().writeByte(j);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Plain opcode -23 with one string, not wrapped in any command family.
		/// </summary>
		public void SendStringOpMinus23(string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(unchecked((sbyte) - 23));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -78 under -28 with one string.
		/// </summary>
		public void SendStringOpMinus78(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 78));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -122 under -28 with no payload. The -29 family uses -122 for the session token,
		/// so only the outer opcode separates the two.
		/// </summary>
		public void SendEmptyOpMinus122()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 122));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -121 under -28 with no payload. The -29 command -121 carries five strings
		/// instead.
		/// </summary>
		public void SendEmptyOpMinus121()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 121));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -120 under -28, empty. The -119 and -101 senders that follow have the same form.
		/// </summary>
		public void SendEmptyOpMinus120()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 120));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus119()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 119));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus101()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 101));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 43 with one int.
		/// </summary>
		public void SendIntOp43(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(43);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 59 with one string.
		/// </summary>
		public void SendStringOp59(string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(59);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp80(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(80);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp81(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(81);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp65(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(65);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp68(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(68);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -79 under -30 with an int. The -28 family also has a -79 command, with no
		/// payload.
		/// </summary>
		public void SendIntOpMinus79(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 79));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOp79(string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(79);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -109 under -28 with one byte. The -30 command -109 takes a byte and a short
		/// instead.
		/// </summary>
		public void SendByteOpMinus109(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 109));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -93 under -30 with one byte. Under -28, command -93 carries a string.
		/// </summary>
		public void SendByteOpMinus93(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 93));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOpMinus87(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 87));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOpMinus86(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 86));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Reads the local character's moveLR at call time and sends it as a byte under opcode 74.
		/// </summary>
		public void SendMoveDirection()
		{
			Message msg = null;
			try
			{
				msg = new Message(74);
				msg.writer().writeByte(player.Char.myChar().moveLR);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus88()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 88));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -76 under -30 with a single boolean field.
		/// </summary>
		public void SendBoolOpMinus76(bool flag)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 76));
				msg.writer().writeBoolean(flag);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOp83()
		{
			Message msg = null;
			try
			{
				msg = new Message(83);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus85()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 85));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendByteOp100(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(100);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 25: a count byte taken from chars.size(), then each character's playerId as an
		/// int. A null element throws after the count is written; the exception is logged and
		/// nothing is sent.
		/// </summary>
		public void SendCharIds(ElementVector<player.Char> chars)
		{
			Message msg = null;
			try
			{
				msg = new Message(25);
				msg.writer().writeByte(chars.size());
				for (int i = 0; i < chars.size(); i++)
				{
					player.Char c = chars.elementAt(i);
					msg.writer().writeInt(c.playerId);
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus84()
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 84));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -83 under -30 with one string. SendStringOpMinus82 below differs only in the
		/// command byte.
		/// </summary>
		public void SendStringOpMinus83(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 83));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus82(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 82));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOp23(string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(23);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOp24(string s)
		{
			Message msg = null;
			try
			{
				msg = new Message(24);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 93: the string first, then the byte.
		/// </summary>
		public void SendStringAndByteOp93(string s, int index)
		{
			Message msg = null;
			try
			{
				msg = new Message(93);
				msg.writer().writeUTF(s);
				msg.writer().writeByte(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus20(string name)
		{
			Message msg = null;
			try
			{
				msg = new Message(-20);
				msg.writer().writeUTF(name);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode -21 with one name. SendStringPairAndByteOpMinus21 uses the same opcode and adds a
		/// trailing byte.
		/// </summary>
		public void SendStringOpMinus21(string name)
		{
			Message msg = null;
			try
			{
				msg = new Message(-21);
				msg.writer().writeUTF(name);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode -22 with two strings, name then pet.
		/// </summary>
		public void SendTwoStringsOpMinus22(string name, string pet)
		{
			Message msg = null;
			try
			{
				msg = new Message(-22);
				msg.writer().writeUTF(name);
				msg.writer().writeUTF(pet);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus19(string name)
		{
			Message msg = null;
			try
			{
				msg = new Message(-19);
				msg.writer().writeUTF(name);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -99 under -28 with two strings, written in argument order.
		/// </summary>
		public void SendTwoStringsOpMinus99(string s1, string s2)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 99));
				msg.writer().writeUTF(s1);
				msg.writer().writeUTF(s2);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -67 under -30: the name, an int byte count, the raw bytes, then the type byte.
		/// The length prefix marks where the raw block ends; for example, a 3-byte array writes int
		/// 3, the three bytes, then the type. A null array throws at Length, and nothing is sent.
		/// </summary>
		public void SendFileData(string s, byte[] data, sbyte type)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 67));
				msg.writer().writeUTF(s);
				msg.writer().writeInt(data.Length);
				msg.writer().write(data);
				msg.writer().writeByte(type);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus65(string name)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 65));
				msg.writer().writeUTF(name);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -70 under -30 with one byte. The -28 command -70 carries a string.
		/// </summary>
		public void SendByteOpMinus70(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 70));
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Writes the int index before the string, the reverse of the parameter order.
		/// </summary>
		public void SendStringAndIntOpMinus97(string s, int index)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 97));
				msg.writer().writeInt(index);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -115 under -28 with one int.
		/// </summary>
		public void SendIntOpMinus115(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 115));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus113()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 113));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus112()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 112));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		public void SendEmptyOpMinus111()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 111));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus114()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 114));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -63 under -30 with two strings. SendIntOpMinus63 sends the same command with a
		/// single int, so the layout depends on which method is called. Only IOException is caught,
		/// and cleanup runs only after a successful send.
		/// </summary>
		public void SendTwoStringsOpMinus63(string s1, string s2)
		{
			try
			{
				Message message = CreateExtendedMessage(unchecked((sbyte) - 63));
				message.writer().writeUTF(s1);
				message.writer().writeUTF(s2);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		public void SendIntOpMinus63(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 63));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -61 under -30 with an int. The -62 and -60 senders below share this layout.
		/// </summary>
		public void SendIntOpMinus61(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 61));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		public void SendIntOpMinus62(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 62));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOpMinus60(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateExtendedMessage(unchecked((sbyte) - 60));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// Command -95 under -28 with one string.
		/// </summary>
		public void SendStringOpMinus95(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 95));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -94 under -28: the string, then the byte.
		/// </summary>
		public void SendStringAndByteOpMinus94(string s, int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 94));
				msg.writer().writeUTF(s);
				msg.writer().writeByte(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus93(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 93));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus92()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 92));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -90 under -28 with one int. SendIntOpMinus89 has the same form.
		/// </summary>
		public void SendIntOpMinus90(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 90));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOpMinus89(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 89));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus91()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 91));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// Command -88 under -28: type, id and index as bytes, in that order. The -30 command -88
		/// has no payload.
		/// </summary>
		public void SendThreeBytesOpMinus88(int type, int id, int index)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 88));
				msg.writer().writeByte(type);
				msg.writer().writeByte(id);
				msg.writer().writeByte(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		public void SendStringOpMinus87(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 87));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringOpMinus70(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 70));
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus68()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 68));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus69()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 69));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus62()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 62));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -85 under -28: a byte, then an int. The -30 command -85 is empty.
		/// </summary>
		public void SendByteAndIntOpMinus85(int type, int id)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 85));
				msg.writer().writeByte(type);
				msg.writer().writeInt(id);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Same command number and the same int payload as SendIntOpMinus105, but under -28 instead
		/// of -30.
		/// </summary>
		public void SendIntOpMinus105Alt(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 105));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOpMinus102(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 102));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -104 under -28: id, then index, both as ints. The -30 command -104 sends one
		/// int.
		/// </summary>
		public void SendTwoIntsOpMinus104(int id, int index)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 104));
				msg.writer().writeInt(id);
				msg.writer().writeInt(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -103 under -28 with an int. The -30 command -103 carries one byte.
		/// </summary>
		public void SendIntOpMinus103Alt(int i)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 103));
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus82()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 82));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendEmptyOpMinus79()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 79));
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// Opcode 102: the item index byte, then the quantity int. A null item throws before
		/// anything is written.
		/// </summary>
		public void SendItemIndexAndIntOp102(Item item, int quantity)
		{
			Message msg = null;
			try
			{
				msg = new Message(102);
				msg.writer().writeByte(item.index);
				msg.writer().writeInt(quantity);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp104(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(104);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendIntOp105(int i)
		{
			Message msg = null;
			try
			{
				msg = new Message(105);
				msg.writer().writeInt(i);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Reads GameScr.select at call time and sends it as a byte under -28 command -72.
		/// </summary>
		public void SendSelectedOpMinus72()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 72));
				msg.writer().writeByte(GameScr.select);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// The current selection byte comes before the string.
		/// </summary>
		public void SendSelectedStringOpMinus61(string s)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 61));
				msg.writer().writeByte(GameScr.select);
				msg.writer().writeUTF(s);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Same as SendSelectedOpMinus72, but under command -60.
		/// </summary>
		public void SendSelectedOpMinus60()
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte) - 60));
				msg.writer().writeByte(GameScr.select);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 110 gets at most one item whose info index is 10 or 11, followed by every item
		/// whose info index is 455 or 456. The dialog is shown first.
		/// </summary>
		public void SendSpecialItemsOp110(Item[] arr)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(110);
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null;
					if (flag)
					{
						bool flag2 = arr[i].info.index == 10 || arr[i].info.index == 11;
						if (flag2)
						{
							msg.writer().writeByte(arr[i].index);
							// The break keeps only the first 10 or 11 item in array order. For
							// example, info indexes [11, 455, 10, 456] in slots 0 to 3 write slot
							// bytes 0, 1 and 3, skipping slot 2.
							break;
						}
					}
				}
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null;
					if (flag)
					{
						bool flag2 = arr[i].info.index == 455 || arr[i].info.index == 456;
						if (flag2)
						{
							msg.writer().writeByte(arr[i].index);
						}
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 111: the main item's index, then every item whose info index is 455, 456 or 457,
		/// with no count.
		/// </summary>
		public void SendItemWithFilteredListOp111(Item item, Item[] arr)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(111);
				msg.writer().writeByte(item.index);
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null;
					if (flag)
					{
						bool flag2 = arr[i].info.index == 455 || arr[i].info.index == 456 || arr[i].info.index == 457;
						if (flag2)
						{
							msg.writer().writeByte(arr[i].index);
						}
					}
				}
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 112 is sent only when at least 20 items with info index 454 were written. With 19
		/// or fewer, the built message is dropped and CCanvas.ShowMessage shows CString.im instead.
		/// Either way, finally calls cleanup.
		/// </summary>
		public void SendItemWithCountedListOp112(Item item, Item[] arr)
		{
			CCanvas.DialogBox.ShowDialog();
			Message msg = null;
			try
			{
				msg = new Message(112);
				msg.writer().writeByte(item.index);
				// num counts the index bytes written. For example, 25 matching items write 25
				// bytes after the main item, and the message is sent.
				int num = 0;
				for (int i = 0; i < arr.Length; i++)
				{
					bool flag = arr[i] != null && arr[i].info.index == 454;
					if (flag)
					{
						msg.writer().writeByte(arr[i].index);
						num++;
					}
				}
				bool flag2 = num >= 20;
				if (flag2)
				{
					session.sendMessage(msg);
				}
				else
				{
					CCanvas.ShowMessage(model.CString.im);
				}
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Opcode 113 with one 16-bit value.
		/// </summary>
		public void SendShortOp113(int id)
		{
			Message msg = null;
			try
			{
				msg = new Message(113);
				msg.writer().writeShort(id);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendStringPairAndByteOpMinus21(string title, string content, sbyte type)
		{
			Message msg = null;
			// Joins title and content with one space before building, so ("a", "b") is sent as "a
			// b" with the type byte under opcode -21. Exceptions are swallowed without logging.
			title = title + " " + content;
			try
			{
				msg = new Message(unchecked((sbyte) - 21));
				msg.writer().writeUTF(title);
				msg.writer().writeByte(type);
				session.sendMessage(msg);
			}
			catch (Exception)
			{
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void SendShortAndStringOp118(short index, string password)
		{
			Message msg = null;
			try
			{
				msg = new Message(118);
				// The password is written before the index, opposite to the parameter order.
				msg.writer().writeUTF(password);
				msg.writer().writeShort(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		public void actBoss(short index)
		{
			Message msg = null;
			try
			{
				msg = new Message(119);
				// Opcode 119 writes the short index as a single byte field.
				msg.writer().writeByte(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command -123 under -29 with three strings. Only IOException is caught, and cleanup is
		/// skipped when it is raised.
		/// </summary>
		public void SendThreeStringsOpMinus123(string user, string pass, string email)
		{
			try
			{
				Message message = CreateCommandMessage(unchecked((sbyte) - 123));
				message.writer().writeUTF(user);
				message.writer().writeUTF(pass);
				message.writer().writeUTF(email);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		public void SendThreeStringsOp120(string user, string pass, string phone)
		{
			try
			{
				// Command 120 under -29, with three strings in parameter order. The unchecked cast
				// has no effect on a positive value.
				Message message = CreateCommandMessage(unchecked((sbyte) 120));
				message.writer().writeUTF(user);
				message.writer().writeUTF(pass);
				message.writer().writeUTF(phone);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Command -121 under -29 with five strings, written in parameter order.
		/// </summary>
		public void SendFiveStringsOpMinus121(string user, string pass, string pass2, string codeCard, string infoCard)
		{
			try
			{
				Message message = CreateCommandMessage(unchecked((sbyte) - 121));
				message.writer().writeUTF(user);
				message.writer().writeUTF(pass);
				message.writer().writeUTF(pass2);
				message.writer().writeUTF(codeCard);
				message.writer().writeUTF(infoCard);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Command -126 under -29 with one string.
		/// </summary>
		public void SendStringOpMinus126(string user)
		{
			try
			{
				Message message = CreateCommandMessage(unchecked((sbyte) - 126));
				message.writer().writeUTF(user);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (System.IO.IOException ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Opcode 121: the type byte, then the name.
		/// </summary>
		public void SendByteAndStringOp121(byte type, string name)
		{
			Message msg = null;
			try
			{
				msg = new Message(121);
				msg.writer().writeByte(type);
				msg.writer().writeUTF(name);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Command 122 under -28: the action byte, then the index, also written as a byte field.
		/// SendByteOpFlag4 sends this command with the action fixed at 4.
		/// </summary>
		public void SendByteAndShortOp122(byte action, short index)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte)122));
				msg.writer().writeByte(action);
				msg.writer().writeByte(index);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}
		
		/// <summary>
		/// Same opcode 92 as SendShortAndStringOp92, plus a trailing type byte, so the two methods
		/// produce payloads of different lengths.
		/// </summary>
		public void SendShortStringByteOp92(short index, string s, sbyte type)
		{
			Message msg = null;
			try
			{
				msg = new Message(92);
				msg.writer().writeShort(index);
				msg.writer().writeUTF(s);
				msg.writer().writeByte(type);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Plain opcode 123 with seven strings in parameter order. Every exception is caught, and
		/// cleanup runs only after a successful send.
		/// </summary>
		public void SendSevenStringsOp123(string user, string pass, string pass2, string codeCard, string infoCard, string nickname, string dayPass)
		{
			try
			{
				Message message = new Message(123);
				message.writer().writeUTF(user);
				message.writer().writeUTF(pass);
				message.writer().writeUTF(pass2);
				message.writer().writeUTF(codeCard);
				message.writer().writeUTF(infoCard);
				message.writer().writeUTF(nickname);
				message.writer().writeUTF(dayPass);
				session.sendMessage(message);
				message.cleanup();
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		/// <summary>
		/// Produces the same bytes as SendByteAndShortOp122(4, type): command 122 under -28, action
		/// byte 4, then type.
		/// </summary>
		public void SendByteOpFlag4(sbyte type)
		{
			Message msg = null;
			try
			{
				msg = CreateSubCommandMessage(unchecked((sbyte)122));
				msg.writer().writeByte(4);
				msg.writer().writeByte(type);
				session.sendMessage(msg);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
			finally
			{
				msg.cleanup();
			}
		}

		/// <summary>
		/// Set by GetInstance on its first call and null until then.
		/// </summary>
		private static GameService instance;

		/// <summary>
		/// Bound once, when the singleton is constructed. Every sender in this class writes through
		/// this session.
		/// </summary>
		private ISession session = Session_ME.GetInstance();
	}
}
