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

    /// <summary>
    /// A page popped or removed from the navigation stack is done with, so its list stops
    /// listening for transfer saves.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();
        if (Parent == null)
        {
            onTruckInventoryViewModel.Release();
        }
    }

    private void OnActionClicked(object sender, EventArgs e)
    {
    }
}
