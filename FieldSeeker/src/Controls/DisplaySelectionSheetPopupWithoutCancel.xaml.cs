namespace FieldSeeker.Controls;

using MauiPopup;
using MauiPopup.Views;
using System;
using System.Collections.Generic;

public partial class DisplaySelectionSheetPopupWithoutCancel : BasePopupPage
{

    public DisplaySelectionSheetPopupWithoutCancel(string Title, List<string> InputList)
    {
        InitializeComponent();
        title.Text = Title;
        // Options appear in list order, and duplicate entries give identical labels that return
        // the same text.
        AddOption(InputList);
    }

    private void AddOption(List<string> OptionList)
    {
        foreach (var i in OptionList)
        {
            var button = CreateOption();
            button.Text = i;
            VSlayout.Children.Add(button);
        }
    }

    /// <summary>
    /// Creates a new label in defined style.
    /// Note: Every label in the popup has the same function, returns the label's text as return value
    /// </summary>
    /// <returns>a label with the ability to close the popup and returns the string as return value when a send to pop-up instance is awaited</returns>
    private Label CreateOption()
    {
        var l = new Label
        {
            Margin = new Thickness(30, 5, 20, 0),
            VerticalTextAlignment = TextAlignment.Center,
        };
        TapGestureRecognizer tap = new TapGestureRecognizer()
        {
            AutomationId = "optionclicked"
        };
        l.GestureRecognizers.Add(tap);
        // All labels share one handler, which identifies the tapped option through the sender.
        tap.Tapped += Option_Clicked;
        l.HorizontalOptions = LayoutOptions.Fill;
        // The margin, alignment and fill set directly on the label outrank this style's setters.
        // Indexing throws if the resource key is missing.
        l.Style = (Style)Application.Current.Resources["PopUpButtonOption"];
        return l;
    }

    /// <summary>
    /// Closes the pop-up instance and returns the text of the selected label with a await.
    /// </summary>
    /// <param name="sender"> Label in MAUI</param>
    /// <param name="e">Event arguments in MAUI</param>
    private void Option_Clicked(object sender, EventArgs e)
    {
        if (sender is Label b && b.Text != "AutomationId")
        {
            PopupAction.ClosePopup(b.Text);
        }
    }
}
