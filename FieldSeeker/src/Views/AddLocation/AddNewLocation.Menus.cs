using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Graphics;
using FieldSeeker.Models;
using FieldSeeker.Controls;
using Microsoft.Maui.Dispatching;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Enums;
using FieldSeeker.Views.ActivityHistory;
using Esri.ArcGISRuntime.Geometry;
using MauiPopup;
using Microsoft.Maui.Layouts;


#if ANDROID
using PlatformView = Microsoft.Maui.Platform.ContentViewGroup;
#elif IOS || MACCATALYST
using PlatformView = Microsoft.Maui.Platform.ContentView;
#elif WINDOWS
using PlatformView = Microsoft.Maui.Platform.ContentPanel;
#endif
using MauiPopup.Views;


namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    #region ExpanderChanged event
    /// <summary>
    /// Change Image dependeing on the menu collapse and expand.
    /// </summary>
    /// <param name="sender">Button instance</param>
    /// <param name="e"><see cref="CommunityToolkit.Maui.Core.ExpandedChangedEventArgs"/></param>
    private void dynamicFloater_ExpandedChanged(object sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        if (this.dynamicFloater.IsExpanded)
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            expanderImage.HeightRequest = expanderImage.WidthRequest = 30;
        }
        else
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            expanderImage.HeightRequest = expanderImage.WidthRequest = 30;
        }
    }
    #endregion

    #region Navigation Button Clicked event
    private void NavigationFrame_Tapped(object sender, TappedEventArgs e)
    {
        if (ObjAttributesValueDictionary["FeatureGeometry"] != null && IsNavigation)
        {
            Common.ShowDirection(ObjAttributesValueDictionary["FeatureGeometry"] as Geometry);
        }
    }
    #endregion 

    #region EditMenu Visibility
    /// <summary>
    /// display edit menu
    /// </summary>
    private void EditMenuVisibility()
    {
        if (AppSetting.EnterpriseAttachmentVisibility)
        {
            IsAttachment = false;
        }
        if (IsAttachment)
        {
				if (NewLocationType == NewLocationType.ServiceRequestLocation)
                {
					if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Status))
					{
						if (ObjAttributesValueDictionary[AppSetting.Field.Status] != null)
						{
							if (ObjAttributesValueDictionary[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.Assigned.ToString())
							{
								NavigationFrame.IsVisible = true;
								ActivityFrameVisibility.IsVisible = true;
								HistoryFrameVisibility.IsVisible = true;
								AttachmentFrameVisibility.IsVisible = true;
								MoveToFrameVisibility.IsVisible = false;
							}
							else if (ObjAttributesValueDictionary[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.Closed.ToString())
							{
								NavigationFrame.IsVisible = true;
								HistoryFrameVisibility.IsVisible = true;
								NavigationFrame.IsVisible = true;
								ActivityFrameVisibility.IsVisible = false;
								MoveToFrameVisibility.IsVisible = false;
							}
							else
							{
								NavigationFrame.IsVisible = true;
								AttachmentFrameVisibility.IsVisible = true;
								HistoryFrameVisibility.IsVisible = false;
								ActivityFrameVisibility.IsVisible = false;
								MoveToFrameVisibility.IsVisible = false;
							}
						}

					}
				}
				else if (NewLocationType == NewLocationType.StormDrainLocation)
				{
					NavigationFrame.IsVisible = true;
					HistoryFrameVisibility.IsVisible = true;
					AttachmentFrameVisibility.IsVisible = true;
					ActivityFrameVisibility.IsVisible = false;  
					MoveToFrameVisibility.IsVisible = false;
					if (AppSetting.TechAllowEdit)
					{
						MoveToFrameVisibility.IsVisible = true;
					}
				}
				else
				{
					NavigationFrame.IsVisible = true;
					ActivityFrameVisibility.IsVisible = true;
					HistoryFrameVisibility.IsVisible = true;
					AttachmentFrameVisibility.IsVisible = true;
					MoveToFrameVisibility.IsVisible = false;
				}

        }
        else
        {
			if (NewLocationType == NewLocationType.StormDrainLocation || NewLocationType == NewLocationType.PTALocation)
			{
				if(NewLocationType == NewLocationType.StormDrainLocation)
                {
					NavigationFrame.IsVisible = true;
					HistoryFrameVisibility.IsVisible = true;
					ActivityFrameVisibility.IsVisible = false;
					AttachmentFrameVisibility.IsVisible = false;
					MoveToFrameVisibility.IsVisible = false;
					if (AppSetting.TechAllowEdit)
					{
						MoveToFrameVisibility.IsVisible = true;
					}
				}
				else
				{
						NavigationFrame.IsVisible = true;
						HistoryFrameVisibility.IsVisible = false;
						ActivityFrameVisibility.IsVisible = false;
						AttachmentFrameVisibility.IsVisible = false;
						MoveToFrameVisibility.IsVisible = false;
				}
			}
			else
			{
						NavigationFrame.IsVisible = true;
					HistoryFrameVisibility.IsVisible = true;
					ActivityFrameVisibility.IsVisible = true;
					AttachmentFrameVisibility.IsVisible = false;
					MoveToFrameVisibility.IsVisible = false;
			}
        }
    }
	#endregion

	#region Main Menu Visibility
	private void MainMenuVisibility()
	{
		DeleteFrameVisibility.IsVisible = false;
		EditFormFrameVisibility.IsVisible = false;	
		if (AppSetting.EnterpriseAttachmentVisibility)
		{
			IsAttachment = false;
		}
		if (IsAttachment)
		{
			NavigationFrame.IsVisible = true;
			AttachmentFrameVisibility.IsVisible = true;
			ActivityFrameVisibility.IsVisible = false;
			HistoryFrameVisibility.IsVisible = false;
				MoveToFrameVisibility.IsVisible = false;
		}
		else
		{
			ExpanderVisibility.IsVisible = false;
			NavigationFrame.IsVisible = true;
			AttachmentFrameVisibility.IsVisible = false;
			ActivityFrameVisibility.IsVisible = false;
			HistoryFrameVisibility.IsVisible = false;
				MoveToFrameVisibility.IsVisible = false;
		}
	}
	#endregion

	#region  History Button Clicked event
	private async void HistoryButton_Clicked(object sender, TappedEventArgs e)
	{
		_formAttributes.Clear();
		foreach (var item in Common.Attributes)
		{
			_formAttributes.Add(item.Key, item.Value);
		}

		_formPickerList.Clear();
		_formPickerList.AddRange(Common.ObjPickerHelperList);

		_formDateTimeList.Clear();
		_formDateTimeList.AddRange(Common.DateAndTimeList);

		Dictionary<string, object> objAttributesDictionary = new Dictionary<string, object>();
		foreach (var item in ObjAttributesValueDictionary)
		{
			objAttributesDictionary.Add(item.Key, item.Value);
		}
		if (NewLocationType == NewLocationType.LandingCountLocation)
		{
			LandingCountInformation ObjModalInformation = new LandingCountInformation();
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.Name))
			{
				if (objAttributesDictionary[AppSetting.Field.Name] != null)
				{
					ObjModalInformation.LOCATIONNAME = objAttributesDictionary[AppSetting.Field.Name].ToString();
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer"))
			{
				if (objAttributesDictionary["SelectedFeatureLayer"] != null)
				{
					var queryParams = new QueryParameters
					{
						WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId])
                        ,
						ReturnGeometry = false
					};
					FeatureQueryResult? feasureRequestResult = null;
					if (AppSetting.IsOffline)
					{
						await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
						feasureRequestResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
					}
					else
					{
						var tableServiceItem = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
						feasureRequestResult = await tableServiceItem.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
					}
					foreach (ArcGISFeature feature in feasureRequestResult)
					{
						ObjModalInformation.SelectedArcGISFeature = feature;
					}
				}
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, IsEditFlag));
		}
		else if (NewLocationType == NewLocationType.SampleLocation)
		{
			SampleCollectionInformation ObjSampleCollectionInformation = new SampleCollectionInformation();
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjSampleCollectionInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.Name))
			{
				if (objAttributesDictionary[AppSetting.Field.Name] != null)
				{
					ObjSampleCollectionInformation.LOCATIONNAME = objAttributesDictionary[AppSetting.Field.Name].ToString();
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjSampleCollectionInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer"))
			{
				if (objAttributesDictionary["SelectedFeatureLayer"] != null)
				{
					var queryParams = new QueryParameters
					{
						WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]),
						ReturnGeometry = false
					};
					FeatureQueryResult? feasureRequestResult = null;
					if (AppSetting.IsOffline)
					{
						await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
						feasureRequestResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
					}
					else
					{
						var tableServiceItem = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
						feasureRequestResult = await tableServiceItem.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
					}
					foreach (ArcGISFeature feature in feasureRequestResult)
					{
						ObjSampleCollectionInformation.SelectedArcGISFeature = feature;
					}
				}
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjSampleCollectionInformation,false));
		}
		else if (NewLocationType == NewLocationType.TrapLocation)
		{
			TrapDataInformation ObjModalInformation = new TrapDataInformation();
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.Name))
			{
				if (objAttributesDictionary[AppSetting.Field.Name] != null)
				{
					ObjModalInformation.LOCATIONNAME = objAttributesDictionary[AppSetting.Field.Name].ToString();
				}
			}

			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer"))
			{
				if (objAttributesDictionary["SelectedFeatureLayer"] != null)
				{
					var queryParams = new QueryParameters
					{
						WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]),
						ReturnGeometry = false
					};
					FeatureQueryResult? feasureRequestResult = null;
					if (AppSetting.IsOffline)
					{
						await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
						feasureRequestResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
					}
					else
					{
						var tableServiceItem = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
						feasureRequestResult = await tableServiceItem.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
					}
					foreach (ArcGISFeature feature in feasureRequestResult)
					{
						ObjModalInformation.SelectedArcGISFeature = feature;
					}
				}
			}
			
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, IsEditFlag));
		}
		else if (NewLocationType == NewLocationType.ServiceRequestLocation)
		{
			ServicesRequestInformation ObjModalInformation = new ServicesRequestInformation();
			ObjModalInformation.FeaturesType = layerType;
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.REQADDR1))
			{
				if (objAttributesDictionary[AppSetting.Field.REQADDR1] != null)
				{
					ObjModalInformation.LOCATIONNAME = objAttributesDictionary[AppSetting.Field.REQADDR1].ToString();
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
			{
				if (objAttributesDictionary[AppSetting.Field.ObjectId] != null)
				{
					ObjModalInformation.OBJECTID = Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer"))
			{
				if (objAttributesDictionary["SelectedFeatureLayer"] != null)
				{
					var queryParams = new QueryParameters
					{
						WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]),
						ReturnGeometry = false
					};
					FeatureQueryResult? feasureRequestResult = null;
					if (AppSetting.IsOffline)
					{
						await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
						feasureRequestResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
					}
					else
					{
						var tableServiceItem = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
						feasureRequestResult = await tableServiceItem.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
					}
					foreach (ArcGISFeature feature in feasureRequestResult)
					{
						ObjModalInformation.SelectedArcGISFeature = feature;
					}
				}
			}
			ObjModalInformation.ImageMemoryStreamList = objAttributesDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
			ObjModalInformation.SiteVisitValueDictionary = getSiteVisitData(objAttributesDictionary);
			if (!ObjModalInformation.SiteVisitValueDictionary.ContainsKey("FeaturesMode"))
			{
				ObjModalInformation.SiteVisitValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
			}
			else
			{
				ObjModalInformation.SiteVisitValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, IsEditFlag));
		}
		else if (NewLocationType == NewLocationType.StormDrainLocation)
		{
			StormDrainInformation ObjModalInformation = new StormDrainInformation();
			ObjModalInformation.FeaturesType = layerType;
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
			{
				if (objAttributesDictionary[AppSetting.Field.ObjectId] != null)
				{
					ObjModalInformation.OBJECTID = Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, false));
		}
		else if (NewLocationType == NewLocationType.RodentLocation)
		{
			RodantLocationModel ObjModalInformation = new RodantLocationModel();
			ObjModalInformation.FeaturesType = layerType;
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
			{
				if (objAttributesDictionary[AppSetting.Field.ObjectId] != null)
				{
					ObjModalInformation.OBJECTID = Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, false));
		}
		else
		{
			PointLocationFeaturesInformation ObjModalInformation = new PointLocationFeaturesInformation();
			ObjModalInformation.FeaturesType = layerType;
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
			{
				if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
				{
					ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.Name))
			{
				if (objAttributesDictionary[AppSetting.Field.Name] != null)
				{
					ObjModalInformation.NAME= Convert.ToString(objAttributesDictionary[AppSetting.Field.Name].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature"))
			{
				if (objAttributesDictionary["SelectedArcGISFeature"] != null)
				{
					ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
				}
			}
			else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer"))
			{
				if (objAttributesDictionary["SelectedFeatureLayer"] != null)
				{
					var queryParams = new QueryParameters
					{
						WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]),
						ReturnGeometry = false
					};
					FeatureQueryResult? feasureRequestResult = null;
					if (AppSetting.IsOffline)
					{
						await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
						feasureRequestResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
					}
					else
					{
						var tableServiceItem = await Common.GetServiceFeatureTableByName(layerType, WebMapModel.Webmap);
						feasureRequestResult = await tableServiceItem.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
					}
					foreach (ArcGISFeature feature in feasureRequestResult)
					{
						ObjModalInformation.SelectedArcGISFeature = feature;
					}
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
			{
				if (objAttributesDictionary[AppSetting.Field.ObjectId] != null)
				{
					ObjModalInformation.OBJECTID = Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId].ToString());
				}
			}
			if (objAttributesDictionary.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
			{
				if (objAttributesDictionary[AppSetting.Field.NEXTACTIONDATESCHEDULED] != null)
				{
					ObjModalInformation.NEXTACTIONDATESCHEDULED = objAttributesDictionary[AppSetting.Field.NEXTACTIONDATESCHEDULED].ToString() ;
				}
			}
			ObjModalInformation.ImageMemoryStreamList = objAttributesDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
			ObjModalInformation.SiteVisitValueDictionary = getSiteVisitData(objAttributesDictionary);
			if (!ObjModalInformation.SiteVisitValueDictionary.ContainsKey("FeaturesMode"))
			{
				ObjModalInformation.SiteVisitValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
			}
			else
			{
				ObjModalInformation.SiteVisitValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
			}
			await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation, geometryTypeLocal,IsEditFlag));
		}
	}
	#endregion
}
