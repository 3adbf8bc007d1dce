<%@ Page Language="C#" AutoEventWireup="false" Inherits="EmployeesMonthWorkResume" %>
<%@ Register Assembly="DevExpressStubs" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="DevExpressStubs" Namespace="DevExpress.Web.ASPxTreeList" TagPrefix="dx" %>
<%@ Register Assembly="DevExpressStubs" Namespace="DevExpress.XtraReports.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label28" runat="server" /></h1>
        <dx:ASPxLabel ID="ASPxLabel3" runat="server" />
        <dx:ASPxDropDownEdit ID="ddNodes" runat="server">
            <DropDownWindowTemplate>
                <dx:ASPxTreeList ID="TreeDeps" runat="server" KeyFieldName="id" ParentFieldName="parentId" TextFieldName="name" />
            </DropDownWindowTemplate>
        </dx:ASPxDropDownEdit>
        <dx:ASPxLabel ID="ASPxLabel4" runat="server" />
        <dx:ASPxDateEdit ID="ASPxDateEdit1" runat="server" AutoPostBack="true" OnDateChanged="ASPxDateEdit1_DateChanged" />
        <dx:ASPxLabel ID="ASPxLabel1" runat="server" />
        <dx:ASPxDateEdit ID="ASPxDateEdit2" runat="server" />
        <dx:ASPxButton ID="ASPxButtonReport" runat="server" OnClick="Button1_Click" />
        <dx:ASPxWebDocumentViewer ID="ASPxWebDocumentViewer1" runat="server" />
    </form>
</body>
</html>
