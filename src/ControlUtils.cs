using System.Windows.Forms;

namespace GarvoBex
{
    public static class ControlUtils
    {
        private const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// The mouse wheel no longer changes the control's value: its wheel messages are dropped
        /// before the control sees them.
        /// </summary>
        public static void DisableMouseWheel(Control control)
        {
            Application.AddMessageFilter(new MouseWheelFilter(control));
        }

        private class MouseWheelFilter : IMessageFilter
        {
            private readonly Control mControl;

            public MouseWheelFilter(Control control)
            {
                mControl = control;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_MOUSEWHEEL || mControl.IsDisposed)
                {
                    return false;
                }

                // the wheel goes to the focused window, such as the edit box inside a combo box
                Control target = Control.FromChildHandle(m.HWnd);
                return target != null && (target == mControl || mControl.Contains(target));
            }
        }
    }
}
