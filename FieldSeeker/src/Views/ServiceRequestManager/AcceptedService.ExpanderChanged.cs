/*
 * Swaps the floating expander's icon between a cross while it is open and a plus while it is
 * closed, choosing light or dark artwork by app theme.
 */
using CommunityToolkit.Maui.Views;

namespace FieldSeeker.Views.ServiceRequestManager;
public partial class AcceptedService : ContentPage
{
    #region Dynamic Floater Expander
    private void dynamicFloater_ExpandedChanged(object sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        if (dynamicFloater.IsExpanded == true)
        {
            // The first image is used under the light theme and the second under the dark theme.
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            // Both branches set the same 30 by 30 size.
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
        else
        {

            expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
    }
    #endregion
}
