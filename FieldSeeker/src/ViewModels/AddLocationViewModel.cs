/*
 * Holds bindable display state: two title strings and two visibility flags, each exposed through a
 * property over its own backing field. Each setter stores the value and calls the inherited
 * OnPropertyChanged with the property's name so bound views can refresh; three of the four setters
 * first skip values equal to the current one.
 */
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class AddLocationViewModel : BaseViewModel
    {
        private string _titleLableContent;
        private bool _isIconVisible;
        private bool _IsActionButtonVisible;
        /// <summary>
        /// This backing field is public, so assigning it directly skips the property setter and
        /// raises no change notification.
        /// </summary>
        public string _AddNewNonFieldSeekerLocationCurrentTitle = "";
        public string AddNewNonFieldSeekerLocationCurrentTitle
        {
            get => _AddNewNonFieldSeekerLocationCurrentTitle;
            set
            {
                if (_AddNewNonFieldSeekerLocationCurrentTitle != value)
                {
                    _AddNewNonFieldSeekerLocationCurrentTitle = value;
                    OnPropertyChanged(nameof(AddNewNonFieldSeekerLocationCurrentTitle));
                }
            }
        }
        public string TitleLableContent
        {
            get => _titleLableContent;
            // This setter has no equality check, so it raises a notification on every assignment,
            // even of an unchanged value.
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
