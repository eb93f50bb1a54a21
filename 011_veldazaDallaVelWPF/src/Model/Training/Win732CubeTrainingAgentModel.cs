/*
 * Holds a single integer id for one agent entry of a training.
 */
namespace veldaza.DallaVel.WPF.Model.Training
{
    public class Win732CubeTrainingAgentModel
    {
        public int Id { get; set; }//对应图片ID
    }
}
