/*
 * Fills in the entry fields of a site-visit treatment form from the attribute values of the
 * selected feature and the logged-in user, then drops whichever of the acres or hectares fields
 * does not match the measurement setting. ApplyPrefillData sets the shared isLoading flag first,
 * so that Cell_OnChanged, which reads the same flag, does not mark the form as updated for changes
 * made while prefilling. Each field is matched by the lower-cased text before the first dash in
 * its ClassId. Most prefilled fields are then disabled. Any exception is reported to App Center
 * Crashes and ends the prefill for all remaining fields.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;
using System.Linq;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    /// <summary>
    /// Walks the CustomEntryField children of the given layout and writes values taken from
    /// ObjAttributesValueDictionary, LoggedUser and AppSetting. The removal step at the end works
    /// on MainFormLayout, not on the layout passed in.
    /// </summary>
    public void ApplyPrefillData(StackLayout objStackLayout)
    {
        // Raised before any Text is assigned, so toggle handlers fired by the prefill can tell
        // loading apart from user edits.
        isLoading = true;

        try
        {
            // A null or empty layout skips both the field loop and the acres/hectares removal.
            if (objStackLayout != null && objStackLayout.Children.Count > 0)
            {
                // Matching is on the exact runtime type name, so only controls whose own type is
                // CustomEntryField are visited.
                foreach (var item in objStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                {
                    CustomEntryField objCustomEntryField = item as CustomEntryField;


                    // Only the part before the first dash picks the case, lower-cased: a ClassId
                    // of "Zone2-4" becomes "zone2". A ClassId with no dash is used whole. Fields
                    // with no matching case are left untouched.
                    switch (objCustomEntryField.ClassId.Split('-')[0].ToLower())
                    {
                        // The technician is always the logged-in user, and the field is locked so
                        // it cannot be changed.
                        case "fieldtech":
                            objCustomEntryField.Text = LoggedUser.UserName;
                            objCustomEntryField.isEnabled = false;
                            break;
                        case "zone":
                            // Both the key and a non-null value are required before ToString is
                            // called. The field is disabled even when no value was found.
                            if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.Zone)
                                && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Zone] != null)
                            {
                                objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Zone].ToString();
                            };
                            objCustomEntryField.isEnabled = false;
                            break;
                        case "zone2":
                            if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.Zone2)
                                && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Zone2] != null)
                            {
                                objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Zone2].ToString();

                            }
                            objCustomEntryField.isEnabled = false;
                            break;
                        case "locationname":
                            // In info mode the Name attribute is used and the feature name is the
                            // fallback. Otherwise only LOCATIONNAME is read, with no fallback.
                            if (IsInfoMode)
                            {
                                //set location name and feature name
                                if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.Name)
                                    && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Name] != null)
                                {
                                    objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.Name].ToString();
                                }
                                else
                                {
                                    // The feature name is used only when the Name attribute is
                                    // missing or null.
                                    if (FieldSeeker.Models.AppSetting.FeatureName != null)
                                    {
                                        objCustomEntryField.Text = FieldSeeker.Models.AppSetting.FeatureName.ToString();
                                    }
                                }

                            }
                            else
                            {
                                //set location name and feature name
                                if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.LOCATIONNAME)
                                    && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.LOCATIONNAME] != null)
                                {
                                    objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.LOCATIONNAME].ToString();
                                }
                            }
                            objCustomEntryField.isEnabled = false;
                            break;
                        case "loctype":
                            if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.LOCTYPE)
                                && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.LOCTYPE] != null)
                            {
                                objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.LOCTYPE].ToString();
                            }
                            objCustomEntryField.isEnabled = false;
                            break;
                        case "treatarea":

                            // A drawn treatment polygon takes priority over any stored acres or
                            // hectares. A boolean true stored here prints as "True", which is the
                            // text this check looks for.
                            if (ObjAttributesValueDictionary.ContainsKey("IsTreatmentDraw") && ObjAttributesValueDictionary["IsTreatmentDraw"].ToString() == "True")
                            {
                                // The TextChanged handler is detached around the assignment so
                                // that it does not run for this programmatic value. It is
                                // reattached straight after. Two decimals are shown, so an area of
                                // 3.14159 displays as "3.14" with the current culture's separator.
                                objCustomEntryField.TextChanged -= OnTreatAreaTextChanged;
                                TreatedArea = Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"]);
                                objCustomEntryField.Text = string.Format("{0:0.00}", TreatedArea);
                                objCustomEntryField.TextChanged += OnTreatAreaTextChanged;
                            }
                            else
                            {
                                // The unit chosen follows AppSetting.MeasureMentType, compared
                                // without regard to case: "US" reads ACRES and "Metric" reads
                                // HECTARES. When the matching key is present but null, no branch
                                // sets a value.
                                if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "US".ToLower() && ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.ACRES)
                               && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES] != null)
                                {
                                    objCustomEntryField.TextChanged -= OnTreatAreaTextChanged;
                                    TreatedArea = Convert.ToDouble(ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES]);
                                    objCustomEntryField.Text = string.Format("{0:0.00}", TreatedArea);
                                    objCustomEntryField.TextChanged += OnTreatAreaTextChanged;
                                }
                                else if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "Metric".ToLower() && ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.HECTARES)
                                     && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.HECTARES] != null)
                                {
                                    objCustomEntryField.TextChanged -= OnTreatAreaTextChanged;
                                    TreatedArea = Convert.ToDouble(ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.HECTARES]);
                                    objCustomEntryField.Text = string.Format("{0:0.00}", TreatedArea);
                                    objCustomEntryField.TextChanged += OnTreatAreaTextChanged;
                                }
                                else if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "Metric".ToLower() && !ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.HECTARES))
                                {
                                    // Metric is set but there is no HECTARES key, so a fallback is
                                    // used. The upper-case hectares value is read only when both
                                    // upper-case keys exist. Otherwise ACRES is converted. If
                                    // neither is found, the text stays as it was and the handler
                                    // is still reattached. The treat-area field is never disabled
                                    // here.
                                    objCustomEntryField.TextChanged -= OnTreatAreaTextChanged;
                                    if (ObjAttributesValueDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase)
                                 && ObjAttributesValueDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase))
                                    {
                                        TreatedArea = Convert.ToDouble(ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase]);
                                        objCustomEntryField.Text = string.Format("{0:0.00}", TreatedArea);
                                    }
                                    else if (ObjAttributesValueDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.ACRES))
                                    {
                                        // Acres are multiplied by the app's conversion constant to
                                        // give hectares. The product is turned into a string and
                                        // parsed back with the current culture before it is stored
                                        // in TreatedArea.
                                        double hectares = Convert.ToDouble(ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES]) * FieldSeekerMAUI.Constants.AppConstant.ACRS_TO_HACTARES;
                                        double parsedHectares = double.Parse(hectares.ToString(), NumberStyles.Any);

                                        TreatedArea = parsedHectares;
                                        objCustomEntryField.Text = string.Format("{0:0.00}", parsedHectares);
                                    }
                                    objCustomEntryField.TextChanged += OnTreatAreaTextChanged;
                                }
                            }


                            break;
                        // Acres and hectares are copied as raw ToString text without the
                        // two-decimal formatting, and these fields stay editable.
                        case "treatacres":
                            if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.ACRES)
                               && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES] != null)

                            {
                                objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.ACRES].ToString();
                            }
                            break;
                        case "treathectares":
                            if (ObjAttributesValueDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.HECTARES)
                                && ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.HECTARES] != null)
                            {
                                objCustomEntryField.Text = ObjAttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.HECTARES].ToString();
                            }

                            break;

                    }

                }
                // When the form has both an acres field and a hectares field, only the one for the
                // active unit is kept: Metric removes TREATACRES and US removes TREATHECTARES. Any
                // other measurement type removes neither.
                if (FieldSeeker.Models.AppSetting.TreatAcresHectaresBothPresent == true)
                {
                    int targetIndex = -1;
                    if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                    {
                        foreach (var item in MainFormLayout.Children)
                        {
                            // This prefix is compared case-sensitively in upper case, unlike the
                            // lower-cased switch above. If several fields match, the last index
                            // found wins.
                            if (item.GetType().Name == "CustomEntryField" && (item as CustomEntryField).ClassId.Split('-')[0] == "TREATACRES")
                            {
                                targetIndex = MainFormLayout.Children.IndexOf(item);
                            }
                        }
                    }
                    else if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        foreach (var item in MainFormLayout.Children)
                        {
                            if (item.GetType().Name == "CustomEntryField" && (item as CustomEntryField).ClassId.Split('-')[0] == "TREATHECTARES")
                            {
                                targetIndex = MainFormLayout.Children.IndexOf(item);
                            }
                        }
                    }
                    // Removal happens after the loop has finished enumerating, and at most one
                    // child is removed.
                    if (targetIndex >= 0)
                    {
                        MainFormLayout.Children.RemoveAt(targetIndex);
                    }
                }

            }
        }
        catch (Exception ex)
        {
            // Errors are reported rather than rethrown, so the page stays open with whatever
            // fields were filled before the failure.
            Crashes.TrackError(ex);
        }

    }
    /// <summary>
    /// Handles a SwitchCell toggle by marking the form as updated, unless the toggle happens while
    /// isLoading is set.
    /// </summary>
    private void Cell_OnChanged(object sender, ToggledEventArgs e)
    {
        try
        {
            // Skipping this during loading keeps prefilled values from counting as unsaved user
            // changes.
            if (!isLoading)
                IsUpdate = true;
            string life_stage = string.Empty;
            var fieldName = (sender as SwitchCell).ClassId.Split('-')[0].Trim();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
}
