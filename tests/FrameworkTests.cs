using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MinoLia;
using MinoLia.ApplicationDesigner;
using MinoLia.Windows;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    public class FrameworkTests
    {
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
        public void 全角変換は半角カナの濁点もまとめる()
        {
            Assert.Equal("イＡ１　ダ", StringFExt.StrConv("ｲA1 ﾀﾞ", VbStrConv.Wide));
            Assert.Equal("A1 ", StringFExt.StrConv("Ａ１　", VbStrConv.Narrow));
        }

        class Designer : CAppDesignerBase
        {
            public override void LoadTable() { }
            public override Type SetClassColumn(string className) => Type.GetType(className);
        }

        [Fact]
        public void アプリ定義のコメントや省いた属性を読める()
        {
            var doc = new Designer();
            doc.LoadXml("<Forms><Form BackGround=\"White\"><!-- メモ --></Form><GridColumn DataPropertyName=\"地番\" />" +
                "<DataColumn Name=\"面積\" Type=\"Decimal\" Class=\"System.Version\" /></Forms>");
            var form = (FormElement)doc.DocumentElement.ChildNodes[0];
            form.SetView(null);                                  // パネルを渡さない、子はコメントだけ
            Assert.Equal(Color.White, form.Panel.BackColor);
            var grid = new DataGridView();
            int n = 0;
            ((GridColumnElement)doc.DocumentElement.ChildNodes[1]).CreateGridColumn(grid, ref n, DataGridViewColumnSortMode.Automatic);
            Assert.Equal("地番", grid.Columns[0].DataPropertyName); // DisplayType が無ければ文字列の列
            var column = (DataColumnEx)((DataColumnElement)doc.DocumentElement.ChildNodes[2]).CreateDataColumn();
            Assert.Equal(typeof(Version), column.ObjectClass);
        }

        [Fact]
        public void 和暦は令和で書く()
        {
            Assert.Equal("令和6年4月1日", new DateTime(2024, 4, 1).GetWarekiDateTime());
        }
    }
}
