// Stand-in for Android (Mono.Android's Java.Lang bindings): plain .NET objects, no JVM behind them.
using System;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        public Class Class { get { return new Class(GetType()); } }

        /// <summary>
        /// Does nothing, where Mono.Android's Dispose releases the object's JNI reference.
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// These give a Wrapper, not the Java.Lang.String or Java.Lang.Integer that Mono.Android
        /// creates, so a converted value never tests as one of those classes.
        /// </summary>
        public static implicit operator Object(string value) { return new Wrapper<string>(value); }
        public static implicit operator Object(int value) { return new Wrapper<int>(value); }
        public static implicit operator Object(long value) { return new Wrapper<long>(value); }
        public static implicit operator Object(bool value) { return new Wrapper<bool>(value); }
        public static implicit operator Object(double value) { return new Wrapper<double>(value); }

        public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }
        public static explicit operator int(Object value) { return ((Wrapper<int>)value).Value; }
        public static explicit operator long(Object value) { return ((Wrapper<long>)value).Value; }
        public static explicit operator bool(Object value) { return ((Wrapper<bool>)value).Value; }

        // A .NET value as a Java object (java.lang.Integer, String, ...); Java objects stay as they are.
        internal static Object Wrap(object value)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null) return obj;
            return (Object)Activator.CreateInstance(typeof(Wrapper<>).MakeGenericType(value.GetType()), value);
        }

        // The .NET value behind a boxed Java object (or the object itself).
        internal static object Unwrap(Object value) { var w = value as IWrapper; return w != null ? w.Boxed : value; }
    }

    internal interface IWrapper { object Boxed { get; } }

    // A .NET value boxed as a Java object, as Mono.Android does with java.lang.String/Integer.
    internal sealed class Wrapper<T> : Object, IWrapper
    {
        public readonly T Value;
        public Wrapper(T value) { Value = value; }
        public object Boxed { get { return Value; } }
        public override string ToString() { return Value == null ? null : Value.ToString(); }
        public override bool Equals(object obj) { var w = obj as Wrapper<T>; return w != null && Equals(w.Value, Value); }
        public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
    }

    public sealed partial class Class : Object
    {
        internal readonly Type Type;
        public Class(Type type) { Type = type; }
        public string Name { get { return JavaName(Type); } }

        // The Java name Mono.Android gives a .NET class: its [Register] name, else the namespace in lower case
        // and the class name ("frontend.activities.MainScreenActivity"; nested classes joined with '_').
        internal static string JavaName(Type type)
        {
            var register = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
            if (register != null) return register.Name.Replace('/', '.');
            string name = type.Name;
            for (var outer = type.DeclaringType; outer != null; outer = outer.DeclaringType) name = outer.Name + "_" + name;
            int tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            var ns = type.Namespace;
            return string.IsNullOrEmpty(ns) ? name : ns.ToLowerInvariant() + "." + name;
        }
        public string SimpleName { get { return Type.Name; } }
        public static Class FromType(Type type) { return new Class(type); }
        public override bool Equals(object obj) { var c = obj as Class; return c != null && c.Type == Type; }
        public override int GetHashCode() { return Type.GetHashCode(); }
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
        public Exception(string message, Throwable cause) : base(message, cause) { }
        public Exception(IntPtr handle, JniHandleOwnership transfer) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, Throwable cause) : base(message, cause) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
        public IllegalStateException(string message, Throwable cause) : base(message, cause) { }
    }

    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public partial class ClassCastException : RuntimeException
    {
        public ClassCastException() { }
        public ClassCastException(string message) : base(message) { }
    }

    public partial interface ICharSequence : System.Collections.Generic.IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public sealed partial class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) { _value = value ?? ""; }

        public int Length() { return _value.Length; }
        public char CharAt(int index) { return _value[index]; }
        public override string ToString() { return _value; }
        public override bool Equals(object obj) { var s = obj as String; return s != null && s._value == _value; }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public System.Collections.Generic.IEnumerator<char> GetEnumerator() { return _value.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _value.GetEnumerator(); }

        // java.lang.String.format: %[flags][width][.precision]conversion, turned into .NET formatting.
        public static string Format(string format, params Object[] args)
        {
            int next = 0;
            // Only %d, %s, %x, %X, %f, %n and %% with an optional - or 0 flag are converted. Other
            // conversions such as %b or %c stay as literal text, where Java converts them or
            // throws. Precision is ignored except on %f. %f always uses a dot, not the locale's
            // separator. A negative int under %x gives sixteen hex digits, not Java's eight.
            return Regex.Replace(format, @"%(-|0)?(\d+)?(?:\.(\d+))?([dsxXfn%])", m =>
            {
                char conv = m.Groups[4].Value[0];
                if (conv == '%') return "%";
                if (conv == 'n') return "\n";
                object arg = Object.Unwrap(args[next++]);
                string flag = m.Groups[1].Value;
                int width = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
                string text;
                switch (conv)
                {
                    case 'd': text = Convert.ToInt64(arg).ToString(); break;
                    case 'x': text = Convert.ToInt64(arg).ToString("x"); break;
                    case 'X': text = Convert.ToInt64(arg).ToString("X"); break;
                    case 'f': text = Convert.ToDouble(arg).ToString("F" + (m.Groups[3].Success ? m.Groups[3].Value : "6"), System.Globalization.CultureInfo.InvariantCulture); break;
                    default: text = arg == null ? "null" : arg.ToString(); break;
                }
                if (flag == "0") return text.PadLeft(width, '0');
                if (flag == "-") return text.PadRight(width);
                return text.PadLeft(width);
            });
        }
    }

    public sealed partial class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();
        public StringBuilder Append(string value) { _builder.Append(value); return this; }
        public override string ToString() { return _builder.ToString(); }
    }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        // The JVM system properties the device has: none are set (no proxy).
        public static string GetProperty(string name) { return null; }
    }

    public partial interface IRunnable
    {
        void Run();
    }

    public partial class Runnable : Object, IRunnable
    {
        private readonly Action _handler;
        public Runnable(Action handler) { _handler = handler; }
        public virtual void Run() { _handler(); }
    }

    public sealed partial class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();
        private Runtime() { }

        public static Runtime GetRuntime() { return _runtime; }

        /// <summary>
        /// Reports the memory the .NET collector may use on the whole machine, not the per-app heap
        /// limit that Android's maxMemory gives.
        /// </summary>
        public long MaxMemory() { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        public long TotalMemory() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
        public long FreeMemory() { return Math.Max(0, GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false)); }

        // Runs a program of the device; one that does not exist is an IOException, as on a phone.
        public Process Exec(string[] command)
        {
            // Only an exact existing path runs here: a bare program name is not looked up on PATH
            // as Java's exec does, so it also gives this IOException.
            if (!System.IO.File.Exists(command[0]))
                throw new Java.IO.IOException("Cannot run program \"" + command[0] + "\": error=2, No such file or directory");
            var info = new System.Diagnostics.ProcessStartInfo(command[0]) { RedirectStandardOutput = true, UseShellExecute = false };
            for (int i = 1; i < command.Length; i++) info.ArgumentList.Add(command[i]);
            return new Process(System.Diagnostics.Process.Start(info));
        }
    }

    public partial class Process : Object
    {
        private readonly System.Diagnostics.Process _process;
        internal Process(System.Diagnostics.Process process) { _process = process; }
        public System.IO.Stream InputStream { get { return _process.StandardOutput.BaseStream; } }
    }

    public partial class NoClassDefFoundError : Throwable
    {
        public NoClassDefFoundError(string message) : base(message) { }
    }

    public partial class NoSuchMethodError : Throwable
    {
        public NoSuchMethodError(string message) : base(message) { }
    }
}

namespace Java.Lang.Reflect
{
    // Placeholder: the app imports this namespace but uses no type from it.
    public partial class Method : Java.Lang.Object { }
}
