/*
 * Builds one service-request tab: a rounded pill holding a status icon, a bold status label and a
 * count badge. Every visible value comes from bindings to the inherited binding context, so one
 * builder can serve any item. Tapping anywhere on the pill raises the page's SRTabTapped handler.
 * Each call returns new controls with their own name scope.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage
{
	private View CreateServiceRequestTabTemplate()
	{
		var iconImage = new Image
		{
			HeightRequest = 25.0,
			WidthRequest = 25.0,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			Aspect = Aspect.AspectFit,
			StyleId = "IconFrame"
		};
		// No source is set directly, so the icon stays empty until the binding context supplies
		// SrIcon.
		iconImage.SetBinding(Image.SourceProperty, "SrIcon");

		var iconFrame = new Frame
		{
			BackgroundColor = Colors.White,
			CornerRadius = 13f,
			BorderColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			Margin = new Thickness(0.0),
			Padding = new Thickness(3.0),
			Content = iconImage
		};

		var statusLabel = new Label
		{
			FontAttributes = FontAttributes.Bold,
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.Start,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(0.0, 0.0, 8.0, 0.0)
		};
		// CountBGColor colors the status text, the badge fill and the pill border. ThemeColor
		// fills the pill and colors the count text, so the badge reads as the inverse of the tab.
		statusLabel.SetBinding(Label.TextColorProperty, "CountBGColor");
		statusLabel.SetBinding(Label.TextProperty, "SRStatus");
		// ClassId carries the same status text, so code holding this label can identify its status
		// without reading Text.
		statusLabel.SetBinding(Element.ClassIdProperty, "SRStatus");

		var countLabel = new Label
		{
			FontSize = 12.0,
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			HorizontalTextAlignment = TextAlignment.Center,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		countLabel.SetBinding(Label.TextColorProperty, "ThemeColor");
		countLabel.SetBinding(Label.TextProperty, "Count");

		// A corner radius of 13 on a 25-high badge rounds its ends. The 30–50 width range keeps a
		// one-digit count from collapsing the badge.
		var countFrame = new Frame
		{
			MinimumWidthRequest = 30.0,
			MaximumWidthRequest = 50.0,
			HeightRequest = 25.0,
			CornerRadius = 13f,
			BorderColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.EndAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			Margin = new Thickness(0.0),
			Padding = new Thickness(0.0),
			Content = countLabel
		};
		countFrame.SetBinding(VisualElement.BackgroundColorProperty, "CountBGColor");

		var tabStack = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			MinimumHeightRequest = 40.0,
			BackgroundColor = Colors.Transparent,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Margin = new Thickness(0.0),
			Padding = new Thickness(10.0)
		};
		tabStack.Children.Add(iconFrame);
		tabStack.Children.Add(statusLabel);
		tabStack.Children.Add(countFrame);

		var tabTapGesture = new TapGestureRecognizer { AutomationId = "SRTabTapped" };
		// A new recognizer is made on each call, but all of them share the page's SRTabTapped
		// handler.
		tabTapGesture.Tapped += SRTabTapped;

		// A radius of 20 is half the 40 height, which gives the pill fully round ends.
		var tabFrame = new Frame
		{
			HeightRequest = 40.0,
			CornerRadius = 20f,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Margin = new Thickness(5.0, 0.0),
			Padding = new Thickness(0, 0, 0, 0),
			Content = tabStack
		};
		tabFrame.SetBinding(VisualElement.BackgroundColorProperty, "ThemeColor");
		tabFrame.SetBinding(Microsoft.Maui.Controls.Frame.BorderColorProperty, "CountBGColor");
		tabFrame.GestureRecognizers.Add(tabTapGesture);

		var tabView = new ContentView { Content = tabFrame };
		// A separate scope lets each copy register "IconFrame" without clashing with other copies
		// or with the page.
		var nameScope = new NameScope();
		NameScope.SetNameScope(tabView, nameScope);
		((INameScope)nameScope).RegisterName("IconFrame", iconImage);

		return tabView;
	}
}
