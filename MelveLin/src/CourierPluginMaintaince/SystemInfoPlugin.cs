/*
 * Builds a diagnostic report about the workstation and shows it to the user. execute calls
 * generateDiagInfo, which loads an HTML template from the application's html folder and fills
 * three placeholders with a system section, a crypto-provider section and an application section.
 * The filled page is written to sysinfo.htm in the engine's temp path, the SYSINFO folder is
 * selected, and a plain-text copy is put on the clipboard. Section builders write mostly through
 * appendHTMLLine, which adds each line both to the section's own builder and to the static
 * sbPlainText, so the clipboard text builds up as a side effect of rendering and must be cleared
 * before each run. Each data source catches its own errors and writes them into the report, so one
 * failing source does not stop the rest. Static helpers also open crypto-provider settings, launch
 * MMC snap-ins, log key versions and query, start or stop Windows services.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelveLin.engine;
using System.IO;
using MelveLin.GUI;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Management;
using MelveLin.util;
using MelveLin.Utils;
using MelveLin.mns;
using System.ServiceProcess;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using DotRas;

namespace CourierPluginMaintaince {

    /// <summary>
    /// Registered as an action plugin. execute is the entry point, the protected methods build
    /// report sections, and the public static helpers can be called without an instance.
    /// </summary>
    [Plugin]
    public class SystemInfoPlugin : IActionPlugin {

        /// <summary>
        /// Plain-text twin of the report, shared by every instance. appendHTMLLine fills it and
        /// generateDiagInfo clears it, so two reports built at once would mix their lines.
        /// </summary>
        public static StringBuilder sbPlainText = new StringBuilder();

        /// <summary>
        /// Always returns true, even when generation failed and an error message was shown. The
        /// parameter is split but the pieces are not used further.
        /// </summary>
        public bool execute(GenericArmEngine engine, String parameter) {
            GenericArmGUI.showProgressForm("Получение информации о системе...", -1);
            try {
                String[] arParams = parameter.Split(' ');
                // Must run before the clipboard copy, because generating the report is what fills
                // sbPlainText.
                String result = generateDiagInfo();
                // Code page 1251 is the Windows Cyrillic encoding, matching the encoding used to
                // read the template. The file is overwritten on each run because append is false.
                StreamWriter writer = new StreamWriter(GenericArmEngine.TempPath + "/sysinfo.htm", false, Encoding.GetEncoding(1251));
                writer.Write(result);
                writer.Close();
                GenericArmGUI.getInstance().selectFolder("SYSINFO");
                try {
                    // The clipboard can be briefly held by another process. One retry after a 100
                    // ms pause is made, and only the second failure reaches the user as a warning,
                    // not as an error.
                    Clipboard.SetText(sbPlainText.ToString(), TextDataFormat.UnicodeText);
                } catch  {
                    Thread.Sleep(100);
                    try {
                        Clipboard.SetText(sbPlainText.ToString(), TextDataFormat.UnicodeText);
                    } catch (Exception ex) {
                        GenericArmGUI.getInstance().showWarningMessage("Не удалось скопировать результаты в буфер обмена:\r\n" + ex.Message + "\r\nЧаще всего такая ошибка возникает, " +
                            "если буфер обмена захвачен каким-то другим процессом.");
                    }
                }
                
            }
            catch (Exception e1) {
                GenericArmGUI.hideProgressForm();
                GenericArmGUI.getInstance().showErrorMessage("Ошибка получения диагностической информации", e1);
            }
            GenericArmGUI.hideProgressForm();
            return true;
        }

        /// <summary>
        /// The three placeholders are filled in order: system info, crypto info, then application
        /// info. That order also fixes the order of the sections in sbPlainText. Virtual, so a
        /// derived plugin can produce a different report.
        /// </summary>
        public virtual String generateDiagInfo() {
            StreamReader reader = new StreamReader(Application.StartupPath + "/html/sysinfo.htm", Encoding.GetEncoding(1251));
            StringBuilder sbResult = new StringBuilder(reader.ReadToEnd());
            // Clears the shared plain-text buffer. Without this, each new report would be added
            // after the previous one on the clipboard.
            sbPlainText.Length = 0;
            sbResult.Replace("###genegicsysinfo###", GetSystemInfo().ToString());
            sbResult.Replace("###cryptinfo###", GetCrytoInfo().ToString());
            sbResult.Replace("###courierinfo###", GetCourierInfo().ToString());
            String result = sbResult.ToString();
            reader.Close();
            return result;
        }

        /// <summary>
        /// The header is rendered in bold in HTML and as "header: value" in plain text. A null
        /// value is concatenated as an empty string and is still emitted.
        /// </summary>
        protected void appendHTMLLine(StringBuilder sb, String header, String value) {
            sb.AppendLine("<b>" + header + ":</b> " + value + "<br/>");
            sbPlainText.AppendLine(header + ": " + value);
        }

        /// <summary>
        /// Empty or null values are skipped in both outputs. This lets callers pass GetFileInfo
        /// results, which are null for missing files, without checking them first. Bold markers are
        /// stripped for the plain-text copy.
        /// </summary>
        protected void appendHTMLLine(StringBuilder sb, String value) {
            if (!String.IsNullOrEmpty(value)) {
                sb.AppendLine(value + "<br/>");
                sbPlainText.AppendLine(value.Replace("<b>", "").Replace("</b>", "").Replace("</br>", ""));
            }
        }
        /// <summary>
        /// Runs control.exe from the system directory with the Crypto Pro cpconfig.cpl path in
        /// quotes, because that path contains spaces.
        /// </summary>
        public static void OpenCryptoProCPL() {
            Process proc = new Process();
            String strSysDir = Environment.SystemDirectory;
            proc.StartInfo = new ProcessStartInfo(strSysDir + @"\control.exe", "\"c:\\Program Files\\Crypto Pro\\CSP\\cpconfig.cpl\"");
            proc.StartInfo.UseShellExecute = true;
            proc.Start();
        }

        /// <summary>
        /// The Program Files (x86) location is checked first. If the settings tool is at neither
        /// path, the method returns without any message.
        /// </summary>
        public static void OpenVipNetCPL() {
            Process proc = new Process();
            String strCSPPath86 = @"C:\Program Files (x86)\InfoTeCS\ViPNet CSP\csp_settings_app.exe";
            String strCSPPath32 = @"C:\Program Files\InfoTeCS\ViPNet CSP\csp_settings_app.exe";
            if (File.Exists(strCSPPath86)) {
                proc.StartInfo = new ProcessStartInfo(strCSPPath86);
            } else if (File.Exists(strCSPPath32)) {
                proc.StartInfo = new ProcessStartInfo(strCSPPath32);
            } else {
                return;
            }
            proc.StartInfo.UseShellExecute = true;
            proc.Start();
        }

        public static void RunMMC() {
            RunMMC(null);
        }

        /// <summary>
        /// A null or empty name falls back to certificates.msc. Launch errors are rethrown as
        /// RegularExceptionWithMessage: native error code 1223 is tagged INFO, any other Win32
        /// error ERROR, and any other exception WARN.
        /// </summary>
        public static void RunMMC(String mscname) {
            Process proc = new Process();
            proc.StartInfo = new ProcessStartInfo(String.IsNullOrEmpty(mscname) ? "certificates.msc" : mscname);
            proc.StartInfo.Arguments = " /s";
            proc.StartInfo.UseShellExecute = true;
            try {
                proc.Start();
            } catch (System.ComponentModel.Win32Exception ex) {
                throw new RegularExceptionWithMessage(ex.Message, ex.NativeErrorCode == 1223 ? "INFO" : "ERROR");
            } catch (Exception ex) {
                throw new RegularExceptionWithMessage(ex.Message, "WARN");
            }
        }

        /// <summary>
        /// Writes only to the log and never throws to the caller. A failure at any step is logged
        /// as one error entry, and the entries not yet logged are skipped.
        /// </summary>
        public static void logMainDiagInfo() {
            try {
                RennefenLogger.info("Версия ОС: " + SysInfoUtil.getOSVersion());
                RennefenLogger.info("Версия .NET: " + SysInfoUtil.getDotNetFrameworkVersion() + " (" + (Environment.Is64BitProcess ? "64" : "32") + "bit)");
                using (RegistryKey ieKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer", false)) {
                    String version = null;
                    try {
                        // A failure reading svcVersion is swallowed so that the older Version
                        // value can be tried next.
                        version = (String)ieKey.GetValue("svcVersion");
                    } catch { }
                    if (String.IsNullOrEmpty(version)) {
                        version = (String)ieKey.GetValue("Version");
                    }
                    if (!String.IsNullOrEmpty(version)) {
                        RennefenLogger.info("Версия IE: " + version);
                    }
                }
                RennefenLogger.info("Версия Крипто Про: " + CSPInfoUtil.getCryptoProVersionFromRegistry());
            } catch (Exception ex) {
                RennefenLogger.error("Ошибка получения диагностической информации", ex);
            }
        }

        /// <summary>
        /// Builds the generic section in fixed order: .NET and memory, WMI computer data, OS data,
        /// MSVC runtimes, app data paths, suspicious processes, msiexec and Internet Explorer, then
        /// RAS entries. Each group has its own try, so a failure becomes one report line and later
        /// groups still run.
        /// </summary>
        public StringBuilder GetSystemInfo() {
            StringBuilder result = new StringBuilder();

            appendHTMLLine(result, "==========Диагностическая информация===========");
            appendHTMLLine(result, "===Данная информация скопирована в буфер обмена.===");
            appendHTMLLine(result, "===Пожалуйста, отошлите ее в Центр поддержки клиентов при возникновении сложностей===");

            // Reads the product version of the file that holds the core library, found through the
            // assembly of System.Int32. This is reported next to the framework version from
            // SysInfoUtil.
            String version = System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(int).Assembly.Location).ProductVersion;

            appendHTMLLine(result, "Версия .Net", SysInfoUtil.getDotNetFrameworkVersion() + " (" + (Environment.Is64BitProcess ? "64" : "32") + "bit), версия по MSCoreLib: " + version);
            // Passes the process working set in bytes divided by 1024 to
            // TextUtils.verboseFileSize.
            appendHTMLLine(result, "Потребление ОЗУ", TextUtils.verboseFileSize(Environment.WorkingSet / 1024));

            ManagementScope ms = new ManagementScope(@"\\localhost\root\cimv2");
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection col = null;

            // The same progress form is reused for every stage. Each call only changes its text.
            GenericArmGUI.showProgressForm("Получение информации об аппаратной части...", -1);
            try {
                // WMI (нет под Mono) может не работать: ошибка попадает в отчет
                searcher = new ManagementObjectSearcher(ms, new ObjectQuery("Select * from Win32_ComputerSystem"));
                col = searcher.Get();
                foreach (ManagementObject reg in col) {
                    appendHTMLLine(result, "Пользователь", "[" + reg["UserName"] + "]");
                    appendHTMLLine(result, "Компьютер", "[" + reg["Caption"] + "]");
                    appendHTMLLine(result, "Домен", "[" + reg["Domain"] + "]");
                    appendHTMLLine(result, "===Информация о компьютере===");
                    appendHTMLLine(result, "Модель", "[" + reg["Model"].ToString().Trim() + "]");
                    appendHTMLLine(result, "Производитель", "[" + reg["Manufacturer"].ToString().Trim() + "]");
                    appendHTMLLine(result, "Тип архитектуры ПК", "[" + reg["SystemType"] + "]");
                    // Converts bytes to whole megabytes, with the decimal part dropped by the int
                    // cast. For example, 8589934592 bytes / 1048576 = 8192 MB.
                    appendHTMLLine(result, "Оперативная память", ((int)(((UInt64)reg["TotalPhysicalMemory"])/1048576.00)).ToString() + " MB"); 
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
            }

            GenericArmGUI.showProgressForm("Получение информации об ОС...", -1);
            try {
                searcher = new ManagementObjectSearcher(ms, new ObjectQuery("Select * from Win32_OperatingSystem"));
                col = searcher.Get();
                foreach (ManagementObject reg in col) {
                    appendHTMLLine(result, "Версия ОС", reg["Caption"] + 
                        " (версия " + reg["Version"] + 
                        ", доп. сведения: [" + reg["CSDVersion"] + "])");
                    appendHTMLLine(result, "Каталог Windows", reg["WindowsDirectory"].ToString());
                    appendHTMLLine(result, "Каталог System32",  reg["SystemDirectory"].ToString());
                    // Built by appending to SystemDrive rather than read from the environment. For
                    // example, "C:" becomes "C:\Program files".
                    appendHTMLLine(result, "Каталог программ", reg["SystemDrive"] + @"\Program files");
                    appendHTMLLine(result, "Число запущенных процессов " + reg["NumberOfProcesses"] + " шт.");
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
            }

            // Appended directly rather than through appendHTMLLine, because GetSystem32Info has
            // already written its lines to sbPlainText.
            result.AppendLine(GetSystem32Info("Библиотеки MSVC Runtime", "msvc*.dll").ToString());

            appendHTMLLine(result, "Каталог пользовательских данных (общий)", Application.UserAppDataPath);
            appendHTMLLine(result, "Каталог пользовательских данных (локальный)", Application.LocalUserAppDataPath);

            GenericArmGUI.showProgressForm("Получение списка конфликтных процессов...", -1);
			try
			{
				appendHTMLLine(result, "=====Список процессов, потенциально вызывающих конфликты или проблемы:");

				// The list is looked up relative to the current directory, not the startup path.
				if (File.Exists("SuspiciousProcessList.txt"))
				{
					Dictionary<string, string> dicProcessList = GetProcessDictionary("SuspiciousProcessList.txt");

					searcher = new ManagementObjectSearcher(ms, new ObjectQuery("Select * from Win32_Process"));
					col = searcher.Get();

					int nCount = 0;
					foreach (ManagementObject process in col)
					{
						String sProcessName = (String)process["Name"];
						String sProcessDescription;
						// TryGetValue leaves the description null for unlisted names. The
						// dictionary uses the default case-sensitive comparer, so a process name
						// must match its list entry exactly.
						dicProcessList.TryGetValue(sProcessName, out sProcessDescription);
						if (sProcessDescription != null)
						{
							appendHTMLLine(result, sProcessName + " - " + sProcessDescription);
							nCount++;
						}
					}

					// A found count of zero is reported explicitly, so an empty result can be told
					// apart from a section that failed.
					if (nCount == 0)
						appendHTMLLine(result, "[Не обнаружено]");
				}
				else
				{
					appendHTMLLine(result, "Файл SuspiciousProcessList.txt содержащий список процессов не найден!");
				}
			}
			catch (Exception e1)
			{
				appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
			}

            try {
                String msi = Environment.SystemDirectory + Path.DirectorySeparatorChar + "msiexec.exe";
                appendHTMLLine(result, "Microsoft Installer", GetFileInfo(msi));

                // Reads svcVersion first and falls back to Version, as logMainDiagInfo does. The
                // version line is omitted when both are empty.
                using (RegistryKey ieKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer", false)) {
                    String ieVersion = null;
                    try {
                        ieVersion = (String)ieKey.GetValue("svcVersion");
                    } catch { }
                    if (String.IsNullOrEmpty(ieVersion)) {
                        ieVersion = (String)ieKey.GetValue("Version");
                    }
                    if (!String.IsNullOrEmpty(ieVersion)) {
                        appendHTMLLine(result, "Internet Explorer", ieVersion);
                    }
                }

            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
            }

            GenericArmGUI.showProgressForm("Получение сведений о RAS...", -1);
            appendHTMLLine(result, "==========Информация о RAS=================");
            try {
                List<RasEntry> entries = RASUtils.getRASEntries1();
                if (entries.Count == 0) {
                    appendHTMLLine(result, "Удаленные соединения не обнаружены.");
                }  else {
                    foreach (RasEntry entry in entries) {
                            // Each entry is rendered as "[name](area code)phone" followed by the
                            // device type and device name.
                            String entryInfo = "[" + entry.Name + "](" + entry.AreaCode + ")" + entry.PhoneNumber + " " + entry.Device.DeviceType + " " + entry.Device.Name;
                        appendHTMLLine(result, entryInfo);
                    }
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
            }

            return result;
        }

        /// <summary>
        /// displayName is set to serviceName before anything else, so callers get a usable name
        /// even on failure. Statuses that are not mapped keep their enum name.
        /// </summary>
        public static String queryServiceState(String serviceName, out String displayName) {
            displayName = serviceName;
            try {
                ServiceController sc = new ServiceController(serviceName);
                displayName = sc.DisplayName;
                var result = sc.Status.ToString();
                switch (sc.Status) {
                    case ServiceControllerStatus.Running:
                        result = "Работает";
                        break;
                    case ServiceControllerStatus.StartPending:
                        result = "Запуск...";
                        break;
                    case ServiceControllerStatus.Paused:
                        result = "Приостановлен";
                        break;
                    case ServiceControllerStatus.PausePending:
                        result = "Приостановка...";
                        break;
                    case ServiceControllerStatus.Stopped:
                        result = "Остановлен";
                        break;
                    case ServiceControllerStatus.StopPending:
                        result = "Остановка...";
                        break;
                    case ServiceControllerStatus.ContinuePending:
                        result = "Возобновление работы...";
                        break;
                }
                return result;
            } catch (Exception e1) {
                // A missing service is recognised only by the exception message containing the
                // English text "was not found". Any other error text is returned with an error
                // prefix.
                if (e1.Message.Contains("was not found")) {
                    return "Не установлен!";
                }
                return "Ошибка: " + e1.Message;
            }
        }

        /// <summary>
        /// Returns true at once when the service is already running or starting, without waiting. A
        /// paused service is resumed with Continue, and any other state is started.
        /// </summary>
        public static bool startService(String serviceName) {
            try {
                var serviceCtl = new ServiceController(serviceName);
                if (serviceCtl.Status == ServiceControllerStatus.Running || serviceCtl.Status == ServiceControllerStatus.StartPending) {
                    return true;
                }
                GenericArmGUI.showProgressForm("Запуск сервиса " + serviceCtl.DisplayName, -1);
                if (serviceCtl.Status == ServiceControllerStatus.Paused) {
                    serviceCtl.Continue();
                } else {
                    serviceCtl.Start();
                }
                
                // WaitForStatus throws after 5 seconds if Running is not reached. That lands in
                // the catch below, which hides the progress, shows an error and returns false.
                serviceCtl.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 5));
                GenericArmGUI.hideProgressForm();
                // Returns the status after the wait rather than assuming success.
                return serviceCtl.Status == ServiceControllerStatus.Running;
            } catch (Exception e1) {
                GenericArmGUI.hideProgressForm();
                // The same message check as in queryServiceState separates "not installed" from
                // other failures in the error shown to the user.
                if (e1.Message.Contains("was not found")) {
                    GenericArmGUI.getInstance().showErrorMessage("Не удалось запустить сервис " + serviceName + ": сервис не найден (не установлен).");
                } else {
                    GenericArmGUI.getInstance().showErrorMessage("Не удалось запустить сервис " + serviceName, e1);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true at once when the service is already stopped or stopping. Unlike
        /// startService it has no catch, so errors, including a 5-second wait timeout, reach the
        /// caller.
        /// </summary>
        public static bool stopService(String serviceName) {
            var serviceCtl = new ServiceController(serviceName);
            if (serviceCtl.Status == ServiceControllerStatus.Stopped || serviceCtl.Status == ServiceControllerStatus.StopPending) {
                return true;
            }
            GenericArmGUI.showProgressForm("Остановка сервиса " + serviceCtl.DisplayName, -1);
            serviceCtl.Stop();
            serviceCtl.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 5));
            GenericArmGUI.hideProgressForm();
            return serviceCtl.Status == ServiceControllerStatus.Stopped;
        }

        /// <summary>
        /// Three subsections in fixed order: Crypto Pro files, eToken runtime files in System32,
        /// and eToken modules under the CSP directory. The progress text is updated before each
        /// one.
        /// </summary>
        protected StringBuilder GetCrytoInfo() {
            StringBuilder result = new StringBuilder();

            appendHTMLLine(result, "<b>-------Конфигурация Crypto Pro CSP-------</b>");
            GenericArmGUI.showProgressForm("Получение сведений о Crypto Pro...", -1);
            appendHTMLLine(result, GetCryptoProInfo().ToString());
            appendHTMLLine(result, "<b>-------Конфигурация RTE EToken-------</b>");
            GenericArmGUI.showProgressForm("Получение сведений о RTE eToken...", -1);
            appendHTMLLine(result, GetETokenInfo().ToString());
            appendHTMLLine(result, "<b>-------Конфигурация eToken для Crypto Pro CSP-------</b>");
            GenericArmGUI.showProgressForm("Получение сведений о eToken для Crypto Pro...", -1);
            appendHTMLLine(result, GetCSPETokenInfo().ToString());
            return result;
        }

        /// <summary>
        /// Looks up the registry key for cpcspi.dll, cpcrypt.dll, then cpcsp.dll under App Paths,
        /// then the same three under Cryptography\CurrentVersion\AppPath. Without any of them it
        /// falls back to ProgramFiles\Crypto Pro\CSP. The returned directory ends with a backslash;
        /// it is empty when none of the three files is there, and null means the lookup threw.
        /// </summary>
        protected String GetCSPDir() {
            // Kept outside the try so the catch can close whichever key was opened.
            RegistryKey hkLocalMachine = null;
            try {
                String strCSPFilePath = "Software\\Crypto Pro\\App Paths\\";
                String strCSPPath = "";
                try {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcspi.dll", false); //Загружает запрошенную информацию из подраздела, позволяя только ее чтение, выбранный из Microsoft.Win32.RegistryKey.
                } catch {
                    return null;
                }
                if (hkLocalMachine == null) {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcrypt.dll", false);
                }
                if (hkLocalMachine == null) {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcsp.dll", false);
                }
                if (hkLocalMachine == null) {
                    // Switching the prefix only when all three App Paths lookups failed means the
                    // second group of lookups runs only in that case.
                    strCSPFilePath = "Software\\Crypto Pro\\Cryptography\\CurrentVersion\\AppPath\\";
                }
                if (hkLocalMachine == null) {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcspi.dll", false); //Загружает запрошенную информацию из подраздела, позволяя только ее чтение, выбранный из Microsoft.Win32.RegistryKey.
                }
                if (hkLocalMachine == null) {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcrypt.dll", false);
                }
                if (hkLocalMachine == null) {
                    hkLocalMachine = Registry.LocalMachine.OpenSubKey(strCSPFilePath + "cpcsp.dll", false);
                }

                if (hkLocalMachine == null) {
                    strCSPPath = Environment.GetEnvironmentVariable("ProgramFiles") + "\\Crypto Pro\\CSP\\";
                } else {
                    // The key's default value is a full file path, and only its directory is kept.
                    // For example, "C:\Program Files\Crypto Pro\CSP\cpcspi.dll" becomes
                    // "C:\Program Files\Crypto Pro\CSP\".
                    strCSPPath = Path.GetDirectoryName((String)hkLocalMachine.GetValue("")) + "\\";
                }


                // Checks that the chosen directory really holds one of the three provider files.
                // Otherwise the method returns an empty string, which callers treat as "not
                // installed".
                String fileToVerify = strCSPPath + "cpcspi.dll";
                if (!File.Exists(fileToVerify)) {
                    fileToVerify = strCSPPath + "cpcrypt.dll";
                }
                if (!File.Exists(fileToVerify)) {
                    fileToVerify = strCSPPath + "cpcsp.dll";
                }
                if (!File.Exists(fileToVerify)) {
                    strCSPPath = "";
                }
                return strCSPPath;
            } catch (Exception) {
                // The key is closed only on this exception path.
                if (hkLocalMachine != null) {
                    hkLocalMachine.Close();
                }
                return null;
            }
        }

        protected StringBuilder GetCryptoProInfo() {
            StringBuilder result = new StringBuilder();

            try {
                String strCSPPath = GetCSPDir();
                // Both null (the lookup threw) and empty (no provider files) lead to the "not
                // installed" line. Only files directly in the directory are listed.
                if (!String.IsNullOrEmpty(strCSPPath)) {
                    appendHTMLLine(result, "Каталог установки", strCSPPath);
                    String[] arFileList = Directory.GetFiles(strCSPPath);
                    foreach (String filename in arFileList) {
                        String fileInfo = GetFileInfo(filename);
                        if (fileInfo != null) {
                            appendHTMLLine(result, fileInfo);
                        }
                    }
                } else {
                    appendHTMLLine(result, "Crypto Pro не установлен...");
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных Crypto Pro: " + e1.Message);
            }
            return result;
        }

        protected StringBuilder GetETokenInfo() {
            StringBuilder result = new StringBuilder();
            try {
                String sys32dir = Environment.SystemDirectory + Path.DirectorySeparatorChar;
                // GetFileInfo returns null for missing files and appendHTMLLine drops them, so
                // only installed files appear.
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTCAPI.dll"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTclinst.dll"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"etokcsp.dll"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"etokcsp.sig"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"etpass.ini"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTpkcs11.dll"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTProps.exe"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTSrv.exe"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTUI.dll"));
                appendHTMLLine(result, GetFileInfo(sys32dir + @"eTVerConv.dll"));
                // An empty builder means none of the ten files exists. The message is appended
                // directly, so it does not reach sbPlainText.
                if (String.IsNullOrEmpty(result.ToString())) {
                    result.Append("EToken не установлен...");
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных: " + e1.Message);
            }
            return result;
        }

        protected StringBuilder GetCSPETokenInfo() {
            StringBuilder result = new StringBuilder();

            try {
                String strCSPPath = GetCSPDir();
                if (!String.IsNullOrEmpty(strCSPPath)) {
                    // Unlike GetCryptoProInfo, this search descends into subdirectories, and it
                    // matches only etok*.dll.
                    String[] arFileList = Directory.GetFiles(strCSPPath, @"etok*.dll", SearchOption.AllDirectories);
                    if (arFileList.Length == 0) {
                        result.Append("Не установлен...");
                    } else {
                        appendHTMLLine(result, "Каталог установки", strCSPPath);
                        foreach (String filename in arFileList) {
                            String fileInfo = GetFileInfo(filename);
                            if (fileInfo != null) {
                                appendHTMLLine(result, fileInfo);
                            }
                        }
                    }
                } else {
                    result.Append("Не установлен...");
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных EToken: " + e1.Message);
            }
            return result;
        }

        /// <summary>
        /// Files are listed from the current working directory, which may differ from
        /// Application.StartupPath, and then from its Plugins subfolder. Neither listing descends
        /// further.
        /// </summary>
        protected StringBuilder GetCourierInfo() {
            GenericArmGUI.showProgressForm("Получение сведений об АРМ...", -1);
            StringBuilder result = new StringBuilder();
            appendHTMLLine(result, "<b>Версия АРМ:</b> " + GenericArmEngine.ProductVersion);
            appendHTMLLine(result, "<b>Версия MNSXMLChecker:</b> " + MNSFileParser.getMnsXmlCheckerVersion());
            appendHTMLLine(result, "<b>Каталог установки " + GenericArmEngine.ProductName + ":</b> " + Directory.GetCurrentDirectory());
            appendHTMLLine(result, "<b>Список компонентов " + GenericArmEngine.ProductName + ":</b>");
            try {
                foreach (String info in GetFilesInfo(Directory.GetCurrentDirectory(), "*.*", false)) {
                    appendHTMLLine(result, info);
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных по файлам АРМ: " + e1.Message);
            }

            appendHTMLLine(result, "<b>Список плагинов:</b>");
            GenericArmGUI.showProgressForm("Получение сведений о плагинах...", -1);
            try {
                foreach (String info in GetFilesInfo(Path.Combine(Directory.GetCurrentDirectory(), "Plugins"), "*.*", false)) {
                    appendHTMLLine(result, info);
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных по файлам АРМ: " + e1.Message);
            }

            appendHTMLLine(result, "<b>Загруженные библиотеки:</b>");
            var domain = AppDomain.CurrentDomain;
            var assemblies = domain.GetAssemblies();
			foreach (Assembly assembly in assemblies) {
				try {
					// Assemblies whose full names start with "Microsoft." or "System." are skipped
					// to keep the list short.
					if (assembly.FullName.StartsWith("Microsoft.") || assembly.FullName.StartsWith("System.")) {
						continue;
					}
					// Location can throw for dynamic assemblies. The per-assembly catch turns that
					// into a report line, and the loop goes on.
					appendHTMLLine(result, assembly.FullName + " в файле " + assembly.Location);
				} catch (Exception e1) {
					appendHTMLLine(result, assembly.FullName + " - ошибка диагностики: " + e1.Message);
				}
			}

            return result;
        }

        /// <summary>
        /// The caption is written in bold before the matching files. A failed listing adds one
        /// error line after the caption.
        /// </summary>
        protected StringBuilder GetSystem32Info(String caption, String filemask) {
            StringBuilder result = new StringBuilder();
            appendHTMLLine(result, "<b>" + caption + "</b>");
            GenericArmGUI.showProgressForm("Получение сведений о System32\\" + filemask + "...", -1);
            try {
                foreach (String info in GetFilesInfo(Environment.SystemDirectory, filemask, false)) {
                    appendHTMLLine(result, info);
                }
            } catch (Exception e1) {
                appendHTMLLine(result, "Ошибка получения данных по файлам: " + e1.Message);
            }

            return result;
        }

        /// <summary>
        /// Получает словарь процессов из заданного файла. Файл имеет формат построчной записи:
        /// имя процесса=описание процесса
        /// </summary>
        /// <param name="fileName">Путь к файлу</param>
        /// <returns>Словарь процессов</returns>
        private Dictionary<string, string> GetProcessDictionary(string fileName)
        {
            // The dictionary compares keys with the default case-sensitive comparer.
            Dictionary<string, string> result = new Dictionary<string,string>();

            String[] arProcessInfo;
			try
			{
				arProcessInfo = System.IO.File.ReadAllLines(fileName);
			}
			catch
			{
				// Returns null when the file cannot be read. In GetSystemInfo the lookup that
				// follows then throws, and that group's catch reports the error.
				return null;
			}

			foreach (String processInfo in  arProcessInfo)
            {
                // The line is split at the first '=' only, so the description may contain more
                // '='. For example, "a.exe=x=y" gives key "a.exe" and value "x=y". Lines without
                // '=' are skipped, and keys are not trimmed.
                int nPos = processInfo.IndexOf('=');
                if (nPos < 0)
                    continue;
                // Add throws on a repeated process name. The exception reaches the caller, which
                // reports it instead of the process list.
                result.Add(processInfo.Substring(0, nPos), processInfo.Substring(nPos + 1));
            }
			return result;
        }
        /// <summary>
        /// Lists only the top level of the given directory with every file matched.
        /// </summary>
        private List<String> GetFilesInfo(String path) {
            return GetFilesInfo(path, "*.*", false);
        }

        /// <summary>
        /// Files in a directory come first, then each subdirectory in turn when recurse is true.
        /// Files that disappear before GetFileInfo reads them return null and are left out.
        /// </summary>
        private List<String> GetFilesInfo(String path, String mask, Boolean recurse) {
            List<String> result = new List<String>();
            String[] arFiles = Directory.GetFiles(path, mask);
            foreach (String filename in arFiles) {
                var fileInfo = GetFileInfo(filename);
                if (fileInfo != null) {
                    result.Add(fileInfo);
                }
            }
            if (recurse) {
                String[] arDirs = Directory.GetDirectories(path);
                foreach (String dir in arDirs) {
                    result.AddRange(GetFilesInfo(dir, mask, recurse));
                }
            }
            return result;
        }

        private String GetFileInfo(String path) {
            // Returns null for a path that does not exist. Callers rely on this to skip absent
            // files.
            if (!File.Exists(path)) {
                return null;
            }
            FileInfo fi = new FileInfo(path);
            // A version is added only for .dll, .exe and .sys files. The comparison is
            // case-sensitive, so "A.DLL" is listed without a version.
            if (fi.Extension == ".dll" || fi.Extension == ".exe" || fi.Extension == ".sys") {
                var fvi = FileVersionInfo.GetVersionInfo(path);
                return fi.Name + " размер: " + fi.Length.ToString() + " байт, изменен: " + fi.LastWriteTime.ToString() + ", версия " + fvi.FileVersion;
            } else {
                return fi.Name + " размер: " + fi.Length.ToString() + " байт, изменен: " + fi.LastWriteTime.ToString();
            }
        }
    }
}
