/*
 * Narrows a set of service request records to those whose chosen attribute matches a selected
 * option, then shows the result in a list view along with its count. FilterRequests uses the
 * filterType text to pick one of six attributes. It then works in one of two modes set by the
 * shared ImgFilterReset flag. On the first filter it appends matches from the incoming collection
 * to the shared filteredList; on later filters it narrows filteredList into a temporary list and
 * leaves filteredList unchanged. Exceptions thrown while matching are caught and logged, and the
 * display stays as it was.
 */
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.ViewModels;
using System.Collections.ObjectModel;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The incoming collection is read only in first-filter mode, when ImgFilterReset is false.
        /// In narrowing mode it is ignored and filteredList is the only source, so the caller's
        /// collection matters only for the first call.
        /// </summary>
        private void FilterRequests(string title, string filterType, string filterOption,  ObservableCollection<FeatureAttributesHelper> featureAttributesHelpers)
        { 
            // The catch below mainly absorbs a FormatException from the date branches, where
            // record or option text cannot be parsed as a date.
            try
            {
                // filterType is compared as exact, case-sensitive text. A value matching none of
                // the six branches changes neither the view nor the label, but it still reaches
                // the flag update at the end.
                if (filterType == "Zone")
                {
                    // In narrowing mode filteredList is never reassigned, so every later filter
                    // starts from the first filter's result. For example, Zone A leaves 10 items
                    // and Priority High then shows 4 of them. A following Next Action filter picks
                    // from the same 10, not from those 4.
                    if (ImgFilterReset)
                    {
                        List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                        // String == is an ordinal comparison, so case and spacing must match
                        // exactly, and a record with a null ZONE never matches a non-null option.
                        featureAttributesHelpers1.AddRange(filteredList.Where(x => x.ZONE == filterOption).ToList());
                        // The view is detached from its old source before the freshly built
                        // collection is bound, so it rebinds to the new items instead of keeping
                        // the old collection.
                        ListCollectionView.ItemsSource = null;
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        // When nothing matches, Count is 0 and the label shows "0".
                        lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                    }
                    else
                    {
                        // AddRange appends to whatever filteredList already holds instead of
                        // replacing it, and the items displayed below are all of filteredList,
                        // including any earlier contents.
                        filteredList.AddRange(featureAttributesHelpers.Where(x => x.ZONE == filterOption).ToList());
                        ListCollectionView.ItemsSource = null;
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        // The ObservableCollection constructor copies the elements, so later
                        // changes to filteredList do not show in the view until a new collection
                        // is bound.
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        lblTotalCountValue.Text = filteredList?.Count.ToString();
                    }
                }
                else if (filterType == "Priority Type")
                {
                    if (ImgFilterReset)
                    {
                        List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                        // Like the Zone branch, the Priority Type and Next Action branches
                        // narrow filteredList rather than the full incoming collection.
                        featureAttributesHelpers1.AddRange(filteredList.Where(x => x.Priority == filterOption).ToList());
                        // Here the new collection is built before the view is detached, the
                        // reverse of the Zone branch; the items and count displayed come out the
                        // same.
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                        ListCollectionView.ItemsSource = null;
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                    }
                    else
                    {
                        // Same first-filter behaviour as the Zone branch: matches are appended to
                        // filteredList and all of filteredList is displayed.
                        filteredList.AddRange(featureAttributesHelpers.Where(x => x.Priority == filterOption).ToList());
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                        ListCollectionView.ItemsSource = null;
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        lblTotalCountValue.Text = filteredList?.Count.ToString();
                    }
                }
                else if (filterType == "Next Action")
                {
                    {
                        // The same two modes apply here, matching on NEXTACTION by exact text.
                        if (ImgFilterReset)
                        {
                            List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                            featureAttributesHelpers1.AddRange(filteredList.Where(x => x.NEXTACTION == filterOption).ToList());
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                            ListCollectionView.ItemsSource = null;
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                        }
                        else
                        {
                            filteredList.AddRange(featureAttributesHelpers.Where(x => x.NEXTACTION == filterOption).ToList());
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                            ListCollectionView.ItemsSource = null;
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = filteredList?.Count.ToString();
                        }
                    }
                } else if (filterType == "Request Target Type")
                {
                    if (ImgFilterReset)
                    {
                        List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                        // Matches on ReqTarget by exact text, with the same narrowing rule as the
                        // other branches.
                        featureAttributesHelpers1.AddRange(filteredList.Where(x => x.ReqTarget == filterOption).ToList());
                        ListCollectionView.ItemsSource = null;
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                    }
                    else
                    {
                        filteredList.AddRange(featureAttributesHelpers.Where(x => x.ReqTarget == filterOption).ToList());
                        ListCollectionView.ItemsSource = null;
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                        filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                        ListCollectionView.ItemsSource = filteredObservableCollection;
                        lblTotalCountValue.Text = filteredList?.Count.ToString();
                    }
                }
                else if (filterType == "Request Date")
                {
                    {
                        if (ImgFilterReset)
                        {
                            List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                            // Records with a null RecDateTime are skipped. Both texts are parsed
                            // and only the .Date parts are compared, so any time on the option's
                            // calendar day matches: a record stamped in the afternoon matches an
                            // option holding midnight of that day. filterOption is parsed once per
                            // non-null record, so an empty filteredList never parses it. An
                            // unparseable value throws during ToList, before ItemsSource is
                            // cleared, which leaves the view and label as they were.
                            featureAttributesHelpers1.AddRange(filteredList.Where(x => x.RecDateTime != null && DateTime.Parse(x.RecDateTime).Date == DateTime.Parse(filterOption).Date).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                        }
                        else
                        {
                            // In this mode a parse failure is thrown inside ToList before AddRange
                            // runs, so filteredList receives none of the matches from that call.
                            filteredList.AddRange(featureAttributesHelpers.Where(x => x.RecDateTime != null && DateTime.Parse(x.RecDateTime).Date == DateTime.Parse(filterOption).Date).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = filteredList?.Count.ToString();
                        }
                    }
                }
                else if (filterType == "Due Date")
                {
                    {
                        if (ImgFilterReset)
                        {
                            List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                            // Same date rules as Request Date, applied to DUEDATE: null is
                            // skipped, time of day is ignored, and bad text throws before the view
                            // changes.
                            featureAttributesHelpers1.AddRange(filteredList.Where(x => x.DUEDATE != null && DateTime.Parse(x.DUEDATE).Date == DateTime.Parse(filterOption).Date).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                        }
                        else
                        {
                            filteredList.AddRange(featureAttributesHelpers.Where(x => x.DUEDATE != null && DateTime.Parse(x.DUEDATE).Date == DateTime.Parse(filterOption).Date).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = filteredList?.Count.ToString();
                        }
                    }
                }
                else if (filterType == "Assigned To")
                {
                    {
                        if (ImgFilterReset)
                        {
                            List<FeatureAttributesHelper> featureAttributesHelpers1 = new List<FeatureAttributesHelper>();
                            // AssignedTech must equal filterOption exactly; records with no
                            // assigned value never match a non-null option.
                            featureAttributesHelpers1.AddRange(filteredList.Where(x => x.AssignedTech == filterOption).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(featureAttributesHelpers1);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = featureAttributesHelpers1?.Count.ToString();
                        }
                        else
                        {
                            filteredList.AddRange(featureAttributesHelpers.Where(x => x.AssignedTech == filterOption).ToList());
                            ListCollectionView.ItemsSource = null;
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
                            filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>(filteredList);
                            ListCollectionView.ItemsSource = filteredObservableCollection;
                            lblTotalCountValue.Text = filteredList?.Count.ToString();
                        }
                    }
                }

                // Any call that gets here switches to narrowing mode, including one with an
                // unrecognised filterType or one whose result was empty. A call that threw skips
                // this step, so the next call still runs in first-filter mode.
                if (!ImgFilterReset)
                {
                    ImgFilterReset = true;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace goes to the console. The user gets no message, and the list
                // and count keep showing whatever was bound before the failure.
                Console.WriteLine(ex.StackTrace);
            }
        }   
    }
}
