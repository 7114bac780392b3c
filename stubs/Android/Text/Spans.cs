// Stand-in for Android.Text spanned text (Mono.Android): SpannableString and
// SpannableStringBuilder with Android's span bookkeeping (boundaries that are points or marks
// under edits, zero-length exclusive spans refused, spans of inserted spanned text carried over,
// GetSpans by class or interface in insertion order), and TextChangedEventArgs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Android.Text
{
    /// <summary>
    /// Imitates Android spanned text. SpannableStringBuilder keeps a list of spans whose boundaries
    /// Replace moves according to their point or mark flags, and SpannableString wraps a builder
    /// and passes its span calls through to it.
    /// </summary>
    [Flags]
    public enum SpanTypes
    {
        MarkMark = 0x11,
        InclusiveExclusive = 0x11,
        MarkPoint = 0x12,
        InclusiveInclusive = 0x12,
        PointMark = 0x21,
        ExclusiveExclusive = 0x21,
        PointPoint = 0x22,
        ExclusiveInclusive = 0x22,
        Paragraph = 0x33,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);

        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);

        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    public class SpannableStringBuilder : Java.Lang.Object, ISpannable
    {
        private const int Point = 2;
        private const int Mark = 1;

        private readonly StringBuilder _text;
        private readonly List<Span> _spans = new List<Span>();

        public SpannableStringBuilder()
            : this("")
        {
        }

        public SpannableStringBuilder(string text)
        {
            _text = new StringBuilder(text ?? throw new ArgumentNullException(nameof(text)));
        }

        public SpannableStringBuilder(Java.Lang.ICharSequence text)
            : this(text?.ToString())
        {
            CopySpans(text, 0);
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public override string ToString() => _text.ToString();

        public SpannableStringBuilder Append(string text) => Replace(_text.Length, _text.Length, text);

        public SpannableStringBuilder Append(char text) => Append(text.ToString());

        public SpannableStringBuilder Append(Java.Lang.ICharSequence text) => Insert(_text.Length, text);

        public SpannableStringBuilder Insert(int where, string text) => Replace(where, where, text);

        public SpannableStringBuilder Insert(int where, Java.Lang.ICharSequence text)
        {
            Replace(where, where, text.ToString());
            CopySpans(text, where);
            return this;
        }

        /// <summary>
        /// Replaces start..end with text. Boundaries before the change stay, those after it shift;
        /// one inside it (or at a pure insertion point) stays at start when a mark and goes after
        /// the new text when a point. Exclusive spans left empty by a deletion go away.
        /// </summary>
        public SpannableStringBuilder Replace(int start, int end, string text)
        {
            if (start < 0 || end > _text.Length || start > end)
            {
                // Android throws IndexOutOfBoundsException here; this stub throws .NET's
                // IndexOutOfRangeException.
                throw new IndexOutOfRangeException($"replace ({start} ... {end}) has length {_text.Length}");
            }
            // Null is taken as empty text here, whereas Android's replace throws on null.
            text ??= "";
            _text.Remove(start, end - start).Insert(start, text);
            var delta = text.Length - (end - start);
            int Move(int p, int flag)
            {
                if (p < start)
                {
                    return p;
                }
                if (p > end || (p == end && end > start))
                {
                    return p + delta;
                }
                return flag == Mark ? start : start + text.Length;
            }
            foreach (var span in _spans.ToList())
            {
                var wasEmpty = span.Start == span.End;
                span.Start = Move(span.Start, ((int)span.Flags >> 4) & 3);
                span.End = Math.Max(span.Start, Move(span.End, (int)span.Flags & 3));
                if (!wasEmpty && span.Start == span.End && span.Flags == SpanTypes.ExclusiveExclusive)
                {
                    _spans.Remove(span);
                }
            }
            // No TextWatcher or SpanWatcher is told of the change, unlike Android.
            return this;
        }

        private void CopySpans(Java.Lang.ICharSequence source, int offset)
        {
            if (source is ISpanned spanned)
            {
                foreach (var span in spanned.GetSpans(0, spanned.Length(), Java.Lang.Class.FromType(typeof(object))))
                {
                    SetSpan(span, spanned.GetSpanStart(span) + offset, spanned.GetSpanEnd(span) + offset, spanned.GetSpanFlags(span));
                }
            }
        }

        /// <summary>Attaches a span, or moves it when already attached; an empty exclusive span is ignored.</summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
            {
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            }
            // Paragraph spans are not checked against paragraph boundaries, which Android enforces
            // by throwing.
            if (start == end && flags == SpanTypes.ExclusiveExclusive)
            {
                return;
            }
            var span = Find(what);
            if (span == null)
            {
                _spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
                return;
            }
            span.Start = start;
            span.End = end;
            span.Flags = flags;
        }

        public void RemoveSpan(Java.Lang.Object what)
        {
            var span = Find(what);
            if (span != null)
            {
                _spans.Remove(span);
            }
        }

        /// <summary>Spans of the class (or interface) overlapping start..end, in the order they were attached.</summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type)
        {
            return _spans.Where(s => s.Start <= end && s.End >= start &&
                                     !(s.Start != s.End && start != end && (s.Start == end || s.End == start)) &&
                                     type.IsInstance(s.What))
                .Select(s => s.What).ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag) => Find(tag)?.Start ?? -1;

        public int GetSpanEnd(Java.Lang.Object tag) => Find(tag)?.End ?? -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Find(tag)?.Flags ?? 0;

        private Span Find(Java.Lang.Object what) => what == null ? null : _spans.FirstOrDefault(s => ReferenceEquals(s.What, what));

        private sealed class Span
        {
            public Java.Lang.Object What;
            public int Start;
            public int End;
            public SpanTypes Flags;
        }
    }

    /// <summary>Text with spans and fixed characters.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly SpannableStringBuilder _content;

        public SpannableString(string text)
        {
            _content = new SpannableStringBuilder(text);
        }

        public char CharAt(int index) => _content.CharAt(index);

        public int Length() => _content.Length();

        public override string ToString() => _content.ToString();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => _content.SetSpan(what, start, end, flags);

        public void RemoveSpan(Java.Lang.Object what) => _content.RemoveSpan(what);

        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) => _content.GetSpans(start, end, type);

        public int GetSpanStart(Java.Lang.Object tag) => _content.GetSpanStart(tag);

        public int GetSpanEnd(Java.Lang.Object tag) => _content.GetSpanEnd(tag);

        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => _content.GetSpanFlags(tag);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        /// <summary>The whole current text.</summary>
        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}
