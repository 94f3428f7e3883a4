/*
 * Ties a rectangle to a lot ID, so a point can be hit-tested and mapped back to the lot it falls
 * in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SiteSurveyReportMaker.Sima
{
    public class GRectangle
    {
        protected RectangleF _rect;
        protected long _lotID;

        public GRectangle(long LotID, float X, float Y, float Width, float Height)
        {
            _lotID = LotID;
            _rect = new RectangleF(X, Y, Width, Height);
        }

        /// <summary>
        /// X,Y座標がこの矩形内に存在するか判定する
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public long CheckHitLotID(int X, int Y)
        {
            var pos = new Point(X, Y);
            // RectangleF.Contains counts the left and top edges but not the right and bottom ones;
            // a miss returns 0, so 0 stands for no lot.
            if (_rect.Contains(pos)) //指定された点がこの矩形に含まれるか確認します。
            {
                return _lotID;
            }
            else return 0;
        }

    }
}
