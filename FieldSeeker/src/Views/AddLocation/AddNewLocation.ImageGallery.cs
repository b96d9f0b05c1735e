/*
 * Manages the attachment gallery for the add-location page: choosing a new picture from the camera
 * or the gallery, listing existing attachments on a pushed page, deleting them, and opening one
 * when it is tapped. Attachments live in ObjImageStreamDictionaryLis, keyed by name, and each key
 * is copied into the ClassId of its row, its thumbnail or label, and its delete button; the delete
 * and tap handlers use that ClassId to find their entry again. CreateImageGalleryView fills the
 * shared ImageLayout and creates the single tap recognizer that every row uses.
 * AddImageToImageLayout appends further rows to that same layout and recognizer, so it has effect
 * only after a gallery build. Keys that contain a document or video token are shown as text labels
 * and opened as files; all other keys are decoded as pictures.
 */
using FieldSeeker.Helpers;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Colors = Microsoft.Maui.Graphics.Colors;
using File = System.IO.File;
using Path = System.IO.Path;
namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    /// <summary>
    /// Opens the gallery when attachments already exist. With none, it offers the camera/gallery
    /// choice only when IsEditAttachment is true, and otherwise does nothing beyond setting
    /// IsUpdate.
    /// </summary>
    private async void EditPicture()
    {
        try
        {
            // IsUpdate is set before any branch, so it stays true even when the user cancels or
            // nothing is shown.
            IsUpdate = true;
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                CreateImagGallery();
            }
            else
            {
                if (IsEditAttachment == true)
                {
                    string Action = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);

                    if (Action is "Cancel")
                        return;
                    // The chosen text is mapped back to its position in AppConstant.MediaOptions,
                    // so position 0 must be the camera option and position 1 the gallery option.
                    // Any answer not in that list gives -1 and falls through the switch with no
                    // action.
                    switch (AppConstant.MediaOptions.ToList().IndexOf(Action))
                    {
                        case 0:
                            TakePictureByCamera();
                            break;
                        case 1:
                            TakePictureFromGallery();
                            break;
                    }
                }
            }


        }
        catch (Exception ex)
        {

            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Makes the same camera/gallery choice as EditPicture, but always asks, without first checking
    /// for existing attachments or IsEditAttachment.
    /// </summary>
    private async void CaptureImage()
    {
        try
        {
            IsUpdate = true;
            string? Action = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);

            if (Action is "Cancel")
                return;


            switch (AppConstant.MediaOptions.ToList().IndexOf(Action))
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
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Builds a fresh gallery layout and shows it inside a scrollable page of its own. The push is
    /// not awaited, so the method returns before navigation finishes, and this catch only sees
    /// errors raised before that point.
    /// </summary>
    public void CreateImagGallery()
    {
        try
        {
            CreateImageGalleryView();

            var ScrollView = new ScrollView()
            {
                Content = ImageLayout
            };
            ContentPage objPopupPage = new ContentPage()
            {
                Title = "Image Gallery",
                Content = ScrollView
            };
            Navigation.PushAsync(objPopupPage);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Rebuilds ImageLayout from scratch on every call, so earlier rows are discarded. The button
    /// row is always the first child and carries no ClassId, which keeps it from ever matching a
    /// key in BTNDelete_Clicked.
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


            var ButtonLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = 10 };

            ButtonLayout.Children.Add(new Button
            {
                Text = "Add",
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = Featuresmode != AppConstant.FeaturesMode.Create.ToString() && IsEditFlag == false ? false : true,
                Command = new Command(() =>
                {
                    AddMedia(true);
                }),
            });

            ButtonLayout.Children.Add(new Button
            {
                Text = "Done",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Command = new Command(() =>
                {
                    Navigation.PopAsync();
                }),
            });

            ImageLayout.Children.Add(ButtonLayout);

            // Sorting happens before any rows are built, so the on-screen order follows
            // Common.SortImageDictionary. The sorted result replaces the field, so the handlers
            // below look entries up in the sorted collection.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);

            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                SetImageCount();
                // A new recognizer is created for each build and shared by every row. Its Tapped
                // handler is attached once, after the loop, and the handler tells labels from
                // images by the sender's type.
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();
                foreach (var item in ObjImageStreamDictionaryLis.ToList())
                {
                    // Tokens are matched as substrings anywhere in the key, ignoring case. Both
                    // 'site.PDF' and 'pdfscan.jpg' take the label branch, and a key containing
                    // 'docx' or 'xlsx' is already caught by the shorter 'doc' or 'xls' test.
                    if (item.Key.ToLower().Contains("pdf".ToLower()) || item.Key.ToLower().Contains("doc".ToLower()) || item.Key.ToLower().Contains("docx".ToLower()) || item.Key.ToLower().Contains("txt".ToLower()) || item.Key.ToLower().Contains("rtf".ToLower()) || item.Key.ToLower().Contains("xls".ToLower()) || item.Key.ToLower().Contains("xlsx".ToLower()) || item.Key.ToLower().Contains("csv".ToLower()) || item.Key.ToLower().Contains("mp4".ToLower()) || item.Key.ToLower().Contains("avi".ToLower()) || item.Key.ToLower().Contains("mov".ToLower()))
                    {
                        var StackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 10, 10, 10), ClassId = item.Key };

                        // The label text is the full key followed by spaces, so the attachment
                        // name itself is what the user sees and taps.
                        var Label = new Label { ClassId = item.Key, HorizontalOptions = LayoutOptions.Center, FontSize = (12), Text = item.Key + "   " };

                        ImageButton ButtonDelete = new()
                        {
                            ClassId = item.Key,
                            IsVisible = Featuresmode != AppConstant.FeaturesMode.Create.ToString() && IsEditFlag == false ? false : true,
                            BackgroundColor = Colors.Transparent,

                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",

                        };
                        ButtonDelete.Clicked += BTNDelete_Clicked;

                        StackLayout.Children.Add(Label);
                        StackLayout.Children.Add(ButtonDelete);

                        ImageLayout.Children.Add(StackLayout);
                        Label.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                    else
                    {
                        var StackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(100, 10, 10, 10), ClassId = item.Key };

                        var Image = new Image
                        {
                            Source = ImageSource.FromStream(() =>
                                     new MemoryStream(item.Value.ToArray())),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = item.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill
                        };

                        ImageButton ButtonDelete = new()
                        {
                            ClassId = item.Key,
                            IsVisible = Featuresmode != AppConstant.FeaturesMode.Create.ToString() && IsEditFlag == false ? false : true,
                            BackgroundColor = Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",

                        };
                        ButtonDelete.Clicked += BTNDelete_Clicked;

                        StackLayout.Children.Add(Image);
                        StackLayout.Children.Add(ButtonDelete);
                        ImageLayout.Children.Add(StackLayout);

                        Image.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);



                    }
                }

                GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Finds the row whose ClassId equals the tapped button's key and removes it from the layout.
    /// It then drops the key from the in-memory dictionary and from ObjImageFilePath, records it in
    /// DeleteImageList, and refreshes the count.
    /// </summary>
    private void BTNDelete_Clicked(object? sender, EventArgs e)
    {
        try
        {


            StackLayout st = null;
            ImageButton clickedItem = (ImageButton)sender;
            foreach (var item in ImageLayout.Children)
            {
                // Only children whose runtime type is exactly StackLayout are considered. If
                // several rows share the key, the last one found is the one removed.
                if (item.GetType().Name == "StackLayout")
                {
                    StackLayout linkedItem = (StackLayout)item;
                    if (linkedItem.ClassId == clickedItem.ClassId)
                    {
                        st = linkedItem;
                    }
                }
            }
            if (st != null)
            {
                ImageLayout.Children.Remove(st);
            }

            // These collection updates run even when no row was found in the layout, so the key is
            // still removed and still recorded as deleted.
            ObjImageStreamDictionaryLis.Remove(clickedItem.ClassId);
            DeleteImageList.Add(clickedItem.ClassId);
            ObjImageFilePath.Remove(clickedItem.ClassId);
            SetImageCount();


        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            // Unlike the gallery build, failures here are shown to the user as well as tracked.
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Opens the tapped attachment. A Label sender means a document or video: it is written to the
    /// cache directory and then shown in a WebView if it is a PDF, or handed to the system launcher
    /// otherwise. Any other sender is cast to Image and shown full size on a new page.
    /// </summary>
    private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {


            string Extension = string.Empty;
            if (sender is Label)
            {

                var label = sender as Label;
                string path = string.Empty;
                KeyValuePair<string, MemoryStream> ObjStreamDictionary = new();
                // If no entry has this key, the default pair gives a null FileName, and the
                // ImageList[0] lookup below throws; the catch then reports the error and displays
                // it.
                ObjStreamDictionary = ObjImageStreamDictionaryLis.Where(x => x.Key == label.ClassId).FirstOrDefault();
                var FileName = ObjStreamDictionary.Key;

                // The extension comes from the key's ending. If nothing matches, Extension stays
                // empty and the file name ends in a bare dot.
                if (label.ClassId.ToLower().EndsWith("MP4".ToLower()) || label.ClassId.ToLower().EndsWith("MOV".ToLower()) || label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("MP4".ToLower()))
                        Extension = "mp4";
                    else if (label.ClassId.ToLower().EndsWith("MOV".ToLower()))
                        Extension = "mov";
                    else if (label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                        Extension = "avi";
                }

                if (label.ClassId.ToLower().EndsWith("DOC".ToLower()) || label.ClassId.ToLower().EndsWith("DOCX".ToLower()) || label.ClassId.ToLower().EndsWith("RTF".ToLower()) || label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                        Extension = "docx";
                    else if (label.ClassId.ToLower().EndsWith("DOC".ToLower()))
                        Extension = "doc";
                    else if (label.ClassId.ToLower().EndsWith("RTF".ToLower()))
                        Extension = "rtf";
                    else if (label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                        Extension = "txt";
                }
                if (label.ClassId.ToLower().EndsWith("XLS".ToLower()) || label.ClassId.ToLower().EndsWith("XLSX".ToLower()) || label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                        Extension = "xlsx";
                    else if (label.ClassId.ToLower().EndsWith("XLS".ToLower()))
                        Extension = "xls";
                    else if (label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                        Extension = "csv";
                }

                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                    Extension = "pdf";

                // FileName is the whole key, so the extension is appended again. For example, the
                // key 'plan.pdf' is written as 'plan.pdf.pdf' in the cache directory, replacing
                // any earlier file of that name.
                string targetFile = Path.Combine(FileSystem.CacheDirectory, FileName + "." + Extension);
                var ImageList = ObjImageStreamDictionaryLis.Where(x => x.Key == label.ClassId).ToList();
                File.WriteAllBytes(targetFile, ImageList[0].Value.ToArray());

                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    var webView = new WebView();
                    // PDFs are shown in a WebView pointed at the cached file's file URI. The page
                    // is pushed on the application main page's navigation stack, not this page's.
                    webView.Source = new UrlWebViewSource
                    {
                        Url = new Uri(targetFile).AbsoluteUri
                    };
                    var objPopupPage1 = new ContentPage()
                    {
                        Title = "PDFViewer",

                        Content = webView
                    };
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(objPopupPage1);
                    return;
                }

                // Every other type goes to the platform launcher, which picks an app for the file.
                // The title passed is the same name the cached file was written under.
                await Launcher.Default.OpenAsync(new OpenFileRequest(FileName + "." + Extension, new ReadOnlyFile(targetFile)));
                return;
            }


            // Any sender that is not a Label is cast to Image. The entry is looked up by the
            // image's ClassId and shown at its natural size with an Exit button.
            Image ImageObj = (Image)sender;
            var stackLayout = new StackLayout();
            var ObjStream = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();

            var StackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = 10 };
            StackLayout.Children.Add(new Button
            {
                Text = "Exit",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Command = new Command(() =>
                {
                    Done();
                }),
            });
            var Image = new Image
            {
                Source = ImageSource.FromStream(() =>
                                  new MemoryStream(ObjStream[0].Value.ToArray())),
            };
            stackLayout.Children.Add(StackLayout);
            stackLayout.Children.Add(Image);
            ContentPage objPopupPage = new ContentPage()
            {
                Title = "Image Gallery",
                Content = stackLayout
            };
            await Navigation.PushAsync(objPopupPage);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Pops the current page only while the view model is not busy; otherwise the tap is ignored
    /// and the viewer stays open.
    /// </summary>
    public void Done()
    {
        if (addNewLocationViewModel.IsBusy != true)
        {
            Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Appends one row for a newly added attachment to the gallery layout that is already built,
    /// and adds nothing while ImageLayout is null. Only the layout changes here: the dictionary,
    /// the image count and the recognizer are left as they are.
    /// </summary>
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            // As in the gallery build, these tokens are matched ignoring case, so the same key
            // lands in the same branch here as there.
            if (!ClassID.ToUpper().Contains("PDF") && !ClassID.ToUpper().Contains("DOC") && !ClassID.ToUpper().Contains("DOCX") && !ClassID.ToUpper().Contains("RTF") && !ClassID.ToUpper().Contains("TXT") && !ClassID.ToUpper().Contains("XLS") && !ClassID.ToUpper().Contains("XLSX") && !ClassID.ToUpper().Contains("CSV") && !ClassID.ToUpper().Contains("MP4") && !ClassID.ToUpper().Contains("AVI") && !ClassID.ToUpper().Contains("MOV"))
            {

                if (ImageLayout is not null)
                {
                    var StackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(100, 10, 10, 10), ClassId = ClassID };

                    var Image = new Image
                    {
                        Source = ImageSource.FromStream(() =>
                                          new MemoryStream(ImgBytArray)),
                        ClassId = ClassID
                    };

                    Image.HeightRequest = 150;
                    Image.WidthRequest = 150;
                    Image.ClassId = ClassID;
                    Image.VerticalOptions = LayoutOptions.Center;
                    Image.HorizontalOptions = LayoutOptions.Center;
                    Image.Aspect = Aspect.AspectFill;
                    // Unlike the gallery build, delete buttons created here set no IsVisible, so
                    // they show in every mode.
                    ImageButton ButtonDelete = new()
                    {
                        ClassId = ClassID,
                        BackgroundColor = Colors.LightGray,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle.png",


                    };
                    ButtonDelete.Clicked += BTNDelete_Clicked;

                    // Uses the recognizer from the last gallery build that had entries. A build
                    // over an empty dictionary does not create one, so taps on this row depend on
                    // that earlier build.
                    Image.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    StackLayout.Children.Add(Image);
                    StackLayout.Children.Add(ButtonDelete);
                    ImageLayout.Children.Add(StackLayout);


                }
            }
            else
            {
                if (ImageLayout is not null)
                {

                    var StackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 10, 10, 10), ClassId = ClassID };

                    var Label = new Label { ClassId = ClassID, HorizontalOptions = LayoutOptions.Center, FontSize = (12), Text = ClassID + "   " };

                    ImageButton ButtonDelete = new()
                    {
                        ClassId = ClassID,

                        BackgroundColor = Colors.Transparent,

                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle.png",

                    };
                    ButtonDelete.Clicked += BTNDelete_Clicked;

                    StackLayout.Children.Add(Label);
                    StackLayout.Children.Add(ButtonDelete);


                    ImageLayout.Children.Add(StackLayout);

                    Label.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);

                }

            }


        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
