/*
 * Shows a modal storage-place selection dialog and shows goods information whenever the dialog's
 * select action fires. The algorithm passes itself to the form as its parameter source:
 * SetParameter answers one key with DataProcessor.WarehouseId and null for any other. The form is
 * kept in a field so the event handler and Dispose can reach it.
 */
namespace CybeZa.DynamicLoading {
    public class Algorithm911701 : CybeZa.Core.OnlineAlgorithm, CybeZa.Core.IParameterable {
        private CybeZa.AppliedForms.SelStoragePlaceForm storagePlaceForm;

        public Algorithm911701(CybeZa.Core.IParameterable Caller, System.Collections.Hashtable Parameters) : base(Caller, Parameters) {
        }

        public override object Execute() {
            storagePlaceForm = new CybeZa.AppliedForms.SelStoragePlaceForm(null, this, null);
            storagePlaceForm.IsLocal = this.IsLocal;
            storagePlaceForm.SelectActionExecute += new System.EventHandler(OnSelectActionExecute);
            // ShowDialog blocks until the dialog closes, so Execute returns null only after the
            // user finishes.
            storagePlaceForm.ShowDialog();
            return null;
        }

        private void OnSelectActionExecute(object sender, System.EventArgs e) {
            storagePlaceForm.ShowGoodsInfo();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                CybeZa.Common.Utils.DisposeObject(storagePlaceForm);
            }
            base.Dispose(disposing);
        }

        public System.Collections.Hashtable SetParameters() {
            return null;
        }

        public object SetParameter(object Key) {
            // object.Equals compares by value, so an equal boxed key also matches.
            if (object.Equals(Key, global::DataCache.i(-1220161363))) {
                return DataProcessor.WarehouseId;
            }
            return null;
        }

        public void InputParameter(object Key, object Value) {
        }

        public void InputParameters(System.Collections.Hashtable Parameters) {
        }
    }
}
