/*
 * Specializes the inherited document-selection algorithm, adapting the document and
 * source-container lookups to join on d.DK=sm.DK instead of d.DOCK=sm.nDocKind. Execute drives it
 * from code: it presets and locks the document, and on first activation fills the container and
 * accepts.
 */
using CybeZa.AppliedForms;
using CybeZa.Core;
using System;
using System.Collections;
using System.Windows.Forms;

namespace CybeZa.DynamicLoading
{
	public class Algorithm911731 : Algorithm911729
	{
		#region Fields

		private int _containerId;

		#endregion

		#region Constructors

		public Algorithm911731(IParameterable caller, Hashtable parameters) : base(caller, parameters, 911731)
		{
		}
		#endregion

		#region Methods

		protected override void InitSelDocForm()
		{
			base.InitSelDocForm();
			base._SelDocForm.Caption = "Виберіть варіант контрольованої події";
			base._SelDocForm.tfbtbDocId.Caption = "Варіант контрольованої події";
			// Replace changes only an exact match of the join text, so the query stays unchanged
			// if the base SQL lacks it.
			base._SelDocForm.tfbtbDocId.SelectSQL = base._SelDocForm.tfbtbDocId.SelectSQL.Replace("(d.DOCK=sm.nDocKind)", "(d.DK=sm.DK)");
			base._SelDocForm.tfbtbDocId.ValidatingSQL = base._SelDocForm.tfbtbDocId.ValidatingSQL.Replace("(d.DOCK=sm.nDocKind)", "(d.DK=sm.DK)");
		}

		protected override void CustomizeSelSrcContainerForm()
		{
			base.CustomizeSelSrcContainerForm();
			base._SelSrcContainerForm.tfbtbContainer.SelectSQL = base._SelSrcContainerForm.tfbtbContainer.SelectSQL.Replace("(d.DOCK=sm.nDocKind)", "(d.DK=sm.DK)");
			base._SelSrcContainerForm.tfbtbContainer.ValidatingSQL = base._SelSrcContainerForm.tfbtbContainer.ValidatingSQL.Replace("(d.DOCK=sm.nDocKind)", "(d.DK=sm.DK)");
		}

		/// <summary>
		/// The handler is attached before ShowForm so that it can run when the form first
		/// activates.
		/// </summary>
		public void Execute(int docId, int containerId)
		{
			this._external = true;
			this._containerId = containerId;
			SelDocForm selDocForm = this._SelDocForm;
			selDocForm.tfbtbDocId.Value = docId;
			selDocForm.tfbtbDocId.Enabled = false;
			selDocForm.Activated += new EventHandler(this.OnSelDocFormActivated);
			base.ShowForm(selDocForm, Algorithm911728Base.SelectingEntity.Document);
		}

		private void OnSelDocFormActivated(object sender, EventArgs e)
		{
			// Unsubscribing first keeps later reactivations from rerunning the acceptance.
			this._SelDocForm.Activated -= new EventHandler(this.OnSelDocFormActivated);
			this._SelSrcContainerForm.tfbtbContainer.Value = this._containerId;
			this.OnDocumentAccepted();
		}

		protected override bool DocAfterFinishWork()
		{
			// An external run closes the selection form and returns false instead of following the
			// base logic.
			if (this._external)
			{
				this._SelDocForm.Close();
				return false;
			}
			return base.DocAfterFinishWork();
		}
		#endregion
	}
}
