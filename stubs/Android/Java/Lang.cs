// Stand-in for the Java.Lang part of Mono.Android: the Java base object with the conversions the
// app uses, Class (for span queries by type), ICharSequence and String.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private readonly object _value;

        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        private Object(object value)
        {
            _value = value;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return _value != null ? Convert.ToString(_value, CultureInfo.InvariantCulture) : base.ToString();
        }

        public static implicit operator Object(bool value) => new Object(value);

        public static implicit operator Object(int value) => new Object(value);

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        /// <summary>A null object (an unset tag) reads as false.</summary>
        public static explicit operator bool(Object value) => value != null && value._value is bool b && b;
    }

    public interface ICharSequence
    {
        char CharAt(int index);

        int Length();

        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _text;

        public String(string text)
        {
            _text = text ?? throw new ArgumentNullException(nameof(text));
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public override string ToString() => _text;
    }

    /// <summary>A managed type seen as a Java class; GetSpans filters by it.</summary>
    public sealed class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public static Class FromType(Type type) => new Class(type);

        public bool IsInstance(object obj) => Type.IsInstanceOfType(obj);
    }
}

namespace Java.Lang.Ref
{
    /// <summary>The app imports this namespace without naming a type of it.</summary>
    public sealed class SoftReference
    {
    }
}
