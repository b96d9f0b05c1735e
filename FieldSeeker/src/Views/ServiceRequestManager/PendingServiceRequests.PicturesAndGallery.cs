/*
 * Lets the user attach photos to a pending service request, then browse, open and remove its
 * attachments on a gallery page. A captured or picked photo is copied into a MemoryStream and
 * stored in ObjImageStreamDictionaryLis under a generated key. That key is also the ClassId of
 * every control built for the entry, which is how the delete and tap handlers find the entry
 * again. CreateImageGallery rebuilds ImageLayout from the dictionary and pushes it as a page, and
 * the page's Add button leads back to AddCameraImage. Deleting removes the key from both stores
 * and records it in DeleteImageList. Tapping writes a document or video to the cache folder and
 * opens it, or shows a picture full size.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Controls;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Windows.Input;
using System.Xml.Linq;
using MauiPopup;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.AppCenter.Crashes;
using System.Xml.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Xaml.Diagnostics;
using System.Text.Json;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
    /// <summary>
    /// Shows the MediaOptions action sheet and dispatches by the chosen option's position: the
    /// first captures with the camera, the second picks from the gallery. Any other answer gives
    /// index -1 from IndexOf and matches no case. Both targets are async void, so they run on
    /// without being awaited here.
    /// </summary>
    private async void AddCameraImage()
    {
        try
        {
            var ChooseMediaType = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, FieldSeekerMAUI.Constants.AppConstant.MediaOptions);
            if (ChooseMediaType == "Cancel")
            {
                return;
            }
            switch (FieldSeekerMAUI.Constants.AppConstant.MediaOptions.ToList().IndexOf(ChooseMediaType))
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
            String FilePath = string.Empty;
            await Task.Delay(100);
            FileResult result = await MediaPicker.Default.PickPhotoAsync();
            if (result == null)
                return;

            Stream stream = await result.OpenReadAsync();
            // The whole picked stream is copied into a MemoryStream that becomes the dictionary
            // value. ToArray copies every byte regardless of the position, which is left at the
            // end by CopyTo.
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] imageBytes = ms.ToArray();
            // This path joins the cache folder with the picker's own file name. It is only
            // recorded in ObjImageFilePath, and no file is written here.
            FilePath = System.IO.Path.Combine(FileSystem.CacheDirectory, result.FileName);
            // The key ignores the picked file's name: it is PointLocation plus the current
            // date-time text plus ".png". If two additions get the same date-time text,
            // Dictionary.Add throws, and the catch only reports it, so nothing further is stored.
            string strFileName = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
            ObjImageStreamDictionaryLis.Add(strFileName, ms);
            // Sorting runs after the add so the new entry takes its sorted place, and the field is
            // replaced by the result of SortImageDictionary.
            ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(strFileName, imageBytes);
            // The path is recorded last under the same key, so it is stored only if every earlier
            // step succeeded.
            ObjImageFilePath.Add(strFileName, FilePath);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    private async void TakePictureByCamera()
    {
        try
        {
            String FilePath = string.Empty;
            await Task.Delay(100);
            FileResult result = await MediaPicker.Default.CapturePhotoAsync();
            if (result == null)
                return;

            // From here on, the steps and key naming match the gallery version, so the two methods
            // should change together.
            Stream stream = await result.OpenReadAsync();
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] imageBytes = ms.ToArray();
            FilePath = System.IO.Path.Combine(FileSystem.CacheDirectory, result.FileName);
            string strFileName = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
            ObjImageStreamDictionaryLis.Add(strFileName, ms);
            ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(strFileName, imageBytes);
            ObjImageFilePath.Add(strFileName, FilePath);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }


    /// <summary>
    /// ImageLayout is rebuilt from the current dictionary and wrapped in a ScrollView on a new
    /// page. PushAsync is not awaited, so the method returns before navigation finishes.
    /// </summary>
    public void CreateImageGallery()
    {
        try
        {
            CreateImageGalleryView();
            ContentPage newPage = new ContentPage
            {
                Content = new ScrollView
                {
                    Content = ImageLayout
                },
                Title = "Image Gallery"
            };
            this.Navigation.PushAsync(newPage, true);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    public void CreateImageGalleryView()
    {
        try
        {
            // A new StackLayout replaces any earlier ImageLayout, so each call shows the current
            // entries instead of appending to old rows.
            ImageLayout = new StackLayout();
            ImageLayout.Orientation = StackOrientation.Vertical;
            ImageLayout.VerticalOptions = LayoutOptions.Center;

            var AddMenu = new StackLayout();
            AddMenu.Spacing = 0;
            AddMenu.Orientation = StackOrientation.Horizontal;
            AddMenu.Padding = new Thickness(10, 10, 10, 10);
            // Add is visible only when BottomMenuType equals the ToString of
            // ServiceRequestAcceptedMenu.
            AddMenu.Children.Add(new Button
            { 
                Text = "Add", AutomationId = "Add", 
                Command = new Command(() => { AddCameraImage(); }),
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = BottomMenuType == FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.ServiceRequestAcceptedMenu.ToString() ? true : false
            });

            AddMenu.Children.Add(new Button
            { Text = "Done", AutomationId = "Done", 
                Command = new Command(() => { this.Navigation.PopAsync(); }),
                HorizontalOptions = LayoutOptions.EndAndExpand
            });

            
            // For a closed request the whole menu is left out, so the page has no Done button
            // either.
            if (!_isPreviousPageClosedSR)
            {
                ImageLayout.Children.Add(AddMenu);
            }

            ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);

            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                // One recognizer is shared by every label and image. Its Tapped handler is
                // attached once, after the loop, and the handler tells entries apart by sender
                // type and ClassId.
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();

                foreach (var item in ObjImageStreamDictionaryLis.ToList())
                {
                    // This is a case-insensitive substring test anywhere in the key, not only at
                    // its end, so "doc" already covers "docx" and "xls" covers "xlsx". A key such
                    // as "notes.txt" comes here, while "site.png" goes to the image branch.
                    if (item.Key.ToLower().Contains("pdf") || item.Key.ToLower().Contains("doc") || item.Key.ToLower().Contains("docx") ||
                        item.Key.ToLower().Contains("txt") || item.Key.ToLower().Contains("rtf") || item.Key.ToLower().Contains("xls") || item.Key.ToLower().Contains("xlsx") || item.Key.ToLower().Contains("csv")
                        || item.Key.ToLower().Contains("mp4") || item.Key.ToLower().Contains("avi") || item.Key.ToLower().Contains("mov"))

                    {
                        #region (mp4, avi, mov, pdf, doc, docx, txt, rtf, xls, xlsx, csv)
                        var stkLyt = new StackLayout();
                        stkLyt.Spacing = 0;
                        stkLyt.Orientation = StackOrientation.Horizontal;
                        stkLyt.Margin = new Thickness(10, 10, 10, 10);
                        // The row, the label and the delete button all carry the key as ClassId,
                        // and BTNDelete_Clicked removes the row whose ClassId equals the button's.
                        stkLyt.ClassId = item.Key;

                        var _lbl = new Label
                        {
                            ClassId = item.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            TextColor = Colors.Black,
                            FontSize = 12,
                            Text = item.Key + "   "
                        };

                        // Unlike on image rows, this delete button is always added to the row. Its
                        // visibility follows the accepted-menu check, not _isPreviousPageClosedSR.
                        var deleteImage = new ImageButton
                        {
                            ClassId = item.Key,
                            BackgroundColor = Colors.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",
                            IsVisible = BottomMenuType == FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.ServiceRequestAcceptedMenu.ToString() ? true : false
                        };
                        deleteImage.Clicked += BTNDelete_Clicked;


                        stkLyt.Children.Add(_lbl);
                        stkLyt.Children.Add(deleteImage);


                        ImageLayout.Children.Add(stkLyt);
                        _lbl.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);

                        #endregion
                    }
                    else
                    {
                        #region Images
                        var stkLyt = new StackLayout();
                        stkLyt.Spacing = 0;
                        stkLyt.Orientation = StackOrientation.Horizontal;
                        // Image rows are indented 100 on the left, against 10 for document rows.
                        stkLyt.Margin = new Thickness(100, 10, 10, 10);
                        stkLyt.ClassId = item.Key;

                        // Each time the source is read, the lambda copies the stored bytes into a
                        // new MemoryStream, so the stored stream itself is never handed to the
                        // image.
                        var _source = new Image
                        {
                            Source = ImageSource.FromStream(() => new MemoryStream(item.Value.ToArray())),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = item.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill,
                        };


                        var deleteImage = new ImageButton
                        {
                            ClassId = item.Key,
                            BackgroundColor = Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle_red.png"
                        };
                        deleteImage.Clicked += BTNDelete_Clicked;


                        stkLyt.Children.Add(_source);
                        // Here the delete button is added only when the request is not closed,
                        // with no accepted-menu check.
                        if (!_isPreviousPageClosedSR)
                        {
                            stkLyt.Children.Add(deleteImage);
                        }

                        ImageLayout.Children.Add(stkLyt);
                        _source.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                        #endregion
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
    /// Finds the row by comparing the ClassId of each direct StackLayout child with the button's
    /// ClassId. The test uses the exact type name, so subclasses are passed over, and if several
    /// rows share a key the last one found is removed. The Add/Done menu has no ClassId set, so it
    /// does not match a key.
    /// </summary>
    private void BTNDelete_Clicked(object sender, EventArgs e)
    {
        try
        {
            StackLayout stackObjToDelete = null;
            ImageButton ObjImageButton = (ImageButton)sender;

            foreach (var childElement in ImageLayout.Children)
            {
                if (childElement.GetType().Name == "StackLayout")
                {
                    var childStackLayout = (StackLayout)childElement;
                    if (childStackLayout.ClassId == ObjImageButton.ClassId)
                    {
                        stackObjToDelete = childStackLayout;
                    }
                }
            }
            if (stackObjToDelete != null)
            {
                ImageLayout.Children.Remove(stackObjToDelete);
            }


            ObjImageStreamDictionaryLis.Remove(ObjImageButton.ClassId);
            // The key is recorded in DeleteImageList even when no row was found, and the count is
            // refreshed from what remains.
            DeleteImageList.Add(ObjImageButton.ClassId);
            ObjImageFilePath.Remove(ObjImageButton.ClassId);
            SetImageCount();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Labels stand for documents and videos, and Images for pictures. Any other sender fails the
    /// Image cast and lands in the catch, which also shows the message to the user.
    /// </summary>
    private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {
            if (sender is Label)
            {
                Label label = sender as Label;

                string FilePath = string.Empty;
                String strExtention = string.Empty;
                // If no entry has the label's key, FirstOrDefault gives a default pair whose Key
                // is null.
                var item = ObjImageStreamDictionaryLis.Where(x => x.Key == label.ClassId).FirstOrDefault();
                string strFile = item.Key;
                // The extension is rebuilt from the ending of the key.
                if (label.ClassId.ToLower().EndsWith("MP4".ToLower()) || label.ClassId.ToLower().EndsWith("MOV".ToLower()) || label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("MP4".ToLower()))
                    {
                        strExtention = "mp4";
                    }
                    else if (label.ClassId.ToLower().EndsWith("MOV".ToLower()))
                    {
                        strExtention = "mov";
                    }
                    else if (label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                    {
                        strExtention = "avi";
                    }
                }


                // Each group can overwrite strExtention from an earlier group. A key matching none
                // of them leaves it empty, and the path then ends in a bare dot.
                if (label.ClassId.ToLower().EndsWith("DOC".ToLower()) || label.ClassId.ToLower().EndsWith("DOCX".ToLower()) || label.ClassId.ToLower().EndsWith("RTF".ToLower()) || label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                    {
                        strExtention = "docx";
                    }
                    else if (label.ClassId.ToLower().EndsWith("DOC".ToLower()))
                    {
                        strExtention = "doc";
                    }
                    else if (label.ClassId.ToLower().EndsWith("RTF".ToLower()))
                    {
                        strExtention = "rtf";
                    }
                    else if (label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                    {
                        strExtention = "txt";
                    }
                }

                if (label.ClassId.ToLower().EndsWith("XLS".ToLower()) || label.ClassId.ToLower().EndsWith("XLSX".ToLower()) || label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                    {
                        strExtention = "xlsx";
                    }
                    else if (label.ClassId.ToLower().EndsWith("XLS".ToLower()))
                    {
                        strExtention = "xls";
                    }
                    else if (label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                    {
                        strExtention = "csv";
                    }
                }

                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    strExtention = "pdf";
                }

                // The whole key is used and the extension appended again; for example, the key
                // "report.pdf" gives "report.pdf.pdf" in the cache folder.
                FilePath = System.IO.Path.Combine(FileSystem.CacheDirectory, strFile + "." + strExtention);


                var matchingFiles = ObjImageStreamDictionaryLis
                          .Where(x => x.Key == label.ClassId)
                          .ToList();
                // The bytes are written on every tap, replacing any earlier copy. With no matching
                // entry, matchingFiles[0] throws and the catch shows the error.
                File.WriteAllBytes(FilePath, matchingFiles[0].Value.ToArray());


                // A PDF is shown in a WebView pointed at the file URI. Its page is pushed through
                // the application main page's navigation, not this page's.
                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    var webview = new WebView();
                    webview.Source = new UrlWebViewSource
                    {
                        Url = new Uri(FilePath).AbsoluteUri,
                    };
                    var newPage = new ContentPage
                    {
                        Content = webview,
                        Title = "PDFViewer"
                    };
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(newPage, true);
                }
                else
                {
                    // Other types go to the platform launcher as a read-only file request, named
                    // from the key plus the extension.
                    await Launcher.Default.OpenAsync(new OpenFileRequest(strFile + "." + strExtention, new ReadOnlyFile(FilePath)));
                }

            }
            else
            {
                // Builds a page showing the tapped picture from the stored bytes, with an Exit
                // button that calls Done.
                Image ImageObj = (Image)sender;
                List<KeyValuePair<string, MemoryStream>> bytearray = ObjImageStreamDictionaryLis
                                         .Where(x => x.Key == ImageObj.ClassId)
                                         .ToList();

                var stkLyt = new StackLayout();

                var ImageViewMenu = new StackLayout();
                ImageViewMenu.Spacing = 0;
                ImageViewMenu.Orientation = StackOrientation.Horizontal;
                ImageViewMenu.Padding = new Thickness(10, 10, 10, 10);
                ImageViewMenu.Children.Add(new Button { Text = "Exit", Command = new Command(() => { Done(); }), HorizontalOptions = LayoutOptions.EndAndExpand });


                var ImageItem = new Image
                {
                    Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray()))
                };


                stkLyt.Children.Add(ImageViewMenu);
                stkLyt.Children.Add(ImageItem);
                ContentPage newPage = new ContentPage
                {
                    Content = stkLyt,
                    Title = "Image Gallery"
                };
                // Not awaited, like the gallery push, so the handler ends before the page appears.
                this.Navigation.PushAsync(newPage, true);

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
}
