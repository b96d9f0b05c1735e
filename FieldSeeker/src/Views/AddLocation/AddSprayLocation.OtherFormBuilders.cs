/*
 * Fills in the treatment length and builds the spray-location form. ConfigureTreatementField takes
 * the length from the drawn line in Fixed Line mode, or from the selected fixed location in any
 * other mode, and feeds the area calculation. CreateFeaturesForm waits between steps. Outside
 * Fixed Line and Information modes it lists nearby treatment ids. It then builds an editable form,
 * or in Information mode shows saved location data in disabled controls.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Location = FieldSeeker.Models.Location;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    // Another version of these two methods, on a treatment-location layer (fixed locations,
    // nearby treatment ids, saved locations) that exists nowhere. OnAppearing sets the units,
    // length and area with setDafaultData, and BindForm builds the form with
    // loadEditableTreatmentForm and BindMainAndSecondaryDataToForm.
    /// <summary>
    /// Sets TreatmentLength from the line geometry, shows it in TxtTreatmentLength and records it
    /// in ObjAttributesValueDictionary, then recalculates the area.
    /// </summary>
    private async void ConfigureTreatementField()
    {

        try
        {
            // Fixed Line mode measures the geometry drawn from GetTreatmentPoints; every other
            // mode measures the fixed location picked by treatment id.
            if (AppSettingWRTModule.TreatmentLocationMode == "Fixed Line")
            {


                TreatmentLength = LineLength = Common.GetGeometryLength(GetTreatmentPoints);
                if (Featuresmode == AppConstant.FeaturesMode.Edit.ToString())
                {

                    // In Edit mode the shown length is rounded to two decimals, e.g. 12.3456 shows
                    // as 12.35, while the stored value keeps full precision.
                    TxtTreatmentLength.Text = Math.Round((decimal)TreatmentLength, 2).ToString();
                }
                else if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && editFeature != null &&
                         EditFeatureId != 0)
                {
                    // In Information mode the shown value comes from the saved feature: the first
                    // attribute whose key contains the treatment-length field name, compared
                    // without case.
                    TxtTreatmentLength.Text = editFeature.FirstOrDefault(z => z.Key
                            .ToLower()
                            .Contains(AppSetting.Field.TREATMENTLENGTH.ToLower()))
                        .Value.ToString();
                }

                if (ObjAttributesValueDictionary == null)
                {
                    // The dictionary is created on first use so the length can be stored before
                    // any other attribute.
                    ObjAttributesValueDictionary = new Dictionary<string, object>();
                }

                ObjAttributesValueDictionary[AppSetting.Field.TREATMENTLENGTH] = TreatmentLength;
            }
            else
            {
                // A null or zero id means no fixed location is selected, so the length is left as
                // it was.
                if (SelectedTreatementId != null && SelectedTreatementId != 0)
                {
                    FixedLocation = await  addNewLocationViewModel.GetFixedLocationbyId(AppSetting.WorkOrderCleanupStatusLocalDb.LocatingUnitTable.ToString(), new ObjectId("FIXEDLOCATIONID"), SelectedTreatementId??0);
                    // The fixed location's geometry is cast to a map point before its length is
                    // measured.
                    TreatmentLength =  LineLength = Common.GetGeometryLength((MapPoint)FixedLocation.Geometry);
                    if (Featuresmode == AppConstant.FeaturesMode.Edit.ToString())
                    {
                        TxtTreatmentLength.Text = Math.Round((decimal)TreatmentLength, 2).ToString();
                        ObjAttributesValueDictionary[AppSetting.Field.TREATMENTLENGTH] = TreatmentLength;

                    }
                    else if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && editFeature != null &&
                             EditFeatureId != 0)
                    {
                        TxtTreatmentLength.Text = editFeature.FirstOrDefault(z => z.Key
                                .ToLower()
                                .Contains(AppSetting.Field.TREATMENTLENGTH.ToLower()))
                            .Value.ToString();
                        ObjAttributesValueDictionary[AppSetting.Field.TREATMENTLENGTH] = TreatmentLength;

                    }
                }
            }

            // The area is recalculated after the length on every path through the try, even when
            // no branch changed the length.
            TreatAreaCalculation();
        }
        catch (Exception ex)
        {
            // Because the method is async void, callers can't observe failures; they are only
            // reported here.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }

    }

    public async Task CreateFeaturesForm()
    {
        await Task.Delay(TimeSpan.FromSeconds(1));

        if (AppSettingWRTModule.TreatmentLocationMode == "Fixed Line")
        {
        }
        else
        {
            if (Featuresmode != AppConstant.FeaturesMode.Information.ToString())
            {
                // Nearby treatment ids are gathered only when the form can be edited.
                GetTreatmentIdsNeareBy();
            }

        }

        await Task.Delay(TimeSpan.FromSeconds(1));
        if (Featuresmode != AppConstant.FeaturesMode.Information.ToString())
        {
            CreateForm();
        }
        else
        {
            // Information mode reads the saved location records for this mode and global id; with
            // none, the form stays unbound.
            List<Location> ObjLocation =
                await _addNewLocationViewModel.GetLocations(Addlocationmode, "", GlobalId);
            if (ObjLocation.Count > 0)
            {
                // Controls are disabled before binding, so the saved values show read-only and
                // IsUpdate is cleared.
                EnableDataFormControls(MainFormStackLayout, false);
                ChkReQCReInspection.IsEnabled = false;
                BindInformationDataToForm(MainFormStackLayout);
                IsUpdate = false;
            }
        }

        // The returned task completes only after this last two-second wait.
        await Task.Delay(TimeSpan.FromSeconds(2));
    }
}
