<%@ Page Language="C#" Inherits="Welririx.Billing.CreateAddressServicesCompoundMeterPopup" %>
<!DOCTYPE html>
<html><head><title>Create Address Services</title></head>
<body>
<form id="form1" runat="server">
<h1>Compound Meters</h1>
<wx:GroupArea id="gaAccountFieldsServices" runat="server" Title="Water Meter Services">
  <p><wx:Label id="lblMessage" runat="server" Text="Choose the compound meter use of each water meter service, then Continue." /></p>
  <wx:Grid id="gdWaterMeterServices" runat="server" DataComponent="AddressServiceCollection" KeyField="ServiceOptions.ServiceOptionsKey" UpdateEvent="OnClickPromptGridUpdate">
    <wx:GridColumn id="gcServiceOptionsKey" runat="server" ColumnID="ServiceOptionsKey" DataField="ServiceOptions.ServiceOptionsKey" HeaderText="Service options" />
    <wx:GridColumn id="gcMeterService" runat="server" ColumnID="Service" DataField="ServiceOptions.ServiceDefinition.Service" HeaderText="Service" />
    <wx:GridColumn id="gcCompoundMeter" runat="server" ColumnID="CompoundMeter" DataField="MeterRegUse" HeaderText="Compound meter use" EditEnum="Welririx.Billing.ServicePositionMeterRegUse, Welririx.Billing" />
  </wx:Grid>
</wx:GroupArea>
<wx:GroupArea id="gaAddressTemplateServices" runat="server" Title="Template Services">
  <wx:Grid id="gdAddressTemplateServices" runat="server" DataComponent="AddressTemplateServiceCollection" KeyField="AddressTemplateServiceKey" SortColumn="DisplayOrder">
    <wx:GridColumn id="gcDisplayOrder" runat="server" ColumnID="DisplayOrder" DataField="DisplayOrder" HeaderText="Order" />
    <wx:GridColumn id="gcAddressTemplateServiceKey" runat="server" ColumnID="AddressTemplateServiceKey" DataField="AddressTemplateServiceKey" HeaderText="Key" />
    <wx:GridColumn id="gcService" runat="server" ColumnID="Service" DataField="ServiceOptions.ServiceDefinition.Service" HeaderText="Service" />
    <wx:GridColumn id="gcDistrict" runat="server" ColumnID="District" DataField="ServiceOptions.ServiceDistrict.Code" HeaderText="District" />
    <wx:GridColumn id="gcAccountClass" runat="server" ColumnID="AccountClass" DataField="ServiceOptions.Class.Code" HeaderText="Account class" />
  </wx:Grid>
</wx:GroupArea>
<p><wx:Button id="btnContinue" runat="server" Text="Continue" Event="OnClickContinue" /> <wx:Button id="btnCancel" runat="server" Text="Cancel" Event="OnClickCancel" /></p>
</form>
</body></html>
