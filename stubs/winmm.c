/*
 * winmm.c - a stand-in for Windows' winmm.dll on Linux/Mono (built as libwinmm.so).
 *
 * Provides the multimedia timer calls used by MultimediaTimer.cs:
 *   timeGetDevCaps  - reports a period range of 1 .. 1000000 ms.
 *   timeSetEvent    - starts a one-shot (mode 0) or periodic (mode 1) timer; each timer
 *                     gets its own detached pthread that sleeps on a condition variable
 *                     (CLOCK_MONOTONIC) and calls the callback from that thread.
 *   timeKillEvent   - marks the timer killed and wakes its thread; no callback for that
 *                     id starts afterwards.  It never waits for the thread, so it is safe
 *                     to call from inside the timer's own callback.
 *
 * A thread that has called into managed code is attached to Mono, and Mono waits for it
 * at shutdown, so every timer thread wakes at least every 50 ms and ends as soon as
 * mono_runtime_is_shutting_down() (looked up with dlsym) returns true; it checks this
 * right before every callback.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define TIMERR_NOERROR 0
#define TIMERR_NOCANDO 97
#define TIME_PERIODIC  1
#define PERIOD_MIN     1
#define PERIOD_MAX     1000000
#define WAKE_MS        50      /* longest sleep before re-checking for Mono shutdown */

typedef void (*TimeProc)(unsigned id, unsigned msg, void *user, void *dw1, void *dw2);

typedef struct Timer {
    unsigned id;
    unsigned delay;
    int periodic;
    int killed;
    TimeProc proc;
    void *user;
    struct Timer *next;
} Timer;

/* One lock guards the timer list and all flags; one condition wakes sleeping timers. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static Timer *timers;
static unsigned last_id;
static int (*shutting_down)(void);

static void init(void)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&wake, &attr);
    pthread_condattr_destroy(&attr);
    shutting_down = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
}

static int mono_exiting(void)
{
    return shutting_down && shutting_down();
}

static int64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static void wait_until(int64_t ms)
{
    struct timespec ts = { ms / 1000, (ms % 1000) * 1000000 };
    pthread_cond_timedwait(&wake, &lock, &ts);
}

static void unlink_timer(Timer *t)
{
    Timer **p;
    for (p = &timers; *p; p = &(*p)->next)
        if (*p == t) {
            *p = t->next;
            break;
        }
}

static void *timer_thread(void *arg)
{
    Timer *t = arg;
    int64_t due, now;

    pthread_mutex_lock(&lock);
    due = now_ms() + t->delay;
    for (;;) {
        /* sleep until due, waking often enough to notice kill and shutdown */
        while (!t->killed && (now = now_ms()) < due && !mono_exiting())
            wait_until(due - now < WAKE_MS ? due : now + WAKE_MS);
        if (t->killed || mono_exiting())
            break;

        pthread_mutex_unlock(&lock);
        t->proc(t->id, 0, t->user, NULL, NULL);   /* may call timeKillEvent itself */
        pthread_mutex_lock(&lock);

        if (!t->periodic)
            break;
        due += t->delay;
        if (due < now_ms())                        /* fell behind: skip missed ticks */
            due = now_ms() + t->delay;
    }
    unlink_timer(t);
    pthread_mutex_unlock(&lock);
    free(t);
    return NULL;
}

int timeGetDevCaps(int *caps, unsigned size)
{
    if (!caps || size < 2 * sizeof(int))
        return TIMERR_NOCANDO;
    caps[0] = PERIOD_MIN;
    caps[1] = PERIOD_MAX;
    return TIMERR_NOERROR;
}

unsigned timeSetEvent(unsigned delay, unsigned resolution, TimeProc proc, void *user, unsigned mode)
{
    pthread_t th;
    pthread_attr_t attr;
    Timer *t;
    unsigned id;
    int ok;

    (void)resolution;
    pthread_once(&once, init);
    if (!proc || delay < PERIOD_MIN || delay > PERIOD_MAX)
        return 0;
    t = calloc(1, sizeof *t);
    if (!t)
        return 0;
    t->delay = delay;
    t->periodic = (mode & TIME_PERIODIC) != 0;
    t->proc = proc;
    t->user = user;

    pthread_mutex_lock(&lock);
    if (++last_id == 0)
        last_id = 1;
    t->id = id = last_id;
    t->next = timers;
    timers = t;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    ok = pthread_create(&th, &attr, timer_thread, t) == 0;
    pthread_attr_destroy(&attr);
    if (!ok) {
        unlink_timer(t);
        free(t);
    }
    pthread_mutex_unlock(&lock);   /* t may be gone from here on */
    return ok ? id : 0;
}

int timeKillEvent(unsigned id)
{
    Timer *t;
    int found = 0;

    pthread_once(&once, init);
    pthread_mutex_lock(&lock);
    for (t = timers; t; t = t->next)
        if (t->id == id && !t->killed) {
            t->killed = 1;
            found = 1;
        }
    pthread_cond_broadcast(&wake);
    pthread_mutex_unlock(&lock);
    return found ? TIMERR_NOERROR : TIMERR_NOCANDO;
}
