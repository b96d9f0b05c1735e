using System.Windows.Input;
using FieldSeeker.Helpers;

namespace FieldSeeker.Views.AddLocation
{
    /// <summary>
    /// Editor state for adding an activity to a location: the page it shows on, the location's attributes and
    /// the activity layer chosen by AddActivityCommand.
    /// </summary>
    public class MainEditorViewModel
    {
        public CurrentPage Page { get; }
        public Dictionary<string, object> Attributes { get; }
        public bool IsNew { get; }
        public string LayerName { get; set; }
        public ICommand AddActivityCommand { get; }

        public MainEditorViewModel(CurrentPage page, Dictionary<string, object> attributes, bool isNew)
        {
            Page = page;
            Attributes = attributes;
            IsNew = isNew;
            AddActivityCommand = new Command<string>(layerName => LayerName ??= layerName);
        }
    }
}
