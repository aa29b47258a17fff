/*
 * Flies a steering shot each update until it reaches its goal or times out, then removes it from
 * the active effects. Shoot makes a mode-0 shot that calls the target character's a method on
 * arrival; ShootAt makes a mode-1 shot that sets a NamedRange's Enabled flag. Each update turns
 * the heading at most 15 degrees toward the goal and moves the shot by a fixed-point velocity.
 * power, transform and the trail list are static, so the latest Shoot call sets the body size and
 * trail kind of every live shot.
 */
namespace effect {
using System;
using Library;
using model;
using player;
using screen;
using Game3;
using Maps;
using javax.microedition.lcdui;

public sealed class Projectile : Effect
	{
		/// <summary>
		/// Every projectile's update adds here and advances all entries; only the non-skill paint
		/// path draws them.
		/// </summary>
		private static ElementVector<AnimatedSprite> trails = new ElementVector<AnimatedSprite>();

		private short speed = 256;

		private int angle;

		private int velocityX;

		private int velocityY;

		private int posX;

		private int posY;

		private player.Char target;

		private int spreadStep = 1;

		private int ticks;

		private int hitParam1;

		private int hitParam2;

		/// <summary>
		/// Both tables are indexed by the heading bucket found in update: frameRows gives the
		/// sprite row and transforms gives the draw transform.
		/// </summary>
		private static sbyte[] frameRows = new sbyte[] {0, 1, 2, 1, 0, 1, 2, 1, 0, 1, 2, 1, 0, 1, 2, 1, 0, 1, 2, 1, 0, 1, 2, 1, 0};

		private static int[] transforms = new int[] 
		{
			0,
			0,
			0,
			7,
			6,
			6,
			6,
			2,
			2,
			3,
			3,
			4,
			5,
			5,
			5,
			1
		};

		/// <summary>
		/// Bucket i covers angleBounds[i] to angleBounds[i + 1]; the last bucket, 345 to 370, folds
		/// into bucket 0.
		/// </summary>
		private static int[] angleBounds = new int[] {0, 15, 37, 52, 75, 105, 127, 142, 165, 195, 217, 232, 255, 285, 307, 322, 345, 370};

		private int mode = 0;

		private NamedRange targetRange;

		private bool isSkill;

		private int skillId;

		private static int power;

		private static int transform = 0;

		private int frameRow;

		private int directionIndex;
		
		private void SetAngle(int newAngle)
		{
			this.angle = newAngle;
			// The products are shifted right by 10, which divides them by 1024.
			this.velocityX = this.speed * Library.CRes.Cos(newAngle) >> 10;
			this.velocityY = this.speed * Library.CRes.Sin(newAngle) >> 10;
		}
		
		public static void Shoot(int startX, int startY, bool isSkill, short projectilePower, int skillId, int hitParam1, int hitParam2, player.Char target)
		{
			power = projectilePower;
			Effect.ActiveEffects.addElement(new Projectile(startX, startY, isSkill, projectilePower, skillId, hitParam1, hitParam2, target));
		}

		public static void ShootAt(int startX, int startY, NamedRange range)
		{
			Effect.ActiveEffects.addElement(new Projectile(startX, startY, range));
		}
		
		private Projectile(int startX, int startY, bool isSkill, short projectilePower, int skillId, int hitParam1, int hitParam2, player.Char target) : base()
		{
			this.posX = startX;
			this.posY = startY;
			this.isSkill = isSkill;
			this.skillId = skillId;
			this.hitParam1 = hitParam1;
			this.hitParam2 = hitParam2;
			this.target = target;
			if (isSkill)
			{
				// spreadStep starts at 1 on each new projectile, so a skill shot launches at angle
				// 90.
				this.SetAngle(this.spreadStep * 90);
				this.spreadStep += 1;
				if (this.spreadStep > 3)
				{
					this.spreadStep = 1;
				}
			}
			else
			{
				if (startX > target.x)
				{
					this.SetAngle(240);
				}
				else
				{
					this.SetAngle(300);
				}
			}
		}

		private Projectile(int startX, int startY, NamedRange range) : base()
		{
			this.mode = 1;
			this.posX = startX;
			this.posY = startY;
			this.targetRange = range;

			if (startX > range.Min)
			{
				this.SetAngle(240);
			}
			else
			{
				this.SetAngle(300);
			}
			// The launch velocity ends as angle 180 at speed 256, on either side of the range.
			this.speed = 256;
			this.angle = 180;
			this.velocityX = this.speed * Library.CRes.Cos(this.angle) >> 10;
			this.velocityY = this.speed * Library.CRes.Sin(this.angle) >> 10;
		}
		
		public override void update()
		{
			// AnimatedSprite kind by power: above 100 gives 2, 51 to 100 gives 5, 31 to 50 gives
			// 4, 1 to 30 gives 3; zero or less adds no trail.
			if (power > 100)
			{
				AnimatedSprite item = new AnimatedSprite(this.posX, this.posY, 2);
				trails.addElement(item);
			}
			else if (power > 50 && power <= 100)
			{
				AnimatedSprite item2 = new AnimatedSprite(this.posX, this.posY, 5);
				trails.addElement(item2);
			}
			else if (power > 30 && power <= 50)
			{
				AnimatedSprite item3 = new AnimatedSprite(this.posX, this.posY, 4);
				trails.addElement(item3);
			}
			else if (power > 0 && power <= 30)
			{
				AnimatedSprite item4 = new AnimatedSprite(this.posX, this.posY, 3);
				trails.addElement(item4);
			}

			int dx = 0;

			int dy = 0;
			// Only mode-0 shots have a target, so only they steer here; steering stops within 16
			// px on both axes or after 60 ticks.
			if (this.target != null)
			{
				dx = this.target.x - this.posX;
				// Aims above target.y by half of bodyHeight.
				dy = this.target.y - (this.target.bodyHeight >> 1) - this.posY;
				this.ticks += 1;
				if ((Library.CRes.abs(dx) >= 16 || Library.CRes.abs(dy) >= 16) && this.ticks <= 60)
				{
					int desiredAngle = Library.CRes.Atan2(dx, dy);
					// Turns only when the goal is under 90 degrees off or more than 64 px away (64
					// squared is 4096). Within 15 degrees it snaps; otherwise it turns 15 degrees
					// toward the shorter way round.
					if (Math.Abs(desiredAngle - this.angle) < 90 || dx * dx + dy * dy > 4096)
					{
						if (Math.Abs(desiredAngle - this.angle) < 15)
						{
							this.angle = desiredAngle;
						}
						else if ((desiredAngle - this.angle >= 0 && desiredAngle - this.angle < 180) || desiredAngle - this.angle < -180)
						{
							this.angle = Library.CRes.NormalizeAngle(this.angle + 15);
						}
						else
						{
							this.angle = Library.CRes.NormalizeAngle(this.angle - 15);
						}
					}
					// Starting from 256, eight steps of 1024 reach 8448, where the growth stops.
					if (this.speed < 8192)
					{
						this.speed += 1024;
					}
					this.velocityX = this.speed * Library.CRes.Cos(this.angle) >> 10;
					this.velocityY = this.speed * Library.CRes.Sin(this.angle) >> 10;
					// The shift applies to the sum, so dx 1000 with velocityX 2048 moves the shot
					// 3048 >> 10 = 2 px.
					dx = dx + this.velocityX >> 10;
					this.posX += dx;

					dy = dy + this.velocityY >> 10;
					this.posY += dy;

					// The heading of the step just taken picks the bucket. Example: heading 100
					// lies in 75 to 105, which is bucket 4, giving frameRow 0 and transform 6.
					int heading = Library.CRes.Atan2(dx, -dy);
					int bound = 0;
					int index;
					while (true)
					{
						if (bound >= angleBounds.Length - 1)
						{
							index = 0;
							break;
						}
						if (heading >= angleBounds[bound] && heading <= angleBounds[bound + 1])
						{
							if (bound >= 16)
							{
								index = 0;
							}
							else
							{
								index = bound;
							}
							break;
						}
						bound += 1;
					}
					this.directionIndex = index;

					this.frameRow = frameRows[this.directionIndex];

					transform = transforms[this.directionIndex];
				}
			}

			dx = 0;
			dy = 0;
			if (this.mode == 0)
			{
				dx = this.target.x - this.posX;
				dy = this.target.y - 10 - this.posY;
				// Mode-0 shots also count a tick in the block above, so they count two per update
				// and reach the 60-tick cap after about 30 updates.
				this.ticks += 1;

				// In target states 5 and 14, the shot jumps half of the remaining gap each update.
				if (this.target.state == 5 || this.target.state == 14)
				{
					this.posX += (this.target.x - this.posX) / 2;
					this.posY += (this.target.y - this.posY) / 2;
				}
				// Arrival within 16 px on both axes, or the tick cap, delivers the hit with the
				// stored parameters before any further move.
				if (Library.CRes.abs(dx) < 16 && Library.CRes.abs(dy) < 16 || this.ticks > 60)
				{
					this.target.a(this.hitParam1, this.hitParam2, this.isSkill, this.skillId);
					Effect.ActiveEffects.removeElement(this);
					return;
				}
			}
			else if (this.mode == 1)
			{
				// Mode 1 aims at x = Min and y = Max - 10.
				dx = this.targetRange.Min - this.posX;
				dy = this.targetRange.Max - 10 - this.posY;
				this.ticks += 1;

				if (Library.CRes.abs(dx) < 16 && Library.CRes.abs(dy) < 16 || this.ticks > 60)
				{
					this.targetRange.Enabled = true;
					Effect.ActiveEffects.removeElement(this);
					return;
				}
			}
			// Velocity is not recomputed here, so the move uses the last computed values; for mode
			// 1 these stay the constructor's values.
			int targetAngle = Library.CRes.Atan2(dx, dy);
			if (Math.Abs(targetAngle - this.angle) < 90 || dx * dx + dy * dy > 4096)
			{
				if (Math.Abs(targetAngle - this.angle) < 15)
				{
					this.angle = targetAngle;
				}
				else if ((targetAngle - this.angle >= 0 && targetAngle - this.angle < 180) || targetAngle - this.angle < -180)
				{
					this.angle = Library.CRes.NormalizeAngle(this.angle + 15);
				}
				else
				{
					this.angle = Library.CRes.NormalizeAngle(this.angle - 15);
				}
			}
			dx = dx + this.velocityX >> 10;
			this.posX += dx;

			// dx now carries the vertical step.
			dx = dy + this.velocityY >> 10;
			this.posY += dx;

			for (int trailIndex = 0; trailIndex < trails.size(); trailIndex++)
			{
				AnimatedSprite trail = trails.elementAt(trailIndex);
				trail.Advance();
				if (trail.Frame > 3)
				{
					trails.removeElementAt(trailIndex);
				}
			}
		}
		
		public override void paint(Library.mGraphics g)
		{
			if (this.isSkill)
			{
				// Skill images follow the global counter CCanvas.nRun: 114 alternates two images
				// over 7 frames, 116 uses four images over 17 frames, and 115, 139, 144 and 163
				// use four images over 20 frames. Frames from 16 on draw nothing, and so does any
				// other skill id.
				int frame = CCanvas.nRun % 7;

				if (this.skillId == 114)
				{
					if (frame < 4)
					{
						BigImage.Draw(g, 1299, this.posX, this.posY, 0, 3);
					}
					else
					{
						BigImage.Draw(g, 1307, this.posX, this.posY, 0, 3);
					}
				}
				else if (this.skillId == 115)
				{
					frame = CCanvas.nRun % 20;
					if (frame < 4)
					{
						BigImage.Draw(g, 1379, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 4 && frame < 8)
					{
						BigImage.Draw(g, 1380, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 8 && frame < 12)
					{
						BigImage.Draw(g, 1379, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 12 && frame < 16)
					{
						BigImage.Draw(g, 1382, this.posX, this.posY, 0, 3);
					}
				}
				else if (this.skillId == 116)
				{
					frame = CCanvas.nRun % 17;
					if (frame < 4)
					{
						BigImage.Draw(g, 1399, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 4 && frame < 8)
					{
						BigImage.Draw(g, 1400, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 8 && frame < 12)
					{
						BigImage.Draw(g, 1401, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 12 && frame < 16)
					{
						BigImage.Draw(g, 1402, this.posX, this.posY, 0, 3);
					}
				}
				else if (this.skillId == 139)
				{
					frame = CCanvas.nRun % 20;
					if (frame < 4)
					{
						BigImage.Draw(g, 1459, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 4 && frame < 8)
					{
						BigImage.Draw(g, 1380, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 8 && frame < 12)
					{
						BigImage.Draw(g, 1461, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 12 && frame < 16)
					{
						BigImage.Draw(g, 1382, this.posX, this.posY, 0, 3);
					}
				}
				else if (this.skillId == 144 || this.skillId == 163)
				{
					frame = CCanvas.nRun % 20;
					if (frame < 4)
					{
						BigImage.Draw(g, 1459, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 4 && frame < 8)
					{
						BigImage.Draw(g, 1380, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 8 && frame < 12)
					{
						BigImage.Draw(g, 1461, this.posX, this.posY, 0, 3);
					}
					else if (frame >= 12 && frame < 16)
					{
						BigImage.Draw(g, 1382, this.posX, this.posY, 0, 3);
					}
				}
			}
			else
			{
				// Body cell by power: above 100 a 31 by 23 cell in row frameRow, 51 to 100 a 14 by
				// 14 cell, and 1 to 50 an 8 by 8 cell, all drawn with the shared transform.
				if (power > 100)
				{
					g.drawRegion(GameScr.ProjectileImage, 0, this.frameRow * 23, 31, 23, transform, this.posX, this.posY, 0);
				}
				else if (power > 50 && power <= 100)
				{
					g.drawRegion(GameScr.ProjectileImage, 0, 0, 14, 14, transform, this.posX, this.posY, 0);
				}
				else if (power > 30 && power <= 50)
				{
					g.drawRegion(GameScr.ProjectileImage, 0, 0, 8, 8, transform, this.posX, this.posY, 0);
				}
				else if (power > 0 && power <= 30)
				{
					g.drawRegion(GameScr.ProjectileImage, 0, 0, 8, 8, transform, this.posX, this.posY, 0);
				}

				for (int trailIndex = 0; trailIndex < trails.size(); trailIndex++)
				{
					AnimatedSprite trail;
					if ((trail = trails.elementAt(trailIndex)) != null)
					{
						trail.Draw(g);
					}
				}
			}
		}
	}
}
