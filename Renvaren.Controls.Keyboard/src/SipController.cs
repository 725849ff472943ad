/*
 * Shows or hides the input-panel button for one form by calling SHFullScreen from AYGShell.dll on
 * the form's window handle. SipEnabled remembers the last value set and sends the matching flag on
 * every set, even when the value is unchanged.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Renvaren.Controls.Keyboard
{
    class SipController
    {
        [DllImport("coredll.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("AYGShell.dll")]
        private static extern int SHFullScreen(IntPtr hwndRequester, uint dwState);

        public const uint SHFS_SHOWTASKBAR = 0x0001;
        public const uint SHFS_HIDETASKBAR = 0x0002;
        public const uint SHFS_SHOWSIPBUTTON = 0x0004;
        public const uint SHFS_HIDESIPBUTTON = 0x0008;
        public const uint SHFS_SHOWSTARTICON = 0x0010;
        public const uint SHFS_HIDESTARTICON = 0x0020;
        
        /// <summary>
        /// Starts as true without any call; the getter reports the last value set, not the button's
        /// actual state.
        /// </summary>
        private bool _sipButtonIsVisible = true;
        private Form m_Parent;
        public bool SipEnabled
        {
            get
            {
                return _sipButtonIsVisible;
            }
            set
            {
                _sipButtonIsVisible = value;
                uint aMask;
                if (_sipButtonIsVisible)
                {
                    aMask = SHFS_SHOWSIPBUTTON;
                }
                else
                {
                    aMask = SHFS_HIDESIPBUTTON;
                }

                SHFullScreen(m_Parent.Handle, aMask);
            }
        }

        public SipController(Form aParent)
        {
            m_Parent = aParent;
        }
    }
}
