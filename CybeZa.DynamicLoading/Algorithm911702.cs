/*
 * Opens a SelContainerForm modally, copying this algorithm's IsLocal flag onto it, and answers the
 * form's SelectActionExecute event by calling ShowGoodsInfo on that same form, which a field keeps
 * for the handler and disposal.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CybeZa.Core;
using CybeZa.Common;
using CybeZa.AppliedForms;

namespace CybeZa.DynamicLoading
{
	public class Algorithm911702 : OnlineAlgorithm
	{
        private SelContainerForm fForm;
        public Algorithm911702(IParameterable Caller, Hashtable Parameters) : base(Caller, Parameters)
        {
        }
        public override object Execute()
        {
            fForm = new SelContainerForm(null, null, null);
            fForm.IsLocal = this.IsLocal;
            fForm.SelectActionExecute += new EventHandler(this.ProcessEvents);
            // Blocks until the dialog closes, so Execute returns null only after the form is
            // closed.
            fForm.ShowDialog();
            return null;
        }
        private void ProcessEvents(object sender, EventArgs e)
        {
            fForm.ShowGoodsInfo();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The form is released only when disposing is true.
                Utils.DisposeObject(fForm);
            }
            base.Dispose(disposing);
        }
	}
}
