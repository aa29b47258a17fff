/*
 * Static score, elapsed-time and pause values shared program-wide, with no instances needed.
 */
namespace Auth
{
	public sealed class AppState
	{
		public static int Score;
		public static long Elapsed;
		public static bool Paused;
	}
}
