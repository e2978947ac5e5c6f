/*
 * Stand-in for Diagnose.dll (the component diagnoser imported by DiagnoseController): not the
 * real module. StartDiagnose reports, on the caller's thread, the machine's operating system, CPU,
 * memory, disks and displays as an ID/ParentID tree (groups have ParentID "0"), read from
 * /etc/os-release, uname, /proc/cpuinfo, /proc/meminfo, /proc/mounts with statvfs and
 * /sys/class/drm, with progress through the callback, and returns when it is done (StopDiagnose,
 * from another thread, cuts it short and waits for it). Also exports GetRegistersInfo (WinApi's
 * register dump for the crash report).
 */
#include "standin.h"
#include <pthread.h>
#include <sys/utsname.h>
#include <sys/statvfs.h>
#include <dirent.h>

typedef void (*progress_cb_t)(int32_t progress);
typedef void (*report_cb_t)(const char16_t *id, const char16_t *langCode, const char16_t *value, const char16_t *parentId);

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int inited, running;
static volatile int stop_diag;
static pthread_cond_t done = PTHREAD_COND_INITIALIZER;
static crash_cb_t crash_cb;
static progress_cb_t progress_cb;
static report_cb_t report_cb;

static void item(const char *id, const char *lang, const char *value, const char *parent)
{
    char16_t a[64], b[128], c[1024], d[64];
    put_capped(id, a, 64);
    put_capped(lang, b, 128);
    put_capped(value, c, 1024);
    put_capped(parent, d, 64);
    if (report_cb) report_cb(a, b, c, d);
}

/* The value of "key" in a "key: value" / "key=value" file, first match; NULL when absent. */
static char *file_value(const char *path, const char *key, char sep)
{
    FILE *f = fopen(path, "r");
    char line[1024], *r = NULL;
    size_t kl = strlen(key);
    if (!f) return NULL;
    while (!r && fgets(line, sizeof line, f)) {
        if (strncmp(line, key, kl)) continue;
        char *p = line + kl;
        while (*p == ' ' || *p == '\t') p++;
        if (*p != sep) continue;
        p++;
        while (*p == ' ' || *p == '"') p++;
        p[strcspn(p, "\"\r\n")] = 0;
        r = strdup(p);
    }
    fclose(f);
    return r;
}

static void os_items(void)
{
    struct utsname u;
    char *pretty = file_value("/etc/os-release", "PRETTY_NAME", '=');
    uname(&u);
    item("1", "Diagnose_OperatingSystem", "", "0");
    item("1.1", "Diagnose_OSName", pretty ? pretty : u.sysname, "1");
    item("1.2", "Diagnose_OSVersion", u.release, "1");
    item("1.3", "Diagnose_OSArchitecture", u.machine, "1");
    item("1.4", "Diagnose_ComputerName", u.nodename, "1");
    free(pretty);
}

static void cpu_items(void)
{
    FILE *f = fopen("/proc/cpuinfo", "r");
    char line[1024], model[512] = "", mhz[64] = "", phys[256][16];
    int logical = 0, nphys = 0;
    if (!f) { report_crash(crash_cb, "Diagnose", "cannot read /proc/cpuinfo"); return; }
    while (fgets(line, sizeof line, f)) {
        char *v = strchr(line, ':');
        if (!v) continue;
        v += 1 + (v[1] == ' ');
        v[strcspn(v, "\n")] = 0;
        if (!strncmp(line, "processor", 9)) logical++;
        else if (!strncmp(line, "model name", 10) && !model[0]) snprintf(model, sizeof model, "%s", v);
        else if (!strncmp(line, "cpu MHz", 7) && !mhz[0]) snprintf(mhz, sizeof mhz, "%s", v);
        else if (!strncmp(line, "physical id", 11)) {
            int seen = 0;
            for (int i = 0; i < nphys; i++) if (!strcmp(phys[i], v)) seen = 1;
            if (!seen && nphys < 256) snprintf(phys[nphys++], 16, "%s", v);
        }
    }
    fclose(f);
    char n[32];
    item("2", "Diagnose_CPU", "", "0");
    item("2.1", "Diagnose_CPUName", model, "2");
    snprintf(n, sizeof n, "%d", nphys ? nphys : 1);
    item("2.2", "Diagnose_PhysicalCPUCount", n, "2");
    snprintf(n, sizeof n, "%d", logical);
    item("2.3", "Diagnose_LogicalProcessors", n, "2");
    item("2.4", "Diagnose_CPUSpeed", mhz, "2");
}

static void memory_items(void)
{
    char *total = file_value("/proc/meminfo", "MemTotal", ':'), *avail = file_value("/proc/meminfo", "MemAvailable", ':');
    char a[64], b[64];
    snprintf(a, sizeof a, "%ld", total ? atol(total) / 1024 : 0);
    snprintf(b, sizeof b, "%ld", avail ? atol(avail) / 1024 : 0);
    item("3", "Diagnose_Memory", "", "0");
    item("3.1", "Diagnose_TotalRAM", a, "3");
    item("3.2", "Diagnose_AvailableRAM", b, "3");
    free(total);
    free(avail);
}

static void disk_items(void)
{
    FILE *f = fopen("/proc/mounts", "r");
    char dev[512], dir[512], seen[64][512], id[32], v[128];
    int n = 0;
    item("4", "Diagnose_Disk", "", "0");
    if (!f) return;
    while (n < 64 && fscanf(f, "%511s %511s %*s %*s %*d %*d", dev, dir) == 2) {
        if (strncmp(dev, "/dev/", 5)) continue;
        int dup = 0;
        for (int i = 0; i < n; i++) if (!strcmp(seen[i], dev)) dup = 1;
        struct statvfs s;
        if (dup || statvfs(dir, &s) < 0) continue;
        snprintf(seen[n++], 512, "%s", dev);
        snprintf(id, sizeof id, "4.%d", n);
        item(id, "Diagnose_DiskName", dir, "4");
        snprintf(v, sizeof v, "%.2f", (double)s.f_blocks * s.f_frsize / (1 << 30));
        snprintf(dev, sizeof dev, "%s.1", id);
        item(dev, "Diagnose_TotalSpace", v, id);
        snprintf(v, sizeof v, "%.2f", (double)s.f_bavail * s.f_frsize / (1 << 30));
        snprintf(dev, sizeof dev, "%s.2", id);
        item(dev, "Diagnose_FreeSpace", v, id);
    }
    fclose(f);
}

static void display_items(void)
{
    DIR *d = opendir("/sys/class/drm");
    struct dirent *e;
    int n = 0;
    item("5", "Diagnose_Display", "", "0");
    while (d && (e = readdir(d))) {
        char path[600], id[32], *status, *modes;
        if (strncmp(e->d_name, "card", 4) || !strchr(e->d_name, '-')) continue;
        snprintf(path, sizeof path, "/sys/class/drm/%s/status", e->d_name);
        status = read_file(path);
        if (status && !strncmp(status, "connected", 9)) {
            snprintf(path, sizeof path, "/sys/class/drm/%s/modes", e->d_name);
            modes = read_file(path);
            snprintf(id, sizeof id, "5.%d", ++n);
            item(id, "Diagnose_DisplayName", e->d_name, "5");
            if (modes) modes[strcspn(modes, "\n")] = 0;
            snprintf(path, sizeof path, "%s.1", id);
            item(path, "Diagnose_DisplayResolution", modes ? modes : "", id);
            free(modes);
        }
        free(status);
    }
    if (d) closedir(d);
    char c[16];
    snprintf(c, sizeof c, "%d", n);
    item("5.0", "Diagnose_DisplayCount", c, "5");
}

static void *run(void *arg)
{
    (void)arg;
    void (*steps[])(void) = { os_items, cpu_items, memory_items, disk_items, display_items };
    for (int i = 0; i < 5 && !stop_diag; i++) {
        steps[i]();
        if (progress_cb) progress_cb((i + 1) * 20);
    }
    return NULL;
}

EXPORT int InitModule(crash_cb_t dllCrashedCallback, progress_cb_t progressChangedCallback)
{
    pthread_mutex_lock(&mu);
    crash_cb = dllCrashedCallback;
    progress_cb = progressChangedCallback;
    inited = 1;
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

EXPORT int StopDiagnose(void)
{
    if (!inited) return RC_NOT_INIT;
    pthread_mutex_lock(&mu);
    stop_diag = running;
    while (running) pthread_cond_wait(&done, &mu);
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

EXPORT int FreeModule(void)
{
    StopDiagnose();
    inited = 0;
    return RC_OK;
}

EXPORT int StartDiagnose(report_cb_t callback)
{
    if (!inited) return RC_NOT_INIT;
    pthread_mutex_lock(&mu);
    while (running) pthread_cond_wait(&done, &mu);
    report_cb = callback;
    stop_diag = 0;
    running = 1;
    pthread_mutex_unlock(&mu);
    run(NULL);
    pthread_mutex_lock(&mu);
    running = 0;
    pthread_cond_broadcast(&done);
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

/* The general registers at the call, low 32 bits (x86-64: rax..rbp). */
EXPORT void GetRegistersInfo(int32_t *eax, int32_t *ebx, int32_t *ecx, int32_t *edx, int32_t *esi, int32_t *edi,
                             int32_t *esp, int32_t *ebp)
{
#if defined(__x86_64__)
    uint64_t r[8];
    __asm__ volatile("mov %%rax, 0(%0)\n\tmov %%rbx, 8(%0)\n\tmov %%rcx, 16(%0)\n\tmov %%rdx, 24(%0)\n\t"
                     "mov %%rsi, 32(%0)\n\tmov %%rdi, 40(%0)\n\tmov %%rsp, 48(%0)\n\tmov %%rbp, 56(%0)"
                     : : "r"(r) : "memory");
    *eax = (int32_t)r[0]; *ebx = (int32_t)r[1]; *ecx = (int32_t)r[2]; *edx = (int32_t)r[3];
    *esi = (int32_t)r[4]; *edi = (int32_t)r[5]; *esp = (int32_t)r[6]; *ebp = (int32_t)r[7];
#else
    *eax = *ebx = *ecx = *edx = *esi = *edi = *esp = *ebp = 0;
#endif
}
