/*
 * Drives the web pages over HTTP through Site after resetting the seed rows. It covers sign-in and
 * its redirect, the dashboards and their district-filter postbacks, the JSON page methods, the
 * report lists, and the work-hours report with its date limit and its excel and pdf exports. Most
 * tests start from Site.SignedIn, so the session cookie from the login postback carries through
 * every later request. Each PostBack depends on the Html of the previous response.
 */
using System.Net;
using Xunit;

namespace JalmeRia.Tests
{
    /// <summary>
    /// The pages over HTTP against the started site, on the rows Db inserts.
    /// </summary>
    public class PageTests
    {
        public PageTests()
        {
            Db.Reset();
        }

        [Fact]
        public void SignInOpensDashboardWithSession()
        {
            var site = Site.SignedIn();
            // Redirects are not followed, so the 302 status and its Location header are visible
            // directly.
            Assert.Equal(HttpStatusCode.Found, site.Response.StatusCode);
            Assert.Equal("/DashboardNew.aspx", site.Response.Headers.Location.OriginalString);

            string html = site.Get("DashboardNew.aspx");
            Assert.Contains("<td>MH-03</td><td>Nashik</td>", html);
            // The seed's EMSO flags 1, 0, 1 and pilot flags 0, 1, 1 give two active EMSO units and
            // one inactive pilot unit.
            Assert.Contains("EMSO GPS Active 2", html);
            Assert.Contains("Pilot GPS InActive 1", html);
            // 30 is the tester account's displayInterval.
            Assert.Contains("value=\"30\"", html);
            Assert.Contains("{ vehicleName: \"MH-01\", latitude: \"18.52\", longitude: \"73.85\", color: \"red\"", html);
            Assert.Contains("GroupMap()", html);
        }

        [Fact]
        public void WrongOrEmptySignInStaysWithMessage()
        {
            var site = new Site();
            site.Get("Login.aspx");
            site.PostBack(("txtUsername", "tester"), ("txtPassword", "wrong"), ("btnLogin", "Sign in"));
            Assert.Equal(HttpStatusCode.OK, site.Response.StatusCode);
            Assert.Contains("Invalid username or password.", site.Html);
            // Empty fields must give the same message as a wrong password.
            site.PostBack(("txtUsername", ""), ("txtPassword", ""), ("btnLogin", "Sign in"));
            Assert.Contains("Invalid username or password.", site.Html);

            // This client never signed in, so a report page redirects to Login.
            site.Get("DataRecievedReport.aspx");
            Assert.Equal(HttpStatusCode.Found, site.Response.StatusCode);
            Assert.EndsWith("/Login.aspx", site.Response.Headers.Location.OriginalString);
        }

        [Fact]
        public void Dashboard1DistrictChangeFiltersGridCountsAndMarkers()
        {
            var site = Site.SignedIn();
            site.Get("Dashboard1.aspx");
            Assert.Contains("Total :3", site.Html);
            // Setting __EVENTTARGET to the drop-down acts like its auto-postback change. District
            // 1 holds one busy and one available vehicle, hence Total 2, Busy 1 and
            // UnderMaintenance 0.
            string html = site.PostBack(("__EVENTTARGET", "ddldistrict"), ("ddldistrict", "1"));
            Assert.Contains("<td>MH-01</td>", html);
            Assert.DoesNotContain("<td>MH-03</td>", html);
            Assert.Contains("Total 2", html);
            Assert.Contains("Busy 1", html);
            Assert.Contains("UnderMaintenance 0", html);
            Assert.Contains("vehicleName: \"MH-02\"", html);
            Assert.DoesNotContain("vehicleName: \"MH-03\"", html);
        }

        [Fact]
        public void PageMethodsAnswerMapDataAsJson()
        {
            var site = Site.SignedIn();
            string json = site.PageMethod("Dashboard1.aspx/VehicleGroupMapData", "{\"distId\":\"2\"}");
            // Page methods wrap their result in a "d" property; the seeded latitude 20.00 comes
            // back as "20".
            Assert.Equal("{\"d\":[{\"AmbNo\":\"MH-03\",\"AmbLng\":\"73.78\",\"AmbLat\":\"20\",\"AmbStatus\":\"Maintenance\"}]}", json);
            // District 1 with mode 4 lists only its two vehicles, while district 0 with mode 3
            // below includes the district-2 vehicle.
            json = site.PageMethod("DashboardNew.aspx/APIsVehicleGroupMapData", "{\"username1\":\"tester\",\"accesskey1\":\"k\",\"mode\":4,\"district\":1}");
            Assert.Contains("\"vehicleName\":\"MH-01\"", json);
            Assert.Contains("\"vehicleName\":\"MH-02\"", json);
            Assert.DoesNotContain("MH-03", json);
            json = site.PageMethod("Dashboard1.aspx/APIsVehicleGroupMapData", "{\"username1\":\"tester\",\"accesskey1\":\"k\",\"mode\":3,\"district\":0}");
            Assert.Contains("\"vehicleName\":\"MH-03\"", json);

            // Without a signed-in session the methods answer no vehicles.
            var anonymous = new Site();
            foreach (var page in new[] { "Dashboard1.aspx", "DashboardNew.aspx" })
            {
                Assert.DoesNotContain("MH-03", anonymous.PageMethod(page + "/VehicleGroupMapData", "{\"distId\":\"2\"}"));
                Assert.DoesNotContain("MH-03", anonymous.PageMethod(page + "/APIsVehicleGroupMapData", "{\"username1\":\"x\",\"accesskey1\":\"k\",\"mode\":3,\"district\":0}"));
            }
        }

        [Fact]
        public void DataReceivedAndGeofenceAlertListTheirRows()
        {
            var site = Site.SignedIn();
            string html = site.Get("DataRecievedReport.aspx");
            Assert.Contains("<td>MH-02</td><td>Pune</td><td>Available</td>", html);
            Assert.Contains("location.href = location.pathname", html);
            html = site.Get("GeofenceAlert.aspx");
            Assert.Contains("<td>MH-02</td><td>Pune</td><td>Ravi</td><td>Hospital</td><td>Out</td>", html);
        }

        [Fact]
        public void WorkHoursDistrictChangeListsItsEmployeesAndVehicles()
        {
            var site = Site.SignedIn();
            site.Get("WorkHoursReport.aspx");
            // The first district fills both lists from its two employees and two vehicles, each
            // list after a prompt option.
            site.PostBack(("__EVENTTARGET", "ddldistrict"), ("ddldistrict", "Pune"));
            Assert.Equal(new[] { "Select Employee", "Asha", "Ravi" }, site.Options("ddlEmployee"));
            Assert.Equal(new[] { "Select Vehicle", "MH-01", "MH-02" }, site.Options("ddlVehicle"));
            // A district without employees must not keep the previous district's.
            Db.Run("INSERT INTO districts (PK_districtid, district_name) VALUES (3, 'Satara')");
            // A fresh Get restarts the page state before the two district changes.
            site.Get("WorkHoursReport.aspx");
            site.PostBack(("__EVENTTARGET", "ddldistrict"), ("ddldistrict", "Pune"));
            site.PostBack(("__EVENTTARGET", "ddldistrict"), ("ddldistrict", "Satara"));
            // Options is empty both when the list is not rendered and when it holds no options.
            Assert.Empty(site.Options("ddlEmployee"));
        }

        [Fact]
        public void WorkHoursGoReportsAndExports()
        {
            var site = Site.SignedIn();
            site.Get("WorkHoursReport.aspx");
            // A span of ten days already triggers the limit alert and no grid, while the four-day
            // span below produces the report.
            site.PostBack(("txtsdate", "2026-12-01"), ("ddlstime", "00:00"), ("txtedate", "2026-12-11"), ("ddletime", "00:00"), ("btnGo", "Go"));
            Assert.Contains("alert('Report Are Generated Maximum 10 Days!!');", site.Html);
            Assert.DoesNotContain("grvReport", site.Html);

            string report = site.PostBack(("txtsdate", "2026-12-01"), ("ddlstime", "00:00"), ("txtedate", "2026-12-05"), ("ddletime", "00:00"), ("btnGo", "Go"));
            Assert.Contains("<td>Asha</td><td>Pune</td><td>Base A</td><td>MH-01</td>", report);
            Assert.Contains("<td>Sunil</td>", report);

            // The .x and .y fields stand for a click on an image button; the export is
            // tab-separated and begins with a header row.
            string xls = site.PostBack(("imgxls.x", "5"), ("imgxls.y", "5"));
            Assert.StartsWith("Employee\tDistrict\tBaseLocation\tVehicle\tStartTime\tEndTime\tWorkHours\n", xls);
            Assert.Contains("Sunil\tNashik\tBase C\tMH-03\t", xls);

            // The export response replaced Html, so the report page is put back to give the pdf
            // postback its hidden fields.
            site.Html = report;
            var pdf = site.PostBack(("pdfbtn.x", "5"), ("pdfbtn.y", "5"));
            Assert.StartsWith("%PDF", pdf);
            Assert.Equal("application/octet-stream", site.Response.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public void WorkHoursExcelWithoutReportStaysOnPage()
        {
            var site = Site.SignedIn();
            site.Get("WorkHoursReport.aspx");
            site.PostBack(("imgxls.x", "5"), ("imgxls.y", "5"));
            Assert.Contains("Work Hours Report", site.Html);
            // A search with rows, then one without: the export must not send the earlier rows.
            site.PostBack(("txtsdate", "2026-12-01"), ("ddlstime", "00:00"), ("txtedate", "2026-12-05"), ("ddletime", "00:00"), ("btnGo", "Go"));
            // No seeded session falls in this range, so the grid is empty.
            site.PostBack(("txtsdate", "2025-01-01"), ("ddlstime", "00:00"), ("txtedate", "2025-01-02"), ("ddletime", "00:00"), ("btnGo", "Go"));
            site.PostBack(("imgxls.x", "5"), ("imgxls.y", "5"));
            // The export answers with the page again rather than with an error or a file.
            Assert.Equal(HttpStatusCode.OK, site.Response.StatusCode);
            Assert.Contains("Work Hours Report", site.Html);
        }
    }
}
