// FenvaRa（作者の共通ライブラリ。ツリーに無く、入手もできない）の FenvaRa.Windows.Dialog.InputTextDialog の代わり（スタンドイン）。
// 一行の文字列を入力させる小さなダイアログ。プログラムが使うメンバー（ShowDialog(説明, 題名, 初期値, ImeMode) と Result）だけを持つ。
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRa.Windows.Dialog
{
    public class InputTextDialog : Form
    {
        private readonly Label _label = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private readonly TextBox _text = new TextBox { Dock = DockStyle.Top };

        /// <summary>入力された文字列</summary>
        public string Result => _text.Text;

        public InputTextDialog()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.AddRange(new Control[] { _text, _label, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 84);
        }

        public DialogResult ShowDialog(string message, string title, string defaultText, ImeMode imeMode)
        {
            _label.Text = message;
            Text = title;
            _text.Text = defaultText;
            _text.ImeMode = imeMode;
            return ShowDialog();
        }
    }
}
