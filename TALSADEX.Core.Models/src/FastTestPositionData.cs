/*
 * Describes one test station position: station id, common name, host name and IP address, status,
 * type and problem type, factory and program, the current user id, a comment, and how many units
 * each test covers.
 */
namespace TALSADEX.Core.Models
{
    public class FastTestPositionData
    {
        public string Comment { get; set; }
        public string CommonName { get; set; }
        public string Factory { get; set; }
        public string HostName { get; set; }
        public string IpAddress { get; set; }
        public string ProblemType { get; set; }
        public string Program { get; set; }
        public string StationId { get; set; }
        public string StationStatus { get; set; }
        public string StationType { get; set; }
        public int UnitsPerTest { get; set; }
        public string UserId { get; set; }
    }
}
