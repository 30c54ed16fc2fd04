// Stand-in for Android (Mono.Android's Android.Runtime): handle types that the app's constructors pass on, the
// unhandled-exception event, and JNI (with no JVM behind it).
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static partial class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class { return instance as T; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        // Raised by the host (ActivityThread) for an exception that escapes the app's code on the main thread.
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool RaiseUnhandled(Exception exception)
        {
            var handler = UnhandledExceptionRaiser;
            if (handler == null) return false;
            var args = new RaiseThrowableEventArgs(exception);
            handler(null, args);
            return args.Handled;
        }
    }

    public struct JValue
    {
        public JValue(int value) { Value = value; }
        internal readonly long Value;
    }

    // There is no JVM: class and method lookups find nothing, as on a device without the method.
    public static partial class JNIEnv
    {
        public static IntPtr FindClass(string classname)
        {
            throw new Java.Lang.NoClassDefFoundError(classname);
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            throw new Java.Lang.NoSuchMethodError(name + signature);
        }

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            throw new Java.Lang.NoSuchMethodError("method " + jmethod);
        }

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            return null;
        }
    }
}
