namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 学生操作步骤记录
    /// </summary>
    public class RecordStepModel
    {
    }
}
