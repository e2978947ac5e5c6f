/*
 * Stand-in for K_FPS.dll (the FPS counter, screenshot and recording hook imported by
 * FPSController): not the real module. There is no in-game overlay here; every setting the
 * program makes is kept in a settings file, read and rewritten on each call: $K_FPS_CONFIG, else
 * $XDG_CONFIG_HOME/K_FPS.ini, else ~/.config/K_FPS.ini ("key=value" lines). Audio devices are the
 * sound cards of /proc/asound/cards.
 */
#include "standin.h"

static void settings_path(char *out, size_t n)
{
    const char *p = getenv("K_FPS_CONFIG"), *x = getenv("XDG_CONFIG_HOME"), *h = getenv("HOME");
    if (p && *p) snprintf(out, n, "%s", p);
    else if (x && *x) snprintf(out, n, "%s/K_FPS.ini", x);
    else snprintf(out, n, "%s/.config/K_FPS.ini", h ? h : "/root");
}

/* The kept value of key, malloc'd; NULL when unset. */
static char *get_setting(const char *key)
{
    char path[4096], *all, *r = NULL;
    size_t kl = strlen(key);
    settings_path(path, sizeof path);
    if (!(all = read_file(path))) return NULL;
    for (char *line = all; line && *line && !r; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL)
        if (!strncmp(line, key, kl) && line[kl] == '=') r = strndup(line + kl + 1, strcspn(line + kl + 1, "\n"));
    free(all);
    return r;
}

/* Keeps key=value (line breaks in the value become spaces); 0 when written. */
static int set_setting(const char *key, const char *value)
{
    char path[4096], *all;
    size_t kl = strlen(key);
    sb_t b = {0};
    settings_path(path, sizeof path);
    all = read_file(path);
    for (char *line = all; line && *line; ) {
        size_t l = strcspn(line, "\n");
        if (!(strncmp(line, key, kl) == 0 && line[kl] == '=')) sb_add(&b, "%.*s\n", (int)l, line);
        line += l + (line[l] == '\n');
    }
    sb_add(&b, "%s=", key);
    for (const char *v = value; *v; v++) sb_add(&b, "%c", *v == '\n' || *v == '\r' ? ' ' : *v);
    sb_add(&b, "\n");
    int r = write_file(path, b.p);
    free(b.p);
    free(all);
    return r == 0 ? RC_OK : RC_EXCEPTION;
}

static int set_int(const char *key, long v)
{
    char s[32];
    snprintf(s, sizeof s, "%ld", v);
    return set_setting(key, s);
}

static int set_str(const char *key, const char16_t *v, size_t max)
{
    char *s = u8(v);
    if (strlen(s) > max) s[max] = 0;
    int r = set_setting(key, s);
    free(s);
    return r;
}

EXPORT int32_t SetHook(int32_t isSet) { return set_int("Hook", isSet != 0); }

EXPORT void HookInit(void)
{
    char *h = get_setting("Hook");
    if (!h) set_int("Hook", 0);
    free(h);
}

EXPORT int32_t SetProcessMonitorEnable(int32_t enable) { return set_int("ProcessMonitorEnable", enable != 0); }

EXPORT int32_t GetHook(void)
{
    char *h = get_setting("Hook");
    int32_t r = h ? atoi(h) : 0;
    free(h);
    return r;
}

EXPORT int32_t SetProcessCapturerPath(const char16_t *path) { return set_str("ProcessCapturerPath", path, 4096); }

EXPORT int32_t SetFullPathFilter(const char16_t *filterPath, uint32_t size) { return set_str("FullPathFilter", filterPath, size); }

EXPORT int32_t SetPathFilter(const char16_t *filterPath, uint32_t size) { return set_str("PathFilter", filterPath, size); }

EXPORT int32_t SetCaptureFileType(int32_t type) { return set_int("CaptureFileType", type); }

EXPORT void SetVideoRecordParam(uint32_t quality, uint32_t outputSize)
{
    set_int("VideoQuality", quality);
    set_int("VideoOutputSize", outputSize);
}

EXPORT void SetScreenshotDir(const char16_t *dir) { set_str("ScreenshotDir", dir, 4096); }

/* Adds a game to the hooked games ("name|dir" entries separated by ';'). */
EXPORT BOOL AddGameName(const char16_t *gameName, const char16_t *gameWorkDir)
{
    char *n = u8(gameName), *d = u8(gameWorkDir), *all = get_setting("Games"), entry[8300];
    snprintf(entry, sizeof entry, "%s|%s", n, d);
    int has = 0;
    for (char *p = all; p && *p && !has; p = strchr(p, ';') ? strchr(p, ';') + 1 : NULL)
        has = !strncmp(p, entry, strlen(entry)) && (p[strlen(entry)] == ';' || !p[strlen(entry)]);
    sb_t b = {0};
    sb_add(&b, "%s%s%s", all ? all : "", all && *all ? ";" : "", entry);
    BOOL r = *n && (has || set_setting("Games", b.p) == RC_OK);
    free(b.p);
    free(all);
    free(n);
    free(d);
    return r;
}

EXPORT int32_t SetAviDir(const char16_t *dir) { return set_str("AviDir", dir, 4096); }

/* The name of sound card number index (at most MAXPNAMELEN = 32 characters with the NUL). */
EXPORT int32_t GetAudioDevice(char16_t *name, uint32_t index)
{
    FILE *f = fopen("/proc/asound/cards", "r");
    char line[512];
    uint32_t n = 0;
    while (f && fgets(line, sizeof line, f)) {
        char *dash = strstr(line, " - ");
        if (line[0] != ' ' || !dash || n++ != index) continue;
        dash[3 + strcspn(dash + 3, "\n")] = 0;
        put_capped(dash + 3, name, 32);
        fclose(f);
        return RC_OK;
    }
    if (f) fclose(f);
    name[0] = 0;
    return RC_INVALID_PARAMS;
}

EXPORT int32_t SetAudioDevice(BOOL win7Flag, uint32_t index)
{
    char16_t name[32];
    (void)win7Flag;
    if (GetAudioDevice(name, index) != RC_OK) return RC_INVALID_PARAMS;
    return set_int("AudioDevice", index);
}

/* 0..3: the corner of the FPS counter. */
EXPORT int32_t SetFpsPos(int32_t position)
{
    if (position < 0 || position > 3) return RC_INVALID_PARAMS;
    return set_int("FpsPos", position);
}

static int32_t set_hotkey(const char *key, int32_t vk, int32_t ctrl, int32_t alt, int32_t shift)
{
    char v[64];
    if (vk <= 0 || vk > 255) return RC_INVALID_PARAMS;
    snprintf(v, sizeof v, "%d,%d,%d,%d", vk, ctrl != 0, alt != 0, shift != 0);
    return set_setting(key, v);
}

EXPORT int32_t SetScreenshotHotkey(int32_t key, int32_t ctrl, int32_t alt, int32_t shift) { return set_hotkey("ScreenshotHotkey", key, ctrl, alt, shift); }
EXPORT int32_t SetAviHotKey(int32_t key, int32_t ctrl, int32_t alt, int32_t shift) { return set_hotkey("AviHotkey", key, ctrl, alt, shift); }
EXPORT int32_t SetFPSHotKey(int32_t key, int32_t ctrl, int32_t alt, int32_t shift) { return set_hotkey("FPSHotkey", key, ctrl, alt, shift); }
EXPORT int32_t SetVideoRecordEnable(BOOL enable) { return set_int("VideoRecordEnable", enable != 0); }
EXPORT int32_t SetScreenCaptureEnable(BOOL enable) { return set_int("ScreenCaptureEnable", enable != 0); }
EXPORT int32_t SetFPSDisplayEnable(BOOL enable) { return set_int("FPSDisplayEnable", enable != 0); }

EXPORT int32_t SetVideoThumbnailEnable(int32_t enable, int32_t thumbnailType)
{
    int r = set_int("VideoThumbnailEnable", enable != 0);
    return r ? r : set_int("VideoThumbnailType", thumbnailType);
}
