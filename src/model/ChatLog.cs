/*
 * Holds a chat's lines, wrapped to 160 with Tahoma7White and capped at 50. Each message adds a
 * "c3@" plus sender header and "c0"-prefixed body lines, while AddWrappedText adds unprefixed
 * lines.
 */
using Library;
using screen;

namespace model
{
	public sealed class ChatLog
	{
		public int Id;

		public string Name;

		public ElementVector<string> Lines = new ElementVector<string>();

		public ChatLog(string name, int id)
		{
			this.Name = name;
			this.Id = id;
		}

		public ChatLog()
		{
		}

		public void AddMessage(string sender, string text)
		{
			bool flag = false;
			// Checked before adding, since Lines.size() grows afterwards; the view follows only if
			// the cursor was on the last line.
			if (GameScr.IsDialogOpen && object.ReferenceEquals(MenuController.GetInstance().GetSelected(), this) && GameScr.CursorRow == this.Lines.size() - 1)
			{
				flag = true;
			}
			this.Lines.addElement("c3@" + sender);
			ElementVector<string> wrapped = mFont.Tahoma7White.WrapLines(text, 160);
			for (int i = 0; i < wrapped.size(); i = i + 1)
			{
				this.Lines.addElement("c0" + wrapped.elementAt(i));
			}
			if (flag)
			{
				GameScr.gI().ScrollChatToBottom();
			}
			this.TrimLines();
		}

		private void TrimLines()
		{
			while (this.Lines.size() > 50)
			{
				// Index 1 is removed, not 0, so the first line stays; with 52 lines, the original
				// second and third lines go.
				this.Lines.removeElementAt(1);
			}
		}

		public void AddWrappedText(string text)
		{
			bool flag = false;
			if (GameScr.IsDialogOpen && object.ReferenceEquals(MenuController.GetInstance().GetSelected(), this) && GameScr.CursorRow == this.Lines.size() - 1)
			{
				flag = true;
			}
			ElementVector<string> wrapped = mFont.Tahoma7White.WrapLines(text, 160);
			for (int i = 0; i < wrapped.size(); i++)
			{
				this.Lines.addElement(wrapped.elementAt(i));
			}
			if (flag)
			{
				GameScr.gI().ScrollChatToBottom();
			}
			this.TrimLines();
		}
	}
}
