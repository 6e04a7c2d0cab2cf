/*
 * Builds and saves the service-specific sections of the Create Address Services view for one
 * address template service. RenderServiceQtyAndGarbageFieldSection first swaps in the service
 * field control, then adds the quantity or the garbage section according to the asset type of the
 * service options. The shown sections clear a GroupArea and lay out bulleted labels, integer edit
 * boxes and red min-max range labels through a DynamicGUI on a column and row grid. A service key
 * of 1 is handled as a service not yet saved: its boxes start at each item's default quantity and
 * fresh template item components are attached, while higher keys show quantities already stored at
 * the address. SaveAddressTemplateService pushes the entered values back, then either adds a copy
 * under a newly obtained key or copies onto the matching existing service, and closes the modal
 * view only if every step succeeded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// This class handles all the business logic of the Create Address Services pages.
    /// </summary>    
    public partial class CreateAddressServicesApplet : VisualApplet
    {
        #region Private Methods
        /// <summary>
        /// This method puts the GarbageItems for the selected 
        /// garbage field on the page.
        /// </summary>
        /// <param name="p_dgAddrTmpltServices">DynamicGUI Object</param>
        /// <param name="p_objGarbageItems">GarbageItems for the selected 
        /// garbage field.</param>
        /// <param name="p_objGarbageField">GarbageField object</param>
        /// <param name="p_iGarbageItemLength">GarbageItem Length</param>
        /// <param name="p_iGarbageItemCtrlRowPosition">The control row position.</param>
        /// <param name="p_objAddressTemplateService">AddressTemplateService Object</param>
        /// <returns>Result object</returns>
        private Result RenderGarbageItem(DynamicGUI p_dgAddrTmpltServices, IGarbageItemCollection p_objGarbageItems,
            IGarbageField p_objGarbageField, int p_iGarbageItemLength, int p_iGarbageItemCtrlRowPosition,
            IAddressTemplateService p_objAddressTemplateService)
        {
            // Results are combined with += throughout. Most later steps are gated on
            // result.IsSuccess, so an error stops further controls from being added and is
            // returned to the caller together with any earlier messages.
            Result result = Result.Success;

            // Column 1 is left free. The pickups row puts its caption in column 2 and its edit box
            // in column 3. Each item row uses column 2 for the capacity label, column 3 for the
            // quantity box and column 4 for the range label.
            int iControlColPosition = 2;
            // This template garbage field supplies the value for the Number of Pickups box. In the
            // new-service branch below it also receives one template garbage item per garbage
            // item.
            IAddressTemplateGarbageField objAddressTemplateGarbageField = NewComponent(m_ADDRESSTEMPLATEGARBAGEFIELDMoniker,
                CurrentUser) as IAddressTemplateGarbageField;
            if (objAddressTemplateGarbageField != null)
            {
                // Key 1 marks the unsaved service: SaveAddressTemplateService adds a copy under a
                // new key only for that value. Only then is the pickup count seeded from the
                // garbage field itself. For other keys the count is left to
                // SetAddressTemplateGarbageFields, which is given the template service and the
                // garbage field key.
                if (p_objAddressTemplateService.AddressTemplateServiceKey == 1)
                {
                    objAddressTemplateGarbageField.NumberOfPickups = p_objGarbageField.NumberOfPickups;
                }
                result += SetAddressTemplateGarbageFields(p_objAddressTemplateService, objAddressTemplateGarbageField,
                    p_objGarbageField.GarbageFieldKey);
            }
            else
            {
                // A null component adds an error, and the IsSuccess checks below then skip all
                // rendering for this field.
                result += new Result(this, ResultCodesApplet.NULLComponent,
                    ResultSeverity.Error, "Unable to create object AddressTemplateGarbageField in RenderGarbageItem().");
            }

            if (result.IsSuccess)
            {
                // Controls for this field go into the group area whose ID is gaGarbageField
                // followed by the garbage field key.
                p_dgAddrTmpltServices.SetParent("gaGarbageField" +
                    Converter.CastToString(p_objGarbageField.GarbageFieldKey));

                // The width unit is raised to at least 17, the length of the caption text. With
                // the factor of 10 on the next template this gives a width of 170 or more. For
                // example, an incoming length of 12 becomes 17, giving 170, while a length of 20
                // stays 20, giving 200.
                if ("Number Of Pickups".Length > p_iGarbageItemLength)
                {
                    p_iGarbageItemLength = "Number Of Pickups".Length;
                }

                p_dgAddrTmpltServices.SetParent("gaGarbageField" +
                    Converter.CastToString(p_objGarbageField.GarbageFieldKey));
                // The template ID carries the garbage field key, so every garbage field gets a
                // distinct pickups caption.
                result += p_dgAddrTmpltServices.AddTextTemplate("ttGarbageItemNumberOfPickups" +
                    Converter.CastToString(p_objGarbageField.GarbageFieldKey), "{img:Billing\\Setup\\AddressTemplate\\Bullet2.gif} {0}", p_iGarbageItemLength * 10,
                    false, iControlColPosition, p_iGarbageItemCtrlRowPosition);
                if (result.IsSuccess)
                {
                    // The parent is set to the text template just added so that the label is
                    // placed inside it rather than directly in the group area.
                    p_dgAddrTmpltServices.SetParent("ttGarbageItemNumberOfPickups" + Converter.CastToString(
                        p_objGarbageField.GarbageFieldKey));
                    result += p_dgAddrTmpltServices.AddLabel("lblGarbageItemNumberOfPickups" + Converter.CastToString(
                        p_objGarbageField.GarbageFieldKey), "Number of Pickups", NullDefault.StringDefault, false,
                        DynamicGUI.ControlAlignment.Left, false, 120, "Number of pickups per pay period done for this address garbage field");
                }

                // This moves to column 3 for the pickups edit box on the same row.
                iControlColPosition++;

                // The parent is reset to the field's group area because the label above left the
                // text template as the current parent.
                p_dgAddrTmpltServices.SetParent("gaGarbageField" +
                    Converter.CastToString(p_objGarbageField.GarbageFieldKey));
                if (result.IsSuccess)
                {
                    // The box is a three-character integer box with mask 999 and width 50, bound
                    // to the NumberOfPickups property path under the template garbage field
                    // moniker. Its ID takes the key from the template field's GarbageField object
                    // rather than from p_objGarbageField.
                    result += p_dgAddrTmpltServices.
                        AddEditBox("ebNumberOfPickups" +
                        Converter.CastToString(objAddressTemplateGarbageField.GarbageField.GarbageFieldKey),
                        Converter.CastToString(objAddressTemplateGarbageField.NumberOfPickups), false, 3,
                        m_ADDRESSTEMPLATEGARBAGEFIELDMoniker, "AddressTemplateGarbageField.NumberOfPickups",
                        EditBox.TextFormats.Integer, true, true, 50, "999", NullDefault.StringDefault,
                        NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault,
                        NullDefault.StringDefault, 0, false, NullDefault.ShortDefault, iControlColPosition,
                        p_iGarbageItemCtrlRowPosition);
                }
                // The row position is a by-value parameter, so this advance and those in the loop
                // only order rows within this call. The caller's counter is not changed.
                p_iGarbageItemCtrlRowPosition++;
            }

            // The item rows are skipped entirely if the template field or the pickups row failed.
            if (result.IsSuccess)
            {
                string strTitle;
                string strGarbageItemKey;
                string strQuantityMaxValue;
                string strQuantityMinValue;
                int iQtyAtAddress;
                IAddressTemplateGarbageItem objAddressTemplateGarbageItem;

                // Each garbage item takes one row holding a capacity label, a quantity box and a
                // range label. The column resets to 2 at the start of every item.
                foreach (IGarbageItem objGarbageItem in p_objGarbageItems)
                {
                    iControlColPosition = 2;
                    strTitle = NullDefault.StringDefault;
                    strGarbageItemKey = Converter.CastToString(objGarbageItem.GarbageItemKey);

                    // The width unit only grows. It becomes 11 (the length of "Contents - ") plus
                    // the field's Contents length when that sum is larger. For example, Contents
                    // of 6 characters gives 17, and at 8 units per character the template below is
                    // 136 wide. The same value is reused for every item of this field.
                    if ("Contents - ".Length + p_objGarbageField.Contents.Length > p_iGarbageItemLength)
                    {
                        p_iGarbageItemLength = "Contents - ".Length + p_objGarbageField.Contents.Length;
                    }

                    // Item templates use 8 units per character, against 10 for the pickups
                    // caption. Each template ID carries the item key.
                    result += p_dgAddrTmpltServices.AddTextTemplate("ttGarbageItem" + strGarbageItemKey,
                        "{img:Billing\\Create Address Services\\Bullet2.gif} {0}", p_iGarbageItemLength * 8, false, iControlColPosition, p_iGarbageItemCtrlRowPosition);
                    if (result.IsSuccess)
                    {
                        p_dgAddrTmpltServices.SetParent("ttGarbageItem" + strGarbageItemKey);
                        // The label text is the capacity followed by its unit of measure, and the
                        // same string is passed again in a later argument.
                        result += p_dgAddrTmpltServices.AddLabel("lblGarbageItem" + strGarbageItemKey, 
                            Converter.CastToString(objGarbageItem.Capacity) 
                            + " " + objGarbageItem.CapacityUOM,
                            NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false,
                            NullDefault.IntDefault, Converter.CastToString(objGarbageItem.Capacity) + " " + objGarbageItem.CapacityUOM, true);
                    }

                    // The parent returns to the field's group area so that the edit box and range
                    // label sit beside the template, not inside it.
                    p_dgAddrTmpltServices.SetParent("gaGarbageField" +
                        Converter.CastToString(p_objGarbageField.GarbageFieldKey));
                    iControlColPosition++;

                    // A maximum of 0 means no upper bound. The box limit becomes 99999, and the
                    // range label later shows "?". For example, minimum 1 and maximum 0 give a
                    // limit of 99999 and the label (1-?). The test compares the converted string
                    // with "0".
                    strQuantityMaxValue = (Converter.CastToString(objGarbageItem.MaximumQuantity) == "0") 
                        ? "99999" 
                        : Converter.CastToString(objGarbageItem.MaximumQuantity);
                    strQuantityMinValue = Converter.CastToString(objGarbageItem.MinimumQuantity);

                    // For a saved service (key above 1), the box shows the quantity already stored
                    // at the address, read through GetQtyAtAddressFromAddressTemplateGarbageItem
                    // using the item key, the template field and the service. The box is added
                    // only if that lookup succeeds.
                    if (p_objAddressTemplateService.AddressTemplateServiceKey > 1)
                    {
                        // The value is reset to the default before each lookup, so a value from a
                        // previous item cannot carry over through the ref argument.
                        iQtyAtAddress = NullDefault.IntDefault;
                        result += GetQtyAtAddressFromAddressTemplateGarbageItem(objGarbageItem.GarbageItemKey, ref iQtyAtAddress,
                            objAddressTemplateGarbageField, p_objGarbageField.GarbageFieldKey, p_objAddressTemplateService);
                        if (result.IsSuccess)
                        {
                            // The box is a four-character integer box bounded by the item's
                            // minimum and computed maximum, with the same settings as the
                            // new-service box below.
                            result += p_dgAddrTmpltServices.AddEditBox("ebGarbageItemQtyAtAddress" +
                                Converter.CastToString(objGarbageItem.GarbageItemKey), Converter.CastToString(iQtyAtAddress), false,
                                4, m_ADDRESSTEMPLATEGARBAGEITEMMoniker, "AddressTemplateQtyItem.QuantityAtAddress",
                                EditBox.TextFormats.Integer, true, true, 50, strQuantityMaxValue, strQuantityMinValue,
                                NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault,
                                1, false, 0, iControlColPosition, p_iGarbageItemCtrlRowPosition);
                        }
                    }
                    else
                    {
                        // For the unsaved service, the box starts at the item's default quantity.
                        // A template garbage item linking this item's key and the service key is
                        // then created and added to the template field's collection.
                        result += p_dgAddrTmpltServices.AddEditBox("ebGarbageItemQtyAtAddress" +
                            Converter.CastToString(objGarbageItem.GarbageItemKey),
                            Converter.CastToString(objGarbageItem.DefaultQuantity), false, 4,
                            m_ADDRESSTEMPLATEGARBAGEITEMMoniker, "AddressTemplateQtyItem.QuantityAtAddress", EditBox.TextFormats.Integer,
                            true, true, 50, strQuantityMaxValue, strQuantityMinValue, NullDefault.StringDefault,
                            NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, 1, false, 0,
                            iControlColPosition, p_iGarbageItemCtrlRowPosition);
                        // Set the Garbage item in the address Garbage Item.
                        objAddressTemplateGarbageItem = NewComponent(m_ADDRESSTEMPLATEGARBAGEITEMMoniker, CurrentUser) as IAddressTemplateGarbageItem;
                        // If the component cannot be created, no item is added and nothing is
                        // recorded in result.
                        if (objAddressTemplateGarbageItem != null)
                        {
                            objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey = objGarbageItem.GarbageItemKey;
                            objAddressTemplateGarbageItem.AddressTemplateService.AddressTemplateServiceKey =
                                p_objAddressTemplateService.AddressTemplateServiceKey;
                            result += objAddressTemplateGarbageField.AddressTemplateGarbageItems.Add(objAddressTemplateGarbageItem);
                        }
                    }
                    // The range label and the row advance run only if the box and template item
                    // steps succeeded. A failed item therefore leaves the next item on the same
                    // row.
                    if (result.IsSuccess)
                    {
                        iControlColPosition++;

                        // A maximum of 0 is shown as "?" in the range text. Any other maximum is
                        // shown as its number.
                        if (objGarbageItem.MaximumQuantity == 0)
                        {
                            strTitle = "?";
                        }
                        else
                        {
                            strTitle = Converter.CastToString(objGarbageItem.MaximumQuantity);
                        }
                        // The label text carries inline font markup. For minimum 2 and maximum 10
                        // it renders a red "(2-10)" in column 4.
                        result += p_dgAddrTmpltServices.AddLabel("lblGarbageItemField" + strGarbageItemKey, string.Concat("<font color=red>(", 
                        Converter.CastToString(objGarbageItem.MinimumQuantity), "-", strTitle, ")</font>"), true,
                        NullDefault.StringDefault, NullDefault.StringDefault, true, 50, iControlColPosition, p_iGarbageItemCtrlRowPosition);
                    
                        // Each completed item moves the next item down one row.
                        p_iGarbageItemCtrlRowPosition++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method draws the quantity fields section on the page.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <returns>Result object</returns>
        private Result RenderQtyFieldsSection(IAddressTemplateService p_objAddressTemplateService)
        {
            // The section starts successful, and each failure below adds an error describing the
            // step that failed.
            Result result = Result.Success;

            // The collection is restricted to the service options key of this template service
            // before Load, so only that service's quantity fields are read.
            IQuantityFieldCollection colQuantityFields = NewComponent(m_QUANTITYFIELDSMoniker, CurrentUser) as IQuantityFieldCollection;
            if (colQuantityFields != null)
            {
                colQuantityFields.ServiceOptions = p_objAddressTemplateService.ServiceOptions.ServiceOptionsKey;
                result += colQuantityFields.Load();
                if (result.IsSuccess)
                {
                    // When fields exist, the quantity item control is swapped in and drawn. When
                    // there are none, an unsaved service (key 1 or lower) gets the blank page,
                    // while a saved service keeps whatever control is currently in that slot.
                    if (colQuantityFields.Count > 0)
                    {
                        // The control path is built from PagePath, a slash and the control
                        // constant. The group area looked up next belongs to this swapped-in
                        // control.
                        result += SwapView(m_QUANTITYGARBAGEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESADDRESSTEMPLATEQUANTITYITEMASCX);
                        if (result.IsSuccess)
                        {
                            // The group area is looked up only after the swap, since it is found
                            // through the control just loaded. If it is missing, a CONTROLNotFound
                            // error is added.
                            GroupArea objGroupArea = FindControl(m_GARBAGEQUANTITYFIELDGroupArea) as GroupArea;
                            if (objGroupArea != null)
                            {
                                // Row and length counters start at NullDefault.IntDefault. The two
                                // lengths are then filled by GetLengthForQuantityField through
                                // ref.
                                int iQtyFieldCtrlRowPosition = NullDefault.IntDefault;
                                int iMaxLenOfQtyField = NullDefault.IntDefault;
                                int iMaxLenOfQtyItem = NullDefault.IntDefault;
                                objGroupArea.Title = "QUANTITY FIELDS";
                                objGroupArea.IconUrl = "Billing\\Create Address Services\\32x32_QuantityFields.gif";
                                // Existing child controls are cleared so that drawing again
                                // replaces the previous fields instead of appending to them.
                                objGroupArea.Controls.Clear();
                                DynamicGUI dgAddrTmpltServices = new DynamicGUI(objGroupArea);
                                dgAddrTmpltServices.SetToDefaultParent();
                                // GetLengthForQuantityField measures the longest field and item
                                // texts. Their lengths scale the template widths in
                                // RenderQuantityField and RenderQuantityItems.
                                result += GetLengthForQuantityField(colQuantityFields, ref iMaxLenOfQtyField, ref iMaxLenOfQtyItem);
                                if (result.IsSuccess)
                                {
                                    // Rendering runs only if the length measurement succeeded.
                                    result += RenderQuantityField(dgAddrTmpltServices, colQuantityFields, iMaxLenOfQtyField,
                                        iQtyFieldCtrlRowPosition, iMaxLenOfQtyItem, p_objAddressTemplateService);
                                }
                            }
                            else
                            {
                                result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error,
                                    "Null Control gaAddrTmpltServices in RenderQuantityFieldSection().");
                            }
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                "Unable to swap CreateAddressServicesQuantityGarbageItems.ascx page in RenderQuantityFieldSection().");
                        }
                    }
                    else
                    {
                        // This check only picks the blank page for an unsaved service. A saved
                        // service with no quantity fields keeps its current view.
                        if (p_objAddressTemplateService.AddressTemplateServiceKey <= 1)
                        {
                            result += SwapView(m_QUANTITYGARBAGEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESBLANKPage);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Unable to load Quantity Fields in RenderQuantityFieldSection().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent,
                    ResultSeverity.Error, "Unable to create QuantityFieldCollection object in RenderQuantityFieldSection().");
            }
            return result;
        }

        /// <summary>
        /// This method puts the quantity field on the page.
        /// </summary>
        /// <param name="p_dgAddrTmpltServices">DynamicGUI</param>
        /// <param name="p_objQuantityFields">QuantityFields</param>
        /// <param name="p_iQtyFieldLength">QuantityField Length</param>
        /// <param name="p_iQtyFieldCtrlRowPosition">Row position of control.</param>
        /// <param name="p_iQtyItemLength">The quantity item length.</param>
        /// <param name="p_objAddressTemplateService">The address template service.</param>
        /// <returns>Result object</returns>
        private Result RenderQuantityField(DynamicGUI p_dgAddrTmpltServices, IQuantityFieldCollection p_objQuantityFields,
            int p_iQtyFieldLength, int p_iQtyFieldCtrlRowPosition, int p_iQtyItemLength,
            IAddressTemplateService p_objAddressTemplateService)
        {
            // Every field in the collection is drawn. Errors accumulate in result, and the loop
            // carries on to later fields even after a failure.
            Result result = Result.Success;
            int iControlColPosition;
            int iControlRowPosition;
            string strQtyFieldKey;
            GroupArea objGroupAreaTitle, objGroupArea;
            IQuantityItemCollection colQuantityItems;
            // Each quantity field gets two sibling group areas: a title area gaQtyFieldT followed
            // by the key, and a two-column body area gaQtyField followed by the key, which holds
            // the field's items.
            foreach (IQuantityField objQuantityField in p_objQuantityFields)
            {
                iControlColPosition = 1;
                // The item row counter restarts for each field because each field's items live in
                // their own body group area.
                iControlRowPosition = NullDefault.IntDefault;
                strQtyFieldKey = Converter.CastToString(objQuantityField.QuantityFieldKey);

                // The default parent is restored before each group area is added, so the area sits
                // at the top level of the section rather than inside the previous field's areas.
                p_dgAddrTmpltServices.SetToDefaultParent();
                objGroupAreaTitle = new GroupArea();
                objGroupAreaTitle.ID = "gaQtyFieldT" + strQtyFieldKey;
                result += p_dgAddrTmpltServices.AddGroupArea(objGroupAreaTitle);

                p_dgAddrTmpltServices.SetParent("gaQtyFieldT" + strQtyFieldKey);
                // The title template is 9 units wide per character of the longest field text and
                // sits in column 1. The same row value is used for every field because each title
                // has its own group area.
                result += p_dgAddrTmpltServices.AddTextTemplate("ttQtyField" + strQtyFieldKey,
                    "{img:BulletImage.gif}{0}", p_iQtyFieldLength * 9, false, iControlColPosition, p_iQtyFieldCtrlRowPosition);
                if (result.IsSuccess)
                {
                    // The title label is placed inside the title text template.
                    p_dgAddrTmpltServices.SetParent("ttQtyField" + strQtyFieldKey);
                    // Output label
                    if (objQuantityField.Description.Equals(NullDefault.StringDefault))
                    {
                        result += p_dgAddrTmpltServices.AddLabel("lblQtyField" + strQtyFieldKey, objQuantityField.Title,
                            NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault,
                            objQuantityField.Title, true);
                    }
                    else
                    {
                        result += p_dgAddrTmpltServices.AddLabel("lblQtyField" + strQtyFieldKey,
                            objQuantityField.Title + " - " + objQuantityField.Description, NullDefault.StringDefault,
                            false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault,
                            objQuantityField.Title + " - " + objQuantityField.Description, true);
                    }
                }

                iControlColPosition++;

                // The default parent is restored again so that the body area becomes a sibling of
                // the title area, not its child.
                p_dgAddrTmpltServices.SetToDefaultParent();
                objGroupArea = new GroupArea();
                objGroupArea.ID = "gaQtyField" + strQtyFieldKey;
                // The TwoColumn layout style is set before the area is added to the DynamicGUI.
                objGroupArea.LayoutStyle = GroupArea.AutoLayoutStyle.TwoColumn;
                result += p_dgAddrTmpltServices.AddGroupArea(objGroupArea);

                // The items of this field are added under the body area.
                p_dgAddrTmpltServices.SetParent("gaQtyField" + strQtyFieldKey);
                // A new item collection is created for each field and filtered by that field's key
                // before Load.
                colQuantityItems = NewComponent(m_QUANTITYITEMSMoniker, CurrentUser) as IQuantityItemCollection;
                if (colQuantityItems != null)
                {
                    colQuantityItems.QuantityField = objQuantityField.QuantityFieldKey;
                    result += colQuantityItems.Load();
                    if (result.IsSuccess)
                    {
                        // A field with no items keeps an empty body area under its title.
                        if (colQuantityItems.Count > 0)
                        {
                            // The field key is passed as a string, which RenderQuantityItems uses
                            // in parent IDs and converts back to an int for the template helpers.
                            result += RenderQuantityItems(p_dgAddrTmpltServices, colQuantityItems, iControlRowPosition,
                                p_iQtyItemLength,
                                Converter.CastToString(objQuantityField.QuantityFieldKey),
                                p_objAddressTemplateService);
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                            "Unable to load QuantityItems in RenderQuantityField().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent,
                        ResultSeverity.Error, "Unable to create QuantityItemCollection object in RenderQuantityField().");
                }

            }

            return result;
        }

        /// <summary>
        /// This method puts the QuantityItems for the selected 
        /// quantity field on the page.
        /// </summary>
        /// <param name="p_dgAddrTmpltServices">DynamicGUI Object</param>
        /// <param name="p_objQuantityItems">QuantityItem Object</param>
        /// <param name="p_iQtyItemCtrlRowPosition">
        /// The control row position.
        /// </param>
        /// <param name="p_iQtyItemLength">QuantityItem Length</param>
        /// <param name="p_sQtyFieldKey">The quantity field key.</param>
        /// <param name="p_objAddressTemplateService">The address template service.</param>
        /// <returns>Result object.</returns>
        private Result RenderQuantityItems(DynamicGUI p_dgAddrTmpltServices, IQuantityItemCollection p_objQuantityItems,
            int p_iQtyItemCtrlRowPosition, int p_iQtyItemLength, string p_sQtyFieldKey,
            IAddressTemplateService p_objAddressTemplateService)
        {
            // The structure follows the garbage item rendering: a template quantity field is
            // created first, then each item gets one row.
            Result result = Result.Success;

            // This template quantity field is passed to the quantity lookup for saved services and
            // collects new template quantity items for an unsaved one.
            IAddressTemplateQtyField objAddressTemplateQtyField = NewComponent(m_ADDRESSTEMPLATEQTYFIELDMoniker,
                CurrentUser) as IAddressTemplateQtyField;
            if (objAddressTemplateQtyField != null)
            {
                // SetAddressTemplateQtyFields receives the service, the template field and the
                // field key converted back to an int.
                result += SetAddressTemplateQtyFields(p_objAddressTemplateService, objAddressTemplateQtyField,
                    Converter.CastToInt(p_sQtyFieldKey));
            }
            else
            {
                // Without the component, an error is added and no item rows are drawn.
                result += new Result(this, ResultCodesApplet.NULLComponent,
                    ResultSeverity.Error, "Unable to create AddressTemplateQtyField in RenderQuantityItems().");
            }

            if (result.IsSuccess)
            {
                int iControlColPosition;
                string strTitle;
                string strQuantityItemKey;
                string strQuantityMaxValue;
                string strQuantityMinValue;
                int iQtyAtAddress;
                IAddressTemplateQtyItem objAddressTemplateQtyItem;

                // Each quantity item takes one row: a title label in column 2, a quantity box in
                // column 3 and a range label in column 4.
                foreach (IQuantityItem objQuantityItem in p_objQuantityItems)
                {
                    iControlColPosition = 2;
                    strTitle = NullDefault.StringDefault;
                    strQuantityItemKey = Converter.CastToString(objQuantityItem.QuantityItemKey);

                    // The template is 9 units wide per character of the longest item text measured
                    // for the section.
                    result += p_dgAddrTmpltServices.AddTextTemplate("ttQtyItem" + strQuantityItemKey,
                        "{img:Billing\\Create Address Services\\Bullet2.gif} {0}", p_iQtyItemLength * 9, false, iControlColPosition, p_iQtyItemCtrlRowPosition);
                    if (result.IsSuccess)
                    {
                        p_dgAddrTmpltServices.SetParent("ttQtyItem" + strQuantityItemKey);
                        // The item title label is placed inside its text template with width 0,
                        // and the title is passed again in a later argument.
                        result += p_dgAddrTmpltServices.AddLabel("lblQtyItem" + strQuantityItemKey,
                            objQuantityItem.Title, NullDefault.StringDefault, false,
                            DynamicGUI.ControlAlignment.Left, false, 0, objQuantityItem.Title, true);
                    }

                    // The parent returns to the field's body area, named from p_sQtyFieldKey, for
                    // the box and range label.
                    p_dgAddrTmpltServices.SetParent("gaQtyField" + p_sQtyFieldKey);
                    iControlColPosition++;

                    // A maximum of 0 again means no upper bound, so the box limit becomes 99999.
                    strQuantityMaxValue = (Converter.CastToString(objQuantityItem.MaximumQuantity) == "0")
                        ? "99999" : Converter.CastToString(objQuantityItem.MaximumQuantity);
                    strQuantityMinValue = Converter.CastToString(objQuantityItem.MinimumQuantity);

                    // For a saved service the stored quantity at the address is shown. For key 1
                    // or lower the item's default quantity is shown and a template item is
                    // attached.
                    if (p_objAddressTemplateService.AddressTemplateServiceKey > 1)
                    {
                        // The value is reset before each lookup so that no value from the previous
                        // item is reused.
                        iQtyAtAddress = NullDefault.IntDefault;
                        result += GetQtyAtAddressFromAddressTemplateQtyItem(objQuantityItem.QuantityItemKey, ref iQtyAtAddress,
                            objAddressTemplateQtyField, Converter.CastToInt(p_sQtyFieldKey), p_objAddressTemplateService);
                        if (result.IsSuccess)
                        {
                            // The box takes "Title-Description" of the item in a later argument.
                            // For example, title "Bins" with description "Blue" gives "Bins-Blue".
                            result += p_dgAddrTmpltServices.AddEditBox("ebQtyItemAtAddress" + strQuantityItemKey,
                                Converter.CastToString(iQtyAtAddress), false, 4, m_ADDRESSTEMPLATEQTYITEMMoniker,
                                "AddressTemplateQtyItem.QuantityAtAddress", EditBox.TextFormats.Integer, true, true, 50,
                                strQuantityMaxValue, strQuantityMinValue, NullDefault.StringDefault, NullDefault.StringDefault,
                                NullDefault.StringDefault, (objQuantityItem.Title + "-" +
                                    objQuantityItem.Description), 1, false, 0, iControlColPosition, p_iQtyItemCtrlRowPosition);
                        }
                    }
                    else
                    {
                        // This box starts at the item's default quantity, with the same bounds and
                        // settings as the saved-service box.
                        result += p_dgAddrTmpltServices.AddEditBox("ebQtyItemAtAddress" + strQuantityItemKey,
                            Converter.CastToString(objQuantityItem.DefaultQuantity), false, 4,
                            m_ADDRESSTEMPLATEQTYITEMMoniker, "AddressTemplateQtyItem.QuantityAtAddress", EditBox.TextFormats.Integer,
                            true, true, 50, strQuantityMaxValue, strQuantityMinValue, NullDefault.StringDefault,
                            NullDefault.StringDefault, NullDefault.StringDefault, (objQuantityItem.Title + "-" +
                                objQuantityItem.Description), 1, false, 0,
                            iControlColPosition, p_iQtyItemCtrlRowPosition);
                        // Set the Quantity item in the address QuantityItem Item.
                        objAddressTemplateQtyItem = NewComponent(m_ADDRESSTEMPLATEQTYITEMMoniker, CurrentUser) as IAddressTemplateQtyItem;
                        // If the component cannot be created, the item is not attached to the
                        // template field and no error is added.
                        if (objAddressTemplateQtyItem != null)
                        {
                            objAddressTemplateQtyItem.QuantityItem.QuantityItemKey = objQuantityItem.QuantityItemKey;
                            objAddressTemplateQtyItem.AddressTemplateService.AddressTemplateServiceKey =
                                p_objAddressTemplateService.AddressTemplateServiceKey;
                            result += objAddressTemplateQtyField.AddressTemplateQtyItems.Add(objAddressTemplateQtyItem);
                        }
                    }
                    if (result.IsSuccess)
                    {
                        iControlColPosition++;

                        // A maximum of 0 shows "?" in the range label. Otherwise the number itself
                        // is shown, giving for example "(0-?)" or "(1-5)".
                        if (objQuantityItem.MaximumQuantity == 0)
                        {
                            strTitle = "?";
                        }
                        else
                        {
                            strTitle = Converter.CastToString(objQuantityItem.MaximumQuantity);
                        }
                        p_dgAddrTmpltServices.SetParent("gaQtyField" + p_sQtyFieldKey);
                        // This is the red range label in column 4 of the current row.
                        result += p_dgAddrTmpltServices.AddLabel("lblQtyItemRange" + strQuantityItemKey,
                            string.Concat("<font color=red>(", Converter.CastToString(objQuantityItem.MinimumQuantity),
                                "-", strTitle, ")</font>"),
                            true, NullDefault.StringDefault, NullDefault.StringDefault, true, 50, iControlColPosition, p_iQtyItemCtrlRowPosition);

                        // The row advances only after a fully successful item. A failed item
                        // leaves the next item on the same row.
                        p_iQtyItemCtrlRowPosition++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method puts the service definition assets and service field on the 
        /// page.        
        /// </summary>
        /// <returns>Result object</returns>
        private Result RenderServiceFieldsSection()
        {
            // The section is drawn through a swapped-in user control. If the swap fails, its
            // result is returned and nothing else is drawn.
            Result result = Result.Success;

            // The service field control is loaded from PagePath plus the control constant into the
            // service field slot.
            result += SwapView(m_SERVICEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESSERVICEFIELDASCX);
            if (result.IsSuccess)
            {
                // The group area belongs to the control just swapped in. If it is missing, a
                // CONTROLNotFound error is added.
                GroupArea objGroupArea = FindControl(m_SERVICEFIELDGroupArea) as GroupArea;
                if (objGroupArea != null)
                {
                    objGroupArea.Title = "SERVICE FIELDS";
                    objGroupArea.IconUrl = "Billing\\Create Address Services\\32x32_ServiceFields.gif";
                    // Previous children are cleared so that redrawing does not duplicate service
                    // fields.
                    objGroupArea.Controls.Clear();
                    DynamicGUI dgAddrTmpltServices = new DynamicGUI(objGroupArea);
                    dgAddrTmpltServices.SetToDefaultParent();
                    // CreateServiceField adds the actual service field controls through a
                    // DynamicGUI rooted at this group area.
                    result += CreateServiceField(dgAddrTmpltServices);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.CONTROLNotFound,
                        ResultSeverity.Error, "Null Control gaAddrTmpltServices in RenderServiceFieldsSection().");
                }
            }
            return result;
        }

        /// <summary>
        /// this method gets the service definition assets.        
        /// </summary>
        /// <returns>Result</returns>
        private Result RenderServiceQtyAndGarbageFieldSection(IAddressTemplateService p_objAddressTemplateService)
        {
            Result result = Result.Success;

            // Service fields are always drawn first. If they fail, neither asset section is drawn.
            result += RenderServiceFieldsSection();
            if (result.IsSuccess)
            {
                // Quantity and garbage asset types each add their own section. Any other asset
                // type shows only the service fields.
                if (p_objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Quantity)
                {
                    result += RenderQtyFieldsSection(p_objAddressTemplateService);
                }
                else if (p_objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Garbage)
                {
                    result += RenderGarbageFieldsSection(p_objAddressTemplateService);
                }
            }
            return result;
        }

        /// <summary>
        /// This method saves the address template service  setup.
        /// </summary>
        /// <param name="p_objAddressTemplateService">Address Template Service</param>
        /// <param name="p_dDefaultValues">The default values.</param>
        /// <returns>Result object</returns>
        private Result SaveAddressTemplateService(IAddressTemplateService p_objAddressTemplateService,
            double[] p_dDefaultValues)
        {
            Result result = Result.Success;
            // bContinueApply starts true and is passed by ref to the asset-specific save helpers,
            // which can clear it. When it is cleared, nothing is written to the address template
            // and the modal view stays open, even though result may still report success.
            bool bContinueApply = true;

            // Set service field default value.
            result += SetServiceFieldDefaultValues(p_objAddressTemplateService, p_dDefaultValues);

            // Garbage item quantities are pushed only for the garbage asset type and only if the
            // service field defaults were set successfully.
            if (result.IsSuccess)
            {
                if (p_objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Garbage)
                {
                    // Save garbage items.
                    result += SetQtyAtAddressToAddressTemplateGarbageItems(ref bContinueApply, p_objAddressTemplateService);
                }
            }
            // This is a separate check, so at most one of the two asset branches runs for a given
            // asset type.
            if (result.IsSuccess)
            {
                if (p_objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Quantity)
                {
                    // Save quantity fields.
                    result += SetQtyAtAddressToAddressTemplateQuantityItems(p_objAddressTemplateService, ref bContinueApply);
                }
            }
            if (result.IsSuccess)
            {
                // The address template is fetched from CompList by the m_ADDRESSTEMPLATE ID. If it
                // is absent, an error is added and the view is not closed.
                if (bContinueApply)
                {
                    // Get AddressTemplate object
                    IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                    if (objAddressTemplate != null)
                    {
                        // Key 1 is the unsaved service. A new component receives a copy of it and
                        // is added to the template's service collection. Any other key updates the
                        // existing entry in place.
                        if (p_objAddressTemplateService.AddressTemplateServiceKey == 1)
                        {
                            IAddressTemplateService objNewAddressTemplateService = NewComponent(m_ADDRESSTEMPLATESERVICEMoniker,
                                    CurrentUser) as IAddressTemplateService;
                            if (objNewAddressTemplateService != null)
                            {
                                // CopyFrom fills the fresh component from the edited service. The
                                // key is replaced right after.
                                result += objNewAddressTemplateService.CopyFrom(p_objAddressTemplateService);
                            }
                            else
                            {
                                // If creation fails, this error makes result unsuccessful, so the
                                // key assignment and the add below are skipped.
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                    "Unable to create AddressTemplateService object in SaveAddressTemplateService().");
                            }
                            // Get new key.
                            int iNewKey;
                            // The new key comes back through out from
                            // GetMaxAddressTemplateServiceKey. It is assigned only if every step
                            // so far succeeded.
                            result += GetMaxAddressTemplateServiceKey(out iNewKey);
                            if (result.IsSuccess)
                            {
                                // Once it has the new key, the copy is no longer treated as the
                                // unsaved service by the key checks in this class.
                                objNewAddressTemplateService.AddressTemplateServiceKey = iNewKey;
                                // Garbage fields and items, then quantity fields and items, are
                                // copied from the edited service. The quantity copy runs only
                                // after the garbage copy succeeds.
                                result += GetAddressTemplateGarbageFieldsAndItems(objNewAddressTemplateService,
                                    p_objAddressTemplateService.AddressTemplateGarbageFields);
                                if (result.IsSuccess)
                                {
                                    result += GetAddressTemplateQtyFieldsAndItems(objNewAddressTemplateService,
                                        p_objAddressTemplateService.AddressTemplateQuantityFields);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                // The new service joins the template's collection only after the
                                // copy, the key and both field copies have succeeded.
                                result += objAddressTemplate.AddressTemplateServices.Add(objNewAddressTemplateService);
                            }
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                // The search stops at the first entry whose key matches. If none
                                // matches, nothing is updated, but the modal view is still closed
                                // below.
                                foreach (IAddressTemplateService objAddrTmpltService in objAddressTemplate.AddressTemplateServices)
                                {
                                    if (objAddrTmpltService.AddressTemplateServiceKey == p_objAddressTemplateService.AddressTemplateServiceKey)
                                    {
                                        // The matching entry is overwritten from the edited
                                        // service before its garbage fields are copied.
                                        result += objAddrTmpltService.CopyFrom(p_objAddressTemplateService);
                                        if (result.IsSuccess)
                                        {
                                            result += GetAddressTemplateGarbageFieldsAndItems(objAddrTmpltService,
                                                          p_objAddressTemplateService.AddressTemplateGarbageFields);
                                        }
                                        // A failed copy stops the search without copying quantity
                                        // fields.
                                        if (!result.IsSuccess)
                                        {
                                            break;
                                        }
                                        // Quantity fields and items are copied last, and the break
                                        // ends the search after the first match.
                                        result += GetAddressTemplateQtyFieldsAndItems(objAddrTmpltService,
                                                   p_objAddressTemplateService.AddressTemplateQuantityFields);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                            "Null object AddressTemplate in CompList in SaveAddressTemplateService().");
                    }
                    // The modal view is closed only when every step succeeded. The close call
                    // passes the event name and a one-element array holding an empty string.
                    if (result.IsSuccess)
                    {
                        result += CloseModalView("OnCloseAddEditAddressTemplateService",
                            new object[] { String.Empty });
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
