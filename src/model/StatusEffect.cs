/*
 * Pairs a template from the shared Templates table with an amount and slot.
 */
using Auth;

namespace model
{
	public sealed class StatusEffect
	{
		public static Slot[] Templates;

		public int Amount;

		public int Seconds;

		public short Slot;

		public Slot Template;

		public StatusEffect(sbyte templateIndex, int amount, int milliseconds, short slot)
		{
			this.Template = StatusEffect.Templates[templateIndex];
			this.Amount = amount;
			// Milliseconds are truncated to whole seconds, e.g. 2500 becomes 2.
			this.Seconds = milliseconds / 1000;
			this.Slot = slot;
		}
	}
}
