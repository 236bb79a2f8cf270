<%@ Control Language="C#" %>
<p>
    <label>Default provider <asp:DropDownList ID="ProviderDropDownList" runat="server" /></label>
    <asp:Button ID="SavePollButton" runat="server" Text="Save" />
</p>
