/*
 * Builds the dashboard page in code. A three-row grid (80, star, 80) holds a header and a
 * scrolling body, and a loader bound to IsBusy is layered over the grid inside an AbsoluteLayout.
 * The header shows a logo, a profile button bound to ProfileCommand and an online indicator. The
 * body stacks a horizontal service-request list bound to SRLists, then two 2×2 tile panels, Tools
 * and Shortcuts, built by CreateTileGrid and CreateTile. All themed colors come through
 * ResourceColor. Only rows 0 and 1 receive children, so the bottom 80 units stay empty.
 */
using FieldSeeker.Controls;
using FieldSeeker.Views.Dashboard;
using Microsoft.Maui.Layouts;
using BoxViewItemControl = FieldSeeker.ContentViews.DashBoardMenuCard;

namespace FieldSeeker.Views.Dashboard;

public partial class DashboardView : ContentPage
{
	private AbsoluteLayout mainAbsoluteLayout;
	private Grid mainScreenGrid;
	private Image OnlineIndicatior;
	private Label OnlineToggleText;
	private CollectionView SRCollectionView;

	public DashboardView()
	{
		InitializeComponent();

		// This must run after InitializeComponent, since mainScreenGrid is null until then; it
		// sets the same 80/star/80 split again.
		mainScreenGrid.RowDefinitions.Clear();
		mainScreenGrid.RowDefinitions.Add(new RowDefinition { Height = 80 });
		mainScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		mainScreenGrid.RowDefinitions.Add(new RowDefinition { Height = 80 });

	}

	/// <summary>
	/// The busy overlay is added to the AbsoluteLayout after the main grid, so it draws on top and
	/// covers the page while IsBusy is true.
	/// </summary>
	private void InitializeComponent()
	{
		this.SetAppThemeColor(BackgroundColorProperty, ResourceColor("LightBackground"), ResourceColor("Gray900"));
		NavigationPage.SetBackButtonTitle(this, "");
		HideSoftInputOnTapped = true;

		mainAbsoluteLayout = new AbsoluteLayout();

		mainScreenGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(new GridLength(80)),
				new RowDefinition(GridLength.Star),
				new RowDefinition(new GridLength(80))
			},
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		AbsoluteLayout.SetLayoutBounds(mainScreenGrid, new Rect(1, 1, 1, 1));
		AbsoluteLayout.SetLayoutFlags(mainScreenGrid, AbsoluteLayoutFlags.All);

		// Header bar
		var header = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Padding = new Thickness(20, 0, 0, 0),
			BackgroundColor = Color.FromArgb("#101010"),
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		Grid.SetRow(header, 0);

		header.Children.Add(new Image
		{
			Source = ImageSource.FromFile("dashboard_header_logo.png"),
			Aspect = Aspect.AspectFit,
			Margin = new Thickness(0),
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand
		});

		var profileButton = new ImageButton
		{
			Source = ImageSource.FromFile("profile_icon.png"),
			AutomationId = "profile_icon",
			HeightRequest = 40,
			Padding = new Thickness(0, 0, 0, 0),
			Margin = new Thickness(0),
			Aspect = Aspect.AspectFit,
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center
		};
		profileButton.SetBinding(ImageButton.CommandProperty, "ProfileCommand");
		header.Children.Add(profileButton);

		var onlineFrame = new Frame
		{
			Padding = new Thickness(0),
			Margin = new Thickness(0, 0, 10, 0),
			BackgroundColor = Colors.White,
			BorderColor = Colors.Transparent,
			CornerRadius = 20,
			HeightRequest = 42,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 42
		};

		var onlineStack = new StackLayout
		{
			Margin = new Thickness(0),
			Padding = new Thickness(0),
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		OnlineIndicatior = new Image
		{
			Source = ImageSource.FromFile("onlinedot.png"),
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.Start
		};
		onlineStack.Children.Add(OnlineIndicatior);

		OnlineToggleText = new Label
		{
			BackgroundColor = Colors.Transparent,
			FontSize = 6,
			HorizontalOptions = LayoutOptions.Center,
			Text = "Online",
			TextColor = ResourceColor("TertiaryBrightGreen"),
			VerticalOptions = LayoutOptions.End
		};
		onlineStack.Children.Add(OnlineToggleText);

		onlineFrame.Content = onlineStack;
		header.Children.Add(onlineFrame);
		mainScreenGrid.Children.Add(header);

		// Scrollable body
		var scrollView = new ScrollView
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		Grid.SetRow(scrollView, 1);

		var contentGrid = new Grid
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Star),
				new RowDefinition(new GridLength(3, GridUnitType.Star)),
				new RowDefinition(new GridLength(3, GridUnitType.Star))
			},
			Padding = new Thickness(0)
		};
		contentGrid.SetAppThemeColor(BackgroundColorProperty, ResourceColor("LightBackground"), ResourceColor("DarkBackground"));

		// Service requests
		var serviceRequestFrame = new Frame
		{
			HeightRequest = 150,
			Padding = new Thickness(20, 10, 0, 0),
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(10, 10, 0, 10),
			BorderColor = Colors.Transparent
		};
		Grid.SetRow(serviceRequestFrame, 0);
		serviceRequestFrame.SetAppThemeColor(BackgroundColorProperty, ResourceColor("White"), ResourceColor("Black"));

		var serviceRequestStack = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		serviceRequestStack.Children.Add(new Label
		{
			Text = "Service Requests",
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.Start,
			Margin = new Thickness(10, 0, 10, 10)
		});

		var serviceRequestListStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
		SRCollectionView = new CollectionView
		{
			ItemsLayout = LinearItemsLayout.Horizontal,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		SRCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "SRLists");
		SRCollectionView.ItemTemplate = new DataTemplate(LoadServiceRequestTemplate);
		serviceRequestListStack.Children.Add(SRCollectionView);
		serviceRequestStack.Children.Add(serviceRequestListStack);
		serviceRequestFrame.Content = serviceRequestStack;
		contentGrid.Children.Add(serviceRequestFrame);

		// Tools
		var toolsFrame = new Frame
		{
			HeightRequest = 450,
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(10),
			BorderColor = Colors.Transparent
		};
		Grid.SetRow(toolsFrame, 1);
		toolsFrame.SetAppThemeColor(BackgroundColorProperty, ResourceColor("White"), ResourceColor("Black"));

		var toolsStack = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0),
			Padding = new Thickness(0)
		};
		toolsStack.Children.Add(new Label
		{
			Text = "Tools",
			FontAttributes = FontAttributes.Bold,
			Margin = new Thickness(0, 0, 0, 15),
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Start
		});

		var toolsGrid = CreateTileGrid();
		toolsGrid.BackgroundColor = Colors.Transparent;
		toolsGrid.Children.Add(CreateTile(0, 0, "Treatment Product Calculator", "calculator.png", "SkyDDFAF9", "Green093937", "Calculator_Tapped", Calculator_Tapped));
		toolsGrid.Children.Add(CreateTile(0, 1, "Manage Offline", "manage_offline_img.png", "LightYellowFAEFC0", "Amber093937", "ManageOffline_Tapped", ManageOffline_Tapped));
		toolsGrid.Children.Add(CreateTile(1, 0, "Today's Work", "todays_work_img.png", "LightGreenDCF3FF", "DarkMayoor00283D", "Review_Tapped", Review_Tapped));
		toolsGrid.Children.Add(CreateTile(1, 1, "On-truck Inventory", "truck_inventory_img.png", "LightPurpleE9E5F3", "Purple1B142B", "OnTruckInventory_Tapped", OnTruckInventory_Tapped));
		toolsStack.Children.Add(toolsGrid);
		toolsFrame.Content = toolsStack;
		contentGrid.Children.Add(toolsFrame);

		// Shortcuts
		var shortcutsFrame = new Frame
		{
			HeightRequest = 450,
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(10),
			BorderColor = Colors.Transparent
		};
		Grid.SetRow(shortcutsFrame, 2);
		shortcutsFrame.SetAppThemeColor(BackgroundColorProperty, ResourceColor("White"), ResourceColor("Black"));

		var shortcutsStack = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0),
			Padding = new Thickness(0)
		};
		shortcutsStack.Children.Add(new Label
		{
			Text = "Shortcuts",
			FontAttributes = FontAttributes.Bold,
			Margin = new Thickness(0, 0, 0, 15),
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.Start
		});

		var shortcutsGrid = CreateTileGrid();
		shortcutsGrid.Children.Add(CreateTile(0, 0, "Main Map", "main_map.png", "LightYellowFAF1E1", "Brown342409", "Mainmap_Tapped", Mainmap_Tapped));
		shortcutsGrid.Children.Add(CreateTile(0, 1, "Field Scouting", "field_scouting.png", "BlueD3E6FD", "DarkBlue032044", "field_scouting_Tapped", field_scouting_Tapped));
		shortcutsGrid.Children.Add(CreateTile(1, 0, "Layer Manager", "layer_manager.png", "LightGreenE5F1E5", "DarkGreen172B17", "LayerManager_Tapped", LayerManager_Tapped));
		shortcutsGrid.Children.Add(CreateTile(1, 1, "Measure", "measure.png", "LightBrownFDF3D4", "DarkBrown443303", "Measure_Tapped", Measure_Tapped));
		shortcutsStack.Children.Add(shortcutsGrid);
		shortcutsFrame.Content = shortcutsStack;
		contentGrid.Children.Add(shortcutsFrame);

		scrollView.Content = contentGrid;
		mainScreenGrid.Children.Add(scrollView);
		mainAbsoluteLayout.Children.Add(mainScreenGrid);

		// Busy overlay
		var activityLoader = new ActivityLoader
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};
		AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
		AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
		activityLoader.SetBinding(IsVisibleProperty, "IsBusy");
		mainAbsoluteLayout.Children.Add(activityLoader);

		Content = mainAbsoluteLayout;
	}

	private static Grid CreateTileGrid()
	{
		// The two 2* rows split the height equally after the 15-unit row spacing.
		return new Grid
		{
			Padding = new Thickness(0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			},
			ColumnSpacing = 10,
			Margin = new Thickness(0),
			RowSpacing = 15,
			RowDefinitions =
			{
				new RowDefinition(new GridLength(2, GridUnitType.Star)),
				new RowDefinition(new GridLength(2, GridUnitType.Star))
			},
			VerticalOptions = LayoutOptions.FillAndExpand
		};
	}

	/// <summary>
	/// row and column must be 0 or 1 to fit the 2×2 grid from CreateTileGrid.
	/// </summary>
	private static BoxViewItemControl CreateTile(int row, int column, string labelText, string iconFile, string lightColorKey, string darkColorKey, string automationId, EventHandler<object> tapped)
	{
		var tile = new BoxViewItemControl
		{
			BackgroundColor = Colors.Transparent,
			AutomationId = automationId
		};
		// The row and column place the tile in the 2×2 grid; for example, CreateTile(1, 0, ...)
		// puts "Today's Work" bottom-left in Tools.
		Grid.SetRow(tile, row);
		Grid.SetColumn(tile, column);
		tile.SetValue(BoxViewItemControl.LabelTextProperty, labelText);
		tile.SetValue(BoxViewItemControl.IconSourceProperty, ImageSource.FromFile(iconFile));
		// Both theme colors are looked up once, while the tile is built, so a missing key throws
		// here rather than on a theme change.
		tile.SetAppThemeColor(BoxViewItemControl.FrameBackgroundColorProperty, ResourceColor(lightColorKey), ResourceColor(darkColorKey));
		// The handler is attached directly, so each tap calls the page method passed in, such as
		// Calculator_Tapped.
		tile.OnItemTapped += tapped;
		return tile;
	}

	private static Color ResourceColor(string key)
	{
		// Throws if the key is missing from the application resources or is not a Color; because
		// InitializeComponent calls this, such a key makes the constructor fail.
		return (Color)Application.Current.Resources[key];
	}
}
