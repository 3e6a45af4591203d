// Stand-in for Unity's JNI bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy). A Java
// class name resolves to the stand-in class of that full name in stubs/; a method is found by name
// and argument types; Java calls back into an AndroidJavaProxy by method name. Boxed Integer and
// Long values, enum constants and lists answer intValue, longValue, ordinal, size and get.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly object instance;
        internal readonly Type type;

        /// <summary>
        /// Wraps an existing C# object. The stub has no public constructor, whereas Unity's
        /// AndroidJavaObject is built from a Java class name and constructor arguments.
        /// </summary>
        internal AndroidJavaObject(object instance, Type type = null)
        {
            this.instance = instance;
            this.type = type ?? instance.GetType();
        }

        public void Call(string methodName, params object[] args) => Jni.Invoke(instance, type, methodName, args);
        public T Call<T>(string methodName, params object[] args) => Jni.ToCSharp<T>(Jni.Invoke(instance, type, methodName, args));

        /// <summary>
        /// Does nothing here, unlike Unity, where Dispose releases the underlying Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null, Jni.FindClass(className))
        {
        }

        /// <summary>
        /// Only the generic form exists here, whereas Unity also has a CallStatic that returns
        /// nothing.
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);

        public T GetStatic<T>(string fieldName)
        {
            var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)
                ?? throw new MissingFieldException(type.FullName, fieldName);
            return Jni.ToCSharp<T>(field.GetValue(null));
        }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface) => this.javaInterface = new AndroidJavaClass(javaInterface);

        /// <summary>Java's call of an interface method, answered by this object's method of that name.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args ??= Array.Empty<object>();
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new MissingMethodException("No such proxy method: " + GetType().Name + "." + methodName);
            var parameters = method.GetParameters();
            var converted = args.Select((a, i) => parameters[i].ParameterType == typeof(AndroidJavaObject) && a != null
                ? new AndroidJavaObject(a) : a).ToArray();
            var result = Jni.Call(method, this, converted);
            return result == null ? null : new AndroidJavaObject(result);
        }
    }

    internal static class Jni
    {
        /// <summary>
        /// A class name that matches no loaded type throws TypeLoadException here, while Unity
        /// throws AndroidJavaException.
        /// </summary>
        public static Type FindClass(string className) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
            ?? throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);

        public static object Invoke(object instance, Type type, string methodName, object[] args)
        {
            args ??= Array.Empty<object>();
            var flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (var method in type.GetMethods(flags).Where(m => m.Name == methodName))
            {
                var parameters = method.GetParameters();
                if (parameters.Length != args.Length) continue;
                var converted = new object[args.Length];
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                    fits = TryToJava(args[i], parameters[i].ParameterType, out converted[i]);
                if (fits) return Call(method, instance, converted);
            }
            switch (methodName)
            {
                case "intValue" when instance is int || instance is long: return Convert.ToInt32(instance);
                case "longValue" when instance is int || instance is long: return Convert.ToInt64(instance);
                case "ordinal" when instance is Enum: return Convert.ToInt32(instance);
                case "size" when instance is IList list: return list.Count;
                case "get" when instance is IList list && args.Length == 1: return list[(int)args[0]];
                case "toString" when instance != null && args.Length == 0: return instance.ToString();
            }
            // A method that cannot be found throws MissingMethodException here, while Unity throws
            // AndroidJavaException.
            throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
        }

        public static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static bool TryToJava(object arg, Type parameter, out object value)
        {
            value = arg;
            switch (arg)
            {
                case null:
                    return !parameter.IsValueType;
                case AndroidJavaObject obj:
                    value = obj.instance;
                    return obj.instance == null || parameter.IsInstanceOfType(obj.instance);
                case AndroidJavaProxy proxy when parameter.IsInterface && proxy.javaInterface.type == parameter:
                    value = JavaInterface.Create(parameter, proxy);
                    return true;
                default:
                    return parameter.IsInstanceOfType(arg);
            }
        }

        public static T ToCSharp<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return value == null ? default : (T)(object)(value as AndroidJavaObject ?? new AndroidJavaObject(value));
            if (value is AndroidJavaObject obj) value = obj.instance;
            return value == null ? default : (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>The Java-side object of an interface that an AndroidJavaProxy implements.</summary>
    public class JavaInterface : DispatchProxy
    {
        private AndroidJavaProxy proxy;

        internal static object Create(Type interfaceType, AndroidJavaProxy proxy)
        {
            var created = DispatchProxy.Create(interfaceType, typeof(JavaInterface));
            ((JavaInterface)created).proxy = proxy;
            return created;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var result = proxy.Invoke(targetMethod.Name, args);
            return targetMethod.ReturnType == typeof(void) || result == null ? null : result.instance;
        }
    }
}
