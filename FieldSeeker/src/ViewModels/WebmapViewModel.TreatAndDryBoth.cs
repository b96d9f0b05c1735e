namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel
{
    /// <summary>
    /// Set when one storm drain visit opens both the treatment and the dry form; the times of
    /// that work assignment then prefill both.
    /// </summary>
    public bool OpenBoth { get; set; }
    public string TreatOption { get; set; } = string.Empty;
    public DateTime WorkAssignmentBothStartTime { get; set; }
    public DateTime WorkAssignmentBothEndTime { get; set; }

    /// <summary>
    /// The device's local date and time, as the forms store it.
    /// </summary>
    public string GetLocalDBDate()
    {
        return DateTime.Now.ToString();
    }
}
