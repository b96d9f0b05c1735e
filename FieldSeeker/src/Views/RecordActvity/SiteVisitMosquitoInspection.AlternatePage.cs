/*
 * Shows one site visit mosquito inspection task as a form page. The constructor fills the count
 * labels, starts loading the type icon, sets which action frames are visible from the task type
 * and Settings, and then MainForm adds one LocatorField per line list, location, time and
 * attribute entry to MainFormStackLayout. ShowPopupAsync points the same labels and frames at
 * another item on the UI dispatcher. Applying writes the item through GeodatabaseAdapter.EditRow
 * and then sends MessagingCenter messages so other pages can zoom to the item and show it again.
 * The add sample, treatment and attachment handlers pass location data to the next page through
 * Preferences keys before navigating, and mSelectedItem is the state every handler reads.
 */
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Common;
using FieldSeeker.Enum;
using FieldSeeker.NGTSql;
using FieldSeeker.Views.Map;
using FieldSeeker.Views.Module.Locator;
using FieldSeeker.Views.Module.Locator.AllActivites;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    #region --Variables--
    /// <summary>
    /// The task shown by the page; the constructor sets it, ShowPopupAsync replaces it, and the
    /// handlers below read it.
    /// </summary>
    public TaskItem mSelectedItem;
    public bool mIsAttachment { get; set; }
    public bool mIsSample { get; set; }
    public bool mIsTreatment { get; set; }
    #endregion

    /// <summary>
    /// Builds the page for one task. The counts go into the labels before CheckIcon replaces the
    /// placeholder expander image, then frame visibility is set and MainForm adds the fields. Any
    /// exception is logged under the InitializeComponent name and leaves the page partly built.
    /// </summary>
    public SiteVisitMosquitoInspection(TaskItem selectedItem)
    {
        try
        {
            InitializeComponent();
            mSelectedItem = selectedItem;
            CountBtn.Text = mSelectedItem.MAttachmentCount.ToString();
            LblSampleDetailsCount.Text = mSelectedItem.MAssociatedSampleCount.ToString();
            LblTreatmentsCount.Text = mSelectedItem.MAssociatedTreatmentCount.ToString();
            // Placeholder image; CheckIcon swaps it for the task type icon once its dispatched
            // load finishes.
            expanderImage.Source = ImageSource.FromFile("expander_minus.png");
            CheckIcon();
            if (mSelectedItem.type == TypeOfActivity.Draft)
            {
                EditFormFrameVisibility.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
                AddAttachmentFrameVisibility.IsVisible = false;
                AddSampleFrameVisibility.IsVisible = false;
                AddTreatmentFrameVisibility.IsVisible = false;
            }
            else
            {
                EditFormFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = false;
                AddAttachmentFrameVisibility.IsVisible = true;
                AddSampleFrameVisibility.IsVisible = true;
                AddTreatmentFrameVisibility.IsVisible = true;
            }
            // Edit and delete are shown only for drafts. For other tasks each add frame also needs
            // its own setting; for example, a non-draft with EnableMosquitoInspectionsTreatments
            // false hides the treatment frame, while the sample frame follows
            // EnableMosquitoInspectionsSampleDetails.
            EditFormFrameVisibility.IsVisible = mSelectedItem.type == TypeOfActivity.Draft;
            DeleteFrameVisibility.IsVisible = mSelectedItem.type == TypeOfActivity.Draft;
            AddAttachmentFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.HasActivePTA(Common.ActivityType.SiteVisit);
            AddSampleFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.EnableMosquitoInspectionsSampleDetails;
            AddTreatmentFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.EnableMosquitoInspectionsTreatments;
            // The PTA toggle frame depends only on GeodatabaseAdapter.HasPTA, not on the task
            // type.
            AddPTAFrameVisibility.IsVisible = GeodatabaseAdapter.HasPTA();
            
            mIsAttachment = true;
            mIsSample = true;
            mIsTreatment = true;
            // MainForm reads mSelectedItem, so it runs after the assignment above.
            MainForm();
        }
        catch (Exception e)
        {
            LogErrorsToDataBase.WriteErrorLog("SiteVisitMosquitoInspection", "InitializeComponent", e.Message);
        }
    }

    public bool IsFormPageVisible { get; set; }

    /// <summary>
    /// Points the page at another task. The UI work is dispatched without being awaited, so the
    /// returned task, which wraps mSelectedItem in a success result, does not wait for the labels
    /// and frames to change.
    /// </summary>
    public Task<ActivityResult<TaskItem>> ShowPopupAsync(TaskItem item, bool isIssueLayer, bool isVisible = true)
    {
        Dispatcher.DispatchAsync(async () =>
        {
            mSelectedItem = item;
            CountBtn.Text = mSelectedItem.MAttachmentCount.ToString();
            LblSampleDetailsCount.Text = mSelectedItem.MAssociatedSampleCount.ToString();
            LblTreatmentsCount.Text = mSelectedItem.MAssociatedTreatmentCount.ToString();
            // Edit and delete permissions are recomputed from Settings for the new item and stored
            // on it.
            mSelectedItem.MIsEditAllowed = Settings.EditAllowed(mSelectedItem);
            mSelectedItem.MDeleteAllowed = Settings.DeleteAllowed(mSelectedItem);
            expanderImage.Source = ImageSource.FromFile("expander_minus.png");
            EditFormFrameVisibility.IsVisible = mSelectedItem.MDeleteAllowed;
            DeleteFrameVisibility.IsVisible = mSelectedItem.MDeleteAllowed;
            AddAttachmentFrameVisibility.IsVisible = (mSelectedItem.GlobalId != null);
            AddSampleFrameVisibility.IsVisible = (mSelectedItem.GlobalId != null) && Settings.EnableMosquitoInspectionsSampleDetails;
            AddTreatmentFrameVisibility.IsVisible = (mSelectedItem.GlobalId != null) && Settings.EnableMosquitoInspectionsSampleDetails;
            AddPTAFrameVisibility.IsVisible = (mSelectedItem.GlobalId != null) && Settings.HasPTAAttribute("SITEVISIT");

            if (mSelectedItem.type == TypeOfActivity.Draft)
            {
                EditFormFrameVisibility.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
                AddAttachmentFrameVisibility.IsVisible = false;
                AddSampleFrameVisibility.IsVisible = false;
                AddTreatmentFrameVisibility.IsVisible = false;
            }
            else
            {
                EditFormFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = false;
                AddAttachmentFrameVisibility.IsVisible = true;
                AddSampleFrameVisibility.IsVisible = true;
                AddTreatmentFrameVisibility.IsVisible = true;
            }

            // The same draft and settings rules as the constructor are applied to the new item.
            EditFormFrameVisibility.IsVisible = mSelectedItem.type == TypeOfActivity.Draft;
            DeleteFrameVisibility.IsVisible = mSelectedItem.type == TypeOfActivity.Draft;
            AddAttachmentFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.HasActivePTA(Common.ActivityType.SiteVisit);
            AddSampleFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.EnableMosquitoInspectionsSampleDetails;
            AddTreatmentFrameVisibility.IsVisible = mSelectedItem.type != TypeOfActivity.Draft && Settings.EnableMosquitoInspectionsTreatments;
            AddPTAFrameVisibility.IsVisible = GeodatabaseAdapter.HasPTA();

            IsBusy = false;
        });

        // The result carries whatever mSelectedItem holds when the task runs.
        return Task.Run<ActivityResult<TaskItem>>(() => { return ActivityResult<TaskItem>.SuccessData(mSelectedItem); });
    }

    /// <summary>
    /// Loads the task type icon into expanderImage on the UI dispatcher. Embedded MTypeIconData
    /// bytes are used first; otherwise Offline.png is read from app data when Settings.IsOfflineMap
    /// is set, and otherwise the icon is downloaded over HTTP. The outer try covers only the
    /// dispatch. A failure inside the async block, such as a missing file or a failed request, is
    /// logged by the inner catch and leaves the current image in place.
    /// </summary>
    public void CheckIcon()
    {
        try
        {
            Stream stream = default;
            Dispatcher.DispatchAsync(async () =>
            {
                try
                {
                if (mSelectedItem.MTypeIconData != null)
                {
                    stream = new MemoryStream(mSelectedItem.MTypeIconData);
                }
                else
                {
                    if (Settings.IsOfflineMap)
                    {
                        FileResult myFile = new FileResult(Path.Combine(FileSystem.Current.AppDataDirectory, "Offline.png"));
                        stream = await myFile.OpenReadAsync();
                    }
                    else
                    {
                        HttpClient httpClient = new HttpClient();
                        // The URL is plain string concatenation, so NGTServerURL and MTypeIconUrl
                        // together must form a valid absolute URI, or the Uri constructor throws
                        // into the inner catch.
                        var uri = new Uri(Settings.NGTServerURL + mSelectedItem.MTypeIconUrl);
                        stream = await httpClient.GetStreamAsync(uri);
                    }
                }
                // The factory hands back the same stream object on every call.
                expanderImage.Source = ImageSource.FromStream(() => stream);
                }
                catch (Exception ex)
                {
                    LogErrorsToDataBase.WriteErrorLog("SiteVisitMosquitoInspection", "CheckIcon", ex.Message);
                }
            });
        }
        catch (Exception e)
        {
            LogErrorsToDataBase.WriteErrorLog("SiteVisitMosquitoInspection", "CheckIcon", e.Message);
        }
    }

    /// <summary>
    /// Adds form fields in a fixed order: line list, location block, time, and then one field per
    /// attribute. GetAddresses is given the item before MAddresses is checked below.
    /// </summary>
    void MainForm()
    {
        try
        {
            GeodatabaseAdapter.GetAddresses(mSelectedItem);
            if (mSelectedItem.MIsLinelistNeeded)
            {
                MainFormStackLayout.Add(
                    LocatorField.Create(LocatorField.FieldType.List, "Linelist", mSelectedItem.MLinelistName,
                        mSelectedItem.MLineListQueryId, mSelectedItem.MLinelistUrl));
            }

            // The location list, address and three coordinate formats are added only when
            // addresses exist. The coordinate strings are whatever the item already holds, because
            // BuildFromGeometryMain is not called here.
            if (mSelectedItem.MAddresses != null)
            {
                MainFormStackLayout.Add(LocatorField.Create(LocatorField.FieldType.List, "Location", isEditable: true));
                MainFormStackLayout.Add(
                    LocatorField.Create(LocatorField.FieldType.None, "LocationAddress", isEnabled: false));
                MainFormStackLayout.Add(LocatorField.Create(LocatorField.FieldType.None, "CoordinateDMS",
                    mSelectedItem.CoordinatesInDMS));
                MainFormStackLayout.Add(LocatorField.Create(LocatorField.FieldType.None, "CoordinateDecimal",
                    mSelectedItem.CoordinatesInDecimalDegrees));
                MainFormStackLayout.Add(LocatorField.Create(LocatorField.FieldType.None, "CoordinateMetre",
                    mSelectedItem.CoordinatesInMGRS));
            }

            // extraData starts empty and holds unit and precision entries only when both raw
            // coordinates exist. It is passed to every coded-value list created below, and once a
            // FavHex attribute is reached it is replaced by the color dictionary for the rest of
            // the loop.
            Dictionary<string, string> extraData = new Dictionary<string, string>();
            if (mSelectedItem.RawGeometryX.HasValue && mSelectedItem.RawGeometryY.HasValue)
            {
                extraData = new Dictionary<string, string>
                {
                    { "Unit", "Meters" },
                    { "Precision","0.0001"}
                };
            }

            // Shows ActiveTime as a local short time; the field is read-only unless
            // MIsTimeModifyable is set.
            if (mSelectedItem.MIsTimeActive)
            {
                MainFormStackLayout.Add(LocatorField.Create(LocatorField.FieldType.Text, "Time",
                    mSelectedItem.ActiveTime.LocalDateTime.ToShortTimeString(), enableValidationByCode: true,
                    isReadOnly: !(this.mSelectedItem.MIsTimeModifyable)));
            }

            // Both objects are shared across the loop: clrDictFavType collects FavType colors, and
            // offlineLocatorSV answers coded-value lookups and creates the list fields.
            ColorDictionary clrDictFavType = new ColorDictionary();
            OfflineLocator offlineLocatorSV = new OfflineLocator();
            foreach (Attribute attribute in mSelectedItem.MAttributes)
            {
                // TARGET and PRODNUM are shown only when one of the listed Settings flags is set;
                // otherwise the attribute is skipped before any other handling.
                if (string.Equals(attribute.MFieldName, "TARGET", StringComparison.OrdinalIgnoreCase))
                {
                    if (!(Settings.IsMdaLitegov || Settings.IsBriteVio || Settings.IsMDAAnywhere || Settings.IsVELRENIA || Settings.IsOBVADEX))
                    {
                        continue;
                    }
                }
                if (string.Equals(attribute.MFieldName, "PRODNUM", StringComparison.OrdinalIgnoreCase))
                {
                    if (!(Settings.IsMdaLitegov || Settings.IsBriteVio || Settings.IsMDAAnywhere || Settings.IsVELRENIA || Settings.IsOBVADEX))
                    {
                        continue;
                    }
                }
                
                // BindMosquitoItem gets the first chance at each attribute. A field it returns is
                // added and the remaining checks are skipped.
                if (BindMosquitoItem(attribute, offlineLocatorSV, out LocatorField locatorField))
                {
                    MainFormStackLayout.Add(locatorField);
                    continue;
                }

                // Geometry text, generated-UUID defaults, SHAPE, blob fields and names ending in
                // _guid never become form fields.
                if (string.Equals(attribute.MFieldName, "st_astext(shape)", StringComparison.OrdinalIgnoreCase)
                    || (attribute.MDefaultValue != null &&
                        attribute.MDefaultValue.Contains("GDB_GENERATED_UUID", StringComparison.OrdinalIgnoreCase))
                    || string.Equals(attribute.MFieldName, "SHAPE", StringComparison.OrdinalIgnoreCase)
                    || attribute.MFieldType == "Blob"
                    || attribute.MFieldName.EndsWith("_guid", StringComparison.OrdinalIgnoreCase)
                   )
                {
                    continue;
                }

                // Coded-value attributes become list fields through offlineLocatorSV; all others
                // become text fields with their formatter and domain values.
                if (offlineLocatorSV.FetchDisplayCodedValue(attribute.MFieldName, attribute.MIsEditable))
                {
                    if (attribute.MFieldName.Contains("FavType", StringComparison.OrdinalIgnoreCase))
                    {
                        // For a FavType attribute, every UrbanFavoritesItem value is added under
                        // its name with its palette color as hex.
                        Array enumValues = System.Enum.GetValues(typeof(UrbanFavoritesItem));
                        if (enumValues.Length > 0)
                        {
                            foreach (var enumValue in enumValues)
                            {
                                UrbanFavoritesItem selectedEnum = (UrbanFavoritesItem)enumValue;
                                var color = selectedEnum.GetDevExtremePalette();
                                // Converts the palette value through System.Drawing.Color into the
                                // hex string stored in the dictionary.
                                string favHex = new System.Drawing.Color().FromHex(color).ToHex(false);
                                clrDictFavType.Add(selectedEnum.ToString(), favHex);
                            }
                        }
                    }

                    // The color dictionary only holds entries when a FavType attribute came
                    // earlier in MAttributes than this FavHex attribute.
                    if (attribute.MFieldName.Contains("FavHex", StringComparison.OrdinalIgnoreCase))
                    {
                        extraData = clrDictFavType;
                    }
                    

                    LocatorField loc = offlineLocatorSV.Create(LocatorField.FieldType.List,
                        mSelectedItem.MTypeName, attribute.MValue, null, attribute.MName, Guid.Empty, false, attribute.MIsEditable, extraData);
                    // Validation by code is turned on for every list field created here.
                    loc.EnableValidationByCode =true;
                    MainFormStackLayout.Add(loc);
                }
                else
                {
                    MainFormStackLayout.Add(
                        LocatorField.Create(LocatorField.FieldType.Text, attribute.MName, attribute.MValue,
                            attribute.MFormatterString, attribute.MFormatter, attribute.MDomainValues,
                            attribute.MIsEditable));
                }
            }
        }
        catch (Exception e)
        {
            LogErrorsToDataBase.WriteErrorLog("SiteVisitMosquitoInspection", "MainForm", e.Message);
        }
    }

    #region screen control event

    /// <summary>
    /// Saves the form. When time is active, it compares the time attribute's value with ActiveTime
    /// to set MHasTimeChanged, then EditRow writes the item and a continuation on the captured UI
    /// context reports the outcome. First throws if no attribute name equals MActiveTimeFieldName.
    /// </summary>
    private async Task ApplyButton_Clicked(object sender, EventArgs e)
    {
        IsBusy = true;
        var isVisible = true;
        if (mSelectedItem != null && mSelectedItem.MIsTimeActive)
        {
            DateTimeOffset selectedActiveTime;
            var canParse = LocatorField.DateTimeOffsetTryParse((
                    from Attribute field in mSelectedItem.MAttributes
                    where field.MFieldName == mSelectedItem.MActiveTimeFieldName
                    select field.MValue).First(),
                out selectedActiveTime);
            // Any nonzero difference counts as a change; for example, a one-second gap gives 1,
            // which exceeds 2 * double.Epsilon.
            mSelectedItem.MHasTimeChanged = Math.Abs((selectedActiveTime - mSelectedItem.ActiveTime).TotalSeconds) >
                                         2 * double.Epsilon;
        }

        var editResult = GeodatabaseAdapter.EditRow(mSelectedItem, false);
        // ContinueWith with an async delegate returns a nested task. Unwrap makes this await also
        // wait for the awaits inside the delegate, so IsBusy is cleared only after they finish.
        await editResult.ContinueWith(async delegate
        {
            // The SitevisitFormValid preference is reset to false whether or not the edit
            // succeeded.
            Preferences.Set("SitevisitFormValid",false);

            // A null edit result is treated as a failed edit.
            if (editResult.Result != null)
            {
                var activityResult =
                    ActivityResult<OfflineTask>.CreateFromEditResult(editResult.Result, "SiteVisitMosquitoInspection");

                // GlobalId must parse as a Guid here, or Guid.Parse throws inside the
                // continuation.
                await EditTreatmentDetails(Guid.Parse(mSelectedItem.GlobalId), TypeOfActivity.Request);

                // The zoom message is sent before the refreshed item goes out under the
                // SiteVisitMosquitoInspection message.
                MessagingCenter.Send<SiteVisitMosquitoInspection>(this,$"SiteVisiMosquitoInspectionZoomLocation");
                MessagingCenter.Send(this.ShowPopupAsync(mSelectedItem, false, isVisible),
                    "SiteVisitMosquitoInspection");
                IsFormPageVisible = false;
            }
            else
            {
                if (isVisible)
                {
                    // The error alert is awaited on the main page dispatcher before the item is
                    // sent again with isIssueLayer set to true.
                    await Application.Current.MainPage.Dispatcher.DispatchAsync(async () =>
                        await Application.Current.MainPage.DisplayAlert("Error", "Edit task failed.", "Ok"));
                    MessagingCenter.Send(this.ShowPopupAsync(mSelectedItem, true, isVisible),
                        "SiteVisitMosquitoInspection");
                }
                else
                {
                    MessagingCenter.Send(this.ShowPopupAsync(mSelectedItem, false, isVisible),
                        "SiteVisitMosquitoInspection");
                }

                IsFormPageVisible = false;
            }
        }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        IsBusy = false;
    }


    /// <summary>
    /// Fills the item's raw X and Y, map level and three coordinate strings from the center of its
    /// geometry's extent projected to WGS84, so X is longitude and Y is latitude. Without geometry
    /// it formats the point 0,0 instead and leaves MapLevel unchanged.
    /// </summary>
    void BuildFromGeometryMain(TaskItem item)
    {
        if (item.RawGeometry != null)
        {
            var point = GeometryEngine.Project(item.RawGeometry, SpatialReferences.Wgs84).Extent.GetCenter();
            item.RawGeometryX = point.X;
            item.RawGeometryY = point.Y;
            item.MapLevel = 18;
            // Each formatter call is given a precision of 3.
            item.CoordinatesInDMS = CoordinateFormatter.ToLatitudeLongitude(point,
                LatitudeLongitudeFormat.DegreesMinutesSeconds, 3);
            item.CoordinatesInDecimalDegrees = CoordinateFormatter.ToLatitudeLongitude(point,
                LatitudeLongitudeFormat.DecimalDegrees, 3);
            item.CoordinatesInMGRS = CoordinateFormatter.ToMgrs(point, MgrsConversionMode.Automatic, 3, true);
        }
        else
        {
            item.RawGeometryX = 0;
            item.RawGeometryY = 0;
            var point = new MapPoint(0, 0, SpatialReferences.Wgs84);
            item.CoordinatesInDMS = CoordinateFormatter.ToLatitudeLongitude(point,
                LatitudeLongitudeFormat.DegreesMinutesSeconds, 3);
            item.CoordinatesInDecimalDegrees = CoordinateFormatter.ToLatitudeLongitude(point,
                LatitudeLongitudeFormat.DecimalDegrees, 3);
            item.CoordinatesInMGRS = CoordinateFormatter.ToMgrs(point, MgrsConversionMode.Automatic, 3, true);
        }
    }

    /// <summary>
    /// Opens SurveillanceProduct for the task after setting the IsAttachmentMosquitoInspection
    /// preference. A null LocationReference, FinishRefresh or FinishSelf is passed as 0, and the
    /// current Settings.ObjectId goes along with the task's extent and ids.
    /// </summary>
    private async void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        IsBusy = true;

        Preferences.Set("IsAttachmentMosquitoInspection", true);
        await Task.Delay(1);
        int locationreference = 0;
        int finishrefress = 0;
        int finishself = 0;

        if (mSelectedItem.LocationReference != null)
        {
            locationreference = (int)mSelectedItem.LocationReference;
        }

        if (mSelectedItem.FinishRefresh != null)
        {
            finishrefress = (int)mSelectedItem.FinishRefresh;
        }

        if (mSelectedItem.FinishSelf != null)
        {
            finishself = (int)mSelectedItem.FinishSelf;
        }

        var mPage = new SurveillanceProduct(mSelectedItem.XMin, mSelectedItem.YMin, mSelectedItem.XMax,
            mSelectedItem.YMax, mSelectedItem.ActivityID, mSelectedItem.GlobalId, locationreference,
            mSelectedItem.RelationshipGuid, finishrefress, Settings.ObjectId, finishself);

        await Application.Current.MainPage.Dispatcher.DispatchAsync(async () =>
            await Application.Current.MainPage.Navigation.PushAsync(mPage)
        );
        IsBusy = false;
    }

    /// <summary>
    /// Stores the task's latitude (Y) and longitude (X), or 0 when either is missing, plus the
    /// AddDestination key, then opens SampleDetails modally. The push is not awaited, so IsBusy is
    /// cleared right away.
    /// </summary>
    private async void AddSample_Tapped(object sender, TappedEventArgs e)
    {
        await Task.Delay(1);
        IsBusy = true;
        Preferences.Set("Latitude", mSelectedItem.RawGeometryY ?? 0);
        Preferences.Set("Longitude", mSelectedItem.RawGeometryX ?? 0);
        Preferences.Set("AddDestination", "MosquitoInspectionSampleDetails");
        Navigation.PushModalAsync(new SampleDetails());
        IsBusy = false;
    }

    private async void AddTreatment_Tapped(object sender, TappedEventArgs e)
    {
        await Task.Delay(1);
        IsBusy = true;
        Preferences.Set("Latitude", mSelectedItem.RawGeometryY ?? 0);
        Preferences.Set("Longitude", mSelectedItem.RawGeometryX ?? 0);
        // Opens the same SampleDetails page as AddSample_Tapped; only the AddDestination value
        // tells the two flows apart.
        Preferences.Set("AddDestination", "MosquitoInspectionTreatments");
        Navigation.PushModalAsync(new SampleDetails());
        IsBusy = false;
    }

    /// <summary>
    /// Recomputes the coordinates with BuildFromGeometryMain so the navigation parameters carry
    /// current latitude and longitude, then routes to ActivityMenu in edit mode for the SITEVISIT
    /// activity.
    /// </summary>
    private async void EditButton_Clicked(object sender, TappedEventArgs e)
    {
        await Task.Delay(1);
        IsBusy = true;
        BuildFromGeometryMain(mSelectedItem);
        var navigationService = GetOrCreateService<INavigationService>();

        var navigationParameters = new NavigationParameters
        {
            { NavigationConstants.Data, mSelectedItem },
            { NavigationConstants.Latitude, mSelectedItem.RawGeometryY },
            { NavigationConstants.Longitude, mSelectedItem.RawGeometryX },
            { NavigationConstants.IsOpenByEdit, true },
            { "page", "SiteVisitMosquitoInspection" },
            { NavigationConstants.Activity, "SITEVISIT" }
        };

        await navigationService.NavigateAsync("//NGTTabbedPage/NGTNavigationPage/ActivityMenu", navigationParameters);
        IsBusy = false;
    }

    private async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        // Deletion of the current task is handed to CommonDeleteImplementation.
        await CommonDeleteImplementation(mSelectedItem);
    }

    /// <summary>
    /// Flips each of the three add frames on its own, so a frame hidden by settings becomes visible
    /// on the first tap; the PTA frame itself is not changed.
    /// </summary>
    private void AddPTA_Tapped(object sender, TappedEventArgs e)
    {
        if(AddAttachmentFrameVisibility.IsVisible == true)
        {
            AddAttachmentFrameVisibility.IsVisible = false;
        }
        else
        {
            AddAttachmentFrameVisibility.IsVisible = true;
        }
        if (AddSampleFrameVisibility.IsVisible == true)
        {
            AddSampleFrameVisibility.IsVisible = false;
        }
        else
        {
            AddSampleFrameVisibility.IsVisible = true;
        }
        if (AddTreatmentFrameVisibility.IsVisible == true)
        {
            AddTreatmentFrameVisibility.IsVisible = false;
        }
        else
        {
            AddTreatmentFrameVisibility.IsVisible = true;
        }
    }
    /// <summary>
    /// ApplyButton stays disabled for the whole save, so a second tap cannot start another EditRow
    /// until this one completes.
    /// </summary>
    private async void SubmitButton_Clicked(object sender, EventArgs e)
    {
        this.ApplyButton.IsEnabled = false;

        await this.ApplyButton_Clicked(sender, e);
        this.ApplyButton.IsEnabled = true;
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Closing the page is left to whatever subscribes to CloseSiteVisiMosquitoInspection.
        MessagingCenter.Send(this, "CloseSiteVisiMosquitoInspection");
    }



    #endregion

    /// <summary>
    /// Expanding the floater shrinks the grid's first row to zero height; collapsing it gives the
    /// row back a star share of the space.
    /// </summary>
    private void dynamicFloater_ExpandedChanged(object? sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        if (e.IsExpanded)
            MainFormGrid.RowDefinitions[0].Height = new GridLength(0);
        else
            MainFormGrid.RowDefinitions[0].Height = GridLength.Star;
    }
}
