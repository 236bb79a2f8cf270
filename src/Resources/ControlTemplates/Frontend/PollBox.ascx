<%@ Control Language="C#" %>
<h2 class="pollTitle"><asp:Literal ID="pollTitle" runat="server" /></h2>
<asp:Repeater ID="questionsList" runat="server">
    <ItemTemplate>
        <fieldset class="question">
            <legend><%# Eval("Text") %></legend>
            <asp:PlaceHolder ID="answersList" runat="server" />
            <asp:Label ID="validator" runat="server" CssClass="validator" Visible="false" Text="Please answer this question." />
        </fieldset>
    </ItemTemplate>
</asp:Repeater>
<p class="vote">
    <asp:Button ID="voteBtn" runat="server" />
    <asp:Label ID="voteInfo" runat="server" CssClass="voteInfo" />
    <asp:LinkButton ID="resultsLink" runat="server" CssClass="resultsLink" Text="See the results" />
</p>
