/*
 * Saves the add-location form for one layer. It takes the attribute dictionary from
 * Common.Attributes, flags changed service-request fields and notification times, and checks
 * mandatory form controls. It then merges picker dates, joined issue and site-condition lists and
 * paired unit fields into that dictionary. Finally it either fills FeaturesSubmitModel for a new
 * feature or writes the edit, offline through Common.EditFeature or online through a service
 * feature table. ObjAttributesValueDictionary supplies the mode, object id and geometry, and is
 * the baseline for the notification-time checks. Afterwards the page pops itself, and a storm
 * drain newly marked treated raises CreateTreatment.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Compression;
using System.Text.Json;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    /// <summary>
    /// SaveFeaturesData
    /// </summary>   
    public async void SaveFeaturesData()
    {
        // The method is async void, so callers cannot await it or see its exceptions. Every
        // failure lands in the catch block at the end, which clears the busy flag and shows the
        // message; that includes missing dictionary keys, null values read with ToString and
        // failed parses further down.
        try
        {
            var locationtype = NewLocationType;
          

            Common.UpdateDateAndTimeInAttributesForPtaDraw();

            // Edits below go into this dictionary. ObjAttributesValueDictionary is read alongside
            // it as the record's earlier values, for the mode, object id, geometry and change
            // comparisons.
            var attributes = Common.Attributes;

            if (layerType == "ServiceRequest")
            {
                // Record-status flagging runs only for a service request in Information mode with
                // the record-status setting on. statusCheck, commentsCheck and estCompTimeCheck
                // hold earlier values of those three fields. The first field found to differ sets
                // the flag, and the else-if chain stops there because one change is enough.
                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && AppSetting.IsRecordStatus)
                {
                    // Check if any relevant property has changed
                    if (attributes.ContainsKey("STATUS") && attributes["STATUS"].ToString() != statusCheck)
                    {
                        // The flag is stored as a short 1 in ObjAttributesValueDictionary, not in
                        // attributes; the copy step below moves it across.
                        ObjAttributesValueDictionary["RECORDSTATUS"] = (short)1;
                    }
                    else if (attributes.ContainsKey("COMMENTS") && attributes["COMMENTS"].ToString() != commentsCheck)
                    {
                        ObjAttributesValueDictionary["RECORDSTATUS"] = (short)1;
                    }
                    else if (attributes.ContainsKey("ESTCOMPLETEDATE") &&
                            attributes["ESTCOMPLETEDATE"].ToString() != estCompTimeCheck)
                    {
                        ObjAttributesValueDictionary["RECORDSTATUS"] = (short)1;
                    }

                    // This copy runs whether or not a change was found, so an unchanged record
                    // keeps whatever RECORDSTATUS ObjAttributesValueDictionary already holds. That
                    // dictionary must contain the key or the lookup throws into the catch block.
                    // Inserting or overwriting avoids a duplicate-key error from Add.
                    if (!attributes.ContainsKey("RECORDSTATUS"))
                    {
                        attributes.Add("RECORDSTATUS", ObjAttributesValueDictionary["RECORDSTATUS"]);
                    }
                    else
                    {
                        attributes["RECORDSTATUS"] = ObjAttributesValueDictionary["RECORDSTATUS"];
                    }
                }
            }

            // Notification timestamps are kept only for service requests in Information mode whose
            // earlier values include a NOTIFICATIONTIMESTAMP entry. Both timestamps start at zero,
            // meaning unchanged, and are filled from the clock or from the stored JSON below.
            if (layerType == "ServiceRequest" && Featuresmode == AppConstant.FeaturesMode.Information.ToString() &&
              ObjAttributesValueDictionary.ContainsKey("NOTIFICATIONTIMESTAMP"))
            {
              
                var notificationTimestamp = new NotificationTimestamp()
                {
                    statusUpdateTimestamp = 0,
                    assigneeUpdateTimestamp = 0
                };

                // The status counts as changed when the earlier and edited values differ as
                // strings. The null-conditional ToString makes null on both sides compare equal.
                // If either dictionary lacks the field, the timestamp stays zero and is taken from
                // the stored JSON.
                if (ObjAttributesValueDictionary.TryGetValue(AppSetting.Field.Status, out var objStatus) &&
                    attributes.TryGetValue(AppSetting.Field.Status, out var finalStatus))
                {
                    if (objStatus?.ToString() != finalStatus?.ToString())
                    {
                        // Unix milliseconds in UTC, so the stored value does not depend on the
                        // device's time zone.
                        notificationTimestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }

                // The same comparison for the assigned technician runs independently of the status
                // check, so one save can refresh both timestamps.
                if (ObjAttributesValueDictionary.TryGetValue(AppSetting.Field.AssignedTech, out var objTech) &&
                    attributes.TryGetValue(AppSetting.Field.AssignedTech, out var finalTech))
                {
                    if (objTech?.ToString() != finalTech?.ToString())
                    {
                        notificationTimestamp.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }

                // Any timestamp still zero is filled from the previously stored JSON. Example: the
                // status changed, the technician did not, and the stored value has
                // statusUpdateTimestamp 100 and assigneeUpdateTimestamp 200. The status gets the
                // current time and the assignee keeps 200. When the stored entry is null,
                // unchanged timestamps stay zero.
                if (notificationTimestamp.statusUpdateTimestamp == 0 || notificationTimestamp.assigneeUpdateTimestamp == 0)
                {
                    if (ObjAttributesValueDictionary.TryGetValue("NOTIFICATIONTIMESTAMP", out var objTimeStamp) && objTimeStamp != null)
                    {
                        // Default JsonSerializer options match property names case-sensitively.
                        // The stored JSON must therefore use NotificationTimestamp's own property
                        // names, which is what the Serialize call below writes.
                        var timeStamp = JsonSerializer.Deserialize<NotificationTimestamp>(objTimeStamp.ToString());


                        if (notificationTimestamp.statusUpdateTimestamp == 0)
                        {
                            notificationTimestamp.statusUpdateTimestamp = timeStamp.statusUpdateTimestamp;
                        }

                        if (notificationTimestamp.assigneeUpdateTimestamp == 0)
                        {
                            notificationTimestamp.assigneeUpdateTimestamp = timeStamp.assigneeUpdateTimestamp;
                        }
                    }


                }


                // Serialized even when both timestamps are zero, which happens when neither field
                // changed and the stored entry is null; the key is overwritten or added as a JSON
                // string.
                var finalTimeStamp = System.Text.Json.JsonSerializer.Serialize(notificationTimestamp);

                attributes["NOTIFICATIONTIMESTAMP"] = finalTimeStamp;
            }

            // Validation, saving and navigation run only when the form layout exists. Without it,
            // the attribute changes above are made but nothing is written and the page stays open.
            if (MainFormLayout != null)
            {
                // Set before validation. Each early return below clears it again so the busy
                // indicator is not left on.
                addNewLocationViewModel.IsBusy = true;
                // Checks each form control for a blank value. A control's ClassId is split on "-":
                // part 0 is the attribute field name, and part 2 equal to "False" marks the field
                // as mandatory. Example: ClassId "STATUS-x-False" gives field STATUS, mandatory.
                // Controls that are not one of the four custom types keep an empty classnames
                // array and are never blank, so no index is read for them.
                foreach (var item in MainFormLayout.Children)
                {
                    var control = item.GetType().Name;
                    var IsBlank = false;
                    var classnames = new string[] { };

                    if (control == "CustomEntryField")
                    {
                        var entryControl = (CustomEntryField)item;
                        classnames = entryControl.ClassId.Split("-");
                        // IsNullOrWhiteSpace also covers null and empty text, so text made only of
                        // spaces counts as blank.
                        if (string.IsNullOrEmpty(entryControl.Text) || string.IsNullOrWhiteSpace(entryControl.Text))
                        {
                            IsBlank = true;
                        }
                    }
                    else if (control == "CustomEditor")
                    {
                        var entryControl = (CustomEditor)item;
                        classnames = entryControl.ClassId.Split("-");

                        if (string.IsNullOrEmpty(entryControl.Text) || string.IsNullOrWhiteSpace(entryControl.Text))
                        {
                            IsBlank = true;
                        }
                    }
                    else if (control == "CustomPicker")
                    {
                        // SelectedIndex 0 counts as blank as well as -1, so the first picker entry
                        // is treated as no choice.
                        var selectedIndex = ((CustomPicker)item).SelectedIndex;
                        classnames = ((CustomPicker)item).ClassId.Split("-");
                        if (selectedIndex <= 0)
                        {
                            IsBlank = true;

                        }
                    }
                    else if (control == "CustomDateTimePicker")
                    {
                        // The picker is stored in the objDatePicker field rather than a local, so
                        // after the loop the field refers to the last date picker in the layout.
                        objDatePicker = (CustomDateTimePicker)item;
                        classnames = objDatePicker.ClassId.Split("-");
                        // A visible date grid means a value was chosen. Its date, plus the time of
                        // day when the time frame is shown, is written straight into attributes
                        // under the control's field name. A hidden grid on a mandatory control
                        // counts as blank.
                        if (objDatePicker.IsDateTimeGridVisible)
                        {
                            var formattedDate = DateTime.Now;

                            DateTime date = objDatePicker.DateValue;
                            if (objDatePicker.IsTimeFrameVisible)
                            {
                                // Keeps only the calendar date of DateValue and adds TimeValue.
                                // Example: a date with TimeValue of 14 hours 30 minutes gives that
                                // day at 14:30. Converting through ToString and Convert.ToDateTime
                                // uses the current culture in both directions, and the default
                                // string form drops fractions of a second.
                                var convertTime = new DateTime(date.Year, date.Month, date.Day);
                                convertTime = convertTime.Add(objDatePicker.TimeValue);
                                formattedDate = Convert.ToDateTime(convertTime.ToString());

                                if (attributes.ContainsKey(classnames[0]))
                                {
                                    attributes[classnames[0]] = formattedDate;
                                }
                                else
                                {
                                    attributes.Add(classnames[0], formattedDate);

                                }

                            }
                            else
                            {
                                // Without the time frame, DateValue is stored as it is, including
                                // any time part it carries.
                                if (attributes.ContainsKey(classnames[0]))
                                {
                                    attributes[classnames[0]] = date;

                                }
                                else
                                {
                                    attributes.Add(classnames[0], date);
                                }


                            }
                        }
                        else if (classnames[2].ToString() == "False")
                        {
                            // Reached only for a hidden date grid whose third ClassId part is
                            // exactly "False". This test is case-sensitive, while the one below
                            // ignores case.
                            IsBlank = true;
                        }
                    }
                    // A blank mandatory control stops the save at once: the remaining controls are
                    // not checked and nothing is written. A blank optional control is simply
                    // passed over.
                    if (IsBlank)
                    {
                        if (classnames[2].ToLower().ToString() == "False".ToLower())
                        {
                            addNewLocationViewModel.IsBusy = false;
                            await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;
                        }
                    }

                }

                // Re-reads Common.Attributes before the merge steps. The joined lists, unit
                // conversions and the create or edit write below all use this dictionary.
                attributes = Common.Attributes;

                //Issues Reported
                string IssuesReportedString = string.Empty;

                // Items are joined with "| " and no trailing separator. Example: items "A", "B"
                // and "C" give "A| B| C", and an empty list leaves the string empty.
                foreach (var item in IssueReportedList)
                {
                    if (string.IsNullOrEmpty(IssuesReportedString))
                    {
                        IssuesReportedString = item;
                    }
                    else
                    {
                        IssuesReportedString = IssuesReportedString + "| " + item;
                    }
                }

                // Added only when the key is absent and something was selected. A value already in
                // attributes is never replaced, and an empty selection adds nothing.
                if (!attributes.ContainsKey("ISSUESREPORTED") && !string.IsNullOrEmpty(IssuesReportedString))
                {
                    attributes.Add("ISSUESREPORTED", IssuesReportedString);
                }

                //site condition
                string SiteConditionString = string.Empty;

                foreach (var item in SiteConditionList)
                {
                    if (string.IsNullOrEmpty(SiteConditionString))
                    {
                        SiteConditionString = item;
                    }
                    else
                    {
                        SiteConditionString = SiteConditionString + "| " + item;
                    }
                }

                // Follows the same rule as ISSUESREPORTED: an existing SITECOND value wins, and an
                // empty list adds nothing.
                if (!attributes.ContainsKey("SITECOND") && !string.IsNullOrEmpty(SiteConditionString))
                {
                    attributes.Add("SITECOND", SiteConditionString);
                }

                //Hectares and Acres validation update
                if (AppSetting.AcresHectaresBothPresent)
                {

                    // Fills one area field from the other. The else-if chain runs only the first
                    // matching case, in this order: ACRES present but null, then HECTARES present
                    // but null, then HECTARES missing, then ACRES missing. When both keys hold
                    // values nothing changes, so a pair that disagrees is kept as entered.
                    if (((attributes.ContainsKey(AppSetting.Field.ACRES) && attributes[AppSetting.Field.ACRES] == null)))
                    {
                        if (attributes.ContainsKey(AppSetting.Field.HECTARES) && attributes[AppSetting.Field.HECTARES] != null)
                        {

                            var ConvertedAcreValue = Convert.ToDouble(attributes[AppSetting.Field.HECTARES]) / AppConstant.ACRS_TO_HACTARES;
                            // Reparsing the current-culture string of the result gives a double
                            // again, so the stored attribute is numeric.
                            var actreValue = double.Parse(ConvertedAcreValue.ToString(), NumberStyles.Any);


                            attributes[AppSetting.Field.ACRES] = actreValue;
                        }


                    }
                    else if ((attributes.ContainsKey(AppSetting.Field.HECTARES) && attributes[AppSetting.Field.HECTARES] == null))
                    {
                        if (attributes.ContainsKey(AppSetting.Field.ACRES) && attributes[AppSetting.Field.ACRES] != null)
                        {
                            var ConvertedHectares = Convert.ToDouble(attributes[AppSetting.Field.ACRES]) * AppConstant.ACRS_TO_HACTARES;
                            var hectaresValue = double.Parse(ConvertedHectares.ToString(), NumberStyles.Any);
                            attributes[AppSetting.Field.HECTARES] = hectaresValue;
                        }

                    }
                    else if (!attributes.ContainsKey(AppSetting.Field.HECTARES))
                    {
                        // Adds HECTARES only when ACRES holds a value. When both keys are missing
                        // this case matches and adds nothing, so the ACRES-missing case below is
                        // never reached.
                        if (attributes.ContainsKey(AppSetting.Field.ACRES) && attributes[AppSetting.Field.ACRES] != null)
                        {
                            var ConvertedHectares = Convert.ToDouble(attributes[AppSetting.Field.ACRES]) * AppConstant.ACRS_TO_HACTARES;
                            var hectaresValue = double.Parse(ConvertedHectares.ToString(), NumberStyles.Any);

                            attributes.Add(AppSetting.Field.HECTARES, hectaresValue);
                        }


                    }
                    else if (!attributes.ContainsKey(AppSetting.Field.ACRES))
                    {
                        if (attributes.ContainsKey(AppSetting.Field.HECTARES) && attributes[AppSetting.Field.HECTARES] != null)
                        {
                            var ConvertedAcreValues = Convert.ToDouble(attributes[AppSetting.Field.HECTARES]) / AppConstant.ACRS_TO_HACTARES;
                            var actreValues = double.Parse(ConvertedAcreValues.ToString(), NumberStyles.Any);


                            attributes.Add(AppSetting.Field.ACRES, actreValues);
                        }
                    }
                }

                //MeterFeet validation
                if (AppSetting.LineMeterFeetBothPresent)
                {
                    // Length and width are each filled from their partner field, using the same
                    // four-case order as the area fields. Feet from meters divides by
                    // AppConstant.Feet_To_Meter, and meters from feet multiplies by it. Length and
                    // width are handled independently, so one save can fill both.
                    if (((attributes.ContainsKey("LENGTH_FT") && attributes["LENGTH_FT"] == null)))
                    {
                        // Length has no mandatory rule. When both length keys are present and
                        // null, this case matches and nothing is filled.
                        if (attributes.ContainsKey("LENGTH_METERS") && attributes["LENGTH_METERS"] != null)
                        {

                            var ConvertedFeetValue = Convert.ToDouble(attributes["LENGTH_METERS"]) / AppConstant.Feet_To_Meter;
                            var feetValue = double.Parse(ConvertedFeetValue.ToString(), NumberStyles.Any);


                            attributes["LENGTH_FT"] = feetValue;
                        }

                    }
                    else if ((attributes.ContainsKey("LENGTH_METERS") && attributes["LENGTH_METERS"] == null))
                    {
                        if (attributes.ContainsKey("LENGTH_FT") && attributes["LENGTH_FT"] != null)
                        {
                            var ConvertedMeterValue = Convert.ToDouble(attributes["LENGTH_FT"]) * AppConstant.Feet_To_Meter;
                            var meterValue = double.Parse(ConvertedMeterValue.ToString(), NumberStyles.Any);

                            attributes["LENGTH_METERS"] = meterValue;
                        }


                    }
                    else if (!attributes.ContainsKey("LENGTH_FT"))
                    {
                        if (attributes.ContainsKey("LENGTH_METERS") && attributes["LENGTH_METERS"] != null)
                        {
                            var ConvertedFeetValue = Convert.ToDouble(attributes["LENGTH_METERS"]) / AppConstant.Feet_To_Meter;
                            var feetValue = double.Parse(ConvertedFeetValue.ToString(), NumberStyles.Any);

                            attributes.Add("LENGTH_FT", feetValue);
                        }


                    }
                    else if (!attributes.ContainsKey("LENGTH_METERS"))
                    {
                        if (attributes.ContainsKey("LENGTH_FT") && attributes["LENGTH_FT"] != null)
                        {
                            var ConvertedMeterValue = Convert.ToDouble(attributes["LENGTH_FT"]) * AppConstant.Feet_To_Meter;
                            var meterValue = double.Parse(ConvertedMeterValue.ToString(), NumberStyles.Any);

                            attributes.Add("LENGTH_METERS", meterValue);
                        }
                    }

                    // Width alone has a mandatory rule. When WIDTH_FT is present and null and
                    // WIDTH_METERS is present without a value, the save stops with the
                    // mandatory-details alert before anything is written. An absent WIDTH_METERS
                    // key does not trigger it.
                    if (((attributes.ContainsKey("WIDTH_FT") && attributes["WIDTH_FT"] == null)))
                    {
                        if (attributes.ContainsKey("WIDTH_METERS") && attributes["WIDTH_METERS"] != null)
                        {

                            var ConvertedFeetValue = Convert.ToDouble(attributes["WIDTH_METERS"]) / AppConstant.Feet_To_Meter;
                            var feetValue = double.Parse(ConvertedFeetValue.ToString(), NumberStyles.Any);


                            attributes["WIDTH_FT"] = feetValue;
                        }
                        else if (attributes.ContainsKey("WIDTH_METERS") && (attributes["WIDTH_METERS"] == null || attributes["WIDTH_METERS"].ToString() == ""))
                        {
                            // The busy flag is cleared before awaiting the alert, so the form is
                            // usable again after the return.
                            addNewLocationViewModel.IsBusy = false;
                            await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;
                        }
                    }
                    else if ((attributes.ContainsKey("WIDTH_METERS") && attributes["WIDTH_METERS"] == null))
                    {
                        if (attributes.ContainsKey("WIDTH_FT") && attributes["WIDTH_FT"] != null)
                        {
                            var ConvertedMeterValue = Convert.ToDouble(attributes["WIDTH_FT"]) * AppConstant.Feet_To_Meter;
                            var meterValue = double.Parse(ConvertedMeterValue.ToString(), NumberStyles.Any);

                            attributes["WIDTH_METERS"] = meterValue;
                        }


                    }
                    else if (!attributes.ContainsKey("WIDTH_FT"))
                    {
                        if (attributes.ContainsKey("WIDTH_METERS") && attributes["WIDTH_METERS"] != null)
                        {
                            var ConvertedFeetValue = Convert.ToDouble(attributes["WIDTH_METERS"]) / AppConstant.Feet_To_Meter;
                            var feetValue = double.Parse(ConvertedFeetValue.ToString(), NumberStyles.Any);

                            attributes.Add("WIDTH_FT", feetValue);
                        }


                    }
                    else if (!attributes.ContainsKey("WIDTH_METERS"))
                    {
                        if (attributes.ContainsKey("WIDTH_FT") && attributes["WIDTH_FT"] != null)
                        {
                            var ConvertedMeterValue = Convert.ToDouble(attributes["WIDTH_FT"]) * AppConstant.Feet_To_Meter;
                            var meterValue = double.Parse(ConvertedMeterValue.ToString(), NumberStyles.Any);

                            attributes.Add("WIDTH_METERS", meterValue);
                        }

                    }

                }
                //Create
                ServiceFeatureTable ServiceFeatureTable;

                // The mode comes from the "FeaturesMode" entry of ObjAttributesValueDictionary,
                // not from the Featuresmode field used above. Any other value skips both branches
                // but still pops the page.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                {
                    // Online, the target table is found by layer name in the web map and loaded
                    // before being handed to FeaturesSubmitModel. Offline, that model property is
                    // not set here.
                    if (!AppSetting.IsOffline)
                    {
                        ServiceFeatureTable = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
                        await ServiceFeatureTable.LoadAsync();

                        FeaturesSubmitModel.FeatureServiceFeatureTable = ServiceFeatureTable;
                    }
                    else
                    {
                        // Offline proposed-treatment-area creates get their creation time in UTC
                        // and the logged-in user name, overwriting any values already in
                        // attributes.
                        if (NewLocationType == Enums.NewLocationType.PTALocation)
                        {
                            if (attributes.ContainsKey("CreationDate"))
                            {
                                attributes["CreationDate"] = DateTime.Now.ToUniversalTime();
                            }
                            else
                            {
                                attributes.Add("CreationDate", DateTime.Now.ToUniversalTime());
                            }

                            if (attributes.ContainsKey("Creator"))
                            {
                                attributes["Creator"] = LoggedUser.UserName;
                            }
                            else
                            {
                                attributes.Add("Creator", LoggedUser.UserName);
                            }
                        }
                    }

                    // Create mode only fills FeaturesSubmitModel; this method writes nothing to a
                    // table for a new feature. SecondaryLayerName is cleared and
                    // FeatureQueryParameters set to null, so nothing from an earlier submit
                    // remains in them.
                    FeaturesSubmitModel.SecondaryLayerName = string.Empty;
                    FeaturesSubmitModel.LayerName = layerType;
                    // The geometry comes from ObjAttributesValueDictionary. A missing key throws,
                    // and a value that is not a Geometry becomes null through the as cast.
                    FeaturesSubmitModel.FeatureGeometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                    
                    FeaturesSubmitModel.FeatureQueryParameters = null;
                    // A fresh dictionary, so the model holds its own key set and later additions
                    // to attributes do not reach it. The values themselves are the same object
                    // references.
                    FeaturesSubmitModel.FeatureAtteributesDictionary = new Dictionary<string, object>();

                    foreach (KeyValuePair<string, object> keyValuePair in attributes)
                    {
                        FeaturesSubmitModel.FeatureAtteributesDictionary.Add(keyValuePair.Key, keyValuePair.Value);

                        // The NAME value is also kept in AppSetting.PTAOrPolygonName, with null
                        // stored as an empty string.
                        if (keyValuePair.Key == "NAME")
                        {
                            AppSetting.PTAOrPolygonName = keyValuePair.Value?.ToString() ?? string.Empty;
                        }
                    }

                    FeaturesSubmitModel.FeatureMode = AppConstant.FeaturesMode.Create.ToString();
                    // Attachments for a new feature travel with the model. The stream list and the
                    // file-path map are assigned as they are, not copied.
                    FeaturesSubmitModel.FeatureImageStreamDictionaryList = ObjImageStreamDictionaryLis;
                    FeaturesSubmitModel.FeatureImageStream = ObjImageFilePath;
                    if (NewLocationType == Enums.NewLocationType.PTALocation)
                    {
                        AppPreFillData.IsExistingPTALocation = true;
                    }
                }
                //Edit
                else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                {
                    // Offline edits go through Common.EditFeature. Online edits are applied to the
                    // selected layer's service table in the else branch.
                    if (AppSetting.IsOffline)
                    {
                        // Storm drain retreat update, applied when the symbology changed, except
                        // for a change from another value to "Treated". That case is handled after
                        // the page closes by raising CreateTreatment. Example: "Treated" to "Dry"
                        // runs this update, while "Dry" to "Treated" does not.
                        if (NewLocationType == Enums.NewLocationType.StormDrainLocation)
                        {
                            //If symbology changed, other than newly to treated, update the next treatment values.
                            if ((attributes[AppSetting.Field.SymbologyCamel].ToString() != "Treated" || SymbologyCheck == "Treated") && IsSybologyChanged)
                            {
                                string key = attributes[AppSetting.Field.SymbologyCamel].ToString();

                                // The retreat interval in days comes from SDCustomretreat for the
                                // new symbology. It falls back to SDTreatInterval when there is no
                                // entry or the entry is "skip". Example: an entry "7" sets
                                // NextTreatmentDate to now plus 7 days. A non-numeric entry makes
                                // int.Parse throw into the catch block.
                                string value = "";
                                if (AppSetting.SDCustomretreat.ContainsKey(key))
                                {
                                    value = AppSetting.SDCustomretreat[key];
                                }
                                else
                                {
                                    value = AppSetting.SDTreatInterval.ToString();
                                }

                                if (value == "skip")
                                {
                                    value = AppSetting.SDTreatInterval.ToString();
                                }
                                var TreatOffsetDate = DateTime.Now.AddDays(int.Parse(value));

                                attributes[AppSetting.Field.NextTreatmentDate] = TreatOffsetDate;
                                // LastTreatDate is copied from the earlier value of the table's
                                // creation-date field, named by the offline table's edit-fields
                                // info. Without that info it is left unchanged, and a
                                // creation-date field missing from ObjAttributesValueDictionary
                                // throws.
                                var SDFeatureLayer = await Common.GetGeoDatabaseTableName(layerType, AppSetting.OfflineMapArea);

                                if (SDFeatureLayer.LayerInfo.EditFieldsInfo != null)
                                {
                                    attributes[AppSetting.Field.LastTreatDate] = ObjAttributesValueDictionary[SDFeatureLayer.LayerInfo.EditFieldsInfo.CreationDateField];

                                }
                                // A "Dry" symbology also sets the last status and last action to
                                // "Dry".
                                if (attributes[AppSetting.Field.SymbologyCamel].ToString() == "Dry")
                                {
                                    attributes[AppSetting.Field.LastStatus] = "Dry";
                                    attributes[AppSetting.Field.LastAction] = "Dry";
                                }

                            }

                        }
                        // EditFeature receives the object id, the attachment flag, the names to
                        // delete, the new file paths and streams, and the full attribute set. Its
                        // boolean result alone decides which alert is shown.
                        bool result = await Common.EditFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), IsAttachment, DeleteImageList, ObjImageFilePath, attributes, layerType, ObjImageStreamDictionaryLis);

                        if (!result)
                        {
                            await this.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                        }
                        else
                        {
                            // Logs the update by layer type. PointLocation is tested in its own
                            // if; the other layers form one else-if chain starting at
                            // RodentLocation, so at most one of them logs. A layer not listed logs
                            // nothing but still gets the success alert.
                            if (layerType == AppSetting.Layers.PointLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_POINT);
                            }
                            if (layerType == AppSetting.Layers.RodentLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.RODENTLOCATION);
                            }
                            else if (layerType == AppSetting.Layers.LineLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_LINE);
                            }
                            else if (layerType == AppSetting.Layers.PolygonLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_POLYGON);
                            }
                            else if (layerType == AppSetting.Layers.TrapLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_TRAPLOCATION);
                            }
                            else if (layerType == AppSetting.Layers.SampleLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SAMPLELOCATION);
                            }
                            else if (layerType == AppSetting.Layers.LandingCountLocation)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_LCLOCATION);
                            }
                            else if (layerType == AppSetting.Layers.ProposedTreatmentArea)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_PTA);
                            }
                            else if (layerType == AppSetting.Layers.ServiceRequest)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SR);
                            }
                            else if (layerType == AppSetting.Layers.StormDrain)
                            {
                                await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SD);
                            }

                            await this.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                        }

                    }
                    else
                    {
                        // Online edits are staged and applied through the selected layer's table.
                        // The cast throws if that layer's table is not a ServiceFeatureTable.
                        ServiceFeatureTable = (ServiceFeatureTable)(SelectedFeatureLayer.FeatureTable);


                        // Finds the record by object id without returning geometry. Example:
                        // object id 42 gives the where clause "<object id field> = 42". The query
                        // runs on the table fetched by name from the web map, while the update and
                        // ApplyEditsAsync go to the table cast above.
                        QueryParameters queryParams = new QueryParameters();
                        queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
                        queryParams.ReturnGeometry = false;

                        var queryFeature = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
                        FeatureQueryResult resultFeature = await queryFeature.QueryFeaturesAsync(queryParams);

                        IReadOnlyList<EditResult> editResults;
                        foreach (ArcGISFeature FeaturesInfo in resultFeature)
                        {

                            await FeaturesInfo.LoadAsync();
                            if (IsAttachment)
                            {
                                // Attachment changes run only when IsAttachment is set. Deletion
                                // matches existing attachments by exact name against each
                                // DeleteImageList entry, and is skipped when the feature has no
                                // attachments or the list is empty.
                                IReadOnlyList<Esri.ArcGISRuntime.Data.Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                                if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                                {
                                    foreach (var item in DeleteImageList)
                                    {
                                        // Step 2: Get the attachments to erase
                                        IEnumerable<Attachment> AttachmentToDeleteresult = AttachmentResultresult.Where(X => X.Name == item);

                                        // Step 3: Delete the attachments
                                        await FeaturesInfo.DeleteAttachmentsAsync(AttachmentToDeleteresult);
                                    }
                                }

                                // Create the attachment
                                if (ObjImageFilePath != null)
                                {
                                    foreach (var item in ObjImageFilePath)
                                    {
                                        // The attachment name is the layer name, a dash and the
                                        // key with colons removed. For enterprise logins, the text
                                        // after the last dot of the stored path is appended as the
                                        // extension. Example: layer "ServiceRequest", key "12:30"
                                        // and path "photo.jpg" give "ServiceRequest-1230", or
                                        // "ServiceRequest-1230.jpg" for enterprise.
                                        var fileName = layerType + "-" + item.Key.ToString().Replace(":", "");
                                        var imagePath = item.Value;
                                        var imagePathSplitter = item.Value.Split(".");

                                        if (AppSetting.EnterPriseLogin)
                                        {
                                            var enterpriseExtension = imagePathSplitter.Length - 1;
                                            fileName = fileName + "." + imagePathSplitter[enterpriseExtension];
                                        }

                                        var contentType = string.Empty;

                                        // The content type is picked from substrings of the key,
                                        // not the path. "PDF" matches in any case; the other
                                        // markers match only in upper case. DOCX and XLSX are
                                        // already caught by the DOC and XLS tests. Anything
                                        // unmatched is sent as image/PNG.
                                        if (item.Key.ToUpper().Contains("PDF"))
                                        {
                                            contentType = "application/PDF";
                                        }
                                        else if ((item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT")))
                                        {
                                            contentType = "application/msword";
                                        }
                                        else if ((item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV")))
                                        {
                                            contentType = "application/vnd.ms-excel";
                                        }
                                        else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                        {
                                            contentType = "video/mp4";
                                        }
                                        else
                                        {
                                            contentType = "image/PNG";
                                        }

                                        // The bytes come from the stream entry with the same key,
                                        // so every key in ObjImageFilePath is expected to have a
                                        // matching entry in ObjImageStreamDictionaryLis.
                                        var imageData = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault().Value.ToArray();

                                        await FeaturesInfo.AddAttachmentAsync(fileName, contentType, imageData);
                                    }
                                }
                            }

                            // All edited attributes are copied onto the queried feature first,
                            // because the storm drain rules below read the new symbology back from
                            // the feature.
                            foreach (KeyValuePair<string, object> keyValuePair in attributes)
                            {
                                FeaturesInfo.Attributes[keyValuePair.Key] = keyValuePair.Value;

                            
                            }

                            // Applies the same retreat rule as the offline branch, read from the
                            // feature's attributes. Here LastTreatDate comes from the feature's
                            // own creation-date value. The newly-treated case instead checks the
                            // vehicle's inventory before saving.
                            if (NewLocationType == Enums.NewLocationType.StormDrainLocation)
                            {
                                //If symbology changed, other than newly to treated, update the next treatment values.
                                if (FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel].ToString() != "Treated" || SymbologyCheck == "Treated")
                                {
                                    if (IsSybologyChanged)
                                    {
                                        string key = FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel].ToString();
                                        string value = "";
                                        if (AppSetting.SDCustomretreat.ContainsKey(key))
                                        {
                                            value = AppSetting.SDCustomretreat[key];
                                        }
                                        else
                                        {
                                            value = AppSetting.SDTreatInterval.ToString();
                                        }

                                        if (value == "skip")
                                        {
                                            value = AppSetting.SDTreatInterval.ToString();
                                        }
                                        var TreatOffsetDate = DateTime.Now.AddDays(int.Parse(value));

                                        FeaturesInfo.Attributes[AppSetting.Field.NextTreatmentDate] = TreatOffsetDate;

                                        if (((ServiceFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo != null)
                                        {
                                            FeaturesInfo.Attributes[AppSetting.Field.LastTreatDate] = FeaturesInfo.Attributes[((ServiceFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo.CreationDateField];
                                        }
                                        if (FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel].ToString() == "Dry")
                                        {
                                            FeaturesInfo.Attributes[AppSetting.Field.LastStatus] = "Dry";
                                            FeaturesInfo.Attributes[AppSetting.Field.LastAction] = "Dry";
                                        }
                                    }

                                }
                                else
                                {
                                    // A storm drain newly marked treated needs storm-drain
                                    // products on the truck. An empty inventory for
                                    // AppSetting.VehicleName stops the save before
                                    // UpdateFeatureAsync, so the feature edit is not applied.
                                    ObservableCollection<ProductInventory> AllProductList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName);

                                    //return if there are not products in on-truck inventory
                                    if (AllProductList == null || AllProductList.Count <= 0)
                                    {
                                        string VehicleLableName = "\"" + AppSetting.VehicleLabelName + "\"";

                                        await this.DisplayAlert("Info!", "There are no products available in the " + VehicleLableName + " vehicle", "OK");

                                        addNewLocationViewModel.IsBusy = false;
                                      
                                        return;
                                    }


                                    string productTableName = AppSetting.Layers.Product;

                                    QueryParameters queryParam = new QueryParameters();
                                    // Product rows are those whose storm-drain field equals '1'.
                                    // Offline they come from Common.GetFeatureData and online from
                                    // the web map's Product table; a missing table leaves the list
                                    // empty.
                                    queryParam.WhereClause = AppSetting.Field.StormDrain + " = '1'";
                                    queryParam.ReturnGeometry = false;
                                    List<Feature> features = new List<Feature>();
                                    if (AppSetting.IsOffline)
                                    {
                                        features = await Common.GetFeatureData(queryParam, productTableName);
                                    }
                                    else
                                    {
                                        var productFeatures = await Common.GetWebMapTable(AppSetting.Layers.Product);
                                        if (productFeatures != null)
                                        {
                                            FeatureQueryResult resultproduct = await productFeatures.QueryFeaturesAsync(queryParam);
                                            var fields = resultproduct.Fields;
                                            features = resultproduct.ToList();
                                        }
                                    }

                                    if (features.Count > 0)
                                    {
                                        int ProductCount = 0;
                                        // Counts product rows whose name matches an inventory
                                        // PRODUCT, ignoring case. Example: inventory "Alpha" and a
                                        // product row "ALPHA" count as 1. With rows but no match
                                        // the save stops; with no product rows at all the check
                                        // passes and the save goes on.
                                        foreach (Feature product in features)
                                        {
                                            var ProductName = product.GetAttributeValue(AppSetting.Field.Name).ToString();

                                            if (AllProductList.Where(x => x.PRODUCT.ToLower() == ProductName.ToLower()).ToList().Count > 0)
                                            {
                                                ProductCount = ProductCount + 1;
                                            }
                                        }

                                        //return if there are not storm drain products in on the truck
                                        if (ProductCount == 0)
                                        {
                                            await this.DisplayAlert("Info!", "There are no storm drain products in on-truck inventory.", "OK");
                                            
                                            addNewLocationViewModel.IsBusy = false;
                                          
                                            return;
                                        }
                                    }
                                }
                            }

                            // Stages the feature edit in the table. Nothing reaches the service
                            // until ApplyEditsAsync after the loop.
                            await ServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }

                        // Sends the table's staged edits in one call after every queried feature
                        // has been updated.
                        editResults = await ServiceFeatureTable.ApplyEditsAsync();

                        // Shows one alert per edit result. A result counts as failed only when it
                        // completed with errors and carries an error object. Success logs the
                        // activity the same way as the offline branch and clears
                        // AppSetting.IsSiteVisitSavedSuccessful.
                        foreach (EditResult editResult in editResults)
                        {
                            if (editResult.CompletedWithErrors && editResult.Error != null)
                            {
                                await this.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                            }
                            else
                            {
                                if (layerType == AppSetting.Layers.PointLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_POINT);
                                }
                                if (layerType == AppSetting.Layers.RodentLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.RODENTLOCATION);
                                }
                                else if (layerType == AppSetting.Layers.LineLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_LINE);
                                }
                                else if (layerType == AppSetting.Layers.PolygonLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_POLYGON);
                                }
                                else if (layerType == AppSetting.Layers.TrapLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_TRAPLOCATION);
                                }
                                else if (layerType == AppSetting.Layers.SampleLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SAMPLELOCATION);
                                }
                                else if (layerType == AppSetting.Layers.LandingCountLocation)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_LCLOCATION);
                                }
                                else if (layerType == AppSetting.Layers.ProposedTreatmentArea)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_PTA);
                                }
                                else if (layerType == AppSetting.Layers.ServiceRequest)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SR);
                                }
                                else if (layerType == AppSetting.Layers.StormDrain)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.UPDATE_SD);
                                }
                                AppSetting.IsSiteVisitSavedSuccessful = false;
                                await this.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                            }
                        }
                    }

                }
                // Cleanup and navigation run after create preparation or either edit path,
                // including when the offline edit reported failure.
                // AppSetting.IsApplyPolygonFormmClick is set before the page is popped.
                addNewLocationViewModel.IsBusy = false;
                AppSetting.IsApplyPolygonFormmClick = true;
                var navigationStack = Application.Current.MainPage.Navigation.NavigationStack;
                await this.Navigation.PopAsync();

                // After the pop, a storm drain whose symbology became "Treated" from another value
                // raises CreateTreatment with "Treatment" and sets
                // Common.IsTreatedFromStormDrainForm. The symbology key must be in attributes
                // here, or the lookup throws into the catch block.
                if (NewLocationType == Enums.NewLocationType.StormDrainLocation)
                {
                    if ((attributes[AppSetting.Field.SymbologyCamel].ToString() == "Treated") && (SymbologyCheck != "Treated"))
                    {
                        CreateTreatment?.Invoke(this, "Treatment");

                        Common.IsTreatedFromStormDrainForm = true;
                    }
                }

                // Set on each save that reaches this point, whether create preparation, a
                // successful edit or a failed offline edit.
                Common.IsToRefreshReviewTodaysWork = true;
            }
        }
        catch (Exception ex)
        {
            // Reports the exception to App Center Crashes, clears the busy flag and shows only the
            // message text.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            addNewLocationViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
}
