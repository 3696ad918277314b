using System;
using System.IO;

namespace Courier.NET.DB
{
	/// <summary>
	/// Хранилище файлов документов: файлы по Id документа и имени
	/// </summary>
	public interface ICourierFilestore
	{
		void writeFile(int docId, string fileName, byte[] content);
		/// <summary>
		/// Прочитать файл; mustExist - исключение, если файла нет (иначе null)
		/// </summary>
		byte[] readFile(int docId, string fileName, bool mustExist);
		byte[] readFile(int docId, string fileName);
		/// <summary>
		/// Скопировать в хранилище файл с диска
		/// </summary>
		void writeFileFromFS(int docId, string fileName, string sourcePath);
		void deleteFile(int docId, string fileName);
		void updateFileName(int docId, string oldName, string newName);
		void deleteFiles(int docId);
		/// <summary>
		/// Файл вложения attId документа
		/// </summary>
		byte[] readFile(int docId, int attId);
		Stream readStream(int docId, string fileName, bool mustExist);
	}
}
