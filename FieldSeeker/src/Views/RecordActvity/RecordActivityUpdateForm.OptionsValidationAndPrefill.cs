/*
 * Handlers and checks for a record-activity update form. Tapping a rodent-evidence or food-source
 * option adds or removes its coded value in a list, within a combined character budget. The acres,
 * float and quantity entries are checked as the user types. ApplyPrefillData fills and locks
 * entries from the logged user, the device location or an attribute dictionary. Most handlers set
 * IsUpdate first, and accepted entries are passed to Common.AddOrUpdateControl. The methods share
 * the fields objLabel, Number, qty and Quantity, so each handler overwrites what the last one left
 * there.
 */
using CommunityToolkit.Maui.Core.Extensions;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Toggles one rodent-evidence option, whose coded value is the tapped frame's ClassId. A frame
    /// with the solid red background counts as selected and its code is added; any other background
    /// counts as deselected and the code is removed. The budget compares the summed lengths of
    /// stored codes plus the new one with RodentEvidenceItemLength. For example, stored "AB" and
    /// "CDE" (5) plus "FG" (2) gives 7, which a limit of 6 rejects.
    /// </summary>
    async void RodentEvidenceMultiOptionSelect(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame ObjFrame = (Frame)e;
            string codedValue = ObjFrame.ClassId;
            var stack = ObjFrame.Content as HorizontalStackLayout;
            // The loop keeps the last Label in the frame's row in objLabel. If the row has no
            // Label, objLabel still points at whatever label an earlier call stored.
            foreach (var child in stack.Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }
            if (ObjFrame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                // The length and duplicate checks only run once the list has an entry, so the
                // first code is always added whatever its length.
                if (RodentEvidenceList.Count > 0)
                {
                    if (RodentEvidenceList.Sum(x => x.Length) + codedValue.Length > RodentEvidenceItemLength)
                    {
                        // On rejection the frame is put back to the pale background with red text,
                        // so the option appears unselected and matches the list, which was left
                        // unchanged.
                        ObjFrame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "RodentEvidence Reported field length limit has reached.", "Ok");
                        return;
                    }
                    else if (RodentEvidenceList.Contains(codedValue))
                        return;
                }
                RodentEvidenceList.Add(codedValue);
            }
            else
            {
                // Removing a code that is not in the list does nothing, so repeated deselect taps
                // are harmless.
                if (RodentEvidenceList.Contains(codedValue))
                    RodentEvidenceList.Remove(codedValue);
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
    /// <summary>
    /// Works like RodentEvidenceMultiOptionSelect, but on FoodSourceList with the
    /// FoodSourceItemLength budget. The same colour test decides whether the tap adds or removes
    /// the frame's ClassId.
    /// </summary>
    async void FoodSourceConditionMultiOptionSelect(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame ObjFrame = (Frame)e;
            string codedValue = ObjFrame.ClassId;
            var stack = ObjFrame.Content as HorizontalStackLayout;
            foreach (var child in stack.Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }
            if (ObjFrame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (FoodSourceList.Count > 0)
                {
                    if (FoodSourceList.Sum(x => x.Length) + codedValue.Length > FoodSourceItemLength)
                    {
                        ObjFrame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");

                        await DisplayAlert("Information", "Food Source condition Reported field length limit has reached.", "Ok");
                        return;
                    }
                    else if (FoodSourceList.Contains(codedValue))
                        return;
                }
                FoodSourceList.Add(codedValue);
            }
            else
            {
                if (FoodSourceList.Contains(codedValue))
                    FoodSourceList.Remove(codedValue);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
    /// <summary>
    /// Returns true only when the total-acres value is strictly greater than the acres-breeding
    /// value. Entries are matched on the ClassId text before the first '-', and only the first
    /// match of each is read. A missing or unparsable value counts as 0. For example, total "10"
    /// with breeding "10" gives false, and an empty total with breeding "3" gives 0 &gt; 3, false.
    /// A null MainFormLayout or any exception also returns false.
    /// </summary>
    public bool AcresBreedingValidation()
    {
        bool ObBool = false;
        try
        {
            if (MainFormLayout != null)
            {
                double TOTALACRES = 0;
                double ACRESBREEDING = 0;
                List<CustomEntryField> childrens = new List<CustomEntryField>();

                foreach (var child in MainFormLayout.Children)
                {
                    if (child.GetType().Name == "CustomEntryField")
                    {
                        CustomEntryField ObjEntry = (CustomEntryField)child;
                        childrens.Add(ObjEntry);
                    }
                }
                if (childrens != null && childrens.Count > 0)
                {
                    List<CustomEntryField> TotalAcresList = childrens.Where(x => x.ClassId.Split('-')[0] == "TOTALACRES").ToList();
                    List<CustomEntryField> AcresBreedingList = childrens.Where(x => x.ClassId.Split('-')[0] == "ACRESBREEDING").ToList();
                    // Parsing writes into the shared Number field, so its value after this call is
                    // whichever of the two parses succeeded last.
                    if (TotalAcresList != null && TotalAcresList.Count > 0 && double.TryParse(TotalAcresList[0].Text, out Number))
                    {
                        TOTALACRES = Number;
                    }
                    if (AcresBreedingList != null && AcresBreedingList.Count > 0 && double.TryParse(AcresBreedingList[0].Text, out Number))
                    {
                        ACRESBREEDING = Number;
                    }
                }
                ObBool = TOTALACRES > ACRESBREEDING;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
        return ObBool;
    }
    /// <summary>
    /// Records any CustomEntryField that has a ClassId. For the acres-breeding entry it first
    /// rejects the latest keystroke when the breeding value is not below the total.
    /// </summary>
    private void OnFloatEntry_TextChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomEntryField ObjEntry = (CustomEntryField)sender;
            if (ObjEntry.ClassId != null)
            {
                string entryName = ObjEntry.ClassId.Split('-')[0];
                if (entryName == "TOTALACRES" || entryName == "ACRESBREEDING")
                {
                    string temp = ObjEntry.Text;
                    // The check only applies once a TOTALACRES entry holds parseable text, so
                    // acres breeding can be typed freely before a total exists. For example, a
                    // total of "5" and a breeding value of "50" gives 5 > 50, false: the alert
                    // shows and "50" is cut back to "5".
                    if (entryName == "ACRESBREEDING" && MainFormLayout?.Children.OfType<CustomEntryField>().Any(x => x.ClassId?.Split('-')[0] == "TOTALACRES" && double.TryParse(x.Text, out _)) == true && !AcresBreedingValidation())
                    {
                        // The alert is not awaited, so trimming the text and registering the
                        // control go ahead while it is still showing.
                        Application.Current.MainPage.DisplayAlert("Info!", "Acres Breeding can't be more or equal to the Total Acres", "OK");
                        if (temp != string.Empty && temp.Length > 0)
                            ObjEntry.Text = ObjEntry.Text.Remove(ObjEntry.Text.Length - 1);
                    }
                }

                // This runs even after trimming, so the stored control always carries the entry's
                // current text.
                Common.AddOrUpdateControl(ObjEntry);
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }
    /// <summary>
    /// Keeps a plain Entry to digits and dots and records it. Clearing the entry is also recorded,
    /// so an emptied field is saved as empty rather than keeping its old value.
    /// </summary>
    private void OnEntry_FloatTypeChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            IsUpdate = true;
            Entry ObjEntry = (Entry)sender;
            if (ObjEntry.Text != "")
            {
                var val = e.NewTextValue;
                // The pattern allows any mix of digits and dots, so "1.2.3" passes here and has to
                // be caught by the parse below.
                var isValid = Regex.IsMatch(val, @"^[0-9.]+$", RegexOptions.CultureInvariant);
                if (!isValid)
                {
                    // The invalid character is taken to be the last one, so the text goes back to
                    // what it was before the keystroke, as long as typing happens at the end.
                    ObjEntry.Text = ObjEntry.Text.Remove(ObjEntry.Text.Length - 1);
                }
                else
                {
                    // The parsed value is thrown away. The call only throws on text such as
                    // "1.2.3" or ".", so the catch below skips AddOrUpdateControl and the
                    // malformed value is never recorded.
                    double.Parse(ObjEntry.Text);

                    Common.AddOrUpdateControl(ObjEntry);
                }
            }
            else
            {
                Common.AddOrUpdateControl(ObjEntry);
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }
    /// <summary>
    /// Limits the quantity typed for the product picked in ProductPicker to that product's QTY.
    /// Nothing is checked while the picker's first item is selected. Products are matched by their
    /// PRODUCT string, and the first match wins.
    /// </summary>
    private async void OnQtyTextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            if (ProductPicker.SelectedIndex != 0)
            {
                Entry ObjEntry = sender as Entry;
                string SelectedProduct = ProductPicker.Items[ProductPicker.SelectedIndex].ToString();
                if (GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList().Count > 0)
                {
                    var PickerdProduct = GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList()[0];
                    // A product with a QTY of zero or less sets Quantity to 0.
                    if (PickerdProduct.QTY > 0)
                        Quantity = PickerdProduct.QTY;
                    else
                        Quantity = 0;
                    // Only the entry whose ClassId prefix is the quantity field is compared. For
                    // example, with QTY 12, typing 15 shows "Max. available qty. is 12" and clears
                    // the entry.
                    if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.QTY)
                    {
                        if (double.TryParse(ObjEntry.Text, out Number))
                        {
                            qty = Number;
                        }
                        if (Quantity < qty)
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Max. available qty. is " + Quantity.ToString(), "OK");
                            // The handler is unhooked while the text is cleared, so clearing does
                            // not re-enter this method for the empty text, and it is then hooked
                            // back up.
                            ObjEntry.TextChanged -= OnQtyTextChanged;
                            ObjEntry.Text = string.Empty;
                            ObjEntry.TextChanged += OnQtyTextChanged;
                        }
                    }
                }
                else
                {
                    // When no product matches the selection, any entry routed here is cleared with
                    // a zero-quantity alert, whatever its ClassId.
                    await Application.Current.MainPage.DisplayAlert("Info!", "Max. available qty. is 0", "OK");
                    ObjEntry.TextChanged -= OnQtyTextChanged;
                    ObjEntry.Text = string.Empty;
                    ObjEntry.TextChanged += OnQtyTextChanged;
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Marks the form as changed when a switch cell toggles. A cell with no ClassId throws on
    /// Split, and the catch below logs it.
    /// </summary>
    void Cell_OnChanged(object sender, ToggledEventArgs e)
    {
        try
        {
            IsUpdate = true;
            SwitchCell cell = sender as SwitchCell;
            string field = cell.ClassId.Split('-')[0].Trim();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }
    /// <summary>
    /// Fills CustomEntryField children, matched on the lowercase ClassId text before the first '-',
    /// and then records every one of them, including those no case matches. The method is async
    /// void and the zone cases await a location fix, so later entries are filled only after that
    /// fix returns. An exception logs the error and leaves the remaining entries unfilled.
    /// </summary>
    public async void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null && ObjStackLayout.Children.Count > 0)
            {
                var controlCollection = ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField");

                foreach (var child in controlCollection)
                {
                    CustomEntryField ObjEntry = child as CustomEntryField;
                    switch (ObjEntry.ClassId.Split('-')[0].ToLower())
                    {
                        case "fieldtech":
                            // The field-technician entry always shows the logged-in user name and
                            // is locked so it cannot be edited.
                            ObjEntry.Text = LoggedUser.UserName;
                            ObjEntry.IsEnabled = false;
                            break;
                        case "zone":
                            // With no attribute dictionary, the zone is found spatially from the
                            // device position. The location call is awaited first so
                            // AppSetting.CurrentMapPoint is current before it is read.
                            if (ObjAttributesValueDictionary == null)
                            {
                                await Common.GetCurrentLocation();
                                string zone = Common.GetCurrentZoneSpatial(AppSetting.CurrentMapPoint);
                                ObjEntry.Text = zone;
                            }
                            else if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone) && ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                            {
                                ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                            }
                            else if (_newLocationType == NewLocationType.NonFieldseekerLayer)
                            {
                                // For a location taken from a non-FieldSeeker layer without a
                                // stored zone, the zone is worked out from the feature geometry
                                // held under "FeatureGeometry".
                                string zone = Common.GetCurrentZoneSpatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                                ObjEntry.Text = zone;
                            }
                            // The zone entry is locked in every branch, including when none of
                            // them supplied a value.
                            ObjEntry.IsEnabled = false;

                            break;
                        // Follows the same three-step order as the zone case, using the Zone2
                        // attribute and the Zone2 spatial lookup.
                        case "zone2":
                            if (ObjAttributesValueDictionary == null)
                            {
                                await Common.GetCurrentLocation();
                                string zone = Common.GetCurrentZone2Spatial(AppSetting.CurrentMapPoint);
                                ObjEntry.Text = zone;
                            }
                            else if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2) && ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                            {
                                ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();
                            }
                            else if (_newLocationType == NewLocationType.NonFieldseekerLayer)
                            {
                                string zone = Common.GetCurrentZone2Spatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                                ObjEntry.Text = zone;
                            }
                            ObjEntry.IsEnabled = false;
                            break;
                        case "landingtime":
                            // The landing-count duration is written as text and the entry stays
                            // editable.
                            ObjEntry.Text = AppSetting.LandingCountDuration.ToString();
                            break;
                        case "locationname":
                            if (ObjAttributesValueDictionary != null)
                            {
                                // A Name attribute wins and leaves the entry editable. Only the
                                // LOCATIONNAME fallback locks it.
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                                }
                                else if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCATIONNAME) && ObjAttributesValueDictionary[AppSetting.Field.LOCATIONNAME] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.LOCATIONNAME].ToString();
                                    ObjEntry.IsEnabled = false;
                                }
                            }
                            break;
                        case "jurisdiction":
                            // Jurisdiction is locked only when a value was actually filled.
                            // Otherwise it stays editable and empty.
                            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.JURISDICTION) && ObjAttributesValueDictionary[AppSetting.Field.JURISDICTION] != null)
                            {
                                ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.JURISDICTION].ToString();
                                ObjEntry.IsEnabled = false;
                            }
                            break;
                        case "loc_id":
                            // The LOC_ID, QAInsp_ID and LOCTYPE entries are locked whenever an
                            // attribute dictionary exists, even if their key is missing or null
                            // and the entry is left blank.
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains("LOC_ID") && ObjAttributesValueDictionary["LOC_ID"] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary["LOC_ID"].ToString();
                                }
                                ObjEntry.IsEnabled = false;
                            }
                            break;
                        case "qainsp_id":
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.QAInsp_ID) && ObjAttributesValueDictionary[AppSetting.Field.QAInsp_ID] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.QAInsp_ID].ToString();
                                }
                                ObjEntry.IsEnabled = false;
                            }
                            break;
                        case "loctype":
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE].ToString();
                                }
                                ObjEntry.IsEnabled = false;
                            }
                            break;
                    }
                    Common.AddOrUpdateControl(ObjEntry);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

}
