/*
 * Builds a closable panel of four pickers whose visibility follows the view model's
 * ControlFrameVisibility, so hiding it means writing that property. Each picker sends its
 * operation name and chosen string to TriggerFilterEvent, then hides the panel and raises the
 * static ShowNoContent event with the view model.
 */
using FieldSeeker.Helpers;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.ServiceRequestManager
{
    /// <summary>
    /// Filter panel over the service request list: filter, sort or group the current tab's requests through
    /// the view model, then close and let the page refresh its empty-list notice.
    /// </summary>
    public class SRFilter : ContentView
    {
        /// <summary>
        /// Static, so a subscriber receives raises from every SRFilter instance, with the panel as
        /// sender.
        /// </summary>
        public static event EventHandler<ServiceRequestPageViewModel> ShowNoContent;

        private readonly ServiceRequestPageViewModel viewModel;

        public SRFilter(ServiceRequestPageViewModel serviceRequestPageViewModel)
        {
            viewModel = serviceRequestPageViewModel;
            BindingContext = viewModel;
            this.SetBinding(IsVisibleProperty, nameof(ServiceRequestPageViewModel.ControlFrameVisibility));
            var close = new Button { Text = "Close" };
            // Close only writes the property; the binding above then hides the panel.
            close.Clicked += (s, e) => viewModel.ControlFrameVisibility = false;
            Content = new Frame
            {
                BackgroundColor = Colors.White,
                Content = new VerticalStackLayout
                {
                    Spacing = 10,
                    Children =
                    {
                        CreatePicker("Priority Type", "Priority Type", "Low", "Medium", "High", "Immediate"),
                        CreatePicker("Zone", "Zone", AppPreFillData.MapAreasList.Select(x => x.AreaName).ToArray()),
                        CreatePicker("Sort By", "Sort By", "Zone", "Distance", "Request Date", "Request Target Type", "Priority", "Assigned To"),
                        CreatePicker("Group By", "Group By", "None", "Zone", "Request Date", "Request Target Type", "Priority", "Assigned To"),
                        close
                    }
                }
            };
        }

        /// <summary>
        /// The values array is both ItemsSource and lookup table, so SelectedIndex maps straight
        /// back: index 2 in Sort By sends "Request Date".
        /// </summary>
        private Picker CreatePicker(string title, string operation, params string[] values)
        {
            var picker = new Picker { Title = title, ItemsSource = values };
            picker.SelectedIndexChanged += async (s, e) =>
            {
                // SelectedIndex is -1 when nothing is chosen, which would index values out of
                // range.
                if (picker.SelectedIndex < 0)
                {
                    return;
                }
                try
                {
                    // Hiding and ShowNoContent run only after the filter completes; an exception
                    // skips both and is reported to App Center, not rethrown.
                    await viewModel.TriggerFilterEvent(operation, values[picker.SelectedIndex]);
                    viewModel.ControlFrameVisibility = false;
                    ShowNoContent?.Invoke(this, viewModel);
                }
                catch (Exception ex) { Crashes.TrackError(ex); }
            };
            return picker;
        }
    }
}
