/*
 * Declares three P/Invoke entry points of the library named by DNAConstants.USER32: finding a
 * window by class or title, sending a message to a window, and setting how a window is shown.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVEVO.Vision.Dirctr.DNA.Common
{
    /// <summary>
    /// The window manager's calls that the console host uses.
    /// </summary>
    public static class DLLImports
    {
        [DllImport(DNAConstants.USER32)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport(DNAConstants.USER32)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

        [DllImport(DNAConstants.USER32)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
