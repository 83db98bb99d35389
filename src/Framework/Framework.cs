// The game's Framework namespace (MakeFoodsMgr has `using Framework;`); nothing in it is used.
namespace Framework
{
    internal static class FrameworkInfo
    {
    }
}
