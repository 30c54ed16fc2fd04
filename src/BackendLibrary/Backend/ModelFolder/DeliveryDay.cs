/*
 * Models one weekday's delivery window, parsed from a day key and two "hours:minutes" strings, and
 * checks a day and time against the windows in Engine.Instance.Model.Menu.DeliveryWorkingHours.
 */
using BackendLibrary.Backend.EngineFolder;
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable, DataContract]
    public class DeliveryDay
    {
        [DataMember]
        public DayOfWeek Day;
        [DataMember]
        public TimeSpan TimeFrom;
        [DataMember]
        public TimeSpan TimeTo;

        public DeliveryDay(string day, string timeFrom, string timeTo)
        {
            // Only "mon" to "sun" in lowercase match; anything else leaves Day at its default,
            // Sunday.
            switch (day)
            {
                case "mon":
                    Day = DayOfWeek.Monday;
                    break;
                case "tue":
                    Day = DayOfWeek.Tuesday;
                    break;
                case "wed":
                    Day = DayOfWeek.Wednesday;
                    break;
                case "thu":
                    Day = DayOfWeek.Thursday;
                    break;
                case "fri":
                    Day = DayOfWeek.Friday;
                    break;
                case "sat":
                    Day = DayOfWeek.Saturday;
                    break;
                case "sun":
                    Day = DayOfWeek.Sunday;
                    break;
            }

            // The text before the first colon is the hour and the text after it is the minute, so
            // "09:30" gives 9 h 30 min; a string with no colon throws IndexOutOfRangeException.
            var fromHour = Convert.ToInt32(timeFrom.Split(':')[0]);
            var toHour = Convert.ToInt32(timeTo.Split(':')[0]);
            var fromMinute = Convert.ToInt32(timeFrom.Split(':')[1]);
            var toMinute = Convert.ToInt32(timeTo.Split(':')[1]);
            
            TimeFrom = new TimeSpan(fromHour, fromMinute, 0);
            TimeTo = new TimeSpan(toHour, toMinute, 0);
        }

        public static bool IsDeliveryAvaliable(DayOfWeek day, TimeSpan time)
        {
            var deliveryDays = Engine.Instance.Model.Menu.DeliveryWorkingHours;
            // With no configured hours, delivery counts as always open.
            if (deliveryDays == null)
                return true;
            // Only the first entry for the day counts, and both ends are inclusive: for
            // 10:00–22:00, 22:00 passes and 22:01 fails; a day with no entry yields false.
            return deliveryDays.Where(deliveryDay => deliveryDay.Day == day).Select(deliveryDay => time >= deliveryDay.TimeFrom && time <= deliveryDay.TimeTo).FirstOrDefault();
        }
    }
}
