namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    /// <summary>签到打卡状态 of a student; the lists offer every value.</summary>
    public enum SignStatue
    {
        未签到,
        已签到,
        迟到,
        早退,
        请假
    }
}
