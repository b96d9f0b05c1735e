/*
 * Builds a stack layout holding one bold, padded label whose text is bound to a Heading property.
 */
namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage {
    object LoadDataTemplate() {
        StackLayout layout = new StackLayout();

        Label heading = new Label {
            Padding = new Thickness(5),
            FontAttributes = FontAttributes.Bold,
        };
        // The path is resolved against the inherited binding context, so the text stays empty
        // until that context has Heading.
        heading.SetBinding(Label.TextProperty, "Heading");

        layout.Children.Add(heading);

        return layout;
    }
}
