using CybeZa.AppliedForms;
using CybeZa.Common;
using CybeZa.Core;
using CybeZa.Core.Adapters;
using CybeZa.Database;
using CybeZa.Database.Adapters;
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CybeZa.DynamicLoading
{
	/// <summary>
	/// Work on a document with containers: after the document, the destination container form,
	/// whose accepted container opens the quantity form; the source storage place form is shown by
	/// the derived algorithms. At the end the finish question runs the finish procedure.
	/// </summary>
	public abstract class Algorithm911728Base : FixTaskWorksAlgorithm
	{
		#region Types

		protected enum SelectingEntity
		{
			Document,
			Container,
			StoragePlace,
			Quantity,
			PickQuantity,
			// The destination container and the source storage place are this base's container
			// and storage place steps, so the descriptions of those steps serve them.
			DstContainer = Container,
			SrcStoragePlace = StoragePlace
		}

		#endregion

		#region Fields

		/// <summary>
		/// Answered as "AlgorithmId" to the statements of the forms.
		/// </summary>
		private readonly int _algorithmId;
		protected readonly DescriptionStringBuilder _builder;
		protected SelectingEntity _selectingEntity;
		private SelContainerForm _selDstContainerForm;
		protected SelStoragePlaceForm _selSrcStoragePlaceForm;
		private SelQuantityForm _selQuantityForm;
		private ContainerInfo _dstContainerInfo;
		private string[] _hintData = new string[0];

		#endregion

		#region Constructors

		protected Algorithm911728Base(IParameterable caller, Hashtable parameters, int algorithmId) : base(caller, parameters)
		{
			_algorithmId = algorithmId;
			_builder = new DescriptionStringBuilder(this, false);
		}

		#endregion

		#region Forms

		protected SelContainerForm _SelDstContainerForm => Utils.GetLazyPropertyValue(ref _selDstContainerForm, InitSelDstContainerForm);

		/// <summary>
		/// A new form is made when the field has been cleared.
		/// </summary>
		protected SelStoragePlaceForm _SelSrcStoragePlaceForm => Utils.GetLazyPropertyValue(ref _selSrcStoragePlaceForm, InitSelSrcStoragePlaceForm);

		protected SelQuantityForm _SelQuantityForm => Utils.GetLazyPropertyValue(ref _selQuantityForm, InitSelQuantityForm);

		protected ContainerInfo _DstContainerInfo => _dstContainerInfo ?? (_dstContainerInfo = new ContainerInfo(_SelDstContainerForm));

		private void InitSelDstContainerForm()
		{
			_selDstContainerForm = CreateForm<SelContainerForm>();
			_selDstContainerForm.SelectActionExecute += OnDstContainerAccepted;
			CustomizeSelDstContainerForm();
		}

		private void InitSelSrcStoragePlaceForm()
		{
			_selSrcStoragePlaceForm = CreateForm<SelStoragePlaceForm>();
			_selSrcStoragePlaceForm.SelectActionExecute += (sender, e) => OnSrcStoragePlaceAccepted();
		}

		private void InitSelQuantityForm()
		{
			_selQuantityForm = CreateForm<SelQuantityForm>();
			CustomizeSelQuantityForm();
		}

		protected virtual void CustomizeSelDstContainerForm()
		{
		}

		protected virtual void CustomizeSelQuantityForm()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the step, describes the form for it and shows the form modally.
		/// </summary>
		protected DialogResult ShowForm(SelBaseForm form, SelectingEntity entity)
		{
			_selectingEntity = entity;
			SetFormDescriptions(form);
			return form.ShowDialog();
		}

		/// <summary>
		/// Only the quantity steps are described here, by the hint data; the other forms keep the
		/// descriptions they were given.
		/// </summary>
		protected virtual void SetFormDescriptions(SelBaseForm form)
		{
			if (_selectingEntity != SelectingEntity.Quantity && _selectingEntity != SelectingEntity.PickQuantity)
				return;
			_builder.Items.Clear();
			UpdateHintData();
			_builder.Items.AddRange(GetHintData());
			form.LongDescription = form.ShortDescription = _builder.ToString(null);
		}

		protected void AddButton(Panel panel, string text, Action handler, int top)
		{
			var button = new Button { Text = text, Location = new Point(7, top), Size = new Size(226, 36) };
			button.Click += (sender, e) => handler();
			panel.Controls.Add(button);
		}

		/// <summary>
		/// Reads the hint lines of the document and the chosen container from the server.
		/// </summary>
		protected void UpdateHintData()
		{
			var table = Connector.ExecuteQuery("UC_p_Storage_GetPickingHint", name => SetParameter(name), null);
			_hintData = table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[0])).ToArray();
		}

		protected string[] GetHintData()
		{
			return _hintData;
		}

		/// <summary>
		/// Records the quantity for the chosen container of the document; on success shows the
		/// message and closes the quantity form.
		/// </summary>
		protected void AcceptPickingAmount(string message)
		{
			// The container is the one of the step that opened the quantity form, answered by the
			// forms of this algorithm.
			var parameters = new Hashtable
			{
				{ "DocId", _did },
				{ "UserId", DataProcessor.UserId },
				{ "ContainerId", SetParameter("ContainerId") },
				{ "InputQuantity", new CountAndPackInfo(_SelQuantityForm).InputQuantity }
			};
			var result = new SimpleSpCallResult { Parameters = Connector.ExecuteStoredProcedure("UC_p_Storage_AcceptPickingAmount", "@result_buf", new[] { 1 }, false, parameters, this, IsLocal) };
			if (!DataProcessor.HandleSimpleSpCallResult(result))
				return;
			Utils.ShowInfoMessage(message);
			_SelQuantityForm.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// A newly accepted document's container form starts empty.
		/// </summary>
		protected override void OnDocumentAccepted()
		{
			if (_selDstContainerForm != null)
				_selDstContainerForm.Clear(false);
		}

		private void OnDstContainerAccepted(object sender, EventArgs e)
		{
			// A container whose quantity was recorded is cleared, so the next one is asked for.
			if (ShowForm(_SelQuantityForm, SelectingEntity.Quantity) == DialogResult.OK)
				_SelDstContainerForm.Clear(false);
		}

		protected virtual void OnSrcStoragePlaceAccepted()
		{
			_SelSrcStoragePlaceForm.DialogResult = DialogResult.OK;
		}

		protected virtual bool ShowFinishWorkPrompt()
		{
			return Utils.AskYesNo("Завершить работу с документом?");
		}

		/// <summary>
		/// The finish procedure of the document; null when the algorithm has none.
		/// </summary>
		protected virtual SpCallCommandAdapterBase<SpCallResult> GetDocFinishWorkAdapter()
		{
			return null;
		}

		/// <summary>
		/// Asks whether to finish the document and, on Yes, runs the finish procedure; the document
		/// form is then cleared for the next document.
		/// </summary>
		protected override bool DocAfterFinishWork()
		{
			var adapter = GetDocFinishWorkAdapter();
			if (adapter != null && ShowFinishWorkPrompt())
				DataProcessor.HandleSimpleSpCallResult(adapter.Execute(), true);
			return true;
		}

		protected override object SetParameter(object key)
		{
			if ("AlgorithmId".Equals(key as string, StringComparison.OrdinalIgnoreCase))
				return _algorithmId;
			return base.SetParameter(key);
		}

		#endregion
	}
}
