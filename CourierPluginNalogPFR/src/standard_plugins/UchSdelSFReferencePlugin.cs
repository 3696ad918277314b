/*
 * Validates and colours reference entries, choosing between two kinds of record by the length of
 * the "ИНН" column. highlightItem paints a 10-character row white and a 12-character row wheat,
 * and leaves rows of any other length as they are. customCheckEntry runs TaxHelper.checkINN and
 * then the field rules for that length, collecting every failure into one message instead of
 * stopping at the first.
 */
using System.Windows.Forms;
using System.Drawing;

using Courier.NET;
using Courier.NET.DB;

using MelveLin.util;

using Courier.NET.standard_plugins.pfr;
using MelveLin;
using MelveLin.engine;
using Courier.NET.engine;
using Courier.NET.standard_plugins;

namespace CourierPluginNalogPFR.standard_plugins
{
    [PluginAttribute()]   
    public class UchSdelSFReferencePlugin : ReferencePluginBase
    {
        public override void highlightItem(ListViewItem item, CourierRefEntry entry)
        {
            int length = entry.getColumnValue("ИНН").Length;
            if (length == 10)
            {
                item.BackColor = Color.White;
                // Setting UseItemStyleForSubItems makes the back colour cover every column of the
                // row, not just the first cell.
                item.UseItemStyleForSubItems = true;
            }
            else if (length == 12)
            {
                item.BackColor = Color.Wheat;
                item.UseItemStyleForSubItems = true;
            }
        }

        public override bool customCheckEntry(CourierRefEntry entry, out string errorMessage)
        {
            // Messages are appended, each ending in CRLF, so an entry with several problems
            // reports them all; for example, a 12-character ИНН with both a КПП and an
            // organisation name yields two lines.
            errorMessage = "";
            string inn = entry.getColumnValue("ИНН");
            string kpp = entry.getColumnValue("КПП");
            string organ = entry.getColumnValue("Наим. орг");
            string lname = entry.getColumnValue("Фамилия");
            string fname = entry.getColumnValue("Имя");
            string middlename = entry.getColumnValue("Отчество");

            // A non-empty result from checkINN is taken as the error text, and the length rules
            // below still run when it fails.
            string s = TaxHelper.checkINN(inn);
            if (!string.IsNullOrEmpty(s))
                errorMessage += "Ошибка в ИНН: " + s + "\r\n";

            // физ.лица:
            if (inn.Length == 12)
            {
                if (!string.IsNullOrWhiteSpace(kpp))
                {
                    errorMessage += "КПП обязан быть пустым для Физ. лица!\r\n";
                }
                if (!string.IsNullOrWhiteSpace(organ))
                {
                    errorMessage += "Наим. орг обязано быть пустым для Физ. лица!\r\n";
                }
                if (string.IsNullOrWhiteSpace(fname) || string.IsNullOrWhiteSpace(lname))
                {
                    errorMessage += "Для Физ. лица фамилия и имя обязательны для заполнения!\r\n";
                }
            }

            // юр.лица:
            else if (inn.Length == 10)
            {
                if (string.IsNullOrWhiteSpace(kpp))
                {
                    errorMessage += "КПП обязателен для заполнения для Юр. лица!\r\n";
                }

                if (string.IsNullOrWhiteSpace(organ))
                {
                    errorMessage += "Наим. орг обязателено для заполнения для Юр. лица!\r\n";
                }

                // пустые?
                if (!(string.IsNullOrWhiteSpace(fname) && string.IsNullOrWhiteSpace(lname)) 
                     || !string.IsNullOrWhiteSpace(middlename))
                {
                    // Reached when the surname, the first name or the patronymic is non-blank; all
                    // three must be blank for a 10-character ИНН.
                    errorMessage += "Для Юр. лица ФИО должно быть пустым!\r\n";
                }
            }

            // An ИНН of any length other than 10 or 12 skips both rule sets, so only the checkINN
            // result decides.
            return string.IsNullOrEmpty(errorMessage);
        }
    }

}
