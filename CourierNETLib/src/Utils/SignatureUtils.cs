/*
 * Renders one bitmap containing a framed stamp for every signature in the list. Each signature is
 * decoded as CMS, its certificate subject is parsed, and the title, serial number, owner, title,
 * organisation and validity dates are drawn at fixed coordinates inside a 1024x512 cell. After
 * each cell the graphics origin shifts down or right, depending on the PDF/StackVertically setting
 * (default true), so the next stamp lands beside the previous one. Pens, fonts and brushes are
 * static and reused on every call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.Pkcs;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierNETLib.Utils
{
    /// <summary>
    /// Вспомогательный класс для работы с вставкой штампов подписи
    /// </summary> 
    public static class SignatureUtils
    {
        /// <summary>
        /// Values start at x 250 while labels start at x 10, so a label wider than about 240 pixels
        /// would run into its value.
        /// </summary>
        private const int VALUE_LEFT_MARGIN = 250;
        private readonly static Pen bluePen = new Pen(Brushes.DarkSlateBlue, 3.0f);
        private readonly static Font fnt = new Font("Arial", 26);
        private readonly static Font fntSmall = new Font("Arial", 20);
        private readonly static Font fntTitle = new Font("Arial", 38, FontStyle.Bold);
        private readonly static Font fntbold = new Font("Arial", 26, FontStyle.Bold);
        private readonly static Font fntboldSmall = new Font("Arial", 20, FontStyle.Bold);
        private readonly static SolidBrush blueBrush = new SolidBrush(Color.DarkSlateBlue);

        /// <summary> 
        /// Формирует BitMap заданного размера с открепленной подписью 
        /// </summary>
        /// <param name="signs">Список подписей</param>
        /// <returns>Штамп подписи</returns>
        public static Bitmap generateSignatureStamp(List<CourierSignature> signs)
        {
            bool stackVertically = CourierEngine.Instance.getBoolSetting("PDF", "StackVertically", true);
            int singleHeight = 512;
            int singleWidth = 1024;
            // For example, three signatures stacked give 1024x1536, and side by side they give
            // 3072x512. An empty list gives a zero dimension, which makes the Bitmap constructor
            // throw ArgumentException.
            int bitmapHeight = stackVertically ? singleHeight * signs.Count : singleHeight;
            int bitmapWidth = stackVertically ? singleWidth : singleWidth * signs.Count;
            Bitmap result = new Bitmap(bitmapWidth, bitmapHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(result);
            // This changes only the recorded DPI; the pixel size stays as computed above.
            result.SetResolution(300.0f, 300.0f);
            int inx = 0;
            foreach (CourierSignature sign in signs)
            {
                // The coordinates are relative to the current origin, so after earlier
                // translations this paints the current cell white.
                graphics.FillRectangle(new SolidBrush(Color.White), 0, 0, singleWidth, singleHeight);
                // The frame is inset by 3 pixels so that the 3-pixel pen is not clipped at the
                // cell edge.
                graphics.DrawRectangle(bluePen, 3, 3, singleWidth - 6, singleHeight - 10);
                SignedCms signature = new SignedCms();
                // Decode throws CryptographicException when the bytes are not a CMS message.
                signature.Decode(sign.File);
                // The certificate of the first signer is used, else the first certificate in the
                // CMS; a signature without certificates throws here.
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = signature.SignerInfos.Count > 0 && signature.SignerInfos[0].Certificate != null ? signature.SignerInfos[0].Certificate : signature.Certificates[0];
                Dictionary<string, string> keyVals = ASN1Parser.parse(cert.Subject);

                StringFormat centerFormat = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                graphics.DrawString("Документ подписан электронной подписью", fntTitle, blueBrush, new RectangleF(150, 20, singleWidth - 300, 130), centerFormat);
                graphics.DrawString("Сертификат", fntbold, blueBrush, 10, 170);
                graphics.DrawString(cert.SerialNumber, fnt, blueBrush, VALUE_LEFT_MARGIN, 170);
                graphics.DrawString("Владелец", fntbold, blueBrush, 10, 220);
                // Owner and organisation are drawn into bounded rectangles so long text wraps
                // inside the cell; the organisation box is 130 pixels high to allow several lines.
                graphics.DrawString(ASN1Parser.getName(keyVals), fnt, blueBrush, new RectangleF(VALUE_LEFT_MARGIN, 220, singleWidth - VALUE_LEFT_MARGIN - 10, 50));
                graphics.DrawString("Должность", fntbold, blueBrush, 10, 270);
                graphics.DrawString(ASN1Parser.getTitle(keyVals), fnt, blueBrush, VALUE_LEFT_MARGIN, 270);
                graphics.DrawString("Организация", fntbold, blueBrush, 10, 320);
                graphics.DrawString(ASN1Parser.getCompany(keyVals), fnt, blueBrush, new RectangleF(VALUE_LEFT_MARGIN, 320, singleWidth - VALUE_LEFT_MARGIN - 10, 130));
                // The validity bounds are converted to local time before formatting as
                // day.month.year.
                graphics.DrawString("Действителен с " + cert.NotBefore.ToLocalTime().ToString("dd.MM.yyyy") + " по " + cert.NotAfter.ToLocalTime().ToString("dd.MM.yyyy"), fntSmall, blueBrush, 10, 450);
                inx++;
                if (stackVertically)
                {
                    // TranslateTransform accumulates, so after n signatures the origin sits at
                    // n*512 vertically (or n*1024 horizontally below).
                    graphics.TranslateTransform(0, singleHeight);
                }
                else
                {
                    graphics.TranslateTransform(singleWidth, 0);
                }
            }
            // Flush completes pending drawing before the bitmap is handed to the caller, who then
            // owns it.
            graphics.Flush();
            return result;
        }
    }
}
