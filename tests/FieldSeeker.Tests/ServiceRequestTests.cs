using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // J15 service requests: the open request accepted from the bottom menu's list is no longer open in the service table.
    [Collection("app")]
    public class ServiceRequestTests
    {
        public ServiceRequestTests(AppHost host) { }

        [Fact]
        public async Task AcceptingAnOpenRequestChangesItsStatus()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "ServiceRequest");
            var page = await Ui.Page<ServiceRequestPage>();
            var model = (ServiceRequestPageViewModel)page.BindingContext;
            var open = await Ui.WaitFor(() => model.FeatureAttributesOpenRequests?.FirstOrDefault(), "an open request");
            open.IsChecked = true;
            model.AcceptCommand.Execute(null);
            var table = await Common.GetWebMapTable(AppSetting.Layers.ServiceRequest) ?? await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, null);
            string status = null;
            await Ui.WaitUntil(async () =>
            {
                var row = (await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "OBJECTID = " + open.ObjcetID })).Single();
                status = row.GetAttributeValue("STATUS")?.ToString();
                return status != "Open";
            }, "a new status");
            Assert.Equal("Assigned", status);
        }
    }
}
