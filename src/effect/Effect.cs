/*
 * Base for frame-driven visual effects: each subclass implements update and paint, and four static
 * lists, shared by every subclass, hold effect instances.
 */
using Library;

namespace effect
{
public abstract class Effect
{
	public static ElementVector<Effect> ActiveEffects = new ElementVector<Effect>();

	public static ElementVector<Effect> PendingEffects = new ElementVector<Effect>();

	public static ElementVector<Effect> OverlayEffects = new ElementVector<Effect>();

	public static ElementVector<Effect> BackgroundEffects = new ElementVector<Effect>();

	public abstract void update();

	public abstract void paint(mGraphics g);
}
}
