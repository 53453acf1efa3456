// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Ribbon, .Outlook): no package of it can be had here.
// Only the members that the add-in and its generated parts call, and what the runtime does when Outlook
// loads the add-in and closes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public class RibbonControlEventArgs : EventArgs
    {
    }

    // Every ribbon and control that the add-in makes, as Outlook shows them.
    public class RibbonFactory
    {
        public List<RibbonBase> Ribbons { get; } = new List<RibbonBase>();

        public List<RibbonControl> Controls { get; } = new List<RibbonControl>();

        public RibbonGroup CreateRibbonGroup()
        {
            return this.Track(new RibbonGroup());
        }

        public RibbonButton CreateRibbonButton()
        {
            return this.Track(new RibbonButton());
        }

        private T Track<T>(T control) where T : RibbonControl
        {
            this.Controls.Add(control);
            return control;
        }
    }

    public abstract class RibbonControl
    {
        public string Name { get; set; }

        public string Label { get; set; }
    }

    public class RibbonGroup : RibbonControl
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        // What Outlook does when the user presses the button.
        public void PerformClick()
        {
            this.Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public class RibbonBase : Component
    {
        public RibbonBase(RibbonFactory factory)
        {
            this.Factory = factory;
        }

        public event RibbonUIEventHandler Load;

        public RibbonFactory Factory { get; private set; }

        public string Name { get; set; }

        public string RibbonType { get; set; }

        internal void OnLoad()
        {
            this.Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase
        {
            return this.factory.Ribbons.OfType<T>().FirstOrDefault();
        }

        // The host has one window, so every window shows the same ribbons.
        protected T GetRibbonContextCollection<T>(object window) where T : RibbonCollectionBase
        {
            return (T)this;
        }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Tools.Ribbon;

    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory()
        {
            return this.ribbonFactory;
        }
    }

    public abstract class OutlookAddInBase
    {
        private readonly Factory factory;

        protected OutlookAddInBase(Factory factory)
        {
            this.factory = factory;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        // What the VSTO runtime does when Outlook loads the add-in.
        public void Load(Microsoft.Office.Interop.Outlook.Application application)
        {
            this.Initialize(application);
            foreach (RibbonBase ribbon in this.CreateRibbonObjects())
            {
                this.factory.GetRibbonFactory().Ribbons.Add(ribbon);
                ribbon.OnLoad();
            }
            this.FinishInitialization();
            this.Startup?.Invoke(this, EventArgs.Empty);
        }

        // What the VSTO runtime does when Outlook closes.
        public void Unload()
        {
            this.Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void Initialize(Microsoft.Office.Interop.Outlook.Application application);

        protected abstract void FinishInitialization();

        protected abstract RibbonBase[] CreateRibbonObjects();
    }

    public class FormRegionCollectionBase
    {
        protected FormRegionCollectionBase(IList formRegions)
        {
        }
    }
}
