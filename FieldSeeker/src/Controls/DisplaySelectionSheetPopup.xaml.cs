/*
 * Shows a popup that lists the given strings as tappable labels under a title. Tapping a label
 * closes the popup with that label's text as the result, and cancelling closes it with an empty
 * string.
 */
using CommunityToolkit.Maui.Core;
using MauiPopup;
using MauiPopup.Views;
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Controls;

public partial class DisplaySelectionSheetPopup : BasePopupPage
{
    public DisplaySelectionSheetPopup(string Title, List<string> InputList)
    {
        // This must run before the title and VSlayout are touched, since both come from the XAML
        // and are null until it has run.
        InitializeComponent();
        title.Text = Title;
        AddOption(InputList);
    }

    private void AddOption(List<string> OptionList)
    {
        foreach (string op in OptionList) 
        {
            // Each label gets its own tap recognizer wired to Option_Clicked, so one handler
            // serves every option.
            Label label = CreateOption();
            label.Text = op;
            VSlayout.Children.Add(label);
        }
    }

    private Label CreateOption()
    {
        Label labelOp = new Label();
        labelOp.Margin = new Thickness(30, 5, 20, 0);
        labelOp.VerticalTextAlignment = TextAlignment.Center;

        TapGestureRecognizer tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += Option_Clicked;
        labelOp.GestureRecognizers.Add(tapGesture);

        tapGesture.AutomationId = "optionclicked";
        labelOp.HorizontalOptions = LayoutOptions.Fill;
        labelOp.Style = (Style)Application.Current.Resources["PopUpButtonOption"];
        return labelOp;
    }

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        // An empty string is the cancel result.
        PopupAction.ClosePopup(string.Empty);
    }

    private void Option_Clicked(object sender, EventArgs e)
    {
        // If the sender is not a Label, the popup still closes, with the same empty result as
        // cancelling.
        Label label = sender as Label;
        if (label !=null)
        {
            PopupAction.ClosePopup(label.Text);
        }
        else
        {
            PopupAction.ClosePopup(string.Empty);
        }
      
    }
}
