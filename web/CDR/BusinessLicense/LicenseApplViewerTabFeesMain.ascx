<%@ Control Language="C#" %>
<!-- #include file="../ApplViewerTabFeesMain.inc" -->
