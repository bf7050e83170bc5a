using System;
using System.Windows.Forms;

namespace GarvoBex
{
    public enum AlarmLevel
    {
        Warning,
        Error,
        Fatal
    }

    public static class AlarmUtils
    {
        /// <summary>
        /// Tells the user in a message box captioned by the level. From a worker thread the box is
        /// shown on the owner's UI thread.
        /// </summary>
        public static void HandleAlarm(Control owner, AlarmLevel level, String text)
        {
            if (owner != null && owner.InvokeRequired)
            {
                owner.Invoke(new Action(() => HandleAlarm(owner, level, text)));
                return;
            }

            MessageBoxIcon icon = (level == AlarmLevel.Warning) ? MessageBoxIcon.Warning : MessageBoxIcon.Error;
            MessageBox.Show(owner, text, level.ToString(), MessageBoxButtons.OK, icon);
        }

        public static void HandleAlarm(Control owner, AlarmLevel level, String format, params object[] objects)
        {
            HandleAlarm(owner, level, string.Format(format, objects));
        }
    }
}
