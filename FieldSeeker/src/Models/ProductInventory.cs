/*
 * Loads a vehicle's rows from the ProductInventory table and turns each feature into a
 * ProductInventory sorted by product name. Depending on AppSetting.IsOffline, the rows come from
 * local feature data or from the web map table. Two readers return a List or an
 * ObservableCollection directly. The composite path chains FetchProductInventoryFeatures,
 * MapFeaturesToProductInventory, FetchCompositeProducts and CombineProductLists to append
 * composite products whose two ingredients are both in stock. Every where clause passes the
 * vehicle number through EscapeWhereValue, and the online paths read and clear the shared
 * AppSetting.invRefreshClicked flag.
 */
using Esri.ArcGISRuntime.Data;
using System.Collections.ObjectModel;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI;

namespace FieldSeeker.Models
{
    public class ProductInventory
    {
        public int OBJECTID { get; set; }
        public string INVLOC { get; set; }
        public string PRODUCT { get; set; }
        public double QTY { get; set; }
        public string QTYUNIT { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public string EXTERNALID { get; set; }
        public string GlobalID { get; set; }
        public DateTime CreationDate { get; set; }
        public string Creator { get; set; }
        public DateTime EditDate { get; set; }
        public string Editor { get; set; }
        public string AREAUNIT { get; set; }
        public double FirstProductQTY1 { get; set; }
        public double SecondProductQTY2 { get; set; }
        public string FIRSTPRODUCT { get; set; }
        public string SECONDPRODUCT { get; set; }
        public string TYPE { get; set; }
        public string CompositeGlobalID { get; set; }
        /// <summary>
        /// Static, so one list is shared app-wide rather than held per record, and
        /// ProductSelectedInventoryList works the same way.
        /// </summary>
        public static List<ProductInventory> ProductInventoryList { get; set; }
        public static List<ProductInventory> ProductSelectedInventoryList { get; set; }

        /// <summary>
        /// Doubles each single quote so the value stays one quoted where-clause literal: Van'5
        /// becomes Van''5, giving INVLOC ='Van''5'. A null value comes back as null.
        /// </summary>
        private static string EscapeWhereValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Get all the product inventory data
        /// </summary>
        public static async Task<List<ProductInventory>> GetAllProductInventoryDataList(string VehicleNumber, string Transfer = null)
        {
            // Starts empty so the Any check below still works when the online table lookup returns
            // null and no query runs.
            List<Feature> features = new List<Feature>() { };
            ProductInventory Obj = null;
            List<ProductInventory> ObjProductList = null;
            try
            {
                QueryParameters queryParam = new QueryParameters();
                // With or without Transfer the filter matches every row for the vehicle, so zero
                // and negative quantities are included, unlike GetProductInventoryDataList.
                if (Transfer == null)
                {
                    queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "'";
                }
                else
                {
                    queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "'";
                }
                // Only attributes are read, so no geometry is requested.
                queryParam.ReturnGeometry = false;
                if (AppSetting.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParam, AppSetting.Layers.ProductInventory);
                }
                else
                {
                    var featureLayer = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                    // A null table leaves features empty, and the method then returns null.
                    if (featureLayer != null)
                    {
                        FeatureQueryResult result = await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                        var countResult = result.Fields;
                        features = result.ToList();
                    }
                }
                // When nothing matched, ObjProductList stays null, so callers get null rather than
                // an empty list.
                if (features.Any())
                {
                    ObjProductList = new List<ProductInventory>();

                    foreach (Feature feature in features)
                    {
                        Obj = new ProductInventory();
                        // Convert.ToInt32 turns a missing object id into 0. The other attributes
                        // are copied only when present, so absent ones keep null or 0.
                        Obj.OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));

                        if (feature.GetAttributeValue(AppSetting.Field.INVLOC) != null)
                        {
                            Obj.INVLOC = feature.GetAttributeValue(AppSetting.Field.INVLOC).ToString();
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                        {
                            Obj.PRODUCT = feature.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.QTY) != null)
                        {
                            Obj.QTY = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.QTY));
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                        {
                            Obj.QTYUNIT = feature.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString();
                        }
                        ObjProductList.Add(Obj);
                    }
                    if (ObjProductList != null && ObjProductList.Count > 0)
                    {
                        // Sorted by PRODUCT with the default string comparer, so rows with a null
                        // product name come first.
                        ObjProductList = ObjProductList.OrderBy(x => x.PRODUCT).ToList();
                    }

                }
                return ObjProductList;
            }
            catch (Exception ex)
            {
                // Every exception, a timeout included, ends in the same null that an empty result
                // gives.
                if (ex.Message == "Your request has timed out.")
                {
                    return null;
                }
                return null;
            }
        }
        /// <summary>
        /// Get all the Observable product Inventory data
        /// </summary>
        public static async Task<ObservableCollection<ProductInventory>> GetProductInventoryDataList(string VehicleNumber, string Transfer = null)
        {
            List<Feature> features = new List<Feature>() { };
            ProductInventory Obj = null;
            ObservableCollection<ProductInventory> ObjProductList = null;
            try
            {
                QueryParameters queryParam = new QueryParameters();
                if (Transfer == null)
                {
                    // Without Transfer only positive quantities are listed. With Transfer every
                    // row for the vehicle is returned.
                    queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "' AND QTY>0";
                }
                else
                {
                    queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "'";
                }
                queryParam.ReturnGeometry = false;
                if (AppSetting.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParam, AppSetting.Layers.ProductInventory);
                }
                else
                {
                    var featureLayer = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                    if (featureLayer != null)
                    {
                        FeatureQueryResult result = await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                        // When the refresh flag is set, the first result is replaced by a QTY<0
                        // query and then by a QTY>0 query. The kept rows are therefore the
                        // positive-quantity ones even for a Transfer call. Clearing the flag makes
                        // this run once per refresh.
                        if (AppSetting.invRefreshClicked)
                        {
                            queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "' AND QTY<0";
                            result = await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                            queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(VehicleNumber) + "' AND QTY>0";
                            result = await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                            AppSetting.invRefreshClicked = false;
                        }

                        var countResult = result.Fields;
                        features = result.ToList();
                    }
                }
                // An empty result leaves the collection null.
                if (features.Any())
                {
                    ObjProductList = new ObservableCollection<ProductInventory>();

                    foreach (Feature feature in features)
                    {
                        Obj = new ProductInventory();
                        Obj.OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        if (feature.GetAttributeValue(AppSetting.Field.INVLOC) != null)
                        {
                            Obj.INVLOC = feature.GetAttributeValue(AppSetting.Field.INVLOC).ToString();
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                        {
                            Obj.PRODUCT = feature.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.QTY) != null)
                        {
                            Obj.QTY = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.QTY));
                        }
                        if (feature.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                        {
                            Obj.QTYUNIT = feature.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString();
                        }
                        ObjProductList.Add(Obj);
                    }
                    if (ObjProductList != null && ObjProductList.Count > 0)
                    {
                        // ObservableCollection has no in-place sort, so a new ordered collection
                        // replaces the unsorted one.
                        ObservableCollection<ProductInventory> SortedProductCollection = new ObservableCollection<ProductInventory>(ObjProductList.OrderBy(x => x.PRODUCT));
                        ObjProductList = SortedProductCollection;
                    }

                }
                return ObjProductList;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Your request has timed out.")
                {
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the composite-aware list in two parts. First comes the vehicle's positive stock
        /// (or all of its rows when transfer is given), sorted by name. After it comes each active
        /// composite product whose first and second ingredients both appear by name in that stock.
        /// No matches gives an empty collection rather than null. Any exception shows an alert on
        /// App.Current.MainPage and returns null.
        /// </summary>
        public static async Task<ObservableCollection<ProductInventory>> GetProductInventoryDataListForComposite(string vehicleNumber , string transfer = null)
        {
            try
            {
                // Composites are loaded on every call whatever the vehicle; only the final combine
                // ties them to this vehicle's stock.
                var features = await FetchProductInventoryFeatures(vehicleNumber, transfer);
                // Map features to ProductInventory objects
                var productInventoryList = MapFeaturesToProductInventory(features);
                // Process composite products
                var compositeProductList = await FetchCompositeProducts();
                // Combine both product lists
                var combinedProductList = CombineProductLists(productInventoryList, compositeProductList);

                return combinedProductList;
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Info", "Something went wrong while parsing the product.", "OK");
                return null;
            }
        }

        /// <summary>
        /// Uses the same filter and refresh steps as GetProductInventoryDataList, but returns raw
        /// features and leaves mapping to the caller. A missing table or a null result gives an
        /// empty list, and exceptions propagate to the caller's catch.
        /// </summary>
        private static async Task<List<Feature>> FetchProductInventoryFeatures(string vehicleNumber , string transfer)
        {
            QueryParameters queryParam = new QueryParameters
            {
                WhereClause = transfer == null? "INVLOC ='" + EscapeWhereValue(vehicleNumber) + "' AND QTY>0" : "INVLOC ='" + EscapeWhereValue(vehicleNumber) + "'",
                ReturnGeometry = false
            };

            if (AppSetting.IsOffline)
            {
                return await Common.GetFeatureData(queryParam, AppSetting.Layers.ProductInventory);
            }

            var featureLayer = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
            if (featureLayer == null)
            {
                return new List<Feature>();
            }

            // The results of these two queries are not kept. Afterwards the where clause is QTY>0,
            // so the final query below returns only positive quantities even when transfer was
            // given.
            if (AppSetting.invRefreshClicked)
            {
                queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(vehicleNumber) + "' AND QTY<0";
                await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                queryParam.WhereClause = "INVLOC ='" + EscapeWhereValue(vehicleNumber) + "' AND QTY>0";
                await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
                AppSetting.invRefreshClicked = false;
            }

            var result = await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll);
            return result?.ToList() ?? new List<Feature>();
        }

        /// <summary>
        /// Copies the five inventory attributes with null-tolerant conversions: a missing QTY
        /// becomes 0 and a missing name stays null. It then returns a new collection ordered by
        /// PRODUCT.
        /// </summary>
        private static ObservableCollection<ProductInventory> MapFeaturesToProductInventory(List<Feature> features)
        {
            var productList = new ObservableCollection<ProductInventory>();

            foreach (var feature in features)
            {
                var product = new ProductInventory
                {
                    OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId)),
                    INVLOC = feature.GetAttributeValue(AppSetting.Field.INVLOC)?.ToString(),
                    PRODUCT = feature.GetAttributeValue(AppSetting.Field.PRODUCT)?.ToString(),
                    QTY = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.QTY) ?? 0),
                    QTYUNIT = feature.GetAttributeValue(AppSetting.Field.QTYUNIT)?.ToString()
                };

                productList.Add(product);
            }

            return new ObservableCollection<ProductInventory>(productList.OrderBy(x => x.PRODUCT));
        }

        /// <summary>
        /// Loads active composite products from the Product layer. Each row triggers its own
        /// formulation query through FetchCompositeProductDetails, so N composites cost N+1
        /// queries. A failure shows an alert and yields an empty collection, so the composite
        /// caller still returns plain inventory.
        /// </summary>
        private static async Task<ObservableCollection<ProductInventory>> FetchCompositeProducts()
        {
            try
            {
                QueryParameters queryParam = new QueryParameters
                {
                    WhereClause = "TYPE = 'Composite' AND ACTIVE = 1",
                    ReturnGeometry = false
                };

                // Offline reads local data. Online, a null table or a null query result both
                // become an empty list through the switch and ??.
                var features = AppSetting.IsOffline
                    ? await Common.GetFeatureData(queryParam, AppSetting.Layers.Product)
                    : (await Common.GetWebMapTable(AppSetting.Layers.Product)) switch
                    {
                        null => new List<Feature>(),
                        var featureLayer => (await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll))?.ToList() ?? new List<Feature>()
                    };

                var compositeList = new ObservableCollection<ProductInventory>();

                foreach (var feature in features)
                {
                    var compositeProduct = new ProductInventory
                    {
                        OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId)),
                        TYPE = feature.GetAttributeValue("TYPE")?.ToString(),
                        PRODUCT = feature.GetAttributeValue("NAME")?.ToString(),
                        CompositeGlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId)?.ToString()
                    };

                    // Fetch composite product details
                    await FetchCompositeProductDetails(compositeProduct);
                    // Added even when the detail lookup failed. Such a product keeps null
                    // ingredient names and is later skipped by CombineProductLists.
                    compositeList.Add(compositeProduct);
                }

                return compositeList;
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Info", "Something went wrong while parsing the product.", "OK");
                return new ObservableCollection<ProductInventory>() ; 
            }
        }

        /// <summary>
        /// Fills the two ingredient names and quantities from the CompositeProductFormulation
        /// layer. Errors are caught here with an alert, for example a null or malformed
        /// CompositeGlobalID that makes new Guid throw. One bad composite therefore does not stop
        /// the others, and each failure shows its own alert.
        /// </summary>
        private static async Task FetchCompositeProductDetails(ProductInventory compositeProduct)
        {
            try
            {
                // new Guid rewrites the stored id in lowercase hyphenated form, the doubled braces
                // in the interpolated string add a literal { and }, and UPPER in the clause
                // compares that text in upper case.
                QueryParameters queryParam = new QueryParameters
                {
                    WhereClause = $"COMPOSITEPRODUCTID = UPPER('{{{new Guid(compositeProduct.CompositeGlobalID)}}}') AND ACTIVE = 1",
                    ReturnGeometry = false
                };

                var features = AppSetting.IsOffline
                    ? await Common.GetFeatureData(queryParam, AppSetting.Layers.CompositeProductFormulation)
                    : (await Common.GetWebMapTable(AppSetting.Layers.CompositeProductFormulation)) switch
                    {
                        null => new List<Feature>(),
                        var featureLayer => (await featureLayer.QueryFeaturesAsync(queryParam, QueryFeatureFields.LoadAll))?.ToList() ?? new List<Feature>()
                    };

                // If several active formulation rows match, each overwrites the previous one, so
                // the last row returned wins. With none, the names stay null and the quantities 0.
                foreach (var feature in features)
                {
                    compositeProduct.FIRSTPRODUCT = feature.GetAttributeValue("FIRSTPRODUCTNAME")?.ToString();
                    compositeProduct.SECONDPRODUCT = feature.GetAttributeValue("SECONDPRODUCTNAME")?.ToString();
                    compositeProduct.FirstProductQTY1 = Convert.ToDouble(feature.GetAttributeValue("FIRSTPRODUCTQTY") ?? 0);
                    compositeProduct.SecondProductQTY2 = Convert.ToDouble(feature.GetAttributeValue("SECONDPRODUCTQTY") ?? 0);
                }
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Info", "Something went wrong while parsing the product.", "OK");
            }
        }
        /// <summary>
        /// Starts from a copy of the inventory and appends qualifying composites after it without
        /// re-sorting, so composites follow the sorted stock.
        /// </summary>
        private static ObservableCollection<ProductInventory> CombineProductLists(ObservableCollection<ProductInventory> inventoryList, ObservableCollection<ProductInventory> compositeList)
        {
            var combinedList = new ObservableCollection<ProductInventory>(inventoryList);

            // Create a list of Products' names from inventoryList
            var inventoryProductNames = inventoryList
                .Select(p => p.PRODUCT)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .ToHashSet();

            // Check each compositeProduct if its FIRSTPRODUCT and SECONDPRODUCT are present in inventoryProductNames
            foreach (var compositeProduct in compositeList)
            {
                // Name matching is exact and case-sensitive through the HashSet's default
                // comparer. With stock A and B, a composite of A+B is added, while A+C or one with
                // a blank ingredient is not. Quantities are not compared, so any stock row with
                // that name qualifies.
                if (!string.IsNullOrWhiteSpace(compositeProduct.FIRSTPRODUCT) &&
                    !string.IsNullOrWhiteSpace(compositeProduct.SECONDPRODUCT) &&
                    inventoryProductNames.Contains(compositeProduct.FIRSTPRODUCT) &&
                    inventoryProductNames.Contains(compositeProduct.SECONDPRODUCT))
                {
                    combinedList.Add(compositeProduct);
                }
            }

            return combinedList;
        }

    }

}
