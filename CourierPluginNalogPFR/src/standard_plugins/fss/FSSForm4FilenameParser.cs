/*
 * Splits an FSS Form 4 file name on underscores into registration number, year and quarter, e.g.
 * "1234567890_0001_02.xml" gives "1234567890", "0001" and "02".
 */
using MelveLin.util;
using System;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  class FSSForm4FilenameParser
  {
    public string year;
    public string regNumber;
    public string quarter;

    public FSSForm4FilenameParser(string fname)
    {
      string fileName = Path.GetFileName(fname);
      string name = Path.GetFileNameWithoutExtension(fileName);
      string[] words = name.Split('_');
      regNumber = words[0];
      // Missing parts become empty strings instead of throwing, so "1234567890_0001.xml" leaves
      // quarter empty.
      year = words.Length > 1 ? words[1] : "";
      quarter = words.Length > 2 ? words[2] : "";
    }
  }
}
