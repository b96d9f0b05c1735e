/*
 * Holds two periodic checks for the webmap page: one inserts a location-tracking record only while
 * ActivityStromDrainInformationList is null or empty, and the other refreshes restricted-area
 * information only when this page is topmost and no restricted popup is showing.
 */
using System;
using System.Linq;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.Webmap
{
    public partial class WebmapView : ContentPage
	{
        private void OnLocationTrackingTick(object sender, EventArgs e)
        {
            if (ActivityStromDrainInformation.ActivityStromDrainInformationList == null || ActivityStromDrainInformation.ActivityStromDrainInformationList.Count <= 0)
            {
                InsertLocationTracking();
            }
        }

        private bool RefreshRestrictedAreaInfo()
        {
            try
            {
                // The null-conditional chain treats an empty or null navigation stack as not being
                // on top.
                if (Navigation.NavigationStack?.LastOrDefault()?.GetType() == typeof(WebmapView))
                {
                    if (!isRestrictedPopUpVisible)
                    {
                        GetRestrictedAreaInfo();
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                // Any exception is reported to Crashes, and the method returns false instead of
                // true.
                return false;
            }
            return true;
        }
	}
}
