/*
 * A Form whose window class is created with the no-close-button class style, which is added on top
 * of the base CreateParams.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Timers;
using System.Net.NetworkInformation;
using System.Drawing.Drawing2D;
using System.Windows.Interop;


namespace System.Windows.Forms
{
    internal class _closeButtonDisabledForm : Form
    {
        /// <summary>
        /// 禁用窗口的关闭按钮
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                const int CP_NOCLOSE_BUTTON = 0x200;
                CreateParams myCp = base.CreateParams;
                // The OR keeps the base class styles. The flag takes effect when the window handle
                // is created with these parameters.
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }
    }
}
