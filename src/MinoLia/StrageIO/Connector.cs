/*
 * Wraps one storage adapter chosen during construction and forwards every table, SQL, file,
 * directory and login call to it. If the program is network-deployed, or a CSConfig.xml sits
 * beside the entry assembly, the constructor reads that file and uses a NetAdapter in
 * server-access mode. Otherwise the user picks an XML config in a file dialog that opens on the
 * path remembered in the registry, and that document supplies both the mode and the adapter. The
 * success flag reports whether an adapter was set. The forwarding members all need that adapter,
 * so use them only after a successful construction.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using MinoLia.Foundation;
using MinoLia.NetworkIO;
using NetAdapter = MinoLia.NetworkIO.NetAdapter;
using System.Windows.Forms;
using FenvaRa;
using System.Reflection;
using System.Drawing.Imaging;

namespace MinoLia.StrageIO
{
	public class StorageConnector :MinoLia.Foundation.StorageConnector
	{
		public bool IsClickOnce
		{
			get
			{
				// The deployment check runs once per process, because the result is cached in a
				// static nullable that every instance shares.
				if (isClickonce == null)
					isClickonce = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed;
				return (bool)isClickonce;
			}
		}
		public StorageConnector(string param = "")
		{
			mvarSuccess = false;
			// The config file is resolved against the folder of the entry assembly, not the
			// current working directory.
			string l_Base = new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName;

			if (IsClickOnce)
			{
				string l_ParentPath = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory;
				Mode = ConnectorMode.ServerAccess;
				paramsDoc = new ParamsDoc(Path.Combine(l_Base, "CSConfig.xml"));
				mvarStream = new NetAdapter(paramsDoc);
				mvarSuccess = true;
			}
			else
			{
				// A local CSConfig.xml always means server access, whatever mode the file itself
				// declares; only a file picked by the user is asked for its mode.
				if (File.Exists(Path.Combine(l_Base, "CSConfig.xml")))
				{
					Mode = ConnectorMode.ServerAccess;
					paramsDoc = new ParamsDoc(Path.Combine(l_Base, "CSConfig.xml"));
					mvarStream = new NetAdapter(paramsDoc);
					mvarSuccess = true;

				}
				else
				{

					// The remembered path comes from the last successful pick; when it is empty,
					// the dialog opens with no initial folder or file name.
					var l_Config = ADSystem.RegRead("FS", "Config", "FileName", "");
					mvarSuccess = false;
					System.IO.FileInfo l_F = null;
					if (l_Config.Length > 0)
					{
						l_F = StorageConnector.SelectFile(Path.GetDirectoryName(l_Config), Path.GetFileName(l_Config), "コンフィグファイル|*.xml");
					}
					else
					{
						l_F = StorageConnector.SelectFile("", "", "コンフィグファイル|*.xml");
					}
					if (l_F != null)
					{
						// Any failure while reading the document or creating the adapter is
						// swallowed, leaving success false and the registry unchanged.
						try
						{
							paramsDoc = new ParamsDoc(l_F.FullName);
							Mode = paramsDoc.Mode;
							mvarStream = paramsDoc.CreateAdapter();
							mvarSuccess = true;
							// The path is saved only after the adapter exists, so the next start
							// proposes a file that loaded correctly.
							ADSystem.RegSave("FS", "Config", "FileName", l_F.FullName);
						}
						catch { }
					}
				}
			}
		}

		ParamsDoc paramsDoc;
		public bool Login(string username)
		{
			return mvarStream.Login(username);
		}
		/// <summary>
		/// CSパス検索
		/// </summary>
		/// <param name="StartPath">初期表示パス</param>
		/// <param name="fileName">初期表示ファイル名</param>
		/// <param name="filter">フィルター</param>
		public static FileInfo SelectFile(string StartPath = "", string fileName = "", string filter = "")
		{
			// The dialog is modal and is disposed on return; the method returns null on Cancel. An
			// empty StartPath or filter keeps the dialog's own default.
			using (OpenFileDialog l_Dialog = new OpenFileDialog())
			{
				if (StartPath.Length != 0)
				{
					l_Dialog.InitialDirectory = StartPath;
				}
				if (filter.Length > 0)
				{
					l_Dialog.Filter = filter;
				}
				l_Dialog.FileName = fileName;
				if (l_Dialog.ShowDialog() == DialogResult.OK)
				{
					return new FileInfo(l_Dialog.FileName);
				}
			}
			return null;
		}


		string mvarDeployPath = "";

		private MinoLia.Foundation.CStrageAdapter mvarStream;
		public string DeployPath { get { return mvarDeployPath; } }

		public DataTable GetTable(string nameSpace, string tableName, string where = "", string sort = "")
		{
			return mvarStream.GetTable(nameSpace, tableName, where, sort);
		}
		public bool ExecuteSQL(string nameSpace, string sql)
		{
			// An empty statement returns false without reaching the adapter.
			if (sql.Length > 0)
			{
				return mvarStream.ExecuteSQL(nameSpace, sql);
			}
			else
			{
				return false;
			}
		}
		public DataTable GetSQLTable(string nameSpace, string TableName, string sql)
		{
			return mvarStream.GetSQLTable(nameSpace, TableName, sql);
		}
		public bool SetParamData(string nameSpace, string tableName, string ColumnName, string where, string value)
		{
			return mvarStream.SetParamData(nameSpace, tableName, ColumnName, where, value);
		}
		public bool MakeDirectory(string nameSpace, string directoryPath)
		{
			return mvarStream.MakeDirectory(nameSpace, directoryPath);

		}
		public bool UploadFile(string originalPath, string nameSpace, string directoryPath, string fileName)
		{
			return mvarStream.UploadFile(originalPath, nameSpace, directoryPath, fileName);
		}

		/// <summary>
		/// ファイルを文字列で読み込み
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>文字列</returns>
		public string LoadTextFile(string nameSpace, string filePath, string codec = "utf-8")
		{
			// A null or empty codec falls back to utf-8, the same value as the default parameter.
			return mvarStream.LoadTextFile(nameSpace, filePath, string.IsNullOrEmpty(codec) ? "utf-8" : codec);
		}
		/// <summary>
		/// テンポラリフォルダのファイルパスを返す
		/// </summary>
		/// <param name="fileName">テンポラリファイル名</param>
		/// <returns>文字列</returns>
		public string GetTemporaryFileName(string nameSpace, string fileName)
		{
			return mvarStream.GetTemporaryFileName(nameSpace, fileName);
		}

		public Dictionary<string, PathEntry> DataBaseFiles
		{
			get
			{
				return mvarStream.DataBaseFiles;
			}
		}

		public Dictionary<string, PathEntry> VirtualDirectories
		{
			get
			{
				return mvarStream.VirtualDirectories;
			}
		}
		/// <summary>
		/// This is static, so the cached deployment flag is shared by all connectors in the
		/// process.
		/// </summary>
		static bool? isClickonce;

	}
}
