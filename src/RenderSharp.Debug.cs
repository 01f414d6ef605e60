using UnityEngine;

namespace RenderSharp
{
	/// <summary>
	/// The project's log wrapper. Scripts reach it through "using Debug = RenderSharp.Debug;" or
	/// by its full name, and every call is handed on to the engine's console log unchanged.
	/// BralaVel.Debug is the same wrapper under another name.
	/// </summary>
	public class Debug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void Log(object message, Object context)
		{
			UnityEngine.Debug.Log(message, context);
		}

		public static void LogWarning(object message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogWarning(object message, Object context)
		{
			UnityEngine.Debug.LogWarning(message, context);
		}

		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void LogError(object message, Object context)
		{
			UnityEngine.Debug.LogError(message, context);
		}
	}
}
