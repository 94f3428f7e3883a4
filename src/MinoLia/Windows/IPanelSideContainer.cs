/*
 * Implementers expose a settable parent SplitContainer and a settable dock style.
 */
namespace MinoLia.Windows
{
    public interface IPanelSideContainer
    {
        System.Windows.Forms.SplitContainer ParentSplitter { get; set; }
        System.Windows.Forms.DockStyle Dock { get; set; }
    }
}
