/*
 * Collects static helpers for random numbers, for reading length-prefixed byte blocks from
 * messages or streams, and for formatting numbers and durations and splitting strings. The three
 * block readers share ReadBlock, passing it the four-byte length they have already read and a read
 * callback. Each block reader turns any exception into a logged stack trace and a null result, so
 * callers must check for null.
 */
using System;
using System.IO;
using System.Text;
using network;

namespace Library
{
    public sealed class NinjaUtil
    {
        public static int NextRandom(int max)
        {
            return random.Next(max);
        }

        /// <summary>
        /// random.Next(14) gives 0 to 13, so the result always lies between -7 and 6.
        /// </summary>
        public static int NextOffset(int from, int to)
        {
            return -7 + random.Next(14);
        }

        /// <summary>
        /// Copies in chunks of at most 4096 bytes and never asks for more than is still missing. A
        /// read that returns zero or less ends with EndOfStreamException. For length 10000 with
        /// full reads the chunks are 4096, 4096 and 1808; a length of 0 returns an empty array
        /// without reading.
        /// </summary>
        private static byte[] ReadBlock(int length, Func<byte[], int, int, int> read)
        {
            if (length < 0)
                throw new OverflowException();
            MemoryStream result = new MemoryStream();
            byte[] buffer = new byte[Math.Min(length, 4096)];
            while (result.Length < length)
            {
                int count = read(buffer, 0, (int)Math.Min(buffer.Length, length - result.Length));
                if (count <= 0)
                    throw new EndOfStreamException();
                result.Write(buffer, 0, count);
            }
            return result.ToArray();
        }

        public static byte[] ReadMessagePayload(Message message)
        {
            try
            {
                // The length comes first, read as an int from the message reader, followed by
                // exactly that many bytes; a negative length throws OverflowException inside
                // ReadBlock.
                return ReadBlock(message.reader().readInt(), (b, o, n) => message.reader().read(b, o, n));
            }
            catch (System.Exception e)
            {
                SupportClass.WriteStackTrace(e);
                return null;
            }
        }

        public static byte[] ReadMessageBody(Message message)
        {
            try
            {
                return ReadBlock(message.reader().readInt(), (b, o, n) => message.reader().read(b, o, n));
            }
            catch (System.Exception e)
            {
                SupportClass.WriteStackTrace(e);
                return null;
            }
        }

        public static byte[] ReadStreamPayload(MyDataInputStream stream)
        {
            try
            {
                return ReadBlock(stream.readInt(), (b, o, n) => stream.read(b, o, n));
            }
            catch (System.Exception e)
            {
                SupportClass.WriteStackTrace(e);
                return null;
            }
        }

        /// <summary>
        /// Replaces non-overlapping matches from left to right. For "aaa" with find "aa" and
        /// replacement "b", the first match becomes "b" and the leftover "a" is appended, giving
        /// "ba".
        /// </summary>
        public static string ReplaceAll(string text, string find, string replacement)
        {
            StringBuilder builder = new StringBuilder();
            int index;
            while ((index = text.IndexOf(find)) != -1)
            {
                builder.Append(text.Substring(0, index) + replacement);
                text = text.Substring(index + find.Length);
            }

            builder.Append(text);
            return builder.ToString();
        }

        /// <summary>
        /// Counts each digit's distance k from the right end and puts a '.' after that digit when k
        /// is a positive multiple of 3, so "-1234567" becomes "-1.234.567". The sign is split off
        /// first so that it is not counted as a digit; an empty string returns "".
        /// </summary>
        public static string FormatThousands(string number)
        {
            string result = "";
            string sign = "";
            if (number.Equals(""))
            {
                return result;
            }
            else
            {
                if (number[0] == '-')
                {
                    sign = "-";
                    number = number.Substring(1);
                }

                for (int i = number.Length - 1; i >= 0; --i)
                {
                    if ((number.Length - 1 - i) % 3 == 0 && number.Length - 1 - i > 0)
                    {
                        result = number[i].ToString() + "." + result;
                    }
                    else
                    {
                        result = number[i].ToString() + result;
                    }
                }

                return sign + result;
            }
        }

        public static void SendSms(string content, short number)
        {
            new model.Command("", Game3.CCanvas.GetInstance(), 88827, (object)null);
            new model.Command("", Game3.CCanvas.GetInstance(), 88828, (object)null);
            Game3.GameMidlet.SendMessageTo(content, "sms://" + number);
        }

        public static void Ignore(string text)
        {
        }

        /// <summary>
        /// Breaks seconds into days, hours, minutes and seconds, and shows only the two largest
        /// units: 90061 gives "1d1h", 3725 gives "1h2'" and 65 gives "01:05". Minutes and seconds
        /// are padded to two digits only in the last form.
        /// </summary>
        public static string FormatDuration(int seconds)
        {
            int minutes = 0;
            if (seconds >= 60)
            {
                minutes = seconds / 60;
                seconds %= 60;
            }

            int hours = 0;
            if (minutes >= 60)
            {
                hours = minutes / 60;
                minutes %= 60;
            }

            int days = 0;
            if (hours >= 24)
            {
                days = hours / 24;
                hours %= 24;
            }

            string result = "";
            if (days > 0)
            {
                result = result + days;
                result = result + "d";
                result = result + hours + "h";
            }
            else if (hours > 0)
            {
                result = result + hours;
                result = result + "h";
                result = result + minutes + "'";
            }
            else
            {
                if (minutes > 9)
                {
                    result = result + minutes;
                }
                else
                {
                    result = result + "0" + minutes;
                }

                result = result + ":";
                if (seconds > 9)
                {
                    result = result + seconds;
                }
                else
                {
                    result = result + "0" + seconds;
                }
            }

            return result;
        }

        /// <summary>
        /// Always returns at least one part: text without the separator yields itself, and "a,,b"
        /// split on "," yields "a", "" and "b". A trailing separator adds a trailing empty string.
        /// </summary>
        public static string[] SplitString(string text, string separator)
        {
            ElementVector<string> parts = new ElementVector<string>();
            int index = text.IndexOf(separator);
            string[] result;
            while (index >= 0)
            {
                parts.addElement(text.Substring(0, index));
                index = (text = text.Substring(index + separator.Length)).IndexOf(separator);
            }

            parts.addElement(text);
            result = new string[parts.size()];
            if (parts.size() > 0)
            {
                for (int i = 0; i < parts.size(); ++i)
                {
                    result[i] = parts.elementAt(i);
                }
            }

            return result;
        }

        private static System.Random random = new System.Random();
        public static string PrimaryText = null;
        public static string SecondaryText = null;
        public static string DefaultText = null;
    }
}
