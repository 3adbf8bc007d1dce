// Stand-in for DevExpress's XtraReport, ASPxWebDocumentViewer and ReportViewer (not served by any registry
// here): a report holds its data source and named values, and the viewer shows them as plain HTML.
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public object DataSource { get; set; }

        /// <summary>The report's named values, shown in the order they were set.</summary>
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
    }
}

namespace DevExpress.XtraReports.Web
{
    public class ASPxWebDocumentViewer : WebControl
    {
        private XtraReport report;

        public void OpenReport(XtraReport report)
        {
            this.report = report;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (report == null)
            {
                return;
            }
            writer.Write("<dl class=\"report-values\">");
            foreach (KeyValuePair<string, string> value in report.Parameters)
            {
                writer.Write("<dt>{0}</dt><dd>{1}</dd>", HttpUtility.HtmlEncode(value.Key), HttpUtility.HtmlEncode(value.Value));
            }
            writer.Write("</dl><table class=\"report-rows\"><tr>");
            DataTable rows = (DataTable)report.DataSource;
            foreach (DataColumn column in rows.Columns)
            {
                writer.Write("<th>{0}</th>", HttpUtility.HtmlEncode(column.ColumnName));
            }
            writer.Write("</tr>");
            foreach (DataRow row in rows.Rows)
            {
                writer.Write("<tr>");
                foreach (object cell in row.ItemArray)
                {
                    writer.Write("<td>{0}</td>", HttpUtility.HtmlEncode(cell));
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }
    }

    public class ReportViewer : Control
    {
        public XtraReport Report { get; set; }
    }
}
