/*
 * Carries a message type string alongside an untyped detail payload object.
 */
namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class UnitySocketFromTypeModel
    {
        public object Detail
        {
            get;
            set;
        }

        public string MessageType
        {
            get;
            set;
        }
    }
}
