/*
 * Bindable settings row with a title and two flags whose setters raise PropertyChanged every time
 * they are set, even to the same value.
 */
using System.ComponentModel;

namespace FieldSeeker.Models
{
    public class SettingsModel : INotifyPropertyChanged
    {
        private bool isEnabled;
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }
        public bool Enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached; Title never calls it, so title changes are not
        /// announced.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
