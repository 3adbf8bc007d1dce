// Stand-in for DevExpress's ASPxLabel, ASPxButton, ASPxDateEdit and ASPxDropDownEdit (not served by any
// registry here): plain ASP.NET controls doing the same work with plain HTML.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>Stand-in: a label rendered in a span.</summary>
    public class ASPxLabel : Label
    {
    }

    /// <summary>Stand-in: a submit button that raises Click when it posted the form.</summary>
    public class ASPxButton : Button
    {
    }

    /// <summary>Stand-in: an input of type date; the posted value becomes Date, and a change raises DateChanged.</summary>
    public class ASPxDateEdit : TextBox
    {
        public ASPxDateEdit()
        {
            TextMode = TextBoxMode.Date;
        }

        public DateTime Date
        {
            get
            {
                DateTime date;
                DateTime.TryParseExact(Text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                return date;
            }
            set { Text = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        }

        public event EventHandler DateChanged
        {
            add { TextChanged += value; }
            remove { TextChanged -= value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Mono's TextBox writes neither the type nor the value of a date input.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>Stand-in: renders the controls of its template, created on Init so that FindControl finds them.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxDropDownEdit : WebControl, INamingContainer
    {
        public ASPxDropDownEdit() : base(HtmlTextWriterTag.Div)
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(ASPxDropDownEdit))]
        public ITemplate DropDownWindowTemplate { get; set; }

        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            if (DropDownWindowTemplate != null)
            {
                DropDownWindowTemplate.InstantiateIn(this);
            }
        }
    }
}
