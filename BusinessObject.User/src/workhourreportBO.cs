/*
 * Carries work-hour report fields as settable properties, without logic.
 */
namespace BusinessObject.User
{
    public class workhourreportBO
    {
        public int mode { get; set; }
        public string district { get; set; }
        public long PEId { get; set; }
        public string Name { get; set; }
        public string Baseloc { get; set; }
        /// <summary>
        /// Both dates stay unparsed strings, so their format goes unchecked.
        /// </summary>
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string vehicle { get; set; }
    }
}
