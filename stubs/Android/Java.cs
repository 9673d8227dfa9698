// Stand-in for the Java side of Xamarin.Android (Java.Lang, Java.Lang.Reflect, Java.Interop): the
// base object, runnables, the exceptions the app catches and a class look-up that holds no hidden
// framework class.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable(Action handler) => this.handler = handler;

        public void Run() => handler();
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message)
        {
        }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }

    public class IllegalAccessException : Exception
    {
    }

    public class IllegalArgumentException : Exception
    {
    }

    public sealed class Class : Object
    {
        Class()
        {
        }

        /// <summary>The stand-in has no hidden framework classes: every look-up fails as for a missing class.</summary>
        public static Class ForName(string className) => throw new ClassNotFoundException(className);

        public Reflect.Field GetField(string name) => throw new NoSuchFieldException(name);
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Object
    {
        Field()
        {
        }

        public bool Accessible { get; set; }

        public bool GetBoolean(object obj) => throw new IllegalAccessException();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
