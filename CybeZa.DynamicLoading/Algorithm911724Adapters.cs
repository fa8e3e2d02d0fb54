/*
 * Two stored procedure call adapters for the stock-move algorithm. ContainerQuantityAdapter adds a
 * line from document, user, container and quantity, and DocumentFinishAdapter finishes a document
 * from document and user. Each keeps its arguments in the Hashtable handed to the base and sets
 * them through write-only properties. Both name MESSAGE_ID as the result parameter and 1 as the
 * only success value.
 */
using System.Collections;
using CybeZa.Database.Adapters;
using CybeZa.DynamicLoading;

/////////////////////////////////////----- Загрузка описания процедуры -----/////////////////////////////////////
internal sealed class ContainerQuantityAdapter : SpCallCommandAdapterBase<SimpleSpCallResult>
{
	public ContainerQuantityAdapter()
		: base(new Hashtable())
	{
	}

	#region Fields from Properties (5 items)
	/// <summary>
	/// One array is shared by every instance, and SuccessResultValues returns this same array.
	/// </summary>
	private static readonly int[] _SuccessResultValues = {1};

	private static readonly string _ContainerIdParameterName = @"CONTAINER_ID";

	private static readonly string _DocIdParameterName = @"DOC_ID";

	private static readonly string _InputQuantityParameterName = @"INPUT_QUANTITY";

	private static readonly string _UserIdParameterName = @"USER_ID";
	#endregion

	#region Properties (5 items)
	protected override string ResultParameterName { get { return @"MESSAGE_ID"; } }
	
	protected override bool IsBitResult { get { return false; } }
	
	protected override int [] SuccessResultValues { get { return _SuccessResultValues; } }
	
	protected override string CommandText { get { return @"SQL_911_7_2_4/sp_AddToConfirmDetail"; } }
	
	protected override bool IsLocal { get { return false; } }
	#endregion

	#region Parameters (4 items)
	/// <summary>
	/// Setting a property again replaces the stored value through the Hashtable indexer rather than
	/// adding a second entry, so one adapter can be reused for many calls.
	/// </summary>
	public int DocId { set { Parameters[_DocIdParameterName] = value; } }

	public int UserId { set { Parameters[_UserIdParameterName] = value; } }

	public int ContainerId { set { Parameters[_ContainerIdParameterName] = value; } }

	public decimal InputQuantity { set { Parameters[_InputQuantityParameterName] = value; } }
	#endregion
}

internal sealed class DocumentFinishAdapter : SpCallCommandAdapterBase<SimpleSpCallResult>
{
	public DocumentFinishAdapter()
		: base(new Hashtable())
	{
	}

	#region Fields from Properties (3 items)
	/// <summary>
	/// The same success rule as ContainerQuantityAdapter applies: only a result of 1 counts.
	/// </summary>
	private static readonly int[] _SuccessResultValues = {1};

	private static readonly string _DocIdParameterName = @"DOC_ID";

	private static readonly string _UserIdParameterName = @"USER_ID";
	#endregion

	#region Properties (5 items)
	protected override string ResultParameterName { get { return @"MESSAGE_ID"; } }
	
	protected override bool IsBitResult { get { return false; } }
	
	protected override int [] SuccessResultValues { get { return _SuccessResultValues; } }
	
	protected override string CommandText { get { return @"SQL_911_7_2_4/sp_ProcessDocEndWork"; } }
	
	protected override bool IsLocal { get { return false; } }
	#endregion

	#region Parameters (2 items)
	public int DocId { set { Parameters[_DocIdParameterName] = value; } }

	public int UserId { set { Parameters[_UserIdParameterName] = value; } }
	#endregion
}
