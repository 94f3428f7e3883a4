using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.Pages.Photo;
using SiteSurveyReportMaker.ReportDocument;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// 写真：フォルダとサムネイル、ビューワーとEXIF、名前の変更と解除、名前による関連付け、手で配置、写真加工
    /// </summary>
    public class PhotoTests
    {
        /// <summary>
        /// Every helper reads shared static state, so tests that change suffixes or the selected
        /// picture set them back before they finish.
        /// </summary>
        static CDocument Doc => SysAD.Document;
        static FileSelecter List => SysAD.Info.FileSelecter;
        static SideToolPhotoView View => SysAD.SideToolTab.Controls.Find("PhotoView", true).OfType<SideToolPhotoView>().First();
        static SideToolFolderTools Tree => (SideToolFolderTools)View.Panel2.Controls[0];
        /// <summary>
        /// The XPath is built from the name as given, so a name containing a single quote would
        /// break the query.
        /// </summary>
        static PointSIMA Point(string name) => (PointSIMA)Doc.SelectSingleNode($"//Point[@PointName='{name}']");
        static Photo PhotoOf(string path) => SysAD.PhotoData.GetItem(path, false);
        /// <summary>
        /// Depth-first list of every descendant control, used to reach controls nested at any depth
        /// inside the ribbon.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// 小さな JPEG を書く。date があれば EXIF（撮影日 0x9003）、direction があれば GPS（撮影方向 0x11）の APP1 を、bigEndian ならバイト順 "MM" で差し込む
        /// </summary>
        static void Jpeg(string path, string date = null, uint direction = 0, bool bigEndian = false, uint denominator = 1)
        {
            byte[] jpg;
            // The 320×240 source size matters later: the saved print image is asserted to be 640
            // wide.
            using (var bmp = new Bitmap(320, 240))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.SkyBlue);
                bmp.Save(ms, ImageFormat.Jpeg);
                jpg = ms.ToArray();
            }
            // Only one APP1 is written. A date wins over a direction, and a direction of 0 means
            // "no GPS block", so a 0° heading cannot be produced here.
            if (date != null || direction != 0)
            {
                var tiff = new MemoryStream();
                // Writes the low size bytes of v. This assumes BitConverter gives little-endian
                // bytes, and reverses them for "MM".
                void W(uint v, int size) { var b = BitConverter.GetBytes(v).Take(size).ToArray(); if (bigEndian) Array.Reverse(b); tiff.Write(b, 0, size); }
                // TIFF header: byte order, the magic number 42, then IFD0 at offset 8.
                tiff.Write(Encoding.ASCII.GetBytes(bigEndian ? "MM" : "II"), 0, 2); W(42, 2); W(8, 4);
                // IFD0 has one LONG entry pointing to the Exif IFD (0x8769) or GPS IFD (0x8825) at
                // offset 26. That is 8 for the header plus 2 + 12 + 4 for this IFD.
                W(1, 2); W(date != null ? 0x8769u : 0x8825u, 2); W(4, 2); W(1, 4); W(26, 4); W(0, 4);
                // The sub-IFD also takes 18 bytes, so its value sits at 26 + 18 = 44. It is either
                // ASCII with count 20 or one RATIONAL.
                W(1, 2); W(date != null ? 0x9003u : 0x11u, 2); W(date != null ? 2u : 5u, 2); W(date != null ? 20u : 1u, 4); W(44, 4); W(0, 4);
                // The date must be exactly 19 characters so that, with the NUL, it fills the 20
                // bytes declared. A rational is numerator then denominator.
                if (date != null) tiff.Write(Encoding.ASCII.GetBytes(date + "\0"), 0, 20); else { W(direction, 4); W(denominator, 4); }
                byte[] app1 = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff.ToArray()).ToArray();
                // The segment length counts its own two bytes but not the FF E1 marker. With a
                // date it is 6 + 70 + 2 = 78; with a direction it is 6 + 58 + 2 = 66.
                int len = app1.Length + 2;
                // APP1 is placed straight after the SOI marker (the first two bytes).
                jpg = jpg.Take(2).Concat(new byte[] { 0xFF, 0xE1, (byte)(len >> 8), (byte)len }).Concat(app1).Concat(jpg.Skip(2)).ToArray();
            }
            File.WriteAllBytes(path, jpg);
        }

        /// <summary>
        /// 点 K1, K2 を持つ現場を作り、Photos に K1F.jpg, K1N.jpg（撮影日つき）と sub/IMG_0001.jpg を置く。Photos のパスを返す
        /// </summary>
        static string NewSite()
        {
            string site = App.CreateSite(App.TempDir());
            string photos = Path.Combine(site, "Photos");
            Jpeg(Path.Combine(photos, "K1F.jpg"), "2024:05:10 09:30:00");
            Jpeg(Path.Combine(photos, "K1N.jpg"), "2024:05:11 10:00:00");
            Directory.CreateDirectory(Path.Combine(photos, "sub"));
            Jpeg(Path.Combine(photos, "sub", "IMG_0001.jpg"));
            App.Run(() =>
            {
                foreach (var name in new[] { "K1", "K2" })
                {
                    var p = Doc.CreateElement("Point");
                    // The ID is the name without its leading "K": "1" and "2".
                    p.SetAttribute("ID", name.Substring(1));
                    p.SetAttribute("PointName", name);
                    Doc.Points.AppendChild(p);
                }
                // Raised only after both points exist, so anything reacting to the change sees K1
                // and K2.
                SysAD.Info.OnPropertyChanged("Directory");
            });
            return photos;
        }

        static XmlDocument PhotoDataOnDisk(string photos)
        {
            var x = new XmlDocument();
            x.Load(Path.Combine(photos, "PhotoData.xml"));
            return x;
        }

        [Fact]
        public void 写真フォルダを開くとサムネイルが並び写真がPhotoDataに登録される()
        {
            string photos = NewSite();
            App.Run(() =>
            {
                List.DirectoryChange(new DirectoryInfo(photos));
                // Only the top level is listed: the folder first, then files. IMG_0001.jpg in sub
                // is not shown.
                Assert.Equal(new[] { "sub", "K1F.jpg", "K1N.jpg" }, List.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.All(List.Items.OfType<TargetObject.PhotoItem>(), i => Assert.Equal("設定無し", i.Group.Name));
                List.SmallViewButton.PerformClick();
                Assert.Equal(System.Windows.Forms.View.SmallIcon, List.View);
                List.DetailViewButton.PerformClick();
                Assert.Equal(System.Windows.Forms.View.Details, List.View);
            });
            // Only photos in the listed folder are written to PhotoData.xml. The order on disk is
            // not relied on, so the URIs are sorted.
            var uris = PhotoDataOnDisk(photos).SelectNodes("//Photo/@Uri").Cast<XmlAttribute>().Select(a => a.Value);
            Assert.Equal(new[] { "K1F.jpg", "K1N.jpg" }, uris.OrderBy(s => s));
        }

        [Fact]
        public void 大きいアイコンでは画像でないjpgを飛ばして他のサムネイルを描く()
        {
            string photos = NewSite();
            File.WriteAllText(Path.Combine(photos, "bad.jpg"), "not an image");
            App.Run(() =>
            {
                List.LargeViewButton.PerformClick();
                List.DirectoryChange(new DirectoryInfo(photos));
                // The list is undocked and made tall so that sub, bad.jpg, K1F and K1N are all
                // visible, then docked again.
                var dock = List.Dock;
                List.Dock = DockStyle.None;
                List.Size = new Size(220, 900);     // 4つとも見える高さ
                List.Refresh();
                // Lets the pending paint run, which is where the large thumbnails are drawn.
                Application.DoEvents();
                List.Dock = dock;
                // On failure the message lists the cached keys.
                Assert.True(SysAD.Info.LargeImages.Images.ContainsKey(Path.Combine(photos, "K1N.jpg")), string.Join("|", SysAD.Info.LargeImages.Images.Keys.Cast<string>()));
            });
        }

        [Fact]
        public void ディスクで作ったフォルダがフォルダの一覧とツリーに出る()
        {
            string photos = NewSite();
            Directory.CreateDirectory(Path.Combine(photos, "new"));
            // Waits up to 50 × 100 ms = 5 s for the tree to pick up the folder created on disk.
            for (int i = 0; i < 50 && !App.Run(() => Tree.Nodes[0].Nodes.ContainsKey("new")); i++) System.Threading.Thread.Sleep(100);
            App.Run(() =>
            {
                Assert.Equal(new[] { "new", "sub" }, Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(s => s));
                var strip = (ToolStrip)((ToolStripContainer)View.ListViewMode.Panel1.Controls[0]).TopToolStripPanel.Controls[0];
                var combo = strip.Items.OfType<FolderCombo>().Single();
                // The ordinal sort puts "Photos" before the "⇒" entries.
                Assert.Equal(new[] { "Photos", "⇒new", "⇒sub" }, combo.Items.Cast<object>().Select(o => o.ToString()).OrderBy(t => t, StringComparer.Ordinal));
            });
        }

        [Fact]
        public void ツリーのフォルダを選ぶと一覧が変わり更新と上へが働く()
        {
            string photos = NewSite();
            App.Run(() =>
            {
                Tree.SelectedNode = Tree.Nodes[0].Nodes["sub"];
                Assert.Equal(Path.Combine(photos, "sub"), List.ActiveDirectory);
                Assert.Equal(new[] { "IMG_0001.jpg" }, List.Items.Cast<ListViewItem>().Select(i => i.Text));
                // The copy is made after the list was filled, so it only appears after Refresh.
                File.Copy(Path.Combine(photos, "K1F.jpg"), Path.Combine(photos, "sub", "copy.jpg"));
                List.RefreshButton.PerformClick();
                Assert.Equal(2, List.Items.Count);
            });
        }

        [Fact]
        public void 写真をクリックするとビューワーに出て撮影日が記録される()
        {
            string photos = NewSite();
            App.Run(() =>
            {
                var photo = PhotoOf(Path.Combine(photos, "K1F.jpg"));
                List.PhotoViewer.LoadPhoto(photo);
                // 撮影日 is asserted after LoadPhoto; JpegExif reads the same value straight from the
                // file.
                Assert.Equal(new DateTime(2024, 5, 10, 9, 30, 0), photo.撮影日);
                Assert.True(photo.HasExifInfo);
                Assert.Equal(new DateTime(2024, 5, 10, 9, 30, 0), new TargetObject.JpegExif(photo.OriginalPath).撮影日時);
            });
        }

        [Fact]
        public void 撮影方向はバイト順MMの写真もIIの写真も読む()
        {
            string photos = NewSite();
            Jpeg(Path.Combine(photos, "MM.jpg"), direction: 270, bigEndian: true);
            Jpeg(Path.Combine(photos, "II.jpg"), direction: 90);
            App.Run(() =>
            {
                List.DirectoryChange(new DirectoryInfo(photos));
                var mm = PhotoOf(Path.Combine(photos, "MM.jpg"));
                var ii = PhotoOf(Path.Combine(photos, "II.jpg"));
                List.PhotoViewer.LoadPhoto(mm);
                // Both photos go through the viewer before their direction is read.
                List.PhotoViewer.LoadPhoto(ii);
                Assert.Equal(270f, mm.撮影方向);
                // A heading of 270 is shown as " 東 → 西 ".
                Assert.Equal(" 東 → 西 ", mm.撮影方位);
                Assert.Equal(90f, ii.撮影方向);
            });
        }

        [Fact]
        public void 撮影方向は小数を残し分母0は方向なし()
        {
            string dir = App.TempDir();
            // 905/10 = 90.5, so the fraction must survive. A denominator of 0 must give -1 rather
            // than a division error.
            Jpeg(Path.Combine(dir, "a.jpg"), direction: 905, denominator: 10);
            Jpeg(Path.Combine(dir, "b.jpg"), direction: 90, denominator: 0);
            Assert.Equal(90.5f, new TargetObject.JpegExif(Path.Combine(dir, "a.jpg")).撮影方向);
            Assert.Equal(-1f, new TargetObject.JpegExif(Path.Combine(dir, "b.jpg")).撮影方向);
        }

        [Fact]
        public void 差し替えを断ると前の写真が残り解除は全ての点から外す()
        {
            string photos = NewSite();
            // A No answer refuses the replacement prompt, so the second SetPhotograph returns
            // false.
            using (App.AnswerDialogs(DialogResult.No))
                App.Run(() =>
                {
                    var far = PhotoOf(Path.Combine(photos, "K1F.jpg"));
                    Assert.True(Point("K2").SetPhotograph("遠景", far));
                    Assert.False(Point("K2").SetPhotograph("遠景", PhotoOf(Path.Combine(photos, "K1N.jpg"))));
                    Assert.Equal(far.ID, Point("K2").遠景ID);
                    // The attribute is set directly because SetPhotograph refuses a photo that is
                    // already used. This links one photo to two points.
                    Point("K1").SetAttribute("近景ID", far.ID.ToString());
                    far.RelationClear();
                    Assert.Null(Point("K2").遠景ID);
                    Assert.Null(Point("K1").近景ID);
                });
        }

        [Fact]
        public void 名前の変更と配置した写真の解除()
        {
            string photos = NewSite();
            App.Run(() =>
            {
                var photo = PhotoOf(Path.Combine(photos, "sub", "IMG_0001.jpg"));
                Assert.True(photo.Rename("genkyo.jpg"));
                Assert.True(File.Exists(Path.Combine(photos, "sub", "genkyo.jpg")));
                // ShortPath is relative to Photos and uses "/".
                Assert.Equal("sub/genkyo.jpg", photo.ShortPath);

                Assert.True(Point("K2").SetPhotograph("遠景", photo));
                // Placing a photo renames it to point name + suffix; RelationClear restores the
                // earlier name.
                Assert.Equal("K2F.jpg", photo.FileName);
                photo.RelationClear();
                Assert.Null(Point("K2").遠景ID);
                Assert.Equal("genkyo.jpg", photo.FileName);
                Assert.False(photo.IsUsed);
            });
            // Read after App.Run, when PhotoData.xml holds the restored name.
            Assert.NotNull(PhotoDataOnDisk(photos).SelectSingleNode("//Photo[@Uri='sub/genkyo.jpg']"));
        }

        [Fact]
        public void 配置した写真はF2でも名前を変えられない()
        {
            string photos = NewSite();
            App.Run(() =>
            {
                var photo = PhotoOf(Path.Combine(photos, "sub", "IMG_0001.jpg"));
                Assert.True(Point("K2").SetPhotograph("遠景", photo));
                List.DirectoryChange(new DirectoryInfo(Path.Combine(photos, "sub")));
                // After the rename, K2F.jpg is the only file in sub.
                List.Items[0].Selected = true;
                // If a rename dialog opens, the timer fills in "x.jpg" and confirms it. The name
                // must still stay K2F.jpg.
                using (var t = new Timer() { Interval = 100, Enabled = true })
                {
                    t.Tick += (s, e) => { foreach (var f in Application.OpenForms.OfType<FenvaRa.Windows.Dialog.InputTextDialog>().ToArray()) { f.Controls.OfType<TextBox>().First().Text = "x.jpg"; f.DialogResult = DialogResult.OK; } };
                    // OnKeyDown is protected, so F2 is raised through reflection.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List, new object[] { new KeyEventArgs(Keys.F2) });
                }
                Assert.Equal("K2F.jpg", photo.FileName);
            });
        }

        [Fact]
        public void 名前による関連付けで接尾の写真が点に付く()
        {
            string photos = NewSite();
            Jpeg(Path.Combine(photos, "sub", "K2_far.jpg"));
            using (App.AnswerDialogs())
                App.Run(() =>
                {
                    // 名前規則取込の欄は開いた現場の接尾を示す
                    var ribbon = SysAD.MainRibbon.TabPages.OfType<RibbonPhoto>().Single();
                    SysAD.MainRibbon.SelectedRibbon = ribbon;
                    var boxes = All(ribbon).OfType<MinoLia.CustomControl.Ribbon.RibbonTextBox>().ToArray();
                    Assert.Equal(new[] { "F", "N", "T" }, boxes.Select(b => b.Text));
                    // 現場を開き直すと、その現場の接尾に変わる
                    Doc.Points.SetAttribute("遠景写真接尾", "_far");
                    // Assigning the document again reloads the suffix boxes from the site's
                    // settings.
                    SysAD.Info.Document = Doc;
                    Assert.Equal("_far", boxes[0].Text);
                    // "F" is restored before attaching so that K1F.jpg and K1N.jpg match.
                    Doc.Points.SetAttribute("遠景写真接尾", "F");
                    SysAD.Info.Document = Doc;
                    Tree.SelectedNode = Tree.Nodes[0];
                    ((PictureDirectoryNode)Tree.SelectedNode).AttachPointList();
                    Assert.Equal(PhotoOf(Path.Combine(photos, "K1F.jpg")).ID, Point("K1").遠景ID);
                    Assert.Equal(PhotoOf(Path.Combine(photos, "K1N.jpg")).ID, Point("K1").近景ID);
                    Assert.Equal(new DateTime(2024, 5, 10), DateTime.Parse(Point("K1").GetAttribute("遠景撮影日")).Date);
                    // K2 has no K2F.jpg, so nothing is attached.
                    Assert.Null(Point("K2").遠景ID);
                    // 接尾を変えると、その名前の写真が付く（接尾は何文字でもよい）
                    SysAD.Info.遠景写真接尾 = "_far";
                    ((PictureDirectoryNode)Tree.SelectedNode).AttachPointList();
                    // The match also finds photos in subfolders.
                    Assert.Equal(PhotoOf(Path.Combine(photos, "sub", "K2_far.jpg")).ID, Point("K2").遠景ID);
                    SysAD.Info.遠景写真接尾 = "F";
                });
        }

        [Fact]
        public void 手で配置すると名前が規則で変わり使用済みの写真は断られる()
        {
            string photos = NewSite();
            using (App.AnswerDialogs())
                App.Run(() =>
                {
                    var photo = PhotoOf(Path.Combine(photos, "sub", "IMG_0001.jpg"));
                    SysAD.Info.SelectedPicture = photo;
                    Assert.True(App.Form.SelectedPictureBox.Visible);
                    Assert.True(Point("K2").SetPhotograph("遠景", SysAD.Info.SelectedPicture));
                    Assert.Equal(Path.Combine(photos, "sub", "K2F.jpg"), photo.OriginalPath);
                    Assert.True(File.Exists(photo.OriginalPath));
                    Assert.True(photo.IsUsed);
                    // 使用済みの写真を別の点に付けようとすると断られる
                    Assert.False(Point("K1").SetPhotograph("近景", photo));
                    Assert.Null(Point("K1").近景ID);
                    // 撮影日のある写真は撮影日も入る
                    var k1n = PhotoOf(Path.Combine(photos, "K1N.jpg"));
                    // The date is only copied to the point if EXIF was loaded first.
                    k1n.LoadExifInfo();
                    Assert.True(Point("K1").SetPhotograph("近景", k1n));
                    Assert.Equal(new DateTime(2024, 5, 11), DateTime.Parse(Point("K1").GetAttribute("近景撮影日")).Date);
                    SysAD.Info.SelectedPicture = null;
                });
        }

        [Fact]
        public void 写真加工で線と黒板と文字を描いて保存すると印刷用画像とPhotoDataに残る()
        {
            string photos = NewSite();
            Guid id = Guid.Empty;
            // The editor is a private field of SubPagePicture.
            var pagesField = typeof(SubPagePicture).GetField("editer", BindingFlags.NonPublic | BindingFlags.Instance);
            App.Run(() =>
            {
                id = PhotoOf(Path.Combine(photos, "K1F.jpg")).ID;
                SysAD.Info.SubPages.SetVisible("写真加工", true);
                SysAD.Info.SubPages["写真加工"].DoCommand("加工", id);
            });
            // Editor controls are read on the UI thread, but Drag is called through App.Run.
            var editer = App.Run(() => (SideTools.SideToolPictureEditer)pagesField.GetValue(SysAD.Info.SubPages["写真加工"]));
            var strip = App.Run(() => editer.TopToolStripPanel.Controls.OfType<SideTools.ToolStripGroup>().Single());
            var pct = strip.Pict;
            // (x1,y1) で押して (x2,y2) で離す
            void Drag(int x1, int y1, int x2, int y2, MouseButtons b = MouseButtons.Left)
            {
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pct, new object[] { new MouseEventArgs(b, 1, x1, y1, 0) });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pct, new object[] { new MouseEventArgs(b, 1, x2, y2, 0) });
            }
            ToolStripItem Button(Func<ToolStripItem, bool> f) => strip.Items.Cast<ToolStripItem>().First(f);
            App.Run(() =>
            {
                // The red pen is the "/" button with red text.
                Button(i => i.Text == "/" && i.ForeColor == Color.Red).PerformClick();   // 赤ペン
                Drag(10, 10, 100, 50); Drag(0, 0, 0, 0, MouseButtons.Right);
                Button(i => i.Text == "■").PerformClick();                             // 黒板
                Drag(20, 100, 120, 160);
                strip.SetMode(SideTools.PhotoEditerMouseMode.TextInput);               // 文字
            });
            using (App.AnswerDialogs())
            {
                // The timer is created on the UI thread so its Tick runs there while the text
                // dialog is modal. It fills in the text; AnswerDialogs closes the dialog.
                var timer = App.Run(() =>
                {
                    var t = new Timer() { Interval = 100 };
                    t.Tick += (s, e) =>
                    {
                        foreach (var f in Application.OpenForms.OfType<FenvaRa.Windows.Dialog.InputTextDialog>().ToArray())
                            f.Controls.OfType<TextBox>().First().Text = "境界杭";
                    };
                    t.Start();
                    return t;
                });
                // A click without movement in text mode opens the text dialog.
                App.Run(() => Drag(150, 30, 150, 30));
                App.Run(() => timer.Dispose());
            }
            App.Run(() => Button(i => i.Text == "保存して閉じる").PerformClick());

            // The print image goes under SystemFiles beside Photos, named by the photo ID.
            string print = Path.Combine(Path.GetDirectoryName(photos), "SystemFiles", "PrintPhoto", id + ".jpg");
            using (var img = Image.FromFile(print)) Assert.Equal(640, img.Width);
            var saved = (XmlElement)PhotoDataOnDisk(photos).SelectSingleNode($"//Photo[@ID='{id}']");
            Assert.Equal(1, saved.SelectNodes("Lines/GLine").Count);
            Assert.Equal(1, saved.SelectNodes("BlackBoards/BlackBoard").Count);
            Assert.Equal("境界杭", ((XmlElement)saved.SelectSingleNode("Texts/TextShape")).GetAttribute("Text"));
            // 読み直しても黒板と文字の位置が残る
            App.Run(() =>
            {
                // A new CPhotoData reads from disk, so the positions checked here are the saved
                // ones.
                var data = new CPhotoData(SysAD.Info.DocumentDirectory);
                var photo = data.GetPhoto(id);
                Assert.IsType<BlackBoard>(photo.BlackBoards.FirstChild);
                Assert.True(((TextShape)photo.Texts.FirstChild).X > 0);
            });
        }

        [Fact]
        public void 組は入れ物の高さに合い_入れ物から外しても止まらない()
        {
            App.Run(() =>
            {
                // ChildGroup has a non-public constructor, hence Activator with nonPublic set to
                // true.
                var group = (ChildGroup)Activator.CreateInstance(typeof(ChildGroup), true);
                var panel = new Panel();
                panel.Controls.Add(group);
                panel.Height = 300;
                Assert.Equal(300, group.Height);
                panel.Controls.Remove(group);
                panel.Height = 200;
                // Once removed, the parent's resize must leave the height alone and throw nothing.
                Assert.Equal(300, group.Height);
            });
        }
    }
}
