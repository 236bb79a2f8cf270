<%@ Control Language="C#" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Cms.Web.UI" TagPrefix="cms" %>
<%@ Register Assembly="Telerik.Stubs" Namespace="Telerik.Security.WebControls" TagPrefix="security" %>
<cms:MessageControl ID="message" runat="server" />
<security:PermissionSet ID="PermissionSet" runat="server" />
