/*
 * Runs a warehouse stock move as a chain of modal forms: document selection, then storage cell,
 * then container, then quantity. Each form's action handler opens the next form through
 * ShowFormByState, so the dialogs nest, and closing an inner one returns control to the outer one.
 * The quantity step sends one line to sp_AddToConfirmDetail through ContainerQuantityAdapter,
 * reading the container and quantity from wrappers over the container and quantity forms.
 * Finishing the document asks the user first and then calls the finish procedure through
 * DocumentFinishAdapter. _DsbDescription is shared: each step clears and refills it before copying
 * its text into a form's descriptions.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using CybeZa.Common;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.AppliedForms;

using CybeZa.DynamicLoading.Алгоритм911724;

namespace CybeZa.DynamicLoading
{
#region Алгоритм911724
///<summary>
///Движение товара между ячейками склада. Размещение с QR - кода
///</summary>
///<CreationDate>28.10.2014 11:35:49</CreationDate>
	public class Algorithm911724 : FixTaskWorksAlgorithm
	{
		/// <summary>
		/// Shared by the document form's ValueChanged handler and SetupMainFormTexts; both clear
		/// Items before refilling, so text from one screen does not carry over to the next. It is
		/// released in Dispose.
		/// </summary>
		private readonly AppliedForms.DescriptionStringBuilder _DsbDescription;
				
		/// <summary>
		/// These values are only assigned in ShowFormByState and compared in SetupMainFormTexts;
		/// their numbers are not used otherwise.
		/// </summary>
		enum SelectionStep
		{
			SelStoragePlaceForm = 1, SelContainerForm = 3, SelQuantityForm = 4, SelStoragePlaceNextForm = 2
		}

		/// <summary>
		/// The step of the form most recently passed to ShowFormByState; SetupMainFormTexts reads
		/// it, so it has to be set before that call.
		/// </summary>
		SelectionStep _SelectFormState;

		///<summary>
		///Алгоритм ~~ 911.7.2.4 Движение товара между ячейками склада. Размещение с QR - кода
		///</summary>
		///<param name="caller">Вызывающий алгоритм</param>
		///<param name="parameters">Параметры для открытия алгоритма</param>
		public Algorithm911724(IParameterable caller, Hashtable parameters) : base(caller, parameters)
		{
			_DsbDescription = new AppliedForms.DescriptionStringBuilder(this, true);
		}	

		#region Формы

		/// <summary>
		/// InitSelStoragePlaceForm creates this form on first access through the property, wires
		/// its handlers and stores it in this field itself.
		/// </summary>
		private SelStoragePlaceForm _SelStoragePlaceForm;
		private SelStoragePlaceForm SelStoragePlaceForm
		{
			get { return Utils.GetLazyPropertyValue(ref _SelStoragePlaceForm, InitSelStoragePlaceForm); }
		}

		private SelContainerForm _SelContainerForm;
		private SelContainerForm SelContainerForm
		{
			get { return Utils.GetLazyPropertyValue(ref _SelContainerForm, InitSelContainerForm); }
		}

		private SelQuantityForm _SelQuantityForm;
		private SelQuantityForm SelQuantityForm
		{
			get { return Utils.GetLazyPropertyValue(ref _SelQuantityForm, InitSelQuantityForm); }
		}
		#endregion

		#region Адаптеры
		#region sp_AddToConfirmDetail
		private ContainerQuantityAdapter _sp_AddToConfirmDetailAdapter;
		private ContainerQuantityAdapter sp_AddToConfirmDetailAdapter
		{
			// One adapter is reused for every line. AddToConfirmDetail sets all four parameters
			// again before each call.
			get { return Utils.GetLazyPropertyValue(ref _sp_AddToConfirmDetailAdapter); }
		}
		#endregion sp_AddToConfirmDetail

		#region sp_ProcessDocEndWork
		/// <summary>
		/// One instance serves every finish attempt; DocAfterFinishWork sets both parameters before
		/// each call.
		/// </summary>
		private DocumentFinishAdapter _sp_ProcessDocEndWorkAdapter;
		private DocumentFinishAdapter sp_ProcessDocEndWorkAdapter
		{
			get { return Utils.GetLazyPropertyValue(ref _sp_ProcessDocEndWorkAdapter); }
		}
		#endregion sp_ProcessDocEndWork
		

		/// <summary>
		/// Built once from the container form and kept for the algorithm's lifetime; reading it
		/// also causes the container form to be created.
		/// </summary>
		private Core.Adapters.ContainerInfo _ContainerInfo;
		private Core.Adapters.ContainerInfo ContainerInfo
		{
			get
			{
				return _ContainerInfo ?? (_ContainerInfo = new Core.Adapters.ContainerInfo(this.SelContainerForm));
			}
		}

		/// <summary>
		/// Built once from the quantity form, in the same way as ContainerInfo.
		/// </summary>
		private Core.Adapters.CountAndPackInfo _CountAndPackInfo;
		private Core.Adapters.CountAndPackInfo CountAndPackInfo
		{
			get
			{
				return _CountAndPackInfo ?? (_CountAndPackInfo = new Core.Adapters.CountAndPackInfo(this.SelQuantityForm));
			}
		}
		#endregion

		///<summary>		
		///Метод вызова алгоритма
		///</summary>
		/// <returns>Результат работы алгоритма</returns>
		public override object Execute()
		{
			// Starts with the base class's document selection form. The cell, container and
			// quantity forms are reached later through OnDocumentAccepted and the forms' action
			// handlers.
			ShowFormByState(_SelDocForm, SelectionStep.SelStoragePlaceForm);
			return null;
		}

		///<summary>
		///Освобождение ресурсов, которые используются алгоритмом
		///</summary>
		protected override void Dispose(bool disposing)
		{
			// Вызываем базовую реализацию
			base.Dispose(disposing);

			// Если это вызов Dispose
			if (disposing)
			{								
				// Only the description builder is released in this override.
				Utils.DisposeObject(_DsbDescription);
			}
		}

		protected override void InitSelDocForm()
		{
			// The base setup gets the two captions, the create and finish procedure names and the
			// algorithm name. Any existing grid columns are then cleared and replaced with four
			// columns, each 50 wide, mapped to docNum, cellNum, barcode and userName.
			base.InitSelDocForm(ResourceStrings.Msg1008, ResourceStrings.Msg1009, "sp_CreateDoc", "sp_FinishDoc", ResourceStrings.AlgorithmName);
			_SelDocForm.tfbtbDocId.Columns.Clear();
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "docNum", Width = 50, HeaderText = ResourceStrings.Msg2001 });
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "cellNum", Width = 50, HeaderText = ResourceStrings.Msg2003 });
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "barcode", Width = 50, HeaderText = ResourceStrings.Msg2006 });
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "userName", Width = 50, HeaderText = ResourceStrings.Msg2004 });
			// On each document change the description is rebuilt from two fixed lines and copied
			// into both the long and the short description of the document form.
			_SelDocForm.tfbtbDocId.ValueChanged += (_, __) =>
			{
				_DsbDescription.Items.Clear();
				_DsbDescription.Items.Add(@"Строки к перемещению");
				_DsbDescription.Items.Add(@"Строки для подтверждения");
				
				_SelDocForm.LongDescription = _SelDocForm.ShortDescription = _DsbDescription.ToString(null);
			};
		}
		/// <summary>
		/// Returns false without calling the procedure when the user answers No. Otherwise it
		/// returns the checked result of sp_ProcessDocEndWork for document _did and the current
		/// user.
		/// </summary>
		protected override bool DocAfterFinishWork()
		{
			// Диалог завершения работы с документом
			if (Utils.AskYesNo(ResourceStrings.Msg381))
			{
				// Собираем параметры
				sp_ProcessDocEndWorkAdapter.DocId = _did;
				sp_ProcessDocEndWorkAdapter.UserId = DataProcessor.UserId;

				// Выполняем хранимую процедуру
				var result = sp_ProcessDocEndWorkAdapter.Execute();

				// Проверяем результат и выводим сообщение				
				return DataProcessor.HandleSimpleSpCallResult(result, true);				
			}
			return false;
		}

		protected override void OnDocumentAccepted()
		{
			// Base handling runs first. The cell form then opens with the SelStoragePlaceNextForm
			// step, which makes SetupMainFormTexts show the DocumentAccepted text.
			base.OnDocumentAccepted();
			
			// Переходим на следующий выбор ячейки
			ShowFormByState(SelStoragePlaceForm, SelectionStep.SelStoragePlaceNextForm);
		}
		#region Инициализация форм
		private void InitSelStoragePlaceForm()
		{
			// Создаем форму выбора ячейки
			var selStoragePlaceForm = CreateForm<SelStoragePlaceForm>();			
			// Subscribes the (sender, e) overload, which forwards to the parameterless handler.
			selStoragePlaceForm.SelectActionExecute += tfbtbSelStoragePlaceExecute;

			#region Настраиваем поле выбора ячейки
			selStoragePlaceForm.tfbtbStoragePlaceId.Caption = ResourceStrings.Msg2142;
			// Changing the cell clears the container form, so a container picked for an earlier
			// cell is not kept.
			selStoragePlaceForm.tfbtbStoragePlaceId.ValueChanged += tfbtbSelStoragePlaceValueChanged;
			// The barcode field name is put into both the select and the validation query
			// templates, so both queries use the same field.
			selStoragePlaceForm.tfbtbStoragePlaceId.SelectSQL = string.Format(QueryStrings.Query1001, DataProcessor.StoragePlaceBarcodeFieldName);
			selStoragePlaceForm.tfbtbStoragePlaceId.ValidatingSQL = string.Format(QueryStrings.Query1002, DataProcessor.StoragePlaceBarcodeFieldName);
			#endregion

			_SelStoragePlaceForm = selStoragePlaceForm;
		}

		/// <summary>
		/// Starts work on the document with DocStartWork under a wait cursor, then shows the
		/// container form modally; this handler does not return until that form closes.
		/// </summary>
		private void tfbtbSelStoragePlaceExecute()
		{
			// Устанавливаем курсор ожидания
			Cursor.Current = Cursors.WaitCursor;

			// Начинаем работу с документом
			DocStartWork();

			// Возвращаем курсор по умолчанию
			Cursor.Current = Cursors.Default;

			// Настраиваем и отображаем следующую форму
			ShowFormByState(SelContainerForm, SelectionStep.SelContainerForm);
		}

		private void tfbtbSelStoragePlaceExecute(object sender, EventArgs e)
		{
			tfbtbSelStoragePlaceExecute();
		}

		private void tfbtbSelStoragePlaceValueChanged(object sender, EventArgs e)
		{
			// Очищаем поля ввода в форме выбора тары
			SelContainerForm.Clear();
		}
		#endregion

		#region Инициализация полей формы выбора тары
		private void InitSelContainerForm()
		{
			// Создаем форму выбора тары
			var selContainerForm = CreateForm<SelContainerForm>();
			// The container form's action leads on to the quantity form, and its selection list
			// comes from Query1004.
			selContainerForm.SelectActionExecute += tfbtbContainerQRCodeExecute;
			// Селект - выборка штрих - кода тары
			selContainerForm.tfbtbContainer.SelectSQL = QueryStrings.Query1004;
			_SelContainerForm = selContainerForm;
		}

		/// <summary>
		/// Opens the quantity form modally with no extra description text; when it closes, control
		/// returns to the container form, which is still open.
		/// </summary>
		private void tfbtbContainerQRCodeExecute()
		{
			// Настраиваем и отображаем следующую форму
			ShowFormByState(SelQuantityForm, SelectionStep.SelQuantityForm);
		}

		private void tfbtbContainerQRCodeExecute(object sender, EventArgs e)
		{
			tfbtbContainerQRCodeExecute();
		}
		#endregion

		private void InitSelQuantityForm()
		{
			// Создаем форму выбора количества
			var selQuantityForm = CreateForm<SelQuantityForm>();
			selQuantityForm.SelectActionExecute += tfbtbQuantityExecute;
			_SelQuantityForm = selQuantityForm;
		}

		private void tfbtbQuantityExecute(object sender, EventArgs e)
		{
			AddToConfirmDetail();
		}

		/// <summary>
		/// Sends the current container and quantity as one line of document _did. On success,
		/// setting DialogResult closes the quantity form and the container form's inputs are
		/// cleared for the next container. On failure neither form changes, so the user can correct
		/// the input and try again.
		/// </summary>
		private void AddToConfirmDetail()
		{
			// Устанавливаем параметры для вызова хранимой процедуры
			sp_AddToConfirmDetailAdapter.DocId = _did;
			sp_AddToConfirmDetailAdapter.UserId = DataProcessor.UserId;
			// Reading ContainerInfo and CountAndPackInfo here creates them on the first line if
			// they do not exist yet, bound to forms that are already created.
			sp_AddToConfirmDetailAdapter.ContainerId = ContainerInfo.Id;
			sp_AddToConfirmDetailAdapter.InputQuantity = CountAndPackInfo.InputQuantity;

			// Выполняем хранимую процедуру
			var result = sp_AddToConfirmDetailAdapter.Execute();

			// Проверяем результат и выводим сообщение
			if (DataProcessor.HandleSimpleSpCallResult(result))
			{
				// Закрываем форму и возвращаем положительный код результата
				SelQuantityForm.DialogResult = DialogResult.OK;

				// Очищаем поля ввода в форме выбора тары
				SelContainerForm.Clear(false);				
			}
		}

		/// <summary>
		/// Sets the step before building the texts because SetupMainFormTexts switches on
		/// _SelectFormState. It returns the modal form's result, which every caller ignores.
		/// </summary>
		private DialogResult ShowFormByState(SelBaseForm newForm, SelectionStep newFormState)
		{
			_SelectFormState = newFormState;
			SetupMainFormTexts(newForm);
			return newForm.ShowDialog();
		}

		private void SetupMainFormTexts(SelBaseForm newForm)
		{
			// Only the SelStoragePlaceNextForm step adds a line; for every other step the list
			// stays empty and both descriptions get the builder's text for no items.
			_DsbDescription.Items.Clear();
			switch (_SelectFormState)
			{
				case SelectionStep.SelStoragePlaceNextForm:
					_DsbDescription.Items.Add(ResourceStrings.DocumentAccepted);
					break;
				case SelectionStep.SelStoragePlaceForm:
					break;
				case SelectionStep.SelContainerForm:
					break;
				case SelectionStep.SelQuantityForm:
					break;
			}
			newForm.LongDescription = newForm.ShortDescription = _DsbDescription.ToString(null);
		}

		#region ReflectionCall
		///<summary>		
		///Метод рефлексивного вызова алгоритма
		///</summary>
		/// <param name="key">Имя параметра</param>
		/// <returns>Возвращает значение параметра</returns>
		protected override object SetParameter(object key)
		{
			// The key has to be a string or the cast throws. The two known names are matched
			// ordinally and ignoring case, so "user_id" and "USER_ID" both return
			// DataProcessor.UserId; any other name is passed on to _FormPool.
			var keyName = (string)key;
			if (@"PERSON_WAREHOUSE_ID".Equals(keyName, StringComparison.OrdinalIgnoreCase))
				return DataProcessor.WarehouseId;
			if (@"USER_ID".Equals(keyName, StringComparison.OrdinalIgnoreCase))
				return DataProcessor.UserId;
			return _FormPool.SetParameter(keyName);
		}
		#endregion
	}

#endregion
}
