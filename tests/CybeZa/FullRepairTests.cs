/*
 * Drives algorithms 911730 and 911731 through scripted form steps, then checks the rows left in
 * fix_lines, stock, doc and doc_events. The destination container form is told apart from the
 * plain container form by a panel holding buttons. Dst, Pick and Click build steps aimed only at
 * that form: Pick sets the container value without accepting it, and Click presses a panel button
 * by the start of its caption. Each test passes Ui.Run its steps in the order the forms and
 * messages should appear, copies values seen on the forms into locals, and asserts on them and on
 * the database afterwards.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using Xunit;

public class FullRepairTests : ServerTest
{
    // The destination container form of 911730: the container form with the two buttons.
    static bool IsDst(Form f) { return f is SelContainerForm && f.Controls.OfType<Panel>().Any(p => p.Controls.OfType<Button>().Any()); }

    /// <summary>
    /// The step's Matches is IsDst, and IsDst only accepts a SelContainerForm, so the cast in Act
    /// holds for every form the step is applied to.
    /// </summary>
    static Ui.Step Dst(string name, System.Action<SelContainerForm> act)
    {
        return new Ui.Step { Name = name, Matches = IsDst, Act = f => act((SelContainerForm)f) };
    }

    // Picks a container from the list: the value is set without accepting it.
    static Ui.Step Pick(string code) { return Dst("pick " + code, f => f.tfbtbContainer.Value = code); }

    /// <summary>
    /// Searches the buttons of every panel on the form and presses the first whose caption starts
    /// with text, so a longer caption still matches. First throws when no button matches, which
    /// fails the run at that step.
    /// </summary>
    static Ui.Step Click(string text)
    {
        return Dst("click " + text, f => f.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).First(b => b.Text.StartsWith(text)).PerformClick());
    }

    /// <summary>
    /// Joins each row's values with single spaces, so the row (7001, 521, 0) becomes "7001 521 0".
    /// A DBNull value becomes an empty piece between the spaces.
    /// </summary>
    static string[] Lines(string sql) { return Rows(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray(); }

    [Fact]
    public void FullRepair_RecordsTheQuantityOfTheContainer_AndReturnsTheDocumentToFullRepair()
    {
        // Read from the quantity form before a value is typed, so it holds the description shown
        // for N-0001 at that point.
        string hint = null;
        // Document 7003 is refused with a message naming it, and 7001 is taken. Container N-0001
        // gets 0, which is reported as moved into new containers. Leaving the container form asks
        // whether to return the document to full repair, and Yes is confirmed by a second message.
        Ui.Run("911730",
            Ui.Enter<SelDocForm>("7003"), Ui.Answer("7003"),
            Ui.Enter<SelDocForm>("7001"),
            Ui.Enter<SelContainerForm>("N-0001"),
            Ui.On<SelQuantityForm>(f => hint = f.ShortDescription),
            Ui.Enter<SelQuantityForm>("0"), Ui.Answer("перегружены в новую тару"),
            Ui.Escape<SelContainerForm>(),
            Ui.Answer("возвращен в состояние \"Полный ремонт\"", DialogResult.Yes), Ui.Answer("возвращен в полный ремонт"),
            Ui.Escape<SelDocForm>());
        Assert.Equal("Тара: N-0001<br>Записано: 0", hint);
        // One line only: container 521, the id the data gives N-0001, with quantity 0 under
        // document 7001.
        Assert.Equal(new[] { "7001 521 0" }, Lines("SELECT did, container_id, quantity FROM fix_lines"));
        // Ordered by id, so the sequence of the three procedures is checked, not just which ones
        // ran.
        Assert.Equal(new[] { "7001 DocStartWork", "7001 AcceptPickingAmount", "7001 FixContainerDocumentAction" }, Lines("SELECT did, procedure FROM doc_events ORDER BY id"));
    }

    [Fact]
    public void Reload_ClearsTheContainerOnResult1_AndEndsTheContainerStepOnResult2_TheNextDocumentStartsEmpty()
    {
        // These start as a sentinel instead of null, so the Null assertions below pass only if the
        // steps ran and read a null value.
        object afterResult1 = "not seen", nextDocument = "not seen";
        // On 7002, N-0001 is reloaded with Перегрузка. Place A-02 is refused as having no goods,
        // D-01 is taken, and the destination form comes back with its container cleared. N-0002 is
        // then reloaded to D-03, and Yes to the finish question ends the repair. Document 7001
        // then opens with an empty container, and the run ends through Cancel, No and Escape.
        Ui.Run("911730",
            Ui.Enter<SelDocForm>("7002"),
            Pick("N-0001"), Click("Перегрузка"),
            Ui.Enter<SelStoragePlaceForm>("A-02"), Ui.Answer("нет товаров"),
            Ui.Enter<SelStoragePlaceForm>("D-01"),
            Dst("after result 1", f => afterResult1 = f.tfbtbContainer.Value),
            Pick("N-0002"), Click("Перегрузка"),
            Ui.Enter<SelStoragePlaceForm>("D-03"),
            Ui.Answer("Завершить работу", DialogResult.Yes), Ui.Answer("ремонт завершен"),
            Ui.Enter<SelDocForm>("7001"),
            Dst("next document", f => { nextDocument = f.tfbtbContainer.Value; f.DialogResult = DialogResult.Cancel; }),
            Ui.Answer("Полный ремонт", DialogResult.No),
            Ui.Escape<SelDocForm>());
        Assert.Null(afterResult1);
        Assert.Null(nextDocument);
        // Of containers 511, 512, 521 and 522, only two stock rows remain: one in place 301 and
        // one in place 303.
        Assert.Equal(new[] { "301 521 1 8", "303 522 3 6" }, Lines("SELECT storage_place_id, container_id, goods_id, quantity FROM stock WHERE container_id IN (511, 512, 521, 522) ORDER BY 1"));
        Assert.Equal(new[] { "20203" }, Lines("SELECT dstate FROM doc WHERE did = 7002"));
    }

    [Fact]
    public void Repackaging_NeedsAContainer_AndDoesNothingMoreOnCheckFlag0()
    {
        object kept = null;
        // Пересыпание without a picked container only asks for one. With N-0001 picked it asks
        // about place selection, and after Yes the form still holds N-0001.
        var messages = Ui.Run("911730",
            Ui.Enter<SelDocForm>("7002"),
            Click("Пересыпание"), Ui.Answer("Укажите тару"),
            Pick("N-0001"), Click("Пересыпание"), Ui.Answer("Выполнить выбор мест", DialogResult.Yes),
            Dst("after check", f => kept = f.tfbtbContainer.Value),
            Ui.Escape<SelContainerForm>(), Ui.Answer("Полный ремонт", DialogResult.No),
            Ui.Escape<SelDocForm>());
        Assert.Equal("N-0001", kept);
        // Exactly three messages are expected, one for each Answer step in the run.
        Assert.Equal(3, messages.Count);
        // Only the start of work is logged for 7002, so the check recorded nothing further.
        Assert.Equal(new[] { "7002 DocStartWork" }, Lines("SELECT did, procedure FROM doc_events ORDER BY id"));
    }

    [Fact]
    public void Repackaging_RunsTheVariant_ClearsTheContainerWhenNotFilled_AndEndsTheStepOn20201()
    {
        // Sentinel for the same reason as in the reload test: null must actually be read.
        object afterCancel = "not seen";
        string preset = null;
        // The variant step matches a container form without the button panel. The first time it is
        // cancelled, and the destination form returns with no container. The second time its box
        // text is read before Accept, and 7 is then recorded.
        Ui.Run("911730",
            Ui.Enter<SelDocForm>("7001"),
            Pick("N-0001"), Click("Пересыпание"), Ui.Answer("Выполнить", DialogResult.Yes),
            new Ui.Step { Name = "variant container", Matches = f => f is SelContainerForm && !IsDst(f), Act = f => f.DialogResult = DialogResult.Cancel },
            Dst("after cancel", f => afterCancel = f.tfbtbContainer.Value),
            Pick("N-0001"), Click("Пересыпание"), Ui.Answer("Выполнить", DialogResult.Yes),
            new Ui.Step { Name = "variant container", Matches = f => f is SelContainerForm && !IsDst(f), Act = f => { preset = ((SelContainerForm)f).tfbtbContainer.Box.Text; ((SelContainerForm)f).Accept(); } },
            Ui.Enter<SelQuantityForm>("7"), Ui.Answer("Количество записано"),
            Ui.Escape<SelContainerForm>(),
            Ui.Answer("Полный ремонт", DialogResult.No),
            Ui.Escape<SelDocForm>());
        Assert.Null(afterCancel);
        // The variant's container box was filled in advance with 521, the id of the picked N-0001,
        // not its code.
        Assert.Equal("521", preset);
        // The line is written under document 31 rather than 7001, the document that was opened.
        Assert.Equal(new[] { "31 521 7" }, Lines("SELECT did, container_id, quantity FROM fix_lines"));
    }

    [Fact]
    public void VariantRepackaging_TakesOnlyItsVariantsAndContainers_AndRecordsTheLines()
    {
        // Document 32 and container K-0001 are refused, each with a message naming it. Document 31
        // is taken, and P-0001 and P-0002 get 12.5 and 3.
        Ui.Run("911731",
            Ui.Enter<SelDocForm>("32"), Ui.Answer("32"),
            Ui.Enter<SelDocForm>("31"),
            Ui.Enter<SelContainerForm>("K-0001"), Ui.Answer("K-0001"),
            Ui.Enter<SelContainerForm>("P-0001"),
            Ui.Enter<SelQuantityForm>("12.5"), Ui.Answer("Количество записано"),
            Ui.Enter<SelContainerForm>("P-0002"),
            Ui.Enter<SelQuantityForm>("3"), Ui.Answer("Количество записано"),
            Ui.Escape<SelContainerForm>(),
            Ui.Escape<SelDocForm>());
        // 12.5 shows that the quantity keeps its fraction in fix_lines.
        Assert.Equal(new[] { "31 501 12.5", "31 502 3" }, Lines("SELECT did, container_id, quantity FROM fix_lines ORDER BY id"));
    }
}
