/*
 * Builds one HTML file by copying a main HTML file up to its closing body tag and then appending
 * every paragraph taken from the other files. The result is closed with "</body></html>". Glue
 * drives the work, writeUntilBodyEnds copies the head part, and extractParagraphs scans each extra
 * file character by character. It raises ParHandler once per paragraph with progress figures. All
 * reading and writing uses the Windows-1251 code page, and view shows the finished file read-only
 * in a modal window.
 */
using System;
using System.Text;
using System.IO;
using MelveLin.GUI;

namespace MelveLin.util
{
    public class ParReader
    {
        /// <summary>
        /// Scales file and paragraph sizes down for the progress values passed to ParHandler.
        /// </summary>
        private const int divider = 10;

        private string resFilename;

        public event ParDelegate ParHandler;

        public void view(string ss = null)
        {
            viewFile(resFilename, ss);
        }

        public static void viewFile(string resFilename, string ss = null)
        {
            using (Courier.NET.ViewDocForm view = new Courier.NET.ViewDocForm())
            {
                if (ss != null)
                    view.Text = ss;
                view.IsDocEditable = false;
                // The window gets the result's name with "_filtered.xml" appended to it, while the
                // browser shows the actual result file.
                view.Filename = Path.GetFileNameWithoutExtension(resFilename) + "_filtered.xml";
                GenericArmGUI.navigate(view.WebBrowser, "file://" + resFilename);

                view.ShowDialog();
            }
        }

        private Encoding enc2write = Encoding.GetEncoding(1251);

        public ParReader(string mainSourceFile, string resultFile)
        {
            filename = mainSourceFile;
            resFilename = resultFile;
        }

        #region private

        private string filename;

        /// <summary>
        /// Keeps a sliding window of the last characters read. It fills the first empty '\0' slot,
        /// and once full it shifts left by one into ca2 and appends ch. After the first shift both
        /// references point to the same array. The lowercased text lets tag checks ignore case.
        /// </summary>
        private string insertCharToEndOfArray(char ch, ref char[] ca1, ref char[] ca2)
        {
            int ind = -1;
            for (int i = 0; i < ca1.Length; i++)
            {
                if (ca1[i] == '\0')
                {
                    ca1[i] = ch;
                    ind = i;
                    break;
                }
            }
            if (ind == -1)
            {
                Array.Copy(ca1, 1, ca2, 0, ca1.Length - 1);
                ca1 = ca2;
                ca1[ca1.Length - 1] = ch;
            }

            string s = new string(ca1);
            return s.ToLower();
        }

        /// <summary>
        /// пишем строки до первого тега </body>, не включая его самого
        /// </summary>
        /// <param name="fn"></param>
        /// <param name="sw"></param>
        private void writeUntilBodyEnds(string fn, StreamWriter sw)
		{
            // Reads one character at a time and writes the text in chunks ending at each ">", so a
            // closing body tag is only recognised at the end of a chunk.
            StreamReader sr = new System.IO.StreamReader(fn, enc2write);

            string line = "";
            bool found = false;
            while (sr.Peek() > -1)
            {
                char c = (char)sr.Read();
                line += c;

                if (line.EndsWith(">"))
                {
                    if (line.ToLower().EndsWith("</body>"))
                    {
                        //пишем, без тэга </body>
                        line = line.Substring(0, line.Length - "</body>".Length);
                        sw.Write(line);
                        found = true;
                        break;
                    }
                    else
                    {
                        sw.Write(line);
                        line = "";
                    }
                }
                    
            }
            sr.Close();

			if (!found)
			{
                // Part of the file may already have been written to the result before this is
                // thrown.
                throw new Exception(string.Format("Файл {0} кончился, а тег {1} не был найден!", fn, @"</body>"));
			}
		}

        /// <summary>
        /// вырезает из файла1 только контекст, склеивает его с остальными файлами
        /// </summary>
        /// <param name="arr"></param>
        public void Glue(params string[] arr)
        {
            string filename1 = filename;

            // The result file is overwritten, not appended to.
            using (StreamWriter sw = new StreamWriter(resFilename, false, enc2write))
            {
                //пишем все до </body> - независимо от размера файла.
                writeUntilBodyEnds(filename1, sw);

                //вырезать контекст
                //склеить
                for (int i = 0; i < arr.Length; i++)
                {
                    //считаем, что размеры файлов сопоставимы
                    extractParagraphs(arr[i], sw);
                }
                sw.Write("</body></html>");

                sw.Flush();
                sw.Close();
            }
        }

        private void extractParagraphs(string filename1, StreamWriter sw)
        {
            FileInfo fi = new FileInfo(filename1);

            // The cast binds before the division, so a 5000-byte file gives len 500. With
            // single-byte 1251 text, bytes equal characters.
            int len = (int)fi.Length / divider;

            // Four slots hold exactly "</p>", the longest marker being matched.
            char[] tToFind = new char["</p>".Length];
            char[] s2m = new char[tToFind.Length];

            using (StreamReader sr = new System.IO.StreamReader(filename1, enc2write))
            {
                int i = 0;

                StringBuilder sb = null;
                //счет прогресса: стартуем после текущей длины - на ноль делить нельзя, к тому же десятая часть - для старта загрузки страницы
                int cur = 0;
                while (sr.Peek() > -1)
                {
                    char c = (char)sr.Read();

                    // Until four characters have been read, the window still holds '\0' slots, so
                    // the markers cannot match the first characters of the file.
                    string ts = insertCharToEndOfArray(c, ref tToFind, ref s2m);

                    if (sb != null)
                        sb.Append(c);

                    // The current character has already been appended, so the new builder starts
                    // with a lowercase "<p " or "<p>" whatever the case in the source. A new
                    // opening tag discards an unclosed paragraph.
                    if (ts.EndsWith("<p "))
                        sb = new StringBuilder("<p ");

                    if (ts.EndsWith("<p>"))
                        sb = new StringBuilder("<p>");



                    // The closing ">" was appended before this check, so the written paragraph
                    // includes its full closing tag.
                    if (ts == "</p>" && sb != null)
                    {
                        // A 1200-character paragraph adds 120, and the total is capped at len so
                        // the progress never passes the maximum.
                        cur += sb.Length / divider;
                        if (cur >= len)
                            cur = len;

                        if (ParHandler != null)
                            ParHandler(sb.ToString(), len, cur);

                        string ss = sb.ToString();
                        // Each paragraph goes on its own line, in source order, after the main
                        // file's body text.
                        sw.WriteLine(ss);

                        sb = null;
                    }


                    i++;
                }

            }
        }
        #endregion
    }
}
