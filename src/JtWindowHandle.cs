/*
 * Wraps a raw window handle so Windows Forms can use it as an IWin32Window dialog owner.
 */
using System;
using System.Windows.Forms;

namespace DALVITIX
{
    public class JtWindowHandle : IWin32Window
    {
        public JtWindowHandle(IntPtr h)
        {
            m_hwnd = h;
        }

        public IntPtr Handle
        {
            get { return m_hwnd; }
        }

        IntPtr m_hwnd;
    }

}
