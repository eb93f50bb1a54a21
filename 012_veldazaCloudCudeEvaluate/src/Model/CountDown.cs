/*
 * Converts a countdown length given in minutes into seconds, splits it into hours, minutes and
 * seconds, and builds a zero-padded "HH:MM:SS" string; GetTimeContent recomputes that string from
 * the current CountSecond, so callers that change CountSecond get fresh text by reading it through
 * that method.
 */
using System;

namespace veldaza.CloudCude.Evaluate.Model
{
    public class CountDown
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
        /// <summary>
        /// 倒计时
        /// </summary>
        public int CountSecond { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public string TimeContent { get; set; }
        public CountDown(int minute)
        {
            this.CountSecond = minute * 60;
            SecontToTime();
        }

        public void SecontToTime()
        {
            // Values under a minute, negative values and values of a day or more all take the last
            // branch, which puts every second into Second; e.g. 3725 takes the middle branch:
            // 3725/3600 = 1 hour, (3725-3600)/60 = 2 minutes, 5 seconds, giving "01:02:05".
            if (Convert.ToSingle(CountSecond) >= 60f && Convert.ToSingle(CountSecond) < 3600f)
            {
                Hour = 0;
                Minute = CountSecond / 60;
                Second = CountSecond - (Minute * 60);
            }
            else if (Convert.ToSingle(CountSecond) >= 3600f && Convert.ToSingle(CountSecond) < 24f * 3600f)
            {
                Hour = CountSecond / 3600;
                Minute = (CountSecond - Hour * 3600) / 60;
                Second = CountSecond - Hour * 3600 - (Minute * 60);
            }
            else
            {
                Hour = 0;
                Minute = 0;
                Second = CountSecond;
            }

            TimeContent = Hour.ToString("#00") + ":" + Minute.ToString("#00") + ":" + Second.ToString("#00");
        }

        public string GetTimeContent()
        {
            SecontToTime();
            return TimeContent;
        }
    }
}
