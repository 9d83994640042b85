/*
 * Stand-in for the Win32 functions the library calls in user32.dll, dwmapi.dll, gdi32.dll
 * (CreateDC, DeleteDC) and kernel32.dll (GlobalMemoryStatus), which do not exist off Windows. Built into
 * libwin32.so next to the library; System_Extension_Library.dll.config points Mono at it. It
 * answers plainly as a desktop with no other windows would: every point is on the desktop
 * window, whose rectangle is the X screen's; composition is on; memory figures come from
 * /proc/meminfo; SendInput takes the inputs it is given and counts them.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void *HANDLE;
typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int fIcon, xHotspot, yHotspot; HANDLE hbmMask, hbmColor; } ICONINFO;
typedef struct { int left, right, top, bottom; } MARGINS;
typedef struct {
    uint32_t length, load, totalPhys, availPhys, totalPageFile, availPageFile, totalVirtual, availVirtual;
} MEMORYSTATUS;

#define DESKTOP ((HANDLE)(intptr_t)0x10010)
#define ICON_MAGIC 0x49434f4e

typedef struct { int magic; ICONINFO info; } ICON;

static long inputs_sent;

/* The size of the default X screen, read through libX11 when a display is open. */
static int screen_size(int *width, int *height)
{
    void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
    void *(*open)(const char *);
    int (*screen)(void *), (*w)(void *, int), (*h)(void *, int), (*close)(void *);
    void *display;
    *width = *height = 0;
    if (!x11) return 0;
    open = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
    screen = (int (*)(void *))dlsym(x11, "XDefaultScreen");
    w = (int (*)(void *, int))dlsym(x11, "XDisplayWidth");
    h = (int (*)(void *, int))dlsym(x11, "XDisplayHeight");
    close = (int (*)(void *))dlsym(x11, "XCloseDisplay");
    if (!open || !screen || !w || !h || !close || !(display = open(NULL))) return 0;
    *width = w(display, screen(display));
    *height = h(display, screen(display));
    close(display);
    return 1;
}

/* user32 */

HANDLE GetDesktopWindow(void) { return DESKTOP; }

HANDLE WindowFromPoint(POINT point) { (void)point; return DESKTOP; }

HANDLE GetAncestor(HANDLE hwnd, unsigned flags) { (void)flags; return hwnd; }

HANDLE GetForegroundWindow(void) { return DESKTOP; }

int SetForegroundWindow(HANDLE hwnd) { return hwnd == DESKTOP; }

int GetWindowRect(HANDLE hwnd, RECT *rect)
{
    int width, height;
    if (hwnd != DESKTOP || !screen_size(&width, &height)) return 0;
    rect->left = rect->top = 0;
    rect->right = width;
    rect->bottom = height;
    return 1;
}

int InvalidateRect(HANDLE hwnd, const RECT *rect, int erase)
{
    (void)hwnd; (void)rect; (void)erase;
    return 1;
}

/* An icon made here returns its own info; any other handle is taken as an icon whose image it is. */
int GetIconInfo(HANDLE icon, ICONINFO *info)
{
    ICON *own = (ICON *)icon;
    if (!icon) return 0;
    if (own->magic == ICON_MAGIC) {
        *info = own->info;
    } else {
        memset(info, 0, sizeof *info);
        info->fIcon = 1;
        info->hbmColor = icon;
    }
    return 1;
}

HANDLE CreateIconIndirect(const ICONINFO *info)
{
    ICON *icon = malloc(sizeof *icon);
    icon->magic = ICON_MAGIC;
    icon->info = *info;
    return icon;
}

unsigned SendInput(unsigned count, const void *inputs, int size)
{
    (void)inputs; (void)size;
    inputs_sent += count;
    return count;
}

/* dwmapi */

int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 1;
    return 0;
}

int DwmExtendFrameIntoClientArea(HANDLE hwnd, const MARGINS *margins)
{
    return hwnd && margins ? 0 : (int)0x80070057; /* E_INVALIDARG */
}

/* gdi32: a device context stands for the device it was made for. */
HANDLE CreateDC(const char *driver, const char *device, const char *output, const void *mode)
{
    static intptr_t next = 0x100;
    (void)driver; (void)device; (void)output; (void)mode;
    return (HANDLE)(next++);
}

int DeleteDC(HANDLE dc)
{
    return dc != 0;
}

/* kernel32 */

static uint32_t clamp32(unsigned long long v) { return v > 0xFFFFFFFFull ? 0xFFFFFFFFu : (uint32_t)v; }

void GlobalMemoryStatus(MEMORYSTATUS *status)
{
    unsigned long long total = 0, avail = 0, swapTotal = 0, swapFree = 0, vm = 0, kb;
    char key[64];
    FILE *f = fopen("/proc/meminfo", "r");
    if (f) {
        while (fscanf(f, "%63s %llu kB\n", key, &kb) == 2) {
            if (!strcmp(key, "MemTotal:")) total = kb * 1024;
            else if (!strcmp(key, "MemAvailable:")) avail = kb * 1024;
            else if (!strcmp(key, "SwapTotal:")) swapTotal = kb * 1024;
            else if (!strcmp(key, "SwapFree:")) swapFree = kb * 1024;
        }
        fclose(f);
    }
    f = fopen("/proc/self/status", "r");
    if (f) {
        char line[256];
        while (fgets(line, sizeof line, f))
            if (sscanf(line, "VmSize: %llu kB", &kb) == 1) vm = kb * 1024;
        fclose(f);
    }
    status->length = sizeof *status;
    status->load = total ? (uint32_t)(100 - avail * 100 / total) : 0;
    status->totalPhys = clamp32(total);
    status->availPhys = clamp32(avail);
    status->totalPageFile = clamp32(total + swapTotal);
    status->availPageFile = clamp32(avail + swapFree);
    status->totalVirtual = 0xFFFFFFFFu;
    status->availVirtual = clamp32(vm < 0xFFFFFFFFull ? 0xFFFFFFFFull - vm : 0);
}
