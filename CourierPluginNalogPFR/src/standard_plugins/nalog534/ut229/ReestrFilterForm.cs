/*
 * Filters the XML tree of a register attachment before display, by operation code and by the
 * position of each detail record within its code. The constructor loads pairs of register and
 * detail element names, either from a text file or from a built-in table. When the form is first
 * shown, the attachment is streamed to collect its distinct operation codes into the combo box.
 * The viewer then calls isTagFilterable and isTagNeeded for each node: register nodes pass or fail
 * on their code alone, and detail nodes are also counted per code against the row range in the two
 * text boxes. showFilterForm clears those counters so each pass starts again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using MelveLin.util;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using Courier.NET.VisualComponents;
using MelveLin.mns;
using Courier.NET.DB;
using MelveLin.GUI;
using Courier.NET.GUI;
using System.Drawing;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public partial class ReestrFilterForm : DefaultViewXMLFilterForm2
    {
        /// <summary>
        /// Maps a register element name to the name of its detail element. It is filled and used
        /// only when the tag file is absent, as the source for the two name lists below.
        /// </summary>
        Dictionary<string, string> map1 = new Dictionary<string, string>(); // признак, что для каждого кода операции в реестре есть отдельный свед-файл 
        /// <summary>
        /// When set, register nodes are all accepted and every detail node is counted under the
        /// single key "1", so the row range applies across all codes together.
        /// </summary>
        private bool is2018 = false;
        private List<string> listTagsReestr = new List<string>();
        private List<string> listTagsSved = new List<string>();
        private CourierAttachment attachment;
        private int cnt = 0;  // счётчик тегов района 
        /// <summary>
        /// Number of detail records seen so far for each operation code in the current filtering
        /// pass, counted from zero.
        /// </summary>
        private Dictionary<string, int> map = new Dictionary<string, int>(); // счётчики для кодов операций
        const string VSE = "все";
        const string KOD_OPER = "КодОпер";
        private int max = 0;

        public ReestrFilterForm()
        {
            InitializeComponent();

            string sTags = Application.StartupPath + "/ref/ReestrFilterTags.txt";
            if (File.Exists(sTags))
            {
                // Each line is expected to be "registerName=detailName" in code page 1251. A name
                // already in its list is not added again, so one detail name can serve several
                // registers.
                string[] aoo = File.ReadAllLines(sTags, System.Text.Encoding.GetEncoding(1251));
                foreach (string s in aoo)
                {
                    string[] aa = s.Split('=');
                    if (!listTagsReestr.Contains(aa[0])) listTagsReestr.Add(aa[0]);
                    if (!listTagsSved.Contains(aa[1])) listTagsSved.Add(aa[1]);
                }
            }
            else
            {
                map1.Add("РеестрТД_1", "СведТД");
                map1.Add("РеестрТРД_5", "СведТД");
                map1.Add("РеестрЖДН_7", "СведТрДок");
                map1.Add("РеестрТРСД_8", "СведТРСД");
                map1.Add("РеестрАВН_9", "СведАВН");
                map1.Add("РеестрМор_10", "СвОбОпер");
                map1.Add("РеестрЖДТр_13", "СведЖДУслуг");
                map1.Add("РеестрТСДПр_6", "СведОперРеал");
                map1.Add("РеестрПрвзД_14", "СведПрвзД");
                map1.Add("РеестрТрНеф_2", "СведДкПдтвУслуг");
                map1.Add("РеестрТрНефт_4", "СвДокПдтвУсл");
                map1.Add("РеестрТрГаз_3", "СвДокПдтвУсл");
                map1.Add("РеестрЖДПер_11", "СведЖДУслуг");
                map1.Add("РеестрАвПер_12", "СвОбОпер");

                map1.Add("РеестрТД_3.7.198", "СведОпер");
                map1.Add("РеестрТД_34.7.198", "СведОпер");
                map1.Add("РеестрДТЭГ", "СведДТЭГ");
                map1.Add("РеестрТДCN23", "СведОперМПО");
                map1.Add("РрАк201.19", "РрАк201.19Гр4-30");// старый бизнес-процесс
                map1.Add("РрАк201.29", "РрАк201.29Гр4-26");// старый бизнес-процесс
                // Copies the built-in pairs into the two lists. Several registers share a detail
                // name, so listTagsSved can hold repeats, which Contains tolerates.
                foreach (KeyValuePair<string, string> kvp in map1)
                {
                    listTagsReestr.Add(kvp.Key);
                    listTagsSved.Add(kvp.Value);
                }
            }
        }

        public ReestrFilterForm(CourierAttachment attachment1)
            : this()
        {
            this.attachment = attachment1;
        }

        /// <summary>
        /// Disabling the combo box keeps its selection at "все" in practice, since isTagNeeded
        /// ignores the code when the flag is set.
        /// </summary>
        public void set2018(bool b)
        {
            is2018 = b;
            comboBox1.Enabled = !b;
        }

        /// <summary>
        /// A node takes part in filtering when its name is either a register name or a detail name
        /// from the lists built in the constructor.
        /// </summary>
        public override bool isTagFilterable(XmlNode node)
        {
            string nodeName = node.Name;

            bool b1 = listTagsReestr.Contains(nodeName);
            bool b2 = listTagsSved.Contains(nodeName);
            bool ret = b1 || b2;
            return ret;
        }

        private void loadOperationCodes()
        {
            // The codes are collected once per form instance, so showing the form again does not
            // re-read the attachment.
            if (comboBox1.Items.Count > 0)
            {
                return;
            }

            RennefenLogger.info("сохраняем файл для получения кодов операций...");

            // The attachment is written to a temporary file and read with a forward-only reader,
            // so the whole document is never loaded into memory. The file is deleted afterwards.
            string tempPath = attachment.getFileToTmp();
            RennefenLogger.info(string.Format("сохранили файл на диск ({0}), размер {1}", tempPath, TextUtils.verboseFileSize(new FileInfo(tempPath).Length)));

            using (Stream stream = new FileStream(tempPath, FileMode.Open))
            {
                List<string> kodOperList = new List<string>();
                XmlTextReader reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
                sw1.Start();
                while (reader.Read())
                {
                    // Only register elements are inspected, and only their КодОпер attribute.
                    // Codes are kept in order of first appearance, without repeats.
                    if (reader.NodeType == XmlNodeType.Element && listTagsReestr.Contains(reader.Name))
                    {
                        if (reader.MoveToAttribute(KOD_OPER))
                        {
                            if (!kodOperList.Contains(reader.Value))
                            {
                                kodOperList.Add(reader.Value);

                            }
                        }
                    }
                }

                sw1.Stop();
                // "все" is always item 0, and isGoodKodOper treats index 0 as "accept any code".
                // The file's codes follow in the order found, so with codes 01 and 02 the items
                // are "все", "01", "02".
                comboBox1.Items.Add(VSE);
                foreach (string s in kodOperList) comboBox1.Items.Add(s);

                if (comboBox1.Items.Count > 0)
                {
                    comboBox1.SelectedIndex = 0;
                }
            }

            if (File.Exists(tempPath))
            {
                try
                {
                    // A failed delete is only logged, so a locked temporary file does not stop the
                    // form from opening.
                    File.Delete(tempPath);
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("ошибка удаления временного файла: " + ex.ToString());
                }
            }
        }

        // возвращает КодОпер из XML реестра
        private string getCodeOper(XmlNode nodeReestr)
        {
            // The older process keeps the code in a КодПТ element, not in a КодОпер attribute. The
            // XPath starts with ".//", so it searches only inside this node.
            if (nodeReestr.Name.StartsWith("РрАк201"))
            {
                XmlNode node = nodeReestr.SelectSingleNode(".//*[local-name()='КодПТ']");
                if (node == null) throw new Exception("Не найден элемент КодПТ в узле " + nodeReestr.Name);
                return node.InnerText;
            }
            else
            {
                XmlAttribute kodOper = nodeReestr.Attributes[KOD_OPER];
                if (kodOper == null) throw new Exception("Не найден атрибут КодОпер в узле " + nodeReestr.Name);
                return kodOper.Value;
            }
        }

        private void inc1(XmlNode node)
        {
            cnt++;
        }

        // возвращает true, если этот код (строку) нужно показать, исходя из выбранного в combo Кода операции
        private bool isGoodKodOper(string code)
        {
            // Index 0 is the "все" entry added first by loadOperationCodes. Any other selection
            // must equal the code exactly, as an ordinal string comparison.
            if (comboBox1.SelectedIndex == 0)
            {
                return true;
            }

            string selectedKodOper = comboBox1.SelectedItem.ToString();
            bool ret = selectedKodOper == code;
            return ret;
        }

        public override bool isTagNeeded(XmlNode node)
        {
            // A register node is judged by its own code. A detail node is judged by the code of
            // the nearest enclosing register, and then by its sequence number.
            if (listTagsReestr.Contains(node.Name)) // всегда просматриваем теги-реестры полностью, т.к. каждый из них может содержать разные КодОпер
            {
                if (is2018) // не фильтровать файлы 2018-го года, берем все
                {
                    return true;
                }

                string codeOper = getCodeOper(node);
                bool f = isGoodKodOper(codeOper);
                return f;
            }

            if (listTagsSved.Contains(node.Name))
            {
                string codeOper;
                if (is2018) // не фильтровать файлы 2018-го года, берем все
                {
                    codeOper = "1";
                }
                else
                {
                    XmlNode nodeReestr = findReestrNodeBySvedNode(node);
                    codeOper = getCodeOper(nodeReestr);
                    bool f = isGoodKodOper(codeOper);
                    if (!f) return false; // этот KodOper для филтрации не подходит, а код операции все-таки проверяют ПЕРВЫМ
                }

                int min1, max1;
                // The bounds are zero-based. With the default texts "1" and "100", min1 is 0 and
                // max1 is 99, so the first 100 detail records of each code are accepted. Reversed
                // bounds are swapped, so entering 100 and 1 gives the same range.
                getBoundsByCodeOper(out min1, out max1);
                if (min1 > max1)
                {
                    int temp = min1; min1 = max1; max1 = temp;
                }

                // Counters are kept per operation code and are reset each time the filter form is
                // shown, so every filtering pass starts from zero. The first record of a code
                // gets 0, the next gets 1, and so on.
                if (map.ContainsKey(codeOper))
                {
                    map[codeOper] += 1;
                    int ii = map[codeOper];
                    if (ii >= min1 && ii <= max1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // The first record of a code is numbered 0 and is accepted only when the range
                    // starts at row 1. For example, with min 3 (row 4), records 0, 1 and 2 are
                    // rejected and record 3 is the first one accepted.
                    map.Add(codeOper, 0);
                    bool f = min1 == 0;
                    return f;
                }

            }
            return false;
        }

        /// <summary>
        /// With "показывать все" checked, the text boxes are ignored and every record number from 0
        /// upward passes. Otherwise int.Parse throws on text that is not a number.
        /// </summary>
        private void getBoundsByCodeOper(out int min, out int max)
        {
            if (this.checkBox1.Checked)
            { // если установлен этот флаг - то выбираем записи вне зависимости от указанных номеров строк
                min = 0;
                max = int.MaxValue;
            }
            else
            {
                min = int.Parse(tbMin.Text) - 1;
                max = int.Parse(tbMax.Text) - 1;
            }
        }

        /// <summary>
        /// Walks up from the detail node's parent and returns the nearest ancestor whose name is a
        /// register name. If no ancestor matches, it throws with the list of accepted register
        /// names.
        /// </summary>
        private XmlNode findReestrNodeBySvedNode(XmlNode nodeSved)
        {
            XmlNode n = nodeSved.ParentNode;
            XmlNode nodeReestr = null;
            for (; n != null; n = n.ParentNode)
            {
                if (listTagsReestr.Contains(n.Name))
                {
                    nodeReestr = n;
                    break;
                }
            }

            if (nodeReestr == null)
            {
                string tags = String.Join(";", listTagsReestr.ToArray());
                throw new Exception(String.Format("Для узла {0} не найден узел реестра!\r\n(Возможные значения: {1})", nodeSved.Name, tags));
            }

            return nodeReestr;
        }

        public override bool showFilterForm()
        {
            // Resetting before the base form runs means the record numbers in map count only the
            // nodes checked in this pass.
            map.Clear();
            cnt = 0;
            return base.showFilterForm();
        }

        private void ReestrFilterForm_Shown(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                try
                {
                    // Loading errors are reported in a dialog, and the form stays open with an
                    // empty or partial code list.
                    loadOperationCodes();
                }
                catch (Exception ex)
                {
                    CourierGUI.Instance.showErrorMessage("Ошибка просмотра вложения", ex);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Black marks a valid box and the palette colour marks an invalid one. Because OK is
        /// recomputed from both boxes' colours on each change, one invalid box keeps it disabled.
        /// </summary>
        private void setTBstate(TextBox tb, bool en)
        {
            tb.ForeColor = (en ? Color.Black : CustomColorPalette.MainForeColor);
            // OK is enabled only while both boxes show the valid colour set by setTBstate, not
            // while they show the error colour.
            this.okButton.Enabled = (tbMin.ForeColor == Color.Black &&
                tbMax.ForeColor == Color.Black);
        }

        private void courierTextBox1_TextChanged(object sender, EventArgs e)
        {
            int i;
            // Both boxes share this handler. A value is valid only when it is an integer above
            // zero, so "0", "-5" or "abc" turn the box to the error colour.
            if (!int.TryParse((sender as TextBox).Text, out i))
            {
                setTBstate(sender as TextBox, false);
            }
            else setTBstate(sender as TextBox, i > 0);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the boxes matches getBoundsByCodeOper, which ignores their text while the
            // box is checked.
            tbMin.Enabled = tbMax.Enabled = !checkBox1.Checked;
        }
    }
}
