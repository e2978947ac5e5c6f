/*
 * Stand-in for GameScanner.dll (the game scanner imported by GameManageController): not the real
 * module. Installed games are the desktop entries (XDG data dirs, applications/<name>.desktop) whose
 * Categories hold "Game"; the last scan is kept in <configDir>/ScannedGames.xml for useCache,
 * and games added by hand in <userConfigDir>/UserGames.xml. The local games list is every
 * desktop application not filtered out. There is no game-database server here: DownloadDB and
 * UploadGameInfo answer 41 (download failed).
 */
#include "standin.h"
#include <dirent.h>
#include <fcntl.h>
#include <pthread.h>

enum { F_GUID, F_ID, F_NAME, F_VENDOR, F_DESC, F_LAUNCH, F_WORK, F_PARAM, F_ICON, F_GENRE, NF };
static const char *fname[NF] = { "GUID", "ID", "Name", "Vendor", "Description", "LaunchFile", "WorkPath", "Param", "Icon", "Genre" };
static const char *cats[] = { "None", "Steam", "Origin", "Url" };
typedef struct { char *f[NF], *monitor; int user, cat; } game_t;
typedef struct { game_t *v; int n; } games_t;
typedef struct { char file[4096], id[512], name[512], comment[1024], exec[2048], path[1024], icon[1024], cats[1024], type[64]; int hidden; } desk_t;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int inited;
static char cfg_dir[4096], user_dir[4096];
static crash_cb_t crash_cb;
/* An added game whose output did not fit, handed out again on the caller's retry. */
static char *pending_path, *pending_xml;
static int pending_rc;

static void add_game(games_t *g, game_t x) { g->v = realloc(g->v, (g->n + 1) * sizeof x); g->v[g->n++] = x; }

static void free_games(games_t *g)
{
    for (int i = 0; i < g->n; i++) { for (int k = 0; k < NF; k++) free(g->v[i].f[k]); free(g->v[i].monitor); }
    free(g->v);
    g->v = NULL;
    g->n = 0;
}

static void emit_game(sb_t *b, const game_t *g)
{
    sb_add(b, "<ScanGames>");
    for (int k = 0; k < F_GENRE; k++) sb_tag(b, fname[k], g->f[k]);
    sb_add(b, "<IsUserGame>%s</IsUserGame><Category>%s</Category>", g->user ? "true" : "false", cats[g->cat]);
    sb_tag(b, "Genre", g->f[F_GENRE]);
    sb_add(b, "<MonitorFiles>");
    for (const char *m = g->monitor; m && *m;) {
        size_t l = strcspn(m, "\n");
        char *one = strndup(m, l);
        sb_tag(b, "Value", one);
        free(one);
        m += l + (m[l] == '\n');
    }
    sb_add(b, "</MonitorFiles></ScanGames>");
}

static void emit_all(sb_t *b, const games_t *g)
{
    for (int i = 0; i < g->n; i++) emit_game(b, &g->v[i]);
}

static void load_games(const char *path, games_t *g)
{
    char *x = read_file(path), *frag;
    const char *p = x;
    while (x && (frag = xml_take(&p, "ScanGames", 1))) {
        game_t e = {0};
        for (int k = 0; k < NF; k++) e.f[k] = xml_field(frag, fname[k]);
        char *u = xml_field(frag, "IsUserGame"), *c = xml_field(frag, "Category"), *mon = xml_field(frag, "MonitorFiles"), *v;
        e.user = !strcmp(u, "true");
        for (int k = 0; k < 4; k++) if (!strcmp(c, cats[k])) e.cat = k;
        sb_t m = {0};
        const char *q = mon;
        while ((v = xml_take(&q, "Value", 0))) { sb_add(&m, "%s%s", m.n ? "\n" : "", v); free(v); }
        e.monitor = strdup(sb_str(&m));
        free(m.p);
        free(u);
        free(c);
        free(mon);
        free(frag);
        add_game(g, e);
    }
    free(x);
}

static int save_games(const char *path, const games_t *g)
{
    sb_t b = {0};
    sb_add(&b, "<ScanGamesCollection>");
    emit_all(&b, g);
    sb_add(&b, "</ScanGamesCollection>");
    int r = write_file(path, b.p);
    free(b.p);
    return r == 0 ? RC_OK : RC_EXCEPTION;
}

static void user_path(char *out, size_t n) { snprintf(out, n, "%s/UserGames.xml", user_dir); }
static void cache_path(char *out, size_t n) { snprintf(out, n, "%s/ScannedGames.xml", cfg_dir); }

static void format_guid(char *out, const unsigned char b[16])
{
    sprintf(out, "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
            b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]);
}

/* A new random GUID (version 4). */
static char *new_guid(void)
{
    unsigned char b[16];
    char out[40];
    int fd = open("/dev/urandom", O_RDONLY);
    if (fd < 0 || read(fd, b, 16) != 16) for (int i = 0; i < 16; i++) b[i] = rand();
    if (fd >= 0) close(fd);
    b[6] = (b[6] & 0x0F) | 0x40;
    b[8] = (b[8] & 0x3F) | 0x80;
    format_guid(out, b);
    return strdup(out);
}

/* The same GUID for the same desktop entry on every scan (two FNV-1a hashes of its id). */
static char *stable_guid(const char *id)
{
    unsigned char b[16];
    char out[40];
    for (int h = 0; h < 2; h++) {
        uint64_t x = h ? 0x84222325cbf29ce4ULL : 0xcbf29ce484222325ULL;
        for (const char *s = id; *s; s++) x = (x ^ (unsigned char)*s) * 0x100000001b3ULL;
        memcpy(b + 8 * h, &x, 8);
    }
    b[6] = (b[6] & 0x0F) | 0x50;
    b[8] = (b[8] & 0x3F) | 0x80;
    format_guid(out, b);
    return strdup(out);
}

static int read_desktop(const char *file, desk_t *d)
{
    FILE *f = fopen(file, "r");
    char line[4096];
    int in = 0;
    if (!f) return 0;
    memset(d, 0, sizeof *d);
    snprintf(d->file, sizeof d->file, "%s", file);
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '[') { in = !strcmp(line, "[Desktop Entry]"); continue; }
        char *eq = strchr(line, '=');
        if (!in || !eq) continue;
        *eq++ = 0;
        if (!strcmp(line, "Name")) snprintf(d->name, sizeof d->name, "%s", eq);
        else if (!strcmp(line, "Comment")) snprintf(d->comment, sizeof d->comment, "%s", eq);
        else if (!strcmp(line, "Exec")) snprintf(d->exec, sizeof d->exec, "%s", eq);
        else if (!strcmp(line, "Path")) snprintf(d->path, sizeof d->path, "%s", eq);
        else if (!strcmp(line, "Icon")) snprintf(d->icon, sizeof d->icon, "%s", eq);
        else if (!strcmp(line, "Categories")) snprintf(d->cats, sizeof d->cats, "%s", eq);
        else if (!strcmp(line, "Type")) snprintf(d->type, sizeof d->type, "%s", eq);
        else if (!strcmp(line, "Hidden") || !strcmp(line, "NoDisplay")) d->hidden |= !strcmp(eq, "true");
    }
    fclose(f);
    const char *b = base_name(file);
    snprintf(d->id, sizeof d->id, "%.*s", (int)(strlen(b) > 8 ? strlen(b) - 8 : strlen(b)), b);
    return d->exec[0] && !d->hidden && (!d->type[0] || !strcmp(d->type, "Application"));
}

/* Splits Exec into the program (looked up on PATH) and its arguments without field codes. */
static void split_exec(const char *exec, char **launch, char **param)
{
    sb_t p = {0};
    char tok[2048];
    int first = 1;
    *launch = NULL;
    while (*exec) {
        size_t n = 0;
        while (*exec == ' ') exec++;
        if (!*exec) break;
        if (*exec == '"') { exec++; while (*exec && *exec != '"' && n < sizeof tok - 1) tok[n++] = *exec++; if (*exec) exec++; }
        else while (*exec && *exec != ' ' && n < sizeof tok - 1) tok[n++] = *exec++;
        tok[n] = 0;
        if (first) { *launch = strdup(tok); first = 0; }
        else if (tok[0] != '%') sb_add(&p, "%s%s", p.n ? " " : "", tok);
    }
    *param = strdup(sb_str(&p));
    free(p.p);
    if (!*launch) *launch = strdup("");
    if (**launch && !strchr(*launch, '/')) {
        const char *path = getenv("PATH");
        char *dirs = strdup(path ? path : "/usr/bin:/bin"), *save, full[4200];
        for (char *dir = strtok_r(dirs, ":", &save); dir; dir = strtok_r(NULL, ":", &save)) {
            snprintf(full, sizeof full, "%s/%s", dir, *launch);
            if (access(full, X_OK) == 0) { free(*launch); *launch = strdup(full); break; }
        }
        free(dirs);
    }
}

static int has_category(const char *list, const char *cat)
{
    char *l = strdup(list), *save;
    int r = 0;
    for (char *t = strtok_r(l, ";", &save); t && !r; t = strtok_r(NULL, ";", &save)) r = !strcmp(t, cat);
    free(l);
    return r;
}

/* Calls fn for each desktop application of the XDG data dirs (the first of one id wins). */
static void each_desktop(void (*fn)(const desk_t *, void *), void *ctx)
{
    const char *home = getenv("XDG_DATA_HOME"), *dirs = getenv("XDG_DATA_DIRS");
    char list[8192], *save, seen[512][128];
    int nseen = 0;
    if (home && *home) snprintf(list, sizeof list, "%s:%s", home, dirs && *dirs ? dirs : "/usr/local/share:/usr/share");
    else snprintf(list, sizeof list, "%s/.local/share:%s", getenv("HOME") ? getenv("HOME") : "/root", dirs && *dirs ? dirs : "/usr/local/share:/usr/share");
    for (char *dir = strtok_r(list, ":", &save); dir; dir = strtok_r(NULL, ":", &save)) {
        char path[4200];
        snprintf(path, sizeof path, "%s/applications", dir);
        DIR *d = opendir(path);
        struct dirent *e;
        while (d && (e = readdir(d))) {
            size_t l = strlen(e->d_name);
            if (l < 9 || strcmp(e->d_name + l - 8, ".desktop")) continue;
            int dup = 0;
            for (int i = 0; i < nseen; i++) if (!strcmp(seen[i], e->d_name)) dup = 1;
            if (dup) continue;
            if (nseen < 512) snprintf(seen[nseen++], 128, "%s", e->d_name);
            desk_t dk;
            char file[4400];
            snprintf(file, sizeof file, "%s/%s", path, e->d_name);
            if (read_desktop(file, &dk)) fn(&dk, ctx);
        }
        if (d) closedir(d);
    }
}

static void take_game(const desk_t *d, void *ctx)
{
    if (!has_category(d->cats, "Game")) return;
    game_t g = {0};
    char *launch, *param, *save, *c = strdup(d->cats);
    split_exec(d->exec, &launch, &param);
    g.f[F_GUID] = stable_guid(d->id);
    g.f[F_ID] = strdup(d->id);
    g.f[F_NAME] = strdup(d->name);
    g.f[F_VENDOR] = strdup("");
    g.f[F_DESC] = strdup(d->comment);
    g.f[F_LAUNCH] = launch;
    g.f[F_WORK] = strdup(d->path);
    g.f[F_PARAM] = param;
    g.f[F_ICON] = strdup(d->icon);
    g.f[F_GENRE] = NULL;
    for (char *t = strtok_r(c, ";", &save); t && !g.f[F_GENRE]; t = strtok_r(NULL, ";", &save))
        if (strcmp(t, "Game")) g.f[F_GENRE] = strdup(t);
    if (!g.f[F_GENRE]) g.f[F_GENRE] = strdup("");
    free(c);
    g.monitor = strdup(launch);
    g.cat = strstr(d->exec, "steam") ? 1 : strstr(d->exec, "origin") ? 2 : strstr(d->exec, "http") ? 3 : 0;
    add_game(ctx, g);
}

/* The scanned games: the kept scan when asked and present, else a new scan that is kept. */
static void scanned_games(int useCache, games_t *g)
{
    char cp[4200];
    struct stat st;
    cache_path(cp, sizeof cp);
    if (useCache && stat(cp, &st) == 0) { load_games(cp, g); return; }
    each_desktop(take_game, g);
    if (save_games(cp, g) != RC_OK) report_crash(crash_cb, "GameScanner", cp);
}

EXPORT int InitModule(const char16_t *configDir, const char16_t *userGameConfigDir, crash_cb_t callBack)
{
    char *a = u8path(configDir), *b = u8path(userGameConfigDir);
    pthread_mutex_lock(&mu);
    snprintf(cfg_dir, sizeof cfg_dir, "%s", a);
    snprintf(user_dir, sizeof user_dir, "%s", b);
    mkdirs(cfg_dir);
    mkdirs(user_dir);
    crash_cb = callBack;
    inited = 1;
    pthread_mutex_unlock(&mu);
    free(a);
    free(b);
    return RC_OK;
}

EXPORT int GetGames(char16_t *outputXml, int32_t *bufferSize, BOOL useCache)
{
    if (!inited) return RC_NOT_INIT;
    games_t s = {0}, u = {0};
    char up[4200];
    sb_t b = {0};
    pthread_mutex_lock(&mu);
    scanned_games(useCache, &s);
    user_path(up, sizeof up);
    load_games(up, &u);
    pthread_mutex_unlock(&mu);
    sb_add(&b, "<ScanGamesCollection>");
    emit_all(&b, &s);
    emit_all(&b, &u);
    sb_add(&b, "</ScanGamesCollection>");
    int r = put_out(b.p, outputXml, bufferSize);
    free(b.p);
    free_games(&s);
    free_games(&u);
    return r;
}

static const game_t *find_by(const games_t *g, int field, const char *v)
{
    for (int i = 0; i < g->n; i++) if (!strcmp(g->v[i].f[field], v)) return &g->v[i];
    return NULL;
}

EXPORT int AddGame(const char16_t *filePath, char16_t *outputXml, int32_t *bufferSize)
{
    if (!inited) return RC_NOT_INIT;
    char *path = u8path(filePath), up[4200];
    struct stat st;
    int r;
    pthread_mutex_lock(&mu);
    if (pending_path && !strcmp(pending_path, path)) {
        r = put_out(pending_xml, outputXml, bufferSize);
        if (r == RC_OK) { r = pending_rc; free(pending_path); free(pending_xml); pending_path = pending_xml = NULL; }
        pthread_mutex_unlock(&mu);
        free(path);
        return r;
    }
    if (stat(path, &st) < 0 || !S_ISREG(st.st_mode)) { pthread_mutex_unlock(&mu); free(path); return RC_FILE_NOT_EXIST; }
    games_t s = {0}, u = {0};
    sb_t b = {0};
    user_path(up, sizeof up);
    load_games(up, &u);
    scanned_games(1, &s);
    const game_t *had = find_by(&u, F_LAUNCH, path);
    if (!had) had = find_by(&s, F_LAUNCH, path);
    int rc = RC_GAME_ALREADY_ADDED;
    if (had) emit_game(&b, had);
    else {
        game_t g = {0};
        const char *bn = base_name(path), *dot = strrchr(bn, '.');
        g.f[F_GUID] = new_guid();
        g.f[F_NAME] = strndup(bn, dot && dot != bn ? (size_t)(dot - bn) : strlen(bn));
        g.f[F_WORK] = strndup(path, bn - path > 1 ? (size_t)(bn - path - 1) : 1);
        g.f[F_LAUNCH] = strdup(path);
        g.f[F_ICON] = strdup(path);
        for (int k = 0; k < NF; k++) if (!g.f[k]) g.f[k] = strdup("");
        g.monitor = strdup(path);
        g.user = 1;
        add_game(&u, g);
        rc = save_games(up, &u);
        emit_game(&b, &g);
    }
    r = put_out(b.p, outputXml, bufferSize);
    if (r == RC_OK) r = rc;
    else if (r == RC_BUFFER_TOO_SMALL) { pending_path = path; pending_xml = b.p; pending_rc = rc; path = NULL; b.p = NULL; }
    pthread_mutex_unlock(&mu);
    free_games(&s);
    free_games(&u);
    free(b.p);
    free(path);
    return r;
}

EXPORT int DownloadDB(void) { return inited ? RC_DOWNLOAD_FAILED : RC_NOT_INIT; }

EXPORT int UploadGameInfo(void) { return inited ? RC_DOWNLOAD_FAILED : RC_NOT_INIT; }

/*
 * Changes one field of a game. A scanned game is first copied into the user list under a new
 * GUID, which is written back into gameID.
 */
EXPORT int UpdateGameInfo(char16_t *gameID, const char16_t *field, const char16_t *value)
{
    if (!inited) return RC_NOT_INIT;
    char *id = u8(gameID), *f = u8(field), *v = u8(value), up[4200];
    int k = 0, r;
    while (k < NF && strcmp(fname[k], f)) k++;
    if (k == NF || k == F_GUID || k == F_ID) { free(id); free(f); free(v); return RC_INVALID_FIELD; }
    games_t s = {0}, u = {0};
    pthread_mutex_lock(&mu);
    user_path(up, sizeof up);
    load_games(up, &u);
    game_t *g = (game_t *)find_by(&u, F_GUID, id);
    if (!g) {
        scanned_games(1, &s);
        const game_t *sg = find_by(&s, F_GUID, id);
        if (sg) {
            game_t c = {0};
            for (int j = 0; j < NF; j++) c.f[j] = strdup(sg->f[j]);
            free(c.f[F_GUID]);
            c.f[F_GUID] = new_guid();
            c.monitor = strdup(sg->monitor);
            c.cat = sg->cat;
            c.user = 1;
            add_game(&u, c);
            g = &u.v[u.n - 1];
            to_u16(g->f[F_GUID], gameID);
        }
    }
    if (g) {
        free(g->f[k]);
        g->f[k] = strdup(v);
        r = save_games(up, &u);
    } else r = RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free_games(&s);
    free_games(&u);
    free(id);
    free(f);
    free(v);
    return r;
}

typedef struct { char **filter; int nfilter; sb_t *out; } local_ctx;

static void take_local(const desk_t *d, void *p)
{
    local_ctx *c = p;
    char *launch, *param;
    split_exec(d->exec, &launch, &param);
    int skip = !*launch;
    for (int i = 0; i < c->nfilter && !skip; i++) skip = !strcmp(c->filter[i], launch);
    if (!skip) {
        sb_add(c->out, "<InstalledGames>");
        sb_tag(c->out, "Name", d->name);
        sb_tag(c->out, "FilePath", launch);
        sb_tag(c->out, "Param", param);
        sb_tag(c->out, "WorkPath", d->path);
        sb_tag(c->out, "Icon", d->icon);
        sb_tag(c->out, "Original", d->file);
        sb_add(c->out, "</InstalledGames>");
    }
    free(launch);
    free(param);
}

EXPORT int GetLocalGamesList(const char16_t *filterGames, char16_t *outputXml, int32_t *bufferSize)
{
    if (!inited) return RC_NOT_INIT;
    char *x = u8(filterGames), *v;
    const char *p = x;
    sb_t b = {0};
    local_ctx c = { NULL, 0, &b };
    while ((v = xml_take(&p, "Value", 0))) {
        for (char *q = v; *q; q++) if (*q == '\\') *q = '/';
        c.filter = realloc(c.filter, (c.nfilter + 1) * sizeof *c.filter);
        c.filter[c.nfilter++] = v;
    }
    sb_add(&b, "<InstalledGamesCollection>");
    each_desktop(take_local, &c);
    sb_add(&b, "</InstalledGamesCollection>");
    int r = put_out(b.p, outputXml, bufferSize);
    for (int i = 0; i < c.nfilter; i++) free(c.filter[i]);
    free(c.filter);
    free(b.p);
    free(x);
    return r;
}

EXPORT int GetFileBasicInfo(const char16_t *filePath, char16_t *outputXml, int32_t *bufferSize)
{
    char *path = u8path(filePath);
    struct stat st;
    if (stat(path, &st) < 0 || !S_ISREG(st.st_mode)) { free(path); return RC_FILE_NOT_EXIST; }
    const char *bn = base_name(path), *dot = strrchr(bn, '.');
    char *name = strndup(bn, dot && dot != bn ? (size_t)(dot - bn) : strlen(bn));
    char *dir = strndup(path, bn - path > 1 ? (size_t)(bn - path - 1) : 1), *launch = strdup(path), *param = strdup(""), *icon = strdup(path);
    desk_t d;
    if (dot && !strcmp(dot, ".desktop") && read_desktop(path, &d)) {
        free(name); free(launch); free(param); free(icon);
        name = strdup(d.name);
        split_exec(d.exec, &launch, &param);
        icon = strdup(d.icon);
        if (d.path[0]) { free(dir); dir = strdup(d.path); }
    }
    sb_t b = {0};
    sb_add(&b, "<InstalledGamesCollection><InstalledGames>");
    sb_tag(&b, "Name", name);
    sb_tag(&b, "FilePath", launch);
    sb_tag(&b, "Param", param);
    sb_tag(&b, "WorkPath", dir);
    sb_tag(&b, "Icon", icon);
    sb_tag(&b, "Original", bn);
    sb_add(&b, "</InstalledGames></InstalledGamesCollection>");
    int r = put_out(b.p, outputXml, bufferSize);
    free(b.p); free(name); free(dir); free(launch); free(param); free(icon); free(path);
    return r;
}
