/*
 * A boundary point element named Point, built from a positional row: [1] ID, [2] name, [3] X, [4]
 * Y. New points take their 境界標 and 境界標の状態 defaults from SysAD.Info. Coordinates are kept as
 * decimal attributes and the name as PointName. Setting 写真方向 also fills 遠景備考 through
 * ConvDirection.
 */
using MinoLia;
using System;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class PointSIMA : PointBase
    {
        public PointSIMA(XmlDocument doc, params string[] param)
            : base("Point", doc)
        {
            if( param.Length > 0 )
            {
                long px;
                // Fields that fail to parse are left unset, so ID, X and Y read as their defaults.
                if (long.TryParse(param[1], out px))
                    SetAttributeHelperNotNotify("ID", px);
                if (param[2].Trim().Length > 0)
                    BaseName = param[2].Trim();
                decimal x;
                if (decimal.TryParse(param[3], out x))
                {
                    SetAttributeHelperNotNotify("X", x);
                }

                decimal y;
                if (decimal.TryParse(param[4], out y))
                {
                    SetAttributeHelperNotNotify("Y", y);
                }

                // A configured default is applied only when it is non-empty.
                if (SysAD.Info.初期杭状態.Length > 0)
                    境界標の状態 = SysAD.Info.初期杭状態;

                if (SysAD.Info.初期杭種類.Length > 0)
                    this.境界標 = SysAD.Info.初期杭種類;
            }
        }
        #region 境界点

        public override object GetKey()
        {
            return ID;
        }
        public string 境界標
        {
            get
            {
                return GetAttributeHelper<string>("境界標");
            }
            set
            {
                SetAttributeHelper("境界標", value);
            }
        }

        public string 境界標の状態
        {
            get
            {
                return GetAttributeHelper<string>("境界標の状態");
            }
            set
            {
                SetAttributeHelper("境界標の状態", value);
            }
        }

        public long ID
        {
            get { return GetAttributeHelper<long>("ID"); }
            // Written through SetAttributeHelperNotNotify, unlike X and Y.
            set { SetAttributeHelperNotNotify("ID", value); }
        }
        public Decimal X
        {
            get { return GetAttributeHelper<Decimal>("X"); }
            set { SetAttributeHelper("X", value); }
        }
        public Decimal Y
        {
            get { return GetAttributeHelper<Decimal>("Y"); }
            set { SetAttributeHelper("Y", value); }
        }

        /// <summary>
        /// Copies the trimmed raw strings straight into attributes without parsing. ar must have at
        /// least five entries.
        /// </summary>
        public void SetSIMAData(string[] ar)
        {
            SetAttribute("ID", ar[1].Trim());
            SetAttribute("PointName", ar[2].Trim());
            SetAttribute("X", ar[3].Trim());
            SetAttribute("Y", ar[4].Trim());
        }

        public override float 写真方向
        {
            get
            {
                return base.写真方向;
            }
            set
            {
                // The angle is stored first. If ConvDirection then throws, the exception is
                // swallowed and 遠景備考 keeps its old text.
                try
                {
                    base.写真方向 = value;
                    遠景備考 = ConvDirection(value);
                }
                catch { }
            }
        }
        #endregion

        public override string BaseName
        {
            get { return GetAttributeHelper<string>("PointName"); }
            set { SetAttributeHelper("PointName", value); }
        }

        /// <summary>
        /// Always reports 境界点 for this point type.
        /// </summary>
        public override string UsedType
        {
            get { return "境界点"; }
        }
    }
}
