/*
 * Lists the offline map areas stored on the device and lets the user delete, share, sync, update
 * or mark one as the default. The constructor binds a DownloadOfflineMapViewModel that fills
 * ManageOfflineCollection, and OnAppearing reloads that list with the "defaultMap" preference, so
 * changes made on other pages show up. Each area lives in an app-data folder named after its zone
 * plus "_Area", and a preference keyed by the bare zone name is checked after a sync and removed
 * on delete. Shared AppSetting state (IsOffline, OfflineMapArea, OfflinrCollectionBinding) links
 * the handlers: it blocks deleting the area in use and tracks which row shows as default.
 */
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.IO;

namespace FieldSeeker.Views.ManageOffline;

public partial class ManageOfflineMapArea : ContentPage
{
    /// <summary>
    /// Zone name of the default map, or empty when none is set; it is reread from the "defaultMap"
    /// preference whenever the page appears or the default changes.
    /// </summary>
    private string? defaultZone = "";
    private DownloadOfflineMapViewModel downloadOfflineMapViewModel { get; set; }
    public ManageOfflineMapArea()
    {
        InitializeComponent();
        BindingContext = downloadOfflineMapViewModel = new DownloadOfflineMapViewModel("ManageOffline", ManageOfflineCollection);
        downloadOfflineMapViewModel.TitleLableContent = "Manage Offline";
        // The flags are set true only when online; in offline mode they keep whatever value the
        // view model starts with.
        if(AppSetting.IsOffline == false)
        {
            downloadOfflineMapViewModel.IsDownloadDataVisible = true;
            downloadOfflineMapViewModel.IsDeleteShareGridVisible = true;
        }
    }

    private async void DownloadDataButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new DownloadOfflineMap());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Read on every appearance so a default chosen or cleared elsewhere is reflected when the
        // list is rebuilt.
        defaultZone = Preferences.Get("defaultMap", "");
        downloadOfflineMapViewModel.GetDownloadedList(ManageOfflineCollection, defaultZone);
    }

    private async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            bool isDeleteMap = await DisplayAlert("Info!", "Are you sure you want to delete Offline Map?", "Delete", "Cancel");
            if (isDeleteMap)
            {
                loader.IsVisible = true;
                Button removeButton = (Button)sender;
                // The zone comes from the row's bound OfflineInformation, and the folder on disk
                // adds a suffix, e.g. "North" becomes "North_Area".
                string offlineArea = ((OfflineInformation)removeButton.BindingContext).ZoneName;
                string RemoveZone = offlineArea + "_Area";
                // An area that is currently loaded in offline mode cannot be removed; the finally
                // block also hides the loader after this early return.
                if(AppSetting.IsOffline && AppSetting.OfflineMapArea == ((OfflineInformation)removeButton.BindingContext).ZoneName)
                {
                    loader.IsVisible = false;
                    await DisplayAlert("Info!", "Unable to delete, offline map is in use.", "OK");
                    return;
                }
                // The view model is told about the removal first; folder deletion and preference
                // cleanup run only if the folder still exists afterwards.
                await downloadOfflineMapViewModel.DeleteUpdateMap(RemoveZone);
                bool isExists = FileHelper.IsFolderExist(RemoveZone);
                if (isExists)
                {
                    string DATABASE_FOLDER_PATH = FileHelperConstant.appDataDirectory;
                    string folderPath = string.Empty;
                    {
                        folderPath = RemoveZone;
                    }

                    var fullPath = Path.Combine(FileSystem.AppDataDirectory, folderPath);
                    // On Windows the folder is deleted recursively by its full path under
                    // AppDataDirectory, while other platforms pass the relative folder name to
                    // FileHelper.
                    if(DeviceInfo.Platform == DevicePlatform.WinUI)
                    {
                        Directory.Delete(fullPath, true);
                    }
                    else
                    {
                        FileHelper.DeleteFolder(folderPath);
                    }
                    if (AppSetting.OfflinrCollectionBinding != null)
                    {
                        AppSetting.OfflinrCollectionBinding.ZoneName = null;
                    }
                    // The list is rebuilt with the old defaultZone value, before the preferences
                    // below are removed.
                    downloadOfflineMapViewModel.GetDownloadedList(ManageOfflineCollection, defaultZone);
                    // Removing "defaultMap" makes the next OnAppearing read an empty default.
                    if(defaultZone == offlineArea)
                    {
                        Preferences.Remove("defaultMap");
                    }
                    // Drops the per-zone key, so a later download of this zone starts without a
                    // last-synced date.
                    Preferences.Remove(offlineArea);
                }
            }
            else
            {
                return;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
        finally
        { loader.IsVisible = false; }
    }

    private async void ShareButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            loader.IsVisible = true;
            string offlineArea = ((Button)sender).CommandParameter.ToString();
            string DATABASE_FOLDER_PATH = FileHelperConstant.appDataDirectory;
            string filePath = string.Empty;
            string fullPath = Path.Combine(DATABASE_FOLDER_PATH.ToString(), offlineArea + "_Area");
            // Resolves the ServiceRequest layer's geodatabase inside the zone folder, e.g. "North"
            // is looked up under "<appdata>/North_Area".
            filePath = await Common.GetCorrectDatabasePathFromLocal(AppSetting.Layers.ServiceRequest, fullPath);
            // A "_share.geodatabase" copy is zipped instead of the original file; any leftover
            // copy is deleted first because File.Copy without overwrite throws when the target
            // exists.
            string fileCopy = filePath.Replace(".geodatabase", "_share.geodatabase");
            if (File.Exists(fileCopy))
            {
                File.Delete(fileCopy);
            }
            File.Copy(filePath, fileCopy);
          
            
            // The zip sits next to the geodatabase, e.g. "x.geodatabase" becomes "x.zip", and an
            // earlier export is removed first.
            string export = filePath.Replace(".geodatabase", ".zip");
            if (File.Exists(export))
            {
                File.Delete(export);
            }
            try
            {
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(export)))
                {
                    zipOutputStream.SetLevel(9); // 0 - store only to 9 - means best compression
                    // The copy is streamed in 4096-byte chunks; the loop stops after a read
                    // returns 0, and that last zero-length write adds nothing.
                    byte[] buffer = new byte[4096];
                    ZipEntry entry = new ZipEntry(Path.GetFileName(fileCopy));
                    entry.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(fileCopy))
                    {
                        int sourceBytes;
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            zipOutputStream.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }

                    // Finish writes the zip's central directory, so the archive is complete before
                    // the share sheet reads it.
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
                var request = new ShareFileRequest
                {
                    Title = Title,
                    File = new ShareFile(export)
                };

                // Any failure while zipping or sharing ends in the empty catch below, so the
                // temporary copy is still deleted; the zip itself stays on disk.
                await Share.RequestAsync(request);
            }
            catch (Exception) { }
            if (File.Exists(fileCopy))
            {
                File.Delete(fileCopy);
            }
        }
        catch (Exception ex)
        {
            Common.DisplayExceptionMessage(ex.Message);
        }
        finally
        {
            loader.IsVisible = false;
        }
    }
    
    /// <summary>
    /// FindByName searches the name scope of the tapped row's template, so only that row's popup
    /// menu is toggled, and only when online.
    /// </summary>
    private void OnKebabIconClicked(object sender, TappedEventArgs e)
    {
        if (AppSetting.IsOffline == false)
        {
            if ((Grid)((Image)sender).FindByName("PopupMenuGrid") is Grid popupMenu)
                popupMenu.IsVisible = !popupMenu.IsVisible;
        }

    }

    /// <summary>
    /// Toggles the row's popup, then passes the tapped label's text to syncOfflineMap as the action
    /// for that zone.
    /// </summary>
    private async void OnLabelTapped(object sender, TappedEventArgs e)
    {

        Label label = (Label)sender;
        if ((Grid)label.FindByName("PopupMenuGrid") is Grid popupMenu)
            popupMenu.IsVisible = !popupMenu.IsVisible;

        OfflineInformation data = ((OfflineInformation)label.BindingContext);
        string area = data.ZoneName;

        if (sender is Label referenceLabel)
        {
            string labelValue = referenceLabel.Text;   
            await downloadOfflineMapViewModel.syncOfflineMap(labelValue, area);

            // The row shows the current local time if the zone's preference key exists after the
            // sync, and "N/A" otherwise.
            if(Preferences.ContainsKey(data.ZoneName))
                data.LastSyncedDate = DateTime.Now.ToLocalTime().ToString();
            else
            data.LastSyncedDate = "N/A";
        }   
        
    }

    /// <summary>
    /// Toggles the default map. The previous default row is reset first, so at most one row is
    /// shown as default. The image's current source is compared as a string with a new
    /// "selectdefault.png" source: a match means the row was not the default and becomes it,
    /// otherwise the default is cleared to "". Any exception is ignored.
    /// </summary>
    private void OnImageTapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (AppSetting.IsOffline == false)
            {
                Image image = (Image)sender;
                OfflineInformation data = (OfflineInformation)image.BindingContext;
                if ((AppSetting.OfflinrCollectionBinding != null) && (AppSetting.OfflinrCollectionBinding != data))
                {
                    AppSetting.OfflinrCollectionBinding.DefaultImage = "selectdefault.png";
                    AppSetting.OfflinrCollectionBinding.TextValue = "Set as default";
                }
                Label textLabel = (Label)image.FindByName("defaultText");
                if (sender is Image defaultImage)
                {
                    ImageSource imageCompare = ImageSource.FromFile("selectdefault.png");
                    var compare = ImageSource.FromFile("defaultmap.png");
                    if (defaultImage.Source.ToString() == imageCompare.ToString())
                    {
                        data.DefaultImage = "defaultmap.png";
                        data.TextValue = "Default Map";
                        AppSetting.OfflinrCollectionBinding = data;
                        Preferences.Set("defaultMap", data.ZoneName);
                        defaultZone = Preferences.Get("defaultMap", "");
                        downloadOfflineMapViewModel.GetDownloadedList(ManageOfflineCollection, defaultZone);
                    }
                    else
                    {
                        data.DefaultImage = "selectdefault.png";
                        data.TextValue = "Set as default";
                        AppSetting.OfflinrCollectionBinding = null;
                        Preferences.Set("defaultMap", "");
                        defaultZone = Preferences.Get("defaultMap", "");
                        downloadOfflineMapViewModel.GetDownloadedList(ManageOfflineCollection, defaultZone);
                    }

                }
            }
        }
        catch (Exception)
        { 
        
        }
        
    }

    /// <summary>
    /// Opens DownloadOfflineMap for this row's zone, passing true along with the zone name.
    /// </summary>
    private async void OnUpdateTapped(object sender, TappedEventArgs e)
    {
        Image image = (Image)sender;
        OfflineInformation data = (OfflineInformation)image.BindingContext;
        string OfflineArea = data.ZoneName;
        await Navigation.PushAsync(new DownloadOfflineMap(true, OfflineArea));
    }
}
