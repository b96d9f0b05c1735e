using CommunityToolkit.Mvvm.ComponentModel;

namespace FieldSeekerMAUI.ViewModels
{
    /// <summary>
    /// Base of the app's view models: property-change notice (OnPropertyChanged) and the busy flag the pages bind to.
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }
    }
}
