/*
 * Fills the lists of a map-layer screen from the shared web map in WebMapModel.Webmap: vector
 * basemaps from ArcGIS Online, an alphabetical list of legend-visible operational layers with
 * shortened names, and legend swatches grouped by layer. Choosing a basemap only sends a message
 * through WeakReferenceMessenger; the map is not changed here. GetLayersNames and GetLegends both
 * assign MainMap, which Expand reads, so one of them must run before Expand. GetLayersNames
 * renames the layers in place, so legends built afterwards are grouped under the shortened names.
 * Each load raises IsBusy while it runs and reports caught exceptions to App Center Crashes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;
using Plugin.Firebase.CloudMessaging;
using Esri.ArcGISRuntime.Mapping;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Portal;
using FieldSeeker.Models;
using Esri.ArcGISRuntime.Data;
using FieldSeekerMAUI.Helpers;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using MauiPopup;
using System.Linq;
using System;
using Esri.ArcGISRuntime.Maui;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Models.WeakReferences;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    ///  Layer Manager View Model class
    /// </summary>
    public partial class LayerManagerViewModel : ObservableObject
    {
        /// <summary>
        /// Null until GetLayersNames or GetLegends copies WebMapModel.Webmap into it; Expand
        /// dereferences it without a check.
        /// </summary>
        public Map MainMap;
        private string _titleLableContent;
        public string TitleLableContent
        {
            get => this._titleLableContent;
            set
            {
                this._titleLableContent = value;
                // Raises change notification on every assignment, even when the value is
                // unchanged.
                this.OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        private string _OfflineFunctionalityText;
        public string OfflineFunctionalityText
        {
            get => this._OfflineFunctionalityText;
            set
            {
                this._OfflineFunctionalityText = value;
                this.OnPropertyChanged(nameof(OfflineFunctionalityText));
            }
        }
        private bool _isIconVisible;
        /// <summary>
        /// flag for determining  visiablity for Icon
        /// </summary>
        public bool IsIconVisible
        {
            get => this._isIconVisible;
            set
            {
                // Notification is raised only when the value actually changes.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged("IsIconVisible");
                }
            }
        }
        private bool _IsActionButtonVisible;
        /// <summary>
        /// flag for determining  visiablity for Action Button
        /// </summary>
        public bool IsActionButtonVisible
        {
            get => this._IsActionButtonVisible;
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged("IsActionButtonVisible");
                }
            }
        }
        [ObservableProperty]
        public List<BaseMapSelectorModel> baseMapSelectorItemSource;
        [ObservableProperty]
        private BaseMapSelectorModel baseMapSelector;
        [ObservableProperty]
        public List<LayerSelectorModel> layerList;
        [ObservableProperty]
        public LayerSelectorModel layerSelector;
        [ObservableProperty]
        public ObservableCollection<LegendGroup> legendGroupList;
        /// <summary>
        /// Maps each shortened display name to the layer's full original name. It is replaced by a
        /// new dictionary on every GetLayersNames call, so only keys from the latest call remain.
        /// </summary>
        public Dictionary<string, string> objDictionary;     
        /// <summary>
        /// gets and set the Is Busy status
        /// </summary>
        [ObservableProperty]
        private bool isBusy;
      
        /// <summary>
        /// Initializes a new instance of the <see cref="LayerManagerViewModel"/> class.
        /// </summary>
        public LayerManagerViewModel()
        {

        }
        /// <summary>
        /// Get Online Basemaps
        /// </summary>
        public async Task InitializeBaseMapsAsync()
        {
            try
            {
                // In offline mode only the message text is set; the basemap list keeps its
                // previous value, which is null before any successful load, and IsBusy is not
                // touched.
                if (!AppSetting.IsOffline)
                {
                    IsBusy = true;
                    var portal = await ArcGISPortal.CreateAsync(new Uri(FieldSeekerMAUI.Helpers.Common.ArcGISOnlineUrl));
                    var BaseMaps = await portal.GetVectorBasemapsAsync();
                    // A new list is assigned on each online call, so basemaps from an earlier call
                    // are not kept.
                    BaseMapSelectorItemSource = new List<BaseMapSelectorModel>();
                    foreach (var item in BaseMaps)
                    {
                        BaseMapSelectorItemSource.Add(new BaseMapSelectorModel()
                        {
                            BackgroundColor = Colors.DarkGray,
                            BaseMapName = item.Item.Title,
                            BaseMapID = item.Item.ItemId,
                            ImageSource = item.Item.ThumbnailUri,
                            BaseMapItem = item
                        });
                    }
                    IsBusy = false;
                }
                else
                {
                    this.OfflineFunctionalityText = "This Functionality requires internet connectivity and not supported in offline mode.";
                }

            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
                // After the error popup is closed, the current page is popped off the navigation
                // stack, so a failed load leaves the screen.
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Base Maps not found. Please try again."));
                await Application.Current.MainPage.Navigation.PopAsync();

            }
        }
        /// <summary>
        /// Get Layers Names
        /// </summary>
        public void GetLayersNames()
        {
            try
            {
                IsBusy = true;
                MainMap = WebMapModel.Webmap;
                objDictionary = new Dictionary<string, string>();
                LayerList = new List<LayerSelectorModel>();
                // The same map instance is read by GetLegends and Expand, so the renaming below is
                // seen by both.
                if (MainMap.OperationalLayers.ToList() != null)
                {
                    // Only layers with ShowInLegend set are kept, sorted by their current name
                    // with the default string ordering.
                    List<Layer> OperationalLayerList = MainMap.OperationalLayers.ToList().Where(x=>x.ShowInLegend).OrderBy(x => x.Name).ToList();
                    if (OperationalLayerList != null)
                    {
                        foreach (var item in OperationalLayerList)
                        {
                            // A layer whose shortened key is already taken keeps its name and
                            // is listed as it is.
                            if (!objDictionary.ContainsKey(AppSetting.LayerNameSplitter != 'N' && item.Name.Contains(AppSetting.LayerNameSplitter) ? item.Name.Split(AppSetting.LayerNameSplitter)[1].Trim() : item.Name.Trim()))
                            {
                                if (AppSetting.LayerNameSplitter != 'N' && item.Name.Contains(AppSetting.LayerNameSplitter))
                                {
                                    // With the splitter set, the display name is the text after
                                    // the first splitter, trimmed (splitter '-': "Ops - Traps"
                                    // gives "Traps"). A name without the splitter is only trimmed.
                                    objDictionary.Add(item.Name.Split(AppSetting.LayerNameSplitter)[1].Trim().ToString(), item.Name);
                                }
                                else
                                {
                                    // Without the splitter, or with the splitter set to 'N', the
                                    // trimmed full name is the key.
                                    objDictionary.Add(item.Name.Trim().ToString(), item.Name);
                                }
                                // The layer object on the shared map is renamed. Split keeps only
                                // the segment between the first and second splitter, so with '-'
                                // the name "A - B - C" becomes "B". On a second call, a name
                                // already shortened contains no splitter unless that segment has
                                // one, so it is only trimmed.
                                item.Name = AppSetting.LayerNameSplitter != 'N' && item.Name.Contains(AppSetting.LayerNameSplitter) ? item.Name.Split(AppSetting.LayerNameSplitter)[1].Trim() : item.Name.Trim();
                            }
                            // Every kept layer is listed, including one whose key was already
                            // taken; that layer keeps its unshortened name.
                            LayerList.Add(new LayerSelectorModel()
                            {
                                Name = item.Name,
                                IsVisible = item.IsVisible
                            });
                        }
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Get legends.
        /// </summary>
        public async Task GetLegends()
        {
            try
            {
                IsBusy = true;
                MainMap = WebMapModel.Webmap;
                // A new collection is assigned on each call, so groups from earlier calls are
                // dropped.
                LegendGroupList = new ObservableCollection<LegendGroup>();
                ObservableCollection<LegendModel> LegendList = new ObservableCollection<LegendModel>();
                if (MainMap.OperationalLayers.ToList() != null)
                {
                    List<Layer> OperationalLayerList = MainMap.OperationalLayers.ToList().Where(x=>x.ShowInLegend).OrderBy(x => x.Name).ToList();
                    if (OperationalLayerList != null)
                    {
                        foreach (Layer layer in OperationalLayerList)
                        {
                            // The legend infos are read through Result, which waits for the task
                            // to finish before the loop continues, unlike Expand, which awaits the
                            // same call.
                            foreach (LegendInfo item in (layer.GetLegendInfosAsync().Result))
                            {
                                ImageSource swatch = await ((await item.Symbol.CreateSwatchAsync(96)).ToImageSourceAsync());
                                // Each legend entry records its layer's current name, which is the
                                // shortened name if GetLayersNames ran first.
                                LegendList.Add(new LegendModel() { LegendName = item.Name, ImageLegend = swatch,FeatureLayerName=layer.Name });
                            }
                        }
                    }
                }
                // Entries are grouped by layer name. Because layers were sorted by name, the
                // groups come out in that order.
                IEnumerable<LegendGroup> Groupped = LegendList.GroupBy(f => f.FeatureLayerName)
                .Select(f => new LegendGroup(f.Key.ToString(), f.ToObservableCollection()));
                foreach(var item in Groupped)
                {
                    // A layer with exactly one legend entry becomes a single row: the entry's
                    // swatch becomes the group icon, HasList is cleared and the entry is removed,
                    // so the group is empty. For example, a layer with one symbol gets an icon and
                    // zero entries, while a layer with three symbols keeps all three entries.
                    if(item.Count==1)
                    {
                        item.LayerIcon = item.LegendList.ToList().Select(x=>x.ImageLegend).FirstOrDefault();
                        item.HasList = false;
                        item.Clear();
                    }
                    LegendGroupList.Add(item);
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// BaseMaps the select.
        /// </summary>
        [RelayCommand]
        public void BaseMapSelect(BaseMapSelectorModel _baseMapSelector)
        {
            // Any recipient registered on the default messenger for WRBaseMapSelector receives the
            // chosen model and is left to apply it.
            WeakReferenceMessenger.Default.Send(new WRBaseMapSelector(_baseMapSelector));
        }
        /// <summary>
        /// Expands or collapses the specified legend group.
        /// </summary>
        [RelayCommand]
        public async void Expand(LegendGroup LegendGroupList)
        {
            try
            {
            // Swatches are rebuilt for every legend-visible layer on each call, not only for the
            // group being toggled.
            ObservableCollection<LegendModel> LegendList = new ObservableCollection<LegendModel>();
            if (MainMap.OperationalLayers.ToList() != null)
            {
                List<Layer> OperationalLayerList = MainMap.OperationalLayers.ToList().Where(x=>x.ShowInLegend).OrderBy(x => x.Name).ToList();
                if (OperationalLayerList != null)
                {
                    foreach (Layer layer in OperationalLayerList)
                    {
                        foreach (LegendInfo item in (await layer.GetLegendInfosAsync()))
                        {
                            ImageSource swatch = await ((await item.Symbol.CreateSwatchAsync(96)).ToImageSourceAsync());
                            LegendList.Add(new LegendModel() { LegendName = item.Name, ImageLegend = swatch,FeatureLayerName=layer.Name });
                        }
                    }
                }
            }
            // Only entries whose lower-cased layer name equals the group's LayerName are added
            // back into the group, and only while it is empty, so no entry is added twice.
            if (LegendGroupList.Count == 0)
            foreach(var itm in LegendList.Where(f=> f.FeatureLayerName.ToLower()==LegendGroupList.LayerName).ToList())
            {
                // Only the entry's layer name is lower-cased, so entries match only when the
                // group's LayerName is itself all lower case. A group emptied in GetLegends
                // because it had one entry gets that entry back here.
                LegendGroupList.Add(itm);
            }
            // The two flags are flipped together, so they stay opposite as long as they started
            // opposite. The toggle also runs when the group already held entries and nothing was
            // added.
            LegendGroupList.IsExpanded = !LegendGroupList.IsExpanded;
            LegendGroupList.NotExpanded=!LegendGroupList.NotExpanded;
            }
            catch (Exception ex)
            {
                // The method is async void, so this catch is the only place its exceptions are
                // handled; a failure partway through also skips the toggle.
                Crashes.TrackError(ex);
            }

        }
    }
}
