using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using CybeZa.Common;
using CybeZa.Core;

namespace CybeZa.DynamicLoading {
  public partial class Algorithm911716
  {
    public Algorithm911716(IParameterable caller, Hashtable parameters)
      : base(caller, parameters)
    {
    }

    /// <summary>
    /// The document form takes the Id of a reference file; its two buttons act on the file
    /// accepted last.
    /// </summary>
    protected override void InitSelDocForm()
    {
      base.InitSelDocForm(LocalizedText.Caption, LocalizedText.Description, null, SimpleSpCallAdapter.ReferenceFileValidatingSql);
      _SelDocForm.tfbtbDocId.Caption = LocalizedText.FileId;

      var updateButton = new Button { Text = LocalizedText.UpdateButton, Dock = DockStyle.Bottom };
      updateButton.Click += UpdateButton_Click;
      var checkButton = new Button { Text = LocalizedText.CheckButton, Dock = DockStyle.Bottom };
      checkButton.Click += CheckButton_Click;
      _SelDocForm.Controls.Add(updateButton);
      _SelDocForm.Controls.Add(checkButton);
    }

    /// <summary>
    /// Creates the CC record of the accepted file and sets its detection flag; the procedure's
    /// message is shown either way.
    /// </summary>
    private void UpdateFileDetectionFlag()
    {
      var adapter = new SimpleSpCallAdapter();
      adapter.Id = _did;
      DataProcessor.HandleSimpleSpCallResult(adapter.Execute(), true);
    }

    /// <summary>
    /// Shows the updated reference files whose CCRefId matches no record.
    /// </summary>
    private void CheckForNonMatchedUpdatedReferenceFiles()
    {
      var files = SimpleSpCallAdapter.SelectNonMatchedReferenceFiles();
      if (files.Rows.Count == 0)
      {
        Utils.ShowInfoMessage(LocalizedText.AllFilesMatched);
        return;
      }
      Utils.ShowInfoMessage(LocalizedText.NonMatchedFiles + "\n"
        + string.Join("\n", files.Rows.Cast<DataRow>().Select(r => r[0] + ": " + r[1])));
    }
  }
}
