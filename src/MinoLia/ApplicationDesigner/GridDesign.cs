/*
 * Lays out a DataGridView's columns from a GridDesign element. SetDataGridView prepares the grid
 * and the default sort mode and resets the shared column counter. SetGridDesign then walks the
 * children recursively, passing the counter by reference to each GridColumnElement, so display
 * indexes follow document order across groups.
 */
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class GridDesign :XmlElement  
    {
        private int nIndex;
        private DataGridViewColumnSortMode defaultSortMode;

        public GridDesign( string localName, XmlDocument doc)
            :base("",localName,"", doc)
        {
        }

        /// <summary>
        /// DataGridViewのColumn配置設定メソッド
        /// </summary>
        /// <param name="grid"></param>
        public void SetDataGridView(DataGridView grid)
        {
            // Attaching a handler, even this empty one, stops DataGridView from showing its
            // default dialog for cell data errors.
            grid.DataError += this.Grid_DataError;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToResizeRows = true;
            // Columns come only from the design, never from the bound data source.
            grid.AutoGenerateColumns = false;

            defaultSortMode = DataGridViewColumnSortMode.Automatic;
            foreach (XmlAttribute attr in this.Attributes) {
                switch (attr.Name) {
                    case "SortMode":
                        // Any other SortMode value keeps Automatic.
                        switch (attr.Value)
                        {
                            case "Automatic":
                                defaultSortMode = DataGridViewColumnSortMode.Automatic;
                                break;
                            case "NotSortable":
                                defaultSortMode = DataGridViewColumnSortMode.NotSortable;
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            nIndex = 0;
            SetGridDesign(grid,this);
        }

        /// <summary>
        /// ヘルパーメソッド
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="ParentNode"></param>
        private void SetGridDesign(DataGridView grid, XmlNode ParentNode)
        {
            foreach (XmlNode item in ParentNode.ChildNodes) {
                switch (item.Name)
                {
                    case "GridColumn":
                        // The cast holds because the owner document's CreateElement builds
                        // GridColumn elements as GridColumnElement.
                        GridColumnElement column = (GridColumnElement)item;
                        column.CreateGridColumn(grid, ref nIndex, defaultSortMode);
                        break;
                    case "GridColumnGroup":
                        bool bNonAdditive = false;
                        foreach (XmlAttribute attr in item.Attributes)
                        {
                            switch (attr.Name)
                            {
                                case "NonAdditive":
                                    if (bool.TryParse(attr.Value,out bool b))
                                        bNonAdditive = b;
                                        break;
                            }
                        }
                        // A group marked NonAdditive=true is skipped together with all its
                        // columns. Otherwise its children are laid out as if they sat directly in
                        // the design, and groups may nest.
                        if (!bNonAdditive)
                            SetGridDesign(grid, item);
                        break;
                }
            }
        }


        private void Grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
    }
}
