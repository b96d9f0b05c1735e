/*
 * Builds and drives a form page for creating, viewing or editing a map feature's attributes, taken
 * from a dictionary passed to the constructor that must hold the feature geometry, layer name and
 * features mode. The constructor resets shared collections in Common, works out zone values for
 * new features, then starts BindForm, which picks the menu set, loads any images and generates the
 * dynamic controls. In Information mode it also starts FetchActivityRelation, which finds related
 * tables from either the offline geodatabase or the online service. ApplyPrefillData fills entry
 * fields from the logged-in user, app settings and the dictionary, and three tap handlers keep
 * per-field lists of chosen options under a total text-length limit.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
    /// <summary>
    /// Bound to the XAML MainFormStackLayout in the constructor and never reassigned.
    /// </summary>
    private readonly StackLayout mainFormLayout;

    private StackLayout imageLayout;

    private CustomDateTimePicker objDatePicker;

    private Label DateLabel;

    private Label lblAttachment;

    private Image imgEditDone, imgHistory, imgEditAttachment;

    private CustomDatePick EndDatePicker;

    private FeatureLayer selectedFeatureLayer;

    private List<PickerHelper> objPickerHelperList;

    private Dictionary<string, object> objAttributesValueDictionary;

    private List<MultiSelectOption> objMultiSelectList = new List<MultiSelectOption>();

    /// <summary>
    /// Attachment images keyed by name; in Information mode BindForm replaces this with the
    /// dictionary's "ImageMemoryStreamList" entry when that entry is non-empty.
    /// </summary>
    private Dictionary<string, MemoryStream> objImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();

    private Dictionary<string, string> objImageFilePath = new Dictionary<string, string>();

    private List<string> deleteImageList = new List<string>();

    private List<string> fileExtension = new List<string>();

    private TapGestureRecognizer dateLabelTapGestureRecognizer;

    private TapGestureRecognizer galleryImageTapGestureRecognizer;

    private bool EdittableFlag;

    private bool IsEditFlag;

    /// <summary>
    /// Set from the dictionary's "Layer" value and used to look up the layer's tables and
    /// attachment capability.
    /// </summary>
    private string layerName = string.Empty;

    private string lenth_Unit = string.Empty;

    /// <summary>
    /// Holds the FeaturesMode text, compared against the Create and Information names to choose
    /// menus and loading steps.
    /// </summary>
    private string featuresmode = string.Empty;

    private bool isInViewMode;

    /// <summary>
    /// Computed from the feature geometry only in Create mode; an empty value triggers the no-zone
    /// alert and is what ApplyPrefillData writes into a "zone" field.
    /// </summary>
    private string ZoneArea = string.Empty;

    private string Zone2Area = string.Empty;

    private bool isActivityEnabled;

    private Dictionary<string, object> _formAttributes = new Dictionary<string, object>();

    private List<PickerHelper> _formPickerList = new List<PickerHelper>();

    private List<FieldSeekerMAUI.Helpers.Dates> _formDateTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();

    private ArcGISFeature selectedFeature;

    private CustomDateTimePicker StartDateTimePicker;

    private CustomDateTimePicker EndDateTimePicker;

    private DateTime MiniStartDate = new DateTime(1900, 1, 1);

    public string AcresData = string.Empty;

    public bool IsFirstTime;

    public bool IsAvailableInInfoMode;

    private Label objLabel;

    private GeometryType GeomType { get; set; }

    public bool IsNavigation { get; set; }

    public bool IsAttachment { get; set; }

    public bool IsFireChangedEvent { get; set; }

    public static NewLocationType NewLocationType { get; set; }

    private bool IsUpdate { get; set; }

    private int SiteConditionItemLength;

    private List<string> SiteConditionList = new List<string>();

    private int ActiontakenItemLength;

    private List<string> ActiontakenList = new List<string>();

    private int RodentEvidenceItemLength;

    private List<string> RodentEvidenceList = new List<string>();

    private int FoodSourceItemLength;

    private List<string> FoodSourceList = new List<string>();

    /// <summary>
    /// Each entry maps a relationship key field to a pair of (table name, display name) for one
    /// related table found by FetchActivityRelation.
    /// </summary>
    private List<KeyValuePair<string, KeyValuePair<string, string>>> ActivityList { get; set; }

    private AddLocationViewModel addNewLocationViewModel { get; set; }

    private string acreVal = "";

	/// <summary>
	/// The dictionary must contain "FeatureGeometry", "Layer" and "FeaturesMode"; a missing key
	/// throws KeyNotFoundException, and a geometry value that is not a Geometry makes the cast
	/// yield null and the GeometryType read throw.
	/// </summary>
	public AddNewNonFieldseekerLocation(Dictionary<string, object> AttributesValueDictionary, bool isViewOnly)
	{
		InitializeComponent();
		BindingContext = addNewLocationViewModel = new AddLocationViewModel();
		// Gives each page fresh shared collections in Common instead of reusing the previous
		// contents.
		FieldSeekerMAUI.Helpers.Common.Attributes = new Dictionary<string, object>();
		FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = new List<PickerHelper>();
		FieldSeekerMAUI.Helpers.Common.DateAndTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();
		isInViewMode = isViewOnly;
		mainFormLayout = MainFormStackLayout;
		objAttributesValueDictionary = AttributesValueDictionary;
		GeomType = (objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry).GeometryType;
		layerName = objAttributesValueDictionary["Layer"].ToString();
		featuresmode = objAttributesValueDictionary["FeaturesMode"].ToString();
		addNewLocationViewModel.AddNewNonFieldSeekerLocationCurrentTitle = layerName;
		if (objAttributesValueDictionary.ContainsKey("SelectedArcGISFeature") && objAttributesValueDictionary["SelectedArcGISFeature"] != null)
		{
			selectedFeature = (ArcGISFeature)objAttributesValueDictionary["SelectedArcGISFeature"];
		}
		if (objAttributesValueDictionary != null && objAttributesValueDictionary.Count > 0 && objAttributesValueDictionary.ContainsKey("FeaturesMode"))
		{
			featuresmode = objAttributesValueDictionary["FeaturesMode"].ToString();
			// Zones are computed only when creating; any other mode sets IsNavigation instead.
			if (featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
			{
				if (objAttributesValueDictionary["FeatureGeometry"] != null)
				{
					ZoneArea = FieldSeekerMAUI.Helpers.Common.GetCurrentZoneSpatial(objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
					Zone2Area = FieldSeekerMAUI.Helpers.Common.GetCurrentZone2Spatial(objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
					// The zone is also stored in AppSetting, so it is visible outside this page.
					FieldSeeker.Models.AppSetting.ZoneArea = ZoneArea;

                    if (ZoneArea == string.Empty)
					{
						// Posted to the main thread with a short delay so the alert is raised
						// after construction rather than from inside the constructor.
						MainThread.BeginInvokeOnMainThread(async delegate
						{
							await Task.Delay(100);
							await DisplayAlert("Info!", "Location will be created without Zone/Map Area", "OK");
						});
					}
				}
			}
			else
			{
				IsNavigation = true;
			}
		}
        // BindForm and FetchActivityRelation are async void and are not awaited, so the
        // constructor returns before either finishes and both may change menu and frame visibility
        // in either order.
        BindForm();
        if (featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
        {
            FetchActivityRelation();
        }
    }

	/// <summary>
	/// Fills ActivityList with tables related to this layer where the layer is the origin of the
	/// relationship, and shows the edit, delete and expander frames when the page is editable;
	/// failures are sent to Crashes.TrackError.
	/// </summary>
	private async void FetchActivityRelation()
	{
		try
		{
			List<long> relatedTablesIds = new List<long>();
			ActivityList = new List<KeyValuePair<string, KeyValuePair<string, string>>>();
			// Offline, related tables are resolved one by one from the offline map area; each
			// related table found adds an entry and shows the frames again, including the history
			// and activity frames.
			if (FieldSeeker.Models.AppSetting.IsOffline)
			{
				GeodatabaseFeatureTable parentGdbTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(layerName, FieldSeeker.Models.AppSetting.OfflineMapArea);
				foreach (RelationshipInfo rel in parentGdbTable.LayerInfo.RelationshipInfos)
				{
					if (rel.Role == RelationshipRole.Origin)
					{
						relatedTablesIds.Add(rel.RelatedTableId);
						GeodatabaseFeatureTable activityGdbTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableNameByID((int)rel.RelatedTableId, FieldSeeker.Models.AppSetting.OfflineMapArea, rel.Name);
						if (activityGdbTable != null)
						{
							ActivityList.Add(new KeyValuePair<string, KeyValuePair<string, string>>(rel.KeyField, new KeyValuePair<string, string>(activityGdbTable.TableName, activityGdbTable.DisplayName)));
							isActivityEnabled = true;
							if (!isInViewMode)
							{
								EditMenuVisibility();
								ExpanderVisibility.IsVisible = true;
								DeleteFrameVisibility.IsVisible = true;
								EditFormFrameVisibility.IsVisible = true;
								HistoryFrameVisibility.IsVisible = true;
								ActivityFrameVisibility.IsVisible = true;
							}
						}
					}
				}
				// Returning here keeps the online lookup from running when offline.
				return;
			}
			ServiceFeatureTable parentTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
			// Online, the parent's related tables come from the service table, and only those
			// whose ServiceLayerId matches an origin relationship are used.
			List<ArcGISFeatureTable> resultTables = parentTable.GetRelatedTables().ToList();
			foreach (RelationshipInfo rel2 in parentTable.LayerInfo.RelationshipInfos)
			{
				if (rel2.Role == RelationshipRole.Origin)
				{
					relatedTablesIds.Add(rel2.RelatedTableId);
				}
			}
			// With no origin relationships, activity stays disabled and no frames are shown.
			if (relatedTablesIds.Count <= 0)
			{
				return;
			}
			isActivityEnabled = true;
			foreach (ArcGISFeatureTable layer in resultTables)
			{
				if (relatedTablesIds.Contains(layer.ServiceLayerId))
				{
					foreach (RelationshipInfo item in layer.LayerInfo.RelationshipInfos)
					{
						// The key field is taken from the related table's relationship back to the
						// parent, not from the parent's side as in the offline branch.
						if (item.RelatedTableId == parentTable.ServiceLayerId)
						{
							ActivityList.Add(new KeyValuePair<string, KeyValuePair<string, string>>(item.KeyField, new KeyValuePair<string, string>(layer.TableName, layer.DisplayName)));
						}
					}
				}
			}
			// Unlike the offline branch, only the expander, delete and edit frames are shown here.
			if (!isInViewMode)
			{
				EditMenuVisibility();
				ExpanderVisibility.IsVisible = true;
				DeleteFrameVisibility.IsVisible = true;
				EditFormFrameVisibility.IsVisible = true;
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

    /// <summary>
    /// Prefills and locks entry fields by their ClassId prefix, then registers every entry field
    /// through Common.AddOrUpdateControl, including ones no case matches.
    /// </summary>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout == null || ObjStackLayout.Children.Count <= 0)
            {
                return;
            }
            // Children are filtered by runtime type name, so the cast in the loop only sees
            // CustomEntryField instances.
            foreach (CustomEntryField item in ObjStackLayout.Children.Where((IView x) => x.GetType().Name == "CustomEntryField"))
            {
                // The part of ClassId before the first '-' selects the field, lower-cased; for
                // example "Zone-Text" becomes "zone".
                string text = item.ClassId.Split('-')[0].ToLower();
                switch (text)
                {
                    case "fieldtech":
                        item.Text = LoggedUser.UserName;
                        item.isEnabled = false;
                        break;
                    case "entrytech":
                        item.Text = LoggedUser.UserName;
                        item.isEnabled = false;
                        break;
                    case "length_ft":
                        if (objAttributesValueDictionary.ContainsKey("LineLength") && objAttributesValueDictionary["LineLength"] != null)
                        {
                            double num = Convert.ToDouble(objAttributesValueDictionary["LineLength"]);
                            // Miles are converted to feet: a LineLength of 0.5 gives 0.5 × 5280 =
                            // 2640.
                            if (lenth_Unit == "Miles")
                            {
                                item.Text = (num * 5280.0).ToString() ?? "";
                            }
                            else
                            {
                                item.Text = num.ToString() ?? "";
                            }
                            item.isEnabled = false;
                        }
                        item.isEnabled = false;
                        break;
                    case "zone":
                        item.Text = ZoneArea;
                        item.isEnabled = false;
                        break;
                    // The "name", "larvinspectinterval" and "symbology" cases fill the text but
                    // leave the field enabled.
                    case "name":
                        if (objAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.Name) && objAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Name] != null)
                        {
                            item.Text = objAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Name].ToString();
                        }
                        break;
                    case "zone2":
                        item.Text = Zone2Area;
                        item.isEnabled = false;
                        break;
                    case "acres":
                        // The computed PolygonArea wins over the stored ACRES attribute when both
                        // are present.
                        if (objAttributesValueDictionary.Keys.Contains("PolygonArea") && objAttributesValueDictionary["PolygonArea"] != null)
                        {
                            item.Text = objAttributesValueDictionary["PolygonArea"].ToString();
                        }
                        else if (objAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.ACRES) && objAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES] != null)
                        {
                            item.Text = objAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES].ToString();
                        }
                        item.isEnabled = false;
                        break;
                    case "assignedtech":
                        item.Text = FieldSeeker.Models.AppSetting.FieldTech;
                        item.isEnabled = false;
                        break;
                    case "larvinspectinterval":
                        item.Text = FieldSeeker.Models.AppSetting.LarvInspectIntrval.ToString();
                        break;
                    case "symbology":
                        item.Text = "Needs Treatment";
                        break;
                }
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(item);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Awaits the layer's attachment capability before choosing menus, so IsAttachment is set
    /// before the controls are generated; exceptions are reported, not rethrown.
    /// </summary>
    public async void BindForm()
	{
		try
		{
			IsAttachment = await FieldSeekerMAUI.Helpers.Common.GetLayerAttachmnetCapability(layerName);

            #region Context Menu
            // View-only takes precedence over the features mode; any mode other than Create opens
            // with Apply disabled and the edit and delete frames shown.
            if (isInViewMode)
			{
				ViewMenuVisibility();
			}
			else if (featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
			{
				MainMenuVisibility();
			}
			else
			{
				ApplyButton.IsEnabled = false;
				EditFormFrameVisibility.IsVisible = true;
				DeleteFrameVisibility.IsVisible = true;
				EditMenuVisibility();
			}
			#endregion
			
			// The "ImageMemoryStreamList" key is read only in Information mode because of
			// short-circuit evaluation; there it must exist or a KeyNotFoundException is thrown.
			if (featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString() && objAttributesValueDictionary["ImageMemoryStreamList"] != null && (objAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>).Count > 0)
			{
				objImageStreamDictionaryLis = objAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
				SetImageCount();
			}
			await GenerateDynamicControls();
			// IsUpdate is cleared only after the controls are built; the multi-select handlers set
			// it to true on any later tap.
			IsUpdate = false;
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Tap handler for a Site Condition option: e is the tapped Frame, its ClassId is the option
	/// text, and its background colour tells whether it was just selected (D2121F) or cleared.
	/// </summary>
	private async void SiteConditionMultiOptionSelect(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			Frame frame = (Frame)e;
			string fullname = frame.ClassId;
			HorizontalStackLayout frameLayout = (HorizontalStackLayout)frame.Content;
			// objLabel ends up as the last Label inside the frame, used to restore its text colour
			// on rejection.
			foreach (IView children in frameLayout.Children)
			{
				if (children.GetType().Name == "Label")
				{
					objLabel = (Label)children;
				}
			}
			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (SiteConditionList.Count > 0)
				{
					// The limit counts only the summed option lengths, with no separators: with
					// "Wet" and "Dry" chosen (6) adding "Flooded" (7) gives 13, rejected if the
					// limit is 12. The first option in an empty list is never checked.
					if (SiteConditionList.Sum((string x) => x.Length) + fullname.Length > SiteConditionItemLength)
					{
						// Rejection resets the frame and label to the unselected colours before
						// alerting, so the option is not added.
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "Site Condition Reported field length limit has reached.", "Ok");
						return;
					}
					// A duplicate selection is ignored so the list never holds the same option
					// twice.
					if (SiteConditionList.Contains(fullname))
					{
						return;
					}
				}
				SiteConditionList.Add(fullname);
			}
			else if (SiteConditionList.Contains(fullname))
			{
				SiteConditionList.Remove(fullname);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Same selection rules as SiteConditionMultiOptionSelect, applied to ActiontakenList and
	/// ActiontakenItemLength.
	/// </summary>
	private async void ActionTakenMultiOptionSelect(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			Frame frame = (Frame)e;
			string fullname = frame.ClassId;
			HorizontalStackLayout frameLayout = (HorizontalStackLayout)frame.Content;
			foreach (IView children in frameLayout.Children)
			{
				if (children.GetType().Name == "Label")
				{
					objLabel = (Label)children;
				}
			}
			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (ActiontakenList.Count > 0)
				{
					if (ActiontakenList.Sum((string x) => x.Length) + fullname.Length > ActiontakenItemLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "ActionTaken Reported field length limit has reached.", "Ok");
						return;
					}
					if (ActiontakenList.Contains(fullname))
					{
						return;
					}
				}
				ActiontakenList.Add(fullname);
			}
			else if (ActiontakenList.Contains(fullname))
			{
				ActiontakenList.Remove(fullname);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Same selection rules as SiteConditionMultiOptionSelect, applied to RodentEvidenceList and
	/// RodentEvidenceItemLength.
	/// </summary>
	private async void RodentEvidenceMultiOptionSelect(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			Frame frame = (Frame)e;
			string fullname = frame.ClassId;
			HorizontalStackLayout frameLayout = (HorizontalStackLayout)frame.Content;
			foreach (IView children in frameLayout.Children)
			{
				if (children.GetType().Name == "Label")
				{
					objLabel = (Label)children;
				}
			}
			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (RodentEvidenceList.Count > 0)
				{
					if (RodentEvidenceList.Sum((string x) => x.Length) + fullname.Length > RodentEvidenceItemLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "RodentEvidence Reported field length limit has reached.", "Ok");
						return;
					}
					if (RodentEvidenceList.Contains(fullname))
					{
						return;
					}
				}
				RodentEvidenceList.Add(fullname);
			}
			else if (RodentEvidenceList.Contains(fullname))
			{
				RodentEvidenceList.Remove(fullname);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}
}
