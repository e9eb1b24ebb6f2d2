/* Stand-in for user32.dll, the Windows window manager, built as libuser32.dll.so beside the
   program: there are no windows here, so FindWindow finds none and the others do nothing. */
#include <stdint.h>

void *FindWindow(const char *className, const char *windowName)
{
    return 0;
}

intptr_t SendMessage(void *window, uint32_t message, uintptr_t wParam, intptr_t lParam)
{
    return 0;
}

int ShowWindow(void *window, int command)
{
    return 0;
}
