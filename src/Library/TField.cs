using Auth;
using Game3;
using model;

namespace Library
{
	/// <summary>
	/// One-line text field of the dialogs, the login forms and the chat box. Keys arrive as the
	/// codes TCanvas makes: a character code types that character at the caret, 19 (or 8) deletes
	/// the one before it, -3 and -4 move the caret. IputType 0 takes any text, 1 digits only and 2
	/// hides what is typed behind '*'.
	/// </summary>
	public class TField : IActionListener
	{
		/// <summary>
		/// Text comes from a full keyboard (TCanvas maps every key to its character), not from a
		/// phone keypad. It is sent to the server at login.
		/// </summary>
		public static bool isQwerty = true;

		public int x;

		public int y;

		public int width;

		public int height;

		public bool isFocus;

		/// <summary>
		/// Label drawn beside the field by the dialog that owns it.
		/// </summary>
		public string title;

		/// <summary>
		/// Shown greyed in the empty field.
		/// </summary>
		public string hint;

		public int IputType;

		public int MaxTextLength = 500;

		/// <summary>
		/// Soft key that deletes the character before the caret.
		/// </summary>
		public Command cmdClear;

		/// <summary>
		/// Set by update when Enter is pressed in the focused field; the owner clears it once it
		/// has taken the text.
		/// </summary>
		public bool j;

		private string text = "";

		private int caret;

		/// <summary>
		/// How far the text is shifted left so that the caret stays inside the box.
		/// </summary>
		private int offset;

		public TField()
		{
			this.cmdClear = new Command(CString.S, this, 1, null);
		}

		/// <summary>
		/// Setting the text puts the caret after its last character.
		/// </summary>
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
				this.caret = value.Length;
			}
		}

		public void keyPressed(int keyCode)
		{
			if (keyCode == 19 || keyCode == 8)
			{
				this.clear();
			}
			else if (keyCode == -3)
			{
				if (this.caret > 0)
				{
					this.caret--;
				}
			}
			else if (keyCode == -4)
			{
				if (this.caret < this.text.Length)
				{
					this.caret++;
				}
			}
			else if (keyCode >= 32 && this.text.Length < this.MaxTextLength)
			{
				char c = (char)keyCode;
				if (this.IputType == 1 && (c < '0' || c > '9'))
				{
					return;
				}
				this.text = this.text.Substring(0, this.caret) + c + this.text.Substring(this.caret);
				this.caret++;
			}
		}

		/// <summary>
		/// Deletes the character before the caret; an empty field stays empty.
		/// </summary>
		public void clear()
		{
			if (this.caret > 0)
			{
				this.text = this.text.Substring(0, this.caret - 1) + this.text.Substring(this.caret);
				this.caret--;
			}
		}

		/// <summary>
		/// Runs every frame while the field is shown, before the key slots are cleared.
		/// </summary>
		public void update()
		{
			if (this.isFocus && CCanvas.keyHold[5])
			{
				this.j = true;
			}
		}

		/// <summary>
		/// The field takes the keyboard: the typed keys go to it, with the caret at the end.
		/// </summary>
		public void doChangeToTextBox()
		{
			this.isFocus = true;
			this.caret = this.text.Length;
		}

		public void perform(int actionId, object data)
		{
			this.clear();
		}

		/// <summary>
		/// Draws the box, the text (shifted so the caret stays in view) and, while focused, a
		/// blinking caret. The clip is left on the whole screen.
		/// </summary>
		public void paint(mGraphics g)
		{
			string shown = this.IputType == 2 ? new string('*', this.text.Length) : this.text;
			int caretX = mFont.Tahoma8BBold.getWidth(shown.Substring(0, this.caret));
			int room = this.width - 10;
			if (caretX - this.offset > room)
			{
				this.offset = caretX - room;
			}
			if (caretX < this.offset)
			{
				this.offset = caretX;
			}
			int textX = this.x + 4 - this.offset;
			UiPainter.paintInputTf(g, this.isFocus, this.x, this.y, this.width, this.height, textX, this.y + 5, shown);
			if (shown.Length == 0 && this.hint != null)
			{
				mFont.Tahoma7Grey.drawString(g, this.hint, this.x + 4, this.y + 6, 0);
			}
			if (this.isFocus && CCanvas.nRun / 4 % 2 == 0)
			{
				g.setColor(16777215);
				g.fillRect(textX + caretX, this.y + 4, 1, this.height - 8);
			}
			g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
		}
	}
}
