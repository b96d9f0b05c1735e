/*
 * A date-choice control whose dropdown offers fixed choices. Picking a relative day writes that
 * date into the dropdown's text, while "Select Date" hides the dropdown and shows a date picker
 * and text entry. Picking a custom date writes it back as dd/MM/yyyy and brings the dropdown back.
 * Each path raises SelectionChanged with the originating control, and the dropdown's open and
 * close events are relayed.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace FieldSeeker.Controls;

public partial class Calender : ContentView
{
    public event EventHandler<object> SelectionChanged;
    public event EventHandler<object> ShowDropDown;
    public event EventHandler<object> HideDropDown;
    private ObservableCollection<string> IsOnDateList = new ObservableCollection<string> 
    {
        "Select Date",
        "Today",
        "Yesterday",
        "Tomorrow",
    };
    public Calender()
	{
		InitializeComponent();
        // The items get a copy, so later changes to DateSelector.Items leave IsOnDateList
        // unchanged.
        var observableCollection = new ObservableCollection<string>(IsOnDateList);
        DateSelector.Items = observableCollection;
    }

    private void OnCustomDateSelected(object sender, DateChangedEventArgs e)
    {
        // A null NewDate leaves the dropdown text null.
        DateSelector.Text = e.NewDate?.ToString("dd/MM/yyyy");
        DateSelector.IsVisible = true;
        CustomDatePicker.IsVisible = false;
        DateEntry.IsVisible = false;
        DateEntry.Text = DateSelector.Text;
        SelectionChanged?.Invoke(this, sender);
    }

    void OnDateSelected(object sender, object e)
    {
        try
        {
            // The choice is read from the picker's Placeholder; a wrong sender type or a null
            // Placeholder throws into the catch below.
            var pickerValue = ((CustomPicker)sender).Placeholder.ToString();
            CustomDatePicker.IsVisible = false;
            DateEntry.IsVisible = false;
            if (pickerValue == "Select Date")
            {
                CustomDatePicker.IsVisible = true;
                DateEntry.IsVisible = true;
                DateSelector.IsVisible = false;
                // The entry is seeded only when empty, so an earlier custom date is kept.
                if(DateEntry.Text == null)
                {
                    DateEntry.Text = DateSelector.Text = DateTime.Now.ToString("dd/MM/yyyy");
                    // Android overwrites the seed with month-first order.
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        DateEntry.Text = DateSelector.Text = DateTime.Now.ToString("MM/dd/yyyy");
                    }
                }
            }
            else
            {
                var today = DateTime.Now;
                if (pickerValue == "Tomorrow")
                {
                    today = DateTime.Now.AddDays(+1);
                }
                else if (pickerValue == "Yesterday")
                {
                    today = DateTime.Now.AddDays(-1);
                }

                // Off Android this uses the culture's default format, time included; Android gets
                // MM/dd/yyyy.
                DateSelector.Text = today.ToString();
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    DateSelector.Text = today.ToString("MM/dd/yyyy");
                }
                DateSelector.IsVisible = true;
                DateEntry.IsVisible = false;
            }

            SelectionChanged?.Invoke(this, sender);
            DateEntry.VerticalTextAlignment = TextAlignment.Center;
        }
        catch (Exception ex)
        {
            // The error is reported instead of thrown, and SelectionChanged is not raised.
            Crashes.TrackError(ex);
        }
    }

    private void DateSelector_ShowDropDown(object sender, object e)
    {
        // The relayed event uses this control as sender and the dropdown as its argument.
        ShowDropDown?.Invoke(this, sender);
    }

    private void DateSelector_HideDropDown(object sender, object e)
    {
        HideDropDown?.Invoke(this, sender);
    }
}
