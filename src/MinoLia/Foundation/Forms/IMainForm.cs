/*
 * Requires main form implementations to provide a readable and writable Title.
 */
using System.Windows.Forms;

namespace MinoLia.Foundation.Forms
{
    public interface IMainForm
    {
        string Title { get; set; }
    }
}
