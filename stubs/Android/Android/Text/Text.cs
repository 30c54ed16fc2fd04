// Stand-in for Android (Android.Text): text with spans (SpannableString, Html.FromHtml), input types and
// filters, and the arguments of a text change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
    }

    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        Composing = 256,
    }

    public partial interface ISpanned : Java.Lang.ICharSequence { }

    // Text with spans (a clickable span over a range); the text of a TextView keeps them when appended.
    public partial class SpannableString : Java.Lang.Object, ISpanned
    {
        readonly string _text;
        internal readonly List<Tuple<int, int, Java.Lang.Object>> Spans = new List<Tuple<int, int, Java.Lang.Object>>();

        public SpannableString(string source) { _text = source ?? ""; }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
                throw new Java.Lang.RuntimeException("IndexOutOfBoundsException: setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            Spans.Add(Tuple.Create(start, end, what));
        }

        public int Length() { return _text.Length; }
        public char CharAt(int index) { return _text[index]; }
        public override string ToString() { return _text; }
        public IEnumerator<char> GetEnumerator() { return _text.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _text.GetEnumerator(); }
    }

    internal static class SpannedExtensions
    {
        public static IEnumerable<Tuple<int, int, Java.Lang.Object>> SpanList(this ISpanned spanned)
        {
            var s = spanned as SpannableString;
            return s == null ? new Tuple<int, int, Java.Lang.Object>[0] : (IEnumerable<Tuple<int, int, Java.Lang.Object>>)s.Spans;
        }
    }

    public static partial class Html
    {
        // The text of an HTML fragment: tags dropped, line breaks and paragraphs as new lines, entities decoded.
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</p\s*>", "\n\n", RegexOptions.IgnoreCase);
            // Tags are removed without leaving spans, so bold, italic or links lose their styling
            // here, unlike the library, which turns them into spans.
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = Regex.Replace(text, @"\s*\n\s*\n\s*$", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
    }

    public partial interface IInputFilter { }

    // Keeps the text at most Max characters long.
    public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; private set; }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }
}
