using System;
using System.Windows.Forms;

internal static class ErrorReporter
{
    /// <summary>
    /// Shows the failure to the user: the exception's message under the given caption.
    /// </summary>
    public static void ShowThrowAssertion(Exception ex, string caption)
    {
        MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
