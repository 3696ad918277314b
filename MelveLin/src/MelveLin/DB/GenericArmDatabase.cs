/*
 * Runs parameterized SQL text through a CourierDBAdapter, which the constructor creates once from
 * the database type and credentials. The overloads without a connection pass null for the
 * connection and the transaction to their connection-taking twins. When the connection is null, a
 * twin opens its own connection from the adapter and closes it afterwards, on success or on error.
 * A connection supplied by the caller is used as it is and left open, and a supplied transaction
 * is attached to the command. Positional arguments become parameters named param1, param2 and so
 * on.
 */
using System;
using System.Data.Common;

using Courier.NET.DB;

namespace MelveLin.DB
{
    //Обертка над Courier.NET.DB.*
    public class GenericArmDatabase
    {
        protected String connectionString;
        protected String user;
        protected String password;

        protected CourierDBAdapter dbAdapter;

        public GenericArmDatabase(String dbType, String connectionString, String user, String password)
        {
            this.connectionString = connectionString;
            this.user = user;
            this.password = password;

            // dbType selects the adapter through CourierDBConnFactory; each later call takes its
            // connection from this adapter unless the caller passes one.
            dbAdapter = CourierDBConnFactory.getDBAdapter(dbType, connectionString, user, password);
        }

        public int execute(String query, params object[] parameters)
        {
            return execute(null, null, query, parameters); 
        }

        public T executeScalar<T>(String query, params object[] parameters)
        {
            return executeScalar<T>(null, null, query, parameters);
        }

        public int execute(DbConnection conn, DbTransaction transaction, String query, params object[] parameters)
        {
            // isOwnConn is declared outside the try so the catch can tell whether this call opened
            // the connection and must close it. A caller's connection is never closed by this
            // method.
            bool isOwnConn = false;
            try
            {
                isOwnConn = conn == null;
                if (isOwnConn)
                {
                    conn = dbAdapter.getDBConnection();
                    // A supplied connection is not opened here, so the caller must pass it already
                    // open.
                    conn.Open();
                }

                DbCommand cmd = dbAdapter.createCommand(conn, query);
                if (transaction != null)
                {
                    // The transaction must belong to the connection the command uses, as ADO.NET
                    // requires.
                    cmd.Transaction = transaction;
                }

                cmd.CommandType = System.Data.CommandType.Text;
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Parameters are named by position starting at 1: execute("...", 5, "x") gives
                    // param1 = 5 and param2 = "x", so the query text must refer to those names.
                    dbAdapter.addParameter(cmd, "param" + (i+1).ToString(), parameters[i]);
                }

                // rc is the affected-row count reported by the provider.
                int rc = cmd.ExecuteNonQuery();

                if (isOwnConn)
                {
                    try
                    {
                        // A failure while closing is swallowed so that a statement that already
                        // succeeded still returns its count.
                        conn.Close();
                    }
                    catch (Exception e)
                    {                        
                    }
                }

                return rc; 
            }
            catch (Exception e)
            {
                if (isOwnConn)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // The error is passed on to the caller after the own connection is closed.
                throw;
            }                       
        }

        public T executeScalar<T>(DbConnection conn, DbTransaction transaction, String query, params object[] parameters)
        {
            bool isOwnConn = false;
            try
            {
                isOwnConn = conn == null;
                if (isOwnConn)
                {
                    conn = dbAdapter.getDBConnection();
                    conn.Open();
                }

                // The command is set up the same way as in execute: same connection handling,
                // transaction and param1…paramN naming.
                DbCommand cmd = dbAdapter.createCommand(conn, query);
                if (transaction != null)
                {
                    cmd.Transaction = transaction;
                }

                cmd.CommandType = System.Data.CommandType.Text;
                for (int i = 0; i < parameters.Length; i++)
                {
                    dbAdapter.addParameter(cmd, "param" + (i+1).ToString(), parameters[i]);
                }

                // The cast is an unboxing, so T must match the returned database type exactly;
                // no row or DBNull gives default(T), a mismatch lands in the catch.
                object res = cmd.ExecuteScalar();
                T rc = res == null || res is DBNull ? default(T) : (T)res;

                if (isOwnConn)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }

                return rc;
            }
            catch (Exception e)
            {
                if (isOwnConn)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // The error is passed on to the caller after the own connection is closed.
                throw;
            }
        }
    }
}
