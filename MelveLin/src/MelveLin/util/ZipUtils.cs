using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace MelveLin.util
{
    /// <summary>
    /// Zip-архивы в памяти: упаковка списка MemoryFile и распаковка в него. Имена без флага UTF-8
    /// читаются в кодировке 866 (так их пишут архиваторы Windows), имена не из ASCII пишутся в UTF-8
    /// с флагом.
    /// </summary>
    public static class ZipUtils
    {
        private static Encoding oemEncoding()
        {
            try { return Encoding.GetEncoding(866); } catch (Exception) { return Encoding.UTF8; }
        }

        public static List<MemoryFile> unzipToMemory(byte[] zip)
        {
            return unzipToMemory(new MemoryStream(zip), null);
        }

        public static List<MemoryFile> unzipToMemory(byte[] zip, List<string> names)
        {
            return unzipToMemory(new MemoryStream(zip), names);
        }

        public static List<MemoryFile> unzipToMemory(Stream zip)
        {
            return unzipToMemory(zip, null);
        }

        /// <summary>
        /// The files of the archive (only those named in names, when it is given), in archive
        /// order; folders are skipped and names keep their inner paths.
        /// </summary>
        public static List<MemoryFile> unzipToMemory(Stream zip, List<string> names)
        {
            List<MemoryFile> res = new List<MemoryFile>();
            using (ZipArchive za = new ZipArchive(zip, ZipArchiveMode.Read, true, oemEncoding()))
            {
                foreach (ZipArchiveEntry e in za.Entries)
                {
                    if (e.FullName.EndsWith("/") || e.FullName.EndsWith("\\")) continue;
                    if (names != null && !names.Contains(e.FullName)) continue;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = e.Open())
                        copyStream(s, ms);
                    res.Add(new MemoryFile(e.FullName, ms.ToArray()));
                }
            }
            return res;
        }

        /// <summary>
        /// Names of the files in the archive.
        /// </summary>
        public static List<string> getTOC(byte[] zip)
        {
            List<string> res = new List<string>();
            using (ZipArchive za = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read, false, oemEncoding()))
            {
                foreach (ZipArchiveEntry e in za.Entries)
                {
                    if (!e.FullName.EndsWith("/")) res.Add(e.FullName);
                }
            }
            return res;
        }

        public static byte[] zipToMemory(List<MemoryFile> files)
        {
            return zipToMemory(files, 9);
        }

        /// <summary>
        /// Packs the files into a zip archive; level 0 stores them, 1-5 compresses fast, 6-9 best.
        /// </summary>
        public static byte[] zipToMemory(List<MemoryFile> files, int level)
        {
            CompressionLevel cl = level <= 0 ? CompressionLevel.NoCompression : (level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
            MemoryStream ms = new MemoryStream();
            using (ZipArchive za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (MemoryFile f in files)
                {
                    ZipArchiveEntry e = za.CreateEntry(f.FileName, cl);
                    using (Stream s = e.Open())
                    {
                        if (f.Content != null) s.Write(f.Content, 0, f.Content.Length);
                    }
                }
            }
            return ms.ToArray();
        }

        public static void copyStream(Stream input, Stream output)
        {
            byte[] buf = new byte[65536];
            int n;
            while ((n = input.Read(buf, 0, buf.Length)) > 0)
                output.Write(buf, 0, n);
        }
    }
}
