namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>
    /// The exercise editor's (012) window base under this part's name: the same caption
    /// properties, a window otherwise.
    /// </summary>
    public class BaseWindow : veldaza.CloudCude.Evaluate.Control.BaseWindow
    {
    }
}
