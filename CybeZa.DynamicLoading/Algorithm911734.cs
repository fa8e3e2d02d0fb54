/*
 * Runs a warehouse task that takes a packed document into a zone in three modal dialog steps.
 * Execute shows the document selection form. After the base accepts a document, OnDocumentAccepted
 * opens the container form. That form's select action runs the add-document-to-place procedure
 * and, on success, opens the storage place form. The storage place form's select action runs the
 * storage-id procedure and closes itself on success, after which the container form is cleared for
 * the next pick. _selectionStep and the shared _dsb set the header text each form shows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CybeZa.Common;
using CybeZa.AppliedForms;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.Database;
using CybeZa.Database.Adapters;

using CybeZa.DynamicLoading911734.Adapters;
using CybeZa.Core.Adapters;

namespace CybeZa.DynamicLoading {
	/// <summary>
	/// Складирование. Принять документ в упаковке в зону
	/// </summary>
	public partial class Algorithm911734 : FixTaskWorksAlgorithm {

		#region Служебные поля и методы
		/// <summary>
		/// Shared by the forms: its items are cleared and refilled each time a header is built, so
		/// text from an earlier step never carries over.
		/// </summary>
		readonly DescriptionStringBuilder 	_dsb;
		SelectionStep						_selectionStep;
		SelContainerForm					_selContainerForm;
		SelStoragePlaceForm					_selStoragePlaceForm;

		DocumentInfo 						_docInfo;
		ContainerInfo 						_containerInfo;
		StoragePlaceInfo 					_storagePlaceInfo;
		ContainerCommandAdapter				_addDocToPlaceAdapter;
		StoragePlaceCommandAdapter			_addDocToPlaceGetStorageIdAdapter;

		/// <summary>
		/// Each wrapper is built once on first read and reused, reading its values through the form
		/// it was built with.
		/// </summary>
		DocumentInfo DocInfo => _docInfo ?? (_docInfo = new DocumentInfo(_SelDocForm));
		ContainerInfo ContainerInfo => _containerInfo ?? (_containerInfo = new ContainerInfo(_SelContainerForm));
		StoragePlaceInfo StoragePlaceInfo => _storagePlaceInfo ?? (_storagePlaceInfo = new StoragePlaceInfo(_SelStoragePlaceForm));
		#endregion

		#region Конструктор и прочие методы
		public Algorithm911734(IParameterable caller, Hashtable parameters) : base(caller, parameters) {
			_dsb = new DescriptionStringBuilder(this, true);
		}
		#endregion

		#region Формы
		SelContainerForm _SelContainerForm => Utils.GetLazyPropertyValue(ref _selContainerForm, InitSelContainerForm);
		void InitSelContainerForm() {
			var selContainerForm = CreateForm<SelContainerForm>(null);
			selContainerForm.SelectActionExecute += selContainerForm_SelectActionExecute;

			_selContainerForm = selContainerForm;		// Передача объекта в закрытое поле
		}

		void selContainerForm_SelectActionExecute() {
			// The cached adapter keeps values from earlier calls, so every parameter is set again
			// on each select.
			var dbCmd = AddDocToPlaceAdapter;
			dbCmd.SetSectionId(DocInfo.GetSectionId());
			dbCmd.SetWarehouseId(DocInfo.GetWarehouseId());
			dbCmd.SetDocId(_did);
			dbCmd.SetContainerId(ContainerInfo.Id);
			dbCmd.SetUserId(DataProcessor.UserId);

			var dbCmdResult = dbCmd.Execute();
			// Only a successful result (an @vcode of 1, per the adapter) moves on to the storage
			// place step; on failure nothing further happens here and the container form stays as
			// it is.
			if(DataProcessor.HandleSimpleSpCallResult(dbCmdResult, false, false))
				if(OpenSelForm(_SelStoragePlaceForm, SelectionStep.StoragePlace) == DialogResult.OK)
					_SelContainerForm.Clear(false);
		}

		SelStoragePlaceForm _SelStoragePlaceForm => Utils.GetLazyPropertyValue(ref _selStoragePlaceForm, InitSelStoragePlaceForm);
		void InitSelStoragePlaceForm() {
			var selStoragePlaceForm = CreateForm<SelStoragePlaceForm>("");
			selStoragePlaceForm.SelectActionExecute += selStoragePlaceForm_SelectActionExecute;

			_selStoragePlaceForm = selStoragePlaceForm;
		}

		void selStoragePlaceForm_SelectActionExecute() {
			// As with the container step, every parameter of the reused adapter is overwritten
			// before each call.
			var dbCmd = AddDocToPlaceGetStorageIdAdapter;
			dbCmd.SetStoragePlaceId(StoragePlaceInfo.Id);
			dbCmd.SetContainerId(ContainerInfo.Id);
			dbCmd.SetDocId(_did);
			dbCmd.SetUserId(DataProcessor.UserId);

			var dbCmdResult = dbCmd.Execute();
			// On success, setting DialogResult closes the modal dialog, and ShowDialog in
			// OpenSelForm returns OK.
			if(DataProcessor.HandleSimpleSpCallResult(dbCmdResult, false, false))
				_SelStoragePlaceForm.DialogResult = DialogResult.OK; 					// Автоматическое закрытие формы
		}

		/// <summary>
		/// Отображение возможностей заданного режима диалога на форме <paramref name="step"/> и ее отображение для получателя
		/// </summary>
		DialogResult OpenSelForm(SelBaseForm form, SelectionStep step) {
			// The step must be stored first, because SetSelFormDescription reads _selectionStep
			// rather than taking it as an argument.
			_selectionStep = step;
			SetSelFormDescription(form); 		// Установка заголовков формы
			// Blocks until the form closes; for the storage place form an OK here is what lets the
			// container handler clear its selection.
			return form.ShowDialog();
		}

		void SetSelFormDescription(SelBaseForm form) {
			_dsb.Items		.Clear();
			// Container gives three header lines, StoragePlace one, and Document none, so the
			// document form gets the text of an empty builder.
			switch(_selectionStep) {
				case SelectionStep.Container:
					_dsb.Items	.Add(Resources2.OperationMovedInSecondPlace());
					_dsb.Items	.Add(Resources2.OperationMoved());
					_dsb.Items	.Add(Resources2.SelectStoragePlace());
					break;

				case SelectionStep.StoragePlace:
					_dsb.Items	.Add(Resources2.SelectStoragePlace());
					break;
				case SelectionStep.Document:
					break;
			}
			// The long and short description always get the same text.
			form.LongDescription = form.ShortDescription = _dsb.ToString(null);
		}
		#endregion

		#region Методы DBCмд-адапторов
		private ContainerCommandAdapter AddDocToPlaceAdapter =>
			Utils.GetLazyPropertyValue(ref _addDocToPlaceAdapter);

		private StoragePlaceCommandAdapter AddDocToPlaceGetStorageIdAdapter =>
			Utils.GetLazyPropertyValue(ref _addDocToPlaceGetStorageIdAdapter);
		#endregion


		/// <summary>
		/// Returns null; the rest of the flow is driven from form events and OnDocumentAccepted,
		/// not from here.
		/// </summary>
		public override object Execute() {
			OpenSelForm(_SelDocForm, SelectionStep.Document);
			return null;
		}

		protected override void Dispose(bool disposing) {
			// The base is disposed first, and _dsb is disposed only on the managed path.
			base.Dispose(disposing);
			if(disposing) {
				Utils.DisposeObject(_dsb);
			}
		}

		/// <summary>
		/// Инициализировать экранную форму выбора документа/документов
		/// </summary>
		protected override void InitSelDocForm() {
            base.InitSelDocForm("", "IDoc_AcceptDocumentReceivingDocs_List@multidocs", "IDoc_AcceptDocumentReceivingDocs_SelectDoc@singledoc", "AcceptDocumentReceivingDocs");
			var tfbc = _SelDocForm.tfbtbDocId;
			// The lookup's columns are replaced, so only the id and the document number are shown.
			tfbc.Columns.Clear();
			tfbc.Columns.Add(new ColumnInfo { MappingName = "DID", 			Width = 100, HeaderText = "Ид" } );
			tfbc.Columns.Add(new ColumnInfo { MappingName = "DOCNUMBER", 	Width = 100, HeaderText = "Номер" } );
			_SelDocForm.tfbtbDocId.ValueChanged += tfbtbDocId_ValueChanged;
		}
		protected override void OnDocumentAccepted() {
			// Base handling runs first, then work on the document starts before the container step
			// opens.
			base.OnDocumentAccepted();
			DocStartWork();
			OpenSelForm(_SelContainerForm, SelectionStep.Container);
		}

		#region Методы обработки ивентов от форм

		/// <summary>
		/// Установка параметров, в которомы пересылается параметры загрузки форм
		/// </summary>
		/// <param name="key"> Название параметра пересылки, вызвавший установку. В методе может быть, а может и не быть обработки именно данного параметра</param>
		/// <returns>В случае, если параметр key обрабатывается, его новое значение</returns>
		protected override object SetParameter(object key) {
			// A non-string key throws InvalidCastException; a null key fails both checks and is
			// passed to the form pool.
			var skey = (string)key;
			// Matching ignores case, so "@WarehouseId" is answered here as well.
			if("@warehouseid".Equals(skey, StringComparison.OrdinalIgnoreCase))
				return DataProcessor.WarehouseId;
			if("@userid".Equals(skey, StringComparison.OrdinalIgnoreCase))
				return DataProcessor.UserId;
			return _FormPool.SetParameter(skey);
		}

		void tfbtbDocId_ValueChanged(object s, EventArgs e) {
			// A status of 0 hides the header text; any other value shows the moved-operation line.
			if(DocInfo.GetStatus() == 0) {
				_SelDocForm.LongDescription = _SelDocForm.ShortDescription = null;
				return;
			}
			_dsb.Items	.Clear();
			_dsb.Items	.Add(Resources2.OperationMoved());
			_SelDocForm.LongDescription = _SelDocForm.ShortDescription = _dsb.ToString(null);
		}

		/// <summary>
		/// These overloads with sender and event arguments only forward to the parameterless
		/// handlers.
		/// </summary>
		void selContainerForm_SelectActionExecute(object sender, EventArgs e) {
			selContainerForm_SelectActionExecute();
		}

		void selStoragePlaceForm_SelectActionExecute(object sender, EventArgs e) {
			selStoragePlaceForm_SelectActionExecute();
		}
		#endregion
	}
}
