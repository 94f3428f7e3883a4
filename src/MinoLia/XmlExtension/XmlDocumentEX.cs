/*
 * XML document that records changes for undo. Callers create XmlHistory objects, which either
 * apply a change or describe one, and pass them to SetUndoHistory. SetXmlHistory only marks the
 * document as changed, with no way to undo it. IsChanged and HasHistory are raised through
 * PropertyChanged when records are added, so bound controls can follow them. GroupUndoHistory
 * folds everything after a given position into one XmlHistoryGroup, which undoes its members last
 * to first. The list itself is exposed through UndoHistory.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;

namespace MinoLia.XmlExtension
{
    /// <summary>
    /// 変更履歴（元に戻す）付きのXML文書
    /// </summary>
    public class XmlDocumentEX : XmlDocument, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>元に戻せない変更の印</summary>
        protected List<object> _history = new List<object>();
        /// <summary>元に戻せる変更</summary>
        protected List<XmlHistory> _undoHistory = new List<XmlHistory>();

        public List<XmlHistory> UndoHistory { get { return _undoHistory; } }

        public bool HasHistory { get { return _undoHistory.Count > 0; } }

        /// <summary>
        /// True once a record of either kind has been added.
        /// </summary>
        public bool IsChanged { get { return _history.Count > 0 || _undoHistory.Count > 0; } }

        public void SetXmlHistory(object history)
        {
            _history.Add(history);
            OnPropertyChanged("IsChanged");
        }

        public void SetUndoHistory(XmlHistory history)
        {
            //要素の追加・削除は呼び出し側と文書のイベントで二重に記録されるので一度にする
            if (history is XmlHistoryElement && _undoHistory.Count > 0 && _undoHistory[_undoHistory.Count - 1].GetType() == history.GetType()
                && ((XmlHistoryElement)_undoHistory[_undoHistory.Count - 1]).Child == ((XmlHistoryElement)history).Child) return;
            _undoHistory.Add(history);
            OnPropertyChanged("IsChanged");
            OnPropertyChanged("HasHistory");
        }

        /// <summary>
        /// count件目より後の変更を、一度に元に戻す一件にまとめる
        /// </summary>
        public void GroupUndoHistory(int count)
        {
            // Needs at least two entries after count. With count 3 and seven entries, entries 3 to
            // 6 become one group and the list ends up with four entries. No PropertyChanged is
            // raised, since the list stays non-empty.
            if (_undoHistory.Count - count < 2) return;
            var group = new XmlHistoryGroup { Items = _undoHistory.GetRange(count, _undoHistory.Count - count) };
            _undoHistory.RemoveRange(count, group.Items.Count);
            _undoHistory.Add(group);
        }

        public virtual void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }

    /// <summary>
    /// 元に戻せる変更の一件
    /// </summary>
    public abstract class XmlHistory
    {
        /// <summary>変更された要素（要素の追加・削除では親要素）</summary>
        public XmlNode OldParent;
        /// <summary>変更された属性名、または親要素名</summary>
        public string ChangeName;

        /// <summary>
        /// Restores the XML to how it was before this one change.
        /// </summary>
        public abstract void Undo();
    }

    /// <summary>
    /// 属性の設定（空文字は削除）。作成時に変更を行い、元の値を覚える
    /// </summary>
    public class XmlHistorySetAttribute : XmlHistory
    {
        protected string _oldValue;
        /// <summary>元の属性の位置（削除を戻す時に同じ位置へ入れる）</summary>
        protected int _index;

        protected XmlHistorySetAttribute() { }

        public XmlHistorySetAttribute(XmlElement element, string name, string value)
        {
            OldParent = element;
            ChangeName = name;
            XmlAttribute old = element.GetAttributeNode(name);
            _oldValue = old?.Value;
            // _index is the attribute's position among the element's attributes, or -1 if it did
            // not exist; removing b from a, b, c stores 1.
            _index = old == null ? -1 : element.Attributes.Cast<XmlAttribute>().ToList().IndexOf(old);
            // An empty or null value removes the attribute instead of writing an empty one.
            if (string.IsNullOrEmpty(value)) element.RemoveAttribute(name);
            else element.SetAttribute(name, value);
        }

        public override void Undo()
        {
            var element = (XmlElement)OldParent;
            // An attribute that did not exist before is removed again. If the attribute still
            // exists, or its old position is past the end, SetAttribute changes it in place or
            // appends it.
            if (_oldValue == null) element.RemoveAttribute(ChangeName);
            else if (element.HasAttribute(ChangeName) || _index >= element.Attributes.Count) element.SetAttribute(ChangeName, _oldValue);
            else
            {
                // Otherwise the removed attribute is recreated before the one now at _index, so a,
                // c goes back to a, b, c.
                XmlAttribute attr = element.OwnerDocument.CreateAttribute(ChangeName);
                attr.Value = _oldValue;
                element.Attributes.InsertBefore(attr, element.Attributes[_index]);
            }
        }
    }

    /// <summary>
    /// 属性の削除
    /// </summary>
    public class XmlHIstoryRemoveAttribute : XmlHistorySetAttribute
    {
        /// <summary>
        /// The empty value makes the base constructor remove the attribute and remember its old
        /// value and position.
        /// </summary>
        public XmlHIstoryRemoveAttribute(XmlElement element, string name) : base(element, name, "") { }
    }

    /// <summary>
    /// 要素のテキストの設定
    /// </summary>
    public class XmlHistorySetInnerText : XmlHistorySetAttribute
    {
        public bool IsChanged { get; }

        public XmlHistorySetInnerText(XmlElement element, string text)
        {
            // The parameterless base constructor runs here, so no attribute is touched; ChangeName
            // holds the element name.
            OldParent = element;
            ChangeName = element.Name;
            _oldValue = element.InnerText;
            // Equal text leaves the element untouched and IsChanged false.
            IsChanged = _oldValue != text;
            if (IsChanged) element.InnerText = text;
        }

        public override void Undo()
        {
            // Writes the old text back as a single text node, replacing whatever children the
            // element has by then.
            OldParent.InnerText = _oldValue;
        }
    }

    /// <summary>
    /// 一度の操作で記録した複数の変更
    /// </summary>
    public class XmlHistoryGroup : XmlHistory
    {
        public List<XmlHistory> Items;

        public override void Undo()
        {
            // Last to first, so each change is undone on the state it produced. For example, after
            // setting and then removing one attribute, the removal is undone first.
            for (int i = Items.Count - 1; i >= 0; i--) Items[i].Undo();
        }
    }

    /// <summary>
    /// 要素の追加・削除（記録のみ。変更は呼び出し側が行う）
    /// </summary>
    public abstract class XmlHistoryElement : XmlHistory
    {
        public XmlElement Child;
        protected XmlNode _next;

        protected XmlHistoryElement(XmlNode parent, XmlElement child)
        {
            OldParent = parent;
            ChangeName = parent.LocalName;
            Child = child;
            // _next is only taken when the child already sits under the parent at recording time,
            // such as a removal recorded before it happens; otherwise it stays null.
            if (child.ParentNode == parent) _next = child.NextSibling;
        }
    }

    public class XmlHistoryAppendElement : XmlHistoryElement
    {
        public XmlHistoryAppendElement(XmlNode parent, XmlElement child) : base(parent, child) { }

        public override void Undo()
        {
            // Does nothing if the child has since been moved or removed.
            if (Child.ParentNode == OldParent) OldParent.RemoveChild(Child);
        }
    }

    public class XmlHistoryRemoveElement : XmlHistoryElement
    {
        public XmlHistoryRemoveElement(XmlNode parent, XmlElement child) : base(parent, child) { }

        public override void Undo()
        {
            // Only a detached child is put back: before _next if _next is still under the parent,
            // otherwise at the end.
            if (Child.ParentNode == null) OldParent.InsertBefore(Child, _next != null && _next.ParentNode == OldParent ? _next : null);
        }
    }
}
