/*
 * Base for objects that wrap one DataRow, which is kept in mvarRow for derived classes.
 */
using System.Data;

namespace MinoLia.Foundation.TargetSystem
{
    /// <summary>
    /// 対象物の基底クラス（データ行を持つ）
    /// </summary>
    public class CTargetObject
    {
        protected DataRow mvarRow;

        public CTargetObject(DataRow pRow)
        {
            mvarRow = pRow;
        }
    }
}
