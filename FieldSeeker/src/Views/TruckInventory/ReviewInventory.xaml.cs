/*
 * Lists truck inventory review entries and opens a detail page for the tapped one. The constructor
 * hands the list control to the view model, and each appearance empties the list and asks the view
 * model to bind it again. A tap stores the review on the view model, then picks the next page by
 * its transaction type.
 */
using CommunityToolkit.Maui.Views;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.TruckInventory;

public partial class ReviewInventory : ContentPage
{
    private double ObjID;
    public ReviewInventoryViewModel reviewInventoryViewModel { get; set; }
    public ReviewInventory()
    {
        InitializeComponent();
        // One view model instance serves as binding context and as the property the handlers below
        // read and write.
        BindingContext = reviewInventoryViewModel = new ReviewInventoryViewModel(ProductReviewList);
        reviewInventoryViewModel.TitleLableContent = "Review";
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        MainThread.BeginInvokeOnMainThread(() =>
        {
            reviewInventoryViewModel.IsBusy = true;
        });
        // Clears the list's current rows before asking the view model to bind the reviews again.
        ProductReviewList.ItemsSource = null;
        reviewInventoryViewModel.BindProductReview();
    }
    private async void OnReviewSelected(object sender, TappedEventArgs e)
    {
        try
        {
            if (e.Parameter != null)
            {

                reviewInventoryViewModel.ObjTruckInventoryReviewList = (TruckInventoryReview)e.Parameter;
                ObjID = reviewInventoryViewModel.ObjTruckInventoryReviewList.OBJECTID;
                string TransactionType = reviewInventoryViewModel.ObjTruckInventoryReviewList.TRANSACTIONTYPE;
                // Matching is exact and case-sensitive; a type matching none of the three branches
                // opens no page but still clears the selection.
                if (TransactionType == "RECONCILE")
                {
                    await Navigation.PushAsync(new ReconcileInventory(reviewInventoryViewModel.ObjTruckInventoryReviewList));
                }
                else if(TransactionType == "TRANSFER")
                {
                    reviewInventoryViewModel.ObjTruckInventoryReviewList.FeaturesMode = AppConstant.FeaturesMode.Information.ToString();
                    await Navigation.PushAsync(new TransferInventory(reviewInventoryViewModel.ObjTruckInventoryReviewList));
                }
                else if(TransactionType == "Treatment".ToUpper())
                {
                    // Copies every public property of the review, keyed by name, into a dictionary
                    // for the treatment detail page.
                    Dictionary<string, object> treatmentInfo = reviewInventoryViewModel.ObjTruckInventoryReviewList.GetType().GetProperties().ToDictionary(prop => prop.Name, prop => prop.GetValue(reviewInventoryViewModel.ObjTruckInventoryReviewList, null));
                    await Navigation.PushAsync(new ReviewTreatmentDetail(treatmentInfo));
                }
                ProductReviewList.SelectedItem = null;

            }

        }
        catch (Exception ex)
        {
            // Because the handler is async void, errors are reported here rather than thrown.
            Crashes.TrackError(ex);
        }
    }
}
