/*
 * Animates two effects. WeatherEffect keeps falling particles, leaves for type 1 and snow for type
 * 3; update moves them and respawns them through Reset once they pass a line near the screen
 * bottom, and paint draws them through static sprite batches. WebEffect grows jittered line
 * branches from an origin toward nearby positions. Its update rebuilds the branches on odd frames,
 * can move the origin along the positions, and removes the web after five rebuilds, while paint
 * may reveal the links seven at a time.
 */
namespace effect {
using System;
using Auth;
using javax.microedition.lcdui;
using Library;
using Maps;
using model;
using Game3;
using screen;

public sealed class WeatherEffect : Effect
	{
		/// <summary>
		/// These batches are shared by all instances and built only once, from whatever snowImage
		/// and leafImage hold at that moment, so loadImage has to run first.
		/// </summary>
		private static SpriteBatch2 leafSprites;

		private static SpriteBatch2 snowSprites;

		private static Image snowImage;

		private static Image leafImage;

		private sbyte type;

		private int count;

		/// <summary>
		/// Coordinates are in tenths of a pixel; paint and update divide them by 10.
		/// </summary>
		private ElementVector<Point> particles = new ElementVector<Point>();
		
		public WeatherEffect(sbyte type, int count)
		{
			this.type = type;
			this.count = count;

			// update and paint handle only types 1 and 3; other types build particles that never
			// move or draw.
			switch (type)
			{
			case 1:
				// Leaf weather creates ten particles, and the field keeps that count.
				count = 10;
				this.count = count;
				if (leafSprites == null)
				{
					leafSprites = new SpriteBatch2(leafImage, 16, 10);
				}
				break;
			case 3:
				if (snowSprites == null)
				{
					snowSprites = new SpriteBatch2(snowImage, 5, 5);
				}
				break;
			}

			for (int index = 0; index < count; index++)
			{
				// X starts 20 px left of the camera and spans the screen width plus 40; Y starts
				// 20 px above the camera and spans one screen height. Both lie on a 5-px grid.
				Point point = new Point((GameScr.CameraX - 20 + CRes.RandomNext((CCanvas.ScreenWidth + 40) / 5) * 5) * 10, (GameScr.CameraY - 20 + CRes.RandomNext(CCanvas.ScreenHeight / 5) * 5) * 10);
				if (type == 3)
				{
					point.Layer = CRes.RandomNext(3);
				}
				else
				{
					point.Layer = CRes.RandomNext(4);
				}
				// Period is the animation period, 16 plus a multiple of 4. Phase is the phase within it,
				// and DriftX is the sideways drift.
				point.Period = 16 + (CRes.RandomNext(3) << 2);
				point.DriftX = CRes.RandomRange(-1, 1);
				point.Phase = CRes.RandomNext(point.Period);
				this.particles.addElement(point);
			}
		}
		
		public override void paint(mGraphics g)
		{
			g.translate(-g.TranslateX, -g.TranslateY);
			g.setClip(0, -200, CCanvas.ScreenWidth, 200 + CCanvas.ScreenHeight);
			switch (this.type)
			{
			case 1:
			{
				for (int index = 0; index < this.count; index++)
				{
					Point point = this.particles.elementAt(index);
					// Four leaf frames per period. For example, Period = 20 and Phase = 13 give frame 13 /
					// 5 = 2.
					leafSprites.a(point.Phase / (point.Period / 4), point.X / 10 - GameScr.CameraX, point.Y / 10 - GameScr.CameraY, 0, 3, g);
				}
				break;
			}
			case 3:
			{
				for (int index = 0; index < this.count; index++)
				{
					Point point;
					// Snow particles with Layer 0 are never drawn.
					if ((point = this.particles.elementAt(index)).Layer > 0)
					{
						GameScr.gI();
						if (PanelDrawer.Shared == null)
						{
							PanelDrawer.Shared = new PanelDrawer();
						}
						// Layer 2 gets no parallax shift; lower layers shift more.
						int offsetX = PanelDrawer.Shared.ScrollOffsetX * (2 - point.Layer) * 20 / 120 - GameScr.CameraX;
						// Example: ScrollOffsetX 120 shifts Layer 1 by 20 px and Layer 0 by 40 px.
						snowSprites.a(point.Layer, offsetX + point.X / 10, point.Y / 10 - GameScr.CameraY, 2, 0, g);
					}
				}
				break;
			}
			}
		}
		
		public override void update()
		{
			switch (this.type)
			{
			case 1:
				for (int index = 0; index < this.count; index++)
				{
					Point point = this.particles.elementAt(index);
					point.Y += 10;
					point.X += point.DriftX * 10;
					point.Phase++;
					if (point.Phase >= point.Period)
					{
						point.Phase = 0;
					}
					// Leaves fall 1 px per update and respawn (3 - Layer) * 40 px above the screen
					// bottom, or when more than half a screen off either side.
					if (point.Y / 10 > GameScr.CameraY + CCanvas.ScreenHeight - (3 - point.Layer) * 40 || point.X / 10 < GameScr.CameraX - CCanvas.HalfWidth || point.X / 10 > GameScr.CameraX + CCanvas.ScreenWidth + CCanvas.HalfWidth)
					{
						this.Reset(point);
					}
				}
				break;
			case 3:
			{
				for (int index = 0; index < this.count; index++)
				{
					Point point = this.particles.elementAt(index);
					// Snow falls (Layer + 1) / 2 px and drifts right (Layer + 1) / 5 px per update.
					point.Y += (point.Layer + 1) * 5;
					point.X = point.X + (point.Layer + 1 << 1);
					// Snow respawns (3 - Layer) * 30 px above the screen bottom: 30 px for Layer 2
					// and 90 px for Layer 0.
					if (point.Y / 10 > GameScr.CameraY + CCanvas.ScreenHeight - (3 - point.Layer) * 30)
					{
						this.Reset(point);
					}
					// Parallax here comes from CameraX, while paint uses
					// PanelDrawer.Shared.ScrollOffsetX. A flake more than 10 px past either side
					// wraps around by one screen width plus 20 px.
					int parallax = GameScr.CameraX * (2 - point.Layer) * 20 / 120;
					if (point.X / 10 + parallax < GameScr.CameraX - 10)
					{
						point.X += (CCanvas.ScreenWidth + 20) * 10;
					}
					if (point.X / 10 + parallax > GameScr.CameraX + CCanvas.ScreenWidth + 10)
					{
						point.X -= (CCanvas.ScreenWidth + 20) * 10;
					}
				}
				break;
			}
			}
		}
		
		/// <summary>
		/// Respawns above the view; DriftX, Phase and Period are kept.
		/// </summary>
		private void Reset(Point point)
		{
			point.X = (GameScr.CameraX - 20 + CRes.RandomNext((CCanvas.ScreenWidth + 40) / 5) * 5) * 10;
			point.Y = (GameScr.CameraY - CCanvas.HalfHeight + CRes.RandomNext(CCanvas.ScreenHeight / 5) * 5) * 10;

			if (this.type == 3)
			{
				point.Layer = CRes.RandomNext(3);
			}
			else
			{
				point.Layer = CRes.RandomNext(4);
			}
		}
		
		public static new void loadImage()
		{
			snowImage = CCanvas.loadImage("/u/tuyet.png");
			leafImage = CCanvas.loadImage("/u/cobay.png");
		}
	}

	internal class WebEffect : Effect
	{
		/// <summary>
		/// colors[0] draws every link, and colors[1] highlights tip links and takes Start's color.
		/// The array belongs to each instance, so each web keeps its own colors.
		/// </summary>
		private int[] colors = new int[]
		{
			16579837,
			11188220
		};

		/// <summary>
		/// Holds one list per position, containing the origin (branch 0 only), the segment nodes,
		/// the tip and the twigs. A node's Direction is its parent's index in the same list, and -1
		/// draws no line.
		/// </summary>
		private ElementVector<PositionInfo>[] branches;

		private ElementVector<PositionInfo> points = new ElementVector<PositionInfo>();

		private PositionInfo origin;

		private long lastShiftTime;

		private bool sequential;

		private bool limited = true;

		private int updateCount;

		private int tick;

		private int drawnCount;

		private int drawLimit = 7;

		public WebEffect()
		{
		}

		public static void Start(ElementVector<PositionInfo> positions, PositionInfo start, bool sequential, int color)
		{
			WebEffect web = new WebEffect();

			web.colors[1] = color;

			int index = 0;
			while (index < positions.size())
			{
				PositionInfo item;
				// Removes from the caller's list every non-null position 100 px or more away
				// horizontally, or 50 px or more vertically, from start; index-- rechecks the slot
				// that the next element slides into.
				if ((item = positions.elementAt(index)) != null && (CRes.abs(item.X - start.X) >= 100 || CRes.abs(item.Y - start.Y) >= 50))
				{
					positions.removeElementAt(index);
					index--;
				}

				index++;
			}

			web.Build(positions, start, true);
			Effect.ActiveEffects.addElement(web);
		}

		private void Build(ElementVector<PositionInfo> positions, PositionInfo start, bool inOrder)
		{
			// With no positions nothing is set, so origin stays null and update only re-adds the
			// web to PendingEffects.
			if (positions.size() != 0)
			{
				this.sequential = inOrder;
				// Sorts the positions by X ascending: each inner pass swaps any smaller X into
				// slot outer.
				if (!inOrder)
				{
					ElementVector<PositionInfo> list = positions;
					int size = positions.size();
					int outer = 0;
					while (outer < size - 1)
					{
						PositionInfo first = list.elementAt(outer);
						int inner = outer + 1;
						while (inner < size)
						{
							PositionInfo second = list.elementAt(inner);
							if (first.X > second.X)
							{
								list.setElementAt(first, inner);
								list.setElementAt(second, outer);
								first = second;
							}
							inner++;
						}
						outer++;
					}
				}
				this.points = positions;
				this.origin = start;
				this.branches = new ElementVector<PositionInfo>[positions.size()];

				int branch = 0;
				while (branch < this.branches.Length)
				{
					this.branches[branch] = new ElementVector<PositionInfo>();
					branch += 1;
				}
				start.Direction = -1;
				this.branches[0].addElement(start);
				int current = -1;
				int built = 0;
				while (built < positions.size())
				{
					int fromX = start.X;
					int fromY = start.Y;
					// In order, branch k starts at position k - 1 and branch 0 starts at start;
					// unordered, every branch starts at start.
					if (inOrder && current != -1)
					{
						PositionInfo previous = positions.elementAt(current);
						fromX = previous.X;
						fromY = previous.Y;
					}
					// Picks a random position whose Index is still -1 and marks it 0, so each
					// position is built once per Build; update resets Index to -1 beforehand.
					if (!inOrder)
					{
						ElementVector<PositionInfo> candidates = positions;
						int free = 0;
						int scan = 0;
						while (scan < candidates.size())
						{
							if (candidates.elementAt(scan).Index == -1)
							{
								free++;
							}
							scan++;
						}
						int picked;
						if (free != 0)
						{
							free = CRes.RandomNext(free);
							scan = 0;
							int candidate = 0;
							while (true)
							{
								if (candidate >= candidates.size())
								{
									picked = -1;
									break;
								}
								PositionInfo entry;
								if ((entry = candidates.elementAt(candidate)).Index == -1)
								{
									if (free == scan)
									{
										entry.Index = 0;
										picked = candidate;
										break;
									}
									scan++;
								}
								candidate++;
							}
						}
						else
						{
							picked = -1;
						}
						current = picked;
					}
					else
					{
						current++;
					}
					// The first node's parent is the list's last node: the origin (0) in branch 0,
					// and none (-1) elsewhere.
					int parent = this.branches[current].size() - 1;
					PositionInfo target = positions.elementAt(current);
					int heading = CRes.Atan2(target.X - fromX, -(target.Y - fromY));
					// Segment 0 sits on the from point, and segment n lies n steps out along the
					// jittered heading, until a node comes within 20 px of the target's distance.
					// Example: a target 100 px away with step 20 gives nodes at 0, 20, 40, 60 and
					// 80.
					int step = CRes.RandomNext(15) + 10;
					int segment = 0;
					while (true)
					{
						int segmentAngle = 0;
						if (segment != 0)
						{
							segmentAngle = heading - 5 + CRes.RandomNext(10);
						}
						segmentAngle = CRes.NormalizeAngle(segmentAngle);
						int offsetX = step * segment * CRes.Cos(segmentAngle) >> 10;
						int offsetY = -(step * segment * CRes.Sin(segmentAngle)) >> 10;
						PositionInfo segmentNode = new PositionInfo(fromX + offsetX, fromY + offsetY, parent++);
						this.branches[current].addElement(segmentNode);
						if (CRes.Distance(fromX, fromY, fromX + offsetX, fromY + offsetY) >= CRes.Distance(fromX, fromY, target.X, target.Y) - 20)
						{
							break;
						}
						segment++;
					}
					built++;
				}
				branch = 0;
				while (branch < this.branches.Length)
				{
					int nodeCount = this.branches[branch].size();
					PositionInfo end;
					(end = positions.elementAt(branch)).Direction = (sbyte)(this.branches[branch].size() - 1);
					end.Index = -1;
					PositionInfo tip = new PositionInfo(end.X, end.Y, (int)end.Direction);
					tip.Index = -1;
					this.branches[branch].addElement(tip);
					// Segment nodes after the first each get RandomNext(2) twigs of length 5 or
					// more, at angles from 180 on. Twigs are not branched again, because nodeCount
					// was read before they were added.
					int node = 1;
					while (node < nodeCount)
					{
						PositionInfo anchor = this.branches[branch].elementAt(node);
						int twigs = CRes.RandomNext(2);
						int twig = 0;
						while (twig < twigs)
						{
							int twigAngle = 180 + CRes.RandomNext(180);
							int length = 5 + CRes.RandomNext(10);
							int twigX = length * CRes.Cos(CRes.NormalizeAngle(twigAngle)) >> 10;
							int twigY = -(length * CRes.Sin(CRes.NormalizeAngle(twigAngle))) >> 10;
							PositionInfo leaf = new PositionInfo(anchor.X + twigX, anchor.Y + twigY, node);
							leaf.Index = 0;
							this.branches[branch].addElement(leaf);
							twig++;
						}
						node++;
					}
					branch++;
				}
			}
		}

		public override void update()
		{
			if (this.origin == null)
			{
				Effect.PendingEffects.addElement(this);
				return;
			}
			try
			{
				// On odd CCanvas.nRun values every Direction and Index is reset, so Build sees all
				// positions as free and draws fresh jitter.
				if (CCanvas.nRun % 2 == 1)
				{
					this.origin.Direction = -1;
					this.origin.Index = -1;

					int index = 0;
					while (index < this.points.size())
					{
						PositionInfo point = this.points.elementAt(index);
						point.Index = -1;
						point.Direction = -1;
						index++;
					}
					// In sequential limited mode, once the time value (DateTime ticks / 100000)
					// runs more than 30 past lastShiftTime, the first position becomes the origin
					// and leaves the list, so the web moves along the chain.
					if (this.sequential && this.limited && this.points.size() > 1 && (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L) / 10L - this.lastShiftTime > 30L)
					{
						this.lastShiftTime = (int)((DateTime.Now.Ticks - 621355968000000000L) / 10000L) / 10L;
						this.origin = this.points.elementAt(0);
						this.points.removeElementAt(0);
					}
					this.Build(this.points, this.origin, this.sequential);
					// updateCount is tested before it rises, so removal comes on the fifth rebuild
					// here, with drawLimit set back to 7.
					if (this.updateCount > 3)
					{
						this.drawLimit = 7;
						Effect.ActiveEffects.removeElement(this);
					}
					this.updateCount++;
				}
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		public override void paint(mGraphics g)
		{
			this.drawnCount = 0;
			this.tick++;
			if (this.tick >= 12)
			{
				this.tick = 0;
			}
			if (this.branches != null)
			{
				for (int branch = 0; branch < this.branches.Length; branch++)
				{
					for (int index = 0; index < this.branches[branch].size(); index++)
					{
						PositionInfo node = this.branches[branch].elementAt(index);
						if (node.Direction >= 0 && node.Direction < this.branches[branch].size())
						{
							PositionInfo parent = this.branches[branch].elementAt(node.Direction);
							if (CCanvas.IsPointInView(node.X, node.Y) && CCanvas.IsPointInView(parent.X, parent.Y))
							{
								g.setColor(this.colors[0]);
								g.drawLine(node.X, node.Y, parent.X, parent.Y);
								if (node.Index == -1)
								{
									g.setColor(this.colors[1]);
									g.drawLine(node.X - 1, node.Y, parent.X - 1, parent.Y);
									if (this.sequential && this.limited)
									{
										g.drawLine(node.X + 1, node.Y, parent.X + 1, parent.Y);
									}
								}
							}
							// Each linked node counts toward drawLimit, whether in view or not.
							// Reaching the limit ends this paint and raises the limit by 7, so
							// each frame reveals seven more links.
							if (this.sequential && this.limited)
							{
								this.drawnCount++;
								if (this.drawnCount >= this.drawLimit)
								{
									this.drawLimit += 7;
									return;
								}
							}
						}
					}
					// Reached only when the whole branch was drawn; cycles that position's State
					// through 0 to 11.
					PositionInfo point = this.points.elementAt(branch);
					point.State = (sbyte)(point.State + 1);
					if (point.State >= 12)
					{
						point.State = 0;
					}
				}
			}
		}
	}
}
