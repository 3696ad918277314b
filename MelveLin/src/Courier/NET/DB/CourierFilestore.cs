/*
 * Stores document files on disk under RootPath, one subfolder per document id. Every read, write,
 * delete and rename goes through getFilePath, which keeps only the last segment of the given name
 * so the file stays in that document's folder. Current holds a program-wide store; while none is
 * set, each get asks the partial engineFilestore hook and returns null if the hook has no body.
 * The attachment-id overload of readFile looks up the attachment row and reads its stored name
 * without requiring the file to exist.
 */
using System;
using System.IO;

namespace Courier.NET.DB
{
	/// <summary>
	/// Хранилище файлов документов в папке: файл документа лежит в подпапке с именем Id документа
	/// </summary>
	public partial class CourierFilestore : ICourierFilestore
	{
		/// <summary>
		/// Backing field for Current; the hook's result is never written here, so the hook is asked
		/// again on every get until a value is set.
		/// </summary>
		private static ICourierFilestore current;

		/// <summary>
		/// Хранилище программы; если не задано, берется у CourierEngine
		/// </summary>
		public static ICourierFilestore Current
		{
			get
			{
				ICourierFilestore fs = current;
				if (fs == null) engineFilestore(ref fs);
				return fs;
			}
			set { current = value; }
		}

		/// <summary>
		/// Хранилище движка (CourierFilestore.Engine.cs)
		/// </summary>
		static partial void engineFilestore(ref ICourierFilestore fs);

		public string RootPath { get; private set; }

		public CourierFilestore(string rootPath)
		{
			// Resolving the full path once means a later change of the working directory does not
			// move the store.
			RootPath = Path.GetFullPath(rootPath);
			Directory.CreateDirectory(RootPath);
		}

		/// <summary>
		/// Путь файла в хранилище; имя не может выйти за папку документа
		/// </summary>
		public string getFilePath(int docId, string fileName)
		{
			if (String.IsNullOrEmpty(fileName)) throw new ArgumentException("Не задано имя файла документа " + docId);
			// Example: "a\\b/../x.pdf" becomes "a/b/../x.pdf", then "x.pdf"; "dir/" leaves "" and
			// is rejected below.
			string name = fileName.Replace('\\', '/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			// "." or ".." would point at the document folder or the root itself rather than a
			// file.
			if (name == "" || name == "." || name == "..") throw new ArgumentException("Недопустимое имя файла документа: " + fileName);
			// Example: docId 42 and "x.pdf" give RootPath/42/x.pdf.
			return Path.Combine(Path.Combine(RootPath, docId.ToString()), name);
		}

		public void writeFile(int docId, string fileName, byte[] content)
		{
			string path = getFilePath(docId, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// A null content writes an empty file instead of failing.
			File.WriteAllBytes(path, content ?? new byte[0]);
		}

		public byte[] readFile(int docId, string fileName)
		{
			return readFile(docId, fileName, true);
		}

		public byte[] readFile(int docId, string fileName, bool mustExist)
		{
			string path = getFilePath(docId, fileName);
			if (!File.Exists(path))
			{
				if (mustExist) throw new FileNotFoundException("Файл документа " + docId + " не найден в хранилище: " + fileName, path);
				return null;
			}
			return File.ReadAllBytes(path);
		}

		public void writeFileFromFS(int docId, string fileName, string sourcePath)
		{
			// The stored name comes from fileName, not from sourcePath, and the whole source is
			// read into memory first.
			writeFile(docId, fileName, File.ReadAllBytes(sourcePath));
		}

		public void deleteFile(int docId, string fileName)
		{
			string path = getFilePath(docId, fileName);
			if (File.Exists(path)) File.Delete(path);
		}

		/// <summary>
		/// Переименовать файл документа в хранилище (файл с новым именем заменяется)
		/// </summary>
		public void updateFileName(int docId, string oldName, string newName)
		{
			string from = getFilePath(docId, oldName), to = getFilePath(docId, newName);
			// Names that clean up to the same path (for example "a/x.pdf" and "x.pdf") must stop
			// here, or the next step would delete the source itself.
			if (from == to) return;
			// File.Move throws if the target exists, so it is removed first; if the source is
			// missing, Move throws after the target is already gone.
			if (File.Exists(to)) File.Delete(to);
			File.Move(from, to);
		}

		public void deleteFiles(int docId)
		{
			string dir = Path.Combine(RootPath, docId.ToString());
			// Removes the whole document folder recursively; a missing folder is a no-op.
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	
		public byte[] readFile(int docId, int attId)
		{
			CourierAttachment a = CourierAttachment.get("ATT_ID=@param1", attId);
			// A missing attachment row and a missing file both give null.
			return a == null ? null : readFile(docId, a.StoreFileName, false);
		}

		public Stream readStream(int docId, string fileName, bool mustExist)
		{
			byte[] b = readFile(docId, fileName, mustExist);
			// The stream wraps an in-memory copy; the caller disposes it.
			return b == null ? null : new MemoryStream(b);
		}
}
}
