/*
 * Wraps one SqlConnection per instance for queries, updates, adapter-based table saves and
 * transactional batches against SQL Server. connect applies the stored connection string and opens
 * the connection. Each data method first calls CheckConnection, which reopens the connection only
 * when it is closed or broken; it then stays open across calls until close. Errors are logged as
 * log4net warnings and swallowed, so callers receive defaults instead: an empty or partial
 * DataSet, 0 rows, false or null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.Reflection;
using log4net;

namespace CommonFunc
{
    /// <summary>
    /// 提供SQLserver的数据库接口访问类
    /// </summary>
    public class SqlServerDBHelper
    {
        /// <summary>
        /// 声明一个日志记录对象
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 用来保存连接字符串
        /// </summary>
        private string dbConnStr;

        /// <summary>
        /// Returns the string given to the constructor, unchanged whether or not connect succeeded.
        /// </summary>
        public string getDBConnStr()
        {
            return dbConnStr;
        }

        //数据库连接对象
        private SqlConnection dbConn = new SqlConnection();

        //SqlBuilder对象
        private SqlCommandBuilder sbBuilder = new SqlCommandBuilder();

        //构造函数 参数：initDBConnStr数据库连接串
        public SqlServerDBHelper(string initDBConnStr)
        {
            // A null or empty string is only logged, not rejected; the first connect then fails
            // and returns false.
            if (initDBConnStr == null || initDBConnStr.Length == 0)
            {
                log.WarnFormat("传入的数据库连接串为空！");
            }
            dbConnStr = initDBConnStr;
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <returns></returns>
        public bool connect()
        {
            bool flag = false;
            // Closing first matters because SqlConnection accepts a new ConnectionString only
            // while closed; Close on a closed connection does nothing.
            dbConn.Close();
            dbConn.ConnectionString = dbConnStr;
            try
            {
                dbConn.Open();
                flag = true;
                log.InfoFormat("数据库连接已打开！");
            }
            catch (Exception ex)
            {
                log.WarnFormat("连接数据库时发生异常：" + ex.Message);
            }
            // false means Open threw; the reason appears only in the log.
            return flag;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void close()
        {
            if (dbConn.State != ConnectionState.Closed)
            {
                dbConn.Close();
                log.InfoFormat("数据库连接已关闭！");
            }
        }

        /// <summary>
        /// 获取数据库的连接状态属性ConnectionState
        /// </summary>
        public ConnectionState connectionState
        {
            get
            {
                return dbConn.State;
            }
        }

        /// <summary>
        /// 连接状态
        /// </summary>
        public void CheckConnection()
        {
            // The result of connect is not checked here, so if reopening fails the next command
            // meets a closed connection and its exception is logged by the calling method.
            if (dbConn.State == ConnectionState.Closed || dbConn.State == ConnectionState.Broken)
            {
                connect();
            }
            else if (dbConn.State == ConnectionState.Connecting || dbConn.State == ConnectionState.Executing || dbConn.State == ConnectionState.Fetching)
            {

            }
        }

        /// <summary>  
        /// 数据的查询
        /// </summary>  
        /// <param name="sql">Sql查询语句</param>  
        /// <param name="sqlparams">参数列表</param>  
        /// <returns> </returns>  
        public DataSet getDataSet(string sql, params SqlParameter[] sqlparams)
        {
            // The DataSet is returned even after an error, so an empty one can mean either no rows
            // or a failed query.
            CheckConnection();
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = new SqlDataAdapter(sql, dbConn))
            {
                try
                {
                    if (sqlparams != null)
                    {
                        da.SelectCommand.Parameters.AddRange(sqlparams);
                    }
                    // Fill leaves an already open connection open.
                    da.Fill(ds);
                    // Clearing detaches the SqlParameter objects, since a parameter can belong to
                    // only one command's collection at a time; this step is skipped when Fill
                    // throws.
                    da.SelectCommand.Parameters.Clear();
                }
                catch (Exception ex)
                {
                    log.WarnFormat("执行查询操作异常：" + ex.Message);
                }
            }
            return ds;
        }

        /// <summary>  
        /// 数据的操作  
        /// </summary>  
        /// <param name="sql">更新数据语句</param>  
        /// <returns></returns>  
        public int executeUpdate(string sql)
        {
            CheckConnection();
            // 0 comes back both on failure and for a statement touching no rows; ExecuteNonQuery
            // itself gives -1 for statements that report no row count.
            int rowAffected = 0;
            using (SqlCommand cmd = new SqlCommand(sql, dbConn))
            {
                try
                {
                    rowAffected = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.WarnFormat("执行更新操作异常:{0}", ex.Message);
                }
            }
            return rowAffected;
        }

        /// <summary>  
        /// 数据的操作  
        /// </summary>  
        /// <param name="sql">更新数据语句</param>  
        /// <param name="sqlparams">参数列表</param>  
        /// <returns></returns>  
        public int executeUpdate(string sql, params SqlParameter[] sqlparams)
        {
            CheckConnection();
            int rowAffected = 0;
            using (SqlCommand cmd = new SqlCommand(sql, dbConn))
            {
                try
                {
                    // A null array, passed explicitly, is skipped; an empty params list adds
                    // nothing.
                    if (sqlparams != null)
                    {
                        cmd.Parameters.AddRange(sqlparams);
                    }
                    rowAffected = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.WarnFormat("执行更新操作异常:{0}", ex.Message);
                }
            }
            return rowAffected;
        }

        /// <summary>
        /// 更新 DataTable
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="selectSql"></param>
        /// <param name="msaOption"></param>
        public void updateDataTable(DataTable dt, string selectSql, System.Data.MissingSchemaAction msaOption = MissingSchemaAction.AddWithKey)
        {
            // Saves the pending inserts, updates and deletes of dt to the table that selectSql
            // reads from.
            CheckConnection();
            using (SqlDataAdapter da = new SqlDataAdapter())
            {
                da.MissingSchemaAction = msaOption;
                using (SqlCommand selectCmd = new SqlCommand(selectSql, dbConn))
                {
                    da.SelectCommand = selectCmd;

                    // Attaching the adapter to the shared SqlCommandBuilder makes it generate
                    // INSERT, UPDATE and DELETE commands from selectSql. For updates and deletes
                    // this needs a primary key or unique column among the selected columns.
                    sbBuilder.DataAdapter = da;

                    try
                    {
                        da.Update(dt);
                        // Reached only when Update succeeded; otherwise the exception is logged
                        // and rows not yet saved keep their pending state.
                        dt.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        log.WarnFormat("数据更新时发生异常{0},SQL:{1}", ex.Message, selectSql);
                    }
                }
            }
        }

        /// <summary>
        /// 事务执行多条SQL语句 INSERT、UPDATE、DELETE
        /// </summary>
        /// <param name="sqlList">Sql语句列表</param>
        /// <returns></returns>
        public bool executeBatchSql(List<string> sqlList)
        {
            // Runs the statements in list order inside one transaction and returns true only after
            // Commit. An empty list, or one with only blank entries, commits nothing and returns
            // true.
            CheckConnection();
            bool ret = false;

            string sql = string.Empty;
            // BeginTransaction is outside the try, so a connection that isn't open makes it throw
            // to the caller instead of returning false.
            SqlTransaction tx = dbConn.BeginTransaction();
            SqlCommand cmd = new SqlCommand();
            try
            {
                cmd.Connection = dbConn;
                cmd.Transaction = tx;
                //循环
                for (int n = 0; n < sqlList.Count; n++)
                {
                    ret = false;
                    // Trimming lets entries of only whitespace fail the length test and be
                    // skipped.
                    sql = sqlList[n].Trim();

                    if (sql.Length > 0)
                    {
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                // A failing statement, or a null entry, undoes all earlier ones in the list. The
                // logged sql is the last statement reached.
                tx.Rollback();
                log.WarnFormat("执行事务过程中出现异常：{0},{1}", ex.Message, sql);
            }
            finally
            {
                cmd.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 执行SQL语句获取系统成功值第一行第一列
        /// </summary>
        /// <param name="sql">Sql语句字符串</param>
        /// <param name="sqlparams">SqlParameter参数</param>
        /// <returns>系统成功值第一行第一列</returns>
        public object getScalar(string sql, params SqlParameter[] sqlparams)
        {
            // Returns the first column of the first row of the first result set, which may be
            // DBNull. Returns null when the connection isn't open, the query fails or no rows come
            // back.
            CheckConnection();
            object result = null;

            // CheckConnection reports nothing, so the state is tested here to return null before
            // any query runs.
            if (dbConn.State != ConnectionState.Open)
            {
                return null;
            }

            DataSet ds = new DataSet();

            using (SqlDataAdapter da = new SqlDataAdapter(sql, dbConn))
            {
                try
                {
                    if (sqlparams != null)
                    {
                        da.SelectCommand.Parameters.AddRange(sqlparams);
                    }
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    log.WarnFormat("执行查询操作异常{0},SQL：{1},{2}", ex.Message, sql, sqlparams);
                }
            }
            try
            {
                // If Fill threw, ds has no tables and Tables[0] throws; the catch below turns that
                // into a null result.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    result = ds.Tables[0].Rows[0][0];
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("获取标量值发生异常{0}", ex.Message);
            }
            return result;
        }

    }
}
