/*
 * Shows service requests for one status at a time in a list, loads them through
 * ServiceRequestPageViewModel, and opens a detail page when a row is tapped. The constructor
 * records the starting status, or "Open", in AppSetting.StatusTitle. It then builds the view model
 * around the page's list controls and starts GetServiceRequest, which binds the matching status
 * collection and count label. The tap, checkbox and dropdown handlers all switch on the global
 * AppSetting.StatusTitle to pick the detail page, the collection to update, the bottom button bar
 * to show and the collection to refresh. AppSetting.SerViceRequestLoad makes the first Appearing
 * skip a reload, so only later appearances refresh the list.
 */
using Esri.ArcGISRuntime.Data;
using System.Collections.ObjectModel;
using FieldSeeker.Constants;
using FieldSeeker.Helpers;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using static FieldSeekerMAUI.Constants.AppConstant;
namespace FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Controls;
public partial class ServiceRequestPage : ContentPage
{
    /// <summary>
    /// Static, so the value outlives this page instance. It is set to false for a Rectified tap and
    /// to true for a Rejected tap, just before FieldRFService is pushed.
    /// </summary>
    static bool _isRejectLoad;
    /// <summary>
    /// Static; the constructor sets it to true whenever an SR number is passed, and nothing in this
    /// class sets it back to false.
    /// </summary>
    static bool _hasSrNumber;
    /// <summary>
    /// Static copy of the constructor's status argument, or null when none was given; it is passed
    /// to the view model and to GetServiceRequest.
    /// </summary>
    static string _objSRStatus;

    /// <summary>
    /// Created in the constructor with references to the page's list controls and used as the
    /// binding context; the handlers read its per-status collections.
    /// </summary>
    ServiceRequestPageViewModel serviceRequestPageViewModel;
    public static bool IsRejectLoad
    {
        get => _isRejectLoad;
        set => _isRejectLoad = value;
    }
    public static bool HasSrNumber
    {
        get => _hasSrNumber;
        set => _hasSrNumber = value;
    }
    public static string ObjSRStatus
    {
        get => _objSRStatus;
        set => _objSRStatus = value;
    }

    /// <summary>
    /// SRNumber, when given, opens the page on that request's own status; Status, when given, picks
    /// the starting status list; with neither, the Open list is shown.
    /// </summary>
    public ServiceRequestPage(string SRNumber=null,string Status="")
    {

        InitializeComponent();
        // Marks the first Appearing as part of the initial load, so ServiceRequestPage_Appearing
        // clears this flag instead of reloading what GetServiceRequest is already loading.
        AppSetting.SerViceRequestLoad = true;
        if (!string.IsNullOrEmpty(Status))
        {
            ObjSRStatus = Status;
            // StatusTitle is global and steers the tap, checkbox and dropdown handlers, so it is
            // set before any list is bound.
            AppSetting.StatusTitle = Status;
        }
        else
        {
            ObjSRStatus = null;
            AppSetting.StatusTitle = "Open";
        }
        // The view model receives the list controls and the count label directly, along with the
        // SR number and status filter.
        BindingContext = serviceRequestPageViewModel = new ServiceRequestPageViewModel(SRCollectionView, OpenSRList, listViewFeatures,lblTotalCountValue, SRNumber, ObjSRStatus);
        serviceRequestPageViewModel.TitleLableContent = "Service Request";
        serviceRequestPageViewModel.IsIconVisible = false;
        serviceRequestPageViewModel.IsActionButtonVisible = false;
        //Disable back button
        FieldSeekerMAUI.Helpers.Common.DisableBackOption(this, false);
         // Runs after InitializeComponent, since it adds the menu to mainScreenGrid created from
         // the XAML.
         AddBottomBar();
        if (!string.IsNullOrEmpty(SRNumber))
        {
            HasSrNumber = true;
        }
        // Async void and not awaited: the constructor carries on once the load reaches its first
        // pending await, so the next line shows 0 until GetServiceRequest writes the real count
        // after binding.
        GetServiceRequest(SRNumber, ObjSRStatus);
        lblTotalCountValue.Text = "0";
        this.Appearing += ServiceRequestPage_Appearing;
        // Removed again in OnDisappearing.
        SRFilter.ShowNoContent += ShowNoContentView;
    }
    /// <summary>
    /// Raised through SRFilter.ShowNoContent with the view model as the event argument. When the
    /// sender's type is named SRFilter and the search bar is empty, the search text is written back
    /// as empty; every branch after that returns without changing the page.
    /// </summary>
    void ShowNoContentView(object sender, ServiceRequestPageViewModel e)
    {

        #region Service Request
        if (sender.GetType().Name == "SRFilter")
            {
            if (searchBar.Text == string.Empty)
            {
                searchBar.Text = string.Empty;
            }
        }
        if (e.ListCollectionView != null)
        {
            if (e.lblTotalCountValue.Text == "0")
            {
                return;
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }
        #endregion


    }

    /// <summary>
    /// Opens the detail page for a tapped row, chosen by AppSetting.StatusTitle. The tapped item
    /// arrives as the gesture parameter and is treated as a FeatureAttributesHelper. Its attribute
    /// dictionary gets geometry, mode and title before being handed to the next page.
    /// </summary>
    async void ListView_ItemSelected(object sender, TappedEventArgs e)
    {

        // A tap without a parameter carries no row, so nothing is opened.
        if (e.Parameter == null)
        {
            return;
        }
        var selectedItem = e.Parameter;

        Esri.ArcGISRuntime.Mapping.Map MainMap;

        // The map follows the connection mode, so the layer lookup below searches the map in use.
        if (AppSetting.IsOffline)
        { MainMap = WebMapModel.OfflineWebmap; }
        else { MainMap = WebMapModel.OnlineWebmap; }

        Esri.ArcGISRuntime.Mapping.FeatureLayer? ObjFeatureLayer;
        // Looked up before the status branches; only the Closed and Assigned branches pass it on,
        // as SelectedFeatureLayer.
        ObjFeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, MainMap);
        if (AppSetting.StatusTitle == "Open")
        {
            var selectedData = selectedItem as FeatureAttributesHelper;
            Dictionary<string, object> selectedRecordAttachment = selectedData.FeatureAttributeDictionary;

            // Keys are only added when missing, so values already present are kept, and repeated
            // taps avoid the duplicate-key exception that Dictionary.Add throws.
            if (!selectedRecordAttachment.ContainsKey("FeatureGeometry"))
            {
                selectedRecordAttachment.Add("FeatureGeometry", selectedData.FeatureGeometry);
            }
            if (!selectedRecordAttachment.ContainsKey("FeaturesMode"))
            {
                selectedRecordAttachment.Add("FeaturesMode", FeaturesMode.Information.ToString());
            }

            if (!selectedRecordAttachment.ContainsKey("Title"))
            {
                selectedRecordAttachment.Add("Title", selectedData.Title);
            }

            await this.Navigation.PushAsync(new PendingServiceRequests(selectedRecordAttachment), true);

        }

        // Closed rows also carry the Service Request layer, and pass true as the second
        // PendingServiceRequests argument.
        if (AppSetting.StatusTitle == "Closed")
        {
            var selectedData = selectedItem as FeatureAttributesHelper;
            Dictionary<string, object> selectedRecordAttachment = selectedData.FeatureAttributeDictionary;

            if (!selectedRecordAttachment.ContainsKey("FeatureGeometry"))
            {
                selectedRecordAttachment.Add("FeatureGeometry", selectedData.FeatureGeometry);
            }
            if (!selectedRecordAttachment.ContainsKey("FeaturesMode"))
            {
                selectedRecordAttachment.Add("FeaturesMode", FeaturesMode.Information.ToString());
            }

            if (!selectedRecordAttachment.ContainsKey("Title"))
            {
                selectedRecordAttachment.Add("Title", selectedData.Title);
            }
            // SelectedFeatureLayer is always overwritten, so the dictionary holds the layer from
            // the current map even if another was stored earlier.
            if (!selectedRecordAttachment.ContainsKey("SelectedFeatureLayer"))
            {
                selectedRecordAttachment.Add("SelectedFeatureLayer", ObjFeatureLayer);
            }
            else { selectedRecordAttachment["SelectedFeatureLayer"] = ObjFeatureLayer; }

            await this.Navigation.PushAsync(new PendingServiceRequests(selectedRecordAttachment, true), true);
            // Runs after PushAsync completes. The list, count and search text are cleared, and the
            // Appearing handler's refresh runs when this page shows again.
            listViewFeatures.ItemsSource = null;
            lblTotalCountValue.Text = "0";
            searchBar.Text = "";
        }
        else if (AppSetting.StatusTitle == "Assigned")
        {
            // Assigned rows look for a Point Location feature at the row's geometry before
            // AcceptedService opens; that query is skipped offline.
            var selectedData = selectedItem as FeatureAttributesHelper;

            List<Feature>? _ComplaintInspectorsDatas = [];
            Esri.ArcGISRuntime.Mapping.Map ObjMap = WebMapModel.Webmap;
            Esri.ArcGISRuntime.Data.QueryParameters QParameters = new Esri.ArcGISRuntime.Data.QueryParameters();
            // The row's geometry is the only filter; no where clause is set, so matching is purely
            // spatial.
            QParameters.Geometry = selectedData.FeatureGeometry;

            if (!AppSetting.IsOffline)
            {
                try
                {
                    _ComplaintInspectorsDatas = (await (await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.PointLocation, ObjMap)).QueryFeaturesAsync(QParameters, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll)).ToList();
                }
                catch (Exception ex)
                {
                    // A failed query is logged and the list stays empty, so navigation still goes
                    // ahead without point data.
                    Crashes.TrackError(ex);
                }
                // Only the first match is kept. locationSR, pointSymbFeature and
                // pointSymbFeatureLayer are global and stay set after this handler returns; with
                // no match they keep their earlier values.
                if (_ComplaintInspectorsDatas.Count > 0)
                {
                    AppSetting.locationSR = "ServiceRequest";
                    AppSetting.pointSymbFeature = _ComplaintInspectorsDatas[0];
                    AppSetting.pointSymbFeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.PointLocation, MainMap);
                }
            }
            Dictionary<string, object> selectedRecordAttachment = selectedData.FeatureAttributeDictionary;
            if (!selectedRecordAttachment.ContainsKey("FeatureGeometry"))
            {
                selectedRecordAttachment.Add("FeatureGeometry", selectedData.FeatureGeometry);
            }
            if (!selectedRecordAttachment.ContainsKey("FeaturesMode"))
            {
                selectedRecordAttachment.Add("FeaturesMode", FeaturesMode.Information.ToString());
            }

            if (!selectedRecordAttachment.ContainsKey("Title"))
            {
                selectedRecordAttachment.Add("Title", selectedData.Title);
            }
            if (!selectedRecordAttachment.ContainsKey("SelectedFeatureLayer"))
            {
                selectedRecordAttachment.Add("SelectedFeatureLayer", ObjFeatureLayer);
            }
            else
            {
                selectedRecordAttachment["SelectedFeatureLayer"] = ObjFeatureLayer;
            }
            // Reset before AcceptedService is constructed, so that page sees it as false.
            AppPreFillData.IsLoadFirstTime = false;
            await this.Navigation.PushAsync(new AcceptedService(selectedRecordAttachment));

        }
        // Rectified and Rejected rows both open FieldRFService; IsRejectLoad records which of the
        // two was tapped.
        if (AppSetting.StatusTitle == "Rectified" || AppSetting.StatusTitle == "Rejected")
        {
            if (AppSetting.StatusTitle == "Rectified")
            {
                IsRejectLoad = false;
            }
            if (AppSetting.StatusTitle == "Rejected")
            {
                IsRejectLoad = true;
            }

            var selectedData = selectedItem as FeatureAttributesHelper;
            Dictionary<string, object> selectedRecordAttachment = selectedData.FeatureAttributeDictionary;
            if (!selectedRecordAttachment.ContainsKey("FeatureGeometry"))
            {
                selectedRecordAttachment.Add("FeatureGeometry", selectedData.FeatureGeometry);
            }

            if (!selectedRecordAttachment.ContainsKey("FeaturesMode"))
            {
                selectedRecordAttachment.Add("FeaturesMode", FeaturesMode.Information.ToString());
            }
            if (!selectedRecordAttachment.ContainsKey("Title"))
            {
                selectedRecordAttachment.Add("Title", selectedData.Title);
            }
            await this.Navigation.PushAsync(new FieldRFService(selectedRecordAttachment));

            // Only the list is cleared here; the count and search text keep their values, unlike
            // in the Closed branch.
            listViewFeatures.ItemsSource = null;


        }

    }


    /// <summary>
    /// Called on every appearance. The first one, right after the constructor, only clears
    /// SerViceRequestLoad because GetServiceRequest is already loading. Later ones, such as
    /// returning from a detail page, call ListViewFeatures_Refreshing and then
    /// ServiceRequestCountIncreaseDecrease with false.
    /// </summary>
    private void ServiceRequestPage_Appearing(object sender, EventArgs e)
    {
        try
        {
            if (!AppSetting.SerViceRequestLoad)
            {
                ListViewFeatures_Refreshing();
                serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(SRCollectionView, false);
            }
            else
            {
                AppSetting.SerViceRequestLoad = false;
            }

        }
        catch (Exception ex)
        {
            // Cleared so that a failure does not leave the page marked busy.
            serviceRequestPageViewModel.IsBusy = false;
            Crashes.TrackError(ex);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Pairs with the subscription made in the constructor.
        SRFilter.ShowNoContent -= ShowNoContentView;
    }

    /// <summary>
    /// Loads all service requests through the view model, then binds one status collection and its
    /// count. An SR number takes priority: the request's own STATUS picks the list and rewrites
    /// AppSetting.StatusTitle. A status alone picks the list without touching StatusTitle, and with
    /// neither the Open list is used. IsBusy is cleared on every exit, including the early return
    /// and the catch.
    /// </summary>
    private async void GetServiceRequest(string Objectid = null, string Status = null)
    {
        try
        {
            serviceRequestPageViewModel.IsBusy = true;
            var ObjData = await serviceRequestPageViewModel.GetServiceRequestAllDataList(null, true, Objectid);
            await serviceRequestPageViewModel.BindData(ObjData, false);
            // && binds tighter than ||. Binding happens when there are open requests, when an SR
            // number was given or when a status was given. With zero open requests, no SR number
            // and no status, nothing is bound and the count stays "0".
            if (serviceRequestPageViewModel.FeatureAttributesOpenRequests != null && serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count > 0 || !string.IsNullOrEmpty(Objectid) || !string.IsNullOrEmpty(Status))
            {
                // Cleared first, so an SR number or status that matches no branch leaves the list
                // empty and the count label unchanged.
                listViewFeatures.ItemsSource = null;
                if (!string.IsNullOrEmpty(Objectid))
                {
                    // With ImgFilterReset true, DropDownButton_Clicked refreshes rows in
                    // filteredObservableCollection instead of the status collections.
                    serviceRequestPageViewModel.ImgFilterReset = true;
                    // Only the first returned record decides the status, and an empty result makes
                    // ObjData[0] throw into the catch below. Example: STATUS "FieldRectified" sets
                    // StatusTitle to "Rectified" and binds the rectified collection and its count.
                    if (ObjData[0].STATUS == "Open")
                    {
                        AppSetting.StatusTitle = "Open";
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                    }
                    else if (ObjData[0].STATUS == "Assigned")
                    {
                        AppSetting.StatusTitle = "Assigned";
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                    }
                    else if (ObjData[0].STATUS == "Closed")
                    {
                        AppSetting.StatusTitle = "Closed";
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();
                    }
                    else if (ObjData[0].STATUS == "Rejected")
                    {
                        AppSetting.StatusTitle = "Rejected";
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                    }
                    else if (ObjData[0].STATUS == "Rectified" || ObjData[0].STATUS == "FieldRectified")
                    {
                        AppSetting.StatusTitle = "Rectified";
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                    }
                }
                else if(!string.IsNullOrEmpty(Status))
                {
                    // StatusTitle was already set from this value by the constructor, so it is not
                    // changed here.
                    if (Status == "Open")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                    }
                    else if (Status == "Assigned")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                    }
                    else if (Status == "Closed")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();
                    }
                    else if (Status == "Rejected")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                    }
                    else if (Status == "Rectified" || Status == "FieldRectified")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                    }
                }
                else
                {
                    // Reached only when open requests exist, since with no SR number and no status
                    // the condition above needs a non-empty open collection.
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                }
            }
            else
            {
                serviceRequestPageViewModel.IsBusy = false;
                return;
            }
          
            serviceRequestPageViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            serviceRequestPageViewModel.IsBusy = false;
            Crashes.TrackError(ex);
        }
    }

    private void AddBottomBar()
    {
        FieldSeekerMAUI.Helpers.Common.AddBottomMenu(mainScreenGrid, "ServiceRequest", 3);
    }

    /// <summary>
    /// Handles a row checkbox. Its ClassId holds the row's object ID as text, which
    /// GetFeatureItemByStatus matches against ObjcetID to flag the model item; the bottom button
    /// bars are then re-evaluated.
    /// </summary>
    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            if (sender is not CheckBox checkBox) return;
            CheckBox checkb = sender as CheckBox;
            if (checkb != null)
            {
                if (checkb.BindingContext is FeatureAttributesHelper)
                {
                    string classId = checkBox.ClassId;
                    bool isChecked = e.Value;
                    checkBox.IsChecked = e.Value;
                    // Red marks a checked box and grey an unchecked one.
                    checkBox.Color = isChecked ? Colors.Red : Colors.Grey;

                    // Returns null for Closed and Rectified lists, so no item is flagged there,
                    // though the buttons are still re-evaluated.
                    FeatureAttributesHelper item = GetFeatureItemByStatus(classId);
                    if (item != null)
                    {
                        item.IsSelected = isChecked;
                    }

                    UpdateBottomButtonsVisibility();
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private FeatureAttributesHelper GetFeatureItemByStatus(string classId)
    {
        // Only the Open, Assigned and Rejected collections are searched; any other StatusTitle
        // leaves this null.
        ObservableCollection<FeatureAttributesHelper> statusCollection = null;

        switch (AppSetting.StatusTitle)
        {
            case "Open":
                statusCollection = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                break;
            case "Assigned":
                statusCollection = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                break;
            case "Rejected":
                statusCollection = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                break;
        }

        if (statusCollection == null)
        {
            return null;
        }

        // IDs are compared as strings; with duplicate IDs the first match wins, and a missing ID
        // gives null.
        return statusCollection.FirstOrDefault(x => x.ObjcetID.ToString() == classId);
    }

    /// <summary>
    /// Each status has its own bar, shown only when the current list has that status and at least
    /// one bound item has IsChecked set. Closed and Rectified lists never show one.
    /// </summary>
    private void UpdateBottomButtonsVisibility()
    {
        // A null ItemsSource makes Cast throw ArgumentNullException, which the calling handler
        // catches and logs.
        bool anyCheckBoxChecked = listViewFeatures.ItemsSource.Cast<FeatureAttributesHelper>().Any(data => data.IsChecked);
        bool allCheckBoxChecked = listViewFeatures.ItemsSource.Cast<FeatureAttributesHelper>().All(data => data.IsChecked);


        pendingBottomButtonsLayout.IsVisible = AppSetting.StatusTitle == "Open" && anyCheckBoxChecked;
        assignedBottomButtonsLayout.IsVisible = AppSetting.StatusTitle == "Assigned" && anyCheckBoxChecked;
        rejectedBottomButtonsLayout.IsVisible = AppSetting.StatusTitle == "Rejected" && anyCheckBoxChecked;
    }

    /// <summary>
    /// Turning multi-select on shows SelectAllStackLayout and colours the switch red; turning it
    /// off hides that layout and greys the switch. Either way every bound item and CheckBoxCheck
    /// are unchecked, so each mode starts with nothing selected.
    /// </summary>
    private void MultiSelect_Toggled(object sender, ToggledEventArgs e)
    {
        try
        {
            serviceRequestPageViewModel.IsBusy = true;
            Switch switchBtn = sender as Switch;
            if (switchBtn.IsToggled)
            {
                switchBtn.OnColor = Colors.Red;
                switchBtn.ThumbColor = Colors.White;

                SelectAllStackLayout.IsVisible = true;
                var root = switchBtn.FindByName("OpenSRModule") as StackLayout;
                var ListFeature = root.FindByName("listViewFeatures");
            }
            else
            {
                switchBtn.OnColor = Colors.Gray;
                switchBtn.ThumbColor = Colors.White;
                SelectAllStackLayout.IsVisible = false;
            }

            // Skipped when no list is bound yet, for example before GetServiceRequest has bound
            // one.
            if(listViewFeatures.ItemsSource  != null)
            {
                foreach (FeatureAttributesHelper item in listViewFeatures.ItemsSource)
                {
                    item.IsChecked = false;
                }
               
            }
            CheckBoxCheck.IsChecked = false;

            serviceRequestPageViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            serviceRequestPageViewModel.IsBusy = false;
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Expands or collapses a row by flipping BottomVisible, then writes the item back into its own
    /// slot in the collection being shown. Assigning an ObservableCollection index raises a Replace
    /// change notification, which makes the list redraw that row.
    /// </summary>
    private void DropDownButton_Clicked(object sender, EventArgs e)
    {

        if (sender is ImageButton button)
        {
            if (button.BindingContext is FeatureAttributesHelper data)
            {
                data.BottomVisible = !data.BottomVisible;

                ObservableCollection<FeatureAttributesHelper>? currentCollection = serviceRequestPageViewModel.filteredObservableCollection;
                var filter = serviceRequestPageViewModel.ImgFilterReset;

                // ImgFilterReset chooses between filteredObservableCollection and the current
                // status's collection. A row that is not found (index -1) is left alone, and a
                // status not listed here only flips the flag.
                switch (AppSetting.StatusTitle)
                {
                    case "Open":
                        if (serviceRequestPageViewModel.ImgFilterReset)
                        {
                            int openIndex = serviceRequestPageViewModel.filteredObservableCollection.IndexOf(data);
                            if (openIndex >= 0)
                            {
                                serviceRequestPageViewModel.filteredObservableCollection[openIndex] = data;
                            }
                        }
                        else
                        {
                            int openIndex = serviceRequestPageViewModel.FeatureAttributesOpenRequests.IndexOf(data);
                            if (openIndex >= 0)
                            {
                                serviceRequestPageViewModel.FeatureAttributesOpenRequests[openIndex] = data;
                            }
                        }
                        break;
                    case "Assigned":
                        if (serviceRequestPageViewModel.ImgFilterReset)
                        {
                            int assignedIndex = serviceRequestPageViewModel.filteredObservableCollection.IndexOf(data);
                            if (assignedIndex >= 0)
                            {
                                serviceRequestPageViewModel.filteredObservableCollection[assignedIndex] = data;
                            }
                        }
                        else
                        {
                            int assignedIndex = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.IndexOf(data);
                            if (assignedIndex >= 0)
                            {
                                serviceRequestPageViewModel.FeatureAttributesAssignedRequests[assignedIndex] = data;
                            }
                        }
                        break;
                    case "Rectified":
                        if (serviceRequestPageViewModel.ImgFilterReset)
                        {
                            int assignedIndex = serviceRequestPageViewModel.filteredObservableCollection.IndexOf(data);
                            if (assignedIndex >= 0)
                            {
                                serviceRequestPageViewModel.filteredObservableCollection[assignedIndex] = data;
                            }
                        }
                        else
                        {
                            int rectifiedIndex = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.IndexOf(data);
                            if (rectifiedIndex >= 0)
                            {
                                serviceRequestPageViewModel.FeatureAttributesRectifiedRequests[rectifiedIndex] = data;
                            }
                        }
                        break;
                    case "Closed":
                        if (serviceRequestPageViewModel.ImgFilterReset)
                        {
                            int assignedIndex = serviceRequestPageViewModel.filteredObservableCollection.IndexOf(data);
                            if (assignedIndex >= 0)
                            {
                                serviceRequestPageViewModel.filteredObservableCollection[assignedIndex] = data;
                            }
                        }
                        else
                        {
                            int closeIndex = serviceRequestPageViewModel.FeatureAttributesClosedRequests.IndexOf(data);
                            if (closeIndex >= 0)
                            {
                                serviceRequestPageViewModel.FeatureAttributesClosedRequests[closeIndex] = data;
                            }
                        }
                        break;
                    case "Rejected":
                        if (serviceRequestPageViewModel.ImgFilterReset)
                        {
                            int assignedIndex = serviceRequestPageViewModel.filteredObservableCollection.IndexOf(data);
                            if (assignedIndex >= 0)
                            {
                                serviceRequestPageViewModel.filteredObservableCollection[assignedIndex] = data;
                            }
                        }
                        else
                        {
                            int rejectedIndex = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.IndexOf(data);
                            if (rejectedIndex >= 0)
                            {
                                serviceRequestPageViewModel.FeatureAttributesRejectedRequests[rejectedIndex] = data;
                            }
                        }
                        break;
                }
            }
        }
    }
}
