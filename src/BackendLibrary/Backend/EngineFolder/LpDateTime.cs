using System;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Класс, содержащий в себе методы для различной работы с датами и временем для бэкэнда
    /// </summary>
    public static class LpDateTime
    {
        /// <summary>
        /// Клиентское время в формате DateTime с учётом Unix-оффсета
        /// </summary>
        public static DateTime Now
        {
            // System.DateTime.UtcNow - это кошерно, 
            // но оно "frozen while system is running" http://msdn.microsoft.com/en-US/library/windowsphone/develop/system.datetime.utcnow.aspx

            get
            {
                try
                {
                    // Milliseconds since the epoch in UTC, from the Java clock.
                    long now = Java.Lang.JavaSystem.CurrentTimeMillis();
                    var timeZone = Java.Util.TimeZone.Default;
                    // GetOffset includes daylight saving. The result is local wall-clock time
                    // although it is marked as UTC: 0 ms in a +3 h zone gives 1970-01-01 03:00.
                    now += timeZone.GetOffset(now);

                    var epoch =
                    DateTime.SpecifyKind(
                        new DateTime(1970, 1, 1),
                        DateTimeKind.Utc);

                    return epoch.AddMilliseconds(now);
                }
                catch
                {
                    // разные ребята рапортовали, что родной стандартный метод иногда кидает exception.
                    return DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Клиентское текущее время в формате DateTime без оффсета - utc
        /// </summary>
        public static DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Текуее время сервера, в формате DateTime без оффсета - utc
        /// </summary>
        public static DateTime ServerUtcNow
        {
            get
            {
                // чтобы отловить null
                if (Engine.Instance != null && Engine.Instance.Model != null)
                {
                    // TimeDiffClientServer was measured against Now, so adding it gives the
                    // server's clock on the same scale as its timestamps.
                    return Now.AddMilliseconds(Engine.Instance.Model.TimeDiffClientServer);
                }
                // Used while there is no engine or model, so no server difference applies.
                return UtcNow;
            }
        }

        /// <summary>
        /// текущее время партнёра, в формате DateTime без оффсета - utc
        /// </summary>
        public static DateTime PartnerNow
        {
            get
            {
                // чтобы отловить null
                if (Engine.Instance != null && Engine.Instance.Model != null)
                {
                    // The partner time zone offset, in milliseconds, is added on top of server
                    // time.
                    return ServerUtcNow.AddMilliseconds(Engine.Instance.Model.GetTimeZoneOffsetMillis());
                }
                return Now;
            }
        }

        /// <summary>
        /// Вернуть количество миллисекунд, прошедших с epochа для времени, оборачиваемого в дату. 
        /// Конвертация выполняется в UTC
        /// </summary>
        /// <param name="dt">конвертируемая дата</param>
        /// <returns>количество миллисекунд, прошедших с Epoch</returns>
        public static long DateTimeTotalMillis(this DateTime dt)
        {
            try
            {
                // Subtraction ignores DateTimeKind, so Utc and unspecified values are measured the
                // same way. DefaultDateTime gives 0.
                TimeSpan t = dt - new DateTime(1970, 1, 1);
                // The cast drops fractions: 1.9 ms becomes 1.
                return (long)t.TotalMilliseconds;
            }
            catch (Exception e)
            {
                // выяснили, что из-за G5S нельзя вызывается TimeSpan здесь! Так что возвращаем default value
                LpLogger.LOG_E("Bug with DateTime in DateTimeTotalMillis", e);
                // 0 equals the epoch itself, so callers cannot tell a failure from 1970-01-01.
                return 0;
            }
        }

        /// <summary>
        /// Вернуть количество секунд, прошедших с epochа для времени, оборачиваемого в дату. 
        /// Конвертация выполняется в UTC
        /// </summary>
        /// <param name="dt">конвертируемая дата</param>
        /// <returns>количество секунд, прошедших с Epoch</returns>
        public static long DateTimeTotalSeconds(this DateTime dt)
        {
            try
            {
                TimeSpan t = dt - new DateTime(1970, 1, 1);
                // Truncates toward zero: 1,999 ms gives 1 second.
                return (long)t.TotalSeconds;
            }
            catch (Exception e)
            {
                // выяснили, что из-за G5S нельзя вызывается TimeSpan здесь! Так что возвращаем default value
                LpLogger.LOG_E("Bug with DateTime in DateTimeTotalSeconds", e);
                return 0;
            }
        }

        /// <summary>
        /// Default дата используется для различных сохранений в кэше и проверок
        /// </summary>
        public static DateTime DefaultDateTime
        {
            get
            {
                // Kind is Unspecified. DateTimeTotalMillis of this value is 0.
                return new DateTime(1970, 1, 1, 0, 0, 0, 0);
            }
        }
    }
}
