/*
 * Pairs an attachment name, never null, with a stream of its decoded content; Size reads that
 * stream's length, so the stream must support Length.
 */
using System.IO;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Вложение разобранного письма: имя и раскодированное содержимое
    /// </summary>
    public class SharpAttachment
    {
        public string Name { get; private set; }
        public Stream Stream { get; private set; }

        public long Size
        {
            get { return Stream.Length; }
        }

        public SharpAttachment(string name, Stream content)
        {
            Name = name ?? "";
            Stream = content;
        }
    }
}
