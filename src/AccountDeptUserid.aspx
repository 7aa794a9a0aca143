<%-- Stand-in for the hospital's sign-in, which is not part of this module: it only sets the hospital id. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Button1_Click(object sender, EventArgs e)
    {
        Session["hhid"] = TextBox1.Text;
        Response.Redirect("Return_medicine.aspx");
    }
</script>
<html>
<body>
    <form id="Form1" runat="server">
        Hospital id: <asp:TextBox ID="TextBox1" runat="server"></asp:TextBox>
        <asp:Button ID="Button1" runat="server" Text="Sign in" OnClick="Button1_Click" />
    </form>
</body>
</html>
