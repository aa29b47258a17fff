/*
 * Advances the game screen by one frame. It eases the camera toward its target, or shakes it, then
 * derives the visible tile window and the map scroll window around the local character. It then
 * steps chat, characters, bosses, NPCs, labels, floating texts, dropped items, effects and boss
 * summons. It also keeps the selected target character in sync. Most of the animations keep their
 * own state arrays, and a slot holding -1 means it is idle.
 */
using System;

using Library;
using Game3;
using model;
using Maps;
using Auth;

namespace screen
{
    public sealed partial class GameScr : CScreen, model.IActionListener, IChatListener
    {
        public override void update()
        {
            int i;
            // A shake lasts 21 frames, adding a random horizontal jolt each frame, and is skipped
            // entirely in low-graphics mode.
            if (ShakeTime != 0 && !CCanvas.IsLowGraphics)
            {
                CameraX += NinjaUtil.NextOffset(-7, 7);
                if (++ShakeStep > 20)
                {
                    ShakeTime = 0;
                    ShakeStep = 0;
                }
            }
            else if (CameraX != SkillTargetX || CameraY != SkillTargetY)
            {
                // When duelOpponentId is set, the horizontal gain is halved, so the camera follows sideways
                // more slowly than vertically.
                if (!bi2)
                {
                    // Fixed-point spring with 4 fractional bits: the distance times the gain is
                    // added to the velocity, the whole pixels (velocity >> 4) move the camera, and
                    // & 15 keeps the remainder. Example: 100 px short of target gives velocity
                    // 400, a 25 px step and remainder 0; at 75 px short, 300 gives 18 px with 12
                    // carried. Negative velocities also work: -20 >> 4 is -2 and -20 & 15 is 12,
                    // and -32 + 12 = -20.
                    camAccelX = (SkillTargetX - CameraX) * 4;
                    camAccelY = (SkillTargetY - CameraY) * 4;
                }
                else
                {
                    camAccelX = (SkillTargetX - CameraX) * 2;
                    camAccelY = (SkillTargetY - CameraY) * 4;
                }
                camVelX += camAccelX;
                
                CameraX += camVelX >> 4;
                
                camVelX &= 15;
                camVelY += camAccelY;
                CameraY += camVelY >> 4;
                camVelY &= 15;
                // After moving, the camera is clamped to a left edge of 24 px and a top edge of 0,
                // and to the precomputed maxCameraX / maxCameraY.
                if (CameraX < 24)
                {
                    CameraX = 24;
                }
                if (CameraX > maxCameraX)
                {
                    CameraX = maxCameraX;
                }
                if (CameraY < 0)
                {
                    CameraY = 0;
                }
                if (CameraY > maxCameraY)
                {
                    CameraY = maxCameraY;
                }
            }
            // First visible tile column, one column left of the camera as a margin. Example: with
            // CameraX 200 and a tile size of 24, 200/24 = 8, which gives column 7. The last
            // visible row is capped at the map's last row.
            if ((CameraX2 = CameraX / TileMap.TileSize - 1) < 0)
            {
                CameraX2 = 0;
            }
            CameraY2 = CameraY / TileMap.TileSize;
            width = CameraX2 + TilesAcrossView;
            height = CameraY2 + TilesDownView;
            if (CameraY2 < 0)
            {
                CameraY2 = 0;
            }
            if (height > TileMap.height - 1)
            {
                height = TileMap.height - 1;
            }
            // The scroll window starts two screen widths left of the local character, in tiles.
            // Its end is start + ScrollLimitX. If that end passes the map width, the window is
            // pulled back so it ends at the map edge. The vertical block below does the same with
            // ScrollLimitY.
            if ((TileMap.MapOffsetX = (player.Char.myChar().x - 2 * ScreenWidth) / TileMap.TileSize) < 0)
            {
                TileMap.MapOffsetX = 0;
            }
            if ((TileMap.MapOffsetY = TileMap.MapOffsetX + TileMap.ScrollLimitX) > TileMap.width)
            {
                TileMap.MapOffsetY = TileMap.width;
                TileMap.MapOffsetX = TileMap.width - TileMap.ScrollLimitX;
            }
            if ((TileMap.ViewOffsetX = (player.Char.myChar().y - 2 * ScreenHeight) / TileMap.TileSize) < 0)
            {
                TileMap.ViewOffsetX = 0;
            }
            if ((TileMap.ViewOffsetY = TileMap.ViewOffsetX + TileMap.ScrollLimitY) > TileMap.height)
            {
                TileMap.ViewOffsetY = TileMap.height;
                TileMap.ViewOffsetX = TileMap.height - TileMap.ScrollLimitY;
            }
            Scroller.UpdateScroll();
            SkillPanel.UpdateScroll();
            ChatScreen gi;
            if ((gi = ChatScreen.GetInstance()).IsOpen)
            {
                gi.ChatField.update();
                // The flag is cleared before sending so each submitted line goes out once. The
                // field is then emptied and the back command relabelled.
                if (gi.ChatField.j)
                {
                    gi.ChatField.j = false;
                    gi.Callback.SendChat(gi.ChatField.Text, gi.Title);
                    gi.ChatField.Text = "";
                    gi.BackCommand.Caption = CString.D;
                }
            }
            TileMap.SmoothCamera();
            TileMap.PlayAmbientMusic();
            CCanvas.UpdateFlash();
            if (CCanvas.IsReady)
            {
                ElementVector<player.Char> chars = new ElementVector<player.Char>();
                // Ticks are 100 ns units, so dividing by 10000 yields milliseconds. The
                // subtraction only moves the origin, and the value is used here only for 10-second
                // gaps.
                long timeSecond = (DateTime.Now.Ticks - 621355968000000000L) / 10000;
                for (i = 0; i < charVector.size(); i++)
                {
                    player.Char imChar;

                    (imChar = charVector.elementAt(i)).update();

                    // A character is reported only when m2() holds, bZ is armed, and both its own
                    // timestamp and the last batch are more than 10000 ms old. bZ is re-armed and
                    // f reset only while m2() is false, so each stretch of m2() being true reports
                    // a character at most once.
                    if (imChar.m2())
                    {
                        if (imChar.bZ)
                        {
                            if (timeSecond - imChar.f > 10000 && timeSecond - LastTick > 10000)
                            {
                                imChar.bZ = false;
                                imChar.f = timeSecond;
                                chars.addElement(imChar);
                            }
                        }
                    }
                    else
                    {
                        imChar.f = timeSecond;
                        imChar.bZ = true;
                    }
                }
                // All characters collected this frame go out in one call, and LastTick throttles
                // batches to one per 10 s.
                if (chars.size() > 0)
                {
                    network.GameService.GetInstance().SendCharIds(chars);
                    LastTick = timeSecond;
                }
            }
            else
            {
                for (i = 0; i < charVector.size(); i++)
                {
                    charVector.elementAt(i).update();
                }
            }

            player.Char.myChar().update();
            if (player.Char.myChar().hp <= 0 && !player.AutoMNG.waitHoiSinh && network.MessageHandler.waitMap_Renamed_Field)
            {
                network.MessageHandler.notifyWaitMap();
            }
            // Forces a collection on every 100th frame counter value while the local character's
            // state is 1.
            if (player.Char.myChar().state == 1 && Game3.CCanvas.nRun % 100 == 0)
            {
                System.GC.Collect();
            }
            for (i = 0; i < bosses.size(); i++)
            {
                bosses.elementAt(i).update();
            }
            for (i = 0; i < npcVector.size(); i++)
            {
                npcVector.elementAt(i).update();
            }
            CCanvas.GetInstance().UpdateEffects();
            // Five label slots. Each slot's state advances by the size of its vertical step, so a
            // step of -3 retires the slot after 11 frames (33 > 30). X moves by labelTimer and Y
            // by labelOffset.
            for (int k = 0; k < 5; k++)
            {
                if (labelState[k] != -1)
                {
                    labelState[k] += CRes.abs(labelOffset[k]);
                    if (labelState[k] > 30)
                    {
                        labelState[k] = -1;
                    }
                    labelX[k] += labelTimer[k];
                    labelY[k] += labelOffset[k];
                }
            }
            for (int l = 0; l < floatTexts.size(); l++)
            {
                BuffInfo d;
                (d = floatTexts.elementAt(l)).Max -= (d = floatTexts.elementAt(l)).Step;
                if (d.Initial - d.Max > 150)
                {
                    d.Done = true;
                }
                if (floatTexts.elementAt(l).Done)
                {
                    floatTexts.removeElementAt(l);
                }
            }
            // Two six-frame effect slots drift sideways by four times their value and rise 1 px
            // per frame. For states 1 to 5 the frame index (state >> 1) % 3 runs 0, 1, 1, 2, 2.
            for (int m = 0; m < 2; m++)
            {
                if (effectState[m] != -1)
                {
                    effectState[m] += 1;
                    effectX[m] += effectValue[m] << 2;
                    effectY[m]--;
                    if (effectState[m] >= 6)
                    {
                        effectState[m] = -1;
                    }
                    else
                    {
                        dN2[m] = (effectState[m] >> 1) % 3;
                    }
                }
            }
            if (TabIndex != -1 && ez2 != eA2)
            {
                // Shift binds looser than subtraction, so this is (eA2 - ez2) << 2. It is the same
                // gain-4 fixed-point spring used for the camera.
                eC2 = eA2 - ez2 << 2;
                eB2 += eC2;
                ez2 += eB2 >> 4;
                eB2 &= 15;
            }
            // Once the offset is within 15 of its target and is not yet zero, the target is reset
            // to 0. The offset then eases back to rest.
            if (TabIndex != -1 && Math.Abs(eA2 - ez2) < 15 && ez2 < 0)
            {
                eA2 = 0;
            }
            if (TabIndex != -1 && Math.Abs(eA2 - ez2) < 15 && ez2 > 0)
            {
                eA2 = 0;
            }
            CCanvas.UpdateClouds();
            for (i = 0; i < ActiveEffects.size(); i++)
            {
                ActiveEffects.elementAt(i).Step();
            }
            for (i = 0; i < itemRoiVector.size(); i++)
            {
                ItemRoi itemRoi;
                // An item in state 2 that has reached its start point is dropped. If it was the
                // local character's current item, that reference is cleared too.
                if ((itemRoi = itemRoiVector.elementAt(i)).state == 2 && itemRoi.x == itemRoi.StartX && itemRoi.y == itemRoi.StartY)
                {
                    itemRoiVector.removeElement(itemRoi);
                    if (player.Char.myChar().actItemRoi != null && player.Char.myChar().actItemRoi.Equals(itemRoi))
                    {
                        player.Char.myChar().actItemRoi = null;
                    }
                }
                else if (itemRoi.state > 0)
                {
                    // An axis with no step snaps straight to its start coordinate. Otherwise it
                    // steps toward it and is clamped on overshoot, so it never passes the start
                    // point.
                    if (itemRoi.addX == 0)
                    {
                        itemRoi.x = itemRoi.StartX;
                    }
                    if (itemRoi.addY == 0)
                    {
                        itemRoi.y = itemRoi.StartY;
                    }
                    if (itemRoi.x != itemRoi.StartX)
                    {
                        itemRoi.x += itemRoi.addX;
                        if (itemRoi.addX > 0 && itemRoi.x > itemRoi.StartX || itemRoi.addX < 0 && itemRoi.x < itemRoi.StartX)
                        {
                            itemRoi.x = itemRoi.StartX;
                        }
                    }
                    if (itemRoi.y != itemRoi.StartY)
                    {
                        itemRoi.y += itemRoi.addY;
                        if (itemRoi.addY > 0 && itemRoi.y > itemRoi.StartY || itemRoi.addY < 0 && itemRoi.y < itemRoi.StartY)
                        {
                            itemRoi.y = itemRoi.StartY;
                        }
                    }
                }
                else
                {
                    // States of 0 or below count down by 4. Starting from 0, the fourth frame
                    // reaches -16 < -12. The item is then lifted 12 px and enters the moving state
                    // 1.
                    itemRoi.state -= 4;
                    if (itemRoi.state < -12)
                    {
                        itemRoi.y -= 12;
                        itemRoi.state = 1;
                    }
                }
            }
            for (i = 0; i < FxList.size(); i++)
            {
                FxList.elementAt(i).Update();
            }
            for (i = 0; i < ad2.size(); i++)
            {
                BossLink g;
                (g = ad2.elementAt(i)).ticks++;
                // Each link lives five frames. Its endpoints are refreshed every frame from boss
                // 0's centre and from the first character, measured at the local character's half
                // body height.
                if (g.ticks == 5)
                {
                    g.ticks = 0;
                    ad2.removeElement(g);
                }
                Maps.Boss obj = Maps.Boss.getBoss(0);
                g.startX = obj.x;
                g.startY = obj.y - obj.spriteHeight / 2;
                g.endX = charVector.elementAt(0).x;
                g.endY = charVector.elementAt(0).y - player.Char.myChar().bodyHalfHeight;

            }
            if (TileMap.width * TileMap.MiniScale >= TileMap.MiniMapWidth || TileMap.height * TileMap.MiniScale >= TileMap.MiniMapHeight)
            {
                if ((DateTime.Now.Ticks - 621355968000000000L) / 10000 / 100 > 20L)
                {
                    TileMap.UpdateCamera();
                }
            }
            // Pending effects are taken out of the active list before it is updated. Walking
            // backward keeps removeElementAt(i) from shifting entries not yet visited.
            for (i = effect.Effect.PendingEffects.size() - 1; i >= 0; i--)
            {
                effect.Effect.ActiveEffects.removeElement(effect.Effect.PendingEffects.elementAt(i));
                effect.Effect.PendingEffects.removeElementAt(i);
            }
            for (i = 0; i < effect.Effect.ActiveEffects.size(); i++)
            {
                effect.Effect.ActiveEffects.elementAt(i).update();
            }
            for (i = 0; i < effect.Effect.OverlayEffects.size(); i++)
            {
                effect.Effect.OverlayEffects.elementAt(i).update();
            }
            for (i = 0; i < effect.Effect.BackgroundEffects.size(); i++)
            {
                effect.Effect.BackgroundEffects.elementAt(i).update();
            }
            for (i = 0; i < Maps.Boss.summons.size(); i++)
            {
                HitZone s;
                if ((s = Maps.Boss.summons.elementAt(i)).IsInZone())
                {
                    // Category 0 falls with growing speed, since Y gains 1, 2, 3… px on successive
                    // frames. Its Extent cycles through 0 to 3. When the tile under it has flag
                    // bit 2 set, it switches to category 1.
                    if (s.Category == 0)
                    {
                        s.Index++;
                        s.Y += s.Index;
                        s.Extent++;
                        if (s.Extent > 3)
                        {
                            s.Extent = 0;
                        }
                        if ((Maps.TileMap.GetFlagsAtPixel(s.X, s.Y) & 2) == 2)
                        {
                            s.Category = 1;
                            s.Index = 0;
                        }
                    }
                    else if (s.Category == 1)
                    {
                        // Category 1 grows Extent up to 6, then sets the boss state to 5. A summon
                        // that reaches Extent 6 is removed.
                        s.Extent++;
                        if (s.Extent >= 6)
                        {
                            s.Extent = 6;
                            HitZone.Boss.state = 5;
                        }
                    }
                }
                if (s.Extent == 6)
                {
                    Maps.Boss.summons.removeElementAt(i);
                }
            }
            BigImage.PruneExpired();
            if (ActiveCharIndex >= 0 && charVector.size() > 0)
            {
                int i2;
                // The index is mapped through player.Char.d and must fall inside charVector. When
                // the character passes both checks, it becomes the local character's sole target,
                // clearing any boss and item targets. A mapped index outside the list drops the
                // selection.
                if ((i2 = player.Char.d(ActiveCharIndex)) >= 0 && i2 < charVector.size())
                {
                    player.Char char2;
                    if ((char2 = charVector.elementAt(i2)) != null && player.Char.a(char2) && !char2.v2())
                    {
                        player.Char.myChar().actBossTD = null;
                        player.Char.myChar().q2();
                        player.Char.myChar().actItemRoi = null;
                        player.Char.x2 = true;
                        player.Char.myChar().actChar = char2;
                    }
                }
                else
                {
                    ActiveCharIndex = -1;
                    player.Char.myChar().actChar = null;
                }
            }
            else
            {
                ActiveCharIndex = -1;
            }
            MessageBar.Update();
            ScrollBanner.Update();
            // The viewed player is skipped when it has the local character's playerId, because
            // that character was already updated above.
            if (CurrentPlayer != null && CurrentPlayer.playerId != player.Char.myChar().playerId)
            {
                CurrentPlayer.update();
            }
            // Four-step frame counter that cycles 0 to 3.
            if (++frameIndex > 3)
            {
                frameIndex = 0;
            }
            if (IsTransitioning)
            {
                CellSize = 40;
            }
            else
            {
                CellSize = 28;
            }
            effect.EffAuto.b();
            effect.EffAuto.c();
            if (CCanvas.ShowSecondaryInfo)
            {
                CCanvas.SecondaryScreen.show();
            }
        }
    }
}
