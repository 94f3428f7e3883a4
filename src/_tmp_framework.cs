// 一時宣言（framework 担当が本物を書いたら該当行を消す）
namespace FenvaRa { public static class Common { public static System.Resources.ResourceManager ResourceManager; } }
namespace FenvaRa.Windows.Dialog { public class InputTextDialog : System.Windows.Forms.Form { } }
namespace MinoLia.CustomControl { public class ToolStripBindableButton : System.Windows.Forms.ToolStripButton {} public class ToolStripBindableLabel : System.Windows.Forms.ToolStripLabel {} public class ToolStripBindableNumericTextBox : System.Windows.Forms.ToolStripTextBox {} public class ItemGroup{} }
namespace MinoLia.Windows { public class SplitContainerEX : SplitContainerBase {} public class DateTimePickerEx : System.Windows.Forms.DateTimePicker {} }
