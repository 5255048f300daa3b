/*
 * Runs SQL Server stored procedures through ADO.NET, each method returning rows, a DataSet, a
 * scalar, an affected-row count or nothing. Every method but getconnection uses the single
 * SqlConnection in con, opening it at the start and closing it in finally. Because opening an
 * already open connection throws, calls on one instance must not overlap; each DAL class holds its
 * own instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace DataAccess
{
    public class dbHelper
    {
        /// <summary>
        /// Built once per dbHelper from the constr configuration entry; if that entry is missing,
        /// constructing a dbHelper, and so any DAL class, fails with a NullReferenceException.
        /// </summary>
        SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["constr"].ConnectionString);


        /// <summary>
        /// Returns a new, unopened connection separate from con; the caller owns it and must open,
        /// close and dispose it.
        /// </summary>
        public SqlConnection getconnection()
        {
          return new SqlConnection(ConfigurationManager.ConnectionStrings["constr"].ConnectionString);
        }

        /// <summary>
        /// Copies only each parameter's name and value onto a fresh command, so direction, type and
        /// size on the passed objects are dropped. Fill leaves the already open connection open,
        /// and finally closes it whether filling succeeded or threw.
        /// </summary>
        public DataTable Return_SP_WithParam(string spname, SqlParameter[] par)
        {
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
                // CommandTimeout is in seconds, so 10000 lets a query run about two hours and
                // forty-six minutes before the client gives up.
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

        public DataTable Return_SP_WithOutParam(string spname)
        {
            DataTable dt = new DataTable();

            try
            {

                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                cmd.CommandTimeout = 10000;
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
        /// Runs a procedure that returns no rows. Only each parameter's name and value reach the
        /// command, so every parameter is sent as input.
        /// </summary>
        public void NonRturn_SP_WithParam(string spname, SqlParameter[] par)
        {
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < par.Length; i++)
                {
                    cmd.Parameters.AddWithValue(par[i].ParameterName, par[i].Value);
                }
                cmd.ExecuteNonQuery();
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
        /// Returns the first column of the first row as an int; no row gives 0, since
        /// Convert.ToInt32 maps null to 0, while a NULL cell arrives as DBNull and makes the
        /// conversion throw. No timeout is set, so the 30-second default applies.
        /// </summary>
        public int Return_Int_SP_WithParam(string spname, SqlParameter[] par)
        {
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < par.Length; i++)
                {
                    cmd.Parameters.AddWithValue(par[i].ParameterName, par[i].Value);
                }

                return Convert.ToInt32(cmd.ExecuteScalar());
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
        /// Convert.ToString turns both a missing row and a NULL cell into an empty string, so
        /// neither can be told apart from a stored empty value.
        /// </summary>
        public string Return_string_SP_WithOutParam(string spname)
        {
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(spname, con);
                cmd.CommandType = CommandType.StoredProcedure;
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

        /// <summary>
        /// Unlike the other helpers, adds the caller's SqlParameter objects themselves, so their
        /// direction survives and output parameters can be read after the call; returns the
        /// affected-row count from ExecuteNonQuery.
        /// </summary>
        public int ExecuteStoredProc(string query, params SqlParameter[] sqlQuery)
        {
            int returnValue = 0;
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(query, this.con);
                cmd.CommandType = CommandType.StoredProcedure;
                //Add all the paramters
                foreach (SqlParameter parameter in sqlQuery)
                {
                    cmd.Parameters.Add(parameter);
                }
                returnValue = cmd.ExecuteNonQuery();
                // A SqlParameter can belong to only one command's collection at a time; clearing
                // detaches them so the same objects can be passed again. This runs only on
                // success.
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.con.Close();
            }
            return returnValue;
        }

        public string Return_string_SP_WithParam(string spname, SqlParameter[] par)
        {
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

        /// <summary>
        /// Copies every row of table into tablename in batches of BatchSize rows, each batch in its
        /// own transaction, under a table lock and with the destination's triggers fired. A failed
        /// batch rolls back only itself, leaving earlier batches written. No column mappings are
        /// added, so columns match by ordinal position.
        /// </summary>
        public void BulkInsert(DataTable table, int BatchSize, string tablename)
        {
            try
            {
                con.Open();
                SqlBulkCopy bulkCopy = new SqlBulkCopy
                    (
                    con,
                    SqlBulkCopyOptions.TableLock |
                    SqlBulkCopyOptions.FireTriggers |
                    SqlBulkCopyOptions.UseInternalTransaction,
                    null
                    );
                bulkCopy.DestinationTableName = tablename;
                // Zero removes the time limit, so a large copy never times out on the client side.
                bulkCopy.BulkCopyTimeout = 0;
                bulkCopy.BatchSize = BatchSize;

                bulkCopy.WriteToServer(table);

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                con.Close();
            }

        }
        /// <summary>
        /// Fill adds one table per result set the procedure returns, named Table, Table1 and so on,
        /// so callers reach later results by index.
        /// </summary>
        public DataSet ReturnDataSet_SP_WithParam(string spname, SqlParameter[] par)
        {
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

    }
}
