/*
 * Handles two events on the service request page: a search box that filters requests and an "all
 * requests" checkbox that reloads them. Both fill listViewFeatures with a list from
 * serviceRequestPageViewModel and write its size to lblTotalCountValue. They also store that size
 * in the AppSetting counter that matches the current StatusTitle. The checkbox handler then copies
 * every status counter into the srList items and rebinds SRCollectionView, so the status tabs show
 * the new counts.
 */
using FieldSeeker.Controls;
using FieldSeeker.Models;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using static FieldSeeker.Models.AppSetting;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage
{
    async void SearchTextbox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var searchText = (sender as CustomSearchBar).Text;
        // Blank or whitespace-only text does nothing, so the list and counts stay as they were.
        if (!(string.IsNullOrEmpty(searchText) || string.IsNullOrWhiteSpace(searchText)))
        {
            try
            {
                var objectFeatureLayerList = await serviceRequestPageViewModel!.GetServiceRequestSearchDataLists(searchText);
                // ItemsSource is cleared before the new list is assigned.
                listViewFeatures.ItemsSource = null;             
                listViewFeatures.IsVisible = true;
                listViewFeatures.ItemsSource = objectFeatureLayerList;      
                // A null result shows "0" rather than an empty label.
                lblTotalCountValue.Text = objectFeatureLayerList == null ? "0" : objectFeatureLayerList?.Count.ToString();

                // Only the counter for the current status changes. For example, with StatusTitle
                // "Closed" and 3 matches, ClosedSRCount becomes 3. A title outside these five
                // changes no counter.
                if (AppSetting.StatusTitle == "Open")
                    AppSetting.OpenSRCount = objectFeatureLayerList == null ? 0 : objectFeatureLayerList.Count;
                else if (AppSetting.StatusTitle == "Assigned")
                    AppSetting.AssignedSRCount = objectFeatureLayerList == null ? 0 : objectFeatureLayerList.Count;
                else if (AppSetting.StatusTitle == "Rectified")
                    AppSetting.RectifiedSRCount = objectFeatureLayerList == null ? 0 : objectFeatureLayerList.Count;
                else if (AppSetting.StatusTitle == "Closed")
                    AppSetting.ClosedSRCount = objectFeatureLayerList == null ? 0 : objectFeatureLayerList.Count;
                else if (AppSetting.StatusTitle == "Rejected")
                    AppSetting.RejectedSRCount = objectFeatureLayerList == null ? 0 : objectFeatureLayerList.Count;
                ShowNoContentView(this, serviceRequestPageViewModel!);

                serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(serviceRequestPageViewModel.SrTitleCollectionView, true);               
            }
            catch (Exception ex)
            {
                // An async void handler has no caller to catch its exceptions, so they are
                // reported to App Center and logged here.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Console.WriteLine(" Exception occurred  in " + ex);
            }
        }
    }

    async void IsAllServiceRequest_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            serviceRequestPageViewModel.IsBusy = true;
            var checkBox = sender as CheckBox;
            // The flag is set from the checkbox before the data is fetched below.
            if (checkBox.IsChecked==true)
                serviceRequestPageViewModel.isAllShowRequest = true;
            else
                serviceRequestPageViewModel.isAllShowRequest = false;
            // The list is emptied before the reload, so stale rows are not shown while the data is
            // fetched.
            listViewFeatures.ItemsSource = null;       
            var dataList =await serviceRequestPageViewModel.GetServiceRequestAllDataList(null,true,null,false);
            await serviceRequestPageViewModel.BindData(dataList, false);
            // Only the Assigned and Rejected statuses rebind the list here. For any other status,
            // ItemsSource is still null at this point.
            if (StatusTitle == "Assigned")
            {
                listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests?.Count.ToString();
                AppSetting.AssignedSRCount = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count;
            }
            else if (StatusTitle == "Rejected")
            {
                listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests?.Count.ToString();
                AppSetting.RejectedSRCount = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count;
            }
            // Maps each status name to its stored counter, so each tab item can look up its own
            // count.
            var serviceRequestDictionary = new Dictionary<string, int>
            {
                { "Open", AppSetting.OpenSRCount},
                { "Assigned", AppSetting.AssignedSRCount},
                { "Rectified", AppSetting.RectifiedSRCount},
                { "Closed", AppSetting.ClosedSRCount},
                { "Rejected", AppSetting.RejectedSRCount}
            };

            foreach (var item in serviceRequestPageViewModel.srList)
            {
                // Items whose SRStatus is not one of the five keys keep their current Count.
                if (serviceRequestDictionary.TryGetValue(item.SRStatus, out int value))
                {
                    item.Count = value;
                }
            }

            SRCollectionView.ItemsSource = null;
            SRCollectionView.ItemsSource = serviceRequestPageViewModel.srList;
            // The busy flag is cleared before the refresh call at the end.
            serviceRequestPageViewModel.IsBusy = false;
            ListViewFeatures_Refreshing();
        }
        catch (Exception ex)
        {
            // The busy flag is cleared on failure too, so the busy state does not stay on after an
            // error.
            serviceRequestPageViewModel.IsBusy = false;
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
}
