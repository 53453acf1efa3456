/*
 * Exposes the add-in's ribbons through the RibbonCollectionBase lookups. Ribbon1 returns that
 * ribbon's instance. The two indexers return a collection scoped to one Outlook inspector or
 * explorer window, so ribbon controls can be reached for that specific window.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Office.Tools.Ribbon;
using O = Microsoft.Office.Interop.Outlook;

namespace TorroVio
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        
        internal Ribbon1 Ribbon1
        {
            get
            {
                return this.GetRibbon<Ribbon1>();
            }
        }
        
        /// <summary>
        /// An inspector shows a single item and an explorer shows a folder view; each window has
        /// its own ribbon instances.
        /// </summary>
        internal ThisRibbonCollection this[global::Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get
            {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector);
            }
        }
        
        internal ThisRibbonCollection this[global::Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get
            {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer);
            }
        }
    }
}
