<%@ Page Language="C#" Inherits="Welririx.Billing.CreateAddressServicesSearch" %>
<!DOCTYPE html>
<html><head><title>Create Address Services</title></head>
<body>
<form id="Form1" runat="server">
<h1>Create Address Services</h1>
<wx:GroupArea id="gaSearch" runat="server" Title="Address Selection">
  <p><wx:EditBox id="ebRouteId" runat="server" Caption="Billing route ID" Binding="Route.RouteId" PopupEvent="OnClickAddressSelectionAddressRoutePopup" /></p>
  <p><wx:Label id="lblAddress" runat="server" Text="Address" /></p>
  <wx:UserControlContainer id="uccAddressSearch" runat="server" Applet="Welririx.Property.AddressSearchApplet" />
  <p><wx:Label id="lblSelectAll" runat="server" Text="Select all" Event="OnClickSelectAll" /> <wx:Label id="lblClearAll" runat="server" Text="Clear all" Event="OnClickClearAll" /></p>
  <wx:Grid id="grdAddress" runat="server" KeyField="AddrKey" MultiSelect="true">
    <wx:GridColumn id="gcAddressKey" runat="server" ColumnID="AddressKey" DataField="AddrKey" HeaderText="Key" />
    <wx:GridColumn id="gcAddress" runat="server" ColumnID="Address" DataField="Address" HeaderText="Address" />
    <wx:GridColumn id="gcAllowDuplicateServices" runat="server" ColumnID="AllowDuplicateServices" DataField="AllowDuplicateServices" HeaderText="Duplicate services allowed" />
  </wx:Grid>
</wx:GroupArea>
<wx:NavigationBar id="nvAccountSlection" runat="server">
  <wx:Button id="btnSearch" runat="server" Text="Search" Event="OnClickAddressSelectionSearch" />
  <wx:Button id="btnNext" runat="server" Text="Next" Event="OnClickAddressSelectionNext" />
  <wx:Button id="btnSpacer" runat="server" Visible="false" />
  <wx:Button id="btnClear" runat="server" Text="Clear" Event="OnClickAddressSelectionClear" />
  <wx:Button id="btnClose" runat="server" Text="Close" Event="Close" />
</wx:NavigationBar>
</form>
</body></html>
