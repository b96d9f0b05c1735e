/*
 * Builds the page's views in code: a title bar with a hidden add button, a themed list inside a
 * grid, a "No Content Found." overlay triggered by the list's item count, and a loader bound to
 * IsBusy, each registered by name.
 */
#nullable enable

using FieldSeeker.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.RecordActvity;

[XamlFilePath("Views/RecordActvity/RecordActivityForm.xaml")]
public partial class RecordActivityForm : ContentPage
{
    private Button AddSampleTreatment;
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid ListViewGrid;
    private StackLayout MainFormStackLayout, NoContentStackLayout;
    private ListView RecordActivityListView;
    /// <summary>
    /// The bind methods hide this overlay once their list has items.
    /// </summary>
    private ContentView NoContentOverLay;
    private Label NoContentLabel;
    private ActivityLoader loader;

    /// <summary>
    /// Later children draw on top, so the loader covers the list and empty-list overlay.
    /// </summary>
    private void InitializeComponent()
    {
        AddSampleTreatment = new Button();
        mainAbsoluteLayout = new AbsoluteLayout();
        ListViewGrid = new Grid();
        MainFormStackLayout = new StackLayout();
        RecordActivityListView = new ListView();
        NoContentOverLay = new ContentView();
        NoContentStackLayout = new StackLayout();
        NoContentLabel = new Label();
        loader = new ActivityLoader();

        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        void Register(string name, Element element)
        {
            nameScope.RegisterName(name, element);
            element.StyleId ??= name;
        }

        Register("AddSampleTreatment", AddSampleTreatment);
        Register("mainAbsoluteLayout", mainAbsoluteLayout);
        Register("ListViewGrid", ListViewGrid);
        Register("MainFormStackLayout", MainFormStackLayout);
        Register("RecordActivityListView", RecordActivityListView);
        Register("NoContentOverLay", NoContentOverLay);
        Register("NoContentStackLayout", NoContentStackLayout);
        Register("NoContentLabel", NoContentLabel);
        Register("loader", loader);

        object? FindResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];

        HideSoftInputOnTapped = true;
        this.SetAppTheme(BackgroundColorProperty, FindResource("LightBackground"), FindResource("Gray900"));

        var titleSpan = new Span
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            TextColor = Colors.White,
            FontAttributes = FontAttributes.Bold,
        };
        titleSpan.SetBinding(Span.TextProperty, "TitleLableContent");

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            TextColor = Colors.White,
            Padding = new Thickness(15d, 0d, 0d, 0d),
            FormattedText = new FormattedString { Spans = { titleSpan } },
        };
        Grid.SetColumn(titleLabel, 1);

        AddSampleTreatment.HeightRequest = 30d;
        AddSampleTreatment.ImageSource = ImageSource.FromFile("add_sample_treat.png");
        AddSampleTreatment.BackgroundColor = Colors.Transparent;
        AddSampleTreatment.BorderColor = Colors.Transparent;
        Grid.SetColumn(AddSampleTreatment, 2);
        AddSampleTreatment.FontAttributes = FontAttributes.Bold;
        AddSampleTreatment.FontSize = 18d;
        AddSampleTreatment.Clicked += OnAddClicked;
        AddSampleTreatment.IsVisible = false;

        var titleGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };
        titleGrid.Children.Add(titleLabel);
        titleGrid.Children.Add(AddSampleTreatment);
        NavigationPage.SetTitleView(this, titleGrid);

        var contentStackLayout = new StackLayout
        {
            Margin = new Thickness(0d, 0d, 0d, 0d),
        };
        contentStackLayout.SetAppTheme(BackgroundColorProperty, FindResource("LightBackground"), FindResource("Primary"));
        AbsoluteLayout.SetLayoutBounds(contentStackLayout, new Rect(1d, 1d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(contentStackLayout, AbsoluteLayoutFlags.All);

        ListViewGrid.VerticalOptions = LayoutOptions.FillAndExpand;
        ListViewGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

        Grid.SetRow(MainFormStackLayout, 1);
        MainFormStackLayout.Spacing = 3d;
        MainFormStackLayout.Orientation = StackOrientation.Vertical;
        MainFormStackLayout.Padding = new Thickness(16d);

        RecordActivityListView.AutomationId = "RecordActivityListView";
        RecordActivityListView.HasUnevenRows = true;
        RecordActivityListView.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);
        RecordActivityListView.Footer = "";
        RecordActivityListView.ItemSelected += OnItemSelected;
        RecordActivityListView.ItemTemplate = CreateActivityListItemTemplate();

        MainFormStackLayout.Children.Add(RecordActivityListView);
        ListViewGrid.Children.Add(MainFormStackLayout);
        contentStackLayout.Children.Add(ListViewGrid);
        mainAbsoluteLayout.Children.Add(contentStackLayout);

        AbsoluteLayout.SetLayoutBounds(NoContentOverLay, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(NoContentOverLay, AbsoluteLayoutFlags.All);
        NoContentOverLay.BackgroundColor = new Color(1f, 1f, 1f, 1f);
        NoContentOverLay.Padding = new Thickness(10d, 0d);

        var noContentTrigger = new DataTrigger(typeof(ContentView))
        {
            Binding = new Binding("ItemsSource.Count", source: RecordActivityListView),
            Value = "0",
            Setters =
            {
                new Setter { Property = IsVisibleProperty, Value = true },
            },
        };
        NoContentOverLay.Triggers.Add(noContentTrigger);

        NoContentStackLayout.VerticalOptions = LayoutOptions.Center;

        NoContentLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
        NoContentLabel.HorizontalOptions = LayoutOptions.Center;
        NoContentLabel.TextColor = Colors.Black;
        NoContentLabel.Text = "No Content Found.";

        NoContentStackLayout.Children.Add(NoContentLabel);
        NoContentOverLay.Content = NoContentStackLayout;
        mainAbsoluteLayout.Children.Add(NoContentOverLay);

        AbsoluteLayout.SetLayoutBounds(loader, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(loader, AbsoluteLayoutFlags.All);
        loader.HorizontalOptions = LayoutOptions.FillAndExpand;
        loader.SetBinding(IsVisibleProperty, "IsBusy");
        loader.SetBinding(ActivityLoader.LoaderTextProperty, "LoaderLabelText");
        loader.VerticalOptions = LayoutOptions.FillAndExpand;
        mainAbsoluteLayout.Children.Add(loader);

        Content = mainAbsoluteLayout;
    }
}
