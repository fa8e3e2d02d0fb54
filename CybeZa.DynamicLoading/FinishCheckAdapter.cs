internal sealed class FinishCheckAdapter : CybeZa.Database.Adapters.ScalarCommandAdapterBase<int> {
	public FinishCheckAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	private readonly string _p_dId = "@d_id";
	#endregion

	#region Properties
	protected override int DefaultResult => int.MinValue;
	/// <summary>
	/// Any result other than int.MinValue switches the finish prompt to the full repair question.
	/// </summary>
	protected override string CommandText => "UC_p_Storage_IsDocumentReserved";
	protected override bool IsLocal => false;
	#endregion

	#region Methods
	public void SetDocumentId(int dId) {
		Parameters[_p_dId] = dId;
	}
	#endregion
}
