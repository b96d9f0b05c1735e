/*
 * Handles the delete, edit and add-PTA-location actions of the mosquito inspection site-visit
 * page. Delete runs only when EdittableFlag is set. Edit unlocks the form, reloads related data
 * and reapplies prefill values. AddPTALOcation asks whether to pick a nearby existing location or
 * draw a new one. Both branches copy the current form attributes into shared static collections on
 * AppSetting and Common before navigating, so the next page reads the site visit's state from
 * those globals rather than from this page.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using Esri.ArcGISRuntime.Security;
using Polygon = Esri.ArcGISRuntime.Geometry.Polygon;
using MauiPopup;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
    {
        // When EdittableFlag is false the user only gets an alert and DeleteInformation is not
        // called.
        if (EdittableFlag)
        {
            DeleteInformation();
        }
        else
        {
            await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
        }
    }

    private void EditButton_Clicked(object sender, TappedEventArgs e)
    {
        MainFormStackLayout.IsEnabled = true;
        // The chained assignment sets both the page's IsEditSiteVisit and the shared
        // AppSetting.editForm to true, so code reading the static setting also sees the form in
        // edit mode.
        IsEditSiteVisit = FieldSeeker.Models.AppSetting.editForm = true;
        isfirsttime = false;
        IsAvailableInInfoMode = false;
        AddPTAFrameVisibility.IsVisible = true;
        GetRelatedData();
        ApplyButton.IsEnabled = true;
        // Controls are enabled before ApplyPrefillData fills the layout, and
        // EnableSiteVisitDataFormControls1 then runs over the same layout afterwards.
        FieldSeekerMAUI.Helpers.Common.EnableSiteVisitDataFormControls(MainFormLayout, true);
        ApplyPrefillData(MainFormLayout);
        FieldSeekerMAUI.Helpers.Common.EnableSiteVisitDataFormControls1(MainFormLayout, true);
    }

    public async Task AddPTALOcation()
    {
        try
        {

            string text;
            // The action sheet returns the chosen button's text, and Cancel leaves every setting
            // untouched.
            text = await CurrentPage.Instance.DisplayActionSheet("Add Location", "Cancel", null, AppConstant.CreateNewLocationPTA);
            if (text == "Cancel")
            {
                return;
            }
            // The chosen text is mapped back to its position in CreateNewLocationPTA: 0 picks a
            // nearby existing location and 1 draws a new one. Any text not in that array gives -1,
            // which matches no case, so nothing happens.
            int selectedIndex = AppConstant.CreateNewLocationPTA.ToList().IndexOf(text);
            switch (selectedIndex)
            {
                case 0:
                    {
                        AppSetting.IsPtaNearby = true;
                        AppSetting.SVTrue = false;
                        AppSetting._tempAttributes.Clear();
                        AppSetting._tempObjPickerHelperList.Clear();
                        AppSetting.IsDrawInPartial = false;
                        FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Clear();



                        // Both targets were cleared just above, so after this loop they hold
                        // exactly the current attributes.
                        foreach (var keyValuePair in FieldSeekerMAUI.Helpers.Common.Attributes)
                        {
                            FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Add(keyValuePair.Key, keyValuePair.Value);
                            AppSetting._tempAttributes.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                        // The picker helpers are copied into a list that was cleared first, giving
                        // the next page a snapshot of the current picker state.
                        foreach (PickerHelper ph in FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList)
                        {
                            AppSetting._tempObjPickerHelperList.Add(ph);

                        }
                        // Only the first AddNewLocation page found in the stack is removed before
                        // ExistingLocationList is pushed.
                        if (Navigation.NavigationStack.FirstOrDefault(x => x is AddNewLocation) != null)
                        {
                            Navigation.RemovePage(Navigation.NavigationStack.FirstOrDefault(x => x is AddNewLocation));
                        }

                        await Navigation.PushAsync(new ExistingLocationList(FieldSeeker.Enums.NewLocationType.PTALocation));
                        break;
                    }

                case 1:
                    {
                        AppSetting.IsPtaNearby = false;
                        AppPreFillData.IsSitevisit = true;
                        AppSetting.isSymbologyRequired = false;
                        AppSetting.IsDrawInPartial = true;
                        AppSetting.IsPtaDraw = true;
                        AppSetting._tempAttributes.Clear();
                        FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Clear();
                        AppPreFillData.IsExistingPTALocation = false;

                        // An empty count or "0" leaves hasSVAttach as it was. This branch sets it
                        // but never clears it.
                        if (CountBtn.Text != string.Empty && CountBtn.Text != "0")
                        {
                            AppSetting.hasSVAttach = true;
                        }
                        FieldSeekerMAUI.Helpers.Common.UpdateDateAndTimeInAttributesForPtaDraw();
                        // Items are appended to whatever LstagesType already holds, because it is
                        // not reset first. Starting empty, items A and B give "A | B". If a value
                        // X was left from an earlier run, the result is "X | A | B". The same
                        // applies to ActionType and SitecondType below.
                        foreach (string items in LstagesList)
                        {
                            if (string.IsNullOrEmpty(AppSetting.LstagesType))
                            {
                                AppSetting.LstagesType = items;
                            }
                            else
                            {
                                AppSetting.LstagesType = AppSetting.LstagesType + " | " + items;
                            }
                        }
                        foreach (string items in ActionList)
                        {
                            if (string.IsNullOrEmpty(AppSetting.ActionType))
                            {
                                AppSetting.ActionType = items;
                            }
                            else
                            {
                                AppSetting.ActionType = AppSetting.ActionType + " | " + items;
                            }
                        }
                        foreach (string items in SitecondList)
                        {
                            if (string.IsNullOrEmpty(AppSetting.SitecondType))
                            {
                                AppSetting.SitecondType = items;
                            }
                            else
                            {
                                AppSetting.SitecondType = AppSetting.SitecondType + " | " + items;
                            }
                        }
                        AppSetting.ContainerList = ContainerList;
                        AppSetting.HabitatList = HabitatList;


                        // A new dictionary is created each time, so the submit model starts with
                        // only the attributes added in the loop below.
                        FeaturesSubmitModel.FeatureAtteributesDictionary = new Dictionary<string, object>();

                        foreach (var control in MainFormLayout.Children)
                        {
                            // Controls are matched by exact type-name string, so a subclass with a
                            // different name is not picked up.
                            if (control.GetType().Name == "CustomDatePick")
                            {
                                CustomDatePick dtpicker = (CustomDatePick)control;
                                // Either of the two ClassId variants marks the
                                // next-action-scheduled date field, and the time picker is matched
                                // with the same two ids.
                                if (dtpicker.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || dtpicker.ClassId == "NEXTACTIONDATESCHEDULED-Date-False-True")
                                {
                                    List<DateTime> combinedDateTime = new List<DateTime>();
                                    DateTime selectedDateTime = dtpicker.DateValue;
                                    combinedDateTime.Add(selectedDateTime);
                                    foreach (var control1 in MainFormLayout.Children)
                                    {
                                        if (control1.GetType().Name == "CustomTimePick")
                                        {
                                            CustomTimePick tmpicker = (CustomTimePick)control1;
                                            if (tmpicker.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || tmpicker.ClassId == "NEXTACTIONDATESCHEDULED-Date-False-True")
                                            {
                                                TimeSpan time = tmpicker.Time;
                                                // .Date drops the time part of the picker's value
                                                // before the picked time is added. A date value at
                                                // 09:00 with a time of 14:30 gives that same day at
                                                // 14:30. Entry 0 of the list is the raw date and
                                                // later entries are the combined values.
                                                DateTime combDateTime = combinedDateTime[0].Date + time;
                                                combinedDateTime.Add(combDateTime);
                                            }
                                        }
                                    }
                                    foreach (var combo in combinedDateTime)
                                    {
                                        string ssaa = combo.ToString();
                                    }

                                }
                            }
                        }

                        // This copies each attribute into three collections. The first two were
                        // cleared and the third was just created, so each holds only the current
                        // entries.
                        foreach (var keyValuePair in FieldSeekerMAUI.Helpers.Common.Attributes)
                        {
                            FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Add(keyValuePair.Key, keyValuePair.Value);
                            AppSetting._tempAttributes.Add(keyValuePair.Key, keyValuePair.Value);
                            FeaturesSubmitModel.FeatureAtteributesDictionary.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                        // A copy of the stack is iterated because PopAsync changes the real
                        // navigation stack during the loop.
                        var navigationStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                        var targetpage = navigationStack.FirstOrDefault(page => page is WebmapView);
                        if (targetpage != null)
                        {
                            // This walks down from the top of the stack, popping every page above
                            // WebmapView and recording each one in poppedPages. If no WebmapView
                            // is on the stack, no pages are popped.
                            for (var i = navigationStack.Count - 1; i >= 0; i--)
                            {
                                var page = navigationStack[i];
                                if (page == targetpage)
                                    break;
                                // The count check keeps at least one page on the real stack, so
                                // the root page is never popped.
                                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                                {
                                    poppedPages.Add(page);
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }

                            }
                        }
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            // Any exception from the steps above is reported to App Center and swallowed, so the
            // returned task completes normally. Settings already changed and pages already pushed
            // or popped stay as they are.
            Crashes.TrackError(ex);
        }
    }
}
