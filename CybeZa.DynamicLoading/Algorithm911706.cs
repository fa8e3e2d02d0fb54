using CybeZa.AppliedForms;
using CybeZa.Common;
using CybeZa.Core;
using CybeZa.Core.Adapters;
using CybeZa.Database;
using CybeZa.Database.Adapters;
using System;
using System.Collections;
using System.Windows.Forms;

namespace CybeZa.DynamicLoading
{
    /// <summary>How the source goes into the document.</summary>
    public enum AlgorithmMode
    {
        /// <summary>In parts: one document line a destination.</summary>
        PartialInDoc
    }

    /// <summary>
    /// Decomposition of a source container. The source and the quantity taken from it come first;
    /// accepting the quantity calls AcceptSourceQuantity. Each place chosen in the destination
    /// storage place form (shown by the derived algorithm) asks NeedSelDestContainer and, when it
    /// answers true, AcceptDestContainer. AcceptDocumentLine writes a line of the document on the
    /// server.
    /// </summary>
    public abstract class Algorithm911706 : OnlineAlgorithm
    {
        /// <summary>The quantity typed for a line (the derived algorithm's quantity form).</summary>
        private const string LineQuantityKey = "Decomposition_CREATION_REASON";
        /// <summary>The whole rest of the source, written as one line.</summary>
        private const string SourceRestKey = "Decomposition_CREATION_REASON_DECOMPOSITION_FROM_CONTAINER";
        /// <summary>Answered by the derived algorithm: the subdivision the lines go into (null: a new one).</summary>
        private const string SubdivisionKey = "$C1025-Quantity-Overall-Confirm-Balance-Qty-ID";
        /// <summary>Answered by the derived algorithm: the balance that caps a line.</summary>
        private const string BalanceKey = "$C1025-Quantity-Overall-Confirm-Balance-Qty";
        private const string DocumentLineProcedure = "Decomposition_INSERT_DocumentLine";

        protected readonly bool _containerRequired;
        protected readonly BarcodeInfo _BarcodeInfo;
        private SelContainerForm _selSourceContainerForm;
        private SelQuantityForm _selSourceQuantityForm;
        private SelStoragePlaceForm _selDestStoragePlaceForm;

        protected Algorithm911706(IParameterable caller, Hashtable parameters, AlgorithmMode mode)
            : base(caller, parameters)
        {
            // In a document taken in parts every part goes into a subdivision that the user chooses.
            _containerRequired = mode == AlgorithmMode.PartialInDoc;
            _BarcodeInfo = new BarcodeInfo(this);
        }

        // The forms of the source and the destination place are kept out of _FormPool: the pool
        // answers InputQuantity and the container keys from the derived algorithm's forms.
        private SelContainerForm _SelSourceContainerForm
        {
            get { return Utils.GetLazyPropertyValue(ref _selSourceContainerForm, MakeSelSourceContainerForm); }
        }

        protected SelQuantityForm _SelSourceQuantityForm
        {
            get { return Utils.GetLazyPropertyValue(ref _selSourceQuantityForm, MakeSelSourceQuantityForm); }
        }

        protected SelStoragePlaceForm _SelDestStoragePlaceForm
        {
            get { return Utils.GetLazyPropertyValue(ref _selDestStoragePlaceForm, MakeSelDestStoragePlaceForm); }
        }

        /// <summary>What is left of the source quantity.</summary>
        private double SourceQuantity
        {
            get { return _SelSourceQuantityForm.nudQuantity.Value; }
        }

        public override object Execute()
        {
            _SelSourceContainerForm.ShowDialog();
            return null;
        }

        private void MakeSelSourceContainerForm()
        {
            SelContainerForm form = new SelContainerForm(null, this, null);
            form.IsLocal = IsLocal;
            form.Caption = "Разложение: источник";
            form.LongDescription = form.ShortDescription = "Тара, содержимое которой раскладывается по подразделениям";
            form.tfbtbContainer.ValidatingSQL = "Container_SELECT_Source_Validation";
            form.SelectActionExecute += SourceContainerAccepted;
            _selSourceContainerForm = form;
        }

        private void MakeSelSourceQuantityForm()
        {
            SelQuantityForm form = new SelQuantityForm(null, this, null);
            form.IsLocal = IsLocal;
            form.Caption = "Разложение: количество";
            form.SelectActionExecute += SourceQuantityAccepted;
            _selSourceQuantityForm = form;
        }

        private void MakeSelDestStoragePlaceForm()
        {
            SelStoragePlaceForm form = new SelStoragePlaceForm(null, this, null);
            form.IsLocal = IsLocal;
            form.Caption = "Разложение: место";
            form.SelectActionExecute += DestStoragePlaceAccepted;
            _selDestStoragePlaceForm = form;
        }

        private void SourceContainerAccepted(object sender, EventArgs e)
        {
            SelQuantityForm form = _SelSourceQuantityForm;
            form.nudQuantity.DecimalPlaces = _BarcodeInfo.Precision1300;
            form.nudQuantity.MaxValue = Convert.ToDouble(SetParameter("SourceAvailable"));
            form.nudQuantity.Value = form.nudQuantity.MaxValue;
            form.LongDescription = GetSelFormOverallDescription(form);
            form.ShortDescription = form.LongDescription;
            // A source decomposed to the end frees the form for the next source.
            if (form.ShowDialog() == DialogResult.OK)
                _SelSourceContainerForm.Clear(false);
        }

        private void SourceQuantityAccepted(object sender, EventArgs e)
        {
            DialogResult result = AcceptSourceQuantity();
            if (result == DialogResult.OK || result == DialogResult.Abort)
                _SelSourceQuantityForm.DialogResult = result;
        }

        private void DestStoragePlaceAccepted(object sender, EventArgs e)
        {
            // Without a destination step the place is done with: the pass ends.
            DialogResult result = NeedSelDestContainer() ? AcceptDestContainer() : DialogResult.OK;
            if (result == DialogResult.OK || result == DialogResult.Abort)
                _SelDestStoragePlaceForm.DialogResult = result;
        }

        /// <summary>Whether the place just chosen takes a destination step: while the source has quantity left.</summary>
        protected virtual bool NeedSelDestContainer()
        {
            return SourceQuantity > 0;
        }

        /// <summary>The destination step of a chosen place; OK or Abort closes the place form.</summary>
        protected abstract DialogResult AcceptDestContainer();

        /// <summary>What follows the source quantity; OK or Abort closes the quantity form.</summary>
        protected abstract DialogResult AcceptSourceQuantity();

        /// <summary>
        /// Writes a line of the document on the server: the quantity answered for quantityKey goes
        /// from the source into the subdivision, on the place chosen; nameKey and descriptionKey
        /// answer the name and the description of the line's reason. OK when the line is written;
        /// otherwise the server's message is shown and Retry returned.
        /// </summary>
        protected DialogResult AcceptDocumentLine(string quantityKey, string nameKey, string descriptionKey)
        {
            Hashtable parameters = GetSQLStatementParameters(DocumentLineProcedure);
            parameters["Quantity"] = SetParameter(quantityKey);
            parameters["ReasonName"] = SetParameter(nameKey);
            parameters["ReasonDescription"] = SetParameter(descriptionKey);
            Cursor.Current = Cursors.WaitCursor;
            SimpleSpCallResult result = new SimpleSpCallResult { Parameters = Connector.ExecuteStoredProcedure(DocumentLineProcedure, "result", new[] { 1 }, false, parameters, null, IsLocal) };
            Cursor.Current = Cursors.Default;
            parameters.Clear();
            return DataProcessor.HandleSimpleSpCallResult(result) ? DialogResult.OK : DialogResult.Retry;
        }

        /// <summary>
        /// The parameters of a statement of the decomposition: every statement is given the same
        /// state (the source, its rest, the place, the subdivision, the user) and takes the names
        /// it declares.
        /// </summary>
        protected Hashtable GetSQLStatementParameters(string statementName)
        {
            Hashtable parameters = new Hashtable();
            parameters["SourceContainerId"] = SetParameter("SourceContainerId");
            parameters["SourceQuantity"] = SourceQuantity;
            parameters["StoragePlaceId"] = SetParameter("StoragePlaceId");
            parameters["Subdivision"] = SetParameter(SubdivisionKey);
            parameters["UserId"] = DataProcessor.UserId;
            return parameters;
        }

        /// <summary>The state of the decomposition shown on a form: the source and its rest, the
        /// subdivision once chosen, and on a line's quantity form the balance.</summary>
        protected string GetSelFormOverallDescription(SelBaseForm form)
        {
            using (DescriptionStringBuilder dsb = new DescriptionStringBuilder(form, false))
            {
                dsb.Items.Add("Источник: " + _SelSourceContainerForm.tfbtbContainer.Value);
                dsb.Items.Add("Количество: " + _SelSourceQuantityForm.nudQuantity.Text);
                object subdivision = form.SetParameter(SubdivisionKey);
                if (subdivision != null)
                    dsb.Items.Add("Подразделение: " + subdivision);
                if (form is SelQuantityForm && form != _selSourceQuantityForm)
                    dsb.Items.Add("Доступно: " + form.SetParameter(BalanceKey));
                return dsb.ToString();
            }
        }

        /// <summary>The keys of a line's quantity, then the pool, the parameters and the caller,
        /// then the source and destination place forms.</summary>
        protected override object SetParameter(object key)
        {
            string name = key as string;
            if (string.Equals(name, LineQuantityKey, StringComparison.OrdinalIgnoreCase))
                return base.SetParameter("InputQuantity");
            if (string.Equals(name, SourceRestKey, StringComparison.OrdinalIgnoreCase))
                return SourceQuantity;
            return base.SetParameter(key)
                ?? (_selSourceContainerForm == null ? null : _selSourceContainerForm.AnswerOwn(key))
                ?? (_selDestStoragePlaceForm == null ? null : _selDestStoragePlaceForm.AnswerOwn(key));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Utils.DisposeObject(_selSourceContainerForm);
                Utils.DisposeObject(_selSourceQuantityForm);
                Utils.DisposeObject(_selDestStoragePlaceForm);
            }
            base.Dispose(disposing);
        }

        /// <summary>What the server tells of the scanned source: the decimal places of its quantities.</summary>
        protected class BarcodeInfo : ParameterableAdapterBase
        {
            public BarcodeInfo(IParameterable owner) : base(owner) { }

            public int Precision1300 { get { return GetParameterValue<int>("Precision1300"); } }
        }
    }
}
