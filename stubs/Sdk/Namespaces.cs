// Stand-in for third-party namespaces that files import but whose types they don't use.
namespace P31RestKit { internal static class Empty { } }
namespace PaperPlaneTools { internal static class Empty { } }
namespace HydraFramework.Components { internal static class Empty { } }
namespace Logic { internal static class Empty { } }
