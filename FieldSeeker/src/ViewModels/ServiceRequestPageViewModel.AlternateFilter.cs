/*
 * Applies and removes a single-value filter over the service request records, in both the list and
 * the map's ServiceReq layer selection. FilterSRRecords is the entry point and acts as a toggle.
 * Choosing the option already in force clears the filter. Any other option runs FilterData, passes
 * SrFilteredList to applyfilterAction and closes the sheet. FilterData picks the record field by
 * SelectedCategory and pushes the matching records to the map selection. Both removal paths clear
 * the map selection, reset currFilterOption and the applied flag, and reload the list through
 * GetSRList.
 */
using FieldSeeker.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        //======================================================================
        // Filter SR Records
        //======================================================================
        async void FilterSRRecords(string filterOption)
        {
            try
            {
                // When no option is current, the incoming one is adopted, so the toggle check
                // below compares it against itself.
                if (currFilterOption == null)
                {
                    currFilterOption = filterOption;
                }
                // Picking the option already in force turns the filter off rather than reapplying
                // it.
                if (_isFilterApplied && currFilterOption == filterOption)
                {
                    EsriConfigOperations op = new EsriConfigOperations();
                    await op.ClearSelectionAsync(MapLayerType.ServiceReq);
                    currFilterOption = null;
                    ShowMessage("Filters removed", 3000);
                    _isFilterApplied = false;
                    GetSRList();
                }
                else
                {
                    _isFilterApplied = true;
                    IsRefreshing = true;
                    await FilterData(filterOption);
                    applyfilterAction(SrFilteredList);
                    await CloseSheet();
                }
                // Exceptions, including parse failures inside FilterData, are caught below, where
                // the only action is to stop the refresh indicator.
                IsRefreshing = false;
            }
            catch 
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Holds the result of the last FilterData run, so a SelectedCategory matching no case
        /// leaves the previous result to be sent to the map again.
        /// </summary>
        ObservableCollection<FeatureAttributesHelper> filteredSrList = new ObservableCollection<FeatureAttributesHelper>();
        //======================================================================
        // Filter FilterData
        //====================================================================== 
        async Task FilterData(string filterOption)
        {
            currFilterOption = filterOption;
            _isFilterApplied = true;
            _SRSListCopy = SRMapServiceCopy;                    
            switch (SelectedCategory)
            {
                case "Area":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.ZONE == filterOption));
                    break;
                case "Priority":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.Priority == filterOption));
                    break;
                case "Status":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.NEXTACTION == filterOption));
                    break;
                case "ReqTarget":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.ReqTarget == filterOption));
                    break;
                case "DateCreated":
                    // Only calendar dates are compared, so a record stamped at any time of that
                    // day matches; null dates are skipped, and an unparseable string throws.
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.RecDateTime != null && DateTime.Parse(x.RecDateTime).Date == DateTime.Parse(filterOption).Date));
                    break;
                case "DateDue":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.DUEDATE != null && DateTime.Parse(x.DUEDATE).Date == DateTime.Parse(filterOption).Date));
                    break;
                case "Technician":
                    filteredSrList = new ObservableCollection<FeatureAttributesHelper>(_SRSListCopy.Where(x => x.AssignedTech == filterOption));                    
                    break;
            }
            EsriConfigOperations _EsriConfigOperations = new EsriConfigOperations();
            await _EsriConfigOperations.FilterMapSelectionAsync(MapLayerType.ServiceReq, filteredSrList);
        }

        //======================================================================
        // Remove applied filter
        //======================================================================
        async Task RemoveFilter()
        {            
            // Runs only while the filterOption list field is non-null, and resets it to an empty
            // list rather than null, so later calls still pass this check.
            if (filterOption != null)
            {
                _isFilterApplied = false;
                filterOption = new List<string>();
                EsriConfigOperations op = new EsriConfigOperations();
                await op.ClearSelectionAsync(MapLayerType.ServiceReq);
                currFilterOption = null;
                FilterTitle.Clear();                
                ShowMessage("Filters removed", 3000);
                _isFilterApplied = false;
                GetSRList();
            }
        }

    }
}
