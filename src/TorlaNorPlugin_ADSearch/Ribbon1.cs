/*
 * Defines an Outlook ribbon whose single button opens the LDAP configuration form as a modal
 * dialog. The ribbon is built from the factory in Globals, so Globals.Factory must be assigned
 * before construction.
 */
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Folders = Microsoft.Office.Interop.Outlook.Folders;

namespace TorroVio
{
    public partial class Ribbon1 : RibbonBase
    {
        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {

        }

        private void button1_Click(object sender, RibbonControlEventArgs e)
        {
            DialogResult dr;

            ConnfigureLDAPForm f = new ConnfigureLDAPForm();
            dr = f.ShowDialog();
            // The form is disposed only when the dialog returns Cancel.
            if (dr == DialogResult.Cancel)
                f.Dispose();

        }

    }
}
