// Stand-in for the Unity engine (UnityEngine): AndroidJavaObject and AndroidJavaClass, standing in
// for the Android app: a call on the activity prints one line "android: METHOD ARG ARG".
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            if (className == "activity")
                PlayerLoop.output(("android: " + methodName + " " + string.Join(" ", args ?? new object[0])).TrimEnd());
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("activity");
            return default(T);
        }
    }
}
