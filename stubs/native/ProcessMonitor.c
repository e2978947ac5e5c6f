/*
 * Stand-in for ProcessMonitor.dll (the process watcher imported by ProcessMonitorController): not
 * the real module. Start runs a thread that compares /proc every 500 ms with the last look and
 * calls the callback (pid, executable path, 1 = started / 0 = ended) for each process that came
 * or went; kernel threads (no executable) are left out.
 */
#include "standin.h"
#include <dirent.h>
#include <pthread.h>

typedef void (*state_cb_t)(int32_t processId, const char16_t *processPath, int32_t startup);
typedef struct { int pid; char *exe; } proc_t;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int inited, running;
static volatile int stop_flag;
static pthread_t worker;
static crash_cb_t crash_cb;
static state_cb_t state_cb;

static int by_pid(const void *a, const void *b) { return ((const proc_t *)a)->pid - ((const proc_t *)b)->pid; }

/* The processes with an executable, sorted by pid; NULL when /proc can't be read. */
static proc_t *snapshot(int *n)
{
    DIR *d = opendir("/proc");
    if (!d) return NULL;
    int cap = 256;
    proc_t *v = malloc(cap * sizeof *v);
    struct dirent *e;
    *n = 0;
    while ((e = readdir(d))) {
        int pid = atoi(e->d_name);
        char path[64], exe[4096];
        if (pid <= 0) continue;
        snprintf(path, sizeof path, "/proc/%d/exe", pid);
        ssize_t k = readlink(path, exe, sizeof exe - 1);
        if (k <= 0) continue;
        exe[k] = 0;
        if (*n == cap) v = realloc(v, (cap *= 2) * sizeof *v);
        v[*n].pid = pid;
        v[(*n)++].exe = strdup(exe);
    }
    closedir(d);
    qsort(v, *n, sizeof *v, by_pid);
    return v;
}

static void release(proc_t *v, int n)
{
    for (int i = 0; i < n; i++) free(v[i].exe);
    free(v);
}

static void notify(const proc_t *p, int startup)
{
    char16_t *w = malloc((to_u16(p->exe, NULL) + 1) * sizeof *w);
    to_u16(p->exe, w);
    state_cb(p->pid, w, startup);
    free(w);
}

static proc_t *first;
static int nfirst;

static void *watch(void *arg)
{
    int m, nlast = nfirst;
    proc_t *last = first, *now;
    (void)arg;
    while (!stop_flag) {
        for (int i = 0; i < 50 && !stop_flag; i++) usleep(10000);
        if (stop_flag || !(now = snapshot(&m))) {
            if (!stop_flag) report_crash(crash_cb, "ProcessMonitor", "cannot read /proc");
            break;
        }
        int i = 0, j = 0;
        while (i < nlast || j < m) {
            if (j == m || (i < nlast && last[i].pid < now[j].pid)) notify(&last[i++], 0);
            else if (i == nlast || now[j].pid < last[i].pid) notify(&now[j++], 1);
            else if (strcmp(last[i].exe, now[j].exe)) { notify(&last[i++], 0); notify(&now[j++], 1); }
            else { i++; j++; }
        }
        release(last, nlast);
        last = now;
        nlast = m;
    }
    release(last, nlast);
    return NULL;
}

EXPORT int InitModule(crash_cb_t callBack)
{
    crash_cb = callBack;
    inited = 1;
    return RC_OK;
}

EXPORT int Start(state_cb_t callBack)
{
    if (!inited) return RC_NOT_INIT;
    if (!callBack) return RC_INVALID_PARAMS;
    pthread_mutex_lock(&mu);
    if (running) { pthread_mutex_unlock(&mu); return RC_BUSY; }
    if (!(first = snapshot(&nfirst))) { pthread_mutex_unlock(&mu); return RC_EXCEPTION; }
    state_cb = callBack;
    stop_flag = 0;
    int r = pthread_create(&worker, NULL, watch, NULL) == 0 ? RC_OK : RC_EXCEPTION;
    if (r != RC_OK) release(first, nfirst);
    running = r == RC_OK;
    pthread_mutex_unlock(&mu);
    return r;
}

EXPORT int Stop(void)
{
    if (!inited) return RC_NOT_INIT;
    pthread_mutex_lock(&mu);
    if (running) {
        stop_flag = 1;
        pthread_join(worker, NULL);
        running = 0;
    }
    pthread_mutex_unlock(&mu);
    return RC_OK;
}
