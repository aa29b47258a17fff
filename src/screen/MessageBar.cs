/*
 * A static scrolling banner that shows queued messages one at a time. Enqueue adds text, dropping
 * exact repeats and merging messages that share an 8-character prefix. Update runs once per tick
 * as a state machine. State 5 takes the next message, 0 slides it in from the right, 2 holds, 3
 * scrolls it off to the left, and 4 pauses before returning to 5. Draw paints the current message
 * at offsetX. All state is static and shared.
 */
using System;
using Game3;
using Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
// using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace screen
{
	public sealed class MessageBar
	{
		/// <summary>
		/// Enqueue removes the oldest entry when the size exceeds 10, before adding. From 11
		/// entries that gives 10 and then 11 again, so the queue never grows past 11.
		/// </summary>
		private static ElementVector<BannerText> queue = new ElementVector<BannerText>();
		/// <summary>
		/// Starting in state 5 makes the first Update pull from the queue.
		/// </summary>
		private static int state = 5;
		public static int BarHeight = 15;
		private static int margin = 2;
		private static BannerText current;
		private static int counter;
		private static int offsetX;
		private static int textWidth;

		public static void Draw(mGraphics g)
		{
			// The bar moves down 16 pixels while debug output is shown. The second clip keeps the
			// text within the bar plus 5 pixels.
			int num = CCanvas.IsShowingDebug ? 16 : 0;
			int num2 = CCanvas.ScreenWidth;
			if (MessageBar.current != null)
			{
				g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
				if (!CCanvas.HasPointerEvents)
				{
					Auth.UiPainter.DrawFrame(-6, num - 4, num2 + 10, MessageBar.BarHeight + 8, g);
				}
				else
				{
					g.setColor(0);
					g.fillRect(0, num, num2, MessageBar.BarHeight);
				}
				g.setClip(0, num, num2, MessageBar.BarHeight + 5);
				MessageBar.current.font.drawString(g, MessageBar.current.text, MessageBar.offsetX, num + 5, 0);
			}
		}

		/// <summary>
		/// On pointer devices BarHeight is forced to 20 on every call and set to 0 once the queue
		/// runs empty.
		/// </summary>
		public static void Update()
		{
			if (CCanvas.HasPointerEvents)
			{
				MessageBar.BarHeight = 20;
			}
			if (MessageBar.state == 0)
			{
				// offsetX covers a third of the remaining distance each tick. With margin 2, an
				// offset of 320 becomes 320 + (-318)/3 = 214. When it is within 3 of margin, it
				// snaps to margin + 2 and the hold begins.
				if ((MessageBar.offsetX += (MessageBar.margin - MessageBar.offsetX) / 3) - MessageBar.margin < 3)
				{
					MessageBar.offsetX = MessageBar.margin + 2;
					MessageBar.state = 2;
					MessageBar.counter = 0;
					return;
				}
			}
			else if (MessageBar.state == 2)
			{
				// Holds for current.holdTicks ticks.
				if (++MessageBar.counter > MessageBar.current.holdTicks)
				{
					MessageBar.state = 3;
					MessageBar.counter = 0;
					return;
				}
			}
			else if (MessageBar.state == 3)
			{
				// The text moves 6 pixels per tick once its right end is left of ScreenWidth - 160
				// + margin, and 2 pixels before that. Once the right end passes margin, the text
				// is fully off screen.
				if (MessageBar.offsetX + MessageBar.textWidth < MessageBar.margin + CCanvas.ScreenWidth - 160)
				{
					MessageBar.offsetX -= 6;
				}
				else
				{
					MessageBar.offsetX -= 2;
				}
				if (MessageBar.offsetX + MessageBar.textWidth < MessageBar.margin)
				{
					MessageBar.state = 4;
					MessageBar.counter = 0;
					return;
				}
			}
			else if (MessageBar.state == 4)
			{
				// The counter must exceed 10, so the pause lasts 11 ticks.
				if (++MessageBar.counter > 10)
				{
					MessageBar.state = 5;
					MessageBar.counter = 0;
					return;
				}
			}
			else if (MessageBar.state == 5)
			{
				if (MessageBar.queue.size() > 0)
				{
					BannerText next = MessageBar.queue.firstElement();
					MessageBar.queue.removeElementAt(0);
					// A message equal to the current text is dropped and the state stays 5, so the
					// next tick tries the following entry.
					if (MessageBar.current != null && next.text.Equals(MessageBar.current.text))
					{
						return;
					}
					MessageBar.current = next;
					MessageBar.textWidth = next.font.getWidth(MessageBar.current.text);
					MessageBar.counter = 0;
					MessageBar.state = 0;
					MessageBar.offsetX = CCanvas.ScreenWidth;
					return;
				}
				else
				{
					MessageBar.current = null;
					if (CCanvas.HasPointerEvents)
					{
						MessageBar.BarHeight = 0;
					}
				}
			}
		}

		/// <summary>
		/// Exact repeats of the current or last queued text are dropped. A message of 8 or more
		/// characters whose first 8 match the current text, while that text is still sliding in or
		/// holding, gets its differing tail appended after a comma, and the hold restarts. For
		/// example, current "You got 5 gold" and message "You got 3 arrows" first differ at index
		/// 8, giving "You got 5 gold, 3 arrows". Otherwise the same prefix merge is tried on the
		/// last queued entry. A merged message's font and duration are discarded.
		/// </summary>
		public static void Enqueue(string message, int duration, mFont font)
		{
			string text = message;
			bool flag;
			if (MessageBar.current != null && MessageBar.current.text != null && message.Equals(MessageBar.current.text))
			{
				flag = true;
			}
			else if (MessageBar.queue.size() > 0 && message.Equals(MessageBar.queue.lastElement().text))
			{
				flag = true;
			}
			else
			{
				flag = false;
				if (message.Length >= 8)
				{
					if (MessageBar.current != null && MessageBar.current.text != null && MessageBar.state < 3 && MessageBar.current.text.Length >= 8)
					{
						string text2 = message.Substring(0, 8);
						string text3 = MessageBar.current.text.Substring(0, 8);
						if (text2.Equals(text3))
						{
							int i;
							for (i = 7; i < text.Length; i++)
							{
								if (i >= MessageBar.current.text.Length || text[i] != MessageBar.current.text[i])
								{
									break;
								}
							}
							text3 = text.Substring(i, text.Length - i);
							MessageBar.current.text = MessageBar.current.text + ", " + text3;
							MessageBar.textWidth = MessageBar.current.font.getWidth(MessageBar.current.text);
							MessageBar.state = 2;
							MessageBar.counter = 0;
							flag = true;
						}
					}
					if (!flag && MessageBar.queue.size() > 0)
					{
						string text4;
						if ((text4 = MessageBar.queue.lastElement().text).Length >= 8)
						{
							string text2 = message.Substring(0, 8);
							string text5 = text4.Substring(0, 8);
							if (text2.Equals(text5))
							{
								int i;
								for (i = 7; i < text.Length; i++)
								{
									if (i >= text4.Length || text[i] != text4[i])
									{
										break;
									}
								}
								text = text.Substring(i, text.Length - i);
								MessageBar.queue.lastElement().text = text4 + ", " + text;
								flag = true;
							}
						}
					}
				}
			}
			if (!flag)
			{
				// The margin is changed only here, to 1 on 128-pixel-wide screens.
				if (CCanvas.ScreenWidth == 128)
				{
					MessageBar.margin = 1;
				}
				if (MessageBar.queue.size() > 10)
				{
					MessageBar.queue.removeElementAt(0);
				}
				MessageBar.queue.addElement(new BannerText(message, font, duration));
			}
		}
	}

}
