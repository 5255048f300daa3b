/*
 * Acts as a small browser for the tests: one HttpClient keeps cookies, so the session survives
 * between calls, and it does not follow redirects. Every response passes through Read, which
 * records it in Response and Html. PostBack then rebuilds the form from that Html, so each call
 * must come right after the page whose form it submits.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace JalmeRia.Tests
{
    /// <summary>
    /// A browser's part over HTTP against the started site: cookies, and postbacks that carry the
    /// page's hidden fields.
    /// </summary>
    public sealed class Site
    {
        /// <summary>
        /// BaseAddress comes from the "siteUrl" app setting, and every relative path resolves
        /// against it.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
        {
            BaseAddress = new Uri(ConfigurationManager.AppSettings["siteUrl"])
        };

        public HttpResponseMessage Response;
        public string Html;

        public static Site SignedIn()
        {
            var site = new Site();
            site.Get("Login.aspx");
            site.PostBack(("txtUsername", "tester"), ("txtPassword", "secret"), ("btnLogin", "Sign in"));
            return site;
        }

        public string Get(string path) => Read(client.GetAsync(path).Result);

        /// <summary>Posts the current page's form back with these fields set.</summary>
        public string PostBack(params (string Name, string Value)[] fields)
        {
            // Only inputs written with type="hidden" as their first attribute are collected, and
            // their values are HTML-decoded; two hidden inputs with the same name make
            // ToDictionary throw.
            var form = Regex.Matches(Html, "<input type=\"hidden\"[^>]*>").Cast<Match>().ToDictionary(
                m => Regex.Match(m.Value, "name=\"([^\"]+)\"").Groups[1].Value,
                m => WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value));
            foreach (var f in fields)
            {
                // The given fields override hidden fields of the same name or add new ones.
                form[f.Name] = f.Value;
            }
            // Leading dots and slashes are trimmed, so an action such as ./Login.aspx resolves
            // relative to BaseAddress.
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value).TrimStart('.', '/');
            return Read(client.PostAsync(action, new FormUrlEncodedContent(form)).Result);
        }

        public string PageMethod(string path, string json) =>
            Read(client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result);

        string Read(HttpResponseMessage response)
        {
            Response = response;
            // Every body is decoded as UTF-8 whatever its type, so a PDF still begins with the
            // text %PDF.
            var body = response.Content.ReadAsByteArrayAsync().Result;
            return Html = Encoding.UTF8.GetString(body);
        }

        /// <summary>The texts of a drop-down's options, empty when the list is not rendered.</summary>
        public List<string> Options(string id)
        {
            // The lazy Singleline match stops at the first closing select tag, and the option
            // texts come back without HTML decoding.
            var list = Regex.Match(Html, "<select name=\"" + id + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Matches(list, "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }
    }
}
