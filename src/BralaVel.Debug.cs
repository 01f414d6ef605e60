namespace BralaVel
{
	/// <summary>
	/// The project's log wrapper under the name that some scripts use (BralaVel.Debug.Log, ...).
	/// It is RenderSharp.Debug: the static Log, LogWarning and LogError are inherited from it.
	/// </summary>
	public class Debug : RenderSharp.Debug
	{
	}
}
