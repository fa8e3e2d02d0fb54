using CybeZa.AppliedForms;
using CybeZa.Common;
using CybeZa.Core;
using System;
using System.Collections;
using System.Windows.Forms;

namespace CybeZa.DynamicLoading
{
	/// <summary>
	/// Repackaging (pouring over, reweighing) by a controlled-event variant: the variant is the
	/// document, then the source container, then the quantity, which the server records as a line
	/// of the variant.
	/// </summary>
	public class Algorithm911729 : Algorithm911728Base
	{
		#region Fields

		/// <summary>
		/// The variants, and the container types, that the settings give to this algorithm.
		/// </summary>
		private const string DocumentSql = "SELECT d.did AS \"DocId\", d.name FROM event_variants d JOIN event_variant_settings sm ON (d.DOCK=sm.nDocKind) WHERE sm.algorithm_id = @AlgorithmId";
		private const string ContainerSql = "SELECT c.code AS \"Container\", c.container_id AS \"ContainerId\", c.name FROM containers c JOIN event_variant_settings sm ON sm.container_type_id = c.container_type_id JOIN event_variants d ON (d.DOCK=sm.nDocKind) WHERE d.did = @DocId AND sm.algorithm_id = @AlgorithmId";

		/// <summary>
		/// Set when the run is started from code with a preset document and container.
		/// </summary>
		protected bool _external;
		private SelContainerForm _selSrcContainerForm;

		#endregion

		#region Constructors

		public Algorithm911729(IParameterable caller, Hashtable parameters, int algorithmId) : base(caller, parameters, algorithmId)
		{
		}

		#endregion

		#region Forms

		protected SelContainerForm _SelSrcContainerForm => Utils.GetLazyPropertyValue(ref _selSrcContainerForm, InitSelSrcContainerForm);

		private void InitSelSrcContainerForm()
		{
			_selSrcContainerForm = CreateForm<SelContainerForm>();
			_selSrcContainerForm.SelectActionExecute += OnSrcContainerAccepted;
			CustomizeSelSrcContainerForm();
		}

		protected override void InitSelDocForm()
		{
			InitSelDocForm("Выбор варианта контролируемого события",
				"Выберите вариант пересыпания/перевески",
				DocumentSql + " ORDER BY d.did", DocumentSql + " AND d.did::text = @control_value");
		}

		/// <summary>
		/// A container is given by its code, or by its id when the run is started from code.
		/// </summary>
		protected virtual void CustomizeSelSrcContainerForm()
		{
			_SelSrcContainerForm.tfbtbContainer.SelectSQL = ContainerSql + " ORDER BY c.code";
			_SelSrcContainerForm.tfbtbContainer.ValidatingSQL = ContainerSql + " AND (c.code = @control_value OR c.container_id::text = @control_value)";
		}

		protected override void CustomizeSelQuantityForm()
		{
			_SelQuantityForm.SelectActionExecute += (sender, e) => AcceptPickingAmount("Количество записано по варианту");
		}

		#endregion

		#region Methods

		protected override void OnDocumentAccepted()
		{
			base.OnDocumentAccepted();
			// Read from the form: a run started from code accepts its preset document without the
			// form's Enter, which is what sets _did otherwise.
			_did = Utils.ToInt32(_SelDocForm.tfbtbDocId.Value);
			ShowForm(_SelSrcContainerForm, SelectingEntity.Container);
			// Nor does such a run come back through the form's Enter, so its follow-up runs here.
			if (_external)
				DocAfterFinishWork();
		}

		private void OnSrcContainerAccepted(object sender, EventArgs e)
		{
			// A container whose quantity was recorded is cleared, so the next one is asked for.
			if (ShowForm(_SelQuantityForm, SelectingEntity.PickQuantity) == DialogResult.OK)
				_SelSrcContainerForm.Clear(false);
		}

		#endregion
	}
}
