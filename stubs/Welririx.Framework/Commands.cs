// Stand-in of the Welririx page commands: each takes effect on the page the user sees next.
using System.Collections;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    public interface ICommand
    {
        void Apply(Page p_objPage, ViewFrame p_objFrame);
    }

    /// <summary>Puts the cursor in a control.</summary>
    public class CmdSetFocus : ICommand
    {
        private readonly string m_strControlID;
        public CmdSetFocus(string p_strControlID) { m_strControlID = p_strControlID; }
        public void Apply(Page p_objPage, ViewFrame p_objFrame) { p_objPage.FocusID = m_strControlID; }
    }
}

namespace Welririx.UI.Web.Events
{
    /// <summary>Shows or hides ("Visible") or enables ("enabled") a control, for as long as its view lasts.</summary>
    public class CmdSetControlAttribute : ICommand
    {
        private readonly string m_strKey;
        private readonly bool m_bValue;
        public CmdSetControlAttribute(string p_strControlID, string p_strAttribute, object p_objValue)
        {
            m_strKey = p_strControlID + "|" + p_strAttribute.ToLowerInvariant();
            m_bValue = Converter.StringToBoolean(Converter.CastToString(p_objValue));
        }
        public void Apply(Page p_objPage, ViewFrame p_objFrame) { p_objFrame.Attributes[m_strKey] = m_bValue; }
    }

    /// <summary>Disables or enables a button.</summary>
    public class CmdSetInternalButtonDisabled : CmdSetControlAttribute
    {
        public CmdSetInternalButtonDisabled(string p_strButtonID, bool p_bDisabled) : base(p_strButtonID, "enabled", !p_bDisabled) { }
    }

    /// <summary>Selects (or deselects) the rows of a grid with the given keys.</summary>
    public class CmdSelectMultipleGridRows : ICommand
    {
        private readonly string m_strGridID;
        private readonly ArrayList m_alKeys;
        private readonly bool m_bSelect;
        public CmdSelectMultipleGridRows(string p_strGridID, ArrayList p_alKeys, bool p_bSelect, bool p_bScroll)
        {
            m_strGridID = p_strGridID;
            m_alKeys = p_alKeys;
            m_bSelect = p_bSelect;
        }
        public void Apply(Page p_objPage, ViewFrame p_objFrame)
        {
            GridState objState = p_objFrame.ControlValues[m_strGridID] as GridState;
            if (objState != null) foreach (object objKey in m_alKeys) objState.SelectRowByKey(objKey, m_bSelect);
        }
    }

    /// <summary>Shows a message beside a control.</summary>
    public class CmdSetValidationMsg : ICommand
    {
        private readonly string m_strControlID;
        private readonly string m_strMessage;
        public CmdSetValidationMsg(string p_strControlID, string p_strMessage) { m_strControlID = p_strControlID; m_strMessage = p_strMessage; }
        public void Apply(Page p_objPage, ViewFrame p_objFrame) { p_objPage.ValidationMessages[m_strControlID] = m_strMessage; }
    }

    /// <summary>A message box: an error to read, or a question whose answer ("Yes", "No", "Cancel") goes to the callback.</summary>
    public class CmdShowMessageBox : ICommand
    {
        public enum MessageBoxType { Error, Information, YesNo, Ask }
        public enum MessageBoxButton { Yes, No, Cancel, NoDefault }

        public CmdShowMessageBox(string p_strText, MessageBoxType p_enmType, EventDelegate p_objCallback)
        {
            Text = p_strText;
            Type = p_enmType;
            Callback = p_objCallback;
        }

        public string Text { get; private set; }
        public MessageBoxType Type { get; private set; }
        public EventDelegate Callback { get; private set; }

        public string[] Answers
        {
            get { return Callback == null ? new string[0] : Type == MessageBoxType.Ask ? new[] { "Yes", "No", "Cancel" } : new[] { "Yes", "No" }; }
        }

        public void Apply(Page p_objPage, ViewFrame p_objFrame) { p_objFrame.MessageBox = this; }
    }
}
