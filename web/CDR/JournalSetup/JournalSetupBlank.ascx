<%@ Control Language="C#" %>
<p>Select a transaction type.</p>
