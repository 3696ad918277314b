// Stand-in mail server: reads CRLF lines and exact byte counts from a connection, writes replies.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace StubServers.Mail
{
	public class LineStream
	{
		private readonly Stream stream;
		private readonly byte[] buffer = new byte[65536];
		private int pos;
		private int len;

		public LineStream(TcpClient client)
		{
			client.ReceiveTimeout = 10 * 60 * 1000;
			stream = client.GetStream();
		}

		private bool fill()
		{
			if (pos < len)
				return true;
			pos = 0;
			len = stream.Read(buffer, 0, buffer.Length);
			return len > 0;
		}

		/// <summary>One line without its CRLF (or LF); null when the client has gone.</summary>
		public byte[] ReadLineBytes()
		{
			MemoryStream line = new MemoryStream();
			while (true)
			{
				if (!fill())
					return line.Length > 0 ? line.ToArray() : null;
				byte b = buffer[pos++];
				if (b == 10)
				{
					byte[] result = line.ToArray();
					if (result.Length > 0 && result[result.Length - 1] == 13)
						System.Array.Resize(ref result, result.Length - 1);
					return result;
				}
				line.WriteByte(b);
			}
		}

		public string ReadLine()
		{
			byte[] line = ReadLineBytes();
			return line == null ? null : Encoding.UTF8.GetString(line);
		}

		public byte[] ReadExact(int count)
		{
			byte[] result = new byte[count];
			int done = 0;
			while (done < count)
			{
				if (!fill())
					throw new IOException("connection closed in the middle of a data chunk");
				int n = System.Math.Min(count - done, len - pos);
				System.Array.Copy(buffer, pos, result, done, n);
				pos += n;
				done += n;
			}
			return result;
		}

		public void WriteLine(string line)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		public void Write(byte[] bytes, int offset, int count)
		{
			stream.Write(bytes, offset, count);
		}
	}
}
