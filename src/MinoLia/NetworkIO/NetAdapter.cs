/*
 * Sends storage requests to a TCP server as semicolon-separated text commands and receives replies
 * as length-prefixed UTF-8 text and BinaryFormatter-serialized DataTables. Each supported
 * operation calls Open to get a new NetStream, writes one command, reads a status string, reads a
 * table when one follows, and then calls Close. The constructor reads the server address, port and
 * default namespace from ParamsDoc and fills the database and virtual-directory registries through
 * two such exchanges. Text frames carry a two-byte length with the low byte first, so one frame
 * holds at most 65535 bytes.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;

using System.Threading.Tasks;

using MinoLia.Foundation;
using MinoLia.Foundation.Network;

namespace MinoLia.NetworkIO
{
    /// <summary>
    /// ネットワークストレージアダプター
    /// Fundation層のネットワークアダプターを実装する
    /// </summary>
    public class NetAdapter : Foundation.NetAdapter
    {
        /// <summary>
        /// The stream for the current exchange, replaced by every Open. The read and write helpers
        /// all use it, so one Open-to-Close sequence on an adapter must finish before another
        /// begins.
        /// </summary>
        private NetStream mvarBody;

        /// <summary> NetAdapter </summary>
        public NetAdapter(ParamsDoc paramsDoc)
            : base(paramsDoc)
        {
            serverIP = (string)paramsDoc["サーバーIP", typeof(string)];
            portNo = (int)paramsDoc["ポート番号", typeof(int)];
            defaultNamespace = (string)paramsDoc["名前空間", typeof(string)];

            // "localhost", compared case-insensitively, is replaced by the machine's IPv4 address;
            // any other value is used as given.
            switch (serverIP.ToLower())
            {
                case "localhost":
                    serverIP = MinoLia.Foundation.Network.NetStream.GetLocalHostIPv4Address();
                    break;
            }

            Open();

            // データベース一覧を取得する
            mvarBody.WriteUTF8Text($"GetDBEntries;{defaultNamespace}");
            // The first exchange sends "GetDBEntries;" plus the default namespace and expects the
            // exact status "OK" followed by a serialized table.
            string sResult = ReadUTF8Text();
            if (sResult == "OK")
            {
                // Datatableで名前空間を取得する
                DataTable dbefiles = ReadTableBIN();

                // 既存のキャッシュを消失させる
                mvarDataBaseFiles.Clear();

                // 名前空間の戸籍を作る
                foreach (DataRow row in dbefiles.Rows)
                {
                    // Each row is keyed by its NameSpace column. A duplicate namespace throws from
                    // Add and aborts the constructor, unlike the virtual-directory loop below.
                    mvarDataBaseFiles.Add((string)row["NameSpace"], new PathEntry(row));
                }
            }
            else
            {
            }

            // Each request uses its own connection, so the stream is closed and a new one opened
            // before the second command.
            Close();

            Open();

            // バーチャルドライブ一覧を取得する
            mvarBody.WriteUTF8Text($"GetVirtualDirectoryEntries;");
            string sResult1 = ReadUTF8Text();
            if (sResult1 == "OK")
            {
                // Datatableで名前空間を取得する
                DataTable vfiles = ReadTableBIN();

                // 既存のキャッシュを消失させる
                mvarVirtualDirectories.Clear();

                // 名前空間の戸籍を作る
                foreach (DataRow row in vfiles.Rows)
                {
                    // Rows that fail, such as duplicate namespaces or a NameSpace value that is
                    // not a string, are skipped silently.
                    try
                    {
                        mvarVirtualDirectories.Add((string)row["NameSpace"], new PathEntry(row));
                    }
                    catch { }}
            }
            else
            {
            }

            Close();
        }

        #region 継承メンバー
        public override bool CreateDBFile(string nameSpace, string fileName, string DBType)
        {
            throw new System.NotSupportedException();
        }

        public override bool SetParamData(string nameSpace, string TableName, string ColumnName, string where, string value)
        {
            Open();

            // This is a two-step exchange. The header carrying namespace, table, column and where
            // is sent first, and its reply is read and discarded. The value then goes in a
            // separate frame, so it may contain semicolons without being split.
            WriteUTF8Text($"SetParamData;{nameSpace};{TableName};{ColumnName};{where}");
            this.ReadUTF8Text();
            this.WriteUTF8Text(value);
            string sResult1 = this.ReadUTF8Text();

            Close();

            // The second reply counts as success when it starts or ends with "OK" or is empty; for
            // example "NG" returns false and is kept in ErrorMessage.
            if (sResult1.StartsWith("OK") || sResult1.EndsWith("OK") || sResult1.Length == 0) return true;
            mvarErrorMessage = sResult1;
            return false;
        }

        /// <summary>
        /// データベースやCSVファイルからSQL文でDataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetSQLTable(string nameSpace, string TableName, string sql)
        {
            mvarErrorMessage = "";
            Open();
            WriteUTF8Text($"GetSQLTable;{nameSpace};{TableName};{sql}");
            string sResult = this.ReadUTF8Text();
            // The status must equal "Ok" exactly, which is case-sensitive; TableList and
            // ExecuteSQL check for "OK" instead.
            if (sResult == "Ok")
            {
                DataTable Dt = this.ReadTableBIN();
                Close();

                DatatableUG UG = new DatatableUG() { TableName = Dt.TableName };
                // Merge into the empty table copies columns and rows but not the primary key, so
                // the key is rebuilt below by matching column names.
                UG.Merge(Dt);
                List<DataColumn> primaryKey = new List<DataColumn>();
                foreach (DataColumn pSrcCol in Dt.PrimaryKey)
                {
                    primaryKey.Add(UG.Columns[pSrcCol.ColumnName]);
                }
                UG.PrimaryKey = primaryKey.ToArray();
                return UG;
            }
            else
            {
                mvarErrorMessage = sResult;
                Close();
            }
            return null;
        }
        /// <summary>
        /// データベースやCSVファイルからDataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public override DatatableUG GetTable(string nameSpace, string TableName, string WhereString = "", string SortString = "")
        {
            mvarErrorMessage = "";
            Open();
            // Sort text is sent only together with a where clause; a SortString without a
            // WhereString is dropped and "GetTable;ns;T" is sent. For example, Where "ID>3" with
            // Sort "ID" sends "GetTable;ns;T;ID>3;ID".
            if (SortString.Length > 0 && WhereString.Length > 0 && TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName};{WhereString};{SortString}");
            }
            else if (WhereString.Length > 0 && TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName};{WhereString}");
            }
            else if (TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName}");
            }

            string sResult = this.ReadUTF8Text();
            if (sResult == "Ok")
            {
                DataTable Dt = this.ReadTableBIN();
                Close();
                DatatableUG UG = new DatatableUG() { TableName = Dt.TableName };
                UG.Merge(Dt);
                List<DataColumn> primaryKey = new List<DataColumn>();
                foreach (DataColumn pSrcCol in Dt.PrimaryKey)
                {
                    primaryKey.Add(UG.Columns[pSrcCol.ColumnName]);
                }
                UG.PrimaryKey = primaryKey.ToArray();
                return UG;
            }
            else
            {
                mvarErrorMessage = sResult;
                Close();
            }
            return null;
        }

        /// <summary>
        /// This performs the same exchange as GetTable, but only the status read is awaited;
        /// writing and the table read stay synchronous. On failure it returns null without setting
        /// ErrorMessage.
        /// </summary>
        public async Task<DatatableUG> GetTableAsync(string nameSpace, string TableName, string WhereString = "", string SortString = "")
        {
            Open();
            if (SortString.Length > 0 && WhereString.Length > 0 && TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName};{WhereString};{SortString}");
            }
            else if (WhereString.Length > 0 && TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName};{WhereString}");
            }
            else if (TableName.Length > 0)
            {
                WriteUTF8Text($"GetTable;{nameSpace};{TableName}");
            }

            string sResult = await this.ReadUTF8TextAsync();
            if (sResult == "Ok")
            {
                DataTable Dt = this.ReadTableBIN();
                Close();
                DatatableUG UG = new DatatableUG() { TableName = Dt.TableName };
                UG.Merge(Dt);
                List<DataColumn> primaryKey = new List<DataColumn>();
                foreach (DataColumn pSrcCol in Dt.PrimaryKey)
                {
                    primaryKey.Add(UG.Columns[pSrcCol.ColumnName]);
                }
                UG.PrimaryKey = primaryKey.ToArray();
                return UG;
            }
            Close();
            return null;
        }

        public override void MargeTable(string nameSpace, string TableName, ref DataTable table, string WhereString = "",string SortString="")
        {
            // A null result, meaning the server refused, leaves the caller's table unchanged.
            DatatableUG datatableUG = GetTable(nameSpace, TableName, WhereString, SortString);
            if (datatableUG == null) return;
            List<DataColumn > primaryKey = new List<DataColumn>();
            // The caller's key columns are mapped by name onto the fetched table so that Merge
            // matches rows by key; with preserveChanges set to false, incoming values overwrite
            // the matching rows. AddWithKey adds any missing columns and key to the caller's
            // table.
            foreach (DataColumn pSrcCol in table.PrimaryKey.ToArray())
            {
                primaryKey.Add(datatableUG.Columns[pSrcCol.ColumnName]);
            }
            if(primaryKey.Count>0)
            {
                datatableUG.PrimaryKey = primaryKey.ToArray();
            }

            try
            {
                // Merge failures, such as conflicting column types, are swallowed and the method
                // returns normally.
                table.Merge(datatableUG, false, MissingSchemaAction.AddWithKey);
            }
            catch
            { }
        }

        /// <summary>
        /// テーブル名の一覧を返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <returns></returns>
        public override List<string> TableList(string nameSpace)
        {
            Open();
            WriteUTF8Text($"TableList;{nameSpace}");
            List<string> result = null;
            string sResult = this.ReadUTF8Text();
            // This returns null, not an empty list, when the reply does not start with "OK";
            // otherwise the names come from each row's TABLE_NAME column.
            if (sResult.StartsWith("OK"))
            {
                DataTable Dt = this.ReadTableBIN();
                result = new List<string>();

                foreach (DataRow dr in Dt.Rows) result.Add(dr["TABLE_NAME"].ToString());
            }
            Close();
            return result;
        }

        public override string GetTemporaryFileName(string nameSpace, string fileName)
        {

            throw new System.NotSupportedException();

        }

        public override string DownLoad(string nameSpace, string fileName, string destPath = "")
        {
            throw new System.NotSupportedException();
        }
        public override bool ExecuteSQL(string nameSpace, string sql, params object[] oParams)
        {
            mvarErrorMessage = "";
            bool result = false;
            try
            {
                // Arguments are formatted into the SQL as text before sending, not bound as
                // parameters, so each value appears as its ToString and strings need quotes
                // written in the SQL. For example "DELETE FROM T WHERE ID={0}" with (7) sends
                // "executesql;ns;DELETE FROM T WHERE ID=7". With no arguments, the SQL is sent
                // unchanged, including any braces.
                if (oParams != null && oParams.Length > 0)
                { //パラメータが0でない場合 
                    sql = string.Format(sql, oParams);  //パラメータと置き換える
                }

                Open();
                WriteUTF8Text($"executesql;{nameSpace};{sql}");
                string sResult = this.ReadUTF8Text();
                // This uses the same success rule as SetParamData. Any exception is stored in
                // ErrorMessage as false, and the finally block closes the stream on every path.
                if (sResult.StartsWith("OK") || sResult.EndsWith("OK") || sResult.Length == 0) result = true;
                else
                {
                    mvarErrorMessage = sResult;
                    result = false;
                }

                
            }
            catch (Exception ex) { mvarErrorMessage = ex.Message;result = false; }
            finally { Close(); }

            return result;
        }

        public override bool ExecuteQueue(string nameSpace, string sql, params object[] oParams)
        {
            mvarErrorMessage = "";
            bool result = false;
            try
            {
                if (oParams != null && oParams.Length > 0)
                { //パラメータが0でない場合 
                    sql = string.Format(sql, oParams);  //パラメータと置き換える
                }

                Open();
                // The reply is read and ignored, so the result is true whenever sending and
                // reading do not throw.
                WriteUTF8Text($"executequeue;{nameSpace};{sql}");
                this.ReadUTF8Text();
                result = true;
            }
            catch (Exception ex) { mvarErrorMessage = ex.Message; result = false; }
            finally { Close(); }

            return result;
        }

        public override bool MakeDirectory(string nameSpace, string directoryName)
        {

            throw new System.NotSupportedException();

        }
        public override string LoadTextFile(string nameSpace, string filename, string codec = "utf-8")
        {

            throw new System.NotSupportedException();

        }
        public override bool UploadFile(string originalPath, string nameSpace, string directoryPath, string fileName)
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

        public override bool SaveXmlTable(string nameSpace, string directoryPath, string fileName, System.Data.DataTable table)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #region ローカルメソッド
        /// <summary>
        /// A new stream replaces the field on every call. A connection failure only shows a box
        /// with server, port and message; the exception is not passed on, and mvarBody keeps its
        /// previous value.
        /// </summary>
        private void Open()
        {
            try
            {
                mvarBody = new NetStream(serverIP, portNo);
            }
            catch (Exception ex) { MessageBox.Show($"{serverIP}:{portNo}:{ex.Message}"); }
        }

        /// <summary>
        /// BINARYファイルを受け取ってDataTableメモリに展開する
        /// </summary>
        /// <returns></returns>
        private System.Data.DataTable ReadTableBIN()
        {
            // The serialized table follows the status frame directly on the stream. The binder
            // limits which types Deserialize may resolve, and the lock serializes reads on this
            // adapter instance.
            lock (this)
            {

                BinaryFormatter bf = new BinaryFormatter() { Binder = new DataTableBinder() };
                return (DataTable)bf.Deserialize(mvarBody);
            }
        }

        /// <summary>
        /// DataTableの受け取りに要る型だけを通し、それ以外の型はオブジェクトを組み立てずに例外にする
        /// </summary>
        private class DataTableBinder : SerializationBinder
        {
            /// <summary>
            /// These are the types a serialized DataTable graph refers to, matched by full type
            /// name only, so the assembly name sent by the server is ignored.
            /// UnitySerializationHolder is not public, so it is fetched by name.
            /// </summary>
            private static readonly Type[] AllowedTypes = {
                typeof(DataTable), typeof(SerializationFormat), typeof(MappingType), typeof(DataSetDateTime), typeof(PropertyCollection),
                typeof(Version), typeof(Guid), typeof(System.Collections.ArrayList), typeof(System.Collections.BitArray),
                typeof(System.Collections.Hashtable), Type.GetType("System.UnitySerializationHolder") };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // An unlisted type name throws SerializationException, so Deserialize stops before
                // constructing that object.
                return AllowedTypes.FirstOrDefault(t => t.FullName == typeName) ?? throw new SerializationException(typeName);
            }
        }

        private void WriteUTF8Text(string sText)
        {
            try
            {
                lock (this)
                {
                    // The frame is the length in two bytes, low byte first, followed by the UTF-8
                    // bytes. For example, 300 bytes gives 300 % 256 = 44 and 300 / 256 = 1, so
                    // [44, 1] precedes the data.
                    byte[] data = Encoding.UTF8.GetBytes(sText);
                    byte[] l = new byte[2];
                    l[0] = (byte)(data.Length % 256);
                    l[1] = (byte)(data.Length / 256);

                    // Write errors are swallowed, so a failed send only shows up when the caller
                    // reads the reply.
                    mvarBody.Write(l, 0, l.Length);   // バイナリデータ長さを書く
                    mvarBody.Write(data, 0, data.Length);
                }
            }
            catch { }
        }

        /// <summary>
        /// On failure the message goes to ErrorMessage and false is returned; callers here do not
        /// check the result.
        /// </summary>
        private bool Close()
        {
            try
            {
                mvarBody.Close();
                return true;
            }
            catch (Exception ex)
            {
                mvarErrorMessage = ex.Message;
                return false;
            }
        }

        private string ReadUTF8Text()
        {
            lock (this)
            {
                byte[] pLenB = new byte[2];
                mvarBody.Read(pLenB, 0, pLenB.Length);
                // The length is rebuilt as high * 256 + low, so [44, 1] gives 300. The loop below
                // reads until all 300 bytes have arrived and throws EndOfStreamException if the
                // stream ends first.
                int L = pLenB[1] * 256 + pLenB[0];

                int nRead = 0;
                byte[] data = new byte[L];
                while (nRead < L)
                {
                    int r = mvarBody.Read(data, nRead, L - nRead);
                    if (r == 0) throw new System.IO.EndOfStreamException();
                    nRead += r;
                }

                return Encoding.UTF8.GetString(data, 0, L);
            }
        }

        /// <summary>
        /// This is the awaited form of ReadUTF8Text with the same framing and end-of-stream check,
        /// but it takes no lock.
        /// </summary>
        private async Task<string> ReadUTF8TextAsync()
        {
            byte[] pLenB = new byte[2];
            await mvarBody.ReadAsync(pLenB, 0, pLenB.Length);
            int L = pLenB[1] * 256 + pLenB[0];

            int nRead = 0;
            byte[] data = new byte[L];
            while (nRead < L)
            {
                int r = await mvarBody.ReadAsync(data, nRead, L - nRead);
                if (r == 0) throw new System.IO.EndOfStreamException();
                nRead += r;
            }
            return Encoding.UTF8.GetString(data, 0, L);
        }

        #endregion

    }

    /// <summary>
    /// ネットワーク用の通信ストリーム
    /// </summary>
    public class NetStream : Foundation.Network.NetStream
    {
        public NetStream(System.Net.Sockets.Socket socket) : base(socket) { }

        /// <summary>
        /// The client is built by the base class's GetTcpClient helper, and only its Socket is
        /// handed on to the stream.
        /// </summary>
        public NetStream(string ipAddress, int port) 
            : this(MinoLia.Foundation.Network.NetStream.GetTcpClient(ipAddress, port).Client){}
    }
}
