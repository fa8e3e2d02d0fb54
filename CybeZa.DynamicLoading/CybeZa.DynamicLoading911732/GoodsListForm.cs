/*
 * Shows a read-only list of the goods at one storage place. A grid fills the upper half, and a
 * text panel below it shows details of the current row. The grid's query gets StoragePlaceId from
 * whoever handles GetSelectSQLParametersEvent. Each time the current row changes, the status bar
 * shows the row position, and the text panel is rebuilt from that row's values or cleared when the
 * grid yields none.
 */
using CybeZa.Core;
using System.Text;
using CybeZa.Controls;
using CybeZa.Common;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using CybeZa.Forms;
using CybeZa.AppliedForms;
namespace CybeZa.DynamicLoading911732
{
    public class GoodsListForm : CybeZa.Forms.SelectForm
    {
        private TextView textView;

        private StatusBar statusBar;

        /// <summary>
        /// Holds the row index that was last described. It starts at -1 so that no row counts as
        /// already shown, and it lets the handler skip cell moves that stay in the same row.
        /// </summary>
        private int prevCurrentRowIndex;

        public GoodsListForm(CybeZa.Core.Form ownerForm, IParameterable caller, System.Collections.Hashtable parameters)
            : base(ownerForm, caller, parameters)
        {
            prevCurrentRowIndex = -1;
            // The accept action is blanked and disabled, so the form is only for browsing and
            // never returns a selection.
            actAccept.Text = string.Empty;
            actAccept.Enabled = false;
            this.Columns.AddRange(new ColumnInfo[]{
                new ColumnInfo()
                {
                    MappingName = DataProcessor.GoodsFullNameFieldName,
                    Width = 120,
                    HeaderText = "Номенклатура"
                },
                new ColumnInfo()
                {
                    MappingName = DataProcessor.TransitGoodsTotalCountFieldName,
                    Width = 70,
                    HeaderText = "Остаток"
                }
            });
            // :StoragePlaceId is filled through GetSelectSQLParametersEvent. The column
            // tfbtrgoodsfullname is read back by name in Fill.
            SelectSQL = "SELECT tfbtrgoodsfullname, ttransitgoodstotalcount,tsc_nomenclature_id from tfncgetinventoriesbypartialstoragecoefficient(?, ?, :StoragePlaceId)";
            statusBar = new StatusBar();
            this.Controls.Add(statusBar);

            pLayout.SuspendLayout();

            Panel panel1 = new Panel();
            panel1.SuspendLayout();
            panel1.Dock = DockStyle.Fill;
            pLayout.Controls.Add(panel1);
            // Index 0 puts panel1 at the front of the z-order, so it is docked last and fills
            // whatever space the other pLayout children leave.
            pLayout.Controls.SetChildIndex(panel1, 0);

            Panel panel2 = new Panel
            {
                Dock = DockStyle.Fill
            };

            // Docking inside panel1 runs from the last added control to the first. The grid docks
            // at the top, the splitter sits right under it, and panel2 with the text view fills
            // the rest.
            panel1.Controls.Add(panel2);

            textView = new TextView
            {
                Dock = DockStyle.Fill
            };
            panel2.Controls.Add(textView);

            Splitter splitter = new Splitter
            {
                Dock = DockStyle.Top
            };
            panel1.Controls.Add(splitter);
            dbdgSelect.Dock = DockStyle.Top;
            panel1.Controls.Add(dbdgSelect);

            panel1.ResumeLayout(false);
            pLayout.ResumeLayout(false);
            this.dbdgSelect.CurrentCellChanged += new System.EventHandler(dbdgSelect_CurrentCellChanged);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // For example, a pLayout 300 high gives a grid 130 high.
            dbdgSelect.Height = pLayout.Height / 2 - 20;
            // Describes the initial row directly, because no cell change has happened yet when the
            // form loads.
            dbdgSelect_CurrentCellChanged();
        }

        private void dbdgSelect_CurrentCellChanged(object sender, System.EventArgs e)
        {
            // Moving to another column in the same row changes the cell but not the row, so
            // nothing is rebuilt.
            if (prevCurrentRowIndex != dbdgSelect.CurrentRowIndex)
            {
                dbdgSelect_CurrentCellChanged();
            }
        }

        private void dbdgSelect_CurrentCellChanged()
        {
            prevCurrentRowIndex = dbdgSelect.CurrentRowIndex;
            if (prevCurrentRowIndex >= 0)
            {
                // The position is shown counting from 1, so index 2 of 10 rows reads 3/10. A
                // negative index means there is no current row and clears the bar.
                statusBar.Text = string.Format("Позиция: {0}/{1}", prevCurrentRowIndex + 1, dbdgSelect.RowCount);
            }
            else
            {
                statusBar.Text = null;
            }
            // Takes the values of the current row. A null or empty result clears the details.
            System.Collections.Hashtable parameters = dbdgSelect.SetParameters();
            if (parameters == null || parameters.Count == 0)
            {
                ClearDescription();
            }
            else
            {
                Fill(parameters);
            }
        }

        private void ClearDescription()
        {
            textView.Text = null;
        }

        private void Fill(System.Collections.Hashtable parameters)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendFormat("Наименование: {0}", parameters["tfbtrgoodsfullname"]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Номенклатура: {0}", parameters[DataProcessor.GoodsFullNameFieldName]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Остаток: {0}", parameters[DataProcessor.TransitGoodsTotalCountFieldName]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Зарезервировано: {0}", parameters[DataProcessor.TransitGoodsReservedCountFieldName]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Отобрано: {0}", parameters[DataProcessor.TransitGoodsPlannedCountFieldName]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Доступно: {0}", parameters[DataProcessor.TransitGoodsAvailableCountFieldName]);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Место хранения: {0}", parameters[DataProcessor.StoragePlaceNameFieldName]);
            stringBuilder.AppendLine();
            // The order and heated-zone lines appear only when the application count is non-zero.
            // With a count of 0 the text has seven lines, and with 2 it has nine.
            int count = Utils.ToInt32(parameters[DataProcessor.ApplicationsCountFieldName]);
            if (count != default(int))
            {
                stringBuilder.AppendFormat("Заявки: {0}", parameters["tfbtfulldoctypeandnumcreationdate"]);
                stringBuilder.AppendLine();
                stringBuilder.AppendFormat("Отапливаемая зона: {0}", parameters[DataProcessor.AreaClosedForFrostNamebFieldName]);
                stringBuilder.AppendLine();
            }
            textView.Text = stringBuilder.ToString();
        }
    }
}
