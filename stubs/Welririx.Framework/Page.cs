// Stand-in of the Welririx page: the base of every view. It attaches to the applet in the session, rebuilds what
// SwapView and DynamicGUI put on the view, takes the posted values, raises the applet method of the control that
// posted, and then sends the browser to the applet's new view or renders this one with the commands applied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        internal const string SessionKey = "Welririx.Applet";
        private bool m_bLeaving;
        private bool m_bAttached;

        public VisualApplet Applet { get; private set; }
        public ViewFrame Frame { get; private set; }
        public string FocusID { get; set; }
        public Dictionary<string, string> ValidationMessages = new Dictionary<string, string>();

        public Result AddCommand(ICommand p_objCommand) { return Applet.AddCommand(p_objCommand); }

        /// <summary>Control id -> "Component.Property" of the edit boxes and check boxes on the view.</summary>
        internal Dictionary<string, string> Bindings
        {
            get
            {
                Dictionary<string, string> dicBindings = new Dictionary<string, string>();
                foreach (Control objControl in All(this))
                {
                    string strBinding = objControl is EditBox ? ((EditBox)objControl).Binding : objControl is CheckBox ? ((CheckBox)objControl).Binding : null;
                    if (!string.IsNullOrEmpty(strBinding)) dicBindings[objControl.ID] = strBinding;
                }
                return dicBindings;
            }
        }

        public static Control Find(Control p_objRoot, string p_strID)
        {
            return All(p_objRoot).FirstOrDefault(c => c.ID == p_strID);
        }

        internal static IEnumerable<Control> All(Control p_objRoot)
        {
            foreach (Control objChild in p_objRoot.Controls)
            {
                yield return objChild;
                foreach (Control objGrandChild in All(objChild)) yield return objGrandChild;
            }
        }

        internal void Remember(string p_strID, string p_strAttribute, bool p_bValue)
        {
            if (m_bAttached && p_strID != null) Frame.Attributes[p_strID + "|" + p_strAttribute] = p_bValue;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnableViewState = false;
            Applet = Session[SessionKey] as VisualApplet;
            if (Applet == null || Applet.TopFrame == null) { Leave("~/Welririx.axd"); return; }
            Frame = Applet.TopFrame;
            if (!string.Equals(VirtualPathUtility.ToAbsolute(Frame.Url.Split('?')[0]), Request.Path, StringComparison.OrdinalIgnoreCase)) { Leave(Frame.Url); return; }
            Applet.Page = this;
            foreach (KeyValuePair<string, string> objSwap in Frame.Swaps.ToList()) LoadSwap(objSwap.Key, objSwap.Value);
            foreach (KeyValuePair<string, List<DynamicGUI.Operation>> objDynamic in Frame.Dynamic.ToList())
            {
                GroupArea objArea = Find(this, objDynamic.Key) as GroupArea;
                if (objArea != null) DynamicGUI.Replay(objArea, objDynamic.Value);
            }
            foreach (UserControlContainer objContainer in All(this).OfType<UserControlContainer>().Where(c => !string.IsNullOrEmpty(c.Applet)).ToList())
            {
                VisualDelegate objChild = Applet.FindChild(objContainer.Applet);
                if (objChild == null)
                {
                    VisualApplet objChildApplet = ServerApplication.NewComponent(objContainer.Applet) as VisualApplet;
                    if (objChildApplet == null) continue;
                    objChildApplet.Parent = Applet;
                    Applet.ChildDelegates.Add(objChild = new VisualDelegate(objContainer.Applet, objChildApplet));
                }
                ((IEmbeddedApplet)objChild.Applet).BuildView(objContainer);
            }
            Register(this);
            ApplyAttributes();
            m_bAttached = true;
        }

        /// <summary>Loads a user control into a container, now and on each later request of this view.</summary>
        internal Result LoadSwap(string p_strContainerID, string p_strUrl)
        {
            UserControlContainer objContainer = Find(this, p_strContainerID) as UserControlContainer;
            if (objContainer == null) return new Result(Applet, 1, ResultSeverity.Error, "No container " + p_strContainerID + " on this view.");
            foreach (Control objOld in All(objContainer))
            {
                Frame.ControlValues.Remove(objOld.ID ?? "");
                Frame.Dynamic.Remove(objOld.ID ?? "");
            }
            objContainer.Controls.Clear();
            Control objControl = LoadControl(p_strUrl);
            objControl.ID = p_strContainerID + "_view";
            objContainer.Controls.Add(objControl);
            if (m_bAttached) { Register(objControl); ApplyAttributes(); }
            return Result.Success;
        }

        /// <summary>Gives each control on the view its value, if it has none yet.</summary>
        internal void Register(Control p_objRoot)
        {
            foreach (Control objControl in All(p_objRoot).ToList())
            {
                if (objControl is Label && !Frame.ControlValues.Contains(objControl.ID))
                    Frame.ControlValues[objControl.ID] = Converter.StripMarkup(((Label)objControl).Text);
                else if (objControl is EditBox || objControl is CheckBox)
                {
                    string strBinding = objControl is EditBox ? ((EditBox)objControl).Binding : ((CheckBox)objControl).Binding;
                    object objValue;
                    bool bDynamic = objControl is EditBox && ((EditBox)objControl).IsDynamic;
                    if (!bDynamic && !string.IsNullOrEmpty(strBinding) && Applet.ReadBinding(strBinding, out objValue))
                        Frame.ControlValues[objControl.ID] = Converter.CastToString(objValue);
                    else if (!Frame.ControlValues.Contains(objControl.ID))
                        Frame.ControlValues[objControl.ID] = objControl is EditBox ? ((EditBox)objControl).Text ?? "" : "";
                }
                else if (objControl is Grid)
                {
                    Grid objGrid = (Grid)objControl;
                    GridState objState = Frame.ControlValues[objGrid.ID] as GridState;
                    if (objState == null) Frame.ControlValues[objGrid.ID] = objState = objGrid.State;
                    objState.KeyField = objGrid.KeyField;
                    if (objState.SortColumn == null) objState.SortColumn = objGrid.State.SortColumn;
                    foreach (GridColumn objColumn in objGrid.GridColumns) objState.Columns[objColumn.ColumnID ?? objColumn.DataField] = objColumn.DataField;
                    objState.BoundCollection = Applet.CompList.GetByID(objGrid.DataComponent ?? "") as Welririx.Core.Business.IBusinessCollection;
                    objGrid.State = objState;
                    objState.Refresh(true);
                }
            }
        }

        private void ApplyAttributes()
        {
            foreach (KeyValuePair<string, bool> objAttribute in Frame.Attributes.ToList())
            {
                string[] strParts = objAttribute.Key.Split('|');
                Control objControl = Find(this, strParts[0]);
                if (objControl == null) continue;
                if (strParts[1] == "visible") objControl.Visible = objAttribute.Value;
                else if (objControl is System.Web.UI.WebControls.WebControl) ((System.Web.UI.WebControls.WebControl)objControl).Enabled = objAttribute.Value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_bLeaving) return;
            Result objResult = Result.Success;
            if (Frame.Pending != null)
            {
                Func<Result> fnPending = Frame.Pending;
                Frame.Pending = null;
                objResult += fnPending();
            }
            if (!Frame.Shown)
            {
                Frame.Shown = true;
                objResult += Applet.RunInitialLoad();
            }
            else if (Request.HttpMethod == "POST")
            {
                TakePostedValues();
                objResult += RaiseEvent();
            }
            if (!objResult.IsSuccess) Frame.Messages.AddRange(objResult.Messages);
            if (m_bLeaving) return;
            if (Applet.TopFrame != Frame) Leave(Applet.TopFrame == null ? "~/Welririx.axd" : Applet.TopFrame.Url);
        }

        private void TakePostedValues()
        {
            Dictionary<string, string> dicBindings = Bindings;
            foreach (Control objControl in All(this).ToList())
            {
                string strPosted = null;
                if (objControl is EditBox && Request.Form[objControl.ID] != null)
                    strPosted = ((EditBox)objControl).Formatted(Request.Form[objControl.ID]);
                else if (objControl is CheckBox && Request.Form[objControl.ID + "$present"] != null)
                    strPosted = Request.Form[objControl.ID] != null ? "true" : "false";
                else if (objControl is Grid)
                    ((Grid)objControl).TakePosted(Request);
                if (strPosted == null) continue;
                Frame.ControlValues[objControl.ID] = strPosted;
                if (dicBindings.ContainsKey(objControl.ID)) Applet.WriteBinding(dicBindings[objControl.ID], strPosted);
            }
        }

        /// <summary>Calls the applet method of the control that posted, or the message box's callback with the answer.</summary>
        private Result RaiseEvent()
        {
            string strPosted = Request.Form["__wx"];
            CmdShowMessageBoxAnswer objAnswer = CmdShowMessageBoxAnswer.From(strPosted, Frame);
            Frame.MessageBox = null;
            if (objAnswer != null) return objAnswer.Callback(objAnswer.Answer);
            string[] strParts = (strPosted ?? Request.Form["__wxchange"] ?? "").Split('|');
            WxControl objControl = Find(this, strParts[0]) as WxControl;
            if (objControl == null || !objControl.Visible || !objControl.IsActive) return Result.Success;
            object[] objArgs;
            string strEvent = objControl.EventFor(strParts, out objArgs);
            if (string.IsNullOrEmpty(strEvent)) return Result.Success;
            Applet.VContext.SourceID = objControl.ID;
            if (strEvent == "Close")
            {
                Applet.End();
                Session.Remove(SessionKey);
                Leave("~/Welririx.axd?closed=1");
                return Result.Success;
            }
            return VisualApplet.CallMethod(Applet, strEvent, objArgs);
        }

        private void Leave(string p_strUrl)
        {
            m_bLeaving = true;
            Response.Redirect(p_strUrl, false);
            Context.ApplicationInstance.CompleteRequest();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (m_bLeaving) return;
            foreach (ICommand objCommand in Frame.Commands) objCommand.Apply(this, Frame);
            Frame.Commands.Clear();
            ApplyAttributes();
            Register(this);
            string strTop = "<input type=\"hidden\" name=\"__wxchange\" value=\"\" /><button type=\"submit\" name=\"__wx\" value=\"\" style=\"display:none\"></button>"
                + string.Concat(Frame.Messages.Select(m => "<p class=\"error\" style=\"color:red\">" + HttpUtility.HtmlEncode(m) + "</p>"));
            if (Frame.MessageBox != null)
            {
                strTop += "<div class=\"messagebox\" style=\"border:1px solid;padding:4px\"><p>" + HttpUtility.HtmlEncode(Frame.MessageBox.Text) + "</p>"
                    + string.Concat(Frame.MessageBox.Answers.Select(a => "<button type=\"submit\" name=\"__wx\" value=\"__msgbox|" + a + "\">" + a + "</button> ")) + "</div>";
                if (Frame.MessageBox.Callback == null) Frame.MessageBox = null;
            }
            Frame.Messages.Clear();
            Control objForm = (Control)Form ?? this;
            objForm.Controls.AddAt(0, new LiteralControl(strTop));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!m_bLeaving) base.Render(writer);
        }

        /// <summary>The answer posted to the view's open question.</summary>
        private class CmdShowMessageBoxAnswer
        {
            public string Answer;
            public Welririx.UI.Web.Events.EventDelegate Callback;
            public static CmdShowMessageBoxAnswer From(string p_strPosted, ViewFrame p_objFrame)
            {
                if (p_strPosted == null || !p_strPosted.StartsWith("__msgbox|") || p_objFrame.MessageBox == null || p_objFrame.MessageBox.Callback == null) return null;
                return new CmdShowMessageBoxAnswer { Answer = p_strPosted.Substring(9), Callback = p_objFrame.MessageBox.Callback };
            }
        }

        /// <summary>Checks the format and range of the edit boxes on the view; false, with messages, when one is wrong.</summary>
        internal bool ValidateEditBoxes()
        {
            bool bValid = true;
            foreach (EditBox objBox in All(this).OfType<EditBox>().Where(b => b.Visible && b.IsActive))
            {
                string strMessage = objBox.Check(Converter.CastToString(Frame.ControlValues[objBox.ID]));
                if (strMessage == null) continue;
                ValidationMessages[objBox.ID] = strMessage;
                bValid = false;
            }
            return bValid;
        }
    }

    /// <summary>A child applet whose view is embedded in a container of its parent's view.</summary>
    public interface IEmbeddedApplet
    {
        void BuildView(Control p_objContainer);
    }
}
