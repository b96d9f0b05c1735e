namespace FieldSeeker.Controls;

public partial class CustomDatePick
{
    Action<object, object> customDateSelectedAction;

    /// <summary>
    /// Called with this picker and the change when a date is selected.
    /// </summary>
    public Action<object, object> CustomDateSelectedAction
    {
        get => customDateSelectedAction;
        set
        {
            if (customDateSelectedAction == null)
            {
                OnDateSelect += (s, e) => customDateSelectedAction?.Invoke(s, e);
            }
            customDateSelectedAction = value;
        }
    }
}
