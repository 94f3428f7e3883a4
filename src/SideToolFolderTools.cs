/*
 * Shows the Photos folder under the current document directory as a tree of PictureDirectoryNode
 * items and keeps it in step with SysAD.Info. The tree is rebuilt when the Document or Directory
 * property changes. Selecting a node sets SysAD.Info.SelectedPictureDirectory. A context-menu item
 * runs AttachPointList on the selected node.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    /// <summary> 現場写真フォルダのツリー（ノードは PictureDirectoryNode） </summary>
    public class SideToolFolderTools : TreeView
    {
        public SideToolFolderTools()
        {
            Dock = DockStyle.Fill;
            // Keeps the selected folder highlighted while the tree does not have focus.
            HideSelection = false;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add("名前による写真との関連付け").Click += (s, e) => (SelectedNode as PictureDirectoryNode)?.AttachPointList();
            // 右クリックしたフォルダを選択する
            NodeMouseClick += (s, e) => SelectedNode = e.Node;
            AfterSelect += (s, e) => SysAD.Info.SelectedPictureDirectory = e.Node as PictureDirectoryNode;
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
        }

        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Document" || e.PropertyName == "Directory") LoadTree();
        }

        /// <summary> Photos フォルダからツリーを作り直します </summary>
        public void LoadTree()
        {
            Nodes.Clear();
            string path = SysAD.Info.DocumentDirectory.Combine("Photos");
            // With no Photos folder, the tree stays empty after the Clear above.
            if (!Directory.Exists(path)) return;
            var root = new PictureDirectoryNode(path);
            AddSubNodes(root);
            Nodes.Add(root);
            root.Expand();
        }

        /// <summary>
        /// Recurses depth-first, adding one child node for each entry in SubDirectories until it
        /// reaches folders that have none.
        /// </summary>
        private void AddSubNodes(PictureDirectoryNode node)
        {
            foreach (var di in node.SubDirectories)
            {
                var sub = new PictureDirectoryNode(di);
                node.Nodes.Add(sub);
                AddSubNodes(sub);
            }
        }
    }
}
