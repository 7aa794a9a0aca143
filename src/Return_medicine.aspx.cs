/*
 * Looks up a medicine by name for the id in Session["hhid"], shows its matching stock rows one at
 * a time, and records returns against them. The search button stores the name in session and
 * resets the row offset kept in HiddenField1. show() queries the joined medicine and stock rows,
 * binds the row at that offset to dl_returne, and sets the Back and Next links. It also shows or
 * hides each item's buttons according to the stock status. Editing an item adds a returned
 * quantity to stock and accumulates returned_price, while the not-for-sale command sets the status
 * to '0' and inserts a return record. The handlers mostly call show() again after they change the
 * offset, the edit state or the data.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class Return_medicine : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Row count of the last search. As an instance field it lasts for one request only, so show()
    /// also saves it in ViewState["countt"] for Next_Click to read.
    /// </summary>
    int count;  


protected void Page_Load(object sender, EventArgs e)
    {
        // Every request, postbacks included, needs Session["hhid"] because every query below
        // filters by it. Without it the user is sent to AccountDeptUserid.aspx and nothing further
        // runs.
        if (Session["hhid"] == null)
        {
            Response.Redirect("AccountDeptUserid.aspx");
            return;
        }
        // This also runs on postbacks: an empty search box hides the table and the list before any
        // handler runs, and handlers that call show() can make them visible again.
        if (TextBox3.Text == "")
        {
            tbl1.Visible = false;
            dl_returne.Visible = false;
        }
if (!IsPostBack)
        {
            // On the first request the paging links start hidden, and show() then redisplays any
            // search name still in session at the offset held in HiddenField1.
            Back.Visible = false;
            Next.Visible = false;
            tbl1.Visible = false;
            dl_returne.Visible = false;          
            show();
        }       
    }
    /// <summary>
    /// Rebinds dl_returne to one row of the search held in Session["m_name1"], at the zero-based
    /// offset in HiddenField1, and sets the Back and Next links to match. It fills ds1 with every
    /// match only to count them, then fills ds with the single row at the offset through the
    /// start-record overload of SqlDataAdapter.Fill. With no stored name it hides the table and the
    /// list and returns without touching the database.
    /// </summary>
    private void show()
    {
       
            if (Session["m_name1"] == null)
            {
                tbl1.Visible = false;
                dl_returne.Visible = false;
                return;
            }      
            string connection = common.connect();

            SqlConnection conn = new SqlConnection(connection);
            try
            {
                // Both tables are filtered to the same hid, so stock rows under other ids never
                // join. The name goes in as a parameter, and the hid is inserted as text after
                // Convert.ToInt32.
                string query = "select m.medicineCategory,m.medicineType,m.medicineName,m.price,m.Medicine_Id,s.quantity,s.batchnumber,s.expirydate from Medicine_Detailsform m,stock s where m.Medicine_Id=s.Medicine_Id and m.medicineName=@medicineName and m.hid="+ Convert.ToInt32(Session["hhid"].ToString()) +" and s.hid=m.hid";
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@medicineName", Session["m_name1"].ToString());
                DataSet ds = new DataSet();
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                DataSet ds1 = new DataSet();
                adp.Fill(ds1, "display");
                // The full count is kept in ViewState because Next_Click runs before show() and
                // has only ViewState to check its new offset against.
                count = ds1.Tables["display"].Rows.Count;
                this.ViewState["countt"] = count;
                int index = Convert.ToInt32(HiddenField1.Value);
                if (ds1.Tables["display"].Rows.Count > 0)
                {
                    // A single match is shown from row 0 whatever offset HiddenField1 holds, and
                    // it needs no paging links.
                    if (ds1.Tables["display"].Rows.Count <= 1)
                    {
                        adp.Fill(ds, 0, 1, "display");//first display
                        tbl1.Visible = true;
                        dl_returne.Visible = true;
                        dl_returne.DataSource = ds.Tables["display"].DefaultView;
                        dl_returne.DataBind();                       
                        Next.Visible = false;
                        Back.Visible = false;
                    }
                    else if (ds1.Tables["display"].Rows.Count > 1)
                    {
                        // Fills only the row at the offset. With five matches and an offset of 2
                        // this is the third row and num1 is 1; an offset past the end gives a num1
                        // of 0.
                        adp.Fill(ds, index, 1, "display");
                        int num1 = ds.Tables["display"].Rows.Count;
                        if (num1 == 0)
                        {
                            // An empty page means the offset ran past the end, for example after
                            // stock rows changed between requests. The offset is stepped back to
                            // the last row and saved before refilling; with three rows and an
                            // offset of 5 it becomes 2.
                            index = count - 1;
                            HiddenField1.Value = index.ToString();
                            adp.Fill(ds, index, 1, "display");
                            tbl1.Visible = true;
                            dl_returne.Visible = true;
                            dl_returne.DataSource = ds.Tables["display"].DefaultView;
                            dl_returne.DataBind();                           
                            // Here count is above 1 and index is count - 1, so only the third test
                            // can match: Back shows and Next hides, as with count 3 and index 2.
                            if (count <= num1)
                            {
                                Back.Visible = false;
                                Next.Visible = false;
                            }
                            else if (index - 1 < 0)
                            {
                                Back.Visible = false;
                                Next.Visible = true;
                            }
                            else if (index + 1 >= count)
                            {
                                Back.Visible = true;
                                Next.Visible = false;
                            }
                            else
                            {
                                Back.Visible = true;
                                Next.Visible = true;
                            }
                        }
                        else if (num1 > 0)
                        {
                            tbl1.Visible = true;
                            dl_returne.Visible = true;
                            dl_returne.DataSource = ds.Tables["display"].DefaultView;
                            dl_returne.DataBind();                           
                            // count exceeds 1 and num1 is 1, so the first test fails and the
                            // offset decides. With three rows, offset 0 shows Next only, 1 shows
                            // both links and 2 shows Back only.
                            if (count <= num1)
                            {
                                Back.Visible = false;
                                Next.Visible = false;
                            }
                            else if (index - 1 < 0)
                            {
                                Back.Visible = false;
                                Next.Visible = true;
                            }
                            else if (index + 1 >= count)
                            {
                                Back.Visible = true;
                                Next.Visible = false;
                            }
                            else
                            {
                                Back.Visible = true;
                                Next.Visible = true;
                            }
                        }
                    }

                }
                else
                {
                    // No row matches: the previous name's item and paging links are cleared, so the
                    // loop below finds no items.
                    tbl1.Visible = false;
                    dl_returne.Visible = false;
                    Back.Visible = false;
                    Next.Visible = false;
                    dl_returne.DataSource = ds1.Tables["display"].DefaultView;
                    dl_returne.DataBind();
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "Getalert", "<script language='javascript'> alert('please insert the name correctly.There is no such medicines by this name...')</script>");
                }
                // Sets each bound item's buttons from its stock status. The rows of ds line up
                // with dl_returne.Items because the list was bound to ds, and with one row per
                // page i takes only the value 0.
                for (int i = 0; i <= dl_returne.Items.Count - 1; i++)
                {
                    string mid = ds.Tables[0].Rows[i]["Medicine_Id"].ToString();
                    // Reads the status of the item's stock row for this hid; only the first
                    // returned row is checked below.
                    string query1 = "select status from stock where Medicine_Id=@mid and hid="+ Convert.ToInt32(Session["hhid"].ToString()) +"";
                    cmd = new SqlCommand(query1, conn);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@mid", mid);
                    DataSet ds2 = new DataSet();
                    SqlDataAdapter adp1 = new SqlDataAdapter(cmd);
                    adp1.Fill(ds2);
                    LinkButton not_for_sale_button = (LinkButton)dl_returne.Items[i].FindControl("LinkButton1");
                    ImageButton edit_button = (ImageButton)dl_returne.Items[i].FindControl("ImageButton2");
                    Label returned_price_label = (Label)dl_returne.Items[i].FindControl("Label16");
                    Label returned_price_title = (Label)dl_returne.Items[i].FindControl("Label7");

                    // Status '0' is what the not-for-sale command writes. Such items lose their
                    // edit and not-for-sale buttons and show a fixed message in place of a
                    // returned price.
                    if (ds2.Tables[0].Rows[0]["status"].ToString() == "0")
                    {
                        not_for_sale_button.Visible = false;
                        edit_button.Visible = false;
                        returned_price_label.Visible = true;
                        returned_price_title.Visible = true;
                        returned_price_label.Text = "all items returned are not for sale.....";
                       
                    }
                    else
                    {
                        // Records which item still accepts returns. The edit command reads its
                        // unit price from this item, and the update step writes its returned price
                        // there.
                        this.ViewState["index"] = i.ToString();
                        not_for_sale_button.Visible = true;
                        edit_button.Visible = true;
                        returned_price_label.Visible = false;
                        returned_price_title.Visible = false;
                        
                        
                    }
                }
            }
            catch (Exception err)
            {
                err.Message.ToString();
            }
            finally
            {
                // Closing in finally releases the connection whether the queries succeed or throw.
                conn.Close();
                conn.Dispose();
            }        
}
    /// <summary>
    /// Adds the entered quantity back to stock, accumulates its value in returned_price, then
    /// leaves edit mode. The quantity is priced with ViewState["each_price"], which the edit
    /// command stored from Label18, so an edit postback has to come first.
    /// </summary>
    protected void dl_returne_UpdateCommand(object source, DataListCommandEventArgs e)
    {
        // The item's data key serves as Medicine_Id in every query of this handler.
        Session["item"] = dl_returne.DataKeys[e.Item.ItemIndex].ToString();
        if (e.CommandName == "update")
        {
            
            TextBox quantity_box = (TextBox)e.Item.FindControl("TextBox2");
            string quan = quantity_box.Text;
            int entered_quantity;
            // Blank input or a whole number of zero or less cancels editing with an alert. Text
            // that is not a whole number passes this test; its Convert.ToInt32 below throws before
            // the stock update runs.
            if (quan == "" || (int.TryParse(quan, out entered_quantity) && entered_quantity <= 0))
            {
                Session["quantity"] = null;
                dl_returne.EditItemIndex = -1;
                Page.ClientScript.RegisterStartupScript(this.GetType(), "Getalert", "<script language='javascript'> alert('No Items inserted...')</script>");
                show();
                return;
            }
            else
            {
                Session["quantity"] = quan;
                string connection = common.connect();
                SqlConnection con = new SqlConnection(connection);
                SqlCommand cmd = null;
                try
                {
                    con.Open();
                    string query3 = "select quantity from stock where Medicine_Id=@mid and hid="+ Convert.ToInt32(Session["hhid"].ToString()) +"";
                    cmd = new SqlCommand(query3, con);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@mid", Session["item"].ToString());
                    // The new stock level is the current level plus the returned quantity: 40 in
                    // stock and 5 returned gives 45. The checked keyword makes an int overflow
                    // throw rather than wrap, so no update is written.
                    int stock_quantity = Convert.ToInt32(cmd.ExecuteScalar().ToString());
                    stock_quantity = checked(stock_quantity + Convert.ToInt32(quan));
                    string query1 = "update stock  set quantity=@quantity where Medicine_Id=@mid and hid="+ Convert.ToInt32(Session["hhid"].ToString()) +" ";
                    cmd = new SqlCommand(query1, con);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@quantity", stock_quantity);
                    cmd.Parameters.AddWithValue("@mid", Session["item"].ToString());
                    // The returned price is touched only when the stock update changed a row.
                    if (cmd.ExecuteNonQuery() != 0)
                    {

                        // Value of this return: 5 units at an each_price of 12.5 gives 62.5.
                        double updated_price = Convert.ToDouble(Session["quantity"].ToString()) * Convert.ToDouble(this.ViewState["each_price"].ToString());
                        string query2 = "select returned_price from Medicine_Detailsform where Medicine_Id=@mid and hid=" + Convert.ToInt32(Session["hhid"].ToString()) + "";
                        cmd = new SqlCommand(query2, con);
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@mid", Session["item"].ToString());
                        string wasted_price = cmd.ExecuteScalar().ToString();
                        // The first return sets the total outright; after that the value is added,
                        // so 100 plus 62.5 gives 162.5.
                        if (wasted_price == "<NULL>" || wasted_price == "")
                        {
                            wasted_price = updated_price.ToString();
                        }
                        else
                        {
                            wasted_price = (updated_price + Convert.ToDouble(wasted_price)).ToString();
                        }
                        string query = "update Medicine_Detailsform  set returned_price=@returned_price where Medicine_Id=@mid and hid="+ Convert.ToInt32(Session["hhid"].ToString()) +" ";
                        cmd = new SqlCommand(query, con);
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@returned_price", wasted_price);
                        cmd.Parameters.AddWithValue("@mid", Session["item"].ToString());

                        if (cmd.ExecuteNonQuery() != 0)
                        {
                                // show() has to run before the labels are set, because it rebinds
                                // the list in item mode and hides Label16 and Label7 for items
                                // still for sale, which would undo the text below.
                                dl_returne.EditItemIndex = -1;
                                this.show();

                                // The label shows the value of this return only, not the
                                // accumulated returned_price stored above.
                                Label returned_price_label = (Label)dl_returne.Items[Convert.ToInt32(this.ViewState["index"].ToString())].FindControl("Label16");
                                Label returned_price_title = (Label)dl_returne.Items[Convert.ToInt32(this.ViewState["index"].ToString())].FindControl("Label7");

                                returned_price_label.Text = updated_price.ToString();
                                returned_price_label.Visible = true;
                                returned_price_title.Visible = true;
                                

                            }

                        }
                    }
                catch (Exception exp)
                {
                    exp.Message.ToString();
                }
                finally
                {
                    con.Close();
                    con.Dispose();
                }

            }
        }
    }
    /// <summary>
    /// Leaves edit mode without saving and rebinds, so the item template and the paging links come
    /// back.
    /// </summary>
    protected void dl_returne_CancelCommand(object source, DataListCommandEventArgs e)
    {
        if (e.CommandName == "cancel")
        {
            dl_returne.EditItemIndex = -1;
            show();

        }
    }
    /// <summary>
    /// Handles the edit and not-for-sale commands raised by the list's items.
    /// </summary>
    protected void dl_returne_ItemCommand(object source, DataListCommandEventArgs e)
    {
        if (e.CommandName == "edit")
        {
            // The unit price is read from the item at ViewState["index"] before edit mode starts.
            // It is kept in ViewState, where dl_returne_UpdateCommand reads it to price the
            // returned quantity.
            Label price_label = (Label)dl_returne.Items[Convert.ToInt32(this.ViewState["index"].ToString())].FindControl("Label18");
            this.ViewState["each_price"] = price_label.Text;
            dl_returne.EditItemIndex = e.Item.ItemIndex;
            show();
            // show() sets the paging links again from the offset, so they are hidden afterwards
            // while the item is being edited.
            Back.Visible = false;
            Next.Visible = false;

        }
        if (e.CommandName == "not_for_sale")
        {
            Label name_label = (Label)e.Item.FindControl("Label10");
            Label category_label = (Label)e.Item.FindControl("Label8");
            Label type_label = (Label)e.Item.FindControl("Label9");
            Label quantity_label = (Label)e.Item.FindControl("Label11");
            Label price_label = (Label)e.Item.FindControl("Label18");

            // Value of the row's whole quantity: 10 units at 12.5 gives 125, which is stored as
            // the record's returned_price.
            double price = Convert.ToDouble(quantity_label.Text) * Convert.ToDouble(price_label.Text);
            string med_name1 = name_label.Text;
            if (name_label.Text == "")
            {
                Session["medicine_name1"] = null;
            }
            else
            {
                Session["medicine_name1"] = med_name1;
            }
            // The data key identifies the stock row to mark and is the Medicine_Id written to the
            // record.
            Session["mid"] = dl_returne.DataKeys[e.Item.ItemIndex].ToString();
            string connection = common.connect();
            SqlConnection conn = new SqlConnection(connection);
            SqlCommand cmd = null;
            try
            {
                System.DateTime dt = System.DateTime.Now;
                // The return date is stored as month/day/year text built from the server clock.
                string date = dt.ToString("MM/dd/yyyy");
                string query1 = "update stock set status='0' where Medicine_Id=@mid and hid=" + Convert.ToInt32(Session["hhid"].ToString()) + "";
                int returned_quantity = Convert.ToInt32(quantity_label.Text);
                string query = "insert into return_notforsale_medicine_details (Medicine_Id,medicineCategory,medicineType,medicineName,returned_quantity,return_date,returned_price,hid)values(@mid,@category,@type,@name,@quantity,@date,@price," + Convert.ToInt32(Session["hhid"].ToString()) + ")";

                conn.Open();
                cmd = new SqlCommand(query1, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@mid", Session["mid"].ToString());
                int val = cmd.ExecuteNonQuery();
                // The return record is inserted only when marking the stock row changed at least
                // one row. When nothing changed, no alert is raised.
                if (val > 0)
                {
                    cmd = new SqlCommand(query, conn);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@mid", Session["mid"].ToString());
                    cmd.Parameters.AddWithValue("@category", category_label.Text);
                    cmd.Parameters.AddWithValue("@type", type_label.Text);
                    cmd.Parameters.AddWithValue("@name", name_label.Text);
                    cmd.Parameters.AddWithValue("@quantity", returned_quantity);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@price", price.ToString());
                    int num = cmd.ExecuteNonQuery();
                    // Exactly one inserted row counts as success, and any other count raises the
                    // failure alert.
                    if (num == 1)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "Getalert", "<script language='javascript'> alert(' Medicines which are not for sale are returned successfully...')</script>");
                    }
                    else
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "Getalert", "<script language='javascript'> alert(' Process failed . Try again later...')</script>");
                    }
                }
            }
            catch (Exception exp)
            {
                exp.Message.ToString();
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            // This runs after the connection is closed, even when the database steps threw. show()
            // opens its own connection and, once the status is '0', hides this item's buttons.
            dl_returne.EditItemIndex = -1;
            show();
        }

    }
    /// <summary>
    /// Wraps the first table of a data set in a PagedDataSource with one row per page, taking the
    /// 1-based page number from the Page query-string value. ?Page=3 selects zero-based page 2, and
    /// no value selects page 0.
    /// </summary>
    protected PagedDataSource dl_stock_insert_paging(DataSet ds)           //for paging
    {
        PagedDataSource page = new PagedDataSource();
        page.DataSource = ds.Tables[0].DefaultView;
        page.AllowPaging = true;
        page.PageSize = 1;

        int currentpage;
        if (Request.QueryString["Page"] != null)
        {
            currentpage = Convert.ToInt32(Request.QueryString["Page"]);
        }
        else
        {
            currentpage = 1;
        }

        page.CurrentPageIndex = currentpage - 1;
        return page;

    }
    protected void Button6_Click(object sender, EventArgs e)
    {
        
    }
    /// <summary>
    /// Moves the offset forward one row and rebinds; an offset that would reach the stored count
    /// leaves everything unchanged. With three rows, going from 1 to 2 shows Back and hides Next,
    /// since 2 + 1 &gt;= 3.
    /// </summary>
    protected void Next_Click(object sender, EventArgs e)
    {
        int index1 = Convert.ToInt32(HiddenField1.Value);
        index1++;
        // The field is not set in this request before show() runs, so the count comes from
        // ViewState.
        int count = Convert.ToInt32(this.ViewState["countt"]);
        if (index1 < count)
        {
            HiddenField1.Value = index1.ToString();
            show();
            Back.Visible = true;

            if (index1 + 1 >= count)
            {
                Next.Visible = false;
            }
        }
    }
    /// <summary>
    /// Moves the offset back one row if it stays at 0 or above. Going from 1 to 0 shows Next and
    /// hides Back.
    /// </summary>
    protected void Back_Click(object sender, EventArgs e)
    {
        int index1 = Convert.ToInt32(HiddenField1.Value);
        index1--;
        if (index1 >= 0)
        {
            HiddenField1.Value = index1.ToString();
            show();
            Next.Visible = true;
            if (index1 - 1 < 0)
            {
                Back.Visible = false;
            }
        }
    }
    /// <summary>
    /// Starts a search for the name typed in TextBox3.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // An empty box raises an alert and rebinds the name already in session, which show() can
        // make visible again after Page_Load hid the table.
        if (TextBox3.Text == "")
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "Getalert", "<script language='javascript'> alert('please provide the medicine name..');</script>");
            show();
            return;
        }
        // The search term is kept in session so postbacks from paging and item commands can query
        // it again; a new search starts at its first row.
        Session["m_name1"] = TextBox3.Text;
        HiddenField1.Value = "0";
        show();
    }
}
