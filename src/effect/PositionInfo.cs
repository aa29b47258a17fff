using System;

namespace effect
{
    /// <summary>
    /// Plain holder for a point with optional direction and state bytes. Index starts at -1, and
    /// the parameterless constructor leaves the coordinates at zero.
    /// </summary>
    public sealed class PositionInfo
    {
        public int X, Y;
        public sbyte Direction, State;
        public short Index = -1;

        public PositionInfo(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public PositionInfo(int x, int y, int direction)
        {
            this.X = x;
            this.Y = y;
            this.Direction = (sbyte)direction;
        }

        public PositionInfo() { }
    }
}
