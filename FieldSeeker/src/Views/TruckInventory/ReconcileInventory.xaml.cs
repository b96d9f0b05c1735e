/*
 * Shows a truck-inventory reconcile page in one of two modes and writes reconciled quantities back
 * to ArcGIS tables. Given a review record, the constructor builds a single card for it with
 * BindData and hides the bottom menu; without one, BindProductQuantity loads the vehicle's product
 * inventory and builds one card per product, each with editable on-hand and comment entries. On
 * submit, GetDataFromGrid reads those cards back from the visual tree into
 * ReconcileTransactionsList. SaveFeatureData then updates each product's inventory row and,
 * through InsertProductInventoryTransaction, adds a RECONCILE transaction row. The fields counter,
 * transaction and the two temporary balances carry state between those save steps, so they run in
 * that order.
 */
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using ArcGISFeature = Esri.ArcGISRuntime.Data.ArcGISFeature;
using Esri.ArcGISRuntime.Data;
using Microsoft.AppCenter.Crashes;
using System.Text.RegularExpressions;
using System.Globalization;

namespace FieldSeeker.Views.TruckInventory;

public partial class ReconcileInventory : ContentPage
{

    /// <summary>
    /// Raised from SaveFeatureData with a new AppSetting once the last product in
    /// ReconcileTransactionsList has saved without edit errors.
    /// </summary>
    public event EventHandler<FieldSeeker.Models.AppSetting> OnSaveReconcile;
    public ReviewInventoryViewModel reviewInventoryViewModel { get; set; }
    /// <summary>
    /// Holds the review record passed to the constructor, or an empty TruckInventoryReview when
    /// none was given; only BindData reads it.
    /// </summary>
    private TruckInventoryReview truckInventoryReviewList;
    /// <summary>
    /// Each pass of the BindProductQuantity loop overwrites this, so afterwards it points at the
    /// last card's entry; saving reads values from the visual tree instead.
    /// </summary>
    private Entry ObjQuantityOnHand;
    private Entry ObjComments;
    /// <summary>
    /// Set for each matched feature in SaveFeatureData and read by
    /// InsertProductInventoryTransaction as the STARTINGBALANCE value; tempEndingBalance works the
    /// same way for ENDINGBALANCE.
    /// </summary>
    private double tempStartingBalance;
    private double tempEndingBalance;
    /// <summary>
    /// Counts the transactions SaveFeatureData has started; GetDataFromGrid resets it to 0 before
    /// each save, so it reaches ReconcileTransactionsList.Count only on the last item.
    /// </summary>
    private int counter = 0;
    /// <summary>
    /// The transaction currently being saved; SaveFeatureData sets it before awaiting
    /// InsertProductInventoryTransaction, which reads it instead of taking a parameter.
    /// </summary>
    private ReconcileTransactions transaction;

    /// <summary>
    /// Filled by GetDataFromGrid with one entry per card whose on-hand value is not empty, then
    /// walked by SaveFeatureData.
    /// </summary>
    private List<ReconcileTransactions> ReconcileTransactionsList;
    /// <summary>
    /// Passing a review record gives the single-record view; passing nothing (the default) loads
    /// the editable list for the current vehicle.
    /// </summary>
    public ReconcileInventory(TruckInventoryReview ObjTruckInventoryReviewList = null)
    {
        truckInventoryReviewList = new TruckInventoryReview();
        ReconcileTransactionsList = new List<ReconcileTransactions>();
        InitializeComponent();

        // The view model serves as binding context and carries the page title.
        BindingContext = reviewInventoryViewModel = new ReviewInventoryViewModel();
        reviewInventoryViewModel.TitleLableContent = "Reconcile";
        if (ObjTruckInventoryReviewList != null)
        {
            truckInventoryReviewList = ObjTruckInventoryReviewList;
            BindData();
        }
        else
        {
            // BindProductQuantity is async void, so the constructor returns before the inventory
            // list arrives; cards are added when the load completes.
            BindProductQuantity();
        }

        // On iOS and Android the helper's back-option handling is applied, so the page's own back
        // button and back handler govern leaving the page.
        if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
        {
            FieldSeekerMAUI.Helpers.Common.DisableBackOption(this);
        }
    }


    /// <summary>
    /// Returning true consumes the hardware back press every time; the page pops itself only when
    /// the activity loader is hidden, so back is ignored while a save is running.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        try
        {
            if (activityLoader.IsVisible != true)
            {
                Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception " + ex);
        }

        return true;
    }

    private void OnBackButtonClicked(object sender, EventArgs e)
    {
        try
        {
            // Same rule as OnBackButtonPressed: no navigation while the loader is visible.
            if (activityLoader.IsVisible != true)
                Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception " + ex);
        }
    }


    #region Data Binding
    /// <summary>
    /// Method to Bind 
    /// Product
    /// Inventory Quantity label
    /// Units 
    /// Comments
    /// Starting and Ending Balance
    /// </summary>
    private void BindData()
    {
        // Builds one bordered card with six icon/label/value groups from truckInventoryReviewList,
        // adds it to DyanamicStack and hides the bottom menu; the loader is hidden both on success
        // and after an exception, which is logged with Crashes.TrackError.
        try
        {
            if (truckInventoryReviewList != null)
            {
                StackLayout stackLayout = this.DyanamicStack;
                // Twelve rows form six pairs: a 20-unit label row followed by an auto-sized value
                // row. Column 0 is 40 units wide for icons, column 1 takes the rest.
                Grid parentFrame = new Grid
                {
                    RowSpacing = 0,
                    ClassId = "ProductGrid",
                    AutomationId = "ProductGrid",
                    Padding = 0,
                    Margin = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },

                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },

                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },
                          new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },
                          new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },
                          new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { },

                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width= new GridLength(40)},
                        new ColumnDefinition { Width= new GridLength(1, GridUnitType.Star) },
                    },

                };
                var ProductImage = new Image
                {
                    Source = "product_icon.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var ProductLabel = new Label
                {
                    Text = "Product",
                    AutomationId = "Product",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var ProducFrame = new Frame
                {
                    BackgroundColor = Colors.White,
                    BorderColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                var ProductEntry = new Entry
                {
                    Text = truckInventoryReviewList.PRODUCT,
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                    BackgroundColor = Colors.Transparent,

                };
                ProducFrame.Content = ProductEntry;
                var QuantityOnhandImage = new Image
                {
                    Source = "quantity_icon.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var InventoryQuantityLabel = new Label
                {
                    Text = "Inventory Quantity",
                    AutomationId = "Inventory Quantity",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var InventoryQuantityFrame = new Frame
                {
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                // Numeric values such as QTY and the balances are shown through ToString(), so
                // they appear in the device's current culture format.
                var InventoryQuantity = new Entry
                {
                    Text = truckInventoryReviewList.QTY.ToString(),
                    IsEnabled = false,
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,


                };
                InventoryQuantityFrame.Content = InventoryQuantity;
                var UnitImage = new Image
                {
                    Source = "units.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var UnitLabel = new Label
                {
                    Text = "Units",
                    AutomationId = "Units",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var UnitFrame = new Frame
                {
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                var UnitEntry = new Entry
                {
                    Text = truckInventoryReviewList.QTYUNIT,
                    IsEnabled = false,
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                };
                UnitFrame.Content = UnitEntry;

                var CommentsImage = new Image
                {
                    Source = "comments.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var CommentsLabel = new Label
                {
                    Text = "Comments",
                    AutomationId = "Comments",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var CommentsFrame = new Frame
                {
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                // MaxLength 251 lets exactly one character past 250 be typed, which is what makes
                // the length alert in CommentsEntry_TextChanged fire.
                var CommentsEntry = new Entry
                {
                    Text = truckInventoryReviewList.Comments,
                    IsEnabled = false,
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                    MaxLength = 251,


                };
                CommentsEntry.TextChanged += CommentsEntry_TextChanged;
                CommentsFrame.Content = CommentsEntry;

                var StartingBalanceImage = new Image
                {
                    Source = "starting_balance.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var StartingBalanceLabel = new Label
                {
                    Text = "Starting Balance",
                    AutomationId = "Starting Balance",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var StartingBalanceFrame = new Frame
                {
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                var StartingBalanceEntry = new Entry
                {
                    Text = truckInventoryReviewList.STARTINGBALANCE.ToString(),
                    IsEnabled = false,
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,


                };
                StartingBalanceFrame.Content = StartingBalanceEntry;

                var EndingBalanceImage = new Image
                {
                    Source = "ending_balance.png",
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 15, 0)
                };
                var EndingBalanceLabel = new Label
                {
                    Text = "Ending Balance",
                    AutomationId = "Ending Balance",
                    TextColor = Colors.Black,
                    Opacity = 0.8,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = 12,
                    Margin = 0,
                };
                var EndingBalanceFrame = new Frame
                {
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6
                };
                var EndingBalanceEntry = new Entry
                {
                    Text = truckInventoryReviewList.ENDINGBALANCE.ToString(),
                    IsEnabled = false,
                    BackgroundColor = Color.FromArgb("#DFDEE1"),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,


                };
                EndingBalanceFrame.Content = EndingBalanceEntry;

                //Product
                parentFrame.Add(ProductImage, 0, 0);
                // Grid.Add takes column then row; each icon spans two rows so it sits beside both
                // the label and its value frame.
                parentFrame.SetRowSpan(ProductImage, 2);
                parentFrame.Add(ProductLabel, 1, 0);
                parentFrame.Add(ProducFrame, 1, 1);

                //Inventory Quantity
                parentFrame.Add(QuantityOnhandImage, 0, 2);
                parentFrame.SetRowSpan(QuantityOnhandImage, 2);
                parentFrame.Add(InventoryQuantityLabel, 1, 2);
                parentFrame.Add(InventoryQuantityFrame, 1, 3);

                //Units
                parentFrame.Add(UnitImage, 0, 4);
                parentFrame.SetRowSpan(UnitImage, 2);
                parentFrame.Add(UnitLabel, 1, 4);
                parentFrame.Add(UnitFrame, 1, 5);

                parentFrame.Add(CommentsImage, 0, 6);
                parentFrame.SetRowSpan(CommentsImage, 2);
                parentFrame.Add(CommentsLabel, 1, 6);
                parentFrame.Add(CommentsFrame, 1, 7);

                parentFrame.Add(StartingBalanceImage, 0, 8);
                parentFrame.SetRowSpan(StartingBalanceImage, 2);
                parentFrame.Add(StartingBalanceLabel, 1, 8);
                parentFrame.Add(StartingBalanceFrame, 1, 9);

                parentFrame.Add(EndingBalanceImage, 0, 10);
                parentFrame.SetRowSpan(EndingBalanceImage, 2);
                parentFrame.Add(EndingBalanceLabel, 1, 10);
                parentFrame.Add(EndingBalanceFrame, 1, 11);

                // This border has no AutomationId, so GetDataFromGrid's filter for "productborder"
                // never picks up the single-record card.
                Border border = new Border
                {
                    Stroke = Color.FromArgb("#AEAEAE"),
                    Background = Color.FromArgb("#FFF"),
                    StrokeThickness = 1,
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius(4, 4, 4, 4)
                    },
                    Padding = new Thickness(15),
                    Margin = new Thickness(0, 0, 0, 15),
                    Content = parentFrame
                };
                stackLayout.Add(border);
                // The single-record view leaves BottomMenuStack hidden, while BindProductQuantity
                // makes it visible.
                BottomMenuStack.IsVisible = false;
            }

            // The loader is hidden whether or not a record was present.
            activityLoader.IsVisible = false;
        }
        catch (Exception ex)
        {
            activityLoader.IsVisible = false;
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Method to Bind 
    /// Product
    /// Quantity on hand Controller
    /// Inventory Quantity label
    /// Units 
    /// </summary>
    private async void BindProductQuantity()
    {
        try
        {

            // Loads inventory rows for AppSetting.VehicleName; any exception from the load or from
            // building cards is caught below, logged, and leaves the loader hidden.
            var productInventoryList = await ProductInventory.GetProductInventoryDataList(FieldSeeker.Models.AppSetting.VehicleName);
            StackLayout stackLayout = this.DyanamicStack;
            // The bottom menu is shown even when the list is null, in which case no cards are
            // built.
            BottomMenuStack.IsVisible = true;
            if (productInventoryList != null)
            {

                foreach (var item in productInventoryList)
                {
                    // Rows without a PRODUCT value get no card and so can never be reconciled
                    // here.
                    if (item.PRODUCT != null)
                    {
                        // Ten rows form five label/value pairs: Product, Inventory Quantity,
                        // Quantity On Hand, Units and Comments.
                        Grid parentFrame = new Grid
                        {
                            RowSpacing = 1,
                            ClassId = "ProductGrid",
                            AutomationId = "ProductGrid",
                            Padding = 10,
                            RowDefinitions =
                        {

                            //Product
                            new RowDefinition { Height = new GridLength(20) },
                            new RowDefinition { },

                            //Inventory Quantity
                            new RowDefinition { Height = new GridLength(20) },
                            new RowDefinition { },

                            //Quantity on Hand
                            new RowDefinition { Height = new GridLength(20) },
                            new RowDefinition { },

                            //Units
                            new RowDefinition { Height = new GridLength(20) },
                            new RowDefinition { },

                             //Comments
                             new RowDefinition { Height = new GridLength(20) },
                            new RowDefinition { },


                        },

                            ColumnDefinitions =
                        {
                            new ColumnDefinition { Width= new GridLength(40)},
                            new ColumnDefinition { },
                        },

                        };
                        var ProductImage = new Image
                        {
                            Source = "product_icon.png",
                            HeightRequest = 20,
                            Margin = new Thickness(0, 0, 15, 0)
                        };
                        var ProductLabel = new Label
                        {
                            Text = "Product",
                            AutomationId = "Product",
                            TextColor = Colors.Black,
                            Opacity = 0.8,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 12,
                            Margin = 0,
                        };
                        var ProducFrame = new Frame
                        {
                            BackgroundColor = Color.FromArgb("#DFDEE1"),
                            BorderColor = Color.FromArgb("#DFDEE1"),
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6
                        };
                        // The AutomationIds set on the entries ("Product", "Inventory Quantity",
                        // "QuantityOnHand", "Units", "Comments") are the keys GetDataFromGrid's
                        // switch uses to tell the values apart.
                        var ProductEntry = new Entry
                        {
                            Text = item.PRODUCT,
                            AutomationId = "Product",
                            IsEnabled = false,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Color.FromArgb("#DFDEE1"),


                        };
                        ProducFrame.Content = ProductEntry;
                        var QuantityOnhandImage = new Image
                        {
                            Source = "quantity_icon.png",
                            HeightRequest = 20,
                            Margin = new Thickness(0, 0, 15, 0)
                        };
                        var InventoryQuantityLabel = new Label
                        {
                            Text = "Inventory Quantity",
                            AutomationId = "Inventory Quantity",
                            TextColor = Colors.Black,
                            Opacity = 0.8,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 12,
                            Margin = 0,
                        };
                        var InventoryQuantityFrame = new Frame
                        {
                            BackgroundColor = Color.FromArgb("#DFDEE1"),
                            BorderColor = Color.FromArgb("#DFDEE1"),
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6
                        };
                        var InventoryQuantity = new Entry
                        {
                            Text = item.QTY.ToString(),
                            AutomationId = "Inventory Quantity",
                            IsEnabled = false,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Color.FromArgb("#DFDEE1"),

                        };
                        InventoryQuantityFrame.Content = InventoryQuantity;

                        var QuantityOnHandImage = new Image
                        {
                            Source = "quantity_onhand.png",
                            HeightRequest = 20,
                            Margin = new Thickness(0, 0, 15, 0)
                        };
                        var QuantityOnHandLabel = new Label
                        {
                            Text = "Quantity On Hand",
                            AutomationId = "QuantityOnHand",
                            TextColor = Colors.Black,
                            Opacity = 0.8,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 12,
                            Margin = 0,
                        };
                        var QuantityOnHandFrame = new Frame
                        {
                            BackgroundColor = Colors.White,
                            BorderColor = Color.FromArgb("#DFDEE1"),
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6
                        };
                        // The only numeric-keyboard entry, which is what QuantityEntry_TextChanged
                        // checks before validating; it starts empty, so untouched products are
                        // skipped when saving.
                        ObjQuantityOnHand = new Entry
                        {
                            Text = "",
                            Placeholder = "Quantity On Hand",
                            VerticalOptions = LayoutOptions.Start,
                            AutomationId = "QuantityOnHand",
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Colors.Black,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Colors.Transparent,
                            Keyboard = Keyboard.Numeric,
                        };
                        ObjQuantityOnHand.TextChanged += QuantityEntry_TextChanged;
                        QuantityOnHandFrame.Content = ObjQuantityOnHand;

                        var UnitImage = new Image
                        {
                            Source = "units.png",
                            HeightRequest = 20,
                            Margin = new Thickness(0, 0, 15, 0)
                        };
                        var UnitLabel = new Label
                        {
                            Text = "Units",
                            AutomationId = "Units",
                            TextColor = Colors.Black,
                            Opacity = 0.8,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 12,
                            Margin = 0,
                        };
                        var UnitFrame = new Frame
                        {
                            BackgroundColor = Color.FromArgb("#DFDEE1"),
                            BorderColor = Color.FromArgb("#DFDEE1"),
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6
                        };
                        var UnitEntry = new Entry
                        {
                            Text = item.QTYUNIT,
                            AutomationId = "Units",
                            IsEnabled = false,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Color.FromArgb("#DFDEE1"),
                        };
                        UnitFrame.Content = UnitEntry;

                        var CommentsImage = new Image
                        {
                            Source = "comments.png",
                            HeightRequest = 20,
                            Margin = new Thickness(0, 0, 15, 0)
                        };
                        var CommentsLabel = new Label
                        {
                            Text = "Comments",
                            AutomationId = "Comments",
                            TextColor = Colors.Black,
                            Opacity = 0.8,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 12,
                            Margin = 0,
                        };
                        var CommentsFrame = new Frame
                        {
                            BackgroundColor = Colors.White,
                            BorderColor = Color.FromArgb("#DFDEE1"),
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6
                        };
                        // Starts empty; MaxLength 251 works with the 250-character alert in
                        // CommentsEntry_TextChanged.
                        ObjComments = new Entry
                        {
                            Text = "",
                            Placeholder = "Comments",
                            AutomationId = "Comments",
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Colors.Black,
                            FontSize = 12,
                            Margin = 0,
                            MaxLength = 251,
                            BackgroundColor = Colors.Transparent,


                        };
                        ObjComments.TextChanged += CommentsEntry_TextChanged;
                        CommentsFrame.Content = ObjComments;

                        //Product
                        parentFrame.Add(ProductImage, 0, 0);
                        parentFrame.SetRowSpan(ProductImage, 2);
                        parentFrame.Add(ProductLabel, 1, 0);
                        parentFrame.Add(ProducFrame, 1, 1);

                        //Inventory Quantity
                        parentFrame.Add(QuantityOnhandImage, 0, 2);
                        parentFrame.SetRowSpan(QuantityOnhandImage, 2);
                        parentFrame.Add(InventoryQuantityLabel, 1, 2);
                        parentFrame.Add(InventoryQuantityFrame, 1, 3);

                        //Quantity on hand
                        parentFrame.Add(QuantityOnHandImage, 0, 4);
                        parentFrame.SetRowSpan(QuantityOnHandImage, 2);
                        parentFrame.Add(QuantityOnHandLabel, 1, 4);
                        parentFrame.Add(QuantityOnHandFrame, 1, 5);

                        //Units
                        parentFrame.Add(UnitImage, 0, 6);
                        parentFrame.SetRowSpan(UnitImage, 2);
                        parentFrame.Add(UnitLabel, 1, 6);
                        parentFrame.Add(UnitFrame, 1, 7);

                        parentFrame.Add(CommentsImage, 0, 8);
                        parentFrame.SetRowSpan(CommentsImage, 2);
                        parentFrame.Add(CommentsLabel, 1, 8);
                        parentFrame.Add(CommentsFrame, 1, 9);

                        // The "productborder" AutomationId is what GetDataFromGrid filters
                        // DyanamicStack children on, so every reconcile card must carry it.
                        Border border = new Border
                        {
                            AutomationId = "productborder",
                            Stroke = Color.FromArgb("#AEAEAE"),
                            Background = Color.FromArgb("#FFF"),
                            StrokeThickness = 1,
                            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                            {
                                CornerRadius = new CornerRadius(4, 4, 4, 4)
                            },
                            Padding = new Thickness(15),
                            Margin = new Thickness(0, 0, 0, 15),
                            Content = parentFrame
                        };
                        stackLayout.Add(border);
                    }

                }
            }

            activityLoader.IsVisible = false;
        }
        catch (Exception ex)
        {
            activityLoader.IsVisible = false;
            Crashes.TrackError(ex);
        }
    }
    #endregion

    #region Validations
    /// <summary>
    /// Validates on-hand input: non-numeric text triggers an alert and clears the entry, and more
    /// than two decimals are cut back to two.
    /// </summary>
    private async void QuantityEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        string entryContent = e.NewTextValue;
        Entry quantityEntry = sender as Entry;
        // Only numeric-keyboard entries are checked, so the handler ignores any other Entry it
        // might be attached to.
        if (quantityEntry.Keyboard == Keyboard.Numeric)
        {
            if (!string.IsNullOrEmpty(quantityEntry.Text))
            {
                // Accepts one or more digits, an optional dot, then any digits: "12", "12." and
                // "12.5" pass, while ".5", "-3" and "1,5" fail.
                var isNumberic = Regex.IsMatch(quantityEntry.Text, @"^\d+\.?\d*$");
                if (isNumberic == false)
                {
                    await DisplayAlert("Alert", "Please Enter Numeric or decimal values.", "OK");
                    // Clearing the text raises TextChanged again with empty text, which the
                    // IsNullOrEmpty check lets through without another alert.
                    quantityEntry.Text = string.Empty;

                }
                else
                {
                    if (quantityEntry.Text.Contains("."))
                    {
                        // Digits after the dot equal the last index minus the dot's index: for
                        // "3.14159", (7 - 1) - 1 = 5.
                        var numberOfDecimals = (quantityEntry.Text.Length - 1) - quantityEntry.Text.IndexOf(".");
                        if (numberOfDecimals > 2)
                        {
                            // Keeps everything up to the dot plus two more characters: "3.14159"
                            // becomes Substring(0, 1 + 3) = "3.14". Setting Text re-enters this
                            // handler, which then finds two decimals and changes nothing.
                            var newEntry = quantityEntry.Text.Substring(0, quantityEntry.Text.IndexOf(".") + 2 + 1);
                            quantityEntry.Text = newEntry;
                            // Sets the selection length to the whole trimmed text after the value
                            // is replaced.
                            quantityEntry.SelectionLength = newEntry.Length;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows an information alert once the text passes 250 characters; the text itself is neither
    /// trimmed nor rejected.
    /// </summary>
    private async void CommentsEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        string entryContent = e.NewTextValue;
        Entry commentsEntry = sender as Entry;
        // With MaxLength 251 on both comment entries, this is true only at exactly 251 characters.
        if (entryContent.Length > 250)
        {
            // The handler detaches itself while the alert is awaited and reattaches afterwards, so
            // text changes during that wait raise no second alert.
            commentsEntry.TextChanged -= CommentsEntry_TextChanged;
            await DisplayAlert("Info!", "Comments should be of 250 characters", "OK");
            commentsEntry.TextChanged += CommentsEntry_TextChanged;
        }
    }
    #endregion

    /// <summary>
    /// Closes the page without saving; navigation errors are logged and the loader hidden.
    /// </summary>
    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            activityLoader.IsVisible = false;
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Starts the save path; GetDataFromGrid catches its own exceptions, so this catch covers
    /// little beyond the call itself.
    /// </summary>
    private void SubmitButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            GetDataFromGrid();
        }
        catch (Exception ex)
        {
            activityLoader.IsVisible = false;

            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Rebuilds ReconcileTransactionsList from the reconcile cards and starts SaveFeatureData if at
    /// least one product has an on-hand value.
    /// </summary>
    private void GetDataFromGrid()
    {
        try
        {

            // Selects only the cards built by BindProductQuantity, by type name and the
            // "productborder" AutomationId.
            var parenChildren = DyanamicStack.Children.Where(x => x.GetType().Name.ToLower() == "border" && x.AutomationId == "productborder").ToList();
            // Records the first non-empty on-hand value across all cards; it only decides whether
            // the "reconcile first" alert appears.
            var quantityonHand = string.Empty;
            // Clearing the list and counter lets Submit be pressed again without earlier
            // transactions being saved twice or the counter running past the list count.
            ReconcileTransactionsList.Clear();
            counter = 0;
            foreach (var uiItem in parenChildren)
            {
                var productValue = string.Empty;
                var inventoryQuantityValue = string.Empty;
                var quantityonHandValue = string.Empty;
                var unitValue = string.Empty;
                var commentsValue = string.Empty;

                if (uiItem.GetType().Name.ToLower() == "border")
                {
                    var data = (uiItem as Border).Content as Grid;

                    // Images and labels are skipped because only Frame children are read, and each
                    // Frame wraps exactly one Entry in the card layout.
                    foreach (var item in data.Children)
                    {
                        if (item.GetType().Name == "Frame")
                        {
                            var entry = (item as Frame).Content as Entry;
                            // Labels share the same AutomationIds, but they are never reached here
                            // since they are not Frames.
                            switch (entry.AutomationId)
                            {
                                case "Product":
                                    productValue = entry.Text;
                                    break;
                                case "Inventory Quantity":
                                    inventoryQuantityValue = entry.Text;
                                    break;
                                case "Units":
                                    unitValue = entry.Text;
                                    break;
                                case "QuantityOnHand":
                                    quantityonHandValue = entry.Text;
                                    if (string.IsNullOrEmpty(quantityonHand) && !string.IsNullOrEmpty(quantityonHandValue))
                                    {
                                        quantityonHand = quantityonHandValue;
                                    }
                                    break;
                                case "Comments":
                                    commentsValue = entry.Text;
                                    break;
                            }
                        }
                    }

                    // Products left with an empty on-hand value produce no transaction, so only
                    // filled-in cards are reconciled.
                    if (!string.IsNullOrEmpty(quantityonHandValue))
                    {
                        ReconcileTransactions ProductInventoryTransactions = new ReconcileTransactions();
                        ProductInventoryTransactions.ProductName = productValue;
                        ProductInventoryTransactions.ProductUnitsOnHand = quantityonHandValue;
                        ProductInventoryTransactions.ProductInventoryQuantity = inventoryQuantityValue;
                        ProductInventoryTransactions.ProductUnit = unitValue;
                        ProductInventoryTransactions.ProductComments = commentsValue;
                        ReconcileTransactionsList.Add(ProductInventoryTransactions);
                    }
                }
            }
            // With no on-hand value anywhere the list is also empty, so the alert appears and the
            // save below is skipped.
            if (string.IsNullOrEmpty(quantityonHand))

            {
                DisplayAlert("OK", "Please Reconcile any Product first.", "OK");
            }
            if (ReconcileTransactionsList.Count > 0)
            {
                // SaveFeatureData is async void, so this method returns before the save finishes;
                // that method handles its own errors.
                SaveFeatureData();
            }
        }
        catch (Exception ex)
        {
            activityLoader.IsVisible = false;
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// For each transaction: finds the vehicle's inventory row for the product, sets QTY to the
    /// on-hand value, applies the edit, then adds a transaction row. It closes the page afterwards,
    /// or logs the exception and hides the loader if one is thrown.
    /// </summary>
    private async void SaveFeatureData()
    {
        try
        {
            // While the loader is visible, both back handlers ignore back presses.
            activityLoader.IsVisible = true;
            foreach (var TransactionData in ReconcileTransactionsList)
            {
                // Counter runs 1, 2, 3 for three transactions, so the completion check below
                // matches only on the third.
                counter++;
                // Must be set before InsertProductInventoryTransaction is awaited, since that
                // method reads this field.
                transaction = TransactionData;
                // The table is fetched again for every product; when it is null, that product is
                // skipped without an alert.
                var ProductInventoryTable = await FieldSeekerMAUI.Helpers.Common.GetWebMapTable(Models.AppSetting.Layers.ProductInventory);
                if (ProductInventoryTable != null)
                {

                    // Single quotes are doubled so names stay inside their SQL string literals: a
                    // product named Brand's Mix becomes 'Brand''s Mix'. Geometry is not needed for
                    // an attribute update.
                    QueryParameters queryparameters = new QueryParameters
                    {
                        WhereClause = "INVLOC = '" + Models.AppSetting.VehicleName?.Replace("'", "''") + "'" + " AND PRODUCT ='" + TransactionData.ProductName?.Replace("'", "''") + "'",
                        ReturnGeometry = false
                    };
                    var featureQueryResult = await ProductInventoryTable.QueryFeaturesAsync(queryparameters, QueryFeatureFields.LoadAll);
                    List<Feature> FeaturesInfoList = featureQueryResult.ToList();

                    foreach (ArcGISFeature FeaturesInfo in FeaturesInfoList)
                    {
                        // Only features whose PRODUCT attribute text equals the product name
                        // exactly are updated.
                        if (FeaturesInfo.Attributes[AppSetting.Field.PRODUCT].ToString() == TransactionData.ProductName)
                        {
                            // The feature is loaded before its attributes are changed and written
                            // back.
                            await FeaturesInfo.LoadAsync();

                            if (!string.IsNullOrEmpty(TransactionData.ProductUnitsOnHand))
                            {
                                // The regex in QuantityEntry_TextChanged allows only digits and a
                                // dot, so parsing with the invariant culture reads "2.5" as 2.5
                                // whatever the device locale is.
                                var quantityValue = Convert.ToDouble(TransactionData.ProductUnitsOnHand, CultureInfo.InvariantCulture);
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = quantityValue;
                            }
                            // The inventory quantity text came from QTY.ToString() in the current
                            // culture and is parsed back with the current culture; the ending
                            // balance is the entered on-hand value.
                            tempStartingBalance = Convert.ToDouble(TransactionData.ProductInventoryQuantity);
                            tempEndingBalance =   Convert.ToDouble(TransactionData.ProductUnitsOnHand, CultureInfo.InvariantCulture);
                          
                            // The update is staged on the table and sent to the service by
                            // ApplyEditsAsync below.
                            await ProductInventoryTable.UpdateFeatureAsync(FeaturesInfo);

                        }
                    }
                    // Edits are applied once per product, after all of its matching features have
                    // been updated.
                    IReadOnlyList<EditResult> editResults = await ProductInventoryTable.ApplyEditsAsync();
                    foreach (EditResult editResult in editResults)
                    {
                        // Each edit result is handled on its own: a failure shows an alert, and
                        // each success adds a transaction row.
                        if (editResult.CompletedWithErrors)
                        {
                            activityLoader.IsVisible = false;
                            await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        else
                        {

                            // Writes the RECONCILE transaction row using the transaction field and
                            // the two temporary balances set above for this product.
                            await InsertProductInventoryTransaction();
                            // True only while processing the last transaction, so the success
                            // alert and OnSaveReconcile come from the last product's successful
                            // results.
                            if (counter == ReconcileTransactionsList.Count)
                            {
                                await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                FieldSeeker.Models.AppSetting appSetting = new FieldSeeker.Models.AppSetting();
                                OnSaveReconcile.Invoke(this, appSetting);
                            }
                        }
                    }
                }
            }
            activityLoader.IsVisible = false;
            // The page closes once the loop ends, including when an edit reported errors; only an
            // exception skips this.
            await Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            activityLoader.IsVisible = false;
        }
    }

    //InventoryQuantityTransactions
    private async Task InsertProductInventoryTransaction()
    {
        // Adds one RECONCILE row to the product inventory transactions table, built from the
        // transaction field and the temporary balances that SaveFeatureData set just before
        // calling.
        try
        {
            var TransactionData = transaction;
            var ProductInventoryTransactionTable = await FieldSeekerMAUI.Helpers.Common.GetWebMapTable(Models.AppSetting.Layers.ProductInventoryTransactions);
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            // Field tech and vehicle come from AppSetting rather than from the card values.
            attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech); //FieldTech
            attributes.Add(AppSetting.Field.PRODUCT, TransactionData.ProductName); //Product
            // Computed in decimal and stored as double: an on-hand of "8.5" against an inventory
            // quantity of "10" gives -1.5, the change the reconcile applies.
            decimal _result = Convert.ToDecimal(TransactionData.ProductUnitsOnHand, CultureInfo.InvariantCulture) - Convert.ToDecimal(TransactionData.ProductInventoryQuantity);
            attributes.Add(AppSetting.Field.QTY, (double)_result); //Units on Hand - InventoryQuantity
            attributes.Add(AppSetting.Field.QTYUNIT, TransactionData.ProductUnit); //Unit
            attributes.Add(AppSetting.Field.INVLOC, AppSetting.VehicleName); //Vehicle
            attributes.Add(AppSetting.Field.TRANSACTIONTYPE, "RECONCILE"); //Transaction Type

            #region Adding additional Fields
            // The starting and ending balance fields are added only when the table defines them,
            // so the insert also works against a table that lacks those fields.
            if (ProductInventoryTransactionTable.Fields.Where(x => x.Name == "STARTINGBALANCE").Count() > 0)
            {
                attributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance); //Starting Balance
            }
            if (ProductInventoryTransactionTable.Fields.Where(x => x.Name == "ENDINGBALANCE").Count() > 0)
            {
                attributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance); //Ending Balance
            }
            #endregion

            // Empty comments are left out of the attributes entirely rather than written as empty
            // text.
            if (!string.IsNullOrEmpty(TransactionData.ProductComments))
            {
                attributes.Add(AppSetting.Field.Comments, TransactionData.ProductComments); //Comments
            }
            // The timestamp is written in UTC under the literal field name DATETIMESTAMP.
            DateTime timeutc = DateTime.UtcNow;
            attributes.Add("DATETIMESTAMP", timeutc);
            // The feature is created, added and applied only when the transactions table was
            // found.
            if (ProductInventoryTransactionTable != null)
            {
                //Create a new Feature Based on the feature inspection
                ArcGISFeature NewFeature = (ArcGISFeature)ProductInventoryTransactionTable.CreateFeature(attributes);

                //Asynchronously Add the Feature to the Feature Table
                await ProductInventoryTransactionTable.AddFeatureAsync(NewFeature);
                // Sends the added feature to the service; any result with errors hides the loader
                // and shows an alert, while exceptions are logged by the catch below.
                IReadOnlyList<EditResult> editResults = await ProductInventoryTransactionTable.ApplyEditsAsync();
                foreach (EditResult editResult in editResults)
                {
                    if (editResult.CompletedWithErrors)
                    {
                        activityLoader.IsVisible = false;
                        await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                    }
                }
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            activityLoader.IsVisible = false;
        }
    }


}
