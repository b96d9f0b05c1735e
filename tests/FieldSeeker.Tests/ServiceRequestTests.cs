/*
 * Drives the app's service request page end to end against the ServiceRequest feature table: each
 * test opens the page from the dashboard, acts through the page's controls or its view model's
 * commands, then reads the table back to check STATUS, COMMENTS, dates, the NOTIFICATIONTIMESTAMP
 * JSON and attachments. Rows a test needs are added with Drive.Add and deleted again at its end,
 * and shared state it alters (the TZ variable, the status of open rows, the offline area's folder)
 * is restored in finally blocks. Queries use OBJECTID or a unique REQADDR1 so only the test's own
 * rows are read.
 */
using System.Text.Json;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Tests
{
    // Service requests: the bottom menu's list searched by address and reloaded, a request's distance from the crew; the open request accepted is assigned, then rectified with
    // a comment it is listed under Rectified with its status timestamp stored.
    [Collection("app")]
    public class ServiceRequestTests
    {
        public ServiceRequestTests(AppHost host) { }

        [Fact]
        public async Task AcceptingAndRectifyingARequestChangesItsStatus()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "ServiceRequest");
            var page = await Ui.Page<ServiceRequestPage>();
            var model = (ServiceRequestPageViewModel)page.BindingContext;
            var open = await Ui.WaitFor(() => model.FeatureAttributesOpenRequests?.FirstOrDefault(), "an open request");
            var bar = Drive.All<CustomSearchBar>(page).Single();
            var list = Drive.All<CollectionView>(page).Single(c => c.AutomationId == "listViewFeatures");
            bar.Text = "Elm St";
            // A search with no match leaves the list's ItemsSource null rather than empty, so the
            // wait checks for null.
            await Ui.WaitFor(() => list.ItemsSource == null, "no request on Elm St");
            bar.Text = "Main";
            // "Main" must narrow the list to exactly one entry, the open request picked above;
            // Single throws while more than one is shown, so the wait keeps polling until the
            // filter has applied.
            await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FeatureAttributesHelper>)?.Single().ObjcetID == open.ObjcetID, "the request on Main St");
            bar.Text = string.Empty;
            open.IsChecked = true;
            var table = await Common.GetWebMapTable(AppSetting.Layers.ServiceRequest) ?? await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, null);
            Feature row = null;
            // Status re-queries the row on each call and keeps it in row as a side effect, so the
            // asserts after a call read that fresh copy, not the one loaded before the command
            // ran.
            async Task<string> Status()
            {
                row = (await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "OBJECTID = " + open.ObjcetID })).Single();
                return row.GetAttributeValue("STATUS")?.ToString();
            }
            // Accepted on a phone west of UTC, the request stores the time it was accepted.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // TZ is read by .NET on Unix; ClearCachedData drops the cached local zone so
            // TimeZoneInfo.Local is taken again from the changed variable.
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                model.AcceptCommand.Execute(null);
                // The wait polls the table until the status leaves Open, so the accept has been
                // written before the zone is put back.
                await Ui.WaitUntil(async () => await Status() != "Open", "a new status");
            }
            finally
            {
                // Restoring TZ to its saved value, and clearing the cache again, keeps the New
                // York zone from leaking into later tests even if the wait fails.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
            Assert.Equal("Assigned", await Status());
            // DateTimeOffset subtraction compares instants, so a time stored as local wall clock
            // but labelled UTC would be off by the zone's 4 or 5 hours and fall outside the
            // two-minute window.
            Assert.InRange(((DateTimeOffset)row.GetAttributeValue("ACCEPTEDDATE") - DateTimeOffset.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromMinutes(2));

            var assigned = await Ui.WaitFor(() => model.FeatureAttributesAssignedRequests?.FirstOrDefault(r => r.ObjcetID == open.ObjcetID), "the request under Assigned");
            assigned.IsChecked = true;
            Drive.Press(page, "Rectify");
            Drive.All<CustomEntryField>(page).Single(e => e.AutomationId == "TxtComments").Text = "Drained the bird bath";
            Drive.Press(page, "btnCloseRequest");
            await Ui.WaitFor(() => model.FeatureAttributesRectifiedRequests?.FirstOrDefault(r => r.ObjcetID == open.ObjcetID), "the request under Rectified");
            Assert.Equal("FieldRectified", await Status());
            Assert.Equal("Drained the bird bath", row.GetAttributeValue("COMMENTS"));
            // NOTIFICATIONTIMESTAMP holds a JSON string; statusUpdateTimestamp above zero shows
            // the rectify step wrote a status time.
            var stamp = JsonSerializer.Deserialize<NotificationTimestamp>(row.GetAttributeValue("NOTIFICATIONTIMESTAMP").ToString());
            Assert.True(stamp.statusUpdateTimestamp > 0);
            await Drive.Answer("OK");

            // A request filed since the list was read, about 1 km north of the crew: the reload icon lists it, with its distance.
            var crew = new MapPoint(-81.379, 28.532, SpatialReferences.Wgs84);
            // 0.009 degrees of latitude from 28.532 to 28.541 is about 0.009 × 111.2 ≈ 1.0 km,
            // which the range check below expects.
            await Drive.WalkTo(crew, "the crew");
            var filed = await Drive.Add(table, new Dictionary<string, object> { ["REQADDR1"] = "7 Oak Ave", ["STATUS"] = "Open", ["ASSIGNEDTECH"] = "fieldtech", ["ZONE"] = "Zone 1" }, new MapPoint(-81.379, 28.541, SpatialReferences.Wgs84));
            // An open request of another zone is not the crew's: it stays off the list.
            var elsewhere = await Drive.Add(table, new Dictionary<string, object> { ["REQADDR1"] = "9 Pine Rd", ["STATUS"] = "Open", ["ZONE"] = "Zone 2" }, new MapPoint(-81.379, 28.541, SpatialReferences.Wgs84));
            Ui.Tap(page, "imgReloadRequests");
            // OBJECTID values are compared as strings, so a row id of a different numeric type
            // still matches the list entry.
            var listed = await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FeatureAttributesHelper>)?.FirstOrDefault(r => r.ObjcetID.ToString() == filed.GetAttributeValue("OBJECTID").ToString()), "the new request after the reload");
            // Distance is taken as miles when its text ends in " mi" and turned into km: 0.62 mi ×
            // 1.609344 ≈ 0.998 km, inside 0.97 to 1.03.
            Assert.InRange(listed.DistanceMiles.EndsWith(" mi") ? listed.Distance * 1.609344 : listed.Distance, 0.97, 1.03);
            // The Zone 2 row was added at the same point as the Zone 1 one, so its absence comes
            // from its zone, not its distance.
            Assert.DoesNotContain((IEnumerable<FeatureAttributesHelper>)list.ItemsSource, r => r.ObjcetID.ToString() == elsewhere.GetAttributeValue("OBJECTID").ToString());
            await Drive.Delete(table, new[] { filed, elsewhere });
        }

        // With no open request, the dashboard's Rejected tile still lists the rejected ones.
        [Fact]
        public async Task WithNoOpenRequestTheChosenStatusIsListed()
        {
            await PhoneHost.Main;
            // The dashboard is taken before the statuses change, so the tiles are read after the
            // table no longer has any open row.
            var table = await Drive.Table(AppSetting.Layers.ServiceRequest);
            // The open rows are kept so SetStatus can close them and the finally block can reopen
            // the same rows.
            var open = (await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "STATUS = 'Open'" })).ToList();
            async Task SetStatus(string status)
            {
                foreach (var row in open)
                {
                    row.SetAttributeValue("STATUS", status);
                    await table.UpdateFeatureAsync(row);
                }
                // ApplyEditsAsync sends the updated rows to the service after every row has been
                // updated locally.
                await table.ApplyEditsAsync();
            }
            var dashboard = await Drive.Dashboard();
            await SetStatus("Closed");
            var rejected = await Drive.Add(table, new Dictionary<string, object> { ["REQADDR1"] = "3 Bay Rd", ["STATUS"] = "Rejected", ["ASSIGNEDTECH"] = AppSetting.FieldTech, ["ZONE"] = "Zone 1" }, new MapPoint(-81.379, 28.541, SpatialReferences.Wgs84));
            try
            {
                var tiles = await Ui.WaitFor(() => (Drive.All<CollectionView>(dashboard).First().ItemsSource as IEnumerable<SRList>)?.ToList(), "the dashboard tiles");
                // The page's tap handler is invoked directly, with the Rejected tile as the tap's
                // parameter.
                await Ui.Call(dashboard, "SRItems_Tapped", null, new TappedEventArgs(tiles.Single(t => t.SRStatus == "Rejected")));
                var page = await Ui.Page<ServiceRequestPage>();
                var list = Drive.All<CollectionView>(page).Single(c => c.AutomationId == "listViewFeatures");
                await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FeatureAttributesHelper>)?.FirstOrDefault(r => r.ObjcetID.ToString() == rejected.GetAttributeValue("OBJECTID").ToString()), "the rejected request");
            }
            finally
            {
                await Drive.Delete(table, new[] { rejected });
                // Deleting the added row first and reopening the closed rows last returns the
                // table to the state it had before the test.
                await SetStatus("Open");
            }
        }

        // Offline, open requests accepted or rejected from the list keep the assignee time they had and get a new status time; the
        // rejected one is stored as rejected. Then the rejected one re-assigned to the same technician and rectified keeps its
        // assignee time and gets a new status time each step, and the accepted one un-assigned gets both times anew.
        [Fact]
        public async Task OfflineAnAcceptedOrRejectedRequestKeepsItsStoredNotificationTime()
        {
            await PhoneHost.Main;
            // Six hex characters of a new GUID make the REQADDR1 values unique to this run, so the
            // local-copy queries match only these rows.
            var token = Guid.NewGuid().ToString("N")[..6];
            var dashboard = await Drive.Dashboard();
            var table = await Drive.Table(AppSetting.Layers.ServiceRequest);
            var filed = new List<Feature>();
            foreach (var action in new[] { "Reject", "Accept" })
            {
                // Both rows start with statusUpdateTimestamp 1 and assigneeUpdateTimestamp 2; a
                // value above 2 later means a time was written anew, exactly 2 means it was kept.
                filed.Add(await Drive.Add(table, new Dictionary<string, object> { ["REQADDR1"] = action + " " + token, ["STATUS"] = "Open", ["ASSIGNEDTECH"] = AppSetting.FieldTech, ["ZONE"] = "Zone 1",
                    ["NOTIFICATIONTIMESTAMP"] = "{\"statusUpdateTimestamp\":1,\"assigneeUpdateTimestamp\":2}" }, new MapPoint(-81.379, 28.541, SpatialReferences.Wgs84)));
            }
            try
            {
                var (map, mapView) = await MapToolTests.OfflineZone1Map(dashboard);
                Drive.Tap(map, v => v.ClassId == "Home");
                Ui.Tap(await Ui.Page<DashboardView>(), "ServiceRequest");
                var page = await Ui.Page<ServiceRequestPage>();
                var model = (ServiceRequestPageViewModel)page.BindingContext;
                // Checks read the Zone 1 geodatabase table, the offline copy the page edits,
                // rather than the service table.
                var local = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, "Zone 1");
                foreach (var action in new[] { "Reject", "Accept" })
                {
                    (await Ui.WaitFor(() => model.FeatureAttributesOpenRequests?.FirstOrDefault(r => r.FeatureAttributeDictionary["REQADDR1"]?.ToString() == action + " " + token), action + " offline")).IsChecked = true;
                    (action == "Reject" ? model.RejectCommand : model.AcceptCommand).Execute(null);
                    if (action == "Reject")
                    {
                        // A rejection asks for a reason; "Workload" is the one given and is
                        // expected back in REJECTEDREASON.
                        await Drive.Answer("Workload");
                    }
                    Feature row = null;
                    // The row is captured inside the polled lambda, so after the wait it holds the
                    // copy whose status has left Open.
                    await Ui.WaitUntil(async () => (row = (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "REQADDR1 = '" + action + " " + token + "'" })).Single()).GetAttributeValue("STATUS")?.ToString() != "Open", action + " in the area's copy");
                    var stamp = JsonSerializer.Deserialize<NotificationTimestamp>(row.GetAttributeValue("NOTIFICATIONTIMESTAMP").ToString());
                    Assert.Equal((true, 2L), (stamp.statusUpdateTimestamp > 2, stamp.assigneeUpdateTimestamp));
                    // A rejection is stored as such, with its reason.
                    Assert.Equal(action == "Reject" ? ("Rejected", "Workload") : ("Assigned", null), (row.GetAttributeValue("STATUS")?.ToString(), row.GetAttributeValue("REJECTEDREASON")?.ToString()));
                    await Drive.Answer("OK");
                }
                // Each tuple gives the action, which seeded row it acts on, and the status it must
                // end with; Reassign and Rectify both act on the row rejected earlier.
                foreach (var (action, filedAs, status) in new[] { ("Reassign", "Reject", "Assigned"), ("Unassign", "Accept", "Open"), ("Rectify", "Reject", "FieldRectified") })
                {
                    (await Ui.WaitFor(() => model.IsBusy ? null : (action == "Reassign" ? model.FeatureAttributesRejectedRequests : model.FeatureAttributesAssignedRequests)?.FirstOrDefault(r => r.FeatureAttributeDictionary["REQADDR1"]?.ToString() == filedAs + " " + token), action + " offline")).IsChecked = true;
                    if (action == "Rectify")
                    {
                        Drive.Press(page, "Rectify");
                        Drive.All<CustomEntryField>(page).Single(e => e.AutomationId == "TxtComments").Text = "Drained the bird bath";
                        Drive.Press(page, "btnCloseRequest");
                    }
                    else
                    {
                        (action == "Reassign" ? model.ReassignCommand : model.UnassignCommand).Execute(null);
                    }
                    if (action == "Reassign")
                    {
                        // The reassignment is answered with the same technician, which is why the
                        // assignee time must stay 2.
                        await Drive.Answer(AppSetting.FieldTech);
                    }
                    Feature row = null;
                    await Ui.WaitUntil(async () => (row = (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "REQADDR1 = '" + filedAs + " " + token + "'" })).Single()).GetAttributeValue("STATUS")?.ToString() == status, action + " in the area's copy");
                    var stamp = JsonSerializer.Deserialize<NotificationTimestamp>(row.GetAttributeValue("NOTIFICATIONTIMESTAMP").ToString());
                    // Only Unassign must write a new assignee time; Reassign and Rectify must keep
                    // 2, and all three must write a new status time.
                    Assert.Equal((true, true), (stamp.statusUpdateTimestamp > 2, action == "Unassign" ? stamp.assigneeUpdateTimestamp > 2 : stamp.assigneeUpdateTimestamp == 2));
                    await Drive.Answer("OK");
                }
            }
            finally
            {
                await Drive.Delete(table, filed);
                // Removes the offline area's folder, if one was made, along with the seeded rows.
                if (Directory.Exists(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"))) Directory.Delete(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"), true);
            }
        }

        // On an accepted request with a photo, a PDF added in the gallery is stored by Done; deleted there afterwards, the next
        // Done removes it and keeps the photo.
        [Fact]
        public async Task AnAttachmentDeletedAfterItWasSavedIsRemoved()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "ServiceRequest");
            var page = await Ui.Page<ServiceRequestPage>();
            var model = (ServiceRequestPageViewModel)page.BindingContext;
            await Ui.WaitFor(() => model.FeatureAttributesOpenRequests, "the open requests");
            var table = await Drive.Table(AppSetting.Layers.ServiceRequest);
            var filed = (ArcGISFeature)await Drive.Add(table, new Dictionary<string, object> { ["REQADDR1"] = "5 Elm St", ["STATUS"] = "Open", ["ASSIGNEDTECH"] = "fieldtech", ["ZONE"] = "Zone 1" }, new MapPoint(-81.379, 28.541, SpatialReferences.Wgs84));
            // The request has one attachment before it is listed, so the accepted page's counter
            // starts at 1.
            await filed.AddAttachmentAsync("photo.png", "image/png", new byte[] { 1, 2, 3 });
            var id = filed.GetAttributeValue("OBJECTID").ToString();
            Ui.Tap(page, "imgReloadRequests");
            var row = await Ui.WaitFor(() => model.FeatureAttributesOpenRequests?.FirstOrDefault(r => r.ObjcetID.ToString() == id), "the new request");
            await Ui.Call(page, "ListView_ItemSelected", null, new TappedEventArgs(row));
            Drive.Press(await Ui.Page<PendingServiceRequests>(), "AcceptButton");
            var accepted = await Ui.Page<AcceptedService>();
            await Ui.WaitFor(() => Ui.Field<Label>(accepted, "CountBtn").Text == "1", "the photo counted");
            // Gallery opens the gallery through the frame showing add_attach.png, waits for a page
            // titled "Image Gallery" on top, then waits until it shows the given number of files.
            async Task<ContentPage> Gallery(int files)
            {
                Drive.Tap(accepted, v => ((v as Frame)?.Content as Image)?.Source is FileImageSource { File: "add_attach.png" });
                var gallery = await Ui.WaitFor(() => Ui.Top is ContentPage { Title: "Image Gallery" } top ? top : null, "the gallery");
                await Ui.WaitFor(() => Drive.All<ImageButton>(gallery).Count() == files, files + " files in the gallery");
                return gallery;
            }
            // Stored lists the names of the attachments the service table holds for the request,
            // read fresh on each call.
            async Task<IEnumerable<string>> Stored() => (await ((ArcGISFeature)(await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "OBJECTID = " + id })).Single()).GetAttachmentsAsync()).Select(a => a.Name);
            var pdf = Path.Combine(Path.GetTempPath(), "fieldseeker-report.pdf");
            File.WriteAllBytes(pdf, new byte[] { 37, 80, 68, 70 });
            // The picked file and the "Add PDF" answer are queued before the gallery needs them;
            // the queues are locked because the app side reads them too.
            lock (PhoneHost.PickedFiles) PhoneHost.PickedFiles.Enqueue(pdf);
            var gallery = await Gallery(1);
            lock (PhoneHost.Answers) PhoneHost.Answers.Enqueue("Add PDF");
            Drive.Press(gallery, "Add");
            await Ui.WaitFor(() => Drive.All<ImageButton>(gallery).Count() == 2, "the PDF in the gallery");
            Drive.Press(gallery, "Done");
            // Done must both store the PDF, making two attachments, and return to the accepted
            // page.
            await Ui.WaitUntil(async () => (await Stored()).Count() == 2 && Ui.Top == accepted, "the PDF stored");
            gallery = await Gallery(2);
            // The PDF is picked by the ClassId ending ".PDF"; clicking it removes it from the
            // gallery before the second Done.
            Drive.All<ImageButton>(gallery).Single(b => b.ClassId.EndsWith(".PDF")).SendClicked();
            Drive.Press(gallery, "Done");
            // The wait passes only when the stored names are exactly photo.png, so the PDF is gone
            // and the photo kept.
            await Ui.WaitUntil(async () => (await Stored()).SequenceEqual(new[] { "photo.png" }), "only the photo kept");
            await Drive.Delete(table, new[] { filed });
        }
    }
}
