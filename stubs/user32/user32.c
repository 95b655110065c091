/* Stand-in for Windows' user32.dll under Mono: only the two calls that HowToFishDirect makes to
   drag its borderless window. Windows' moving of windows is not rebuilt; SendMessage prints
   what it was given. */
#include <stdio.h>

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int Msg, int wParam, int lParam)
{
    printf("[user32] SendMessage(hWnd=%p, Msg=0x%X, wParam=%d, lParam=%d)\n", hWnd, Msg, wParam, lParam);
    fflush(stdout);
    return 0;
}
