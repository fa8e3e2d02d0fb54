/*
 * Lets a user build an XML settings file for the weather module through a modal dialog. Run calls
 * BuildConfiguration, shows FormFileCreator and returns null. In the form, the user picks a
 * weather service from library 31500, which enables picking a geo concept from library 5000; the
 * place code is then looked up in NAB for that pair. The ErrorProvider is the shared validation
 * state: handlers set or clear errors on the two buttons and the CSV path, and btnCreate_Click
 * refuses to save while any remains. CreateFile then writes the chosen codes under a configuration
 * root.
 */
namespace Selrilio.Weather {
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using SelrilioFW;
    using Selrilio.Data;
    using Selrilio.Forms;
    using Selrilio.Sys;

    public class SettingsFileCreator : SelrilioAlgorithm {
        public override void Configure() {
        }

        public override void Initialization() {
        }

        /// <summary>
        /// The form writes its own file, so nothing is handed back to the caller; the using block
        /// disposes the dialog once it closes.
        /// </summary>
        public override Parameter[] Run(params Parameter[] parameters) {
            BuildConfiguration();
            using (FormFileCreator form = new FormFileCreator()) {
                form.ShowDialog();
            }
            return null;
        }
    }

    internal partial class FormFileCreator : FormBase {
        public FormFileCreator() {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the buttons; the ImageIndex values
            // set there index into this shared list.
            btnMeteoSvc.ImageList = btnGeolocation.ImageList = ImageAPI.BmpImages;
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.SetIconAlignment(btnMeteoSvc, ErrorIconAlignment.MiddleLeft);
            errorProvider.SetIconAlignment(btnGeolocation, ErrorIconAlignment.MiddleLeft);
            errorProvider.SetIconAlignment(editCsvPath, ErrorIconAlignment.MiddleLeft);

        }

        #region Private helpers

        /// <summary>
        /// serviceId and location are always written, and btnCreate_Click has already checked both
        /// are set; kladr is added only when typed, and csv only when the box is checked and a path
        /// is present, e.g. checked with an empty path gives no csv element.
        /// </summary>
        private void CreateFile(string fileName) {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = true;
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(fileName, settings)) {
                writer.WriteStartDocument();
                writer.WriteStartElement("configuration");

                // Параметры подключения
                if (checkBoxUseCurDB.Checked) {
                    writer.WriteElementString("connectionString", "");
                }

                writer.WriteElementString("serviceId", editMeteoCode.Text);
                writer.WriteElementString("location", editPlaceCode.Text);

                if (!string.IsNullOrEmpty(editKladr.Text)) {
                    writer.WriteElementString("kladr", editKladr.Text);
                }

                if (checkBoxCsv.Checked && !string.IsNullOrEmpty(editCsvPath.Text)) {
                    writer.WriteElementString("csv", editCsvPath.Text);
                }
                
                writer.WriteEndElement(); // configuration
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Cancelling the dialog keeps the previous path, and the path's error mark is cleared
        /// whichever button was pressed.
        /// </summary>
        private void SelectCSV() {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.Filter = "Файлы CSV (*.csv)|*.csv";
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    editCsvPath.Text = dialog.FileName;
                }
            }
         
            errorProvider.SetError(editCsvPath, null);
        }

        /// <summary>
        /// Keeps a place code from staying paired with a rejected concept or with a service other
        /// than the one it was looked up for.
        /// </summary>
        private void ResetGeolocation() {
            btnGeolocation.Text = "--Выберите--";
            btnGeolocation.Tag = null;
            editPlaceCode.Text = null;
        }

        private void ShowError(Exception ex) {
            MessageBox.Show(this, ex.Message, "Ошибка " + ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ShowError(string error) {
            MessageBox.Show(this, error, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region EventsHandlers
 
        /// <summary>
        /// Missing codes are marked first, then the three error slots are read in a fixed order so
        /// only the first problem is shown: service, place, CSV path.
        /// </summary>
        private void btnCreate_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(editMeteoCode.Text)) {
                errorProvider.SetError(btnMeteoSvc, "Не указан источник информации о погоде");
            }

            if (string.IsNullOrEmpty(editPlaceCode.Text)) {
                errorProvider.SetError(btnGeolocation, "Не указан код населенного пункта");
            }

            // Проверяем наличие ошибок
            string error = errorProvider.GetError(btnMeteoSvc);
            if (!string.IsNullOrEmpty(error)) {
                ShowError(error);
                return; 
            }

            error = errorProvider.GetError(btnGeolocation);
            if (!string.IsNullOrEmpty(error)) {
                ShowError(error); 
                return; 
            }

            // The CSV error is not recomputed here; it is whatever editCsvPath_Validated or
            // SelectCSV last left.
            error = errorProvider.GetError(editCsvPath);
            if (!string.IsNullOrEmpty(error)) {
                ShowError(error);
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog()) {
                dialog.Filter = "Файлы XML (*.xml)|*.xml";
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    CreateFile(dialog.FileName);
                    // Setting DialogResult closes the modal form; cancelling the save dialog
                    // leaves the form open for further edits.
                    DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// If the library row is missing, the service button is disabled with its error kept set,
        /// so every Create click stops at the first check; a query exception only shows a message
        /// and leaves the button enabled.
        /// </summary>
        private void FormFileCreator_Load(object sender, EventArgs e) {
            try {
                // Проверяем, что есть справочник "Источники информации о погоде"
                object libId = DbAPI.GetConnection().ExecuteScalar("select LID from LIB where LID=31500");
                if (DbAPI.IsNull(libId)) {
                    btnMeteoSvc.Enabled = false;
                    errorProvider.SetError(btnMeteoSvc, "Не найден справочник 'Источники информации о погоде'");
                }
            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void editCsvPath_DoubleClick(object sender, EventArgs e) {
            SelectCSV();
        }

        private void btnBrowseCsv_Click(object sender, EventArgs e) {
            SelectCSV();
        }

        private void checkBoxCsv_CheckedChanged(object sender, EventArgs e) {
            // Re-running validation makes unchecking clear any path error, because the field is
            // then disabled.
            editCsvPath.Enabled = btnBrowseCsv.Enabled = checkBoxCsv.Checked;
            editCsvPath_Validated(editCsvPath, EventArgs.Empty);
        }

        private void btnMeteoSvc_Click(object sender, EventArgs e) {
            try {
                // When the selection does not come back as a DataRow, the form is left unchanged.
                System.Data.DataRow dataRow = LibAPI.Select(this, 31500L) as System.Data.DataRow;
                if (dataRow != null) {
                    btnMeteoSvc.Text = Cast.ToString(dataRow["LNAME"]);
                    long id = Cast.ToInt64(dataRow["LID"]);
                    btnMeteoSvc.Tag = id;

                    editMeteoCode.Text = id.ToString();
                    errorProvider.SetError(btnMeteoSvc, null);
                    btnGeolocation.Enabled = true;
                    // The place code is looked up by service id, so a new service invalidates any
                    // earlier geo choice.
                    ResetGeolocation();
                }
            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void btnGeolocation_Click(object sender, EventArgs e) {
            // Cleared up front so a cancelled pick leaves no stale error; each failure below sets
            // its own message.
            errorProvider.SetError(btnGeolocation, null);
            try {
                System.Data.DataRow dataRow = LibAPI.Select(this, 5000L) as System.Data.DataRow;
                if (dataRow != null) {
                    long id = Cast.ToInt64(dataRow["LID"]);
                    long typeId = Cast.ToInt64(dataRow["LID1"]);
                    // Types 5101 and 5103 to 5106 are rejected; 5102, 5100 or 5107 pass on to the
                    // lookup.
                    if (typeId >= 5101 && typeId <= 5106 && typeId != 5102) {
                        string typeName = Cast.ToString(dataRow["LNAME_2"]);
                        errorProvider.SetError(btnGeolocation, typeName + ":  неподходящий тип геопонятия");
                        ResetGeolocation();
                        return;
                    }

                    IConnection connection = DbAPI.GetConnection();
                    string sql = "select first 1 N.NTEXT1 from NAB N where N.NCONCEPT = 86031500 and " +
                      "  N.NIDLIB = @IDM and   N.NID1 = @IDG";
                    // btnMeteoSvc.Tag holds the service id set in btnMeteoSvc_Click, and this
                    // button is enabled only after that succeeds; "first 1" keeps one row when
                    // several match.
                    object cityCode = connection.ExecuteScalar(sql, new Parameter("@IDM", btnMeteoSvc.Tag), new Parameter("@IDG", id));
                    // The as-cast yields null for any non-string result, such as a database null,
                    // so those are rejected like an empty code.
                    if (string.IsNullOrEmpty(cityCode as string)) {
                        errorProvider.SetError(btnGeolocation, "Для выбранного геопонятия не указан населенного пункта");
                        ResetGeolocation();
                        return;
                    }

                    btnGeolocation.Text = Cast.ToString(dataRow["LNAME"]);
                    btnGeolocation.Tag = id;
                    editPlaceCode.Text = Cast.ToString(cityCode);
                    errorProvider.SetError(btnGeolocation, null);
                }
            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

	    private void editCsvPath_Validated(object sender, EventArgs e) {
            // The existence check runs only for an enabled, non-empty field; otherwise the error
            // is cleared, e.g. unchecking the box removes a stale "not found" that would block
            // creation.
            if (editCsvPath.Enabled && editCsvPath.Text != string.Empty) {
                string error = File.Exists(editCsvPath.Text) ? null : "Файл не найден";
                errorProvider.SetError(editCsvPath, error);
            }
            else {
                errorProvider.SetError(editCsvPath, null);
            }
        }

        #endregion
    }
}
