/*
 * Lets the user choose a group and then a webmap through two CustomPickers, both handed to
 * GroupAndWebmapViewModel. Group items are reloaded each time the page appears. Choosing a group
 * maps it to an index, enables the webmap picker and loads its items; index 0 instead leaves the
 * webmap picker with a single "Select Webmap" entry and disables it. The webmap selection is then
 * cleared in every case, and back presses are swallowed.
 */
using FieldSeeker.Controls;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Portal;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.GroupAndWebmap;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GroupAndWebmapPage : ContentPage
{
    private GroupAndWebmapViewModel groupAndWebmapViewModel { get; set; }

	public GroupAndWebmapPage ()
	{
		InitializeComponent();
        // The view model gets the same picker instances this code-behind changes.
        BindingContext = groupAndWebmapViewModel = new GroupAndWebmapViewModel(groupPicker, webmapPicker);
        Common.DisableNavigationBar(this, true);
        Common.DisableBackOption(this, false);
    }
    bool _isBackButtonDisabled = false;
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await groupAndWebmapViewModel.SetGroupItems();
    }

    private async void groupPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            groupAndWebmapViewModel.IsBusy = true;
            var evGroupSelectedItem = e as CollectionView;
            if (evGroupSelectedItem.SelectedItem != null)
            {
                // The index comes from matching the item's string in Items, so a repeated name
                // resolves to its first position and an absent one gives -1.
                groupPicker.SelectedIndex = groupPicker.Items.IndexOf(evGroupSelectedItem.SelectedItem.ToString());
                webmapPicker.isEnabled = true;
                await groupAndWebmapViewModel.SetWebMapItemSourceAsync();
            }
            // Runs after any webmap load above, so index 0 overwrites whatever was loaded.
            if (groupPicker.SelectedIndex == 0)
            {
                groupAndWebmapViewModel.WebMapItemSource.Clear();
                groupAndWebmapViewModel.WebMapItemSource = new ObservableCollection<string>();
                groupAndWebmapViewModel.WebMapItemSource.Add("Select Webmap");
                webmapPicker.SelectedIndex = 0;
                webmapPicker.isEnabled = false;
            }
            groupAndWebmapViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            System.Console.WriteLine(" Exception occurred  in " + ex);
            groupAndWebmapViewModel.IsBusy = false;
        }
        // Runs whether or not the try succeeded, so the webmap picker ends with index -1 even
        // after the index 0 branch set it to 0.
        if (!string.IsNullOrEmpty(webmapPicker.LabelText))
        {
            webmapPicker.SelectedIndex = -1; // Clear selected value
            webmapPicker.Placeholder = ""; // Clear placeholder text
            webmapPicker.SelectedItem = null; // Clear the SelectedItem property
            webmapPicker.Text = ""; // Clear the Entry text
        }
        else
        {
            webmapPicker.SelectedIndex = -1;
        }
        this.IsBusy = false;
    }

    private void webmapPicker_SelectionChanged(object sender, object e)
    {
        try
        {
            groupAndWebmapViewModel.IsBusy = true;
            var evWebmapSelectedItem = e as CollectionView;
            if (evWebmapSelectedItem.SelectedItem != null)
            {
                // The webmap's index is found by string match in Items, as for groups.
                webmapPicker.SelectedIndex = webmapPicker.Items.IndexOf(evWebmapSelectedItem.SelectedItem.ToString());
            }
            groupAndWebmapViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            System.Console.WriteLine(" Exception occurred  in " + ex);
            groupAndWebmapViewModel.IsBusy = false;
        }
    }
    /// <summary>
    /// Returning true marks the back press as handled, so it does not leave the page.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
