/*
 * Builds, entirely in code, the cell view for one service request status: a tappable grid holding
 * an icon circle above a status label, with a count badge laid over the same cell. Every binding
 * resolves against the item the strip assigns as the cell's binding context, reading SrIcon,
 * ThemeColor, SRStatus, Count and CountBGColor.
 */
namespace FieldSeeker.Views.Dashboard;

public partial class DashboardView : ContentPage
{
	/// <summary>
	/// Item template of the service request strip (one SRList per item): icon circle, status and count badge;
	/// a tap opens the requests of that status.
	/// </summary>
	private object LoadServiceRequestTemplate()
	{
		var grid = new Grid { MinimumHeightRequest = 100, MinimumWidthRequest = 100, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
		var tap = new TapGestureRecognizer();
		// The "." path binds the whole item as CommandParameter, so SRItems_Tapped receives that
		// item as the tap's parameter.
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
		tap.Tapped += SRItems_Tapped;
		grid.GestureRecognizers.Add(tap);

		// The 20 top margin lowers the icon and label, leaving room at the cell's top for the
		// badge.
		var stack = new StackLayout { Margin = new Thickness(0, 20, 0, 0) };
		var icon = new Image { HeightRequest = 30, WidthRequest = 30, BackgroundColor = Colors.Transparent, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit };
		icon.SetBinding(Image.SourceProperty, "SrIcon");
		// A radius of 30 on a 62 by 62 frame rounds it to nearly a circle.
		var iconFrame = new Frame { WidthRequest = 62, HeightRequest = 62, CornerRadius = 30, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = 0, BorderColor = Colors.Transparent, Padding = 0, Content = icon };
		iconFrame.SetBinding(VisualElement.BackgroundColorProperty, "ThemeColor");
		stack.Children.Add(iconFrame);
		var status = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center };
		status.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
		status.SetBinding(Label.TextProperty, "SRStatus");
		stack.Children.Add(status);
		grid.Children.Add(stack);

		var count = new Label { BackgroundColor = Colors.Transparent, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
		// The count text takes the same ThemeColor as the icon circle, drawn on the CountBGColor
		// background.
		count.SetBinding(Label.TextColorProperty, "ThemeColor");
		count.SetBinding(Label.TextProperty, "Count");
		var countFrame = new Frame { MinimumWidthRequest = 40, MaximumWidthRequest = 40, HeightRequest = 30, CornerRadius = 15, BorderColor = Colors.Transparent, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Start, Margin = 0, Padding = 0, Content = count };
		countFrame.SetBinding(VisualElement.BackgroundColorProperty, "CountBGColor");
		// Added after the stack in the same cell, the badge is drawn above it; equal minimum and
		// maximum widths fix it at 40 wide, and radius 15 on height 30 gives rounded ends.
		grid.Children.Add(countFrame);
		return grid;
	}
}
