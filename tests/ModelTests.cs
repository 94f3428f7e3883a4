/*
 * Tests for the document model, run against a site written as an old-style Data.XML with no IDs
 * and no Photos folder. OpenSite writes that XML to disk and loads it, and each test then reads or
 * edits SysAD.Document or SysAD.PhotoData inside App.Run. The three IDs tie the XML together so
 * that tests can look up the land row and the photos it refers to. JpegWithDate builds small JPEG
 * files carrying only a capture date, for the photo tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// 文書モデル（Data.XML、元に戻す、写真データ）のテスト。本体と同じくメインウィンドウのスレッドで動かす
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Used both as the Land's ID and as the Lot's LandID, and as the primary key when finding
        /// the land row in Lands.Table.
        /// </summary>
        const string 土地ID = "fc2d654a-8766-4b05-85ee-af168be23f1a";
        /// <summary>
        /// Referred to only by the land's 現況ID attribute.
        /// </summary>
        const string 現況写真ID = "fd936914-2331-4131-98e1-738e9d02f211";
        /// <summary>
        /// Referred to only by the WitnessPhoto under the lot's first structure point.
        /// </summary>
        const string 立会写真ID = "0a5d5e1c-7c4f-4f0c-9d40-7c0b1e6a2b33";

        // ID の無い古い Data.XML。Photos フォルダも無い
        static string SiteXml(string 点名) =>
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SiteInformation 名称=\"テスト現場\" 工事番号=\"R1-001\" 年号=\"令和\">" +
            "<Lands><Land ID=\"" + 土地ID + "\" 地番=\"12-3\" 大字=\"大字\" 地目=\"宅地\" 現況ID=\"" + 現況写真ID + "\" /></Lands>" +
            "<Persons><Person ID=\"ca5aef90-409f-4e35-9161-2648de691087\" 氏名=\"山田太郎\" /></Persons>" +
            "<Points><Point ID=\"1\" PointName=\"" + 点名 + "\" X=\"-1.5\" Y=\"2.5\" /><Point ID=\"2\" PointName=\"K2\" X=\"3\" Y=\"4\" /><Point ID=\"3\" PointName=\"K3\" X=\"5\" Y=\"6\" /></Points>" +
            "<Lots 求積地接尾=\"A\" 残地接尾=\"B\"><Lot ID=\"1\" LotName=\"12-3\" IsClose=\"1\" LandID=\"" + 土地ID + "\" LotType=\"対象地\"><Structure>" +
            "<StructurePoint No=\"0\" ID=\"1\" StructurePointName=\"" + 点名 + "\"><WitnessPhoto 立会ID=\"" + 立会写真ID + "\" /></StructurePoint></Structure></Lot></Lots>" +
            "</SiteInformation>";

        /// <summary>
        /// The 点名 argument names point 1 and structure point 1, so that a second call with a
        /// different name shows which document is loaded. Loading runs through App.Run, and the
        /// site folder is returned for file checks.
        /// </summary>
        static string OpenSite(string 点名 = "K1")
        {
            string dir = Path.Combine(App.TempDir(), "Site");
            Directory.CreateDirectory(Path.Combine(dir, "SystemFiles"));
            File.WriteAllText(Path.Combine(dir, "SystemFiles", "Data.XML"), SiteXml(点名));
            App.Run(() => SysAD.LoadSiteDocument(dir));
            return dir;
        }

        /// <summary>
        /// The six history entries are the name change, setting 地目, adding 現況地目, removing 大字,
        /// removing point 2 and appending a Point. Undoing all of them must give the exact original
        /// OuterXml and clear IsChanged.
        /// </summary>
        [Fact]
        public void 編集を全て元に戻すとXMLが元に戻る()
        {
            OpenSite();
            App.Run(() =>
            {
                CDocument doc = SysAD.Document;
                string before = doc.OuterXml;
                Assert.False(doc.HasHistory);   // 開いただけでは履歴は無い
                var names = new List<string>();
                // Records every property name that SysAD.Info raises, to check that gaining
                // history is announced under DocumentHasHistory.
                System.ComponentModel.PropertyChangedEventHandler h = (s, e) => names.Add(e.PropertyName);
                SysAD.Info.PropertyChanged += h;

                var land = (Land)doc.Lands.FirstChild;
                doc.Information.名称 = "別の現場";
                land.SetAttributeHelper("地目", "畑");
                land.SetAttributeHelper("現況地目", "山林");
                land.RemoveAttributeHelper("大字");
                doc.Points.RemoveElement((PointSIMA)doc.Points.ChildNodes[1]);
                doc.Points.AppendChild(doc.CreateElement("Point"));

                Assert.Equal(6, doc.UndoHistory.Count);   // 要素の追加・削除も一回ずつ
                Assert.True(doc.IsChanged);
                // The handler is removed before the check and before undoing, so the undo calls
                // add nothing to the list.
                SysAD.Info.PropertyChanged -= h;
                Assert.Contains("DocumentHasHistory", names);
                while (doc.HasHistory) doc.Undo();
                Assert.Equal(before, doc.OuterXml);
                Assert.False(doc.IsChanged);
            });
        }

        /// <summary>
        /// Checks that loading creates Photos, that Document.ID stays the same across a save and
        /// reload, and that the ID is written into Data.XML as text.
        /// </summary>
        [Fact]
        public void 現場を開いて保存し開き直すと名称とIDが残る()
        {
            string dir = OpenSite();
            Guid id = Guid.Empty;
            App.Run(() =>
            {
                Assert.True(Directory.Exists(Path.Combine(dir, "Photos")));
                id = SysAD.Document.ID;
                // Reading ID twice must give the same value, so the ID cannot be a fresh value on
                // each read.
                Assert.Equal(id, SysAD.Document.ID);
                SysAD.Document.Information.名称 = "新しい名称";
                SysAD.Document.SaveDocument();
                SysAD.LoadSiteDocument(dir);
                Assert.Equal("新しい名称", SysAD.Document.Information.名称);
                Assert.Equal(id, SysAD.Document.ID);
                Assert.False(SysAD.Document.HasHistory);
            });
            // Read outside App.Run, after the save has finished.
            Assert.Contains(id.ToString(), File.ReadAllText(Path.Combine(dir, "SystemFiles", "Data.XML")));
        }

        [Fact]
        public void 新しい文書は変わらないIDを持つ()
        {
            App.Run(() =>
            {
                var doc = new CDocument();
                Assert.Equal(doc.ID, doc.ID);
            });
        }

        /// <summary>
        /// Uses plain SetAttribute instead of SetAttributeHelper. The change is still expected in
        /// the DataTable row found by the land's Guid key.
        /// </summary>
        [Fact]
        public void 土地の属性の変更が土地一覧の行に届く()
        {
            OpenSite();
            App.Run(() =>
            {
                var land = (Land)SysAD.Document.Lands.FirstChild;
                land.SetAttribute("地目", "田");
                Assert.Equal("田", SysAD.Document.Lands.Table.Rows.Find(new Guid(土地ID))["地目"]);
            });
        }

        /// <summary>
        /// A photo counts as used when the land's 現況ID or a witness photo's 立会ID names it. A new
        /// random Guid must not count.
        /// </summary>
        [Fact]
        public void 土地と立会の写真も使用済みになる()
        {
            OpenSite();
            App.Run(() =>
            {
                Assert.True(SysAD.Document.UsedPhotoID(new Guid(現況写真ID)));
                Assert.True(SysAD.Document.UsedPhotoID(new Guid(立会写真ID)));
                Assert.False(SysAD.Document.UsedPhotoID(Guid.NewGuid()));
            });
        }

        /// <summary>
        /// CPoint.Collection is reached without a document. After a second load it must return the
        /// new document's point 1, not the one from the first load.
        /// </summary>
        [Fact]
        public void 開き直すと点のオブジェクトは新しい文書のもの()
        {
            OpenSite("旧K1");
            App.Run(() => Assert.Equal("旧K1", CPoint.Collection.GetPointByID(1).点名));
            OpenSite("新K1");
            App.Run(() => Assert.Equal("新K1", CPoint.Collection.GetPointByID(1).点名));
        }

        /// <summary>
        /// ShortPath is relative to Photos and uses a forward slash, for example
        /// "sub/Img_0001.jpg". Renaming must keep the file in the same subfolder and keep the
        /// previous name in OldName.
        /// </summary>
        [Fact]
        public void サブフォルダの写真のEXIFを読み名前を変える()
        {
            string dir = OpenSite();
            string sub = Path.Combine(dir, "Photos", "sub");
            Directory.CreateDirectory(sub);
            string path = Path.Combine(sub, "Img_0001.jpg");
            File.WriteAllBytes(path, JpegWithDate("2019:05:10 09:30:00"));
            App.Run(() =>
            {
                Photo photo = SysAD.PhotoData.GetItem(path, true);
                Assert.Equal("sub/Img_0001.jpg", photo.ShortPath);
                Assert.True(File.Exists(photo.OriginalPath));
                photo.LoadExifInfo();
                Assert.Equal(new DateTime(2019, 5, 10, 9, 30, 0), photo.撮影日);
                photo.FileName = "K2F.jpg";
                Assert.True(File.Exists(Path.Combine(sub, "K2F.jpg")));
                Assert.Equal("Img_0001.jpg", photo.OldName);
            });
        }

        /// <summary>
        /// Shapes are saved, then read back through a separate CPhotoData on the same directory.
        /// The X value 12.5f checks that fractional positions survive.
        /// </summary>
        [Fact]
        public void 黒板と文字は読み直しても残る()
        {
            string dir = OpenSite();
            string path = Path.Combine(dir, "Photos", "K1F.jpg");
            File.WriteAllBytes(path, JpegWithDate("2019:05:10 09:30:00"));
            App.Run(() =>
            {
                Photo photo = SysAD.PhotoData.GetItem(path, false);
                photo.BlackBoards.AppendChild(new BlackBoard(SysAD.PhotoData, 10, 10, 50, 40, 1f));
                photo.Texts.AppendChild(new TextShape(SysAD.PhotoData, "文字", 12.5f, 20f, 10, "Red", true, 1f));
                SysAD.PhotoData.SaveDocument();

                Photo again = new CPhotoData(SysAD.Info.DocumentDirectory).GetPhoto(photo.ID);
                Assert.IsType<BlackBoard>(again.BlackBoards.FirstChild);
                Assert.Equal(12.5f, ((TextShape)again.Texts.FirstChild).X);
            });
        }

        /// <summary>
        /// Saving to a folder that does not exist must throw to the caller, not fail silently.
        /// </summary>
        [Fact]
        public void 保存できないと例外が呼び出し側に届く()
        {
            App.Run(() => Assert.ThrowsAny<Exception>(() => new CDocument().SaveDocument(Path.Combine(App.TempDir(), "無いフォルダ"))));
        }

        /// <summary>
        /// The int column is added at run time. The ColumnChanging counter throws after 100
        /// changes, so a loop of row and attribute updates fails the test instead of hanging it.
        /// The attribute must read back as the string "2".
        /// </summary>
        [Fact]
        public void 関係者の数の列を行で変えると属性に届く()
        {
            OpenSite();
            App.Run(() =>
            {
                var table = SysAD.Document.Persons.Table;
                table.Columns.Add("人数", typeof(int));   // DataDesigns.XML に足した数の列
                int n = 0;
                table.ColumnChanging += (s, e) => { if (++n > 100) throw new InvalidOperationException("行の書き換えが止まらない"); };
                table.Rows[0]["人数"] = 2;
                Assert.Equal("2", ((Person)SysAD.Document.Persons.FirstChild).GetAttribute("人数"));
            });
        }

        /// <summary>
        /// Runs without App.Run. PhotoDirectory must still be the Photos path after that folder is
        /// deleted.
        /// </summary>
        [Fact]
        public void Photosの無いフォルダでも写真データを作れる()
        {
            var dir = new DocumentDirectory(App.TempDir(), DirectoryOpenMode.Open, out _);
            Directory.Delete(dir.Combine("Photos"));
            Assert.Equal(dir.Combine("Photos"), new CPhotoData(dir).PhotoDirectory);
        }

        /// <summary>
        /// The random Guid matches no person in an empty document, so 名称 must be an empty string,
        /// not null.
        /// </summary>
        [Fact]
        public void 関係者の無い権利者の名称は空()
        {
            App.Run(() => Assert.Equal("", new RightsHolderInfo(Guid.NewGuid(), "1/2", new CDocument()).名称));
        }

        /// <summary>
        /// The lot has two structure points, with IDs 1 and 2. After CheckClose, PointList[2] must
        /// be a third entry that repeats ID 1, the first point's, closing the loop.
        /// </summary>
        [Fact]
        public void 閉じた筆はStructureの最初の点で閉じる()
        {
            App.Run(() =>
            {
                var doc = new CDocument();
                var lot = new Lot(doc, "D00", "1", "12-3", "1");
                lot.FirstChild.AppendChild(new StructurePoint(doc, "B01", "1", "K1", "0"));
                lot.FirstChild.AppendChild(new StructurePoint(doc, "B01", "2", "K2", "1"));
                lot.CheckClose();
                Assert.Equal(1L, ((StructurePoint)lot.PointList[2]).ID);
            });
        }

        /// <summary>
        /// GetTextElement and SetTextElement pick the RelatedDocument child whose Name is 公図. An
        /// empty LotType attribute must parse to the default enum value, not throw.
        /// </summary>
        [Fact]
        public void 属性で選ぶ子要素の文字と空の列挙属性()
        {
            App.Run(() =>
            {
                var doc = new CDocument();
                var land = (Land)doc.CreateElement("Land");
                var rd = (System.Xml.XmlElement)land.AppendChild(doc.CreateElement("RelatedDocument"));
                rd.SetAttribute("Name", "公図");
                rd.InnerText = "本文";
                Assert.Equal("本文", land.GetTextElement("RelatedDocument", "Name", "公図"));
                land.SetTextElement("RelatedDocument", "Name", "公図", "新しい本文");
                Assert.Equal("新しい本文", rd.InnerText);
                land.SetAttribute("LotType", "");
                Assert.Equal(default(LotType), land.GetAttributeHelper<LotType>("LotType"));
            });
        }

        /// <summary>
        /// CreateXmlNode walks the path, creates RegistrationCause, and returns the typed Cause
        /// element at the end. Called through a CLand wrapper, it must return the node that already
        /// exists rather than add a second one.
        /// </summary>
        [Fact]
        public void CreateXmlNodeは途中の要素をたどり末尾の要素を作る()
        {
            App.Run(() =>
            {
                var land = (Land)new CDocument().CreateElement("Land");
                Assert.IsType<Cause>(land.CreateXmlNode("RegistrationCause/Cause"));
                var target = new CLand(land);
                Assert.Same(land.SelectSingleNode("RegistrationCause/Cause"), target.CreateXmlNode("RegistrationCause/Cause"));
                Assert.IsType<Notices>(target.CreateXmlNode("Notices"));
            });
        }

        // 撮影日時（0x9003）だけを持つ EXIF を付けた JPEG
        static byte[] JpegWithDate(string date)
        {
            // The bitmap is encoded as a plain JPEG, and its own two-byte SOI marker is dropped at
            // the end.
            var ms = new MemoryStream();
            using (var bmp = new Bitmap(64, 48)) bmp.Save(ms, ImageFormat.Jpeg);
            byte[] jpg = ms.ToArray();
            var tiff = new List<byte> { 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x69, 0x87, 4, 0, 1, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0,
                1, 0, 0x03, 0x90, 2, 0, 20, 0, 0, 0, 44, 0, 0, 0, 0, 0, 0, 0 };
            // The date has 19 characters plus a terminator, so it adds 20 bytes to the 44-entry
            // header list, giving tiff.Count = 64.
            tiff.AddRange(Encoding.ASCII.GetBytes(date + "\0"));
            // The segment length counts its own two length bytes and the six-byte "Exif\0\0"
            // identifier, so it is 8 + 64 = 72. Only the low byte is written, so the total must
            // stay below 256.
            var app1 = new List<byte> { 0xFF, 0xE1, 0, (byte)(8 + tiff.Count) };
            app1.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
            app1.AddRange(tiff);
            // A new SOI is placed first and APP1 follows it directly, as JPEG requires for EXIF.
            return new byte[] { 0xFF, 0xD8 }.Concat(app1).Concat(jpg.Skip(2)).ToArray();
        }
    }
}
