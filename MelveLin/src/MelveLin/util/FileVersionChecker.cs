/*
 * Verifies installed application files against a checklist. downloadCheckList loads checklist.xml
 * into a CheckList and fills AppVersion and DBVersion. checkFileVersions then compares versions,
 * hashes each listed file beside the executable with MD5, and collects mismatches through
 * addErrorToList into errors. Both protected virtual methods can be overridden to supply the
 * checklist or handle errors differently.
 */
using MelveLin.GUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace MelveLin.util
{
  public class FileVersionChecker
  {
    public class CheckList : List<FileInfo>
    {
      public DateTime date;

      public static CheckList fromXml(XmlDocument xml)
      {
        CheckList result = new CheckList();
        // The Date attribute must match "dd.MM.yyyy HH:mm:ss" exactly. The name and MD5 attributes
        // are read directly from each File element.
        result.date = DateTime.ParseExact(xml.DocumentElement.Attributes["Date"].Value, "dd.MM.yyyy HH:mm:ss", null);
        foreach (XmlNode fileNode in xml.SelectNodes("/CheckList/File"))
          result.Add(new FileInfo()
          {
            fileName = fileNode.Attributes["name"].Value,
            MD5 = fileNode.Attributes["MD5"].Value,
            checkOnStartup = XmlUtil.getAttrValue(fileNode, "CheckOnStartup").Equals("true", StringComparison.OrdinalIgnoreCase)
          });
        return result;
      }
    }

    public class FileInfo
    {
      public string fileName;
      public string MD5;
      public string version;
      public bool checkOnStartup;
    }

    public bool quickTest = false;
    public string AppVersion;
    public string DBVersion;
    
    public bool checkFileVersions(string appVersion, bool cancelIfVersionDiffers = false)
    {
      // Reset on every call so errors holds only this run's problems.
      errors = new List<string>();
      RennefenLogger.info("Сверка версий файлов приложения");
      System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

      string path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      // Must run before the version comparison, because it is what fills AppVersion.
      CheckList checkList = downloadCheckList();
      
      if (!AppVersion.Equals(appVersion) )
      {
        if (cancelIfVersionDiffers)
        {
          GenericArmGUI.getInstance().showWarningMessage("Версия " + AppVersion + " в файле checklist.xml не совпадает с текущей версией приложения " + appVersion);
          return false;
        }
        else 
        {
          if (!GenericArmGUI.getInstance().showWarningDlg("Версия " + AppVersion + " в файле checklist.xml не совпадает с текущей версией приложения " + appVersion + ".\r\nПродолжить сверку (результаты будут недостоверны)?"))
          {
            return false;
          }
        }
      }

      if (!quickTest)
        GenericArmGUI.showProgressForm("Сверка версий файлов...", 0);
      int totalfiles = checkList.Count;
      int ind = 0;
      foreach (FileInfo finfo in checkList)
      {
        // In quick mode, files not flagged CheckOnStartup are skipped, and the progress form is
        // never shown.
        if (quickTest && !finfo.checkOnStartup)
          continue;
        string fileName = Path.Combine(path, finfo.fileName);
        if (!File.Exists(fileName))
        {
          addErrorToList(finfo, "Файл не найден");
          continue;
        }
        //сравниваем MD5 и формируем список ошибок errors
        using (FileStream fs = File.OpenRead(fileName))
        {
          // BitConverter yields uppercase pairs joined by dashes, e.g. "AB-CD", stripped to
          // "ABCD". The comparison is case-sensitive, so checklist hashes must be uppercase hex.
          string computedMD5 = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
          if (computedMD5 != finfo.MD5)
          {
            addErrorToList(finfo, "Не сходится MD5");
          }
        }
        if (!quickTest)
          GenericArmGUI.showProgressForm("Сверка " + finfo.fileName, (100 * ind / totalfiles));

        ++ind;
      }
      if (!quickTest)
        GenericArmGUI.hideProgressForm();
      return errors.Count == 0;
    }

    protected virtual void addErrorToList(FileInfo fileInfo, string desc)
    {
      errors.Add(fileInfo.fileName + ": " + desc);
      RennefenLogger.warn(fileInfo.fileName + ": " + desc);
    }

    public List<string> errors = new List<string>();



    protected virtual CheckList downloadCheckList()
    {
      XmlDocument xml = new XmlDocument();
      // A relative path resolved against the current directory, while the checked files are
      // resolved against the executable's folder.
      xml.Load("checklist.xml");
      CheckList result = CheckList.fromXml(xml);
      AppVersion = XmlUtil.getAttrValue(xml.DocumentElement, "Version");
      DBVersion = XmlUtil.getAttrValue(xml.DocumentElement, "DBVersion");
      return result;
    }
  }
}
