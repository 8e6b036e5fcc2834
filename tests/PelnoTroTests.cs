using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace MeldeFen.Tests
{
    // Through the web part page that example/start serves at SITE.
    public class PelnoTroTests
    {
        const string Chrome = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0";
        const string InternetExplorer = "Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko";

        // Gets the page; with fields (name, value, ...), posts them from the tool pane first.
        static string Page(string query, string userAgent, params string[] fields)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                // An unset SITE joins as empty, leaving a relative URL that the request rejects.
                var url = Environment.GetEnvironmentVariable("SITE") + "?" + query;
                if (fields.Length == 0) return client.DownloadString(url);
                var form = new NameValueCollection();
                // Fields come as name/value pairs, so an odd count throws on the last name; a
                // repeated name keeps only its last value.
                for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
                // Posting adds edit=1 so the form goes through the tool pane; the reply is decoded
                // as UTF-8 whatever charset the server declares.
                return Encoding.UTF8.GetString(client.UploadValues(url + "&edit=1", form));
            }
        }

        static string Timeline(string html)
        {
            // Without a match, group 1 is empty, so this returns "" instead of throwing.
            return Regex.Match(html, "data-href='https://www.facebook.com/([^/]*)/timeline/'").Groups[1].Value;
        }

        [Fact]
        public void ShowsTheTimelineWithItsProperties()
        {
            Assert.Equal("mssharepoint", Timeline(Page("", Chrome)));
            var html = Page("", Chrome, "Timeline", "contoso", "TimelineHeight", "300", "TimelineWidth", "200", "Culture", "de-DE");
            Assert.Equal("contoso", Timeline(html));
            Assert.Contains("data-width='200' data-height='300'", html);
            Assert.Contains("//connect.facebook.net/de_DE/sdk.js#xfbml=1&version=v2.4&appId=YOUR_FACEBOOK_APP_ID'", html);
            // A width of 0 falls back to 500.
            Assert.Contains("data-width='500'", Page("", Chrome, "TimelineWidth", "0"));
        }

        [Fact]
        public void OptionsSetHeaderCssAppIdAndTrace()
        {
            var html = Page("", Chrome, "Options", "Header=<h3>News</h3>|css=.fb{}|appid=42|trace=1");
            Assert.Contains("<style>.fb{}</style>", html);
            Assert.Contains("<h3>News</h3><div class='fb-page'", html);
            Assert.Contains("&appId=42'", html);
            Assert.Contains("<br>Connected:False", html);
            // The trace lowercases the user agent and HTML-encodes option values.
            Assert.Contains("<li><b>OnLoad</b><br>UA=" + Chrome.ToLower() + "<li>Option Header=&lt;h3&gt;News&lt;/h3&gt;", html);
            html = Page("", Chrome, "Options", "trace=0");
            Assert.DoesNotContain("Connected:", html);
            Assert.DoesNotContain("<b>OnLoad</b>", html);
        }

        [Fact]
        public void QueryStringOverridesTheTimeline()
        {
            Assert.Equal("contoso", Timeline(Page("timeline=contoso", Chrome)));
        }

        [Fact]
        public void DisabledRendersNothing()
        {
            // The disabled query flag and a title ending in /disabled both suppress all output,
            // including the edge meta.
            foreach (var html in new[] { Page("AEdisabled=1", InternetExplorer), Page("", InternetExplorer, "Title", "News/disabled") })
            {
                Assert.DoesNotContain("fb-page", html);
                Assert.DoesNotContain("X-UA-Compatible", html);
            }
        }

        [Fact]
        public void EmptyTimelineWithoutConnectionIsNotConfigured()
        {
            var html = Page("", Chrome, "Timeline", "");
            Assert.Contains("Web Part not yet configured!", html);
            Assert.DoesNotContain("fb-page", html);
            // Any filter parameter, even an empty one, counts as a connection and removes the
            // message.
            Assert.DoesNotContain("not yet configured", Page("filter=", Chrome, "Timeline", ""));
        }

        [Fact]
        public void BrowsersOtherThanChromeGetEdgeModeFirstInTheHead()
        {
            // The edge meta must open the head, with only whitespace before it.
            Assert.Matches("<head>\\s*<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"", Page("", InternetExplorer));
            Assert.DoesNotContain("X-UA-Compatible", Page("", Chrome));
            Assert.DoesNotContain("X-UA-Compatible", Page("", InternetExplorer, "Options", "IE10=0"));
        }

        [Fact]
        public void EditModeShowsThePropertiesAndTheEditorPart()
        {
            var html = Page("edit=1", Chrome);
            Assert.Contains("title='Enter the Facebook Timeline Title'>Facebook Timeline <input name='Timeline' value='mssharepoint'>", html);
            Assert.Contains("&copy; 2020", html);
            Assert.Contains("Version 1.0.5", html);
            Assert.Contains("page.asp?Q=5799' target=_blank>(Details..)</a>", html);
        }

        [Fact]
        public void ConnectedFieldReplacesTheTimelineUnlessEmpty()
        {
            // The connected filter wins over both the timeline query and the stored property.
            var html = Page("filter=contoso&timeline=other", Chrome, "Options", "trace=1");
            Assert.Equal("contoso", Timeline(html));
            Assert.Contains("Connected:True", html);
            // An empty filter falls back to the stored timeline.
            Assert.Equal("mssharepoint", Timeline(Page("filter=", Chrome)));
            Assert.Equal("104958162837", Timeline(Page("filter=104958162837", Chrome)));
        }
    }
}
