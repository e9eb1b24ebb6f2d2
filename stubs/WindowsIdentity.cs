// Stand-in for the Windows identity types, which throw PlatformNotSupportedException on this host:
// the administrator role is held when the process is privileged.
namespace System.Security.Principal
{
    /// <summary>
    /// The built-in roles that the code asks for.
    /// </summary>
    internal enum WindowsBuiltInRole
    {
        Administrator = 544
    }

    /// <summary>
    /// The identity of the process's user.
    /// </summary>
    internal class WindowsIdentity
    {
        public static WindowsIdentity GetCurrent()
        {
            return new WindowsIdentity();
        }
    }

    /// <summary>
    /// The roles of an identity.
    /// </summary>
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
