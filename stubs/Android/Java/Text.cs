// Stand-in for Android (Mono.Android's Java.Text bindings): date formats over .NET parsing.
using System;
using System.Globalization;

namespace Java.Text
{
    public partial class ParseException : Java.Lang.Exception
    {
        public ParseException(string message, int errorOffset) : base(message) { ErrorOffset = errorOffset; }
        public int ErrorOffset { get; }
    }

    public abstract partial class DateFormat : Java.Lang.Object
    {
        public abstract Java.Util.Date Parse(string source);
    }

    public partial class SimpleDateFormat : DateFormat
    {
        private readonly string _pattern;
        public SimpleDateFormat(string pattern) { _pattern = pattern; }

        // Like java's, parsing takes numbers of any digit count ("5.3.2020" for "dd.MM.yyyy").
        public override Java.Util.Date Parse(string source)
        {
            string pattern = _pattern.Replace("dd", "d").Replace("MM", "M").Replace("HH", "H").Replace("mm", "m").Replace("ss", "s");
            DateTime value;
            // Day 32 or trailing text throws here, where Java's lenient default rolls the date
            // over or ignores the rest.
            if (source == null || !DateTime.TryParseExact(source.Trim(), pattern, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value))
                throw new ParseException("Unparseable date: \"" + source + "\"", 0);
            return Java.Util.Date.FromLocal(value);
        }
    }
}
