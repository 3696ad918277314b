/*
 * Finds the installed version of two cryptographic providers by reading HKEY_LOCAL_MACHINE and,
 * failing that, file version resources. getCryptoProVersionFromRegistry first tries a fixed
 * uninstall entry. It then scans all uninstall entries for a matching install folder, and finally
 * falls back to getCryptoProVersion, which locates the provider folder through its own registry
 * keys and reads a DLL's file version. getVipNetVersion runs a similar chain of three attempts.
 * The helpers findVersionInPath and getRegisterKeyParam return null instead of throwing, so each
 * caller tests results with IsNullOrWhiteSpace to decide whether to move on to the next source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelveLin.util;
using Microsoft.Win32;

namespace MelveLin.Utils
{
    /// <summary>
    /// Класс, предназначенный для определния версии КриптоПро на рабочем месте.
    /// </summary>
    public static class CSPInfoUtil
    {

        /// <summary>
        /// Инфо о версии КриптоПро
        /// </summary>
        /// <returns></returns>
        public static string getCryptoProVersion()
        {
            // Declared outside the try so the outer catch can close the key if a later step
            // throws.
            RegistryKey ret = null;

            // путь КриптоПро по умолчанию
            String cspPath = System.Environment.GetEnvironmentVariable( "ProgramFiles" ) + @"\Crypto Pro\CSP\";

            // The result is not always a version: the method can also return a fixed message text
            // or an exception message, and callers receive that string unchanged.
            try
            {
                // тут лежит путь к его папке (реестр)
                string sub_key = "Software\\Crypto Pro\\App Paths\\";
                // Only the first lookup has its own catch, so a failure there is reported with a
                // fixed text rather than the exception message.
                try
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcspi.dll", false );
                }
                catch ( Exception )
                {
                    return "Не доступа к реестру";
                }
                // The search stops at the first key that exists, checking the three DLL names in
                // this order, first under App Paths and then under the Cryptography AppPath key.
                if ( ret == null )
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcrypt.dll", false );
                }
                if ( ret == null )
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcsp.dll", false );
                }

                sub_key = "Software\\Crypto Pro\\Cryptography\\CurrentVersion\\AppPath\\";
                if ( ret == null )
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcspi.dll", false );
                }
                if ( ret == null )
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcrypt.dll", false );
                }
                if ( ret == null )
                {
                    ret = Registry.LocalMachine.OpenSubKey( sub_key + "cpcsp.dll", false );
                }
                if ( ret != null )
                {
                    // The key's default value is taken as the install folder; a separator is
                    // appended before GetDirectoryName and added back after, e.g. "D:\CSP" becomes
                    // "D:\CSP\", GetDirectoryName gives "D:\CSP", and the result is "D:\CSP\".
                    cspPath = Path.GetDirectoryName( (string)ret.GetValue( "" ) + "\\" ) + "\\";
                    ret.Close();
                }

                // берем путь, выясняем путь к csp
                // добавляем имя файла, потом его ищем
                string fileName = cspPath + "cpcspi.dll";
                // The same three file names are probed in the same order; if none exists, fileName
                // is left naming the last one and the existence check below fails.
                if ( File.Exists( fileName ) == false )
                {
                    fileName = cspPath + "cpcrypt.dll";
                }
                if ( File.Exists( fileName ) == false )
                {
                    fileName = cspPath + "cpcsp.dll";
                }
                // если нашли, то берем версию
                if ( File.Exists( fileName ) )
                {
                    System.Diagnostics.FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo( fileName );
                    // FileVersion comes from the file's version resource and can be null when the
                    // resource lacks it.
                    return ver.FileVersion;
                }
                else
                {
                    return "Файлы не обнаружены";
                }
            }
            catch ( Exception e1 )
            {
                // Covers exceptions raised after a key was opened, for example from GetValue,
                // Path.GetDirectoryName or the file checks.
                if ( ret != null ) ret.Close();
                return e1.Message;
            }


        }

        /// <summary>
        /// Returns the first non-blank result from three sources in order: DisplayVersion of a
        /// fixed uninstall entry, DisplayVersion of any uninstall entry whose InstallLocation
        /// equals one of two folder paths, and finally getCryptoProVersion, whose result may be a
        /// message text rather than a version.
        /// </summary>
        public static string getCryptoProVersionFromRegistry()
        {
                // --- попытка 1 чтение реестра
                string cryptoProRegPath64 = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                // The same uninstall list as seen through the 32-bit registry view on 64-bit
                // Windows, tried only when the native entry gives nothing.
                string cryptoProRegPath32 = "Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                //KRIPTO_ID= {54A08450-B343-40B0-924E-68F031450996}
                string version = getRegisterKeyParam( cryptoProRegPath64 + "\\" + "{54A08450-B343-40B0-924E-68F031450996}", "DisplayVersion" );
                // getRegisterKeyParam returns null when the key or the value is missing, so a
                // blank result means the next source is tried.
                if ( String.IsNullOrWhiteSpace( version ) )
                {
                    version = getRegisterKeyParam( cryptoProRegPath32 + "\\" + "{54A08450-B343-40B0-924E-68F031450996}", "DisplayVersion" );
                }
                if ( !String.IsNullOrWhiteSpace( version ) ) return version;




                // --- попытка 2 поиск в реестре
                string cryptoPath64_ = "C:\\Program Files (x86)\\Crypto Pro\\CSP\\";
                string cryptoPath32_ = "C:\\Program Files\\Crypto Pro\\CSP\\";

                // findVersionInPath compares whole strings ignoring case, so an InstallLocation
                // without the trailing backslash matches neither path.
                List<string> paths = new List<string>();
                paths.Add( cryptoPath64_ );
                paths.Add( cryptoPath32_ );

                // The native list is scanned first, then the 32-bit view; each scan stops at the
                // first entry whose InstallLocation matches.
                version = findVersionInPath( cryptoProRegPath64, "InstallLocation", paths );
                if ( String.IsNullOrWhiteSpace( version ) )
                {
                    version = findVersionInPath( cryptoProRegPath32, "InstallLocation", paths );
                }
                if ( String.IsNullOrWhiteSpace( version ) )
                {
                    // Last resort; whatever it returns, including an error message, becomes the
                    // result.
                    version = getCryptoProVersion();
                }

                return version;

        }

        /// <summary>
        /// Поиск версии крипопро в реестре.
        /// </summary>
        /// <param name="path">Путь для поиска</param>
        /// <param name="targetKey">Целевой атрибут</param>
        /// <param name="targets">Список эталонов</param>
        /// <returns></returns>
        static string findVersionInPath( string path, string targetKey, List<string> targets )
        {
            // Declared outside the try so the catch can close the subkey that was open when an
            // exception occurred.
            RegistryKey subKey = null;
            try
            {
                
                // If the key is missing, OpenSubKey returns null and GetSubKeyNames throws; the
                // catch turns that into a null result.
                using ( RegistryKey key = Registry.LocalMachine.OpenSubKey( path ) )
                {
                    // Subkeys are visited in the order the registry enumerates them, and the first
                    // matching one wins.
                    foreach ( string item in key.GetSubKeyNames() )
                    {
                        subKey = Registry.LocalMachine.OpenSubKey( path + "\\" + item );
                        if ( subKey != null )
                        {
                            foreach ( string item2 in subKey.GetValueNames() )
                            {
                                // Checking value names first skips entries that lack targetKey
                                // without calling GetValue on them.
                                if ( item2.Equals( targetKey ) )
                                {
                                    foreach ( string target in targets )
                                    {
                                        // Case-insensitive whole-string comparison against each
                                        // target in turn, e.g. a value "abc" matches a target
                                        // "ABC" but not "ABC ".
                                        if ( subKey.GetValue( targetKey ).ToString().Equals( target, StringComparison.InvariantCultureIgnoreCase ) )
                                        {
                                            // If the matching entry has no DisplayVersion,
                                            // ToString on null throws and the method returns null
                                            // instead of continuing the scan.
                                            return subKey.GetValue( "DisplayVersion" ).ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception )
            {
                if ( subKey != null )
                {
                    subKey.Close();
                }
                // Every failure, including a missing key, yields null, which callers treat the
                // same as "not found".
                return null;
            }
            return null;
        }

        /// <summary>
        /// Получение параметра из заданного ключа 
        /// </summary>
        /// <param name="keyPath"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        static String getRegisterKeyParam( string keyPath, string param )
        {
            // A missing key and a missing value both end in null: the first through the regKey
            // check, the second because ToString on a null value throws into the empty catch.
            try
            {
                using ( RegistryKey regKey = Registry.LocalMachine.OpenSubKey( keyPath ) )
                {
                    if ( regKey != null )
                    {
                        return regKey.GetValue( param ).ToString();
                    }
                }
            }
            catch ( Exception )
            {
            }
            return null;
        }

        /// <summary>
        /// Инфо о версии VipNET 
        /// </summary>
        /// <returns></returns>
        public static String getVipNetVersion()
        {

            // Three attempts in order: version parts from the product's setup key, DisplayVersion
            // from an uninstall entry whose DisplayName matches, and the file version of a
            // settings executable in one of two fixed folders.
            RegistryKey productKey = null;
            // Starts empty rather than null, so the IsNullOrWhiteSpace checks below treat an
            // unfilled value as a failed attempt.
            String version = "";
            // попытка 1, получить данные из реестра
            try
            {
                string sub_key = "Software\\Infotecs\\Setup\\Products\\InfoTeCS-CSP";
                try
                {
                    productKey = Registry.LocalMachine.OpenSubKey( sub_key, false );
                    if ( productKey != null )
                    {
                        try
                        {
                            // If any of the three values is missing, version stays "" and the next
                            // attempt runs. Values 4, 4 and 2 give "4.4.2".
                            string majorVersion = productKey.GetValue( "VersionMajor" ).ToString();
                            string minorVersion = productKey.GetValue( "VersionMinor" ).ToString();
                            string buildVersion = productKey.GetValue( "VersionBuild" ).ToString();
                            version = majorVersion + "." + minorVersion + "." + buildVersion;
                        }
                        catch ( Exception )
                        {
                        }
                        finally
                        {
                            // Runs whether or not all three values were read, so the key is closed
                            // before the next attempts.
                            if ( productKey != null )
                                productKey.Close();
                        }
                        // сработала попытка
                    }
                    // попытка 2. Получить данные из списка установленных программ
                    if ( String.IsNullOrWhiteSpace( version ) )
                    {
                        string cryptoProRegPath64 = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                        string cryptoProRegPath32 = "Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

                        // ищем по всем вложенным папкам содержимое ключа 
                        List<string> targets = new List<string>( 1 ) { "VIPNet CSP" };
                        // A hit in the native list returns at once; only a miss goes on to the
                        // 32-bit view.
                        version = findVersionInPath( cryptoProRegPath64, "DisplayName", targets );
                        if ( String.IsNullOrWhiteSpace( version ) )
                        {
                            version = findVersionInPath( cryptoProRegPath32, "DisplayName", targets );
                        }
                        else
                        {
                            return version;
                        }
                    }

                    if ( String.IsNullOrWhiteSpace( version ) )
                    {
                        // попытка 3. Получить информацию из свойства файла
                        // файл обязательно должен заполнять соотвествующие поля
                        String path = "C:\\Program Files (x86)\\InfoteCS\\ViPNet CSP\\csp_settings_app.exe";
                        String path2 = "C:\\Program Files\\InfoteCS\\ViPNet CSP\\csp_settings_app.exe";

                        // Prefers the Program Files (x86) location, then Program Files; null means
                        // neither file exists.
                        path = System.IO.File.Exists( path ) ? path :
                               System.IO.File.Exists( path2 ) ? path2 : null;

                        if ( path == null )
                        {
                            // This null is what the method returns when all three attempts fail.
                            version = null;
                        }
                        else
                        {
                            FileInfo fi = new FileInfo( path );
                            // Both candidate paths end in .exe, so this check passes whenever a
                            // file was found.
                            if ( fi.Extension == ".dll" || fi.Extension == ".exe" || fi.Extension == ".sys" )
                            {
                                System.Diagnostics.FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo( path );
                                version = ver.FileVersion;

                            }
                        }
                    }

                }
                catch ( Exception e )
                {
                    // An exception in any attempt is logged and ends the chain with null; later
                    // attempts are not tried.
                    RennefenLogger.info( e.Message );
                    version = null;
                }
            }
            catch ( Exception e1 )
            {
                RennefenLogger.info( e1.Message );
                return null;
            }

            return version;
        }


    }
}
