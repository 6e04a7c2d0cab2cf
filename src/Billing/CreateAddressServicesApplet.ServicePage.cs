/*
 * Builds the service part of the address-template page, where a service's garbage and quantity
 * fields are shown as dynamic controls. It also works out the label widths, keys and display
 * orders that those controls and new services need. Shared objects come from CompList by ID: the
 * address template, the service being edited and the grid's service collection. Field and item
 * collections are created fresh through NewComponent and loaded for each call. Every method folds
 * its errors into one Result with +=, and callers run the next step only while that combined
 * result still reports IsSuccess. Widths must be measured before anything is rendered, because the
 * render methods size their controls from them.
 */
namespace Welririx.Billing
{
	#region Using directives
	
	using System;
	using System.Web.UI;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	
	#endregion
	
	public partial class CreateAddressServicesApplet : VisualApplet
	{
		#region Private Methods

		 /// <summary>
		 /// Widens the two ref widths so they fit the longest garbage field header and the longest
		 /// item capacity text. Both values are only ever raised, never lowered, so the caller's
		 /// starting values act as a minimum.
		 /// </summary>
		 private Result GetLengthForGarbageField( IGarbageFieldCollection p_objGarbageFields, ref int p_iGarbageFieldLength, ref int p_iGarbageItemLength  )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IGarbageItemCollection objGarbageItems;
		
			#endregion Local Variables
		
		
			foreach( IGarbageField objGF in p_objGarbageFields)
			{
				//Set the field label length
				if( (objGF.Title.Length + " - ".Length + objGF.Description.Length) > p_iGarbageFieldLength)
				{
					p_iGarbageFieldLength = objGF.Title.Length + " - ".Length + objGF.Description.Length + 20;
				}
				// A new item collection is created and loaded for each field, so the items counted
				// belong only to that field's key.
				objGarbageItems = NewComponent( m_GARBAGEITEMSMoniker , CurrentUser ) as IGarbageItemCollection;
				if ( objGarbageItems != null )
				{
					objGarbageItems.GarbageField = objGF.GarbageFieldKey; 
					objRslt += objGarbageItems.Load();
					// This reads the combined result, not just this Load, so an error from an
					// earlier field also skips the items of later ones.
					if (objRslt.IsSuccess)
					{
						foreach (IGarbageItem objGi in objGarbageItems)
						{
							//Set the Garbage Item field label length, if required
							if ((Converter.CastToString(objGi.Capacity).Length + " ".Length + objGi.CapacityUOM.Length) > p_iGarbageItemLength)
							{
								p_iGarbageItemLength = Converter.CastToString(objGi.Capacity).Length + " ".Length + objGi.CapacityUOM.Length;
							}
						}
					}
					else
					{
						objRslt += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load GarbageItems in GetLengthForGarbageField()." );
					}
		
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create GarbageItemCollection object in GetLengthForGarbageField()." );
				}
			}
			return objRslt;
		}
		
		 /// <summary>
		 /// Works like GetLengthForGarbageField, but for quantity fields. It uses smaller pads and
		 /// measures items by their title only.
		 /// </summary>
		 private Result GetLengthForQuantityField( IQuantityFieldCollection p_objQuantityFields, ref int p_iQtyFieldLength, ref int p_iQtyItemLength  )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IQuantityItemCollection objQuantityItems;
		
			#endregion Local Variables
		
		
			foreach( IQuantityField objQF in p_objQuantityFields)
			{
				//Set the field label length
				if( (objQF.Title.Length + " - ".Length + objQF.Description.Length) > p_iQtyFieldLength)
				{
					// The field width carries 3 extra. For example, "Bags" plus " - " plus
					// "Pickup" is 13 and is stored as 16.
					p_iQtyFieldLength = objQF.Title.Length + " - ".Length + objQF.Description.Length + 3;
				}
				objQuantityItems = NewComponent( m_QUANTITYITEMSMoniker , CurrentUser ) as IQuantityItemCollection;
				if ( objQuantityItems != null )
				{
					objQuantityItems.QuantityField = objQF.QuantityFieldKey; 
					objRslt += objQuantityItems.Load();
					if (objRslt.IsSuccess)
					{
						foreach (IQuantityItem objQI in objQuantityItems)
						{
							//Set the Quantity Item field label length, if required
							if ((objQI.Title.Length + " - ".Length) > p_iQtyItemLength)
							{
								p_iQtyItemLength = objQI.Title.Length + 5;
							}
						}
					}
					else
					{
						objRslt += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load QuantityItems in GetLengthForQuantityField()." );
					}
		
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create QuantityItemCollection object in GetLengthForQuantityField()." );
				}
			}
			return objRslt;
		}
		
		/// <summary>
		/// Sets the ref width from the titles of the three service fields, skipping any field whose
		/// key is 1 or less. The width is reset first, so the caller's value is ignored. This
		/// method never adds an error.
		/// </summary>
		private Result GetLengthForServiceField( IServiceOptions p_objServiceOption, ref int p_iServiceFieldTitleLength )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
		
			#endregion Local Variables
		
			p_iServiceFieldTitleLength = NullDefault.IntDefault;
			if ( p_objServiceOption.ServiceField1.ServiceFieldKey > 1 )
			{
				p_iServiceFieldTitleLength = p_objServiceOption.ServiceField1.Title.Length + 1;
			}
			// Fields 2 and 3 are compared by bare title length against a width that already has 1
			// added. For example, field 1 "Area" gives 5, and field 2 "Meters" (6) then gives 7.
			if ( p_objServiceOption.ServiceField2.ServiceFieldKey > 1 && p_iServiceFieldTitleLength < p_objServiceOption.ServiceField2.Title.Length)
			{
				p_iServiceFieldTitleLength = p_objServiceOption.ServiceField2.Title.Length + 1;
			}
			if ( p_objServiceOption.ServiceField3.ServiceFieldKey > 1 && p_iServiceFieldTitleLength < p_objServiceOption.ServiceField3.Title.Length)
			{
				p_iServiceFieldTitleLength = p_objServiceOption.ServiceField3.Title.Length + 1;
			}
			return objRslt;
		}
			
			
			
		/// <summary>
		/// Finds the highest service key on the template and adds 1 to it. The out value is set to
		/// the default before the template lookup, so it has a value even when the template is
		/// missing.
		/// </summary>
		private Result GetMaxAddressTemplateServiceKey( out int p_iAddressTemplateServiceKey )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IAddressTemplate objAddressTemplate;
		
			#endregion Local Variables
		
		
			p_iAddressTemplateServiceKey = NullDefault.IntDefault;
			objAddressTemplate = CompList.GetByID( m_ADDRESSTEMPLATE ) as IAddressTemplate;
			if ( objAddressTemplate != null )
			{
				foreach ( IAddressTemplateService objATS in objAddressTemplate.AddressTemplateServices)
				{
					if ( objATS.AddressTemplateServiceKey > p_iAddressTemplateServiceKey )
					{
						p_iAddressTemplateServiceKey = objATS.AddressTemplateServiceKey;
					}
				}
				// If no service key rose above the default, for example when the template has no
				// services, the result is the default plus 3 instead. For example, keys 4 and 7
				// give 8.
				if ( p_iAddressTemplateServiceKey != NullDefault.IntDefault)
				{
					p_iAddressTemplateServiceKey = p_iAddressTemplateServiceKey + 1;
				}
				else
				{
					p_iAddressTemplateServiceKey = p_iAddressTemplateServiceKey + 3;
				}
			}
			else
			{
				objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in GetMaxAddressTemplateServiceKey()." );
			}
			return objRslt;
		}
		
		/// <summary>
		/// Returns one more than the highest DisplayOrder on the template's services. For example,
		/// orders 1, 2 and 5 give 6. With no services, it gives the default plus 1.
		/// </summary>
		private Result GetMaxDisplayOrder( out int p_iDisplayOrder )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IAddressTemplate objAddressTemplate;
		
			#endregion Local Variables
		
			p_iDisplayOrder = NullDefault.IntDefault;
			objAddressTemplate = CompList.GetByID( m_ADDRESSTEMPLATE ) as IAddressTemplate;
			if ( objAddressTemplate != null )
			{
				foreach ( IAddressTemplateService objATS in objAddressTemplate.AddressTemplateServices)
				{
					if ( objATS.DisplayOrder > p_iDisplayOrder )
					{
						p_iDisplayOrder = objATS.DisplayOrder;
					}
				}
				p_iDisplayOrder = p_iDisplayOrder + 1;
			}
			else
			{
				objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in GetMaxDisplayOrder()." );
			}
			return objRslt;
		}
		
		 /// <summary>
		 /// Copies the stored quantity-at-address for one garbage item into the ref value. If the
		 /// item has no record yet, a new one is added and the caller's value is left as it was.
		 /// </summary>
		 private Result GetQtyAtAddressFromAddressTemplateGarbageItem( int p_iGarbageItemKey, ref int p_iQtyAtAddress, IAddressTemplateGarbageField p_objAddressTemplateGarbageField, int p_iGarbageFieldKey, IAddressTemplateService p_objAddressTemplateService )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			bool blnFound = false;
			IAddressTemplateGarbageItem objNewATG;
		
			#endregion Local Variables
		
		
		
			//Get the qty at address
			foreach( IAddressTemplateGarbageItem objATG in p_objAddressTemplateGarbageField.AddressTemplateGarbageItems)
			{
				if (objATG.GarbageItem.GarbageItemKey == p_iGarbageItemKey)
				{
					p_iQtyAtAddress = objATG.QuantityAtAddress;
					blnFound = true;
					break;
				} 
			}
		
			// The new record holds only the item key. It is added to whichever service garbage
			// field has the given field key. If no field matches, the record is dropped without an
			// error.
			if (!blnFound)
			{
				//Create an object
				objNewATG = NewComponent( m_ADDRESSTEMPLATEGARBAGEITEMMoniker,CurrentUser ) as IAddressTemplateGarbageItem;
				if ( objNewATG != null )
				{
					objNewATG.GarbageItem.GarbageItemKey = p_iGarbageItemKey;
					foreach (IAddressTemplateGarbageField objATGField in p_objAddressTemplateService.AddressTemplateGarbageFields)
					{
						if (objATGField.GarbageField.GarbageFieldKey == p_iGarbageFieldKey )
						{
							objRslt += objATGField.AddressTemplateGarbageItems.Add( objNewATG );
							break;
						}
					}
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressTemplateGarbageItem object in GetQtyAtAddressFromAddressTemplateGarbageItem()." );
				}
			}
		
			return objRslt;
		}
		
		 
		 /// <summary>
		 /// Works like the garbage-item version, but for quantity items. The whole lookup, and any
		 /// creation, is skipped unless the item key is above the default.
		 /// </summary>
		 private Result GetQtyAtAddressFromAddressTemplateQtyItem( int p_iQuantityItemKey, ref int p_iQtyAtAddress, IAddressTemplateQtyField p_objAddressTemplateQtyField, int p_iQtyFieldKey, IAddressTemplateService p_objAddressTemplateService )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			bool blnFound = false;
			IAddressTemplateQtyItem objNewATQ;
		
			#endregion Local Variables
		
		
		
			//Get the qty at address
			if (p_iQuantityItemKey > NullDefault.IntDefault)
			{
				foreach( IAddressTemplateQtyItem objATQ in p_objAddressTemplateQtyField.AddressTemplateQtyItems)
				{
					if (objATQ.QuantityItem.QuantityItemKey == p_iQuantityItemKey)
					{
						p_iQtyAtAddress = objATQ.QuantityAtAddress;
						blnFound = true;
						break;
					} 
				}
			
				if (!blnFound)
				{
					//Create an object
					objNewATQ = NewComponent( m_ADDRESSTEMPLATEQTYITEMMoniker,CurrentUser ) as IAddressTemplateQtyItem;
					if ( objNewATQ != null )
					{
						objNewATQ.QuantityItem.QuantityItemKey = p_iQuantityItemKey;
						foreach (IAddressTemplateQtyField objATQField in p_objAddressTemplateService.AddressTemplateQuantityFields)
						{
							if (objATQField.QuantityField.QuantityFieldKey == p_iQtyFieldKey )
							{
								objRslt += objATQField.AddressTemplateQtyItems.Add( objNewATQ );
								break;
							}
						}
					}
					else
					{
						objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressTemplateQtyItem object in GetQtyAtAddressFromAddressTemplateQtyItem()." );
					}
				}
		
			}
		
			return objRslt;
		}
		 
		 
		 
		 /// <summary>
		 /// Adds one service field row: a bulleted text template holding the title label, followed
		 /// by a lower-casing edit box bound to ServiceField{n}Value. For example, n = 2 gives
		 /// ttServiceField2, lblServiceField2, ebServiceField2 and the handler
		 /// OnTextChangeServiceField2.
		 /// </summary>
		 private Result LoadServiceField( DynamicGUI p_dgAddrTmpltServices, int p_iServiceField, string p_sServiceFieldTitle, string p_sServiceFieldValue, int p_iServiceFieldTitleLength, int p_iPosition  )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			string sControl;
		
			#endregion Local Variables
		
		
			sControl = "AddressTemplateService.ServiceField" + p_iServiceField + "Value" ;
			// The template width is 8 per title character plus 40. For example, a width of 7 gives
			// 96.
			objRslt += p_dgAddrTmpltServices.AddTextTemplate( "ttServiceField" + p_iServiceField, "{img:BulletImage.gif}{0}", (p_iServiceFieldTitleLength * 8) + 40, false, 1, p_iPosition );
			// The parent switch puts the label inside the template. Resetting to the default
			// parent then makes the edit box its sibling rather than its child.
			p_dgAddrTmpltServices.SetParent( "ttServiceField" + p_iServiceField );
			objRslt += p_dgAddrTmpltServices.AddLabel( "lblServiceField" + p_iServiceField, p_sServiceFieldTitle, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.TopLeft, false, NullDefault.IntDefault, p_sServiceFieldTitle, true );
			p_dgAddrTmpltServices.SetToDefaultParent();
			objRslt += p_dgAddrTmpltServices.AddEditBox( "ebServiceField" + p_iServiceField, p_sServiceFieldValue, false, 5, m_ADDRESSTEMPLATESERVICEMoniker, sControl, EditBox.TextFormats.ToLower, true, true, 75, NullDefault.StringDefault, NullDefault.StringDefault, "OnTextChangeServiceField" + p_iServiceField, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, 1, false, 2, 2, p_iPosition );
			return objRslt;

		 }
		 
		 /// <summary>
		 /// Refills the grid's service collection from the template's current services, then
		 /// redraws the grid.
		 /// </summary>
		 private Result RefreshAddressTemplateServiceGrid(  )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IAddressTemplateServiceCollection objAddressTemplateServices;
			IAddressTemplate objAddressTemplate;
			GridState objAddrTmpltServicesGrid;
		
			#endregion Local Variables
		
		
		
			objAddressTemplateServices = CompList.GetByID( m_ADDRESSTEMPLATESERVICES ) as IAddressTemplateServiceCollection;

			if ( objAddressTemplateServices != null )
			{
				objAddressTemplate = CompList.GetByID( m_ADDRESSTEMPLATE ) as IAddressTemplate;
				if ( objAddressTemplate != null )
				{
					objAddrTmpltServicesGrid = GetControlValueContaining( m_ADDRTMPLTSERVICESGrid ) as GridState;
					if ( objAddrTmpltServicesGrid != null )
					{
						objRslt += objAddressTemplateServices.Clear();
						if (objRslt.IsSuccess)
						{
							foreach ( IAddressTemplateService objATS in objAddressTemplate.AddressTemplateServices )
							{
								// The result of each Add is not combined into objRslt, so a failed
								// add does not stop the refresh.
								objAddressTemplateServices.Add( objATS );
							}
						}
					}
					else
					{
						objRslt += new Result( this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null control gdAddressTemplateServices (GridState) in RefreshAddressTemplateServiceGrid()." );
					}
					// When the grid is null, the branch above has already added an error, so this
					// check also keeps Refresh from being called on a null grid.
					if (objRslt.IsSuccess)
					{
						objRslt += objAddrTmpltServicesGrid.Refresh( true );
					}
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in RefreshAddressTemplateServiceGrid()." );
				}
			}
			else
			{
				objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateServiceCollection in CompList in RefreshAddressTemplateServiceGrid()." );
			}
			return objRslt;
		}
		
		
		
		 /// <summary>
		 /// Loads the page for the service in CompList. A key above 1 is loaded as an existing
		 /// service. Any other key goes down the new-service path, which only hides two edit boxes.
		 /// </summary>
		 private Result RenderAddressTemplateServicePage(  )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IAddressTemplate objAddressTemplate;
			IAddressTemplateService objAddrTmpltService;
			
			Label lblService;
		
			#endregion Local Variables
		
		
			objAddressTemplate = CompList.GetByID( m_ADDRESSTEMPLATE ) as IAddressTemplate;
			if ( objAddressTemplate != null )
			{
				objAddrTmpltService = CompList.GetByID( m_ADDRESSTEMPLATESERVICE ) as IAddressTemplateService;
		
				if ( objAddrTmpltService != null )
				{
					if ( objAddrTmpltService.AddressTemplateServiceKey > 1 )
					{
						foreach ( IAddressTemplateService objATS in objAddressTemplate.AddressTemplateServices )
						{
							// The matching template service is copied into the edited one first.
							// Its garbage fields and items are then read, and then its quantity
							// fields and items.
							if ( objATS.AddressTemplateServiceKey == objAddrTmpltService.AddressTemplateServiceKey)
							{	
								objRslt += objAddrTmpltService.CopyFrom ( objATS );
								
			
								if (objRslt.IsSuccess)
								{
									objRslt += GetAddressTemplateGarbageFieldsAndItems( objAddrTmpltService, objATS.AddressTemplateGarbageFields );
									
								}
								
								
								// A failed copy or garbage step breaks out before the quantity
								// step. The steps below are then skipped by their IsSuccess
								// checks.
								if (! objRslt.IsSuccess)
								{
									break;
								}
								
								objRslt += GetAddressTemplateQtyFieldsAndItems( objAddrTmpltService, objATS.AddressTemplateQuantityFields);
								
								break;
							}
						}		
		
						// If no template service has a matching key, nothing is copied, but these
						// steps still run on the service as it stands.
						if ( objRslt.IsSuccess )
						{
							objRslt += SetServiceTypeValue( objAddrTmpltService );
						}
		
						if ( objRslt.IsSuccess )
						{
							objRslt += SetControlsVisibility( objAddrTmpltService );
						}
		
						if ( objRslt.IsSuccess )
						{
							// Each step runs only if every earlier step succeeded. The
							// load-or-edit label is hidden last, once the page has been rendered.
							objRslt += DisableServiceDefEditBoxes( false );
						}
						
						if (objRslt.IsSuccess)
						{
							objRslt += RenderServiceQtyAndGarbageFieldSection( objAddrTmpltService );
						}
		
						if (objRslt.IsSuccess)
						{
							lblService = FindControl(  m_LOADOREDITSERVICELable ) as Label;
							if (lblService != null)
							{
								lblService.Visible = false;
							}
							else
							{
								objRslt += new Result( this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Unable to find Lable control named lblLoadOrEditService in RenderAddressTemplateService()." );
							}
						}
					}
					else
					{
						//Hide the consumption billable and impervious fields for new create service
						objRslt += SetControlAttribute( m_CONSUMPTIONBILLABLEEditBox, "Visible", false );
						if (objRslt.IsSuccess)
						{
							objRslt += SetControlAttribute( m_IMPERVIOUSAREAEditBox, "Visible", false );
						}
					}
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in RenderAddressTemplateServicePage()." );
				}
			}
			else
			{
				objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in RenderAddressTemplateServicePage()." );
			}
			return objRslt;
		}
		
		 /// <summary>
		 /// Renders each garbage field as two group areas keyed by its field key. The first,
		 /// gaGarbageFieldT{key}, holds the bulleted title label. The second, gaGarbageField{key},
		 /// is a table-layout area that holds the contents row and the items.
		 /// </summary>
		 private Result RenderGarbageField( DynamicGUI p_dgAddrTmpltServices, IGarbageFieldCollection p_objGarbageFields, int p_iGarbageFieldLength, int p_iGarbageItemLength, IAddressTemplateService p_objAddressTemplateService )
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IGarbageItemCollection objGarbageItems;
			GroupArea objGARecurrence;
			GroupArea objGAGarbageField;
			int intPosition = NullDefault.IntDefault;
			int intIndex;
			int intContentPos;
			int intContentIndex;
			string strGFkey;
		
			#endregion Local Variables
		
			foreach( IGarbageField objGF in p_objGarbageFields)
			{
				intIndex = 1;
				intContentPos = NullDefault.IntDefault;
				// The field key string is used in every control ID, so the IDs are unique only as
				// long as the field keys are.
				strGFkey = Converter.CastToString(objGF.GarbageFieldKey);
				
				objGARecurrence = new GroupArea();
				objGARecurrence.ID = "gaGarbageFieldT" + strGFkey;
				p_dgAddrTmpltServices.SetToDefaultParent();
				objRslt += p_dgAddrTmpltServices.AddGroupArea( objGARecurrence );
				p_dgAddrTmpltServices.SetParent( "gaGarbageFieldT" + strGFkey );
				// The width is 8 per character of the measured field width, which already includes
				// its padding of 20. For example, 33 gives 264.
				objRslt += p_dgAddrTmpltServices.AddTextTemplate( "ttGarbageField" + strGFkey, "{img:BulletImage.gif}{0}", p_iGarbageFieldLength * 8, false, intIndex, intPosition );
				if (objRslt.IsSuccess)
				{
					p_dgAddrTmpltServices.SetParent("ttGarbageField" + strGFkey);
					// The description is shown after " - " only when it differs from the default
					// string. Otherwise the title appears alone.
					if ( objGF.Description.Equals( NullDefault.StringDefault ) )
					{
						objRslt += p_dgAddrTmpltServices.AddLabel("lblGarbageField" + strGFkey, objGF.Title , NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.TopLeft, false, NullDefault.IntDefault, objGF.Title, true );
					}
					else
					{
						objRslt += p_dgAddrTmpltServices.AddLabel("lblGarbageField" + strGFkey, objGF.Title + " - " + objGF.Description , NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.TopLeft, false, NullDefault.IntDefault, objGF.Title + " - " + objGF.Description, true );
					}
				}
				intIndex++;
				// Going back to the default parent makes the item area a sibling of the title area
				// rather than a child of it.
				p_dgAddrTmpltServices.SetToDefaultParent();
				objGAGarbageField = new GroupArea();
				objGAGarbageField.ID = "gaGarbageField" + strGFkey;
				objGAGarbageField.IndentAutoLayout = true;
				objGAGarbageField.LayoutStyle = GroupArea.AutoLayoutStyle.Table;
				objRslt += p_dgAddrTmpltServices.AddGroupArea(objGAGarbageField);
				p_dgAddrTmpltServices.SetParent("gaGarbageField" + strGFkey);
		
				objGarbageItems = NewComponent( m_GARBAGEITEMSMoniker, CurrentUser ) as IGarbageItemCollection;
				if ( objGarbageItems != null )
				{
					objGarbageItems.GarbageField = objGF.GarbageFieldKey; 
					objRslt += objGarbageItems.Load();
					if ( objRslt.IsSuccess )
					{
						// Fields with no items keep an empty item area and get no contents row.
						if ( objGarbageItems.Count > 0)
						{
							//Add the contents field 
							intContentIndex = 2;			
							// The contents width is 9 per character of "Contents - " (11) plus the
							// contents text. For example, "Paper" gives (11 + 5) * 9 = 144.
							objRslt += p_dgAddrTmpltServices.AddTextTemplate("ttGarbageFieldContent" + strGFkey, "{img:Billing\\Create Address Services\\Bullet2.gif} {0}", (("Contents - ".Length + objGF.Contents.Length) * 9), false, intContentIndex, intContentPos );
							if (objRslt.IsSuccess)
							{
								p_dgAddrTmpltServices.SetParent("ttGarbageFieldContent" + strGFkey);
								objRslt += p_dgAddrTmpltServices.AddLabel("lblGarbageFieldContent" + strGFkey, "Contents - " + objGF.Contents, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.TopLeft, false, NullDefault.IntDefault, objGF.Contents, true );
							}
							// The position is advanced past the contents row before the items are
							// drawn, so RenderGarbageItem places them below it.
							intContentPos++;
							
							// The parent is reset from the contents template to the item area, so
							// the items are not nested inside the contents label.
							p_dgAddrTmpltServices.SetParent("gaGarbageField" + strGFkey);
		
							objRslt += RenderGarbageItem ( p_dgAddrTmpltServices, objGarbageItems , objGF, p_iGarbageItemLength, intContentPos, p_objAddressTemplateService  );
						}
					} 
					else
					{
						objRslt += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to Load GarbageItems in RenderGarbageField()." );
					}
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create GarbageItemCollection object in RenderGarbageField()." );
				}
			}
			return objRslt;
		}
		
		
		 /// <summary>
		 /// Shows the garbage field section only when the service's options define garbage fields.
		 /// It swaps in the quantity/garbage control, clears its group area and then fills it.
		 /// </summary>
		 private Result RenderGarbageFieldsSection( IAddressTemplateService p_objAddressTemplateService)
		
		{
		
			# region Local Variables
		
			Result objRslt = Result.Success;
			IGarbageFieldCollection objGarbageFields ;
			GroupArea objGAGarbageQuantityField;
			DynamicGUI objDyGui;
			int intGarbageFieldLength = NullDefault.IntDefault;
			int intGarbageItemLength = NullDefault.IntDefault;
		
			#endregion Local Variables
		
			//This method check whether there are any garbage fields defined rendering the garbage field section of the page
			objGarbageFields = NewComponent( m_GARBAGEFIELDSMoniker, CurrentUser ) as IGarbageFieldCollection;
			if ( objGarbageFields != null )
			{
				// Fields are filtered by the service's ServiceOptions key, so only fields
				// configured for that option are loaded.
				objGarbageFields.ServiceOptions = p_objAddressTemplateService.ServiceOptions.ServiceOptionsKey;
				objRslt += objGarbageFields.Load();
				if ( objRslt.IsSuccess )
				{
					if ( objGarbageFields.Count > 0)
					{
						objRslt += SwapView( m_QUANTITYGARBAGEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESADDRESSTEMPLATEQUANTITYITEMASCX );
						if (objRslt.IsSuccess)
						{
							objGAGarbageQuantityField = FindControl( m_GARBAGEQUANTITYFIELDGroupArea ) as GroupArea;
							if ( objGAGarbageQuantityField != null )
							{
								objGAGarbageQuantityField.Title = "GARBAGE FIELDS";
								objGAGarbageQuantityField.IconUrl = "Billing\\Create Address Services\\32x32_GarbageFields.gif";
								// Clearing the area first removes controls from any earlier
								// render. New controls built from the same field keys would
								// otherwise sit beside old ones with the same IDs.
								objGAGarbageQuantityField.Controls.Clear();
								objDyGui = new DynamicGUI( objGAGarbageQuantityField  );
								objDyGui.SetToDefaultParent();
		
								if (objRslt.IsSuccess)
								{
									// The widths must be measured before RenderGarbageField runs,
									// because it sizes the templates from them. Both start from
									// the default value.
									objRslt += GetLengthForGarbageField( objGarbageFields, ref intGarbageFieldLength, ref intGarbageItemLength ); 
								}
								if (objRslt.IsSuccess)
								{
									objRslt += RenderGarbageField( objDyGui, objGarbageFields, intGarbageFieldLength, intGarbageItemLength, p_objAddressTemplateService );
								}
							}  
							else
							{
								objRslt += new Result( this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control gaAddrTmpltServices in RenderGarbageFieldsSection()." );
							}
						}
						else
						{
							objRslt += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to Swap CreateAddressServicesQuantityGarbageItems.ascx page in RenderGarbageFieldsSection()." );
						}
					}
					else
					{
						
						// With no garbage fields, only a new service (key 1 or less) gets the
						// blank view. An existing service keeps whatever view is already loaded.
						if ( p_objAddressTemplateService.AddressTemplateServiceKey <= 1 )
						{
							objRslt += SwapView( m_QUANTITYGARBAGEFIELDUcc, PagePath + "/" + m_CREATEADDRESSSERVICESBLANKPage );
						}
					}
				}
				else
				{
					objRslt += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load GarbageFields in RenderGarbageFieldsSection()." );
				}
			}
			else
			{
				objRslt += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create GarbageFieldCollection object in RenderGarbageFieldsSection()." );
			}
			return objRslt;
		}
		#endregion Private Methods
	}
}
