// Types that only the kept alternate pieces name and the first commit defines nowhere; members written from their callers.
using System.Collections.ObjectModel;

namespace FieldSeeker.Views.AddLocation
{
    /// <summary>
    /// These four classes declare no members, so an instance carries only what every object has.
    /// </summary>
    public class HomeMapViewModel { }
    public class EnterLocationViewModel { }
    public class CaptureMediaPopup { }
    public class SnackBar { }
}

namespace FieldSeeker.Views.ServiceRequestManager
{
    /// <summary>
    /// Neither enum declares a member, so without a cast its only value is the default, zero.
    /// </summary>
    public enum ServiceRequestFilter { }
    public enum ServiceRequestPriority { }
}

namespace FieldSeeker.Views.Search
{
    public class CreateQueryVM { }

    public static class StoreController
    {
        /// <summary>
        /// The body is empty; a call changes no state.
        /// </summary>
        public static void clearTempStore()
        {
        }
    }

    public class Validation { }

    /// <summary>
    /// Every property starts null except CollectionItem, which starts as an empty collection so
    /// items can be added at once; those items are themselves AddExpressionData.
    /// </summary>
    public class AddExpressionData
    {
        public string AddSetExpressionTitleContent { get; set; }
        public string ParcelEditExpressionInstance { get; set; }
        public ObservableCollection<AddExpressionData> CollectionItem { get; set; } = new();
        /// <summary>
        /// Typed dynamic, so member access on these two binds at run time rather than at compile
        /// time.
        /// </summary>
        public dynamic validationController { get; set; }
        public dynamic SetName { get; set; }
        public string IsInEditMode { get; set; }
        /// <summary>
        /// These object-typed properties take any value, and a reader must cast to use one.
        /// </summary>
        public object Id { get; set; }
        public object FeatureId { get; set; }
        public object GUID { get; set; }
        public object xmlData { get; set; }
        public object Appearance { get; set; }
        public object ShowActionButtons { get; set; }
        public object IsNormalMode { get; set; }
        public object IsEditMode { get; set; }
        public object ErrorMessages { get; set; }
        public object IsError { get; set; }
        public object Color { get; set; }
        public object AddNewExpressionCommand { get; set; }
        public object Toolbaritem { get; set; }
        public object TitleLableContent { get; set; }
        public object IsIconVisible { get; set; }
        public object IsActionButtonVisible { get; set; }
        public object BoolControllerVisible { get; set; }
        public object Maplayername { get; set; }
        public object Fieldname1 { get; set; }
        public object Operator { get; set; }
        public object Fieldname2 { get; set; }
        public object AndOr { get; set; }

        /// <summary>
        /// This method and the two below have empty bodies and leave every property as it was.
        /// </summary>
        public void SetExpressionsValues()
        {
        }

        public void RenewValidationController()
        {
        }

        public void InitValidationRules()
        {
        }
    }
}
