/*
 * Builds the activity history for a selected landing count location and shows a species table for
 * each record on demand. BindLandingCountActivityHistoryList follows every relationship of the
 * selected feature's table. It keeps related records created within the last
 * AppSetting.HistoryDaysLimit days and binds them to ActivityHistoryListView, grouped by table
 * name. OnAddClicked handles a button inside each list row: it matches that row's GlobalID against
 * the TRAPDATA_ID of the feature lists in combinedDatas, then fills or hides the row's SubListView
 * grid. Both methods use the page's loading overlay and report errors to App Center instead of
 * rethrowing them.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
	/// <summary>
	/// Reads _landingCountInformation.SelectedArcGISFeature, so that must be set before this runs.
	/// If no record survives the date filter, the user is told and the page is popped.
	/// </summary>
	async Task BindLandingCountActivityHistoryList()
	{
		// The overlay stays up until one of the branches below turns it off, and the catch turns
		// it off as well, so a failed query does not leave it showing.
		DisplayModalLoading(true);

		string ListTitle = string.Empty;
		FeatureAttributesHelper ObjFeatureAttributesHelper;
		List<FeatureAttributesHelper>? ObjFeatureAttributesHelperList;

		try
		{
			ArcGISFeature SelectedArcGISFeature = _landingCountInformation.SelectedArcGISFeature;

			var listOfInfos = new List<RelationshipInfo>();

			GeodatabaseFeatureTable table = null;
			ServiceFeatureTable _featureTable = null;

			EditFieldsInfo editFieldsInfo;

			// Offline mode reads the schema from a local geodatabase table and online mode from a
			// service table. Whichever variable is not chosen stays null, so the query below
			// repeats the same IsOffline test.
			if (AppSetting.IsOffline)
			{
				table = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
				editFieldsInfo = table.LayerInfo.EditFieldsInfo;
				listOfInfos = table.LayerInfo.RelationshipInfos.ToList();
			}
			else
			{
				_featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
				editFieldsInfo = _featureTable.LayerInfo.EditFieldsInfo;
				listOfInfos = _featureTable.LayerInfo.RelationshipInfos.ToList();
			}

			if (listOfInfos != null)
			{
				ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();

				foreach (RelationshipInfo relationshipInfo in listOfInfos)
				{

					// Cutoff for the history window, taken from today's date less HistoryDaysLimit
					// days. With a limit of 30, records created on or before that point 30 days
					// back are skipped below.
					DateTime HistoryDate = Convert.ToDateTime(DateTime.Today.ToUniversalTime().ToString()).ToUniversalTime().AddDays(-AppSetting.HistoryDaysLimit);

					IReadOnlyList<RelatedFeatureQueryResult>? ArrRelatedFeatureQueryResult = null;
					RelatedQueryParameters RelatedQueryParameters = new RelatedQueryParameters(relationshipInfo);
					// 1=1 applies no attribute filter, so every related record comes back and age
					// filtering is done in code below.
					RelatedQueryParameters.WhereClause = "1=1";

					// The online query asks for all fields, and each returned feature is also
					// loaded individually below before its attributes are read.
					if (AppSetting.IsOffline)
						ArrRelatedFeatureQueryResult = await table.QueryRelatedFeaturesAsync(SelectedArcGISFeature, RelatedQueryParameters);
					else
						ArrRelatedFeatureQueryResult = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, RelatedQueryParameters, QueryFeatureFields.LoadAll);


					if (ArrRelatedFeatureQueryResult != null && ArrRelatedFeatureQueryResult.ToList().Any())
					{
						foreach (var featureQueryResult in ArrRelatedFeatureQueryResult.ToArray())
						{
							if (featureQueryResult.ToArray().Length > 0)
							{
								foreach (Feature inspection in featureQueryResult.ToArray())
								{
									ObjFeatureAttributesHelper = new FeatureAttributesHelper();
									ListTitle = string.Empty;
									// Loading makes the attributes available before they are read.
									// The dictionary is a new collection built from them, so the
									// helper does not hold the feature's own attribute collection.
									await (inspection as ArcGISFeature).LoadAsync();
									Dictionary<string, object> dicAttributes = new Dictionary<string, object>(inspection.Attributes);

									object? objCrateDate = inspection.GetAttributeValue(editFieldsInfo.CreationDateField);


									// Records without a creation date skip the age check entirely
									// and keep the helper's default CreatedDate.
									if (dicAttributes.ContainsKey(editFieldsInfo.CreationDateField) && objCrateDate != null)
									{

										//if created date is greter than then set it in list
										if ((DateTimeOffset)objCrateDate <= HistoryDate)
											continue;
										ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(editFieldsInfo.CreationDateField)).DateTime.ToLocalTime();
									}

									ObjFeatureAttributesHelper.FeatureAttributeDictionary = dicAttributes;
									ObjFeatureAttributesHelper.GlobalID = inspection.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
									ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
									ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;

									// The title is built from the optional start, end and
									// technician values in that order, each appended only when
									// present. For example, a start value plus a technician gives
									// " to <start>(By: <tech>)".
									if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey)
										&& inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
									{
										// Converted to local time and formatted as MM-dd-yyyy
										// HH:mm:ss; the same string goes into the title and into
										// StartDateTime.
										var sDateTime = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime().ToString("MM-dd-yyyy HH:mm:ss");
										ListTitle += " to " + sDateTime;
										ObjFeatureAttributesHelper.StartDateTime = sDateTime;
									}

									if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME)
										&& inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
									{
										var eDateTime = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime().ToString("MM-dd-yyyy HH:mm:ss");
										ListTitle += " to " + eDateTime;
										ObjFeatureAttributesHelper.EndDateTime = eDateTime;
									}

									if (inspection.Attributes.ContainsKey(AppSetting.Field.FieldTech)
										&& inspection.GetAttributeValue(AppSetting.Field.FieldTech) != null)
									{
										var FieldTech = inspection.GetAttributeValue(AppSetting.Field.FieldTech).ToString();
										ListTitle += "(By: " + FieldTech + ")";
										ObjFeatureAttributesHelper.Technician = FieldTech;
									}

									ObjFeatureAttributesHelper.Title = ListTitle;

									ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);

									// The flags are set after Add, but the list holds the same
									// object, so the stored entry still receives them. Only
									// VisibilityTrapLandServiceSample is switched on for these
									// rows.
									ObjFeatureAttributesHelper.VisibilityStormDrain = false;
									ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
									ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = true;
									ObjFeatureAttributesHelper.VisibilityULV = false;
								}
							}
						}
					}
				}


				if (ObjFeatureAttributesHelperList.Count > 0)
				{
					// Sorting newest first before GroupBy keeps each table's records newest first.
					// Because GroupBy preserves source order, groups also appear in the order of
					// their newest record.
					var groupedList = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();
					var listOfFeatureAttributesHelper = new List<FeatureAttributesHelperGroupList>();

					foreach (var group in groupedList)
					{
						// Each group pairs the table name key with its records, which gives the
						// list view its grouped sections.
						var helperGroupList = new FeatureAttributesHelperGroupList(group.Key, group.ToList());
						listOfFeatureAttributesHelper.Add(helperGroupList);
					}

					ActivityHistoryListView.ItemsSource = listOfFeatureAttributesHelper;
					DisplayModalLoading(false);
				}
				else
				{
					// The overlay is hidden before the alert, and return skips the trailing
					// DisplayModalLoading call.
					DisplayModalLoading(false);
					await DisplayAlert("Info!", "No related history found for this location", "OK");
					await Navigation.PopAsync(); //Go back to previous Screen
					return;
				}
			}
			else
			{
				// Reached only when listOfInfos is null; the overlay is hidden by the call after
				// this branch.
				await DisplayAlert("Info!", "No activity location found", "OK");
				await Navigation.PopAsync(); //Go back to previous Screen
			}
			DisplayModalLoading(false);
		}
		catch (Exception exc)
		{
			// Errors are logged to App Center and the overlay is hidden, so the page remains
			// usable.
			Crashes.TrackError(exc);
			DisplayModalLoading(false);
		}
	}

	/// <summary>
	/// Toggles the species breakdown grid under the tapped row: a visible grid is hidden, and a
	/// hidden one is rebuilt from combinedDatas each time it opens.
	/// </summary>
	private void OnAddClicked(object sender, EventArgs e)
	{
		try
		{
			var button = (Button)sender;
			var objFeatureAttributesHelper = button.BindingContext as FeatureAttributesHelper;

			if (objFeatureAttributesHelper != null)
			{
				// The grid is found by name from the button's parent, so the row template must
				// keep a Grid named SubListView reachable from there.
				var subListView = button.Parent.FindByName<Grid>("SubListView");
				if (subListView != null)
				{
					if (subListView.IsVisible)
					{
						subListView.IsVisible = false;
					}
					else
					{
						List<string> listSpecies = new List<string>();
						List<string> listMales = new List<string>();
						List<string> listFemales = new List<string>();
						List<string> listTotal = new List<string>();

						if (combinedDatas.Count > 0)
						{
							foreach (var innerList in combinedDatas)
							{
								if (innerList.Count > 0)
								{
									// A feature list belongs to this row when its first feature's
									// TRAPDATA_ID equals the row's GlobalID. All features in a
									// matching list are then taken, and several matching lists are
									// appended one after another.
									if (objFeatureAttributesHelper.GlobalID.ToString() == innerList[0].GetAttributeValue("TRAPDATA_ID").ToString())
									{
										foreach (Feature item in innerList)
										{
											var Species = item.GetAttributeValue("SPECIES");
											var Males = item.GetAttributeValue("MALES");
											var Females = item.GetAttributeValue("FEMALES");
											var Total = item.GetAttributeValue("TOTAL");

											// The four lists grow together, so index i refers to
											// the same feature in each when the rows are laid out.
											listSpecies.Add((string)Species);
											listMales.Add(Males.ToString());
											listFemales.Add(Females.ToString());
											listTotal.Add(Total.ToString());
										}
									}
								}
							}

						}

						// Old labels are removed first so that reopening the grid does not stack a
						// second copy over the first.
						subListView.Children.Clear();
						subListView.IsVisible = true;

						if (listSpecies.Count > 0)
						{
							//Header Start
							var species = new Label() { Text = "Species", FontAttributes = FontAttributes.Bold };
							var males = new Label() { Text = "Males", FontAttributes = FontAttributes.Bold };
							var females = new Label() { Text = "Females", FontAttributes = FontAttributes.Bold };
							var total = new Label() { Text = "Total", FontAttributes = FontAttributes.Bold };


							// Row 0 holds the header, and data item i goes into grid row i + 1.
							subListView.Add(species, 0, 0);
							subListView.Add(males, 1, 0);
							subListView.Add(females, 2, 0);
							subListView.Add(total, 3, 0);
							//Header End

							for (int i = 0; i < listSpecies.Count; i++)
							{
								//Data Start
								var speciesData = new Label { Text = listSpecies[i] };
								speciesData.HorizontalOptions = LayoutOptions.StartAndExpand;
								speciesData.VerticalOptions = LayoutOptions.StartAndExpand;
								speciesData.VerticalTextAlignment = TextAlignment.Start;
								speciesData.HorizontalTextAlignment = TextAlignment.Start;
								speciesData.LineBreakMode = LineBreakMode.TailTruncation;

								var malesData = new Label { Text = listMales[i] };
								malesData.HorizontalOptions = LayoutOptions.StartAndExpand;
								malesData.VerticalOptions = LayoutOptions.StartAndExpand;
								malesData.VerticalTextAlignment = TextAlignment.Center;

								var femalesData = new Label { Text = listFemales[i] };
								femalesData.HorizontalOptions = LayoutOptions.StartAndExpand;
								femalesData.VerticalOptions = LayoutOptions.StartAndExpand;
								femalesData.VerticalTextAlignment = TextAlignment.Center;

								var totalData = new Label { Text = listTotal[i] };
								totalData.HorizontalOptions = LayoutOptions.StartAndExpand;
								totalData.VerticalOptions = LayoutOptions.StartAndExpand;
								totalData.VerticalTextAlignment = TextAlignment.Center;

								subListView.Add(speciesData, 0, i + 1);
								subListView.Add(malesData, 1, i + 1);
								subListView.Add(femalesData, 2, i + 1);
								subListView.Add(totalData, 3, i + 1);
								//Data End
							}

							// The column and row definitions are added only once per grid, when it
							// has none yet. Later expands of the same grid reuse
							// them.
							if (subListView.ColumnDefinitions.Count == 0)
							{
								subListView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
								subListView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
								subListView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
								subListView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
								subListView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
								isGridInitialized = true;
							}

							// The height allows 40 units per row, including the header: three
							// species give (3 + 1) * 40 = 160.
							subListView.HeightRequest = (listSpecies.Count + 1) * 40;
						}
						else
						{
							// With no matching species, a short grid with a single message label
							// is shown instead of a table.
							subListView.HeightRequest = 20;
							subListView.Children.Add(new Label { Text = "No record found" });
						}
					}

					// The enclosing ViewCell is three parents up from the button. ForceUpdateSize
					// makes the list measure the row again after the grid is shown, hidden or
					// resized.
					ViewCell viewCell = button?.Parent?.Parent?.Parent as ViewCell;
					viewCell.ForceUpdateSize();
				}
			}
		}
		catch (Exception exc)
		{
			// Errors are reported to App Center instead of being rethrown from the click handler.
			Crashes.TrackError(exc);
			DisplayModalLoading(false);
		}
	}
}
