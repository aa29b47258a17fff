/*
 * Animates a group of item images as a looping sprite, either at a fixed point or following a
 * character, and registers itself in the shared ActiveEffects list. The four static factories set
 * either a loop count or a clock end time. update advances the frame and removes the effect when
 * its loops run out, its time passes, or its followed character is gone. paint draws the current
 * frame offset by that frame's values.
 */
using System;
using System.Runtime.CompilerServices;
using Library;
using Game3;
using model;
using player;
using screen;
using Char = player.Char;

namespace effect
{
public sealed class MoveEffect :Effect
{
	private ItemGroup2 group;

	private int frame;

	private int nextX;

	private int nextY;

	private Char target;

	private short loopCount;

	private long endTime;

	public static void moveEff(int id, int x, int y, int numloop)
	{
		MoveEffect moveEffect = new MoveEffect();
		moveEffect.group = GameScr.ItemImages[id];
		moveEffect.nextX = x;
		moveEffect.nextY = y;
		moveEffect.loopCount = (short) numloop;
		ActiveEffects.addElement(moveEffect);
	}

	public static void SpawnDirected(int id, int x, int y, int numloop, sbyte direction)
	{
		MoveEffect moveEffect = new MoveEffect();
		moveEffect.group = GameScr.ItemImages[id];
		moveEffect.nextX = x;
		moveEffect.nextY = y;
		moveEffect.loopCount = (short) numloop;
		moveEffect.direction = direction;
		ActiveEffects.addElement(moveEffect);
	}

	public static void SpawnFollowing(int id, Char target, int numloop)
	{
		MoveEffect moveEffect = new MoveEffect();
		moveEffect.group = GameScr.ItemImages[id];
		moveEffect.target = target;
		moveEffect.loopCount = (short) numloop;
		ActiveEffects.addElement(moveEffect);
	}

	public static void SpawnTimed(int id, Char target, int seconds)
	{
		MoveEffect moveEffect = new MoveEffect();
		moveEffect.group = GameScr.ItemImages[id];
		moveEffect.target = target;
		// Converts the current ticks to milliseconds (10000 ticks each) and adds the seconds, so 5
		// seconds ends 5000 ms later. update uses the same formula, so the constant offset
		// cancels. A nonzero endTime switches update to timed mode, where loopCount is ignored.
		moveEffect.endTime = (long)(((DateTime.Now.Ticks - 621355968000000000L) / 10000) + (seconds * 1000));
		ActiveEffects.addElement(moveEffect);
	}

	public override void paint(mGraphics g)
	{
		if(target != null)
		{
			nextX = target.x;
			nextY = target.y;
		}
		// The direction multiplies the horizontal offset, so with -1 a Primary of 6 at x 100 draws
		// at 94 instead of 106.
		int drawX = nextX + group.Items[frame].Primary * direction;
		int drawY = nextY + group.Items[frame].Secondary;
		if(CCanvas.IsPointInView(drawX, drawY))
		{
            BigImage.Draw(g, group.Items[frame].Tertiary, drawX, drawY, direction == 1?0:2, 3);
		}
	}

    /// <summary>
    /// Defaults to 1; only SpawnDirected changes it.
    /// </summary>
    private int direction = 1;

	public override void update()
	{
		if(endTime != 0L)
		{
			++frame;
			if(frame >= group.Items.Length)
				frame = 0;
			if(((DateTime.Now.Ticks - 621355968000000000L) / 10000) - endTime > 0L)
			{
				if(group.Index == 120)
					CCanvas.IsFlashing = false;
				ActiveEffects.removeElement(this);
			}
		}
		else
		{
			++frame;
			// In loop mode each wrap uses up one loop, so numloop 2 plays two full passes. A
			// numloop of 0 or less still plays one pass before removal.
			if(frame >= group.Items.Length)
			{
				loopCount -= 1;
				if(loopCount <= 0)
				{
					if(group.Index == 120)
						CCanvas.IsFlashing = false;
					ActiveEffects.removeElement(this);
				}
				else
					frame = 0;
			}
		}
		// Every 11th canvas tick, a following effect is dropped once its target is neither the
		// local character nor in GameScr.charVector.
		if(CCanvas.nRun % 11 == 0 && target != null && (object)target != (object)Char.myChar() && !GameScr.charVector.contains(target))
		{
			ActiveEffects.removeElement(this);
		}
	}
}
}
