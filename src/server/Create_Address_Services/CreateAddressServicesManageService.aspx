<%@ Page Language="C#" Inherits="Welririx.Billing.CreateAddressServicesManageService" %>
<!DOCTYPE html>
<html><head><title>Create Address Services</title></head>
<body>
<form id="form1" runat="server">
<h1>Service</h1>
<wx:NavigationBar id="nbAddrTmpltService" runat="server">
  <wx:Button id="btnSave" runat="server" Text="Save" Event="OnSaveAddressTemplateService" />
  <wx:Button id="btnCancel" runat="server" Text="Cancel" Event="OnClickCancel" />
</wx:NavigationBar>
<wx:GroupArea id="gaServiceDef" runat="server" Title="Service Definition">
  <p><wx:EditBox id="ebService" runat="server" Caption="Service" Binding="AddressTemplateService.ServiceOptions.ServiceDefinition.Service" Format="ToUpper" PopupEvent="OnClickPopupServiceDefinition" />
  <wx:EditBox id="ebDistrict" runat="server" Caption="District" Binding="AddressTemplateService.ServiceOptions.ServiceDistrict.Code" Format="ToUpper" />
  <wx:EditBox id="ebAccountClass" runat="server" Caption="Account class" Binding="AddressTemplateService.ServiceOptions.Class.Code" Format="ToUpper" />
  <wx:Label id="lblLoadOrEditService" runat="server" Text="Load" Event="OnClickLoadOrEditServiceDefinition" /></p>
  <p><wx:EditBox id="ebServiceType" runat="server" Caption="Service type" Enabled="false" /></p>
</wx:GroupArea>
<wx:UserControlContainer id="UCCServiceField" runat="server" />
<wx:UserControlContainer id="UCCQuantityGarbageField" runat="server" />
<wx:GroupArea id="gaAddrTmpltServices" runat="server" Title="Service Details">
  <p><wx:CheckBox id="chkIncInBuilderAccount" runat="server" Caption="Include in builder account" Binding="AddressTemplateService.IsForBuilders" /></p>
  <p><wx:EditBox id="ebClass1" runat="server" Caption="Service class 1" Binding="AddressTemplateService.ServiceClass1.Code" />
  <wx:EditBox id="ebClass2" runat="server" Caption="Service class 2" Binding="AddressTemplateService.ServiceClass2.Code" /></p>
  <p><wx:EditBox id="ebConsumptionBillable" runat="server" Caption="Consumption billable %" Binding="AddressTemplateService.ConsumptionPercentage" Format="Numeric" MinValue="0" MaxValue="100" />
  <wx:EditBox id="ebImperviousArea" runat="server" Caption="Impervious area %" Binding="AddressTemplateService.ImperviousPercentage" Format="Numeric" MinValue="0" MaxValue="100" /></p>
</wx:GroupArea>
</form>
</body></html>
