// Stand-in of the Java bridge types of Mono.Android that the app names: plain .NET objects.
using System;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        /// <summary>
        /// Always zero: no Java peer stands behind the object, whereas a live Mono.Android object
        /// holds a non-zero handle.
        /// </summary>
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface IRunnable
    {
        void Run();
    }

    internal class Item : Object
    {
        readonly object value;
        public Item(object value) { this.value = value; }
        public override string ToString() { return value?.ToString(); }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute { }
}

namespace Java.IO
{
    internal class Unused { }
}

namespace Java.Util
{
    public class Locale
    {
        readonly System.Globalization.CultureInfo culture;
        Locale(System.Globalization.CultureInfo culture) { this.culture = culture; }
        public static Locale Default { get { return new Locale(System.Globalization.CultureInfo.CurrentCulture); } }
        public string Language { get { return culture.TwoLetterISOLanguageName; } }
        public override string ToString() { return culture.Name.Replace("-", "_"); }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }
}
