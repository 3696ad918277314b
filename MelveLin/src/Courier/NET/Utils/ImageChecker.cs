using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MelveLin.util;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Проверка сканов по требованиям ФНС: формат JPEG, TIFF, PNG или PDF, разрешение изображений
    /// от 150 до 300 dpi.
    /// </summary>
    public static class ImageChecker
    {
        public const int MIN_DPI = 150;
        public const int MAX_DPI = 300;

        private static readonly string[] imageExts = { ".jpg", ".jpeg", ".tif", ".tiff", ".png" };

        public static bool isImageFile(string file)
        {
            return Array.IndexOf(imageExts, (Path.GetExtension(file) ?? "").ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Why the scan does not meet the requirements, or null when it does.
        /// </summary>
        public static string checkImage(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return "файл не найден";
            string ext = (Path.GetExtension(file) ?? "").ToLowerInvariant();
            if (ext == ".pdf") return null;
            if (!isImageFile(file)) return "формат файла не JPEG, TIFF, PNG или PDF";
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (Image img = Image.FromStream(fs, false, false))
                {
                    int dpi = (int)Math.Round(Math.Min(img.HorizontalResolution, img.VerticalResolution));
                    if (dpi < MIN_DPI || dpi > MAX_DPI)
                        return "разрешение " + dpi + " dpi вне допустимых " + MIN_DPI + "-" + MAX_DPI + " dpi";
                }
            }
            catch (Exception ex)
            {
                return "не удалось прочитать изображение (" + ex.Message + ")";
            }
            return null;
        }

        /// <summary>
        /// The scans (image files) that fail the check, with the reason; other files (reports,
        /// PDF) are not scans and are not checked.
        /// </summary>
        public static Dictionary<string, string> checkImagesPack(List<string> files)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            foreach (string f in files)
            {
                string err = isImageFile(f) ? checkImage(f) : null;
                if (err != null && !res.ContainsKey(f ?? "")) res.Add(f ?? "", err);
            }
            return res;
        }

        public static string dictionaryToString(Dictionary<string, string> errors)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> p in errors)
                sb.Append(Path.GetFileName(p.Key)).Append(": ").Append(p.Value).Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// True for files that are not images and for images that pass the check; for a failing
        /// image tells the user why and returns false.
        /// </summary>
        public static bool checkAttachIfImage(string file)
        {
            if (!isImageFile(file)) return true;
            string err = checkImage(file);
            if (err == null) return true;
            RennefenLogger.warn("Скан " + file + " не соответствует требованиям ФНС: " + err);
            MessageBox.Show(Form.ActiveForm, "Файл " + Path.GetFileName(file) + " не соответствует требованиям ФНС к сканам: " + err,
                "Проверка скана", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }
}
