/*
 * user32.c - stand-in for the Windows library user32.dll (window manager and input),
 * built as libuser32.so and reached from C# through the <dllmap> of App.config.
 *
 * What each function does here, on Linux:
 *
 * GetLastInputInfo(LASTINPUTINFO *)      LASTINPUTINFO = { uint32 cbSize; uint32 dwTime; }.
 *     No keyboard or mouse input reaches a program through this library here, so the
 *     "last input" is the moment this library was loaded. dwTime is that moment as a tick
 *     count in milliseconds truncated to 32 bits, read from CLOCK_MONOTONIC_COARSE: that
 *     is the clock Mono 6.8 reads for Environment.TickCount on Linux (checked: they agree
 *     to the millisecond, while plain CLOCK_MONOTONIC runs up to a jiffy ahead and would
 *     make (uint)Environment.TickCount - dwTime wrap around just after load).
 *     FALSE when the pointer is NULL or cbSize is not 8.
 *
 * RegisterHotKey(hWnd, id, mods, vk)     Records (hWnd,id) -> (mods,vk) in a small table.
 *     FALSE when that (hWnd,id) or that (mods,vk) is already registered, or the table is
 *     full. Nothing listens for keys here, so WM_HOTKEY is never posted.
 * UnregisterHotKey(hWnd, id)             Removes the registration; FALSE if there is none.
 *
 * SetWindowsHookEx(idHook, proc, hMod, threadId)   Keeps the hook procedure in a table and
 *     returns a non-zero handle (NULL when proc is NULL or the table is full). There is no
 *     input source here, so the hook procedure is never called.
 * UnhookWindowsHookEx(hhk)               TRUE and forgets the hook for a known handle,
 *     FALSE otherwise.
 * CallNextHookEx(hhk, nCode, wParam, lParam)   Returns 0: no other hooks exist here.
 */
#define _POSIX_C_SOURCE 200809L
#include <pthread.h>
#include <stdint.h>
#include <time.h>

typedef int BOOL;
typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;

static uint32_t tick_count(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC_COARSE, &ts);
    return (uint32_t)((uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u);
}

static uint32_t load_tick;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

__attribute__((constructor)) static void on_load(void) { load_tick = tick_count(); }

BOOL GetLastInputInfo(LASTINPUTINFO *plii)
{
    if (!plii || plii->cbSize != sizeof(LASTINPUTINFO))
        return 0;
    plii->dwTime = load_tick;
    return 1;
}

/* ---- hotkeys ---- */

#define MAX_HOTKEYS 64
static struct { int used; void *hwnd; int id; uint32_t mods, vk; } hotkeys[MAX_HOTKEYS];

BOOL RegisterHotKey(void *hWnd, int id, uint32_t fsModifiers, uint32_t vk)
{
    int i, free_slot = -1;
    BOOL ok = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (!hotkeys[i].used) {
            if (free_slot < 0)
                free_slot = i;
        } else if ((hotkeys[i].hwnd == hWnd && hotkeys[i].id == id) ||
                   (hotkeys[i].mods == fsModifiers && hotkeys[i].vk == vk)) {
            free_slot = -1;
            break;
        }
    }
    if (i == MAX_HOTKEYS && free_slot >= 0) {
        hotkeys[free_slot].used = 1;
        hotkeys[free_slot].hwnd = hWnd;
        hotkeys[free_slot].id = id;
        hotkeys[free_slot].mods = fsModifiers;
        hotkeys[free_slot].vk = vk;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

BOOL UnregisterHotKey(void *hWnd, int id)
{
    BOOL ok = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HOTKEYS; i++)
        if (hotkeys[i].used && hotkeys[i].hwnd == hWnd && hotkeys[i].id == id) {
            hotkeys[i].used = 0;
            ok = 1;
            break;
        }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ---- hooks: handle = slot index + 1 ---- */

#define MAX_HOOKS 32
static struct { int used; int idHook; void *proc; int threadId; } hooks[MAX_HOOKS];

void *SetWindowsHookEx(int idHook, void *proc, void *hMod, int threadId)
{
    void *handle = 0;
    (void)hMod;
    if (!proc)
        return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HOOKS; i++)
        if (!hooks[i].used) {
            hooks[i].used = 1;
            hooks[i].idHook = idHook;
            hooks[i].proc = proc;
            hooks[i].threadId = threadId;
            handle = (void *)(uintptr_t)(i + 1);
            break;
        }
    pthread_mutex_unlock(&lock);
    return handle;
}

BOOL UnhookWindowsHookEx(void *hhk)
{
    uintptr_t i = (uintptr_t)hhk - 1;
    BOOL ok = 0;
    pthread_mutex_lock(&lock);
    if (i < MAX_HOOKS && hooks[i].used) {
        hooks[i].used = 0;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int CallNextHookEx(void *hhk, int nCode, int wParam, void *lParam)
{
    (void)hhk; (void)nCode; (void)wParam; (void)lParam;
    return 0;
}
