/*
 * Builds the page in code: a bold location label above a grouped, single-selection list, placed in
 * an absolute layout that also hosts the loader.
 */
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
	/// <summary>
	/// These are set only in InitializeComponent and stay null until it runs.
	/// </summary>
	private Label LblLocation;
	private CollectionView ActivityHistoryListView;
	private Grid MainFormStackLayout, ListViewGrid;
	private AbsoluteLayout mainAbsoluteLayout;

	/// <summary>
	/// Builds the page in code. The loader is added after the content, so it draws over the whole
	/// page and shows while IsBusy on the binding context is true.
	/// </summary>
	private void InitializeComponent()
	{
		HideSoftInputOnTapped = true;
		Title = "ActivityHistoryList";

		LblLocation = new Label
		{
			FontAttributes = FontAttributes.Bold
		};
		Grid.SetRow(LblLocation, 0);

		ActivityHistoryListView = new CollectionView();
		Grid.SetRow(ActivityHistoryListView, 1);
		ActivityHistoryListView.SelectionChanged += ActivityHistoryListView_SelectionChanged;
		ActivityHistoryListView.SelectionMode = Microsoft.Maui.Controls.SelectionMode.Single;
		ActivityHistoryListView.IsGrouped = true;
		ActivityHistoryListView.HorizontalOptions = LayoutOptions.FillAndExpand;
		ActivityHistoryListView.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
		ActivityHistoryListView.GroupHeaderTemplate = CreateHeadingTemplate();
		ActivityHistoryListView.ItemTemplate = new DataTemplate(LoadItemTemplate);

		MainFormStackLayout = new Grid
		{
			Padding = new Thickness(5, 5, 5, 5),
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};
		Grid.SetRow(MainFormStackLayout, 0);
		Grid.SetColumn(MainFormStackLayout, 0);
		MainFormStackLayout.Children.Add(LblLocation);
		MainFormStackLayout.Children.Add(ActivityHistoryListView);

		ListViewGrid = new Grid
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Star)
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star)
			}
		};
		ListViewGrid.Children.Add(MainFormStackLayout);

		var contentStackLayout = new StackLayout
		{
			Margin = new Thickness(0, 0, 0, 0)
		};
		AbsoluteLayout.SetLayoutBounds(contentStackLayout, new Rect(1, 1, 1, 1));
		AbsoluteLayout.SetLayoutFlags(contentStackLayout, AbsoluteLayoutFlags.All);
		contentStackLayout.Children.Add(ListViewGrid);

		var activityLoader = new ActivityLoader
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
		AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
		activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

		mainAbsoluteLayout = new AbsoluteLayout();
		mainAbsoluteLayout.Children.Add(contentStackLayout);
		mainAbsoluteLayout.Children.Add(activityLoader);

		Content = mainAbsoluteLayout;
	}
}
