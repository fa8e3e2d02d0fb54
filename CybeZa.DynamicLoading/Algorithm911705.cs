/*
 * Builds a parameter table of document queries, a caption and before/after stored procedure names,
 * hands it to ExportDocForm, and shows that form modally; Execute returns null once the form
 * closes.
 */
using System.Collections;
using System.Windows.Forms;

using CybeZa.Core;
using CybeZa.AppliedForms;

namespace CybeZa.DynamicLoading
{
	public class Algorithm911705 : OnlineAlgorithm
	{
		public Algorithm911705(IParameterable Caller, Hashtable Parameters) : base(Caller, Parameters)
		{
		}

		
		public override object Execute()
		{
			Hashtable ParameterList = new Hashtable();

			ParameterList.Add("ISLOCAL", _IsLocal);
			ParameterList.Add("CAPTION", "Экспорт Инв. листа");
			ParameterList.Add("SELECTSQL", "SELECT did, dcode FROM doc WHERE dstate = 20002 AND dconcept = 6802");
			// Applies the same filters as SELECTSQL, narrowed to the one document whose did equals
			// the @control_value parameter.
			ParameterList.Add("VALIDATINGSQL", "SELECT did, dcode FROM doc WHERE did = @control_value AND dstate + 0 = 20002 AND dconcept + 0 = 6802");
			ParameterList.Add("STARTSTOREDPROCEDURE", "TSD_A_6802_BEFORE_IMPORT");
			ParameterList.Add("FINISHSTOREDPROCEDURE", "TSD_A_6802_AFTER_IMPORT");

			using (ExportDocForm form = new ExportDocForm(null, null, ParameterList))
			{
				// ShowDialog blocks until the form closes, so the table is cleared only
				// afterwards.
				form.ShowDialog();
			}
			
			ParameterList.Clear();
			return null; 
		}
	}
}
