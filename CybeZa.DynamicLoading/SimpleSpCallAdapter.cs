/*
 * Calls the stored procedure dbo.CreateCCReferenceFileRecord with an Id parameter and reads its
 * integer ReturnCode, where 1 is the only success value. It also builds two queries on
 * CustomerReferenceFile: one checks a typed Id, and one lists rows whose CCRefId points to no
 * existing Id.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using CybeZa.Database;
using CybeZa.Database.Adapters;

internal sealed class SimpleSpCallAdapter : SpCallCommandAdapterBase<SimpleSpCallResult>
{
  public SimpleSpCallAdapter()
    : base(new Hashtable())
  {
  }

  //Properties

  protected override string ResultParameterName { get { return "ReturnCode"; } }

  protected override bool IsBitResult { get { return false; } }

  private static readonly int[] successResultValues = new int[]{1};

  protected override int[] SuccessResultValues { get { return successResultValues; } }

  protected override string CommandText { get { return "dbo.CreateCCReferenceFileRecord"; } }

  private static readonly string idParameterName = "Id";

  private static readonly string idColumnName = "Id";

  protected override bool IsLocal { get { return false; } }

  private static readonly string referenceFileTableName = "CustomerReferenceFile";

  private static readonly string referenceIdColumnName = "CCRefId";

  /// <summary>
  /// The setter is write-only and stores the value in the shared Parameters table under the key
  /// "Id".
  /// </summary>
  public int Id { set { Parameters[idParameterName] = value; } }

  /// <summary>
  /// Checks an Id typed into the form: the reference file row of that Id.
  /// </summary>
  internal static string ReferenceFileValidatingSql
  {
    // Id is cast to text so the typed string is compared as it stands, and a non-numeric entry
    // finds no row.
    get { return string.Format("SELECT * FROM \"{0}\" WHERE \"{1}\"::text = @control_value", referenceFileTableName, idColumnName); }
  }

  /// <summary>
  /// The reference files whose CCRefId is set but matches the Id of no reference file.
  /// </summary>
  internal static DataTable SelectNonMatchedReferenceFiles()
  {
    // Example: for the rows (Id 3, CCRefId 5), (Id 5, CCRefId null) and (Id 8, CCRefId 9), only Id
    // 8 is returned, since no row has Id 9.
    return Connector.ExecuteQuery(string.Format(
      "SELECT f.* FROM \"{0}\" f WHERE f.\"{2}\" IS NOT NULL AND NOT EXISTS (SELECT 1 FROM \"{0}\" c WHERE c.\"{1}\" = f.\"{2}\") ORDER BY f.\"{1}\"",
      referenceFileTableName, idColumnName, referenceIdColumnName), null, null);
  }
}
