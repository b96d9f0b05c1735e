/*
 * Builds MAUI input controls for dynamically generated forms and loads the data those forms depend
 * on from ArcGIS sources. Each Create method builds one control, copies its ClassId into
 * AutomationId, and reports any exception to App Center Crashes. It then returns the control, or
 * null when construction failed before the control was assigned. The data methods find an offline
 * area's folder and search its geodatabases for a layer table, fill and cache the technician list
 * from offline data or the web map, list the web map's preplanned areas with their modification
 * times, and read per-area last-sync times from a text file. Shared form state lives in public
 * static fields, so every caller sees and changes the same instances.
 */
namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Public, static and mutable, starting at zero; none of the methods here read or write it
        /// or the next field.
        /// </summary>
        public static double tempStartingBalance = 0;

        public static double tempEndingBalance = 0;
        /// <summary>
        /// The portal sharing endpoint, the OAuth redirect and token endpoints, and the client
        /// credentials are public static strings, so any code can reassign them at run time; the
        /// methods below do not read them.
        /// </summary>
        public static string ArcGISOnlineUrl = "https://www.arcgis.com/sharing/rest";
        public static string AppClientId = "YOUR_APP_CLIENT_ID";
        public static string OAuthRedirectUrl = "https://www.arcgis.com/sharing/rest";
        public static string AccessTokenUrl = "https://www.arcgis.com/sharing/rest/oauth2/token";
        public static string AppClientSecret = "YOUR_APP_CLIENT_SECRET";

        /// <summary>
        /// Shared picker helper list for the whole process; because it is static, its contents last
        /// across pages until some caller clears or replaces it.
        /// </summary>
        public static List<FieldSeeker.Helpers.PickerHelper> ObjCustomQueryPickerHelperList = new List<FieldSeeker.Helpers.PickerHelper>();

        /// <summary>
        /// Static dictionaries keyed by field name with boxed values, shared by every form that
        /// uses Common; entries stay until removed, and Dictionary is not thread-safe, so use from
        /// several threads would need outside locking.
        /// </summary>
        public static Dictionary<string, object> Attributes = new Dictionary<string, object>();
        public static Dictionary<string, object> SiteVisitFilledAttributes = new Dictionary<string, object>();
        public static List<Dates> DateAndTimeList = new List<Dates>();

        public static List<FieldSeeker.Helpers.PickerHelper> ObjPickerHelperList = new List<FieldSeeker.Helpers.PickerHelper>();
        /// <summary>
        /// Static auto-property that defaults to false; like the fields above, its value outlives
        /// any single page.
        /// </summary>
        public static bool IsTreatedFromStormDrainForm { get; set; } = false;
        /// <summary>
        /// To Create Entry Dynamically.
        /// </summary>
        /// <param name="ClassID">Used as ID to understand which entry it is</param>
        /// <param name="IsPassword"> Check for it is password </param>
        /// <param name="IsEnabled">Checks for enable/disable</param>
        /// <param name="EntryText">Is there any Default Text to be Assigned</param>
        /// <param name="Placeholder"> is PlaceHolder required to be Set</param>
        /// <param name="EntryLength">Uses to find the EntryLength</param>
        public static Microsoft.Maui.Controls.Entry CreateEntry(string ClassID, bool IsPassword = false, bool IsEnabled = true, string EntryText = null, string Placeholder = null, bool IsNumeric = false, int EntryLength = 0)
        {
            // Stays null if the constructor or any setter throws, so callers must handle a null
            // return.
            Microsoft.Maui.Controls.Entry ObjEntry = null;
            try
            {
                //To check Which condition need to be Applied for the Entry
                if (EntryText == null && Placeholder == null && IsPassword == false)
                {
                    // Exactly one of the seven branches below fires for any input. Together they
                    // split on which of EntryText and Placeholder is set and on IsPassword, so
                    // although they are separate ifs rather than else-ifs, their order does not
                    // matter.
                    if (IsNumeric == false)
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            IsPassword = false,
                            IsEnabled = IsEnabled
                        };
                    }
                    else
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            IsPassword = false,
                            IsEnabled = IsEnabled,
                            Keyboard = Keyboard.Numeric

                        };
                    }
                }
                // This if has no braces; the if/else that follows is its whole body. Example:
                // CreateEntry("Qty-1", EntryText: "5", IsNumeric: true) lands in the else and gets
                // a numeric keyboard with the text 5.
                if (EntryText != null && Placeholder == null && IsPassword == false)
                    if (IsNumeric == false)
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            Text = EntryText,
                            IsPassword = false,
                            IsEnabled = IsEnabled
                        };
                    }
                    else
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            Text = EntryText,
                            IsPassword = false,
                            IsEnabled = IsEnabled,
                            Keyboard = Keyboard.Numeric
                        };
                    }
                if (EntryText == null && Placeholder != null && IsPassword == false)
                {
                    if (IsNumeric == false)
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            Placeholder = Placeholder,
                            IsPassword = false,
                            IsEnabled = IsEnabled
                        };
                    }
                    else
                    {
                        ObjEntry = new Microsoft.Maui.Controls.Entry()
                        {
                            ClassId = ClassID,
                            Placeholder = Placeholder,
                            IsPassword = false,
                            IsEnabled = IsEnabled,
                            Keyboard = Keyboard.Numeric
                        };
                    }
                }
                // The password branches ignore IsNumeric, so a password entry always uses the
                // default keyboard; the combined branch below does the same through its IsPassword
                // check.
                if (EntryText == null && Placeholder == null && IsPassword == true)
                {
                    ObjEntry = new Microsoft.Maui.Controls.Entry()
                    {
                        ClassId = ClassID,
                        IsPassword = true,
                        IsEnabled = IsEnabled
                    };
                }
                if (EntryText != null && Placeholder == null && IsPassword == true)
                {
                    ObjEntry = new Microsoft.Maui.Controls.Entry()
                    {
                        ClassId = ClassID,
                        Text = EntryText,
                        IsPassword = true,
                        IsEnabled = IsEnabled
                    };
                }
                if (EntryText == null && Placeholder != null && IsPassword == true)
                {
                    ObjEntry = new Microsoft.Maui.Controls.Entry()
                    {
                        ClassId = ClassID,
                        Placeholder = Placeholder,
                        IsPassword = true,
                        IsEnabled = IsEnabled
                    };
                }
                // When both EntryText and Placeholder are non-null, no branch above matches, so
                // the entry is created here with both values.
                if (ObjEntry == null)
                {
                    ObjEntry = new Microsoft.Maui.Controls.Entry()
                    {
                        ClassId = ClassID,
                        Text = EntryText,
                        Placeholder = Placeholder,
                        IsPassword = IsPassword,
                        IsEnabled = IsEnabled,
                        Keyboard = (IsNumeric && !IsPassword) ? Keyboard.Numeric : Keyboard.Default
                    };
                }
                // AutomationId mirrors ClassId so UI automation can find the control by the same
                // identifier the form logic uses; it is reached on every branch, because ObjEntry
                // is non-null here unless construction threw.
                ObjEntry.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return ObjEntry;
        }
        /// <summary>
        /// Dynamically creates a picker based on the provided items and class ID.
        /// </summary>
        /// <param name="items">The list of items to populate the picker.</param>
        /// <param name="ClassID">The class ID used to identify the picker.</param>
        /// <param name="IsEditable">Determines if the picker is editable.</param>
        /// <param name="Titles">Optional title for the picker.</param>
        /// <returns>A dynamically created Microsoft.Maui.Controls.Picker object.</returns>
        public static Microsoft.Maui.Controls.Picker CreatePicker(List<string> items, string ClassID, bool IsEditable, string Titles = null)
        {
            // Stays null when ClassID is null or empty, because the whole body is then skipped.
            Microsoft.Maui.Controls.Picker ObjPicker = null;
            try
            {
                // Validate the provided ClassID
                if (ClassID != null && ClassID != String.Empty)
                {
                    // Split the ClassID into segments using the '-' character
                    var segment = ClassID.Split('-');
                    // Create the picker with the provided title if it exists
                    if (Titles != null)
                    {
                        // Only the text before the first '-' names the placeholder: ClassID
                        // "Species-12" with a title gives the first item "Select species Type".
                        ObjPicker = new Microsoft.Maui.Controls.Picker { Title = Titles, ClassId = ClassID, IsEnabled = IsEditable };

                        // Add a default placeholder item if applicable
                        if (segment[0].ToLower() != FieldSeeker.Models.AppSetting.Field.AREAUNIT.ToLower())
                        {
                            ObjPicker.Items.Add("Select " + segment[0].ToString().ToLower() + " Type");
                        }

                        // Add each item to the picker
                        foreach (var item in items)
                        {
                            // A null items list throws here. The catch reports it, and the picker
                            // is returned already created but without SelectedIndex or
                            // AutomationId set.
                            ObjPicker.Items.Add(item);
                        }
                    }
                    else
                    {
                        // Create the picker without a title
                        ObjPicker = new Microsoft.Maui.Controls.Picker { ClassId = ClassID, IsEnabled = IsEditable };

                        // Add a default placeholder item if applicable
                        if (segment[0].ToLower() != FieldSeeker.Models.AppSetting.Field.AREAUNIT.ToLower())
                        {
                            // Unlike the titled branch, this one removes every occurrence of
                            // "type" before adding its own: ClassID "TrapType-3" becomes
                            // "traptype", then "trap", giving "Select trap Type" instead of
                            // "Select traptype Type".
                            string strText = segment[0].ToLower();
                            if (strText.Contains("type"))
                            {
                                strText = strText.Replace("type", "");
                            }
                            ObjPicker.Items.Add("Select " + strText + " Type");
                        }

                        // Add each item to the picker
                        foreach (var item in items)
                        {
                            ObjPicker.Items.Add(item);
                        }
                    }
                    // Set the default selection to the first item
                    ObjPicker.SelectedIndex = 0;

                    // Assign the ClassID to the picker
                    ObjPicker.AutomationId = ClassID;
                }
            }
            catch (Exception ex)
            {
                // Track any errors that occur
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Return the created picker
            return ObjPicker;
        }

        /// <summary>
        /// Dynamically creates a DatePicker with the provided settings.
        /// </summary>
        /// <param name="ClassID">The class ID used to identify the DatePicker.</param>
        /// <param name="IsEnable">Determines if the DatePicker is enabled.</param>
        /// <param name="PreventMinDate">Flag to set the minimum date.</param>
        /// <param name="Titles">Optional title for the DatePicker.</param>
        /// <param name="DateFormate">Optional date format string.</param>
        /// <returns>A dynamically created Microsoft.Maui.Controls.DatePicker object.</returns>
        public static DatePicker CreateDatePicker(string ClassID, bool IsEnable, bool PreventMinDate = true, string Titles = null, string DateFormate = null)
        {
            // Null if construction throws; callers receive null in that case.
            Microsoft.Maui.Controls.DatePicker ObjDatePicker = null;
            // A default-constructed DateTime is DateTime.MinValue, so with PreventMinDate the
            // minimum date is the earliest value DateTime can hold, not a server or current date.
            DateTime ServerMinDate = new DateTime();

            try
            {
                // Create the DatePicker with or without a minimum date
                if (PreventMinDate)
                {
                    // Format falls back to the app-wide AppSetting.DateFormats only when
                    // DateFormate is null; an empty string is passed through unchanged.
                    ObjDatePicker = new Microsoft.Maui.Controls.DatePicker
                    {
                        ClassId = ClassID,
                        Format = DateFormate == null ? FieldSeeker.Models.AppSetting.DateFormats : DateFormate,
                        MinimumDate = ServerMinDate.Date
                    };
                }
                else
                {
                    ObjDatePicker = new Microsoft.Maui.Controls.DatePicker
                    {
                        ClassId = ClassID,
                        Format = DateFormate == null ? FieldSeeker.Models.AppSetting.DateFormats : DateFormate,
                    };
                }

                // Set the enabled state
                ObjDatePicker.IsEnabled = IsEnable;

                // Assign the ClassID to the DatePicker
                ObjDatePicker.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                // Track any errors that occur
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Return the created DatePicker
            return ObjDatePicker;
        }


        /// <summary>
        /// Builds the project's CustomDatePick control and sets its FormatValue, using the same
        /// fallback to AppSetting.DateFormats as CreateDatePicker.
        /// </summary>
        public static FieldSeeker.Controls.CustomDatePick CreateCustomDatePicker(string ClassID, bool IsEnable, bool PreventMinDate = true, string Titles = null, string DateFormate = null)
        {
            ContentView ObjDatePicker = null;
            FieldSeeker.Controls.CustomDatePick ObjCustomDatePick = null;
            try
            {
                ObjCustomDatePick = new FieldSeeker.Controls.CustomDatePick
                {
                    ClassId = ClassID,
                    FormatValue = DateFormate == null ? FieldSeeker.Models.AppSetting.DateFormats : DateFormate,

                };
                // CustomDatePick is a ContentView; the enabled state and AutomationId are set
                // through that base reference.
                ObjDatePicker = ObjCustomDatePick;
                // Set the enabled state
                ObjDatePicker.IsEnabled = IsEnable;

                // Assign the ClassID to the DatePicker
                ObjDatePicker.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                // Track any errors that occur
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Return the created DatePicker
            return ObjCustomDatePick;
        }

        /// <summary>
        /// ShowTimeFrame goes to the constructor, while ClassId and FormatValue are set by the
        /// object initializer after construction has run.
        /// </summary>
        public static FieldSeeker.Controls.CustomDateTimePicker CreateCustomDateTimePicker(string ClassID, bool IsEnable, bool PreventMinDate = true, string Titles = null, string DateFormate = null, bool ShowTimeFrame = false)
        {
            FieldSeeker.Controls.CustomDateTimePicker ObjCustomDatePick = null;
            try
            {
                // Enablement is then written to the control's own isEnabled member, not the
                // inherited IsEnabled that the other factories set.
                ObjCustomDatePick = new FieldSeeker.Controls.CustomDateTimePicker(ShowTimeFrame)
                {
                    ClassId = ClassID,
                    FormatValue = DateFormate == null ? FieldSeeker.Models.AppSetting.DateFormats : DateFormate,

                };
                // Set the enabled state
                ObjCustomDatePick.isEnabled = IsEnable;

                // Assign the ClassID to the DatePicker
                ObjCustomDatePick.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                // Track any errors that occur
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            // Return the created DatePicker
            return ObjCustomDatePick;
        }

        /// <summary>
        /// Dynamically generates an Editor
        /// </summary>
        /// <param name="ClassID">This is Passed to identify which control is it</param>
        /// <param name="IsEnabled">This is Passed to Check for the enabled or Disabled Option</param>
        /// <param name="EntryText"> Any DefaultText To be Passed</param>
        /// <param name="Placeholder">placeholder if required to be Passed</param>
        public static Editor CreateEditor(string ClassID, bool IsEnabled = true, string EntryText = null, string Placeholder = null)
        {
            // Null on failure, like the other factories.
            Microsoft.Maui.Controls.Editor ObjEditor = null;
            try
            {
                if (EntryText == null)
                {
                    // With AutoSize set to TextChanges, the editor resizes its height as text is
                    // entered; a null Placeholder shows no hint.
                    ObjEditor = new Editor()
                    {
                        ClassId = ClassID,
                        IsEnabled = IsEnabled,
                        AutoSize = EditorAutoSizeOption.TextChanges,
                        Placeholder = Placeholder,
                    };
                }
                // The null and non-null tests are complementary, so exactly one of the two
                // branches runs; an empty string counts as text and takes this branch.
                if (EntryText != null)
                {
                    ObjEditor = new Editor()
                    {
                        ClassId = ClassID,
                        Text = EntryText,
                        IsEnabled = IsEnabled,
                        AutoSize = EditorAutoSizeOption.TextChanges,
                        Placeholder = Placeholder,
                    };

                }
                ObjEditor.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return ObjEditor;
        }
        /// <summary>
        /// Dyamically Master to Generate TimePicker
        /// </summary>
        public static Microsoft.Maui.Controls.TimePicker CreateTimePicker(string ClassID, bool IsEnable, string TimeFormate = null)
        {
            Microsoft.Maui.Controls.TimePicker ObjTimePicker = null;
            // A default DateTime has a TimeOfDay of zero, so every picker starts at midnight,
            // shown as 12:00 AM with the default format.
            DateTime ServerTime = new DateTime();
            string strTimeFormat = string.Empty;
            // Whatever the hour, the default format is "hh:mm tt", a 12-hour clock with an AM/PM
            // designator such as 02:05 PM.
            strTimeFormat = "hh:mm tt";
            try
            {
                // A null ClassID still yields a picker, only without ClassId; AutomationId is then
                // assigned null as well.
                if (ClassID != null)
                {
                    ObjTimePicker = new Microsoft.Maui.Controls.TimePicker
                    {
                        ClassId = ClassID,
                        Format = TimeFormate == null ? strTimeFormat : TimeFormate,
                        Time = ServerTime.TimeOfDay

                    };
                }
                else
                {
                    ObjTimePicker = new Microsoft.Maui.Controls.TimePicker()
                    {
                        Format = TimeFormate == null ? strTimeFormat : TimeFormate,
                        Time = ServerTime.TimeOfDay
                    };
                }
                ObjTimePicker.IsEnabled = IsEnable;
                ObjTimePicker.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            //retrun the Tempicker
            return ObjTimePicker;
        }

        /// <summary>
        /// Mirrors CreateTimePicker for the project's CustomTimePick control, writing the format
        /// into FormatValue; the initial Time is likewise midnight from a default DateTime.
        /// </summary>
        public static FieldSeeker.Controls.CustomTimePick CreateCustomTimePicker(string ClassID, bool IsEnable, string TimeFormate = null)
        {
            FieldSeeker.Controls.CustomTimePick ObjTimePicker = null;
            DateTime ServerTime = new DateTime();
            string strTimeFormat = string.Empty;
            // This uses the same default format as
            // CreateTimePicker.
            strTimeFormat = "hh:mm tt";
            try
            {
                if (ClassID != null)
                {
                    ObjTimePicker = new FieldSeeker.Controls.CustomTimePick
                    {
                        ClassId = ClassID,
                        FormatValue = TimeFormate == null ? strTimeFormat : TimeFormate,
                        Time = ServerTime.TimeOfDay

                    };
                }
                else
                {
                    ObjTimePicker = new FieldSeeker.Controls.CustomTimePick()
                    {
                        FormatValue = TimeFormate == null ? strTimeFormat : TimeFormate,
                        Time = ServerTime.TimeOfDay
                    };
                }
                // Here the inherited IsEnabled is set, unlike the isEnabled member used by
                // CreateCustomDateTimePicker.
                ObjTimePicker.IsEnabled = IsEnable;
                ObjTimePicker.AutomationId = ClassID;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            //retrun the Tempicker
            return ObjTimePicker;
        }

        /// <summary>
        /// Resolves the area's folder and passes the search to GetCorrectDatabaseFromLocalbyID.
        /// Returns null when no geodatabase there holds the layer with the named relationship, or
        /// when the search throws.
        /// </summary>
        public static async Task<Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable> GetGeoDatabaseTableNameByID(int layerID, string Area, string relationName)
        {
            Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable task1Table = null;

            var area = Area;
            // A null or empty Area falls back to the first entry of GetOfflineAreaList; that call
            // and the [0] index sit outside the try, so their exceptions reach the caller.
            if (String.IsNullOrEmpty(area))
            {
                var offlineArea = await GetOfflineAreaList();
                area = offlineArea[0];
            }
            try
            {
                // The folder is the app data directory plus the trimmed area name and "_Area":
                // Area " North " becomes "North_Area". If that folder does not exist,
                // Directory.GetFiles throws, the catch reports it, and null is returned.
                var strFolderPath = Path.Combine(FieldSeeker.Constants.FileHelperConstant.appDataDirectory.ToString(), area.TrimStart().TrimEnd() + "_Area");
                task1Table = await GetCorrectDatabaseFromLocalbyID(layerID, strFolderPath, relationName);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return task1Table;
        }

        private static async Task<Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable> GetCorrectDatabaseFromLocalbyID(int layer, string folderPath, string relationName)
        {
            // On iOS the search is skipped and null is returned at once, before any file access.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
            {
                return null;
            }
            // Lists every file in the folder and all subfolders. A name containing ".geodatabase"
            // anywhere, not only as the extension, qualifies, and files are tried in the order
            // GetFiles returns them.
            var dbList = System.IO.Directory.GetFiles(folderPath, "*", System.IO.SearchOption.AllDirectories).ToList();
            foreach (string db in dbList)
            {
                if ((db.Contains(".geodatabase")))
                {
                    try
                    {
                        // Open geo database at current db
                        var geodatabase = await Esri.ArcGISRuntime.Data.Geodatabase.OpenAsync(db);

                        // Get table data by layer
                        var tableData = geodatabase.GetGeodatabaseFeatureTable(layer);
                        // A table matches only if it exists for the layer id and, once loaded, has
                        // a relationship whose Name equals relationName exactly, with case
                        // counting; otherwise the next geodatabase is tried.
                        if (tableData != null)
                        {
                            // Load table data
                            await tableData.LoadAsync();

                            var info = tableData.LayerInfo.RelationshipInfos.FirstOrDefault(x => x.Name == relationName);
                            // On a match the geodatabase is left open, because the returned table
                            // belongs to it; the Close below runs only for geodatabases that did
                            // not match.
                            if (info != null) { return tableData; }

                        }
                        geodatabase.Close();
                    }
                    catch (Exception ex)
                    {
                        // Errors for one file are written to the console and the loop moves on, so
                        // one unreadable geodatabase does not stop the search.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// task to get technician list 
        /// </summary>
        public static async Task<List<FieldSeeker.Models.Technician>> GetFieldList()
        {
            // TechnicianList is a static cache, and a non-empty list is returned without a query.
            // An empty query result leaves the cache unchanged, so the next call queries again,
            // and this method can return null.
            if (FieldSeeker.Models.Technician.TechnicianList == null || FieldSeeker.Models.Technician.TechnicianList.Count == 0)
            {
                List<Esri.ArcGISRuntime.Data.Feature> features = new List<Esri.ArcGISRuntime.Data.Feature>();
                FieldSeeker.Models.Technician objTechnician = null;
                List<FieldSeeker.Models.Technician> TechnicianList = null;
                try
                {
                    // The where clause takes the form <Role field>='Technician' AND <Active
                    // field>=1; geometry is skipped because only attributes are read.
                    Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters
                    {
                        WhereClause = FieldSeeker.Models.AppSetting.Field.Role + "='Technician'" + " AND " + FieldSeeker.Models.AppSetting.Field.Active + "=" + "1",
                        ReturnGeometry = false,
                    };
                    // coreds as Export offline is out of coreds so added this check to query online before export offline
                    if (FieldSeeker.Models.AppSetting.IsOffline)
                    {
                        features = await GetFeatureData(queryParams, FieldSeeker.Models.AppSetting.Layers.Technician);
                    }
                    else
                    {
                        // Online, the table comes from GetWebMapTable, and a null table leaves
                        // features empty. LoadAll requests every field, so UserName and TechName
                        // are present on the results.
                        Esri.ArcGISRuntime.Data.ServiceFeatureTable table = await GetWebMapTable(FieldSeeker.Models.AppSetting.Layers.Technician, null);
                        if (table != null)
                        {
                            var fsfeaturequeryresult = await table.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                            var fields = fsfeaturequeryresult.Fields;
                            features = fsfeaturequeryresult.ToList();
                        }
                    }
                    if (features.Any())
                    {
                        TechnicianList = new List<FieldSeeker.Models.Technician>();
                        foreach (var feature in features)
                        {
                            // A blank role is written back as "Technician" into the feature's own
                            // attributes, changing the feature object in place.
                            if (feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Role) == null || feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Role).ToString() == "")
                            {
                                feature.Attributes[FieldSeeker.Models.AppSetting.Field.Role] = "Technician";
                            }
                            objTechnician = new FieldSeeker.Models.Technician();
                            // A missing or blank name leaves USERNAME or NAME at the Technician
                            // defaults; the technician is still added.
                            if (feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName) != null && feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName).ToString() != "")
                            {
                                objTechnician.USERNAME = feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName).ToString();
                            }
                            if (feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName) != null && feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName).ToString() != "")
                            {
                                objTechnician.NAME = feature.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName).ToString();
                            }
                            TechnicianList.Add(objTechnician);

                        }
                        // The cache is replaced only when at least one feature came back.
                        FieldSeeker.Models.Technician.TechnicianList = TechnicianList;
                    }

                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    // On failure the current cache, which may be null or empty, is returned, and
                    // the next call tries again.
                    return FieldSeeker.Models.Technician.TechnicianList;
                }

            }
            return FieldSeeker.Models.Technician.TechnicianList;
        }



        /// <summary>
        /// Lists the web map's preplanned offline areas with their title, last modification time in
        /// local time, and portal item id; it never returns null.
        /// </summary>
        public static async Task<List<FieldSeeker.Helpers.MapArea>> GetLastUpdateDatetimeofWebmap()
        {
            try
            {
                var task = await Esri.ArcGISRuntime.Tasks.Offline.OfflineMapTask.CreateAsync(FieldSeeker.Models.WebMapModel.Webmap);
                if (task == null) { return new List<FieldSeeker.Helpers.MapArea>(); }
                var mapAreas = await task.GetPreplannedMapAreasAsync();
                List<FieldSeeker.Helpers.MapArea> ObjMapAreaList = new List<FieldSeeker.Helpers.MapArea>();
                foreach (var mapArea in mapAreas)
                {
                    try
                    {
                        FieldSeeker.Helpers.MapArea ObjMapArea = new FieldSeeker.Helpers.MapArea();
                        // Each area is loaded first so its PortalItem is available. An area that
                        // fails to load or has no portal item is dropped silently, and the others
                        // are still returned.
                        await mapArea.LoadAsync();
                        ObjMapArea.AreaName = mapArea.PortalItem.Title;
                        // Modified is a DateTimeOffset; LocalDateTime converts it to the device's
                        // local time before it is stored.
                        ObjMapArea.LastUpdate = Convert.ToDateTime(mapArea.PortalItem.Modified.LocalDateTime);
                        ObjMapArea.itemid = mapArea.PortalItem.ItemId;
                        ObjMapAreaList.Add(ObjMapArea);
                    }
                    catch (Exception ex) { }
                }
                return ObjMapAreaList;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return new List<FieldSeeker.Helpers.MapArea>();
            }
        }



        /// <summary>
        /// Looks up the last offline sync time stored for an area, returning DateTime.MinValue when
        /// the file, the entry or the area cannot be resolved.
        /// </summary>
        public static async Task<DateTime> GetstoredSyncDate(string area)
        {
            try
            {
                var syncList = new List<SycnObject>();
                // The file holds comma-separated Area:seconds pairs in Unix time;
                // "North:60,South:x" yields one entry for North and skips South, whose number does
                // not parse.
                string date = await FieldSeeker.Helpers.FileHelper.ReadFileAsync("LastSyncOfflineDate.txt");
                if (!string.IsNullOrWhiteSpace(date?.ToString()))
                {
                    foreach (var item in date.ToString().Split(','))
                    {
                        // An entry must split into exactly two parts, so one with a second colon,
                        // or with none, is ignored silently.
                        var parts = item.Split(':');
                        if (parts.Length == 2)
                        {
                            var syncObject = new SycnObject
                            {
                                Area = parts[0]
                            };

                            if (long.TryParse(parts[1], out long unixTime))
                            {
                                // Unix seconds become local time. A number outside
                                // DateTimeOffset's range throws, and the catch then returns
                                // DateTime.MinValue for the whole lookup.
                                syncObject.StoredDate = DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
                            }
                            else
                            {
                                Console.WriteLine("Invalid timestamp: " + parts[1]);
                                continue; // Skip invalid entries
                            }

                            syncList.Add(syncObject);
                        }
                    }
                }

                // Extract the first part of the area name and find the corresponding sync object
                string areaKey = area.Split('_')[0];
                // Only the text before the first underscore is matched, so "North_Area" finds the
                // North entry. With duplicate areas the first in the file wins, and a null area
                // throws into the catch below.
                return syncList.FirstOrDefault(x => x.Area == areaKey)?.StoredDate ?? DateTime.MinValue;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetStoredSyncDate: " + ex.Message);
                return DateTime.MinValue;
            }
        }


    }
}
