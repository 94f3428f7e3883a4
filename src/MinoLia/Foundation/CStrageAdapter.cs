using System.Collections.Generic;
using System.Data;

using MinoLia.Foundation;

namespace MinoLia.Foundation
{
    /// <summary>
    /// ストレージアダプターのクラス
    /// ローカルとネットワークを実装するための抽象クラス
    /// </summary>
    public abstract class CStrageAdapter
    {
        /// <summary>
        /// Stays null until a derived adapter assigns it. Nothing here clears it between calls, so
        /// it may still hold a message from an earlier failure.
        /// </summary>
        protected string mvarErrorMessage;

        /// <summary>
        /// Only stored here, for derived adapters to read.
        /// </summary>
        protected ParamsDoc mvarParamsDoc;
        /// <summary>
        /// Both maps use the default comparer, so their string keys are matched case-sensitively.
        /// </summary>
        protected Dictionary<string, PathEntry> mvarDataBaseFiles;
        protected Dictionary<string, PathEntry> mvarVirtualDirectories;

        /// <summary>
        /// SQLite３、AccessDBなどのデータベースを作る
        /// </summary>
        /// <param name="xPath"></param>
        /// <param name="fileName"></param>
        /// <param name="DBEngine">SQLite
        /// AccessDB</param>
        public abstract bool CreateDBFile(string nameSpace, string fileName, string DBType);

        /// <summary>
        /// データベースやCSVファイルからDataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public abstract DatatableUG GetTable(string nameSpace, string TableName, string WhereString="",string SortString="");

        /// <summary>
        /// テーブルをマージさせる、上書き型
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <param name="WhereString">Whereクエリ</param>
        /// <param name="SortString">SORTクエリ</param>
        /// <returns></returns>
        public abstract void MargeTable(string nameSpace, string TableName, ref DataTable table, string WhereString = "",string SortString="");

        /// <summary>
        /// SQL文はデータの更新  追加  削除などを実行する
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="oParams">置換えパラメータ</param>
        public abstract bool ExecuteSQL(string nameSpace, string sql, params object [] oParams);

        /// <summary>
        /// SQL文はデータの更新  追加  削除などを実行する処理をキューに登録して戻す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="sql">実行するSQL文</param>
        /// <param name="oParams">置換えパラメータ</param>
        public abstract bool ExecuteQueue(string nameSpace, string sql, params object[] oParams);

        /// <summary>
        /// データベースやCSVファイルからSQL文でDataTableを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="TableName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public abstract DataTable GetSQLTable(string nameSpace, string TableName, string sql);

        /// <summary>
        /// パラメータを更新する
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public abstract bool SetParamData(string nameSpace, string TableName, string ColumnName, string where, string value);


        /// <summary>
        /// サーバに接続してファイルをアップロードする
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="directoryPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public abstract bool UploadFile(string originalPath, string nameSpace, string directoryPath, string fileName);

        /// <summary>
        /// ファイルを指定パスにダウンロードしてアプリケーション内で使うための暫定名を戻す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public abstract string DownLoad(string nameSpace, string fileName, string destPath = "");

        /// <summary>
        /// ファイルを指定パスにダウンロードしてアプリケーション内で使うためのローカルの暫定名を戻す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public abstract string GetTemporaryFileName(string nameSpace, string fileName);

        /// <summary>
        /// バリチュアルパスディレクトリからテキストを返す
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="filename"></param>
        /// <param name="codec"></param>
        /// <returns></returns>
        public abstract string LoadTextFile(string nameSpace, string filename, string codec = "utf-8");

        /// <summary>
        /// Xmlで作成していた 各エンジニア毎の仮想ドライブ上にあるパラメータを返す
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public abstract DataTable LoadXmlTable(string nameSpace, string filename);

        /// <summary>
        /// バーチャルパスディレクトリにXmlのパラメータを保存する
        /// </summary>
        /// <param name="directoryName">ディレクトリ名</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns></returns>
        public abstract bool SaveXmlTable(string nameSpace, string directoryPath, string fileName, DataTable table);

        /// <summary>
        /// テーブルリストを取得
        /// </summary>
        /// <returns></returns>
        public abstract List<string> TableList(string nameSpace);

        /// <summary>
        /// ユーザ認証、Xmlドキュメントの「使用者」から始まるタグのユーザー名を認証用のユーザー名に用いる
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public abstract bool Login(string sUser);

        /// <summary>
        /// ディレクトリを作る
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public abstract bool MakeDirectory(string nameSpace, string directoryName);

        /// <summary>
        /// Only derived adapters can call this. It sets up the shared state before their own
        /// constructor bodies run.
        /// </summary>
        public CStrageAdapter(ParamsDoc paramsDoc)
        {
            // Stored without a null check, so a null document reaches derived adapters as it is.
            mvarParamsDoc = paramsDoc;
            // Both maps start empty rather than null, so the properties below are never null
            // unless a derived class reassigns the fields.
            mvarDataBaseFiles = new Dictionary<string, PathEntry>();
            mvarVirtualDirectories = new Dictionary<string, PathEntry>();
        }

        /// <summary>
        /// ネットワークストレージにニアエラーが発生した場合、ネットワーク空間でエラーとして記録される。
        /// 異常時に格納されたメッセージを取得できる
        /// </summary>
        public string ErrorMessage
        {
            // Returns null while no message has been set.
            get { return mvarErrorMessage; }
        }

        /// <summary>
        /// 対応しているデータベースファイルの戸籍を
        /// </summary>
        public Dictionary<string, PathEntry> DataBaseFiles
        {
            // Returns the field itself, not a copy. Entries a caller adds or removes are seen by
            // this adapter and its subclasses.
            get { return mvarDataBaseFiles; }
        }

        /// <summary>
        /// 対応しているバリチュアルディレクトリの戸籍
        /// </summary>
        public Dictionary<string, PathEntry> VirtualDirectories
        {
            // Returns the same live instance as the field, so changes made through it affect every
            // user of this adapter.
            get { return mvarVirtualDirectories; }
        }
    }
}
