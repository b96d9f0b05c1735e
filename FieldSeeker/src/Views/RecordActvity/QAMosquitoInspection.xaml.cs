/*
 * Code-behind for the QA mosquito inspection record page: it shows one record's attributes as a
 * dynamic form, summarises its related larva and product-observation features as counts, and
 * reacts to user edits. The constructor resets the static collections in Common, reads the
 * attributes dictionary, works out editability and button visibility, and calls BindForm.
 * CreateFeaturesForm then rebuilds the layout. It turns related features into count dictionaries
 * and wires date and time handlers according to ClassId flags. It can also query related
 * control-measure features to set the treated flags. Every change handler sets IsUpdate. The date
 * and time handlers keep the finish time at or after the start time through the shared
 * StartDateTimePicker and EndDateTimePicker fields.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
    /// <summary>
    /// Set in CreateFeaturesForm from the GlobalId attribute, but only when that value is a boxed
    /// Guid.
    /// </summary>
    private Guid QAMosquitoInspectionGlobalID;
    /// <summary>
    /// Holds the action-type attribute value split on commas. It is used to find the action-type
    /// picker whose ClassId appears in it.
    /// </summary>
    private List<string> SwitchCellSelectedValueList;
    /// <summary>
    /// Points to the XAML MainFormStackLayout, set in the constructor. All dynamic controls are
    /// cleared from it, searched in it and wired through it.
    /// </summary>
    private StackLayout MainFormLayout;
    private double Number;
    private CustomDatePick? ObjDatePicker;
    /// <summary>
    /// Both minimum dates start at 1900-01-01. MiniStartDate is overwritten by the start and other
    /// date handlers with the date they receive.
    /// </summary>
    private DateTime MiniEndDate;
    private DateTime MiniStartDate;
    private CustomTimePick? ObjTimePicker;
    private CustomDatePick EndDatePicker;
    private CustomTimePick EndTimePicker;
    private List<MultiSelectOption> ObjMultiSelectList;
    /// <summary>
    /// Set to true by every change handler. The start and other date handlers skip it while
    /// isLoading is true.
    /// </summary>
    private bool IsUpdate;
    private string AlertMessage;
    /// <summary>
    /// Holds the caller's own dictionary by reference, not a copy. The key removals and additions
    /// made by CreateFeaturesForm (LarvaData, ProductObservation, treated flags, TableName) are
    /// visible to the caller.
    /// </summary>
    private Dictionary<string, object> ObjAttributesValueDictionary;
    private Dictionary<string, object> _formAttributes;
    private List<PickerHelper> _formPickerList;
    private List<FieldSeekerMAUI.Helpers.Dates> _formDateTimeList;
    private List<PickerHelper> ObjPickerHelperList;
    /// <summary>
    /// True only when FeaturesMode equals Create. Related-data lookups and the 100 ms pauses run
    /// only when it is false.
    /// </summary>
    private bool IsInfoMode;
    private List<Dictionary<string, object>> QAMosQuitoInspectionList;
    private List<Dictionary<string, object>> QALarvaeCountList;
    private List<Dictionary<string, object>> QAProductObservationList;
    private Label LblQALarvaeCount;
    private Label LblProductObserveCount;
    private TapGestureRecognizer DateLabelTapGestureRecognizer;
    private List<string> ActionList;
    private List<string> SourceRedList;
    private List<string> VegetationList;
    private List<string> AquaticList;
    private List<string> WaterCondList;
    private List<string> WaterSourceList;
    private List<string> SoilList;
    private List<string> HabitatList;
    /// <summary>
    /// Related larva features. The constructor reads them from RelatedDataInfo, and
    /// CreateFeaturesForm later replaces them with the LarvaData attribute value.
    /// </summary>
    private List<Feature> LarvaData;
    private List<Feature> OvservationData;
    /// <summary>
    /// Defaults to true and is then replaced by the IsEditFlag argument. Together with !IsInfoMode
    /// it decides whether CreateFeaturesForm fetches related control-measure features.
    /// </summary>
    private bool EditPriviousFormFlag;
    private bool isFirstTimeLoad;
    /// <summary>
    /// True only when the record was last edited on today's local calendar date by the logged-in
    /// user. It gates building the last-edited date row.
    /// </summary>
    private bool EdittableFlag;
    /// <summary>
    /// Assigned only when IsInfoMode is false. It must then contain the keys LarvaData and
    /// OvservationData, or the constructor throws into its catch.
    /// </summary>
    private Dictionary<string, List<Feature>> RelatedDataInfo;
    private int QAObjectId;
    private Entry ActionEntry;
    private Entry VegEntry;
    private Entry SourceredEntry;
    private Entry AquaticEntry;
    private Entry WatercondEntry;
    private Entry SoilTypeEntry;
    private Entry HabitatTypeEntry;
    private Entry WaterSourceEntry;
    private Label DateLabel;
    /// <summary>
    /// actionItemLength is the limit actionType compares against the summed lengths of the selected
    /// action values.
    /// </summary>
    private int actionItemLength;
    private int sourceReductionItemLength;
    private int vegetationItemLength;
    private int aquaticOrganismsItemLength;
    private int waterConditionItemLength;
    private int waterSourceItemLength;
    private int soilConditionItemLength;
    private int mosquitoHabitatItemLength;
    /// <summary>
    /// When true, a change on an ACTIVE picker also derives the symbology selection from the next
    /// scheduled action date.
    /// </summary>
    public bool IsFireChangedEvent { get; set; }

    private QAMosquitoInspectionViewModel qaMosquitoInspectionViewModel { get; set; }

    public bool isfirsttime = false;
    /// <summary>
    /// True while CreateFeaturesForm builds and wires controls. It keeps the start and other date
    /// handlers from marking the form as changed during that time.
    /// </summary>
    private bool isLoading = false;
    private Label objLabel;
    /// <summary>
    /// The ClassId of the selected action-type picker, split on '-'. It starts empty and is reset
    /// to empty before each lookup.
    /// </summary>
    private string[] action = new string[] { };
    /// <summary>
    /// The start and end picker fields drive the ordering checks in the date and time handlers. The
    /// start handlers return early while EndDateTimePicker is null.
    /// </summary>
    private CustomDateTimePicker EndDateTimePicker;
    private CustomDateTimePicker StartDateTimePicker;
    private CustomDateTimePicker ObjDateTimePicker;
    /// <summary>
    /// The raw FeaturesMode string. It stays empty when the attribute is missing, and then neither
    /// the Create nor the Information button setup runs.
    /// </summary>
    private string Featuresmode = string.Empty;
    private CustomDateTimePicker objDatePicker;
    /// <summary>
    /// When true, EndDatePicker_DateChanged skips its start/finish ordering checks.
    /// </summary>
    public bool IsFirstTime = false;
    /// <summary>
    /// When true, EndTimePicker_PropertyChanged ignores every property change.
    /// </summary>
    public bool IsAvailableInInfoMode = false;

    /// <summary>
    /// AttributesDictionary must contain the ObjectId key. If it is missing, the conversion throws
    /// and the catch only records the error, so the rest of the setup is skipped.
    /// </summary>
    public QAMosquitoInspection(Dictionary<string, object> AttributesDictionary, bool IsEditFlag = true, Dictionary<string, List<Feature>> RelatedDictionary = null)
    {
 
        // The collections and entries are created before the try block, so they are non-null even
        // when the setup below throws.
        SwitchCellSelectedValueList = new List<string>();
        MiniEndDate = new DateTime(1900, 1, 1);
        MiniStartDate = new DateTime(1900, 1, 1);
        ObjMultiSelectList = new List<MultiSelectOption>();
        AlertMessage = string.Empty;
        ObjAttributesValueDictionary = new Dictionary<string, object>();
        _formAttributes = new Dictionary<string, object>();
        _formPickerList = new List<PickerHelper>();
        _formDateTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();
        QAMosQuitoInspectionList = new List<Dictionary<string, object>>();
        QALarvaeCountList = new List<Dictionary<string, object>>();
        QAProductObservationList = new List<Dictionary<string, object>>();
        ActionList = new List<string>();
        SourceRedList = new List<string>();
        VegetationList = new List<string>();
        AquaticList = new List<string>();
        WaterCondList = new List<string>();
        WaterSourceList = new List<string>();
        SoilList = new List<string>();
        HabitatList = new List<string>();
        EditPriviousFormFlag = true;
        isFirstTimeLoad = true;
        ActionEntry = new Entry();
        VegEntry = new Entry();
        SourceredEntry = new Entry();
        AquaticEntry = new Entry();
        WatercondEntry = new Entry();
        SoilTypeEntry = new Entry();
        HabitatTypeEntry = new Entry();
        WaterSourceEntry = new Entry();
        try
        {
            InitializeComponent();
            qaMosquitoInspectionViewModel = new QAMosquitoInspectionViewModel();
            BindingContext = qaMosquitoInspectionViewModel;
            // These are static members of Common. Resetting them here, before BindForm, gives this
            // form empty shared attribute, picker and date lists, and replaces whatever another
            // form left in them.
            FieldSeekerMAUI.Helpers.Common.Attributes = new Dictionary<string, object>();
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = new List<PickerHelper>();
            FieldSeekerMAUI.Helpers.Common.DateAndTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();
            EditPriviousFormFlag = IsEditFlag;
            QAObjectId = Convert.ToInt32(AttributesDictionary[AppSetting.Field.ObjectId]);
            ObjAttributesValueDictionary = AttributesDictionary;
            // Editability needs both last_edited_date and last_edited_user to be present and
            // non-null; otherwise EdittableFlag stays false.
            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("last_edited_date")
                && ObjAttributesValueDictionary.ContainsKey("last_edited_user") && ObjAttributesValueDictionary["last_edited_date"] != null
                 && ObjAttributesValueDictionary["last_edited_user"] != null)
            {
                var current_date = DateTime.Now;
                // The value must be a boxed DateTimeOffset. Its DateTime has Unspecified kind, so
                // ToLocalTime treats that clock time as UTC before converting it.
                var last_edited_date = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                last_edited_date = last_edited_date.ToLocalTime();
                // Both values are cut to midnight so the comparison is by calendar day only. An
                // edit at 23:50 local time yesterday does not count, even if it was ten minutes
                // ago.
                current_date = new DateTime(current_date.Year, current_date.Month, current_date.Day);
                last_edited_date = new DateTime(last_edited_date.Year, last_edited_date.Month, last_edited_date.Day);
                // The user names are compared with ordinal, case-sensitive string equality.
                if (DateTime.Compare(current_date, last_edited_date) == 0 && ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                {
                    EdittableFlag = true;
                }
            }
            MainFormLayout = MainFormStackLayout;
            // When a page title is supplied, it replaces the title, and the icon and action button
            // are hidden.
            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                qaMosquitoInspectionViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                qaMosquitoInspectionViewModel.IsIconVisible = false;
                qaMosquitoInspectionViewModel.IsActionButtonVisible = false;
            }
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                // Only the Create value gives true; Information and any other value give false.
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() ? true : false;
                Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();

            }
            // Create enables Apply and hides Edit and Delete. Information disables Apply and shows
            // them. Any other mode leaves the XAML defaults in place.
            if (Featuresmode == AppConstant.FeaturesMode.Create.ToString())
            {
                ApplyButton.IsEnabled = true;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = false;
            }
            else if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
            {
                ApplyButton.IsEnabled = false;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
            }
            // BindForm returns as soon as InitMethod returns, so the related-data setup below runs
            // right after it.
            BindForm();
            // Outside Create mode the related larva and observation features come from
            // RelatedDictionary. The site-visit controls in the layout are then disabled through
            // Common.
            if (!IsInfoMode)
            {
                RelatedDataInfo = RelatedDictionary;
                LarvaData = RelatedDataInfo["LarvaData"];
                OvservationData = RelatedDataInfo["OvservationData"];
                FieldSeekerMAUI.Helpers.Common.EnableSiteVisitDataFormControls(MainFormLayout, false);
            }
        }
        catch(Exception ex)
        {
            // A failure anywhere above leaves the page with whatever state was set before it; the
            // error is only sent to App Center.
            Crashes.TrackError(ex);
        }
    }

    //Form Template data Binding to form UI: the web map's QA layer builds the form (InitMethod, .BuildForm).
    public async void BindForm () {
        // IsBusy is raised here, and nothing in this method lowers it again.
        qaMosquitoInspectionViewModel.IsBusy = true;
        InitMethod();

    }


    /// <summary>
    /// Rebuilds the form from ObjAttributesValueDictionary. It converts the related features into
    /// count lists, wires the date and time handlers, and optionally queries related control
    /// measures. Any exception ends the method at that point and is logged.
    /// </summary>
    public async Task CreateFeaturesForm()
    {
        try
        {
            // Marks the wiring phase so the date handlers fired by the setup below do not set
            // IsUpdate.
            isLoading = true;
            // A count list left under LarvaData by an earlier run is cleared and its key removed.
            // A List<Feature> value is not a List<Dictionary<string, object>>, so the as cast
            // yields null and the features stay in place for the conversion below.
            if(ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey ("LarvaData") && ObjAttributesValueDictionary["LarvaData"] != null)
            {
                List<Dictionary<string, object>> larvacountdictcount = new List<Dictionary<string, object>>();
                larvacountdictcount = ObjAttributesValueDictionary["LarvaData"] as List<Dictionary<string, object>>;
                larvacountdictcount?.Clear();
                if (larvacountdictcount != null && larvacountdictcount.Count == 0)
                {
                    ObjAttributesValueDictionary.Remove("LarvaData");
                }
            }

            // The same clean-up applies to ProductObservation. This local list shadows the
            // OvservationData field only inside this block.
            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("ProductObservation") && ObjAttributesValueDictionary["ProductObservation"] != null)
            {
                List<Dictionary<string, object>> OvservationData = new List<Dictionary<string, object>>();
                OvservationData = ObjAttributesValueDictionary["ProductObservation"] as List<Dictionary<string, object>>;
                OvservationData?.Clear();
                if (OvservationData != null && OvservationData.Count == 0)
                {
                    ObjAttributesValueDictionary.Remove("ProductObservation");
                }
            }

            // All dynamic children are removed, so the controls are rebuilt and wired afresh on
            // each call.
            MainFormLayout.Children.Clear();

            QueryServices queryServices = new QueryServices();
            // FeaturesMode is required here; a missing key throws and ends the method through the
            // catch.
            IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() ? true : false;
            bool isReference = false;

            //CHECK THE RECORD IS NEW OR EXISTING
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId] != null)
            {
                isReference = true;
            }
            //START OTHER INFO LEFT & EVENT BIND CODE
            FieldSeekerMAUI.Helpers.Common.CreateOtherInfoForm(ObjAttributesValueDictionary, MainFormLayout, true, isReference);
            if (ObjAttributesValueDictionary != null)
            {

                // CreationDateTimeDisplay is required and provides the date text on the view
                // model.
                qaMosquitoInspectionViewModel.DateLabel = ObjAttributesValueDictionary["CreationDateTimeDisplay"].ToString();
            }
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId] != null)
            {
                // A GlobalId held as a string rather than a Guid throws here, which skips all the
                // remaining steps.
                if (ObjAttributesValueDictionary[AppSetting.Field.GlobalId] is Guid guidValue)
                {
                    QAMosquitoInspectionGlobalID = guidValue;
                }
                else
                {
                    throw new InvalidCastException("ObjAttributesValueDictionary[AppSetting.Field.GlobalId] is not of type Guid.");
                }
            }
            // Builds a one-row grid holding the "Last Edited Date" caption and the local
            // last-edited date and time. This happens only when the record is editable today by
            // this user.
            if (EdittableFlag)
            {
                //Other info curved div End Date & Time(last_edited)
                Microsoft.Maui.Controls.Grid otherGrid = new Microsoft.Maui.Controls.Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(10, 1),
                    Margin = new Thickness(10, 0)
                };

                otherGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                DateTime createDate = ((DateTimeOffset)ObjAttributesValueDictionary["CreationDate"]).DateTime;
                createDate = createDate.ToLocalTime();
                TimeOnly createTime = new TimeOnly(createDate.Hour, createDate.Minute, createDate.Second);


                Microsoft.Maui.Controls.VerticalStackLayout otherVstackChild = new Microsoft.Maui.Controls.VerticalStackLayout
                {
                    Spacing = 5,
                    Padding = new Thickness(0, 1)
                };

                Microsoft.Maui.Controls.Grid datetimeGrid = new Microsoft.Maui.Controls.Grid
                {
                    Margin = new Thickness(8, 0, 0, 2),
                    RowSpacing = 1,
                    ColumnSpacing = 1
                };

                datetimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                //Last edited date label
                Label creationLabel = new Label
                {
                    Text = "Last Edited Date",
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Start
                };
                Microsoft.Maui.Controls.VerticalStackLayout creationDateStack = new Microsoft.Maui.Controls.VerticalStackLayout
                {
                    Children = { creationLabel }
                };

                Microsoft.Maui.Controls.Grid.SetColumn(creationDateStack, 0);

                //Set value from view attribute
                TimeOnly lastEditTime = TimeOnly.FromTimeSpan(((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime.ToLocalTime().TimeOfDay);
                DateLabel = new Label
                {
                    Text = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime.ToLocalTime().ToShortDateString() + " " + lastEditTime.ToShortTimeString(),
                    FontSize = 11,
                    Margin = new Thickness(8, 0, 0, 0)
                };

                Microsoft.Maui.Controls.Grid.SetRow(DateLabel, 0);
                Microsoft.Maui.Controls.Grid.SetColumn(DateLabel, 1);
                //Add children to otherInfo grid
                datetimeGrid.Children.Add(creationDateStack);
                datetimeGrid.Children.Add(DateLabel);

                otherVstackChild.Children.Add(datetimeGrid);
                Microsoft.Maui.Controls.Grid.SetRow(otherVstackChild, 0);
                otherGrid.Children.Add(otherVstackChild);
            }
            // Only outside Create mode, the method pauses 100 ms here before continuing.
            if (!IsInfoMode)
            {
                await Task.Delay(100);
            }
            //START Q/A MOSQUITO INSPECTION FORM RIGHT CONTENT & EVENT BINDING
            if (ObjAttributesValueDictionary != null)
            {
                // The subtypes of the QAQC larva observation entity class map each larva's
                // InspectionMethod code to a display name. If that entity is missing,
                // FirstOrDefault yields null and the property access throws.
                var entitiesType = await FieldSeekerMAUI.App.DatabaseLocal.GetEntityTypesData();
                var entityClass = entitiesType.Where(x => x.EntityName == AppSetting.Entity.QAQCLarvaObservation).FirstOrDefault().EntityClass;
                var subtypes = entityClass.Subtypes;
                var subtypessleeveos = entityClass.Subtypes;
                var ProductObjectionSubtype = entityClass.Subtypes;
                // The LarvaData key must be present at this point. A null value skips the larva
                // conversion, and the larvae count then shows 0.
                LarvaData = (List<Feature>?)ObjAttributesValueDictionary["LarvaData"];
                if (LarvaData != null)
                {
                    // The features are taken out of the dictionary, so the count list below is
                    // stored under the same key.
                    ObjAttributesValueDictionary.Remove("LarvaData");
                    foreach (var larva in LarvaData)
                    {
                        var InstanceType = entitiesType.Where(entity => entity.EntityName == AppSetting.Entity.LarvalInspSample).Select(entity => entity.InstanceType).FirstOrDefault().ToList();
                        var immature = 0;
                        // An Indicator that is null or equal to NullableText is treated as
                        // NoneText.
                        var Indicator = (larva.Attributes["Indicator"] == null || larva.Attributes["Indicator"].ToString() == AppConstant.NullableText) ? AppConstant.NoneText : larva.Attributes["Indicator"].ToString();
                        // With the dropdown indicator, the immature count is the Dipped value
                        // alone. Convert.ToInt32 gives 0 for null but throws for non-numeric text.
                        if (Indicator == AppConstant.DropDownIndicator)
                        {
                            immature = Convert.ToInt32(larva.Attributes["Dipped"]);
                        }
                        else
                        {
                            // Otherwise the seven stage fields are summed, and each null or
                            // unparsable value counts as 0. For example, Dipped "3", Pupae null,
                            // Instar_I "2" and the rest "0" give 5.
                            immature =
                                    (int.TryParse(larva.Attributes["Dipped"]?.ToString(), out int Dipped) ? Dipped : 0) +
                                    (int.TryParse(larva.Attributes["Pupae"]?.ToString(), out int Pupae) ? Pupae : 0) +
                                    (int.TryParse(larva.Attributes["Instar_I"]?.ToString(), out int Instar_I) ? Instar_I : 0) +
                                    (int.TryParse(larva.Attributes["Instar_II"]?.ToString(), out int Instar_II) ? Instar_II : 0) +
                                    (int.TryParse(larva.Attributes["Instar_III"]?.ToString(), out int Instar_III) ? Instar_III : 0) +
                                    (int.TryParse(larva.Attributes["Instar_IV"]?.ToString(), out int Instar_IV) ? Instar_IV : 0) +
                                    (int.TryParse(larva.Attributes["Instar_IV_Larva"]?.ToString(), out int Instar_IV_Larva) ? Instar_IV_Larva : 0);
                        }
                        // Takes the name of the subtype whose code equals InspectionMethod. An
                        // unknown code gives no match, and reading its name throws.
                        var sleeveOrOthers = subtypessleeveos.Where(subtypessleeveo => subtypessleeveo.SubtypeCode == Convert.ToInt32(larva.Attributes["InspectionMethod"])).FirstOrDefault().SubtypeName;

                        // Each summary row keeps the feature's ObjectId, ParentGlobalId and
                        // GlobalId, plus the immature type name and count.
                        var countDictionarysleeveOrOthers = new Dictionary<string, object>
                            {
                                {AppSetting.Field.ObjectId,larva.Attributes[AppSetting.Field.ObjectId]},
                                {AppSetting.Field.ParentGlobalId,larva.Attributes[AppSetting.Field.ParentGlobalId]},
                                {AppSetting.Field.GlobalId,larva.Attributes[AppSetting.Field.GlobalId]},
                                {AppSetting.Field.Immaturetype, sleeveOrOthers },
                                {AppSetting.Field.Immaturecount, immature}
                            };
                        // The LarvaData key was removed before the loop and is added back only
                        // afterwards, so every feature's row is appended.
                        if (!ObjAttributesValueDictionary.ContainsKey ("LarvaData"))
                        {
                            QALarvaeCountList.Add(countDictionarysleeveOrOthers);
                        }
                    }
                    // Add would throw if the key existed; the removal above guarantees it does
                    // not.
                    ObjAttributesValueDictionary.Add("LarvaData", QALarvaeCountList);
                    // The count is copied into the label text now, before the list is cleared
                    // below, so the number survives the clearing.
                    LblQALarvaeCount = new Label {
                        IsVisible = false,
                        Text = QALarvaeCountList.Count.ToString()
                    };

                    // The list stored under the key is the QALarvaeCountList field itself.
                    // Clearing it empties that field too, and the key is then removed, so only the
                    // hidden label keeps the count.
                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary["LarvaData"] != null)
                    {
                        List<Dictionary<string, object>> larvacountdictcount = new List<Dictionary<string, object>>();
                        larvacountdictcount = (List<Dictionary<string, object>>)ObjAttributesValueDictionary["LarvaData"];

                        larvacountdictcount.Clear();
                        if (larvacountdictcount != null && larvacountdictcount.Count == 0)
                        {
                            ObjAttributesValueDictionary.Remove("LarvaData");
                        }
                    }

                }

                // The same conversion is applied to product observations. A null value skips it,
                // and that count then shows 0.
                OvservationData = (List<Feature>?)ObjAttributesValueDictionary["ProductObservation"];
                if (OvservationData != null)
                {
                    ObjAttributesValueDictionary.Remove("ProductObservation");
                    foreach (var larva in OvservationData)
                    {

                        var InstanceType = entitiesType.Where(entity => entity.EntityName == AppSetting.Entity.PupalObsSample).Select(entity => entity.InstanceType).FirstOrDefault().ToList();

                        // An IsObserved value of "0" becomes "No", and any other value becomes
                        // "Yes". A null value throws on ToString.
                        var obseravtion = larva.Attributes["IsObserved"].ToString() == "0" ? "No" : "Yes";
                        var countDictionary = new Dictionary<string, object>
                                {
                                    {AppSetting.Field.ObjectId,larva.Attributes[AppSetting.Field.ObjectId]},
                                    {AppSetting.Field.ParentGlobalId,larva.Attributes[AppSetting.Field.ParentGlobalId]},
                                    {AppSetting.Field.GlobalId,larva.Attributes[AppSetting.Field.GlobalId]},
                                    {AppSetting.Field.IsObserved, obseravtion},
                                    {AppSetting.Field.Numberofcontainers, Convert.ToInt32(larva.Attributes["ContainerCount"])}
                                 };
                        if (!ObjAttributesValueDictionary.ContainsKey ("ProductObservation"))
                        {
                            QAProductObservationList.Add(countDictionary);
                        }

                    }
                    // The rows are stored under ProductObservation only long enough to pass them
                    // through the clean-up below.
                    ObjAttributesValueDictionary.Add("ProductObservation", QAProductObservationList);
                    // The observation count is captured into the hidden label before the shared
                    // list is cleared.
                    LblProductObserveCount = new Label {
                        IsVisible = false,
                        Text = QAProductObservationList.Count.ToString()
                    };

                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary["ProductObservation"] != null)
                    {
                        // This local variable shadows the field. The list it clears is
                        // QAProductObservationList, because the dictionary holds that same
                        // instance.
                        List<Dictionary<string, object>> OvservationData = new List<Dictionary<string, object>>();
                        OvservationData = (List<Dictionary<string, object>>)ObjAttributesValueDictionary["ProductObservation"];
                        OvservationData.Clear();
                        if(OvservationData != null && OvservationData.Count == 0)
                        {
                            ObjAttributesValueDictionary.Remove ("ProductObservation");
                        }
                    }
                }
                // Both hidden count labels are created only when their related lists are non-null.
                // Without one, its count shows 0.
                LblLarvaeCount.Text = LblQALarvaeCount?.Text ?? "0";
                LblProductObservationCount.Text = LblProductObserveCount?.Text ?? "0";

                // Only direct Picker children of the layout, including subclasses, take part in
                // the action-type lookup.
                var objPickers = MainFormLayout.Children.OfType<Microsoft.Maui.Controls.Picker>().ToList();
                if (objPickers != null && objPickers.Count > 0)
                {
                    // An action-type picker is one whose Title starts with ACTIONSTYPE, ignoring
                    // case. Pickers with no title are excluded.
                    var actionTypePickers = objPickers.Where(x => x.Title == null ? false : AppSetting.Field.ACTIONSTYPE == null ? false : x.Title.StartsWith(AppSetting.Field.ACTIONSTYPE, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (actionTypePickers != null && actionTypePickers.Count > 0)
                    {
                        action = [];
                        // Uses the first attribute key that contains the Actiontype name and falls
                        // back to the plain name. If neither key exists, the indexer below throws.
                        var actiontype = ObjAttributesValueDictionary.Keys.FirstOrDefault(x => x.Contains(AppSetting.Field.Actiontype)) ?? AppSetting.Field.Actiontype;
                        if (actiontype != null)
                        {
                            // A value of "A-1,B-2" becomes ["A-1", "B-2"]. A null value gives an
                            // empty list, and then no picker is selected.
                            SwitchCellSelectedValueList = ObjAttributesValueDictionary[actiontype]?.ToString()?.Split(',').ToList() ?? new List<string>();
                        }

                        if (SwitchCellSelectedValueList != null)
                        {
                            if (SwitchCellSelectedValueList.Count > 0)
                            {
                                // The first action-type picker whose ClassId equals one of the
                                // selected entries wins. Its ClassId "X-Y" becomes action ["X",
                                // "Y"].
                                var selectedActionTypePicker = actionTypePickers.Where(x => SwitchCellSelectedValueList.Contains(x.ClassId)).FirstOrDefault();
                                if (selectedActionTypePicker != null)
                                {
                                    action = selectedActionTypePicker.ClassId.Split('-');
                                }
                            }
                        }
                    }
                }
            }

            // The same 100 ms pause as above, again only outside Create mode.
            if (!IsInfoMode)
                {
                await Task.Delay(100);
            }

            //Start date time picker changed event
            foreach (View view in MainFormLayout.Children)
            {
                Layout mainLayout;

                // Top-level pickers are wired only when isEditable prints exactly "true". A boxed
                // bool prints "True" and does not match, and a missing key throws.
                if (ObjAttributesValueDictionary["isEditable"].ToString() == "true")
                {
                    bool TableAlteringAllowedValue = true;
                    // The match is on the exact runtime type name, so a subclass of CustomDatePick
                    // would not be treated as one here.
                    if (view.GetType().Name == "CustomDatePick")
                    {
                        // The ClassId second segment sets the flag. For example, "FIELD-True"
                        // keeps it enabled, "FIELD-False" disables it, and a ClassId without '-'
                        // leaves it enabled.
                        string[] ClassArray = view.ClassId.Split("-");
                        CustomDatePick CurrentObj = MainFormLayout.FindByName<CustomDatePick>(((CustomDatePick)view).StyleId);
                        if (ClassArray.Count() > 1)
                        {
                            if (ClassArray[1] == "True")
                            {
                                TableAlteringAllowedValue = true;
                            }
                            else
                            {
                                TableAlteringAllowedValue = false;
                            }
                        }
                        // Both branches attach EndDatePicker_DateChanged. A disabled picker is
                        // also hidden, and so is its grandparent when that is a StackLayout.
                        if (TableAlteringAllowedValue)
                        {
                            ((CustomDatePick)view).CustomDateSelectedAction = EndDatePicker_DateChanged;
                        }
                        else
                        {

                            CurrentObj.IsVisible = false;
                            // The hidden container is the grandparent, matched by its exact type
                            // name. Other container types stay visible.
                            if (CurrentObj.Parent.Parent.GetType().Name == "StackLayout")
                            {
                                StackLayout parentStackLayout = (StackLayout)CurrentObj.Parent.Parent;
                                parentStackLayout.IsVisible = false;
                            }

                            ((CustomDatePick)view).CustomDateSelectedAction = EndDatePicker_DateChanged;

                        }
                    }
                    // An enabled time picker gets EndTimePicker_PropertyChanged. A disabled one is
                    // hidden and gets no handler.
                    if (view.GetType().Name == "CustomTimePick")
                    {
                        string[] ClassArray = view.ClassId.Split("-");
                        CustomTimePick CurrentObj = MainFormLayout.FindByName<CustomTimePick>(((CustomTimePick)view).StyleId);
                        if (ClassArray.Count() > 1)
                        {
                            if (ClassArray[1] == "True")
                            {
                                TableAlteringAllowedValue = true;
                            }
                            else
                            {
                                TableAlteringAllowedValue = false;
                            }
                        }
                        if (TableAlteringAllowedValue)
                        {

                            ((CustomTimePick)view).PropertyChanged += EndTimePicker_PropertyChanged;


                        }

                        else
                        {
                            CurrentObj.IsVisible = false;
                            if (CurrentObj.Parent.Parent.GetType().Name == "StackLayout")
                            {
                                StackLayout parentStackLayout = (StackLayout)CurrentObj.Parent.Parent;
                                parentStackLayout.IsVisible = false;
                            }


                        }
                    }
                }

                // Pickers inside a HorizontalStackLayout are wired whether or not isEditable is
                // set. Their flag comes from the stack's ClassId, not their own.
                if (view.GetType().Name == "HorizontalStackLayout")
                {
                    mainLayout = (HorizontalStackLayout)view;
                    foreach (View view2 in mainLayout.Children)
                    {
                        string[] ClassArray = view.ClassId.Split("-");
                        bool TableAlteringAllowedValue = true;
                        // The action is assigned, not added to. An enabled date picker ends up
                        // with OtherDatePicker_DateChanged, and a disabled one keeps
                        // StartDatePicker_DateChanged.
                        if (view2.GetType().Name == "CustomDatePick")
                        {
                            ((CustomDatePick)view2).CustomDateSelectedAction = StartDatePicker_DateChanged;
                            if (ClassArray.Count() > 1)
                            {
                                if (ClassArray[1] == "True")
                                {
                                    TableAlteringAllowedValue = true;
                                }
                                else
                                {
                                    TableAlteringAllowedValue = false;
                                }
                            }
                            if (TableAlteringAllowedValue)
                            {
                                ((CustomDatePick)view2).CustomDateSelectedAction = OtherDatePicker_DateChanged;
                            }
                        }
                        // Only enabled start time pickers get StartTimePicker_PropertyChanged.
                        if (view2.GetType().Name == "CustomTimePick")
                        {
                            if (ClassArray.Count() > 1)
                            {
                                if (ClassArray[1] == "True")
                                {
                                    TableAlteringAllowedValue = true;
                                }
                                else
                                {
                                    TableAlteringAllowedValue = false;
                                }
                            }
                            if (TableAlteringAllowedValue)
                            {
                                ((CustomTimePick)view2).PropertyChanged += StartTimePicker_PropertyChanged;
                            }
                        }
                    }
                }
            }

            // From this point on, the start and other date handlers mark the form as changed.
            isLoading = false;
            //End of date time picker changed event


            List<Feature> ChildRelatedFeatures = null;
            List<Feature> ParentRelatedFeatures = null;
            //RELATE DATA FETCH
            if (!IsInfoMode && EditPriviousFormFlag)
            {
                // When TableName and SERVICEGLOBALID are both set, the control measures are
                // fetched online by matching their ParentGlobalId to SERVICEGLOBALID.
                if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey(AppSetting.Table.TableName) && ObjAttributesValueDictionary[AppSetting.Table.TableName] != null)
                {
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.SERVICEGLOBALID) && ObjAttributesValueDictionary[AppSetting.Field.SERVICEGLOBALID] != null)
                    {
                        qaMosquitoInspectionViewModel.IsBusy = true;
                        string expression = AppSetting.Field.ParentGlobalId + "='" + ObjAttributesValueDictionary[AppSetting.Field.SERVICEGLOBALID]
                            + "'COLLATE NOCASE";
                        string tableIndexName = ObjAttributesValueDictionary[AppSetting.Table.TableName].ToString();
                        ChildRelatedFeatures = await queryServices
                            .GetRelatedFeatures(AppConstant.FetchMode.Online, ObjAttributesValueDictionary[AppSetting.Table.TableName].ToString(), AppSetting.Entity.ControlMeasure
                            , ObjAttributesValueDictionary[AppSetting.Field.SERVICEGLOBALID].ToString(), AppSetting.Field.ParentGlobalId);
                        if (ChildRelatedFeatures != null && ChildRelatedFeatures.Count > 0)
                        {
                            // In this branch a control measure counts as a perimeter treatment
                            // when its value prints as "Yes". If features exist but none match,
                            // the flag keeps its earlier value.
                            var StorageTypeFeatures = ChildRelatedFeatures.Where(x => x.Attributes[AppSetting.Field.PerimeterTreatment].ToString() == "Yes").ToList();
                            if (StorageTypeFeatures != null && StorageTypeFeatures.Count > 0)
                            {
                                ObjAttributesValueDictionary[AppSetting.Field.Treatedbystorage] = true;
                            }
                            // The EPA flag is set when any control measure's Equipment equals
                            // EPARegisteredbr.
                            var EpaTypeFeatures = ChildRelatedFeatures.Where(x => x.Attributes[AppSetting.Field.Equipment].ToString() == AppSetting.Field.EPARegisteredbr).ToList();
                            if (EpaTypeFeatures != null && EpaTypeFeatures.Count > 0)
                            {
                                ObjAttributesValueDictionary[AppSetting.Field.TreatedbyepaControl] = true;
                            }
                        }
                        else
                        {
                            // Both flags are forced to false only when the query returns no
                            // features.
                            ObjAttributesValueDictionary[AppSetting.Field.Treatedbystorage] = false;
                            ObjAttributesValueDictionary[AppSetting.Field.TreatedbyepaControl] = false;
                        }

                    }
                }
                else
                {
                    // When TableName is present but null, the table and service id come from the
                    // parent mosquito inspection in RelatedDataInfo.
                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey(AppSetting.Table.TableName) && ObjAttributesValueDictionary[AppSetting.Table.TableName] == null)
                    {
                        if (RelatedDataInfo != null && RelatedDataInfo.Count > 0 && RelatedDataInfo.FirstOrDefault(x => x.Key == AppSetting.Entity.MosquitoInspection).Value is List<Feature> ParentRelatedFeatur && ParentRelatedFeatur != null && ParentRelatedFeatur.Count > 0)
                        {
                            string expression = AppSetting.Field.ParentGlobalId + "='" + ObjAttributesValueDictionary[AppSetting.Field.SERVICEGLOBALID]
                            + "'COLLATE NOCASE";
                            // The parent is the related inspection whose GlobalId equals this
                            // record's Parentglobalidfield, compared in lower case.
                            var ParentRelatedFeature = ParentRelatedFeatur.Where(x => x.Attributes[AppSetting.Field.GlobalId].ToString().ToLower() == ObjAttributesValueDictionary[AppSetting.Field.Parentglobalidfield].ToString().ToLower()).FirstOrDefault();
                            if (ParentRelatedFeature != null)
                            {
                                // The parent's table name and service id are copied into the
                                // attributes before the same online query runs.
                                ObjAttributesValueDictionary[AppSetting.Table.TableName] = ParentRelatedFeature.Attributes[AppSetting.Field.TableName];
                                if (ParentRelatedFeature.Attributes.ContainsKey(AppSetting.Field.SERVICEGLOBALID) && ParentRelatedFeature.Attributes[AppSetting.Field.SERVICEGLOBALID] != null)
                                {
                                    ObjAttributesValueDictionary[AppSetting.Field.SERVICEGLOBALID] = ParentRelatedFeature.Attributes[AppSetting.Field.SERVICEGLOBALID];
                                    string tableIndexName = ObjAttributesValueDictionary[AppSetting.Table.TableName].ToString();
                                    ChildRelatedFeatures = await queryServices
                                        .GetRelatedFeatures(AppConstant.FetchMode.Online, ObjAttributesValueDictionary[AppSetting.Table.TableName].ToString(), AppSetting.Entity.ControlMeasure
                                        , ParentRelatedFeature.Attributes[AppSetting.Field.SERVICEGLOBALID].ToString(), AppSetting.Field.ParentGlobalId);
                                    if (ChildRelatedFeatures != null && ChildRelatedFeatures.Count > 0)
                                    {
                                        // In this branch a perimeter treatment is a value that
                                        // converts to the integer 1, instead of the text "Yes"
                                        // used above.
                                        var StorageTypeFeatures = ChildRelatedFeatures.Where(x => Convert.ToInt32(x.Attributes[AppSetting.Field.PerimeterTreatment]) == 1).ToList();
                                        if (StorageTypeFeatures != null && StorageTypeFeatures.Count > 0)
                                        {
                                            ObjAttributesValueDictionary[AppSetting.Field.Treatedbystorage] = true;
                                        }
                                        var EpaTypeFeatures = ChildRelatedFeatures.Where(x => x.Attributes[AppSetting.Field.Equipment].ToString() == AppSetting.Field.EPARegisteredbr).ToList();
                                        if (EpaTypeFeatures != null && EpaTypeFeatures.Count > 0)
                                        {
                                            ObjAttributesValueDictionary[AppSetting.Field.TreatedbyepaControl] = true;
                                        }
                                    }
                                    else
                                    {

                                        ObjAttributesValueDictionary[AppSetting.Field.Treatedbystorage] = false;
                                        ObjAttributesValueDictionary[AppSetting.Field.TreatedbyepaControl] = false;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The fetched control measures are shared through AppSetting.MmcTempDictionary. Add
            // throws if that key is already present, and the catch records it.
            if (ChildRelatedFeatures != null && ChildRelatedFeatures.Count > 0)
            {
                AppSetting.MmcTempDictionary.Add(AppSetting.Entity.ControlMeasure, ChildRelatedFeatures);
            }
            this.MainFormLayout.UnFocusEntry();
        }
        catch (Exception ex)
        {
            // The message goes to debug output and the error to App Center. The steps after the
            // failing one do not run.
            Debug.WriteLine(ex.Message);
            Crashes.TrackError(ex);
        }
    }


    /// <summary>
    /// Triggers when values in the entry or editor (Text fields) are changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjEditor_TextChanged(object sender, object e)
    {
        // There is no try block here, so a sender that is not a CustomEditor throws to the caller.
        IsUpdate = true;
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomEditor)sender);
    }

    /// <summary>
    /// Triggers when values in the Integer field (or) decimal entry (or) Phone no (or) String numeric (or) place holder (or) string entry are changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjEntry_TextChanged(object sender, object e)
    {
        // Plain entries only mark the form as changed; they are not passed to
        // Common.AddOrUpdateControl the way editors are.
        IsUpdate = true;
    }

    /// <summary>
    /// Triggers when values in the Picker field are changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            var picker = ((CustomPicker)sender);

            // A placeholder that does not start with "Select" gets the theme font colour (black or
            // white) and a grey label. Otherwise both are grey. A null placeholder throws into the
            // catch.
            if (!((CustomPicker)sender).Placeholder.StartsWith("Select"))
            {
                ((CustomPicker)sender).SetAppThemeColor(CustomPicker.FontColorProperty, Colors.Black, Colors.White);
                ((CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");

            }
            else
            {
                ((CustomPicker)sender).FontColor = Color.FromArgb("#AEAEAE");
                ((CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");
            }

            var index = picker.SelectedIndex;
            var compareId = (((CustomPicker)sender).ClassId.Split('-')[0]);
            // Only indexes above 0 run the ACTIVE logic. Index 0 and -1 go straight to
            // AddOrUpdateControl.
            if (index > 0)
            {
                if (IsFireChangedEvent)
                {
                    string symbologyVal = picker.Items[picker.SelectedIndex];
                    if (picker.ClassId != null)
                    {
                        var compareId2 = picker.ClassId.Split('-')[0];
                        // Only "ACTIVE" and "active" match, so a prefix such as "Active" runs no
                        // case.
                        switch (compareId2)
                        {
                            case "ACTIVE":
                            case "active":
                                List<CustomPicker> RelatedPickers = new List<CustomPicker>();
                                // Top-level pickers are collected by their exact type name, and
                                // the first one with the Symbology prefix is the one updated.
                                foreach (View view in MainFormLayout.Children)
                                {
                                    if (view.GetType().Name == "CustomPicker")
                                    {
                                        CustomPicker obj = (CustomPicker)view;
                                        RelatedPickers.Add(obj);
                                    }
                                }
                                if (RelatedPickers != null && RelatedPickers.Count > 0)
                                {
                                    var SymbologyTypeControls = RelatedPickers.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                    if (SymbologyTypeControls != null && SymbologyTypeControls.Count > 0)
                                    {
                                        var SymbologyObj = SymbologyTypeControls[0];
                                        // A false active value selects "Inactive" and locks the
                                        // symbology picker. IndexOf gives -1 when that item is
                                        // missing, which clears the selection.
                                        if (symbologyVal.ToString().ToLower() == "false")
                                        {
                                            SymbologyObj.SelectedIndex = SymbologyObj.Items.IndexOf("Inactive");
                                            SymbologyObj.isEnabled = false;
                                        }
                                        else if (symbologyVal.ToString().ToLower() == "true")
                                        {
                                            CustomDatePick RelatedObj = null;
                                            List<CustomDatePick> RelatedDatePickers = new List<CustomDatePick>();
                                            foreach (View view in MainFormLayout.Children)
                                            {
                                                if (view.GetType().Name == "CustomDatePick")
                                                {
                                                    CustomDatePick obj = (CustomDatePick)view;
                                                    RelatedDatePickers.Add(obj);
                                                }
                                            }

                                            // The loop keeps the last date picker with the
                                            // NEXTACTIONDATESCHEDULED prefix, not the first.
                                            foreach (var item in RelatedDatePickers)
                                            {
                                                var RelatedDatePickersObj = item;
                                                if (RelatedDatePickersObj != null && RelatedDatePickersObj.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                                {
                                                    RelatedObj = item;
                                                }

                                            }
                                            if (RelatedObj != null)
                                            {
                                                // The comparison is by calendar day. A scheduled
                                                // date of today or earlier gives "Action required",
                                                // and tomorrow gives "No action required".
                                                var dateTime = RelatedObj.DateValue;
                                                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
                                                var currentDate = DateTime.Now;
                                                currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
                                                if (DateTime.Compare(currentDate, dateTime) >= 0)
                                                {
                                                    SymbologyObj.SelectedIndex = SymbologyObj.Items.IndexOf("Action required");
                                                }
                                                else
                                                {
                                                    SymbologyObj.SelectedIndex = SymbologyObj.Items.IndexOf("No action required");
                                                }
                                                SymbologyObj.isEnabled = true;
                                            }
                                            else
                                            {
                                                // With no next-action date picker on the form, an
                                                // active record defaults to "Action required".
                                                SymbologyObj.SelectedIndex = SymbologyObj.Items.IndexOf("Action required");
                                                SymbologyObj.isEnabled = true;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }

                // This second pass runs whether or not IsFireChangedEvent is set. For ACTIVE it
                // re-applies the lock on false and otherwise only re-enables, without changing the
                // selection.
                var val = ((CustomPicker)sender).SelectedItem;
                if (picker.ClassId != null)
                {
                    var compareId2 = picker.ClassId.Split('-')[0];
                    switch (compareId2)
                    {
                        // A change on the symbology picker itself takes no further action.
                        case "SYMBOLOGY":
                            break;
                        case "ACTIVE":
                        case "active":
                            List<CustomPicker> RelatedPickers = new List<CustomPicker>();
                            foreach (View view in MainFormLayout.Children)
                            {
                                if (view.GetType().Name == "CustomPicker")
                                {
                                    CustomPicker obj = (CustomPicker)view;
                                    RelatedPickers.Add(obj);
                                }
                            }
                            if (RelatedPickers != null && RelatedPickers.Count > 0)
                            {
                                var SymbologyTypeControls = RelatedPickers.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                if (SymbologyTypeControls != null && SymbologyTypeControls.Count > 0)
                                {
                                    var SymbologyObj = SymbologyTypeControls[0];
                                    if (val.ToString().ToLower() == "false")
                                    {
                                        SymbologyObj.SelectedIndex = SymbologyObj.Items.IndexOf("Inactive");
                                        SymbologyObj.isEnabled = false;
                                    }
                                    else
                                    {
                                        SymbologyObj.isEnabled = true;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // Every selection change reaches Common.AddOrUpdateControl, including index 0.
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomPicker)sender);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// for Time Picker
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjTimePicker_PropertyChanged(object sender, object e)
    {
        // There is no PropertyName filter, so any property change on the picker marks the form as
        // changed and is passed on.
        IsUpdate = true;
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomTimePick)sender);
    }

    /// <summary>
    /// Triggers when values in the End date picker are changed 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void EndDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            // The sender must be a CustomDateTimePicker and the event data a DateChangedEventArgs;
            // otherwise the cast throws into the catch.
            IsUpdate = true;
            var EndData = (CustomDateTimePicker)sender;
            DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;
            if (!IsFirstTime)
            {

                // Alerts appear only while the date picker has focus. On the same day with the
                // start time later than the end time, the end date goes back to its old value.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue == EndDateTimePicker.DateValue && StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                {
                    await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                    EndDateTimePicker.DateValue = dateEvtArgs.OldDate.Value;
                }
                // A new end date before the start date is replaced by the start date. For example,
                // a start on the 10th and an end picked on the 8th becomes the 10th.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
                {
                    await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                    EndDateTimePicker.DateValue = StartDateTimePicker.DateValue;
                }
            }
            // The control is passed on even when one of the checks above changed its date.
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(EndData);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Triggers when values in the End time picker are changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void EndTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            var EndData = (CustomDateTimePicker)sender;
            var PropertyEvent = (PropertyChangedEventArgs)e;
            // While IsAvailableInInfoMode is true, every end time change is ignored.
            if (!IsAvailableInInfoMode)
            {
                if (PropertyEvent.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    IsUpdate = true;
                    var EndData1 = (CustomDateTimePicker)sender;
                    // The start time loses its seconds before comparing, so 10:15:42 becomes
                    // 10:15:00.
                    StartDateTimePicker.TimeValue = new TimeSpan(StartDateTimePicker.TimeValue.Hours, StartDateTimePicker.TimeValue.Minutes, 0);
                    // If the start time is later and the start date is on or after the end date,
                    // the user is alerted. The end time is set to the start time, so a 10:00 end
                    // against a 10:15 start becomes 10:15.
                    if (StartDateTimePicker.TimeValue > EndData1.TimeValue && StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
                    {
                        await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                        EndDateTimePicker.TimeValue = StartDateTimePicker.TimeValue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private void StartDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            // While no end picker is assigned, nothing else runs: no change mark and no
            // AddOrUpdateControl.
            if (EndDateTimePicker == null)
            {
                return;
            }
            if (!isLoading)
            {
                IsUpdate = true;
            }

            var ObjDate = (CustomDateTimePicker)sender;
            // The chosen date is kept as the minimum start date.
            MiniStartDate = ObjDate.DateValue;
            // A start date after the end date pushes the end date forward to match, with no alert.
            if (ObjDate.DateValue > EndDateTimePicker.DateValue)
            {
                EndDateTimePicker.DateValue = ObjDate.DateValue;
            }

            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjDate);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private void StartTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            var ObjTimePickerEvent = (PropertyChangedEventArgs)e;

            if (ObjTimePickerEvent.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                IsUpdate = true;
                var txt = (CustomDateTimePicker)sender;

                if (EndDateTimePicker != null)
                {
                    // On the same day, a start time later than the end time moves the end time up
                    // to the new start time, with no alert. For example, a start moved to 11:00
                    // against a 10:30 end gives an end of 11:00.
                    if (StartDateTimePicker.DateValue == EndDateTimePicker.DateValue
                        && StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                    {
                        EndDateTimePicker.TimeValue = txt.TimeValue;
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
    /// Wired to enabled date pickers inside horizontal stacks. It takes the same steps as
    /// StartDatePicker_DateChanged: it records the minimum start date and pushes the end date
    /// forward when needed.
    /// </summary>
    private void OtherDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            if (EndDateTimePicker == null)
            {
                return;
            }
            if (!isLoading)
            {
                IsUpdate = true;
            }

            var ObjDate = (CustomDateTimePicker)sender;
            MiniStartDate = ObjDate.DateValue;
            if (ObjDate.DateValue > EndDateTimePicker.DateValue)
            {
                EndDateTimePicker.DateValue = ObjDate.DateValue;
            }
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjDate);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Toggles one action value from a tapped frame. The frame arrives in e, not sender, and its
    /// ClassId is the value stored in ActionList.
    /// </summary>
    private async void actionType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame frame = ((Frame)e);
            var classArray = frame.ClassId;

            // The last Label inside the frame's HorizontalStackLayout is used for colour changes.
            // A frame whose content is not that type throws into the catch.
            foreach (View item in ((HorizontalStackLayout)frame.Content).Children)
            {
                if (item.GetType().Name == "Label")
                {
                    objLabel = (Microsoft.Maui.Controls.Label)item;
                }
            }

            // A frame with the D2121F background is treated as being selected, so its value is
            // added. Any other colour removes the value.
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (ActionList.Count > 0)
                {
                    // The limit applies only once a value is already stored, and separators are
                    // not counted. For example, "ab" and "cde" (5) plus "fghij" (5) give 10, which
                    // a limit of 8 rejects.
                    if (ActionList.Sum(x => x.Length) + classArray.Length > actionItemLength)
                    {
                        // A rejected selection is shown as unselected again: light background and
                        // red label.
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Action-type field length limit has reached.", "Ok");
                        return;
                    }
                    else
                    {
                        // A value that is already in the list is not added a second time.
                        if (ActionList.Contains(classArray))
                        {
                            return;
                        }
                    }
                }
                ActionList.Add(classArray);
            }
            else
            {
                // Deselecting removes the value if present; otherwise nothing changes.
                if (ActionList.Contains(classArray))
                {
                    ActionList.Remove(classArray);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
