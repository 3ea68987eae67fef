/*
 * Stand-in for the phone's toolhelp.dll: a snapshot of the running processes, read from /proc
 * when it is taken. Mono loads this library as libtoolhelp.so for [DllImport("toolhelp.dll")].
 * A process is named as the phone names it: a program that mono runs by the file name of its
 * .exe (e.g. FTouchSL.exe), any other by its process name.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include "proc.h"

typedef int BOOL;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define ERROR_NO_MORE_FILES 18

/* PROCESSENTRY32 as Mono lays it out (CharSet.Auto: szExeFile is 260 chars of UTF-8). */
typedef struct {
    uint32_t dwSize;
    uint32_t cntUsage;
    uint32_t th32ProcessID;
    uint32_t th32DefaultHeapID;
    uint32_t th32ModuleID;
    uint32_t cntThreads;
    uint32_t th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[260];
    uint32_t th32MemoryBase;
    uint32_t th32AccessKey;
} PROCESSENTRY32;

struct snapshot {
    PROCESSENTRY32 *entries;   /* NULL: free slot */
    size_t count;
    size_t next;
};

/* Handle values are 0x20000 + 4 * index: apart from coredll's handles and from pointers. */
#define SNAPSHOT_BASE 0x20000
#define MAX_SNAPSHOTS 64
static struct snapshot snapshots[MAX_SNAPSHOTS];
static pthread_mutex_t snapshots_lock = PTHREAD_MUTEX_INITIALIZER;

/* The phone's name for process pid; 0 on success. */
static int process_name(const char *pid, char *name, size_t size)
{
    char path[300], comm[64], args[65536];
    const char *program;

    snprintf(path, sizeof path, "/proc/%s/comm", pid);
    if (read_file(path, comm, sizeof comm) <= 0)
        return -1;
    comm[strcspn(comm, "\n")] = 0;
    program = mono_program(atoi(pid), args, sizeof args);
    if (program)
        snprintf(name, size, "%s", strrchr(program, '/') ? strrchr(program, '/') + 1 : program);
    else
        snprintf(name, size, "%s", comm);
    return 0;
}

/* Value of a "Key:\tvalue" line of /proc/PID/status, or 0. */
static uint32_t status_field(const char *status, const char *key)
{
    size_t l = strlen(key);
    for (const char *line = status; line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL)
        if (strncmp(line, key, l) == 0 && line[l] == ':')
            return (uint32_t)strtoul(line + l + 1, NULL, 10);
    return 0;
}

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t processId)
{
    DIR *dir;
    struct dirent *d;
    PROCESSENTRY32 *entries = NULL, *grown;
    size_t count = 0, capacity = 0;
    char path[300], status[4096];
    void *handle = INVALID_HANDLE_VALUE;
    (void)flags;
    (void)processId;

    dir = opendir("/proc");
    if (dir == NULL)
        return INVALID_HANDLE_VALUE;
    while ((d = readdir(dir)) != NULL) {
        PROCESSENTRY32 e;
        if (!isdigit((unsigned char)d->d_name[0]))
            continue;
        memset(&e, 0, sizeof e);
        snprintf(path, sizeof path, "/proc/%s/status", d->d_name);
        if (read_file(path, status, sizeof status) <= 0 ||
            process_name(d->d_name, e.szExeFile, sizeof e.szExeFile) != 0)
            continue;                           /* gone meanwhile */
        e.dwSize = sizeof e;
        e.cntUsage = 1;
        e.th32ProcessID = (uint32_t)strtoul(d->d_name, NULL, 10);
        e.cntThreads = status_field(status, "Threads");
        e.th32ParentProcessID = status_field(status, "PPid");
        if (count == capacity) {
            capacity = capacity ? 2 * capacity : 64;
            grown = realloc(entries, capacity * sizeof *entries);
            if (grown == NULL)
                goto out;
            entries = grown;
        }
        entries[count++] = e;
    }
    if (entries == NULL)
        goto out;
    pthread_mutex_lock(&snapshots_lock);
    for (int i = 0; i < MAX_SNAPSHOTS; i++) {
        if (snapshots[i].entries == NULL) {
            snapshots[i].entries = entries;
            snapshots[i].count = count;
            snapshots[i].next = 0;
            handle = (void *)(uintptr_t)(SNAPSHOT_BASE + 4 * i);
            entries = NULL;
            break;
        }
    }
    pthread_mutex_unlock(&snapshots_lock);
out:
    closedir(dir);
    free(entries);
    return handle;
}

static struct snapshot *snapshot_of(void *h)
{
    uintptr_t v = (uintptr_t)h;
    if (v < SNAPSHOT_BASE || (v - SNAPSHOT_BASE) % 4 != 0 ||
        (v - SNAPSHOT_BASE) / 4 >= MAX_SNAPSHOTS || snapshots[(v - SNAPSHOT_BASE) / 4].entries == NULL)
        return NULL;
    return &snapshots[(v - SNAPSHOT_BASE) / 4];
}

/* Copies the next entry into *e, keeping the caller's dwSize. */
BOOL Process32Next(void *h, PROCESSENTRY32 *e)
{
    BOOL found = 0;
    pthread_mutex_lock(&snapshots_lock);
    struct snapshot *s = snapshot_of(h);
    if (s != NULL && e != NULL && s->next < s->count) {
        uint32_t size = e->dwSize;
        *e = s->entries[s->next++];
        e->dwSize = size;
        found = 1;
    }
    pthread_mutex_unlock(&snapshots_lock);
    if (!found)
        errno = ERROR_NO_MORE_FILES;
    return found;
}

BOOL Process32First(void *h, PROCESSENTRY32 *e)
{
    pthread_mutex_lock(&snapshots_lock);
    struct snapshot *s = snapshot_of(h);
    if (s != NULL)
        s->next = 0;
    pthread_mutex_unlock(&snapshots_lock);
    return Process32Next(h, e);
}

BOOL CloseToolhelp32Snapshot(void *h)
{
    BOOL closed = 0;
    pthread_mutex_lock(&snapshots_lock);
    struct snapshot *s = snapshot_of(h);
    if (s != NULL) {
        free(s->entries);
        s->entries = NULL;
        closed = 1;
    }
    pthread_mutex_unlock(&snapshots_lock);
    return closed;
}
