/*
 * Builds the attachment gallery for a StormDrain feature and saves its edits.
 * CreateImageGalleryView rebuilds ImageLayout with Add and Done buttons, a hidden loading view and
 * one row for each entry of ObjImageStreamDictionaryLis: a thumbnail for image keys, or the key as
 * text for document and video keys, each with a delete button wired to BTNDelete_Clicked.
 * AddImageToImageLayout appends one such row later and reuses the tap recognizer that
 * CreateImageGalleryView creates. Done writes the session's changes, offline through
 * Common.EditFeature or online by deleting the names in DeleteImageList and adding the entries of
 * ObjImageFilePath, then pops the page.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using Microsoft.Maui.Layouts;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel : BaseViewModel
{
    #region Methods

    /// <summary>
    /// Assigns a new ImageLayout on every call, so rows added to an earlier layout are not carried
    /// over. The gallery is rebuilt only from the current contents of ObjImageStreamDictionaryLis.
    /// </summary>
    public void CreateImageGalleryView()
    {
        try
        {
            ImageLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 50, 10, 10)
            };
            // The top row holds the two actions. Add awaits AddMedia(true), and Done starts the
            // save. EndAndExpand pushes Done to the right edge of the row.
            StackLayout buttonsLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10),
                Children = {
                    new Button()
                    {
                        Text="Add",
                        HorizontalOptions=LayoutOptions.Start,
                            Command = new Command(async () =>
                            {
                                await AddMedia(true);
                            }),
                    },
                      new Button()
                    {
                        Text="Done",
                        HorizontalOptions=LayoutOptions.EndAndExpand,
                         Command = new Command(() =>
                         {
                             Done();

                         }),
                    }
                },
            };
            ImageLayout.Children.Add(buttonsLayout);
            // The spinner view starts hidden. Done shows it while saving and hides it again before
            // each alert and before leaving the page.
            loadingView = new ContentView
            {
                Content = new StackLayout
                {
                    Children = {
                            new ActivityIndicator
                            {
                                Color = Colors.Gray,
                                AutomationId = "activityIndicator",
                                IsRunning = true
                            },
                            new Label
                            {
                                Text = "Loading...",
                                AutomationId= "ActivityIndicatorLabel",
                                TextColor = Colors.Gray,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.Center
                            }
                        },
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                },
                IsVisible = false,
                BackgroundColor = Colors.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.All);
            ImageLayout.Children.Add(loadingView);
            // The sorted result is stored back in the field, so the rows appear in that order.
            // Done later reads the same sorted dictionary when it looks up attachment bytes.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            // If the dictionary is null or empty, no rows are built,
            // GalleryImageTapGestureRecognizer is not created and no Tapped handler is attached.
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                // One recognizer is shared by every row. The tap handler has to tell rows apart
                // from the sender, whose ClassId holds the dictionary key.
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();
                // Loops over a list copy of the pairs rather than the dictionary itself.
                foreach (KeyValuePair<string, MemoryStream> item in ObjImageStreamDictionaryLis.ToList())
                {
                    // Substring test on the lower-cased key, matched anywhere in it. "doc" already
                    // covers "docx" and "xls" covers "xlsx". For example, "IMG_01.JPG" matches
                    // none, so it gets a thumbnail, while "report.PDF" gets a text row.
                    if (!item.Key.ToLower().Contains("pdf") && !item.Key.ToLower().Contains("doc") && !item.Key.ToLower().Contains("docx") && !item.Key.ToLower().Contains("txt") && !item.Key.ToLower().Contains("rtf") && !item.Key.ToLower().Contains("xls") && !item.Key.ToLower().Contains("xlsx") && !item.Key.ToLower().Contains("csv") && !item.Key.ToLower().Contains("mp4") && !item.Key.ToLower().Contains("avi") && !item.Key.ToLower().Contains("mov"))
                    {
                        // The left margin of 100 indents thumbnail rows. Row, image and delete
                        // button all carry the key as ClassId, so handlers can map any of them
                        // back to the dictionary entry.
                        StackLayout i_StackLayout = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(100, 10, 10, 10),
                            ClassId = item.Key,
                            Children = {
                        new Image {
                            // The factory builds a fresh MemoryStream from a byte copy each time
                            // the image loads. ToArray copies the whole buffer whatever the source
                            // stream's position, so the stored stream is never read from or moved.
                            Source=ImageSource.FromStream(() => new MemoryStream (item.Value.ToArray ())),
                            HeightRequest=150,
                            WidthRequest=150,
                            ClassId=item.Key,
                            HorizontalOptions=LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        },
                        new ImageButton()
                        {
                            ClassId = item.Key,
                            IsVisible=true,
                            BackgroundColor=Colors.LightGray,
                            HorizontalOptions=LayoutOptions.Start,
                            VerticalOptions=LayoutOptions.Start,
                            Source="cross_in_circle.png".ToString(),
                        }
                    }
                        };
                        if (i_StackLayout != null && GalleryImageTapGestureRecognizer != null)
                        {
                            // The only ImageButton in the row is the delete cross.
                            ImageButton Delete = i_StackLayout.Children.OfType<ImageButton>().FirstOrDefault();
                            if (Delete != null)
                            {
                                Delete.Clicked += BTNDelete_Clicked;
                            }
                            ImageLayout.Children.Add(i_StackLayout);
                            // Children[0] is the thumbnail, so only the image gets the tap
                            // recognizer and the delete button keeps its own Clicked handler.
                            if (i_StackLayout.Children[0] is Image X)
                            {
                                X.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                            }
                        }
                    }
                    else
                    {
                        // Document and video entries cannot be previewed, so the row shows the key
                        // as a label with a narrower margin and a transparent delete button.
                        StackLayout i_StackLayout = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(10, 10, 10, 10),
                            ClassId = item.Key,
                            Children = {
                        new Label {
                             ClassId=item.Key,
                             HorizontalOptions=LayoutOptions.Center,
                            FontSize=12,
                            
                            Text=item.Key+"   ",
                            
                        },
                        new ImageButton()
                        {
                            ClassId = item.Key,
                            IsVisible=true,
                            BackgroundColor=Colors.Transparent,
                            HorizontalOptions=LayoutOptions.Start,
                            VerticalOptions=LayoutOptions.Start,
                            Source="cross_in_circle.png".ToString(),
                        }
                    }
                        };
                        if (i_StackLayout != null && GalleryImageTapGestureRecognizer != null)
                        {
                            ImageButton Delete = i_StackLayout.Children.OfType<ImageButton>().FirstOrDefault();
                            if (Delete != null)
                            {
                                Delete.Clicked += BTNDelete_Clicked;
                            }
                            ImageLayout.Children.Add(i_StackLayout);
                            // Here the label is the tappable part of the row.
                            if (i_StackLayout.Children[0] is Label X)
                            {
                                X.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                            }
                        }
                    }
                }
                // Tapped is subscribed once, after all rows exist, so a single handler serves
                // every row built here and every row added later by AddImageToImageLayout.
                GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;
            }
        }
        catch (Exception err)
        {
            // Errors are reported to App Center and swallowed, which can leave the layout partly
            // built.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
        }
    }


    /// <summary>
    /// Appends one row for a newly added item to the existing ImageLayout. It builds the same
    /// thumbnail or text row as CreateImageGalleryView, using a byte array instead of a stream.
    /// </summary>
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            // Unlike the gallery builder, this test is case-sensitive against upper-case
            // extensions. A ClassID containing "PDF" gets a text row, while one containing only
            // "pdf" gets a thumbnail.
            if (!ClassID.Contains("PDF") && !ClassID.Contains("DOC") && !ClassID.Contains("DOCX") && !ClassID.Contains("RTF") && !ClassID.Contains("TXT") && !ClassID.Contains("XLS") && !ClassID.Contains("XLSX") && !ClassID.Contains("CSV") && !ClassID.Contains("MP4") && !ClassID.Contains("AVI") && !ClassID.Contains("MOV"))
            {
                // If the gallery has not been built yet, nothing is added.
                if (ImageLayout != null)
                {
                    StackLayout i_StackLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(100, 10, 10, 10),
                        ClassId = ClassID,
                        Children = {
                        new Image {
                            // MemoryStream(byte[]) wraps the caller's array without copying it, so
                            // every load of the image reads that same array.
                            Source=ImageSource.FromStream
                            (() => new MemoryStream(ImgBytArray)),
                            HeightRequest=150,
                            WidthRequest=150,
                            ClassId=ClassID,
                            VerticalOptions=LayoutOptions.Center,
                            HorizontalOptions=LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        },
                         new ImageButton()
                        {
                            ClassId = ClassID,
                            BackgroundColor=Colors.LightGray,
                            HorizontalOptions=LayoutOptions.Start,
                            VerticalOptions=LayoutOptions.Start,
                            Source="cross_in_circle.png".ToString(),
                        }
                    }
                    };
                    if (i_StackLayout != null)
                    {
                        ImageButton Delete = i_StackLayout.Children.OfType<ImageButton>().FirstOrDefault();
                        if (Delete != null)
                        {
                            Delete.Clicked += BTNDelete_Clicked;
                        }
                        ImageLayout.Children.Add(i_StackLayout);
                        if (i_StackLayout.Children[0] is Image X)
                        {
                            // Uses the recognizer created by CreateImageGalleryView, which exists
                            // only if the gallery had entries when it was built.
                            X.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                        }
                    }
                }
            }
            else
            {
                if (ImageLayout != null)
                {
                    StackLayout i_StackLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(10, 10, 10, 10),
                        ClassId = ClassID,
                        Children = {
                        new Label {
                             ClassId=ClassID,
                             HorizontalOptions=LayoutOptions.Center,
                            FontSize=12,
                            
                            Text=ClassID+"   ",
                            
                        },
                        new ImageButton()
                        {
                            ClassId = ClassID,
                            BackgroundColor=Colors.Transparent,
                            HorizontalOptions=LayoutOptions.Start,
                            VerticalOptions=LayoutOptions.Start,
                            Source="cross_in_circle.png".ToString(),
                        }
                    }
                    };
                    if (i_StackLayout != null)
                    {
                        ImageButton Delete = i_StackLayout.Children.OfType<ImageButton>().FirstOrDefault();
                        if (Delete != null)
                        {
                            Delete.Clicked += BTNDelete_Clicked;
                        }
                        ImageLayout.Children.Add(i_StackLayout);
                        if (i_StackLayout.Children[0] is Label X)
                        {
                            X.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                        }
                    }
                }
            }
        }
        catch (Exception err)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
        }

    }

    /// <summary>
    /// async void, so callers cannot await it. Every failure must be handled in its own catch
    /// block.
    /// </summary>
    public async void Done()
    {
        try
        {
            // IsBusy guards against re-entry: a second tap on Done while a save is running does
            // nothing.
            if (!IsBusy)
            {
                IsBusy = true;
                loadingView.IsVisible = true;
                if (AppSetting.IsOffline)
                {

                    // Only the LastAction attribute is written on the offline path, along with the
                    // attachment deletions, additions and streams passed to EditFeature.
                    Dictionary<string, object> AttributeValueDictionary = new Dictionary<string, object>();
                    AttributeValueDictionary.Add(AppSetting.Field.LastAction, tempAttributeValueDictionary[AppSetting.Field.LastAction]);
                    // A false return from EditFeature means the edit failed. The activity log
                    // entry is recorded only on success.
                    if (!await FieldSeekerMAUI.Helpers.Common.EditFeature(Convert.ToInt32(tempAttributeValueDictionary[AppSetting.Field.ObjectId]), true, DeleteImageList, ObjImageFilePath, AttributeValueDictionary, "StormDrain", ObjImageStreamDictionaryLis))
                    {
                        loadingView.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                    }
                    else
                    {
                        loadingView.IsVisible = false;
                        await FieldSeekerMAUI.Helpers.Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_SD);
                        await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");

                    }
                }
                else
                {
                  // Edits are applied through the table of the layer stored in
                  // tempAttributeValueDictionary. The features themselves are queried from the
                  // table that GetServiceFeatureTableByName returns for "StormDrain".
                  FeatureLayer  SelectedFeatureLayer = (tempAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer);
                    ServiceFeatureTable ObjServiceFeatureTable = (ServiceFeatureTable)SelectedFeatureLayer.FeatureTable;
                    QueryParameters queryParams = new QueryParameters();
                    // Selects the single edited feature by object id; for an id of 42 the clause
                    // reads "<ObjectId field> = 42".
                    queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(tempAttributeValueDictionary[AppSetting.Field.ObjectId]).ToString();
                    // Geometry is not requested because only attachments and attributes are
                    // touched.
                    queryParams.ReturnGeometry = false;
                    var param = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName("StormDrain", WebMapModel.Webmap);
                    var result = await param.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    foreach (ArcGISFeature FeaturesInfo in result)
                    {
                        await FeaturesInfo.LoadAsync();
                        var AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();

                        // Deletion is skipped when the feature has no attachments or nothing was
                        // marked for removal.
                        if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                        {
                            foreach (string item in DeleteImageList)
                            {
                                // Matches on exact attachment name. A name with no match yields an
                                // empty set for DeleteAttachmentsAsync.
                                var GetSelectedAttachment = AttachmentResultresult
                                                                                    .Where(X => X.Name == item);
                                await FeaturesInfo.DeleteAttachmentsAsync(GetSelectedAttachment);
                            }
                        }
                        if (ObjImageFilePath != null)
                        {
                            foreach (var item in ObjImageFilePath)
                            {
                                // Builds the stored name from the key with colons removed. For
                                // example, key "12:30:05" becomes "StormDrain-123005".
                                string CurrentAttachmentName = ("StormDrain" + "-" + item.Key.ToString().Replace(":", ""));
                                string[] values = item.Value.ToString().Split(".");
                                // For enterprise logins, the text after the last dot in the stored
                                // path is appended. For example, "/a/b.c.jpg" adds ".jpg"; a path
                                // with no dot appends the whole value.
                                if (AppSetting.EnterPriseLogin)
                                {
                                    int count = values.Length - 1;
                                    CurrentAttachmentName = CurrentAttachmentName + "." + values[count];
                                }
                                var Files = string.Empty;
                                // Picks the content type from the key. Only the PDF test
                                // upper-cases the key; the others are case-sensitive, and any key
                                // that matches nothing is sent as image/PNG.
                                if (item.Key.ToUpper().Contains("PDF"))
                                {
                                    Files = "application/PDF";
                                }
                                else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                {
                                    Files = "application/msword";
                                }
                                else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                {
                                    Files = "application/vnd.ms-excel";
                                }
                                else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                {
                                    Files = "video/mp4";
                                }
                                else
                                {
                                    Files = "image/PNG";
                                }
                                // Bytes come from the stream dictionary entry with the same key.
                                // If there is none, FirstOrDefault returns a pair with a null
                                // Value and the ToArray call throws, which lands in the catch
                                // block.
                                var ImageStreamBytes = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault().Value.ToArray();
                                await FeaturesInfo.AddAttachmentAsync(CurrentAttachmentName, Files, ImageStreamBytes);
                            }
                        }
                        // Stages the feature with its attachment edits locally; nothing reaches
                        // the service until ApplyEditsAsync.
                        await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    }


                    // Sends all pending edits for the table and returns one result per edited
                    // feature.
                    var editResults = await ObjServiceFeatureTable.ApplyEditsAsync();
                    foreach (EditResult editResult in editResults)
                    {
                        // A result counts as failed if the feature edit or any of its attachment
                        // edits reported errors. An alert is shown for each result, so several
                        // results can show several alerts.
                        if (editResult.CompletedWithErrors || (editResult is FeatureEditResult featureEditResult && featureEditResult.AttachmentResults.Any(a => a.CompletedWithErrors)))
                        {
                            loadingView.IsVisible = false;
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                            continue;
                        }
                        else
                        {
                            // Each successful result logs an activity entry and shows a success
                            // alert. With no results, no alert appears.
                            await FieldSeekerMAUI.Helpers.Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.UPDATE_SD);
                            loadingView.IsVisible = false;
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                        }
                    }

                }
                // Clearing the pending additions after either path keeps them from being added
                // again in a later session.
                ObjImageFilePath.Clear();
                loadingView.IsVisible = false;
                IsBusy = false;
                // Returns to the previous page once saving is finished, whatever the outcome.
                await Application.Current.MainPage.Navigation.PopAsync();
                return;
            }
        }
        catch (Exception err)
        {
            // Resets the busy flag so Done can run again, reports and shows the error, and then
            // leaves the page.
            IsBusy = false;
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(err.Message);
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
    #endregion
}
