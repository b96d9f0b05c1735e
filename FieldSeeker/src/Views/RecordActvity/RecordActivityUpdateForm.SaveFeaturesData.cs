/*
 * Validates the record form's input controls, gathers their values and related context into one
 * attribute dictionary, and then creates a new feature, updates an existing one, or raises a QA
 * event with the attributes. The method first walks the form's children and stops with an alert at
 * the first mandatory field left empty. It then adds the joined multi-select lists, the previous
 * quantity and product, and an end date. The mode held in ObjAttributesValueDictionary or
 * ObjFeaturesModal picks the create or update path, and _newLocationType picks which parent link
 * fields are added and which layer is written. Offline saves go through Common's local insert or
 * edit helpers and online saves through feature service edits, with each outcome reported by an
 * alert and usually a page pop.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Dispatching;
using Newtonsoft.Json;
using MapPoint = Esri.ArcGISRuntime.Geometry.MapPoint;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Entry point for saving. Being async void, callers cannot await it or observe its exceptions,
    /// so failures are handled in the catch block below. The busy flag is set once the layout
    /// exists and is cleared on a validation failure, on an exception, and at the end of the normal
    /// path.
    /// </summary>
    public async void SaveFeaturesData()
        {
            try
            {
                // Runs before the attribute dictionary is read, so whatever Common sets for the
                // date and time fields is already in place when this method adds or replaces
                // entries.
                Common.UpdateDateAndTimeInAttributesForPtaDraw();

                // Every later step adds to or overwrites entries in this dictionary, and it is the
                // payload passed to the save, edit and event calls.
                Dictionary<string, object> attributes = Common.Attributes;
                // With no form layout nothing is validated or saved, and neither the busy flag nor
                // the refresh flag is touched.
                if (MainFormLayout != null)
                {
                    recordActivityUpdateFormViewModel.IsBusy = true;

                    // Each child is checked in order, and the first mandatory control found empty
                    // stops the whole save. Only date controls write values in this loop, so date
                    // values from controls before a failing field stay in attributes after the
                    // early return.
                    foreach (IView View in MainFormLayout.Children)
                    {
                        // Controls are matched by the simple name of their runtime type, so a
                        // subclass with a different name falls through every branch and is neither
                        // validated nor read.
                        string typeName = View.GetType().Name;

                        // isCheckForNull marks a control as empty. ClassIdArray stays an array of
                        // nulls for unmatched controls, and the mandatory test reads its third
                        // element only when isCheckForNull is true.
                        bool isCheckForNull = false;
                        string[] ClassIdArray = new string[4];
                        if (typeName == "CustomEntryField")
                        {
                            CustomEntryField txt = (CustomEntryField)View;
                            // ClassId holds dash-separated parts. The first part is used as the
                            // attribute key, and the third is compared with "False" to make the
                            // field mandatory, so "QTY-x-False" makes QTY required.
                            ClassIdArray = txt.ClassId.Split('-');
                            // Null, empty and whitespace-only text all count as missing.
                            if (string.IsNullOrEmpty(txt.Text) || string.IsNullOrWhiteSpace(txt.Text))
                            {
                                isCheckForNull = true;
                            }                            
                        }
                        else if (typeName == "CustomEditor")
                        {
                            CustomEditor txt = (CustomEditor)View;
                            ClassIdArray = txt.ClassId.Split('-');
                            // The same rule as the entry field applies: blank multi-line text
                            // counts as missing.
                            if (string.IsNullOrEmpty(txt.Text) || string.IsNullOrWhiteSpace(txt.Text))
                            {
                                isCheckForNull = true;
                            }                           
                        }
                        else if (typeName == "CustomPicker")
                        {
                            CustomPicker ObjPicker = (CustomPicker)View;
                            int index = ObjPicker.SelectedIndex;
                            ClassIdArray = ObjPicker.ClassId.Split('-');
                            // No selection (-1) and the first item (0) both count as missing, so
                            // index 0 is treated as an unchosen entry.
                            if (index <= 0)
                            {
                                isCheckForNull = true;
                            }
                           
                        }
                        else if (typeName == "CustomDateTimePicker")
                        {
                            // The control is stored in the objDatePicker field rather than in a
                            // local, so after the loop that field refers to the last date picker
                            // on the form.
                            objDatePicker = (CustomDateTimePicker)View;
                            ClassIdArray = objDatePicker.ClassId.Split('-');
                            // A visible date grid is read straight into attributes under the first
                            // ClassId part and replaces any value already there. A hidden grid
                            // stores nothing.
                            if (objDatePicker.IsDateTimeGridVisible)
                            {
                                DateTime start = DateTime.Now;
                                DateTime time = objDatePicker.DateValue;

                                // With the time frame shown, the picked day and the picked time
                                // are combined, so a DateValue on day D with a TimeValue of 14:30
                                // gives D at 14:30.
                                if (objDatePicker.IsTimeFrameVisible)
                                {
                                    DateTime now = new DateTime(time.Year, time.Month, time.Day);
                                    now = now.Add(objDatePicker.TimeValue);
                                    start = Convert.ToDateTime(now.ToString()); // starting date                                    
                                    if (attributes.ContainsKey(ClassIdArray[0]))
                                    {
                                        attributes[ClassIdArray[0]] = start;
                                    }
                                    else
                                    {
                                        attributes.Add(ClassIdArray[0], start);
                                    }
                                }
                                else
                                {
                                    // Without a time frame the DateValue is stored as read, time
                                    // part included. Unlike the end date below, it is not
                                    // converted to UTC.
                                    if (attributes.ContainsKey(ClassIdArray[0]))
                                    {
                                        attributes[ClassIdArray[0]] = time;
                                    }
                                    else
                                    {
                                        attributes.Add(ClassIdArray[0], time);
                                    }
                                }
                            }
                            else if (ClassIdArray[2].ToString() == "False")
                            {
                                isCheckForNull = true;
                            }
                        }

                        // The third ClassId part is compared case-insensitively here, so "false"
                        // or "FALSE" also marks a field mandatory. The busy flag is cleared before
                        // the alert because the method returns right after it.
                        if (isCheckForNull && ClassIdArray[2].ToLower().ToString() == "False".ToLower())
                        {
                            recordActivityUpdateFormViewModel.IsBusy = false;
                            await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;

                        }
                    }// End For Each                                                            

                    // Multi-select lists are joined with "| ", so Dry and Wet become "Dry| Wet"
                    // and a single item has no separator. The result is added only when the key is
                    // not already in attributes and at least one item exists, so an existing
                    // SITECOND value is kept.
                    string SiteConditions = string.Empty;
                    foreach (string SiteCond in SiteConditionList)
                    {
                        if (string.IsNullOrEmpty(SiteConditions))
                        {
                            SiteConditions = SiteCond;
                        }
                        else
                        {
                            SiteConditions = SiteConditions + "| " + SiteCond;
                        }
                    }
                    if (!attributes.ContainsKey("SITECOND") && !string.IsNullOrEmpty(SiteConditions))
                    {
                        attributes.Add("SITECOND", SiteConditions);
                    }

                    // The actions taken list is joined the same way as the site conditions, and an
                    // empty list adds no key.
                    string ActionTaken = string.Empty;
                    foreach (string Actions in ActiontakenList)
                    {
                        if (string.IsNullOrEmpty(ActionTaken))
                        {
                            ActionTaken = Actions;
                        }
                        else
                        {
                            ActionTaken = ActionTaken + "| " + Actions;
                        }
                    }
                    if (!attributes.ContainsKey("ACTIONTAKEN") && !string.IsNullOrEmpty(ActionTaken))
                    {
                        attributes.Add("ACTIONTAKEN", ActionTaken);
                    }

                    // Rodent evidence entries are joined the same way and added only under the
                    // same two conditions.
                    string RodentEvidence = string.Empty;
                    foreach (string Rodent in RodentEvidenceList)
                    {
                        if (string.IsNullOrEmpty(RodentEvidence))
                        {
                            RodentEvidence = Rodent;
                        }
                        else
                        {
                            RodentEvidence = RodentEvidence + "| " + Rodent;
                        }
                    }
                    if (!attributes.ContainsKey("RODENTEVIDENCE") && !string.IsNullOrEmpty(RodentEvidence))
                    {
                        attributes.Add("RODENTEVIDENCE", RodentEvidence);
                    }

                    // Food sources follow the same pattern, so items A, B and C are stored as "A|
                    // B| C".
                    string FoodSource = string.Empty;
                    foreach (string FS in FoodSourceList)
                    {
                        if (string.IsNullOrEmpty(FoodSource))
                        {
                            FoodSource = FS;
                        }
                        else
                        {
                            FoodSource = FoodSource + "| " + FS;
                        }
                    }
                    if (!attributes.ContainsKey("FOODSOURCE") && !string.IsNullOrEmpty(FoodSource))
                    {
                        attributes.Add("FOODSOURCE", FoodSource);
                    }

                    // When the record being edited carried both a quantity and a product, the
                    // earlier quantity is always kept under OldQTY, and the earlier product is
                    // kept under OldProduct only if it differs. The comparison reads PRODUCT from
                    // attributes with the indexer, so that key must already be present there, or
                    // the KeyNotFoundException goes to the catch block.
                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey(Models.AppSetting.Field.QTY) && ObjAttributesValueDictionary.ContainsKey(Models.AppSetting.Field.PRODUCT))
                    {
                        attributes["OldQTY"] = ObjAttributesValueDictionary[Models.AppSetting.Field.QTY];
                        if (attributes[Models.AppSetting.Field.PRODUCT].ToString() != ObjAttributesValueDictionary[Models.AppSetting.Field.PRODUCT].ToString())
                        {
                            attributes["OldProduct"] = ObjAttributesValueDictionary[Models.AppSetting.Field.PRODUCT];
                        }
                    }

                    // An end date is built only when attributes lacks one and an end date picker
                    // exists, so a value set elsewhere takes precedence.
                    if (!attributes.ContainsKey(Models.AppSetting.Field.ENDDATETIME) && EndDatePicker != null)
                    {
                        DateTime stop = new DateTime();
                        DateTime time = EndDatePicker.DateValue;

                        // The date alone gives midnight of the chosen day. When no end time picker
                        // is present, that midnight, converted to UTC, becomes the end value.
                        DateTime now = new DateTime(time.Year, time.Month, time.Day);
                        stop = Convert.ToDateTime(now.ToString()); // ending date                        
                        stop = stop.ToUniversalTime();
                        // The picker reference is cleared once read, so a later call to this
                        // method does not build an end date from it again.
                        EndDatePicker = null;

                        // With a time picker, its time is added to the same day before the UTC
                        // conversion, so day D at 17:45 on a device at UTC-5 becomes D at 22:45
                        // UTC.
                        if (EndTimePicker != null)
                        {
                            now = new DateTime(time.Year, time.Month, time.Day);
                            TimeSpan timeSpan = EndTimePicker.Time;
                            now = now.Add(timeSpan);
                            stop = Convert.ToDateTime(now.ToString()); // ending date                           
                            stop = stop.ToUniversalTime();
                            // Cleared for the same reason as the date picker.
                            EndTimePicker = null;
                        }

                        // Add cannot meet a duplicate here because the key's absence was checked
                        // above.
                        attributes.Add(Models.AppSetting.Field.ENDDATETIME, stop);
                    }

                    // Set only by the successful update paths below, and it decides whether the
                    // page pops itself at the end.
                    bool popAfterSave = false;
                    // Create mode is chosen when the dictionary's FeaturesMode is Create, or
                    // failing that when the model's FeaturesMode is Create. The && binds before
                    // the ||, so a null dictionary skips straight to the model check, and a
                    // non-null dictionary must hold a FeaturesMode key for its indexer.
                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() || (ObjFeaturesModal.FeaturesMode != null && ObjFeaturesModal.FeaturesMode.ToString() == AppConstant.FeaturesMode.Create.ToString()))
                    {
                        // New records get the field technician from AppSetting unless the form
                        // already supplied one.
                        if (!attributes.ContainsKey(Models.AppSetting.Field.FieldTech))
                        {
                            attributes.Add(Models.AppSetting.Field.FieldTech, Models.AppSetting.FieldTech);
                        }

                        // The location name, zones and geometry come from the dictionary when it
                        // exists and from ObjFeaturesModal otherwise. If the dictionary exists but
                        // lacks the key or holds null, nothing is added and the model is not
                        // consulted.
                        if (!attributes.ContainsKey(Models.AppSetting.Field.LOCATIONNAME))
                        {
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.Name) && ObjAttributesValueDictionary[Models.AppSetting.Field.Name] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[Models.AppSetting.Field.Name]);
                                }
                            }
                            else
                            {
                                attributes.Add(Models.AppSetting.Field.LOCATIONNAME, ObjFeaturesModal.LOCATIONNAME);
                            }
                        }

                        // Zone2 follows the same dictionary-then-model rule as the location name.
                        if (!attributes.ContainsKey(Models.AppSetting.Field.Zone2))
                        {
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.Zone2) && ObjAttributesValueDictionary[Models.AppSetting.Field.Zone2] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.Zone2, ObjAttributesValueDictionary[Models.AppSetting.Field.Zone2]);
                                }
                            }
                            else
                            {
                                attributes.Add(Models.AppSetting.Field.Zone2, ObjFeaturesModal.ZONE2);
                            }
                        }

                        // Zone follows the same rule.
                        if (!attributes.ContainsKey(Models.AppSetting.Field.Zone))
                        {
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.Zone) && ObjAttributesValueDictionary[Models.AppSetting.Field.Zone] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.Zone, ObjAttributesValueDictionary[Models.AppSetting.Field.Zone]);
                                }
                            }
                            else
                            {
                                attributes.Add(Models.AppSetting.Field.Zone, ObjFeaturesModal.ZONE);
                            }
                        }

                        // Geometry travels in attributes under this key. For activity time records
                        // it is replaced below by a single point.
                        if (!attributes.ContainsKey("FeatureGeometry"))
                        {
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains("FeatureGeometry") && ObjAttributesValueDictionary["FeatureGeometry"] != null)
                                {
                                    attributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
                                }
                            }
                            else
                            {
                                attributes.Add("FeatureGeometry", ObjFeaturesModal.FeatureGeometry);
                            }
                        }

                        // These location types link the new record to its parent through the
                        // parent's GlobalId, and all of them are saved to layerType together with
                        // the attached files.
                        if (_newLocationType == NewLocationType.LandingCountLocation || _newLocationType == NewLocationType.SampleLocation || _newLocationType == NewLocationType.TrapLocation || _newLocationType == NewLocationType.RodentInspection || _newLocationType == NewLocationType.RodentLocation)
                        {
                            // Linking happens only when the form did not set GlobalId itself and a
                            // dictionary describes the parent. With no dictionary, no link field
                            // is added.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary != null)
                            {
                                // For rodent inspections, a parent whose LOCTYPE is "SR" is linked
                                // through SRID. Any other LOCTYPE, or none at all, links through
                                // RODENTLOCID.
                                if (_newLocationType == NewLocationType.RodentInspection)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[Models.AppSetting.Field.LOCTYPE] != null)
                                        {
                                            if (ObjAttributesValueDictionary[Models.AppSetting.Field.LOCTYPE].ToString() == "SR")
                                            {
                                                attributes.Add(Models.AppSetting.Field.SRID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                            }
                                            else
                                            {
                                                attributes.Add(Models.AppSetting.Field.RODENTLOCID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                            }
                                        }
                                        else
                                        {
                                            attributes.Add(Models.AppSetting.Field.RODENTLOCID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                        }
                                    }
                                }
                                else if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null
                                    && ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[Models.AppSetting.Field.LOCTYPE] != null)
                                {
                                    // Other types need both GlobalId and LOCTYPE. An SR parent is
                                    // linked through SRID, and every other LOCTYPE is linked
                                    // through LOC_ID.
                                    if ((string)ObjAttributesValueDictionary[Models.AppSetting.Field.LOCTYPE] == AppConstant.LocType.SR.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.SRID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                    }
                                    else
                                    {
                                        attributes.Add("LOC_ID", ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                    }
                                }
                            }

                            // Offline, the record is inserted locally with no separate geometry
                            // argument, and a boolean reports success. Online, SaveFeatureData
                            // returns a list of EditResult values.
                            if (AppSetting.IsOffline)
                            {
                                bool isSuccess = await Common.InsertFeatureData(attributes, null, layerType, ObjImageStreamDictionaryLis, ObjImageFilePath);
                                if (isSuccess)
                                {
                                    // Activity logging, the success alert and the page pop run
                                    // only when the insert succeeds. On failure the page stays
                                    // open with the entered data.
                                    await Common.TrackActivityLogDataAsync(new ContentView(), activityTrackType);
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                }
                            }
                            else
                            {
                                IReadOnlyList<EditResult> result = await Common.SaveFeatureData(attributes, layerType, ObjImageStreamDictionaryLis, ObjImageFilePath);
                                // Each result is checked on its own. A result that completed with
                                // errors and carries an Error shows the failure alert, and any
                                // other result is logged, announced and pops a page.
                                foreach (EditResult edits in result)
                                {
                                    if (edits.CompletedWithErrors && edits.Error != null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                    }
                                    else
                                    {
                                        await Common.TrackActivityLogDataAsync(new ContentView(), activityTrackType);
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                }
                            }
                        }
                        else if (_newLocationType == NewLocationType.QALarvCount)
                        {
                            // QA larval counts store the parent's GlobalId as QAInsp_ID and are
                            // not saved here. The attributes go to the OnQALarvCountSave
                            // subscribers, and this branch does not pop the page.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId))
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.QAInsp_ID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                }
                            }
                            // Invoke is called directly on the event, so at least one handler must
                            // be attached. With none attached it throws NullReferenceException,
                            // which the catch block reports.
                            OnQALarvCountSave.Invoke(this, attributes);
                        }
                        else if (_newLocationType == NewLocationType.QAProductObservation)
                        {
                            // QA product observations link to the parent the same way as larval
                            // counts.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId))
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.QAInsp_ID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                }
                            }
                            // Unlike the larval count, the page is popped after the handlers run.
                            OnQAProductObservationSave.Invoke(this, attributes);
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                        else if (_newLocationType == NewLocationType.ActivitiesTime)
                        {
                            // Activity time records link to their location through the model's
                            // GlobalID, using the foreign key field that matches LOCTYPE: PL goes
                            // to POLYGONLOCID, PT to POINTLOCID, LN to LINELOCID, and so on. A
                            // LOCTYPE outside the listed codes adds no link.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId))
                            {
                                if (ObjFeaturesModal.LOCTYPE != null)
                                {
                                    if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.PL.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.POLYGONLOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.PT.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.POINTLOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.LN.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.LINELOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.SR.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.SRID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.SAMPLELOC.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.SAMPLELOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.TRAPLOC.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.TRAPLOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.LANDLOC.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.LCLOCID, ObjFeaturesModal.GlobalID);
                                    }
                                    else if (ObjFeaturesModal.LOCTYPE == AppConstant.LocType.RL.ToString())
                                    {
                                        attributes.Add(Models.AppSetting.Field.RODENTLOCID, ObjFeaturesModal.GlobalID);
                                    }
                                }
                            }

                            // Geometry is replaced only if attributes already holds
                            // FeatureGeometry. The create defaults above add it unless a
                            // dictionary exists without a geometry value.
                            if (attributes.ContainsKey("FeatureGeometry"))
                            {
                                if (ObjAttributesValueDictionary != null)
                                {
                                    // A stored geometry is reduced to the center of its extent, so
                                    // a polygon location becomes a point at the center of its
                                    // bounding box.
                                    if (ObjAttributesValueDictionary.Keys.Contains("FeatureGeometry") && ObjAttributesValueDictionary["FeatureGeometry"] != null)
                                    {
                                        attributes["FeatureGeometry"] = (ObjAttributesValueDictionary["FeatureGeometry"] as Geometry).Extent.GetCenter();
                                    }
                                }
                                else
                                {
                                    if (ObjFeaturesModal.FeatureGeometry != null)
                                    {
                                        attributes["FeatureGeometry"] = ObjFeaturesModal.FeatureGeometry.Extent.GetCenter();
                                    }
                                    else
                                    {
                                        // With no model geometry, the device position is
                                        // requested, and an X or a Y of zero is treated as no fix.
                                        await Common.GetCurrentLocation();
                                        if (Common.CurrentXLat != 0 && Common.CurrentYLon != 0)
                                        {
                                            // The coordinates from Common are placed in the web
                                            // map's spatial reference, with X from CurrentXLat and
                                            // Y from CurrentYLon.
                                            Geometry lastLocationGeometry = new Esri.ArcGISRuntime.Geometry.MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);
                                            attributes["FeatureGeometry"] = lastLocationGeometry;
                                        }
                                        else
                                        {
                                            // Without a position fix, the center of the map view's
                                            // visible area is used.
                                            Geometry ObjGeometry = WebMapModel.WebMapView.VisibleArea.Extent.GetCenter();
                                            attributes["FeatureGeometry"] = ObjGeometry;
                                        }
                                    }
                                }
                            }

                            // Activity time is written to the TimeCard layer without attached
                            // files, and this branch makes no activity log entry. Offline, the
                            // model's FeatureGeometry is passed as the geometry argument alongside
                            // the point held in attributes.
                            if (AppSetting.IsOffline)
                            {
                                bool isSuccess = await Common.InsertFeatureData(attributes, ObjFeaturesModal.FeatureGeometry, AppSetting.Layers.TimeCard, null, null);
                                if (isSuccess)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                }
                            }
                            else
                            {
                                IReadOnlyList<EditResult> result = await Common.SaveFeatureData(attributes, AppSetting.Layers.TimeCard, null, null);
                                foreach (EditResult edits in result)
                                {
                                    if (edits.CompletedWithErrors && edits.Error != null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                }
                            }
                        }
                        else if (_newLocationType == NewLocationType.NonFieldseekerLayer)
                        {
                            // For other layers, the parent GlobalId goes into the field named by
                            // ForeignLayer only when that field is RODENTINSPECTIONID. Any other
                            // or missing ForeignLayer uses LOC_ID.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId))
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains("ForeignLayer") && ObjAttributesValueDictionary["ForeignLayer"] != null)
                                    {
                                        string ForeignLayer = ObjAttributesValueDictionary["ForeignLayer"].ToString();
                                        if (ForeignLayer.Equals("RODENTINSPECTIONID"))
                                        {
                                            attributes.Add(ForeignLayer, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                        }
                                        else
                                        {
                                            attributes.Add("LOC_ID", ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                        }
                                    }
                                    else
                                    {
                                        attributes.Add("LOC_ID", ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                    }
                                }
                            }
                            // Saved like the location types above, with files, but without an
                            // activity log entry.
                            if (AppSetting.IsOffline)
                            {
                                bool isSuccess = await Common.InsertFeatureData(attributes, null, layerType, ObjImageStreamDictionaryLis, ObjImageFilePath);
                                if (isSuccess)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                }
                            }
                            else
                            {
                                IReadOnlyList<EditResult> result = await Common.SaveFeatureData(attributes, layerType, ObjImageStreamDictionaryLis, ObjImageFilePath);
                                foreach (EditResult edits in result)
                                {
                                    if (edits.CompletedWithErrors && edits.Error != null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                }
                            }
                        }
                        else if (_newLocationType == NewLocationType.ServiceRequestLocation)
                        {
                            // Service request locations link through POINTLOCID and are saved
                            // without files.
                            if (!attributes.ContainsKey(Models.AppSetting.Field.GlobalId))
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(Models.AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId] != null)
                                {
                                    attributes.Add(Models.AppSetting.Field.POINTLOCID, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId]);
                                }
                            }                            

                            // The online and offline branches come in the reverse order from the
                            // other types but have the same outcomes: log, success alert and pop
                            // on success, and a failure alert otherwise.
                            if(!AppSetting.IsOffline)
                            {
                                 IReadOnlyList<EditResult> result = await Common.SaveFeatureData(attributes, layerType, null, null);
                                foreach (EditResult edits in result)
                                {
                                    if (edits.CompletedWithErrors && edits.Error != null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                    }
                                    else
                                    {
                                        await Common.TrackActivityLogDataAsync(new ContentView(), activityTrackType);
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        await Application.Current.MainPage.Navigation.PopAsync();
                                    }
                                }
                            }
                            else
                            {
                                bool isSuccess = await Common.InsertFeatureData(attributes, null, layerType, null, null);
                                if (isSuccess)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), activityTrackType);
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                }
                            }
                        }
                    }
                    else if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString() || (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null && ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString()))
                    {
                        // In information mode an existing record is edited. These types are
                        // written to layerType, while the QA types below pass their attributes to
                        // event handlers.
                        if (_newLocationType == NewLocationType.LandingCountLocation || _newLocationType == NewLocationType.TrapLocation || _newLocationType == NewLocationType.SiteVisitTreatmentList || _newLocationType == NewLocationType.ActivitiesTime || _newLocationType == NewLocationType.SampleLocation || _newLocationType == NewLocationType.NonFieldseekerLayer || _newLocationType == NewLocationType.ServiceRequestLocation)
                        {
                            if (AppSetting.IsOffline)
                            {
                                // Offline, Common.EditFeature updates the record identified by its
                                // ObjectId and is given the names of attachments to remove and the
                                // new files to add.
                                bool isSuccess = await Common.EditFeature(Convert.ToInt32(ObjAttributesValueDictionary[Models.AppSetting.Field.ObjectId]), true, DeleteImageList, ObjImageFilePath, attributes, layerType, ObjImageStreamDictionaryLis);
                                if (isSuccess)
                                {
                                    // Set on every successful update path, together with
                                    // popAfterSave.
                                    Common.IsRecordDeleted = true;
                                    popAfterSave = true;
                                    // Only the trap, sample and landing count layers write an
                                    // update activity log entry, and other layers log nothing.
                                    if (layerType == Models.AppSetting.Layers.TrapData)
                                    {
                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_TRAP);
                                    }
                                    else if (layerType == Models.AppSetting.Layers.SampleCollection)
                                    {
                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_SAMPLE);
                                    }
                                    else if (layerType == Models.AppSetting.Layers.LandingCount)
                                    {
                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_LC);
                                    }
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                }
                            }
                            else
                            {

                                // Inventory is updated first, while attributes still contain
                                // OldQTY and OldProduct, and OldQTY is removed only further down.
                                if (_newLocationType == NewLocationType.SiteVisitTreatmentList)
                                {
                                    await UpdateInventory(attributes, ObjAttributesValueDictionary[Models.AppSetting.Field.GlobalId].ToString());
                                }

                                // Edits are staged on the layer's own service table and sent with
                                // ApplyEditsAsync, while the feature itself is fetched through a
                                // second table obtained by name.
                                FeatureLayer featurelayer = await Common.GetFeatureLayerByName(layerType, WebMapModel.Webmap);
                                ServiceFeatureTable ObjServiceFeatureTable = (ServiceFeatureTable)featurelayer.FeatureTable;
                                QueryParameters queryParams = new QueryParameters();
                                // Selects the record by ObjectId, so an ObjectId of 42 gives
                                // "<ObjectId field> = 42". Geometry is not returned, so only
                                // attributes and attachments are changed.
                                queryParams.WhereClause = Models.AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[Models.AppSetting.Field.ObjectId]).ToString();
                                queryParams.ReturnGeometry = false;

                                ServiceFeatureTable ObjServiceFeatureTableNew = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
                                string[] outField = { "*" };
                                // All fields are requested with "*", and false keeps features
                                // already cached in the table rather than clearing them.
                                FeatureQueryResult IFeaturesInfo = await ObjServiceFeatureTableNew.PopulateFromServiceAsync(queryParams, false, outField);

                                foreach (ArcGISFeature FeaturesInfo in IFeaturesInfo)
                                {
                                    // Loading the feature first makes its full attributes and
                                    // attachment list available before they are changed.
                                    await FeaturesInfo.LoadAsync();
                                    IReadOnlyList<Esri.ArcGISRuntime.Data.Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                                    // Attachments are removed by name: each name in
                                    // DeleteImageList deletes every existing attachment with
                                    // exactly that name.
                                    if (AttachmentResultresult.Count > 0)
                                    {
                                        if (DeleteImageList.Count > 0)
                                        {
                                            foreach (string item in DeleteImageList)
                                            {
                                                IEnumerable<Esri.ArcGISRuntime.Data.Attachment> selectedAttachemnts = AttachmentResultresult.Where(X => X.Name == item);

                                                await FeaturesInfo.DeleteAttachmentsAsync(selectedAttachemnts);
                                            }
                                        }
                                    }

                                    if (ObjImageFilePath != null)
                                    {
                                        foreach (KeyValuePair<string, string> item in ObjImageFilePath)
                                        {
                                            // Attachment names start with the MosquitoInspection
                                            // layer name whatever layer is being edited, followed
                                            // after the dash by the file key with its colons
                                            // removed, so key "IMG 10:32" becomes "IMG 1032".
                                            string imgnm = AppSetting.Layers.MosquitoInspection + "-" + item.Key.ToString().Replace(":", "");
                                            var datetimebySplit = item.Value.Split(".");
                                            // For enterprise logins, the last dot-separated part
                                            // of the file path is appended as the extension, so
                                            // "photo.v2.jpg" adds ".jpg".
                                            if (AppSetting.EnterPriseLogin)
                                            {
                                                int length = datetimebySplit.Length - 1;
                                                imgnm = imgnm + "." + datetimebySplit[length];
                                            }
                                            // The content type is chosen from substrings of the
                                            // key, checked in order. A key containing PDF gets
                                            // application/PDF even if it also contains DOC, DOCX
                                            // falls under the DOC test, and anything unmatched is
                                            // sent as image/PNG.
                                            string web = string.Empty;
                                            if (item.Key.Contains("PDF"))
                                            {
                                                web = "application/PDF";
                                            }
                                            else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                            {
                                                web = "application/msword";
                                            }
                                            else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                            {
                                                web = "application/vnd.ms-excel";
                                            }
                                            else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                            {
                                                web = "video/mp4";
                                            }
                                            else
                                            {
                                                web = "image/PNG";
                                            }
                                            // The bytes come from the stream stored under the same
                                            // key as the file path.
                                            byte[] byteArray = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault().Value.ToArray();
                                            await FeaturesInfo.AddAttachmentAsync(imgnm,
                                                web, byteArray);
                                        }
                                    }

                                    // OldQTY is taken out so it is not written into the feature,
                                    // but OldProduct, when present, is not removed here.
                                    if (attributes.ContainsKey("OldQTY"))
                                    {
                                        attributes.Remove("OldQTY");
                                    }
                                    // Each remaining entry overwrites the feature attribute of the
                                    // same name, with the dictionary keys used directly as field
                                    // names.
                                    foreach (KeyValuePair<string, object> item in attributes)
                                    {
                                        FeaturesInfo.Attributes[item.Key] = item.Value;
                                    }

                                    // This only stages the change in the table, and nothing
                                    // reaches the service until ApplyEditsAsync.
                                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                }

                                // All staged edits are sent at once, and an empty result list is
                                // reported as a failed update.
                                IReadOnlyList<EditResult> results = await ObjServiceFeatureTable.ApplyEditsAsync();
                                if (results.Count > 0)
                                {
                                    foreach (EditResult edits in results)
                                    {
                                        // Each result is reported separately, and a successful one
                                        // sets popAfterSave and logs by layer as the offline path
                                        // does.
                                        if (edits.CompletedWithErrors && edits.Error != null)
                                        {
                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                        }
                                        else
                                        {
                                            Common.IsRecordDeleted = true;
                                            popAfterSave = true;
                                            if (layerType == Models.AppSetting.Layers.TrapData)
                                            {
                                                await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_TRAP);
                                            }
                                            else if (layerType == Models.AppSetting.Layers.SampleCollection)
                                            {
                                                await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_SAMPLE);
                                            }
                                            else if (layerType == Models.AppSetting.Layers.LandingCount)
                                            {
                                                await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_LC);
                                            }
                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");

                                            // Treatment list records pop the application's page
                                            // here, since that type is not in the final pop check
                                            // below.
                                            if (_newLocationType == NewLocationType.SiteVisitTreatmentList)
                                            {
                                                await Application.Current.MainPage.Navigation.PopAsync();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                }
                            }
                        }
                        else if (_newLocationType == NewLocationType.QALarvCount)
                        {
                            // The ObjectId, when known, is passed to the update handlers with the
                            // attributes. The page is popped before the event is raised, the
                            // reverse of the product observation create path.
                            if (ObjAttributesValueDictionary.ContainsKey(Models.AppSetting.Field.ObjectId))
                            {
                                attributes.Add(Models.AppSetting.Field.ObjectId, ObjAttributesValueDictionary[Models.AppSetting.Field.ObjectId]);
                            }
                            await Application.Current.MainPage.Navigation.PopAsync();
                            OnQALarvCountUpdateSave.Invoke(this, attributes);
                        }
                        else if (_newLocationType == NewLocationType.QAProductObservation)
                        {
                            // Product observations follow the same order: the ObjectId is added,
                            // the page is popped, and then OnQAProductObservationUpdateSave is
                            // raised.
                            if (ObjAttributesValueDictionary.ContainsKey(Models.AppSetting.Field.ObjectId))
                            {
                                attributes.Add(Models.AppSetting.Field.ObjectId, ObjAttributesValueDictionary[Models.AppSetting.Field.ObjectId]);
                            }
                            await Application.Current.MainPage.Navigation.PopAsync();
                            OnQAProductObservationUpdateSave.Invoke(this, attributes);
                        }
                    }

                    // Runs only after a successful update, so these types leave the page once the
                    // record is updated. It pops this page through its own navigation.
                    if (popAfterSave && (_newLocationType == NewLocationType.LandingCountLocation || _newLocationType == NewLocationType.TrapLocation || _newLocationType == NewLocationType.ActivitiesTime || _newLocationType == NewLocationType.SampleLocation || _newLocationType == NewLocationType.NonFieldseekerLayer || _newLocationType == NewLocationType.ServiceRequestLocation || _newLocationType == NewLocationType.RodentInspection))
                    {
                        await this.Navigation.PopAsync();
                    }
                    // Reached after any completed save or update attempt, including failed ones.
                    // An early validation return or an exception skips this point.
                    recordActivityUpdateFormViewModel.IsBusy = false;
                    // The refresh flag is set whether or not the alert reported success, since no
                    // result is checked here.
                    Common.IsToRefreshReviewTodaysWork = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including service calls and dictionary lookups, are
                // sent to App Center crash reporting, the busy indicator is cleared, and the
                // message is shown. The page stays open.
                Crashes.TrackError(ex);
                recordActivityUpdateFormViewModel.IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
}
