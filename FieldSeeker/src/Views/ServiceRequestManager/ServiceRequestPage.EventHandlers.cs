/*
 * Runs the service request page's interactions: a row of status tabs (SRList items in
 * SRCollectionView) picks which cached list of requests (Open, Assigned, Rectified, Rejected or
 * Closed) listViewFeatures shows, and lblTotalCountValue is kept in step with it.
 * AppSetting.StatusTitle holds the active tab's title, and the tab, search, refresh and discard
 * handlers all read it to choose a list. ListViewFeatures_Refreshing reloads all data from the
 * view model and then rebinds the active tab's list; tab taps, reload taps and discarding an
 * SR-number search start it without awaiting it. An SR-number search normalizes the typed number
 * and asks the view model to search, while clearing the text restores the cached list. Bulk
 * checking of items, a comments overlay shown before OnRectifyRequest, and a filter panel complete
 * the page.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.ServiceRequestManager
{
    public partial class ServiceRequestPage : ContentPage
    {
        /// <summary>
        /// Switches the page to the tapped status tab. It reads the title from the tapped Frame's
        /// StackLayout, whose second child must be the title Label and whose first child must be a
        /// Frame holding an Image named IconFrame. If that template changes, the casts return null
        /// and the resulting exception is logged by the catch below. The search is cleared and the
        /// tab is scrolled into view even when the tab is already active.
        /// </summary>
        private void SRTabTapped(object sender, TappedEventArgs e)
        {
            SRList tappedItem;
            try
            {
                Frame TabsFrame = sender as Frame;

                tappedItem = TabsFrame.BindingContext as SRList;
                // Depends on the tab template's layout; a different child order makes the Label
                // cast null and throws.
                StackLayout titlestack = TabsFrame.Content as StackLayout;
                string title = (titlestack.Children[1] as Label).Text.ToString(); //Clicked Tabs Title

                searchBar.Text = string.Empty; // Clearing Search bar text
                serviceRequestPageViewModel.SRNUMBER = "";

                // Scroll to the selected item on the UI thread
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SRCollectionView.ScrollTo(tappedItem, position: ScrollToPosition.MakeVisible, animate: true);
                });

                // StatusTitle still holds the previously active tab at this point. Tapping that
                // same tab stops here, so lists, filters and colors are left as they are.
                if (AppSetting.StatusTitle == title)
                    return;

                // Swaps ThemeColor and CountBGColor on both the tapped tab and the previously
                // active one. A swap undoes itself, so the old tab returns to its resting pair
                // while the new one takes the highlighted pair. For example, a tab at (Theme=A,
                // Count=B) becomes (B, A), and a second swap restores (A, B). This needs the old
                // StatusTitle, which is why the assignment below comes after the loop.
                foreach (SRList item in SRCollectionView.ItemsSource)
                {
                    if (item.SRStatus == title || item.SRStatus == AppSetting.StatusTitle) //Changing Tab Color of clicked Title and Changing the default clicked color to white(Reset Colors)
                    {
                        Color temp = item.CountBGColor;
                        item.CountBGColor = item.ThemeColor;
                        item.ThemeColor = temp;
                    }
                }

                //Old List comes Back To Normal Size
                serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(SRCollectionView, false);

                //Removing Any Applied filters
                serviceRequestPageViewModel.isFilterApplied = false;

                // Resets the crew-only filter so the new tab starts with every request.
                showCrewOnlyCheckbox.IsChecked = false;

                //Making ListView New Again
                MultiSelectionSwitch.IsToggled = false;
                // Must come after the color swap loop, which uses the old value to find the tab
                // that was highlighted.
                AppSetting.StatusTitle = title; //Assigned Change The STATUS.

                // All three bottom action bars are hidden here. ListViewFeatures_Refreshing,
                // started at the end of this handler, calls UpdateBottomButtonsVisibility after it
                // rebinds the list.
                pendingBottomButtonsLayout.IsVisible = false;
                assignedBottomButtonsLayout.IsVisible = false;
                rejectedBottomButtonsLayout.IsVisible = false;

                // Shown by default for every tab; only the Rectified branch hides it again.
                imgReloadRequests.IsVisible = true;

                // Each status branch sets the toolbar controls for its tab, binds listViewFeatures
                // to the matching cached collection and writes that collection's count into the
                // total label. Setting ItemsSource to null first makes the list drop its old
                // binding even when the same collection instance is assigned again. A title that
                // matches no branch still swaps colors, updates StatusTitle and reaches the
                // refresh below.
                if (title == "Open")
                {
                    if (serviceRequestPageViewModel.FeatureAttributesAssignedRequests != null)
                    {
                        int count = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count;
                    }

                    searchBar.IsVisible = true;
                    ShowCrewOnlyStackLayout.IsVisible = false;
                    MultiSelectionStackLayout.IsVisible = true;
                    MultiSelectText.IsVisible = true;
                    MultiSelectionSwitch.IsVisible = true;

                    var imageSource = (((titlestack.Children[0] as Frame).Content.FindByName("IconFrame") as Image).Source).ToString();

                    listViewFeatures.IsVisible = true;     //CheckBox_Change

                    listViewFeatures.ItemsSource = null;
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                    serviceRequestPageViewModel.IsBusy = false;
                }
                else if (title == "Assigned")
                {
                    if (serviceRequestPageViewModel.FeatureAttributesAssignedRequests != null)
                    {
                        int count = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count;
                    }
                    searchBar.IsVisible = true;
                    MultiSelectionStackLayout.IsVisible = true;
                    MultiSelectText.IsVisible = true;
                    MultiSelectionSwitch.IsVisible = true;

                    var imageSource = (((titlestack.Children[0] as Frame).Content.FindByName("IconFrame") as Image).Source).ToString();

                    listViewFeatures.IsVisible = true;     //CheckBox_Change

                    listViewFeatures.ItemsSource = null;
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                    // The crew-only toggle appears only when the logged user's Role contains
                    // "Supervisor" as a case-sensitive substring. For other roles this branch does
                    // not change its visibility.
                    if (Helpers.LoggedUser.Role.Contains("Supervisor"))
                    {
                        ShowCrewOnlyStackLayout.IsVisible = true;
                    }
                    serviceRequestPageViewModel.IsBusy = false;
                }
                else if (title == "Rectified")
                {
                    int count = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count;

                    // Rectified requests are shown without multi-selection: the switch, its label
                    // and the reload icon are hidden, but the selection row itself stays visible.
                    searchBar.IsVisible = true;
                    ShowCrewOnlyStackLayout.IsVisible = false;
                    MultiSelectionStackLayout.IsVisible = true;
                    MultiSelectText.IsVisible = false;
                    MultiSelectionSwitch.IsVisible = false;
                    imgReloadRequests.IsVisible = false;

                    var imageSource = (((titlestack.Children[0] as Frame).Content.FindByName("IconFrame") as Image).Source).ToString();

                    listViewFeatures.IsVisible = true;     //CheckBox_Change

                    listViewFeatures.ItemsSource = null;
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                    serviceRequestPageViewModel.IsBusy = false;
                }
                else if (title == "Rejected")
                {
                    int count = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count;

                    searchBar.IsVisible = true;
                    MultiSelectionStackLayout.IsVisible = true;
                    MultiSelectText.IsVisible = true;
                    MultiSelectionSwitch.IsVisible = true;

                    var imageSource = (((titlestack.Children[0] as Frame).Content.FindByName("IconFrame") as Image).Source).ToString();

                    listViewFeatures.IsVisible = true;     //CheckBox_Change

                    listViewFeatures.ItemsSource = null;
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                    if (Helpers.LoggedUser.Role.Contains("Supervisor"))
                    {
                        ShowCrewOnlyStackLayout.IsVisible = true;
                    }
                    serviceRequestPageViewModel.IsBusy = false;
                }
                else if (title == "Closed")
                {
                    // The Closed tab shows OpenSRModule and hides the whole multi-selection row.
                    // IsBusy is not cleared in this branch; the refresh below clears it when it
                    // finishes.
                    OpenSRModule.IsVisible = true;
                    searchBar.IsVisible = true;
                    ShowCrewOnlyStackLayout.IsVisible = false;
                    MultiSelectionStackLayout.IsVisible = false;

                    listViewFeatures.IsVisible = true;     //CheckBox_Change

                    listViewFeatures.ItemsSource = null;
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();

                    var imageSource = (((titlestack.Children[0] as Frame).Content.FindByName("IconFrame") as Image).Source).ToString();
                }

                // Not awaited, because the method is async void. It runs synchronously up to its
                // first await, and then this handler continues and returns before the reload
                // completes. When the reload finishes, it rebinds listViewFeatures again for the
                // tab now in StatusTitle, this time with fresh data.
                ListViewFeatures_Refreshing();

                // Reassigning the same ItemsSource through null makes SRCollectionView rebuild its
                // tab cells, so the swapped colors on the SRList items are drawn.
                var srItems = SRCollectionView.ItemsSource;
                SRCollectionView.ItemsSource = null;
                SRCollectionView.ItemsSource = srItems;
            }
            catch (Exception ex)
            {
                // The error is reported to App Center and IsBusy is cleared, so the busy indicator
                // cannot stay on after a failure.
                serviceRequestPageViewModel.IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Gives the selected tab its status-specific highlight colors and icon, taken from the
        /// app's "Colors" resource dictionary. Only items whose SRStatus equals the selected status
        /// are changed; every other tab keeps its colors. A status that matches no case changes
        /// nothing. A missing resource key throws, and the error is logged by the catch.
        /// </summary>
        private void SRCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string TappedItem = "Open";

                // Now fetch the current SelectedItem
                string selectedString = e.CurrentSelection.ToString();
                // The status is read from the selected SRList. When nothing is selected, or the item
                // is not an SRList, the result is null and TappedItem stays "Open".
                var firstItem = (e.CurrentSelection.FirstOrDefault() as SRList)?.SRStatus; //fetching currentItem
                if (firstItem != null)
                {
                    TappedItem = firstItem;
                }

                // Assumes that every item in the tab collection is an SRList; an item of any other
                // type makes the foreach cast throw.
                foreach (SRList srList in (sender as CollectionView).ItemsSource)
                {
                    if (srList.SRStatus == TappedItem) //Changing Tab Color of selected Title
                    {
                        switch (TappedItem)
                        {
                            case "Assigned":
                                srList.ThemeColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryBrightBlue"];
                                srList.CountBGColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["Assigned"];
                                srList.SrIcon = "selected_open.png";
                                break;
                            case "Open":
                                srList.ThemeColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryGold"];
                                srList.CountBGColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["Open"];
                                srList.SrIcon = "selected_open.png";
                                break;
                            // Rectified uses "dash_open.png", while every other status uses
                            // "selected_open.png".
                            case "Rectified":
                                srList.ThemeColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryGreen"];
                                srList.CountBGColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["Rectified"];
                                srList.SrIcon = "dash_open.png";
                                break;
                            case "Closed":
                                srList.ThemeColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryPurple"];
                                srList.CountBGColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["Closed"];
                                srList.SrIcon = "selected_open.png";
                                break;
                            case "Rejected":
                                srList.ThemeColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryOrange"];
                                srList.CountBGColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["Rejected"];
                                srList.SrIcon = "selected_open.png";
                                break;
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                serviceRequestPageViewModel.IsBusy = false;
                Crashes.TrackError(e1);
            }
        }

        /// <summary>
        /// Awaits the view model's rebinding of the lists, either to crew-only requests or to all
        /// of them depending on the checkbox. It then calls ShowNoContentView with this page and
        /// the view model.
        /// </summary>
        private async void showCrewOnlyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            await serviceRequestPageViewModel.BindDataBasedOnCrewUser(showCrewOnlyCheckbox.IsChecked);
            ShowNoContentView(this, serviceRequestPageViewModel);
        }

        /// <summary>
        /// Runs an SR-number search. HasSrNumber records that such a search has been run, so
        /// OnDiscardIconTapped knows to reload all data instead of only rebinding the cached lists.
        /// Both branches store the typed text; only the first also sets the flag.
        /// </summary>
        private async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            if (!HasSrNumber)
            {
                serviceRequestPageViewModel.SRNUMBER = (sender as CustomSearchBar).Text;
                HasSrNumber = true;
            }
            else
            {
                serviceRequestPageViewModel.SRNUMBER = (sender as CustomSearchBar).Text;
            }

            // Normalizes the number's suffix before searching: "_RC" becomes "_R", "_VC" becomes
            // "_V" and "_CC" becomes "_C". For example, "1234_RC" is searched as "1234_R". Replace
            // changes every occurrence, and the three checks run in this order.
            if (serviceRequestPageViewModel.SRNUMBER.Contains("_RC"))
            {
                serviceRequestPageViewModel.SRNUMBER = serviceRequestPageViewModel.SRNUMBER.Replace("_RC", "_R");
            }

            if (serviceRequestPageViewModel.SRNUMBER.Contains("_VC"))
            {
                serviceRequestPageViewModel.SRNUMBER = serviceRequestPageViewModel.SRNUMBER.Replace("_VC", "_V");
            }

            if (serviceRequestPageViewModel.SRNUMBER.Contains("_CC"))
            {
                serviceRequestPageViewModel.SRNUMBER = serviceRequestPageViewModel.SRNUMBER.Replace("_CC", "_C");
            }

            // The search result is always read from FeatureAttributesAssignedRequests, whichever
            // tab is active. The tab counts are reset only when that collection is non-null.
            await serviceRequestPageViewModel.SRNumberBasedSearchFeatureService();
            listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
            if (listViewFeatures.ItemsSource != null)
                serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(serviceRequestPageViewModel.SrTitleCollectionView, false);
            ShowNoContentView(this, serviceRequestPageViewModel);
        }

        /// <summary>
        /// Only reacts when the text becomes empty, restoring the full cached list and count for
        /// the active tab. Typed text is searched by SearchTextbox_TextChanged.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only an exact empty string passes this check; a null NewTextValue leaves the
                // list untouched. The list is cleared first, so a StatusTitle that matches none of
                // the five titles leaves it empty, though the counts below are still reset.
                if (e.NewTextValue == string.Empty) //Search Text is Empty or Newtext is empty or not using search bar serch
                {
                    listViewFeatures.ItemsSource = null;
                    if (AppSetting.StatusTitle == "Open")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Assigned")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Rectified")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Closed")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Rejected")
                    {
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                    }

                    // Resets the tab counts after the full cached list has been restored.
                    serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(serviceRequestPageViewModel.SrTitleCollectionView, false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine($" Exception occurred  in " + ex);
            }
        }//SearchBar_TextChanged

        /// <summary>
        /// Copies the master checkbox state onto every item in the list currently shown, so it acts
        /// only on the active tab's requests. Each item is cast to FeatureAttributesHelper.
        /// </summary>
        private void CheckBoxCheck_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var toggeled = (sender as CheckBox).IsChecked;
            foreach (var item in listViewFeatures.ItemsSource)
            {
                (item as FeatureAttributesHelper).IsChecked = toggeled;
            }

            // Unchecking hides all three bottom action bars. Checking does not show any of them
            // here.
            if (!toggeled) //Toggled Off
            {
                pendingBottomButtonsLayout.IsVisible = false;
                assignedBottomButtonsLayout.IsVisible = false;
                rejectedBottomButtonsLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Reloads everything for the active tab. ShowNoContentView runs right after the refresh
        /// starts, because the refresh is not awaited.
        /// </summary>
        private void OnReloadRequestIconTapped(object sender, EventArgs e)
        {
            ListViewFeatures_Refreshing();
            ShowNoContentView(this, serviceRequestPageViewModel);
        }
        /// <summary>
        /// Starts the rectify flow. It rebuilds ObjectIDSList from the checked items of the
        /// Assigned list only, whichever tab is shown. The list stays on the view model until
        /// On_btnCloseRequest calls OnRectifyRequest. With nothing checked, an alert is shown and
        /// no overlay opens. The alert call is not awaited.
        /// </summary>
        private void RectifyRequest_clicked(object sender, EventArgs e)
        {
            try
            {
                serviceRequestPageViewModel.ObjectIDSList = new List<string>();

                var selectedItems = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Where(x => x.IsChecked == true).ToList();
                foreach (var item in selectedItems)
                {
                    serviceRequestPageViewModel.ObjectIDSList.Add(item.ObjcetID.ToString());

                }

                if (serviceRequestPageViewModel.ObjectIDSList.Count == 0)
                {
                    // All three DisplayAlert arguments are strings, so the alert's title is "OK"
                    // and its cancel button also reads "OK".
                    DisplayAlert("OK", "Please Select atleast one Request", "OK");
                }
                else
                {
                    ServiceRequestClosedOverlay.IsVisible = true; //Make the overlay to show comments to change service request to Closed
                    // Clearing the text each time the overlay opens keeps earlier comments from
                    // carrying over to the next request.
                    TxtComments.Text = string.Empty; // To make the Null comments everytime overlay is visible
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // This clears the page's own IsBusy, not the view model's.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads all requests and rebinds the active tab. The steps run in this order: set busy,
        /// clear the search, reset the sort icon, fetch the request IDs, bind the data, reset the
        /// tab counts, turn grouping off, reset the filter icon and rebind the list. Being async
        /// void, callers cannot await it and return before it finishes. Exceptions here go to the
        /// console only, not to Crashes.
        /// </summary>
        public async void ListViewFeatures_Refreshing()
        {
            try
            {
                serviceRequestPageViewModel.IsBusy = true;
                searchBar.Text = string.Empty;
                serviceRequestPageViewModel.SortingImage = "asending.png";
                // The returned IDs are passed to BindData, which must finish before the cached
                // collections below are read.
                var requestIDs = await serviceRequestPageViewModel.GetServiceRequestAllDataList(null,true);
                await serviceRequestPageViewModel.BindData(requestIDs);

                serviceRequestPageViewModel.ServiceRequestCountIncreaseDecrease(SRCollectionView, false);

                if (serviceRequestPageViewModel.GroupingEnable)
                {
                    serviceRequestPageViewModel.GroupingEnable = false;
                }
                serviceRequestPageViewModel.ImgFilterReset = false;
                listViewFeatures.ItemsSource = null;
                // A StatusTitle that matches none of the first four titles falls through to the
                // Rectified list.
                if (AppSetting.StatusTitle == "Open")
                {
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                }
                else if (AppSetting.StatusTitle == "Assigned")
                {
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                }
                else if (AppSetting.StatusTitle == "Rejected")
                {
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                }
                else if (AppSetting.StatusTitle == "Closed")
                {
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();
                }
                else
                {
                    listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                    lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                }

                // IsBusy is cleared before the bottom buttons are updated, so an exception in that
                // call does not leave the page busy.
                serviceRequestPageViewModel.IsBusy = false;
                UpdateBottomButtonsVisibility();
            }
            catch (Exception ex)
            {
                serviceRequestPageViewModel.IsBusy = false;
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Opens the filter panel. It builds an SRFilter bound to the shared view model, puts it in
        /// row 1 of mainScreenGrid spanning three rows, and sets ControlFrameVisibility so the
        /// panel shows.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var controlFrame = new SRFilter(serviceRequestPageViewModel);

            if (!mainScreenGrid.Children.Contains(controlFrame))
            {
                mainScreenGrid.Children.Add(controlFrame);
                Grid.SetRow(controlFrame, 1);
                Grid.SetRowSpan(controlFrame, 3);
            }

            serviceRequestPageViewModel.ControlFrameVisibility = true;
        }//ImageButton_Clicked

        /// <summary>
        /// Clears the SR number, any applied filter and any grouping. After an SR-number search
        /// (HasSrNumber), it reloads everything from the source through ListViewFeatures_Refreshing
        /// and clears the flag. Otherwise it only rebinds the cached list for the active tab.
        /// Grouping is switched off only when isGroupingApplied is set.
        /// </summary>
        private void OnDiscardIconTapped(object sender, TappedEventArgs e)
        {
            try
            {
                serviceRequestPageViewModel.SRNUMBER = "";
                if (HasSrNumber)
                {
                    ListViewFeatures_Refreshing();
                    ShowNoContentView(this, serviceRequestPageViewModel);
                    serviceRequestPageViewModel.ImgFilterReset = false;
                    // These clears run while the refresh started above is still in progress,
                    // because that call is not awaited.
                    serviceRequestPageViewModel.filteredList.Clear();
                    serviceRequestPageViewModel.filteredObservableCollection.Clear();
                    serviceRequestPageViewModel.isFilterApplied = false;
                    if (serviceRequestPageViewModel.isGroupingApplied)
                    {
                        serviceRequestPageViewModel.GroupingEnable = false;
                        serviceRequestPageViewModel.isGroupingApplied = false;
                    }
                    HasSrNumber = false;
                }
                else
                {
                    serviceRequestPageViewModel.ImgFilterReset = false;
                    serviceRequestPageViewModel.filteredList.Clear();
                    serviceRequestPageViewModel.filteredObservableCollection.Clear();
                    serviceRequestPageViewModel.isFilterApplied = false;
                    if (serviceRequestPageViewModel.isGroupingApplied)
                    {
                        serviceRequestPageViewModel.GroupingEnable = false;
                        serviceRequestPageViewModel.isGroupingApplied = false;
                    }
                    // Here an unmatched StatusTitle falls through to the Rejected list, while
                    // ListViewFeatures_Refreshing falls through to Rectified.
                    if (AppSetting.StatusTitle == "Open")
                    {
                        listViewFeatures.ItemsSource = null;
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesOpenRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesOpenRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Assigned")
                    {
                        listViewFeatures.ItemsSource = null;
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesAssignedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesAssignedRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Rectified")
                    {
                        listViewFeatures.ItemsSource = null;
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRectifiedRequests.Count.ToString();
                    }
                    else if (AppSetting.StatusTitle == "Closed")
                    {
                        listViewFeatures.ItemsSource = null;
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesClosedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesClosedRequests.Count.ToString();
                    }
                    else
                    {
                        listViewFeatures.ItemsSource = null;
                        listViewFeatures.ItemsSource = serviceRequestPageViewModel.FeatureAttributesRejectedRequests;
                        lblTotalCountValue.Text = serviceRequestPageViewModel.FeatureAttributesRejectedRequests.Count.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }//OnDiscardIconTapped

        private void On_btnCloseRequest(object sender, EventArgs e) //To close the request
        {
            // Passes the typed comments to the view model through TComments before
            // OnRectifyRequest runs. ObjectIDSList was gathered earlier in RectifyRequest_clicked.
            // The overlay is hidden only after that call returns.
            serviceRequestPageViewModel.TComments = TxtComments.Text;

            serviceRequestPageViewModel.OnRectifyRequest();

            ServiceRequestClosedOverlay.IsVisible = false;
        }//On_btnCloseRequest

        private void On_btnCloseOverlay(object sender, EventArgs e) // Close overlay if Comments need not to given
        {
            try
            {
                // Changes nothing else. ObjectIDSList keeps its contents until the next
                // RectifyRequest_clicked replaces it.
                ServiceRequestClosedOverlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }//On_btnCloseOverlay

        /// <summary>
        /// Overload for tap gestures. Casting the argument to EventArgs selects the other overload,
        /// so this call forwards the tap instead of calling itself.
        /// </summary>
        private void OnReloadRequestIconTapped(object sender, TappedEventArgs e)
        {
            OnReloadRequestIconTapped(sender, (EventArgs)e);
        }
    }
}
