<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Return_medicine.aspx.cs" Inherits="Return_medicine" EnableEventValidation="false" %>

<%@ Register Src="Header_medicine.ascx" TagName="Header_medicine" TagPrefix="uc1" %>
<%@ Register Src="sidemenu_medicine.ascx" TagName="sidemenu_medicine" TagPrefix="uc2" %>
<%@ Register Src="Footer.ascx" TagName="Footer" TagPrefix="uc3" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml" >
<head id="Head1" runat="server">
    <title>Returned Number Of Pieces</title>
     <script type="text/javascript" src="Jsscript/ajax.js" language="javascript"></script>
    <link href="style/corporatestyle.css" type="text/css" rel="stylesheet" />
    <link href="style/corporatestylefriend.css" type="text/css" rel="stylesheet" />
    <link href="style/style.css" type="text/css" rel="StyleSheet" />
    <link href="style/style1.css" type="text/css" rel="StyleSheet" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/modal.css" type="text/css" />
    <link rel="stylesheet" href="style/stylefont.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/modal.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/modal.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/modal.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
    <link rel="stylesheet" href="style/modal.css" type="text/css" />
    <link rel="stylesheet" href="style/dhtmlwindow.css" type="text/css" />
</head>
<body style="width: 100%" >		
		<form id="Form1" method="post" runat="server">
		<div style="width:100%;text-align:center;" >
            <uc1:Header_medicine ID="Header_medicine1" runat="server" />
           <table width="100%">
        <tr>        
         <td style="width: 25%; " valign="top">
             <uc2:sidemenu_medicine ID="Sidemenu_medicine1" runat="server" />
             <asp:TextBox ID="TextBox3" runat="server" Font-Bold="False" Font-Italic="False" Font-Names="Sylfaen" Font-Size="Medium" ForeColor="Black" Height="18px" Width="144px" CssClass="Form_fields"></asp:TextBox></td>
                                 <td align="left" style="font-weight: bold; font-size: 10pt; width: 43%; color: #0000ff;
                                     height: 2px; background-color: #ccffcc">
             <asp:ImageButton ID="ImageButton1" runat="server" Height="21px" ImageUrl="~/Button/search_pid2.GIF" Width="71px" OnClick="ImageButton1_Click" /></td>
                             </tr>
                         </table>
                     </td>
                 </tr>
                 <tr>
                     <td colspan="3" id="tbl1" runat="server" align="center" valign="top" style="width: 484px">
                         <br />
         
           <asp:DataList ID="dl_returne" runat="server" DataKeyField="Medicine_Id" Font-Bold="False" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" Font-Underline="False" Height="1px" HorizontalAlign="Center" Width="1px" CellPadding="4" OnCancelCommand="dl_returne_CancelCommand" OnItemCommand="dl_returne_ItemCommand" OnUpdateCommand="dl_returne_UpdateCommand">
            <EditItemTemplate>
                                <asp:Label ID="Label14" runat="server" Text="Number of pieces  returned" Font-Names="Magneto" Font-Underline="True" Height="35px" Width="236px"></asp:Label>
                               </td>
                            <td style="width: 152px;">
                                <asp:TextBox ID="TextBox2" runat="server" AutoPostBack="True" CausesValidation="True" BackColor="White" Font-Bold="True" Font-Names="Sylfaen" ForeColor="Black" Width="67px"></asp:TextBox></td>
                        </tr>
                        <tr>
                            <td colspan="2">
                                <asp:ImageButton ID="ImageButton3" runat="server" CommandName="update" Height="24px" ImageUrl="~/Button/btn_update.png" />&nbsp;
                                <asp:ImageButton ID="ImageButton4" runat="server" CommandName="cancel" Height="20px" ImageUrl="~/Button/btn_cancel.JPG" Width="59px" />&nbsp;</td>
                        </tr>
                    </table>
                </div>
            </EditItemTemplate>
            <ItemTemplate>
                                <asp:Label ID="Label20" runat="server" Font-Bold="True" Font-Names="Arial" Text='<%# Eval("Medicine_Id") %>'></asp:Label>
                                <asp:Label ID="Label1" runat="server" Text="Medicine Category" Width="138px" Font-Bold="True" Font-Names="Arial" ForeColor="Blue" Height="1px"></asp:Label>&nbsp;</td>
                            <td style="width: 1%; height: 26px">
                                                :</td>
                            <td style="width: 1251px" align="left">
                                <asp:Label ID="Label8" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("medicineCategory") %>'></asp:Label>
                                <asp:Label ID="Label2" runat="server" Text="Medicine Type" Font-Bold="True" Font-Names="Arial" Width="116px"></asp:Label></td>
                            <td style="width: 1%; height: 26px">
                                                :</td>
                            <td style="width: 1251px;" align="left">
                                <asp:Label ID="Label9" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("medicineType") %>'></asp:Label>
                                <asp:Label ID="Label3" runat="server" Text="Medicine Name" Font-Bold="True" Font-Names="Arial" ForeColor="Blue" Width="116px"></asp:Label>
                                <asp:Label ID="Label10" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("medicineName") %>'></asp:Label>
                                <asp:Label ID="Label4" runat="server" Text="Number Of Pieces"></asp:Label>
                                <asp:Label ID="Label11" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("quantity") %>'></asp:Label>
                                <asp:LinkButton ID="LinkButton1" runat="server" CommandName="not_for_sale" ForeColor="Red">Not For Sale</asp:LinkButton>
                                <asp:ImageButton ID="ImageButton2" runat="server" CommandName="edit" ImageUrl="~/Button/btn_update.png" Height="17px" Width="60px" />
                                <asp:Label ID="Label5" runat="server" Text="Expiry Date" Font-Bold="True" Font-Names="Arial" ForeColor="Blue" Width="111px"></asp:Label>
                                <asp:Label ID="Label12" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("expirydate") %>'></asp:Label>
                                <asp:Label ID="Label6" runat="server" Text="Batch Number" Font-Bold="True" Font-Names="Arial" Width="106px"></asp:Label></td>
                            <td style="width: 1%; height: 26px">
                                                :</td>
                            <td style="width: 1251px; height: 25px;" align="left">
                                <asp:Label ID="Label13" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black" Text='<%# Eval("batchnumber") %>'></asp:Label>
                                <asp:Label ID="Label17" runat="server" Font-Bold="True" Font-Names="Arial" Text="Purchase price of each piece" Width="186px" ForeColor="Blue" Height="9px"></asp:Label>
                                <asp:Label ID="Label18" runat="server" Font-Bold="True" Font-Names="Arial" Text='<%# Eval("price") %>'></asp:Label>
                                <asp:Label ID="Label7" runat="server" Text="Returned Price" Font-Bold="True" Font-Names="Arial" ForeColor="Blue" Width="98px"></asp:Label></td>
                            <td style="width: 1%; height: 26px">
                                                :</td>
                            <td style="width: 1251px;" align="left">
                                &nbsp;<asp:Label ID="Label16" runat="server" Font-Bold="True" Font-Names="Arial" ForeColor="Black"></asp:Label></td>
                        </tr>
                    </table>
                </div>
            </ItemTemplate>
            <FooterStyle Font-Bold="True" ForeColor="White" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" Font-Underline="False" />
            <AlternatingItemStyle Font-Bold="False" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" Font-Underline="False" />
            <ItemStyle Font-Bold="False" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" Font-Underline="False" />
            <SelectedItemStyle Font-Bold="True" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" Font-Underline="False" />
            <HeaderStyle Font-Bold="True" Font-Names="Georgia" Font-Underline="True" Font-Italic="False" Font-Overline="False" Font-Strikeout="False" />
           </asp:DataList></td>
                                     <asp:HiddenField ID="HiddenField1" runat="server" Value="0" />
                                 </td>
                             </tr>
                             <tr>
                                 <td align="center" style="width: 100px; ">
                            <asp:LinkButton ID="Back" runat="server" Width="165px" Font-Bold="True" Font-Names="Algerian" ForeColor="Blue" OnClick="Back_Click"><< PREVIOUS</asp:LinkButton></td>
                                 <td align="center" style="width: 100px; ">
                                     &nbsp;<asp:LinkButton ID="Next" runat="server" Font-Bold="True" Font-Names="Algerian" ForeColor="Red" OnClick="Next_Click">NEXT>></asp:LinkButton></td>
                             </tr>
                         </table>
                     </td>
                 </tr>
             </table>        
           
         </td>
        </tr>       
        </table>
			
                <uc3:Footer ID="Footer1" runat="server" />
           </div>
		</form>
	</body>
</HTML>
