// Stand-in for MiniRpcLib (dev.wildbook.libminirpc): types the mod uses.
namespace MiniRpcLib { }
namespace MiniRpcLib.Action { }
namespace MiniRpcLib
{
    public static class MiniRpc { }
    public class MiniRpcInstance { }
    public enum Target { Server, Client }
}
namespace MiniRpcLib.Action
{
    public interface IRpcAction<T> { }
}
