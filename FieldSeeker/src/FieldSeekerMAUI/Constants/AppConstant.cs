/*
 * Gathers the app's fixed values into one static class. These include message and label text, keys
 * for settings and page parameters, unit conversion factors, date and time format strings,
 * validation patterns and length limits, map extent and scale numbers, menu option arrays, enums,
 * lookup dictionaries and shared ArcGIS symbols. Each const member is copied into the calling code
 * when that code is compiled, so changing a const value only takes effect in code rebuilt against
 * the new value. The static fields, arrays and dictionaries are single shared objects, built once
 * before any static field is first read and set in the order they appear. There are no methods:
 * other code compares, formats, joins or shows these values.
 */
using CommunityToolkit.Maui.Behaviors;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using System.Drawing;
using Color = System.Drawing.Color;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace FieldSeekerMAUI.Constants;
public static partial class AppConstant
{
    #region Constants
    public const string FireBaseApiKey = "YOUR_FIREBASE_API_KEY";
    public const string FireBaseClientKey = "YOUR_FIREBASE_CLIENT_ID";
    public const string FireBaseBundleId = "YOUR_BUNDLE_ID";//iOS
    public const string FireBaseProjectId = "YOUR_FIREBASE_PROJECT_ID";
    public const string FireBaseGoogleAppID = "YOUR_FIREBASE_APP_ID";//iOS
    public const string FireBaseGcmSenderID = "YOUR_GCM_SENDER_ID";

    /// <summary>
    /// Both endpoint strings repeat BaseNotificationURL's text and extend it. DeleteDeviceToken
    /// ends in a slash, so text appended to it becomes the last path segment of the address.
    /// </summary>
    public const string BaseNotificationURL = "https://notifications.example/api/";
    public const string RegisterDeviceToken = "https://notifications.example/api/notification/register-device";
    public const string DeleteDeviceToken = "https://notifications.example/api/notification/deregister-device/";
    public const string xapikey = "YOUR_NOTIFICATION_API_KEY";

    /// <summary>
    /// FieldSeekerVersion and Version are separate strings with different digit counts ("1.00"
    /// against "1.0"), so a text comparison between them never matches. Build already contains the
    /// word "Build", so prefixing it with BuildString reads "Build #: Build 50".
    /// </summary>
    public const string FieldSeekerVersion="1.00";
    public const string Version = "1.0";
    public const string Build = "Build 50";
    public const string BuildDate = "27 June 2025";
    /// <summary>
    /// Success and Error hold the same text as AlertSuccessTitle and AlertErrorTitle further down.
    /// Info is "Info" without the exclamation mark that AlertInfoTitle carries, so Info and
    /// AlertInfoTitle never compare equal.
    /// </summary>
    public const string Success = "Success";
    public const string Error = "Error";
    public const string Info = "Info";

    /// <summary>
    /// The four numbers form one rectangle in whatever units the map's spatial reference uses.
    /// Worked out from the values, its width (xMax − xMin) is about 3050.90 and its height (yMax −
    /// yMin) about 5426.53. xMin must stay below xMax and yMin below yMax for the pair to form a
    /// valid extent.
    /// </summary>
    public const double xMin = -12211308.778729;
    public const double yMin = 4645116.003309;
    public const double xMax = -12208257.879667;
    public const double yMax = 4650542.535773;
    /// <summary>
    /// MinScale holds the smaller number (80) and MaxScale the larger (20000). Because both are
    /// const ints, code that compares them is fixed to these values when it is compiled.
    /// </summary>
    public const int MinScale = 80;
    public const int MaxScale = 20000;

    /// <summary>
    /// Multiply a length in meters by this factor to get miles. It is the reciprocal of
    /// MILES_TO_METER, so 1609.344 m × 0.00062137119… ≈ 1.0 mile and 5000 m ≈ 3.107 miles.
    /// </summary>
    public const double METERS_TO_MILES = 0.00062137119223733;
    /// <summary>
    /// Multiply miles by this factor to get feet. The factor is slightly under 5280, so 2 miles
    /// gives about 10559.9967 ft. Code that shows whole feet has to round the result.
    /// </summary>
    public const double MILES_TO_FEET = 5279.998366494719;
    /// <summary>
    /// Exact factor from miles to meters: 3 miles × 1609.344 = 4828.032 m.
    /// </summary>
    public const double MILES_TO_METER = 1609.344;
    /// <summary>
    /// Exact factor from feet to meters: 100 ft × 0.3048 = 30.48 m, and 5280 ft × 0.3048 = 1609.344
    /// m, which matches MILES_TO_METER.
    /// </summary>
    public const double Feet_To_Meter = 0.3048;
    /// <summary>
    /// Multiply feet by this factor to get miles. It is about 1/5280, so 2640 ft gives about 0.5
    /// mile.
    /// </summary>
    public const double FEET_TO_MILES = 0.00018939393935722;
    /// <summary>
    /// Multiply square meters by this factor to get square miles: 1,000,000 m² × 3.861006e-07 ≈
    /// 0.3861 sq mi. Multiplying this factor by SQMILES_TO_ACRES (640) gives about 0.00024710,
    /// which agrees with SQMETERSTOACRES.
    /// </summary>
    public const double SQMETRS_TO_SQMILES = 3.861006141829883E-07;
    /// <summary>
    /// Multiply square kilometers by this factor to get acres: 2 km² × 247.10538 ≈ 494.21 acres.
    /// </summary>
    public const double SQKILOMETRS_TO_ACRES = 247.10538146716533;
    /// <summary>
    /// Multiply square meters by this factor to get acres: 4046.86 m² × 0.000247105 ≈ 1.0 acre, and
    /// 10,000 m² ≈ 2.471 acres.
    /// </summary>
    public const double SQMETERSTOACRES = 0.00024710516301527604;
    /// <summary>
    /// Meters to centimeters by a factor of 100: 0.35 m × 100 = 35 cm.
    /// </summary>
    public const double METERS_TO_CENTIMETERS = 100.0;
    /// <summary>
    /// Multiply acres by this factor to get hectares: 10 acres × 0.404686 = 4.04686 ha. Going back
    /// the other way means dividing by the same factor.
    /// </summary>
    public const double ACRS_TO_HACTARES = 0.404686;
    /// <summary>
    /// Square feet in one acre: 0.5 acre × 43560 = 21780 sq ft.
    /// </summary>
    public const double ACRES_TO_SQFEETS = 43560.0;
    /// <summary>
    /// Acres in one square mile: 0.25 sq mi × 640 = 160 acres.
    /// </summary>
    public const double SQMILES_TO_ACRES = 640.0;
    /// <summary>
    /// The unit labels come in several spellings and cases for the same unit. For example, "Feet"
    /// (UnitinFeets) and "ft" (Feet), "acre" and "acres", "Sq. Feet" and "sq ft". Ordinal string
    /// comparison treats each spelling as a different value, so a check must use the exact constant
    /// that produced the text.
    /// </summary>
    public const string UnitinMiles = "Miles";
    public const string UnitinFeets = "Feet";
    public const string UnitinAcres = "Acres";
    public const string UnitInAcreLowerCase = "acre";
    public const string UnitInAcresLowerCase = "acres";
    public const string Unitinhectare = "hectare";
    public const string Unitinhectares = "hectares";
    public const string UnitinSqM = "sq m";
    public const string UnitinSqFeets = "Sq. Feet";
    public const string UnitInSqFtLowerCase = "sq ft";
    /// <summary>
    /// These upper-case names ("LENGTH_FT", "LENGTH_METERS", "WIDTH_FT", "WIDTH_METERS") have
    /// lower-case twins further down (LengthFt, LengthMeter, WidthMeter). There is no lower-case
    /// twin for WIDTH_FT. A case-sensitive lookup finds only the spelling it was given.
    /// </summary>
    public const string UnitInLengthFt = "LENGTH_FT";
    public const string UnitInLengthMeter = "LENGTH_METERS";
    public const string UnitInWidthFtInUppercase = "WIDTH_FT";
    public const string UnitInWidthMeter = "WIDTH_METERS";
    public const string UnitinHa = "ha";
    public const string UnitinKm = "Km";
    public const string UnitinMeters = "Meters";
    public const string UnitinM = "m";
    public const string UnitinLiter = "liter";
    public const string UnitinMilliLiter = "ml";
    public const string UnitinFlOz = "fl oz";
    public const string UnitinGal = "gal";
    public const string LengthFt = "length_ft";
    public const string LengthMeter = "length_meters";
    public const string WidthMeter = "width_meters";
    /// <summary>
    /// The number 25 is also written into the text of LocationNamePlaceHolder. Changing this length
    /// does not change that text, so the two must be edited together.
    /// </summary>
    public const int LocationNameLenth = 25;

    /// <summary>
    /// In these patterns "hh" is a 12-hour clock and "tt" adds the culture's AM/PM text, so
    /// 14:05:09 is written as "02:05:09 PM". DateFormateLstDisplay keeps only the date part. The
    /// hyphens are literal characters, unlike "/" in the formats further down.
    /// </summary>
    public const string DateFormate = "MM-dd-yyyy hh:mm:ss tt";
    public const string DateFormateLstDisplay = "MM-dd-yyyy";
    /// <summary>
    /// A const bool: any branch that tests it is settled when the calling code is compiled, not at
    /// run time.
    /// </summary>
    public const bool Maprotation = false;
    /// <summary>
    /// These values equal int.MaxValue, int.MinValue, short.MaxValue and short.MinValue. Max16Value
    /// and Min16Value are typed int, so comparing them with a short widens the short to int first.
    /// </summary>
    public const int Max32Value = 2147483647;
    public const int Min32Value = -2147483648;
    public const int Max16Value = 32767;
    public const int Min16Value = -32768;
    /// <summary>
    /// Plain interval numbers with no unit stated here. Lower-case key strings with matching names
    /// (tracklog_interval, restrictedinterval, sdtreatinterval, no_spray_distance) appear near the
    /// end of the const list.
    /// </summary>
    public const int Tracklog_Interval = 0;
    public const int SVTreatment_Interval = 0;
    public const int Restricted_Interval = 30;
    public const int SDTreat_Interval = 30;
    /// <summary>
    /// A const int of 500. A config key string with the matching lower-case name,
    /// no_spray_distance, is declared further down.
    /// </summary>
    public const int No_Spray_Distance = 500;
    /// <summary>
    /// Typed short, so the values need no cast where a short is expected. Their numbers equal
    /// Max16Value and Min16Value, which are typed int.
    /// </summary>
    public const short MaxValue = 32767;
    public const short MinValue = -32768;
    public const string NotImplemntedMessage = "This functionality will be implemented in future release.";
    /// <summary>
    /// Each limit appears twice: once as a number (…Length) and once written inside its hint text
    /// (…PlaceHolder). The pairs are 25, 250 three times, 5 and 3. Changing a number does not
    /// rewrite its text.
    /// </summary>
    public const string LocationNamePlaceHolder = "You can enter up to 25 characters.";
    public const int LocationAddressLength = 250;
    public const string LocationAddressPlaceHolder = "You can enter up to 250 characters.";
    public const int LocationAccessDescLength = 250;
    public const string LocationAccessDescPlaceHolder = "You can enter up to 250 characters.";
    public const int LocationCommentsLength = 250;
    public const string LocationCommentscPlaceHolder = "You can enter up to 250 characters.";
    public const int LocationMultiTextLength = 5;
    public const string LocationMultiTextPlaceHolder = "You can enter up to 5 characters.";
    /// <summary>
    /// Both this hint and LocationNumberPlaceHolder promise numeric input. The limits themselves
    /// are the separate constants LocationInspectionalInterValLength (3) and LocationNumberLength
    /// (5).
    /// </summary>
    public const string LocationInspectionalInterValPlaceHolder = "You can enter numeric value up to 3 characters.";
    public const int LocationInspectionalInterValLength = 3;
    public const string LocationNumberPlaceHolder = "Please enter numeric value up to 5 characters.";
    public const int LocationNumberLength = 5;
    /// <summary>
    /// The limit is 5 characters, but unlike the other hints this text does not mention the number.
    /// </summary>
    public const string StromDrainMapAreaPlaceHolder = "Please enter treatment distance for Storm Drain.";
    public const int StromDrainMapAreaLength = 5;
    /// <summary>
    /// Both fragments start and end with spaces and have two spaces before "in". Joining one with a
    /// method-name constant such as DownloadMapString gives " Exception occurred  in  DownloadMap
    /// ".
    /// </summary>
    public const string ExceptionMessage = " Exception occurred  in ";
    public const string ErrorMessage = " Error occurred  in ";
    /// <summary>
    /// One prompt per drawing type: point, line, polygon, or any geometry.
    /// </summary>
    public const string DrawPointMessage = "Please Draw Point.";
    public const string DrawLinetMessage = "Please Draw Line.";
    public const string DrawPolygonMessage = "Please Draw Polygon.";
    public const string DrawGeometryMessage = "Please Draw Geometry.";
    public const string MondatoryDetailsMessage = "Please enter mandatory details.";
    public const string AnonymousCaller = "Caller is anonymous.";
    public const string ValidDetailsMessage = "Please enter valid form details.";
    public const string FloatValidationMessage = "You can enter numeric value (fractional digits are allowed).";
    /// <summary>
    /// UptoValueMessage ends with a space, so appending a count gives "You can enter upto 8".
    /// YouCanEnterUpto, the spelling "up to", has no trailing space, so joining it needs an
    /// explicit separator.
    /// </summary>
    public const string UptoValueMessage = "You can enter upto ";
    /// <summary>
    /// The trailing space lets a value name follow directly, for example "Please Select Filter
    /// Value Zone".
    /// </summary>
    public const string SelectFilterValue = "Please Select Filter Value ";
    public const int QuantityMaxLength = 8;
    public const string FetchingProduct = "Products are being fetched.";
    public const string PerformingTreatment = "Treatment is being added.";
    public const string UpdatingStormDrain = "Storm drain is being updated.";
    /// <summary>
    /// DeviceCulture is a key name, not a culture. DefaultCulture is a real culture name, "en-US",
    /// which the .NET CultureInfo constructor accepts.
    /// </summary>
    public const string DeviceCulture = "DeviceCulture";
    public const string DefaultCulture = "en-US";
    public const string ServiceRejectionTitle = "Reason";
    public const string ServiceRejectionMessage = "Please select reason of rejection";
    public const string PleaseProvideServiceRelatedAction = "Please  provide service related action";
    public const string AttachmentNotSavedSuccessfully = "Attachment not saved successfully!";
    public const string AttachmentSavedSuccessfully = "Attachment saved successfully!";
    public const string NoCameraAvailable = "No camera available.";
    public const string PermissionNotGrantedToPhotos = "Permission not granted to photos.";
    public const string FieldRectifiedServiceRequests = "Field Rectified Service Requests";
    public const string RequestDate = "Request Date";
    public const string RequestTargetType = "Request Target Type";
    public const string PriorityType = "Priority Type";
    public const string SortBy = "Sort By";
    public const string GroupBy = "Group By";
    public const string Zone = "Zone";
    /// <summary>
    /// CLRNON is the only one of these four values written in upper case. The other three are lower
    /// case, so case-sensitive lookups must use each value exactly as written.
    /// </summary>
    public const string CLRNON = "CLRNON";
    public const string CLRFNAME = "clrfname";
    public const string CLRLNAME = "clrlname";
    public const string CLRPHONE1 = "clrphone1";
    public const string DueDate = "Due Date";
    public const string NextAction = "Next Action";
    public const string PleaseEnterSearchResultName = "Please Enter Search Result Name";
    public const string NoRecordFound = "No record found.";
    public const string PleaseEnterOrSelectSearchCriteria = "Please enter/select a search criteria.";
    public const string NoDipsFoundToDelete = "No Dips found to delete";
    public const string NoDipPointsFound = "No Dip points found";
    public const string NoLarvaeFound = "No Larvae Found";
    public const string LarvaeFound = "Larvae Found";
    public const string DryCount = "Dry Count";
    public const string PleaseEnterFogHours = "Please enter fog hours";
    public const string NoULVProductExistInInventory = "No ULV products exist in inventory.Please Contact Administrator.";
    public const string EnteredValueExceedsTheLineLength = "Entered value exceeds the line length.Do you wish to keep the original length";
    public const string NoBarrierSprayRouteFound = "No Barrier Spray Route found";
    public const string NoUlvSprayRouteFound = "No ULV Spray Route found";
    public const string NoNearbyExistingPolygonFound = "No Nearby Existing Polygon found";
    public const string SelectWebmapBeforeGo = "Select webmap before go";
    public const string SelectGroupBeforeGo = "Select group before go";
    /// <summary>
    /// These messages carry leading and trailing spaces. Each has a twin holding identical text
    /// further down, such as VehicleInventoryKey, MapNotFoundKey, PortalItemKey, WebMapNotFoundKey
    /// and ProductInventoryNotFoundKey. Editing one twin leaves the other unchanged.
    /// </summary>
    public const string VehicleInventoryNotAvailable = " Vehicle inventory not available ";
    public const string MapAreaNotFound = " Map area not found ";
    public const string ItemNotFeatureCollection = "Portal item with ID  is not a feature collection";
    public const string WebMapIsNotFound = " WebMap is Not Found ";
    /// <summary>
    /// A file name with its extension. Path.Combine with a folder path yields the full path to that
    /// file.
    /// </summary>
    public const string TextFileWebMap = "WebMapId.txt";
    public const string DownloadedMapAreaNotAvailable = "Downloaded MapArea  not Available";
    public const string ProductInventoryTableNotFound = "ProductInventory Table not found";
    public const string ForWebMapChangesYouNeedToLogout = "For WebMap changes you need to Logout!";
    public const string LogoutNow = "Logout Now";
    public const string LogoutLater = "Logout Later";
    public const string BaseMapsNotFound = "Base Maps not found. Please try again.";
    public const string PleaseSelectProduct = "Please Select a Product";
    public const string PleaseEnterTreatArea = "Please Enter Treat area.";
    public const string SufficientQuantityNotAvailable = "Sufficient Quantity is not Available.";
    public const string EnterValidQuantity = "Please enter valid Quantity.";
    public const string ThereIsNoVehicleAvailable = "There is no vehicle available";
    public const string ThereIsNoProductAvailable = "There is no product available.";
    public const string SufficientQuantityNotAvailableForThisProduct = "Sufficient Quantity is not available for this Product.";
    public const string InCorrectDataFormat = "Data is not in the correct format, Please contact with admin";
    public const string EnterNumericValueUpto8Digits = "Enter numeric value up to 8 digits";
    public const string PleaseFillAllTheDetails = "Please fill all the details";
    public const string PleaseEnterValueBetweenLowAndHighRange = "Please enter the value between low and high range";
    /// <summary>
    /// Saved and not-saved pairs. Both texts end with a period.
    /// </summary>
    public const string RecordActivityDataSaved = "Data saved successfully.";
    public const string RecordActivityDataNotSaved = "Data not saved successfully.";
    public const string ErrorSavingData = " An error occurred  in saving data";
    public const string ApplicationOfflineMessage = "The internet connection appears to be offline.";
    public const string DataLostMessage = "All your input data will be lost. Do you want to continue?";
    /// <summary>
    /// DataSavedSuccesfullyMessage and DataSaved hold identical text. Both cannot be case labels in
    /// one C# switch, because the compiler rejects duplicate constant labels.
    /// </summary>
    public const string DataSavedSuccesfullyMessage = "Feature saved successfully.";
    public const string DataSaved = "Feature saved successfully.";
    public const string DataNotSaved = "Feature not saved successfully.";
    public const string DataUpdated = "Feature updated successfully.";
    public const string DataNotUpdated = "Feature not updated successfully.";
    public const string DataDeleted = "Feature deleted successfully.";
    public const string DataNotDeleted = "Feature not deleted successfully.";
    /// <summary>
    /// Each service-request action has a success text and a "not … successfully" text. The delete
    /// failure text is under the name ServiceNotReqDeleted, with the words in a different order
    /// from the others.
    /// </summary>
    public const string ServiceReqCreated = "Service request created successfully.";
    public const string ServiceReqNotCreated = "Service request not created successfully.";
    public const string ServiceReqUpdated = "Service request updated successfully.";
    public const string ServiceReqNotUpdated = "Service request not updated successfully.";
    public const string ServiceReqDeleted = "Service request deleted successfully.";
    public const string ServiceNotReqDeleted = "Service request not deleted successfully.";
    /// <summary>
    /// Yes/no prompt texts. The button captions are separate constants below, such as ConfirmYes,
    /// ConfirmNo, ConfirmDelete and ConfirmCancel.
    /// </summary>
    public const string DeleteMessage = "Are you sure you want to delete feature?";
    public const string DeleteMapMessage = "Are you sure you want to delete Offline Map?";
    public const string LogoutMessage = "Are you sure you wish to logout?";
    public const string AlreadyLogoutMessage = "You are already logged out!";
    public const string TimeFilterMessage = "Are you sure you want to clear filter?";
    public const string FeaturesInformation = "Please fill all attributes";
    public const string QAMosquitoBreesdingValidationMessage = "Acres Breeding can't be more or equal to the Total Acres";
    public const string QALarvaeCountSumittedMessage = "Larva Count data submitted";
    public const string QAProductObservationSumittedMessage = "Product Observation data submitted";
    public const string InspectionSampleDetailsSumittedMessage = "Sample data submitted";
    public const string TreatmentSumittedMessage = "Treatment data submitted";
    public const string ValueShouldBeBetween = "Value should be between";
    public const string AlertAttachmentNotFound = "Attachment not found!";
    public const string AttachmentNotFoundMessage = "No attachment available for this location";
    /// <summary>
    /// AlertTitle "Alert!" has the same text as Alert further down. AlertErrorTitle and
    /// AlertSuccessTitle equal Error and Success.
    /// </summary>
    public const string AlertErrorTitle = "Error";
    public const string AlertSuccessTitle = "Success";
    public const string AlertWarningTitle = "Warning!";
    public const string AlertTitle = "Alert!";
    public const string AlertInfoTitle = "Info!";
    /// <summary>
    /// ConfirmOK's text is "Continue", not "OK". AlertOk is "OK" and Ok is "Ok"; those two differ
    /// only in case, so an ordinal comparison tells them apart. CancelButton also holds "Cancel",
    /// the same text as ConfirmCancel.
    /// </summary>
    public const string ConfirmOK = "Continue";
    public const string ConfirmCancel = "Cancel";
    public const string AlertOk = "OK";
    public const string Confimation = "Confirmation";
    public const string ConfirmDelete = "Delete";
    public const string ConfirmYes = "Yes";
    public const string ConfirmNo = "No";
    public const string NoDataSelected = "No data selected";
    public const string WrongFileTypeChosen = "Wrong File Type is Selected";
    /// <summary>
    /// Two mirrored questions: one clears the area and recalculates it from quantity and rate, the
    /// other clears the quantity and recalculates it from area and rate.
    /// </summary>
    public const string CLearAreaMessage = "Do you want to clear Area Treated and calculate based on a quantity and Application Rate?";
    public const string CLearQuantityMessage = "Do you want to clear quantity and calculate based on an Area Treated and Application Rate?";
    public const string LocationWarningMessage = "Location will be created without Zone/Map Area";
    public const string DeletePermissionMessage = "You are not allowed to delete this feature";
    public const string EditPermissionMessage = "You are not allowed to edit this feature";
    public const string TreatmentContinueMessage = "Would you like to record a treatment?";
    public const string PTANotFoundMessage = "No nearby polygons found.";
    public const string LandingCountNotFoundMessage = "No landing count location found.";
    public const string TrapLocationNotFoundMessage = "No trap location found.";
    public const string SampleLocationNotFoundMessage = "No sample location found.";
    public const string SiteVisitLocationNotFoundMessage = "Sites not found.";
    public const string OperationNotAllowedMessage = "Operation not supported in conjunction with Group By. Please filter/sort the list first and then apply Group by operation.";
    public const string MissingConfiguration = "Missing configuration details, please recreate the offline area in FieldSeeker Office and download it again";
    public const string SRClosedConfirmMessage = "Are you sure you want to close?";
    public const string SRRectifyConfirmMessage = "Would you like to rectify the request?";
    /// <summary>
    /// Result texts for each service-request action. Each success text has a matching "Not" failure
    /// text in the next block.
    /// </summary>
    public const string SRClosedMessage = "Request Closed Successfully";
    public const string SRActionUpdatedMessage = "Request Action Updated Successfully";
    public const string SRAcceptedMessage = "Request Accepted Successfully";
    public const string SRRejectedMessage = "Request Rejected Successfully";
    public const string SRRectifiedMessage = "Request Rectified Successfully";
    public const string SRNotClosedMessage = "Request Not Closed Successfully";
    public const string SRNotActionUpdatedMessage = "Request Action Not Updated Successfully";
    public const string SRNotAcceptedMessage = "Request Not Accepted Successfully";
    public const string SRNotRejectedMessage = "Request Not Rejected Successfully";
    public const string SRNotRectifiedMessage = "Request Not Rectified Successfully";
    public const string ProductNotSelectedMessage = "Please select a product";
    /// <summary>
    /// A composite format with three slots, {0}, {1} and {2}. string.Format needs at least three
    /// arguments for it and throws FormatException with fewer. {0} and {2} both name the selected
    /// truck, so the same value is passed twice.
    /// </summary>
    public const string VehicleNotAssignedMessage = "You selected truck {0}, but FieldSeeker shows truck {1} is assigned to you. Press Continue if you intentionally selected truck {2}. Press Cancel if you need to select a different vehicle.";
    public const string UserNotAuthorizeMessage = "You are not authorize to delete this feature";
    public const string FeatureNotTodayMessage = "Feature is not created today";
    public const string FieldScoutingWithoutNearByLocationMessage = "Are sure want to save without near by location?";
    public const string PopupConfigurationNotEnable = "Popup configurations are not enable for this layer";
    public const string RequiredFieldNotVisible = "Some required fields are not displayed!";
    /// <summary>
    /// Both texts start with a space so a layer name can go directly in front: "TrapData" +
    /// FeatureLayerNotExist gives "TrapData feature layer doesn't exist".
    /// </summary>
    public const string FeatureLayerNotExist = " feature layer doesn't exist";
    public const string FeatureLayerNotHaveEditableAttributes = " feature layer doesn't have any editable attributes";
    public const string FieldScoutingNoLocationNearByMessage = "No location nearby, do you want to Finish and return to the main map (your field scouting data will be saved but site visit(s) will not be recorded)?";
    public const string MandatoryFieldMessage = "Some of mandatory fields are not there in attributes form, please contact administrator.";
    public const string NoProductMessageforStormDrains = "There are no products to use for treating storm drains.";
    public const string NoProductForStormDrains = "There are no storm drain products in on-truck inventory.";
    /// <summary>
    /// RestrictedAreaMessage ends in a space so a distance can follow it. RestrictedArea ends in ":
    /// " so a name can follow it.
    /// </summary>
    public const string RestrictedAreaMessage = "Restricted area within ";
    public const string RestrictedArea = "Restricted Area: ";
    public const string SelectSymbology = "Select Symbology";
    /// <summary>
    /// Relationship names, one for each location layer and for service requests. Their QA
    /// counterparts are declared further down, for example PointLocationQAInspectionRelate.
    /// </summary>
    public const string PointLocationInspectionRelate = "PointLocationInspectionRelate";
    public const string LineLocationInspectionRelate = "LineLocationInspectionRelate";
    public const string PolygonLocationInspectionRelate = "PolygonLocationInspectionRelate";
    public const string ServiceRequestInspectionRelate = "ServiceRequestInspectionRelate";
    /// <summary>
    /// Frame keys and two upper-case names, TREATMENTHOURS and QTYUNIT. QTYUNIT has a lower-case
    /// twin, QtyUnitInLowerCase.
    /// </summary>
    public const string Frame = "Frame";
    public const string ApplyFrame = "ApplyFrame";
    public const string TreatmentFrame = "TreatmentFrame";
    public const string TREATMENTHOURS = "TREATMENTHOURS";
    public const string QTYUNIT = "QTYUNIT";
    public const string SRFilter = "SRFilter";
    public const string ActivitiesAndTime = "Activities and times";
    /// <summary>
    /// The sign-in values come in pairs, one for ArcGIS Online and one prefixed Enterprise: portal
    /// URL, client ID, client secret, redirect URL and token URL. OAuthRedirectUrl holds the same
    /// text as ArcGISOnlineUrl, while the Enterprise redirect ends in an oauth2 approval path.
    /// </summary>
    public const string UserServiceURl = "http://www.arcgis.com/sharing/rest/portals/self";
    public const string PortalUrl = "http://arcgis.com/sharing/rest";
    public const string PortalID = "YOUR_PORTAL_ID";
    public const string WebMapID = "6686657ace9848329f640fe0744f7d5b";
    public const string ReplicaUrl = "http://203.0.113.10:6080/arcgis/rest/services/FENRIBEXRev2Secure/FeatureServer";
    public const string ArcGISOnlineUrl = "https://www.arcgis.com/sharing/rest";
    public const string EnterpriseArcGISOnlineUrl = "https://portal.example/portal/sharing/rest";
    public const string AppClientId = "YOUR_ARCGIS_CLIENT_ID";
    public const string EnterpriseAppClientId = "YOUR_ENTERPRISE_CLIENT_ID";
    public const string AppClientSecret = "YOUR_ARCGIS_CLIENT_SECRET";
    public const string EnterpriseAppClientSecret = "YOUR_ENTERPRISE_CLIENT_SECRET";
    public const string OAuthRedirectUrl = "https://www.arcgis.com/sharing/rest";
    public const string EnterpriseOAuthRedirectUrl = "https://portal.example/portal/sharing/oauth2/approval";
    public const string AccessTokenUrl = "https://www.arcgis.com/sharing/rest/oauth2/token";
    public const string EnterpriseAccessTokenUrl = "https://portal.example/portal/sharing/rest/oauth2/token";
    /// <summary>
    /// Item identifiers for the default group and web map. They are compile-time strings, so a
    /// different default needs a rebuild of the code that reads them.
    /// </summary>
    public const string DefaultGroupID = "a24ef88e842f4380b4e452c45f676a62";
    public const string DefaultWebmapID = "7993873456e44db8805fcf9f0a48e1dc";
    /// <summary>
    /// NavigationTypesToolTitle and RecordActivityToolTitle hold the same text, "Record Activity".
    /// ServiceRequestRejectionReasionsToolTitle's text is close to ServiceRejectionMessage but
    /// differs in case.
    /// </summary>
    public const string NavigationTypesToolTitle = "Record Activity";
    public const string RecordActivityToolTitle = "Record Activity";
    public const string CreateNewLocationToolTitle = "Create New Location";
    public const string ToolTitle = "";
    public const string SearchResultMenuTitle = "Select Choice";
    public const string BaseMapeToolTile = "";
    public const string MeasurementTile = "";
    public const string LayerMangerTypeToolTitle = "";
    public const string SiteVisitOptionsToolTitle = "";
    public const string CreateNewLocationPTAToolTitle = "";
    public const string CreateNewLocationULVToolTitle = "";
    public const string CreateNewLocationBarrierToolTitle = "";
    public const string MediaOptionsToolTitle = "";
    public const string ServiceRequestRejectionReasionsToolTitle = "Please Select Reason of Rejection";
    /// <summary>
    /// A hex colour in #AARRGGBB form. Alpha 0x4D is 77 of 255, about 30% opacity, over black (RGB
    /// 000000).
    /// </summary>
    public const string BlackTransparentColor = "#4D000000";
    public const string ImageExtension = ".png";
    public const string And = "and";
    /// <summary>
    /// Snake-case field-style names. CreatedDate "created_date" has companions LastEditedDate
    /// "last_edited_date" and LastEditedUser "last_edited_user", while CreationDate and Creator
    /// further down are PascalCase.
    /// </summary>
    public const string CreatedDate = "created_date";
    public const string Title = "Title";
    /// <summary>
    /// "HH" is the 24-hour clock, so 14:05:09 stays "14:05:09". DateAndTimeFormat1 uses "hh … tt"
    /// and gives "02:05 PM". In DateTimeFormat the "/" and ":" are not literal: .NET replaces them
    /// with the current culture's date and time separators unless an invariant culture is passed.
    /// </summary>
    public const string DateAndTimeFormat = "MM-dd-yyyy HH:mm:ss";
    public const string DateAndTimeFormat1 = "MM-dd-yyyy, hh:mm tt";
    public const string DateTimeFormat = "MM/dd/yyyy, hh:mm:ss tt";
    /// <summary>
    /// The key keeps its surrounding spaces, so it matches only a lookup that uses this same
    /// constant.
    /// </summary>
    public const string DisplayLoadingKey = " DisplayLoading ";
    public const string SaveFeaturesData = "SaveFeaturesData";
    /// <summary>
    /// Style and resource names start with a lower-case letter ("textColor",
    /// "labelStyleSecondary"). Resource dictionary keys are compared case-sensitively.
    /// </summary>
    public const string TextColor = "textColor";
    public const string TextColorSecondary = "textColorSecondary";
    public const string LabelStyleSecondary = "labelStyleSecondary";
    public const string BackgroundColor = "backgroundColor";
    public const string BackgroundColorSecondary = "backgroundColorSecondary";
    public const string Edit = "Edit";
    public const string MoveTo = "Move To";
    public const string Open = "Open";
    public const string Submit = "Submit";
    /// <summary>
    /// Mode-pair keys for cancel and done in create and edit flows. CreateDone and EditDone mirror
    /// CreateCancel and EditCancel.
    /// </summary>
    public const string CreateCancel = "CreateCancel";
    public const string EditCancel = "EditCancel";
    public const string ShortDate = "ShortDate";
    public const string ProductInLowerCase = "product";
    public const string EditDone = "EditDone";
    public const string CreateDone = "CreateDone";
    /// <summary>
    /// Keys for values passed between pages. Each value is a plain word, such as "FeaturesMode",
    /// "FeaturesType", "PageTitle" and "InfoTitle".
    /// </summary>
    public const string FeaturesModeKey = "FeaturesMode";
    public const string FeaturesTypeKey = "FeaturesType";
    public const string PageTitleKey = "PageTitle";
    public const string InfoTitleKey = "InfoTitle";
    public const string FieldTechSmallLetters = "fieldtech";
    public const string NotRequired = "NotRequired";
    /// <summary>
    /// FloatRegexValue accepts one or more characters that are all digits or periods. "1.5" and "0"
    /// match; "", "-1" and "1,5" do not. It checks characters only, so "1..2" also matches.
    /// IntegerRegexValue accepts digits only: "007" matches, "-5" and "" do not.
    /// </summary>
    public const string FloatRegexValue = "^[0-9.]+$";
    public const string IntegerRegexValue = "^[0-9]+$";
    public const string Time = "Time";
    /// <summary>
    /// Ordering messages. NextTimeCannotBeLessThanLastTime names "Teatment" twice, exactly as
    /// written.
    /// </summary>
    public const string FinishTimeCannotBeLessThanStartTime = "Finish Time can not be less than Start Time";
    public const string NextTimeCannotBeLessThanLastTime = "Next Teatment Date/Time can not be less than Last Teatment Date/Time";
    public const string Ok = "Ok";
    public const string Information = "Information";
    public const string RestartApplication = "Domains have changed, please close the application and open it again to sync the changes.";
    public const string FeatureCenterPointGeometryKey = "FeatureCenterPointGeometry";
    /// <summary>
    /// Control type names as plain strings: date and time pickers, stacks, pickers, entries,
    /// editors and labels. Each custom variant is a separate value ("CustomDatePicker" and
    /// "CustomDatePick" are different strings).
    /// </summary>
    public const string DatePicker = "DatePicker";
    public const string CustomDatePicker = "CustomDatePicker";
    public const string CustomTimePicker = "CustomTimePicker";
    public const string CustomDatePick = "CustomDatePick";
    public const string CustomTimePick = "CustomTimePick";
    public const string CustomDateTimePicker = "CustomDateTimePicker";
    public const string TimePicker = "TimePicker";
    public const string Exit = "Exit";
    public const string StackLayout = "StackLayout";
    public const string ImageButton = "ImageButton";
    public const string Picker = "Picker";
    public const string CustomPicker = "CustomPicker";
    public const string BoolValueControl = "BoolValueControl";
    public const string Entry = "Entry";
    public const string CustomEntryField = "CustomEntryField";
    public const string Editor = "Editor";
    public const string CustomEditor = "CustomEditor";
    public const string Label = "Label";
    /// <summary>
    /// Menu names. HomeMenu's text is "Home" rather than its member name. CancelButton and
    /// ApplyButton share their text with ConfirmCancel and Apply.
    /// </summary>
    public const string MainMenu = "MainMenu";
    public const string HomeMenu = "Home";
    public const string SearchMenu = "Search";
    public const string StandardMenu = "Standard";
    public const string CustomMenu = "Custom";
    public const string SavedSearchesMenu = "Saved Searches";
    public const string CancelButton = "Cancel";
    public const string ApplyButton = "Apply";
    public const string TreatmentButton = "Treatment";
    public const string TreatmentGroupButton = "TreatmentGroup";
    public const string BaseMapsMenu = "Base Maps";
    public const string LayersMenu = "Layers";
    public const string LegendsMenu = "Legends";
    /// <summary>
    /// Route names. DashBoardRoute's text is "DashBoardPage" and MainMapRoute's text is
    /// "WebMapView", so neither matches its member name.
    /// </summary>
    public const string DashBoardRoute = "DashBoardPage";
    public const string MainMapRoute = "WebMapView";
    public const string createNewLocationMenu = "CreateNewLocation";
    public const string recordActivityMenu = "RecordActivity";
    public const string serviceRequestMenu = "ServiceRequest";
    public const string EditMenu = "EditMenu";
    public const string ViewMenu = "ViewMenu";
    public const string TreatmentEditMenu = "TreatmentEditMenu";
    public const string CustomQueryMenu = "CustomQueryMenu";
    /// <summary>
    /// Image and TextPlain hold only the type part plus a slash ("image/", "text/"), so they work
    /// as prefixes with StartsWith rather than as full MIME types. PDF and PDFSmall differ only in
    /// case, and an ordinal comparison treats them as different strings.
    /// </summary>
    public const string Image = "image/";
    public const string PDF = "application/PDF";
    public const string PDFSmall = "application/pdf";
    public const string Excel = "application/vnd.ms-excel";
    public const string OctetStream = "application/octet-stream";
    public const string Video = "video/mp4";
    public const string Document = "application/msword";
    public const string TextPlain = "text/";
    /// <summary>
    /// Full MIME type strings for Office Open XML spreadsheets and word-processing documents, next
    /// to the older Excel and msword types above.
    /// </summary>
    public const string ExcelSpreadsheet = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    public const string OfficeDocument = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
    public const string NoInternetConnection = "Oops. Looks like there's no internet connection";
    /// <summary>
    /// Upper-case field names. GlobalID is mixed case and POOL_ID uses an underscore.
    /// </summary>
    public const string SPECIES = "SPECIES";
    public const string GlobalID = "GlobalID";
    public const string POOL_ID = "POOL_ID";
    /// <summary>
    /// Both fragments lack an outer space. Building "You can enter up to 25 characters." needs a
    /// space added on each side of the number.
    /// </summary>
    public const string YouCanEnterUpto = "You can enter up to";
    public const string Characters = "characters.";
    public const string Close = "Close";
    /// <summary>
    /// SiteVisit, SiteVisitKey and SiteVisitSitesKey all hold "Site Visit".
    /// </summary>
    public const string SiteVisit = "Site Visit";
    public const string Attachment = "Attachment";
    public const string HasAttachment = "HasAttachment";
    public const string Done = "Done";
    public const string Add = "Add";
    public const string Sample = "Sample";
    public const string Inspection = "Inspection";
    /// <summary>
    /// PreviousForm and PrevioueForm are two different strings, so a value stored under one key is
    /// not found under the other.
    /// </summary>
    public const string PreviousForm = "PreviousForm";
    public const string ClosedOn = "Closed on";
    public const string Accept = "Accept";
    public const string Reject = "Reject";
    public const string Button = "Button";
    /// <summary>
    /// A two-letter country code string.
    /// </summary>
    public const string USKey = "US";
    /// <summary>
    /// Four separate spellings of the zone word: "zone", "ZONE", "Zone" (constant Zone) and
    /// "zone2". Dictionary lookups with the default comparer are case-sensitive, so each spelling
    /// finds only its own entry.
    /// </summary>
    public const string zone = "zone";
    public const string ZONE = "ZONE";
    public const string zone2 = "zone2";
    public const string STATUS = "STATUS";
    public const string REQCITY = "REQCITY";
    public const string RECDATETIME = "RECDATETIME";
    /// <summary>
    /// 12-hour patterns without seconds: 14:05 is written "02:05 PM". Here "-" and ":" behave as in
    /// the formats above: the hyphen is literal and the colon follows the culture's time separator.
    /// </summary>
    public const string DateAndTimeFormat2 = "MM-dd-yyyy hh:mm tt";
    public const string TimeFormat = "hh:mm tt";
    public const string PrevioueForm = "PrevioueForm";
    public const string FeatureGeometry = "FeatureGeometry";
    /// <summary>
    /// Lower- and upper-case forms of the same word, used where the comparison is case-sensitive.
    /// </summary>
    public const string ClearInLowerCase = "clear";
    public const string ClearInUpperCase = "Clear";
    public const string NameInLowerCase = "name";
    public const string RecentAddedToolGrid = "RecentAddedToolGrid";
    public const string HistoryKey = "History";
    /// <summary>
    /// Key texts matching the UI words "Barrier" and "ULV". They differ from BarrierSprayKey and
    /// UlvPolygonKey.
    /// </summary>
    public const string BarrierKey = "Barrier";
    public const string ULVKey = "ULV";
    public const string Grid = "Grid";
    public const string VerticalStackLayout = "VerticalStackLayout";
    public const string MultiSelectChkBx = "MultiSelectChkBx";
    public const string MultiOption = "MultiOption";
    public const string FlexLayout = "FlexLayout";
    public const string ActivityInLowerCase = "activity";
    /// <summary>
    /// Polygon holds the same text as PolygonKey further down.
    /// </summary>
    public const string Polygon = "Polygon";
    /// <summary>
    /// Because this class has a member named FieldSeeker, the bare name FieldSeeker inside it means
    /// this string and not the namespace. References here to the FieldSeeker.Models namespace
    /// therefore need the global:: prefix, as the arrays and dictionaries below use.
    /// </summary>
    public const string FieldSeeker = "FieldSeeker";
    public const string FenribexKey = "FENRIBEX";
    public const string GoBackPopup = "Are you sure you want to Go back?";
    /// <summary>
    /// These key texts equal entries in RecordActivityTypes ("Landing Count", "Trap Data", "Site
    /// Visit"). "Sample Collection" is not in that array; it is a value in LayerAliasName.
    /// </summary>
    public const string LandingCountKey = "Landing Count";
    public const string SampleCollectionKey = "Sample Collection";
    public const string SiteVisitKey = "Site Visit";
    public const string TrapDataKey = "Trap Data";
    /// <summary>
    /// Each value equals the name of a LocType member, so LocType.PL.ToString() and PLKey compare
    /// equal. The same texts appear as values in LayerAliasName.
    /// </summary>
    public const string PLKey = "PL";
    public const string LNKey = "LN";
    public const string PTKey = "PT";
    public const string SRKey = "SR";
    public const string RLKey = "RL";
    public const string RIKey = "RI";
    public const string ImageMemoryStreamListKey = "ImageMemoryStreamList";
    public const string NoRelatedHistoryFoundForThisLocation = "No related history found for this location";
    public const string NoActivityLocationFound = "No activity location found";
    /// <summary>
    /// The separator as a string, with SplitCharter holding the same character as a char.
    /// "a|b|c".Split(SplitCharter) gives three parts.
    /// </summary>
    public const string SplitString = "|";
    public const string SaveData = "SaveData";
    /// <summary>
    /// Lower-case priority words. LowKey, MediumKey, HighKey and ImmediateKey further down hold the
    /// capitalised forms.
    /// </summary>
    public const string Low = "low";
    public const string Medium = "medium";
    public const string High = "high";
    public const string Immediate = "immediate";
    /// <summary>
    /// Colon-terminated labels. A saved line such as "GroupId:abc" splits on SearchSplit ':' into
    /// the label word and its value.
    /// </summary>
    public const string GroupIdText = "GroupId:";
    public const string GroupNameText = "GroupName:";
    public const string WebMapIdText = "WebMapId:";
    public const string WebMapNameText = "WebMapName:";
    public const string DateText = "Date:";
    public const string FeatureCollection = "Feature Collection";
    /// <summary>
    /// Lower-case names, including underscored ones such as "loc_id" and "qainsp_id". LocId holds
    /// the upper-case "LOC_ID".
    /// </summary>
    public const string LandingTime = "landingtime";
    public const string LocationNameSmallLetters = "locationname";
    public const string LocIdSmallLetters = "loc_id";
    public const string QainspIdSmallLetters = "qainsp_id";
    public const string LocId = "LOC_ID";
    public const string LocTypeSmallLetters = "loctype";
    /// <summary>
    /// The text is "ReviewToDayWork" with a capital D, unlike the member name.
    /// </summary>
    public const string ReviewTodayWork = "ReviewToDayWork";
    public const string YouCanEnterNumericValuesUpto = "You can enter numeric values up to";
    /// <summary>
    /// SplitChar2 is '-'. WHKey "WH-" ends in that same character, so "WH-12".Split(SplitChar2)
    /// gives "WH" and "12".
    /// </summary>
    public const char SplitChar2 = '-';
    public const char SplitCharter = '|';
    public const string JurisdictionSmallLetters = "jurisdiction";
    /// <summary>
    /// Surrounded by spaces so it can sit between two words, for example "Created" + by + name.
    /// </summary>
    public const string by = " by ";
    public const string SelectYourChoice = "Select your choice";
    public const string AreaOfPolygon = "Area of polygon";
    public const string PolygonArea = "PolygonArea";
    public const string RequiredFieldNameOfMultiSelect = "RequiredFieldNameOfMultiSelect";
    /// <summary>
    /// Status words in mixed case, including NeedsTreatment "Needs Treatment". Compare with
    /// ServiceRequestStatus enum names, whose case differs (ACCEPTED).
    /// </summary>
    public const string Assigned = "Assigned";
    public const string NeedsTreatment = "Needs Treatment";
    /// <summary>
    /// "larvinspectinterval" has no underscores and differs from the key larv_inspect_intrval
    /// further down; the two strings never match each other.
    /// </summary>
    public const string LarvInspectInterval = "larvinspectinterval";
    public const string LineLength = "LineLength";
    public const string CreationDate = "CreationDate";
    public const string Creator = "Creator";
    public const string SelectedFeatureLayer = "SelectedFeatureLayer";
    public const string LblAttachmentLowerCase = "lblattachment";
    public const string Navigation = "Navigation";
    public const string Activity = "Activity";
    public const string Reposition = "Reposition";
    public const string ImageString = "Image";
    public const string EditAttachment = "EditAttachment";
    /// <summary>
    /// SelectedArcGisFeature and SelectedArcGISFeatureKey both hold "SelectedArcGISFeature".
    /// SelectedFeatureLayer and SelectedFeatureLayerKey also share a value.
    /// </summary>
    public const string SelectedArcGisFeature = "SelectedArcGISFeature";
    /// <summary>
    /// QaActivity and QAACTIVITY both hold "QA ACTIVITY". QAActivityInLowerCase holds the
    /// mixed-case "QA Activity", which is the text used in RecordActivityTypes.
    /// </summary>
    public const string QaActivity = "QA ACTIVITY";
    public const string QAInspection = "QA Inspection";
    public const string QAActivityInLowerCase = "QA Activity";
    /// <summary>
    /// "Activities and Time" matches entries in the tool arrays below. ActivitiesAndTime holds
    /// "Activities and times", a different string.
    /// </summary>
    public const string ActivitiesAndTimeString = "Activities and Time";
    public const string LandingCountString = "Landing Count";
    public const string ToolBarMenu = "ToolBarMenu";
    public const string ServiceReqCloseMenu = "ServiceReqCloseMenu";
    public const string AssignedTechInLowerCase = "assignedtech";
    public const string EntryTech = "entrytech";
    public const string InActive = "Inactive";
    public const string ActionRequired = "Action required";
    public const string NoActionRequired = "No action required";
    /// <summary>
    /// Fixed text describing a derived value (length times width). It holds no formula of its own.
    /// </summary>
    public const string AutoCalculatedString = "Auto-calculated from Length * Width values";
    public const string LastEditedDate = "last_edited_date";
    public const string LastEditedUser = "last_edited_user";
    public const string ClosedInLowercase = "closed";
    public const string ListMenu = "ListMenu";
    /// <summary>
    /// The labels end in " *". TotalSprayKm spells its unit "km", matching KmUnit.
    /// </summary>
    public const string TotalSprayMiles = "Total Spray Miles *";
    public const string UnitInMi = "mi";
    public const string TotalSprayKm = "Total Spray km *";
    /// <summary>
    /// A rule text: fog hours cannot exceed the span from start to end date.
    /// </summary>
    public const string TotalFogHours = "Total Fog hours can't exceed (End date- Start date)";
    /// <summary>
    /// MaxQuantityAvailable starts with a lower-case m and MaxAvailableQuantity with a capital M;
    /// both end in "= " so a number can follow directly.
    /// </summary>
    public const string MaxQuantityAvailable = "max available quantity= ";
    /// <summary>
    /// Lower-case field-style keys for treatment area, units and length.
    /// </summary>
    public const string TreatAcresKeyInLowerCase = "treatacres";
    public const string TreatAreaKeyInLowerCase = "treatarea";
    public const string AreaUnitKeyInLowerCase = "areaunit";
    public const string TreatmentLengthUnitsInLowerCase = "treatmentlengthunits";
    public const string BarrierSpray = "Barrier spray";
    public const string TreatmentLengthInLowerCase = "treatmentlength";
    public const string QtyUnitInLowerCase = "qtyunit";
    public const string BarrierSprayRoute = "Barrier spray route";
    public const string UlvSprayRoute = "ULV spray route";
    public const string NearbyPolygons = "Nearby Polygons";
    public const string IsPtaNearBy = "IsPTANearBy";
    public const string Line = "Line";
    /// <summary>
    /// Label prefixes ending in ": " (or " : ") so a value can follow. For example
    /// FieldSeekerMobileVersion + FieldSeekerVersion reads "FieldSeeker Mobile Version: 1.00".
    /// </summary>
    public const string ApplicationInfo = "Application Info";
    public const string FieldSeekerMobileVersion = "FieldSeeker Mobile Version: ";
    public const string CrossPlatformAppVersion = "Cross-Platform App Version: ";
    public const string BuildString = "Build #: ";
    public const string BuildDateString = "Build Date: ";
    /// <summary>
    /// EmailId is padded with spaces on both sides and PhoneNumber on the left, so they can sit
    /// between AppInfoString3 (which ends in two spaces) and OrCall without extra separators.
    /// </summary>
    public const string EmailId = " info@vendor.example ";
    public const string PhoneNumber = " (800) 555-0100";
    /// <summary>
    /// One sentence split in two. AppInfoString1 ends with a comma and AppInfoString2 starts
    /// without a space, so direct concatenation places no space between them.
    /// </summary>
    public const string AppInfoString1 = "This app was developed by Example Geo, Inc. Example Geo is an employee-owned company that has experience serving survey,";
    public const string AppInfoString2 = "mapping, engineering, construction, GIS, forestry, water resources, mosquito and vector control, and natural resources professionals throughout the United States since 1988.";
    public const string AppInfoString3 = "Contact us at  ";
    public const string OrCall = "or call";
    public const string ImageGallery = "Image Gallery";
    public const string AcceptedServiceRequests = "Accepted Service Requests";
    /// <summary>
    /// FieldRectified is written as one word here, while the enum member
    /// ServiceRequestStatus.FieldRectified has the same name.
    /// </summary>
    public const string FieldRectified = "FieldRectified";
    public const string ServiceRequestStatusKey = "ServiceRequestStatus";
    public const string SaveFieldNotes = "Save Field Notes";
    public const string LblLocation = "LblLocation";
    public const string TakePicture = "Take Picture";
    /// <summary>
    /// The text is "AcceptServiceRequest", without the "ed" that the member name has.
    /// </summary>
    public const string AcceptedServiceRequest = "AcceptServiceRequest";
    public const string LocationNameString = "Location Name";
    public const string Rectify = "Rectify";
    public const string SiteVisitOn = "Site Visit on";
    public const string OnClose = "OnClose";
    public const string Directions = "Directions";
    public const string Accepted = "Accepted";
    public const string Rejected = "Rejected";
    public const string PendingServiceRequest = "Pending Service Requests";
    public const string ClosedServiceRequest = "Closed Service Requests";
    public const string ServiceRequestAcceptedMenu = "ServiceRequestAcceptedMenu";
    /// <summary>
    /// Prefixes for status lines; a date or time string follows each one after a space.
    /// </summary>
    public const string RejectedOn = "Rejected on";
    public const string AcceptedOn = "Accepted on";
    public const string UnassignedOn = "Unassigned on";
    /// <summary>
    /// Month and day only. "/" is the culture date separator, so some cultures print a different
    /// character.
    /// </summary>
    public const string MonthAndDayDateFormat = "MM/dd";
    public const string ServiceRequests = "Service Requests";
    public const string MaxAvailableQuantity = "Max available quantity= ";
    public const string DataManagement = "Data Management";
    public const string ServiceRequest = "ServiceRequest";
    /// <summary>
    /// All lower case, unlike the ServiceRequest key above it.
    /// </summary>
    public const string ServiceRequestFieldCase = "fieldseekerservice_servicerequest";
    public const string NoDataFound = "No data found.";
    public const string GetDownloadedList = "GetDownloadedList";
    public const string SyncMessage = "To keep your edits, kindly sync the Map before deleting the Offline Map.";
    /// <summary>
    /// GeodatabaseExtension has no leading dot, but TPKExtension, MmapExtension and ImageExtension
    /// do. Path.GetExtension returns the dot, so comparing its result to GeodatabaseExtension needs
    /// the dot handled.
    /// </summary>
    public const string GeodatabaseExtension = "geodatabase";
    public const string PackageInfo = "package.info";
    public const string TPKExtension = ".tpk";
    public const string MmapExtension = ".mmap";
    public const string GoOffline = "Go Offline";
    public const string ZoneSelect = "You didn't select any default Map.";
    public const string Review = "Review";
    public const string NoTransactionFound = "No Transaction found for selected Vehicle";
    public const string OnTruckInventory = "On-Truck Inventory";
    /// <summary>
    /// The label keeps a run of trailing spaces as part of its text.
    /// </summary>
    public const string VehicleNumber = "Vehicle Number :          ";
    /// <summary>
    /// Several labels repeat: inventoryQuantity and InventoryQuantity are equal, as are units and
    /// Units. Quantity_On_Hand ("Quantity on Hand") and QuantityonHand ("Quantity On Hand") differ
    /// only in case.
    /// </summary>
    public const string Quantity = "Quantity";
    public const string inventoryQuantity = "Inventory Quantity";
    public const string QuantityonHand = "Quantity On Hand";
    public const string comments = "Comments";
    public const string units = "Units";
    public const string Product = "Product";
    /// <summary>
    /// Both texts end in "the " so a place name can follow, for example NoProduct + "Vehicle" gives
    /// "There is no product available in the Vehicle".
    /// </summary>
    public const string NoProduct = "There is no product available in the ";
    public const string NoLarvicidingProduct = "There is no larviciding product available in the ";
    /// <summary>
    /// Title-case words. The upper-case TRANSFER and RECONCILE further down are different strings.
    /// </summary>
    public const string transfer = "Transfer";
    public const string reconcile = "Reconcile";
    public const string DownloadMap = "Download Map";
    /// <summary>
    /// Only the '/' character is named in this text.
    /// </summary>
    public const string FolderFormatMessage = "Folder name should not contain '/' symbol.";
    public const string MapAreaDownloading = " Map Area Downloading.... ";
    public const string DownloadSuccess = "Downloaded Successfully";
    public const string UnsupportedLayerMessage = "Unsupported layer type: Layer type is not supported for taking offline";
    public const string SelectZone = "Please select a Zone.";
    /// <summary>
    /// Starts with a space so a name can go in front: "Zone A" + DownloadFailed gives "Zone A not
    /// Downloaded Successfully".
    /// </summary>
    public const string DownloadFailed = " not Downloaded Successfully";
    public const string MapAreaDownloadSuccess = "Map Area Downloaded Successfully";
    public const string MapAreaUpdateSuccess = "Map Area Update Successfully";
    public const string NoOfflineAreaAvailable = "No Offline area available for downlaod";
    public const string InventoryQuantity = "Inventory Quantity";
    public const string Quantity_On_Hand = "Quantity on Hand";
    public const string QuantityOnHand = "QuantityOnHand";
    public const string Units = "Units";
    public const string ProductGrid = "ProductGrid";
    public const string ReconcileProduct = "Please Reconcile any Product first.";
    /// <summary>
    /// Upper-case field-style name.
    /// </summary>
    public const string DATETIMESTAMP = "DATETIMESTAMP";
    public const string SaveFormData = "SaveFormData";
    public const string EntryStyle = "EntryStyle";
    /// <summary>
    /// Display labels. StartingBalanceString and EndingBalanceString further down hold the same
    /// words without a space, and STARTINGBALANCE and ENDINGBALANCE hold them in upper case.
    /// </summary>
    public const string StartingBalance = "Starting Balance";
    public const string EndingBalance = "Ending Balance";
    public const string SelectVehicle = "Select Vehicle";
    public const string SelectWarehouse = "Select Warehouse";
    public const string Vehicle = "Vehicle";
    public const string Warehouse = "Warehouse";
    /// <summary>
    /// Prompts for each side of a transfer, one for a vehicle and one for a warehouse.
    /// </summary>
    public const string SelectTranferFromVehicle = "Please Select Transfer from Vehicle.";
    public const string SelectTranferFromWarehouse = "Please Select Transfer from Warehouse.";
    public const string SelectTransferToVehicle = "Please Select Transfer to Vehicle.";
    public const string SelectTransferToWarehouse = "Please Select Transfer to Warehouse.";
    public const string SelectProduct = "Select Product";
    public const string EnterQuantity = "Please Enter Quantity.";
    public const string QTYNotAvailable = "Sufficient Qty is not available for transfer";
    /// <summary>
    /// The text asks for a value greater than 0, while quantityShouldNotBeInNegative further down
    /// says only "not negative".
    /// </summary>
    public const string NegativeQty = "Please enter the quantity greater than 0.";
    /// <summary>
    /// EnterQuantityUpto ends in a space so a number can follow. pleaseEnterQuantityUpto further
    /// down has the same words with no trailing space.
    /// </summary>
    public const string EnterQuantityUpto = "Please enter quantity upto ";
    /// <summary>
    /// Keys for each end of a transfer; each text equals its member name.
    /// </summary>
    public const string VehicleFrom = "VehicleFrom";
    public const string WarehouseFrom = "WarehouseFrom";
    public const string VehicleTo = "VehicleTo";
    public const string WarehouseTo = "WarehouseTo";
    public const string NoProductInventory = "There is no product available in this inventory.";
    public const string SyncMap = "Sync Map";
    /// <summary>
    /// Three direction words. Each text equals its member name.
    /// </summary>
    public const string Bidirectional = "Bidirectional";
    public const string Upload = "Upload";
    public const string Download = "Download";
    public const string SelectMapArea = "Please select a map area";
    public const string SyncTaskCompleted = "Sync task completed";
    public const string SyncGeodatabaseJobFailed = "Sync geodatabase job failed";
    public const string Notification = "Notification";
    /// <summary>
    /// Padded with two spaces on each side.
    /// </summary>
    public const string WantToNavigate = "  Do you want to Navigate?  ";
    public const string ReviewTodaysWork = "Review Today's Work";
    public const string Location = "Location";
    /// <summary>
    /// Same text as SelectedFeatureLayer.
    /// </summary>
    public const string SelectedFeatureLayerKey = "SelectedFeatureLayer";
    public const string LarvaData = "LarvaData";
    public const string OvservationData = "OvservationData";
    public const string QAACTIVITY = "QA ACTIVITY";
    public const string Search = "Search";
    /// <summary>
    /// Each button has a display text and a separate class id. Apply and ApplyClassId are both
    /// "Apply", while the two Add entries differ by a space.
    /// </summary>
    public const string AddExpression = "Add Expression";
    public const string AddExpressionClassId = "AddExpression";
    public const string AddSet = "Add Set";
    public const string AddSetClassId = "AddSet";
    public const string Apply = "Apply";
    public const string ApplyClassId = "Apply";
    /// <summary>
    /// Separators as chars, so they can be passed straight to string.Split: "a:b" splits on
    /// SearchSplit into "a" and "b". The colon-ending keys such as "GroupId:" contain SearchSplit,
    /// so splitting on it cuts at that colon.
    /// </summary>
    public const char SearchSplit = ':';
    public const char SearchHistorySplit = '#';
    public const char CommaSeperatedSplit = ',';
    /// <summary>
    /// SavedSuccessfully starts with a lower-case s so it can follow a name, as in "Search1 saved
    /// Successfully."
    /// </summary>
    public const string SearchSaveNameAs = "Save search name as";
    public const string SavedSuccessfully = "saved Successfully.";
    public const string AlreadyExists = "Already Exists.";
    /// <summary>
    /// Switch-state key names, one for off and one for on.
    /// </summary>
    public const string OffButton = "OffButton";
    public const string OnButton = "OnButton";
    public const string Result = "Result";
    /// <summary>
    /// Short unit texts for distance labels. Away starts with a space, so "0.5 mile" + Away gives
    /// "0.5 mile away".
    /// </summary>
    public const string Length = "Length";
    public const string Mile = "mile";
    public const string Feet = "ft";
    public const string CentiMeter = "cm";
    public const string Away = " away";
    /// <summary>
    /// The text starts with "IS" in capitals, which the member name does not.
    /// </summary>
    public const string NextActionDateTimeEnabled = "ISNextActionDateTimeEnabled";
    public const string NEXTACTIONDATESCHEDULED = "NEXTACTIONDATESCHEDULED";
    /// <summary>
    /// Single "M" drops the month's leading zero, so month 3 appears as "3", not "03". The seconds
    /// and AM/PM parts match DateFormate.
    /// </summary>
    public const string SearchDateAndTimeFormat = "M/dd/yyyy hh:mm:ss tt";
    public const string ClearForm = "ClearForm";
    public const string Clear = "Clear";
    /// <summary>
    /// The member name ResulrZero is spelled as declared; the text itself is "Result (0)".
    /// </summary>
    public const string ResulrZero = "Result (0)";
    /// <summary>
    /// KmUnit "km" is lower case and UnitinKm "Km" is capitalised.
    /// </summary>
    public const string KmUnit = "km";
    /// <summary>
    /// Active is lower case ("active"), InActive is "Inactive".
    /// </summary>
    public const string Active = "active";
    public const string LabelStyle = "labelStyle";
    public const string BackgroundStyle = "backgroundStyle";
    public const string SearchDetails = "Search Details";
    /// <summary>
    /// Each layer key has a FieldCase twin that adds a lower-case "fieldseekerservice_" prefix.
    /// LandingLountLocation's text is "LandingCountLocation" despite its member name.
    /// </summary>
    public const string PointLocation = "PointLocation";
    public const string PointLocationFieldCase = "fieldseekerservice_pointlocation";
    public const string LineLocation = "LineLocation";
    public const string LineLocationFieldCase = "fieldseekerservice_linelocation";
    public const string PolygonLocation = "PolygonLocation";
    public const string PolygonLocationFieldCase = "fieldseekerservice_polygonlocation";
    public const string LandingLountLocation = "LandingCountLocation";
    public const string LandingLountLocationFieldCase = "fieldseekerservice_landingcountlocation";
    public const string SampleLocation = "SampleLocation";
    public const string SampleLocationFieldCase = "fieldseekerservice_samplelocation";
    public const string TrapLocation = "TrapLocation";
    public const string TrapDataRelate = "TrapDataRelate";
    public const string MosquitoInspectionFieldCase = "fieldseekerservice_mosquitoinspection";
    public const string MosquitoInspection = "MosquitoInspection";
    public const string TimeCardFieldCase = "fieldseekerservice_timecard";
    public const string TimeCard = "TimeCard";
    public const string QAMosquitoInspectionFieldCase = "fieldseekerservice_qamosquitoinspection";
    public const string QAMosquitoInspection = "QAMosquitoInspection";
    public const string PolygonLocationQAInspectionRelate = "PolygonLocationQAInspectionRelate";
    public const string LineLocationQAInspectionRelate = "LineLocationQAInspectionRelate";
    public const string PointLocationQAInspectionRelate = "PointLocationQAInspectionRelate";
    /// <summary>
    /// These FieldCase values keep upper-case letters after the prefix ("LandingCount", "TrapData",
    /// "SampleCollection", "trapLocation"), unlike the all-lower-case ones, so an ordinal
    /// comparison must use them as written.
    /// </summary>
    public const string LandingCountFieldCase = "fieldseekerservice_LandingCount";
    public const string LandingCount = "LandingCount";
    public const string TrapDataFieldCase = "fieldseekerservice_TrapData";
    public const string TrapData = "TrapData";
    /// <summary>
    /// Upper-case field-style name.
    /// </summary>
    public const string DISEASEPOS = "DISEASEPOS";
    public const string SampleCollectionFieldCase = "fieldseekerservice_SampleCollection";
    public const string SampleCollection = "SampleCollection";
    public const string StormDrain = "StormDrain";
    public const string StormDrainFieldCase = "fieldseekerservice_stormdrain";
    public const string TrapLocationFieldCase = "fieldseekerservice_trapLocation";
    public const string ULVSprayRoute = "ULVSprayRoute";
    public const string ULVSprayRouteFieldCase = "fieldseekerservice_ulvsprayroute";
    public const string BarrierSprayRouteKey = "BarrierSprayRoute";
    public const string BarrierSprayRouteFieldCase = "fieldseekerservice_barriersprayroute";
    public const string BarrierSprayKey = "BarrierSpray";
    public const string BarrierSprayFieldCase = "fieldseekerservice_barrierspray";
    public const string TreatmentArea = "TreatmentArea";
    public const string TreatmentAreaFieldCase = "fieldseekerservice_treatmentarea";
    public const string RestrictedAreaKey = "RestrictedArea";
    public const string RestrictedAreaFieldCase = "fieldseekerservice_restrictedarea";
    /// <summary>
    /// These texts equal the first, second and fourth entries of SearchMenuList. The third entry,
    /// "Site Visit", equals SiteVisit.
    /// </summary>
    public const string ZoomToLocation = "Zoom to Location";
    public const string ShowDirections = "Show Directions";
    public const string SampleActivity = "Sample Activity";
    public const string ViewActivityHistory = "View Activity History";
    /// <summary>
    /// Setting keys. ThemeIndex, FollowGPSSwtToggled, SearchFilterIndex, VehicleId and VehicleName
    /// reappear further down with a trailing colon (…Key forms).
    /// </summary>
    public const string Settings = "Settings";
    public const string VersionInfo = "VersionInfo";
    public const string SelectTechnician = "Select Technician";
    public const string ThemeIndex = "ThemeIndex";
    public const string FollowGPSSwtToggled = "FollowGPSSwtToggled";
    public const string SearchFilterIndex = "SearchFilterIndex";
    public const string VehicleId = "VehicleID";
    public const string VehicleName = "VehicleName";
    /// <summary>
    /// The text is spelled "StromDrainArea". StormDrainAreaKey is the same text plus a colon, so
    /// any data stored under it keeps that spelling.
    /// </summary>
    public const string StormDrainArea = "StromDrainArea";
    public const string InventoryLocation = "Inventory Location";
    /// <summary>
    /// InvLoc is upper case. WHKey is a prefix that ends in SplitChar2's character.
    /// </summary>
    public const string InvLoc = "INVLOC";
    public const string WHKey = "WH-";
    /// <summary>
    /// Selection prompts. SelectVehicle2's text differs from SelectVehicle ("Select Vehicle") in
    /// case and ending period.
    /// </summary>
    public const string SelectZoneAndVehicles = "Select zone and vehicle.";
    public const string SelectZoneText = "Select zone.";
    public const string SelectVehicle2 = "Select vehicle.";
    public const string FieldScouting = "Field Scouting";
    /// <summary>
    /// Colour names as plain text, not colour values.
    /// </summary>
    public const string Black = "Black";
    public const string Blue = "Blue";
    public const string Yellow = "Yellow";
    public const string Red = "Red";
    public const string Green = "Green";
    /// <summary>
    /// Event-style key names for the map and finish buttons, followed by their display words.
    /// </summary>
    public const string OnMap = "OnMap";
    public const string OnFinish = "OnFinish";
    public const string Map = "Map";
    public const string Finish = "Finish";
    /// <summary>
    /// The member name ScoutingSummary holds only "Summary".
    /// </summary>
    public const string ScoutingSummary = "Summary";
    public const string OutOfArea = "Out of Area";
    public const string CommonButton = "CommonButton";
    /// <summary>
    /// Calculator field keys; each text equals its member name.
    /// </summary>
    public const string AreaTreatedUnit = "AreaTreatedUnit";
    public const string QuantityUsed = "QuantityUsed";
    public const string QuantityUnit = "QuantityUnit";
    public const string SiteVisitMenu = "SiteVisitMenu";
    public const string TreatmentProductCalculator = "Treatment Product Calculator";
    public const string DefaultApplicationRate = "Default Application Rate : ";
    public const string NotSet = "Not set";
    public const string Calculate = "Calculate";
    public const string AreaTreated = "AreaTreated";
    /// <summary>
    /// Capitalised only on the first letter ("Highrangeval", "Lowrangeval").
    /// </summary>
    public const string HighRangeVal = "Highrangeval";
    public const string LowRangeVal = "Lowrangeval";
    /// <summary>
    /// These keys contain spaces. "Selected Vehichle" is spelled as written and is matched only by
    /// this constant.
    /// </summary>
    public const string SelectedTechnitianKey = "Selected Tech";
    public const string SelectedVehichleKey = "Selected Vehichle";
    public const string SelectedZoneKey = "Selected Zone";
    public const string SelectedStormDrainAreaKey = "Selected StormDrainAreaKey";
    public const string SelectTreatedtype = "Select Treated type";
    /// <summary>
    /// Both texts start with two spaces and end with a question mark.
    /// </summary>
    public const string RememberMeKey = "  Remember me?";
    public const string RefreshWebmapKey = "  Refresh Webmap?";
    /// <summary>
    /// Storage key names for the redirect URL and the client ID.
    /// </summary>
    public const string RedirectedURLKey = "RedirectedURL";
    public const string AppClientIDKey = "AppClientID";
    /// <summary>
    /// Mode words. SelectModeKey holds the title text "Select Mode".
    /// </summary>
    public const string OnlineKey = "Online";
    public const string OfflineKey = "Offline";
    public const string SelectModeKey = "Select Mode";
    public const string DatabaseUnavailableKey = "You don't have any offline database downloaded. Please select online mode to continue.";
    /// <summary>
    /// Bare key names for storage. GroupIdText and WebMapIdText above hold the same words with a
    /// trailing colon.
    /// </summary>
    public const string WebMapIdKey = "WebMapId";
    public const string GroupIdKey = "GroupId";
    public const string WebMapNameKey = "WebMapName";
    public const string GroupNameKey = "GroupName";
    public const string NotConnectedKey = "You are not connected to Internet";
    /// <summary>
    /// These repeat the texts of VehicleInventoryNotAvailable, MapAreaNotFound, FeatureCollection,
    /// ItemNotFeatureCollection, WebMapIsNotFound, InventoryLocation and
    /// ProductInventoryTableNotFound exactly, spaces included.
    /// </summary>
    public const string VehicleInventoryKey = " Vehicle inventory not available ";
    public const string MapNotFoundKey = " Map area not found ";
    public const string FeatureCollectionKey = "Feature Collection";
    public const string PortalItemKey = "Portal item with ID  is not a feature collection";
    public const string WebMapNotFoundKey = " WebMap is Not Found ";
    public const string InventoryLocationKey = "Inventory Location";
    public const string ProductInventoryNotFoundKey = "ProductInventory Table not found";
    /// <summary>
    /// Equals the "Streets" entry in BaseMapeTiles.
    /// </summary>
    public const string StreetsKey = "Streets";
    /// <summary>
    /// Prompts for the Enterprise sign-in fields. EnterPortalURLKey's text asks for a portal id
    /// rather than a URL.
    /// </summary>
    public const string EnterClientIdKey = "Please enter client id";
    public const string EnterPortalURLKey = "Please enter Enterprise portal id";
    public const string EnterSecretIdKey = "Please enter client secret id";
    public const string EnterRedirectURLKey = "Please enter redirect url";
    public const string AlertCancelMessageKey = "Are you sure you want to cancel?";
    public const string AlertPickCorrectJson = "Please select a valid JSON file.";
    public const string ButtonStyleKey = "buttonStyle";
    /// <summary>
    /// MIKey equals UnitInMi, MKey equals UnitinM, AcreKey equals UnitInAcreLowerCase, and SqFtKey
    /// equals UnitInSqFtLowerCase.
    /// </summary>
    public const string MIKey = "mi";
    public const string MKey = "m";
    public const string AreaKey = "Area";
    public const string AcreKey = "acre";
    public const string SqFtKey = "sq ft";
    /// <summary>
    /// Names of the measurement options.
    /// </summary>
    public const string MetricKey = "Metric";
    public const string MeasureOptionKey = "Measure Option";
    /// <summary>
    /// SiteVisitSitesKey holds "Site Visit" without "Sites", while QAActivitySitesKey holds "QA
    /// Activity Sites".
    /// </summary>
    public const string SiteVisitSitesKey = "Site Visit";
    public const string SiteTypeKey = "SiteType";
    public const string QAActivitySitesKey = "QA Activity Sites";
    public const string AddLocationKey = "Add Location";
    public const string ToolsKey = "Tools";
    /// <summary>
    /// Status texts for the online and offline state and for sign-in.
    /// </summary>
    public const string OnlineSyncKey = "You are online now. You can sync the data by selecting sync from tools.";
    public const string AutoSyncKey = "You are online now. Your data is autosyncing.";
    public const string LoginAgainKey = "Please log in again";
    public const string CannotSwitchToOnlineKey = "You are not connected to the internet and can't switch to online mode.";
    public const string LayerManagerKey = "Layer Manager";
    public const string NotSupportedOfflineModeKey = "This Functionality requires internet connectivity and not supported in offline mode.";
    /// <summary>
    /// DRYKey "Dry" and DryKey "dry" are names that differ only in case, which C# allows; their
    /// texts differ only in case too.
    /// </summary>
    public const string TreatedKey = "Treated";
    public const string DRYKey = "Dry";
    public const string DryKey = "dry";
    public const string SelectedArcGISFeatureKey = "SelectedArcGISFeature";
    public const string IsPTANearByKey = "IsPTANearBy";
    public const string LineLengthKey = "LineLength";
    /// <summary>
    /// Key names for coordinates.
    /// </summary>
    public const string LatitudeKey = "Latitude";
    public const string LongitudeKey = "Longitude";
    public const string PolygonAreaKey = "PolygonArea";
    /// <summary>
    /// HectaresKey equals Unitinhectares.
    /// </summary>
    public const string HectaresKey = "hectares";
    public const string PolygonKey = "Polygon";
    /// <summary>
    /// Tool keys; each text equals its member name apart from ForeignKey ("ForeignLayer") and
    /// GpsToggleOffKey.
    /// </summary>
    public const string PolylineKey = "Polyline";
    public const string MeasureKey = "Measure";
    public const string RecordKey = "Record";
    public const string AddNewKey = "AddNew";
    public const string LayerKey = "Layer";
    public const string ForeignKey = "ForeignLayer";
    public const string CalculatorKey = "Calculator";
    public const string SaveFeatureKey = "SaveFeature";
    public const string UndoKey = "Undo";
    public const string DeleteKey = "Delete";
    public const string LocatorKey = "Locator";
    public const string SettingKey = "Setting";
    public const string FieldScoutingKey = "FieldScouting";
    public const string CreateNewRecordsKey = "CreateNewRecords";
    public const string MoveToKey = "MoveTo";
    public const string GpsToggleOffKey = "GpsToggleOff";
    public const string TreatmentKey = "Treatment";
    public const string TotalsKey = "Totals";
    public const string StopKey = "Stop";
    public const string TreatmentGroupKey = "TreatmentGroup";
    public const string ControlsKey = "Controls";
    public const string CreateKey = "Create";
    public const string PTAKey = "PTA";
    public const string FinishKey = "Finish";
    public const string FieldScoutingCancelKey = "FieldScoutingCancel";
    public const string ImageKey = "Image";
    public const string ButtonKey = "Button";
    public const string LabelKey = "Label";
    public const string TimeSliderKey = "TimeSlider";
    public const string ConfirmKey = "Confirm";
    /// <summary>
    /// Colon-ending forms of setting keys. AllowMagnifierToPlan's text is "AllowMagnifierToPan :",
    /// with "Pan" and a space before the colon, so it only matches itself.
    /// </summary>
    public const string FollowGpsSwtToggledKey = "FollowGPSSwtToggled:";
    public const string SearchFilterIndexKey = "SearchFilterIndex:";
    public const string ThemeIndexKey = "ThemeIndex:";
    public const string VehicleIdKey = "VehicleID:";
    public const string VehicleNameKey = "VehicleName:";
    public const string StormDrainAreaKey = "StromDrainArea:";
    /// <summary>
    /// Single-word key.
    /// </summary>
    public const string StormDrainCompositeKey = "Composite";
    public const string AllowMagnifierToPlan = "AllowMagnifierToPan :";
    public const string IsPanEnabled = "IsPanEnabled:";
    public const string IsRotateEnabled = "IsRotateEnabled:";
    public const string IsZoomEnabled = "IsZoomEnabled:";
    public const string WheelZoomDirection = "WheelZoomDirection:";
    /// <summary>
    /// StormDrainTreatment is the display text found in RecordActivityTypes; StormDrainTreatmentKey
    /// is the same words without spaces.
    /// </summary>
    public const string StormDrainTreatment = "Storm Drain Treatment";
    public const string StormDrainTreatmentKey = "StormDrainTreatment";
    /// <summary>
    /// Point, ProposedTreatmentArea, ServiceRequestKey, UlvSprayTreatment, BarrierSprayTreatment,
    /// TrapLocationKey, LandingCountLocation, SampleLocationKey and StormDrainKey equal entries of
    /// the CreateNewLocation array.
    /// </summary>
    public const string Point = "Point";
    public const string ProposedTreatmentArea = "Proposed Treatment Area";
    public const string ServiceRequestKey = "Service Request";
    public const string UlvSprayTreatment = "ULV Spray Treatment";
    public const string BarrierSprayTreatment = "Barrier Spray Treatment";
    public const string TrapLocationKey = "Trap Location";
    public const string LandingCountLocation = "Landing Count Location";
    public const string SampleLocationKey = "Sample Location";
    /// <summary>
    /// Capital L in "WetLandsLine".
    /// </summary>
    public const string WetLandsLine = "WetLandsLine";
    public const string StormDrainKey = "Storm Drain";
    public const string LayerListKey = "Layer List";
    /// <summary>
    /// Same prefix rule as the other FieldCase twins.
    /// </summary>
    public const string ProposedTreatmentAreaKey = "ProposedTreatmentArea";
    public const string ProposedTreatmentAreaFieldCase = "fieldseekerservice_proposedtreatmentarea";
    /// <summary>
    /// These texts equal GeomType member names (PTAPolygon, SVTreatmentArea, ServicePoint,
    /// StormDrainPoint, SampleLocationPoint, LandingCountPoint, TrapLocationPoint), so
    /// GeomType.ToString() output compares equal to them.
    /// </summary>
    public const string PTAPolygonKey = "PTAPolygon";
    public const string SVTreatmentArea = "SVTreatmentArea";
    public const string ServicePointKey = "ServicePoint";
    public const string StormDrainPointKey = "StormDrainPoint";
    public const string SampleLocationPointKey = "SampleLocationPoint";
    public const string LandingCountPointKey = "LandingCountPoint";
    public const string TrapLocationPointKey = "TrapLocationPoint";
    /// <summary>
    /// Key forms without spaces, with display forms next to them. ImageryWithTransportation's
    /// display text "Imagery Transportation" is not the same as the array entry "Imagery with
    /// Transportation".
    /// </summary>
    public const string MapImageryKey = "MapImagery";
    public const string ImageryKey = "Imagery";
    public const string ImageryWithTransportationKey = "ImageryWithTransportation";
    public const string ImageryWithTransportation = "Imagery Transportation";
    public const string LightGreyCanvas = "LightGreyCanvas";
    public const string LightGreyCanvasKey = "Light Grey Canvas";
    public const string TopographicKey = "Topographic";
    public const string NationalGeographicKey = "NationalGeographic";
    public const string NationalGeographic = "National Geographic";
    /// <summary>
    /// Summary labels end in " : " so a number can follow.
    /// </summary>
    public const string TotalProductQuantityUsed = "Total Product Quantity Used : ";
    public const string TotalStormDrainsVisited = "Total Storm Drains Visited : ";
    public const string TotalNumberMarkedAsDry = "Total Number Marked as Dry : ";
    public const string TotalNumberMarkedAsTreated = "Total Number Marked as Treated : ";
    /// <summary>
    /// The member name has "Seconday" but the text is "SecondaryLayer".
    /// </summary>
    public const string SecondayLayerKey = "SecondaryLayer";
    /// <summary>
    /// Capitalised priority words; the lower-case forms are Low, Medium, High and Immediate.
    /// </summary>
    public const string LowKey = "Low";
    public const string MediumKey = "Medium";
    public const string HighKey = "High";
    public const string ImmediateKey = "Immediate";
    /// <summary>
    /// The text is "Measurement", matching the BottomMenuType member Measurement.
    /// </summary>
    public const string MeausurementKey = "Measurement";
    /// <summary>
    /// The texts are spelled "Strom" and equal the BottomMenuType member names
    /// RecordActivityStromDrain and RecordActivityStromDrainGroup.
    /// </summary>
    public const string RecordActivityStormDrain = "RecordActivityStromDrain";
    public const string RecordActivityStormDrainGroup = "RecordActivityStromDrainGroup";
    /// <summary>
    /// These texts equal the GeomType member names BarrierLine, ULVPolygon, NonFieldseeker and
    /// StormDrainUpdate. IsTreatmentDraw equals a BottomMenuType member name.
    /// </summary>
    public const string BarrierLine = "BarrierLine";
    public const string UlvPolygonKey = "ULVPolygon";
    public const string NonFieldseeker = "NonFieldseeker";
    public const string IsTreatmentDraw = "IsTreatmentDraw";
    public const string StormDrainUpdate = "StormDrainUpdate";
    /// <summary>
    /// Ends in a space so a unit can follow, for example "Please Enter Treat Area in acres".
    /// </summary>
    public const string PleaseEnterTreatAreaIn = "Please Enter Treat Area in ";
    public const string PleaseEnterQuantity = "Please enter Quantity.";
    public const string SufficientQuantityNotAvailableForThisProductKey = "Sufficient quantity is not available for this product.";
    /// <summary>
    /// Ends in a space so a number can follow.
    /// </summary>
    public const string MaximumQuantityAvailableKey = "Maximum available quantity ";
    /// <summary>
    /// Both texts end with a trailing space after the period.
    /// </summary>
    public const string SelectedStormDrainsUpdated = "Selected Storm Drains updated as Treated successfully. ";
    public const string SelectedStormDrainsNotUpdated = "Selected Storm Drains not updated as Treated successfully. ";
    public const string UnableToFetchTheInventoryDetails = "Unable to fetch the inventory details from the server. Please try again.";
    public const string OfflineMapLoaded = "Offline Map Loaded";
    public const string NoNearbyStormDrainFound = "No nearby Storm Drain found.";
    public const string StormDrainsFound = "Storm Drains Found.";
    /// <summary>
    /// Ends in ": " so the available amount can follow.
    /// </summary>
    public const string SufficientQuantityNotAvailableMessage = "Sufficient quantity is not available.Avialable quantity is: ";
    public const string StormDrainActivity = "Storm Drain Activity";
    public const string PleaseCheckTheLayerVisibility = "Please check the layer visibility.";
    /// <summary>
    /// Prompt for a day count.
    /// </summary>
    public const string PleaseInputLastDays = "Please input last X day(s)";
    public const string EnterNumericValues = "Enter numeric values";
    public const string FilterTimeEnabledData = "Filter Time-Enabled Data";
    public const string NoServiceRequestFound = "No Service request found";
    /// <summary>
    /// Heading texts. LandingLountName's text is "LandingLount Name", written exactly so.
    /// </summary>
    public const string PointName = "Point Name";
    public const string LineName = "Line Name";
    public const string PolygonName = "Polygon Name";
    public const string LandingLountName = "LandingLount Name";
    public const string SampleLocationName = "SampleLocation Name";
    public const string GenericHeadingLabel = "GenericHeadingLabel";
    public const string GenericInputLabel = "GenericInputLabel";
    /// <summary>
    /// The member name is RodantName but the text reads "Rodent Name".
    /// </summary>
    public const string RodantName = "Rodent Name";
    /// <summary>
    /// Inside this class the bare name DateTime means this string constant, so System.DateTime has
    /// to be written in full here. The same applies to other members that share a type's name, such
    /// as Version, Image, Label and Point.
    /// </summary>
    public const string DateTime = "Date & Time";
    public const string Technician = "Technician";
    public const string NotAvailable = "Not Available";
    /// <summary>
    /// Layer and query prompts for search flows.
    /// </summary>
    public const string SelectLayer = "Please select a layer";
    public const string SomethingWentWrongPleaseSelectLayer = "Something went wrong. Please select the layer.";
    public const string AddQuery = "Please add a Query.";
    public const string WantToSyncMap = "Do you want to sync the Map?";
    /// <summary>
    /// Layers and Legends end in a space, unlike LayersMenu and LegendsMenu. Inside this class the
    /// bare name Layers means this string, which is why the layer-name class is written with its
    /// full global:: path in the arrays below.
    /// </summary>
    public const string BaseLayer = "Base Layer";
    public const string Layers = "Layers ";
    public const string Legends = "Legends ";
    public const string SelectGroup = "Select Group";
    public const string SelectWebMap = "Select Webmap";
    /// <summary>
    /// Method-name strings padded with spaces. Joined after ExceptionMessage or ErrorMessage they
    /// name the place the failure occurred.
    /// </summary>
    public const string DownloadMapString = " DownloadMap ";
    public const string GetMapAreaData = " GetMapAreaData ";
    public const string LoadZones = " LoadZones ";
    public const string PreplannedMapAreaList = " PreplannedMapAreaList ";
    public const string BindOfflineAreaList = " BindOfflineAreaList ";
    public const string SyncronizeEditsAsync = " SyncronizeEditsAsync ";
    public const string CheckBox_CheckedChanged = " CheckBox_CheckedChanged ";
    public const string Job_JobChanged = " Job_JobChanged ";
    /// <summary>
    /// Starts with a newline, so the message text that follows goes on a new line.
    /// </summary>
    public const string ErrorMessageString = "\nError message: ";
    public const string InitializeServiceRequests = " InitializeServiceRequests ";
    public const string GetServiceRequestAllDataList = " GetServiceRequestAllDataList ";
    public const string DynamaicCriteriaOnLayerChanged = " DynamaicCriteriaOnLayerChanged ";
    public const string CheckLayerMode = " CheckLayerMode ";
    public const string FetchLayerData = " FetchLayerData ";
    public const string SelectExpression = "Select Expression";
    public const string ReadOfflineFile = " ReadOfflineFile ";
    public const string DeleteExistingPrefillData = " DeleteExistingPrefillData ";
    /// <summary>
    /// Sentence pieces: SomethingWrongIn + name + UseAnotherWebMap gives "Something wrong in X.
    /// Please use another Webmap".
    /// </summary>
    public const string SomethingWrongIn = "Something wrong in ";
    public const string UseAnotherWebMap = ". Please use another Webmap";
    public const string OnOAuthUserLogin_Clicked = " OnOAuthUserLogin_Clicked ";
    public const string InitializeSetting = " InitializeSetting ";
    public const string CheckMapConfiguration = " CheckMapConfiguration ";
    public const string KindlyFillMandatoryDetailsToContinueEnterpriseLogin = "Kindly fill all the mandatory details in the bottom setting popup to continue with Enterprise Login";
    public const string CreateCredentialAsync = " CreateCredentialAsync ";
    public const string BindProductQuantity = " BindProductQuantity ";
    public const string TransferClicked = " TransferClicked ";
    public const string ReviewClicked = " ReviewClicked ";
    public const string BindWebMapId = " BindWebMapId ";
    public const string ApplySetting = " ApplySetting ";
    public const string BindWebMapData = " BindWebMapData ";
    public const string BindWebMapGroupList = " BindWebMapGroupList ";
    /// <summary>
    /// Plain message text.
    /// </summary>
    public const string MapAutoSync = "Map is AutoSyncing, Please wait.";
    /// <summary>
    /// UserLogOut has a trailing space only, unlike its padded neighbours.
    /// </summary>
    public const string UserLogOut = "UserLogOut ";
    public const string SelectVehicleString = " SelectVehicle ";
    public const string BtnSaveSetting_Clicked = " BtnSaveSetting_Clicked ";
    public const string BindReviewList = " BindReviewList ";
    public const string GoToMapView = " GoToMapView ";
    public const string AddMenuType = " AddMenuType ";
    public const string ZoomToMapAsync = " ZoomToMapAsync ";
    public const string BindData = " BindData ";
    public const string OnReAssignRequest = " OnReAssignRequest ";
    /// <summary>
    /// Fail is a plain word with no spaces, unlike the padded status names around it.
    /// </summary>
    public const string Fail = "Fail";
    public const string OnUnAssignRequest = " OnUnAssignRequest ";
    public const string OpenStatus = " OpenStatus ";
    public const string OnRectifyRequest = " OnRectifyRequest ";
    public const string OnRejectRequest = " OnRejectRequest ";
    public const string RejectStatus = " RejectStatus ";
    public const string OnAcceptRequest = " OnAcceptRequest ";
    public const string AcceptedStatus = " AcceptedStatus ";
    public const string OnSubmit = " OnSubmit ";
    public const string InsufficientQuantityAvailable = "Insufficient quantity available.";
    /// <summary>
    /// A pair that wraps a name in quotes: EditToObject + "Trap 7" + Failed + "timeout" gives "Edit
    /// to Object 'Trap 7' failed: timeout".
    /// </summary>
    public const string EditToObject = "Edit to Object '";
    public const string Failed = "' failed: ";
    public const string SaveFeatureData = " SaveFeatureData ";
    /// <summary>
    /// Plain message text.
    /// </summary>
    public const string TransferForThisProductRefused = "Transfer for this product is refused until the negative balance is resolved.";
    public const string OnCancelled = " OnCancelled ";
    public const string InsertProductInventoryTransaction = " InsertProductInventoryTransaction ";
    public const string DataInsert = " DataInsert ";
    public const string ProductList = " ProductList ";
    public const string LoadTable = " LoadTable ";
    public const string TransferToClicked = " TransferToClicked ";
    public const string Click_OnTransferFrom = " Click_OnTransferFrom ";
    public const string TransferFromClicked = " TransferFromClicked ";
    public const string OnProductPicker_SelectionChanged = " OnProductPicker_SelectionChanged ";
    public const string TransferFromPicker_SelectionChanged = " TransferFromPicker_SelectionChanged ";
    public const string TransferToPicker_SelectionChanged = " TransferToPicker_SelectionChanged ";
    public const string getProduct = " getProduct ";
    public const string BtnOfflineMapClicked = " BtnOfflineMapClicked ";
    public const string ShowOfflineMapAsync = " ShowOfflineMapAsync ";
    public const string ShowFromOffline = " ShowFromOffline ";
    public const string LoadOfflineMap = " LoadOfflineMap ";
    public const string GetToolType = " GetToolType ";
    public const string GoToTruckInventory = " GoToTruckInventory ";
    public const string GoToRTW = " GoToRTW ";
    public const string GetMeasurement = " GetMeasurement ";
    public const string GetMeasurementResult = " GetMeasurementResult ";
    public const string DrawButtonClick = " DrawButtonClick ";
    public const string CreateGraphics = " CreateGraphics";
    public const string ClearAllGraphicsOverlay = " ClearAllGraphicsOverlay ";
    public const string UndoGeometry = " UndoGeometry ";
    public const string MeasurementDone = " MeasurementDone ";
    public const string GetGeometryByPoint = " GetGeometryByPoint ";
    public const string DrawIntialPointForLineAndPolygon = " DrawIntialPointForLineAndPolygon ";
    public const string OnSketchEditGeomChanged = " OnSketchEditGeomChanged ";
    public const string DisCardSearch = " DisCardSearch ";
    public const string SearchResultMapAsync = " SearchResultMapAsync: ";
    public const string ShowSelectFeature = " ShowSelectFeature ";
    public const string HighlightFeatures = " HighlightFeatures ";
    public const string ShowAllFigures = " ShowAllFigures: ";
    public const string BindProductInventoryTablesData = " BindProductInventoryTablesData ";
    public const string BindMapAreaList = " BindMapAreaList ";
    /// <summary>
    /// SelectZoneString is "Select Zone"; SelectZone is a full sentence asking the same thing.
    /// </summary>
    public const string SelectZoneString = "Select Zone";
    public const string Processing = "Processing...";
    /// <summary>
    /// Style key names for selected and unselected buttons.
    /// </summary>
    public const string SelectedButton = "SelectedButton";
    public const string UnSelectedButton = "UnSelectedButton";
    public const string DisableNavigationBar = " DisableNavigationBar ";
    public const string DisableBackOption = " DisableBackOption ";
    public const string GetOfflineAreaList = " GetOfflineAreaList ";
    public const string GetAllLayersByVisibility = " GetAllLayersByVisibility ";
    public const string MeasurementConvertion = " MeasurementConvertion ";
    public const string GetGeoDatabaseTableName = " GetGeoDatabaseTableName ";
    public const string InsertTrackLogData = " InsertTrackLogData ";
    public const string GetCurrentZoneMapArea = " GetCurrentZoneMapArea ";
    public const string GetFeatureLayerByName = " GetFeatureLayerByName ";
    public const string GetServiceFeatureTableByName = " GetServiceFeatureTableByName ";
    public const string GetWebMapTable = " GetWebMapTable ";
    public const string InitializeAppConfigurationDataAsync = " InitializeAppConfigurationDataAsync ";
    public const string GetMapAreaList = " GetMapAreaList ";
    public const string GetProductInventoryTablesData = " GetProductInventoryTablesData ";
    public const string GetAllFeaturesLayerInfoList = " GetAllFeaturesLayerInfoList ";
    public const string GetFeatureData = " GetFeatureData ";
    public const string GetUserGroupInformation = " GetUserGroupInformation ";
    public const string GetTechnicianList = " GetTechnicianList ";
    public const string CheckVehicleByUser = " CheckVehicleByUser ";
    public const string GetFeatureQueryResultByTableName = " GetFeatureQueryResultByTableName ";
    public const string GetServiceFeatureTableByTableName = " GetServiceFeatureTableByTableName ";
    public const string GetLineLengthByGeom = " GetLineLengthByGeom ";
    public const string GetPolygonAreaByGeom = " GetPolygonAreaByGeom ";
    public const string MeasurementConversion = " MeasurementConversion ";
    public const string EditFeature = " EditFeature ";
    public const string UpdateClosedStatus = " UpdateClosedStatus ";
    public const string GetCodedNameByCode = " GetCodedNameByCode ";
    public const string GetCodedValueByLayerName = " GetCodedValueByLayerName ";
    public const string AddBottomMenu = " AddBottomMenu ";
    public const string GetFieldsByLayerName = " GetFieldsByLayerName ";
    public const string GetLayerPopupDefinationByName = " GetLayerPopupDefinationByName ";
    public const string LoggedUser = " LoggedUser ";
    public const string GetCurrentUserCredential = " GetCurrentUserCredential ";
    public const string GetCurrentUserOAuthTokenCredential = " GetCurrentUserOAuthTokenCredential ";
    /// <summary>
    /// SettingLocalCulture and ReviewTodayWorkPage_Tapped have a trailing space only.
    /// </summary>
    public const string SettingLocalCulture = "SettingLocalCulture ";
    public const string GetProductInventoryDataList = " GetProductInventoryDataList ";
    public const string GetProductInventoryTransactionDataList = " GetProductInventoryTransactionDataList ";
    public const string OnEntryTextChanged = " OnEntryTextChanged ";
    public const string Mainmap_Tapped = " Mainmap_Tapped ";
    public const string Measure_Tapped = " Measure_Tapped ";
    public const string OnTruckInventory_Tapped = " OnTruckInventory_Tapped ";
    public const string ReviewTodayWorkPage_Tapped = "ReviewTodayWorkPage_Tapped ";
    public const string ManageOffline_Tapped = " ManageOffline_Tapped ";
    public const string btnOK_OnCliekd = " btnOK_OnCliekd ";
    /// <summary>
    /// Plain message text.
    /// </summary>
    public const string UnableToDeleteOfflineMapInUse = "Unable to delete, offline map is in use.";
    public const string OnDelete = " OnDelete ";
    public const string ReviewTodaysWorkString = " ReviewTodaysWork ";
    public const string PleaseFillAllFields = "Please fill all the fields";
    public const string OnResultItemSelected = " OnResultItemSelected ";
    public const string BindProductValues = " BindProductValues ";
    public const string MultiSelect_Toggled = " MultiSelect_Toggled ";
    public const string DropDownButton_Clicked = " DropDownButton_Clicked ";
    public const string SRTabTapped = " SRTabTapped ";
    public const string SRCollectionViewSelectionChanged = " SRCollectionViewSelectionChanged ";
    public const string showCrewOnlyCheckbox_CheckedChanged = " showCrewOnlyCheckbox_CheckedChanged ";
    public const string CancelButton_Clicked = " CancelButton_Clicked ";
    public const string SubmitButton_Clicked = " SubmitButton_Clicked ";
    public const string SaveFeaturesDataString = " SaveFeaturesData ";
    public const string BindProductReview = " BindProductReview ";
    public const string OnReviewSelected = " OnReviewSelected ";
    public const string InitialSetting = " InitialSetting ";
    public const string TransferFromChanged = " TransferFromChanged ";
    public const string TransferToChanged = " TransferToChanged ";
    public const string DashboardToMeasure = " DashboardToMeasure ";
    public const string OnlineToggleSwitch_Toggled = " OnlineToggleSwitch_Toggled ";
    public const string Refresh_Tapped = " Refresh_Tapped ";
    public const string Compass_Tapped = " Compass_Tapped ";
    public const string Gps_Tapped = " Gps_Tapped ";
    public const string OnLocationChanged = " OnLocationChanged ";
    public const string Tools_Tapped = " Tools_Tapped ";
    public const string ToolType = " ToolType ";
    public const string Undo_Tapped = " Undo_Tapped ";
    public const string Delete_Tapped = " Delete_Tapped ";
    /// <summary>
    /// Upper-case transaction words, distinct from the title-case forms.
    /// </summary>
    public const string STARTINGBALANCE = "STARTINGBALANCE";
    public const string ENDINGBALANCE = "ENDINGBALANCE";
    public const string RECONCILE = "RECONCILE";
    public const string TRANSFER = "TRANSFER";
    /// <summary>
    /// Column labels with spaces.
    /// </summary>
    public const string QuantityUnitString = "Quantity Unit";
    public const string ProductName = "Product Name";
    public const string StartingBalanceString = "StartingBalance";
    public const string EndingBalanceString = "EndingBalance";
    public const string InventoryLocationString = "InventoryLocation";
    /// <summary>
    /// Display texts.
    /// </summary>
    public const string SetAsDefaultString = "Set as default";
    public const string DefaultMapString = "Default Map";
    /// <summary>
    /// Capitalised status words.
    /// </summary>
    public const string Rectified = "Rectified";
    public const string Closed = "Closed";
    public const string SelectStatus = "Select Status";
    public const string SelectValue = "Select Value";
    public const string SelectLayerString = "Select Layer";
    public const string SelectAreaType = "Select Area Type";
    public const string OnDownloadOffline = " OnDownloadOffline ";
    public const string MapInitialize = " MapInitialize ";
    /// <summary>
    /// Upper-case words prefixed with FROM.
    /// </summary>
    public const string FROMSTARTINGBALANCE = "FROMSTARTINGBALANCE";
    public const string FROMENDINGBALANCE = "FROMENDINGBALANCE";
    /// <summary>
    /// These two formats use the same date with day and month in opposite order, so a string
    /// written with one and read with the other swaps day and month or fails when the day is over
    /// 12. "/" follows the culture date separator, while the hyphen in
    /// DateMonthYearFormatWithHyphen is literal.
    /// </summary>
    public const string DateMonthYearFormat = "dd/MM/yyyy";
    public const string MonthDateYearFormat = "MM/dd/yyyy";
    public const string SelectDate = "Select Date";
    public const string Tomorrow = "Tomorrow";
    public const string Yesterday = "Yesterday";
    public const string Day = "Day";
    /// <summary>
    /// These equal the text bool.ToString() produces ("True", "False"). bool.Parse ignores case, so
    /// it also reads them.
    /// </summary>
    public const string True = "True";
    public const string False = "False";
    public const string DateMonthYearFormatWithHyphen = "dd-MM-yyyy";
    public const string SelectDay = "Select Day";
    /// <summary>
    /// Single "M" month without a leading zero and a 12-hour clock: 14:05 in month 3 gives a string
    /// starting "3/" and ending "02:05 PM".
    /// </summary>
    public const string DateWithTimeFormat = "M/dd/yyyy hh:mm tt";
    public const string DateWithTimeFormatWithComma = "M/dd/yyyy, hh:mm tt";
    /// <summary>
    /// Lower-case key names with underscores in some and not in others (svaddtreatlimit,
    /// download_scale). Record_Status is the only mixed-case one.
    /// </summary>
    public const string download_scale = "download_scale";
    public const string svaddtreatlimit = "svaddtreatlimit";
    public const string restrictedinterval = "restrictedinterval";
    public const string sdcustomretreat = "sdcustomretreat";
    public const string sdtreatinterval = "sdtreatinterval";
    public const string sr_edit = "sr_edit";
    public const string sr_create = "sr_create";
    public const string sr_auto_assign = "sr_auto_assign";
    public const string Record_Status = "Record_Status";
    public const string svcopycomments = "svcopycomments";
    public const string show_ulvspray_tools = "show_ulvspray_tools";
    public const string treatmentareaprompt = "treatmentareaprompt";
    public const string searchoriginalsymbol = "searchoriginalsymbol";
    public const string domainsortalpha = "domainsortalpha";
    public const string offline_map_areas = "offline_map_areas";
    public const string measurement_system = "measurement_system";
    public const string scouting_interval = "scouting_interval";
    public const string landing_count_dur = "landing_count_dur";
    public const string larv_inspect_intrval = "larv_inspect_intrval";
    public const string no_spray_distance = "no_spray_distance";
    public const string history_days_limit = "history_days_limit";
    public const string tracklog_proximity = "tracklog_proximity";
    public const string timecardautoentry = "timecardautoentry";
    public const string srmovetolimit = "srmovetolimit";
    public const string sdmovetolimit = "sdmovetolimit";
    public const string lcdefaultspecies = "lcdefaultspecies";
    /// <summary>
    /// Capitalised key names.
    /// </summary>
    public const string RQInspectionSample = "RQInspectionSample";
    public const string RQInspection = "RQInspection";
    public const string RQTreatment = "RQTreatment";
    public const string addlocationlayer = "addlocationlayer";
    public const string addactivitylayer = "addactivitylayer";
    public const string tracklog_interval = "tracklog_interval";
    /// <summary>
    /// Message texts whose member names start with a lower-case letter.
    /// </summary>
    public const string ChangeQuantityFirst = "Please change quantity first.";
    public const string reallywanttoexitwillstopdownloading = "Do you really want to exit? This will stop downloading";
    public const string Alert = "Alert!";
    public const string BaseMapChanged = " Your default basemap is changed Successfully";
    public const string ContentView = "ContentView";
    public const string SettingsSavedSuccessfully = "Settings saved successfully";
    /// <summary>
    /// Prompt texts.
    /// </summary>
    public const string doYouWantToDrawTreatmentArea = "Do you want to draw treatment area";
    public const string commentsShouldOf250Characters = "Comments should be of 250 characters";
    public const string quantityShouldNotBeInNegative = "Quantity should not be in negative";
    /// <summary>
    /// Lower-case field-style names. The member name Pintlocid has text "pintlocid", written
    /// exactly so.
    /// </summary>
    public const string TotalAcres = "totalacres";
    public const string Lr = "lr";
    public const string Polygonlocid = "polygonlocid";
    public const string Linelocid = "linelocid";
    public const string Pintlocid = "pintlocid";
    /// <summary>
    /// Single key name.
    /// </summary>
    public const string MyCheckBox = "MyCheckBox";
    /// <summary>
    /// The text is "defaultMap", not the member name.
    /// </summary>
    public const string OfflineDefaultMap = "defaultMap";
    public const string FinishDateCannotBeLessThanStartDate = "Finish Date can not be less than Start Date";
    public const string pleaseEnterQuantityUpto = "Please enter quantity upto";
    /// <summary>
    /// Upper-case field-style names.
    /// </summary>
    public const string AveTempInUppercase = "AVETEMP";
    public const string WindSpeedInUppercase = "WINDSPEED";
    public const string RainGaugeInUppercase = "RAINGAUGE";
    public const string WindDirInUppercase = "WINDDIR";
    public const string ManhoursInUppercase = "MANHOURS";
    public const string RejectedSR = "Rejected Service Request";
    /// <summary>
    /// A key name and a loading text.
    /// </summary>
    public const string AllLayerLoaded = "AllLayerLoaded";
    public const string Layerloadingmessage = "Layer Loading in Progress, Please Wait...";
    public const string InspectionSiteName = "Inspection Site Name";
    public const string AvgLarvae = "Average Larvae";
    public const string Treatment = "Treatment";
    public const string StartDateTime = "Start Date & Time";
    public const string EndDateTime = "End Date & Time";
    /// <summary>
    /// Key forms paired with display texts. ManageOfflineMap's text is "Manage Offline".
    /// </summary>
    public const string DownloadOffline = "DownloadOffline";
    public const string ManageOffline = "ManageOffline";
    public const string DownloadOfflineMap = "Download Offline Map";
    public const string ManageOfflineMap = "Manage Offline";
    public const string TreatmentDetails = "Treatment Details";
    public const string SampleList = "Sample List";
    public const string TreatmentList = "Treatment List";
    public const string SampleActivitySites = "Sample Activity Sites";
    public const string TrapDataSites = "Trap Data Sites";
    public const string LandingCountSites = "Landing Count Sites";
    public const string SetupText = "Please hold on while we are loading data";
    /// <summary>
    /// Upper-case field-style names.
    /// </summary>
    public const string NotificationTimeStamp = "NOTIFICATIONTIMESTAMP";
    public const string reqProgramActions = "REQPROGRAMACTIONS";
    public const string reqFldNotes = "REQFLDNOTES";
    /// <summary>
    /// RodentLocation and RodentInspection hold display texts with a space; the "withoutspace"
    /// members hold the same words joined.
    /// </summary>
    public const string RodentLocation = "Rodent Location";
    public const string RodentLocationPoint = "RodentLocationPoint";
    public const string RodentLocationwithoutspace = "RodentLocation";
    public const string RodentLocationFieldCase = "fieldseekerservice_rodentlocation";
    public const string RodentInspectionwithoutspace = "RodentInspection";
    public const string RodentInspection = "Rodent Inspection";
    /// <summary>
    /// The text is "enablerodentcontrol", unlike the member name.
    /// </summary>
    public const string EnableRodantRelatedRecord = "enablerodentcontrol";
    #endregion

    #region Static Fields

    /// <summary>
    /// A single mutable number shared by every reader in the process. It starts at 0 and keeps
    /// whatever value was last written until something sets it again.
    /// </summary>
    public static double TotalQuantity = 0;

    /// <summary>
    /// One shared marker instance, red circle size 10. Every graphic given this object uses the
    /// same instance, so changing its properties affects all of them.
    /// </summary>
    public static SimpleMarkerSymbol MarkerSybol = new SimpleMarkerSymbol
    {
        Color = Color.Red,
        Size = 10,
        Style = SimpleMarkerSymbolStyle.Circle,
    };
    /// <summary>
    /// Same colour and shape as MarkerSybol but smaller (size 7).
    /// </summary>
    public static SimpleMarkerSymbol IntialPoint = new SimpleMarkerSymbol
    {
        Color = Color.Red,
        Size = 7,
        Style = SimpleMarkerSymbolStyle.Circle,
    };
    /// <summary>
    /// Red solid line, width 3.5.
    /// </summary>
    public static SimpleLineSymbol LineSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Red, 3.5);
    /// <summary>
    /// Must stay above PolygonSymbol. Static field initializers run in the order they appear, so
    /// moving it below would pass a null outline to the fill symbol.
    /// </summary>
    public static SimpleLineSymbol outlineSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Red, 3.5);
    /// <summary>
    /// Backward-diagonal fill in a transparent colour, so the hatch is not drawn and only the red
    /// outline shows. The fill holds outlineSymbol itself, so changing that outline changes this
    /// polygon symbol too.
    /// </summary>
    public static SimpleFillSymbol PolygonSymbol = new SimpleFillSymbol(SimpleFillSymbolStyle.BackwardDiagonal, Color.Transparent, outlineSymbol);
    /// <summary>
    /// Yellow square marker, size 7, used as the highlight counterpart of the red markers.
    /// </summary>
    public static SimpleMarkerSymbol HighLightPoint = new SimpleMarkerSymbol
    {
        Color = Color.Yellow,
        Size = 7,
        Style = SimpleMarkerSymbolStyle.Square,
    };
    /// <summary>
    /// Yellow counterpart of LineSymbol, same width of 3.5.
    /// </summary>
    public static SimpleLineSymbol HeighlightLine = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid,Color.Yellow, 3.5);
    /// <summary>
    /// Must be declared before HighLightPolygon for the same initializer-order reason as
    /// outlineSymbol.
    /// </summary>
    public static SimpleLineSymbol HighLightPolygonoutline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Yellow, 3.5);
    /// <summary>
    /// Transparent hatch with a yellow outline, mirroring PolygonSymbol.
    /// </summary>
    public static SimpleFillSymbol HighLightPolygon = new SimpleFillSymbol(SimpleFillSymbolStyle.BackwardDiagonal, Color.Transparent, HighLightPolygonoutline);

    /// <summary>
    /// Entries equal the consts SiteVisitKey, LandingCountKey, FieldScouting, TrapDataKey,
    /// ActivitiesAndTimeString, QAActivityInLowerCase, StormDrainTreatment and SampleActivity. The
    /// arrays are plain static arrays, so any code can replace an element at run time.
    /// </summary>
    public static string[] RecordActivityTypes = { "Site Visit", "Landing Count", "Field Scouting", "Trap Data", "Activities and Time" ,"QA Activity","Storm Drain Treatment","Sample Activity"};
    /// <summary>
    /// Order matters to any code that picks an entry by index. Each entry equals one of the
    /// location constants noted earlier.
    /// </summary>
    public static string[] CreateNewLocation = { "Point", "Line", "Polygon","Proposed Treatment Area","Service Request" , "ULV Spray Treatment" ,"Barrier Spray Treatment","Trap Location","Landing Count Location","Sample Location","Storm Drain" };
    /// <summary>
    /// OfflineTools is Tools without "Manage Offline". It also writes "On-Truck Inventory" with a
    /// capital T where Tools has "On-truck", so an ordinal comparison between the two lists fails
    /// for that entry.
    /// </summary>
    public static string[] Tools = { "On-truck Inventory", "Review Today's work", "Field Scouting", "Manage Offline", "Measure", "Treatment Product Calculator","Record Activity" };
    public static string[] OfflineTools = { "On-Truck Inventory", "Review Today's work", "Field Scouting", "Measure", "Treatment Product Calculator", "Record Activity" };
    /// <summary>
    /// Display texts for base maps. "Imagery with Transportation" differs from the const
    /// ImageryWithTransportation text.
    /// </summary>
    public static string[] BaseMapeTiles = { "Imagery", "Imagery with Transportation", "Streets", "Topographic", "Light Grey Canvas", "National Geographic" };
    /// <summary>
    /// The first entry is a title-like text rather than a layer name. The remaining entries come
    /// from the fully qualified layer-name constants, with a few literal layer names in between and
    /// at the end.
    /// </summary>
    public static string[] SearchLayer = { "Search Layer", global::FieldSeeker.Models.AppSetting.Layers.LocationTracking, global::FieldSeeker.Models.AppSetting.Layers.MaintenanceActivity, global::FieldSeeker.Models.AppSetting.Layers.Tracklog, global::FieldSeeker.Models.AppSetting.Layers.BeeHives, global::FieldSeeker.Models.AppSetting.Layers.TimeCard, global::FieldSeeker.Models.AppSetting.Layers.FieldScoutingLog, global::FieldSeeker.Models.AppSetting.Layers.QAMosquitoInspection, global::FieldSeeker.Models.AppSetting.Layers.QALarvCount, global::FieldSeeker.Models.AppSetting.Layers.QAProductObservation, global::FieldSeeker.Models.AppSetting.Layers.ServiceRequest, global::FieldSeeker.Models.AppSetting.Layers.TrapLocation, global::FieldSeeker.Models.AppSetting.Layers.LandingCountLocation, global::FieldSeeker.Models.AppSetting.Layers.SampleLocation, global::FieldSeeker.Models.AppSetting.Layers.ContainerRelate, global::FieldSeeker.Models.AppSetting.Layers.HabitatRelate,global::FieldSeeker.Models.AppSetting.Layers.PoolDetail,global::FieldSeeker.Models.AppSetting.Layers.Pool, global::FieldSeeker.Models.AppSetting.Layers.SpeciesAbundance, global::FieldSeeker.Models.AppSetting.Layers.InspectionSample,global::FieldSeeker.Models.AppSetting.Layers.InspectionSampleDetail, global::FieldSeeker.Models.AppSetting.Layers.MosquitoInspection, global::FieldSeeker.Models.AppSetting.Layers.TrapData, global::FieldSeeker.Models.AppSetting.Layers.LandingCount, global::FieldSeeker.Models.AppSetting.Layers.Treatment, global::FieldSeeker.Models.AppSetting.Layers.SampleCollection, global::FieldSeeker.Models.AppSetting.Layers.StormDrain,global::FieldSeeker.Models.AppSetting.Layers.WetlandsLine,global::FieldSeeker.Models.AppSetting.Layers.BarrierSpray,global::FieldSeeker.Models.AppSetting.Layers.BarrierSprayRoute,global::FieldSeeker.Models.AppSetting.Layers.ULVSprayRoute, global::FieldSeeker.Models.AppSetting.Layers.TreatmentArea, global::FieldSeeker.Models.AppSetting.Layers.RestrictedArea, "Quataza County Parcels" ,global::FieldSeeker.Models.AppSetting.Layers.ProposedTreatmentArea, "Zones2", "Zones" };
    /// <summary>
    /// Two choice words.
    /// </summary>
    public static string[] OptionSelectors = { "Any", "All" };
    /// <summary>
    /// Two-entry lists of options.
    /// </summary>
    public static string[] Measurement = { "Line", "Polygon" };
    public static string[] LayerMangerType = { "Basemap Select", "Layer Select" };
    /// <summary>
    /// Each of these four arrays has two entries, and the second is always "Draw in Partial Area".
    /// </summary>
    public static string[] SiteVisitOptions = { "Select Existing Nearby Locations", "Draw in Partial Area" };
    public static string[] CreateNewLocationPTA = { "Select Existing Nearby Polygons", "Draw in Partial Area" };
    public static string[] CreateNewLocationULV = { "Select Existing ULV Spray Route", "Draw in Partial Area" };
    public static string[] CreateNewLocationBarrier = { "Select Existing Barrier Spray Route", "Draw in Partial Area" }; 

    /// <summary>
    /// Two media choices.
    /// </summary>
    public static string[] MediaOptions = { "Click a Picture", "Choose from Gallery" };
    /// <summary>
    /// TreatmentOptions is TreatmentDrawOptions with a third choice, "Later".
    /// </summary>
    public static string[] TreatmentDrawOptions = {  "Yes" , "No"  };
    public static string[] TreatmentOptions = { "Yes", "No" ,"Later"  };
    /// <summary>
    /// Five file-type choices, one each for picture, video, PDF, document and spreadsheet.
    /// </summary>
    public static string[] fileOptions = { "Add Picture" , "Add Video", "Add PDF", "Add Document", "Add Spreadsheet" };

    /// <summary>
    /// Puts "Rodent Inspection" before "Activities and Time", the opposite order to
    /// SRActivityToolWithRodent.
    /// </summary>
    public static string[] ServiceRequestActivityTool = { "Trap Data", "Site Visit", "Landing Count","Rodent Inspection", "Activities and Time" };
    /// <summary>
    /// Two rejection reasons.
    /// </summary>
    public static string[] ServiceRequestRejectionReasions = { "Distance","Workload" };
    /// <summary>
    /// Three storm-drain options.
    /// </summary>
    public static string[] RecordActivityStromDrain = { "Treat nearby Storm Drains one by one", "Select a group of Storm Drains", "Treat from Map Pop-up" };

    /// <summary>
    /// Entries equal ZoomToLocation, ShowDirections, SiteVisit and ViewActivityHistory.
    /// </summary>
    public static string[] SearchMenuList = { "Zoom to Location", "Show Directions", "Site Visit", "View Activity History" };
    /// <summary>
    /// These six layer names are also the first six entries of ReviewLayerVisibility, which then
    /// adds literal layer names and the rodent location layer.
    /// </summary>
    public static string[] SearchLayerVisibility = {global::FieldSeeker.Models.AppSetting.Layers.PointLocation, global::FieldSeeker.Models.AppSetting.Layers.LineLocation, global::FieldSeeker.Models.AppSetting.Layers.PolygonLocation, global::FieldSeeker.Models.AppSetting.Layers.LandingCountLocation, global::FieldSeeker.Models.AppSetting.Layers.SampleLocation, global::FieldSeeker.Models.AppSetting.Layers.TrapLocation };
    public static string[] ReviewLayerVisibility = {global::FieldSeeker.Models.AppSetting.Layers.PointLocation, global::FieldSeeker.Models.AppSetting.Layers.LineLocation, global::FieldSeeker.Models.AppSetting.Layers.PolygonLocation, global::FieldSeeker.Models.AppSetting.Layers.LandingCountLocation, global::FieldSeeker.Models.AppSetting.Layers.SampleLocation, global::FieldSeeker.Models.AppSetting.Layers.TrapLocation,"MosquitoInspection", "TimeCard", "QAMosquitoInspection", "LandingCount", "TrapData", "SampleCollection", "BarrierSpray", "TreatmentArea", global::FieldSeeker.Models.AppSetting.Layers.RodentLocation };
    /// <summary>
    /// Operator phrases by field type: ten for numbers, eight for strings and fourteen for dates.
    /// Each list ends with "is blank" and "is not blank".
    /// </summary>
    public static string[] QueriesNumber = { "is", "is not", "is at least", "is less than", "is at most", "is greater than", "is between", "is not between", "is blank", "is not blank" };
    public static string[] QueriesString = { "is", "is not", "starts with", "ends with", "contains", "does not contain", "is blank", "is not blank" };
    public static string[] QueriesDate = { "is on", "is not on", "is in", "is not in", "is before", "is after", "is on or before", "is on or after", "in the last", "not in the last", "is between", "is not between", "is blank", "is not blank" };
    /// <summary>
    /// Two options for selecting storm drains.
    /// </summary>
    public static string[] StormDrainSelection = { "Select One Storm Drain from Map", "Select All Storm Drain from Map" };

    /// <summary>
    /// Each "…ActivityTool" array is the matching plain array with "Activities and Time" added at
    /// the end. PointLinePolygonQAActivityTool holds all three choices.
    /// </summary>
    public static string[] PointLinePolygonQaTool = {"Site Visit",
                                                 "QA Activity" };
    public static string[] PointLinePolygonActivityTool = {"Site Visit",
                                                 "Activities and Time" };
    public static string[] PointLinePolygonSiteVisitTool = { "Site Visit" };                                            
    public static string[] PointLinePolygonQAActivityTool = { "Site Visit",
                                                 "QA Activity" ,
                                                 "Activities and Time" };
    public static string[] TrapLocationActivityTool = { "Trap Data" ,
                                                 "Activities and Time"} ;
    public static string[] TrapLocationTool = { "Trap Data"};
    public static string[] LandingCountActivityTool = { "Landing Count" ,
                                                 "Activities and Time"};
    public static string[] LandingCountTool = {  "Landing Count" };

    /// <summary>
    /// SRActivityTool is SRTool plus "Activities and Time" at the end.
    /// </summary>
    public static string[] SRActivityTool = {  "Trap Data" , "Site Visit" ,  "Landing Count",
                                                 "Activities and Time"};
    public static string[] SRTool = { "Trap Data", "Site Visit", "Landing Count" };
    /// <summary>
    /// Here "Rodent Inspection" comes after "Activities and Time", so this array is not
    /// SRToolWithRodent with one entry appended.
    /// </summary>
    public static string[] SRActivityToolWithRodent = {  "Trap Data" , "Site Visit" ,  "Landing Count",
                                                 "Activities and Time" ,"Rodent Inspection"};
    public static string[] SRToolWithRodent = { "Trap Data", "Site Visit", "Landing Count" ,"Rodent Inspection" };                                             
    public static string[] SampleLocationActivityTool = {   "Sample Activity" ,
                                                 "Activities and Time"} ;
    public static string[] SampleLocationTool = {"Sample Activity" };

    /// <summary>
    /// Storm drain, QA and rodent tool pairs, each ending with "Activities and Time".
    /// </summary>
    public static string[] StormDrainActivityTool = {"Storm Drain Treatment","Activities and Time"};

    public static string[] QAActivityTool = { "QA Activity", "Activities and Time" };
    public static string[] RodentActivityTool = { "Rodent Inspection", "Activities and Time" };

    #endregion

    /// <summary>
    /// Members take the default values 0 to 8 in declaration order. Reordering them changes any
    /// value stored as a number. ToString() of a member gives its name, which equals a matching key
    /// string elsewhere, such as PLKey.
    /// </summary>
    public enum LocType
    {
        PL,
        PT,
        LN,
        SR,
        SAMPLELOC,
        TRAPLOC,
        LANDLOC,
        RL,
        RI
    }
    /// <summary>
    /// Members are numbered 0 to 5 in order. Accepted, Rejected, Closed and FieldRectified share
    /// names with members of ServiceRequestStatus.
    /// </summary>
    public enum MessageType
    {
        Accepted,
        Rejected,
        ActionUpdate,
        Closed,
        FieldRectified,
        Assigned
    }
    /// <summary>
    /// ACCEPTED is the only upper-case member, so ToString() yields "ACCEPTED". Enum.Parse without
    /// ignoreCase does not read "Accepted" into it.
    /// </summary>
    public enum ServiceRequestStatus
    {
        Open,
        Unverified,
        Assigned,
        FieldRectified,
        ACCEPTED,
        Rejected,
        Closed
    }
    /// <summary>
    /// Readonly only stops the field from being reassigned; entries can still be added or removed
    /// at run time. A duplicate key in this initializer throws while the type is initialised, which
    /// then makes every static field of AppConstant fail. Lookups are case-sensitive, and the
    /// indexer throws KeyNotFoundException for a missing key.
    /// </summary>
    public static readonly Dictionary<string, string> LayerAliasName = new()
    {

        {global::FieldSeeker.Models.AppSetting.Layers.LandingCount, "Landing Count"},
        {global::FieldSeeker.Models.AppSetting.Layers.SampleCollection, "Sample Collection"},
        {global::FieldSeeker.Models.AppSetting.Layers.SiteVisits,AppConstant.SiteVisitKey},
        {global::FieldSeeker.Models.AppSetting.Layers.TrapData, "Trap Data"},
        {global::FieldSeeker.Models.AppSetting.Layers.PointLocation,"PL"},
        {global::FieldSeeker.Models.AppSetting.Layers.LineLocation,"LN"},
        {global::FieldSeeker.Models.AppSetting.Layers.PolygonLocation,"PT"},
        {global::FieldSeeker.Models.AppSetting.Layers.ServiceRequest,"SR"},
        {global::FieldSeeker.Models.AppSetting.Layers.RodentLocation,"RL"},
        {global::FieldSeeker.Models.AppSetting.Layers.RodentInspection,"RI" },

    };

    /// <summary>
    /// Same initializer rules as LayerAliasName. The two spray-route entries use the layer name
    /// itself as their description.
    /// </summary>
    public static readonly Dictionary<string,string> LayersInformation = new()
    {
        { global::FieldSeeker.Models.AppSetting.Layers.LocationTracking, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.MaintenanceActivity, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.Tracklog, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.BeeHives, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.TimeCard, "Use this to log activity time for an icon in the field" },
         { global::FieldSeeker.Models.AppSetting.Layers.FieldScoutingLog, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.QAMosquitoInspection, "Use this for random sampling and other forms of QA" },
         { global::FieldSeeker.Models.AppSetting.Layers.QALarvCount, "" },
         { global::FieldSeeker.Models.AppSetting.Layers.QAProductObservation, "Use this to collect performance info, dead insects, after applying chemicals" },
         { global::FieldSeeker.Models.AppSetting.Layers.ServiceRequest, "Service request may be submitted to FieldSeeker Online or directly into this geodatabase" },
         { global::FieldSeeker.Models.AppSetting.Layers.TrapLocation,"Mosquito trap locations" },
         { global::FieldSeeker.Models.AppSetting.Layers.LandingCountLocation,"Mosquito landing count locations" },
         { global::FieldSeeker.Models.AppSetting.Layers.SampleLocation,"Mosquito or Rodent sample locations" },
         { global::FieldSeeker.Models.AppSetting.Layers.ContainerRelate,"Use this for adult surveillance that does not require an associated trap" },
         { global::FieldSeeker.Models.AppSetting.Layers.HabitatRelate,"Use this for mosquito adult surveillance or larval collection" },
        { global::FieldSeeker.Models.AppSetting.Layers.MosquitoInspection, "Please use this when inspecting habitat that cannot be broken into container, ditch, pool, storm drain, ovitrap, or mesohabitat" },
         { global::FieldSeeker.Models.AppSetting.Layers.TrapData,"Use this feature to manage information for individual mosquito traps that are placed in the field" },
         { global::FieldSeeker.Models.AppSetting.Layers.LandingCount, "Use this to collect landing count data" },
         { global::FieldSeeker.Models.AppSetting.Layers.Treatment,"Use this to monitor pesticide applications to water, making it easier track and review. It is also used for barrier applications." },
         { global::FieldSeeker.Models.AppSetting.Layers.SampleCollection,"Use this to record samples collected for arboviruses, other diseases, or rodents" },
         { global::FieldSeeker.Models.AppSetting.Layers.StormDrain,"Use this to track detailed information about individual storm drains in the field" },
         { global::FieldSeeker.Models.AppSetting.Layers.WetlandsLine,"Number of acres in the county that could qualify as wetlands. This is used for mapping wetland habitat with area treatment" },
         { global::FieldSeeker.Models.AppSetting.Layers.BarrierSpray,"Use this to track apply a ULV barrier spray treatment along a predetermined route, such as along a street." },
         { global::FieldSeeker.Models.AppSetting.Layers.BarrierSprayRoute,global::FieldSeeker.Models.AppSetting.Layers.BarrierSprayRoute },
         { global::FieldSeeker.Models.AppSetting.Layers.ULVSprayRoute,global::FieldSeeker.Models.AppSetting.Layers.ULVSprayRoute },
         { global::FieldSeeker.Models.AppSetting.Layers.TreatmentArea,"Use this to track and review an area treated for target pests" },
         { global::FieldSeeker.Models.AppSetting.Layers.RestrictedArea,"Use this to track restricted areas that cannot be treated due to environmental concerns, local regulations, proximity to schools or hospitals, etc. Refer to your program’s chain-of-command for SOPs regarding this table" },
    };

    /// <summary>
    /// Each member name matches a string constant in this class (MainMenu, Location, MoveToKey,
    /// IsTreatmentDraw, ServiceRequestAcceptedMenu, and the "Strom" storm-drain names), so
    /// ToString() output compares equal to that string.
    /// </summary>
    public enum BottomMenuType
    {
        MainMenu,
        Location,
        Measurement,
        RecordActivityStromDrain,
        RecordActivityStromDrainGroup,
        FieldScouting,
        ServiceRequestAcceptedMenu,
        MoveTo,
        IsTreatmentDraw
    }
    /// <summary>
    /// A member has the same name as its enum, which C# allows; it is written
    /// SiteVisitType.SiteVisitType.
    /// </summary>
    public enum SiteVisitType
    {
        SiteVisitType,
        QAActivityType
    }
    /// <summary>
    /// Create has value 0, so an unset FeaturesMode defaults to Create.
    /// </summary>
    public enum FeaturesMode
    {
        Create,
        Update,
        Delete,
        Information,
        ListMode,

    }
    /// <summary>
    /// AreaUnit has two members and LenthUnit two, numbered 0 and 1.
    /// </summary>
    public enum AreaUnit
    {
        Acres,
        KM
    }
    public enum LenthUnit
    {
        Miles,
        Feet
    }
    /// <summary>
    /// The first member, Point, has value 0, so an unset GeomType variable defaults to Point, not
    /// None. None is 12. Many member names match string constants, such as PTAPolygonKey and
    /// RodentLocationPoint.
    /// </summary>
    public enum GeomType
    {
        Point,
        Line,
        Polygon,
        PTAPolygon,
        ServicePoint,
        ULVPolygon,
        BarrierLine,
        TrapLocationPoint,
        LandingCountPoint,
        SampleLocationPoint,
        StormDrainPoint,
        RecordActivityStromDrainPolygon,
        /// <summary>
        /// Placed in the middle of the list, so adding members before it changes its number.
        /// </summary>
        None,
        NonFieldseeker,
        StormDrainUpdate,
        ServiceRequestUpdate,
        SVTreatmentArea,
        RodentLocationPoint
    }
    /// <summary>
    /// A long string literal in a plain static field. Unlike the constants, any code can reassign
    /// it at run time.
    /// </summary>
    public static string InfoIconSymbol = "iVBORw0KGgoAAAANSUhEUgAAABYAAAAWCAYAAADEtGw7AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsQAAA7EAZUrDhsAAAQRaVRYdFhNTDpjb20uYWRvYmUueG1wAAAAAAA8eDp4bXBtZXRhIHhtbG5zOng9ImFkb2JlOm5zOm1ldGEvIiB4OnhtcHRrPSJYTVAgQ29yZSA1LjQuMCI+CiAgIDxyZGY6UkRGIHhtbG5zOnJkZj0iaHR0cDovL3d3dy53My5vcmcvMTk5OS8wMi8yMi1yZGYtc3ludGF4LW5zIyI+CiAgICAgIDxyZGY6RGVzY3JpcHRpb24gcmRmOmFib3V0PSIiCiAgICAgICAgICAgIHhtbG5zOnhtcE1NPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvbW0vIgogICAgICAgICAgICB4bWxuczpzdFJlZj0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL3NUeXBlL1Jlc291cmNlUmVmIyIKICAgICAgICAgICAgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIgogICAgICAgICAgICB4bWxuczp0aWZmPSJodHRwOi8vbnMuYWRvYmUuY29tL3RpZmYvMS4wLyI+CiAgICAgICAgIDx4bXBNTTpEZXJpdmVkRnJvbSByZGY6cGFyc2VUeXBlPSJSZXNvdXJjZSI+CiAgICAgICAgICAgIDxzdFJlZjppbnN0YW5jZUlEPnhtcC5paWQ6NTM2Q0I0NzAxNTVGMTFFOEJERDJCRkExNkE5MjI5MUQ8L3N0UmVmOmluc3RhbmNlSUQ+CiAgICAgICAgICAgIDxzdFJlZjpkb2N1bWVudElEPnhtcC5kaWQ6NTM2Q0I0NzExNTVGMTFFOEJERDJCRkExNkE5MjI5MUQ8L3N0UmVmOmRvY3VtZW50SUQ+CiAgICAgICAgIDwveG1wTU06RGVyaXZlZEZyb20+CiAgICAgICAgIDx4bXBNTTpEb2N1bWVudElEPnhtcC5kaWQ6NTM2Q0I0NzMxNTVGMTFFOEJERDJCRkExNkE5MjI5MUQ8L3htcE1NOkRvY3VtZW50SUQ+CiAgICAgICAgIDx4bXBNTTpJbnN0YW5jZUlEPnhtcC5paWQ6NTM2Q0I0NzIxNTVGMTFFOEJERDJCRkExNkE5MjI5MUQ8L3htcE1NOkluc3RhbmNlSUQ+CiAgICAgICAgIDx4bXA6Q3JlYXRvclRvb2w+QWRvYmUgUGhvdG9zaG9wIENTNiAoV2luZG93cyk8L3htcDpDcmVhdG9yVG9vbD4KICAgICAgICAgPHRpZmY6T3JpZW50YXRpb24+MTwvdGlmZjpPcmllbnRhdGlvbj4KICAgICAgPC9yZGY6RGVzY3JpcHRpb24+CiAgIDwvcmRmOlJERj4KPC94OnhtcG1ldGE+Chtz2/cAAANkSURBVEhLtZV5SFRRGMXPPGfMHM2sRltQaVHLsv4wysBoJaggC7UQCmlfILFNI4wWWqiMiMD2bF9IIpXSsILIqKCSMisqKzPTzG1sdBxnnNt337v2xuk1//WDy7tzzjdn3rx77/d0jMB/wGNwyckjeH4mGzUv38FsBXhhTxpBEUEYPicBU9dnImDAQLnWHc3gkmOHcWF1mhw0ekoMRsYnwTQsEt5GPzR/+4oP9wpRejkXPzqAyfHTsPTmXeWLrvBgV7LGRbBkkvO2pAlFpebta2ZrtYhPjJUX5rHVVMtHa1ODUBW6Be8ZFSoXWRrqhaKSkzSTLSdvGY3ywnyhKhyMjZK9NnOzUFyCb2xcw1aQabfZhKLiIG0xeemBYOuMYIfGhgtHZW90KEv3U+9T4o+jpa4W17OysTjnOPTe3vIjcsWLNJMRsLYAtlYgJDZOOCoZL7/AbAFu79isCDz9VMIMtrmPvI7/xGF3sEspiaxoV6ZQ/iZvyzr5UXLktDU6HeYf3o/JqZuUX3Phcc5RODvsMBiN8DcFw2puxph5C+BlMIgKlfZfLVjVKwDbnjyE3lxTjV8kRscnKq4bTZ8r8OraBXx/XwdJB3TQHlxyuRNjk1NEhYqPfy+E9JPwqeQBpKaqSviQ2DdssOK6MWtnFlJu3gdfDO/eihY2boIy0SAoKho/37+F5LC2Qy9E+URo8PFBMXQ8mXxeaxoaIeta+AX2gc5ug6Tv6QOHEEF/VYuqp4/kRGcnMHCE9hHuwtLUCGboASkwJAztJDRUflYcDWpfldKWAzrtQP9RY4SqTd2bMpgiRkAKGDAI/iSU5eUqjgbV5RWQvGhCwaGxExVRA74rquqdGBI3SV4TxCTMwJ0dGbLpTkttLdpsNKFK/ijCp0xXDA2K922HL10Hj49TgpOyz6GykeHJ2RP8YzcaKj+C3yyHr20P/wB5/qYoX752QccBt3Yfwuzt6X8EGU+9IpX0VAlsrZ6uNF9Jo7yoQLgKe9x6hToj/nS3xu4tkLfKKysXsvOL5rGCrRtYh7VNOAq8u/GbajObheIWzDngoR+746kfe3yDcKK73iDhkbQzDLSY31FBB6b00nWPbxDN4C6eXT2HFxdPo4b2sbnaAqcT8A0EgoePROTsuZi4Kg3Gvv1EtSvAb94b2H95DtSWAAAAAElFTkSuQmCC";

}
