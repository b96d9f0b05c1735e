/*
 * Shows one inventory treatment record as a read-only card built in code from a dictionary of
 * attribute values. The constructor keeps the caller's dictionary, binds a
 * ReviewInventoryViewModel with a fixed title, then calls BindData once. BindData lays out a
 * two-column grid in a fixed order: starting balance, ending balance, product, quantity, quantity
 * unit and inventory location. Each of those six keys that is present with a non-null value gets
 * an icon beside a caption and its value. The grid is wrapped in a rounded border and appended to
 * DyanamicStack, and any exception is reported to App Center and swallowed.
 */
using FieldSeeker.ViewModels;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;


namespace FieldSeeker.Views.TruckInventory;

public partial class ReviewTreatmentDetail : ContentPage
{
    /// <summary>
    /// Holds the same instance that becomes the page's BindingContext, so code can set view-model
    /// properties such as the title after binding.
    /// </summary>
    public ReviewInventoryViewModel reviewInventoryViewModel { get; set; }

    /// <summary>
    /// Values are shown only through ToString, so any object type is accepted and no formatting or
    /// unit conversion is applied here.
    /// </summary>
    private Dictionary<string, object> ObjAttributesValueDictionary;
    public ReviewTreatmentDetail(Dictionary<string, object> AttributesDictionary)
    {
        ObjAttributesValueDictionary = new Dictionary<string, object>();
        // Runs before BindData, which adds its card to DyanamicStack.
        InitializeComponent();

        // Assigns the view model to both the property and BindingContext in one step, so the title
        // set next reaches the bound view.
        BindingContext = reviewInventoryViewModel = new ReviewInventoryViewModel();
        reviewInventoryViewModel.TitleLableContent = "Treatment Details";
        // Keeps a reference to the caller's dictionary rather than a copy; a null argument makes
        // BindData draw nothing.
        ObjAttributesValueDictionary = AttributesDictionary;
        // The card is built once at construction, so later changes to the dictionary do not update
        // the page.
        BindData();
    }
    #region BindData
    /// <summary>
    /// This view is generate dynamically based on attrubutes of selected feature 
    /// then created image and value
    /// </summary>
    private void BindData()
    {
        try
        {
            // With a null dictionary no grid or border is created and DyanamicStack is left
            // unchanged.
            if (ObjAttributesValueDictionary != null)
            {
                Grid grid = new Grid() { RowSpacing = 3, ClassId = "ProductGrid", AutomationId = "ProductGrid" };
                // Column 0 is fixed at 40 units for the icons; column 1 has no width set and takes
                // the remaining space.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 40 });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                // Row is the next free grid row, and each shown section advances it by two. For
                // example, if only ENDINGBALANCE and QTY have values, the ending balance uses rows
                // 0 and 1 and the quantity uses rows 2 and 3, leaving no gaps for missing keys.
                int Row = 0;
                // Both checks are needed: a missing key would make the indexer throw, and a key
                // mapped to null would fail on ToString, so either case simply skips the section.
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.STARTINGBALANCE) && ObjAttributesValueDictionary[AppSetting.Field.STARTINGBALANCE] != null)
                {
                    //Start Balancing
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    // One 20-unit row holds the caption and the one below it holds the value, so
                    // each section is 40 units tall.
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var StartingBalanceImg = new Image() { Source = "starting_balance.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var StartingBalanceText = new Label() { Text = "Starting Balance", AutomationId = "StartingBalance", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var StartingBalanceValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.STARTINGBALANCE].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12, Margin = new Thickness(0, 0, 0, 0) };

                    grid.Add(StartingBalanceImg, 0, Row);
                    // The icon spans both rows of its section, so it sits beside the caption and
                    // value pair rather than beside the caption alone.
                    grid.SetRowSpan(StartingBalanceImg, 2);

                    grid.Add(StartingBalanceText, 1, Row);
                    // Advancing Row between the caption and the value places the value directly
                    // below its caption in the same column.
                    Row++;

                    grid.Add(StartingBalanceValue, 1, Row);
                    Row++;
                }
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ENDINGBALANCE) && ObjAttributesValueDictionary[AppSetting.Field.ENDINGBALANCE] != null)
                {
                    //Ending Balance
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var EndingBalanceImg = new Image() { Source = "ending_balance.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var EndingBalanceText = new Label() { Text = "Ending Balance", AutomationId = "EndingBalance", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var EndingBalanceValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.ENDINGBALANCE].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12 };

                    grid.Add(EndingBalanceImg, 0, Row);
                    grid.SetRowSpan(EndingBalanceImg, 2);

                    grid.Add(EndingBalanceText, 1, Row);
                    Row++;

                    grid.Add(EndingBalanceValue, 1, Row);
                    Row++;
                }
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT) && ObjAttributesValueDictionary[AppSetting.Field.PRODUCT] != null)
                {
                    //Product Name
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var ProductImg = new Image() { Source = "product_icon.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var ProductText = new Label() { Text = "Product Name", AutomationId = "Product Name", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var ProductValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12, Margin = new Thickness(0, 0, 0, 0) };

                    grid.Add(ProductImg, 0, Row);
                    grid.SetRowSpan(ProductImg, 2);

                    grid.Add(ProductText, 1, Row);
                    Row++;

                    grid.Add(ProductValue, 1, Row);
                    Row++;
                }
                // Quantity and its unit are separate keys, so either one can appear without the
                // other.
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.QTY) && ObjAttributesValueDictionary[AppSetting.Field.QTY] != null)
                {
                    //Quantity
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var QuantityImg = new Image() { Source = "quantity_icon.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var QuantityText = new Label() { Text = "Quantity", AutomationId = "Quantity", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var QuantityValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.QTY].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12, Margin = new Thickness(0, 0, 0, 0) };

                    grid.Add(QuantityImg, 0, Row);
                    grid.SetRowSpan(QuantityImg, 2);

                    grid.Add(QuantityText, 1, Row);
                    Row++;

                    grid.Add(QuantityValue, 1, Row);
                    Row++;
                }
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.QTYUNIT) && ObjAttributesValueDictionary[AppSetting.Field.QTYUNIT] != null)
                {
                    //Quantity Unit
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var ProductUnitsImg = new Image() { Source = "units.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var ProductUnitsText = new Label() { Text = "Quantity Unit", AutomationId = "QuantityUnit", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var ProductUnitValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.QTYUNIT].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12 };

                    grid.Add(ProductUnitsImg, 0, Row);
                    grid.SetRowSpan(ProductUnitsImg, 2);

                    grid.Add(ProductUnitsText, 1, Row);
                    Row++;

                    grid.Add(ProductUnitValue, 1, Row);
                    Row++;
                }
                // The last section does not advance Row after its value, since no later section
                // needs the next index.
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.INVLOC) && ObjAttributesValueDictionary[AppSetting.Field.INVLOC] != null)
                {
                    //Inventory Location
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                    var QuantityOnHandImg = new Image() { Source = "quantity_onhand.png", HeightRequest = 20, Margin = new Thickness(0, 0, 15, 0) };
                    var QuantityOnHandText = new Label() { Text = "Inventory Location", AutomationId = "InventoryLocation", TextColor = Colors.Black, Opacity = .8, HorizontalOptions = LayoutOptions.Start, FontSize = 12 };
                    var QuantityOnHandValue = new Label() { Text = ObjAttributesValueDictionary[AppSetting.Field.INVLOC].ToString(), HorizontalOptions = LayoutOptions.Start, TextColor = Colors.Black, FontAttributes = FontAttributes.Bold, FontSize = 12, Margin = new Thickness(0, 0, 0, 0) };

                    grid.Add(QuantityOnHandImg, 0, Row);
                    grid.SetRowSpan(QuantityOnHandImg, 2);

                    grid.Add(QuantityOnHandText, 1, Row);
                    Row++;

                    grid.Add(QuantityOnHandValue, 1, Row);
                }

                // The border gives the grid a grey rounded frame with 15 units of inner padding,
                // and its bottom margin of 15 separates the card from anything added after it in
                // the stack.
                Border BorderView = new Border()
                {
                    Stroke = Color.FromArgb("#AEAEAE"),
                    Background = Color.FromArgb("#FFF"),
                    StrokeThickness = 4,
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius(4, 4, 4, 4)
                    },
                    Padding = new Thickness(15, 15, 15, 15),
                    Margin = new Thickness(0, 0, 0, 15),
                    Content = grid
                };
                // The card is appended rather than replacing existing content, so each call to
                // BindData would add another card.
                DyanamicStack.Add(BorderView);
            }
        }
        catch (Exception ex)
        {
            // The error is reported and not rethrown, so the page still opens. If the failure
            // comes before the card is added, it opens without the card.
            Crashes.TrackError(ex);
        }
    }
    #endregion BindData
}
