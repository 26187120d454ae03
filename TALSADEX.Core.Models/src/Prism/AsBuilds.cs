/*
 * Groups a list of as-built items under one part number, serial number and order number.
 */
using System.Collections.Generic;

namespace TALSADEX.Core.Models.Prism
{
    public class AsBuilds
    {
        public string PartNumber { get; set; }
        public string SerialNumber { get; set; }
        public string OrderNumber { get; set; }
        public List<AsBuildsItem> AsBuildsItems { get; set; }
    }
}
