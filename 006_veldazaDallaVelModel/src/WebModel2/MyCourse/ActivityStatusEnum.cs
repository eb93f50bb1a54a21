namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 活动状态: 未开始, 已开始, 已结束 (the status filter of an activity page sends the same 0, 1, 2).
    /// </summary>
    public enum ActivityStatusEnum
    {
        NotStart = 0,
        Executing = 1,
        End = 2
    }
}
