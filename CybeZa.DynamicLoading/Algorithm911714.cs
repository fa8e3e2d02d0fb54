/*
 * Shows a MainForm modally as this online algorithm's work and returns null when it closes; the
 * form is kept so Dispose can release it.
 */
using System.Collections;
using System.Data.Common;
using System.Windows.Forms;
using CybeZa.Common;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.DynamicLoading911714;
using CybeZa.Database;
using CybeZa.Components;

namespace CybeZa.DynamicLoading
{
    public class Algorithm911714 : OnlineAlgorithm
    {
        private MainForm m_Dialog;

        public Algorithm911714(IParameterable caller, Hashtable parameters)
            : base(caller, parameters)
        {
            // Do nothing
        }

        public override object Execute()
        {
            m_Dialog = new MainForm();
            // ShowDialog blocks until the form closes, so Execute returns only afterwards.
            m_Dialog.ShowDialog();
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Skipped when Execute never ran or the form is already disposed.
            if (disposing && m_Dialog != null && !m_Dialog.IsDisposed)
                m_Dialog.Dispose();

            base.Dispose(disposing);
        }
    }
}
