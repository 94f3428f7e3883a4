/*
 * Dictionary of view pages keyed by name, with a lookup that returns null for a missing key
 * instead of throwing.
 */
using System.Collections.Generic;
using MinoLia.CustomControl.Ribbon;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// ビューページの一覧（"PageFiles"、"PageEdit"）
    /// </summary>
    public class CPages : Dictionary<string, PageBase>
    {
        /// <summary>
        /// キーのページを返す。無ければnull
        /// </summary>
        public PageBase GetPage(string key)
        {
            // For example, GetPage("PageEdit") before that key is stored gives null.
            return TryGetValue(key, out PageBase page) ? page : null;
        }
    }
}
