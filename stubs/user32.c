/*
 * user32.c - a stand-in for Windows' user32.dll on Linux/Mono (built as libuser32.so).
 *
 * 1. Low-level keyboard hook (WH_KEYBOARD_LL = 13) for the HookManager:
 *      SetWindowsHookEx (also as SetWindowsHookExW/A), UnhookWindowsHookEx, CallNextHookEx.
 *    SetWindowsHookEx opens its own X display ($DISPLAY), selects XInput2 raw key
 *    press/release events on the root window for all master devices and starts a thread.
 *    The thread maps each X keycode (group 0, level 0 keysym) to a Windows virtual-key
 *    code (letters, digits, arrows, Return, space, Tab, Escape, Delete, BackSpace, F1-F12,
 *    left/right Control, Shift, Alt and Super; other keys are skipped) and calls
 *    proc(HC_ACTION, WM_KEYDOWN or WM_KEYUP, &KBDLLHOOKSTRUCT) on that thread.  X reports
 *    extra releases of keys already up (xdotool causes them); those are dropped.
 *    It polls the X connection with a 50 ms timeout and ends when unhooked or when
 *    mono_runtime_is_shutting_down() (looked up with dlsym) says Mono is exiting; Mono
 *    would otherwise wait forever at exit for this thread once it has run managed code.
 *    UnhookWindowsHookEx never joins a thread that is inside the callback (the callback may
 *    be waiting on the very thread that unhooks); that thread then cleans up after itself.
 *
 * 2. Mono's own fallback.  When no user32 library is found, Mono (native-library.c, last
 *    probing step) loads libMonoSupportW.so for "user32"/"user32.dll"/"kernel32.dll"/
 *    "kernel".  Its user32 functions are FindWindowExW, GetWindowLongA, SendMessageA and
 *    SetWindowPos.  Because this library now answers for user32, those four are exported
 *    here too and forwarded at call time (dlopen "libMonoSupportW.so" + dlsym), so they
 *    behave exactly as before.  All other user32 imports in Mono's assemblies are on
 *    Windows-only code paths and were already EntryPointNotFound with the fallback.
 * 3. DestroyIcon for FileIconHelper: the icons that the shell32 stand-in hands out are
 *    libgdiplus bitmaps, so destroying one disposes that bitmap.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <X11/XKBlib.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XInput2.h>

#define WH_KEYBOARD_LL 13
#define HC_ACTION      0
#define WM_KEYDOWN     0x100
#define WM_KEYUP       0x101
#define LLKHF_EXTENDED 0x01
#define LLKHF_UP       0x80
#define POLL_MS        50

typedef intptr_t (*HookProc)(int code, intptr_t wparam, intptr_t lparam);

typedef struct {
    uint32_t vkCode, scanCode, flags, time;
    uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

typedef struct Hook {
    HookProc proc;
    Display *dpy;
    int xi_opcode;
    pthread_t thread;
    int stop;          /* set by UnhookWindowsHookEx */
    int in_callback;   /* thread is inside proc */
    int self_free;     /* unhooked during a callback: the thread frees the hook */
    unsigned char down[256];   /* keycodes seen pressed, to drop repeated releases */
    struct Hook *next;
} Hook;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;   /* guards hooks and flags */
static pthread_once_t once = PTHREAD_ONCE_INIT;
static Hook *hooks;
static int (*shutting_down)(void);

static void init(void)
{
    XInitThreads();
    shutting_down = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
}

static int mono_exiting(void)
{
    return shutting_down && shutting_down();
}

static const struct { KeySym sym; uint8_t vk, ext; } keys[] = {
    { XK_Left, 0x25, 1 }, { XK_Up, 0x26, 1 }, { XK_Right, 0x27, 1 }, { XK_Down, 0x28, 1 },
    { XK_Return, 0x0D, 0 }, { XK_space, 0x20, 0 }, { XK_Tab, 0x09, 0 },
    { XK_Escape, 0x1B, 0 }, { XK_Delete, 0x2E, 1 }, { XK_BackSpace, 0x08, 0 },
    { XK_Control_L, 0xA2, 0 }, { XK_Control_R, 0xA3, 1 },
    { XK_Shift_L, 0xA0, 0 }, { XK_Shift_R, 0xA1, 0 },
    { XK_Alt_L, 0xA4, 0 }, { XK_Alt_R, 0xA5, 1 }, { XK_ISO_Level3_Shift, 0xA5, 1 },
    { XK_Super_L, 0x5B, 1 }, { XK_Super_R, 0x5C, 1 },
};

/* Windows virtual-key code for a keysym, or 0 to skip the key. */
static int to_vk(KeySym ks, int *ext)
{
    size_t i;
    *ext = 0;
    if (ks >= XK_a && ks <= XK_z)
        return 0x41 + (ks - XK_a);
    if (ks >= XK_A && ks <= XK_Z)
        return 0x41 + (ks - XK_A);
    if (ks >= XK_0 && ks <= XK_9)
        return 0x30 + (ks - XK_0);
    if (ks >= XK_F1 && ks <= XK_F12)
        return 0x70 + (ks - XK_F1);
    for (i = 0; i < sizeof keys / sizeof keys[0]; i++)
        if (keys[i].sym == ks) {
            *ext = keys[i].ext;
            return keys[i].vk;
        }
    return 0;
}

static void free_hook(Hook *h)
{
    XCloseDisplay(h->dpy);
    free(h);
}

/* Handles one X event; returns 0 once the hook should stop. */
static int handle_event(Hook *h, XEvent *ev)
{
    XGenericEventCookie *c = &ev->xcookie;
    KBDLLHOOKSTRUCT kbd = { 0 };
    int vk = 0, ext = 0, up = 0, go;

    if (c->type != GenericEvent || c->extension != h->xi_opcode || !XGetEventData(h->dpy, c))
        return 1;
    if (c->evtype == XI_RawKeyPress || c->evtype == XI_RawKeyRelease) {
        XIRawEvent *re = c->data;
        KeyCode kc = (KeyCode)re->detail;
        up = c->evtype == XI_RawKeyRelease;
        /* the server reports a release even for a key already up (xdotool does that) */
        if (!up || h->down[kc])
            vk = to_vk(XkbKeycodeToKeysym(h->dpy, kc, 0, 0), &ext);
        h->down[kc] = !up;
        kbd.vkCode = vk;
        kbd.scanCode = re->detail - 8;
        kbd.flags = (ext ? LLKHF_EXTENDED : 0) | (up ? LLKHF_UP : 0);
        kbd.time = (uint32_t)re->time;
    }
    XFreeEventData(h->dpy, c);
    if (!vk)
        return 1;

    pthread_mutex_lock(&lock);
    go = !h->stop && !mono_exiting();
    h->in_callback = go;
    pthread_mutex_unlock(&lock);
    if (!go)
        return 0;
    h->proc(HC_ACTION, up ? WM_KEYUP : WM_KEYDOWN, (intptr_t)&kbd);
    pthread_mutex_lock(&lock);
    h->in_callback = 0;
    go = !h->stop;
    pthread_mutex_unlock(&lock);
    return go;
}

static void *hook_thread(void *arg)
{
    Hook *h = arg;
    struct pollfd pfd = { ConnectionNumber(h->dpy), POLLIN, 0 };
    XEvent ev;
    int run = 1, self_free;

    while (run) {
        while (run && XPending(h->dpy)) {
            XNextEvent(h->dpy, &ev);
            run = handle_event(h, &ev);
        }
        pthread_mutex_lock(&lock);
        run = run && !h->stop && !mono_exiting();
        pthread_mutex_unlock(&lock);
        if (run)
            poll(&pfd, 1, POLL_MS);
    }
    pthread_mutex_lock(&lock);
    self_free = h->self_free;
    pthread_mutex_unlock(&lock);
    if (self_free)
        free_hook(h);
    return NULL;
}

void *SetWindowsHookEx(int id, HookProc proc, void *module, uint32_t thread_id)
{
    unsigned char mask_bits[XIMaskLen(XI_LASTEVENT)] = { 0 };
    XIEventMask mask = { XIAllMasterDevices, sizeof mask_bits, mask_bits };
    int major = 2, minor = 2, event, error;
    Hook *h;

    (void)module;
    (void)thread_id;
    pthread_once(&once, init);
    if (id != WH_KEYBOARD_LL || !proc || !(h = calloc(1, sizeof *h)))
        return NULL;
    h->proc = proc;
    if (!(h->dpy = XOpenDisplay(NULL))) {
        free(h);
        return NULL;
    }
    if (!XQueryExtension(h->dpy, "XInputExtension", &h->xi_opcode, &event, &error) ||
        XIQueryVersion(h->dpy, &major, &minor) != Success) {
        free_hook(h);
        return NULL;
    }
    XISetMask(mask_bits, XI_RawKeyPress);
    XISetMask(mask_bits, XI_RawKeyRelease);
    XISelectEvents(h->dpy, DefaultRootWindow(h->dpy), &mask, 1);
    XSync(h->dpy, False);

    pthread_mutex_lock(&lock);
    if (pthread_create(&h->thread, NULL, hook_thread, h) != 0) {
        pthread_mutex_unlock(&lock);
        free_hook(h);
        return NULL;
    }
    h->next = hooks;
    hooks = h;
    pthread_mutex_unlock(&lock);
    return h;
}

void *SetWindowsHookExW(int id, HookProc proc, void *module, uint32_t thread_id)
    __attribute__((alias("SetWindowsHookEx")));
void *SetWindowsHookExA(int id, HookProc proc, void *module, uint32_t thread_id)
    __attribute__((alias("SetWindowsHookEx")));

int UnhookWindowsHookEx(void *handle)
{
    Hook **p, *h = NULL;
    int busy;

    pthread_mutex_lock(&lock);
    for (p = &hooks; *p; p = &(*p)->next)
        if (*p == handle) {
            h = *p;
            *p = h->next;
            break;
        }
    if (!h) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    h->stop = 1;
    busy = h->in_callback || pthread_equal(h->thread, pthread_self());
    h->self_free = busy;
    pthread_mutex_unlock(&lock);

    if (busy) {
        pthread_detach(h->thread);   /* the thread frees h when its callback returns */
    } else {
        pthread_join(h->thread, NULL);   /* at most one poll timeout */
        free_hook(h);
    }
    return 1;
}

intptr_t CallNextHookEx(void *hook, int code, intptr_t wparam, intptr_t lparam)
{
    return 0;
}

/* ---- forwarders to Mono's libMonoSupportW.so (see the top comment) ---- */

static void *supportw(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libMonoSupportW.so", RTLD_LAZY | RTLD_LOCAL);
    return lib ? dlsym(lib, name) : NULL;
}

void *FindWindowExW(void *parent, void *child_after, const uint16_t *cls, const uint16_t *window)
{
    void *(*f)(void *, void *, const uint16_t *, const uint16_t *) = supportw("FindWindowExW");
    return f ? f(parent, child_after, cls, window) : NULL;
}

int GetWindowLongA(void *hwnd, int index)
{
    int (*f)(void *, int) = supportw("GetWindowLongA");
    return f ? f(hwnd, index) : 0;
}

intptr_t SendMessageA(void *hwnd, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    int (*f)(void *, unsigned, intptr_t, intptr_t) = supportw("SendMessageA");
    return f ? f(hwnd, msg, wparam, lparam) : 0;
}

int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned flags)
{
    int (*f)(void *, void *, int, int, int, int, unsigned) = supportw("SetWindowPos");
    return f ? f(hwnd, after, x, y, cx, cy, flags) : 0;
}

int GdipDisposeImage(void *image);

int DestroyIcon(void *icon)
{
    return icon != NULL && GdipDisposeImage(icon) == 0;
}
