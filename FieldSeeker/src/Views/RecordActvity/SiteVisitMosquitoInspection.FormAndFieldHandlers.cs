using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Reflection;
using static FieldSeekerMAUI.Helpers.Common;
using Common = FieldSeekerMAUI.Helpers.Common;
#nullable disable

namespace FieldSeeker.Views.RecordActvity;

/// <summary>
/// A class representing the site visit mosquito inspection page.
/// </summary>
public partial class SiteVisitMosquitoInspection : ContentPage
{
	/// <summary>
	/// Event handler for when the page appears on the screen.
	/// </summary>
	protected override async void OnAppearing()
	{
		base.OnAppearing();
		AppSetting.isSymbologyRequired = true;

		// If the treatment draw has been saved, update the next action date scheduled control (if any) based on the product duration
		if (AppSetting.IsTreatmentDrawSave)
		{
			// The flag is cleared first so the date is pushed forward only once per saved
			// treatment draw, not on every later appearance.
			AppSetting.IsTreatmentDrawSave = false;
			double days = 0;

			// Get the product duration from the last inspection treatment detail
			if (AppSetting.InspectionTreatmentDetailList != null && AppSetting.InspectionTreatmentDetailList.Count > 0)
			{
				// The next action date uses the product duration of the most recently added
				// treatment. A null productDuration converts to 0, so the date becomes today.
				days = Convert.ToDouble(AppSetting.InspectionTreatmentDetailList[AppSetting.InspectionTreatmentDetailList.Count - 1]["productDuration"]);
			}

			// Find the appropriate CustomDateTimePicker control and update its date value
			List<CustomDateTimePicker> customDateTimePicker = new List<CustomDateTimePicker>();

			foreach (var item in MainFormLayout.Children)
			{
				if (item.GetType().Name == "CustomDateTimePicker")
				{
					CustomDateTimePicker picker = ((CustomDateTimePicker)item);
					// Only the next-action picker that allows null and is editable is moved, and
					// the match is case-sensitive against the ClassId built in CreateFeaturesForm.
					if (picker.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || picker.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True")
					{
						customDateTimePicker.Add((CustomDateTimePicker)item);
					}
				}
			}

			if (customDateTimePicker.Count > 0)
			{
				DateTime inspectionDate = DateTime.Now;
				inspectionDate = inspectionDate.AddDays(days);

				foreach (var n in customDateTimePicker)
				{
					if (n != null)
					{
						var customDateTimePickern = n;
						// The new date is the current time plus the duration, e.g. now plus 14
						// days when productDuration is 14.
						customDateTimePickern.DateValue = DateTime.Now.AddDays(days);
					}
				}
			}
		}

		// If the user is on the attribute page, don't do anything
		if (onAttributePage)
		{
			// Coming back from the attribute page keeps the current values. The flag is cleared so
			// the next appearance restores state as usual.
			onAttributePage = false;
		}
		else
		{
			await Task.Delay(300);
			IsUpdate = false;

			// The snapshot of Common.Attributes is taken before the restore below overwrites it.
			// On later appearances this snapshot becomes _tempAttributes.
			Dictionary<string, object> tempattibutes = new Dictionary<string, object>();

			// If Common.Attributes is not empty, copy it to a temporary attribute dictionary
			if (Common.Attributes != null && Common.Attributes.Count > 0)
			{
				tempattibutes.Clear();
				foreach (var SpecialValues in Common.Attributes)
				{
					tempattibutes.Add(SpecialValues.Key, SpecialValues.Value);
				}
			}

			// If SVTrue is false and _tempAttributes is not empty, copy it to Common.Attributes
			if (!AppSetting.SVTrue && AppSetting._tempAttributes != null && AppSetting._tempAttributes.Count > 0)
			{
				Common.Attributes.Clear();
				foreach (var SpecialValues in AppSetting._tempAttributes)
				{
					Common.Attributes.Add(SpecialValues.Key, SpecialValues.Value);
				}
			}

			// If SubmitTreatmentDraw is true, reset it to false and update the LblTreatmentsCount text
			if (AppSetting.SubmitTreatmentDraw)
			{
				AppSetting.SubmitTreatmentDraw = false;
				LblTreatmentsCount.Text = AppSetting.InspectionTreatmentDetailList.Count().ToString();
			}

			// Set SVTrue to true and update _tempAttributes
			if (AppSetting.SVTrue)
			{
				// On every appearance after the first, the pre-restore snapshot is kept as the
				// values to restore next time.
				AppSetting._tempAttributes = tempattibutes;
			}

			AppSetting.SVTrue = true;

			// If _tempObjPickerHelperList is not empty, copy it to ObjPickerHelperList
			if (AppSetting._tempObjPickerHelperList != null && AppSetting._tempObjPickerHelperList.Count > 0)
			{
				Common.ObjPickerHelperList.Clear();
				foreach (var item in AppSetting._tempObjPickerHelperList)
				{
					Common.ObjPickerHelperList.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Clears the related data when the page disappears.
	/// </summary>
	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		// Related data is cleared only when RtwRelatedData marks it as loaded for this page.
		if (AppSetting.RtwRelatedData && AppSetting.RelatedData != null)
		{
			AppSetting.RelatedData.Clear();
			AppSetting.RtwRelatedData = false;
		}
	}

	/// <summary>
	/// Gets the related data for the feature layer and populates the labels displaying the count of related data for each relationship.
	/// </summary>
	private void GetRelatedData()
	{
		try
		{
			// Both relationship keys must be present. A missing key throws KeyNotFoundException
			// into the catch, and the counts stay as they were.
			if (RelatedDataInfo != null && RelatedDataInfo.Count != 0)
			{
				TreatmentData = RelatedDataInfo[AppSetting.Field.TreatmentDataKey];
				SampleData = RelatedDataInfo[AppSetting.Field.SampleDataKey];
			}
			// A count of zero leaves the label text as is, which is "0" when the label was just
			// created.
			if (TreatmentData != null && TreatmentData.Count > 0)
			{
				LblTreatmentsCount.Text = TreatmentData.Count.ToString();
			}
			if (SampleData != null && SampleData.Count > 0)
			{
				LblSampleDetailsCount.Text = SampleData.Count.ToString();
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method binds the form with the data.
	/// </summary>
	public async void BindForm()
	{
		CustomizeSiteVisitMosquitoInspection();
		// IsUpdate is cleared once the form is built, so the form starts as unchanged. The change
		// handlers set it back to true.
		IsUpdate = false;
	}

	// Another code base's form builder/binder on a field model that exists nowhere; BindForm uses CustomizeSiteVisitMosquitoInspection (.BuildForm), binding uses togglecontrol (.FillAndEnableForm).
#if OTHER_CODEBASE_FORM
	/// <summary>
	/// This method creates the form elements
	/// </summary>

	public async Task CreateFeaturesForm()
	{
		try
		{
			StackLayout stackFlex = new StackLayout();

			Esri.ArcGISRuntime.ArcGISServices.RelationshipInfo data = AppSetting.Field.RelationshipInfoList.Where(x => x.Name == AppSetting.Field.TreatmentFieldName).FirstOrDefault();
			if (data != null)
			{
				objLabel = new Label
				{
					Text = "Treatments",
					TextColor = Color.FromArgb("252632"),
					FontFamily = "PoppinsMedium",
					FontSize = AppSetting.LabelFontSize,
					FontAttributes = FontAttributes.Bold,
					Style = (Style)Application.Current.Resources["Headline"]
				};
				objLabel.SetAppThemeColor(Label.TextColorProperty, Colors.White, Color.FromArgb("252632"));



				var verticalStackLayout = new StackLayout() { Padding = new Thickness(0, 0, 0, 0) };
				verticalStackLayout.BindingContext = data;
				verticalStackLayout.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => ToolTip(verticalStackLayout, data.Name, data.Description)) });
			}

			var layoutBorder = new StackLayout() { Padding = new Thickness(15, 15), Spacing = 0 };
			// Common.Attributes is emptied first so that rebuilding the form does not hit
			// duplicate keys in the Add below.
			if (Common.Attributes.Count != 0)
			{
				Common.Attributes.Clear();
			}

			List<Controls.CustomEntryField> lstDistNums = new List<Controls.CustomEntryField>();

			// Only the leading attributes become controls. The last 7 entries are left out for
			// supervisors and the last 2 for everyone else, so this depends on the dictionary's
			// insertion order. With 30 attributes a supervisor sees 23 fields and others see 28.
			// If the count is smaller than the number skipped, Take gets a negative count and
			// builds nothing.
			foreach (var att in Attributes.Take(Attributes.Count - (AppSetting.IsSupervisor ? 7 : 2)))
			{
				// Common.Attributes is filled with upper-cased keys before each control is built.
				// The date handler at 304 and the validation code look values up by these keys.
				// Add throws on a duplicate, so two keys that differ only in case would end the
				// build in the catch below.
				Common.Attributes.Add(att.Key.ToUpper(), att.Value);
				string ControlType = Common.GetControlType(att.Key.ToUpper());
				switch (ControlType)
				{
					case "TextBox":
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
							var textEditor = Common.CreateEditorWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Default, Color.FromArgb("DADADA"), 45, false }, null, att.Value);
							layoutBorder.Children.Add(textEditor);
							textEditor.TextChanged += ObjEditor_TextChanged;
						}
						break;
					case "Date":
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
							DateTime defaultDate;
							TimeSpan defaultTime;
							if (att.Key.ToUpper().EndsWith("DATESCHEDULED"))
							{
								var fieldName = att.Key.Split('_')[0] + "_TIMESCHEDULED";
								// The time field's name is built from the part of the key before
								// the first '_' plus "_TIMESCHEDULED". A key "X_DATESCHEDULED"
								// reads "X_TIMESCHEDULED", and that attribute must exist and hold
								// a DateTime or the cast throws. A value already in
								// ObjAttributesValueDictionary takes priority. If parsing fails,
								// defaultDate stays DateTime.MinValue.
								DateTime.TryParse(ObjAttributesValueDictionary.ContainsKey(att.Key.ToUpper()) ? ObjAttributesValueDictionary[att.Key.ToUpper()].ToString() : $"{((DateTime)Attributes[att.Key]).ToString("MM/dd/yyyy")} {((DateTime)Attributes[fieldName]).ToString("hh:mm tt")}", out defaultDate);
								TimeSpan.TryParse(defaultDate.ToString("hh\\:mm"), out defaultTime);
							}
							else
							{
								// Other date fields take only the date part, and their time starts
								// at 00:00.
								DateTime.TryParse(ObjAttributesValueDictionary.ContainsKey(att.Key.ToUpper()) ? ObjAttributesValueDictionary[att.Key.ToUpper()].ToString() : ((DateTime)Attributes[att.Key]).ToString("MM/dd/yyyy"), out defaultDate);
								TimeSpan.TryParse("00:00", out defaultTime);
							}
							// ClassId has the form KEY-Date-allowNull-isEditable, with the two
							// flags read by reflection from the attribute value, e.g.
							// "NEXTACTIONDATESCHEDULED-Date-True-True". OnAppearing, the handler
							// at 304 and BindInformationDataToForm all match or split on this
							// exact text. Changing the format breaks all three.
							var dtPicker = new CustomDateTimePicker()
							{
								CompareStartDate = MiniStartDate,
								TypeBinding = new Type[] { typeof(DateTimePickerWithRightAlignment), typeof(CustomTimePick) },
								DateTimeSeparatorFirstLetter = "",
								DateTimeSuffix = "",
								TimeTextStyle = (Style)Application.Current.Resources["Headline"],
								DateValue = defaultDate,
								TimeValue = defaultTime,
								SetTimeNullOnCancel = (att.Key)?.ToUpper() == "FINISHDATE",
								ClassId = att.Key.ToUpper() + "-Date-" + att.Value.GetType().GetProperty("allowNull", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(att.Value, null) + "-" + att.Value.GetType().GetProperty("isEditable", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(att.Value, null),
								TopBorderIsVisible = false,
								BottomBorderFlag = false,
								BottomBorderIsVisible = false,
								BackgroundColor = Color.FromArgb("DADADA"),
								BorderColor = Color.FromArgb("DADADA"),
								Shadow = null,
								DatePickerPlaceholder = att.Key,
								PickerDate = DateTimePickerWithRightAlignment.DateProperty,
								PickerTime = CustomTimePick.TimeProperty,
								DateFormat = "MM/dd/yyyy",
								TimeFormat = "hh:mm tt",
								MinimumHeightRequest = 42,
								TextAlignment = TextAlignment.Start,
								PlaceholderColor = Color.FromArgb("999DAE"),
								LabelMargin = new Thickness(Convert.ToDouble(13), 0, 0, 0),
								LabelFontSize = 16,
								PickerMargin = new Thickness(-8, -6, 0, -6)
							};
							dtPicker.SetAppThemeColor(CustomDateTimePicker.TextColorProperty, Colors.Black, Colors.White);
							// The start picker is not added to layoutBorder directly. Like the
							// others, it is placed through CreateFrameLayout at 323. Only the
							// finish and other date pickers go through the direct add at 321 as
							// well. In info mode STARTDATE takes the else path and gets the
							// generic handlers.
							if ((att.Key)?.ToUpper() == "STARTDATE" && !IsAvailableInInfoMode)
							{
								StartDateTimePicker = dtPicker;
								SetStartDateTimePicker(dtPicker, att);
								// ChildItems follows the TypeBinding order, so index 0 is the
								// DateTimePickerWithRightAlignment and index 1 is the
								// CustomTimePick.
								CustomTimePick b = (CustomTimePick)dtPicker.ChildItems[1];
								b.PropertyChanged += StartTimePicker_PropertyChanged;
							}
							else
							{
								if ((att.Key)?.ToUpper() == "FINISHDATE")
								{
									EndDateTimePicker = dtPicker;

									CustomTimePick b = (CustomTimePick)dtPicker.ChildItems[1];
									b.PropertyChanged += EndTimePicker_PropertyChanged;
									DateTimePickerWithRightAlignment a = (DateTimePickerWithRightAlignment)dtPicker.ChildItems[0];
									a.DateSelected += EndDatePicker_DateChanged;
								}
								else
								{

									DateTimePickerWithRightAlignment alignment = (DateTimePickerWithRightAlignment)dtPicker.ChildItems[0];

									dtPicker.PropertyChanged += (_, e) =>
									{
										var attributeValue = Common.Attributes[((Element)_).ClassId.Split("-Date-")[0]];
										var isDateClass = ((Element)_).ClassId.Contains("Date-True-True");
										if (attributeValue is null && isDateClass)
										{
											if (e.PropertyName == CustomDateTimePicker.DateValueProperty.PropertyName
												&& !((CustomDateTimePicker)_).DateIsNull) ((CustomDateTimePicker)_).DateIsNull = true;

											if (e.PropertyName == CustomDateTimePicker.TimeValueProperty.PropertyName
												&& !((CustomDateTimePicker)_).TimeIsNull) ((CustomDateTimePicker)_).TimeIsNull = true;
										}
									};

									alignment.DateSelected += StartDatePicker_DateChanged;
								}

								layoutBorder.Children.Add(dtPicker);
							}
							Common.CreateFrameLayout(dtPicker, layoutBorder);
						}
						break;
					case "Phone":
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper() + (att.Key.ToUpper().Contains("DISTRICT") ? "(NUMBER)" : ""), false, 0));
							var DistNumEntry = Common.CreateEntryWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Numeric, Color.FromArgb("DADADA"), 45, true }, null, att.Value);
							DistNumEntry.TextChanged += ObjEntry_TextChanged;
							layoutBorder.Children.Add(DistNumEntry);
							// Only entries created while InspectedByKey is present are collected,
							// for the leader district fill at 871.
							if (Attributes.ContainsKey(Common.Field.SecondaryMosquitoInspectionInfo.InspectedByKey))
							{
								lstDistNums.Add(DistNumEntry);
							}
						}
						break;
					case "SwitchCell":
						{
							var switchtoggle = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0 };
							switchtoggle.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);
							switchtoggle.Children.Add(new Label()
							{
								Text = att.Key.ToUpper(),
								TextColor = Color.FromArgb("000000"),
								FontFamily = "PoppinsRegular",
								FontSize = AppSetting.SwitchLabelFontSize,
								Style = (Style)Application.Current.Resources["SubHeadline"],
								Margin = new Thickness(12, -10, 0, 0),
								WidthRequest = 220,
								MinimumWidthRequest = 220,
								VerticalTextAlignment = TextAlignment.Center
							});

							// The switch ClassId records the key and the starting state, e.g.
							// "KEY-true". Readers split on '-' and take part 0 as the key.
							var switchCell = new Switch() { ClassId = att.Key + "-" + ((bool)att.Value ? "true" : "false"), HorizontalOptions = LayoutOptions.CenterAndExpand, IsToggled = (bool)att.Value, AutomationId = att.Key };
							switchCell.Toggled += Cell_OnChanged;

							var grid = new Grid() { VerticalOptions = LayoutOptions.Center, Padding = new Thickness(0, 15), MinimumHeightRequest = 60, RowSpacing = 0, ColumnSpacing = 0, HorizontalOptions = LayoutOptions.EndAndExpand };
							var gripStrockLabel = new Label() { HeightRequest = 38 };
							gripStrockLabel.SetAppThemeColor(Label.BackgroundColorProperty, Colors.Gray.WithAlpha(0.3f), Colors.Gray.WithAlpha(0.3f));
							var gripStrockView = new StackLayout() { VerticalOptions = LayoutOptions.Center, MinimumHeightRequest = 20, Padding = new Thickness(8, 8) };
							var gripLabel = new Label() { HeightRequest = 36, WidthRequest = 36 };
							gripLabel.SetAppThemeColor(Label.BackgroundColorProperty, Colors.White, Colors.Black);
							var gripView = new StackLayout() { VerticalOptions = LayoutOptions.Center, MinimumHeightRequest = 20, Padding = new Thickness(8, 8) };

							grid.Add(gripStrockLabel, 0, 0);
							grid.Add(gripStrockView, 0, 0);

							gripView.Children.Add(switchCell);
							gripView.Children.Add(gripLabel);
							grid.Add(gripView, 0, 0);

							var parentGrid = new Grid() { Padding = new Thickness(10, 0), ColumnSpacing = 0, RowSpacing = 0, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
							parentGrid.BackgroundColor = Color.FromArgb("DADADA");
							parentGrid.SetAppThemeColor(BackgroundColorProperty, Color.FromArgb("DADADA"), Color.FromArgb("343434"));
							parentGrid.Add(switchtoggle, 0, 0);
							parentGrid.Add(grid, 0, 0);
							layoutBorder.Children.Add(parentGrid);
						}
						break;
					case "ValueList":

						List<string> ObjPickerItems = new List<string>();

						// Step 1: Check if CodedValue is not null, if so, proceed with the ObjPicker
						if (Common.Field.Domains.ContainsKey(att.Key.ToUpper()) && Common.Field.Domains[att.Key.ToUpper()].CodedValue != null)
						{
							ObjPickerItems = Common.Field.Domains[att.Key.ToUpper()]
							.CodedValue
							.OrderBy(codedValue => codedValue.Name)
							.Select(codedValue => codedValue.Name)
							.ToList();
						}

						// The "Select <key>" entry sits at index 0, so real choices start at 1 and
						// SelectedIndex 0 shows the prompt. ObjPicker_SelectedIndexChanged tests
						// for the "Select" prefix, and the +1 at 1330 skips this entry.
						ObjPickerItems.Insert(0, "Select " + att.Key);

						// ClassId is DomainName-KEY-IsVisibleInInfoMode-IsEditableInInfoMode.
						// BindInformationDataToForm expects exactly four hyphen-separated parts
						// and reads part 2 as visibility, so a hyphen in a domain name or key puts
						// the picker outside that check. Only the SITECONDITION domain is
						// non-mandatory.
						CustomPicker ObjPicker = new()
						{
							TypeBinding = typeof(CustomPicker),
							Title = att.Key,
							TitleColor = Color.FromArgb("21252B"),
							FontSize = AppSetting.LabelFontSize,
							FontFamily = "PoppinsRegular",
							ItemsSource = ObjPickerItems,
							Margin = new Thickness(0),
							ClassId = Common.Field.Domains[att.Key.ToUpper()].Name + "-" + att.Key.ToUpper() + "-" + AppSetting.Field.IsVisibleInInfoMode + "-" + AppSetting.Field.IsEditableInInfoMode,
							MinimumHeightRequest = 42,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							CanClear = false,
							MinimumWidthRequest = 200,
							IsBottomBorderVisible = false,
							IsTopBorderVisible = false,
							BackgroundColor = Color.FromArgb("DADADA").WithAlpha(0.33f),
							IsMandatory = Common.Field.Domains[att.Key.ToUpper()].Name.ToString().ToUpper() == "SITECONDITION" ? false : true,
							Mode = PickerMode.Dropdown,
							PlaceholderColor = Color.FromArgb("AEAEAE"),
							FontColor = Color.FromArgb("AEAEAE"),
							LabelMargin = new Thickness(13, 0, 0, 0),
							LabelFontSize = 16,
							SelectedIndex = 0,
							PickerStyle = null,
							NarrowLine = true,
							LabelFontColor = Color.FromArgb("AEAEAE")
						};

						// Set the picker font color using AppThemeColor
						ObjPicker.SetAppThemeColor(CustomPicker.FontColorProperty, Colors.LightGray, ColorConstants.DarkText);
						ObjPicker.SelectedIndexChanged += ObjPicker_SelectedIndexChanged;
						layoutBorder.Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { ObjPicker }, Margin = new Thickness(0) });

						break;
					case "Entry_16":
						layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						var entry16 = Common.CreateEntryWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Numeric, Color.FromArgb("DADADA"), 45, true }, null, att.Value);
						entry16.TextChanged += OnEntry_16TypeChanged;
						layoutBorder.Children.Add(entry16);
						break;
					case "Entry_32":
						layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						var entry32 = Common.CreateEntryWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Numeric, Color.FromArgb("DADADA"), 45, true }, null, att.Value);
						entry32.TextChanged += OnEntry_32TypeChanged;
						layoutBorder.Children.Add(entry32);
						break;
					case "Entry_Float":
						// This field gets no control and is skipped, though its value was already
						// added to Common.Attributes above.
						if (att.Key.ToUpper() == "SURVEILLANCEDATADATASHEETIDOCCUR")
						{
							continue;
						}
						// The two acreage fields get an "(ACRES)" suffix on the label only. Their
						// entry ClassId still starts with TOTALACRES or ACRESBREEDING, which
						// AcresBreedingValidation matches.
						if (att.Key.ToUpper() == "TOTALACRES" || att.Key.ToUpper() == "ACRESBREEDING")
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper() + " (ACRES)", false, 0));
						}
						else
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						}
						var entryFloat = Common.CreateEntryWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Default, Color.FromArgb("DADADA"), 45, false }, null, att.Value);
						entryFloat.TextChanged += OnFloatEntry_TextChanged;
						layoutBorder.Children.Add(entryFloat);
						break;
					case "Entry":
						// FIELDTECHSECUROBJECTID gets no control, and its value stays only in
						// Common.Attributes.
						if (att.Key.ToUpper() == "FIELDTECHSECUROBJECTID")
						{
							continue;
						}
						if (att.Key.ToUpper() == "NUMBERTIRESWATER")
						{
							layoutBorder.Children.Add(Common.CreateLabel("NUMBER OF TIRES", false, 0));
						}
						else
						{
							layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						}
						var entry = Common.CreateEntryWidget(new object[] { true, false, false, false, 0, 0, FontAttributes.None, 180, Keyboard.Default, Color.FromArgb("DADADA"), 45, true }, null, att.Value);
						entry.TextChanged += ObjEntry_TextChanged;
						layoutBorder.Children.Add(entry);
						break;
					case "subtype":
						//sub type control
						layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						// The choices come from the first subtype's domain for this key, and
						// subtypes[0] and that domain entry must exist. The result is used as a
						// List<CodedValue>, and a different type becomes null at the as-cast.
						var subtypedata = Common.Field.Subtypes![0].Domain![att.Key]!.Value();
						List<Esri.ArcGISRuntime.Data.CodedValue> subtypes = subtypedata as List<Esri.ArcGISRuntime.Data.CodedValue>;
						// Non-supervisors and supervisors get the same label-plus-chip layout
						// built from separate objects. Both paths end in continue, which skips the
						// daily-message check below. The attribute is already in
						// Common.Attributes.
						if (!AppSetting.IsSupervisor)
						{
							var btnCheck = new CustomLabel
							{
								Text = "Select",
								ClassId = "FFC31E,36AD54,D2121F",
								Link = subtypes,
								Padding = new Thickness(0, 0, 0, 16),
								TextColor = Color.FromArgb("21252B"),
								FontFamily = "PoppinsRegular",
								FontSize = AppSetting.LabelFontSize,
								Margin = new Thickness(0),
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Style = (Style)Application.Current.Resources["Body"]
							};
							btnCheck.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => RefreshCheckMenus(null, subtypes, btnCheck)) });
							Grid mainGrid = new Grid();
							Grid.SetRow(btnCheck, 0);
							mainGrid.Children.Add(btnCheck);
							var borderGrid = new Grid
							{
								ColumnDefinitions =
							{
								new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Absolute)},
								new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Auto)},
								new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Star)},
							}
							};
							Grid.SetRow(borderGrid, 1);

							var InnerScrollView = new ScrollView
							{
								Orientation = ScrollOrientation.Horizontal,
								VerticalOptions = LayoutOptions.Start,
								HorizontalScrollBarVisibility = ScrollBarVisibility.Never
							};
							// The chip grid starts with Opacity 0, so the chips are laid out but
							// invisible until something raises the opacity.
							var gridNew = new Grid() { VerticalOptions = LayoutOptions.Start, BackgroundColor = Colors.Red, Padding = new Thickness(0, 4), Opacity = 0, HorizontalOptions = LayoutOptions.Start };

							// FieldTags starts as subtypes.Count null slots, and the buttons are
							// appended after them. With 3 subtypes the list holds 6 entries,
							// indices 0–2 null and 3–5 the buttons. Anything reading FieldTags
							// must allow for the nulls.
							ControlExtensions.FieldTags = new Button[subtypes.Count].ToList();
							for (int i = 0; i < subtypes.Count; i++)
							{
								var fieldInspection = new Button()
								{
									Text = subtypes[i].Name,
									HorizontalOptions = LayoutOptions.Start,
									VerticalOptions = LayoutOptions.Start,
									BackgroundColor = Color.FromArgb("D2121F"),
									TextColor = Colors.White,
									Padding = new Thickness(6, 0),
									Margin = new Thickness(10, 10),
									FontFamily = "PoppinsRegular",
									FontSize = AppSetting.LabelButtonFontSize,
									MinimumHeightRequest = 38,
									BorderColor = Color.FromArgb("D2121F"),
									BorderWidth = 1,
									CornerRadius = 20,
									IsEnabled = true,
								};
								ControlExtensions.FieldTags.Add(fieldInspection);
								fieldInspection.Clicked += FieldLevelInspection_Clicked;
								var labelwidth = Common.GetLabelWidth(subtypes[i].Name, fieldInspection);
								// The text is measured per chip. Past 215 the button is widened to
								// the measured width and drops to font size 15, otherwise it stays
								// at 16. A 240-wide name gives WidthRequest 240 and size 15.
								if (labelwidth > 215)
								{
									fieldInspection.WidthRequest = labelwidth;
								}
								fieldInspection.FontSize = (labelwidth > 215) ? 15 : 16;
								gridNew.Add(fieldInspection);
							}
							InnerScrollView.Content = gridNew;
							borderGrid.Add(InnerScrollView);
							mainGrid.Children.Add(borderGrid);

							//checkbox control
							Grid mainGridRev = new Grid();
							Grid.SetRow(mainGrid, 0);
							mainGridRev.Children.Add(mainGrid);
							layoutBorder.Children.Add(mainGridRev);
							continue;
						}

						// code of the Multi select pickler
						CustomLabel subCheck = new CustomLabel
						{
							Text = "Select",
							ClassId = "FFC31E,36AD54,D2121F",
							Link = subtypes,
							Padding = new Thickness(0, 0, 0, 16),
							TextColor = Color.FromArgb("21252B"),
							FontFamily = "PoppinsRegular",
							FontSize = AppSetting.LabelFontSize,
							Margin = new Thickness(0),
							HorizontalOptions = LayoutOptions.FillAndExpand,
							Style = (Style)Application.Current.Resources["Body"]
						};
						subCheck.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => RefreshCheckMenus(null, subtypes, subCheck)) });
						Grid subCheckGrid = new Grid();
						Grid.SetRow(subCheck, 0);
						subCheckGrid.Children.Add(subCheck);

						var subInnerGrid = new Grid
						{
							ColumnDefinitions =
						{
							new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Absolute)},
							new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Auto)},
							new ColumnDefinition() {Width = new GridLength(0, GridUnitType.Star)},
						}
						};
						Grid.SetRow(subInnerGrid, 1);
						var subInnerScroll = new ScrollView
						{
							Orientation = ScrollOrientation.Horizontal,
							VerticalOptions = LayoutOptions.Start,
							HorizontalScrollBarVisibility = ScrollBarVisibility.Never
						};

						Grid gridsubtypenew = new Grid() { VerticalOptions = LayoutOptions.Start, BackgroundColor = Colors.Red, Padding = new Thickness(0, 4), Opacity = 0, HorizontalOptions = LayoutOptions.Start };

						// Same rule as the other branch: with n subtypes, FieldTags holds n nulls
						// followed by the n buttons.
						ControlExtensions.FieldTags = new Button[subtypes.Count].ToList();
						for (int i = 0; i < subtypes.Count; i++)
						{
							var fieldInspection = new Button()
							{
								Text = subtypes[i].Name,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								BackgroundColor = Color.FromArgb("D2121F"),
								TextColor = Colors.White,
								Padding = new Thickness(6, 0),
								Margin = new Thickness(10, 10),
								FontFamily = "PoppinsRegular",
								FontSize = AppSetting.LabelButtonFontSize,
								MinimumHeightRequest = 38,
								BorderColor = Color.FromArgb("D2121F"),
								BorderWidth = 1,
								CornerRadius = 20,
								IsEnabled = true,
							};

							ControlExtensions.FieldTags.Add(fieldInspection);
							fieldInspection.Clicked += FieldLevelInspection_Clicked;
							var labelwidth = Common.GetLabelWidth(subtypes[i].Name, fieldInspection);
							if (labelwidth > 215)
							{
								fieldInspection.WidthRequest = labelwidth;
							}
							fieldInspection.FontSize = (labelwidth > 215) ? 15 : 16;
							gridsubtypenew.Add(fieldInspection);
						}
						subInnerScroll.Content = gridsubtypenew;
						subInnerGrid.Add(subInnerScroll);
						subCheckGrid.Children.Add(subInnerGrid);

						//checkboxcode
						Grid subCheckGridRev = new Grid();
						Grid.SetRow(subCheckGrid, 0);
						subCheckGridRev.Children.Add(subCheckGrid);
						layoutBorder.Children.Add(subCheckGridRev);
						continue;

					case "ORGANIZER":
						layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						// Requires an ORGANIZER domain with coded values, and a missing one throws
						// into the catch. The list keeps domain order, unlike ValueList pickers,
						// which sort by name.
						var organizerValue = Common.Field.Domains["ORGANIZER"].CodedValue!.Select(a => a.Name).ToList();
						var organizerLabel = new CustomLabel()
						{
							Text = "Select",
							ClassId = "FFC31E,36AD54,D2121F",
							Padding = new Thickness(0, 0, 0, 16),
							TextColor = Color.FromArgb("21252B"),
							FontFamily = "PoppinsRegular",
							FontSize = AppSetting.LabelFontSize,
							Margin = new Thickness(0),
							HorizontalOptions = LayoutOptions.FillAndExpand,
							Style = (Style)Application.Current.Resources["Body"],
							Link = Common.Field.Domains["ORGANIZER"].CodedValue!.Select(a => a.Name).ToList()
						};
						organizerLabel.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => RefreshCheckMenus(null, organizerValue, organizerLabel)) });
						Grid organizerGrid = new Grid();
						Grid.SetRow(organizerLabel, 0);
						organizerGrid.Children.Add(organizerLabel);
						layoutBorder.Children.Add(organizerGrid);
						break;

					case "HabitatGrid":
						// layoutBorder is the one container shared by every field, so each grid
						// case overwrites its ClassId. The last grid field in attribute order
						// decides the final ClassId. The number after the hyphen is that field's
						// length limit.
						layoutBorder.ClassId = "STATEOUTCOME-" + habitatItemsLength;
						layoutBorder.Children.Add(Common.CreateLabel("HABITAT-TYPE(S)", false, 0));
						layoutBorder.Children.Add(Common.HabitatType(Common.Field.Domains["HABITAT"], type: habitatType));
						break;

					case "ContainerGrid":
						layoutBorder.ClassId = "CONTAINERTYPE-" + containerItemsLength;
						layoutBorder.Children.Add(Common.CreateLabel("CONTAINER-TYPE(S)", false, 0));
						layoutBorder.Children.Add(Common.HabitatType(Common.Field.Domains["CONTAINER"], type: containerType));
						break;

					case "ActionGrid":
						layoutBorder.ClassId = "SITEACTION-" + siteActionsLength;
						layoutBorder.Children.Add(Common.CreateLabel("ACTION-TYPE(S)", false, 0));
						layoutBorder.Children.Add(Common.HabitatType(Common.Field.Domains["SITEACTION"], type: actionType));
						break;

					case "SitecondGrid":
						layoutBorder.ClassId = "SITECOND-" + siteCondLength;
						layoutBorder.Children.Add(Common.CreateLabel("SITE CONDITION-TYPE(S)", false, 0));
						layoutBorder.Children.Add(Common.HabitatType(Common.Field.Domains["SITECONDITION"], type: sitecondType));
						break;

					case "Lstages":
						layoutBorder.ClassId = "SAMPLED-";
						layoutBorder.Children.Add(Common.CreateLabel("LIFESTAGE-TYPE(S)", false, 0));
						layoutBorder.Children.Add(Common.HabitatType(Common.Field.Domains["LSTAGE"], type: lstagesType));
						break;

					case "Photos":
						// Building a Photos field only builds the gallery view. Its page is pushed
						// when VIEW PHOTOS is tapped.
						CreateImageGalleryView();
						// The attachment count attribute holds a Task<int>. Result waits on it
						// synchronously while the form is being built.
						var btnGallery = new Button
						{
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Start,
							BackgroundColor = Color.FromArgb("D2121F"),
							TextColor = Colors.White,
							Padding = new Thickness(0, 0),
							FontFamily = "PoppinsMedium",
							CornerRadius = 20,
							Text = $"VIEW PHOTOS ({((Task<int>)this.Attributes[Common.Field.AttachmentCountKey]).Result})",
							FontSize = AppSetting.LabelFontSize,
							Shadow = null,
							MinimumHeightRequest = 38,
							WidthRequest = 250,
						};
						btnGallery.Clicked += async (s, e) =>
						{
							// Both image layouts are replaced on every click so a second opening
							// does not add the same images again.
							ImageLayout = new StackLayout { Padding = new Thickness(10), Spacing = 15 };
							Common.AddNewImages = new StackLayout { Padding = new Thickness(10), Spacing = 15 };
							await CreateImageGalleryView();
							var content = new ContentPage { Content = new ScrollView { Content = ImageLayout }, Title = "Image Gallery" };
							await Navigation.PushAsync(content);
						};
						layoutBorder.Children.Add(btnGallery);
						break;
					case "RelatedInfo":

						layoutBorder.Children.Add(Common.CreateLabel("TREATMENTS", false, 0));
						var http = new StackLayout
						{
							VerticalOptions = LayoutOptions.StartAndExpand,
							Orientation = StackOrientation.Horizontal,
						};

						var labelHttp = new Label
						{
							ClassId = "LblTreatmentsCount",
							Text = "0",
							TextColor = Colors.Black,
							FontFamily = "PoppinsMedium",
							FontAttributes = FontAttributes.Bold,
							FontSize = AppSetting.LabelButtonFontSize,
							MinimumHeightRequest = 42,
							VerticalOptions = LayoutOptions.StartAndExpand,
							Margin = new Thickness(0, 9, 8, 0),
							MinimumWidthRequest = 20,
							Padding = new Thickness(15, 10),
							BackgroundColor = Color.FromArgb("DADADA").WithAlpha(.33f)
						};
						http.Add(labelHttp);
						// The page fields point at this newly created label, so OnAppearing and
						// GetRelatedData update the label now on screen.
						LblTreatmentsCount = labelHttp;

						layoutBorder.Children.Add(http);
						var submitMosquitoTreatmentDrawButton = new Button
						{
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Start,
							BackgroundColor = Color.FromArgb("D2121F"),
							TextColor = Colors.White,
							Padding = new Thickness(0, 0),
							FontFamily = "PoppinsMedium",
							CornerRadius = 20,
							Text = "ADD NEW",
							FontSize = AppSetting.LabelFontSize,
							Shadow = null,
							MinimumHeightRequest = 38,
							WidthRequest = 250
						};
						submitMosquitoTreatmentDrawButton.Clicked += async (s, e) =>
						{
							var pageToPush = InspectionPageNavigation.TreatmentLocation();
							await Navigation.PushAsync(pageToPush);
						};

						// This tap recognizer is on the treatments count row, so tapping the
						// count also opens the treatment location page.
						http.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
					{
						var pageToPush = InspectionPageNavigation.TreatmentLocation();
						await Navigation.PushAsync(pageToPush);
					}) });
						layoutBorder.Children.Add(submitMosquitoTreatmentDrawButton);

						layoutBorder.Children.Add(new StackLayout() { HeightRequest = 10 });
						layoutBorder.Children.Add(Common.CreateLabel("SAMPLE DETAILS", false, 0));
						var samphttp = new StackLayout
						{
							VerticalOptions = LayoutOptions.StartAndExpand,
							Orientation = StackOrientation.Horizontal,
						};

						var samplabelHttp = new Label
						{
							ClassId = "samplelabel",
							Text = "0",
							TextColor = Colors.Black,
							FontFamily = "PoppinsMedium",
							FontAttributes = FontAttributes.Bold,
							FontSize = AppSetting.LabelButtonFontSize,
							MinimumHeightRequest = 42,
							VerticalOptions = LayoutOptions.StartAndExpand,
							Margin = new Thickness(0, 9, 8, 0),
							MinimumWidthRequest = 20,
							Padding = new Thickness(15, 10),
							BackgroundColor = Color.FromArgb("DADADA").WithAlpha(.33f)
						};
						samphttp.Add(samplabelHttp);
						LblSampleDetailsCount = samplabelHttp;

						layoutBorder.Children.Add(samphttp);

						var submitSampleDetailDrawButton = new Button
						{
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Start,
							BackgroundColor = Color.FromArgb("D2121F"),
							TextColor = Colors.White,
							Padding = new Thickness(0, 0),
							FontFamily = "PoppinsMedium",
							CornerRadius = 20,
							Text = "ADD NEW",
							FontSize = AppSetting.LabelFontSize,
							Shadow = null,
							MinimumHeightRequest = 38,
							WidthRequest = 250
						};
						submitSampleDetailDrawButton.Clicked += async (s, e) =>
						{
							// A sample needs a collection method. Without one the user is told and
							// nothing is pushed.
							if (string.IsNullOrEmpty(AppSetting.InspectionActivity.CollectionMethod))
							{
								await DisplayAlert("Information", "Please select collection method", "Ok");
								return;
							}
							Esri.ArcGISRuntime.Data.Feature SiteVisitPointFeature = await mapView.GetFeature(
									AppSetting.MosquitoInspectionPointFeatureLayer,
									AppSetting.MosquitoInspectionPointObjectId);

							var pageToPush = InspectionPageNavigation.SampleLocation(SiteVisitPointFeature);
							await Navigation.PushAsync(pageToPush);
						};
						layoutBorder.Children.Add(submitSampleDetailDrawButton);
						// GetRelatedData runs after both count labels exist, because it writes
						// into LblTreatmentsCount and LblSampleDetailsCount.
						GetRelatedData();
						break;

					default:
						layoutBorder.Children.Add(Common.CreateLabel(att.Key.ToUpper(), false, 0));
						layoutBorder.Children.Add(new Label()
						{
							ClassId = att.Key.ToUpper() + "-" + ((att.Value == null) ? "NULL" : att.Value),
							Text = (att.Value == null) ? "None" : att.Value.ToString(),
							TextColor = (att.Value == null) ? Colors.Gray : (Color)Application.Current.Resources["Gray900"],
							FontFamily = "PoppinsMedium",
							FontSize = AppSetting.LabelButtonFontSize,
							MinimumHeightRequest = 44
						}); ;
						break;
				}

				// Label to show daily message
				if (att.Key == "CONTRACTINGDISPLAYALERTCONTROLS")
				{
					// The daily message is the value of the attribute just before
					// CONTRACTINGDISPLAYALERTCONTROLS in Attributes order. Its own bool value sets
					// visibility. If this key were first, the index would be -1 and the lookup
					// would throw.
					var item = Attributes.ToList()[Attributes.Keys.ToList().IndexOf(att.Key) - 1].Value;
					layoutBorder.Children.Add(new Label()
					{
						ClassId = "Contracting",
						Text = item.ToString(),
						IsVisible = (bool)att.Value,
						TextColor = (att.Value == null) ? Colors.Gray : (Color)Application.Current.Resources["Gray900"],
						FontFamily = "PoppinsMedium",
						FontSize = AppSetting.LabelButtonFontSize,
						MinimumHeightRequest = 44
					});
				}
			}

			// lstDistNums is filled only when InspectedByKey exists. The leader district entry is
			// found by ClassId prefix and given the current inspection's leader district. If no
			// entry matches, tmp is null and the assignment ends in the catch.
			if (lstDistNums.Count > 0 && Attributes.ContainsKey(Common.Field.SecondaryMosquitoInspectionInfo.InspectedByKey))
			{
				var tmp = lstDistNums.Where(i => i.ClassId.StartsWith(Common.Field.SecondaryMosquitoInspectionInfo.LeaderDistrictKey)).FirstOrDefault();
				tmp.Text = Convert.ToString(Common.Field.MosquitoInspectionInfo.Attributes[Common.Field.MosquitoInspectionInfo.LeaderDistrictKey]);
			}


			Common.mainStackLayout.Add(stackFlex);

			mainScroll.Content = Common.mainStackLayout;

			CreateTimeHandler timehandler = new CreateTimeHandler();
			TimeHandlerFinish = timehandler.OnCreateTimeHandler(Common.Field.MosquitoInspectionInfo.FinishDateTimeKey);
			if (AppSetting.Field.MosquitoInspectionInfoList != null && AppSetting.Field.MosquitoInspectionInfoList.Count > 0)
			{

				// The finish date-time, and the pre-inspection _DATE/_TIME pair when present,
				// default to the local current time. This happens only outside near-me mode and
				// only when finish is still null. The value goes into Attributes after the
				// controls were built, so no picker on screen is changed here.
				if (!AppSetting.IsNearMe && Attributes[Field.MosquitoInspectionInfo.FinishDateTimeKey] == null)
				{
					Attributes[Field.MosquitoInspectionInfo.FinishDateTimeKey] = DateTime.UtcNow.ToLocalTime();
					if (Attributes.ContainsKey(PreInspectionFieldName.ToUpper() + "_DATE"))
					{
						Attributes[PreInspectionFieldName.ToUpper() + "_DATE"] = DateTime.UtcNow.ToLocalTime();
						Attributes[PreInspectionFieldName.ToUpper() + "_TIME"] = DateTime.UtcNow.ToLocalTime();
					}
				}
			}

			var createMosquitoInspectionFormButton = new Button
			{
				ClassId = "Footer",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 15),
				BackgroundColor = AppSetting.ThemeColor,
				Padding = new Thickness(0, 0),
				TextColor = Colors.White,
				FontFamily = "PoppinsMedium",
				CornerRadius = 20,
				Text = "CONTINUE",
				FontSize = AppSetting.LabelFontSize,
				MinimumHeightRequest = 38,
				WidthRequest = 150
			};
			createMosquitoInspectionFormButton.Clicked += async (s, e) =>
			{
				// On continue, the cached inspection list and picker helpers are dropped and
				// GlobalID is removed from Common.Attributes before validation runs.
				if (AppSetting.Field.MosquitoInspectionInfoList != null && AppSetting.Field.MosquitoInspectionInfoList.Count > 0)
				{
					AppSetting.Field.MosquitoInspectionInfoList.Clear();
					ObjPickerHelperList.Clear();
					if (Common.Attributes.ContainsKey("GlobalID"))
					{
						Common.Attributes.Remove("GlobalID");
					}
				}

				// Leave the page when the mosquito record count is 0
				if (Common.Attributes.TryGetValue("MOSQUITORECORDCOUNT", out var value) && value is int intValue && intValue == 0)
				{
					Navigation.PopAsync();
					return;
				}

				if (MainFormLayout?.Children.OfType<CustomEntryField>().Any(x => x.ClassId?.Split('-')[0] == "TOTALACRES" && double.TryParse(x.Text, out _)) == true && !AcresBreedingValidation())
				{
					await DisplayAlert("Info!", "Acres Breeding can't be more or equal to the Total Acres", "OK");
					return;
				}

				// Failed control validation blocks saving only while WeekVal is true.
				if (Common.ValidationControl(MainFormLayout) == false && AppSetting.WeekVal == true)
				{
					return;
				}
				AppSetting.AutoLocate = false;

				if (MainFormLayout != null)
				{
					await CreateFeaturesData();
				}
			};

			Common.mainStackLayout.Add(createMosquitoInspectionFormButton);
		}
		catch (Exception ex)
		{
			// The loading bar is closed through the current page of the main NavigationPage.
			// MainPage must be a NavigationPage or the cast yields null here.
			var x = (app.MainPage as NavigationPage).CurrentPage.Navigation;
			Crashes.TrackError(ex);
			LoginHelper.CloseLoadingBar(x);
		}
	}
#endif

	/// <summary>
	/// This method handles the event when the user starts selecting time in the start date time picker.
	/// It updates the time in the end date time picker if the date in both pickers is the same and the start time is greater than the end time.
	/// </summary>
	private void StartTimePicker_PropertyChanged(object sender, object e)
	{
		try
		{
			// Only Time property changes count. If start and finish are on the same day and start
			// is now later, finish is moved up to start, e.g. start 10:00 and finish 09:00 makes
			// finish 10:00.
			if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == TimePicker.TimeProperty.PropertyName)
			{
				IsUpdate = true;
				var customTimePicker = (CustomDateTimePicker)sender;

				if (EndDateTimePicker != null &&
					StartDateTimePicker.DateValue == EndDateTimePicker.DateValue &&
					StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
				{
					EndDateTimePicker.TimeValue = customTimePicker.TimeValue;
				}
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is called when the end date picker's value changes.
	/// Checks the selected date with the start date and shows an alert if the finish date is less than the start date.
	/// </summary>
	private async void EndDatePicker_DateChanged(object sender, object e)
	{
		try
		{
			CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
			DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;

			// Checks run only after the first load, and the control is stored in either case.
			if (!isfirsttime)
			{
				IsUpdate = true;

				// On the same day with a later start time, the finish date goes back to its
				// previous value after the alert.
				if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue == EndDateTimePicker.DateValue && StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
				{
					await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
					EndDateTimePicker.DateValue = (DateTime)dateEvtArgs.OldDate;
				}

				// A finish date earlier than the start date is set to the start date, e.g. start
				// the 12th and new finish the 10th gives the 12th. Both checks run only while the
				// date picker has focus.
				if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
				{
					await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
					EndDateTimePicker.DateValue = StartDateTimePicker.DateValue;
				}
			}

			FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(EndData);
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is called when the end time property is changed. It checks if the start time is greater than
	/// the end time and displays an alert to the user if necessary, updates the end date picker's value as required.
	/// If the end time is greater than the start time and the start date is less than or equal to the end date,
	/// it updates the fieldSeeker mosquito inspection information control.
	/// </summary>
	/// <param name="sender">The sender object.</param>
	/// <param name="e">The event arguments.</param>
	private async void EndTimePicker_PropertyChanged(object sender, object e)
	{
		try
		{
			System.ComponentModel.PropertyChangedEventArgs ArgsValue = (System.ComponentModel.PropertyChangedEventArgs)e;
			var EndTimeValue = (CustomDateTimePicker)sender;

			// No check in info mode. If the finish time is earlier than the start time and the
			// start date is not before the finish date, the finish time is set back to the start
			// time after the alert.
			if (!IsAvailableInInfoMode && ArgsValue.PropertyName == TimePicker.TimeProperty.PropertyName)
			{
				IsUpdate = true;
				CustomDateTimePicker EndData = (CustomDateTimePicker)sender;

				TimeSpan.TryParse(StartDateTimePicker.TimeValue.ToString("hh\\:mm"), out var StartTimeValue);

				if (StartTimeValue > EndData.TimeValue && StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
				{
					await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
					EndDateTimePicker.TimeValue = StartDateTimePicker.TimeValue;
				}
				FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(EndData);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// An event handler to handle the click event of the BoolValueControl control.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">The event data.</param>
	public void ActiveBoolValueControl_clicked(object sender, object e)
	{
		BoolValueControl boolValueControl = sender as BoolValueControl;

		// Check if the AutomationId of the control is "personal contact" (case-insensitive)
		if (boolValueControl.AutomationId.ToLower() == "personal contact")
		{

			// Set the SelectedItem based on whether the control value is true or false
			if (Convert.ToBoolean(e).ToString() == "True")
			{
				boolValueControl.SelectedItem = "Yes";
			}
			else
			{
				boolValueControl.SelectedItem = "No";
			}
		}
		else
		{
			// Set the SelectedItem based on whether the control value is true or false
			boolValueControl.SelectedItem = Convert.ToBoolean(e).ToString();
		}
		boolValueControl.LabelText = boolValueControl.AutomationId;
		IsUpdate = true;

		// Call the AddOrUpdateControl method of the Common class to update the control in the common fieldseeker library.
		Common.AddOrUpdateControl(sender as BoolValueControl);
	}

	/// <summary>
	/// This method is called when the selected index of a custom picker control is changed.
	/// It performs the necessary update to the control and marks it as dirty in the common fieldseeker library.
	/// </summary>
	private void ObjPicker_SelectedIndexChanged(object sender, object e)
	{
		// A placeholder starting with "Select" means nothing is chosen yet, and the grey font is
		// kept. Any other text gets the theme's normal text color.
		if (!(sender as CustomPicker).Placeholder.StartsWith("Select"))
		{
			(sender as CustomPicker).SetAppThemeColor(CustomPicker.FontColorProperty, Colors.Black, Colors.White);
			(sender as CustomPicker).LabelFontColor = Color.FromArgb("#AEAEAE");
		}
		else
		{
			(sender as CustomPicker).FontColor = Color.FromArgb("#AEAEAE");
			(sender as CustomPicker).LabelFontColor = Color.FromArgb("#AEAEAE");
		}
		IsUpdate = true;
		Common.AddOrUpdateControl(sender as CustomPicker);
	}

	// Another code base's binder, as above.
#if OTHER_CODEBASE_FORM
	/// <summary>
	/// Binds information data to the Site Visit Mosquito Inspection form. Populates appropriate fields with the data, and sets their visibility and editability based on the provided parameters.
	/// </summary>
	/// <param name="ObjAttributesValueDictionary">Dictionary containing the attribute values for the Site Visit Mosquito Inspection form.</param>
	/// <param name="IsEnable">Boolean to indicate if the form fields are enabled or not. Default is false.</param>
	public async void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = false)
	{
		// Missing keys are added so the indexers further down do not throw. Larval habitats
		// default to the current inspection's value, and the rest default to null.
		ObjAttributesValueDictionary.TryAdd(Field.MosquitoInspectionInfo.SiteConditionKey, null);
		ObjAttributesValueDictionary.TryAdd(Field.MosquitoInspectionInfo.LarvalHabitatsKey, Common.Field.MosquitoInspectionInfo.Attributes[Common.Field.MosquitoInspectionInfo.LarvalHabitatsKey]);
		ObjAttributesValueDictionary.TryAdd(Field.MosquitoInspectionInfo.ContainerTypeKey, null);
		ObjAttributesValueDictionary.TryAdd(Field.MosquitoInspectionInfo.SiteActionKey, null);
		ObjAttributesValueDictionary.TryAdd(Field.MosquitoInspectionInfo.LifeStageKey, null);

		this.ObjAttributesValueDictionary = ObjAttributesValueDictionary;
		StartDateTimePicker.DateValue = Convert.ToDateTime(this.ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.StartDateTimeKey]);
		EndDateTimePicker.DateValue = Convert.ToDateTime(this.ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.FinishDateTimeKey]);
		StartDateTimePicker.TimeValue = Convert.ToDateTime(this.ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.StartDateTimeKey]).TimeOfDay;
		EndDateTimePicker.TimeValue = Convert.ToDateTime(this.ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.FinishDateTimeKey]).TimeOfDay;

		if (MainFormLayout != null)
		{
			foreach (var item in MainFormLayout.Children)
			{
				if (this.ObjAttributesValueDictionary != null)
				{
					Type currenttype = item.GetType();

					if (item is DateTimePickerWithRightAlignment myDateTimePicker)
					{
						if (myDateTimePicker.ClassId.ToLower() == "datescheduled-date-false-false")
						{
							myDateTimePicker.IsVisible = false;
						}
						if (myDateTimePicker.IsChecked != null)
						{
							myDateTimePicker.IsChecked = IsEnable;
						}
					}

					if (currenttype.Name == "CustomDateTimePicker" && ((CustomDateTimePicker)item).ClassId != null)
					{
						string index = ((CustomDateTimePicker)item).ClassId.ToLower();

						// The next action time is fixed at 05:00 whenever the record is bound.
						if (index == "nextactiondatescheduled-date-true-true")
						{
							((CustomDateTimePicker)item).TimeValue = new TimeSpan(5, 0, 0);
						}

						if (index == "cancelreasontype-date-true-true" || index == "nextactiondatescheduled-date-true-true")
						{
							if (string.IsNullOrEmpty(Convert.ToString(this.ObjAttributesValueDictionary[((CustomDateTimePicker)item).ClassId.Split('-')[0]])))
							{
								((CustomDateTimePicker)item).DateIsNull = true;
								((CustomDateTimePicker)item).DateIsNull = true;
							}
							else
							{
								((CustomDateTimePicker)item).DateIsNull = false;
								((CustomDateTimePicker)item).DateIsNull = false;
							}
						}

						if (index == "nextactiondatescheduled-date-false-false")
						{
							((CustomDateTimePicker)item).IsVisible = false;
						}
						else
						{
							if (index != "nextactiondatescheduled-date-false-false" && index != Common.Field.MosquitoInspectionInfo.FinishDateKey.ToLower() + "-date" + "-" + Common.Field.MosquitoInspectionInfo.StartDateTimeAliasKey.ToLower() + "-" + Field.IsEditableInInfoMode
								&& index != Common.Field.MosquitoInspectionInfo.FinishDateKey.ToLower() + "-date" + "-True-True")
							{
								((CustomDateTimePicker)item).IsEnabled = IsEnable;
							}
						}
					}


					if (currenttype.Name == "CustomPicker")
					{
						string customPickerValue = ((CustomPicker)item).ClassId;
						// Only pickers whose ClassId has exactly four parts are checked. Part 2 is
						// the info-mode visibility flag, and "False" hides the picker.
						if (customPickerValue != null && customPickerValue.Split('-').Length == 4)
						{
							if (!Convert.ToBoolean(customPickerValue.Split('-')[2]))
							{
								//Invisible perticluar control
								((CustomPicker)item).IsVisible = false;
							}
						}
					}

					if (item.GetType().Name == "StackLayout")
					{

						foreach (var items in (((StackLayout)item).Children))
						{
							if (items.GetType().Name == "Label")
							{
								// Labels inside a StackLayout are filled when their ClassId is a
								// key with a non-null value, and the text turns black to mark it
								// as set.
								if (ObjAttributesValueDictionary.ContainsKey(((Label)items).ClassId) && ObjAttributesValueDictionary[((Label)items).ClassId] != null)
								{
									string val = ObjAttributesValueDictionary[((Label)items).ClassId].ToString();
									((Label)items).Text = val;
									((Label)items).TextColor = Colors.Black;
								}
							}
							else
							{

								if (items.GetType().Name == "SwitchCell")
								{
									// Rows are matched by the part of ClassId before the first
									// '-', so keys must not contain hyphens.
									if (ObjAttributesValueDictionary.ContainsKey(((Element)items).ClassId.Split('-')[0]))
									{
										((Switch)items).IsToggled = Convert.ToBoolean(ObjAttributesValueDictionary[((Element)items).ClassId.Split('-')[0]]);
									}
								}

								if (items.GetType().Name == "CustomTimePick")
								{
									if (ObjAttributesValueDictionary.ContainsKey(((Element)items).ClassId.Split('-')[0]))
									{
										((Button)items).Text = Convert.ToString(ObjAttributesValueDictionary[((Element)items).ClassId.Split('-')[0]]);
									}
								}

								if (items.GetType().Name == "CustomEntryField")
								{
									if (ObjAttributesValueDictionary.ContainsKey(((Element)items).ClassId.Split('-')[0]))
									{
										if (((Element)items).ClassId.Split('-')[0] == Field.MosquitoInspectionInfo.OrganizerKey)
										{
											((CustomEntryField)items).Text = Common.Field.Domains[Field.MosquitoInspectionInfo.OrganizerKey]?.Value(Convert.ToString(ObjAttributesValueDictionary[((Element)items).ClassId.Split('-')[0]]));
										}
										else
										{
											((CustomEntryField)items).Text = Convert.ToString(ObjAttributesValueDictionary[((Element)items).ClassId.Split('-')[0]]);
										}
									}
								}

								if (items.GetType().Name == "DateTimePickerWithRightAlignment")
								{
									string[] datePickerClassValue = ((Element)items).ClassId.Split('-');
									if (ObjAttributesValueDictionary.ContainsKey(datePickerClassValue[0]))
									{
										if (datePickerClassValue[0] == Field.MosquitoInspectionInfo.NextActionDateScheduledKey ||
											datePickerClassValue[0] == Field.MosquitoInspectionInfo.CancelReasonDateKey)
										{
											if (datePickerClassValue[0] == Field.MosquitoInspectionInfo.NextActionDateScheduledKey)
											{
												((DateTimePickerWithRightAlignment)items).IsEnabled = false;
											}
											else
											{
												((DateTimePickerWithRightAlignment)items).IsEnabled = IsEnable;
											}
											if (string.IsNullOrEmpty(Convert.ToString(ObjAttributesValueDictionary[datePickerClassValue[0]])))
											{

												((DateTimePickerWithRightAlignment)items).IsChecked = true;
											}
											else
											{
												((DateTimePickerWithRightAlignment)items).IsChecked = false;
											}
										}
										else
										{
											((CustomDateTimePicker)items).IsEnabled = IsEnable;
											if (datePickerClassValue[0] == "STARTDATE" || datePickerClassValue[0] == "FINISHDATE")
											{
												((CustomDateTimePicker)items).IsEnabled = true;
											}
											((DateTimePickerWithRightAlignment)items).IsEnabled = IsEnable;
										}
									}
									else
									{
										if (datePickerClassValue[0] == AppSetting.Field.MosquitoInspectionInfo.NextActionDateScheduledKey ||
											datePickerClassValue[0] == AppSetting.Field.MosquitoInspectionInfo.CancelReasonDateKey)
										{
											if (datePickerClassValue[0] == AppSetting.Field.MosquitoInspectionInfo.NextActionDateScheduledKey)
											{
												((DateTimePickerWithRightAlignment)items).IsEnabled = false;
											}
											else
											{
												((DateTimePickerWithRightAlignment)items).IsEnabled = IsEnable;
											}
											((DateTimePickerWithRightAlignment)items).IsChecked = true;
										}
										else
										{
											((CustomDateTimePicker)items).IsEnabled = IsEnable;
											if (datePickerClassValue[0] == "STARTDATE" || datePickerClassValue[0] == "FINISHDATE")
											{
												((CustomDateTimePicker)items).IsEnabled = true;
											}
											((DateTimePickerWithRightAlignment)items).IsEnabled = IsEnable;
										}
									}
								}


								if (items.GetType().Name == "CustomPicker")
								{
									string[] customPickerValue = ((Element)items).ClassId.Split('-');
									if (customPickerValue.Length > 3 && AppSetting.Field.IsEditableInInfoMode != customPickerValue[3].ToLower())
									{
										if (!Convert.ToBoolean(customPickerValue[2]))
										{
											((CustomPicker)items).IsVisible = false;
										}
										if (ObjAttributesValueDictionary.ContainsKey(customPickerValue[0]))
										{
											if (Common.Field.Domains[customPickerValue[0]]!.CodedValue!.Find(value => value.Name == Convert.ToString(ObjAttributesValueDictionary[customPickerValue[0]]))?.Code is not null and var enumCode)
											{
												((CustomPicker)items).SelectedIndex = Common.Field.Domains[customPickerValue[0]]!.CodedValue!.ToList().FindIndex(s => s.Code.ToString() == Convert.ToString(enumCode)) + 1;
											}
										}
									}
								}
							}

							// Switch rows always keep their label unclickable. Their grids stop
							// taking input when IsEnable is false, so toggles are read-only in
							// that mode.
							if (items.GetType().Name == "SwitchCell")
							{

								if (((StackLayout)item).Children.Where(a => a.GetType().Name == "Label") is not null)
								{
									var switchCell = (StackLayout)item;
									var labelCheck = switchCell.Children.Where(a => a.GetType().Name == "Label");
									if (labelCheck.Any())
									{
										((VisualElement)labelCheck.ToList()[0]).InputTransparent = true;
									}
								}
								if (((StackLayout)item).Children.Where(a => a.GetType().Name == "Grid") is not null)
								{
									foreach (var cell in (((StackLayout)item).Children.Where(a => a.GetType().Name == "Grid")))
									{
										((Grid)cell).InputTransparent = !IsEnable;
									}
								}
							}
						}
					}
				}
			}

			if (this.ObjAttributesValueDictionary != null && this.ObjAttributesValueDictionary.Count > 0)
			{

				if (ObjAttributesValueDictionary.ContainsKey(Common.Field.MosquitoInspectionInfo.LarvalHabitatsKey))
				{
					if (ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.LarvalHabitatsKey] != null)
					{
						// The stored list is comma-separated. All spaces are removed before
						// splitting, so "Pond, Tree Hole" becomes ["Pond", "TreeHole"]. Grid
						// ClassIds must be written without spaces to match.
						List<string> str_List = ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.LarvalHabitatsKey].ToString().Replace(" ", "").Split(',').ToList();

						if (MainFormLayout != null)
						{
							foreach (var item in MainFormLayout.Children)
							{
								if (item.GetType().Name == "Grid")
								{
									var val = ((Grid)item).GestureRecognizers;
									if (val != null && val.Count > 0)
									{

										if (str_List.Contains(((Element)item).ClassId))
										{
											foreach (var grdchild in ((Grid)item).Children)
											{
												if (grdchild.GetType().Name == "Frame")
												{
													foreach (var frmchild in ((Frame)grdchild).Children)
													{
														if (frmchild.GetType().Name == "HorizontalStackLayout")
														{
															foreach (var hrzchild in ((HorizontalStackLayout)frmchild).Children)
															{
																if (hrzchild.GetType().Name == "Label")
																{
																	((Label)hrzchild).TextColor = Color.FromArgb("D2121F");
																}
															}
														}
													}
													((VisualElement)grdchild).BackgroundColor = Color.FromArgb("FFE5E7");
												}
											}
											// With IsEnable, the matched grid's code is added to
											// HabitatList so the choice is recorded. Otherwise
											// only the colors change.
											if (IsEnable)
											{
												HabitatList.Add(((Element)item).ClassId);
												continue;
											}
											continue;
										}
										continue;
									}
								}
							}
						}
					}
				}
			}

			if (this.ObjAttributesValueDictionary != null && this.ObjAttributesValueDictionary.Count > 0)
			{
				if (ObjAttributesValueDictionary.ContainsKey(Common.Field.MosquitoInspectionInfo.ContainerTypeKey))
				{
					if (ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.ContainerTypeKey] != null)
					{
						List<string> str_List = ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.ContainerTypeKey].ToString().Replace(" ", "").Split(',').ToList();

						if (MainFormLayout != null)
						{
							foreach (var item in MainFormLayout.Children)
							{
								if (item.GetType().Name == "Grid")
								{
									var val = ((Grid)item).GestureRecognizers;
									if (val != null && val.Count > 0)
									{

										if (str_List.Contains(((Element)item).ClassId))
										{
											foreach (var grdchild in ((Grid)item).Children)
											{
												if (grdchild.GetType().Name == "Frame")
												{
													foreach (var frmchild in ((Frame)grdchild).Children)
													{
														if (frmchild.GetType().Name == "HorizontalStackLayout")
														{
															foreach (var hrzchild in ((HorizontalStackLayout)frmchild).Children)
															{
																if (hrzchild.GetType().Name == "Label")
																{
																	((Label)hrzchild).TextColor = Color.FromArgb("D2121F");
																}
															}
														}
													}
													((VisualElement)grdchild).BackgroundColor = Color.FromArgb("FFE5E7");
												}
											}
											if (IsEnable)
											{
												containerType(item, null);
												continue;
											}
											break;
										}
										break;
									}
								}
							}
						}
					}
				}
			}

			// Life stages are read from the current inspection's Attributes, not from the
			// dictionary passed in.
			if (Field.MosquitoInspectionInfo.Attributes.ContainsKey(Field.MosquitoInspectionInfo.LifeStageKey))
			{
				if (Field.MosquitoInspectionInfo.Attributes[Field.MosquitoInspectionInfo.LifeStageKey] != null)
				{
					List<string> str_List = Field.MosquitoInspectionInfo.Attributes[Field.MosquitoInspectionInfo.LifeStageKey].ToString().Replace(" ", "").Split(',').ToList();

					if (MainFormLayout != null)
					{
						foreach (var item in MainFormLayout.Children)
						{
							if (item.GetType().Name == "Grid")
							{
								var val = ((Grid)item).GestureRecognizers;
								if (val != null && val.Count > 0)
								{

									if (str_List.Contains(((Element)item).ClassId))
									{
										foreach (var grdchild in ((Grid)item).Children)
										{
											if (grdchild.GetType().Name == "Frame")
											{
												foreach (var frmchild in ((Frame)grdchild).Children)
												{
													if (frmchild.GetType().Name == "HorizontalStackLayout")
													{
														foreach (var hrzchild in ((HorizontalStackLayout)frmchild).Children)
														{
															if (hrzchild.GetType().Name == "Label")
															{
																((Label)hrzchild).TextColor = Color.FromArgb("D2121F");
															}
														}
													}
												}
												((VisualElement)grdchild).BackgroundColor = Color.FromArgb("FFE5E7");
											}
										}
										if (IsEnable)
										{
											lstagesType(item, null);
											continue;
										}
										break;
									}
									break;
								}
							}
						}
					}
				}
			}

			if (this.ObjAttributesValueDictionary != null && this.ObjAttributesValueDictionary.Count > 0)
			{
				if (ObjAttributesValueDictionary.ContainsKey(Field.MosquitoInspectionInfo.SiteActionKey))
				{
					if (ObjAttributesValueDictionary[Field.MosquitoInspectionInfo.SiteActionKey] != null)
					{
						List<string> str_List = ObjAttributesValueDictionary[Field.MosquitoInspectionInfo.SiteActionKey].ToString().Replace(" ", "").Split(',').ToList();

						if (MainFormLayout != null)
						{
							foreach (var item in MainFormLayout.Children)
							{
								if (item.GetType().Name == "Grid")
								{
									var val = ((Grid)item).GestureRecognizers;
									if (val != null && val.Count > 0)
									{

										if (str_List.Contains(((Element)item).ClassId))
										{
											foreach (var grdchild in ((Grid)item).Children)
											{
												if (grdchild.GetType().Name == "Frame")
												{
													foreach (var frmchild in ((Frame)grdchild).Children)
													{
														if (frmchild.GetType().Name == "HorizontalStackLayout")
														{
															foreach (var hrzchild in ((HorizontalStackLayout)frmchild).Children)
															{
																if (hrzchild.GetType().Name == "Label")
																{
																	((Label)hrzchild).TextColor = Color.FromArgb("D2121F");
																}
															}
														}
													}
													((VisualElement)grdchild).BackgroundColor = Color.FromArgb("FFE5E7");
												}
											}
											if (IsEnable)
											{
												actionType(item, null);
												continue;
											}
											break;
										}
										break;
									}
								}
							}
						}
					}

				}
			}

			if (this.ObjAttributesValueDictionary != null && this.ObjAttributesValueDictionary.Count > 0)
			{
				if (ObjAttributesValueDictionary.ContainsKey(Common.Field.MosquitoInspectionInfo.SiteConditionKey))
				{
					if (ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.SiteConditionKey] != null)
					{
						List<string> str_List = ObjAttributesValueDictionary[Common.Field.MosquitoInspectionInfo.SiteConditionKey].ToString().Replace(" ", "").Split(',').ToList();

						if (MainFormLayout != null)
						{
							foreach (var item in MainFormLayout.Children)
							{
								if (item.GetType().Name == "Grid")
								{
									var val = ((Grid)item).GestureRecognizers;
									if (val != null && val.Count > 0)
									{

										if (str_List.Contains(((Element)item).ClassId))
										{
											foreach (var grdchild in ((Grid)item).Children)
											{
												if (grdchild.GetType().Name == "Frame")
												{
													foreach (var frmchild in ((Frame)grdchild).Children)
													{
														if (frmchild.GetType().Name == "HorizontalStackLayout")
														{
															foreach (var hrzchild in ((HorizontalStackLayout)frmchild).Children)
															{
																if (hrzchild.GetType().Name == "Label")
																{
																	((Label)hrzchild).TextColor = Color.FromArgb("D2121F");
																}
															}
														}
													}
													((VisualElement)grdchild).BackgroundColor = Color.FromArgb("FFE5E7");
												}
											}
											if (IsEnable)
											{
												sitecondType(item, null);
												continue;
											}
											break;
										}
										break;
									}
								}
							}
						}
					}

				}
			}

			if (this.ObjAttributesValueDictionary.Count > 0 && Field.MosquitoInspectionInfo.Attributes.Count > 0 && this.ObjAttributesValueDictionary != null)
			{

				foreach (var item in this.ObjAttributesValueDictionary)
				{

					// Each key's helper has ControlName set to the key lower-cased without spaces
					// plus "SP", and any existing one is replaced. A null or empty value is stored
					// as "None".
					if (ObjPickerHelperList.Exists(x => Convert.ToString(x.ControlName).StartsWith(item.Key) && Convert.ToString(x.ControlName).EndsWith("SP")))
					{
						var ExistingObject = ObjPickerHelperList.Where(x => Convert.ToString(x.ControlName).StartsWith(item.Key) && Convert.ToString(x.ControlName).EndsWith("SP")).FirstOrDefault();
						if (ExistingObject != null)
						{
							ObjPickerHelperList.Remove(ExistingObject);
						}
					}
					if (ObjAttributesValueDictionary.ContainsKey(item.Key))
					{
						var checkValue = ((Attributes[item.Key] == null) && (Convert.ToString(item.Value) == "")) ? "None" : item.Value;

						if (checkValue != null && (!string.IsNullOrEmpty(Convert.ToString(checkValue))))
						{
							ObjPickerHelperList.Add(
								new PickerHelper()
								{
									ControlName = item.Key.Replace(" ", "").ToLower() + "SP",
									ItemValue = Convert.ToString(checkValue)
								});
						}
						else
						{
							ObjPickerHelperList.Add(new PickerHelper()
							{
								ControlName = item.Key.Replace(" ", "").ToLower() + "SP",
								ItemValue = "None"
							});
						}
					}
				}
				// Afterwards Common.ObjPickerHelperList is rebuilt from the saved
				// _tempObjPickerHelperList.
				Common.ObjPickerHelperList.Clear();
				foreach (var item in AppSetting._tempObjPickerHelperList)
				{
					Common.ObjPickerHelperList.Add(item);
				}
			}
		}
	}
#endif

	/// <summary>
	/// Checks whether the acres breeding value is valid or not by comparing the value with the total acres value.
	/// \nReturns `true` if the acres breeding value is valid, otherwise returns `false`.
	/// </summary>
	/// <returns>
	/// Returns `true` if the acres breeding value is valid, otherwise returns `false`.
	/// </returns>
	public bool AcresBreedingValidation()
	{
		bool result = false;
		try
		{
			if (MainFormLayout is not null)
			{
				double TotalAcresValue = 0;
				double AcresBreedingValue = 0;
				List<CustomEntryField> customEntryFieldList = new List<CustomEntryField>();
				// Only direct children of MainFormLayout are searched. Entries nested in other
				// layouts are not found.
				foreach (var item in MainFormLayout.Children)
				{
					Type currenttype = item.GetType();

					if (currenttype.Name == "CustomEntryField")
					{
						CustomEntryField customEntryField = (CustomEntryField)item;
						customEntryFieldList.Add(customEntryField);
					}
				}

				if (customEntryFieldList is not null && customEntryFieldList.Count > 0)
				{
					List<CustomEntryField> itemTotalAcre =
					customEntryFieldList.Where(x => x.ClassId.Split('-')[0] == "TOTALACRES").ToList();

					List<CustomEntryField> itemAcreBreeding =
					customEntryFieldList.Where(x => x.ClassId.Split('-')[0] == "ACRESBREEDING").ToList();

					// Text that is missing or won't parse counts as 0, and both reads go through
					// the shared Number field.
					if (itemTotalAcre is not null && itemTotalAcre.Count > 0 && double.TryParse(itemTotalAcre[0].Text, out Number))
					{
						TotalAcresValue = Number;
					}

					if (itemAcreBreeding is not null && itemAcreBreeding.Count > 0 && double.TryParse(itemAcreBreeding[0].Text, out Number))
					{
						AcresBreedingValue = Number;
					}
				}

				// True only when total acres is strictly greater than breeding acres. Total 10 and
				// breeding 4 gives true, 10 and 10 gives false, and two empty fields (0 and 0)
				// give false. Also false when there is no layout or an exception occurs.
				result = TotalAcresValue > AcresBreedingValue;
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
		return result;
	}

	/// <summary>
	/// Handles the event when the text in a float entry control is changed.
	/// This method checks if the total acres value and acres breeding value are valid, and displays an alert if not.
	/// It also adds or updates the control necessary for the Common FieldSeeker library.
	/// </summary>
	/// <param name="sender">The object that triggered the event.</param>
	/// <param name="e">Additional event data.</param>
	private void OnFloatEntry_TextChanged(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			CustomEntryField customEntryField = (CustomEntryField)sender;
			if (customEntryField.ClassId != null)
			{
				string fieldId = customEntryField.ClassId.Split('-')[0];
				if (fieldId == "ACRESBREEDING" && MainFormLayout?.Children.OfType<CustomEntryField>().Any(x => x.ClassId?.Split('-')[0] == "TOTALACRES" && double.TryParse(x.Text, out _)) == true)
				{
					string Value = customEntryField.Text;
					if (!AcresBreedingValidation())
					{
						DisplayAlert("Info!", "Acres Breeding can't be more or equal to the Total Acres", "OK");
						if (Value != string.Empty && Value.Length > 0)
						{
							// Dropping the last character changes Text again, so this handler runs
							// once more and checks the shorter value, e.g. "105" becomes "10".
							customEntryField.Text = customEntryField.Text.Remove(customEntryField.Text.Length - 1);
						}
					}
				}
				Common.AddOrUpdateControl(customEntryField);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is invoked when the text of a 32-bit integer entry changes.
	/// It checks the inputted value and limits the entry to the required maximum value of 2147483647.
	/// If the entered value exceeds the maximum limit, it displays an alert and removes the last character from the entry.
	/// After checking, it adds or updates the Common FieldSeeker control with the CustomEntryField object as a parameter.
	/// </summary>
	/// <param name="sender">The object that generated the event</param>
	/// <param name="e">Event Arguments</param>
	private void OnEntry_32TypeChanged(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			CustomEntryField customEntryField = sender as CustomEntryField;
			if (customEntryField.Text.Length > 0)
			{
				string entrytext = ((CustomEntryField)sender).Text;
				// Parsing as Int64 lets values just past the Int32 range reach the range check.
				// 2147483648 is cut back to 214748364. Text that isn't a whole number, or that is
				// beyond Int64, throws into the catch, and the control is not stored for that
				// change.
				long itemObject = Convert.ToInt64(customEntryField.Text);

				int maxInt = int.MaxValue;
				int minInt = int.MinValue;

				if (itemObject < minInt || itemObject > maxInt)
				{
					DisplayAlert("Info!", "You can enter upto " + maxInt.ToString(), "OK");
					customEntryField.Text = entrytext.Remove(entrytext.Length - 1);
				}
				FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customEntryField);
			}
			else
			{
				FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customEntryField);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is triggered when the text in an entry field is changed.
	/// It checks if the entry is numeric and within a certain range, and makes corrections accordingly.
	/// </summary>
	/// <param name="sender">The entry field that was changed.</param>
	/// <param name="e">An event argument containing information about the change.</param>
	private void OnEntry_16TypeChanged(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			CustomEntryField customEntryField = sender as CustomEntryField;
			if (customEntryField.Text.Length > 0)
			{
				string entrytext = ((CustomEntryField)sender).Text;
				// Parsed as Int32 and then checked against the Int16 range, so 32768 is cut back
				// to 3276. Text beyond Int32 or not numeric throws into the catch before the
				// control is stored.
				int itemObject = Convert.ToInt32(customEntryField.Text);

				int maxInt = short.MaxValue;
				int minInt = short.MinValue;

				if (itemObject < minInt || itemObject > maxInt)
				{
					DisplayAlert("Info!", "You can enter upto " + maxInt.ToString(), "OK");
					customEntryField.Text = entrytext.Remove(entrytext.Length - 1);
				}
				FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customEntryField);
			}
			else
			{
				FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customEntryField);
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Updates the model object's control property with the provided value.
	/// </summary>
	/// <param name="sender">The CustomEntryField object.</param>
	/// <param name="e">The event arguments.</param>
	private void ObjEntry_TextChanged(object sender, object e)
	{
		IsUpdate = true;
		FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomEntryField)sender);
	}

	/// <summary>
	/// This method is triggered when a CustomEditor control's text is changed.
	/// \nIt sets the `IsUpdate` field to true and calls the `AddOrUpdateControl` method of the `Common` class.
	/// </summary>
	private void ObjEditor_TextChanged(object sender, object e)
	{
		IsUpdate = true;
		FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomEditor)sender);
	}


	/// <summary>
	/// Handles the date changed event of the start date picker control.
	/// </summary>
	/// <param name="sender">The source object that triggered the event.</param>
	/// <param name="e">The event arguments.</param>
	private void StartDatePicker_DateChanged(object sender, object e)
	{
		try
		{
			// Nothing happens until the finish picker exists, since a start date alone has nothing
			// to compare against.
			if (EndDateTimePicker == null)
			{
				return;
			}
			IsUpdate = true;
			CustomDateTimePicker DateTimePickerData = (CustomDateTimePicker)sender;
			// MiniStartDate is the lower bound the date pickers compare against. The finish date
			// is raised to the start date when it falls earlier.
			MiniStartDate = DateTimePickerData.DateValue;

			if (DateTimePickerData.DateValue > EndDateTimePicker.DateValue)
			{
				EndDateTimePicker.DateValue = DateTimePickerData.DateValue;
			}

			FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(DateTimePickerData);
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Is triggered when the selected time of the object picker is changed. Sets the value of the IsUpdate variable to true and updates the control.
	/// </summary>
	private void ObjTimePicker_PropertyChanged(object sender, object e)
	{
		IsUpdate = true;
		FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomTimePick)sender);
	}

	/// <summary>
	/// Marks the form as updated when a switch is toggled.
	/// </summary>
	/// <param name="sender">The `SwitchCell` control sender.</param>
	/// <param name="e">Checkbox cell event arguments.</param>
	private void Cell_OnChanged(object sender, ToggledEventArgs e)
	{
		try
		{
			IsUpdate = true;

			string CheckedTextChanged = string.Empty;
			string labelTextChanged = (sender as SwitchCell).ClassId.Split('-')[0].Trim();

		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method handles the habitat type selection in a mosquito inspection form.
	/// It adds or removes the selected habitat type from the `HabitatList` and enables/disables the selection based on whether the selected habitat type exceeds the maximum length.
	/// </summary>
	private async void habitatType(object sender, object e)
	{
		try
		{

			IsUpdate = true;
			var frame = (Frame)e;
			var type = frame.ClassId;

			foreach (var item in ((HorizontalStackLayout)frame.Content).Children)
			{
				if (item.GetType().Name == "Label")
				{
					objLabel = (Label)item;
				}
			}

			// A frame with background D2121F counts as selected. Any other color is a deselect,
			// which removes the code if present.
			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (HabitatList.Count > 0)
				{
					// The limit counts only the characters of the chosen codes, with no
					// separators. With a limit of 10, "Pond" (4) plus "Ditch" (5) is 9, so adding
					// "Tire" (4) makes 13 and is rejected. The check is skipped while the list is
					// empty, so the first choice is always accepted. A rejected chip gets its
					// unselected colors back.
					if (HabitatList.Sum(x => x.Length) + type.Length > habitatItemsLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "Habitat-type field length limit has reached.", "Ok");
						return;
					}
				}
				HabitatList.Add(type);
			}
			else
			{
				if (HabitatList.Contains(type))
				{
					HabitatList.Remove(type);
				}
			}

		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}

	}

	/// <summary>
	/// This method is triggered when a container type is selected or unselected from the form elements.
	/// It updates the IsUpdate variable to true and checks if the selected container type has exceeded the limit
	/// set for container type in the mosquito inspection form elements. If the limit has been exceeded,
	/// it displays an alert and removes the selected container type from the UI. Otherwise,
	/// it adds the selected container type to the ContainerList variable.
	/// </summary>
	private async void containerType(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			var frame = (Frame)e;
			var type = frame.ClassId;

			foreach (var item in ((HorizontalStackLayout)frame.Content).Children)
			{
				if (item.GetType().Name == "Label")
				{
					objLabel = (Label)item;
				}
			}

			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (ContainerList.Count > 0)
				{
					// Same rule as habitats, against containerItemsLength. Duplicates are not
					// filtered here.
					if (ContainerList.Sum(x => x.Length) + type.Length > containerItemsLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "Container-type field length limit has reached.", "Ok");
						return;
					}
				}

				ContainerList.Add(type);
			}
			else
			{
				if (ContainerList.Contains(type))
				{
					ContainerList.Remove(type);
				}
			}

		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is invoked when a user selects an action type from the list. It adds the corresponding action to the ActionList if it is not already present.
	/// </summary>
	private async void actionType(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			var frame = (Frame)e;
			var type = frame.ClassId;

			foreach (var item in ((HorizontalStackLayout)frame.Content).Children)
			{
				if (item.GetType().Name == "Label")
				{
					objLabel = (Label)item;
				}
			}

			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (ActionList.Count > 0)
				{
					// The length check runs before the duplicate check, so reselecting a code
					// already in the list can still trigger the limit alert.
					if (ActionList.Sum(x => x.Length) + type.Length > siteActionsLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "Action-type field length limit has reached.", "Ok");
						return;
					}
					if (ActionList.Contains(type))
					{
						return;
					}
				}
				ActionList.Add(type);
			}
			else
			{
				if (ActionList.Contains(type))
				{
					ActionList.Remove(type);
				}
			}

		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// Handles the selection of site condition in the user inspection form.
	/// </summary>
	private async void sitecondType(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			var frame = (Frame)e;
			var type = frame.ClassId;

			foreach (var item in ((HorizontalStackLayout)frame.Content).Children)
			{
				if (item.GetType().Name == "Label")
				{
					objLabel = (Label)item;
				}
			}

			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				if (SitecondList.Count > 0)
				{
					// Same order as actions: the length limit is checked first, then duplicates
					// are ignored.
					if (SitecondList.Sum(x => x.Length) + type.Length > siteCondLength)
					{
						frame.BackgroundColor = Color.FromArgb("FFE5E7");
						objLabel.TextColor = Color.FromArgb("D2121F");
						await DisplayAlert("Information", "Sitecond-type field length limit has reached.", "Ok");
						return;
					}
					if (SitecondList.Contains(type))
					{
						return;
					}
				}
				SitecondList.Add(type);
			}
			else
			{
				if (SitecondList.Contains(type))
				{
					SitecondList.Remove(type);
				}
			}

		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}

	/// <summary>
	/// This method is triggered when a user selects or deselects a Life stage in the mosquito inspection form. It updates the LstagesList accordingly with the selected or deselected Life stage.
	/// </summary>
	private void lstagesType(object sender, object e)
	{
		try
		{
			IsUpdate = true;
			var frame = (Frame)e;
			var type = frame.ClassId;

			foreach (var item in ((HorizontalStackLayout)frame.Content).Children)
			{
				if (item.GetType().Name == "Label")
				{
					objLabel = (Label)item;
				}
			}

			if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
			{
				// Life stages have no length limit, and only duplicates are ignored.
				if (LstagesList.Contains(type))
				{
					return;
				}
				LstagesList.Add(type);
			}
			else
			{
				if (LstagesList.Contains(type))
				{
					LstagesList.Remove(type);
				}
			}
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);

		}
	}


	/// <summary>
	/// Builds the image gallery view and pushes a page with a ScrollView that shows it.
	/// </summary>
	public void CreateImageGallery()
	{

		try
		{
			// The gallery page is pushed right after the view is started. ImageLayout must already
			// exist when this runs.
			CreateImageGalleryView();
			ContentPage ImageGallery = new ContentPage { Content = new ScrollView { Content = ImageLayout }, Title = "Image Gallery" };
			Navigation.PushAsync(ImageGallery);
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}
}
