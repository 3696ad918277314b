/*
 * Reads a comma-separated list of codes written between the markers BARCODES1 and BARCODES2 in an
 * HTML file. Each eight-digit code is drawn as a 73×41 bitmap of bars with its digits below, and
 * saved as a JPEG next to that file. generate calls getCodes and then, for each code, SaveToFile,
 * which checks the code with testDigits. It then renders it through Encode, where EncodeBarcode
 * builds a 67-character bar pattern and PrintBarcode paints it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace MelveLin.util
{
    /// <summary>
    /// Класс инкапсулирует в себе функции создания бар-кодов.
    /// </summary>
    public class BarcodeCreator
    {
        // ------ константы языка бар-кода ------

        private const string BARCODES1 = "BARCODES1";
        /// <summary>
        /// The constructor sets this to 41 − 2·3 = 35 pixels.
        /// </summary>
        private int barHeight;
        private int padding = 3;
        private int picHeight = 41;
             
        /// <summary>
        /// These are the guard patterns and two ten-entry digit tables of seven characters each. A
        /// '1' draws a one-pixel bar, and a '0' leaves a white gap.
        /// </summary>
        private string gLeftGuard = "101";
        private string gCentreGuard = "01010";
        private string gRightGuard = "101";

        private string[] gLH = new string[] { "0001101", 
					"0011001", 
					"0010011", 
					"0111101", 
					"0100011", 
					"0110001", 
					"0101111", 
					"0111011", 
					"0110111", 
					"0001011" };
			
			
        private string[] gRH = new string[] { "1110010", 
					"1100110", 
					"1101100", 
					"1000010", 
					"1011100", 
					"1001110", 
					"1010000", 
					"1000100", 
					"1001000", 
					"1110100" };

        /// <summary>
        /// The mask has one character per position of the 67-character pattern. Where it holds '1',
        /// a bar is drawn taller than the others.
        /// </summary>
        private string gLongBars = "1110000000000000000000000000000111110000000000000000000000000000111";

        // ------ конец константы языка бар-кода ------


        private string html;

        /// <summary>
        /// Создать объект БАРКОД.
        /// </summary>
        /// <param name="htmlWay">Путь к HTML-файлу, содержащему бар-коды.</param>
        public BarcodeCreator(string htmlWay)
        {
            // A thickness of 1 makes each pattern character one pixel wide, matching the one-pixel
            // step in PrintBarcode.
            Thickness = 1;
            barHeight = picHeight - padding * 2;
            html = htmlWay;
        }

        /// <summary>
        /// Сгенерировать JPG-файлы бар-кодов, вернуть пути к этим файлам.
        /// </summary>
        /// <returns>Пути к JPG-файлам картинок бар-кодов.</returns>
        public List<string> generate()
        {
            try
            {
                List<string> res = new List<string>();
                string[] codes = getCodes(html);
                if (codes == null || codes.Length == 0)
                {
                    return null;
                }
                string directory = Path.GetDirectoryName(html);
                foreach (string code in codes)
                {
                    // The path is added before SaveToFile runs, so a code that fails testDigits
                    // still appears in the result even though no file is written.
                    string bcFile = Path.Combine(directory, "shtrihcode" + code + ".jpg");
                    res.Add(bcFile);
                    SaveToFile(code, bcFile);
                }
                return res;
            }
            catch
            {
                // Any exception returns null, discarding the paths already collected.
                return null;
            }
        }

        /// <summary>
        /// Извлечь блок кодов БАРКОД из отгрузочной формы в соответствующей HTML-строке.
        /// </summary>
        /// <param name="htmlWay"></param>
        /// <returns>Массив кодов БАРКОД.</returns>
        private string[] getCodes(string htmlWay)
        {
            #region чтение HTML-файла и выделение кодов
            using (StreamReader sr = new StreamReader(htmlWay))
            {
                char[] buffer = new char[10240];
                // Only this single Read of at most 10240 characters is searched, so markers beyond
                // it are not found.
                int length = sr.Read(buffer, 0, buffer.Length);
                string htmlStr = new string(buffer);
                int bCodes_start = htmlStr.IndexOf(BARCODES1);
                int bCodes_end = htmlStr.IndexOf("BARCODES2");
                if (bCodes_start < 0 || bCodes_end < 0)
                {
                    return null;
                }
                // The text between the markers is split on commas without trimming. For example,
                // "BARCODES112345670,76543210BARCODES2" yields two codes, but a space after a
                // comma makes that code fail testDigits.
                string barcodesStr = htmlStr.Substring(bCodes_start + BARCODES1.Length, bCodes_end - (bCodes_start + BARCODES1.Length));
                string[] barcodes = barcodesStr.Split(new char[] { ',' });
                sr.Close();
                return barcodes;
            }
            #endregion
        }

        private int Thickness
        {
            get;
            set;
        }

        

        private Bitmap Encode(string message)
        {
            // The bitmap is 35 + 6 = 41 pixels high and 6 + 67 = 73 pixels wide, one column per
            // pattern character plus padding.
            int heigth = barHeight + (padding * 2);
            int width = padding * 2 + 67 /* length of EAN8 code */ ;
            string barcode;

            Bitmap canvas = new Bitmap(width, heigth);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(canvas);

            barcode = EncodeBarcode(message);
            PrintBarcode(g, barcode, message, width, heigth);

            return canvas;
        }


        private bool testDigits(string s)
        {
            // test length
            if (s.Length != 8) return false;
            // test digits
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (!char.IsDigit(ch))
                {
                    return false;
                }
            }
            return true;
        }

        private void SaveToFile(string message, string path)
        {
            // Codes that are not exactly eight digits are skipped without creating a file, which
            // EncodeBarcode relies on.
            if (!testDigits(message)) return;
            Bitmap image = Encode(message);

            ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);
            EncoderParameters encParams = new EncoderParameters(1);
            EncoderParameter encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            encParams.Param[0] = encParam;

            image.Save(path, encoder, encParams);
        }

        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // This returns the first codec whose FormatID equals the format's Guid, or null if
            // there is none.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        private void PrintBarcode(System.Drawing.Graphics g, string encodedMessage, string message, int width, int height)
        {
            SolidBrush white = new SolidBrush(Color.White);
            SolidBrush black = new SolidBrush(Color.Black);
            Font font = new Font(FontFamily.GenericMonospace, 10, FontStyle.Regular);

            g.FillRectangle(white, 0, 0, width, height);

            int left = padding;
            int top = padding;
            int lineTop = 7;
            int lineBottom = 5;


            // Columns start at x = 3. A tall bar is 35 + 7 − 5 = 37 pixels high and a short one is
            // 35 − (3 + 5) = 27, which leaves room below for the digits.
            for (int j = 0; j < encodedMessage.Length; j++)
            {
                if (encodedMessage[j] == '1')
                {
                    if (gLongBars[j] == '1')
                    {
                        g.FillRectangle(black, left, top, Thickness, barHeight + lineTop - (padding + 2));

                    }
                    else
                    {
                        g.FillRectangle(black, left, top, Thickness, barHeight - (padding + lineBottom));
                    }
                }
                left += 1;

            }
						
            left = padding;
            // Digits are drawn at y = 32 − 5 = 27, 7 pixels apart. The first four sit at x = 4,
            // 11, 18 and 25, and after an extra 4-pixel gap the rest sit at 36, 43, 50 and 57.
            top = barHeight - padding;
            left += 1;


            for (int j = 0; j < 4; j++)
            {

                g.DrawString(Convert.ToString(message[j]).Trim(), font, black, left, top - (padding + 2));
                left += 7;

            }

            left += 4;

            for (int j = 4; j < message.Length; j++)
            {

                g.DrawString(Convert.ToString(message[j]).Trim(), font, black, left, top - (padding + 2));
                left += 7;

            }




        }
        

        private string EncodeBarcode(string message)
        {
            string eancode;

            // Digits 0–3 are looked up in gLH and digits 4–7 in gRH. This gives 3 + 28 + 5 + 28 +
            // 3 = 67 characters, matching gLongBars and the bitmap width.
            eancode = gLeftGuard;

            for (int j = 0; j < 4; j++)
            {
                eancode += gLH[Convert.ToInt32(Convert.ToString(message[j]))];
            }

   
            eancode += gCentreGuard;
            for (int j = 4; j < 8; j++)
            {
                eancode += gRH[Convert.ToInt32(Convert.ToString(message[j]))];
            }

            eancode += gRightGuard;
            return eancode;
        }
	

    }
}
