/*
 * Wires the form's Update and Check buttons to the routines that update the file detection flag
 * and that check for updated reference files matching no record.
 */
using System;
using System.Windows.Forms;

using CybeZa.AddonClient.API;
using CybeZa.Common;
using CybeZa.Common.Enumerations;
using CybeZa.Core;
using CybeZa.Utilities.AppliedForms;
using CybeZa.Utilities.SaveActPreview;
using CybeZa.Utilities.StandardDialog;

using System.Xml.XPath;
using System.Data.SqlClient;
using CybeZa.Database.Adapters;

namespace CybeZa.DynamicLoading {
  public partial class Algorithm911716 : FixTaskWorksAlgorithm
  {
    private void UpdateButton_Click(object sender, EventArgs e)
    {
      UpdateFileDetectionFlag();
    }

    private void CheckButton_Click(object sender, EventArgs e)
    {
      CheckForNonMatchedUpdatedReferenceFiles();
    }
  }
}
