/*
 * Reads the metadata property items of a JPEG, either from a file path or from an already loaded
 * Bitmap, into a dictionary of raw value bytes keyed by property Id, and derives a few values from
 * it. The path constructor opens the file twice: once as a Bitmap to enumerate PropertyItems and
 * once as a raw stream to sniff the TIFF byte order. The sniffed flag must be set before the
 * values are copied, because GetValue consults it. The date and direction properties decode
 * dictionary entries on every get and fall back to null, -1 or an empty string when an entry is
 * missing or unusable. ShowInfo reopens the file on its own, normalises and formats every item
 * through GetData, GetString, GetByteString or GetDateTime, and shows the joined text in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SiteSurveyReportMaker.TargetObject
{
	public class JpegExif
	{
		/// <summary>
		/// Set only by the path constructor; the Bitmap constructor leaves it null, and
		/// File.Exists(null) is false, so ShowInfo shows nothing for those instances.
		/// </summary>
		protected String _fullPath;
		/// <summary>
		/// Value bytes per property Id, filled once at construction and read by the getters;
		/// because Add is used, an Id reported twice would throw during loading.
		/// </summary>
		protected Dictionary<int, byte[]> Data;

		public JpegExif(String FullPath)
		{
			_fullPath = FullPath;
			Data = new Dictionary<int, byte[]>();
			LoadData();
		}
		public JpegExif(Bitmap bmp)
		{
			Data = new Dictionary<int, byte[]>();
			LoadData(bmp);
		}
		protected void LoadData()
		{
			// A missing file leaves Data empty, so every getter takes its fallback value.
			if (File.Exists(_fullPath))
			{
				var img = new Bitmap(_fullPath); // Mono（libgdiplus）はストリームから開くと Exif を読まない
				using (var fs = File.OpenRead(_fullPath))
				{
					// Only the first 64 KiB are scanned; if the marker lies further in, i stays -1
					// and the flag stays false.
					var head = new byte[65536];
					int n = fs.Read(head, 0, head.Length);
					// ASCII decoding yields one char per byte, so the char index of the marker is
					// also its byte offset in head.
					int i = Encoding.ASCII.GetString(head, 0, n).IndexOf("Exif\0\0");
					// Raised only on Mono, and only when the byte right after the six-byte marker
					// (the first byte of the TIFF header) is 'M'; the i + 6 < n test keeps that
					// read inside the bytes actually read.
					_bigEndian = Type.GetType("Mono.Runtime") != null && i >= 0 && i + 6 < n && head[i + 6] == 'M';
				}

				// Exif情報の取得
				foreach (var item in img.PropertyItems)
				{
					Data.Add(item.Id, GetValue(item));
				}
				img.Dispose();
			}
		}

		// Mono（libgdiplus）は値をファイルのバイト順のまま渡す（GDI+ はリトルエンディアン）。TIFF ヘッダーが "MM" ならリトルエンディアンに直す
		protected bool _bigEndian;
		/// <summary>
		/// Returns a copy of the item's value in which each element is byte-reversed when
		/// _bigEndian is set. The element width comes from the property type: 2 bytes for type 3, 4
		/// bytes for types 4, 5, 9 and 10 (so the two halves of a rational are reversed
		/// separately), and otherwise 1 byte, which reversing leaves unchanged. For example, a type
		/// 3 value stored as 00 05 becomes 05 00, which BitConverter.ToUInt16 reads as 5 on a
		/// little-endian machine.
		/// </summary>
		protected byte[] GetValue(PropertyItem item)
		{
			int size = item.Type == 3 ? 2 : item.Type == 4 || item.Type == 5 || item.Type == 9 || item.Type == 10 ? 4 : 1;
			// Cloning keeps the in-place reversal below from altering item.Value itself.
			var value = (byte[])item.Value.Clone();
			if (_bigEndian) for (int i = 0; i + size <= value.Length; i += size) Array.Reverse(value, i, size);
			return value;
		}

		/// <summary>
		/// Stores the values as the Bitmap reports them; no byte-order sniffing happens here, so
		/// GetValue is not applied.
		/// </summary>
		protected void LoadData(Bitmap bmp)
		{
			foreach (var item in bmp.PropertyItems)
			{
				Data.Add(item.Id, item.Value);
			}

		}
		/// <summary>
		/// Decodes entry 0x9003 as ASCII and strips NUL padding. It accepts only the exact pattern
		/// yyyy:MM:dd HH:mm:ss, trying the current culture (null provider) first and then ja-JP,
		/// and marks the result as local time. Any other text, or a missing entry, yields null.
		/// </summary>
		public DateTime? 撮影日時
		{
			get
			{

				if (Data.ContainsKey(0x9003))
				{
					var str = Encoding.ASCII.GetString(Data[0x9003]);
					str = str.Trim('\0');
					DateTime tDate;
					var cu = new System.Globalization.CultureInfo("ja-JP");

					if (DateTime.TryParseExact(str, "yyyy:MM:dd HH:mm:ss", null, System.Globalization.DateTimeStyles.AssumeLocal, out tDate))
					{
						return tDate;
					}
					else if (DateTime.TryParseExact(str, "yyyy:MM:dd HH:mm:ss", cu, System.Globalization.DateTimeStyles.AssumeLocal, out tDate))
					{
						return tDate;
					}
				}
				return null;

			}

		}
		/// <summary>
		/// Reads entry 0x11 as an unsigned numerator in bytes 0-3 and a denominator in bytes 4-7
		/// and returns their quotient, so 9050 and 100 give 90.5. A missing entry or a zero
		/// denominator returns -1, which no real quotient of two unsigned parts can equal.
		/// </summary>
		public float 撮影方向
		{
			get
			{

				if (Data.ContainsKey(0x11) && BitConverter.ToUInt32(Data[0x11], 4) != 0)
				{
					return (float)BitConverter.ToUInt32(Data[0x11], 0) / BitConverter.ToUInt32(Data[0x11], 4);
				}
				else
				{
					return -1;
				}

			}
		}
		/// <summary>
		/// Turns the same numerator/denominator pair into one of eight "from → to" viewing labels
		/// by dividing the angle by 45 and rounding half away from zero. For example, 200/1 gives
		/// 4.44, which rounds to 4 and selects the north-to-south label; 350/1 gives 7.78, which
		/// rounds to 8 and shares the label of 0.
		/// </summary>
		public String 撮影方位
		{
			get
			{

				if (Data.ContainsKey(0x11))
				{
					double numerator = BitConverter.ToUInt32(Data[0x11], 0);
					double denominator = BitConverter.ToUInt32(Data[0x11], 4);
					if (denominator != 0)
					{

						// Angles of 382.5 or more round to 9 or higher, match no case and fall
						// through to the empty string, as does a zero denominator.
						var octant = Math.Round(numerator / denominator / 45, MidpointRounding.AwayFromZero);

						switch (octant)
						{
							case double d when d.Equals(0):
								return " 南 → 北 ";
							case double d when d.Equals(1):
								return "南西→北東";
							case double d when d.Equals(2):
								return " 西 → 東 ";
							case double d when d.Equals(3):
								return "北西→南東";
							case double d when d.Equals(4):
								return " 北 → 南 ";
							case double d when d.Equals(5):
								return "北東→南西";
							case double d when d.Equals(6):
								return " 東 → 西 ";
							case double d when d.Equals(7):
								return "南東→北西";
							case double d when d.Equals(8):
								return " 南 → 北 ";
						}
					}
					return "";
				}
				else return "";

			}
		}
		/// <summary>
		/// Builds a text report of every property item in the file and shows it with
		/// MinoLia.MsgBox.Show; it reads the file afresh rather than using Data, so it also lists
		/// items the getters never look at.
		/// </summary>
		public void ShowInfo()
		{
			if (File.Exists(_fullPath))
			{
				var img = new Bitmap(_fullPath);

				var tmpKB = new System.Text.StringBuilder();

				//プロパティの数を反復する
				foreach (var item in img.PropertyItems)
				{
					// The normalised bytes are written back into item.Value because every
					// formatter below reads item.Value directly.
					item.Value = GetValue(item);
					// The switch only chooses a label and a formatter; cases that pass
					// item.Id.ToString() print exactly as the default branch does, with the id in
					// decimal.
					switch (item.Id)
					{
						case 0x0:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x1:
							{
								tmpKB.AppendLine(GetData("撮影場所　南北", item));
								break;
							}

						case 0x2:
							{
								tmpKB.AppendLine(GetData("緯度（度、分、秒）", item));
								break;
							}

						case 0x3:
							{
								tmpKB.AppendLine(GetData("撮影場所　東西", item));
								break;
							}

						case 0x4:
							{
								tmpKB.AppendLine(GetData("経度（度、分、秒）", item));
								break;
							}

						case 0x5:
							{
								tmpKB.AppendLine(GetData("高度の基準", item));
								break;
							}

						case 0x6:
							{
								tmpKB.AppendLine(GetData("高度（m）", item));
								break;
							}

						case 0x7:
							{
								tmpKB.AppendLine(GetData("GPSの時間（原子時計）", item));
								break;
							}

						case 0x9:
							{
								tmpKB.AppendLine(GetData("GPS受信機の状態", item));
								break;
							}

						case 0x11:
							{
								tmpKB.AppendLine(GetData("撮影方向：", item));
								break;
							}

						case 0x12:
							{
								tmpKB.AppendLine(GetData("測位に用いた地図データ", item));
								break;
							}

						case 0x1B:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x1D:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x10E:
							{
								tmpKB.AppendLine(GetString("画像タイトル：", item));
								break;
							}

						case 0x10F:
							{
								tmpKB.AppendLine(GetString("機器メーカー：", item));
								break;
							}

						case 0x110:
							{
								tmpKB.AppendLine(GetString("機器モデル　：", item));
								break;
							}

						case 0x112:
							{
								tmpKB.AppendLine(GetData("画素の並び：", item));
								break;
							}

						case 0x11A:
							{
								tmpKB.AppendLine(GetData("画像の幅方向の解像度（ピクセル）", item));
								break;
							}

						case 0x11B:
							{
								tmpKB.AppendLine(GetData("画像の高さ方向の解像度（ピクセル）", item));
								break;
							}

						case 0x128:
							{
								tmpKB.AppendLine(GetData("画像の解像度の単位", item));
								break;
							}

						case 0x131:
							{
								tmpKB.AppendLine(GetString("試使用ソフトウェア：", item));
								break;
							}

						case 0x132:
							{
								tmpKB.AppendLine(GetDateTime("ファイル変更日時", item));
								break;
							}

						case 0x201:
							{
								tmpKB.AppendLine(GetString("JPEGサムネイルのSOIへのオフセット：", item));
								break;
							}

						case 0x202:
							{
								tmpKB.AppendLine(GetString("JPEGサムネイルデータのサイズ（バイト）：", item));
								break;
							}

						case 0x213:
							{
								tmpKB.AppendLine(GetString("画素の位置構成：", item));
								break;
							}

						case 0x501B:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5023:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5029:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x502D:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x502E:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5030:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5041:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5042:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5091:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x5090:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x8298:
							{
								tmpKB.AppendLine(GetData("撮影著作権者/編集著作権者", item));
								break;
							}

						case 0x829A:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x829D:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x8822:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x8825:
							{
								// Only a fixed note that this item is present is printed, not its
								// value.
								tmpKB.AppendLine("GPS情報アリ");
								break;
							}

						case 0x8827:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9000:
							{
								tmpKB.AppendLine(GetByteString("Exifバージョン", item));
								break;
							}

						case 0x9003:
							{
								tmpKB.AppendLine(GetDateTime("撮影日：", item));
								break;
							}

						case 0x9004:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9010:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9011:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9012:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9101:
							{
								tmpKB.AppendLine(GetData("コンポーネントの意味", item));
								break;
							}

						case 0x9102:
							{
								tmpKB.AppendLine(GetData("画像圧縮モード（ビット／ピクセル）", item));
								break;
							}

						case 0x9201:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9202:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9203:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9204:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9205:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9207:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9208:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9209:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x920A:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x927C:
							{
								tmpKB.AppendLine("メーカー固有情報：????");
								break;
							}

						case 0x9286:
							{
								tmpKB.AppendLine(GetByteString("コメント", item));
								break;
							}

						case 0x9290:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9291:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0x9292:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA000:
							{
								tmpKB.AppendLine(GetData("対応FlashPixのバージョン", item));
								break;
							}

						case 0xA001:
							{
								tmpKB.AppendLine(GetData("色空間情報", item));
								break;
							}

						case 0xA002:
							{
								tmpKB.AppendLine(GetData("有効な画像の幅（ピクセル）", item));
								break;
							}

						case 0xA003:
							{
								tmpKB.AppendLine(GetData("有効な画像の高さ（ピクセル）", item));
								break;
							}

						case 0xA401:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA402:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA403:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA404:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA406:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA40A:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xA40C:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						case 0xC4A5:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}

						default:
							{
								tmpKB.AppendLine(GetData(item.Id.ToString(), item));
								break;
							}
					}
				}
				MinoLia.MsgBox.Show(tmpKB.ToString(), "");
			}
		}
		/// <summary>
		/// Decodes the whole value as ASCII and trims whitespace, but not NUL characters, then
		/// reports item.Len next to the quoted text.
		/// </summary>
		protected String GetByteString(String title, PropertyItem item)
		{
			var tmpTxt = Encoding.ASCII.GetString(item.Value).Trim();
			return string.Format("{0}: Len={1} => '{2}'", title, item.Len, tmpTxt);
		}

		/// <summary>
		/// Formats item.Value by property type, with each loop bounded by item.Len. Types 1 and 7
		/// print hex bytes, 3 and 4 unsigned integers, 5 unsigned numerator/denominator pairs, 9
		/// signed integers and 10 signed pairs, and type 2 is decoded as ASCII. Any other type
		/// returns an empty string, so the caller appends a blank line.
		/// </summary>
		protected String GetData(String title, PropertyItem item)
		{

			switch (item.Type)
			{
				case 1:  //BYTE
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i++)
						{
							tmpSB.AppendFormat("{0} ", item.Value[i].ToString("X2"));
							// The check runs after the append, so twelve bytes (indices 0 to 11)
							// are shown before the ellipsis; the other capped types likewise stop
							// after twelve elements.
							if (i > 10)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} =>{2}", title, item.Len, tmpSB.ToString());
					}

				case 2:   //ASCII
					{
						var tmptxt = Encoding.ASCII.GetString(item.Value).Trim('\0');
						return title + ":" + tmptxt;
					}

				case 3:  //SHORT
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i += 2)
						{
							tmpSB.AppendFormat("{0} ", BitConverter.ToUInt16(item.Value, i));
							if (i > 20)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				case 4:   //LONG
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i += 4)
						{
							tmpSB.AppendFormat("{0} ", BitConverter.ToUInt32(item.Value, i));
							if (i > 40)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				case 5:   //RATIONAL
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i += 8)
						{
							tmpSB.AppendFormat("{0}/{1} ", BitConverter.ToUInt32(item.Value, i), BitConverter.ToUInt32(item.Value, i + 4));
							if (i > 80)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				case 7:  //UKNOWN
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i += 1)
						{
							tmpSB.AppendFormat("{0} ", item.Value[i].ToString("X2"));
							if (i > 10)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				case 9:  //SLONG
					{
						var tmpSB = new System.Text.StringBuilder();
						for (int i = 0; i < item.Len; i += 4)
						{
							tmpSB.AppendFormat("{0} ", BitConverter.ToInt32(item.Value, i));
							if (i > 40)
							{
								{
									tmpSB.AppendFormat(" ....");
									break;
								}
							}
						}
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				case 10:   //SRATIONAL
					{
						var tmpSB = new System.Text.StringBuilder();
						// This loop has no cap, so every pair is printed.
						for (int i = 0; i < item.Len; i += 8)

							tmpSB.AppendFormat("{0}/{1} ", BitConverter.ToInt32(item.Value, i), BitConverter.ToInt32(item.Value, i + 4));
						return string.Format("{0}: Len={1} => {2}", title, item.Len, tmpSB.ToString());
					}

				default:
					{
						return "";
					}
			}
		}
		/// <summary>
		/// Joins title and text with nothing between them, so the titles passed in carry their own
		/// separator; only NUL padding is trimmed.
		/// </summary>
		protected String GetString(String title, PropertyItem item)
		{
			var tmptxt = Encoding.ASCII.GetString(item.Value).Trim('\0');
			return title + tmptxt;
		}

		/// <summary>
		/// Uses the same two-attempt exact parse as 撮影日時 and reformats the result with slashes
		/// between the date parts; text that fails both attempts is shown as a question-mark
		/// placeholder after the title.
		/// </summary>
		protected String GetDateTime(String title, PropertyItem item)
		{
			var str = Encoding.ASCII.GetString(item.Value);
			str = str.Trim('\0');
			DateTime tDate;
			var cu = new System.Globalization.CultureInfo("ja-JP");

			if (DateTime.TryParseExact(str, "yyyy:MM:dd HH:mm:ss", null, System.Globalization.DateTimeStyles.AssumeLocal, out tDate))
			{
				return title + $"{tDate:yyyy/MM/dd HH:mm:ss}";
			}
			else if (DateTime.TryParseExact(str, "yyyy:MM:dd HH:mm:ss", cu, System.Globalization.DateTimeStyles.AssumeLocal, out tDate))
			{
				return title + $"{tDate:yyyy/MM/dd HH:mm:ss}";
			}
			else
			{
				return title + "????/??/??";
			}
		}
	}
}
