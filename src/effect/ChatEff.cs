/*
 * Shows speech bubbles above a character and steps through multi-line messages one bubble at a
 * time. Add splits the text on newlines, and when there are several parts it keeps them on the
 * static instance with a command whose perform call (id 8000) swaps in the next part. Each bubble
 * follows its owner in update and removes itself when it times out or when the owner's chatBubble
 * stops pointing to it.
 */
namespace effect {
using System;
using javax.microedition.lcdui;
using Library;
using model;
using player;
using Game3;
using Maps;

public sealed class ChatEff : Effect, IActionListener
	{
		private int duration;

		private int bounce;

		private string[] lines;

		private int x;

		private int y;

		private int offsetY;

		private player.Char owner;

		private int partIndex;

		private string[] parts;

		public Command ActionCommand;

		public static ChatEff instance;

		private int width = 100;

		public static void Add(string text, int duration, player.Char owner)
		{
			string[] splitParts;
			// Every bubble made here lasts 1000 updates; with several parts, only the first part
			// is shown now.
			if ((splitParts = CRes.SplitRecursive(text, "\n", 0)).Length == 1)
			{
				ChatEff.Create(splitParts[0], 1000, owner);
			}
			else
			{
				(instance = ChatEff.Create(splitParts[0], 1000, owner)).partIndex = 0;
				instance.parts = splitParts;
				instance.ActionCommand = new Command(CString.Y, instance, 8000, null);
			}
		}

		public static ChatEff Create(string text, int duration, player.Char owner)
		{
			ChatEff chatEff = new ChatEff();

			// Width is 100 px, or 64 for text under 10 characters, or 128 on a 128-px-wide screen,
			// which overrides the short case; lines wrap at width minus 10.
			if (text.Length < 10)
			{
				chatEff.width = 64;
			}
			if (CCanvas.ScreenWidth == 128)
			{
				chatEff.width = 128;
			}
			chatEff.lines = mFont.Tahoma7Red.WrapToArray(text, chatEff.width - 10);
			chatEff.duration = duration;
			chatEff.owner = owner;
			chatEff.x = owner.x;
			chatEff.y = owner.y;
			// The owner keeps only its latest bubble. Older bubbles remove themselves in update
			// once chatBubble points elsewhere.
			owner.chatBubble = chatEff;
			// update lowers bounce from 7 to 1, so the bubble slides 6 px up over its first six
			// updates.
			chatEff.bounce = 7;
			Effect.ActiveEffects.addElement(chatEff);
			return chatEff;
		}

		public ChatEff() : base()
		{
		}

		public override void update()
		{
			if (this.owner != null)
			{
				this.x = this.owner.x;
				this.y = this.owner.y;
				this.offsetY = this.owner.bodyHeight + 10;
			}

			if (this.duration > 0)
			{
				this.duration--;
			}
			if (this.bounce > 1)
			{
				this.bounce--;
			}
			if ((this.owner != null && this.owner.chatBubble != null && this.owner.chatBubble != this) || (this.owner != null && this.owner.chatBubble == null) || this.duration == 0)
			{
				Effect.OverlayEffects.removeElement(this);
				Effect.ActiveEffects.removeElement(this);
			}
		}

		public override void paint(Library.mGraphics g)
		{
			int centerX = this.x;
			int baseY = this.y;
			g.setColor(16777215);

			// The top is y - offsetY - 25 + bounce, minus 12 px per line, and the height is one
			// 12-px row more than the lines. Example: two lines, bodyHeight 30 and bounce 7 give
			// top y - 82 and height 37.
			g.fillRoundRect(centerX - this.width / 2 - 1, baseY - this.offsetY - 15 + this.bounce - this.lines.Length * 12 - 10, this.width + 2, (this.lines.Length + 1) * 12 + 1, 12, 12);
			g.setColor(0);
			g.drawRoundRect(centerX - this.width / 2 - 1, baseY - this.offsetY - 15 + this.bounce - this.lines.Length * 12 - 10, this.width + 2, (this.lines.Length + 1) * 12 + 1, 12, 12);
			BigImage.Draw(g, 941, centerX - 3, baseY - this.offsetY - 15 + this.bounce + 2, 0, 17);

			for (int line = 0; line < this.lines.Length; line++)
			{
				mFont.Tahoma7.drawString(g, this.lines[line], centerX, baseY - this.offsetY - 15 + this.bounce + line * 12 - this.lines.Length * 12 - 4, 2);
			}
		}
		
		public void perform(int actionId, object data)
		{
			if (actionId == 8000)
			{
				// Uses the static instance rather than this, so a later multi-part Add takes over
				// the sequence.
				int nextIndex = instance.partIndex + 1;
				if (nextIndex >= instance.parts.Length)
				{
					// Clearing chatBubble makes the last bubble remove itself on its next update.
					instance.owner.chatBubble = null;
					instance = null;
				}
				else
				{
					ChatEff chatEff = ChatEff.Create(instance.parts[nextIndex], 1000, instance.owner);
					chatEff.partIndex = nextIndex;
					chatEff.parts = instance.parts;
					chatEff.ActionCommand = instance.ActionCommand;
					instance = chatEff;
				}
			}
		}
	}
}
