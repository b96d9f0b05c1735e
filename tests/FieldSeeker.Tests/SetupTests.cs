/*
 * Drives the app's setup screens: login, group and web map choice, zone and truck choice, and the
 * config rows read during sign-in. Each test checks what the screens save, either in files read
 * with Drive.Read or in AppSetting and AppPreFillData. The config test adds its own rows to the
 * FieldSeekerConfig table and deletes them in a finally block.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.GroupAndWebmap;
using FieldSeeker.Views.ZoneAndVehicle;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // Group and web map, technician, zone and vehicle, and the config rows read on the way.
    [Collection("app")]
    public class SetupTests
    {
        public SetupTests(AppHost host) { }

        [Fact]
        public async Task ChosenGroupAndWebMapAreOpenedAndSaved()
        {
            await PhoneHost.Main;
            Drive.Press(await Drive.Login(null), "Login");
            var page = await Drive.Page<GroupAndWebmapPage>();
            var pickers = Drive.All<CustomPicker>(page).ToList();
            await Drive.Pick(pickers[0], "FieldSeeker Crew");
            await Drive.Pick(pickers[1], "FieldSeeker");
            Drive.Press(page, "submitbtn");
            await Drive.Page<ZoneAndVehicleView>();
            // The saved WebMapId.txt starts with the chosen web map followed by ",Date:".
            Assert.StartsWith(Drive.SavedWebMap + ",Date:", Drive.Read("WebMapId.txt"));
        }

        [Fact]
        public async Task AssignedZoneAndTruckAreOfferedAndGoOpensTheDashboard()
        {
            await PhoneHost.Main;
            var zone = await Drive.SignIn();
            var pickers = Drive.All<CustomPicker>(zone).ToList();
            // The assigned zone and truck are preselected once loaded, so Drive.Until waits for
            // each picker's SelectedItem.
            Assert.Equal("Zone 1", await Drive.Until(() => pickers[0].SelectedItem));
            Assert.Equal("Truck 1", await Drive.Until(() => pickers[1].SelectedItem));
            // A tap opens the zone list and a second tap closes it again.
            var list = Drive.All<CollectionView>(pickers[0]).Single();
            Drive.Tap(pickers[0]);
            Assert.True(list.IsVisible);
            Drive.Tap(pickers[0]);
            Assert.False(list.IsVisible);
            Drive.Press(zone, "GoMapBtn");
            await Drive.Page<DashboardView>();
            Assert.Equal("Selected Tech:Field Tech|Selected Zone:Zone 1|Selected Vehichle:Truck 1", Drive.Read("VehichleAndZone.txt"));
            // Back from the dashboard, another zone is chosen and its area is the one the map opens on.
            await Drive.Nav.PopAsync();
            await Drive.Pick(pickers[0], "Zone 2");
            Drive.Press(zone, "GoMapBtn");
            await Drive.Page<DashboardView>();
            // MapAreaSelectedList holds a single area after the second Go, the newly chosen Zone
            // 2.
            Assert.Equal("Zone 2", Assert.Single(AppPreFillData.MapAreaSelectedList).AreaName);
        }

        [Fact]
        public async Task AnotherTruckThanTheAssignedOneAsksFirst()
        {
            await PhoneHost.Main;
            var zone = await Drive.SignIn();
            var pickers = Drive.All<CustomPicker>(zone).ToList();
            await Drive.Until(() => pickers[1].SelectedItem);
            await Drive.Pick(pickers[1], "Truck 2");
            Drive.Press(zone, "GoMapBtn");
            Assert.Contains("FieldSeeker shows truck \"Truck 1\" is assigned to you", await Drive.PopupText());
            await Drive.Answer("Cancel");
            // After Cancel the zone page stays current and no VehichleAndZone.txt has been
            // written.
            Assert.Same(zone, Drive.Nav.CurrentPage);
            Assert.Null(Drive.Read("VehichleAndZone.txt"));
        }

        [Fact]
        public async Task ConfigRowsFallBackToDefaultsAndSplitTheirLists()
        {
            await PhoneHost.Main;
            var config = await Drive.Table(AppSetting.Layers.FieldSeekerConfig);
            var added = new List<Feature>();
            foreach (var (name, value) in new[] { ("restrictedinterval", "0"), ("sdcustomretreat", "Dry:7|Wet:3:x"), ("addactivitylayer", "Bees|Pools") })
            {
                added.Add(await Drive.Add(config, new() { ["NAME"] = name, ["VALUE"] = value }));
            }
            try
            {
                // RestrictedInterval is preset to 1 and SDCustomretreat emptied, so the values
                // asserted below can only come from the sign-in reading the added rows.
                AppSetting.RestrictedInterval = 1;
                AppSetting.SDCustomretreat = new();
                await Drive.SignIn();
                await Drive.Until(() => AppSetting.SDCustomretreat.Count, 10);
                // A restrictedinterval of 0 falls back to 30.
                Assert.Equal(30, AppSetting.RestrictedInterval);
                // Entries split on "|" and then at the first ":", so "Wet:3:x" gives key Wet with
                // value "3:x".
                Assert.Equal(new Dictionary<string, string> { ["Dry"] = "7", ["Wet"] = "3:x" }, AppSetting.SDCustomretreat);
                Assert.Equal(new[] { "Bees", "Pools" }, LayersInformation.NonFieldseekerActivityList);
            }
            finally
            {
                await Drive.Delete(config, added);
            }
        }
    }
}
