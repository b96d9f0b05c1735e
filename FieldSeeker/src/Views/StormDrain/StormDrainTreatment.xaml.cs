/*
 * Storm drain treatment form. It loads the products that can treat storm drains and fills
 * ProductPicker with them behind a "Select Product" placeholder, then awaits CreateControls.
 * Handlers find controls in TreatmentStack by runtime type name and by the first dash-separated
 * part of their ClassId, so the quantity, treated area and area unit fields are looked up by field
 * name rather than held by reference. A quantity edit is checked against the selected product's
 * stock in WebmapViewModel.Quantity and sets the treated area, which in turn sets the acres field.
 * Start date and time edits are copied into the end pickers, and end edits are checked against the
 * start before Common.AddOrUpdateControl saves them.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.StormDrain
{
    public partial class StormDrainTreatment : ContentView
    {
        #region Variable

        /// <summary>
        /// Pickers read by the date and time handlers; they are null until assigned, and the start
        /// handlers return early while EndDatePicker or EndTimePicker is null.
        /// </summary>
        private List<PickerHelper> ObjPickerHelperList;
        public WebmapViewModel webmapViewModel { get; set; }
        private List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
        CustomDatePick ObjDatePicker;
        CustomTimePick ObjTimePicker;
        /// <summary>
        /// Output slot for double.TryParse in OnQtyTextChanged; qty takes its value only when the
        /// parse succeeds.
        /// </summary>
        double Number;
        string MeasureUnit;
        string FirstProductMeasureUnit;
        string SecondProductMeasureUnit;
        CustomPicker AreaUnitPicker;
        CustomDatePick EndDatePicker;
        CustomTimePick EndTimePicker;
        /// <summary>
        /// Last quantity that parsed; a failed parse leaves the previous value in place, and it is
        /// both checked against stock and divided by DefaultappRate.
        /// </summary>
        double qty;
        /// <summary>
        /// Divisor that turns a quantity into a treated area; zero means the area is not
        /// recalculated.
        /// </summary>
        private double DefaultappRate;
        private string ProductObjectID = string.Empty;
        private string ProductQtyUnit = string.Empty;
        private string FirstProductObjectID = string.Empty;
        private string FirstProductQtyUnit = string.Empty;
        private string SecondProductObjectID = string.Empty;
        private string SecondProductQtyUnit = string.Empty;
        ProductInventory FirstProductDetail = new ProductInventory();
        ProductInventory SecondProductDetail = new ProductInventory();
        /// <summary>
        /// Guards the constructor so this instance adds its submit handlers once.
        /// </summary>
        private bool isHandlerAttached = false;
        private bool isShowPopup = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Only this constructor binds the page; it stores the view model before BindTreatmentPage,
        /// which reads it straight away. BindTreatmentPage is async void and is not awaited, so the
        /// handlers below are attached while the product query is still running.
        /// </summary>
        public StormDrainTreatment(WebmapViewModel _webmapViewModel)
        {
            InitializeComponent();

            this.webmapViewModel = _webmapViewModel;

            BindTreatmentPage();

            if (!isHandlerAttached)
            {
                // Assignment replaces any handler stored earlier, while the static SubmitTreatment
                // event below gains one more subscriber for each instance built this way.
                AppSetting.SubmitButtonHandler = SubmitButton_Clicked;
                WebmapViewModel.SubmitTreatment += SubmitButton_Clicked;
                isHandlerAttached = true;
            }
        }

        /// <summary>
        /// Builds only the XAML tree: with no view model, no products are loaded and no submit
        /// handlers are attached.
        /// </summary>
        public StormDrainTreatment()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills ProductPicker and then awaits CreateControls, but only when at least one usable
        /// product is left besides the placeholder; each early return skips CreateControls. IsBusy
        /// is cleared on every path by the finally block, and exceptions are logged and shown
        /// instead of being thrown to the caller.
        /// </summary>
        public async void BindTreatmentPage()
        {
            try
            {
                string layerUrl = AppSetting.Layers.Product;
                Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
                // Builds: <StormDrain field> = '1' OR TYPE = 'Composite' AND ACTIVE = 1. Under
                // standard SQL precedence AND binds first, so the ACTIVE test applies only to the
                // Composite side.
                queryParams.WhereClause = AppSetting.Field.StormDrain + ' ' + "=" + ' ' + "'1'" + ' ' + "OR" + ' ' + "TYPE" + ' ' + "=" + ' ' + "'Composite'" + ' ' + "AND" + ' ' + "ACTIVE" + ' ' + "=" + ' ' + "1";
                queryParams.ReturnGeometry = false;
                List<Feature> features = new List<Feature>();
                // Offline reads come from local data through Common.GetFeatureData; online reads
                // query the web map's product table. Either way the result is kept in
                // webmapViewModel.FeaturesData. If the online table is not found, features stays
                // empty and the "no products" alert follows.
                if (AppSetting.IsOffline)
                {
                    var results = await Common.GetFeatureData(queryParams, layerUrl);
                    webmapViewModel.FeaturesData = features = results;
                }
                else
                {
                    ServiceFeatureTable productFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.Product);
                    if (productFeatureTable != null)
                    {
                        FeatureQueryResult results = await productFeatureTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                        var list = results.Fields;
                        webmapViewModel.FeaturesData = features = results.ToList();
                    }
                }

                if (features.Count > 0)
                {
                    ObservableCollection<string> ListGroup = new ObservableCollection<string>();
                    ProductPicker.Items.Clear();
                    // Placeholder at index 0; the text handlers treat SelectedIndex 0 as "no
                    // product chosen".
                    ListGroup.Add("Select Product");

                    foreach (var item in features)
                    {
                        string ProductName = item.GetAttributeValue(AppSetting.Field.Name).ToString();

                        // A layer product is offered only if the on-truck list has a product with
                        // the same name, ignoring case.
                        var filterData = webmapViewModel.GetAllProductList.Where(x => x.PRODUCT.ToLower() == ProductName.ToLower()).ToList();
                        if (filterData.ToList().Count > 0)
                        {
                            ListGroup.Add(ProductName);
                        }
                    }

                    //Here we can be removed combine product from product fiter list.
                    foreach (ProductInventory item in webmapViewModel.GetAllProductList)
                    {
                        // A composite product is one with both FIRSTPRODUCT and SECONDPRODUCT set.
                        // It is removed unless both of its parts are already listed, so a
                        // composite of A and B stays only when A and B both passed the filter
                        // above.
                        if (!string.IsNullOrEmpty(item.FIRSTPRODUCT) && !string.IsNullOrEmpty(item.SECONDPRODUCT))
                        {
                            if (!ListGroup.Contains(item.FIRSTPRODUCT) || !ListGroup.Contains(item.SECONDPRODUCT))
                            {
                                ListGroup.Remove(item.PRODUCT);
                            }
                        }

                    }
                    ProductPicker.Items = ListGroup;
                    if (ProductPicker.Items != null)
                    {
                        // A count of 1 means only the placeholder is left, so the alert is shown
                        // and CreateControls is skipped.
                        if (ProductPicker.Items.Count <= 1)
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "There are no storm drain products in on-truck inventory.", "OK");
                            webmapViewModel.IsBusy = false;
                            return;
                        }
                    }

                    webmapViewModel.IsBusy = false;
                    // For a group treatment, the label shows how many storm drains are selected.
                    if (webmapViewModel.StormDrainType == "TreatmentGroup")
                    {
                        LblStormDrain.IsVisible = true;
                        LblStormDrain.Text = "Total Storm Drain =" + webmapViewModel.TotalSelectedStormDarin.ToString();
                    }


                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "There are no products to use for treating storm drains.", "OK");
                    return;
                }

                await CreateControls();
                webmapViewModel.IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                webmapViewModel.IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
            finally
            {
                webmapViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps the acres field in step with the treated area field. Once a product is chosen it
        /// copies the area into the field named by TreatAcresInUpperCase, converting it first when
        /// the area unit picker is at index 1. With no product chosen it puts
        /// webmapViewModel.TreatArea back, so the area cannot be edited before a product is
        /// selected.
        /// </summary>
        void OnTreatAreaTextChanged(object sender, object e)
        {
            try
            {
                if(ProductPicker.SelectedIndex != 0)
                {
                    var ObjData = sender as CustomEntryField;

                    List<CustomEntryField> lstEntry = new List<CustomEntryField>();

                    foreach (var item in TreatmentStack.Children)
                    {
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            lstEntry.Add(((CustomEntryField)item));
                        }
                    }

                    // Entries are matched on the part of ClassId before the first dash, so for
                    // "QTY-..." that part is "QTY".
                    var InspMethodEntry = lstEntry.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAcresInUpperCase).ToList();
                    var TreatAreaEntry = lstEntry.Where(x => x.ClassId.Split('-')[0] == "TREATHECTARES").ToList();

                    var LstPicker = new List<CustomPicker>();

                    foreach (var item in TreatmentStack.Children)
                    {
                        if (item.GetType().Name == "CustomPicker")
                        {
                            LstPicker.Add(((CustomPicker)item));
                        }
                    }

                    var FilterAreaUnitPicker = LstPicker.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.AREAUNIT).ToList();

                    if(InspMethodEntry != null && InspMethodEntry.Count>0)
                    {
                        var InspEntry = InspMethodEntry[0];

                        // At area unit index 1 the value is multiplied by a fixed factor before it
                        // is copied; for example, 10000 becomes 0.2295684113865932. At any other
                        // index the text is copied unchanged.
                        if (FilterAreaUnitPicker[0] != null && FilterAreaUnitPicker[0].SelectedIndex == 1)
                        {
                            var acresValue = Convert.ToDouble(ObjData.Text) * 0.00002295684113865932;
                            // Small doubles print in exponent form, such as 2.2956E-05. Parsing
                            // that text into a decimal and printing it again writes it in plain
                            // digits instead.
                            decimal value = decimal.Parse(acresValue.ToString(), NumberStyles.Any);
                            var AcreValueInString = value.ToString();

                            InspEntry.Text = AcreValueInString;
                        }
                        else
                        {
                            InspEntry.Text = ObjData.Text;
                        }
                    }
                }
                else
                {
                    var lstEntry = new List<CustomEntryField>();

                    foreach (var item in TreatmentStack.Children)
                    {
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            lstEntry.Add(((CustomEntryField)item));
                        }
                    }

                    var AreaEntry = lstEntry.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAreaInUpperCase).ToList();
                    if (AreaEntry != null && AreaEntry.Count > 0)
                    {
                        var TreatArea = AreaEntry[0];
                        // The handler is detached while the text is set back, so the write does
                        // not run this method again.
                        TreatArea.TextChanged -= OnTreatAreaTextChanged;
                        TreatArea.Text = webmapViewModel.TreatArea;
                        TreatArea.TextChanged += OnTreatAreaTextChanged;
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Checks a quantity edit against the stock of the selected product and then sets the
        /// treated area to qty divided by DefaultappRate. With no product chosen it clears the
        /// quantity field instead.
        /// </summary>
        private async void OnQtyTextChanged(object sender, object e)
        {
            try
            {
                if(ProductPicker.SelectedIndex != 0)
                {
                    var ObjEntry = sender as CustomEntryField;

                    // The product is found by exact, case-sensitive name here, while
                    // BindTreatmentPage filtered ignoring case; when nothing matches, the "Max.
                    // available qty. is 0" branch below runs.
                    var SelectedProduct = ProductPicker.Items[ProductPicker.SelectedIndex].ToString();
                    var getallproducts = webmapViewModel.GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList();
                    if (getallproducts.Count > 0)
                    {
                        var Product = webmapViewModel.GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList()[0];

                        // The static WebmapViewModel.Quantity is updated only for positive stock;
                        // zero or negative stock leaves the limit set by an earlier product.
                        if (Product.QTY > 0)
                        {
                            WebmapViewModel.Quantity = Product.QTY;
                        }

                        var lstEntry = new List<CustomEntryField>();

                        foreach (var item in TreatmentStack.Children)
                        {
                            if (item.GetType().Name == "CustomEntryField")
                            {
                                lstEntry.Add(((CustomEntryField)item));
                            }
                        }

                        if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.QTY)
                        {
                            if (double.TryParse(ObjEntry.Text, out Number))
                            {
                                qty = Number;
                            }

                            // Over-stock entry: the alert is awaited, then the text is cleared
                            // with the handler detached, so clearing does not start this check
                            // again.
                            if (WebmapViewModel.Quantity < qty)
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!", "Max. available qty. is " + WebmapViewModel.Quantity.ToString(), "OK");
                                ObjEntry.TextChanged -= OnQtyTextChanged;
                                ObjEntry.Text = string.Empty;
                                ObjEntry.TextChanged += OnQtyTextChanged;
                                return;
                            }

                            var TreatAreaList = lstEntry.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAreaInUpperCase).ToList();
                            if (TreatAreaList != null && TreatAreaList.Count > 0)
                            {
                                var TreatArea = TreatAreaList[0];
                                if (DefaultappRate != 0)
                                {
                                    // Example: qty 6 with DefaultappRate 2 writes "3" into the
                                    // treated area, which in turn fires OnTreatAreaTextChanged if
                                    // that handler is attached to the field.
                                    TreatArea.Text = (qty / DefaultappRate).ToString();
                                }
                            }

                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "Max. available qty. is 0", "OK");
                        ObjEntry.TextChanged -= OnQtyTextChanged;
                        ObjEntry.Text = string.Empty;
                        ObjEntry.TextChanged += OnQtyTextChanged;
                        return;
                    }

                }
                else
                {
                    // With no product chosen, any typed quantity is cleared at once, with the
                    // handler detached during the write.
                    var lstEntry = new List<CustomEntryField>();

                    foreach (var item in TreatmentStack.Children)
                    {
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            lstEntry.Add(((CustomEntryField)item));
                        }
                    }

                    var QtyList = lstEntry.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.QTY).ToList();
                    if (QtyList != null && QtyList.Count > 0)
                    {
                        var Qty = QtyList[0];
                        Qty.TextChanged -= OnQtyTextChanged;
                        Qty.Text = string.Empty;
                        Qty.TextChanged += OnQtyTextChanged;
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Keeps an entry within the 32-bit integer range. The text is parsed as a 64-bit value, so
        /// numbers just past the range can still be read and compared. When one is out of range,
        /// its last character is dropped: "21474836470" becomes "2147483647". Text that does not
        /// parse makes Convert throw, and the error is only logged.
        /// </summary>
        void OnEntry_32TypeChanged(object sender, object e)
        {
            try
            {
                var ObjEntry = sender as CustomEntryField;

                if (ObjEntry.Text.Length > 0)
                {
                    var text = ((CustomEntryField)sender).Text;

                    var TextValue = Convert.ToInt64(ObjEntry.Text);
                    var MaxValue = int.MaxValue;
                    var MinValue = int.MinValue;

                    if (TextValue < MinValue || TextValue > MaxValue)
                    {
                        // The alert is not awaited, so the trim below happens at once. Setting
                        // Text raises the change again, and the shortened value is checked once
                        // more.
                        Application.Current.MainPage.DisplayAlert("Info!", "You can enter upto " + MaxValue.ToString(), "OK");

                        ObjEntry.Text = text.Remove(text.Length - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same bound check as OnEntry_32TypeChanged, but using AppConstant.Min16Value and
        /// Max16Value and a 32-bit parse. When the changed entry is the quantity field, the treated
        /// area is cleared first, on every keystroke.
        /// </summary>
        void OnEntry_16TypeChanged(object sender, object e)
        {
            try
            {
                var ObjEntry = sender as CustomEntryField;

                var lstEntry = new List<CustomEntryField>();

                foreach (var item in TreatmentStack.Children)
                {
                    if (item.GetType().Name == "CustomEntryField")
                    {
                        var entry = (CustomEntryField)item;
                        lstEntry.Add(entry);
                    }
                }

                if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.QTY)
                {
                    var TreatAreaList = lstEntry.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAreaInUpperCase).ToList();
                    if(TreatAreaList != null && TreatAreaList.Count > 0)
                    {
                          TreatAreaList[0].Text = string.Empty;
                    }
                }

                if (ObjEntry.Text.Length > 0)
                {
                    var text = ((CustomEntryField)sender).Text;

                    var TextValue = Convert.ToInt32(ObjEntry.Text);
                    var MaxValue = AppConstant.Max16Value;
                    var MinValue = AppConstant.Min16Value;

                    if (TextValue < MinValue || TextValue > MaxValue)
                    {
                        Application.Current.MainPage.DisplayAlert("Info!", "You can enter upto " + MaxValue.ToString(), "OK");

                        ObjEntry.Text = text.Remove(text.Length - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }



        void Cell_OnChanged(object sender, ToggledEventArgs e)
        {
            try
            {
                var selectedValue = string.Empty;
                var ObjSwitchCell = sender as SwitchCell;
                var Name = ObjSwitchCell.ClassId.Split('-')[0].Trim();

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// On a change to the end time, compares it with each start time picker (ClassId
        /// "STARTDATETIME-Date-True-True" or "STARTDATETIME-Date-False-True"). If the start time is
        /// later and ObjDatePicker's date is not before EndDatePicker's, it awaits an alert and
        /// resets EndTimePicker to the start time. The end picker is saved only when a start picker
        /// was found.
        /// </summary>
        private async void EndTimePicker_PropertyChanged(object sender, object e)
        {
            if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName.Equals("Time"))
            {
                var EndData = (CustomTimePick)sender;

                var filterStartDatePicker = new List<CustomTimePick>();
                foreach (var item in TreatmentStack.Children)
                {

                    if (item.GetType().Name == "CustomTimePick")
                    {
                        var ObjStartDatePicker = (CustomTimePick)item;
                        if (ObjStartDatePicker.ClassId == "STARTDATETIME-Date-True-True" || ObjStartDatePicker.ClassId == "STARTDATETIME-Date-False-True")
                        {
                            filterStartDatePicker.Add(ObjStartDatePicker);
                        }


                    }
                }
                if (filterStartDatePicker.Count > 0)
                {
                    foreach (var item3 in filterStartDatePicker)
                    {
                        var actionTime = new CustomTimePick { Time = DateTime.Now.TimeOfDay, FormatValue = "hh:mm tt" };

                        var ObjType = item3.GetType().Name;
                        var classId = item3.ClassId;
                        if (ObjType == "CustomTimePick")
                        {
                            actionTime = item3;
                            // Times are compared only when the start date is on or after the end
                            // date; for an end on a later day, an earlier clock time is accepted.
                            if (actionTime.Time > EndData.Time && ObjDatePicker.DateValue >= EndDatePicker.DateValue)
                            {
                                await Application.Current.MainPage.DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                                EndTimePicker.Time = actionTime.Time;
                            }
                        }
                    }
                    Common.AddOrUpdateControl(EndData);
                }
            }
        }
       
        /// <summary>
        /// Start date edits move the end date to the same day, so the end follows the start. The
        /// start picker is then saved. Nothing happens until both end pickers are set.
        /// </summary>
        private void StartDatePicker_DateChanged(object sender, object e)
        {
            if(EndDatePicker== null || EndTimePicker==null) 
                return ;
            var ObjStartDate = (CustomDatePick)sender;

            EndDatePicker.DateValue = ObjStartDate.DateValue;
            Common.AddOrUpdateControl(ObjStartDate);
        }
        /// <summary>
        /// Same as StartDatePicker_DateChanged for the time: the end time is set to the start time
        /// and the start picker is saved, but only for Time property changes.
        /// </summary>
        private void StartTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (EndDatePicker == null || EndTimePicker == null)
                return;
            
            if (e.PropertyName.Equals("Time"))
            {
                var ObjStartTime = (CustomTimePick)sender;
                EndTimePicker.Time = ObjStartTime.Time;
                Common.AddOrUpdateControl(ObjStartTime);
            }
        }
        /// <summary>
        /// Checks an end date change against each start date picker matched by the same two ClassId
        /// values. If the dates are equal and ObjTimePicker's time is after EndTimePicker's, only
        /// an alert is shown. If the start date is later, it alerts and then moves EndDatePicker
        /// back to the start date. The end picker is saved only when a start picker was found.
        /// </summary>
        private async void EndDatePicker_DateChanged(object sender, object e)
        {

            var EndData = (CustomDatePick)sender;

            var filterStartDatePicker = new List<CustomDatePick>();
            foreach (var item in TreatmentStack.Children)
            {

                if (item.GetType().Name == "CustomDatePick")
                {
                    var ObjStartDatePicker = (CustomDatePick)item;
                    if (ObjStartDatePicker.ClassId == "STARTDATETIME-Date-True-True" || ObjStartDatePicker.ClassId == "STARTDATETIME-Date-False-True")
                    {
                        filterStartDatePicker.Add(ObjStartDatePicker);
                    }


                }
            }
            if (filterStartDatePicker.Count > 0)
            {
                foreach (var item3 in filterStartDatePicker)
                {
                    var actionDate = new CustomDatePick { DateValue = DateTime.Now };
                    var actionTime = new CustomTimePick { Time = DateTime.Now.TimeOfDay, FormatValue = "hh:mm tt" };

                    var ObjType = item3.GetType().Name;
                    var classId = item3.ClassId;
                    if (ObjType == "CustomDatePick")
                    {
                        actionDate = item3;
                        if (actionDate.DateValue == EndData.DateValue && ObjTimePicker.Time > EndTimePicker.Time)
                        {
                            await Application.Current.MainPage.DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                        }

                        if (actionDate.DateValue > EndData.DateValue)
                        {
                            await Application.Current.MainPage.DisplayAlert("Information", "Finish Date can not be less than Start Date.", "Ok");
                            EndDatePicker.DateValue = actionDate.DateValue;
                        }
                    }
                }
                Common.AddOrUpdateControl(EndData);
            }
        }
        #endregion
    }
}
