<%@ Page Language="C#" Inherits="ExampleSite.SettingsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Settings</title><link rel="stylesheet" href="../site.css" /></head>
<body>
  <p class="nav"><a href="../Default.aspx">Public page</a> | <a href="../Editor.aspx">Page editor</a> | <a href="../Admin/Default.aspx">Polls</a> | <a href="../Admin/Settings.aspx">Settings</a> | <a href="../Admin/Legacy.aspx">Legacy panel</a> | <a href="../Login.aspx">Sign in</a></p>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="slot" runat="server" />
  </form>
</body>
</html>
