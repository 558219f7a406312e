/*
 * Test-environment shim for the serial reader stand-ins (not product code): Mono 6.8's SerialPort
 * sets/reads the modem lines (DTR/RTS) with ioctls a pseudo-terminal refuses ("Inappropriate
 * ioctl for device"), so SerialPort.Open() fails on a pty. Loaded with LD_PRELOAD, this answers
 * those four ioctls on a pty as a line with every modem signal up.
 *   gcc -shared -fPIC -o bin/libptyfix.so stubs/ptyfix/ptyfix.c -ldl
 *   LD_PRELOAD=$PWD/bin/libptyfix.so mono bin/MultiConf.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real)(int, unsigned long, ...);
    if (!real) real = dlsym(RTLD_NEXT, "ioctl");
    va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
    int r = real(fd, req, arg);
    if (r == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
        if (req == TIOCMGET && arg) *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        errno = 0;
        return 0;
    }
    return r;
}
