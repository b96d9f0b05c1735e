/*
 * Code-behind for a page that enters or shows a spray location record from a dictionary of
 * attribute values. The constructor keeps that dictionary, the location type and the features
 * mode. setDafaultData then fills the area, length, start and finish date-time pickers and the
 * unit pickers from the dictionary and the measurement setting, and looks up the selected
 * product's available quantity. Only after writing these initial values does it attach the
 * product, unit, flow-rate, fog-hour and quantity handlers. Fog-hour and flow-rate edits feed a
 * chain: FogHoursTextChanged checks the hours against the start-to-finish span and calls
 * TotalSparyMiles and TotalQuantityUsed, while FlowRateTextChanged calls TotalQuantityUsed; they
 * share FogHours, FlowRate and Quantity, and the isTextChanged, isLoading and IsBusy flags
 * suppress work or alerts.
 */
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ValidationBehavior;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    #region Properties

    List<string> SwitchCellSelectedValueList = new List<string>();
    StackLayout MainFormLayout;
    StackLayout TreatMentFormLayout;
    public bool IsAttachment { get; set; }

    public bool IsNavigation { get; set; }

    double Number = 0;

    public static NewLocationType NewLocationType { get; set; }

    #endregion Custom Properties

    #region Instance Variable
    CustomPicker AreaUnitPicker;
    /// <summary>
    /// Attribute values of the record passed to the constructor. setDafaultData reads PolygonArea,
    /// LineLength, the start and finish date-time fields and QTY from it, and FlowRateTextChanged
    /// reads TREATMENTHOURS.
    /// </summary>
    Dictionary<string, object> ObjAttributesValueDictionary;
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    /// <summary>
    /// Mode name from the FeaturesMode entry, compared with AppConstant.FeaturesMode names. It
    /// decides how stored dates are converted and whether the treated area follows the spray
    /// distance.
    /// </summary>
    string Featuresmode = string.Empty;
    DateTime MiniEndDate = DateTime.Today;
    string ZoneArea = string.Empty;
    CustomDatePick EndDatePicker;
    CustomTimePick EndTimePicker;
    CustomDatePick StartDatePicker;
    CustomTimePick StartTimePicker;
    CustomDatePick TreatDatePicker;
    CustomTimePick TreatTimePicker;
    CustomDateTimePicker EndDateTimePicker;
    CustomDateTimePicker StartDateTimePicker;
    CustomDateTimePicker TreatDateTimePicker;
    List<PickerHelper> ObjPickerHelperList;
    #endregion Instance Variable

    #region Private Variable

    /// <summary>
    /// Available quantity of the selected product, taken from GetAllProductList or else from the
    /// record's QTY. TotalQuantityUsed caps its result at this value when it is above zero.
    /// </summary>
    private double Quantity;
    string QuantityUnit = string.Empty;
    private double tempStartingBalance;
    private double tempEndingBalance;
    bool bindingPickerValue = false;
    /// <summary>
    /// When true, the fog-hour and flow-rate handlers return before any calculation.
    /// </summary>
    bool isTextChanged;
    string SelectedProduct = string.Empty;
    public bool IsLengthChanged;

    /// <summary>
    /// Last accepted fog hours. It is 0 when the entry is empty, and FlowRateTextChanged may fill
    /// it from the record's TREATMENTHOURS.
    /// </summary>
    double FogHours;
    /// <summary>
    /// Parsed flow rate. Only its sign gates TotalQuantityUsed, which reads the entry text itself
    /// for the product.
    /// </summary>
    double FlowRate;
    string TreatAcres = string.Empty;
    /// <summary>
    /// Products searched by name in setDafaultData when a product is selected. If the list is null
    /// at that point, FirstOrDefault throws and the catch ends setup early.
    /// </summary>
    List<ProductInventory> GetAllProductList;
    /// <summary>
    /// Line length from LineLength, rounded to six decimals. It stays 0 when the record has none,
    /// which makes the length-derived acres 0.
    /// </summary>
    double TreatmentLength;
    // The length unit the treatment length is shown in; setDafaultData selects index 1.
    int TreatLengthUnitIndex = 1;
    private double CalculatedQty;
    FeatureLayer SelectedFeatureLayer = null;
    #endregion Private Variables

    bool EdittableFlag = false;
    string AlertMessage = string.Empty;
    Label DateLabel;
    Label DateLabels;
    /// <summary>
    /// Set by the fog-hour and flow-rate handlers to mark that inputs changed; nothing here clears
    /// it.
    /// </summary>
    bool IsUpdate;
    bool IsInfoMode;
    /// <summary>
    /// These loading flags suppress the alerts in FlowRateTextChanged and TotalQuantityUsed.
    /// TotalQuantityUsed also returns early when isLoading and the view model's IsBusy are both
    /// true.
    /// </summary>
    bool isLoading = false;
    bool isBarrierULVLoading = false;
    /// <summary>
    /// Type given to the constructor. ULVLocation gets a spray-distance placeholder instead of
    /// treatment length units.
    /// </summary>
    NewLocationType _newLocationType;
    string primaryLayer = string.Empty, secondaryLayer = string.Empty;
    bool isEditMode = false;

    public bool IsFirstTime;
    public bool IsAvailableInInfoMode;

    /*Update Inventory based on the changed quantity option.If product changed then add back the whole quantity to the corresponding product*/
    string OldProduct;

    /// <summary>
    /// Captured together with OldProduct at the end of setDafaultData: the product's available
    /// quantity and the QTY stored on the record.
    /// </summary>
    double OldAvailableQuantity;
    double OldEnteredQuantity;
    bool isProductChanged;
    int maxQuantityAlertShown = 0;

    #region Properties

    FieldSeeker.ViewModels.AddLocationViewModel addNewLocationViewModel { get; set; }
    #endregion Properties
    /// <summary>
    /// Only stores the inputs and sets the binding context; filling the form is left to
    /// setDafaultData. Featuresmode stays empty if the dictionary lacks the entry or holds null,
    /// and an empty mode matches none of the mode checks.
    /// </summary>
    public AddSprayLocation(Dictionary<string, object> AttributesValueDictionary, NewLocationType newLocationType)
    {
        InitializeComponent();
        addNewLocationViewModel = new AddLocationViewModel();
        BindingContext = this.addNewLocationViewModel;
        _newLocationType = newLocationType;
        MainFormLayout = BarrierLayout;
        TreatMentFormLayout = TreatmentLayout;
        ObjAttributesValueDictionary = AttributesValueDictionary;
        // The mode is known before OnAppearing loads the product lists, which depend on it.
        if (AttributesValueDictionary.ContainsKey("FeaturesMode") && AttributesValueDictionary["FeaturesMode"] != null)
            Featuresmode = AttributesValueDictionary["FeaturesMode"].ToString();
    }

    #region Custom Methods
    /// <summary>
    /// Writes initial values before attaching the product, length unit, flow rate, fog hours and
    /// quantity handlers, so those writes do not start the calculations. Any exception is reported
    /// to Crashes and ends setup at that point, and finally clears IsBusy in every case.
    /// </summary>
    private void setDafaultData()
    {
        this.addNewLocationViewModel.IsBusy = true;
        try
        {
            if (ObjAttributesValueDictionary.ContainsKey("PolygonArea"))
            {
                double doubleValue = 0;
                // In ListMode the polygon area is ignored. Under US the value is acres, and
                // hectares come from multiplying by ACRS_TO_HACTARES. Under Metric with both
                // fields, the value is shown as hectares and acres come from dividing by the same
                // factor.
                if (Featuresmode != AppConstant.FeaturesMode.ListMode.ToString())
                {
                    // Rounded to six decimals, so 1.23456789 shows as 1.234568.
                    doubleValue = Math.Round(Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"]), 6);
                    TxtTreatedAcres.Text = doubleValue.ToString();

                    if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        TxtTreatedHectares.IsVisible = false;
                        TxtTreatedAcres.Text = doubleValue.ToString();
                        if (AppSetting.TreatAcresHectaresBothPresent)
                        {
                            double hectares = Convert.ToDouble(doubleValue.ToString());
                            hectares = hectares * AppConstant.ACRS_TO_HACTARES;
                            TxtTreatedHectares.Text = hectares.ToString();
                        }
                    }
                    else if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                    {
                        if (AppSetting.TreatAcresHectaresBothPresent)
                        {
                            TxtTreatedAcres.IsVisible = false;
                            TxtTreatedHectares.Text = doubleValue.ToString();

                            double acres = Convert.ToDouble(doubleValue.ToString());
                            acres = acres / AppConstant.ACRS_TO_HACTARES;
                            TxtTreatedAcres.Text = acres.ToString();
                        }
                        else
                        {
                            TxtTreatedHectares.IsVisible = false;
                            TxtTreatedAcres.Text = doubleValue.ToString();
                        }
                    }
                }
            }

            /******** This code will be executed for all the values in the Polyline layer. ***************************/
            if (ObjAttributesValueDictionary.ContainsKey("LineLength"))
            {
                TreatmentLength = Math.Round(Convert.ToDouble(ObjAttributesValueDictionary["LineLength"]), 6);
                TxtTreatmentLength.Text = TreatmentLength.ToString();
                // The handler is attached after the text is set, so loading the stored length does
                // not raise TreatMentLengthTextChanged.
                TxtTreatmentLength.TextChanged += TreatMentLengthTextChanged;
            }

            #region Date Picker

            TapGestureRecognizer tap = new TapGestureRecognizer();
            DateTime currentDateTime = DateTime.Now;
            #region set StartDate
            // Both pickers default to the current time of day, and a stored value replaces the
            // date and time. Information mode expects a DateTimeOffset, Create mode a value that
            // Convert.ToDateTime accepts; any other mode keeps DateTime.Now.
            StartDateTimePicker = Common.CreateCustomDateTimePicker("STARTDATETIME-Date", true, true);
            StartDateTimePicker.PlaceholdervValue = "Start *";
            StartDateStackLayout.Children.Add(StartDateTimePicker);
            StartDateTimePicker.IsDateTimeGridVisible = true;
            StartDateTimePicker.IsDateLabelFrameVisible = false;
            StartDateTimePicker.TimeValue = currentDateTime.TimeOfDay;
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.StartDateTimeKey) &&
               ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey] != null)
            {
                DateTime startDate = DateTime.Now;

                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                {
                    // DateTimeOffset.DateTime has Kind Unspecified, and ToLocalTime treats
                    // Unspecified as UTC, so the stored clock time is shifted by the local offset.
                    startDate = ((DateTimeOffset)ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey]).DateTime.ToLocalTime();
                }
                else if (Featuresmode == AppConstant.FeaturesMode.Create.ToString())
                {
                    startDate = Convert.ToDateTime(ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey]).ToLocalTime();
                }

                StartDateTimePicker.DateValue = startDate.Date;
                StartDateTimePicker.TimeValue = startDate.TimeOfDay;
            }
            StartDateTimePicker.OnTimePropertyChanged += ObjTimePicker_PropertyChanged;
            #endregion

            #region set Finish Date

            // Unlike the start picker, the finish picker also reports date selection through
            // EndDatePicker_DateChanged and frame taps through OnFrameTapChanged.
            EndDateTimePicker = Common.CreateCustomDateTimePicker("ENDDATETIME-Date", true, true);
            EndDateTimePicker.PlaceholdervValue = "Finish*";
            EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
            EndDateStackLayout.Children.Add(EndDateTimePicker);
            EndDateTimePicker.IsDateTimeGridVisible = true;
            EndDateTimePicker.IsDateLabelFrameVisible = false;
            EndDateTimePicker.TimeValue = currentDateTime.TimeOfDay;
            EndDateTimePicker.OnFrameTapped += OnFrameTapChanged;
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ENDDATETIME) &&
               ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME] != null)
            {
                DateTime enddate = DateTime.Now;
                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                {
                    enddate = ((DateTimeOffset)ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME]).DateTime.ToLocalTime();
                }
                else if (Featuresmode == AppConstant.FeaturesMode.Create.ToString())
                {
                    enddate = Convert.ToDateTime(ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME]).ToLocalTime();
                }

                EndDateTimePicker.DateValue = enddate.Date;
                EndDateTimePicker.TimeValue = enddate.TimeOfDay;
                EndDateTimePicker.IsDateTimeGridVisible = true;
                EndDateTimePicker.IsDateLabelFrameVisible = false;
            }
            EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
            #endregion
            tap.Tapped += (sender, events) =>
            {
                EndDateLabelStackLayout.IsVisible = false;
                EndDateStackLayout.IsVisible = true;
                DateLabels.IsVisible = false;
                TreatDatePicker.IsVisible = true;
                TreatDatePicker.IsEnabled = false;
            };
            #endregion

            #region Set treatment length unit

            ObservableCollection<string> treatLengthUnit = new ObservableCollection<string>();
            // Index 0 of each unit list is a prompt, so real units start at 1. ULV locations get
            // no units, only a placeholder naming the distance unit. For other types the acres
            // field is recomputed from TreatmentLength here, replacing any polygon value written
            // above.
            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) // for Us
            {
                if (_newLocationType == NewLocationType.ULVLocation)
                {
                    TxtTotalSprayMiles.Placeholder = "Total Spray Miles *";
                }
                else
                {
                    treatLengthUnit.Add("Select Treatment Length Units *");
                    treatLengthUnit.Add("ft");
                    treatLengthUnit.Add("mi");
                    // Example: a length of 100 gives 900 divided by ACRES_TO_SQFEETS acres,
                    // rounded to eight decimals.
                    TxtTreatedAcres.Text = Math.Round(TreatmentLength * 9 / AppConstant.ACRES_TO_SQFEETS, 8).ToString() ?? "";
                }
            }
            else
            {
                if (_newLocationType == NewLocationType.ULVLocation)
                {
                    TxtTotalSprayMiles.Placeholder = "Total Spray km *";
                }
                else
                {
                    treatLengthUnit.Add("Select Treatment Length Units *");
                    treatLengthUnit.Add("m");
                    treatLengthUnit.Add("km");
                    // Example: a length of 1000 gives 1000 × 2.7432 × 0.000247 = 0.6775704 acres.
                    TxtTreatedAcres.Text = Math.Round(TreatmentLength * 2.7432 * 0.000247, 8).ToString() ?? "";
                    if (AppSetting.TreatAcresHectaresBothPresent)
                    {
                        // The hectares come from parsing the acres text just written, so they use
                        // the value rounded to eight decimals.
                        double acres = Convert.ToDouble(TxtTreatedAcres.Text.ToString());
                        acres = acres * AppConstant.ACRS_TO_HACTARES;
                        TxtTreatedHectares.Text = acres.ToString();
                    }
                }
            }
            TreatLengthUnitPicker.Items.Clear();
            TreatLengthUnitPicker.Items = treatLengthUnit;

            #endregion Set treatment length unit
            #region Set Quantitiy Unit

            // This local collection hides the string field of the same name inside this method;
            // the field keeps its value.
            ObservableCollection<string> QuantityUnit = new ObservableCollection<string>();
            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) // for Us
            {
                QuantityUnit.Add("Select Quantity unit *");
                QuantityUnit.Add("fl oz");
                QuantityUnit.Add("gal");
            }
            else
            {
                QuantityUnit.Add("Select Quantity unit *");
                QuantityUnit.Add("liter");
                QuantityUnit.Add("ml");
            }
            QuantityUnitPicker.Items.Clear();
            QuantityUnitPicker.Items = QuantityUnit;

            #endregion Set Quantitiy Unit
            // Selects ft under US or m under Metric. It runs before TreatLengthUnitChanged is
            // attached, so that handler does not run for this selection.
            TreatLengthUnitPicker.SelectedIndex = 1;
            #region LimitCheck
            TxtTreatmentLength.Behaviors.Add(new NumericValidationBehavior
            {
                MaxLength = 20
            });
            #endregion
            // A negative index means nothing is selected, so 0 is forced. Only an index above 0
            // looks up the product's available quantity.
            if (this.ProductPicker.SelectedIndex < 0)
            {
                ProductPicker.SelectedIndex = 0;
            }
            if (ProductPicker.SelectedIndex > 0)
            {
                // Matched by product name. When the name is not in the list, the quantity falls
                // back to the record's QTY, which throws if that entry is missing or not a number.
                var treatQuantity = GetAllProductList.FirstOrDefault(x => x.PRODUCT == ProductPicker.Items[ProductPicker.SelectedIndex]);
                if (treatQuantity == null)
                {
                    this.Quantity = double.Parse(ObjAttributesValueDictionary[AppSetting.Field.QTY].ToString());
                }
                else
                {
                    this.Quantity = treatQuantity.QTY;
                }
            }
            /*Set default as none in equipment picker*/
            EquipmentPicker.SelectedIndex = 0;

            #region EventHandler
            ProductPicker.SelectionChanged += new EventHandler<object>(ProductIndexChanged);
            TreatLengthUnitPicker.SelectionChanged += TreatLengthUnitChanged;
            QuantityUnitPicker.SelectionChanged += QuantityUnitPickerChanged;
            TxtFlowRate.TextChanged += FlowRateTextChanged;
            TxtTotalFogHours.TextChanged += FogHoursTextChanged;
            TxtQty.TextChanged += ProductQtyTextChanged;

            #endregion
            // Set after QuantityUnitPickerChanged is attached above, unlike the treatment length
            // unit selection.
            QuantityUnitPicker.SelectedIndex = 0;

            //Max Length & Validation
            TxtTotalFogHours.Maxlength = 20;
            TxtFlowRate.Maxlength = 20;
            TxtQty.Maxlength = 20;
            TxtTreatedAcres.Maxlength = 20;
            TxtTreatedHectares.Maxlength = 20;

            if (this.ProductPicker.SelectedItem != null)
            {
                // Runs only when a product item is selected. OldEnteredQuantity reads QTY from the
                // record, and a missing or non-numeric entry throws into the catch.
                OldProduct = this.ProductPicker.SelectedItem.ToString();
                OldAvailableQuantity = this.Quantity;
                OldEnteredQuantity = Double.Parse(ObjAttributesValueDictionary[AppSetting.Field.QTY].ToString());
            }

            // Final visibility: US hides hectares, Metric hides acres when both fields are kept
            // and hectares otherwise, and any other measurement setting leaves both visible.
            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) // for Us
            {
                TxtTreatedHectares.IsVisible = false;
            }
            else
            {
                if (AppSetting.TreatAcresHectaresBothPresent && AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                {
                    TxtTreatedAcres.IsVisible = false;
                }
                else if (!AppSetting.TreatAcresHectaresBothPresent && AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                {
                    TxtTreatedHectares.IsVisible = false;
                }
            }

        }
        catch (Exception ex)
        {
            // On failure the rest of setup is skipped, including any handler subscriptions not yet
            // reached.
            this.addNewLocationViewModel.IsBusy = false;
            Crashes.TrackError(ex);
            return;
        }
        finally
        {
            this.addNewLocationViewModel.IsBusy = false;
        }
    }

    #region Entry event handler

    /// <summary>
    /// Checks the fog hours against the start-to-finish span, then updates the spray distance and,
    /// when a flow rate is entered, the total quantity. IsUpdate is set before the isTextChanged
    /// guard, so even a suppressed change marks the form updated. The handler detaches itself while
    /// it runs, so its own writes to the entry and any edits during the awaited alert are not
    /// handled again.
    /// </summary>
    async void FogHoursTextChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            if (isTextChanged)
            {
                return;
            }

            if (!String.IsNullOrEmpty(TxtTotalFogHours.Text))
            {

                // Unsubscribe from event
                TxtTotalFogHours.TextChanged -= FogHoursTextChanged;

                double fogHours = Convert.ToDouble(TxtTotalFogHours.Text);
                // Equal values are rejected too: with a start of 08:00 and a finish of 12:00 the
                // span is 4 hours, so 4 is refused and 3.5 is accepted.
                if (fogHours >= (EndDate() - StartDate()).TotalHours)
                {
                    await DisplayAlert("Info!", "Total Fog hours can't exceed (End date- Start date)", "OK");
                    // Unsubscribe from event
                    TxtTotalFogHours.TextChanged -= FogHoursTextChanged;
                    TxtTotalFogHours.Text = string.Empty;
                    // Subscribe to event
                    TxtTotalFogHours.TextChanged += FogHoursTextChanged;
                    return;
                }

                FogHours = fogHours;

                // Distance is computed before quantity. TotalQuantityUsed also needs the FlowRate
                // field above 0, which FlowRateTextChanged sets.
                TotalSparyMiles();
                if (!string.IsNullOrEmpty(TxtFlowRate.Text) && TxtFlowRate.Text != String.Empty && TxtFlowRate.Text.Trim() != "")
                {
                    TotalQuantityUsed();
                }

                // Subscribe to event
                TxtTotalFogHours.TextChanged += FogHoursTextChanged;
            }
            else
            {
                // Clearing the fog hours clears the quantity but leaves the spray distance as it
                // is.
                FogHours = 0;
                TxtQty.Text = string.Empty;
            }
        }
        #region Exception
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            // The handler was unsubscribed above; subscribed again so later fog-hour edits are taken.
            TxtTotalFogHours.TextChanged -= FogHoursTextChanged;
            TxtTotalFogHours.TextChanged += FogHoursTextChanged;
        }
        #endregion
    }

    /// <summary>
    /// Parses the flow rate and recomputes the total quantity once fog hours are known. Unlike the
    /// fog-hour handler, the isTextChanged guard comes first, so a suppressed change leaves
    /// IsUpdate alone. It never writes to TxtFlowRate, so it does not detach itself.
    /// </summary>
    void FlowRateTextChanged(object sender, object e)
    {
        try
        {
            if(isTextChanged)
            {
                return;
            }
            IsUpdate = true;
            if (!String.IsNullOrEmpty(TxtFlowRate.Text))
            {
                // Check if Fog Hours are available
                if (FogHours <= 0 && ObjAttributesValueDictionary.ContainsKey("TREATMENTHOURS") && ObjAttributesValueDictionary["TREATMENTHOURS"] != null)
                {
                    // Until fog hours are typed, the record's saved TREATMENTHOURS stand for them.
                    // The unboxing cast throws unless it is stored as a double.
                    FogHours = (double)ObjAttributesValueDictionary["TREATMENTHOURS"];
                }

                // A non-numeric entry throws here and is only reported, so FlowRate keeps its
                // previous value.
                FlowRate = Convert.ToDouble(TxtFlowRate.Text);

                // Make sure Fog Hours are greater than 0
                if (FogHours > 0)
                {
                    TotalQuantityUsed();
                }
                else
                {    // Display an alert to enter Fog Hours if they are not available
                     // DisplayAlert is not awaited, so the handler finishes while the alert is
                     // still shown.
                     if (!isLoading && !isBarrierULVLoading)
                        DisplayAlert("Info!", "Please enter fog hours", "OK");
                }
            }
            // Handle case where flow rate text field is empty
            else
            {
                // Clearing the flow rate clears the quantity but leaves FogHours unchanged.
                FlowRate = 0;
                TxtQty.Text = string.Empty; // Clear total quantity used field
            }
        }
        #region Exception
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        #endregion
    }

    /// <summary>
    /// Derives the spray distance from FogHours alone: 10.5 per hour, rounded to whole miles under
    /// US, or converted to km with six decimals otherwise. In ListMode it also writes the treated
    /// area from that distance. Example: 2 fog hours give 21 mi, or 33.796224 km under Metric.
    /// </summary>
    private void TotalSparyMiles()
    {
        try
        {
            // The entry's current text must parse as a number even though the value is replaced
            // next. Empty or non-numeric text throws, and the catch leaves every field unchanged.
            double sprayDistance = Convert.ToDouble(TxtTotalSprayMiles.Text);
            #region US
            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) // for Us
                sprayDistance = Math.Round((FogHours * 10.5), 0);
            else
                sprayDistance = Math.Round((FogHours * 10.5 * 1.609344), 6);
            #endregion
            TxtTotalSprayMiles.Text = sprayDistance.ToString() ?? "";
            // Outside ListMode the area fields are not touched.
            if (Featuresmode == AppConstant.FeaturesMode.ListMode.ToString())
            {
                double acress = 0;
                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) // for Us
                {
                    // Miles are multiplied by 5280 and 300 to give square feet, then divided into
                    // acres.
                    acress = Math.Round((sprayDistance * 5280d * 300d) / AppConstant.ACRES_TO_SQFEETS, 6);
                }
                else
                {
                    // The distance is in km here, so it is turned back into miles first. 36.363636
                    // is the per-mile acre factor above and 0.40468564 turns acres into hectares,
                    // so 1 km gives 9.144 ha.
                    acress = Math.Round(sprayDistance / 1.609344 * 36.363636 * 0.40468564, 6);
                    if (AppSetting.TreatAcresHectaresBothPresent)
                    {
                        // The acres field is hidden under Metric, so the hectares go to the visible
                        // field and the acres field gets the same area in acres, as setDafaultData does.
                        TxtTreatedHectares.Text = acress.ToString();
                        acress = Math.Round(acress / 0.40468564, 6);
                    }
                }
                TxtTreatedAcres.Text = acress.ToString() ?? "";
            }

        }
        #region Exception
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        #endregion
    }

    /// <summary>
    /// Computes fog hours × flow rate × 60, caps it at the available Quantity and writes it to
    /// TxtQty. The flow rate comes from the TxtFlowRate text, while FlowRate only gates the call.
    /// Example: 2 hours at 3 gives 360; with Quantity 250 the result is 250, and with Quantity 0
    /// there is no cap. Nothing is written when FlowRate or FogHours is 0 or less, or while loading
    /// with the view model busy.
    /// </summary>
    private void TotalQuantityUsed()
    {
        try
        {
            if(isLoading && this.addNewLocationViewModel.IsBusy)
            {
                return;
            }
            if (FlowRate > 0 && FogHours > 0)
            {
                // Calculate the quantity
                CalculatedQty = Math.Round((FogHours * Convert.ToDouble(TxtFlowRate.Text) * 60), 6);

                // Make sure the calculated quantity does not exceed max quantity
                if (Quantity > 0 && CalculatedQty > Quantity)
                {
                    // maxQuantityAlertShown is set to 1 after the first alert and is not reset here, so the alert
                    // shows once while the cap still applies on every call.
                    if (!isLoading && !addNewLocationViewModel.IsBusy && maxQuantityAlertShown == 0)
                    {
                        DisplayAlert("Info!", $"max available quantity= {Quantity.ToString()}", "OK");
                        maxQuantityAlertShown = 1;
                    }
                    
                    CalculatedQty = Quantity;
                }

                // Update text field with the calculated quantity
                TxtQty.Text = CalculatedQty.ToString();
            }
        }
        #region Exception
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        #endregion
    }
    #endregion
    #endregion
}
