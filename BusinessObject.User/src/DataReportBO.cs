/*
 * Carries a single 64-bit Mode value, which defaults to zero when unset.
 */
namespace BusinessObject.User
{
   public class DataReportBO
    {

        public long Mode { get; set; }
    }
}
