<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Polls" Namespace="Telerik.Polls.WebControls" TagPrefix="polls" %>
<p>
    <asp:LinkButton ID="backButton" runat="server" CausesValidation="false" Text="Back to the list" />
    <asp:LinkButton ID="editButton" runat="server" CausesValidation="false" Text="Edit this poll" />
</p>
<div class="preview">
    <polls:PollBox ID="pollbox" runat="server" />
</div>
<p><asp:LinkButton ID="downEdit" runat="server" CausesValidation="false" Text="Edit this poll" /></p>
