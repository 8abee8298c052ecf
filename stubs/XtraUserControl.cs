// Stand-in for the DevExpress control library: XtraUserControl is a plain UserControl here.
namespace DevExpress.XtraEditors
{
    public class XtraUserControl : System.Windows.Forms.UserControl
    {
    }
}
