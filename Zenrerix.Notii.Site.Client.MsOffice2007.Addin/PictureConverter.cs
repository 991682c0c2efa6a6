using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin
{
    /// <summary>
    /// Converts icons to IPictureDisp for the ribbon images.
    /// </summary>
    internal class PictureConverter : AxHost
    {
        /// <summary>
        /// Derives from AxHost only to reach its protected static GetIPictureDispFromPicture, and
        /// the private constructor prevents instances.
        /// </summary>
        private PictureConverter() : base(string.Empty)
        {
        }

        public static stdole.IPictureDisp IconToPictureDisp(Icon oIcon)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(oIcon.ToBitmap());
        }
    }
}
