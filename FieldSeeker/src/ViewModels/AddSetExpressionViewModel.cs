/*
 * Backs a search-expression editor. It turns the fields of one or more ArcGIS feature query
 * results into picker lists of field names and per-type operators, decides which value input (text
 * entry, number entry, date pickers, domain-value picker or time-span picker) is visible, and
 * writes the chosen operator and value into QueryModel rows as query text. One constructor opens
 * an existing CustomQueryModel and binds its rows to a CollectionView; the other starts a fresh
 * set of one or two rows and wires the add and delete commands. Both constructors end in
 * AssignFieldItemSource, which needs FeatureQueryResult and QueryModels to be set first.
 * CheckAndAssignQueryDataSource, CheckAndAddQueryValuesField and AssignSelectedItem all read the
 * static AddSetExpressionPage.SelectedField, so it must describe the current field before they
 * run.
 */
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.Views.Search;
using FieldSeekerMAUI.Constants;
using System.Collections.ObjectModel;
using System.Windows.Input;
using static FieldSeeker.ViewModels.CustomSearchViewModel;


namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// Setters notify through the base class's OnPropertyChanged. The bool and CustomEntryField
    /// properties from BoolControllerVisible onward notify only when the value really changes. The
    /// string, int and collection properties, and the first two bools, notify on every set, even
    /// when the new value is equal to the old one.
    /// </summary>
    public class AddSetExpressionViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {

        QueryModel queryModel;

        public ICommand AddNewSetCommand { get; private set; }
        public ICommand DeleteSetCommand { get; private set; }
        /// <summary>
        /// The model passed to the first constructor. Its full collection, not the filtered
        /// QueryModels, becomes the CollectionView's ItemsSource.
        /// </summary>
        CustomQueryModel CustomQueryModel;
      
        CustomQueryModel CustomQueryModel1;

        public EventHandler<EventArgs>? HandlePopupCancelEvent;
        /// <summary>
        /// Query results keyed by string. AssignFieldItemSource builds the field list from all of
        /// its values. Every QueryModel created in this class is given a reference to this same
        /// dictionary.
        /// </summary>
        public Dictionary<string, Esri.ArcGISRuntime.Data.FeatureQueryResult> FeatureQueryResult;

        /// <summary>
        /// The list control passed to the first constructor. AssignFieldItemSource walks its
        /// ItemsSource when it restores a saved field selection. The second constructor never
        /// assigns it.
        /// </summary>
        readonly Microsoft.Maui.Controls.CollectionView AddSetExpressionDataCollectionView;
        /// <summary>
        /// The rows being edited. The first constructor points this at a new collection of filtered
        /// rows, so adding or removing entries here leaves the caller's collection alone while the
        /// row objects stay shared. The second constructor creates it with one or two rows.
        /// </summary>
        public ObservableCollection<QueryModel> QueryModels = new ObservableCollection<QueryModel>();
        /// <summary>
        /// Holds one FieldModel per usable field. ExpressionItemSource mirrors it with a
        /// placeholder in front, so field picker index i maps to FieldItemSource[i - 1].
        /// </summary>
        public ObservableCollection<FieldModel> FieldItemSource = new ObservableCollection<FieldModel>();

        public ObservableCollection<QueryModel> addSetExpressionQueryModel = new ObservableCollection<QueryModel>();
        /// <summary>
        /// Rows of the incoming model that the first constructor hides because their
        /// SelectedQueryValue is not exactly equal to the search value.
        /// </summary>
        public ObservableCollection<QueryModel> NotVisibleQueryModels = new ObservableCollection<QueryModel>();
        /// <summary>
        /// Inputs read by AssignSelectedItem: dateField1Value and dateField2Value feed the date
        /// operators, intField1Value and intField2Value feed the numeric between pair, and
        /// timePicker supplies the unit for "in the last" and "not in the last".
        /// </summary>
        public DateTime dateField1Value;
        public DateTime dateField2Value;
        public string? intField1Value;
        public string? intField2Value;
        public string? timePicker;

        bool _isUniqueValueVisible;
        public bool IsUniqueValueVisible
        {
            get => _isUniqueValueVisible;
            set
            {
                _isUniqueValueVisible = value;
                OnPropertyChanged(nameof(IsUniqueValueVisible));
            }
        }

        bool _expressionUniqueValueSwitcher;
        public bool ExpressionUniqueValueSwitcher
        {
            get => _expressionUniqueValueSwitcher;
            set
            {
                _expressionUniqueValueSwitcher = value;
                OnPropertyChanged(nameof(ExpressionUniqueValueSwitcher));
            }
        }
        /// <summary>
        /// Backing list for the field picker. AssignFieldItemSource starts it with the "Select
        /// Expression" placeholder and publishes it through ExpressionPickerItems.
        /// </summary>
        ObservableCollection<string> _expressionItemSource;
        ObservableCollection<string> ExpressionItemSource
        {
            get => _expressionItemSource;
            set
            {
                _expressionItemSource = value;
                OnPropertyChanged(nameof(ExpressionItemSource));
            }
        }
        
        /// <summary>
        /// Operator list with a "Select Status" placeholder at index 0, followed by the operators
        /// for the field type. A new collection is built each time the type is evaluated. It is
        /// published through StatusPickerItems, or set directly on the StatusPicker control.
        /// </summary>
        ObservableCollection<string> _statusItemSource;
        ObservableCollection<string> StatusItemSource
        {
            get => _statusItemSource;
            set
            {
                _statusItemSource = value;
                OnPropertyChanged(nameof(StatusItemSource));
            }
        }
        
        ObservableCollection<string> _expressionPickerItems;
        public ObservableCollection<string> ExpressionPickerItems
        {
            get => _expressionPickerItems;
            set
            {
                _expressionPickerItems = value;
                OnPropertyChanged(nameof(ExpressionPickerItems));
            }
        }
        
        private ObservableCollection<string> IsOnDateList = new ObservableCollection<string>
        {
            "Select Day",
            "the Date",
            "today",
            "yesterday",
            "tomorrow",
        };

        private ObservableCollection<string> IsInDateList = new ObservableCollection<string>
        {
            "this week",
            "this month",
            "this quarter",
            "this year",
        };

        /// <summary>
        /// Unit list for the "in the last" operators, handed to TimeValuePicker by
        /// CheckAndAddQueryValuesField. After the placeholder, each entry matches a case in
        /// AssignSelectedItem's offline date switch.
        /// </summary>
        private ObservableCollection<string> IsTheLastList = new ObservableCollection<string>
        {
            "Select Time",
            "minutes",
            "hours",
            "days",
            "weeks",
            "months",
            "years",
        };

        string _ExpressionSelectedPlaceholder;
        public string ExpressionSelectedPlaceholder
        {
            get => _ExpressionSelectedPlaceholder;
            set
            {
                _ExpressionSelectedPlaceholder = value;
                OnPropertyChanged(nameof(ExpressionSelectedPlaceholder));
            }
        }

        string _ExpressionSelectedLabelText;
        public string ExpressionSelectedLabelText
        {
            get => _ExpressionSelectedLabelText;
            set
            {
                _ExpressionSelectedLabelText = value;
                OnPropertyChanged(nameof(ExpressionSelectedLabelText));
            }
        }

        string _expressionSelectedItems;
        public string ExpressionSelectedItems
        {
            get => _expressionSelectedItems;
            set
            {
                _expressionSelectedItems = value;
                OnPropertyChanged(nameof(ExpressionSelectedItems));
            }
        }

        /// <summary>
        /// Holds the picker index of the restored field. It is one higher than the field's position
        /// in FieldItemSource because of the "Select Expression" placeholder at index 0.
        /// </summary>
        int _expressionSelectedIndex;
        public int ExpressionSelectedIndex
        {
            get => _expressionSelectedIndex;
            set
            {
                _expressionSelectedIndex = value;
                OnPropertyChanged(nameof(ExpressionSelectedIndex));
            }
        }

        ObservableCollection<string> _statusPickerItems;
        public ObservableCollection<string> StatusPickerItems
        {
            get => _statusPickerItems;
            set
            {
                _statusPickerItems = value;
                OnPropertyChanged(nameof(StatusPickerItems));
            }
        }

        /// <summary>
        /// Coded-domain values shown for the "is" operator, with "Select Value" at index 0.
        /// </summary>
        ObservableCollection<string> _uniqueValuePicker;

        public ObservableCollection<string> UniqueValuePicker
        {
            get => _uniqueValuePicker;
            set
            {
                _uniqueValuePicker = value;
                OnPropertyChanged(nameof(UniqueValuePicker));
            }
        }

        /// <summary>
        /// Index into StatusItemSource, where 0 is the placeholder. CheckAndAssignQueryDataSource
        /// sets it to 1, the first real operator. AssignFieldItemSource sets it to the saved
        /// operator's position, or to -1 when that operator is not in the rebuilt list.
        /// </summary>
        int _statusSelectedIndex;
        public int StatusSelectedIndex
        {
            get => _statusSelectedIndex;
            set
            {
                _statusSelectedIndex = value;
                OnPropertyChanged(nameof(StatusSelectedIndex));
            }
        }

        ObservableCollection<string> _timeValuePicker;
        public ObservableCollection<string> TimeValuePicker
        {
            get => _timeValuePicker;
            set
            {
                _timeValuePicker = value;
                OnPropertyChanged(nameof(TimeValuePicker));
            }
        }

        ObservableCollection<string> _collectionItem;
        public ObservableCollection<string> CollectionItem
        {
            get => _collectionItem;
            set
            {
                _collectionItem = value;
                OnPropertyChanged(nameof(CollectionItem));
            }
        }


        /// <summary>
        /// True only on the multi-set path of the second constructor, where it is set together with
        /// ExpressionTextVisible.
        /// </summary>
        bool _boolControllerVisible;
        public bool BoolControllerVisible
        {
            get => _boolControllerVisible;
            set
            {
                if (_boolControllerVisible != value)
                {
                    _boolControllerVisible = value;
                    OnPropertyChanged(nameof(BoolControllerVisible));
                }
            }
        }
        bool _expressionTextVisible;
        public bool ExpressionTextVisible
        {
            get => _expressionTextVisible;
            set
            {
                if (_expressionTextVisible != value)
                {
                    _expressionTextVisible = value;
                    OnPropertyChanged(nameof(ExpressionTextVisible));
                }
            }
        }

        /// <summary>
        /// CheckAndAddQueryValuesField and AssignFieldItemSource hide the value controller for the
        /// blank operators. AssignFieldItemSource shows it when it restores any other operator.
        /// </summary>
        bool _uniqueValueControllerVisible;
        public bool UniqueValueControllerVisible
        {
            get => _uniqueValueControllerVisible;
            set
            {
                if (_uniqueValueControllerVisible != value)
                {
                    _uniqueValueControllerVisible = value;
                    OnPropertyChanged(nameof(UniqueValueControllerVisible));
                }
            }
        }
        /// <summary>
        /// Starts false. Only the default case of EnableOrDisableSettingsItemSource sets it true,
        /// and nothing in this class sets it back to false.
        /// </summary>
        bool _uniqueValueLeftEnabled;
        public bool UniqueValueLeftEnabled
        {
            get => _uniqueValueLeftEnabled;
            set
            {
                if (_uniqueValueLeftEnabled != value)
                {
                    _uniqueValueLeftEnabled = value;
                    OnPropertyChanged(nameof(UniqueValueLeftEnabled));
                }
            }
        }

        bool _uniqueValueRightEnabled;
        public bool UniqueValueRightEnabled
        {
            get => _uniqueValueRightEnabled;
            set
            {
                if (_uniqueValueRightEnabled != value)
                {
                    _uniqueValueRightEnabled = value;
                    OnPropertyChanged(nameof(UniqueValueRightEnabled));
                }
            }
        }

        bool _dayPickerVisible;
        public bool DayPickerVisible
        {
            get => _dayPickerVisible;
            set
            {
                if (_dayPickerVisible != value)
                {
                    _dayPickerVisible = value;
                    OnPropertyChanged(nameof(DayPickerVisible));
                }
            }
        }

        /// <summary>
        /// StringEntryVisible, IntEntryVisible and SingleDatePickerVisible work as one choice. Both
        /// operator-list builders clear all three and then set only the one that matches the field
        /// type.
        /// </summary>
        bool _stringEntryVisible;
        public bool StringEntryVisible
        {
            get => _stringEntryVisible;
            set
            {
                if (_stringEntryVisible != value)
                {
                    _stringEntryVisible = value;
                    OnPropertyChanged(nameof(StringEntryVisible));
                }
            }
        }

        bool _intEntryVisible;
        public bool IntEntryVisible
        {
            get => _intEntryVisible;
            set
            {
                if (_intEntryVisible != value)
                {
                    _intEntryVisible = value;
                    OnPropertyChanged(nameof(IntEntryVisible));
                }
            }
        }


        /// <summary>
        /// Image file name for the toolbar button. Only the multi-set path of the second
        /// constructor sets it.
        /// </summary>
        string _toolbaritem;
        public string Toolbaritem
        {
            get => _toolbaritem;
            set
            {
                _toolbaritem = value;
                OnPropertyChanged(nameof(Toolbaritem));
            }
        }


        bool _gridDatePickerVisible;

        public bool GridDatePickerVisible
        {
            get => _gridDatePickerVisible;
            set
            {
                if (_gridDatePickerVisible != value)
                {
                    _gridDatePickerVisible = value;
                    OnPropertyChanged(nameof(GridDatePickerVisible));
                }
            }
        }
        bool _stackDoubleIntValueEntry;
        public bool StackDoubleIntValueEntry
        {
            get => _stackDoubleIntValueEntry;
            set
            {
                if (_stackDoubleIntValueEntry != value)
                {
                    _stackDoubleIntValueEntry = value;
                    OnPropertyChanged(nameof(StackDoubleIntValueEntry));
                }
            }
        }
        bool _stackLastTimeValueEntry;
        public bool StackLastTimeValueEntry
        {
            get => _stackLastTimeValueEntry;
            set
            {
                if (_stackLastTimeValueEntry != value)
                {
                    _stackLastTimeValueEntry = value;
                    OnPropertyChanged(nameof(StackLastTimeValueEntry));
                }
            }
        }

        bool _singleDatePickerVisible;
        public bool SingleDatePickerVisible
        {
            get => _singleDatePickerVisible;
            set
            {
                if (_singleDatePickerVisible != value)
                {
                    _singleDatePickerVisible = value;
                    OnPropertyChanged(nameof(SingleDatePickerVisible));
                }
            }
        }

        Controls.CustomEntryField selectedDate1;
        public Controls.CustomEntryField SelectedDate1
        {
            get => selectedDate1;
            set
            {
                if (selectedDate1 != value)
                {
                    selectedDate1 = value;
                    OnPropertyChanged(nameof(SelectedDate1));
                }
            }
        }

        Controls.CustomEntryField selectedDate2;
        public Controls.CustomEntryField SelectedDate2
        {
            get => selectedDate2;
            set
            {
                if (selectedDate2 != value)
                {
                    selectedDate2 = value;
                    OnPropertyChanged(nameof(SelectedDate2));
                }
            }
        }

        string _titleLableContent;

        public string TitleLableContent
        {
            get => _titleLableContent;
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        bool _isIconVisible;
        public bool IsIconVisible
        {
            get => _isIconVisible;
            set
            {
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }

        bool _IsActionButtonVisible;

        public bool IsActionButtonVisible
        {
            get => _IsActionButtonVisible;
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }

        string _ExpressionText;
        public string ExpressionText
        {
            get => _ExpressionText;
            set
            {
                _ExpressionText = value;
                OnPropertyChanged(nameof(ExpressionText));
            }
        }
    
        /// <summary>
        /// AssignFieldItemSource sets this true when it restores a saved field selection.
        /// </summary>
        bool _IsToggled;
        public bool IsToggled
        {
            get => _IsToggled;
            set
            {
                if (_IsToggled!=value)
                {
                    _IsToggled= value;
                    OnPropertyChanged(nameof(IsToggled));
                }
            }
        }
        /// <summary>
        /// Opens an existing query for editing. Rows whose SelectedQueryValue contains
        /// model.SearchValue go into QueryModels. Rows whose value is not exactly equal to it are
        /// marked invisible and collected in NotVisibleQueryModels. A value that contains the
        /// search text without equalling it lands in both: with SearchValue "5", a row holding "15"
        /// is kept in QueryModels and also hidden. AddNewSetCommand and DeleteSetCommand stay null
        /// on this path.
        /// </summary>
        public AddSetExpressionViewModel(CustomQueryModel model, Dictionary<string, Esri.ArcGISRuntime.Data.FeatureQueryResult> QueryResult, Microsoft.Maui.Controls.CollectionView AddSetExpressionData)
        {
            ExpressionItemSource = new ObservableCollection<string>();
            StatusItemSource = new ObservableCollection<string>();
           // Rows with a null or empty value are skipped before Contains is called.
           // model.SearchValue must not be null, because string.Contains throws on a null
           // argument.
           var list= model.QueryModelsCollection.Where(q => !string.IsNullOrEmpty(q.SelectedQueryValue) && q.SelectedQueryValue.Contains(model.SearchValue)).ToList();

            // Wraps the filtered rows in a new collection. The row objects are shared with model,
            // but adding or removing rows in QueryModels leaves model.QueryModelsCollection
            // unchanged.
            var filteredQueryModel = new CustomQueryModel
            {
                QueryModelsCollection = new ObservableCollection<QueryModel>(list),
                Expression = model.Expression,
                Status = model.Status,
                SearchValue = model.SearchValue,
                LogicalOptionSelector = model.LogicalOptionSelector,
            };

            // This loop uses exact string equality, unlike the Contains filter above. It sets
            // IsVisible on the shared row objects, so the caller's model sees the hiding too.
            foreach (var item in model.QueryModelsCollection)
            {
                if (item.SelectedQueryValue != model.SearchValue)
                {
                    item.IsVisible = false;
                    NotVisibleQueryModels.Add(item);
                }
            }

            QueryModels = filteredQueryModel.QueryModelsCollection;
            CustomQueryModel = model;
            FeatureQueryResult = QueryResult;

            // The CollectionView gets the full collection, including the hidden rows, which carry
            // IsVisible = false.
            AddSetExpressionData.ItemsSource = model.QueryModelsCollection;
            AddSetExpressionDataCollectionView = AddSetExpressionData;
            // Runs last because it reads FeatureQueryResult, QueryModels and the stored
            // CollectionView.
            AssignFieldItemSource();
        }

        /// <summary>
        /// Starts a new query. When shouldShowAddSetContentView is true, it creates two rows
        /// labelled "Expression 1" and "Expression 2" and shows the combination and label controls
        /// plus the add button. Otherwise it creates one unlabelled row and hides those controls.
        /// Every row shares the same FeatureQueryResult dictionary.
        /// </summary>
        public AddSetExpressionViewModel(bool shouldShowAddSetContentView, Dictionary<string, Esri.ArcGISRuntime.Data.FeatureQueryResult> QueryResult, string Title, Microsoft.Maui.Controls.CollectionView AddSetExpressionData)
        {
            ExpressionItemSource = new ObservableCollection<string>();
            StatusItemSource = new ObservableCollection<string>();
          

            FeatureQueryResult = QueryResult;
            if (shouldShowAddSetContentView)
            {
                QueryModels = new ObservableCollection<QueryModel>
                {
                    new QueryModel{ FeatureQueryResult = FeatureQueryResult ,ExpressionValue = "Expression 1"},
                    new QueryModel{ FeatureQueryResult = FeatureQueryResult ,ExpressionValue = "Expression 2"}
                };

                BoolControllerVisible = true;
                ExpressionTextVisible = true;
                Toolbaritem = "plus_button.png";
            }
            else
            {
                QueryModels = new ObservableCollection<QueryModel>
                {
                    new QueryModel{ FeatureQueryResult = FeatureQueryResult}
                };

                BoolControllerVisible = false;
                ExpressionTextVisible = false;
            }
          
            // Shows the text entry before any field is chosen. CheckAndAssignQueryDataSource later
            // switches to the entry that suits the field type.
            StringEntryVisible = true;

            AddNewSetCommand = new Command(() =>
            {
                AddNewSet();
            });
            // The command parameter is the row to remove.
            DeleteSetCommand = new Command<QueryModel>(DeleteSet);
            AssignFieldItemSource();
            // Fills the operator list with the numeric operators until a field is chosen and the
            // list is rebuilt for its type.
            StatusItemSource.Add("Select Status");
            foreach (var item in AppConstant.QueriesNumber)
            {
                StatusItemSource.Add(item);
            }
            StatusPickerItems = StatusItemSource;
        }

       
        /// <summary>
        /// Fills FieldItemSource and the field picker from FeatureQueryResult. If the first row
        /// already names a field, it then restores the field index, the operator list, the operator
        /// index, the visible input and the toggle state for that row. Fields whose FieldType name
        /// is guid, globalid, blob, geometry, raster or xml are left out, compared without regard
        /// to case. Any exception, such as an empty dictionary or an empty QueryModels, is caught
        /// and only its stack trace is written to the console, which can leave the lists partly
        /// filled.
        /// </summary>
        private void AssignFieldItemSource()
        {
            try
            {
                List<Esri.ArcGISRuntime.Data.FeatureQueryResult> featureQueryResults = FeatureQueryResult.Values.ToList();
                ExpressionItemSource.Add("Select Expression");
                // With several results, only field names that occur more than once in total are
                // kept. For example, results with fields {A, B} and {A, C} yield only A.
                if (FeatureQueryResult.Count > 1)
                {
                    List<Esri.ArcGISRuntime.Data.Field> fieldTypeList = new();
                    foreach (var item in featureQueryResults)
                    {
                        fieldTypeList.AddRange(item.Fields);
                    }
                    fieldTypeList = fieldTypeList.Where(x => x.FieldType.ToString().ToLower() != "guid" && x.FieldType.ToString().ToLower() != "globalid" && x.FieldType.ToString().ToLower() != "blob" && x.FieldType.ToString().ToLower() != "geometry" && x.FieldType.ToString().ToLower() != "raster" && x.FieldType.ToString().ToLower() != "xml").ToList();
                    var groupedElements = fieldTypeList.GroupBy(x => x.Name).Where(d => d.Count() > 1);
                    foreach (var item in groupedElements)
                    {
                        // The inner loop overwrites FieldName and FieldType with each occurrence,
                        // so the type of the last result wins. It also appends every result's
                        // coded-domain names into one list.
                        FieldModel fieldModel = new FieldModel();
                        foreach (Esri.ArcGISRuntime.Data.Field field in item)
                        {
                            fieldModel.FieldName = field.Name;
                            fieldModel.FieldType = field.FieldType.ToString();
                            // The exact type comparison lets only a plain CodedValueDomain supply
                            // values; any other domain type adds nothing.
                            if (field.Domain != null && field.Domain.GetType() == typeof(Esri.ArcGISRuntime.Data.CodedValueDomain))
                            {
                                // Grouping by Name keeps one entry per coded-value name, even when
                                // several codes share that name.
                                foreach (var result in ((Esri.ArcGISRuntime.Data.CodedValueDomain)field.Domain).CodedValues.ToList().GroupBy(x => x.Name).Select(g => g.Key).ToList())
                                {
                                    fieldModel.DomainValues.Add(result);
                                }
                            }
                        }
                        // Names merged from several results can repeat, so Distinct keeps the
                        // first of each in order. For example, {"Open","Closed"} and
                        // {"Closed","Pending"} become Open, Closed, Pending.
                        var domainValues = fieldModel.DomainValues?.Distinct().ToList();
                        fieldModel.DomainValues = new ObservableCollection<string>(domainValues);
                        FieldItemSource.Add(fieldModel);
                    }
                }
                else
                {
                    // With a single result, each usable field is taken as it is. A field without a
                    // coded-value domain keeps FieldModel's default DomainValues.
                    var fieldNamesList = featureQueryResults.ElementAt(0).Fields.Where(x => x.FieldType.ToString().ToLower() != "guid" && x.FieldType.ToString().ToLower() != "globalid" && x.FieldType.ToString().ToLower() != "blob" && x.FieldType.ToString().ToLower() != "geometry" && x.FieldType.ToString().ToLower() != "raster" && x.FieldType.ToString().ToLower() != "xml").ToList();
                    foreach (var fieldNames in fieldNamesList)
                    {
                        FieldModel fieldModel = new FieldModel();
                        fieldModel.FieldName = fieldNames.Name;
                        fieldModel.FieldType = fieldNames.FieldType.ToString();
                        if (fieldNames.Domain != null && fieldNames.Domain.GetType() == typeof(Esri.ArcGISRuntime.Data.CodedValueDomain))
                        {
                           ObservableCollection<string> result = new ObservableCollection<string>(((Esri.ArcGISRuntime.Data.CodedValueDomain)fieldNames.Domain).CodedValues.ToList().GroupBy(x => x.Name).Select(g => g.Key).ToList());
                            fieldModel.DomainValues = result;

                        }
                        FieldItemSource.Add(fieldModel);
                    }
                }

                foreach (var item in FieldItemSource)
                {
                    ExpressionItemSource.Add(item.FieldName); 
                }
                ExpressionPickerItems = ExpressionItemSource;

                // Only the first row drives the restore of a saved selection; the other rows are
                // not inspected.
                if (this.QueryModels[0].SelectedFieldName != null)
                {
                    ExpressionSelectedItems = this.QueryModels[0].SelectedFieldName;
                }


                if (ExpressionSelectedItems != null)
                {
                    for (int j = 0; j < FieldItemSource.Count; j++)
                    {
                        if (FieldItemSource[j].FieldName == this.QueryModels[0].SelectedFieldName)
                        {
                            // IndexOf returns j here, and the + 1 skips the "Select Expression"
                            // placeholder. For example, the third field (j = 2) gets picker index
                            // 3.
                            ExpressionSelectedIndex = FieldItemSource.IndexOf(FieldItemSource[j]) + 1;

                            // The type comes from the static AddSetExpressionPage.SelectedField,
                            // not from FieldItemSource[j], so that page state must already
                            // describe this field. Any type other than number or string gets the
                            // date operators.
                            string? type = AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower();
                            StatusItemSource = new ObservableCollection<string>();
                            StatusItemSource.Add("Select Status");
                            StringEntryVisible = IntEntryVisible = SingleDatePickerVisible = false;
                            if (type == "number")
                            {
                                foreach (var item in AppConstant.QueriesNumber)
                                {
                                    StatusItemSource.Add(item);
                                }
                                IntEntryVisible = true;
                            }
                            else if (type == "string")
                            {
                                foreach (var item in AppConstant.QueriesString)
                                {
                                    StatusItemSource.Add(item);
                                }
                                StringEntryVisible = true;
                            }
                            else
                            {
                                foreach (var item in AppConstant.QueriesDate)
                                {
                                    StatusItemSource.Add(item);
                                }
                                SingleDatePickerVisible = true;
                            }

                            StatusPickerItems = StatusItemSource;
                            // Looks up the saved operator text in the freshly built list. The
                            // result is -1 when it is absent.
                            this.StatusSelectedIndex = StatusItemSource.IndexOf(this.QueryModels[0].SelectedQuery);
                            EnableOrDisableSettingsItemSource(this.QueryModels[0]);
                            UniqueValueControllerVisible = true;
                            IsToggled = true;
                            // Creates one new template view per item through CreateContent and
                            // switches on the BoolValueControl named uniqueValueController inside
                            // it when one is found.
                            foreach (var item in AddSetExpressionDataCollectionView.ItemsSource)
                            {
                                if (AddSetExpressionDataCollectionView.ItemTemplate.CreateContent() is Microsoft.Maui.Controls.View view)
                                {
                                    if (view.FindByName("uniqueValueController") is Controls.BoolValueControl  uniqueValueController)
                                    {
                                        uniqueValueController.IsToggled = true;
                                    }
                                }
                            }
                            // The blank operators need no value input, so the controller is hidden
                            // and the method returns, which ends the search loop early.
                            if ((this.QueryModels[0].SelectedQuery == "is blank" || this.QueryModels[0].SelectedQuery == "is not blank"))
                            {
                                UniqueValueControllerVisible = false;
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex){
                Console.WriteLine(ex.StackTrace);
            }

        }

        /// <summary>
        /// Shows the value input that fits the operator query in the row that contains sender.
        /// Sender is expected to be a BoolValueControl or a CustomPicker; the named input controls
        /// are found through its Parent. Every input is hidden first, and then the switch makes at
        /// most one visible, so only one stays shown after an operator change.
        /// </summary>
        public void CheckAndAddQueryValuesField(string query,object sender)
        {
            CustomPicker pickerTest = null;
            CustomEntryField stringEntry = null;
            CustomEntryField intEntry = null;
            Calender calender = null;
            Microsoft.Maui.Controls.Grid gridDoubleCalender = null;
            Microsoft.Maui.Controls.StackLayout doubleIntValueEntry = null;
            Microsoft.Maui.Controls.StackLayout lastTime = null;
            // Both branches look up the same names under the sender's Parent. A name that is not
            // found leaves its reference null, and the null checks below skip it.
            if (sender is Controls.BoolValueControl boolValueControl)
            {
                 pickerTest = boolValueControl.Parent.FindByName<CustomPicker>("DayPicker");
                 stringEntry = boolValueControl.Parent.FindByName<CustomEntryField>("StringValueEntry");
                 intEntry = boolValueControl.Parent.FindByName<CustomEntryField>("IntValueEntry");
                 calender = boolValueControl.Parent.FindByName<Calender>("singleCalender");
                 gridDoubleCalender = boolValueControl.Parent.FindByName<Microsoft.Maui.Controls.Grid>("doubleCalender");
                 doubleIntValueEntry = boolValueControl.Parent.FindByName<Microsoft.Maui.Controls.StackLayout>("doubleIntValueEntry");
                 lastTime = boolValueControl.Parent.FindByName<Microsoft.Maui.Controls.StackLayout>("lastTime");
            }
            else if (sender is Controls.CustomPicker customPicker)
            {
                pickerTest = customPicker.Parent.FindByName<CustomPicker>("DayPicker");
                stringEntry = customPicker.Parent.FindByName<CustomEntryField>("StringValueEntry");
                intEntry = customPicker.Parent.FindByName<CustomEntryField>("IntValueEntry");
                calender = customPicker.Parent.FindByName<Calender>("singleCalender");
                gridDoubleCalender = customPicker.Parent.FindByName<Microsoft.Maui.Controls.Grid>("doubleCalender");
                doubleIntValueEntry = customPicker.Parent.FindByName<Microsoft.Maui.Controls.StackLayout>("doubleIntValueEntry");
                lastTime = customPicker.Parent.FindByName<Microsoft.Maui.Controls.StackLayout>("lastTime");

            }
            if (pickerTest != null)
            {
                pickerTest.IsVisible = false;
            }
            if (stringEntry != null)
            {
                stringEntry.IsVisible = false;
            }
            if (intEntry != null)
            {
                intEntry.IsVisible = false;
            }
            if (calender != null)
            {
                calender.IsVisible = false;
            }
            if (gridDoubleCalender != null)
            {
                gridDoubleCalender.IsVisible = false;
            }
            if (doubleIntValueEntry != null)
            {
                doubleIntValueEntry.IsVisible = false;
            }
            if (lastTime != null)
            {
                lastTime.IsVisible = false;
            }
            switch(query)
            {
                // The "is" operator prefers a picker of coded-domain values when the field has
                // any. Otherwise it falls back to a text or number entry, the same as "is not".
                case "is":
                    // CollectionItem is a copy of SelectedField.DomainValues, so the "Select
                    // Value" placeholder is inserted into the copy, not into the shared collection.
                    if (((AddSetExpressionPage.SelectedField.DomainValues != null && AddSetExpressionPage.SelectedField.DomainValues.Count>0)))
                    {
                        CollectionItem = new ObservableCollection<string>(AddSetExpressionPage.SelectedField.DomainValues);
                        CollectionItem.Insert(0,"Select Value");
                        UniqueValuePicker = CollectionItem;
                        UniqueValueRightEnabled = false;
                        // Here the picker named DayPicker shows the domain values.
                        pickerTest.IsVisible = true;
                        break;
                    }
                    else if (AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower() == "string")
                    {
                        stringEntry.IsVisible = true;
                    }else
                    {
                        intEntry.IsVisible = true;
                    }
                    break;
                case "is not":
                case "is less than":
                case "is greater than":
                case "is at least":
                case "is at most":
                    // Any type other than string, dates included, gets the number entry.
                    if (AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower() == "string")
                    {
                        stringEntry.IsVisible = true;
                    }else
                    {
                        intEntry.IsVisible = true;
                    }
                    break;
                case "starts with":
                case "ends with":
                case "contains":
                case "does not contain":
                    stringEntry.IsVisible = true;
                    break;
                // Blank tests take no value, so the whole value controller is hidden.
                case "is not blank":
                case "is blank":
                    UniqueValueControllerVisible = false;
                    break;
                // The between operators need two inputs: two calendars for dates, or two number
                // entries for numbers. A string field shows neither.
                case "is between":
                case "is not between":
                    if (AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower() == "date")
                    {
                        gridDoubleCalender.IsVisible = true;
                    }

                    if (AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower() == "number")
                    {
                        doubleIntValueEntry.IsVisible = true;
                    }
                    break;
                case "is on or before":
                case "is not on":
                case "is before":
                case "is after":
                case "is on or after":
                case "is on":
                    calender.IsVisible = true;
                    break;
                case "is not in":
                case "is in":
                    calender.IsVisible = true;
                    break;
                // TimeValuePicker gets the unit list, and the lastTime stack holds the count.
                case "not in the last":
                case "in the last":
                    lastTime.IsVisible = true;
                    TimeValuePicker = IsTheLastList;
                    break;
                // Operator text that matches no case leaves every input hidden.
                default:
                break;

            }   
        }

        /// <summary>
        /// Sets the value controller's enablement from the row's operator. Each operator listed
        /// disables the right side and leaves the left side as it was. Every other operator,
        /// including "is", "is not", the comparisons and the blank tests, enables both sides.
        /// </summary>
        public void EnableOrDisableSettingsItemSource(QueryModel item)
        {
            switch (item.SelectedQuery)
            {
                case "starts with":
                case "in the last":
                case "ends with":
                case "is not in":
                case "is not on":
                case "is before":
                case "contains":
                case "is after":
                case "does not contain":
                case "is between":
                case "is not between":
                case "is on or after":
                case "is in":
                case "is on":
                case "not in the last":
                case "is on or before":
                    UniqueValueRightEnabled = false;
                    break;
                default:
                    UniqueValueRightEnabled = true;
                    UniqueValueLeftEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Writes the value for the row's operator into SelectedQueryValue as query text. The
        /// single-value operators store value as it is, the blank tests store null, and the date
        /// and range operators build text from the dateField, intField and timePicker fields. A
        /// case that finds nothing usable leaves an empty string.
        /// </summary>
        public void AssignSelectedItem(QueryModel item, string? value = null)
        {
            var selectedString = item.SelectedQuery;
           
            // Clearing first matters because several cases below append with +=. DateFieldValue is
            // reset too, so a case that does not set its own date keeps dateField1Value.
            item.SelectedQueryValue = "";
            item.DateFieldValue = dateField1Value;
            switch (selectedString)
            {
                case "is":
                    item.SelectedQueryValue = value;
                    break;
                case "is not":
                case "is less than":
                case "is greater than":
                case "is at least":
                case "is at most":
                    item.SelectedQueryValue = value;
                    break;
                case "starts with":
                case "ends with":
                case "contains":
                case "does not contain":
                    item.SelectedQueryValue = value;
                    break;
                case "is not blank":
                case "is blank":
                    item.SelectedQueryValue = null;
                    break;
                case "is between":
                case "is not between":
                    // Branches on the text of SelectedField.FieldType rather than on
                    // FieldDataTypeToDisplay. Anything other than "date" goes to the numeric
                    // branch.
                    if (AddSetExpressionPage.SelectedField.FieldType.ToString().ToLower() == "date")
                    {
                        if (!(string.IsNullOrEmpty(dateField1Value.ToString()) || string.IsNullOrEmpty(dateField2Value.ToString()))) { 

                            // With the invariant culture, "/" stays a slash whatever the
                            // device's culture.
                            item.SelectedQueryValue = dateField1Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            // The stored text has the shape "MM/dd/yyyy and MM/dd/yyyy". Both
                            // dates are also kept as DateTime values on the row.
                            item.SelectedQueryValue += " and ";
                            item.SelectedQueryValue += dateField2Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            item.DateFieldValue = dateField1Value;
                            item.DateFieldValueSecondary = dateField2Value;
                        }
                    }
                    else
                    {
                        // Both numbers must be non-empty. For example, "10" and "20" give "10 and
                        // 20". The text is not parsed, so any characters typed are passed through.
                        if (!(string.IsNullOrEmpty(intField1Value) || string.IsNullOrEmpty(intField2Value)))
                        {
                            item.SelectedQueryValue += intField1Value;
                            item.SelectedQueryValue += " and ";
                            item.SelectedQueryValue += intField2Value;
                        }
                    }
                    break;
                case "is on or before":
                case "is not on":
                case "is before":
                case "is not in":
                case "is after":
                case "is on or after":
                case "is on":
                case "is in":
                    // Single-date operators store one date in the same invariant MM/dd/yyyy form.
                    // DateFieldValue already holds dateField1Value from the reset above.
                    if (!string.IsNullOrEmpty(dateField1Value.ToString()))
                        item.SelectedQueryValue += dateField1Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "not in the last":
                case "in the last":
                    // Needs both a count and a unit. For example, value "3" with timePicker "days"
                    // stores "3 days".
                    if (!(string.IsNullOrEmpty(value)) && timePicker != null)
                    {
                        item.SelectedQueryValue += value;
                        item.SelectedQueryValue = item.SelectedQueryValue + " " + timePicker;
                        // Offline, the period is turned into a DateTime here when value parses as
                        // a number in the current culture; otherwise DateFieldValue keeps its reset
                        // value. Months and years use
                        // int.Parse, so "1.5" throws for those units while minutes, hours, days
                        // and weeks accept it. For example, "2 weeks" adds 14 days. An unmatched
                        // unit leaves newDate at DateTime.Now.
                        if (FieldSeeker.Models.AppSetting.IsOffline && double.TryParse(value, out double intTime))
                        {
                            DateTime newDate = DateTime.Now;
                            switch (timePicker)
                            {
                                case "minutes":
                                    newDate = newDate.AddMinutes(intTime);
                                    break;
                                case "hours":
                                    newDate = newDate.AddHours(intTime);
                                    break;
                                case "days":
                                    newDate = newDate.AddDays(intTime);
                                    break;
                                case "weeks":
                                    newDate = newDate.AddDays(intTime * 7);
                                    break;
                                case "months":
                                    newDate = newDate.AddMonths(int.Parse(value));
                                    break;
                                case "years":
                                    newDate = newDate.AddYears(int.Parse(value));
                                    break;
                            }

                            item.DateFieldValue = newDate;
                        }
                    }
                    break;
            }   
        }

        /// <summary>
        /// Rebuilds the operator list after a field is picked. Sender must be a CustomPicker whose
        /// Parent holds a CustomPicker named StatusPicker, and AddSetExpressionPage.SelectedField
        /// must already be the new field. Numbers get QueriesNumber with the number entry, strings
        /// get QueriesString with the text entry, and every other type gets QueriesDate with the
        /// single date picker.
        /// </summary>
        public void CheckAndAssignQueryDataSource(object sender)
        {
            // selected picker object
            CustomPicker pickerSender = (CustomPicker)sender;


            //variable for other query picker
            var otherPicker = pickerSender.Parent.FindByName<CustomPicker>("StatusPicker");

            string? type = AddSetExpressionPage.SelectedField.FieldDataTypeToDisplay.ToLower();

            StatusItemSource = new ObservableCollection<string>();
            StatusItemSource.Add("Select Status");
            StringEntryVisible = IntEntryVisible = SingleDatePickerVisible = false;
            if (type == "number")
            {
                foreach (var item in AppConstant.QueriesNumber)
                {
                    StatusItemSource.Add(item);
                }
                IntEntryVisible = true;
            }
            else if (type == "string")
            {
                foreach (var item in AppConstant.QueriesString)
                {
                    StatusItemSource.Add(item);
                }
                StringEntryVisible = true;
            }
            else
            {
                foreach (var item in AppConstant.QueriesDate)
                {
                    StatusItemSource.Add(item);
                }
                SingleDatePickerVisible = true;
            }

            // The list is set directly on the StatusPicker control rather than through
            // StatusPickerItems. Index 1 selects the first real operator after "Select Status".
            otherPicker.Items = StatusItemSource;
            this.StatusSelectedIndex = 1;
        }

        /// <summary>
        /// Fills the label from a relative-date choice; any text not listed is copied as it is. In
        /// the MM/dd/yyyy formats, "/" stands for the current culture's date separator, so Replace
        /// yields dashes only where that separator is a slash.
        /// </summary>
        public void AssignPickerSelectedItem(CustomEntryField label, string item)
        {
            
            switch (item)
            {
                case "today":
                    label.Text = DateTime.Today.Date.ToString("MM/dd/yyyy").Replace("/", "-");
                    break;
                case "yesterday":
                    label.Text = DateTime.Today.AddDays(-1).Date.ToString("MM/dd/yyyy").Replace("/", "-");
                    break;
                case "tomorrow":
                    label.Text = DateTime.Today.AddDays(1).Date.ToString("MM/dd/yyyy").Replace("/", "-");
                    break;
                case "this week":
                    var cul = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // Counts the days back to the culture's first day of the week, wrapped into 0
                    // to 6. Wednesday with a Sunday start gives (7 + 3 − 0) % 7 = 3, the Sunday
                    // three days earlier. Sunday with a Monday start gives (7 + 0 − 1) % 7 = 6.
                    var diff = (7 + (DateTime.Today.DayOfWeek - cul.DateTimeFormat.FirstDayOfWeek)) % 7;
                    label.Text = DateTime.Today.AddDays(-1 * diff).Date.ToString("MM/dd/yyyy").Replace("/", "-");
                    break;
                case "this month":
                    // The first day of the month is formatted with the culture's general
                    // date-and-time pattern rather than MM/dd/yyyy, and then slashes are swapped
                    // for dashes.
                    label.Text = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToString().Replace("/", "-");
                    break;
                case "this quarter":
                    // Works out the quarter from the month with integer division. August (8) gives
                    // (8 − 1) / 3 + 1 = 3, whose first month is (3 − 1) × 3 + 1 = 7, July.
                    var quarterNumber = (DateTime.Today.Month - 1) / 3 + 1;
                    var firstDateOfQuarter = new DateTime(DateTime.Today.Year, (quarterNumber - 1) * 3 + 1, 1);
                    label.Text = firstDateOfQuarter.ToString().Replace("/", "-");
                    break;
                case "this year":
                    label.Text = new DateTime(DateTime.Today.Year, 1, 1).ToString().Replace("/", "-");
                    break;
                // "the Date" leaves the label unchanged.
                case "the Date":
                     break;
                default:
                    label.Text = item;
                    break;
            }
           
        }

        #region AddNewSet/DeleteSet
        /// <summary>
        /// Appends an empty row that shares FeatureQueryResult. It then relabels all rows from
        /// "Expression 1", so the labels stay consecutive, and shows the delete button on each.
        /// </summary>
        public void AddNewSet()
        {
            QueryModels.Add(new QueryModel() {FeatureQueryResult = FeatureQueryResult });

            int num = 1;
            foreach (var item in QueryModels)
            {
                item.ExpressionValue = $"Expression {num}";
                item.ShouldShowDeleteButton = true;
                num++;
            }
        }

        /// <summary>
        /// Removes the row, relabels the rest from "Expression 1" and shows every delete button
        /// again. When exactly two rows remain, the buttons are hidden, so a pair cannot be reduced
        /// further through them. A row that is not in the list makes Remove return false, but the
        /// relabelling still runs.
        /// </summary>
        public void DeleteSet(QueryModel sender)
        {
            var deletedQueryModel = sender;
                QueryModels.Remove(deletedQueryModel);
                int num = 1;
                foreach (var item in QueryModels)
                {
                    item.ExpressionValue =$"Expression {num}";
                    item.ShouldShowDeleteButton = true;
                    num++;
                }

                if (QueryModels.Count == 2)
                {
                    foreach (var item in QueryModels)
                    {
                        item.ShouldShowDeleteButton = false;
                    }
                }
        }
        #endregion
        
    }
     

}
