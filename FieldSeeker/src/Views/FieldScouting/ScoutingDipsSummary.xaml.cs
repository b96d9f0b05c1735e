/*
 * Shows a summary page for field scouting dips that were grouped by inspection polygon, and
 * records one mosquito inspection for each polygon. The list constructor starts CreateDipsView
 * through CreateSummaryView and keeps the running task in summaryTask. CreateDipsView adds count
 * rows through CreateDipsSummaryView and saves an inspection feature for each group. It stores
 * each saved inspection's ids in the static FieldScoutingSiteVisit.FieldScoutingSiteVisitList.
 * SiteVisit_Clicked reads that list to open the saved inspection, and the Cancel handler reads it
 * to delete those inspections. Apply saves the pending dips in
 * FieldScoutingIdentity.FieldScoutingList and moves on to the web map only if every dip saved.
 */
using FieldSeeker.Controls;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.FieldScouting;

public partial class ScoutingDipsSummary : ContentPage
{
    /// <summary>
    /// The view model is also the page's BindingContext. Its IsBusy flag is raised and cleared
    /// around each long-running step below.
    /// </summary>
    private SiteVisitViewModel siteVisitViewModel { get; set; }
    Dictionary<string, object> ObjSummaryDicttionary;
    /// <summary>
    /// Each inner list holds the dips found in one polygon. Every element of an inner list carries
    /// that polygon's FinalPolygonsByGPSInfo, so code reads the polygon from element 0.
    /// </summary>
    List<List<FieldSeeker.Helpers.FinalFieldScoting>> FinalScoutingPointsList;
    bool IsAllSave;
    /// <summary>
    /// Holds the task started by CreateSummaryView, so the Cancel handler can wait for the
    /// inspection saves to finish before it deletes them.
    /// </summary>
    Task summaryTask;
    /// <summary>
    /// These values are set per polygon group in CreateDipsView, so afterwards they hold the counts
    /// of the last group processed. SiteVisit_Clicked reads TotalCount and LarvaeFound from them.
    /// </summary>
    string NoLarvaeFound, DryCount, LarvaeFound, TotalCount;


    /// <summary>
    /// Builds an empty summary with no dip rows and no scouting list. The handlers that use
    /// FinalScoutingPointsList need the other constructor.
    /// </summary>
    public ScoutingDipsSummary()
    {
        ObjSummaryDicttionary = new Dictionary<string, object>();
        InitializeComponent();
        BindingContext = siteVisitViewModel = new SiteVisitViewModel();
        Title = "Summary";
        AppSetting.IsApplyPolygonFormmClick = false;
    }

    /// <summary>
    /// CreateSummaryView is async void and returns at its first await. The Out of Area row is
    /// therefore added while the polygon rows may still be in progress, so its place among the rows
    /// depends on when CreateDipsView first yields.
    /// </summary>
    public ScoutingDipsSummary(List<List<FieldSeeker.Helpers.FinalFieldScoting>> ObjFinalScoutingPointsList)
    {
        ObjSummaryDicttionary = new Dictionary<string, object>();
        InitializeComponent();
        BindingContext = siteVisitViewModel = new SiteVisitViewModel();
        Title = "Summary";
        FinalScoutingPointsList = ObjFinalScoutingPointsList;
        CreateSummaryView(FinalScoutingPointsList);
        //Out of Area
        CreateDipsSummaryView("Out of Area", Helpers.FieldScoutingIdentity.NumberOfOutAreaDips.ToString(), "outside_red.png");
        AppSetting.IsApplyPolygonFormmClick = false;
        // The site visit tap target is shown only when at least one polygon group exists.
        if (FinalScoutingPointsList.Count > 0)
        {
            StackSiteVisit.IsVisible = true;
        }
        else
        {
            StackSiteVisit.IsVisible = false;
        }
    }

    /// <summary>
    /// Exceptions from CreateDipsView are caught here and sent to AppCenter instead of reaching the
    /// async void caller. CreateDipsView also catches its own errors, so this catch mostly covers
    /// faults raised before that method's try block.
    /// </summary>
    public async void CreateSummaryView(List<List<FieldSeeker.Helpers.FinalFieldScoting>> Data)
    {
        try
        {
            summaryTask = CreateDipsView(Data);
            await summaryTask;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    #region Button Events
    private async void SummaryCancelButton_Clicked(object sender, EventArgs e)
    {
        var result = await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel");
        if (result)
        {
            siteVisitViewModel.IsBusy = true;
            // Waits for any inspection save still running, so FieldScoutingSiteVisitList is
            // complete before its entries are deleted.
            if (summaryTask != null)
                await summaryTask;
            // Each recorded inspection is deleted by its ObjectID. The shared scouting state is
            // then reset and the page is popped.
            foreach (var item in Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList)
            {
               await DeleteInformation(Convert.ToInt32(item.SiteVisitObjectID));
            }
            Helpers.FieldScoutingIdentity.FieldScoutingList.Clear();
            Helpers.FieldScoutingIdentity.NumberOfOutAreaDips = 0;
            FinalScoutingPointsList.Clear();
            siteVisitViewModel.IsBusy = false;
            AppSetting.IsfieldSoutingVisible = false;
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }

    private async void SummaryApplyButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (Helpers.FieldScoutingIdentity.FieldScoutingList != null && Helpers.FieldScoutingIdentity.FieldScoutingList.Count > 0)
            {
                siteVisitViewModel.IsBusy = true;
                // The loop below removes saved items from the shared list. Iterating over this
                // copy avoids changing the list being enumerated, which would throw
                // InvalidOperationException.
                List<Helpers.FieldScoutingIdentity> tempFieldScoutingList = new List<Helpers.FieldScoutingIdentity>();
                foreach (var item in Helpers.FieldScoutingIdentity.FieldScoutingList)
                {
                    tempFieldScoutingList.Add(item);
                }
                IsAllSave = true;
                foreach (var item in tempFieldScoutingList)
                {
                    // Saved dips leave the pending list; IsAllSave stays true only if every dip
                    // saved.
                    if (await Common.SaveFieldScoutingDips(item.TimeStampLocal, item.TimeStampGlobal, item.Point, item.larvaeIdentifier))
                        Helpers.FieldScoutingIdentity.FieldScoutingList.Remove(item);
                    else
                        IsAllSave = false;
                }
                siteVisitViewModel.IsBusy = false;
                
                // For example, with three pending dips where the second fails, IsAllSave ends
                // false and one dip stays pending. The method returns here with the scouting state
                // left as it is, so a later Apply retries only that dip.
                if(IsAllSave)
                {
                    await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                }
                else
                {
                    await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                    return;
                }

                // These lines run only after every dip saved. They reset the shared scouting state
                // before pushing a new web map page.
                Helpers.FieldScoutingIdentity.FieldScoutingList.Clear();
                Helpers.FieldScoutingIdentity.NumberOfOutAreaDips = 0;
                FinalScoutingPointsList.Clear();
                AppSetting.IsfieldSoutingVisible = false;
                var lastPageCount = FieldSeekerMAUI.App.Current.MainPage.Navigation.NavigationStack.ToList();
                await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.Webmap.WebmapView(null, false, false, false, false, false));
            }
        }
        catch(Exception ex)
        {
            Crashes.TrackError(ex);
            siteVisitViewModel.IsBusy = false;
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    #endregion

    #region Methods

    public async Task CreateDipsView(List<List<FieldSeeker.Helpers.FinalFieldScoting>> ObjFieldScoutingData)
    {
        try
        {
            siteVisitViewModel.IsBusy = true;

            FieldSeeker.Helpers.FieldScoutingSiteVisit Obj = null;
            bool IsSaved = false;
            // Clears entries left from an earlier summary, so Cancel and SiteVisit_Clicked see
            // only the inspections created in this run.
            if (Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList != null)
            {
                Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList.Clear();
            }
            foreach (var Data in ObjFieldScoutingData)
            {
                // Groups whose polygon info is null get no rows and no inspection.
                if (Data[0].FinalPolygonsByGPSInfo != null)
                {
                    Obj = new FieldSeeker.Helpers.FieldScoutingSiteVisit();
                    Obj.FieilsScoutingPolygonAttributes = Data[0].FinalPolygonsByGPSInfo.PolygonFieldsAttributes;
                    Obj.SiteVisitPolygonObjectID = Data[0].FinalPolygonsByGPSInfo.ObjectID.ToString();
                    // Each group overwrites these ids, so the site visit target ends up carrying
                    // the ObjectID of the last polygon with info. SiteVisit_Clicked matches on
                    // that ClassId.
                    StackSiteVisit.ClassId = Data[0].FinalPolygonsByGPSInfo.ObjectID.ToString();
                    StackSiteVisit.AutomationId = Data[0].FinalPolygonsByGPSInfo.ObjectID.ToString();

                    CreateDipsSummaryView("Inspection Site Name", AppSetting.PTAOrPolygonName, "global_searchred.png");

                    // Identifier 1 counts dips with no larvae, 2 counts dips with larvae and 3
                    // counts dry dips. Dips with any other identifier are left out of all three
                    // counts and out of the total.
                    NoLarvaeFound = Data.Where(x => x.FinalFieldScoutingIdentity.larvaeIdentifier == 1).ToList().Count.ToString();
                    CreateDipsSummaryView("No Larvae Found", NoLarvaeFound.ToString(), "wetnolarvae_red.png");

                    LarvaeFound = Data.Where(x => x.FinalFieldScoutingIdentity.larvaeIdentifier == 2).ToList().Count.ToString();
                    CreateDipsSummaryView("Larvae Found", LarvaeFound.ToString(), "larvae_red.png");

                    DryCount = Data.Where(x => x.FinalFieldScoutingIdentity.larvaeIdentifier == 3).ToList().Count.ToString();
                    CreateDipsSummaryView("Dry Count", DryCount.ToString(), "dry_red.png");

                    // For example, 4 no-larvae, 2 larvae and 1 dry dip give a TotalCount of "7".
                    // The inspection then records NUMDIPS 7 and POSDIPS 2, both as Int16.
                    TotalCount = (Convert.ToInt32(NoLarvaeFound) + Convert.ToInt32(LarvaeFound) + Convert.ToInt32(DryCount)).ToString();

                    Dictionary<string, object> ObjPolygonDictionary = Data[0].FinalPolygonsByGPSInfo.PolygonFieldsAttributes;

                    Dictionary<string, object> newAttributesDictionary = new Dictionary<string, object>();
                    newAttributesDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                    // Requires the polygon attributes to contain a FeatureGeometry entry. A
                    // missing key throws, and the catch below handles it.
                    newAttributesDictionary.Add("FeatureGeometry", ObjPolygonDictionary["FeatureGeometry"]);
                    newAttributesDictionary.Add(AppSetting.Field.NUMDIPS, Convert.ToInt16(TotalCount));
                    newAttributesDictionary.Add(AppSetting.Field.POSDIPS, Convert.ToInt16(LarvaeFound));

                    // Links the inspection to its polygon by the polygon's GlobalId. new Guid
                    // throws if that value is not a valid GUID string.
                    if (ObjPolygonDictionary.ContainsKey(AppSetting.Field.GlobalId))
                        newAttributesDictionary.Add(AppSetting.Field.POLYGONLOCID, new Guid(ObjPolygonDictionary[AppSetting.Field.GlobalId].ToString()));

                    // Rebuilds the current local time from its date plus its time of day. The
                    // string round trip drops sub-second precision in the default format. The
                    // result is converted to UTC, and the same instant is used for both start and
                    // end time.
                    DateTime dt = DateTime.Now;
                    DateTime ObjInspectionDate = new DateTime(dt.Year, dt.Month, dt.Day);
                    ObjInspectionDate = ObjInspectionDate.Add(dt.TimeOfDay);
                    DateTime ObjNetDateTime = Convert.ToDateTime(ObjInspectionDate.ToString());
                    ObjNetDateTime = ObjNetDateTime.ToUniversalTime();
                    newAttributesDictionary.Add(AppSetting.Field.StartDateTimeKey, ObjNetDateTime);
                    newAttributesDictionary.Add(AppSetting.Field.ENDDATETIME, ObjNetDateTime);

                    // Offline, the ids InsertFeatureData leaves in AppSetting are recorded, so
                    // Cancel and Site Visit find these inspections as they do online.
                    if (AppSetting.IsOffline)
                    {
                        var IsSavedD = await Common.InsertFeatureData(newAttributesDictionary, null, AppSetting.Layers.MosquitoInspection, null);
                        // A failed offline insert shows a message and the loop moves on to the
                        // next group. No site visit entry is recorded for this polygon.
                        if (!IsSavedD)
                        {
                            await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        else
                        {
                            Obj.SiteVisitGUID = new Guid(AppSetting.GlobalID);
                            Obj.SiteVisitObjectID = AppSetting.SDOfflineObjectID;
                            FieldSeeker.Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList.Add(Obj);
                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.FIELDSCOUTING);
                        }
                    }
                    else
                    {
                        IReadOnlyList<EditResult> addResults = await Common.SaveFeatureData(newAttributesDictionary, AppSetting.Layers.MosquitoInspection, null, null);
                        if (addResults != null)
                        {
                            List<EditResult>? editResults = addResults.ToList();
                            if (editResults != null && editResults.Any())
                            {
                                // IsSaved and Obj's ids reflect the last edit result in the list.
                                // Its GlobalId and ObjectId become the site visit's link to the
                                // new inspection.
                                foreach (EditResult change in editResults)
                                {
                                    if (change.CompletedWithErrors && change.Error != null)
                                    {
                                        IsSaved = false;
                                    }
                                    else
                                    {
                                        IsSaved = true;
                                        Obj.SiteVisitGUID = new Guid(change.GlobalId);
                                        Obj.SiteVisitObjectID = change.ObjectId.ToString();
                                    }
                                }
                            }
                            if (IsSaved)
                            {
                                FieldSeeker.Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList.Add(Obj);
                            }
                        }
                    }
                }
            }

            siteVisitViewModel.IsBusy = false;

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            siteVisitViewModel.IsBusy = false;
            string TempMessage = ex.Message.ToString() + ex.StackTrace.ToString();
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// The sender's ClassId is the polygon ObjectID that CreateDipsView stored on StackSiteVisit.
    /// This handler collects that polygon's attributes, finds the inspection recorded for it, and
    /// opens that inspection with its attachments.
    /// </summary>
    private async void SiteVisit_Clicked(object sender, TappedEventArgs e)
    {
        try
        {
            siteVisitViewModel.IsBusy = true;
            StackLayout stackLayout = sender as StackLayout;
            string ClassId = stackLayout.ClassId;
            bool IsSwipe = false;
            Dictionary<string, object> ObjAttributesValueDictionary = new Dictionary<string, object>();
            // The inner loop only checks the first dip of each group, because every dip in a group
            // shares the same polygon. The search stops at the first group whose polygon ObjectID
            // matches.
            foreach (List<FieldSeeker.Helpers.FinalFieldScoting> item in FinalScoutingPointsList)
            {
                if (IsSwipe)
                {
                    break;
                }
                foreach (FieldSeeker.Helpers.FinalFieldScoting scouting in item)
                {
                    if (scouting.FinalPolygonsByGPSInfo.ObjectID != Convert.ToInt32(ClassId))
                        break;
                    // This takes the polygon's own attribute dictionary rather than a copy. The
                    // keys added below therefore remain on the polygon attributes held in
                    // FinalScoutingPointsList.
                    ObjAttributesValueDictionary = scouting.FinalPolygonsByGPSInfo.PolygonFieldsAttributes;
                    IsSwipe = true;
                    break;
                }
            }

            // FeaturesMode is always Create, added when missing and overwritten when present. The
            // other keys below are added only when absent, so existing values are kept.
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
            {
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            }
            else
            {
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PageTitle"))
            {
                ObjAttributesValueDictionary.Add("PageTitle", "Site Visit");
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
            {
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");
            }

            //LocationType here
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "PL");
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
            {
                // The polygon's FeatureGeometry is reused as the center point geometry entry.
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.NUMDIPS))
            {
                // Uses the summary strings from the last group processed, not counts recomputed
                // for the tapped polygon.
                ObjAttributesValueDictionary.Add(AppSetting.Field.NUMDIPS, TotalCount);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.POSDIPS))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.POSDIPS, LarvaeFound);
            }

            if (Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList != null && Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList.Count > 0)
            {
                // Finds the inspection that CreateDipsView recorded for this polygon. If none was
                // saved, nothing is opened and the busy flag is just cleared.
                var SiteVisitMosInsResponse = Helpers.FieldScoutingSiteVisit.FieldScoutingSiteVisitList.Where(x => x.SiteVisitPolygonObjectID == ClassId).ToList();
                if (SiteVisitMosInsResponse != null && SiteVisitMosInsResponse.Count > 0)
                {
                    string ObjectID = SiteVisitMosInsResponse[0].SiteVisitObjectID;
                    // Queries the inspection layer by OBJECTID, for example a where clause of the
                    // form "<ObjectId field> = 42".
                    string Criteria = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectID);
                    List<Feature> FeatureList = await Common.GetFeatureDetailsList(AppSetting.Layers.MosquitoInspection, Criteria);
                    if (FeatureList.Any())
                    {
                        foreach (Feature feature in FeatureList)
                        {
                            ArcGISFeature ObjArcGISFeature = (ArcGISFeature)feature;
                            await ObjArcGISFeature.LoadAsync();
                            var ObjAttachmnetTask = ObjArcGISFeature.GetAttachmentsAsync();
                            Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
                            foreach (var item in ObjAttachmnetTask.Result)
                            {
                                // Only attachments with these content types are loaded. Matching
                                // uses Contains, so types carrying parameters such as a charset
                                // also pass.
                                if (item.ContentType.Contains("image/") || item.ContentType.Contains("application/PDF") ||
                                    item.ContentType.Contains("application/msword") || item.ContentType.Contains("application/pdf") || item.ContentType.Contains("video/mp4") ||
                                    item.ContentType.Contains("application/octet-stream") || item.ContentType.Contains("application/vnd.ms-excel") ||
                                    item.ContentType.Contains("text/") || item.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") ||
                                    item.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                                {
                                    using (var stream = await item.GetDataAsync())
                                    {
                                        // When two attachments share a name, the first one read is
                                        // kept and later ones are skipped.
                                        if (!ObjImageStreamDictionaryLis.ContainsKey(item.Name))
                                        {
                                            ObjImageStreamDictionaryLis.Add(item.Name, await Common.CopyToMemoryStream(stream));
                                        }
                                    }
                                }
                            }
                            // The inspection attributes are copied into a new dictionary. The next
                            // page receives the polygon attributes, this copy and the attachment
                            // streams keyed by name.
                            Dictionary<string, object> ObjAttributeDictionary = new Dictionary<string, object>(feature.Attributes);
                            await Navigation.PushAsync(new FieldSeeker.Views.RecordActvity.SiteVisitMosquitoInspection(ObjAttributesValueDictionary, ObjAttributeDictionary, ObjImageStreamDictionaryLis));
                        }
                    }
                }
            }
            siteVisitViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            siteVisitViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Appends one row to MainFormStackLayout, with the icon in an auto-width column and the label
    /// above the count in the remaining width. Rows appear in the order of the calls.
    /// </summary>
    public void CreateDipsSummaryView(string DipsType, string DipsCount, string ImageName)
    {
        try
        {
            Grid grid = new Grid();
            grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
            grid.ColumnSpacing = 10;
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Image image = new Image { Source = ImageName, HorizontalOptions = LayoutOptions.Start };
            Label label = new Label { Text = DipsType, AutomationId = DipsType, HorizontalOptions = LayoutOptions.StartAndExpand };
            // Every count label gets the same AutomationId, whatever the row.
            Label label1 = new Label { Text = DipsCount, AutomationId = "LblNegativeDipsCount", HorizontalOptions = LayoutOptions.StartAndExpand };
            label.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
            label1.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
            VerticalStackLayout TextStack = new VerticalStackLayout { Spacing = 3 };
            TextStack.Children.Add(label);
            TextStack.Children.Add(label1);
            grid.Add(image, 0, 0);
            grid.Add(TextStack, 1, 0);
            MainFormStackLayout.Children.Add(grid);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Returns true only when the delete succeeded. Offline, that is the result of
    /// Common.DeleteFeature. Online, it is the state of the last edit result, so the method returns
    /// false if there are no edit results or an exception is caught.
    /// </summary>
    public async Task<bool> DeleteInformation(int ObjcetID)
    {
        bool IsDeleted = false;
        try
        {
            if (AppSetting.IsOffline)
            {
                IsDeleted = await Common.DeleteFeature(ObjcetID, AppSetting.Layers.MosquitoInspection);
            }
            else
            {
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                ServiceFeatureTable ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                QueryParameters queryParameters = new QueryParameters();
                queryParameters.WhereClause = AppSetting.Field.ObjectId + " = " + ObjcetID;
                // The online path first selects features matching the OBJECTID where clause on the
                // layer. It then deletes that selection from the service table and applies the
                // edits to the service.
                await _featureLayer.SelectFeaturesAsync(queryParameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var results = await _featureLayer.GetSelectedFeaturesAsync();
                await ObjServiceFeatureTable.DeleteFeaturesAsync(results);
                var editResults = await ObjServiceFeatureTable.ApplyEditsAsync();
                foreach (var change in editResults)
                {
                    if (change.CompletedWithErrors)
                    {
                        IsDeleted = false;
                    }
                    else
                    {
                        IsDeleted = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            siteVisitViewModel.IsBusy = false;
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
        return IsDeleted;
    }
    #endregion
}
