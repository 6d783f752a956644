using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RDMExport
{
    /// <summary>
    /// Sets a progress bar's state colour: 1 normal (green), 2 error (red), 3 paused (yellow).
    /// </summary>
    public static class ModifyProgressBarColor
    {
        private const uint PBM_SETSTATE = 0x0410;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public static void SetState(this ProgressBar pBar, int state)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SendMessage(pBar.Handle, PBM_SETSTATE, (IntPtr)state, IntPtr.Zero);
            }
            else
            {
                // Without the Windows common controls the state shows as the bar's colour.
                pBar.ForeColor = state == 2 ? Color.Red : state == 3 ? Color.Yellow : Color.Green;
            }
        }
    }
}
