/* Stand-in for a serial line's modem signals, preloaded (LD_PRELOAD) into the program and the
 * tests by lab.sh. Mono's SerialPort sets DTR and RTS when it opens a port, and a
 * pseudo-terminal has no modem lines, so those ioctls fail with ENOTTY. Every ioctl goes to the
 * real one; only when one of the four modem-line requests fails so does this answer as a line
 * with no modem signals: success, and 0 for TIOCMGET. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY
            && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
