using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Static helpers: stream reading, byte decoding, a Thread wrapper and a settable calendar.
/// </summary>
public class SupportClass
{
    /// <summary>
    /// The body is empty, so every exception passed here is dropped without output, and callers
    /// that catch and report through it simply carry on.
    /// </summary>
    static public void WriteStackTrace(Exception throwable)
    {
    }
    /// <summary>
    /// The body is empty; lines written here go nowhere.
    /// </summary>
    public static void WriteLine(string line)
    {
    }

    public static char[] ToCharArray(byte[] byteArray)
    {
        // Encoding.UTF8 swaps invalid byte sequences for U+FFFD instead of throwing.
        return Encoding.UTF8.GetChars(byteArray);
    }

    /// <summary>
    /// Returns 0 only for an empty target, -1 at end of stream, otherwise the byte count. A count
    /// of 0 with a non-empty target still reaches Read, and its 0 then comes back as -1.
    /// </summary>
    public static int ReadInput(Stream sourceStream, byte[] target, int start, int count)
    {
        if (target.Length == 0)
        {
            return 0;
        }
        // Read may return fewer than count bytes before the end of the stream, so callers must
        // loop until -1.
        int bytesRead = sourceStream.Read(target, start, count);
        if (bytesRead == 0)
        {
            return -1;
        }
        return bytesRead;
    }

    /// <summary>
    /// Wraps a Thread whose body is either this object's Run (for subclasses) or the Run of the
    /// runnable passed in.
    /// </summary>
    public class ThreadClass : IThreadRunnable
    {
        /// <summary>
        /// The instance of System.Threading.Thread
        /// </summary>
        private System.Threading.Thread threadField;

        public ThreadClass()
        {
            threadField = new Thread(new ThreadStart(Run));
        }

        public ThreadClass(string Name)
        {
            threadField = new Thread(new ThreadStart(Run));
        }

        /// <summary>
        /// The thread runs Start.Run, not this instance's Run override.
        /// </summary>
        public ThreadClass(IThreadRunnable Start)
        {
            threadField = new Thread(new ThreadStart(Start.Run));
        }

        public ThreadClass(IThreadRunnable Start, string Name)
        {
            threadField = new Thread(new ThreadStart(Start.Run));
        }

        /// <summary>
        /// Empty by default; subclasses override it to supply the thread body.
        /// </summary>
        public virtual void Run()
        {
            return;
        }

        public virtual void Start()
        {
            // Thread.Start throws if the thread was already started, so call this once per
            // instance.
            threadField.Start();
        }

        public virtual void Interrupt()
        {
            threadField.Interrupt();
        }

        /// <summary>
        /// An interrupt during the sleep is swallowed, so Interrupt only cuts the sleep short and
        /// the caller continues normally.
        /// </summary>
        public static void Sleep(long miliseconds)
        {
            try
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(miliseconds));
            }
            catch(System.Threading.ThreadInterruptedException ex)
            {
                SupportClass.WriteStackTrace(ex);
            }
        }

        public System.Threading.Thread Instance
        {
            get {
                return this.threadField;
            }
            // Replaces the wrapped thread; Current uses this to point the wrapper at an already
            // running thread.
            set {
                this.threadField = value;
            }
        }

        public string Name
        {
            get {
                //Gets the name of the thread
                return this.threadField.Name;
            }
            // A Thread's name can be set only once in .NET Framework, so this guard keeps later
            // assignments from throwing.
            set {
                //In case the name of the thread is null the Name is set
                if (this.threadField.Name == null)
                    this.threadField.Name = value;
            }
        }

        public System.Threading.ThreadPriority Priority
        {
            get {
                //Gets the instance Thread Priority
                return this.threadField.Priority;
            }
            set {
                //Sets the instance thread priority
                this.threadField.Priority = value;
            }
        }

        public override string ToString()
        {
            // Example: name "worker" at normal priority gives "Thread[worker,Normal,]"; with no
            // name it gives "Thread[,Normal,]".
            return "Thread[" + this.Name + "," + this.Priority.ToString() + ","+ "]";
        }

        /// <summary>
        /// The wrapper first creates an unstarted thread and then swaps in the current one, so
        /// calling Start on the result throws.
        /// </summary>
        public static SupportClass.ThreadClass Current()
        {
            SupportClass.ThreadClass CurrentThread = new SupportClass.ThreadClass();
            CurrentThread.Instance = System.Threading.Thread.CurrentThread;
            return CurrentThread;
        }
    }

    /// <summary>
    /// Auxiliary class that emulates a calendar with settable fields
    /// </summary>
    public class CalendarClass
    {
        /// <summary>
        /// Specifies the Year field
        /// </summary>
        public const int YEAR = 1;

        /// <summary>
        /// Specifies the Month field
        /// </summary>
        public const int MONTH = 2;

        /// <summary>
        /// Specifies the Date field
        /// </summary>
        public const int DATE = 5;

        /// <summary>
        /// Specifies the Hour field
        /// </summary>
        public const int HOUR = 10;

        /// <summary>
        /// Specifies the Minute field
        /// </summary>
        public const int MINUTE = 12;

        /// <summary>
        /// Specifies the Second field
        /// </summary>
        public const int SECOND = 13;

        /// <summary>
        /// Specifies the Millisecond field
        /// </summary>
        public const int MILLISECOND = 14;

        /// <summary>
        /// Specifies the Day Of Year field
        /// </summary>
        public const int DAY_OF_YEAR = 4;

        /// <summary>
        /// Specifies the Day Of Month field
        /// </summary>
        public const int DAY_OF_MONTH = 6;

        /// <summary>
        /// Specifies the Day Of Week field
        /// </summary>
        public const int DAY_OF_WEEK = 7;

        /// <summary>
        /// Specifies the Hour Of Day field
        /// </summary>
        public const int HOUR_OF_DAY = 11;

        /// <summary>
        /// Specifies the AM_PM field
        /// </summary>
        public const int AM_PM = 9;

        /// <summary>
        /// Specifies the AM time
        /// </summary>
        public const int AM = 0;

        /// <summary>
        /// Specifies the PM time
        /// </summary>
        public const int PM = 1;

        /// <summary>
        /// Holds the date value representing this calendar
        /// </summary>
        System.DateTime time;

        /// <summary>
        /// Default constructor for CalendarClass
        /// </summary>
        public CalendarClass()
        {
            // Local time, not UTC.
            this.time = System.DateTime.Now;
        }

        /// <summary>
        /// Gets the Date Time of the calendar
        /// </summary>
        /// <returns>The Date Time of the calendar</returns>
        public System.DateTime GetDateTime()
        {
            return time;
        }

        /// <summary>
        /// Set the calendar date and time by passing it a date variable
        /// </summary>
        /// <param name="date">The date used to set the calendar</param>
        public void SetDateTime(System.DateTime date)
        {
            this.time = date;
        }

        /// <summary>
        /// Sets the time of the calendar from a time in miliseconds
        /// </summary>
        /// <param name="miliseconds">The time used to set the calendar</param>
        public void SetTimeInMilliseconds(long miliseconds)
        {
            // The epoch is taken as local and unzoned (Kind Unspecified) with no time-zone shift;
            // 86400000 gives 1970-01-02 00:00.
            this.time = new System.DateTime(1970, 1, 1).AddMilliseconds(miliseconds);
        }

        /// <summary>
        /// Sets the desired field with a new value 
        /// </summary>
        /// <param name="field">The specified field to be set</param>
        /// <param name="fieldValue">The new value to be assigned</param>
        public void Set(int field, int fieldValue)
        {
            // Each case adds the difference between the wanted and current value, so the other
            // fields ride along and out-of-range values roll over. Setting DATE to 32 in a 31-day
            // month lands on the 1st of the next month. Field ids not listed, such as AM_PM, leave
            // the time unchanged.
            DateTime result = this.time;

            switch (field)
            {
                case CalendarClass.DATE:
                    {
                        result = result.AddDays(fieldValue - result.Day);
                        break;
                    }
                case CalendarClass.HOUR:
                    {
                        // The value is taken as an hour of day (0–23), the same as HOUR_OF_DAY
                        // below.
                        result = result.AddHours(fieldValue - result.Hour);
                        break;
                    }
                case CalendarClass.MILLISECOND:
                    {
                        result = result.AddMilliseconds(fieldValue - result.Millisecond);
                        break;
                    }
                case CalendarClass.MINUTE:
                    {
                        result = result.AddMinutes(fieldValue - result.Minute);
                        break;
                    }
                case CalendarClass.MONTH:
                    {
                        // Months here are zero-based (0 = January). From March, Set(MONTH, 0) adds
                        // 0+1-3 = -2 months. AddMonths clamps the day, so March 31 set to February
                        // gives the 28th or 29th.
                        result = result.AddMonths(fieldValue + 1 - result.Month);
                        break;
                    }
                case CalendarClass.SECOND:
                    {
                        result = result.AddSeconds(fieldValue - result.Second);
                        break;
                    }
                case CalendarClass.YEAR:
                    {
                        // AddYears moves February 29 to February 28 in a non-leap year.
                        result = result.AddYears(fieldValue - result.Year);
                        break;
                    }
                case CalendarClass.DAY_OF_MONTH:
                    {
                        result = result.AddDays(fieldValue - result.Day);
                        break;
                    }
                case CalendarClass.DAY_OF_WEEK:
                    {
                        // Days of the week run 1 = Sunday to 7 = Saturday within the
                        // Sunday-started week. From a Wednesday (3), the value 1 adds 1-1-3 = -3
                        // days, landing on the Sunday before.
                        result = result.AddDays(fieldValue - 1 - (int)result.DayOfWeek);
                        break;
                    }
                case CalendarClass.DAY_OF_YEAR:
                    {
                        result = result.AddDays(fieldValue - result.DayOfYear);
                        break;
                    }
                case CalendarClass.HOUR_OF_DAY:
                    {
                        result = result.AddHours(fieldValue - result.Hour);
                        break;
                    }
            }

            this.time = result;
        }

        /// <summary>
        /// Sets the calendar with the specified values to Year/Month/Date
        /// </summary>
        /// <param name="year">The value to set the year in the calendar</param>
        /// <param name="month">The value to set the month in the calendar</param>
        /// <param name="day">The value to set the day in the calendar</param>
        public void Set(int year, int month, int day)
        {
            // The day is set last, so clamping from the month step is undone. From January 31,
            // Set(2020, 1, 15) passes through February 29 and ends on February 15. The month is
            // zero-based here too.
            Set(CalendarClass.YEAR, year);
            Set(CalendarClass.MONTH, month);
            Set(CalendarClass.DATE, day);
        }

        /// <summary>
        /// Sets the calendar with the specified values to Year/Month/Date/Hour/Minute
        /// </summary>
        /// <param name="year">The value to set the year in the calendar</param>
        /// <param name="month">The value to set the month in the calendar</param>
        /// <param name="day">The value to set the day in the calendar</param>
        /// <param name="hour">The value to set the hour in the calendar</param>
        /// <param name="minute">The value to set the minute in the calendar</param>
        public void Set(int year, int month, int day, int hour, int minute)
        {
            Set(CalendarClass.YEAR, year);
            Set(CalendarClass.MONTH, month);
            Set(CalendarClass.DATE, day);
            Set(CalendarClass.HOUR, hour);
            Set(CalendarClass.MINUTE, minute);
        }

        /// <summary>
        /// Sets the calendar with the specified values to Year/Month/Date/Hour/Minute/Second
        /// </summary>
        /// <param name="year">The value to set the year in the calendar</param>
        /// <param name="month">The value to set the month in the calendar</param>
        /// <param name="day">The value to set the day in the calendar</param>
        /// <param name="hour">The value to set the hour in the calendar</param>
        /// <param name="minute">The value to set the minute in the calendar</param>
        /// <param name="second">The value to set the second in the calendar</param>
        public void Set(int year, int month, int day, int hour, int minute, int second)
        {
            Set(CalendarClass.YEAR, year);
            Set(CalendarClass.MONTH, month);
            Set(CalendarClass.DATE, day);
            Set(CalendarClass.HOUR, hour);
            Set(CalendarClass.MINUTE, minute);
            Set(CalendarClass.SECOND, second);
        }

        /// <summary>
        /// Gets the value of the specified field of the calendar
        /// </summary>
        /// <param name="field">The field in which to get the value from</param>
        /// <returns>The integer value of the specified field</returns>
        public int Get(int field)
        {
            int value;
            switch (field)
            {
                case CalendarClass.DATE: return this.time.Day;
                case CalendarClass.HOUR:
                    {
                        value = this.time.Hour;
                        // Uses 12 as the cut: hours 0–11 come back unchanged and 12–23 drop by 12,
                        // so 15 gives 3 and noon gives 0.
                        return value < MINUTE ? value : value - MINUTE;
                    }
                case CalendarClass.MILLISECOND: return this.time.Millisecond;
                case CalendarClass.MINUTE: return this.time.Minute;
                case CalendarClass.MONTH: return this.time.Month - 1; //in C# January is month 1
                case CalendarClass.SECOND: return this.time.Second;
                case CalendarClass.YEAR: return this.time.Year;
                case CalendarClass.DAY_OF_MONTH: return this.time.Day;
                case CalendarClass.DAY_OF_YEAR: return this.time.DayOfYear;
                case CalendarClass.DAY_OF_WEEK: return (int)this.time.DayOfWeek + 1; //in C# Sunday = 0
                case CalendarClass.HOUR_OF_DAY: return this.time.Hour;
                case CalendarClass.AM_PM:
                    {
                        value = this.time.Hour;
                        // Hours 0–11 return AM (0); hours 12–23 return PM (1).
                        return value < MINUTE ? 0 : 1;
                    }
                // Unknown field ids read as 0.
                default: return 0;
            }
        }
    }
}
