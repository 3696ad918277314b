/*
 * Static data-access layer that runs SQL through whatever DbProviderFactory is assigned to
 * dbFactory, with connections built from ConnectionString or handed out by DBEngine. Every
 * executeScalar, execute and executeQuery overload funnels into one of a few full versions. Each
 * full version gets a connection via checkDBConnection, builds a command with createCommand, binds
 * values with addWithValue, times the call for a slow-query warning and closes only a connection
 * it opened itself. Failures are logged and stored in the shared lastError, then either rethrown
 * as a new Exception or turned into a default result, depending on raiseExceptionOnErrors.
 * dbFactory must be assigned before any call, since every command, parameter and own connection
 * comes from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data;

using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Linq;
using MelveLin.DB;


namespace MelveLin.util
{
  public class DBHelper
  {

    /// <summary>
    /// Message of the most recent failure. Each full executing method clears it on entry, so it
    /// only reflects the last call made through this class, whoever the caller was.
    /// </summary>
    public static string lastError = "";
    /// <summary>
    /// When false, failing calls log and return default(T), 0 or null. When true, they throw a new
    /// Exception whose message holds the error text and the query.
    /// </summary>
    public static bool raiseExceptionOnErrors = false;

    /// <summary>
    /// When set, checkDBConnection takes connections from this engine instead of opening its own,
    /// and such connections are never closed by this class.
    /// </summary>
    public static IGenericDBEngine DBEngine = null;

    /// <summary>
    /// Zero or less leaves every command at the provider's default timeout. A positive value is
    /// copied onto each command in createCommand.
    /// </summary>
    public static int CommandTimeout = 0;

    public static string ConnectionString {get; set;}
    /// <summary>
    /// Source of every command, parameter and self-opened connection. An OleDbFactory here also
    /// switches on the OLE DB type hints in addWithValue.
    /// </summary>
    public static DbProviderFactory dbFactory { get; set; }


    /// <summary>
    /// This overload and those down to the two-parameter one wrap their arguments in an ArrayList
    /// and take the ArrayList path. That path sends the text as CommandType.Text, with no 'exec '
    /// handling.
    /// </summary>
    public static Object executeScalar(string query)
    {
      return executeScalar<object>(null, null, query, new ArrayList());
    }
    public static Object executeScalar(DbConnection conn, DbTransaction transaction, string query)
    {
      return executeScalar<object>(conn, transaction, query, new ArrayList());
    }

    /// <summary>
    /// A Dictionary&lt;string, object&gt; passed as param1 is bound by its keys rather than under
    /// the name 'param1'.
    /// </summary>
    public static Object executeScalar(string query, object param1)
    {
      ArrayList parameters = new ArrayList();
      parameters.Add(param1);
      return executeScalar<object>(null, null, query, parameters);
    }
    public static Object executeScalar(DbConnection conn, DbTransaction transaction, string query, object param1)
    {
      ArrayList parameters = new ArrayList();
      parameters.Add(param1);
      return executeScalar<object>(conn, transaction, query, parameters);
    }

    public static Object executeScalar(DbConnection conn, DbTransaction transaction, string query, object param1, object param2)
    {
      ArrayList parameters = new ArrayList();
      parameters.Add(param1);
      parameters.Add(param2);
      return executeScalar<object>(conn, transaction, query, parameters);
    }


    /// <summary>
    /// Creates one provider parameter and appends it to cmd. Names come from the caller, so the
    /// executing methods decide between positional 'paramN' names and dictionary keys.
    /// </summary>
    public static void addWithValue(DbCommand cmd, string paramName, object paramValue)
    {
      DbParameter param = dbFactory.CreateParameter();
      param.ParameterName = paramName;
      if (dbFactory is OleDbFactory)
      {
        // Only for OLE DB do DateTime and byte[] get an explicit OleDbType. Other values and other
        // providers keep whatever type the provider infers from Value.
        if (paramValue is DateTime)
          ((OleDbParameter) param).OleDbType = OleDbType.Date;
        else if (paramValue is byte[])
          ((OleDbParameter) param).OleDbType = OleDbType.Binary;
      }
      // A null value is sent as DBNull.Value, so it reaches the database as SQL NULL.
      param.Value = paramValue ?? DBNull.Value;
      
      cmd.Parameters.Add(param);
    }

    /// <summary>
    /// Builds a plain-text command on the given connection. Callers that recognise an 'exec '
    /// prefix overwrite CommandType afterwards.
    /// </summary>
    public static DbCommand createCommand(string query, DbConnection conn)
    {
      DbCommand cmd = dbFactory.CreateCommand();
      cmd.Connection = conn;
      cmd.CommandText = query;
      cmd.CommandType = CommandType.Text;
      if (CommandTimeout > 0)
        cmd.CommandTimeout = CommandTimeout;
      return cmd;
    }

    /// <summary>
    /// Returns the connection unopened. checkDBConnection opens it and marks it for closing by the
    /// caller.
    /// </summary>
    public static DbConnection createConnection()
    {
      DbConnection conn = dbFactory.CreateConnection();
      conn.ConnectionString = ConnectionString;
      return conn;
    }

    public static T executeScalar<T>(string query, ArrayList parameters)
    {
      return executeScalar<T>(null, null, query, parameters);
    }

    /// <summary>
    /// The params overloads also accept a lone Dictionary of named values and treat a leading 'exec
    /// ' as a stored-procedure call.
    /// </summary>
    public static T executeScalar<T>(string query, params Object[] parameters)
    {
      return executeScalar<T>(null, null, query, parameters);
    }
    /// <summary>
    /// исполнить SQL запрос, вернуть единичное значение
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    /// <param name="query"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static T executeScalar<T>(DbConnection conn, DbTransaction transaction, string query, ArrayList parameters)
    {
      // Cleared first so that a successful call leaves lastError empty.
      lastError = "";
      bool closeConnection = false;
      try
      {
        // conn may be replaced here. closeConnection becomes true only when this call opened a
        // fresh connection from ConnectionString.
        checkDBConnection(ref conn, ref closeConnection);

        var cmd = createCommand(query, conn);
        if (CommandTimeout > 0)
          cmd.CommandTimeout = CommandTimeout;
        if (transaction != null)
          cmd.Transaction = transaction;

        // A lone Dictionary argument supplies named parameters, so {"id": 5} binds one parameter
        // named 'id'. Otherwise values are named by position, so (5, "x") binds param1=5 and
        // param2="x". How the names match placeholders in the SQL is up to the provider.
        if (parameters.Count == 1 && parameters[0] is Dictionary<string, object>)
        {
          Dictionary<string, object> dict = parameters[0] as Dictionary<string, object>;
          foreach (string paramName in dict.Keys)
            addWithValue(cmd, paramName, dict[paramName]);
        }
        else
        {
          for (int i = 0; i < parameters.Count; ++i)
            addWithValue(cmd, "param" + (i + 1), parameters[i]);
        }

        // The timestamp is taken just before execution so the warning measures only the database
        // call.
        DateTime time1 = DateTime.Now;
        Object result = cmd.ExecuteScalar();
        logWarningIfLongQuery(time1, query);
        // Only a connection opened by this call is closed; a caller's or DBEngine's connection
        // stays open. Errors from Close are swallowed so they cannot replace the result.
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        // Casting a null or DBNull result to a value type such as int throws here. The catch then
        // returns default(T) or rethrows, according to raiseExceptionOnErrors.
        return (T)result;
      }
      catch (Exception ex)
      {
        lastError = ex.Message;
        // The log line and the rethrown message both carry the full query text. The original
        // exception is not attached as InnerException.
        RennefenLogger.warn("Ошибка исполнения запроса " + query + ": " + ex.Message);
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        if (raiseExceptionOnErrors)
          throw new Exception("Ошибка исполнения запроса: " + ex.Message + "\r\nЗапрос: " + query);
      }
      // Reached only after a failure that was swallowed because raiseExceptionOnErrors is false.
      return default(T);
    }

    /// <summary>
    /// Warns when more than 1000 ms have passed since time1. For example, 1500 ms logs the duration
    /// with the query, while exactly 1000 ms does not.
    /// </summary>
    public static void logWarningIfLongQuery(DateTime time1, string query)
    {
      DateTime time2 = DateTime.Now;
      TimeSpan time = new TimeSpan(time2.Subtract(time1).Ticks);
      if (time.TotalMilliseconds > 1000)
        RennefenLogger.warn(string.Concat(new object[]
        {
          "Долгое исполнение запроса (",
          time.TotalMilliseconds.ToString(),
          "мс) - ",
          query
        }));
    }

    public static T executeScalar<T>(DbConnection conn, DbTransaction transaction, string query, params Object[] parameters)
    {
      lastError = "";
      bool closeConnection = false;
      try
      {
        checkDBConnection(ref conn, ref closeConnection);
        bool exec = false;
        // A leading lowercase 'exec ' (with its space) turns the rest of the text into a
        // stored-procedure name, so 'exec dbo.GetX' runs 'dbo.GetX' as
        // CommandType.StoredProcedure. The test is case-sensitive, so 'EXEC x' goes as plain text.
        // Later log lines show the query without the prefix.
        if (query.StartsWith("exec "))
        {
          query = query.Substring(5);
          exec = true;
        }

        var cmd = createCommand(query, conn);
        if (CommandTimeout > 0)
          cmd.CommandTimeout = CommandTimeout;
        cmd.CommandType = exec ? CommandType.StoredProcedure : CommandType.Text;
        if (transaction != null)
          cmd.Transaction = transaction;

        if (parameters.Length == 1 && parameters[0] is Dictionary<string, object>)
        {
          Dictionary<string, object> dict = parameters[0] as Dictionary<string, object>;
          foreach (string paramName in dict.Keys)
            addWithValue(cmd, paramName, dict[paramName]);
        }
        else
        {
          for (int i = 0; i < parameters.Length; ++i)
            addWithValue(cmd, "param" + (i + 1), parameters[i]);
        }

        DateTime time1 = DateTime.Now;
        Object result = cmd.ExecuteScalar();
        logWarningIfLongQuery(time1, query);
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        return (T)result;
      }
      catch (Exception ex)
      {
        lastError = ex.Message;
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        RennefenLogger.warn("Ошибка исполнения запроса " + query + ": " + ex.Message);

        if (raiseExceptionOnErrors)
          throw new Exception("Ошибка исполнения запроса: " + ex.Message + "\r\nЗапрос: " + query);
      }
      return default(T);
    }



    /// <summary>
    /// Runs with a null connection and transaction, so checkDBConnection supplies the connection.
    /// </summary>
    public static int execute(string query, ArrayList parameters)
    {
      return execute(null, null, query, parameters);
    }
    /// <summary>
    /// исполнить SQL запрос, обновляющий БД
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    /// <param name="query"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static int execute(DbConnection conn, DbTransaction transaction, string query, ArrayList parameters)
    {
      lastError = "";
      bool closeConnection = false;
      try
      {
        checkDBConnection(ref conn, ref closeConnection);

        var cmd = createCommand(query, conn);
        if (CommandTimeout > 0)
          cmd.CommandTimeout = CommandTimeout;
        cmd.CommandType = CommandType.Text;
        if (transaction != null)
          cmd.Transaction = transaction;

        // This ArrayList overload has no Dictionary case. Every element, a dictionary included, is
        // bound positionally as param1, param2 and so on.
        for (int i = 0; i < parameters.Count; ++i)
          addWithValue(cmd, "param" + (i + 1), parameters[i]);

        DateTime time1 = DateTime.Now;
        // Returns the provider's affected-row count. A swallowed failure returns 0 as well, so
        // only lastError tells the two apart.
        int result = cmd.ExecuteNonQuery();
        logWarningIfLongQuery(time1, query);
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        lastError = ex.Message;
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        RennefenLogger.warn("Ошибка исполнения запроса " + query + ": " + ex.Message);

        if (raiseExceptionOnErrors)
          throw new Exception("Ошибка исполнения запроса: " + ex.Message + "\r\nЗапрос: " + query);
      }

      return 0;
    }

    public static int execute(string query, params Object[] parameters)
    {
      return execute(null, null, query, parameters);
    }

    /// <summary>
    /// исполнить SQL запрос, обновляющий БД
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    /// <param name="query"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static int execute(DbConnection conn, DbTransaction transaction, string query, params Object[] parameters)
    {
      lastError = "";
      bool closeConnection = false;
      try
      {
        checkDBConnection(ref conn, ref closeConnection);
        bool exec = false;
        // Same 'exec ' convention as executeScalar: the prefix is stripped and the remainder runs
        // as a stored procedure.
        if (query.StartsWith("exec "))
        {
          query = query.Substring(5);
          exec = true;
        }

        var cmd = createCommand(query, conn);
        if (CommandTimeout > 0)
          cmd.CommandTimeout = CommandTimeout;
        cmd.CommandType = exec ? CommandType.StoredProcedure : CommandType.Text;
        if (transaction != null)
          cmd.Transaction = transaction;

        if (parameters.Length == 1 && parameters[0] is Dictionary<string, object>)
        {
          Dictionary<string, object> dict = parameters[0] as Dictionary<string, object>;
          foreach (string paramName in dict.Keys)
            addWithValue(cmd, paramName, dict[paramName]);
        }
        else
        {
          for (int i = 0; i < parameters.Length; ++i)
            addWithValue(cmd, "param" + (i + 1), parameters[i]);
        }

        DateTime time1 = DateTime.Now;
        int result = cmd.ExecuteNonQuery();
        logWarningIfLongQuery(time1, query);
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        lastError = ex.Message;
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        RennefenLogger.warn("Ошибка исполнения запроса " + query + ": " + ex.Message);

        if (raiseExceptionOnErrors)
          throw new Exception("Ошибка исполнения запроса: " + ex.Message + "\r\nЗапрос: " + query);
      }

      return 0;
    }

    /// <summary>
    /// прочитать текущую запись в виде хэш-массива (имена полей в верхнем регистре)
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    public static Dictionary<string, object> readRecordToHashMap(DbDataReader reader)
    {
      // Keys are the column names upper-cased with the current culture. Two columns whose names
      // match after upper-casing make Add throw ArgumentException. SQL NULL is stored as null
      // rather than DBNull.
      int fieldCount = reader.FieldCount;
      Dictionary<string, object> rec = new Dictionary<string, object>();
      for (int i = 0; i < fieldCount; i++)
      {
        string lowerCaseFieldName = reader.GetName(i).ToUpper();
        object fieldValue = null;
        if (!reader.IsDBNull(i))
          fieldValue = reader.GetValue(i);
        rec.Add(lowerCaseFieldName, fieldValue);
      }
      return rec;
    }

    public static List<Dictionary<string, object>> readResultToVector(DbDataReader reader)
    {
      List<Dictionary<string, object>> vec = new List<Dictionary<string, object>>();

      // Reads from the reader's current position to the end of the current result set. No rows
      // gives an empty list, not null.
      while (reader.Read())
        vec.Add(readRecordToHashMap(reader));

      return vec;
    }

    /// <summary>
    /// исполнить SQL запрос
    /// </summary>
    /// <param name="query"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static List<Dictionary<string, object>> executeQuery(string query, params Object[] parameters)
    {
      return executeQuery(null, null, query, parameters);
    }
    /// <summary>
    /// исполнить SQL запрос
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    /// <param name="query"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static List<Dictionary<string, object>> executeQuery(DbConnection conn, DbTransaction transaction, string query, params Object[] parameters)
    {
      return executeQuery1(conn, transaction, query, 0, parameters);
    }

    /// <summary>
    /// resultNum is the zero-based index of the result set to return; executeQuery passes 0 for the
    /// first set.
    /// </summary>
    public static List<Dictionary<string, object>> executeQuery1(DbConnection conn, DbTransaction transaction, string query, int resultNum, params Object[] parameters)
    {
      lastError = "";
      bool closeConnection = false;
      List<Dictionary<string, object>> lst = null;
      try
      {
        checkDBConnection(ref conn, ref closeConnection);
        bool exec = false;
        if (query.StartsWith("exec "))
        {
          query = query.Substring(5);
          exec = true;
        }

        var cmd = createCommand(query, conn);
        if (CommandTimeout > 0)
          cmd.CommandTimeout = CommandTimeout;
        cmd.CommandType = exec ? CommandType.StoredProcedure : CommandType.Text;
        if (transaction != null)
          cmd.Transaction = transaction;

        if (parameters.Length == 1 && parameters[0] is Dictionary<string, object>)
        {
          Dictionary<string, object> dict = parameters[0] as Dictionary<string, object>;
          foreach (string paramName in dict.Keys)
            addWithValue(cmd, paramName, dict[paramName]);
        }
        else
        {
          for (int i = 0; i < parameters.Length; ++i)
            addWithValue(cmd, "param" + (i + 1), parameters[i]);
        }
        
        DateTime time1 = DateTime.Now;
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          // Advances past resultNum earlier result sets. For example, resultNum 2 calls NextResult
          // twice and then reads the third set.
          if (resultNum > 0)
          {
            for (int i = 0;i<resultNum;++i)
              reader.NextResult();            
          }
          lst = readResultToVector( reader );
          reader.Close();
        }
        // The logged duration includes reading every row, not only execution.
        logWarningIfLongQuery(time1, query);
        
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        return lst;
      }
      catch (Exception ex)
      {
        lastError = ex.Message;
        if (closeConnection)
        {
          try
          {
            conn.Close();
          }
          catch (Exception)
          {
          }
        }
        RennefenLogger.warn("Ошибка исполнения запроса " + query + ": " + ex.Message);

        if (raiseExceptionOnErrors)
          throw new Exception("Ошибка исполнения запроса: " + ex.Message + "\r\nЗапрос: " + query);
      }
      // Returns null only after a swallowed failure. A successful call with no rows returns an
      // empty list instead.
      return lst;

    }

    /// <summary>
    /// проверить соединение к БД и при необходимости открыть его
    /// </summary>
    /// <param name="conn">соединение с БД</param>
    /// <param name="closeConnection">Предлагается закрыть соединение в случае открытия его</param>
    private static void checkDBConnection(ref DbConnection conn, ref bool closeConnection)
    {
      // A connection that is Open, Connecting, Executing or Fetching is used as it is. Only a
      // null, Closed or Broken one is replaced.
      if (conn == null || conn.State == ConnectionState.Closed || conn.State == ConnectionState.Broken)
      {
        // A DBEngine connection is not opened here, and closeConnection stays false, so the engine
        // keeps ownership of it.
        if (DBEngine != null)
          conn = DBEngine.getDBConnection();
        else
        {
          // Opened from ConnectionString; closeConnection tells the caller to close it once its
          // command is done.
          conn = createConnection();
          conn.Open();
          closeConnection = true;
        }        
      }
    }

    /// <summary>
    /// Разбить текст на команды. Команда - все строки до строки, завершающейся точкой с запятой
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public static List<string> ParseDBQuery(string query)
    {
      // Splits only on CRLF, drops empty lines and trims each line, then joins lines with a space
      // until one ends in ';' or input runs out. For example, "a\r\nb;\r\nc" gives "a b; " and "c
      // ": the semicolon is kept, every part ends with a space, and empty input gives an empty
      // list.
      string[] lines = query.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      string s1 = "";
      string s2 = "";
      List<string> queryParts = new List<string>();
      for (int i = 0; i < lines.Length; ++i)
      {
        s1 = lines[i].Trim();
        s2 = s2 + s1 + " ";
        if (s1.EndsWith(";") || i == lines.Length - 1)
        {
          queryParts.Add(s2);
          s2 = "";
        }
      }

      return queryParts;
    }

    /// <summary>
    /// Сформировать строку (список значений), годную для команды SQL IN(...)
    /// </summary>
    /// <param name="lst"></param>
    /// <returns></returns>
    public static string convertVectorToINList(List<string> lst)
    {
      // Quotes each value and doubles any embedded quote, so ["a", "O'B"] gives "('a','O''B')". An
      // empty list gives "()".
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < lst.Count; ++i)
      {
        string param = lst[i];
        param = "'" + param.Replace("'", "''") + "'";
        sb.Append(param);
        if (i < lst.Count - 1)
          sb.Append(",");
      }
      return "(" + sb.ToString() + ")";
    }

    /// <summary>
    /// Cached answer for IsSQL2000; null until first read.
    /// </summary>
    private static bool? isSQL2000;
    public static bool IsSQL2000
    {
      get
      {
        // Computed once and kept in a static field, so later reads never query again, even if
        // ConnectionString changes.
        if (!isSQL2000.HasValue)
          isSQL2000 = getDBVersion() < 9;
        return(bool)isSQL2000;
      }
    }

    public static int getDBVersion()
    {
      int ver = 0;
      try
      {
        // @@MICROSOFTVERSION is SQL Server specific. Integer division by 0x01000000 keeps its top
        // byte, which IsSQL2000 compares with 9. Any failure leaves ver at 0, and IsSQL2000 reads
        // 0 as true. This includes a swallowed query error, whose null result makes the int cast
        // throw.
        ver = (int)executeScalar("select (@@MICROSOFTVERSION / 0x01000000) as V");
      }
      catch
      {
      }
      return ver;
    }
  }
}
