<%@ Control Language="C#" %>
<p>Escrow transactions have no fees.</p>
