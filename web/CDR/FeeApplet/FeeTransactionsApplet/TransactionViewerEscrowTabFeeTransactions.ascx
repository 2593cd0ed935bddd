<%@ Control Language="C#" %>
<p>Escrow transactions have no fee transactions.</p>
