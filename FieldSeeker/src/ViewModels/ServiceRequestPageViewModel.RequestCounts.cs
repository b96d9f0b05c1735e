/*
 * Builds and refreshes the service-request status tiles (Open, Assigned, Rectified, Closed,
 * Rejected) shown in a CollectionView, taking each tile's count from the AppSetting status
 * counters. InitializeServiceRequests fetches the data for the current SRNUMBER, creates the five
 * tiles in the shared srList field, chooses each tile's colour pairing and scrolls to the current
 * status. ServiceRequestCountIncreaseDecrease later reuses that same srList: it only rewrites the
 * Count of the existing tiles and rebinds the view, so it must run after srList has been built.
 * Both methods are async void, so each catches its own exceptions and clears the busy flag itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using FieldSeeker.Models;
using FieldSeekerMAUI;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Rewrites the Count of every existing tile in srList from the AppSetting counters and
        /// rebinds collectionView. With IsFromSearch false it first refetches all service requests
        /// with no SR number filter. With IsFromSearch true it skips the fetch and uses whatever
        /// counts AppSetting already holds. Tiles are never added or removed here.
        /// </summary>
        public async void ServiceRequestCountIncreaseDecrease(CollectionView collectionView, bool IsFromSearch = false)
        {
            try
            {
                // Sets the isBusy field directly. The finally block clears it on every exit path,
                // including when the fetch throws.
                isBusy = true;
                if (!IsFromSearch)
                {
                    // The fetch is awaited before the dictionary below is built, so the counts
                    // read from AppSetting are the values present once the fetch has finished.
                    ObjServiceRequestDataList = await GetServiceRequestAllDataList(MainMap, true, null, false);
                    // AppSetting-mapped statuses update via dictionary for clarity
                    var statusCounts = new Dictionary<string, int>
                          {
                               { "Open", AppSetting.OpenSRCount },
                               { "Assigned", AppSetting.AssignedSRCount },
                               { "Rectified", AppSetting.RectifiedSRCount },
                               { "Closed", AppSetting.ClosedSRCount },
                               { "Rejected", AppSetting.RejectedSRCount }
                          };

                    // Each tile is matched by its SRStatus text against the five keys. Take a tile
                    // "Closed" when AppSetting.ClosedSRCount is 7: its Count becomes 7.
                    foreach (SRList item in srList)
                    {
                        // A status that is not one of the five keys leaves that tile's Count
                        // unchanged. A null SRStatus makes Dictionary.TryGetValue throw
                        // ArgumentNullException, and the catch below logs it.
                        if (statusCounts.TryGetValue(item.SRStatus, out int newCount))
                        {
                            item.Count = newCount;
                        }
                    }

                    // Refresh collection
                    collectionView.ItemsSource = null;
                    // Setting ItemsSource to null first and then back to the same srList makes the
                    // view bind afresh and re-read every tile's Count, instead of keeping the
                    // unchanged source reference.
                    collectionView.ItemsSource = srList;
                }
                else
                {
                    // The search path does no fetch and relies only on the counts already stored
                    // in AppSetting.
                    Dictionary<string, int> statusCountsMap = new Dictionary<string, int>();
                    statusCountsMap.Add("Open", AppSetting.OpenSRCount);
                    statusCountsMap.Add("Assigned", AppSetting.AssignedSRCount);
                    statusCountsMap.Add("Rectified", AppSetting.RectifiedSRCount);
                    statusCountsMap.Add("Closed", AppSetting.ClosedSRCount);
                    statusCountsMap.Add("Rejected", AppSetting.RejectedSRCount);
                    // Plain string comparisons are used here, so a null or unknown SRStatus
                    // matches no branch and keeps its old Count without throwing.
                    foreach (SRList item in srList)
                    {
                        if (item.SRStatus == "Open")
                        {
                            item.Count = AppSetting.OpenSRCount;
                        }
                        else if (item.SRStatus == "Assigned")
                        {
                            item.Count = AppSetting.AssignedSRCount;
                        }
                        else if (item.SRStatus == "Rectified")
                        {
                            item.Count = AppSetting.RectifiedSRCount;
                        }
                        else if (item.SRStatus == "Closed")
                        {
                            item.Count = AppSetting.ClosedSRCount;
                        }
                        else if (item.SRStatus == "Rejected")
                        {
                            item.Count = AppSetting.RejectedSRCount;
                        }
                    }

                    // Refresh collection
                    collectionView.ItemsSource = null;
                    // Same null-then-reassign rebind as the non-search path, so the updated counts
                    // appear on screen.
                    collectionView.ItemsSource = srList;
                }


            }
            catch (Exception ex)
            {
                // The exception is written to the console and not rethrown. Because the method is
                // async void, an exception that escaped would have no caller to receive it.
                Console.WriteLine(ex);
            }
            finally
            {
                // Runs after both success and failure, so the busy flag cannot stay set.
                isBusy = false;
            }
        }

        /// <summary>
        /// Fetches the requests for SRNUMBER and rebuilds srList from scratch with exactly one tile
        /// per status, in the order Open, Assigned, Rectified, Closed, Rejected. It binds srList to
        /// collectionView and then scrolls toward the tile that matches AppSetting.StatusTitle.
        /// Each tile gets one of two colour pairings: a highlighted pairing (Tertiary colour as
        /// ThemeColor, status colour as CountBGColor) or the same two colours swapped.
        /// </summary>
        private async void InitializeServiceRequests(CollectionView collectionView)
        {
            try
            {
                IsBusy = true;
                // Unlike the count refresh, this call passes SRNUMBER, so the fetched list can be
                // narrowed to one request.
                ObjServiceRequestDataList = await GetServiceRequestAllDataList(MainMap, true, SRNUMBER, false);

                // Detaches the old source before srList is replaced, so the view is not left bound
                // to the previous collection while the new tiles are built.
                if (collectionView.ItemsSource != null)
                {
                    collectionView.ItemsSource = null;
                }
                string statusTitle = "";
                // statusTitle is set only when a specific SR number is given and the fetch
                // returned at least one record. In that case it takes the STATUS of the first
                // record. For example, SRNUMBER set and first record STATUS "Assigned" gives
                // statusTitle "Assigned". Otherwise statusTitle stays empty and no tile is
                // highlighted by it.
                if (ObjServiceRequestDataList?.Count > 0 && !string.IsNullOrEmpty(SRNUMBER))
                {
                    statusTitle = ObjServiceRequestDataList[0].STATUS;
                    // AppSetting.StatusTitle is only written here. When the condition fails it
                    // keeps whatever value it held before, and the scroll step below still uses
                    // that value.
                    AppSetting.StatusTitle = statusTitle;
                }

                // Initialize the list
                srList = new ObservableCollection<SRList>();

                // Add "Open" status if it matches
                if (statusTitle == "Open")
                {
                    // Highlighted pairing: TertiaryGold as the theme colour and the Open colour
                    // behind the count.
                    srList.Add(new SRList
                    {
                        SR = 1,
                        SRStatus = "Open",
                        Count = AppSetting.OpenSRCount,
                        SrIcon = "dash_open.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGold"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Open"]
                    });
                }
                else if (!string.IsNullOrEmpty(SRNUMBER))
                {
                    // When an SR number is given but its status is not Open, the Open tile gets
                    // the plain, swapped pairing, and ObjSRStatus is not consulted for this tile.
                    srList.Add(new SRList
                    {
                        SR = 1,
                        SRStatus = "Open",
                        Count = AppSetting.OpenSRCount,
                        SrIcon = "dash_open.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Open"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGold"]
                    });
                }
                else if (ObjSRStatus == "Open")
                {
                    // With no SR number, ObjSRStatus decides whether the Open tile is highlighted.
                    srList.Add(new SRList
                    {
                        SR = 1,
                        SRStatus = "Open",
                        Count = AppSetting.OpenSRCount,
                        SrIcon = "dash_open.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGold"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Open"]
                    });
                }
                else
                {
                    srList.Add(new SRList
                    {
                        SR = 1,
                        SRStatus = "Open",
                        Count = AppSetting.OpenSRCount,
                        SrIcon = "dash_open.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Open"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGold"]
                    });
                }

                // Add "Assigned" status if it matches
                if (statusTitle == "Assigned")
                {
                    // The tiles from Assigned onward check statusTitle first and then ObjSRStatus,
                    // even when an SR number is set. A tile is highlighted if either of the two
                    // matches.
                    srList.Add(new SRList
                    {
                        SR = 2,
                        SRStatus = "Assigned",
                        Count = AppSetting.AssignedSRCount,
                        SrIcon = "dash_assigned.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightBlue"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Assigned"]
                    });
                }
                else if (ObjSRStatus == "Assigned")
                {
                    srList.Add(new SRList
                    {
                        SR = 2,
                        SRStatus = "Assigned",
                        Count = AppSetting.AssignedSRCount,
                        SrIcon = "dash_assigned.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightBlue"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Assigned"]
                    });
                }
                else
                {
                    srList.Add(new SRList
                    {
                        SR = 2,
                        SRStatus = "Assigned",
                        Count = AppSetting.AssignedSRCount,
                        SrIcon = "dash_assigned.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Assigned"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightBlue"]
                    });
                }

                // Add "Rectified" status if it matches
                if (statusTitle == "Rectified" || statusTitle == "FieldRectified")
                {
                    // Both "Rectified" and "FieldRectified" highlight this tile, but the tile's
                    // own SRStatus is always "Rectified".
                    srList.Add(new SRList
                    {
                        SR = 3,
                        SRStatus = "Rectified",
                        Count = AppSetting.RectifiedSRCount,
                        SrIcon = "dash_rectified.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGreen"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Rectified"]
                    });
                }
                else if (ObjSRStatus == "Rectified" || ObjSRStatus == "FieldRectified")
                {
                    srList.Add(new SRList
                    {
                        SR = 3,
                        SRStatus = "Rectified",
                        Count = AppSetting.RectifiedSRCount,
                        SrIcon = "dash_rectified.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGreen"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Rectified"]
                    });
                }
                else
                {
                    srList.Add(new SRList
                    {
                        SR = 3,
                        SRStatus = "Rectified",
                        Count = AppSetting.RectifiedSRCount,
                        SrIcon = "dash_rectified.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Rectified"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGreen"]
                    });
                }

                // Add "Closed" status if it matches
                if (statusTitle == "Closed")
                {
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Closed",
                        Count = AppSetting.ClosedSRCount,
                        SrIcon = "dash_closed.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryPurple"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Closed"]
                    });
                }
                else if (ObjSRStatus == "Closed")
                {
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Closed",
                        Count = AppSetting.ClosedSRCount,
                        SrIcon = "dash_closed.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryPurple"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Closed"]
                    });
                }
                else
                {
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Closed",
                        Count = AppSetting.ClosedSRCount,
                        SrIcon = "dash_closed.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Closed"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryPurple"]
                    });
                }

                // Add "Rejected" status if it matches
                if (statusTitle == "Rejected")
                {
                    // Same three-way choice as the other tiles, using the TertiaryOrange and
                    // Rejected colour pair.
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Rejected",
                        Count = AppSetting.RejectedSRCount,
                        SrIcon = "dash_rejected.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryOrange"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Rejected"]
                    });
                }
                else if (ObjSRStatus == "Rejected")
                {
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Rejected",
                        Count = AppSetting.RejectedSRCount,
                        SrIcon = "dash_rejected.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["TertiaryOrange"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["Rejected"]
                    });
                }
                else
                {
                    srList.Add(new SRList
                    {
                        SR = 4,
                        SRStatus = "Rejected",
                        Count = AppSetting.RejectedSRCount,
                        SrIcon = "dash_rejected.png",
                        ThemeColor = (Color)App.ResourceDictionary["Colors"]["Rejected"],
                        CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryOrange"]
                    });
                }

                // Assign the list to the collection view
                collectionView.ItemsSource = srList;


                // Find the item to scroll to
                var itemToScrollTo = new SRList();
                // Keeps the last tile whose SRStatus equals AppSetting.StatusTitle. If no tile
                // matches, itemToScrollTo stays the empty SRList created just above rather than
                // null.
                foreach (var item in srList)
                {
                    // The comparison is exact, so a StatusTitle of "FieldRectified" matches no
                    // tile, since the Rectified tile's status is "Rectified".
                    if (AppSetting.StatusTitle == item.SRStatus)
                    {
                        itemToScrollTo = item;
                    }
                }

                // If there is a valid item to scroll to
                if (itemToScrollTo != null)
                {
                    // Use the ScrollToPosition to dynamically scroll to the item
                    collectionView.ScrollTo(itemToScrollTo.SR, -1, ScrollToPosition.MakeVisible, true);
                }

                // The busy flag is cleared here on success and in the catch on failure, because
                // there is no finally block in this method.
                IsBusy = false;

            }
            catch (Exception ex)
            {
                // Failures are reported through App Center crash tracking and swallowed, so the
                // view keeps whatever ItemsSource was assigned before the failure, which may be
                // null.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
            }

        }

    }

}
