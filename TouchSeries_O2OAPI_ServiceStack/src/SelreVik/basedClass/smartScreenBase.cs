/*
 * A DevExpress XtraForm base that sets a default size, font scaling, icon, title and
 * centred-on-parent placement when constructed.
 */
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace SelreVik.basedClass
{
    public class smartScreenBase : XtraForm
    {
        private IContainer components = null;

        public smartScreenBase()
        {
            InitializeComponent();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while properties are set so scaling applies once; the icon comes
        /// from the form's embedded resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(smartScreenBase));
            SuspendLayout();
            // 
            // smartScreenBase
            // 
            AutoScaleDimensions = new SizeF(7F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(922, 699);
            Icon = resources.GetObject("$this.Icon") as Icon;
            Margin = new Padding(3, 4, 3, 4);
            Name = "smartScreenBase";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Smart .Net Level 0 Screen Base Class";
            ResumeLayout(false);
        }
    }
}
