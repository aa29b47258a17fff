using System;
using System.IO;

namespace Library
{
    /// <summary>
    /// Writes big-endian data, high byte first, in the style of Java's DataOutputStream. It is the
    /// writer that MyDataInputStream reads back.
    /// </summary>
    public class MyDataOutputStream
    {
        public MyDataOutputStream(Stream outputstream)
        {
            this.myStream = outputstream;
        }

        /// <summary>
        /// The running count saturates at int.MaxValue instead of wrapping to a negative value when
        /// the sum overflows.
        /// </summary>
        private void incCount(int i)
        {
            int j = this.written + i;
            if (j < 0)
                j = 2147483647;
            this.written = j;
        }

        public void write(byte[] buffer)
        {
            write(buffer, 0, buffer.Length);
        }

        public void write(byte[] buffer, int offset, int length)
        {
            myStream.Write(buffer, offset, length);
            incCount(length);
        }

        /// <summary>
        /// Writes the low 8 bits of the value; the rest are dropped, so 300 is written as 44.
        /// </summary>
        public void writeByte(int v)
        {
            myStream.WriteByte((byte)v);
            incCount(1);
        }

        public void writeBoolean(bool v)
        {
            myStream.WriteByte((byte)(v ? 1 : 0));
            incCount(1);
        }

        /// <summary>
        /// Writes the low 16 bits of the value, high byte first.
        /// </summary>
        public void writeShort(int v)
        {
            myStream.WriteByte((byte)((v >> 8) & 0xff));
            myStream.WriteByte((byte)(v & 0xff));
            incCount(2);
        }

        public void writeInt(int v)
        {
            myStream.WriteByte((byte)((v >> 24) & 0xff));
            myStream.WriteByte((byte)((v >> 16) & 0xff));
            myStream.WriteByte((byte)((v >> 8) & 0xff));
            myStream.WriteByte((byte)(v & 0xff));
            incCount(4);
        }

        /// <summary>
        /// Writes Java's modified UTF-8: an unsigned 16-bit byte length, then U+0001..U+007F as one
        /// byte, U+0000 and U+0080..U+07FF as two bytes and the rest as three bytes. A string that
        /// needs more than 65535 bytes throws FormatException and writes nothing.
        /// </summary>
        public void writeUTF(System.String str)
        {
            int strlen = str.Length;
            int utflen = 0;
            for (int i = 0; i < strlen; i++)
            {
                int c = str[i];
                if (c >= 0x0001 && c <= 0x007F)
                    utflen++;
                else if (c > 0x07FF)
                    utflen += 3;
                else
                    utflen += 2;
            }
            if (utflen > 65535)
                throw new FormatException("encoded string too long: " + utflen + " bytes");

            byte[] bytes = new byte[utflen + 2];
            int count = 0;
            bytes[count++] = (byte)((utflen >> 8) & 0xff);
            bytes[count++] = (byte)(utflen & 0xff);
            for (int i = 0; i < strlen; i++)
            {
                int c = str[i];
                if (c >= 0x0001 && c <= 0x007F)
                {
                    bytes[count++] = (byte)c;
                }
                else if (c > 0x07FF)
                {
                    bytes[count++] = (byte)(0xE0 | ((c >> 12) & 0x0F));
                    bytes[count++] = (byte)(0x80 | ((c >> 6) & 0x3F));
                    bytes[count++] = (byte)(0x80 | (c & 0x3F));
                }
                else
                {
                    bytes[count++] = (byte)(0xC0 | ((c >> 6) & 0x1F));
                    bytes[count++] = (byte)(0x80 | (c & 0x3F));
                }
            }
            write(bytes, 0, utflen + 2);
        }

        public void flush()
        {
            this.myStream.Flush();
        }

        public void close()
        {
            this.myStream.Close();
        }

        protected Stream myStream;
        protected int written;
    }
}
