/*
 * Handles the taps and clicks on the accepted service request page: opening attachments, drawing
 * attachment tiles and their count, and moving to directions, history, activity, field-note,
 * relocation and cancel flows. Attachments live in ObjImageStreamDictionaryLis, keyed by a ClassId
 * string that also serves as the file name. AddImageToImageLayout draws each attachment as an
 * image or label tile carrying that ClassId, and the tap handler takes a Label or Image sender and
 * looks its ClassId up in the same dictionary. The history and relocation handlers read the
 * feature's attributes from ObjAttributesValueDictionary, and several handlers reshape the main
 * page's navigation stack.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using static FieldSeekerMAUI.Constants.AppConstant;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using FileSystem = Microsoft.Maui.Storage.FileSystem;


namespace FieldSeeker.Views.ServiceRequestManager;

public partial class AcceptedService : ContentPage
{
    /// <summary>
    /// Opens a tapped attachment. For a Label, it finds the extension, writes the bytes to the
    /// cache directory, then shows a PDF in an in-app WebView page or passes any other file to the
    /// system launcher. Any other sender is cast to Image and shown full size on a gallery page
    /// with an Exit button.
    /// </summary>
    private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {
            string FileExtention = string.Empty;
            string ImageName = string.Empty;
            if (sender is Label)
            {
                var LabelObj = sender as Label;
                ImageName = string.Empty;
                // The matching dictionary key, not the lower-cased ClassId, becomes the base of
                // the cached file name.
                var fileItem = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).FirstOrDefault();
                string FileName = fileItem.Key;
                string classId = LabelObj.ClassId.ToLower();
                // The extension comes from the ending of the lower-cased ClassId. If nothing
                // matches, the extension stays empty.
                if (classId.EndsWith("mp4") || classId.EndsWith("mov") || classId.EndsWith("avi"))
                {
                    if (classId.EndsWith("mp4"))
                    {
                        FileExtention = "mp4";
                    }
                    else if (classId.EndsWith("mov"))
                    {
                        FileExtention = "mov";
                    }
                    else if (classId.EndsWith("avi"))
                    {
                        FileExtention = "avi";
                    }
                }
                // These groups are separate ifs, not else-ifs, so each group is tested against the
                // same lower-cased ClassId.
                if (classId.EndsWith("doc") || classId.EndsWith("docx") || classId.EndsWith("rtf") || classId.EndsWith("txt"))
                {
                    if (classId.EndsWith("docx"))
                    {
                        FileExtention = "docx";
                    }
                    else if (classId.EndsWith("doc"))
                    {
                        FileExtention = "doc";
                    }
                    else if (classId.EndsWith("rtf"))
                    {
                        FileExtention = "rtf";
                    }
                    else if (classId.EndsWith("txt"))
                    {
                        FileExtention = "txt";
                    }
                }
                if (classId.EndsWith("xls") || classId.EndsWith("xlsx") || classId.EndsWith("csv"))
                {
                    if (classId.EndsWith("xlsx"))
                    {
                        FileExtention = "xlsx";
                    }
                    else if (classId.EndsWith("xls"))
                    {
                        FileExtention = "xls";
                    }
                    else if (classId.EndsWith("csv"))
                    {
                        FileExtention = "csv";
                    }
                }
                if (classId.EndsWith("pdf"))
                {
                    FileExtention = "pdf";
                }
                // The extension is appended to the full key, so a key that already ends with its
                // type gets a second suffix. For example, the key "A1PDF" is lower-cased to
                // "a1pdf", matches "pdf" and is written as "A1PDF.pdf" in the cache directory.
                ImageName = System.IO.Path.Combine(FileSystem.CacheDirectory, FileName + "." + FileExtention);
                var fileList = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).ToList();
                // The file must exist on disk before the WebView or launcher below can open it. If
                // no key matches, fileList[0] throws and the catch at the end reports it.
                File.WriteAllBytes(ImageName, fileList[0].Value.ToArray());
                if (classId.EndsWith("pdf"))
                {
                    // The absolute cache path becomes a file URI through AbsoluteUri, so the
                    // WebView loads the local copy.
                    WebView pdfView = new WebView
                    {
                        Source = new UrlWebViewSource { Url = new Uri(ImageName).AbsoluteUri }
                    };
                    ContentPage PdfPage = new ContentPage()
                    {
                        Content = pdfView,
                        Title = "PDFViewer"
                    };
                    // The PDF page goes onto the main page's navigation stack, not this page's
                    // Navigation.
                    await Application.Current.MainPage.Navigation.PushAsync(PdfPage, true);
                    return;
                }
                // The request title is the file name with its extension, and ReadOnlyFile points
                // at the copy just written.
                await Launcher.Default.OpenAsync(new OpenFileRequest(FileName + "." + FileExtention, new ReadOnlyFile(ImageName)));
                return;
            }
            else
            {
                // A sender that is neither Label nor Image makes this cast throw, which the catch
                // below handles.
                var ImageObj = (Image)sender;
                var bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();
                StackLayout FileLayout = new StackLayout();
                FileLayout.Children.Add(new StackLayout()
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 10, 10, 10),
                    Children =
                                    {
                                            new Button()
                                            {
                                                // The Exit button's command runs Done.
                                                Text = "Exit",
                                                Command = new Command(()=>{Done();}),
                                                HorizontalOptions = LayoutOptions.EndAndExpand
                                            }
                                     }
                });
                // The stream factory builds a new MemoryStream from a fresh array each time the
                // source is read.
                Image image = new Image
                {
                    Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray()))
                };
                FileLayout.Children.Add(image);
                ContentPage GalleryPage = new ContentPage()
                {
                    Content = FileLayout,
                    Title = "Image Gallery"
                };
                // The gallery goes onto this page's Navigation.
                Navigation.PushAsync(GalleryPage);
            }
        }
        catch (Exception ex)
        {
            // A failure is sent to App Center and its message is shown to the user.
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Adds one tile to ImageLayout for an attachment. The choice uses case-sensitive Contains
    /// checks for uppercase type names anywhere in ClassID. For example, "IMG_001" becomes a 150 by
    /// 150 image tile, while "Report_PDF", or any id containing "DOC", becomes a text label tile.
    /// In both cases the layout, the content and the delete button all carry ClassID, so
    /// BTNDelete_Clicked and the shared tap recognizer can find the matching dictionary entry. When
    /// ImageLayout is null, nothing is added.
    /// </summary>
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            // Add Images
            if (!ClassID.Contains("PDF") && !ClassID.Contains("DOC") && !ClassID.Contains("DOCX") && !ClassID.Contains("RTF") && !ClassID.Contains("TXT") && !ClassID.Contains("XLS") && !ClassID.Contains("XLSX") && !ClassID.Contains("CSV") && !ClassID.Contains("MP4") && !ClassID.Contains("AVI") && !ClassID.Contains("MOV"))
            {
                if (ImageLayout != null)
                {
                    StackLayout ImgLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(100, 10, 10, 10),
                        ClassId = ClassID
                    };
                    // The stream factory wraps the captured ImgBytArray, so the image can be
                    // reloaded while that array is kept.
                    Image img = new Image { HeightRequest = 150, WidthRequest = 150, ClassId = ClassID, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Source = ImageSource.FromStream(() => new MemoryStream(ImgBytArray)), Aspect = Aspect.AspectFill };
                    ImageButton deleteBtn = new ImageButton() { ClassId = ClassID, BackgroundColor = Colors.LightGray, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Source = "cross_in_circle_red.png" };
                    // Each tile's delete button shares one handler, which can only tell tiles
                    // apart by ClassId.
                    deleteBtn.Clicked += BTNDelete_Clicked;
                    ImgLayout.Children.Add(img);
                    ImgLayout.Children.Add(deleteBtn);
                    ImageLayout.Children.Add(ImgLayout);
                    // One recognizer instance is shared by every tile. The tapped element arrives
                    // as the sender, and its ClassId picks the file.
                    img.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }
            else
            {
                if (ImageLayout != null)
                {
                    StackLayout LableLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(10, 10, 10, 10),
                        ClassId = ClassID
                    };
                    // The label shows the raw ClassID, with trailing spaces to keep it apart from
                    // the delete icon.
                    Label Lable = new Label { ClassId = ClassID, HorizontalOptions = LayoutOptions.Center, FontSize = 12, Text = ClassID + "   ", TextColor = Colors.Black };
                    ImageButton deleteBtn = new ImageButton() { ClassId = ClassID, BackgroundColor = Colors.Transparent, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Source = "cross_in_circle.png" };
                    deleteBtn.Clicked += BTNDelete_Clicked;
                    LableLayout.Children.Add(Lable);
                    LableLayout.Children.Add(deleteBtn);
                    ImageLayout.Children.Add(LableLayout);
                    Lable.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors here are only tracked, not shown to the user.
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Shows the attachment count on CountBtn, taken from ObjImageStreamDictionaryLis rather than
    /// from the parameter. When that dictionary is null, the button text is left unchanged.
    /// </summary>
    public void SetImageCount(Dictionary<string, System.IO.MemoryStream> objImageLis)
    {
        try
        {
            if (ObjImageStreamDictionaryLis != null)
            {
                CountBtn.Text = string.Empty;
                CountBtn.Text = ObjImageStreamDictionaryLis.Count == 0 ? "0" : ObjImageStreamDictionaryLis.Count.ToString();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Asks for directions to the feature's geometry. If the "FeatureGeometry" key is missing, the
    /// indexer throws KeyNotFoundException and the catch handles it. A value that is not a Geometry
    /// reaches ShowDirection as null through the as cast.
    /// </summary>
    private void NavigationFrame_Tapped(object sender, TappedEventArgs e) 
    {
        try
        {
            if (ObjAttributesValueDictionary["FeatureGeometry"] != null)
            {
                Common.ShowDirection(ObjAttributesValueDictionary["FeatureGeometry"] as Geometry);
            }
        }
        catch (Exception ex) {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Builds a ServicesRequestInformation and opens the activity history list. The feature comes
    /// from the "SelectedArcGISFeature" entry when it is present. Otherwise it is queried by object
    /// id, through the layer's selection when offline or through the webmap's service feature table
    /// when online.
    /// </summary>
    private async void HistoryButton_Clicked(object sender, TappedEventArgs e)
    {
        if (ObjAttributesValueDictionary.ContainsKey("SelectedFeatureLayer"))
        {
            if (ObjAttributesValueDictionary["SelectedFeatureLayer"] != null)
            {
                SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
            }
        }

        // A shallow copy of the attributes. From here on it is read and passed to getSiteVisitData
        // instead of the page's own dictionary.
        Dictionary<string, object> objAttributesDictionary = new Dictionary<string, object>();
        foreach (var item in ObjAttributesValueDictionary)
        {
            objAttributesDictionary.Add(item.Key, item.Value);
        }
        ServicesRequestInformation ObjModalInformation = new ServicesRequestInformation();
        ObjModalInformation.FeaturesType = AppSetting.Layers.ServiceRequest;
        if (objAttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
        {
            if (objAttributesDictionary[AppSetting.Field.GlobalId] != null)
            {
                // The attribute's string form must parse as a GUID, or the constructor throws.
                ObjModalInformation.GlobalID = new System.Guid(objAttributesDictionary[AppSetting.Field.GlobalId].ToString());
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

        if (objAttributesDictionary.ContainsKey("SelectedArcGISFeature") && objAttributesDictionary["SelectedArcGISFeature"] != null)
        {
            ArcGISFeature selectedFeature = objAttributesDictionary["SelectedArcGISFeature"] as ArcGISFeature;
            ObjModalInformation.SelectedArcGISFeature = selectedFeature;
        }
        else if (objAttributesDictionary.ContainsKey("SelectedFeatureLayer") && objAttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
        {
            if (objAttributesDictionary["SelectedFeatureLayer"] != null)
            {
                QueryParameters queryParams = new QueryParameters
                {
                    WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesDictionary[AppSetting.Field.ObjectId]).ToString(),
                    ReturnGeometry = false
                };
                FeatureQueryResult fsResult = null;
                if (AppSetting.IsOffline)
                {
                    // SelectionMode.New replaces any existing selection on the layer before it is
                    // read back. This uses the SelectedFeatureLayer field, set at the top of this
                    // method.
                    await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    fsResult = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
                }
                else
                {
                    var serviceFeature = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                    fsResult = await serviceFeature.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                }
                // If the query returns more than one feature, the last one assigned wins. An empty
                // result leaves SelectedArcGISFeature unset.
                foreach (ArcGISFeature item in fsResult) 
                {
                    ObjModalInformation.SelectedArcGISFeature = item;
                }
            }
        }
        ObjModalInformation.ImageMemoryStreamList = ObjImageStreamDictionaryLis;
        ObjModalInformation.SiteVisitValueDictionary=AddNewLocation.getSiteVisitData(objAttributesDictionary);
        
        // FeaturesMode is forced to Create, whether or not getSiteVisitData already supplied it.
        if (!ObjModalInformation.SiteVisitValueDictionary.ContainsKey("FeaturesMode"))
        {
            ObjModalInformation.SiteVisitValueDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
        }
        else
        {
            ObjModalInformation.SiteVisitValueDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
        }
        var popup = new ActivityHistoryList(ObjModalInformation, false);
        await Navigation.PushAsync(popup);
    }

    /// <summary>
    /// If attachments already exist, the gallery opens directly. Otherwise an action sheet asks for
    /// a source, and the position of the chosen text in fileOptions picks it: 0 is the camera, 1
    /// video, 2 PDF, 3 documents and 4 spreadsheets.
    /// </summary>
    private async void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
        {
            CreateImageGallery();
        }
        else
        {
            var action = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, FieldSeekerMAUI.Constants.AppConstant.fileOptions);

            if (action == "Cancel")
            {
                return;
            }
            else
            {
                int typeValue = FieldSeekerMAUI.Constants.AppConstant.fileOptions.ToList().IndexOf(action);
                // The uppercase extension list is cleared and refilled before AddPDF is called, so
                // each pick sees only its own types.
                fileExtension.Clear();
                switch (typeValue) {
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
                // This runs after any non-Cancel choice, including text not found in fileOptions,
                // where IndexOf gives -1 and no case runs.
                CreateImageGallery();
            }
        }
    }
    /// <summary>
    /// Shows the activity tools, and the position of the chosen text in ServiceRequestActivityTool
    /// picks one of five starters. Text not in the list gives -1, so nothing runs.
    /// </summary>
    private async void Activity_Clicked(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        var action = await CurrentPage.Instance.DisplayActionSheet("Activity", "Cancel", null, FieldSeekerMAUI.Constants.AppConstant.ServiceRequestActivityTool);
        if (action == "Cancel")
        {
            return;
        }
        else
        {
            int typeValue = FieldSeekerMAUI.Constants.AppConstant.ServiceRequestActivityTool.ToList().IndexOf(action);
            switch(typeValue)
            {
                case 0:
                    OnTrapData();
                    break;
                case 1:
                    OnSiteVisit();
                    break;
                case 2:
                    OnLandingCount();
                    break;
                case 3:
                    OnRodentInspection();
                    break;
                case 4:
                    OnActivitiesTime();
                    break;

            }
        }
    }
    /// <summary>
    /// Closing is left entirely to OnClose.
    /// </summary>
    private void CloseButton_Clicked(object sender, EventArgs e)
    {
        OnClose();
    }
    /// <summary>
    /// Enables the form and focuses the field-notes editor. A child matches only when its runtime
    /// type name is exactly "CustomEditor" and the part of its ClassId before the first '-' equals
    /// REQFLDNOTES. For example, "&lt;field&gt;-&lt;suffix&gt;" gives "&lt;field&gt;".
    /// </summary>
    private async void RequestFieldNotes_Clicked(object sender, TappedEventArgs e)
    {
        MainFormStackLayout.IsEnabled = true;
        foreach (var item in MainFormLayout.Children)
        {
            if (item.GetType().Name == "CustomEditor")
            {
                CustomEditor editorName = (CustomEditor)item;
                string keyName = editorName.ClassId.Split('-')[0];
                if (keyName == AppSetting.Field.REQFLDNOTES)
                {
                    editorName.Focus();
                }
            }
        }
    }
    /// <summary>
    /// Starts moving the request on the map. If a WebmapView is already in the stack, it raises
    /// OnMoveServiceRequest, sets FeaturesSubmitModel to "MoveTo" with this layer and these
    /// attributes, then pops back to that view. Otherwise it pushes a new WebmapView first and then
    /// raises the event and sets the model. Invoke throws when there is no subscriber, and the
    /// catch handles that.
    /// </summary>
    private async void ChglocationFrame_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Access the navigation stack
            var navigationStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
            Page targetpage = navigationStack.FirstOrDefault(page => page is WebmapView);
            if (targetpage != null)
            {
                OnMoveServiceRequest.Invoke(this, EventArgs.Empty);
                FeaturesSubmitModel.FeatureMode = "MoveTo";
                FeaturesSubmitModel.LayerName = AppSetting.Layers.ServiceRequest;
                FeaturesSubmitModel.FeatureAtteributesDictionary = ObjAttributesValueDictionary;
                if (targetpage != null)
                {
                    // Remove all pages above the target page
                    for (int i = navigationStack.Count - 1; i >= 0; i--)
                    {
                        // The loop walks the snapshot from the top, popping the live stack once
                        // for each page above the target. For example, [Root, Webmap, List, This]
                        // pops twice and stops at Webmap.
                        if (navigationStack[i] == targetpage)
                        {
                            break; // Stop removing when target page is found
                        }

                        // Keeps the root page from being popped.
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                        {
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new WebmapView(null, false, false, false, false, false), true);
                OnMoveServiceRequest.Invoke(this, EventArgs.Empty);
                FeaturesSubmitModel.FeatureMode = "MoveTo";
                FeaturesSubmitModel.LayerName = AppSetting.Layers.ServiceRequest;
                FeaturesSubmitModel.FeatureAtteributesDictionary = ObjAttributesValueDictionary;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Leaves the page and clears SerViceRequestLoad. On Android with at least three pages, it pops
    /// if the page just below the top is a ServiceRequestPage. Otherwise it pushes a new
    /// ServiceRequestPage and removes the older pages from the top down, through the first
    /// ServiceRequestPage in the stack. On other platforms it just pops.
    /// </summary>
    private async void Cancel_Clicked(object sender, EventArgs e)
    {
        AppSetting.SerViceRequestLoad = false;
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Count >= 3)
            {
                var navigationStack = Application.Current.MainPage.Navigation.NavigationStack;
                if (Application.Current.MainPage.Navigation.NavigationStack[navigationStack.Count() - 2] is ServiceRequestPage)
                {
                    await Navigation.PopAsync();
                }
                else
                {
                    // The snapshot is taken before the push, so the new ServiceRequestPage is not
                    // in it and survives the removal. For example, [Root, SRP, Map, This] ends as
                    // [Root, new SRP]. If the snapshot holds no ServiceRequestPage, nothing is
                    // removed and the new page stays on top.
                    var navigationStackList = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                    await Navigation.PushAsync(new ServiceRequestPage(null, ""), true);
                    Page targetpage = navigationStackList.FirstOrDefault(page => page is ServiceRequestPage);
                    if (targetpage != null)
                    {
                        // Remove all pages above the target page
                        for (int i = navigationStackList.Count - 1; i >= 0; i--)
                        {
                            Page page = navigationStackList[i];
                            if (page != targetpage)
                            {
                                if (navigationStackList.Count > 1)
                                {
                                    Application.Current.MainPage.Navigation.RemovePage(page);
                                }
                            }
                            else
                            {
                                // The old ServiceRequestPage is removed too, before the loop
                                // stops.
                                Application.Current.MainPage.Navigation.RemovePage(page);
                                break;
                            }
                        }
                    }
                }
            }
        }
        else {
            await Navigation.PopAsync();
        }
    }
}
