/*
 * Reorders the service-request list on the page by one of six request attributes, ascending or
 * descending, then refreshes the list control and its total count. Where the rows come from
 * depends on ImgFilterReset. When it is true, the shared filteredList field is sorted. Otherwise
 * the collection passed in is sorted and written back into whichever of four status collections
 * matches AppSetting.StatusTitle. Either way the result is copied into
 * filteredObservableCollection, which becomes the ItemsSource of ListCollectionView, and
 * lblTotalCountValue shows its row count. Because filteredList and the status collections are
 * replaced by their sorted versions, the next sort starts from the last sorted order.
 */
using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FieldSeeker.ViewModels;

public partial class ServiceRequestPageViewModel : BaseViewModel
{
    #region SortRequest
    /// <summary>
    /// Branches first on direction, then on the sort key string, then on ImgFilterReset. The twelve
    /// direction-and-key blocks differ only in the key selector and in OrderBy versus
    /// OrderByDescending. Keys must match exactly, including case and spaces. A value such as
    /// "zone" matches no branch, so nothing is sorted, and the list, the stored collections and the
    /// count label stay as they were.
    /// </summary>
    private void SortRequest(string title, string sortType, bool sortDirection, ObservableCollection<FeatureAttributesHelper> featureAttributesHelpers)
    {
        // Holds the rows to display. It starts empty and is filled by exactly one AddRange when
        // the key is recognised.
        List<FeatureAttributesHelper> sortedData = new List<FeatureAttributesHelper>();

        // True selects ascending order (OrderBy) and false selects descending (OrderByDescending).
        // LINQ ordering is stable, so rows with equal keys keep the order they had before this
        // call.
        if (sortDirection == true)
        {
            // Zone ordering uses the default comparer for the ZONE value's type; for example zones
            // B, A, C become A, B, C ascending.
            if (sortType == "Zone")
            {
                // When ImgFilterReset is true, the rows come from filteredList, so that list is
                // sorted and the collection passed in is not used for this call.
                if (ImgFilterReset == true)
                {
                    // Reassigning filteredList carries the sorted order into the next call.
                    // Sorting by zone and then by distance leaves rows of equal distance in zone
                    // order, because the stable sort keeps their earlier sequence. A null
                    // filteredList makes OrderBy throw here.
                    filteredList = filteredList.OrderBy(x => x.ZONE).ToList(); 
                    sortedData.AddRange(filteredList);  
                }
                else
                {
                    // Builds a new sorted collection rather than rearranging the one passed in.
                    // Only the parameter variable is rebound, so the caller's reference still
                    // holds the old order until it reads the property set below. A null collection
                    // makes OrderBy throw here.
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.ZONE).ToList());

                    // StatusTitle picks which of the four status lists receives the sorted
                    // collection. Only Open, Assigned and Rectified are matched by name; any other
                    // title, including null, stores into FeatureAttributesRejectedRequests.
                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    // The status property and sortedData now hold the same rows in the same order,
                    // so the stored list and the displayed list agree.
                    sortedData.AddRange(featureAttributesHelpers);
                }
                // Detaching the source first clears the control's current items before the new
                // collection is attached two lines below.
                ListCollectionView.ItemsSource = null;
                // A fresh collection is built from sortedData, so the displayed list is a separate
                // instance from filteredList and from the status property. Adding or removing rows
                // in one does not change the others.
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                // Shows the number of displayed rows as text. An empty source gives "0" and twelve
                // rows give "12".
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Distance")
            {
                // Same split as the zone case: the filtered rows are sorted when ImgFilterReset is
                // true, otherwise the collection passed in.
                if (ImgFilterReset == true)
                {
                    // Ascending puts the smallest Distance first. Distances 3.2, 1.5, 1.5 become
                    // 1.5, 1.5, 3.2, with the two 1.5 rows in their earlier relative order.
                    filteredList = filteredList.OrderBy(x => x.Distance).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.Distance).ToList());

                    // Writes the sorted collection back to the status list for the current title,
                    // following the same title rules as the zone case.
                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                // Every block rebinds in the same three steps and updates the count the same way,
                // so a change to how the list is shown must be repeated in all twelve blocks.
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Request Date")
            {
                if (ImgFilterReset == true)
                {
                    // Ascending puts the smallest RecDateTime first; equal timestamps keep their
                    // earlier order.
                    filteredList = filteredList.OrderBy(x => x.RecDateTime).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.RecDateTime).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Request Target Type")
            {
                // The request target branch follows the same filter split as the blocks above.
                if (ImgFilterReset == true)
                {
                    // ReqTarget uses its type's default comparer. If that type is string, the
                    // comparison follows the current culture, so the order can differ between
                    // device language settings.
                    filteredList = filteredList.OrderBy(x => x.ReqTarget).ToList();
                    sortedData.AddRange(filteredList);
                } 
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.ReqTarget).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Priority")
            {
                // Priority follows the same filter split and write-back rules as the other keys.
                if (ImgFilterReset == true)
                {
                    // Ascending puts the lowest Priority value first. Whether that row is the most
                    // or least urgent depends on how priorities are encoded in the data.
                    filteredList = filteredList.OrderBy(x => x.Priority).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.Priority).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Assigned To")
            {
                // The assigned-to branch handles the last recognised ascending key; any key after
                // it falls through with nothing changed.
                if (ImgFilterReset == true)
                {
                    // Sorting by AssignedTech groups rows with the same technician together, and
                    // within each group the earlier order is kept.
                    filteredList = filteredList.OrderBy(x => x.AssignedTech).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderBy(x => x.AssignedTech).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
        }
        else
        {
            // The descending branch mirrors the ascending one block for block, using
            // OrderByDescending on the same keys. Rows with unequal keys come out reversed. Rows
            // with equal keys are not reversed: they keep their earlier relative order, just as in
            // ascending.
            if (sortType == "Zone")
            {
                // As in ascending, ImgFilterReset decides whether filteredList or the passed
                // collection is sorted.
                if (ImgFilterReset == true)
                {
                    // Zones A, B, C become C, B, A. The result again replaces filteredList, so a
                    // later ascending sort starts from this order.
                    filteredList = filteredList.OrderByDescending(x => x.ZONE).ToList();
                    sortedData.AddRange(filteredList); 
                } 
                else
                {
                    // Builds a new descending collection that replaces the parameter. The caller's
                    // original collection keeps its old order.
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.ZONE).ToList());

                    // The same title rules decide which status list stores the descending order;
                    // unmatched titles go to the rejected list.
                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                // Rebinding repeats the ascending steps: clear the source, build a new displayed
                // collection, attach it, then update the count.
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Distance")
            {
                if (ImgFilterReset == true)
                {
                    // Largest Distance first. From the earlier example, 3.2, 1.5, 1.5 stays 3.2,
                    // 1.5, 1.5, and the two equal rows keep their prior relative order.
                    filteredList = filteredList.OrderByDescending(x => x.Distance).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.Distance).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Request Date")
            {
                if (ImgFilterReset == true)
                {
                    // Latest RecDateTime first, so the most recently recorded requests head the
                    // list.
                    filteredList = filteredList.OrderByDescending(x => x.RecDateTime).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.RecDateTime).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Request Target Type")
            {
                if (ImgFilterReset == true)
                {
                    // Descending ReqTarget with the same comparer as ascending, so culture rules
                    // for string values apply here too.
                    filteredList = filteredList.OrderByDescending(x => x.ReqTarget).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.ReqTarget).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Priority")
            {
                if (ImgFilterReset == true)
                {
                    // Highest Priority value first; rows that share a priority keep their earlier
                    // sequence.
                    filteredList = filteredList.OrderByDescending(x => x.Priority).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.Priority).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
            else if (sortType == "Assigned To")
            {
                if (ImgFilterReset == true)
                {
                    // Technician groups appear in reverse comparer order, and rows within a group
                    // are not reversed.
                    filteredList = filteredList.OrderByDescending(x => x.AssignedTech).ToList();
                    sortedData.AddRange(filteredList);
                }
                else
                {
                    featureAttributesHelpers = new ObservableCollection<FeatureAttributesHelper>
                        (featureAttributesHelpers.OrderByDescending(x => x.AssignedTech).ToList());

                    if (AppSetting.StatusTitle == "Open")
                        FeatureAttributesOpenRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Assigned")
                        FeatureAttributesAssignedRequests = featureAttributesHelpers;
                    else if (AppSetting.StatusTitle == "Rectified")
                        FeatureAttributesRectifiedRequests = featureAttributesHelpers;
                    else
                        FeatureAttributesRejectedRequests = featureAttributesHelpers;

                    sortedData.AddRange(featureAttributesHelpers);
                }
                // Final rebind for the descending assigned-to case. The count again equals the
                // number of rows in the sorted source.
                ListCollectionView.ItemsSource = null;
                filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(sortedData);
                ListCollectionView.ItemsSource = filteredObservableCollection;
                lblTotalCountValue.Text = sortedData?.Count.ToString();
            }
        }
    }
    #endregion
}
