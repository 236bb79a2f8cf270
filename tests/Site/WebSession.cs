/*
 * Plays the browser side of a Web Forms page: it stores the last page and its final URL, collects
 * the form values a browser would send, lets Post override them and add the clicked button or
 * __doPostBack target, and throws on any status but 200. Requests return the session, so calls
 * chain, each acting on the page left by the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// A browser's part in a Web Forms conversation: keeps cookies, posts the page's form fields back.
    /// </summary>
    public class WebSession
    {
        private readonly HttpClient client;
        private readonly string baseUrl;

        public WebSession(SiteFixture site)
        {
            this.baseUrl = site.BaseUrl;
            // Each session has its own cookie container, so separate sessions are separate
            // visitors.
            this.client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
        }

        public string Page { get; set; }

        /// <summary>
        /// Page and Url are settable, so a test can post another session's page under this
        /// session's cookies.
        /// </summary>
        public Uri Url { get; set; }

        /// <summary>The page's text without tags, white space folded.</summary>
        public string Text
        {
            get
            {
                string text = Regex.Replace(this.Page, "<script.*?</script>|<style.*?</style>", "", RegexOptions.Singleline);
                // Scripts and styles are dropped, each tag becomes a space and runs of white space
                // fold to one, so <td>Salad</td><td>100.00%</td> reads as Salad 100.00% between
                // spaces.
                return Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " ")), @"\s+", " ");
            }
        }

        public WebSession Get(string path)
        {
            return this.Send(() => this.client.GetAsync(new Uri(new Uri(this.baseUrl), path)));
        }

        public WebSession SignIn(string user, string password)
        {
            // Loads the login form first, since Post needs its fields and action.
            this.Get("Login.aspx");
            return this.Post(new Dictionary<string, string> { { "user", user }, { "password", password } }, button: "login");
        }

        /// <summary>The full name of the field whose name ends with the given id.</summary>
        public string Name(string id)
        {
            return Regex.Match(this.Page, "name=\"([^\"]*" + Regex.Escape(id) + ")\"").Groups[1].Value;
        }

        /// <summary>The postback target of the link whose name ends with the given id.</summary>
        public string Target(string id)
        {
            // [^&]* stops at the encoded quote &#39; that closes the target; the first match wins.
            return HttpUtility.HtmlDecode(Regex.Match(this.Page, @"__doPostBack\(&#39;([^&]*" + Regex.Escape(id) + ")&#39;").Groups[1].Value);
        }

        public string Link(string contains)
        {
            return HttpUtility.HtmlDecode(Regex.Match(this.Page, "href=\"([^\"]*" + Regex.Escape(contains) + "[^\"]*)\"").Groups[1].Value);
        }

        /// <summary>
        /// Posts the form with its current values, changed by the given ones (by full name or by the
        /// end of it; null leaves a field out), for the button or the postback target named.
        /// </summary>
        public WebSession Post(IDictionary<string, string> values = null, string button = null, string target = null, string argument = "")
        {
            var fields = this.Fields();
            foreach (var pair in values ?? new Dictionary<string, string>())
            {
                // A key matches a field exactly, else the first field ending with it, else it is
                // added as a new field.
                string name = fields.ContainsKey(pair.Key) ? pair.Key : fields.Keys.FirstOrDefault(k => k.EndsWith(pair.Key)) ?? pair.Key;
                // Null removes the field, as for a check box left unticked.
                if (pair.Value == null)
                    fields.Remove(name);
                else
                    fields[name] = pair.Value;
            }
            // Fields leaves submit buttons out, so only the named one is sent, as a browser sends
            // only the clicked button.
            if (button != null)
                fields[this.Name(button)] = "x";
            if (target != null)
            {
                // These are the hidden fields __doPostBack fills in before submitting.
                fields["__EVENTTARGET"] = target;
                fields["__EVENTARGUMENT"] = argument;
            }
            string action = HttpUtility.HtmlDecode(Regex.Match(this.Page, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return this.Send(() => this.client.PostAsync(new Uri(this.Url, action), new FormUrlEncodedContent(fields)));
        }

        public Dictionary<string, string> Fields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(this.Page, "<input[^>]*>"))
            {
                string tag = input.Value;
                string name = Attribute(tag, "name"), type = Attribute(tag, "type") ?? "text";
                // Inputs without a name, buttons, and unticked check boxes or radios are skipped
                // as a browser skips them; a missing type counts as text.
                if (name == null || type == "submit" || type == "button" || ((type == "checkbox" || type == "radio") && !tag.Contains("checked")))
                    continue;
                fields[name] = Attribute(tag, "value") ?? "";
            }
            // The leading line break is trimmed, as HTML parsing drops it from a textarea.
            foreach (Match area in Regex.Matches(this.Page, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[HttpUtility.HtmlDecode(area.Groups[1].Value)] = HttpUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\r', '\n');
            foreach (Match select in Regex.Matches(this.Page, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option([^>]*)value=\"([^\"]*)\"").Cast<Match>().ToList();
                // A select sends its selected option, or its first when none is marked.
                var chosen = options.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null)
                    fields[HttpUtility.HtmlDecode(select.Groups[1].Value)] = HttpUtility.HtmlDecode(chosen.Groups[2].Value);
            }
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            // The leading space keeps a name such as data-name from matching name; an absent
            // attribute gives null.
            Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private WebSession Send(Func<System.Threading.Tasks.Task<HttpResponseMessage>> request)
        {
            HttpResponseMessage response = request().Result;
            this.Page = response.Content.ReadAsStringAsync().Result;
            // The request message holds the final URI after redirects, which Post resolves form
            // actions against.
            this.Url = response.RequestMessage.RequestUri;
            // Page and Url are already set when this throws, and the message carries the page
            // text.
            if (response.StatusCode != HttpStatusCode.OK)
                throw new InvalidOperationException(response.StatusCode + " at " + this.Url + ": " + this.Text);
            return this;
        }
    }
}
