/*
 * Stand-in for the modem-control lines (DTR, RTS, CTS, DSR, CD) of a serial port, for a
 * pseudo-terminal used in a serial port's place. A Linux pty has no such lines: ioctl
 * TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail with ENOTTY, and Mono's SerialPort.Open, which sets
 * DTR and RTS, then throws "Inappropriate ioctl for device". Loaded with LD_PRELOAD, this makes
 * those calls succeed on a terminal that refuses them: CTS, DSR and CD read as on, DTR and RTS
 * keep what was set (one set of lines per process). Every other call goes to the C library.
 * The ForceCom.Tests build compiles it: gcc -shared -fPIC -o ptylines.so ptylines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <unistd.h>
#include <sys/ioctl.h>

static int i32Lines = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    ret = real(fd, request, arg);
    if ((-1 != ret) || (ENOTTY != errno) || !isatty(fd))
        return (ret);
    switch (request)
    {
    case TIOCMGET: *(int *)arg = i32Lines; return (0);
    case TIOCMSET: i32Lines = *(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return (0);
    case TIOCMBIS: i32Lines |= *(int *)arg; return (0);
    case TIOCMBIC: i32Lines &= ~*(int *)arg; return (0);
    }
    return (ret);
}
