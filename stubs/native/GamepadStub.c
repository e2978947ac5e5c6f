/*
 * Stand-in for GamepadStub.dll (the gamepad reader imported by GamepadLibrary): not the real
 * module. InitGamepad opens the first joystick device (/dev/input/js*) and answers whether there
 * is one; QueryGamepad drains its pending events (there is no window here to post the gamepad
 * messages to); StopGamepad closes it.
 */
#include "standin.h"
#include <fcntl.h>
#include <glob.h>

static int fd = -1;

EXPORT BOOL InitGamepad(void *mainWndHandle)
{
    glob_t g;
    (void)mainWndHandle;
    if (fd >= 0) return 1;
    if (glob("/dev/input/js*", 0, NULL, &g) != 0) return 0;
    for (size_t i = 0; i < g.gl_pathc && fd < 0; i++) fd = open(g.gl_pathv[i], O_RDONLY | O_NONBLOCK);
    globfree(&g);
    return fd >= 0;
}

EXPORT void QueryGamepad(void)
{
    char ev[8 * 64];
    if (fd < 0) return;
    while (read(fd, ev, sizeof ev) > 0) { }
}

EXPORT void StopGamepad(void)
{
    if (fd >= 0) close(fd);
    fd = -1;
}
