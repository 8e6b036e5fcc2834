using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace MeldeFen
{
    public class PelnoTro : System.Web.UI.WebControls.WebParts.WebPart
    {
        protected string _Timeline = "mssharepoint";
        protected int _TimelineHeight = 500;
        protected int _TimelineWidth = 360;
        protected string _Culture = "en-US";
        protected string _Options = "";
        
        [WebBrowsable(true),WebDescription("Enter the Facebook Timeline Title"),WebDisplayName("Facebook Timeline"),Personalizable(true)]	
        public string Timeline
        {
            get{return _Timeline;}
            set{_Timeline = value;}
        }
        
        [WebBrowsable(true),WebDescription("Enter the web part height in pixels (70px minimum"),WebDisplayName("Web Part Height (px)"),Personalizable(true)]	
        public int TimelineHeight
        {
            set
            {
                _TimelineHeight = value;
            }
            get
            {
                return _TimelineHeight;
            }
        }
        
        [WebBrowsable(true),WebDescription("Enter the web part width in pixels (between 180px and 500px"),WebDisplayName("Web Part Width (px)"),Personalizable(true)]	
        public int TimelineWidth
        {
            set
            {
                _TimelineWidth = value;
            }
            get
            {
                return _TimelineWidth;
            }
        }
        
        [WebBrowsable(true),WebDescription("Enter the desired system locale"),WebDisplayName("Culture"),Personalizable(true)]
        public string Culture
        {
            set
            {
                _Culture = value;
            }
            get
            {
                return _Culture;
            }
        }
        
        [WebBrowsable(true),WebDescription("Enter any additional optional web part options as needed"),WebDisplayName("Options"),Personalizable(true)]	
        public string Options
        {
            get{return _Options;}
            set{_Options = value;}
        }
        
        
        public override EditorPartCollection CreateEditorParts()
        {
            ArrayList editorArray = new ArrayList();
            MyEditor editor = new MyEditor();
            // Deriving the editor's ID from this part's ID keeps it unique when several parts
            // share a page.
            editor.ID = this.ID + "_editorPart";
            editorArray.Add(editor);
            return new EditorPartCollection(editorArray);
        }

        //Connections...
        private IWebPartField myProvider;
        private string myField = "";

        private void ReceiveField(object objField)
        {
            // Null and DBNull values leave myField unchanged, so the default empty string stays.
            if ((objField != null) && !(objField is System.DBNull ) )
            {
                myField = objField.ToString();
            }
        }

        [ConnectionConsumer("Field")]
        public void SetConnectionInterface(IWebPartField provider)
        {
            myProvider = provider;
            provider.GetFieldValue(new FieldCallback(ReceiveField));
        }
       
        //Code...
        private string dmp = "";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Rendering is switched off when the query string has AEdisabled=1 or the title ends
            // with "/disabled"; RenderContents repeats this check so both stages skip together.
            if ( (Page.Request.QueryString["AEdisabled"]=="1") ||  (this.Title.EndsWith("/disabled") ) ) { return; }
            dmp += "<li><b>OnLoad</b>";
            int ver = Microsoft.SharePoint.Administration.SPFarm.Local.BuildVersion.Major;
            String ua = (System.Web.HttpContext.Current.Request.UserAgent ?? "").ToLower();
            dmp += "<br>UA=" + HttpUtility.HtmlEncode(ua);
            // Edge mode is skipped for Chrome user agents or when Options contains "IE10=0".
            // AddAt(0) places the meta first in the head.
            if (!ua.Contains("chrome/") && !_Options.Contains("IE10=0"))
            { 
                dmp += "<br>setting Edge Mode..";
                HtmlMeta edgeModeMeta = new HtmlMeta();
                edgeModeMeta.HttpEquiv = "X-UA-Compatible";
                edgeModeMeta.Content = "IE=edge";
                Page.Header.Controls.AddAt(0, edgeModeMeta);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if ( (Page.Request.QueryString["AEdisabled"]=="1") || (this.Title.EndsWith("/disabled") ) ) { return; }

            //presets
            bool trace = false;
            string html = "";                       
            string TimelineWP = _Timeline;
            // Precedence for the page name: a connected provider's non-empty field beats the
            // "timeline" query string, which beats the configured Timeline.
            if (HttpContext.Current.Request.QueryString["timeline"] != null) { TimelineWP = System.Web.HttpContext.Current.Request.QueryString["timeline"]; }
            string FBappID = "YOUR_FACEBOOK_APP_ID";
            string css = "";
            string Header = "";
            
            //parse options
            string key, pval;
            int p;
            // Options are pipe-separated key=value pairs with case-insensitive keys. For example,
            // "css=p{}|trace=1" sets css to "p{}" and turns tracing on. Unknown keys are ignored,
            // and a repeated key keeps its last value.
            foreach (string s in _Options.Split('|'))
            {
                key = s;
                pval = "";
                p = key.IndexOf("=");
                // The separator is only taken when p > 0, so an entry without '=' or starting with
                // '=' stays whole as the key with an empty value. Only the first '=' splits, so
                // "header=a=b" gives the value "a=b".
                if (p > 0) { pval = key.Substring(p + 1); key = key.Substring(0, p); }
                switch (key.ToLower())
                {
                    case "header": Header = pval; break;
                    case "css": css = pval; break;
                    case "appid": FBappID = pval; break;
                    case "trace": trace = (pval == "1"); break;
                }
                dmp += "<li>Option " + HttpUtility.HtmlEncode(key) + "=" + HttpUtility.HtmlEncode(pval); 
            }
            //connect field
            bool connected = (myProvider != null);
            if (trace) { writer.Write("<br>Connected:" + connected); }
            try
            {
                if (connected && !string.IsNullOrEmpty(myField)) { TimelineWP = myField; }
            }
            catch (Exception ex)
            {
                writer.Write("Connection Error:" + ex.Message);
            }

            // The "not configured" message appears only without a provider. A connected part goes
            // on rendering even when no page name was received.
            if (string.IsNullOrEmpty(TimelineWP) && !connected) { writer.Write("Web Part not yet configured!"); return; }  
            
            if (!string.IsNullOrEmpty(css))
            {
                html += "<style>" + css + "</style>";
            }          
            // The culture uses an underscore in the SDK path, so "en-US" becomes "en_US".
            html += @"
                    <div id='fb-root'></div>
                    <script>(function(d, s, id) {
                      var js, fjs = d.getElementsByTagName(s)[0];
                      if (d.getElementById(id)) return;
                      js = d.createElement(s); js.id = id;
                      js.src = '//connect.facebook.net/" + _Culture.Replace("-","_") + "/sdk.js#xfbml=1&version=v2.4&appId=" + FBappID + "';";
            html += @"fjs.parentNode.insertBefore(js, fjs);
                    }(document, 'script', 'facebook-jssdk'));
                    </script>";

            //write header                                                
            if (!string.IsNullOrEmpty(Header)) { html += Header; }
            
            html +=  "<div class='fb-page' data-href='https://www.facebook.com/";
            html += HttpUtility.HtmlAttributeEncode(TimelineWP) + "/timeline/' data-small-header='true' data-adapt-container-width='true' data-hide-cover='true' data-show-facepile='false' data-show-posts='true'";
            // A width of zero or less falls back to 500. The height is written as entered.
            if (_TimelineWidth>0) {
                html += " data-width='" + _TimelineWidth + "'";
            }
            else
            {
                html += " data-width='500'";
            }
            html += " data-height='" + _TimelineHeight + "'";
            html += "></div>";
            //output html
            writer.Write(html);            
            // dmp is written only with trace=1. The user-derived text in it was HTML-encoded when
            // appended.
            if (trace) { writer.Write("<ul style='font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em;clear:both'>" + dmp + "</ul>"); }
       }
    }

    public class MyEditor : EditorPart
    {
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("&copy; 2020 <a href='http://www.vendor.example/sharepoint' title='Vendor Sharepoint Homepage'>WEBPART VENDOR</a>");
            writer.Write("<br><span style='color:gray'>Version 1.0.5</span>");
            writer.Write("&nbsp;&nbsp;<a href='http://www.vendor.example/apps/page.asp?Q=5799' target=_blank>(Details..)</a>");
        }
        public override void SyncChanges()
        {
        }
        public override bool ApplyChanges()
        {
            return true;
        }
    }
}
