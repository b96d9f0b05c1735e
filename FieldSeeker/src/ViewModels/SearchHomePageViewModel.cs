/*
 * Holds the view model for the search home page, which adds nothing to its base class.
 */
using FieldSeeker.Models;
using FieldSeeker.Views;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class SearchHomePageViewModel : BaseViewModel
    {
        public SearchHomePageViewModel()
        {
        }
    }
}
