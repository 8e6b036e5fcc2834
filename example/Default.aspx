<%-- Stands in for SharePoint's web part page, which can't run here: it holds one PelnoTro as SharePoint
     stores it, connects a filter field to it, renders it in a zone and, with ?edit=1, shows the tool pane. --%>
<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<%@ Register TagPrefix="mf" Namespace="MeldeFen" Assembly="MeldeFen" %>
<script runat="server">
    // Stands in for a SharePoint filter web part: its field is the 'filter' query-string parameter,
    // handed on as a number when it reads as one, as a list's Number column is.
    class FilterField : IWebPartField
    {
        public System.ComponentModel.PropertyDescriptor Schema { get { return null; } }
        public void GetFieldValue(FieldCallback callback)
        {
            string value = HttpContext.Current.Request.QueryString["filter"];
            long number;
            callback(long.TryParse(value, out number) ? (object)number : value);
        }
    }

    bool Edit { get { return Request.QueryString["edit"] == "1"; } }
    EditorPartCollection Editors;

    PropertyInfo[] Browsable()
    {
        return Array.FindAll(Part.GetType().GetProperties(), p => p.Name == "Title" || p.IsDefined(typeof(WebBrowsableAttribute), true));
    }

    // Runs before the part's OnLoad: the tool pane's post, then the connection.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Edit) Editors = Part.CreateEditorParts();
        if (Edit && Request.HttpMethod == "POST")
        {
            foreach (var p in Browsable())
                if (Request.Form[p.Name] != null) p.SetValue(Part, Convert.ChangeType(Request.Form[p.Name], p.PropertyType));
            foreach (EditorPart editor in Editors) editor.ApplyChanges();
        }
        if (Request.QueryString["filter"] != null) Part.SetConnectionInterface(new FilterField());
    }

    // What a zone does: a frame with the title, around the part's own contents.
    static string Zone(string title, WebControl part)
    {
        var html = new System.IO.StringWriter();
        typeof(WebControl).GetMethod("RenderContents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(part, new object[] { new HtmlTextWriter(html) });
        return "<div class='ms-webpart-chrome'><h2>" + HttpUtility.HtmlEncode(title) + "</h2>" + html + "</div>";
    }

    string ToolPane()
    {
        var html = "<form method='post'>";
        foreach (var p in Browsable())
        {
            var name = p.GetCustomAttribute<WebDisplayNameAttribute>();
            var description = p.GetCustomAttribute<WebDescriptionAttribute>();
            html += "<p><label title='" + HttpUtility.HtmlAttributeEncode(description == null ? "" : description.Description) + "'>"
                + HttpUtility.HtmlEncode(name == null ? p.Name : name.DisplayName) + " <input name='" + p.Name
                + "' value='" + HttpUtility.HtmlAttributeEncode(Convert.ToString(p.GetValue(Part))) + "'></label></p>";
        }
        html += "<button>OK</button></form>";
        foreach (EditorPart editor in Editors) html += Zone(editor.Title, editor);
        return html;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Web part page</title></head>
<body>
    <mf:PelnoTro ID="Part" runat="server" Visible="false" Title="Facebook" Timeline="mssharepoint" TimelineHeight="500" TimelineWidth="360" Culture="en-US" Options="" />
    <div class="ms-webpart-zone"><%= Zone(Part.Title, Part) %></div>
    <% if (Edit) { %><div class="ms-toolpane"><%= ToolPane() %></div><% } %>
</body>
</html>
