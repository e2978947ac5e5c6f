/*
 * Stand-in for Drivers.dll (the driver-update scanner imported by DriverController): not the real
 * module. The driver list (the db file given at InitModule) is a DriverCollection of the newest
 * known drivers: <Driver><Name/><NewVersion/><NewDate/><Describe/><DownloadURL/></Driver>.
 * DriversScan takes the kernel modules of this machine (/proc/modules, /sys/module), reads each
 * one's version (/sys/module/<name>/version, else the kernel release for built-in ones) and
 * reports the listed drivers whose newer version is above it. '&' stays unescaped: the caller
 * escapes it.
 */
#include "standin.h"
#include <ctype.h>
#include <sys/utsname.h>

static int inited;
static char db_path[4096];
static crash_cb_t crash_cb;

EXPORT int InitModule(const char16_t *dbFilePath, crash_cb_t crashedCallBack)
{
    char *p = u8path(dbFilePath);
    snprintf(db_path, sizeof db_path, "%s", p);
    free(p);
    crash_cb = crashedCallBack;
    inited = 1;
    return RC_OK;
}

EXPORT int FreeModule(void)
{
    inited = 0;
    crash_cb = NULL;
    return RC_OK;
}

/* The installed version of a loaded module; NULL when it is not loaded. */
static char *module_version(const char *name)
{
    char path[600], line[600], *v;
    int loaded = 0;
    FILE *f = fopen("/proc/modules", "r");
    size_t nl = strlen(name);
    while (f && !loaded && fgets(line, sizeof line, f))
        loaded = !strncmp(line, name, nl) && line[nl] == ' ';
    if (f) fclose(f);
    struct stat st;
    snprintf(path, sizeof path, "/sys/module/%s", name);
    if (!loaded && stat(path, &st) < 0) return NULL;
    snprintf(path, sizeof path, "/sys/module/%s/version", name);
    if ((v = read_file(path))) { v[strcspn(v, "\n")] = 0; return v; }
    struct utsname u;
    uname(&u);
    return strdup(u.release);
}

/* Compares dotted versions part by part as numbers. */
static int version_cmp(const char *a, const char *b)
{
    while (*a || *b) {
        while (*a && !isdigit((unsigned char)*a)) a++;
        while (*b && !isdigit((unsigned char)*b)) b++;
        unsigned long x = strtoul(a, (char **)&a, 10), y = strtoul(b, (char **)&b, 10);
        if (x != y) return x < y ? -1 : 1;
    }
    return 0;
}

EXPORT int DriversScan(char16_t *outputXml, int32_t *bufferSize)
{
    if (!inited) return RC_NOT_INIT;
    char *db = read_file(db_path), *d;
    if (!db) return RC_FILE_NOT_EXIST;
    if (!strstr(db, "<DriverCollection")) { free(db); report_crash(crash_cb, "Drivers", db_path); return RC_INVALID_XML; }
    sb_t x = {0};
    sb_add(&x, "<DriverCollection>");
    const char *p = db;
    while ((d = xml_take(&p, "Driver", 1))) {
        char *name = xml_field(d, "Name"), *nv = xml_field(d, "NewVersion"), *old = *name ? module_version(name) : NULL;
        if (old && version_cmp(old, nv) < 0) {
            static const char *fields[] = { "NewDate", "Describe", "DownloadURL" };
            sb_add(&x, "<Driver>");
            sb_tag_ex(&x, "Name", name, 0);
            sb_tag_ex(&x, "OldVersion", old, 0);
            sb_tag_ex(&x, "NewVersion", nv, 0);
            for (int i = 0; i < 3; i++) {
                char *v = xml_field(d, fields[i]);
                sb_tag_ex(&x, fields[i], v, 0);
                free(v);
            }
            sb_add(&x, "</Driver>");
        }
        free(old);
        free(name);
        free(nv);
        free(d);
    }
    sb_add(&x, "</DriverCollection>");
    int r = put_out(x.p, outputXml, bufferSize);
    free(x.p);
    free(db);
    return r;
}
