internal sealed class RemoveFromContainerAdapter : CybeZa.Database.Adapters.SpCallCommandAdapterBase<CybeZa.Database.Adapters.SimpleSpCallResult> {
	public RemoveFromContainerAdapter() : base(new System.Collections.Hashtable()) { }

	#region Parameters
	/// <summary>
	/// Only 1 is listed as a success code. The array is shared and returned as is, so its contents
	/// must not be altered.
	/// </summary>
	private static readonly int[] s_successResultValues = new int[] {
		1
	};

	private static readonly string _p_StorageId = "@storage_id";
	private static readonly string _p_PlaceId_Src = "@place_id_src";
	private static readonly string _p_Container_Id_Dst = "@container_id_dst";
	/// <summary>
	/// Set to 1 by RepackagingContainer, which also passes 0 as the source place.
	/// </summary>
	private static readonly string _p_Put_File_Container = "@put_file_container";
	private static readonly string _p_dId = "@d_id";

	protected override string ResultParameterName => "@result_buf";
	protected override bool IsBitResult => false;
	protected override int[] SuccessResultValues => s_successResultValues;
	#endregion

	#region Properties
	protected override string CommandText => "UC_p_Storage_FixContainerDocumentAction_Check";
	protected override bool IsLocal => false;
	#endregion

	#region Methods
	/// <summary>
	/// The setters may be called in any order. Each one writes a single key, and a repeated call
	/// overwrites it.
	/// </summary>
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

	public void SetPutFileContainer(int putFileContainer) {
		Parameters[_p_Put_File_Container] = putFileContainer;
	}
	#endregion
}
