/*
 * Sorts service requests for a MAUI page into five status buckets (open, assigned, rectified,
 * closed, rejected) and keeps the view state the page binds to. The constructor wires the action
 * commands, takes the shared web map from WebMapModel.OnlineWebmap, keeps references to page
 * controls, records the deep-link SR number and status (status defaults to "Open"), then calls
 * InitializeServiceRequests. BindData takes a list of features and writes each one's distance from
 * the current position. It then filters the list by status, and for the assigned and rejected
 * buckets also by technician. It sorts each bucket by Title and publishes each as a new
 * ObservableCollection.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System.Linq;
using FieldSeekerMAUI.ViewModels;
using CommunityToolkit.Maui.Core.Extensions;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : BaseViewModel
    {

        #region Private Variable
        /// <summary>
        /// Set to WebMapModel.OnlineWebmap at construction; the parameterless constructor leaves it
        /// null.
        /// </summary>
        private Map MainMap;
        /// <summary>
        /// When true, BindData widens the assigned and rejected buckets beyond the logged-in
        /// technician to the technicians they supervise, or to every technician if they supervise
        /// none.
        /// </summary>
        public bool isAllShowRequest = false;
        /// <summary>
        /// Control references supplied by the page through the constructor; they stay null when the
        /// parameterless constructor is used.
        /// </summary>
        private StackLayout OpenSRStack;
        public CollectionView SrTitleCollectionView;
        public CollectionView ListCollectionView;
        public List<string> ObjectIDSList;
        public Label lblTotalCountValue;
        private bool isAscending = false;
        public bool isFilterApplied = false;
        public bool isGroupingApplied = false;
        private bool controlFrameVisibility = true;
        /// <summary>
        /// Starts empty, but the constructor can store null here when no SR number is passed;
        /// BindData treats null and empty alike.
        /// </summary>
        private string _SRNUMBER = string.Empty;
        private string _ObjSRStatus = string.Empty;
        private bool imgFilterReset = false;
        private bool isBusy = false;
        private bool groupingEnable = false;

        public string TComments = string.Empty;
        /// <summary>
        /// Raises OnPropertyChanged on every set, even when the new image equals the current one.
        /// </summary>
        public ImageSource SortingImage
        {
            get { return _SortingImage; }
            set
            {
                _SortingImage = value;
                OnPropertyChanged(nameof(SortingImage));
            }
        }
        private List<FeatureAttributesHelper> ObjServiceRequestDataList = new List<FeatureAttributesHelper>();
        public List<FeatureAttributesHelper> AssignedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> OpenSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> RectifiedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> ClosedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> RejectedSRDataList = new List<FeatureAttributesHelper>(); // related to Posse Rejection Code

        /// <summary>
        /// Assigned from a string, which MAUI's implicit conversion turns into a file-based
        /// ImageSource.
        /// </summary>
        public ImageSource _SortingImage = "asending.png";

        /// <summary>
        /// Backs the read-only SRLists property, so callers share this instance rather than a copy.
        /// </summary>
        public ObservableCollection<SRList> srList = new ObservableCollection<SRList>();
        public List<FeatureAttributesHelper> filteredList = new List<FeatureAttributesHelper>();
        public ObservableCollection<FeatureAttributesHelper> filteredObservableCollection = new ObservableCollection<FeatureAttributesHelper>();
        #endregion
        #region Public Properties
        /// <summary>
        /// BindData replaces this with a new collection on each successful run instead of editing
        /// it in place; the auto-property raises no OnPropertyChanged of its own.
        /// </summary>
        public ObservableCollection<FeatureAttributesHelper>? FeatureAttributesOpenRequests
        {
            get; set;
        }
        public ObservableCollection<FeatureAttributesHelper>? FeatureAttributesAssignedRequests
        {
            get; set;
        }
        public ObservableCollection<FeatureAttributesHelper>? FeatureAttributesRectifiedRequests
        {
            get; set;
        }
        public ObservableCollection<FeatureAttributesHelper>? FeatureAttributesClosedRequests
        {
            get; set;
        }
        public ObservableCollection<FeatureAttributesHelper>? FeatureAttributesRejectedRequests
        {
            get; set;
        }
        /// <summary>
        /// The constructor assigns Accept, Reject, Rectify, Unassign and Reassign.
        /// </summary>
        public ICommand AcceptCommand { get; private set; }
        public ICommand RejectCommand { get; private set; }
        public ICommand RectifyCommand { get; private set; }
        public ICommand UnassignCommand { get; private set; }
        public ICommand ReassignCommand { get; private set; }
        public ICommand ProfileCommand { get; private set; }


        // Public property to access the collection //master list - open,assigned,ritfied,closed & rejected
        public ObservableCollection<SRList> SRLists => srList;

        /// <summary>
        /// Starts true, so the control frame is visible until something sets it false.
        /// </summary>
        public bool ControlFrameVisibility
        {
            get
            {
                return controlFrameVisibility;
            }
            set
            {
                controlFrameVisibility = value;
                OnPropertyChanged(nameof(ControlFrameVisibility));
            }

        }

        public bool ImgFilterReset
        {
            get
            {
                return imgFilterReset;
            }
            set
            {
                imgFilterReset = value;
                OnPropertyChanged(nameof(ImgFilterReset));
            }
        }
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool GroupingEnable
        {
            get
            {
                return groupingEnable;
            }
            set
            {
                groupingEnable = value;
                OnPropertyChanged(nameof(GroupingEnable));
            }
        }

        private string _titleLableContent;
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        private bool _isIconVisible;
        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                // Unlike ControlFrameVisibility and IsBusy, this setter skips notification when
                // the value is unchanged.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }
        private bool _IsActionButtonVisible;
        public bool IsActionButtonVisible
        {
            get { return _IsActionButtonVisible; }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        // for deeplinking get SrNumber
        public string SRNUMBER
        {
            get { return _SRNUMBER; }
            set
            {
                // Plain string inequality, so setting null over an empty string still counts as a
                // change and notifies.
                if (_SRNUMBER != value)
                {
                    _SRNUMBER = value;
                    OnPropertyChanged(nameof(SRNUMBER));
                }
            }
        }

        // for deeplinking get SR Status
        public string ObjSRStatus
        {
            get { return _ObjSRStatus; }
            set
            {
                if (_ObjSRStatus != value)
                {
                    _ObjSRStatus = value;
                    OnPropertyChanged(nameof(ObjSRStatus));
                }
            }
        }
        #endregion
        /// <summary>
        /// srnumber and objStatus carry deep-link values; both are optional and default to null.
        /// </summary>
        public ServiceRequestPageViewModel(CollectionView SRCollectionView, StackLayout OpenSRListStack, CollectionView ListFeatureCollection,
            Label lblTotalCountValue, string srnumber = null, string objStatus = null)
        {

            // Each handler is wrapped in a parameterless lambda, so any CommandParameter given by
            // the view is not passed to it.
            AcceptCommand = new Command(() => OnAcceptRequest());
            RejectCommand = new Command(() => OnRejectRequest());
            RectifyCommand = new Command(() => OnRectifyRequest());
            UnassignCommand = new Command(() => OnUnAssignRequest());
            ReassignCommand = new Command(() => OnReAssignRequest());

            MainMap = null;
            MainMap = WebMapModel.OnlineWebmap;
            OpenSRStack = OpenSRListStack;
            SrTitleCollectionView = SRCollectionView;
            ListCollectionView = ListFeatureCollection;
            this.lblTotalCountValue = lblTotalCountValue;
            // Stored as given, null included; BindData checks it with IsNullOrEmpty.
            this.SRNUMBER = srnumber;
            // A null or empty status falls back to "Open", so ObjSRStatus always has a value after
            // this constructor.
            if (!string.IsNullOrEmpty(objStatus))
            {
                this.ObjSRStatus = objStatus;
            }
            else
            {
                this.ObjSRStatus = "Open";
            }
            
            // Initializing ServiceRequest Data.
            InitializeServiceRequests(SRCollectionView);


        }

        /// <summary>
        /// Leaves the commands, map and control references null and the deep-link strings empty.
        /// </summary>
        public ServiceRequestPageViewModel()
        {

        }

        /// <summary>
        /// Works synchronously and returns an already completed Task. showCrew is not read here. On
        /// null input nothing is changed. Any exception is reported and swallowed, so the bucket
        /// properties may keep the values from an earlier call.
        /// </summary>
        internal Task BindData(List<FeatureAttributesHelper> ObjSRDataList, bool showCrew = false)
        {
            try
            {

                if (ObjSRDataList != null)
                {
                    foreach (var item in ObjSRDataList)
                    {
                        // Features without geometry keep whatever Distance and DistanceMiles they
                        // already had.
                        if (item.FeatureGeometry != null)
                        {
                            // The device position is built in the feature's own spatial reference,
                            // from Common.CurrentXLat as X and Common.CurrentYLon as Y.
                            var mapPoint = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, item.FeatureGeometry.SpatialReference);

                            // The setting is compared case-insensitively to "us"; that gives
                            // miles, and any other value gives kilometers. The distance is
                            // measured to the centre of the feature's extent. For example, a
                            // distance of 1.23456 is shown as "1.235 mi".
                            if (AppSetting.MeasureMentType.ToString().ToLower() == "us")
                            {
                                item.Distance = GeometryEngine.DistanceGeodetic(mapPoint,
                                              item.FeatureGeometry.Extent.GetCenter(), Esri.ArcGISRuntime.Geometry.LinearUnits.Miles, AngularUnits.Degrees, GeodeticCurveType.Geodesic).Distance;
                                item.DistanceMiles = string.Format("{0:0.000} mi", item.Distance);

                            }
                            else
                            {
                                item.Distance = GeometryEngine.DistanceGeodetic(mapPoint,
                                               item.FeatureGeometry.Extent.GetCenter(), Esri.ArcGISRuntime.Geometry.LinearUnits.Kilometers, AngularUnits.Degrees, GeodeticCurveType.Geodesic).Distance;
                                item.DistanceMiles = string.Format("{0:0.000} km", item.Distance);

                            }

                        }
                    }

                    // Statuses are matched by lowercasing both STATUS and the enum name, so "OPEN"
                    // and "open" both land in the open bucket. An item whose STATUS is null makes
                    // ToLower throw, which ends the method in the catch block.
                    var filteredOpenData = ObjSRDataList?.Where(x =>
                                     x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Open.ToString().ToLower()
                                     )?.ToList();
                    var filteredClosedData = ObjSRDataList?.Where(x =>
                                     x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Closed.ToString().ToLower()
                                     )?.ToList();

                    List<FeatureAttributesHelper> filteredAssignedData;
                    List<FeatureAttributesHelper> filteredRejectedData;

                    #region All Requests - SR list 9
                    // ALL SHOW REQUEST
                    if (isAllShowRequest)
                    {
                        // Collects the non-empty names of technicians whose SUPERVISOR is the
                        // logged-in FieldTech; an empty result means the user supervises no one.
                        List<string> listOfTech = new List<string>();
                        foreach (var item in Technician.TechnicianList.Where(x => x.SUPERVISOR == AppSetting.FieldTech).ToList())
                        {
                            if (!string.IsNullOrEmpty(item.NAME))
                            {
                                listOfTech.Add(item.NAME);
                            }
                        }
                        if (listOfTech.Count > 0)
                        {
                            // The assigned bucket takes both ACCEPTED and Assigned statuses, when
                            // the assigned technician is the user or one of the supervised names.
                            filteredAssignedData = ObjSRDataList?.Where(x =>
                                     (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower()
                                     || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower()) && ((string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech || listOfTech.Contains((string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech]))
                                     )?.ToList();
                            filteredRejectedData = ObjSRDataList?.Where(x =>
                                 x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower() && ((string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech || listOfTech.Contains((string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech])))?.ToList();

                        }
                        else
                        {
                            // With no supervised technicians, every ACCEPTED, Assigned and
                            // Rejected request is included, whoever it is assigned to.
                            filteredAssignedData = ObjSRDataList?.Where(x =>
                                (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower()
                                || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower())
                                )?.ToList();
                            filteredRejectedData = ObjSRDataList?.Where(x =>
                                 x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()
                                 )?.ToList();

                        }
                    }
                    #endregion
                    #region Assigned Request
                    else // Login technician
                    {
                        // Without a deep-link SR number, only requests assigned to the logged-in
                        // FieldTech are kept.
                        if (string.IsNullOrEmpty(SRNUMBER))
                        {
                            filteredAssignedData = ObjSRDataList?.Where(x =>
                                  (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower()
                                  || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower())
                                  && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech
                                  )?.ToList();
                            filteredRejectedData = ObjSRDataList?.Where(x =>
                                                  x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()
                                                  && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech
                                                  )?.ToList();
                        }

                        else
                        {
                            // With a deep-link SR number, the assigned bucket takes only the
                            // Assigned status, not ACCEPTED, and neither bucket checks the
                            // technician.
                            filteredAssignedData = ObjSRDataList?.Where(x =>
                                  (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower())
                                  )?.ToList();
                            filteredRejectedData = ObjSRDataList?.Where(x =>
                                                  x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()
                                                  )?.ToList();
                        }
                    }
                    #endregion

                    // Rectified requests are never filtered by technician, in either mode.
                    var filteredRectifiedData = ObjSRDataList?.Where(x =>
                               x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.FieldRectified.ToString().ToLower()
                               )?.ToList();

                    // Sorting data by title in ascending order using linq
                    filteredOpenData = filteredOpenData.OrderBy(x => x.Title).ToList();
                    // ObjSRDataList is non-null inside this branch, so the null-conditional
                    // queries above always return lists and these OrderBy calls never get null.
                    filteredAssignedData = filteredAssignedData.OrderBy(x => x.Title).ToList();
                    filteredRectifiedData = filteredRectifiedData.OrderBy(x => x.Title).ToList();
                    filteredRejectedData = filteredRejectedData.OrderBy(x => x.Title).ToList();
                    filteredClosedData = filteredClosedData.OrderBy(x => x.Title).ToList();


                    // Every bucket gets a new ObservableCollection, so views bound to the old
                    // instances do not see these items.
                    FeatureAttributesOpenRequests = new ObservableCollection<FeatureAttributesHelper>(filteredOpenData);
                    FeatureAttributesAssignedRequests = new ObservableCollection<FeatureAttributesHelper>(filteredAssignedData);
                    FeatureAttributesRectifiedRequests = new ObservableCollection<FeatureAttributesHelper>(filteredRectifiedData);
                    FeatureAttributesRejectedRequests = new ObservableCollection<FeatureAttributesHelper>(filteredRejectedData);
                    FeatureAttributesClosedRequests = new ObservableCollection<FeatureAttributesHelper>(filteredClosedData);
                }
            }
            catch (Exception r)
            {
                // The exception is reported to App Center and not rethrown. Buckets assigned
                // before the failure keep their new values, and the later ones keep their old
                // values.
                Crashes.TrackError(r);
            }

            // All work has already finished on the calling thread; awaiting this only satisfies
            // callers that expect a Task.
            return Task.CompletedTask;
        }
    }
}
