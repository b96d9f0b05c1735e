/*
 * Builds one row of the expression list each time the CollectionView needs one, so every item gets
 * its own fresh set of controls. The row's label binds to the row's item, while the pickers take
 * their item lists from the page's own binding context. Only the expression label and the
 * expression and status pickers start visible; every value input is created hidden. All events go
 * to handlers shared by every row, so each handler sees one row only through its sender.
 */
using FieldSeeker.Controls;
using Microsoft.Maui.Controls.Internals;

namespace FieldSeeker.Views.Search;

public partial class AddSetExpressionPage
{
    /// <summary>
    /// One expression row: the named controls the handlers and the view model look up with FindByName,
    /// their lists bound to the page's view model and their events sent to the page's handlers.
    /// </summary>
    private object LoadExpressionItemTemplate()
    {
        var row = new StackLayout { Margin = new Thickness(0, 5), Padding = new Thickness(5), Spacing = 10 };
        // A new NameScope for each row lets every row register the same names without a clash, and
        // it makes FindByName on a row return that row's controls.
        var names = new NameScope();
        NameScope.SetNameScope(row, names);
        // Registers the name in the row's scope even when the parent is a nested layout (as for
        // TimeValue inside lastTime), so the row can still find the view by name.
        T Named<T>(string name, T view, Layout parent) where T : View
        {
            ((INameScope)names).RegisterName(name, view);
            parent.Children.Add(view);
            return view;
        }
        CustomPicker Picker(string name, string placeholder, string items, Layout parent)
        {
            var picker = Named(name, new CustomPicker { Placeholder = placeholder }, parent);
            // With the page as the source, the path "BindingContext.StatusPickerItems" reads the
            // page's view model instead of the row's item, so every row shows the same list.
            picker.SetBinding(CustomPicker.ItemsProperty, new Binding("BindingContext." + items, source: this));
            picker.ShowDropDown += ExpressionPicker_ShowDropDown;
            picker.HideDropDown += ExpressionPicker_HideDropDown;
            return picker;
        }

        var expression = new Label();
        expression.SetBinding(Label.TextProperty, "ExpressionValue");
        row.Children.Add(expression);
        Picker("ExpressionPicker", "Select Expression", "ExpressionPickerItems", row).SelectionChanged += OnExpression_SelectionChanged;
        Picker("StatusPicker", "Select Status", "StatusPickerItems", row).SelectionChanged += OnStatus_SelectionChanged;
        var unique = Named("uniqueValueController", new BoolValueControl { LeftBtnText = "Value", RightBtnText = "Unique", LabelText = "Type", IsVisible = false }, row);
        unique.EventClicked += uniqueValue_EventClicked;
        var day = Picker("DayPicker", "Select Value", "UniqueValuePicker", row);
        day.IsVisible = false;
        day.SelectionChanged += OnUniquePicker_SelectionChanged;
        Named("StringValueEntry", new CustomEntryField { Placeholder = "Enter Value", IsVisible = false }, row).TextChanged += valueEntry_Changed;
        Named("IntValueEntry", new CustomEntryField { Placeholder = "Enter Value", IsVisible = false, KeyboardType = Keyboard.Numeric }, row).TextChanged += valueEntry_Changed;
        var single = Named("singleCalender", new Calender { IsVisible = false }, row);
        single.ShowDropDown += SingleCalender_ShowDropDown;
        single.HideDropDown += SingleCalender_HideDropDown;
        single.SelectionChanged += Calender_SelectionChanged;
        // Three columns: the from calendar in column 0, "And" in column 1 and the to calendar in
        // column 2.
        var dates = Named("doubleCalender", new Grid { ColumnDefinitions = new ColumnDefinitionCollection(new(GridLength.Star), new(GridLength.Auto), new(GridLength.Star)), IsVisible = false }, row);
        var from = new Calender();
        var to = new Calender();
        Grid.SetColumn(to, 2);
        from.SelectionChanged += Calender_SelectionChanged;
        // The two ends report to different selection handlers so each end is stored apart, but
        // both share the double-calendar dropdown handlers.
        to.SelectionChanged += Calender_SelectionChanged1;
        foreach (var calender in new[] { from, to })
        {
            calender.ShowDropDown += DoubleCalender_ShowDropDown;
            calender.HideDropDown += DoubleCalender_HideDropDown;
        }
        dates.Children.Add(from);
        dates.Add(new Label { Text = "And", Margin = new Thickness(15) }, 1);
        dates.Children.Add(to);
        // Only the container is named; the two entries inside are reached through their
        // TextChanged handlers, not FindByName.
        var numbers = Named("doubleIntValueEntry", new StackLayout { Orientation = StackOrientation.Horizontal, IsVisible = false }, row);
        var fromValue = new CustomEntryField { Placeholder = "Enter Value", HorizontalOptions = LayoutOptions.FillAndExpand };
        var toValue = new CustomEntryField { Placeholder = "Enter Value", HorizontalOptions = LayoutOptions.FillAndExpand };
        fromValue.TextChanged += valueEntry_Changed;
        toValue.TextChanged += valueEntry_Changed1;
        numbers.Children.Add(fromValue);
        numbers.Children.Add(new Label { Text = "And", Margin = new Thickness(15) });
        numbers.Children.Add(toValue);
        var last = Named("lastTime", new StackLayout { Orientation = StackOrientation.Horizontal, IsVisible = false }, row);
        var amount = new CustomEntryField { Placeholder = "Enter Value", WidthRequest = 200 };
        amount.TextChanged += Selected_TimeChange;
        last.Children.Add(amount);
        var time = Picker("TimeValue", "Select Time", "TimeValuePicker", last);
        // Picker attached the generic dropdown handlers, so they must be removed after it returns,
        // or this picker would raise both the generic and the LastExpression pair.
        time.ShowDropDown -= ExpressionPicker_ShowDropDown;
        time.HideDropDown -= ExpressionPicker_HideDropDown;
        time.ShowDropDown += LastExpressionPicker_ShowDropDown;
        time.HideDropDown += LastExpressionPicker_HideDropDown;
        time.SelectionChanged += OnTimeValuePicker_SelectionChanged;
        return row;
    }
}
