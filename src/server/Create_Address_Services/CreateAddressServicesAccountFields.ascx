<%@ Control Language="C#" Inherits="Welririx.Billing.CreateAddressServicesAccountFields" %>
<wx:GroupArea id="gaAccountFields" runat="server" Title="Account Fields">
  <wx:Label id="lblAccountFields" runat="server" Text="Account fields of the template:" />
  <p><wx:EditBox id="ebBillingCycle" runat="server" Caption="Billing cycle" Binding="AddressTemplate.BillingCycle.Code" />
  <wx:EditBox id="ebArea" runat="server" Caption="Area" Binding="AddressTemplate.Area.Code" /></p>
  <p><wx:EditBox id="ebAccountClass" runat="server" Caption="Account class" Binding="AddressTemplate.AccountClass.Code" />
  <wx:EditBox id="ebGroup" runat="server" Caption="Group" Binding="AddressTemplate.AccountGroup.Code" />
  <wx:EditBox id="ebSubGroup" runat="server" Caption="Subgroup" Binding="AddressTemplate.AccountSubgroup.Code" /></p>
</wx:GroupArea>
<wx:GroupArea id="gaAddressTemplateServices" runat="server" Title="Services">
  <p><wx:Label id="lblAddressTemplateServices" runat="server" Text="Add a service" Event="OnClickAddAddressTemplateService" /></p>
  <wx:Grid id="gdAddressTemplateServices" runat="server" DataComponent="AddressTemplateServiceCollection" KeyField="AddressTemplateServiceKey" SortColumn="DisplayOrder"
      EditEvent="OnClickEditAddressTemplateService" DeleteEvent="OnClickDeleteAddressTemplateService" AllowRearrange="true">
    <wx:GridColumn id="gcDisplayOrder" runat="server" ColumnID="DisplayOrder" DataField="DisplayOrder" HeaderText="Order" />
    <wx:GridColumn id="gcAddressTemplateServiceKey" runat="server" ColumnID="AddressTemplateServiceKey" DataField="AddressTemplateServiceKey" HeaderText="Key" />
    <wx:GridColumn id="gcService" runat="server" ColumnID="Service" DataField="ServiceOptions.ServiceDefinition.Service" HeaderText="Service" />
    <wx:GridColumn id="gcDistrict" runat="server" ColumnID="District" DataField="ServiceOptions.ServiceDistrict.Code" HeaderText="District" />
    <wx:GridColumn id="gcAccountClass" runat="server" ColumnID="AccountClass" DataField="ServiceOptions.Class.Code" HeaderText="Account class" />
  </wx:Grid>
</wx:GroupArea>
