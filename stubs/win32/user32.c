/*
 * Stand-in for the Windows user32.dll calls that ActApplication makes (stubs/win32).
 * Built by gcc into libuser32.so and reached through <dllmap>. No other process's
 * window can be reached here, and Mono's own X11 driver runs the windows, so these
 * calls are plain: they answer as Windows does when there is nothing to do, but for
 * the splash window's: ShowWindow, its paint message and DestroyWindow.
 */
#define _GNU_SOURCE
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
static int (*get_geometry)(void *, unsigned long, unsigned long *, int *, int *, unsigned *, unsigned *, unsigned *, unsigned *);
static void *unpainted;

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
        get_geometry = dlsym(x11, "XGetGeometry");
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
        unpainted = hwnd;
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
/* The one message queued here is the WM_PAINT of a window that ShowWindow has just shown and
   BeginPaint has not yet painted; with none, the loop that asks ends at once, as on WM_QUIT. */
int GetMessageW(MSG *msg, void *hwnd, uint32_t min, uint32_t max)
{
    memset(msg, 0, sizeof *msg);
    if (unpainted == NULL || (hwnd != NULL && hwnd != unpainted))
        return 0;
    msg->hwnd = unpainted;
    msg->message = 0x000F;
    return 1;
}
int GetMessage(MSG *msg, void *hwnd, uint32_t min, uint32_t max) { return GetMessageW(msg, hwnd, min, max); }
int TranslateMessage(const MSG *msg) { return 0; }
/* The window procedure of a Windows Forms window under Mono is managed code:
   System.Windows.Forms.NativeWindow.WndProc(hwnd, msg, wparam, lparam), reached through
   Mono's embedding calls in this process. */
intptr_t DispatchMessageW(const MSG *msg)
{
    void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
    void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *(*invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *(*unbox)(void *) = dlsym(RTLD_DEFAULT, "mono_object_unbox");
    void *image = image_loaded != NULL ? image_loaded("System.Windows.Forms") : NULL;
    void *cls = image != NULL ? class_from_name(image, "System.Windows.Forms", "NativeWindow") : NULL;
    void *method = cls != NULL ? method_from_name(cls, "WndProc", 4) : NULL;
    void *hwnd = msg->hwnd, *exception = NULL, *result;
    int32_t message = msg->message;
    uintptr_t wparam = msg->wparam;
    intptr_t lparam = msg->lparam;
    void *args[] = { &hwnd, &message, &wparam, &lparam };
    if (method == NULL || (result = invoke(method, NULL, args, &exception)) == NULL || exception != NULL)
        return 0;
    return *(intptr_t *)unbox(result);
}
intptr_t DispatchMessage(const MSG *msg) { return DispatchMessageW(msg); }
/* Under Mono, Graphics.FromHdc takes a libgdiplus graphics for its "HDC". BeginPaint gives one
   on a bitmap of the window's size, which takes the drawing at once (on the X11 window itself it
   would wait for a flush that the caller never asks for), and EndPaint copies it onto the window.
   The bitmap is kept: the caller's graphics on it may outlive the paint. */
typedef struct { void *hdc; int32_t erase, left, top, right, bottom, restore, inc_update; uint8_t reserved[32]; } PAINTSTRUCT;
static void *bitmap;

static void *gdiplus(const char *name)
{
    static void *library;
    if (library == NULL)
        library = dlopen("libgdiplus.so.0", RTLD_NOW);
    return library != NULL ? dlsym(library, name) : NULL;
}

void *BeginPaint(void *hwnd, PAINTSTRUCT *ps)
{
    int (*create_bitmap)(int, int, int, int, void *, void **) = gdiplus("GdipCreateBitmapFromScan0");
    int (*image_graphics)(void *, void **) = gdiplus("GdipGetImageGraphicsContext");
    unsigned long root;
    int x, y;
    unsigned width, height, border, depth;
    memset(ps, 0, sizeof *ps);
    if (hwnd == unpainted)
        unpainted = NULL;
    if (create_bitmap == NULL || image_graphics == NULL || frame(hwnd) == 0
        || !get_geometry(display, (uintptr_t)hwnd, &root, &x, &y, &width, &height, &border, &depth)
        || create_bitmap(width, height, 0, 0x26200A /* PixelFormat32bppARGB */, NULL, &bitmap) != 0
        || image_graphics(bitmap, &ps->hdc) != 0)
        return ps->hdc = NULL;
    ps->right = width;
    ps->bottom = height;
    return ps->hdc;
}

int EndPaint(void *hwnd, const PAINTSTRUCT *ps)
{
    int (*from_drawable)(unsigned long, void *, void **) = gdiplus("GdipCreateFromXDrawable_linux");
    int (*draw)(void *, void *, int, int) = gdiplus("GdipDrawImageI");
    int (*delete_graphics)(void *) = gdiplus("GdipDeleteGraphics");
    void *window;
    if (ps->hdc == NULL)
        return 1;
    if (from_drawable != NULL && from_drawable((uintptr_t)hwnd, display, &window) == 0) {
        draw(window, bitmap, 0, 0);
        delete_graphics(window);
    }
    delete_graphics(ps->hdc);
    flush(display);
    return 1;
}
