/*
 * Wraps the procedure that takes a document in a container to a storage place and gets the storage
 * id. The setters fill the Parameters hashtable by key, Execute runs the call, and only an @vcode
 * of 1 counts as success. Unlike the container adapter, it sends no section or warehouse value.
 */
using System.Collections;

using CybeZa.Database.Adapters;

internal sealed class StoragePlaceCommandAdapter : SpCallCommandAdapterBase<SimpleSpCallResult> {

	public StoragePlaceCommandAdapter() : base(new Hashtable()) { }

	#region Параметры запроса
	private static readonly int[] successResultValues = new int[] {1};

	private static readonly string dId = "did";
	private static readonly string barCode = "barcode";
	private static readonly string containerId = "container_id";
	private static readonly string userId = "@userid";

	protected override string ResultParameterName		{ get { return "@vcode"; } }
	protected override bool IsBitResult					{ get { return false; } }
	protected override int[] SuccessResultValues		{ get { return successResultValues; } }
	protected override string CommandText				{ get { return "ft_idoc_add_doc_to_place_getstorageid"; } }
	protected override bool IsLocal						{ get { return false; } }
	#endregion

	#region Установка параметров
	/// <summary>
	/// Each setter overwrites its key, so the reused adapter never mixes values from two calls as
	/// long as all four are set.
	/// </summary>
	internal void SetDocId(int value)					{ Parameters[dId] = value; }
	/// <summary>
	/// The place goes under the barcode parameter: the procedure gets the storage id from it.
	/// </summary>
	internal void SetStoragePlaceId(int value)			{ Parameters[barCode] = value; }
	internal void SetContainerId(int value)				{ Parameters[containerId] = value; }
	internal void SetUserId(int value)					{ Parameters[userId] = value; }
	#endregion
}
