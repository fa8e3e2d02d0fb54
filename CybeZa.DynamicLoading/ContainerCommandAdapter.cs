/*
 * Wraps one stored procedure call that records a document in a container. The caller fills the
 * Parameters hashtable through the setters, then Execute runs the procedure. The result read from
 * @vcode counts as success only when it equals 1. Calling a setter again replaces the earlier
 * value, since each one writes to a fixed key.
 */
using System.Collections;

using CybeZa.Database.Adapters;

internal sealed class ContainerCommandAdapter : SpCallCommandAdapterBase<SimpleSpCallResult> {

	public ContainerCommandAdapter() : base(new Hashtable()) { }

	#region Параметры запроса
	private static readonly int[] successResultValues = new int[] {1};

	private static readonly string dId = "did";
	private static readonly string sectionId = "";
	private static readonly string containerId = "container_id";
	private static readonly string userId = "@userid";
	private static readonly string warehouseId = "DOCUMENTWAREHOUSE";

	protected override string ResultParameterName		{ get { return "@vcode"; } }
	protected override bool IsBitResult					{ get { return false; } }
	protected override int[] SuccessResultValues		{ get { return successResultValues; } }
	protected override string CommandText				{ get { return "ft_idoc_add_doc_to_place"; } }
	protected override bool IsLocal						{ get { return false; } }
	#endregion

	#region Установка параметров
	internal void SetDocId(int value)					{ Parameters[dId] = value; }
	internal void SetSectionId(int value)				{ Parameters[sectionId] = value; }
	internal void SetContainerId(int value)				{ Parameters[containerId] = value; }
	internal void SetUserId(int value)					{ Parameters[userId] = value; }
	internal void SetWarehouseId(int value)				{ Parameters[warehouseId] = value; }
	#endregion
}
