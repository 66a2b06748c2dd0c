// Replacement for the ChineseCalendar helper class: GanZhiDateString is the sexagenary (stem-branch)
// year, month and day of a date, computed with System.Globalization's ChineseLunisolarCalendar.
using System;
using System.Globalization;

public class ChineseCalendar
{
    const string Stems = "甲乙丙丁戊己庚辛壬癸";
    const string Branches = "子丑寅卯辰巳午未申酉戌亥";
    static readonly ChineseLunisolarCalendar sCalendar = new ChineseLunisolarCalendar();
    // 1949-10-01 was a jia-zi day, the first of the sixty-day cycle.
    static readonly DateTime sJiaZiDay = new DateTime(1949, 10, 1);

    readonly DateTime mDate;

    public ChineseCalendar(DateTime date) { mDate = date.Date; }

    static string Pair(int index) { index = ((index % 60) + 60) % 60; return Stems[index % 10].ToString() + Branches[index % 12]; }

    /// <summary>E.g. "甲辰年丁卯月壬午日".</summary>
    public string GanZhiDateString
    {
        get
        {
            int lunarYear = sCalendar.GetYear(mDate);
            int yearIndex = sCalendar.GetSexagenaryYear(mDate) - 1;
            int month = sCalendar.GetMonth(mDate);
            int leap = sCalendar.GetLeapMonth(lunarYear);
            if (leap > 0 && month >= leap) month--;          // a leap month counts as the month before it
            int firstMonthStem = (yearIndex % 10 % 5) * 2 + 2; // the first month of a jia or ji year is bing-yin
            int monthStem = (firstMonthStem + month - 1) % 10, monthBranch = (month + 1) % 12;
            int monthIndex = 0;
            while (monthIndex % 10 != monthStem || monthIndex % 12 != monthBranch) monthIndex++;
            int dayIndex = (int)(mDate - sJiaZiDay).TotalDays;
            return Pair(yearIndex) + "年" + Pair(monthIndex) + "月" + Pair(dayIndex) + "日";
        }
    }
}
