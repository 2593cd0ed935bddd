<%@ Control Language="C#" %>
<wx:EditBox ID="ebFirstName" runat="server" Label="First name" Bind="Identity.FirstName" />
<wx:EditBox ID="ebLastName" runat="server" Label="Last name" Bind="Identity.LastName" />
