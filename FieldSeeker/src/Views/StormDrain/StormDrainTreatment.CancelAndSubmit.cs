/*
 * Handles the Cancel and Submit buttons of the storm drain treatment panel shown inside the main
 * screen grid. Cancel clears the inputs, removes the panel and re-enables the Cancel, Treatment
 * and TreatmentGroup buttons in the treatment frame. Submit checks the entered quantities and
 * treat area against the stock available, for either one product or a composite of two products.
 * It then removes the panel the same way and builds ActivityStromDrainInformation records,
 * published through that class's static list and attributes. Finally it either updates one storm
 * drain directly or hands off to view model routines for GPS area, geometry or group insertion,
 * with IsBusy and the AppSetting counters kept in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using Esri.ArcGISRuntime.Mapping;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using FieldSeeker.ViewModels;
using FieldSeeker.Models;

namespace FieldSeeker.Views.StormDrain;

public partial class StormDrainTreatment : ContentView
{
    /// <summary>
    /// Leaves treatment mode without saving anything. It puts the picker back on index 0, which
    /// Submit treats as "no product", and empties both text boxes so the next opening starts blank.
    /// </summary>
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Submit sets this flag to false once a treatment goes ahead; Cancel sets it to true.
        webmapViewModel.isTreatmentClicked = true;
        ProductPicker.SelectedIndex = 0;
        TxtQuantity.Text = "";
        TxtTreatArea.Text = "";

        // Views are matched by the simple runtime type name, so only a child whose class is named
        // exactly StormDrainTreatment counts. Only the first such child is removed.
        if (WebmapViewModel.MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
        {
            var _view = WebmapViewModel.MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault();
            WebmapViewModel.MainScreenGrid.Children.Remove(_view);
            // The panel is removed before this walk, so the loop visits only the remaining
            // children. The walk goes Frame with ClassId "TreatmentFrame", then its Grid logical
            // children, then every child of that grid, cast to Button.
            foreach (var _child in WebmapViewModel.MainScreenGrid.Children)
            {
                if (_child.GetType().Name == "Frame")
                {
                    Frame frame = (Frame)_child;
                    if (frame.ClassId.Equals("TreatmentFrame"))
                    {
                        foreach (var _secondChild in frame.LogicalChildren)
                        {
                            if (_secondChild.GetType().Name == "Grid")
                            {
                                Grid grid = (Grid)_secondChild;
                                // Every child of the grid is cast to Button in the foreach, and
                                // each of the three ClassIds is tested on its own, so any button
                                // carrying one of them is enabled.
                                foreach (Button _thirdChild in grid.Children)
                                {
                                    if (_thirdChild.ClassId.Equals("Cancel"))
                                    {
                                        _thirdChild.IsEnabled = true;
                                    }
                                    if (_thirdChild.ClassId.Equals("Treatment"))
                                    {
                                        _thirdChild.IsEnabled = true;
                                    }
                                    if (_thirdChild.ClassId.Equals("TreatmentGroup"))
                                    {
                                        _thirdChild.IsEnabled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the input, builds treatment records and sends them on. It is async void, so the catch
    /// at the end is the only place its failures are handled. Each early return first puts IsBusy
    /// back to false so the loader does not stay on screen.
    /// </summary>
    private async void SubmitButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The busy indicator goes on before any awaited work, including the attribute and
            // layer lookups.
            webmapViewModel.IsBusy = true;
            // When DirectCalled is set, the product change handler is run again with the stored
            // sender before anything is read, so the product details match the picker. The flag is
            // then cleared, and the catch block also clears it.
            if (AppSetting.DirectCalled)
            {
                OnProductPickerSelectedIndexChanged(AppSetting.ProductPickerSelectedIndexSender, null);
                AppSetting.DirectCalled = false;
            }

            // A null result stops submission quietly, with no alert shown. An empty collection
            // does not stop it; it is just not published further down.
            var attributes = await GetFeatureAttributeData();
            if (attributes == null)
            {
                webmapViewModel.IsBusy = false;
                return;
            }
            // The storm drain layer is looked up by its configured name before the product check,
            // and is later attached to every record built here.
            FeatureLayer _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.StormDrain, webmapViewModel.MainMap);

            // Index 0 counts as "no product selected". Cancel resets the picker to this index.
            if (ProductPicker.SelectedIndex <= 0)
            {
                LblAlert.IsVisible = true;
                LblAlert.Text = "Please Select a Product";
                webmapViewModel.IsBusy = false;
                return;
            }
            else
            {
                // Compositetype chooses between the single-product path here and the two-product
                // path in the else branch further down.
                if (!webmapViewModel.Compositetype)
                {
                    //Single product treatment
                    if (TxtQuantity.Text != null && TxtQuantity.Text != string.Empty)
                    {
                        // Non-empty text is copied into the view model. When the box is empty and
                        // the type is not TreatmentGroup, FieldQuantity keeps whatever it already
                        // held, and the later empty check only stops submission if that value is
                        // also empty.
                        webmapViewModel.FieldQuantity = TxtQuantity.Text.ToString();
                    }
                    else if (string.IsNullOrEmpty(TxtQuantity.Text) && webmapViewModel.StormDrainType == "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    // Unlike quantity, an empty treat area box stops submission for every storm
                    // drain type.
                    if (TxtTreatArea.Text != null && TxtTreatArea.Text != string.Empty)
                    {
                        webmapViewModel.TreatArea = TxtTreatArea.Text.ToString();
                    }
                    else if (string.IsNullOrEmpty(TxtTreatArea.Text))
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Treat area.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantity) && Convert.ToDouble(webmapViewModel.FieldQuantity) < 0)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please enter valid Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(webmapViewModel.FieldQuantity))
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(webmapViewModel.TreatArea))
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Treat area.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    // Stock check: with FieldQuantity "5" and WebmapViewModel.Quantity 3, 5 > 3,
                    // so both the label and a dialog report the shortage and nothing is saved. A
                    // quantity equal to the stock passes.
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantity) && Convert.ToDouble(webmapViewModel.FieldQuantity) > WebmapViewModel.Quantity)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Sufficient Quantity is not Available.";
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not Available.", "OK");
                        webmapViewModel.IsBusy = false;
                        return;
                    }

                    // Queued onto the UI thread, so the label change may be applied after the
                    // following lines have started. IsBusy is already true at this point.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        webmapViewModel.LoaderLabelText = "Treatment is being added.";
                        webmapViewModel.IsBusy = true;
                    });

                    // Same panel removal and button re-enabling walk as in Cancel, done once
                    // validation has passed.
                    if (WebmapViewModel.MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
                    {
                        var _view = WebmapViewModel.MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault();

                        WebmapViewModel.MainScreenGrid.Children.Remove(_view);
                        foreach (var _child in WebmapViewModel.MainScreenGrid.Children)
                        {
                            if (_child.GetType().Name == "Frame")
                            {
                                Frame frame = (Frame)_child;
                                if (frame.ClassId.Equals("TreatmentFrame"))
                                {
                                    foreach (var _secondChild in frame.LogicalChildren)
                                    {
                                        if (_secondChild.GetType().Name == "Grid")
                                        {
                                            Grid grid = (Grid)_secondChild;
                                            foreach (Button _thirdChild in grid.Children)
                                            {
                                                if (_thirdChild.ClassId.Equals("Cancel"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                                if (_thirdChild.ClassId.Equals("Treatment"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                                if (_thirdChild.ClassId.Equals("TreatmentGroup"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Waits one second after the panel is removed before the inputs are cleared
                    // and the record is built.
                    await Task.Delay(1000);
                    webmapViewModel.isTreatmentClicked = false;
                    // The text boxes can be cleared here because their values were already copied
                    // into FieldQuantity and TreatArea.
                    TxtQuantity.Text = "";
                    TxtTreatArea.Text = "";
                    var _selected = ProductPicker.Items[ProductPicker.SelectedIndex];
                    var _treatmentList = new List<ActivityStromDrainInformation>();
                    ActivityStromDrainInformation ObjActivityStromDrain = new();
                    // TreatArea passed the empty check above, but non-numeric text still throws
                    // here and is handled by the catch block.
                    ObjActivityStromDrain.FeetTreated = Convert.ToDouble(webmapViewModel.TreatArea);
                    ObjActivityStromDrain.Product = ProductPicker.Items[ProductPicker.SelectedIndex];
                    ObjActivityStromDrain.Quantity = webmapViewModel.FieldQuantity;
                    ObjActivityStromDrain.ProductDuration = webmapViewModel.ProductDuration;
                    // ProductObjectID and MeasureUnit are taken from this view's own state for the
                    // product chosen in the picker.
                    ObjActivityStromDrain.ProductOBJECTID = Convert.ToInt32(ProductObjectID);
                    ObjActivityStromDrain.QtyUnit = MeasureUnit;
                    ObjActivityStromDrain.AreaUnit = AppSetting.AreaUnit;
                    ObjActivityStromDrain.AreaFrom = AppSetting.AreaFrom;
                    ObjActivityStromDrain.SelectedFeatureLayer = _featureLayer;
                    ObjActivityStromDrain.AvailableQty = WebmapViewModel.Quantity;

                    // Only group treatments carry a geometry, taken from the shape currently held
                    // by the map's sketch editor.
                    if (webmapViewModel.StormDrainType == "TreatmentGroup")
                    {
                        ObjActivityStromDrain.FeatureGeometry = WebmapViewModel.WebMapView.SketchEditor.Geometry;
                    }

                    ObjActivityStromDrain.StromDrainType = webmapViewModel.StormDrainType;
                    // A direct treatment always records its type as "Treatment", whatever
                    // StormDrainType holds.
                    if (webmapViewModel.isDirectTreatment)
                    {
                        ObjActivityStromDrain.StromDrainType = "Treatment";
                    }
                    _treatmentList.Add(ObjActivityStromDrain);
                    // The static list is replaced with a new one-element list, not added to, so
                    // only this record is published.
                    ActivityStromDrainInformation.ActivityStromDrainInformationList = _treatmentList;

                    if (attributes != null && attributes.Count > 0)
                    {
                        ActivityStromDrainInformation.Attributes = attributes;
                    }
                    // The direct flag is cleared before the update call, so a failed update still
                    // leaves direct mode switched off.
                    if (webmapViewModel.isDirectTreatment)
                    {
                        webmapViewModel.isDirectTreatment = false;
                        ObjActivityStromDrain.Symbology = "Treatment";
                        // The target object id comes from the selected feature's ObjectId
                        // attribute when the attribute dictionary exists, and otherwise from
                        // AppSetting.CommaSeperatedObject.
                        if (webmapViewModel.ObjAttributeValueDictionary != null)
                        {
                            ObjActivityStromDrain.CommaSeperatedObjectId = webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.ObjectId].ToString();
                        }
                        else
                        {
                            ObjActivityStromDrain.CommaSeperatedObjectId = AppSetting.CommaSeperatedObject;
                        }

                        // Any StormDrainTreatment view still in the grid is hidden rather than
                        // removed.
                        if (WebmapViewModel.MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
                        {
                            (WebmapViewModel.MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault() as ContentView).IsVisible = false;
                        }
                        // Counters and the success dialog change only when the update returns
                        // true. Either way, the loader label is reset and the handler returns.
                        if (await webmapViewModel.UpdateStormDrain(ObjActivityStromDrain, true, "", false))
                        {
                            // Treatment and Dry each raise their own counter and set the message
                            // word. For any other non-empty type, StormDrainMsg keeps the value it
                            // held before.
                            if (webmapViewModel.StormDrainType == "Treatment")
                            {
                                AppSetting.TotlaStromDrainTreated = AppSetting.TotlaStromDrainTreated + 1;
                                webmapViewModel.StormDrainMsg = "Treated";
                            }
                            else if (webmapViewModel.StormDrainType == "Dry")
                            {
                                AppSetting.TotalMarkedStromDrain = AppSetting.TotalMarkedStromDrain + 1;
                                webmapViewModel.StormDrainMsg = "dry";
                            }
                            // With no storm drain type set, the message is taken from the record's
                            // symbology instead, which this path has just set to "Treatment".
                            if (string.IsNullOrEmpty(webmapViewModel.StormDrainType))
                            {
                                if (ObjActivityStromDrain.Symbology == AppSetting.Layers.Treatment)
                                {
                                    webmapViewModel.StormDrainMsg = "Treated";
                                }
                                else if (ObjActivityStromDrain.Symbology == "Dry")
                                {
                                    webmapViewModel.StormDrainMsg = "dry";
                                }
                            }
                            // Every successful direct update counts as a visit, whatever its type.
                            AppSetting.TotalVisitStromdrain = AppSetting.TotalVisitStromdrain + 1;
                            await Application.Current.MainPage.DisplayAlert("Info!", "One storm drain updated as " + webmapViewModel.StormDrainMsg + " successfully.", "OK");
                        }
                        webmapViewModel.LoaderLabelText = "Loading...";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    else
                    {
                        // In this non-direct path the record is not passed as an argument; it is
                        // published only through the static members set above. Treatment and Dry
                        // draw an area around the GPS position and then query it, with product
                        // index 0.
                        if (webmapViewModel.StormDrainType == "Treatment" || webmapViewModel.StormDrainType == "Dry")
                        {
                            webmapViewModel.DrawStormDrainAreaNearByGps();
                            await webmapViewModel.GetStormDrainFromGeomerty(webmapViewModel.StormDrainType, 0);
                        }

                        // A group treatment is inserted as a whole. Types other than Treatment,
                        // Dry and TreatmentGroup do nothing beyond clearing IsBusy.
                        if (webmapViewModel.StormDrainType == "TreatmentGroup")
                        {
                            await webmapViewModel.InsertStormDarinGroup();
                        }
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                }
                else
                {
                    // Composite path: two products are entered in separate boxes and each is
                    // checked against its own stock. The single treat area box is shared by both.
                    if (FirstProductQuantity.Text != null && FirstProductQuantity.Text != string.Empty)
                    {
                        webmapViewModel.FieldQuantity = FirstProductQuantity.Text.ToString();
                    }
                    else if (string.IsNullOrEmpty(FirstProductQuantity.Text) && webmapViewModel.StormDrainType == "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    // The second quantity follows the same rule as the first: when the box is
                    // empty and the type is not TreatmentGroup, the earlier view model value is
                    // kept.
                    if (SecondProductQuantity.Text != null && SecondProductQuantity.Text != string.Empty)
                    {
                        webmapViewModel.FieldQuantitySecondProduct = SecondProductQuantity.Text.ToString();
                    }
                    else if (string.IsNullOrEmpty(SecondProductQuantity.Text) && webmapViewModel.StormDrainType == "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (TxtTreatArea.Text != null && TxtTreatArea.Text != string.Empty)
                    {
                        webmapViewModel.TreatArea = TxtTreatArea.Text.ToString();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(TxtTreatArea.Text))
                        {
                            LblAlert.IsVisible = true;
                            LblAlert.Text = "Please Enter Treat area.";
                            webmapViewModel.IsBusy = false;
                            return;
                        }
                        else if (string.IsNullOrEmpty(SecondProductQuantity.Text) && webmapViewModel.StormDrainType == "TreatmentGroup")
                        {
                            LblAlert.IsVisible = true;
                            LblAlert.Text = "Please Enter Treat area.";
                            webmapViewModel.IsBusy = false;
                            return;
                        }
                    }
                    // Each quantity is checked on its own for being negative. A value of "-1" in
                    // either box stops submission.
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantity) && Convert.ToDouble(webmapViewModel.FieldQuantity) < 0)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please enter valid Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    //for second product:
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantitySecondProduct) && Convert.ToDouble(webmapViewModel.FieldQuantitySecondProduct) < 0)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please enter valid Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    // These empty checks skip TreatmentGroup, because for that type empty boxes
                    // have already been refused above.
                    if (string.IsNullOrEmpty(webmapViewModel.FieldQuantity) && webmapViewModel.StormDrainType != "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(webmapViewModel.FieldQuantitySecondProduct) && webmapViewModel.StormDrainType != "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Quantity.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(webmapViewModel.TreatArea) && webmapViewModel.StormDrainType != "TreatmentGroup")
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Please Enter Treat area.";
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    // Each product is compared with its own stock. With a first quantity of 2 and
                    // AvailableFirstProductQuantity 1.5, the first product fails. The second
                    // product is checked only after the first passes.
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantity) && Convert.ToDouble(webmapViewModel.FieldQuantity) > WebmapViewModel.AvailableFirstProductQuantity)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Sufficient Quantity is not Available.";
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not Available.", "OK");
                        webmapViewModel.IsBusy = false;
                        return;
                    }
                    if (!string.IsNullOrEmpty(webmapViewModel.FieldQuantitySecondProduct) && Convert.ToDouble(webmapViewModel.FieldQuantitySecondProduct) > WebmapViewModel.AvailableSecondProductQuantity)
                    {
                        LblAlert.IsVisible = true;
                        LblAlert.Text = "Sufficient Quantity is not Available.";
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not Available.", "OK");
                        webmapViewModel.IsBusy = false;
                        return;
                    }

                    // The same queued loader update and panel removal as in the single-product
                    // path.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        webmapViewModel.LoaderLabelText = "Treatment is being added.";
                        webmapViewModel.IsBusy = true;
                    });

                    if (WebmapViewModel.MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
                    {
                        var _view = WebmapViewModel.MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault();

                        WebmapViewModel.MainScreenGrid.Children.Remove(_view);
                        foreach (var _child in WebmapViewModel.MainScreenGrid.Children)
                        {
                            if (_child.GetType().Name == "Frame")
                            {
                                Frame frame = (Frame)_child;
                                if (frame.ClassId.Equals("TreatmentFrame"))
                                {
                                    foreach (var _secondChild in frame.LogicalChildren)
                                    {
                                        if (_secondChild.GetType().Name == "Grid")
                                        {
                                            Grid grid = (Grid)_secondChild;
                                            foreach (Button _thirdChild in grid.Children)
                                            {
                                                if (_thirdChild.ClassId.Equals("Cancel"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                                if (_thirdChild.ClassId.Equals("Treatment"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                                if (_thirdChild.ClassId.Equals("TreatmentGroup"))
                                                {
                                                    _thirdChild.IsEnabled = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    await Task.Delay(1000);

                    // Runs twice: i = 0 builds and sends the first product's record, and i = 1 the
                    // second's. Each pass replaces the static list with a one-element list holding
                    // only that pass's record.
                    int i = 0;
                    for (i = 0; i <= 1; i++)
                    {
                        webmapViewModel.isTreatmentClicked = false;
                        // Clearing the boxes on both passes has no effect on the records, because
                        // the quantities and area already sit in view model fields.
                        FirstProductQuantity.Text = "";
                        SecondProductQuantity.Text = "";
                        TxtTreatArea.Text = "";

                        var _selected = ProductPicker.Items[ProductPicker.SelectedIndex];
                        var _treatmentList = new List<ActivityStromDrainInformation>();
                        ActivityStromDrainInformation ObjActivityStromDrain = new();
                        // Both products record the same treated area, taken from the one shared
                        // treat area value.
                        ObjActivityStromDrain.FeetTreated = Convert.ToDouble(webmapViewModel.TreatArea);
                        if (i == 0)
                        {
                            // Product names come from the stored product details, not from the
                            // picker item, with the object id, unit, duration and stock of each
                            // matching product.
                            ObjActivityStromDrain.Product = FirstProductDetail.PRODUCT;
                            ObjActivityStromDrain.Quantity = webmapViewModel.FieldQuantity;
                            ObjActivityStromDrain.ProductDuration = webmapViewModel.FirstProductDuration;
                            ObjActivityStromDrain.ProductOBJECTID = Convert.ToInt32(FirstProductObjectID);
                            ObjActivityStromDrain.QtyUnit = FirstProductMeasureUnit;
                            ObjActivityStromDrain.AreaUnit = AppSetting.AreaUnit;
                            ObjActivityStromDrain.AreaFrom = AppSetting.AreaFrom;
                            ObjActivityStromDrain.SelectedFeatureLayer = _featureLayer;
                            ObjActivityStromDrain.AvailableQty = WebmapViewModel.AvailableFirstProductQuantity;
                        }
                        else
                        {
                            ObjActivityStromDrain.Product = SecondProductDetail.PRODUCT;
                            ObjActivityStromDrain.Quantity = webmapViewModel.FieldQuantitySecondProduct;
                            ObjActivityStromDrain.ProductDuration = webmapViewModel.SecondProductDuration;
                            ObjActivityStromDrain.ProductOBJECTID = Convert.ToInt32(SecondProductObjectID);
                            ObjActivityStromDrain.QtyUnit = SecondProductMeasureUnit;
                            ObjActivityStromDrain.AreaUnit = AppSetting.AreaUnit;
                            ObjActivityStromDrain.AreaFrom = AppSetting.AreaFrom;
                            ObjActivityStromDrain.SelectedFeatureLayer = _featureLayer;
                            ObjActivityStromDrain.AvailableQty = WebmapViewModel.AvailableSecondProductQuantity;
                        }
                        // A group treatment attaches the same sketch geometry to both products'
                        // records.
                        if (webmapViewModel.StormDrainType == "TreatmentGroup")
                        {
                            ObjActivityStromDrain.FeatureGeometry = WebmapViewModel.WebMapView.SketchEditor.Geometry;
                        }
                        ObjActivityStromDrain.StromDrainType = webmapViewModel.StormDrainType;
                        if (webmapViewModel.isDirectTreatment)
                        {
                            ObjActivityStromDrain.StromDrainType = "Treatment";
                        }
                        _treatmentList.Add(ObjActivityStromDrain);
                        ActivityStromDrainInformation.ActivityStromDrainInformationList = _treatmentList;

                        if (attributes != null && attributes.Count > 0)
                        {
                            ActivityStromDrainInformation.Attributes = attributes;
                        }
                        // Unlike the single-product path, direct mode is not cleared before the
                        // update. The isShowPopup toggle below decides whether the second pass
                        // runs.
                        if (webmapViewModel.isDirectTreatment)
                        {
                            ObjActivityStromDrain.Symbology = "Treatment";
                            if (webmapViewModel.ObjAttributeValueDictionary != null)
                            {
                                ObjActivityStromDrain.CommaSeperatedObjectId = webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.ObjectId].ToString();
                            }
                            else
                            {
                                ObjActivityStromDrain.CommaSeperatedObjectId = AppSetting.CommaSeperatedObject;
                            }

                            if (WebmapViewModel.MainScreenGrid.Children.Any(x => x.GetType().Name == "StormDrainTreatment"))
                            {
                                (WebmapViewModel.MainScreenGrid.Children.Where(x => x.GetType().Name == "StormDrainTreatment").FirstOrDefault() as ContentView).IsVisible = false;
                            }
                            // If the first pass fails, the code skips to the return below, so the
                            // second product is not sent.
                            if (await webmapViewModel.UpdateStormDrain(ObjActivityStromDrain, true, "", false))
                            {
                                // The counters rise on every successful pass, so a composite
                                // direct treatment that succeeds on both passes adds two to
                                // TotalVisitStromdrain.
                                if (webmapViewModel.StormDrainType == "Treatment")
                                {
                                    AppSetting.TotlaStromDrainTreated = AppSetting.TotlaStromDrainTreated + 1;
                                    webmapViewModel.StormDrainMsg = "Treated";
                                }
                                else if (webmapViewModel.StormDrainType == "Dry")
                                {
                                    AppSetting.TotalMarkedStromDrain = AppSetting.TotalMarkedStromDrain + 1;
                                    webmapViewModel.StormDrainMsg = "dry";
                                }
                                if (string.IsNullOrEmpty(webmapViewModel.StormDrainType))
                                {
                                    if (ObjActivityStromDrain.Symbology == AppSetting.Layers.Treatment)
                                    {
                                        webmapViewModel.StormDrainMsg = "Treated";
                                    }
                                    else if (ObjActivityStromDrain.Symbology == "Dry")
                                    {
                                        webmapViewModel.StormDrainMsg = "dry";
                                    }
                                }
                                AppSetting.TotalVisitStromdrain = AppSetting.TotalVisitStromdrain + 1;
                                // Trace starting with isShowPopup false. On pass 0, success sets
                                // it true, keeps direct mode on and continues to pass 1. On pass
                                // 1, success shows the dialog once, then clears both flags and
                                // returns.
                                if (isShowPopup)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!", "One storm drain updated as " + webmapViewModel.StormDrainMsg + " successfully.", "OK");
                                    webmapViewModel.isDirectTreatment = false;
                                    isShowPopup = false;
                                }
                                else
                                {
                                    isShowPopup = true;
                                    webmapViewModel.isDirectTreatment = true;
                                    continue;
                                }
                            }
                            // Reached after a failed update, or after the dialog on the last pass.
                            // The return leaves the loop early.
                            webmapViewModel.LoaderLabelText = "Loading...";
                            webmapViewModel.IsBusy = false;
                            return;
                        }
                        else
                        {
                            // The loop index is passed along, so the geometry query is made once
                            // for each product, with 0 for the first and 1 for the second.
                            if (webmapViewModel.StormDrainType == "Treatment" || webmapViewModel.StormDrainType == "Dry")
                            {
                                webmapViewModel.DrawStormDrainAreaNearByGps();
                                await webmapViewModel.GetStormDrainFromGeomerty(webmapViewModel.StormDrainType, i);
                            }

                            // A group is inserted once for each product, so a composite group
                            // treatment makes two insert calls.
                            if (webmapViewModel.StormDrainType == "TreatmentGroup")
                            {
                                await webmapViewModel.InsertStormDarinGroup();
                            }
                            // IsBusy is cleared after each pass, but the loop still goes on to the
                            // second product.
                            webmapViewModel.IsBusy = false;
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            // Any failure, including FormatException from Convert on non-numeric text, clears the
            // busy state and DirectCalled. The error is then reported through App Center Crashes
            // and its message shown to the user.
            webmapViewModel.IsBusy = false;
            AppSetting.DirectCalled = false;
            Crashes.TrackError(Ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(Ex.Message);

        }
    }
}
