internal sealed class SuccessStoreAdapter : CybeZa.Database.Adapters.SpCallCommandAdapterBase<CybeZa.Database.Adapters.SimpleSpCallResult> {
	public SuccessStoreAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	/// <summary>
	/// Unlike the other adapters, this one lists both 1 and 2 as success codes. The array is shared
	/// by all instances.
	/// </summary>
	private static readonly int[] s_successResultValues = new int[] {
		1, 2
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

	#region Methods
	public void SetDocumentId(int dId) {
		Parameters[_p_dId] = dId;
	}

	public void SetUserId(int userId) {
		Parameters[_p_StorageId] = userId;
	}

	public void SetSrcPlaceId(int placeId) {
		Parameters[_p_PlaceId_Src] = placeId;
	}

	public void SetDstContainerId(int containerId) {
		Parameters[_p_Container_Id_Dst] = containerId;
	}
	#endregion
}
