internal sealed class DocFinishWorkAdapter : CybeZa.Database.Adapters.SpCallCommandAdapterBase<CybeZa.Database.Adapters.SpCallResult> {
	/// <summary>
	/// Starts from an empty parameter table of its own. Values stay until they are overwritten.
	/// </summary>
	public DocFinishWorkAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	private static readonly int[] s_successResultValues = new int[] {
		1
	};

	private static readonly string _p_StorageId = "@storage_id";
	private static readonly string _p_dId = "@d_id";

	protected override string ResultParameterName => "@result_buf";
	protected override bool IsBitResult => false;
	protected override int[] SuccessResultValues => s_successResultValues;
	#endregion

	#region Properties
	/// <summary>
	/// Called from GetDocFinishWorkAdapter with the document and user ids to finish work on the
	/// document.
	/// </summary>
	protected override string CommandText => "UC_p_Storage_FixContainerDocumentAction";
	protected override bool IsLocal => false;
	#endregion

	#region Methods
	public void SetDocumentId(int dId) {
		Parameters[_p_dId] = dId;
	}

	public void SetUserId(int userId) {
		Parameters[_p_StorageId] = userId;
	}
	#endregion
}
