/*
 * Stand-in for PWM.dll (the game-client login keeper imported by 008's ClientManagerImport): not
 * the real module. It keeps, per signed-in user, each client type's login and the client types
 * filtered out of auto-login, in the password file given to InitializeEx (lines
 * "L<TAB>user<TAB>type<TAB>account<TAB>password" and "F<TAB>user<TAB>type", file mode 0600).
 * StartServiceEx/StopServiceEx switch the login service on and off; there are no client windows
 * here to fill in.
 */
#include "standin.h"
#include <pthread.h>

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static char pw_path[4096], user[512];
static int listening;

/* Rewrites the file without the line of (kind, user, type), adding new_line when given. */
static int rewrite(char kind, const char *type, const char *new_line)
{
    char *all = read_file(pw_path), prefix[1200];
    sb_t b = {0};
    snprintf(prefix, sizeof prefix, "%c\t%s\t%s", kind, user, type);
    size_t pl = strlen(prefix);
    for (char *line = all; line && *line;) {
        size_t l = strcspn(line, "\n");
        if (strncmp(line, prefix, pl) || !strchr("\t\n", line[pl])) sb_add(&b, "%.*s\n", (int)l, line);
        line += l + (line[l] == '\n');
    }
    if (new_line) sb_add(&b, "%s\n", new_line);
    int r = write_file(pw_path, sb_str(&b)) == 0 ? RC_OK : RC_EXCEPTION;
    chmod(pw_path, 0600);
    free(b.p);
    free(all);
    return r;
}

/* The field after the prefix of (kind, user, type), malloc'd; NULL when there is no such line. */
static char *lookup(char kind, const char *type)
{
    char *all = read_file(pw_path), prefix[1200], *r = NULL;
    snprintf(prefix, sizeof prefix, "%c\t%s\t%s", kind, user, type);
    size_t pl = strlen(prefix);
    for (char *line = all; line && *line && !r;) {
        size_t l = strcspn(line, "\n");
        if (!strncmp(line, prefix, pl) && (line[pl] == '\t' || line[pl] == '\n' || !line[pl]))
            r = strndup(line + pl + (line[pl] == '\t'), l > pl ? l - pl - 1 : 0);
        line += l + (line[l] == '\n');
    }
    free(all);
    return r;
}

/* A value fit for one field of a line. */
static char *field(const char16_t *s)
{
    char *v = u8(s);
    for (char *p = v; *p; p++) if (*p == '\t' || *p == '\n' || *p == '\r') *p = ' ';
    return v;
}

EXPORT void InitializeEx(const char16_t *passwordFile, const char16_t *configFile)
{
    char *p = u8path(passwordFile);
    (void)configFile; /* the login windows' UI description: no windows here */
    pthread_mutex_lock(&mu);
    snprintf(pw_path, sizeof pw_path, "%s", p);
    pthread_mutex_unlock(&mu);
    free(p);
}

EXPORT int32_t SetRGBUserNameEx(const char16_t *name)
{
    char *n = field(name);
    pthread_mutex_lock(&mu);
    snprintf(user, sizeof user, "%s", n);
    pthread_mutex_unlock(&mu);
    free(n);
    return RC_OK;
}

EXPORT int32_t SetLoginInfoEx(const char16_t *account, const char16_t *password, const char16_t *type)
{
    if (!pw_path[0]) return RC_NOT_INIT;
    char *a = field(account), *p = field(password), *t = field(type), line[9000];
    pthread_mutex_lock(&mu);
    snprintf(line, sizeof line, "L\t%s\t%s\t%s\t%s", user, t, a, p);
    int r = *t ? rewrite('L', t, line) : RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free(a); free(p); free(t);
    return r;
}

/* Writes the type's account and password into the caller's 255-character buffers. */
EXPORT int32_t GetLoginInfoEx(char16_t *account, char16_t *password, const char16_t *type)
{
    if (!pw_path[0]) return RC_NOT_INIT;
    char *t = field(type);
    pthread_mutex_lock(&mu);
    char *v = lookup('L', t);
    pthread_mutex_unlock(&mu);
    free(t);
    account[0] = password[0] = 0;
    if (!v) return RC_FILE_NOT_EXIST;
    char *tab = strchr(v, '\t');
    if (tab) *tab = 0;
    put_capped(v, account, 255);
    put_capped(tab ? tab + 1 : "", password, 255);
    free(v);
    return RC_OK;
}

EXPORT int32_t AddFilterLoginTypeEx(const char16_t *type)
{
    if (!pw_path[0]) return RC_NOT_INIT;
    char *t = field(type), line[1200];
    pthread_mutex_lock(&mu);
    snprintf(line, sizeof line, "F\t%s\t%s", user, t);
    int r = *t ? rewrite('F', t, line) : RC_INVALID_PARAMS;
    pthread_mutex_unlock(&mu);
    free(t);
    return r;
}

EXPORT int32_t DelFilterLoginTypeEx(const char16_t *type)
{
    if (!pw_path[0]) return RC_NOT_INIT;
    char *t = field(type);
    pthread_mutex_lock(&mu);
    int r = rewrite('F', t, NULL);
    pthread_mutex_unlock(&mu);
    free(t);
    return r;
}

/* TRUE when the type is filtered out of auto-login. */
EXPORT BOOL GetFilterLoginTypeEx(const char16_t *type)
{
    if (!pw_path[0]) return 0;
    char *t = field(type);
    pthread_mutex_lock(&mu);
    char *v = lookup('F', t);
    pthread_mutex_unlock(&mu);
    free(t);
    free(v);
    return v != NULL;
}

EXPORT int32_t StartServiceEx(void)
{
    if (!pw_path[0]) return RC_NOT_INIT;
    if (listening) return RC_BUSY;
    listening = 1;
    return RC_OK;
}

EXPORT int32_t StopServiceEx(void)
{
    if (!listening) return RC_FALSE;
    listening = 0;
    return RC_OK;
}
