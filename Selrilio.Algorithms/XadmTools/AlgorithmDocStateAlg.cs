/*
 * Runs the base class export with the "CollectDocAlg" collector, which gathers the algorithms of
 * the current configuration's documents, after a yes/no question.
 */
using SelrilioFW;
using Selrilio.Objects.Finds;
using Selrilio.Forms;
using Selrilio.Sys;
using System.Data.Common;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Selrilio.Data;
using DevExpress.XtraEditors;

namespace Selrilio.Algorithms.XadmTools
{
    /// <summary>
    /// <para>SELRILIO-25549 Документы конфигурации</para>
    /// <para>Алгоритм AlgorithmDocStateAlg: Выгрузка алгоритмов объектов документов.</para>
    /// </summary>
    public class AlgorithmDocStateAlg : AlgorithmDocState_Base
    {
        public override Parameter[] Run(params Parameter[] parameters)
        {
            DoRun("Выполнить выгрузку алгоритмов для документов текущей конфигурации?",
                "CollectDocAlg");
            // Runs whatever DoRun returned, even when the question was declined; the fixed find
            // view is skipped only when the script owner is a FormFindTW.
            if (!(ScriptOwner is FormFindTW))
                FindAPI.Open(null, 86032401);
            return null;
        }
    }
}
