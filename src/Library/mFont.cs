/*
 * Named bitmap fonts in front of TemFont. loadFont creates one static mFont per style and color,
 * each holding its id and a TemFont built from that id, and measuring and drawing are handed to
 * that TemFont together with the id. The static fields are null until loadFont has run. WrapLines
 * and WrapToArray break text into lines that fit a width, measuring each growing line with
 * getWidth.
 */
using System;
using javax.microedition.lcdui;

namespace Library
{
	public sealed class mFont
	{
		public static void loadFont()
		{
			// Character set handed to every text font; the number fonts below get a shorter set of
			// digits and signs.
			string text = " 0123456789+-*='_?.,<>/[]{}!@#$%^&*():aáàảãạâấầẩẫậăắằẳẵặbcdđeéèẻẽẹêếềểễệfghiíìỉĩịjklmnoóòỏõọôốồổỗộơớờởỡợpqrstuúùủũụưứừửữựvxyýỳỷỹỵzwAÁÀẢÃẠĂẰẮẲẴẶÂẤẦẨẪẬBCDĐEÉÈẺẼẸÊẾỀỂỄỆFGHIÍÌỈĨỊJKLMNOÓÒỎÕỌÔỐỒỔỖỘƠỚỜỞỠỢPQRSTUÚÙỦŨỤƯỨỪỬỮỰVXYÝỲỶỸỴZW";
			mFont.Tahoma7BRed = new mFont(text, "/font/tahoma_7b_red.png", "/font/tahoma_7b", 0, 1);
			mFont.Tahoma7BBlue = new mFont(text, "/font/tahoma_7b_blue.png", "/font/tahoma_7b", 0, 2);
			mFont.Tahoma7BPurple = new mFont(text, "/font/tahoma_7b_purple.png", "/font/tahoma_7b", 0, 3);
			mFont.Tahoma7BYellow = new mFont(text, "/font/tahoma_7b_yellow.png", "/font/tahoma_7b", 0, 4);
			mFont.Tahoma7BWhite = new mFont(text, "/font/tahoma_7b_white.png", "/font/tahoma_7b", 0, 7);
			mFont.Tahoma7BGreen = new mFont(text, "/font/tahoma_7b_green.png", "/font/tahoma_7b", 0, 5);
			mFont.Tahoma7 = new mFont(text, "/font/tahoma_7.png", "/font/tahoma_7", 0, 8);
			mFont.Tahoma7Blue1 = new mFont(text, "/font/tahoma_7_blue1.png", "/font/tahoma_7", 0, 9);
			mFont.Tahoma7White = new mFont(text, "/font/tahoma_7_white.png", "/font/tahoma_7", 0, 10);
			mFont.Tahoma7Yellow = new mFont(text, "/font/tahoma_7_yellow.png", "/font/tahoma_7", 0, 11);
			mFont.Tahoma7Grey = new mFont(text, "/font/tahoma_7_grey.png", "/font/tahoma_7", 0, 12);
			mFont.Tahoma7Red = new mFont(text, "/font/tahoma_7_red.png", "/font/tahoma_7", 0, 13);
			mFont.Tahoma7Blue = new mFont(text, "/font/tahoma_7_blue.png", "/font/tahoma_7", 0, 14);
			mFont.Tahoma7Green = new mFont(text, "/font/tahoma_7_green.png", "/font/tahoma_7", 0, 15);
			mFont.Tahoma8BBold = new mFont(text, "/font/tahoma_8b.png", "/font/tahoma_8b", -1, 16);
			string text2 = " 0123456789+-";
			mFont.NumberYellow = new mFont(text2, "/font/number_yellow.png", "/font/number", 0, 17);
			mFont.NumberWhite = new mFont(text2, "/font/number_white.png", "/font/number", 0, 20);
			mFont.NumberRed = new mFont(text2, "/font/number_red.png", "/font/number", 0, 23);
			mFont.NumberGreen = new mFont(text2, "/font/number_green.png", "/font/number", 0, 24);
			mFont.NumberOrange = new mFont(text2, "/font/number_orange.png", "/font/number", 0, 26);
		}

		private mFont(string strs, string path, string spath, int alignX, int id)
		{
			this.id = id;
			// Each instance is tied to its id for life; getWidth, Height and drawString all go
			// through this TemFont.
			this.font = new TemFont(id);
		}

		public int getWidth(string text)
		{
			return this.font.getWidth(text);
		}

		public int Height
		{
			get
			{
				return this.font.Height;
			}
		}

		public void drawString(mGraphics g, string text, int x, int y, int anchor)
		{
			this.font.drawString(g, text, x, y, anchor, this.id);
		}

		public void drawString(mGraphics g, string text, int x, int y, int anchor, mFont mfont)
		{
			// Hands TemFont the other font's id as well as this font's id.
			this.font.drawString(g, text, x, y, anchor, mfont.id, this.id);
		}

		/// <summary>
		/// Splits on '\n' and wraps when the line measured so far exceeds maxWidth, breaking at the
		/// last space and dropping that space; the loop index is rewound so the characters after
		/// the break start the next line. Empty text gives an empty vector, and a final line that
		/// is blank is not added.
		/// </summary>
		public ElementVector<string> WrapLines(string text, int maxWidth)
		{
			ElementVector<string> lines = new ElementVector<string>();
			string line = "";
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\n')
				{
					lines.addElement(line);
					line = "";
				}
				else
				{
					line += text[i].ToString();
					if (this.getWidth(line) > maxWidth)
					{
						int breakIndex = line.Length - 1;
						while (breakIndex >= 0 && line[breakIndex] != ' ')
						{
							breakIndex--;
						}
						if (breakIndex < 0)
						{
							// No space to break at: the line is cut before its last character, and
							// a single character that is already too wide is kept alone on its own
							// line.
							breakIndex = Math.Max(line.Length - 1, 1);
							i--;
						}
						lines.addElement(line.Substring(0, breakIndex));
						// Rewinds to the break, e.g. line "ab cd" with i on 'd' and the space at
						// 2: i drops back 2 to the space, and the loop's i++ resumes at 'c'.
						i = i - (line.Length - breakIndex) + 1;
						line = "";
					}
					// The text's last character flushes the line in progress, since no '\n'
					// follows to add it.
					if (i == text.Length - 1 && !line.Trim().Equals(""))
					{
						lines.addElement(line);
					}
				}
			}
			return lines;
		}

		public string[] WrapToArray(string text, int maxWidth)
		{
			// Copies the wrapped lines in order into an array of the same length.
			ElementVector<string> lines = this.WrapLines(text, maxWidth);
			string[] array = new string[lines.size()];
			for (int i = 0; i < lines.size(); i++)
			{
				array[i] = lines.elementAt(i);
			}
			return array;
		}

		public static mFont Tahoma7BRed;

		public static mFont Tahoma7BBlue;

		public static mFont Tahoma7BPurple;

		public static mFont Tahoma7BYellow;

		public static mFont Tahoma7BWhite;

		public static mFont Tahoma7BGreen;

		public static mFont Tahoma7;

		public static mFont Tahoma7Blue1;

		public static mFont Tahoma7White;

		public static mFont Tahoma7Yellow;

		public static mFont Tahoma7Grey;

		public static mFont Tahoma7Red;

		public static mFont Tahoma7Blue;

		public static mFont Tahoma7Green;

		public static mFont Tahoma8BBold;

		public static mFont NumberYellow;

		public static mFont NumberRed;

		public static mFont NumberGreen;

		public static mFont NumberWhite;

		public static mFont NumberOrange;

		private int id;

		private TemFont font;
	}
}
