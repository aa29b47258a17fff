/*
 * Wraps one sprite font for drawing text. The constructor picks a font asset by id and zoom level
 * and caches its glyph table. The measuring methods convert sizes from zoomed pixels back to
 * logical units by dividing by mGraphics.zoomLevel. drawString turns a style id into one to three
 * coloured passes of mGraphics.drawString, giving plain or shadowed text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Game3;

namespace Library
{
    public sealed class TemFont
    {
        /// <summary>
        /// Stored at construction; it only chooses the font family, while drawString takes its own
        /// style id.
        /// </summary>
        private int id;

        private SpriteFont font;

        /// <summary>
        /// Built once from the font so that getGlyph is a dictionary lookup; it holds only the
        /// characters the font contains.
        /// </summary>
        private Dictionary<char, SpriteFont.Glyph> glyphs;

        /// <summary>
        /// Ids below 22 load the Font1 family and others the Font2 family, suffixed with the zoom
        /// level. For example, id 5 at zoom 2 loads "font/Font12".
        /// </summary>
        public TemFont(int id)
        {
            this.id = id;

            if (this.id < 22)
                this.font = TCanvas.instance.Content.Load<SpriteFont>("font/Font1" + mGraphics.zoomLevel);
            else
                this.font = TCanvas.instance.Content.Load<SpriteFont>("font/Font2" + mGraphics.zoomLevel);

            this.glyphs = this.font.GetGlyphs();
        }

        public SpriteFont Font { get { return this.font; } }

        /// <summary>
        /// Uses the dictionary indexer, so a character missing from the font throws
        /// KeyNotFoundException.
        /// </summary>
        public SpriteFont.Glyph getGlyph(char c)
        {
            return this.glyphs[c];
        }

        /// <summary>
        /// Unlike getWidth and Height, this returns the size in zoomed pixels, without dividing by
        /// the zoom level.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 MeasureString(string s)
        {
            return this.font.MeasureString(s);
        }

        /// <summary>
        /// The cast binds before the division, so the width is truncated and then divided as
        /// integers: 50.7 pixels at zoom 2 gives 50 / 2 = 25.
        /// </summary>
        public int getWidth(string s)
        {
                return (int) this.font.MeasureString(s).X / mGraphics.zoomLevel;
        }

        public int Height
        {
            get
            {
                // Measures a single space to get the height of one line; the float is divided
                // first and truncated after, so 27.0 at zoom 2 gives 13.
                return (int)(this.font.MeasureString(" ").Y / mGraphics.zoomLevel);
            }
        }

        public void drawString(mGraphics g, string s, int x, int y, int anchor, int id)
        {
            s.Trim();
            // Every drawn style adds 9 to y. Ids 1 to 16 draw one pass in a single colour at x.
            // Ids 17 to 21 draw a first colour at x - 1 and the main colour at x - 2, both 3
            // pixels higher. Ids 22 to 26 draw the first colour twice at x - 1, at y and y + 1,
            // then the main colour at x - 2. Any other id, including 0, draws nothing. Colours are
            // set on g, so g keeps the colour of the last pass after the call.
            switch (id)
            {
                default:
                    return;
                case 1:
                    g.setColor(-65536);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 2:
                    g.setColor(-16776961);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 3:
                    g.setColor(-3276545);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 4:
                    g.setColor(-22016);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 5:
                    g.setColor(-16711936);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 6:
                    g.setColor(-256);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 7:
                    g.setColor(-1);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 8:
                    g.setColor(-16777216);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 9:
                    g.setColor(-16711681);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 10:
                    g.setColor(-1);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 11:
                    g.setColor(-256);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 12:
                    g.setColor(-11184811);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 13:
                    g.setColor(-65536);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 14:
                    g.setColor(-16744193);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 15:
                    g.setColor(-8075479);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 16:
                    g.setColor(-1122025);
                    g.drawString(s, x, y + 9, anchor, this);
                    return;
                case 17:
                    g.setColor(-16777216);
                    // This pass lies one pixel to the right of the main pass at x - 2, so it shows
                    // along the right edge of the text.
                    g.drawString(s, x - 1, y - 3 + 9, anchor, this);
                    g.setColor(-256);
                    g.drawString(s, x - 2, y - 3 + 9, anchor, this);
                    return;
                case 18:
                    g.setColor(-16777216);
                    g.drawString(s, x - 1, y - 3 + 9, anchor, this);
                    g.setColor(-65536);
                    g.drawString(s, x - 2, y - 3 + 9, anchor, this);
                    return;
                case 19:
                    g.setColor(-16777216);
                    g.drawString(s, x - 1, y - 3 + 9, anchor, this);
                    g.setColor(-16711936);
                    g.drawString(s, x - 2, y - 3 + 9, anchor, this);
                    return;
                case 20:
                    g.setColor(-16777216);
                    g.drawString(s, x - 1, y - 3 + 9, anchor, this);
                    g.setColor(-1);
                    g.drawString(s, x - 2, y - 3 + 9, anchor, this);
                    return;
                case 21:
                    g.setColor(-16777216);
                    g.drawString(s, x - 1, y - 3 + 9, anchor, this);
                    g.setColor(-680904);
                    g.drawString(s, x - 2, y - 3 + 9, anchor, this);
                    return;
                case 22:
                    g.setColor(0);
                    // Both of these passes are one pixel right of the main pass, and the second is
                    // one pixel lower, so the first colour shows to the right of the text and
                    // below it.
                    g.drawString(s, x - 1, y + 9, anchor, this);
                    g.drawString(s, x - 1, y + 1 + 9, anchor, this);
                    g.setColor(-256);
                    g.drawString(s, x - 2, y + 9, anchor, this);
                    return;
                case 23:
                    g.setColor(-11184811);
                    g.drawString(s, x - 1, y + 9, anchor, this);
                    g.drawString(s, x - 1, y + 1 + 9, anchor, this);
                    g.setColor(-54228);
                    g.drawString(s, x - 2, y + 9, anchor, this);
                    return;
                case 24:
                    g.setColor(-11184811);
                    g.drawString(s, x - 1, y + 9, anchor, this);
                    g.drawString(s, x - 1, y + 1 + 9, anchor, this);
                    g.setColor(-16711936);
                    g.drawString(s, x - 2, y + 9, anchor, this);
                    return;
                case 25:
                    g.setColor(-11184811);
                    g.drawString(s, x - 1, y + 9, anchor, this);
                    g.drawString(s, x - 1, y + 1 + 9, anchor, this);
                    g.setColor(-1);
                    g.drawString(s, x - 2, y + 9, anchor, this);
                    return;
                case 26:
                    g.setColor(-65536);
                    g.drawString(s, x - 1, y + 9, anchor, this);
                    g.drawString(s, x - 1, y + 1 + 9, anchor, this);
                    g.setColor(-256);
                    g.drawString(s, x - 2, y + 9, anchor, this);
                    return;
            }
        }

        /// <summary>
        /// Draws id1 one pixel lower first and then id2 on top at y, so id1 shows as a bottom edge
        /// under id2; both calls still add their own per-style offsets.
        /// </summary>
        public void drawString(mGraphics g, string s, int x, int y, int anchor, int id1, int id2)
        {
            this.drawString(g, s, x, y + 1, anchor, id1);
            this.drawString(g, s, x, y, anchor, id2);
        }
    }
}
