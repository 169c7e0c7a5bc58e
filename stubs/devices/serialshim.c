/* Stands in for what a real serial port has and a pseudo-terminal under Mono lacks (an LD_PRELOAD
 * shim): the modem-control lines, a read timeout that runs out, and a read error once the device
 * has gone.
 * The device stand-ins in this folder are pseudo-terminals, which have no DTR/RTS/CTS lines,
 * so the modem ioctls Mono's SerialPort calls when it opens a port or sets DtrEnable/RtsEnable
 * (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) fail there with ENOTTY/EINVAL. When such a call fails,
 * this shim keeps the lines' bits per file descriptor and answers from them instead.
 * Every other ioctl, and every one that succeeds, goes through unchanged.
 * A read on a port waits in poll() with the port's ReadTimeout, and Mono restarts that poll with the
 * whole timeout each time a signal interrupts it (its garbage collector signals threads often), so
 * a port that never answers would never time out. For a poll on one terminal with a timeout, this
 * shim keeps polling after an interruption for the time left only, as the wire's timeout runs.
 * When the program on the other side of a pseudo-terminal exits, reads on the port return 0 (end of
 * file), which Mono's SerialPort takes for "no byte" forever; a serial port whose device has gone
 * fails instead, so on a port set up through the modem ioctls above, such a read fails with EIO.
 * Mono's SerialPort, when the thread opening a port is aborted before the port's descriptor is
 * set, closes descriptor 0 when the port is finalized; the standard streams are left open here.
 * Built and preloaded by env.sh. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <poll.h>
#include <sys/ioctl.h>
#include <time.h>
#include <unistd.h>

#define MAX_FDS 4096
static int lines[MAX_FDS];
static char serial[MAX_FDS]; /* the modem ioctls were answered here for this descriptor */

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
    serial[fd] = 1;
    errno = 0;
    return 0;
}

static int (*real_poll)(struct pollfd *, nfds_t, int);

static long now_ms(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return now.tv_sec * 1000L + now.tv_nsec / 1000000L;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    if (nfds != 1 || timeout <= 0 || !isatty(fds[0].fd))
        return real_poll(fds, nfds, timeout);

    long end = now_ms() + timeout;
    for (;;) {
        int result = real_poll(fds, nfds, timeout);
        if (result != -1 || errno != EINTR)
            return result;
        timeout = (int)(end - now_ms());
        if (timeout <= 0) {
            fds[0].revents = 0;
            return 0;
        }
    }
}

int __poll_chk(struct pollfd *fds, nfds_t nfds, int timeout, size_t fdslen)
{
    (void)fdslen;
    return poll(fds, nfds, timeout);
}

ssize_t read(int fd, void *buffer, size_t count)
{
    static ssize_t (*real_read)(int, void *, size_t);
    if (!real_read)
        real_read = (ssize_t (*)(int, void *, size_t))dlsym(RTLD_NEXT, "read");
    ssize_t result = real_read(fd, buffer, count);
    if (result == 0 && count > 0 && fd >= 0 && fd < MAX_FDS && serial[fd]) {
        errno = EIO;
        return -1;
    }
    return result;
}

int close(int fd)
{
    static int (*real_close)(int);
    if (!real_close)
        real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
    if (fd >= 0 && fd <= 2)
        return 0;
    if (fd >= 0 && fd < MAX_FDS) {
        serial[fd] = 0;
        lines[fd] = 0;
    }
    return real_close(fd);
}
