/*
 * Builds the attachment gallery for the mosquito inspection page, opens and adds attachments, and
 * fills form controls from stored attribute values. Attachments live in
 * ObjImageStreamDictionaryLis, keyed by a name that ends in a file extension, with the content
 * held in a MemoryStream. CreateImageGalleryView turns each entry into a row: a text label for
 * document and video keys, or a thumbnail for everything else, each with a delete button. Tapping
 * a row writes the bytes to the cache folder and opens them, or shows a full-size image page. The
 * Add button leads to CaptureImage, which sets the allowed extensions, and then to AddPDF, which
 * validates the picked file, stores it, re-sorts, updates the count and appends a row.
 * ApplyPrefillData copies values from ObjAttributesValueDictionary into controls that it finds by
 * ClassId prefix.
 */
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui;
using System.IO;
using Microsoft.Maui.Controls;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// Rebuilds ImageLayout from nothing on every call by assigning a new StackLayout, so rows from
    /// an earlier build are not reused. Any exception is tracked and swallowed, which can leave a
    /// partly built layout.
    /// </summary>
    public void CreateImageGalleryView()
    {
        try
        {
            // Add and delete buttons show in field scouting, or otherwise only in info mode or
            // when AppSetting.editForm is set; the Done button is always visible.
            bool isenable;
            if (IsFieldScouting) isenable = true;
            else isenable = IsInfoMode || AppSetting.editForm;

            ImageLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10, 50, 10, 10) };
            StackLayout ButtonStackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 10, 10, 10) };

            ButtonStackLayout.Children.Add(new Button { Text = "Add", IsVisible = isenable, Command = new Command(() => CaptureImage()), HorizontalOptions = LayoutOptions.Start });
            // Done pops this page without awaiting the navigation.
            ButtonStackLayout.Children.Add(new Button { Text = "Done", Command = new Command(() => Navigation.PopAsync()), HorizontalOptions = LayoutOptions.EndAndExpand });
            var stackLayout = ButtonStackLayout;
            ImageLayout.Children.Add(stackLayout);
            // The field is replaced by the sorted result, so rows follow the order returned by
            // Common.SortImageDictionary; if that result is null or empty, only the button row is
            // shown.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                // A single recognizer is shared by every label and thumbnail; the handler tells
                // rows apart by the sender's type and ClassId. A new one is made on each rebuild,
                // so handlers do not pile up on an old instance.
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();
                // Enumerates a snapshot of the pairs rather than the live collection.
                foreach (KeyValuePair<string, MemoryStream> item in ObjImageStreamDictionaryLis.ToList())
                {
                    // This is a substring test on the lower-cased key, not an extension test. For
                    // example, "report.csv" contains "csv" and gets a label row, and any key with
                    // "doc" anywhere in it is treated as a document.
                    if (item.Key.ToLower().Contains("PDF".ToLower())
                        || item.Key.ToLower().Contains("DOC".ToLower())
                    || item.Key.ToLower().Contains("DOCX".ToLower())
                        || item.Key.ToLower().Contains("TXT".ToLower())
                        || item.Key.ToLower().Contains("RTF".ToLower())
                        || item.Key.ToLower().Contains("XLS".ToLower())
                        || item.Key.ToLower().Contains("XLSX".ToLower())
                        || item.Key.ToLower().Contains("CSV".ToLower())
                        || item.Key.ToLower().Contains("MP4".ToLower())
                        || item.Key.ToLower().Contains("AVI".ToLower())
                        || item.Key.ToLower().Contains("MOV".ToLower()))
                    {
                        // The key is the ClassId of the row, the label and the delete button. The
                        // tap and delete handlers find the entry by this ClassId, so keys must be
                        // unique.
                        var stackLayout1 = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 10, 10, 10), ClassId = item.Key };
                        StackLayout stackLayout2 = stackLayout1;
                        var label = new Label { ClassId = item.Key, HorizontalOptions = LayoutOptions.Center, FontSize = 12, Text = item.Key + "   " };
                        // Shown only when editing is allowed; BTNDelete_Clicked receives the
                        // button and can read the key from its ClassId.
                        var imageButton = new ImageButton { ClassId = item.Key, IsVisible = isenable, BackgroundColor = Colors.Transparent, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Source = "cross_in_circle.png" };
                        imageButton.Clicked += BTNDelete_Clicked;
                        stackLayout2.Children.Add(label);
                        stackLayout2.Children.Add(imageButton);
                        ImageLayout.Children.Add(stackLayout2);
                        label.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                    else
                    {
                        // Thumbnail rows use a left margin of 100 rather than the 10 used by
                        // document rows.
                        var stackLayout1 = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(100, 10, 10, 10), ClassId = item.Key };
                        StackLayout stackLayout2 = stackLayout1;
                        // The factory builds a fresh MemoryStream from ToArray each time it is
                        // called. This leaves the stored stream's position untouched and lets the
                        // image reload its source; ToArray returns the whole buffer whatever the
                        // position is.
                        var image = new Image { Source = ImageSource.FromStream(() => new MemoryStream(item.Value.ToArray())), HeightRequest = 150, WidthRequest = 150, ClassId = item.Key, HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFill };
                        var imageButton = new ImageButton { ClassId = item.Key, IsVisible = isenable, BackgroundColor = Colors.LightGray, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Source = "cross_in_circle_red.png" };
                        imageButton.Clicked += BTNDelete_Clicked;
                        stackLayout2.Children.Add(image);
                        stackLayout2.Children.Add(imageButton);
                        ImageLayout.Children.Add(stackLayout2);
                        image.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                }
                // Subscribed once, after every control has the recognizer, and only when at least
                // one entry exists.
                GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Handles taps on gallery rows. A Label opens a document or video, and an Image opens a
    /// full-size viewer; IsUpdate is set first in both cases.
    /// </summary>
    async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {
            IsUpdate = true;
            string extension = string.Empty;
            string filePath = String.Empty;
            if (sender is Label LabelObj)
            {
                filePath = string.Empty;
                // Finds the entry by the tapped label's ClassId, which is the attachment key.
                var DocMemoryStreamList = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).FirstOrDefault();
                string fileName = DocMemoryStreamList.Key;
                // The extension is chosen by EndsWith in separate groups, so a later matching
                // group overrides an earlier one. For example, "A.DOCX" ends with "docx" but not
                // "doc", giving "docx". If no group matches, extension stays empty.
                if (LabelObj.ClassId.ToLower().EndsWith("MP4".ToLower()))
                {
                    extension = "mp4";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("MOV".ToLower()))
                {
                    extension = "mov";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("AVI".ToLower()))
                {
                    extension = "avi";
                }
                if (LabelObj.ClassId.ToLower().EndsWith("DOC".ToLower()))
                {
                    extension = "doc";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                {
                    extension = "docx";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("RTF".ToLower()))
                {
                    extension = "rtf";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("TXT".ToLower()))
                {
                    extension = "txt";
                }

                if (LabelObj.ClassId.ToLower().EndsWith("XLS".ToLower()))
                {
                    extension = "xls";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                {
                    extension = "xlsx";
                }
                else if (LabelObj.ClassId.ToLower().EndsWith("CSV".ToLower()))
                {
                    extension = "csv";
                }
                if (LabelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    extension = "pdf";
                }
                // The key already ends with its own extension, so the cached name doubles it. For
                // example, key "A.PDF" becomes "A.PDF.pdf" in CacheDirectory. A file with that
                // name is overwritten on each tap.
                filePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, fileName + "." + extension);
                var DocMemoryStreamList3 = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).ToList();
                // Writes the full stored buffer through ToArray, so the stream's position does not
                // matter.
                File.WriteAllBytes(filePath, DocMemoryStreamList3[0].Value.ToArray());
                // PDFs are shown in a WebView from a file URI on a page pushed through the
                // application's main page. Other types are handed to the platform launcher as a
                // read-only file.
                if (LabelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    WebView pdfViewer = new WebView();
                    pdfViewer.Source = new UrlWebViewSource { Url = new Uri(filePath).AbsoluteUri };
                    ContentPage PDFViewer = new ContentPage
                    {
                        Content = pdfViewer,
                        Title = "PDFViewer"
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(PDFViewer, true);
                }
                else
                {
                    await Launcher.Default.OpenAsync(new OpenFileRequest(fileName + "." + extension, new ReadOnlyFile(filePath)));
                }
            }
            else if (sender is Image ImageObj)
            {
                // Builds a page with an Exit button that calls Done, followed by the image at its
                // natural size, and pushes it onto this page's navigation stack.
                StackLayout stackLayout = new StackLayout { };
                var bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();

                Button button = new Button { Text = "Exit", Command = new Command(() => Done()), HorizontalOptions = LayoutOptions.EndAndExpand };
                StackLayout ButtonStackLayout1 = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 10, 10, 10) };
                ButtonStackLayout1.Children.Add(button);


                var stackLayout1 = ButtonStackLayout1;
                // As in the gallery, each load reads a fresh stream copied from the stored bytes.
                Image image = new Image { Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray())) };

                stackLayout.Children.Add(stackLayout1);
                stackLayout.Children.Add(image);

                ContentPage contentPage = new ContentPage
                {
                    Content = stackLayout,
                    Title = "Image Gallery"
                };

                await Navigation.PushAsync(contentPage, true);
            }
        }
        catch (Exception exp)
        {
            // This handler tracks the error and also shows its message to the user, while the
            // other methods here only track it.
            Crashes.TrackError(exp);
            Common.DisplayExceptionMessage(exp.Message);
        }
    }

    /// <summary>
    /// Pops the top page of this page's navigation stack without awaiting, for example the image
    /// viewer when Exit is pressed.
    /// </summary>
    public void Done()
    {
        Navigation.PopAsync();
    }

    /// <summary>
    /// Shows AppConstant.fileOptions as an action sheet and maps the chosen text back to its
    /// position in that array. The case numbers therefore depend on that array's order: 0 camera, 1
    /// video, 2 PDF, 3 documents, 4 spreadsheets. Text that is not found gives -1 and falls to
    /// default.
    /// </summary>
    async void CaptureImage()
    {
        try
        {
            IsUpdate = true;
            var tmpImgSrc = await CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, AppConstant.fileOptions);
            if (tmpImgSrc == "Cancel") return;
            var fileOptions = AppConstant.fileOptions;
            List<string> buttons = fileOptions.ToList();
            var index = buttons.IndexOf(tmpImgSrc);
            // The allowed list is cleared before each choice so AddPDF accepts only the chosen
            // category. Case 0 leaves it empty.
            fileExtension.Clear();
            switch (index)
            {
                case 0:
                    TakePicture();
                    break;
                case 1:
                    fileExtension.Add("MP4");
                    fileExtension.Add("AVI");
                    fileExtension.Add("MOV");
                    // AddPDF is async void and not awaited, so this method returns before the
                    // picker finishes. Any error inside it is tracked there, not in this catch.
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
        catch (Exception e1)
        {
            Crashes.TrackError(e1);
        }
    }

    /// <summary>
    /// Only direct children of the given layout are scanned. Controls match by exact runtime type
    /// name, so a subclass of CustomEntryField, CustomPicker or CustomEditor is skipped. The key is
    /// the ClassId text before the first '-', lower-cased; for example, "Zone-1" becomes "zone".
    /// </summary>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null && ObjStackLayout.Children.Count > 0)
            {
                // For Custom Entry Field
                foreach (var l in ObjStackLayout.Children.Where(x => x.GetType().Name == nameof(CustomEntryField)))
                {
                    var CustomEntryFieldObj = l as CustomEntryField;
                    switch (CustomEntryFieldObj.ClassId.Split('-')[0].ToLower())
                    {
                        // Zone, zone2, location name, location type and total acres fields are
                        // filled when a value exists and are always disabled, even when no value
                        // was found.
                        case "zone":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone) && ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                            CustomEntryFieldObj.IsEnabled = false;
                            break;
                        case "zone2":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2) && ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();
                            CustomEntryFieldObj.IsEnabled = false;
                            break;
                        case "locationname":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                            CustomEntryFieldObj.IsEnabled = false;
                            break;
                        case "loctype":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE].ToString();
                            CustomEntryFieldObj.IsEnabled = false;
                            break;

                        case "totalacres":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ACRES) && ObjAttributesValueDictionary[AppSetting.Field.ACRES] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.ACRES].ToString();
                            CustomEntryFieldObj.IsEnabled = false;
                            break;
                        // Dip counts are filled when present but stay editable.
                        case "numdips":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.NUMDIPS) && ObjAttributesValueDictionary[AppSetting.Field.NUMDIPS] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.NUMDIPS].ToString();
                            break;
                        case "posdips":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.POSDIPS) && ObjAttributesValueDictionary[AppSetting.Field.POSDIPS] != null)
                                CustomEntryFieldObj.Text = ObjAttributesValueDictionary[AppSetting.Field.POSDIPS].ToString();
                            break;
                        default:
                            break;
                    }
                }

                // For FieldTech
                foreach (var l in ObjStackLayout.Children.Where(x => x.GetType().Name == nameof(CustomPicker)))
                {
                    var CustomPickerObj = l as CustomPicker;
                    // The field tech picker selects AppSetting.FieldTech only when that exact text
                    // is one of its items; otherwise its selection is left unchanged.
                    if (CustomPickerObj.ClassId.Split('-')[0].ToLower() == "fieldtech" && CustomPickerObj.Items.Contains(AppSetting.FieldTech))
                        CustomPickerObj.SelectedIndex = CustomPickerObj.Items.IndexOf(AppSetting.FieldTech);
                }


                // For MosquitoInspectionComment
                if (AppSetting.SiteVisitCopyComments)
                {
                    foreach (var l in ObjStackLayout.Children.Where(x => x.GetType().Name == nameof(CustomEditor)))
                    {
                        var CustomEditorObj = l as CustomEditor;
                        if (CustomEditorObj.ClassId.Split('-')[0].ToLower() == "comments" && ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Comments) && ObjAttributesValueDictionary[AppSetting.Field.Comments] != null)
                            CustomEditorObj.Text = ObjAttributesValueDictionary[AppSetting.Field.Comments].ToString();
                        CustomEditorObj.IsEnabled = true;
                    }
                }

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Shows the attachment count on CountBtn, for example "3" for three entries; nothing changes
    /// when the collection is null.
    /// </summary>
    public void SetImageCount()
    {
        try
        {
            if (ObjImageStreamDictionaryLis != null)
            {
                CountBtn.Text = string.Empty;
                CountBtn.Text = ObjImageStreamDictionaryLis.Count == 0 ? "0" : ObjImageStreamDictionaryLis.Count.ToString();

            }
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Picks one file and checks its extension against fileExtension. It then stores the bytes
    /// under a new key built from the current date and time plus the upper-cased extension, and
    /// updates the gallery and the attribute dictionary.
    /// </summary>
    async void AddPDF()
    {
        try
        {
            string OldFilepath = string.Empty;
            string checkFileExtension = string.Empty;
            var result = await FilePicker.PickAsync();

            if (result == null)
                return;
            // Takes the text after the last dot. A name without a dot yields the whole name, which
            // fails the check unless it equals an allowed extension.
            string[] extension = result.FileName.Split('.');
            checkFileExtension = extension[extension.Length - 1];
            checkFileExtension = checkFileExtension.ToLower();
            bool isExtension = false;
            // Comparison ignores case on both sides. An empty list, as left by the camera choice,
            // rejects every file.
            for (int i = 0; i < fileExtension.Count; i++)
            {
                if (checkFileExtension == (fileExtension[i].ToLower()))
                {
                    isExtension = true;
                    break;
                }
            }
            if (!isExtension)
            {
                await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                return;
            }
            var stream = await result.OpenReadAsync();
            MemoryStream ms = new MemoryStream();
            // The MemoryStream itself is stored and its position is left at the end after the
            // copy. Readers elsewhere use ToArray, which ignores position, and bytes is a separate
            // copy for the new row.
            stream.CopyTo(ms);
            byte[] bytes = ms.ToArray();
            OldFilepath = result.FullPath;
            var keyname = Common.GetCurrentDateTime() + "." + checkFileExtension.ToUpper();
            ObjImageStreamDictionaryLis.Add(keyname, ms);
            // Sorting happens before the count and the new row are updated, so the count includes
            // the new entry.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            // Appends one row for the new key instead of rebuilding the whole gallery.
            AddImageToImageLayout(keyname, bytes);
            // ObjImageFilePath maps each key to the picked file's original full path.
            ObjImageFilePath.Add(keyname, OldFilepath);
            // Publishes the updated attachment collection and the path map into
            // ObjAttributesValueDictionary under "ImageMemoryStreamList" and "ImagePath".
            ObjAttributesValueDictionary["ImageMemoryStreamList"] = ObjImageStreamDictionaryLis;
            ObjAttributesValueDictionary.Add("ImagePath", ObjImageFilePath);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
