// Stand-in for Unity's Android Java bridge: no Java runtime is behind it; calls reach nothing, return empty objects, and runnables run at once.
namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args)
		{
			foreach (object a in args) (a as AndroidJavaRunnable)?.Invoke();
		}
		public T Call<T>(string methodName, params object[] args) => Result<T>();
		public T GetStatic<T>(string fieldName) => Result<T>();
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>();
		static T Result<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
