/*
 * Stand-in for the Windows user32.dll calls that ActApplication makes (stubs/win32).
 * Built by gcc into libuser32.so and reached through <dllmap>. No other process's
 * window can be reached here, and Mono's own X11 driver runs the windows, so these
 * calls are plain: they answer as Windows does when there is nothing to do.
 */
#include <stdint.h>
#include <string.h>

typedef struct { void *hwnd; uint32_t message; uintptr_t wparam; intptr_t lparam; uint32_t time; int32_t x, y; } MSG;

int SystemParametersInfoW(uint32_t action, uint32_t param, void *pv, uint32_t winini) { return 1; }
int SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t winini) { return 1; }
intptr_t SendMessageW(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
int ShowWindow(void *hwnd, int cmd) { return 0; }
/* No message queue of its own: the loop that asks ends at once, as on WM_QUIT. */
int GetMessageW(MSG *msg, void *hwnd, uint32_t min, uint32_t max) { memset(msg, 0, sizeof *msg); return 0; }
int GetMessage(MSG *msg, void *hwnd, uint32_t min, uint32_t max) { return GetMessageW(msg, hwnd, min, max); }
int TranslateMessage(const MSG *msg) { return 0; }
intptr_t DispatchMessageW(const MSG *msg) { return 0; }
intptr_t DispatchMessage(const MSG *msg) { return 0; }
void *BeginPaint(void *hwnd, void *ps) { return 0; }
int EndPaint(void *hwnd, const void *ps) { return 1; }
