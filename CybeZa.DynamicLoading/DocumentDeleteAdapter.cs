internal sealed class DocumentDeleteAdapter : CybeZa.Database.Adapters.ScalarCommandAdapterBase<int> {
	public DocumentDeleteAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	private readonly string _p_dId = "@d_id";
	#endregion

	#region Properties
	/// <summary>
	/// int.MinValue is returned when the call yields no value, so callers can tell "no answer" from
	/// a real code.
	/// </summary>
	protected override int DefaultResult => int.MinValue;
	protected override string CommandText => "UC_p_Storage_IsOrderedFillingContainer";
	protected override bool IsLocal => false;
	#endregion

	#region Methods
	public void SetDocumentId(int dId) {
		Parameters[_p_dId] = dId;
	}
	#endregion
}
