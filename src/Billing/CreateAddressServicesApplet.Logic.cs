/*
 * Creates address-service components from an address template and drives the page that shows the
 * outcome. PopulateAddressServices walks the template's services and builds a new address service
 * for each; depending on the service's asset type it hands off to the quantity or garbage
 * populators, which in turn build each field's items and total their quantities. Other methods
 * load and validate a template by ID, clear template data from the form, copy template quantity or
 * garbage fields between services, render service-field inputs and build the generation summary.
 * Every method adds each step's Result into one running Result with +=, so a later IsSuccess check
 * sees any earlier failure.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
	/// <summary>
	/// Defines the CreateAddressServicesApplet class.
	/// </summary>
	public partial class CreateAddressServicesApplet:VisualApplet
	{
		#region Logical Functions

		/// <summary>
		/// Builds one address garbage field per garbage field on the template service and adds it
		/// to the given address service. Each field's items are built first, so its
		/// QuantityAtAddress total is set before it is added. Because result is cumulative, once
		/// any field or item fails, no later field is added, though the loop keeps building them;
		/// only a null component stops the loop outright.
		/// </summary>
		private Result PopulateAddressGarbageFields(IAddressService p_objAddressService, IAddressTemplateService p_objAddressTemplateService)
		{
			Result result = Result.Success;

			IAddressGarbageField objAddressGarbageField;

			foreach (IAddressTemplateGarbageField objAddressTemplateGarbageField in p_objAddressTemplateService.AddressTemplateGarbageFields)
			{
				objAddressGarbageField = NewComponent(m_ADDRESSGARBAGEFIELDMoniker, this.CurrentUser) as IAddressGarbageField;

				if (objAddressGarbageField != null)
				{
					objAddressGarbageField.AddressService.AddressServiceKey = objAddressTemplateGarbageField.AddressTemplateService.AddressTemplateServiceKey;
					objAddressGarbageField.GarbageField.GarbageFieldKey = objAddressTemplateGarbageField.GarbageField.GarbageFieldKey;
					objAddressGarbageField.NumberOfPickups = objAddressTemplateGarbageField.NumberOfPickups;
					//don't copy over timestamps

					result += PopulateAddressGarbageItems(objAddressGarbageField, objAddressTemplateGarbageField);
	
					// Checks the running result, so a failure in an earlier field also blocks this
					// one from being added.
					if (result.IsSuccess)
					{
						result += p_objAddressService.AddressGarbageFields.Add(objAddressGarbageField);
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressGarbageField object in PopulateAddressGarbageFields().");
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Copies every template garbage item onto the address garbage field and sums their
		/// QuantityAtAddress values into iQtyAtAddress. For example, items with quantities 2 and 3
		/// add 5 to the starting value NullDefault.IntDefault. The total is written to the field
		/// only if every step succeeded, so a failed run leaves the field's quantity untouched.
		/// </summary>
		private Result PopulateAddressGarbageItems(IAddressGarbageField p_objAddressGarbageField, IAddressTemplateGarbageField p_objAddressTemplateGarbageField)
		{
			Result result = Result.Success;

			int iQtyAtAddress = NullDefault.IntDefault;
			IAddressGarbageItem objAddressGarbageItem;

			foreach (IAddressTemplateGarbageItem objAddressTemplateGarbageItem in p_objAddressTemplateGarbageField.AddressTemplateGarbageItems)
			{
				objAddressGarbageItem = this.NewComponent(m_ADDRESSGARBAGEITEMMoniker, this.CurrentUser) as IAddressGarbageItem;

				if (objAddressGarbageItem != null)
				{
					objAddressGarbageItem.AddressService.AddressServiceKey = p_objAddressTemplateGarbageField.AddressTemplateService.AddressTemplateServiceKey;
					objAddressGarbageItem.GarbageItem.GarbageItemKey = objAddressTemplateGarbageItem.GarbageItem.GarbageItemKey;
					objAddressGarbageItem.QuantityAtAddress = objAddressTemplateGarbageItem.QuantityAtAddress;
					// don't copy over timestamps
					iQtyAtAddress += objAddressTemplateGarbageItem.QuantityAtAddress;

					result += p_objAddressGarbageField.AddressGarbageItems.Add(objAddressGarbageItem);
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressGarbageItem object in PopulateAddressGarbageItems().");
					break;
				}
			}

			// Skipped when any item failed or could not be created, so a partial sum is never
			// stored on the field.
			if (result.IsSuccess)
			{
				p_objAddressGarbageField.QuantityAtAddress = iQtyAtAddress;				
			}

			return result;
		}

		/// <summary>
		/// Counter-service version of PopulateAddressGarbageFields: builds one address quantity
		/// field per template quantity field and fills its items before adding it. Unlike the
		/// garbage version, no pickup count is copied. The rules on failure are the same: a failed
		/// step blocks all later adds, and a null component stops the loop.
		/// </summary>
		private Result PopulateAddressQuantityFields(IAddressService p_objAddressService, IAddressTemplateService p_objAddressTemplateService)
		{
			Result result = Result.Success;

			IAddressQuantityField objAddressQuantityField;

			foreach (IAddressTemplateQtyField objAddressTemplateQtyField in p_objAddressTemplateService.AddressTemplateQuantityFields)
			{
				objAddressQuantityField = NewComponent(m_ADDRESSQUANTITYFIELDMoniker, this.CurrentUser) as IAddressQuantityField;

				if (objAddressQuantityField != null)
				{
					objAddressQuantityField.AddressService.AddressServiceKey = objAddressTemplateQtyField.AddressTemplateService.AddressTemplateServiceKey;
					objAddressQuantityField.QuantityField.QuantityFieldKey = objAddressTemplateQtyField.QuantityField.QuantityFieldKey;
					// don't copy over timestamps

					result += PopulateAddressQuantityItems(objAddressQuantityField, objAddressTemplateQtyField);

					if (result.IsSuccess)
					{
						result += p_objAddressService.AddressQuantityFields.Add(objAddressQuantityField);
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressQuantityField object in PopulateAddressQuantityFields().");
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Copies each template quantity item onto the quantity field and keeps a running total
		/// that starts at NullDefault.IntDefault. The total is stored as the field's
		/// QuantityAtAddress only when the whole loop succeeded.
		/// </summary>
		private Result PopulateAddressQuantityItems(IAddressQuantityField p_objAddressQuantityField, IAddressTemplateQtyField p_objAddressTemplateQtyField)
		{
			Result result = Result.Success;

			int iQtyAtAddress = NullDefault.IntDefault;
			IAddressQuantityItem objAddressQuantityItem;

			foreach (IAddressTemplateQtyItem objAddressTemplateQtyItem in p_objAddressTemplateQtyField.AddressTemplateQtyItems)
			{
				objAddressQuantityItem = this.NewComponent(m_ADDRESSQUANTITYITEMMoniker, this.CurrentUser) as IAddressQuantityItem;

				if (objAddressQuantityItem != null)
				{
					objAddressQuantityItem.AddressService.AddressServiceKey = p_objAddressTemplateQtyField.AddressTemplateService.AddressTemplateServiceKey;
					objAddressQuantityItem.QuantityItem.QuantityItemKey = objAddressTemplateQtyItem.QuantityItem.QuantityItemKey;
					objAddressQuantityItem.QuantityAtAddress = objAddressTemplateQtyItem.QuantityAtAddress;
					// don't copy over timestamps
					iQtyAtAddress += objAddressTemplateQtyItem.QuantityAtAddress;

					result += p_objAddressQuantityField.AddressQuantityItems.Add(objAddressQuantityItem);
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressQuantityItem object in PopulateAddressQuantityItems().");
					break;
				}
			}

			if (result.IsSuccess)
			{
				p_objAddressQuantityField.QuantityAtAddress = iQtyAtAddress;
			}

			return result;
		}

		/// <summary>
		/// Creates one address service per template service, in the order of the template's
		/// AddressTemplateServices collection, and adds it to p_objAddressServices. Service-level
		/// values are copied first, then child data chosen by asset type: ServiceCounter builds
		/// quantity fields, Container builds garbage fields, and any other type gets no children.
		/// </summary>
		private Result PopulateAddressServices(IAddressTemplate p_objAddressTemplate, IAddressServiceCollection p_objAddressServices)
		{
			Result result = Result.Success;
			
			IAddressService objAddressService;

			foreach (IAddressTemplateService objAddressTemplateService in p_objAddressTemplate.AddressTemplateServices)
			{
				objAddressService = NewComponent(m_ADDRESSSERVICEMoniker, this.CurrentUser) as IAddressService;

				if (objAddressService != null)
				{
					objAddressService.ServiceOptions.ServiceOptionsKey = objAddressTemplateService.ServiceOptions.ServiceOptionsKey;
					objAddressService.IsForBuilders = objAddressTemplateService.IsForBuilders;
					objAddressService.DisplayOrder = objAddressTemplateService.DisplayOrder;
					
					objAddressService.ServiceField1Value = objAddressTemplateService.ServiceField1Value;
					objAddressService.ServiceField2Value = objAddressTemplateService.ServiceField2Value;
					objAddressService.ServiceField3Value = objAddressTemplateService.ServiceField3Value;

                    objAddressService.IsForOwners = objAddressTemplateService.ServiceOptions.IsForOwners;
                    objAddressService.IsForOwners = false;
					objAddressService.ServiceClass1.Code = objAddressTemplateService.ServiceClass1.Code;
					objAddressService.ServiceClass2.Code = objAddressTemplateService.ServiceClass2.Code;
					objAddressService.ConsumptionPercentage = objAddressTemplateService.ConsumptionPercentage;
					objAddressService.ImperviousPercentage = objAddressTemplateService.ImperviousPercentage;
                    objAddressService.IsForOwners = objAddressTemplateService.ServiceOptions.IsForOwners;
                    objAddressService.IsForTenants = objAddressTemplateService.ServiceOptions.IsForTenants;
					//don't copy over timestamps

					if (objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.ServiceCounter)
					{
						result += PopulateAddressQuantityFields(objAddressService, objAddressTemplateService);
					}
					else if (objAddressTemplateService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Container)
					{
						result += PopulateAddressGarbageFields(objAddressService, objAddressTemplateService);
					}

					// Services are added only while the cumulative result is still successful. A
					// failure in one service's fields therefore also keeps every later service out
					// of the collection.
					if (result.IsSuccess)
					{
						result += p_objAddressServices.Add(objAddressService);
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressService object in PopulateAddressServices().");
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the summary GroupArea from a list of counts. By its labels, indexes 0 to 6 hold
		/// the counts of account fields, address services, quantity fields, quantity items, garbage
		/// fields, garbage items and service positions, and index 7 holds the number of failed
		/// addresses. Indexes 0 to 4 are always read, and 5 to 7 only on the success branch, so the
		/// list needs eight entries whenever any of the first five is nonzero.
		/// </summary>
		private Result ShowGenerateAccountFieldsAndServicesSummary(ArrayList p_alCommitedAddresses)
		{			
			Result result = Result.Success;

			GroupArea gaAccountFieldsAndSummary = this.FindControl(m_ACCOUNTFIELDSANDSUMMARYGroupArea) as GroupArea;

			if (gaAccountFieldsAndSummary != null)
			{
				// clear out existing contents in the summary GroupArea
				gaAccountFieldsAndSummary.Controls.Clear();

				// Each line below is placed by adding a text template, making it the parent with
				// SetParent, adding the label inside it, and then returning to the default parent
				// so the next template is not nested in the previous one.
				DynamicGUI dynGui = new DynamicGUI(gaAccountFieldsAndSummary);
				//need to set the parent back to the default GroupArea
				dynGui.SetToDefaultParent();
				if (dynGui != null)
				{
					result += dynGui.AddTextTemplate("ttGeneration", "{0}", 290, true);
					dynGui.SetParent("ttGeneration");
					// Generation counts as unsuccessful only when the first five counts are all
					// zero; garbage items and service positions at indexes 5 and 6 are not part of
					// this test.
					if ((Converter.CastToInt(p_alCommitedAddresses[0]) == 0) &&
						(Converter.CastToInt(p_alCommitedAddresses[1]) == 0) && 
						(Converter.CastToInt(p_alCommitedAddresses[2]) == 0) &&
						(Converter.CastToInt(p_alCommitedAddresses[3]) == 0) && 
						(Converter.CastToInt(p_alCommitedAddresses[4]) == 0))
					{
						// Unsuccessful generation of Address Fields
						result += dynGui.AddLabel("lblGeneration", "<b>Generation was unsuccessful.</b>", "", true);
						dynGui.SetToDefaultParent();
					}
					else
					{
						// Successful generation of Address Fields
						if (Converter.CastToInt(p_alCommitedAddresses[7]) == 0)
						{
							result += dynGui.AddLabel("lblGeneration", "<b>Generation completed successfully.</b>", "", true);
							dynGui.SetToDefaultParent();
						}
						else
						{
							result += dynGui.AddLabel("lblGeneration", "<b>Generation partially successful with " + Converter.CastToInt(p_alCommitedAddresses[7]) + " address(es) failed.</b>", "", true);
							dynGui.SetToDefaultParent();
						}

						// Each count gets its own line, and only when it is nonzero. For example,
						// counts of 3 services and 0 quantity fields show the services line and no
						// quantity-field line.
						if (Converter.CastToInt(p_alCommitedAddresses[0]) != 0)
						{
							result += dynGui.AddTextTemplate("ttAccountFields", "{0}", 270, true);
							dynGui.SetParent("ttAccountFields");
							result += dynGui.AddLabel("lblAccountFields", Converter.CastToString(p_alCommitedAddresses[0]) + " Address Account Fields added.", "", false);
							dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[1]) != 0)
						{
							result += dynGui.AddTextTemplate("ttAddressServices", "{0}", 270, true);
							dynGui.SetParent("ttAddressServices");
							result += dynGui.AddLabel("lblAddressServices", Converter.CastToString(p_alCommitedAddresses[1]) + " Address Services added.", "", false);
							dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[2]) != 0)
						{
						result += dynGui.AddTextTemplate("ttAddressQtyFields", "{0}", 270, true);
						dynGui.SetParent("ttAddressQtyFields");
						result += dynGui.AddLabel("lblAddressQtyFields", Converter.CastToString(p_alCommitedAddresses[2]) + " Address Quantity Fields added.", "", false);
						dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[3]) != 0)
						{
							result += dynGui.AddTextTemplate("ttAddressQtyItems", "{0}", 270, true);
							dynGui.SetParent("ttAddressQtyItems");
							result += dynGui.AddLabel("lblAddressQtyItems", Converter.CastToString(p_alCommitedAddresses[3]) + " Address Quantity Items added.", "", false);
							dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[4]) != 0)
						{
							result += dynGui.AddTextTemplate("ttAddressGarbageFields", "{0}", 270, true);
							dynGui.SetParent("ttAddressGarbageFields");
							result += dynGui.AddLabel("lblAddressGarbageFields", Converter.CastToString(p_alCommitedAddresses[4]) + " Address Garbage Fields added.", "", false);
							dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[5]) != 0)
						{
							result += dynGui.AddTextTemplate("ttAddressGarbageItems", "{0}", 270, true);
							dynGui.SetParent("ttAddressGarbageItems");
							result += dynGui.AddLabel("lblAddressGarbageItems", Converter.CastToString(p_alCommitedAddresses[5]) + " Address Garbage Items added.", "", false);
							dynGui.SetToDefaultParent();
						}
						if (Converter.CastToInt(p_alCommitedAddresses[6]) != 0)
						{
							result += dynGui.AddTextTemplate("ttServicePositions", "{0}", 270, true);
							dynGui.SetParent("ttServicePositions");
							result += dynGui.AddLabel("lblServicePositions", Converter.CastToString(p_alCommitedAddresses[6]) + " Address Service Positions added.", "", false);
							dynGui.SetToDefaultParent();
						}
					}
				}
				// The link to create more services is added in both the success and failure cases.
				// It is bound to the OnClickCreateMoreAddressServices handler.
				dynGui.SetToDefaultParent();
				result += dynGui.AddTextTemplate("ttCreateAddressService", "  {0}", 300, false);
				dynGui.SetParent("ttCreateAddressService");
				result += dynGui.AddLabel("lblCreateAddressService", "Create more Address Services", "OnClickCreateMoreAddressServices", false, DynamicGUI.ControlAlignment.Left, true);
			}
			else
			{
				result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control gaAccountFieldsAndSummary (GroupArea) in ShowGenerateAccountFieldsAndServicesSummary().");
			}
			return result;
		}

		/// <summary> 
		/// Defines the OnClickAddressTemplateClear function.
		/// </summary>
		public Result OnClickAddressTemplateClear()
		{
			// Behaves in one of two ways depending on the m_SVTemplateIDEnabled state value. When
			// the template ID can be edited, the whole template is cleared, focus moves to the
			// Template ID box and that box is blanked. Otherwise the template is kept; only its
			// services and its class, group, subgroup, area and billing cycle codes are reset, and
			// the grid is refreshed. If the state value is missing, nothing changes and Success is
			// returned.
			Result result = Result.Success;

			IAddressTemplate objAddressTemplate = this.CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;

			if (objAddressTemplate != null)
			{
				object objTemplateIDEnabled = this.GetStateValue(m_SVTemplateIDEnabled);

				if (objTemplateIDEnabled != null)
				{
					if (Converter.StringToBoolean(Converter.CastToString(objTemplateIDEnabled)))
					{
						result += objAddressTemplate.Clear();
						if (result.IsSuccess)
						{
							result += Page.AddCommand(new CmdSetFocus(m_TEMPLATEIDEditBox));
							result += SetControlValue(m_TEMPLATEIDEditBox, NullDefault.StringDefault);
						}
					}
					else
					{
						// The steps run in order and each runs only if the one before it
						// succeeded. This keeps the grid from refreshing, and the codes from being
						// reset, after the services failed to clear.
						if (result.IsSuccess)
						{
							result += objAddressTemplate.AddressTemplateServices.Clear();
						}
						if (result.IsSuccess)
						{
							result += RefreshAddressTemplateServiceGrid();
						}
						if (result.IsSuccess)
						{
							objAddressTemplate.AccountClass.Code = NullDefault.StringDefault;
							objAddressTemplate.AccountGroup.Code = NullDefault.StringDefault;
							objAddressTemplate.AccountSubgroup.Code = NullDefault.StringDefault;
							objAddressTemplate.Area.Code = NullDefault.StringDefault;
							objAddressTemplate.BillingCycle.Code = NullDefault.StringDefault;
						}
					}
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickAddressTemplateClear().");
			}

			return result;
		}

		/// <summary> 
		/// Validates the Address Template can be found based on the Template ID.
		/// </summary>
		private Result ValidateAddressTemplateID(IAddressTemplate p_objAddressTemplate)
		{
			// A load that succeeds but finds no data counts as an invalid ID: a message is shown
			// against the Template ID box rather than an error being raised. When the template is
			// found, its services are sorted by DisplayOrder ascending, which sets the order later
			// loops walk them in.
			Result result = Result.Success;

			result += p_objAddressTemplate.LoadByID();

			if (result.IsSuccess)
			{
				if (result.IsNoDataFound == false)
				{
					result += p_objAddressTemplate.AddressTemplateServices.SetOrderBy(new object[] {"DisplayOrder", OrderByDirection.Ascending});
				}
				else
				{
					result += DisplayMessage(m_INVALIDTEMPLATEID, m_TEMPLATEIDEditBox, NullDefault.StringDefault);
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load AddressTemplate in ValidateAddressTemplateID().");
			}

			return result;
		}

		/// <summary> 
		/// Checks to see if the passed value can be generated from the ServiceFieldValues.
		/// </summary>
		private Result CheckServiceFieldValue(IServiceFieldValueCollection p_objServiceFieldValues, double p_dValueToCompare, ref bool p_bValidValue, ref string p_sValueToSelect)
		{
			// Reports through p_bValidValue whether any value in the collection equals
			// p_dValueToCompare exactly, comparing doubles with ==. p_sValueToSelect receives the
			// values seen before a match as a comma-separated list, or every value when none
			// match. Example: with values 10, 20 and 30 and 30 to compare, 10 and 20 are appended,
			// each followed by ", ", and the match stops the loop. Trim then drops the final space
			// and Remove drops the final comma.
			Result result = Result.Success;
			
			p_bValidValue = false;
			p_sValueToSelect = NullDefault.StringDefault;

			
			foreach (IServiceFieldValue objServiceFieldValue in p_objServiceFieldValues)
			{
				if (objServiceFieldValue.Value == p_dValueToCompare)
				{
					p_bValidValue = true;
					break;
				}

				p_sValueToSelect = p_sValueToSelect + Converter.CastToString(objServiceFieldValue.Value) + ", ";
			}

			// Skipped when nothing was appended, for example when the first value matches, so
			// Remove never runs on a string that has no trailing comma.
			if (p_sValueToSelect != NullDefault.StringDefault)
			{
				p_sValueToSelect = p_sValueToSelect.Trim();
				p_sValueToSelect = p_sValueToSelect.Remove(p_sValueToSelect.Length-1, 1);
			}

			return result;
		}


		/// <summary> 
		/// CreateServiceField
		/// </summary>
		private Result CreateServiceField(DynamicGUI p_dgAddrTmpltServices)
		{
			// Adds an input for each of the service's three service fields whose key is greater
			// than 1. A saved template service, one whose AddressTemplateServiceKey is greater
			// than 1, shows its stored value; a new one shows the field's default value. iOffset
			// counts the fields already placed and is passed to LoadServiceField. For example, if
			// only fields 2 and 3 are used, they get offsets 0 and 1. When all three keys are 1 or
			// less, a "None" label is shown instead.
			Result result = Result.Success;

			IAddressTemplateService objAddressTemplateService = this.CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
			if (objAddressTemplateService != null)
			{
				int iLength = NullDefault.IntDefault;
				int iOffset = NullDefault.IntDefault;
				result += GetLengthForServiceField(objAddressTemplateService.ServiceOptions, ref iLength);

				if (result.IsSuccess)
				{
					if (objAddressTemplateService.ServiceOptions.ServiceField1.ServiceFieldKey > 1)
					{
						if (objAddressTemplateService.AddressTemplateServiceKey > 1)
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 1, objAddressTemplateService.ServiceOptions.ServiceField1.Title, Converter.CastToString(objAddressTemplateService.ServiceField1Value), iLength, iOffset);
						}
						else
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 1, objAddressTemplateService.ServiceOptions.ServiceField1.Title, Converter.CastToString(objAddressTemplateService.ServiceOptions.ServiceField1.DefaultValue), iLength, iOffset);
						}
						iOffset++;
					}
					if (result.IsSuccess && objAddressTemplateService.ServiceOptions.ServiceField2.ServiceFieldKey > 1)
					{
						if (objAddressTemplateService.AddressTemplateServiceKey > 1)
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 2, objAddressTemplateService.ServiceOptions.ServiceField2.Title, Converter.CastToString(objAddressTemplateService.ServiceField2Value), iLength, iOffset);
						}
						else
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 2, objAddressTemplateService.ServiceOptions.ServiceField2.Title, Converter.CastToString(objAddressTemplateService.ServiceOptions.ServiceField2.DefaultValue), iLength, iOffset);
						}
						iOffset++;
					}
					if (result.IsSuccess && objAddressTemplateService.ServiceOptions.ServiceField3.ServiceFieldKey > 1)
					{
						if (objAddressTemplateService.AddressTemplateServiceKey > 1)
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 3, objAddressTemplateService.ServiceOptions.ServiceField3.Title, Converter.CastToString(objAddressTemplateService.ServiceField3Value), iLength, iOffset);
						}
						else
						{
							result += LoadServiceField(p_dgAddrTmpltServices, 3, objAddressTemplateService.ServiceOptions.ServiceField3.Title, Converter.CastToString(objAddressTemplateService.ServiceOptions.ServiceField3.DefaultValue), iLength, iOffset);
						}
					}

					// Prints text if no ServiceFields are used
					if (result.IsSuccess &&
						objAddressTemplateService.ServiceOptions.ServiceField1.ServiceFieldKey <= 1 &&
						objAddressTemplateService.ServiceOptions.ServiceField2.ServiceFieldKey <= 1 &&
						objAddressTemplateService.ServiceOptions.ServiceField3.ServiceFieldKey <= 1)
					{
						result += p_dgAddrTmpltServices.AddTextTemplate("ttServiceField", "{0}", 70, true);
						p_dgAddrTmpltServices.SetParent("ttServiceField");
						result += p_dgAddrTmpltServices.AddLabel("lblNone", " None");
					}
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in CreateServiceField().");
			}

			return result;
		}

		/// <summary>
		/// Disables the provided EditBoxes for a new Autogenerated AddressTemplate.
		/// </summary>
		private Result DisableServiceDefEditBoxes(bool p_bIsEnabled)
		{
			// Despite its name, this method sets the Service, District and Account Class edit
			// boxes to whatever p_bIsEnabled says, enabling them when it is true. A box found in
			// the control tree has its Enabled property set directly; a box that is not found has
			// its "enabled" attribute set through SetControlAttribute, using its decorated name.
			Result result = Result.Success;

			EditBox ebService = FindControl(m_SERVICEEditBox) as EditBox;
			if (ebService != null)
			{
				ebService.Enabled = p_bIsEnabled;
			}
			else
			{
				result += SetControlAttribute(this.GetDecoratedName(m_SERVICEEditBox), "enabled", p_bIsEnabled);
			}

			EditBox ebDistrict = FindControl(m_DISTRICTEditBox) as EditBox;
			if (ebDistrict != null)
			{
				ebDistrict.Enabled = p_bIsEnabled;
			}
			else
			{
				result += SetControlAttribute(this.GetDecoratedName(m_DISTRICTEditBox), "enabled", p_bIsEnabled);
			}

			EditBox ebAccountClass = FindControl(m_ACCOUNTCLASSEditBox) as EditBox;
			if (ebAccountClass != null)
			{
				ebAccountClass.Enabled = p_bIsEnabled;
			}
			else
			{
				result += SetControlAttribute(this.GetDecoratedName(m_ACCOUNTCLASSEditBox), "enabled", p_bIsEnabled);
			}

			return result;
		}

		/// <summary>
		/// Replaces the template service's garbage fields with copies of the given found fields.
		/// For each one, a new component is built and filled with CopyFrom; its item list is
		/// cleared and refilled from the found field's items, and the copy is then added to the
		/// service. A null component adds an error but does not stop the loop. After a failure,
		/// later fields still run CopyFrom but skip the clear, copy and add steps.
		/// </summary>
		private Result GetAddressTemplateGarbageFieldsAndItems(IAddressTemplateService p_objAddressTemplateService, IAddressTemplateGarbageFieldCollection p_objAddressTemplateGarbageFieldsFound)
		{
			Result result = Result.Success;
			// The existing fields are cleared first so the copies replace them instead of being
			// appended to them. If the clear fails, nothing is copied.
			result += p_objAddressTemplateService.AddressTemplateGarbageFields.Clear();
			if (result.IsSuccess)
			{
				IAddressTemplateGarbageField objAddressTemplateGarbageField;
				foreach (IAddressTemplateGarbageField objAddressTemplateGarbageFieldFound in p_objAddressTemplateGarbageFieldsFound)
				{
					objAddressTemplateGarbageField = this.NewComponent(m_ADDRESSTEMPLATEGARBAGEFIELDMoniker, this.CurrentUser) as IAddressTemplateGarbageField;
					if (objAddressTemplateGarbageField != null)
					{
						result += objAddressTemplateGarbageField.CopyFrom(objAddressTemplateGarbageFieldFound);

						if (result.IsSuccess)
						{
							result += objAddressTemplateGarbageField.AddressTemplateGarbageItems.Clear();
						}
						if (result.IsSuccess)
						{
							result += objAddressTemplateGarbageField.AddressTemplateGarbageItems.CopyFrom(objAddressTemplateGarbageFieldFound.AddressTemplateGarbageItems);
						}
						if (result.IsSuccess)
						{
							result += p_objAddressTemplateService.AddressTemplateGarbageFields.Add(objAddressTemplateGarbageField);
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create object AddressTemplateGarbageField in GetAddressTemplateGarbageFieldAndItems().");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Quantity-field counterpart of GetAddressTemplateGarbageFieldsAndItems, with the same
		/// steps: clear the service's quantity fields, then copy each found field and its items
		/// into new components. A failure is handled the same way; a null component records an
		/// error without breaking the loop.
		/// </summary>
		private Result GetAddressTemplateQtyFieldsAndItems(IAddressTemplateService p_objAddressTemplateService, IAddressTemplateQtyFieldCollection p_objAddressTemplateQtyFieldsFound)
		{
			Result result = Result.Success;
			result += p_objAddressTemplateService.AddressTemplateQuantityFields.Clear();
			if (result.IsSuccess)
			{
				IAddressTemplateQtyField objAddressTemplateQtyField;
				
				foreach (IAddressTemplateQtyField objAddressTemplateQtyFieldFound in p_objAddressTemplateQtyFieldsFound)
				{
					objAddressTemplateQtyField = this.NewComponent(m_ADDRESSTEMPLATEQTYFIELDMoniker, this.CurrentUser) as IAddressTemplateQtyField;
					if (objAddressTemplateQtyField != null)
					{
						result += objAddressTemplateQtyField.CopyFrom(objAddressTemplateQtyFieldFound);

						if (result.IsSuccess)
						{
							result += objAddressTemplateQtyField.AddressTemplateQtyItems.Clear();
						}
						if (result.IsSuccess)
						{
							result += objAddressTemplateQtyField.AddressTemplateQtyItems.CopyFrom(objAddressTemplateQtyFieldFound.AddressTemplateQtyItems);
						}
						if (result.IsSuccess)
						{
							result += p_objAddressTemplateService.AddressTemplateQuantityFields.Add(objAddressTemplateQtyField);
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create object AddressTemplateQtyField in GetAddressTemplateQtyFieldsAndItems().");
					}
				}
			}
			return result;
		}

		#endregion // Logical Functions
	}
}
