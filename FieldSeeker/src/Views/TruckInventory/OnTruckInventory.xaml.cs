using FieldSeeker.ViewModels;

namespace FieldSeeker.Views.TruckInventory;

public partial class OnTruckInventory : ContentPage
{

    public OnTruckInventory()
    {
        InitializeComponent();
        // InitializeComponent must run first so that ProductStack exists before it is handed to
        // the view model.
        BindingContext = onTruckInventoryViewModel = new OnTruckInventoryViewModel(ProductStack);
        onTruckInventoryViewModel.TitleLableContent="On-Truck Inventory";
        onTruckInventoryViewModel.ActionLableContent="Reconcile";
    }

     /// <summary>
     /// Both the refresh border and its inner stack send taps here.
     /// </summary>
     void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        onTruckInventoryViewModel.BindProductQuantity();
    }

    OnTruckInventoryViewModel onTruckInventoryViewModel { get; set; }

    private void OnActionClicked(object sender, EventArgs e)
    {
    }
}
