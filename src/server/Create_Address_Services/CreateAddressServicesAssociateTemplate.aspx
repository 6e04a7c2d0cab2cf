<%@ Page Language="C#" Inherits="Welririx.Billing.CreateAddressServicesAssociateTemplate" %>
<!DOCTYPE html>
<html><head><title>Create Address Services</title></head>
<body>
<form id="form1" runat="server">
<h1>Create Address Services</h1>
<wx:GroupArea id="gaAccountFieldsServices" runat="server" Title="Address Template">
  <p><wx:EditBox id="ebTemplateID" runat="server" Caption="Address template ID" Binding="AddressTemplate.TemplateID" Format="ToUpper" PopupEvent="OnClickPopupAddressTemplateIDs" /></p>
  <p><wx:Label id="lblViewModifyAccountFieldsAndServices" runat="server" Text="View/Modify Account Fields and Services" Event="OnClickViewModifyAccountFieldsAndServices" />
  <wx:Label id="lblSpecifyDifferentTemplate" runat="server" Text="Specify a different template" Event="OnClickSpecifyDifferentTemplate" /></p>
  <wx:UserControlContainer id="uccAccountFieldsAndServices" runat="server" />
</wx:GroupArea>
<wx:NavigationBar id="nvAddressServiceBar" runat="server">
  <wx:Button id="btnPrevious" runat="server" Text="Previous" Event="OnPreviousAddressService" />
  <wx:Button id="btnGenerate" runat="server" Text="Generate" Event="OnGenerateAccountFieldAndServices" />
  <wx:Button id="btnSpacer" runat="server" Visible="false" />
  <wx:Button id="btnClear" runat="server" Text="Clear" Event="OnClickAddressTemplateClear" />
  <wx:Button id="btnClose" runat="server" Text="Close" Event="Close" />
</wx:NavigationBar>
</form>
</body></html>
