/*
 * Stand-in for Defrag.dll (the file defragmenter imported by DefragController): not the real
 * module. The defrag items are kept as a DefragCollection in the config file given at InitModule.
 * StartDefrag walks the target (a file or a folder, staying on its file system), counts each
 * file's extents with FS_IOC_FIEMAP and rewrites a fragmented file into a preallocated copy that
 * replaces it when the copy has fewer extents; progress goes through the callback.
 * CheckIsSSDDevice reads /sys/dev/block/<major:minor>/queue/rotational.
 */
#include "standin.h"
#include <fcntl.h>
#include <ftw.h>
#include <pthread.h>
#include <time.h>
#include <sys/ioctl.h>
#include <sys/sysmacros.h>
#include <linux/fs.h>
#include <linux/fiemap.h>

typedef void (*progress_cb_t)(int32_t progress);
typedef struct { char *name, *target; } item_t;

static pthread_mutex_t mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP; /* the callbacks may call back in */
static int inited, nitems;
static volatile int stop_defrag;
static char cfg_path[4096];
static progress_cb_t progress_cb;
static crash_cb_t crash_cb;
static item_t items[1024];
/* The result of a run whose output did not fit, handed out again on the caller's retry. */
static char *pending_target, *pending_xml;
/* Files of the running walk. */
static char **files;
static int nfiles, capfiles;

static char *items_xml(void)
{
    sb_t b = {0};
    sb_add(&b, "<DefragCollection>");
    for (int i = 0; i < nitems; i++) {
        sb_add(&b, "<Defrag>");
        sb_tag(&b, "Name", items[i].name);
        sb_tag(&b, "Target", items[i].target);
        sb_add(&b, "</Defrag>");
    }
    sb_add(&b, "</DefragCollection>");
    return b.p;
}

/* Adds or updates the items of a DefragCollection; returns how many it held. */
static int merge_items(const char *xml)
{
    const char *p = xml;
    char *d;
    int n = 0;
    while ((d = xml_take(&p, "Defrag", 1))) {
        char *name = xml_field(d, "Name"), *target = xml_field(d, "Target");
        for (char *q = target; *q; q++) if (*q == '\\') *q = '/';
        int i = 0;
        while (i < nitems && strcmp(items[i].target, target)) i++;
        if (*target && i < 1024) {
            if (i == nitems) { items[nitems++].target = target; target = NULL; }
            else free(items[i].name);
            items[i].name = name;
            name = NULL;
            n++;
        }
        free(name);
        free(target);
        free(d);
    }
    return n;
}

static int save_items(void)
{
    char *x = items_xml();
    int r = write_file(cfg_path, x);
    free(x);
    return r == 0 ? RC_OK : RC_EXCEPTION;
}

EXPORT int InitModule(const char16_t *configFilePath, crash_cb_t crashedCallBack, progress_cb_t defragProgressCallback)
{
    char *path = u8path(configFilePath);
    pthread_mutex_lock(&mu);
    snprintf(cfg_path, sizeof cfg_path, "%s", path);
    crash_cb = crashedCallBack;
    progress_cb = defragProgressCallback;
    for (int i = 0; i < nitems; i++) { free(items[i].name); free(items[i].target); }
    nitems = 0;
    char *x = read_file(cfg_path);
    if (x) { merge_items(x); free(x); }
    inited = 1;
    pthread_mutex_unlock(&mu);
    free(path);
    return RC_OK;
}

EXPORT int FreeModule(void)
{
    pthread_mutex_lock(&mu);
    inited = 0;
    crash_cb = NULL;
    progress_cb = NULL;
    pthread_mutex_unlock(&mu);
    return RC_OK;
}

EXPORT int AddDefragItem(const char16_t *inputXml)
{
    if (!inited) return RC_NOT_INIT;
    char *x = u8(inputXml);
    pthread_mutex_lock(&mu);
    int r = strstr(x, "<DefragCollection") ? (merge_items(x), save_items()) : RC_INVALID_XML;
    pthread_mutex_unlock(&mu);
    free(x);
    return r;
}

EXPORT int DeleteDefragItem(const char16_t *defragTarget)
{
    if (!inited) return RC_NOT_INIT;
    char *t = u8path(defragTarget);
    pthread_mutex_lock(&mu);
    for (int i = 0; i < nitems; i++)
        if (!strcmp(items[i].target, t)) {
            free(items[i].name);
            free(items[i].target);
            items[i] = items[--nitems];
            break;
        }
    int r = save_items();
    pthread_mutex_unlock(&mu);
    free(t);
    return r;
}

EXPORT int GetDefragData(char16_t *outputXml, int32_t *bufferSize)
{
    if (!inited) return RC_NOT_INIT;
    pthread_mutex_lock(&mu);
    char *x = items_xml();
    pthread_mutex_unlock(&mu);
    int r = put_out(x, outputXml, bufferSize);
    free(x);
    return r;
}

static int extents(const char *path)
{
    int fd = open(path, O_RDONLY);
    if (fd < 0) return -1;
    struct fiemap fm;
    memset(&fm, 0, sizeof fm);
    fm.fm_length = FIEMAP_MAX_OFFSET;
    fm.fm_flags = FIEMAP_FLAG_SYNC;
    int r = ioctl(fd, FS_IOC_FIEMAP, &fm) < 0 ? -1 : (int)fm.fm_mapped_extents;
    close(fd);
    return r;
}

static int collect(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    (void)ftw;
    if (flag == FTW_F && S_ISREG(st->st_mode)) {
        if (nfiles == capfiles) files = realloc(files, (capfiles = capfiles ? capfiles * 2 : 64) * sizeof *files);
        files[nfiles++] = strdup(path);
    }
    return stop_defrag;
}

/* Rewrites the file into a preallocated copy; returns the extents the file has afterwards. */
static int rewrite(const char *path, int before)
{
    struct stat st;
    char tmp[4200];
    if (stat(path, &st) < 0) return before;
    snprintf(tmp, sizeof tmp, "%s.defrag-XXXXXX", path);
    int out = mkstemp(tmp), in = open(path, O_RDONLY);
    if (out < 0 || in < 0) { if (out >= 0) { close(out); unlink(tmp); } if (in >= 0) close(in); return before; }
    int ok = posix_fallocate(out, 0, st.st_size) == 0;
    static char buf[1 << 20];
    ssize_t k;
    while (ok && (k = read(in, buf, sizeof buf)) > 0)
        ok = write(out, buf, k) == k;
    close(in);
    ok = ok && fsync(out) == 0;
    if (ok) {
        if (fchown(out, st.st_uid, st.st_gid) != 0) { /* keep the copy's owner */ }
        fchmod(out, st.st_mode & 07777);
        struct timespec ts[2] = { st.st_atim, st.st_mtim };
        futimens(out, ts);
    }
    close(out);
    int after = ok ? extents(tmp) : -1;
    if (ok && after >= 0 && after < before && rename(tmp, path) == 0) return after;
    unlink(tmp);
    return before;
}

static void stamp(char *out, size_t n, time_t t)
{
    struct tm tm;
    localtime_r(&t, &tm);
    strftime(out, n, "%Y-%m-%d %H:%M:%S", &tm);
}

EXPORT int StartDefrag(const char16_t *defragTarget, char16_t *outputXml, int32_t *bufferSize)
{
    if (!inited) return RC_NOT_INIT;
    char *target = u8path(defragTarget);
    pthread_mutex_lock(&mu);
    if (pending_target && !strcmp(pending_target, target)) {
        int r = put_out(pending_xml, outputXml, bufferSize);
        if (r == RC_OK) { free(pending_target); free(pending_xml); pending_target = pending_xml = NULL; }
        pthread_mutex_unlock(&mu);
        free(target);
        return r;
    }
    struct stat st;
    if (!*target || stat(target, &st) < 0) { pthread_mutex_unlock(&mu); free(target); return RC_FILE_NOT_EXIST; }
    stop_defrag = 0;
    time_t t0 = time(NULL);
    nfiles = 0;
    if (nftw(target, collect, 32, FTW_PHYS | FTW_MOUNT) < 0) report_crash(crash_cb, "Defrag", target);
    int fragBefore = 0, fragAfter = 0, done = 0;
    sb_t ff = {0};
    for (int i = 0; i < nfiles; i++) {
        if (!stop_defrag) {
            int e = extents(files[i]);
            if (e > 1) {
                fragBefore++;
                struct stat fs;
                stat(files[i], &fs);
                sb_add(&ff, "<FragmentFile>");
                sb_tag(&ff, "FileName", files[i]);
                sb_add(&ff, "<FileSize>%lld</FileSize><FragmentsSize>%d</FragmentsSize></FragmentFile>", (long long)fs.st_size, e);
                if (rewrite(files[i], e) > 1) fragAfter++;
            }
            done++;
            if (progress_cb) progress_cb(done * 100 / nfiles);
        }
        free(files[i]);
    }
    if (progress_cb && nfiles == 0) progress_cb(100);
    time_t t1 = time(NULL);
    long el = (long)(t1 - t0);
    char a[32], b[32];
    stamp(a, sizeof a, t0);
    stamp(b, sizeof b, t1);
    sb_t x = {0};
    sb_add(&x, "<DefragResult><StartAt>%s</StartAt><CompletedAt>%s</CompletedAt>", a, b);
    sb_add(&x, "<ElapsedTime>%02ld:%02ld:%02ld</ElapsedTime><TotalFiles>%d</TotalFiles>", el / 3600, el / 60 % 60, el % 60, done);
    sb_add(&x, "<FragmentBefore>%.2f</FragmentBefore><FragmentAfter>%.2f</FragmentAfter>",
           done ? fragBefore * 100.0 / done : 0.0, done ? fragAfter * 100.0 / done : 0.0);
    sb_add(&x, "<FragmentFiles>%s</FragmentFiles></DefragResult>", sb_str(&ff));
    int r = put_out(x.p, outputXml, bufferSize);
    if (r == RC_BUFFER_TOO_SMALL) { pending_target = target; pending_xml = x.p; target = NULL; x.p = NULL; }
    pthread_mutex_unlock(&mu);
    free(ff.p);
    free(x.p);
    free(target);
    return r;
}

EXPORT int StopDefrag(void)
{
    if (!inited) return RC_NOT_INIT;
    stop_defrag = 1;
    return RC_OK;
}

/* 1 when the path lies on a non-rotational device, 0 when not, 10 when it does not exist. */
EXPORT int CheckIsSSDDevice(const char16_t *defragPath)
{
    char *p = u8path(defragPath), sys[128];
    struct stat st;
    int r = stat(p, &st);
    free(p);
    if (r < 0) return RC_FILE_NOT_EXIST;
    snprintf(sys, sizeof sys, "/sys/dev/block/%u:%u/queue/rotational", major(st.st_dev), minor(st.st_dev));
    char *v = read_file(sys);
    if (!v) {
        snprintf(sys, sizeof sys, "/sys/dev/block/%u:%u/../queue/rotational", major(st.st_dev), minor(st.st_dev));
        v = read_file(sys);
    }
    r = v && v[0] == '0';
    free(v);
    return r;
}
