/*
 * Collects attachments for the record activity form from the file picker, the camera or the photo
 * gallery, and shows them on a gallery page where they can be deleted. Each add path copies the
 * picked content into a MemoryStream, adds it to ObjImageStreamDictionaryLis under a generated
 * key, re-sorts that dictionary through Common.SortImageDictionary, refreshes the count, renders
 * the item and records a path in ObjImageFilePath under the same key. The gallery view rebuilds
 * ImageLayout from the dictionary. A delete removes the row and the dictionary entry and appends
 * the key to DeleteImageList. Every method except FindAndManipulateImageButton catches its
 * exceptions and reports them through Crashes.TrackError; most of these methods are async void, so
 * no caller could observe a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.UI;
using Microsoft.AppCenter.Crashes;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Media;
using FieldSeekerMAUI.Helpers;
using CommunityToolkit.Maui.Core.Extensions;
using System.IO.Compression;
using FieldSeeker.Enums;
using Esri.ArcGISRuntime.Tasks.Offline;
using System.Linq;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;

using static Microsoft.Maui.ApplicationModel.Permissions;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Accepts any picked file whose extension matches an entry of fileExtension, compared in lower
    /// case; other files get an alert and are not stored.
    /// </summary>
    private async void AddPDF()
    {
        try
        {
            string fullPath = string.Empty;
            string checkFileExtension = string.Empty;


            var file = await FilePicker.PickAsync();


            if (file == null)
                return;

            // The extension is the text after the last dot, so "Site.Photo.PDF" gives "PDF" and
            // then "pdf"; a name with no dot gives the whole name, which must then match a list
            // entry itself.
            string[] fileExtensionCheck = file.FileName.Split('.');
            checkFileExtension = fileExtensionCheck[fileExtensionCheck.Length - 1];

            checkFileExtension = checkFileExtension.ToLower();

            bool check = false;

            for (int i = 0; i < fileExtension.Count; i++)
            {

                if (checkFileExtension == fileExtension[i].ToLower())
                {

                    check = true;
                    break;
                }



            }
            if (check == false)
            {
                await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");

                return;
            }


            // The whole file is buffered in memory. ToArray copies the full buffer whatever the
            // stream's position, which sits at the end after CopyTo, so bytes holds all the
            // content.
            var stream = await file.OpenReadAsync();

            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            var bytes = memoryStream.ToArray();

            fullPath = file.FullPath;

            // The key is the current date-time plus the upper-cased extension. Because it contains
            // e.g. "PDF", the gallery's substring test later shows it as a file label, not an
            // image. Dictionary.Add throws on a key that already exists, so a second add that gets
            // the same timestamp ends in the catch block with nothing stored.
            string key = Common.GetCurrentDateTime() + "." + checkFileExtension.ToUpper();



            ObjImageStreamDictionaryLis.Add(key, memoryStream);

            // The field is replaced by the sorted dictionary that SortImageDictionary returns, so
            // the order in the gallery follows that helper.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(key, bytes);

            // The file path is recorded last, under the same key as the stream.
            ObjImageFilePath.Add(key, fullPath);

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);


        }
    }

    /// <summary>
    /// IsUpdate is set before the action sheet appears, so it stays set even when the user cancels.
    /// Index 0 of MediaOptions opens the camera and index 1 the gallery; any other result, such as
    /// a dismissed sheet, gives an index that no case handles, so nothing happens. The helpers are
    /// not awaited and return while the capture is still running.
    /// </summary>
    private async void TakePicture()
    {
        try
        {
            IsUpdate = true;
            var result = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
            if (result == "Cancel")
            {
                return;
            }
            var index = AppConstant.MediaOptions.ToList().IndexOf(result);
            switch (index)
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

    private async void TakePictureFromGallery()
    {
        try
        {



            string fullPath = string.Empty;

            await Task.Delay(100);

            var file = await MediaPicker.PickPhotoAsync();


            // A null result means the user closed the picker, so nothing is added.
            if (file == null)
                return;


            var stream = await file.OpenReadAsync();

            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            var bytes = memoryStream.ToArray();

            // This path joins the cache directory and the picked file name; nothing here writes
            // the bytes to it.
            fullPath = Path.Combine(FileSystem.CacheDirectory, file.FileName);

            // Every gallery or camera key ends in ".png" whatever the source format. The gallery's
            // substring test covers the whole key, so the PointLocation prefix is part of that
            // test too.
            string key = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime() + ".png";

            ObjImageStreamDictionaryLis.Add(key, memoryStream);

            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(key, bytes);

            ObjImageFilePath.Add(key, fullPath);

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// Follows the same steps as TakePictureFromGallery, except that the photo comes from
    /// CapturePhotoAsync.
    /// </summary>
    private async void TakePictureByCamera()
    {
        try
        {


            string fullPath = string.Empty;

            await Task.Delay(100);

            var files = await MediaPicker.CapturePhotoAsync();


            if (files == null)
                return;
            var stream = await files.OpenReadAsync();

            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            var bytes = memoryStream.ToArray();

            fullPath = Path.Combine(FileSystem.CacheDirectory, files.FileName);

            string key = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime() + ".png";



            ObjImageStreamDictionaryLis.Add(key, memoryStream);

            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(key, bytes);

            ObjImageFilePath.Add(key, fullPath);

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// When any attachments exist, this opens the gallery. Otherwise it offers the capture sheet
    /// only when IsEditAttachment is true, and does nothing at all in the remaining case.
    /// </summary>
    private async void EditPicture()
    {
        try
        {
            IsUpdate = true;
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                CreateImagGallery();
            }
            else if (IsEditAttachment == true)
            {
                var result = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
                if (result == "Cancel")
                {
                    return;
                }
                var index = AppConstant.MediaOptions.ToList().IndexOf(result);
                switch (index)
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
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// Follows the same flow as TakePicture: it sets IsUpdate and then routes sheet index 0 to the
    /// camera and index 1 to the gallery.
    /// </summary>
    private async void CaptureImage()
    {
        try
        {
            IsUpdate = true;
            var result = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
            if (result == "Cancel")
            {
                return;
            }

            var index = AppConstant.MediaOptions.ToList().IndexOf(result);

            switch (index)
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
    /// The freshly built ImageLayout is wrapped in a ScrollView on a new page. PushAsync is not
    /// awaited, so the method returns before navigation completes.
    /// </summary>
    public void CreateImagGallery()
    {
        try
        {

            CreateImageGalleryView();
            ContentPage imageGalleryPage = new ContentPage
            {
                Content = new ScrollView { Content = ImageLayout },

            };

            imageGalleryPage.Title = "Image Gallery";

            Navigation.PushAsync(imageGalleryPage);
        }

        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// Each call replaces ImageLayout with a new layout, so rows from an earlier build are dropped
    /// and every entry is rendered again from the dictionary.
    /// </summary>
    public void CreateImageGalleryView()
    {
        try
        {
            ImageLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 50, 10, 10),
            };
            // The Add button is hidden only when Featuresmode is not Create and IsEditFlag is
            // false; the delete buttons below follow the same rule.
            StackLayout stackPanel = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10),
                Children = {
                    new Button{Text="Add",Command=new Command(()=>{AddMedia(true);}),HorizontalOptions=LayoutOptions.Start,IsVisible=(Featuresmode != AppConstant.FeaturesMode.Create.ToString() && !IsEditFlag)?false:true},
                    new Button{Text="Done",Command=new Command(()=>{Navigation.PopAsync();}),HorizontalOptions=LayoutOptions.EndAndExpand},
                }
            };
            ImageLayout.Add(stackPanel);
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                SetImageCount();
                // One recognizer instance is shared by every row, and its Tapped handler is
                // attached once, after the loop.
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();


                // The loop runs over a ToList snapshot of the dictionary's entries.
                foreach (var item in ObjImageStreamDictionaryLis.ToList())
                {
                    // The test matches the lowercased key anywhere, not only at its end. For
                    // example, "ABC.PDF" becomes "abc.pdf", contains "pdf" and gets a label row,
                    // while a key with none of these substrings gets an image row. "doc" already
                    // matches every key that "docx" would, and "xls" every key that "xlsx" would.
                    if (!(item.Key.ToLower().Contains("pdf") || item.Key.ToLower().Contains("doc") || item.Key.ToLower().Contains("docx") || item.Key.ToLower().Contains("txt") || item.Key.ToLower().Contains("rtf") || item.Key.ToLower().Contains("xls") || item.Key.ToLower().Contains("xlsx") || item.Key.ToLower().Contains("csv") || item.Key.ToLower().Contains("mp4") || item.Key.ToLower().Contains("avi") || item.Key.ToLower().Contains("mov")))
                    {
                        // The row, its content and its delete button all carry the key as ClassId;
                        // BTNDelete_Clicked relies on this to find the row to remove.
                        StackLayout subStpanel = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(100, 10, 10, 10),
                            ClassId = item.Key.ToString(),
                        };

                        Image img = new Image()
                        {
                            Source = ImageSource.FromStream(() => new MemoryStream(item.Value.ToArray())),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = item.Key.ToString(),
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,

                        };



                        // Image rows get a light grey delete button; file rows use a transparent
                        // one.
                        ImageButton imageButtonDelete = new ImageButton
                        {
                            ClassId = item.Key.ToString(),
                            IsVisible = (Featuresmode != AppConstant.FeaturesMode.Create.ToString() && !IsEditFlag) ? false : true,
                            BackgroundColor = Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",
                        };
                        imageButtonDelete.Clicked += BTNDelete_Clicked;
                        subStpanel.Children.Add(img);
                        subStpanel.Children.Add(imageButtonDelete);
                        ImageLayout.Add(subStpanel);


                        img.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }

                    else
                    {
                        StackLayout subStpanel = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(10, 10, 10, 10),
                            ClassId = item.Key.ToString(),
                        };

                        Label file = new Label()
                        {
                            Text = item.Key + "   ",
                            FontSize = 12,
                            ClassId = item.Key.ToString(),
                            HorizontalOptions = LayoutOptions.Center
                        };

                        ImageButton imageButtonDelete = new ImageButton
                        {
                            ClassId = item.Key.ToString(),
                            IsVisible = (Featuresmode != AppConstant.FeaturesMode.Create.ToString() && !IsEditFlag) ? false : true,
                            BackgroundColor = Colors.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",
                        };
                        imageButtonDelete.Clicked += BTNDelete_Clicked;
                        subStpanel.Children.Add(file);
                        subStpanel.Children.Add(imageButtonDelete);
                        ImageLayout.Add(subStpanel);


                        file.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }





                }


                GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;
            }

        }
        catch (Exception grp)
        {
            Crashes.TrackError(grp);

        }
    }



    #region Image Layout

    /// <summary>
    /// Finds the row whose ClassId equals the clicked button's ClassId; if several match, the last
    /// one wins. The name comparison matches only children whose runtime type is exactly
    /// StackLayout.
    /// </summary>
    void BTNDelete_Clicked(System.Object sender, System.EventArgs e)
    {


       
        try
        {
            StackLayout parentStackLayout = null;
            ImageButton imageButton = (ImageButton)sender;

           
            foreach (var item in ImageLayout.Children)
           {
               if (item.GetType().Name == "StackLayout")
               {
                   var x = (StackLayout)item;
                   if (x.ClassId == imageButton.ClassId)
                   {
                       parentStackLayout = x;
                   }


               }
            }

            if (parentStackLayout != null)
            {
                ImageLayout.Children.Remove(parentStackLayout);
            }
            // The key is removed from the dictionary and added to DeleteImageList even if no row
            // was found. Remove returns false for a key that is absent instead of throwing.
            ObjImageStreamDictionaryLis.Remove(imageButton.ClassId);
            DeleteImageList.Add(imageButton.ClassId);
            SetImageCount();

        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
            // Besides being tracked, the exception message is shown to the user.
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);

        }

    }

    /// <summary>
    /// Walks the parent recursively and removes any ImageButton whose ClassId matches the sender's
    /// from ImageLayout's own children, so the removal has an effect only when the button is a
    /// direct child of ImageLayout.
    /// </summary>
    private void FindAndManipulateImageButton(Microsoft.Maui.Controls.StackLayout parent, object sender)
    {

       


        ImageButton imageButton = (ImageButton)sender;
        foreach (var child in parent.Children)
        {
            if (child is ImageButton imgButton)
            {

               if(imgButton.ClassId == imageButton.ClassId)
                {
                    ImageLayout.Children.Remove(child);
                }
               

                // Logs for every ImageButton visited, whether it matched or not.
                System.Console.WriteLine("ImageButton found and event handler added.");
            }
            else if (child is StackLayout layout)
            {
                
                // Each recursive call also runs the removal, the DeleteImageList append and
                // SetImageCount at its end, so the key is appended once for each StackLayout
                // visited.
                FindAndManipulateImageButton(layout,sender);
            }
        }
        ObjImageStreamDictionaryLis.Remove(imageButton.ClassId);
        DeleteImageList.Add(imageButton.ClassId);
        SetImageCount();

    }
    #endregion

}
