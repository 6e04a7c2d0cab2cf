<%@ Control Language="C#" %>
<wx:GroupArea id="gaGarbageQuantityField" runat="server" />
