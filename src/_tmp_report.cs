// 一時宣言（report 担当が本物を書いたら該当行を消す）
namespace SiteSurveyReportMaker.Windows { public class frmDocumentTemplate : System.Windows.Forms.Form { } }
