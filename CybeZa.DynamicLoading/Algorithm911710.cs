/*
 * Drives a dialog sequence that splits a source quantity across subdivisions and their storage
 * places, each accepted portion becoming a document line. The source-quantity form's value is the
 * remaining amount: accepting a quantity subtracts it, and choosing to finish with the current
 * subdivision sets it to zero. ContainerAccepted keeps reopening the storage-place dialog while
 * that dialog returns OK and quantity remains. The values read during that loop (subdivision,
 * balance, storage-area row) reach the document-line code through the SetParameter override.
 */
using CybeZa.AppliedForms;
using CybeZa.Common;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.Database;
using System;
using System.Collections;
using System.Data.Common;
using System.Windows.Forms;

namespace CybeZa.DynamicLoading
{
    public class Algorithm911710 : Algorithm911706
    {
        /// <summary>
        /// Subdivision picked in the container form; SetParameter returns it for the "-ID" key, and
        /// answering No in NeedSelDestContainer clears it.
        /// </summary>
        private object _subdivisionId;
        /// <summary>
        /// Balance queried in AcceptDestContainer; it caps the quantity entry and is returned for
        /// the balance key.
        /// </summary>
        private double _overallQuantity;
        /// <summary>
        /// True only while the first storage-place pass for a newly chosen subdivision is running,
        /// so NeedSelDestContainer asks no question then.
        /// </summary>
        private bool _firstDestContainerRequire;
        /// <summary>
        /// Storage-place query result, consulted by SetParameter before falling back to the base
        /// lookup.
        /// </summary>
        private Hashtable _storageArea;
        private SelContainerForm _selContainerForm;
        private SelQuantityForm _selQuantityForm;

        public Algorithm911710(IParameterable caller, Hashtable parameters)
            : base(caller, parameters, AlgorithmMode.PartialInDoc)
        {
        }

        private SelContainerForm _SelContainerForm
        {
            get
            {
                // MakeSelContainerForm returns nothing and stores the form in the field itself, so
                // the form is built on first access.
                return Utils.GetLazyPropertyValue(ref _selContainerForm, MakeSelContainerForm);
            }
        }

        private SelQuantityForm _SelQuantityForm
        {
            get
            {
                return Utils.GetLazyPropertyValue(ref _selQuantityForm, MakeSelQuantityForm);
            }
        }

        private double SrcQuantity
        {
            get
            {
                return Convert.ToDouble(_SelSourceQuantityForm.nudQuantity.Value);
            }
        }

        /// <summary>
        /// In this class this is the only place the remaining quantity changes, which is what ends
        /// the loop in ContainerAccepted.
        /// </summary>
        private void NewOrigQuantity(double newQuantity)
        {
            _SelSourceQuantityForm.nudQuantity.Value = newQuantity;
            // The container form's description is rebuilt here so it stays in step with the new
            // remaining quantity.
            _SelContainerForm.LongDescription = GetSelFormOverallDescription(_SelContainerForm);
            _SelContainerForm.ShortDescription = _SelContainerForm.LongDescription;
        }

        protected override bool NeedSelDestContainer()
        {
            if (!_firstDestContainerRequire && _subdivisionId != null)
            {
                // Yes closes the current subdivision with one line and zeroes the remaining
                // quantity; No drops it so the base asks for a new one; any other answer just
                // declines.
                switch (Utils.AskQuestion("Однакова количина на ограденият ресурс може да се обработи и с едно подразделение ако е избран възел. Прави ли харва едно подразделение?"))
                {
                    case DialogResult.Yes:
                        DialogResult res = AcceptDocumentLine("Decomposition_CREATION_REASON_DECOMPOSITION_FROM_CONTAINER", "ValidationMessage", "ValidationMessage");
                        if (res == DialogResult.OK)
                            NewOrigQuantity(0);
                        // Returned even when the line is not accepted, so no new destination is
                        // requested either way.
                        return false;
                    case DialogResult.No:
                        _subdivisionId = null; //ще е необходимо ново подразделение
                        break;
                    default:
                        return false;
                }
            }
            return base.NeedSelDestContainer();
        }

        protected override DialogResult AcceptDestContainer()
        {
            Cursor.Current = Cursors.WaitCursor;
            Hashtable sqlParams = GetSQLStatementParameters("ReuseOperation_SELECT_QUANTITY_BALANCE");
            // The balance is kept for SetParameter and as the ceiling in the quantity form below.
            _overallQuantity = Convert.ToDouble(Connector.ExecuteQueryToObject("ReuseOperation_SELECT_QUANTITY_BALANCE", sqlParams, null, IsLocal));
            Cursor.Current = Cursors.Default;
            if (sqlParams != null)
                sqlParams.Clear();
            _SelQuantityForm.LongDescription = GetSelFormOverallDescription(_SelQuantityForm);
            _SelQuantityForm.ShortDescription = _SelQuantityForm.LongDescription;
            // For example, a precision of 2 allows entries like 3.25, never above the queried
            // balance.
            _SelQuantityForm.nudQuantity.DecimalPlaces = _BarcodeInfo.Precision1300;
            _SelQuantityForm.nudQuantity.MaxValue = _overallQuantity;
            return _SelQuantityForm.ShowDialog();
        }

        protected override DialogResult AcceptSourceQuantity()
        {
            _SelContainerForm.LongDescription = GetSelFormOverallDescription(_SelContainerForm);
            _SelContainerForm.ShortDescription = _SelContainerForm.LongDescription;
            // _containerRequired belongs to the base class.
            _SelContainerForm.SelectReqired = _containerRequired;
            return _SelContainerForm.ShowDialog();
        }

        private void MakeSelQuantityForm()
        {
            SelQuantityForm form = CreateForm<SelQuantityForm>("CheckNodeForm", "Decomposition_SelQuantityDesc");
            form.SelectActionExecute += QuantityAccepted;
            _selQuantityForm = form;
        }

        private void MakeSelContainerForm()
        {
            SelContainerForm form = CreateForm<SelContainerForm>("ContainerSearchForm", "Decomposition_DESCR_CONTAINER");
            form.ContainerIdFieldName = "ValidationMessage";
            form.ContainerTypeFieldName = "IsActive";
            form.SelectActionExecute += ContainerAccepted;
            form.tfbtbContainer.Caption = "Подразделение";
            form.tfbtbContainer.Columns.Clear();
            form.tfbtbContainer.Columns.Add(
                new ColumnInfo()
                {
                    HeaderText = "Подразделение",
                    MappingName = "ContainerName",
                    Width = 200,
                });
            form.tfbtbContainer.FieldName = "ValidationMessage";
            form.tfbtbContainer.SelectSQL = "Container_SELECT_Simple_For_Select";
            form.tfbtbContainer.ValidatingSQL = "Container_SELECT_Copy_Validation";
            _selContainerForm = form;
        }

        private void ContainerAccepted(object sender, EventArgs e)
        {
            // The key is resolved through this class's SetParameter, which gives the subdivision
            // the form just selected.
            _subdivisionId = SetParameter("ValidationMessage");
            _firstDestContainerRequire = true;
            DialogResult resDialog = DialogResult.OK;
            // For example, with 10 remaining, a first line of 4 leaves 6 and the dialog reopens;
            // once 0 is reached, or the dialog returns anything but OK, the loop stops.
            while (resDialog == DialogResult.OK && SrcQuantity > 0)
            {
                if (_storageArea != null) 
                    _storageArea.Clear();

                Cursor.Current = Cursors.WaitCursor;
                // The storage area is re-queried on every pass so SetParameter serves values for
                // the current remainder.
                Hashtable sqlParams = GetSQLStatementParameters("BehavModule_Tube_Q_N_Cell_Collection");
                _storageArea = Connector.ExecuteQueryToHashtable("BehavModule_Tube_Q_N_Cell_Collection", sqlParams, null, IsLocal);
                Cursor.Current = Cursors.Default;
                if (sqlParams != null)
                    sqlParams.Clear();
                _SelDestStoragePlaceForm.LongDescription = GetSelFormOverallDescription(_SelDestStoragePlaceForm);
                _SelDestStoragePlaceForm.ShortDescription = _SelDestStoragePlaceForm.LongDescription;
                resDialog = _SelDestStoragePlaceForm.ShowDialog();
                // From here on NeedSelDestContainer may offer to reuse the current subdivision.
                _firstDestContainerRequire = false;
            }
            // Setting DialogResult closes the modal container form; any other result leaves it
            // open for another choice.
            if (resDialog == DialogResult.Abort || resDialog == DialogResult.OK)
            {
                _SelContainerForm.DialogResult = resDialog;
            }
            else
            {
                // If the first storage-place dialog was dismissed without a line, the subdivision
                // reference is read again from the parameters, undoing the assignment made on
                // entry.
                if (_firstDestContainerRequire) _subdivisionId = SetParameter("ValidationMessage");
            }
        }

        #region SelQuantityForm

        private void QuantityAccepted(object sender, EventArgs e)
        {
            DialogResult resDialog = AcceptDocumentLine("Decomposition_CREATION_REASON", "Decomposition_CREATION_REASON_NAME", "Decomposition_REASON_DESCRIPTION");
            if (resDialog == DialogResult.OK)
            {
                //изчисляване количността и попълване на формата за разход
                NewOrigQuantity(Math.Round((SrcQuantity - Convert.ToDouble(SetParameter("Decomposition_CREATION_REASON"))),_BarcodeInfo.Precision1300));
            }
            // Abort and OK close the quantity form; other results keep it open for another entry.
            if (resDialog == DialogResult.Abort || resDialog == DialogResult.OK)
            { _SelQuantityForm.DialogResult = resDialog; }

        }

        /// <summary>
        /// Lookup order matters: the two fixed keys shadow any same-named storage-area entry, which
        /// in turn shadows the base values. The key is cast to string, so a non-string key throws.
        /// </summary>
        protected override object SetParameter(object key)
        {
            object value;
            string sKey=(string)key;
            if (string.Equals(sKey, "$C1025-Quantity-Overall-Confirm-Balance-Qty", StringComparison.OrdinalIgnoreCase))
            {
                value = _overallQuantity;
            }
            else if (string.Equals(sKey, "$C1025-Quantity-Overall-Confirm-Balance-Qty-ID", StringComparison.OrdinalIgnoreCase))
            {
                value = _subdivisionId;
            }
            else if ((_storageArea != null) && _storageArea.Contains(key))
            {
                value = _storageArea[key];
            }
            else
            {
                value=base.SetParameter(key);
            }
            return value;
        }

        #endregion SelQuantityForm
    }
}
