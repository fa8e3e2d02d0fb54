// The platform jobs (XadmTools and Weather), started as the host starts them, on a fresh base.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraEditors;
using Selrilio.Data;
using Xunit;
using static SelrilioTests.Ui;

namespace SelrilioTests
{
    public class SelrilioJobsTests
    {
        /// <summary>
        /// Runs once, before any test here opens a connection, so SELRILIO_DB already names this
        /// process's own base when DbAPI first reads it.
        /// </summary>
        static SelrilioJobsTests()
        {
            // A new base for this test process; the bases of test processes that have ended are removed.
            string dir = Path.Combine(Path.GetTempPath(), "selrilio-tests");
            Directory.CreateDirectory(dir);
            // A file is kept only if its name is "<id>.fdb" for a running process; e.g. 4242.fdb
            // stays while process 4242 lives, and every other file in the folder is deleted.
            var live = new HashSet<string>(Process.GetProcesses().Select(p => p.Id + ".fdb"));
            foreach (string old in Directory.GetFiles(dir).Where(f => !live.Contains(Path.GetFileName(f))))
                File.Delete(old);
            string db = Path.Combine(dir, Process.GetCurrentProcess().Id + ".fdb");
            // Clears a file left by an ended process that had the same id, so this run does not
            // reuse its data.
            File.Delete(db);
            Environment.SetEnvironmentVariable("SELRILIO_DB", db);
        }

        /// <summary>
        /// Used for counts and also for updates (see the configuration test); a null scalar becomes
        /// 0 through Convert.ToInt32.
        /// </summary>
        private static int Sql(string sql) => Convert.ToInt32(DbAPI.GetConnection().ExecuteScalar(sql));

        /// <summary>
        /// Counts only the newest pack (highest IDPACK) of the main configuration, with PROPNAME
        /// matched by prefix through Firebird's "starting", so earlier packs in the shared base do
        /// not add to the count.
        /// </summary>
        private static int LastPackRows(string name) => Sql("select count(*) from XADMVIEW where IDPACK = " +
            "(select max(IDPACK) from XADMVIEW) and NAMECFG = 'Основная конфигурация' and PROPNAME starting '" + name + "'");

        // The find window 86032401 was opened (and is closed here).
        private static void AssertFindOpened()
        {
            // Checks the title with its number, as the find window is expected to open after the
            // job, whatever was answered.
            Form find = Open(f => f.Text == "Поиск 86032401");
            Assert.NotNull(find);
            find.Close();
        }

        // Runs a job answering Yes, noting each position of the progress bar.
        private static List<string> Export(string job, List<int> progress) => Drive(job, Answer("Yes"), Fast,
            On("FormProgressBar", f => f.Controls.OfType<ProgressBarControl>().Single().Invalidated +=
                (s, e) => progress.Add(((ProgressBarControl)s).Position)),
            Answer("OK"));

        [Fact]
        public void AlgorithmDocStateAlg_SavesAlgorithmsIn5PercentSteps()
        {
            // Answering No must leave XADMVIEW unchanged; the count is taken first because other
            // tests add packs to the same base.
            int rows = Sql("select count(*) from XADMVIEW");
            Drive("AlgorithmDocStateAlg", Answer("No"));
            Assert.Equal(rows, Sql("select count(*) from XADMVIEW"));
            AssertFindOpened();

            var progress = new List<int>();
            // shown[0] is the Yes question and shown[1] is the closing OK message that reports the
            // saved count.
            List<string> shown = Export("AlgorithmDocStateAlg", progress);
            Assert.StartsWith("Сохранено записей: 120", shown[1]);
            Assert.Equal(120, LastPackRows("Алгоритм"));
            Assert.Equal(100, progress.Last());
            // Distinct drops repeated positions, since a repaint at the same position also raises
            // Invalidated.
            Assert.Equal(23, progress.Distinct().Count(p => p > 10 && p < 100));   // every 5 of 120 rows, then 100
            AssertFindOpened();
        }

        [Fact]
        public void AlgorithmDocStateProp_SavesFewerThan90PropertiesWithoutSteps()
        {
            var progress = new List<int>();
            List<string> shown = Export("AlgorithmDocStateProp", progress);
            Assert.StartsWith("Сохранено записей: 40", shown[1]);
            Assert.Equal(40, LastPackRows("Реквизит"));
            // With 40 properties only the start (10) and the end (100) appear, with no steps
            // between.
            Assert.Equal(new[] { 10, 100 }, progress.Distinct());
            AssertFindOpened();
        }

        [Fact]
        public void CollectFailure_ShowsItsMessageAndSavesNothing()
        {
            int rows = Sql("select count(*) from XADMVIEW");
            // Making no configuration current makes the collection fail; the finally restores ID
            // 1, so later tests in the same base still find a current one if an assertion throws.
            Sql("update CFG set ISCURRENT = 0");
            try
            {
                List<string> shown = Drive("AlgorithmDocStateProp", Answer("Yes"), Answer("OK"));
                Assert.Equal("Не выбрана текущая конфигурация", shown[1]);
            }
            finally { Sql("update CFG set ISCURRENT = 1 where ID = 1"); }
            Assert.Equal(rows, Sql("select count(*) from XADMVIEW"));
            AssertFindOpened();
        }

        /// <summary>
        /// An empty string means the provider holds no error for that control.
        /// </summary>
        private static string Error(Form form, string control) =>
            Field<ErrorProvider>(form, "errorProvider").GetError(Field<Control>(form, control));

        [Fact]
        public void SettingsFileCreator_WritesSettingsFile()
        {
            // A Guid in the name keeps repeated runs from reading each other's files.
            string file = Path.Combine(Path.GetTempPath(), "selrilio-weather-" + Guid.NewGuid() + ".xml");
            string csv = Path.ChangeExtension(file, ".csv");
            // The CSV must exist, since a missing path is refused with "Файл не найден".
            File.WriteAllText(csv, "date;t\n");
            Drive("SettingsFileCreator",
                Click("FormFileCreator", "--Выберите--"), Pick("Гидрометцентр России"),
                Click("FormFileCreator", "--Выберите--"), Pick("Москва"),
                On("FormFileCreator", f => Field<TextBox>(f, "editKladr").Text = "7700000000000"),
                On("FormFileCreator", f => { Field<CheckBox>(f, "checkBoxCsv").Checked = true; Field<TextBox>(f, "editCsvPath").Text = csv; }),
                Click("FormFileCreator", "Создать файл настроек"), SaveAs(file));
            XElement xml = XElement.Load(file);
            // The service and location codes are those the form writes for the two picks.
            Assert.Equal("31501", (string)xml.Element("serviceId"));
            Assert.Equal("27612", (string)xml.Element("location"));
            Assert.Equal("7700000000000", (string)xml.Element("kladr"));
            Assert.Equal(csv, (string)xml.Element("csv"));
            File.Delete(file);
            File.Delete(csv);
        }

        [Fact]
        public void SettingsFileCreator_RefusesLocalityTypeMissingCodeAndMissingCsv_UntilCsvIsOff()
        {
            string file = Path.Combine(Path.GetTempPath(), "selrilio-weather-" + Guid.NewGuid() + ".xml");
            var errors = new List<string>();
            // Records the geolocation error and the place code after each pick; an empty code
            // shows that the pick was not taken.
            Action<Form> note = f => errors.Add(Error(f, "btnGeolocation") + "|" + Field<TextBox>(f, "editPlaceCode").Text);
            Action<Form> csvPath(string path) => f =>
            {
                Field<CheckBox>(f, "checkBoxCsv").Checked = true;
                var edit = Field<TextBox>(f, "editCsvPath");
                edit.Text = path;
                edit.Focus();
                Field<Button>(f, "btnCreate").Focus();   // leaving the field validates it
            };
            // Create is refused three times: with no source chosen, after a pick that gives no
            // place code (Тверь), and with a missing CSV file. Россия is refused as the wrong
            // type, Снегири is accepted, and unchecking the CSV lets the save go through.
            List<string> shown = Drive("SettingsFileCreator",
                Click("FormFileCreator", "Создать файл настроек"), Answer("OK"),
                Click("FormFileCreator", "--Выберите--"), Pick("Гидрометцентр России"),
                Click("FormFileCreator", "--Выберите--"), Pick("Россия"), On("FormFileCreator", note),
                Click("FormFileCreator", "--Выберите--"), Pick("Тверь"), On("FormFileCreator", note),
                Click("FormFileCreator", "Создать файл настроек"), Answer("OK"),
                Click("FormFileCreator", "--Выберите--"), Pick("Снегири"),
                On("FormFileCreator", csvPath(file + ".missing.csv")),
                Click("FormFileCreator", "Создать файл настроек"), Answer("OK"),
                On("FormFileCreator", f => Field<CheckBox>(f, "checkBoxCsv").Checked = false),
                Click("FormFileCreator", "Создать файл настроек"), SaveAs(file));
            // Shown holds only the message boxes answered, in order; the file dialog is not a
            // message box.
            Assert.Equal(new[] { "Не указан источник информации о погоде", "Не указан код населенного пункта", "Файл не найден" }, shown);
            Assert.Equal(new[] { "Страна:  неподходящий тип геопонятия|", "Для выбранного геопонятия не указан населенного пункта|" }, errors);
            XElement xml = XElement.Load(file);
            Assert.Equal("27511", (string)xml.Element("location"));
            // CSV was switched off and no KLADR was typed, so neither element is written.
            Assert.Null(xml.Element("csv"));
            Assert.Null(xml.Element("kladr"));
            File.Delete(file);
        }
    }
}
