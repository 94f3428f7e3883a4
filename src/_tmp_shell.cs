// 一時宣言（shell 担当が本物を書いたら該当行を消す）
namespace SiteSurveyReportMaker { public class SideToolFolderTools {} }
