/*
 * Loads the product inventory transactions that involve the current vehicle and turns each one
 * into a TruckInventoryReview row for display. The static online method queries the web map table
 * with a creation-date cutoff and drops TRANSFER rows whose source is neither a known warehouse
 * nor a known vehicle. The instance offline method queries the offline map area's geodatabase
 * table and applies neither filter. Both methods map attributes the same way, build DisplayName
 * from the product, timestamp and transaction type, and return the rows newest first. Both read
 * shared AppSetting values, return null when nothing qualifies, and log any exception rather than
 * throw it.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;

namespace FieldSeeker.Models
{
    /// <summary>
    /// One instance is one transaction row. The two query methods fill OBJECTID, INVLOC, PRODUCT,
    /// QTY, QTYUNIT, INVFROM, INVTO, Comments, the four balances, DATETIMESTAMP, TRANSACTIONTYPE
    /// and DisplayName; every other property keeps its default value.
    /// </summary>
    public class TruckInventoryReview
    {
        public string FeaturesMode { get; set; }
        public int OBJECTID { get; set; }
        public string INVLOC { get; set; }
        public string PRODUCT { get; set; }
        public double QTY { get; set; }
        public string QTYUNIT { get; set; }
        /// <summary>
        /// This balance, ENDINGBALANCE and the two FROM balances are set only when the feature's
        /// attributes contain that key and its value is not null; in every other case they stay 0.
        /// </summary>
        public double STARTINGBALANCE { get; set; }
        public double FROMSTARTINGBALANCE { get; set; }
        public double ENDINGBALANCE { get; set; }
        public double FROMENDINGBALANCE { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public string EXTERNALID { get; set; }
        public Guid GlobalID { get; set; }
        public DateTime CreationDate { get; set; }
        public string Creator { get; set; }
        public DateTime EditDate { get; set; }
        public string Editor { get; set; }
        public string TRANSACTIONTYPE { get; set; }
        public string INVFROM { get; set; }
        public string INVTO { get; set; }
        /// <summary>
        /// Holds the feature's DATETIMESTAMP converted to local time. When the attribute is null it
        /// stays DateTime.MinValue, so the descending sort puts such rows last.
        /// </summary>
        public DateTime DATETIMESTAMP { get; set; }
        /// <summary>
        /// Built as PRODUCT, then " (" plus the timestamp plus ") (", then TRANSACTIONTYPE plus
        /// ")". For example, a treatment of ProductA gives "ProductA (&lt;local time&gt;)
        /// (TREATMENT)". Each part is appended only when its attribute is not null, so a missing
        /// timestamp gives "ProductATREATMENT)" and a missing type leaves a trailing " (".
        /// </summary>
        public string DisplayName { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Online query. Any of these returns null: the table lookup fails, no feature survives the
        /// TRANSFER filter, or an exception is thrown before the first row is built. An exception
        /// part way through returns the rows built so far, unsorted.
        /// </summary>
        public static async Task<List<TruckInventoryReview>> GetProductInventoryTransactionDataList()
        {
            TruckInventoryReview item = null;
            List<TruckInventoryReview> ObjTruckInventoryReviewList = null;
            try
            {
                var productInventoryTransactionsTable = await FieldSeekerMAUI.Helpers.Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
                // The history cutoff is now minus HistoryDaysLimit days; with a limit of 30, only
                // transactions created within the last 30 days are requested.
                DateTime history = DateTime.Now.AddDays(-AppSetting.HistoryDaysLimit);
                if (productInventoryTransactionsTable is not null)
                {
                    // Doubling single quotes keeps the name a single SQL string literal, so
                    // Truck'A becomes Truck''A. A null VehicleName concatenates as an empty
                    // literal ''.
                    string vehicleName = AppSetting.VehicleName?.Replace("'", "''");
                    // The clause matches rows where the vehicle is either the inventory location
                    // or the transfer target, and the type is RECONCILE, TRANSFER or TREATMENT,
                    // and the row was created after the cutoff. The cutoff is formatted with the
                    // invariant culture in a 12-hour M/dd/yyyy hh:mm:ss tt pattern, so the device
                    // locale cannot change the separators or the AM/PM text.
                    QueryParameters treatmentQueryParams = new QueryParameters
                    {
                        WhereClause = "(" + AppSetting.Field.INVLOC + " = '" + vehicleName + "' OR " + AppSetting.Field.INVTO + " = '" + vehicleName + "') AND  (" + AppSetting.Field.TRANSACTIONTYPE + " = 'RECONCILE' OR " + AppSetting.Field.TRANSACTIONTYPE + " = 'TRANSFER' OR " + AppSetting.Field.TRANSACTIONTYPE + " = 'TREATMENT') AND " + productInventoryTransactionsTable.LayerInfo.EditFieldsInfo.CreationDateField + " >'" + history.ToString("M/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) + "'",
                        ReturnGeometry = false
                    };

                    // Fetches the matching rows from the service with all fields ("*") and passes
                    // false for the clear-cache argument, then materializes them into a list so
                    // they can be filtered below.
                    var productInventoryTransactionsFeatures = (await productInventoryTransactionsTable.PopulateFromServiceAsync(treatmentQueryParams, false, new[]
            {
                "*"
            })).ToList();
                    List<Feature> productInventoryTransactionsFeatureslist = new List<Feature>();

                    // Every RECONCILE and TREATMENT row passes this loop. A TRANSFER row passes
                    // only if its INVFROM equals the VALUE of some warehouse or vehicle inventory
                    // entry.
                    foreach (var dataitem in productInventoryTransactionsFeatures)
                    {
                        if (dataitem.GetAttributeValue("TransactionType").ToString() == "TRANSFER")
                        {
                            var inv = dataitem.GetAttributeValue("INVFROM").ToString();
                            // WarehouseInventory.WareHouseInventoryList and
                            // VehicleInventory.VehicleInventoryList are static and must be loaded
                            // before this runs. If either is null, Where throws and the catch
                            // returns null.
                            var inventoryWarehouse = WarehouseInventory.WareHouseInventoryList.Where(x => x.VALUE == inv).ToList();
                            var inventoryVehicles = VehicleInventory.VehicleInventoryList.Where(x => x.VALUE == inv).ToList();
                            if (!(inventoryWarehouse?.Count > 0) && !(inventoryVehicles?.Count > 0))
                            {
                                continue;
                            }
                        }
                        productInventoryTransactionsFeatureslist.Add(dataitem);
                    }
                    // If every row was filtered out, the list stays null, and null is what the
                    // method returns.
                    if (productInventoryTransactionsFeatureslist.Any())
                    {
                        ObjTruckInventoryReviewList = new List<TruckInventoryReview>();
                        foreach (var productInventoryTransactionsFeaturesData in productInventoryTransactionsFeatureslist)
                        {
                            string DisplayName = string.Empty;
                            item = new TruckInventoryReview();
                            // Rows whose INVLOC is null or empty are skipped entirely, so a row
                            // matched only through INVTO produces nothing unless it also has an
                            // INVLOC.
                            if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC) != null && productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC).ToString() != "")
                            {
                                item.OBJECTID = Convert.ToInt32(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ObjectId));
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC) != null)
                                {
                                    // Online rows show the configured VehicleLabelName instead of
                                    // the stored INVLOC value; the offline method keeps the stored
                                    // value.
                                    item.INVLOC = AppSetting.VehicleLabelName;
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                {
                                    item.PRODUCT = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                    DisplayName = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTY) != null)
                                {
                                    item.QTY = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTY));
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                                {
                                    item.QTYUNIT = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVFROM) != null)
                                {
                                    item.INVFROM = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVFROM).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVTO) != null)
                                {
                                    item.INVTO = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVTO).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.Comments) != null)
                                {
                                    item.Comments = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.Comments).ToString();
                                }
                                // The ContainsKey check lets a table without the balance fields
                                // leave these values at 0.
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.STARTINGBALANCE) != null)
                                    {
                                        item.STARTINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.STARTINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ENDINGBALANCE) != null)
                                    {
                                        item.ENDINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ENDINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.FROMSTARTINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMSTARTINGBALANCE) != null)
                                    {
                                        item.FROMSTARTINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMSTARTINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.FROMENDINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMENDINGBALANCE) != null)
                                    {
                                        item.FROMENDINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMENDINGBALANCE));
                                    }
                                }

                                if (productInventoryTransactionsFeaturesData.GetAttributeValue("DATETIMESTAMP") != null)
                                {
                                    // The attribute is cast to DateTimeOffset, and .DateTime drops
                                    // the offset and yields an Unspecified kind, which ToLocalTime
                                    // treats as UTC when converting to device local time.
                                    item.DATETIMESTAMP = ((DateTimeOffset)productInventoryTransactionsFeaturesData.GetAttributeValue("DATETIMESTAMP")).DateTime.ToLocalTime();
                                    DisplayName += " (" + item.DATETIMESTAMP.ToString() + ") (";
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE) != null)
                                {
                                    item.TRANSACTIONTYPE = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE).ToString();
                                    DisplayName += productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE).ToString() + ")";
                                }
                                item.DisplayName = DisplayName;
                                ObjTruckInventoryReviewList.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported to App Center Crashes and whatever was built so far is
                // returned. This early return skips the sort below.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return ObjTruckInventoryReviewList;
            }

            if (ObjTruckInventoryReviewList != null)
            {
                // Newest transactions come first; rows without a timestamp sort to the end.
                ObjTruckInventoryReviewList = ObjTruckInventoryReviewList.OrderByDescending(x => x.DATETIMESTAMP).ToList();
            }
            return ObjTruckInventoryReviewList;
        }

        /// <summary>
        /// Offline counterpart of the online query, run against the table stored for
        /// AppSetting.OfflineMapArea. It has no creation-date cutoff and no TRANSFER source check,
        /// and it keeps the stored INVLOC value. Its null, partial-result and sorting behaviour is
        /// the same as the online method.
        /// </summary>
        public async Task<List<TruckInventoryReview>> GetOfflineProductInventoryTransactionDataList()
        {
            TruckInventoryReview item = null;
            List<TruckInventoryReview> ObjTruckInventoryReviewList = null;
            try
            {
                var productInventoryTransactionsTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                if (productInventoryTransactionsTable is not null)
                {
                    // Quotes are escaped the same way as in the online query, so a name containing
                    // ' stays inside one literal.
                    string vehicleName = AppSetting.VehicleName?.Replace("'", "''");
                    // The vehicle and transaction-type conditions are the same as online; with no
                    // date term, every matching row in the local table is returned.
                    QueryParameters treatmentQueryParams = new QueryParameters
                    {
                        WhereClause = "(" + AppSetting.Field.INVLOC + " = '" + vehicleName + "' OR " + AppSetting.Field.INVTO + " = '" + vehicleName + "') AND  (" + AppSetting.Field.TRANSACTIONTYPE + " = 'RECONCILE' OR " + AppSetting.Field.TRANSACTIONTYPE + " = 'TRANSFER' OR " + AppSetting.Field.TRANSACTIONTYPE + " = 'TREATMENT')",
                        ReturnGeometry = false
                    };

                    // QueryFeaturesAsync runs against the local geodatabase table, so no service
                    // request is needed.
                    var productInventoryTransactionsFeatures = (await productInventoryTransactionsTable.QueryFeaturesAsync(treatmentQueryParams)).ToList();

                    // An empty query result leaves the list null. Every returned row then goes
                    // straight to mapping, so TRANSFER rows are kept whatever their INVFROM value.
                    if (productInventoryTransactionsFeatures.Any())
                    {
                        ObjTruckInventoryReviewList = new List<TruckInventoryReview>();
                        foreach (var productInventoryTransactionsFeaturesData in productInventoryTransactionsFeatures)
                        {
                            string DisplayName = string.Empty;
                            item = new TruckInventoryReview();
                            if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC) != null && productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC).ToString() != "")
                            {
                                item.OBJECTID = Convert.ToInt32(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ObjectId));
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC) != null)
                                {
                                    // Unlike the online path, the stored INVLOC value is shown
                                    // here rather than VehicleLabelName.
                                    item.INVLOC = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVLOC).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                {
                                    item.PRODUCT = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                    DisplayName = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTY) != null)
                                {
                                    item.QTY = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTY));
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                                {
                                    item.QTYUNIT = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVFROM) != null)
                                {
                                    item.INVFROM = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVFROM).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVTO) != null)
                                {
                                    item.INVTO = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.INVTO).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.Comments) != null)
                                {
                                    item.Comments = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.Comments).ToString();
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.STARTINGBALANCE) != null)
                                    {
                                        item.STARTINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.STARTINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ENDINGBALANCE) != null)
                                    {
                                        item.ENDINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.ENDINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.FROMSTARTINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMSTARTINGBALANCE) != null)
                                    {
                                        item.FROMSTARTINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMSTARTINGBALANCE));
                                    }
                                }
                                if (productInventoryTransactionsFeaturesData.Attributes.ContainsKey(AppSetting.Field.FROMENDINGBALANCE))
                                {
                                    if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMENDINGBALANCE) != null)
                                    {
                                        item.FROMENDINGBALANCE = Convert.ToDouble(productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.FROMENDINGBALANCE));
                                    }
                                }

                                if (productInventoryTransactionsFeaturesData.GetAttributeValue("DATETIMESTAMP") != null)
                                {
                                    // The time is converted exactly as in the online method, so
                                    // rows loaded online and rows loaded offline sort and display
                                    // in the same way.
                                    item.DATETIMESTAMP = ((DateTimeOffset)productInventoryTransactionsFeaturesData.GetAttributeValue("DATETIMESTAMP")).DateTime.ToLocalTime();
                                    DisplayName += " (" + item.DATETIMESTAMP.ToString() + ") (";
                                }
                                if (productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE) != null)
                                {
                                    item.TRANSACTIONTYPE = productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE).ToString();
                                    DisplayName += productInventoryTransactionsFeaturesData.GetAttributeValue(AppSetting.Field.TRANSACTIONTYPE).ToString() + ")";
                                }
                                item.DisplayName = DisplayName;
                                ObjTruckInventoryReviewList.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported to App Center Crashes, and the early return hands back any
                // rows built so far, unsorted.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return ObjTruckInventoryReviewList;
            }

            if (ObjTruckInventoryReviewList != null)
            {
                ObjTruckInventoryReviewList = ObjTruckInventoryReviewList.OrderByDescending(x => x.DATETIMESTAMP).ToList();
            }
            return ObjTruckInventoryReviewList;
        }
    }
}
