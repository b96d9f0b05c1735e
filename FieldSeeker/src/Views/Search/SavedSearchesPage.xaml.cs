/*
 * Shows the user's saved searches and lets them run or delete one, with list loading and search
 * execution handed to SavedSerchesViewModel. Choosing an item sends its query and feature layer
 * name to the view model's CheckLayerMode. Swiping to delete removes the matching record from
 * SaveSearch.txt, where each record is written as DisplayName#SearchQuery#FeaturelayerName and
 * records are joined by '^', then reloads the list. Errors in these handlers are reported to App
 * Center instead of being rethrown.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;
using System.Runtime.ExceptionServices;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using System.Linq.Expressions;
using FieldSeekerMAUI.Helpers;
using System.Collections.ObjectModel;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.Search;

public partial class SavedSearchesPage : ContentPage
{
    private SavedSerchesViewModel SavedSerchesViewModel { get; set; }
    List<SaveSearchInformation> ObjSaveSearchInformationList = new List<SaveSearchInformation>();
    SaveSearchInformation ObjSaveSearchInformation;
    bool SearchHistoryFlag=false;
    string FeatureLayer = string.Empty;
    ObservableCollection<QueryModel> QueryModelCollection = new ObservableCollection<QueryModel>();
    public SavedSearchesPage()
	{
		InitializeComponent();
        // The view model is handed the list view, and the same instance serves as both the binding
        // source and the field the handlers use.
        BindingContext = SavedSerchesViewModel = new SavedSerchesViewModel(SavedSearchListView);
        SavedSerchesViewModel.TitleLableContent = "Search";
        SavedSerchesViewModel.IsIconVisible = false;
        SavedSerchesViewModel.IsActionButtonVisible = false;
        AddBottomBar();
        Common.AddTopSearchMenu(SaveSearchGrid, "Saved Searches", 0);
    }
    public SavedSearchesPage(Map map)
    {
        InitializeComponent();
        BindingContext = SavedSerchesViewModel = new SavedSerchesViewModel(SavedSearchListView);
        SavedSerchesViewModel.TitleLableContent = "Search";
        SavedSerchesViewModel.IsIconVisible = false;
        SavedSerchesViewModel.IsActionButtonVisible = false;
        // Same as the parameterless constructor, except the map is stored on the view model.
        SavedSerchesViewModel.objMap = map;
        AddBottomBar();
        Common.AddTopSearchMenu(SaveSearchGrid, "Saved Searches", 0);
    }
 
    protected override void OnAppearing()
    {
         base.OnAppearing();
        // Reloads the list each time the page appears, so searches saved elsewhere show up.
        SavedSerchesViewModel.ReadSaveSearch();
    }
   
    private void AddBottomBar()
    {
        Common.AddBottomMenu(SaveSearchGrid, "Search", 4);
    }

    private void SavedSearchListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (e.CurrentSelection == null)
            {
                return;
            }
            if (sender.GetType() == typeof(CollectionView))
            {
                if(SavedSearchListView.SelectedItem != null)
                {
                  
                    // The selected item is kept in fields; CheckLayerMode gets its query and layer
                    // name with null as the third argument.
                    ObjSaveSearchInformation = (SaveSearchInformation)SavedSearchListView.SelectedItem;
                    FeatureLayer = ObjSaveSearchInformation.FeaturelayerName;
                    SavedSerchesViewModel.CheckLayerMode(ObjSaveSearchInformation.SearchQuery, FeatureLayer, null);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }

    void SelectAllCheck_CheckedChanged(System.Object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
        if (e.Value == true)
        {
            // Sets the flag on every item in the view model's list, which is then assigned to the
            // view again.
            SavedSerchesViewModel.ObjSaveSearchInformationList.ForEach(x => x.IsSearchSelect = true);
        }
        else
        {
            SavedSerchesViewModel.ObjSaveSearchInformationList.ForEach(x => x.IsSearchSelect = false);
        }
        SavedSearchListView.ItemsSource = SavedSerchesViewModel.ObjSaveSearchInformationList;
    }
    public async void SwipeItem_Clicked(object sender, EventArgs e)
    {
        try
        {
            var SwipeItems = (SwipeItem)sender;
            var tappedLabel = (SaveSearchInformation)SwipeItems.CommandParameter;
            // Rebuilds the stored form of the tapped record, for example "A#x=1#L^" for name A,
            // query x=1 and layer L.
            string strlable = tappedLabel.DisplayName + "#" + tappedLabel.SearchQuery + "#" +
                                                                tappedLabel.FeaturelayerName+ "^";


            SavedSerchesViewModel.ReadFile = await FileHelper.ReadFileAsync("SaveSearch.txt");
            // The added '^' lets the last record, which has no trailing separator, match as well;
            // TrimEnd then drops separators left at the end.
            SavedSerchesViewModel.ReadFile = SavedSerchesViewModel.ReadFile + "^";
            // Replace removes every exact match, so duplicate records are all deleted.
            SavedSerchesViewModel.ReadFile = SavedSerchesViewModel.ReadFile.Replace(strlable, "").TrimEnd('^');
            await FileHelper.WriteFileAsync("SaveSearch.txt", SavedSerchesViewModel.ReadFile);
            // Reloads from the rewritten file so the list matches it.
            SavedSerchesViewModel.ReadSaveSearch();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Console.WriteLine(" Exception occurred  in  OnDelete " + ex.Message);
        }


    }
    

}
