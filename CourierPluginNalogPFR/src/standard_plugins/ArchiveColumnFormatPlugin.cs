/*
 * Document-list column that shows an icon for archived documents. The cell text is always empty,
 * and the icon is my_documents.png for archived documents and empty otherwise. getCellData
 * combines the two and keeps the raw database value in dbValue.
 */
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins
{
    [ColumnPlugin]
    public class ArchiveColumnFormatPlugin : AbstractColumnPlugin
    {

        /// <summary>
        /// Строка вместо кружка
        /// </summary>
        public override string formatLine(object val, IGenericArmDocument doc)
        {
            return "";
        }

        /// <summary>
        /// "картинка вместо кружка"
        /// </summary>
        public override bool isWithIcon()
        {
            return true;
        }

        public override string getIconName(object val, IGenericArmDocument doc)
        {
            // doc must be a CourierDocument; val plays no part in choosing the icon.
            if ((doc as CourierDocument).isArchived)
            {
                return "my_documents.png";
            }
            return "";
        }

        public override CourierDocListColumn.CourierDocListCell getCellData(object val, IGenericArmDocument doc)
        {
            CourierDocListColumn.CourierDocListCell cell = new CourierDocListColumn.CourierDocListCell(formatLine(val, doc), getIconName(val, doc));
            cell.dbValue = val;
            return cell;
        }
    }
}
