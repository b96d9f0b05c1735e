/*
 * Holds bindable display state for a record-activity form: a current title, title and action label
 * text, a toolbar entry, and icon and action-button visibility. Setters pass the property name to
 * the inherited OnPropertyChanged. The current title and the two flags skip that call when the
 * value is unchanged, while the other three text properties call it on every assignment.
 */
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class RecordActivityFormViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The title starts as an empty string rather than null. Assigning "" before any other
        /// value therefore raises no notification, while assigning null does, because null differs
        /// from "".
        /// </summary>
        public string _RecordActivityCurrentTitle = "";
        public string RecordActivityCurrentTitle
        {
            get { return _RecordActivityCurrentTitle; }
            set
            {
                if (_RecordActivityCurrentTitle != value)
                {
                    _RecordActivityCurrentTitle = value;
                    OnPropertyChanged(nameof(RecordActivityCurrentTitle));
                }
            }
        }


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

        private string _actionLableContent;
        public string ActionLableContent
        {
            get { return _actionLableContent; }
            set
            {
                _actionLableContent = value;
                // The name here is a string literal rather than nameof, so renaming the property
                // without editing it would pass a name that no longer matches.
                OnPropertyChanged("ActionLableContent");
            }
        }
        private string _toolbaritem;
        public string Toolbaritem
        {
            get { return _toolbaritem; }
            set
            {
                _toolbaritem = value;
                OnPropertyChanged("Toolbaritem");
            }
        }

        private readonly INavigation _navigation;
        private Grid ListViewGrid;
        private ListView RecordActivityListView;

        #endregion

    }
}
