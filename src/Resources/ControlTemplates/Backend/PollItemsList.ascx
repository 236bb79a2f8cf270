<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<cms:MessageControl ID="message" runat="server" />
<asp:PlaceHolder ID="mainHolder" runat="server">
    <p><asp:HyperLink ID="addPolls" runat="server" Text="Create a poll" /></p>
    <p class="filterMessage"><asp:Label ID="filterMessage" runat="server" /></p>
    <asp:GridView ID="pollsGrid" runat="server" DataKeyNames="ID" AllowSorting="true" GridLines="None" CssClass="pollsGrid">
        <Columns>
            <asp:TemplateField HeaderText="Title" SortExpression="Title">
                <ItemTemplate>
                    <asp:PlaceHolder ID="linkTitle" runat="server"><asp:HyperLink ID="title" runat="server" Text='<%# Eval("Title") %>' /></asp:PlaceHolder>
                    <asp:Label ID="noLinkTitle" runat="server" Visible="false" Text='<%# Eval("Title") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="Owner" HeaderText="Owner" SortExpression="Owner" />
            <asp:BoundField DataField="CreationDate" HeaderText="Created" SortExpression="CreationDate" DataFormatString="{0:d}" />
            <asp:BoundField DataField="VoterNumber" HeaderText="Voters" SortExpression="VoterNumber" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:HyperLink ID="view" runat="server" Text="View" />
                    <asp:HyperLink ID="edit" runat="server" Text="Edit" />
                    <asp:LinkButton ID="delete" runat="server" CommandName="DeletePoll" Text="Delete" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:PlaceHolder>
<asp:PlaceHolder ID="welcomeHolder" runat="server" Visible="false">
    <div class="welcome">
        <h2>Welcome to polls</h2>
        <p>There are no polls yet. Ask your visitors a question: <asp:HyperLink ID="createPoll" runat="server" Text="create the first poll" />.</p>
    </div>
</asp:PlaceHolder>
