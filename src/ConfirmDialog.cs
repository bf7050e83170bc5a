/*
 * Shows the text in a message box with OK and Cancel buttons and a question icon and returns the
 * button's DialogResult; the second overload also passes an owner window.
 */
using System;
using System.Windows.Forms;

namespace GarvoBex
{
    /// <summary>
    /// An OK/Cancel question.
    /// </summary>
    public static class ConfirmDialog
    {
        public static DialogResult Show(String text, String caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }

        public static DialogResult Show(IWin32Window owner, String text, String caption)
        {
            return MessageBox.Show(owner, text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
    }
}
