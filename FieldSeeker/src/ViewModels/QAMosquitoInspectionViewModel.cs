/*
 * Holds bindable display state for a view: title text, a date label, and icon and action-button
 * visibility. Each setter stores its value and passes the property name to the inherited
 * OnPropertyChanged. The two text properties do so on every assignment, while the two flags do so
 * only when the value actually changes.
 */
using FieldSeekerMAUI.ViewModels;
namespace FieldSeeker.ViewModels
{
    public class QAMosquitoInspectionViewModel : BaseViewModel
    {
        private string _titleLableContent;
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }

        bool _isIconVisible;
        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                // Assigning true while the flag is already true stores nothing and raises no
                // notification, so repeated assignments stay silent.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged("IsIconVisible");
                }
            }
        }

        bool _IsActionButtonVisible;
        public bool IsActionButtonVisible
        {
            get { return _IsActionButtonVisible; }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged("IsActionButtonVisible");
                }
            }
        }

        string _dateLabel;
        public string DateLabel
        {
            get { return _dateLabel; }
            set
            {
                _dateLabel = value;
                OnPropertyChanged(nameof(DateLabel));
            }
        }
    }
}
