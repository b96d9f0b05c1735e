namespace FieldSeeker.Views.AddLocation
{
    /// <summary>
    /// The editor's bottom sheet, one shared instance; FeatureLayerUpdator is released once an activity is saved.
    /// </summary>
    public class Editor_BottomSheet : ContentView
    {
        private static Editor_BottomSheet instance;

        public static IDisposable FeatureLayerUpdator { get; set; }

        public static Editor_BottomSheet GetInstance(Page owner)
        {
            return instance ??= new Editor_BottomSheet();
        }
    }
}
