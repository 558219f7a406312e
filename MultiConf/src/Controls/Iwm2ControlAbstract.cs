/*
 * Base for user controls that show and edit register values as a tree of nested controls. Prepare
 * stores the definitions, type, template, registers and options and passes them to each direct
 * child of this type, which repeats this for its own children. RenderValue and SaveValue walk the
 * same tree, calling the hooks ControlRenderValue and ControlSaveValue, which a subclass must
 * override, and raise AfterValueChange at the end. Prepare must run first, since both throw
 * otherwise outside design mode.
 */
using VeldaNix.LibCs;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MultiConf.Controls
{
    public partial class Iwm2ControlAbstract : UserControl
    {
        public Iwm2ControlAbstract()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only at the end of Prepare; RenderValue and SaveValue check it.
        /// </summary>
        public bool Prepared { get; private set; }

        public bool Writable { get; private set; }

        protected RfidScannerConfig.Iwm2Defines defines;
        protected Classes.Registers registers;
        protected Dictionary<string, string> options;
        protected byte template;
        protected string type;

        public void Prepare(RfidScannerConfig.Iwm2Defines defines, byte template, Classes.Registers registers, Dictionary<string, string> options)
        {
            // This overload passes null for the type.
            Prepare(defines, null, template, registers, options);
        }

        public void Prepare(RfidScannerConfig.Iwm2Defines defines, string type, byte template, Classes.Registers registers, Dictionary<string, string> options)
        {
            Logger.Debug("Prepare {0}", Name);
            this.defines = defines;
            this.type = type;
            this.template = template;
            this.registers = registers;
            this.options = options;

            Writable = registers.Writable;
            // A read-only register set disables the whole control, its children included.
            Enabled = registers.Writable;

            if (HasChildren)
            {
                // Only direct children of this type are prepared; one placed inside a plain
                // container such as a Panel is not reached.
                foreach(Control child in Controls)
                {
                    if (child is Iwm2ControlAbstract)
                    {
                        Logger.Debug("Preparing child {0}", child.Name);
                        ((Iwm2ControlAbstract)child).Prepare(defines, type, template, registers, options);
                    }
                }
            }

            Prepared = true;
        }

        protected string GetOption(string option)
        {
            if (options != null && options.ContainsKey(option))
            {
                // An absent key or a null option table gives an empty string rather than null.
                return options[option];
            }

            return "";
        }

        virtual protected void ControlRenderValue()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            // Reached only when a subclass does not override this hook.
            throw new Exception("Iwm2ControlAbstract.ControlRenderValue must be overriden in "+Name);
        }

        public void RenderValue()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            if (!Prepared)
            {
                throw new Exception("Iwm2ControlAbstract.registers not prepared in " + Name);
            }

            Logger.Debug("RenderValue {0}", Name);

            // Stays true until the children and AfterValueChange are done, so a SaveValue call on
            // this control meanwhile returns without writing.
            Rendering = true;
            // The control renders before its children; SaveValue goes the other way, children
            // first.
            ControlRenderValue();

            if (HasChildren)
            {
                foreach (Control child in Controls)
                {
                    if (child is Iwm2ControlAbstract)
                    {
                        Logger.Debug("Rendering child {0}", child.Name);
                        ((Iwm2ControlAbstract)child).RenderValue();
                    }
                }
            }

            if (AfterValueChange != null)
            {
                // Handlers receive null for both sender and arguments.
                AfterValueChange.Invoke(null, null);
            }

            Rendering = false;
        }

        virtual protected void ControlSaveValue()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            throw new Exception("Iwm2ControlAbstract.ControlSaveValue must be overriden in " + Name);
        }

        private bool Rendering = false;
        /// <summary>
        /// A public delegate field, so assigning it replaces any handler set before.
        /// </summary>
        public EventHandler AfterValueChange;

        public void SaveValue()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            if (!Prepared)
            {
                throw new Exception("Iwm2ControlAbstract.registers not prepared in " + Name);
            }

            // Read-only controls return quietly instead of throwing.
            if (!Writable)
            {
                return;
            }

            if (Rendering)
            {
                return; // While rendering, do not save
            }

            Logger.Debug("SaveValue {0}", Name);

            if (HasChildren)
            {
                foreach (Control child in Controls)
                {
                    if (child is Iwm2ControlAbstract)
                    {
                        Logger.Debug("Saving child {0}", child.Name);
                        ((Iwm2ControlAbstract)child).SaveValue();
                    }
                }
            }

            ControlSaveValue();
            if (AfterValueChange != null)
            {
                AfterValueChange.Invoke(null, null);
            }
        }
    }
}
