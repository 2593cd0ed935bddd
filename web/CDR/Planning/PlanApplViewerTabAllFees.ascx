<%@ Control Language="C#" %>
<!-- #include file="../ApplViewerTabAllFees.inc" -->
