/*
 * Two view models for truck inventory screens. OnTruckInventoryViewModel builds a card for each
 * product on the current vehicle directly into a StackLayout supplied by its page, and opens the
 * reconcile, transfer and review pages. When the reconcile or transfer pages report a save, it
 * rebuilds those cards. ProductCalculatorViewModel fills two CustomPicker controls, one for
 * products and one for area units, from the vehicle's inventory and the app's measurement setting.
 * Given a site visit product dictionary, it instead preselects that product and shows the site
 * visit buttons.
 */
using FieldSeeker.Controls;
using FieldSeeker.Constants;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.TruckInventory;
using FieldSeekerMAUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CGColor = Microsoft.Maui.Graphics.Color;
using CGRect = Microsoft.Maui.Graphics.Rect;
using CGRectangle = Microsoft.Maui.Graphics.RectF;
using CGSize = Microsoft.Maui.Graphics.Size;
using Microsoft.AppCenter.Crashes;
using System.Windows.Input;
using FieldSeekerMAUI.Helpers;


namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// Creates its product cards in code instead of through bindings, so it needs the page's
    /// StackLayout when it is constructed.
    /// </summary>
    public class OnTruckInventoryViewModel:BaseViewModel
    {
        /// <summary>
        /// Holds the display label from AppSetting.VehicleLabelName. Data loading uses
        /// AppSetting.VehicleName instead.
        /// </summary>
        private string _vehicleNumber = string.Empty;
        public string VehicleNumber
        {
            get { return _vehicleNumber; }
            set
            {
                _vehicleNumber = value;
                OnPropertyChanged(nameof(VehicleNumber));
            }
        }
        /// <summary>
        /// Replaced with the latest query result on each BindProductQuantity run. A null result
        /// takes the "no product" popup branch.
        /// </summary>
        private ObservableCollection<ProductInventory> GetAllProductList;
        private bool _isIconVisible;
        private string _titleLableContent;
        private string _actionLableContent;
        public bool IsIconVisible
        {
            get
            {
                return _isIconVisible;
            }
            set
            {
                // Raises PropertyChanged only when the value actually changes, unlike the other
                // setters here.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }

        /// <summary>
        /// The container that BindProductQuantity clears and refills. The page owns it.
        /// </summary>
        StackLayout ProductStack;
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }

        public string ActionLableContent
        {
            get { return _actionLableContent; }
            set
            {
                _actionLableContent = value;
                OnPropertyChanged(nameof(ActionLableContent));
            }
        }

        public ICommand ReviewCommand { get; private set; }
        public ICommand TransferCommand { get; private set; }
        public ICommand ActionCommand { get; }
        public ICommand BackButtonClickedCommand { get; }
        /// <summary>
        /// BindProductQuantity is async void, so the constructor returns before the cards exist;
        /// loading goes on in the background.
        /// </summary>
        public OnTruckInventoryViewModel(StackLayout productStack)
        {
            ProductStack = productStack;
            VehicleNumber = AppSetting.VehicleLabelName;
            ReviewCommand = new Microsoft.Maui.Controls.Command(() => { ReviewClicked(); });
            TransferCommand = new Microsoft.Maui.Controls.Command(() => { TransferClicked(); });
            ActionCommand = new Command(OnAction);
            BindProductQuantity();
            // This is a static event, so a save on any transfer screen reloads this list, even
            // though TransferClicked opens that screen without attaching a handler. The page
            // detaches it with Release when it leaves the navigation stack.
            TransferInventoryViewModel.OnSaveReconcile += TransferInventory_OnSaveReconcile;
        }

        /// <summary>
        /// Detaches this list from the static transfer save event, so a closed page is not kept
        /// alive and reloaded by later saves.
        /// </summary>
        internal void Release()
        {
            TransferInventoryViewModel.OnSaveReconcile -= TransferInventory_OnSaveReconcile;
        }

        /// <summary>
        /// Rebuilds the card list from scratch: it fetches the vehicle's inventory, clears the
        /// stack, then adds one bordered card per product. Any exception is sent to
        /// Crashes.TrackError and clears IsBusy, so the caller never sees a failure. The
        /// constructor and both save handlers call it.
        /// </summary>
        internal async void BindProductQuantity()
        {
            try
            {
                IsBusy = true;
                GetAllProductList = new ObservableCollection<ProductInventory>();
                await ProductInventory.GetAllProductInventoryDataList(AppSetting.VehicleName, null);
                // This result is the list shown on screen. It is queried by
                // AppSetting.VehicleName, not by the label shown in VehicleNumber.
                GetAllProductList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName,null);
                // Clearing first keeps repeat reloads from the save handlers from stacking
                // duplicate cards under the old ones.
                if (ProductStack != null && ProductStack.Children.Count > 0)
                {
                    ProductStack.Children.Clear();
                }
                var stackLayout = ProductStack;
                // A null list shows the "no product" popup. An empty but non-null list just leaves
                // the stack blank, with no popup.
                if(GetAllProductList!=null)
                {
                    foreach (var itm in GetAllProductList)
                    {
                        // Items without a product name get no card, so the card count can be lower
                        // than the list count.
                        if (itm.PRODUCT != null)
                        {
                            // Four fixed 20-unit rows hold the label/value pairs for product and
                            // quantity. A 40-wide first column holds the icons, and the second
                            // column takes the rest.
                            var grid1 = new Grid()
                            {
                                AutomationId = "ProductGrid",
                                RowSpacing = 3
                            };
                            grid1.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                            grid1.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                            grid1.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                            grid1.RowDefinitions.Add(new RowDefinition() { Height = 20 });

                            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = 40 });
                            grid1.ColumnDefinitions.Add(new ColumnDefinition());

                            var img_box = new Image()
                            {
                                Source = "product_icon.png",
                                HeightRequest = 20,
                                Margin = new Thickness(0, 0, 15, 0)
                            };
                            var img_box1 = new Image()
                            {
                                Source = "quantity_icon.png",
                                HeightRequest = 20,
                                Margin = new Thickness(0, 0, 15, 0)
                            };
                            var ProductLabel = new Label
                            {
                                Text = "Product",
                                AutomationId = "Product",
                                TextColor = Colors.Black,
                                Opacity = 0.8,
                                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
                                FontSize = 12
                            };
                            var Product = new Label
                            {
                                Text = itm.PRODUCT,
                                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
                                TextColor = Colors.Black,
                                FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold,
                                FontSize = 12,
                                Margin = new Thickness(0, 0, 0, 0)
                            };

                            var ProductQtyLabel = new Label
                            {
                                Text = "Quantity",
                                AutomationId = "Quantity",
                                TextColor = Colors.Black,
                                Opacity = 0.8,
                                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
                                FontSize = 12
                            };
                            // For example, QTY 5 with QTYUNIT "gal" shows as "5 gal". ToString on
                            // QTYUNIT throws if it is null, and the catch below then ends the
                            // whole rebuild.
                            var ProductQty = new Label
                            {
                                Text = itm.QTY.ToString() + " " + itm.QTYUNIT.ToString(),
                                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
                                TextColor = Colors.Black,
                                FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold,
                                FontSize = 12
                            };
                            // Each icon spans two rows, so it sits beside its label/value pair:
                            // the product icon covers rows 0–1 and the quantity icon covers rows
                            // 2–3.
                            grid1.Add(img_box, 0, 0);
                            grid1.SetRowSpan(img_box, 2);
                            grid1.Add(ProductLabel, 1, 0);
                            grid1.Add(Product, 1, 1);
                            grid1.Add(ProductQtyLabel, 1, 2);
                            grid1.Add(ProductQty, 1, 3);
                            grid1.Add(img_box1, 0, 2);
                            grid1.SetRowSpan(img_box1, 2);
                            // The bottom margin of 15 spaces the stacked cards apart. The grid
                            // becomes the card's only content.
                            var secondBorder = new Microsoft.Maui.Controls.Border
                            {
                                Stroke = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                                Background = Microsoft.Maui.Graphics.Color.FromArgb("#FFF"),
                                StrokeThickness = 4,
                                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                                {
                                    CornerRadius = new Microsoft.Maui.CornerRadius(4)
                                },
                                Padding = new Microsoft.Maui.Thickness(15),
                                Margin = new Thickness(0, 0, 0, 15),
                                Content = grid1
                            };
                            stackLayout.Children.Add(secondBorder);
                        }

                    }
                    IsBusy = false;
                }
                else
                {
                    IsBusy = false;
                    await MauiPopup.PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "There is no product available in the "+AppSetting.VehicleLabelName));
                }
                IsBusy = false;
            }
            catch(Exception ex) {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opens the reconcile page only when online; offline it shows an info popup instead.
        /// </summary>
        async void OnAction()
        {
            try
            {
                if (!AppSetting.IsOffline)
                {
                    var ReconcileResult = new ReconcileInventory(null);
                    // This handler is attached to the new page instance, so a save on that page
                    // reloads this list.
                    ReconcileResult.OnSaveReconcile += ReconcileResult_OnSaveReconcile;
                    await Application.Current.MainPage.Navigation.PushAsync(ReconcileResult);
                    IsBusy = false;
                }
                else
                {
                    await MauiPopup.PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "This Functionality requires internet connectivity and not supported in offline mode."));
                }
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
        private void ReconcileResult_OnSaveReconcile(object sender, AppSetting e)
        {
            BindProductQuantity();
        }

        /// <summary>
        /// Opens the transfer page in create mode, and only when online. No handler is attached
        /// here: the static OnSaveReconcile subscription made in the constructor covers the reload
        /// after a save.
        /// </summary>
        async void TransferClicked()
        {
            try
            {
                if (!AppSetting.IsOffline)
                {
                    // FeaturesMode is passed as the string name of the Create enum value, not as
                    // the enum itself.
                    TruckInventoryReview review = new TruckInventoryReview
                    {
                        FeaturesMode = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString()
                    };
                    var Transfer = new TransferInventory(review);
                    await Application.Current.MainPage.Navigation.PushAsync(Transfer);
                }
                else
                {
                    await MauiPopup.PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "This Functionality requires internet connectivity and not supported in offline mode."));
                }
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
            }

        }
        private void TransferInventory_OnSaveReconcile(object sender, AppSetting e)
        {
            BindProductQuantity();
        }
        /// <summary>
        /// Unlike the reconcile and transfer actions, this has no offline check, so the review page
        /// opens in either mode.
        /// </summary>
        async void ReviewClicked()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Views.TruckInventory.ReviewInventory());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
    }


    /// <summary>
    /// Drives the product calculator screen in one of two modes. It is a site visit when a product
    /// dictionary is supplied, and plain calculator mode otherwise. The mode decides the title,
    /// which button set is visible, and what the product picker preselects.
    /// </summary>
    public class ProductCalculatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by BindProductInventry from Common.GetUlvBarrierProductList for code that reads
        /// it later.
        /// </summary>
        public List<ProductInventory> GetUlvProducts;
        /// <summary>
        /// The site visit fields keep their empty or zero defaults unless the matching dictionary
        /// key holds a non-empty value.
        /// </summary>
        string SiteVisitProduct = string.Empty;
        string SiteVistAreaUnit = string.Empty;
        string SiteVisiteQuantityUnit = string.Empty;
        bool IsSiteVisit;
        double SiteVisiteQuantity = 0.0;
        bool isFirst;
        /// <summary>
        /// A null value here means calculator mode. A non-null dictionary, even an empty one, means
        /// site visit mode.
        /// </summary>
        Dictionary<string, object> Product;
        /// <summary>
        /// Stays "Product Calculator" in site visit mode. BindData changes it only in calculator
        /// mode.
        /// </summary>
        private string _TitleLableContent = "Product Calculator";
        CustomPicker ProductPicker, AreaTreatedUnitPicker;
        private bool _IsEnabled;
        private bool _MainMenuButtons = true;
        public string TitleLableContent
        {
            get
            {
                return _TitleLableContent;
            }
            set
            {
                _TitleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
        private ObservableCollection<ProductInventory> _ProductInventoryData;
        private ObservableCollection<string> _AreaTreatedUnitItemSource;
        public ObservableCollection<ProductInventory> ProductInventoryData
        {
            get { return _ProductInventoryData; }
            set
            {
                _ProductInventoryData = value;
                OnPropertyChanged(nameof(ProductInventoryData));
            }
        }
        public ObservableCollection<string> AreaTreatedUnitItemSource
        {
            get { return _AreaTreatedUnitItemSource; }
            set
            {
                _AreaTreatedUnitItemSource = value;
                OnPropertyChanged(nameof(AreaTreatedUnitItemSource));
            }
        }

        private bool _SiteVisitButtons;
        public bool SiteVisitButtons
        {
            get { return _SiteVisitButtons; }
            set
            {
                _SiteVisitButtons = value;
                OnPropertyChanged(nameof(SiteVisitButtons));
            }
        }

        public bool MainMenuButtons
        {
            get { return _MainMenuButtons; }
            set
            {
                _MainMenuButtons = value;
                OnPropertyChanged(nameof(MainMenuButtons));
            }
        }
        private bool _isIconVisible = false;
        private bool _IsActionButtonVisible;
        public bool IsIconVisible
        {
            get
            {
                return _isIconVisible;
            }
            set
            {
                if(_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }
        public bool IsActionButtonVisible
        {
            get
            {
                return _IsActionButtonVisible;
            }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        /// <summary>
        /// Leaves the collections, pickers and Product null, so the loading methods cannot run on
        /// an instance built this way.
        /// </summary>
        public ProductCalculatorViewModel()
        {

        }

        /// <summary>
        /// Index 0 of both lists is a "Select …" placeholder, and real entries are appended after
        /// it. BindData's task is not awaited, so construction finishes before the data arrives.
        /// </summary>
        public ProductCalculatorViewModel(CustomPicker _ProductPicker, CustomPicker _AreaTreatedUnitPicker, Dictionary<string, object> _Product = null)
        {
            IsIconVisible = false;
            IsActionButtonVisible = false;    
            ProductInventoryData = new ObservableCollection<ProductInventory>();
            AreaTreatedUnitItemSource = new ObservableCollection<string>();
            Product = _Product;
            ProductInventoryData.Add(new ProductInventory { PRODUCT = "Select Product" });
            AreaTreatedUnitItemSource.Add("Select Area Treated Unit");
            ProductPicker = _ProductPicker;
            AreaTreatedUnitPicker = _AreaTreatedUnitPicker;
            BindData();
           
        }

        /// <summary>
        /// Works out the mode, reads the site visit values, then loads the pickers for the current
        /// vehicle. With no vehicle, it shows an alert and pops the page. Unlike
        /// BindProductInventry, it clears IsBusy and rethrows on failure.
        /// </summary>
        async Task BindData()
        {
            try
            {
                // Posted to the main thread because the property drives UI, and the constructor
                // may run this off it.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                // Together with the delay in BindProductInventry, the pickers fill about four
                // seconds after construction.
                await Task.Delay(2000);
                IsSiteVisit = Product != null;
                if (IsSiteVisit)
                {
                    isFirst = true;
                    // A key is read only if it is present, not null and not empty text. Anything
                    // else keeps the field's default.
                    if (Product.ContainsKey("Product") && Product["Product"] != null && Product["Product"].ToString() != "")
                    {
                        SiteVisitProduct = Product["Product"].ToString();
                    }
                    if (Product.ContainsKey("AreaTreatedUnit") && Product["AreaTreatedUnit"] != null && Product["AreaTreatedUnit"].ToString() != "")
                    {
                        SiteVistAreaUnit = Product["AreaTreatedUnit"].ToString();
                    }
                    if (Product.ContainsKey("QuantityUsed") && Product["QuantityUsed"] != null && Product["QuantityUsed"].ToString() != "")
                    {
                        SiteVisiteQuantity = Convert.ToDouble(Product["QuantityUsed"]);
                    }
                    if (Product.ContainsKey("QuantityUnit") && Product["QuantityUnit"] != null && Product["QuantityUnit"].ToString() != "")
                    {
                        SiteVisiteQuantityUnit = Product["QuantityUnit"].ToString();
                    }
                    SiteVisitButtons = true;
                    MainMenuButtons = false;
                }
                else if (IsSiteVisit == false)
                {
                    TitleLableContent = "Treatment Product Calculator";
                    SiteVisitButtons = false;
                    MainMenuButtons = true;
                }
                string VehicleNumber = AppSetting.VehicleName;
               
                // Clears the unit selection before BindProductInventry replaces the unit picker's
                // items.
                AreaTreatedUnitPicker.SelectedIndex = -1;
                if (VehicleNumber != null && VehicleNumber != string.Empty)
                {
                    await BindProductInventry(VehicleNumber);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "There is no vehicle available", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }   
                IsBusy = false;

            }
            catch (Exception)
            {
                IsBusy = false;
                throw;
            }
        }

        /// <summary>
        /// Appends the vehicle's products after the placeholder and hands their names to the
        /// product picker. It then adds the two area units for the measurement system and selects
        /// the first real unit. Errors are tracked and not rethrown. On success it leaves IsBusy
        /// set, and BindData clears it afterwards.
        /// </summary>
        public async Task BindProductInventry(string VehicleNumber)
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                await Task.Delay(2000);
                ObservableCollection<ProductInventory> ProductInventoryList = await ProductInventory.GetProductInventoryDataList(VehicleNumber, null);
                GetUlvProducts =await FieldSeekerMAUI.Helpers.Common.GetUlvBarrierProductList();
                // After the main constructor the placeholder makes Count at least 1, so this
                // branch in practice turns on whether the query returned a list. An empty list
                // still enters it, leaving only the placeholder.
                if (ProductInventoryData != null && ProductInventoryData.Count > 0 && ProductInventoryList != null)
                {
                    ProductPicker.Items.Clear();

                    foreach (var item in ProductInventoryList)
                    {
                            ProductInventoryData.Add(item);
                    }
                    // Names follow the collection's order. For example, products A and B give
                    // ["Select Product", "A", "B"].
                    ObservableCollection<string> ProductItemSource = new(ProductInventoryData.Select(x => { return x.PRODUCT; }));
                    ProductPicker.Items = ProductItemSource;
                    // Calculator mode selects the placeholder at index 0. Site visit mode looks up
                    // the visit's product by name, and IndexOf gives -1 when that name is not
                    // among the items.
                    if (!IsSiteVisit)
                    {
                        ProductPicker.SelectedIndex = 0;
                    }
                    else
                    {
                        if (SiteVisitProduct != null)
                        {
                            ProductPicker.SelectedIndex = ProductPicker.Items.IndexOf(SiteVisitProduct);
                        }
                    }
                }
                else
                {
                    // After this alert and page pop, the method still goes on to fill the unit
                    // picker below.
                    await Application.Current.MainPage.DisplayAlert("Info!", "There is no product available.", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                AreaTreatedUnitPicker.Items.Clear();
                // The check ignores case, so "us" and "US" both select the US units. A null
                // MeasureMentType throws here and ends up in the catch.
                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                {
                    AreaTreatedUnitItemSource.Add("acre");
                    AreaTreatedUnitItemSource.Add("sq ft");
                }
                else
                {
                    AreaTreatedUnitItemSource.Add("sq m");
                    AreaTreatedUnitItemSource.Add("ha");
                }
                AreaTreatedUnitPicker.Items = AreaTreatedUnitItemSource;
                // Index 1 skips the placeholder: "acre" is selected for US measurements and "sq m"
                // otherwise.
                AreaTreatedUnitPicker.SelectedIndex = 1;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
    }
}
