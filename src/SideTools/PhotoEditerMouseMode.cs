/*
 * IBtnG pairs a photo-editor mouse mode with a checked flag. The mode values are explicit and not
 * sequential, for example Eraser 0x40 = 64 and BlackBoard 0x80 = 128.
 */
namespace SiteSurveyReportMaker.SideTools
{
    internal interface IBtnG
    {
        PhotoEditerMouseMode Mode{get;set;}

        bool Checked { get; set; }
    }

    public enum PhotoEditerMouseMode
    {
        penWhite = 17,
        penRed = 0xe ,
        penBlue = 11,
        penYellow = 16,
        Select =1,
        TextInput  = 4,
        Eraser = 0x40,
        BlackBoard = 0x80,
        SetLine = 2,
    }
}
