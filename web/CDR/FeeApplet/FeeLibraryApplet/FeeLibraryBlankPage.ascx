<%@ Control Language="C#" %>
<p>Select a fee class or a fee type.</p>
