using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Collections;

using CybeZa.Core;
using CybeZa.Log;
using CybeZa.Common;
using CybeZa.Database;
using CybeZa.AppliedForms;

namespace CybeZa.DynamicLoading
{
    /// <summary>
    /// Placement step for picking locations. Execute checks a precondition and opens the pallet
    /// dialog. The pallet handler asks the server for the allowed locations and opens the location
    /// dialog. The location handler records the placement and closes that dialog with OK.
    /// </summary>
    public class Algorithm911709 : OnlineAlgorithm, IParameterable
    {
        #region Вычислительные методы и поля

        /// <summary>
        /// Пул загружаемых форм.
        /// </summary>
        private FormPool formPool = null;

        /// <summary>
        /// Строитель для формирования описателя размещения.
        /// </summary>
        private DescriptionStringBuilder dsb = null;

        /// <summary>
        /// Выбор сборного контейнера.
        /// </summary>
        private SelContainerForm selPalletForm = null;

        /// <summary>
        /// Выбор типового места хранения.
        /// </summary>
        private SelStoragePlaceForm selStoragePlaceForm = null;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор алгоритма размещения товара по адресам на выборку.
        /// </summary>
        public Algorithm911709(IParameterable Caller, Hashtable Parameters)
            : base(Caller, Parameters)
        {
            //инициализация пула загружаемых форм
            this.formPool = new FormPool(this, true);

            //инициализация строителя для формирования описателя размещения
            this.dsb = new DescriptionStringBuilder(this, true);
            // These items make up the description given to selStoragePlaceForm before each location
            // dialog.
            this.dsb.Items.Add(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0003d5cf"));
            this.dsb.Items.Add(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0003d5bf"));
            this.dsb.Items.Add(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0003d6d0"));
        }

        #region InitializeSelectControls

        /// <summary>
        /// Инициализация формы выбора паллеты.
        /// </summary>
        private void InitializeSelectControls()
        {
            //ставим указатель мыши в режим выполнения задачи
            Cursor.Current = Cursors.WaitCursor;

            //извлекаем загружаемую форму выбора сборного контейнера из пула
            this.selPalletForm = (SelContainerForm)this.formPool.GetForm(FormIds.SelContainerFormId, typeof(SelContainerForm), null);
            // The algorithm's IsLocal is copied so the forms use the same mode as the Connector
            // calls below.
            this.selPalletForm.IsLocal = this.IsLocal;
            this.selPalletForm.Caption = CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("00042cea");
            this.selPalletForm.SelectActionExecute += new EventHandler(selPalletForm_SelectActionExecute);
            //инициализируем поле выбора сборного контейнера актуальными данными
            this.selPalletForm.tfbtbContainer.Caption = CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0003f43b");
            // The pallet list query embeds the same statement Execute checks, so the list shows
            // only pallets that pass that condition.
            this.selPalletForm.tfbtbContainer.SelectSQL = string.Format(SelContainerFormArguments.SQLStatement_ContainerTypeValidList, SelCountFormArguments.SQLStatement_ContainerTypeToAllowProcessing);
            this.selPalletForm.tfbtbContainer.ValidatingSQL = SelContainerFormArguments.SQLStatement_ContainerValidate;

            //извлекаем загружаемую форму выбора типового места хранения из пула
            this.selStoragePlaceForm = (SelStoragePlaceForm)this.formPool.GetForm(FormIds.SelStoragePlaceFormId, typeof(SelStoragePlaceForm), null);
            this.selStoragePlaceForm.IsLocal = this.IsLocal;
            this.selStoragePlaceForm.Caption = CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("00042c2d");
            this.selStoragePlaceForm.SelectActionExecute += new EventHandler(selStoragePlaceForm_SelectActionExecute);
            //инициализируем поле выбора типового места хранения актуальными данными
            this.selStoragePlaceForm.tfbtbStoragePlaceId.Caption = CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0003f45a");
            // The list and validation queries use the same barcode field, so a scanned value is
            // checked against the field the list shows.
            this.selStoragePlaceForm.tfbtbStoragePlaceId.SelectSQL = string.Format(SelStoragePlaceFormArguments.SQLStatement_StoragePlaceValidList, DataProcessor.StoragePlaceBarcodeFieldName);
            this.selStoragePlaceForm.tfbtbStoragePlaceId.ValidatingSQL = string.Format(SelStoragePlaceFormArguments.SQLStatement_StoragePlaceValidate, DataProcessor.StoragePlaceBarcodeFieldName);

            //ставим указатель мыши в обычный режим
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #endregion

        #region Переопределенные методы

        /// <summary>
        /// Выполнение алгоритма размещения товара на выборку.
        /// </summary>
        /// <returns>null.</returns>
        public override object Execute()
        {
            //составляем список параметров запроса
            Hashtable queryParameters = new Hashtable();
            // The warehouse id comes from DataProcessor through SetParameter.
            queryParameters.Add(SelCountFormArguments.SQLStatementArgName_WarehouseId, this.SetParameter(AlgorithmParameters.WarehouseId));

            //проверяем условия запроска алгоритма
            Cursor.Current = Cursors.WaitCursor;
            // When this check fails, InitializeSelectControls is never called, so selPalletForm and
            // selStoragePlaceForm stay unset and neither handler can run.
            bool allowProcessing = Connector.CheckExecuteQuery(SelCountFormArguments.SQLStatement_ContainerTypeToAllowProcessing, queryParameters, null, this.IsLocal);
            Cursor.Current = Cursors.Default;
            // The parameter table is emptied after every call, whatever the result.
            queryParameters.Clear();
            if (!allowProcessing)
            {
                //выводим сообщение
                Utils.ShowErrorMessage(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("000420d1"));

                //возвращаемся
                return null;
            }

            //выбор паллеты
            this.InitializeSelectControls();

            //показываем форму выбора паллеты
            this.selPalletForm.ShowDialog();

            //короткий путь
            return null;
        }

        /// <summary>
        /// Событие выбора сборного контейнера.
        /// </summary>
        private void selPalletForm_SelectActionExecute(object sender, EventArgs e)
        {
            //составляем список параметров запроса
            Hashtable queryParameters = new Hashtable();
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_WarehouseId, this.SetParameter(AlgorithmParameters.WarehouseId));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_UserId, this.SetParameter(AlgorithmParameters.UserId));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_ContainerCode, this.SetParameter(AlgorithmParameters.Container));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_StoragePlaceId, this.SetParameter(AlgorithmParameters.StoragePlace));

            //проверяем условия запроса процедуры получения списка мест размещения
            Cursor.Current = Cursors.WaitCursor;
            Hashtable resQueryTable = Connector.ExecuteStoredProcedure(Stnd_CRStoredProceduresNames.GetSelStoragePlaceListAllowingProcessingStoredProcedureName, AlgorithmParameters.Language, new int[] { 20209, 20211 }, false, queryParameters, null, this.IsLocal);
            Cursor.Current = Cursors.Default;
            queryParameters.Clear();
            // A null result, or one without a bool execution flag, gets the generic error message.
            if (!Utils.CheckHashtableValueType(resQueryTable, SpAPIResultArguments.SpIsExecuteProperty, typeof(bool)))
            {
                // resQueryTable may be null here, so it is only cleared when it exists.
                if (resQueryTable != null) resQueryTable.Clear();
                Utils.ShowErrorMessage(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0004132b"));
                return;
            }
            // The server refused the request. Its extended description is shown, or the generic
            // message when that description is null or empty.
            if (!(bool)resQueryTable[SpAPIResultArguments.SpIsExecuteProperty])
            {
                string errText = Convert.ToString(resQueryTable[SpAPIResultArguments.SpExtDescProperty]);
                resQueryTable.Clear();
                Utils.ShowErrorMessage(String.IsNullOrEmpty(errText) ? CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0004132b") : errText);
                return;
            }
            // Only the success flag is read; the rest of the result is discarded.
            resQueryTable.Clear();

            //формируем описатель
            this.selStoragePlaceForm.LongDescription = this.dsb.ToString();
            // Both descriptions get the same text built from the three items added in the
            // constructor. After the location dialog closes with OK, the pallet selection is
            // reset.
            this.selStoragePlaceForm.ShortDescription = this.selStoragePlaceForm.LongDescription;
            
            //отображаем выбор типового места хранения
            if (this.selStoragePlaceForm.ShowDialog() == DialogResult.OK)
            {
                //сбрасываем сборный контейнер
                this.selPalletForm.Clear(false);
            }
        }

        /// <summary>
        /// Событие выбора типового места хранения.
        /// </summary>
        private void selStoragePlaceForm_SelectActionExecute(object sender, EventArgs e)
        {
            //составляем список параметров запроса
            Hashtable queryParameters = new Hashtable();
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_WarehouseId, this.SetParameter(AlgorithmParameters.WarehouseId));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_UserId, this.SetParameter(AlgorithmParameters.UserId));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_ContainerCode, this.SetParameter(AlgorithmParameters.Container));
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_StoragePlaceId, this.SetParameter(AlgorithmParameters.StoragePlace));
            // The scanned location barcode is sent as BarCode, next to the location id.
            queryParameters.Add(SpAPIArguments.StoreProcedureArgName_BarCode, this.SetParameter(AlgorithmParameters.StoragePlaceValue));

            //вызываем хранимую процедуру размещения по штрихкоду адреса
            Cursor.Current = Cursors.WaitCursor;
            Hashtable resQueryTable = Connector.ExecuteStoredProcedure(Stnd_CRStoredProceduresNames.Stnd_ExecuteBarCodeAsStoragePlacePlacementQueryStoredProcedureName, AlgorithmParameters.Language, new int[] { 1 }, false, queryParameters, null, this.IsLocal);
            Cursor.Current = Cursors.Default;
            queryParameters.Clear();
            // Same result checks as in selPalletForm_SelectActionExecute.
            if (!Utils.CheckHashtableValueType(resQueryTable, SpAPIResultArguments.SpIsExecuteProperty, typeof(bool)))
            {
                if (resQueryTable != null) resQueryTable.Clear();
                Utils.ShowErrorMessage(CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0004132b"));
                return;
            }
            if (!(bool)resQueryTable[SpAPIResultArguments.SpIsExecuteProperty])
            {
                string errText = Convert.ToString(resQueryTable[SpAPIResultArguments.SpExtDescProperty]);
                resQueryTable.Clear();
                Utils.ShowErrorMessage(String.IsNullOrEmpty(errText) ? CybeZa.Resources.InternalResourceManager.GetInstance().DetectResourceString("0004132b") : errText);
                return;
            }
            // The location dialog is closed with OK only after a successful placement. On any
            // error it stays open for another scan.
            resQueryTable.Clear();

            //выходим из формы выбора типового места хранения с результатом OK
            this.selStoragePlaceForm.DialogResult = DialogResult.OK;
        }

        #region Освобождение ресурсов

        /// <summary>
        /// Реализация освобождения неуправляемых ресурсов для формы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // selPalletForm and selStoragePlaceForm are not disposed here; they were taken from formPool, which is
            // disposed.
            if (disposing)
            {
                //освобождение неуправляемых ресурсов
                Utils.DisposeObject(this.formPool);
                Utils.DisposeObject(this.dsb);
            }

            //передача освобождения ресурсов родительскому классу
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region Реализованные методы интерфейса IParameterable

        /// <summary>
        /// Возвращает параметры алгоритма в HashTable.
        /// </summary>
        public Hashtable SetParameters()
        {
            // No bulk parameter set is offered; single values are read through SetParameter.
            return null;
        }

        /// <summary>
        /// Возвращает значения параметра алгоритма по его ключу.
        /// </summary>
        public object SetParameter(object Key)
        {
            // Only the warehouse and user come from DataProcessor. Every other key, including
            // Container, StoragePlace and StoragePlaceValue, is passed to formPool.
            if (Object.Equals(Key, AlgorithmParameters.WarehouseId))
                return DataProcessor.WarehouseId;

            if (Object.Equals(Key, AlgorithmParameters.UserId))
                return DataProcessor.UserId;

            return this.formPool.SetParameter(Key);
        }

        /// <summary>
        /// Записывает значение в параметр по его ключу.
        /// </summary>
        public void InputParameter(object Key, object Value)
        {
        }

        /// <summary>
        /// Добавляет набор параметров в алгоритм.
        /// </summary>
        /// <param name="Parameters">Hashtable с параметрами.</param>
        public void InputParameters(System.Collections.Hashtable Parameters)
        {
        }

        #endregion
    }
}
