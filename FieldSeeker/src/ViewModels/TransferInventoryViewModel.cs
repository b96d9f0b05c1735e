/*
 * Moves a quantity of one product from a warehouse or vehicle to another warehouse or vehicle,
 * writing the new balances into the ArcGIS ProductInventory table and a journal row into
 * ProductInventoryTransactions. The constructor takes the page's controls, starts loading both
 * tables, fills the from and to pickers through DataInsert, then attaches the picker selection
 * handlers. Those handlers turn display names into location codes held in TransferFrom and
 * TransferTo, and they load the product list and the source balance. Submitting checks the
 * selections, lowers the source row, lets InsertUpdate_WH_Truck raise or create the destination
 * row, and lets InsertProductInventoryTransaction write or update the journal, undoing earlier
 * writes when a later step reports failure. In Information mode the form shows a recorded transfer
 * with its pickers locked, and a save moves only the difference between the new quantity and the
 * recorded one.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Esri.ArcGISRuntime.Data;
using FieldSeekerMAUI.ViewModels;
using FieldSeeker.Enums;
using FieldSeeker.Controls;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Views.TruckInventory;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Models;
using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.UI.Controls;
using Microsoft.Maui.Devices;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Helpers;
using MauiPopup;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// View model for the transfer page; it relies on BaseViewModel for IsBusy and
    /// OnPropertyChanged and drives several controls directly through the references passed to its
    /// constructor, rather than through bindings alone.
    /// </summary>
    public class TransferInventoryViewModel : BaseViewModel
    {
        #region Variable Declaration

        /// <summary>
        /// Static, so every subscriber hears a save from any instance; it is raised with a fresh
        /// AppSetting after the source, destination and journal writes have all succeeded.
        /// </summary>
        public static event EventHandler<AppSetting> OnSaveReconcile;
        /// <summary>
        /// Holds one row per location and product with its QTY balance; the source row is lowered
        /// and the destination row is raised or created in it.
        /// </summary>
        ServiceFeatureTable? ProductInventoryFeatureTable;
        /// <summary>
        /// Journal table: Create mode adds a TRANSFER row here and Information mode updates the row
        /// whose OBJECTID matches the incoming record.
        /// </summary>
        ServiceFeatureTable? ProductInventoryTransactionFeatureTable;
        /// <summary>
        /// Incoming record that sets FeaturesMode and, in Information mode, the recorded locations,
        /// product, quantity, comments and balances; its QTY is the previous quantity that every
        /// balance change is measured against.
        /// </summary>
        TruckInventoryReview? ObjTruckInventoryReviewList;
        /// <summary>
        /// Points at the shared static warehouse list, to which DataInsert prepends a "Select
        /// Warehouse" entry, so picker index i matches list index i.
        /// </summary>
        ObservableCollection<WarehouseInventory> WareHouseInventoryListData;
        /// <summary>
        /// Starts as the shared vehicle list and is swapped by DataInsert for a copy with "Select
        /// Vehicle" first, keeping picker indexes aligned with this list.
        /// </summary>
        ObservableCollection<VehicleInventory> VehicleInventoryListData;
        /// <summary>
        /// Filled only by getProduct, with a "Select Product" entry at index 0; SaveFeatureData
        /// uses it to recover the stored spelling of the chosen product.
        /// </summary>
        ObservableCollection<ProductInventory> GetAllProductList;
        //Stored all warehouse and vehicle name
        string TransferFrom = string.Empty;
        /// <summary>
        /// Both hold location codes (the VALUE of a warehouse or vehicle entry), not display names;
        /// they feed the INVLOC where clauses and the journal's INVFROM and INVTO fields.
        /// </summary>
        string TransferTo = string.Empty;
        /// <summary>
        /// Source balance of the chosen product as loaded, before this transfer; it is the starting
        /// balance for the journal and the value written back when a later step fails.
        /// </summary>
        double TransferFromQuantity = 0;
        /// <summary>
        /// Destination balance as loaded in InsertUpdate_WH_Truck; it is written back to the
        /// destination row when the journal insert fails.
        /// </summary>
        double TransferToQuantity = 0;
        /// <summary>
        /// Lets ProductList run its body only once per view model.
        /// </summary>
        bool execute = true;
        /// <summary>
        /// Set to false in Information mode so that the end of DataInsert does not reload products
        /// for the source location.
        /// </summary>
        bool isInformation = true;
        //Storing balances for journal purpose
        double tempStartingBalance = 0;
        /// <summary>
        /// Written while the source and destination rows are computed and read afterwards by
        /// InsertProductInventoryTransaction, so these must be set before the journal row is
        /// written.
        /// </summary>
        double tempFromStartingBalance = 0;
        double tempEndingBalance = 0;
        double tempFromEndingBalance = 0;
        #endregion

        #region Properties


        /// <summary>
        /// Bound to the page buttons; both are assigned in the constructor after the form data has
        /// been set up.
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        public ICommand SubmitCommand { get; private set; }

        private string _transferFromTitle;
        /// <summary>
        /// Set to "Select Vehicle" or "Select Warehouse" by TransferFromClicked to match the kind
        /// of source list shown.
        /// </summary>
        public string TransferFromTitle
        {
            get { return _transferFromTitle; }
            set { _transferFromTitle = value; OnPropertyChanged("TransferFromTitle"); }
        }

        private string _transferToTitle;
        public string TransferToTitle
        {
            get { return _transferToTitle; }
            set { _transferToTitle = value; OnPropertyChanged("TransferToTitle"); }
        }

        /// <summary>
        /// The four balance texts are filled only in Information mode, from the balances stored on
        /// the recorded transfer.
        /// </summary>
        private string _txtFromStartingBalance;
        public string TxtFromStartingBalance
        {
            get { return _txtFromStartingBalance; }
            set { _txtFromStartingBalance = value; OnPropertyChanged("TxtFromStartingBalance"); }
        }

        private string _txtFromEndingBalance;
        public string TxtFromEndingBalance
        {
            get { return _txtFromEndingBalance; }
            set { _txtFromEndingBalance = value; OnPropertyChanged("TxtFromEndingBalance"); }
        }

        private string _txtStartingBalance;
        public string TxtStartingBalance
        {
            get { return _txtStartingBalance; }
            set { _txtStartingBalance = value; OnPropertyChanged("TxtStartingBalance"); }
        }

        private string _txtEndingBalance;
        public string TxtEndingBalance
        {
            get { return _txtEndingBalance; }
            set { _txtEndingBalance = value; OnPropertyChanged("TxtEndingBalance"); }
        }

        /// <summary>
        /// The four visibility flags start false and are turned on together in Information mode, so
        /// the balance fields appear only for a recorded transfer.
        /// </summary>
        private bool _fromStartingBalanceVisibility;
        public bool FromStartingBalanceVisibility
        {
            get { return _fromStartingBalanceVisibility; }
            set { _fromStartingBalanceVisibility = value; OnPropertyChanged("FromStartingBalanceVisibility"); }
        }

        private bool _fromEndingBalanceVisibility;
        public bool FromEndingBalanceVisibility
        {
            get { return _fromEndingBalanceVisibility; }
            set { _fromEndingBalanceVisibility = value; OnPropertyChanged("FromEndingBalanceVisibility"); }
        }

        private bool _startingBalanceVisibility;
        public bool StartingBalanceVisibility
        {
            get { return _startingBalanceVisibility; }
            set { _startingBalanceVisibility = value; OnPropertyChanged("StartingBalanceVisibility"); }
        }

        private bool _endingBalanceVisibility;
        public bool EndingBalanceVisibility
        {
            get { return _endingBalanceVisibility; }
            set { _endingBalanceVisibility = value; OnPropertyChanged("EndingBalanceVisibility"); }
        }

        //Display Transfer from Picker
        private bool _transferFromPickerIsEnabled = true;
        /// <summary>
        /// Information mode sets both picker flags to false so the recorded locations cannot be
        /// changed.
        /// </summary>
        public bool TransferFromPickerIsEnabled
        {
            get { return _transferFromPickerIsEnabled; }
            set { _transferFromPickerIsEnabled = value; OnPropertyChanged("TransferFromPickerIsEnabled"); }
        }
        //Display Transfer to Picker
        private bool _transferToPickerIsEnabled = true;
        public bool TransferToPickerIsEnabled
        {
            get { return _transferToPickerIsEnabled; }
            set { _transferToPickerIsEnabled = value; OnPropertyChanged("TransferToPickerIsEnabled"); }
        }

        /// <summary>
        /// Turned on once a source is chosen and off when no products are found or the source
        /// cannot be resolved; it is kept alongside ProductPicker.IsEnabled, which the code also
        /// sets directly.
        /// </summary>
        private bool _productPickerIsEnabled;
        public bool ProductPickerIsEnabled
        {
            get { return _productPickerIsEnabled; }
            set { _productPickerIsEnabled = value; OnPropertyChanged("ProductPickerIsEnabled"); }
        }

        /// <summary>
        /// Assigned as a new collection by getProduct, which also raises the change notification
        /// for the picker's list.
        /// </summary>
        private ObservableCollection<string> _productItems;
        public ObservableCollection<string> ProductItems
        {
            get { return _productItems; }
            set { _productItems = value; OnPropertyChanged("ProductItems"); }
        }

        //Storing Transfer from Dropdown 
        private List<string> _transferFromItems;
        public List<string> TransferFromItems
        {
            get { return _transferFromItems; }
            set { _transferFromItems = value; OnPropertyChanged("TransferFromItems"); }
        }

        //Storing Transfer To Dropdown  
        private List<string> _transferToItems;
        public List<string> TransferToItems
        {
            get { return _transferToItems; }
            set { _transferToItems = value; OnPropertyChanged("TransferToItems"); }
        }

        /// <summary>
        /// Turned on when a product other than the placeholder is chosen and in Information mode.
        /// </summary>
        private bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// These setters raise PropertyChanged only when the value really changes, unlike the plain
        /// setters above, which raise it on every assignment.
        /// </summary>
        private bool _isCancelButtonVisible;
        public bool IsCancelButtonVisible
        {
            get => _isCancelButtonVisible;
            set
            {
                if (_isCancelButtonVisible != value)
                {
                    _isCancelButtonVisible = value;
                    OnPropertyChanged(nameof(IsCancelButtonVisible));
                }
            }
        }

        private bool _isSubmitButtonVisible;
        public bool IsSubmitButtonVisible
        {
            get => _isSubmitButtonVisible;
            set
            {
                if (_isSubmitButtonVisible != value)
                {
                    _isSubmitButtonVisible = value;
                    OnPropertyChanged(nameof(IsSubmitButtonVisible));
                }
            }
        }


        private string _titleLableContent;
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set { _titleLableContent = value; OnPropertyChanged("TitleLableContent"); }
        }

        /// <summary>
        /// Kept false so the toggle controls do not show their single-tap and double-tap icons.
        /// </summary>
        private bool _isIconVisible;
        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }

        private bool _IsActionButtonVisible;
        public bool IsActionButtonVisible
        {
            get { return _IsActionButtonVisible; }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        #endregion


        #region BoolValueControl
        /// <summary>
        /// Toggle controls for the source and destination kind; ChangeButtonSetting sets IsToggled
        /// to true for a warehouse and false for a vehicle.
        /// </summary>
        BoolValueControl TransferFromControl = null;
        BoolValueControl TransferToControl = null;
        #endregion

        #region CustomPicker

        /// <summary>
        /// Each picker's ClassId ("Vehicle" or "Warehouse") records which list it currently shows;
        /// the submit messages and the selection handlers read it.
        /// </summary>
        CustomPicker TransferToPicker = null;
        CustomPicker TransferFromPicker = null;
        CustomPicker ProductPicker = null;

        #endregion CustomPicker

        #region CustomEntryField
        CustomEntryField QuantityEntry = null;
        CustomEntryField CommentsEntry = null;
        CustomEntryField UnitsEntry = null;
        #endregion

        #region StackLayout
        /// <summary>
        /// Passed to Common.ResetDataForm when the user cancels.
        /// </summary>
        StackLayout stacklayout = null;
        #endregion

        /// <summary>
        /// Takes the page's controls, loads the tables and list data, then wires commands and
        /// selection handlers; IsBusy stays true while this runs so that cancel is ignored during
        /// setup.
        /// </summary>
        public TransferInventoryViewModel(BoolValueControl transferFromControl, BoolValueControl transferToControl, CustomPicker transferFromPicker, CustomPicker transferToPicker, CustomPicker productPicker, CustomEntryField quantityEntry, CustomEntryField commentsEntry, CustomEntryField unitsEntry, TruckInventoryReview ObjTruckInventoryReview, StackLayout MainFormStackLayout)
        {
            //Do not display doubletap and singletap icon to toggle button
            IsIconVisible = false;
            IsActionButtonVisible = true;
            IsBusy = true;

            //Xaml Reference of transferFromControl
            TransferFromControl = transferFromControl;

            //Xaml Reference of transferToControl
            TransferToControl = transferToControl;

            //Xaml Reference of transferToPicker
            TransferToPicker = transferToPicker;

            //Xaml Reference of transferFromPicker
            TransferFromPicker = transferFromPicker;

            //Xaml Reference of productPicker
            ProductPicker = productPicker;

            //Xaml Reference of quantityEntry
            QuantityEntry = quantityEntry;

            //Xaml Reference of commentsEntry
            CommentsEntry = commentsEntry;
          
            // Attached here, before any other setup, so the length check also sees the comments
            // text that DataInsert fills in Information mode.
            CommentsEntry.TextChanged += CommentsEntry_TextChanged;

            //Xaml Reference of unitsEntry
            UnitsEntry = unitsEntry;

            //Xaml Reference of stackLayout
            stacklayout = MainFormStackLayout;

            ////Object of truck Inventory Review
            ObjTruckInventoryReviewList = ObjTruckInventoryReview;

            // LoadTable and DataInsert are async void and are not awaited, so the constructor
            // carries on once each reaches its first pending await; the table fields and later
            // picker state may be filled after the constructor has returned.
            LoadTable();
            DataInsert();

            // The commands run fire-and-forget handlers; OnSubmit and OnCancelled only catch
            // exceptions raised before the first await, and the called methods have their own
            // catch blocks.
            CancelCommand = new Command(() => OnCancelled());
            SubmitCommand = new Command(() => OnSubmit());

            // Handlers are attached only after DataInsert has returned to the constructor, so the
            // selections it makes synchronously are set without these handlers.
            TransferFromPicker.SelectionChanged += OnTransferFromPicker_SelectionChanged;
            ProductPicker.SelectionChanged += OnProductPicker_SelectionChanged;
            TransferToPicker.SelectionChanged += OnTransferToPicker_SelectionChanged;

            // Clears the busy flag even though DataInsert may still be awaiting its product lookup
            // at this point.
            IsBusy = false;
        }

        //Check whether comments entered text is greater than 250 or not
        private async void CommentsEntry_TextChanged(object sender, object e)
        {
            // Shows a notice once the comments exceed 250 characters; the text itself is left as
            // typed.
            if (CommentsEntry.Text.Length > 250)
            {
                // Detaching the handler while the alert is open keeps further text changes from
                // stacking more alerts; it is reattached once the alert is dismissed.
                CommentsEntry.TextChanged -= CommentsEntry_TextChanged;
                await Application.Current.MainPage.DisplayAlert("Info!", "Comments should be of 250 characters", "OK");
                CommentsEntry.TextChanged += CommentsEntry_TextChanged;
            }
        }

        /// <summary>
        /// Entry point of SubmitCommand; SaveFeatureData catches and logs its own exceptions and
        /// resets IsBusy.
        /// </summary>
        private void OnSubmit()
        {
            try
            {
                SaveFeatureData();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Save all Product Inventory details
        /// </summary>
        private async void SaveFeatureData()
        {
            try
            {
                IsBusy = true;
                // Index 0 of each picker is its "Select ..." entry and -1 means nothing chosen, so
                // any index at or below 0 counts as no choice.
                if (TransferFromPicker.SelectedIndex <= 0)
                {
                    // ClassId picks the wording of the message, so a vehicle source and a
                    // warehouse source get different prompts.
                    if (TransferFromPicker.ClassId == "Vehicle")
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please Select Transfer from Vehicle."));
                        return;
                    }
                    else
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please Select Transfer from Warehouse."));
                        return;
                    }
                }

                //Check for transfer to
                if (TransferToPicker.SelectedIndex <= 0)
                {

                    // Same check for the destination; the popup wording again follows ClassId.
                    if (TransferToPicker.ClassId == "Vehicle")
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please Select Transfer to Vehicle."));
                    }
                    else
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please Select Transfer to Warehouse."));
                    }
                    IsBusy = false;
                    return;
                }

                //Check for product
                if (ProductPicker.SelectedIndex <= 0)
                {
                    // The product check uses the same rule: index 0 is the "Select Product"
                    // placeholder.
                    IsBusy = false;
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Select Product"));
                    return;
                }

                //check for quantity size
                if (string.IsNullOrEmpty(QuantityEntry.Text))
                {
                    IsBusy = false;
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please Enter Quantity."));
                    return;
                }


                // A quantity of zero or less is rejected; text that is not a number throws here
                // and ends in the catch at the end of the method without a popup.
                if (Convert.ToDouble(QuantityEntry.Text) <= 0)
                {
                    IsBusy = false;
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please enter the quantity greater than 0."));
                    return;
                }


                // Source location code; in the where clause below, each single quote in it and in
                // the product name is doubled so the value stays inside its SQL string literal,
                // for example O'Hara becomes 'O''Hara'.
                string InvlocFrom = TransferFrom;
                string name = string.Empty;
                ProductInventory res = null;
                // Matches the chosen product case-insensitively against the list getProduct
                // loaded, so the query uses the spelling stored in the table; while that list is
                // null or has no match, the picker's own item is used.
                if (GetAllProductList != null)
                {
                    res = GetAllProductList.Where(x => x.PRODUCT.ToLower() == ProductPicker.SelectedItem.ToLower()).FirstOrDefault();
                }
                if (res != null)
                {
                    name = res.PRODUCT;
                }
                else
                {
                    name = ProductPicker.SelectedItem.ToString();
                }

                //Update feature from the ProductInventory table from Transfer From Warehouse/Truck
                QueryParameters queryFeatureParameters = new QueryParameters
                {
                    WhereClause = AppSetting.Field.INVLOC + " = '" + InvlocFrom?.Replace("'", "''") + "' AND " + AppSetting.Field.PRODUCT + " ='" + name?.Replace("'", "''") + "'",
                    ReturnGeometry = false
                };
                //Get Feature from the table
                FeatureQueryResult queryResult = await ProductInventoryFeatureTable.QueryFeaturesAsync(queryFeatureParameters, QueryFeatureFields.LoadAll);
                // Every row returned for this location and product is updated in the same way;
                // when none is returned, nothing is staged and the flow below reports failure.
                var queryFeaturesList = queryResult.ToList();
                ArcGISFeature FeaturesInfo;

                //update quantity in the ProductInventory table from Transfer From Warehouse/Truck
                if (queryFeaturesList.Any())
                {
                    foreach (var features in queryFeaturesList)
                    {
                        FeaturesInfo = (ArcGISFeature)features;
                        // The feature is loaded before its attributes are read and written.
                        await FeaturesInfo.LoadAsync();

                        if (!string.IsNullOrEmpty(QuantityEntry.Text))
                        {

                            double TransferFromFinalQty = 0;
                            if (ObjTruckInventoryReviewList.QTY.ToString() != "0" || ObjTruckInventoryReviewList.QTY.ToString() != "0.0")
                            {
                                // Entry below the incoming record's QTY: the difference goes back
                                // to the source. Example: source balance 40, recorded QTY 10,
                                // entry 7 gives 40 + (10 - 7) = 43. Arithmetic runs in decimal, so
                                // 0.3 - 0.1 yields 0.2 rather than a binary rounding remainder.
                                if (ObjTruckInventoryReviewList.QTY > Convert.ToDouble(QuantityEntry.Text))
                                {
                                    TransferFromFinalQty = (double)(Convert.ToDecimal(TransferFromQuantity) + (Convert.ToDecimal(ObjTruckInventoryReviewList.QTY) - Convert.ToDecimal(QuantityEntry.Text)));
                                }
                                else if (Convert.ToDouble(QuantityEntry.Text) > ObjTruckInventoryReviewList.QTY)
                                {
                                    // Entry above the recorded QTY: the extra is taken from the
                                    // source. With QTY 0, source 40 and entry 15 give 40 - (15 -
                                    // 0) = 25; an entry of 50 gives -10, which is refused below.
                                    TransferFromFinalQty = (double)(Convert.ToDecimal(TransferFromQuantity) - (Convert.ToDecimal(QuantityEntry.Text) - Convert.ToDecimal(ObjTruckInventoryReviewList.QTY)));
                                    // A negative result means the source lacks stock, so the
                                    // method returns before this row's quantity is changed or
                                    // staged.
                                    if (TransferFromFinalQty < 0)
                                    {
                                        IsBusy = false;
                                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Insufficient quantity available."));
                                        return;
                                    }
                                }
                                else if (Convert.ToDouble(QuantityEntry.Text) == ObjTruckInventoryReviewList.QTY)
                                {
                                    // When the entry equals the recorded QTY there is nothing to
                                    // move, so the user is asked to change the quantity and
                                    // nothing is written.
                                    TransferFromFinalQty = TransferFromQuantity;
                                    IsBusy = false;
                                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please change quantity first."));
                                    return;
                                }
                            }
                            else
                            {
                                TransferFromFinalQty = TransferFromQuantity - Convert.ToDouble(QuantityEntry.Text);
                            }

                            //Storing balances for journal purpose
                            tempFromStartingBalance = Convert.ToDouble(TransferFromQuantity);
                            // Source balances before and after, saved for the FROMSTARTINGBALANCE
                            // and FROMENDINGBALANCE journal fields.
                            tempFromEndingBalance = TransferFromFinalQty;

                            //update quantity value in table
                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = TransferFromFinalQty;
                        }
                        // UpdateFeatureAsync only stages the change in the table; ApplyEditsAsync
                        // below sends the staged edits.
                        await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    }
                }

                //Save changes to local geodatabase
                IReadOnlyList<EditResult> edits = await ProductInventoryFeatureTable.ApplyEditsAsync();

                // Only the first edit result decides the outcome: an error returns at once, and
                // success runs the destination and journal steps and then returns.
                foreach (EditResult edit in edits)
                {
                    // A failed source save stops here, before the destination or journal is
                    // touched.
                    if (edit.CompletedWithErrors == true)
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                        return;
                    }
                    else
                    {
                        //Insert transfer In ProductInventory table and insert record in ProductInventoryTransaction table
                        if (await InsertUpdate_WH_Truck(InvlocFrom) == true)
                        {
                            // Reached only when the source, destination and journal writes have
                            // all reported success.
                            IsBusy = false;
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature saved successfully."));

                            // InsertProductInventoryTransaction switches FeaturesMode from
                            // Information to Create when it finds no journal row, and then the
                            // else branch below runs.
                            if (ObjTruckInventoryReviewList.FeaturesMode == AppConstant.FeaturesMode.Information.ToString())
                            {
                                var save = new AppSetting();
                                OnSaveReconcile.Invoke(this, save);
                                //Remove review form from navigartion page
                                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count() - 2]);
                                // The page below this one was removed just above, so this pop
                                // lands two pages back in the navigation stack.
                                await Application.Current.MainPage.Navigation.PopAsync();
                                return;
                            }
                            else
                            {
                                // Create mode notifies subscribers and pops just this page.
                                var save = new AppSetting();
                                OnSaveReconcile.Invoke(this, save);
                                IsBusy = false;
                                await Application.Current.MainPage.Navigation.PopAsync();
                                return;
                            }
                        }
                        else
                        {
                            // The destination or journal step failed, so the source rows are reset
                            // to the balance loaded before this transfer and sent again.
                            IsBusy = false;
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                            //Rollback Changes
                            foreach (var features in queryFeaturesList)
                            {
                                FeaturesInfo = (ArcGISFeature)features;
                                await FeaturesInfo.LoadAsync();
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = TransferFromQuantity;
                                await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                            }
                            //Save changes to local geodatabase
                            await ProductInventoryFeatureTable.ApplyEditsAsync();
                            // The return value of this second ApplyEditsAsync is not checked
                            // before leaving.
                            return;
                        }
                    }
                }
                // Reached when ApplyEditsAsync returned no edit results, such as when no source
                // row matched the query.
                IsBusy = false;
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Insert transfer In ProductInventory table
        /// and 
        /// insert record in ProductInventoryTransaction table
        /// </summary>
        private async Task<bool> InsertUpdate_WH_Truck(string InvlocFrom)
        {
            // Success becomes the method's result; Flag records whether the destination already
            // had a row for the product, which picks update or insert and the matching rollback.
            bool Success = false;
            bool Flag = false;
            // Kept so a journal failure can undo the destination write: addedFeature for a new
            // row, destinationFeatures for updated ones.
            ArcGISFeature addedFeature = null;
            List<Feature> destinationFeatures = null;
            try
            {
                IsBusy = true;

                // TransferTo must already hold the destination code set by the picker handlers or
                // by DataInsert.
                string InvlocTo = TransferTo;

                // Looks up the destination's products to decide between raising an existing
                // balance and adding a new row.
                ObservableCollection<ProductInventory> ProductInventoryDataList = await ProductInventory.GetProductInventoryDataList(InvlocTo, "Transfer");

                //Update feature from the Product Inventory table from transfer To warehouse/truck if Product is there
                if (ProductInventoryDataList != null)
                {
                    foreach (ProductInventory objProduct in ProductInventoryDataList)
                    {
                        // The product name is compared exactly, case included, against the
                        // destination's entries.
                        if (ProductPicker.Items[ProductPicker.SelectedIndex] == objProduct.PRODUCT)
                        {
                            Flag = true;
                            TransferToQuantity = objProduct.QTY;
                            // A destination already below zero blocks the transfer; returning
                            // false makes SaveFeatureData restore the source balance.
                            if (TransferToQuantity < 0)
                            {
                                IsBusy = false;
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Transfer for this product is refused until the negative balance is resolved."));
                                // Waits one second before returning after the popup has been
                                // shown.
                                await Task.Delay(1000);
                                return false;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                // An existing destination row is found and updated by the same INVLOC and PRODUCT
                // where clause, with single quotes doubled.
                if (Flag)
                {
                    //Update feature from the Product Inventory table from transfer To warehouse/truck if Product is there
                    QueryParameters queryFeatureParameters = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.INVLOC + " = '" + InvlocTo?.Replace("'", "''") + "' AND " + AppSetting.Field.PRODUCT + " ='" + ProductPicker.Items[ProductPicker.SelectedIndex]?.Replace("'", "''") + "'",
                        ReturnGeometry = false
                    };
                    //Get Feature from the table
                    FeatureQueryResult queryResult = await ProductInventoryFeatureTable.QueryFeaturesAsync(queryFeatureParameters, QueryFeatureFields.LoadAll);
                    // Keeps the fetched rows so the rollback below can reset the same feature
                    // objects.
                    var queryFeaturesList = destinationFeatures = queryResult.ToList();
                    //update quantity in the ProductInventory table
                    foreach (ArcGISFeature FeaturesInfo in queryFeaturesList)
                    {
                        await FeaturesInfo.LoadAsync();

                        if (!string.IsNullOrEmpty(QuantityEntry.Text))
                        {
                            double TransferToFinalQty = 0;

                            // Entry below the incoming record's QTY: the destination gives back
                            // the difference. Example: destination 20, recorded QTY 10, entry 7
                            // gives 20 - (10 - 7) = 17.
                            if (ObjTruckInventoryReviewList.QTY > Convert.ToDouble(QuantityEntry.Text))
                            {
                                TransferToFinalQty = (double)(Convert.ToDecimal(TransferToQuantity) - (Convert.ToDecimal(ObjTruckInventoryReviewList.QTY) - Convert.ToDecimal(QuantityEntry.Text)));
                            }
                            else if (Convert.ToDouble(QuantityEntry.Text) > ObjTruckInventoryReviewList.QTY)
                            {
                                // Entry above the recorded QTY: the destination gains the extra.
                                // With QTY 0, destination 20 and entry 5 give 20 + 5 = 25,
                                // matching the 5 taken from the source.
                                TransferToFinalQty = TransferToQuantity + (Convert.ToDouble(QuantityEntry.Text) - ObjTruckInventoryReviewList.QTY);
                            }
                            else if (Convert.ToDouble(QuantityEntry.Text) == ObjTruckInventoryReviewList.QTY)
                            {
                                // Equal quantities leave the destination unchanged;
                                // SaveFeatureData has already stopped before this point in that
                                // case.
                                TransferToFinalQty = TransferToQuantity;

                            }

                            //Storing balances for journal purpose
                            tempStartingBalance = Convert.ToDouble(TransferToQuantity);
                            // Destination balances before and after, saved for the journal's
                            // STARTINGBALANCE and ENDINGBALANCE.
                            tempEndingBalance = TransferToFinalQty;

                            //Updating quantity value in table
                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = TransferToFinalQty;
                        }
                        // Staged per row and sent together by ApplyEditsAsync below.
                        await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    }
                    //Save changes to local geodatabase
                    IReadOnlyList<EditResult> edits1 = await ProductInventoryFeatureTable.ApplyEditsAsync();

                    // Success becomes true if any edit result completes without errors; each
                    // failed result shows its own popup.
                    foreach (EditResult edit in edits1)
                    {
                        if (edit.CompletedWithErrors)
                        {
                            IsBusy = false;
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                        }
                        else
                        {
                            // Success is never set back to false inside the loop.
                            Success = true;
                        }
                    }
                }
                else
                {
                    // No destination row for the product: a new one is created with the entered
                    // quantity as its balance.
                    Dictionary<string, object> newAttributes = new Dictionary<string, object>();
                    newAttributes.Add(AppSetting.Field.INVLOC, InvlocTo);

                    // PRODUCT is added only when a real product is selected, not the placeholder
                    // at index 0.
                    if (ProductPicker.SelectedIndex > 0)
                    {
                        newAttributes.Add(AppSetting.Field.PRODUCT, ProductPicker.Items[ProductPicker.SelectedIndex]);
                    }

                    // The new row's QTY is the whole entry, with no offset by the recorded QTY.
                    newAttributes.Add(AppSetting.Field.QTY, Convert.ToDouble(QuantityEntry.Text));
                    newAttributes.Add(AppSetting.Field.QTYUNIT, UnitsEntry.Text);

                    //Storing balances for journal purpose
                    tempStartingBalance = 0;
                    // A brand-new destination row starts from 0, so the journal records 0 to the
                    // entered quantity.
                    tempEndingBalance = (double)Convert.ToDecimal(QuantityEntry.Text);

                    // Created without geometry, since only attributes are stored.
                    var featuretoAdd = (ArcGISFeature)ProductInventoryFeatureTable.CreateFeature(newAttributes, null);
                    await ProductInventoryFeatureTable.AddFeatureAsync(featuretoAdd);
                    // Kept so the row can be deleted if the journal insert fails.
                    addedFeature = featuretoAdd;

                    //Save changes to local geodatabase
                    IReadOnlyList<EditResult> edits2 = await ProductInventoryFeatureTable.ApplyEditsAsync();

                    foreach (EditResult edit in edits2)
                    {
                        if (edit.CompletedWithErrors)
                        {
                            IsBusy = false;
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                        }
                        else
                        {
                            Success = true;
                        }
                    }
                }

                // The journal is written only after a destination write reported success.
                if (Success == true)
                {
                    // TransferFrom is passed as the source code and also becomes the journal's
                    // INVLOC.
                    Success = await InsertProductInventoryTransaction(TransferFrom, InvlocTo);
                    if (!Success)
                    {
                        // The journal row was not saved, so the destination balance is restored.
                        if (Flag)
                        {
                            // Puts the balance loaded before this transfer back on every updated
                            // destination row.
                            foreach (ArcGISFeature rollbackFeature in destinationFeatures)
                            {
                                rollbackFeature.Attributes[AppSetting.Field.QTY] = TransferToQuantity;
                                await ProductInventoryFeatureTable.UpdateFeatureAsync(rollbackFeature);
                            }
                        }
                        else if (addedFeature != null)
                        {
                            // A row added for this transfer is deleted instead.
                            await ProductInventoryFeatureTable.DeleteFeatureAsync(addedFeature);
                        }
                        // Sends the undo edits; the method then returns false, so SaveFeatureData
                        // undoes the source as well.
                        await ProductInventoryFeatureTable.ApplyEditsAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
            // False also when an exception was caught before Success was set.
            return Success;
        }


        /// <summary>
        /// Insert record in ProductInventoryTransaction table
        /// </summary>
        private async Task<bool> InsertProductInventoryTransaction(string InvlocFrom, string InvlocTo)
        {
            // Writes the journal entry for the transfer: a new row in Create mode, or an update of
            // the matching row in Information mode; any other FeaturesMode writes nothing and
            // returns false.
            bool Success = false;

            try
            {
                IsBusy = true;

                if (ObjTruckInventoryReviewList.FeaturesMode == AppConstant.FeaturesMode.Create.ToString())
                {
                    // Fetched separately only to check which balance fields the journal table
                    // defines.
                    var transactionTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
                    Dictionary<string, object> newAttributes = new Dictionary<string, object>
                    {
                        //Product transfer from truck
                        { AppSetting.Field.FieldTech, AppSetting.FieldTech }
                    };
                    if (ProductPicker.SelectedIndex > 0)
                    {
                        newAttributes.Add(AppSetting.Field.PRODUCT, ProductPicker.Items[ProductPicker.SelectedIndex]);
                    }
                    newAttributes.Add(AppSetting.Field.QTY, Convert.ToDouble(QuantityEntry.Text));
                    newAttributes.Add(AppSetting.Field.QTYUNIT, UnitsEntry.Text);
                    newAttributes.Add(AppSetting.Field.INVLOC, TransferFrom);
                    newAttributes.Add(AppSetting.Field.TRANSACTIONTYPE, "TRANSFER");
                    newAttributes.Add(AppSetting.Field.INVFROM, InvlocFrom);
                    newAttributes.Add(AppSetting.Field.INVTO, InvlocTo);
                    // Each balance is written only when the journal table has a field of that
                    // name, so tables without balance fields still accept the row.
                    if (transactionTable.Fields.Where(x => x.Name == "STARTINGBALANCE").Count() > 0)
                    {
                        newAttributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance);
                    }
                    if (transactionTable.Fields.Where(x => x.Name == "ENDINGBALANCE").Count() > 0)
                    {
                        newAttributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance);
                    }
                    if (transactionTable.Fields.Where(x => x.Name == "FROMSTARTINGBALANCE").Count() > 0)
                    {
                        newAttributes.Add(AppSetting.Field.FROMSTARTINGBALANCE, tempFromStartingBalance);
                    }
                    if (transactionTable.Fields.Where(x => x.Name == "FROMENDINGBALANCE").Count() > 0)
                    {
                        newAttributes.Add(AppSetting.Field.FROMENDINGBALANCE, tempFromEndingBalance);
                    }
                    // Comments are added only when the user typed some.
                    if (!string.IsNullOrEmpty(CommentsEntry.Text))
                    {
                        newAttributes.Add(AppSetting.Field.Comments, CommentsEntry.Text);
                    }

                    //Getting current system time
                    DateTime now = DateTime.UtcNow;
                    // Stored as UTC under the literal field name "DATETIMESTAMP".
                    newAttributes.Add("DATETIMESTAMP", now);

                    //Create the new feature
                    var featuretoAdd = (ArcGISFeature)ProductInventoryTransactionFeatureTable.CreateFeature(newAttributes, null);

                    //Update table
                    await ProductInventoryTransactionFeatureTable.AddFeatureAsync(featuretoAdd);

                    //Save changes to local geodatabase
                    IReadOnlyList<EditResult> edits = await ProductInventoryTransactionFeatureTable.ApplyEditsAsync();

                    // As above, any edit result without errors makes Success true.
                    foreach (EditResult edit in edits)
                    {
                        if (edit.CompletedWithErrors == true)
                        {
                            IsBusy = false;
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                        }
                        else
                        {
                            Success = true;
                        }
                    }
                }
                else if (ObjTruckInventoryReviewList.FeaturesMode == AppConstant.FeaturesMode.Information.ToString())
                {
                    //Update feature from the ProductInventoryTransaction table
                    QueryParameters queryFeatureParameters = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.ObjectId + " = " + ObjTruckInventoryReviewList.OBJECTID,
                        ReturnGeometry = false
                    };
                    //Get Feature from table
                    FeatureQueryResult queryResult = await ProductInventoryTransactionFeatureTable.QueryFeaturesAsync(queryFeatureParameters, QueryFeatureFields.LoadAll);
                    // The query matches the recorded row by OBJECTID, so normally at most one
                    // feature is returned.
                    var queryFeaturesList = queryResult.ToList();
                    //update quantity in the ProductInventoryTransaction table
                    if (queryFeaturesList != null && queryFeaturesList.Count > 0 && queryFeaturesList.Any())
                    {
                        ArcGISFeature FeaturesInfo;
                        // Quantity, locations and comments are overwritten; the four balances are
                        // set only when the loaded feature carries those attributes.
                        foreach (var features in queryResult)
                        {
                            FeaturesInfo = (ArcGISFeature)features;
                            await FeaturesInfo.LoadAsync();
                            if (!string.IsNullOrEmpty(QuantityEntry.Text))
                            {
                                double QTY = Convert.ToDouble(QuantityEntry.Text);
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = QTY;
                            }
                            FeaturesInfo.Attributes[AppSetting.Field.INVFROM] = InvlocFrom;
                            FeaturesInfo.Attributes[AppSetting.Field.INVTO] = InvlocTo;
                            // Comments are written even when empty, which replaces any earlier
                            // text.
                            FeaturesInfo.Attributes[AppSetting.Field.Comments] = CommentsEntry.Text;
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE] = tempStartingBalance;
                            }
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempEndingBalance;
                            }
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.FROMSTARTINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.FROMSTARTINGBALANCE] = tempFromStartingBalance;
                            }
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.FROMENDINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.FROMENDINGBALANCE] = tempFromEndingBalance;
                            }
                            // Staged here and sent once after the loop.
                            await ProductInventoryTransactionFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        //Save changes to local geodatabase
                        IReadOnlyList<EditResult> edits = await ProductInventoryTransactionFeatureTable.ApplyEditsAsync();

                        // Success rule as in Create mode: any error-free edit result sets it.
                        foreach (EditResult edit in edits)
                        {
                            if (edit.CompletedWithErrors == true)
                            {
                                IsBusy = false;
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Feature not saved successfully."));
                            }
                            else
                            {
                                Success = true;
                            }
                        }
                    }
                    else
                    {
                        //Insert ProductInventoryTransaction Feature in table
                        ObjTruckInventoryReviewList.FeaturesMode = AppConstant.FeaturesMode.Create.ToString();
                        // No recorded row was found, so FeaturesMode is switched to Create on the
                        // shared incoming record and the method runs again, inserting a new row;
                        // the change also steers SaveFeatureData's navigation choice afterwards.
                        Success = await InsertProductInventoryTransaction(InvlocFrom, InvlocTo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Returns whatever Success held when the exception was raised.
                Crashes.TrackError(ex);
                IsBusy = false;
                return Success;
            }
            return Success;

        }

        /// <summary>
        /// Entry point of CancelCommand; PopPage is async void, so only exceptions raised before
        /// its first await reach this catch.
        /// </summary>
        private void OnCancelled()
        {
            try
            {
                PopPage();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        private async void PopPage()
        {
            // Cancel is ignored while a load or save is running.
            if (!IsBusy)
            {
                if (await Application.Current.MainPage.DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel"))
                {
                    // Inputs are cleared only after the user confirms, and then the page is
                    // popped.
                    Common.ResetDataForm(stacklayout);
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
        }

        //As in xaml we are binding ItemsSource from code behind ex in xaml truckPicker.ItemsSource = TruckList; 
        //This method stored the Transfer from values in property and display drop down values
        private async void DataInsert()
        {
            // Sets up the pickers for the current FeaturesMode: Create starts a new
            // warehouse-to-vehicle transfer, and Information rebuilds the recorded transfer and
            // locks the form.
            try
            {
                //Inserting Select Transfer from Value  in list
                VehicleInventory ObjVehicle = new VehicleInventory();
                // Placeholder entries whose NAME and VALUE are both the "Select ..." text; they
                // sit at index 0 so a real choice always has an index above 0.
                ObjVehicle.NAME = "Select Vehicle";
                ObjVehicle.VALUE = "Select Vehicle";

                WarehouseInventory ObjWareHouse = new WarehouseInventory();
                ObjWareHouse.NAME = "Select Warehouse";
                ObjWareHouse.VALUE = "Select Warehouse";

                #region Warehouse Data
                // The placeholder is inserted straight into the shared static warehouse list, and
                // only when no entry with that name exists, so repeat visits do not add it twice.
                WareHouseInventoryListData = WarehouseInventory.WareHouseInventoryList;
                if (WareHouseInventoryListData != null)
                {
                    if (!WareHouseInventoryListData.Where(x => x.NAME == ObjWareHouse.NAME).Any())
                    {
                        WarehouseInventory.WareHouseInventoryList.Insert(0, ObjWareHouse);
                    }
                }
                #endregion
                #region Vehicle Data
                // The vehicle placeholder is checked by name the same way before a copy is made.
                VehicleInventoryListData = VehicleInventory.VehicleInventoryList;
                if (VehicleInventoryListData != null)
                {
                    if (!VehicleInventoryListData.Where(x => x.NAME == ObjVehicle.NAME).Any())
                    {
                        // A copy: the profile maps its vehicle picker onto the shared list by position.
                        VehicleInventoryListData = new ObservableCollection<VehicleInventory>(VehicleInventoryListData.Prepend(ObjVehicle));
                    }
                }
                #endregion

                #region TruckInventoryFeatureTable
                // Create mode: the source list shows warehouses and the destination list shows
                // vehicles.
                if (ObjTruckInventoryReviewList.FeaturesMode == AppConstant.FeaturesMode.Create.ToString())
                {
                    if (WareHouseInventoryListData != null)
                    {
                        // Picker items are built from the NAME values in list order, so picker
                        // index i matches WareHouseInventoryListData[i].
                        TransferFromItems = WareHouseInventoryListData.Select(x => x.NAME).ToList();

                        // Index 0 shows the "Select Warehouse" entry until a real warehouse is
                        // picked.
                        TransferFromPicker.SelectedIndex = 0;
                        var wareHouseTransferFromPicker = new ObservableCollection<string>(TransferFromItems);
                        TransferFromPicker.Items = wareHouseTransferFromPicker;

                        // A count of 2 means the placeholder plus a single warehouse, so that
                        // warehouse is chosen automatically and TransferFrom takes its code.
                        if (WareHouseInventoryListData.Count == 2)
                        {
                            //if only one warehouse
                            TransferFrom = WareHouseInventoryListData[1].VALUE;
                            TransferFromPicker.SelectedIndex = 1;
                            TransferFromPicker.SelectedItem = WareHouseInventoryListData[1].NAME;
                            TransferFromPicker.Placeholder = WareHouseInventoryListData[1].NAME;
                        }
                        else
                        {
                            // more than one warehouse
                            TransferFrom = "";
                            TransferFromPicker.SelectedIndex = 0;
                        }
                    }

                    if (VehicleInventoryListData != null)
                    {
                        // Destination items are the vehicle names, with "Select Vehicle" first.
                        TransferToItems = VehicleInventoryListData.Select(x => x.NAME).ToList();
                        var vehicleTransferToPicker = new ObservableCollection<string>(TransferToItems);
                        TransferToPicker.Items = vehicleTransferToPicker;

                        // Preselects the user's own vehicle as the destination when its code is
                        // found in the list; TransferTo holds the code and the index comes from
                        // the matching name.
                        if (AppSetting.VehicleName != null)
                        {
                            var RecordFound = VehicleInventoryListData.Where(x => x.VALUE == AppSetting.VehicleName).ToList();
                            if (RecordFound != null)
                            {
                                if (RecordFound.Count > 0)
                                {
                                    TransferTo = AppSetting.VehicleName;
                                    TransferToPicker.SelectedIndex = TransferToItems.IndexOf(RecordFound[0].NAME);
                                }
                            }
                        }
                    }
                }
                #endregion

                #region InformationMode
                else if (ObjTruckInventoryReviewList.FeaturesMode == AppConstant.FeaturesMode.Information.ToString())
                {
                    // Information mode loads the recorded source's products and fills the form
                    // from the incoming record.
                    isInformation = false;
                    // Awaited first so the product picker is filled before the location pickers
                    // are set.
                    await ProductList();

                    // Location codes of the recorded transfer, used by ChangeButtonSetting and the
                    // list choices below.
                    TransferFrom = ObjTruckInventoryReviewList.INVFROM;
                    TransferTo = ObjTruckInventoryReviewList.INVTO;

                    ChangeButtonSetting();

                    #region FromList
                    // Codes beginning with "Wa" or "WH" are treated as warehouses and all others
                    // as vehicles; the same test recurs throughout this method.
                    if (TransferFrom.StartsWith("Wa") || TransferFrom.StartsWith("WH"))
                    {
                        if (WareHouseInventoryListData != null)
                        {
                            // When the placeholder plus one warehouse are present, index 1 is
                            // chosen here, and the name lookup below then sets the index again.
                            TransferFromItems = WareHouseInventoryListData.Select(x => x.NAME).ToList();
                            var wareHouseTransferFromPicker = new ObservableCollection<string>(TransferFromItems);
                            TransferFromPicker.Items = wareHouseTransferFromPicker;
                            TransferFromPicker.SelectedIndex = 0;
                            if (WareHouseInventoryListData.Count == 2)
                            {
                                //if only one warehouse
                                TransferFrom = WareHouseInventoryListData[1].VALUE;
                                TransferFromPicker.SelectedIndex = 1;
                            }
                        }
                    }
                    else
                    {
                        if (VehicleInventoryListData != null)
                        {
                            TransferFromItems = VehicleInventoryListData.Select(x => x.NAME).ToList();
                            var vehicleTransferFromPicker = new ObservableCollection<string>(TransferFromItems);
                            TransferFromPicker.Items = vehicleTransferFromPicker;
                            TransferFromPicker.SelectedIndex = 0;
                        }
                    }
                    #endregion

                    #region ToList
                    // The destination list follows the same prefix rule, with no automatic choice.
                    if (TransferTo.StartsWith("Wa") || TransferTo.StartsWith("WH"))
                    {
                        if (WareHouseInventoryListData != null)
                        {
                            TransferToItems = WareHouseInventoryListData.Select(x => x.NAME).ToList();
                            var wareHouseTransferToPicker = new ObservableCollection<string>(TransferToItems);
                            TransferToPicker.Items = wareHouseTransferToPicker;
                        }
                    }
                    else
                    {
                        if (VehicleInventoryListData != null)
                        {

                            TransferToItems = VehicleInventoryListData.Select(x => x.NAME).ToList();
                            var vehicleTransferToPicker = new ObservableCollection<string>(TransferToItems);
                            TransferToPicker.Items = vehicleTransferToPicker;
                        }
                    }
                    #endregion

                    #region Display selected from and to item
                    // The recorded codes are turned into display names so the pickers can be set
                    // by name.
                    string InvForm = ObjTruckInventoryReviewList.INVFROM;
                    string InvTo = ObjTruckInventoryReviewList.INVTO;
                    if (InvTo.StartsWith("Wa") || InvTo.StartsWith("WH"))
                    {
                        // Indexing the first match throws when no entry has that code, and the
                        // catch at the end of this method then ends the setup there.
                        var RecordFound = WarehouseInventory.WareHouseInventoryList.Where(x => x.VALUE == InvTo).ToList()[0];
                        InvTo = RecordFound.NAME;

                    }

                    else
                    {
                        var RecordFound = VehicleInventory.VehicleInventoryList.Where(x => x.VALUE == InvTo).ToList()[0];
                        InvTo = RecordFound.NAME;
                    }

                    if (string.IsNullOrEmpty(InvForm))
                    {
                        var RecordFound = VehicleInventory.VehicleInventoryList.Where(x => x.VALUE == InvForm).ToList()[0];
                        InvTo = RecordFound.NAME;
                    }

                    // The source code is resolved by the same prefix rule into a warehouse or
                    // vehicle name.
                    if (InvForm.StartsWith("Wa") || InvForm.StartsWith("WH"))
                    {
                        var RecordFound = WarehouseInventory.WareHouseInventoryList.Where(x => x.VALUE == InvForm).ToList()[0];
                        InvForm = RecordFound.NAME;
                    }
                    else
                    {
                        var RecordFound = VehicleInventory.VehicleInventoryList.Where(x => x.VALUE == InvForm).ToList()[0];
                        InvForm = RecordFound.NAME;
                    }

                    // IndexOf returns -1 when the name is absent, which leaves the picker without
                    // a selection.
                    TransferFromPicker.SelectedIndex = TransferFromPicker.Items.ToList().IndexOf(InvForm);
                    TransferToPicker.SelectedIndex = TransferToPicker.Items.ToList().IndexOf(InvTo);

                    #endregion Display selected from and to item

                    // Shows the recorded quantity; it is also the baseline for the difference
                    // applied on save.
                    QuantityEntry.Text = ObjTruckInventoryReviewList.QTY.ToString();

                    // Offline, quantity and comments are read-only, so a recorded transfer cannot
                    // be changed.
                    if (AppSetting.IsOffline)
                    {
                        QuantityEntry.isEnabled = false;
                        CommentsEntry.isEnabled = false;
                    }
                    UnitsEntry.Text = ObjTruckInventoryReviewList.QTYUNIT;
                    CommentsEntry.Text = ObjTruckInventoryReviewList.Comments;

                    // The recorded balances are shown as text through the bound properties.
                    TxtStartingBalance = ObjTruckInventoryReviewList.STARTINGBALANCE.ToString();
                    TxtEndingBalance = ObjTruckInventoryReviewList.ENDINGBALANCE.ToString();
                    TxtFromStartingBalance = ObjTruckInventoryReviewList.FROMSTARTINGBALANCE.ToString();
                    TxtFromEndingBalance = ObjTruckInventoryReviewList.FROMENDINGBALANCE.ToString();

                    // Both the bound flags and the controls themselves are disabled so the
                    // locations and product stay fixed.
                    TransferFromPickerIsEnabled = false;
                    TransferToPickerIsEnabled = false;
                    ProductPickerIsEnabled = false;

                    //Disable Pickers and Controls
                    ProductPicker.isEnabled = false;
                    TransferFromControl.IsEnabled = false;
                    TransferToControl.IsEnabled = false;

                    if (AppSetting.IsOffline)
                    {
                        QuantityEntry.IsEnabled = false;
                        QuantityEntry.IsEnabled = false;
                    }

                    StartingBalanceVisibility = true;
                    EndingBalanceVisibility = true;
                    FromStartingBalanceVisibility = true;
                    FromEndingBalanceVisibility = true;
                    IsEnabled = true;

                    // DisableControl is set on both toggles in addition to their IsEnabled.
                    TransferFromControl.DisableControl = true;
                    TransferToControl.DisableControl = true;


                }
                #endregion

                // Runs when a source was chosen automatically, as with a single warehouse;
                // isInformation keeps it out of Information mode. The index reads the warehouse
                // list because Create mode fills the source picker from it.
                if (TransferFromPicker.SelectedIndex > 0 && isInformation)
                {
                    await getProduct(WareHouseInventoryListData[TransferFromPicker.SelectedIndex].VALUE.ToString());
                    ProductPicker.IsEnabled = true;
                    ProductPickerIsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handle Toggle button setting
        /// </summary>
        private void ChangeButtonSetting()
        {
            // IsToggled true stands for a warehouse and false for a vehicle, using the "Wa" or
            // "WH" code prefix.
            if (TransferFrom.StartsWith("Wa") || TransferFrom.StartsWith("WH"))
            {
                TransferFromControl.IsToggled = true;
            }
            else
            {
                TransferFromControl.IsToggled = false;
            }

            if (TransferTo.StartsWith("Wa") || TransferTo.StartsWith("WH"))
            {
                TransferToControl.IsToggled = true;
            }
            else
            {
                TransferToControl.IsToggled = false;
            }
        }

        /// <summary>
        /// Getting Product list from ProductInventory table
        /// </summary>
        private async Task ProductList()
        {
            // Fills the product picker for the recorded source location in Information mode and
            // loads that product's units, quantity and source balance into the form.
            try
            {
                string Invloc = string.Empty;
                // The execute flag makes this body run only once per view model.
                if (execute)
                {
                    execute = false;

                    Invloc = ObjTruckInventoryReviewList.INVFROM;
                    // A warehouse code must exist in the shared list; otherwise the user is told
                    // and nothing is loaded.
                    if (Invloc.StartsWith("Wa") || Invloc.StartsWith("WH"))
                    {
                        var RecordFound = WarehouseInventory.WareHouseInventoryList.Where(x => x.VALUE == Invloc).ToList();

                        if (RecordFound != null && RecordFound.Count > 0)
                        {
                            Invloc = RecordFound[0].VALUE;
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", Invloc + " WareHouse Not found", "OK");
                            return;
                        }
                    }
                    else
                    {
                        // A vehicle code with no match throws on indexing and ends in the catch
                        // below.
                        var RecordFound = VehicleInventory.VehicleInventoryList.Where(x => x.VALUE == Invloc).ToList()[0];
                        Invloc = RecordFound.VALUE;
                    }

                    // Products for the source location, which fill the picker with "Select
                    // Product" first.
                    var ProductInventoryDataList = await ProductInventory.GetProductInventoryDataList(Invloc, "Transfer");

                    #region ProductInventoryFeatureTable
                    if (ProductInventoryDataList != null)
                    {
                        // A new collection is placed on the picker; ProductItems and
                        // GetAllProductList are not set here.
                        ProductPicker.Items = new ObservableCollection<string>();
                        ProductPicker.Items.Add("Select Product");
                        foreach (ProductInventory product in ProductInventoryDataList)
                        {
                            ProductPicker.Items.Add(product.PRODUCT);
                        }
                    }

                    // Selects the recorded product by name; IndexOf gives -1 when it is not among
                    // the location's products.
                    ProductPicker.SelectedIndex = ProductPicker.Items.ToList().IndexOf(ObjTruckInventoryReviewList.PRODUCT);
                    ProductPicker.LabelText = "Select Product";
                    ProductPicker.SelectedItem = ObjTruckInventoryReviewList.PRODUCT;
                    ProductPicker.Placeholder = ObjTruckInventoryReviewList.PRODUCT;
                    ProductPicker.Text = ObjTruckInventoryReviewList.PRODUCT;
                    #endregion

                    #region GetAllProductInventoryFeatureTable
                    // Source details load only when the recorded product was found past the
                    // placeholder.
                    if (ProductInventoryDataList != null && ProductPicker.SelectedIndex > 0)
                    {
                        string product = string.Empty;

                        product = ProductPicker.SelectedItem.ToString();

                        var FilteredList = ProductInventoryDataList.Where(x => x.PRODUCT.ToLower() == product.ToLower()).FirstOrDefault();
                        // A product missing from the location's list is looked up in the
                        // all-products list for the same location, and the placeholder then offers
                        // 0 as the limit.
                        if (FilteredList == null)
                        {
                            // if no bin count show from all product table.
                            ProductInventory FilteredProduct = (await ProductInventory.GetAllProductInventoryDataList(Invloc)).Where(x => x.PRODUCT.ToLower() == product.ToLower()).FirstOrDefault();
                            if (FilteredProduct != null)
                            {
                                if (!AppSetting.IsOffline)
                                {
                                    QuantityEntry.IsEnabled = true;
                                }
                                QuantityEntry.Placeholder = "Please enter quantity upto 0";
                                UnitsEntry.Text = FilteredProduct.QTYUNIT;

                                // The recorded quantity is copied into the entry only when its
                                // text is neither "0" nor "0.0".
                                if (ObjTruckInventoryReviewList.QTY.ToString() != "0")
                                {
                                    if (ObjTruckInventoryReviewList.QTY.ToString() != "0.0")
                                    {
                                        QuantityEntry.Text = ObjTruckInventoryReviewList.QTY.ToString();
                                    }
                                }

                                // The source balance comes from the all-products entry, and
                                // SaveFeatureData measures its change from it.
                                TransferFromQuantity = FilteredProduct.QTY;
                            }
                        }
                        else
                        {
                            // The loop stops at the first entry whose name matches the filtered
                            // product exactly.
                            foreach (ProductInventory objProductInventory in ProductInventoryDataList)
                            {
                                if (FilteredList.PRODUCT == objProductInventory.PRODUCT)
                                {
                                    if (!AppSetting.IsOffline)
                                    {
                                        QuantityEntry.IsEnabled = true;
                                    }
                                    // The placeholder shows the available balance, for example
                                    // "Please enter quantity upto 12".
                                    QuantityEntry.Placeholder = "Please enter quantity upto " + objProductInventory.QTY.ToString();
                                    double Qty = 0;
                                    if (!string.IsNullOrEmpty(QuantityEntry.Text))
                                    {
                                        Qty = Convert.ToDouble(QuantityEntry.Text);
                                    }
                                    if (objProductInventory.QTY < Qty)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not available for this Product.", "OK");
                                        QuantityEntry.Text = "";
                                    }
                                    UnitsEntry.Text = objProductInventory.QTYUNIT;

                                    if (ObjTruckInventoryReviewList.QTY.ToString() != "0")
                                    {
                                        if (ObjTruckInventoryReviewList.QTY.ToString() != "0.0")
                                        {
                                            QuantityEntry.Text = ObjTruckInventoryReviewList.QTY.ToString();
                                        }
                                    }

                                    // The loaded balance becomes TransferFromQuantity, the
                                    // source's starting balance for the save.
                                    TransferFromQuantity = objProductInventory.QTY;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                    // Clears the busy flag only after a full run of the body.
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        //Loading fearture table
        private async void LoadTable()
        {
            // Loads both tables from the web map; either field stays null when its lookup throws,
            // and the exception is logged.
            try
            {
                // FromTable
                ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                // ToTable
                ProductInventoryTransactionFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Called with "VehicleTo" or "WarehouseTo" to switch the destination list and clear its
        /// selection; other values only refresh the handler.
        /// </summary>
        internal void TransferToClicked(string transferTo)
        {
            try
            {

                // Removing before adding keeps exactly one copy of the handler attached, however
                // often this runs.
                if (TransferToItems != null)
                {
                    TransferToPicker.SelectionChanged -= OnTransferToPicker_SelectionChanged;
                    TransferToPicker.SelectionChanged += OnTransferToPicker_SelectionChanged;
                }

                // Vehicle destination: the list is rebuilt from vehicle names, and ClassId records
                // the kind for later checks.
                if (transferTo == "VehicleTo")
                {
                    if (VehicleInventoryListData != null)
                    {
                        TransferToItems = new List<string>();
                        foreach (var Data in VehicleInventoryListData)
                        {
                            TransferToItems.Add(Data.NAME);
                        }
                        // ClassId tells SaveFeatureData and the selection handlers which list the
                        // picker now shows.
                        TransferToPicker.ClassId = "Vehicle";
                        // -1 clears the choice entirely, so the user must pick again.
                        TransferToPicker.SelectedIndex = -1;
                        TransferToPicker.LabelText = "Select Vehicle";
                        TransferToPicker.Placeholder = "";

                        TransferToPicker.Text = "";

                        TransferToPicker.SelectedItem = null;
                    }
                }

                else if (transferTo == "WarehouseTo")
                {
                    if (WareHouseInventoryListData != null)
                    {
                        TransferToItems = new List<string>();
                        foreach (var Data in WareHouseInventoryListData)
                        {
                            TransferToItems.Add(Data.NAME);
                        }
                        TransferToPicker.ClassId = "Warehouse";
                        // With one warehouse or several, the destination selection is cleared in
                        // the same way.
                        if (WareHouseInventoryListData.Count == 2)
                        {
                            // if only one warehouse
                            TransferToPicker.SelectedIndex = -1;
                            TransferToPicker.Placeholder = "";
                            TransferToPicker.Text = "";

                            TransferToPicker.SelectedItem = null;

                            TransferToPicker.LabelText = "Select Warehouse";

                        }
                        else
                        {
                            //if more than one warehouse
                            TransferToPicker.SelectedIndex = -1;
                            TransferToPicker.Placeholder = "";
                            TransferToPicker.Text = "";

                            TransferToPicker.SelectedItem = null;

                            TransferToPicker.LabelText = "Select Warehouse";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Selected Index Changed of Transfer From Picker
        /// Making visible quantity entry field
        /// handle transfer from and handle transfer to Picker
        /// Handle Singletap and Doubletap icon setting on toggle button 
        /// </summary>
        /// <param name="transferFrom"></param> Warehouse OR Vehicle
        internal void TransferFromClicked(string transferFrom)
        {
            // Called with "VehicleFrom" or "WarehouseFrom" to switch the source list; a change of
            // source clears the quantity, units and source balance.
            try
            {
                // The quantity stays disabled until a product is chosen for the new source.
                QuantityEntry.IsEnabled = false;
                QuantityEntry.Text = string.Empty;
                UnitsEntry.Text = string.Empty;
                TransferFromQuantity = 0;

                // UnHandle transfer from
                if (TransferFromItems != null)
                {
                    // Detach then attach, so each handler is attached once and not duplicated.
                    TransferFromPicker.SelectionChanged -= OnTransferFromPicker_SelectionChanged;
                    TransferFromPicker.SelectionChanged += OnTransferFromPicker_SelectionChanged;
                }

                // Unhandle Product Picker
                if (ProductItems != null)
                {
                    ProductPicker.SelectionChanged -= OnProductPicker_SelectionChanged;
                    ProductPicker.SelectionChanged += OnProductPicker_SelectionChanged;
                }

                try
                {
                    // Vehicle source: the list is rebuilt from vehicle names, TransferFrom is
                    // cleared, and index 0 shows the first entry, which DataInsert made "Select
                    // Vehicle" when it was absent.
                    if (transferFrom == "VehicleFrom")
                    {
                        if (VehicleInventoryListData != null)
                        {
                            TransferFromItems = new List<string>();
                            foreach (var Data in VehicleInventoryListData)
                            {
                                TransferFromItems.Add(Data.NAME);
                            }

                            // Clears the shown text and the stored code so a previous source
                            // cannot carry into the next save.
                            TransferFromPicker.Text = "";
                            TransferFrom = "";
                            TransferFromPicker.ClassId = "Vehicle";

                            // Index 0 is the placeholder and counts as no choice in
                            // SaveFeatureData.
                            TransferFromPicker.SelectedIndex = 0;

                            TransferFromTitle = "Select Vehicle";
                            TransferFromPicker.SelectedItem = null;
                            TransferFromPicker.Placeholder = VehicleInventoryListData[0].NAME;
                            
                            // When LabelText is null it becomes "" and the first name stays as
                            // placeholder; when it already holds text, that name moves into the
                            // label and the placeholder is cleared.
                            if (TransferFromPicker.Placeholder != "" && TransferFromPicker.LabelText == null)
                            {
                                TransferFromPicker.LabelText = "";
                                TransferFromPicker.Placeholder = VehicleInventoryListData[0].NAME;
                            }
                            if (TransferFromPicker.Placeholder != "" && TransferFromPicker.LabelText != "")
                            {
                                TransferFromPicker.LabelText = VehicleInventoryListData[0].NAME;
                                TransferFromPicker.Placeholder = "";
                            }
                        }

                    }

                    else if (transferFrom == "WarehouseFrom")
                    {
                        if (WareHouseInventoryListData != null)
                        {
                            TransferFromItems = new List<string>();
                            foreach (var Data in WareHouseInventoryListData)
                            {
                                TransferFromItems.Add(Data.NAME);
                            }
                            TransferFromPicker.ClassId = "Warehouse";
                            // A count of 2 is the placeholder plus one warehouse, which is
                            // selected at once.
                            if (WareHouseInventoryListData.Count == 2)
                            {
                                // if only one warehouse
                                TransferFromPicker.SelectedIndex = 1;
                                TransferFromPicker.LabelText = "Select Warehouse";
                                TransferFromPicker.SelectedItem = WareHouseInventoryListData[1].NAME;
                                TransferFromPicker.Placeholder = WareHouseInventoryListData[1].NAME;
                            }
                            else
                            {
                                // With several warehouses, index 0 shows the placeholder, and the
                                // label and placeholder follow the same rule as for vehicles.
                                TransferFromPicker.SelectedIndex = 0;
                                TransferFromPicker.SelectedItem = WareHouseInventoryListData[0].NAME;
                                //if more than one warehouse
                                TransferFromTitle = "Select Warehouse";
                                TransferFromPicker.Placeholder = WareHouseInventoryListData[0].NAME;
                                TransferFromPicker.Text = "";
                                if (TransferFromPicker.Placeholder != "" && TransferFromPicker.LabelText == null)
                                {
                                    TransferFromPicker.LabelText = "";
                                    TransferFromPicker.Placeholder = WareHouseInventoryListData[0].NAME;
                                }
                                if (TransferFromPicker.Placeholder != "" && TransferFromPicker.LabelText != "")
                                {
                                    TransferFromPicker.LabelText = WareHouseInventoryListData[0].NAME;
                                    TransferFromPicker.Placeholder = "";
                                }
                            } 
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Selected Index Changed of Product Picker
        /// Making visible quantity entry field
        /// </summary>
        internal async void OnProductPicker_SelectionChanged(object sender, object e)
        {
            // Reloads the source data for the newly chosen product: enables the quantity (unless
            // offline), shows the available balance and units, and stores the source balance.
            try
            {
                // Uses the source code set by the From handler; an empty code finds no products.
                string Invloc = TransferFrom;
                QuantityEntry.IsEnabled = false;
                QuantityEntry.Text = string.Empty;
                UnitsEntry.Text = string.Empty;
                // Clearing the balance keeps a previous product's stock from being used if no
                // match is found below.
                TransferFromQuantity = 0;
                IsEnabled = false;
                // Details load only when the picker's placeholder is not "Select Product";
                // IsEnabled stays false otherwise.
                if (ProductPicker.Placeholder.ToString() != "Select Product")
                {
                    IsEnabled = true;
                    // Products for the source location; a matching product gives the details
                    // below.
                    var ProductInventoryDataList = await ProductInventory.GetProductInventoryDataList(Invloc);

                    if (ProductInventoryDataList != null && ProductPicker.SelectedIndex > 0)
                    {
                        String product = String.Empty;

                        product = ProductPicker.SelectedItem.ToString();

                        // Matched case-insensitively against the chosen product.
                        var FilteredList = ProductInventoryDataList.Where(x => x.PRODUCT.ToLower() == product.ToLower()).FirstOrDefault();
                        // A product absent from the location's list is taken from the all-products
                        // list for the same location, and the placeholder shows 0 as the limit.
                        if (FilteredList == null)
                        {
                            // if no bin count show from all product. 
                            ProductInventory FilteredProduct = (await ProductInventory.GetAllProductInventoryDataList(Invloc)).Where(x => x.PRODUCT.ToLower() == product.ToLower()).FirstOrDefault();
                            if (FilteredProduct != null)
                            {
                                if (!AppSetting.IsOffline)
                                {
                                    QuantityEntry.IsEnabled = true;
                                }
                                QuantityEntry.Placeholder = "Please enter quantity upto 0";
                                UnitsEntry.Text = FilteredProduct.QTYUNIT;

                                // The recorded quantity is copied into the entry only when its
                                // text is neither "0" nor "0.0".
                                if (ObjTruckInventoryReviewList.QTY.ToString() != "0")
                                {
                                    if (ObjTruckInventoryReviewList.QTY.ToString() != "0.0")
                                    {
                                        QuantityEntry.Text = ObjTruckInventoryReviewList.QTY.ToString();
                                    }
                                }

                                TransferFromQuantity = FilteredProduct.QTY;
                            }
                        }
                        else
                        {
                            foreach (ProductInventory objProductInventory in ProductInventoryDataList)
                            {
                                if (FilteredList.PRODUCT == objProductInventory.PRODUCT)
                                {
                                    if (!AppSetting.IsOffline)
                                    {
                                        QuantityEntry.IsEnabled = true;
                                    }
                                    // The placeholder shows the source's available balance for the
                                    // chosen product.
                                    QuantityEntry.Placeholder = "Please enter quantity upto " + objProductInventory.QTY.ToString();
                                    double Qty = 0;
                                    if (!string.IsNullOrEmpty(QuantityEntry.Text))
                                    {
                                        Qty = Convert.ToDouble(QuantityEntry.Text);
                                    }
                                    if (objProductInventory.QTY < Qty)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not available for this Product.", "OK");
                                        QuantityEntry.Text = "";
                                    }
                                    UnitsEntry.Text = objProductInventory.QTYUNIT;

                                    if (ObjTruckInventoryReviewList.QTY.ToString() != "0")
                                    {
                                        if (ObjTruckInventoryReviewList.QTY.ToString() != "0.0")
                                        {
                                            QuantityEntry.Text = ObjTruckInventoryReviewList.QTY.ToString();
                                        }
                                    }

                                    // This balance is the base for the source's new balance on
                                    // save.
                                    TransferFromQuantity = objProductInventory.QTY;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Getting Transfer from(Vehicle or warehouse) and storing in in properties
        /// Handle transfer to and Product properties
        /// Setting 1) IsEnabled of product Picker and Display Product List
        ///         2) IsToggled of Transfer from wanted
        /// </summary>
        internal async void OnTransferFromPicker_SelectionChanged(object sender, object e)
        {
            // Resolves the chosen source and the current destination into codes, resolves a
            // same-location choice, and loads the source's products.
            try
            {
                string InvlocFrom = string.Empty;
                // The picker's LabelText decides the list: text containing "Vehicle" uses
                // vehicles, and anything else uses warehouses.
                string TransferFromProperty = ((CustomPicker)sender).LabelText;
                ProductPickerIsEnabled = true;
                // Re-attaching keeps a single product handler.
                if (ProductItems != null)
                {
                    ProductPicker.SelectionChanged -= OnProductPicker_SelectionChanged;
                    ProductPicker.SelectionChanged += OnProductPicker_SelectionChanged;
                }

                #region TransferFrom
                // Only a real choice past the placeholder sets TransferFrom; the name comes from
                // the picker's Placeholder and is matched case-insensitively.
                if (TransferFromPicker.SelectedIndex > 0)
                {
                    string SelectedItem = TransferFromPicker.Placeholder;
                    if (TransferFromProperty.Contains("Vehicle"))
                    {
                        var RecordFound = VehicleInventoryListData.Where(x => x.NAME.ToLower() == SelectedItem.ToLower()).FirstOrDefault();
                        InvlocFrom = RecordFound.VALUE;
                        TransferFrom = RecordFound.VALUE;
                    }
                    else
                    {
                        var RecordFound = WareHouseInventoryListData.Where(x => x.NAME.ToLower() == SelectedItem.ToLower()).FirstOrDefault();
                        InvlocFrom = RecordFound.VALUE;
                        TransferFrom = RecordFound.VALUE;
                    }
                }
                #region transfer to with transfer from
                // Also refreshes TransferTo from the destination picker's selected name, so both
                // codes are current before they are compared.
                if (TransferToPicker.SelectedIndex >= 0)
                {
                    if (TransferToPicker.ClassId == "Vehicle")
                    {
                        VehicleInventory inventory = (VehicleInventoryListData).Where(x => x.NAME == TransferToPicker.SelectedItem).FirstOrDefault();
                        if (inventory != null)
                        {
                            TransferTo = inventory.VALUE;
                        }
                    }
                    else
                    {
                        WarehouseInventory inventory = (WareHouseInventoryListData).Where(x => x.NAME == TransferToPicker.SelectedItem).FirstOrDefault();
                        if (inventory != null)
                        {
                            TransferTo = inventory.VALUE;
                        }
                    }
                }
                #endregion
                #region Vehicle To Vehicle
                // Source and destination must differ: when both are the user's own vehicle the
                // source returns to its placeholder, and when both are another location the source
                // is cleared and products are disabled.
                if (TransferFrom == TransferTo && TransferFrom == AppSetting.VehicleName)
                {
                    TransferFromPicker.SelectedIndex = 0;

                    TransferFromPicker.SelectedItem = null;
                    TransferFromPicker.Placeholder = "";
                    TransferFromPicker.Text = "";
                }
                else if (TransferFrom == TransferTo && TransferFrom != AppSetting.VehicleName)
                {
                    if (TransferFromPicker.ClassId == "Vehicle")
                    {
                        TransferFromPicker.SelectedItem = VehicleInventoryListData.Select(x => x.NAME).FirstOrDefault();
                        TransferFromPicker.SelectedIndex = -1;
                        TransferFromPicker.Placeholder = "";
                        TransferFromPicker.Text = "";
                    }
                    else
                    {
                        TransferFromPicker.SelectedItem = WareHouseInventoryListData.Select(x => x.NAME).FirstOrDefault();
                        TransferFromPicker.SelectedIndex = -1;
                        TransferFromPicker.Placeholder = "";

                        TransferFromPicker.Text = "";
                    }

                    // With products disabled, the product loading below is skipped.
                    ProductPicker.IsEnabled = false;
                }
                #endregion
                #endregion

                #region DisplayProduct
                // Products load only while the picker is enabled and a source code was resolved;
                // otherwise the product picker is turned off.
                if (ProductPicker.IsEnabled == true)
                {
                    if (InvlocFrom != "")
                    {
                        await getProduct(InvlocFrom);
                    }
                    else
                    {
                        ProductPickerIsEnabled = false;
                        ProductPicker.IsEnabled = false;
                    }
                }

                // Re-attaches the destination handler once whenever the destination is not the
                // user's own vehicle.
                if (TransferTo != AppSetting.VehicleName)
                {
                    TransferToPicker.SelectionChanged -= OnTransferToPicker_SelectionChanged;
                    TransferToPicker.SelectionChanged += OnTransferToPicker_SelectionChanged;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Getting Transfer to(Vehicle or warehouse) and storing in in properties
        /// Handle transfer from and Product properties
        /// Display Transfer from 
        /// </summary>
        internal void OnTransferToPicker_SelectionChanged(object sender, object e)
        {
            // Acts only when both pickers hold real choices; it resolves the destination code,
            // refreshes the source code and enables products when the two differ.
            try
            {
                if (TransferToPicker.SelectedIndex > 0)
                {
                    string TransferToProperty = ((CustomPicker)sender).LabelText;
                    // Without a real source choice, nothing further happens.
                    if (TransferFromPicker.SelectedIndex > 0)
                    {
                        string SelectedItem = TransferToPicker.Placeholder;
                        if (TransferToProperty.Contains("Vehicle"))
                        {
                            var RecordFound = VehicleInventoryListData.Where(x => x.NAME.ToLower() == SelectedItem.ToLower()).FirstOrDefault();
                            if (RecordFound != null)
                            {
                                TransferTo = RecordFound.VALUE;
                            }
                        }
                        else
                        {
                            var RecordFound = WareHouseInventoryListData.Where(x => x.NAME.ToLower() == SelectedItem.ToLower()).FirstOrDefault();
                            if (RecordFound != null)
                            {
                                TransferTo = RecordFound.VALUE;
                            }
                        }
                        // The source code is taken again from the source picker's selected name so
                        // the comparison below uses current values.
                        if (TransferFromPicker.SelectedIndex >= 0)
                        {
                            if (TransferFromPicker.ClassId == "Vehicle")
                            {
                                VehicleInventory inventory = (VehicleInventoryListData).Where(x => x.NAME == TransferFromPicker.SelectedItem).FirstOrDefault();
                                TransferFrom = inventory.VALUE;
                            }
                            else
                            {
                                WarehouseInventory inventory = (WareHouseInventoryListData).Where(x => x.NAME == TransferFromPicker.SelectedItem).FirstOrDefault();
                                TransferFrom = inventory.VALUE;
                            }

                        }

                        #region Vehicle To Vehicle
                        // Same-location rule as in the From handler: the user's own vehicle on
                        // both sides resets the source to its placeholder, and any other shared
                        // location clears the source and disables products.
                        if (TransferFrom == TransferTo && TransferFrom == AppSetting.VehicleName)
                        {
                            TransferFromPicker.SelectedIndex = 0;
                        }
                        else if (TransferFrom == TransferTo && TransferFrom != AppSetting.VehicleName)
                        {
                            if (TransferFromPicker.ClassId == "Vehicle")
                            {
                                TransferFromPicker.SelectedItem = VehicleInventoryListData.Select(x => x.NAME).FirstOrDefault();
                                TransferFromPicker.SelectedIndex = -1;
                                TransferFromPicker.Placeholder = "";
                                TransferFromPicker.Text = "";
                            }
                            else
                            {
                                TransferFromPicker.SelectedItem = WareHouseInventoryListData.Select(x => x.NAME).FirstOrDefault();
                            }
                            ProductPicker.IsEnabled = false;
                        }
                        #endregion

                        // Products are enabled only while both pickers hold a real choice.
                        if (TransferFromPicker.SelectedIndex > 0 && TransferToPicker.SelectedIndex > 0)
                        {
                            ProductPicker.IsEnabled = true;
                        }

                        // The source handler is re-attached once, as in the From handler.
                        if (TransferTo != AppSetting.VehicleName)
                        {
                            TransferFromPicker.SelectionChanged -= OnTransferFromPicker_SelectionChanged;
                            TransferFromPicker.SelectionChanged += OnTransferFromPicker_SelectionChanged;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Get Product from ProductInventory table
        /// based upon productValue
        /// </summary>
        private async Task getProduct(string productValue)
        {
            // Loads the products held at a location code into ProductItems and GetAllProductList,
            // putting "Select Product" first in both so their indexes line up.
            try
            {

                // A null list means the location has no products, and the picker is then disabled
                // with a notice.
                GetAllProductList = await ProductInventory.GetProductInventoryDataList(productValue);
                if (GetAllProductList != null)
                {
                    ProductInventory FilteredProduct = new ProductInventory();
                    FilteredProduct.PRODUCT = "Select Product";
                    // The placeholder entry has no quantity data; only its PRODUCT text is set.
                    GetAllProductList.Insert(0, FilteredProduct);
                    var productPicker = new ObservableCollection<string>(GetAllProductList.Select(x => x.PRODUCT));
                    ProductItems = productPicker;
                    ProductPicker.SelectedIndex = 0;
                }
                else
                {
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "There is no product available in this inventory."));
                    ProductPickerIsEnabled = false;
                    ProductPicker.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opens the truck inventory page; when the main page is not a NavigationPage, it is first
        /// wrapped in a new one so there is a stack to push onto.
        /// </summary>
        private async void NavigateToTruckInventory()
        {

            var transferInventoryNavigationPage = Application.Current.MainPage as Microsoft.Maui.Controls.NavigationPage;

            if (transferInventoryNavigationPage != null)
            {
                OnTruckInventory page = new OnTruckInventory();
                await transferInventoryNavigationPage.Navigation.PushAsync(page);
            }
            else
            {
                // Wrapping replaces Application.Current.MainPage, so the previous page becomes the
                // root of the new stack.
                var CurrentPage = Application.Current.MainPage;
                Application.Current.MainPage = new NavigationPage(CurrentPage);
                OnTruckInventory page = new OnTruckInventory();
                await (Application.Current.MainPage as Microsoft.Maui.Controls.NavigationPage).Navigation.PushAsync(page);
            }
        }
    }
}
