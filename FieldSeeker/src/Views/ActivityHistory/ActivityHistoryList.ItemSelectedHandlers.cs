/*
 * Selection handlers for the activity history lists. Each one reacts to a tapped feature row and
 * uses the row's table name to decide how to present it. It writes display keys such as
 * FeaturesMode, FeaturesType, PageTitle and InfoTitle into the row's attribute dictionary, then
 * pushes a detail page carrying that dictionary: RecordActivityUpdateForm, or AddSprayLocation for
 * ULV treatments. The event handlers show the loading modal first and hide it at the end or in the
 * catch, where errors go to App Center Crashes, and several of them send TimeCard rows to
 * ActivitiesTime. Non-FieldSeeker rows also pick up table metadata and attachment data, and ULV
 * rows merge in the matching treatment area feature.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.RecordActvity;
using Microsoft.AppCenter.Crashes;
using static FieldSeekerMAUI.Constants.AppConstant;
using static FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    /// <summary>
    /// service requests selected event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void ServiceRequestItemSelected(object sender, SelectionChangedEventArgs e)
    {
        // Any exception ends here, including a cast failure when the selected item is not a
        // FeatureAttributesHelper. It is recorded and the loading modal is hidden, so a failed tap
        // does not leave the spinner showing.
        try
        {
            // This guards only a null first entry. An empty selection, such as the one raised when
            // a handler resets SelectedItem to null, makes the index throw instead and ends in the
            // catch.
            if (e.CurrentSelection[0] is null)
            {
                return;
            }

            // The object id string is passed on only to Inspection and TrapData; the TimeCard and
            // landing count branches do not use it.
            var objectId = ((FeatureAttributesHelper)e.CurrentSelection[0]).ObjcetID.ToString();

            // The modal is shown before any awaited work, so the user sees feedback during lookups
            // and navigation.
            DisplayModalLoading(true);

            // This compares exact types, so a sender of any other type, a CollectionView subclass
            // included, skips all routing and only toggles the modal.
            if (sender.GetType() == typeof(CollectionView))
            {
                // Empties the page's shared image stream dictionary before a record is opened from
                // this list.
                ObjImageStreamDictionaryLis.Clear();
                // Routing also requires the history list itself to have a selection, not only the
                // event's sender.
                if (ActivityHistoryListView.SelectedItem is not null)
                {
                    var FeatureAttributes = (FeatureAttributesHelper)e.CurrentSelection[0];

                    // Table names are compared with the configured layer names by plain string
                    // equality. A row from any other table matches no branch, so only the modal is
                    // shown and hidden.
                    if (FeatureAttributes.TableName == AppSetting.Layers.MosquitoInspection)
                    {
                        // Inspection and TrapData are awaited, so the modal stays up until they
                        // return.
                        await Inspection(FeatureAttributes, objectId, true, sender);
                    }
                    else if (FeatureAttributes.TableName == AppSetting.Layers.TimeCard)
                    {
                        // ActivitiesTime and LandingCount are async void and cannot be awaited.
                        // Each returns at its first incomplete await, so the modal can be hidden
                        // before its page is pushed, and each handles its own errors in its own
                        // catch.
                        ActivitiesTime(FeatureAttributes, sender);
                    }
                    else if (FeatureAttributes.TableName == AppSetting.Layers.TrapData)
                    {
                        await TrapData(FeatureAttributes, objectId, true, sender);
                    }
                    else if (FeatureAttributes.TableName == AppSetting.Layers.LandingCount)
                    {
                        LandingCount(FeatureAttributes, sender);
                    }
                }
            }

            // Reached on every path that does not throw, including rows whose table matched no
            // branch.
            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// Opens a landing count row in information mode with a point geometry type. When the row's
    /// dictionary is null or empty, it pushes nothing and leaves the selection as it is.
    /// </summary>
    private async void LandingCount(FeatureAttributesHelper objSampleCollectionInformation, object sender)
    {
        try
        {

        // Assignment copies only the reference, so the keys written below go into whatever
        // dictionary the property returned, not into a separate copy.
        Dictionary<string, object> AttributesDictionarycopy = objSampleCollectionInformation.FeatureAttributeDictionary;
        if (AttributesDictionarycopy is not null)
        {
            if (AttributesDictionarycopy.Count > 0)
            {

                // Each key is overwritten when present and added otherwise, so the result is the
                // same whether or not an earlier tap already wrote it.
                if (AttributesDictionarycopy.ContainsKey("FeaturesMode"))
                    AttributesDictionarycopy["FeaturesMode"] = FeaturesMode.Information.ToString();
                else
                    AttributesDictionarycopy.Add("FeaturesMode", FeaturesMode.Information.ToString());

                // Landing counts always get the Point geometry type, whatever the row holds.
                if (AttributesDictionarycopy.ContainsKey("FeaturesType"))
                    AttributesDictionarycopy["FeaturesType"] = GeomType.Point.ToString();
                else
                    AttributesDictionarycopy.Add("FeaturesType", GeomType.Point.ToString());

                // PageTitle is "History" in every handler of this page.
                if (AttributesDictionarycopy.ContainsKey("PageTitle"))
                    AttributesDictionarycopy["PageTitle"] = "History";
                else
                    AttributesDictionarycopy.Add("PageTitle", "History");


                // The fixed title "Landing Count" sets this record apart from the "Site Visit" and
                // "ULV" titles used by the other handlers.
                if (AttributesDictionarycopy.ContainsKey("InfoTitle"))
                    AttributesDictionarycopy["InfoTitle"] = "Landing Count";
                else
                    AttributesDictionarycopy.Add("InfoTitle", "Landing Count");
                ((CollectionView)sender).SelectedItem = null;
                // Both the sending list and the history list are cleared before navigating.
                // SelectionChanged fires only when the selection changes, so this lets the same
                // row be tapped again later.
                ActivityHistoryListView.SelectedItem = null;
                // This is the only push on this page that passes true as the fourth argument; the
                // other RecordActivityUpdateForm pushes pass false.
                await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionarycopy, NewLocationType.LandingCountLocation, _isEditFlag, true, null));
            }


        }
        }
        catch (Exception ex)
        {
            // Only records the failure; the loading modal belongs to the calling handler.
            Crashes.TrackError(ex);
        }
    }


    /// <summary>
    /// Handles taps in the sample activity list. SampleCollection rows open as site visits,
    /// TimeCard rows go to ActivitiesTime, and rows from any other table only toggle the modal.
    /// </summary>
    private async void SampleActivityItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            DisplayModalLoading(true);

            if (sender.GetType() == typeof(CollectionView))
            {
                if (ActivityHistoryListView.SelectedItem is not null)
                {
                    // A selected item of another type throws InvalidCastException here, which the
                    // catch records.
                    FeatureAttributesHelper objSampleCollectionInformation = (FeatureAttributesHelper)e.CurrentSelection[0];

                    if (objSampleCollectionInformation.TableName == AppSetting.Layers.SampleCollection)
                    {
                        // A null or empty dictionary is skipped: nothing is pushed and the
                        // selection stays set.
                        Dictionary<string, object> AttributesDictionary = objSampleCollectionInformation.FeatureAttributeDictionary;
                        if (AttributesDictionary is not null)
                        {
                            if (AttributesDictionary.Count > 0)
                            {
                                if (AttributesDictionary.ContainsKey("FeaturesMode"))
                                    AttributesDictionary["FeaturesMode"] = FeaturesMode.Information.ToString();
                                else
                                    AttributesDictionary.Add("FeaturesMode", FeaturesMode.Information.ToString());

                                if (AttributesDictionary.ContainsKey("FeaturesType"))
                                    AttributesDictionary["FeaturesType"] = GeomType.Point.ToString();
                                else
                                    AttributesDictionary.Add("FeaturesType", GeomType.Point.ToString());

                                if (AttributesDictionary.ContainsKey("PageTitle"))
                                    AttributesDictionary["PageTitle"] = "History";
                                else
                                    AttributesDictionary.Add("PageTitle", "History");

                                // The stamping matches the landing count path except for the "Site
                                // Visit" title and the SampleLocation type passed below.
                                if (AttributesDictionary.ContainsKey("InfoTitle"))
                                    AttributesDictionary["InfoTitle"] = "Site Visit";
                                else
                                    AttributesDictionary.Add("InfoTitle", "Site Visit");

                                ((CollectionView)sender).SelectedItem = null;
                                // Only the sending list's selection is cleared here, and it is
                                // cleared before the push.
                                await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.SampleLocation, _isEditFlag, false, null));
                            }
                        }
                    }
                    else if (objSampleCollectionInformation.TableName == AppSetting.Layers.TimeCard)
                    {
                        // TimeCard rows from this list open in the same activities-and-time form
                        // as from the other lists.
                        ActivitiesTime(objSampleCollectionInformation, sender);
                    }
                }
            }

            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// non-Fieldseeker item selected event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void NonFieldseekerItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Non-FieldSeeker layers have no fixed presentation. Their geometry type, title, layer
            // name and attachment flag are read from the table the row came from, and their
            // attachment data is gathered as well.
            DisplayModalLoading(true);

            if (sender.GetType() == typeof(CollectionView))
            {
                if (ActivityHistoryListView.SelectedItem is not null)
                {
                    FeatureAttributesHelper objInformation = (FeatureAttributesHelper)e.CurrentSelection[0];

                    ServiceFeatureTable serviceFeatureTable = null;
                    GeodatabaseFeatureTable geodatabaseFeatureTable = null;

                    // The table is found in the offline map area's geodatabase when offline and
                    // among the web map's service tables when online. Only one of the two
                    // variables is set, and every later branch checks the same flag to choose it.
                    if (AppSetting.IsOffline)
                    {
                        geodatabaseFeatureTable = await GetGeoDatabaseTableName(objInformation.TableName, AppSetting.OfflineMapArea);
                    }
                    else
                    {
                        serviceFeatureTable = await GetServiceFeatureTableByName(objInformation.TableName, WebMapModel.Webmap);
                    }

                    Dictionary<string, object> AttributesDictionary = objInformation.FeatureAttributeDictionary;
                    
                    // Nothing is pushed for a null or empty dictionary, although both table
                    // lookups above have already run.
                    if (AttributesDictionary is not null)
                    {
                        if (AttributesDictionary.Count > 0)
                        {
                            if (AttributesDictionary.ContainsKey("FeaturesMode"))
                                AttributesDictionary["FeaturesMode"] = FeaturesMode.Information.ToString();
                            else
                                AttributesDictionary.Add("FeaturesMode", FeaturesMode.Information.ToString());

                            // FeaturesType takes the name of the table's geometry type, for
                            // example Polygon or Point, instead of a fixed value.
                            if (AttributesDictionary.ContainsKey("FeaturesType"))
                            {
                                if (AppSetting.IsOffline)
                                {
                                    AttributesDictionary["FeaturesType"] = geodatabaseFeatureTable.GeometryType.ToString();
                                }
                                else
                                {
                                    AttributesDictionary["FeaturesType"] = serviceFeatureTable.GeometryType.ToString();
                                }
                            }
                            else if (AppSetting.IsOffline)
                            {
                                AttributesDictionary.Add("FeaturesType", geodatabaseFeatureTable.GeometryType.ToString());
                            }
                            else
                            {
                                AttributesDictionary.Add("FeaturesType", serviceFeatureTable.GeometryType.ToString());
                            }

                            if (AttributesDictionary.ContainsKey("PageTitle"))
                                AttributesDictionary["PageTitle"] = "History";
                            else
                                AttributesDictionary.Add("PageTitle", "History");


                            // The table's DisplayName becomes the form's InfoTitle.
                            if (AttributesDictionary.ContainsKey("InfoTitle"))
                            {
                                if (AppSetting.IsOffline)
                                {
                                    AttributesDictionary["InfoTitle"] = geodatabaseFeatureTable.DisplayName;
                                }
                                else
                                {
                                    AttributesDictionary["InfoTitle"] = serviceFeatureTable.DisplayName;
                                }
                            }
                            else if (AppSetting.IsOffline)
                            {
                                AttributesDictionary.Add("InfoTitle", geodatabaseFeatureTable.DisplayName);
                            }
                            else
                            {
                                AttributesDictionary.Add("InfoTitle", serviceFeatureTable.DisplayName);
                            }

                            // The Layer key receives the table's name from whichever table was
                            // chosen above.
                            if (AttributesDictionary.ContainsKey("Layer"))
                            {
                                if (AppSetting.IsOffline)
                                {
                                    AttributesDictionary["Layer"] = geodatabaseFeatureTable.TableName;
                                }
                                else
                                {
                                    AttributesDictionary["Layer"] = serviceFeatureTable.TableName;
                                }
                            }

                            else if (AppSetting.IsOffline)
                            {
                                AttributesDictionary.Add("Layer", geodatabaseFeatureTable.TableName);
                            }
                            else
                            {
                                AttributesDictionary.Add("Layer", serviceFeatureTable.TableName);
                            }

                            // HasAttachment stores the table's bool flag, not a count.
                            if (AttributesDictionary.ContainsKey("HasAttachment"))
                            {
                                if (AppSetting.IsOffline)
                                {
                                    AttributesDictionary["HasAttachment"] = geodatabaseFeatureTable.HasAttachments;
                                }
                                else
                                {
                                    AttributesDictionary["HasAttachment"] = serviceFeatureTable.HasAttachments;
                                }
                            }
                            else if (AppSetting.IsOffline)
                            {
                                AttributesDictionary.Add("HasAttachment", geodatabaseFeatureTable.HasAttachments);
                            }
                            else
                            {
                                AttributesDictionary.Add("HasAttachment", serviceFeatureTable.HasAttachments);
                            }

                            // The feature is loaded before its attachments are requested.
                            // GetAttachmentsAsync starts here and is awaited by the foreach below.
                            var Feature = objInformation.ArcGISFeature;
                            await Feature.LoadAsync();
                            var ObjAttachmentInformation = Feature.GetAttachmentsAsync();

                            // This local hides the page field of the same name. The field cleared
                            // in ServiceRequestItemSelected is left alone, and a fresh dictionary
                            // goes to the form.
                            Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();

                            foreach (var Objattachment in await ObjAttachmentInformation)
                            {
                                // String.Contains is case-sensitive, which is why both
                                // application/PDF and application/pdf are listed. Prefixes such as
                                // image/ and text/ admit any subtype, for example image/jpeg or
                                // text/plain. Types that match no entry, such as audio/mpeg, are
                                // skipped.
                                if (Objattachment.ContentType.Contains("image/") || Objattachment.ContentType.Contains("application/PDF") ||
                                    Objattachment.ContentType.Contains("video/mp4") || Objattachment.ContentType.Contains("application/octet-stream") ||
                                    Objattachment.ContentType.Contains("application/vnd.ms-excel") || Objattachment.ContentType.Contains("application/msword") ||
                                    Objattachment.ContentType.Contains("text/") || Objattachment.ContentType.Contains("application/pdf") ||
                                    Objattachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") ||
                                    Objattachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                                {
                                    // Retrieve a stream of the attachment data.
                                    using (Stream imageStream = await Objattachment.GetDataAsync())
                                    {
                                        // Attachments are keyed by name. When two share a name,
                                        // only the first is kept, although the second's data
                                        // stream is still opened and disposed.
                                        if (!ObjImageStreamDictionaryLis.ContainsKey(Objattachment.Name))
                                        {
                                            // The data is copied into memory so it outlives the
                                            // attachment stream, which the using block disposes.
                                            ObjImageStreamDictionaryLis.Add(Objattachment.Name, await FieldSeekerMAUI.Helpers.Common.CopyToMemoryStream(imageStream));
                                        }
                                    }
                                }
                            }

                            // The form receives the freshly built attachment dictionary, replacing
                            // any earlier entry.
                            if (AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
                                AttributesDictionary["ImageMemoryStreamList"] = ObjImageStreamDictionaryLis;
                            else
                                AttributesDictionary.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);

                            ((CollectionView)sender).SelectedItem = null;
                            // Only the sending list's selection is cleared before this push.
                            await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.NonFieldseekerLayer, _isEditFlag, false, null));
                        }
                    }
                }

            }

            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// trap data selected event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void TrapDataItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // The cast and index run before the modal is shown, so an empty or foreign selection
            // fails before any spinner appears.
            var objectId = ((FeatureAttributesHelper)e.CurrentSelection[0]).ObjcetID.ToString();

            DisplayModalLoading(true);

            if (sender.GetType() == typeof(CollectionView))
            {
                if (ActivityHistoryListView.SelectedItem is not null)
                {
                    FeatureAttributesHelper objInformation = (FeatureAttributesHelper)e.CurrentSelection[0];
                    // Trap data rows go through the same TrapData call used by the service request
                    // list; TimeCard rows go to ActivitiesTime.
                    if (objInformation.TableName == AppSetting.Layers.TrapData)
                    {
                        await TrapData(objInformation, objectId, true, sender);
                    }
                    else if (objInformation.TableName == AppSetting.Layers.TimeCard)
                    {
                        ActivitiesTime(objInformation, sender);
                    }
                }
            }

            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// Handles taps on ULV treatment rows. Before opening the spray location page, it merges in the
    /// attributes of the matching TreatmentArea feature.
    /// </summary>
    private async void ULVTreatmentItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            DisplayModalLoading(true);
            if (sender.GetType() == typeof(CollectionView))
            {
                if (ActivityHistoryListView.SelectedItem is not null)
                {
                    FeatureAttributesHelper objInformation = (FeatureAttributesHelper)e.CurrentSelection[0];

                    Dictionary<string, object> AttributesDictionary = objInformation.FeatureAttributeDictionary;

                    if (AttributesDictionary is not null)
                    {
                        if (AttributesDictionary.Count > 0)
                        {
                            // The TreatmentArea layer is always looked up in the web map, even in
                            // offline mode, and stored under SelectedFeatureLayer for the spray
                            // page.
                            var searchTreatmentFeatureLayerResult = await GetFeatureLayerByName(AppSetting.Layers.TreatmentArea, WebMapModel.Webmap);

                            AttributesDictionary["SelectedFeatureLayer"] = searchTreatmentFeatureLayerResult;

                            // The GlobalId is parsed as a Guid, so a missing key or a non-GUID
                            // value throws into the catch. The Guid is then written lowercase with
                            // its braces removed and wrapped in new braces. For example, the
                            // GlobalId {0F8FAD5B-D9CB-469F-A165-70867728950E} yields the clause
                            // TreatId = UPPER('{0f8fad5b-d9cb-469f-a165-70867728950e}'), where
                            // UPPER turns the value back to uppercase.
                            QueryParameters queryParams = new QueryParameters
                            {
                                WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(AttributesDictionary[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
                            };

                            FeatureQueryResult queryResult = null;

                            // Both branches query the TreatmentArea table with the same
                            // parameters: the offline geodatabase table when offline, the web map
                            // service table when online.
                            if (AppSetting.IsOffline)
                            {
                                var GeoDatabaseFeatureTable = await GetGeoDatabaseTableName(AppSetting.Layers.TreatmentArea, AppSetting.OfflineMapArea);
                                queryResult = await GeoDatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                            }
                            else
                            {
                                var ServiceFeatureTable = await GetServiceFeatureTableByName(AppSetting.Layers.TreatmentArea, WebMapModel.Webmap);
                                // LoadAll asks the service for every field, so the merge below
                                // sees the whole attribute set.
                                queryResult = await ServiceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            }

                            // When nothing matches, the record still opens with only its own
                            // attributes.
                            if (queryResult.Any())
                            {
                                // Only the first match is used, even if the clause matches more
                                // than one feature.
                                var feature = queryResult.FirstOrDefault();

                                // GlobalId and ObjectId are replaced by the treatment area
                                // feature's values, but only when the ULV record already has those
                                // keys.
                                if (AttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
                                {
                                    AttributesDictionary[AppSetting.Field.GlobalId] = feature.Attributes[AppSetting.Field.GlobalId];
                                }

                                if (AttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
                                {
                                    AttributesDictionary[AppSetting.Field.ObjectId] = feature.Attributes[AppSetting.Field.ObjectId];
                                }

                                // Other fields are added only when absent, so the ULV record's own
                                // values win when names clash.
                                foreach (var atr in feature.Attributes)
                                {
                                    if (!AttributesDictionary.ContainsKey(atr.Key))
                                    {
                                        AttributesDictionary.Add(atr.Key, atr.Value);
                                    }
                                }
                            }
                            if (AttributesDictionary.ContainsKey("FeaturesMode"))
                                AttributesDictionary["FeaturesMode"] = FeaturesMode.Information.ToString();
                            else
                                AttributesDictionary.Add("FeaturesMode", FeaturesMode.Information.ToString());


                            // The geometry type is fixed to ULVPolygon whether or not a treatment
                            // area was found.
                            if (AttributesDictionary.ContainsKey("FeaturesType"))
                                AttributesDictionary["FeaturesType"] = GeomType.ULVPolygon.ToString();
                            else
                                AttributesDictionary.Add("FeaturesType", GeomType.ULVPolygon.ToString());

                            if (AttributesDictionary.ContainsKey("PageTitle"))
                                AttributesDictionary["PageTitle"] = "History";
                            else
                                AttributesDictionary.Add("PageTitle", "History");


                            if (AttributesDictionary.ContainsKey("InfoTitle"))
                                AttributesDictionary["InfoTitle"] = "ULV";
                            else
                                AttributesDictionary.Add("InfoTitle", "ULV");

                            ((CollectionView)sender).SelectedItem = null;
                            // ULV rows open AddSprayLocation instead of RecordActivityUpdateForm,
                            // and it receives no edit flag.
                            await Navigation.PushAsync(new AddSprayLocation(AttributesDictionary, NewLocationType.ULVLocation));

                        }
                    }

                }

            }

            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// Opens a TimeCard row in the activities-and-time form. It is async void, so callers cannot
    /// await it, and it handles its own errors.
    /// </summary>
    private async void ActivitiesTime(FeatureAttributesHelper ObjSampleCollectionInformation, object sender)
    {
        try
        {
        // A new, empty ActivitesAndTimeInformation is passed to the form; nothing here fills it
        // in.
        ActivitesAndTimeInformation ObjActivitesAndTimeInformation = new ActivitesAndTimeInformation();

        FeatureAttributesHelper objInformation = ObjSampleCollectionInformation;
        // The new dictionary is replaced at once by the row's own. If FeatureAttributeDictionary
        // is null, the next ContainsKey throws and control goes to the catch.
        Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

        AttributesDictionary = objInformation.FeatureAttributeDictionary;

        // The row's geometry is written into the dictionary so the form receives it with the
        // attributes.
        if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
            AttributesDictionary.Add("FeatureGeometry", objInformation.FeatureGeometry);
        else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
            AttributesDictionary["FeatureGeometry"] = objInformation.FeatureGeometry;

        if (!AttributesDictionary.ContainsKey("FeaturesMode"))
            AttributesDictionary.Add("FeaturesMode", FeaturesMode.Information.ToString());
        else if (AttributesDictionary.ContainsKey("FeaturesMode"))
            AttributesDictionary["FeaturesMode"] = FeaturesMode.Information.ToString();

        // The image list is added only when absent, so an existing entry is kept, unlike the other
        // keys here, which are overwritten. The TimeCard layer that follows is always taken from
        // the web map, online or offline.
        if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            AttributesDictionary.Add("ImageMemoryStreamList", objInformation.ObjImageStreamDictionaryList);

        // Attributes for FeatureLayers
        if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            AttributesDictionary["SelectedFeatureLayer"] = await GetFeatureLayerByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
        else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            AttributesDictionary.Add("SelectedFeatureLayer", await GetFeatureLayerByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap));

        // The edit flag is always false here, whatever _isEditFlag holds. The push is animated,
        // and the selection is cleared only after it completes, so a failed push leaves the row
        // selected.
        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.ActivitiesTime, false, false, ObjActivitesAndTimeInformation), true);
        ((CollectionView)sender).SelectedItem = null;
        }
        catch (Exception ex)
        {
            // Only records the failure; the loading modal is handled by whichever handler called
            // this method.
            Crashes.TrackError(ex);
        }
    }
}
