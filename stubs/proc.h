/*
 * Shared by the stand-ins for coredll.dll and toolhelp.dll: reading /proc, and finding the .exe
 * that a mono process runs (the program the phone would have run).
 */
#include <fcntl.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/types.h>
#include <unistd.h>

/* Reads up to size-1 bytes of a file into buf, NUL-terminated; returns the count or -1. */
static ssize_t read_file(const char *path, char *buf, size_t size)
{
    ssize_t n, total = 0;
    int fd = open(path, O_RDONLY | O_CLOEXEC);
    if (fd < 0)
        return -1;
    while ((size_t)total < size - 1 && (n = read(fd, buf + total, size - 1 - total)) > 0)
        total += n;
    close(fd);
    buf[total] = 0;
    return total;
}

/* When process pid is mono running a program, the .exe argument of its command line (inside
 * args, which receives the command line); otherwise NULL. */
static const char *mono_program(int pid, char *args, size_t size)
{
    char proc[64], comm[64], exe[PATH_MAX];
    const char *base;
    ssize_t n, len;

    snprintf(proc, sizeof proc, "/proc/%d/exe", pid);
    n = readlink(proc, exe, sizeof exe - 1);
    exe[n > 0 ? n : 0] = 0;
    base = strrchr(exe, '/') ? strrchr(exe, '/') + 1 : exe;
    snprintf(proc, sizeof proc, "/proc/%d/comm", pid);
    if (read_file(proc, comm, sizeof comm) < 0)
        comm[0] = 0;
    comm[strcspn(comm, "\n")] = 0;
    if (strcmp(comm, "mono-sgen") != 0 && strcmp(comm, "mono") != 0 && strncmp(base, "mono", 4) != 0)
        return NULL;

    snprintf(proc, sizeof proc, "/proc/%d/cmdline", pid);
    len = read_file(proc, args, size);
    for (char *a = args + strlen(args) + 1; len > 0 && a < args + len; a += strlen(a) + 1) {
        size_t l = strlen(a);
        if (l > 4 && strcasecmp(a + l - 4, ".exe") == 0)
            return a;
    }
    return NULL;
}
