/*
 * Runs a document-based container workflow on top of Algorithm911728Base. Once a document is
 * accepted, work on it is started and the destination-container form opens with two extra buttons.
 * One button picks a source storage place and runs a reload procedure into the chosen container.
 * The other runs a check procedure and, when that returns a nonzero flag, passes control to
 * Algorithm911731 and then to a follow-up query. Finishing work adds a yes/no question when a
 * reservation check returns a value, and the three procedure adapters sit in fields that are
 * filled through Utils.GetLazyPropertyValue.
 */
using CybeZa.Common;
using CybeZa.Core;
using System;
using System.Windows.Forms;
using System.Collections;
using CybeZa.AppliedForms;
using CybeZa.Core.Adapters;
using CybeZa.Database.Adapters;
using CybeZa.Controls;

namespace CybeZa.DynamicLoading
{
	public class Algorithm911730 : Algorithm911728Base
	{
		#region Adapters

		#region SpCall
		private DocFinishWorkAdapter _finishWorkAdapter;
		private SuccessStoreAdapter _reloadAdapter;
		private RemoveFromContainerAdapter _repackagingCheckAdapter;
		/// <summary>
		/// Each property passes its backing field by ref, so Utils.GetLazyPropertyValue can fill
		/// that field and later reads use it.
		/// </summary>
		private DocFinishWorkAdapter FinishWorkAdapter => Utils.GetLazyPropertyValue(ref _finishWorkAdapter);
		private SuccessStoreAdapter ReloadAdapter => Utils.GetLazyPropertyValue(ref _reloadAdapter);
		private RemoveFromContainerAdapter RepackagingCheckAdapter => Utils.GetLazyPropertyValue(ref _repackagingCheckAdapter);
		#endregion

		#endregion

		#region Constructors
		/// <summary>
		/// The fixed number 911730 goes to the base together with the caller and the parameter
		/// table.
		/// </summary>
		public Algorithm911730(IParameterable caller, Hashtable parameters) : base(caller, parameters, 911730)
		{
		}
		#endregion

		#region Methods

		#region Protected
		/// <summary>
		/// Initialize _SelDocForm as a form for selecting a document with 
		/// properties typical of this algorithm.
		/// </summary>
		protected override void InitSelDocForm()
		{
			InitSelDocForm("Выбор документа/подразделения полному ремонту", 
				"Выберите документ/подразделение, требующее полный ремонт", 
				"UC_p_Storage_GetDocumentFixListInfo", "Storage_GetDocumentFixListInfo.Buf");
			// Any columns already on the picker are dropped, so it shows only the document number
			// (140 wide) and the year (60 wide).
			_SelDocForm.tfbtbDocId.Columns.Clear();
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "number", Width = 140, HeaderText = "Номер документа" });
			_SelDocForm.tfbtbDocId.Columns.Add(new ColumnInfo { MappingName = "year", Width = 60, HeaderText = "Год создания" });
		}

		/// <summary>
		/// Starts work on the selected document and prompts to specify the 
		/// destination container.
		/// </summary>
		protected override void OnDocumentAccepted()
		{
			base.OnDocumentAccepted();
			// When _did is 0, the start-work call is skipped, but the destination-container form
			// below still opens.
			if (_did != 0)
			{
				Cursor.Current = Cursors.WaitCursor;
				DocStartWork();
				Cursor.Current = Cursors.Default;
			}
			ShowForm(_SelDstContainerForm, SelectingEntity.DstContainer);
		}

		protected override bool ShowFinishWorkPrompt()
		{
			// FinishCheckAdapter has int.MinValue as its DefaultResult. Any other value replaces
			// the base prompt with the extra yes/no question.
			var checkAdapter = new FinishCheckAdapter();
			checkAdapter.SetDocumentId(_did);
			if (checkAdapter.Execute() != Int32.MinValue)
				return Utils.AskYesNo("Документ/подразделение будет возвращен в состояние \"Полный ремонт\"?");
			return base.ShowFinishWorkPrompt();
		}

		protected override SpCallCommandAdapterBase<SpCallResult> GetDocFinishWorkAdapter()
		{
			// The same adapter instance gets its parameters set again on every call.
			// DataProcessor.UserId ends up under "@storage_id".
			FinishWorkAdapter.SetDocumentId(_did);
			FinishWorkAdapter.SetUserId(DataProcessor.UserId);
			return FinishWorkAdapter;
		}

		protected override void CustomizeSelDstContainerForm()
		{
			// The panel is docked to the bottom of the destination form and holds the buttons
			// wired to ReloadContainer and RepackagingContainer.
			var panel = new Panel { Height = 78, Dock = DockStyle.Bottom };
			_SelDstContainerForm.Controls.Add(panel);
			AddButton(panel, "Перегрузка в другую тару", ReloadContainer, 0);
			AddButton(panel, "Пересыпание/Перевеска", RepackagingContainer, 39);
		}

		private void ReloadContainer()
		{
			var dr = ShowForm(_SelSrcStoragePlaceForm, SelectingEntity.SrcStoragePlace);
			// The field behind the form is disposed and nulled after each showing, so the form is
			// not kept between clicks.
			_selSrcStoragePlaceForm.Dispose();
			_selSrcStoragePlaceForm = null;
			// Only Yes, set when the reload returns code 2, closes the destination form with OK.
			// An OK result leaves that form open with its container cleared.
			if (dr == DialogResult.Yes)
				_SelDstContainerForm.DialogResult = DialogResult.OK;
		}

		protected override void OnSrcStoragePlaceAccepted()
		{
			var srcPlaceInfo = new StoragePlaceInfo(_SelSrcStoragePlaceForm);
			ReloadAdapter.SetDocumentId(_did);
			ReloadAdapter.SetUserId(DataProcessor.UserId);
			ReloadAdapter.SetSrcPlaceId(srcPlaceInfo.Id);
			ReloadAdapter.SetDstContainerId(_DstContainerInfo.Id);
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				var result = ReloadAdapter.Execute();
				// The code comes from the "@result_buf" output and falls back to 0 when the result
				// has no parameters.
				var resultCode = result.HasParameters
					? Utils.ToInt32(result.Parameters["@result_buf"])
					: 0;
				// If DataProcessor.HandleSimpleSpCallResult returns false, the source form's
				// DialogResult is left as it is. Example: code 2 gives Yes and closes both forms,
				// while code 1 gives OK and clears the container so another one can be picked.
				if (DataProcessor.HandleSimpleSpCallResult(result, false, false))
				{
					if (resultCode == 2)
						_SelSrcStoragePlaceForm.DialogResult = DialogResult.Yes;
					else
					{
						_SelSrcStoragePlaceForm.DialogResult = DialogResult.OK;
						_SelDstContainerForm.tfbtbContainer.Value = null;
					}
				}
			}
			finally
			{
				// The finally block restores the cursor even when Execute throws.
				Cursor.Current = Cursors.Default;
			}
		}

		private void RepackagingContainer()
		{
			// Repackaging needs a destination container that has already been chosen in the form.
			if (_SelDstContainerForm.tfbtbContainer.Value == null)
			{
				Utils.ShowErrorMessage("Укажите тару, в которую будет выполняется пересыпание/перевеска товаров!");
				return;
			}
			if (Utils.AskYesNo("Выполнить выбор мест хранения для пересыпания/перевески товаров?"))
			{
				RepackagingCheckAdapter.SetDocumentId(_did);
				RepackagingCheckAdapter.SetUserId(DataProcessor.UserId);
				// The source place is sent as 0 and the put-file-container flag as 1.
				RepackagingCheckAdapter.SetSrcPlaceId(0);
				RepackagingCheckAdapter.SetDstContainerId(_DstContainerInfo.Id);
				RepackagingCheckAdapter.SetPutFileContainer(1);
				var result = RepackagingCheckAdapter.Execute();
				// The flag is read from the "@check_flag" output and defaults to 0 when the result
				// has no parameters.
				var checkFlag = result.HasParameters
					? Utils.ToInt32(result.Parameters["@check_flag"])
					: 0;
				if (DataProcessor.HandleSimpleSpCallResult(result, false, false) && checkFlag != 0)
				{
					if (checkFlag != 0)
						new Algorithm911731(null, null).Execute(checkFlag, _DstContainerInfo.Id);
					var fillingCheckAdapter = new DocumentDeleteAdapter();
					fillingCheckAdapter.SetDocumentId(_did);
					var answer = fillingCheckAdapter.Execute();
					// Only 20201 closes the destination form with OK. Any other value, including
					// the int.MinValue default, clears the chosen container.
					if (answer == 20201)
						_SelDstContainerForm.DialogResult = DialogResult.OK;
					else
						_SelDstContainerForm.tfbtbContainer.Value = null;
				}
				
			}
		}

		/// <summary>
		/// Initialize _SelQuantityForm.
		/// </summary>
		protected override void CustomizeSelQuantityForm()
		{
			// With AllowZero set, a quantity of 0 can be accepted. Confirming the form then runs
			// AcceptPickingAmount.
			_SelQuantityForm.AllowZero = true;
			_SelQuantityForm.SelectActionExecute += AcceptPickingAmount;
		}

		protected override void SetFormDescriptions(SelBaseForm form)
		{
			// The builder is cleared first so hints from an earlier entity don't pile up. Entities
			// without a case get empty text.
			_builder.Items.Clear();
			switch (_selectingEntity)
			{
				case SelectingEntity.Container:
					_builder.Items.Add("Укажите тару, в которую перегрузить или пересыпать (перевесить) товары.");
					break;
				case SelectingEntity.StoragePlace:
					_builder.Items.Add("Укажите место хранения, в которое будет выполняться пересыпание/перевеска товаров.");
					break;
				case SelectingEntity.Quantity:
					// Quantity refreshes the hint data before adding it, while PickQuantity adds
					// it as it stands.
					UpdateHintData();
					_builder.Items.AddRange(GetHintData());
					break;
				case SelectingEntity.PickQuantity:
					_builder.Items.AddRange(GetHintData());
					break;
			}
			// Short and long descriptions get the same text.
			form.LongDescription = form.ShortDescription = _builder.ToString(null);
		}

		private void AcceptPickingAmount(object sender, EventArgs e)
		{
			// This handler passes the success message to the AcceptPickingAmount overload that
			// takes a string.
			AcceptPickingAmount("Товары успешно перегружены в новую тару!");
		}
		#endregion

		#endregion
	}
}
