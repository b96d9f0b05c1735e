#nullable disable
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Models;
using FieldSeekerMAUI.ViewModels;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;
using Grid = Microsoft.Maui.Controls.Grid;
using Image = Microsoft.Maui.Controls.Image;
using Newtonsoft.Json;
using Microsoft.Maui.Devices;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation
{
    /// <summary>
    /// Fills in, in place, the keys the site visit page reads, and returns the same dictionary.
    /// FeaturesType, FieldTech, PageTitle, InfoTitle and the center point are always overwritten.
    /// HABITAT and Name are only added when missing. REQADDR1 and FeatureGeometry must be present
    /// as keys, because they are read with the indexer.
    /// </summary>
    public static Dictionary<string, object> getSiteVisitData(Dictionary<string, object> AttributesValueDictionary)
    {
        if(AttributesValueDictionary is not null && !AttributesValueDictionary.ContainsKey("FeaturesType"))
        {
            // Any location type other than line, polygon or point is recorded as ServicePoint.
            if (NewLocationType == NewLocationType.LineLocation)
                AttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Line.ToString());
            else if (NewLocationType == NewLocationType.PolygonLocation)
                AttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Polygon.ToString());
            else if (NewLocationType == NewLocationType.PointLocation)
                AttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            else
                AttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.ServicePoint.ToString());
        }
        else
        {
            if (NewLocationType == NewLocationType.LineLocation)
                AttributesValueDictionary["FeaturesType"] = AppConstant.GeomType.Line.ToString();
            else if (NewLocationType == NewLocationType.PolygonLocation)
                AttributesValueDictionary["FeaturesType"] = AppConstant.GeomType.Polygon.ToString();
            else if (NewLocationType == NewLocationType.PointLocation)
                AttributesValueDictionary["FeaturesType"] = AppConstant.GeomType.Point.ToString();
            else
                AttributesValueDictionary["FeaturesType"] = AppConstant.GeomType.ServicePoint.ToString();
        }

        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
        {
            AttributesValueDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
        }
        else
        {
            AttributesValueDictionary[AppSetting.Field.FieldTech] = AppSetting.FieldTech;
        }

        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("PageTitle"))
        {
            AttributesValueDictionary.Add("PageTitle", "Site Visit");
        }
        else
        {
            AttributesValueDictionary["PageTitle"] = "Site Visit";
        }
        // An existing HABITAT value is kept. When missing, it is set to the field name itself.
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey(AppSetting.Field.HABITAT))
        {
            AttributesValueDictionary.Add(AppSetting.Field.HABITAT, AppSetting.Field.HABITAT);
        }
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("InfoTitle"))
        {
            AttributesValueDictionary.Add("InfoTitle", "Inspection");
        }
        else
        {
            AttributesValueDictionary["InfoTitle"] = "Inspection";
        }

        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey(AppSetting.Field.Name))
        {
            // The cast needs REQADDR1 to hold a string or null. A blank or whitespace address adds
            // no Name.
            if (!string.IsNullOrWhiteSpace((string)AttributesValueDictionary[AppSetting.Field.REQADDR1]))
            {
                AttributesValueDictionary.Add(AppSetting.Field.Name, AttributesValueDictionary[AppSetting.Field.REQADDR1]);
            }
        }
        // The center is the middle of the bounding extent, not of the shape. For a line from (0,0)
        // to (10,4) it is (5,2). For a U-shaped polygon it can fall outside the polygon.
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
        {
            if (AttributesValueDictionary["FeatureGeometry"] is not null)
            {
                Geometry _Geometry = AttributesValueDictionary["FeatureGeometry"] as Geometry;
                _Geometry = _Geometry.Extent.GetCenter();
                AttributesValueDictionary.Add("FeatureCenterPointGeometry", _Geometry);
            }
        }
        else
        {
            if (AttributesValueDictionary["FeatureGeometry"] is not null)
            {
                Geometry _Geometry = AttributesValueDictionary["FeatureGeometry"] as Geometry;
                _Geometry = _Geometry.Extent.GetCenter();
                AttributesValueDictionary["FeatureCenterPointGeometry"] = _Geometry;
            }
        }

        return AttributesValueDictionary;
    }

    #region MoveToButton
    /// <summary>
    /// The event is raised before FeaturesSubmitModel is filled. The page is then popped, and the
    /// stored "MoveTo" mode, storm drain layer and attributes describe the move to whatever handles
    /// it after the pop. SelectedFeatureLayer becomes null if the stored value is not a
    /// FeatureLayer.
    /// </summary>
    private async void MoveToButton_Clicked(object sender, TappedEventArgs e)
    {
        OnMoveStormDrain.Invoke(this, EventArgs.Empty);
        FeaturesSubmitModel.FeatureMode = "MoveTo";
        FeaturesSubmitModel.LayerName = AppSetting.Layers.StormDrain;
        FeaturesSubmitModel.FeatureAtteributesDictionary = ObjAttributesValueDictionary;
        FeaturesSubmitModel.FFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
        await Navigation.PopAsync();
    }
    #endregion

    #region Activity Button 
    /// <summary>
    /// Offers related records for the location type. When the TimeCard layer exists, each list
    /// includes the activity-and-time options. A null choice ends the handler without adding
    /// anything.
    /// </summary>
    private async void ActivityButton_Clicked(object sender, TappedEventArgs e)
    {
        var selectedActivityType = string.Empty;
        if (NewLocationType == NewLocationType.LandingCountLocation)
        {
            string actionTitle = string.Empty;
            if (await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard))
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.LandingCountActivityTool);
            }
            else
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.LandingCountTool);
            }
            if (actionTitle is null)
            {
                return;
            }
            else
            {
                BtnActivities_Clicked(actionTitle);
            }
        }
        else if (NewLocationType == NewLocationType.TrapLocation)
        {
            string actionTitle = string.Empty;
            if (await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard))
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.TrapLocationActivityTool);
            }
            else
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.TrapLocationTool);
            }
            if (actionTitle is null)
            {
                return;
            }
            else
            {
                BtnActivities_Clicked(actionTitle);
            }
        }
        else if (NewLocationType == NewLocationType.ULVLocation)
        {
        }
        else if (NewLocationType == NewLocationType.RodentLocation)
        {
            string actionTitle = string.Empty;
            // Rodent records need both the RodentInspection layer and the
            // EnableRodentRelatedRecord setting. Otherwise the worker only gets an alert.
            if (await Common.GetLayerExistenceByName(AppSetting.Layers.RodentInspection) && AppSetting.EnableRodentRelatedRecord)
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.RodentActivityTool);
                if (actionTitle is null)
                {
                    return;
                }
                else
                {
                    BtnActivities_Clicked(actionTitle);
                }

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert!", "No related relationship exist", "Ok");
            }
        }
        else if (NewLocationType == NewLocationType.SampleLocation)
        {
            string actionTitle = string.Empty;
            if (await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard))
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.SampleLocationActivityTool);
            }
            else
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.SampleLocationTool);
            }
            if (actionTitle is null)
            {
                return;
            }
            else
            {
                BtnActivities_Clicked(actionTitle);
            }
        }
        else if (NewLocationType == NewLocationType.TrapLocation)
        {
            string actionTitle = string.Empty;
            if (await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard))
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.TrapLocationActivityTool);
            }
            else
            {
                actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, AppConstant.TrapLocationTool);
            }
            if (actionTitle is null)
            {
                return;
            }
            else
            {
                BtnActivities_Clicked(actionTitle);
            }
        }
        else if (NewLocationType == NewLocationType.ServiceRequestLocation)
        {
            string actionTitle = string.Empty;
            // Picks one of four lists from two tests: whether the TimeCard layer exists and
            // whether rodent related records are enabled.
            string[] list = await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard)
            ? AppSetting.EnableRodentRelatedRecord ? AppConstant.SRActivityToolWithRodent : AppConstant.SRActivityTool
            : AppSetting.EnableRodentRelatedRecord ? AppConstant.SRToolWithRodent : AppConstant.SRTool;
            actionTitle = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, list);
            if(actionTitle is not null)
            {
                BtnActivities_Clicked(actionTitle);
            }
        }
        else
        {
            List<RelationshipInfo> relationshipInfos = null;
            FeatureLayer featureLayer = new FeatureLayer();
            GeodatabaseFeatureTable geodatabaseFeatureTable = null;
            ServiceFeatureTable serviceFeatureTable = null;
            ArcGISFeature QAfeauture = null;
            // A stored ArcGISFeature wins over the stored layer as the source of the feature
            // table.
            if (ObjAttributesValueDictionary.ContainsKey("SelectedArcGISFeature"))
            {
                QAfeauture = ObjAttributesValueDictionary["SelectedArcGISFeature"] as ArcGISFeature;
            }
            else if (ObjAttributesValueDictionary.ContainsKey("SelectedFeatureLayer") && ObjAttributesValueDictionary["SelectedFeatureLayer"] is not null)
            {
                featureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
            }


            if (AppSetting.IsOffline)
            {
                if (QAfeauture is not null)
                {
                    geodatabaseFeatureTable = QAfeauture.FeatureTable as GeodatabaseFeatureTable;
                }
                else if (AppSetting.searchFeatureTable is not null)
                {
                    geodatabaseFeatureTable = AppSetting.searchFeatureTable as GeodatabaseFeatureTable;
                }
                else
                {
                    geodatabaseFeatureTable = featureLayer.FeatureTable as GeodatabaseFeatureTable;
                }

                relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
            }
            else
            {
                if (QAfeauture is not null)
                {
                    serviceFeatureTable = QAfeauture.FeatureTable as ServiceFeatureTable;
                }
                else
                {
                    serviceFeatureTable = featureLayer.FeatureTable as ServiceFeatureTable;
                }

                relationshipInfos = serviceFeatureTable.LayerInfo.RelationshipInfos.ToList();
            }

            // ActionSheet Title options
            string[] fixedList = AppConstant.PointLinePolygonQAActivityTool;
            List<string> relatedList = fixedList.ToList();
            if (relationshipInfos is not null)
            {
                // "Service Request" is added once for each relationship named ServiceRequest.
                foreach (var info in relationshipInfos)
                {
                    if (info.Name == "ServiceRequest")
                    {
                        relatedList.Add("Service Request");
                    }
                }
            }
            
            var QAMosquitoLayerExist = await Common.GetLayerExistenceByName(AppSetting.Layers.QAMosquitoInspection);
            var timeCardlayerExist = await Common.GetLayerExistenceByName(AppSetting.Layers.TimeCard);

            if (QAMosquitoLayerExist && timeCardlayerExist)
            {
                selectedActivityType = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, relatedList.ToArray());
            }
            else
            {
                // "QA Activity" is offered only with the QAMosquitoInspection layer, and
                // "Activities and Time" only with the TimeCard layer. Remove takes out the first
                // match and does nothing when the entry is absent.
                if (QAMosquitoLayerExist)
                {
                    relatedList.Remove("Activities and Time");
                    selectedActivityType = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, relatedList.ToArray());
                }
                else if (timeCardlayerExist)
                {
                    relatedList.Remove("QA Activity");
                    selectedActivityType = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, relatedList.ToArray());
                }
                else
                {
                    // A separate copy is trimmed here, so relatedList keeps both entries.
                    List<string> tempList = relatedList.ToList();
                    tempList.Remove("QA Activity");
                    tempList.Remove("Activities and Time");
                    selectedActivityType = await CurrentPage.Instance.DisplayActionSheet("Select your choice", "Cancel", null, tempList.ToArray());
                }
            }

            
            if (selectedActivityType == null)
            {
                return;
            }
            else
            {
                BtnActivities_Clicked(selectedActivityType);
            }
        }
    }

    // Another code base's activity routing by layer name; the Activity button uses BtnActivities_Clicked (.OpenActivity).
#if OTHER_CODEBASE_FORM
    /// <summary>
    /// Type is the action sheet title. It routes only when it equals one of the layer name
    /// constants. Any other title opens the generic editor with Type as the layer name.
    /// </summary>
    public async void AddActivity(string Type)
    {
        string? featureType = ObjAttributesValueDictionary["FeaturesType"].ToString();
        if (Type == AppSetting.Layers.LandingCountLayer)
        {
            Esri.ArcGISRuntime.Geometry.Geometry geometry = ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
            // The copy leaves the form's dictionary intact. The geometry goes to the page as its
            // own argument, and the source feature's GLOBALID and the page title are not passed
            // into the new record's JSON.
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            CopiedAttributesValue.Remove("FeatureGeometry");
            CopiedAttributesValue.Remove(AppSetting.Field.AccessibilityField);
            CopiedAttributesValue.Remove(AppSetting.Field.GLOBALID);
            CopiedAttributesValue.Remove("PageTitle");
            CopiedAttributesValue.Remove("SelectedFeatureLayer");
            CopiedAttributesValue.Remove("SelectedArcGISFeature");
            CopiedAttributesValue.Remove("ImageMemoryStreamList");
            var jsonString = System.Text.Json.JsonSerializer.Serialize(CopiedAttributesValue);
            ActivityTimePage __ActivityTimePage = new ActivityTimePage(geometry, SelectedFeatureLayer, AppSetting.Layers.LandingCountLayer, jsonString);
            await Navigation.PushAsync(__ActivityTimePage);
        }
        else if (Type == AppSetting.Layers.LandingCountActivityLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            // The editor gets a shallow copy, so keys it adds or removes do not change this form's
            // dictionary. Values such as geometry and layers are still shared.
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            // The handler waits until the bottom sheet has a positive width before it starts the
            // add, so the command runs only after layout. It detaches itself when it runs, so
            // later size changes do not run the command again.
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            two_part_popup popup = new two_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            // Only an ArcGISFeature result counts as a save. Any other result, including null,
            // leaves the navigation stack untouched. On a save, the first pop runs, then
            // FeatureLayerUpdator is disposed, then the second pop runs, all without animation.
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.RodentLocationLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            single_part_popup popup = new single_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.TrapLocationLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            tree_part_popup popup = new tree_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.SampleLocationLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            single_part_popup popup = new single_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.SampleLocationActivityLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            two_part_popup popup = new two_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.TrapLocationActivityLayer)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            two_part_popup popup = new two_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else if (Type == AppSetting.Layers.ServiceRequestLayerName)
        {
            Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
            CurrentPage currentPage = CurrentPage.Instance;
            Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
            MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
            EventHandler onSizeChanged = null;
            being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
            {
                if (
                    being_Editor_BottomSheet.Width > 0
                    )
                {
                    being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                    editor.AddActivityCommand.Execute(Type);
                }
            };
            currentPage.Content = being_Editor_BottomSheet;
            two_part_popup popup = new two_part_popup(currentPage);
            var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);
            if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
            {
                await Navigation.PopAsync(false);
                Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                await Navigation.PopAsync(false);
            }
        }
        else
        {
                Editor_BottomSheet being_Editor_BottomSheet = Editor_BottomSheet.GetInstance(this);
                CurrentPage currentPage = CurrentPage.Instance;
                Dictionary<string, object> CopiedAttributesValue = new(ObjAttributesValueDictionary);
                MainEditorViewModel editor = new(currentPage, CopiedAttributesValue, true);
                // Only this fallback sets LayerName, because the choice is not one of the known
                // layers.
                editor.LayerName = Type;

                EventHandler onSizeChanged = null;
                being_Editor_BottomSheet.SizeChanged += onSizeChanged = (object? sender, EventArgs e) =>
                {
                    if (
                        being_Editor_BottomSheet.Width > 0
                        )
                    {
                        being_Editor_BottomSheet.SizeChanged -= onSizeChanged;
                        editor.AddActivityCommand.Execute(Type);
                    }
                };
                currentPage.Content = being_Editor_BottomSheet;

                two_part_popup  popup = new two_part_popup(currentPage);
                var result = await currentPage.ShowPopupAsync(popup, CommunityToolkit.Maui.Core.PopupOptions.Empty);

                if ((result as Esri.ArcGISRuntime.Data.ArcGISFeature) is not null)
                {
                    await Navigation.PopAsync(false);
                    Editor_BottomSheet.FeatureLayerUpdator.Dispose();
                    await Navigation.PopAsync(false);
                }
        }

    }
#endif

    /// <summary>
    /// Reloads the feature after a site visit is saved and rebuilds the form from the fresh
    /// attributes, keeping the selected feature, features type and media.
    /// </summary>
    private async void SiteVisitPage_OnSiteVisitSaved(object? sender, string e)
    {
        QueryParameters queryParameters = new QueryParameters();
        SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
        // The ObjectId is forced through Convert.ToInt32, so the clause is always a bare number,
        // for example "<ObjectId field> = 42". The feature must still exist: FirstOrDefault gives
        // null when nothing matches, and Feature.Attributes is read without a check.
        queryParameters.WhereClause = $"{AppSetting.Field.ObjectId} = {Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId])}";
        // Offline, the query uses the selected layer's geodatabase table, or
        // AppSetting.searchFeatureTable when no layer is stored. Online, LoadAll asks for every
        // field so the rebuilt form is not limited to the default field set.
        var Feature = AppSetting.IsOffline
        ? SelectedFeatureLayer is not null
        ? (await ((GeodatabaseFeatureTable)SelectedFeatureLayer.FeatureTable).QueryFeaturesAsync(queryParameters)).FirstOrDefault()
        : (await ((GeodatabaseFeatureTable)AppSetting.searchFeatureTable).QueryFeaturesAsync(queryParameters)).FirstOrDefault()
        : (await ((ServiceFeatureTable)SelectedFeatureLayer.FeatureTable).QueryFeaturesAsync(queryParameters, QueryFeatureFields.LoadAll)).FirstOrDefault();

        Dictionary<String, Object> attributes = new Dictionary<string, object>(Feature.Attributes);
        attributes.Add("FeatureGeometry", Feature.Geometry);
        attributes.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
        attributes.Add("SelectedFeatureLayer", SelectedFeatureLayer);
        // The current media dictionary is passed along so attachments added before the site visit
        // stay with the rebuilt form.
        attributes.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);

        if(ObjAttributesValueDictionary.ContainsKey("SelectedArcGISFeature"))
        {
            attributes.Add("SelectedArcGISFeature", ObjAttributesValueDictionary["SelectedArcGISFeature"]);
        }
        if (ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
        {
            attributes.Add("FeaturesType", ObjAttributesValueDictionary["FeaturesType"]);
        }

        #region CodeForEdit Locaion

        // The shared Common form state is reset before the form is rebuilt, so pickers, dates and
        // attributes from the previous build do not carry over.
        Common.Attributes = new Dictionary<string, object>();
        Common.ObjPickerHelperList = new List<PickerHelper>();
        Common.DateAndTimeList = new List<Dates>();
        SymbologyDictionary = new Dictionary<string, string>();
        Common.DisableBackOption(this, true);
        Common.DisableNavigationBar(this, true);
        MainFormLayout = MainFormStackLayout;
        ObjAttributesValueDictionary = attributes;
        #endregion


        if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.Count > 0)
        {
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
            {
                // LOCTYPE is set from NewLocationType as PT, PL or LN. Any other location type
                // leaves an existing LOCTYPE as it is and adds none.
                if (!attributes.ContainsKey(AppSetting.Field.LOCTYPE))
                {
                    if (NewLocationType == NewLocationType.PointLocation)
                    {
                        ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "PT");
                    }
                    else if (NewLocationType == NewLocationType.PolygonLocation)
                    {
                        ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "PL");
                    }
                    else if (NewLocationType == NewLocationType.LineLocation)
                    {
                        ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "LN");
                    }
                }
                else
                {
                    if (NewLocationType == NewLocationType.PointLocation)
                    {
                        ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "PT";
                    }
                    else if (NewLocationType == NewLocationType.PolygonLocation)
                    {
                        ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "PL";
                    }
                    else if (NewLocationType == NewLocationType.LineLocation)
                    {
                        ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "LN";
                    }
                }

                Featuresmode = Convert.ToString(ObjAttributesValueDictionary["FeaturesMode"]);
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Status))
                {
                    ReqStatus = Convert.ToString(ObjAttributesValueDictionary[AppSetting.Field.Status]);
                }
            }
            // Existing children are cleared first, so GetLayerFeatures does not add a second
            // copy of every field.
            MainFormLayout.Children.Clear();
            await GetLayerFeatures();
        }
    }

    private  void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        if (Featuresmode != AppConstant.FeaturesMode.Create.ToString())
        {
            // Outside create mode, an empty count blocks viewing unless the form is in edit mode.
            // This depends on SetImageCount writing "0" as the button text. In create mode, adding
            // is always allowed.
            if (CountBtn.Text == "0" && !IsEditFlag)
            {
                DisplayAlert("Attachment not found!", "No attachment available for this location", "OK");
                return;
            }
            AddMedia();
        }
        else
        {
            AddMedia();
        }
    }

    async void AddMedia(bool isInside = false)
    {
        // When media already exists, the gallery opens instead of the picker. Passing isInside as
        // true always goes to the picker.
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0 && !isInside)
        {
            CreateImagGallery();
        }
        else
        {
                var selectedFileOption = await CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null,
                AppConstant.fileOptions);
                
                if (selectedFileOption == "Cancel") return;
                // The index must follow the order of AppConstant.fileOptions: 0 photo, 1 video, 2
                // PDF, 3 documents, 4 spreadsheets. A choice not in the list gives -1 and falls to
                // default, so nothing happens.
                var position = AppConstant.fileOptions.ToList().IndexOf(selectedFileOption);
                // The allowed extensions are cleared before each choice, so types from an earlier
                // pick are never accepted. AddPDF handles every non-photo file.
                fileExtension.Clear();
                switch (position)
                {
                    case 0:
                        TakePicture();
                        break;
                    case 1:
                        fileExtension.Add("MP4");
                        fileExtension.Add("AVI");
                        fileExtension.Add("MOV");
                        AddPDF();
                        break;
                    case 2:
                        fileExtension.Add("PDF");
                        AddPDF();
                        break;
                    case 3:
                        fileExtension.Add("DOC");
                        fileExtension.Add("DOCX");
                        fileExtension.Add("RTF");
                        fileExtension.Add("TXT");
                        AddPDF();
                        break;
                    case 4:
                        fileExtension.Add("XLS");
                        fileExtension.Add("XLSX");
                        fileExtension.Add("CSV");
                        AddPDF();
                        break;
                    default:
                        break;
                }
            
        }
    }

    async void AddPDF()
    {
        try
        {
            string FilePath = string.Empty;
            string checkFileExtension = string.Empty;

            var result = await FilePicker.PickAsync();
            if (result == null) return;
            // The extension is the text after the last dot, compared in lower case, so
            // "Report.Pdf" matches PDF. A name with no dot uses the whole name as its extension.
            string[] arr = result.FileName.Split('.');
            checkFileExtension = arr[arr.Length - 1];
            checkFileExtension = checkFileExtension.ToLower();
            bool temp = false;
            for (int i = 0; i < fileExtension.Count; i++)
            {
                if (checkFileExtension == fileExtension[i].ToLower())
                {
                    temp = true;
                    break;
                }
            }

            if (!temp)
            {
                await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                return;
            }
                var stream = await result.OpenReadAsync();
                System.IO.MemoryStream path = new System.IO.MemoryStream();
                // After CopyTo, the stored stream's position is at its end. Any reader of
                // ObjImageStreamDictionaryLis must rewind it before reading.
                stream.CopyTo(path);
                Byte[] bytes = path.ToArray();
                FilePath = result.FullPath;
                // Files are keyed by the current date-time text plus the upper-case extension.
                // Dictionary.Add throws on a repeated key, so two files with the same timestamp
                // text are not both kept. The catch reports it to App Center.
                var fileName = Common.GetCurrentDateTime().ToString() + "." + checkFileExtension.ToUpper();
                ObjImageStreamDictionaryLis.Add(fileName, path);
                // SortImageDictionary returns the dictionary that is then stored, so the field is
                // replaced, not sorted in place.
                ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(fileName, bytes);
                // The file path map uses the same key as the stream map. If an earlier step
                // throws, this entry is not written.
                ObjImageFilePath.Add(fileName, FilePath);
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }
    }
    #endregion

    #region MediaFunctionality
    async void TakePicture()
    {
        try
        {
            // IsUpdate is set before the sheet opens, so it stays true even when the user cancels.
            IsUpdate = true;        
            var pickedItem = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null,
               AppConstant.MediaOptions);
            if (pickedItem == "Cancel") return;

            // The index must follow the order of AppConstant.MediaOptions: 0 camera, 1 gallery.
            // Any other result does nothing.
            switch (Array.IndexOf(AppConstant.MediaOptions, pickedItem))
            {
                case 0:
                    TakePictureByCamera();
                    break;
                case 1:
                    TakePictureFromGallery();
                    break;
            }
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }
      
        
    }
    
    async void TakePictureFromGallery()
    {
        try
        {
            string FilePath = string.Empty;
            await Task.Delay(TimeSpan.FromMilliseconds(100));
            var photoFile = await MediaPicker.PickPhotoAsync();
            if (photoFile == null) 
                return;
            var stream = await photoFile.OpenReadAsync();
            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            Byte[] bytes = memoryStream.ToArray();
            // The path is built from the cache directory and the picked name. Nothing is written
            // to it here.
            FilePath = Path.Combine(FileSystem.CacheDirectory, photoFile.FileName);
            // Photos are always named with the PointLocation layer name, a timestamp and ".png",
            // whatever the picked file's format.
            var fileName = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime().ToString() + ".png";
            ObjImageStreamDictionaryLis.Add(fileName, memoryStream);
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(fileName, bytes);
            ObjImageFilePath.Add(fileName, FilePath);
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }

    }


    async void TakePictureByCamera()
    {
        try
        {
            string FilePath = string.Empty;
            await Task.Delay(TimeSpan.FromMilliseconds(100));
            // Camera capture is only attempted on iOS and Android. On any other platform the call
            // does nothing.
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                var photoFile = await MediaPicker.CapturePhotoAsync();
                if (photoFile == null) 
                    return;
                var stream = await photoFile.OpenReadAsync();
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                Byte[] bytes = memoryStream.ToArray();
                FilePath = Path.Combine(FileSystem.CacheDirectory, photoFile.FileName);
                var fileName = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime().ToString() + ".png";
                ObjImageStreamDictionaryLis.Add(fileName, memoryStream);
                ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(fileName, bytes);
                ObjImageFilePath.Add(fileName, FilePath);
            }

        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }

    }
    #endregion
}
