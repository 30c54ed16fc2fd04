// Stand-in for Android (Mono.Android's Java.Lang bindings): plain .NET objects, no JVM behind them.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        public Class Class { get { return new Class(GetType()); } }

        public virtual void Dispose() { }

        public static implicit operator Object(string value) { return new Wrapper<string>(value); }
        public static implicit operator Object(int value) { return new Wrapper<int>(value); }
        public static implicit operator Object(long value) { return new Wrapper<long>(value); }
        public static implicit operator Object(bool value) { return new Wrapper<bool>(value); }
        public static implicit operator Object(double value) { return new Wrapper<double>(value); }

        public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }
        public static explicit operator int(Object value) { return ((Wrapper<int>)value).Value; }
        public static explicit operator long(Object value) { return ((Wrapper<long>)value).Value; }
        public static explicit operator bool(Object value) { return ((Wrapper<bool>)value).Value; }
    }

    // A .NET value boxed as a Java object, as Mono.Android does with java.lang.String/Integer.
    internal sealed class Wrapper<T> : Object
    {
        public readonly T Value;
        public Wrapper(T value) { Value = value; }
        public override string ToString() { return Value == null ? null : Value.ToString(); }
        public override bool Equals(object obj) { var w = obj as Wrapper<T>; return w != null && Equals(w.Value, Value); }
        public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
    }

    public sealed partial class Class : Object
    {
        internal readonly Type Type;
        public Class(Type type) { Type = type; }
        public string Name { get { return Type.FullName; } }
        public string SimpleName { get { return Type.Name; } }
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public Throwable(IntPtr handle, JniHandleOwnership transfer) { }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(IntPtr handle, JniHandleOwnership transfer) { }
    }
}
