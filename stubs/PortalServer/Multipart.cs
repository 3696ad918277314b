// Stand-in portal: reads a multipart/form-data body (as FNSPortalUtil.sendMultipartHTTPPost writes
// it) into text fields and one file.
using System;
using System.Collections.Generic;
using System.Text;

namespace StubServers.Portal
{
	public class Multipart
	{
		public readonly Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string FileName;
		public byte[] File;

		/// <summary>
		/// Only one file part is kept: each part with a filename replaces FileName and File, so the
		/// last one wins, although multipart/form-data (RFC 7578) allows several files in one body.
		/// A repeated text field likewise keeps its last value.
		/// </summary>
		public Multipart(string contentType, byte[] body)
		{
			string boundary = null;
			foreach (string p in contentType.Split(';'))
			{
				string t = p.Trim();
				if (t.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
					boundary = t.Substring(9).Trim('"');
			}
			if (boundary == null)
				throw new FormatException("Нет границы частей (boundary) в Content-Type");

			byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			byte[] all = new byte[body.Length + 2];
			all[0] = 13;
			all[1] = 10;
			Buffer.BlockCopy(body, 0, all, 2, body.Length);

			int at = indexOf(all, delimiter, 0);
			while (at >= 0)
			{
				int start = at + delimiter.Length;
				if (start + 1 < all.Length && all[start] == (byte)'-' && all[start + 1] == (byte)'-')
					break;
				int next = indexOf(all, delimiter, start);
				if (next < 0)
					break;
				int headersStart = indexOf(all, new byte[] { 13, 10 }, start) + 2;
				int headersEnd = indexOf(all, new byte[] { 13, 10, 13, 10 }, headersStart);
				if (headersStart < 2 || headersEnd < 0 || headersEnd > next)
					throw new FormatException("Неверная часть multipart");
				string headers = Encoding.UTF8.GetString(all, headersStart, headersEnd - headersStart);
				int contentStart = headersEnd + 4;
				byte[] content = new byte[next - contentStart];
				Buffer.BlockCopy(all, contentStart, content, 0, content.Length);

				string name = parameter(headers, "name");
				string fileName = parameter(headers, "filename");
				if (fileName != null)
				{
					FileName = fileName;
					File = content;
				}
				else if (name != null)
					Fields[name] = Encoding.UTF8.GetString(content);
				at = next;
			}
		}

		public string Field(string name)
		{
			string value;
			return Fields.TryGetValue(name, out value) ? value : "";
		}

		private static string parameter(string headers, string name)
		{
			string key = " " + name + "=\"";
			int i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			if (i < 0)
				key = ";" + name + "=\"";
			i = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			if (i < 0)
				return null;
			int start = i + key.Length;
			int end = headers.IndexOf('"', start);
			return end < 0 ? null : headers.Substring(start, end - start);
		}

		private static int indexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
					j++;
				if (j == pattern.Length)
					return i;
			}
			return -1;
		}
	}
}
