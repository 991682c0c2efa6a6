/*
 * Base form for the add-in's dialogs. AddControl sets a control's name, text and bounds, adds it
 * to a parent and returns it typed as passed, so forms build their layout in code without casts.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 대화상자 공통.
    /// </summary>
    public class DlgBase : Form
    {
        protected T AddControl<T>(T oControl, string strName, string strText, int nX, int nY, int nWidth, int nHeight) where T : Control
        {
            return AddControl(oControl, this, strName, strText, nX, nY, nWidth, nHeight);
        }

        protected T AddControl<T>(T oControl, Control oParent, string strName, string strText, int nX, int nY, int nWidth, int nHeight) where T : Control
        {
            oControl.Name = strName;
            oControl.Text = strText;
            oControl.Bounds = new Rectangle(nX, nY, nWidth, nHeight);
            oParent.Controls.Add(oControl);
            return oControl;
        }
    }
}
