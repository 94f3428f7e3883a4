/*
 * Builds an editor panel for any object by reflecting over the public instance properties declared
 * on its own type, and lays out a fixed-width name label beside a bound control for each visible
 * property in a flow panel. CPropertyInfo wraps each property and reads its Browsable, Description
 * and MultiLineText attributes, which decide visibility, the help text and the kind of text
 * control. Setting SelectedObject to a new instance rebuilds the controls. Text and picture
 * editors have their Width bound to ControlWidth, which is announced again whenever the flow panel
 * resizes. Focusing a text control shows its property's description in the read-only box docked at
 * the bottom.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using System.Drawing;
using System.Reflection;
using System.Windows.Forms.VisualStyles;
using MinoLia;
using SiteSurveyReportMaker.TargetObject;
using System.ComponentModel;

namespace SiteSurveyReportMaker.SideTools
{

    public class PropertyEditView : ToolStripContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Object currently shown; SetControls compares it by reference and skips the rebuild when
        /// it gets the same instance again.
        /// </summary>
        private object _object;

        private FlowLayoutPanel inner;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Widest preferred label width seen so far. After a rebuild every label is set to it, and
        /// ControlWidth subtracts it.
        /// </summary>
        private int labelWidth = 0;
        /// <summary>
        /// Labels created for visible properties, kept so their widths can be set together once the
        /// widest is known.
        /// </summary>
        private List<Label> labels = new List<Label>();
        /// <summary>
        /// Shows the Description of the property whose text control has focus.
        /// </summary>
        private RichTextBox txtMessage = new RichTextBox() { Dock = DockStyle.Bottom, ReadOnly = true };

        /// <summary>
        /// Wraps a PropertyInfo together with the display settings read from its attributes and the
        /// name label shown beside its editor.
        /// </summary>
        public class CPropertyInfo
        {
            protected string _description;

            protected Label _withLabel;

            protected PropertyInfo _body;

            public bool Visible { get { return _visible; } }

            public bool MultiLine { get { return multiLineText; } }

            public string Description { get { return _description; } }

            public Label WithLabel { get => _withLabel; set => _withLabel = value; }

            protected bool _visible = true;
            protected bool multiLineText = false;

            public CPropertyInfo(PropertyInfo body)
            {
                _body = body;
                // Each attribute is recognised by its type's full name, and then the typed
                // instance is fetched again so its value can be read. A property without these
                // attributes stays visible and single-line and has no description.
                foreach (var data in _body.CustomAttributes)
                {
                    switch (data.AttributeType.FullName)
                    {
                        case "System.ComponentModel.BrowsableAttribute":
                            var attr1 = Attribute.GetCustomAttributes(_body, typeof(BrowsableAttribute));
                            if (attr1[0] is BrowsableAttribute bra)
                            {
                                _visible = bra.Browsable;
                            }
                            break;

                        case "System.ComponentModel.DescriptionAttribute":
                            var attr2 = Attribute.GetCustomAttributes(_body, typeof(DescriptionAttribute));
                            if (attr2[0] is DescriptionAttribute attr3)
                            {
                                _description = attr3.Description;
                            }
                            break;

                        case "SiteSurveyReportMaker.MultiLineTextAttribute":
                            var attr4 = Attribute.GetCustomAttributes(_body, typeof(MultiLineTextAttribute));
                            if (attr4[0] is MultiLineTextAttribute attr)
                            {
                                multiLineText = attr.Value;
                            }
                            break;

                        default:
                            break;
                    }
                }
                // AutoSize is off so SetControls can give every label the same width; its height
                // is later matched to the editor control.
                _withLabel = new Label() { AutoSize = false, BorderStyle = BorderStyle.FixedSingle, Text = _body.Name, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Margin = new Padding(0) };
            }

            public Type PropertyType { get { return _body.PropertyType; } }

            public PropertyAttributes Attributes { get { return _body.Attributes; } }

            public bool CanWrite { get { return _body.CanWrite; } }

            public string Name { get { return _body.Name; } }
        }

        public PropertyEditView()
        {
            inner = new FlowLayoutPanel()
            {
                AutoSize = false,
                AutoScroll = true,
                BackColor = Color.Beige,
                Dock = DockStyle.Fill
            };

            ContentPanel.Controls.AddRange(new Control[] { inner, txtMessage });
            inner.SizeChanged += InnerSizeChanged;
        }
        private int vscrollwidth = 0;
        /// <summary>
        /// Sets the scroll bar allowance to 20 pixels while the vertical scroll bar is visible,
        /// then announces ControlWidth so every bound Width is recomputed.
        /// </summary>
        private void InnerSizeChanged(object sender, EventArgs e)
        {
            if (inner.VerticalScroll.Visible)
                vscrollwidth = 20;
            else
                vscrollwidth = 0;
            // Exceptions raised by bound controls while they handle the notification are
            // swallowed, so a resize never fails.
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ControlWidth"));
            }
            catch
            {
            }

        }

        /// <summary>
        /// Setting the property rebuilds the editors through SetControls; the getter returns the
        /// stored object.
        /// </summary>
        public object SelectedObject { get { return _object; } set { SetControls(value); } }

        public int LabelWidth
        {
            get { return labelWidth; } 
            set { labelWidth = value; }
        }

        /// <summary>
        /// Width left for editors beside the labels. For a 400-pixel client area, 120-pixel labels
        /// and a visible scroll bar it is 400 - 120 - 20 = 260.
        /// </summary>
        public int ControlWidth
        {
            get
            {
                return this.ClientRectangle.Width - labelWidth - vscrollwidth;
            }
        }

        /// <summary>
        /// Null clears every control. A new instance replaces them with one row per visible
        /// property, and the same instance again leaves the controls untouched.
        /// </summary>
        protected void SetControls(object value)
        {
            if (value == null)
            {
                _object = value;
                inner.Controls.Clear();
            }
            else
            {
                if (_object != value)
                {
                    _object = value;
                    inner.Controls.Clear();
                    Type type = value.GetType();
                    // DeclaredOnly limits the rows to members declared on the object's own type,
                    // so inherited properties get no editor.
                    MemberInfo[] mems = type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    foreach (var mem in mems)
                    {
                        // Each member is handled in its own try block, so a property that fails to
                        // bind shows an error and the remaining rows are still built.
                        try
                        {
                            switch (mem.MemberType)
                            {

                                case MemberTypes.Property:
                                    var p = new CPropertyInfo(mem as PropertyInfo);
                                    if (p.Visible)
                                    {
                                        // Tracks the widest label; that width is applied to all
                                        // labels after the loop.
                                        if (p.WithLabel.PreferredWidth > labelWidth) labelWidth = p.WithLabel.PreferredWidth;

                                        labels.Add(p.WithLabel);

                                        inner.Controls.Add(p.WithLabel);
                                        // The editor is chosen by the short name of the property
                                        // type. Strings, decimals and 32- or 64-bit integers get
                                        // text boxes, images get a picture box, enums get a combo
                                        // box, and any other type gets only its label.
                                        switch (p.PropertyType.Name)
                                        {
                                            case "String":
                                            case "Decimal":
                                            case "Int32":
                                            case "Int64":
                                                if (p.MultiLine)
                                                {
                                                    CreateRichTextBox(p);
                                                }
                                                else
                                                {
                                                    CreateTextBox(p);
                                                }

                                                break;
                                            case "Image":
                                                try
                                                {

                                                    var picB = new PictureBox() { BackColor = Color.Black , Height = 200, SizeMode = PictureBoxSizeMode.Zoom, Margin = new Padding( 0 )};
                                                    // The picture shows the property's image. Its width
                                                    // follows ControlWidth, and the label height follows
                                                    // the picture's height of 200 pixels.
                                                    var bind = picB.DataBindings.Add("Image", _object, p.Name);
                                                    picB.DataBindings.Add("Width", this, "ControlWidth");
                                                    p.WithLabel.DataBindings.Add("Height", picB, "Height");
                                                    inner.Controls.Add(picB);
                                                    inner.SetFlowBreak(picB, true);
                                                }
                                                catch (Exception er)
                                                {
                                                    MsgBox.Show(er);
                                                }

                                                break;
                                            default:
                                                if (p.PropertyType.IsEnum)
                                                {
                                                    // The combo box lists every value of the enum and is
                                                    // bound to the property so that changes flow both
                                                    // ways as they happen. When the object is a
                                                    // CTargetObject, the ComboBoxEx also writes the
                                                    // selection through SetProperty.
                                                    ComboBoxEx comboBoxEx = new ComboBoxEx( _object as CTargetObject,p.Name) { Margin = new Padding(0, 0, 0, 0) };
                                                    foreach( Enum val in Enum.GetValues(p.PropertyType))
                                                    {
                                                        comboBoxEx.Items.Add(val);
                                                    }
                                                    var bind = comboBoxEx.DataBindings.Add("SelectedItem", _object, p.Name,false, DataSourceUpdateMode.OnPropertyChanged);
                                                    bind.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
                                                    bind.ControlUpdateMode = ControlUpdateMode.OnPropertyChanged;

                                                    p.WithLabel.Height = comboBoxEx.Height;
                                                    inner.Controls.Add(comboBoxEx);
                                                    inner.SetFlowBreak(comboBoxEx, true);
                                                }
                                                else
                                                {
                                                    // Other types show just the name label, with a break
                                                    // so the next property starts a new row.
                                                    inner.SetFlowBreak(p.WithLabel, true);
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                // Methods and fields get no row.
                                case MemberTypes.Method:
                                    break;
                                case MemberTypes.Field:
                                    break;
                            }

                        }
                        catch (Exception er)
                        {
                            MsgBox.Show(er);
                        }
                    }
                    // Applied only after the preferred width of every label has been measured.
                    foreach (var label in labels)
                    {
                        label.Width = labelWidth;
                    }
                    // Mono では隠れたタブで作ったバインドが動き出さないので、BindingContext を与えて結び付ける
                    inner.BindingContext = new BindingContext();
                    // 変わった（元に戻した）値を読み直す（Mono のバインドは PropertyChanged で読み直さない）
                    if (value is INotifyPropertyChanged changed) changed.PropertyChanged += (s, e) => { if (_object == s) foreach (Control c in inner.Controls) foreach (Binding b in c.DataBindings) if (b.BindingMemberInfo.BindingField == e.PropertyName) b.ReadValue(); };
                }
            }
        }

        /// <summary>
        /// Multi-line editor for a property. It writes back to the object only on validation,
        /// whereas the single-line box writes on every change. It is read-only when the property
        /// has no setter.
        /// </summary>
        private Control CreateRichTextBox(CPropertyInfo pr)
        {
            var richText = new RichTextBox() { BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(0, 0, 0, 0), ReadOnly = !pr.CanWrite };
            richText.DataBindings.Add("Text", this._object, pr.Name, false, DataSourceUpdateMode.OnValidation);
            richText.DataBindings.Add("Width", this, "ControlWidth");

            // The label height matches the editor, so the label and control form one row of equal
            // height.
            pr.WithLabel.Height = richText.Height;
            inner.Controls.Add(richText);
            inner.SetFlowBreak(richText, true);
            // The CPropertyInfo stored in Tag lets OnGotFocus show this property's description.
            richText.GotFocus += OnGotFocus;
            richText.Tag = pr;
            return richText;
        }

        /// <summary>
        /// Shows the focused control's property description, or clears the message box for a
        /// control that has no CPropertyInfo in its Tag.
        /// </summary>
        private void OnGotFocus(object sender, EventArgs e)
        {
            if (sender is Control ctrl && ctrl.Tag is CPropertyInfo prup)
            {
                txtMessage.Text = prup.Description;
            }
            else
            {
                txtMessage.Text = "";
            }
        }

        /// <summary>
        /// Single-line editor bound with OnPropertyChanged, so each change to Text is pushed to the
        /// object at once; it is read-only when the property has no setter.
        /// </summary>
        private Control CreateTextBox(CPropertyInfo pr)
        {
            var txt = new TextBox() { Margin = new Padding(0, 0, 0, 0), ReadOnly = !pr.CanWrite };
            txt.DataBindings.Add("Text", this._object, pr.Name, false, DataSourceUpdateMode.OnPropertyChanged);
            txt.DataBindings.Add("Width", this, "ControlWidth");

            pr.WithLabel.Height = txt.Height;
            inner.Controls.Add(txt);
            inner.SetFlowBreak(txt, true);
            txt.GotFocus += OnGotFocus;
            txt.Tag = pr;
            return txt;
        }
    }
}
