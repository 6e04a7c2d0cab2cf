/*
 * Gives the tests a fresh sample database and a user's view of the running site. Site finds the
 * repository root, takes the connection string from the server's Web.config, reloads the data by
 * running db/setup.sh and reads single values with Scalar. Browser keeps one HttpClient with a
 * cookie container, so a session lasts across requests. Each Post rebuilds the form from the last
 * page's HTML, overrides the fields given and names the event, so a test's posts must follow the
 * pages in the order the site serves them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
    /// <summary>The database and the site the tests use: test.sh loads one and serves the other.</summary>
    public static class Site
    {
        /// <summary>
        /// The search starts at the folder of the test binaries and walks upward.
        /// </summary>
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        static Site()
        {
            // The first connectionString attribute in Web.config is set as WELRIRIX_CONNECTION for
            // this process before any member of Site is used.
            string strConfig = File.ReadAllText(Path.Combine(Root, "src/server/Web.config"));
            Environment.SetEnvironmentVariable("WELRIRIX_CONNECTION", Regex.Match(strConfig, "connectionString=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>
        /// WELRIRIX_URL overrides the default local address.
        /// </summary>
        public static string Url { get { return Environment.GetEnvironmentVariable("WELRIRIX_URL") ?? "http://127.0.0.1:8080"; } }

        /// <summary>
        /// Walks up one parent folder at a time until one holds db/setup.sh.
        /// </summary>
        private static string FindRoot(string p_strDirectory)
        {
            while (!File.Exists(Path.Combine(p_strDirectory, "db/setup.sh"))) p_strDirectory = Path.GetDirectoryName(p_strDirectory);
            return p_strDirectory;
        }

        /// <summary>Loads the schema and the sample data afresh.</summary>
        public static void ResetDatabase()
        {
            Process objProcess = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "db/setup.sh")) { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is read to its end before waiting, so a full pipe buffer cannot
            // stall the script; a nonzero exit code fails the test.
            objProcess.StandardOutput.ReadToEnd();
            objProcess.WaitForExit();
            Assert.Equal(0, objProcess.ExitCode);
        }

        public static string Scalar(string p_strSql)
        {
            System.Data.DataTable objTable;
            Assert.True(new Welririx.Core.User().GetProvider().Query(p_strSql, out objTable).IsSuccess);
            // Returns the first column of the first row as invariant text, for example a count as
            // "2" or a boolean as "True", and returns null when there are no rows.
            return objTable.Rows.Count == 0 ? null : Convert.ToString(objTable.Rows[0][0], System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A user in a browser: follows redirects, keeps the session, posts the page's form as it stands.</summary>
    public class Browser
    {
        /// <summary>
        /// The cookie container keeps the session, and HttpClientHandler follows redirects by
        /// default, so Url ends up as the final page.
        /// </summary>
        private readonly HttpClient m_objClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Url { get; private set; }
        public string Html { get; private set; }

        /// <summary>The page as a user reads it: text, with input values in [brackets].</summary>
        public string Text
        {
            get
            {
                // A text input becomes its value in brackets; for example, an ebRouteId box
                // holding R1 reads [R1]. The pattern needs type to come before value in the tag.
                string strText = Regex.Replace(Html, "<input[^>]*type=\"text\"[^>]*value=\"([^\"]*)\"[^>]*>", "[$1]");
                // All other tags become spaces, and runs of whitespace collapse to one space, so
                // assertions can match single-spaced text.
                strText = Regex.Replace(Regex.Replace(strText, "<[^>]+>", " "), @"\s+", " ");
                return HttpUtility.HtmlDecode(strText);
            }
        }

        public static Browser Open()
        {
            Browser objBrowser = new Browser();
            // The site's handler path starts the applet and arrives by redirect at its first page.
            objBrowser.Get("/Welririx.axd");
            return objBrowser;
        }

        public Browser Get(string p_strPath) { return Send(new HttpRequestMessage(HttpMethod.Get, Site.Url + p_strPath)); }

        /// <summary>Posts the form with what is filled in, as the control named by p_strEvent ("btnSearch", "grid|edit|5") would.</summary>
        public Browser Post(string p_strEvent, params string[] p_strFields)
        {
            List<KeyValuePair<string, string>> lstFields = Fields();
            // The arguments are name and value pairs, and an odd last entry is ignored. A name
            // ending in $sel is added beside any existing one so several checkboxes can be ticked;
            // any other name replaces its field.
            for (int i = 0; i + 1 < p_strFields.Length; i += 2)
            {
                if (!p_strFields[i].EndsWith("$sel")) lstFields.RemoveAll(f => f.Key == p_strFields[i]);
                lstFields.Add(new KeyValuePair<string, string>(p_strFields[i], p_strFields[i + 1]));
            }
            // A null event, as Pick uses, posts the form without adding an event field.
            if (p_strEvent == null) return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(lstFields) });
            // "change:name" is posted as __wxchange=name, and any other event goes to __wx
            // unchanged, for example "gdAddressTemplateServices|edit|7"; any existing value of
            // that field is replaced.
            string strField = p_strEvent.StartsWith("change:") ? "__wxchange" : "__wx";
            lstFields.RemoveAll(f => f.Key == strField);
            lstFields.Add(new KeyValuePair<string, string>(strField, p_strEvent.Replace("change:", "")));
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(lstFields) });
        }

        /// <summary>Picks row p_iRow of a popup list.</summary>
        public Browser Pick(int p_iRow) { return Post(null, "pick", p_iRow.ToString()); }

        /// <summary>
        /// The tag must hold name, value and checked in that order, and the value is not escaped.
        /// </summary>
        public bool IsChecked(string p_strName, string p_strValue) { return Regex.IsMatch(Html, "name=\"" + Regex.Escape(p_strName) + "\" value=\"" + p_strValue + "\" checked"); }

        /// <summary>
        /// A disabled input is found either by its name or by its value text.
        /// </summary>
        public bool IsDisabled(string p_strName) { return Regex.IsMatch(Html, "(name|value)=\"" + Regex.Escape(p_strName) + "\"[^>]* disabled"); }

        private List<KeyValuePair<string, string>> Fields()
        {
            List<KeyValuePair<string, string>> lstFields = new List<KeyValuePair<string, string>>();
            foreach (Match objInput in Regex.Matches(Html, "<input ([^>]*)>"))
            {
                string strAttributes = objInput.Groups[1].Value;
                Match objName = Regex.Match(strAttributes, "name=\"([^\"]*)\""), objValue = Regex.Match(strAttributes, "value=\"([^\"]*)\"");
                // As a browser does, unnamed inputs, disabled inputs and unchecked checkboxes are
                // left out.
                if (!objName.Success || strAttributes.Contains(" disabled") || (strAttributes.Contains("type=\"checkbox\"") && !strAttributes.Contains(" checked"))) continue;
                lstFields.Add(new KeyValuePair<string, string>(HttpUtility.HtmlDecode(objName.Groups[1].Value), HttpUtility.HtmlDecode(objValue.Groups[1].Value)));
            }
            foreach (Match objSelect in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>"))
            {
                // A select sends the text of its selected option, or else of its first option; the
                // options must be written exactly as <option selected> or <option>.
                Match objOption = Regex.Match(objSelect.Groups[2].Value, "<option selected>([^<]*)");
                if (!objOption.Success) objOption = Regex.Match(objSelect.Groups[2].Value, "<option>([^<]*)");
                lstFields.Add(new KeyValuePair<string, string>(objSelect.Groups[1].Value, objOption.Groups[1].Value));
            }
            return lstFields;
        }

        private Browser Send(HttpRequestMessage p_objRequest)
        {
            // Blocks on the send. The response's final Url and Html are kept for the next Post,
            // and a non-success status fails the test with the page body in the message.
            HttpResponseMessage objResponse = m_objClient.SendAsync(p_objRequest).Result;
            Url = objResponse.RequestMessage.RequestUri.ToString();
            Html = objResponse.Content.ReadAsStringAsync().Result;
            Assert.True(objResponse.IsSuccessStatusCode, Url + ": " + Html);
            return this;
        }
    }
}
