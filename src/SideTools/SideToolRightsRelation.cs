/*
 * Side tool panel that lists each land of the current document as a tree node with its rights
 * holders and their shares. From it the user can add a person from a combo box, set a holder's
 * share, split shares equally, or release a holder. The tool strip items are bound to the panel's
 * own properties, which read the tree's selected node, so node clicks and combo changes raise
 * PropertyChanged to refresh their Enabled and Text values. The combo box and tree are rebuilt
 * when SysAD.Info reports a new Document, and only the tree when it reports a new land list. Node筆
 * rebuilds its holder children when the land changes and colours them blue when the set shares sum
 * to one, red when they don't. Node関係者 keeps its text in step with its holder and person.
 */
using MinoLia.CustomControl;
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.SideTools
{
    /// <summary>
    /// 権利関係のツール
    /// </summary>
    public class SideToolRightsRelation : Panel, ISideTool, INotifyPropertyChanged
    {
        /// <summary>
        /// ツールストリップコンテナ
        /// </summary>
        /// <remarks>
        /// 上：名称、下左：権利者選択、下右：持分変更
        /// 権利者
        /// </remarks>
        protected ToolStripContainer _container;

        /// <summary>
        /// Splits the panel horizontally; the tool strip container holding the tree sits in the
        /// upper pane.
        /// </summary>
        protected SplitContainer _splitContainer;

        protected TreeView _treeView;

        /// <summary>
        /// 名称
        /// </summary>
        protected ToolStripLabel _label;

        /// <summary>
        /// コンボボックス
        /// </summary>
        protected ToolStripComboBox _comboBox;

        /// <summary>
        /// 追加ボタン
        /// </summary>
        protected ToolStripBindableButton _addButton;

        /// <summary>
        /// 分子入力
        /// </summary>
        protected ToolStripBindableNumericTextBox _textNumerator;

        /// <summary>
        /// 分母入力
        /// </summary>
        protected ToolStripBindableNumericTextBox _textDenominator;
        /// <summary>
        /// 削除に選択されているターゲット
        /// </summary>
        protected ToolStripBindableLabel _labelDeletTarget;
        /// <summary>
        /// 設定ボタン
        /// </summary>
        protected ToolStripBindableButton _equityButton;

        /// <summary>
        /// Sets every holder of the selected land to an equal share. Unlike the other buttons, it
        /// has no Enabled binding.
        /// </summary>
        protected ToolStripBindableButton _adjustButton;
        /// <summary>
        /// 解放ボタン
        /// </summary>
        protected ToolStripBindableButton _deleteButton;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SideToolRightsRelation()
        {
            Name = "RightsRelation";
            Text = "関係者";
            _splitContainer = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            _container = new ToolStripContainer() { Dock = DockStyle.Fill };

            _treeView = new TreeView() { Dock = DockStyle.Fill };
            _treeView.NodeMouseClick += _treeView_NodeMouseClick; ;
            _splitContainer.Panel1.Controls.Add(_container);
            _container.ContentPanel.Controls.Add(_treeView);
            _label = new ToolStripLabel();
            ToolStrip topToolStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true};
            topToolStrip.Items.Add(_label);

            _container.TopToolStripPanel.Controls.Add(topToolStrip);


            ToolStrip menuStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
            _comboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            _comboBox.SelectedIndexChanged += _comboBox_SelectedIndexChanged;
            menuStrip.Items.Add(_comboBox);
            _addButton = new ToolStripBindableButton { Text = "を権利者に追加" };
            // Enabled only while a person is selected in the combo box, refreshed through the
            // ComboSelected notification.
            _addButton.DataBindings.Add("Enabled", this, nameof(ComboSelected));


            _addButton.Click += _addButton_Click;
            menuStrip.Items.Add(_addButton);

            ToolStrip cennterStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };

            _textNumerator = new ToolStripBindableNumericTextBox() { AutoSize = false, Width = 50, TextBoxTextAlign = HorizontalAlignment.Right, Text="" };
            // The numerator and denominator boxes show the selected holder's share and are enabled
            // whenever any node is selected.
            _textNumerator.DataBindings.Add("Text", this, nameof(SelectedNumerator));
            _textNumerator.DataBindings.Add("Enabled", this, nameof(ItemsSelected));

            var slabel = new ToolStripLabel("/");
            _textDenominator= new ToolStripBindableNumericTextBox() { AutoSize = false, Width = 50, TextBoxTextAlign = HorizontalAlignment.Right, Text="" };
            _textDenominator.DataBindings.Add("Text", this, nameof(SelectedDenominator));
            _textDenominator.DataBindings.Add("Enabled", this, nameof(ItemsSelected));
            _textNumerator.TextBox.MinimumSize = _textDenominator.TextBox.MinimumSize = new Size(50, 0);   // Mono では幅が文字数で決まり、空だと見えない

            _equityButton = new ToolStripBindableButton { Text = "設定" };
            _equityButton.DataBindings.Add("Enabled", this, nameof(ItemsSelected));

            _equityButton.Click += _equityButton_Click;


            _adjustButton = new ToolStripBindableButton { Alignment= ToolStripItemAlignment.Right, Text = "等分設定" };

            _adjustButton.Click += _adjustButton_Click;
            cennterStrip.Items.AddRange(new ToolStripItem[] {
                _textNumerator,
                slabel,
                _textDenominator,
                _equityButton,
                new ToolStripSeparator(), 
                _adjustButton} ) ;

            ToolStrip bottomStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
            _labelDeletTarget = new ToolStripBindableLabel() { AutoSize = false, Width = 120, Text = "" };
            _labelDeletTarget.DataBindings.Add("Text", this ,nameof(SelectedText));
            bottomStrip.Items.Add(_labelDeletTarget);

            _deleteButton = new ToolStripBindableButton { Text = "選択者を解放" };
            _deleteButton.DataBindings.Add("Enabled", this,nameof(ItemsSelected));

            _deleteButton.Click += _deleteButton_Click;
            bottomStrip.Items.Add(_deleteButton);

            _container.BottomToolStripPanel.Controls.AddRange(new ToolStrip[] { menuStrip, bottomStrip, cennterStrip } );
            Controls.Add(_splitContainer);
                this.Dock = DockStyle.Fill;
            // Subscribes to application-wide notifications so the combo box and tree follow
            // document and land list changes.
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
        }

        /// <summary>
        /// Selects the clicked node before raising the notifications, so the bound properties read
        /// the clicked node when the tool strip refreshes.
        /// </summary>
        private void _treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _treeView.SelectedNode = e.Node;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemsSelected"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedText"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedNumerator"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDenominator"));
        }
        /// <summary>
        /// 調整ボタン押下
        /// </summary>
        private void _adjustButton_Click(object sender, EventArgs e)
        {
            // Finds the land node either from a selected land node or from the parent of a
            // selected holder node. With nothing usable selected, parent stays null and nothing
            // changes.
            Node筆 parent = null;
            if (_treeView.SelectedNode is Node筆 nodeParent1)
            {
                parent = nodeParent1;
            }
            else if (_treeView.SelectedNode is Node関係者 n && n.Parent is Node筆 nodeParent2)
            {
                parent = nodeParent2;
            }
            var land = parent?.Land;
            if (land!=null && land.Persons.HasChildNodes)
            {
                // The count covers every child node of Persons; with three children, each holder
                // gets the share "1/3".
                var count = land.Persons.ChildNodes.Count;
                foreach (var node in land.Persons)
                {
                    if (node is RightsHolderInfo holder)
                    {
                        holder.SetAttributeHelper("持分", $"1/{count}");
                    }
                    
                }
                // Recolours the holder nodes from the new shares.
                parent.CheckFraction();
            }
        }

        /// <summary>
        /// True while any tree node is selected, whether a land or a holder; it drives Enabled for
        /// the share boxes, the set button and the release button.
        /// </summary>
        public bool ItemsSelected { get => _treeView.SelectedNode != null; }


        /// <summary>
        /// Name of the selected holder, or empty when a land node or nothing is selected.
        /// </summary>
        public string SelectedText
        {
            get
            {
                if (_treeView.SelectedNode is Node関係者 node)
                    return node.RightsHolderInfo.名称;
                return "";
            }

        }

        /// <summary>
        /// Numerator of the selected holder's share as text, or empty when no holder node is
        /// selected.
        /// </summary>
        public string SelectedNumerator
        {
            get
            {
                if (_treeView.SelectedNode is Node関係者 node)
                    return node.RightsHolderInfo.分子.ToString() ;
                return "";
            }
        }

        /// <summary>
        /// Denominator of the selected holder's share as text, or empty when no holder node is
        /// selected.
        /// </summary>
        public string SelectedDenominator
        {
            get
            {
                if (_treeView.SelectedNode is Node関係者 node)
                    return node.RightsHolderInfo.分母.ToString() ;
                return "";
            }
        }

        /// <summary>
        /// Adds the combo's selected person, identified by the ID column of its DataRowView, to the
        /// selected land, or to the land above a selected holder. Any exception is shown in a
        /// message box.
        /// </summary>
        private void _addButton_Click(object sender, EventArgs e)
        {
            try
            {
                if(_comboBox.SelectedItem is DataRowView drv)
                {
                    Guid id = (Guid)drv["ID"];

                    if ( _treeView.SelectedNode is Node筆 node)
                    {
                        node.AppendRightsHolderInfo(id);
                    }
                    else if( _treeView.SelectedNode is Node関係者 node2 && node2.Parent is Node筆 node3)
                    {
                        node3.AppendRightsHolderInfo(id);
                    }
                }
            }
            catch (Exception er)
            {
                MinoLia.MsgBox.Show(er);
            }
        }

        /// <summary>
        /// 持分設定ボタン押下
        /// </summary>
        private void _equityButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Only a holder node whose Tag is a RightsHolderInfo can take a new share.
                if ( _treeView.SelectedNode is Node関係者 node && node.Tag is RightsHolderInfo prp)
                {
                    // Text that is not a whole number leaves the share unchanged. For example, 2
                    // and 3 store "2/3", while 4 over 3 or 0 over 3 are ignored.
                    if (int.TryParse(_textNumerator.Text, out int numer) &&  int.TryParse(_textDenominator.Text, out int deno))
                    {
                        // 安全策
                        if( numer > 0 && deno > 0 && deno >= numer)
                            prp.SetAttributeHelper("持分", $"{numer}/{deno}");
                    }
                }
            }
            catch (Exception er)
            {
                MinoLia.MsgBox.Show(er);
            }

        }
        /// <summary>
        /// 解放ボタン
        /// </summary>
        private void _deleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Asks for confirmation naming the land, then removes the holder's
                // RightsHolderInfo element from the land's Persons.
                if (_treeView.SelectedNode is Node関係者 person && person.Parent is Node筆 parent && MinoLia.MsgBox.Show($"{parent.Text}から解放しますか","権利者の解放", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    parent.Land.Persons.RemoveElement(person.RightsHolderInfo);
                }
            }
            catch (Exception er)
            {
                MinoLia.MsgBox.Show(er);
                // After a failure, the selection-dependent tool strip values are announced again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemsSelected"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedText"));
            }
        }

        /// <summary>
        /// 権利者選択
        /// </summary>
        private void _comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ComboSelected"));
        }

        /// <summary>
        /// The setter stores nothing and only raises the notification; the getter is true while the
        /// combo has a selected item.
        /// </summary>
        public bool ComboSelected
        {
            set
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ComboSelected"));
            }
            get
            {
                   return _comboBox.SelectedItem != null;
            }
        }

        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Document rebuilds both the person combo and the tree, 筆一覧 rebuilds only the tree,
            // and other names such as 持分 are ignored.
            switch (e.PropertyName)
            {
                case "Document":
                    // 現場を開くたびに、その現場の関係者で作り直す
                    {
                        // Lists the current rows of the document's Persons table, unfiltered and
                        // sorted by No, showing ComboView and keeping ID, which _addButton_Click
                        // reads as a Guid.
                        _comboBox.ComboBox.DataSource = new DataView(
                           SysAD.Document.Persons.Table,
                           "",
                           "No",
                           DataViewRowState.CurrentRows
                           );
                        _comboBox.ComboBox.DisplayMember = "ComboView";
                        _comboBox.ComboBox.ValueMember = "ID";
                    }
                    CreateList();

                    break;
                case "筆一覧":
                    CreateList();
                    break;
                case "持分":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces every node with one Node筆 per land in the current document; each new node
        /// builds its own holder children.
        /// </summary>
        private void CreateList()
        {
            _treeView.Nodes.Clear();
            foreach (Land L in SysAD.Document.Lands)
            {
                _treeView.Nodes.Add(new Node筆(L));
            }
        }
        /// <summary>
        /// Explicit ISideTool member that forwards to the control's Name.
        /// </summary>
        string ISideTool.Name { get => Name; set => Name = value; }
    }
    /// <summary>
    /// Tree node for one land, keeping the Land in Tag; its text joins 大字, 小字 and 地番.
    /// </summary>
    public class Node筆 : TreeNode
    {

        public Node筆(Land land)
        {
            this.Text = land.大字 + land.小字 + land.地番;
            // Tag must be set before the rebuild and the subscription, because the Land property
            // reads it.
            this.Tag = land;
            権利者再描画();
            Land.PropertyChanged += Land_PropertyChanged;
        }

        /// <summary>
        /// Rebuilds the child nodes: holders with a Person get a Node関係者, and holders without one
        /// are deleted from the document by ID in a second pass. The share colours are then checked
        /// again.
        /// </summary>
        public void 権利者再描画()
        {
            List<RightsHolderInfo> nullholders = new List<RightsHolderInfo>();
            Nodes.Clear();
            foreach (var holder in Land.権利者一覧)
            {
                if (holder.Person != null)
                {
                    Node関係者 node = new Node関係者(holder);
                    Nodes.Add(node);
                }
                else
                    nullholders.Add(holder);
            }

            foreach (var holder in nullholders)
            {
                // The XPath finds the RightsHolderInfo element with the matching ID anywhere in
                // the document, and it is removed from its parent.
                var node = SysAD.Document.SelectSingleNode($"//RightsHolderInfo[@ID='{holder.ID}']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }

            CheckFraction();

        }

        public void CheckFraction()
        {
            // 分数の合計が１になっていない場合は文字を赤くする
            int a = 0;

            // The common denominator is the least common multiple of every denominator whose
            // holder has a nonzero numerator and denominator. For 1/2, 1/3 and 1/6 it goes 2, then
            // Lcm(2, 3) = 6, then Lcm(6, 6) = 6.
            var holders = Land.権利者一覧;

            if (holders.Length != 0)
            {
                foreach (var holder in holders)
                {
                    if (holder.分子 != 0 && holder.分母 != 0)
                    {
                        if (a == 0)
                        {
                            a = holder.分母;
                        }
                        else
                        {
                            a = Lcm(a, holder.分母);
                        }
                    }
                }
                // When every holder has a zero numerator or denominator, a stays 0 and the colours
                // are left as they were; an empty holder list is skipped the same way.
                if (a != 0)
                {
                    // Each share is scaled to the common denominator. For example, 1*3 + 1*2 + 1*1
                    // = 6 equals 6, so the nodes turn blue.
                    int total = 0;
                    foreach (var holder in holders)
                    {
                        if (holder.分子 != 0 && holder.分母 != 0)
                        {
                            total += (holder.分子) * (a / holder.分母);
                        }
                    }
                    if (total == a)
                    {
                        foreach (TreeNode node in Nodes)
                            node.ForeColor = System.Drawing.Color.Blue;
                    }
                    else
                    {
                        foreach (TreeNode node in Nodes)
                            node.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }
        }

        /// <summary>
        /// The product a * b is formed before dividing, so it must fit in an int. Example: Lcm(4,
        /// 6) = 24 / 2 = 12.
        /// </summary>
        public static int Lcm(int a, int b)
        {
            //   最小公倍数を求めるには各数の共通因数である最大公約数が必要
            return a * b / Gcd(a, b);
        }

        /// <summary>
        /// Euclid's algorithm with the larger value first: Gcd(4, 6) swaps to (6, 4), 6 % 4 = 2
        /// gives (4, 2), 4 % 2 = 0 gives (2, 0), and it returns 2.
        /// </summary>
        public static int Gcd(int a, int b)
        {
            if (a < b) return Gcd(b, a);

            int remain;
            while (b != 0)
            {
                remain = a % b;
                a = b;
                b = remain;
            }
            return a;
        }



        /// <summary>
        /// Refuses a person who already holds rights on this land, comparing by Person ID and
        /// showing a message. Otherwise it appends a new holder record to the land's Persons.
        /// </summary>
        public void AppendRightsHolderInfo(Guid GID)
        {
            foreach (var holder in Land.権利者一覧)
            {
                if (holder.Person.ID == GID)
                {
                    MinoLia.MsgBox.Show("既に登録されています。", "");
                    return;
                }
            }
            // 持分は　1/1　を作って置いて置かないとあとで分数の変更が計算されない
            var newR = new RightsHolderInfo(GID, "1/1", SysAD.Document);
            Land.Persons.AppendElement(newR);
        }


        public Land Land { get => (Land)Tag; }

        /// <summary>
        /// IsSelected highlights, expands, selects and scrolls to the node, or restores plain
        /// colours and collapses it. RightsRelationalPersons rebuilds the holders, and a change to
        /// any address part rebuilds the text.
        /// </summary>
        private void Land_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsSelected":
                    if (Land.IsSelected)
                    {
                        this.ForeColor = Color.White;
                        this.BackColor = Color.Blue;
                        this.Expand();
                        // The node may not belong to a tree yet; in that case only the colours and
                        // expansion change.
                        if (TreeView != null)
                            TreeView.SelectedNode = this;
                        this.EnsureVisible();
                    }
                    else
                    {
                        this.ForeColor = Color.Black;
                        this.BackColor = Color.Transparent;
                        this.Collapse();
                    }
                    break;

                case "RightsRelationalPersons":
                    権利者再描画();
                    break;
                case "大字":
                case "小字":
                case "地番":
                    this.Text = Land.大字 + Land.小字 + Land.地番;
                    break;
                default:
                    break;
            }
        }

    }
    /// <summary>
    /// Tree node for one rights holder, keeping the RightsHolderInfo in Tag and showing its name
    /// and share.
    /// </summary>
    public class Node関係者 : TreeNode
    {
        public Node関係者(RightsHolderInfo rightsHolder)
        {
            // Tag is set first because the text is built through the RightsHolderInfo property,
            // which reads Tag.
            this.Tag = rightsHolder;
            this.Text = $"所有者 {RightsHolderInfo.名称} : 持分({RightsHolderInfo.持分})";

            rightsHolder.PropertyChanged += RightsHolder_PropertyChanged;
            // Listens to both the holder and its person, so a changed share or name shows up in
            // the text.
            rightsHolder.Person.PropertyChanged += Person_PropertyChanged;
        }

        private void Person_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Text = $"所有者 {RightsHolderInfo.名称} : 持分({RightsHolderInfo.持分})";
        }

        public RightsHolderInfo RightsHolderInfo { get => (RightsHolderInfo)Tag; }

        /// <summary>
        /// After refreshing its text, it asks the parent land node to rebuild all holder nodes and
        /// recheck the share colours; the rebuild replaces this node with a new one.
        /// </summary>
        private void RightsHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Text = $"所有者 {RightsHolderInfo.名称} : 持分({RightsHolderInfo.持分})";
            if (Parent is Node筆 node)
            {
                node.権利者再描画();
            }
        }

    }



}
