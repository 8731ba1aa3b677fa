// Stand-in for the phone: the Java.Lang, Java.Lang.Reflect, Java.Interop and Java.Net types that
// SolsaTor.Droid and welviRel.Droid call. There is no Java VM here: a Java object is a plain .NET object, and
// Java reflection (Class.ForName, GetMethod, GetDeclaredField, Invoke) looks at the stand-in's own
// .NET types, with Java names mapped to .NET ones ("android.app.AppOpsManager" to
// Android.App.AppOpsManager, "checkOpNoThrow" to CheckOpNoThrow, "OP_POST_NOTIFICATION" to the
// field of that name).
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        // The .NET value a converted object stands for (an int, a string, an array).
        internal object Value;

        public Object() { }

        internal Object(object value) { Value = value; }

        public Class Class => Class.Of(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing does nothing here because no Java peer is held, unlike Xamarin.Android, where
        /// disposing releases the object's Java handle.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(Object[] value) => value == null ? null : new Object(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value)
        {
            if (value is Integer i)
                return i.IntValue();
            throw new InvalidCastException($"{value?.GetType().Name ?? "null"} is not a java.lang.Integer");
        }

        public static explicit operator Object[](Object value)
        {
            if (value == null)
                return null;
            if (value.Value is Object[] array)
                return array;
            throw new InvalidCastException($"{value.GetType().Name} is not an array");
        }

        public override string ToString() => Value?.ToString() ?? base.ToString();
    }

    public sealed class String : Object
    {
        public String() : base(string.Empty) { }

        internal String(string value) : base(value) { }

        public override string ToString() => (string)Value;
    }

    public sealed class Integer : Object
    {
        internal Integer(int value) : base(value) { }

        // The class of the primitive int (Java's Integer.TYPE).
        public static Class Type => Class.Of(typeof(int));

        internal int IntValue() => (int)Value;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class ReflectiveOperationException : Throwable
    {
        public ReflectiveOperationException(string message) : base(message) { }
    }

    public class ClassNotFoundException : ReflectiveOperationException
    {
        public ClassNotFoundException(string message) : base(message) { }
    }

    public class NoSuchMethodException : ReflectiveOperationException
    {
        public NoSuchMethodException(string message) : base(message) { }
    }

    public class NoSuchFieldException : ReflectiveOperationException
    {
        public NoSuchFieldException(string message) : base(message) { }
    }

    public sealed class Class : Object
    {
        internal readonly System.Type Type;

        Class(System.Type type) { Type = type; }

        /// <summary>
        /// Each call makes a new Class, unlike Java, where a type has a single Class object, so two
        /// Class values for one type are never the same reference.
        /// </summary>
        internal static Class Of(System.Type type) => new Class(type);

        public static Class ForName(string className)
        {
            // "android.app.AppOpsManager" -> "Android.App.AppOpsManager"; '$' marks a nested class.
            var parts = className.Split('.');
            var dotnetName = string.Join(".", parts.Select(Capitalize)).Replace('$', '+');
            var type = typeof(Class).Assembly.GetType(dotnetName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(dotnetName)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new ClassNotFoundException(className);
            return new Class(type);
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var wanted = parameterTypes.Select(c => DotnetType(c.Type)).ToArray();
            // A method matches under the given name or the name with its first letter capitalized,
            // unlike Java, which matches the exact name only.
            var method = Type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => (m.Name == name || m.Name == Capitalize(name))
                    && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(wanted));
            if (method == null)
                throw new NoSuchMethodException(name);
            return new Reflect.Method(method);
        }

        public Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
            if (field == null)
                throw new NoSuchFieldException(name);
            return new Reflect.Field(field);
        }

        public override string ToString() => "class " + Type.FullName;

        static string Capitalize(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        // A Java string class stands for a .NET string parameter.
        static System.Type DotnetType(System.Type t) => t == typeof(String) ? typeof(string) : t;

        internal static object ToDotnet(Object value) => value switch
        {
            null => (object)null,
            Integer i => (object)i.IntValue(),
            String s => (object)s.ToString(),
            _ => (object)value,
        };

        internal static Object ToJava(object value) => value switch
        {
            null => null,
            Object o => o,
            int i => new Integer(i),
            string s => new String(s),
            _ => new Object(value),
        };
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        readonly MethodInfo _method;

        internal Method(MethodInfo method) { _method = method; }

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args)
        {
            var dotnetArgs = (args ?? new Java.Lang.Object[0]).Select(Class.ToDotnet).ToArray();
            try
            {
                return Class.ToJava(_method.Invoke(_method.IsStatic ? null : receiver, dotnetArgs));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // The exception thrown by the called method comes out as itself, unlike Java's
                // Method.invoke, which wraps it in an InvocationTargetException.
                throw e.InnerException;
            }
        }
    }

    public sealed class Field : Java.Lang.Object
    {
        readonly FieldInfo _field;

        internal Field(FieldInfo field) { _field = field; }

        public int GetInt(Java.Lang.Object obj) => Convert.ToInt32(_field.GetValue(_field.IsStatic ? null : obj));
    }
}

namespace Java.Interop
{
    // Names the Java method that a .NET method is exported as (the page calls it by this name).
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Java.Net
{
    // welviRel.Droid imports the namespace and uses nothing from it.
    internal sealed class NamespaceMarker { }
}
