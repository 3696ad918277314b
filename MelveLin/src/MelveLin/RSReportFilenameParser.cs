using System;
using System.IO;
using MelveLin.util;
using Courier.NET.DB;

namespace MelveLin
{
    /// <summary>
    /// Имя файла статистического отчета: [ОКУД]_[код вида информации]_[код периода]_[ОКПО]_[год]_[ИДП].xml
    /// (ИДП может отсутствовать; часть после "__" добавляется при импорте и не разбирается).
    /// Код формата (IDF) берется из справочника форм по ОКУД и коду вида информации.
    /// </summary>
    public class RSReportFilenameParser
    {
        public string OKUD = "";
        public string code = "";
        public string perCode = "";
        public string perNum = "";
        public string perType = "";
        public string OKPO = "";
        public string perYear = "";
        public string IDP = "";
        public string IDF = "";

        /// <summary>
        /// withIDP - в имени ожидается ИДП (шестая часть); имя без него все равно разбирается
        /// </summary>
        public RSReportFilenameParser(string filename, bool withIDP)
        {
            string name = Path.GetFileName(filename);
            int dd = name.IndexOf("__");
            if (dd >= 0)
                name = name.Substring(0, dd);
            int dot = name.IndexOf('.');
            if (dot >= 0)
                name = name.Substring(0, dot);
            string[] bits = name.Split('_');
            if (bits.Length < 5)
                throw new Exception("Некорректный формат имени файла статистического отчета: " + Path.GetFileName(filename));

            OKUD = bits[0];
            code = bits[1];
            perCode = bits[2];
            OKPO = bits[3];
            perYear = bits[4];
            IDP = bits.Length > 5 ? bits[5] : "";
            int n;
            perNum = int.TryParse(perCode, out n) ? n.ToString() : perCode;

            foreach (CURSItem it in RosstatHelper.getCURSItems())
            {
                if (it.okud == OKUD && it.code == code)
                {
                    IDF = it.formCode;
                    break;
                }
            }
        }
    }
}
