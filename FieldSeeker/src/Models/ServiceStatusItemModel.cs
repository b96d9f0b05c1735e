/*
 * Bindable status entry whose setters raise change notification only when the new value differs.
 * One static list, created empty, is shared across the app.
 */
using CommunityToolkit.Maui.Views;

using FieldSeekerMAUI.ViewModels;



namespace FieldSeeker.Models
{
    public class ServiceStatusItemModel : BaseViewModel
    {
        private string _Status;
        public string Status { get => _Status; set { if (_Status != value) { _Status = value; OnPropertyChanged("Status"); } } }

        private bool _visible = true;
        public bool visible { get => _visible; set { if (_visible != value) { _visible = value; OnPropertyChanged("visible"); } } }

        public static List<ServiceStatusItemModel> ServiceStatusList = new();
    }
}
