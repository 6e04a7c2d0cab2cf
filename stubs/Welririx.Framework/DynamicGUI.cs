// Stand-in of the Welririx DynamicGUI: adds controls to a group area at run time. What it adds is recorded
// on the applet's view, so that the same controls, with the values typed into them, are there on the next request.
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class DynamicGUI
    {
        public enum ControlAlignment { TopLeft, Left, Right }

        /// <summary>One recorded call.</summary>
        public class Operation
        {
            public string Kind, ID, Text, Event, Binding, Max, Min, Tooltip;
            public EditBox.TextFormats Format;
            public GroupArea.AutoLayoutStyle Layout;
            public bool IsLink;
        }

        private readonly GroupArea m_objRoot;
        private readonly List<Operation> m_lstOperations;
        private readonly bool m_bReplay;
        private Control m_objParent;

        public DynamicGUI(GroupArea p_objGroupArea)
        {
            m_objRoot = p_objGroupArea;
            m_objParent = p_objGroupArea;
            m_lstOperations = new List<Operation> { new Operation { Kind = "Title", Text = p_objGroupArea.Title } };
            Page objPage = p_objGroupArea.Page as Page;
            if (objPage != null && objPage.Frame != null) objPage.Frame.Dynamic[p_objGroupArea.ID] = m_lstOperations;
        }

        private DynamicGUI(GroupArea p_objGroupArea, List<Operation> p_lstOperations)
        {
            m_objRoot = p_objGroupArea;
            m_objParent = p_objGroupArea;
            m_lstOperations = p_lstOperations;
            m_bReplay = true;
        }

        /// <summary>Adds the recorded controls again.</summary>
        internal static void Replay(GroupArea p_objGroupArea, List<Operation> p_lstOperations)
        {
            p_objGroupArea.Controls.Clear();
            DynamicGUI objGui = new DynamicGUI(p_objGroupArea, p_lstOperations);
            foreach (Operation objOperation in p_lstOperations) objGui.Apply(objOperation);
        }

        private Result Record(Operation p_objOperation)
        {
            if (!m_bReplay) m_lstOperations.Add(p_objOperation);
            return Apply(p_objOperation);
        }

        private Result Apply(Operation p_objOperation)
        {
            Page objPage = m_objRoot.Page as Page;
            Control objControl = null;
            switch (p_objOperation.Kind)
            {
                case "Title": m_objRoot.Title = p_objOperation.Text; return Result.Success;
                case "Default": m_objParent = m_objRoot; return Result.Success;
                case "Parent": m_objParent = Page.Find(m_objRoot, p_objOperation.ID) ?? m_objRoot; return Result.Success;
                case "GroupArea": objControl = new GroupArea { ID = p_objOperation.ID, LayoutStyle = p_objOperation.Layout }; break;
                case "TextTemplate": objControl = new TextTemplate { ID = p_objOperation.ID, Template = p_objOperation.Text }; break;
                case "Label": objControl = new Label { ID = p_objOperation.ID, Text = p_objOperation.Text, Event = p_objOperation.Event, ToolTipText = p_objOperation.Tooltip }; break;
                case "EditBox":
                    objControl = new EditBox
                    {
                        ID = p_objOperation.ID, Binding = p_objOperation.Binding, Format = p_objOperation.Format, MaxValue = p_objOperation.Max,
                        MinValue = p_objOperation.Min, ChangeEvent = p_objOperation.Event, ToolTipText = p_objOperation.Tooltip, IsDynamic = true, Text = p_objOperation.Text
                    };
                    break;
            }
            m_objParent.Controls.Add(objControl);
            if (objPage != null && objPage.Frame != null && (!m_bReplay || !objPage.Frame.ControlValues.Contains(objControl.ID)))
            {
                if (objControl is Label) objPage.Frame.ControlValues[objControl.ID] = Converter.StripMarkup(p_objOperation.Text);
                if (objControl is EditBox) objPage.Frame.ControlValues[objControl.ID] = p_objOperation.Text;
            }
            return Result.Success;
        }

        public void SetToDefaultParent() { Record(new Operation { Kind = "Default" }); }

        public void SetParent(string p_strID) { Record(new Operation { Kind = "Parent", ID = p_strID }); }

        public Result AddGroupArea(GroupArea p_objGroupArea)
        {
            return Record(new Operation { Kind = "GroupArea", ID = p_objGroupArea.ID, Layout = p_objGroupArea.LayoutStyle });
        }

        public Result AddTextTemplate(string p_strID, string p_strTemplate, int p_iWidth, bool p_bNewLine, int p_iColumn = 0, int p_iRow = 0)
        {
            return Record(new Operation { Kind = "TextTemplate", ID = p_strID, Text = p_strTemplate });
        }

        public Result AddLabel(string p_strID, string p_strText, string p_strEvent = "", bool p_bHtml = false, ControlAlignment p_enmAlignment = ControlAlignment.Left,
            bool p_bLink = false, int p_iWidth = 0, string p_strTooltip = "", bool p_bWrap = false)
        {
            return Record(new Operation { Kind = "Label", ID = p_strID, Text = p_strText, Event = p_strEvent, Tooltip = p_strTooltip });
        }

        public Result AddLabel(string p_strID, string p_strText, bool p_bHtml, string p_strEvent, string p_strTooltip, bool p_bWrap, int p_iWidth, int p_iColumn, int p_iRow)
        {
            return Record(new Operation { Kind = "Label", ID = p_strID, Text = p_strText, Event = p_strEvent, Tooltip = p_strTooltip });
        }

        public Result AddEditBox(string p_strID, string p_strValue, bool p_bReadOnly, int p_iMaxLength, string p_strMoniker, string p_strBinding,
            EditBox.TextFormats p_enmFormat, bool p_bEnabled, bool p_bVisible, int p_iWidth, string p_strMaxValue, string p_strMinValue,
            string p_strChangeEvent, string p_strPopupEvent, string p_strMask, string p_strTooltip, int p_iTabIndex, bool p_bRequired,
            short p_sDecimals, int p_iColumn, int p_iRow)
        {
            return Record(new Operation
            {
                Kind = "EditBox", ID = p_strID, Text = p_strValue, Binding = p_strBinding, Format = p_enmFormat, Max = p_strMaxValue,
                Min = p_strMinValue, Event = p_strChangeEvent, Tooltip = p_strTooltip
            });
        }
    }
}
