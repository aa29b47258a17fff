/*
 * Drives one map boss per instance through a per-tick state machine held in `state`, and draws it.
 * The constructor copies server-supplied values and requests sprite images. update() then runs the
 * branch for the current state: states 1 to 9 are handled, and in state 0 the boss neither updates
 * nor draws. paint() draws the sprite, the HP bar and the status overlays. SetTarget,
 * SetAltTarget, SetGuardBoss, SetGuardTarget, SetSkill, Die and StartSpecialAction only set
 * fields, and update() acts on them on later ticks. All instances share the static infos table,
 * keyed by id, as well as idleDelay, hitZone, focusChar and summons, so infos[id] must exist
 * before any boss with that id is constructed.
 */
using System;
using Auth;
using Game3;
using Library;
using effect;
using javax.microedition.lcdui;
using model;
using network;
using screen;

namespace Maps
{
	public sealed class Boss : object
	{
		/// <summary>
		/// Shared per-id data: images, frame sequences, tier, AiMode and ActionType. Every instance
		/// reads infos[id], so the entry must be non-null before construction.
		/// </summary>
		public static BossInfo[] infos;
		
		/// <summary>
		/// Shortcut for infos[id]; it throws when id is outside the table.
		/// </summary>
		public BossInfo Info
		{
			get
			{
				return infos[id];
			}
			
		}
		/// <summary>
		/// Fill colour of the HP bar drawn by paint. hpFrame 2 and 3 each pick their own value, and
		/// every other value, including 0 and 1, gets the same default.
		/// </summary>
		public int HPColor
		{
			get
			{
				if (hpFrame > 1)
				{
					if (hpFrame == 2)
					{
						return 33023;
					}
					else if (hpFrame == 3)
					{
						return 7443811;
					}
					else
					{
						return 16711680;
					}
				}
				return 16711680;
			}
			
		}
		
		/// <summary>
		/// Usually 1 or -1, but the skill and guard paths store 0 or 1. paint mirrors the sprite
		/// for any value not above 0, so 0 and -1 draw the same.
		/// </summary>
		public int facing = 1;
		public int hp;
		public int hpmax;
		/// <summary>
		/// Current position, moved every tick; curX/curY below stay at the spawn point and act as
		/// home.
		/// </summary>
		public int x;
		public int y;
		private int frame;
		public int state;
		/// <summary>
		/// Multi-use counter. It counts ticks in states 2, 4 and 6, is the falling speed in states
		/// 1 and 6, and is the phase flag in state 3 (0 approach, 1 return home).
		/// </summary>
		private int stepCount;
		/// <summary>
		/// Horizontal speed while falling in state 1; in state 3 it counts approach ticks, and the
		/// hit is forced once it passes 12.
		/// </summary>
		private int moveStep;
		/// <summary>
		/// Ticks left before another floor bounce may trigger in state 1; set to 16 on each bounce.
		/// </summary>
		private int bounceDelay;
		/// <summary>
		/// Home point: patrol turns at curX ± ActionType, and the return phase of an attack glides
		/// back here.
		/// </summary>
		public int curX;
		public int curY;
		public int width;
		public int spriteHeight;
		/// <summary>
		/// Ticks left in the hurt state 7; StartSpecialAction sets it to 4.
		/// </summary>
		private int hurtTime;
		public short index;
		public bool hasMarker;
		public bool hasWings;
		public bool hasAura;
		public bool isFrozen;
		public bool isStunned;
		public int id;
		/// <summary>
		/// Character aimed at when targetKind is 0; cleared once queued damage is delivered.
		/// </summary>
		private player.Char target;
		/// <summary>
		/// Range aimed at when targetKind is 1; its Min is used as the target x and its Max as the
		/// target y.
		/// </summary>
		private player.NamedRange altTarget;
		public int attackPowerMin;
		public int attackPowerMax;
		public int hpFrame;
		private int targetKind;
		/// <summary>
		/// Set by SetTarget. If the boss is out of state 3 while this is still true, update
		/// delivers the hit once through target.a and clears it, so an attack is not lost when the
		/// state changes early.
		/// </summary>
		public bool pendingAttack = true;
		public short typeBoss;
		public short level;
		public bool isBig;
		/// <summary>
		/// Milliseconds since the Unix epoch, stamped by Die. The expression used throughout
		/// subtracts the 1970 tick offset from DateTime ticks (100 ns each) and divides by 10000 to
		/// get ms.
		/// </summary>
		private long deathTime;
		/// <summary>
		/// Position in the big-boss frame tables (Frames or FrameSequences); SetTarget also stores
		/// small-boss start frames here.
		/// </summary>
		private int animIndex;
		/// <summary>
		/// When set, the death slide in state 1 reads this character's active skill instead of the
		/// local player's.
		/// </summary>
		public static player.Char focusChar;
		/// <summary>
		/// Created only for id 202, 100 px above the spawn point; it is added to summons and
		/// HitZone.Boss is pointed at the boss.
		/// </summary>
		private static HitZone hitZone;
		/// <summary>
		/// Static, so every construction re-rolls it (2000 to 3500 ms) for all bosses. State 2
		/// waits until idleStart plus this delay before resuming patrol.
		/// </summary>
		private static long idleDelay;
		/// <summary>
		/// When true, update drops the boss from GameScr.bosses on the first tick with hp at or
		/// below 0.
		/// </summary>
		private bool removeOnDeath;
		/// <summary>
		/// Time in ms when UpdateIdle last paused into state 2.
		/// </summary>
		private long idleStart;
		/// <summary>
		/// Character that last hit this boss. UpdateHurt uses its moveLR for pushback and launch,
		/// then clears it.
		/// </summary>
		public player.Char attacker;
		public bool isDying;
		/// <summary>
		/// Vertical direction (1 down, -1 up) for flying tiers 4 and 5; flipped when y leaves the
		/// band around curY.
		/// </summary>
		private int verticalDir = 1;
		
		/// <summary>
		/// While either guard field is non-null, state 3 runs UpdateSkillAttack and UpdateGuard
		/// steers toward the guard.
		/// </summary>
		private Boss guardBoss;
		private player.Char guardTarget;
		/// <summary>
		/// Starts at 0, so state 3 takes the skill branch unless SetSkill stored a negative id; the
		/// guard paths substitute effect 59 for -1.
		/// </summary>
		private short skillEffectId;
		private sbyte skillSequence;
		/// <summary>
		/// 0 spawns the effect through MoveEffect, 1 through EffAuto (only for ids at or above 0).
		/// </summary>
		private sbyte skillEffectType;
		/// <summary>
		/// -1 disables bobbing. For ids 205 to 208, paint cycles it through Char.bL and adds that
		/// entry to the drawn y; tier-4 idle resets it to -1.
		/// </summary>
		private sbyte bobIndex;
		
		public static ElementVector<HitZone> summons = new ElementVector<HitZone>();
		
		/// <summary>
		/// One row per id from 168 upward (row = id - 168); GetMoveFrame picks row[tick % row
		/// length]. A `new sbyte[1]` row holds a single 0.
		/// </summary>
		private static sbyte[][] moveFrames = new sbyte[][]{new sbyte[]{3, 4, 5, 6}, new sbyte[1], new sbyte[]{2, 2, 2, 2, 3, 3, 3, 3}, new sbyte[]{0, 1}, new sbyte[]{0, 1}, new sbyte[]{3, 4, 5}, new sbyte[1], new sbyte[]{3, 3, 4, 4, 5, 5}, new sbyte[1], new sbyte[]{3, 4, 5}, new sbyte[]{0, 1, 2, 3, 4}, new sbyte[]{3, 4, 5}, new sbyte[]{4, 5, 6}, new sbyte[1], new sbyte[]{0, 1}, new sbyte[]{0, 1}, new sbyte[]{3, 3, 4, 4, 5, 5}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[]{5, 6, 7, 8}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[]{3, 4, 5, 6}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2, 3}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[]{0, 1, 2}, new sbyte[1], new sbyte[1], new sbyte[1], new sbyte[1], new sbyte[]{0, 1, 2}, new sbyte[1], new sbyte[1], new sbyte[]{0, 0, 1, 1, 2, 2}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3, 4, 4}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 1}, new sbyte[]{0, 1}};
		/// <summary>
		/// Row id - 168 gives the frame a boss with id 168 or above shows when the death slide
		/// leaves the map and resets it to state 0.
		/// </summary>
		private static sbyte[][] resetFrames = new sbyte[][]{new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[1]};
		/// <summary>
		/// State 9 shows row id - 168 indexed by nRun % length. Reaching frame 1 returns the boss
		/// to state 8; for the row {5,4,3,2,1} that happens when nRun % 5 is 4.
		/// </summary>
		private static sbyte[][] wakeFrames = new sbyte[][]{new sbyte[]{5, 4, 3, 2, 1}, new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[]{5, 4, 3, 2, 1}, new sbyte[]{5, 4, 3, 2, 1}, new sbyte[]{5, 4, 3, 2, 1}, new sbyte[0], new sbyte[]{5, 4, 3, 2, 1}, new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[0], new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[]{0, 0, 1, 1, 2, 2, 3, 3}, new sbyte[1]};
		
		/// <summary>
		/// The boss starts at its spawn point, with current and home positions equal. Five ids
		/// always start in state 8; all others use startState.
		/// </summary>
		public Boss(short bossIndex, bool marker, bool wings, bool aura, bool frozen, bool stunned, int bossId, int hpFrameValue, int hpValue, int levelValue, int hpMaxValue, short posX, short posY, sbyte startState, sbyte bossType, bool big, bool removeWhenDead)
		{
			isDying = false;
			// -1 turns off the paint-time bob until paint or idle changes it.
			bobIndex = (sbyte) - 1;
			hasMarker = marker;
			hasWings = wings;
			hasAura = aura;
			isFrozen = frozen;
			isStunned = stunned;
			hpFrame = hpFrameValue;
			index = bossIndex;
			id = bossId;
			hp = hpValue;
			level = (short) levelValue;
			curX = x = posX;
			curY = y = posY;
			switch (bossId)
			{
				
				case 168: 
					
				case 179: 
					
				case 175: 
					
				case 177: 
					
				case 202: 
					state = 8;
					break;
				
				default: 
					state = startState;
					break;
				
			}
			hpmax = hpMaxValue;
			typeBoss = bossType;
			isBig = big;
			if (bossId == 202)
			{
				hitZone = new HitZone(curX, curY - 100);
				summons.addElement(hitZone);
				HitZone.Boss = this;
			}
			// An empty array marks the request as sent, so later bosses with this id do not
			// request again. A small boss skips update until real images arrive, because frame 0
			// is not below an empty array's length.
			if (infos[bossId].Images == null)
			{
				infos[bossId].Images = new Image[0];
				GameService.GetInstance().getBossImage(bossId);
			}
			// Overwrites the shared delay for every live boss, not only this one.
			idleDelay = CRes.RandomRange(2000, 3500);
			removeOnDeath = removeWhenDead;
		}
		
		/// <summary>
		/// One simulation tick. It does nothing until images for the current frame exist (big
		/// bosses need only a non-null Images array) or while state is 0. It then runs the state
		/// branch, UpdateGuard and the removal check, in that order.
		/// </summary>
		public void  update()
		{
			// For id 219 with the local player's maAm flag, the player is pinned to the boss, with
			// y corrected by TileMap.fixY.
			if (player.Char.myChar().maAm && id == 219)
			{
				player.Char.myChar().x = curX;
				player.Char.myChar().y = TileMap.fixY(curX, curY);
			}
			if (infos[id] != null && infos[id].Images != null && (isBig || (frame < infos[id].Images.Length && infos[id].Images[frame] != null)))
			{
				if (state != 0)
				{
					// These ids have no attack pose without a target, so they fall back to the
					// resting state 8.
					if (target == null && (id == 168 || id == 179 || id == 175))
					{
						state = 8;
					}
					// Delivers a hit queued by SetTarget if the boss left state 3 before striking.
					if (state != 3 && pendingAttack)
					{
						if (target != null)
						{
							target.a(attackPowerMin, attackPowerMax, isBig, infos[id].index);
							target = null;
						}
						pendingAttack = false;
					}
					// A boss at 0 hp is forced into the death slide on every tick, unless its
					// index is -1.
					if (hp <= 0 && index != - 1)
					{
						state = 1;
					}
					switch (state)
					{
						
						// Death slide: status overlays are cleared. Ids other than 98 and 99 fly
						// in an arc: stepCount rises by 1 each tick and is added to y. From -5 the
						// boss moves up 4, 3, 2, 1, 0 px and then falls faster each tick.
						case 1: 
							hasMarker = false;
							hasWings = false;
							hasAura = false;
							isFrozen = false;
							isStunned = false;
							if (id != 98 && id != 99)
							{
								stepCount++;
								y += stepCount;
								// Horizontal speed follows the watching character's active skill.
								// Skill ids above 72 add 5 to the magnitude every 9th tick;
								// otherwise every 2nd tick shrinks it by 1, down to 1. Example:
								// moveStep 8 with a low skill id reaches 1 after 14 ticks and
								// stays there.
								if (focusChar != null)
								{
									if (focusChar.actSkill != null)
									{
										if (focusChar.actSkill.info.id > 72)
										{
											if (CCanvas.nRun % 9 == 0)
											{
												if (moveStep > 1)
												{
													moveStep += 5;
												}
												else if (moveStep < - 1)
												{
													moveStep -= 5;
												}
											}
										}
										else if (CCanvas.nRun % 2 == 0)
										{
											if (moveStep > 1)
											{
												moveStep -= 1;
											}
											else if (moveStep < - 1)
											{
												moveStep += 1;
											}
										}
									}
								}
								else if (player.Char.myChar() != null && player.Char.myChar().actSkill != null)
								{
									if (player.Char.myChar().actSkill.info.id > 72)
									{
										if (CCanvas.nRun % 9 == 0)
										{
											if (moveStep > 1)
											{
												moveStep += 5;
											}
											else if (moveStep < - 1)
											{
												moveStep -= 5;
											}
										}
									}
									else if (CCanvas.nRun % 2 == 0)
									{
										if (moveStep > 1)
										{
											moveStep -= 1;
										}
										else if (moveStep < - 1)
										{
											moveStep += 1;
										}
									}
								}
								x += moveStep;
								// Fixed death frame per id; remaining small bosses use 2 and big
								// ones 10.
								if (id == 209 || id == 210)
								{
									frame = 6;
								}
								else if (id == 168 || id == 176 || id == 177 || id == 179 || id == 180 || id == 191)
								{
									frame = 7;
								}
								else if (id == 178 || id == 181 || id == 183 || id == 185 || id == 188 || id == 192 || id == 194)
								{
									frame = 4;
								}
								else if (id == 173 || id == 184)
								{
									frame = 6;
								}
								else if (id == 175)
								{
									frame = 8;
								}
								else if (id == 170 || id == 195 || id == 196 || id == 197 || id == 186 || id == 189 || id == 190)
								{
									frame = 3;
								}
								else if (id == 187)
								{
									frame = 9;
								}
								else if (id == 193)
								{
									frame = 5;
								}
								else if (id == 174)
								{
									frame = 10;
								}
								else
								{
									frame = (isBig?10:2);
								}
								// Leaving the map (map size × 24 on each side, or left of CameraX2
								// × 24) parks the boss at 0,0 in state 0 with full hp from Info,
								// ready to be shown again.
								if (y > GameScr.height * 24 || x < GameScr.CameraX2 * 24 || x > GameScr.width * 24)
								{
									stepCount = 0;
									moveStep = 0;
									y = x = 0;
									hp = Info.hpmax;
									state = 0;
									if (id < 168)
									{
										frame = 0;
									}
									else
									{
										frame = resetFrames[id - 168][CCanvas.nRun % resetFrames[id - 168].Length];
									}
									hurtTime = 0;
									return ;
								}
								else
								{
									// A pixel with tile flag bit 2 reflects the fall. A speed
									// above 4 becomes -4, otherwise its negative (3 becomes -3).
									// Bounces are then blocked for 16 ticks so the boss can leave
									// the tile.
									if (bounceDelay == 0 && (TileMap.GetFlagsAtPixel(x, y) & 2) == 2)
									{
										stepCount = (stepCount > 4)?- 4:- stepCount;
										bounceDelay = 16;
									}
									if (bounceDelay > 0)
									{
										bounceDelay -= 1;
									}
								}
							}
							else if (((DateTime.Now.Ticks - 621355968000000000L) / 10000L) - deathTime > 1200L)
							{
								state = 0;
							}
							break;
						
						// Short pause between actions.
						case 2: 
							hurtTime = 0;
							switch (infos[id].Tier)
							{
								
								case 0: 
								case 1: 
								case 2: 
								case 3: 
									if (id == 209 || id == 210)
									{
										frame = 1;
									}
									else if (id == 173 || id == 175 || id == 176 || id == 177 || id == 179 || id == 180 || id == 181 || id == 183 || id == 184 || id == 185)
									{
										frame = 1;
									}
									else if (id == 168 || id == 179)
									{
										frame = 6;
									}
									else if (id == 174)
									{
										frame = 4;
									}
									else
									{
										frame = 0;
									}
									// Resumes patrol only after more than 10 + index % 10 ticks
									// and once the shared idleDelay has passed since idleStart.
									// Example: index 23 needs 14 ticks.
									if (++stepCount > 10 + index % 10)
									{
										if (((DateTime.Now.Ticks - 621355968000000000L) / 10000L) - (idleStart + idleDelay) >= 0L)
										{
											state = 5;
										}
									}
									if (isBig)
									{
										// A big boss shows frame 1 only on 2 ticks out of every
										// 101.
										frame = (CCanvas.nRun % 101) > 1?0:1;
									}
									break;
								
								// Flyers pause only briefly: more than index % 3 ticks, so index 5
								// waits 3 ticks.
								case 4: 
									
								case 5: 
									if (isBig)
									{
										frame = infos[id].Frames[animIndex];
									}
									else if (id < 168)
									{
										frame = (CCanvas.nRun % 4) > 1?0:1;
									}
									else
									{
										frame = GetMoveFrame(CCanvas.nRun);
									}
									if (++stepCount > index % 3)
									{
										state = 5;
									}
									break;
								
							}
							break;
						
						// Attack. Without a guard and with a negative skillEffectId, this is a
						// plain strike on target or altTarget: approach while stepCount is 0, then
						// return home while it is 1.
						case 3: 
							if (guardBoss == null && guardTarget == null)
							{
								if (skillEffectId < 0)
								{
									if (id == 209 || id == 210 || id == 176 || id == 177 || id == 179)
									{
										frame = 6;
									}
									else if (id == 175)
									{
										frame = 7;
									}
									else if (id == 180 || id == 181 || id == 183 || id == 184 || id == 173 || id == 188 || id == 192 || id == 194 || id == 202)
									{
										frame = 3;
									}
									else if (id == 193)
									{
										frame = 4;
									}
									else if (id == 187 || id == 168 || id == 175 || id == 176 || id == 179 || id == 174)
									{
										frame = GetAttackFrame(CCanvas.nRun);
									}
									else
									{
										frame = (CCanvas.nRun % 4) > 1?((infos[id].Tier == 5)?3:0):1;
									}
									if (stepCount == 0)
									{
										int d = 0;
										int d2 = 0;
										if (targetKind == 0)
										{
											d = target.x;
											d2 = target.y;
										}
										else if (targetKind == 1)
										{
											d = altTarget.Min;
											d2 = altTarget.Max;
										}
										// Within 24 px horizontally, or for stationary tier 0, the
										// strike frame replaces the approach frame.
										if (CRes.abs(d - x) < 24 || CRes.abs(d - x) < 5 || infos[id].Tier == 0)
										{
											if (id == 168 && id == 176 && id == 177 && id == 179)
											{
												frame = 6;
											}
											else if (id == 175)
											{
												frame = 7;
											}
											else if (id == 180 || id == 181 || id == 183 || id == 184 || id == 173 || id == 202)
											{
												frame = 3;
											}
											else if (id == 187 || id == 168 || id == 179 || id == 174)
											{
												frame = GetAttackFrame(CCanvas.nRun);
											}
											else if (infos[id].Images.Length == 3)
											{
												frame = 0;
											}
											else
											{
												frame = 3;
											}
										}
										if (isBig && (CRes.abs(d - x) < 48 || CRes.abs(d - x) < 10 || infos[id].Tier == 0))
										{
											frame = (infos[id].Images.Length == 3)?0:3;
										}
										// A big boss advances animIndex each tick: sequence 1
										// while far (dx at least 48 and dy at least 10), otherwise
										// sequence 0, wrapping to 0 at the end.
										if (isBig)
										{
											animIndex++;
											if (CRes.abs(d - x) >= 48 && CRes.abs(d2 - y) >= 10)
											{
												if (animIndex >= infos[id].FrameSequences[1].Length)
												{
													animIndex = 0;
												}
												frame = infos[id].FrameSequences[1][animIndex];
											}
											else
											{
												if (animIndex >= infos[id].FrameSequences[0].Length)
												{
													animIndex = 0;
												}
												frame = infos[id].FrameSequences[0][animIndex];
											}
										}
										// Reaching a strike frame ends the approach. Because the
										// hit condition below also tests stepCount == 1, the hit
										// lands on this same tick.
										if (frame == 3 || frame == 6 || frame == 7)
										{
											stepCount = 1;
										}
										// Closes a third of the horizontal gap each tick unless
										// rooted. Example: x 100 toward 160 goes to 120, then 133.
										if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
										{
											x += (d - x) / 3;
										}
										// Moving beyond ActionType from home aborts the approach
										// and forces the hit.
										if (x > curX + infos[id].ActionType)
										{
											stepCount = 1;
										}
										if (x < curX - infos[id].ActionType)
										{
											stepCount = 1;
										}
										// Flying tiers also drift 1/20 of the vertical gap.
										if (infos[id].Tier == 4 || infos[id].Tier == 5)
										{
											if (!hasWings)
											{
												y += (d2 - y) / 20;
											}
										}
										// Counts approach ticks, so the hit fires on the 13th tick
										// at the latest.
										moveStep += 1;
										if (((isBig && CRes.abs(d - x) < 48 && CRes.abs(d2 - y) < 15) || (CRes.abs(d - x) < 12 && CRes.abs(d2 - y) < 12) || moveStep > 12 || stepCount == 1 || (infos != null && infos[id].FrameSequences != null && animIndex == infos[id].FrameSequences[0].Length - 2 && (Info.index == 166 || Info.index == 167))))
										{
											stepCount = 1;
											// Character target. A big boss in melee range (under
											// 48 × 15 px) hits directly with an id-specific
											// effect. Beyond 24 px horizontally or 15 px
											// vertically it shoots. Otherwise, which is the
											// small-boss melee case, it calls target.a directly.
											if (targetKind == 0)
											{
												if (isBig && CRes.abs(d - x) < 48 && CRes.abs(d2 - y) < 15)
												{
													target.a(attackPowerMin, attackPowerMax, isBig, Info.index);
													pendingAttack = false;
													// In the effect branches, a target to the right uses
													// moveEff, and a target to the left uses
													// SpawnDirected with direction -1.
													if (Info.index == 210)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(142, x, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(142, x, y, 1, - 1);
														}
													}
													else if (Info.index == 209)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(108, x, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(108, x, y, 1, - 1);
														}
													}
													else if (Info.index == 114)
													{
														MoveEffect.SpawnFollowing(79, target, 3);
													}
													else if (Info.index == 115)
													{
														// The screen shakes only when the local player is
														// hit; ShakeStep is reset either way.
														if (target == player.Char.myChar())
														{
															screen.GameScr.ShakeTime = 1;
														}
														screen.GameScr.ShakeStep = 0;
														MoveEffect.moveEff(81, target.x, curY + TileMap.TileSize, 2);
														MoveEffect.moveEff(81, target.x - 40, curY + TileMap.TileSize, 2);
														MoveEffect.moveEff(81, target.x + 40, curY + TileMap.TileSize, 2);
													}
													else if (Info.index == 116)
													{
														if (target == player.Char.myChar())
														{
															screen.GameScr.ShakeTime = 1;
															screen.GameScr.ShakeStep = 0;
														}
														if (target.x > x)
														{
															MoveEffect.moveEff(86, x, y - (spriteHeight / 2) + 5, 1);
														}
														else
														{
															MoveEffect.moveEff(88, x, y - (spriteHeight / 2) + 5, 1);
														}
														MoveEffect.moveEff(87, target.x, target.y - (target.bodyHeight / 2), 2);
														MoveEffect.moveEff(87, target.x - 40, target.y - (target.bodyHeight / 2), 2);
														MoveEffect.moveEff(87, target.x + 40, target.y - (target.bodyHeight / 2), 2);
													}
													else if (Info.index == 138)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(89, x + width / 2, y - (spriteHeight / 2) - 5, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(89, x - width / 2, y - (spriteHeight / 2) - 5, 1, - 1);
														}
														MoveEffect.SpawnFollowing(90, target, 2);
													}
													else if (Info.index == 139)
													{
														if (target == player.Char.myChar())
														{
															screen.GameScr.ShakeTime = 1;
															screen.GameScr.ShakeStep = 0;
														}
														MoveEffect.SpawnFollowing(91, target, 2);
													}
													else if (Info.index == 140 || Info.index == 161)
													{
														if (target == player.Char.myChar())
														{
															screen.GameScr.ShakeTime = 1;
															screen.GameScr.ShakeStep = 0;
														}
														MoveEffect.SpawnFollowing(112, target, 2);
														MoveEffect.moveEff(109, target.x - 40, target.y - 40, 1);
														MoveEffect.moveEff(109, target.x + 40, target.y - 40, 1);
														MoveEffect.moveEff(109, target.x - 20, target.y, 2);
														MoveEffect.moveEff(109, target.x + 20, target.y, 2);
													}
													else if (Info.index == 141 || Info.index == 162)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(108, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(108, x - width / 2, y, 1, - 1);
														}
														MoveEffect.SpawnDirected(122, x, y, 1, (sbyte) facing);
														MoveEffect.SpawnFollowing(91, target, 1);
													}
													else if (Info.index == 144 || Info.index == 163)
													{
														if (target == player.Char.myChar())
														{
															screen.GameScr.ShakeTime = 1;
															screen.GameScr.ShakeStep = 0;
														}
														MoveEffect.SpawnFollowing(112, target, 2);
														MoveEffect.moveEff(109, target.x - 40, target.y - 40, 1);
														MoveEffect.moveEff(109, target.x + 40, target.y - 40, 1);
														MoveEffect.moveEff(109, target.x - 20, target.y, 2);
														MoveEffect.moveEff(109, target.x + 20, target.y, 2);
													}
													else if (Info.index == 160)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(123, x + width / 2, y - 5, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(123, x - width / 2, y - 5, 1, - 1);
														}
														MoveEffect.SpawnFollowing(91, target, 1);
													}
													else if (Info.index == 164 || Info.index == 165)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(125, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(125, x - width / 2, y, 1, - 1);
														}
														MoveEffect.SpawnFollowing(90, target, 1);
													}
													else if (Info.index == 167)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(125, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(125, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 166)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(108, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(108, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 198)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(143, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(143, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 199)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(144, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(144, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 200)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(142, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(142, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 201)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(144, x + width / 2, y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(144, x - width / 2, y, 1, - 1);
														}
													}
													else if (Info.index == 203)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(159, x + width / 2, y, 1);
															MoveEffect.moveEff(156, target.x, target.y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(159, x - width / 2, y, 1, - 1);
															MoveEffect.moveEff(156, target.x, target.y, - 1);
														}
													}
													else if (Info.index == 204)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(159, x + width / 2, y, 1);
															MoveEffect.moveEff(173, target.x, target.y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(159, x - width / 2, y, 1, - 1);
															MoveEffect.moveEff(173, target.x, target.y, - 1);
														}
													}
												}
												else if (CRes.abs(d - x) >= 24 || CRes.abs(d2 - y) >= 15)
												{
													if (!isBig)
													{
														// Small bosses pass their level to the projectile;
														// big ones pass typeBoss.
														Projectile.Shoot(x - 5, y + (facing * 10), isBig, level, Info.index, attackPowerMin, attackPowerMax, target);
													}
													else if (Info.index == 210)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(178, target.x, target.y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(178, target.x, target.y, 1, - 1);
														}
													}
													else if (Info.index == 209)
													{
														if (target.x > x)
														{
															MoveEffect.moveEff(179, target.x, target.y, 1);
														}
														else
														{
															MoveEffect.SpawnDirected(179, target.x, target.y, 1, - 1);
														}
													}
													else if (Info.index != 114 && Info.index != 115)
													{
														// The spawn point is x when facing 1 and x - 30 when
														// facing -1, 20 px above the boss.
														Projectile.Shoot(x + (facing - 1) * 15, y - 20, isBig, typeBoss, Info.index, attackPowerMin, attackPowerMax, target);
													}
													// Marks the attack delivered so the queued-hit check
													// at the top of update does not hit again.
													pendingAttack = false;
												}
												else
												{
													target.a(attackPowerMin, attackPowerMax, isBig, Info.index);
													pendingAttack = false;
												}
											}
											else if (targetKind == 1)
											{
												// Range target: close up it is only enabled;
												// otherwise a projectile is aimed at it, 20 px
												// higher for big bosses.
												if (CRes.abs(d - x) < 24 && CRes.abs(d2 - y) < 15)
												{
													altTarget.Enabled = true;
												}
												else if (isBig)
												{
													Projectile.ShootAt(x - 5, y + (facing * 10) - 20, altTarget);
												}
												else
												{
													Projectile.ShootAt(x - 5, y + (facing * 10), altTarget);
												}
												pendingAttack = false;
											}
										}
										// Facing is set after the step, toward the target, as 1 or
										// -1.
										facing = (x < d)?1:- 1;
									}
									else if (stepCount == 1)
									{
										// Return phase: glides a quarter of the way home each
										// tick. Example: x 140 to curX 100 goes to 130, then 123.
										// Within 5 px on both axes it pauses in state 2. A rooted
										// boss stays here until it is already that close.
										if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
										{
											x += (curX - x) / 4;
											y += (curY - y) / 4;
										}
										if (CRes.abs(curX - x) < 5 && CRes.abs(curY - y) < 5)
										{
											state = 2;
											stepCount = 0;
											moveStep = 0;
										}
									}
								}
								else if (stepCount == 0)
								{
									int d = target.x;
									int d2 = target.y;
									targetKind = skillSequence;
									facing = (x >= d)?0:1;
									if (isBig)
									{
										animIndex++;
										if (animIndex >= infos[id].FrameSequences[targetKind].Length)
										{
											animIndex = 0;
											state = 2;
											guardBoss = null;
											guardTarget = null;
											stepCount = 0;
											moveStep = 0;
										}
										if (animIndex == infos[id].FrameSequences[targetKind].Length - 1)
										{
											if (skillEffectType == 0)
											{
												MoveEffect.SpawnDirected(skillEffectId, d, d2, 1, (sbyte) (facing == 0?- 1:1));
											}
											else if (skillEffectType == 1 && skillEffectId >= 0)
											{
												EffAuto.add(skillEffectId, d, d2, 1, - 1, facing == 0?- 1:1);
											}
										}
										frame = infos[id].FrameSequences[skillSequence][animIndex];
									}
									else
									{
										MoveEffect.SpawnDirected(skillEffectId, d, d2, 1, (sbyte) (facing == 0?- 1:1));
										stepCount = 1;
									}
									if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
									{
										x += (d - x) / 3;
									}
									if (x > curX + infos[id].ActionType)
									{
										stepCount = 1;
									}
									if (x < curX - infos[id].ActionType)
									{
										stepCount = 1;
									}
								}
								else if (stepCount == 1)
								{
									if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
									{
										x += (curX - x) / 4;
										y += (curY - y) / 4;
									}
									if (CRes.abs(curX - x) < 5 && CRes.abs(curY - y) < 5)
									{
										state = 2;
										animIndex = 0;
										stepCount = 0;
										moveStep = 0;
									}
								}
							}
							else
							{
								// A guard is set, so the skill is aimed at the guarded boss or
								// character.
								UpdateSkillAttack();
							}
							break;
						
						// Rest after a flyer lands. After more than 40 + index % 5 ticks it lifts
						// 2 px and resumes patrol.
						case 4: 
							hurtTime = 0;
							frame = 0;
							if (++stepCount > 40 + index % 5)
							{
								y -= 2;
								state = 5;
								stepCount = 0;
							}
							break;
						
						case 5: 
							try
							{
								// Only every fourth tick steps a big boss's idle animation; errors
								// such as missing Frames are swallowed.
								if ((CCanvas.nRun % 4) == 0 && isBig && ++animIndex > infos[id].Frames.Length - 1)
								{
									animIndex = 0;
								}
							}
							catch (Exception)
							{
							}
							hurtTime = 0;
							UpdateIdle();
							break;
						
						// Drops faster each tick until y reaches home, then idles.
						case 6: 
							hurtTime = 0;
							stepCount++;
							y += stepCount;
							if (y >= curY)
							{
								y = curY;
								stepCount = 0;
								state = 5;
							}
							break;
						
						case 7: 
							UpdateHurt();
							break;
						
						// Resting pose; IsOnScreen hides ids 179, 175 and 202 while here.
						case 8: 
							frame = 0;
							break;
						
						case 9: 
							int step = CCanvas.nRun;
							step %= wakeFrames[id - 168].Length;
							frame = wakeFrames[id - 168][step];
							if (frame == 1)
							{
								state = 8;
							}
							break;
						
					}
					// Runs after the state branch so guard steering overrides the position just
					// computed.
					UpdateGuard();
					if (removeOnDeath && hp <= 0)
					{
						GameScr.bosses.removeElement(this);
					}
				}
			}
		}
		
		/// <summary>
		/// Puts a living boss into the hurt state 7 for four ticks.
		/// </summary>
		public void  StartSpecialAction()
		{
			if (hp > 0)
			{
				hurtTime = 4;
				state = 7;
			}
		}
		
		/// <summary>
		/// Arms a strike on a character: counters reset, state 3, targetKind 0. animIndex gets an
		/// id-dependent start value, for example 7 for id 175, 3 for 181 and 4 for 170.
		/// </summary>
		public void  SetTarget(player.Char character)
		{
			pendingAttack = true;
			target = character;
			stepCount = 0;
			moveStep = 0;
			state = 3;
			if (id != 209 && id != 210)
			{
				if (id != 168 && id != 176 && id != 177 && id != 179)
				{
					if (id != 169 && id != 171 && id != 172 && id != 182)
					{
						if (id == 175)
						{
							animIndex = 7;
						}
						else if (id != 181 && id != 185 && id != 188 && id != 194 && id != 192)
						{
							if (id != 183 && id != 170 && id != 193)
							{
								if (id != 187 && id != 168 && id != 175 && id != 176 && id != 179 && id != 174)
								{
									animIndex = 0;
								}
								else
								{
									animIndex = GetAttackFrame(CCanvas.nRun);
								}
							}
							else
							{
								animIndex = 4;
							}
						}
						else
						{
							animIndex = 3;
						}
					}
					else
					{
						animIndex = 2;
					}
				}
				else
				{
					animIndex = 6;
				}
			}
			else
			{
				animIndex = 0;
			}
			targetKind = 0;
		}
		
		public void  SetAltTarget(player.NamedRange range)
		{
			// Like SetTarget but aims at a range; pendingAttack and animIndex are left unchanged.
			altTarget = range;
			stepCount = 0;
			moveStep = 0;
			state = 3;
			targetKind = 1;
		}
		
		private void  UpdateHurt()
		{
			// Big bosses pick a hurt frame by Info.index and small ones default to 2; the
			// per-index overrides below win.
			frame = (isBig)?Info.index == 204?9:(Info.index == 203?9:(Info.index == 139?4:(Info.index == 160?12:10))):2;
			if (Info.index == 209 || Info.index == 210)
			{
				frame = 3;
			}
			else if (Info.index == 141)
			{
				frame = 13;
			}
			else if (Info.index == 169 || Info.index == 170 || Info.index == 171 || Info.index == 172 || Info.index == 182)
			{
				frame = 3;
			}
			else if (Info.index == 168 || Info.index == 176 || Info.index == 177 || Info.index == 179 || Info.index == 180)
			{
				frame = 7;
			}
			else if (Info.index == 173 || Info.index == 184)
			{
				frame = 6;
			}
			else if (Info.index == 181 || Info.index == 178 || Info.index == 185 || Info.index == 202)
			{
				frame = 4;
			}
			else if (Info.index == 174)
			{
				frame = 10;
			}
			else if (Info.index == 183)
			{
				frame = 5;
			}
			else if (Info.index == 175)
			{
				frame = 8;
			}
			// While ticks remain, the boss is pushed 2 × attacker.moveLR px per tick (x -= -(2 ×
			// moveLR)), but only inside ActionType of home.
			hurtTime--;
			if (hurtTime > 0)
			{
				if (infos[id].Tier != 0)
				{
					int d = - (attacker.moveLR * 2);
					if (x > curX - infos[id].ActionType && x < curX + infos[id].ActionType)
					{
						x -= d;
					}
				}
			}
			else
			{
				// Launch values are 8 × attacker.moveLR sideways (4 px against facing without an
				// attacker, as in Die) and -5 vertically, the same as in UpdateIdle.
				if (attacker == null || !isDying)
				{
					// Survivors resume patrol facing against the attacker's movement, or pause in
					// state 2 if the attacker is within 24 px.
					if (hp == 0)
					{
						state = 1;
						moveStep = (attacker != null)?attacker.moveLR * 8:- facing << 2;
						stepCount = - 5;
						bounceDelay = 0;
					}
					else
					{
						state = 5;
						if (attacker != null)
						{
							facing = - attacker.moveLR;
							if (CRes.abs(x - attacker.x) < 24)
							{
								state = 2;
							}
						}
						stepCount = moveStep = bounceDelay = 0;
						hurtTime = 0;
					}
				}
				else
				{
					state = 1;
					moveStep = attacker.moveLR * 8;
					stepCount = - 5;
					bounceDelay = 0;
				}
				// Cleared so the next hurt needs a fresh attacker.
				attacker = null;
			}
		}
		
		/// <summary>
		/// Patrol step for state 5. A boss that is dying launches into state 1. A rooted boss does
		/// not move: frozen keeps its frame, and wings or stun shows frame 0.
		/// </summary>
		private void  UpdateIdle()
		{
			try
			{
				if (isDying)
				{
					state = 1;
					moveStep = attacker.moveLR * 8;
					stepCount = - 5;
					bounceDelay = 0;
				}
				if (!isFrozen && (!hasWings && !isStunned))
				{
					sbyte d;
					switch (infos[id].Tier)
					{
						// Tier 0 stands still; id 176 switches to the wake sequence.
						case 0: 
							if (id == 176)
							{
								state = 9;
							}
							frame = 0;
							break;
						
						// Walkers: speed is AiMode. AiMode 1 moves only on even ticks. Above 2,
						// index % 2 is added (AiMode 3, index 7 gives 4 px). Otherwise odd ticks
						// drop the speed by 1 (AiMode 2 alternates 2, 1 px).
						case 1: 
						case 2: 
						case 3: 
							d = infos[id].AiMode;
							if (infos[id].AiMode == 1)
							{
								if ((CCanvas.nRun % 2) == 1)
								{
									return ;
								}
							}
							else if (d > 2)
							{
								d = (sbyte) (d + (index % 2));
							}
							else if ((CCanvas.nRun % 2) == 1)
							{
								d -= (sbyte) 1;
							}
							x += d * facing;
							// Random pause: when RandomRange(0, ActionType) equals ActionType / 3
							// (20 for ActionType 60), the boss waits in state 2 from now.
							if (CRes.RandomRange(0, infos[id].ActionType) == infos[id].ActionType / 3)
							{
								state = 2;
								idleStart = ((DateTime.Now.Ticks - 621355968000000000L) / 10000L);
							}
							// Turns at the patrol edges; ids 168 and 177 also play the wake
							// sequence.
							if (x > curX + infos[id].ActionType)
							{
								facing = - 1;
								if (id == 168 || id == 177)
								{
									state = 9;
									stepCount = 0;
								}
							}
							else if (x < curX - infos[id].ActionType)
							{
								facing = 1;
								if (id == 168 || id == 177)
								{
									state = 9;
									stepCount = 0;
								}
							}
							if (!isBig)
							{
								if (id < 168)
								{
									frame = (CCanvas.nRun % 4) > 1?0:1;
								}
								else
								{
									frame = GetMoveFrame(CCanvas.nRun);
								}
							}
							else
							{
								frame = infos[id].Frames[animIndex];
							}
							break;
						
						// Flyers: horizontal speed AiMode + index % 2. They move vertically on 7
						// of every 10 ticks, except ids 205 to 208, which bob in paint instead.
						case 4: 
							d = infos[id].AiMode;
							d = (sbyte) (infos[id].AiMode + (index % 2));
							x += d * facing;
							if ((CCanvas.nRun % 10) > 2 && id != 205 && id != 206 && id != 207 && id != 208)
							{
								bobIndex = - 1;
								y += d * verticalDir;
							}
							if (x > curX + infos[id].ActionType)
							{
								facing = - 1;
								if (id == 179 || id == 175)
								{
									state = 9;
								}
								stepCount = 0;
							}
							else if (x < curX - infos[id].ActionType)
							{
								facing = 1;
								if (id == 179 || id == 175)
								{
									state = 9;
								}
								stepCount = 0;
							}
							// The vertical band runs from curY + 24 down to curY - (20 + nRun %
							// 10), so the top edge varies each tick.
							if (y > curY + 24)
							{
								verticalDir = - 1;
							}
							else if (y < curY - (20 + CCanvas.nRun % 10))
							{
								verticalDir = 1;
							}
							if (!isBig)
							{
								if (id < 168)
								{
									frame = (CCanvas.nRun % 4) > 1?0:1;
								}
								else
								{
									frame = GetMoveFrame(CCanvas.nRun);
								}
							}
							else
							{
								frame = infos[id].Frames[animIndex];
							}
							break;
						
						// Like tier 4, but turning pauses the boss (state 9 for ids 179 and 175).
						// The vertical speed gains (nRun + index) % 2.
						case 5: 
							d = infos[id].AiMode;
							d = (sbyte) (infos[id].AiMode + (index % 2));
							x += d * facing;
							d = (sbyte) (d + ((CCanvas.nRun + index) % 2));
							if ((CCanvas.nRun % 10) > 2)
							{
								y += d * verticalDir;
							}
							if (x > curX + infos[id].ActionType)
							{
								facing = - 1;
								if (id != 179 && id != 175)
								{
									state = 2;
								}
								else
								{
									state = 9;
								}
								stepCount = 0;
							}
							else if (x < curX - infos[id].ActionType)
							{
								facing = 1;
								if (id != 179 && id != 175)
								{
									state = 2;
								}
								else
								{
									state = 9;
								}
								stepCount = 0;
							}
							if (y > curY + 24)
							{
								verticalDir = - 1;
							}
							else if (y < curY - (20 + CCanvas.nRun % 10))
							{
								verticalDir = 1;
							}
							// Hitting a tile with flag 2 reverses upward. On ticks where nRun % 10
							// is above 5, y is snapped with TileMap.SnapXToGrid and the boss rests
							// in state 4.
							if (TileMap.HasTileFlag(x, y, 2))
							{
								if ((CCanvas.nRun % 10) > 5)
								{
									y = TileMap.SnapXToGrid(y);
									state = 4;
									stepCount = 0;
								}
								verticalDir = - 1;
							}
							if (!isBig)
							{
								if (id < 168)
								{
									frame = (CCanvas.nRun % 4) > 1?3:1;
								}
								else
								{
									frame = GetMoveFrame(CCanvas.nRun);
								}
							}
							else
							{
								frame = infos[id].Frames[animIndex];
							}
							break;
						}
				}
				else if (!isFrozen)
				{
					frame = 0;
				}
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Visible only inside the camera rectangle plus 30 px below it, with info and (for small
		/// bosses) the current image present, and never in state 0.
		/// </summary>
		public bool IsOnScreen()
		{
			if (x < GameScr.CameraX)
			{
				return false;
			}
			if (x > GameScr.CameraX + GameScr.ScreenWidth)
			{
				return false;
			}
			if (y < GameScr.CameraY)
			{
				return false;
			}
			if (y > GameScr.CameraY + GameScr.ScreenHeight + 30)
			{
				return false;
			}
			if (infos[id] == null)
			{
				return false;
			}
			if (!isBig)
			{
				if (frame >= infos[id].Images.Length)
				{
					return false;
				}
				if (infos[id].Images[frame] == null)
				{
					return false;
				}
				if (id == 179 || id == 175 || id == 202)
				{
					if (state == 8)
					{
						return false;
					}
				}
				else if ((id == 176) && (frame == 1 || frame == 0))
				{
					return false;
				}
			}
			return state != 0;
		}
		
		/// <summary>
		/// Draws the sprite, then the HP bar and label when this boss is the local player's
		/// selected boss (actBossTD), otherwise only the label and marker; then the wings, frozen,
		/// stun and aura overlays.
		/// </summary>
		public void  paint(mGraphics g)
		{
			if (IsOnScreen())
			{
				// Draw y, offset by the bob table entry when bobIndex is 0 or above.
				int d = y;
				if (id == 205 || id == 206 || id == 207 || id == 208)
				{
					bobIndex++;
					if (bobIndex > player.Char.bL.Length - 1)
					{
						bobIndex = 0;
					}
				}
				if (bobIndex >= 0)
				{
					d += player.Char.bL[bobIndex];
				}
				BossInfo info = infos[id];
				if (!isBig)
				{
					// Size is taken once from image 0 and cached; big bosses reset it to 40 × 40
					// on every paint.
					if (width == 0)
					{
						width = mGraphics.getWidth(info.Images[0]);
					}
					if (spriteHeight == 0)
					{
						spriteHeight = mGraphics.getHeight(info.Images[0]);
					}
				}
				else
				{
					width = 40;
					spriteHeight = 40;
				}
				try
				{
					// Transform 2 mirrors horizontally; id 219 never mirrors.
					int transform = (facing > 0)?0:2;
					if (id == 219)
					{
						transform = 0;
					}
					// Dying ids 98 and 99 are cropped from the top by elapsed time: full height
					// before 400 ms, 3/5 before 800 ms, 1/3 before 1200 ms, then nothing (a 50 px
					// image shows 50, 30, then 16 px). An overlay cycles over nRun % 8 and is
					// skipped at 6 and 7.
					if ((id == 98 || id == 99) && state == 1)
					{
						long num;
						if ((num = (DateTime.Now.Ticks - 621355968000000000L) / 10000L) - deathTime < 400L)
						{
							g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), mGraphics.getHeight(info.Images[frame]), transform, x, d, AnchorFlags.d);
						}
						else if (num - deathTime < 800L)
						{
							g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), 3 * mGraphics.getHeight(info.Images[frame]) / 5, transform, x, d, AnchorFlags.d);
						}
						else if (num - deathTime < 1200L)
						{
							g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), mGraphics.getHeight(info.Images[frame]) / 3, transform, x, d, AnchorFlags.d);
						}
						if (CCanvas.nRun % 8 < 2)
						{
							BigImage.Draw(g, 457, x, d, 0, AnchorFlags.d);
						}
						else if (CCanvas.nRun % 8 < 4)
						{
							BigImage.Draw(g, 458, x, d, 0, AnchorFlags.d);
						}
						else if (CCanvas.nRun % 8 < 6)
						{
							BigImage.Draw(g, 459, x, d, 0, AnchorFlags.d);
						}
					}
					else if (isBig)
					{
						// Big bosses are composed from parts cut out of Images[0]: Moves[frame]
						// lists part indices and offsets. Facing left mirrors each part, subtracts
						// its x offset and switches the anchor from 20 (top-left) to 24
						// (top-right).
						if (Info.Moves != null)
						{
							BossMove move;
							for (int d3 = 0, d4 = (move = Info.Moves[frame]).partX.Length; d3 < d4; d3++)
							{
								BossInfo bossInfo = Info;
								sbyte partIndex = move.partIndex[d3];
								BossPart part = bossInfo.Parts[partIndex];
								if (facing > 0)
								{
									g.drawRegion(Info.Images[0], part.x, part.y, part.width, part.height, 0, x + move.partX[d3], d + move.partY[d3] - 1, 20);
								}
								else
								{
									g.drawRegion(Info.Images[0], part.x, part.y, part.width, part.height, 2, x - move.partX[d3], d + move.partY[d3] - 1, 24);
								}
							}
						}
					}
					else if (id == 168)
					{
						if (state == 8)
						{
							g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), mGraphics.getHeight(info.Images[frame]), transform, x, d, AnchorFlags.d);
						}
						else
						{
							g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), mGraphics.getHeight(info.Images[frame]), transform, x, d, AnchorFlags.d);
						}
					}
					else
					{
						g.drawRegion(info.Images[frame], 0, 0, mGraphics.getWidth(info.Images[frame]), mGraphics.getHeight(info.Images[frame]), transform, x, d, AnchorFlags.d);
					}
				}
				catch (Exception ex)
				{
					SupportClass.WriteStackTrace(ex);
				}
				int d2 = d;
				// The HP bar shows only for the local player's selected boss and not during the
				// death slide.
				if (player.Char.myChar().actBossTD != null && player.Char.myChar().actBossTD.Equals(this) && state != 1)
				{
					if (isBig)
					{
						// Using the larger of hp and hpmax keeps the fill at most full. Example:
						// hp 300 of 1200 gives 25; on a 62 px bar the fill is 15 px.
						int maxHp = hpmax < hp?hp:hpmax;
						int d5 = (int) (hp * 100L / maxHp);
						int d6 = width;
						sbyte b3 = 4;
						// Always true here, so big bars are 6 px high and 1.5 × width + 2 wide (40
						// becomes 62).
						if (typeBoss == 1 || typeBoss == 2 || typeBoss == 3 || isBig)
						{
							b3 = 6;
							d6 += d6 / 2;
						}
						d6 += 2;
						if ((d5 = d6 * d5 / 100) < 2)
						{
							d5 = 2;
						}
						// Ids 140 and 160 get their bar 20 px higher; ids 142 and 143 draw an
						// image instead of a bar.
						if (id == 140 || id == 160)
						{
							d2 = d - 20;
						}
						if (id != 142 && id != 143)
						{
							g.setColor(16777215);
							g.fillRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d6, b3);
							g.setColor(HPColor);
							g.fillRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d5, b3);
							g.setColor(0);
							g.drawRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d6, b3);
						}
						else
						{
							BigImage.Draw(g, 988, x, d2 - spriteHeight, 0, 33);
						}
					}
					else
					{
						// Small bars: bosses with id above 167 start from half the width. For
						// width 40 and typeBoss 1 the bar is 20, then 30, then 32 px, with a 2 px
						// minimum fill.
						int maxHp = hpmax;
						if (hpmax < hp)
						{
							maxHp = hp;
						}
						int d5 = (int) (hp * 100L / maxHp);
						int d6 = width;
						if (id > 167)
						{
							d6 = width / 2;
						}
						sbyte b3 = 4;
						if (typeBoss == 1 || typeBoss == 2 || typeBoss == 3 || isBig)
						{
							b3 = 6;
							d6 += d6 / 2;
						}
						d6 += 2;
						if ((d5 = d6 * d5 / 100) < 2)
						{
							d5 = 2;
						}
						if (id == 140 || id == 160)
						{
							d2 = d - 20;
						}
						if (id != 142 && id != 143)
						{
							g.setColor(16777215);
							g.fillRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d6, b3);
							g.setColor(HPColor);
							g.fillRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d5, b3);
							g.setColor(0);
							g.drawRect(x - d6 / 2 - 1, d2 - spriteHeight - 12, d6, b3);
						}
						else
						{
							BigImage.Draw(g, 988, x, d2 - spriteHeight, 0, 33);
						}
					}
					// Type label from CString.dV[typeBoss] above the bar, with the marker above
					// the label.
					if (typeBoss > 0)
					{
						if (typeBoss == 1)
						{
							mFont.Tahoma7Yellow.drawString(g, CString.dV[typeBoss], x, d2 - spriteHeight - 26, 2, mFont.Tahoma7Grey);
						}
						else if (typeBoss == 2)
						{
							mFont.Tahoma7Yellow.drawString(g, CString.dV[typeBoss], x, d2 - spriteHeight - 26, 2, mFont.Tahoma7Grey);
						}
						else if (typeBoss == 3)
						{
							mFont.Tahoma7Blue1.drawString(g, CString.dV[typeBoss], x, d2 - spriteHeight - 26, 2, mFont.Tahoma7Grey);
						}
						if (hasMarker)
						{
							BigImage.Draw(g, 494, x, d2 - spriteHeight - 28, 0, 33);
						}
					}
					else if (hasMarker)
					{
						BigImage.Draw(g, 494, x, d2 - spriteHeight - 15, 0, 33);
					}
				}
				else if (typeBoss > 0)
				{
					// Without the bar, the label and marker sit lower, relative to the sprite top.
					if (typeBoss == 1)
					{
						mFont.Tahoma7Yellow.drawString(g, CString.dV[typeBoss], x, d - spriteHeight - 20, 2, mFont.Tahoma7Grey);
					}
					else if (typeBoss == 2)
					{
						mFont.Tahoma7Yellow.drawString(g, CString.dV[typeBoss], x, d - spriteHeight - 20, 2, mFont.Tahoma7Grey);
					}
					else if (typeBoss == 3)
					{
						mFont.Tahoma7Blue1.drawString(g, CString.dV[typeBoss], x, d - spriteHeight - 20, 2, mFont.Tahoma7Grey);
					}
					if (hasMarker)
					{
						BigImage.Draw(g, 494, x, d - spriteHeight - 22, 0, 33);
					}
				}
				else if (hasMarker)
				{
					BigImage.Draw(g, 494, x, d - spriteHeight - 5, 0, 33);
				}
				if (hasWings)
				{
					// Wings alternate between two images on every tick.
					if ((CCanvas.nRun % 2) == 0)
					{
						BigImage.Draw(g, 1082, x, d - spriteHeight / 2, 0, 3);
					}
					else
					{
						BigImage.Draw(g, 1084, x, d - spriteHeight / 2, 0, 3);
					}
				}
				if (isFrozen)
				{
					BigImage.Draw(g, 290, x, d, 0, 33);
				}
				if (isStunned)
				{
					// The stun image changes every two ticks across three images.
					switch (CCanvas.nRun % 6)
					{
						
						case 0: 
						case 1: 
							BigImage.Draw(g, 998, x, d - spriteHeight - 5, 0, 3);
							break;
						
						case 2: 
						case 3: 
							BigImage.Draw(g, 999, x, d - spriteHeight - 5, 0, 3);
							break;
						
						case 4: 
						case 5: 
							BigImage.Draw(g, 1000, x, d - spriteHeight - 5, 0, 3);
							break;
						
					}
				}
				if (hasAura)
				{
					// Over a 16-tick cycle the aura plays four images at four spots: upper left (0
					// to 3), top right (4 to 7), bottom left (8 to 11), lower right (12 to 15).
					switch (CCanvas.nRun % 16)
					{
						
						case 0: 
							BigImage.Draw(g, 1013, x - width / 2, d - spriteHeight + spriteHeight / 4, 0, 3);
							break;
						
						case 1: 
							BigImage.Draw(g, 1014, x - width / 2, d - spriteHeight + spriteHeight / 4, 0, 3);
							break;
						
						case 2: 
							BigImage.Draw(g, 1015, x - width / 2, d - spriteHeight + spriteHeight / 4, 0, 3);
							break;
						
						case 3: 
							BigImage.Draw(g, 1016, x - width / 2, d - spriteHeight + spriteHeight / 4, 0, 3);
							break;
						
						case 4: 
							BigImage.Draw(g, 1013, x + width / 2, d - spriteHeight, 0, 3);
							break;
						
						case 5: 
							BigImage.Draw(g, 1014, x + width / 2, d - spriteHeight, 0, 3);
							break;
						
						case 6: 
							BigImage.Draw(g, 1015, x + width / 2, d - spriteHeight, 0, 3);
							break;
						
						case 7: 
							BigImage.Draw(g, 1016, x + width / 2, d - spriteHeight, 0, 3);
							break;
						
						case 8: 
							BigImage.Draw(g, 1013, x - width / 2, d, 0, 3);
							break;
						
						case 9: 
							BigImage.Draw(g, 1014, x - width / 2, d, 0, 3);
							break;
						
						case 10: 
							BigImage.Draw(g, 1015, x - width / 2, d, 0, 3);
							break;
						
						case 11: 
							BigImage.Draw(g, 1016, x - width / 2, d, 0, 3);
							break;
						
						case 12: 
							BigImage.Draw(g, 1013, x + width / 2, d - spriteHeight / 4, 0, 3);
							break;
						
						case 13: 
							BigImage.Draw(g, 1014, x + width / 2, d - spriteHeight / 4, 0, 3);
							break;
						
						case 14: 
							BigImage.Draw(g, 1015, x + width / 2, d - spriteHeight / 4, 0, 3);
							break;
						
						case 15: 
							BigImage.Draw(g, 1016, x + width / 2, d - spriteHeight / 4, 0, 3);
							break;
						
					}
				}
			}
		}
		
		/// <summary>
		/// Zeroes hp, stamps deathTime and marks dying. With an attacker, the launch waits for
		/// UpdateHurt or UpdateIdle to read attacker.moveLR; without one, it starts now, sliding 4
		/// px per tick against facing (facing 1 gives -4) after a 5-step rise.
		/// </summary>
		public void  Die()
		{
			hp = 0;
			deathTime = ((DateTime.Now.Ticks - 621355968000000000L) / 10000L);
			if (attacker != null)
			{
				isDying = true;
			}
			else
			{
				isDying = true;
				hp = 0;
				state = 1;
				stepCount = - 5;
				moveStep = - facing << 2;
				bounceDelay = 0;
			}
		}
		
		/// <summary> gia lap target ao
		/// </summary>
		public void  SetGuardBoss(Boss boss)
		{
			// A non-null guardBoss routes state 3 to UpdateSkillAttack and makes UpdateGuard steer
			// toward it until the effect fires.
			guardBoss = boss;
		}
		
		public void  SetGuardTarget(player.Char character)
		{
			// Same as SetGuardBoss, but the guard is a character.
			guardTarget = character;
		}
		
		/// <summary>
		/// A small boss flies a quarter of the pre-move gap toward each guard per tick (80 px
		/// becomes 20). It fires the skill effect and clears the guard when the guarded boss is in
		/// state 0 or 1, the character is in state 5 or 14, or the gap was under 20 px on both
		/// axes. A big boss is instead held in state 3.
		/// </summary>
		private void  UpdateGuard()
		{
			int dx;
			if (guardBoss != null)
			{
				if (isBig)
				{
					state = 3;
				}
				else
				{
					dx = guardBoss.x - x;
					int d2 = guardBoss.y - y;
					x += dx / 4;
					y += d2 / 4;
					facing = (x >= guardBoss.x)?0:1;
					if (guardBoss.state == 1 || guardBoss.state == 0 || (CRes.abs(dx) < 20 && CRes.abs(d2) < 20))
					{
						if (skillEffectType == 0)
						{
							int effectId;
							if (skillEffectId != - 1)
							{
								effectId = skillEffectId;
							}
							else
							{
								effectId = 59;
							}
							MoveEffect.moveEff(effectId, guardBoss.x, guardBoss.y, facing == 0?- 1:1);
						}
						else if (skillEffectType == 1 && skillEffectId >= 0)
						{
							EffAuto.add(skillEffectId, guardBoss.x, guardBoss.y, 1, - 1, facing == 0?- 1:1);
						}
						guardBoss = null;
					}
				}
			}
			if (guardTarget != null)
			{
				if (isBig)
				{
					state = 3;
				}
				else
				{
					dx = guardTarget.x - x;
					int d2 = guardTarget.y - y;
					x += dx / 4;
					y += d2 / 4;
					facing = (x >= guardTarget.x)?0:1;
					if (guardTarget.state == 5 || guardTarget.state == 14 || (CRes.abs(dx) < 20 && CRes.abs(d2) < 20))
					{
						if (skillEffectType == 0)
						{
							int effectId;
							if (skillEffectId != - 1)
							{
								effectId = skillEffectId;
							}
							else
							{
								effectId = 59;
							}
							MoveEffect.moveEff(effectId, guardTarget.x, guardTarget.y, facing == 0?- 1:1);
						}
						else if (skillEffectType == 1 && skillEffectId >= 0)
						{
							EffAuto.add(skillEffectId, guardTarget.x, guardTarget.y, 1, - 1, facing == 0?- 1:1);
						}
						guardTarget = null;
					}
				}
			}
		}
		
		public void  SetSkill(short effectId, sbyte sequence, sbyte effectType)
		{
			// Read by the state-3 skill branch, UpdateSkillAttack and UpdateGuard; sequence
			// selects the big-boss frame sequence.
			skillEffectId = effectId;
			skillSequence = sequence;
			skillEffectType = effectType;
		}
		
		/// <summary>
		/// Spawns an id-specific effect that follows the local player, or the current target for
		/// ids 164 to 166; other ids spawn nothing.
		/// </summary>
		public void  PlaySpecialEffect()
		{
			if (id == 116)
			{
				MoveEffect.SpawnFollowing(84, player.Char.myChar(), 1);
			}
			else if (id == 115)
			{
				MoveEffect.SpawnFollowing(81, player.Char.myChar(), 1);
			}
			else if (id == 138)
			{
				MoveEffect.SpawnFollowing(90, player.Char.myChar(), 1);
			}
			else if (id == 139)
			{
				MoveEffect.SpawnFollowing(91, player.Char.myChar(), 1);
			}
			else if (id == 140 || id == 161)
			{
				MoveEffect.SpawnFollowing(110, player.Char.myChar(), 2);
			}
			else if (id == 141 || id == 162)
			{
				MoveEffect.SpawnFollowing(121, player.Char.myChar(), 1);
			}
			else if (id == 144 || id == 163)
			{
				MoveEffect.SpawnFollowing(121, player.Char.myChar(), 1);
			}
			else if (id == 160)
			{
				MoveEffect.SpawnFollowing(124, player.Char.myChar(), 1);
			}
			else if (id == 164 || id == 165)
			{
				MoveEffect.SpawnFollowing(126, target, 1);
			}
			else if (id == 166)
			{
				MoveEffect.SpawnFollowing(103, target, 1);
			}
		}
		
		/// <summary>
		/// Needs id at or above 168; callers test id &lt; 168 first. Example: id 170 uses row
		/// {2,2,2,2,3,3,3,3}, and tick 13 gives 13 % 8 = 5, so frame 3.
		/// </summary>
		private int GetMoveFrame(int tick)
		{
			tick %= moveFrames[id - 168].Length;
			if (id == 198 || id == 199 || id == 200 || id == 201 || id == 203 || id == 204)
			{
				return 0;
			}
			return moveFrames[id - 168][tick];
		}
		
		/// <summary>
		/// Five-step cycle on tick % 5 with a fixed frame list per id. Id 174 at tick 12 gives step
		/// 2, so frame 7. Id 178 at step 4 and every id not listed return 0.
		/// </summary>
		private int GetAttackFrame(int tick)
		{
			tick %= 5;
			if (id == 178)
			{
				switch (tick)
				{
					
					case 0: 
						return 5;
					
					case 1: 
						return 6;
					
					case 2: 
						return 7;
					
					case 3: 
						return 8;
					
				}
			}
			else if (id == 168)
			{
				switch (tick)
				{
					
					case 0: 
						return 1;
					
					case 1: 
						return 2;
					
					case 2: 
						return 3;
					
					case 3: 
						return 4;
					
					case 4: 
						return 5;
					
				}
			}
			else if (id == 179)
			{
				switch (tick)
				{
					
					case 0: 
						return 0;
					
					case 1: 
						return 2;
					
					case 2: 
						return 3;
					
					case 3: 
						return 4;
					
					case 4: 
						return 5;
					
				}
			}
			else if (id == 175)
			{
				switch (tick)
				{
					
					case 0: 
						return 0;
					
					case 1: 
						return 2;
					
					case 2: 
						return 3;
					
					case 3: 
						return 4;
					
					case 4: 
						return 5;
					
				}
			}
			else if (id == 176)
			{
				switch (tick)
				{
					
					case 0: 
						return 2;
					
					case 1: 
						return 3;
					
					case 2: 
						return 4;
					
					case 3: 
						return 5;
					
					case 4: 
						return 6;
					
				}
			}
			else if (id == 177)
			{
				switch (tick)
				{
					
					case 0: 
						return 1;
					
					case 1: 
						return 2;
					
					case 2: 
						return 3;
					
					case 3: 
						return 4;
					
					case 4: 
						return 5;
					
				}
			}
			else if (id == 174)
			{
				switch (tick)
				{
					
					case 0: 
						return 5;
					
					case 1: 
						return 6;
					
					case 2: 
						return 7;
					
					case 3: 
						return 8;
					
					case 4: 
						return 9;
					
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Skill attack aimed at a guard (guardTarget wins when both are set). A big boss plays the
		/// skill sequence, spawns the effect at its second-last entry and ends in state 2 on wrap.
		/// A small boss only advances; the effect comes from UpdateGuard.
		/// </summary>
		private void  UpdateSkillAttack()
		{
			if (stepCount == 0)
			{
				int d = 0;
				int d2 = 0;
				if (guardBoss != null)
				{
					d = guardBoss.x;
					d2 = guardBoss.y;
				}
				if (guardTarget != null)
				{
					d = guardTarget.x;
					d2 = guardTarget.y;
				}
				targetKind = skillSequence;
				facing = (x >= d)?0:1;
				if (isBig)
				{
					animIndex++;
					if (animIndex >= infos[id].FrameSequences[targetKind].Length)
					{
						animIndex = 0;
						state = 2;
						guardBoss = null;
						guardTarget = null;
						stepCount = 0;
						moveStep = 0;
					}
					if (animIndex == infos[id].FrameSequences[targetKind].Length - 2)
					{
						if (skillEffectType == 0)
						{
							int effectId;
							if (skillEffectId != - 1)
							{
								effectId = skillEffectId;
							}
							else
							{
								effectId = 59;
							}
							MoveEffect.SpawnDirected(effectId, d, d2, 1, (sbyte) (facing == 0?- 1:1));
						}
						else if (skillEffectType == 1 && skillEffectId >= 0)
						{
							EffAuto.add(skillEffectId, d, d2, 1, - 1, facing == 0?- 1:1);
						}
					}
					frame = infos[id].FrameSequences[skillSequence][animIndex];
				}
				if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
				{
					x += (d - x) / 3;
				}
				// Leaving the patrol range switches to the return phase.
				if (x > curX + infos[id].ActionType)
				{
					stepCount = 1;
				}
				if (x < curX - infos[id].ActionType)
				{
					stepCount = 1;
				}
			}
			else if (stepCount == 1)
			{
				if (infos[id].Tier != 0 && (!hasWings && !isFrozen && !isStunned))
				{
					x += (curX - x) / 4;
					y += (curY - y) / 4;
				}
				if (CRes.abs(curX - x) < 5 && CRes.abs(curY - y) < 5)
				{
					state = 2;
					animIndex = 0;
					stepCount = 0;
					moveStep = 0;
				}
			}
		}
		
		/// <summary>
		/// Scans GameScr.bosses from the end, so the most recently added match wins; null if none.
		/// </summary>
		public static Boss getBoss(int index)
		{
			for (int d = GameScr.bosses.size() - 1; d >= 0; d--)
			{
				Boss boss = GameScr.bosses.elementAt(d);
				if (boss != null && boss.index == index)
				{
					return boss;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Same backward scan, matching on level.
		/// </summary>
		public static Boss getBossByLV(int lv)
		{
			for (int d = GameScr.bosses.size() - 1; d >= 0; d--)
			{
				Boss boss = GameScr.bosses.elementAt(d);
				if (boss != null && boss.level == lv)
				{
					return boss;
				}
			}
			return null;
		}
	}
}
