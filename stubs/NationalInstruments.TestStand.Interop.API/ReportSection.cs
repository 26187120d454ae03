// Stand-in for the TestStand engine's interop: a report section (header, body, footer and
// subsections), as the report generators fill it; GetAllText gives the report's text.
using System.Collections.Generic;
using System.Text;

namespace NationalInstruments.TestStand.Interop.API
{
    public interface ReportSection
    {
        ReportSections ReportSubsections { get; }
        string GetAllText();
    }

    public interface ReportSections
    {
        ReportSection Insert(int index = -1, string header = "", string body = "", string footer = "");
    }

    public class HostReportSection : ReportSection, ReportSections
    {
        readonly List<ReportSection> subsections = new List<ReportSection>();

        public HostReportSection(string header = "", string body = "", string footer = "")
        {
            Header = header;
            Body = body;
            Footer = footer;
        }

        public string Header { get; set; }
        public string Body { get; set; }
        public string Footer { get; set; }
        public ReportSections ReportSubsections => this;

        /// <summary>Adds a subsection at index, or at the end for -1.</summary>
        public ReportSection Insert(int index = -1, string header = "", string body = "", string footer = "")
        {
            var section = new HostReportSection(header, body, footer);
            subsections.Insert(index < 0 || index > subsections.Count ? subsections.Count : index, section);
            return section;
        }

        /// <summary>Header, body, the subsections' text and footer.</summary>
        public string GetAllText()
        {
            var text = new StringBuilder(Header).Append(Body);
            foreach (var section in subsections) text.Append(section.GetAllText());
            return text.Append(Footer).ToString();
        }
    }
}
