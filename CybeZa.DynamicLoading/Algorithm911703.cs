/*
 * Builds a parameter table for an import dialog and shows it modally, passing a query listing
 * candidate documents, a query checking one entered document id, and a stored procedure name for
 * the dialog to use.
 */
using CybeZa.AppliedForms;
using CybeZa.Core;
using System.Windows.Forms;
using System.Collections;

namespace CybeZa.DynamicLoading
{
    /// <summary>
    /// Импорт Инв. листа
    ///</summary>
    public class Algorithm911703 : OnlineAlgorithm
    {
        public Algorithm911703(IParameterable Caller, Hashtable Parameters)
            : base(Caller, Parameters)
        {

        }

        public override object Execute()
        {

            Hashtable ht = new Hashtable();
            ht.Add("ISLOCAL", _IsLocal);
            ht.Add("CAPTION", "Импорт Инв. листа");
            ht.Add("SELECTSQL", @"SELECT did, did4, dcode FROM doc WHERE dstate = 20002 AND dconcept = 6802 AND COALESCE(did4, 0) <> 0");
            // Repeats the list query's filters for the single id bound to @control_value.
            ht.Add("VALIDATINGSQL", @"SELECT did, did4, dcode FROM doc WHERE did = @control_value AND dstate + 0 = 20002 AND dconcept + 0 = 6802 AND COALESCE(did4, 0) <> 0");
            ht.Add("STARTSTOREDPROCEDURE", "TSD_A_6802_BEFORE_EXPORT");
            
            using (ImportDocForm f = new ImportDocForm(null, null, ht))
            {
                f.ShowDialog();
            }
            
            // The table is emptied only after the dialog closes, and Execute always returns null.
            ht.Clear();
            return null;
        }
    }
}
