using System.Windows.Forms;

namespace GarvoBex
{
    public static class ControlUtils
    {
        /// <summary>
        /// The mouse wheel no longer changes the control's value.
        /// </summary>
        public static void DisableMouseWheel(Control control)
        {
            control.MouseWheel += (sender, e) =>
            {
                HandledMouseEventArgs args = e as HandledMouseEventArgs;
                if (args != null)
                {
                    args.Handled = true;
                }
            };
        }
    }
}
