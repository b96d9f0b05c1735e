/*
 * Loads truck inventory review records and shows them in a CollectionView handed to the
 * constructor, or navigates back when there are none. AppSetting.IsOffline picks the data source.
 * Title text and two visibility flags raise change notifications for data binding.
 * BindProductReview needs the constructor that takes the CollectionView, since the parameterless
 * one leaves ProductReviewCollection unset.
 */
using FieldSeeker.Models;
using FieldSeekerMAUI.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices; // For DevicePlatform
namespace FieldSeeker.ViewModels;

public class ReviewInventoryViewModel : BaseViewModel
{
    CollectionView ProductReviewCollection;
    private string _titleLableContent;

    public string TitleLableContent
    {
        get
        {
            return _titleLableContent;
        }

        set
        {
            _titleLableContent = value;
            OnPropertyChanged("TitleLableContent");
        }
    }

    private bool _isIconVisible;
    public bool IsIconVisible
    {
        get
        {
            return _isIconVisible;
        }
        set
        {
            // Notifies only on a real change, whereas TitleLableContent notifies on every set.
            if (_isIconVisible != value)
            {
                _isIconVisible = value;
                OnPropertyChanged("IsIconVisible");
            }
        }
    }
    private bool _IsActionButtonVisible;
    public bool IsActionButtonVisible
    {
        get
        {
            return _IsActionButtonVisible;
        }
        set
        {
            if (_IsActionButtonVisible != value)
            {
                _IsActionButtonVisible = value;
                OnPropertyChanged("IsActionButtonVisible");
            }
        }
    }

    public TruckInventoryReview ObjTruckInventoryReviewList = new TruckInventoryReview();
    public ReviewInventoryViewModel()
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
        {
            IsIconVisible = false;
        }
        IsActionButtonVisible = false;
    }

    /// <summary>
    /// Both flags start hidden on every platform here, and the CollectionView is kept for
    /// BindProductReview to fill.
    /// </summary>
    public ReviewInventoryViewModel(CollectionView productReviewList)
    {
        IsIconVisible = false;
        IsActionButtonVisible = false;
        ProductReviewCollection = productReviewList;
    }
    /// <summary>
    /// Being async void, callers cannot await it or see its errors; failures are caught below and
    /// reported to App Center instead of being thrown.
    /// </summary>
    public async void BindProductReview()
    {
        try
        {
            IsBusy=true;
            List<TruckInventoryReview> TruckInventoryReviewCollection = null;
            // Offline data comes through the instance method on ObjTruckInventoryReviewList, and
            // online data through a static method.
            if (AppSetting.IsOffline)
            {
                TruckInventoryReviewCollection = await ObjTruckInventoryReviewList.GetOfflineProductInventoryTransactionDataList();
            }
            else
            {
                TruckInventoryReviewCollection = await TruckInventoryReview.GetProductInventoryTransactionDataList();
            }

            // A null or empty result leaves ItemsSource unchanged and pops the current page
            // instead.
            if (TruckInventoryReviewCollection != null && TruckInventoryReviewCollection.Count > 0)
            {
                ProductReviewCollection.ItemsSource = TruckInventoryReviewCollection;
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            IsBusy=false;
        }
        catch (Exception ex)
        {
            // IsBusy is cleared on both paths, so the busy state ends even when loading throws.
            IsBusy=false;
            Crashes.TrackError(ex);
        }
    }
}
