// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass) and the Java classes
// src/ reaches through it, written as C# classes of the same names: com.tsw.zipper (zip and unzip,
// for real) and com.unity3d.player.UnityPlayer's activity and package manager (no other app is
// installed unless the host installs one).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Calls made through the bridge are answered by reflection on C# classes: AndroidJavaClass
    /// looks its Java class name up as a C# type in the loaded assemblies, and lookup or call
    /// failures come back as AndroidJavaException with a Java-style message.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal object obj;
        internal Type type;

        internal AndroidJavaObject(object o)
        {
            obj = o;
            type = o?.GetType();
        }

        public T Call<T>(string methodName, params object[] args) => Wrap<T>(Invoke(obj, methodName, args));
        public void Call(string methodName, params object[] args) => Invoke(obj, methodName, args);
        public void CallStatic(string methodName, params object[] args) => Invoke(null, methodName, args);

        public T GetStatic<T>(string fieldName) =>
            Wrap<T>(type.GetField(fieldName, BindingFlags.Static | BindingFlags.Public)?.GetValue(null)
                    ?? throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName));

        /// <summary>
        /// Dispose does nothing here, while Unity's releases the Java reference.
        /// </summary>
        public void Dispose() { }

        object Invoke(object target, string methodName, object[] args)
        {
            var a = args.Select(x => x is AndroidJavaObject j ? j.obj : x).ToArray();
            // Methods are matched by name and argument count only, not by the JNI signature Unity
            // builds from the argument types.
            var m = type.GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == a.Length)
                    ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException?.Message); }
        }

        static T Wrap<T>(object r) => r == null ? default : typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(r) : (T)r;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null) =>
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                   ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}

namespace com.tsw
{
    public static class zipper
    {
        public static void unzip(string zipFile, string location) => ZipFile.ExtractToDirectory(zipFile, location, true);

        public static void zip(string zipFile, string[] files)
        {
            using var z = ZipFile.Open(zipFile, ZipArchiveMode.Create);
            foreach (var f in files) z.CreateEntryFromFile(f, Path.GetFileName(f));
        }
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace android.app
{
    public class Activity
    {
        readonly android.content.pm.PackageManager packageManager = new android.content.pm.PackageManager();
        /// <summary>The packages started, for the host to read.</summary>
        public readonly List<string> started = new List<string>();
        public android.content.pm.PackageManager getPackageManager() => packageManager;

        public void startActivity(android.content.Intent intent)
        {
            if (intent == null) throw new NullReferenceException("java.lang.NullPointerException: Attempt to invoke startActivity with a null Intent");
            started.Add(intent.package);
            Console.WriteLine("startActivity " + intent.package);
        }
    }
}

namespace android.content
{
    public class Intent
    {
        public string package;
    }
}

namespace android.content.pm
{
    public class PackageManager
    {
        /// <summary>Host: the apps installed beside this one.</summary>
        public readonly HashSet<string> installed = new HashSet<string>();
        public Intent getLaunchIntentForPackage(string packageName) => installed.Contains(packageName) ? new Intent { package = packageName } : null;
    }
}
