/*
 * Checks the place and container pickers, which answer a scanned code with the goods it holds, and
 * the inventory import and export, which log procedures in doc_events. Each test gives Ui.Run its
 * form steps, then asserts on the returned messages or the logged events. The last test only
 * starts 911717 through Program.Run and passes if nothing throws.
 */
using System.Linq;
using CybeZa.AppliedForms;
using Xunit;

public class PickerAndInventoryTests : ServerTest
{
    [Fact]
    public void StoragePlacePicker_ShowsTheGoodsOfAPlace_AndRefusesAnUnknownOne()
    {
        var messages = Ui.Run("911701",
            Ui.Enter<SelStoragePlaceForm>("A-01"),
            Ui.Answer("Мука"),
            Ui.Enter<SelStoragePlaceForm>("Z-99"),
            Ui.Answer("Z-99"),
            Ui.Escape<SelStoragePlaceForm>());
        // One "name: quantity" line per good, joined by newlines.
        Assert.Equal("Мука пшеничная 50 кг: 20\nСахар 50 кг: 17\nСоль 25 кг: 3", messages[0]);
    }

    [Fact]
    public void ContainerPicker_ShowsTheGoodsOfAContainer()
    {
        var messages = Ui.Run("911702",
            Ui.Enter<SelContainerForm>("P-0002"),
            Ui.Answer("Соль"),
            Ui.Escape<SelContainerForm>());
        Assert.Equal("Соль 25 кг: 40", messages[0]);
    }

    [Fact]
    public void InventoryImport_AcceptsOnlyListedDocuments_AndRecordsTheExportStart()
    {
        // 6O01 has a letter O where 6001 has a zero. It is refused, and so is the unlisted 6003.
        Ui.Run("911703",
            Ui.Enter<ImportDocForm>("6O01"),
            Ui.Answer("6O01"),
            Ui.Enter<ImportDocForm>("6003"),
            Ui.Answer("6003"),
            Ui.Enter<ImportDocForm>("6001"),
            Ui.Answer("подготовлен к выгрузке"),
            Ui.Escape<ImportDocForm>());
        var events = Rows("SELECT did, procedure FROM doc_events").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + " " + r[1]);
        // Only 6001 logs an event, so the refused codes wrote nothing.
        Assert.Equal(new[] { "6001 TSD_A_6802_BEFORE_EXPORT" }, events);
    }

    [Fact]
    public void InventoryExport_RunsBeforeAndAfterImport()
    {
        Ui.Run("911705",
            Ui.Enter<ExportDocForm>("6004"),
            Ui.Answer("6004"),
            Ui.Enter<ExportDocForm>("6002"),
            Ui.Answer("подготовлен к загрузке"),
            Ui.Answer("загружен с терминала"),
            Ui.Escape<ExportDocForm>());
        var events = Rows("SELECT did, procedure FROM doc_events ORDER BY id").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + " " + r[1]);
        // The before-import event precedes the after-import one, both for 6002.
        Assert.Equal(new[] { "6002 TSD_A_6802_BEFORE_IMPORT", "6002 TSD_A_6802_AFTER_IMPORT" }, events);
    }

    [Fact]
    public void Algorithm911717_IsCreatedAndRunByTheHost()
    {
        Program.Run("911717");
    }
}
