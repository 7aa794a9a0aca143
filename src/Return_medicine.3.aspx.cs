/*
 * Prepares a list of medicine to return. Page_Load requires a pharmacy name in the session and, on
 * first load, calls bindmedicine. bindmedicine copies unexpired stock of the medicine named in
 * TextBox3 into the shared table tbl_medicine_temp, then binds that table to dl_returne.
 * HiddenField1 chooses the path: "0" takes the copy path, and "1", set after an edit or a saved
 * quantity, takes the batch path, which reads Session["bcode"] and the snapshot in Session["dt1"].
 * The edit, cancel, delete and update handlers each change the DataList or the temp table and then
 * call bindmedicine again.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Configuration;

public partial class Return_medicine : System.Web.UI.Page
{
    /// <summary>
    /// Receives the strconnection app setting on every Page_Load; because it is static, one value
    /// is shared by all requests.
    /// </summary>
    public static string conn_string_updt = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        conn_string_updt = ConfigurationManager.AppSettings["strconnection"];
        // Requests without Session["hospital_name"] are redirected to mt_login.aspx; the default
        // Redirect ends the request, so the else branch runs only for a session that has a
        // pharmacy name.
        if (Session["hospital_name"] == null)
        {
            Response.Redirect("mt_login.aspx");
        }
        else
        {
            // The flag is reset to "0" and the list is filled only on the first request; on
            // postbacks the command handlers rebind.
            if (!IsPostBack)
            {
                HiddenField1.Value = "0";
                bindmedicine();

            }
        }
    }
    /// <summary>
    /// Refills dl_returne from tbl_medicine_temp according to HiddenField1. Mode "0" snapshots the
    /// temp table and appends stock rows, while mode "1" with a batch code re-reads that batch. The
    /// method always ends with a full read and bind of the temp table.
    /// </summary>
    public void bindmedicine()
    {
        string sqlquery;
        // Returns the pharmacy's unexpired stock for the typed name, with return_cost starting at
        // '0.00' and is_edit at -1. Style 103 gives expirydate2 the form dd/mm/yyyy.
        sqlquery = "select medicine_id, stock_id,medicineCategory,medicineType,medicineName,QuantityInStock as quantity, '0.00' as return_cost, -1 as is_edit,expirydate,convert(varchar,expirydate,103) as expirydate2, batchnumber, price from tbl_Stock where pharmacyname=@pharmacyname and  MedicineName=@medicinename and expirydate > GETDATE();";
        DataTable table_medicine = new DataTable();
        SqlConnection conn_string_updt = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
        conn_string_updt.Open();
        SqlCommand cmd_updt = new SqlCommand(sqlquery, conn_string_updt);
        cmd_updt.Parameters.AddWithValue("@pharmacyname", Convert.ToString(Session["hospital_name"]));
        cmd_updt.Parameters.AddWithValue("@medicinename", TextBox3.Text);
        SqlDataAdapter adapter_medicine = new SqlDataAdapter();
        adapter_medicine.SelectCommand = cmd_updt;
        adapter_medicine.Fill(table_medicine);
        conn_string_updt.Close();
        DataTable sample_dtble;
        // The value "-1" also enters this branch, but it does nothing except read Session["dt1"]
        // before the final rebind.
        if (HiddenField1.Value == "1" || HiddenField1.Value == "-1")
        {
            sample_dtble = (DataTable)Session["dt1"];
            if (HiddenField1.Value == "1")
            {
                // The batch code is the one stored by dl_returne_UpdateCommand. A missing entry
                // converts to an empty string, which skips this block.
                if (Convert.ToString(Session["bcode"]) != "")
                {
                    sqlquery = "";
                    // Adds the batch number to the opening query's filter, so only the unexpired
                    // stock of the batch just saved is fetched.
                    sqlquery = "select * from tbl_stock where pharmacyname = @pharmacyname and batchnumber=@batchnumber and medicineName =@medicinename and expirydate > getdate()";
                    SqlConnection conn_string_select2 = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
                    conn_string_select2.Open();
                    SqlCommand cmd_updt2 = new SqlCommand(sqlquery, conn_string_select2);
                    cmd_updt2.Parameters.AddWithValue("@pharmacyname", Convert.ToString(Session["hospital_name"]));
                    cmd_updt2.Parameters.AddWithValue("@batchnumber", Convert.ToString(Session["bcode"]));
                    cmd_updt2.Parameters.AddWithValue("@medicinename", TextBox3.Text);
                    SqlDataAdapter adapter_delete = new SqlDataAdapter();
                    adapter_delete.SelectCommand = cmd_updt2;
                    DataTable temp_dtble = new DataTable();
                    adapter_delete.Fill(temp_dtble);
                    conn_string_select2.Close();

                    // If hasBatch returns false for the batch code, row 0 becomes an edited entry
                    // (id 0, is_edit 1, cost 0.00), followed by the rows from Session["dt1"]. At
                    // least one stock row must match, and Session["dt1"] must hold a DataTable.
                    if (!hasBatch((string)Session["bcode"]))
                    {
                        temp_dtble.Rows[0]["medicine_id"] = 0;
                        temp_dtble.Rows[0]["is_edit"] = 1;
                        temp_dtble.Rows[0]["return_cost"] = "0.00";

                        // ImportRow copies values only into columns whose names exist in
                        // temp_dtble; values in other columns are not kept.
                        for (int i = 0; i < sample_dtble.Rows.Count; i++)
                        {
                            temp_dtble.ImportRow(sample_dtble.Rows[i]);
                        }
                    }
                    sample_dtble = temp_dtble;
                    // This binding does not last: the method ends by binding the contents of the
                    // temp table instead.
                    dl_returne.DataSource = sample_dtble;
                    dl_returne.DataBind();
                }
            }

        }
        else
        {
            sqlquery = "";
            sqlquery = "insert into tbl_medicine_temp select medicine_id,stock_id,medicineCategory,medicineType,MedicineName,Quantityinstock,'0.00' as return_cost,-1 as is_edit,expirydate,batchnumber,price from tbl_Stock where 1=0";
            SqlConnection conn_string_insert2 = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
            conn_string_insert2.Open();
            SqlCommand cmd_insert2 = new SqlCommand(sqlquery, conn_string_insert2);
            cmd_insert2.ExecuteNonQuery();
            conn_string_insert2.Close();

            sqlquery = "";
            // Reads the temp table before any stock rows are added, so the snapshot reflects its
            // earlier contents.
            sqlquery = "select *,convert(varchar,expirydate,103) as expirydate2 from tbl_medicine_temp";
            SqlConnection conn_string_select = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
            conn_string_select.Open();
            SqlCommand cmd_select = new SqlCommand(sqlquery, conn_string_select);
            SqlDataReader rdr;
            rdr = cmd_select.ExecuteReader();
            // If the temp table has no rows, the branch does nothing more, and Session["dt1"] is
            // not overwritten.
            if (rdr.HasRows)
            {
                // The columns are created without a type, so they hold strings, and their names
                // follow the aliases of the opening stock query.
                DataTable dt2 = new DataTable();
                dt2.Columns.Add("medicine_id");
                dt2.Columns.Add("stock_id");
                dt2.Columns.Add("medicineCategory");
                dt2.Columns.Add("medicineType");
                dt2.Columns.Add("medicineName");
                dt2.Columns.Add("quantity");
                dt2.Columns.Add("return_cost");
                dt2.Columns.Add("is_edit");
                dt2.Columns.Add("expirydate");
                dt2.Columns.Add("expirydate2");
                dt2.Columns.Add("batchnumber");
                dt2.Columns.Add("price");
                DataRow dr;
                while (rdr.Read())
                {
                    dr = dt2.NewRow();
                    dr["medicine_id"] = rdr["medicine_id"];
                    dr["stock_id"] = rdr["stock_id"];
                    dr["medicineCategory"] = rdr["medicineCategory"];
                    dr["medicineType"] = rdr["medicineType"];
                    dr["medicineName"] = rdr["medicineName"];
                    dr["quantity"] = rdr["quantity"];
                    dr["return_cost"] = rdr["return_cost"];
                    dr["is_edit"] = rdr["is_edit"];
                    dr["expirydate"] = rdr["expirydate"];
                    dr["expirydate2"] = rdr["expirydate2"];
                    dr["batchnumber"] = rdr["batchnumber"];
                    dr["price"] = rdr["price"];
                    dt2.Rows.Add(dr);
                }
                rdr.Close();
                conn_string_select.Close();

                    if (sqlquery != "")
                    {
                        sqlquery = "";
                        // Appends the matching unexpired stock rows to the temp table after the
                        // snapshot is taken. For example, with 1 row already present and 4
                        // matching stock rows, Session["dt1"] holds 1 row and the table ends with
                        // 5.
                        sqlquery = "insert into tbl_medicine_temp select medicine_id,stock_id,medicineCategory,medicineType,medicineName,QuantityInStock as quantity, '0.00' as return_cost, -1 as is_edit,expirydate,batchnumber,price from tbl_Stock where pharmacyname=@pharmacyname and medicineName=@medicinename and expirydate > GETDATE()";
                        SqlConnection conn_string_insert = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
                        conn_string_insert.Open();
                        SqlCommand cmd_insert = new SqlCommand(sqlquery, conn_string_insert);
                        cmd_insert.Parameters.AddWithValue("@pharmacyname", Convert.ToString(Session["hospital_name"]));
                        cmd_insert.Parameters.AddWithValue("@medicinename", TextBox3.Text);
                        cmd_insert.ExecuteNonQuery();
                        conn_string_insert.Close();

                        Session["dt1"] = dt2;
                    }
                }
        }

        sqlquery = "";
        // The whole temp table read here is what the DataList shows at the end of every call.
        sqlquery = "select *,convert(varchar,expirydate,103) as expirydate2  from tbl_medicine_temp";
        DataTable table = new DataTable();
        SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
        conn.Open();
        SqlCommand cmd = new SqlCommand(sqlquery, conn);
        SqlDataAdapter adapter1 = new SqlDataAdapter();
        adapter1.SelectCommand = cmd;
        adapter1.Fill(table);
        conn.Close();

       // This unfiltered delete runs only when the final read returns no rows, and it applies to
       // the whole of tbl_medicine_temp.
       if (table.Rows.Count <=0)
        {
            sqlquery = "";
            sqlquery = "delete from tbl_medicine_temp";
            SqlConnection conn_string_delete = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
            conn_string_delete.Open();
            SqlCommand cmd_delete = new SqlCommand(sqlquery, conn_string_delete);
            cmd_delete.ExecuteNonQuery();
            conn_string_delete.Close();
        }
        dl_returne.DataSource = table;
        dl_returne.DataBind();
    }
    /// <summary>
    /// Handles every button command raised from a DataList item. The "update" branch only rebinds,
    /// because the save itself happens in dl_returne_UpdateCommand, which the DataList also raises
    /// for that command.
    /// </summary>
    protected void dl_returne_ItemCommand(object source, DataListCommandEventArgs e)
    {
        if (e.CommandName == "edit")
        {
            // Switches the clicked item into edit mode, and flag "1" sends the rebind down the
            // batch path.
            dl_returne.EditItemIndex = e.Item.ItemIndex;
            dl_returne.DataBind();
            HiddenField1.Value = "1";
            bindmedicine();
            return;
        }
        else if (e.CommandName == "update")
        {
            bindmedicine();
            return;
        }
        else if (e.CommandName == "cancel")
        {
            // Setting EditItemIndex to -1 leaves edit mode without changing the flag.
            dl_returne.EditItemIndex = -1; ;
            dl_returne.DataBind();
            bindmedicine();
            return;
        }
        else if (e.CommandName == "not_for_sale")
        {
            string sqlquery;
            sqlquery = "";
            // Deletes the temp-table row that matches the clicked item's medicine id (Label20) and
            // batch number (Label13).
            sqlquery = "delete from tbl_medicine_temp where medicine_id=@medicine_id and batchnumber =@batchnumber";
            SqlConnection conn_string_delete = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
            conn_string_delete.Open();
            SqlCommand cmd_delete = new SqlCommand(sqlquery, conn_string_delete);
            cmd_delete.Parameters.AddWithValue("@medicine_id", ((Label)(e.Item.FindControl("Label20"))).Text);
            cmd_delete.Parameters.AddWithValue("@batchnumber", ((Label)(e.Item.FindControl("Label13"))).Text);
            cmd_delete.ExecuteNonQuery();
            conn_string_delete.Close();

            bindmedicine();
            return;
        }
        else
            return;
    }
    /// <summary>
    /// Writes the edited quantity into tbl_medicine_temp. It then records the row's batch in
    /// Session["bcode"] and sets flag "1", so the closing bindmedicine call uses the batch path.
    /// </summary>
    protected void dl_returne_UpdateCommand(object source, DataListCommandEventArgs e)
    {
        int new_quantity, old_quantity;
        // Blank or non-numeric text makes Convert.ToInt32 throw FormatException here, before
        // anything is written.
        new_quantity = Convert.ToInt32(((TextBox)(e.Item.FindControl("TextBox2"))).Text.Trim());
        old_quantity = Convert.ToInt32(((Label)(e.Item.FindControl("Label11"))).Text);

        decimal bal_quantity = 0;
        // The new quantity must not be larger than the original. For example, old 6 and new 9
        // gives -3, which is rejected with a script alert and a rebind in mode "0"; old 6 and new
        // 4 gives 2, which goes on to the update.
        bal_quantity = old_quantity - new_quantity;
        if (bal_quantity < 0)
        {
            Response.Write("<Script language='javascript'>alert('Incorrect quantity..Enter new quantity as it is less than existing quantity');</Script>");
            HiddenField1.Value = "0";
            bindmedicine();
            return;
        }

        string sqlquery;
        sqlquery = "";
        sqlquery = "update tbl_medicine_temp set quantity = @quantity";
        sqlquery = sqlquery + ",return_cost= @return_cost";
        sqlquery = sqlquery + " where medicine_id = @medicine_id and batchnumber = @batchnumber";
        SqlConnection conn_string_insert = new SqlConnection(ConfigurationManager.AppSettings["strconnection"]);
        conn_string_insert.Open();
        SqlCommand cmd_insert = new SqlCommand(sqlquery, conn_string_insert);
        cmd_insert.Parameters.AddWithValue("@quantity", ((TextBox)(e.Item.FindControl("TextBox2"))).Text.Trim());
        cmd_insert.Parameters.AddWithValue("@return_cost", ((Label)(e.Item.FindControl("Label20"))).Text.Trim());
        cmd_insert.Parameters.AddWithValue("@medicine_id", ((Label)(dl_returne.Items[e.Item.ItemIndex].FindControl("Label20"))).Text);
        cmd_insert.Parameters.AddWithValue("@batchnumber", ((Label)(dl_returne.Items[dl_returne.EditItemIndex].FindControl("Label13"))).Text);
        cmd_insert.ExecuteNonQuery();
        conn_string_insert.Close();

        // Edit mode is closed before the rebind, so the saved row is shown as an ordinary item.
        dl_returne.EditItemIndex = -1;
        dl_returne.DataBind();

        Session["bcode"] = ((Label)(e.Item.FindControl("Label13"))).Text;

        HiddenField1.Value = "1";
        bindmedicine();
    }
    /// <summary>
    /// Leaves for Pharmacy_Handling_of_Returns.aspx and does not touch the temp table.
    /// </summary>
    protected void Back_Click(object sender, EventArgs e)
    {
        Response.Redirect("Pharmacy_Handling_of_Returns.aspx");
    }
    /// <summary>
    /// Continues to Pharmacy_medicine_return.aspx; the rows in tbl_medicine_temp stay in place for
    /// the next page.
    /// </summary>
    protected void Next_Click(object sender, EventArgs e)
    {
        Response.Redirect("Pharmacy_medicine_return.aspx");
    }
}
