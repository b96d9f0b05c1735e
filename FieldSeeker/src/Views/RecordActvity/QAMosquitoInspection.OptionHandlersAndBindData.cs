/*
 * Handles taps on the option chips and typing in the numeric entries of the QA mosquito inspection
 * form, and fills the form from a saved record. Each toggle handler reads the tapped Frame's
 * ClassId and keeps one of seven string lists in step with the frame's red selected color. It
 * refuses a pick whose combined length would pass that list's limit. BindInformationDataToForm
 * first colors saved picks and seeds those same lists from '|'-separated values. It then matches
 * every attribute against the direct children of MainFormLayout to fill entries, editors, pickers
 * and date pickers, registering each through Common.AddOrUpdateControl. The numeric handlers set
 * IsUpdate, check the int range or the acres rule, and drop the last typed character on rejection.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Tasks;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
    /// <summary>
    /// Toggle handler for a source reduction chip. The tapped Frame arrives as e, not sender, and
    /// its ClassId is the option text kept in SourceRedList. The frame's current color is read as
    /// its state: red D2121F is treated as selected and the name is added, and any other color as
    /// cleared and the name is removed.
    /// </summary>
    private async void sourceredType(object sender, object e)
    {
        try
        {
            // IsUpdate is set before any check, so even a refused or failing tap leaves it true.
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;
            // objLabel is a class field left pointing at the last Label inside the frame; here it
            // is used only to restore the text color when a pick is refused. If the frame content
            // is not a HorizontalStackLayout, the null dereference is caught below and nothing
            // changes.
            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }
            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                // The limit check runs only when the list already holds an entry, so the first
                // pick is added whatever its length.
                if (SourceRedList.Count > 0)
                {
                    // Sums raw character counts with no room for separators. For example, with
                    // "Dry" and "Wet" stored (6 characters), a 7-character name gives 13, which is
                    // refused if sourceReductionItemLength is below 13.
                    if (SourceRedList.Sum(x => x.Length) + name.Length > sourceReductionItemLength)
                    {
                        // On refusal the frame goes back to the unselected pink FFE5E7 with red
                        // text, undoing the selection on screen, and the list is left unchanged.
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "SourceReduction-type field length limit has reached.", "Ok");
                        return;
                    }
                    // A name already in the list is not added twice.
                    if (SourceRedList.Contains(name))
                    {
                        return;
                    }
                }
                SourceRedList.Add(name);
            }
            else
            {
                // Clearing a chip whose name is not listed changes nothing.
                if (SourceRedList.Contains(name))
                {
                    SourceRedList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as e not being a Frame, is reported to App Center and the tap is
            // otherwise ignored.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to VegetationList and capped by
    /// vegetationItemLength.
    /// </summary>
    private async void vegetationType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (VegetationList.Count > 0)
                {
                    // As with source reduction, the first pick skips this check and only character
                    // counts are summed.
                    if (VegetationList.Sum(x => x.Length) + name.Length > vegetationItemLength)
                    {
                        // Refusal restores the unselected colors so the chip and VegetationList
                        // stay in agreement.
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "Vegetation-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (VegetationList.Contains(name))
                    {
                        return;
                    }
                }
                VegetationList.Add(name);
            }
            else
            {
                if (VegetationList.Contains(name))
                {
                    VegetationList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to AquaticList and capped by
    /// aquaticOrganismsItemLength.
    /// </summary>
    private async void aquaticType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (AquaticList.Count > 0)
                {
                    // Compares stored lengths plus the new name against the limit; an equal total
                    // is still accepted because the test is strictly greater.
                    if (AquaticList.Sum(x => x.Length) + name.Length > aquaticOrganismsItemLength)
                    {
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "AquaticOrganisms-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (AquaticList.Contains(name))
                    {
                        return;
                    }
                }
                AquaticList.Add(name);
            }
            else
            {
                if (AquaticList.Contains(name))
                {
                    AquaticList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to WaterCondList and capped by
    /// waterConditionItemLength.
    /// </summary>
    private async void watercondType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (WaterCondList.Count > 0)
                {
                    // A limit of 10 with "Still" (5) stored accepts a 5-character name (total 10)
                    // and refuses a 6-character one (total 11).
                    if (WaterCondList.Sum(x => x.Length) + name.Length > waterConditionItemLength)
                    {
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "WaterCondition-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (WaterCondList.Contains(name))
                    {
                        return;
                    }
                }
                WaterCondList.Add(name);
            }
            else
            {
                if (WaterCondList.Contains(name))
                {
                    WaterCondList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to WaterSourceList and capped by
    /// waterSourceItemLength.
    /// </summary>
    private async void watersourceType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (WaterSourceList.Count > 0)
                {
                    // The first pick skips this check, so the list can start above the limit.
                    if (WaterSourceList.Sum(x => x.Length) + name.Length > waterSourceItemLength)
                    {
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "WaterSource-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (WaterSourceList.Contains(name))
                    {
                        return;
                    }
                }
                WaterSourceList.Add(name);
            }
            else
            {
                if (WaterSourceList.Contains(name))
                {
                    WaterSourceList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to SoilList and capped by
    /// soilConditionItemLength.
    /// </summary>
    private async void soilType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (SoilList.Count > 0)
                {
                    // Checks the character total against soilConditionItemLength before a second
                    // or later pick is added.
                    if (SoilList.Sum(x => x.Length) + name.Length > soilConditionItemLength)
                    {
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "Soil-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (SoilList.Contains(name))
                    {
                        return;
                    }
                }
                SoilList.Add(name);
            }
            else
            {
                if (SoilList.Contains(name))
                {
                    SoilList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
    /// <summary>
    /// Same toggle logic as sourceredType, applied to HabitatList and capped by
    /// mosquitoHabitatItemLength.
    /// </summary>
    private async void habitatType(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame newSender = (Frame)e;
            string name = newSender.ClassId;

            foreach (IView child in (newSender.Content as HorizontalStackLayout).Children)
            {
                if (child.GetType().Name == "Label")
                {
                    objLabel = (Label)child;
                }
            }

            if (newSender.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (HabitatList.Count > 0)
                {
                    // Checks the character total against mosquitoHabitatItemLength; refusal below
                    // restores the chip colors and leaves HabitatList as it was.
                    if (HabitatList.Sum(x => x.Length) + name.Length > mosquitoHabitatItemLength)
                    {
                        newSender.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information",
                            "Habitat-type field length limit has reached.", "Ok");
                        return;
                    }
                    if (HabitatList.Contains(name))
                    {
                        return;
                    }
                }
                HabitatList.Add(name);
            }
            else
            {
                if (HabitatList.Contains(name))
                {
                    HabitatList.Remove(name);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }

    /// <summary>
    /// Text-changed handler for decimal entries; BindInformationDataToForm detaches and reattaches
    /// it around programmatic loads. The field name is the ClassId text before the first '-'.
    /// </summary>
    private void OnFloatEntry_TextChanged(object sender, Object e)
    {
        try
        {
            IsUpdate = true;
            CustomEntryField floatEntry = (CustomEntryField)sender;

            if (floatEntry.ClassId != null)
            {
                string fieldName = floatEntry.ClassId.Split('-')[0];
                // The acres rule is applied only to the ACRESBREEDING field, and only when some
                // TOTALACRES entry on MainFormLayout holds a parseable number; otherwise any
                // breeding value is accepted.
                if (fieldName == "ACRESBREEDING" && MainFormLayout?.Children.OfType<CustomEntryField>().Any(x => x.ClassId?.Split('-')[0] == "TOTALACRES" && double.TryParse(x.Text, out _)) == true)
                {
                    string existingText = floatEntry.Text;
                    if (!AcresBreedingValidation())
                    {
                        // The alert is not awaited, so the text is trimmed while it is still
                        // showing.
                        Application.Current.MainPage.DisplayAlert("Info!"
                            , "Acres Breeding can't be more or equal to the Total Acres", "OK");
                        if (existingText != string.Empty && existingText.Length > 0)
                        {
                            // Only the last character is dropped. Setting Text raises TextChanged
                            // again and re-runs this handler on the shorter value, and each
                            // failing step shows its own alert. For example, with total 5, typing
                            // "56" fails and becomes "5", which also fails (5 is not below 5) and
                            // becomes "", which passes because an empty breeding value counts as
                            // 0.
                            floatEntry.Text = floatEntry.Text.Remove(floatEntry.Text.Length - 1);
                        }
                    }
                }
                // Registers the entry with its value after any trimming, whenever ClassId is set.
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(floatEntry);
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }


    // Validation
    public bool AcresBreedingValidation()
    {
        // Returns true when both acre fields read as 0, or when total acres is strictly greater
        // than acres breeding. It returns false otherwise, and also when MainFormLayout is null,
        // has no CustomEntryField children, or an exception occurs.
        bool validationstatus = false;
        try
        {
            if (MainFormLayout != null)
            {
                double TotalAcreField = 0;
                double AcresBreedingField = 0;
                List<CustomEntryField> ObjCustomEntryFieldList = [];

                // Addd to Fienldcontrol common section
                foreach (IView childcontrol in MainFormLayout.Children)
                {
                    // Check Entry
                    string controlType = childcontrol.GetType().Name;
                    // Only direct children of MainFormLayout are scanned, so entries nested inside
                    // other layouts are not seen.
                    if (controlType == "CustomEntryField")
                    {
                        CustomEntryField customEntryField = (CustomEntryField)childcontrol;
                        ObjCustomEntryFieldList.Add(customEntryField);
                    }
                }

                // Validate Acres 0>given value>breeding value or both are 0
                if (ObjCustomEntryFieldList != null && ObjCustomEntryFieldList.Count > 0)
                {
                    // Only the first field with each prefix is used. A field with a null ClassId
                    // throws here, which the catch turns into false.
                    List<CustomEntryField> TotalAcrestextField = [.. ObjCustomEntryFieldList.Where(x => x.ClassId.Split('-')[0] == "TOTALACRES")];
                    List<CustomEntryField> AcresBreedingtextField = [.. ObjCustomEntryFieldList.Where(x => x.ClassId.Split('-')[0] == "ACRESBREEDING")];

                    // Check Number or not
                    if (TotalAcrestextField != null && TotalAcrestextField.Count > 0)
                    {
                        // TryParse writes into the class-level Number field; a missing, empty or
                        // non-numeric field leaves the value at 0.
                        bool Isnumber = double.TryParse(TotalAcrestextField[0].Text, out Number);
                        if (Isnumber)
                        {
                            TotalAcreField = Number;
                        }
                    }
                    // Check Number or not
                    if (AcresBreedingtextField != null && AcresBreedingtextField.Count > 0)
                    {
                        bool Isnumber = double.TryParse(AcresBreedingtextField[0].Text, out Number);
                        if (Isnumber)
                        {
                            AcresBreedingField = Number;
                        }
                    }
                    // Validate
                    if (TotalAcreField == 0 && AcresBreedingField == 0)
                    {
                        // Empty or zero in both fields passes, so an untouched form validates.
                        validationstatus = true;
                    }
                    else
                    {
                        // Strict comparison: total 10 with breeding 4 passes, 10 with 10 fails,
                        // and an empty total with breeding 3 compares 0 > 3 and fails.
                        validationstatus = TotalAcreField > AcresBreedingField;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
        return validationstatus;
    }
    // Bind record Saved data and show in Form
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = false)
    {
        // Fills the form from a saved record keyed by field name, in two passes: first the
        // multi-option chips, then every record entry against each input control. IsEnable here
        // sets only whether the multi-options can be changed.
        try
        {
            List<MultiOption> ObjMultioptionList = [];

            // A null MainFormLayout throws here and is reported by the outer catch, so nothing is
            // bound.
            foreach (IView childcontrol in MainFormLayout.Children)
            {
                string controlType = childcontrol.GetType().Name;
                if (controlType == "MultiOption")
                {
                    MultiOption ObjMultioption = (MultiOption)childcontrol;
                    ObjMultioptionList.Add(ObjMultioption);
                }
            }
            // Action List Label fill
            if (ObjMultioptionList != null && ObjMultioptionList.Count > 0)
            {
                foreach (MultiOption multioption in ObjMultioptionList)
                {
                    try
                    {
                        string name = multioption.ClassId;
                        // A null ClassId gives an empty name, which matches no case and is
                        // skipped.
                        string fieldName = name == null ? "" : name.Split('-')[0];
                        switch (fieldName)
                        {
                            case "ACTION_":
                            case "SOURCEREDUCTION":
                            case "WATERCONDITIONS":
                            case "MOSQUITOHABITAT":
                            case "VEGETATION":
                            case "AQUATICORGANISMS":
                            case "WATERSOURCE":
                            case "SOILCONDITIONS":
                                // Assign Dictionary Values
                                object attributevalue = "";
                                // The indexer throws for a field missing from the record; the
                                // inner catch prints it and moves on, leaving that option's
                                // enabled state untouched because it is set after this line.
                                attributevalue = ObjAttributesValueDictionary[fieldName];
                                MultiOption actionmultioption = multioption;
                                // Enabled state is applied before the null check, so an option
                                // with a null saved value is still locked or unlocked.
                                actionmultioption.IsEnabled = IsEnable;
                                actionmultioption.IsMultioptionListEnabled = IsEnable;
                                if (attributevalue != null)
                                {
                                    // Material color change action
                                    String[] attributecolletion = attributevalue.ToString().Split('|');
                                    // Saved multi-selections are one string with '|' between
                                    // picks. The loops cast every logical child to
                                    // VerticalStackLayout and every FlexLayout child to Frame, so
                                    // any other type throws and ends binding for this option.
                                    foreach (VerticalStackLayout controllists in actionmultioption.LogicalChildren)
                                    {
                                        foreach (IView flexlayout in controllists.Children)
                                        {
                                            // Find Frames
                                            if (flexlayout.GetType().Name == "FlexLayout")
                                            {
                                                FlexLayout actionflexlayout = (FlexLayout)flexlayout;
                                                foreach (Frame frame in actionflexlayout.Children)
                                                {
                                                    // Find Stuck horizantal stack layout in HorSharedStackLayout
                                                    var objcontrolinfo = (frame.Content as HorizontalStackLayout).Children;
                                                    // Find All Multioptions
                                                    foreach (IView childcontrol in objcontrolinfo)
                                                    {
                                                        object ltxt = childcontrol;
                                                        Label actionlabel = ltxt as Label;
                                                        // Only Label children are compared with the saved
                                                        // picks.
                                                        if (ltxt.GetType().Name == "Label")
                                                        {
                                                            foreach (string attributeValue in attributecolletion)
                                                            {
                                                                // Matching is exact and case-sensitive between the
                                                                // label text and the trimmed pick; a pick with no
                                                                // matching label is dropped. For example, "Dry |
                                                                // Wet" splits into "Dry" and "Wet" after trimming,
                                                                // so a label "Wet" is selected and a label "wet" is
                                                                // not.
                                                                if (actionlabel.Text == attributeValue.Trim())
                                                                {
                                                                    actionlabel.TextColor = Colors.White;
                                                                    // Shows the chip with the selected red the toggle
                                                                    // handlers read as their state.
                                                                    frame.BackgroundColor = Color.FromArgb("#D2121F");
                                                                    // Each matched pick is added, without duplicates, to
                                                                    // the list for its field, so later toggles count
                                                                    // saved picks toward the length limits. The limits
                                                                    // themselves are not checked while binding.
                                                                    if (fieldName == "ACTION_")
                                                                    {
                                                                        if (!ActionList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            ActionList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "SOURCEREDUCTION")
                                                                    {
                                                                        if (!SourceRedList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            SourceRedList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "VEGETATION")
                                                                    {
                                                                        if (!VegetationList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            VegetationList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "AQUATICORGANISMS")
                                                                    {
                                                                        if (!AquaticList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            AquaticList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "WATERCONDITIONS")
                                                                    {
                                                                        if (!WaterCondList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            WaterCondList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "WATERSOURCE")
                                                                    {
                                                                        if (!WaterSourceList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            WaterSourceList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "SOILCONDITIONS")
                                                                    {
                                                                        if (!SoilList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            SoilList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else if (fieldName == "MOSQUITOHABITAT")
                                                                    {
                                                                        if (!HabitatList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            HabitatList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                    else
                                                                    { // Other Code

                                                                        if (!ActionList.Contains(attributeValue.Trim()))
                                                                        {
                                                                            ActionList.Add(attributeValue.Trim());
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // The FlexLayout is shown as soon as any Label in it
                                                            // is visited, matched or not, whenever the saved
                                                            // value is non-null.
                                                            actionflexlayout.IsVisible = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception sec)
                    {
                        // Errors for one multi-option are written to the console, not to App
                        // Center, and binding continues with the next option.
                        Console.WriteLine(sec.ToString());
                    }
                }
            }

            // Second pass: each record entry is checked against every direct child of
            // MainFormLayout, matched on the ClassId prefix before '-', so the work grows with
            // entries times controls.
            using (Dictionary<string, object>.Enumerator ienum = ObjAttributesValueDictionary.GetEnumerator())
            {
                while (ienum.MoveNext())
                {
                    var item = ienum.Current;
                    // A throw for one entry, such as a control with a null ClassId, skips the
                    // remaining controls for that entry only.
                    try
                    {
                        foreach (IView childcontrol in MainFormLayout.Children)
                        {
                            // Change Control type
                            string controlType = childcontrol.GetType().Name;
                            switch (controlType)
                            {
                                // CustomEntryField
                                case "CustomEntryField":
                                    CustomEntryField customentryfield = (CustomEntryField)childcontrol;
                                    // Match condition
                                    if (customentryfield.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // The handler is detached while Text is set, so loading a
                                        // value does not run the acres check, trim text or set
                                        // IsUpdate, and is then attached again.
                                        customentryfield.TextChanged -= OnFloatEntry_TextChanged;
                                        // A null saved value shows as empty text.
                                        customentryfield.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                        customentryfield.TextChanged += OnFloatEntry_TextChanged;
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customentryfield);
                                    }
                                    break;
                                //  CustomEditor
                                case "CustomEditor":
                                    CustomEditor customeditor = (CustomEditor)childcontrol;
                                    // Match condition
                                    if (customeditor.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // Same null-to-empty rule as entry fields.
                                        customeditor.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customeditor);
                                    }
                                    break;
                                // Custom Picker
                                case "CustomPicker":
                                    CustomPicker ObjPicker = (CustomPicker)childcontrol;
                                    // Match condition
                                    if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // Picker options are found by PickerType equal to the
                                        // whole ClassId, while the control itself was matched on
                                        // the prefix only.
                                        List<PickerHelper> ObjpickerHelpers = ObjPickerHelperList
                                            .Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                        // selected Index
                                        if (ObjpickerHelpers.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                        {
                                            // The saved value is a code. It is mapped to its
                                            // PickerValue, and then to that text's position in
                                            // Items. For example, code "2" with PickerValue "Low"
                                            // and Items "High","Low" selects index 1. If the text
                                            // is not in Items, IndexOf gives -1 and no item is
                                            // selected.
                                            ObjpickerHelpers = [.. ObjpickerHelpers.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString())];
                                            if (ObjpickerHelpers != null && ObjpickerHelpers.Count > 0)
                                            {
                                                ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(ObjpickerHelpers[0].PickerValue);
                                            }
                                        }
                                        // Registered even when no selection was made.
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjPicker);
                                    }
                                    break;
                                // Date Time Picker
                                case "CustomDateTimePicker":
                                    CustomDateTimePicker customdatepicker = (CustomDateTimePicker)childcontrol;
                                    // Match condition
                                    if (customdatepicker.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // Only Information mode with a non-null saved value shows
                                        // the stored date and time with the grid visible. Any
                                        // other mode, or a null value, shows the current device
                                        // time with the label frame visible instead.
                                        if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                        {
                                            // The saved value must be a DateTimeOffset, or the
                                            // cast throws and the catch below skips this entry.
                                            // LocalDateTime converts the stored instant, offset
                                            // included, to device time. For example,
                                            // 14:00+00:00 shows as 16:00 on a device at UTC+2.
                                            DateTime datetimevalue = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).LocalDateTime;
                                            customdatepicker.DateValue = datetimevalue.Date;
                                            customdatepicker.IsDateLabelFrameVisible = false;
                                            customdatepicker.IsDateTimeGridVisible = true;
                                            customdatepicker.TimeValue = datetimevalue.TimeOfDay;
                                        }
                                        else
                                        {
                                            // Falls back to the device's current local date and
                                            // time.
                                            DateTime datetimevalue = DateTime.Now;
                                            customdatepicker.DateValue = datetimevalue.Date;
                                            customdatepicker.IsDateLabelFrameVisible = true;
                                            customdatepicker.IsDateTimeGridVisible = false;
                                            customdatepicker.TimeValue = datetimevalue.TimeOfDay;
                                        }
                                    }
                                    // This call is outside the match test, so every date picker is
                                    // registered once per record entry, matched or not.
                                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customdatepicker);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors for one record entry are written to the console and the loop
                        // moves to the next entry.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }


    /// <summary>
    /// Text-changed handler for 32-bit integer entries. The text is parsed as a 64-bit number so
    /// values just outside the int range can be detected. For example, "2147483648" is one above
    /// int.MaxValue, so the alert shows and the text becomes "214748364".
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomEntryField numentry = sender as CustomEntryField;
            // Null Text throws and is reported by the catch; empty text skips parsing and is
            // registered as it is.
            if (numentry.Text.Length > 0)
            {
                string existingText = ((CustomEntryField)sender).Text;
                // Convert.ToInt64 throws FormatException for text such as "-" or "1.5", and
                // OverflowException beyond the 64-bit range. Either goes to the catch, so nothing
                // is trimmed and the entry is not registered.
                long num = Convert.ToInt64(numentry.Text);
                int intmax = int.MaxValue;
                int intmin = int.MinValue;
                if (num < intmin || num > intmax)
                {
                    // Not awaited; the last character is dropped while the alert is still open.
                    Application.Current.MainPage.DisplayAlert("OK", "You can enter upto " + intmax, "OK");
                    numentry.Text = existingText.Remove(existingText.Length - 1);
                }
                // Registers the entry with its value after any trimming.
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(numentry);
            }
            else
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(numentry);
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, []);
        }
    }
}
