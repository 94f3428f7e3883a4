using System;
using System.Windows.Forms;

namespace MinoLia.ApplicationDesigner
{
	/// <summary>
	/// データベースからの日付データを取り扱うのに特化したデートピッカー
	/// NULL値が格納可能なフィールドに作用する。
	/// </summary>
	public class DbDateTimePicker : DateTimePicker
	{
		/// <summary>
		/// Last value passed to ViewSetting, either a DateTime or DBNull.
		/// </summary>
		object mvarValue; // プロパティ値

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DbDateTimePicker()
		{
			// The check box carries the null state: unchecked means the field is DBNull.
			ShowCheckBox = true;	// チェックボックスを表示する
			KeyDown += KeyDownProc;	// DEL KEY DOWNをイベントでキャッチ
			ValueChanged += ValueChangedProc; // 値の変更通知イベント
		}

		/// <summary>
		/// デリートがあればDBNullに設定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void KeyDownProc(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Delete)
			{
				Value = DBNull.Value;	// キーデータ削除はDBNull代入ルーチンを呼びだす
				e.Handled = true;		// キーハンドルしたことを知らせる
			}
		}

		/// <summary>
		/// 値が変わったら呼ばれる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ValueChangedProc(object sender, EventArgs e)
		{
			ViewSetting(Value);
		}

		/// <summary>
		/// 値がDBNullの時は見た目にDBNullを表現する
		/// </summary>
		/// <param name="value">DBNullあるいはDateTime</param>
		private void ViewSetting(object value)
		{
			mvarValue = value;
			// DBNull unchecks the box and shows "-" in place of a date.
			if (Convert.IsDBNull(mvarValue))
			{
				Checked = false;
				Format = DateTimePickerFormat.Custom;
				CustomFormat = "-";
			}
			else
			{
				base.Value = Convert.ToDateTime(value);
				Checked = true;
				// The yy/MM/dd pattern is shown only once Format is Custom, which the DBNull
				// branch sets.
				CustomFormat = "yy/MM/dd";
			}
		}

		/// <summary>
		/// 値プロパティ
		/// </summary>
		public object Value
		{
			// Hides the base Value with an object-typed property. Callers holding a DateTimePicker
			// reference still get the base DateTime.
			get
			{
				// When unchecked, DBNull is returned whatever date is stored.
				if (Checked) return base.Value;
				return DBNull.Value;
			}
			set
			{
				try
				{
					ViewSetting(value);
				}
				catch
				{
					base.Value = Convert.ToDateTime(value);
					Checked = true;
				}
			}
		}
	}
}
