/*
 * Wraps the Desktop Window Manager calls in dwmapi.dll that test for composition and extend a
 * window frame into its client area. isAeroGlassEnabled combines the application's Aero switch
 * from OsSupport with the Windows version and the composition state. Both
 * extendFrameIntoClientArea overloads use it as a gate and log any exception as a warning instead
 * of rethrowing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using MelveLin.util;
using WindowsFormsAero;

namespace MelveLin.w7
{    
    public class W7Utils
    {
        /// <summary>
        /// The field order matches the Win32 MARGINS layout passed by reference; each value is a
        /// thickness in pixels from that edge, not a coordinate.
        /// </summary>
        public struct MARGINS {
           public int Left;
           public int Right;
           public int Top;
           public int Bottom;
        }
        [DllImport("dwmapi.dll")] public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margin);
        /// <summary>
        /// Returns an HRESULT, where zero means success and en then holds the state.
        /// </summary>
        [DllImport("dwmapi.dll")] protected static extern int DwmIsCompositionEnabled(ref bool en);

        /// <summary>
        /// Reads and writes the application-wide switch kept by OsSupport, so a change here affects
        /// every later isAeroGlassEnabled check.
        /// </summary>
        public static bool isAeroModeSelected
        {
            get { return OsSupport.IsAeroEnabledInApplication; }
            set { OsSupport.IsAeroEnabledInApplication = value; }
        }

        public static bool isDWMCompositionEnabled()
        {
            // dwmapi.dll exists only from Windows 6.0 on, so this check keeps the DLL from being
            // loaded on older systems.
            if (!isVista()) return false;
            bool en = false;
            int hr = DwmIsCompositionEnabled(ref en);
            if (hr != 0) return false; //Aero в этой системе отсутствует
            return en;
        }

        public static bool isXPOrOlder()
        {
            // Compares the whole version, so 5.1 and 5.2 count as older and 6.0 does not; the
            // platform is not checked.
            return Environment.OSVersion.Version < new Version(6, 0);
        }

        public static bool isVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 0);
        }

        public static bool isAeroGlassEnabled()
        {
            // Glass needs the application setting and Windows version 6 or later (dwmapi exists only
            // there); composition is then queried.
            if (!isAeroModeSelected || Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6)
                return false;

            // Unlike isDWMCompositionEnabled, this does not check the HRESULT.
            bool en=false;
            DwmIsCompositionEnabled(ref en);
            return en;
        }

        public static bool is7()
        {
            // True for 6.1 and every later version, such as 6.2, not only for 6.1 itself.
            return Environment.OSVersion.Version >= new Version(6, 1);
        }

        /// <summary>
        /// Each argument is a margin thickness from its edge; nothing happens when glass is not
        /// enabled.
        /// </summary>
        public static void extendFrameIntoClientArea(IntPtr handle, int left, int top, int right, int bottom)
        {
            try
            {
                if (isAeroGlassEnabled())
                {
                    W7Utils.MARGINS margins = new W7Utils.MARGINS();
                    margins.Top = top;
                    margins.Bottom = bottom;
                    margins.Left = left;
                    margins.Right = right;
                    DwmExtendFrameIntoClientArea(handle, ref margins);
                }
            }
            catch (Exception ex) {
                RennefenLogger.warn("Ошибка Aero: "+ex.Message);
            }
        }

        /// <summary>
        /// The rectangle's edges become the margins as they stand, so Bottom is Y plus Height: a
        /// rectangle at (0,0) sized 100 by 30 gives Bottom 30 and Right 100.
        /// </summary>
        public static void extendFrameIntoClientArea(IntPtr handle, System.Drawing.Rectangle rect)
        {
            try
            {
                if (isAeroGlassEnabled())
                {
                    W7Utils.MARGINS margins = new W7Utils.MARGINS();
                    margins.Top = rect.Top;
                    margins.Bottom = rect.Bottom;
                    margins.Left = rect.Left;
                    margins.Right = rect.Right;
                    DwmExtendFrameIntoClientArea(handle, ref margins);
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка Aero: " + ex.Message);
            }
        }
    }
}
