namespace MelveLin.util
{
    /// <summary>
    /// Файл в памяти: имя и содержимое. Так передаются файлы транспортных контейнеров, архивов
    /// и импорта.
    /// </summary>
    public class MemoryFile
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }

        public MemoryFile(string fileName, byte[] content)
        {
            FileName = fileName;
            Content = content;
        }

        public override string ToString()
        {
            return FileName;
        }
    }
}
