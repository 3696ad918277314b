using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MelveLin.VisualControls
{
    /// <summary>
    /// TextBox with a resizable auto complete drop down box
    /// </summary>
    public class SuggestTextBox : TextBox
    {
        [Browsable(true), Description("The height, in pixels, of the auto complete drop down box")]
        [DefaultValue(106)]
        public int AutoCompleteDropDownHeight
        {
            get { return acDropDownHeight; }
            set { acDropDownHeight = value; }
        }

        [Browsable(true), Description("The width, in pixels, of the auto complete drop down box")]
        [DefaultValue(170)]
        public int AutoCompleteDropDownWidth
        {
            get { return acDropDownWidth; }
            set { acDropDownWidth = value; }
        }

        #region Fields

        /// <summary>
        /// The width default differs from the DefaultValue attribute of 170, so the designer always
        /// treats 300 as changed and serialises it.
        /// </summary>
        private int acDropDownHeight = 106;
        private int acDropDownWidth = 300;
        #endregion Fields

        #region Construction

        public SuggestTextBox() { }
        #endregion Construction

        #region Overrides
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Registration needs the handle, because it enumerates the windows of the creating
            // thread. The autocomplete popup must already exist by then to be hooked.
            // The popup hook uses user32 window calls that exist only on Windows.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) ACWindow.RegisterOwner(this);
        }
        #endregion Overrides

        private class ACWindow : NativeWindow
        {
            private static readonly Dictionary<IntPtr, ACWindow> ACWindows;
            private const uint WM_WINDOWPOSCHANGED = 0x0047;
            private const uint WM_NCDESTROY = 0x0082;
            private const uint SWP_NOSIZE = 0x0001;
            private const uint SWP_NOMOVE = 0x0002;
            private const uint SWP_NOZORDER = 0x0004;
            private const uint SWP_NOREDRAW = 0x0008;
            private const uint SWP_NOACTIVATE = 0x0010;
            private const uint GA_ROOT = 0x0002;

            private static readonly List<SuggestTextBox> owners;
            private SuggestTextBox owner;

            private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "EnumThreadWindows")]
            private static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "GetAncestor")]
            private static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

            [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
            private static extern int GetCurrentThreadId();

            [DllImport("user32.dll", EntryPoint = "GetClassName")]
            private static extern void GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);

            [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
            private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy,
                UInt32 uFlags);

            [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
            private static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

            [StructLayout(LayoutKind.Sequential)]
            private struct RECT
            {
                public readonly Int32 Left;
                public readonly Int32 Top;
                public readonly Int32 Right;
                public readonly Int32 Bottom;

                public System.Drawing.Point Location
                {
                    get { return new System.Drawing.Point(Left, Top); }
                }
            }

            static ACWindow()
            {
                //Dictionary with all of the ACWindow objects
                ACWindows = new Dictionary<IntPtr, ACWindow>();

                //List of the active owners
                owners = new List<SuggestTextBox>();
            }

            private ACWindow(IntPtr handle)
            {
                AssignHandle(handle);
            }

            //When the owner, usually an instance of this class, is created this method is used to start listening to the message of the CMBACPopup window
            public static void RegisterOwner(SuggestTextBox owner)
            {
                // Each textbox is registered once. It leaves the list when a popup claims it as
                // owner, and RegisterOwner does not run again for it, because OnHandleCreated does
                // not fire again.
                if (owners.Contains(owner))
                    return;

                owners.Add(owner);
                owner.Disposed += (sender, e) => owners.Remove(owner);
                EnumThreadWindows(GetCurrentThreadId(), EnumThreadWindowCallback, IntPtr.Zero);
            }

            //The callback method for the windows enumeration in RegisterOwner()
            private static bool EnumThreadWindowCallback(IntPtr hWnd, IntPtr lParam)
            {
                string className = GetClassName(hWnd);
                MelveLin.util.RennefenLogger.info(className);

                // Every top-level window of the thread gets a subclass, not only autocomplete
                // popups. They are keyed by root handle so that each window is hooked once.
                IntPtr hRef = GetAncestor(hWnd, GA_ROOT);
                if (!ACWindows.ContainsKey(hRef))
                {
                    ACWindows.Add(hRef, new ACWindow(hRef));
                }

                // Returning true continues the enumeration over all thread windows.
                return true;
            }

            private static string GetClassName(IntPtr hRef)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
                GetClassName(hRef, sb, 256);

                return sb.ToString();
            }
            /// <summary>
            /// Windows message handler for this window:
            /// </summary>
            /// <param name="m">m.HWnd = hwnd of window sending message,</param>
            protected override void WndProc(ref Message m)
            {
                //When the ACWindow is moved it is positioned relative to the screen and will as such not be just below the owner textbox
                //When the ACWindow changes position at this event.

                if (m.Msg == WM_WINDOWPOSCHANGED)
                {
                    // The owner is found once, at the first move: the owner is the first
                    // registered textbox whose client area contains the popup's top-left corner.
                    if (owner == null)
                    {
                        System.Drawing.Rectangle ownerScreenClientRectangle = new System.Drawing.Rectangle();
                        RECT ACWindowScreenRectangle = new RECT();

                        foreach (SuggestTextBox acOwner in owners)
                        {
                            GetWindowRect(Handle, ref ACWindowScreenRectangle);
                            ownerScreenClientRectangle = acOwner.RectangleToScreen(acOwner.ClientRectangle);
                            if (ownerScreenClientRectangle.Contains(ACWindowScreenRectangle.Location))
                            {
                                owner = acOwner;
                                break;
                            }
                        }

                        // When no textbox matched, owner is null and Remove does nothing, so the
                        // search runs again on the next move.
                        owners.Remove(owner);
                    }


                    if (owner != null)
                    {
                        // SWP_NOMOVE makes the -5,0 position ignored. Only the size changes, to
                        // the owner's configured width and height.
                        SetWindowPos(Handle, IntPtr.Zero, -5, 0, owner.AutoCompleteDropDownWidth, owner.AutoCompleteDropDownHeight,
                            SWP_NOACTIVATE | SWP_NOZORDER | SWP_NOMOVE);
                    }
                }

                if (m.Msg == WM_NCDESTROY)
                {
                    // The entry is removed at the last message of the window, so a reused handle
                    // value gets a fresh subclass.
                    ACWindows.Remove(this.Handle);
                }

                //Calling base class
                base.WndProc(ref m);
            }
        }
    }
}
