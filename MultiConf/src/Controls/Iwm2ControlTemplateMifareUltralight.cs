using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	public partial class Iwm2ControlTemplateMifareUltraLight : Iwm2ControlTemplateMemory
	{
        /// <summary>
        /// This screen adds no controls of its own; its designer file only applies resources.
        /// </summary>
        public Iwm2ControlTemplateMifareUltraLight()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }
    } /* class Iwm2ControlTemplateMifareUltraLight */
}
