/*
 * Wrapper that reads and switches an HTML element's visibility by editing the DISPLAY entry inside
 * its inline style text.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class HtmlElementHelper
    {
        protected HtmlElement _elm;
        public HtmlElementHelper(HtmlElement elm)
        {
            _elm = elm;
        }

        public bool Visible
        {
            get
            {
                // Visibility is read by plain text search, so only the exact spelling and spacing
                // "DISPLAY: none" counts as hidden.
                if (_elm.Style.IndexOf("DISPLAY: none") > -1)
                    return false;
                return true;
            }
            set
            {
                if (_elm == null) return;   // ブラウザの無い環境（Document が null）
                if (value)
                {
                    // An entry that already matches the requested state is left as it is; the
                    // opposite entry is replaced in place.
                    if (_elm.Style.IndexOf("DISPLAY: block") > -1)
                    {

                    }
                    else if (_elm.Style.IndexOf("DISPLAY: none") > -1)
                    {
                        _elm.Style = _elm.Style.Replace("DISPLAY: none", "DISPLAY: block");
                    }
                    else
                    {
                        // With no DISPLAY entry, one is appended and a doubled semicolon is
                        // collapsed: style "COLOR: red;" becomes "COLOR: red;;DISPLAY: block" and
                        // then "COLOR: red;DISPLAY: block".
                        _elm.Style = (_elm.Style + ";DISPLAY: block").Replace(";;", ";");
                    }
                }
                else
                {
                    if (_elm.Style.IndexOf("DISPLAY: none") > -1)
                    {

                    }
                    else if (_elm.Style.IndexOf("DISPLAY: block") > -1)
                    {
                        _elm.Style = _elm.Style.Replace("DISPLAY: block", "DISPLAY: none");
                    }
                    else
                    {
                        _elm.Style = (_elm.Style + ";DISPLAY: none").Replace(";;", ";");
                    }
                }
            }
        }
    }
}
