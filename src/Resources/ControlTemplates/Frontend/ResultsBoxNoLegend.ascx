<%@ Control Language="C#" %>
<h2 class="pollTitle"><asp:Literal ID="pollTitle" runat="server" /></h2>
<asp:Repeater ID="questionsList" runat="server">
    <ItemTemplate>
        <div class="question">
            <h3><%# Eval("Text") %></h3>
            <asp:Repeater ID="answersList" runat="server">
                <ItemTemplate>
                    <div class="answer">
                        <span class="answerText"><%# Eval("Text") %></span>
                        <span class="percentage"><asp:Literal ID="percentage" runat="server" />%</span>
                        <asp:Panel ID="chartPanel" runat="server" CssClass="chartPanel" />
                    </div>
                </ItemTemplate>
            </asp:Repeater>
        </div>
    </ItemTemplate>
</asp:Repeater>
<p class="votes"><asp:Label ID="votesText" runat="server" /></p>
<p class="initialMessage"><asp:Label ID="initialMessage" runat="server" /></p>
