/*
 * Opens a TCP connection and exposes it as a pair of data streams, one for reading and one for
 * writing, that both wrap the same network stream.
 */
using System;
using System.Net.Sockets;

namespace Library
{
	public class mSocket
	{
		
		/// <summary>
		/// If the connection fails the exception is logged and then rethrown to the caller.
		/// </summary>
		public mSocket(System.String host, int port)
		{
			try
			{
				client = new TcpClient(host, port);
                this.inputStream = new MyDataInputStream(client.GetStream());
                this.outputStream = new MyDataOutputStream(client.GetStream());
			}
			catch (System.Exception e)
			{
				SupportClass.WriteStackTrace(e);
				throw;
			}
		}
		
        public virtual MyDataInputStream InputStream
		{
			get
			{
				return inputStream;
			}
			
		}
        public virtual MyDataOutputStream OutputStream
		{
			get
			{
				return outputStream;
			}
			
		}
		public virtual bool KeepAlive
		{
			set
			{
			}
			
		}
		
		/// <summary>
		/// Closes the input stream, then the output stream, then the client. If any step throws,
		/// the exception is logged and the remaining steps are skipped.
		/// </summary>
		public virtual void  close()
		{
			try
			{
				inputStream.close();
				outputStream.close();
				client.Close();
			}
			catch (System.Exception e)
			{
				SupportClass.WriteStackTrace(e);
			}
		}


        internal TcpClient client;

        internal MyDataInputStream inputStream;
        internal MyDataOutputStream outputStream;
	}
}
