/*
 * Collects the four enterprise sign-in values (portal URL, client id, client secret and redirect
 * URL) on the LoginPageViewModel that the page also uses as its BindingContext. The values can be
 * typed in or filled from a picked JSON file. Saving writes them to MapConfiguration.txt, stores
 * them through the view model, refreshes its authentication manager and then closes the page.
 * Clearing empties the values, deletes that file and sets the stored EnterpriseloginVisibility
 * preference to false.
 */
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace FieldSeekerMAUI.Views.LoginView;

public partial class EnterpriseFileDetailsView : ContentPage
{
    #region Constructor
    private LoginPageViewModel _loginPageViewModel { get; set; }

    /// <summary>
    /// When no saved configuration file exists, the shared view model's fields are emptied so that
    /// no earlier entry appears.
    /// </summary>
    public EnterpriseFileDetailsView(LoginPageViewModel loginPageViewModel)
    {
        InitializeComponent();
        BindingContext = _loginPageViewModel = loginPageViewModel;

        if (!FileHelper.IsFileExist("MapConfiguration.txt"))
        {
            ClearData();
        }
    }
    #endregion

    /// <summary>
    /// Leaves _loginPageViewModel null and does not call InitializeComponent.
    /// </summary>
    public EnterpriseFileDetailsView()
    {

    }

    #region Attachment button click event
    private async void AttachmentButton_Tapped(object sender, object e)
    {
        // The picker reopens after each failed read. The loop ends only when the user cancels the
        // picker or a file loads.
        while (true)
        {
            //Display file picker
            var file = await FilePicker.Default.PickAsync(new PickOptions
            {
                PickerTitle = "Pick JsonFile",
            });

            //Stop if no file picked
            if (file == null)
                break;

            try
            {
                //Display progress view
                ProgressFrame.IsVisible = true;

                #region Read file
                //Display file name and size on UI
                string fileName = file.FileName;
                FileName.Text = fileName;
                FileInfo fileInfo = new FileInfo(file.FullPath);
                // Bytes divided by 1024; for example, 2048 bytes shows as "2.00 KB".
                double fileSize = fileInfo.Length / 1024.0; // Size in KB
                FileSize.Text = $"{fileSize:F2} KB";

                if ((fileName.StartsWith("{") && fileName.EndsWith("}")) ||
                    (fileName.StartsWith("[") && fileName.EndsWith("]")))
                {
                    if (await App.Current.MainPage.DisplayAlert("Error", "Please select a valid JSON file.", "Ok", "Cancel"))
                        continue;
                }
                //Reading file
                var stream = await file.OpenReadAsync();

                // The whole file is copied into memory, then decoded as ASCII before
                // deserializing.
                MemoryStream ms = new MemoryStream();

                stream.CopyTo(ms);

                byte[] bytes = ms.ToArray();

                EnterpriseModel enterpriseData = JsonConvert.DeserializeObject<EnterpriseModel>(Encoding.ASCII.GetString(bytes));
                // Each field is trimmed. A field missing from the JSON comes back null, so Trim
                // throws and the catch below shows the error before the picker reopens.
                _loginPageViewModel.TxtPortalURL = enterpriseData.PortalURL.Trim();
                _loginPageViewModel.TxtAppID = enterpriseData.ClientID.Trim();
                _loginPageViewModel.TxtSecret = enterpriseData.ClientSecret.Trim();
                _loginPageViewModel.TxtRedirectedUrl = enterpriseData.RedirectURI.Trim();
                #endregion
                break;
            }
            catch (Exception ex)
            {
                // The error is reported to App Center. The handler then shows a popup and loops
                // back to the picker.
                Crashes.TrackError(ex);
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please select a valid JSON file."));
            }
        }
    }
    #endregion

    #region For Save config details
    private async void Save_Clicked(object sender, EventArgs e)
    {
        // The checks run in the order portal URL, secret, client id, redirect URL. The first empty
        // one shows its message and stops the save.
        try
        {
            //Validation for specified config files
            if (_loginPageViewModel.TxtPortalURL == null || _loginPageViewModel.TxtPortalURL == string.Empty || _loginPageViewModel.TxtPortalURL.Trim() == string.Empty)
            {
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please enter Enterprise portal id"));
                return;
            }
            if (_loginPageViewModel.TxtSecret == null || _loginPageViewModel.TxtSecret == string.Empty || _loginPageViewModel.TxtSecret.Trim() == string.Empty)
            {
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please enter client secret id"));
                return;
            }
            if (_loginPageViewModel.TxtAppID == null || _loginPageViewModel.TxtAppID == string.Empty || _loginPageViewModel.TxtAppID.Trim() == string.Empty)
            {
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please enter client id"));
                return;
            }
            if (_loginPageViewModel.TxtRedirectedUrl == null || _loginPageViewModel.TxtRedirectedUrl == string.Empty || _loginPageViewModel.TxtRedirectedUrl.Trim() == string.Empty)
            {
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Please enter redirect url"));
                return;
            }

            // Show indicator
            IsBusy = true;

            //Before inserting new webmap id deleting existing one
            if (FileHelper.IsFileExist("WebMapId.txt"))
                FileHelper.DeleteFile("WebMapId.txt");

            //Setting basemap and group id values if appclientid is same
            if (Common.AppClientId == _loginPageViewModel.TxtAppID.Trim())
            {
                AppPreFillData.BaseMapId = "7993873456e44db8805fcf9f0a48e1dc";
                AppPreFillData.GroupId = "a24ef88e842f4380b4e452c45f676a62";
            }
            //Deleting pre-fill table
            _loginPageViewModel.DeleteExistingPrefillData();

            //Assigning file value
            var details = string.Concat("RedirectedURL|",
                _loginPageViewModel.TxtRedirectedUrl.Trim(),
                ",AppClientID|",
                _loginPageViewModel.TxtAppID.Trim(),
                ",Client Secret|",
                _loginPageViewModel.TxtSecret.Trim(),
                ",Portal URL|",
                _loginPageViewModel.TxtPortalURL.Trim());

            //Writing file value
            if (FileHelper.IsFileExist("MapConfiguration.txt"))
            {
                // Both branches do the same work: the settings are saved and the authentication
                // manager is updated only if the write returns true. SaveEnterpriseSettings gets
                // the untrimmed values, while the file holds trimmed ones.
                if (await FileHelper.WriteFileAsync("MapConfiguration.txt", details))
                {
                    //Saving portal details
                    _loginPageViewModel.SaveEnterpriseSettings(_loginPageViewModel.TxtAppID,
                        _loginPageViewModel.TxtSecret,
                        _loginPageViewModel.TxtRedirectedUrl,
                        _loginPageViewModel.TxtPortalURL,
                        "");

                    //Updating authentication manager
                    _loginPageViewModel.UpdateAuthenticationManager();
                }
            }
            else if (await FileHelper.WriteFileAsync("MapConfiguration.txt", details))
            {
                //Saving portal details
                _loginPageViewModel.SaveEnterpriseSettings(_loginPageViewModel.TxtAppID,
                    _loginPageViewModel.TxtSecret,
                    _loginPageViewModel.TxtRedirectedUrl,
                    _loginPageViewModel.TxtPortalURL,
                    "");

                //Updating authentication manager
                _loginPageViewModel.UpdateAuthenticationManager();
            }
            // Hide indicator
            IsBusy = false;

            // Runs after the write branches whatever WriteFileAsync returned.
            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Success, "SaveData"));

            //Setting login page visible and popping current page
            _loginPageViewModel.IsVisibleEnterpriseLogin = true;
            // Stored so the enterprise login's visibility survives beyond this page.
            Preferences.Set("EnterpriseloginVisibility", _loginPageViewModel.IsVisibleEnterpriseLogin);
            await App.Current.MainPage.Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            // On any failure the busy flag is cleared and the page stays open, with no message
            // shown.
            Crashes.TrackError(ex);
            IsBusy = false;
        }
    }
    #endregion

    #region For Clear files
    private async void LoginClear_Clicked(object sender, EventArgs e)
    {
        // Data is cleared only when the action sheet returns true.
        if (await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Info!", "All your input data will be lost. Do you want to continue?")))
        {
            ClearData();
        }
    }
    #endregion

    #region For Clear data
    /// <summary>
    /// Shared by the constructor and the Clear button.
    /// </summary>
    private void ClearData()
    {
        _loginPageViewModel.TxtPortalURL = string.Empty;
        _loginPageViewModel.TxtAppID = string.Empty;
        _loginPageViewModel.TxtSecret = string.Empty;
        _loginPageViewModel.TxtRedirectedUrl = string.Empty;
        if (FileHelper.IsFileExist("MapConfiguration.txt"))
            FileHelper.DeleteFile("MapConfiguration.txt");

        //Hiding progress view
        ProgressFrame.IsVisible = false;
        // Together with the preference write, this records that no enterprise configuration is
        // active.
        _loginPageViewModel.IsVisibleEnterpriseLogin = false;
        Preferences.Set("EnterpriseloginVisibility", _loginPageViewModel.IsVisibleEnterpriseLogin);
    }
    #endregion
}
