/*
 * Adds a read-only created-date block to a form layout, and only for a record that already exists,
 * showing its CreationDateTimeDisplay value as text under a small heading.
 */
namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Adds the "Created Date" block of an existing record to the form.
        /// </summary>
        public static void CreateOtherInfoForm(Dictionary<string, object> attributes, StackLayout layout, bool isEnabled, bool isReference)
        {
            // Nothing is added unless isReference is set and the attributes hold a non-null
            // CreationDateTimeDisplay entry; a value of any type is shown through its ToString().
            if (!isReference || attributes == null || !attributes.TryGetValue("CreationDateTimeDisplay", out var created) || created == null)
            {
                return;
            }
            layout.Children.Add(new VerticalStackLayout
            {
                Spacing = 5,
                Padding = new Thickness(10, 1),
                IsEnabled = isEnabled,
                Children =
                {
                    new Label { Text = "Created Date", FontSize = 10 },
                    new Label { Text = created.ToString(), FontSize = 11, Margin = new Thickness(8, 0, 0, 0) }
                }
            });
        }
    }
}
