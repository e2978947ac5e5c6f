/*
 * Stand-in for VideoEditor.dll (the video helper imported by VideoEditorController): not the real
 * module. Strings are ANSI (UTF-8 here). GetVideoDurationEx reads the MP4 movie header (moov/mvhd)
 * and answers milliseconds (0 when it can't); GetVideoThumbnailEx writes the cover image the MP4
 * carries (moov/udta/meta/ilst/covr) to the thumbnail path: 0 done, 10 no such video, 1 no cover.
 */
#include "standin.h"

static uint64_t be(const unsigned char *p, int n) { uint64_t v = 0; while (n--) v = v << 8 | *p++; return v; }

/* Finds the box named type among the boxes in [p, end); *size gets its content size. */
static const unsigned char *find_box(const unsigned char *p, const unsigned char *end, const char *type, uint64_t *size)
{
    while (end - p >= 8) {
        uint64_t s = be(p, 4), h = 8;
        if (s == 1 && end - p >= 16) { s = be(p + 8, 8); h = 16; }
        else if (s == 0) s = end - p;
        if (s < h || s > (uint64_t)(end - p)) return NULL;
        if (!memcmp(p + 4, type, 4)) { *size = s - h; return p + h; }
        p += s;
    }
    return NULL;
}

static unsigned char *load(const char *path, size_t *n)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long l = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *b = l > 0 ? malloc(l) : NULL;
    *n = b ? fread(b, 1, l, f) : 0;
    fclose(f);
    return b;
}

EXPORT uint32_t GetVideoDurationEx(const char *videoFullPath)
{
    size_t n;
    uint64_t s;
    unsigned char *b = load(videoFullPath, &n);
    const unsigned char *moov, *mvhd;
    uint32_t r = 0;
    if (b && (moov = find_box(b, b + n, "moov", &s)) && (mvhd = find_box(moov, moov + s, "mvhd", &s)) && s >= 32) {
        uint64_t scale, dur;
        if (mvhd[0] == 1) { scale = be(mvhd + 20, 4); dur = be(mvhd + 24, 8); }
        else { scale = be(mvhd + 12, 4); dur = be(mvhd + 16, 4); }
        if (scale) r = (uint32_t)(dur * 1000 / scale);
    }
    free(b);
    return r;
}

EXPORT int32_t GetVideoThumbnailEx(const char *videoFullPath, const char *thumbnailFullPath)
{
    size_t n;
    uint64_t s;
    unsigned char *b = load(videoFullPath, &n);
    const unsigned char *p;
    int r = 1;
    if (!b) return RC_FILE_NOT_EXIST;
    if ((p = find_box(b, b + n, "moov", &s)) && (p = find_box(p, p + s, "udta", &s)) && (p = find_box(p, p + s, "meta", &s)) && s > 4
        && (p = find_box(p + 4, p + s, "ilst", &s)) && (p = find_box(p, p + s, "covr", &s)) && (p = find_box(p, p + s, "data", &s)) && s > 8) {
        FILE *f = fopen(thumbnailFullPath, "wb");
        if (f) { r = fwrite(p + 8, 1, s - 8, f) == s - 8 ? 0 : 1; if (fclose(f)) r = 1; }
    }
    free(b);
    return r;
}
