/*
 * Declares a view model that adds no state or behaviour beyond its base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class ActivityHistoryViewModel : BaseViewModel
    {
        public ActivityHistoryViewModel() : base()
        {
        }
    }
}
