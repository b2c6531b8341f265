/*
 * Stand-in for winmm.dll under Mono: the multimedia timer and a null sound device.
 * Only the functions ClassPlayExec and MultimediaTimer call.
 * The sound device plays nothing: it holds each buffer for its playing time and then marks
 * it done. Where WAVEOUT_FILE is set, the bytes it is given are appended to that file.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10
#define WAVERR_STILLPLAYING 33
#define TIME_PERIODIC 0x01

/* Layouts as ClassPlayExec and MultimediaTimer declare them. */
typedef struct {
    char *lpData;
    uint32_t dwBufferLength;
    uint32_t dwBytesRecorded;
    void *dwUser;
    uint32_t dwFlags;
    uint32_t dwLoops;
    void *lpNext;
    uint32_t reserved;
} WAVEHDR;

typedef struct {
    uint16_t wFormatTag;
    uint16_t nChannels;
    uint32_t nSamplesPerSec;
    uint32_t nAvgBytesPerSec;
    uint16_t nBlockAlign;
    uint16_t wBitsPerSample;
    uint16_t cbSize;
} WAVEFORMATEX;

typedef struct {
    int wPeriodMin;
    int wPeriodMax;
} TIMECAPS;

typedef void (*TIMECALLBACK)(int id, int msg, void *user, void *dw1, void *dw2);

static uint64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static void deadline_to_timespec(uint64_t ms, struct timespec *ts)
{
    /* Condition variables below wait on CLOCK_MONOTONIC. */
    ts->tv_sec = ms / 1000;
    ts->tv_nsec = (ms % 1000) * 1000000;
}

static void cond_init_monotonic(pthread_cond_t *cond)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(cond, &attr);
    pthread_condattr_destroy(&attr);
}

unsigned int timeGetTime(void)
{
    return (unsigned int)now_ms();
}

unsigned int timeGetDevCaps(TIMECAPS *ptc, unsigned int cbtc)
{
    if (ptc == NULL || cbtc < sizeof(TIMECAPS)) {
        return 97; /* TIMERR_NOCANDO */
    }
    ptc->wPeriodMin = 1;
    ptc->wPeriodMax = 1000000;
    return 0;
}

/* One thread per timer event. Killing only marks it; the thread leaves after any callback it is
 * in, so a kill never waits on a callback that is blocked (for example in Control.Invoke). */
typedef struct timer {
    int id;
    unsigned int delay;
    int periodic;
    int killed;
    TIMECALLBACK callback;
    void *user;
    pthread_cond_t cond;
    struct timer *next;
} timer_t_;

static pthread_mutex_t timer_lock = PTHREAD_MUTEX_INITIALIZER;
static timer_t_ *timers;
static int next_timer_id = 1;

static void *timer_thread(void *arg)
{
    timer_t_ *t = arg;
    uint64_t due = now_ms();
    struct timespec ts;
    pthread_mutex_lock(&timer_lock);
    while (!t->killed) {
        due += t->delay;
        deadline_to_timespec(due, &ts);
        while (!t->killed && pthread_cond_timedwait(&t->cond, &timer_lock, &ts) == 0) {
        }
        if (t->killed) {
            break;
        }
        pthread_mutex_unlock(&timer_lock);
        t->callback(t->id, 0, t->user, NULL, NULL);
        pthread_mutex_lock(&timer_lock);
        if (!t->periodic) {
            break;
        }
    }
    /* Unlink and free. */
    for (timer_t_ **p = &timers; *p; p = &(*p)->next) {
        if (*p == t) {
            *p = t->next;
            break;
        }
    }
    pthread_mutex_unlock(&timer_lock);
    pthread_cond_destroy(&t->cond);
    free(t);
    return NULL;
}

int timeSetEvent(unsigned int delay, unsigned int resolution, TIMECALLBACK callback, void *user, unsigned int type)
{
    pthread_t thread;
    timer_t_ *t = calloc(1, sizeof(timer_t_));
    (void)resolution;
    if (t == NULL || callback == NULL) {
        free(t);
        return 0;
    }
    t->delay = delay;
    t->periodic = (type & TIME_PERIODIC) != 0;
    t->callback = callback;
    t->user = user;
    cond_init_monotonic(&t->cond);
    pthread_mutex_lock(&timer_lock);
    t->id = next_timer_id++;
    t->next = timers;
    timers = t;
    if (pthread_create(&thread, NULL, timer_thread, t) != 0) {
        timers = t->next;
        pthread_mutex_unlock(&timer_lock);
        pthread_cond_destroy(&t->cond);
        free(t);
        return 0;
    }
    pthread_detach(thread);
    pthread_mutex_unlock(&timer_lock);
    return t->id;
}

unsigned int timeKillEvent(int id)
{
    unsigned int result = 97; /* TIMERR_NOCANDO */
    pthread_mutex_lock(&timer_lock);
    for (timer_t_ *t = timers; t; t = t->next) {
        if (t->id == id && !t->killed) {
            t->killed = 1;
            pthread_cond_signal(&t->cond);
            result = 0;
        }
    }
    pthread_mutex_unlock(&timer_lock);
    return result;
}

/* The null sound device: a queue of written headers, each done once its playing time has passed
 * after the one before it. */
#define QUEUE_MAX 32

typedef struct {
    uint32_t bytes_per_sec;
    pthread_mutex_t lock;
    pthread_cond_t cond;
    pthread_t thread;
    int closing;
    WAVEHDR *queue[QUEUE_MAX];
    uint64_t due[QUEUE_MAX];
    int count;
} device_t;

static void mark_done(WAVEHDR *hdr)
{
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
}

static void pop_front(device_t *dev)
{
    for (int i = 1; i < dev->count; i++) {
        dev->queue[i - 1] = dev->queue[i];
        dev->due[i - 1] = dev->due[i];
    }
    dev->count--;
}

static void *device_thread(void *arg)
{
    device_t *dev = arg;
    struct timespec ts;
    pthread_mutex_lock(&dev->lock);
    while (!dev->closing) {
        if (dev->count == 0) {
            pthread_cond_wait(&dev->cond, &dev->lock);
            continue;
        }
        deadline_to_timespec(dev->due[0], &ts);
        if (pthread_cond_timedwait(&dev->cond, &dev->lock, &ts) != 0 && dev->count > 0 && now_ms() >= dev->due[0]) {
            mark_done(dev->queue[0]);
            pop_front(dev);
        }
    }
    pthread_mutex_unlock(&dev->lock);
    return NULL;
}

int waveOutOpen(void **phwo, unsigned int deviceId, WAVEFORMATEX *format, unsigned int callback, unsigned int instance, unsigned int flags)
{
    device_t *dev;
    (void)deviceId; (void)callback; (void)instance; (void)flags;
    if (phwo == NULL || format == NULL || format->nAvgBytesPerSec == 0) {
        return 11; /* MMSYSERR_INVALPARAM */
    }
    dev = calloc(1, sizeof(device_t));
    if (dev == NULL) {
        return 7; /* MMSYSERR_NOMEM */
    }
    dev->bytes_per_sec = format->nAvgBytesPerSec;
    pthread_mutex_init(&dev->lock, NULL);
    cond_init_monotonic(&dev->cond);
    if (pthread_create(&dev->thread, NULL, device_thread, dev) != 0) {
        free(dev);
        return 1; /* MMSYSERR_ERROR */
    }
    *phwo = dev;
    return 0;
}

int waveOutPrepareHeader(device_t *dev, WAVEHDR *hdr, int size)
{
    (void)dev; (void)size;
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_DONE) | WHDR_PREPARED;
    return 0;
}

int waveOutUnprepareHeader(device_t *dev, WAVEHDR *hdr, int size)
{
    (void)dev; (void)size;
    if (hdr->dwFlags & WHDR_INQUEUE) {
        return WAVERR_STILLPLAYING;
    }
    hdr->dwFlags &= ~WHDR_PREPARED;
    return 0;
}

int waveOutWrite(device_t *dev, WAVEHDR *hdr, int size)
{
    const char *path = getenv("WAVEOUT_FILE");
    uint64_t start;
    (void)size;
    if (path != NULL && *path != '\0') {
        FILE *fp = fopen(path, "ab");
        if (fp != NULL) {
            fwrite(hdr->lpData, 1, hdr->dwBufferLength, fp);
            fclose(fp);
        }
    }
    pthread_mutex_lock(&dev->lock);
    if (dev->count == QUEUE_MAX) {
        pthread_mutex_unlock(&dev->lock);
        return 1; /* MMSYSERR_ERROR */
    }
    start = dev->count > 0 ? dev->due[dev->count - 1] : now_ms();
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    dev->queue[dev->count] = hdr;
    dev->due[dev->count] = start + (uint64_t)hdr->dwBufferLength * 1000 / dev->bytes_per_sec;
    dev->count++;
    pthread_cond_signal(&dev->cond);
    pthread_mutex_unlock(&dev->lock);
    return 0;
}

int waveOutReset(device_t *dev)
{
    /* Every queued header is returned done at once. */
    pthread_mutex_lock(&dev->lock);
    while (dev->count > 0) {
        mark_done(dev->queue[0]);
        pop_front(dev);
    }
    pthread_cond_signal(&dev->cond);
    pthread_mutex_unlock(&dev->lock);
    return 0;
}

int waveOutClose(device_t *dev)
{
    if (dev == NULL) {
        return 5; /* MMSYSERR_INVALHANDLE */
    }
    waveOutReset(dev);
    pthread_mutex_lock(&dev->lock);
    dev->closing = 1;
    pthread_cond_signal(&dev->cond);
    pthread_mutex_unlock(&dev->lock);
    pthread_join(dev->thread, NULL);
    pthread_cond_destroy(&dev->cond);
    pthread_mutex_destroy(&dev->lock);
    free(dev);
    return 0;
}
