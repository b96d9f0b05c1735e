/*
 * Builds the attachment strip of a pending service request and opens that request's activity
 * history. AddImageToImageLayout appends one row per attachment to ImageLayout. Image files get a
 * 150x150 thumbnail and document or video files get a text label, and each row gets a delete
 * button wired to BTNDelete_Clicked. Every control in a row carries the attachment's ClassID,
 * which is how the shared handlers tell rows apart. SetImageCount shows the size of
 * ObjImageStreamDictionaryLis on CountBtn. HistoryButton_Clicked turns the page's attribute
 * dictionary into a ServicesRequestInformation, finds the matching ArcGIS feature, and pushes
 * ActivityHistoryList.
 */
using Esri.ArcGISRuntime.Data;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Models;
using System.Collections.Generic;
using System.Linq;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.AddLocation;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;


namespace FieldSeeker.Views.ServiceRequestManager
{
    public partial class PendingServiceRequests : ContentPage
    {
        #region Functions

        /// <summary>
        /// ClassID is both the name used to choose the row style and the key stored on every
        /// control of the row.
        /// </summary>
        public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
        {
            try
            {
                // The test is a case-sensitive substring match on upper-case markers. For example,
                // "site.PDF" gets a label row, "IMG_01.jpg" gets a thumbnail row, and "notes.pdf"
                // also gets a thumbnail row because "pdf" does not contain "PDF".
                if (!ClassID.Contains("PDF") && !ClassID.Contains("DOC") && !ClassID.Contains("DOCX") && !ClassID.Contains("RTF") && !ClassID.Contains("TXT") && !ClassID.Contains("XLS") && !ClassID.Contains("XLSX") && !ClassID.Contains("CSV") && !ClassID.Contains("MP4") && !ClassID.Contains("AVI") && !ClassID.Contains("MOV"))
                {
                    // If ImageLayout is null, nothing is added and no error is raised.
                    if (ImageLayout != null)
                    {
                        var ImageBtnLayout = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(100, 10, 10, 10),
                            ClassId = ClassID,
                        };

                        // The stream factory builds a new MemoryStream over the same byte array on
                        // each call, so the source can be read again whenever it is reloaded.
                        var col1 = new Microsoft.Maui.Controls.Image
                        {
                            Source = ImageSource.FromStream(() => { return new MemoryStream(ImgBytArray); }),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = ClassID,
                            AutomationId = ClassID,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        };



                        // The delete button carries the same ClassId as the thumbnail and its row,
                        // so BTNDelete_Clicked, which receives only the sender, can find which
                        // attachment to remove.
                        var col2 = new ImageButton
                        {
                            ClassId = ClassID,
                            AutomationId = ClassID,
                            BackgroundColor = Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle_red.png",
                            Margin = new Thickness(0, 0, 40, 100)
                        };
                        col2.Clicked += BTNDelete_Clicked;
                        ImageBtnLayout.Children.Add(col1);
                        ImageBtnLayout.Children.Add(col2);
                        ImageLayout.Children.Add(ImageBtnLayout);

                        // One GalleryImageTapGestureRecognizer instance is shared by every
                        // thumbnail and label, so its handler must use the tapped control's
                        // ClassId to tell them apart.
                        col1.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                }
                else
                {
                    if (ImageLayout != null)
                    {
                        var ImageBtnLayout = new StackLayout
                        {
            
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(10, 10, 10, 10),
                            ClassId = ClassID,
                        };

                        // Non-image attachments show their ClassID as text, followed by three
                        // spaces to separate it from the delete button.
                        var col1 = new Label
                        {

                            ClassId = ClassID,
                            AutomationId = ClassID,
                            
                            HorizontalOptions = LayoutOptions.Center,                    
                            FontSize = 12,
                            Text = ClassID + "   ",

                        };
            
                        var col2 = new ImageButton
                        {
                            ClassId = ClassID,
                            AutomationId = ClassID,
                            BackgroundColor = Colors.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",
                        };
                        col2.Clicked += BTNDelete_Clicked;
                        ImageBtnLayout.Children.Add(col1);
                        ImageBtnLayout.Children.Add(col2);
                        ImageLayout.Children.Add(ImageBtnLayout);

                        // Tapping a document label goes through the same gallery handler as
                        // tapping a thumbnail.
                        col1.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and swallowed, so the page keeps running even
                // if the row is not added.
                Crashes.TrackError(ex);
            }
        }
        public void SetImageCount()
        {
            try
            {
                // If the list is null, CountBtn keeps whatever text it had before.
                if (ObjImageStreamDictionaryLis != null)
                {
                    CountBtn.Text = string.Empty;
                    // Both branches give the same text as Count.ToString(). For example, an empty
                    // list shows "0" and three attachments show "3".
                    CountBtn.Text = ObjImageStreamDictionaryLis.Count == 0 ? "0" : ObjImageStreamDictionaryLis.Count.ToString();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }



        async void HistoryButton_Clicked(System.Object sender, TappedEventArgs e)
        {
            // If the key is missing or null, SelectedFeatureLayer keeps its earlier value, and the
            // offline query below uses that value.
            if (ObjAttributesValueDictionary.ContainsKey("SelectedFeatureLayer") && ObjAttributesValueDictionary["SelectedFeatureLayer"] != null)
            {
                SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
            }
            // This is a shallow copy: the keys and object references are copied, but the feature
            // and layer objects are still shared with the page.
            Dictionary<string, object> objAttributesDictionary = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> attribute in ObjAttributesValueDictionary)
            {
                objAttributesDictionary.Add(attribute.Key, attribute.Value);
            }
            ServicesRequestInformation ObjModalInformation = new ServicesRequestInformation();

            ObjModalInformation.FeaturesType = AppSetting.Layers.ServiceRequest;

            if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId) && objAttributesDictionary[AppSetting.Field.GlobalId] != null)
            {
                // The stored value must be a GUID-formatted string, because new Guid throws
                // otherwise and this handler has no try block.
                ObjModalInformation.GlobalID = new Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
            }

            if (objAttributesDictionary.ContainsKey(AppSetting.Field.REQADDR1) && objAttributesDictionary[AppSetting.Field.REQADDR1] != null)
            {
                ObjModalInformation.LOCATIONNAME = objAttributesDictionary[AppSetting.Field.REQADDR1].ToString();
            }

            if (objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId) && objAttributesDictionary[AppSetting.Field.ObjectId] != null)
            {
                ObjModalInformation.OBJECTID = Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId].ToString());
            }

            // A feature already stored in the attributes is used as it is, and the query below
            // runs only when none is stored.
            if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature") && objAttributesDictionary["SelectedArcGISFeature"] != null)
            {
                ObjModalInformation.SelectedArcGISFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
            }

            else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer") && objAttributesDictionary["SelectedFeatureLayer"] != null && objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
            {

                QueryParameters queryParams = new QueryParameters();
                // The ObjectId is converted to an integer and inlined into the clause. For
                // example, 42 gives "<ObjectId field> = 42".
                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]).ToString();
                queryParams.ReturnGeometry = false;
                FeatureQueryResult ObjFeatureQueryResult = null;
                // Offline, the feature is selected on the layer with SelectionMode.New, which
                // replaces the layer's current map selection as a side effect. Online, the service
                // request table is queried directly from the web map with all fields loaded.
                if (AppSetting.IsOffline)
                {
                    await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    ObjFeatureQueryResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
                }
                else
                {
                    var ObjFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                    ObjFeatureQueryResult = await ObjFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                }

                // Each match overwrites the last, so the last feature returned wins. With no
                // match, SelectedArcGISFeature stays unset.
                foreach (ArcGISFeature ObjArcgisFeature in ObjFeatureQueryResult)
                {
                    ObjModalInformation.SelectedArcGISFeature = ObjArcgisFeature;
                }

            }

            // The page's attachment list is passed by reference, so the history page works on the
            // same list and not on a copy.
            ObjModalInformation.ImageMemoryStreamList = ObjImageStreamDictionaryLis;

            ObjModalInformation.SiteVisitValueDictionary = AddNewLocation.getSiteVisitData(objAttributesDictionary);
            // FeaturesMode is forced to Create whether getSiteVisitData supplied it or not.
            if (!ObjModalInformation.SiteVisitValueDictionary.ContainsKey("FeaturesMode"))
            {
                ObjModalInformation.SiteVisitValueDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
            }
            else
            {
                ObjModalInformation.SiteVisitValueDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
            }

            await Navigation.PushAsync(new ActivityHistoryList(ObjModalInformation,false));
        }
        #endregion
    }
}
