/*
 * Builds readable strings that describe the operating system and the .NET runtime. getOSVersion
 * uses the distribution's PRETTY_NAME from /etc/os-release on Unix and otherwise falls back to
 * Environment.OSVersion plus bitness. getDotNetFrameworkVersion tries three sources in turn: the
 * registry Release value, then the Mono runtime's display name found through reflection, then
 * Environment.Version. The two methods are independent and share no state.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace CourierPluginMaintaince
{
    public static class SysInfoUtil
    {
        /// <summary>
        /// Name and version of the operating system (the distribution name from /etc/os-release on
        /// Linux).
        /// </summary>
        public static string getOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            // The os-release branch runs only when the platform reports Unix and the file exists.
            // If either check fails, or no PRETTY_NAME line is found, control falls through to the
            // generic string.
            if (os.Platform == PlatformID.Unix && File.Exists("/etc/os-release"))
            {
                foreach (string line in File.ReadAllLines("/etc/os-release"))
                {
                    // "PRETTY_NAME=" is 12 characters long, so Substring(12) keeps the value. For
                    // example, PRETTY_NAME="Example Linux 1.0" becomes Example Linux 1.0 (followed
                    // by the version string in brackets).
                    if (line.StartsWith("PRETTY_NAME="))
                        return line.Substring(12).Trim('"') + " (" + os.VersionString + ")";
                }
            }
            // Only this fallback adds the x64/x86 suffix, and the suffix reflects the bitness of
            // the OS, not of the process.
            return os.VersionString + (Environment.Is64BitOperatingSystem ? " x64" : " x86");
        }

        /// <summary>
        /// Highest .NET Framework installed (by the Release value in the registry), or the runtime
        /// version when the registry does not say (Mono).
        /// </summary>
        public static string getDotNetFrameworkVersion()
        {
            // Any exception from the registry lookup is swallowed, so the method continues to the
            // Mono and Environment checks.
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    // A missing subkey gives a null key, so rel is null and the version table is
                    // skipped.
                    object rel = key == null ? null : key.GetValue("Release");
                    // Only an int Release value is mapped; a missing value or a value of any other
                    // type falls through.
                    if (rel is int)
                    {
                        int r = (int)rel;
                        // The thresholds are checked from highest to lowest and the first match
                        // wins. For example, r = 461814 fails 533320 and 528040, passes 461808 and
                        // returns "4.7.2". Any value below 378675 returns "4.5".
                        if (r >= 533320) return "4.8.1";
                        if (r >= 528040) return "4.8";
                        if (r >= 461808) return "4.7.2";
                        if (r >= 461308) return "4.7.1";
                        if (r >= 460798) return "4.7";
                        if (r >= 394802) return "4.6.2";
                        if (r >= 394254) return "4.6.1";
                        if (r >= 393295) return "4.6";
                        if (r >= 379893) return "4.5.2";
                        if (r >= 378675) return "4.5.1";
                        return "4.5";
                    }
                }
            }
            catch (Exception) { }
            // Type.GetType returns null when the Mono.Runtime type cannot be found, and then this
            // step is skipped.
            Type mono = Type.GetType("Mono.Runtime");
            if (mono != null)
            {
                // GetDisplayName is looked up as a non-public static method. If it is absent, m is
                // null and Environment.Version is used instead.
                System.Reflection.MethodInfo m = mono.GetMethod("GetDisplayName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                if (m != null) return "Mono " + m.Invoke(null, null);
            }
            return Environment.Version.ToString();
        }
    }
}
