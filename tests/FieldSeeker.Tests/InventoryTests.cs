/*
 * Tests the on-truck inventory (reconcile and transfer from the warehouse), today's work list, the
 * product calculator and Common's product-unit helpers. Rows queries a web map table with a where
 * clause, and Quantity uses it to read one product's QTY on the current vehicle. This lets each UI
 * action be checked against stored rows rather than only against the screen. Calculator is shared
 * by the two calculator tests: it opens the page, picks the second product, waits for its default
 * rate and fills in the area.
 */
using System.Globalization;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.ProductCalculator;
using FieldSeeker.Views.ReviewTodayWork;
using FieldSeeker.Views.TruckInventory;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // On-truck inventory, today's work, product calculator and the product unit rules.
    [Collection("app")]
    public class InventoryTests
    {
        public InventoryTests(AppHost host) { }

        /// <summary>
        /// Runs the where clause against the table Common.GetWebMapTable returns and lists every
        /// matching feature.
        /// </summary>
        static async Task<List<Feature>> Rows(string table, string where) =>
            (await (await Common.GetWebMapTable(table)).QueryFeaturesAsync(new QueryParameters { WhereClause = where })).ToList();

        /// <summary>
        /// The where clause is built from the vehicle name and the product. Single throws when
        /// there are zero rows or several, so each checked product needs exactly one row at the
        /// current vehicle.
        /// </summary>
        static async Task<double> Quantity(string product) =>
            Convert.ToDouble((await Rows(AppSetting.Layers.ProductInventory, "INVLOC = '" + AppSetting.VehicleName + "' AND PRODUCT = '" + product + "'")).Single().GetAttributeValue("QTY"));

        // A count typed with the entry's '.' keeps its decimals on a phone whose decimal separator is a comma.
        [Fact]
        public async Task ReconcileSetsTheQuantityOnHand()
        {
            await PhoneHost.Main;
            // Reconcile opens the truck page, runs its ActionCommand to reach ReconcileInventory,
            // and types the count into the first QuantityOnHand entry. It then presses Submit
            // under the given culture and returns the product name shown on that card.
            async Task<string> Reconcile(string count, string culture)
            {
                Ui.Tap(await Drive.Dashboard(), "OnTruckInventory_Tapped");
                var truck = await Ui.Page<OnTruckInventory>();
                ((OnTruckInventoryViewModel)truck.BindingContext).ActionCommand.Execute(null);
                var reconcile = await Ui.Page<ReconcileInventory>();
                var onHand = await Ui.WaitFor(() => Ui.All(reconcile).OfType<Entry>().FirstOrDefault(e => e.AutomationId == "QuantityOnHand"), "a product card");
                var product = Ui.All(reconcile).OfType<Entry>().First(e => e.AutomationId == "Product").Text;
                // The text is set before the culture changes, so the count string itself never
                // depends on the culture.
                onHand.Text = count;
                // Only the save runs in the phone's culture, so no other test meets it.
                var current = CultureInfo.CurrentCulture;
                // The culture is switched only around the Submit press and is restored in finally,
                // even when the press throws.
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                try
                {
                    Drive.Press(reconcile, "Submit");
                }
                finally
                {
                    CultureInfo.CurrentCulture = current;
                }
                return product;
            }
            // First round: "7" under en-US must store a QTY of 7.
            var product = await Reconcile("7", "en-US");
            await Ui.WaitUntil(async () => await Quantity(product) == 7, "the new quantity");
            // The reconcile must also write a RECONCILE transaction row for the product, with a
            // timestamp filled in.
            Assert.NotEmpty(await Rows(AppSetting.Layers.ProductInventoryTransactions, "TRANSACTIONTYPE = 'RECONCILE' AND DATETIMESTAMP IS NOT NULL AND PRODUCT = '" + product + "'"));
            // Second round: "7.5" under de-DE, where the decimal separator is a comma, must store
            // 7.5 and not 75 or 7.
            product = await Reconcile("7.5", "de-DE");
            await Ui.WaitUntil(async () => await Quantity(product) == 7.5, "the decimal quantity");
        }

        [Fact]
        public async Task TransferFromTheWarehouseRaisesTheTruck()
        {
            await PhoneHost.Main;
            var dashboard = await Drive.Dashboard();
            // A truck page opened and closed before: the save reloads only the open page, not this one.
            Ui.Tap(dashboard, "OnTruckInventory_Tapped");
            // A first truck page is opened and its first card remembered. After it is popped, it
            // serves as the closed page that the save must leave alone.
            var closed = (await Ui.Page<OnTruckInventory>()).FindByName<StackLayout>("ProductStack");
            var card = await Ui.WaitFor(() => closed.Children.FirstOrDefault(), "the truck's cards");
            await Drive.Nav.PopAsync();
            Ui.Tap(dashboard, "OnTruckInventory_Tapped");
            var truck = await Ui.Page<OnTruckInventory>();
            var stack = truck.FindByName<StackLayout>("ProductStack");
            // The first card of the page that stays open; the reload after the save is detected
            // when this card is replaced.
            var shown = await Ui.WaitFor(() => stack.Children.FirstOrDefault(), "the truck's cards");
            var before = await Quantity("BTI");
            Drive.Press(truck, "TransferCommandID");
            var transfer = await Ui.Page<TransferInventory>();
            var product = transfer.FindByName<CustomPicker>("ProductPicker");
            // The picker is filled asynchronously; Items can be null at first, and the lambda
            // yields null until BTI is listed.
            await Ui.WaitFor(() => product.Items?.Contains("BTI"), "the warehouse's products");
            await Ui.Pick(product, "BTI");
            // Units turning to "lb" shows that the warehouse's BTI record has loaded before the
            // quantity is typed.
            await Ui.WaitFor(() => transfer.FindByName<CustomEntryField>("UnitsEntry").Text == "lb", "the warehouse's BTI");
            transfer.FindByName<CustomEntryField>("QuantityEntry").Text = "5";
            Drive.Press(transfer, "Submit");
            await Drive.Answer("OK");
            // After OK, the same truck page must be on top, not a new instance.
            Assert.Same(truck, await Ui.Page<OnTruckInventory>());
            // A different first card shows that the open page rebuilt its cards.
            await Ui.WaitFor(() => stack.Children.FirstOrDefault() is { } now && now != shown, "the truck's cards again");
            // The closed page's first card must be the very same object, so only the open page was
            // reloaded.
            Assert.Same(card, closed.Children.FirstOrDefault());
            Assert.Equal(before + 5, await Quantity("BTI"));
            // The warehouse WH-1 must have exactly one BTI row, now at QTY 495 after the 5 moved
            // out.
            Assert.Single(await Rows(AppSetting.Layers.ProductInventory, "INVLOC = 'WH-1' AND PRODUCT = 'BTI' AND QTY = 495"));
            // Exactly one TRANSFER row from WH-1 to this vehicle, with QTY 5.
            Assert.Single(await Rows(AppSetting.Layers.ProductInventoryTransactions, "TRANSACTIONTYPE = 'TRANSFER' AND INVFROM = 'WH-1' AND INVTO = '" + AppSetting.VehicleName + "' AND QTY = 5"));
        }

        [Fact]
        public async Task TodaysWorkListsARecordMadeTodayAndOpensItsForm()
        {
            await PhoneHost.Main;
            var dashboard = await Drive.Dashboard();
            // The six hex characters of a new GUID make the name unique across runs.
            var name = "Today " + Guid.NewGuid().ToString("N")[..6];
            var point = await Drive.Add(await Drive.Table(AppSetting.Layers.PointLocation), new Dictionary<string, object> { ["NAME"] = name });
            Ui.Tap(dashboard, "Review_Tapped");
            var review = await Ui.Page<ReviewTodayWorkPage>();
            // The review page sits on a stack that also holds a WebmapView.
            Assert.Contains(Application.Current.MainPage.Navigation.NavigationStack, p => p is FieldSeeker.Views.Webmap.WebmapView);
            // Each row is a Frame whose ClassId is "Point_" followed by the point's OBJECTID,
            // which is how the new point's row is found.
            var row = await Ui.WaitFor(() => review.FindByName<StackLayout>("MainFormStackLayout1").Children.OfType<Frame>().FirstOrDefault(f => f.ClassId == "Point_" + point.GetAttributeValue("OBJECTID")), "today's point location");
            Assert.Equal(name, ((Label)row.Content).Text);
            Drive.Tap(row);
            // Tapping the row opens the location form with the point's own NAME.
            Assert.Equal(name, (await Ui.Page<FieldSeeker.Views.AddLocation.AddNewLocation>()).ObjAttributesValueDictionary["NAME"]);
        }

        static async Task<ProductCalculatorPage> Calculator(string area)
        {
            Ui.Tap(await Drive.Dashboard(), "Calculator_Tapped");
            var page = await Ui.Page<ProductCalculatorPage>();
            // Picks the product at index 1, then waits until its default rate fills the rate
            // field.
            await Ui.Pick(page.FindByName<CustomPicker>("ProductPicker"), 1);
            await Ui.WaitFor(() => !string.IsNullOrEmpty(page.FindByName<CustomEntryField>("TXTRatetoApply").Text), "the product's default rate");
            page.FindByName<CustomEntryField>("TXTAreaTreated").Text = area;
            return page;
        }

        [Fact]
        public async Task CalculatorGivesQuantityAsAreaTimesRate()
        {
            await PhoneHost.Main;
            var page = await Calculator("3");
            // The product's own area unit is shown (BTI is rated per acre).
            Assert.Equal("acre", page.FindByName<CustomPicker>("AreaTreatedUnitsPicker").SelectedItem);
            var rate = Convert.ToDouble(page.FindByName<CustomEntryField>("TXTRatetoApply").Text);
            Drive.Press(page, "Calculate");
            // The result label must end with ": ", then area × rate, then the quantity unit. With
            // an area of 3 and a rate of 0.5, the ending is ": 1.5 " plus the unit. The number is
            // formatted by string concatenation.
            Assert.EndsWith(": " + (3 * rate) + " " + page.FindByName<CustomEntryField>("TXTQuantityUnit").Text, page.FindByName<Label>("lblCalculatedResult").Text);
        }

        [Fact]
        public async Task SwitchingAcresToSquareFeetConvertsAreaAndRate()
        {
            await PhoneHost.Main;
            var page = await Calculator("2");
            var rate = Convert.ToDouble(page.FindByName<CustomEntryField>("TXTRatetoApply").Text);
            await Ui.Pick(page.FindByName<CustomPicker>("AreaTreatedUnitsPicker"), "sq ft");
            // 2 acres × 43560 sq ft per acre = 87120.
            Assert.Equal("87120", page.FindByName<CustomEntryField>("TXTAreaTreated").Text);
            // The per-acre rate divided by 43560 gives the per-sq-ft rate, compared to 9 decimal
            // places.
            Assert.Equal(rate / 43560, Convert.ToDouble(page.FindByName<CustomEntryField>("TXTRatetoApply").Text), 9);
        }

        [Fact]
        public async Task ProductUnitRules()
        {
            await PhoneHost.Main;
            // As the pairs show: ml multiplies by 1000 (2.5 → 2500), Liter by 0.001, fl oz by 128
            // (2 → 256), and gal divides by 128 (64 → 0.5). A weight unit such as lb gives 0.
            Assert.Equal(2500d, Common.unitConversion("2.5", "ml"));
            Assert.Equal(0.0025, Common.unitConversion("2.5", "Liter"));
            Assert.Equal(256d, Common.unitConversion("2", "fl oz"));
            Assert.Equal(0.5, Common.unitConversion("64", "gal"));
            Assert.Equal(0d, Common.unitConversion("3", "lb"));
            // Count units give 1 whatever their casing; lb gives 0.
            Assert.All(new[] { "Briquet", "each", "PACKET", "pouch" }, u => Assert.Equal(1, Common.CheckProductUnitType(u)));
            Assert.Equal(0, Common.CheckProductUnitType("lb"));
            // The dashboard is reached first, so the inventory queries below run signed in.
            await Drive.Dashboard();
            // A name holding a quote and an always-true clause yields null rather than a list. A
            // real vehicle name yields a list.
            Assert.Null(await ProductInventory.GetAllProductInventoryDataList("x' OR '1'='1"));
            Assert.NotNull(await ProductInventory.GetAllProductInventoryDataList(AppSetting.VehicleName));
        }
    }
}
