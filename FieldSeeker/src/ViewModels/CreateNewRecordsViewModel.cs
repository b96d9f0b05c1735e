/*
 * Holds display state for a record-creation screen: a title string and two visibility flags, each
 * of whose setters passes its own property name to the base class's OnPropertyChanged.
 */
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class CreateNewRecordsViewModel : BaseViewModel
    {
        private string _titleLableContent;
        private bool _isIconVisible;
        private bool _IsActionButtonVisible;

        public string TitleLableContent
        {
            get => _titleLableContent;
            // Unlike the two flags below, this setter notifies on every assignment, even when the
            // value is unchanged.
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        public bool IsIconVisible
        {
            get => _isIconVisible;
            set
            {
                // Assigning the current value does nothing, so no notification is sent for it.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }
        public bool IsActionButtonVisible
        {
            get => _IsActionButtonVisible;
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
    }
}
