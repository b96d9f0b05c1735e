namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage
{
    /// <summary>
    /// Header of one request group: the group's Key (FeatureAttributesHelperGroupList).
    /// </summary>
    private object CreateGroupHeaderTemplate()
    {
        var header = new Label { FontAttributes = FontAttributes.Bold, Padding = new Thickness(10, 5) };
        header.SetBinding(Label.TextProperty, "Key");
        return header;
    }
}
