/*
 * Each test makes its own Browser, so every one starts with an empty cookie jar and must sign in
 * with a hospital ID before reaching the page. A test searches by medicine name, clicks the page's
 * image and link buttons, and checks labels and controls in the returned HTML. Tests that change
 * data also read the database directly through Browser.Query.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

// Each test drives Return_medicine.aspx over HTTP on the sample database that scripts/test.sh starts
// the site with; the tests that write use medicines no other test reads.
public class ReturnMedicineTests
{
    [Fact]
    public void SignInGate_RedirectsUntilAHospitalIsSignedIn()
    {
        Browser browser = new Browser();
        browser.Get("Return_medicine.aspx");
        // Url is the address after any redirects, so this checks where the unsigned visit ended
        // up.
        Assert.EndsWith("/AccountDeptUserid.aspx", browser.Url.AbsolutePath);

        browser.SignIn("1");
        Assert.EndsWith("/Return_medicine.aspx", browser.Url.AbsolutePath);
        Assert.True(browser.Shows("TextBox3"));
        Assert.False(browser.Shows("dl_returne"));
    }

    [Fact]
    public void Search_ShowsTheFirstRowOfTheName_AndAlertsOnAnEmptyName()
    {
        Browser browser = new Browser();
        browser.SignIn("1");
        browser.Search("");
        Assert.Contains("alert('please provide the medicine name..')", browser.Html);
        Assert.False(browser.Shows("dl_returne"));

        browser.Search("Paracetamol");
        Assert.Equal(new[] { "Analgesic", "Tablet", "Paracetamol", "100", "PC-101", "2.5" },
            new[] { "Label8", "Label9", "Label10", "Label11", "Label13", "Label18" }.Select(browser.Label));
        // Only the start of the date label is compared, so text after the date, such as a time,
        // still passes.
        Assert.StartsWith("03/31/2027", browser.Label("Label12"));
    }

    [Fact]
    public void Search_NameStockedOnlyByAnotherHospital_AlertsAsAnUnknownName_AndClearsTheLastName()
    {
        Browser browser = new Browser();
        browser.SignIn("1");
        foreach (string name in new[] { "Ibuprofen", "Aspirin" })
        {
            // Paracetamol is searched first so that a result is on the page, and the checks below
            // show the new name removes it.
            browser.Search("Paracetamol");
            browser.Search(name);
            Assert.Contains("alert('please insert the name correctly.There is no such medicines by this name...')", browser.Html);
            Assert.False(browser.Shows("dl_returne"));
            Assert.False(browser.Shows("Next"));
        }
    }

    [Fact]
    public void Paging_StepsThroughTheRowsOfTheName()
    {
        Browser browser = new Browser();
        browser.SignIn("1");
        browser.Search("Paracetamol");
        // Hospital 1 is expected to hold three Paracetamol rows, shown one at a time as PC-101,
        // PC-102 and PC-103.
        AssertRow(browser, "PC-101", back: false, next: true);
        browser.ClickLink("Next");
        AssertRow(browser, "PC-102", back: true, next: true);
        browser.ClickLink("Next");
        AssertRow(browser, "PC-103", back: true, next: false);
        browser.ClickLink("Back");
        AssertRow(browser, "PC-102", back: true, next: true);
        browser.ClickLink("Back");
        AssertRow(browser, "PC-101", back: false, next: true);
    }

    [Fact]
    public void Paging_ANewNameStartsAtItsFirstRow_AnOffsetPastRemovedRowsStepsBackToTheLast()
    {
        Browser browser = new Browser();
        browser.SignIn("1");
        browser.Search("Paracetamol");
        browser.ClickLink("Next");
        browser.ClickLink("Next");
        // This search comes while the third Paracetamol row is shown, so it checks that a new name
        // resets the position to its first row.
        browser.Search("Amoxicillin");
        AssertRow(browser, "AM-201", back: false, next: true);

        Browser.Query("insert into Medicine_Detailsform (Medicine_Id, hid, medicineName) values (8, 1, 'Ranitidine'), (9, 1, 'Ranitidine'), (10, 1, 'Ranitidine');"
            + "insert into stock (Medicine_Id, hid, batchnumber, status) values (8, 1, 'RN-1', '1'), (9, 1, 'RN-2', '1'), (10, 1, 'RN-3', '1')");
        browser.Search("Ranitidine");
        browser.ClickLink("Next");
        // The page is on RN-2 when RN-3's row is removed, so the next Next asks for a third row
        // that is gone. The page is expected to step back to RN-2, the last row left, and hide
        // Next.
        Browser.Query("delete from stock where Medicine_Id = 10");
        browser.ClickLink("Next");
        AssertRow(browser, "RN-2", back: true, next: false);
        browser.ClickLink("Back");
        AssertRow(browser, "RN-1", back: false, next: true);
    }

    [Fact]
    public void ReturnPieces_AddsToStockAndReturnedPrice_BlankAndCancelChangeNothing()
    {
        Browser browser = new Browser();
        const string stored = "select s.quantity, m.returned_price from stock s, Medicine_Detailsform m where s.Medicine_Id = 6 and m.Medicine_Id = 6";
        browser.SignIn("1");
        browser.Search("Cetirizine");

        // Submitting the return box blank gives an alert, and opening it again then cancelling
        // hides it. Neither changes the stored quantity of 50 or the empty returned price.
        browser.ClickImage("ImageButton2");
        browser.ClickImage("ImageButton3", (browser.Name("TextBox2"), ""));
        Assert.Contains("alert('No Items inserted...')", browser.Html);
        browser.ClickImage("ImageButton2");
        browser.ClickImage("ImageButton4");
        Assert.False(browser.Shows("TextBox2"));
        Assert.Equal("50|", Browser.Query(stored));

        // Returning 4 pieces raises stock from 50 to 54 and shows a price of 6. Returning 2 more
        // gives 56 and 3, and the stored returned price is 9, the two prices added.
        Return(browser, "4");
        Assert.Equal("54", browser.Label("Label11"));
        Assert.Equal("6", browser.Label("Label16"));
        Return(browser, "2");
        Assert.Equal("56", browser.Label("Label11"));
        Assert.Equal("3", browser.Label("Label16"));
        Assert.Equal("56|9", Browser.Query(stored));
    }

    [Fact]
    public void NotForSale_MarksTheStockAndLogsTheReturn()
    {
        Browser browser = new Browser();
        browser.SignIn("2");
        browser.Search("Ibuprofen");
        browser.ClickLink("LinkButton1");
        Assert.Contains("alert(' Medicines which are not for sale are returned successfully...')", browser.Html);
        Assert.Equal("0", Browser.Query("select status from stock where Medicine_Id = 7"));
        // The date comes from the test machine's clock, in month/day/year order.
        Assert.Equal("7|Ibuprofen|70|" + DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "|140|2",
            Browser.Query("select Medicine_Id, medicineName, returned_quantity, return_date, returned_price, hid from return_notforsale_medicine_details"));

        browser.Search("Ibuprofen");
        Assert.Equal("all items returned are not for sale.....", browser.Label("Label16"));
        Assert.False(browser.Shows("LinkButton1"));
        Assert.False(browser.Shows("ImageButton2"));
    }

    /// <summary>
    /// TextBox2's full name is read after ImageButton2 opens the box, from the page that contains
    /// the field.
    /// </summary>
    static void Return(Browser browser, string pieces)
    {
        browser.ClickImage("ImageButton2");
        browser.ClickImage("ImageButton3", (browser.Name("TextBox2"), pieces));
    }

    static void AssertRow(Browser browser, string batch, bool back, bool next)
    {
        Assert.Equal(batch, browser.Label("Label13"));
        Assert.Equal(back, browser.Shows("Back"));
        Assert.Equal(next, browser.Shows("Next"));
    }
}
