using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MinoLia;
using MinoLia.CustomControl;
using MinoLia.Windows;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    public class FrameworkTests
    {
        class 通知元 : INotifyPropertyChanged
        {
            bool _有効;
            public bool 有効 { get => _有効; set { _有効 = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(有効))); } }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void 表の設定で複数列の並び順を指定すると一覧が並び替わる()
        {
            var table = new DataTable();
            table.Columns.Add("地番");
            table.Columns.Add("地目");
            table.Rows.Add("2", "田");
            table.Rows.Add("1", "田");
            table.Rows.Add("1", "畑");
            var source = new BindingSource { DataSource = new DataView(table) };
            var grid = new DataGridViewEx { BindingContext = new BindingContext(), DataSource = source };
            grid.SortBuilder.AddNew(grid.Columns["地番"], SortOrder.Ascending);

            using (var form = new SortForm(grid))
            {
                var rows = (DataGridView)form.ContentControls[0];
                Assert.Equal("地番", rows[0, 0].Value);          // 今の並び順が表示される
                rows.Rows.Add("地目", "降順");
                rows.Rows.Add("地番", "降順");                   // 同じ列は二度使わない
                form.ClickOK();
            }

            Assert.Equal("地番,地目 DESC", source.Sort);
            Assert.Equal(new[] { "1畑", "1田", "2田" }, source.List.Cast<DataRowView>().Select(r => r["地番"] + "" + r["地目"]));
        }

        [Fact]
        public void ツールストリップのボタンは変更通知で有効無効が変わる()
        {
            var 元 = new 通知元();
            var button = new ToolStripBindableButton();
            button.DataBindings.Add("Enabled", 元, nameof(通知元.有効));
            Assert.False(button.Enabled);
            元.有効 = true;
            Assert.True(button.Enabled);
            元.有効 = false;
            Assert.False(button.Enabled);
        }

        [Fact]
        public void 全角変換は半角カナの濁点もまとめる()
        {
            Assert.Equal("イＡ１　ダ", StringFExt.StrConv("ｲA1 ﾀﾞ", VbStrConv.Wide));
            Assert.Equal("A1 ", StringFExt.StrConv("Ａ１　", VbStrConv.Narrow));
        }

        [Fact]
        public void 和暦は令和で書く()
        {
            Assert.Equal("令和6年4月1日", new DateTime(2024, 4, 1).GetWarekiDateTime());
        }

        [Fact]
        public void 暗号化は同じ入力なら同じ結果で鍵が違えば変わる()
        {
            string a = MinoLia.Encryption.AESCryption.Encrypt("ABC123", "KEY", "IV");
            Assert.Equal(a, MinoLia.Encryption.AESCryption.Encrypt("ABC123", "KEY", "IV"));
            Assert.NotEqual(a, MinoLia.Encryption.AESCryption.Encrypt("ABC123", "KEY2", "IV"));
            Assert.Equal(16, Convert.FromBase64String(a).Length);
        }

        [Fact]
        public void 設定は保存した値を読み無ければ既定値を返す()
        {
            Assert.Equal("既定", ADSystem.RegRead("FS", "Config", "無い" + Guid.NewGuid().ToString("N"), "既定"));
            ADSystem.RegSave("FS", "Config", "TestFileName", "/tmp/a.xml");
            Assert.Equal("/tmp/a.xml", ADSystem.RegRead("FS", "Config", "TestFileName", "既定"));
        }
    }
}
