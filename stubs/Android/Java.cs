// Stand-in for Mono.Android's Java.* bindings (Java.Lang, Java.Lang.Reflect, Java.IO, Java.Net, Java.Interop, Java.Security) as 002 uses them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; }
        public Class Class => Class.FromType(GetType());
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(int value) => new Boxed(value);
        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed)value).Value);
        internal static object Unbox(Object o) => o is Boxed b ? b.Value : o;
    }
    internal sealed class Boxed : Object
    {
        public readonly object Value;
        public Boxed(object v) { Value = v; }
        public override string ToString() => Value?.ToString();
    }
    public sealed class Class : Object
    {
        internal readonly Type Type;
        Class(Type t) { Type = t; }
        public static Class FromType(Type type) => new Class(type);
        public Reflect.Field GetDeclaredField(string name)
        {
            // This walks up through base types, so an inherited field is found too; Java's
            // getDeclaredField looks only at fields declared by that class itself. A missing field
            // throws a plain Java.Lang.Exception whose message names NoSuchFieldException.
            for (var t = Type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return new Reflect.Field(f);
            }
            throw new Exception("java.lang.NoSuchFieldException: " + name);
        }
    }
    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
    public class RuntimeException : Exception { }
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        string ToString();
    }
    public interface IRunnable : IJavaObject { void Run(); }
    public sealed class Runnable : Object, IRunnable
    {
        readonly Action handler;
        public Runnable(Action handler) { this.handler = handler; }
        public void Run() => handler?.Invoke();
    }
}

namespace Java.Lang.Reflect
{
    public abstract class AccessibleObject : Java.Lang.Object
    {
        public bool Accessible { get; set; }
    }
    public sealed class Field : AccessibleObject
    {
        readonly System.Reflection.FieldInfo field;
        internal Field(System.Reflection.FieldInfo f) { field = f; }
        public void Set(Java.Lang.Object obj, Java.Lang.Object value)
        {
            if (!Accessible && !field.IsPublic) throw new Java.Lang.Exception("java.lang.IllegalAccessException: " + field.Name);
            field.SetValue(obj, Convert.ChangeType(Java.Lang.Object.Unbox(value), field.FieldType));
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception { }
}

namespace Java.Net
{
    public class SocketException : Java.IO.IOException { }
    public class ConnectException : SocketException { }
    public class UnknownHostException : Java.IO.IOException { }
    public class URLDecoder : Java.Lang.Object
    {
        /// <summary>
        /// Malformed percent escapes pass through unchanged here, where Java's URLDecoder throws
        /// IllegalArgumentException for them.
        /// </summary>
        public static string Decode(string s, string enc) => System.Web.HttpUtility.UrlDecode(s, System.Text.Encoding.GetEncoding(enc));
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.Security
{
    public abstract class MessageDigest : Java.Lang.Object { }
}
