using CommunityToolkit.Maui.Core.Extensions;
using FieldSeeker.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceRequestStatus = FieldSeekerMAUI.Constants.AppConstant.ServiceRequestStatus;


namespace FieldSeeker.Views.ServiceRequestManager;
public partial class ServiceRequestPage : ContentPage
	{
		// Another code base's view model, which exists nowhere; the page binds ServiceRequestPageViewModel (ServiceRequestPage.xaml.cs).
#if OTHER_CODEBASE_FORM
		ServiceRequestViewModel ViewModel { get; set; }
#endif
    Dictionary<ServiceRequestFilter, bool> ServiceRequestFiltersSelected = new Dictionary<ServiceRequestFilter, bool>();
    Dictionary<ServiceRequestPriority, bool> ServiceRequestPriotitiesSelected = new Dictionary<ServiceRequestPriority, bool>();
    Dictionary<ServiceRequestStatus, bool> ServiceRequestStatusesSelected = new Dictionary<ServiceRequestStatus, bool>();

		Grid mainScreenGrid;
		CollectionView SRCollectionView;
		StackLayout OpenSRModule;
		Label lblTotalCountValue;
		Image imgFilterReset;
		StackLayout ShowCrewOnlyStackLayout;
		CheckBox showCrewOnlyCheckbox;
		StackLayout MultiSelectionStackLayout;
		Label MultiSelectText;
		Switch MultiSelectionSwitch;
		Image imgReloadRequests;
		CustomSearchBar searchBar;
		StackLayout SelectAllStackLayout;
		CheckBox CheckBoxCheck;
		CollectionView listViewFeatures;
		StackLayout OpenSRList;
		VerticalStackLayout pendingBottomButtonsLayout;
		VerticalStackLayout assignedBottomButtonsLayout;
		VerticalStackLayout rejectedBottomButtonsLayout;
		ContentView ServiceRequestClosedOverlay;
		CustomEntryField TxtComments;
		Button btnCloseRequest;
		Button btnCloseOverlay;

    // Another code base's constructor, on ServiceRequestViewModel and Strings, which exist nowhere; the page is made by the constructor in ServiceRequestPage.xaml.cs.
#if OTHER_CODEBASE_FORM
    public ServiceRequestPage()
		{
			InitializeComponent();

			// The field is only assigned inside InitializeComponent, so this line must come after
			// that call.
			pendingBottomButtonsLayout.IsVisible = false;

            ViewModel = new ServiceRequestViewModel();

			PopulateServiceRequestsStatusCountCollectionView();

			BindingContext = ViewModel;
			SRCollectionView.ItemsSource = ViewModel.SRLists;

			Title = Strings.ServiceRequestPageTitle;


			// Both controls start unchecked, so these assignments change nothing and raise no
			// CheckedChanged or Toggled event.
			CheckBoxCheck.IsChecked = false;
			MultiSelectionSwitch.IsToggled = false;
		}
#endif

		/// <summary>
		/// Builds the whole page in code on a four-row grid of 67, 80, star and 80 units. The three
		/// bottom button layouts share row 2 with the list and sit at its bottom edge.
		/// </summary>
		void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				{ "CustomSwitchOffStyle", CreateSwitchStyle(Colors.Gray) },
				{ "CustomSwitchOnStyle", CreateSwitchStyle(Colors.Red) }
			};

			this.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("LightBackground"), GetResourceColor("Gray900"));
			Title = "Service Request";

			var appBar = new CustomAppBar();
			appBar.SetBinding(CustomAppBar.TitleLableContentProperty, "TitleLableContent");
			appBar.SetBinding(CustomAppBar.IsIconVisibleProperty, "IsIconVisible");
			appBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, "IsActionButtonVisible");
			NavigationPage.SetTitleView(this, appBar);

			mainScreenGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition(new GridLength(67)),
					new RowDefinition(new GridLength(80)),
					new RowDefinition(),
					new RowDefinition(new GridLength(80))
				}
			};
			AbsoluteLayout.SetLayoutBounds(mainScreenGrid, new Rect(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(mainScreenGrid, AbsoluteLayoutFlags.All);

			// Priority legend
			var priorityLegend = new Grid
			{
				ColumnSpacing = 0,
				Padding = new Thickness(1),
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star)
				}
			};
			priorityLegend.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#EDEDED"), Color.FromArgb("#0F0F0F"));
			priorityLegend.Add(CreatePriorityLegendItem("low_priority.png", "Low-Priority", false), 0, 0);
			priorityLegend.Add(CreatePriorityLegendItem("medium_priority.png", "Medium-Priority", false), 1, 0);
			priorityLegend.Add(CreatePriorityLegendItem("high_priority.png", "Immediate/High-Priority", true), 2, 0);
			mainScreenGrid.Add(priorityLegend, 0, 0);

			// Status tabs
			SRCollectionView = new CollectionView
			{
				ItemsLayout = LinearItemsLayout.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemTemplate = new DataTemplate(CreateServiceRequestTabTemplate)
			};
			SRCollectionView.SelectionChanged += SRCollectionViewSelectionChanged;
			SRCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "SRLists");

			var statusCountLayout = new StackLayout
			{
				BackgroundColor = Colors.Transparent,
				Padding = new Thickness(5, 0, 0, 0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { SRCollectionView }
			};
			mainScreenGrid.Add(statusCountLayout, 0, 1);

			// Total count, filter reset and crew filter
			lblTotalCountValue = new Label { HorizontalOptions = LayoutOptions.Start };
			var zeroCountTrigger = new DataTrigger(typeof(Label)) { Value = "0" };
			zeroCountTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "0" });
			lblTotalCountValue.Triggers.Add(zeroCountTrigger);

			var totalCountLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = Colors.Transparent,
				Children =
				{
					new Label { Text = "Total count: ", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start },
					lblTotalCountValue
				}
			};

			imgFilterReset = new Image
			{
				Source = ImageSource.FromFile("filter_dark.png"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HeightRequest = 20,
				WidthRequest = 20,
				AutomationId = "imgFilterReset"
			};
			imgFilterReset.SetBinding(VisualElement.IsVisibleProperty, "ImgFilterReset");
			var discardTap = new TapGestureRecognizer();
			discardTap.Tapped += OnDiscardIconTapped;
			imgFilterReset.GestureRecognizers.Add(discardTap);

			showCrewOnlyCheckbox = new CheckBox { IsChecked = false, VerticalOptions = LayoutOptions.Center };
			showCrewOnlyCheckbox.CheckedChanged += showCrewOnlyCheckbox_CheckedChanged;
			showCrewOnlyCheckbox.CheckedChanged += IsAllServiceRequest_CheckedChanged;

			ShowCrewOnlyStackLayout = new StackLayout
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					showCrewOnlyCheckbox,
					new Label { Text = "Show Crew Members Only", VerticalOptions = LayoutOptions.Center }
				}
			};

			var countAndFilterLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0),
				Children = { totalCountLayout, imgFilterReset, ShowCrewOnlyStackLayout }
			};

			// Multi-selection, reload, sort and filter
			MultiSelectText = new Label
			{
				IsVisible = true,
				Text = "Multi-selection Mode",
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 5, 0)
			};

			MultiSelectionSwitch = new Switch
			{
				IsVisible = true,
				VerticalOptions = LayoutOptions.Center,
				ThumbColor = Colors.White,
				OnColor = Colors.Red,
				BackgroundColor = Colors.Transparent,
				HorizontalOptions = LayoutOptions.Start,
				Style = (Style)Resources["CustomSwitchOffStyle"]
			};
			MultiSelectionSwitch.Toggled += MultiSelect_Toggled;

			imgReloadRequests = new Image
			{
				Source = ImageSource.FromFile("map_refresh.png"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = true,
				HeightRequest = 20,
				WidthRequest = 20,
				AutomationId = "imgReloadRequests"
			};
			var reloadTap = new TapGestureRecognizer();
			reloadTap.Tapped += OnReloadRequestIconTapped;
			imgReloadRequests.GestureRecognizers.Add(reloadTap);

			var sortButton = new ImageButton
			{
				HeightRequest = 30,
				WidthRequest = 30,
				CornerRadius = 10,
				Aspect = Aspect.AspectFit,
				Padding = new Thickness(10),
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(5, 0)
			};
			sortButton.SetBinding(ImageButton.SourceProperty, "SortingImage");

			var filterButton = new ImageButton
			{
				Source = ImageSource.FromFile("srfilter.png"),
				HeightRequest = 40,
				WidthRequest = 40,
				CornerRadius = 10,
				Aspect = Aspect.AspectFit,
				Padding = new Thickness(10)
			};
			filterButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FFFFFF"), Color.FromArgb("#0D0D0D"));
			filterButton.Clicked += ImageButton_Clicked;

			var sortAndFilterLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = { sortButton, filterButton }
			};

			MultiSelectionStackLayout = new StackLayout
			{
				IsVisible = true,
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(10, 0),
				Children = { MultiSelectText, MultiSelectionSwitch, imgReloadRequests, sortAndFilterLayout }
			};

			// Search
			searchBar = new CustomSearchBar { IsVisible = true };
			searchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
			searchBar.TextChanged += SearchBar_TextChanged;
			searchBar.TextChanged += SearchTextbox_TextChanged;

			// Select all
			CheckBoxCheck = new CheckBox { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
			CheckBoxCheck.CheckedChanged += CheckBoxCheck_CheckedChanged;

			SelectAllStackLayout = new StackLayout
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0),
				Children =
				{
					CheckBoxCheck,
					new Label { Text = "Select All", HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }
				}
			};

			// Request list
			listViewFeatures = new CollectionView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				AutomationId = "listViewFeatures",
				EmptyView = "No Request Found.",
				GroupHeaderTemplate = new DataTemplate(CreateGroupHeaderTemplate),
				ItemTemplate = new DataTemplate(LoadDataTemplate),
				Footer = new BoxView { BackgroundColor = Colors.Transparent, Color = Colors.Transparent, HeightRequest = 100 }
			};
			listViewFeatures.SetBinding(GroupableItemsView.IsGroupedProperty, "GroupingEnable");

			OpenSRList = new StackLayout();

			OpenSRModule = new StackLayout
			{
				BackgroundColor = Colors.Transparent,
				IsVisible = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					countAndFilterLayout,
					MultiSelectionStackLayout,
					searchBar,
					SelectAllStackLayout,
					listViewFeatures,
					OpenSRList
				}
			};
			mainScreenGrid.Add(OpenSRModule, 0, 2);

			// Pending requests: reject / accept
			var rejectButton = CreateBottomButton("Reject", "rejected", "CommonButton1", new Thickness(20, 0, 0, 0));
			rejectButton.SetBinding(Button.CommandProperty, "RejectCommand");
			var acceptButton = CreateBottomButton("Accept", "Accepeted", "CommonButton2", new Thickness(0, 0, 20, 0));
			acceptButton.SetBinding(Button.CommandProperty, "AcceptCommand");
			pendingBottomButtonsLayout = CreateBottomButtonsLayout(rejectButton, acceptButton);
			mainScreenGrid.Add(pendingBottomButtonsLayout, 0, 2);

			// Assigned requests: rectify / un-assign / re-assign
			var rectifyButton = CreateBottomButton("Rectify", "Rectify", "CommonButton2", new Thickness(10, 0, 0, 0));
			rectifyButton.Clicked += RectifyRequest_clicked;
			var unassignButton = CreateBottomButton("Un-assign", "Unassign", "CommonButton2", new Thickness(0));
			unassignButton.SetBinding(Button.CommandProperty, "UnassignCommand");
			var reassignButton = CreateBottomButton("Re-assign", "Reassign", "CommonButton2", new Thickness(0, 0, 10, 0));
			reassignButton.SetBinding(Button.CommandProperty, "ReassignCommand");
			assignedBottomButtonsLayout = CreateBottomButtonsLayout(rectifyButton, unassignButton, reassignButton);
			mainScreenGrid.Add(assignedBottomButtonsLayout, 0, 2);

			// Rejected requests: re-assign
			var rejectedReassignButton = CreateBottomButton("Re-assign", "ReassignCommand", "CommonButton2", new Thickness(20, 0, 20, 0));
			rejectedReassignButton.SetBinding(Button.CommandProperty, "ReassignCommand");
			rejectedBottomButtonsLayout = CreateBottomButtonsLayout(rejectedReassignButton);
			mainScreenGrid.Add(rejectedBottomButtonsLayout, 0, 2);

			// Busy indicator
			var activityLoader = new ActivityLoader
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
			activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			mainScreenGrid.Add(activityLoader, 0, 0);
			Grid.SetRowSpan(activityLoader, 4);

			// Close-requests overlay
			TxtComments = new CustomEntryField
			{
				Placeholder = "Comments",
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = 250,
				AutomationId = "TxtComments"
			};
			TxtComments.SetAppThemeColor(CustomEntryField.EntryFontColorProperty, Colors.Black, Colors.White);

			btnCloseRequest = new Button
			{
				Text = "Close all selected",
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				AutomationId = "btnCloseRequest",
				BackgroundColor = GetResourceColor("Black"),
				TextColor = GetResourceColor("White")
			};
			btnCloseRequest.Clicked += On_btnCloseRequest;

			btnCloseOverlay = new Button
			{
				Text = "Cancel selection",
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Start,
				AutomationId = "btnCloseOverlay",
				BackgroundColor = GetResourceColor("Black"),
				TextColor = GetResourceColor("White")
			};
			btnCloseOverlay.Clicked += On_btnCloseOverlay;

			var overlayPanel = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HeightRequest = 170,
				WidthRequest = 300,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 70, 0, 0),
				Children =
				{
					new Label
					{
						BackgroundColor = Colors.Black,
						FontSize = 18,
						TextColor = Colors.White,
						HorizontalOptions = LayoutOptions.Fill,
						Text = "Action",
						HorizontalTextAlignment = TextAlignment.Center
					},
					new Label
					{
						FontSize = 16,
						TextColor = Colors.Black,
						HorizontalOptions = LayoutOptions.Center,
						Text = "Enter Comment *",
						FontAttributes = FontAttributes.Bold
					},
					TxtComments,
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.Center,
						Spacing = 10,
						Padding = new Thickness(0, 10),
						Children = { btnCloseRequest, btnCloseOverlay }
					}
				}
			};
			overlayPanel.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResourceColor("LightBackground"), GetResourceColor("Gray900"));

			ServiceRequestClosedOverlay = new ContentView
			{
				IsVisible = false,
				BackgroundColor = Color.FromArgb("#C0808080"),
				Padding = new Thickness(10, 10),
				Content = overlayPanel
			};
			AbsoluteLayout.SetLayoutBounds(ServiceRequestClosedOverlay, new Rect(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(ServiceRequestClosedOverlay, AbsoluteLayoutFlags.All);

			Content = new AbsoluteLayout
			{
				Children = { mainScreenGrid, ServiceRequestClosedOverlay }
			};
		}

		static Style CreateSwitchStyle(Color onColor)
		{
			var style = new Style(typeof(Switch));
			style.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = onColor });
			style.Setters.Add(new Setter { Property = Switch.ThumbColorProperty, Value = Colors.White });
			return style;
		}

		static Color GetResourceColor(string key)
		{
			// Returns null when no application is running, the key is missing, or the resource is
			// not a Color.
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is Color color)
				return color;
			return null;
		}

		static StackLayout CreatePriorityLegendItem(string imageFile, string text, bool centerText)
		{
			var label = new Label { Text = text, FontSize = 12, HorizontalOptions = LayoutOptions.Center };
			if (centerText)
				label.HorizontalTextAlignment = TextAlignment.Center;

			return new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(5, 0),
				Children =
				{
					new Image
					{
						Source = ImageSource.FromFile(imageFile),
						HeightRequest = 30,
						WidthRequest = 30,
						HorizontalOptions = LayoutOptions.Center,
						Margin = new Thickness(0, 0, 5, 0)
					},
					label
				}
			};
		}

		static Button CreateBottomButton(string text, string automationId, string styleKey, Thickness margin)
		{
			var button = new Button
			{
				Text = text,
				AutomationId = automationId,
				CornerRadius = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = margin
			};
			// A dynamic resource keeps the button's style in step with later changes to that
			// resource.
			button.SetDynamicResource(VisualElement.StyleProperty, styleKey);
			return button;
		}

		static VerticalStackLayout CreateBottomButtonsLayout(params Button[] buttons)
		{
			var buttonsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 20,
				RowDefinitions = { new RowDefinition(new GridLength(60)) }
			};
			// Adds one equal star column per button. With two buttons and 20 units of spacing,
			// each button gets half of the remaining width.
			for (int i = 0; i < buttons.Length; i++)
			{
				buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
				buttonsGrid.Add(buttons[i], i, 0);
			}

			// Starts hidden, so the caller decides which button row to show.
			var layout = new VerticalStackLayout
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Children = { buttonsGrid }
			};
			layout.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
			return layout;
		}
	}
