/*
 * Message pairs a signed-byte command code with a payload in a memory stream, set up for writing a
 * new payload or for reading received bytes. Data returns the stream's bytes, and cleanup closes
 * whichever wrapper exists.
 */
namespace network {

	using MyDataInputStream = Library.MyDataInputStream;
	using MyDataOutputStream = Library.MyDataOutputStream;

	public sealed class Message {
		public sbyte command;
		private System.IO.MemoryStream stream;
		private MyDataOutputStream dos;
		private MyDataInputStream dis;

		public Message() {
		}

		public Message(sbyte command) {
			this.command = command;
			stream = new System.IO.MemoryStream();
			dos = new MyDataOutputStream(stream);
		}

		/// <summary>
		/// Only a reader is created here, so writer() returns null for messages built from received
		/// bytes.
		/// </summary>
		public Message(sbyte command, byte[] data) {
			this.command = command;
			stream = new System.IO.MemoryStream(data);
			dis = new MyDataInputStream(stream);
		}

		public byte[] Data {
			get {
				// ToArray copies the whole stream contents, whatever the current read or write
				// position.
				return stream.ToArray();
			}
		}

		public MyDataInputStream reader() {
			return dis;
		}

		public MyDataOutputStream writer() {
			return dos;
		}

		public void cleanup() {
			try {
				if (dis != null) {
					dis.close();
				}

				if (dos != null) {
					dos.close();
				}
			} catch (System.IO.IOException) {
			}
		}
	}

}
