/*
 * Draws one full frame of the game screen, painting from back to front so that whatever is drawn
 * later lands on top. While a map is loading, only a loading screen is drawn. Otherwise the world
 * layers are painted under a camera translation: background, map tiles, bosses, NPCs, exit arrows,
 * characters, labels, items and effects. The translation is then cleared and the heads-up display,
 * open panels and dialogs are drawn in screen coordinates. The chat and message overlays come
 * last. Most per-frame state is read from this class's fields and from CCanvas, and the only
 * writes are to a few flags and soft-key positions.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Library;
using model;
using effect;
using Maps;
using player;
using Game3;
using Char = player.Char;
#endregion

namespace screen {
    public sealed partial class GameScr : CScreen , model.IActionListener , Auth.IChatListener {
        /// <summary>
        /// Paints back to front, with no depth sorting, so moving a call earlier or later changes
        /// what covers what. Most layers are loops over shared vectors that are read by index on
        /// every frame.
        /// </summary>
        public override void paint(mGraphics g) {
        // While the map loads, the screen is filled with colour 0, the loading text is centred 20
        // px below the middle with the spinner above it, and the method returns before any world
        // or HUD drawing.
        if (Char.isLoadingMap){
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			mFont.Tahoma7BYellow.drawString(g, CString.bH, CCanvas.HalfWidth, CCanvas.HalfHeight + 20, 2);
			CCanvas.DrawLoadingIcon(CCanvas.HalfWidth, CCanvas.HalfHeight, g, false);
			return;
		}
		// The background is drawn before the camera translation, so it stays fixed on screen while
		// the world layers scroll.
		CCanvas.DrawBackground(g);
		// From here on, world coordinates are shifted by the camera, so an object at world x =
		// CameraX + 10 lands 10 px from the left edge.
		g.translate(-CameraX, -CameraY);
		// PendingTasksB runs before the tile map, so whatever it draws appears behind the tiles.
		for (int i = 0; i < PendingTasksB.size(); i++){
			PendingTasksB.elementAt(i).a(g);
		}
		// PendingTasksC runs after the tiles and before any entity, so its output sits between the
		// map and the bosses.
		Maps.TileMap.paint(g);
		for (int i = 0; i < PendingTasksC.size(); i++){
			PendingTasksC.elementAt(i).a(g);
		}
		for (int i = 0; i < bosses.size(); i++){
			((Boss) bosses.elementAt(i)).paint(g);
		}
		// Only summons whose IsInZone returns true are drawn.
		for (int i = 0; i < Maps.Boss.summons.size(); i++){
			HitZone zone;
			if ((zone = (Maps.Boss.summons.elementAt(i))).IsInZone())
            {
				// Extent << 5 is Extent * 32 and selects a 32x32 frame in a vertical strip, so
				// Extent 2 reads the source rows 64 to 95.
				g.drawRegion(bQ_Renamed_Field, 0, zone.Extent << 5, 32, 32, 0, zone.X, zone.Y, 33);
			}
		}
		// Each range uses Min as its x and Max as its y when it is drawn.
		for (int i = 0; i < Parties.size(); i++){
			player.NamedRange entry;
			player.NamedRange range = entry = Parties.elementAt(i);
			// Visible means Min lies within [CameraX, CameraX + ScreenWidth] and Max lies within
			// [CameraY, CameraY + ScreenHeight + 30]. The extra 30 px keeps entries just below the
			// bottom edge on screen, and their label is drawn 32 px above the point.
			if (entry.Min < CameraX ? false : range.Min <= CameraX + ScreenWidth && (range.Max >= CameraY && !(range.Max > CameraY + ScreenHeight + 30))){
				mFont.Tahoma7Yellow.drawString(g, range.Label, (int) range.Min, range.Max - 32, 2, mFont.Tahoma7Grey);
                BigImage.Draw(g, 1180, range.Min, range.Max, 0, 33);
				// The second image shows for only one frame each time Enabled is set, because the
				// flag is cleared as soon as it has been drawn.
				if (range.Enabled)
                {
                    BigImage.Draw(g, 288, range.Min, range.Max, 0, 33);
					range.Enabled = false;
				}
			}
		}
		for (int i = 0; i < npcVector.size(); i++){
			npcVector.elementAt(i).paint(g);
		}
		// Each exit gets one animated arrow, pushed outward by frameIndex. The case depends on
		// which edge of the map the exit sits near.
		for (int i = 0; i < Maps.TileMap.chuyenMaps.size(); i++){
			Maps.ChuyenMapInfo exitInfo;
			Maps.ChuyenMapInfo chuyenMapInfo = exitInfo = Maps.TileMap.chuyenMaps.elementAt(i);
			// An exit with a nonzero Top that ends more than 24 px above the map bottom is treated
			// as a side exit. An exit entirely in the left half points from its right edge, and
			// one entirely in the right half points from its left edge. For example, with rWidth
			// 960 and Right 48, the arrow starts at x 60. A side exit that straddles the middle
			// draws no arrow.
			if (exitInfo.Top != 0 && chuyenMapInfo.Bottom < Maps.TileMap.rHeight - 24){
                if (chuyenMapInfo.Right <= Maps.TileMap.rWidth / 2){
					// Pointer screens raise the side arrow 20 px higher, to Bottom - 32 instead of
					// Bottom - 12.
					if (!CCanvas.HasPointerEvents){
                        BigImage.Draw(g, 1213, chuyenMapInfo.Right + 12 + frameIndex, chuyenMapInfo.Bottom - 12, 2, Auth.AnchorFlags.g);
					} else{
                        BigImage.Draw(g, 1213, chuyenMapInfo.Right + 12 + frameIndex, chuyenMapInfo.Bottom - 32, 2, Auth.AnchorFlags.g);
					}
                } else if (chuyenMapInfo.Left >= Maps.TileMap.rWidth / 2){
					if (!CCanvas.HasPointerEvents){
                        BigImage.Draw(g, 1213, chuyenMapInfo.Left - 12 - frameIndex, chuyenMapInfo.Bottom - 12, 0, Auth.AnchorFlags.g);
					} else{
                        BigImage.Draw(g, 1213, chuyenMapInfo.Left - 12 - frameIndex, chuyenMapInfo.Bottom - 32, 0, Auth.AnchorFlags.g);
					}
				}
			} else if (chuyenMapInfo.Bottom <= Maps.TileMap.rHeight / 2){
				int nx = chuyenMapInfo.Left + (chuyenMapInfo.Right - chuyenMapInfo.Left) / 2;
				int ny = chuyenMapInfo.Top + (chuyenMapInfo.Bottom - chuyenMapInfo.Top) / 2 + frameIndex;
				if (CCanvas.HasPointerEvents){
					ny = chuyenMapInfo.Bottom + (chuyenMapInfo.Bottom - chuyenMapInfo.Top) + frameIndex + 10;
				}
                BigImage.Draw(g, 1213, nx, ny, 6, Auth.AnchorFlags.g);
            } else if (chuyenMapInfo.Top >= Maps.TileMap.rHeight / 2)
            {
                BigImage.Draw(g, 1213, chuyenMapInfo.Left + (chuyenMapInfo.Right - chuyenMapInfo.Left) / 2, chuyenMapInfo.Top - 12 - frameIndex, 4, Auth.AnchorFlags.g);
			}
		}
		// The clip is given in translated coordinates and extends 200 px above the origin, so
		// sprites that rise above y 0 are not cut off.
		g.setClip(0, -200, CCanvas.ScreenWidth - g.TranslateX, 200 + CCanvas.ScreenHeight - g.TranslateY);
		CCanvas.GetInstance().DrawEffects(g);
		// If reading an element throws, character stays null and that slot is skipped for this
		// frame instead of ending the paint.
		for (int i = 0; i < charVector.size(); i++){
			Char character = null;
			try{
				character = charVector.elementAt(i);
			} catch (Exception ex){
			}
			if (character != null){
				// On map 111, only the first 20 characters get the full paint. Every later one is
				// drawn with c2.
				if (Maps.TileMap.mapID == 111 && i > 19){
					character.c2(g);
                }
				else{
					character.paint(g);
				}
			}
		}
		for (int i = 0; i < BagItems.size(); i++){
			model.PartyMember member;
			model.PartyMember current = member = BagItems.elementAt(i);
			// The local player is skipped here because it is painted later, above every other
			// character.
			if (member.Character != null && current.Character != Char.myChar()){
				current.Character.b(g);
			}
		}
		mGraphics textGraphics = g;
		// There are five fixed label slots, and labelState -1 marks an empty one. Labels outside
		// the view are not drawn.
		for (int i = 0; i < 5; i++){
			if (labelState[i] != -1 && CCanvas.IsPointInView(labelX[i], labelY[i])){
				// labelColors picks the font for each label. Codes 4 and 7 draw a fixed image
				// instead of the text, and any code not listed here draws nothing.
				if (labelColors[i] == 0){
					mFont.NumberRed.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2);
				} else if (labelColors[i] == 1){
					mFont.NumberYellow.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2);
				} else if (labelColors[i] == 2){
					mFont.NumberGreen.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2);
				} else if (labelColors[i] == 3){
					mFont.Tahoma7BYellow.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2, mFont.Tahoma7);
				} else if (labelColors[i] == 8){
					mFont.Tahoma7BWhite.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2, mFont.Tahoma7);
				} else if (labelColors[i] == 4){
                    BigImage.Draw(textGraphics, 1062, labelX[i], labelY[i], 0, 3);
				} else if (labelColors[i] == 5){
					mFont.NumberOrange.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2);
				} else if (labelColors[i] == 6){
					mFont.Tahoma7Yellow.drawString(textGraphics, labels[i], labelX[i], labelY[i], 2, mFont.Tahoma7Red);
				} else if (labelColors[i] == 7){
                    BigImage.Draw(textGraphics, 655, labelX[i], labelY[i], 0, 3);
				}
			}
		}
		mGraphics markerGraphics = g;
		// Current and Max are used as the x and y of the marker.
		for (int i = 0; i < floatTexts.size(); i++){
			BuffInfo info = floatTexts.elementAt(i);
			// The marker alternates between two images, showing the first for 8 of every 10 frames
			// and the second for 2.
			if (CCanvas.nRun % 10 < 8){
                BigImage.Draw(markerGraphics, 1292, info.Current, info.Max, 0, 3);
			} else{
                BigImage.Draw(markerGraphics, 1291, info.Current, info.Max, 0, 3);
			}
		}
		mGraphics effectGraphics = g;
		// There are two effect slots, and effectState -1 means a slot is unused. dN2 chooses the
		// frame from ff.
		for (int i = 0; i < 2; i++){
			if (effectState[i] != -1){
				// An effectValue of 1 draws the frame as is. Any other value draws the whole image
				// through drawRegion with transform 2.
				if (effectValue[i] == 1){
					effectGraphics.drawImage(ff[(int) dN2[i]], effectX[i], effectY[i], 3);
				} else{
					effectGraphics.drawRegion(ff[(int) dN2[i]], 0, 0, mGraphics.getWidth(ff[(int) dN2[i]]), mGraphics.getHeight(ff[(int) dN2[i]]), 2, effectX[i], effectY[i], 3);
				}
			}
		}
		// The local player is drawn after all other characters and party members, so it is never
		// covered by them.
		player.Char.myChar().paint(g);
        if (player.Char.myChar().maAm)
        {
			if (MaImage != null){
				g.drawImage(MaImage, player.Char.myChar().x, player.Char.myChar().y - 60, 3);
			}
			// Entries of -1 are not drawn but keep their slot, so the visible marks stay at fixed
			// positions.
			for (int i = 0; i < MagicCodeBuffer.Length; i++){
				if (MagicCodeBuffer[i] != -1){
					// Codes 0, 1 and 2 map to transforms 2, 6 and 0, and any other code falls back
					// to 0.
					sbyte transform = 0;
					if (MagicCodeBuffer[i] == 0){
						transform = 2;
					} else if (MagicCodeBuffer[i] == 1){
						transform = 6;
					} else if (MagicCodeBuffer[i] == 2){
						transform = 0;
					}
                    // The row is centred on the player with a 10 px pitch. For a buffer of length
                    // 4, (4 - 1) * 10 / 2 = 15, so the offsets are -15, -5, 5 and 15.
                    BigImage.Draw(g, 989, player.Char.myChar().x + i * 10 - (MagicCodeBuffer.Length - 1) * 10 / 2, player.Char.myChar().y - 40, transform, 3);
				}
			}
		}
		for (int i = 0; i < itemRoiVector.size(); i++){
			ItemRoi itemRoi;
			// When state is zero or below, it is added to y as an animation offset. When state is
			// positive, the item is drawn at rest.
			if ((itemRoi = itemRoiVector.elementAt(i)).state <= 0)
            {
                BigImage.Draw(g, itemRoi.info.idBigImg, itemRoi.x, itemRoi.y + (int) itemRoi.state, 0, 33);
			} else
            {
                BigImage.Draw(g, itemRoi.info.idBigImg, itemRoi.x, itemRoi.y, 0, 33);
			}
			// The extra marker 20 px above an item appears only for the item the player has
			// targeted, and only while that item's state is not 2.
			if (player.Char.myChar().actItemRoi != null && player.Char.myChar().actItemRoi.Equals(itemRoi) && itemRoi.state != 2){
                BigImage.Draw(g, 988, itemRoi.x, itemRoi.y - 20, 0, 3);
			}
		}
		for (int i = 0; i < FxList.size(); i++){
			FxList.elementAt(i).Draw(g);
		}
		// The map overlay is drawn after items and effects, so overlay tiles can cover them.
		Maps.TileMap.PaintOverlay(g);
		for (int i = 0; i < effect.Effect.ActiveEffects.size(); i++){
			effect.Effect.ActiveEffects.elementAt(i).paint(g);
		}
		for (int i = 0; i < PendingTasksA.size(); i++){
			PendingTasksA.elementAt(i).a(g);
		}
		// In low-graphics mode these effects are skipped entirely.
		if (!CCanvas.IsLowGraphics){
			for (int i = 0; i < effect.Effect.BackgroundEffects.size(); i++){
				effect.Effect.BackgroundEffects.elementAt(i).paint(g);
			}
		}
		// An exception anywhere in the guidance block is caught, so the arrow is simply missing
		// for that frame.
		try{
			sbyte typeNpcFocus;
			// The returned code is an NPC info id to guide toward, and -1 means there is nothing
			// to guide to.
			if ((typeNpcFocus = GetNextStepCodeSafe()) != -1)
            {
				player.NonPlayerCharacter npc = null;
				for (int i = 0; i < npcVector.size(); i++){
					player.NonPlayerCharacter candidate;
					// Among NPCs with that id, the one horizontally closest to the player is
					// chosen. Because the comparison is strict, the earlier one in npcVector wins
					// a tie.
					if ((candidate = npcVector.elementAt(i)).myInfo.id == typeNpcFocus){
						if (npc == null){
							npc = candidate;
						} else if (CRes.abs(candidate.x - Char.myChar().x) < CRes.abs(npc.x - Char.myChar().x)){
							npc = candidate;
						}
					}
				}
				// No arrow is drawn for an NPC in state 15. An NPC exactly on a camera edge counts
				// as off screen.
				if (npc != null && npc.state != 15){
					if (npc.x <= CameraX || npc.x >= CameraX + ScreenWidth || npc.y <= CameraY || npc.y >= CameraY + ScreenHeight){
						// The arrow blinks, showing on 5 of every 10 frames.
						if (CCanvas.nRun % 10 >= 5){
							int dx = npc.x - Char.myChar().x;
							int dy = npc.y - Char.myChar().y;
							int nx = 0;
							int ny = 0;
							sbyte arrowTransform = 0;
							// The sign of dx and dy picks a quadrant, and the larger of |dx| and
							// |dy| picks the edge. For example, dx = 100 and dy = -30 places the
							// arrow on the right edge at ScreenWidth - 10 with transform 0. dx =
							// 20 and dy = -90 places it at the top centre, y 10, with transform 6.
							if (dx > 0 && dy >= 0){
								if (CRes.abs(dx) >= CRes.abs(dy))
                                {
                                    nx = ScreenWidth - 10;
                                    ny = ScreenHeight / 2 + 30;
									// On pointer screens, side arrows sit 20 px higher, at
									// mid-height + 10 instead of + 30.
									if (CCanvas.HasPointerEvents){
                                        ny = ScreenHeight / 2 + 10;
									}
									arrowTransform = 0;
                                } else
                                {
                                    nx = ScreenWidth / 2;
                                    ny = ScreenHeight - 10;
                                    arrowTransform = 5;
								}
							} else if (dx >= 0 && dy < 0){
								if (CRes.abs(dx) >= CRes.abs(dy))
                                {
                                    nx = ScreenWidth - 10;
                                    ny = ScreenHeight / 2 + 30;
									if (CCanvas.HasPointerEvents){
                                        ny = ScreenHeight / 2 + 10;
									}
									arrowTransform = 0;
                                } else
                                {
                                    nx = ScreenWidth / 2;
                                    ny = 10;
                                    arrowTransform = 6;
								}
							}
							if (dx < 0 && dy >= 0){
								if (CRes.abs(dx) >= CRes.abs(dy))
                                {
                                    nx = 10;
                                    ny = ScreenHeight / 2 + 30;
									if (CCanvas.HasPointerEvents){
                                        ny = ScreenHeight / 2 + 10;
									}
									arrowTransform = 3;
                                } else
                                {
                                    nx = ScreenWidth / 2;
                                    ny = ScreenHeight - 10;
                                    arrowTransform = 5;
								}
							} else if (dx <= 0 && dy < 0){
								if (CRes.abs(dx) >= CRes.abs(dy))
                                {
                                    nx = 10;
                                    ny = ScreenHeight / 2 + 30;
									if (CCanvas.HasPointerEvents){
                                        ny = ScreenHeight / 2 + 10;
									}
									arrowTransform = 3;
                                } else
                                {
                                    nx = ScreenWidth / 2;
                                    ny = 10;
                                    arrowTransform = 6;
								}
							}
							ApplyCameraClip(g);
                            BigImage.Draw(g, 992, nx, ny, arrowTransform, Auth.AnchorFlags.g);
						}
					}
				}
			}
		} catch (Exception ex2){
		}
		// This is the pointer-screen HUD: a segmented experience strip, HP and MP bars, the level
		// and an experience percentage.
		if (CCanvas.HasPointerEvents){
			ApplyCameraClip(g);
			LayoutSidePanel();
			// The bar length is proportional to the current value. For example, hp 150 of hpmax
			// 300 with layoutLeftX 80 gives 40 px. The MP bar is scaled to layoutPadding instead.
			int hpWidth = Char.myChar().hp * layoutLeftX / Char.myChar().hpmax;
			int mpWidth = Char.myChar().mp * layoutPadding / Char.myChar().mpmax;
			// The product is taken in long so that large experience values do not overflow int.
			// exps, indexed by level, is the full bar's worth of experience.
			int expWidth = (int) (Char.myChar().F * (long) layoutRightX / (long) exps[(int) Char.myChar().level]);
			// An HP value above its maximum empties the bar instead of drawing it past its frame.
			if (hpWidth > layoutLeftX){
				hpWidth = 0;
			}
			g.setColor(-10585344);
			g.fillRect(0, layoutTopY - 10, layoutRightX, 3);
			g.setColor(-10427136);
			g.fillRect(0, layoutTopY - 10, expWidth, 3);
			g.setColor(-9756672);
			g.fillRect(0, layoutTopY - 10, layoutRightX, 1);
			g.fillRect(0, layoutTopY - 7, layoutRightX, 1);
			// Ten tick marks split the experience strip, placed 1 px left of each multiple of
			// layoutRightX / 10.
			for (int j = 0; j < 10; j++){
				g.fillRect(j * layoutRightX / 10 - 1, layoutTopY - 10, 1, 3);
			}
			g.setColor(-1769452);
			g.drawImage(dT, layoutHeight - 1, layoutTopY, 0);
			g.fillRect(layoutHeight, layoutTopY, hpWidth, 9);
			g.setColor(-16755227);
			g.drawImage(dT, layoutHeight - 28, layoutTopY + 13, 0);
			g.fillRect(layoutHeight, layoutTopY + 16, mpWidth, 7);
			g.drawImage(TopBarImage, 0, layoutTopY - 7, 0);
			mFont.NumberWhite.drawString(g, string.Concat(Char.myChar().hp), layoutHeight + layoutLeftX / 2 - 30, layoutTopY + 1, 0);
			mFont.NumberWhite.drawString(g, string.Concat(Char.myChar().mp), layoutHeight + layoutLeftX / 2 - 30, layoutTopY + 15, 0);
			mFont.Tahoma8BBold.drawString(g, string.Concat(Char.myChar().level), layoutHeight - 27, layoutTopY + 1, 2);
			// The value is worked out in hundredths of a percent. When i is positive, i is used in
			// place of F and a minus sign is added. For example, F 1234 with exps 5000 gives 1234
			// * 10000 / 5000 = 2468, shown as 24.68%.
			long expPercent = ((Char.myChar().i > 0L) ? Char.myChar().i : Char.myChar().F) * 10000L / (long) exps[(int) Char.myChar().level];
			// mpWidth is reused here to hold the two decimal digits, which are zero-padded so that
			// 5 prints as 05.
			mpWidth = (int) (expPercent % 100L);
            mFont.Tahoma7White.drawString(g,
                ((Char.myChar().i > 0L) ? "-" + (expPercent / 100L) : string.Concat((expPercent / 100L))) + "." + ((mpWidth < 10) ? "0" + mpWidth : string.Concat((mpWidth))) + "%", layoutHeight - 27,
                layoutTopY + 13, 2);
		}
		// When maAm is set, everything from here down to the soft-key layout is skipped, leaving
		// only the magic-code overlay, base.paint and the final overlays.
		if (!Char.myChar().maAm){
			DrawPlayerInfo(g);
			ApplyCameraClip(g);
			DrawBuffIcons(g);
			ApplyCameraClip(g);
			Maps.TileMap.paintMiniMap(g);
			// This undoes every translation still in effect, so the rest of the HUD uses plain
			// screen coordinates.
			g.translate(-g.TranslateX, -g.TranslateY);
			// Large pointer screens get the bottom bar drawn by UiPainter. Every other screen gets
			// a hand-drawn bar of one-pixel stripes at fixed offsets from ChatBoxY, clipped to 100
			// px starting 4 px above it.
			if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen){
				Auth.UiPainter.DrawBottomBar(g);
			} else{
				g.setClip(0, ChatBoxY - 4, CCanvas.ScreenWidth, 100);
				g.setColor(3612190);
				g.fillRect(layoutHeight - 44, layoutTopY, 19, 19);
				g.setColor(265220);
				g.fillRect(cornerWidthLeft, ChatBoxY + 35, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 33, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 30, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 28, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 26, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 12, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 24, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 18, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 16, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 2, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 4, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 6, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 14, cornerRightX, 1);
				g.setColor(12562018);
				g.fillRect(cornerWidthLeft, ChatBoxY + 5, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 17, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 34, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 29, cornerRightX, 1);
				g.setColor(14667167);
				g.fillRect(cornerWidthLeft, ChatBoxY + 3, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 15, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 27, cornerRightX, 1);
				g.setColor(3355443);
				g.fillRect(cornerWidthLeft, ChatBoxY + 7, cornerRightX, 5);
				g.fillRect(cornerWidthLeft, ChatBoxY + 19, cornerRightX, 5);
				g.fillRect(cornerWidthLeft, ChatBoxY + 31, cornerRightX, 2);
				g.setColor(12281361);
				g.fillRect(cornerWidthLeft, ChatBoxY + 25, cornerRightX, 1);
				g.fillRect(cornerWidthLeft, ChatBoxY + 13, cornerRightX, 1);
				g.drawImage(cornerImages[0], 0, ChatBoxY + 2, 0);
				g.drawImage(cornerImages[1], ChatBoxWidth, ChatBoxY - 4, 24);
				int barWidth;
				// As on pointer screens, a value above its maximum draws an empty bar. Here both
				// HP and MP scale to layoutLeftX.
				if ((barWidth = Char.myChar().hp * layoutLeftX / Char.myChar().hpmax) > layoutLeftX){
					barWidth = 0;
				}
				g.setColor(7798784);
				g.fillRect(layoutHeight, layoutTopY, barWidth, 2);
				g.setColor(13369344);
				g.fillRect(layoutHeight, layoutTopY + 1, barWidth, 4);
				if ((barWidth = Char.myChar().mp * layoutLeftX / Char.myChar().mpmax) > layoutLeftX){
					barWidth = 0;
				}
				g.setColor(4488);
				g.fillRect(layoutHeight, layoutTopY + 12, barWidth, 2);
				g.setColor(4573);
				g.fillRect(layoutHeight, layoutTopY + 14, barWidth, layoutGap - 2);
				// The experience line uses F only, even when i drives the percentage below. It
				// starts at x 46 and is two pixels tall.
				int expWidth = (int) (Char.myChar().F * (long) layoutRightX / (long) exps[(int) Char.myChar().level]);
				g.setColor(94373);
				g.fillRect(46, ChatBoxY + 31, expWidth, 1);
				g.setColor(65535);
				g.fillRect(46, ChatBoxY + 32, expWidth, 1);
				mFont.NumberYellow.drawString(g, string.Concat(Char.myChar().level), 28, ChatBoxY + 9, 2);
				// This uses the same hundredths-of-a-percent rule as the pointer HUD: i with a
				// leading minus sign when it is positive, otherwise F.
				long expPercent;
				if (Char.myChar().i > 0L){
					expPercent = Char.myChar().i * 10000L / (long) exps[(int) Char.myChar().level];
				} else{
					expPercent = Char.myChar().F * 10000L / (long) exps[(int) Char.myChar().level];
				}
				int fraction = (int) (expPercent % 100L);
	            mFont.Tahoma7White.drawString(g, (Char.myChar().i > 0L ? "-" + (expPercent / 100L) : string.Concat((expPercent / 100L))) + "." + ((fraction < 10) ? "0" + fraction : string.Concat((fraction))) + "%", 24, ChatBoxY + 23, 2);
				mFont.NumberGreen.drawString(g, string.Concat(nHP), ChatBoxWidth - 11, ChatBoxY + 6, 2);
				mFont.NumberGreen.drawString(g, string.Concat(nMP), ChatBoxWidth - 11, ChatBoxY + 18, 2);
				mFont.NumberWhite.drawString(g, string.Concat(Char.myChar().hp), layoutHeight + layoutLeftX / 2, ChatBoxY + 6, 2);
				mFont.NumberWhite.drawString(g, string.Concat(Char.myChar().mp), layoutHeight + layoutLeftX / 2, ChatBoxY + 18, 2);
				// The active skill icon is drawn only when the player has at least one skill and
				// one of them is selected.
				if (Char.myChar().myActSkills.size() > 0 && Char.myChar().actSkill != null){
					Char.myChar().actSkill.paint(cornerWidthLeft - 28, layoutTopY + 7, g);
				}
				g.setColor(9463099);
				g.fillRect(0, ChatBoxY + 35, CCanvas.ScreenWidth, 1);
			}
		// Pointer screens always show the skill bar, whatever SkillBarVisible was before this
		// frame.
		if (CCanvas.HasPointerEvents){
			SkillBarVisible = true;
		}
		ApplyCameraClip(g);
		PaintSkillBar(g);
		ApplyCameraClip(g);
		// Overlay effects get the full screen as their clip, so they can draw across HUD areas.
		g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
		for (int i = 0; i < effect.Effect.OverlayEffects.size(); i++){
			effect.Effect.OverlayEffects.elementAt(i).paint(g);
		}
		ApplyCameraClip(g);
		// With the character panel open, tab 0 adds the bag panel and tab 3 adds a scrolling stats
		// popup. Skill detail, character info, equipment and stats are painted for every tab.
		if (IsCharPanelOpen){
			if (TabIndex == 0){
				DrawBagPanel(g, CString.ck);
			}
			DrawSkillDetail(g);
			PaintCharacterInfo(g);
			if (TabIndex == 3){
				ApplyCameraClip(g);
				Auth.UiPainter.DrawFrame((int) PopupX, (int) PopupY, (int) PopupWidth, (int) PopupHeight, g);
				// At FocusDepth 1, the list area is filled dark and outlined in white. Otherwise
				// it is only outlined in a different colour.
				if (FocusDepth == 1){
					g.setColor(Auth.UiPainter.DarkPanelColor);
					g.fillRect(PopupX + 7, PopupY + 32, PopupWidth - 14, PopupHeight - 40);
					g.setColor(16777215);
				} else{
					g.setColor(10249521);
				}
				g.drawRect(PopupX + 7, PopupY + 32, PopupWidth - 14, PopupHeight - 40);
				DrawButtonLabel(g, CString.ck[TabIndex], true);
				ContentX = (int) (PopupX + 17);
				ContentY = (int) (PopupY + 34);
				// Scroller.SetWindow runs before cH_Renamed_Field is set below, so a change in row count
				// between pages reaches the scroller one frame later. Rows are 12 px apart,
				// matching the lineY += 12 steps.
				Scroller.SetWindow(ScrollItemCount, 12, (int) PopupX, (int) (PopupY + 35), (int) PopupWidth, (int) (PopupHeight - 44), true, 1);
				Scroller.ApplyClip(g);
				// ActionCode 0 lists 19 rows and ActionCode 1 lists 20, and each value matches the
				// number of lines its branch draws. If the player is null, the count is still set
				// but nothing is drawn.
				if (ActionCode == 0){
					ScrollItemCount = 19;
					int lineY;
                    if (CurrentPlayer != null)
                    {
                        mFont.Tahoma7BWhite.drawString(g, CString.dK[0] + CurrentPlayer.name, ContentX, lineY = ContentY, 0);
                        string text = string.Concat(CString.dK[1], CurrentPlayer.hchien);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[2], CurrentPlayer.level);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = CString.dK[3] + CurrentPlayer.mInfo.clazz;
                        lineY += 12;
                        mFont.Tahoma7Blue1.drawString(g, text, ContentX, lineY, 0);
                        text = CString.dK[4] + CString.school[(int)CurrentPlayer.School];
                        lineY += 12;
                        mFont.Tahoma7Blue1.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[5], CurrentPlayer.hp, "/", CurrentPlayer.hpmax);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[6], CurrentPlayer.mp, "/", CurrentPlayer.mpmax);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[7], CurrentPlayer.Speed);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        // Attack is shown as a range from 90% up to the full value, using integer
                        // division. For example, 250 gives 250 - 25, shown as 225-250.
                        text = string.Concat(CString.dK[8], CurrentPlayer.tanCong - CurrentPlayer.tanCong / 10, "-", CurrentPlayer.tanCong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[9], CurrentPlayer.hoaChong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[10], CurrentPlayer.bangChong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[11], CurrentPlayer.phongChong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[12], CurrentPlayer.giamThuong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[13], CurrentPlayer.chinhXac);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[14], CurrentPlayer.knNe);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[15], CurrentPlayer.crit);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[16], CurrentPlayer.phanDon);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[17], CurrentPlayer.cuongKhac);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dK[18], CurrentPlayer.haKhac);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                    }
				} else if (ActionCode == 1){
					ScrollItemCount = 20;
					int lineY;
                    if (CurrentPlayer != null)
                    {
                        // An empty giaToc string is replaced by CString.dl in the heading.
                        mFont.Tahoma7BWhite.drawString(g, CString.dN[15] + (CurrentPlayer.giaToc.Equals("") ? CString.dl : CurrentPlayer.giaToc), ContentX, lineY = ContentY, 0);
                        string text = string.Concat(CString.dN[0], CurrentPlayer.diemHoatDong);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        // nvNgay is always shown against a fixed total of 20.
                        text = string.Concat(CString.dN[11], CurrentPlayer.nvNgay, "/20");
                        lineY += 12;
                        mFont.Tahoma7Blue1.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[12], CurrentPlayer.taThuCon, CString.dL);
                        lineY += 12;
                        mFont.Tahoma7Blue1.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[16], CurrentPlayer.vaoHangCon, CString.dL);
                        lineY += 12;
                        mFont.Tahoma7Blue1.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[13], CurrentPlayer.W);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[14], CurrentPlayer.X);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[18], CurrentPlayer.Y, CString.dL);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[19], CurrentPlayer.Z, CString.dL);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[17], CurrentPlayer.T);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[1], CurrentPlayer.K);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[2], CurrentPlayer.M);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[3], CurrentPlayer.O);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[4], CurrentPlayer.Q);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[5], CurrentPlayer.S);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[6], CurrentPlayer.J);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[7], CurrentPlayer.L);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[8], CurrentPlayer.N);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[9], CurrentPlayer.P);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                        text = string.Concat(CString.dN[10], CurrentPlayer.R);
                        lineY += 12;
                        mFont.Tahoma7White.drawString(g, text, ContentX, lineY, 0);
                    }
				}
				// The cursor marks row CursorRow 12 px per row. For example, row 3 sits at
				// ContentY + 38. For ActionCode values other than 0 and 1 it is drawn even when no
				// player is loaded.
				if (FocusDepth == 1 && CursorRow >= 0 && (CurrentPlayer != null || (ActionCode != 0 && ActionCode != 1))){
                    BigImage.Draw(g, 942, ContentX - 8, ContentY + 2 + CursorRow * 12, 0, Auth.AnchorFlags.b);
				}
			}
			PaintEquipment(g);
			PaintStats(g);
		} else if (HasBlockingDialog()){
			if (cW_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cF, BagTabOneItems);
				} else if (TabIndex == 1){
					DrawShopPanel(g, CString.cF, EquipmentShopItems);
				} else if (TabIndex == 2){
					DrawShopPanel(g, CString.cF, JewelShopItems);
				} else if (TabIndex == 3){
					DrawShopPanel(g, CString.cF, TradeItems);
				}
			}
			if (cY_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, ArmorItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cm);
				}
			}
			if (cZ_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, Inventory);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cm);
				}
			}
			if (da_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, x2_Renamed_Field);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cn);
				}
			}
			if (db_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, ArmorItems2);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cn);
				}
			}
			if (dc_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, BootItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.co);
				}
			}
			if (dd_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, A2_Renamed_Field);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.co);
				}
			}
			if (de_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, MaterialItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cp);
				}
			}
			if (df_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cp, BeltItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cp);
				}
			}
			if (dg_Renamed_Field){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, CapeItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cq);
				}
			}
			if (HasPetData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cl, PetItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cq);
				}
			}
			if (HasMountData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cr, MountItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cr);
				}
			}
			if (HasTitleData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cs, TitleItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cs);
				}
			}
			if (HasFashionData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.ct, FashionItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.ct);
				}
			}
			if (HasEffectData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cu, EffectItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cu);
				}
			}
			if (HasSkillData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cv, PetItems2);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cv);
				}
			}
			if (cX_Renamed_Field){
				DrawShopPanel(g, CString.cG, BagTabTwoItems);
			}
			// PaintMain runs between the shop pairs above and the quest and event pairs below, so
			// those later panels draw over it.
			PaintMain(g);
			if (HasQuestData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cw, MountItems2);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cw);
				}
			}
			if (HasEventData){
				if (TabIndex == 0){
					DrawShopPanel(g, CString.cx, EventItems);
				} else if (TabIndex == 1){
					DrawBagPanel(g, CString.cx);
				}
			}
			// These tab and panel painters are all called on every frame a blocking dialog is
			// present, with later ones drawn over earlier ones.
			PaintSkillsTab(g);
			PaintPotionsTab(g);
			PaintRefineTab(g);
			PaintCraftTab(g);
			DrawItemStands(g);
			PaintUpgradeTab(g);
			PaintEnhanceHint(g);
			PaintSpecialInfo(g);
			PaintGuide(g);
			PaintNotice(g);
			PaintPrompt(g);
			PaintBoxPanel(g);
			PaintAutoPickPanel(g);
			PaintItemBoard(g);
		} else if (IsAwaitingReply){
			PaintItemGrid(g);
		}
		// These list panels are painted whichever branch above was taken.
		DrawStatusPanel(g);
		DrawQuestPanel(g);
		DrawCharacterList(g);
		DrawPartyList(g);
		DrawNearbyPlayers(g);
		DrawFriendList(g);
		DrawTeamList(g);
		PaintScreen(g);
		DrawItemPanel(g);
		PaintEntryList(g);
		ApplyCameraClip(g);
		// On pointer screens at least 320 wide, the three soft keys are spread around the centre.
		// Example: at 480 wide they sit at x 80, 205 and 328. LeftCommand and FocusCommand
		// keep their own positions.
		if (CCanvas.HasPointerEvents && CCanvas.ScreenWidth >= 320){
			// The left and right keys are moved only when they are not LeftCommand or
			// FocusCommand. The centre key is always moved.
			if (left != null && left != LeftCommand){
				left.X = (int) (CCanvas.ScreenWidth / 2 - 160);
				left.Y = (int) (CCanvas.ScreenHeight - 26);
			}
			if (center != null){
				center.X = (int) (CCanvas.ScreenWidth / 2 - 35);
				center.Y = (int) (CCanvas.ScreenHeight - 26);
			}
			if (right != null && right != FocusCommand){
				right.X = (int) (CCanvas.ScreenWidth / 2 + 88);
				right.Y = (int) (CCanvas.ScreenHeight - 26);
			}
		}
            }
		// The soft-key positions are assigned before base.paint runs, so they apply on this same
		// frame.
		base.paint(g);
		// On large pointer screens, the hero HUD is drawn and the skill bar is kept visible even
		// in maAm mode.
		if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen){
			DrawHeroHud(g);
			SkillBarVisible = true;
		}
		// The final overlays are drawn last, so they cover everything else. Each one is preceded
		// by a call to ApplyCameraClip.
		ApplyCameraClip(g);
		DrawChatPanel(g);
		ApplyCameraClip(g);
		PaintCountdownDialog(g);
		ApplyCameraClip(g);
		MessageBar.Draw(g);
		ApplyCameraClip(g);
		ChatScreen.GetInstance().Paint(g);
		ApplyCameraClip(g);
		ScrollBanner.Draw(g);
	}
    }
}
