internal sealed class SuccessStoreAdapter : CybeZa.Database.Adapters.SpCallCommandAdapterBase<CybeZa.Database.Adapters.SimpleSpCallResult> {
	public SuccessStoreAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	private static readonly int[] s_successResultValues = new int[] {
		1
	};

	private static readonly string _p_StorageId = "@storage_id";
	private static readonly string _p_PlaceId_Src = "@place_id_src";
	private static readonly string _p_Container_Id_Dst = "@container_id_dst";
	private static readonly string _p_dId = "@d_id";

	protected override string ResultParameterName => "@result_buf";
	protected override bool IsBitResult => false;
	protected override int[] SuccessResultValues => s_successResultValues;
	#endregion

	#region Properties
	protected override string CommandText => "UC_p_Storage_FixDocumentContainerAction";
	protected override bool IsLocal => false;
	#endregion

}
