<%@ Page Language="C#" AutoEventWireup="true" Inherits="LoginPage" %>
<%-- Stand-in for the portal's sign-in: a user name of the database signs in, with no password. --%>
<!DOCTYPE html>
<html>
<body>
    <form id="form1" runat="server">
        <p><asp:Label ID="lblMessage" runat="server" /></p>
        <asp:Label ID="lblUser" runat="server" AssociatedControlID="txtUser" />
        <asp:TextBox ID="txtUser" runat="server" />
        <asp:Label ID="lblLanguage" runat="server" AssociatedControlID="ddlLanguage" />
        <asp:DropDownList ID="ddlLanguage" runat="server">
            <asp:ListItem>PT</asp:ListItem>
            <asp:ListItem>EN</asp:ListItem>
            <asp:ListItem>FR</asp:ListItem>
            <asp:ListItem>ES</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnSignIn" runat="server" OnClick="btnSignIn_Click" />
    </form>
</body>
</html>
