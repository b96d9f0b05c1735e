/*
 * Validates the QA mosquito inspection form, gathers its values into the shared attribute
 * dictionary, saves the inspection and its larval count and product observation child records,
 * then closes the page. A first pass over the form's controls stops at the first empty mandatory
 * field. A second stage adds the joined multi-select lists, field tech, location, zones and end
 * time to the attributes. The FeaturesMode entry in ObjAttributesValueDictionary then picks the
 * path. Create inserts a new inspection and, on success, inserts the children linked by its
 * GlobalID. Information updates the existing feature by ObjectId and then updates or adds the
 * children. AppSetting.IsOffline chooses local edits or the online feature service at each step.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Maui;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using ICSharpCode.SharpZipLib.Zip;
using System.Buffers.Text;
using System.Text.Json;
using Microsoft.Maui.Controls.Shapes;
using System;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
	
    /// <summary>
    /// Declared async void, so callers can neither await it nor observe its exceptions. The whole
    /// body therefore sits inside one try block, whose catch reports the error and clears the busy
    /// flag. The method runs to its end on its own: validation, attribute assembly, the save, the
    /// result alert and the page pop.
    /// </summary>
    public async void SaveFeaturesData()
    {
        try
        {
            // Runs before the shared attribute dictionary is read on the next line, so anything it
            // writes there becomes part of the record saved below.
            FieldSeekerMAUI.Helpers.Common.UpdateDateAndTimeInAttributesForPtaDraw();
            // attributes holds whatever Common.Attributes returns. Every key added below goes into
            // that dictionary, and it is the dictionary saved or applied as the inspection record.
            Dictionary<string, object> attributes = FieldSeekerMAUI.Helpers.Common.Attributes;
            // With no form layout the whole method does nothing: the busy flag is not set, nothing
            // is saved, no alert is shown and the page stays open.
            if (MainFormLayout != null)
            {
                // The busy flag is set before validation and cleared on each exit: the
                // mandatory-field return, the catch, and the end of the method after the page pop.
                qaMosquitoInspectionViewModel.IsBusy = true;
                // The validation pass walks the form's children in layout order and stops at the
                // first empty mandatory control. The user sees one alert and nothing is saved.
                foreach (View? Viw in MainFormLayout.Children)
                {
                    // Controls are matched by the runtime type's short name, not by an is-check,
                    // so only these exact class names are checked. Any other child falls through
                    // the switch untouched.
                    string _Type = Viw.GetType().Name;
                    bool isError = false;
                    // Children that match no case keep isError false, so this placeholder array is
                    // never indexed for them.
                    string[] ClassIdArray = new string[] { "", "", "", "" };
                    switch (_Type)
                    {
                        case "CustomEntryField":
                            CustomEntryField ObjEntryField = (CustomEntryField)Viw;
                            // ClassId is split on dashes. Part 0 is read as the attribute key for
                            // date pickers and part 2 as the mandatory marker. If a field is empty
                            // and its ClassId has fewer than three parts, the check below throws
                            // into the catch.
                            ClassIdArray = ObjEntryField.ClassId.Split('-');
                            // Text that is only whitespace counts as empty, the same as null or an
                            // empty string.
                            if (string.IsNullOrEmpty(ObjEntryField.Text) || string.IsNullOrWhiteSpace(ObjEntryField.Text))
                            {
                                isError = true;
                            }
                            break;

                        case "CustomEditor":
                            CustomEditor ObjEditor = (CustomEditor)Viw;
                            ClassIdArray = ObjEditor.ClassId.Split('-');
                            if (string.IsNullOrEmpty(ObjEditor.Text) || string.IsNullOrWhiteSpace(ObjEditor.Text))
                            {
                                isError = true;
                            }
                            break;

                        case "CustomPicker":
                            // A selected index of 0 counts as no choice, and so does -1 for
                            // nothing selected.
                            int SelectedIndex = ((CustomPicker)Viw).SelectedIndex;
                            ClassIdArray = ((CustomPicker)Viw).ClassId.Split('-');
                            if (SelectedIndex <= 0)
                            {
                                isError = true;
                            }
                            break;

                        case "CustomDateTimePicker":
                            {
                                // objDatePicker is a page field, so after the loop it holds the
                                // last date picker met in the layout.
                                objDatePicker = (CustomDateTimePicker)Viw;
                                ClassIdArray = objDatePicker.ClassId.Split('-');
                                // A visible date grid means the picker's value is written straight
                                // into attributes under the key in ClassId part 0. A hidden grid
                                // only matters for validation.
                                if (objDatePicker.IsDateTimeGridVisible)
                                {
                                    DateTime dateTime = DateTime.Now;
                                    var selectedDate = objDatePicker.DateValue;
                                    if (objDatePicker.IsTimeFrameVisible)
                                    {
                                        // The date is cut to midnight and the picked time is added
                                        // to it. A picked time of 14:30 gives the chosen day at
                                        // 14:30, whatever time part DateValue carried.
                                        DateTime combinedDateTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                                        combinedDateTime = combinedDateTime.Add(objDatePicker.TimeValue);
                                        // You now have the combined Date
                                        dateTime = Convert.ToDateTime(combinedDateTime.ToString());
                                        // Here you can update or add your dictionary item.
                                        if (attributes.ContainsKey(ClassIdArray[0]))
                                        {
                                            // Unlike the multi-select fields below, a date picker
                                            // always overwrites an existing key, so the form value
                                            // wins over anything already in the shared dictionary.
                                            attributes[ClassIdArray[0]] = dateTime;
                                        }
                                        else
                                        {
                                            attributes.Add(ClassIdArray[0], dateTime);
                                        }
                                    }
                                    else
                                    {
                                        // Without the time frame the whole DateValue is stored as
                                        // it is, including any time part it carries.
                                        if (attributes.ContainsKey(ClassIdArray[0]))
                                        {
                                            attributes[ClassIdArray[0]] = selectedDate;
                                        }
                                        else
                                        {
                                            attributes.Add(ClassIdArray[0], selectedDate);
                                        }
                                    }
                                }
                                else
                                {
                                    // A hidden date grid on a field whose ClassId part 2 is
                                    // exactly False marks that field as missing.
                                    if (ClassIdArray[2].ToString() == "False")
                                    {
                                        isError = true;
                                    }
                                }
                                break;
                            }
                    }

                    // A missing value only blocks the save when ClassId part 2 equals false in any
                    // letter case. For example, ClassId A-B-False with empty text stops here,
                    // while A-B-True with empty text passes on.
                    if (isError)
                    {
                        if ((ClassIdArray[2].ToLower().ToString()) == ("False".ToLower().ToString()))
                        {
                            qaMosquitoInspectionViewModel.IsBusy = false;
                            // Returning here leaves the page open, so the user can fill in the
                            // field and save again.
                            await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;
                        }
                    }
                }
                attributes = FieldSeekerMAUI.Helpers.Common.Attributes;

                // Action
                string strAction = string.Empty;
                // Each multi-select list is joined with a pipe and a space between items. Items A,
                // B give A| B; one item gives just that item; an empty list gives an empty string.
                foreach (string strActionItem in ActionList)
                {
                    if (string.IsNullOrEmpty(strAction))
                    {
                        strAction = strActionItem;
                    }
                    else
                    {
                        strAction += "| " + strActionItem;
                    }
                }
                // The joined value is added only when the key is not in attributes yet and the
                // list had items. An existing ACTION_ value is kept, and an empty list adds no key
                // at all.
                if (!attributes.ContainsKey("ACTION_") && !string.IsNullOrEmpty(strAction))
                {
                    attributes.Add("ACTION_", strAction);
                }

                //Source
                string strSource = string.Empty;
                // Same join and add-if-absent rule as the action list, applied to the source
                // reduction choices.
                foreach (string strSourceItem in SourceRedList)
                {
                    if (string.IsNullOrEmpty(strSource))
                    {
                        strSource = strSourceItem;
                    }
                    else
                    {
                        strSource += "| " + strSourceItem;
                    }
                }
                if (!attributes.ContainsKey("SOURCEREDUCTION") && !string.IsNullOrEmpty(strSource))
                {
                    attributes.Add("SOURCEREDUCTION", strSource);
                }

                // Vegetation
                string strVegetation = string.Empty;
                // Joined the same way; with three items A, B and C the stored VEGETATION value is
                // A| B| C.
                foreach (string strVegetationItem in VegetationList)
                {
                    if (string.IsNullOrEmpty(strVegetation))
                    {
                        strVegetation = strVegetationItem;
                    }
                    else
                    {
                        strVegetation += "| " + strVegetationItem;
                    }
                }

                if (!attributes.ContainsKey("VEGETATION") && !string.IsNullOrEmpty(strVegetation))
                {
                    attributes.Add("VEGETATION", strVegetation);
                }

                //Aquatic
                string strAquatic = string.Empty;
                // Aquatic organism choices follow the same join; an AQUATICORGANISMS value already
                // present is never replaced.
                foreach (string strAquaticItem in AquaticList)
                {
                    if (string.IsNullOrEmpty(strAquatic))
                    {
                        strAquatic = strAquaticItem;
                    }
                    else
                    {
                        strAquatic += "| " + strAquaticItem;
                    }
                }
                if (!attributes.ContainsKey("AQUATICORGANISMS") && !string.IsNullOrEmpty(strAquatic))
                {
                    attributes.Add("AQUATICORGANISMS", strAquatic);
                }

                //WaterCondition
                string strWaterCond = string.Empty;
                // Water condition choices are joined into one string for WATERCONDITIONS, with
                // nothing added when the list is empty.
                foreach (string strWaterCondItem in WaterCondList)
                {
                    if (string.IsNullOrEmpty(strWaterCond))
                    {
                        strWaterCond = strWaterCondItem;
                    }
                    else
                    {
                        strWaterCond += "| " + strWaterCondItem;
                    }
                }
                if (!attributes.ContainsKey("WATERCONDITIONS") && !string.IsNullOrEmpty(strWaterCond))
                {
                    attributes.Add("WATERCONDITIONS", strWaterCond);
                }

                //WaterSource
                string strWaterSource = string.Empty;
                // Water source choices are joined the same way for WATERSOURCE.
                foreach (string strWaterSourceItem in WaterSourceList)
                {
                    if (string.IsNullOrEmpty(strWaterSource))
                    {
                        strWaterSource = strWaterSourceItem;
                    }
                    else
                    {
                        strWaterSource += "| " + strWaterSourceItem;
                    }
                }
                if (!attributes.ContainsKey("WATERSOURCE") && !string.IsNullOrEmpty(strWaterSource))
                {
                    attributes.Add("WATERSOURCE", strWaterSource);
                }

                // SoilCond
                string strSoilCond = string.Empty;
                // Soil condition choices are joined the same way for SOILCONDITIONS.
                foreach (string strSoilCondItem in SoilList)
                {
                    if (string.IsNullOrEmpty(strSoilCond))
                    {
                        strSoilCond = strSoilCondItem;
                    }
                    else
                    {
                        strSoilCond += "| " + strSoilCondItem;
                    }
                }
                if (!attributes.ContainsKey("SOILCONDITIONS") && !string.IsNullOrEmpty(strSoilCond))
                {
                    attributes.Add("SOILCONDITIONS", strSoilCond);
                }

                //MosquitoHabitat
                string strMosquitoHabitat = string.Empty;
                // Habitat choices are joined the same way and stored under MOSQUITOHABITAT.
                foreach (string strMosquitoHabitatItem in HabitatList)
                {
                    if (string.IsNullOrEmpty(strMosquitoHabitat))
                    {
                        strMosquitoHabitat = strMosquitoHabitatItem;
                    }
                    else
                    {
                        strMosquitoHabitat += "| " + strMosquitoHabitatItem;
                    }
                }
                if (!attributes.ContainsKey("MOSQUITOHABITAT") && !string.IsNullOrEmpty(strMosquitoHabitat))
                {
                    attributes.Add("MOSQUITOHABITAT", strMosquitoHabitat);
                }

                // The field tech comes from the app setting only when the form did not already
                // supply that key.
                if (!attributes.ContainsKey(AppSetting.Field.FieldTech))
                {
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                }

                // The location name is copied from the Name entry of ObjAttributesValueDictionary
                // into a different key. The entry must be present and non-null, and an existing
                // LOCATIONNAME is kept.
                if (!attributes.ContainsKey(AppSetting.Field.LOCATIONNAME) && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                {
                    attributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.Name]);
                }

                // Zone and Zone2 follow the same rule as the location name but keep their own key
                // names.
                if (!attributes.ContainsKey(AppSetting.Field.Zone) && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone) && ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                {
                    attributes.Add(AppSetting.Field.Zone, ObjAttributesValueDictionary[AppSetting.Field.Zone]);
                }


                if (!attributes.ContainsKey(AppSetting.Field.Zone2) && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2) && ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                {
                    attributes.Add(AppSetting.Field.Zone2, ObjAttributesValueDictionary[AppSetting.Field.Zone2]);
                }

                // ENDDATETIME is built only when attributes has no value for it yet and an end
                // date picker is set.
                if (!attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && EndDatePicker != null)
                {
                    DateTime selectedDate = EndDatePicker.DateValue;
                    // Only the date is taken, at midnight. Without a time picker, that midnight is
                    // what gets stored.
                    DateTime combinedDateTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                    DateTime dateTime = Convert.ToDateTime(combinedDateTime.ToString());
                    // ToUniversalTime reads the unspecified kind as local time, so in a UTC+2 zone
                    // midnight becomes 22:00 of the previous day. The date picker values stored
                    // during validation are not converted this way.
                    dateTime = dateTime.ToUniversalTime();
                    // Clearing the page field means a later call skips this block until the picker
                    // is set again.
                    EndDatePicker = null;
                    if (EndTimePicker != null)
                    {
                        combinedDateTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                        // With a time picker, the same day is rebuilt with its time added and
                        // converted to UTC. That value replaces the midnight value above.
                        combinedDateTime = combinedDateTime.Add(EndTimePicker.Time);
                        dateTime = Convert.ToDateTime(combinedDateTime.ToString());
                        dateTime = dateTime.ToUniversalTime();
                        EndTimePicker = null;
                    }
                    attributes.Add(AppSetting.Field.ENDDATETIME, dateTime);
                }

                // Only new features carry the center point geometry under FeatureGeometry; in
                // Information mode no geometry key is added here. A FeaturesMode entry missing
                // from the dictionary throws into the catch.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
                {
                    if (!attributes.ContainsKey("FeatureGeometry"))
                    {
                        attributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                    }
                }

                // The dictionary goes into the list by reference, so the location link keys added
                // to attributes just below still reach the online save. The list is a page field
                // and is cleared here first, and the online create sends every entry it holds.
                QAMosQuitoInspectionList.Clear();
                QAMosQuitoInspectionList.Add(attributes);
                // These three carry the parent save's outcome into the child saves. QaGuid stays
                // empty until the inspection save yields a GlobalID.
                IReadOnlyList<EditResult> results = null;
                bool IsResult = false;
                string QaGuid = string.Empty;
                // Create and Information are the only handled modes. Any other mode saves nothing
                // and shows no result alert, but the page is still popped below.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
                {
                    // The parent location's GlobalID is written into the link field that matches
                    // LOCTYPE: PL to the polygon link, PT to the point link, LN to the line link.
                    // Any other type, a missing id or type, or an existing GlobalId key in
                    // attributes adds no link.
                    if (!attributes.ContainsKey(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId] != null && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                    {
                        // The string casts throw if LOCTYPE holds a non-string value, which ends
                        // in the catch.
                        if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "PL")
                        {
                            attributes.Add(AppSetting.Field.POLYGONLOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                        }
                        else if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "PT")
                        {
                            attributes.Add(AppSetting.Field.POINTLOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                        }
                        else if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "LN")
                        {
                            attributes.Add(AppSetting.Field.LINELOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                        }
                    }

                    if (AppSetting.IsOffline)
                    {
                        // The stored geometry is cast with as, so a missing or non-geometry value
                        // is null and the Extent read throws into the catch. The local insert uses
                        // the center of the geometry's extent as the feature's location.
                        Esri.ArcGISRuntime.Geometry.Geometry sketchGeometry = ObjAttributesValueDictionary["FeatureCenterPointGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                        bool isInsertFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(attributes, sketchGeometry.Extent.GetCenter(), AppSetting.Layers.QAMosquitoInspection);
                        // Assigns and tests in one step: IsResult takes the insert's outcome, and
                        // only on success is the parent GlobalID read from AppSetting.GlobalID.
                        if (IsResult = isInsertFeaturesInfo)
                        {
                            QaGuid = AppSetting.GlobalID;
                        }
                    }
                    else
                    {
                        // Online, the one-entry list is sent with QaGuid, which is still empty
                        // here because the inspection itself has no parent.
                        results = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(QAMosQuitoInspectionList, AppSetting.Layers.QAMosquitoInspection, QaGuid);
                        // A null or empty result list counts as failure.
                        if (results != null && results.Any())
                        {
                            foreach (var EditSummary in results)
                            {
                                if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                {
                                    IsResult = false;
                                }
                                else
                                {
                                    // Each result without an error stores its GlobalID in the page
                                    // field and in QaGuid. These become the parent id for the
                                    // child records.
                                    QAMosquitoInspectionGlobalID = new Guid(EditSummary.GlobalId);
                                    QaGuid = QAMosquitoInspectionGlobalID.ToString();
                                    IsResult = true;
                                }
                            }
                        }
                        else
                        {
                            IsResult = false;
                        }
                    }

                    // Child records are saved only after the inspection itself was saved
                    // successfully.
                    if (IsResult)
                    {
                        // Every larval count record gets the inspection's center point under
                        // FeatureGeometry unless it already has that key. The offline branch below
                        // strips it again because its inserts pass no geometry.
                        foreach (Dictionary<string, object> QALarvaLst in QALarvaeCountList)
                        {
                            if (!QALarvaLst.ContainsKey("FeatureGeometry"))
                            {
                                QALarvaLst.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                            }
                        }
                        if (QALarvaeCountList.Count > 0 || QAProductObservationList.Count > 0)
                        {
                            if (QALarvaeCountList.Count > 0)
                            {
                                if (AppSetting.IsOffline)
                                {
                                    foreach (Dictionary<string, object> QALarvaLst in QALarvaeCountList)
                                    {
                                        // The geometry key is removed before the local insert,
                                        // which is called with a null location.
                                        if (QALarvaLst.ContainsKey("FeatureGeometry") && QALarvaLst["FeatureGeometry"] != null)
                                        {
                                            QALarvaLst.Remove("FeatureGeometry");
                                        }
                                        // Each child is linked to the inspection through
                                        // QAInsp_ID, replacing any earlier link. The string is
                                        // parsed into a Guid, which throws into the catch if it is
                                        // not in Guid form.
                                        if (!string.IsNullOrEmpty(QaGuid))
                                        {
                                            if (QALarvaLst.ContainsKey(AppSetting.Field.QAInsp_ID))
                                            {
                                                QALarvaLst[AppSetting.Field.QAInsp_ID] = new Guid(QaGuid);
                                            }
                                            else
                                            {
                                                QALarvaLst.Add(AppSetting.Field.QAInsp_ID, new Guid(QaGuid));
                                            }
                                        }
                                        bool isInsertFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(QALarvaLst, null, AppSetting.Layers.QALarvCount);
                                        IsResult = isInsertFeaturesInfo;
                                    }
                                }
                                else
                                {
                                    // Online, the whole larval list goes in one call, with QaGuid
                                    // passed as the parent id.
                                    results = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(QALarvaeCountList, AppSetting.Layers.QALarvCount, QaGuid);
                                    foreach (var EditSummary in results)
                                    {
                                        if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                        {
                                            IsResult = false;
                                        }
                                        else
                                        {
                                            IsResult = true;
                                        }
                                    }
                                }
                            }

                            // Product observations are saved only if the larval step left IsResult
                            // true, or when there were no larval counts to save.
                            if (IsResult)
                            {
                                if (QAProductObservationList.Count > 0)
                                {
                                    if (AppSetting.IsOffline)
                                    {
                                        // Offline, product observation records are inserted one by
                                        // one without geometry and linked through QAInsp_ID, like
                                        // the larval counts.
                                        foreach (Dictionary<string, object> QAProductLst in QAProductObservationList)
                                        {
                                            if (QAProductLst.ContainsKey("FeatureGeometry") && QAProductLst["FeatureGeometry"] != null)
                                            {
                                                QAProductLst.Remove("FeatureGeometry");
                                            }
                                            if (!string.IsNullOrEmpty(QaGuid))
                                            {
                                                if (QAProductLst.ContainsKey(AppSetting.Field.QAInsp_ID))
                                                {
                                                    QAProductLst[AppSetting.Field.QAInsp_ID] = new Guid(QaGuid);
                                                }
                                                else
                                                {
                                                    QAProductLst.Add(AppSetting.Field.QAInsp_ID, new Guid(QaGuid));
                                                }
                                            }
                                            bool isInsertFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(QAProductLst, null, AppSetting.Layers.QAProductObservation);
                                            IsResult = isInsertFeaturesInfo;
                                        }
                                    }
                                    else
                                    {
                                        // Online, the whole product observation list is sent in
                                        // one call with QaGuid as the parent id.
                                        results = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(QAProductObservationList, AppSetting.Layers.QAProductObservation, QaGuid);
                                        foreach (var EditSummary in results)
                                        {
                                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                            {
                                                IsResult = false;
                                            }
                                            else
                                            {
                                                IsResult = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // One alert reports the create outcome, covering the inspection and any child
                    // saves together.
                    if (IsResult)
                    {
                        await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                    }
                }
                else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
                {
                    // IsUpdate starts false, so a path that applies no edit reports the update as
                    // failed.
                    bool IsUpdate = false;
                    // The layer is looked up by name in the current web map. Its table is used
                    // only online; the offline edit goes through EditFeature instead.
                    FeatureLayer FeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.QAMosquitoInspection, WebMapModel.Webmap);
                    QueryParameters queryCluase = new QueryParameters();
                    // The where clause joins the ObjectId field name, an equals sign and
                    // QAObjectId. For QAObjectId 42 it ends in = 42 and matches that one row.
                    queryCluase.WhereClause = AppSetting.Field.ObjectId + " = " + QAObjectId.ToString();
                    // Only attributes are needed for the update, so geometry is not fetched.
                    queryCluase.ReturnGeometry = false;
                    if (AppSetting.IsOffline)
                    {
                        // Offline, the stored feature with this ObjectId receives the whole
                        // attributes dictionary through EditFeature. On success, the GlobalID for
                        // the child links is read from AppSetting.GlobalID.
                        bool isEditFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.EditFeature(QAObjectId, true, null, null, attributes, AppSetting.Layers.QAMosquitoInspection);
                        if (!isEditFeaturesInfo)
                        {
                            IsUpdate = false;
                        }
                        else
                        {
                            QAMosquitoInspectionGlobalID = new Guid(AppSetting.GlobalID);
                            IsUpdate = true;
                        }
                    }
                    else
                    {
                        // The cast throws if the layer's table is not a service table, which ends
                        // in the catch.
                        ServiceFeatureTable ObjServiceFeatureTable = (ServiceFeatureTable)FeatureLayer.FeatureTable;
                        // LoadAll asks for every field, so the feature's full attribute set is
                        // present before values are copied over it.
                        List<Feature> features = (await ObjServiceFeatureTable.QueryFeaturesAsync(queryCluase, QueryFeatureFields.LoadAll)).ToList();
                        foreach (var feature in features)
                        {
                            ArcGISFeature FeaturesInfo = (ArcGISFeature)feature;
                            await FeaturesInfo.LoadAsync();
                            // Every key in attributes is written onto the feature, overwriting
                            // field values of the same name.
                            foreach (var item in attributes)
                            {
                                FeaturesInfo.Attributes[item.Key] = item.Value;
                            }
                            // UpdateFeatureAsync only changes the table's local copy. Nothing
                            // reaches the service until ApplyEditsAsync runs below.
                            await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        // If the query matched no feature, there is nothing to apply and no result
                        // sets IsUpdate, so the child records below are skipped.
                        IReadOnlyList<EditResult> updateResults = await ObjServiceFeatureTable.ApplyEditsAsync();
                        foreach (var EditSummary in updateResults)
                        {
                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                            {
                                IsUpdate = false;
                            }
                            else
                            {
                                // The GlobalID from the result becomes the parent id written into
                                // each child's QAInsp_ID below.
                                QAMosquitoInspectionGlobalID = new Guid(EditSummary.GlobalId);
                                IsUpdate = true;
                            }
                        }
                        if (QALarvaeCountList.Count > 0 & IsUpdate)
                        {
                            // Every larval record is relinked to the edited inspection. It is then
                            // treated as an existing feature if it carries an ObjectId, and as a
                            // new one otherwise.
                            foreach (Dictionary<string, object> QALarvaLst in QALarvaeCountList)
                            {
                                if (QALarvaLst.ContainsKey(AppSetting.Field.QAInsp_ID))
                                {
                                    QALarvaLst[AppSetting.Field.QAInsp_ID] = QAMosquitoInspectionGlobalID;
                                }
                                else
                                {
                                    QALarvaLst.Add(AppSetting.Field.QAInsp_ID, QAMosquitoInspectionGlobalID);
                                }
                                if (QALarvaLst.ContainsKey(AppSetting.Field.ObjectId))
                                {
                                    // The larval count layer is looked up again for each existing
                                    // record, replacing the inspection layer in the shared
                                    // FeatureLayer variable.
                                    FeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.QALarvCount, WebMapModel.Webmap);
                                    ServiceFeatureTable FeatureTable = (ServiceFeatureTable)FeatureLayer.FeatureTable;
                                    QueryParameters queryCluase1 = new QueryParameters();
                                    // The stored ObjectId is converted to int, so a numeric string
                                    // or a long works, and a non-numeric value throws into the
                                    // catch.
                                    queryCluase1.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(QALarvaLst[AppSetting.Field.ObjectId]).ToString();
                                    queryCluase1.ReturnGeometry = false;
                                    if (AppSetting.IsOffline)
                                    {
                                        bool isEditFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.EditFeature(QAObjectId, true, null, null, attributes, AppSetting.Layers.QALarvCount);
                                        IsUpdate = isEditFeaturesInfo;
                                    }
                                    else
                                    {
                                        // SelectionMode.New replaces the layer's current selection
                                        // with the matched record. The selected features are then
                                        // read back to be edited.
                                        await FeatureLayer.SelectFeaturesAsync(queryCluase1, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                                        FeatureQueryResult Featurestable1 = await FeatureLayer.GetSelectedFeaturesAsync();
                                        foreach (Feature feature in Featurestable1)
                                        {
                                            ArcGISFeature FeaturesInfo = (ArcGISFeature)feature;
                                            await FeaturesInfo.LoadAsync();
                                            foreach (var item in QALarvaLst)
                                            {
                                                // ObjectId is skipped because it identifies the row
                                                // rather than being a value to write.
                                                if (item.Key != AppSetting.Field.ObjectId)
                                                {
                                                    FeaturesInfo.Attributes[item.Key] = item.Value;
                                                }
                                            }
                                            await FeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                        }
                                        // Edits are applied once per record, so each existing
                                        // larval record is sent to the service as its own edit.
                                        IReadOnlyList<EditResult> results1 = await FeatureTable.ApplyEditsAsync();
                                        foreach (var EditSummary in results1)
                                        {
                                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                            {
                                                IsUpdate = false;
                                            }
                                            else
                                            {
                                                IsUpdate = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A record with no ObjectId is new, so it gets the
                                    // inspection's center point as its geometry before being
                                    // saved.
                                    if (!QALarvaLst.ContainsKey("FeatureGeometry"))
                                    {
                                        QALarvaLst.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                    }
                                    if (AppSetting.IsOffline)
                                    {
                                        foreach (Dictionary<string, object> QALarvaLst1 in QALarvaeCountList)
                                        {
                                            if (QALarvaLst1.ContainsKey("FeatureGeometry") && QALarvaLst1["FeatureGeometry"] != null)
                                            {
                                                QALarvaLst1.Remove("FeatureGeometry");
                                            }
                                            if (!string.IsNullOrEmpty(QaGuid))
                                            {
                                                if (QALarvaLst1.ContainsKey(AppSetting.Field.QAInsp_ID))
                                                {
                                                    QALarvaLst1[AppSetting.Field.QAInsp_ID] = new Guid(QaGuid);
                                                }
                                                else
                                                {
                                                    QALarvaLst1.Add(AppSetting.Field.QAInsp_ID, new Guid(QaGuid));
                                                }
                                            }
                                            bool isInsertFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(QALarvaLst1, null, AppSetting.Layers.QALarvCount);
                                            IsUpdate = isInsertFeaturesInfo;
                                        }
                                    }
                                    else
                                    {
                                        // This passes only this record, with the edited
                                        // inspection's GlobalID as the parent id.
                                        results = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(new List<Dictionary<string, object>> { QALarvaLst }, AppSetting.Layers.QALarvCount, QAMosquitoInspectionGlobalID.ToString());
                                        foreach (var EditSummary in results)
                                        {
                                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                            {
                                                IsUpdate = false;
                                            }
                                            else
                                            {
                                                IsUpdate = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Product observations follow the larval pattern: relinked to the edited
                        // inspection, updated in place when they carry an ObjectId, otherwise
                        // saved as new records.
                        if (QAProductObservationList.Count > 0 & IsUpdate)
                        {
                            foreach (Dictionary<string, object> QALarvaLst in QAProductObservationList)
                            {
                                if (QALarvaLst.ContainsKey(AppSetting.Field.QAInsp_ID))
                                {
                                    QALarvaLst[AppSetting.Field.QAInsp_ID] = QAMosquitoInspectionGlobalID;
                                }
                                else
                                {
                                    QALarvaLst.Add(AppSetting.Field.QAInsp_ID, QAMosquitoInspectionGlobalID);
                                }
                                if (QALarvaLst.ContainsKey(AppSetting.Field.ObjectId))
                                {
                                    // The product observation layer is looked up per record, and
                                    // the stored ObjectId gets the same int conversion as for the
                                    // larval counts.
                                    FeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.QAProductObservation, WebMapModel.Webmap);
                                    ServiceFeatureTable FeatureTable = (ServiceFeatureTable)FeatureLayer.FeatureTable;
                                    QueryParameters queryCluase1 = new QueryParameters();
                                    queryCluase1.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(QALarvaLst[AppSetting.Field.ObjectId]).ToString();
                                    queryCluase1.ReturnGeometry = false;
                                    if (AppSetting.IsOffline)
                                    {
                                        bool isEditFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.EditFeature(QAObjectId, true, null, null, attributes, AppSetting.Layers.QAProductObservation);
                                        if (!isEditFeaturesInfo)
                                        {
                                            IsUpdate = false;
                                        }
                                        else
                                        {
                                            QAMosquitoInspectionGlobalID = new Guid(AppSetting.GlobalID);
                                            IsUpdate = true;
                                        }
                                    }
                                    else
                                    {
                                        // As with larval counts, the matched record is selected,
                                        // read back, given every value except ObjectId, and
                                        // applied on its own.
                                        await FeatureLayer.SelectFeaturesAsync(queryCluase1, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                                        FeatureQueryResult Featurestable1 = await FeatureLayer.GetSelectedFeaturesAsync();
                                        foreach (Feature feature in Featurestable1)
                                        {
                                            ArcGISFeature FeaturesInfo = (ArcGISFeature)feature;
                                            await FeaturesInfo.LoadAsync();
                                            foreach (var item in QALarvaLst)
                                            {
                                                if (item.Key.ToString() != AppSetting.Field.ObjectId)
                                                {
                                                    FeaturesInfo.Attributes[item.Key] = item.Value;
                                                }
                                            }
                                            await FeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                        }
                                        IReadOnlyList<EditResult> results1 = await FeatureTable.ApplyEditsAsync();
                                        foreach (var EditSummary in results1)
                                        {
                                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                            {
                                                IsUpdate = false;
                                            }
                                            else
                                            {
                                                IsUpdate = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (AppSetting.IsOffline)
                                    {
                                        foreach (Dictionary<string, object> QALarvaLst1 in QAProductObservationList)
                                        {
                                            if (QALarvaLst1.ContainsKey("FeatureGeometry") && QALarvaLst1["FeatureGeometry"] != null)
                                            {
                                                QALarvaLst1.Remove("FeatureGeometry");
                                            }
                                            if (!string.IsNullOrEmpty(QaGuid))
                                            {
                                                if (QALarvaLst1.ContainsKey(AppSetting.Field.QAInsp_ID))
                                                {
                                                    QALarvaLst1[AppSetting.Field.QAInsp_ID] = new Guid(QaGuid);
                                                }
                                                else
                                                {
                                                    QALarvaLst1.Add(AppSetting.Field.QAInsp_ID, new Guid(QaGuid));
                                                }
                                            }
                                            bool isInsertFeaturesInfo = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(QALarvaLst1, null, AppSetting.Layers.QAProductObservation);
                                            IsUpdate = isInsertFeaturesInfo;
                                        }
                                    }
                                    else
                                    {
                                        // Online, a new product observation is saved alone in a
                                        // one-item list.
                                        results = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(new List<Dictionary<string, object>> { QALarvaLst }, AppSetting.Layers.QAProductObservation, QaGuid);
                                        foreach (var EditSummary in results)
                                        {
                                            if (EditSummary.CompletedWithErrors && EditSummary.Error != null)
                                            {
                                                IsUpdate = false;
                                            }
                                            else
                                            {
                                                IsUpdate = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // One alert reports the update outcome, covering the inspection and any child
                    // records together.
                    if (IsUpdate)
                    {
                        await DisplayAlert("Info!", "Feature updated successfully.", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                    }
                }

                // When EditPriviousFormFlag is false, the layout and the app-wide backgroundColor
                // and backgroundColorSecondary resources are set to light gray. Elements that read
                // those resources dynamically change with them.
                if (!EditPriviousFormFlag)
                {
                    mainAbsoluteLayout.BackgroundColor = Colors.LightGray;
                    Application.Current.Resources["backgroundColor"] = Colors.LightGray;
                    Application.Current.Resources["backgroundColorSecondary"] = Colors.LightGray;
                }
                // The page is popped after the result alert closes, in either mode and even when
                // the save failed.
                await Navigation.PopAsync();
                // The shared refresh flag is raised after the pop, then the busy flag is cleared.
                FieldSeekerMAUI.Helpers.Common.IsToRefreshReviewTodaysWork = true;
                qaMosquitoInspectionViewModel.IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            // Any exception thrown above lands here. It is reported to App Center, the busy flag
            // is cleared and the message is shown, and the page stays open because PopAsync is
            // never reached.
            Crashes.TrackError(ex);
            qaMosquitoInspectionViewModel.IsBusy = false;
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
}
