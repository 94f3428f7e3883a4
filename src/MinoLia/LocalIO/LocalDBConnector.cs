/*
 * Runs non-query SQL against local database files, opening a fresh connection for every call. The
 * constructor turns each child of the first "データベース" element in the ParamsDoc into a PathEntry
 * keyed by namespace. ExecuteSQL and ExecuteQueue share one path: look up the namespace's Uri,
 * open it through GetOleConnection, bind {i} placeholders as @p{i} parameters, execute, and close.
 * The other operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Xml;

using MinoLia.Foundation;
using MinoLia.Foundation.LocalOLEDB;

namespace MinoLia.LocalIO
{
    /// <summary>
    /// ローカル接続も用意する。テスト用
    /// </summary>
    public class LocalDBConnector : Foundation.LocalOLEDB.LocalDBConnector
    {
        public LocalDBConnector(ParamsDoc pDoc) : base(pDoc)
        {
            // If the document has no such element, the XmlNodeList indexer returns null and the
            // loop below throws NullReferenceException.
            XmlElement pNdBase = (XmlElement)pDoc.DocumentElement.GetElementsByTagName("データベース")[0];

            foreach (XmlNode pNd in pNdBase.ChildNodes)
            {
                PathEntry pEntry = new PathEntry(pNd);

                // Dictionary.Add throws ArgumentException when two entries share a namespace,
                // which fails the whole constructor.
                mvarDataBaseFiles.Add(pEntry.NameSpace, pEntry);
            }
        }

        public override DataTable GetSQLTable(string nameSpace, string TableName, string sql)
        {
            throw new NotSupportedException();
        }

        public override string LoadTextFile(string nameSpace, string filename, string codec = "utf-8")
        {
            throw new NotSupportedException();
        }

        public override bool SetParamData(string nameSpace, string TableName, string ColumnName, string where, string value)
        {
            throw new NotSupportedException();
        }

        public override bool UploadFile(string originalPath, string nameSpace, string directoryPath, string fileName)
        {
            throw new NotSupportedException();
        }

        public override bool SaveXmlTable(string nameSpace, string directoryPath, string fileName, DataTable table)
        {
            throw new System.NotSupportedException();
        }

        public override DataTable LoadXmlTable(string nameSpace, string filename)
        {
            throw new NotSupportedException();
        }

        public override string GetTemporaryFileName(string nameSpace, string fileName)
        {
            throw new NotSupportedException();
        }

        public override string DownLoad(string nameSpace, string fileName, string destPath = "")
        {
            throw new NotSupportedException();
        }

        public override bool MakeDirectory(string nameSpace, string directoryName)
        {
            throw new NotSupportedException();
        }

        public override DatatableUG GetTable(string nameSpace, string TableName, string WhereString = "", string SortString = "")
        {
            throw new NotSupportedException();
        }

        public override bool ExecuteSQL(string nameSpace, string sql, params object[] oParams)
        {
            // A namespace without an entry returns true without running anything; the Count check
            // is already implied by ContainsKey.
            if (mvarDataBaseFiles.Count > 0 && mvarDataBaseFiles.ContainsKey(nameSpace))
            {
                string sPath = mvarDataBaseFiles[nameSpace].Uri;
                // Each call opens its own connection and disposes it at the end of the using
                // block, so nothing is cached between calls.
                using (OleDbConnection myOleDbConnection = GetOleConnection(sPath))
                {
                    int recordsAffected = 0;
                    try
                    {
                        using (OleDbCommand myOleDbCommand = myOleDbConnection.CreateCommand())
                        {
                            // For example "DELETE FROM T WHERE ID={0}" with (7) becomes "...
                            // ID=@p0" with @p0=7. OleDb binds parameters by position rather than
                            // name, so placeholders should appear in the SQL once each and in
                            // index order.
                            object[] names = new object[oParams.Length];
                            for (int i = 0; i < oParams.Length; i++) //置換えパラメータ{i}の値はパラメータ@p{i}で渡す
                                myOleDbCommand.Parameters.AddWithValue((string)(names[i] = "@p" + i), oParams[i] ?? DBNull.Value);
                            myOleDbCommand.CommandText = string.Format(sql, names);
                            recordsAffected = myOleDbCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is shown in a box and then rethrown, so the caller receives
                        // the exception rather than a false result.
                        MessageBox.Show(ex.Message, "RunSQL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        recordsAffected = -1;
                        throw;
                    }
                    finally
                    {
                        myOleDbConnection.Close();
                    }
                    // True only when at least one row changed: an UPDATE matching no rows, or any
                    // statement reporting no affected rows, returns false.
                    return recordsAffected > 0;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Identical to ExecuteSQL: the statement runs immediately and nothing is queued.
        /// </summary>
        public override bool ExecuteQueue(string nameSpace, string sql, params object[] oParams)
        {
            if (mvarDataBaseFiles.Count > 0 && mvarDataBaseFiles.ContainsKey(nameSpace))
            {
                string sPath = mvarDataBaseFiles[nameSpace].Uri;
                using (OleDbConnection myOleDbConnection = GetOleConnection(sPath))
                {
                    int recordsAffected = 0;
                    try
                    {
                        using (OleDbCommand myOleDbCommand = myOleDbConnection.CreateCommand())
                        {
                            object[] names = new object[oParams.Length];
                            for (int i = 0; i < oParams.Length; i++) //置換えパラメータ{i}の値はパラメータ@p{i}で渡す
                                myOleDbCommand.Parameters.AddWithValue((string)(names[i] = "@p" + i), oParams[i] ?? DBNull.Value);
                            myOleDbCommand.CommandText = string.Format(sql, names);
                            recordsAffected = myOleDbCommand.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "RunSQL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        recordsAffected = -1;
                        throw;
                    }
                    finally
                    {
                        myOleDbConnection.Close();
                    }
                    return recordsAffected > 0;
                }
            }
            else
                return true;
        }

        public override bool Login(string sUser)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// データベースへ接続
        /// </summary>
        /// <param name="localPath">データベースファイルのパス</param>
        /// <returns>接続</returns>
        private OleDbConnection GetOleConnection(string localPath)
        {
            // Share Deny None lets other processes open the same file while this connection holds
            // it. On success the caller owns the opened connection and must dispose it. On failure
            // a message box is shown and null is returned.
            OleDbConnection pOle = new OleDbConnection()
            {
                ConnectionString = string.Format(
                "Provider={0};" +
                "Data source={1};" +
                "Mode=ReadWrite|Share Deny None;" +
                "Persist Security Info=False",
                "Microsoft.Jet.OLEDB.4.0",
                localPath)
            };
            try
            {
                pOle.Open();
                return pOle;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GetOleConnection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        public override bool CreateDBFile(string nameSpace, string fileName, string DBType)
        {
            throw new NotSupportedException();
        }

        public override List<string> TableList(string nameSpace)
        {
            throw new NotSupportedException();
        }

        public override void MargeTable(string nameSpace, string TableName, ref DataTable table, string WhereString = "", string SortString = "")
        {
            throw new NotSupportedException();
        }
    }
}
