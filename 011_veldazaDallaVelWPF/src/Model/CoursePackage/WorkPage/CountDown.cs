/*
 * Converts a countdown held in seconds into hour, minute and second fields and a "HH:MM:SS"
 * string. The constructor takes minutes and converts them at once. Callers change CountSecond and
 * then call GetTimeContent, which recomputes the fields; setting CountSecond alone updates nothing
 * else.
 */
using System;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class CountDown
    {

        public int Hour { get; set; }

        public int Minute { get; set; }

        public int Second { get; set; }

        public int CountSecond { get; set; }

        public string TimeContent { get; set; }

        /// <summary>
        /// 设置倒计时的时间
        /// </summary>
        /// <param name="minute"></param>
        public CountDown(int minute)
        {
            CountSecond = minute * 60;
            SecontToTime();
        }

        public void SecontToTime()
        {
            // Under an hour, 90 gives 00:01:30. From an hour up to a day, 3725 gives hour 1,
            // minute 2, second 5. Any other count, such as 45, puts everything in Second, giving
            // 00:00:45.
            if (Convert.ToSingle(CountSecond) >= 60 && Convert.ToSingle(CountSecond) < 60 * 60)
            {
                Hour = 0;
                Minute = CountSecond / 60;
                Second = CountSecond - (Minute * 60);
            }
            else if (Convert.ToSingle(CountSecond) >= (60 * 60) && Convert.ToSingle(CountSecond) < 24 * 60 * 60)
            {
                Hour = CountSecond / (60 * 60);
                Minute = (CountSecond - Hour * 60 * 60) / 60;
                Second = CountSecond - Hour * 60 * 60 - Minute * 60;
            }
            else
            {
                Hour = 0;
                Minute = 0;
                Second = CountSecond;
            }

            TimeContent = Hour.ToString("#00")+":"+Minute.ToString("#00")+":"+Second.ToString("#00");
        }

        /// <summary>
        /// 获得时间的值
        /// </summary>
        /// <returns></returns>
        public string GetTimeContent()
        {
            SecontToTime();
            return TimeContent;
        }
    }
}
