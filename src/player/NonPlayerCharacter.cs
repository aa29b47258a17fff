/*
 * Draws map NPCs and decides which one shows a quest marker. The constructor binds each NPC to an
 * entry of the static npcs table by type. update gives an NPC a marker animation when the local
 * character's quest or class step points at its id. paint then draws it either as one fixed image
 * or as three pose-driven body parts, followed by the marker and the name. ResetNpcTargets clears
 * every marker in GameScr.npcVector so the next update calls recompute them.
 */
using System;
using System.Runtime.CompilerServices;
using Library;
using Game3;
using Maps;
using model;
using screen;

namespace player
{
	public sealed class NonPlayerCharacter : Char
	{
		public NonPlayerCharacter(int cx, int status, int x, int y, int type)
		{
			this.x = x;
			this.y = y;
			this.state = status;
			// type must be a valid index into npcs, and that table must be filled before any NPC
			// is built; NPCs of the same type share one NPCInfo object.
			this.myInfo = NonPlayerCharacter.npcs[type];
		}

		public static void ResetNpcTargets()
		{
			for (int i = 0; i < GameScr.npcVector.size(); i++)
			{
				NonPlayerCharacter npc = GameScr.npcVector.elementAt(i);
				// A null marker makes update pick one again; a frame of -1 keeps paint from
				// drawing the old animation.
				npc.questMark = null;
				npc.questMarkFrame = -1;
			}
		}

		public override void update()
		{
			// A marker is chosen only while none is set, so it stays until ResetNpcTargets clears
			// it.
			if (this.questMark == null)
			{
				// Indexed by clazzId; for example, clazzId 3 maps to NPC id 10. Entry 0 is -1 and
				// is never used because clazzId must be above 0, and a clazzId above 6 would be
				// out of range.
				sbyte[] array = new sbyte[]
				{
					-1,
					9,
					9,
					10,
					10,
					11,
					11
				};
				// While the character's s is 9 or 10, only the class NPC gets a marker. With no
				// main quest it gets image 57; on the last step it gets image 62 (nvStep 2 with 3
				// steps gives 2+1 == 3).
				if (Char.myChar().s >= 9 && (int)Char.myChar().s <= 10 && Char.myChar().mInfo.clazzId > 0 && (int)array[Char.myChar().mInfo.clazzId] == this.myInfo.id)
				{
					if (Char.myChar().mainNV == null)
					{
						this.questMark = GameScr.ItemImages[57];
						this.questMarkFrame = 0;
					}
					else if ((int)Char.myChar().mainNV.nvStep + 1 == Char.myChar().mainNV.nvSteps.Length)
					{
						this.questMark = GameScr.ItemImages[62];
						this.questMarkFrame = 0;
					}
				}
				else
				{
					GameScr.gI();
					// Otherwise the NPC whose id equals the next quest step code gets the marker:
					// image 62 on the quest's last step, image 57 in all other cases.
					sbyte b = GameScr.GetNextStepCodeSafe();
					if ((int)b == this.myInfo.id)
					{
						if (Char.myChar().mainNV != null && (int)Char.myChar().mainNV.nvStep + 1 == Char.myChar().mainNV.nvSteps.Length)
						{
							this.questMark = GameScr.ItemImages[62];
						}
						else
						{
							this.questMark = GameScr.ItemImages[57];
						}
						this.questMarkFrame = 0;
					}
				}
			}
			// The base update runs whether or not a marker was chosen.
			base.update();
		}

		public override void paint(mGraphics g)
		{
			if (!this.m2())
			{
				return;
			}
			// NPCs in state 15 are not drawn.
			if ((int)this.state == 15)
			{
				return;
			}
			// In fight mode the generic Char drawing replaces the NPC sprites, name and marker.
			if (this.fightMode != 0)
			{
				base.paint(g);
				return;
			}
			if (this.myInfo != null)
			{
				// Ids 13, 31 and 27 are single images; when selected, each gets image 988 above
				// its body height, and no name is drawn.
				if (this.myInfo.id == 13)
				{
					if (Char.myChar().actNPC != null && Char.myChar().actNPC.Equals(this))
					{
						BigImage.Draw(g, 988, this.x, this.y - (int)this.bodyHeight - 1, 0, 33);
					}
					BigImage.Draw(g, 1060, this.x, this.y, 0, 33);
					// Id 13 also shows TileMap.SignedCounter, cast to byte, as text above the
					// image.
					mFont.Tahoma7White.drawString(g, Convert.ToString((byte)TileMap.SignedCounter), this.x, this.y - 10 - 2 - (int)mFont.Tahoma7.Height, 2);
					return;
				}
				if (this.myInfo.id == 31)
				{
					if (Char.myChar().actNPC != null && Char.myChar().actNPC.Equals(this))
					{
						BigImage.Draw(g, 988, this.x, this.y - (int)this.bodyHeight - 1, 0, 33);
					}
					BigImage.Draw(g, 1291, this.x, this.y, 0, 33);
					return;
				}
				if (this.myInfo.id == 27)
				{
					if (Char.myChar().actNPC != null && Char.myChar().actNPC.Equals(this))
					{
						BigImage.Draw(g, 988, this.x, this.y - (int)this.bodyHeight - 1, 0, 33);
					}
					BigImage.Draw(g, 1224, this.x, this.y, 0, 33);
					return;
				}
				// Each poseTable[currentPose][k] row holds a slot index and x and y offsets for
				// part k (0 body, 1 leg, 2 head); the slot adds its own Dx and Dy.
				BodyPart body = GameScr.BodyParts[(int)this.myInfo.BodySetId];
				BodyPart leg = GameScr.BodyParts[(int)this.myInfo.LegSetId];
				BodyPart head = GameScr.BodyParts[(int)this.myInfo.HeadSetId];
				// When facing the other way, the x offsets are negated to mirror the layout. For
				// example, with x 100, pose offset 5 and slot Dx 3, the part lands at 108 facing
				// one way and 92 facing the other.
				if (this.moveLR == 1)
				{
					BigImage.Draw(g, (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].ImageId, this.x + (int)Char.poseTable[(int)this.currentPose][0][1] + (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][0][2] + (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].Dy, 0, 0);
					BigImage.Draw(g, (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].ImageId, this.x + (int)Char.poseTable[(int)this.currentPose][1][1] + (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][1][2] + (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].Dy, 0, 0);
					BigImage.Draw(g, (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].ImageId, this.x + (int)Char.poseTable[(int)this.currentPose][2][1] + (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][2][2] + (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].Dy, 0, 0);
				}
				else
				{
					BigImage.Draw(g, (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].ImageId, this.x - (int)Char.poseTable[(int)this.currentPose][0][1] - (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][0][2] + (int)body.Slots[(int)Char.poseTable[(int)this.currentPose][0][0]].Dy, 2, 24);
					BigImage.Draw(g, (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].ImageId, this.x - (int)Char.poseTable[(int)this.currentPose][1][1] - (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][1][2] + (int)leg.Slots[(int)Char.poseTable[(int)this.currentPose][1][0]].Dy, 2, 24);
					BigImage.Draw(g, (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].ImageId, this.x - (int)Char.poseTable[(int)this.currentPose][2][1] - (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].Dx, this.y - (int)Char.poseTable[(int)this.currentPose][2][2] + (int)head.Slots[(int)Char.poseTable[(int)this.currentPose][2][0]].Dy, 2, 24);
				}
				if ((int)this.questMarkFrame >= 0 && this.questMark != null && this.fightMode == 0)
				{
					// Tertiary is the image id, and Primary and Secondary are offsets from the NPC
					// position.
					BigImage.Draw(g, this.questMark.Items[(int)this.questMarkFrame].Tertiary, this.x + this.questMark.Items[(int)this.questMarkFrame].Primary, this.y + this.questMark.Items[(int)this.questMarkFrame].Secondary, 0, 3);
					// The marker animation advances one item on every other frame and wraps to 0
					// after the last item.
					if (CCanvas.nRun % 2 == 0)
					{
						this.questMarkFrame += 1;
						if ((int)this.questMarkFrame >= this.questMark.Items.Length)
						{
							this.questMarkFrame = 0;
						}
					}
				}
				// The selected NPC's name sits higher, leaving room for the 988 marker between the
				// name and the body.
				if (Char.myChar().actNPC != null && Char.myChar().actNPC.Equals(this))
				{
					mFont.Tahoma7Yellow.drawString(g, this.myInfo.name, this.x, this.y - (int)this.bodyHeight - (int)mFont.Tahoma7.Height - 7, 2, mFont.Tahoma7Grey);
					BigImage.Draw(g, 988, this.x, this.y - (int)this.bodyHeight - 2, 0, 33);
					return;
				}
				mFont.Tahoma7Yellow.drawString(g, this.myInfo.name, this.x, this.y - (int)this.bodyHeight - 3 - (int)mFont.Tahoma7.Height, 2, mFont.Tahoma7Grey);
			}
		}

		public NPCInfo myInfo;

		public static NPCInfo[] npcs;
	}
}
