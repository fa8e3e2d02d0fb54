/*
 * Runs the moving (911724), receiving (911734) and reference file (911716) algorithms through
 * scripted form steps. It checks the rows written to move_confirm, doc, doc_events, idoc_places,
 * containers and CustomerReferenceFile. Lines turns query rows into space-joined strings, and
 * Click presses a button of the document form by its exact caption. Some tests copy values from
 * open forms into locals during the run and assert on them afterwards. The last test only checks
 * that starting 911722 throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using Xunit;

public class MovingReceivingAndReferenceFileTests : ServerTest
{
    static string[] Lines(string sql)
    {
        return Rows(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray();
    }

    static Ui.Step Click(string text)
    {
        // Single needs exactly one direct button of the document form with this caption: a missing
        // or repeated caption throws. Buttons nested inside panels are not searched.
        return Ui.On<SelDocForm>(f => f.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick(), "click " + text);
    }

    [Fact]
    public void Moving911724_RecordsTheLines_ARefusedLineKeepsTheQuantityForm_YesFinishes()
    {
        // On 7241 at place B-01, 25 for P-0001 is refused with the 20 still to move, and the
        // quantity form stays open for 20. K-0001 then gets 12. Leaving the container and place
        // forms asks whether to finish, and Yes reports two lines.
        Ui.Run("911724",
            Ui.Enter<SelDocForm>("7241"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.Enter<SelContainerForm>("P-0001"),
            Ui.Enter<SelQuantityForm>("25"),
            Ui.Answer("Осталось переместить 20"),
            Ui.Enter<SelQuantityForm>("20"),
            Ui.Enter<SelContainerForm>("K-0001"),
            Ui.Enter<SelQuantityForm>("12"),
            Ui.Escape<SelContainerForm>(),
            Ui.Escape<SelStoragePlaceForm>(),
            Ui.Answer("Завершить", DialogResult.Yes),
            Ui.Answer("ПЕР-7241 завершен, строк: 2"),
            Ui.Escape<SelDocForm>());
        // Containers 501 and 503 (P-0001 and K-0001 here), both recorded for user 1.
        Assert.Equal(new[] { "7241 501 20 1", "7241 503 12 1" }, Lines("SELECT did, container_id, quantity, user_id FROM move_confirm ORDER BY id"));
        // The document is in state 2 after finishing, while the No answer in the next test leaves
        // 1.
        Assert.Equal(new[] { "2" }, Lines("SELECT dstate FROM doc WHERE did = 7241"));
        Assert.Equal(new[] { "DocStartWork", "sp_ProcessDocEndWork" }, Lines("SELECT procedure FROM doc_events WHERE did = 7241 ORDER BY id"));
    }

    [Fact]
    public void Moving911724_NoAtTheFinishQuestion_LeavesTheDocumentOpen()
    {
        object shown = null;
        // After No, the document form comes back still holding 7242. The step reads that value and
        // closes the form with Cancel so the run can end.
        Ui.Run("911724",
            Ui.Enter<SelDocForm>("7242"),
            Ui.Enter<SelStoragePlaceForm>("A-02"),
            Ui.Escape<SelContainerForm>(),
            Ui.Escape<SelStoragePlaceForm>(),
            Ui.Answer("Завершить", DialogResult.No),
            Ui.On<SelDocForm>(f => { shown = f.tfbtbDocId.Value; f.DialogResult = DialogResult.Cancel; }));
        Assert.Equal("7242", shown);
        // The state is unchanged and no end-of-work event is logged.
        Assert.Equal(new[] { "1" }, Lines("SELECT dstate FROM doc WHERE did = 7242"));
        Assert.Equal(new[] { "DocStartWork" }, Lines("SELECT procedure FROM doc_events WHERE did = 7242"));
    }

    [Fact]
    public void Receiving911734_AcceptsContainersIntoPlaces_AndRefusesAPlaceOfAnotherWarehouse()
    {
        // Leaving the first place form goes back to the container form without recording anything.
        // C-01 is refused as belonging to another warehouse, and B-01 is taken. K-0001 then goes
        // to B-01 as well.
        Ui.Run("911734",
            Ui.Enter<SelDocForm>("7342"),
            Ui.Enter<SelContainerForm>("P-0001"),
            Ui.Escape<SelStoragePlaceForm>(),
            Ui.Enter<SelContainerForm>("P-0001"),
            Ui.Enter<SelStoragePlaceForm>("C-01"),
            Ui.Answer("не с этого склада"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.Enter<SelContainerForm>("K-0001"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.Escape<SelContainerForm>(),
            Ui.Escape<SelDocForm>());
        // Place 103 is B-01, as the placement tests show. It is written both to the document's
        // place rows and to the containers themselves.
        Assert.Equal(new[] { "501 103", "503 103" }, Lines("SELECT container_id, storage_place_id FROM idoc_places WHERE did = 7342 ORDER BY id"));
        Assert.Equal(new[] { "501 103", "503 103" }, Lines("SELECT container_id, storage_place_id FROM containers WHERE container_id IN (501, 503) ORDER BY 1"));
        Assert.Equal(new[] { "DocStartWork" }, Lines("SELECT procedure FROM doc_events WHERE did = 7342"));
    }

    [Fact]
    public void Receiving911734_APickedDocumentShowsItsHints_StatusZeroClearsThem()
    {
        var hints = new List<string>();
        // Reads the hint of the single open document form while a container form is showing, so
        // each entry is what that form displays for the current document.
        Action<SelContainerForm> read = f => hints.Add(Application.OpenForms.OfType<SelDocForm>().Single().ShortDescription);
        // 7341 is chosen through the button inside tfbtbDocId's panel. The next step matches the
        // form holding a DBDataGrid and closes it with OK, and Accept then confirms the document.
        // Typing 7342 afterwards gives the second reading.
        Ui.Run("911734",
            Ui.On<SelDocForm>(f => f.tfbtbDocId.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single().PerformClick(), "list"),
            new Ui.Step { Name = "pick 7341", Matches = f => f.Controls.OfType<CybeZa.Controls.DBDataGrid>().Any(), Act = f => f.DialogResult = DialogResult.OK },
            Ui.On<SelDocForm>(f => f.Accept()),
            Ui.On(read),
            Ui.Escape<SelContainerForm>(),
            Ui.Enter<SelDocForm>("7342"),
            Ui.On(read),
            Ui.Escape<SelContainerForm>(),
            Ui.Escape<SelDocForm>());
        // The second hint is null, not an empty string.
        Assert.Equal(new[] { "Принято тар: 1", null }, hints);
    }

    [Fact]
    public void ReferenceFiles911716_UpdatesTheFlags_AndShowsTheNonMatchedFiles()
    {
        // Проверить first lists stock.xml, and 9 is refused with its number in quotes. After 3 is
        // chosen, Обновить reports stock.xml; after 1, it reports price.xml. A final check reports
        // that the files are matched.
        var messages = Ui.Run("911716",
            Click("Проверить"),
            Ui.Answer("stock.xml"),
            Ui.Enter<SelDocForm>("9"),
            Ui.Answer("«9»"),
            Ui.Enter<SelDocForm>("3"),
            Click("Обновить"),
            Ui.Answer("stock.xml"),
            Ui.Enter<SelDocForm>("1"),
            Click("Обновить"),
            Ui.Answer("price.xml"),
            Click("Проверить"),
            Ui.Answer("сопоставлены"),
            Ui.Escape<SelDocForm>());
        // The first message is a heading followed by one id: name line for each updated file that
        // has no match.
        Assert.Equal("Обновлённые файлы без сопоставления:\n3: stock.xml", messages[0]);
        // Names are double-quoted because the table and columns are mixed case. Detected prints as
        // True.
        Assert.Equal(new[] { "1 7 True", "3 6 True" }, Lines("SELECT \"Id\", \"CCRefId\", \"Detected\" FROM \"CustomerReferenceFile\" WHERE \"Id\" IN (1, 3) ORDER BY 1"));
    }

    [Fact]
    public void Algorithm911722_FailsAtTheDocumentForm()
    {
        // No Ui steps are given, because the exception comes out of Program.Run itself.
        Assert.Throws<NotSupportedException>(() => Program.Run("911722"));
    }
}
