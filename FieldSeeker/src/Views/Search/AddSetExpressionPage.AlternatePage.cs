using FieldSeeker.ViewModels.Search;
using FieldSeeker.Controls;
using FieldSeeker.Popup;
using FieldSeeker.ValidationBehavior;
using AppPopUp=FieldSeeker.Popup.MyPopup;
using Mopups.Services;

namespace FieldSeeker.Views.Search;

public partial class AddSetExpressionPage : ContentPage
{
    /// <summary>
    /// Set true only when ExpressionPicker or TimeValue opens its drop-down, and false when any
    /// other picker wired to these handlers opens. A selection opens the popup only while it is
    /// true.
    /// </summary>
    bool _expandExpressionPopup;
    public AddSetExpressionPage()
    {
        InitializeComponent();

        // The title follows FormLabel on whatever BindingContext the ExpressionText element has.
        this.SetBinding(TitleProperty, new Binding("BindingContext.FormLabel", source: ExpressionText));
    }

    /// <summary>
    /// Each use of the template builds a fresh set of controls with their own event subscriptions,
    /// and those subscriptions are never removed here.
    /// </summary>
    private DataTemplate CreateExpressionTemplate()
    {
        return new DataTemplate(() =>
        {
            // Paths starting with "BindingContext." resolve through this named element to the page
            // view model. Bare paths like "ExpressionValue" resolve against the item the template
            // renders.
            var dataSource = this.FindByName("AddSetExpressionData");

            var container = new StackLayout
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(5),
                Spacing = 10
            };
            // Light theme and dark theme backgrounds are resolved once, when the template is
            // built.
            container.SetAppThemeColor(VisualElement.BackgroundColorProperty, ResourceColor("LightBackground"), ResourceColor("DarkBackground"));

            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            var expressionText = new Label { HorizontalOptions = LayoutOptions.Start };
            expressionText.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.ExpressionTextVisible", source: dataSource));
            expressionText.SetBinding(Label.TextProperty, "ExpressionValue");
            header.Children.Add(expressionText);

            var deleteImage = new Image
            {
                Source = ImageSource.FromFile("delete_button.png"),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            deleteImage.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowDeleteButton");
            var deleteTap = new TapGestureRecognizer { AutomationId = "DeleteSetCommandID" };
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteSetCommand", source: dataSource));
            // "." passes the rendered item itself, so the delete command knows which condition to
            // remove.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            deleteImage.GestureRecognizers.Add(deleteTap);
            header.Children.Add(deleteImage);
            container.Children.Add(header);

            var expressionPicker = CreatePicker("Select Expression", "ExpressionPickerID", "BindingContext.ExpressionPickerItems", dataSource);
            expressionPicker.SetBinding(CustomPicker.SelectedItemProperty, new Binding("BindingContext.ExpressionSelectedItems", source: dataSource));
            expressionPicker.SetBinding(CustomPicker.SelectedIndexProperty, new Binding("BindingContext.ExpressionSelectedIndex", source: dataSource));
            expressionPicker.ShowDropDown += ExpressionPicker_ShowDropDown;
            expressionPicker.HideDropDown += ExpressionPicker_HideDropDown;
            expressionPicker.SelectionChanged += OnExpression_SelectionChanged;
            container.Children.Add(expressionPicker);

            var statusPicker = CreatePicker("Select Status", "StatusPickerID", "BindingContext.StatusPickerItems", dataSource);
            statusPicker.SetBinding(CustomPicker.SelectedIndexProperty, new Binding("BindingContext.StatusSelectedIndex", source: dataSource));
            statusPicker.ShowDropDown += ExpressionPicker_ShowDropDown;
            statusPicker.HideDropDown += ExpressionPicker_HideDropDown;
            statusPicker.SelectionChanged += OnStatus_SelectionChanged;
            container.Children.Add(statusPicker);

            var uniqueValueControl = new BoolValueControl
            {
                AutomationId = "uniqueValueControllerID",
                LeftBtnText = "Value",
                RightBtnText = "Unique"
            };
            uniqueValueControl.SetBinding(BoolValueControl.IsToggledProperty, new Binding("BindingContext.IsToggled", source: dataSource));
            uniqueValueControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.UniqueValueControllerVisible", source: dataSource));
            uniqueValueControl.EventClicked += uniqueValue_EventClicked;
            uniqueValueControl.SetValue(BoolValueControl.LabelTextProperty, "Type");
            uniqueValueControl.SetValue(BoolValueControl.ShowBoolTextOnOptionProperty, false);
            container.Children.Add(uniqueValueControl);

            var dayPicker = CreatePicker("Select Value", "DayPickerID", "BindingContext.UniqueValuePicker", dataSource);
            dayPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.DayPickerVisible", source: dataSource));
            dayPicker.ShowDropDown += ExpressionPicker_ShowDropDown;
            dayPicker.HideDropDown += ExpressionPicker_HideDropDown;
            dayPicker.SelectionChanged += OnUniquePicker_SelectionChanged;
            container.Children.Add(dayPicker);

            var stringEntry = new CustomEntryField { AutomationId = "StringValueEntryID", Placeholder = "Enter Value" };
            stringEntry.SetValue(CustomEntryField.EntryFontSizeProperty, 14f);
            stringEntry.SetValue(CustomEntryField.LabelFontsizeProperty, 14f);
            stringEntry.TextChanged += valueEntry_Changed;
            stringEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.StringEntryVisible", source: dataSource));
            container.Children.Add(stringEntry);

            var intEntry = new CustomEntryField { AutomationId = "IntValueEntryID", Placeholder = "Enter Value" };
            intEntry.TextChanged += valueEntry_Changed;
            intEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IntEntryVisible", source: dataSource));
            ((List<Behavior<Entry>>)intEntry.GetValue(CustomEntryField.BehaviorsProperty)).Add(new NumberValidationBehavior());
            container.Children.Add(intEntry);

            var singleDatePicker = new Calender
            {
                AutomationId = "singleCalenderID",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            singleDatePicker.ShowDropDown += SingleCalender_ShowDropDown;
            singleDatePicker.HideDropDown += SingleCalender_HideDropDown;
            singleDatePicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SingleDatePickerVisible", source: dataSource));
            singleDatePicker.SelectionChanged += Calender_SelectionChanged;
            container.Children.Add(singleDatePicker);

            // The two outer star columns are equal, so both calendars get the same width and the
            // "And" label takes only what it needs.
            var dateRangeGrid = new Grid
            {
                AutomationId = "doubleCalenderID",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            dateRangeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.GridDatePickerVisible", source: dataSource));

            var fromDatePicker = new Calender
            {
                AutomationId = "DoubleCalender_ShowDropDownID",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(fromDatePicker, 0);
            fromDatePicker.ShowDropDown += DoubleCalender_ShowDropDown;
            fromDatePicker.HideDropDown += DoubleCalender_HideDropDown;
            fromDatePicker.SelectionChanged += Calender_SelectionChanged;
            dateRangeGrid.Children.Add(fromDatePicker);

            var dateAndLabel = new Label
            {
                Text = "And",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(15)
            };
            Grid.SetColumn(dateAndLabel, 1);
            dateRangeGrid.Children.Add(dateAndLabel);

            var toDatePicker = new Calender
            {
                AutomationId = "DoubleCalender_ShowDropDownID2",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(toDatePicker, 2);
            toDatePicker.ShowDropDown += DoubleCalender_ShowDropDown;
            toDatePicker.HideDropDown += DoubleCalender_HideDropDown;
            toDatePicker.SelectionChanged += Calender_SelectionChanged1;
            dateRangeGrid.Children.Add(toDatePicker);
            container.Children.Add(dateRangeGrid);

            var intRangeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            intRangeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.StackDoubleIntValueEntry", source: dataSource));

            var fromIntEntry = new CustomEntryField
            {
                AutomationId = "AddSetExpressionDataID",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Value"
            };
            fromIntEntry.TextChanged += valueEntry_Changed;
            intRangeStack.Children.Add(fromIntEntry);

            intRangeStack.Children.Add(new Label
            {
                Text = "And",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(15)
            });

            var toIntEntry = new CustomEntryField
            {
                AutomationId = "valueEntry_Changed1ID",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Value"
            };
            // The upper bound uses its own handler, which always reports through
            // ValueEntry1Listener.
            toIntEntry.TextChanged += valueEntry_Changed1;
            intRangeStack.Children.Add(toIntEntry);
            container.Children.Add(intRangeStack);

            var lastTimeStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            lastTimeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.StackLastTimeValueEntry", source: dataSource));

            var timeAmountEntry = new CustomEntryField
            {
                AutomationId = "Selected_TimeChangeID",
                Placeholder = "Enter Value",
                WidthRequest = 200,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Start
            };
            timeAmountEntry.TextChanged += Selected_TimeChange;
            lastTimeStack.Children.Add(timeAmountEntry);

            var timeValuePicker = CreatePicker("Select Time", "TimeValueID", "BindingContext.TimeValuePicker", dataSource);
            timeValuePicker.WidthRequest = 200;
            timeValuePicker.ShowDropDown += LastExpressionPicker_ShowDropDown;
            timeValuePicker.HideDropDown += LastExpressionPicker_HideDropDown;
            timeValuePicker.SelectionChanged += OnTimeValuePicker_SelectionChanged;
            lastTimeStack.Children.Add(timeValuePicker);
            container.Children.Add(lastTimeStack);

            return container;
        });
    }

    /// <summary>
    /// Every picker binds its items through dataSource, so the item lists come from the page view
    /// model, not the row item.
    /// </summary>
    private CustomPicker CreatePicker(string placeholder, string automationId, string itemsPath, object dataSource)
    {
        var picker = new CustomPicker { AutomationId = automationId };
        picker.SetValue(CustomPicker.PlaceholderProperty, placeholder);
        picker.SetValue(CustomPicker.LabelFontsizeProperty, 12f);
        picker.SetValue(CustomPicker.EntryFontSizeProperty, 14f);
        picker.SetBinding(CustomPicker.ItemsProperty, new Binding(itemsPath, source: dataSource));
        picker.LabelFontColor = ResourceColor("SecondaryGrey");
        picker.SetAppThemeColor(CustomPicker.FontColorProperty, ResourceColor("PrimaryBlack"), ResourceColor("PrimaryWhite"));
        return picker;
    }

    private Color ResourceColor(string key)
    {
        // Page resources take precedence over application resources. The result is null when the
        // key is missing or the value is not a Color.
        if (Resources.TryGetValue(key, out var value) || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            return value as Color;
        }
        return null;
    }

    private void ExpressionPicker_ShowDropDown(object sender, object e)
    {
        if (sender is CustomPicker picker) 
        {
            // This handler is shared by the expression, status and day pickers. Opening any picker
            // other than ExpressionPicker clears the flag, so a later selection opens the popup
            // only if ExpressionPicker was the last drop-down opened.
            if(picker != ExpressionPicker)
            {
                _expandExpressionPopup = false;
                // new TimeSpan(200000) is 200,000 ticks of 100 ns, so 20 ms. The wait lets the
                // opening drop-down settle before the first child of Layout is removed.
                this.Dispatcher.DispatchDelayed(new TimeSpan(200000), () =>
                {
                    // Layout is checked again because it may have changed during the 20 ms delay.
                    if(Layout != null && Layout.Count() > 0 && Layout.ElementAt(0) is View contentView)
                    {
                        // Input is re-enabled on the child before it is detached.
                        contentView.InputTransparent = false;
                        Layout.Remove(Layout.ElementAt(0));
                    }
                });
                
            }
            else
            {
                _expandExpressionPopup = true;
            }
        } 
    }

    private void ExpressionPicker_HideDropDown(object sender, object e) 
    {
        if (sender is CustomPicker picker) 
        {
            

        }
    }

    private void OnExpression_SelectionChanged(object sender, object e)
    {
        if(sender is CustomPicker picker )
        {
            if (_expandExpressionPopup)
            {
                // After the same 20 ms delay, the popup is loaded before SelectExpression runs.
                // The page BindingContext must be an AddSetExpressionViewModel, or the cast
                // throws.
                this.Dispatcher.DispatchDelayed(new TimeSpan(200000), () =>
                {
                    LoadPopup(picker.SelectedIndex);
                    var bindingContext = (AddSetExpressionViewModel)BindingContext;
                    bindingContext.SelectExpression(e);
                });
            }

        }
    }

    private void LoadPopup(int index)
    {
        // The popup is built from the page BindingContext, so nothing is shown without one.
        if (BindingContext == null) return;
        


        // Layout must hold at least one child here, because ElementAt throws on an empty sequence.
        // That first child is made hit-testable again and removed before the popup is pushed.
        var ch = Layout.ElementAt(0);
        if (Layout.IndexOf(ch) >= 0 && ch is View child) 
        {
            child.InputTransparent = false;
            Layout.Remove(child);
        }

        AppPopUp popup = new (BindingContext, index);
        popup.CloseEvent += closePopup;
        // The popup is wrapped in a BackPopup. A tap on the backdrop and the popup's own close
        // event both end in closePopup.
        var back = new BackPopup(popup);
        back.TapEvent += closePopup;
        _ = MopupService.Instance.PushAsync(back);
    }

    private void BackButton_Clicked()
    {
        // With a null sender no handlers are detached; only the top popup is popped.
        closePopup(null, EventArgs.Empty);
    }

    private void closePopup(object sender, EventArgs e)
    {
        // Handlers are detached only when the sender is the BackPopup. Every path pops exactly one
        // page from the Mopup stack.
        if (sender != null && sender is BackPopup popup)
        {
            popup.TapEvent -= closePopup;
            // This expects the MyPopup to be the first child of the BackPopup. Any other layout
            // leaves its CloseEvent subscribed.
            if (popup.Children.ElementAt(0) is MyPopup mypopup)
            {
                mypopup.CloseEvent -= closePopup;
            }
        }
        
        _ = MopupService.Instance.PopAsync();
    }

    private void ExpandStatisticPopup()
    {
        if(BindingContext != null)
        {
            var child = Layout.ElementAt(0);
            if(Layout.IndexOf(child) >= 0)
            {
                Layout.Remove(child);
            }
      
            // This popup is pushed without a BackPopup, so only its CloseEvent closes it.
            AppPopUp popup = new (BindingContext, ExpressionPicker.SelectedIndex);
            popup.CloseEvent += closePopup;
            _ = MopupService.Instance.PushAsync(popup);
        }   
    }

    private void uniqueValue_EventClicked(object sender, object e)
    {
        var bindingContext = (AddSetExpressionViewModel)BindingContext;
        // e must be non-null. Any text other than "true" or "false" (case-insensitive) selects the
        // value mode, the false case.
        bindingContext.UniqueValueSelection(bool.TryParse(e.ToString(), out bool _result) ? _result : false);
    }

    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();

        if(Handler is not null)
        {
#if ANDROID
            if(Handler.PlatformView is Android.Views.View view)
            {
                // This runs each time a non-null handler is attached. The Android touch listener
                // is given the root Layout.
                view.SetOnTouchListener(ViewTouchListener.Instance.SetRootContentView(Layout));
            }
#endif
        }
    }
    private void valueEntry_Changed(object sender, object e)
    {
        if (sender is Entry entry)
        {
            // Only the named StringValueEntry and IntValueEntry elements are forwarded; any other
            // sender is ignored. IntValueEntry reports through ValueEntry1Listener, the same
            // listener as the upper bound of a range.
            if (entry == StringValueEntry)
            {
                var bindingContext = entry.BindingContext;
                // The entry's BindingContext must be the view model itself, not a list item, or
                // the change is dropped.
                if (bindingContext != null && bindingContext is AddSetExpressionViewModel viewModel)
                {
                    viewModel.ValueEntryListener(e.ToString());
                }
            }
            else if (entry == IntValueEntry)
            {
                var bindingContext = entry.BindingContext;
                if (bindingContext != null && bindingContext is AddSetExpressionViewModel viewModel)
                {
                    viewModel.ValueEntry1Listener(e.ToString());
                }
            }
        }
    }

    private void valueEntry_Changed1(object sender, object e)
    {
        if (sender is Entry entry)
        {
            var bindingContext = entry.BindingContext;
            if (bindingContext != null && bindingContext is AddSetExpressionViewModel viewModel)
            {
                viewModel.ValueEntry1Listener(e.ToString());
            }
        }
    }

    private void SingleCalender_ShowDropDown(object sender, object e)
    {
        if (sender is Calender calender) 
        {
            // Opening any calendar other than singleCalender closes singleCalender, so only one
            // stays expanded.
            if(calender != singleCalender)
            {
                singleCalender.HideCalender();
            }
        }   
    }

    private void SingleCalender_HideDropDown(object sender, object e)
    {
        if (sender is Calender calender) 
        {
            

        }
    }

    private void DoubleCalender_ShowDropDown(object sender, object e)
    {
        if (sender is Calender calender) 
        {
            // Opening any calendar other than doubleCalender closes doubleCalender.
            if(calender != doubleCalender)
            {
                doubleCalender.HideCalender();
            }
        }   
    }

    private void DoubleCalender_HideDropDown(object sender, object e)
    {
        if (sender is Calender calender) 
        {
            

        }
    }

    private void LastExpressionPicker_ShowDropDown(object sender, object e)
    {
        if (sender is CustomPicker picker) 
        {
            // This mirrors ExpressionPicker_ShowDropDown but is keyed on TimeValue. Only the
            // TimeValue picker arms the popup on selection.
            if(picker != TimeValue)
            {
                _expandExpressionPopup = false;
                this.Dispatcher.DispatchDelayed(new TimeSpan(200000), () =>
                {
                    if(Layout != null && Layout.Count() > 0 && Layout.ElementAt(0) is View contentView)
                    {
                        contentView.InputTransparent = false;
                        Layout.Remove(Layout.ElementAt(0));
                    }
                });
                
            }
            else
            {
                _expandExpressionPopup = true;
            }
        } 
    }

    private void LastExpressionPicker_HideDropDown(object sender, object e) 
    {
        if (sender is CustomPicker picker) 
        {
            

        }
    }

    private void OnTimeValuePicker_SelectionChanged(object sender, object e)
    {
        if(sender is CustomPicker picker )
        {
            if (_expandExpressionPopup)
            {
                // The popup is loaded before SelectTimeValue, in the same order as for
                // expressions.
                this.Dispatcher.DispatchDelayed(new TimeSpan(200000), () =>
                {
                    LoadPopup(picker.SelectedIndex);
                    var bindingContext = (AddSetExpressionViewModel)BindingContext;
                    bindingContext.SelectTimeValue(e);
                });
            }

        }
    }

    private void OnStatus_SelectionChanged(object sender, object e)
    {
        if(sender is CustomPicker picker )
        {
            
        }
    }

    private void OnUniquePicker_SelectionChanged(object sender, object e)
    {
        if(sender is CustomPicker picker )
        {
            
        }
    }

    private void Calender_SelectionChanged(object sender, object e)
    {
        if(sender is Calender picker )
        {

        }
    }

    private void Calender_SelectionChanged1(object sender, object e)
    {
        if(sender is Calender picker)
        {
            
        }
    }
    private void Selected_TimeChange(object sender, object e)
    {
        if(sender is Entry entry)
        {
            
        }
    }
}
