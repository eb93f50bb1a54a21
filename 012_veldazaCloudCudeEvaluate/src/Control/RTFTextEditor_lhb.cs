namespace veldaza.CloudCude.Evaluate.Control
{
    /// <summary>
    /// The second rich-text editor whose key presses WindowMain lets through (it tells the
    /// editors by class name).
    /// </summary>
    public class RTFTextEditor_lhb : veldaza.DallaVel.WPF.Control.RTFTextEditor
    {
    }
}
