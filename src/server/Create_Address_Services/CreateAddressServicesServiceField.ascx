<%@ Control Language="C#" %>
<wx:GroupArea id="gaServiceField" runat="server" Title="SERVICE FIELDS" />
