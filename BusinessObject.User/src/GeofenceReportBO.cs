/*
 * Carries geofence report fields as plain settable properties with no logic.
 */
namespace BusinessObject.User
{
    public class GeofenceReportBO
    {

        public int mode { get; set; }
        public string district { get; set; }
        public long EmpId { get; set; }
        public string Name { get; set; }
        public string Baseloc { get; set; }
        public string type { get; set; }
        public string Vehicle { get; set; }
        /// <summary>
        /// Dates stay raw strings; nothing here parses them or checks their format.
        /// </summary>
        public string startdate { get; set; }
        public string enddate { get; set; }
    }
}
