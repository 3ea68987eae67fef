/*
 * Stand-in for the phone's coredll.dll: the system calls the settings program makes, done for
 * real on Linux with an X display. Mono loads this library as libcoredll.so for
 * [DllImport("coredll.dll")]. Strings are UTF-8 char*, BOOL is a 4-byte int.
 *
 * Named events behave as on the phone across processes: each name is a file under /dev/shm
 * holding the shared state (a robust process-shared mutex and a futex word). Every handle is its
 * own open() of that file with a shared flock, so a process that dies drops its holds; when no
 * hold is left the event is gone. A global lock file serialises create, open and close.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <linux/futex.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>
#include "proc.h"
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/extensions/XRes.h>

typedef int BOOL;

#define ERROR_ALREADY_EXISTS 183
#define WAIT_TIMEOUT 258
#define WAIT_FAILED (-1)
#define INFINITE 0xFFFFFFFFu
#define EVENT_PULSE 1
#define EVENT_RESET 2
#define EVENT_SET 3
#define SHGFI_ICON 0x100
#define GW_HWNDNEXT 2
#define GW_CHILD 5
#define E_INVALIDARG ((int)0x80070057)

#define EVENT_DIR "/dev/shm/"
#define EVENT_PREFIX EVENT_DIR "coredll-event-"
#define EVENT_GLOBAL_LOCK EVENT_DIR "coredll-events.lock"
#define EVENT_MAGIC 0x45564e54u

/* ---------------------------------------------------------------- handles */

/* State of one event, shared by every process that has it mapped. */
struct event_state {
    uint32_t magic;
    pthread_mutex_t lock;   /* robust, process-shared */
    uint32_t seq;           /* futex word: bumped whenever waiters may be released */
    uint32_t gen;           /* bumped at every pulse */
    uint32_t waiters;       /* threads inside WaitForSingleObject */
    uint32_t tokens;        /* waiters an auto-reset pulse may still release */
    int manual;
    int signaled;
};

enum { H_FREE, H_EVENT, H_PROCESS };

struct handle {
    int type;
    int fd;                 /* event: this handle's open() of the file, -1 if unnamed */
    char *path;             /* event: file name, NULL if unnamed */
    struct event_state *ev;
    pid_t pid;              /* process */
};

/* Handle values are 0x1000 + 4 * index: small numbers no allocation can return. */
#define HANDLE_BASE 0x1000
#define MAX_HANDLES 256
static struct handle handles[MAX_HANDLES];
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;

static void *handle_add(struct handle h)
{
    void *value = NULL;
    pthread_mutex_lock(&handles_lock);
    for (int i = 0; i < MAX_HANDLES; i++) {
        if (handles[i].type == H_FREE) {
            handles[i] = h;
            value = (void *)(uintptr_t)(HANDLE_BASE + 4 * i);
            break;
        }
    }
    pthread_mutex_unlock(&handles_lock);
    return value;
}

/* Copies the entry for value into *out (removing it if take is set); 0 if value is no handle. */
static int handle_get(void *value, struct handle *out, int take)
{
    uintptr_t v = (uintptr_t)value;
    int found = 0;
    if (v < HANDLE_BASE || (v - HANDLE_BASE) % 4 != 0 || (v - HANDLE_BASE) / 4 >= MAX_HANDLES)
        return 0;
    struct handle *h = &handles[(v - HANDLE_BASE) / 4];
    pthread_mutex_lock(&handles_lock);
    if (h->type != H_FREE) {
        *out = *h;
        found = 1;
        if (take)
            h->type = H_FREE;
    }
    pthread_mutex_unlock(&handles_lock);
    return found;
}

/* ----------------------------------------------------------------- events */

static void state_lock(struct event_state *ev)
{
    if (pthread_mutex_lock(&ev->lock) == EOWNERDEAD)
        pthread_mutex_consistent(&ev->lock);
}

static void state_init(struct event_state *ev, int manual, int initial)
{
    pthread_mutexattr_t attr;
    memset(ev, 0, sizeof *ev);
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_setpshared(&attr, PTHREAD_PROCESS_SHARED);
    pthread_mutexattr_setrobust(&attr, PTHREAD_MUTEX_ROBUST);
    pthread_mutex_init(&ev->lock, &attr);
    pthread_mutexattr_destroy(&attr);
    ev->manual = manual != 0;
    ev->signaled = initial != 0;
    ev->magic = EVENT_MAGIC;
}

/* File name for an event name; characters other than [A-Za-z0-9_.-] become %XX. */
static int event_path(const char *name, char *path, size_t size)
{
    static const char hex[] = "0123456789ABCDEF";
    size_t n = strlen(EVENT_PREFIX);
    memcpy(path, EVENT_PREFIX, n);
    for (const unsigned char *p = (const unsigned char *)name; *p; p++) {
        if (n + 4 > size)
            return -1;
        if (isalnum(*p) || *p == '_' || *p == '-' || *p == '.') {
            path[n++] = *p;
        } else {
            path[n++] = '%';
            path[n++] = hex[*p >> 4];
            path[n++] = hex[*p & 15];
        }
    }
    path[n] = 0;
    return 0;
}

static int global_lock(void)
{
    int fd = open(EVENT_GLOBAL_LOCK, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
    if (fd < 0)
        return -1;
    while (flock(fd, LOCK_EX) != 0) {
        if (errno != EINTR) {
            close(fd);
            return -1;
        }
    }
    return fd;
}

/*
 * Opens (create = 0) or creates (create = 1) the named event. *existed tells whether some
 * handle to it was already open. A file that nobody holds is left over from a dead process: it
 * counts as missing.
 */
static void *event_open(const char *name, int create, int manual, int initial, int *existed)
{
    char path[PATH_MAX];
    struct handle h = { H_EVENT, -1, NULL, NULL, 0 };
    void *value = NULL;
    int glock, held = 0;

    *existed = 0;
    if (event_path(name, path, sizeof path) != 0)
        return NULL;
    glock = global_lock();
    if (glock < 0)
        return NULL;

    h.fd = open(path, O_RDWR | O_CLOEXEC | (create ? O_CREAT : 0), 0666);
    if (h.fd < 0)
        goto out;
    held = flock(h.fd, LOCK_EX | LOCK_NB) != 0;  /* fails while someone holds it */
    if (!held && !create) {
        unlink(path);
        goto fail;
    }
    if (!held && (ftruncate(h.fd, 0) != 0 || ftruncate(h.fd, sizeof(struct event_state)) != 0))
        goto fail;
    h.ev = mmap(NULL, sizeof(struct event_state), PROT_READ | PROT_WRITE, MAP_SHARED, h.fd, 0);
    if (h.ev == MAP_FAILED) {
        h.ev = NULL;
        goto fail;
    }
    if (!held)
        state_init(h.ev, manual, initial);
    if (flock(h.fd, LOCK_SH) != 0)              /* this handle's hold */
        goto fail;
    h.path = strdup(path);
    if (h.path == NULL || (value = handle_add(h)) == NULL)
        goto fail;
    *existed = held;
    goto out;

fail:
    if (!held && create)
        unlink(path);
    if (h.ev)
        munmap(h.ev, sizeof(struct event_state));
    if (h.fd >= 0)
        close(h.fd);
    free(h.path);
out:
    close(glock);
    return value;
}

static void event_close(struct handle *h)
{
    if (h->fd >= 0) {
        int glock = global_lock();
        /* Only the last holder gets the exclusive lock: it removes the event. */
        if (flock(h->fd, LOCK_EX | LOCK_NB) == 0)
            unlink(h->path);
        close(h->fd);
        if (glock >= 0)
            close(glock);
    }
    munmap(h->ev, sizeof(struct event_state));
    free(h->path);
}

static struct event_state *event_of(void *value)
{
    struct handle h;
    if (!handle_get(value, &h, 0) || h.type != H_EVENT)
        return NULL;
    return h.ev;
}

void *CreateEvent(void *attrs, BOOL manualReset, BOOL initialState, const char *name)
{
    void *value;
    int existed = 0;
    (void)attrs;
    if (name == NULL || *name == 0) {
        struct handle h = { H_EVENT, -1, NULL, NULL, 0 };
        h.ev = mmap(NULL, sizeof(struct event_state), PROT_READ | PROT_WRITE,
                    MAP_SHARED | MAP_ANONYMOUS, -1, 0);
        if (h.ev == MAP_FAILED)
            return NULL;
        state_init(h.ev, manualReset, initialState);
        value = handle_add(h);
        if (value == NULL)
            munmap(h.ev, sizeof(struct event_state));
    } else {
        value = event_open(name, 1, manualReset, initialState, &existed);
    }
    if (value)
        errno = existed ? ERROR_ALREADY_EXISTS : 0;
    return value;
}

void *OpenEvent(uint32_t access, BOOL inherit, const char *name)
{
    int existed;
    (void)access;
    (void)inherit;
    if (name == NULL || *name == 0)
        return NULL;
    return event_open(name, 0, 0, 0, &existed);
}

BOOL EventModify(void *h, int func)
{
    struct event_state *ev = event_of(h);
    if (ev == NULL || func < EVENT_PULSE || func > EVENT_SET)
        return 0;
    state_lock(ev);
    if (func == EVENT_PULSE) {
        /* Releases the threads waiting now (one of them if auto-reset), stays unsignalled. */
        ev->gen++;
        if (!ev->manual && ev->tokens < ev->waiters)
            ev->tokens++;
        ev->signaled = 0;
    } else {
        ev->signaled = func == EVENT_SET;
    }
    ev->seq++;
    pthread_mutex_unlock(&ev->lock);
    syscall(SYS_futex, &ev->seq, FUTEX_WAKE, INT_MAX, NULL, NULL, 0);
    return 1;
}

int WaitForSingleObject(void *h, int ms)
{
    struct event_state *ev = event_of(h);
    struct timespec deadline, now, rest;
    int result = WAIT_TIMEOUT;

    if (ev == NULL)
        return WAIT_FAILED;
    clock_gettime(CLOCK_MONOTONIC, &deadline);
    deadline.tv_sec += (uint32_t)ms / 1000;
    deadline.tv_nsec += (long)((uint32_t)ms % 1000) * 1000000;
    if (deadline.tv_nsec >= 1000000000) {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000;
    }

    state_lock(ev);
    if (ev->signaled) {
        if (!ev->manual)
            ev->signaled = 0;
        result = 0;
    } else if (ms != 0) {
        uint32_t mygen = ev->gen;
        ev->waiters++;
        for (;;) {
            uint32_t seq = ev->seq;
            struct timespec *timeout = NULL;
            pthread_mutex_unlock(&ev->lock);
            if ((uint32_t)ms != INFINITE) {
                clock_gettime(CLOCK_MONOTONIC, &now);
                rest.tv_sec = deadline.tv_sec - now.tv_sec;
                rest.tv_nsec = deadline.tv_nsec - now.tv_nsec;
                if (rest.tv_nsec < 0) {
                    rest.tv_sec--;
                    rest.tv_nsec += 1000000000;
                }
                if (rest.tv_sec < 0)
                    rest.tv_sec = rest.tv_nsec = 0;
                timeout = &rest;
            }
            syscall(SYS_futex, &ev->seq, FUTEX_WAIT, seq, timeout, NULL, 0);
            state_lock(ev);
            if (ev->signaled) {
                if (!ev->manual)
                    ev->signaled = 0;
                result = 0;
                break;
            }
            if (ev->gen != mygen && (ev->manual || ev->tokens > 0)) {
                if (!ev->manual)
                    ev->tokens--;
                result = 0;
                break;
            }
            if ((uint32_t)ms != INFINITE) {
                clock_gettime(CLOCK_MONOTONIC, &now);
                if (now.tv_sec > deadline.tv_sec ||
                    (now.tv_sec == deadline.tv_sec && now.tv_nsec >= deadline.tv_nsec))
                    break;
            }
        }
        if (--ev->waiters == 0)
            ev->tokens = 0;
    }
    pthread_mutex_unlock(&ev->lock);
    return result;
}

BOOL CloseHandle(void *value)
{
    struct handle h;
    if (!handle_get(value, &h, 1))
        return 0;
    if (h.type == H_EVENT)
        event_close(&h);
    return 1;
}

/* -------------------------------------------------------------- shortcuts */

/* The phone's shortcut file: the target's length in characters, '#', the target. */
BOOL SHCreateShortcut(const char *shortcut, const char *target)
{
    int chars = 0;
    FILE *f;
    if (shortcut == NULL || target == NULL)
        return 0;
    for (const unsigned char *p = (const unsigned char *)target; *p; p++) {
        if ((*p & 0xC0) != 0x80)
            chars += *p >= 0xF0 ? 2 : 1;        /* UTF-16 units, as the phone counts */
    }
    f = fopen(shortcut, "w");
    if (f == NULL)
        return 0;
    fprintf(f, "%d#%s", chars, target);
    return fclose(f) == 0;
}

/* ---------------------------------------------------------------- device id */

struct sha1 {
    uint32_t h[5];
    uint64_t length;
    unsigned char block[64];
    size_t used;
};

static uint32_t rol(uint32_t x, int n)
{
    return (x << n) | (x >> (32 - n));
}

static void sha1_block(struct sha1 *s)
{
    uint32_t w[80], a, b, c, d, e, f, k, t;
    for (int i = 0; i < 16; i++)
        w[i] = (uint32_t)s->block[4 * i] << 24 | (uint32_t)s->block[4 * i + 1] << 16 |
               (uint32_t)s->block[4 * i + 2] << 8 | s->block[4 * i + 3];
    for (int i = 16; i < 80; i++)
        w[i] = rol(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
    a = s->h[0]; b = s->h[1]; c = s->h[2]; d = s->h[3]; e = s->h[4];
    for (int i = 0; i < 80; i++) {
        if (i < 20)      { f = (b & c) | (~b & d);           k = 0x5A827999; }
        else if (i < 40) { f = b ^ c ^ d;                    k = 0x6ED9EBA1; }
        else if (i < 60) { f = (b & c) | (b & d) | (c & d);  k = 0x8F1BBCDC; }
        else             { f = b ^ c ^ d;                    k = 0xCA62C1D6; }
        t = rol(a, 5) + f + e + k + w[i];
        e = d; d = c; c = rol(b, 30); b = a; a = t;
    }
    s->h[0] += a; s->h[1] += b; s->h[2] += c; s->h[3] += d; s->h[4] += e;
}

static void sha1_init(struct sha1 *s)
{
    static const uint32_t h0[5] = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
    memcpy(s->h, h0, sizeof h0);
    s->length = 0;
    s->used = 0;
}

static void sha1_update(struct sha1 *s, const unsigned char *data, size_t n)
{
    for (size_t i = 0; i < n; i++) {
        s->block[s->used++] = data[i];
        if (s->used == 64) {
            sha1_block(s);
            s->used = 0;
        }
    }
    s->length += n;
}

static void sha1_final(struct sha1 *s, unsigned char digest[20])
{
    uint64_t bits = s->length * 8;
    unsigned char pad = 0x80, zero = 0, len[8];
    sha1_update(s, &pad, 1);
    while (s->used != 56)
        sha1_update(s, &zero, 1);
    for (int i = 0; i < 8; i++)
        len[i] = (unsigned char)(bits >> (56 - 8 * i));
    sha1_update(s, len, 8);
    for (int i = 0; i < 20; i++)
        digest[i] = (unsigned char)(s->h[i / 4] >> (24 - 8 * (i % 4)));
}

/* SHA-1 of this machine's identity followed by the application data. */
int GetDeviceUniqueID(const unsigned char *appdata, int cbAppData, int version,
                      unsigned char *out, uint32_t *pcbOut)
{
    char id[256];
    unsigned char digest[20];
    struct sha1 s;
    uint32_t n;
    (void)version;

    if (out == NULL || pcbOut == NULL || (appdata == NULL && cbAppData > 0) || cbAppData < 0)
        return E_INVALIDARG;
    if (read_file("/etc/machine-id", id, sizeof id) <= 0 && gethostname(id, sizeof id) != 0)
        id[0] = 0;
    id[sizeof id - 1] = 0;
    id[strcspn(id, "\n")] = 0;

    sha1_init(&s);
    sha1_update(&s, (const unsigned char *)id, strlen(id));
    sha1_update(&s, appdata, (size_t)cbAppData);
    sha1_final(&s, digest);

    n = *pcbOut == 0 || *pcbOut > 20 ? 20 : *pcbOut;
    memcpy(out, digest, n);
    *pcbOut = n;
    return 0;
}

/* --------------------------------------------------------------- processes */

static int process_alive(pid_t pid)
{
    char path[64], stat[512], *p;
    if (kill(pid, 0) != 0 && errno != EPERM)
        return 0;
    snprintf(path, sizeof path, "/proc/%d/stat", (int)pid);
    if (read_file(path, stat, sizeof stat) <= 0)
        return 0;
    p = strrchr(stat, ')');                     /* "pid (comm) S ..." */
    return p == NULL || p[1] == 0 || p[2] != 'Z';
}

void *OpenProcess(int access, BOOL inherit, int pid)
{
    struct handle h = { H_PROCESS, -1, NULL, NULL, pid };
    (void)access;
    (void)inherit;
    if (pid <= 0 || !process_alive(pid))
        return NULL;
    return handle_add(h);
}

BOOL TerminateProcess(void *value, uint32_t exitCode)
{
    struct handle h;
    (void)exitCode;
    if (!handle_get(value, &h, 0) || h.type != H_PROCESS)
        return 0;
    if (kill(h.pid, SIGTERM) != 0)
        return 0;
    for (int i = 0; i < 20 && process_alive(h.pid); i++)
        usleep(50000);
    if (process_alive(h.pid))
        kill(h.pid, SIGKILL);
    return 1;
}

/* The program file of process pid: for mono, the .exe it runs, else its executable. */
static int program_file(pid_t pid, char *path, size_t size)
{
    char proc[64], exe[PATH_MAX], args[65536];
    const char *program = mono_program((int)pid, args, sizeof args);
    ssize_t n;

    snprintf(proc, sizeof proc, program ? "/proc/%d/cwd" : "/proc/%d/exe", (int)pid);
    if (program && program[0] == '/')
        return snprintf(path, size, "%s", program) < (int)size ? 0 : -1;
    n = readlink(proc, exe, sizeof exe - 1);
    if (n <= 0)
        return -1;
    exe[n] = 0;
    if (program)
        return snprintf(path, size, "%s/%s", exe, program) < (int)size ? 0 : -1;
    return snprintf(path, size, "%s", exe) < (int)size ? 0 : -1;
}

/* Copies src into dst (size bytes with the NUL), cut at a UTF-8 character boundary. */
static int copy_text(char *dst, int size, const char *src)
{
    int n = (int)strlen(src);
    if (dst == NULL || size <= 0)
        return 0;
    if (n > size - 1) {
        n = size - 1;
        while (n > 0 && ((unsigned char)src[n] & 0xC0) == 0x80)
            n--;
    }
    memcpy(dst, src, n);
    dst[n] = 0;
    return n;
}

/* On the phone a process id is also its main module handle. */
int GetModuleFileName(void *module, char *name, int size)
{
    char path[PATH_MAX];
    pid_t pid = module ? (pid_t)(intptr_t)module : getpid();
    if (program_file(pid, path, sizeof path) != 0)
        return 0;
    return copy_text(name, size, path);
}

/* ------------------------------------------------------------------ icons */

typedef struct {
    void *hIcon;
    intptr_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

/* libgdiplus, already loaded and started by System.Drawing in the calling process. */
static void *gdiplus(const char *symbol)
{
    static void *lib;
    if (lib == NULL)
        lib = dlopen("libgdiplus.so.0", RTLD_NOW);
    return lib ? dlsym(lib, symbol) : NULL;
}

void *SHGetFileInfo(const char *path, uint32_t attrs, SHFILEINFO *info, uint32_t size,
                    uint32_t flags)
{
    const char *base;
    (void)attrs;
    /* Every file gets the same blank icon, also one whose program file is gone. */
    if (path == NULL || info == NULL || size < sizeof *info)
        return NULL;
    memset(info, 0, sizeof *info);
    base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
    copy_text(info->szDisplayName, sizeof info->szDisplayName, base);
    if (flags & SHGFI_ICON) {
        /* A blank 16x16 32bpp ARGB bitmap: Mono's Icon.FromHandle takes a GpBitmap*. */
        int (*create)(int, int, int, int, void *, void **) =
            (int (*)(int, int, int, int, void *, void **))gdiplus("GdipCreateBitmapFromScan0");
        if (create == NULL || create(16, 16, 0, 0x26200A, NULL, &info->hIcon) != 0)
            return NULL;
    }
    return (void *)1;
}

int DestroyIcon(void *icon)
{
    int (*dispose)(void *) = (int (*)(void *))gdiplus("GdipDisposeImage");
    return icon != NULL && dispose != NULL && dispose(icon) == 0;
}

/* ---------------------------------------------------------------- windows */

/* Window handles are X window ids; the desktop is the root, top-levels its children. */
static Display *display;
static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;
static XErrorHandler previous_handler;
static int x_failed;

static int x_error(Display *d, XErrorEvent *e)
{
    if (d == display) {
        x_failed = 1;                           /* e.g. a window that is gone */
        return 0;
    }
    return previous_handler ? previous_handler(d, e) : 0;
}

static Display *x_begin(void)
{
    pthread_mutex_lock(&x_lock);
    if (display == NULL)
        display = XOpenDisplay(NULL);
    if (display == NULL) {
        pthread_mutex_unlock(&x_lock);
        return NULL;
    }
    x_failed = 0;
    previous_handler = XSetErrorHandler(x_error);
    return display;
}

static void x_end(void)
{
    XSync(display, False);
    XSetErrorHandler(previous_handler);
    pthread_mutex_unlock(&x_lock);
}

void *GetDesktopWindow(void)
{
    Window root;
    Display *d = x_begin();
    if (d == NULL)
        return NULL;
    root = DefaultRootWindow(d);
    x_end();
    return (void *)(uintptr_t)root;
}

void *GetWindow(void *hWnd, uint32_t cmd)
{
    Window w = (Window)(uintptr_t)hWnd, root, parent, *children = NULL, found = 0;
    unsigned int count = 0;
    Display *d;
    if ((cmd != GW_CHILD && cmd != GW_HWNDNEXT) || (d = x_begin()) == NULL)
        return NULL;
    if (cmd == GW_CHILD) {
        if (XQueryTree(d, w, &root, &parent, &children, &count) && count > 0)
            found = children[0];
    } else if (XQueryTree(d, w, &root, &parent, &children, &count)) {
        if (children)
            XFree(children);
        children = NULL;
        if (parent && XQueryTree(d, parent, &root, &parent, &children, &count)) {
            for (unsigned int i = 0; i + 1 < count; i++)
                if (children[i] == w)
                    found = children[i + 1];
        }
    }
    if (children)
        XFree(children);
    x_end();
    return (void *)(uintptr_t)found;
}

BOOL IsWindowVisible(void *hWnd)
{
    XWindowAttributes attrs;
    int visible = 0;
    Display *d = x_begin();
    if (d == NULL)
        return 0;
    if (XGetWindowAttributes(d, (Window)(uintptr_t)hWnd, &attrs))
        visible = attrs.map_state == IsViewable;
    x_end();
    return visible;
}

/* Text of a window property in UTF-8 (a STRING property is Latin-1); malloc'd or NULL. */
static char *text_property(Display *d, Window w, Atom property)
{
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    char *text = NULL;
    if (property == None ||
        XGetWindowProperty(d, w, property, 0, 65536, False, AnyPropertyType, &type, &format,
                           &count, &after, &data) != Success || data == NULL)
        return NULL;
    if (format == 8 && (text = malloc(2 * count + 1)) != NULL) {
        size_t n = 0;
        for (unsigned long i = 0; i < count; i++) {
            if (type == XA_STRING && data[i] >= 0x80) {
                text[n++] = (char)(0xC0 | data[i] >> 6);
                text[n++] = (char)(0x80 | (data[i] & 0x3F));
            } else {
                text[n++] = (char)data[i];
            }
        }
        text[n] = 0;
    }
    XFree(data);
    return text;
}

int GetWindowText(void *hWnd, char *text, int maxCount)
{
    Window w = (Window)(uintptr_t)hWnd;
    char *name;
    int n = 0;
    Display *d;
    if (text != NULL && maxCount > 0)
        text[0] = 0;
    if ((d = x_begin()) == NULL)
        return 0;
    name = text_property(d, w, XInternAtom(d, "_NET_WM_NAME", True));
    if (name == NULL)
        name = text_property(d, w, XA_WM_NAME);
    if (name != NULL)
        n = copy_text(text, maxCount, name);
    free(name);
    x_end();
    return n;
}

/* The owner is the X client that made the window; its pid comes from the X-Resource extension.
 * The thread answered is the process's main thread, whose id is the pid. */
uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *processId)
{
    XResClientIdSpec spec;
    XResClientIdValue *ids = NULL;
    long count = 0;
    int event_base, error_base;
    pid_t pid = 0;
    Display *d = x_begin();
    if (d != NULL) {
        spec.client = (XID)(uintptr_t)hWnd;
        spec.mask = XRES_CLIENT_ID_PID_MASK;
        if (XResQueryExtension(d, &event_base, &error_base) &&
            XResQueryClientIds(d, 1, &spec, &count, &ids) == Success) {
            for (long i = 0; i < count && pid <= 0; i++)
                pid = XResGetClientPid(&ids[i]);
            XResClientIdsDestroy(count, ids);
        }
        x_end();
    }
    if (pid < 0)
        pid = 0;
    if (processId != NULL)
        *processId = (uint32_t)pid;
    return (uint32_t)pid;
}
