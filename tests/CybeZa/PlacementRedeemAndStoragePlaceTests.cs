/*
 * Runs the placement (911709), cancel-redeem (911714) and storage place (911732) algorithms, then
 * checks what they write and show. Private reads controls the forms keep in non-public fields.
 * Send fills the three boxes of the 911714 form and invokes ProcessCmdKey with Enter, as a key
 * press would. One test sets CYBEZA_WAREHOUSE_ID for its run and clears it in finally, so later
 * tests find it unset.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using CybeZa.DynamicLoading911714;
using CybeZa.DynamicLoading911732;
using Xunit;

public class PlacementRedeemAndStoragePlaceTests : ServerTest
{
    static string[] Lines(string sql)
    {
        return Rows(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray();
    }

    /// <summary>
    /// Walks from the runtime type up through each base type, because GetField with these flags
    /// does not return private fields declared on a base class. The first match wins, and
    /// MissingFieldException is thrown when no type declares the name.
    /// </summary>
    static T Private<T>(object owner, string name)
    {
        for (var type = owner.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) return (T)field.GetValue(owner);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>Fills the three fields of 911714 and presses the key as the terminal does.</summary>
    static void Send(MainForm form, string manufacturer, string spare, string imei)
    {
        Private<TextBox>(form, "tbManufacturer").Text = manufacturer;
        Private<TextBox>(form, "tbSpare").Text = spare;
        Private<TextBox>(form, "tbIMEI").Text = imei;
        // The default Message only fills ProcessCmdKey's ref parameter; Keys.Enter is the key it
        // is asked to handle.
        var message = new Message();
        // ProcessCmdKey is non-public, so it is looked up on CybeZa.Core.Form and invoked on the
        // given MainForm.
        typeof(CybeZa.Core.Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { message, Keys.Enter });
    }

    [Fact]
    public void Placement_PlacesPallets_AndKeepsTheLocationFormOnARefusal()
    {
        string description = null, palletAfter = null;
        // P-9999 is refused as unknown, and K-0001 as not processed. P-0001's place form shows its
        // description. A-02 is refused for having no open cells while the place form stays open,
        // and B-01 places P-0001. P-0002 then goes to A-01.
        Ui.Run("911709",
            Ui.Enter<SelContainerForm>("P-9999"),
            Ui.Answer("P-9999"),
            Ui.Enter<SelContainerForm>("K-0001"),
            Ui.Answer("K-0001 не обрабатывается"),
            Ui.Enter<SelContainerForm>("P-0001"),
            Ui.On<SelStoragePlaceForm>(f => description = f.ShortDescription),
            Ui.Enter<SelStoragePlaceForm>("A-02"),
            Ui.Answer("В месте A-02 нет открытых ячеек"),
            Ui.Enter<SelStoragePlaceForm>("B-01"),
            Ui.On<SelContainerForm>(f => palletAfter = f.tfbtbContainer.Box.Text),
            Ui.Enter<SelContainerForm>("P-0002"),
            Ui.Enter<SelStoragePlaceForm>("A-01"),
            Ui.Escape<SelContainerForm>());
        // Three values joined with <br>.
        Assert.Equal("0003d5cf<br>0003d5bf<br>0003d6d0", description);
        // The pallet box is empty again after a placement, not left holding P-0001.
        Assert.Equal("", palletAfter);
        // Each placement stores the place barcode alongside its id.
        Assert.Equal(new[] { "1 1 501 103 B-01", "1 1 502 101 A-01" },
            Lines("SELECT warehouse_id, user_id, container_id, storage_place_id, barcode FROM placements ORDER BY id"));
        Assert.Equal(new[] { "501 103", "502 101" }, Lines("SELECT container_id, storage_place_id FROM containers WHERE container_id IN (501, 502) ORDER BY 1"));
    }

    [Fact]
    public void Placement_RefusedInAWarehouseThatProcessesNoPallets()
    {
        // Set before Ui.Run so that the run sees warehouse 2. Its only step answers the refusal.
        Environment.SetEnvironmentVariable("CYBEZA_WAREHOUSE_ID", "2");
        try { Ui.Run("911709", Ui.Answer("000420d1")); }
        finally { Environment.SetEnvironmentVariable("CYBEZA_WAREHOUSE_ID", null); }
        // The refusal wrote no placement.
        Assert.Empty(Lines("SELECT * FROM placements"));
    }

    [Fact]
    public void CancelRedeem_RecordsOrders_SilentlyWithoutBit1_AndShowsTheServersRefusal()
    {
        string[] fieldsAfter = null;
        // Empty fields are refused with a message. Samsung and Apple are recorded without any
        // message. Nokia, with an IMEI already in order 1, is refused.
        var messages = Ui.Run("911714",
            Ui.On<MainForm>(f => Send(f, "", "", "")),
            Ui.Answer("-1631903175"),
            Ui.On<MainForm>(f => Send(f, "Samsung", "Экран", "356938035643809")),
            Ui.On<MainForm>(f => Send(f, "Apple", "", "")),
            Ui.On<MainForm>(f => Send(f, "Nokia", "Батарея", "356938035643809")),
            Ui.Answer("IMEI 356938035643809 уже в заявке 1"),
            Ui.On<MainForm>(f =>
            {
                // The fields are read after the refusal, then the second menu item is clicked to
                // end the run.
                fieldsAfter = new[] { "tbManufacturer", "tbSpare", "tbIMEI" }.Select(n => Private<TextBox>(f, n).Text).ToArray();
                f.Menu.MenuItems[1].PerformClick();
            }));
        // Two messages in all: the empty-field refusal and the duplicate IMEI refusal.
        Assert.Equal(2, messages.Count);
        Assert.Equal(new[] { "", "", "" }, fieldsAfter);
        // Apple is stored with an empty spare and IMEI, which join as two trailing spaces.
        Assert.Equal(new[] { "Samsung Экран 356938035643809", "Apple  " }, Lines("SELECT manufacturer, spare, imei FROM cancel_redeem_orders ORDER BY id"));
    }

    [Fact]
    public void StoragePlace_ShowsItsDescription_AndListsItsGoodsRowByRow()
    {
        string[] first = null, second = null;
        string description = null;
        Ui.Run("911732",
            Ui.Enter<SelStoragePlaceForm>("Z-99"),
            Ui.Answer("Z-99"),
            Ui.Enter<SelStoragePlaceForm>("A-01"),
            Ui.On<GoodsListForm>(f =>
            {
                // The grid and the status and text controls are private fields, so they are
                // reached through Private.
                var grid = Private<DataGridView>(f, "dbdgSelect");
                first = new[] { Private<StatusBar>(f, "statusBar").Text, Private<TextBox>(f, "textView").Text };
                // Moving the current cell to the third row updates the status bar and text view,
                // which are then read into second.
                grid.CurrentCell = grid.Rows[2].Cells[0];
                second = new[] { Private<StatusBar>(f, "statusBar").Text, Private<TextBox>(f, "textView").Text };
            }),
            Ui.Escape<GoodsListForm>(),
            Ui.On<SelStoragePlaceForm>(f => description = f.ShortDescription),
            Ui.Escape<SelStoragePlaceForm>());
        // The place description joins its lines with <br>.
        Assert.Equal("Наименование: Стеллаж A-01<br>Количество ячеек паллетного хранения: 12<br>Использовано: 5<br>Открытые: 6<br>Не доступные: 1", description);
        // The position counts from 1 over the three goods rows.
        Assert.Equal("Позиция: 1/3", first[0]);
        Assert.StartsWith("Наименование: Мука пшеничная 50 кг" + Environment.NewLine + "Номенклатура: Мука пшеничная 50 кг" + Environment.NewLine + "Остаток: 20", first[1]);
        Assert.Equal("Позиция: 3/3", second[0]);
        Assert.Contains("Соль 25 кг", second[1]);
    }
}
