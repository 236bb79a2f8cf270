<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<cms:MessageControl ID="msgCtrl" runat="server" />
<p><asp:HyperLink ID="backBtn" runat="server" Text="Back to the list" /></p>
<p class="buttons"><asp:Button ID="okBtnUp" runat="server" Text="Save" /> <asp:HyperLink ID="cancelBtnUp" runat="server" Text="Cancel" /></p>
<p><label>Title <asp:TextBox ID="pollTitle" runat="server" CssClass="pollTitle" /></label></p>
<asp:Repeater ID="questionFields" runat="server">
    <ItemTemplate>
        <fieldset class="question">
            <legend><span id="titleVal" runat="server">Questions</span></legend>
            <p>
                <asp:TextBox ID="questionText" runat="server" TextMode="MultiLine" Rows="2" Text='<%# Eval("Text") %>' />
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
                        <span id="titleVal" runat="server">Answer</span>
                        <asp:Literal ID="index" runat="server" />.
                        <asp:TextBox ID="answerTxtBox" runat="server" Text='<%# Eval("Text") %>' />
                        <telerik:RadColorPicker ID="colorPicker" runat="server" />
                        <asp:LinkButton ID="deleteAnswer" runat="server" CausesValidation="false" EnableViewState="false" Text="Delete answer" />
                    </p>
                </ItemTemplate>
            </asp:Repeater>
            <asp:LinkButton ID="addAnswer" runat="server" CausesValidation="false" Text="Add an answer" />
        </fieldset>
    </ItemTemplate>
</asp:Repeater>
<p><asp:LinkButton ID="addQuestion" runat="server" CausesValidation="false" Text="Add a question" /></p>
<p class="buttons"><asp:Button ID="okBtn" runat="server" Text="Save" /> <asp:HyperLink ID="cancelBtn" runat="server" Text="Cancel" /></p>
<div id="divFaq" runat="server" class="faq">
    <p>Each question shows its answers as radio buttons, check boxes or a drop-down list. The colour of an answer is the colour of its bar in the results.</p>
</div>
