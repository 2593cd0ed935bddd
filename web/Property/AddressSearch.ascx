<%@ Control Language="C#" %>
<wx:EditBox ID="ebHouseNumber" runat="server" Label="House Number" />
<wx:EditBox ID="ebStreetName" runat="server" Label="Street" />
<wx:EditBox ID="ebCity" runat="server" Label="City" />
<wx:EditBox ID="ebZipCode" runat="server" Label="Zip Code" />
