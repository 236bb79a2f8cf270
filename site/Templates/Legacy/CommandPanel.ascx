<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<ul class="commands">
    <li><asp:LinkButton ID="allPolls" runat="server" CommandName="AllPolls" CausesValidation="false" Text="All polls" /></li>
    <li><asp:LinkButton ID="myPolls" runat="server" CommandName="MyPolls" CausesValidation="false" Text="My polls" /></li>
    <li><asp:HyperLink ID="pollsByDate" runat="server" Text="Polls by date" /></li>
</ul>
<p class="dates">
    From <telerik:RadDatePicker ID="fromDatePicker" runat="server" />
    to <telerik:RadDatePicker ID="toDatePicker" runat="server" />
    <asp:Button ID="btnShow" runat="server" CommandName="PollsByDate" ValidationGroup="pollsByDate" Text="Show" />
    <asp:CustomValidator ID="dateValidator" runat="server" ValidationGroup="pollsByDate" Display="Dynamic" CssClass="validator" ErrorMessage="Pick both dates, the second not before the first." />
</p>
<p><asp:LinkButton ID="btnPerms" runat="server" CommandName="Permissions" CausesValidation="false" Text="Permissions" /></p>
