// Stand-in for the game engine's bridge to Java objects on Android. There is no Java VM here, so, as
// the engine does off Android, making an AndroidJavaObject or AndroidJavaClass throws (callers catch
// it and fall back).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) => throw new PlatformNotSupportedException("AndroidJavaObject is only supported on Android (" + className + ")");
        protected AndroidJavaObject() { }
        public T Call<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
        public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
        public T Get<T>(string fieldName) => throw new PlatformNotSupportedException();
        public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw new PlatformNotSupportedException("AndroidJavaClass is only supported on Android (" + className + ")");
    }
}
