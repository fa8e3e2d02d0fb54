/*
 * Runs the base class export with the "CollectDocReq" collector, which gathers the properties of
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
    /// <para>Алгоритм AlgorithmDocStateProp: Выгрузка реквизитов объектов документов.</para>
    /// </summary>
    public class AlgorithmDocStateProp : AlgorithmDocState_Base
    {
        public override Parameter[] Run(params Parameter[] parameters)
        {
            DoRun("Выполнить выгрузку реквизитов для документов текущей конфигурации?",
                "CollectDocReq");
            // Runs whatever DoRun returned, even when the question was declined; the fixed find
            // view is skipped only when IsFind is set.
            if (!IsFind)
                FindAPI.Open(null, 86032401);
            return null;
        }
    }
}
