/*
 * Gives the custom search page one feature layer string shared across instances.
 */
namespace FieldSeeker.Views.Search
{
    using CommunityToolkit.Maui.Views;

    public partial class CustomSearchPage : ContentPage
    {
        /// <summary>
        /// Starts empty rather than null until code assigns it.
        /// </summary>
        public static string FeatureLayer = string.Empty;
    }
}
