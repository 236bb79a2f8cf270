<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Polls" Namespace="Telerik.Polls.WebControls" TagPrefix="polls" %>
<p>
    <asp:HyperLink ID="backButton" runat="server" Text="Back to the list" />
    <asp:HyperLink ID="editButton" runat="server" Text="Edit this poll" />
</p>
<div class="preview">
    <polls:PollBox ID="pollbox" runat="server" />
</div>
<p><asp:HyperLink ID="downEdit" runat="server" Text="Edit this poll" /></p>
<div id="divFaq" runat="server" class="faq">
    <p>This is the poll as visitors see it. Votes cast here count.</p>
</div>
