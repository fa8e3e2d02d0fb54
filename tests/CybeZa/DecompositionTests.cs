using System.Data;
using System.Linq;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using Xunit;

/// <summary>911710: decomposition of a source container into subdivisions (on its base 911706).</summary>
public class DecompositionTests : ServerTest
{
    private const string ReuseQuestion = "едно подразделение";

    private static string[] Lines()
    {
        return Rows("SELECT coalesce(c.code, 'new') || ' ' || sp.barcode || ' ' || l.quantity FROM decomposition_lines l"
            + " LEFT JOIN containers c ON c.container_id = l.container_id JOIN storage_places sp ON sp.storage_place_id = l.storage_place_id ORDER BY l.id")
            .Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
    }

    [Fact]
    public void Decomposition_WritesLinesIntoTheContainer_UntilTheSourceIsUsedUp()
    {
        // K-0001 holds 12 of sugar. The first place of a container asks no reuse question; a
        // quantity above the balance is refused and typed again. From the second place on the
        // question is asked: Cancel ends the pass without a line, Yes writes the rest.
        var messages = Ui.Run("911710",
            Ui.Enter<SelContainerForm>("K-0001"),
            Ui.Enter<SelQuantityForm>("12"),
            Ui.Enter<SelContainerForm>("K-7101"),
            Ui.Enter<SelStoragePlaceForm>("A-01"),
            Ui.Enter<SelQuantityForm>("13"),
            Ui.Answer("больше допустимого"),
            Ui.Enter<SelQuantityForm>("5"),
            Ui.Enter<SelStoragePlaceForm>("A-02"),
            Ui.Answer(ReuseQuestion, DialogResult.Cancel),
            Ui.Enter<SelStoragePlaceForm>("A-02"),
            Ui.Answer(ReuseQuestion, DialogResult.Yes),
            Ui.Escape<SelContainerForm>());
        Assert.Equal("Количество больше допустимого: 12", messages[0]);
        Assert.Equal(new[] { "K-7101 A-01 5", "K-7101 A-02 7" }, Lines());
        Assert.Equal("Разложение K-0001", Rows("SELECT reason_name FROM decomposition_lines ORDER BY id").Rows[0][0]);
    }

    [Fact]
    public void ReuseQuestion_NoLeavesTheLinesForNewSubdivisions_YesWritesTheRestAsOneLine()
    {
        // P-0002 holds 40 of salt. No at the first container's second place: that line waits for
        // a new subdivision; leaving the place form goes back to the containers; Yes at the second
        // one's second place takes the rest.
        Ui.Run("911710",
            Ui.Enter<SelContainerForm>("P-0002"),
            Ui.Enter<SelQuantityForm>("40"),
            Ui.Enter<SelContainerForm>("K-7101"),
            Ui.Enter<SelStoragePlaceForm>("A-01"),
            Ui.Enter<SelQuantityForm>("15"),
            Ui.Enter<SelStoragePlaceForm>("A-02"),
            Ui.Answer(ReuseQuestion, DialogResult.No),
            Ui.Enter<SelQuantityForm>("10"),
            Ui.Escape<SelStoragePlaceForm>(),
            Ui.Enter<SelContainerForm>("K-7102"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.Enter<SelQuantityForm>("5"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.Answer(ReuseQuestion, DialogResult.Yes),
            Ui.Escape<SelContainerForm>());
        Assert.Equal(new[] { "K-7101 A-01 15", "new A-02 10", "K-7102 B-01 5", "K-7102 B-01 10" }, Lines());
    }
}
