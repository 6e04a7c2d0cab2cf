// Stand-in of the Welririx web controls, built on System.Web.UI controls: plain HTML, full postbacks.
// Every event posts the form with __wx = "controlID[|action|argument]"; a change event posts __wxchange = controlID.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control whose Visible/Enabled, once the page is attached, last as long as its view.</summary>
    public abstract class WxControl : WebControl
    {
        protected WxControl(HtmlTextWriterTag p_enmTag) : base(p_enmTag) { }

        protected Page WxPage { get { return Page as Page; } }

        public override bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; if (WxPage != null) WxPage.Remember(ID, "visible", value); }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; if (WxPage != null) WxPage.Remember(ID, "enabled", value); }
        }

        internal bool IsActive { get { return IsEnabled; } }

        /// <summary>The applet method this control raises for a posted action.</summary>
        internal virtual string EventFor(string[] p_strParts, out object[] p_objArgs) { p_objArgs = new object[0]; return null; }

        protected static string Encode(object p_objValue) { return HttpUtility.HtmlAttributeEncode(Converter.CastToString(p_objValue)); }

        protected string EventButton(string p_strValue, string p_strText, bool p_bEnabled)
        {
            return "<button type=\"submit\" name=\"__wx\" value=\"" + Encode(p_strValue) + "\"" + (p_bEnabled ? "" : " disabled") + ">" + p_strText + "</button>";
        }
    }

    /// <summary>A titled group of controls.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class GroupArea : WxControl
    {
        public enum AutoLayoutStyle { Table, TwoColumn, Flow }
        public GroupArea() : base(HtmlTextWriterTag.Fieldset) { }
        public string Title { get; set; }
        public string IconUrl { get; set; }
        public AutoLayoutStyle LayoutStyle { get; set; }
        public bool IndentAutoLayout { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Title)) writer.Write("<legend>" + HttpUtility.HtmlEncode(Title) + "</legend>");
            base.RenderContents(writer);
        }
    }

    /// <summary>A bar of buttons.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class NavigationBar : WxControl
    {
        public NavigationBar() : base(HtmlTextWriterTag.Div) { }
    }

    /// <summary>Holds a user control swapped in by the applet, or the view of an embedded child applet.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class UserControlContainer : WxControl
    {
        public UserControlContainer() : base(HtmlTextWriterTag.Div) { }
        /// <summary>Moniker of the child applet embedded here, if any.</summary>
        public string Applet { get; set; }
    }

    /// <summary>Text and markup with its child controls in place of {0}; {img:...} is left out.</summary>
    [ParseChildren(false)]
    public class TextTemplate : WxControl
    {
        public TextTemplate() : base(HtmlTextWriterTag.Div) { }
        public string Template { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string strTemplate = System.Text.RegularExpressions.Regex.Replace(Template ?? "{0}", @"\{img:[^}]*\}", "");
            int iAt = strTemplate.IndexOf("{0}", StringComparison.Ordinal);
            writer.Write(iAt < 0 ? strTemplate : strTemplate.Substring(0, iAt));
            base.RenderContents(writer);
            if (iAt >= 0) writer.Write(strTemplate.Substring(iAt + 3));
        }
    }

    public class Button : WxControl
    {
        public Button() : base(HtmlTextWriterTag.Span) { }
        public string Text { get; set; }
        /// <summary>Applet method the button raises; "Close" ends the applet.</summary>
        public string Event { get; set; }
        internal override string EventFor(string[] p_strParts, out object[] p_objArgs) { p_objArgs = new object[0]; return Event; }
        protected override void Render(HtmlTextWriter writer) { writer.Write(EventButton(ID, HttpUtility.HtmlEncode(Text ?? ID), IsEnabled)); }
    }

    /// <summary>A text; its value is the text without markup. Clickable when it names an event.</summary>
    public class Label : WxControl
    {
        public Label() : base(HtmlTextWriterTag.Span) { }
        public string Text { get; set; }
        public string Event { get; set; }
        public string ToolTipText { get; set; }
        internal override string EventFor(string[] p_strParts, out object[] p_objArgs) { p_objArgs = new object[0]; return Event; }

        /// <summary>The text shown: the control value when the applet changed it, else the markup.</summary>
        internal string Shown(Page p_objPage)
        {
            string strValue = Converter.CastToString(p_objPage.Frame.ControlValues[ID]);
            return strValue == Converter.StripMarkup(Text) ? (Text ?? "") : HttpUtility.HtmlEncode(strValue);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string strText = WxPage == null ? Text : Shown(WxPage);
            writer.Write(string.IsNullOrEmpty(Event) ? "<span id=\"" + ID + "\" title=\"" + Encode(ToolTipText) + "\">" + strText + "</span>" : EventButton(ID, strText, IsEnabled));
        }
    }

    /// <summary>A text box, bound to "Component.Property" of the applet's CompList; optional popup and change events.</summary>
    public class EditBox : WxControl
    {
        public enum TextFormats { None, ToLower, ToUpper, Integer, Numeric }
        public EditBox() : base(HtmlTextWriterTag.Span) { }
        public string Caption { get; set; }
        public string Text { get; set; }
        public string Binding { get; set; }
        public TextFormats Format { get; set; }
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        public string PopupEvent { get; set; }
        public string ChangeEvent { get; set; }
        public string ToolTipText { get; set; }
        /// <summary>Added by DynamicGUI: shows its own value, not the bound component's.</summary>
        internal bool IsDynamic { get; set; }

        internal override string EventFor(string[] p_strParts, out object[] p_objArgs)
        {
            p_objArgs = new object[0];
            return p_strParts.Length > 1 && p_strParts[1] == "popup" ? PopupEvent : ChangeEvent;
        }

        /// <summary>The value's format and range; null when it is right.</summary>
        internal string Check(string p_strValue)
        {
            if (string.IsNullOrEmpty(p_strValue)) return null;
            double dValue;
            bool bNumber = double.TryParse(p_strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue);
            int iValue;
            if (Format == TextFormats.Integer && !int.TryParse(p_strValue, out iValue)) return "Enter a whole number.";
            if ((Format == TextFormats.Numeric || !string.IsNullOrEmpty(MaxValue) || !string.IsNullOrEmpty(MinValue)) && !bNumber) return "Enter a number.";
            if ((!string.IsNullOrEmpty(MinValue) && dValue < Converter.CastToDouble(MinValue)) || (!string.IsNullOrEmpty(MaxValue) && dValue > Converter.CastToDouble(MaxValue)))
                return "Enter a value from " + (string.IsNullOrEmpty(MinValue) ? "any" : MinValue) + " to " + (string.IsNullOrEmpty(MaxValue) ? "any" : MaxValue) + ".";
            return null;
        }

        internal string Formatted(string p_strValue)
        {
            return Format == TextFormats.ToLower ? p_strValue.ToLowerInvariant() : Format == TextFormats.ToUpper ? p_strValue.ToUpperInvariant() : p_strValue;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Page objPage = WxPage;
            string strMessage;
            writer.Write("<span class=\"eb\">" + (string.IsNullOrEmpty(Caption) ? "" : "<label for=\"" + ID + "\">" + HttpUtility.HtmlEncode(Caption) + "</label> ")
                + "<input type=\"text\" id=\"" + ID + "\" name=\"" + ID + "\" value=\"" + Encode(objPage.Frame.ControlValues[ID]) + "\" title=\"" + Encode(ToolTipText) + "\""
                + (IsEnabled ? "" : " disabled") + (objPage.FocusID == ID ? " autofocus" : "")
                + (string.IsNullOrEmpty(ChangeEvent) ? "" : " onchange=\"this.form.__wxchange.value=this.name;this.form.submit()\"") + " />"
                + (string.IsNullOrEmpty(PopupEvent) ? "" : " " + EventButton(ID + "|popup", "...", IsEnabled))
                + (objPage.ValidationMessages.TryGetValue(ID, out strMessage) ? " <span class=\"msg\" style=\"color:red\">" + HttpUtility.HtmlEncode(strMessage) + "</span>" : "")
                + "</span>");
        }
    }

    /// <summary>A check box bound to a boolean "Component.Property".</summary>
    public class CheckBox : WxControl
    {
        public CheckBox() : base(HtmlTextWriterTag.Span) { }
        public string Caption { get; set; }
        public string Binding { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            bool bChecked = Converter.StringToBoolean(Converter.CastToString(WxPage.Frame.ControlValues[ID]));
            writer.Write("<label><input type=\"checkbox\" name=\"" + ID + "\" value=\"Y\"" + (bChecked ? " checked" : "") + (IsEnabled ? "" : " disabled") + " /> "
                + HttpUtility.HtmlEncode(Caption) + "</label><input type=\"hidden\" name=\"" + ID + "$present\" value=\"1\" />");
        }
    }

    /// <summary>A column of a grid: its internal column id, the table column (or component property path) it shows.</summary>
    public class GridColumn : Control
    {
        public string ColumnID { get; set; }
        public string DataField { get; set; }
        public string HeaderText { get; set; }
        /// <summary>Editable through a list of the names of this enum type ("Namespace.Type, Assembly").</summary>
        public string EditEnum { get; set; }
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>
    /// A grid showing a GridState (or a bound CompList collection) with optional multi-row selection,
    /// edit, delete and rearrange actions and editable columns.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class Grid : WxControl
    {
        public Grid() : base(HtmlTextWriterTag.Table) { }
        public string KeyField { get; set; }
        /// <summary>CompList id of the collection the grid shows.</summary>
        public string DataComponent { get; set; }
        public bool MultiSelect { get; set; }
        public string EditEvent { get; set; }
        public string DeleteEvent { get; set; }
        public bool AllowRearrange { get; set; }
        /// <summary>Raised when an editable cell changes.</summary>
        public string UpdateEvent { get; set; }
        public string SortColumn { get { return State.SortColumn; } set { State.SortColumn = value; } }
        public bool SortAscending { get { return State.SortAscending; } set { State.SortAscending = value; } }

        private GridState m_objState = new GridState();
        public GridState State { get { return m_objState; } internal set { m_objState = value; } }

        internal IEnumerable<GridColumn> GridColumns { get { return Controls.OfType<GridColumn>(); } }

        public Result AddData(Welririx.Core.Data.Paging.DataViewPager p_objData) { return State.AddData(p_objData == null ? null : p_objData.Table); }

        internal override string EventFor(string[] p_strParts, out object[] p_objArgs)
        {
            string strAction = p_strParts.Length > 1 ? p_strParts[1] : "update", strKey = p_strParts.Length > 2 ? p_strParts[2] : null;
            p_objArgs = new object[] { strKey };
            if (strAction == "edit") return EditEvent;
            if (strAction == "delete") { State.DeletedKeys.Clear(); State.DeletedKeys.Add(strKey); return DeleteEvent; }
            if (strAction == "up") { p_objArgs = new object[] { State }; return MoveUp(strKey) ? "GridRearrangeClosed" : null; }
            p_objArgs = new object[0];
            return UpdateEvent;
        }

        /// <summary>Rearranges: the row takes the sort value (display order) of the row above it, and that row takes its.</summary>
        private bool MoveUp(string p_strKey)
        {
            if (State.BoundCollection == null || string.IsNullOrEmpty(SortColumn)) return false;
            List<object> lstItems = State.BoundCollection.Cast<object>().OrderBy(i => BusinessComponent.GetPath(i, SortColumn), Comparer<object>.Default).ToList();
            int iAt = lstItems.FindIndex(i => Converter.CastToString(BusinessComponent.GetPath(i, KeyField)) == p_strKey);
            if (iAt < 1) return false;
            object objAbove = BusinessComponent.GetPath(lstItems[iAt - 1], SortColumn);
            BusinessComponent.SetPath(lstItems[iAt - 1], SortColumn, BusinessComponent.GetPath(lstItems[iAt], SortColumn));
            BusinessComponent.SetPath(lstItems[iAt], SortColumn, objAbove);
            return true;
        }

        /// <summary>Takes the posted selection and edited cells into the state.</summary>
        internal void TakePosted(HttpRequest p_objRequest)
        {
            if (p_objRequest.Form[ID + "$present"] == null) return;
            if (MultiSelect) State.SetSelection(p_objRequest.Form.GetValues(ID + "$sel") ?? new string[0]);
            State.UpdatedRows.Clear();
            foreach (GridState.GridRow objRow in State.Rows.ToList())
                foreach (GridColumn objColumn in GridColumns.Where(c => c.EditEnum != null))
                {
                    string strPosted = p_objRequest.Form[ID + "$e$" + objRow.Key + "$" + objColumn.ColumnID];
                    if (strPosted == null || strPosted == Converter.CastToString(objRow.Row[objColumn.DataField])) continue;
                    objRow.Row[objColumn.DataField] = strPosted;
                    objRow.Cells.GetByInternalColumnID(objColumn.ColumnID).Value = strPosted;
                    State.UpdatedRows.Add(State.Rows.First(r => r.Key == objRow.Key));
                }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            List<GridColumn> lstColumns = GridColumns.ToList();
            writer.Write("<input type=\"hidden\" name=\"" + ID + "$present\" value=\"1\" /><table id=\"" + ID + "\" border=\"1\" cellspacing=\"0\"><tr>"
                + (MultiSelect ? "<th></th>" : "") + string.Concat(lstColumns.Select(c => "<th>" + HttpUtility.HtmlEncode(c.HeaderText ?? c.ColumnID) + "</th>")) + "</tr>");
            foreach (GridState.GridRow objRow in State.Rows)
            {
                writer.Write("<tr>" + (MultiSelect ? "<td><input type=\"checkbox\" name=\"" + ID + "$sel\" value=\"" + Encode(objRow.Key) + "\"" + (State.IsSelected(objRow.Key) ? " checked" : "") + " /></td>" : ""));
                foreach (GridColumn objColumn in lstColumns)
                {
                    object objValue = objRow.Cells.GetByInternalColumnID(objColumn.ColumnID).Value;
                    writer.Write("<td>" + (objColumn.EditEnum == null ? HttpUtility.HtmlEncode(Converter.CastToString(objValue)) : EnumSelect(objRow.Key, objColumn, objValue)) + "</td>");
                }
                writer.Write((string.IsNullOrEmpty(EditEvent) ? "" : "<td>" + EventButton(ID + "|edit|" + objRow.Key, "Edit", IsEnabled) + "</td>")
                    + (string.IsNullOrEmpty(DeleteEvent) ? "" : "<td>" + EventButton(ID + "|delete|" + objRow.Key, "Delete", IsEnabled) + "</td>")
                    + (AllowRearrange ? "<td>" + EventButton(ID + "|up|" + objRow.Key, "Up", IsEnabled) + "</td>" : "") + "</tr>");
            }
            writer.Write("</table>");
        }

        private string EnumSelect(string p_strKey, GridColumn p_objColumn, object p_objValue)
        {
            return "<select name=\"" + ID + "$e$" + Encode(p_strKey) + "$" + p_objColumn.ColumnID + "\" onchange=\"this.form.__wxchange.value='" + ID + "';this.form.submit()\">"
                + string.Concat(Enum.GetNames(Type.GetType(p_objColumn.EditEnum, true)).Select(n => "<option" + (n == Converter.CastToString(p_objValue) ? " selected" : "") + ">" + n + "</option>"))
                + "</select>";
        }
    }
}
