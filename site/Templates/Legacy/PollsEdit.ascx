<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Framework.Web" TagPrefix="fw" %>
<cms:MessageControl ID="msgCtrl" runat="server" />
<p><asp:LinkButton ID="backBtn" runat="server" CausesValidation="false" Text="Back to the list" /></p>
<p><label>Title <asp:TextBox ID="pollTitle" runat="server" CssClass="pollTitle" /></label></p>
<p class="counters">
    <asp:LinkButton ID="resetCounters" runat="server" CausesValidation="false" Text="Reset the votes" />
    <asp:LinkButton ID="releaseBlockedIps" runat="server" CausesValidation="false" Text="Release blocked addresses" />
</p>
<%-- No view state: the editor rebinds the questions in OnLoad, so the posted texts must reach the rebound fields. --%>
<asp:Repeater ID="questionFields" runat="server" EnableViewState="false">
    <ItemTemplate>
        <fieldset class="question">
            <legend>Question</legend>
            <p>
                <asp:TextBox ID="questionText" runat="server" TextMode="MultiLine" Rows="2" Text='<%# Eval("Text") %>' />
                <asp:RequiredFieldValidator ID="titleVal" runat="server" ControlToValidate="questionText" ValidationGroup="pollEditor" Display="Dynamic" CssClass="validator" ErrorMessage="Enter the question." />
                <span id="questionVal" runat="server" class="validator"></span>
                <asp:DropDownList ID="qtypes" runat="server">
                    <asp:ListItem Value="RadioButton" Text="Radio buttons" />
                    <asp:ListItem Value="Checkbox" Text="Check boxes" />
                    <asp:ListItem Value="DropDownList" Text="Drop-down list" />
                </asp:DropDownList>
                <asp:LinkButton ID="deleteQuestion" runat="server" CausesValidation="false" Text="Delete question" />
            </p>
            <asp:Repeater ID="answerFields" runat="server">
                <ItemTemplate>
                    <p class="answer">
                        Answer
                        <asp:TextBox ID="answerTxtBox" runat="server" Text='<%# Eval("Text") %>' />
                        <asp:RequiredFieldValidator ID="answerVal" runat="server" ControlToValidate="answerTxtBox" ValidationGroup="pollEditor" Display="Dynamic" CssClass="validator" ErrorMessage="Enter the answer." />
                        <fw:ColorPicker ID="colorPicker" runat="server" />
                        <asp:LinkButton ID="deleteAnswer" runat="server" CausesValidation="false" Text="Delete answer" />
                    </p>
                </ItemTemplate>
            </asp:Repeater>
            <asp:LinkButton ID="addAnswer" runat="server" CausesValidation="false" Text="Add an answer" />
        </fieldset>
    </ItemTemplate>
</asp:Repeater>
<p><asp:LinkButton ID="addQuestion" runat="server" CausesValidation="false" Text="Add a question" /></p>
<p class="buttons">
    <asp:Button ID="okBtn" runat="server" ValidationGroup="pollEditor" Text="Save" />
    <asp:Button ID="cancelBtn" runat="server" CausesValidation="false" Text="Cancel" />
    <asp:Button ID="deleteBtn" runat="server" CausesValidation="false" Text="Delete this poll" OnClientClick="return confirm('Delete this poll?');" />
</p>
