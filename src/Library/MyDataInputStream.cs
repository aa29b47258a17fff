/*
 * Reads big-endian primitives and length-prefixed modified UTF-8 strings from a wrapped stream, in
 * the manner of Java's DataInputStream. Every reader adds to a running byte count through
 * incCount. The fixed-size readers read single bytes with ReadByte and throw EndOfStreamException
 * when any of those bytes hits the end. readUTF reuses two scratch buffers kept on the instance,
 * so one instance must not be read from two threads at once.
 */
using System;
using System.IO;

namespace Library
{
    public class MyDataInputStream
    {
        public MyDataInputStream(Stream inputstream)
        {
            this.myStream = inputstream;
        }

        /// <summary>
        /// Adds i to the count; if the sum wraps past int.MaxValue into a negative number, the
        /// count is pinned at int.MaxValue instead.
        /// </summary>
        private void incCount(int i)
        {
            int j = this.readen + i;
            if (j < 0)
                j = 2147483647;
            this.readen = j;
        }

        public int read()
        {
            incCount(1);
            return myStream.ReadByte();
        }

        public int read(byte[] buffer)
        {
            incCount(buffer.Length);
            return SupportClass.ReadInput(myStream, buffer, 0, buffer.Length);
        }

        public int read(byte[] buffer, int offset, int length)
        {
            incCount(length);
            return SupportClass.ReadInput(myStream, buffer, offset, length);
        }

        public void readFully(byte[] buffer)
        {
            readFully(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Loops because one ReadInput call may return fewer bytes than asked. A negative result
        /// means the stream ended before length bytes arrived. Each pass adds the bytes it actually
        /// received to the count.
        /// </summary>
        public void readFully(byte[] buffer, int offset, int length)
        {
            if (length < 0)
            {
                throw new IndexOutOfRangeException();
            }
            int count;
            for (int total = 0; total < length; total += count)
            {
                count = SupportClass.ReadInput(myStream, buffer, offset + total, length - total);
                if (count < 0)
                {
                    throw new EndOfStreamException();
                }
                incCount(count);
            }
        }

        public bool readBoolean()
        {
            incCount(1);
            int i = myStream.ReadByte();
            if (i < 0)
                throw new EndOfStreamException();
            return i != 0;
        }

        public sbyte readByte()
        {
            incCount(1);
            int i = myStream.ReadByte();
            if (i < 0)
                throw new EndOfStreamException();
            else
                return (sbyte)i;
        }

        public int readUnsignedByte()
        {
            incCount(1);
            int i = myStream.ReadByte();
            if (i < 0)
                throw new EndOfStreamException();
            else
                return i;
        }

        /// <summary>
        /// ReadByte returns -1 at end of stream, so OR-ing the results is negative if either byte
        /// is missing. Bytes 0xFF 0xFE give 65534, which the cast turns into -2; readUnsignedShort
        /// keeps 65534.
        /// </summary>
        public short readShort()
        {
            incCount(2);
            int i = myStream.ReadByte();
            int j = myStream.ReadByte();
            if ((i | j) < 0)
                throw new EndOfStreamException();
            else
                return (short)((i << 8) + j);
        }

        public int readUnsignedShort()
        {
            incCount(2);
            int i = myStream.ReadByte();
            int j = myStream.ReadByte();
            if ((i | j) < 0)
                throw new EndOfStreamException();
            else
                return (i << 8) + j;
        }

        public char readChar()
        {
            incCount(2);
            int i = myStream.ReadByte();
            int j = myStream.ReadByte();
            if ((i | j) < 0)
                throw new EndOfStreamException();
            else
                return (char)((i << 8) + j);
        }

        /// <summary>
        /// Shifting the first byte left by 24 sets the sign bit when it is 0x80 or more, so bytes
        /// 0xFF 0xFF 0xFF 0xFF give -1 without a separate cast.
        /// </summary>
        public int readInt()
        {
            incCount(4);
            int i = myStream.ReadByte();
            int j = myStream.ReadByte();
            int k = myStream.ReadByte();
            int l = myStream.ReadByte();
            if ((i | j | k | l) < 0)
                throw new EndOfStreamException();
            else
                return (i << 24) + (j << 16) + (k << 8) + l;
        }

        /// <summary>
        /// Each byte is widened to long before shifting, because shifting an int by 32 or more
        /// would use only the low five bits of the shift count.
        /// </summary>
        public long readLong()
        {
            incCount(8);
            int b1 = myStream.ReadByte();
            int b2 = myStream.ReadByte();
            int b3 = myStream.ReadByte();
            int b4 = myStream.ReadByte();
            int b5 = myStream.ReadByte();
            int b6 = myStream.ReadByte();
            int b7 = myStream.ReadByte();
            int b8 = myStream.ReadByte();
            if ((b1 | b2 | b3 | b4 | b5 | b6 | b7 | b8) < 0)
                throw new EndOfStreamException();
            else
                return ((long)b1 << 56) + ((long)b2 << 48) + ((long)b3 << 40) + ((long)b4 << 32) + ((long)b5 << 24) + ((long)b6 << 16) + ((long)b7 << 8) + (long)b8;
        }

        /// <summary>
        /// Reads a two-byte length, then exactly that many bytes, and decodes them. A byte from
        /// 0x00 to 0x7F is one character; a lead byte with high nibble 12 or 13 starts a two-byte
        /// sequence, and 14 starts a three-byte one. Nibbles 8 to 11 and 15 are rejected with
        /// FormatException, as is a follow-on byte whose top two bits are not 10. For example, C3
        /// A9 gives (0x03 &lt;&lt; 6) | 0x29 = 0xE9.
        /// </summary>
        public System.String readUTF()
        {
            int utfLength = readUnsignedShort();
            byte[] bytes = null;
            char[] chars = null;
            // The scratch arrays are replaced, with ones twice the needed length, only when they
            // are too small, so repeated short strings allocate nothing.
            if (bytearr == null || bytearr.Length < utfLength)
            {
                bytearr = new byte[utfLength * 2];
                chararr = new char[utfLength * 2];
            }
            chars = chararr;
            bytes = bytearr;
            int count = 0;
            int charCount = 0;
            readFully(bytes, 0, utfLength);
            // Fast path: copies plain ASCII bytes directly until the first byte above 127, and the
            // general loop below then takes over from that position.
            while (count < utfLength)
            {
                int ascii = bytes[count] & 0xff;
                if (ascii > 127)
                    break;
                count++;
                chars[charCount++] = (char)ascii;
            }
            while (count < utfLength)
            {
                int first = bytes[count] & 0xff;
                switch (first >> 4)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        count++;
                        chars[charCount++] = (char)first;
                        break;

                    case 12:
                    case 13:
                        if ((count += 2) > utfLength)
                            throw new FormatException("malformed input: partial character at end");
                        byte second = bytes[count - 1];
                        if ((second & 0xc0) != 128)
                            throw new FormatException("malformed input around byte " + count);
                        chars[charCount++] = (char)(((first & 0x1f) << 6) | second & 0x3f);
                        break;

                    case 14:
                        if ((count += 3) > utfLength)
                            throw new FormatException("malformed input: partial character at end");
                        byte middle = bytes[count - 2];
                        byte last = bytes[count - 1];
                        if ((middle & 0xc0) != 128 || (last & 0xc0) != 128)
                            throw new FormatException("malformed input around byte " + (count - 1));
                        chars[charCount++] = (char)(((first & 0xf) << 12) | ((middle & 0x3f) << 6) | last & 0x3f);
                        break;

                    default:
                        throw new FormatException("malformed input around byte " + count);
                }
            }
            incCount(charCount);
            return new System.String(chars, 0, charCount);
        }

        /// <summary>
        /// Computes the bytes left as Length minus Position, so it needs a stream that supports
        /// seeking; Rms.loadRMS uses it on file streams to size its buffer.
        /// </summary>
        public int avalable()
        {
            return (int)(this.myStream.Length - this.myStream.Position);
        }
        public long Position
        {
            set { this.myStream.Position = value; }
            get { return (int)this.myStream.Position; }
        }

        public void close()
        {
            this.myStream.Close();
        }

        protected Stream myStream;
        protected int readen;
        private byte[] bytearr;
        private char[] chararr;
    }
}
