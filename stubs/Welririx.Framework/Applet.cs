// Stand-in of the Welririx applet framework (VisualApplet): views, state, control values, dialogs and child applets,
// kept in the ASP.NET session and shown through the stand-in Page (Controls.cs). A plain replacement, written from the applet's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Welririx.Billing.Tests")]

namespace Welririx.UI.Web.Events
{
    /// <summary>An applet method called back with what the user chose.</summary>
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    /// <summary>What the user sees and types on the current view, by control name, and the control that raised the event.</summary>
    public class VisualContext
    {
        internal VisualContext(VisualApplet p_objApplet) { m_objApplet = p_objApplet; }
        private readonly VisualApplet m_objApplet;
        public IDictionary ControlValues { get { return m_objApplet.TopFrame == null ? new Hashtable() : m_objApplet.TopFrame.ControlValues; } }
        public string SourceID { get; set; }
    }

    public class AppletContext
    {
        public User CurrentUser { get; internal set; }
    }

    /// <summary>A child applet of an applet.</summary>
    public class VisualDelegate
    {
        public VisualDelegate(string p_strMoniker, VisualApplet p_objApplet) { Moniker = p_strMoniker; Applet = p_objApplet; }
        public string Moniker { get; private set; }
        public VisualApplet Applet { get; private set; }
    }

    /// <summary>
    /// One view on the applet's stack: its page, control values, swapped user controls, DynamicGUI controls,
    /// persistent control attributes, the commands for its next showing and what it calls back.
    /// </summary>
    public class ViewFrame
    {
        public ViewFrame(string p_strUrl) { Url = p_strUrl; }
        public string Url { get; private set; }
        public bool Shown { get; set; }
        public Hashtable ControlValues = new Hashtable();
        public Dictionary<string, string> Swaps = new Dictionary<string, string>();
        public Dictionary<string, List<DynamicGUI.Operation>> Dynamic = new Dictionary<string, List<DynamicGUI.Operation>>();
        public Dictionary<string, bool> Attributes = new Dictionary<string, bool>();
        public List<ICommand> Commands = new List<ICommand>();
        public List<string> Messages = new List<string>();
        public CmdShowMessageBox MessageBox;
        /// <summary>Called when this view is shown again: the method and its arguments, and the control it answers.</summary>
        public Func<Result> Pending;
        /// <summary>For a child applet's popup: the child and the parent's callback.</summary>
        public VisualApplet Child;
        public EventDelegate ChildCallback;
        public string SourceID;
        public object[] ChildArgs;
    }

    /// <summary>
    /// Base of the applets.
    /// </summary>
    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_dicState = new Dictionary<string, object>();
        internal readonly List<ViewFrame> Frames = new List<ViewFrame>();

        protected VisualApplet()
        {
            CurrentUser = new User();
            Context = new AppletContext { CurrentUser = CurrentUser };
            CompList = new ComponentList();
            ChildDelegates = new List<VisualDelegate>();
            VContext = new VisualContext(this);
            PagePath = System.Configuration.ConfigurationManager.AppSettings["PagePath"] ?? "";
        }

        #region framework members
        public string PagePath { get; set; }
        public ComponentList CompList { get; private set; }
        public User CurrentUser { get; private set; }
        public AppletContext Context { get; private set; }
        public VisualContext VContext { get; private set; }
        public List<VisualDelegate> ChildDelegates { get; private set; }
        public VisualApplet Parent { get; internal set; }

        /// <summary>The page being served for this applet.</summary>
        public Welririx.UI.Web.Controls.Page Page { get; internal set; }

        internal ViewFrame TopFrame { get { return Frames.LastOrDefault(); } }

        protected virtual string PageUrl { get { return ""; } }
        protected virtual Result SetDefaultValues() { return Result.Success; }
        public virtual Result InitView() { return SetViewPage(PageUrl); }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual void CleanUpStateSettings() { Frames.Clear(); }
        public virtual Result GridRearrangeClosed(params object[] args) { return Result.Success; }

        /// <summary>Creates the applet: default values, then its first view.</summary>
        public Result Start() { Result objResult = SetDefaultValues(); return objResult.IsSuccess ? objResult + InitView() : objResult; }
        internal Result RunInitialLoad() { return InitialLoad(); }
        internal void End() { CleanUpStateSettings(); Frames.Clear(); }
        #endregion

        #region state
        public void SaveStateValue(string p_strKey, object p_objValue) { m_dicState[p_strKey] = p_objValue; }
        public object GetStateValue(string p_strKey) { object objValue; return m_dicState.TryGetValue(p_strKey, out objValue) ? objValue : null; }
        public void ClearStateValue(string p_strKey) { m_dicState.Remove(p_strKey); }
        #endregion

        #region components
        public object NewComponent(string p_strMoniker, User p_objUser)
        {
            object objComponent = ServerApplication.NewComponent(p_strMoniker);
            if (objComponent is IBusinessComponent) ((IBusinessComponent)objComponent).CurrentUser = p_objUser;
            return objComponent;
        }
        #endregion

        #region control values
        public object GetControlValue(string p_strName) { return VContext.ControlValues[p_strName]; }

        public object GetControlValueContaining(string p_strPart)
        {
            string strKey = KeyContaining(p_strPart);
            return strKey == null ? null : VContext.ControlValues[strKey];
        }

        public Result SetControlValue(string p_strName, object p_objValue)
        {
            VContext.ControlValues[p_strName] = p_objValue;
            string strBinding;
            if (Page != null && Page.Bindings.TryGetValue(p_strName, out strBinding)) WriteBinding(strBinding, p_objValue);
            return Result.Success;
        }

        public Result SetControlValueContaining(string p_strPart, object p_objValue)
        {
            string strKey = KeyContaining(p_strPart) ?? p_strPart;
            return SetControlValue(strKey, Converter.CastToString(p_objValue));
        }

        public Result SetControlAttribute(string p_strName, string p_strAttribute, object p_objValue)
        {
            return AddCommand(new CmdSetControlAttribute(p_strName, p_strAttribute, p_objValue));
        }

        public string GetDecoratedName(string p_strID) { return p_strID; }

        public Control FindControl(string p_strID) { return Page == null ? null : Welririx.UI.Web.Controls.Page.Find(Page, p_strID); }

        public bool ValidatePageControls() { return Page == null || Page.ValidateEditBoxes(); }

        /// <summary>The control name equal to p_strPart, else the first (in order) that contains it; null when none does.</summary>
        private string KeyContaining(string p_strPart)
        {
            List<string> lstKeys = VContext.ControlValues.Keys.Cast<object>().Select(Converter.CastToString).OrderBy(k => k).ToList();
            return lstKeys.FirstOrDefault(k => k == p_strPart) ?? lstKeys.FirstOrDefault(k => k.Contains(p_strPart));
        }

        /// <summary>Writes a value to the "Component.Property.Path" of a CompList component; false when it has none.</summary>
        internal bool WriteBinding(string p_strBinding, object p_objValue)
        {
            int iDot = p_strBinding.IndexOf('.');
            object objComponent = iDot < 0 ? null : CompList.GetByID(p_strBinding.Substring(0, iDot));
            return objComponent != null && BusinessComponent.SetPath(objComponent, p_strBinding.Substring(iDot + 1), p_objValue);
        }

        internal bool ReadBinding(string p_strBinding, out object p_objValue)
        {
            int iDot = p_strBinding.IndexOf('.');
            object objComponent = iDot < 0 ? null : CompList.GetByID(p_strBinding.Substring(0, iDot));
            p_objValue = objComponent == null ? null : BusinessComponent.GetPath(objComponent, p_strBinding.Substring(iDot + 1));
            return objComponent != null;
        }
        #endregion

        #region views
        public Result SetViewPage(string p_strUrl)
        {
            if (Frames.Count > 0) Frames.RemoveAt(Frames.Count - 1);
            Frames.Add(new ViewFrame(p_strUrl));
            return Result.Success;
        }

        public Result SwapView(string p_strContainerID, string p_strUrl)
        {
            if (TopFrame == null) return new Result(this, 1, ResultSeverity.Error, "No view to swap " + p_strContainerID + " in.");
            TopFrame.Swaps[p_strContainerID] = p_strUrl;
            return Page == null ? Result.Success : Page.LoadSwap(p_strContainerID, p_strUrl);
        }

        public Result OpenModalWindow(string p_strUrl, int p_iWidth, int p_iHeight, string p_strTitle)
        {
            Frames.Add(new ViewFrame(p_strUrl));
            return Result.Success;
        }

        public Result CloseModalView(string p_strCallback, object[] p_objArgs)
        {
            if (Frames.Count < 2) return new Result(this, 4, ResultSeverity.Error, "No modal view to close.");
            Frames.RemoveAt(Frames.Count - 1);
            if (!string.IsNullOrEmpty(p_strCallback)) TopFrame.Pending = () => CallMethod(this, p_strCallback, p_objArgs ?? new object[0]);
            return Result.Success;
        }

        public Result CloseModalView(string p_strCallback) { return CloseModalView(p_strCallback, new object[0]); }

        public Result CloseModalView(bool p_bRefresh) { return CloseModalView(null, null); }
        #endregion

        #region dialogs
        public Result OpenMessageBox(string p_strText, CmdShowMessageBox.MessageBoxType p_enmType, string p_strTitle, string p_strUnused)
        {
            return AddCommand(new CmdShowMessageBox(p_strText, p_enmType, null));
        }

        public Result OpenMessageBox(string p_strText, CmdShowMessageBox.MessageBoxType p_enmType, EventDelegate p_objCallback, CmdShowMessageBox.MessageBoxButton[] p_enmDefaults)
        {
            return AddCommand(new CmdShowMessageBox(p_strText, p_enmType, p_objCallback));
        }

        internal Result AddCommand(ICommand p_objCommand)
        {
            if (TopFrame == null) return new Result(this, 1, ResultSeverity.Error, "No view for " + p_objCommand.GetType().Name + ".");
            if (p_objCommand is CmdShowMessageBox) TopFrame.MessageBox = (CmdShowMessageBox)p_objCommand;
            else TopFrame.Commands.Add(p_objCommand);
            return Result.Success;
        }
        #endregion

        #region child applets
        /// <summary>Opens another applet as a popup; what the user picks there is passed to the callback.</summary>
        public Result CallChildApplet(string p_strMoniker, EventDelegate p_objCallback, params object[] p_objArgs)
        {
            VisualApplet objChild = ServerApplication.NewComponent(p_strMoniker) as VisualApplet;
            if (objChild == null) return new Result(this, 0, ResultSeverity.Error, "Unknown applet " + p_strMoniker);
            objChild.Parent = this;
            ViewFrame objFrame = new ViewFrame("~/Welririx.axd?popup=1") { Child = objChild, ChildCallback = p_objCallback, SourceID = VContext.SourceID, ChildArgs = p_objArgs };
            Frames.Add(objFrame);
            return Result.Success;
        }

        /// <summary>Calls a method of an embedded child applet.</summary>
        public Result CallChildApplet(VisualDelegate p_objChild, string p_strMethod, params object[] p_objArgs)
        {
            return CallMethod(p_objChild.Applet, p_strMethod, p_objArgs);
        }

        public VisualDelegate FindChild(string p_strMoniker) { return ChildDelegates.FirstOrDefault(d => d.Moniker == p_strMoniker); }

        /// <summary>Calls a public method of an applet by name: params object[] methods get the arguments as they are.</summary>
        internal static Result CallMethod(VisualApplet p_objApplet, string p_strMethod, object[] p_objArgs)
        {
            MethodInfo objMethod = p_objApplet.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == p_strMethod && m.ReturnType == typeof(Result))
                .OrderBy(m => Math.Abs(m.GetParameters().Length - p_objArgs.Length)).FirstOrDefault();
            if (objMethod == null) return new Result(p_objApplet, 1, ResultSeverity.Error, "No method " + p_strMethod);
            ParameterInfo[] objParameters = objMethod.GetParameters();
            object[] objCallArgs = objParameters.Length == 1 && objParameters[0].ParameterType == typeof(object[]) ? new object[] { p_objArgs }
                : objParameters.Select((p, i) => i < p_objArgs.Length ? p_objArgs[i] : null).ToArray();
            try { return (Result)objMethod.Invoke(p_objApplet, objCallArgs); }
            catch (TargetInvocationException e) { return new Result(p_objApplet, 4, ResultSeverity.Error, p_strMethod + ": " + e.InnerException.Message); }
        }
        #endregion
    }
}
