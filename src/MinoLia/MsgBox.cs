/*
 * Routes all message dialogs through MessageBox.Show. Plain, error and yes/no prompts differ only
 * in their buttons and icon. The exception overload first writes the whole exception to standard
 * error, then shows only its message.
 */
using System;
using System.Windows.Forms;

namespace MinoLia
{
    /// <summary>
    /// メッセージ表示の共通窓口
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Show(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>例外の内容を表示する</summary>
        public static DialogResult Show(Exception ex, string caption = "")
        {
            // Logging comes first, so the full exception is recorded before the modal dialog
            // blocks.
            DebugShow(ex, caption);
            return MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>デバッグ用：ログに書くだけでダイアログは出さない</summary>
        public static void DebugShow(Exception ex, string caption = "")
        {
            // The interpolation uses ex.ToString(), which carries the type, message, stack trace
            // and inner exceptions.
            Console.Error.WriteLine($"[{caption}] {ex}");
        }

        public static DialogResult ErrorMessage(string text, string caption = "エラー", MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Error);
        }

        public static DialogResult QuestionYesNo(string text, string caption = "")
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
