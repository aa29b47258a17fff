/*
 * Keeps the current map's tile grid in static state and uses it for three jobs: routing between
 * numbered maps, drawing tiles and the mini map, and loading map bytes, flags, images and music.
 * loadMap fills width, height and data from mapData[mapID] and allocates a zeroed TileFlags.
 * LoadTileFlags then fills TileFlags from the tile ids, and paint, PaintOverlay and the pixel
 * lookups read it. findWay builds a route from the mapGT lists and the getNext(from, to) hop
 * table, and may pack NPC requests into it. doNextMap walks that route on a thread started by
 * moveMap, finding each exit in chuyenMaps by its mapGT index.
 */
using System;

namespace Maps
{
    /// <summary>
    /// All members are static, so there is one current map per process. loadMap, LoadTileFlags and
    /// ReloadTileImages replace its state in place, and every drawing and routing method reads that
    /// state directly.
    /// </summary>
    public sealed class TileMap
    {
        /// <summary>
        /// Returns the first map of the group that contains map. Every id in 139..148 gives 139,
        /// and an isHang map gives the lowest id of its block, so 107 gives 105. Any other map
        /// gives -1. findWay calls this once the relay map is reached, to jump straight into the
        /// target's group before walking inside it with getNext(from, to).
        /// </summary>
        public static int getNext(int map)
        {
            // The VDMQ range is tested first, so its ten ids never reach the isHang checks.
            if (IsVdmqMap(map))
            {
                return 139;
            }
            if (isHang(map))
            {
                if (map == 91 || map == 92 || map == 93)
                {
                    return 91;
                }
                if (map == 94 || map == 95 || map == 96 || map == 97)
                {
                    return 94;
                }
                if (map == 105 || map == 106 || map == 107 || map == 108 || map == 109)
                {
                    return 105;
                }
                if (map == 114 || map == 115 || map == 116)
                {
                    return 114;
                }
                if (map == 125 || map == 126 || map == 127 || map == 128)
                {
                    return 125;
                }
                if (map == 157 || map == 158 || map == 159)
                {
                    return 157;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gives the next hop from map from toward map to, one neighbour per call; findWay calls it
        /// repeatedly to build a route. Every non-negative result is an entry of mapGT[from],
        /// chosen by the range that to falls in, so the two tables have to change together.
        /// Example: from 1 to 10 walks 1, 2, 6, 7, 8, 9, 10. Ids 91 and above only route inside
        /// their own group and give -1 for any other target.
        /// </summary>
        public static int getNext(int from, int to)
        {
            // Read before the switch. Only the single-exit maps below use it, but a from outside
            // 0..159 makes this lookup throw before any case is tried.
            int[] links = mapGT[from];
            switch (from)
            {
                // Maps 1, 2, 6, 7, 5, 4, 3 form a loop, and each case picks a side by the target
                // id. From 3 to 7 the route goes 4, 5, 7, while from 1 to 7 it goes 2, 6, 7.
                case 1:
                    if (to >= 6 || to == 2)
                    {
                        return 2;
                    }
                    return 3;
                case 2:
                    if (to >= 6)
                    {
                        return 6;
                    }
                    return 1;
                case 3:
                    if (to == 4 || to == 5 || to == 7)
                    {
                        return 4;
                    }
                    return 1;
                case 4:
                    if (to == 5 || to == 7)
                    {
                        return 5;
                    }
                    return 3;
                case 5:
                    if (to >= 5)
                    {
                        return 7;
                    }
                    return 4;
                // 6 is a junction with four exits. Targets below 6 go back by 2, and 20 is reached
                // directly. Ids 7..19 plus 57 and 58 continue along the chain through 7, and every
                // other target (21 and up) goes by 21.
                case 6:
                    if (to < 6)
                    {
                        return 2;
                    }
                    if (to == 20)
                    {
                        return 20;
                    }
                    if ((to > 6 && to < 20) || to == 57 || to == 58)
                    {
                        return 7;
                    }
                    return 21;
                // 7 joins the loop (5 and 6) with the chain toward 19. Targets below 6 go by 5,
                // and ids 8..19 with 57 and 58 go on by 8. The rest, meaning 6, 20 and everything
                // above, go back by 6.
                case 7:
                    if (to < 6)
                    {
                        return 5;
                    }
                    if ((to > 7 && to < 20) || to == 57 || to == 58)
                    {
                        return 8;
                    }
                    return 6;
                // Cases 8 to 18 share one pattern: a target above from and up to 19, or 57 or 58,
                // moves one step forward, and anything else steps back toward 7.
                case 8:
                    if ((to > 8 && to < 20) || to == 57 || to == 58)
                    {
                        return 9;
                    }
                    return 7;
                case 9:
                    if ((to > 9 && to < 20) || to == 57 || to == 58)
                    {
                        return 10;
                    }
                    return 8;
                case 10:
                    if ((to > 10 && to < 20) || to == 57 || to == 58)
                    {
                        return 11;
                    }
                    return 9;
                case 11:
                    if ((to > 11 && to < 20) || to == 57 || to == 58)
                    {
                        return 12;
                    }
                    return 10;
                // 12 hands over to 57, and 13 steps back to 57, so the chain runs 11, 12, 57, 13,
                // 14.
                case 12:
                    if ((to > 12 && to < 20) || to == 57 || to == 58)
                    {
                        return 57;
                    }
                    return 11;
                case 13:
                    if ((to > 13 && to < 20) || to == 57 || to == 58)
                    {
                        return 14;
                    }
                    return 57;
                case 14:
                    if ((to > 14 && to < 20) || to == 57 || to == 58)
                    {
                        return 15;
                    }
                    return 13;
                case 15:
                    if ((to > 15 && to < 20) || to == 57 || to == 58)
                    {
                        return 16;
                    }
                    return 14;
                case 16:
                    if ((to > 16 && to < 20) || to == 57 || to == 58)
                    {
                        return 17;
                    }
                    return 15;
                case 17:
                    if ((to > 17 && to < 20) || to == 57 || to == 58)
                    {
                        return 18;
                    }
                    return 16;
                case 18:
                    if ((to > 18 && to < 20) || to == 57 || to == 58)
                    {
                        return 19;
                    }
                    return 17;
                // 19 is the end of the chain, and only 58 lies beyond it.
                case 19:
                    if (to == 58)
                    {
                        return 58;
                    }
                    return 18;
                // These maps have a single exit in mapGT, so they return it whatever the target
                // is.
                case 20:
                case 37:
                case 55:
                case 58:
                case 62:
                case 63:
                case 64:
                case 65:
                    return links[0];
                // 21 links 6 and 22. Everything in 1..20, plus 57 and 58, goes back through 6, and
                // the rest goes on through 22.
                case 21:
                    if ((to >= 1 && to <= 20) || to == 57 || to == 58)
                    {
                        return 6;
                    }
                    return 22;
                // 22 splits targets the same way one step further on, between 21 and 23.
                case 22:
                    if (to >= 1 && to <= 21)
                    {
                        return 21;
                    }
                    if (to == 57 || to == 58)
                    {
                        return 21;
                    }
                    return 23;
                // 23 is a three-way junction. Targets 24..38 go by 25, and so do 59, 60, 61, 66,
                // 67 and 68, which hang off the 25..35 chain. Every other target from 23 up,
                // including 39 and beyond, goes by 69. Lower ids and 57, 58 go back by 22.
                case 23:
                    if (to >= 23 && to != 57 && to != 58)
                    {
                        if (to >= 24 && to <= 38)
                        {
                            return 25;
                        }
                        if (to != 59 && to != 60 && to != 61 && to != 66 && to != 67 && to != 68)
                        {
                            return 69;
                        }
                        return 25;
                    }
                    return 22;
                // 24 lies between 59 and 36, and only 36 and 37 are on the 36 side.
                case 24:
                    if (to == 36 || to == 37)
                    {
                        return 36;
                    }
                    return 59;
                // Cases 25 to 35 form a chain in which 60 sits between 28 and 29, 61 sits between
                // 32 and 33, and 66 follows 35. Each case checks whether to lies further along,
                // meaning an id above from up to 38 or a side map still ahead. If it does not, the
                // route steps back toward 23.
                case 25:
                    if ((to >= 26 && to <= 38) || to == 24 || to == 59 || to == 60 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 26;
                    }
                    return 23;
                case 26:
                    if ((to >= 27 && to <= 38) || to == 24 || to == 59 || to == 60 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 27;
                    }
                    return 25;
                case 27:
                    if ((to >= 28 && to <= 38) || to == 24 || to == 59 || to == 60 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 28;
                    }
                    return 26;
                // 28 goes on to 60, not 29, because mapGT puts 60 between 28 and 29. From 29 on,
                // 60 drops out of the list of targets ahead.
                case 28:
                    if ((to >= 29 && to <= 38) || to == 24 || to == 59 || to == 60 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 60;
                    }
                    return 27;
                case 29:
                    if ((to >= 30 && to <= 38) || to == 24 || to == 59 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 30;
                    }
                    return 60;
                case 30:
                    if ((to >= 31 && to <= 38) || to == 24 || to == 59 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 31;
                    }
                    return 29;
                case 31:
                    if ((to >= 32 && to <= 38) || to == 24 || to == 59 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 32;
                    }
                    return 30;
                // 32 goes on to 61, which sits between 32 and 33. From 33 on, 61 leaves the list
                // of targets ahead.
                case 32:
                    if ((to >= 33 && to <= 38) || to == 24 || to == 59 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 61;
                    }
                    return 31;
                case 33:
                    if ((to >= 34 && to <= 38) || to == 24 || to == 59 || to == 66 || to == 67 || to == 68)
                    {
                        return 34;
                    }
                    return 61;
                case 34:
                    if ((to >= 35 && to <= 38) || to == 24 || to == 59 || to == 66 || to == 67 || to == 68)
                    {
                        return 35;
                    }
                    return 33;
                case 35:
                    if ((to >= 36 && to <= 38) || to == 24 || to == 59 || to == 66 || to == 67 || to == 68)
                    {
                        return 66;
                    }
                    return 34;
                // From 36, only 37 lies ahead, and every other target goes back by 24.
                case 36:
                    if (to == 37)
                    {
                        return 37;
                    }
                    return 24;
                // 38 links 67 and 68. Targets 24, 36, 37, 59 and 68 go by 68, and the rest go by
                // 67.
                case 38:
                    if (to == 24 || to == 36 || to == 37 || to == 59 || to == 68)
                    {
                        return 68;
                    }
                    return 67;
                // 39 is a three-way junction. 46..52, 63 and 64 go by 46. The whole 1..38 side,
                // together with 59..61 and 66..72, goes back by 72. Everything else, such as
                // 41..45 and 53..55, goes by 40.
                case 39:
                    if ((to >= 46 && to <= 52) || to == 63 || to == 64)
                    {
                        return 46;
                    }
                    if ((to >= 1 && to <= 38) || (to >= 66 && to <= 72) || to == 59 || to == 60 || to == 61)
                    {
                        return 72;
                    }
                    return 40;
                // 40 has the one-exit branch 65. Targets on the 39 side, including 46..52, 63 and
                // 64, go back by 39, and the rest go ahead by 41.
                case 40:
                    if (to == 65)
                    {
                        return 65;
                    }
                    if ((to >= 1 && to <= 39) || (to >= 46 && to <= 52) || (to >= 66 && to <= 72) || to == 59 || to == 60 || to == 61 || to == 63 || to == 64)
                    {
                        return 39;
                    }
                    return 41;
                // 41 branches three ways: to 42 (with 62 behind it), back to 40, or on to 43 for
                // 43..45 and 53..55.
                case 41:
                    if (to == 42 || to == 62)
                    {
                        return 42;
                    }
                    if ((to >= 1 && to <= 40) || (to >= 46 && to <= 52) || (to >= 66 && to <= 72) || to == 59 || to == 60 || to == 61 || to == 63 || to == 64 || to == 65)
                    {
                        return 40;
                    }
                    return 43;
                case 42:
                    if (to == 62)
                    {
                        return 62;
                    }
                    return 41;
                // 43, 44, 45, 53, 54 and 55 form a line ending at 55. Each case steps forward if
                // the target lies further along and otherwise steps back.
                case 43:
                    if (to == 44 || to == 45 || to == 53 || to == 54 || to == 55)
                    {
                        return 44;
                    }
                    return 41;
                case 44:
                    if (to == 45 || to == 53 || to == 54 || to == 55)
                    {
                        return 45;
                    }
                    return 43;
                case 45:
                    if (to == 53 || to == 54 || to == 55)
                    {
                        return 53;
                    }
                    return 44;
                // 46 branches to 63, goes forward to 47 for 47..52 and 64, and otherwise goes back
                // to 39.
                case 46:
                    if (to == 63)
                    {
                        return 63;
                    }
                    if ((to >= 47 && to <= 52) || to == 64)
                    {
                        return 47;
                    }
                    return 39;
                case 47:
                    if ((to >= 48 && to <= 52) || to == 64)
                    {
                        return 48;
                    }
                    return 46;
                // 48 goes to 50, not 49, because the chain here runs 48, 50, 49, 51, 52, 64,
                // matching mapGT.
                case 48:
                    if ((to >= 49 && to <= 52) || to == 64)
                    {
                        return 50;
                    }
                    return 47;
                case 49:
                    if (to == 51 || to == 52 || to == 64)
                    {
                        return 51;
                    }
                    return 50;
                case 50:
                    if (to == 49 || to == 51 || to == 52 || to == 64)
                    {
                        return 49;
                    }
                    return 48;
                case 51:
                    if (to == 52 || to == 64)
                    {
                        return 52;
                    }
                    return 49;
                case 52:
                    if (to == 64)
                    {
                        return 64;
                    }
                    return 51;
                case 53:
                    if (to == 54 || to == 55)
                    {
                        return 54;
                    }
                    return 45;
                case 54:
                    if (to == 55)
                    {
                        return 55;
                    }
                    return 53;
                // 57 sits between 12 and 13. Targets from 13 on go forward, and everything else
                // goes back by 12.
                case 57:
                    if ((to >= 13 && to < 20) || to == 58)
                    {
                        return 13;
                    }
                    return 12;
                // 59 lies between 68 and 24, and only 24, 36 and 37 are on the 24 side.
                case 59:
                    if (to == 24 || to == 36 || to == 37)
                    {
                        return 24;
                    }
                    return 68;
                // 60 sits between 28 and 29. Targets from 29 on, and the side maps ahead, go by
                // 29, and the rest go back by 28.
                case 60:
                    if ((to >= 29 && to <= 38) || to == 24 || to == 59 || to == 61 || to == 66 || to == 67 || to == 68)
                    {
                        return 29;
                    }
                    return 28;
                // The test is inverted: 61 goes to 32 unless the target is one of 24, 33..38, 59,
                // 61, 66, 67 or 68. Those ids all lie past 61 toward 33.
                case 61:
                    if (to != 24 && (to < 33 || to > 38) && to != 59 && to != 61 && to != 66 && to != 67 && to != 68)
                    {
                        return 32;
                    }
                    return 33;
                // 66, 67 and 68 continue the line from 35 to 37. Each one goes forward only for
                // the ids still ahead of it.
                case 66:
                    if (to == 67 || to == 36 || to == 37 || to == 38 || to == 68 || to == 24 || to == 59)
                    {
                        return 67;
                    }
                    return 35;
                case 67:
                    if (to == 36 || to == 37 || to == 38 || to == 68 || to == 24 || to == 59)
                    {
                        return 38;
                    }
                    return 66;
                case 68:
                    if (to == 24 || to == 36 || to == 37 || to == 59)
                    {
                        return 59;
                    }
                    return 38;
                // Cases 69 to 72 are a chain joining 23 to 39. Targets in the 1..38 region and its
                // side maps go back toward 23, and anything else goes on toward 39.
                case 69:
                    if ((to >= 1 && to <= 38) || (to >= 66 && to <= 68) || to == 59 || to == 60 || to == 61)
                    {
                        return 23;
                    }
                    return 70;
                case 70:
                    if ((to >= 1 && to <= 38) || (to >= 66 && to <= 69) || to == 59 || to == 60 || to == 61)
                    {
                        return 69;
                    }
                    return 71;
                case 71:
                    if ((to >= 1 && to <= 38) || (to >= 66 && to <= 70) || to == 59 || to == 60 || to == 61)
                    {
                        return 70;
                    }
                    return 72;
                case 72:
                    if ((to >= 1 && to <= 38) || (to >= 66 && to <= 71) || to == 59 || to == 60 || to == 61)
                    {
                        return 71;
                    }
                    return 39;
                // From 91 on, each group routes only within itself and returns -1 for any target
                // outside it. 91..93 is a line through 92.
                case 91:
                    if (to == 92 || to == 93)
                    {
                        return 92;
                    }
                    return -1;
                // The middle map returns the target itself, because both ends are its direct
                // neighbours.
                case 92:
                    if (to == 91 || to == 93)
                    {
                        return to;
                    }
                    return -1;
                case 93:
                    if (to == 91 || to == 92)
                    {
                        return 92;
                    }
                    return -1;
                // 94..97 is a line, and each case steps toward the target by one.
                case 94:
                    if (to == 95 || to == 96 || to == 97)
                    {
                        return 95;
                    }
                    return -1;
                case 95:
                    if (to == 96 || to == 97)
                    {
                        return 96;
                    }
                    if (to == 94)
                    {
                        return 94;
                    }
                    return -1;
                case 96:
                    if (to == 94 || to == 95)
                    {
                        return 95;
                    }
                    if (to == 97)
                    {
                        return 97;
                    }
                    return -1;
                case 97:
                    if (to == 94 || to == 95 || to == 96)
                    {
                        return 96;
                    }
                    return -1;
                // 105 branches to 106, 107 and 108, and each of those also leads to 109. 105
                // reaches 109 through 106, and each middle map reaches its siblings back through
                // 105.
                case 105:
                    if (to == 109)
                    {
                        return 106;
                    }
                    if (to == 106 || to == 107 || to == 108)
                    {
                        return to;
                    }
                    return -1;
                case 106:
                    if (to == 109 || to == 105)
                    {
                        return to;
                    }
                    if (to == 107 || to == 108)
                    {
                        return 105;
                    }
                    return -1;
                case 107:
                    if (to == 109 || to == 105)
                    {
                        return to;
                    }
                    if (to == 106 || to == 108)
                    {
                        return 105;
                    }
                    return -1;
                case 108:
                    if (to == 109 || to == 105)
                    {
                        return to;
                    }
                    if (to == 106 || to == 107)
                    {
                        return 105;
                    }
                    return -1;
                // 109 reaches 106, 107 and 108 directly, and reaches 105 through 106.
                case 109:
                    if (to == 106 || to == 107 || to == 108)
                    {
                        return to;
                    }
                    if (to == 105)
                    {
                        return 106;
                    }
                    return -1;
                case 114:
                    if (to == 115 || to == 116)
                    {
                        return 115;
                    }
                    return -1;
                case 115:
                    if (to == 114 || to == 116)
                    {
                        return to;
                    }
                    return -1;
                case 116:
                    if (to == 114 || to == 115)
                    {
                        return 115;
                    }
                    return -1;
                case 125:
                    if (to == 126 || to == 127 || to == 128)
                    {
                        return 126;
                    }
                    return -1;
                case 126:
                    if (to == 127 || to == 128)
                    {
                        return 127;
                    }
                    if (to == 125)
                    {
                        return 125;
                    }
                    return -1;
                case 127:
                    if (to == 128)
                    {
                        return 128;
                    }
                    if (to == 125 || to == 126)
                    {
                        return 126;
                    }
                    return -1;
                case 128:
                    if (to == 125 || to == 126 || to == 127)
                    {
                        return 127;
                    }
                    return -1;
                // 139..148 is a straight line. Each case goes up for a higher target and down for
                // a lower one, and gives -1 otherwise, including when to equals from.
                case 139:
                    if (to >= 140 && to <= 148)
                    {
                        return 140;
                    }
                    return -1;
                case 140:
                    if (to >= 141 && to <= 148)
                    {
                        return 141;
                    }
                    if (to == 139)
                    {
                        return 139;
                    }
                    return -1;
                case 141:
                    if (to >= 142 && to <= 148)
                    {
                        return 142;
                    }
                    if (to == 139 || to == 140)
                    {
                        return 140;
                    }
                    return -1;
                case 142:
                    if (to >= 143 && to <= 148)
                    {
                        return 143;
                    }
                    if (to == 139 || to == 140 || to == 141)
                    {
                        return 141;
                    }
                    return -1;
                case 143:
                    if (to >= 139 && to <= 142)
                    {
                        return 142;
                    }
                    if (to >= 144 && to <= 148)
                    {
                        return 144;
                    }
                    return -1;
                case 144:
                    if (to >= 139 && to <= 143)
                    {
                        return 143;
                    }
                    if (to >= 145 && to <= 148)
                    {
                        return 145;
                    }
                    return -1;
                case 145:
                    if (to >= 139 && to <= 144)
                    {
                        return 144;
                    }
                    if (to == 146 || to == 147 || to == 148)
                    {
                        return 146;
                    }
                    return -1;
                case 146:
                    if (to >= 139 && to <= 145)
                    {
                        return 145;
                    }
                    if (to == 147 || to == 148)
                    {
                        return 147;
                    }
                    return -1;
                case 147:
                    if (to >= 139 && to <= 146)
                    {
                        return 146;
                    }
                    if (to == 148)
                    {
                        return 148;
                    }
                    return -1;
                case 148:
                    if (to >= 139 && to <= 147)
                    {
                        return 147;
                    }
                    return -1;
                case 157:
                    if (to == 158 || to == 159)
                    {
                        return 158;
                    }
                    return -1;
                case 158:
                    if (to == 157 || to == 159)
                    {
                        return to;
                    }
                    return -1;
                case 159:
                    if (to == 157 || to == 158)
                    {
                        return 158;
                    }
                    return -1;
                // Ids with no case, such as 0 and 56, give -1, which findWay treats as no route.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// True for the eight listed ids. findWay records the last of these on a route, except 138,
        /// in langIndex, and PlayMapMusic gives each of them except 138 its own track.
        /// </summary>
        public static bool isLang(int map)
        {
            switch (map)
            {
                case 10:
                case 17:
                case 22:
                case 32:
                case 38:
                case 43:
                case 48:
                case 138:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for 1, 27 and 72, the three values getNearTruong can return for maps up to 72.
        /// </summary>
        public static bool isTruong(int map)
        {
            return map == 1 || map == 27 || map == 72;
        }

        /// <summary>
        /// True for the 22 ids in the six blocks that getNext(int) maps to 91, 94, 105, 114, 125
        /// and 157.
        /// </summary>
        public static bool isHang(int map)
        {
            return map == 91 || map == 92 || map == 93 || map == 94 || map == 95 || map == 96 || map == 97 || map == 105 || map == 106 || map == 107 || map == 108 || map == 109 || map == 114 || map == 115 || map == 116 || map == 125 || map == 126 || map == 127 || map == 128 || map == 157 || map == 158 || map == 159;
        }

        /// <summary>
        /// Steps one map deeper into a group, for example 91 to 92 and 92 to 93. 105 leads to 106,
        /// and 106, 107 and 108 all lead to 109. The last maps 93, 97, 109, 116, 128 and 159, like
        /// every non-group map, give -1.
        /// </summary>
        public static int getNextHang(int map)
        {
            if (isHang(map))
            {
                switch (map)
                {
                    case 91:
                        return 92;
                    case 92:
                        return 93;
                    case 94:
                        return 95;
                    case 95:
                        return 96;
                    case 96:
                        return 97;
                    case 105:
                        return 106;
                    case 106:
                        return 109;
                    case 107:
                        return 109;
                    case 108:
                        return 109;
                    case 114:
                        return 115;
                    case 115:
                        return 116;
                    case 125:
                        return 126;
                    case 126:
                        return 127;
                    case 127:
                        return 128;
                    case 157:
                        return 158;
                    case 158:
                        return 159;
                }
            }
            return -1;
        }

        /// <summary>
        /// True for the ten ids 139 to 148.
        /// </summary>
        public static bool IsVdmqMap(int map)
        {
            return map >= 139 && map <= 148;
        }

        /// <summary>
        /// Returns the next id up within 139..148. 148 and any id outside the range give -1.
        /// </summary>
        public static int GetNextVdmqMap(int map)
        {
            if (IsVdmqMap(map) && map != 148)
            {
                return map + 1;
            }
            return -1;
        }

        /// <summary>
        /// Maps each id up to 72 to one of the three isTruong maps by region. 1..22 with 57 and 58
        /// give 1. 23..38 with 59..61 and 66..68 give 27. The rest, including 0, 39..56, 62..65 and
        /// 69..72, give 72. Negative ids give -1, and ids above 72 come back unchanged.
        /// </summary>
        public static int getNearTruong(int map)
        {
            if (map < 0)
            {
                return -1;
            }
            if (map > 72)
            {
                return map;
            }
            if ((map >= 1 && map <= 22) || map == 57 || map == 58)
            {
                return 1;
            }
            if ((map >= 23 && map <= 38) || map == 59 || map == 60 || map == 61 || map == 66 || map == 67 || map == 68)
            {
                return 27;
            }
            return 72;
        }

        /// <summary>
        /// Picks a relay map for ids 0..72 and returns -1 outside that range. The tests run in
        /// order and the first match wins, which settles overlaps: 31 meets the 31..34 test before
        /// the 26..31 one and gives 32, and 35 gives 38. The results are 1, 10, 17, 22, 27, 32, 38,
        /// 48 or 72, and 43 for anything unmatched, such as 41..45 and 53..56.
        /// </summary>
        public static int getNearLangTruong(int map)
        {
            if (map < 0 || map > 72)
            {
                return -1;
            }
            if ((map >= 1 && map < 8) || map == 20)
            {
                return 1;
            }
            if (map >= 8 && map < 13)
            {
                return 10;
            }
            if ((map >= 13 && map < 20) || map == 57 || map == 58)
            {
                return 17;
            }
            if (map == 21 || map == 22 || map == 23 || map == 25 || map == 69)
            {
                return 22;
            }
            if ((map >= 35 && map <= 38) || map == 24 || map == 59 || map == 66 || map == 67 || map == 68)
            {
                return 38;
            }
            if ((map >= 31 && map < 35) || map == 61)
            {
                return 32;
            }
            if ((map >= 26 && map <= 31) || map == 60)
            {
                return 27;
            }
            if ((map >= 47 && map <= 52) || map == 64)
            {
                return 48;
            }
            if ((map >= 70 && map <= 72) || map == 39 || map == 40 || map == 46 || map == 63 || map == 65)
            {
                return 72;
            }
            return 43;
        }

        /// <summary>
        /// Builds the list of map ids from from to to by calling getNext(from, to) one hop at a
        /// time. It returns null when either id is outside mapGT, from has no exits, a hop gives
        /// -1, or 100 ids pile up without reaching to. The first entry is from and the last is the
        /// final target. For a character whose mInfo.clazzId is above 0, a second pass may replace
        /// stretches with one negative entry that doNextMap turns into an NPC request.
        /// </summary>
        public static Library.ElementVector<int> findWay(int from, int to)
        {
            // Both ids must index mapGT before any table is read.
            if (from < 0 || from >= mapGT.Length || to < 0 || to >= mapGT.Length)
            {
                return null;
            }
            // A map with an empty exit list is not part of the routing graph, so no route can
            // start there.
            if (mapGT[from].Length < 1)
            {
                return null;
            }
            int temp = -1;
            // Cave and VDMQ targets are reached through a relay map. The route first walks to the
            // nearest school (for caves) or the nearest village or school (for VDMQ), with the
            // real target kept in temp. It then continues from the relay. Only start maps up to 72
            // are redirected this way.
            if (from <= 72)
            {
                if (isHang(to))
                {
                    temp = to;
                    to = getNearTruong(from);
                }
                else
                {
                    if (IsVdmqMap(to))
                    {
                        temp = to;
                        to = getNearLangTruong(from);
                    }
                }
            }
            // currNV is read once and may be null. When set, its map id becomes the questIndex
            // candidate in the walk below.
            model.NvPhu currNV = player.Char.myChar().getCurrNV(0);
            // Each index holds the position in way of the last matching map seen, or -1 when none
            // was seen. caveIndex is the size of way just after the relay map is added, so the
            // relay sits at caveIndex - 1.
            int langIndex = -1;
            int truongIndex = -1;
            int questIndex = -1;
            int caveIndex = -1;
            Library.ElementVector<int> way = new Library.ElementVector<int>();
            int current = from;
            // Each pass appends current, then either finishes, switches from the relay leg to the
            // real target, or asks getNext for the next hop.
            while (true)
            {
                // The checks form an else-if chain, so a map that is both an isLang map and
                // currNV.map only updates langIndex. 138 never updates any index.
                if (isLang(current) && current != 138)
                {
                    langIndex = way.size();
                }
                else if (isTruong(current))
                {
                    truongIndex = way.size();
                }
                else if (currNV != null && current == currNV.map)
                {
                    questIndex = way.size();
                }
                way.addElement(current);
                // Once to is reached with temp set, the relay leg is done. to becomes the real
                // target, caveIndex marks the next position, and the walk restarts at the group's
                // entry map from getNext(int) rather than at a neighbour of the relay. Example
                // from 5 to 93: the first leg is 5, 4, 3, 1, since getNearTruong(5) is 1. Then 91,
                // 92, 93 are added, and caveIndex is 4.
                if (current == to)
                {
                    if (temp <= 0)
                    {
                        break;
                    }
                    to = temp;
                    temp = -1;
                    caveIndex = way.size();
                    // -1 here means the target has no entry map, so the route is abandoned.
                    if ((current = getNext(to)) == -1)
                    {
                        return null;
                    }
                }
                else
                {
                    // The cap ends routes that never reach to. From 6 toward 80, for example, the
                    // hops run out to 41 and then swing between 41 and 55 until 100 ids are
                    // collected.
                    if (way.size() >= 100)
                    {
                        return null;
                    }
                    if ((current = getNext(current, to)) == -1)
                    {
                        return null;
                    }
                }
            }
            // The second pass copies way into result. It may pack an entry and jump i forward, so
            // the maps in between are dropped.
            Library.ElementVector<int> result = new Library.ElementVector<int>();
            for (int i = 0; i < way.size(); i++)
            {
                int step = way.elementAt(i);
                // clazzId is checked for every entry; when it is 0 or below, result is a plain
                // copy of way.
                if (player.Char.myChar().mInfo.clazzId > 0)
                {
                    // An isLang map with a later isLang map on the route is packed with the
                    // village number of that later map (langIndex): 17 gives 2, 22 gives 3, 32
                    // gives 4, 38 gives 5, 43 gives 6, 48 gives 7, and anything else gives 1.
                    // Example from 10 to 22: way is 10, 9, 8, 7, 6, 21, 22 and langIndex is 6. Map
                    // 10 is packed with village 3, then i jumps to 6, so result is just the packed
                    // 10 followed by 22.
                    if (isLang(step) && langIndex > i)
                    {
                        int lang = way.elementAt(langIndex);
                        int village = 1;
                        if (lang == 17)
                        {
                            village = 2;
                        }
                        else if (lang == 22)
                        {
                            village = 3;
                        }
                        else if (lang == 32)
                        {
                            village = 4;
                        }
                        else if (lang == 38)
                        {
                            village = 5;
                        }
                        else if (lang == 43)
                        {
                            village = 6;
                        }
                        else if (lang == 48)
                        {
                            village = 7;
                        }
                        // Operator precedence makes this step | ((135 << 24) & 0xFF000000) |
                        // ((village << 20) & 0xF00000) | ((0 << 16) & 0xF0000). The map id stays
                        // in the low 16 bits. Because 135 has its top bit set the value is
                        // negative, which is how doNextMap recognises it, and doNextMap reads 135
                        // & 127 = 7 back as npcId.
                        step = step | 135 << 24 & -16777216 | village << 20 & 15728640 | 0 << 16 & 983040;
                        // Setting i to langIndex - 1 makes the loop's i++ land on langIndex. The
                        // last isLang map is then added unpacked on the next pass.
                        i = langIndex - 1;
                    }
                    else if (isTruong(step) && (truongIndex > i || questIndex > i))
                    {
                        // When currNV.map appears later on the route than the last isTruong map,
                        // the route jumps to questIndex with the fixed values npcId 153 & 127 =
                        // 25, type 1 and taskID 3. Otherwise it jumps to truongIndex.
                        if (questIndex > truongIndex)
                        {
                            step = step | 153 << 24 & -16777216 | 1 << 20 & 15728640 | 3 << 16 & 983040;
                            i = questIndex - 1;
                        }
                        else
                        {
                            // school is 0 when the last isTruong map on the route is 1, 1 when it
                            // is 27 and 2 when it is 72. 136 in the top byte decodes to npcId 8.
                            int truong = way.elementAt(truongIndex);
                            int school = 0;
                            if (truong == 27)
                            {
                                school = 1;
                            }
                            else if (truong == 72)
                            {
                                school = 2;
                            }
                            step = step | 136 << 24 & -16777216 | school << 20 & 15728640 | 0 << 16 & 983040;
                            i = truongIndex - 1;
                        }
                    }
                    else if (i == caveIndex - 1)
                    {
                        // Here i is the relay map's position and to already holds the real target.
                        // Each group gets 128 in the top byte (npcId 0), type 2 and a group number
                        // 2..7 as taskID. VDMQ targets get 133 (npcId 5), type 2 and taskID 0. In
                        // the 5 to 93 route, entry 3 (map 1) becomes npcId 0, type 2, taskID 2,
                        // provided no currNV map sits on the route.
                        switch (to)
                        {
                            case 91:
                            case 92:
                            case 93:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 2 << 16 & 983040;
                                break;
                            case 94:
                            case 95:
                            case 96:
                            case 97:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 3 << 16 & 983040;
                                break;
                            case 105:
                            case 106:
                            case 107:
                            case 108:
                            case 109:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 4 << 16 & 983040;
                                break;
                            case 114:
                            case 115:
                            case 116:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 5 << 16 & 983040;
                                break;
                            case 125:
                            case 126:
                            case 127:
                            case 128:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 6 << 16 & 983040;
                                break;
                            case 139:
                            case 140:
                            case 141:
                            case 142:
                            case 143:
                            case 144:
                            case 145:
                            case 146:
                            case 147:
                            case 148:
                                step = step | 133 << 24 & -16777216 | 2 << 20 & 15728640 | 0 << 16 & 983040;
                                break;
                            case 157:
                            case 158:
                            case 159:
                                step = step | 128 << 24 & -16777216 | 2 << 20 & 15728640 | 7 << 16 & 983040;
                                break;
                        }
                    }
                }
                // Each pass adds exactly one entry, packed or plain. Dropped maps are skipped by
                // moving i, not by skipping this call.
                result.addElement(step);
            }
            return result;
        }

        /// <summary>
        /// Walks the character along findWay(mapID, nextMap), one map per iteration. For a plain
        /// entry it walks to the exit leading to the next entry and asks the server to change map.
        /// For a packed negative entry it sends the NPC request that the entry encodes. It shows a
        /// message and stops when there is no route or an exit is missing, and it resets doMoveMap
        /// after the loop ends or an exception is caught.
        /// </summary>
        public static void doNextMap(int nextMap)
        {
            // The assignment inside the call also stores nextMap in endMap before routing.
            Library.ElementVector<int> way = TileMap.findWay((int)TileMap.mapID, TileMap.endMap = nextMap);
            if (way == null)
            {
                Game3.CCanvas.ShowMessage("Không thể chuyển!");
                return;
            }
            // doMoveMap is checked before every step, so clearing it elsewhere stops the walk once
            // the current step finishes.
            TileMap.doMoveMap = true;
            try
            {
                // Each iteration handles the entry at i - 1 and treats entry i as its destination.
                // A route of n entries therefore takes n - 1 steps, and a one-entry route (already
                // there) does nothing.
                for (int i = 1; i < way.size() && TileMap.doMoveMap; i++)
                {
                    int step = way.elementAt(i - 1);
                    // & 65535 drops the packed bits 16..31 and leaves the map id, in case entry i
                    // is itself packed.
                    int nextStep = way.elementAt(i) & 65535;
                    // Only packed entries are negative, because their top byte is 128 or more. The
                    // fields come back out as bits 24..30, 20..23 and 16..19. A top byte of 135
                    // with village 3 gives npcId 7, type 3 and taskID 0.
                    if (step < 0)
                    {
                        int npcId = step >> 24 & 127;
                        int type = step >> 20 & 15;
                        int taskID = step >> 16 & 15;
                        // A lost connection throws, and the catch below logs it, which ends the
                        // whole walk.
                        if (!network.Session_ME.GetInstance().Connected)
                        {
                            throw new Exception("NetOut");
                        }
                        screen.GameScr.gI().actNPC(npcId);
                        network.GameService.GetInstance().SendThreeBytesOp29(npcId, type, taskID);
                    }
                    else
                    {
                        // The exit's position in mapGT[step] is also its position in chuyenMaps,
                        // so both lists must be in the same order for the current map. If nextStep
                        // is not a neighbour of step, the walk stops with a message.
                        int exitIndex = -1;
                        for (int j = 0; j < TileMap.mapGT[step].Length; j++)
                        {
                            if (TileMap.mapGT[step][j] == nextStep)
                            {
                                exitIndex = j;
                                break;
                            }
                        }
                        if (exitIndex == -1)
                        {
                            Game3.CCanvas.ShowMessage("Không thể chuyển!");
                            return;
                        }
                        // chuyenMaps describes the exits of the map the character is on, so this
                        // lookup relies on step being that map.
                        ChuyenMapInfo chuyenMapInfo = TileMap.chuyenMaps.elementAt(exitIndex);
                        // The default target is the exit rectangle's top-left corner. An exit that
                        // is away from the top edge and ends more than 24 pixels above the bottom
                        // counts as a side exit. With rWidth 960, a rectangle from x 0 to 24 and y
                        // 200 to 300 lies in the left half, so the target becomes (36, 300), 12
                        // pixels to its right at its bottom. A rectangle that straddles the middle
                        // keeps the default.
                        int targetX = chuyenMapInfo.Left;
                        int targetY = chuyenMapInfo.Top;
                        if (chuyenMapInfo.Top != 0 && chuyenMapInfo.Bottom < TileMap.rHeight - 24)
                        {
                            if (chuyenMapInfo.Right <= TileMap.rWidth / 2)
                            {
                                targetX = chuyenMapInfo.Right + 12;
                                targetY = chuyenMapInfo.Bottom;
                            }
                            else
                            {
                                if (chuyenMapInfo.Left >= TileMap.rWidth / 2)
                                {
                                    targetX = chuyenMapInfo.Left - 12;
                                    targetY = chuyenMapInfo.Bottom;
                                }
                            }
                        }
                        else
                        {
                            // For exits at the top edge or near the bottom: one ending in the
                            // upper half gets a target at its horizontal centre, 24 pixels below
                            // its bottom. One lying wholly in the lower half gets a target 24
                            // right of centre and 48 above its bottom.
                            if (chuyenMapInfo.Bottom <= TileMap.rHeight / 2)
                            {
                                targetX = (chuyenMapInfo.Right + chuyenMapInfo.Left) / 2;
                                targetY = chuyenMapInfo.Bottom + 24;
                            }
                            else
                            {
                                if (chuyenMapInfo.Top >= TileMap.rHeight / 2)
                                {
                                    targetX = (chuyenMapInfo.Right + chuyenMapInfo.Left) / 2 + 24;
                                    targetY = chuyenMapInfo.Bottom - 48;
                                }
                            }
                        }
                        if (!network.Session_ME.GetInstance().Connected)
                        {
                            throw new Exception("NetOut");
                        }
                        // The character walks to the point, and after Sleep(5L) chuyenMap sends
                        // the change-map request.
                        player.Char.myChar().moveTo(targetX, targetY);
                        SupportClass.ThreadClass.Sleep(5L);
                        network.GameService.GetInstance().chuyenMap();
                    }
                    // waitMap and a Sleep(20L) follow every step, packed or plain, before the next
                    // entry is handled.
                    network.MessageHandler.waitMap();
                    SupportClass.ThreadClass.Sleep(20L);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the NetOut ones above, ends the walk here, and
                // doMoveMap is still reset below.
                SupportClass.WriteStackTrace(ex);
            }
            TileMap.doMoveMap = false;
        }

        /// <summary>
        /// Shows the notice dialog and runs doNextMap on a new thread through MoveMapTask, so the
        /// caller returns at once. MoveMapTask restores the screen, dialog input and pause state
        /// when the walk ends.
        /// </summary>
        public static void moveMap(int nextMap)
        {
            Game3.CCanvas.ShowNoticeDialog();
            new SupportClass.ThreadClass(new MoveMapTask(nextMap)).Start();
        }

        /// <summary>
        /// Uses the same threading as moveMap, but NextMapTask only walks to one exit of the
        /// current map, picked by its index in mapGT[mapID].
        /// </summary>
        public static void next(int nextID)
        {
            Game3.CCanvas.ShowNoticeDialog();
            new SupportClass.ThreadClass(new NextMapTask(nextID)).Start();
        }

        /// <summary>
        /// Stores the mini map's screen rectangle, which UpdateCamera, SmoothCamera and
        /// paintMiniMap read.
        /// </summary>
        public static void SetViewSize(int x, int y, int viewWidth, int viewHeight)
        {
            TileMap.MiniMapWidth = viewWidth;
            TileMap.MiniMapHeight = viewHeight;
            TileMap.MiniMapX = x;
            TileMap.MiniMapY = y;
        }

        /// <summary>
        /// Sets the mini map's target scroll so the player is centred, clamped to the mini map
        /// image. Positions are divided by 12, which is TileSize 24 over the default MiniScale 2,
        /// to turn world pixels into mini map pixels. Example: width 40 gives an 80-pixel image.
        /// With MiniMapWidth 60 and x 600, targetCamX is 50, which is neither past 80 - 30 nor
        /// below 30, so it becomes 50 - 30 = 20, exactly the right-hand limit.
        /// </summary>
        public static void UpdateCamera()
        {
            TileMap.targetCamX = player.Char.myChar().x / 12;
            TileMap.targetCamY = player.Char.myChar().y / 12;
            if (TileMap.targetCamX > TileMap.width * TileMap.MiniScale - TileMap.MiniMapWidth / 2)
            {
                TileMap.targetCamX = TileMap.width * TileMap.MiniScale - TileMap.MiniMapWidth;
            }
            else
            {
                if (TileMap.targetCamX < TileMap.MiniMapWidth / 2)
                {
                    TileMap.targetCamX = 0;
                }
                else
                {
                    TileMap.targetCamX -= TileMap.MiniMapWidth / 2;
                }
            }
            // The vertical axis centres first and clamps to the bottom limit afterwards, while the
            // horizontal axis checks its limits before centring. Both end between 0 and image size
            // minus view size when the image is at least as large as the view.
            if (TileMap.targetCamY < TileMap.MiniMapHeight / 2)
            {
                TileMap.targetCamY = 0;
            }
            else
            {
                TileMap.targetCamY -= TileMap.MiniMapHeight / 2;
            }
            if (TileMap.targetCamY > TileMap.height * TileMap.MiniScale - TileMap.MiniMapHeight)
            {
                TileMap.targetCamY = TileMap.height * TileMap.MiniScale - TileMap.MiniMapHeight;
            }
        }

        /// <summary>
        /// Moves camX and camY a quarter of the way toward their targets per call, using fixed
        /// point with four fractional bits. The gap times 4 is added to the fraction, the whole
        /// part (fraction &gt;&gt; 4) moves the camera, and the low four bits carry over. Example:
        /// a gap of 20 from 0 gives 80, a move of 5 with nothing left over. The next gap of 15
        /// gives 60, a move of 3 and a carried 12. Nothing moves when the image fits the view on
        /// both axes.
        /// </summary>
        public static void SmoothCamera()
        {
            if (TileMap.width * TileMap.MiniScale >= TileMap.MiniMapWidth || TileMap.height * TileMap.MiniScale >= TileMap.MiniMapHeight)
            {
                if (TileMap.camY != TileMap.targetCamY)
                {
                    TileMap.camYStep = TileMap.targetCamY - TileMap.camY << 2;
                    TileMap.camYFraction += TileMap.camYStep;
                    TileMap.camY += TileMap.camYFraction >> 4;
                    TileMap.camYFraction &= 15;
                }
                if (TileMap.camX != TileMap.targetCamX)
                {
                    TileMap.camXStep = TileMap.targetCamX - TileMap.camX << 2;
                    TileMap.camXFraction += TileMap.camXStep;
                    TileMap.camX += TileMap.camXFraction >> 4;
                    TileMap.camXFraction &= 15;
                }
            }
        }

        /// <summary>
        /// Drops the current tile sheet reference and forces a garbage collection; ReloadTileImages
        /// sets tileImage again from map[MapType].
        /// </summary>
        public static void ReleaseTileSet()
        {
            TileMap.tileImage = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Derives per-cell flag bits from the tile ids in data, using a separate id list for each
        /// tileSetType 1..4, and ORs them into TileFlags. loadMap must have just allocated
        /// TileFlags at data.Length with all bits clear. It also records bottomTile, clears the
        /// cached mini map and adds weather effects for chosen map ids. Any exception is logged and
        /// then exits the game.
        /// </summary>
        public static void LoadTileFlags(int tileSetType)
        {
            // These give the map size in pixels, which doNextMap, NextMapTask and fixY compare
            // against.
            TileMap.rHeight = TileMap.height * TileMap.TileSize;
            TileMap.rWidth = TileMap.width * TileMap.TileSize;
            try
            {
                for (int i = 0; i < TileMap.width * TileMap.height; i++)
                {
                    // A cell with an entry in TileLabels gets bit 2 whatever its tile id, on every
                    // tile set.
                    if (TileMap.TileLabels != null && TileMap.TileLabels.@get(i) != null)
                    {
                        TileMap.TileFlags[i] |= 2;
                    }
                    // Tile set 4 has id lists for bits 2, 4, 8, 1024 and 64. Ids 9, 10, 13 and 14
                    // appear in more than one list and collect several bits.
                    if (tileSetType == 4)
                    {
                        if (TileMap.data[i] == 1 || TileMap.data[i] == 2 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 9 || TileMap.data[i] == 10 || TileMap.data[i] == 79 || TileMap.data[i] == 80 || TileMap.data[i] == 13 || TileMap.data[i] == 14 || TileMap.data[i] == 43 || TileMap.data[i] == 44 || TileMap.data[i] == 45 || TileMap.data[i] == 50)
                        {
                            TileMap.TileFlags[i] |= 2;
                        }
                        if (TileMap.data[i] == 9 || TileMap.data[i] == 11)
                        {
                            TileMap.TileFlags[i] |= 4;
                        }
                        if (TileMap.data[i] == 10 || TileMap.data[i] == 12)
                        {
                            TileMap.TileFlags[i] |= 8;
                        }
                        if (TileMap.data[i] == 13 || TileMap.data[i] == 14)
                        {
                            TileMap.TileFlags[i] |= 1024;
                        }
                        if (TileMap.data[i] == 76 || TileMap.data[i] == 77)
                        {
                            TileMap.TileFlags[i] |= 64;
                            if (TileMap.data[i] == 78)
                            {
                                TileMap.TileFlags[i] |= 4096;
                            }
                        }
                    }
                    // bottomTile keeps the last match in scan order and is stored 0-based, like
                    // the sprite indexes paint uses. A set-1 map containing tile 22 leaves
                    // bottomTile at 21.
                    if (tileSetType == 1)
                    {
                        if (TileMap.data[i] == 22)
                        {
                            TileMap.bottomTile = TileMap.data[i] - 1;
                        }
                        if (TileMap.data[i] == 1 || TileMap.data[i] == 2 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 7 || TileMap.data[i] == 36 || TileMap.data[i] == 37 || TileMap.data[i] == 54 || TileMap.data[i] == 91 || TileMap.data[i] == 92 || TileMap.data[i] == 93 || TileMap.data[i] == 94 || TileMap.data[i] == 73 || TileMap.data[i] == 74 || TileMap.data[i] == 97 || TileMap.data[i] == 98 || TileMap.data[i] == 116 || TileMap.data[i] == 117 || TileMap.data[i] == 118 || TileMap.data[i] == 120 || TileMap.data[i] == 61)
                        {
                            TileMap.TileFlags[i] |= 2;
                        }
                        if (TileMap.data[i] == 2 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 20 || TileMap.data[i] == 21 || TileMap.data[i] == 22 || TileMap.data[i] == 23 || TileMap.data[i] == 36 || TileMap.data[i] == 37 || TileMap.data[i] == 38 || TileMap.data[i] == 39 || TileMap.data[i] == 61)
                        {
                            TileMap.TileFlags[i] |= 4096;
                        }
                        if (TileMap.data[i] == 8 || TileMap.data[i] == 9 || TileMap.data[i] == 10 || TileMap.data[i] == 12 || TileMap.data[i] == 13 || TileMap.data[i] == 14 || TileMap.data[i] == 30)
                        {
                            TileMap.TileFlags[i] |= 16;
                        }
                        if (TileMap.data[i] == 17)
                        {
                            TileMap.TileFlags[i] |= 32;
                        }
                        if (TileMap.data[i] == 18)
                        {
                            TileMap.TileFlags[i] |= 128;
                        }
                        if (TileMap.data[i] == 37 || TileMap.data[i] == 38 || TileMap.data[i] == 61)
                        {
                            TileMap.TileFlags[i] |= 4;
                        }
                        if (TileMap.data[i] == 36 || TileMap.data[i] == 39 || TileMap.data[i] == 61)
                        {
                            TileMap.TileFlags[i] |= 8;
                        }
                        // A tile-19 cell copies bit 4096 from the cell directly above, at i -
                        // width. The scan is row-major, so that cell's flags are already final. On
                        // row 0 the index is negative and throws, which goes to the catch below.
                        if (TileMap.data[i] == 19)
                        {
                            TileMap.TileFlags[i] |= 64;
                            if ((TileMap.TileFlags[i - TileMap.width] & 4096) == 4096)
                            {
                                TileMap.TileFlags[i] |= 4096;
                            }
                        }
                        if (TileMap.data[i] == 35)
                        {
                            TileMap.TileFlags[i] |= 2048;
                        }
                        if (TileMap.data[i] == 7)
                        {
                            TileMap.TileFlags[i] |= 1024;
                        }
                        if (TileMap.data[i] == 32 || TileMap.data[i] == 33 || TileMap.data[i] == 34)
                        {
                            TileMap.TileFlags[i] |= 256;
                        }
                    }
                    // Tile set 2 uses the same scheme as set 1 with longer lists and three
                    // bottomTile candidates. It adds a second id, 134, that copies 4096 from
                    // above, and gives bit 8192 to 61 and 127.
                    if (tileSetType == 2)
                    {
                        if (TileMap.data[i] == 22 || TileMap.data[i] == 103 || TileMap.data[i] == 111)
                        {
                            TileMap.bottomTile = TileMap.data[i] - 1;
                        }
                        if (TileMap.data[i] == 1 || TileMap.data[i] == 2 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 7 || TileMap.data[i] == 36 || TileMap.data[i] == 37 || TileMap.data[i] == 54 || TileMap.data[i] == 61 || TileMap.data[i] == 73 || TileMap.data[i] == 76 || TileMap.data[i] == 77 || TileMap.data[i] == 78 || TileMap.data[i] == 79 || TileMap.data[i] == 82 || TileMap.data[i] == 83 || TileMap.data[i] == 98 || TileMap.data[i] == 99 || TileMap.data[i] == 100 || TileMap.data[i] == 102 || TileMap.data[i] == 103 || TileMap.data[i] == 108 || TileMap.data[i] == 109 || TileMap.data[i] == 110 || TileMap.data[i] == 112 || TileMap.data[i] == 113 || TileMap.data[i] == 116 || TileMap.data[i] == 117 || TileMap.data[i] == 125 || TileMap.data[i] == 126 || TileMap.data[i] == 127 || TileMap.data[i] == 129 || TileMap.data[i] == 130)
                        {
                            TileMap.TileFlags[i] |= 2;
                        }
                        if (TileMap.data[i] == 1 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 20 || TileMap.data[i] == 21 || TileMap.data[i] == 22 || TileMap.data[i] == 23 || TileMap.data[i] == 36 || TileMap.data[i] == 37 || TileMap.data[i] == 38 || TileMap.data[i] == 39 || TileMap.data[i] == 55 || TileMap.data[i] == 109 || TileMap.data[i] == 111 || TileMap.data[i] == 112 || TileMap.data[i] == 113 || TileMap.data[i] == 114 || TileMap.data[i] == 115 || TileMap.data[i] == 116 || TileMap.data[i] == 127 || TileMap.data[i] == 129 || TileMap.data[i] == 130)
                        {
                            TileMap.TileFlags[i] |= 4096;
                        }
                        if (TileMap.data[i] == 8 || TileMap.data[i] == 9 || TileMap.data[i] == 10 || TileMap.data[i] == 12 || TileMap.data[i] == 13 || TileMap.data[i] == 14 || TileMap.data[i] == 30 || TileMap.data[i] == 135)
                        {
                            TileMap.TileFlags[i] |= 16;
                        }
                        if (TileMap.data[i] == 17)
                        {
                            TileMap.TileFlags[i] |= 32;
                        }
                        if (TileMap.data[i] == 18)
                        {
                            TileMap.TileFlags[i] |= 128;
                        }
                        if (TileMap.data[i] == 61 || TileMap.data[i] == 37 || TileMap.data[i] == 38 || TileMap.data[i] == 127 || TileMap.data[i] == 130 || TileMap.data[i] == 131)
                        {
                            TileMap.TileFlags[i] |= 4;
                        }
                        if (TileMap.data[i] == 61 || TileMap.data[i] == 36 || TileMap.data[i] == 39 || TileMap.data[i] == 127 || TileMap.data[i] == 129 || TileMap.data[i] == 132)
                        {
                            TileMap.TileFlags[i] |= 8;
                        }
                        if (TileMap.data[i] == 19)
                        {
                            TileMap.TileFlags[i] |= 64;
                            if ((TileMap.TileFlags[i - TileMap.width] & 4096) == 4096)
                            {
                                TileMap.TileFlags[i] |= 4096;
                            }
                        }
                        if (TileMap.data[i] == 134)
                        {
                            TileMap.TileFlags[i] |= 64;
                            if ((TileMap.TileFlags[i - TileMap.width] & 4096) == 4096)
                            {
                                TileMap.TileFlags[i] |= 4096;
                            }
                        }
                        if (TileMap.data[i] == 35)
                        {
                            TileMap.TileFlags[i] |= 2048;
                        }
                        if (TileMap.data[i] == 7)
                        {
                            TileMap.TileFlags[i] |= 1024;
                        }
                        if (TileMap.data[i] == 32 || TileMap.data[i] == 33 || TileMap.data[i] == 34)
                        {
                            TileMap.TileFlags[i] |= 256;
                        }
                        if (TileMap.data[i] == 61 || TileMap.data[i] == 127)
                        {
                            TileMap.TileFlags[i] |= 8192;
                        }
                    }
                    // Tile set 3 uses its own ids, adds bits 8192 up to 524288 for single ids, and
                    // copies bit 4096 from above for id 25.
                    if (tileSetType == 3)
                    {
                        if (TileMap.data[i] == 12 || TileMap.data[i] == 51 || TileMap.data[i] == 88 || TileMap.data[i] == 116 || TileMap.data[i] == 128)
                        {
                            TileMap.bottomTile = TileMap.data[i] - 1;
                        }
                        // 109 and 110 store the id itself in bottomTile, not id - 1.
                        if (TileMap.data[i] == 109 || TileMap.data[i] == 110)
                        {
                            TileMap.bottomTile = TileMap.data[i];
                        }
                        if (TileMap.data[i] == 1 || TileMap.data[i] == 2 || TileMap.data[i] == 3 || TileMap.data[i] == 4 || TileMap.data[i] == 5 || TileMap.data[i] == 6 || TileMap.data[i] == 7 || TileMap.data[i] == 11 || TileMap.data[i] == 14 || TileMap.data[i] == 17 || TileMap.data[i] == 43 || TileMap.data[i] == 51 || TileMap.data[i] == 63 || TileMap.data[i] == 65 || TileMap.data[i] == 67 || TileMap.data[i] == 68 || TileMap.data[i] == 71 || TileMap.data[i] == 72 || TileMap.data[i] == 83 || TileMap.data[i] == 84 || TileMap.data[i] == 85 || TileMap.data[i] == 87 || TileMap.data[i] == 91 || TileMap.data[i] == 94 || TileMap.data[i] == 97 || TileMap.data[i] == 98 || TileMap.data[i] == 106 || TileMap.data[i] == 107 || TileMap.data[i] == 111 || TileMap.data[i] == 113 || TileMap.data[i] == 117 || TileMap.data[i] == 118 || TileMap.data[i] == 119 || TileMap.data[i] == 125 || TileMap.data[i] == 126 || TileMap.data[i] == 129 || TileMap.data[i] == 130 || TileMap.data[i] == 131 || TileMap.data[i] == 133 || TileMap.data[i] == 136 || TileMap.data[i] == 138 || TileMap.data[i] == 139 || TileMap.data[i] == 142)
                        {
                            TileMap.TileFlags[i] |= 2;
                        }
                        if (TileMap.data[i] == 124 || TileMap.data[i] == 116 || TileMap.data[i] == 123 || TileMap.data[i] == 44 || TileMap.data[i] == 12 || TileMap.data[i] == 15 || TileMap.data[i] == 16 || TileMap.data[i] == 45 || TileMap.data[i] == 10 || TileMap.data[i] == 9)
                        {
                            TileMap.TileFlags[i] |= 4096;
                        }
                        if (TileMap.data[i] == 23)
                        {
                            TileMap.TileFlags[i] |= 32;
                        }
                        if (TileMap.data[i] == 24)
                        {
                            TileMap.TileFlags[i] |= 128;
                        }
                        if (TileMap.data[i] == 6 || TileMap.data[i] == 15 || TileMap.data[i] == 51 || TileMap.data[i] == 95 || TileMap.data[i] == 97 || TileMap.data[i] == 106 || TileMap.data[i] == 111 || TileMap.data[i] == 123 || TileMap.data[i] == 125 || TileMap.data[i] == 138 || TileMap.data[i] == 140)
                        {
                            TileMap.TileFlags[i] |= 4;
                        }
                        if (TileMap.data[i] == 7 || TileMap.data[i] == 16 || TileMap.data[i] == 51 || TileMap.data[i] == 96 || TileMap.data[i] == 98 || TileMap.data[i] == 107 || TileMap.data[i] == 111 || TileMap.data[i] == 124 || TileMap.data[i] == 126 || TileMap.data[i] == 139 || TileMap.data[i] == 141)
                        {
                            TileMap.TileFlags[i] |= 8;
                        }
                        if (TileMap.data[i] == 25)
                        {
                            TileMap.TileFlags[i] |= 64;
                            if ((TileMap.TileFlags[i - TileMap.width] & 4096) == 4096)
                            {
                                TileMap.TileFlags[i] |= 4096;
                            }
                        }
                        if (TileMap.data[i] == 34)
                        {
                            TileMap.TileFlags[i] |= 2048;
                        }
                        if (TileMap.data[i] == 17)
                        {
                            TileMap.TileFlags[i] |= 1024;
                        }
                        if (TileMap.data[i] == 33 || TileMap.data[i] == 103 || TileMap.data[i] == 104 || TileMap.data[i] == 105 || TileMap.data[i] == 26 || TileMap.data[i] == 33)
                        {
                            TileMap.TileFlags[i] |= 256;
                        }
                        if (TileMap.data[i] == 51 || TileMap.data[i] == 111 || TileMap.data[i] == 68)
                        {
                            TileMap.TileFlags[i] |= 8192;
                        }
                        if (TileMap.data[i] == 82 || TileMap.data[i] == 110 || TileMap.data[i] == 143)
                        {
                            TileMap.TileFlags[i] |= 16384;
                        }
                        if (TileMap.data[i] == 113)
                        {
                            TileMap.TileFlags[i] |= 65536;
                        }
                        if (TileMap.data[i] == 142)
                        {
                            TileMap.TileFlags[i] |= 32768;
                        }
                        if (TileMap.data[i] == 40 || TileMap.data[i] == 41)
                        {
                            TileMap.TileFlags[i] |= 131072;
                        }
                        if (TileMap.data[i] == 110)
                        {
                            TileMap.TileFlags[i] |= 262144;
                        }
                        if (TileMap.data[i] == 143)
                        {
                            TileMap.TileFlags[i] |= 524288;
                        }
                    }
                }
                // Clearing mapImg makes paintMiniMap rebuild the mini map image from the new data
                // on its next call.
                TileMap.mapImg = null;
                // This is the same set of map ids that PlayAmbientMusic sends to its else branch
                // (track 15); mapID == 0 is already covered by mapID <= 4.
                if (!Game3.CCanvas.IsLowGraphics && (TileMap.mapID == 0 || TileMap.mapID <= 4 || (TileMap.mapID >= 16 && TileMap.mapID <= 18) || (TileMap.mapID >= 24 && TileMap.mapID <= 27) || TileMap.mapID == 22 || TileMap.mapID == 33 || TileMap.mapID == 34 || TileMap.mapID == 38 || TileMap.mapID == 57 || TileMap.mapID == 58 || TileMap.mapID == 60 || TileMap.mapID == 68 || (TileMap.mapID >= 70 && TileMap.mapID <= 75) || TileMap.mapID == 81))
                {
                    effect.Effect.BackgroundEffects.addElement(new effect.WeatherEffect(1, 10));
                }
                // This set matches the first set PlayAmbientMusic tests for track 12. The effect's
                // second argument comes from RandomRange(150, 200).
                if (!Game3.CCanvas.IsLowGraphics && ((TileMap.mapID >= 39 && TileMap.mapID <= 44) || (TileMap.mapID >= 46 && TileMap.mapID <= 48) || TileMap.mapID == 56 || (TileMap.mapID >= 62 && TileMap.mapID <= 65)))
                {
                    effect.Effect.BackgroundEffects.addElement(new effect.WeatherEffect(3, Library.CRes.RandomRange(150, 200)));
                }
            }
            catch (Exception ex)
            {
                // A failure while flagging cells or adding effects is treated as fatal, and the
                // game exits.
                SupportClass.WriteLine("Error Load Map");
                SupportClass.WriteStackTrace(ex);
                Game3.GameMidlet.Instance.exit();
            }
        }

        /// <summary>
        /// Draws the visible tiles column by column, over the tile range GameScr.CameraX2..width
        /// and CameraY2..height. Cells with bit 256 are skipped here so PaintOverlay can draw them
        /// later. Per-MapType special cases draw animated water or a substitute sprite and skip the
        /// plain draw. Whatever remains is drawn from tileImage at sprite data - 1, shifted for
        /// bits 16 and 512.
        /// </summary>
        public static void paint(Library.mGraphics g)
        {
            for (int i = screen.GameScr.CameraX2; i < screen.GameScr.width; i++)
            {
                for (int j = screen.GameScr.CameraY2; j < screen.GameScr.height; j++)
                {
                    // data holds 1-based tile ids, so an empty cell (0) becomes -1 and is not
                    // drawn.
                    int tile = TileMap.data[j * TileMap.width + i] - 1;
                    if ((TileMap.GetFlags(i, j) & 256) == 256)
                    {
                        continue;
                    }
                    // On set 4, a bit-64 cell is drawn from the tile above rather than its own.
                    // Ids 15, 5, 18, 22, 44, 51 and 52 map to the fixed sprites 17, 7 or 56, a
                    // list of ids draws nothing, and any other id draws itself. These cells never
                    // reach the plain draw.
                    if (TileMap.MapType == 4 && (TileMap.GetFlags(i, j) & 64) == 64)
                    {
                        tile = TileMap.data[(j - 1) * TileMap.width + i] - 1;
                        if (tile == 15)
                        {
                            // Sprite sheets are column-major with nGrid sprites per column: sprite
                            // s sits at x = (s / nGrid) * 24 and y = (s % nGrid) * 24. With nGrid
                            // 40, sprite 17 is at (0, 408) and sprite 45 at (24, 120).
                            g.drawRegion(TileMap.tileImage, 17 / TileMap.nGrid * TileMap.TileSize, 17 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        else if (tile == 5)
                        {
                            g.drawRegion(TileMap.tileImage, 7 / TileMap.nGrid * TileMap.TileSize, 7 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        else if (tile == 18 || tile == 22)
                        {
                            g.drawRegion(TileMap.tileImage, 17 / TileMap.nGrid * TileMap.TileSize, 17 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        else if (tile == 44 || tile == 52 || tile == 51)
                        {
                            g.drawRegion(TileMap.tileImage, 56 / TileMap.nGrid * TileMap.TileSize, 56 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        else if (tile != 24 && tile != 23 && tile != 20 && tile != 21 && tile != 19 && tile != 12 && tile != 13 && tile != -1)
                        {
                            g.drawRegion(TileMap.tileImage, tile / TileMap.nGrid * TileMap.TileSize, tile % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        continue;
                    }
                    // Set 1: bit-32 cells show the four-frame waterFlowImage strip at frame nRun %
                    // 4, each frame 24 pixels lower. A bit-64 or bit-2048 cell below a bit-32 cell
                    // continues that animation, and one below a bit-4096 cell draws sprite 21.
                    // Other such cells fall through to the plain draw.
                    if (TileMap.MapType == 1)
                    {
                        if ((TileMap.GetFlags(i, j) & 32) == 32)
                        {
                            g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 4), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if ((TileMap.GetFlags(i, j) & 64) == 64 || (TileMap.GetFlags(i, j) & 2048) == 2048)
                        {
                            if ((TileMap.GetFlags(i, j - 1) & 32) == 32)
                            {
                                g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 4), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                            if ((TileMap.GetFlags(i, j - 1) & 4096) == 4096)
                            {
                                g.drawRegion(TileMap.tileImage, 21 / TileMap.nGrid * TileMap.TileSize, 21 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                        }
                    }
                    else if (TileMap.MapType == 2)
                    {
                        // % binds tighter than >>, so nRun % 8 >> 1 gives frames 0..3 that change
                        // every second tick, half the speed of set 1. Sprite 17 uses
                        // topWaterFlowImage, and sprite 133 is drawn as 132.
                        if ((TileMap.GetFlags(i, j) & 32) == 32)
                        {
                            g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 8 >> 1), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if (tile == 17)
                        {
                            g.drawRegion(TileMap.topWaterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 8 >> 1), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if (tile == 133)
                        {
                            g.drawRegion(TileMap.tileImage, 132 / TileMap.nGrid * TileMap.TileSize, 132 % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if ((TileMap.GetFlags(i, j) & 64) == 64 || (TileMap.GetFlags(i, j) & 2048) == 2048)
                        {
                            if ((TileMap.GetFlags(i, j - 1) & 32) == 32)
                            {
                                g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 4), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                            // Below a bit-4096 cell, the substitute comes from the raw id above,
                            // since GetTile does not subtract 1. 55 gives sprite 54. 19 or 35
                            // defer to the id two above, where 55 gives 54, ids under 40 give 21,
                            // and larger ids are used as they are. Any other id above gives 21 if
                            // under 40, else 110.
                            if ((TileMap.GetFlags(i, j - 1) & 4096) == 4096)
                            {
                                if ((tile = TileMap.GetTile(i, j - 1)) == 55)
                                {
                                    tile = 54;
                                }
                                else if (tile == 19 || tile == 35)
                                {
                                    if ((tile = TileMap.GetTile(i, j - 2)) == 55)
                                    {
                                        tile = 54;
                                    }
                                    else if (tile < 40)
                                    {
                                        tile = 21;
                                    }
                                }
                                else if (tile < 40)
                                {
                                    tile = 21;
                                }
                                else
                                {
                                    tile = 110;
                                }
                                g.drawRegion(TileMap.tileImage, tile / TileMap.nGrid * 24, tile % TileMap.nGrid * 24, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                        }
                    }
                    else if (TileMap.MapType == 3)
                    {
                        // Set 3 draws water like set 2, with sprite 23 as the top-of-water
                        // animation.
                        if ((TileMap.GetFlags(i, j) & 32) == 32)
                        {
                            g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 8 >> 1), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if (tile == 23)
                        {
                            g.drawRegion(TileMap.topWaterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 8 >> 1), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            continue;
                        }
                        if ((TileMap.GetFlags(i, j) & 64) == 64 || (TileMap.GetFlags(i, j) & 2048) == 2048)
                        {
                            if ((TileMap.GetFlags(i, j - 1) & 32) == 32)
                            {
                                g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 4), 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                            if ((TileMap.GetFlags(i, j - 1) & 4096) == 4096)
                            {
                                // The raw id above picks the sprite, or the id two above when the
                                // one above is 25. 45 is treated as 44, and the decrement turns
                                // the raw id into its 0-based sprite.
                                if ((tile = TileMap.GetTile(i, j - 1)) == 25)
                                {
                                    tile = TileMap.GetTile(i, j - 2);
                                }
                                if (tile == 45)
                                {
                                    tile = 44;
                                }
                                tile--;
                                g.drawRegion(TileMap.tileImage, tile / TileMap.nGrid * 24, tile % TileMap.nGrid * 24, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                continue;
                            }
                        }
                    }
                    // Bit-16 cells are shifted horizontally: their offset from ButtonBaseX is
                    // scaled by 22/24. Example with CameraX 100 and ButtonBaseX 0: column 10
                    // starts at 240, slantOffset is 140, slantX is 22 * 140 / 24 = 128, and the
                    // tile is drawn at 228 instead of 240.
                    if ((TileMap.GetFlags(i, j) & 16) == 16)
                    {
                        TileMap.slantOffset = i * TileMap.TileSize - screen.GameScr.CameraX - screen.GameScr.ButtonBaseX;
                        TileMap.slantX = (TileMap.TileSize - 2) * TileMap.slantOffset / TileMap.TileSize + screen.GameScr.ButtonBaseX;
                        int sheetX = tile / TileMap.nGrid;
                        int sheetY = tile % TileMap.nGrid;
                        g.drawRegion(TileMap.tileImage, sheetX * 24, sheetY * TileMap.TileSize, 24, 24, 0, TileMap.slantX + screen.GameScr.CameraX, j * TileMap.TileSize, 0);
                    }
                    else
                    {
                        if (tile != -1)
                        {
                            // Bit 512 is toggled by SetTileHidden and ClearTileHidden. It draws
                            // the tile's top pixel row in place and then the full tile one pixel
                            // lower.
                            if ((TileMap.GetFlags(i, j) & 512) == 512)
                            {
                                int sheetX = tile / TileMap.nGrid;
                                int sheetY = tile % TileMap.nGrid;
                                g.drawRegion(TileMap.tileImage, sheetX * 24, sheetY * TileMap.TileSize, 24, 1, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                                g.drawRegion(TileMap.tileImage, sheetX * 24, sheetY * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize + 1, 0);
                            }
                            else
                            {
                                int sheetX = tile / TileMap.nGrid;
                                int sheetY = tile % TileMap.nGrid;
                                g.drawRegion(TileMap.tileImage, sheetX * 24, sheetY * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the mini map only when the screen is wider than 176 pixels. It shows a cached
        /// image of the whole map, scrolled by camX and camY, inside a two-line border. On top go
        /// markers for tracked bosses, the player, AutoMNG positions and party members.
        /// </summary>
        public static void paintMiniMap(Library.mGraphics g)
        {
            if (Game3.CCanvas.ScreenWidth > 176)
            {
                // The image is rebuilt when LoadTileFlags has cleared it or its texture was
                // disposed. It measures width * MiniScale by height * MiniScale, so a 40 by 20 map
                // gives 80 by 40.
                if (TileMap.mapImg == null || TileMap.mapImg.Texture.IsDisposed)
                {
                    TileMap.mapImg = javax.microedition.lcdui.Image.createImage2(TileMap.width * TileMap.MiniScale, TileMap.height * TileMap.MiniScale);
                    Library.mGraphics graphics = TileMap.mapImg.Graphics;
                    // Begin, End and ResetTarget bracket the drawing into mapImg's own graphics.
                    graphics.BaseGraphics.Begin();
                    graphics.setColor(0);
                    graphics.fillRect(0, 0, TileMap.width * TileMap.MiniScale, TileMap.height * TileMap.MiniScale);
                    for (int i = 0; i < TileMap.width; i++)
                    {
                        for (int j = 0; j < TileMap.height; j++)
                        {
                            int tile = TileMap.data[j * TileMap.width + i] - 1;
                            if (tile != -1)
                            {
                                // miniTileImage is a single column of MiniScale-sized squares,
                                // with sprite s at y = s * MiniScale.
                                graphics.drawRegion(TileMap.miniTileImage, 0, tile * TileMap.MiniScale, TileMap.MiniScale, TileMap.MiniScale, 0, i * TileMap.MiniScale, j * TileMap.MiniScale, 0);
                            }
                        }
                    }
                    graphics.BaseGraphics.End();
                    graphics.BaseGraphics.ResetTarget();
                }
                Library.CRes.resetTranslate(g);
                // Everything below is drawn relative to the mini map's corner, offset by (1, 2).
                g.translate(TileMap.MiniMapX + 1, TileMap.MiniMapY + 2);
                g.setColor(0);
                g.fillRect(-2, -2, TileMap.MiniMapWidth + 2, TileMap.MiniMapHeight);
                g.setClip(-2, -2, TileMap.MiniMapWidth + 4, TileMap.MiniMapHeight + 4);
                // Two rectangles, each one pixel inside the last, form a two-colour border from
                // miniMapBorderColors.
                for (int k = 0; k < 2; k++)
                {
                    g.setColor(TileMap.miniMapBorderColors[k]);
                    g.drawRect(k - 2, k - 2, TileMap.MiniMapWidth + 2 - (k << 1), TileMap.MiniMapHeight - (k << 1));
                }
                // The clip keeps the scrolled image and the clamped markers inside the frame.
                g.setClip(0, 0, TileMap.MiniMapWidth - 2, TileMap.MiniMapHeight - 3);
                // The image scrolls only when it is larger than the view on some axis; a smaller
                // map is drawn at the corner without scrolling.
                if (TileMap.mapImg.Width > TileMap.MiniMapWidth || TileMap.mapImg.Height > TileMap.MiniMapHeight)
                {
                    g.translate(-TileMap.camX, -TileMap.camY);
                }
                g.drawImage(TileMap.mapImg, 0, 0, 0);
                // Boss positions use the same divide by 12 as the player and are then pinned to
                // the camera window, so an off-view boss shows at the window's edge.
                for (int l = 0; l < player.Auto.currTATL.size(); l++)
                {
                    Boss boss = player.Auto.currTATL.elementAt(l);
                    int markX = boss.x / 12;
                    int markY = boss.y / 12;
                    if (markX < TileMap.camX)
                    {
                        markX = TileMap.camX;
                    }
                    if (markY < TileMap.camY)
                    {
                        markY = TileMap.camY;
                    }
                    if (markX > TileMap.camX + TileMap.MiniMapWidth)
                    {
                        markX = TileMap.camX + TileMap.MiniMapWidth;
                    }
                    if (markY > TileMap.camY + TileMap.MiniMapHeight)
                    {
                        markY = TileMap.camY + TileMap.MiniMapHeight;
                    }
                    // Markers show when nRun % 10 is below 8, so they blink off for 2 of every 10
                    // ticks. The inner colour depends on whether typeBoss is 1, 2 or anything
                    // else.
                    if (Game3.CCanvas.nRun % 10 < 8)
                    {
                        g.setColor(16777215);
                        g.fillRect(markX - 2, markY - 2, 5, 5);
                        g.setColor((boss.typeBoss == 1) ? 255 : ((boss.typeBoss == 2) ? 16711935 : 65535));
                        g.fillRect(markX - 1, markY - 1, 3, 3);
                    }
                }
                // The player marker is neither clamped nor blinking. It is a 5 by 5 outer square
                // with a 3 by 3 inner one, in fixed colours.
                int x = player.Char.myChar().x / 12;
                int y = player.Char.myChar().y / 12;
                g.setColor(16777215);
                g.fillRect(x - 2, y - 2, 5, 5);
                g.setColor(16711680);
                g.fillRect(x - 1, y - 1, 3, 3);
                // When AutoMNG.attackOnPositionChange is set, each saved position is drawn as a
                // small square. The one at index currVT also gets the larger outer square.
                if (player.AutoMNG.attackOnPositionChange)
                {
                    for (int m = 0; m < player.AutoMNG.positionXList.size(); m++)
                    {
                        x = player.AutoMNG.positionXList.elementAt(m) / 12;
                        y = player.AutoMNG.positionYList.elementAt(m) / 12;
                        if (player.AutoMNG.currVT == m)
                        {
                            g.setColor(16777215);
                            g.fillRect(x - 2, y - 2, 5, 5);
                        }
                        g.setColor(16777215);
                        g.fillRect(x - 1, y - 1, 3, 3);
                    }
                }
                // Members of GameScr.BagItems whose Character is not the player are drawn like
                // bosses, clamped and blinking, with one fixed inner colour.
                for (int n = 0; n < screen.GameScr.BagItems.size(); n++)
                {
                    model.PartyMember r = screen.GameScr.BagItems.elementAt(n);
                    if (r.Character != null && r.Character != player.Char.myChar())
                    {
                        int markX = r.Character.x / 12;
                        int markY = r.Character.y / 12;
                        if (markX < TileMap.camX)
                        {
                            markX = TileMap.camX;
                        }
                        if (markY < TileMap.camY)
                        {
                            markY = TileMap.camY;
                        }
                        if (markX > TileMap.camX + TileMap.MiniMapWidth)
                        {
                            markX = TileMap.camX + TileMap.MiniMapWidth;
                        }
                        if (markY > TileMap.camY + TileMap.MiniMapHeight)
                        {
                            markY = TileMap.camY + TileMap.MiniMapHeight;
                        }
                        if (Game3.CCanvas.nRun % 10 < 8)
                        {
                            g.setColor(16777215);
                            g.fillRect(markX - 2, markY - 2, 5, 5);
                            g.setColor(65280);
                            g.fillRect(markX - 1, markY - 1, 3, 3);
                        }
                    }
                }
                // Translation is reset before the border image, so the image lands at the absolute
                // point MiniMapX - 1, MiniMapY.
                Library.CRes.resetTranslate(g);
                if (Game3.CCanvas.HasPointerEvents)
                {
                    g.drawImage(screen.GameScr.MapBorderImage, TileMap.MiniMapX - 1, TileMap.MiniMapY, 0);
                }
            }
        }

        /// <summary>
        /// Runs after paint over the same visible range. It draws the under-water overlay (bit
        /// 2048), the animated water surface (bit 64) and the bit 256 tiles that paint skipped.
        /// Nothing is drawn while CCanvas.IsLowGraphics is set.
        /// </summary>
        public static void PaintOverlay(Library.mGraphics g)
        {
            if (!Game3.CCanvas.IsLowGraphics)
            {
                for (int i = screen.GameScr.CameraX2; i < screen.GameScr.width; i++)
                {
                    int j = screen.GameScr.CameraY2;
                    while (j < screen.GameScr.height)
                    {
                        javax.microedition.lcdui.Image image;
                        // Set 4 uses the alternate water surface strip.
                        if (TileMap.MapType == 4)
                        {
                            image = TileMap.waterSurfaceImage2;
                        }
                        else
                        {
                            image = TileMap.waterSurfaceImage;
                        }
                        if ((TileMap.GetFlags(i, j) & 2048) == 2048)
                        {
                            g.drawImage(TileMap.underWaterImage, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        if ((TileMap.GetFlags(i, j) & 64) == 64)
                        {
                            // nRun % 8 >> 2 gives two frames, each held for four ticks.
                            g.drawRegion(image, 0, (Game3.CCanvas.nRun % 8 >> 2) * 24, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        // Bit-256 cells, skipped by paint, are drawn here after the overlays for
                        // the same cell, so they end up on top.
                        if ((TileMap.GetFlags(i, j) & 256) == 256)
                        {
                            int tile = TileMap.data[j * TileMap.width + i] - 1;
                            g.drawRegion(TileMap.tileImage, tile / TileMap.nGrid * TileMap.TileSize, tile % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, i * TileMap.TileSize, j * TileMap.TileSize, 0);
                        }
                        j++;
                    }
                }
                // On large pointer screens, once the visible rows reach within two of the bottom,
                // rows height - 1 through height + 2 are filled from row height - 2. Two of those
                // rows lie past the map's last row.
                if (TileMap.MapType != 4 && Game3.CCanvas.HasPointerEvents && Game3.CCanvas.IsLargeScreen && screen.GameScr.height >= TileMap.height - 2)
                {
                    for (int k = screen.GameScr.CameraX2; k < screen.GameScr.width; k++)
                    {
                        int row = TileMap.height - 2;
                        int tile = TileMap.data[row * TileMap.width + k] - 1;
                        // A bit-32 cell in that row extends the water animation downward.
                        if ((TileMap.GetFlags(k, row) & 32) == 32)
                        {
                            for (int l = 1; l <= 4; l++)
                            {
                                g.drawRegion(TileMap.waterFlowImage, 0, 24 * (Game3.CCanvas.nRun % 4), 24, 24, 0, k * TileMap.TileSize, (row + l) * TileMap.TileSize, 0);
                            }
                        }
                        else
                        {
                            // Map 64 overrides bottomTile on every call.
                            if (TileMap.mapID == 64)
                            {
                                TileMap.bottomTile = 115;
                            }
                            // Cells with bit 2 or bit 64 continue downward with bottomTile from
                            // LoadTileFlags. Other cells repeat their own sprite, and empty cells
                            // (-1) add nothing.
                            if ((TileMap.GetFlags(k, row) & 2) == 2 || (TileMap.GetFlags(k, row) & 64) == 64)
                            {
                                tile = TileMap.bottomTile;
                            }
                            if (tile >= 0)
                            {
                                for (int m = 1; m <= 4; m++)
                                {
                                    g.drawRegion(TileMap.tileImage, tile / TileMap.nGrid * TileMap.TileSize, tile % TileMap.nGrid * TileMap.TileSize, 24, 24, 0, k * TileMap.TileSize, (row + m) * TileMap.TileSize, 0);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the raw 1-based id at a cell, or 1000 when the index falls outside data. Only
        /// the combined index row * width + column is checked, so column width on row 0 reads the
        /// first cell of row 1 instead of failing.
        /// </summary>
        private static int GetTile(int column, int row)
        {
            int result;
            try
            {
                result = TileMap.data[row * TileMap.width + column];
            }
            catch (Exception)
            {
                result = 1000;
            }
            return result;
        }

        /// <summary>
        /// Does the same lookup on TileFlags. Out of range gives 1000, which in binary has bits 8,
        /// 32, 64, 128, 256 and 512 set, so callers testing those bits see a match off the map. For
        /// example, paint's GetFlags(i, j - 1) on row 0 finds bit 32.
        /// </summary>
        private static int GetFlags(int column, int row)
        {
            int result;
            try
            {
                result = TileMap.TileFlags[row * TileMap.width + column];
            }
            catch (Exception)
            {
                result = 1000;
            }
            return result;
        }

        /// <summary>
        /// Converts a pixel to a cell by integer division by TileSize, so (50, 30) reads column 2,
        /// row 1. Out of range gives 1000, as GetFlags does.
        /// </summary>
        public static int GetFlagsAtPixel(int x, int y)
        {
            int result;
            try
            {
                result = TileMap.TileFlags[y / TileMap.TileSize * TileMap.width + x / TileMap.TileSize];
            }
            catch (Exception)
            {
                result = 1000;
            }
            return result;
        }

        /// <summary>
        /// True only when every bit of flag is set in the pixel's cell. Outside the array the
        /// result is false, unlike GetFlagsAtPixel's 1000.
        /// </summary>
        public static bool HasTileFlag(int x, int y, int flag)
        {
            bool result;
            try
            {
                result = ((TileMap.TileFlags[y / TileMap.TileSize * TileMap.width + x / TileMap.TileSize] & flag) == flag);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sets bit 512 on the cell under the pixel, which makes paint draw that tile one pixel
        /// lower. An index outside TileFlags throws.
        /// </summary>
        public static void SetTileHidden(int x, int y, int flag)
        {
            TileMap.TileFlags[y / TileMap.TileSize * TileMap.width + x / TileMap.TileSize] |= 512;
        }

        /// <summary>
        /// -513 is every bit except 512, so only that bit is cleared.
        /// </summary>
        public static void ClearTileHidden(int x, int y, int flag)
        {
            TileMap.TileFlags[y / TileMap.TileSize * TileMap.width + x / TileMap.TileSize] &= -513;
        }

        /// <summary>
        /// Rounds toward zero to a tile boundary: 50 gives 48, and -5 gives 0 because integer
        /// division truncates.
        /// </summary>
        public static int SnapXToGrid(int x)
        {
            return x / TileMap.TileSize * TileMap.TileSize;
        }

        /// <summary>
        /// Applies the same truncating snap as SnapXToGrid, on the y axis.
        /// </summary>
        public static int SnapYToGrid(int y)
        {
            return y / TileMap.TileSize * TileMap.TileSize;
        }

        /// <summary>
        /// Reads the bundled /map/ resource for the id into mapData, skipping 0, 56 and ids above
        /// 72. A failure is swallowed and leaves that entry unchanged.
        /// </summary>
        private static void loadMapData(int map)
        {
            if (map == 0 || map == 56 || map > 72)
            {
                return;
            }
            try
            {
                Library.MyDataInputStream myDataInputStream = new Library.MyDataInputStream(Library.Rms.getResourceAsStream("/map/" + map));
                TileMap.mapData[map] = new byte[myDataInputStream.avalable()];
                myDataInputStream.readFully(TileMap.mapData[map]);
                myDataInputStream.close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores map bytes arriving in stream. When map is beyond the array, mapData grows to map
        /// + 10 entries, so id 160 on a 150-entry array gives 170. Errors are logged, not thrown.
        /// </summary>
        public static void saveMapData(int map, Library.MyDataInputStream stream)
        {
            try
            {
                if (TileMap.mapData.Length <= map)
                {
                    byte[][] array = new byte[map + 10][];
                    System.Array.Copy(TileMap.mapData, 0, array, 0, TileMap.mapData.Length);
                    TileMap.mapData = array;
                }
                TileMap.mapData[map] = new byte[stream.avalable()];
                stream.read(TileMap.mapData[map], 0, TileMap.mapData[map].Length);
            }
            catch (Exception e)
            {
                SupportClass.WriteStackTrace(e);
            }
        }

        /// <summary>
        /// Parses mapData[mapID]: one unsigned byte for width, one for height, then width * height
        /// tile ids row by row. Bytes 40 and 20 are followed by 800 ids. It replaces data and
        /// allocates a fresh all-zero TileFlags, which is why LoadTileFlags must come after it.
        /// </summary>
        public static void loadMap()
        {
            Library.MyDataInputStream myDataInputStream = new Library.MyDataInputStream(new System.IO.MemoryStream(TileMap.mapData[(int)TileMap.mapID]));
            TileMap.width = myDataInputStream.readUnsignedByte();
            TileMap.height = myDataInputStream.readUnsignedByte();
            TileMap.data = new ushort[TileMap.width * TileMap.height];
            for (int i = 0; i < TileMap.data.Length; i++)
            {
                TileMap.data[i] = (ushort)myDataInputStream.readUnsignedByte();
            }
            TileMap.TileFlags = new int[TileMap.data.Length];
            myDataInputStream.close();
        }

        /// <summary>
        /// Loads the bundled map bytes for 1..72, the tile and mini tile sheets at indexes 1..4 of
        /// map and mapMini, and the five water images that paint and PaintOverlay use.
        /// </summary>
        public static void loadImage()
        {
            for (int i = 1; i < 73; i++)
            {
                TileMap.loadMapData(i);
            }
            for (int j = 1; j < TileMap.map.Length; j++)
            {
                TileMap.map[j] = Game3.CCanvas.loadImage("/t/" + j + ".png");
                TileMap.mapMini[j] = Game3.CCanvas.loadImage("/t/mini_" + j + ".png");
            }
            TileMap.underWaterImage = Game3.CCanvas.loadImage("/t/uwt.png");
            TileMap.waterFlowImage = Game3.CCanvas.loadImage("/t/wtf.png");
            TileMap.topWaterFlowImage = Game3.CCanvas.loadImage("/t/twtf.png");
            TileMap.waterSurfaceImage = Game3.CCanvas.loadImage("/t/wts.png");
            TileMap.waterSurfaceImage2 = Game3.CCanvas.loadImage("/t/wts1.png");
        }

        /// <summary>
        /// Sets nGrid for the current zoom level (zoomLevel 1 gives 40 sprites per column, 4 gives
        /// 10) and picks the sheets for MapType. MapType must be 1..4 to find a loaded sheet.
        /// </summary>
        public static void ReloadTileImages()
        {
            TileMap.tileImage = null;
            System.GC.Collect();
            TileMap.nGrid = TileMap.grid[Library.mGraphics.zoomLevel];
            TileMap.tileImage = TileMap.map[TileMap.MapType];
            TileMap.miniTileImage = TileMap.mapMini[TileMap.MapType];
        }

        /// <summary>
        /// Starts a map's music only when mapID differs from preMapId, and stops all music first.
        /// The ten cases are exactly the isTruong maps plus the isLang maps other than 138, so any
        /// other map stays silent until PlayAmbientMusic plays something.
        /// </summary>
        public static void PlayMapMusic()
        {
            if (TileMap.preMapId != TileMap.mapID)
            {
                Library.Music.stopAll();
                switch (TileMap.mapID)
                {
                    case 1:
                        Library.Music.play(10, 8f);
                        return;
                    case 10:
                        Library.Music.play(8, 8f);
                        return;
                    case 17:
                        Library.Music.play(3, 8f);
                        return;
                    case 22:
                        Library.Music.play(2, 8f);
                        return;
                    case 27:
                        Library.Music.play(9, 8f);
                        return;
                    case 32:
                        Library.Music.play(5, 8f);
                        return;
                    case 38:
                        Library.Music.play(4, 8f);
                        return;
                    case 43:
                        Library.Music.play(7, 8f);
                        return;
                    case 48:
                        Library.Music.play(6, 8f);
                        return;
                    case 72:
                        Library.Music.play(11, 8f);
                        return;
                }
            }
        }

        /// <summary>
        /// Makes its choice once every 700 ticks of nRun. Maps in the LoadTileFlags weather-1 set
        /// play track 15. Otherwise the weather-3 set plays 12, 29 and 35 play 13, and 50..52 play
        /// 14. On 64 it plays 14 or 13 depending on whether RandomRange(0, 8) is even. Other maps
        /// play nothing.
        /// </summary>
        public static void PlayAmbientMusic()
        {
            if (Game3.CCanvas.nRun % 700 == 0)
            {
                if (TileMap.mapID != 0 && TileMap.mapID > 4 && (TileMap.mapID < 16 || TileMap.mapID > 18) && (TileMap.mapID < 24 || TileMap.mapID > 27) && TileMap.mapID != 22 && TileMap.mapID != 33 && TileMap.mapID != 34 && TileMap.mapID != 38 && TileMap.mapID != 57 && TileMap.mapID != 58 && TileMap.mapID != 60 && TileMap.mapID != 68 && (TileMap.mapID < 70 || TileMap.mapID > 75) && TileMap.mapID != 81)
                {
                    if (TileMap.mapID >= 39 && TileMap.mapID <= 44 || (TileMap.mapID >= 46 && TileMap.mapID <= 48) || TileMap.mapID == 56 || (TileMap.mapID >= 62 && TileMap.mapID <= 65))
                    {
                        Library.Music.play(12, 4f);
                        return;
                    }
                    if (TileMap.mapID == 29 || TileMap.mapID == 35)
                    {
                        Library.Music.play(13, 8f);
                        return;
                    }
                    if (TileMap.mapID == 50 || TileMap.mapID == 51 || TileMap.mapID == 52)
                    {
                        Library.Music.play(14, 0.2f);
                        return;
                    }
                    if (TileMap.mapID == 64)
                    {
                        if (Library.CRes.RandomRange(0, 8) % 2 == 0)
                        {
                            Library.Music.play(14, 0.2f);
                            return;
                        }
                        Library.Music.play(13, 0.3f);
                        return;
                    }
                }
                else
                {
                    Library.Music.play(15, 4f);
                }
            }
        }

        /// <summary>
        /// If the pixel's cell lacks bit 2, scans downward one pixel at a time for up to 149
        /// pixels, stopping at rHeight, and returns the first y whose cell has bit 2. Otherwise y
        /// comes back unchanged. Example: y 100 over an empty cell, with a bit-2 cell starting at
        /// 120, returns 120.
        /// </summary>
        public static int fixY(int x, int y)
        {
            if ((TileMap.GetFlagsAtPixel(x, y) & 2) == 0)
            {
                for (int i = y + 1; i < y + 150; i++)
                {
                    if (i >= TileMap.rHeight)
                    {
                        break;
                    }
                    if ((TileMap.GetFlagsAtPixel(x, i) & 2) == 2)
                    {
                        return i;
                    }
                }
            }
            return y;
        }

        /// <summary>
        /// Map size in tiles, set by loadMap.
        /// </summary>
        public static int width;
        public static int height;
        /// <summary>
        /// Map size in pixels (tiles times TileSize), set by LoadTileFlags.
        /// </summary>
        public static int rWidth;
        public static int rHeight;
        /// <summary>
        /// Selects the tile sheet in ReloadTileImages and the special cases in paint and
        /// PaintOverlay. LoadTileFlags takes its tile set type as a parameter instead.
        /// </summary>
        public static int MapType;
        /// <summary>
        /// Row-major tile ids, 1-based with 0 for an empty cell, at index row * width + column.
        /// </summary>
        public static ushort[] data;
        /// <summary>
        /// Per-cell bit flags parallel to data, built by LoadTileFlags. Bit 512 is also toggled at
        /// run time.
        /// </summary>
        public static int[] TileFlags;
        /// <summary>
        /// Sprites per sheet column, taken from grid[zoomLevel].
        /// </summary>
        private static int nGrid;
        private static javax.microedition.lcdui.Image tileImage;
        private static javax.microedition.lcdui.Image miniTileImage;
        /// <summary>
        /// Cached mini map of the whole map; null means paintMiniMap will rebuild it.
        /// </summary>
        public static javax.microedition.lcdui.Image mapImg;
        private static javax.microedition.lcdui.Image waterFlowImage;
        private static javax.microedition.lcdui.Image topWaterFlowImage;
        private static javax.microedition.lcdui.Image waterSurfaceImage;
        private static javax.microedition.lcdui.Image underWaterImage;
        private static javax.microedition.lcdui.Image waterSurfaceImage2;
        /// <summary>
        /// Tile edge in pixels. Many draw calls also use the literal 24 as the tile edge, matching
        /// this value.
        /// </summary>
        public static byte TileSize = 24;
        private static int slantOffset;
        private static int slantX;
        public static string PendingText;
        public static string StatusText = "";
        public static sbyte SignedCounter;
        public static sbyte SignedState;
        public static sbyte SignedDirection;
        /// <summary>
        /// mapID is the current map, and PlayMapMusic compares it with preMapId to decide whether
        /// to switch tracks.
        /// </summary>
        public static short mapID;
        public static short preMapId;
        /// <summary>
        /// Mini map scroll state for SmoothCamera: target and current positions in mini map pixels,
        /// the last step, and the 4-bit fractional remainders.
        /// </summary>
        private static int targetCamY;
        private static int camY;
        private static int camYFraction;
        private static int camYStep;
        private static int targetCamX;
        private static int camX;
        private static int camXFraction;
        private static int camXStep;
        /// <summary>
        /// Mini map view rectangle on screen, set by SetViewSize.
        /// </summary>
        public static int MiniMapWidth;
        public static int MiniMapHeight;
        public static int MiniMapX;
        public static int MiniMapY;
        /// <summary>
        /// Exits of the current map, in the same order as mapGT[mapID]. doNextMap and NextMapTask
        /// index it by that position.
        /// </summary>
        public static Library.ElementVector<ChuyenMapInfo> chuyenMaps = new Library.ElementVector<ChuyenMapInfo>();
        public static string[] mapNames;
        public static Library.KeyedTable<int, string> TileLabels = new Library.KeyedTable<int, string>();
        public static Library.KeyedTable<string, javax.microedition.lcdui.Image> ImageCache = new Library.KeyedTable<string, javax.microedition.lcdui.Image>();
        /// <summary>
        /// 0-based sprite that PaintOverlay repeats under bit-2 and bit-64 cells of the
        /// second-to-last row.
        /// </summary>
        private static int bottomTile;
        /// <summary>
        /// Mini map pixels per tile.
        /// </summary>
        public static int MiniScale = 2;
        public static int MapOffsetX;
        public static int MapOffsetY;
        public static int ViewOffsetX;
        public static int ViewOffsetY;
        public static int ScrollLimitX;
        public static int ScrollLimitY;
        /// <summary>
        /// Colours of paintMiniMap's outer and inner border rectangles.
        /// </summary>
        private static int[] miniMapBorderColors = new int[]
        {
            5257738,
            8807192
        };
        /// <summary>
        /// Exit lists per map id, indexed 0..159. Each list's order is the order of that map's
        /// exits in chuyenMaps.
        /// </summary>
        public static int[][] mapGT = new int[160][];
        /// <summary>
        /// Target map of the latest doNextMap call.
        /// </summary>
        public static int endMap = -1;
        /// <summary>
        /// True while doNextMap is walking; its loop stops once this turns false.
        /// </summary>
        public static bool doMoveMap = false;
        /// <summary>
        /// Raw map bytes per id, loaded from resources or received through saveMapData, which grows
        /// the array when needed.
        /// </summary>
        private static byte[][] mapData = new byte[150][];
        /// <summary>
        /// nGrid value for each mGraphics.zoomLevel 0..4.
        /// </summary>
        private static int[] grid = new int[]
        {
            1,
            40,
            20,
            13,
            10
        };
        /// <summary>
        /// Tile sheets and mini tile sheets indexed by MapType 1..4.
        /// </summary>
        private static javax.microedition.lcdui.Image[] map = new javax.microedition.lcdui.Image[5];
        private static javax.microedition.lcdui.Image[] mapMini = new javax.microedition.lcdui.Image[5];

        /// <summary>
        /// Gives every id an empty exit list first, so findWay's Length checks work for ids with no
        /// exits, then fills in the routing graph. Each link appears in the lists of both its maps.
        /// Each list holds every id getNext(from, to) can return for that map.
        /// </summary>
        static TileMap()
        {
            for (int i = 0; i < mapGT.Length; i++)
            {
                mapGT[i] = new int[0];
            }
            mapGT[1] = new int[] { 2, 3 };
            mapGT[2] = new int[] { 6, 1 };
            mapGT[3] = new int[] { 1, 4 };
            mapGT[4] = new int[] { 3, 5 };
            mapGT[5] = new int[] { 7, 4 };
            mapGT[6] = new int[] { 7, 2, 20, 21 };
            mapGT[7] = new int[] { 6, 5, 8 };
            mapGT[8] = new int[] { 7, 9 };
            mapGT[9] = new int[] { 8, 10 };
            mapGT[10] = new int[] { 9, 11 };
            mapGT[11] = new int[] { 12, 10 };
            mapGT[12] = new int[] { 11, 57 };
            mapGT[13] = new int[] { 57, 14 };
            mapGT[14] = new int[] { 13, 15 };
            mapGT[15] = new int[] { 14, 16 };
            mapGT[16] = new int[] { 15, 17 };
            mapGT[17] = new int[] { 16, 18 };
            mapGT[18] = new int[] { 17, 19 };
            mapGT[19] = new int[] { 18, 58 };
            mapGT[20] = new int[] { 6 };
            mapGT[21] = new int[] { 22, 6 };
            mapGT[22] = new int[] { 23, 21 };
            mapGT[23] = new int[] { 22, 69, 25 };
            mapGT[24] = new int[] { 59, 36 };
            mapGT[25] = new int[] { 23, 26 };
            mapGT[26] = new int[] { 27, 25 };
            mapGT[27] = new int[] { 26, 28 };
            mapGT[28] = new int[] { 27, 60 };
            mapGT[29] = new int[] { 60, 30 };
            mapGT[30] = new int[] { 29, 31 };
            mapGT[31] = new int[] { 32, 30 };
            mapGT[32] = new int[] { 31, 61 };
            mapGT[33] = new int[] { 61, 34 };
            mapGT[34] = new int[] { 35, 33 };
            mapGT[35] = new int[] { 34, 66 };
            mapGT[36] = new int[] { 37, 24 };
            mapGT[37] = new int[] { 36 };
            mapGT[38] = new int[] { 67, 68 };
            mapGT[39] = new int[] { 72, 46, 40 };
            mapGT[40] = new int[] { 39, 65, 41 };
            mapGT[41] = new int[] { 42, 40, 43 };
            mapGT[42] = new int[] { 62, 41 };
            mapGT[43] = new int[] { 41, 44 };
            mapGT[44] = new int[] { 43, 45 };
            mapGT[45] = new int[] { 44, 53 };
            mapGT[46] = new int[] { 63, 39, 47 };
            mapGT[47] = new int[] { 46, 48 };
            mapGT[48] = new int[] { 47, 50 };
            mapGT[49] = new int[] { 50, 51 };
            mapGT[50] = new int[] { 48, 49 };
            mapGT[51] = new int[] { 52, 49 };
            mapGT[52] = new int[] { 51, 64 };
            mapGT[53] = new int[] { 54, 45 };
            mapGT[54] = new int[] { 55, 53 };
            mapGT[55] = new int[] { 54 };
            mapGT[57] = new int[] { 12, 13 };
            mapGT[58] = new int[] { 19 };
            mapGT[59] = new int[] { 68, 24 };
            mapGT[60] = new int[] { 28, 29 };
            mapGT[61] = new int[] { 33, 32 };
            mapGT[62] = new int[] { 42 };
            mapGT[63] = new int[] { 46 };
            mapGT[64] = new int[] { 52 };
            mapGT[65] = new int[] { 40 };
            mapGT[66] = new int[] { 67, 35 };
            mapGT[67] = new int[] { 66, 38 };
            mapGT[68] = new int[] { 59, 38 };
            mapGT[69] = new int[] { 70, 23 };
            mapGT[70] = new int[] { 69, 71 };
            mapGT[71] = new int[] { 72, 70 };
            mapGT[72] = new int[] { 71, 39 };
            mapGT[91] = new int[] { 92 };
            mapGT[92] = new int[] { 91, 93 };
            mapGT[93] = new int[] { 92 };
            mapGT[94] = new int[] { 95 };
            mapGT[95] = new int[] { 94, 96 };
            mapGT[96] = new int[] { 95, 97 };
            mapGT[97] = new int[] { 96 };
            mapGT[105] = new int[] { 106, 107, 108 };
            mapGT[106] = new int[] { 105, 109 };
            mapGT[107] = new int[] { 105, 109 };
            mapGT[108] = new int[] { 105, 109 };
            mapGT[109] = new int[] { 106, 107, 108 };
            mapGT[114] = new int[] { 115 };
            mapGT[115] = new int[] { 114, 116 };
            mapGT[116] = new int[] { 115 };
            mapGT[125] = new int[] { 126 };
            mapGT[126] = new int[] { 125, 127 };
            mapGT[127] = new int[] { 126, 128 };
            mapGT[128] = new int[] { 127 };
            mapGT[139] = new int[] { 140 };
            mapGT[140] = new int[] { 139, 141 };
            mapGT[141] = new int[] { 140, 142 };
            mapGT[142] = new int[] { 141, 143 };
            mapGT[143] = new int[] { 142, 144 };
            mapGT[144] = new int[] { 143, 145 };
            mapGT[145] = new int[] { 144, 146 };
            mapGT[146] = new int[] { 145, 147 };
            mapGT[147] = new int[] { 146, 148 };
            mapGT[148] = new int[] { 147 };
            mapGT[157] = new int[] { 158 };
            mapGT[158] = new int[] { 157, 159 };
            mapGT[159] = new int[] { 158 };
        }

        /// <summary>
        /// Thread body for moveMap. It runs doNextMap with any exception logged, then collects
        /// garbage and resets dialog input. If still connected and not already on GameScr, it shows
        /// GameScr, and it always unpauses the canvas.
        /// </summary>
        private class MoveMapTask : IThreadRunnable
        {
            private int nextMap;

            public MoveMapTask(int nextMap)
            {
                this.nextMap = nextMap;
            }

            public void Run()
            {
                try
                {
                    TileMap.doNextMap(nextMap);
                }
                catch (Exception ex)
                {
                    SupportClass.WriteStackTrace(ex);
                }
                System.GC.Collect();
                Game3.CCanvas.ResetDialogInput();
                if (network.Session_ME.GetInstance().Connected && Game3.CCanvas.curScr != screen.GameScr.gI())
                {
                    screen.GameScr.gI().show();
                }
                Game3.CCanvas.IsPaused = false;
            }
        }

        /// <summary>
        /// Thread body for next. It walks to a single exit of the current map and requests the map
        /// change, using the same target-point rules as doNextMap, then restores the game screen
        /// and input state.
        /// </summary>
        private class NextMapTask : IThreadRunnable
        {
            private int nextID;

            public NextMapTask(int nextID)
            {
                this.nextID = nextID;
            }

            public void Run()
            {
                // nextID is clamped to 0..mapGT[mapID].Length - 1, so -3 becomes 0 and 7 on a
                // two-exit map becomes 1. The same index then selects from chuyenMaps.
                int exitIndex = nextID;
                if (exitIndex < 0)
                {
                    exitIndex = 0;
                }
                if (exitIndex >= TileMap.mapGT[(int)TileMap.mapID].Length)
                {
                    exitIndex = TileMap.mapGT[(int)TileMap.mapID].Length - 1;
                }
                try
                {
                    ChuyenMapInfo chuyenMapInfo = TileMap.chuyenMaps.elementAt(exitIndex);
                    int targetX = chuyenMapInfo.Left;
                    int targetY = chuyenMapInfo.Top;
                    if (chuyenMapInfo.Top != 0 && chuyenMapInfo.Bottom < TileMap.rHeight - 24)
                    {
                        if (chuyenMapInfo.Right <= TileMap.rWidth / 2)
                        {
                            targetX = chuyenMapInfo.Right + 12;
                            targetY = chuyenMapInfo.Bottom;
                        }
                        else
                        {
                            if (chuyenMapInfo.Left >= TileMap.rWidth / 2)
                            {
                                targetX = chuyenMapInfo.Left - 12;
                                targetY = chuyenMapInfo.Bottom;
                            }
                        }
                    }
                    else
                    {
                        if (chuyenMapInfo.Bottom <= TileMap.rHeight / 2)
                        {
                            targetX = (chuyenMapInfo.Right + chuyenMapInfo.Left) / 2;
                            targetY = chuyenMapInfo.Bottom + 24;
                        }
                        else
                        {
                            if (chuyenMapInfo.Top >= TileMap.rHeight / 2)
                            {
                                targetX = (chuyenMapInfo.Right + chuyenMapInfo.Left) / 2 + 24;
                                targetY = chuyenMapInfo.Bottom - 48;
                            }
                        }
                    }
                    // A lost connection throws and skips the move, but the screen and input are
                    // still restored below.
                    if (!network.Session_ME.GetInstance().Connected)
                    {
                        throw new Exception("NetOut");
                    }
                    player.Char.myChar().moveTo(targetX, targetY);
                    SupportClass.ThreadClass.Sleep(5L);
                    network.GameService.GetInstance().chuyenMap();
                }
                catch (Exception ex)
                {
                    SupportClass.WriteStackTrace(ex);
                }
                System.GC.Collect();
                // Unlike MoveMapTask, this shows GameScr whenever the session is connected, even
                // if GameScr is already the current screen.
                if (network.Session_ME.GetInstance().Connected)
                {
                    screen.GameScr.gI().show();
                }
                Game3.CCanvas.ResetDialogInput();
                Game3.CCanvas.IsPaused = false;
            }
        }
    }
}
