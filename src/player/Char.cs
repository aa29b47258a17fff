using Library;

namespace player
{
	public class Char
	{
		public virtual void update() { }
		public virtual void paint(mGraphics g) { }
	}
}
