/*
 * Shows a list of related feature records on one page, with the record kind chosen by the
 * NewLocationType passed in. The kinds are site-visit samples, site-visit treatments, QA larva
 * counts, QA product observations, site visits, or activity from a layer named in the input
 * dictionary. Each constructor builds the list grid's rows, creates the view model as binding
 * context, stores the incoming attribute dictionary and feature list in fields, and then starts
 * the matching bind method. The bind methods copy each feature's attributes into a
 * FeatureAttributesHelper with a display title and set it as the list's ItemsSource. The add icon
 * pushes a detail form seeded from the stored dictionary and subscribes to that form's save event.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime;
using System.Threading.Tasks;
using static FieldSeeker.Models.AppSetting;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static Microsoft.Maui.Controls.DatePicker;
using Grid = Microsoft.Maui.Controls.Grid;
using Page = Microsoft.Maui.Controls.Page;
using DateTime = System.DateTime;
using Label = Microsoft.Maui.Controls.Label;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace FieldSeeker.Views.RecordActvity;


public partial class RecordActivityForm : ContentPage
{
    /// <summary>
    /// Set once by every constructor; it decides both which list is bound and which add form
    /// OnAddIconClicked opens.
    /// </summary>
    private NewLocationType _newLocationType;
    private ServiceFeatureTable _featureTable;
    /// <summary>
    /// Assigned only by the dictionary-only constructor, for the site-visit and layer-activity
    /// lists.
    /// </summary>
    private Dictionary<string, object> InfoAttributeDictionary;
    private string foreignKey;

    private GeodatabaseFeatureTable _geodatabaseTable;
    private Dictionary<string, object> AttributesDictionary;

    /// <summary>
    /// Assigned only by the feature-list constructor, and handed to every add form.
    /// OnAddIconClicked edits it in place (removes ObjectId, rewrites PageTitle), so those edits
    /// stay for later taps.
    /// </summary>
    private Dictionary<string, object> ObjeDictionary;

    /// <summary>
    /// Copied from the constructor argument; it also controls whether the add button stays visible
    /// on the sample and treatment lists.
    /// </summary>
    private bool isEditSiteVisit;
    /// <summary>
    /// Holds the features for the site-visit sample list, and also for the QA larva count and QA
    /// product observation lists.
    /// </summary>
    private List<Feature> SampleData;
    private List<Feature> TreatmentData;

    private ObservableCollection<ProductInventory> GetAllProductList;

    private bool isAttachment;
    private RecordActivityFormViewModel recordActivityViewModel { get; set; }

    private bool IsInfoMode = false;

    private Dictionary<string, object> ObjAttributesValueDictionary;

    public Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();

    private Label LblAttachment;

    private TapGestureRecognizer DateLabelTapGestureRecognizer;

    List<PickerHelper> ObjPickerHelperList;

    StackLayout MainFormLayout;
    private List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();

    CustomPicker ProductPicker;
    CustomDatePick EndDatePicker;
    CustomTimePick EndTimePicker;

    DateTime MiniStartDate = new DateTime(1900, 1, 1);
    bool IsUpdate;

    DatePicker ObjStartDatePicker;
    TimePicker ObjStartTimePicker;

    /// <summary>
    /// Static, so one value is shared by every instance of this page rather than kept per page.
    /// </summary>
    public static double Quantity;
    private double Number;
    private double qty;
    Label DateLabel;

    private CustomDatePick ObjDatePicker;

    DateTime MiniEndDate = new DateTime(1900, 1, 1);

    private CustomTimePick ObjTimePicker;

    string layerType = string.Empty;
    bool isLoading = false;


    CustomDatePick NextDatePicker;
    CustomTimePick NextTimePicker;
    CustomDatePick LastDatePicker;
    CustomTimePick LastTimePicker;

    bool dataUpdate = true;

    public bool IsFireChangedEvent { get; set; }
    public bool isfirsttime = false;

    public event EventHandler<Dictionary<string, object>> OnSampleUpdatedSave;
    public event EventHandler<Dictionary<string, object>> OnTreatmentUpdatedSave;
    public event EventHandler<Dictionary<string, object>> OnLarvaCountUpdatedSave;
    /// <summary>
    /// Used when no attribute data is passed; it starts initAsync without awaiting, because a
    /// constructor cannot await.
    /// </summary>
    public RecordActivityForm(NewLocationType newLocationType )
    {
        InitializeComponent();


        // Row 0 is fixed at 50 units and row 1 takes all remaining height. Each constructor adds
        // these two rows after its own InitializeComponent call.
        var gridRow0 = new RowDefinition { Height = 50 };
        var gridRow1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };

        this.ListViewGrid.RowDefinitions.Add(gridRow0);
        this.ListViewGrid.RowDefinitions.Add(gridRow1);

        _newLocationType = newLocationType;

        BindingContext = recordActivityViewModel = new RecordActivityFormViewModel();
        initAsync();
    }

    /// <summary>
    /// Handles only SiteVisitList and NonFieldseekerLayer. For any other type the page keeps the
    /// default title, and no bind method is started.
    /// </summary>
    public RecordActivityForm(Dictionary<string, object> QAAttributeDictionary, NewLocationType newLocationType)
    {
        InitializeComponent();
        var gridRow0 = new RowDefinition { Height = 50 };
        var gridRow1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };

        this.ListViewGrid.RowDefinitions.Add(gridRow0);
        this.ListViewGrid.RowDefinitions.Add(gridRow1);

        _newLocationType = newLocationType;

        BindingContext = recordActivityViewModel = new RecordActivityFormViewModel();


        if (_newLocationType == NewLocationType.SiteVisitList)
        {
            // The busy flag is raised before the bind task starts, so the page reads as busy while
            // that task runs in the background.
            recordActivityViewModel.IsBusy = true;
            AddHeaderMenu();
            InfoAttributeDictionary = QAAttributeDictionary;
            // The task is not awaited because constructors cannot await. InfoAttributeDictionary
            // is assigned first so that it is already set when the bind starts.
            BindSiteVisitList().NoAwait();
            RecordActivityListView.ItemsSource = null;
            // The title override needs the PageTitle key to be present and non-null. When it
            // applies, the icon and action button are also hidden; otherwise all three view-model
            // values stay unchanged.
            if (QAAttributeDictionary.ContainsKey("PageTitle") && QAAttributeDictionary["PageTitle"] != null)
            {
                recordActivityViewModel.TitleLableContent = QAAttributeDictionary["PageTitle"].ToString();
                recordActivityViewModel.IsIconVisible = false;
                recordActivityViewModel.IsActionButtonVisible = false;

            }

        }
        else if (_newLocationType == NewLocationType.NonFieldseekerLayer)
        {
            recordActivityViewModel.IsBusy = true;
            AddHeaderMenu();
            // The layer name is passed to the bind as an argument. Without a non-null Layer entry,
            // no list is bound, and InfoAttributeDictionary is assigned only after this check.
            if (QAAttributeDictionary.ContainsKey("Layer") && QAAttributeDictionary["Layer"] != null)
            {
                BindNonFieldseekerActivityList(QAAttributeDictionary["Layer"].ToString()).NoAwait();

            }
            InfoAttributeDictionary = QAAttributeDictionary;
            RecordActivityListView.ItemsSource = null;
            if (QAAttributeDictionary.ContainsKey("PageTitle") && QAAttributeDictionary["PageTitle"] != null)
            {
                recordActivityViewModel.TitleLableContent = QAAttributeDictionary["PageTitle"].ToString();
                recordActivityViewModel.IsIconVisible = false;
                recordActivityViewModel.IsActionButtonVisible = false;

            }
        }

    }

    /// <summary>
    /// Covers the QA larva count, QA product observation, site-visit sample and site-visit
    /// treatment lists. Data supplies the features to show, and _isEditSiteVisit decides whether
    /// the sample and treatment lists allow adding.
    /// </summary>
    public RecordActivityForm(Dictionary<string, object> ObjAttributesValueDictionary, List<Feature> Data, NewLocationType newLocationType, bool _isEditSiteVisit = false)
    {
        InitializeComponent();

        var gridRow0 = new RowDefinition { Height = 50 };
        var gridRow1 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };

        this.ListViewGrid.RowDefinitions.Add(gridRow0);
        this.ListViewGrid.RowDefinitions.Add(gridRow1);

        BindingContext = recordActivityViewModel = new RecordActivityFormViewModel();
        _newLocationType = newLocationType;
        if (_newLocationType == NewLocationType.QALarvCount)
        {
            ObjeDictionary = ObjAttributesValueDictionary;
            SampleData = Data;
            RecordActivityListView.ItemsSource = null;
            // Started without awaiting. Any failure inside it is logged and shown by the method's
            // own catch block, not by this constructor.
            BindQALarvCountList().NoAwait();
        }
        else if (_newLocationType == NewLocationType.QAProductObservation)
        {
            ObjeDictionary = ObjAttributesValueDictionary;
            SampleData = Data;

            RecordActivityListView.ItemsSource = null;
            BindQAProductObservationList().NoAwait();
            return;
        }
        else if (_newLocationType == NewLocationType.SiteVisitSampleList)
        {
            // The add button is first made visible and then hidden again when the visit is not
            // being edited. Net result: it is visible only when _isEditSiteVisit is true.
            recordActivityViewModel.TitleLableContent = "Sample List";
            AddSampleTreatment.IsVisible = true;
            recordActivityViewModel.IsIconVisible = false;
            AddHeaderMenu();
            if (!_isEditSiteVisit)
            {
                AddSampleTreatment.IsVisible = false;
            }
            isEditSiteVisit = _isEditSiteVisit;
            ObjeDictionary = ObjAttributesValueDictionary;
            SampleData = Data;

            RecordActivityListView.ItemsSource = null;
            // Runs synchronously, unlike the QA binds. The list is filled before the constructor
            // returns.
            BindSiteVisitInspectionSampleList();
        }
        else if (_newLocationType == NewLocationType.SiteVisitTreatmentList)
        {
            recordActivityViewModel.TitleLableContent = "Treatment List";
            AddSampleTreatment.IsVisible = true;
            recordActivityViewModel.IsIconVisible = false;
            AddHeaderMenu();
            if (!_isEditSiteVisit)
            {
                AddSampleTreatment.IsVisible = false;
            }
            isEditSiteVisit = _isEditSiteVisit;
            ObjeDictionary = ObjAttributesValueDictionary;
            TreatmentData = Data;
            RecordActivityListView.ItemsSource = null;
            BindTreatmentDataList();
        }

    }

    /// <summary>
    /// Declared async void, so any exception would not reach a caller. The catch at the end logs it
    /// to Crashes and shows nothing to the user.
    /// </summary>
    private async void OnAddIconClicked()
    {
        try
        {
            if (_newLocationType == NewLocationType.QALarvCount)
            {
                // Removes ObjectId so the pushed form does not get the id of an existing record.
                // Because ObjeDictionary is shared, the key stays removed afterwards.
                if (ObjeDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    ObjeDictionary.Remove(AppSetting.Field.ObjectId);

                RecordActivityUpdateForm landingPage = new RecordActivityUpdateForm(ObjeDictionary, NewLocationType.QALarvCount, false, false);
                landingPage.OnQALarvCountUpdateSave += OnLarvaUpdate;
                await Navigation.PushAsync(landingPage);
            }
            else if (_newLocationType == NewLocationType.QAProductObservation)
            {
                if (ObjeDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    ObjeDictionary.Remove(AppSetting.Field.ObjectId);

                RecordActivityUpdateForm landingPage = new RecordActivityUpdateForm(ObjeDictionary, NewLocationType.QAProductObservation, false, false);
                // Product observation saves are routed to the same OnLarvaUpdate handler that the
                // larva count form uses.
                landingPage.OnQAProductObservationUpdateSave += OnLarvaUpdate;
                await Navigation.PushAsync(landingPage);
            }
            else if (_newLocationType == NewLocationType.SiteVisitSampleList)
            {
                if (ObjeDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    ObjeDictionary.Remove(AppSetting.Field.ObjectId);

                // PageTitle is overwritten only when the key already exists; if it is missing, no
                // key is added.
                if (ObjeDictionary.ContainsKey("PageTitle"))
                {
                    ObjeDictionary["PageTitle"] = "Sample";
                }
                SiteVisitInspectionSampleDetail landingPage = new SiteVisitInspectionSampleDetail(ObjeDictionary, true);
                landingPage.OnSampleUpdateSave += OnSampleUpdate;
                await Navigation.PushAsync(landingPage);

            }
            else if (_newLocationType == NewLocationType.SiteVisitTreatmentList)
            {
                if (ObjeDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    ObjeDictionary.Remove(AppSetting.Field.ObjectId);

                if (ObjeDictionary.ContainsKey("PageTitle"))
                {
                    ObjeDictionary["PageTitle"] = "Treatment";
                }
                SiteVisitTreatment landingPage = new SiteVisitTreatment(ObjeDictionary, true);
                landingPage.OnTreatmentUpdateSave += OnTreatmentUpdate;
                await Navigation.PushAsync(landingPage);

            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Builds one list row per sample feature. If SampleData is null, or it produces no rows, the
    /// method returns early: ItemsSource stays null from the constructor and the overlay is not
    /// touched.
    /// </summary>
    private void BindSiteVisitInspectionSampleList()
    {
        // Declared outside the loop, so a feature with neither SAMPLEID nor ObjectId keeps the
        // previous feature's title, or an empty string if it is the first feature.
        string Title = string.Empty;
        FeatureAttributesHelper clrcellobj = null;
        List<FeatureAttributesHelper> fulllist = new List<FeatureAttributesHelper>();

        try
        {
            if (SampleData == null)
                return;

            foreach (var feature in SampleData)
            {
                clrcellobj = new FeatureAttributesHelper();
                // Copies the entries into a new Dictionary, so later changes to the row's
                // dictionary do not touch the feature's own attribute map.
                var x = new Dictionary<string, object>(feature.Attributes);
                clrcellobj.FeatureAttributeDictionary = x;

                // If GlobalId is missing or null, ToString throws. The catch block then shows the
                // message, and the list stays unbound.
                clrcellobj.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                // Convert.ToInt32 turns a null ObjectId into 0 and a numeric value such as 42L
                // into 42.
                clrcellobj.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                // SAMPLEID is preferred over ObjectId. For example, SAMPLEID "S-12" with ObjectId
                // 7 gives the title "S-12", while a feature without SAMPLEID but with ObjectId 7
                // gives "7".
                if (feature.Attributes.ContainsKey(AppSetting.Field.SAMPLEID) && feature.GetAttributeValue(AppSetting.Field.SAMPLEID) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.SAMPLEID).ToString();
                }
                else if (feature.Attributes.ContainsKey(AppSetting.Field.ObjectId) && feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.ObjectId).ToString();
                }

                clrcellobj.Title = Title;
                fulllist.Add(clrcellobj);

            }

            if (fulllist.Count == 0)
                return;

            // The "no content" overlay is hidden only when at least one row exists.
            NoContentOverLay.IsVisible = false;
            RecordActivityListView.ItemsSource = fulllist;

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }

    }

    /// <summary>
    /// Same row-building steps as the sample list, but it reads TreatmentData and uses PRODUCT as
    /// the preferred title before falling back to ObjectId.
    /// </summary>
    private void BindTreatmentDataList()
    {
        string Title = string.Empty;
        FeatureAttributesHelper clrcellobj = null;
        List<FeatureAttributesHelper> fulllist = new List<FeatureAttributesHelper>();

        try
        {
            // A null feature list returns quietly, leaving the list empty and the overlay as it
            // was.
            if (TreatmentData == null)
                return;

            foreach (var feature in TreatmentData)
            {
                clrcellobj = new FeatureAttributesHelper();
                var x = new Dictionary<string, object>(feature.Attributes);
                clrcellobj.FeatureAttributeDictionary = x;

                clrcellobj.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                clrcellobj.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                // For example, PRODUCT "Bti" gives the title "Bti". A null PRODUCT falls back to
                // the ObjectId text, such as "15".
                if (feature.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && feature.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                }
                else if (feature.Attributes.ContainsKey(AppSetting.Field.ObjectId) && feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.ObjectId).ToString();
                }

                clrcellobj.Title = Title;
                fulllist.Add(clrcellobj);

            }

            if (fulllist.Count == 0)
                return;

            NoContentOverLay.IsVisible = false;
            RecordActivityListView.ItemsSource = fulllist;

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Unlike the site-visit binds, there is no null check on SampleData. A null list throws in the
    /// foreach, and the catch block logs the error and shows its message.
    /// </summary>
    private async Task BindQAProductObservationList()
    {
        string Title = string.Empty;
        FeatureAttributesHelper clrcellobj = null;
        List<FeatureAttributesHelper> fulllist = new List<FeatureAttributesHelper>();

        try
        {
            foreach (var feature in SampleData)
            {
                clrcellobj = new FeatureAttributesHelper();
                var x = new Dictionary<string, object>(feature.Attributes);
                clrcellobj.FeatureAttributeDictionary = x;

                clrcellobj.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                clrcellobj.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                if (feature.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && feature.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                }
                else if (feature.Attributes.ContainsKey(AppSetting.Field.ObjectId) && feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.ObjectId).ToString();
                }

                clrcellobj.Title = Title;
                fulllist.Add(clrcellobj);

            }

            // When no rows exist, the overlay is shown and an alert is awaited, rather than
            // returning silently as the site-visit lists do.
            if (fulllist.Count > 0)
            {
                RecordActivityListView.ItemsSource = fulllist;
                NoContentOverLay.IsVisible = false;
            }
            else
            {
                NoContentOverLay.IsVisible = true;
                await DisplayAlert("Info!", "No Product Observation Found", "OK");

            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);

        }
    }

    /// <summary>
    /// Builds QA larva count rows from SampleData, with the same null and empty handling as the
    /// product observation list.
    /// </summary>
    private async Task BindQALarvCountList()
    {
        string Title = string.Empty;
        FeatureAttributesHelper clrcellobj = null;
        List<FeatureAttributesHelper> fulllist = new List<FeatureAttributesHelper>();

        try
        {
            foreach (var feature in SampleData)
            {
                clrcellobj = new FeatureAttributesHelper();
                var x = new Dictionary<string, object>(feature.Attributes);
                clrcellobj.FeatureAttributeDictionary = x;

                clrcellobj.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                clrcellobj.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                // ObjectId is checked before FIELDSPECIES, so the species text becomes the title
                // only when ObjectId is missing or null.
                if (feature.Attributes.ContainsKey(AppSetting.Field.ObjectId) && feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                {
                    Title = feature.GetAttributeValue(AppSetting.Field.ObjectId).ToString();
                }
                else if (feature.Attributes.ContainsKey("FIELDSPECIES") && feature.GetAttributeValue("FIELDSPECIES") != null)
                {
                    Title = feature.GetAttributeValue("FIELDSPECIES").ToString();
                }

                clrcellobj.Title = Title;
                fulllist.Add(clrcellobj);

            }

            // Rows set the ItemsSource and hide the overlay. No rows shows the overlay and an
            // alert saying no larva count was found.
            if (fulllist.Count > 0)
            {
                RecordActivityListView.ItemsSource = fulllist;
                NoContentOverLay.IsVisible = false;
            }
            else
            {
                NoContentOverLay.IsVisible = true;
                await DisplayAlert("Info!", "No Larva Count Found", "OK");
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);

        }
    }
}
