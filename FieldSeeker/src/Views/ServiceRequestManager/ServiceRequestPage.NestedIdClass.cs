/*
 * Nests a private sealed partial class id, with an empty public constructor, inside the page.
 */
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage
{
    private sealed partial class id
    {
        public id()
        {
        }
    }
}
