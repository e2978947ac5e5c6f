/*
 * Stand-in for Boost.dll (the boost module imported by BoostController): not the real module.
 * Processes come from /proc; boost stops the chosen ones (by file name, never the caller, a
 * blacklisted one or a game pid) and the processes of the chosen services with SIGSTOP, restore
 * resumes them with SIGCONT, and progress goes through the callback. The choices are kept in
 * <configDir>/BoostSettings.txt. "Others": 1 = the power plan (CPU governor "performance"), named
 * and described by InitModule's powerName and powerDescription, 2 = drop the page cache; each acts
 * only where the system lets it.
 */
#include "standin.h"
#include <dirent.h>
#include <signal.h>
#include <pthread.h>
#include <time.h>
#include <sys/types.h>

enum { NORMAL = 1, BOOSTED = 2, STOPED = 4 };
typedef void (*boost_cb_t)(int32_t mainProgress, int32_t freedRAM, int32_t curOptimized, int32_t totalOptimized,
                           int32_t curSuspended, int32_t totalSuspended);
typedef struct { char kind; char name[256]; int a, b; } setting_t; /* P: a=blacklist b=need; S: a=third b=need; O: b=need */

static pthread_mutex_t mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP; /* the callbacks may call back in */
static int inited, boosted, auto_mode, nsettings, nstopped, ngame, governor_set;
static volatile int stop_boost, stop_get;
static char cfg_dir[4096], power_name[256], power_desc[512], old_governor[64];
static boost_cb_t progress_cb;
static crash_cb_t crash_cb;
static setting_t settings[4096];
static pid_t stopped[4096], game_pids[256];

static setting_t *find_setting(char kind, const char *name, int create)
{
    for (int i = 0; i < nsettings; i++)
        if (settings[i].kind == kind && !strcmp(settings[i].name, name)) return &settings[i];
    if (!create || nsettings == 4096) return NULL;
    setting_t *s = &settings[nsettings++];
    memset(s, 0, sizeof *s);
    s->kind = kind;
    snprintf(s->name, sizeof s->name, "%s", name);
    return s;
}

static void load_settings(void)
{
    char path[4200], line[600];
    nsettings = 0;
    snprintf(path, sizeof path, "%s/BoostSettings.txt", cfg_dir);
    FILE *f = fopen(path, "r");
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char kind, name[256];
        int a, b;
        if (sscanf(line, "%c\t%255[^\t]\t%d\t%d", &kind, name, &a, &b) == 4) {
            setting_t *s = find_setting(kind, name, 1);
            if (s) { s->a = a; s->b = b; }
        }
    }
    fclose(f);
}

static int save_settings(void)
{
    char path[4200];
    sb_t b = {0};
    snprintf(path, sizeof path, "%s/BoostSettings.txt", cfg_dir);
    for (int i = 0; i < nsettings; i++)
        sb_add(&b, "%c\t%s\t%d\t%d\n", settings[i].kind, settings[i].name, settings[i].a, settings[i].b);
    int r = write_file(path, sb_str(&b));
    free(b.p);
    return r == 0 ? RC_OK : RC_EXCEPTION;
}

typedef struct { pid_t pid, ppid; char name[256], exe[1024], cmd[1024]; unsigned long long ticks; double mem; } proc_t;

/* Reads one process; 0 for kernel threads and processes gone or out of reach. */
static int read_proc(pid_t pid, proc_t *p)
{
    char path[64], buf[4096];
    memset(p, 0, sizeof *p);
    p->pid = pid;
    snprintf(path, sizeof path, "/proc/%d/exe", pid);
    ssize_t k = readlink(path, p->exe, sizeof p->exe - 1);
    if (k <= 0) return 0;
    p->exe[k] = 0;
    char *del = strstr(p->exe, " (deleted)");
    if (del) *del = 0;
    snprintf(p->name, sizeof p->name, "%s", base_name(p->exe));
    snprintf(path, sizeof path, "/proc/%d/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    size_t n = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[n] = 0;
    char *rp = strrchr(buf, ')');
    if (!rp) return 0;
    unsigned long long ut = 0, st = 0;
    int ppid = 0;
    sscanf(rp + 2, "%*c %d %*d %*d %*d %*d %*u %*u %*u %*u %*u %llu %llu", &ppid, &ut, &st);
    p->ppid = ppid;
    p->ticks = ut + st;
    snprintf(path, sizeof path, "/proc/%d/status", pid);
    if ((f = fopen(path, "r"))) {
        while (fgets(buf, sizeof buf, f))
            if (!strncmp(buf, "VmRSS:", 6)) p->mem = strtod(buf + 6, NULL) / 1024.0;
        fclose(f);
    }
    snprintf(path, sizeof path, "/proc/%d/cmdline", pid);
    if ((f = fopen(path, "r"))) {
        n = fread(p->cmd, 1, sizeof p->cmd - 1, f);
        fclose(f);
        for (size_t i = 0; i + 1 < n; i++) if (!p->cmd[i]) p->cmd[i] = ' ';
        p->cmd[n] = 0;
    }
    return 1;
}

/* All processes but this one; *n gets the count. */
static proc_t *list_procs(int *n)
{
    DIR *d = opendir("/proc");
    int cap = 256;
    proc_t *v = malloc(cap * sizeof *v);
    *n = 0;
    if (!d) { report_crash(crash_cb, "Boost", "cannot read /proc"); return v; }
    struct dirent *e;
    while ((e = readdir(d))) {
        pid_t pid = atoi(e->d_name);
        if (pid <= 1 || pid == getpid()) continue;
        if (*n == cap) v = realloc(v, (cap *= 2) * sizeof *v);
        if (read_proc(pid, &v[*n])) (*n)++;
    }
    closedir(d);
    return v;
}

static long mem_available_kb(void)
{
    char line[256];
    long kb = 0;
    FILE *f = fopen("/proc/meminfo", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (!strncmp(line, "MemAvailable:", 13)) kb = atol(line + 13);
    fclose(f);
    return kb;
}

typedef struct { char name[256], desc[512], exec[1024]; int third; } service_t;

/* systemd service units: the ones under /etc or /usr/local are the machine's own ("third"). */
static service_t *list_services(int *n)
{
    static const char *dirs[] = { "/lib/systemd/system", "/usr/lib/systemd/system", "/usr/local/lib/systemd/system", "/etc/systemd/system" };
    int cap = 64;
    service_t *v = malloc(cap * sizeof *v);
    *n = 0;
    for (int i = 0; i < 4; i++) {
        DIR *d = opendir(dirs[i]);
        if (!d) continue;
        struct dirent *e;
        while ((e = readdir(d))) {
            size_t l = strlen(e->d_name);
            if (l < 9 || strcmp(e->d_name + l - 8, ".service") || strchr(e->d_name, '@')) continue;
            int dup = 0;
            for (int j = 0; j < *n; j++) if (!strcmp(v[j].name, e->d_name)) dup = 1;
            if (dup) continue;
            if (*n == cap) v = realloc(v, (cap *= 2) * sizeof *v);
            service_t *s = &v[*n];
            memset(s, 0, sizeof *s);
            snprintf(s->name, sizeof s->name, "%s", e->d_name);
            s->third = i >= 2;
            char path[4200], line[1200];
            snprintf(path, sizeof path, "%s/%s", dirs[i], e->d_name);
            FILE *f = fopen(path, "r");
            if (!f) continue;
            while (fgets(line, sizeof line, f)) {
                line[strcspn(line, "\r\n")] = 0;
                if (!strncmp(line, "Description=", 12)) snprintf(s->desc, sizeof s->desc, "%s", line + 12);
                else if (!strncmp(line, "ExecStart=", 10) && !s->exec[0]) {
                    const char *x = line + 10;
                    while (*x && strchr("-@+!:", *x)) x++;
                    snprintf(s->exec, sizeof s->exec, "%.*s", (int)strcspn(x, " \t"), x);
                }
            }
            fclose(f);
            (*n)++;
        }
        closedir(d);
    }
    return v;
}

EXPORT int __InitModule(const char16_t *configDir, const char16_t *powerName, const char16_t *powerDescription,
                        boost_cb_t progressCallback, crash_cb_t crashCallBack)
{
    char *dir = u8path(configDir), *pn = u8(powerName), *pd = u8(powerDescription);
    pthread_mutex_lock(&mu);
    snprintf(cfg_dir, sizeof cfg_dir, "%s", dir);
    snprintf(power_name, sizeof power_name, "%s", pn);
    snprintf(power_desc, sizeof power_desc, "%s", pd);
    mkdirs(cfg_dir);
    progress_cb = progressCallback;
    crash_cb = crashCallBack;
    load_settings();
    inited = 1;
    pthread_mutex_unlock(&mu);
    free(dir);
    free(pn);
    free(pd);
    return RC_OK;
}

static int is_game(pid_t pid)
{
    for (int i = 0; i < ngame; i++) if (game_pids[i] == pid) return 1;
    return 0;
}

static void report(int main, long freed, int co, int to, int cs, int ts)
{
    if (progress_cb) progress_cb(main, (int32_t)(freed > 0 ? freed : 0), co, to, cs, ts);
}

/* Others: 1 sets the CPU governor to performance, 2 drops the page cache. Returns 1 when applied. */
static int apply_other(int id, int on)
{
    const char *gov = "/sys/devices/system/cpu/cpu0/cpufreq/scaling_governor";
    if (id == 1) {
        if (on) {
            char *old = read_file(gov);
            if (!old) return 0;
            snprintf(old_governor, sizeof old_governor, "%.*s", (int)strcspn(old, "\n"), old);
            free(old);
            FILE *f = fopen(gov, "w");
            if (!f) return 0;
            governor_set = fputs("performance", f) >= 0 && fclose(f) == 0;
            return governor_set;
        }
        if (!governor_set) return 0;
        FILE *f = fopen(gov, "w");
        if (!f) return 0;
        fputs(old_governor, f);
        fclose(f);
        governor_set = 0;
        return 1;
    }
    if (id == 2 && on) {
        sync();
        FILE *f = fopen("/proc/sys/vm/drop_caches", "w");
        if (!f) return 0;
        fputs("1", f);
        return fclose(f) == 0;
    }
    return 0;
}

static void resume_all(int *done, int total, int co, int to)
{
    for (int i = 0; i < nstopped; i++) {
        kill(stopped[i], SIGCONT);
        report(total ? (++*done) * 100 / total : 100, 0, co, to, nstopped - i - 1, nstopped);
    }
    nstopped = 0;
}

EXPORT int __StartBoost(int32_t *boostState)
{
    pthread_mutex_lock(&mu);
    if (!inited) { pthread_mutex_unlock(&mu); return RC_NOT_INIT; }
    if (boosted) { *boostState = BOOSTED; pthread_mutex_unlock(&mu); return RC_OK; }
    stop_boost = 0;
    long before = mem_available_kb();
    int n, ns;
    proc_t *ps = list_procs(&n);
    service_t *svc = list_services(&ns);
    pid_t *targets = malloc((n + 1) * sizeof *targets);
    int nt = 0, to = 0, co = 0, cs = 0;
    for (int i = 0; i < n; i++) {
        if (is_game(ps[i].pid)) continue;
        setting_t *s = find_setting('P', ps[i].name, 0);
        int need = s && s->b && !s->a;
        for (int j = 0; j < ns && !need; j++) {
            setting_t *ss = find_setting('S', svc[j].name, 0);
            need = ss && ss->b && svc[j].exec[0] && !strcmp(svc[j].exec, ps[i].exe);
        }
        if (need) targets[nt++] = ps[i].pid;
    }
    for (int i = 0; i < nsettings; i++) if (settings[i].kind == 'O' && settings[i].b) to++;
    report(0, 0, 0, to, 0, nt);
    for (int i = 0; i < nt && !stop_boost; i++) {
        if (kill(targets[i], SIGSTOP) == 0) stopped[nstopped++] = targets[i];
        cs++;
        report(cs * 90 / (nt ? nt : 1), (mem_available_kb() - before) / 1024, co, to, cs, nt);
    }
    for (int i = 0; i < nsettings && !stop_boost; i++)
        if (settings[i].kind == 'O' && settings[i].b) co += apply_other(atoi(settings[i].name), 1);
    int done = 0;
    if (stop_boost) {
        resume_all(&done, nstopped, co, to);
        apply_other(1, 0);
        *boostState = STOPED;
    } else {
        boosted = 1;
        *boostState = BOOSTED;
        report(100, (mem_available_kb() - before) / 1024, co, to, cs, nt);
    }
    free(ps);
    free(svc);
    free(targets);
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

EXPORT int __Restore(int32_t *boostState)
{
    pthread_mutex_lock(&mu);
    if (!inited) { pthread_mutex_unlock(&mu); return RC_NOT_INIT; }
    int done = 0, total = nstopped;
    report(0, 0, 0, 0, nstopped, nstopped);
    resume_all(&done, total, 0, 0);
    apply_other(1, 0);
    boosted = 0;
    *boostState = NORMAL;
    report(100, 0, 0, 0, 0, total);
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

EXPORT void __Stop(void) { stop_boost = 1; }

EXPORT int __GetProcessesDetail(char16_t *buf, int32_t *size)
{
    if (!inited) return RC_NOT_INIT;
    stop_get = 0;
    int n1, n2;
    proc_t *a = list_procs(&n1);
    struct timespec t0, t1;
    clock_gettime(CLOCK_MONOTONIC, &t0);
    for (int i = 0; i < 10 && !stop_get; i++) usleep(10000);
    proc_t *b = list_procs(&n2);
    clock_gettime(CLOCK_MONOTONIC, &t1);
    double secs = (t1.tv_sec - t0.tv_sec) + (t1.tv_nsec - t0.tv_nsec) / 1e9;
    double hz = sysconf(_SC_CLK_TCK) * secs * sysconf(_SC_NPROCESSORS_ONLN);
    sb_t x = {0};
    sb_add(&x, "<BoostProcessesCollection>");
    pthread_mutex_lock(&mu);
    for (int i = 0; i < n2; i++) {
        double cpu = 0;
        for (int j = 0; j < n1; j++)
            if (a[j].pid == b[i].pid && b[i].ticks >= a[j].ticks) cpu = hz > 0 ? (b[i].ticks - a[j].ticks) * 100.0 / hz : 0;
        setting_t *s = find_setting('P', b[i].name, 0);
        char num[64];
        sb_add(&x, "<BoostProcesses>");
        sb_tag(&x, "NeedBoost", s && s->b ? "true" : "false");
        sb_tag(&x, "Name", b[i].name);
        sb_tag(&x, "Description", b[i].cmd);
        sb_tag(&x, "FilePath", b[i].exe);
        sb_add(&x, "<Pid>%d</Pid><ParentPid>%d</ParentPid>", b[i].pid, b[i].ppid);
        snprintf(num, sizeof num, "%.2f", cpu);
        sb_tag(&x, "CpuUsage", num);
        snprintf(num, sizeof num, "%.2f", b[i].mem);
        sb_tag(&x, "MemUsage", num);
        sb_tag(&x, "BlackList", s && s->a ? "true" : "false");
        sb_add(&x, "</BoostProcesses>");
    }
    pthread_mutex_unlock(&mu);
    sb_add(&x, "</BoostProcessesCollection>");
    int r = put_out(sb_str(&x), buf, size);
    free(a);
    free(b);
    free(x.p);
    return r;
}

EXPORT int __SetProcessesBoost(const char16_t *name, BOOL inBlackList, BOOL needBoost)
{
    if (!inited) return RC_NOT_INIT;
    char *n = u8(name);
    pthread_mutex_lock(&mu);
    setting_t *s = *n ? find_setting('P', n, 1) : NULL;
    int r = s ? (s->a = inBlackList != 0, s->b = needBoost != 0, save_settings()) : RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free(n);
    return r;
}

EXPORT int __GetServicesDetail(char16_t *buf, int32_t *size)
{
    if (!inited) return RC_NOT_INIT;
    int n;
    service_t *v = list_services(&n);
    sb_t x = {0};
    sb_add(&x, "<BoostServicesCollection>");
    pthread_mutex_lock(&mu);
    for (int i = 0; i < n; i++) {
        setting_t *s = find_setting('S', v[i].name, 0);
        sb_add(&x, "<BoostServices>");
        sb_tag(&x, "NeedBoost", s && s->b ? "true" : "false");
        sb_tag(&x, "Name", v[i].name);
        sb_tag(&x, "IsThirdService", v[i].third ? "true" : "false");
        sb_tag(&x, "Description", v[i].desc);
        sb_add(&x, "</BoostServices>");
    }
    pthread_mutex_unlock(&mu);
    sb_add(&x, "</BoostServicesCollection>");
    int r = put_out(sb_str(&x), buf, size);
    free(v);
    free(x.p);
    return r;
}

EXPORT int __SetServicesBoost(const char16_t *name, BOOL isThirdService, BOOL needBoost)
{
    if (!inited) return RC_NOT_INIT;
    char *n = u8(name);
    pthread_mutex_lock(&mu);
    setting_t *s = *n ? find_setting('S', n, 1) : NULL;
    int r = s ? (s->a = isThirdService != 0, s->b = needBoost != 0, save_settings()) : RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free(n);
    return r;
}

EXPORT int __GetOthersDetail(char16_t *buf, int32_t *size)
{
    if (!inited) return RC_NOT_INIT;
    sb_t x = {0};
    sb_add(&x, "<BoostOthersCollection>");
    pthread_mutex_lock(&mu);
    for (int id = 1; id <= 2; id++) {
        char key[16];
        snprintf(key, sizeof key, "%d", id);
        setting_t *s = find_setting('O', key, 0);
        sb_add(&x, "<BoostOthers><NeedBoost>%s</NeedBoost><ID>%d</ID>", s && s->b ? "true" : "false", id);
        sb_tag(&x, "Name", id == 1 ? power_name : "Free the file cache");
        sb_tag(&x, "Description", id == 1 ? power_desc : "Drop the system's page cache before the game starts");
        sb_add(&x, "</BoostOthers>");
    }
    pthread_mutex_unlock(&mu);
    sb_add(&x, "</BoostOthersCollection>");
    int r = put_out(sb_str(&x), buf, size);
    free(x.p);
    return r;
}

EXPORT int __SetOthersBoost(const char16_t *id, BOOL needBoost)
{
    if (!inited) return RC_NOT_INIT;
    char *n = u8(id);
    int k = atoi(n), r;
    pthread_mutex_lock(&mu);
    setting_t *s = k >= 1 && k <= 2 ? find_setting('O', n, 1) : NULL;
    r = s ? (s->b = needBoost != 0, save_settings()) : RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free(n);
    return r;
}

/* The game's processes: kept out of boost while the game desktop is on. */
EXPORT int __SetGamePid(const char16_t *xml)
{
    if (!inited) return RC_NOT_INIT;
    char *s = u8(xml), *v;
    const char *p = s;
    int r = RC_OK;
    if (!strstr(s, "<Values")) r = RC_INVALID_XML;
    pthread_mutex_lock(&mu);
    if (r == RC_OK) {
        ngame = 0;
        while (ngame < 256 && (v = xml_take(&p, "Value", 0))) { if (atoi(v) > 0) game_pids[ngame++] = atoi(v); free(v); }
    }
    pthread_mutex_unlock(&mu);
    free(s);
    return r;
}

EXPORT BOOL __IsBoosted(void) { return boosted; }

EXPORT int __ExitGameDesk(void)
{
    if (!inited) return RC_NOT_INIT;
    pthread_mutex_lock(&mu);
    int had = ngame;
    ngame = 0;
    pthread_mutex_unlock(&mu);
    return had ? RC_OK : RC_FALSE;
}

EXPORT int __ChangeConfigInfo(const char16_t *currentUserConfigDir, BOOL autoMode)
{
    if (!inited) return RC_NOT_INIT;
    char *dir = u8path(currentUserConfigDir);
    pthread_mutex_lock(&mu);
    snprintf(cfg_dir, sizeof cfg_dir, "%s", dir);
    mkdirs(cfg_dir);
    load_settings();
    auto_mode = autoMode != 0;
    pthread_mutex_unlock(&mu);
    free(dir);
    return RC_OK;
}

EXPORT BOOL __IsGameDeskTopEnable(void)
{
    for (int i = 0; i < ngame; i++) if (kill(game_pids[i], 0) == 0) return 1;
    return 0;
}

/* TRUE while a desktop shell runs. */
EXPORT BOOL __CheckExplorerEnable(void)
{
    static const char *shells[] = { "gnome-shell", "plasmashell", "xfdesktop", "xfce4-panel", "lxpanel", "mate-panel", "cinnamon", "explorer.exe" };
    int n, found = 0;
    proc_t *v = list_procs(&n);
    for (int i = 0; i < n && !found; i++)
        for (int j = 0; j < 8; j++) if (!strcmp(v[i].name, shells[j])) found = 1;
    free(v);
    return found;
}

EXPORT void __StopGetOperate(void) { stop_get = 1; }

EXPORT void __ReleaseModel(void)
{
    int32_t st;
    if (boosted) __Restore(&st);
    pthread_mutex_lock(&mu);
    inited = 0;
    progress_cb = NULL;
    crash_cb = NULL;
    pthread_mutex_unlock(&mu);
}
