/*
 * Manages the QA mosquito inspection page's child records (larva counts and product observations)
 * and deletes the whole inspection. Tapping a child row snapshots the shared form state held in
 * Common, opens a create or update form depending on FeaturesMode, and subscribes a save handler
 * that stores a copy of the returned attributes and updates the row's count label. When the page
 * reappears, OnAppearing writes the snapshot back into Common, except on the first load. Deleting
 * removes the child larva and product observation rows that reference this inspection, then the
 * inspection itself, using either the offline geodatabase or the online feature service.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.RecordActvity
{
    /// <summary>
    /// This page handles all the functionalities related to QA Mosquito Inspection page
    /// </summary>
    public partial class QAMosquitoInspection : ContentPage
    {
        private async void QALarvCount_OnQALarvCountSave(object sender, Dictionary<string, object> e)
        {
            // IsUpdate is raised as soon as the child form reports a save, even when the payload
            // is empty; OnAppearing clears it again.
            IsUpdate = true;
            if (e is not null && e.Count > 0)
            {
                // The attributes are copied into a new dictionary, so later changes to the
                // sender's dictionary do not alter the stored entry (the values themselves are
                // shared, not cloned).
                Dictionary<string, object> obj = new Dictionary<string, object>();
                foreach (var item in e)
                {
                    obj.Add(item.Key, item.Value);
                }
                QALarvaeCountList.Add(obj);
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                {
                    // In create mode every saved entry is new, so the label simply mirrors the
                    // list size, e.g. two saves show "2".
                    LblLarvaeCount.Text = QALarvaeCountList.Count.ToString();
                }
                else if (!e.ContainsKey(AppSetting.Field.ObjectId))
                {
                    // Outside create mode, only entries without an ObjectId are new records and
                    // bump the label; for example "3" becomes "4", while an edited existing row
                    // that carries an ObjectId leaves "3" unchanged.
                    int count = 0;
                    if (!string.IsNullOrEmpty(LblLarvaeCount.Text))
                    {
                        // The label text must hold an integer here; an empty label counts as zero.
                        count = Convert.ToInt32(LblLarvaeCount.Text);
                    }
                    LblLarvaeCount.Text = (count + 1).ToString();
                }
                await DisplayAlert("Info!", "Larva Count data submitted", "OK");
                // After the confirmation the child form is popped, returning the user to this page
                // and triggering OnAppearing.
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// This method to save QA Mosquito Inspection related Product Observation data
        /// </summary>
        private async void ObjQAProductObservation_OnQAProductObservationSave(object sender, Dictionary<string, object> e)
        {
            // Same flow as the larva count handler: mark the page updated, store a copy, then
            // adjust the product observation label.
            IsUpdate = true;
            if (e is not null && e.Count > 0)
            {
                Dictionary<string, object> obj = new Dictionary<string, object>();
                foreach (var item in e)
                {
                    obj.Add(item.Key, item.Value);
                }
                QAProductObservationList.Add(obj);
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                {
                    // Create mode shows the list size; otherwise only entries lacking an ObjectId
                    // increment the existing label value.
                    LblProductObservationCount.Text = QAProductObservationList.Count.ToString();
                }
                else if (!e.ContainsKey(AppSetting.Field.ObjectId))
                {
                    int count = 0;
                    if (!string.IsNullOrEmpty(LblProductObservationCount.Text))
                    {
                        count = Convert.ToInt32(LblProductObservationCount.Text);
                    }
                    LblProductObservationCount.Text = (count + 1).ToString();
                }
                // Unlike the larva handler, no navigation happens after this alert.
                await DisplayAlert("Info!", "Product Observation data submitted", "OK");
            }
        }

        //Methods
        /// <summary>
        /// Event for the page() - Restores the saved form state when returning to the page
        /// </summary>
        protected override async void OnAppearing()
        {
            // The page's own picker list replaces the shared one only when it has entries, so an
            // empty or null list leaves Common untouched.
            if (ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
            {
                Common.ObjPickerHelperList = ObjPickerHelperList;
            }
            await Task.Delay(300);
            // IsUpdate is cleared 300 ms after the page appears, so any flag raised by a child
            // save is reset on return.
            IsUpdate = false;
            if (isFirstTimeLoad)
            {
                // The first appearance has no snapshot to restore, so it only clears the flag.
                isFirstTimeLoad = false;
            }
            else
            {
                // On later appearances the snapshot taken when a child row was tapped is written
                // back into Common, replacing whatever Common held while the child form was open;
                // each of the three collections is restored only if its snapshot is non-empty.
                if (_formAttributes is not null && _formAttributes.Count > 0)
                {
                    Common.Attributes.Clear();
                    foreach (var attribute in _formAttributes)
                    {
                        Common.Attributes.Add(attribute.Key, attribute.Value);
                    }
                }
                if (_formPickerList is not null && _formPickerList.Count > 0)
                {
                    Common.ObjPickerHelperList.Clear();
                    Common.ObjPickerHelperList.AddRange(_formPickerList);
                }
                if (_formDateTimeList is not null && _formDateTimeList.Count > 0)
                {
                    Common.DateAndTimeList.Clear();
                    Common.DateAndTimeList.AddRange(_formDateTimeList);
                }
            }
        }
        /// <summary>
        /// This method to open Product Observation form page
        /// </summary>
        private async void ProductObservation_Tapped(object sender, TappedEventArgs e)
        {
            // Snapshot the shared attributes, pickers and date/time entries before opening the
            // child form; OnAppearing restores them from these copies.
            _formAttributes.Clear();
            foreach (var attribute in Common.Attributes)
            {
                _formAttributes.Add(attribute.Key, attribute.Value);
            }

            _formPickerList.Clear();
            _formPickerList.AddRange(Common.ObjPickerHelperList);
            _formDateTimeList.Clear();
            _formDateTimeList.AddRange(Common.DateAndTimeList);
            // These titles are written into the same dictionary that is passed to the child form,
            // so they stay set in it afterwards.
            ObjAttributesValueDictionary["PageTitle"] = "Product Observation";
            ObjAttributesValueDictionary["InfoTitle"] = "Product Observation";
            // Create mode opens the update form wired to its product observation save event; any
            // other mode opens the record form with the existing observation data and listens to
            // its update save event.
            if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
            {
                RecordActivityUpdateForm objRecordActivityForm = new RecordActivityUpdateForm(ObjAttributesValueDictionary, NewLocationType.QAProductObservation, false, false);
                objRecordActivityForm.OnQAProductObservationSave += ObjQAProductObservation_OnQAProductObservationSave;
                await Navigation.PushAsync(objRecordActivityForm);
            }
            else
            {
                RecordActivityForm objRecordActivityForm = new RecordActivityForm(ObjAttributesValueDictionary, OvservationData, NewLocationType.QAProductObservation);
                objRecordActivityForm.OnLarvaCountUpdatedSave += ObjQAProductObservation_OnQAProductObservationSave;
                await Navigation.PushAsync(objRecordActivityForm);
            }
        }

        /// <summary>
        /// This method to open Larva form page
        /// </summary>
        private async void LarvaeCount_Tapped(object sender, TappedEventArgs e)
        {
            // Snapshot of Common taken for OnAppearing to restore after the larva form closes.
            _formAttributes.Clear();
            foreach (var attribute in Common.Attributes)
            {
                _formAttributes.Add(attribute.Key, attribute.Value);
            }

            _formAttributes.Clear();
            foreach (var attribute in Common.Attributes)
            {
                _formAttributes.Add(attribute.Key, attribute.Value);
            }

            _formPickerList.Clear();
            _formPickerList.AddRange(Common.ObjPickerHelperList);
            _formDateTimeList.Clear();
            _formDateTimeList.AddRange(Common.DateAndTimeList);
            ObjAttributesValueDictionary["PageTitle"] = "Larva Count";
            ObjAttributesValueDictionary["InfoTitle"] = "Larva Count";
            // Create mode opens the update form with its larva save event; otherwise the record
            // form is given the existing larva data and its update save event is wired to the same
            // handler.
            if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
            {
                RecordActivityUpdateForm objRecordActivityForm = new RecordActivityUpdateForm(ObjAttributesValueDictionary, NewLocationType.QALarvCount, false, false);
                objRecordActivityForm.OnQALarvCountSave += QALarvCount_OnQALarvCountSave;
                await Navigation.PushAsync(objRecordActivityForm);
            }
            else
            {
                RecordActivityForm objRecordActivityForm = new RecordActivityForm(ObjAttributesValueDictionary, LarvaData, NewLocationType.QALarvCount);
                objRecordActivityForm.OnLarvaCountUpdatedSave += QALarvCount_OnQALarvCountSave;
                await Navigation.PushAsync(objRecordActivityForm);
            }
        }

        /// <summary>
        /// This method to delete the feature if it is editable
        /// </summary>
        private async void DeleteOption_Tapped(object sender, TappedEventArgs e)
        {
            // Only editable features can be deleted; DeleteInformation checks the flag again
            // because it is public.
            if (EdittableFlag)
            {
                // DeleteInformation is async void and is not awaited, so this handler returns
                // before the deletion finishes.
                DeleteInformation();
            }
            else
            {
                await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
            }
        }

        /// <summary>
        /// This method to save delete information based on online or offline mode
        /// </summary>
        public async void DeleteInformation()
        {
            // The IsBusy check stops a second delete from starting while one is running.
            if (!qaMosquitoInspectionViewModel.IsBusy && EdittableFlag)
            {
                // AlertMessage is reset so that only this run's outcome is shown.
                AlertMessage = "";
                try
                {
                    var answer = await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel");
                    if (answer)
                    {
                        // Busy is raised only after the user confirms; every exit path below
                        // clears it again.
                        qaMosquitoInspectionViewModel.IsBusy = true;
                        QueryParameters objQueryParameters = new QueryParameters();
                        FeatureQueryResult objFeatureQueryResult = null;

                        //Larva information
                        ServiceFeatureTable larveTable = null;
                        GeodatabaseFeatureTable larveGeoTable = null;
                        // Offline mode reads the table from the offline map area's geodatabase;
                        // online mode takes it from the web map's feature service.
                        if (AppSetting.IsOffline)
                        {
                            larveGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.QALarvCount, AppSetting.OfflineMapArea);
                        }
                        else
                        {
                            larveTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QALarvCount, WebMapModel.Webmap);
                        }
                        QueryParameters larveProdctObservationQP = new();
                        // Child rows reference the inspection by its GlobalId; parsing it as a
                        // Guid and formatting it again yields the hyphenated form, which is
                        // wrapped in braces and upper-cased in SQL, e.g. QAInsp_ID =
                        // UPPER('{<guid>}'). The same filter is reused for the product observation
                        // table below.
                        larveProdctObservationQP.WhereClause = AppSetting.Field.QAInsp_ID + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()).ToString() + "}')";
                        FeatureQueryResult larveProdctObservationFeatureResult = null;
                        if (AppSetting.IsOffline)
                        {
                            larveProdctObservationFeatureResult = await larveGeoTable.QueryFeaturesAsync(larveProdctObservationQP);
                        }
                        else
                        {
                            larveProdctObservationFeatureResult = await larveTable.QueryFeaturesAsync(larveProdctObservationQP, QueryFeatureFields.LoadAll);
                        }

                        // The query result is materialised into a list so it can be passed to
                        // DeleteFeaturesAsync; an empty list deletes nothing.
                        var larvQAInspFeatures = larveProdctObservationFeatureResult.ToList();
                        if (AppSetting.IsOffline)
                        {
                            // Offline deletes go straight into the local geodatabase with no
                            // ApplyEditsAsync step.
                            await larveGeoTable.DeleteFeaturesAsync(larvQAInspFeatures);
                        }
                        else
                        {
                            await larveTable.DeleteFeaturesAsync(larvQAInspFeatures);
                            // Online deletes are only staged until ApplyEditsAsync sends them to
                            // the service; if any result has errors, the method stops here, so the
                            // product observations and the inspection itself are left in place.
                            var larveDeleteResults = await larveTable.ApplyEditsAsync();
                            foreach (EditResult editResult in larveDeleteResults)
                            {
                                if (editResult.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    qaMosquitoInspectionViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }

                        //Product Observation information
                        ServiceFeatureTable productTable = null;
                        GeodatabaseFeatureTable productGeoTable = null;
                        if (AppSetting.IsOffline)
                        {
                            productGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.QAProductObservation, AppSetting.OfflineMapArea);
                        }
                        else
                        {
                            productTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QAProductObservation, WebMapModel.Webmap);
                        }
                        if (AppSetting.IsOffline)
                        {
                            // The result variables are reused for the product observation rows,
                            // with the same inspection filter.
                            larveProdctObservationFeatureResult = await productGeoTable.QueryFeaturesAsync(larveProdctObservationQP);
                        }
                        else
                        {
                            larveProdctObservationFeatureResult = await productTable.QueryFeaturesAsync(larveProdctObservationQP, QueryFeatureFields.LoadAll);
                        }
                        larvQAInspFeatures = larveProdctObservationFeatureResult.ToList();

                        if (AppSetting.IsOffline)
                        {
                            await productGeoTable.DeleteFeaturesAsync(larvQAInspFeatures);
                        }
                        else
                        {
                            await productTable.DeleteFeaturesAsync(larvQAInspFeatures);
                            // The product observation deletes are pushed to the service the same
                            // way; any error stops the method before the inspection record is
                            // touched.
                            var producrDeleteResults = await productTable.ApplyEditsAsync();
                            foreach (EditResult editResult in producrDeleteResults)
                            {
                                if (editResult.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    qaMosquitoInspectionViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }

                        // Child rows are gone at this point; now the inspection itself is deleted
                        // by its ObjectId.
                        if (AppSetting.IsOffline)
                        {
                            //Offline section
                            bool response = await Common.DeleteFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), AppSetting.Layers.QAMosquitoInspection);
                            if (!response)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                            }
                            else
                            {
                                AlertMessage = "Feature deleted successfully.".ToString();
                                // Common.IsRecordDeleted is set only when the delete succeeds.
                                Common.IsRecordDeleted = true;
                            }
                            await DisplayAlert("Info!", AlertMessage, "OK");
                        }
                        else
                        {
                            //Online section
                            ServiceFeatureTable ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QAMosquitoInspection, WebMapModel.Webmap);

                            //Delete from ServiceFeature table
                            objQueryParameters = new QueryParameters();
                            // The inspection is located by its numeric ObjectId, e.g. OBJECTID =
                            // 42.
                            objQueryParameters.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);

                            objFeatureQueryResult = await ObjServiceFeatureTable.QueryFeaturesAsync(objQueryParameters, QueryFeatureFields.LoadAll);
                            await ObjServiceFeatureTable.DeleteFeaturesAsync(objFeatureQueryResult);
                            var deleteResults = await ObjServiceFeatureTable.ApplyEditsAsync();
                            // A message is shown for each edit result, and the deleted flag is
                            // raised for each result without errors.
                            foreach (EditResult editResult in deleteResults)
                            {
                                if (editResult.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                }
                                else
                                {
                                    AlertMessage = "Feature deleted successfully.".ToString();
                                    Common.IsRecordDeleted = true;
                                }
                                await DisplayAlert("Info!", AlertMessage, "OK");
                            }
                        }
                        // Busy is cleared and the page is popped whether the final delete reported
                        // success or failure.
                        qaMosquitoInspectionViewModel.IsBusy = false;

                        await Navigation.PopAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported through App Center Crashes, busy is cleared and the
                    // message is shown; the page stays open in this case.
                    Crashes.TrackError(ex);
                    qaMosquitoInspectionViewModel.IsBusy = false;
                    Common.DisplayExceptionMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// This method to enable the controls for editing
        /// </summary>
        private void EditOption_Tapped(object sender, TappedEventArgs e)
        {
            (sender as Frame).IsEnabled = false;
            // The tapped edit frame is disabled so it cannot be tapped twice, while Apply and the
            // form body become usable.
            ApplyButton.IsEnabled = true;
            MainFormStackLayout.IsEnabled = true;
            IsFirstTime = false;
            IsAvailableInInfoMode = false;
            // After the site visit controls are enabled, prefill values are applied to the same
            // layout.
            Common.EnableSiteVisitDataFormControls(MainFormLayout, true);
            ApplyPrefillData(MainFormLayout);
        }
    }
}
