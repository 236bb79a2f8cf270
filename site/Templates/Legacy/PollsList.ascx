<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<cms:MessageControl ID="message" runat="server" />
<asp:PlaceHolder ID="mainHolder" runat="server">
    <p><asp:LinkButton ID="addPolls" runat="server" CausesValidation="false" Text="Create a poll" /></p>
    <p class="filterMessage"><asp:Label ID="filterMessage" runat="server" /></p>
    <asp:GridView ID="pollsGrid" runat="server" DataKeyNames="ID" AllowSorting="true" GridLines="None" CssClass="pollsGrid">
        <Columns>
            <asp:TemplateField HeaderText="Title" SortExpression="Title">
                <ItemTemplate><asp:LinkButton ID="title" runat="server" CommandName="View" CausesValidation="false" Text='<%# Eval("Title") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <ItemTemplate><asp:LinkButton ID="edit" runat="server" CommandName="Edit" CausesValidation="false" Text="Edit" /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="Owner" HeaderText="Owner" SortExpression="Owner" />
            <asp:BoundField DataField="CreationDate" HeaderText="Created" SortExpression="CreationDate" DataFormatString="{0:d}" />
            <asp:BoundField DataField="VoterNumber" HeaderText="Voters" SortExpression="VoterNumber" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="view" runat="server" CommandName="View" CausesValidation="false" Text="View" />
                    <asp:LinkButton ID="delete" runat="server" CommandName="DeletePoll" CausesValidation="false" Text="Delete" OnClientClick="return confirm('Delete this poll?');" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:PlaceHolder>
<asp:PlaceHolder ID="welcomeHolder" runat="server" Visible="false">
    <div class="welcome">
        <h2>Welcome to polls</h2>
        <p>There are no polls yet. <asp:LinkButton ID="createPoll" runat="server" CausesValidation="false" Text="Create the first poll" /></p>
    </div>
</asp:PlaceHolder>
