namespace MultiConf.Controls
{
    /// <summary>
    /// Base of the template editors that Iwm2ControlTemplateContainer shows below its group and
    /// value lists. It adds nothing to Iwm2ControlAbstract; it stays non-abstract for the designer.
    /// </summary>
    public class Iwm2ControlTemplateAbstract : Iwm2ControlAbstract
    {
    }
}
