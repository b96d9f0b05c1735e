/*
 * Holds bindable state for a record-activity view: title label text, a feature-name title, and
 * icon and action-button visibility. Each setter passes the property name to the inherited
 * OnPropertyChanged. All but the title label skip that call when the assigned value equals the
 * stored one.
 */
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public class RecordActivityViewModel : BaseViewModel
    {
        #region Properties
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

        /// <summary>
        /// The feature-name title starts as an empty string, so a first assignment of "" raises no
        /// notification, while assigning null does.
        /// </summary>
        public string _FeatureNameTitleText = "";
        public string FeatureNameTitleText
        {
            get { return _FeatureNameTitleText; }
            set
            {
                if (_FeatureNameTitleText != value)
                {
                    _FeatureNameTitleText = value;
                    OnPropertyChanged("FeatureNameTitleText");
                }
            }
        }
        #endregion
    }
}
