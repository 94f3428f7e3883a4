/*
 * Enumerations for the survey report: template kind, instrument used, area classification,
 * boundary marker type and state, geodetic system and accuracy class. Most members carry explicit
 * values counted from zero.
 */
namespace SiteSurveyReportMaker
{
    /// <summary>
    /// No explicit values are given, so System is 0 and Site is 1.
    /// </summary>
    public enum TemlateType
    {
        System,
        Site
    }

    public enum 使用機器
    {
        TS = 0,
        GNSS = 1,
        その他 = 2,
    }

    public enum 地域区分
    {
        市街地地域 = 0,
        村落_農耕地域 = 1,
        山林_原野地域 = 2,
        なし = 3,
    }

    public enum 境界標
    {
        木杭 = 0,
        プラスチック杭 = 1,
        コンクリート杭 = 2,
        金属標 = 3,
        金属鋲 = 4,
        マーキング = 5,
        その他 = 6,
    }

    public enum 境界標状態
    {
        新設 = 0,
        既存 = 1,
        復元 = 2,
        入替え = 3,
    }

    public enum 測地系
    {
        世界測地系 = 0,
        変換パラメーター = 1,
        任意座標 = 2,
    }

    public enum 精度区分
    {
        甲1 = 0,
        甲2 = 1,
        甲3 = 2,
        乙1 = 3,
        乙2 = 4,
        乙3 = 5,
        なし = 6,
    }
}
