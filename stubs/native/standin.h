/*
 * Stand-in helpers shared by the C stand-ins in this folder. These files stand in for the Windows
 * modules (Boost.dll, Defrag.dll, ...) that the program imports and that can't be had here: each
 * builds into lib<Name>.so, which Mono loads for DllImport("<Name>.dll"), and does the module's
 * work on Linux. Strings under CharSet.Unicode arrive as UTF-16 (char16_t), a default bool is a
 * 4-byte int, and an output buffer follows the retry protocol: when (buf, *size) is too small the
 * call returns 20 and sets *size to the characters needed, NUL included.
 */
#ifndef STANDIN_H
#define STANDIN_H
#define _GNU_SOURCE
#include <uchar.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <stdarg.h>
#include <unistd.h>
#include <errno.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL;

/* NativeOperateResult codes. */
enum { RC_OK = 0, RC_EXCEPTION = 1, RC_UNKNOWN = 2, RC_BUSY = 3, RC_NOT_INIT = 4, RC_FALSE = 6,
       RC_FILE_NOT_EXIST = 10, RC_INVALID_FIELD = 14, RC_INVALID_PARAMS = 15, RC_BUFFER_TOO_SMALL = 20,
       RC_INVALID_XML = 21, RC_GAME_ALREADY_ADDED = 30, RC_DOWNLOAD_FAILED = 41 };

typedef void (*crash_cb_t)(const char16_t *logFilePath);

/* UTF-16 to a malloc'd UTF-8 string ("" for NULL). */
static inline char *u8(const char16_t *s)
{
    size_t n = 0, i = 0;
    if (s) while (s[n]) n++;
    char *o = malloc(n * 3 + 1), *p = o;
    for (; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return o;
}

/* A path from the program: Windows separators become '/'. */
static inline char *u8path(const char16_t *s)
{
    char *p = u8(s);
    for (char *q = p; *q; q++) if (*q == '\\') *q = '/';
    return p;
}

/* UTF-8 into out (when not NULL); returns the UTF-16 units written/needed, without the NUL. */
static inline size_t to_u16(const char *s, char16_t *out)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = (c & 7) << 18 | (p[0] & 63) << 12 | (p[1] & 63) << 6 | (p[2] & 63); p += 3; }
        else if (c >= 0xE0 && p[0] && p[1]) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = (c & 31) << 6 | (p[0] & 63); p += 1; }
        if (c >= 0x10000) {
            if (out) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
            n += 2;
        } else {
            if (out) out[n] = c;
            n++;
        }
    }
    if (out) out[n] = 0;
    return n;
}

/* Writes s into (buf, *size) under the retry protocol. */
static inline int put_out(const char *s, char16_t *buf, int32_t *size)
{
    int32_t need = (int32_t)to_u16(s, NULL) + 1;
    if (!size) return RC_INVALID_PARAMS;
    if (!buf || *size < need) { *size = need; return RC_BUFFER_TOO_SMALL; }
    to_u16(s, buf);
    *size = need;
    return RC_OK;
}

/* Copies s into a buffer of cap UTF-16 units, cutting it short when it does not fit. */
static inline void put_capped(const char *s, char16_t *buf, size_t cap)
{
    char16_t *t = malloc((to_u16(s, NULL) + 1) * sizeof(char16_t));
    size_t n = to_u16(s, t);
    if (n >= cap) n = cap - 1;
    memcpy(buf, t, n * sizeof(char16_t));
    buf[n] = 0;
    free(t);
}

/* A growing text buffer. */
typedef struct { char *p; size_t n, cap; } sb_t;

static inline void sb_add(sb_t *b, const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    int k = vsnprintf(NULL, 0, fmt, ap);
    va_end(ap);
    if (b->n + k + 1 > b->cap) {
        b->cap = (b->n + k + 1) * 2;
        b->p = realloc(b->p, b->cap);
    }
    va_start(ap, fmt);
    vsnprintf(b->p + b->n, k + 1, fmt, ap);
    va_end(ap);
    b->n += k;
}

/* Adds <tag>text</tag>, escaping the text (amp = 0 leaves '&' as it is). */
static inline void sb_tag_ex(sb_t *b, const char *tag, const char *v, int amp)
{
    sb_add(b, "<%s>", tag);
    for (v = v ? v : ""; *v; v++) {
        if (*v == '<') sb_add(b, "&lt;");
        else if (*v == '>') sb_add(b, "&gt;");
        else if (*v == '&' && amp) sb_add(b, "&amp;");
        else sb_add(b, "%c", *v);
    }
    sb_add(b, "</%s>", tag);
}
#define sb_tag(b, tag, v) sb_tag_ex(b, tag, v, 1)

static inline const char *sb_str(sb_t *b) { if (!b->p) sb_add(b, "%s", ""); return b->p; }

/*
 * Finds the next <tag>...</tag> (or <tag/>) at or after *pos and returns its content in a
 * malloc'd string: raw (nested elements kept) or with entities decoded. NULL when there is none.
 */
static inline char *xml_take(const char **pos, const char *tag, int raw)
{
    size_t tl = strlen(tag);
    const char *p = *pos;
    while ((p = strchr(p, '<'))) {
        if (!strncmp(p + 1, tag, tl) && strchr(">/ \t\r\n", p[1 + tl])) break;
        p++;
    }
    if (!p) return NULL;
    const char *gt = strchr(p, '>');
    if (!gt) return NULL;
    if (gt[-1] == '/') { *pos = gt + 1; return strdup(""); }
    char close[300];
    snprintf(close, sizeof close, "</%s>", tag);
    const char *end = strstr(gt + 1, close);
    if (!end) return NULL;
    *pos = end + strlen(close);
    size_t n = end - (gt + 1);
    char *o = malloc(n + 1), *q = o;
    for (const char *s = gt + 1; s < end; s++) {
        if (!raw && *s == '&') {
            const char *semi = memchr(s, ';', end - s);
            if (semi) {
                size_t k = semi - s;
                if (k == 4 && !strncmp(s, "&amp", 4)) *q++ = '&';
                else if (k == 3 && !strncmp(s, "&lt", 3)) *q++ = '<';
                else if (k == 3 && !strncmp(s, "&gt", 3)) *q++ = '>';
                else if (k == 5 && !strncmp(s, "&quot", 5)) *q++ = '"';
                else if (k == 5 && !strncmp(s, "&apos", 5)) *q++ = '\'';
                else if (s[1] == '#') {
                    unsigned long c = s[2] == 'x' ? strtoul(s + 3, NULL, 16) : strtoul(s + 2, NULL, 10);
                    if (c < 0x80) *q++ = c;
                    else if (c < 0x800) { *q++ = 0xC0 | c >> 6; *q++ = 0x80 | (c & 63); }
                    else { *q++ = 0xE0 | c >> 12; *q++ = 0x80 | (c >> 6 & 63); *q++ = 0x80 | (c & 63); }
                } else { *q++ = *s; continue; }
                s = semi;
                continue;
            }
        }
        *q++ = *s;
    }
    *q = 0;
    return o;
}

/* The text of <tag> within the fragment (not advancing); "" when absent. */
static inline char *xml_field(const char *frag, const char *tag)
{
    const char *p = frag;
    char *v = xml_take(&p, tag, 0);
    return v ? v : strdup("");
}

static inline char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    sb_t b = {0};
    char tmp[65536];
    size_t k;
    while ((k = fread(tmp, 1, sizeof tmp - 1, f)) > 0) { tmp[k] = 0; sb_add(&b, "%s", tmp); }
    fclose(f);
    sb_str(&b);
    return b.p;
}

static inline void mkdirs(const char *dir)
{
    char p[4096];
    snprintf(p, sizeof p, "%s", dir);
    for (char *s = p + 1; *s; s++)
        if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
    mkdir(p, 0755);
}

/* Writes the whole file through a temporary file and a rename. */
static inline int write_file(const char *path, const char *data)
{
    char tmp[4200], dir[4096];
    snprintf(dir, sizeof dir, "%s", path);
    char *slash = strrchr(dir, '/');
    if (slash && slash != dir) { *slash = 0; mkdirs(dir); }
    snprintf(tmp, sizeof tmp, "%s.tmp%d", path, (int)getpid());
    FILE *f = fopen(tmp, "wb");
    if (!f) return -1;
    fputs(data, f);
    if (fclose(f) != 0) { unlink(tmp); return -1; }
    return rename(tmp, path);
}

/* Writes a crash log for the module and hands its path to the program's crash callback. */
static inline void report_crash(crash_cb_t cb, const char *module, const char *what)
{
    char path[256];
    snprintf(path, sizeof path, "/tmp/%s-crash-%d.log", module, (int)getpid());
    FILE *f = fopen(path, "a");
    if (f) { fprintf(f, "%s: %s (%s)\n", module, what, strerror(errno)); fclose(f); }
    if (cb) {
        char16_t w[256];
        to_u16(path, w);
        cb(w);
    }
}

/* The file name part of a path. */
static inline const char *base_name(const char *p) { const char *s = strrchr(p, '/'); return s ? s + 1 : p; }

#endif
