/*
 * Writes one value of each kind with MyDataOutputStream, checks the big-endian bytes of the
 * fixed-size values, and reads everything back in the same order with MyDataInputStream.
 */
using System.IO;
using Library;
using Xunit;

namespace PeltaRa.Tests
{
	public class StreamTests
	{
		[Fact]
		public void WhatTheWriterWritesTheReaderReadsBack()
		{
			MemoryStream buffer = new MemoryStream();
			MyDataOutputStream writer = new MyDataOutputStream(buffer);
			writer.writeByte(-5);
			writer.writeBoolean(true);
			writer.writeShort(-300);
			writer.writeInt(123456789);
			writer.writeUTF("Tiếng Việt \u0000");
			writer.write(new byte[] { 1, 2, 3 });
			writer.flush();
			byte[] bytes = buffer.ToArray();
			// -5 is 0xFB, true is 1, -300 is 0xFED4 (65536 - 300 = 65236) and 123456789 is
			// 0x075BCD15, each written high byte first.
			Assert.Equal(new byte[] { 0xFB, 1, 0xFE, 0xD4, 0x07, 0x5B, 0xCD, 0x15 }, bytes[0..8]);

			MyDataInputStream reader = new MyDataInputStream(new MemoryStream(bytes));
			Assert.Equal(-5, reader.readByte());
			Assert.True(reader.readBoolean());
			Assert.Equal(-300, reader.readShort());
			Assert.Equal(123456789, reader.readInt());
			Assert.Equal("Tiếng Việt \u0000", reader.readUTF());
			// Only the three raw bytes remain after the string, so the string used exactly the
			// bytes its length prefix gave.
			Assert.Equal(3, reader.avalable());
		}
	}
}
