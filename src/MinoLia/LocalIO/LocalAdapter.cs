/*
 * Runs SQL and table reads against local database files registered in the parameter document,
 * keeping one provider per namespace. On first use of a namespace, LocalAdapter.Open reads that
 * namespace's Uri and DBEngine attributes from ParamsDoc, and DBDictionary.OpenDB creates and
 * opens the matching DBProvider: AccessJetProvider for "accessdb", or a provider built from one
 * registered in DBProviderLIB. Most public operations open the cached provider, run a command or
 * fill, then close it while keeping the provider cached for reuse. DBProvider supplies shared
 * open, close and parameterized command building over an IDbConnection, and subclasses supply
 * table listing, fills and schema reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using MinoLia.Foundation;

namespace MinoLia.LocalIO
{
    /// <summary>
    /// ローカルアダプター
    /// </summary>
    public class LocalAdapter : CStrageAdapter
    {
        #region クラス プロバイダを登録する LIB

        /// <summary>
        /// Two lookups live here: the dictionary itself maps a namespace to its opened provider,
        /// while DBProviderLIB maps an engine name to a provider whose GetProvider builds new
        /// instances for a given namespace and file.
        /// </summary>
        public class DBDictionary : Dictionary<string, DBProvider>
        {
            /// <summary>
            /// Keys are matched exactly as given: OpenDB looks up the engine name without lowering
            /// it, and CreateDBFile looks up "SQLite", so a provider must be registered under that
            /// exact spelling.
            /// </summary>
            public Dictionary<string, DBProvider> DBProviderLIB;

            public DBDictionary()
            {
                DBProviderLIB = new Dictionary<string, DBProvider>();
            }

            /// <summary>
            /// 特定の接続を開く（開いていない場合は新しく作る）
            /// </summary>
            /// <param name="nameSpace"></param>
            /// <param name="fileName"></param>
            /// <param name="engine"></param>
            /// <returns></returns>
            public bool OpenDB(string nameSpace, string fileName = "", string engine = "")
            {
                // For a cached namespace, only a Closed connection is reopened and true is
                // returned; any other state, such as already Open, returns false. The provider's
                // own Open result is not checked, so true only means a reopen was attempted.
                if (ContainsKey(nameSpace))
                {
                    switch (this[nameSpace].State)
                    {
                        case ConnectionState.Closed:
                            this[nameSpace].Open();
                            return true;
                        default:
                            break;
                    }
                    return false;
                }
                else
                {
                    // A new entry needs both a file path and an engine name. If either is empty,
                    // nothing is added and true is still returned, so a caller that then indexes
                    // by the namespace gets KeyNotFoundException.
                    if (fileName.Length > 0 && engine.Length > 0)
                    {
                        try
                        {
                            // The engine name is lowered only for this switch: "AccessDB" becomes
                            // "accessdb" and gets an AccessJetProvider, while any other name, for
                            // example "SQLite", is looked up in DBProviderLIB with its original
                            // casing.
                            switch (engine.ToLower())
                            {
                                case "accessdb":
                                    // The provider is added before Open, so if opening fails the
                                    // entry stays cached and later calls for this namespace reuse
                                    // it.
                                    this.Add(nameSpace, new AccessJetProvider(nameSpace, fileName));
                                    this[nameSpace].Open();
                                    break;
                                default:
                                    this.Add(nameSpace, DBProviderLIB[engine].GetProvider(nameSpace, fileName));
                                    this[nameSpace].Open();
                                    break;
                            }
                        }
                        catch
                        {/* 何もしない */}
                    }
                    else
                    {/* 何もしない */}

                    return true;
                }
            }
        }

        #endregion クラス プロバイダを登録する LIB

        /// <summary>
        /// Per-instance provider cache keyed by namespace. Entries are never removed, so a
        /// namespace keeps the file path and engine resolved on its first use for the life of this
        /// adapter.
        /// </summary>
        private DBDictionary dbConnection;

        public LocalAdapter(ParamsDoc paramsDoc) : base(paramsDoc)
        {
            dbConnection = new DBDictionary();
        }

        /// <summary>
        /// Exposes the engine registry so callers can register providers, such as the "SQLite" one
        /// CreateDBFile needs, before those engines are used.
        /// </summary>
        public Dictionary<string, DBProvider> DBProviderLIB
        {
            get{ return dbConnection.DBProviderLIB;}
        }

        #region 継承メソッド

        /// <summary>
        /// 適正なデータベースファイルを作る
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="engineType"></param>
        /// <param name="nameSpace"></param>
        public override bool CreateDBFile(string nameSpace, string fileName, string DBEngineType)
        {
            // Only "sqlite" is accepted, compared case-insensitively. The file is created by the
            // registered "SQLite" provider, then the namespace, file and engine are recorded in
            // ParamsDoc so Open can later find them by namespace. The provider's bool result is
            // not checked; if no "SQLite" provider is registered, KeyNotFoundException propagates
            // before the entry is recorded.
            switch (DBEngineType.ToLower())
            {
                case "sqlite": // SQLite方式の場合
                    dbConnection.DBProviderLIB["SQLite"].CreateDBFile(nameSpace,fileName);
                    mvarParamsDoc.AddDBEntry(nameSpace, fileName, "SQLite");
                    return true;
                default://未サポートエンジンの場合
                    return false;
            }
        }

        public override string DownLoad(string nameSpace, string fileName, string destPath = "")
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// SQL文はデータの更新  追加  削除などを実行する
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="oParams">置換えパラメータ</param>
        public override bool ExecuteSQL(string nameSpace, string sql, params object[] oParams)
        {
            // The path is Open, then CreateCommand to turn {i} placeholders into @p{i} parameters,
            // then ExecuteNonQuery, then Close. For example "UPDATE T SET A={0} WHERE K={1}" with
            // (5, null) runs as "UPDATE T SET A=@p0 WHERE K=@p1" with @p1 bound to DBNull. Any
            // exception shows its message and stack trace in a box and yields false.
            bool result = false;
            try
            {
                Open(nameSpace);
                IDbCommand cmd = dbConnection[nameSpace].CreateCommand(sql, oParams);
                cmd.ExecuteNonQuery();
                Close(nameSpace);

                result = true;
            }
            catch(Exception ex) { MsgBox.Show($"{ex.Message}\n{ex.StackTrace}",""); result = false; }

            return result;
        }

        /// <summary>
        /// SQL文はデータの更新  追加  削除などを実行する
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="oParams">置換えパラメータ</param>
        public override bool ExecuteQueue(string nameSpace, string sql, params object[] oParams)
        {
            // Runs immediately on the same path as ExecuteSQL; nothing is queued in this adapter.
            bool result = false;
            try
            {
                Open(nameSpace);
                IDbCommand cmd = dbConnection[nameSpace].CreateCommand(sql, oParams);
                cmd.ExecuteNonQuery();
                Close(nameSpace);
                result = true;
            }
            catch (Exception ex) { MsgBox.Show($"{ex.Message}\n{ex.StackTrace}", ""); result = false; }

            return result;
        }

        /// <summary>
        /// DataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public override DataTable GetSQLTable(string nameSpace, string TableName, string sql)
        {
            // The SQL is passed to AdapterFill without format arguments, but AccessJetProvider
            // still runs it through string.Format, so literal braces in the SQL must be written
            // doubled, as {{ and }}.
            Open(nameSpace);
            DataTable result = new DatatableUG() { TableName = TableName };
            dbConnection[nameSpace].AdapterFill(ref result, sql);
            Close(nameSpace);
            return result;
        }

        /// <summary>
        /// DataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public override DatatableUG GetTable(string nameSpace, string TableName,string WhereString="",string SortString="")
        {
            Open(nameSpace);
            // result and table refer to the same object; the DataTable-typed variable exists only
            // to satisfy AdapterFill's ref DataTable parameter, and the filled object is returned
            // as DatatableUG.
            DatatableUG result = new DatatableUG() ;
            DataTable table = result;
            // The query depends on which filters are non-empty. For example, with WhereString
            // "ID>3" and an empty SortString, the query becomes "SELECT * FROM [T] WHERE ID>3".
            // Filter and sort texts are inserted as text, not bound as parameters.
            if (WhereString != "" && SortString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] WHERE {1} ORDER BY {2}", TableName, WhereString, SortString);
            else if (WhereString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] WHERE {1}", TableName, WhereString);
            else if (SortString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] ORDER BY {1}", TableName, SortString);
            else dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}]", TableName);
            Close(nameSpace);
            return result;
        }

        public override string GetTemporaryFileName(string nameSpace, string fileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the provider's column schema for the table. Close is not called here, so the
        /// connection stays open afterwards.
        /// </summary>
        public DataTable GetTableDefine(string nameSpace, string TableName)
        {
            Open(nameSpace);
            DataTable result = dbConnection[nameSpace].TableDefine(TableName);
            return result;
        }

        public override string LoadTextFile(string nameSpace, string filename, string codec = "utf-8")
        {
            throw new System.NotSupportedException();
        }

        public override DataTable LoadXmlTable(string nameSpace, string filename)
        {
            throw new System.NotSupportedException();
        }

        public override bool Login(string sUser)
        {
            throw new System.NotSupportedException();
        }

        public override bool MakeDirectory(string nameSpace,string directoryName)
        {
            throw new System.NotSupportedException();
        }

        public override bool SaveXmlTable(string nameSpace, string directoryPath, string fileName, DataTable table)
        {
            throw new System.NotSupportedException();
        }

        public override bool SetParamData(string nameSpace, string TableName, string ColumnName, string where, string value)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// テーブルリストを取得
        /// </summary>
        /// <returns></returns>
        public override List<string> TableList(string nameSpace)
        {
            // The list is read through the provider while the connection is open and is fully
            // built before Close.
            Open(nameSpace);
            List<string> result = dbConnection[nameSpace].TableList;
            Close(nameSpace);
            return result;
        }

        public override bool UploadFile(string originalPath, string nameSpace, string directoryPath, string fileName)
        {
            throw new System.NotSupportedException();
        }

        #endregion 継承メソッド

        #region ローカルメソッド

        /// <summary>
        /// ネームスペースからXMLドキュメントの情報を元にUriを取り出して接続を開く
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <returns></returns>
        private bool Open(string nameSpace)
        {
            // On first use of a namespace, the DBEntry node from ParamsDoc supplies the file path
            // from its Uri attribute and the engine from DBEngine, defaulting to "AccessDB" when
            // that attribute is absent. A cached namespace only reopens if closed. The method
            // returns true in every path, so success is not reported here.
            if (dbConnection.ContainsKey(nameSpace) == false)
            { 
                if (dbConnection.ContainsKey(nameSpace) == false)
                {
                    System.Xml.XmlNode pNd = mvarParamsDoc.DBEntry(nameSpace);
                    // The Uri attribute is required: XmlAttributeCollection returns null for a
                    // missing attribute, and reading Value on it throws.
                    string sPath = pNd.Attributes["Uri"].Value;
                    string sEngine = "AccessDB";

                    System.Xml.XmlAttribute pAttrib = pNd.Attributes["DBEngine"];
                    if(pAttrib!=null)sEngine = pNd.Attributes["DBEngine"].Value;

                    dbConnection.OpenDB(nameSpace, sPath,sEngine);
                }
            }
            else 
            {
                dbConnection.OpenDB(nameSpace);
            }

            return true;
        }

        /// <summary>
        /// This is a no-op for an unknown namespace. Errors from the provider's Close are
        /// swallowed, and the provider stays cached for the next Open.
        /// </summary>
        private void Close(string nameSpace)
        {
            if (dbConnection == null || dbConnection.ContainsKey(nameSpace) == false) return;
            try
            {
                dbConnection[nameSpace].Close();
            }
            catch { }
        }

        /// <summary>
        /// This builds the same query as GetTable but fills the caller's table, so DataAdapter.Fill
        /// appends to existing rows. When that table has a primary key, rows with matching keys are
        /// refreshed instead of duplicated.
        /// </summary>
        public override void MargeTable(string nameSpace, string TableName, ref DataTable table, string WhereString = "", string SortString = "")
        {
            Open(nameSpace);
            if (WhereString != "" && SortString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] WHERE {1} ORDER BY {2}", TableName, WhereString, SortString);
            else if (WhereString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] WHERE {1}", TableName, WhereString);
            else if (SortString != "") dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}] ORDER BY {1}", TableName, SortString);
            else dbConnection[nameSpace].AdapterFill(ref table, "SELECT * FROM [{0}]", TableName);
            Close(nameSpace);
        }

        #endregion ローカルメソッド
    }

    /// <summary>
    /// プロバイダの抽象クラスの定義
    /// </summary>
    public abstract class DBProvider
    {
        /// <summary>
        /// Set by subclasses: nameSpace records which namespace this provider serves, and
        /// dbConnection must be set before Open, Close, State or CreateCommand are used; the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected string nameSpace;
        protected IDbConnection dbConnection;

        public abstract DBProvider GetProvider(string NameSpace, string uri);
        public abstract bool CreateDBFile(string nameSpace, string fileName);

        /// <summary>
        /// テーブルを表示
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tbl"></param>
        public abstract void AdapterFill(ref DataTable tbl, string sql,params object[] oParams);

        public abstract List<string> TableList { get;}

        public DBProvider()
        { }

        public DBProvider(IDbConnection pConnection)
        {
            this.dbConnection = pConnection;
        }

        /// <summary>
        /// Any error, including opening an already open connection, is reported as false rather
        /// than thrown.
        /// </summary>
        public bool Open()
        {
            try
            {
                dbConnection.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Close()
        {
            try
            {
                dbConnection.Close();
            }
            catch
            { }
        }


        public IDbCommand CreateCommand(string sql, params object[] oParams)
        {
            IDbCommand pCmd = dbConnection.CreateCommand();
            object[] names = new object[oParams.Length];
            for (int i = 0; i < oParams.Length; i++)
            { //置換えパラメータ{i}の値は文に書かず、パラメータ@p{i}で渡す
                IDbDataParameter pParam = pCmd.CreateParameter();
                pParam.ParameterName = (string)(names[i] = "@p" + i);
                pParam.Value = oParams[i] ?? DBNull.Value;
                pCmd.Parameters.Add(pParam);
            }
            pCmd.CommandText = string.Format(sql, names);
            return pCmd;
        }

        /// <summary>
        /// DBDictionary.OpenDB reads this to decide whether a cached provider needs reopening.
        /// </summary>
        public ConnectionState State
        {
            get { return dbConnection.State; }
        }

        public abstract DataTable TableDefine(string TableName);

        public IDbConnection Connection
        {
            get { return dbConnection; }
        }

        public abstract bool ExecuteSQL(string SQL);
    }

    /// <summary>
    /// アクセスデータベースプロバイダクラス
    /// </summary>
    public class AccessJetProvider : DBProvider
    {
        /// <summary>
        /// The connection string names the Jet OLE DB provider with the file path as Data Source in
        /// single quotes. The connection is only configured here; it is opened later through Open.
        /// </summary>
        public AccessJetProvider(string NameSpace, string uri)
            : base(new OleDbConnection())
        {
            this.nameSpace = NameSpace;
            dbConnection.ConnectionString = string.Format(
                "Provider='Microsoft.Jet.OLEDB.4.0';" +
                "Data Source='{0}';",
                uri
                );
        }

        /// <summary>
        /// テーブルリストを作成して返す
        /// </summary>
        /// <returns></returns>
        public override List<string> TableList
        {
            // The restriction array filters on the fourth schema column, table type, with "TABLE",
            // so only user tables are listed and system tables and views are left out. GetSchema
            // needs an open connection, which TableList callers provide.
            get
            {
                //戻り値として設定するリストオブジェクト
                List<string> result = new List<string>();

                //指定テーブルの名称と定義
                DataTable userTables = (dbConnection as OleDbConnection).GetSchema("Tables", new string[] { null, null, null, "TABLE" });
                foreach (DataRow dRow in userTables.Rows)
                {
                    result.Add(dRow["TABLE_NAME"].ToString());
                }
                return result;
            }
        }

        /// <summary>
        /// テーブルを返す
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tbl"></param>
        public override void AdapterFill(ref DataTable tbl, string sql, params object [] oParams)
        {
            // Unlike CreateCommand, arguments are formatted into the SQL text itself. Fill opens
            // and closes the connection on its own if it is closed, and leaves it open if it was
            // already open.
            OleDbDataAdapter da = new OleDbDataAdapter(string.Format(sql, oParams), dbConnection as OleDbConnection);
            da.Fill(tbl);
        }

        public override bool CreateDBFile(string nameSpace, string fileName)
        {
            throw new System.NotSupportedException();
        }

        public override bool ExecuteSQL(string SQL)
        {
            throw new System.NotSupportedException();
        }

        public override DBProvider GetProvider(string NameSpace, string uri)
        {
            return new AccessJetProvider(NameSpace, uri);
        }

        /// <summary>
        /// Runs SELECT * with KeyInfo so the schema table carries key information; each returned
        /// row describes one column, for example its ColumnName, DataType and IsKey. The connection
        /// must already be open.
        /// </summary>
        public override DataTable TableDefine(string TableName)
        {
            OleDbCommand pCmd = new OleDbCommand()
            {
                Connection = dbConnection as OleDbConnection,
                CommandText = $"SELECT * FROM [{TableName}]"
            };
            OleDbDataReader pReader = pCmd.ExecuteReader(CommandBehavior.KeyInfo);

            DataTable pTabStr = pReader.GetSchemaTable();
            return pTabStr;
        }
    }
}
