// Stand-in of the Welririx entry and popup pages: Welririx.axd creates the applet named by the site's settings in the
// session and sends the browser to its view; Welririx.axd?popup=1 shows a child applet's list and hands the pick back.
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>A child applet shown as a popup list: the user picks one row.</summary>
    public abstract class PopupListApplet : VisualApplet
    {
        public abstract string Title { get; }
        /// <summary>The rows to pick from, for the arguments the parent passed.</summary>
        public abstract Result LoadRows(object[] p_objArgs, out DataTable p_objRows);
        /// <summary>What the parent's callback gets: a GridState whose selected row is the pick.</summary>
        public virtual object[] Picked(DataTable p_objRows, int p_iRow)
        {
            GridState objState = new GridState();
            objState.AddData(p_objRows);
            objState.SelectRowByKey(p_iRow, true);
            return new object[] { objState };
        }
    }

    public class AppletHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext p_objContext)
        {
            HttpRequest objRequest = p_objContext.Request;
            VisualApplet objApplet = p_objContext.Session[Page.SessionKey] as VisualApplet;
            if (objRequest["closed"] != null) { Write(p_objContext, "Closed", "<p>The applet is closed.</p><p><a href=\"Welririx.axd\">Open it again</a></p>"); return; }
            if (objRequest["popup"] != null && objApplet != null && objApplet.TopFrame != null && objApplet.TopFrame.Child is PopupListApplet)
            {
                Popup(p_objContext, objApplet);
                return;
            }
            objApplet = ServerApplication.NewComponent(ConfigurationManager.AppSettings["AppletMoniker"]) as VisualApplet;
            Result objResult = objApplet == null ? new Result(this, 0, ResultSeverity.Error, "Unknown applet.") : objApplet.Start();
            if (objApplet == null || objApplet.TopFrame == null)
            {
                Write(p_objContext, "No access", "<p>You have no access to this applet.</p>" + string.Concat(objResult.Messages.Select(m => "<p>" + HttpUtility.HtmlEncode(m) + "</p>")));
                return;
            }
            p_objContext.Session[Page.SessionKey] = objApplet;
            p_objContext.Response.Redirect(objApplet.TopFrame.Url, false);
        }

        private static void Popup(HttpContext p_objContext, VisualApplet p_objApplet)
        {
            ViewFrame objFrame = p_objApplet.TopFrame;
            PopupListApplet objChild = (PopupListApplet)objFrame.Child;
            DataTable objRows;
            Result objResult = objChild.LoadRows(objFrame.ChildArgs, out objRows);
            string strPick = p_objContext.Request.Form["pick"];
            if (p_objContext.Request.HttpMethod == "POST")
            {
                p_objApplet.Frames.Remove(objFrame);
                int iRow;
                if (strPick != null && int.TryParse(strPick, out iRow) && iRow >= 0 && iRow < objRows.Rows.Count)
                {
                    object[] objPicked = objChild.Picked(objRows, iRow);
                    p_objApplet.TopFrame.Pending = () => { p_objApplet.VContext.SourceID = objFrame.SourceID; return objFrame.ChildCallback(objPicked); };
                }
                p_objContext.Response.Redirect(p_objApplet.TopFrame.Url, false);
                return;
            }
            string strBody = string.Concat(objResult.IsSuccess ? new string[0] : objResult.Messages.Select(m => "<p style=\"color:red\">" + HttpUtility.HtmlEncode(m) + "</p>"))
                + "<form method=\"post\"><table border=\"1\" cellspacing=\"0\"><tr><th></th>"
                + string.Concat(objRows.Columns.Cast<DataColumn>().Select(c => "<th>" + HttpUtility.HtmlEncode(c.ColumnName) + "</th>")) + "</tr>"
                + string.Concat(objRows.Rows.Cast<DataRow>().Select((r, i) => "<tr><td><button type=\"submit\" name=\"pick\" value=\"" + i + "\">Pick</button></td>"
                    + string.Concat(r.ItemArray.Select(v => "<td>" + HttpUtility.HtmlEncode(Converter.CastToString(v)) + "</td>")) + "</tr>"))
                + "</table><p><button type=\"submit\" name=\"cancel\" value=\"1\">Cancel</button></p></form>";
            Write(p_objContext, objChild.Title, strBody);
        }

        private static void Write(HttpContext p_objContext, string p_strTitle, string p_strBody)
        {
            p_objContext.Response.ContentType = "text/html";
            p_objContext.Response.Write("<!DOCTYPE html><html><head><title>" + HttpUtility.HtmlEncode(p_strTitle) + "</title></head><body><h1>"
                + HttpUtility.HtmlEncode(p_strTitle) + "</h1>" + p_strBody + "</body></html>");
        }
    }
}
