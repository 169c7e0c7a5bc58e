/* Stands in for the modem-control lines of a real serial port (an LD_PRELOAD shim).
 * The device stand-ins in this folder are pseudo-terminals, which have no DTR/RTS/CTS lines,
 * so the modem ioctls Mono's SerialPort calls when it opens a port or sets DtrEnable/RtsEnable
 * (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) fail there with ENOTTY/EINVAL. When such a call fails,
 * this shim keeps the lines' bits per file descriptor and answers from them instead.
 * Every other ioctl, and every one that succeeds, goes through unchanged.
 * Built and preloaded by env.sh. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

#define MAX_FDS 4096
static int lines[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result != -1 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= MAX_FDS || !arg)
        return result;

    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; break;
    case TIOCMSET: lines[fd] = *bits; break;
    case TIOCMBIS: lines[fd] |= *bits; break;
    case TIOCMBIC: lines[fd] &= ~*bits; break;
    default: return result;
    }
    errno = 0;
    return 0;
}
