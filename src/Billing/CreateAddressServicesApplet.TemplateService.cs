/*
 * Holds the private helpers of the CreateAddressServices applet that move a template service's
 * data between page controls and business objects. ValidateServiceDefinition loads the chosen
 * service options and rejects account-based services. For a service already in the template it
 * either refuses it or asks whether a duplicate may be loaded, and
 * OnConfirmAllowDuplicateServicesToLoad handles that answer; otherwise it renders the quantity and
 * garbage sections. The SetQtyAtAddress methods read entered quantities back, check each against a
 * range shown in a label, and clear a caller-owned valid flag on failure. Several methods fetch
 * shared components from CompList by key, and every method gathers its outcomes into a Result that
 * later steps test with IsSuccess.
 */
using Welririx.Core;
using Welririx.Core.Business;
using static Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;

namespace Welririx.Billing
{
    /// <summary>
    /// This applet is for providing functionality of CreateAddressServices Page.
    /// </summary>
    public partial class CreateAddressServicesApplet : VisualApplet
    {
        #region Private Methods
        /// <summary>
        /// This method is utilized by a callback through RenderServiceQtyAndGarbageFieldSection.
        /// It sets the newly-defined AddressTemplateGarbageFields's GarbageFieldKey with p_iGarbageFieldKey, 
        /// its AddressTemplateServiceKey with p_objAddressTemplateService's AddressTemplateServiceKey, 
        /// and adds p_objAddressTemplateGarbageField to p_objAddressTemplateService's AddressTemplateGarbageFields.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <param name="p_objAddressTemplateGarbageField">AddressTemplateGarbageField</param>
        /// <param name="p_iGarbageFieldKey">int</param>
        /// <returns>Result</returns>
        private Result SetAddressTemplateGarbageFields(IAddressTemplateService p_objAddressTemplateService, IAddressTemplateGarbageField p_objAddressTemplateGarbageField, Int32 p_iGarbageFieldKey)
        {
            // The result starts as success and gathers each CopyFrom, Clear and Add outcome with
            // +=, so the caller sees a failure from any of these steps in the one returned value.
            Result l_result = Result.Success;
            // A service key above 1 takes the loaded-service path, which first looks for a garbage
            // field already on the service. A key of 1 or less goes to the else branch, which adds
            // the field without looking for a match and without testing the garbage field key.
            if (p_objAddressTemplateService.AddressTemplateServiceKey > 1)
            {
                // On the loaded-service path a garbage field key not above NullDefault.IntDefault
                // skips everything, so nothing is copied or added and Success is returned.
                if (p_iGarbageFieldKey > NullDefault.IntDefault)
                {
                    bool l_blnIsExists = false;
                    //For The LOAD SERVICE to update the grid as well as the quantity data 
                    foreach (IAddressTemplateGarbageField l_objAddressTemplateGarbageField in p_objAddressTemplateService.AddressTemplateGarbageFields)
                    {
                        // Match on the garbage field key. For example, with key 7 and the service
                        // already holding a field for key 7, the passed field is filled from that
                        // entry instead of a second entry for key 7 being added.
                        if (l_objAddressTemplateGarbageField.GarbageField.GarbageFieldKey == p_iGarbageFieldKey)
                        {
                            // The passed object takes the values of the existing entry but is not
                            // added to the collection here, so the service keeps the single entry
                            // it already had.
                            l_result += p_objAddressTemplateGarbageField.CopyFrom(l_objAddressTemplateGarbageField);

                            if (l_result.IsSuccess)
                            {
                                // The items are emptied before the copy so the list ends up
                                // matching the existing entry's items rather than holding
                                // leftovers plus copies. This step and the next run only while
                                // every earlier step succeeded.
                                l_result += p_objAddressTemplateGarbageField.AddressTemplateGarbageItems.Clear();
                            }
                            if (l_result.IsSuccess)
                            {
                                l_result += p_objAddressTemplateGarbageField.AddressTemplateGarbageItems.CopyFrom(l_objAddressTemplateGarbageField.AddressTemplateGarbageItems);
                            }
                            // The flag is set whether or not the copies succeeded, so a failed
                            // copy still prevents the add below. The break stops at the first
                            // matching field.
                            l_blnIsExists = true;
                            break;
                        }
                    }
                    //For the normal add service
                    if (!l_blnIsExists)
                    {
                        // No match was found, so the new field is tied to the garbage field key
                        // and to this service's key before it joins the service's collection.
                        p_objAddressTemplateGarbageField.GarbageField.GarbageFieldKey = p_iGarbageFieldKey;
                        p_objAddressTemplateGarbageField.AddressTemplateService.AddressTemplateServiceKey = p_objAddressTemplateService.AddressTemplateServiceKey;
                        l_result += p_objAddressTemplateService.AddressTemplateGarbageFields.Add(p_objAddressTemplateGarbageField);
                    }
                }
            }
            //For The NEW SERVICE to load the grid as well as the quantity data 
            else
            {
                // New-service path: the field is keyed, linked and added in every case, even when
                // p_iGarbageFieldKey is not above NullDefault.IntDefault.
                p_objAddressTemplateGarbageField.GarbageField.GarbageFieldKey = p_iGarbageFieldKey;
                p_objAddressTemplateGarbageField.AddressTemplateService.AddressTemplateServiceKey = p_objAddressTemplateService.AddressTemplateServiceKey;
                l_result += p_objAddressTemplateService.AddressTemplateGarbageFields.Add(p_objAddressTemplateGarbageField);
            }
            return l_result;
        }

        /// <summary>
        /// This method is utilized by a callback through RenderServiceQtyAndGarbageFieldSection.
        /// It sets the newly-defined AddressTemplateQtyFields's QtyFieldKey with p_iQtyFieldKey, its
        /// AddressTemplateServiceKey with p_objAddressTemplateService's AddressTemplateServiceKey, and 
        /// adds p_objAddressTemplateQtyField to p_objAddressTemplateService's AddressTemplateQuantityFields.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <param name="p_objAddressTemplateQtyField">AddressTemplateQtyField</param>
        /// <param name="p_iQtyFieldKey">int</param>
        /// <returns>Result</returns>
        private Result SetAddressTemplateQtyFields(IAddressTemplateService p_objAddressTemplateService, IAddressTemplateQtyField p_objAddressTemplateQtyField, Int32 p_iQtyFieldKey)
        {
            Result l_result = Result.Success;
            // Same split as SetAddressTemplateGarbageFields. A service key above 1 means look for
            // an existing quantity field first; otherwise the field is added directly in the else
            // branch.
            if (p_objAddressTemplateService.AddressTemplateServiceKey > 1)
            {
                // A quantity field key not above NullDefault.IntDefault on the loaded-service path
                // leaves the service untouched and returns Success.
                if (p_iQtyFieldKey > NullDefault.IntDefault)
                {
                    bool l_blnIsExists = false;
                    //For The LOAD SERVICE to update the grid as well as the quantity data 
                    foreach (IAddressTemplateQtyField l_objAddressTemplateQtyField in p_objAddressTemplateService.AddressTemplateQuantityFields)
                    {
                        // Match on the quantity field key. A match copies the existing field and
                        // its quantity items into p_objAddressTemplateQtyField instead of adding a
                        // duplicate entry for the same key.
                        if (l_objAddressTemplateQtyField.QuantityField.QuantityFieldKey == p_iQtyFieldKey)
                        {
                            l_result += p_objAddressTemplateQtyField.CopyFrom(l_objAddressTemplateQtyField);

                            if (l_result.IsSuccess)
                            {
                                // The items are cleared first so the copied items replace the
                                // current list instead of extending it. This step runs only if the
                                // CopyFrom above succeeded.
                                l_result += p_objAddressTemplateQtyField.AddressTemplateQtyItems.Clear();
                            }
                            if (l_result.IsSuccess)
                            {
                                l_result += p_objAddressTemplateQtyField.AddressTemplateQtyItems.CopyFrom(l_objAddressTemplateQtyField.AddressTemplateQtyItems);
                            }
                            // Marked as found even if a copy failed, so no second entry is added;
                            // only the first match is used.
                            l_blnIsExists = true;
                            break;
                        }
                    }
                    //For the normal add service
                    if (!l_blnIsExists)
                    {
                        // Without a match the field is keyed to p_iQtyFieldKey and linked to this
                        // service's key, then added to the service's quantity fields.
                        p_objAddressTemplateQtyField.QuantityField.QuantityFieldKey = p_iQtyFieldKey;


                        p_objAddressTemplateQtyField.AddressTemplateService.AddressTemplateServiceKey = p_objAddressTemplateService.AddressTemplateServiceKey;
                        l_result += p_objAddressTemplateService.AddressTemplateQuantityFields.Add(p_objAddressTemplateQtyField);
                    }
                }
            }
            //For The NEW SERVICE to load the grid as well as the quantity data 
            else
            {
                // New-service path adds the field unconditionally, whatever the quantity field
                // key.
                p_objAddressTemplateQtyField.QuantityField.QuantityFieldKey = p_iQtyFieldKey;
                p_objAddressTemplateQtyField.AddressTemplateService.AddressTemplateServiceKey = p_objAddressTemplateService.AddressTemplateServiceKey;
                l_result += p_objAddressTemplateService.AddressTemplateQuantityFields.Add(p_objAddressTemplateQtyField);
            }
            return l_result;
        }

        /// <summary>
        /// Sets the AddressTemplateServices of p_iAddressTemplateKey to the AddressTemplateService that matches 
        /// p_iAddressTemplateServiceKey obtained by a call to NewComponent().
        /// </summary>
        /// <param name="p_iAddressTemplateKey">int</param>
        /// <param name="p_iAddressTemplateServiceKey">int</param>
        /// <returns>Result</returns>
        private Result SetAddressTemplateService(int p_iAddressTemplateKey, int p_iAddressTemplateServiceKey)
        {
            Result result = Result.Success;
            // The service object is shared through CompList under m_ADDRESSTEMPLATESERVICE, so
            // this resets the same object that ValidateServiceFieldValues and
            // OnConfirmAllowDuplicateServicesToLoad later fetch by that key.
            IAddressTemplateService AddressTemplateService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
            if (AddressTemplateService != null)
            {
                // Clear runs first so no values from an earlier service remain. The new key and
                // template are applied only when Clear succeeds.
                result += AddressTemplateService.Clear();
                if (result.IsSuccess)
                {
                    AddressTemplateService.AddressTemplateServiceKey = p_iAddressTemplateServiceKey;
                    // When the template key is 1, the service gets only its own key, and the
                    // template key and DisplayOrder stay as Clear left them.
                    if (p_iAddressTemplateKey != 1)
                    {
                        AddressTemplateService.AddressTemplate.AddressTemplateKey = p_iAddressTemplateKey;
                        int l_iMaxDisplayOrder = NullDefault.IntDefault;
                        // The display order comes from GetMaxDisplayOrder. If that call fails,
                        // DisplayOrder is not assigned and the failure travels back in the result.
                        result += GetMaxDisplayOrder(out l_iMaxDisplayOrder);
                        if (result.IsSuccess)
                        {
                            AddressTemplateService.DisplayOrder = l_iMaxDisplayOrder;
                        }
                    }
                }
            }
            else
            {
                // A missing component yields an error result and leaves nothing changed.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in SetAddressTemplateService().");
            }
            return result;
        }

        /// <summary>
        /// Iterates through p_objAddressTemplate's AddressTemplateServices and decrements 
        /// the DisplayOrder of ones greater than p_iDisplayOrderDeleted
        /// </summary>
        /// <param name="p_objAddressTemplate">AddressTemplate</param>
        /// <param name="p_iDisplayOrderDeleted">int</param>
        /// <returns>Result</returns>
        private Result SetDisplayOrderForAddressTemplateServices(IAddressTemplate p_objAddressTemplate, Int32 p_iDisplayOrderDeleted)
        {
            Result result = Result.Success;
            // Nothing happens for an empty collection or for a deleted order of zero or less. The
            // method returns Success in every case.
            if (p_objAddressTemplate.AddressTemplateServices.Count > 0)
            {
                if (p_iDisplayOrderDeleted > 0)
                {
                    foreach (IAddressTemplateService AddressTemplateService in p_objAddressTemplate.AddressTemplateServices)
                    {
                        // Closes the gap left by the deleted position. With orders 1, 3 and 4
                        // remaining after order 2 is removed, the loop turns them into 1, 2 and 3.
                        // A service still carrying order 2 is left unchanged, since only larger
                        // values move down.
                        if (AddressTemplateService.DisplayOrder > p_iDisplayOrderDeleted)
                        {
                            AddressTemplateService.DisplayOrder = AddressTemplateService.DisplayOrder - 1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method is for setting the QtyAtAddress values of the passed AddressTemplateGarbageField's 
        /// children AddressTemplateGarbageItems into these values.
        /// </summary>
        /// <param name="p_bValidData">ref bool</param>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <returns>Result</returns>
        private Result SetQtyAtAddressToAddressTemplateGarbageItems(ref bool p_bValidData, IAddressTemplateService p_objAddressTemplateService)
        {
            // p_bValidData is only ever set to false here, never to true, so the caller must set
            // it to true beforehand and can test it after this and the quantity-item call.
            Result l_result = Result.Success;
            //Only execute this if this garbage field object has global garbage item children
            if (p_objAddressTemplateService.AddressTemplateGarbageFields.Count > 0)
            {
                foreach (IAddressTemplateGarbageField l_objAddressTemplateGarbageField in p_objAddressTemplateService.AddressTemplateGarbageFields)
                {
                    // Pickups are read from the control named ebNumberOfPickups followed by the
                    // field key, for example ebNumberOfPickups12 for key 12. The field's value is
                    // left unchanged when that control gives null.
                    if (GetControlValueContaining("ebNumberOfPickups" + Converter.CastToString(l_objAddressTemplateGarbageField.GarbageField.GarbageFieldKey)) != null)
                    {
                        l_objAddressTemplateGarbageField.NumberOfPickups = Converter.CastToInt(GetControlValueContaining("ebNumberOfPickups" + Converter.CastToString(l_objAddressTemplateGarbageField.GarbageField.GarbageFieldKey)));
                    }
                    foreach (IAddressTemplateGarbageItem l_objAddressTemplateGarbageItem in l_objAddressTemplateGarbageField.AddressTemplateGarbageItems)
                    {
                        // The label beside each garbage item holds its allowed range as text,
                        // found by appending the item key to the label prefix.
                        string l_strRange = Converter.CastToString(GetControlValueContaining("lblGarbageItemField" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey));
                        // Substring drops the first and last characters and Split cuts on the
                        // hyphen, so a label of (2-5) yields "2" and "5". The label text must be
                        // at least two characters long and contain a hyphen for both array
                        // elements to exist.
                        string[] l_strarrResult = l_strRange.Substring(1, l_strRange.Length - 2).Split('-');
                        // A question mark means the range has no upper bound. 9999 stands in as
                        // the ceiling for the numeric comparison, and the message below shows "?"
                        // again.
                        if (l_strarrResult[1] == "?")
                        {
                            l_strarrResult[1] = "9999";
                        }
                        // Inclusive check on the entered value from ebGarbageItemQtyAtAddress plus
                        // the item key. With range 2-5, entries 2 through 5 pass, while 1 or 6
                        // fail.
                        if ((Converter.CastToInt(GetControlValueContaining("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey)) >= Converter.CastToInt(l_strarrResult[0])) && ((Converter.CastToInt(GetControlValueContaining("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey)) <= Converter.CastToInt(l_strarrResult[1]))))
                        {
                            // Within range, a null control value stores NullDefault.IntDefault
                            // instead of a converted number.
                            if (GetControlValueContaining("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey) != null)
                            {
                                l_objAddressTemplateGarbageItem.QuantityAtAddress = Converter.CastToInt(GetControlValueContaining("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey));
                            }
                            else
                            {
                                l_objAddressTemplateGarbageItem.QuantityAtAddress = NullDefault.IntDefault;
                            }
                        }
                        else
                        {
                            // Out of range: the item keeps its old quantity and the shared flag is
                            // cleared. A range message names the control, and the loop carries on
                            // so each bad item gets its own message.
                            p_bValidData = false;
                            // For an open range the message reads, for example, "2 and ?" rather
                            // than showing 9999.
                            if (l_strarrResult[1] == "9999")
                            {
                                l_result += DisplayMessage(m_VALUEOUTOFRANGE, GetDecoratedName("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey), l_strarrResult[0] + " and ?");
                            }
                            else
                            {
                                l_result += DisplayMessage(m_VALUEOUTOFRANGE, GetDecoratedName("ebGarbageItemQtyAtAddress" + l_objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey), l_strarrResult[0] + " and " + l_strarrResult[1]);
                            }
                        }
                    }
                }
            }
            return l_result;
        }

        /// <summary>
        /// This method is for setting the QtyAtAddress values of the passed AddressTemplateQtyItem's children 
        /// AddressTemplateQtyItems into these values.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <param name="p_bValidData">ref bool</param>
        /// <returns>Result</returns>
        private Result SetQtyAtAddressToAddressTemplateQuantityItems(IAddressTemplateService p_objAddressTemplateService, ref bool p_bValidData)
        {
            // Mirrors SetQtyAtAddressToAddressTemplateGarbageItems for quantity items. Ranges are
            // read from lblQtyItemRange plus the item key and values from ebQtyItemAtAddress plus
            // the item key. There is no pickups count here, and the ref flag is again only
            // cleared, never set.
            Result l_result = Result.Success;
            //Only execute this if this qty field object has global qty items children
            if (p_objAddressTemplateService.AddressTemplateQuantityFields.Count > NullDefault.IntDefault)
            {
                foreach (IAddressTemplateQtyField l_objAddressTemplateQtyField in p_objAddressTemplateService.AddressTemplateQuantityFields)
                {
                    foreach (IAddressTemplateQtyItem l_objAddressTemplateQtyItem in l_objAddressTemplateQtyField.AddressTemplateQtyItems)
                    {
                        string l_strRange = Converter.CastToString(GetControlValueContaining("lblQtyItemRange" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey));
                        // Same parsing as the garbage version: a label of (0-?) becomes "0" and
                        // "?", and the "?" is replaced by 9999 just below.
                        string[] l_strarrResult = l_strRange.Substring(1, l_strRange.Length - 2).Split('-');
                        if (l_strarrResult[1] == "?")
                        {
                            l_strarrResult[1] = "9999";
                        }
                        // Inclusive bounds. For example, with range 1-3 an entry of 3 is stored
                        // and 4 is rejected.
                        if ((Converter.CastToInt(GetControlValueContaining("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey)) >= Converter.CastToInt(l_strarrResult[0])) && ((Converter.CastToInt(GetControlValueContaining("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey)) <= Converter.CastToInt(l_strarrResult[1]))))
                        {
                            if (GetControlValueContaining("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey) != null)
                            {
                                l_objAddressTemplateQtyItem.QuantityAtAddress = Converter.CastToInt(GetControlValueContaining("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey));
                            }
                            else
                            {
                                l_objAddressTemplateQtyItem.QuantityAtAddress = NullDefault.IntDefault;
                            }
                        }
                        else
                        {
                            // Out of range: the quantity stays as it was, the caller's flag is
                            // cleared, and a message shows the allowed bounds.
                            p_bValidData = false;
                            if (l_strarrResult[1] == "9999")
                            {
                                l_result += DisplayMessage(m_VALUEOUTOFRANGE, GetDecoratedName("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey), l_strarrResult[0] + " and ?");
                            }
                            else
                            {
                                l_result += DisplayMessage(m_VALUEOUTOFRANGE, GetDecoratedName("ebQtyItemAtAddress" + l_objAddressTemplateQtyItem.QuantityItem.QuantityItemKey), l_strarrResult[0] + " and " + l_strarrResult[1]);
                            }
                        }
                    }
                }
            }
            return l_result;
        }

        /// <summary>
        /// This method is utilized by a callback through ValidateServiceDefinition. This is for sets 
        /// the values of servicefields user inputs if provided, otherwise default value will be inserted.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <param name="p_dDefaultValues">double[]</param>
        /// <returns>Result</returns>
        private Result SetServiceFieldDefaultValues(IAddressTemplateService p_objAddressTemplateService, double[] p_dDefaultValues)
        {
            Result l_result = Result.Success;
            // Each of the three fields is handled only when its control gives a non-null value. A
            // value that converts to NullDefault.DoubleDefault is treated as not entered and
            // replaced by the matching default.
            if (GetControlValueContaining("ebServiceField1") != null)
            {
                if (Converter.CastToDouble(GetControlValueContaining("ebServiceField1")) == NullDefault.DoubleDefault)
                {
                    // Index 0 holds field 1's default, so p_dDefaultValues needs three entries
                    // whenever all three controls are present.
                    p_objAddressTemplateService.ServiceField1Value = p_dDefaultValues[0];
                }
                else
                {
                    p_objAddressTemplateService.ServiceField1Value = Converter.CastToDouble(GetControlValueContaining("ebServiceField1"));
                }
            }
            // Field 2 uses index 1 of the defaults in the same way.
            if (GetControlValueContaining("ebServiceField2") != null)
            {
                if (Converter.CastToDouble(GetControlValueContaining("ebServiceField2")) == NullDefault.DoubleDefault)
                {
                    p_objAddressTemplateService.ServiceField2Value = p_dDefaultValues[1];
                }
                else
                {
                    p_objAddressTemplateService.ServiceField2Value = Converter.CastToDouble(GetControlValueContaining("ebServiceField2"));
                }
            }
            // Field 3 uses index 2 of the defaults in the same way.
            if (GetControlValueContaining("ebServiceField3") != null)
            {
                if (Converter.CastToDouble(GetControlValueContaining("ebServiceField3")) == NullDefault.DoubleDefault)
                {
                    p_objAddressTemplateService.ServiceField3Value = p_dDefaultValues[2];
                }
                else
                {
                    p_objAddressTemplateService.ServiceField3Value = Converter.CastToDouble(GetControlValueContaining("ebServiceField3"));
                }
            }
            return l_result;
        }

        /// <summary>
        /// Iterate through AddTemp services to see if service option selected is one which already exists in template
        /// </summary>
        /// <param name="p_iServiceOptionKey">ServiceOptionKey</param>
        /// <param name="p_iAddressTemplateKey">AddressTemplateKey</param>
        /// <param name="bIsServiceAlreadyExists">ref bool</param>
        /// <returns>Result</returns>
        private Result ValidateExistingAddTempServices(Int32 p_iServiceOptionKey, Int32 p_iAddressTemplateKey, ref bool bIsServiceAlreadyExists)
        {
            Result result = Result.Success;
            // Reset first so a stale true from the caller cannot survive a template with no
            // matching service.
            bIsServiceAlreadyExists = false;
            // The search covers the template shared in CompList under m_ADDRESSTEMPLATE.
            IAddressTemplate AddressTemplate = (CompList.GetByID(m_ADDRESSTEMPLATE)) as IAddressTemplate;
            if (AddressTemplate != null)
            {
                foreach (IAddressTemplateService AddressTemplateService in AddressTemplate.AddressTemplateServices)
                {
                    // A service counts as present when its ServiceOptionsKey equals the selected
                    // key, and the first match ends the loop.
                    if (AddressTemplateService.ServiceOptions.ServiceOptionsKey == p_iServiceOptionKey)
                    {
                        bIsServiceAlreadyExists = true;
                        break;
                    }
                }
            }
            else
            {
                // Without the template the flag stays false and an error result is returned.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in ValidateExistingAddTempServices().");
            }
            return result;
        }

        /// <summary>
        /// This method validates ServiceOptionsKey and load all the information related to Quantity and 
        /// Garbage field into respective grid.
        /// </summary>
        /// <param name="p_objAddressTemplateService">AddressTemplateService</param>
        /// <param name="p_bIsValidServiceDefinition">out bool</param>
        /// <returns>Result</returns>
        private Result ValidateServiceDefinition(IAddressTemplateService p_objAddressTemplateService, out bool p_bIsValidServiceDefinition)
        {
            Result l_result = Result.Success;
            // Stays false unless the not-yet-present path below is reached. The account-based,
            // duplicate, not-found and failure cases therefore all report an invalid definition,
            // including when the duplicate prompt is shown.
            p_bIsValidServiceDefinition = false;
            // A fresh collection is created on each call and filled using the service, district
            // code and class code already set on the service's options.
            IServiceOptionsCollection l_objServiceOptions = NewComponent(m_SERVICEOPTIONSSMoniker, CurrentUser) as IServiceOptionsCollection;
            // This list is read from page state. In the duplicate branch, an empty list means the
            // duplicate is refused outright instead of prompting.
            IList<Int32> l_lstDupSvcAllow = GetStateValue(m_SVAddressAllowsDupSvc) as List<Int32>;
            if (l_objServiceOptions != null)
            {
                l_result += l_objServiceOptions.LoadServices(p_objAddressTemplateService.ServiceOptions.ServiceDefinition.Service, p_objAddressTemplateService.ServiceOptions.ServiceDistrict.Code, p_objAddressTemplateService.ServiceOptions.Class.Code);
                if (l_result.IsSuccess)
                {
                    if (l_objServiceOptions.Count > 0)
                    {
                        // Only the first loaded option is used. Its values overwrite the service's
                        // ServiceOptions, including the key tested next.
                        l_result += p_objAddressTemplateService.ServiceOptions.CopyFrom(l_objServiceOptions[0]);
                        // A key of 1 or less after the copy ends the method without a message.
                        if (l_result.IsSuccess && p_objAddressTemplateService.ServiceOptions.ServiceOptionsKey > 1)
                        {
                            // Account-based services are refused with a message and never reach
                            // the duplicate check.
                            if (p_objAddressTemplateService.ServiceOptions.ServiceDefinition.ServiceCategory == ServiceDefinitionCategory.AccountBased)
                            {
                                l_result += DisplayMessage(m_ACCOUNTBASEDSERVICE, NullDefault.StringDefault, NullDefault.StringDefault);
                            }
                            else
                            {
                                bool bIsServiceAlreadyExists = false;
                                if (l_result.IsSuccess)
                                {
                                    l_result += ValidateExistingAddTempServices(p_objAddressTemplateService.ServiceOptions.ServiceOptionsKey, p_objAddressTemplateService.AddressTemplate.AddressTemplateKey, ref bIsServiceAlreadyExists);
                                }
                                if (l_result.IsSuccess)
                                {
                                    if (!bIsServiceAlreadyExists)
                                    {
                                        if (l_result.IsSuccess)
                                        {
                                            p_bIsValidServiceDefinition = true;
                                            // The flag is set before rendering, so it stays true
                                            // even if rendering fails.
                                            l_result += RenderServiceQtyAndGarbageFieldSection(p_objAddressTemplateService);
                                            // A service whose asset type is neither Quantity nor
                                            // Garbage gets the blank page swapped into the
                                            // quantity and garbage area after the render above.
                                            if (l_result.IsSuccess && !(p_objAddressTemplateService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Quantity) || p_objAddressTemplateService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Garbage)))
                                            {
                                                l_result += SwapView(m_QUANTITYGARBAGEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESBLANKPage);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Container, scale meter and compound meter services, or
                                        // any service when the allowed list is empty, are refused
                                        // with a message. Otherwise a Yes/No box with No as the
                                        // default asks the user, and the answer goes to
                                        // OnConfirmAllowDuplicateServicesToLoad.
                                        if (p_objAddressTemplateService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Container) || p_objAddressTemplateService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.ScaleMeter) || p_objAddressTemplateService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.CompoundMeter) || l_lstDupSvcAllow.Count == 0)
                                        {
                                            l_result += DisplayMessage(m_SERVICEALREADYEXISTS, NullDefault.StringDefault, NullDefault.StringDefault);
                                        }
                                        else
                                        {
                                            //Allow duplicate service if service exists in the Addtemp.
                                            l_result += OpenMessageBox(Strings.LoadLocalString("PromptToAddDuplicateServiceToLoad", this), CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnConfirmAllowDuplicateServicesToLoad), new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.NoDefault });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Loading succeeded but returned no options for this service, district and
                        // class.
                        l_result += DisplayMessage(m_SERVICEDEFNOTFOUND, NullDefault.StringDefault, NullDefault.StringDefault);
                    }
                }
                else
                {
                    l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to Load ServiceOptions in ValidateServiceDefinition().");
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create ServiceOptionsCollection object in ValidateServiceDefinition().");
            }
            return l_result;
        }

        /// <summary>
        /// This method is utilized by a callback through ValidateServiceDefinition
        /// </summary>
        /// <param name="p_objInput">object[]</param>
        /// <returns>Result</returns>
        public Result OnConfirmAllowDuplicateServicesToLoad(params object[] p_objInput)
        {
            Result l_result = Result.Success;
            // The callback receives no service, so it works on the one stored in CompList under
            // m_ADDRESSTEMPLATESERVICE.
            IAddressTemplateService AddressTemplateService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
            if (p_objInput[0] != null)
            {
                // Only an answer of "Yes" renders the sections and updates control visibility. Any
                // other answer, or a null first input, leaves the page as it was. Both calls run,
                // and their results are combined.
                if (Converter.CastToString(p_objInput[0]).Equals("Yes"))
                {
                    //Update services Qty and Garbage Items, if they are being loaded.
                    l_result += RenderServiceQtyAndGarbageFieldSection(AddressTemplateService);
                    l_result += SetControlVisiblityOnLoadServices();

                }
            }
            return l_result;
        }

        /// <summary>
        /// This method encapsulates the actual data-wrangling involved with actually creating AddressServices.
        /// It is called through a CmdShowMessageBox callback method (OnConfirmAllowDuplicateServices).
        /// </summary>
        /// <param name="addressTemplate">IAddressTemplate</param>
        /// <param name="addressServices">IAddressServiceCollection</param>
        /// <param name="allowDuplicateServices">bool</param>
        /// <returns>Result</returns>
        private Result CreateAddressServices(IAddressTemplate addressTemplate, IAddressServiceCollection addressServices, bool allowDuplicateServices)
        {
            Result result = Result.Success;
            // Services are generated first. The page changes only when generation succeeds;
            // otherwise the failed result is returned and the current page stays.
            result += GenerateServicesAtAddress(addressTemplate, addressServices, allowDuplicateServices);
            if (result.IsSuccess)
            {
                // When the current page, kept in state, is the compound meter popup, that modal
                // view is closed before the summary page is shown.
                if (Converter.CastToString(this.GetStateValue(m_SVCurrentPage)).Equals(m_ADDRESSSERVICESCOMPOUNDMETERPOPUPPage))
                {
                    result += CloseModalView("ShowSummaryPage");
                }
                result += ShowSummaryPage();
            }
            return result;
        }

        /// <summary>
        /// This method allows services to be loaded if they exist in the template.
        /// </summary>
        /// <param name="p_objInput">object[]</param>
        /// <returns>Result</returns>
        public Result OnConfirmAllowDuplicateServices(params object[] p_objInput)
        {
            Result l_result = Result.Success;
            IAddressTemplate AddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
            IAddressServiceCollection AddressServices = CompList.GetByID(m_ADDRESSSERVICES) as IAddressServiceCollection;
            if (p_objInput[0] != null)
            {
                // "Cancel" returns Success without creating anything, and a null first input does
                // the same. Any other answer creates services: "Yes" allows duplicates, while, for
                // example, "No" still creates them with duplicates disallowed.
                if (Converter.CastToString(p_objInput[0]).Equals("Cancel"))
                {
                    return l_result;
                }
                l_result = CreateAddressServices(AddressTemplate, AddressServices, (Converter.CastToString(p_objInput[0]).Equals("Yes")));

            }
            return l_result;
        }

        /// <summary>
        /// This method is for validating user input ebServiceFields if validation is required. 
        /// If  validation is not required then exposes the default value.
        /// </summary>
        /// <param name="p_iServiceField">int</param>
        /// <param name="p_bIsValidValue">ref bool</param>
        /// <param name="p_dDefaultServiceField">ref double</param>
        /// <returns>Result</returns>
        private Result ValidateServiceFieldValues(int p_iServiceField, ref bool p_bIsValidValue, ref double p_dDefaultServiceField)
        {
            Result l_result = Result.Success;
            // Starts valid. Only a completed check against the loaded field values can set it to
            // false.
            p_bIsValidValue = true;
            IAddressTemplateService l_objAddressTemplateService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
            if (l_objAddressTemplateService != null)
            {
                bool l_bIsValidate = false; Int32 l_iServiceFieldKey = NullDefault.IntDefault;
                // Picks the validation flag and key for service field 1, 2 or 3. Any other number
                // leaves validation off and the key at NullDefault.IntDefault, so the
                // default-value branch below runs with that key.
                switch (p_iServiceField)
                {
                    case 1:
                        l_bIsValidate = l_objAddressTemplateService.ServiceOptions.ServiceField1.IsValidateValue;
                        l_iServiceFieldKey = l_objAddressTemplateService.ServiceOptions.ServiceField1.ServiceFieldKey;
                        break;

                    case 2:
                        l_bIsValidate = l_objAddressTemplateService.ServiceOptions.ServiceField2.IsValidateValue;
                        l_iServiceFieldKey = l_objAddressTemplateService.ServiceOptions.ServiceField2.ServiceFieldKey;
                        break;

                    case 3:
                        l_bIsValidate = l_objAddressTemplateService.ServiceOptions.ServiceField3.IsValidateValue;
                        l_iServiceFieldKey = l_objAddressTemplateService.ServiceOptions.ServiceField3.ServiceFieldKey;
                        break;

                    default:
                        break;
                }
                bool l_bIsValid = true;
                // Fields marked for validation are checked against their stored values. The others
                // only supply their default through the ref parameter.
                if (l_bIsValidate)
                {
                    string l_strMessage = NullDefault.StringDefault;
                    IServiceFieldValueCollection l_objServiceFieldValueCollection = NewComponent(m_SERVICEFIELDVALUESMoniker, CurrentUser) as IServiceFieldValueCollection;
                    if (l_objServiceFieldValueCollection != null)
                    {
                        // The collection is scoped to this field's key before Load.
                        l_objServiceFieldValueCollection.ServiceField = l_iServiceFieldKey;
                        l_result += l_objServiceFieldValueCollection.Load();
                        if (l_result.IsSuccess)
                        {
                            // The entered value comes from ebServiceField plus the field number,
                            // for example ebServiceField2. CheckServiceFieldValue fills l_bIsValid
                            // and the message text.
                            l_result += CheckServiceFieldValue(l_objServiceFieldValueCollection, Converter.CastToDouble(GetControlValueContaining("ebServiceField" + p_iServiceField)), ref l_bIsValid, ref l_strMessage);
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load ServiceFieldValues in ValidateServiceFieldValues().");
                        }
                        // The invalid-value message is shown only when loading and checking both
                        // succeeded, so a failed load is not also reported as a bad value.
                        if (l_result.IsSuccess && !l_bIsValid)
                        {
                            p_bIsValidValue = false;
                            l_result += DisplayMessage(m_INVALIDSERVICEFIELDVALUE, GetDecoratedName("ebServiceField" + p_iServiceField), l_strMessage);
                        }
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create ServiceFieldValues object in ValidateServiceFieldValues().");
                    }
                }
                else
                {
                    // Without validation, the field is loaded by key and its DefaultValue is
                    // handed back through p_dDefaultServiceField. That ref value stays as the
                    // caller passed it if creating or loading the field fails.
                    IServiceField l_objServiceField = NewComponent(m_SERVICEFIELDMoniker, CurrentUser) as IServiceField;
                    if (l_objServiceField != null)
                    {
                        l_objServiceField.ServiceFieldKey = l_iServiceFieldKey;
                        l_result += l_objServiceField.LoadByKey();
                        if (l_result.IsSuccess)
                        {
                            p_dDefaultServiceField = l_objServiceField.DefaultValue;
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to Load ServiceField in ValidateServiceFieldValues().");
                        }
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create ServiceField object in ValidateServiceFieldValues().");
                    }
                }
            }
            else
            {
                // Without the shared service no validation or default lookup happens,
                // p_bIsValidValue stays true, and an error result is returned.
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in ValidateServiceFieldValues().");
            }
            return l_result;
        }
        #endregion
    }

}
