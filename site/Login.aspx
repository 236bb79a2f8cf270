<%@ Page Language="C#" Inherits="ExampleSite.LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title><link rel="stylesheet" href="site.css" /></head>
<body>
  <p class="nav"><a href="Default.aspx">Public page</a> | <a href="Editor.aspx">Page editor</a> | <a href="Admin/Default.aspx">Polls</a> | <a href="Admin/Settings.aspx">Settings</a> | <a href="Admin/Legacy.aspx">Legacy panel</a> | <a href="Login.aspx">Sign in</a></p>
  <form id="form1" runat="server">
    <p>User <asp:TextBox ID="user" runat="server" /> Password <asp:TextBox ID="password" TextMode="Password" runat="server" />
    <asp:Button ID="login" Text="Sign in" runat="server" /> <asp:Label ID="failure" runat="server" /></p>
  </form>
</body>
</html>
