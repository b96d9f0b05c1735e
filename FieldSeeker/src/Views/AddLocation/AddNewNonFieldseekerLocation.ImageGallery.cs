/*
 * Keeps the page's attachments as a key-to-MemoryStream dictionary and shows them as rows in a
 * gallery page. TakePictureByCamera adds a captured photo under a generated key, re-sorts the
 * dictionary, updates the count button and appends one row through AddImageToImageLayout.
 * CreateImageGalleryView rebuilds the whole layout from the dictionary, and CreateImagGallery
 * pushes that layout as a page. Each row and its controls carry the dictionary key in ClassId, and
 * the shared tap handler uses it to find the bytes again. Tapped images open full size, while
 * other attachments are written to the cache directory and opened in a WebView or an external app.
 */
using System.IO;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
    #region Private Methods and Events
    /// <summary>
    /// Works only on iOS and Android; on other platforms nothing happens. Being async void, it
    /// cannot report failure to its caller, so any exception, such as a denied camera permission,
    /// is only logged to Crashes.
    /// </summary>
    private async void TakePictureByCamera()
    {
        string strImagePath = string.Empty;
        try
        {
            await Task.Delay(100);
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {

                // A null result means the user left the camera without taking a photo, so no entry
                // or row is added.
                FileResult? photo = await MediaPicker.Default.CapturePhotoAsync();
                if (photo == null)
                {
                    return;
                }

                // The photo is copied into a MemoryStream that is stored in the dictionary. del is
                // a byte snapshot of that copy, used to draw the new thumbnail.
                Stream stream = await photo.OpenReadAsync();
                MemoryStream memstream = new MemoryStream();
                stream.CopyTo(memstream);
                byte[] del = memstream.ToArray();

                // Only the path is computed here; no file is written to it. It is recorded in
                // objImageFilePath under the same key as the stream.
                strImagePath = Path.Combine(FileSystem.Current.CacheDirectory, photo.FileName);

                // The key is the point-location layer name plus the current date-time with a .png
                // suffix. Unless that text happens to contain one of the document tokens,
                // AddImageToImageLayout draws it as an image row.
                string att_key = $"{AppSetting.Layers.PointLocation}{Common.GetCurrentDateTime()}.png";
                objImageStreamDictionaryLis.Add(att_key, memstream);
                // The new row is still appended to the end of imageLayout. The sorted order only
                // shows up on screen when CreateImageGalleryView rebuilds all rows.
                objImageStreamDictionaryLis = Common.SortImageDictionary(objImageStreamDictionaryLis);
                SetImageCount();

                AddImageToImageLayout(att_key, del);

                objImageFilePath.Add(att_key, strImagePath);

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally
        {

        }
    }
    #region Cretae * Add image on image Galley View
    /// <summary>
    /// Rebuilds imageLayout first, so the pushed page reflects the current dictionary. PushAsync is
    /// not awaited, so this method returns before the page appears.
    /// </summary>
    public void CreateImagGallery()
    {
        try
        {
            CreateImageGalleryView();
            ContentPage AddLocationGallery = new ContentPage
            {

                Title = "Image Gallery",
                Content = new ScrollView
                {
                    Content = imageLayout,

                },

            };
            Navigation.PushAsync(AddLocationGallery, true);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally { }
    }

    /// <summary>
    /// Replaces imageLayout with a new layout on every call, discarding the earlier rows. The first
    /// child is a header with Add and Done buttons, followed by one row per dictionary entry.
    /// </summary>
    public void CreateImageGalleryView()
    {
        try
        {
            imageLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,

                Margin = new Thickness(10, 50, 10, 10)
            };

            imageLayout.Children.Add(new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10),
                Children =
				{
                    new Button
                    {
                        // Add calls AddMedia(true). Add and each row's delete button are visible
                        // only when featuresmode equals the Create mode name or IsEditFlag is set,
                        // so the gallery is read-only otherwise.
                        Text = "Add",
                        Command = new Command(() =>AddMedia(true)),
                        HorizontalOptions = LayoutOptions.Start,
                        IsVisible = featuresmode == AppConstant.FeaturesMode.Create.ToString() || IsEditFlag ? true : false,
                    },
                    new Button
                    {
                        Text = "Done",
                        Command = new Command(() =>Navigation.PopAsync()),
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    }
                }
            });

            // Sorting before the loop makes the rows appear in the dictionary's sorted order. With
            // an empty or null dictionary only the header row is built and the count is not
            // refreshed.
            objImageStreamDictionaryLis = Common.SortImageDictionary(objImageStreamDictionaryLis);
            if (objImageStreamDictionaryLis != null && objImageStreamDictionaryLis.Count > 0)
            {
                SetImageCount();

                // A single recognizer is shared by every row's image or label and is created fresh
                // on each rebuild. AddImageToImageLayout later reuses this instance, so it depends
                // on this method having run first.
                galleryImageTapGestureRecognizer = new TapGestureRecognizer();

                // The loop runs over a list snapshot rather than the live dictionary.
                foreach (KeyValuePair<string, MemoryStream> objAttachment in objImageStreamDictionaryLis.ToList())
                {
                    #region common
                    // Tokens are matched as substrings anywhere in the lowercased key, not only as
                    // extensions. For example, "site_notes.txt" contains "txt" and becomes a label
                    // row, while "photo1.png" matches none and becomes an image row. Because "doc"
                    // also matches "docx" and "xls" matches "xlsx", those longer tests never
                    // change the outcome.
                    if (!objAttachment.Key.ToLower().Contains("pdf") && !objAttachment.Key.ToLower().Contains("doc") && !objAttachment.Key.ToLower().Contains("docx") && !objAttachment.Key.ToLower().Contains("txt") && !objAttachment.Key.ToLower().Contains("rtf") && !objAttachment.Key.ToLower().Contains("xls") && !objAttachment.Key.ToLower().Contains("xlsx") && !objAttachment.Key.ToLower().Contains("csv") && !objAttachment.Key.ToLower().Contains("mp4") && !objAttachment.Key.ToLower().Contains("avi") && !objAttachment.Key.ToLower().Contains("mov"))
                    {
                        StackLayout imgStcklayout = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(100, 10, 10, 10),
                            ClassId = objAttachment.Key
                        };
                        Image imageObj = new Image()
                        {
                            Source = ImageSource.FromStream(() => { return new MemoryStream(objAttachment.Value.ToArray()); }),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = objAttachment.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        };

                        // Image rows get a red cross on light gray, and document rows get a plain
                        // cross on a transparent background. Both use the same delete handler.
                        ImageButton imgBtn = new ImageButton()
                        {
                            ClassId = objAttachment.Key,
                            IsVisible = featuresmode == AppConstant.FeaturesMode.Create.ToString() || IsEditFlag ? true : false,
                            BackgroundColor = Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle_red.png",

                        };
                        imgBtn.Clicked += BTNDelete_Clicked;

                        imgStcklayout.Children.Add(imageObj);
                        imgStcklayout.Children.Add(imgBtn);
                        imageLayout.Children.Add(imgStcklayout);

                        // The tap recognizer goes on the image itself rather than the row, so
                        // tapping the delete button does not open the viewer.
                        imageObj.GestureRecognizers.Add(galleryImageTapGestureRecognizer);
                    }
                    else
                    {
                        StackLayout imgStcklayout = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(10, 10, 10, 10),
                            ClassId = objAttachment.Key,
                        };

                        // The key itself is shown as the label text; the trailing spaces separate
                        // it from the delete button.
                        Label labelObj = new Label()
                        {
                            ClassId = objAttachment.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            FontSize = 12,
                            Text = objAttachment.Key + "   ",
                        };

                        ImageButton imgBtn = new ImageButton()
                        {
                            ClassId = objAttachment.Key,
                            IsVisible = featuresmode == AppConstant.FeaturesMode.Create.ToString() || IsEditFlag ? true : false,
                            BackgroundColor = Colors.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",
                        };
                        imgBtn.Clicked += BTNDelete_Clicked;
                        imgStcklayout.Children.Add(labelObj);
                        imgStcklayout.Children.Add(imgBtn);
                        imageLayout.Children.Add(imgStcklayout);
                        labelObj.GestureRecognizers.Add(galleryImageTapGestureRecognizer);
                    }
                }
                // The handler is subscribed once, after the loop. Since the recognizer is new on
                // each rebuild, rebuilding does not stack subscriptions.
                galleryImageTapGestureRecognizer.Tapped += (OnTapGestureRecognizerTapped_Tapped);
                #endregion
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally { }
    }
    /// <summary>
    /// A Label sender means a document row, and any other sender is cast to Image. A sender of
    /// another type would throw the cast exception, which is then logged and shown to the user.
    /// </summary>
    private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {
            string strfileExtn = string.Empty;
            if (sender is Label)
            {
                Label labelObj = sender as Label;
                string strpath = string.Empty;

                // If no key matches, FirstOrDefault yields a default pair, so filename is null.
                KeyValuePair<string, MemoryStream> objFileName = objImageStreamDictionaryLis.Where(x => x.Key == labelObj.ClassId).FirstOrDefault();
                string filename = objFileName.Key;

                // The extension is chosen from the key's ending, ignoring case, in four
                // independent checks. For example, "notes.TXT" gives "txt". If no ending matches,
                // strfileExtn stays empty and the file name ends in a bare dot.
                if (labelObj.ClassId.ToLower().EndsWith("MP4".ToLower()) || labelObj.ClassId.ToLower().EndsWith("MOV".ToLower()) || labelObj.ClassId.ToLower().EndsWith("AVI".ToLower()))
                {
                    if (labelObj.ClassId.ToLower().EndsWith("MP4".ToLower()))
                    {
                        strfileExtn = "mp4";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("MOV".ToLower()))
                    {
                        strfileExtn = "mov";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("AVI".ToLower()))
                    {
                        strfileExtn = "avi";
                    }
                }

                if (labelObj.ClassId.ToLower().EndsWith("DOC".ToLower()) || labelObj.ClassId.ToLower().EndsWith("DOCX".ToLower()) || labelObj.ClassId.ToLower().EndsWith("RTF".ToLower()) || labelObj.ClassId.ToLower().EndsWith("TXT".ToLower()))
                {
                    if (labelObj.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                    {
                        strfileExtn = "docx";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("DOC".ToLower()))
                    {
                        strfileExtn = "doc";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("RTF".ToLower()))
                    {
                        strfileExtn = "rtf";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("TXT".ToLower()))
                    {
                        strfileExtn = "txt";
                    }

                }

                if (labelObj.ClassId.ToLower().EndsWith("XLS".ToLower()) || labelObj.ClassId.ToLower().EndsWith("XLSX".ToLower()) || labelObj.ClassId.ToLower().EndsWith("CSV".ToLower()))
                {
                    if (labelObj.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                    {
                        strfileExtn = "xlsx";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("XLS".ToLower()))
                    {
                        strfileExtn = "xls";
                    }
                    else if (labelObj.ClassId.ToLower().EndsWith("CSV".ToLower()))
                    {
                        strfileExtn = "csv";
                    }

                }
                if (labelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    strfileExtn = "pdf";
                }
                // The extension is appended to the full key even when the key already ends with
                // it. For example, key "report.pdf" becomes "report.pdf.pdf" in the cache
                // directory, and "reportpdf" becomes "reportpdf.pdf".
                strpath = Path.Combine(FileSystem.CacheDirectory, filename + "." + strfileExtn);
                var imgstream = objImageStreamDictionaryLis.Where(x => x.Key == labelObj.ClassId).ToList();
                // Any earlier file with the same name is overwritten, so each tap writes out the
                // current bytes.
                File.WriteAllBytes(strpath, imgstream[0].Value.ToArray());
                if (labelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    WebView webView = new WebView();
                    // PDFs are shown in an in-app WebView through a file URI and pushed on the
                    // main page's navigation stack. The early return skips the launcher.
                    webView.Source = new UrlWebViewSource { Url = new Uri(strpath).AbsoluteUri };

                    ContentPage PDFViewer = new ContentPage
                    {
                        Title = "PDFViewer",
                        Content = webView,
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(PDFViewer, true);
                    return;
                }
                else
                {

                    // Every non-PDF attachment, video and spreadsheet included, is handed to the
                    // platform launcher as a read-only file under the same name used when writing.
                    await Launcher.Default.OpenAsync(new OpenFileRequest(filename + "." + strfileExtn, new ReadOnlyFile(strpath)));
                }
            }
            else
            {
                // done only for image file
                Image ImageObj = (Image)sender;
                StackLayout stackLayout = new StackLayout();

                // The bytes are looked up again by the tapped image's ClassId. If no entry
                // matches, indexing the empty list throws, and the exception is handled by the
                // catch below.
                var bytearray = objImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();
                stackLayout.Children.Add(new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 10, 10, 10),
                    Children ={
                             new Button
                             {
                                 Text = "Exit",
                                 Command = new Command(() =>Done()),
                                 HorizontalOptions = LayoutOptions.EndAndExpand
                             }
					    }
                });
                stackLayout.Children.Add(new Image()
                {
                    Source = ImageSource.FromStream(() => { return new MemoryStream(bytearray[0].Value.ToArray()); }),
                });

                ContentPage contentPage = new ContentPage()
                {
                    Title = "Image Gallery",
                    Content = stackLayout,
                };
                // The full-size page is pushed on this page's own Navigation, and its Exit button
                // returns through Done.
                await this.Navigation.PushAsync(contentPage, true);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            // Unlike the other methods here, this handler also shows the exception message to the
            // user, not only logs it.
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Pops the current page only when the view model is not busy; otherwise the tap is ignored.
    /// </summary>
    public void Done()
    {
        if (!addNewLocationViewModel.IsBusy)
        {
            Navigation.PopAsync();
        }
    }
    /// <summary>
    /// Shows the total number of dictionary entries, documents included, on CountBtn. A null
    /// dictionary leaves the existing text unchanged.
    /// </summary>
    public void SetImageCount()
    {
        try
        {
            if (objImageStreamDictionaryLis != null)
            {
                CountBtn.Text = string.Empty;
                CountBtn.Text = objImageStreamDictionaryLis.Count == 0 ? "0" : objImageStreamDictionaryLis.Count.ToString();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally
        {

        }
    }
    /// <summary>
    /// Appends one row for a newly added attachment without rebuilding the gallery. If imageLayout
    /// has not been created yet, nothing is drawn and only the dictionary holds the entry. Unlike
    /// the rebuild, the delete button here has no visibility condition.
    /// </summary>
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            // As in the gallery builder, these tokens are matched ignoring case, so the same key
            // lands in the same branch here as there.
            if (!ClassID.ToUpper().Contains("PDF") && !ClassID.ToUpper().Contains("DOC") && !ClassID.ToUpper().Contains("DOCX") && !ClassID.ToUpper().Contains("RTF") && !ClassID.ToUpper().Contains("TXT") && !ClassID.ToUpper().Contains("XLS") && !ClassID.ToUpper().Contains("XLSX") && !ClassID.ToUpper().Contains("CSV") && !ClassID.ToUpper().Contains("MP4") && !ClassID.ToUpper().Contains("AVI") && !ClassID.ToUpper().Contains("MOV"))
            {
                if (imageLayout is not null)
                {
                    StackLayout imgStcklayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(100, 10, 10, 10),
                        ClassId = ClassID
                    };
                    Image imageObj = new Image()
                    {
                        Source = ImageSource.FromStream(() => { return new MemoryStream(ImgBytArray); }),
                        HeightRequest = 150,
                        WidthRequest = 150,
                        ClassId = ClassID,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Aspect = Aspect.AspectFill,
                    };

                    ImageButton imgBtn = new ImageButton()
                    {
                        ClassId = ClassID,
                        BackgroundColor = Colors.LightGray,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle_red.png",
                    };
                    imgBtn.Clicked += BTNDelete_Clicked;

                    imgStcklayout.Children.Add(imageObj);
                    imgStcklayout.Children.Add(imgBtn);
                    this.imageLayout.Children.Add(imgStcklayout);
                    // The row is wired to the recognizer created by the last
                    // CreateImageGalleryView call, which already carries the tap handler.
                    imageObj.GestureRecognizers.Add(galleryImageTapGestureRecognizer);
                }

            }
            else if (imageLayout is not null)
            {
                StackLayout imgStcklayout = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(10, 10, 10, 10),
                    ClassId = ClassID,
                };

                Label labelObj = new Label()
                {
                    ClassId = ClassID,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    Text = ClassID + "   ",
                };

                ImageButton imgBtn = new ImageButton()
                {
                    ClassId = ClassID,
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Source = "cross_in_circle.png",
                };

                imgBtn.Clicked += BTNDelete_Clicked;
                imgStcklayout.Children.Add(labelObj);
                imgStcklayout.Children.Add(imgBtn);
                this.imageLayout.Children.Add(imgStcklayout);

                labelObj.GestureRecognizers.Add(galleryImageTapGestureRecognizer);

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally { }
    }
    #endregion
    /// <summary>
    /// Parses the entry text as a long and checks it against the int range. For example,
    /// "2147483648" exceeds int.MaxValue, so an alert is shown and the last character is dropped,
    /// giving "214748364". Text that is not a whole number, or that is too large for a long, makes
    /// Convert throw. That exception is only logged, and the control is not registered.
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            CustomEntryField entry = sender as CustomEntryField;
            if (entry.Text.Length > 0)
            {
                var oldText = ((CustomEntryField)sender).Text;
                long enteredVal = Convert.ToInt64(entry.Text);
                var maxValue = int.MaxValue;
                var minValue = Int32.MinValue;

                if (enteredVal < minValue || enteredVal > maxValue)
                {
                    DisplayAlert("OK",
                        $"You can enter upto {maxValue.ToString()}",
                            "OK");
                    // Only the final character is removed, so this acts as a one-keystroke undo.
                    // The trimmed text is then registered through AddOrUpdateControl below.
                    entry.Text = oldText.Remove(oldText.Length - 1);

                }
                Common.AddOrUpdateControl(entry);
            }
            else
            {
                // Empty text is still registered, so clearing the field is recorded as well.
                Common.AddOrUpdateControl(entry);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
    #endregion

}
