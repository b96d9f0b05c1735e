/*
 * Turns the controls of MainFormLayout and the page's collected lists into feature edits for one
 * site visit. Create mode inserts the inspection, or in field scouting updates the scouted one,
 * and then links habitat, container, sample, sample-detail and treatment rows to the id that comes
 * back. Information mode edits the inspection found by QAObjectId and compares the chosen habitats
 * and containers with HabitatRelateHistories and ContainerRelateHistories. Online work goes
 * through service feature tables and ApplyEditsAsync, while an offline insert reports its new id
 * only through AppSetting.GlobalID. Paths that do not return early finish by resetting shared
 * AppSetting state and navigating back.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.FieldScouting;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.UI.Controls;
using Microsoft.AppCenter.Crashes;
using MauiPopup.Views;
using Esri.ArcGISRuntime.UI;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using System.Runtime.InteropServices;
using FieldSeeker.Views.ServiceRequestManager;
using Esri.ArcGISRuntime.Portal;
using SelectionMode = Esri.ArcGISRuntime.Mapping.SelectionMode;

namespace FieldSeeker.Views.RecordActvity
{
    using static FieldSeeker.Models.AppSetting;
    public partial class SiteVisitMosquitoInspection : ContentPage
    {
        /// <summary>
        /// Validates the form, merges the field values into Common.Attributes, then creates or
        /// updates the inspection and its related habitat, container, sample and treatment records,
        /// either online or offline. It finishes by returning to the calling screen. Each related
        /// step runs only while the previous step reported success.
        /// </summary>
        public async Task SaveFeaturesData()
        {
            // Five returns inside this try end the method early: after the treatment prompt, on an
            // empty habitat list, at either mandatory-field alert, and after a failed next-action
            // date. Each of them skips the clearing of shared lists and the navigation at the end
            // of the method. The entered values therefore stay in Common.Attributes and the
            // AppSetting lists, so the user can correct the form and submit again. Only the
            // next-action case leaves the page by itself.
            try
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                // Values already in Common.Attributes win: a temp attribute is added only when its
                // key is missing.
                foreach (var item in FieldSeeker.Models.AppSetting._tempAttributes)
                {
                    if (!FieldSeekerMAUI.Helpers.Common.Attributes.ContainsKey(item.Key))
                    {
                        FieldSeekerMAUI.Helpers.Common.Attributes.Add(item.Key, item.Value);
                    }
                }
                // attributes ends up as the same dictionary object as Common.Attributes, because
                // Dictionary is a reference type. Every Add, Remove or overwrite below changes the
                // shared Common.Attributes. The dictionary created on the previous line is thrown
                // away.
                attributes = FieldSeekerMAUI.Helpers.Common.Attributes;

                // Counts are handed to the treatment prompt only while TCount is 0. If
                // GetTreatment returns true, the save stops here, and the merged attributes stay
                // in Common.Attributes.
                if (attributes.ContainsKey(Models.AppSetting.Field.POSDIPS) || attributes.ContainsKey(Models.AppSetting.Field.TOTLARVAE) || attributes.ContainsKey(Models.AppSetting.Field.AVGLARVAE) || attributes.ContainsKey(Models.AppSetting.Field.TOTPUPAE) || attributes.ContainsKey(Models.AppSetting.Field.AVGPUPAE))
                {
                    if (TCount == 0)
                    {
                        // Counts that are absent or null keep these defaults. A form that filled
                        // only TOTLARVAE with 12 therefore hands GetTreatment the strings "0",
                        // "12", "0", "0", "0". The averages print as "0" because a zero double has
                        // no decimal part.
                        short PosDips = 0;
                        short TotalLarvae = 0;
                        short TotalPupae = 0;
                        double AvgLarvae = 0;
                        double AvgPupae = 0;
                        if (attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.POSDIPS) && attributes[Models.AppSetting.Field.POSDIPS] != null)
                        {
                            PosDips = (short)attributes[Models.AppSetting.Field.POSDIPS];
                        }
                        if (attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TOTLARVAE) && attributes[Models.AppSetting.Field.TOTLARVAE] != null)
                        {
                            TotalLarvae = (short)attributes[Models.AppSetting.Field.TOTLARVAE];
                        }
                        if (attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.AVGLARVAE) && attributes[Models.AppSetting.Field.AVGLARVAE] != null)
                        {
                            AvgLarvae = Convert.ToDouble(attributes[Models.AppSetting.Field.AVGLARVAE]);
                        }
                        if (attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TOTPUPAE) && attributes[Models.AppSetting.Field.TOTPUPAE] != null)
                        {
                            TotalPupae = (short)attributes[Models.AppSetting.Field.TOTPUPAE];
                        }
                        if (attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.AVGPUPAE) && attributes[Models.AppSetting.Field.AVGPUPAE] != null)
                        {
                            AvgPupae = Convert.ToDouble(attributes[Models.AppSetting.Field.AVGPUPAE]);
                        }
                        // GetTreatment receives the values by position, in this order: positive
                        // dips, total larvae, average larvae, total pupae, average pupae. The
                        // averages are written with the current culture's decimal separator, so
                        // 2.5 may become "2,5".
                        List<string> _TreatmentAttributes = new List<string>();
                        _TreatmentAttributes.Add(PosDips.ToString());
                        _TreatmentAttributes.Add(TotalLarvae.ToString());
                        _TreatmentAttributes.Add(AvgLarvae.ToString());
                        _TreatmentAttributes.Add(TotalPupae.ToString());
                        _TreatmentAttributes.Add(AvgPupae.ToString());
                        var IsCallBack = await GetTreatment(_TreatmentAttributes);
                        if (IsCallBack)
                        {
                            return;
                        }
                    }
                }

                // A habitat is required. This check runs before the busy flag is set, so nothing
                // needs resetting on this return.
                if (HabitatList.Count == 0)
                {
                    await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                    return;
                }
                // The list is recreated on every call, so it never carries a dictionary from an
                // earlier save. It receives only the attributes dictionary, and only once the
                // required-field check further down has passed.
                SVisiteMosQuitoInspectionList = new List<Dictionary<string, object>>();
                // The end date is captured before validation, so it is set even when validation
                // later aborts.
                nextInsDate = EndDateTimePicker.DateValue;
                // When MainFormLayout is null, none of the validation, merging or saving runs and
                // no alert is shown. Control drops straight to the reset of shared state and the
                // navigation at the end, so the page is left without anything being written.
                if (MainFormLayout != null)
                {
                    // From here on, every early return sets IsBusy back to false before leaving,
                    // and so does the catch block. The paths that run to the end reset it only
                    // after navigation has finished, so the busy state always covers the whole
                    // save.
                    recordActivityViewModel.IsBusy = true;

                    // date starts at the current time. The date-picker case and the end-date step
                    // below overwrite it.
                    DateTime date = System.DateTime.Now;
                    // Only the direct children of MainFormLayout are visited. An input nested
                    // inside another layout is neither validated here nor read by the picker pass
                    // below.
                    foreach (IView item in MainFormLayout.Children)
                    {
                        bool isvalid = false;
                        // Controls of any other type never set isvalid. The null entries of this
                        // array are therefore never read for them.
                        string[] ObjArray = new string[4];
                        // Cases match the runtime type's short name, so only these exact control
                        // classes are handled. A subclass has a name of its own and falls through
                        // with isvalid still false. ObjArray holds four nulls until a case
                        // replaces it with the split ClassId.
                        switch (item.GetType().Name)
                        {
                            case "CustomEntryField":
                                FieldSeeker.Controls.CustomEntryField ObjEntryField = (FieldSeeker.Controls.CustomEntryField)item;
                                // ClassId is expected to look like NAME-TYPE-FLAG. A field name
                                // that itself contains '-' would shift the segments.
                                ObjArray = ObjEntryField.ClassId.Split("-");
                                // IsNullOrEmpty treats whitespace as content. An entry holding
                                // only spaces counts as filled and passes the mandatory check.
                                if (string.IsNullOrEmpty(ObjEntryField.Text))
                                {
                                    isvalid = true;
                                }
                                break;
                            case "CustomEditor":
                                FieldSeeker.Controls.CustomEditor ObjEditor = (FieldSeeker.Controls.CustomEditor)item;
                                ObjArray = ObjEditor.ClassId.Split("-");
                                if (string.IsNullOrEmpty(ObjEditor.Text))
                                {
                                    isvalid = true;
                                }
                                break;
                            case "CustomPicker":
                                // A picker with nothing chosen reports SelectedIndex -1, which
                                // this test catches together with index 0. A mandatory picker left
                                // on its first entry is therefore reported the same way as one
                                // never touched.
                                int ObjSelectedIndex = ((FieldSeeker.Controls.CustomPicker)item).SelectedIndex;
                                ObjArray = ((FieldSeeker.Controls.CustomPicker)item).ClassId.Split("-");
                                // Index 0 counts as no selection, both here and when the typed
                                // picker values are rebuilt below.
                                if (ObjSelectedIndex <= 0)
                                {
                                    isvalid = true;
                                }
                                break;
                            case "CustomDateTimePicker":
                                // objDatePicker is a member of the page, not a local. Once the
                                // loop ends it still refers to the last date picker found among
                                // the children, even if that picker's grid was hidden.
                                objDatePicker = (FieldSeeker.Controls.CustomDateTimePicker)item;
                                ObjArray = objDatePicker.ClassId.Split("-");
                                // A visible date grid writes its value under the field name and
                                // replaces any earlier value. The time is included only when the
                                // time frame is shown.
                                if (objDatePicker.IsDateTimeGridVisible)
                                {
                                    DateTime ds = System.DateTime.Now;
                                    DateTime dt = objDatePicker.DateValue;
                                    if (objDatePicker.IsTimeFrameVisible)
                                    {
                                        // The day is taken from DateValue and the clock time from
                                        // TimeValue. For a picked day with a time of 09:45, date
                                        // becomes midnight of that day plus 9 h 45 min, and any
                                        // time part that DateValue itself carried is dropped.
                                        date = new DateTime(dt.Year, dt.Month, dt.Day);
                                        date = date.Add(objDatePicker.TimeValue);
                                        // Going through date.ToString() and back uses the current
                                        // culture's general format. Anything below whole seconds
                                        // is dropped, and the parse relies on the same culture
                                        // being active on both sides.
                                        ds = Convert.ToDateTime(date.ToString());
                                        if (attributes.ContainsKey(ObjArray[0]))
                                        {
                                            attributes[ObjArray[0]] = ds;
                                        }
                                        else
                                        {
                                            attributes.Add(ObjArray[0], ds);
                                        }
                                    }
                                    else
                                    {
                                        // Without the time frame, DateValue is stored exactly as
                                        // returned. There is no culture round trip and no
                                        // conversion to UTC, unlike the ENDDATETIME value built
                                        // further down.
                                        if (attributes.ContainsKey(ObjArray[0]))
                                        {
                                            attributes[ObjArray[0]] = dt;
                                        }
                                        else
                                        {
                                            attributes.Add(ObjArray[0], dt);
                                        }
                                    }
                                }
                                else
                                {
                                    // A date field whose grid is hidden has no value. It counts as
                                    // empty only when the third segment is exactly "False"; other
                                    // casings pass here.
                                    if (ObjArray[2].ToString() == "False")
                                    {
                                        isvalid = true;
                                    }
                                }
                                break;
                        }
                        // The third segment is read only for an empty control here, and above only
                        // for a hidden date grid. A ClassId with fewer than three '-' segments
                        // therefore throws IndexOutOfRangeException only in those cases, and the
                        // save ends in the catch block. Example: an empty editor with ClassId
                        // "NOTES-String-false" stops the save, while "NOTES-String-true" lets it
                        // pass empty.
                        if (isvalid)
                        {
                            // isvalid is set when the control is empty. It blocks the save only
                            // when the third ClassId segment reads false, in any casing; that
                            // segment marks a field that must be filled.
                            if (ObjArray[2].ToLower().ToString() == false.ToString().ToLower())
                            {
                                recordActivityViewModel.IsBusy = false;
                                await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                return;
                            }
                        }
                    }


                    // The ImagePath entry must hold a Dictionary<string, string>; any other type
                    // throws on this cast.
                    foreach (KeyValuePair<string, object> Item in ObjAttributesValueDictionary)
                    {
                        // The dictionary is scanned rather than indexed. Without an ImagePath key,
                        // ObjImageFilePath keeps the value the page already held, which can be
                        // null. The attachment loops below check it for null before using it.
                        if (Item.Key == "ImagePath")
                        {
                            ObjImageFilePath = (Dictionary<string, string>)Item.Value;
                        }
                    }


                    // This second pass runs only after validation succeeded, so every mandatory
                    // picker that reaches it already has a selection above index 0. Optional
                    // pickers left at 0 are skipped by the test below and keep whatever value
                    // Common.Attributes already holds for them.
                    foreach (IView item in MainFormLayout.Children)
                    {
                        if (item.GetType().Name == "CustomPicker")
                        {
                            var ObjCustomPicker = (FieldSeeker.Controls.CustomPicker)item;
                            // Both segments are read before the test below. A picker whose ClassId
                            // has no '-' throws IndexOutOfRangeException here, even when it would
                            // have been skipped. Segment 0 is used as the attribute key and
                            // segment 1 as the storage type name, for example "Int16".
                            var ActualDBFieldName = ObjCustomPicker.ClassId.Split("-")[0];
                            var ActualDBFieldType = ObjCustomPicker.ClassId.Split("-")[1];
                            // The value is rebuilt only when the field is already in
                            // Common.Attributes and a real entry is selected. It is removed first
                            // so that the Add below cannot hit a duplicate key.
                            if (FieldSeekerMAUI.Helpers.Common.Attributes.ContainsKey(ActualDBFieldName) && ObjCustomPicker.SelectedIndex > 0)
                            {
                                FieldSeeker.Controls.CustomPicker ObjPicker = item as FieldSeeker.Controls.CustomPicker;

                                // Picker helpers are matched on the whole ClassId, not only on the
                                // field name.
                                var ObjPickerHelperList = FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                // PickerValue changes only for the three field names below, and
                                // only when a helper's PickerValue text equals the selection. In
                                // every other case an Int16 or Int32 field is stored as 0.
                                int PickerValue = 0;
                                FieldSeekerMAUI.Helpers.Common.Attributes.Remove(ActualDBFieldName);
                                // For these three fields the selected text is compared
                                // case-insensitively with each helper's PickerValue, and that
                                // helper's PickerCode is stored. If several helpers match, the
                                // last one wins.
                                if (ActualDBFieldName == "PERSONALCONTACT" || ActualDBFieldName == "LARVAEPRESENT" || ActualDBFieldName == "PUPAEPRESENT")
                                {
                                    foreach (var itemm in ObjPickerHelperList)
                                    {
                                        if (ObjCustomPicker.SelectedItem.ToString().ToLower() == itemm.PickerValue.ToString().ToLower())
                                        {
                                            // PickerCode must convert to an int. A code of "2"
                                            // stores 2, while text that is not a number throws
                                            // FormatException and ends the save in the catch
                                            // block.
                                            PickerValue = Convert.ToInt32(itemm.PickerCode);
                                        }
                                    }
                                }

                                // The second ClassId segment picks the stored type. Int16 and
                                // Int32 fields store the number; any other type stores the
                                // selected text.
                                switch (ActualDBFieldType)
                                {
                                    case "Int16":
                                        // Convert.ToInt16 throws OverflowException for a code
                                        // outside -32768 to 32767. The Int32 case below accepts
                                        // the full int range.
                                        FieldSeekerMAUI.Helpers.Common.Attributes.Add(ActualDBFieldName, Convert.ToInt16(PickerValue));
                                        break;
                                    case "Int32":
                                        FieldSeekerMAUI.Helpers.Common.Attributes.Add(ActualDBFieldName, Convert.ToInt32(PickerValue));
                                        break;
                                    default:
                                        FieldSeekerMAUI.Helpers.Common.Attributes.Add(ActualDBFieldName, ObjCustomPicker.SelectedItem.ToString());
                                        break;

                                }

                            }
                        }
                    }



                    string AllActionTaken = string.Empty;
                    // The list field is replaced by its de-duplicated copy. Values are joined with
                    // "| ": ["A", "B", "A"] gives "A| B".
                    ActionList = ActionList.Distinct().ToList();
                    foreach (var item in ActionList)
                    {
                        if (string.IsNullOrEmpty(AllActionTaken))
                        {
                            AllActionTaken = item;
                        }
                        else
                        {
                            AllActionTaken = AllActionTaken + "| " + item;

                        }

                    }
                    // An ACTIONTAKEN value that is already present is kept. An empty join adds
                    // nothing.
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.ACTIONTAKEN))
                    {
                        if (!string.IsNullOrEmpty(AllActionTaken))
                        {
                            attributes.Add(FieldSeeker.Models.AppSetting.Field.ACTIONTAKEN, AllActionTaken);
                        }
                    }
                    // Distinct keeps the first occurrence of each value in its original order.
                    // ["Wet", "Dry", "Wet"] becomes "Wet| Dry", the same join as for ACTIONTAKEN
                    // above.
                    string AllSitecon = string.Empty;
                    SitecondList = SitecondList.Distinct().ToList();
                    foreach (var item in SitecondList)
                    {
                        if (string.IsNullOrEmpty(AllSitecon))
                        {
                            AllSitecon = item;
                        }
                        else
                        {
                            AllSitecon = AllSitecon + "| " + item;

                        }

                    }
                    // An existing SITECOND value is kept. Only a non-empty join is added.
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.SITECOND))
                    {
                        if (!string.IsNullOrEmpty(AllSitecon))
                        {
                            attributes.Add(FieldSeeker.Models.AppSetting.Field.SITECOND, AllSitecon);
                        }
                    }

                    // This join reads LstagesList, and its result is stored only under LSTAGES
                    // below.
                    string AllWaterSource = string.Empty;
                    LstagesList = LstagesList.Distinct().ToList();
                    foreach (var item in LstagesList)
                    {
                        if (string.IsNullOrEmpty(AllWaterSource))
                        {
                            AllWaterSource = item;
                        }
                        else
                        {
                            AllWaterSource = AllWaterSource + "| " + item;

                        }

                    }
                    // An existing LSTAGES value is kept. Only a non-empty join is added.
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.LSTAGES))
                    {
                        if (!string.IsNullOrEmpty(AllWaterSource))
                        {
                            attributes.Add(FieldSeeker.Models.AppSetting.Field.LSTAGES, AllWaterSource);
                        }
                    }
                    // FieldTech defaults to the signed-in technician only when the form supplied
                    // none.
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.FieldTech))
                    {
                        attributes.Add(FieldSeeker.Models.AppSetting.Field.FieldTech, FieldSeeker.Models.AppSetting.FieldTech);
                    }
                    DateTime dtValue;
                    // ENDDATETIME is built only when the form did not supply it and the end date
                    // picker is still set. The time is added only if the time picker is also
                    // present.
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.ENDDATETIME))
                    {
                        if (EndDatePicker is not null)
                        {
                            // Without a time picker, ENDDATETIME is midnight of the picked day
                            // converted to UTC. At UTC-5 that becomes 05:00 UTC on the same day;
                            // at UTC+3 it becomes 21:00 UTC on the day before.
                            DateTime dt = EndDatePicker.DateValue;
                            date = new DateTime(dt.Year, dt.Month, dt.Day);
                            dtValue = Convert.ToDateTime(date.ToString());
                            // Convert.ToDateTime returns a value of unspecified kind, and
                            // ToUniversalTime treats that as local time. At UTC+2, 14:30 entered
                            // on the picker is stored as 12:30 UTC.
                            dtValue = dtValue.ToUniversalTime();
                            // Clearing the pickers means a repeated call does not build the end
                            // time again from them.
                            EndDatePicker = null;
                            // The time picker is consulted only inside this block. If
                            // EndDatePicker is already null, the time picker is neither read nor
                            // cleared and ENDDATETIME is not built.
                            if (EndTimePicker is not null)
                            {
                                date = new DateTime(dt.Year, dt.Month, dt.Day);
                                date = date.Add(EndTimePicker.Time);
                                dtValue = Convert.ToDateTime(date.ToString());
                                dtValue = dtValue.ToUniversalTime();
                                EndTimePicker = null;
                            }
                            attributes.Add(FieldSeeker.Models.AppSetting.Field.ENDDATETIME, dtValue);
                        }

                    }


                    // itemGeometry stays null unless a center point exists and the save is not
                    // field scouting. In that case the offline insert of the inspection receives a
                    // null location through the ?. operator.
                    Geometry itemGeometry = null;
                    if (ObjAttributesValueDictionary.Keys.Contains("FeatureCenterPointGeometry") && ObjAttributesValueDictionary["FeatureCenterPointGeometry"] != null)
                    {
                        // In field scouting no geometry is attached and itemGeometry stays null.
                        // The record keeps the geometry it already has.
                        if (!IsFieldScouting)
                        {
                            if (attributes.ContainsKey("FeatureGeometry"))
                            {
                                attributes["FeatureGeometry"] = ObjAttributesValueDictionary["FeatureCenterPointGeometry"] as Geometry;
                            }
                            else
                            {
                                attributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                            }
                            // Only the offline insert reads itemGeometry, as the center of its
                            // extent. The online insert gets no separate geometry argument and
                            // receives the FeatureGeometry entry inside attributes instead.
                            itemGeometry = ObjAttributesValueDictionary["FeatureCenterPointGeometry"] as Geometry;
                        }
                    }

                    // This check runs after every merge above, so values from temp attributes,
                    // pickers and defaults all count. A key that is missing, holds null, or holds
                    // an empty string blocks the save.
                    foreach (var item in AppSetting.RequiredInspectionFieldList)
                    {
                        if (!attributes.ContainsKey(item) || attributes[item] == null || attributes[item].ToString() == string.Empty)
                        {
                            recordActivityViewModel.IsBusy = false;
                            await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;
                        }
                    }

                    // The list gets a reference, not a copy. The HabitatType and ContainerType
                    // keys removed just below therefore also disappear from this list entry.
                    SVisiteMosQuitoInspectionList.Add(attributes);

                    // Habitat and container types are written to their own related tables from
                    // HabitatList and ContainerList, not as fields of the inspection. Dictionary
                    // keys are case-sensitive, so both spellings are removed.
                    if (attributes.ContainsKey("HabitatType"))
                    {
                        attributes.Remove("HabitatType");
                    }
                    if (attributes.ContainsKey("HABITATTYPE"))
                    {
                        attributes.Remove("HABITATTYPE");
                    }
                    if (attributes.ContainsKey("ContainerType"))
                    {
                        attributes.Remove("ContainerType");
                    }
                    if (attributes.ContainsKey("CONTAINERTYPE"))
                    {
                        attributes.Remove("CONTAINERTYPE");
                    }

                    // In Create mode IsSaved carries success from one step to the next. Each
                    // related step checks it before running and then overwrites it with its own
                    // outcome, so the final value is the result of the last step that ran.
                    bool IsSaved = false;
                    // These ids are filled in only from a save result or from AppSetting.GlobalID
                    // below. The habitat, container, sample and treatment rows copy
                    // MosquitoInspectionGlobalID as their link, and the sample-level links use
                    // InspectionSampleGlobalID.
                    Guid MosquitoInspectionGlobalID = new Guid();
                    Guid InspectionSampleGlobalID = new Guid();
                    // Outside field scouting, the location name comes from Name, or from REQADDR1
                    // when Name is missing. It replaces any LOCATIONNAME the form already had.
                    if (!attributes.ContainsKey(Field.LOCATIONNAME) && !IsFieldScouting)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(Field.Name) && ObjAttributesValueDictionary[Field.Name] != null)
                        {
                            attributes.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary[Field.Name]);
                        }

                        else if (ObjAttributesValueDictionary.ContainsKey(Field.REQADDR1) && ObjAttributesValueDictionary[Field.REQADDR1] != null)
                        {
                            attributes.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary[Field.REQADDR1]);
                        }
                    }
                    else if (attributes.ContainsKey(Field.LOCATIONNAME) && !IsFieldScouting)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(Field.Name) && ObjAttributesValueDictionary[Field.Name] != null)
                        {
                            attributes[Field.LOCATIONNAME] = ObjAttributesValueDictionary[Field.Name];
                        }
                        else if (ObjAttributesValueDictionary.ContainsKey(Field.REQADDR1) && ObjAttributesValueDictionary[Field.REQADDR1] != null)
                        {
                            attributes[Field.LOCATIONNAME] = ObjAttributesValueDictionary[Field.REQADDR1];
                        }
                    }

                    // Zone and Zone2 are copied from the source only when the form has no value of
                    // its own.
                    if (!attributes.ContainsKey(Field.Zone) && !IsFieldScouting)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(Field.Zone) && ObjAttributesValueDictionary[Field.Zone] != null)
                        {
                            attributes.Add(Field.Zone, ObjAttributesValueDictionary[Field.Zone]);
                        }
                    }

                    if (!attributes.ContainsKey(Field.Zone2) && !IsFieldScouting)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(Field.Zone2) && ObjAttributesValueDictionary[Field.Zone2] != null)
                        {
                            attributes.Add(Field.Zone2, ObjAttributesValueDictionary[Field.Zone2]);
                        }
                    }

                    string GlobalID = string.Empty;
                    // FeaturesMode must be present. A missing key throws, and a mode other than
                    // Create or Information saves nothing but still runs the cleanup and
                    // navigation below.
                    string FeatureMode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
                    Dictionary<string, object> SVisiteAttributesList;
                    // The mode is compared as text with the enum member's name, so the stored
                    // value must be spelled exactly like the FeaturesMode member. A value that
                    // differs only in case falls through to the Information test and then to
                    // neither branch.
                    if (FeatureMode == AppConstant.FeaturesMode.Create.ToString())
                    {
                        // The source record's GlobalId is stored in the link field that matches
                        // its location type (polygon, point, line or service request). An unknown
                        // type adds no link.
                        if (!attributes.ContainsKey(Field.GlobalId) && !IsFieldScouting && ObjAttributesValueDictionary.Keys.Contains(Field.GlobalId) && ObjAttributesValueDictionary[Field.GlobalId] != null && ObjAttributesValueDictionary.Keys.Contains(Field.LOCTYPE) && ObjAttributesValueDictionary[Field.LOCTYPE] != null)
                        {
                            // The LOCTYPE value is cast, not converted, so it must be a string;
                            // any other boxed type throws InvalidCastException. It is then
                            // compared with the LocType member names, so a value of "PT" selects
                            // POINTLOCID.
                            string GlobalIDType = (string)ObjAttributesValueDictionary[Field.LOCTYPE];
                            if (GlobalIDType == AppConstant.LocType.PL.ToString())
                            {
                                attributes.Add(Field.POLYGONLOCID, ObjAttributesValueDictionary[Field.GlobalId]);
                            }
                            else if (GlobalIDType == AppConstant.LocType.PT.ToString())
                            {
                                attributes.Add(Field.POINTLOCID, ObjAttributesValueDictionary[Field.GlobalId]);
                            }
                            else if (GlobalIDType == AppConstant.LocType.LN.ToString())
                            {
                                attributes.Add(Field.LINELOCID, ObjAttributesValueDictionary[Field.GlobalId]);
                            }
                            else if (GlobalIDType == AppConstant.LocType.SR.ToString())
                            {
                                attributes.Add(Field.SRID, ObjAttributesValueDictionary[Field.GlobalId]);
                            }
                        }
                        IReadOnlyList<EditResult> OValue = null;
                        // Offline, one InsertFeatureData call stores the inspection with the
                        // extent center of itemGeometry as its location. The same call also
                        // receives the image streams and file paths.
                        if (AppSetting.IsOffline)
                        {
                            // The new record's id is read from AppSetting.GlobalID, which the
                            // insert is expected to leave set. This read must directly follow the
                            // insert, because every later insert overwrites that field.
                            IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(attributes, itemGeometry?.Extent.GetCenter(), AppSetting.Layers.MosquitoInspection, ObjImageStreamDictionaryLis, ObjImageFilePath);
                            if (IsSaved)
                            {
                                // new Guid throws FormatException when GlobalID does not hold a
                                // guid string. The inspection row is then already inserted, while
                                // the catch block skips every related row and the cleanup.
                                MosquitoInspectionGlobalID = new Guid(AppSetting.GlobalID);
                            }
                        }
                        else
                        {
                            // In field scouting the inspection already exists, so even in Create
                            // mode it is updated in place rather than inserted. The row is found
                            // through the ObjectId stored in
                            // FielsScoutingAttributesValueDictionary.
                            if (IsFieldScouting)
                            {
                                var featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                                // Selection runs on the layer, while the update and
                                // ApplyEditsAsync run on objServiceFeatureTable, which is looked
                                // up separately under the same layer name.
                                ServiceFeatureTable objServiceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);

                                QueryParameters queryParams = new QueryParameters();
                                // The object id is converted to an int so that the where clause
                                // holds a bare number.
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(FielsScoutingAttributesValueDictionary[AppSetting.Field.ObjectId]);
                                queryParams.ReturnGeometry = false;
                                // SelectionMode.New replaces whatever was selected on that layer.
                                // The selection made here is left in place after the save.
                                await featureLayer.SelectFeaturesAsync(queryParams, SelectionMode.New);
                                var mosquitoInspectionFeature = await featureLayer.GetSelectedFeaturesAsync();


                                foreach (var feature in mosquitoInspectionFeature)
                                {
                                    var FeaturesInfo = (ArcGISFeature)feature;
                                    // LoadAsync fills in every attribute of the selected feature
                                    // before the form values are written over it and the feature
                                    // is sent back.
                                    await FeaturesInfo.LoadAsync();
                                    foreach (var item in attributes)
                                    {
                                        // This field is not copied onto the feature in field
                                        // scouting. Field scouting never adds FeatureGeometry, so
                                        // no geometry key needs skipping here.
                                        if (item.Key != "NEXTACTIONDATESCHEDULED")
                                        {
                                            FeaturesInfo.Attributes[item.Key] = item.Value;
                                        }
                                    }
                                    // The feature's attachments are listed once, before any
                                    // delete. Every DeleteImageList name is matched against this
                                    // same snapshot.
                                    IReadOnlyList<Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                                    // Attachments are deleted by name. The lookup can return
                                    // nothing, in which case an empty set is passed.
                                    if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                                    {
                                        foreach (var item in DeleteImageList)
                                        {
                                            var attachment = AttachmentResultresult.Where(X => X.Name == item);
                                            // Where picks every attachment with that exact name.
                                            // One entry of DeleteImageList therefore removes all
                                            // attachments that share the name, and a name with no
                                            // match deletes nothing.
                                            await FeaturesInfo.DeleteAttachmentsAsync(attachment);
                                        }
                                    }
                                    if (ObjImageFilePath != null)
                                    {
                                        // Each file-path entry becomes one new attachment. Its key
                                        // supplies the attachment name and type, and is also the
                                        // key under which its bytes are looked up in
                                        // ObjImageStreamDictionaryLis.
                                        foreach (var item in ObjImageFilePath)
                                        {
                                            // Attachment name: layer name, "-", then the key with
                                            // colons removed. With an enterprise login, the last
                                            // dot segment of the file path is appended. Key "IMG
                                            // 10:15" with path "x/a.jpg" gives "<layer>-IMG
                                            // 1015.jpg".
                                            string ObjAttachmentName = AppSetting.Layers.PointLocation + "-" + item.Key.ToString().Replace(":", "");
                                            // Splitting on '.' makes the text after the last dot
                                            // the extension: "x/a.jpg" gives "jpg". A path with no
                                            // dot leaves a single segment, so the whole path would
                                            // be appended.
                                            var FilePathArray = item.Value.Split(".");
                                            if (AppSetting.EnterPriseLogin)
                                            {
                                                ObjAttachmentName = ObjAttachmentName + "." + FilePathArray[FilePathArray.Length - 1];
                                            }
                                            // Some tests overlap. A key containing "DOCX" already
                                            // matches through "DOC", and "XLSX" through "XLS", so
                                            // the longer names never decide the type on their own.
                                            string OAttachmentType = string.Empty;
                                            // The type comes from case-sensitive substrings of the
                                            // key, and the first match wins. A key holding both
                                            // PDF and DOC is sent as PDF. Anything unmatched, JPG
                                            // included, is sent as image/PNG.
                                            if (item.Key.Contains("PDF"))
                                            {
                                                OAttachmentType = "application/PDF";
                                            }
                                            else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                            {
                                                OAttachmentType = "application/msword";
                                            }
                                            else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                            {
                                                OAttachmentType = "application/vnd.ms-excel";
                                            }
                                            else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                            {
                                                OAttachmentType = "video/mp4";
                                            }
                                            else
                                            {
                                                OAttachmentType = "image/PNG";
                                            }
                                            // Every key in the file-path dictionary needs a stream
                                            // under the same key. Without one, Value is null and
                                            // ToArray throws.
                                            var ObjStream = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault();
                                            byte[] bytes = ObjStream.Value.ToArray();
                                            await FeaturesInfo.AddAttachmentAsync(ObjAttachmentName, OAttachmentType, bytes);
                                        }
                                    }
                                    // UpdateFeatureAsync only records the change in the local
                                    // table. Nothing reaches the service until ApplyEditsAsync
                                    // below, which also sends the attachment deletes and adds made
                                    // on this feature.
                                    await objServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                }
                                // ApplyEditsAsync pushes every pending edit of the table. The last
                                // result decides IsSaved, and the last successful one supplies the
                                // inspection id. If no feature matched the query, the result list
                                // is empty and IsSaved stays false.
                                IReadOnlyList<EditResult> applyEditsResults = await objServiceFeatureTable.ApplyEditsAsync();
                                foreach (EditResult response in applyEditsResults)
                                {
                                    // A result counts as failed only when CompletedWithErrors is
                                    // true and Error is also set. A result flagged with errors but
                                    // carrying no Error object is treated as a success. Every
                                    // result check in this method uses the same rule.
                                    if (response.CompletedWithErrors && response.Error != null)
                                    {
                                        IsSaved = false;
                                    }
                                    else
                                    {
                                        MosquitoInspectionGlobalID = new Guid(response.GlobalId);
                                        IsSaved = true;
                                    }
                                }


                            }
                            else
                            {

                                // Online and outside field scouting, the inspection is inserted
                                // through SaveFeatureData together with the image streams and file
                                // paths. A null or empty result list leaves IsSaved false, so no
                                // related row is written.
                                OValue = await FieldSeekerMAUI.Helpers.Common.SaveFeatureData(attributes, AppSetting.Layers.MosquitoInspection, ObjImageStreamDictionaryLis, ObjImageFilePath);

                                if (OValue != null)
                                {
                                    List<EditResult> OList = OValue.ToList();
                                    if (OList != null)
                                    {
                                        if (OList.Any())
                                        {
                                            // Only the first edit result counts for the inspection
                                            // record. Further results are ignored.
                                            EditResult? result = OList.FirstOrDefault();
                                            if (result != null)
                                            {
                                                if (result.CompletedWithErrors && result.Error != null)
                                                {
                                                    IsSaved = false;
                                                }
                                                else
                                                {
                                                    IsSaved = true;
                                                    var responseGuids = result.GlobalId;
                                                    if (responseGuids != null)
                                                    {
                                                        MosquitoInspectionGlobalID = new Guid(responseGuids.ToString());
                                                    }
                                                }

                                            }
                                        }

                                    }

                                }
                            }
                        }

                        // Related records are written only after the inspection itself was saved,
                        // because each of them carries the inspection's id.
                        if (IsSaved)
                        {
                            Dictionary<string, object>? habitatDictionaryAttributes = null;
                            // HabitatList had to be non-empty before IsBusy was set. This block
                            // therefore runs on every create save whose inspection succeeded.
                            if (HabitatList.Count > 0)
                            {
                                string habitatString = string.Empty;
                                foreach (string ObjHabitat in HabitatList)
                                {
                                    // Habitats are joined with a bare "|", unlike the "| " used
                                    // above: ["Ditch", "Pond"] gives "Ditch|Pond". The string
                                    // always ends with "|", so Trim leaves that character in place
                                    // and Remove drops it.
                                    habitatString = habitatString + ObjHabitat + "|";
                                }
                                if (!string.IsNullOrEmpty(habitatString))
                                {
                                    string Searchhabitat = habitatString.Trim();
                                    habitatString = Searchhabitat.Remove(Searchhabitat.Length - 1, 1);
                                }

                                habitatDictionaryAttributes = new Dictionary<string, object>();
                                // The habitat row links to the inspection through Foreign_ID, the
                                // container row through MosquitoInspID, and samples and treatments
                                // through INSP_ID.
                                habitatDictionaryAttributes.Add(AppSetting.Field.Foreign_ID, MosquitoInspectionGlobalID);
                                // Related rows index FeatureCenterPointGeometry directly instead
                                // of checking for it as the inspection did. A missing key throws
                                // KeyNotFoundException after the inspection was already saved.
                                habitatDictionaryAttributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                habitatDictionaryAttributes.Add(AppSetting.Field.HABITATTYPE, habitatString.ToString());
                                if (AppSetting.IsOffline)
                                {
                                    // Offline, the bool returned by the insert becomes IsSaved
                                    // directly. No id is read back for the habitat row, because no
                                    // other row links to it.
                                    IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(habitatDictionaryAttributes, null, AppSetting.Layers.HabitatRelate, null, null);
                                }
                                else
                                {
                                    Task<IReadOnlyList<EditResult>> habitatTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(habitatDictionaryAttributes, AppSetting.Layers.HabitatRelate, null, null);
                                    IReadOnlyList<EditResult> habitatResult = await habitatTask;
                                    List<EditResult> OList = habitatResult.ToList();
                                    if (OList != null)
                                    {
                                        if (OList.Any())
                                        {
                                            // With several results the last one decides IsSaved.
                                            foreach (var item in OList)
                                            {
                                                if (item.CompletedWithErrors && item.Error != null)
                                                {
                                                    IsSaved = false;
                                                }
                                                else
                                                {
                                                    IsSaved = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A failed habitat save skips containers, samples and treatments.
                            if (IsSaved)
                            {
                                Dictionary<string, object>? containerDictionaryAttributes = null;
                                // An empty ContainerList skips the container row and leaves
                                // IsSaved as the habitat step set it. Samples and treatments still
                                // run.
                                if (ContainerList.Count > 0)
                                {
                                    string containerString = string.Empty;
                                    foreach (string ObjContainer in ContainerList)
                                    {
                                        containerString = containerString + ObjContainer + "|";
                                    }
                                    if (!string.IsNullOrEmpty(containerString))
                                    {
                                        string SearchContainer = containerString.Trim();
                                        containerString = SearchContainer.Remove(SearchContainer.Length - 1, 1);
                                    }

                                    containerDictionaryAttributes = new Dictionary<string, object>();
                                    containerDictionaryAttributes.Add(AppSetting.Field.MosquitoInspID, MosquitoInspectionGlobalID);
                                    containerDictionaryAttributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                    containerDictionaryAttributes.Add(AppSetting.Field.ContainerTypeKey, containerString.ToString());
                                    if (AppSetting.IsOffline)
                                    {
                                        IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(containerDictionaryAttributes, null, AppSetting.Layers.ContainerRelate, null, null);
                                    }
                                    else
                                    {
                                        Task<IReadOnlyList<EditResult>> habitatTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(containerDictionaryAttributes, AppSetting.Layers.ContainerRelate, null, null);
                                        IReadOnlyList<EditResult> habitatResult = await habitatTask;
                                        List<EditResult> OList = habitatResult.ToList();
                                        if (OList != null)
                                        {
                                            if (OList.Any())
                                            {
                                                foreach (var item in OList)
                                                {
                                                    if (item.CompletedWithErrors && item.Error != null)
                                                    {
                                                        IsSaved = false;
                                                    }
                                                    else
                                                    {
                                                        IsSaved = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (IsSaved)
                                {
                                    // The single & evaluates both sides. IsSaved is already true
                                    // here, so the block runs when there is at least one sample or
                                    // treatment.
                                    if (SVisiteInspectionSampleDetailList.Count > 0 || (AppSetting.InspectionTreatmentDetailList.Count > 0 & IsSaved))
                                    {
                                        if (SVisiteInspectionSampleDetailList.Count > 0)
                                        {
                                            // IsSaved is not reset per sample, and every sample
                                            // row is inserted. A failure in one sample skips that
                                            // sample's container link and detail row, and the next
                                            // sample's insert can set IsSaved back to true.
                                            foreach (var items in SVisiteInspectionSampleDetailList)
                                            {
                                                // The sample dictionaries are changed in place: the
                                                // geometry and the sample link are added to the
                                                // objects in SVisiteInspectionSampleDetailList.
                                                SVisiteAttributesList = items;
                                                // The sample row carries only the inspection link,
                                                // the geometry, SAMPLEID and the container type. The
                                                // full sample dictionary is saved separately as the
                                                // detail row below.
                                                Dictionary<string, object> inspectionSampleDictionaryAttributes = new Dictionary<string, object>();
                                                inspectionSampleDictionaryAttributes.Add(AppSetting.Field.INSP_ID, MosquitoInspectionGlobalID);
                                                inspectionSampleDictionaryAttributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.SAMPLEID))
                                                {
                                                    inspectionSampleDictionaryAttributes.Add(AppSetting.Field.SAMPLEID, SVisiteAttributesList[AppSetting.Field.SAMPLEID]);
                                                }
                                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.ContainerTypeKey))
                                                {
                                                    inspectionSampleDictionaryAttributes.Add(AppSetting.Field.ContainerTypeKey, SVisiteAttributesList[AppSetting.Field.ContainerTypeKey]);
                                                }
                                                if (AppSetting.IsOffline)
                                                {
                                                    IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(inspectionSampleDictionaryAttributes, null, AppSetting.Layers.InspectionSample, null, null);
                                                    InspectionSampleGlobalID = new Guid(AppSetting.GlobalID);
                                                }
                                                else
                                                {
                                                    Task<IReadOnlyList<EditResult>> inspTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(inspectionSampleDictionaryAttributes, AppSetting.Layers.InspectionSample, null, null);
                                                    IReadOnlyList<EditResult> inspResult = await inspTask;
                                                    List<EditResult> OList = inspResult.ToList();
                                                    if (OList != null)
                                                    {
                                                        if (OList.Any())
                                                        {
                                                            foreach (var item in OList)
                                                            {
                                                                if (item.CompletedWithErrors && item.Error != null)
                                                                {
                                                                    IsSaved = false;
                                                                }
                                                                else
                                                                {
                                                                    IsSaved = true;
                                                                    var responseGuids = item.GlobalId;
                                                                    if (responseGuids != null)
                                                                    {
                                                                        // With several results, InspectionSampleGlobalID
                                                                        // ends as the id of the last successful one. A
                                                                        // failed result leaves it unchanged.
                                                                        InspectionSampleGlobalID = new Guid(responseGuids.ToString());
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // A container link for a sample is written only when
                                                // that sample has a container type. It points at the
                                                // sample through INSPSAMPLEID, not at the
                                                // inspection.
                                                if (IsSaved && SVisiteAttributesList.ContainsKey(AppSetting.Field.ContainerTypeKey))
                                                {
                                                    // The link row is wrapped in a one-item list because
                                                    // the online save below passes a list to
                                                    // SaveFeatureData. Offline, the single entry is
                                                    // passed on its own.
                                                    List<Dictionary<string, object>> OInspectionSampleh = new List<Dictionary<string, object>>();
                                                    Dictionary<string, object> containerDictionaryAttributesForSample = new Dictionary<string, object>();
                                                    containerDictionaryAttributesForSample.Add(AppSetting.Field.INSPSAMPLEID, InspectionSampleGlobalID);
                                                    containerDictionaryAttributesForSample.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                                    // The container type is stored as text. A key that
                                                    // is present but holds null throws
                                                    // NullReferenceException on ToString.
                                                    containerDictionaryAttributesForSample.Add(AppSetting.Field.ContainerTypeKey, SVisiteAttributesList[AppSetting.Field.ContainerTypeKey].ToString());
                                                    OInspectionSampleh.Add(containerDictionaryAttributesForSample);
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        // The list holds the single link row.
                                                        IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(OInspectionSampleh[0], null, AppSetting.Layers.ContainerRelate, null, null);
                                                    }
                                                    else
                                                    {
                                                        Task<IReadOnlyList<EditResult>> containerRelateTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(OInspectionSampleh, AppSetting.Layers.ContainerRelate, null);
                                                        IReadOnlyList<EditResult> containerRelateUidResult = await containerRelateTask;
                                                        List<EditResult> OList = containerRelateUidResult.ToList();
                                                        if (OList != null)
                                                        {
                                                            if (OList.Any())
                                                            {
                                                                foreach (var item in OList)
                                                                {
                                                                    if (item.CompletedWithErrors && item.Error != null)
                                                                    {
                                                                        IsSaved = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        IsSaved = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                if (IsSaved)
                                                {
                                                    // FeatureGeometry is added only when the sample
                                                    // dictionary lacks it, so a geometry already stored
                                                    // on a sample is kept.
                                                    if (!SVisiteAttributesList.ContainsKey("FeatureGeometry"))
                                                    {
                                                        SVisiteAttributesList.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                                    }
                                                    // The detail row is tied to the sample just created,
                                                    // and any earlier link value is overwritten.
                                                    if (SVisiteAttributesList.ContainsKey(AppSetting.Field.InsSample_ID))
                                                    {
                                                        SVisiteAttributesList[AppSetting.Field.InsSample_ID] = InspectionSampleGlobalID;
                                                    }
                                                    else
                                                    {
                                                        SVisiteAttributesList.Add(AppSetting.Field.InsSample_ID, InspectionSampleGlobalID);
                                                    }
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        // The detail row is saved from the full sample
                                                        // dictionary, which by now carries FeatureGeometry
                                                        // and the InsSample_ID link.
                                                        IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(SVisiteAttributesList, null, AppSetting.Layers.InspectionSampleDetail, null, null);
                                                    }
                                                    else
                                                    {
                                                        Task<IReadOnlyList<EditResult>> myTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(SVisiteAttributesList, AppSetting.Layers.InspectionSampleDetail, null, null);
                                                        IReadOnlyList<EditResult> OSampleDetailValue = await myTask;
                                                        List<EditResult> OList = OSampleDetailValue.ToList();
                                                        if (OList != null)
                                                        {
                                                            if (OList.Any())
                                                            {
                                                                foreach (var item in OList)
                                                                {
                                                                    if (item.CompletedWithErrors && item.Error != null)
                                                                    {
                                                                        IsSaved = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        IsSaved = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                        }

                                        // The create path takes its treatments from the shared
                                        // AppSetting list, whose dictionaries are changed in
                                        // place.
                                        if (AppSetting.InspectionTreatmentDetailList.Count > 0)
                                        {
                                            // Create mode saves
                                            // AppSetting.InspectionTreatmentDetailList. The
                                            // Information branch and the TREATMENT activity log
                                            // further down read SVisiteTreatmentList instead.
                                            foreach (var items in AppSetting.InspectionTreatmentDetailList)
                                            {
                                                // Treatments are saved one after another without
                                                // checking IsSaved between them. A failed treatment
                                                // does not stop the next one, and IsSaved after the
                                                // loop reflects only the last treatment's steps.
                                                SVisiteAttributesList = items;
                                                if (!SVisiteAttributesList.ContainsKey("FeatureGeometry"))
                                                {
                                                    SVisiteAttributesList.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                                }
                                                // Every treatment is re-pointed at this inspection,
                                                // even if it carried another id.
                                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.INSP_ID))
                                                {
                                                    SVisiteAttributesList[AppSetting.Field.INSP_ID] = MosquitoInspectionGlobalID;
                                                }
                                                else
                                                {
                                                    SVisiteAttributesList.Add(AppSetting.Field.INSP_ID, MosquitoInspectionGlobalID);
                                                }
                                                // treatpolygon is declared inside the loop. It
                                                // starts false for every treatment and turns true
                                                // only for the pass that consumes the
                                                // TreatmentPolygon key.
                                                var treatpolygon = false;
                                                if (FieldSeeker.Helpers.FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary != null)
                                                {
                                                    if (FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary.ContainsKey("TreatmentPolygon"))
                                                    {
                                                        treatpolygon = true;
                                                        // The TreatmentPolygon key is removed on the first
                                                        // pass that finds it. Only the first treatment in
                                                        // the list gets a TreatmentArea record; later
                                                        // treatments see treatpolygon as false.
                                                        FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary.Remove("TreatmentPolygon");
                                                    }
                                                }
                                                if (AppSetting.IsOffline)
                                                {
                                                    IsSaved = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(SVisiteAttributesList, null, AppSetting.Layers.Treatment, null, null);
                                                    // The inventory is updated only after a successful
                                                    // insert, and its result then decides IsSaved. The
                                                    // treatment id passed in is the one the insert left in
                                                    // AppSetting.GlobalID.
                                                    IsSaved = IsSaved && await FieldSeekerMAUI.Helpers.Common.UpdateInventoryProduct(SVisiteAttributesList, AppSetting.GlobalID);
                                                    if (treatpolygon)
                                                    {
                                                        var Obj = FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary;
                                                        // The area dictionary is the shared
                                                        // SecondaryFeatureAtteributesDictionary itself;
                                                        // TreatId and Comments are added to it directly.
                                                        Obj.Add(Field.TreatId, new Guid(AppSetting.GlobalID));
                                                        if (SVisiteAttributesList.ContainsKey(Field.Comments) && SVisiteAttributesList[Field.Comments] != null)
                                                        {
                                                            // Comments are copied onto the area record as text,
                                                            // and only when the treatment has a non-null value.
                                                            Obj.Add(Field.Comments, SVisiteAttributesList[Field.Comments].ToString());
                                                        }
                                                        var tableName = "TreatmentArea";
                                                        // The area save's result replaces IsSaved. Its
                                                        // outcome, not the inventory update's, is what the
                                                        // next treatment and the final check see.
                                                        IsSaved = await FieldSeekerMAUI.Helpers.Common.SaveSVTreatmentArea(Obj, tableName);
                                                    }
                                                }
                                                else
                                                {
                                                    // Online, each treatment is sent without file
                                                    // arguments. For each successful result the
                                                    // treatment area is saved when treatpolygon is set,
                                                    // and then the inventory is updated with the id the
                                                    // service returned.
                                                    Task<IReadOnlyList<EditResult>> TreatmentTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(SVisiteAttributesList, AppSetting.Layers.Treatment, null, null);
                                                    IReadOnlyList<EditResult> OTreatmentValue = await TreatmentTask;
                                                    List<EditResult> OList = OTreatmentValue.ToList();
                                                    if (OList != null)
                                                    {
                                                        if (OList.Any())
                                                        {
                                                            foreach (var item in OList)
                                                            {
                                                                if (item.CompletedWithErrors && item.Error != null)
                                                                {
                                                                    IsSaved = false;
                                                                }
                                                                else
                                                                {
                                                                    var TreatmentResponseGuid = item.GlobalId;
                                                                    if (treatpolygon)
                                                                    {
                                                                        var Obj = FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary;
                                                                        Obj.Add(Field.TreatId, new Guid(TreatmentResponseGuid));
                                                                        if (SVisiteAttributesList.ContainsKey(Field.Comments) && SVisiteAttributesList[Field.Comments] != null)
                                                                        {
                                                                            Obj.Add(Field.Comments, SVisiteAttributesList[Field.Comments].ToString());
                                                                        }
                                                                        var tableName = "TreatmentArea";
                                                                        IsSaved = await FieldSeekerMAUI.Helpers.Common.SaveSVTreatmentArea(Obj, tableName);
                                                                    }

                                                                    if (TreatmentResponseGuid != null)
                                                                    {
                                                                        InspectionSampleGlobalID = new Guid(TreatmentResponseGuid.ToString());
                                                                    }
                                                                    // The inventory update result replaces IsSaved,
                                                                    // including the result of the area save above.
                                                                    IsSaved = await FieldSeekerMAUI.Helpers.Common.UpdateInventoryProduct(SVisiteAttributesList, TreatmentResponseGuid);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // IsSaved here is the outcome of the last step that ran, not of every
                        // step. An earlier failure that a later success overwrote still leads to
                        // the success path.
                        if (IsSaved)
                        {
                            if (ObjAttributesValueDictionary.ContainsKey("PreviousForm") && ObjAttributesValueDictionary["PreviousForm"].ToString() == "AcceptServiceRequest")
                            {
                                // On this path ObjAttributesValueDictionary must also hold
                                // FeatureGeometry; the indexer throws KeyNotFoundException when it
                                // does not.
                                var ObjGeometry = ObjAttributesValueDictionary["FeatureGeometry"];
                                AppPreFillData.IsLoadFirstTime = true;
                            }
                            // If the next-action date fails, the page closes and returns before
                            // the shared lists and Common.Attributes are cleared below.
                            var result = await saveNextActionDate(ObjAttributesValueDictionary);
                            if (!result)
                            {
                                await DisplayAlert("Info!", "Internal server error. Please try after sometime", "OK");
                                await Navigation.PopAsync();
                                Navigation.RemovePage(this);
                                recordActivityViewModel.IsBusy = false;
                                return;
                            }
                            // Subscribers are told before the success alert is shown.
                            OnSiteVisitSaved?.Invoke(this, "");
                            // The success flag is set before the alert, so it is already true
                            // while the message is still on screen.
                            AppSetting.IsSiteVisitSavedSuccessful = true;

                            await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                            // Point symbology changes only for a service request location, an
                            // existing point feature and an enterprise login.
                            if (AppSetting.locationSR == "ServiceRequest" && AppSetting.pointSymbFeature != null && AppSetting.EnterPriseLogin)
                            {
                                changePointSymbology();
                            }

                            // The site-visit activity is logged only on success, after the success
                            // alert has been dismissed, since the awaited DisplayAlert completes
                            // only then.
                            await FieldSeekerMAUI.Helpers.Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.SITEVISIT);

                            // A second activity entry is logged only when SVisiteTreatmentList has
                            // entries.
                            if (SVisiteTreatmentList.Count > 0)
                            {
                                await FieldSeekerMAUI.Helpers.Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.TREATMENT);
                            }
                        }
                        else
                        {
                            // On failure the method still runs the cleanup and navigation below.
                            // After this alert the shared sample and treatment lists are cleared
                            // and the page is left.
                            await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }


                    }
                    else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                    {
                        // In this branch, treatpolygon carries the success of each step. Each
                        // later step checks it and then overwrites it with its own result.
                        var treatpolygon = false;
                        // The inspection layer is looked up once. Online it supplies the table for
                        // the update; offline it can be absent, because the search table stands
                        // in.
                        var featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                        ServiceFeatureTable objServiceFeatureTable = null;
                        GeodatabaseFeatureTable objGeodatabaseFeatureTable = null;
                        if (AppSetting.IsOffline)
                        {
                            if (featureLayer != null)
                            {
                                // Offline, the layer's table is used when the layer is in the map.
                                // Otherwise the last search table is cast and used.
                                objGeodatabaseFeatureTable = (GeodatabaseFeatureTable)featureLayer.FeatureTable;
                            }
                            else
                            {
                                // AppSetting.searchFeatureTable must be a GeodatabaseFeatureTable
                                // here; any other table type throws InvalidCastException.
                                objGeodatabaseFeatureTable = (GeodatabaseFeatureTable)AppSetting.searchFeatureTable;
                            }
                        }
                        else
                        {
                            // Online, the inspection layer must be in the web map; a null layer
                            // throws NullReferenceException on this cast.
                            objServiceFeatureTable = (ServiceFeatureTable)featureLayer.FeatureTable;
                        }
                        QueryParameters queryParams = new QueryParameters();
                        // QAObjectId's text goes into the clause unquoted. For a QAObjectId of 57,
                        // the clause is the ObjectId field name followed by " = 57".
                        queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + QAObjectId.ToString();
                        queryParams.ReturnGeometry = false;
                        if (AppSetting.IsOffline)
                        {
                            // Offline, one call updates the attributes and handles the attachment
                            // deletes and adds.
                            var returnval = await FieldSeekerMAUI.Helpers.Common.EditFeature(QAObjectId, true, DeleteImageList, ObjImageFilePath, attributes, AppSetting.Layers.MosquitoInspection, ObjImageStreamDictionaryLis);
                            if (!returnval)
                            {
                                await DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                treatpolygon = false;
                            }
                            else
                            {
                                MosquitoInspectionGlobalID = new Guid(AppSetting.GlobalID);
                                treatpolygon = true;
                            }

                        }
                        else
                        {
                            // Passing false keeps the cached features, and "*" loads every field,
                            // so the update below has the full record to write back.
                            var featureResult = await objServiceFeatureTable.PopulateFromServiceAsync(queryParams, false, new string[] { "*" });
                            // If no feature has that object id, the loop does nothing and
                            // ApplyEditsAsync below returns no results. treatpolygon then stays
                            // false until a later habitat or container step sets it.
                            foreach (var feature in featureResult)
                            {
                                var FeaturesInfo = (ArcGISFeature)feature;
                                await FeaturesInfo.LoadAsync();

                                IReadOnlyList<Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                                if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                                {
                                    foreach (var item in DeleteImageList)
                                    {
                                        var attachment = AttachmentResultresult.Where(X => X.Name == item);
                                        await FeaturesInfo.DeleteAttachmentsAsync(attachment);
                                    }
                                }
                                if (ObjImageFilePath != null)
                                {
                                    foreach (var item in ObjImageFilePath)
                                    {
                                        // Updated attachments are named after the inspection
                                        // layer. New field-scouting attachments above use the
                                        // point location layer name instead.
                                        string ObjAttachmentName = AppSetting.Layers.MosquitoInspection + "-" + item.Key.ToString().Replace(":", "");

                                        var filePath = item.Value;
                                        var FilePathArray = item.Value.Split(".");
                                        if (AppSetting.EnterPriseLogin)
                                        {
                                            ObjAttachmentName = ObjAttachmentName + "." + FilePathArray[FilePathArray.Length - 1];
                                        }
                                        string OAttachmentType = string.Empty;
                                        if (item.Key.Contains("PDF"))
                                        {
                                            OAttachmentType = "application/PDF";
                                        }
                                        else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                        {
                                            OAttachmentType = "application/msword";
                                        }
                                        else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                        {
                                            OAttachmentType = "application/vnd.ms-excel";
                                        }
                                        else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                        {
                                            OAttachmentType = "video/mp4";
                                        }
                                        else
                                        {
                                            OAttachmentType = "image/PNG";
                                        }
                                        var ObjStream = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault();
                                        byte[] bytes = ObjStream.Value.ToArray();
                                        // AddAttachmentAsync adds a new attachment next to the
                                        // existing ones. Only the names listed in DeleteImageList
                                        // were removed above.
                                        await FeaturesInfo.AddAttachmentAsync(ObjAttachmentName, OAttachmentType, bytes);
                                    }
                                }



                                foreach (var item in attributes)
                                {
                                    {
                                        // FeatureGeometry holds a Geometry object, not a table
                                        // field, so it is not copied as an attribute.
                                        if (item.Key != "FeatureGeometry")
                                        {
                                            // Unlike the field-scouting copy in Create mode,
                                            // NEXTACTIONDATESCHEDULED is written here too.
                                            // FeatureGeometry is the only key left out.
                                            FeaturesInfo.Attributes[item.Key] = item.Value;
                                        }

                                    }
                                }

                                if (AppSetting.IsOffline)
                                {
                                    await objGeodatabaseFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                }
                                else
                                {
                                    await objServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                }
                            }

                            if (AppSetting.IsOffline)
                            {
                                MosquitoInspectionGlobalID = new Guid(AppSetting.GlobalID);
                                treatpolygon = true;
                            }
                            else
                            {
                                // One ApplyEditsAsync sends the attribute update and the
                                // attachment changes together. MosquitoInspectionGlobalID is then
                                // taken from the last successful result and becomes the link value
                                // for the related rows below.
                                IReadOnlyList<EditResult> applyEditsResults = await objServiceFeatureTable.ApplyEditsAsync();
                                foreach (EditResult editResult in applyEditsResults)
                                {
                                    if (editResult.CompletedWithErrors && editResult.Error != null)
                                    {
                                        treatpolygon = false;
                                    }
                                    else
                                    {
                                        MosquitoInspectionGlobalID = new Guid(editResult.GlobalId);
                                        treatpolygon = true;
                                    }
                                }
                            }
                        }


                        Dictionary<string, object>? habitatDictionaryAttributes = null;
                        List<string> habitatSaveList = new List<string>();
                        List<HabitatRelateHistory> habitatDeleteList = new List<HabitatRelateHistory>();
                        // HabitatList had to be non-empty earlier, so the comparison with
                        // HabitatRelateHistories always runs in this branch.
                        if (HabitatList.Count > 0)
                        {
                            // The new selections are compared with the stored history by type
                            // name. For history {A, B} and a new selection {B, C}, only C is
                            // inserted and the row for A is deleted. B is left as it is.
                            habitatSaveList = HabitatList.Where(x => !HabitatRelateHistories.Select(y => y.HabitatType).Contains(x)).ToList();
                            habitatDeleteList = HabitatRelateHistories.Where(x => !HabitatList.Contains(x.HabitatType)).ToList();
                            if (habitatDeleteList.Count > 0)
                            {
                                // The habitat layer must be in the web map. A null layer throws
                                // NullReferenceException on the table cast below and ends the save
                                // in the catch block.
                                var _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.HabitatRelate, WebMapModel.Webmap);
                                // Only one of the two table variables is set, depending on the
                                // offline mode.
                                ServiceFeatureTable ObjServiceFeatureTableHabitat = null;
                                GeodatabaseFeatureTable objGeoDatabaseFeatureTable = null;
                                if (AppSetting.IsOffline)
                                {
                                    objGeoDatabaseFeatureTable = (GeodatabaseFeatureTable)_featureLayer.FeatureTable;
                                }
                                else
                                {
                                    ObjServiceFeatureTableHabitat = (ServiceFeatureTable)_featureLayer.FeatureTable;
                                }
                                QueryParameters queryParamsHabitat = new QueryParameters();
                                var mosquitoInspectionFeatureList = new List<ArcGISFeature>();
                                foreach (var item in habitatDeleteList)
                                {
                                    // The same query is reused for every entry. SelectionMode.New
                                    // replaces the previous selection, so each pass picks the one
                                    // feature with that object id.
                                    queryParamsHabitat.WhereClause = AppSetting.Field.ObjectId + " = " + item.ObjectId;
                                    queryParamsHabitat.ReturnGeometry = false;
                                    await _featureLayer.SelectFeaturesAsync(queryParamsHabitat, SelectionMode.New);
                                    var mosquitoInspectionFeature = await _featureLayer.GetSelectedFeaturesAsync();
                                    mosquitoInspectionFeatureList.Add((ArcGISFeature)mosquitoInspectionFeature.FirstOrDefault());
                                }

                                if (AppSetting.IsOffline)
                                {
                                    // Offline, the delete result is not inspected: treatpolygon is
                                    // set to true once DeleteFeaturesAsync returns without
                                    // throwing.
                                    await objGeoDatabaseFeatureTable.DeleteFeaturesAsync(mosquitoInspectionFeatureList);
                                    treatpolygon = true;
                                }
                                else
                                {
                                    await ObjServiceFeatureTableHabitat.DeleteFeaturesAsync(mosquitoInspectionFeatureList);
                                    // ApplyEditsAsync sends all the deletes staged above to the
                                    // service in one call.
                                    IReadOnlyList<EditResult> DeleteResult = await ObjServiceFeatureTableHabitat.ApplyEditsAsync();
                                    foreach (EditResult response in DeleteResult)
                                    {
                                        if (response.CompletedWithErrors && response.Error != null)
                                        {
                                            treatpolygon = false;
                                        }
                                        else
                                        {
                                            treatpolygon = true;
                                        }
                                    }
                                }
                                ObjServiceFeatureTableHabitat = null;
                                objGeoDatabaseFeatureTable = null;
                            }
                            // All newly selected habitats go into a single new row, joined with
                            // "|".
                            if (habitatSaveList.Count > 0)
                            {
                                string habitatString = string.Empty;
                                foreach (string ObjHabitat in habitatSaveList)
                                {
                                    habitatString = habitatString + ObjHabitat + "|";
                                }
                                if (!string.IsNullOrEmpty(habitatString))
                                {
                                    string Searchhabitat = habitatString.Trim();
                                    habitatString = Searchhabitat.Remove(Searchhabitat.Length - 1, 1);
                                }

                                habitatDictionaryAttributes = new Dictionary<string, object>();
                                // New habitat rows link to MosquitoInspectionGlobalID, which in
                                // this branch comes from editing the existing inspection rather
                                // than from an insert.
                                habitatDictionaryAttributes.Add(AppSetting.Field.Foreign_ID, MosquitoInspectionGlobalID);
                                habitatDictionaryAttributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                habitatDictionaryAttributes.Add(AppSetting.Field.HABITATTYPE, habitatString.ToString());
                                if (AppSetting.IsOffline)
                                {
                                    treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(habitatDictionaryAttributes, null, AppSetting.Layers.HabitatRelate, null, null);
                                }
                                else
                                {
                                    Task<IReadOnlyList<EditResult>> myTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(habitatDictionaryAttributes, AppSetting.Layers.HabitatRelate, null, null);
                                    IReadOnlyList<EditResult> OSampleDetailValue = await myTask;
                                    var OList = OSampleDetailValue.ToList();
                                    if (OList != null)
                                    {
                                        if (OList.Any())
                                        {
                                            foreach (var item in OList)
                                            {
                                                if (item.CompletedWithErrors && item.Error != null)
                                                {
                                                    treatpolygon = false;
                                                }
                                                else
                                                {
                                                    treatpolygon = true;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }

                        Dictionary<string, object>? containerDictionaryAttributes = null;
                        List<string> containerSaveList = new List<string>();
                        List<ContainerRelateHistory> containerDeleteList = new List<ContainerRelateHistory>();
                        // ContainerList.Count is never negative, so this block always runs. An
                        // empty ContainerList removes every stored container link and inserts
                        // none.
                        if (ContainerList.Count >= 0)
                        {
                            containerSaveList = ContainerList.Where(x => !ContainerRelateHistories.Select(y => y.ContainerType).Contains(x)).ToList();
                            containerDeleteList = ContainerRelateHistories.Where(x => !ContainerList.Contains(x.ContainerType)).ToList();
                            if (containerDeleteList.Count > 0)
                            {
                                var _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                                ServiceFeatureTable ObjServiceFeatureTableHabitat = null;
                                GeodatabaseFeatureTable objGeoDatabaseFeatureTable = null;

                                if (AppSetting.IsOffline)
                                {
                                    objGeoDatabaseFeatureTable = (GeodatabaseFeatureTable)_featureLayer.FeatureTable;
                                }
                                else
                                {
                                    ObjServiceFeatureTableHabitat = (ServiceFeatureTable)_featureLayer.FeatureTable;
                                }
                                QueryParameters queryParamsHabitat = new QueryParameters();
                                var mosquitoInspectionFeatureList = new List<ArcGISFeature>();
                                foreach (var item in containerDeleteList)
                                {
                                    queryParamsHabitat.WhereClause = AppSetting.Field.ObjectId + " = " + item.ObjectId;
                                    queryParamsHabitat.ReturnGeometry = false;
                                    await _featureLayer.SelectFeaturesAsync(queryParamsHabitat, SelectionMode.New);
                                    var mosquitoInspectionFeature = await _featureLayer.GetSelectedFeaturesAsync();
                                    // Rows that are no longer found are left out, so the delete
                                    // covers only the features that exist.
                                    if (((ArcGISFeature)mosquitoInspectionFeature.FirstOrDefault()) != null)
                                    {
                                        mosquitoInspectionFeatureList.Add((ArcGISFeature)mosquitoInspectionFeature.FirstOrDefault());
                                    }
                                }

                                if (AppSetting.IsOffline)
                                {
                                    // Offline, as for habitats, the container delete is not
                                    // checked, and treatpolygon becomes true once it returns.
                                    await objGeoDatabaseFeatureTable.DeleteFeaturesAsync(mosquitoInspectionFeatureList);
                                    treatpolygon = true;
                                }
                                else
                                {
                                    await ObjServiceFeatureTableHabitat.DeleteFeaturesAsync(mosquitoInspectionFeatureList);
                                    IReadOnlyList<EditResult> DeleteResult = await ObjServiceFeatureTableHabitat.ApplyEditsAsync();
                                    foreach (EditResult response in DeleteResult)
                                    {
                                        if (response.CompletedWithErrors && response.Error != null)
                                        {
                                            treatpolygon = false;
                                        }
                                        else
                                        {
                                            treatpolygon = true;
                                        }
                                    }
                                }
                                ObjServiceFeatureTableHabitat = null;
                                objGeoDatabaseFeatureTable = null;
                            }
                            if (containerSaveList.Count > 0)
                            {

                                // The new container types go into one row, joined with "|" the
                                // same way as habitats.
                                string habitatString = string.Empty;
                                foreach (string ObjHabitat in containerSaveList)
                                {
                                    habitatString = habitatString + ObjHabitat + "|";
                                }
                                if (!string.IsNullOrEmpty(habitatString))
                                {
                                    string Searchhabitat = habitatString.Trim();
                                    habitatString = Searchhabitat.Remove(Searchhabitat.Length - 1, 1);
                                }

                                containerDictionaryAttributes = new Dictionary<string, object>();
                                containerDictionaryAttributes.Add(AppSetting.Field.MosquitoInspID, MosquitoInspectionGlobalID);
                                containerDictionaryAttributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                containerDictionaryAttributes.Add(AppSetting.Field.ContainerTypeKey, habitatString.ToString());
                                if (AppSetting.IsOffline)
                                {
                                    treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(containerDictionaryAttributes, null, AppSetting.Layers.ContainerRelate, null, null);
                                }
                                else
                                {
                                    Task<IReadOnlyList<EditResult>> myTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(containerDictionaryAttributes, AppSetting.Layers.ContainerRelate, null, null);
                                    IReadOnlyList<EditResult> OSampleDetailValue = await myTask;
                                    var OList = OSampleDetailValue.ToList();
                                    if (OList != null)
                                    {
                                        if (OList.Any())
                                        {
                                            foreach (var item in OList)
                                            {
                                                if (item.CompletedWithErrors && item.Error != null)
                                                {
                                                    treatpolygon = false;
                                                }
                                                else
                                                {
                                                    treatpolygon = true;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        // Treatments run only while the earlier steps succeeded. Entries with an
                        // ObjectId update their existing row; entries without one are inserted.
                        if (SVisiteTreatmentList.Count > 0 & treatpolygon)
                        {
                            // In this branch treatments come from SVisiteTreatmentList, and the
                            // gate above is tested only once. Inside the loop, each treatment is
                            // processed whatever the previous one's outcome was.
                            foreach (var items in SVisiteTreatmentList)
                            {
                                SVisiteAttributesList = items;
                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.INSP_ID))
                                {
                                    SVisiteAttributesList[AppSetting.Field.INSP_ID] = MosquitoInspectionGlobalID;
                                }
                                else
                                {
                                    SVisiteAttributesList.Add(AppSetting.Field.INSP_ID, MosquitoInspectionGlobalID);
                                }
                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.ObjectId))
                                {
                                    // The treatment layer and its table are looked up again for
                                    // every existing treatment in the list.
                                    var _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                                    ServiceFeatureTable ObjServiceFeatureTableHabitat = null;
                                    GeodatabaseFeatureTable objGeoDatabaseFeatureTable = null;
                                    if (AppSetting.IsOffline)
                                    {
                                        objGeoDatabaseFeatureTable = (GeodatabaseFeatureTable)_featureLayer.FeatureTable;
                                    }
                                    else
                                    {
                                        ObjServiceFeatureTableHabitat = (ServiceFeatureTable)_featureLayer.FeatureTable;
                                    }
                                    QueryParameters queryParamsTreatment = new QueryParameters();
                                    // Convert.ToInt32 turns a null ObjectId into 0. That matches
                                    // no feature, so nothing is copied for that treatment.
                                    queryParamsTreatment.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(SVisiteAttributesList[AppSetting.Field.ObjectId]);
                                    queryParamsTreatment.ReturnGeometry = false;
                                    await _featureLayer.SelectFeaturesAsync(queryParamsTreatment, SelectionMode.New);
                                    var mosquitoInspectionFeature = await _featureLayer.GetSelectedFeaturesAsync();
                                    foreach (var feature in mosquitoInspectionFeature)
                                    {
                                        var FeaturesInfo = (ArcGISFeature)feature;
                                        await FeaturesInfo.LoadAsync();
                                        foreach (var item in SVisiteAttributesList)
                                        {
                                            // These keys are not copied onto the treatment
                                            // feature.
                                            if (item.Key != AppSetting.Field.ObjectId && item.Key != "productDuration" && item.Key != "OldQTY" && item.Key != "OldProduct")
                                            {
                                                FeaturesInfo.Attributes[item.Key] = item.Value;
                                            }
                                        }
                                        if (AppSetting.IsOffline)
                                        {
                                            await objGeoDatabaseFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                            // Offline, GlobalID is set to this treatment's id so
                                            // that the inventory update below refers to it.
                                            AppSetting.GlobalID = FeaturesInfo.Attributes[AppSetting.Field.GlobalId].ToString();
                                        }
                                        else
                                        {
                                            await ObjServiceFeatureTableHabitat.UpdateFeatureAsync(FeaturesInfo);
                                        }
                                    }
                                    if (AppSetting.IsOffline)
                                    {
                                        // Existing treatments update the inventory through this
                                        // page's UpdateInventory, while newly inserted ones below
                                        // call Common.UpdateInventoryProduct.
                                        treatpolygon = await UpdateInventory(SVisiteAttributesList, AppSetting.GlobalID);
                                    }
                                    else
                                    {
                                        IReadOnlyList<EditResult> applyEditsResults = await ObjServiceFeatureTableHabitat.ApplyEditsAsync();
                                        foreach (EditResult editResult in applyEditsResults)
                                        {
                                            if (editResult.CompletedWithErrors && editResult.Error != null)
                                            {
                                                treatpolygon = false;
                                            }
                                            else
                                            {
                                                // Each successful edit result triggers its own
                                                // inventory update, and the last result decides
                                                // treatpolygon.
                                                treatpolygon = await UpdateInventory(SVisiteAttributesList, editResult.GlobalId);
                                            }
                                        }
                                    }
                                    ObjServiceFeatureTableHabitat = null;
                                    objGeoDatabaseFeatureTable = null;
                                }
                                else
                                {
                                    // FeatureGeometry is added only on the insert path. An
                                    // existing treatment above is updated through its attributes
                                    // alone.
                                    if (!SVisiteAttributesList.ContainsKey("FeatureGeometry"))
                                    {
                                        SVisiteAttributesList.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                    }
                                    if (AppSetting.IsOffline)
                                    {
                                        treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(SVisiteAttributesList, null, AppSetting.Layers.Treatment, null, null);
                                        treatpolygon = await FieldSeekerMAUI.Helpers.Common.UpdateInventoryProduct(SVisiteAttributesList, AppSetting.GlobalID);
                                    }
                                    else
                                    {
                                        Task<IReadOnlyList<EditResult>> TreatmentTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(SVisiteAttributesList, AppSetting.Layers.Treatment, null, null);
                                        IReadOnlyList<EditResult> OTreatmentValue = await TreatmentTask;
                                        List<EditResult> OList = OTreatmentValue.ToList();
                                        if (OList != null)
                                        {
                                            if (OList.Any())
                                            {
                                                foreach (var item in OList)
                                                {
                                                    if (item.CompletedWithErrors && item.Error != null)
                                                    {
                                                        treatpolygon = false;
                                                    }
                                                    else
                                                    {
                                                        // A new treatment's inventory is updated with the id
                                                        // the service returned for it.
                                                        treatpolygon = await FieldSeekerMAUI.Helpers.Common.UpdateInventoryProduct(SVisiteAttributesList, item.GlobalId);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                        }

                        // Samples run only when the preceding steps left treatpolygon true. The
                        // flag is tested once here, and each sample inside the loop is processed
                        // whatever the previous one's outcome was.
                        if (SVisiteInspectionSampleDetailList.Count > 0 & treatpolygon)
                        {
                            foreach (var items in SVisiteInspectionSampleDetailList)
                            {
                                // INSP_ID is set on the list entry itself, so the sample
                                // dictionaries keep the inspection link after the save, just as
                                // the treatment dictionaries do.
                                SVisiteAttributesList = items;
                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.INSP_ID))
                                {
                                    SVisiteAttributesList[AppSetting.Field.INSP_ID] = MosquitoInspectionGlobalID;
                                }
                                else
                                {
                                    SVisiteAttributesList.Add(AppSetting.Field.INSP_ID, MosquitoInspectionGlobalID);
                                }
                                // An existing sample has an ObjectId and is updated. A new sample
                                // is inserted together with its container link and detail row.
                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.ObjectId))
                                {
                                    var _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
                                    ServiceFeatureTable ObjServiceFeatureTableHabitat = null;
                                    GeodatabaseFeatureTable objGeoDatabaseFeatureTable = null;
                                    if (AppSetting.IsOffline)
                                    {
                                        objGeoDatabaseFeatureTable = (GeodatabaseFeatureTable)_featureLayer.FeatureTable;
                                    }
                                    else
                                    {
                                        ObjServiceFeatureTableHabitat = (ServiceFeatureTable)_featureLayer.FeatureTable;
                                    }
                                    QueryParameters queryParamsSample = new QueryParameters();
                                    // An ObjectId that holds null converts to 0 and matches no
                                    // feature. A missing key cannot reach this point because of
                                    // the check above.
                                    queryParamsSample.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(SVisiteAttributesList[AppSetting.Field.ObjectId]);
                                    queryParamsSample.ReturnGeometry = false;
                                    if (AppSetting.IsOffline)
                                    {
                                        // Offline, a single EditFeature call writes the sample
                                        // attributes without attachment lists, and its result
                                        // becomes treatpolygon. The container link and detail
                                        // updates below belong to the online branch only.
                                        treatpolygon = await FieldSeekerMAUI.Helpers.Common.EditFeature(Convert.ToInt32(SVisiteAttributesList[AppSetting.Field.ObjectId]), true, null, null, SVisiteAttributesList, AppSetting.Layers.InspectionSample, null);
                                    }
                                    else
                                    {
                                        await _featureLayer.SelectFeaturesAsync(queryParamsSample, SelectionMode.New);
                                        var mosquitoInspectionFeature = await _featureLayer.GetSelectedFeaturesAsync();
                                        foreach (var feature in mosquitoInspectionFeature)
                                        {
                                            var FeaturesInfo = (ArcGISFeature)feature;
                                            await FeaturesInfo.LoadAsync();
                                            foreach (var item in SVisiteAttributesList)
                                            {
                                                // Only keys that already exist on the feature are
                                                // written; all other keys in the sample dictionary
                                                // are ignored.
                                                if (item.Key != AppSetting.Field.ObjectId && FeaturesInfo.Attributes.ContainsKey(item.Key))
                                                {
                                                    FeaturesInfo.Attributes[item.Key] = item.Value;
                                                }
                                            }
                                            if (AppSetting.IsOffline)
                                            {
                                                await objGeoDatabaseFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                            }
                                            else
                                            {
                                                await ObjServiceFeatureTableHabitat.UpdateFeatureAsync(FeaturesInfo);
                                            }
                                        }
                                        if (AppSetting.IsOffline)
                                        {
                                            treatpolygon = true;
                                        }
                                        else
                                        {
                                            // ApplyEditsAsync sends the sample's staged update.
                                            // The container and detail steps below run only if its
                                            // last result succeeded.
                                            IReadOnlyList<EditResult> applyEditsResults = await ObjServiceFeatureTableHabitat.ApplyEditsAsync();
                                            foreach (EditResult editResult in applyEditsResults)
                                            {
                                                if (editResult.CompletedWithErrors && editResult.Error != null)
                                                {
                                                    treatpolygon = false;
                                                }
                                                else
                                                {
                                                    treatpolygon = true;
                                                }
                                            }
                                        }

                                        // This container update and the detail update after it run
                                        // only after the sample edits were applied. The detail
                                        // update then depends on the container step's result.
                                        if (treatpolygon)
                                        {
                                            // The container link of an existing sample is updated
                                            // only when the sample has both a container type and a
                                            // QAInsp_ID.
                                            if (SVisiteAttributesList.ContainsKey(AppSetting.Field.ContainerTypeKey))
                                            {
                                                if (SVisiteAttributesList.ContainsKey(AppSetting.Field.QAInsp_ID))
                                                {
                                                    // The container link table is looked up by layer
                                                    // name for each existing sample that has both keys.
                                                    var FeatureLayerInsp = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                                                    ServiceFeatureTable serviceFeatureTableInsp = null;
                                                    GeodatabaseFeatureTable geoDatabaseFeatureTableInsp = null;
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        geoDatabaseFeatureTableInsp = (GeodatabaseFeatureTable)FeatureLayerInsp.FeatureTable;
                                                    }
                                                    else
                                                    {
                                                        serviceFeatureTableInsp = (ServiceFeatureTable)FeatureLayerInsp.FeatureTable;
                                                    }
                                                    QueryParameters queryParamsInsp = new QueryParameters();
                                                    // Guid.ToString() gives lowercase digits without
                                                    // braces. The clause wraps the value in braces and
                                                    // applies UPPER, so it compares the uppercase braced
                                                    // form of the id. Parsing through new Guid throws
                                                    // FormatException first if QAInsp_ID does not hold a
                                                    // valid id.
                                                    queryParamsInsp.WhereClause = AppSetting.Field.INSPSAMPLEID + " = "
                                                        + "UPPER" + "('" + "{"
                                                        + new Guid(SVisiteAttributesList[AppSetting.Field.QAInsp_ID].ToString()) +
                                                        "}')";
                                                    queryParamsInsp.ReturnGeometry = false;
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        await FeatureLayerInsp.SelectFeaturesAsync(queryParamsInsp, SelectionMode.New);
                                                        var mosquitoInspectionFeatureInsp = await FeatureLayerInsp.GetSelectedFeaturesAsync();
                                                        foreach (var feature in mosquitoInspectionFeatureInsp)
                                                        {
                                                            var FeaturesInfo = (ArcGISFeature)feature;
                                                            await FeaturesInfo.LoadAsync();
                                                            foreach (var item in SVisiteAttributesList)
                                                            {
                                                                if (item.Key != AppSetting.Field.ObjectId && FeaturesInfo.Attributes.ContainsKey(item.Key))
                                                                {
                                                                    FeaturesInfo.Attributes[item.Key] = item.Value;
                                                                }
                                                            }
                                                            await geoDatabaseFeatureTableInsp.UpdateFeatureAsync(FeaturesInfo);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await FeatureLayerInsp.SelectFeaturesAsync(queryParamsInsp, SelectionMode.New);
                                                        var mosquitoInspectionFeatureInsp = await FeatureLayerInsp.GetSelectedFeaturesAsync();
                                                        foreach (var feature in mosquitoInspectionFeatureInsp)
                                                        {
                                                            var FeaturesInfo = (ArcGISFeature)feature;
                                                            await FeaturesInfo.LoadAsync();
                                                            foreach (var item in SVisiteAttributesList)
                                                            {
                                                                if (item.Key != AppSetting.Field.ObjectId && FeaturesInfo.Attributes.ContainsKey(item.Key))
                                                                {
                                                                    FeaturesInfo.Attributes[item.Key] = item.Value;
                                                                }
                                                            }
                                                            await serviceFeatureTableInsp.UpdateFeatureAsync(FeaturesInfo);
                                                            // Edits are applied once per matched feature, so the
                                                            // last feature's result decides treatpolygon.
                                                            IReadOnlyList<EditResult> applyEditsResultsInsp = await serviceFeatureTableInsp.ApplyEditsAsync();
                                                            foreach (EditResult editResult in applyEditsResultsInsp)
                                                            {
                                                                if (editResult.CompletedWithErrors && editResult.Error != null)
                                                                {
                                                                    treatpolygon = false;
                                                                }
                                                                else
                                                                {
                                                                    treatpolygon = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    serviceFeatureTableInsp = null;
                                                    geoDatabaseFeatureTableInsp = null;
                                                }
                                            }

                                        }
                                        if (treatpolygon)
                                        {
                                            // The detail table is looked up for each existing
                                            // sample, and its row is edited only with keys that
                                            // the detail feature already has.
                                            var featureLayerSample = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
                                            ServiceFeatureTable serviceFeatureTableInspSample = null;
                                            GeodatabaseFeatureTable geoFeatureTableInspSample = null;
                                            if (AppSetting.IsOffline)
                                            {
                                                geoFeatureTableInspSample = (GeodatabaseFeatureTable)featureLayerSample.FeatureTable;
                                            }
                                            else
                                            {
                                                serviceFeatureTableInspSample = (ServiceFeatureTable)featureLayerSample.FeatureTable;
                                            }
                                            // The detail row is found through InsObjectID, which
                                            // every existing sample dictionary must contain. A
                                            // missing key throws.
                                            int ObjectId = Convert.ToInt32(SVisiteAttributesList[AppSetting.Field.InsObjectID]);
                                            QueryParameters queryParamsInsptblSample = new QueryParameters();
                                            // The detail row is matched by its own ObjectId, taken
                                            // from InsObjectID, not by the sample's ObjectId used
                                            // above.
                                            queryParamsInsptblSample.WhereClause = AppSetting.Field.ObjectId + " = " + ObjectId.ToString();
                                            queryParamsInsptblSample.ReturnGeometry = false;
                                            if (AppSetting.IsOffline)
                                            {
                                                treatpolygon = await FieldSeekerMAUI.Helpers.Common.EditFeature(ObjectId, false, null, null, attributes, AppSetting.Layers.InspectionSampleDetail, null);
                                                treatpolygon = true;
                                            }
                                            else
                                            {
                                                await featureLayerSample.SelectFeaturesAsync(queryParamsInsptblSample, SelectionMode.New);
                                                var mosquitoInspectionFeatureInspSample = await featureLayerSample.GetSelectedFeaturesAsync();
                                                foreach (var feature in mosquitoInspectionFeatureInspSample)
                                                {
                                                    var FeaturesInfo = (ArcGISFeature)feature;
                                                    await FeaturesInfo.LoadAsync();
                                                    foreach (var item in SVisiteAttributesList)
                                                    {
                                                        if (item.Key != AppSetting.Field.ObjectId && FeaturesInfo.Attributes.ContainsKey(item.Key))
                                                        {
                                                            FeaturesInfo.Attributes[item.Key] = item.Value;
                                                        }
                                                    }
                                                    await serviceFeatureTableInspSample.UpdateFeatureAsync(FeaturesInfo);
                                                    // Edits are applied once per matched detail feature,
                                                    // and the last result decides treatpolygon.
                                                    IReadOnlyList<EditResult> applyEditsResultsInsp = await serviceFeatureTableInspSample.ApplyEditsAsync();
                                                    foreach (EditResult editResult in applyEditsResultsInsp)
                                                    {
                                                        if (editResult.CompletedWithErrors && editResult.Error != null)
                                                        {
                                                            treatpolygon = false;
                                                        }
                                                        else
                                                        {
                                                            treatpolygon = true;
                                                        }
                                                    }
                                                }
                                            }
                                            serviceFeatureTableInspSample = null;
                                        }

                                        ObjServiceFeatureTableHabitat = null;
                                        objGeoDatabaseFeatureTable = null;
                                    }
                                }
                                else
                                {
                                    // Unlike the create path, the new sample row carries only
                                    // INSP_ID, the geometry and SAMPLEID. The container type goes
                                    // only to the link row below.
                                    var habitatDictionaryAttributesInsp = new Dictionary<string, object>();
                                    habitatDictionaryAttributesInsp.Add(AppSetting.Field.INSP_ID, MosquitoInspectionGlobalID);
                                    habitatDictionaryAttributesInsp.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                    if (SVisiteAttributesList.ContainsKey(AppSetting.Field.SAMPLEID))
                                    {
                                        habitatDictionaryAttributesInsp.Add(AppSetting.Field.SAMPLEID, SVisiteAttributesList[AppSetting.Field.SAMPLEID]);
                                    }
                                    if (AppSetting.IsOffline)
                                    {
                                        // Offline, the new sample's id is read from
                                        // AppSetting.GlobalID only when the insert reported
                                        // success.
                                        treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(habitatDictionaryAttributesInsp, null, AppSetting.Layers.InspectionSample, null, null);
                                        if (treatpolygon)
                                        {
                                            InspectionSampleGlobalID = new Guid(AppSetting.GlobalID);
                                        }
                                    }
                                    else
                                    {
                                        Task<IReadOnlyList<EditResult>> inspSampleTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(habitatDictionaryAttributesInsp, AppSetting.Layers.InspectionSample, null, null);
                                        IReadOnlyList<EditResult> inspSampleResult = await inspSampleTask;
                                        List<EditResult> OList = inspSampleResult.ToList();
                                        if (OList != null)
                                        {
                                            if (OList.Any())
                                            {
                                                foreach (var item in OList)
                                                {
                                                    if (item.CompletedWithErrors && item.Error != null)
                                                    {
                                                        treatpolygon = false;
                                                    }
                                                    else
                                                    {
                                                        treatpolygon = true;
                                                        var responseGuids = item.GlobalId;
                                                        if (responseGuids != null)
                                                        {
                                                            InspectionSampleGlobalID = new Guid(responseGuids.ToString());
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }

                                    // The container link is written only after the sample insert
                                    // succeeded, and it points at the new sample's id.
                                    if (treatpolygon && SVisiteAttributesList.ContainsKey(AppSetting.Field.ContainerTypeKey))
                                    {
                                        List<Dictionary<string, object>> OInspectionSampleh = new List<Dictionary<string, object>>();
                                        Dictionary<string, object> containerDictionaryAttributesInspSample = new Dictionary<string, object>();
                                        containerDictionaryAttributesInspSample.Add(AppSetting.Field.INSPSAMPLEID, InspectionSampleGlobalID);
                                        containerDictionaryAttributesInspSample.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                        containerDictionaryAttributesInspSample.Add(AppSetting.Field.ContainerTypeKey, SVisiteAttributesList[AppSetting.Field.ContainerTypeKey].ToString());
                                        OInspectionSampleh.Add(containerDictionaryAttributesInspSample);
                                        if (AppSetting.IsOffline)
                                        {
                                            treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(OInspectionSampleh[0], null, AppSetting.Layers.ContainerRelate, null, null);
                                        }
                                        else
                                        {
                                            Task<IReadOnlyList<EditResult>> containerRelateTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(OInspectionSampleh, AppSetting.Layers.ContainerRelate, null);
                                            IReadOnlyList<EditResult> containerRelateUidResult = await containerRelateTask;
                                            List<EditResult> OList = containerRelateUidResult.ToList();
                                            if (OList != null)
                                            {
                                                if (OList.Any())
                                                {
                                                    foreach (var item in OList)
                                                    {
                                                        if (item.CompletedWithErrors && item.Error != null)
                                                        {
                                                            treatpolygon = false;
                                                        }
                                                        else
                                                        {
                                                            treatpolygon = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    if (treatpolygon)
                                    {
                                        if (!SVisiteAttributesList.ContainsKey("FeatureGeometry"))
                                        {
                                            SVisiteAttributesList.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                                        }
                                        // The detail row is linked to the sample created just
                                        // above, and any earlier link value is replaced.
                                        if (SVisiteAttributesList.ContainsKey(AppSetting.Field.InsSample_ID))
                                        {
                                            SVisiteAttributesList[AppSetting.Field.InsSample_ID] = InspectionSampleGlobalID;
                                        }
                                        else
                                        {
                                            SVisiteAttributesList.Add(AppSetting.Field.InsSample_ID, InspectionSampleGlobalID);
                                        }
                                        if (AppSetting.IsOffline)
                                        {
                                            // Offline, the detail insert's id overwrites
                                            // InspectionSampleGlobalID. The next sample's insert
                                            // sets it again before it is read.
                                            treatpolygon = await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(SVisiteAttributesList, null, AppSetting.Layers.InspectionSampleDetail, null, null);
                                            if (treatpolygon)
                                            {
                                                InspectionSampleGlobalID = new Guid(AppSetting.GlobalID);
                                            }
                                        }
                                        else
                                        {
                                            Task<IReadOnlyList<EditResult>> insTask = FieldSeekerMAUI.Helpers.Common.SaveFeatureData(SVisiteAttributesList, AppSetting.Layers.InspectionSampleDetail, null, null);
                                            IReadOnlyList<EditResult> OSampleDetailValue = await insTask;
                                            List<EditResult> OList = OSampleDetailValue.ToList();
                                            if (OList != null)
                                            {
                                                if (OList.Any())
                                                {
                                                    foreach (var item in OList)
                                                    {
                                                        if (item.CompletedWithErrors && item.Error != null)
                                                        {
                                                            treatpolygon = false;
                                                        }
                                                        else
                                                        {
                                                            treatpolygon = true;

                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }


                        }



                        // Only the final value of treatpolygon decides the message; an earlier
                        // failed step does not show unless a later step also fails.
                        if (treatpolygon)
                        {
                            // Within this method the flag is only ever set to true, never cleared,
                            // so a failed update leaves whatever value it had.
                            AppSetting.IsSiteVisitSavedSuccessful = true;
                            await DisplayAlert("Info!", "Feature updated successfully.", "OK");


                        }
                        else
                        {
                            // As in Create mode, a failed update still continues to the cleanup
                            // and navigation below.
                            await DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                        }



                    }
                }
                // For an existing PTA location, Common.Attributes is reset to the pre-filled
                // values so the next form starts from them. Since attributes is that same
                // dictionary, everything written during this save is discarded here.
                if (AppPreFillData.IsExistingPTALocation)
                {
                    // With no temp attributes, Common.Attributes keeps this save's values even for
                    // an existing PTA location.
                    if (AppSetting._tempAttributes != null && AppSetting._tempAttributes.Count > 0)
                    {
                        FieldSeekerMAUI.Helpers.Common.Attributes.Clear();
                        foreach (var item in FieldSeeker.Models.AppSetting._tempAttributes)
                        {
                            FieldSeekerMAUI.Helpers.Common.Attributes.Add(item.Key, item.Value);
                        }
                    }
                }
                // These shared lists are cleared whether or not the save succeeded, so a failed
                // save still discards the samples and treatments that were entered.
                AppSetting.InspectionSampleDetailList.Clear();
                // Clearing the list the create path saved from keeps the next save from inserting
                // the same treatments again.
                AppSetting.InspectionTreatmentDetailList.Clear();
                if (AppSetting.HabitatList.Count > 0)
                {
                    AppSetting.HabitatList.Clear();
                }
                if (AppSetting.ContainerList.Count > 0)
                {
                    AppSetting.ContainerList.Clear();
                }
                // This flag and the refresh flag below are set on every pass that reaches this
                // point, whether anything was saved or not. That includes the path where
                // MainFormLayout was null.
                AppSetting.editForm = false;
                FieldSeekerMAUI.Helpers.Common.IsToRefreshReviewTodaysWork = true;

                // IsSVTreatment is cleared for existing and new PTA locations alike, while the
                // submit model below is cleared only for new ones.
                AppPreFillData.IsSVTreatment = false;
                // The submit model is kept for an existing PTA location and cleared otherwise.
                if (!AppPreFillData.IsExistingPTALocation)
                {
                    FieldSeekerMAUI.Helpers.Common.ClearFeaturesSubmitModelData();
                }
                // The field-scouting flag picks the return target. When it is set, the restored
                // pages or the dips summary page are the target; otherwise it is the accepted
                // service request page.
                if (AppSetting.IsfieldSoutingVisible)
                {
                    // When poppedPages has entries, they are put back beneath the current stack
                    // before the pop to root. Otherwise the stack is unwound to the dips summary
                    // page.
                    if (poppedPages.Count > 0)
                    {
                        // Navigation comes from the app's main page rather than from this page, so
                        // the stack changed here is the main page's stack.
                        var navigation = Application.Current.MainPage.Navigation;

                        // Each page is put in front of whatever is first on the stack at that
                        // moment, so the list ends up reversed. For poppedPages [P1, P2, P3] the
                        // stack becomes [P3, P2, P1, old root, ...]. PopToRootAsync then shows P3.
                        foreach (var poppedPage in poppedPages.ToList())
                        {
                            var ObjScoutingDipsSummary = poppedPage as FieldScouting.ScoutingDipsSummary;
                            if (ObjScoutingDipsSummary != null)
                            {
                                navigation.InsertPageBefore(ObjScoutingDipsSummary, navigation.NavigationStack.First());
                            }
                            else
                            {
                                navigation.InsertPageBefore(poppedPage, navigation.NavigationStack.First());
                            }

                        }

                        await navigation.PopToRootAsync();
                    }
                    else
                    {
                        var currentNavigation = Application.Current.MainPage.Navigation;
                        var scoutingDipsSummaryPage = currentNavigation.NavigationStack
                            .FirstOrDefault(p => p is FieldScouting.ScoutingDipsSummary);

                        // Pages are popped until the dips summary is on top; this page goes first.
                        // Without a summary page on the stack, nothing is popped.
                        if (scoutingDipsSummaryPage is not null)
                        {

                            while (currentNavigation.NavigationStack.Last() != scoutingDipsSummaryPage)
                            {
                                await currentNavigation.PopAsync();
                            }
                        }
                    }




                }
                else
                {
                    // Outside field scouting, the stack is unwound to the first AcceptedService
                    // page if one is on it.
                    var currentNavigation = Application.Current.MainPage.Navigation;
                    var scoutingDipsSummaryPage = currentNavigation.NavigationStack
                        .FirstOrDefault(p => p is ServiceRequestManager.AcceptedService);

                    // Pop back to the accepted service request page if it is on the stack
                    if (scoutingDipsSummaryPage is not null)
                    {

                        while (currentNavigation.NavigationStack.Last() != scoutingDipsSummaryPage)
                        {
                            await currentNavigation.PopAsync();
                        }
                    }
                    else
                    {
                        // Without an AcceptedService page on the stack, only this page is popped,
                        // which returns to the page beneath it.
                        await Navigation.PopAsync();
                        Navigation.RemovePage(this);
                    }

                }
                // IsBusy stays true while pages are popped and is cleared only once navigation has
                // finished.
                recordActivityViewModel.IsBusy = false;

                // poppedPages is cleared after navigation, so the next save does not insert the
                // same pages again.
                if (poppedPages.Count > 0)
                {
                    poppedPages.Clear();
                }
            }



            catch (Exception Ex)
            {
                // Any exception ends up here, including an invalid cast when a count field is not
                // boxed as short, or a missing FeaturesMode key. Only the busy flag is reset. The
                // shared lists, Common.Attributes and the navigation stack are left as they were
                // when the failure occurred.
                Crashes.TrackError(Ex);
                recordActivityViewModel.IsBusy = false;
                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(Ex.Message);
            }
        }
    }

}
