/* Stand-in for the cash drawer's serial line (with cekmece.sh): the modem lines of the pseudo-terminal.
 * Mono 6.8's SerialPort.Open reads and sets DTR and RTS (TIOCMGET, TIOCMSET) and fails when the port
 * has none, as a pseudo-terminal hasn't. Preloaded into the program that opens the drawer
 * (LD_PRELOAD=.../hatlar.so), it keeps those lines for a terminal that lacks them, as a serial port
 * would; every other call goes through unchanged. tests/Tests.csproj builds it into bin/ and preloads it
 * into the test host: gcc -shared -fPIC -o bin/hatlar.so hatlar.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int hatlar = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long istek, ...)
{
    static int (*gercek)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, istek);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!gercek)
        gercek = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int sonuc = gercek(fd, istek, arg);
    if (sonuc == -1 && errno == ENOTTY && isatty(fd))
    {
        if (istek == TIOCMGET) { *(int *)arg = hatlar; return 0; }
        if (istek == TIOCMSET) { hatlar = *(int *)arg; return 0; }
    }
    return sonuc;
}
