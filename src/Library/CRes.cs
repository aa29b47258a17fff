/*
 * Integer math and text helpers for game code. Sine, cosine and arctangent work in whole degrees
 * and read lookup tables built once in the static constructor, in a fixed-point scale where 1024
 * is one, which the scaled helpers remove with >> 10. Integer square root and distance use
 * Newton's iteration; the rest covers random ranges, recursive string splitting, half-open
 * rectangle tests, clip reset and a remaining-time formatter.
 */
using System;
using System.Linq;
using javax.microedition.lcdui;

namespace Library
{
	public sealed class CRes
	{
		static CRes()
		{
			CRes.RandomGenerator = new System.Random();
			// Quarter-wave table indexed by degree 0..90, rising from 0 to 1024; Sin and Cos reach
			// the other quadrants by reflection.
			CRes.SinTable = new short[]
			{
				0, 18, 36, 54, 71, 89, 107, 125, 143, 160,
				178, 195, 213, 230, 248, 265, 282, 299, 316, 333,
				350, 367, 384, 400, 416, 433, 449, 465, 481, 496,
				512, 527, 543, 558, 573, 587, 602, 616, 630, 644,
				658, 672, 685, 698, 711, 724, 737, 749, 761, 773,
				784, 796, 807, 818, 828, 839, 849, 859, 868, 878,
				887, 896, 904, 912, 920, 928, 935, 943, 949, 956,
				962, 968, 974, 979, 984, 989, 994, 998, 1002, 1005,
				1008, 1011, 1014, 1016, 1018, 1020, 1022, 1023, 1023, 1024,
				1024
			};
			CRes.CosTable = new short[91];
			CRes.TanTable = new int[91];
			for (int i = 0; i <= 90; i++)
			{
				// Cosine is sine read from the other end: cos(i) = sin(90 - i).
				CRes.CosTable[i] = CRes.SinTable[90 - i];
				if (CRes.CosTable[i] == 0)
				{
					// At 90 degrees the cosine is 0, so int.MaxValue stands for the infinite
					// tangent and also guarantees Atan2's search finds a match.
					CRes.TanTable[i] = int.MaxValue;
				}
				else
				{
					// Tangent in the same 1024 scale, e.g. at 45 degrees both tables hold 724, so
					// (724 << 10) / 724 = 1024.
					CRes.TanTable[i] = (CRes.SinTable[i] << 10) / CRes.CosTable[i];
				}
			}
		}

		/// <summary>
		/// Folds the angle into the first quadrant with the matching sign, e.g. 100 reads
		/// SinTable[80], 200 reads -SinTable[20] and 300 reads -SinTable[60].
		/// </summary>
		public static int Sin(int angle)
		{
			angle = CRes.NormalizeAngle(angle);
			int result;
			if (angle >= 0 && angle < 90)
			{
				result = CRes.SinTable[angle];
			}
			else if (angle >= 90 && angle < 180)
			{
				result = CRes.SinTable[180 - angle];
			}
			else if (angle >= 180 && angle < 270)
			{
				result = -CRes.SinTable[angle - 180];
			}
			else
			{
				result = -CRes.SinTable[360 - angle];
			}
			return result;
		}

		/// <summary>
		/// Negative in the second and third quadrants, e.g. 120 reads -CosTable[60] and 300 reads
		/// CosTable[60].
		/// </summary>
		public static int Cos(int angle)
		{
			angle = CRes.NormalizeAngle(angle);
			int result;
			if (angle >= 0 && angle < 90)
			{
				result = CRes.CosTable[angle];
			}
			else if (angle >= 90 && angle < 180)
			{
				result = -CRes.CosTable[180 - angle];
			}
			else if (angle >= 180 && angle < 270)
			{
				result = -CRes.CosTable[angle - 180];
			}
			else
			{
				result = CRes.CosTable[360 - angle];
			}
			return result;
		}

		/// <summary>
		/// Takes x first. Finds the smallest whole degree whose table tangent reaches |y/x| in the
		/// 1024 scale, then moves it into the quadrant given by the signs, e.g. x = -10, y = 10
		/// gives ratio 1024, first match 45, result 135. With x = 0 the result is 90 for positive y
		/// and 270 otherwise, y = 0 included.
		/// </summary>
		public static int Atan2(int x, int y)
		{
			int angle;
			if (x != 0)
			{
				int ratio = System.Math.Abs((y << 10) / x);
				angle = 0;
				for (int i = 0; i <= 90; i++)
				{
					if (CRes.TanTable[i] >= ratio)
					{
						angle = i;
						break;
					}
				}
				if (y >= 0 && x < 0)
				{
					angle = 180 - angle;
				}
				if (y < 0 && x < 0)
				{
					angle += 180;
				}
				if (y < 0 && x >= 0)
				{
					angle = 360 - angle;
				}
			}
			else
			{
				angle = ((y > 0) ? 90 : 270);
			}
			return angle;
		}

		/// <summary>
		/// Adds or subtracts 360 only once, so it maps -360..719 onto 0..359.
		/// </summary>
		public static int NormalizeAngle(int angle)
		{
			if (angle >= 360)
			{
				angle -= 360;
			}
			if (angle < 0)
			{
				angle += 360;
			}
			return angle;
		}

		public static int CosScaled(int angle, int length)
		{
			// Scales the 1024-based cosine by length and shifts the scale away, e.g. angle 0,
			// length 50 gives 1024 * 50 >> 10 = 50.
			return CRes.Cos(CRes.NormalizeAngle(angle)) * length >> 10;
		}

		public static int SinScaled(int angle, int length)
		{
			return CRes.Sin(CRes.NormalizeAngle(angle)) * length >> 10;
		}

		public static int RandomRange(int min, int max)
		{
			// The result lies in [min, max): max itself is never returned; equal bounds give min,
			// and Random.Next throws when max is below min.
			return min + CRes.RandomGenerator.Next(max - min);
		}

		/// <summary>
		/// Rounded-down Euclidean distance by Newton's iteration on the squared distance, stopping
		/// once two guesses differ by at most 1. E.g. (0,0) to (3,4): squared 25, guesses 13, 6, 5,
		/// result 5.
		/// </summary>
		public static int Distance(int x1, int y1, int x2, int y2)
		{
			int squared = (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
			int result;
			if (squared <= 0)
			{
				result = 0;
			}
			else
			{
				int root = (squared + 1) / 2;
				int previous;
				do
				{
					previous = root;
					root = root / 2 + squared / (root * 2);
				}
				while (System.Math.Abs(previous - root) > 1);
				result = root;
			}
			return result;
		}

		public static int RandomNext(int k)
		{
			return CRes.RandomGenerator.Next(k);
		}

		public static int abs(int k)
		{
			int result;
			if (k <= 0)
			{
				result = -k;
			}
			else
			{
				result = k;
			}
			return result;
		}

		public static void resetTranslate(mGraphics g)
		{
			// Moves back by the current offset to reach the origin, then clips to the CCanvas
			// screen size; all values are logical units that mGraphics scales.
			g.translate(-g.TranslateX, -g.TranslateY);
			g.setClip(0, 0, Game3.CCanvas.ScreenWidth, Game3.CCanvas.ScreenHeight);
		}

		/// <summary>
		/// Call with index 0. Each match recurses on the rest with index + 1, the last call
		/// allocates the array at its final size, and each level fills its own slot on the way
		/// back, e.g. "a,b" with "," gives ["a", "b"].
		/// </summary>
		public static string[] SplitRecursive(string text, string separator, int index)
		{
			string[] parts;
			int position;
			if ((position = text.IndexOf(separator)) >= 0)
			{
				parts = CRes.SplitRecursive(text.Substring(position + separator.Length), separator, index + 1);
			}
			else
			{
				parts = new string[index + 1];
				position = text.Length;
			}
			parts[index] = text.Substring(0, position);
			return parts;
		}

        /// <summary>
        /// Formats the time left until startMillis + durationMillis as two units with a zero-padded
        /// second one: 90061 s gives "1d01h", 3725 s gives "1h02m", 75 s gives "1m15s" and 5 s
        /// gives "05s". Returns "" once the time has passed.
        /// </summary>
        public static string FormatRemainingTime(long startMillis, int durationMillis)
        {
            string result = "";
            long millis = startMillis + durationMillis;
            long seconds;
            // DateTime.Now ticks minus the Unix-epoch tick count, divided by 10000, gives
            // local-clock milliseconds since the Unix epoch.
            if ((seconds = (millis - (DateTime.Now.Ticks - 621355968000000000L) / 10000L) / 1000L) <= 0L)
            {
                return "";
            }
            long days = 0L;
            long hours = 0L;
            long minutes = seconds / 60L;
            // Only the matching branch below overwrites these, so each output uses the largest
            // unit plus the next one down.
            long secs = seconds;
            if (seconds >= 86400L)
            {
                days = seconds / 86400L;
                hours = seconds % 86400L / 3600L;
            }
            else if (seconds >= 3600L)
            {
                hours = seconds / 3600L;
                minutes = seconds % 3600L / 60L;
            }
            else if (seconds >= 60L)
            {
                secs = seconds % 60L;
            }
            else
            {
                secs = seconds;
            }
            string text;
            if (days > 0L)
            {
                if (days >= 10L)
                {
                    text = ((hours < 1L) ? string.Concat(days, "d") : ((hours < 10L) ? (days + "d0" + hours + "h") : (days + "d" + hours + "h")));
                }
                else
                {
                    if (days >= 10L)
                    {
                        return result;
                    }
                    text = ((hours < 1L) ? string.Concat(days, "d") : ((hours < 10L) ? (days + "d0" + hours + "h") : (days + "d" + hours + "h")));
                }
            }
            else if (hours > 0L)
            {
                if (hours >= 10L)
                {
                    text = ((minutes < 1L) ? string.Concat(hours, "h") : ((minutes < 10L) ? (hours + "h0" + minutes + "m") : (hours + "h" + minutes + "m")));
                }
                else
                {
                    if (hours >= 10L)
                    {
                        return result;
                    }
                    text = ((minutes < 1L) ? string.Concat(hours, "h") : ((minutes < 10L) ? (hours + "h0" + minutes + "m") : (hours + "h" + minutes + "m")));
                }
            }
            else if (minutes > 0L)
            {
                if (minutes >= 10L)
                {
                    if (secs >= 10L)
                    {
                        text = minutes + "m" + secs + "s";
                    }
                    else
                    {
                        if (secs >= 10L)
                        {
                            return result;
                        }
                        text = minutes + "m0" + secs + "s";
                    }
                }
                else
                {
                    if (minutes >= 10L)
                    {
                        return result;
                    }
                    if (secs >= 10L)
                    {
                        text = minutes + "m" + secs + "s";
                    }
                    else
                    {
                        if (secs >= 10L)
                        {
                            return result;
                        }
                        text = minutes + "m0" + secs + "s";
                    }
                }
            }
            else
            {
                text = ((secs < 10L) ? ("0" + secs + "s") : (secs + "s"));
            }
            result = text;
            return result;
        }

		public static void println(string string_Renamed)
		{
			SupportClass.WriteLine(string_Renamed);
		}

		/// <summary>
		/// Half-open: a point on the right or bottom edge (px == x + w or py == y + h) is outside.
		/// </summary>
		public static bool inRect(int px, int py, int x, int y, int w, int h)
		{
			return px >= x && px < x + w && py >= y && py < y + h;
		}

		/// <summary>
		/// Newton's iteration returning the rounded-down root, e.g. 25: guesses 13, 6, 5, stop at
		/// 5; zero and negative input give 0.
		/// </summary>
		public static int sqrt(int numb)
		{
			int result;
			if (numb <= 0)
			{
				result = 0;
			}
			else
			{
				int guess = (numb + 1) / 2;
				int next;
				for (;;)
				{
					next = guess / 2 + numb / (guess << 1);
					if (System.Math.Abs(guess - next) <= 1)
					{
						break;
					}
					guess = next;
				}
				result = next;
			}
			return result;
		}

		static short[] SinTable;

		static short[] CosTable;

		static int[] TanTable;

		static System.Random RandomGenerator;
	}
}
