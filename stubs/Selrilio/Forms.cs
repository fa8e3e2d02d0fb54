// Stand-in for the platform's Selrilio.Forms (host framework, not served by any registry): the
// form bases, message dialogs (WinForms MessageBox), the directory picker and the image list.
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Selrilio.Data;
using Selrilio.Sys;

namespace Selrilio.Forms
{
    public class FormBase : Form
    {
        /// <summary>Whether the platform restores the form's last place and size.</summary>
        public bool RestoreForm { get; set; }
    }

    public class FormA : Form
    {
        public BarController Controller { get; } = new BarController();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LookAndFeelSettings LookAndFeel { get; } = new LookAndFeelSettings();

        protected override void OnLoad(EventArgs e)
        {
            if (Appearance.Options.UseFont && Appearance.Font != null)
                Font = Appearance.Font;
            base.OnLoad(e);
        }
    }

    public static class DialogAPI
    {
        public static bool Ask(string question)
        {
            return MessageBox.Show(question, "Вопрос", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowError(Exception error) { ShowError(error.Message); }
    }

    public static class ImageAPI
    {
        private static ImageList images;

        /// <summary>The platform's images by index; here blank 16x16 placeholders (the forms use up to 1232).</summary>
        public static ImageList BmpImages
        {
            get
            {
                if (images == null)
                {
                    images = new ImageList { ImageSize = new Size(16, 16) };
                    // The list cuts the strip into its images when first used, so the strip is kept.
                    images.Images.AddStrip(new Bitmap(16 * 1233, 16));
                }
                return images;
            }
        }
    }

    public static class LibAPI
    {
        /// <summary>
        /// Shows the directory records under rootId (LID1 = rootId, or whose type's LID1 = rootId) that
        /// have no records of their own; returns the chosen DataRow (LID, LID1, LNAME, LNAME_2 = the
        /// type's name) or null on cancel.
        /// </summary>
        public static object Select(IWin32Window owner, long rootId)
        {
            IConnection con = DbAPI.GetConnection();
            DbDataAdapter adapter;
            DataTable rows = con.SelectToDataTable(
                "select L.LID, L.LID1, L.LNAME, T.LNAME as LNAME_2 from LIB L left join LIB T on T.LID = L.LID1 " +
                "where (L.LID1 = " + rootId + " or T.LID1 = " + rootId + ") " +
                "and not exists (select 1 from LIB C where C.LID1 = L.LID) order by L.LNAME", out adapter);
            adapter.Dispose();
            using (var form = new Form { Text = Cast.ToString(con.ExecuteScalar("select LNAME from LIB where LID = " + rootId)),
                ClientSize = new Size(300, 260), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill, DataSource = rows, DisplayMember = "LNAME", Name = "list" };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                form.Controls.AddRange(new Control[] { list, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return null;
                return (list.SelectedItem as DataRowView)?.Row;
            }
        }
    }
}
