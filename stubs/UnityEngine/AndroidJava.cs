// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject and AndroidJavaClass). There is no
// Java VM here: a Java class is the C# class whose full name is the Java class's name, and its
// members are reached by name.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic;
        protected object instance;
        protected Type type;

        protected AndroidJavaObject() { }

        AndroidJavaObject(object instance)
        {
            this.instance = instance;
            type = instance.GetType();
        }

        public void Call(string methodName, params object[] args) { Invoke(BindingFlags.Instance, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(BindingFlags.Instance, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(BindingFlags.Static, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(BindingFlags.Static, methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            FieldInfo field = type.GetField(fieldName, BindingFlags.Static | Members);
            return Wrap<T>(field != null ? field.GetValue(null) : type.GetProperty(fieldName, BindingFlags.Static | Members).GetValue(null));
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose releases the reference the object holds
        /// on the Java side.
        /// </summary>
        public void Dispose() { }

        object Invoke(BindingFlags kind, string methodName, object[] args)
        {
            object[] values = args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();
            // Takes the first method with that name and argument count and ignores the argument
            // types, while Unity picks the Java method by the signature it builds from those
            // types.
            MethodInfo method = type.GetMethods(kind | Members).First(m => m.Name == methodName && m.GetParameters().Length == values.Length);
            try
            {
                return method.Invoke(kind == BindingFlags.Static ? null : instance, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
        }
    }
}
