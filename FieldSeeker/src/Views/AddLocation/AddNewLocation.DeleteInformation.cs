/*
 * Deletes a location feature chosen on this page, along with the records tied to it, from either
 * the offline geodatabase or the online web map tables, depending on AppSetting.IsOffline. After
 * the user confirms, a branch picked by NewLocationType queries each related table with a WHERE
 * clause built from the location's GlobalId and removes child rows before their parents. For
 * point, line and polygon locations the order is product transactions, treatments, sample
 * containers, sample details, samples, habitat and container links, then inspections; QA children,
 * QA inspections and time cards follow. Online, each delete is pushed with ApplyEditsAsync, and
 * the first result with errors shows an alert, clears IsBusy and stops; offline, deletes go to the
 * geodatabase tables without those checks. The location itself is removed last, the page is
 * popped, and any exception goes to App Center crash tracking.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using Common = FieldSeekerMAUI.Helpers.Common;
using Page = Microsoft.Maui.Controls.Page;
using Symbol = Esri.ArcGISRuntime.Symbology.Symbol;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
	/// <summary>
	/// Being async void, this returns to its caller at the first await. Callers see progress only
	/// through IsBusy and the alerts, and exceptions are handled only by the catch block at the
	/// end.
	/// </summary>
	public async void DeleteInformation()
	{

		// Does nothing while another operation holds IsBusy or when EdittableFlag is false, and no
		// alert explains the refusal.
		if (!addNewLocationViewModel.IsBusy && EdittableFlag)
		{
			// Reset so each run starts with no message; every later alert that shows AlertMessage
			// assigns it first.
			AlertMessage = "";
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				bool answer = await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel");
                if (answer)
				{
					// Set before the first query. Every exit below clears it again: each early
					// return after an edit error, the normal end, and the catch block.
					addNewLocationViewModel.IsBusy = true;

					#region Mosquito delete

					// These locals are reused across branches for different layers. In the sample,
					// landing count and trap branches, the timeCard and mosquito names hold other
					// tables, so go by the layer passed to each lookup, not by the variable name.
					QueryParameters queryParams = new QueryParameters();
					// Stays null until a query runs and is then overwritten by each later query in
					// the branch.
					FeatureQueryResult? selectedFeatures = null;
					ServiceFeatureTable? timeCardTable;
					ServiceFeatureTable? mosquiteInspectionTable;
					ServiceFeatureTable? QAMosquiteInspectionTable;
					GeodatabaseFeatureTable? timeCardGeoTable;
					GeodatabaseFeatureTable? mosGeoTable;
					GeodatabaseFeatureTable? qaMosGeoTable;
					// Point, line and polygon locations get the full cascade below. Sample,
					// landing count and trap locations have shorter branches, and any other type
					// skips straight to deleting the location itself.
					if (NewLocationType == NewLocationType.PointLocation || NewLocationType == NewLocationType.LineLocation || NewLocationType == NewLocationType.PolygonLocation)
					{
                        // Delete mosquite inspection related data
                        timeCardTable = null;
						mosquiteInspectionTable = null;
						QAMosquiteInspectionTable = null;
						timeCardGeoTable = null;
						mosGeoTable = null;
						qaMosGeoTable = null;
						// Only one table of each pair is filled: geodatabase tables from the
						// offline map area when offline, service feature tables from the web map
						// otherwise. The later checks pair IsOffline with the matching non-null
						// table.
						if (AppSetting.IsOffline)
						{
							timeCardGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.TimeCard, AppSetting.OfflineMapArea);
							mosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.MosquitoInspection, AppSetting.OfflineMapArea);
							qaMosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.QAMosquitoInspection, AppSetting.OfflineMapArea);

                        }
						else
						{
							timeCardTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
							mosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
							QAMosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QAMosquitoInspection, WebMapModel.Webmap);
						}
                        // This one clause, keyed on the location, is reused for the mosquito
                        // inspection, QA inspection and time card queries in this branch.
                        queryParams = new QueryParameters();
						if (NewLocationType == NewLocationType.PointLocation)
						{
							// The GlobalId is parsed and reformatted. A value such as
							// {6F9619FF-8B86-D011-B42D-00C04FC964FF} becomes
							// 6f9619ff-8b86-d011-b42d-00c04fc964ff, and the clause compares the
							// POINTLOCID field with UPPER('{6f9619ff-…}'), so the database sees
							// the upper-case braced form. A missing key or unparsable value throws
							// here and ends in the outer catch.
							queryParams.WhereClause = AppSetting.Field.POINTLOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
						}
						else if (NewLocationType == NewLocationType.LineLocation)
						{
							// Same key construction as the point case, against the LINELOCID
							// field; the polygon case below uses POLYGONLOCID.
							queryParams.WhereClause = AppSetting.Field.LINELOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
						}
						else if (NewLocationType == NewLocationType.PolygonLocation)
						{
							queryParams.WhereClause = AppSetting.Field.POLYGONLOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
						}
						// Offline geodatabase queries use the single-argument overload; the online
						// query asks for every field with QueryFeatureFields.LoadAll.
						if (AppSetting.IsOffline && mosGeoTable != null)
						{
							selectedFeatures = await mosGeoTable.QueryFeaturesAsync(queryParams);
						}
						else if (!AppSetting.IsOffline && mosquiteInspectionTable != null)
						{
							selectedFeatures = await mosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
						}



                        // Materialised so the same inspections can be walked for their children
                        // and then passed to a single delete call after the loop.
                        List<Feature> features = selectedFeatures.ToList();
						if (features.Any())
						{
							// Each inspection's dependants are removed inside this loop; the
							// inspections themselves are deleted together once the loop finishes.
							foreach (Feature feature in features)
							{
								#region Treatment +  Samples

								// Declared per inspection, so each pass looks up the treatment and
								// transaction tables again.
								ServiceFeatureTable? treatmentTable = null;
								GeodatabaseFeatureTable? treatmentGeoTable = null;
								GeodatabaseFeatureTable? transactionGeoTable = null;
								ServiceFeatureTable? transactionTable = null;
								// Online, the transaction table comes through
								// Common.GetWebMapTable, a different helper from the by-name
								// lookup used for the other tables.
								if (AppSetting.IsOffline)
								{
									treatmentGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.Treatment, AppSetting.OfflineMapArea);
									transactionGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);

                                }
								else
								{
									treatmentTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
									transactionTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
								}
								// Treatments and, below, samples are matched on INSP_ID. The key
								// is built from the inspection feature's GlobalId.
								QueryParameters treatSamQP = new QueryParameters
								{
									WhereClause = AppSetting.Field.INSP_ID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
								};

								FeatureQueryResult? treatSamQpResult = null;

								if (AppSetting.IsOffline)
								{
									// Offline uses the geodatabase table; online asks the service
									// for all fields. Either result feeds the treatment list
									// below.
									treatSamQpResult = await treatmentGeoTable.QueryFeaturesAsync(treatSamQP);
								}
								else
								{
									treatSamQpResult = await treatmentTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
								}
								List<Feature> treatSamFeatures = treatSamQpResult.ToList();
								if (treatSamFeatures.Any())
								{
									// For each treatment, its inventory transaction rows, matched
									// on TreatId against the treatment's GlobalId, are removed
									// before the treatment itself.
									foreach (Feature treatmentItem in treatSamFeatures)
									{
										//Delete Product inentory
										QueryParameters qpInventory = new QueryParameters
										{
											WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(treatmentItem.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
										};

										FeatureQueryResult? inventoryQpResult;
										if (AppSetting.IsOffline)
										{
											inventoryQpResult = await transactionGeoTable.QueryFeaturesAsync(qpInventory);
                                            // Offline, the query result is passed straight to the
                                            // delete, and nothing is applied to a service.
                                            await transactionGeoTable.DeleteFeaturesAsync(inventoryQpResult);

                                        }
										else
										{
											inventoryQpResult = await transactionTable.QueryFeaturesAsync(qpInventory, QueryFeatureFields.LoadAll);
                                            await transactionTable.DeleteFeaturesAsync(inventoryQpResult);
                                            // ApplyEditsAsync pushes the pending delete to the
                                            // service. The first EditResult with errors shows an
                                            // alert, clears IsBusy and ends the method. Deletes
                                            // applied in earlier steps stay applied.
                                            IReadOnlyList<EditResult> results = await transactionTable.ApplyEditsAsync();
                                            foreach (EditResult result in results)
                                            {
                                                if (result.CompletedWithErrors)
                                                {
                                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                                    addNewLocationViewModel.IsBusy = false;
                                                    return;
                                                }
                                            }
                                        }
										// Runs in both modes with a copy of the treatment's
										// attributes, after that treatment's transactions are
										// deleted. A false return is treated as a failed delete
										// and stops the method before any treatment is removed.
										bool isInventoryAdded = await Common.AddInventoryProduct(new Dictionary<string, object>(treatmentItem.Attributes));
										if (!isInventoryAdded)
										{
											AlertMessage = "Feature not deleted successfully.".ToString();
											await DisplayAlert("Info!", AlertMessage, "OK");
											addNewLocationViewModel.IsBusy = false;
											return;
										}
                                    }

									if (AppSetting.IsOffline)
									{
										// All treatments for this inspection go in one call, only
										// after every one has passed the inventory step.
										await treatmentGeoTable.DeleteFeaturesAsync(treatSamFeatures);
									}
									else
									{
										// Online, the batch delete is followed by ApplyEditsAsync
										// and the same abort-on-first-error check used throughout.
										await treatmentTable.DeleteFeaturesAsync(treatSamFeatures);
                                        IReadOnlyList<EditResult> results = await treatmentTable.ApplyEditsAsync();
                                        foreach (EditResult result in results)
                                        {
                                            if (result.CompletedWithErrors)
                                            {
                                                AlertMessage = "Feature not deleted successfully.".ToString();
                                                await DisplayAlert("Info!", AlertMessage, "OK");
                                                addNewLocationViewModel.IsBusy = false;
                                                return;
                                            }
                                        }
                                    }

								}

                                    #region Delete Samples

                                    // This step and the habitat and container steps below run
                                    // for every inspection, whether or not a treatment was found.
                                    ServiceFeatureTable? sampleTable = null;
									// The sample lookup reuses treatSamQP, which still holds the
									// INSP_ID clause, so samples are matched on the same
									// inspection key as treatments. treatSamQpResult and
									// treatSamFeatures are reused for the samples.
									GeodatabaseFeatureTable? sampleGeoTable = null;
									if (AppSetting.IsOffline)
									{
										sampleGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSample, AppSetting.OfflineMapArea);
										treatSamQpResult = await sampleGeoTable.QueryFeaturesAsync(treatSamQP);
                                    }
									else
									{
										sampleTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
										treatSamQpResult = await sampleTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                                    }
									// An empty sample list skips container and detail cleanup, and
									// execution goes straight on to the habitat step.
									treatSamFeatures = treatSamQpResult.ToList();
									if (treatSamFeatures.Any())
									{
										// Detail and container tables are looked up once per
										// inspection that has samples, then shared by every sample
										// in the loop below.
										ServiceFeatureTable? containerRelateTable = null;
										GeodatabaseFeatureTable? containerRelateGeoTable = null;
										ServiceFeatureTable? sampleDetailsTable = null;
										GeodatabaseFeatureTable? sampleDetailsGeoTable = null;
										QueryParameters sampleDetailsQP = new QueryParameters();

                                        QueryParameters sampleContainerQP = new QueryParameters();

                                        if (AppSetting.IsOffline)
										{
											sampleDetailsGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSampleDetail, AppSetting.OfflineMapArea);
                                            containerRelateGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ContainerRelate, AppSetting.OfflineMapArea);
                                        }
										else
										{
											sampleDetailsTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
											containerRelateTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);

										}

                                        // Declared outside the loop and overwritten for each
                                        // sample.
                                        FeatureQueryResult? sampleDetailsQpResult = null;
                                        IReadOnlyList<EditResult> sampleDetailsEditResults;
                                        FeatureQueryResult? containerQpResult = null;

                                        foreach (Feature treatmentSampleItem in treatSamFeatures)
										{
											// Each sample's GlobalId feeds two clauses:
											// InsSample_ID selects its detail rows, and
											// INSPSAMPLEID selects its container-relate rows.
											sampleDetailsQP = new QueryParameters
											{
												WhereClause = AppSetting.Field.InsSample_ID + " = UPPER('{" + new Guid(treatmentSampleItem.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
											};

											sampleContainerQP = new QueryParameters
											{
												WhereClause = AppSetting.Field.INSPSAMPLEID + " = UPPER('{" + new Guid(treatmentSampleItem.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
											};


											// Containers are queried and removed before details
											// for each sample.
											if (AppSetting.IsOffline)
											{
                                                containerQpResult = await containerRelateGeoTable.QueryFeaturesAsync(sampleContainerQP);
                                            }
											else
											{
                                                containerQpResult = await containerRelateTable.QueryFeaturesAsync(sampleContainerQP, QueryFeatureFields.LoadAll);
                                            }
											// The delete runs even when this list is empty.
											// Online, ApplyEditsAsync then commits whatever edits
											// are pending on the container-relate table.
											List<Feature> containerFeatures = containerQpResult.ToList();
                                            if (AppSetting.IsOffline)
											{

                                                await containerRelateGeoTable.DeleteFeaturesAsync(containerFeatures);
                                            }
											else
											{
												// Online path: delete, apply, and abort on the first
												// EditResult flagged with errors.
												await containerRelateTable.DeleteFeaturesAsync(containerFeatures);
                                                sampleDetailsEditResults = await containerRelateTable.ApplyEditsAsync();
                                                foreach (EditResult result in sampleDetailsEditResults)
                                                {
                                                    if (result.CompletedWithErrors)
                                                    {
                                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                                        addNewLocationViewModel.IsBusy = false;
                                                        return;
                                                    }
                                                }
                                            }



                                            // Details are removed after the sample's container
                                            // links and before the samples themselves.
                                            if (AppSetting.IsOffline)
											{
                                                sampleDetailsQpResult = await sampleDetailsGeoTable.QueryFeaturesAsync(sampleDetailsQP);
                                            }
											else
											{
                                                // Online detail query loads all fields, matching the
                                                // other service queries.
                                                sampleDetailsQpResult = await sampleDetailsTable.QueryFeaturesAsync(sampleDetailsQP, QueryFeatureFields.LoadAll);
                                            }
											List<Feature> sampleDetailsFeatures = sampleDetailsQpResult.ToList();
                                            if (AppSetting.IsOffline)
											{

                                                await sampleDetailsGeoTable.DeleteFeaturesAsync(sampleDetailsFeatures);
                                            }
											else
											{
												// A detail apply failure aborts with the sample rows
												// and this inspection still present.
												await sampleDetailsTable.DeleteFeaturesAsync(sampleDetailsFeatures);
                                                sampleDetailsEditResults = await sampleDetailsTable.ApplyEditsAsync();
                                                foreach (EditResult result in sampleDetailsEditResults)
                                                {
                                                    if (result.CompletedWithErrors)
                                                    {
                                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                                        addNewLocationViewModel.IsBusy = false;
                                                        return;
                                                    }
                                                }
                                            }
                                        }
											// The samples for this inspection are deleted in one
											// call only after every sample's containers and
											// details are gone.
											if (AppSetting.IsOffline)
											{
												await sampleGeoTable.DeleteFeaturesAsync(treatSamFeatures);
											}
											else
											{
												// Online sample delete is applied and checked like
												// the other steps.
												await sampleTable.DeleteFeaturesAsync(treatSamFeatures);
                                                IReadOnlyList<EditResult> sampleEditResults = await sampleTable.ApplyEditsAsync();
                                                foreach (EditResult result in sampleEditResults)
                                                {
                                                    if (result.CompletedWithErrors)
                                                    {
                                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                                        addNewLocationViewModel.IsBusy = false;
                                                        return;
                                                    }
                                                }
                                            }

                                            containerRelateTable = null;
                                            containerRelateGeoTable = null;
                                            sampleDetailsTable = null;
                                            sampleDetailsGeoTable = null;
									}

                                    #endregion

                                    #region Habitat+Container

                                    ServiceFeatureTable? habitatTable = null;
									GeodatabaseFeatureTable? habitatGeoTable = null;
									// Habitat links are matched on Foreign_ID rather than INSP_ID,
									// still with the inspection's GlobalId. The query and result
									// variables are reused yet again.
									treatSamQP = new QueryParameters
									{
										WhereClause = AppSetting.Field.Foreign_ID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
									};
									// The HabitatRelate table is looked up per inspection, like
									// the other tables in this loop.
									if (AppSetting.IsOffline)
									{
										habitatGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.HabitatRelate, AppSetting.OfflineMapArea);
										treatSamQpResult = await habitatGeoTable.QueryFeaturesAsync(treatSamQP);
                                    }
									else
									{
										habitatTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.HabitatRelate, WebMapModel.Webmap);
										treatSamQpResult = await habitatTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                                    }
									treatSamFeatures = treatSamQpResult.ToList();


                                    // No emptiness check here: the delete and, online, the apply
                                    // step run even when no habitat links were found.
                                    if (AppSetting.IsOffline)
									{
										await habitatGeoTable.DeleteFeaturesAsync(treatSamFeatures);
									}
									else
									{
										// Online habitat delete uses the same apply-and-abort
										// pattern.
										await habitatTable.DeleteFeaturesAsync(treatSamFeatures);
                                        IReadOnlyList<EditResult> results = await habitatTable.ApplyEditsAsync();
                                        foreach (EditResult result in results)
                                        {
                                            if (result.CompletedWithErrors)
                                            {
                                                AlertMessage = "Feature not deleted successfully.".ToString();
                                                await DisplayAlert("Info!", AlertMessage, "OK");
                                                addNewLocationViewModel.IsBusy = false;
                                                return;
                                            }
                                        }
                                    }

                                    ServiceFeatureTable? containerTable = null;
									GeodatabaseFeatureTable? containerGeoTable = null;
									// Container links tied directly to the inspection are matched
									// on MosquitoInspID. This is a second pass over
									// ContainerRelate, separate from the per-sample INSPSAMPLEID
									// pass above.
									treatSamQP = new QueryParameters
									{
										WhereClause = AppSetting.Field.MosquitoInspID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
									};

									// Offline uses the geodatabase ContainerRelate table, online
									// the web map one.
									if (AppSetting.IsOffline)
									{
										containerGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ContainerRelate, AppSetting.OfflineMapArea);
										treatSamQpResult = await containerGeoTable.QueryFeaturesAsync(treatSamQP);
                                    }
									else
									{
										containerTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
										treatSamQpResult = await containerTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                                    }
									treatSamFeatures = treatSamQpResult.ToList();


                                    if (AppSetting.IsOffline)
									{
										await containerGeoTable.DeleteFeaturesAsync(treatSamFeatures);
									}
									else
									{
										// An online failure here leaves the inspection and its
										// time cards in place while the earlier child deletes stay
										// applied.
										await containerTable.DeleteFeaturesAsync(treatSamFeatures);
                                        IReadOnlyList<EditResult> results = await containerTable.ApplyEditsAsync();
                                        foreach (EditResult result in results)
                                        {
                                            if (result.CompletedWithErrors)
                                            {
                                                AlertMessage = "Feature not deleted successfully.".ToString();
                                                await DisplayAlert("Info!", AlertMessage, "OK");
                                                addNewLocationViewModel.IsBusy = false;
                                                return;
                                            }
                                        }
                                    }
                                    sampleTable = null;
									sampleGeoTable = null;
									habitatTable = null;
									habitatGeoTable = null;

									containerTable = null;
									containerGeoTable = null;

                                    #endregion
								treatmentTable = null;
								treatmentGeoTable = null;
                                transactionGeoTable = null;
                                transactionTable = null;

								#endregion
							}
							// Every inspection for the location is deleted in one call after all
							// their children. Offline, this changes only the geodatabase.
							if (AppSetting.IsOffline)
							{
								await mosGeoTable.DeleteFeaturesAsync(features);
                            }
							else
							{
                                // Online, the inspection batch is applied and checked; an error
                                // stops the method before the QA inspections are touched.
                                await mosquiteInspectionTable.DeleteFeaturesAsync(features);
                                IReadOnlyList<EditResult> results = await mosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}
                        // QA inspections are found with the same location clause used for the
                        // mosquito inspections.
                        if (AppSetting.IsOffline && qaMosGeoTable != null)
						{
							selectedFeatures = await qaMosGeoTable.QueryFeaturesAsync(queryParams);
						}
						else if (!AppSetting.IsOffline && QAMosquiteInspectionTable != null)
						{
							// Only the online QA query is wrapped. If it throws, the exception is
							// written to the console and the method carries on instead of
							// aborting.
							try
							{
								selectedFeatures = await QAMosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            }
							catch (Exception ex)
							{
								Console.WriteLine(ex.ToString());
							}
						}
						// features is reused and now refers to the QA inspections.
						features = selectedFeatures.ToList();
						if (features.Any())
						{
							// Each QA inspection's two child tables are cleared before the QA
							// inspections are deleted together after the loop.
							foreach (Feature feature in features)
							{
								#region Larv + Treatment Observation

								ServiceFeatureTable? transactionTable = null;
								GeodatabaseFeatureTable? transactionGeoTable = null;
								// Here transactionTable and transactionGeoTable hold the
								// QALarvCount table, not product transactions.
								if (AppSetting.IsOffline)
								{
									transactionGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.QALarvCount, AppSetting.OfflineMapArea);
								}
								else
								{
									transactionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QALarvCount, WebMapModel.Webmap);
								}

								// QALarvCount and QAProductObservation are both matched on
								// QAInsp_ID against the QA inspection's GlobalId, so this one
								// clause serves both queries.
								QueryParameters treatSamQP = new QueryParameters
								{
									WhereClause = AppSetting.Field.QAInsp_ID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')"
                                };

								FeatureQueryResult featureQueryResults = null;
                                if (AppSetting.IsOffline)
                                {
									featureQueryResults = await transactionGeoTable.QueryFeaturesAsync(treatSamQP);
                                }
                                else
                                {
									featureQueryResults = await transactionTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);

                                }

                                // Deleted without an emptiness check, like the habitat step.
                                List<Feature> qaInspFests = featureQueryResults.ToList();


                                // Offline, local delete only; online, delete then apply with the
                                // abort-on-error check.
                                if (AppSetting.IsOffline)
								{
									await transactionGeoTable.DeleteFeaturesAsync(qaInspFests);
								}
								else
								{
									await transactionTable.DeleteFeaturesAsync(qaInspFests);
                                    IReadOnlyList<EditResult> results = await transactionTable.ApplyEditsAsync();
                                    foreach (EditResult result in results)
                                    {
                                        if (result.CompletedWithErrors)
                                        {
                                            AlertMessage = "Feature not deleted successfully.".ToString();
                                            await DisplayAlert("Info!", AlertMessage, "OK");
                                            addNewLocationViewModel.IsBusy = false;
                                            return;
                                        }
                                    }
                                }

                                // Here treatmentTable and treatmentGeoTable hold the
                                // QAProductObservation table.
                                ServiceFeatureTable? treatmentTable = null;
								GeodatabaseFeatureTable? treatmentGeoTable = null;
                                if (AppSetting.IsOffline)
								{
									treatmentGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.QAProductObservation, AppSetting.OfflineMapArea);
								}
								else
								{
									treatmentTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.QAProductObservation, WebMapModel.Webmap);
								}
                                // Reuses the QAInsp_ID clause built above for this QA inspection.
                                if (AppSetting.IsOffline)
								{
									featureQueryResults = await treatmentGeoTable.QueryFeaturesAsync(treatSamQP);
								}
								else
								{
									featureQueryResults = await treatmentTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
								}
								qaInspFests = featureQueryResults.ToList();
								// QAProductObservation rows are removed after the QALarvCount rows
								// for the same QA inspection.
								if (AppSetting.IsOffline)
								{
									await treatmentGeoTable.DeleteFeaturesAsync(qaInspFests);
								}
								else
								{
									await treatmentTable.DeleteFeaturesAsync(qaInspFests);
                                    IReadOnlyList<EditResult> results = await treatmentTable.ApplyEditsAsync();
                                    foreach (EditResult result in results)
                                    {
                                        if (result.CompletedWithErrors)
                                        {
                                            AlertMessage = "Feature not deleted successfully.".ToString();
                                            await DisplayAlert("Info!", AlertMessage, "OK");
                                            addNewLocationViewModel.IsBusy = false;
                                            return;
                                        }
                                    }
                                }
                                transactionTable = null;
                                transactionGeoTable = null;
                                treatmentTable = null;
                                treatmentGeoTable = null;

                                #endregion
                            }
                            // QA inspections are deleted only after both child tables are cleared
                            // for every one of them.
                            if (AppSetting.IsOffline)
							{
								await qaMosGeoTable.DeleteFeaturesAsync(features);
							}
							else
							{
								// Online apply failure here stops the method before the time cards
								// are removed.
								await QAMosquiteInspectionTable.DeleteFeaturesAsync(features);
                                IReadOnlyList<EditResult> results = await QAMosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                        }



                        // Time cards for the location are matched with the same location clause
                        // and removed last in this branch.
                        if (AppSetting.IsOffline && timeCardGeoTable != null)
						{
							selectedFeatures = await timeCardGeoTable.QueryFeaturesAsync(queryParams);
						}
						else if (!AppSetting.IsOffline && timeCardTable != null)
						{
							selectedFeatures = await timeCardTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
						}
						features = selectedFeatures.ToList();
						// The query result itself, not the features list, is passed to the delete
						// call.
						if (AppSetting.IsOffline && timeCardGeoTable != null)
						{
							await timeCardGeoTable.DeleteFeaturesAsync(selectedFeatures);
						}
						else if (!AppSetting.IsOffline && timeCardTable != null)
						{
							// Online time card delete is applied and checked; success falls
							// through to deleting the location.
							await timeCardTable.DeleteFeaturesAsync(selectedFeatures);
                            IReadOnlyList<EditResult> results = await timeCardTable.ApplyEditsAsync();
                            foreach (EditResult result in results)
                            {
                                if (result.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    addNewLocationViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
					}
					#endregion

					#region Sample Delete
					else if (NewLocationType == NewLocationType.SampleLocation)
					{
						// For sample locations, the literal LOC_ID field is matched against the
						// location's GlobalId on the SampleCollection layer, and rows are deleted
						// only when the query returns some.
						QAMosquiteInspectionTable = null;
						qaMosGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = "LOC_ID = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							// Despite its name, qaMosGeoTable holds the SampleCollection
							// geodatabase table here.
							qaMosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.SampleCollection, AppSetting.OfflineMapArea);
							selectedFeatures = await qaMosGeoTable.QueryFeaturesAsync(queryParams);
							// The emptiness test skips the delete call when nothing matched.
							// Offline has no apply step.
							if (selectedFeatures.ToList().Any())
							{
								await qaMosGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online, QAMosquiteInspectionTable holds SampleCollection, and its
							// delete is applied and checked.
							QAMosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.SampleCollection, WebMapModel.Webmap);
							selectedFeatures = await QAMosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await QAMosquiteInspectionTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await QAMosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}

						// Despite its name, mosquiteInspectionTable here holds the TimeCard table,
						// matched on SAMPLELOCID.
						mosquiteInspectionTable = null;
						mosGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = AppSetting.Field.SAMPLELOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							mosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.TimeCard, AppSetting.OfflineMapArea);
							// Offline time card rows for the sample location are removed only if
							// the query found any.
							selectedFeatures = await mosGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await mosGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online TimeCard lookup; an apply error aborts before the
							// SampleCollection pass below.
							mosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
							selectedFeatures = await mosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await mosquiteInspectionTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await mosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}

						// Repeats the LOC_ID query on SampleCollection through the timeCard
						// variables and deletes whatever it returns.
						timeCardTable = null;
						timeCardGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = "LOC_ID = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							// Offline lookup of SampleCollection into timeCardGeoTable.
							timeCardGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.SampleCollection, AppSetting.OfflineMapArea);
							selectedFeatures = await timeCardGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online, the same SampleCollection table is fetched into
							// timeCardTable and handled with the usual apply check.
							timeCardTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.SampleCollection, WebMapModel.Webmap);
							selectedFeatures = await timeCardTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await timeCardTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}
                        
                    }
					#endregion

					#region LandingCountLocation Delete

					else if (NewLocationType == NewLocationType.LandingCountLocation)
					{
						// Landing count locations: LandingCount rows are matched on LOC_ID first,
						// then time cards on LCLOCID.
						timeCardTable = null;
						timeCardGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = "LOC_ID = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							// timeCardGeoTable holds the LandingCount geodatabase table in this
							// branch.
							timeCardGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.LandingCount, AppSetting.OfflineMapArea);
							selectedFeatures = await timeCardGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online LandingCount delete runs only for a non-empty result and
							// aborts on the first error.
							timeCardTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.LandingCount, WebMapModel.Webmap);
							selectedFeatures = await timeCardTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await timeCardTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}

						// mosquiteInspectionTable holds TimeCard again, queried with the LCLOCID
						// clause.
						mosquiteInspectionTable = null;
						mosGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = AppSetting.Field.LCLOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							mosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.TimeCard, AppSetting.OfflineMapArea);
							// Offline time card cleanup for the landing count location.
							selectedFeatures = await mosGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await mosGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
						}
						else
						{
							// Online TimeCard lookup by name from the web map, then delete and
							// apply if rows matched.
							mosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
							selectedFeatures = await mosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await mosquiteInspectionTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await mosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}
					}
                    #endregion

                    #region Trap Delete

                    else if (NewLocationType == NewLocationType.TrapLocation)
					{
						// Trap locations: TrapData rows are matched on LOC_ID first, then time
						// cards on TRAPLOCID.
						mosquiteInspectionTable = null;
						mosGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = "LOC_ID = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							mosGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.TrapData, AppSetting.OfflineMapArea);
							// Offline TrapData rows are deleted only when the LOC_ID query returns
							// any.
							selectedFeatures = await mosGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await mosGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online, mosquiteInspectionTable holds TrapData; an apply error
							// aborts before the time cards are removed.
							mosquiteInspectionTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TrapData, WebMapModel.Webmap);
							selectedFeatures = await mosquiteInspectionTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await mosquiteInspectionTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await mosquiteInspectionTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}

						// Time cards are removed after the trap data, keyed on TRAPLOCID.
						timeCardTable = null;
						timeCardGeoTable = null;
						queryParams = new QueryParameters();
						queryParams.WhereClause = AppSetting.Field.TRAPLOCID + " = UPPER('{" + new Guid((ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString())).ToString() + "}')";
                        if (AppSetting.IsOffline)
						{
							timeCardGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.TimeCard, AppSetting.OfflineMapArea);
							// Offline time card query and delete for the trap location.
							selectedFeatures = await timeCardGeoTable.QueryFeaturesAsync(queryParams);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardGeoTable.DeleteFeaturesAsync(selectedFeatures);
							}
                        }
						else
						{
							// Online TimeCard lookup with the same apply-and-abort handling.
							timeCardTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
							selectedFeatures = await timeCardTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
							if (selectedFeatures.ToList().Any())
							{
								await timeCardTable.DeleteFeaturesAsync(selectedFeatures);
                                IReadOnlyList<EditResult> results = await timeCardTable.ApplyEditsAsync();
                                foreach (EditResult result in results)
                                {
                                    if (result.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        addNewLocationViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
						}
                        
					}
                    #endregion


                    #region Assign to feature layer
                    // The location itself is deleted last, after its dependants, whichever branch
                    // ran above.
                    if (AppSetting.IsOffline)
					{
						// Offline, deletion is handed to Common.DeleteFeature with the ObjectId
						// converted to int and the page's layerType, and its bool return decides
						// the message. Convert.ToInt32 throws on a non-numeric value, which the
						// outer catch handles.
						bool isDeleted = await Common.DeleteFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), layerType);

                        if (!isDeleted)
						{

							// On failure, only the message is set; the page is still popped below.
							AlertMessage = "Feature not deleted successfully.".ToString();
						}
						else
						{
							// On success, the shared Common.IsRecordDeleted flag is set, and the
							// page background is switched through the app theme to #F9F9FC for
							// light mode or #212121 for dark mode.
							Common.IsRecordDeleted = true;
							AlertMessage = "Feature deleted successfully.".ToString();
							Common.IsRecordDeleted = true;
							this.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#F9F9FC"), Color.FromHex("#212121"));
						}
						// Offline shows exactly one alert, whatever the outcome.
						await DisplayAlert("Info!", AlertMessage, "OK");
					}
					else
					{
						// The feature layer is carried in the attribute dictionary under the
						// SelectedFeatureLayer key. The as cast yields null if that entry isn't a
						// FeatureLayer, and the next line would then throw into the catch.
						SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
						// The cast requires the layer's table to be a ServiceFeatureTable;
						// anything else throws InvalidCastException and is handled by the catch.
						timeCardTable = (ServiceFeatureTable)SelectedFeatureLayer.FeatureTable;
						queryParams = new QueryParameters();
						// Matched by ObjectId without quotes, since the value is numeric: an
						// ObjectId of 42 gives the ObjectId field = 42.
						queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
						// Features are queried through a table looked up in the web map by the
						// layer's name, then deleted through the layer's own FeatureTable.
						selectedFeatures = await (await Common.GetServiceFeatureTableByName(SelectedFeatureLayer.Name.ToString(), WebMapModel.Webmap)).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
						await timeCardTable.DeleteFeaturesAsync(selectedFeatures);
                        IReadOnlyList<EditResult> results = await timeCardTable.ApplyEditsAsync();
                        // One alert is shown for each EditResult, each reporting its own outcome.
                        // If ApplyEditsAsync returns no results, no alert appears and the page
                        // still closes.
                        foreach (EditResult result in results)
                        {
                            if (result.CompletedWithErrors)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                            }
                            else
                            {
                                // Success sets the same shared flag and background colours as the
                                // offline path.
                                AlertMessage = "Feature deleted successfully.".ToString();
                                Common.IsRecordDeleted = true;
                                this.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#F9F9FC"), Color.FromHex("#212121"));
                            }
                            await DisplayAlert("Info!", AlertMessage, "OK");
                        }

                    }
					// Reached after both the deleted and not-deleted outcomes, so the page is
					// popped either way; only the early returns and the catch keep it open.
					addNewLocationViewModel.IsBusy = false;
					await Navigation.PopAsync();
					#endregion
				}
			}
			catch (Exception ex)
			{
				// Parse, cast, query and edit failures all end here. The error is reported to App
				// Center, IsBusy is cleared, and the page stays open with no alert.
				Crashes.TrackError(ex);
				addNewLocationViewModel.IsBusy = false;
				return;
			}
#pragma warning restore CS0618 // Type or member is obsolete
		}
	}
}
