/*
 * Runs a two-step warehouse lookup. Execute opens a storage-place selection dialog, and picking a
 * place there rebuilds a description of that place's cell counts. Accepting the place opens a list
 * of the goods stored in it. Both forms are created on first use and then kept in fields, so later
 * calls reuse them. The goods list reads its StoragePlaceId query parameter from the place form
 * through an event. SetParameter answers the warehouse and user keys from DataProcessor and sends
 * every other key to the form pool.
 */
using CybeZa.Common;
using CybeZa.Core;
using CybeZa.Forms;
using CybeZa.AppliedForms;
namespace CybeZa.DynamicLoading
{
    public class Algorithm911732 : OnlineAlgorithm, IParameterable
    {
        private SelStoragePlaceForm selStoragePlaceForm;

        private CybeZa.DynamicLoading911732.GoodsListForm goodsListForm;

        /// <summary>
        /// One builder serves every description. Its items are cleared before each rebuild, and it
        /// is disposed together with the algorithm.
        /// </summary>
        private readonly DescriptionStringBuilder descriptionStringBuilder;

        public Algorithm911732(IParameterable caller, System.Collections.Hashtable parameters)
            : base(caller, parameters)
        {
            descriptionStringBuilder = new CybeZa.AppliedForms.DescriptionStringBuilder(this, false);
        }

        private CybeZa.AppliedForms.SelStoragePlaceForm GetSelStoragePlaceForm()
        {
            // CreateSelStoragePlaceForm stores the new form in selStoragePlaceForm itself, so
            // later calls get the same instance.
            return Utils.GetLazyPropertyValue<CybeZa.AppliedForms.SelStoragePlaceForm>(ref selStoragePlaceForm, CreateSelStoragePlaceForm);
        }
        private CybeZa.DynamicLoading911732.GoodsListForm GetGoodsListForm()
        {
            return Utils.GetLazyPropertyValue<CybeZa.DynamicLoading911732.GoodsListForm>(ref goodsListForm, CreateGoodsListForm);
        }

        public override object Execute()
        {
            // The dialog is modal and the goods list opens from inside it, so Execute returns only
            // after the place dialog closes, and it always returns null.
            GetSelStoragePlaceForm().ShowDialog();
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. The description builder is released only when disposing
            // is true.
            base.Dispose(disposing);
            if (disposing)
            {
                Utils.DisposeObject(descriptionStringBuilder);
            }
        }

        private void CreateSelStoragePlaceForm()
        {
            StoragePlaceForm form = CreateForm<StoragePlaceForm>(null);
            // Accepting a place opens its goods list.
            form.SelectActionExecute += SelStoragePlaceForm_SelectActionExecute;
            // The lookup lists only places whose status item name is 'Активен' and returns the
            // barcode column, the place id and the short name. The validation query counts the
            // places that carry the entered barcode.
            form.tfbtbStoragePlaceId.SelectSQL = string.Format("SELECT ps.{0}, ps.sc_storage_place_id, ps.storage_place_short_name from pallet_storage_places ps where getitemname('storage_places', ps.status)='Активен'", DataProcessor.StoragePlaceBarcodeFieldName);
            form.tfbtbStoragePlaceId.ValidatingSQL = string.Format("select COUNT(ps.sc_storage_place_id) from pallet_storage_places ps where ps.{0}=?", DataProcessor.StoragePlaceBarcodeFieldName);
            // WarehouseId is one of the keys that SetParameter below resolves from
            // DataProcessor.WarehouseId.
            form.tfbtbStoragePlaceId.InputParameter("WarehouseId", "WarehouseId");
            form.tfbtbStoragePlaceId.ValueChanged += tfbtbStoragePlaceId_ValueChanged;
            selStoragePlaceForm = form;
        }

        private void ShowGoodsList()
        {
            GetGoodsListForm().ShowDialog();
        }

        private void CreateGoodsListForm()
        {
            CybeZa.DynamicLoading911732.GoodsListForm form = CreateForm<CybeZa.DynamicLoading911732.GoodsListForm>("DynamicLoading911732.GoodsListForm");
            form.GetSelectSQLParametersEvent += GoodsListForm_GetSelectSQLParameters;
            goodsListForm = form;
        }

        protected override object SetParameter(object key)
        {
            // Keys must be strings, because the cast throws for any other type. Matching ignores
            // case, so "warehouseid" also returns the warehouse id, and unknown keys go to the
            // form pool.
            string keyString = (string)key;
            object result;
            if ("WarehouseId".Equals(keyString, System.StringComparison.OrdinalIgnoreCase))
            {
                result = DataProcessor.WarehouseId;
            }
            else if ("UserId".Equals(keyString, System.StringComparison.OrdinalIgnoreCase))
            {
                result = DataProcessor.UserId;
            }
            else
            {
                result = _FormPool.SetParameter(keyString);
            }
            return result;
        }

        private void GoodsListForm_GetSelectSQLParameters(object sender, CybeZa.Controls.GetParametersEventArgs e)
        {
            // Runs whenever the goods list builds its query. It fills :StoragePlaceId with the
            // place currently chosen in the place form, so the list follows the latest selection.
            e.Parameters["StoragePlaceId"] = GetSelStoragePlaceForm().SetParameter("StoragePlaceId");
        }

        private void SelStoragePlaceForm_SelectActionExecute(object sender, System.EventArgs e)
        {
            ShowGoodsList();
        }

        private void tfbtbStoragePlaceId_ValueChanged(object sender, System.EventArgs e)
        {
            // The field is already set here, because this handler is attached only while the place
            // form is being created.
            if (selStoragePlaceForm.tfbtbStoragePlaceId.Value != null)
            {
                // The items are cleared first so that a new selection replaces the five lines
                // instead of adding to them.
                descriptionStringBuilder.Items.Clear();
                descriptionStringBuilder.Items.Add("Наименование: " + selStoragePlaceForm.SetParameter("StoragePlaceName"));

                descriptionStringBuilder.Items.Add("Количество ячеек паллетного хранения: " + selStoragePlaceForm.SetParameter("CountPlace"));

                descriptionStringBuilder.Items.Add("Использовано: " + selStoragePlaceForm.SetParameter("CountPlaceUsed"));

                descriptionStringBuilder.Items.Add("Открытые: " + selStoragePlaceForm.SetParameter("CountPlaceOpen"));

                descriptionStringBuilder.Items.Add("Не доступные: " + selStoragePlaceForm.SetParameter("CountPlaceBusy"));
                selStoragePlaceForm.ShortDescription = selStoragePlaceForm.LongDescription = descriptionStringBuilder.ToString();
            }
            else
            {
                // When no place is selected, both descriptions are blanked.
                selStoragePlaceForm.ShortDescription = selStoragePlaceForm.LongDescription = null;
            }
        }
    }
}
