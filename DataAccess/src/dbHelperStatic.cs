/*
 * Static forms of three dbHelper calls, each creating, opening and closing its own SqlConnection,
 * so concurrent calls share no connection state and need no instance. Parameters are copied by
 * name and value only, and the DataTable and DataSet calls use the same 10000-second command
 * timeout as dbHelper, while the string call keeps the default.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace DataAccess
{
    public static class dbHelperStatic
    {

        /// <summary>
        /// Returns the rows of the procedure's first result set; when the procedure returns no
        /// rows, Fill leaves the table empty with its columns still defined.
        /// </summary>
        public static DataTable getData(string spname, SqlParameter[] par)
        {
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["constr"].ConnectionString);
            DataTable dt = new DataTable();
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < par.Length; i++)
                {
                    cmd.Parameters.AddWithValue(par[i].ParameterName, par[i].Value);
                }
                cmd.CommandTimeout = 10000;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);
                sda.Dispose();
                return dt;
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {

                con.Close();
            }
        }
        /// <summary>
        /// Each result set becomes its own table in the DataSet, in the order the procedure returns
        /// them, so a procedure with several SELECTs can be read in one call.
        /// </summary>
        public static DataSet ReturnDataSet_SP_WithParam(string spname, SqlParameter[] par)
        {
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["constr"].ConnectionString);
            DataSet dt = new DataSet();
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < par.Length; i++)
                {
                    cmd.Parameters.AddWithValue(par[i].ParameterName, par[i].Value);
                }
                cmd.CommandTimeout = 10000;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);
                sda.Dispose();
                return dt;
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as a string; a missing row and a NULL cell
        /// both come back as an empty string.
        /// </summary>
        public static string Return_string_SP_WithParam(string spname, SqlParameter[] par)
        {
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["constr"].ConnectionString);
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < par.Length; i++)
                {
                    cmd.Parameters.AddWithValue(par[i].ParameterName, par[i].Value);
                }
                return Convert.ToString(cmd.ExecuteScalar());
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                con.Close();
            }
        }
    }
}
