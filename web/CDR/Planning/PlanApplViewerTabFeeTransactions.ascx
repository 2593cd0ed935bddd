<%@ Control Language="C#" %>
<!-- #include file="../ApplViewerTabFeeTransactions.inc" -->
