/*
 * Shows short text messages one at a time in a bar near the bottom of the screen. Show and
 * ShowWithFont add messages to a queue after TryMerge drops repeats or joins similar messages.
 * Update must run once per tick: it slides the current message in, holds it, scrolls it out to the
 * left, pauses, and then takes the next one. Draw paints the bar and clips the text to it, and it
 * also moves startX when pointer input is in use.
 */
using System;
using Library;
using Game3;

namespace screen
{
	public sealed class ScrollBanner
	{
		private static ElementVector<BannerText> queue = new ElementVector<BannerText>();

		private static BannerText current;

		/// <summary>
		/// Values: 0 slides in, 2 holds, 3 scrolls out, 4 pauses, and 5 is idle and picks the next
		/// message.
		/// </summary>
		private static int state = 5;

		private static int ticks;

		private static int textX;

		private static int textWidth;

		private static int startX = 2;

		private static int barHeight = 20;

		public static void Draw(mGraphics graphics)
		{
			int left = startX;
			int top = CCanvas.ScreenHeight - 23;
			int width = CCanvas.ScreenWidth;
			if (CCanvas.HasPointerEvents)
			{
				if (CCanvas.ScreenWidth >= 450)
				{
					left = 130;
					width = CCanvas.ScreenWidth - 260;
				}
				else
				{
					left = 80;
					width = CCanvas.ScreenWidth - 160 - 10;
				}
				top = CCanvas.ScreenHeight - 60;
				// Update reads startX, so the in and out positions follow this layout.
				startX = left + 2;
			}
			if (current != null)
			{
				if (CCanvas.ActiveDialog == null || CCanvas.ActiveDialog.CenterCommand == null)
				{
					graphics.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
					if (CCanvas.HasPointerEvents)
					{
						Auth.UiPainter.DrawFrame(left, top - 4, width + 10, barHeight + 8, graphics);
					}
					else
					{
						graphics.setColor(0);
						graphics.fillRect(left - 2, top, width + 2, barHeight);
					}
					// Clipping to the bar hides the text while it is still off the bar's edges.
					graphics.setClip(left, top, width, barHeight);
					current.font.drawString(graphics, current.text, textX, top + 3, 0);
				}
			}
		}

		public static void Update()
		{
			if (state == 0)
			{
				// Covers a third of the remaining distance each tick, for example 240 → 161 → 108
				// when startX is 2.
				textX += (startX - textX) / 3;
				if (textX - startX < 3)
				{
					textX = startX + 2;
					state = 2;
					ticks = 0;
				}
			}
			else if (state == 2)
			{
				ticks++;
				if (ticks > current.holdTicks)
				{
					state = 3;
					ticks = 0;
				}
			}
			else if (state == 3)
			{
				// Text moves 6 px per tick once its right end is on screen, and only 2 px while it
				// still runs past the right edge.
				if (textX + textWidth < startX + CCanvas.ScreenWidth - 20)
				{
					textX -= 6;
				}
				else
				{
					textX -= 2;
				}
				if (textX + textWidth < startX)
				{
					state = 4;
					ticks = 0;
				}
			}
			else if (state == 4)
			{
				ticks++;
				if (ticks > 10)
				{
					state = 5;
					ticks = 0;
				}
			}
			else if (state == 5)
			{
				if (queue.size() > 0)
				{
					BannerText next = queue.elementAt(0) as BannerText;
					queue.removeElementAt(0);
					// A repeat of the current text is dropped, and the next tick takes the
					// following entry from the queue.
					if (current != null && next.text.Equals(current.text))
					{
						return;
					}
					current = next;
					textWidth = next.font.getWidth(current.text);
					ticks = 0;
					state = 0;
					textX = CCanvas.ScreenWidth;
				}
				else
				{
					current = null;
				}
			}
		}

		public static void Show(string text)
		{
			if (!TryMerge(text))
			{
				if (CCanvas.ScreenWidth == 128)
				{
					startX = 1;
				}
				// The oldest entry is removed first, so the queue holds at most 11 messages.
				if (queue.size() > 10)
				{
					queue.removeElementAt(0);
				}
				queue.addElement(new BannerText(text));
			}
		}

		private static bool TryMerge(string text)
		{
			// Exact repeats of the current or the last queued text are dropped.
			if (current != null && current.text != null && text.Equals(current.text))
			{
				return true;
			}
			if (queue.size() > 0 && text.Equals((queue.lastElement() as BannerText).text))
			{
				return true;
			}
			if (text.Length < 8)
			{
				return false;
			}
			// Merging into the current message works only before it starts scrolling out, and the
			// hold then starts over.
			if (current != null && current.text != null && state < 3 && current.text.Length >= 8)
			{
				string prefix = text.Substring(0, 8);
				string suffix = current.text.Substring(0, 8);
				if (prefix.Equals(suffix))
				{
					int index = 7;
					// Starting at index 7, this skips matching non-digit characters. "You got 5
					// gold" with "You got 3 gold" stops at the '3', which gives "You got 5 gold, 3
					// gold".
					while (index < text.Length && index < current.text.Length && (text[index] < '0' || text[index] > '9') && text[index] == current.text[index])
					{
						index++;
					}
					suffix = text.Substring(index, text.Length - index);
					current.text = current.text + ", " + suffix;
					textWidth = current.font.getWidth(current.text);
					state = 2;
					ticks = 0;
					return true;
				}
			}
			if (queue.size() > 0)
			{
				BannerText last = queue.lastElement() as BannerText;
				string lastText = last.text;
				if (lastText.Length >= 8)
				{
					string prefix = text.Substring(0, 8);
					string lastPrefix = lastText.Substring(0, 8);
					if (prefix.Equals(lastPrefix))
					{
						int index = 7;
						while (index < text.Length && index < lastText.Length && (text[index] < '0' || text[index] > '9') && text[index] == lastText[index])
						{
							index++;
						}
						text = text.Substring(index, text.Length - index);
						last.text = new System.Text.StringBuilder(Convert.ToString(lastText)).Append(", ").Append(text).ToString();
						return true;
					}
				}
			}
			return false;
		}

		public static void ShowWithFont(string text, int duration, mFont font)
		{
			if (!TryMerge(text))
			{
				if (CCanvas.ScreenWidth == 128)
				{
					startX = 1;
				}
				if (queue.size() > 10)
				{
					queue.removeElementAt(0);
				}
				queue.addElement(new BannerText(text, font, duration));
			}
		}

		public static bool IsIdle()
		{
			// True only when no message is shown or waiting.
			return state == 5 && queue.size() == 0;
		}
	}
}
