/*
 * Stand-in for the Windows user32.dll calls that ActApplication makes (stubs/win32).
 * Built by gcc into libuser32.so and reached through <dllmap>. No other process's
 * window can be reached here, and Mono's own X11 driver runs the windows, so these
 * calls are plain: they answer as Windows does when there is nothing to do, but for
 * ShowWindow and DestroyWindow of the splash window.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

typedef struct { void *hwnd; uint32_t message; uintptr_t wparam; intptr_t lparam; uint32_t time; int32_t x, y; } MSG;

int SystemParametersInfoW(uint32_t action, uint32_t param, void *pv, uint32_t winini) { return 1; }
int SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t winini) { return 1; }
intptr_t SendMessageW(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
/* Under Mono a window handle is its X11 client window, inside a frame window that Mono made
   for it, and Mono's own calls fail on a plain NativeWindow: ShowWindow maps both windows and
   DestroyWindow hides the frame (Mono may still touch it) and destroys the client window,
   through a display connection of this library's own. */
static void *display;
static int (*query_tree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned *);
static int (*map)(void *, unsigned long), (*unmap)(void *, unsigned long), (*destroy)(void *, unsigned long);
static int (*flush)(void *), (*xfree)(void *);

static unsigned long frame(void *hwnd)
{
    unsigned long root, parent, *children;
    unsigned n;
    void *x11;
    if (display == NULL && (x11 = dlopen("libX11.so.6", RTLD_NOW)) != NULL) {
        void *(*open_display)(const char *) = dlsym(x11, "XOpenDisplay");
        query_tree = dlsym(x11, "XQueryTree");
        map = dlsym(x11, "XMapWindow");
        unmap = dlsym(x11, "XUnmapWindow");
        destroy = dlsym(x11, "XDestroyWindow");
        flush = dlsym(x11, "XFlush");
        xfree = dlsym(x11, "XFree");
        display = open_display(NULL);
    }
    if (display == NULL || !query_tree(display, (uintptr_t)hwnd, &root, &parent, &children, &n))
        return 0;
    if (children != NULL)
        xfree(children);
    return parent;
}

int ShowWindow(void *hwnd, int cmd)
{
    unsigned long parent = cmd != 0 ? frame(hwnd) : 0;
    if (parent != 0) {
        map(display, parent);
        map(display, (uintptr_t)hwnd);
        flush(display);
    }
    return 0;
}

int DestroyWindow(void *hwnd)
{
    unsigned long parent = frame(hwnd);
    if (parent != 0) {
        unmap(display, parent);
        destroy(display, (uintptr_t)hwnd);
        flush(display);
    }
    return parent != 0;
}
/* No message queue of its own: the loop that asks ends at once, as on WM_QUIT. */
int GetMessageW(MSG *msg, void *hwnd, uint32_t min, uint32_t max) { memset(msg, 0, sizeof *msg); return 0; }
int GetMessage(MSG *msg, void *hwnd, uint32_t min, uint32_t max) { return GetMessageW(msg, hwnd, min, max); }
int TranslateMessage(const MSG *msg) { return 0; }
intptr_t DispatchMessageW(const MSG *msg) { return 0; }
intptr_t DispatchMessage(const MSG *msg) { return 0; }
/* Mono sends no WM_PAINT to a window that it did not map itself, so no painting comes here. */
void *BeginPaint(void *hwnd, void *ps) { return 0; }
int EndPaint(void *hwnd, const void *ps) { return 1; }
