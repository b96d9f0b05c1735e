using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Http;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using MauiPopup.Views;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.Text.Json;
using static FieldSeeker.Models.WebMapModel;
#if IOS
using UIKit;
using Foundation;
#endif
using Microsoft.Maui.Platform;
using Esri.ArcGISRuntime.ArcGISServices;

namespace FieldSeeker.Views.ServiceRequestManager;
using static FieldSeeker.Models.AppSetting;

public partial class AcceptedService : ContentPage
{
    private async void OnTrapData()
    {
        try
        {
            //Add parameter
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            else
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCATIONNAME))
                ObjAttributesValueDictionary.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.FieldTech))
                ObjAttributesValueDictionary.Add(Field.FieldTech, FieldTech);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PageTitle"))
                ObjAttributesValueDictionary.Add("PageTitle", "Trap Data");
            else
                ObjAttributesValueDictionary["PageTitle"] = "Trap Data";

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCTYPE))
                ObjAttributesValueDictionary.Add(Field.LOCTYPE, AppConstant.LocType.SR.ToString());

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.HABITAT))
                ObjAttributesValueDictionary.Add(Field.HABITAT, Field.HABITAT);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            else
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";


            await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, NewLocationType.TrapLocation , false, false, null), true);
        }
        catch (System.Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    private async void AddPDF()
    {
        try
        {
            string imageFile = string.Empty;
            string checkFileExtension = string.Empty;
            var file = await FilePicker.PickAsync(null);
            if (file == null)
                return;

            checkFileExtension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            checkFileExtension = checkFileExtension.ToLower();

            bool isFileValid = false;
            for (int i = 0; i < fileExtension.Count; i++)
            {
                if (checkFileExtension == fileExtension[i].ToLower())
                {
                    isFileValid = true;
                    break;
                }
            }
            if (!isFileValid)
            {
                await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                return;
            }

            var sourceStream = await file.OpenReadAsync();
            MemoryStream memoryStream = new MemoryStream();
            sourceStream.CopyTo(memoryStream);
            var attachmentData = memoryStream.ToArray();

            imageFile = file.FullPath;
            string imageName = Common.GetCurrentDateTime() + "." + checkFileExtension.ToUpper();
            ObjImageStreamDictionaryLis.Add(imageName, memoryStream);
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            AddImageToImageLayout(imageName, attachmentData);
            ObjImageFilePath.Add(imageName, imageFile);
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void ServiceRequestClose()
    {
        DateTime dateTime = DateTime.UtcNow;
        DateTime datetimeLocal = DateTime.Now;

        string datetime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day)
                                .Add(dateTime.TimeOfDay).ToString();

        string datetimeLocalString = new DateTime(datetimeLocal.Year, datetimeLocal.Month, datetimeLocal.Day)
                                .Add(datetimeLocal.TimeOfDay).ToString();

        DateTime date = Convert.ToDateTime(datetime);
        DateTime dateLocal = Convert.ToDateTime(datetimeLocalString);

        string reqProgramActions = string.Empty;
        List<CustomEditor> ObjEditor = new List<CustomEditor>();

        foreach (var control in MainFormLayout.Children)
        {
            if (control.GetType().Name == "CustomEditor")
            {
                CustomEditor ObjControl = (CustomEditor)control;
                ObjEditor.Add(ObjControl);
            }
        }
        if (ObjEditor != null && ObjEditor.Count > 0)
        {
            List<CustomEditor> EditorWithName = ObjEditor.Where(X => X.ClassId.Split('-')[0] == Field.REQFLDNOTES).ToList();
            if (EditorWithName != null && EditorWithName.Count > 0)
                reqProgramActions = EditorWithName[0].Text;
        }

        var attributesValueDictionary = new Dictionary<string, object>()
                {
                    { Field.REQPROGRAMACTIONS,  "Closed on " + date.ToString() + " by " + LoggedUser.UserName},
                    { Field.Status, StattusOfFieldRectified },
                    { Field.REQFLDNOTES,  reqProgramActions},
                };

        await SaveFeaturesData(attributesValueDictionary, AppConstant.MessageType.FieldRectified.ToString(), null, null);
    }

    private async void OnClose()
    {
        try
        {
            if (await DisplayAlert("Continue", "Would you like to rectify the request?", "Continue", "Cancel"))
            {
                string reqProgramActions = string.Empty;
                List<CustomEditor> ObjEditor = new List<CustomEditor>();

                foreach (var control in MainFormLayout.Children)
                {
                    if (control.GetType().Name == "CustomEditor")
                    {
                        CustomEditor ObjControl = (CustomEditor)control;
                        ObjEditor.Add(ObjControl);
                    }
                }

                if (ObjEditor != null && ObjEditor.Count > 0)
                {
                    List<CustomEditor> EditorWithName = ObjEditor.Where(X => X.ClassId.Split('-')[0] == Field.REQFLDNOTES).ToList();
                    if (EditorWithName != null && EditorWithName.Count > 0)
                        reqProgramActions = EditorWithName[0].Text;
                }

                DateTime dateTime = DateTime.UtcNow;
                DateTime datetimeLocal = DateTime.Now;

                string datetime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day)
                                        .Add(dateTime.TimeOfDay).ToString();

                string datetimeLocalString = new DateTime(datetimeLocal.Year, datetimeLocal.Month, datetimeLocal.Day)
                                        .Add(datetimeLocal.TimeOfDay).ToString();

                DateTime date = Convert.ToDateTime(datetime);
                DateTime dateLocal = Convert.ToDateTime(datetimeLocalString);

                var attributesValueDictionary = new Dictionary<string, object>();

                var notificationTimestamp = new NotificationTimestamp
                {
                    statusUpdateTimestamp = 0,
                    assigneeUpdateTimestamp = 0
                };

                if (ObjAttributesValueDictionary.TryGetValue(Field.Status, out object status))
                {
                    if (status?.ToString() != StattusOfFieldRectified.ToString())
                    {
                        notificationTimestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }
                if (notificationTimestamp.statusUpdateTimestamp == 0 || notificationTimestamp.assigneeUpdateTimestamp == 0)
                {
                    if (ObjAttributesValueDictionary.TryGetValue("NOTIFICATIONTIMESTAMP", out object notificationTimestampValue) && notificationTimestampValue != null)
                    {
                        NotificationTimestamp obj = JsonSerializer.Deserialize<NotificationTimestamp>(notificationTimestampValue.ToString());
                        if (notificationTimestamp.statusUpdateTimestamp == 0)
                        {
                            notificationTimestamp.statusUpdateTimestamp = obj.statusUpdateTimestamp;
                        }
                        if (notificationTimestamp.assigneeUpdateTimestamp == 0)
                        {
                            notificationTimestamp.assigneeUpdateTimestamp = obj.assigneeUpdateTimestamp;
                        }
                    }
                }
                var notificationTimestampJsonString = JsonSerializer.Serialize(notificationTimestamp);
                attributesValueDictionary.Add("NOTIFICATIONTIMESTAMP", notificationTimestampJsonString);


                attributesValueDictionary.Add(Field.REQPROGRAMACTIONS, "Closed on " + date.ToString() + " by " + LoggedUser.UserName);
                attributesValueDictionary.Add(Field.Status, StattusOfFieldRectified);
                attributesValueDictionary.Add(Field.REQFLDNOTES, reqProgramActions);
                attributesValueDictionary.Add(Field.DATETIMECLOSED, date);
                attributesValueDictionary.Add(Field.TECHCLOSED, FieldTech);



                //Note:- Update the Feature Details
                if (ObjAttributesValueDictionary.ContainsKey(Field.REQFLDNOTES))
                    ObjAttributesValueDictionary[Field.REQFLDNOTES] = reqProgramActions;
                else
                    ObjAttributesValueDictionary.Add(Field.REQFLDNOTES, reqProgramActions);

                if (ObjAttributesValueDictionary.ContainsKey(Field.Status))
                    ObjAttributesValueDictionary[Field.Status] = "FieldRectified";
                else
                    ObjAttributesValueDictionary.Add(Field.Status, "FieldRectified");

                if (ObjAttributesValueDictionary.ContainsKey(Field.REQPROGRAMACTIONS))
                    ObjAttributesValueDictionary[Field.REQPROGRAMACTIONS] = "Closed on " + date.ToString() + " by " + LoggedUser.UserName;
                else
                    ObjAttributesValueDictionary.Add(Field.REQPROGRAMACTIONS, "Closed on " + date.ToString() + " by " + LoggedUser.UserName);

                if (ObjAttributesValueDictionary.ContainsKey(Field.DATETIMECLOSED))
                    ObjAttributesValueDictionary[Field.DATETIMECLOSED] = date;
                else
                    ObjAttributesValueDictionary.Add(Field.DATETIMECLOSED, date);

                if (ObjAttributesValueDictionary.ContainsKey(Field.TECHCLOSED))
                    ObjAttributesValueDictionary[Field.TECHCLOSED] = FieldTech;
                else
                    ObjAttributesValueDictionary.Add(Field.TECHCLOSED, AppSetting.FieldTech);

                if (ObjAttributesValueDictionary.ContainsKey("NOTIFICATIONTIMESTAMP"))
                    ObjAttributesValueDictionary["NOTIFICATIONTIMESTAMP"] = notificationTimestampJsonString;
                else
                    ObjAttributesValueDictionary.Add("NOTIFICATIONTIMESTAMP", notificationTimestampJsonString);

                await SaveFeaturesData(attributesValueDictionary, AppConstant.MessageType.FieldRectified.ToString(), null, null);
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void OnSiteVisit()
    {
        try
        {
            //Add parameter
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            else
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCATIONNAME))
                ObjAttributesValueDictionary.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.FieldTech))
                ObjAttributesValueDictionary.Add(Field.FieldTech, FieldTech);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PageTitle"))
                ObjAttributesValueDictionary.Add("PageTitle", "Site Visit");
            else
                ObjAttributesValueDictionary["PageTitle"] = "Site Visit";

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCTYPE))
                ObjAttributesValueDictionary.Add(Field.LOCTYPE, AppConstant.LocType.SR.ToString());

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.HABITAT))
                ObjAttributesValueDictionary.Add(Field.HABITAT, Field.HABITAT);

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            else
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";

            await Navigation.PushAsync(new SiteVisitMosquitoInspection(ObjAttributesValueDictionary, true, null, null , null), true);
        }
        catch (System.Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    public void Done()
    {
        if (!serviceRequestPageViewModel.IsBusy)
            Navigation.PopAsync();
    }

    /// <summary>
    /// Is helpful to display the loading indicator until the processe is completed.
    /// </summary>
    /// <param name="IsLaoding"></param>
    public void DisplayLoading(Boolean IsLaoding)
    {
        try
        {
            serviceRequestPageViewModel.IsBusy = IsLaoding;
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async Task<List<Technician>> GetTechnicianList()
    {
        Esri.ArcGISRuntime.Mapping.Map objMap = WebMapModel.Webmap;
        Technician ObjTechnician = null;
        List<Technician> ObjTechnicianList = null;
        try
        {
            await Common.GetFeatureLayerByName(Layers.Technician, objMap);
            QueryParameters ObjqueryParam = new QueryParameters();
            ObjqueryParam.WhereClause = Field.Active + " = " + "'" + 1 + "'" + " AND " + Field.Role + " = 'Technician'";
            var ObjTechList = new List<Feature>();

            if (IsOffline)
            {
                ObjTechList = await Common.GetFeatureData(ObjqueryParam, Layers.Technician);
            }
            else
            {
                ServiceFeatureTable ServiceFeatureTable = await Common.GetServiceFeatureTableByName(Layers.Technician, objMap);
                ObjTechList = (await ServiceFeatureTable.QueryFeaturesAsync(ObjqueryParam, QueryFeatureFields.LoadAll))
                                .ToList();
            }

            if (ObjTechList.Any())
            {
                ObjTechnicianList = new List<Technician>();
                foreach (var item in ObjTechList)
                {
                    if (item.GetAttributeValue(Field.Role) == null || item.GetAttributeValue(Field.Role).ToString() == "")
                        item.Attributes[Field.Role] = "Technician";

                    ObjTechnician = new Technician();
                    if (item.GetAttributeValue(Field.Name) != null && item.GetAttributeValue(Field.Name).ToString() != "")
                    {
                        ObjTechnician.OBJECTID = Convert.ToInt32(item.GetAttributeValue(Field.ObjectId));
                        if (item.GetAttributeValue(Field.Name) != null)
                            ObjTechnician.NAME = item.GetAttributeValue(Field.Name).ToString();

                        ObjTechnicianList.Add(ObjTechnician);
                    }
                }
            }
            return ObjTechnicianList;

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
            return null;
        }
    }

    private async void OnCameraImageTapped()
    {
        try
        {
            string actionPic = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
            if (actionPic == "Cancel")
                return;

            var selectedIndex = AppConstant.MediaOptions.ToList().IndexOf(actionPic);

            switch (selectedIndex)
            {
                case 0:
                    TakePictureByCamera();
                    break;
                case 1:
                    TakePictureFromGallery();
                    break;
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void AddCameraImage()
    {
        try
        {
            string actionPic = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.fileOptions);
            if (actionPic == "Cancel")
                return;

            var selectedIndex = AppConstant.fileOptions.ToList().IndexOf(actionPic);

            fileExtension.Clear();
            switch (selectedIndex)
            {
                case 0:
                    OnCameraImageTapped();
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
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void TakePictureFromGallery()
    {
        try
        {
            string imageFile = string.Empty;
            await Task.Delay(100);

            var file = await MediaPicker.PickPhotoAsync();
            if (file == null)
                return;

            var sourceStream = await file.OpenReadAsync();
            MemoryStream memoryStream = new MemoryStream();
            sourceStream.CopyTo(memoryStream);
            var attachmentData = memoryStream.ToArray();

            imageFile = System.IO.Path.Combine(FileSystem.CacheDirectory, file.FileName);
            string imageName = Layers.PointLocation + Common.GetCurrentDateTime();
            ObjImageStreamDictionaryLis.Add(imageName, memoryStream);
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            AddImageToImageLayout(imageName, attachmentData);
            ObjImageFilePath.Add(imageName, imageFile);
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void TakePictureByCamera()
    {
        try
        {
            string imageFile = string.Empty;
            await Task.Delay(100);
            var file = await MediaPicker.CapturePhotoAsync();
            if (file == null)
                return;

            var sourceStream = await file.OpenReadAsync();
            MemoryStream memoryStream = new MemoryStream();
            sourceStream.CopyTo(memoryStream);
            var attachmentData = memoryStream.ToArray();

            imageFile = System.IO.Path.Combine(FileSystem.CacheDirectory, file.FileName);
            string imageName = Layers.PointLocation + Common.GetCurrentDateTime() + ".png";
            ObjImageStreamDictionaryLis.Add(imageName, memoryStream);
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            AddImageToImageLayout(imageName, attachmentData);
            ObjImageFilePath.Add(imageName, imageFile);

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    public void CreateImageGallery()
    {
        try
        {
            CreateImageGalleryView();
            ContentPage ObjContentPage = new ContentPage
            {
                Content = new ScrollView { Content = ImageLayout },
                Title = "Image Gallery"
            };
            Navigation.PushAsync(ObjContentPage, true);
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
}
