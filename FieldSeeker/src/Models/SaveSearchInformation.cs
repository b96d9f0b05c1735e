/*
 * Bindable saved-search entry holding a display name, query text, target layer name and a
 * selection flag that notifies through BaseViewModel.
 */
using FieldSeekerMAUI.ViewModels;
namespace FieldSeeker.Models
{
    public class SaveSearchInformation : BaseViewModel
    {
        /// <summary>
        /// Public field: writing it directly bypasses the IsSearchSelect setter and raises no
        /// change notification.
        /// </summary>
        public bool _IsSearchSelect = false;
        public string DisplayName { get; set; }
        public string SearchQuery { get; set; }
        public string FeaturelayerName { get; set; }


        public bool IsSearchSelect
        {
            get { return _IsSearchSelect; }
            set
            {
                if (_IsSearchSelect != value)
                {
                    _IsSearchSelect = value;
                    OnPropertyChanged("IsSearchSelect");
                }
            }
        }
        public List<SaveSearchInformation> SaveSearchInformationList { get; set; }
    }

}
