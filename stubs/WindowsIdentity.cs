// Stand-in for the Windows identity types, which throw PlatformNotSupportedException on this host:
// the administrator role is held when the process is privileged.
namespace System.Security.Principal
{
    internal enum WindowsBuiltInRole
    {
        Administrator = 544
    }

    internal class WindowsIdentity
    {
        public static WindowsIdentity GetCurrent()
        {
            return new WindowsIdentity();
        }
    }

    internal class WindowsPrincipal
    {
        public WindowsPrincipal(WindowsIdentity identity)
        {
        }

        public bool IsInRole(WindowsBuiltInRole role)
        {
            return role == WindowsBuiltInRole.Administrator && Environment.IsPrivilegedProcess;
        }
    }
}
