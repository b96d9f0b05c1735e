/*
 * Holds bindable header state for a record-activity update form: a current form title, title label
 * text, and icon and action-button visibility. Setters pass the property name to the inherited
 * OnPropertyChanged. The title label does so on every assignment, the other three only when the
 * value changes. The constructor accepts an attribute dictionary, a location type, two layouts,
 * and optional edit, history and location arguments.
 */
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using FieldSeekerMAUI.ViewModels;
using Font = Microsoft.Maui.Font;


namespace FieldSeeker.ViewModels
{
    public class RecordActivityUpdateFormViewModel : BaseViewModel
    {

        #region Properties
        public string _RecordActivityFormCurrentTitle = "";
        public string RecordActivityFormCurrentTitle
        {
            get { return _RecordActivityFormCurrentTitle; }
            set
            {
                if (_RecordActivityFormCurrentTitle != value)
                {
                    _RecordActivityFormCurrentTitle = value;
                    OnPropertyChanged(nameof(RecordActivityFormCurrentTitle));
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
        #endregion
        /// <summary>
        /// The last three parameters are optional; a call that omits them passes false, false and
        /// null.
        /// </summary>
        public RecordActivityUpdateFormViewModel(Dictionary<string, object> AttributesDictionary, NewLocationType newLocationType, StackLayout MainFormStackLayout, AbsoluteLayout mainAbsoluteLayout, bool IsEditFlag = false, bool IsHistoryType = false, ActivitesAndTimeInformation ObjSLocation = null)
        {

        }


    }
}
