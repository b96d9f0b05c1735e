using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Time stamp that names a new attachment, e.g. "20240105 10:45:07.123".
        /// </summary>
        public static string GetCurrentDateTime(string format = null)
        {
            return DateTime.Now.ToString(format ?? "yyyyMMdd HH:mm:ss.fff");
        }

        /// <summary>
        /// Returns a copy ordered by key, so attachments show in the order they were taken.
        /// </summary>
        public static Dictionary<string, MemoryStream> SortImageDictionary(Dictionary<string, MemoryStream> images)
        {
            return images.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Copies an attachment's data into a memory stream of its own, read from the start, so
        /// the copy stays readable after the data stream is disposed.
        /// </summary>
        public static async Task<MemoryStream> CopyToMemoryStream(Stream stream)
        {
            var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// Edits one feature by object id through EditFeatures.
        /// </summary>
        public static Task<bool> EditFeature(int objectId, bool isAttachment, List<string> deleteImageList, Dictionary<string, string> imageFilePath, Dictionary<string, object> attributes, string layerName, Dictionary<string, MemoryStream> imageStreams = null)
        {
            return EditFeatures(new List<string> { objectId.ToString() }, isAttachment, deleteImageList, imageFilePath, attributes, layerName, imageStreams);
        }

        /// <summary>
        /// Puts the quantity of a deleted treatment back on the truck: the deduction of
        /// UpdateInventoryProduct with the sign turned.
        /// </summary>
        public static async Task<bool> AddInventoryProduct(Dictionary<string, object> attributes, string TreatedGUID = null)
        {
            if (attributes != null && attributes.ContainsKey(AppSetting.Field.QTY) && double.TryParse(attributes[AppSetting.Field.QTY]?.ToString(), out double qty))
            {
                attributes[AppSetting.Field.QTY] = -qty;
            }
            return await UpdateInventoryProduct(attributes, TreatedGUID);
        }

        public static void AddControlToLayout(Layout layout, IView control)
        {
            layout.Children.Add(control);
        }

        /// <summary>
        /// Adds the attachment title and the image strip under it.
        /// </summary>
        public static void AddCameraImageObjects(Layout layout, Label title, StackLayout imageLayout, bool isEnabled)
        {
            imageLayout.IsEnabled = isEnabled;
            layout.Children.Add(title);
            layout.Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = imageLayout });
        }

        /// <summary>
        /// Clears what was typed or chosen in the form's controls, nested layouts included.
        /// </summary>
        public static void ResetDataForm(Layout layout)
        {
            try
            {
                foreach (var view in layout.Children)
                {
                    switch (view)
                    {
                        case Entry entry: entry.Text = string.Empty; break;
                        case Editor editor: editor.Text = string.Empty; break;
                        case Picker picker: picker.SelectedIndex = -1; break;
                        case Switch toggle: toggle.IsToggled = false; break;
                        case CheckBox check: check.IsChecked = false; break;
                        case Layout child: ResetDataForm(child); break;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Points sign-in at the portal: the enterprise settings saved by SaveEnterpriseSettings
        /// (portal URL as typed), otherwise the online defaults.
        /// </summary>
        public static void SetClientConfiguration(string portalUrl = null, bool isEnterprise = false)
        {
            if (isEnterprise)
            {
                ArcGISOnlineUrl = portalUrl ?? EnterpriseArcGISOnlineUrl ?? AppConstant.EnterpriseArcGISOnlineUrl;
                AppClientId = EnterpriseAppClientId ?? AppConstant.EnterpriseAppClientId;
                AppClientSecret = EnterpriseAppClientSecret ?? AppConstant.EnterpriseAppClientSecret;
                OAuthRedirectUrl = EnterpriseOAuthRedirectUrl ?? ArcGISOnlineUrl + "/oauth2/approval";
                AccessTokenUrl = ArcGISOnlineUrl + "/oauth2/token";
            }
            else
            {
                ArcGISOnlineUrl = AppConstant.ArcGISOnlineUrl;
                AppClientId = AppConstant.AppClientId;
                AppClientSecret = AppConstant.AppClientSecret;
                OAuthRedirectUrl = AppConstant.OAuthRedirectUrl;
                AccessTokenUrl = AppConstant.AccessTokenUrl;
            }
        }

        /// <summary>
        /// The truck that the technician table assigns to this field tech, or null.
        /// </summary>
        internal static async Task<string> GetVehicleByFieldTechName(string fieldTech)
        {
            string truck = null;
            try
            {
                QueryParameters queryParams = new QueryParameters();
                queryParams.ReturnGeometry = false;
                queryParams.WhereClause = AppSetting.Field.Name + " = '" + EscapeQueryValue(fieldTech) + "'";
                List<Feature> features = null;
                if (AppSetting.IsOffline)
                {
                    features = await GetFeatureData(queryParams, AppSetting.Layers.Technician);
                }
                else
                {
                    features = (await GetFeatureQueryResultByTableName(AppSetting.Layers.Technician, queryParams))?.ToList();
                }
                truck = features?.FirstOrDefault()?.GetAttributeValue(AppSetting.Field.Truck)?.ToString();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return truck;
        }
    }
}
