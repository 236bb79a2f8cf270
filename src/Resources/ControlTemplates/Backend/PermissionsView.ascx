<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Security.WebControls" TagPrefix="security" %>
<div id="divWorkArea" runat="server" class="workArea">
    <cms:MessageControl ID="message" runat="server" />
    <security:PermissionSet ID="PermissionSet1" runat="server" />
</div>
<div id="divFaq" runat="server" class="faq">
    <p>Check the rights each role holds on the polls of this provider. Users of an unrestricted role hold them all; owners may also edit their own polls.</p>
</div>
