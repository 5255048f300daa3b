/*
 * Carries five settable values with no validation; unset strings stay null, numbers zero.
 */
namespace BusinessObject.User
{
    public class DashboardBO
    {

        public int mode { get; set; }
        public string distName { get; set; }
        public string username { get; set; }
        public string accesskey { get; set; }
        public int distId { get; set; }
    }
}
