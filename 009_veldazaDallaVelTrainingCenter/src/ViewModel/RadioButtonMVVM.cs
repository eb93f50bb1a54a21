/*
 * Label and selection flag for a single duration choice.
 */
namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class RadioButtonMVVM
    {
        public string Content { get; set; }
        public bool IsSelected { get; set; }
    }
}
