// Stand-in for the engine's Android JNI bridge (AndroidJavaObject/Class/Proxy/Runnable, AndroidJNI(Helper)); engine and
// device not available, the platform is not Android: objects hold their class name, calls do nothing and answer defaults,
// except what the app reads of the device: a Java object asked for is a blank object, the package name and version are
// Application's, the locale is en_US, java.util.UUID.nameUUIDFromBytes gives the name-based UUID of the bytes.
using System;
using System.Security.Cryptography;

namespace UnityEngine
{
    /// <summary>
    /// Every call with a result goes through Answer, which looks only at the member name and the
    /// type asked for. An AndroidJavaObject result is a new object named after the member, and a
    /// string from toString is that object's stored text. For example,
    /// Call&lt;AndroidJavaObject&gt;("locale") followed by Call&lt;string&gt;("toString") gives
    /// "en_US". nameUUIDFromBytes stores the MD5 of the bytes laid out as a version 3 UUID.
    /// </summary>
    public delegate void AndroidJavaRunnable();

    public partial class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        private string m_Text;
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
        public FieldType Get<FieldType>(string fieldName) { return Answer<FieldType>(fieldName, null); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName, null); }
        private T Answer<T>(string member, object[] args)
        {
            object r = null;
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                AndroidJavaObject o = new AndroidJavaObject(member);
                if (member == "locale") o.m_Text = "en_US";
                else if (member == "nameUUIDFromBytes") o.m_Text = NameUuid((byte[])args[0]);
                r = o;
            }
            else if (typeof(T) == typeof(string))
                r = member == "getPackageName" ? Application.identifier : member == "versionName" ? Application.version : member == "toString" ? m_Text : null;
            return r == null ? default(T) : (T)r;
        }
        private static string NameUuid(byte[] name)
        {
            byte[] h = MD5.HashData(name);
            h[6] = (byte)((h[6] & 0x0f) | 0x30);
            h[8] = (byte)((h[8] & 0x3f) | 0x80);
            string x = Convert.ToHexString(h).ToLowerInvariant();
            return x.Substring(0, 8) + "-" + x.Substring(8, 4) + "-" + x.Substring(12, 4) + "-" + x.Substring(16, 4) + "-" + x.Substring(20);
        }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public partial class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
        /// <summary>Handed to Java calls as an object standing for the proxy.</summary>
        public static implicit operator AndroidJavaObject(AndroidJavaProxy proxy) { return proxy == null ? null : new AndroidJavaObject(proxy.javaInterface); }
    }

    public static partial class AndroidJNIHelper
    {
        public static bool debug { get; set; }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "", bool isStatic = false) { return IntPtr.Zero; }
        public static IntPtr GetFieldID(IntPtr javaClass, string fieldName, string signature = "", bool isStatic = false) { return IntPtr.Zero; }
        public static IntPtr GetMethodID<ReturnType>(IntPtr javaClass, string methodName, object[] args, bool isStatic) { return IntPtr.Zero; }
        /// <summary>
        /// Unlike Unity, which converts each argument into its JNI value, every slot of this array
        /// is left zeroed.
        /// </summary>
        public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args == null ? 0 : args.Length]; }
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) { return default(ArrayType); }
    }

    public partial struct jvalue { public IntPtr l; }

    public static partial class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int DetachCurrentThread() { return 0; }
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return null; }
        public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return null; }
        public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
    }
}
