
/*
 * Tabbed page that can open on a chosen tab and, when Back is pressed, saves the shown tab's
 * position in a shared static setting.
 */
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.Views.LayerManage;

using System.Runtime.CompilerServices;
using Esri.ArcGISRuntime.Mapping;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;

public partial class LayerManager : TabbedPage 
{
    public int SelectedTabItemIndex { get; set; }
    public LayerManager()
    {
        
        InitializeComponent();
    }
    public LayerManager(int SelectedIndex)
    {
        InitializeComponent();
        SelectedTabItemIndex = SelectedIndex;
        // Out-of-range values such as -1 or Children.Count leave CurrentPage unchanged, though
        // SelectedTabItemIndex still keeps them.
        if (SelectedIndex >= 0 && SelectedIndex < Children.Count)
            CurrentPage = Children[SelectedIndex];
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        
    }
    protected override bool OnBackButtonPressed()
    {
        base.OnBackButtonPressed();
      
 
        FieldSeekerMAUI.Helpers.Common.SelectedLayerMTabItemIndex = GetIndex(CurrentPage);
        // Returning false leaves the back press unhandled, so normal back navigation still runs.
        return false;
    }
}
