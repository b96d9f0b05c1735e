/*
 * Applies a single-product selection for a storm drain treatment by leaving composite mode,
 * clearing both composite product slots, storing the product's inventory values, and then filling
 * quantity and treat area from the product's storm drain feature.
 */
namespace FieldSeeker.Views.StormDrain;

using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using System;

public partial class StormDrainTreatment : ContentView
{
    private async Task SingleProductSelectionChanged(ProductInventory product)
    {
        webmapViewModel.Compositetype = false;
        ToggleCompositeUI(false);
        FirstProductDetail = new ProductInventory();
        SecondProductDetail = new ProductInventory();
        this.ProductObjectID = product.OBJECTID.ToString();
        this.ProductQtyUnit = product.QTYUNIT;
        ViewModels.WebmapViewModel.Quantity = product.QTY;

        var stormDrainFeature = GetFeatureAttribute(product.PRODUCT);

        SetAreaAndDuration(stormDrainFeature, true);

        // A missing feature or dose that is not an integer skips the quantity step; otherwise 4
        // selected drains at dose 3 give 12, and a total above the product's stock shows an alert
        // instead.
        if (int.TryParse(stormDrainFeature?.GetAttributeValue(AppSetting.Field.SDDOSE)?.ToString(), out int doseValue))
        {
            var calQty = webmapViewModel.TotalSelectedStormDarin * doseValue;

            if (calQty > product.QTY)
            {
                await ShowQtyAlert();
            }
            else
            {
                TxtQuantity.Text = calQty.ToString();
            }
        }

        // The treat area is filled even when no quantity was computed.
        TxtTreatArea.Text = GetTreatArea(stormDrainFeature);
    }
}
