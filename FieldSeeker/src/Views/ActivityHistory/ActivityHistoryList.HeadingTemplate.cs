/*
 * Builds the group-heading template for the activity history list: a bold label bound to each
 * group's Key, black in light theme and white in dark, with colors resolved from page then
 * application resources.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList
{
    DataTemplate CreateHeadingTemplate()
    {
        return new DataTemplate(() =>
        {
            var layout = new StackLayout();
            NameScope.SetNameScope(layout, new NameScope());

            var heading = new Label();
            heading.SetBinding(Label.TextProperty, "Key");
            heading.SetAppThemeColor(Label.TextColorProperty, FindColor("Black"), FindColor("White"));
            heading.FontAttributes = FontAttributes.Bold;

            layout.Children.Add(heading);
            return layout;
        });
    }

    Color FindColor(string key)
    {
        // Page resources win over application ones; a missing key or a non-Color value returns
        // null.
        if (Resources.TryGetValue(key, out var value))
            return value as Color;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Color;
        return null;
    }
}
