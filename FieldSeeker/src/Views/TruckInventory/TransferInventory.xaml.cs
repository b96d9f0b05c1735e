/*
 * The code-behind for a page that moves stock between a warehouse and a vehicle. It builds a
 * TransferInventoryViewModel from the page's own controls and the review passed in, and binds the
 * page to it. Two toggle controls choose whether each side is a warehouse or a vehicle. Their
 * handlers retitle the matching picker, set its ClassId, ask the view model to load that side's
 * items, and then copy those items into the picker. Picker selection events are forwarded to the
 * view model.
 */
using System;
using System.Collections.ObjectModel;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.TruckInventory
{
    public partial class TransferInventory : ContentPage
    {
        public TransferInventoryViewModel transferInventoryViewModel { get; set; }

        public TransferInventory(TruckInventoryReview ObjTruckInventoryReview)
        {
            InitializeComponent();
            // The view model is given the controls themselves, so InitializeComponent must run
            // first or these fields would still be null.
            BindingContext = transferInventoryViewModel = new TransferInventoryViewModel(
                transferFromControl,
                transferToControl,
                TransferFromPicker,
                TransferToPicker,
                ProductPicker,
                QuantityEntry,
                CommentsEntry,
                UnitsEntry,
                ObjTruckInventoryReview,
                MainFormStackLayout);
            transferInventoryViewModel.TitleLableContent = "Transfer";
            InitialSetting();
            // Offline, Cancel and Submit keep whatever visibility the view model starts with; they
            // are turned on here only when online.
            if (!AppSetting.IsOffline)
            {
                transferInventoryViewModel.IsCancelButtonVisible = true;
                transferInventoryViewModel.IsSubmitButtonVisible = true;
            }
        }

        private void InitialSetting()
        {
            try
            {
                transferInventoryViewModel.TransferFromTitle = "Select Warehouse";
                transferInventoryViewModel.TransferToTitle = "Select Vehicle";
                TransferFromPicker.ClassId = "Warehouse";
                TransferToPicker.ClassId = "Vehicle";
                // The default is a transfer from a warehouse to a vehicle, matching the titles and
                // ClassIds just set; toggled on maps to Warehouse in the handlers below.
                transferFromControl.IsToggled = true;
                transferToControl.IsToggled = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void TransferFromChanged(object sender, object e)
        {
            try
            {
                // The argument is compared as text, so only an exact "False" gives Vehicle and any
                // other value gives Warehouse; the name passed next becomes, for example,
                // "WarehouseFrom".
                string locationType = e.ToString() == "False" ? "Vehicle" : "Warehouse";
                transferInventoryViewModel.TransferFromTitle = "Select " + locationType;
                TransferFromPicker.ClassId = locationType;
                transferInventoryViewModel.TransferFromClicked(locationType + "From");
                // The picker is refilled only after the view model reloads its list, so these two
                // steps must stay in this order.
                TransferFromPicker.Items = new ObservableCollection<string>(transferInventoryViewModel.TransferFromItems);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void TransferToChanged(object sender, object e)
        {
            try
            {
                // This uses the same mapping with a "To" suffix, for example "VehicleTo".
                string locationType = e.ToString() == "False" ? "Vehicle" : "Warehouse";
                transferInventoryViewModel.TransferToTitle = "Select " + locationType;
                TransferToPicker.ClassId = locationType;
                transferInventoryViewModel.TransferToClicked(locationType + "To");
                TransferToPicker.Items = new ObservableCollection<string>(transferInventoryViewModel.TransferToItems);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void ProductPicker_SelectionChanged(object sender, object e)
        {
            transferInventoryViewModel.OnProductPicker_SelectionChanged(sender, e);
        }

        private void TransferToPicker_SelectionChanged(object sender, object e)
        {
            transferInventoryViewModel.OnTransferToPicker_SelectionChanged(sender, e);
        }

        private void TransferFromPicker_SelectionChanged(object sender, object e)
        {
            transferInventoryViewModel.OnTransferFromPicker_SelectionChanged(sender, e);
        }
    }
}
