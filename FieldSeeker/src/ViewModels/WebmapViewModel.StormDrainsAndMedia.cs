/*
 * Creates storm drain inspection records, starts storm drain treatments and collects media
 * attachments for the webmap view model. An inspection is built as an attribute dictionary and a
 * geometry. Offline, it goes through a common insert helper; online, it is added to the inspection
 * service table and its edits are applied. Treatment entry either opens a StormDrainTreatment view
 * over MainScreenGrid or calls SubmitTreatment directly, depending on isTreatmentClicked. Group
 * treatments update counters in AppSetting and reset the drawing state. Picked files and photos
 * are copied into memory streams, keyed by timestamp, and stored in ObjImageStreamDictionaryLis
 * and ObjImageFilePath; AddImageToImageLayout shows them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using FieldSeeker.Views.StormDrain;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : BaseViewModel
    {
        #region Methods
        /// <summary>
        /// Records one inspection feature on the inspection layer for the storm drain identified by
        /// GlobalId, which must parse as a Guid or the constructor throws and the catch reports it.
        /// Symbology is stored as the site condition. Errors are tracked and shown rather than
        /// rethrown, and the returned flag stays at its initial value.
        /// </summary>
        public async Task<bool> StormDrainAutoInspection(string GlobalId,bool isSingleStormDrain = true,string Symbology = null,Esri.ArcGISRuntime.Geometry.Geometry SDgeometry = null)
        {

            bool inspectionDone = false;
            IsBusy = true;
            LoaderLabelText = "Loading...";
            try
            {
                // A geometry drawn with the sketch editor takes priority, and the passed storm
                // drain geometry is used only when nothing is sketched.
                Esri.ArcGISRuntime.Geometry.Geometry geometry = WebMapView.SketchEditor.Geometry;
                if (geometry == null)
                {
                    geometry = SDgeometry;
                }

                string layerName = AppSetting.Layers.MosquitoInspection;

                // Both start and end are stamped with the same UTC time, so the inspection is
                // recorded as instantaneous.
                Dictionary<string, object> attributes = new Dictionary<string, object>();

                if (!attributes.Keys.Contains(AppSetting.Field.StartDateTimeKey))
                    attributes.Add(AppSetting.Field.StartDateTimeKey, DateTime.UtcNow);

                if (!attributes.Keys.Contains(AppSetting.Field.ENDDATETIME))
                    attributes.Add(AppSetting.Field.ENDDATETIME, DateTime.UtcNow);

                if (!attributes.Keys.Contains(AppSetting.Field.ActivityKeyInUpperCase))
                    attributes.Add(AppSetting.Field.ActivityKeyInUpperCase, "Storm Drain");

                if (!attributes.Keys.Contains(AppSetting.Field.SITECOND))
                    attributes.Add(AppSetting.Field.SITECOND, Symbology);

                if (!attributes.Keys.Contains(AppSetting.Field.SDID))
                    attributes.Add(AppSetting.Field.SDID, new Guid(GlobalId));


                if (!attributes.Keys.Contains(AppSetting.Field.Zone))
                {
                    // Zone and Zone2 are looked up spatially from the chosen geometry, so they
                    // depend on where the sketch or storm drain lies.
                    attributes.Add(AppSetting.Field.Zone, FieldSeekerMAUI.Helpers.Common.GetCurrentZoneSpatial(geometry));
                }

                if (!attributes.Keys.Contains(AppSetting.Field.Zone2))
                {
                    attributes.Add(AppSetting.Field.Zone2, FieldSeekerMAUI.Helpers.Common.GetCurrentZone2Spatial(geometry));
                }

                if (!attributes.Keys.Contains(AppSetting.Field.FieldTech))
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);

                if (AppSetting.IsOffline)
                {

                    // A single storm drain keeps its own geometry, while a group uses the center
                    // of the geometry's extent. For example, an extent from (0,0) to (10,4) gives
                    // the point (5,2). A group call with no geometry fails here on the null
                    // dereference.
                    if (!await FieldSeekerMAUI.Helpers.Common.InsertFeatureData(attributes, isSingleStormDrain ? geometry : geometry.Extent.GetCenter(), layerName))
                    {
                    }
                }
                else
                {
                    var ServiceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
                    // The table is loaded before CreateFeature so that its schema is available for
                    // the attribute names and types.
                    await ServiceFeatureTable.LoadAsync();

                    var newCustomerFeature = (ArcGISFeature)ServiceFeatureTable.CreateFeature(attributes, isSingleStormDrain ? geometry : geometry.Extent.GetCenter());
                    await ServiceFeatureTable.AddFeatureAsync(newCustomerFeature);
                    // ApplyEditsAsync pushes the pending add to the service; until then, the
                    // feature exists only in the local table.
                    var results = await ServiceFeatureTable.ApplyEditsAsync();

                    foreach (EditResult editResult in results)
                    {
                        if (editResult.CompletedWithErrors)
                        {
                            var Error = editResult.Error;
                            // The first failed edit result is thrown, so the catch below clears
                            // the busy flag, logs the error and shows its message.
                            throw Error;
                        }
                    }
            }

            IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);

                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
            }
            return inspectionDone;
        }
        /// <summary>
        /// Marks the clicked feature as treated by sending its ObjectId, with the current
        /// StormDrainType as symbology, to UpdateStormDrain.
        /// </summary>
        public async Task<bool> UpdateStromDrainFromMapCLick(Esri.ArcGISRuntime.Data.Feature FeatureListInformation)
        {
            ActivityStromDrainInformation objStormDrainInformation = new ActivityStromDrainInformation();
            objStormDrainInformation.Symbology = StormDrainType;
            if (AppSetting.TotlaStromDrainTreated != 0)
            {
                ActivityStromDrainInformation.ActivityStromDrainInformationList[0].AvailableQty = ActivityStromDrainInformation.ActivityStromDrainInformationList[0].AvailableQty - Convert.ToDouble(ActivityStromDrainInformation.ActivityStromDrainInformationList[0].Quantity);
            }
            objStormDrainInformation.CommaSeperatedObjectId = FeatureListInformation.GetAttributeValue(AppSetting.Field.ObjectId).ToString(); 
            return await UpdateStormDrain(objStormDrainInformation);

        }
        /// <summary>
        /// Routes a popup choice. "Treatment" starts the product and treatment flow. Any other key
        /// is treated as a symbology and recorded through StormDrainAutoInspection for that single
        /// drain.
        /// </summary>
        public async Task CreateTreatmentFromPopUp(string key,String Globalid = null, Esri.ArcGISRuntime.Geometry.Geometry SdGeometry = null)
        {
            if (key == "Treatment")
            {
                
                isDirectTreatment = true;
                await BindProductInventry();
            }
            else
            {
                await StormDrainAutoInspection(Globalid,true,key,SdGeometry);
            }
        }
        /// <summary>
        /// Applies the prepared group information as a treatment. It acts only in group mode; in
        /// single-drain mode, the call does nothing.
        /// </summary>
        public async Task InsertStormDarinGroup()
        {
            if (!isSingleStormDrain)
            {
                try
                {
                    IsBusy = true;

                    if (await UpdateStormDrain(objStormDrainGroupInformation, false))
                    {
                        // Both the treated count and the visit count grow by the number of
                        // selected drains. For example, 5 treated plus 3 selected gives 8.
                        AppSetting.TotlaStromDrainTreated = AppSetting.TotlaStromDrainTreated + TotalSelectedStormDarin;
                        AppSetting.TotalVisitStromdrain = AppSetting.TotalVisitStromdrain + TotalSelectedStormDarin;
                        ActivityStromDrainInformation.ActivityStromDrainInformationList = null;

                        // In composite mode, the first successful call only sets ShowPopup. The
                        // confirmation and state reset happen on the next successful call, or
                        // right away when not in composite mode.
                        if (!Compositetype || ShowPopup)
                        {
                            ShowPopup = false;
                            await Application.Current.MainPage.DisplayAlert("Info!", "Selected Storm Drains updated as Treated successfully. ", "OK");
                            StormDrainType = string.Empty;
                            isStormDrainTreatmentInProgress = false;
                            IsStromDrainTreatFromMapSelected = false;
                            isTreatmentClicked = true;
                            isSingleStormDrain = false;
                            // The flags are cleared before the drawing tool is reset, so that the
                            // next selection starts in its default state.
                            ResetGeomDrawTool();

                        }
                        else
                        {
                            ShowPopup = true;
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "Selected Storm Drains not updated as Treated successfully. ", "OK");
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);

                    IsBusy = false;
                    FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
                }
                IsBusy = false;
            }
        }
        /// <summary>
        /// Loads the vehicle's product inventory and then either opens the treatment panel, when
        /// isTreatmentClicked is set, or submits a treatment directly without showing it. The
        /// finally block clears IsBusy on every path, including the early return for an empty
        /// inventory.
        /// </summary>
        public async Task BindProductInventry()
        {
            try
            {
                IsBusy = true;
                ObservableCollection<ProductInventory> AllProductList = await ProductInventory.GetProductInventoryDataListForComposite(AppSetting.VehicleName);
                GetAllProductList = AllProductList;
                if (isTreatmentClicked)
                {
                    AppSetting.LastComment = null;
                    LoaderLabelText = "Products are being fetched.";
                    // This sleep blocks the calling thread for 100 ms. It does not yield like
                    // Task.Delay.
                    System.Threading.Thread.Sleep(100);
                    ActivityStromDrainInformation.ActivityStromDrainInformationList = null;
                    // Unit conversions are loaded before the treatment view is built, so they are
                    // ready when quantities are entered.
                    await MeasurementConversions.GetAllConversions();
                    if (AllProductList == null || AllProductList.Count <= 0)
                    {
                        var vehicleWithLabelName = "\"" + AppSetting.VehicleLabelName + "\"";
                        await Application.Current.MainPage.DisplayAlert("Info!", "There are no products available in the " + vehicleWithLabelName + " vehicle", "OK");
                        return;
                    }

                    // Any earlier StormDrainTreatment view is found by its type name and removed,
                    // so at most one such panel sits in the grid.
                    if (MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
                    {
                        var staticPage = (View)MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault();
                        MainScreenGrid.Children.Remove(staticPage);
                    }

                    StormDrainView = new StormDrainTreatment(this);

                    MainScreenGrid.Children.Add(StormDrainView);

                    // While a storm drain or storm drain group activity is being recorded, the
                    // Cancel, Treatment and TreatmentGroup buttons in the frame with ClassId
                    // "TreatmentFrame" are disabled. The loop casts each child of that frame's
                    // grids to Button, so any other child type throws and is reported by the
                    // catch.
                    if (BottomMenuType == AppConstant.BottomMenuType.RecordActivityStromDrain.ToString() || BottomMenuType == AppConstant.BottomMenuType.RecordActivityStromDrainGroup.ToString())
                    {
                        foreach (View element in MainScreenGrid.Children)
                        {
                            if (element.GetType().Name == "Frame")
                            {
                                var FrameContect = (Frame)element;
                                if (FrameContect.ClassId.Equals("TreatmentFrame"))
                                {
                                    foreach (View elementChild in FrameContect.LogicalChildren)
                                    {
                                        if (elementChild.GetType().Name == "Grid")
                                        {
                                            foreach (Button element1 in ((Microsoft.Maui.Controls.Grid)elementChild).Children)
                                            {
                                                if (element1.ClassId.Equals("Cancel"))
                                                {
                                                    element1.IsEnabled = false;
                                                }
                                                if (element1.ClassId.Equals("Treatment"))
                                                {
                                                    element1.IsEnabled = false;
                                                }
                                                if (element1.ClassId.Equals("TreatmentGroup"))
                                                {
                                                    element1.IsEnabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    
                    // DirectCalled tells the submission that it came without the treatment panel.
                    // SubmitTreatment is invoked as an event handler, with this view model as the
                    // sender.
                    AppSetting.DirectCalled = true;
                    SubmitTreatment(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {


                Crashes.TrackError(ex);
                IsBusy = false;
                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// When media already exist and isInside is false, this opens the gallery instead of adding
        /// more. Otherwise, the action sheet choice decides which extensions AddPDF will accept.
        /// The helpers are async void and not awaited, so this method returns before picking
        /// finishes.
        /// </summary>
        private async Task AddMedia(bool isInside = false)
        {
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0 && !isInside)
            {
                CreateImagGallery();
                return;
            }

            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, AppConstant.fileOptions);
            if (action == "Cancel")
            {
                return;
            }

            // The choice is mapped back to its position in AppConstant.fileOptions, so the case
            // numbers follow that array's order. A choice not found gives -1 and falls to default.
            int selectedIndex = AppConstant.fileOptions.ToList().IndexOf(action);

            // The allowed extensions are cleared on every choice, so a selection never inherits
            // extensions from an earlier one.
            fileExtension.Clear();

            switch (selectedIndex)
            {
                case 0:
                    {
                        TakePicture();
                        break;
                    }
                case 1:
                    {
                        fileExtension.Add("MP4");
                        fileExtension.Add("AVI");
                        fileExtension.Add("MOV");

                        AddPDF();
                        break;
                    }
                case 2:
                    {
                        fileExtension.Add("PDF");
                        AddPDF();
                        break;
                    }
                case 3:
                    {
                        fileExtension.Add("DOC");
                        fileExtension.Add("DOCX");
                        fileExtension.Add("RTF");
                        fileExtension.Add("TXT");
                        AddPDF();
                        break;
                    }
                case 4:
                    {
                        fileExtension.Add("XLS");
                        fileExtension.Add("XLSX");
                        fileExtension.Add("CSV");
                        AddPDF();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick any file and accepts it only if its extension is in fileExtension.
        /// Accepted files are stored in memory and shown. Failures are only tracked, with no
        /// message to the user.
        /// </summary>
        private async void AddPDF()
        {
            try
            {
                string path = string.Empty;
                string checkFileExtension = string.Empty;
                System.IO.Stream fileStream;
                var result = await FilePicker.Default.PickAsync();

                if (result == null) return;

                // The extension is the text after the last dot, lowercased. For example,
                // "site.report.PDF" gives "pdf", and a name without a dot uses the whole name.
                string[] name = result.FileName.Split('.');
                checkFileExtension = name[name.Length - 1];

                checkFileExtension = checkFileExtension.ToLower();
                bool fileIsNotValid = false;

                // The flag becomes true as soon as the extension matches an allowed entry,
                // compared in lowercase. It stays false when the list is empty, so the file is
                // then rejected.
                for (int i = 0; i < fileExtension.Count; i++)
                {
                    if (checkFileExtension == fileExtension[i].ToLower())
                    {
                        fileIsNotValid = true;
                        break;
                    }
                }

                if (!fileIsNotValid)
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                    return;
                }


                fileStream = await result.OpenReadAsync();

                MemoryStream Mstream = new MemoryStream();
                fileStream.CopyTo(Mstream);
                byte[] bytes = Mstream.ToArray();


                path = result.FullPath;

                // The stored name is the current date and time plus the extension in upper case.
                // Two files added at the same formatted time would produce the same key.
                string fileName = FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + "." + checkFileExtension.ToUpper();
                ObjImageStreamDictionaryLis.Add(fileName, Mstream);
                // The dictionary is replaced by a sorted copy after each addition, so the entries
                // stay ordered.
                ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                AddImageToImageLayout(fileName, bytes);
                // ObjImageFilePath maps the same generated name to the picked file's original
                // path, linking it to the stream entry.
                ObjImageFilePath.Add(fileName, path);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Offers a second choice between camera and gallery. Any index other than 0 or 1, such as
        /// an unknown action, does nothing.
        /// </summary>
        private async void TakePicture()
        {
            try
            {
                string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);

                if (action == "Cancel")
                {
                    return;
                }

                int selectedIndex = AppConstant.MediaOptions.ToList().IndexOf(action);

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

                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Captures a photo only on iOS or Android; on other platforms, nothing happens. The photo
        /// is stored under a name made from the point location layer name and the current time.
        /// </summary>
        private async void TakePictureByCamera()
        {
            try
            {
                string path = string.Empty;

                // The short delay lets the preceding action sheet close before the camera is
                // opened.
                await Task.Delay(100);
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
                {
                    var photo = await MediaPicker.CapturePhotoAsync();

                    if (photo == null) return;

                    var stream = await photo.OpenReadAsync();

                    MemoryStream Mstream = new MemoryStream();
                    stream.CopyTo(Mstream);
                    byte[] bytes = Mstream.ToArray();
                    // The recorded path is built from the cache directory and the photo's file
                    // name. It is not read back here.
                    path = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                    string fileName = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
                    ObjImageStreamDictionaryLis.Add(fileName, Mstream);
                    ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                    AddImageToImageLayout(fileName, bytes);
                    ObjImageFilePath.Add(fileName, path);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Same storage steps as the camera path, but the photo is picked from the device gallery
        /// and no platform check is made.
        /// </summary>
        private async void TakePictureFromGallery()
        {
            try
            {
                string path = string.Empty;

                await Task.Delay(100);
                var photo = await MediaPicker.PickPhotoAsync();

                if (photo == null) return;

                var stream = await photo.OpenReadAsync();

                MemoryStream Mstream = new MemoryStream();
                stream.CopyTo(Mstream);
                byte[] bytes = Mstream.ToArray();
                path = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                string fileName = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
                ObjImageStreamDictionaryLis.Add(fileName, Mstream);
                ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                AddImageToImageLayout(fileName, bytes);
                ObjImageFilePath.Add(fileName, path);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Rebuilds ImageLayout from the stored media and pushes it inside a scrolling page titled
        /// "Image Gallery". PushAsync is not awaited, so the method returns before navigation
        /// completes, and errors that happen later do not reach this catch.
        /// </summary>
        public void CreateImagGallery()
        {
            try
            {
                CreateImageGalleryView();

                ContentPage contentPage = new ContentPage
                {
                    Title = "Image Gallery",
                    Content = new ScrollView
                    {
                        Content = ImageLayout
                    }
                };

                Application.Current.MainPage.Navigation.PushAsync(contentPage);
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
