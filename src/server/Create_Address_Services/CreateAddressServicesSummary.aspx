<%@ Page Language="C#" Inherits="Welririx.Billing.CreateAddressServicesSummary" %>
<!DOCTYPE html>
<html><head><title>Create Address Services</title></head>
<body>
<form id="form1" runat="server">
<h1>Create Address Services</h1>
<wx:GroupArea id="gaAccountFieldsAndSummary" runat="server" Title="Summary" />
<p><wx:Button id="btnClose" runat="server" Text="Close" Event="Close" /></p>
</form>
</body></html>
