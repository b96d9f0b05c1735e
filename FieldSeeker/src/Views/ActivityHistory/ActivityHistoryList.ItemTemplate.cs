/*
 * Builds one history row in code: a vertical stack of labels bound to the row's item, a "+"
 * button, and a hidden grid below them. The stack gets its own name scope, so every row created
 * from the template holds its own element named "SubListView" without clashing with other rows.
 */
using FieldSeeker.Helpers;
using Microsoft.Maui.Controls.Internals;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList
{
    /// <summary>
    /// One history row: title, date, activity and technician, the "+" button that opens the
    /// species grid (SubListView) under the row, and that grid.
    /// </summary>
    object LoadItemTemplate()
    {
        var layout = new VerticalStackLayout { Padding = new Thickness(5), Spacing = 2 };
        var nameScope = new NameScope();
        NameScope.SetNameScope(layout, nameScope);

        var title = new Label { FontAttributes = FontAttributes.Bold };
        title.SetBinding(Label.TextProperty, nameof(FeatureAttributesHelper.Title));
        var date = new Label();
        date.SetBinding(Label.TextProperty, nameof(FeatureAttributesHelper.StartDateTime));
        var activity = new Label();
        // Joins two properties with a space, so TitleActivity "Inspection" and TitleValue "3" show
        // as "Inspection 3".
        activity.SetBinding(Label.TextProperty, new MultiBinding { StringFormat = "{0} {1}", Bindings = { new Binding(nameof(FeatureAttributesHelper.TitleActivity)), new Binding(nameof(FeatureAttributesHelper.TitleValue)) } });
        var technician = new Label();
        technician.SetBinding(Label.TextProperty, nameof(FeatureAttributesHelper.Technician));

        var addButton = new Button { Text = "+", HorizontalOptions = LayoutOptions.End };
        // The button is hidden for items whose PlusButtonVisible is false.
        addButton.SetBinding(VisualElement.IsVisibleProperty, nameof(FeatureAttributesHelper.PlusButtonVisible));
        addButton.Clicked += OnAddClicked;

        // Starts hidden, and is registered by name so code can find it in this row's scope.
        var subListView = new Grid { IsVisible = false };
        ((INameScope)nameScope).RegisterName("SubListView", subListView);

        layout.Children.Add(title);
        layout.Children.Add(date);
        layout.Children.Add(activity);
        layout.Children.Add(technician);
        layout.Children.Add(addButton);
        // Added last, so the grid sits under the button.
        layout.Children.Add(subListView);
        return layout;
    }
}
