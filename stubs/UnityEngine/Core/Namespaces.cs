// Stand-in for game engine namespaces that files of the project name in `using` lines while calling
// nothing in them. A namespace exists only through a type, so each holds one of the engine's types of
// that namespace, with no member (none is called).
namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.Internal { public sealed class DefaultValueAttribute : System.Attribute { } }
namespace UnityEngine.PlayerLoop { public struct TimeUpdate { } }
namespace UnityEngine.Networking { public class UnityWebRequest { } }
namespace UnityEngine.Networking.NetworkSystem { public class StringMessage { } }
namespace UnityEngine.SocialPlatforms.Impl { public class UserProfile { } }
