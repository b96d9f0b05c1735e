using FieldSeeker.Helpers;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Field configuration of the service request forms, per status; empty until configured.
        /// </summary>
        public ServiceRequestFieldInfo _FieldInfoJson { get; set; } = new ServiceRequestFieldInfo();

        /// <summary>
        /// Rebinds the loaded requests for the crew (true) or the signed-in technician only.
        /// </summary>
        public Task BindDataBasedOnCrewUser(bool showCrew)
        {
            isAllShowRequest = showCrew;
            return BindData(ObjServiceRequestDataList, showCrew);
        }

        /// <summary>
        /// Loads the request given by SRNUMBER and binds it.
        /// </summary>
        public async Task SRNumberBasedSearchFeatureService()
        {
            ObjServiceRequestDataList = await GetServiceRequestAllDataList(MainMap, true, SRNUMBER, false);
            await BindData(ObjServiceRequestDataList);
        }
    }

    public class ServiceRequestFieldInfo
    {
        public List<ServiceRequestFieldItem> accepted { get; set; } = new List<ServiceRequestFieldItem>();
    }

    public class ServiceRequestFieldItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
    }
}
