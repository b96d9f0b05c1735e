/*
 * Builds the storm-drain treatment form. It takes the field controls that CustomForm.CreateForm
 * makes for the treatment layer and sets which ones are visible: treat-area fields from the view
 * model, the access field from the selected inspection method, and start and end date and time
 * pickers from the treatment period choice. It then fills those pickers and makes the
 * other-comments field required or optional. Finally it adds the controls to TreatmentStack and
 * hooks their change and selection events. The view model's busy flag is raised for the build, and
 * any exception is reported through Crashes.TrackError.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.StormDrain
{
    public partial class StormDrainTreatment : ContentView
    {
        // Another version of the form builder, on a form layer (CustomForm, BothartViewModel,
        // CustomMultiPicker) that exists nowhere; BindTreatmentPage builds the form with CreateControls.
        public async Task CreateFeaturesForm()
        {

            try
            {
                // A new, empty list is started on each build, so picker helpers from an earlier
                // build are not carried over.
                ObjPickerHelperList = new List<PickerHelper>();


                // Marks the view model busy while the controls are built; the end of the try block
                // clears it and hides Loader.
                webmapViewModel.IsBusy = true;
                // Each control carries a ClassId of the form "FIELD-Type-Flag-Flag", such as
                // "ENDDATETIME-Date-True-False", and the lookups below match on that whole string.
                var featuresData = CustomForm.CreateForm(AppSetting.Layers.StormDrainTreatment, webmapViewModel.FeaturesData);
                // Both the treat-acres field and the area-unit field must be in the form, since
                // Find's result is used directly. They are shown or hidden together.
                if (!webmapViewModel.IsShowTreatArea)
                {
                    featuresData.Find(x => x.StrName == AppSetting.Field.TreatAcresInUpperCase).IsVisible = false;
                    featuresData.Find(x => x.StrName == AppSetting.Field.AREAUNIT).IsVisible = false;
                }
                else
                {
                    featuresData.Find(x => x.StrName == AppSetting.Field.TreatAcresInUpperCase).IsVisible = true;
                    featuresData.Find(x => x.StrName == AppSetting.Field.AREAUNIT).IsVisible = true;
                }

                var dominant = webmapViewModel.FeaturesData.Where(x => x.GetAttributeValue(AppSetting.Field.Name.ToUpper()) == "TIME_OF_DAY");
                if (dominant != null)
                {
                    DateTime currentDate = DateTime.Now ;
                    var timespan = new TimeSpan(currentDate.TimeOfDay.Ticks);


                    // SelectedInspMethod is an integer code. The access field is shown for 1 or 3
                    // and hidden for 0 or 2; any other value leaves it as CreateForm built it.
                    int totalInspTreatAccess = BothartViewModel.SelectedInspMethod;

                    foreach (var item in featuresData)
                    {
                        if ((item.StrName == AppSetting.Field.InspTreatAccessInUpperCase) && ((totalInspTreatAccess == 3) || (totalInspTreatAccess == 1)))
                        {
                            item.IsVisible = true;
                        }
                        else if ((item.StrName == AppSetting.Field.InspTreatAccessInUpperCase) && ((totalInspTreatAccess == 2) || (totalInspTreatAccess == 0)))
                        {
                            item.IsVisible = false;
                        }
                    }


                    var objendDate = featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-True-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-False-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-True-False").FirstOrDefault() as CustomDatePick;
                    var objEndTime = featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-True-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-False-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "ENDDATETIME-Date-True-False").FirstOrDefault() as CustomTimePick;
                    // Both end pickers start hidden, and the period selection below shows them
                    // again when it applies.
                    objendDate.IsVisible = objEndTime.IsVisible = false;


                    // Start pickers are matched on the True-True and False-True ClassIds only,
                    // while the end pickers also match True-False.
                    var objStartDate = featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == "STARTDATETIME-Date-True-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "STARTDATETIME-Date-False-True").FirstOrDefault() as CustomDatePick;
                    var objStartTime = featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == "STARTDATETIME-Date-True-True" || ((Microsoft.Maui.Controls.Element)p).ClassId == "STARTDATETIME-Date-False-True").FirstOrDefault() as CustomTimePick;
                    objStartDate.IsVisible = objStartTime.IsVisible = false;

                    // The treatment period control is found by a ClassId equal to the bare field
                    // name, with no type or flag suffix.
                    var filterPeriodMultiPicker = featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == AppSetting.Field.TreatmentPeriodInUpperCase).ToList();

                    if (filterPeriodMultiPicker != null && filterPeriodMultiPicker.ToList().Count > 0)
                    {
                        var multipicker = filterPeriodMultiPicker[0] as CustomMultiPicker;
                        // With nothing selected, the period defaults to "Partial", so a first
                        // build shows the start pickers.
                        if (multipicker.SelectedOption == null)
                        {
                            multipicker.SelectedOption = "Partial";
                        }

                        // The test ignores case, so "PARTIAL" or "partial" shows and fills the
                        // start pickers. "Complete" in any case does the same for the end pickers,
                        // and any other value leaves both pairs hidden.
                        if (multipicker.SelectedOption.ToString().ToLower() == "partial" || multipicker.SelectedOption.ToString() == string.Empty)
                        {
                            if (objStartDate != null)
                            {
                                // Work-assignment times are used only when the type is "Drain",
                                // OpenBoth is true and TreatOption is non-empty. Otherwise
                                // GetLocalDBDate's string is parsed with Convert.ToDateTime, which
                                // uses the current culture.
                                if (webmapViewModel.StormDrainType == "Drain" && webmapViewModel.OpenBoth && webmapViewModel.TreatOption != string.Empty)
                                {
                                    objStartDate.DateValue = webmapViewModel.WorkAssignmentBothStartTime;
                                    objStartTime.Time = webmapViewModel.WorkAssignmentBothStartTime.TimeOfDay;
                                }
                                else
                                {
                                    // The date string is parsed twice, once for the date picker
                                    // and once for the time-of-day picker.
                                    objStartDate.DateValue = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()); ;
                                    objStartTime.Time = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()).TimeOfDay;
                                }
                                objStartDate.IsVisible = objStartTime.IsVisible = true;

                            }
                        }
                        if (multipicker.SelectedOption.ToString().ToLower() == "complete")
                        {
                            if (objendDate != null)
                            {
                                if (webmapViewModel.StormDrainType == "Drain" && webmapViewModel.OpenBoth && webmapViewModel.TreatOption != string.Empty)
                                {
                                    objendDate.DateValue = webmapViewModel.WorkAssignmentBothEndTime;
                                    objEndTime.Time = webmapViewModel.WorkAssignmentBothEndTime.TimeOfDay;
                                }
                                else
                                {
                                    objendDate.DateValue = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()); ;
                                    objEndTime.Time = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()).TimeOfDay;
                                }
                                    objendDate.IsVisible = objEndTime.IsVisible = true;
                            }

                        }
                    }
                    else
                    {
                        // Without a treatment period control, the drain/open-both case fills and
                        // shows both pairs. In every other case both pairs get the local DB date
                        // but stay hidden.
                        if (webmapViewModel.StormDrainType == "Drain" && webmapViewModel.OpenBoth && webmapViewModel.TreatOption != string.Empty)
                        {

                           
                            if (objendDate != null)
                            {
                                objendDate.DateValue = webmapViewModel.WorkAssignmentBothEndTime;
                            }
                            if (objEndTime.Time != null)
                                objEndTime.Time = webmapViewModel.WorkAssignmentBothEndTime.TimeOfDay;
                            if (objStartDate != null)
                            {
                                // Here the start date comes from the device clock, while the start
                                // time comes from the work assignment's start.
                                objStartDate.DateValue = System.DateTime.Now;
                            }
                            if (objStartTime != null)
                                objStartTime.Time = webmapViewModel.WorkAssignmentBothStartTime.TimeOfDay;
                            objendDate.IsVisible = objEndTime.IsVisible = true;
                            objStartDate.IsVisible = objStartTime.IsVisible = true;
                        }
                        else
                        {
                            if (objendDate != null)
                            {
                                objendDate.DateValue = Convert.ToDateTime(webmapViewModel.GetLocalDBDate());

                            }
                            if (objEndTime.Time != null)
                                objEndTime.Time = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()).TimeOfDay;
                            if (objStartDate != null)
                            {
                                objStartDate.DateValue = Convert.ToDateTime(webmapViewModel.GetLocalDBDate());
                            }
                            if (objStartTime != null)
                                objStartTime.Time = Convert.ToDateTime(webmapViewModel.GetLocalDBDate()).TimeOfDay;
                            // The values above are set even though both pairs stay hidden, so they
                            // still hold the local DB date.
                            objendDate.IsVisible = objEndTime.IsVisible = false;
                            objStartDate.IsVisible = objStartTime.IsVisible = false;
                        }
                       
                    }


                    var td_other_comments = (CustomEntryField)featuresData.Where(p => ((Microsoft.Maui.Controls.Element)p).ClassId == "TD_OTHER_COMMENTS-String-False-False").FirstOrDefault();
                    int inspTreatAccessValue = Convert.ToInt32(BothartViewModel.SelectedInspMethod);
                    // Other comments become required when the method code is 2 and TreatmentValue,
                    // ignoring case, isn't "treatment". For example, code 2 with "Inspection"
                    // makes the field mandatory, and the asterisk in the placeholder marks it as
                    // required.
                    if(inspTreatAccessValue == 2 && webmapViewModel.TreatmentValue.ToLower() != "treatment")
                    {
                        td_other_comments.IsMandatory = true;
                        td_other_comments.PlaceHolder = "TD_OTHER_COMMENTS*";
                    }
                    else
                    {
                        td_other_comments.IsMandatory = false;
                        td_other_comments.PlaceHolder = "TD_OTHER_COMMENTS";
                    }


                }

                // The event wiring below reads TreatmentStack.Children, so it has to run after the
                // controls are added here.
                await Common.AddControlsToStackLayout(featuresData, TreatmentStack);
                // Matching on the runtime type name picks only exact CustomEntryField instances,
                // not types derived from it.
                var element = TreatmentStack.Children.Where(p =>
                        p.GetType().Name == "CustomEntryField").ToList();
                foreach (var elementdata in element)
                {
                    var ObjentryData = elementdata as CustomEntryField;
                    var objClassID = ((Microsoft.Maui.Controls.Element)ObjentryData).ClassId.Split('-');

                    // The part of the ClassId before the first '-' is the field name. QTY,
                    // treat-area and treat-acres entries are left out of this wiring.
                    if (objClassID[0] != null && objClassID[0] != AppSetting.Field.QTY && objClassID[0] != AppSetting.Field.TreatAreaInUpperCase && objClassID[0] != AppSetting.Field.TreatAcresInUpperCase)
                    {
                        // The entry's Type picks the handler: 0 and 1 go to the two
                        // DataTypeChanged handlers, and 4 goes to OnTreatAreaTextChanged on
                        // NumberChanged.
                        if (ObjentryData != null && ObjentryData.Type == 0)
                        {
                            // Removing the handler before adding it keeps exactly one subscription
                            // when the same control is wired again.
                            ObjentryData.DataTypeChanged -= OnEntry_32TypeChanged;
                            ObjentryData.DataTypeChanged += OnEntry_32TypeChanged;
                        }
                        else if (ObjentryData != null && ObjentryData.Type == 1)
                        {
                            ObjentryData.DataTypeChanged -= OnEntry_16TypeChanged;
                            ObjentryData.DataTypeChanged += OnEntry_16TypeChanged;
                        }
                        else if (ObjentryData != null && ObjentryData.Type == 4)
                        {
                            ObjentryData.NumberChanged -= OnTreatAreaTextChanged;
                            ObjentryData.NumberChanged += OnTreatAreaTextChanged;
                        }
                        else if (ObjentryData != null && ObjentryData.Type == 8)
                        {
                            if (objClassID[0] == AppSetting.Field.QTY)
                            {
                                ObjentryData.TextChanged -= OnQtyTextChanged;
                                ObjentryData.TextChanged += OnQtyTextChanged;
                            }
                        }
                    }
                }

                var elementdata1 = TreatmentStack.Children.Where(p =>
                        p.GetType().Name == "CustomPicker").ToList();
                foreach (var elementdata2 in elementdata1)
                {
                    var ObjCustomPicker = elementdata2 as CustomPicker;

                    // Only pickers whose item source is the product-unit list get their items,
                    // taken from the view model's ProductUnitList.
                    if (ObjCustomPicker.ItemSourceName == AppSetting.ProductUnit)
                    {
                        ObjCustomPicker.Items = webmapViewModel.ProductUnitList;
                    }
                }



                var pickerElementdata1 = TreatmentStack.Children.Where(p =>
                        p.GetType().Name == "CustomPicker").ToList();
                foreach (var elementdata2 in pickerElementdata1)
                {
                    var ObjMultiPicker = elementdata2 as CustomPicker;
                    {
                        // Every CustomPicker gets ProductPicker_SelectedIndexChanged. Unlike the
                        // entry handlers, it is added without being removed first.
                        ObjMultiPicker.SelectedIndexChanged += ProductPicker_SelectedIndexChanged;
                    }
                }
                // The busy flag and the loader are cleared only after all controls are placed and
                // wired.
                webmapViewModel.IsBusy = false;
                Loader.IsVisible = false;
            }

            catch (Exception ex)
            {


                // The exception is reported to App Center and not rethrown, so the caller's await
                // completes normally.
                Crashes.TrackError(ex);
            }


        }
    }
}
