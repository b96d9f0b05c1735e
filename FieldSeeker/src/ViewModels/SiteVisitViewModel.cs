/*
 * Declares an empty site visit view model built on BaseViewModel.
 */
using CommunityToolkit.Mvvm.Input;

namespace FieldSeeker.ViewModels
{
    public class SiteVisitViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        public SiteVisitViewModel()
        {
            
        }
    }
}
