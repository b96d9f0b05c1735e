/*
 * Builds the dashboard page, binding its loaded layout to the supplied view model.
 */
using FieldSeeker.ViewModels.Dashboard;

namespace FieldSeeker.Views.Dashboard;

public partial class DashboardView : ContentPage
{
    public DashboardView(DashboardViewModel vm)
    {
        InitializeComponent();

        // The same instance is also kept in _vm.
        BindingContext = _vm = vm;
    }
}
