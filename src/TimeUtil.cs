/*
 * Static helpers for time spans and Unix time; both diff methods use the absolute gap, so argument
 * order does not matter.
 */
using System;

public class TimeUtil
{
    public TimeUtil()
    {
    }

    // 获取相差天数
    // 如: DateTime1 = new DateTime(2012, 1, 12, 13, 14, 52);
    //     DateTime2 = new DateTime(2007, 4, 10, 2, 4, 5);
    // 返回: "N天N小时N分钟N秒"
    public static string DateDiff(DateTime DateTime1, DateTime DateTime2)
    {
        string dateDiff = null;
 
        TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
        TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
        TimeSpan ts = ts1.Subtract(ts2).Duration();
        // Days are not folded into hours; for example, a gap of 1 day 2 h 3 min 4 s reads
        // 1天2小时3分钟4秒.
        dateDiff = ts.Days + "天"
                        + ts.Hours + "小时"
                        + ts.Minutes + "分钟"
                        + ts.Seconds + "秒";
        return dateDiff;
    }

    // 获取相差秒数
    // 如: DateTime1 = new DateTime(2012, 1, 12, 13, 14, 52);
    //     DateTime2 = new DateTime(2007, 4, 10, 2, 4, 5);
    // 返回: "N秒"
    public static string SecondDiff(DateTime DateTime1, DateTime DateTime2)
    {
        TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
        TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
        TimeSpan ts = ts1.Subtract(ts2).Duration();
        // Rebuilds the gap in whole seconds and drops milliseconds; for example, 1 day 2 h 3 min 4
        // s gives 86400 + 7200 + 180 + 4 = 93784.
        return (ts.Days * 24 * 3600
                + ts.Hours * 3600
                + ts.Minutes * 60
                + ts.Seconds).ToString();
    }

    // 获取当前Unix时间戳(单位:秒)
    public static string GetTimeStamp()
    {
        // Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds the fraction to the nearest
        // second instead of truncating.
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }
}
