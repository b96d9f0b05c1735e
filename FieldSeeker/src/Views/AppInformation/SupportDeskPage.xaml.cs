/*
 * MAUI page code-behind whose content comes entirely from its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.AppInformation;

public partial class SupportDeskPage : ContentPage
{
    public SupportDeskPage()
    {
        InitializeComponent();
    }
}
