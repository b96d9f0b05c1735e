/*
 * Opens the data-entry screen for the activity a user chooses on the add-location page. The
 * handler refreshes the page's form buffers from the shared helper lists and copies the page's
 * attribute dictionary. It then stamps that copy with the keys the next screen reads, such as
 * mode, titles, location-type code, feature type and geometry. Last, it pushes
 * RecordActivityUpdateForm, SiteVisitMosquitoInspection or QAMosquitoInspection onto the
 * navigation stack. Any exception along the way goes to App Center crash reporting, and the user
 * stays on the current page.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using FieldSeekerMAUI.Helpers;
using CommunityToolkit.Mvvm.Input;
using ICSharpCode.SharpZipLib.Zip;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    /// <summary>
    /// Type is matched against exact, case-sensitive labels; a value with no matching case only
    /// refreshes the form buffers and navigates nowhere. The method is async void, so the enclosing
    /// try/catch is the only place its exceptions can be observed.
    /// </summary>
    private async void BtnActivities_Clicked(string Type)
    {
        // Every failure below is caught here, including a missing dictionary key, a bad GUID
        // string or a failed push, so nothing reaches the UI thread's unhandled-exception path.
        try
        {
            // Clearing first lets the Add calls that follow run on every tap without colliding
            // with keys copied on an earlier tap.
            _formAttributes.Clear();
            // The page-level form buffer is rebuilt as a fresh snapshot of the app-wide attribute
            // collection.
            foreach (var x in FieldSeekerMAUI.Helpers.Common.Attributes)
            {
                _formAttributes.Add(x.Key, x.Value);
            }

            // The picker and date/time buffers are likewise replaced with the current app-wide
            // lists, not appended to.
            _formPickerList.Clear();
            _formPickerList.AddRange(FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList);

            _formDateTimeList.Clear();
            _formDateTimeList.AddRange(FieldSeekerMAUI.Helpers.Common.DateAndTimeList);
            // A new dictionary is filled so that keys written below do not add to or overwrite
            // keys in ObjAttributesValueDictionary. The values themselves are still the same
            // object references.
            var featureAttributes = new Dictionary<string, object>();
            foreach (var x in ObjAttributesValueDictionary)
            {
                featureAttributes.Add(x.Key, x.Value);
            }
            // Each case writes its keys with an add-or-replace pair: Dictionary.Add throws
            // ArgumentException on an existing key, so Add runs only when the key is absent and
            // the indexer runs otherwise.
            switch (Type)
            {
                // Whatever the page's own NewLocationType is, this case opens the shared record
                // form as a service-request location.
                case "Service Request":
                    {
                        // FeaturesMode is always Create here, even when the copied attributes
                        // already held another mode.
                        if (featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        else
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());

                        // PageTitle and InfoTitle get the same text in this case, and any earlier
                        // value is replaced.
                        if (!featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "Service Request");
                        else
                            featureAttributes["PageTitle"] = "Service Request";

                        if (!featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "Service Request");
                        else
                            featureAttributes["InfoTitle"] = "Service Request";



                        // The location-type field takes the value of AppSetting.Field.SRID,
                        // replacing whatever type the source location had.
                        if (!featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes.Add(AppSetting.Field.LOCTYPE, AppSetting.Field.SRID);
                        else
                            featureAttributes[AppSetting.Field.LOCTYPE] = AppSetting.Field.SRID;
                        // FeatureCenterPointGeometry is a copy of the FeatureGeometry reference.
                        // FeatureGeometry must already be in the dictionary, or the indexer throws
                        // KeyNotFoundException and the catch ends the tap with no navigation.
                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeatureCenterPointGeometry"))
                            featureAttributes.Add("FeatureCenterPointGeometry", featureAttributes["FeatureGeometry"]);
                        else
                            featureAttributes["FeatureCenterPointGeometry"] = featureAttributes["FeatureGeometry"];
                        // IsEditFlag is passed through unchanged, so the form opens in the same
                        // edit state as this page.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.ServiceRequestLocation, this.IsEditFlag));

                        break;
                    }
                // This case opens the record form as a rodent inspection and marks the feature as
                // a point.
                case "Rodent Inspection":
                    {
                        // FeaturesType is fixed to Point whatever geometry the location has.
                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeaturesType"))
                            featureAttributes.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString());
                        else
                            featureAttributes["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();

                        if (featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        else
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());

                        if (!featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "Rodent Inspection");
                        else
                            featureAttributes["PageTitle"] = "Rodent Inspection";

                        if (!featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "Rodent Inspection");
                        else
                            featureAttributes["InfoTitle"] = "Rodent Inspection";

                        // The rodent location id prefix depends on where the page was opened from.
                        // From any location type except a service request it becomes "RL"; from a
                        // service request it becomes "SR". For example, NewLocationType ==
                        // PointLocation gives "RL", and ServiceRequestLocation gives "SR".
                        if (NewLocationType != NewLocationType.ServiceRequestLocation && !featureAttributes.ContainsKey(AppSetting.Field.RODENTLOCID))
                            featureAttributes.Add(AppSetting.Field.RODENTLOCID, "RL");
                        else if (NewLocationType != NewLocationType.ServiceRequestLocation && featureAttributes.ContainsKey(AppSetting.Field.RODENTLOCID))
                            featureAttributes[AppSetting.Field.RODENTLOCID] = "RL";
                        else if (!featureAttributes.ContainsKey(AppSetting.Field.RODENTLOCID))
                            featureAttributes.Add(AppSetting.Field.RODENTLOCID, "SR");
                        else
                            featureAttributes[AppSetting.Field.RODENTLOCID] = "SR";

                        // FeatureGeometry is written back through an `as` cast, so a stored value
                        // that is not an ArcGIS Geometry becomes null.
                        if (!featureAttributes.ContainsKey("FeatureGeometry"))
                            featureAttributes.Add("FeatureGeometry", featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                        else
                            featureAttributes["FeatureGeometry"] = featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;

                        // The form is told this is a RodentInspection, not the page's own location
                        // type.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.RodentInspection, this.IsEditFlag));

                        break;
                    }
                // For trap data, the new record carries the location's name and a trap
                // location-type code.
                case "Trap Data":
                    {
                        if (featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        else
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());


                        // LOCATIONNAME is filled from the Name field only when it is missing and
                        // Name exists, so an existing LOCATIONNAME is never overwritten.
                        if (!featureAttributes.ContainsKey(AppSetting.Field.LOCATIONNAME) && featureAttributes.ContainsKey(AppSetting.Field.Name))
                            featureAttributes.Add(AppSetting.Field.LOCATIONNAME, featureAttributes[AppSetting.Field.Name]);

                        if (!featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "Trap Data");
                        else
                            featureAttributes["PageTitle"] = "Trap Data";

                        if (!featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "Trap Data");
                        else
                            featureAttributes["InfoTitle"] = "Trap Data";

                        // The trap location type is written only when the page is not a
                        // service-request location. In that mode the copied LOCTYPE, or its
                        // absence, passes through untouched.
                        if (NewLocationType != NewLocationType.ServiceRequestLocation && !featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes.Add(AppSetting.Field.LOCTYPE, AppSetting.Field.TRAPLOC);
                        else if (NewLocationType != NewLocationType.ServiceRequestLocation && featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes[AppSetting.Field.LOCTYPE] = AppSetting.Field.TRAPLOC;

                        // This applies the same `as Geometry` rewrite of FeatureGeometry as the
                        // rodent case.
                        if (!featureAttributes.ContainsKey("FeatureGeometry"))
                            featureAttributes.Add("FeatureGeometry", featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                        else
                            featureAttributes["FeatureGeometry"] = featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;

                        // The record form opens as a TrapLocation.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.TrapLocation, this.IsEditFlag));
                        break;
                    }
                // Sample activity takes the same name handling as trap data, but sets its location
                // type unconditionally and adds a center-point geometry.
                case "Sample Activity":
                    {
                        if (featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        else
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());


                        // This copies Name into LOCATIONNAME only when LOCATIONNAME is absent.
                        if (!featureAttributes.ContainsKey(AppSetting.Field.LOCATIONNAME) && featureAttributes.ContainsKey(AppSetting.Field.Name))
                            featureAttributes.Add(AppSetting.Field.LOCATIONNAME, featureAttributes[AppSetting.Field.Name]);

                        if (!featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "Sample Activity");
                        else
                            featureAttributes["PageTitle"] = "Sample Activity";

                        if (!featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "Sample Activity");
                        else
                            featureAttributes["InfoTitle"] = "Sample Activity";

                        // Unlike the trap and landing-count cases, SAMPLELOC is written even when
                        // the page is a service-request location.
                        if (!featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes.Add(AppSetting.Field.LOCTYPE, AppSetting.Field.SAMPLELOC);
                        else
                            featureAttributes[AppSetting.Field.LOCTYPE] = AppSetting.Field.SAMPLELOC;
                        // The center point is a copy of the FeatureGeometry reference and needs
                        // that key to exist.
                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeatureCenterPointGeometry"))
                            featureAttributes.Add("FeatureCenterPointGeometry", featureAttributes["FeatureGeometry"]);
                        else
                            featureAttributes["FeatureCenterPointGeometry"] = featureAttributes["FeatureGeometry"];
                        // The record form opens as a SampleLocation.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.SampleLocation, this.IsEditFlag));
                        break;
                    }
                // For a landing count, the location type depends on whether the page is a
                // service-request location.
                case "Landing Count":
                    {
                        if (featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        else
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());

                        if (!featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "Landing Count");
                        else
                            featureAttributes["PageTitle"] = "Landing Count";

                        if (!featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "Landing Count");
                        else
                            featureAttributes["InfoTitle"] = "Landing Count";

                        // For a non-service-request page, LOCTYPE becomes LANDLOC, replacing any
                        // earlier value. For a service-request page, "SR" is added only when
                        // LOCTYPE is missing, and an existing code is kept as is.
                        if (NewLocationType != NewLocationType.ServiceRequestLocation && !featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes.Add(AppSetting.Field.LOCTYPE, AppSetting.Field.LANDLOC);
                        else if (NewLocationType != NewLocationType.ServiceRequestLocation && featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes[AppSetting.Field.LOCTYPE] = AppSetting.Field.LANDLOC;
                        else if (!featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                            featureAttributes.Add(AppSetting.Field.LOCTYPE, "SR");

                        // FeatureGeometry goes through the same `as Geometry` rewrite as in the
                        // other point cases.
                        if (!featureAttributes.ContainsKey("FeatureGeometry"))
                            featureAttributes.Add("FeatureGeometry", featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                        else
                            featureAttributes["FeatureGeometry"] = featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                        // The record form opens as a LandingCountLocation.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.LandingCountLocation, this.IsEditFlag));
                        break;
                    }
                // Site visits go to a dedicated page rather than the shared record form and report
                // back through an event.
                case "Site Visit":
                    {
                        // The dictionary is replaced by what getSiteVisitData returns, so every
                        // key set below goes onto that returned dictionary, not the copy built
                        // above.
                        featureAttributes = getSiteVisitData(featureAttributes);
                        // These two AppSetting flags are global state set before the page is
                        // built, so a reader of them elsewhere sees the values from the most
                        // recent site-visit tap.
                        AppSetting.isShow = false;
                        
                        // Of the keys the other cases set, this case writes only FeaturesMode.
                        if (!featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                        else
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();

                        AppSetting.SVTrue = true;
                        SiteVisitMosquitoInspection siteVisitPage = new SiteVisitMosquitoInspection(featureAttributes, IsEditFlag);
                        // The handler is attached before the push so a save on the site-visit page
                        // can call back into this page. Nothing here detaches it.
                        siteVisitPage.OnSiteVisitSaved += SiteVisitPage_OnSiteVisitSaved;
                        await Navigation.PushAsync(siteVisitPage);
                        break;
                    }
                // The QA case maps the page's geometry kind to both a feature type and a
                // two-letter location-type code, then opens the QA inspection page.
                case "QA Activity":
                    {
                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                        else
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();

                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeaturesType"))
                        {
                            // Only LineLocation and PolygonLocation are told apart. Every other
                            // location type, including trap, sample and service-request points, is
                            // treated as a Point.
                            if (NewLocationType == NewLocationType.LineLocation)
                                featureAttributes.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString());
                            else if (NewLocationType == NewLocationType.PolygonLocation)
                                featureAttributes.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString());
                            else
                                featureAttributes.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString());
                        }
                        else {
                            if (NewLocationType == NewLocationType.LineLocation)
                                featureAttributes["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString();
                            else if (NewLocationType == NewLocationType.PolygonLocation)
                                featureAttributes["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString();
                            else
                                featureAttributes["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();
                        }
                        // The field technician is taken from the app-wide AppSetting.FieldTech
                        // value and replaces any technician already on the location.
                        if (featureAttributes != null && !featureAttributes.ContainsKey(AppSetting.Field.FieldTech))
                            featureAttributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                        else
                            featureAttributes[AppSetting.Field.FieldTech] = AppSetting.FieldTech;

                        // This case uses different page and info titles, with "QA ACTIVITY" as the
                        // heading and "QA Inspection" as the info title.
                        if (featureAttributes != null && !featureAttributes.ContainsKey("PageTitle"))
                            featureAttributes.Add("PageTitle", "QA ACTIVITY");
                        else
                            featureAttributes["PageTitle"] = "QA ACTIVITY";

                        if (featureAttributes != null && !featureAttributes.ContainsKey("InfoTitle"))
                            featureAttributes.Add("InfoTitle", "QA Inspection");
                        else
                            featureAttributes["InfoTitle"] = "QA Inspection";

                        // The LOCTYPE code follows the same three-way split as FeaturesType. A
                        // line becomes "LN", a polygon "PL" and anything else "PT", so a trap
                        // location opened here is coded "PT".
                        if (featureAttributes != null && !featureAttributes.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            if (NewLocationType == NewLocationType.LineLocation)
                                featureAttributes.Add(AppSetting.Field.LOCTYPE, "LN");
                            else if (NewLocationType == NewLocationType.PolygonLocation)
                                featureAttributes.Add(AppSetting.Field.LOCTYPE, "PL");
                            else
                                featureAttributes.Add(AppSetting.Field.LOCTYPE, "PT");
                        }
                        else
                        {
                            if (NewLocationType == NewLocationType.LineLocation)
                                featureAttributes[AppSetting.Field.LOCTYPE] = "LN";
                            else if (NewLocationType == NewLocationType.PolygonLocation)
                                featureAttributes[AppSetting.Field.LOCTYPE] = "PL";
                            else
                                featureAttributes[AppSetting.Field.LOCTYPE] = "PT";
                        }
                        // The center point again copies FeatureGeometry, which must be present.
                        if (featureAttributes != null && !featureAttributes.ContainsKey("FeatureCenterPointGeometry"))
                            featureAttributes.Add("FeatureCenterPointGeometry", featureAttributes["FeatureGeometry"]);
                        else
                            featureAttributes["FeatureCenterPointGeometry"] = featureAttributes["FeatureGeometry"];
                        // QAMosquitoInspection takes only the attributes and edit flag, with no
                        // NewLocationType argument.
                        await Navigation.PushAsync(new QAMosquitoInspection(featureAttributes, IsEditFlag));
                        break;
                    }
                // This case builds a typed ActivitesAndTimeInformation object alongside the
                // dictionary and passes both to the record form.
                case "Activities and Time":
                    {
                        var lstFeature = new ActivitesAndTimeInformation();
                        lstFeature.FeaturesMode = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        // FeaturesType is chosen from seven location types. Types with no branch
                        // here, such as RodentLocation, leave it as the object's initial value.
                        if (NewLocationType == NewLocationType.LineLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString();
                        else if (NewLocationType == NewLocationType.PolygonLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString();
                        else if (NewLocationType == NewLocationType.PointLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();
                        else if (NewLocationType == NewLocationType.LandingCountLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.LandingCountPoint.ToString();
                        else if (NewLocationType == NewLocationType.SampleLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.SampleLocationPoint.ToString();
                        else if (NewLocationType == NewLocationType.TrapLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.TrapLocationPoint.ToString();
                        else if (NewLocationType == NewLocationType.ServiceRequestLocation)
                            lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.ServicePoint.ToString();

                        // The location's GlobalID is parsed from its string form. A missing key
                        // throws KeyNotFoundException, a null value throws NullReferenceException,
                        // and a non-GUID string throws FormatException; the catch handles each
                        // one, and the form does not open.
                        lstFeature.GlobalID = new Guid(featureAttributes[AppSetting.Field.GlobalId].ToString());
                        // The LOCTYPE chain covers more cases than the FeaturesType chain above,
                        // adding the rodent location ("RL") and rodent inspection ("RI") codes.
                        // For example, a TrapLocation page gets AppSetting.Field.TRAPLOC.
                        if (NewLocationType == NewLocationType.LineLocation)
                            lstFeature.LOCTYPE = "LN";
                        else if (NewLocationType == NewLocationType.PolygonLocation)
                            lstFeature.LOCTYPE = "PL";
                        else if (NewLocationType == NewLocationType.PointLocation)
                            lstFeature.LOCTYPE = "PT";
                        else if (NewLocationType == NewLocationType.LandingCountLocation)
                            lstFeature.LOCTYPE = AppSetting.Field.LANDLOC;
                        else if (NewLocationType == NewLocationType.SampleLocation)
                            lstFeature.LOCTYPE = AppSetting.Field.SAMPLELOC;
                        else if (NewLocationType == NewLocationType.TrapLocation)
                            lstFeature.LOCTYPE = AppSetting.Field.TRAPLOC;
                        else if (NewLocationType == NewLocationType.ServiceRequestLocation)
                            lstFeature.LOCTYPE = "SR";
                        else if (NewLocationType == NewLocationType.RodentLocation)
                            lstFeature.LOCTYPE = "RL";
                        else if (NewLocationType == NewLocationType.RodentInspection)
                            lstFeature.LOCTYPE = "RI";
                        // Only the Name key is checked. Zone and Zone2 are read with the indexer,
                        // so whenever Name exists they must exist too, or KeyNotFoundException
                        // ends the tap in the catch.
                        if (featureAttributes.ContainsKey(AppSetting.Field.Name))
                        {
                            // Null values are skipped, which leaves the matching property at its
                            // initial value instead of calling ToString on null.
                            if(featureAttributes[AppSetting.Field.Name] != null)
                                lstFeature.LOCATIONNAME = featureAttributes[AppSetting.Field.Name].ToString();
                            if (featureAttributes[AppSetting.Field.Zone] != null)
                                lstFeature.ZONE = featureAttributes[AppSetting.Field.Zone].ToString();
                            if (featureAttributes[AppSetting.Field.Zone2] != null)
                               lstFeature.ZONE2 = featureAttributes[AppSetting.Field.Zone2].ToString();
                        }
                        // The geometry is taken through an `as` cast, so a non-Geometry value
                        // gives null. A missing FeatureGeometry key throws before this assignment.
                        lstFeature.FeatureGeometry = featureAttributes["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                        
                        lstFeature.FeaturesMode = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        lstFeature.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();
                       
                        // The dictionary also gets FeaturesMode set to Create, so the form sees
                        // the same mode whether it reads the dictionary or lstFeature.
                        if (!featureAttributes.ContainsKey("FeaturesMode"))
                            featureAttributes.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                        else
                            featureAttributes["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
                        // The record form opens as ActivitiesTime with the typed object as its
                        // last argument, and the other cases do not pass one.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(featureAttributes, NewLocationType.ActivitiesTime, this.IsEditFlag, false, lstFeature));
                        break;
                    }
            }



        }
        catch (Exception ex)
        {
            // The exception is reported to App Center as a handled error. No message is shown, and
            // the page stays where it was.
            Crashes.TrackError(ex);
        }

    }
}
