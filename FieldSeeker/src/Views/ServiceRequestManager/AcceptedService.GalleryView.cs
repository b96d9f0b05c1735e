/*
 * Builds the attachment gallery for a service request page and saves its edits back to the
 * request's feature. CreateImageGalleryView turns each entry of ObjImageStreamDictionaryLis into a
 * row whose ClassId is the entry key: a text label for document and video entries, a 150-pixel
 * thumbnail for the rest, each with a delete button. BTNDelete_Clicked uses that ClassId to remove
 * the row, drop the key from the byte and file-path maps, and queue it in DeleteImageList.
 * btnAttachmentDone_Clicked leaves the page, finds the feature by ObjectId, deletes queued
 * attachments and adds one per ObjImageFilePath entry. It then updates the feature in the local
 * geodatabase when offline, or in the service table followed by ApplyEditsAsync when online.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SelectionMode = Esri.ArcGISRuntime.Mapping.SelectionMode;

namespace FieldSeeker.Views.ServiceRequestManager
{
    public partial class AcceptedService
    {
        /// <summary>
        ///     Creates the image gallery view.
        /// </summary>
        public void CreateImageGalleryView()
        {
            // Any exception while building the view is only reported to crash tracking, so
            // ImageLayout may be left with just the rows built before the failure.
            try
            {
                // ImageLayout is replaced on each call, so the gallery is rebuilt from the
                // dictionary each time rather than patched.
                ImageLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                // The Done button is the only path that writes attachment edits to the feature; it
                // is created first so the menu row can hold it after the Add button.
                var doneButton = new Button
                {
                    Text = "Done",
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                doneButton.Clicked += btnAttachmentDone_Clicked;
                // The menu row has no ClassId, so BTNDelete_Clicked never matches it when it looks
                // for a row by key.
                StackLayout AddMenu = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 10, 10, 10) };
                AddMenu.Children.Add(new Button
                {
                    Text = "Add",
                    HorizontalOptions = LayoutOptions.Start,
                    Command = new Command(() =>
                    {
                        // Starts capturing a new image; the view built here does not add its row
                        // itself.
                        AddCameraImage();
                    })
                });
                AddMenu.Children.Add(doneButton);

                ImageLayout.Children.Add(AddMenu);

                // The sorted dictionary replaces the field, so the display order and the order
                // later read by other code both follow SortImageDictionary.
                ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);

                // With a null or empty dictionary only the Add/Done row is shown and no tap
                // handler is subscribed.
                if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
                {
                    // One recognizer is shared by every label and thumbnail; the tapped view is
                    // told apart by the handler, not by a separate recognizer per row.
                    GalleryImageTapGestureRecognizer = new TapGestureRecognizer();

                    // ToList iterates a snapshot of the key/value pairs rather than enumerating
                    // the dictionary itself.
                    foreach (var Item in ObjImageStreamDictionaryLis.ToList())
                    {
                        // Matching is a substring test on the lower-cased key, so a key such as
                        // "Report.PDF" becomes "report.pdf", contains "pdf" and gets a label row;
                        // a key matching none of the tokens is treated as an image.
                        if (Item.Key.ToLower().Contains("pdf") || Item.Key.ToLower().Contains("doc") || Item.Key.ToLower().Contains("docx") || Item.Key.ToLower().Contains("txt") || Item.Key.ToLower().Contains("rtf") || Item.Key.ToLower().Contains("xls") || Item.Key.ToLower().Contains("xlsx") || Item.Key.ToLower().Contains("csv") || Item.Key.ToLower().Contains("mp4") || Item.Key.ToLower().Contains("avi") || Item.Key.ToLower().Contains("mov"))
                        {
                            // ClassId carries the dictionary key on the row, its label and its
                            // delete button, which is how BTNDelete_Clicked finds the row to
                            // remove.
                            StackLayout AstackLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 0,
                                Margin = new Thickness(10, 10, 10, 10),
                                ClassId = Item.Key
                            };

                            Label ALabel = new Label
                            {
                                Text = Item.Key + "   ",
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center,
                                ClassId = Item.Key
                            };
                            AstackLayout.Children.Add(ALabel);

                            // Document rows use the plain cross icon on a transparent background;
                            // image rows below use the red icon on light gray.
                            ImageButton ABTNdelete = new ImageButton
                            {
                                Source = "cross_in_circle.png",
                                BackgroundColor = Colors.Transparent,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Start,
                                ClassId = Item.Key
                            };
                            ABTNdelete.Clicked += BTNDelete_Clicked;

                            AstackLayout.Children.Add(ABTNdelete);
                            ImageLayout.Children.Add(AstackLayout);

                            // Only the label is tappable here; the delete button handles its own
                            // Clicked event.
                            ALabel.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);

                        }
                        else
                        {
                            // The wider left margin of 100 indents thumbnails relative to the
                            // document rows.
                            StackLayout AstackLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 0,
                                Margin = new Thickness(100, 10, 10, 10),
                                ClassId = Item.Key
                            };

                            // AspectFill crops the picture to fill the fixed 150 by 150 box
                            // instead of letterboxing it.
                            Image AObjImage = new Image
                            {
                                HeightRequest = 150,
                                WidthRequest = 150,
                                ClassId = Item.Key,
                                HorizontalOptions = LayoutOptions.Center,
                                Aspect = Aspect.AspectFill,
                                Source = ImageSource.FromStream(() =>
                                {
                                    // The factory builds a new MemoryStream from the stored bytes
                                    // each time it runs, so the image can be reloaded without
                                    // depending on a stream that was already read.
                                    return new MemoryStream(Item.Value.ToArray());
                                })
                            };

                            // The delete button shares the row's key in ClassId and the same
                            // BTNDelete_Clicked handler as document rows.
                            ImageButton ABTNdelete = new ImageButton
                            {
                                Source = "cross_in_circle_red.png",
                                ClassId = Item.Key,
                                BackgroundColor = Colors.LightGray,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Start
                            };
                            ABTNdelete.Clicked += BTNDelete_Clicked;

                            AstackLayout.Children.Add(AObjImage);
                            AstackLayout.Children.Add(ABTNdelete);
                            ImageLayout.Children.Add(AstackLayout);

                            AObjImage.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                        }
                    }

                    // The Tapped handler is subscribed once after the loop, so a single tap raises
                    // it once regardless of how many views share the recognizer.
                    GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;
                }

            }
            catch (Exception ex)
            {
                // Errors are tracked but not shown to the user here.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Leaves the gallery and then applies queued deletions and new attachments to the service
        /// request whose ObjectId is in ObjAttributesValueDictionary.
        /// </summary>
        private async void btnAttachmentDone_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The page is popped before saving, so the loading indicator and alerts that
                // follow appear over the previous page.
                await Navigation.PopAsync();

                // The offline branch edits the local geodatabase table and returns early without
                // ApplyEditsAsync; the online branch below repeats the same attachment steps
                // against the service table.
                if (AppSetting.IsOffline)
                {
                    DisplayLoading(true);

                    // The feature layer is used for selecting the feature, while the geodatabase
                    // table fetched next is used to write the edited feature back.
                    FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);

                    GeodatabaseFeatureTable ObjGeoDatabaseFeatureTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, AppSetting.OfflineMapArea);

                    // Builds a where clause such as "OBJECTID = 42"; Convert.ToInt32 throws on a
                    // non-numeric value, which lands in the catch block and shows the message.
                    QueryParameters queryParams = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]),
                        ReturnGeometry = false
                    };
                    // SelectionMode.New replaces any existing selection, so
                    // GetSelectedFeaturesAsync returns only the features matching this ObjectId.
                    await _featureLayer.SelectFeaturesAsync(queryParams, SelectionMode.New);
                    FeatureQueryResult FeaturesResult = await _featureLayer.GetSelectedFeaturesAsync();

                    foreach (ArcGISFeature FeaturesInfo in FeaturesResult)
                    {

                        // The feature is loaded before its attachments are read or changed.
                        await FeaturesInfo.LoadAsync();

                        // When IsAttachment is false no attachment is touched, but the feature is
                        // still passed to UpdateFeatureAsync.
                        if (IsAttachment)
                        {

                            var AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                            // Deletion runs only if the feature already has attachments and
                            // something was queued by BTNDelete_Clicked.
                            if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                            {
                                foreach (var item in DeleteImageList)
                                {
                                    // Builds the name an attachment would have been saved under:
                                    // the MosquitoInspection layer name, a hyphen, and the key
                                    // with colons removed, so key 12:30:05 gives "<layer>-123005".
                                    string SavedName = AppSetting.Layers.MosquitoInspection + "-" + item.Replace(":", "");
                                    // An attachment matches if its name equals the raw key, the
                                    // saved name, or the saved name followed by a dot and any
                                    // extension; the null-conditional test skips attachments with
                                    // no name.
                                    var AttachmentToDelete = AttachmentResultresult.Where(X => X.Name == item || X.Name == SavedName || X.Name?.StartsWith(SavedName + ".") == true);
                                    await FeaturesInfo.DeleteAttachmentsAsync(AttachmentToDelete);
                                }
                            }
                            // Each entry in ObjImageFilePath becomes one new attachment, named the
                            // same way the deletion step expects to find it.
                            if (ObjImageFilePath != null)
                            {
                                foreach (var item in ObjImageFilePath)
                                {
                                    string FileName = AppSetting.Layers.MosquitoInspection + "-" + item.Key.ToString().Replace(":", "");
                                    string strContentType = string.Empty;
                                    // Splitting the stored path on dots makes the last part the
                                    // extension, so "photo.jpg" yields "jpg"; a path with no dot
                                    // yields the whole path as the last part.
                                    var StrFileName = item.Value.Split(".");
                                    // Only enterprise logins get the extension appended to the
                                    // attachment name.
                                    if (AppSetting.EnterPriseLogin)
                                    {
                                        var getFileExtension = StrFileName.Length - 1;
                                        FileName = FileName + "." + StrFileName[getFileExtension];
                                    }

                                    // These tests are case-sensitive on upper-case tokens, so a
                                    // key holding only lower-case "pdf" falls through to
                                    // image/PNG; DOC, RTF and TXT all share the Word content type,
                                    // and MOV and AVI are sent as video/mp4.
                                    if (item.Key.Contains("PDF"))
                                    {
                                        strContentType = "application/PDF";
                                    }
                                    else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                    {
                                        strContentType = "application/msword";
                                    }
                                    else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                    {
                                        strContentType = "application/vnd.ms-excel";
                                    }
                                    else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                    {
                                        strContentType = "video/mp4";
                                    }
                                    else
                                    {
                                        strContentType = "image/PNG";
                                    }

                                    // The bytes come from ObjImageStreamDictionaryLis by the same
                                    // key, so each ObjImageFilePath key must still be present
                                    // there.
                                    var ABytes = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault();
                                    byte[] bytes = ABytes.Value.ToArray();
                                    await FeaturesInfo.AddAttachmentAsync(FileName, strContentType, bytes);
                                }
                            }
                        }
                        // Writes the edited feature, including its attachment changes, to the
                        // local geodatabase table.
                        await ObjGeoDatabaseFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    }

                    // The count is refreshed from the remaining dictionary, and clearing
                    // ObjImageFilePath keeps the same files from being added again on the next
                    // Done.
                    SetImageCount(ObjImageStreamDictionaryLis);
                    ObjImageFilePath.Clear();
                    await DisplayAlert("Info!", "Attachment saved successfully!", "OK");
                    DisplayLoading(false);
                    return;
                }
                // The online path mirrors the offline steps but uses a ServiceFeatureTable and
                // must push the edits with ApplyEditsAsync.
                DisplayLoading(true);

                FeatureLayer _featureLayer1 = await Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);

                ServiceFeatureTable ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);

                // Same ObjectId filter as in the offline branch.
                QueryParameters queryParams1 = new QueryParameters
                {
                    WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]),
                    ReturnGeometry = false
                };

                await _featureLayer1.SelectFeaturesAsync(queryParams1, SelectionMode.New);
                FeatureQueryResult FeaturesResult1 = await _featureLayer1.GetSelectedFeaturesAsync();

                foreach (ArcGISFeature FeaturesInfo in FeaturesResult1)
                {

                    await FeaturesInfo.LoadAsync();

                    if (IsAttachment)
                    {

                        var AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                        if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                        {
                            foreach (var item in DeleteImageList)
                            {
                                string SavedName = AppSetting.Layers.MosquitoInspection + "-" + item.Replace(":", "");
                                var AttachmentToDelete = AttachmentResultresult.Where(X => X.Name == item || X.Name == SavedName || X.Name?.StartsWith(SavedName + ".") == true);
                                await FeaturesInfo.DeleteAttachmentsAsync(AttachmentToDelete);
                            }
                        }
                        if (ObjImageFilePath != null)
                        {
                            foreach (var item in ObjImageFilePath)
                            {
                                string FileName = AppSetting.Layers.MosquitoInspection + "-" + item.Key.ToString().Replace(":", "");
                                // Same naming and extension rule as the offline branch.
                                var fileParts = item.Value.Split(".");
                                string strContentType = string.Empty;
                                if (AppSetting.EnterPriseLogin)
                                {
                                    var getFileExtension = fileParts.Length - 1;
                                    FileName = FileName + "." + fileParts[getFileExtension];
                                }

                                if (item.Key.Contains("PDF"))
                                {
                                    strContentType = "application/PDF";
                                }
                                else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                {
                                    strContentType = "application/msword";
                                }
                                else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                {
                                    strContentType = "application/vnd.ms-excel";
                                }
                                else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                {
                                    strContentType = "video/mp4";
                                }
                                else
                                {
                                    strContentType = "image/PNG";
                                }
                                // Bytes are looked up by key exactly as in the offline branch.
                                var ABytes = ObjImageStreamDictionaryLis.Where(x => x.Key == item.Key).FirstOrDefault();
                                byte[] bytes = ABytes.Value.ToArray();
                                await FeaturesInfo.AddAttachmentAsync(FileName, strContentType, bytes);
                            }
                        }
                    }

                    // UpdateFeatureAsync only stages the change on the service table; nothing
                    // reaches the service until ApplyEditsAsync runs.
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                }


                // ApplyEditsAsync returns one result per edited table, and the loop below reports
                // each one.
                var ABC = await ObjServiceFeatureTable.ApplyEditsAsync();
                // An alert is shown per result, and if the call returns no results there is no
                // alert and ObjImageFilePath is not cleared.
                foreach (var itm in ABC)
                {
                    // On a failed result the file paths are kept, so pressing Done again retries
                    // adding them.
                    if (itm.CompletedWithErrors == true && itm.Error != null)
                    {
                        SetImageCount(ObjImageStreamDictionaryLis);
                        await DisplayAlert("Info!", "Attachment not saved successfully!", "OK");
                    }
                    else
                    {
                        SetImageCount(ObjImageStreamDictionaryLis);
                        ObjImageFilePath.Clear();
                        await DisplayAlert("Info!", "Attachment saved successfully!", "OK");
                    }
                }

                // The loading indicator is hidden only after every result has been reported.
                DisplayLoading(false);
            }
            catch (Exception ex)
            {
                // Any failure in either branch ends here: the loading indicator is hidden and the
                // message is shown both as an alert and through DisplayExceptionMessage.
                Crashes.TrackError(ex);
                DisplayLoading(false);
                await DisplayAlert("Info!", ex.Message, "OK");
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Removes one gallery row and its data, and queues the key so the Done handler deletes a
        /// matching saved attachment.
        /// </summary>
        private void BTNDelete_Clicked(object sender, EventArgs e)
        {
            // Image or file to be deleted
            try
            {
                // The sender's ClassId is the dictionary key set when the row was built.
                StackLayout AStackToDelete = null;
                ImageButton ABTNAdd = (ImageButton)sender;
                foreach (var item in ImageLayout.Children)
                {
                    // The test compares the exact runtime type name, so only plain StackLayout
                    // children are considered.
                    if (item.GetType().Name == "StackLayout")
                    {
                        StackLayout AStackControl = (StackLayout)item;
                        // If several rows share the key, the last one found is the one removed.
                        if (AStackControl.ClassId == ABTNAdd.ClassId)
                        {
                            AStackToDelete = AStackControl;
                        }
                    }
                }
                // If no row matches, the data maps are still updated below.
                if (AStackToDelete != null)
                {
                    ImageLayout.Children.Remove(AStackToDelete);
                }
                // Removing the key from the byte dictionary keeps it out of the next rebuild and
                // out of SetImageCount.
                ObjImageStreamDictionaryLis.Remove(ABTNAdd.ClassId);
                // The key is queued even for images not yet saved; on Done such a key simply
                // matches no existing attachment.
                DeleteImageList.Add(ABTNAdd.ClassId);
                // Dropping the key from ObjImageFilePath stops the Done handler from uploading the
                // deleted file.
                ObjImageFilePath.Remove(ABTNAdd.ClassId);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        
    }
}
