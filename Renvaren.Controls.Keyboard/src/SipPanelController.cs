/*
 * Shows or hides the Windows CE input panel through SipShowIM in coredll.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Renvaren.Controls.Keyboard
{
    internal class SipPanelController
    {
        private const uint SIPF_OFF = 0x00000000;
        private const uint SIPF_ON = 0x00000001;

        [DllImport("coredll.dll")]
        private static extern void SipShowIM(UInt32 dwFlag);

        private void ShowSIP(bool isShow)
        {
            // SIPF_ON shows the panel and SIPF_OFF hides it.
            SipShowIM(isShow ? SIPF_ON : SIPF_OFF);
        }

        private bool sipEnabled = true;
        public bool SipEnabled
        {
            get
            {
                return sipEnabled;
            }
            set
            {
                // The setter calls SipShowIM only on a change, and the field starts true, so
                // setting true first does nothing.
                if (sipEnabled != value)
                {
                    sipEnabled = value;
                    ShowSIP(sipEnabled);
                }
            }
        }
    }
}
