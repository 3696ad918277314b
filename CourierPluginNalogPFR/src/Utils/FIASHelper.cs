/*
 * Copies an address held as a flat string dictionary into form components, fetches such
 * dictionaries from the service set in the GUI/FIASUrl setting, and formats them as one line. The
 * keys are RegCode, Index, House, Build, Struct, GUID and L1–L99. fillForm uses setAddrValue to
 * split a trailing word into a suffix field, and setCity to match or insert a Cities reference
 * entry. getVal turns a missing key into "", so absent parts never throw.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using System.Text;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.Utils
{
  public class FIASHelper
  {

    public static void fillForm(Dictionary<string, string> addr, ICourierVisualComponent index,
      ICourierVisualComponent region, ICourierVisualComponent district, ICourierVisualComponent districtSuffix,
      ReferencePicker cityPicker, ICourierVisualComponent city2, ICourierVisualComponent city2Suffix, ICourierVisualComponent street, ICourierVisualComponent streetSuffix,
      ICourierVisualComponent house, ICourierVisualComponent corps, ICourierVisualComponent flat = null, ICourierVisualComponent buildingGUID = null)
    {
      // склейка дом-корпус-строение
      addr["Build"] = getVal(addr, "Build");
      string tmpStr = getVal(addr, "Struct");
      if(!string.IsNullOrEmpty(tmpStr))
        addr["Build"] += "-" + tmpStr;

      setAddrValue(addr, "Index", index);
      setAddrValue(addr, "RegCode", region);

      setAddrValue(addr, "L2", district, districtSuffix);
      setCity(addr, cityPicker);
      setAddrValue(addr, "L6", city2, city2Suffix);
      setAddrValue(addr, "L8", street, streetSuffix);
      // The street is checked after L8 has been written, so L7 fills the street only when L8 left
      // it empty. Otherwise L7 fills city2 only if city2 is empty.
      if (street.getValue() == "")
      {
        setAddrValue(addr, "L7", street, streetSuffix);
      }
      else if (city2.getValue() == "")
      {
        setAddrValue(addr, "L7", city2, city2Suffix);
      }
      setAddrValue(addr, "House", house);
      setAddrValue(addr, "Build", corps);

      setAddrValue(addr, "GUID", buildingGUID);

      // The flat field is always cleared, because the dictionary carries no flat value.
      if (flat != null)
        flat.setValue("");
    }

    public static Dictionary<String, String> getAddressByHouseGuid(String guid)
    {
      var fiasServiceUrl = CourierEngine.Instance.getSetting("GUI", "FIASUrl");
      var httpw = (HttpWebRequest)WebRequest.Create(fiasServiceUrl + "/getAddressByGUID");
      // The GUID travels in a request header, not in the URL.
      httpw.Headers.Add("guid", guid);
      httpw.PreAuthenticate = true;
      var rq = httpw.GetResponse();
      // The response body is decoded with code page 1251 before it is parsed as a JSON object of
      // strings.
      TextReader reader = new StreamReader(rq.GetResponseStream(), Encoding.GetEncoding(1251));
      var result = reader.ReadToEnd();
      return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
    }

    public static String getReadableAddress(Dictionary<String, String> addrMap) {
      StringBuilder s = new StringBuilder();

      s.Append("["+getVal(addrMap, "RegCode") + "] ");
      
      s.Append(getVal(addrMap,"Index") + " ");

      // Every non-empty level from L1 to L99 is added in order, each followed by ", ". RegCode
      // "77", Index "101000" and L5 "Moscow g" give "[77] 101000 Moscow g, ".
      for (var i = 1; i < 100; i++) {
        var elem = getVal(addrMap, "L" + i);
        if (!string.IsNullOrEmpty(elem))
          s.Append(elem + ", ");
      }
      String houseNum = getVal(addrMap, "House");
      if (!String.IsNullOrEmpty(houseNum))
        s.Append("д." + houseNum + " ");
      String buildNum = getVal(addrMap, "Build");
      if (!String.IsNullOrEmpty(buildNum))
        s.Append("к." + buildNum + " ");

      return s.ToString();
    }

    private static void setCity(Dictionary<string, string> addr, ReferencePicker cityPicker)
    {
      String cityName = getVal(addr, "L5");
      if (String.IsNullOrEmpty(cityName))
      {
        cityPicker.setValue("");
        return;
      }

      // A last word is dropped only when the space is neither first nor last, so "Moscow g"
      // becomes "Moscow".
      int i = cityName.LastIndexOf(' ');
      if (i > 0 && i < cityName.Length - 1)
      {
        cityName = cityName.Substring(0, i);
      }

      CourierRefEntry cityEntry = null;
      CourierEngine engine = CourierEngine.Instance;
      List<CourierRefEntry> list = engine.Reference.getAllEntries("Cities");
      foreach (CourierRefEntry entry in list)
      {
        if (entry.Value.Equals(cityName, StringComparison.InvariantCultureIgnoreCase))
        {
          cityEntry = entry;
          break;
        }
      }

      // If no entry matches, ignoring case, a new Cities entry is inserted with both key and value
      // set to the trimmed name. Reference-bound components are refreshed afterwards.
      if (cityEntry == null)
      {
        cityEntry = new CourierRefEntry(engine.Reference);
        cityEntry.Key = cityName;
        cityEntry.category = "Cities";
        cityEntry.Value = cityName;
        cityEntry.insert();
      }

      cityPicker.setValue(cityEntry.Key);
      VisualComponentUtils.refreshAfterReferenceUpdate(cityPicker.ParentForm, "Cities");

    }

    private static string getVal(Dictionary<string, string> dic, string fieldName)
    {
      string s = "";
      if ( dic.TryGetValue(fieldName, out s) )
        return s;
      return "";
    }

    private static void setAddrValue(Dictionary<string, string> addr, string fieldName, ICourierVisualComponent cmp, ICourierVisualComponent cmp1 = null)
    {
      if (cmp == null && cmp1 == null) return;
      String s = getVal(addr, fieldName);

      if (cmp1 != null)
      {
        int j = s.LastIndexOf(' ');
        String suffix = "";
        // The value "Lenina ul" sets the suffix to "ul" and the field to "Lenina". With no usable
        // space, the whole string goes to cmp and the suffix component keeps its old value.
        if (j > 1 && j < s.Length - 1)
        {
          suffix = s.Substring(j + 1);
          s = s.Substring(0, j);
          cmp1.setValue(suffix);
        }
      }

      cmp.setValue(s);
    }

  }
}
