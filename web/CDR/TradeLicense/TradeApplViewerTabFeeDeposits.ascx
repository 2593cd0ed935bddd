<%@ Control Language="C#" %>
<!-- #include file="../ApplViewerTabFeeDeposits.inc" -->
