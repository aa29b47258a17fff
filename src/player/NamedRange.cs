namespace player
{
	/// <summary>
	/// A named point on the map, kept in GameScr.Parties: Min is its x and Max its y. Enabled asks
	/// for the highlight image on the next frame; the drawing clears it again.
	/// </summary>
	public class NamedRange
	{
		public string Label;

		public int Min;

		public int Max;

		public bool Enabled;

		public NamedRange(string label, short min, short max)
		{
			this.Label = label;
			this.Min = min;
			this.Max = max;
		}
	}
}
