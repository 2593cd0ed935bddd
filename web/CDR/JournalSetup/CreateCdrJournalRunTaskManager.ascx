<%@ Control Language="C#" Inherits="Welririx.CDR.CreateCdrJournalRunTaskManager" %>
<p>Create CDR Journal Run: this task takes no settings.</p>
