/*
 * Code-behind for a MAUI page where the user builds one or more query expressions (field,
 * operator, value) over previously fetched feature query results, and where the result is handed
 * back through the OnOk event. The constructors create an AddSetExpressionViewModel, make it the
 * BindingContext and point the AddSetExpressionData collection at its QueryModels. Each event
 * handler finds its sibling controls by name through the sender's Parent and writes the user's
 * choice into the QueryModel bound to that row, falling back to QueryModels[0] when there is no
 * binding context. The handlers then call the view model, which updates its field values and item
 * sources. The OK handler checks that every model has a value before raising OnOk with a Tuple of
 * the All/Any choice and the models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using System.Globalization;
using System.Text.Json;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;


namespace FieldSeeker.Views.Search;
public partial class AddSetExpressionPage : ContentPage
{
    #region Variables
    /// <summary>
    /// Set once by whichever constructor runs and also used as the BindingContext, which
    /// OnExpression_SelectionChanged casts back to this type.
    /// </summary>
    private AddSetExpressionViewModel addSetExpressionViewModel { get; set; }
    /// <summary>
    /// Holds the string form of the last All/Any control event argument and is passed as the first
    /// Tuple item on OK; it stays null until AllAnycontroller_EventClicked runs.
    /// </summary>
    public string booleanController;
    /// <summary>
    /// Last operator chosen in a status picker, defaulting to "is" when that picker has nothing
    /// selected.
    /// </summary>
    private String SelectedQuery = null;
    private String ExpressionValue = null;

    /// <summary>
    /// Decides whether uniqueValue_EventClicked asks the view model for a typed value field (true)
    /// or builds a list of existing values (false); it starts false.
    /// </summary>
    private bool _expressionUniqueValueSwitcher;
    public bool ExpressionUniqueValueSwitcher
    {
        get { return _expressionUniqueValueSwitcher; }
        set
        {
            _expressionUniqueValueSwitcher = value;
            OnPropertyChanged(nameof(ExpressionUniqueValueSwitcher));
        }
    }
    /// <summary>
    /// Static, so the selected field is shared by every instance of this page and overwritten by
    /// each expression picker change.
    /// </summary>
    public static FieldModel SelectedField = null;
    /// <summary>
    /// When null, OK validates and returns the view model's QueryModels; otherwise it validates and
    /// returns this model's QueryModelsCollection.
    /// </summary>
    private CustomSearchViewModel.CustomQueryModel CustomQueryModel;
    /// <summary>
    /// Subscribers receive a Tuple&lt;string, object&gt; as the sender argument, not the page.
    /// </summary>
    public event EventHandler<EventArgs> OnOk;
    /// <summary>
    /// Invoked before the page is popped, so handlers run while the page is still on the navigation
    /// stack.
    /// </summary>
    public EventHandler<EventArgs> HandlePopupCancelEvent;
    public Dictionary<string, FeatureQueryResult> FeatureQueryResult;
    /// <summary>
    /// Rebuilt from scratch every time the unique-value switch is turned off.
    /// </summary>
    private ObservableCollection<string> UniqueOrDomainValueList;
    private CustomPicker ExpressionPicker;

    #region Constructors

    /// <summary>
    /// The other constructors chain here so that XAML controls such as AddSetExpressionData exist
    /// before they are used.
    /// </summary>
    public AddSetExpressionPage()
    {
        InitializeComponent();
    }
    /// <summary>
    /// The collection view is handed to the view model before its ItemsSource is set to the view
    /// model's QueryModels.
    /// </summary>
    public AddSetExpressionPage(CustomSearchViewModel.CustomQueryModel model, Dictionary<string, FeatureQueryResult> QueryResult) : this()
    {
        // Set the BindingContext to the ViewModel and perform initialization
        BindingContext = addSetExpressionViewModel = new AddSetExpressionViewModel(model, QueryResult, AddSetExpressionData);
        addSetExpressionViewModel.TitleLableContent = "Add Expression";

        addSetExpressionViewModel.IsIconVisible = false;
        addSetExpressionViewModel.IsActionButtonVisible = false;

        AddSetExpressionData.ItemsSource = addSetExpressionViewModel.QueryModels;

    }
    /// <summary>
    /// Besides the normal setup, it creates a fresh detached instance of the item template for each
    /// item and replays the expression, status and unique-value handlers against its controls. That
    /// content has no binding context, so each handler falls back to QueryModels[0].
    /// </summary>
    public AddSetExpressionPage(bool shouldShowAddSetContentView, Dictionary<string, FeatureQueryResult> QueryResult, string Title) : this()
    {
        // base is needed because the Title parameter hides the page's Title property.
        base.Title = Title;
        // Set the BindingContext to the ViewModel and perform initialization
        BindingContext = addSetExpressionViewModel = new AddSetExpressionViewModel(shouldShowAddSetContentView, QueryResult, Title, AddSetExpressionData);
        addSetExpressionViewModel.TitleLableContent = Title;
        addSetExpressionViewModel.IsIconVisible = false;
        addSetExpressionViewModel.IsActionButtonVisible = false;

        AddSetExpressionData.ItemsSource = addSetExpressionViewModel.QueryModels;

        foreach (var item in AddSetExpressionData.ItemsSource)
        {
            var contentView = AddSetExpressionData.ItemTemplate.CreateContent() as View;
            if (contentView != null)
            {
                var uniqueValueController = contentView.FindByName<BoolValueControl>("uniqueValueController");
                var expressionPicker = contentView.FindByName("ExpressionPicker") as CustomPicker;
                var statusPicker = contentView.FindByName("StatusPicker") as CustomPicker;
                if (uniqueValueController != null)
                {
                    // Toggle the BoolValueControl for this content view
                    uniqueValueController.IsToggled = true;
                }
                // With index 1, OnExpression_SelectionChanged maps to FieldItemSource[0], the
                // first field.
                addSetExpressionViewModel.ExpressionSelectedIndex = 1;
                addSetExpressionViewModel.UniqueValueControllerVisible = true;
                // EventArgs.Empty marks these calls as replays; in uniqueValue_EventClicked it
                // leaves ExpressionUniqueValueSwitcher unchanged, so with its initial false the
                // distinct-value list is built.
                OnExpression_SelectionChanged(expressionPicker, EventArgs.Empty);
                OnStatus_SelectionChanged(statusPicker, EventArgs.Empty);
                uniqueValue_EventClicked(uniqueValueController, EventArgs.Empty);
            }


        }



    }
    #endregion
    #endregion
    #region Select Expression
    /// <summary>
    /// Maps the picker index onto FieldItemSource with an offset of one, except that index 0 also
    /// maps to entry 0. For example, indexes 0 and 1 both give FieldItemSource[0], and index 3
    /// gives FieldItemSource[2]. The field's name and type are copied into the row's QueryModel.
    /// </summary>
    private void OnExpression_SelectionChanged(object sender, object e)
    {
        try
        {

            var curItem = (CustomPicker)sender;
            var stackLayout = curItem.Parent;
            var uniqueValueController = stackLayout.FindByName("uniqueValueController") as BoolValueControl;
            var expressionPicker = stackLayout.FindByName("ExpressionPicker");
            var statusPicker = stackLayout.FindByName("StatusPicker") as CustomPicker;
            // The unique-value switch is reset to visible and on for every new field, before the
            // blank-operator check below may hide it again.
            uniqueValueController.IsVisible = true;
            uniqueValueController.IsToggled = true;

            var queryModel = new QueryModel();
            if (curItem.BindingContext != null)
            {
                queryModel = ((QueryModel)curItem.BindingContext);
            }
            else queryModel = addSetExpressionViewModel.QueryModels[0];


            if (curItem.SelectedIndex != 0)
            {
                SelectedField = addSetExpressionViewModel.FieldItemSource[curItem.SelectedIndex - 1];
            }
            else
            {
                SelectedField = addSetExpressionViewModel.FieldItemSource[curItem.SelectedIndex];
            }
            Console.WriteLine("SelectedField >>>>>>>>>>>>>>>>" + SelectedField?.ToString());
            if (SelectedField != null && queryModel != null)
            {
                queryModel.SelectedFieldName = SelectedField.FieldName;
                queryModel.SelectedFieldType = SelectedField.FieldType;
            }


            if (SelectedField != null && queryModel != null)
            {
                // Blank operators need no value, so the method returns here and skips both the
                // data-source refresh and the status picker reset.
                if (queryModel.SelectedQuery == "is blank" || queryModel.SelectedQuery == "is not blank")
                {
                    uniqueValueController.IsVisible = false;
                    return;
                }
            }

            ((AddSetExpressionViewModel)BindingContext).CheckAndAssignQueryDataSource(sender);

            // Clears the status picker's floating label and moves it up 10 units over 250 ms, back
            // to its placeholder look.
            statusPicker.LabelText = null;
            statusPicker.Placeholder = "Select Status";
            statusPicker.TranslateTo(0, -10, 250);
        }
        catch (Exception) { }
    }


    #endregion
    #region Is,is not,like,not like
    /// <summary>
    /// Stores the chosen operator on the row's QueryModel. Blank operators hide every value input.
    /// Any other operator lets the view model enable the matching settings and add the right value
    /// field.
    /// </summary>
    private void OnStatus_SelectionChanged(object sender, object e)
    {

        try
        {

            var curItem = (CustomPicker)sender;
            var stackLayout = curItem.Parent;
            var uniqueValueController = stackLayout.FindByName("uniqueValueController") as BoolValueControl;
            var dayPicker = stackLayout.FindByName("DayPicker") as CustomPicker;
            var stringEntry = stackLayout.FindByName("StringValueEntry") as CustomEntryField;
            var numberEntry = stackLayout.FindByName("IntValueEntry") as CustomEntryField;
            var calender = stackLayout.FindByName("singleCalender") as Calender;
            var calenderDouble = stackLayout.FindByName("doubleCalender") as Grid;


            var queryModel = new QueryModel();
            if (curItem.BindingContext != null)
            {
                queryModel = ((QueryModel)curItem.BindingContext);
            }
            else queryModel = addSetExpressionViewModel.QueryModels[0];

            SelectedQuery = curItem.SelectedItem != null ? curItem.SelectedItem : "is";
            queryModel.SelectedQuery = SelectedQuery;
            uniqueValueController.IsVisible = true;
            // For these two operators the row's value is set to the literal text "null", which
            // passes the non-empty check in OnOkButtonClicked.
            if (queryModel.SelectedQuery == "is blank" || queryModel.SelectedQuery == "is not blank")
            {
                queryModel.SelectedQueryValue = "null";
                uniqueValueController.IsVisible = false;
                stringEntry.IsVisible = false;
                numberEntry.IsVisible = false;
                dayPicker.IsVisible = false;
                calender.IsVisible = false;
                calenderDouble.IsVisible = false;

            }
            else
            {


                addSetExpressionViewModel.EnableOrDisableSettingsItemSource(queryModel);



                addSetExpressionViewModel.CheckAndAddQueryValuesField(SelectedQuery, sender);
                // The view model decides whether the right side of the unique-value switch stays
                // enabled for this operator; it is only turned off here, never back on.
                if (!addSetExpressionViewModel.UniqueValueRightEnabled)
                {
                    uniqueValueController.RightEnabled = false;
                }
            }
        }
        catch (Exception) { }
    }

    #endregion
    #region Handling Picker select and change for handling String entry value
    /// <summary>
    /// Writes the picked value straight into SelectedQueryValue, the property that OK checks.
    /// </summary>
    private void OnUniquePicker_SelectionChanged(object sender, object e)
    {
        try
        {
            var curItem = (CustomPicker)sender;
            QueryModel queryModel = (QueryModel)curItem.BindingContext;
            ExpressionValue = curItem.SelectedItem;
            queryModel.SelectedQueryValue = ExpressionValue;
        }
        catch (Exception) { }
    }
    #endregion

    #region Handling Picker time value change
    /// <summary>
    /// The selected time option is stored on the view model, and AssignSelectedItem is called with
    /// a null value so that the view model builds the row's value from its own fields.
    /// </summary>
    private void OnTimeValuePicker_SelectionChanged(object sender, object e)
    {
        try
        {
            var curItem = (CustomPicker)sender;
            var queryModel = (QueryModel)curItem.BindingContext;
            addSetExpressionViewModel.timePicker = curItem.SelectedItem;
            addSetExpressionViewModel.AssignSelectedItem(queryModel, null);
        }
        catch (Exception)
        {

        }
    }
    #endregion

    #region  Button ok and cancel
    private async void OnCancelButtonClicked(object sender, EventArgs args)
    {
        HandlePopupCancelEvent?.Invoke(sender, args);
        await Application.Current!.MainPage!.Navigation.PopAsync();
    }
    #endregion

    /// <summary>
    /// Hidden models that are not already in QueryModels are appended first, so they are validated
    /// and returned too. For example, visible [A, B] and hidden [B, C] give [A, B, C], and pressing
    /// OK again adds nothing.
    /// </summary>
    private async void OnOkButtonClicked(object sender, EventArgs args)
    {
        if (addSetExpressionViewModel.NotVisibleQueryModels.Count > 0)
        {
            addSetExpressionViewModel.QueryModels.AddRange(addSetExpressionViewModel.NotVisibleQueryModels.Where(m => !addSetExpressionViewModel.QueryModels.Contains(m)).ToList());
        }
        var queryModelCollection = CustomQueryModel == null ? addSetExpressionViewModel.QueryModels : CustomQueryModel.QueryModelsCollection;

        var isAllFieldsFilled = true;

        // Stops at the first model whose value is null or empty; blank operators pass because
        // their value is the text "null".
        foreach (var queryModel in queryModelCollection)
        {
            if (string.IsNullOrEmpty(queryModel.SelectedQueryValue))
            {
                isAllFieldsFilled = false;
                break;
            }
        }

        if (!isAllFieldsFilled)
        {
            await Application.Current!.MainPage!.DisplayAlert("Alert!", "Please fill all the fields", "Ok");
            return;
        }

        if (CustomQueryModel == null)
        {
            // The Tuple is passed as the event's sender, so subscribers read the All/Any string
            // and the models from it.
            Tuple<string, object> result = new(booleanController, addSetExpressionViewModel.QueryModels);
            OnOk?.Invoke(result, args);
        }
        else
        {
            Tuple<string, object> result = new(booleanController, CustomQueryModel);
            OnOk?.Invoke(result, args);
        }
    }

    #region String to Number Field Conversion
    /// <summary>
    /// Handles the unique-value switch. When called from the control, e carries the new toggle
    /// state, which is converted to bool. When on, the view model adds a typed value field for the
    /// row's operator. When off, only the DayPicker is shown and it is filled with the existing
    /// values of the selected field.
    /// </summary>
    private void uniqueValue_EventClicked(object sender, object e)
    {
        var curItem = (BoolValueControl)sender;
        var queryModel = new QueryModel();
        if (curItem.BindingContext != null)
        {
            queryModel = ((QueryModel)curItem.BindingContext);
        }
        else queryModel = addSetExpressionViewModel.QueryModels[0];

        // Replays from the constructor pass EventArgs.Empty and so keep the current switch state.
        if (e != EventArgs.Empty)
        {
            ExpressionUniqueValueSwitcher = Convert.ToBoolean(e);
        }

        if (ExpressionUniqueValueSwitcher)
        {
            addSetExpressionViewModel.CheckAndAddQueryValuesField(queryModel.SelectedQuery, sender);
        }
        else
        {
            var uniqueValueController = (BoolValueControl)sender;
            var dayPicker = uniqueValueController.Parent.FindByName("DayPicker") as CustomPicker;
            var stringEntry = uniqueValueController.Parent.FindByName("StringValueEntry") as CustomEntryField;
            var numberEntry = uniqueValueController.Parent.FindByName("IntValueEntry") as CustomEntryField;
            var calender = uniqueValueController.Parent.FindByName("singleCalender") as Calender;
            var calenderDouble = uniqueValueController.Parent.FindByName("doubleCalender") as Grid;
            var numberDoubleEntry = uniqueValueController.Parent.FindByName("doubleIntValueEntry") as StackLayout;
            var lastTimeStack = uniqueValueController.Parent.FindByName("lastTime") as StackLayout;

            dayPicker.IsVisible = true;
            stringEntry.IsVisible = false;
            numberEntry.IsVisible = false;
            calender.IsVisible = false;
            calenderDouble.IsVisible = false;
            numberDoubleEntry.IsVisible = false;
            lastTimeStack.IsVisible = false;

            // "Select Value" always heads the list, so it still has one entry when no feature has
            // a usable value.
            UniqueOrDomainValueList = new ObservableCollection<string> { "Select Value" };

            foreach (var featureQueryResult in addSetExpressionViewModel.FeatureQueryResult.Values.ToList())
            {
                foreach (var feature in featureQueryResult.ToList())
                {
                    var attributeValue = feature.GetAttributeValue(queryModel.SelectedFieldName);

                    // Null, empty and whitespace-only attribute values are skipped. For example,
                    // "A", " ", "A", "B" and null yield "A", "A", "B" before duplicates are
                    // removed below.
                    if (attributeValue != null && !string.IsNullOrEmpty(attributeValue.ToString()) && !string.IsNullOrWhiteSpace(attributeValue.ToString()))
                    {
                        UniqueOrDomainValueList.Add(attributeValue.ToString());
                    }
                }
            }

            // Duplicates across all the feature query results are collapsed, and the result
            // becomes the view model's UniqueValuePicker source.
            UniqueOrDomainValueList = new ObservableCollection<string>(UniqueOrDomainValueList.Distinct());
            addSetExpressionViewModel.UniqueValuePicker = UniqueOrDomainValueList;
        }
    }
    #endregion

    #region  Add Button Action
    private void AddButton_Clicked(object sender, EventArgs e)
    {
    }
    #endregion


    #region Calender_SelectionChanged
    /// <summary>
    /// The event argument is the inner control that changed, so the type test chooses between the
    /// text picker and the date picker path. Both paths store the first date in dateField1Value.
    /// </summary>
    private void Calender_SelectionChanged(object sender, object e)
    {
        var calenderItem = (Calender)sender;
        var queryModelItem = (QueryModel)calenderItem.BindingContext;
        var customPicker = e as CustomPicker;
        if (customPicker != null)
        {
            HandleCustomPickerSelection(customPicker, queryModelItem);
            return;
        }

        var datePicker = e as DatePicker;
        if (datePicker != null)
        {
            HandleDatePickerSelection(datePicker, queryModelItem);
            return;
        }
    }
    /// <summary>
    /// A null Date gives an empty string here, so nothing is assigned; otherwise only the date part
    /// is stored.
    /// </summary>
    private void HandleDatePickerSelection(DatePicker datePicker, QueryModel item)
    {
        var selectedText = datePicker.Date;
        if (!string.IsNullOrEmpty(selectedText.ToString()))
        {
            var itemValue = datePicker.Date;
            addSetExpressionViewModel.dateField1Value = itemValue.Value.Date;
            addSetExpressionViewModel.AssignSelectedItem(item, null);
        }
    }

    /// <summary>
    /// Accepts typed dates with "/" or "-" separators. For example, "05/03/2024 14:30:00" is parsed
    /// with the time format and rewritten as "05-03-2024", so the time is dropped.
    /// </summary>
    private void HandleCustomPickerSelection(CustomPicker customPicker, QueryModel item)
    {
        if (!string.IsNullOrEmpty(customPicker.Text))
        {
            // Normalize the separators and trim the input string
            string normalizedDate = customPicker.Text.Replace("/", "-").Trim();

            // Check if the input contains time
            string dateFormat = normalizedDate.Contains(":") ? "dd-MM-yyyy HH:mm:ss" : "dd-MM-yyyy";

            // Attempt to parse the date from the text
            DateTime parsedDate;
            if (DateTime.TryParseExact(normalizedDate, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
            {
                // Convert the parsed DateTime back to a string in the desired format
                string formattedDate = parsedDate.ToString("dd-MM-yyyy");

                // Update the customPicker text
                customPicker.Text = formattedDate;
            }

            // The placeholder must hold a date that DateTime.Parse accepts. It is the fallback
            // when the text does not match dd-MM-yyyy, for example "2024-03-05".
            DateTime selectedText = DateTime.Parse(customPicker.Placeholder);
            if (DateTime.TryParseExact(customPicker.Text, "dd-MM-yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime typedDate))
                selectedText = typedDate;
            addSetExpressionViewModel.dateField1Value = selectedText.Date;
            addSetExpressionViewModel.AssignSelectedItem(item, null);
        }
    }
    #endregion

    #region Calender_SelectionChanged1
    /// <summary>
    /// Same dispatch as Calender_SelectionChanged, but for the second date of a range, stored in
    /// dateField2Value.
    /// </summary>
    private void Calender_SelectionChanged1(object sender, object e)
    {
        var calenderItem = (Calender)sender;
        var queryModelItem = (QueryModel)calenderItem.BindingContext;
        var customPicker = e as CustomPicker;
        if (customPicker != null)
        {
            HandleCustomPickerSelection1(customPicker, queryModelItem);
            return;
        }

        var datePicker = e as DatePicker;
        if (datePicker != null)
        {
            HandleDatePickerSelection1(datePicker, queryModelItem);
            return;
        }
    }

    private void HandleDatePickerSelection1(DatePicker datePicker, QueryModel item)
    {
        var selectedText = datePicker.Date;
        if (!string.IsNullOrEmpty(selectedText.ToString()))
        {
            var itemValue = datePicker.Date;
            addSetExpressionViewModel.dateField2Value = itemValue.Value.Date;
            addSetExpressionViewModel.AssignSelectedItem(item, null);
        }
    }

    /// <summary>
    /// Same parsing and fallback as HandleCustomPickerSelection, writing the result to
    /// dateField2Value.
    /// </summary>
    private void HandleCustomPickerSelection1(CustomPicker customPicker, QueryModel item)
    {
        if (!string.IsNullOrEmpty(customPicker.Text))
        {
            // Normalize the separators and trim the input string
            string normalizedDate = customPicker.Text.Replace("/", "-").Trim();

            // Check if the input contains time
            string dateFormat = normalizedDate.Contains(":") ? "dd-MM-yyyy HH:mm:ss" : "dd-MM-yyyy";

            // Attempt to parse the date from the text
            DateTime parsedDate;
            if (DateTime.TryParseExact(normalizedDate, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
            {
                // Convert the parsed DateTime back to a string in the desired format
                string formattedDate = parsedDate.ToString("dd-MM-yyyy");

                // Update the customPicker text
                customPicker.Text = formattedDate;
            }

            DateTime selectedText = DateTime.Parse(customPicker.Placeholder);
            if (DateTime.TryParseExact(customPicker.Text, "dd-MM-yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime typedDate))
                selectedText = typedDate;
            addSetExpressionViewModel.dateField2Value = selectedText.Date;
            addSetExpressionViewModel.AssignSelectedItem(item, null);
        }
    }

    #endregion

    #region Time And Date Controller handling
    /// <summary>
    /// The first number entry stores its text in intField1Value and passes it as the row's value.
    /// </summary>
    private void valueEntry_Changed(object sender, object e)
    {
        var curItem = (CustomEntryField)sender;
        QueryModel queryModel = (QueryModel)curItem.BindingContext;
        ExpressionValue = curItem.Text;
        addSetExpressionViewModel.intField1Value = ExpressionValue;
        addSetExpressionViewModel.AssignSelectedItem(queryModel, ExpressionValue);
    }
    /// <summary>
    /// The second number entry stores intField2Value but passes null, leaving the view model to
    /// build the value from its stored fields.
    /// </summary>
    private void valueEntry_Changed1(object sender, object e)
    {
        var curItem = (CustomEntryField)sender;
        QueryModel queryModel = (QueryModel)curItem.BindingContext;
        ExpressionValue = curItem.Text;
        addSetExpressionViewModel.intField2Value = ExpressionValue;
        addSetExpressionViewModel.AssignSelectedItem(queryModel, null);
    }

    /// <summary>
    /// The typed time text is passed directly as the row's value.
    /// </summary>
    private void Selected_TimeChange(object sender, object e)
    {
        var curItem = (CustomEntryField)sender;
        QueryModel queryModel = (QueryModel)curItem.BindingContext;
        ExpressionValue = curItem.Text;
        addSetExpressionViewModel.AssignSelectedItem(queryModel, ExpressionValue);
    }
    #endregion

    #region Custom Picker & Calender Open and close event 
    /// <summary>
    /// While the drop-down is open, the parent layout is raised to 450 units so the list has room;
    /// the Hide handlers set HeightRequest back to -1, which clears the request.
    /// </summary>
    private void ExpressionPicker_ShowDropDown(object sender, object e)
    {
        var expressionPicker = sender as CustomPicker;
        var customPickerParent = expressionPicker.Parent as StackLayout;
        customPickerParent.HeightRequest = 450;
    }

    private void ExpressionPicker_HideDropDown(object sender, object e)
    {
        var expressionPicker = sender as CustomPicker;
        var customPickerParentStackLayout = expressionPicker.Parent as StackLayout;
        customPickerParentStackLayout.HeightRequest = -1;
    }
    /// <summary>
    /// This picker's layout sits one level deeper, so its grandparent is resized instead.
    /// </summary>
    private void LastExpressionPicker_ShowDropDown(object sender, object e)
    {
        var expressionPicker = sender as CustomPicker;
        var customPickerParentParentStackLayout = expressionPicker.Parent.Parent as StackLayout;
        customPickerParentParentStackLayout.HeightRequest = 450;
    }

    private void LastExpressionPicker_HideDropDown(object sender, object e)
    {
        var expressionPicker = sender as CustomPicker;
        var customPickerParentParentStackLayout = expressionPicker.Parent.Parent as StackLayout;
        customPickerParentParentStackLayout.HeightRequest = -1;
    }

    private void SingleCalender_ShowDropDown(object sender, object e)
    {
        var singleCalender = sender as Calender;
        var singleCalenderParent = singleCalender.Parent as StackLayout;
        singleCalenderParent.HeightRequest = 450;
    }
    private void SingleCalender_HideDropDown(object sender, object e)
    {
        var singleCalender = sender as Calender;
        var singleCalenderParentStackLayout = singleCalender.Parent as StackLayout;
        singleCalenderParentStackLayout.HeightRequest = -1;
    }


    /// <summary>
    /// The range calendar also resizes its grandparent, matching the nesting of the double-date
    /// row.
    /// </summary>
    private void DoubleCalender_ShowDropDown(object sender, object e)
    {
        var doubleCalender = sender as Calender;
        var singleCalenderParentParent = doubleCalender.Parent.Parent as StackLayout;
        singleCalenderParentParent.HeightRequest = 450;
    }

    private void DoubleCalender_HideDropDown(object sender, object e)
    {
        var singleCalender = sender as Calender;
        var singleCalenderParentParentStackLayout = singleCalender.Parent.Parent as StackLayout;
        singleCalenderParentParentStackLayout.HeightRequest = -1;
    }
    #endregion


    #region AND OR Controller Handling
    /// <summary>
    /// Whatever the control sends as e is kept in text form and becomes the first Tuple item raised
    /// on OK.
    /// </summary>
    private void AllAnycontroller_EventClicked(object sender, object e)
    {
        booleanController = e.ToString();
    }
    #endregion
}
