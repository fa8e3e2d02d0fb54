// Stand-in for the platform's Selrilio.Objects.Finds (host framework, not served by any registry):
// the find windows.
using System.Windows.Forms;

namespace Selrilio.Objects.Finds
{
    /// <summary>A find window of the platform.</summary>
    public class FormFindTW : Form
    {
    }

    public static class FindAPI
    {
        /// <summary>Opens the find window of that id (non-modal), titled "Поиск {id}".</summary>
        public static void Open(IWin32Window owner, long findId)
        {
            new FormFindTW { Text = "Поиск " + findId }.Show(owner);
        }
    }
}
