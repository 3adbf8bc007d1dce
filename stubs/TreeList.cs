// Stand-in for DevExpress's ASPxTreeList (not served by any registry here): builds its nodes from the bound
// rows, renders them as a nested list of check boxes and returns the ticked ones after a postback.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxTreeList
{
    public class TreeListNode
    {
        public string Key { get; set; }
        public string ParentKey { get; set; }
        public string Text { get; set; }
    }

    public class ASPxTreeList : WebControl
    {
        private List<TreeListNode> nodes = new List<TreeListNode>();

        public object DataSource { get; set; }
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public string TextFieldName { get; set; }

        public override void DataBind()
        {
            nodes = ((DataTable)DataSource).Rows.Cast<DataRow>().Select(row => new TreeListNode
            {
                Key = row[KeyFieldName].ToString(),
                ParentKey = row[ParentFieldName].ToString(),
                Text = row[TextFieldName].ToString()
            }).ToList();
        }

        /// <summary>
        /// Only sets a flag that RenderLevel reads to drop the hidden attribute from child lists,
        /// unlike DevExpress's ExpandAll, which expands every node in the tree list's own state.
        /// </summary>
        public void ExpandAll()
        {
            ViewState["expanded"] = true;
        }

        /// <summary>The nodes whose check boxes were ticked in the posted form.</summary>
        public List<TreeListNode> GetSelectedNodes()
        {
            // Here the selection is only the check boxes posted with this request, matched against
            // the nodes bound in this request.
            string[] ticked = Page.IsPostBack ? Page.Request.Form.GetValues(UniqueID) : null;
            return nodes.Where(node => ticked != null && ticked.Contains(node.Key)).ToList();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<TreeListNode> selected = GetSelectedNodes();
            RenderLevel(writer, nodes.Where(node => !nodes.Any(parent => parent.Key == node.ParentKey)), selected, true);
        }

        private void RenderLevel(HtmlTextWriter writer, IEnumerable<TreeListNode> level, List<TreeListNode> selected, bool shown)
        {
            if (!level.Any())
            {
                return;
            }
            writer.Write(shown ? "<ul>" : "<ul hidden>");
            foreach (TreeListNode node in level)
            {
                writer.Write("<li><label><input type=\"checkbox\" name=\"{0}\" value=\"{1}\"{2}{3} /> {4}</label>",
                    UniqueID, Encode(node.Key), selected.Contains(node) ? " checked" : "", Enabled ? "" : " disabled", Encode(node.Text));
                RenderLevel(writer, nodes.Where(child => child.ParentKey == node.Key), selected, ViewState["expanded"] != null);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }

        private static string Encode(string text)
        {
            return System.Web.HttpUtility.HtmlAttributeEncode(text);
        }
    }
}
