using System.Collections;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using CybeZa.Database.Adapters;

internal sealed class SimpleSpCallAdapter : SpCallCommandAdapterBase<SimpleSpCallResult>
{
  public SimpleSpCallAdapter()
    : base(new Hashtable())
  {
  }

  //Properties

  protected override string ResultParameterName { get { return "ReturnCode"; } }

  /// <summary>
  /// The return parameter is an integer here, not a bit.
  /// </summary>
  protected override bool IsBitResult { get { return false; } }

  /// <summary>
  /// The only success value listed for ReturnCode is 1. Keep this array in step with the codes the
  /// procedure returns.
  /// </summary>
  private static readonly int[] successResultValues = new int[]{1};

  protected override int[] SuccessResultValues { get { return successResultValues; } }

  protected override string CommandText { get { return "dbo.CreateCCReferenceFileRecord"; } }

  private static readonly string idParameterName = "Id";

  private static readonly string idColumnName = "Id";

  protected override bool IsLocal { get { return false; } }

  private static readonly string referenceFileTableName = "CustomerReferenceFile";

  private static readonly string referenceIdColumnName = "CCRefId";
}
