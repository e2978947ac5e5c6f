/*
 * Stand-in for kernel32's GetUserGeoID (SystemGeography in Ixtelin.GameBooster.Services), which Mono lacks:
 * not the Windows module. Mono loads libWinGeo.so for that one function through the dllentry map in
 * Ixtelin.GameBooster.Services.dll.config; Windows ignores that file and calls kernel32. The user's nation is
 * the territory of the locale (LC_ALL, LC_ADDRESS, LANG: "de_AT.UTF-8" is AT), else the country of the time
 * zone (TZ, /etc/timezone or the /etc/localtime link, looked up in the system's zone.tab), answered as its
 * Windows GEOID; GEOID_NOT_AVAILABLE (-1) when neither names one, or for another geo class than nation.
 */
#include "standin.h"
#include <ctype.h>

#define GEOCLASS_NATION 16
#define GEOID_NOT_AVAILABLE (-1)

/* ISO 3166 two-letter code to GEOID, for the nations that have a culture. */
static const struct { char iso[3]; int32_t geo; } nations[] = {
    {"AE",224}, {"AF",3}, {"AL",6}, {"AM",7}, {"AR",11}, {"AT",14}, {"AU",12}, {"AZ",5}, {"BA",25}, {"BD",23},
    {"BE",21}, {"BG",35}, {"BH",17}, {"BN",37}, {"BO",26}, {"BR",32}, {"BW",19}, {"BY",29}, {"BZ",24}, {"CA",39},
    {"CD",44}, {"CH",223}, {"CI",119}, {"CL",46}, {"CM",49}, {"CN",45}, {"CO",51}, {"CR",54}, {"CU",56}, {"CZ",75},
    {"DE",94}, {"DK",61}, {"DO",65}, {"DZ",4}, {"EC",66}, {"EE",70}, {"EG",67}, {"ER",71}, {"ES",217}, {"ET",73},
    {"FI",77}, {"FO",81}, {"FR",84}, {"GB",242}, {"GE",88}, {"GL",93}, {"GR",98}, {"GT",99}, {"HK",104},
    {"HN",106}, {"HR",108}, {"HT",103}, {"HU",109}, {"ID",111}, {"IE",68}, {"IL",117}, {"IN",113}, {"IQ",121},
    {"IR",116}, {"IS",110}, {"IT",118}, {"JM",124}, {"JO",126}, {"JP",122}, {"KE",129}, {"KG",130}, {"KH",40},
    {"KR",134}, {"KW",136}, {"KZ",137}, {"LA",138}, {"LB",139}, {"LI",145}, {"LK",42}, {"LT",141}, {"LU",147},
    {"LV",140}, {"LY",148}, {"MA",159}, {"MC",158}, {"MD",152}, {"ME",270}, {"MK",19618}, {"ML",157}, {"MM",27},
    {"MN",154}, {"MO",151}, {"MT",163}, {"MX",166}, {"MY",167}, {"NG",175}, {"NI",182}, {"NL",176}, {"NO",177},
    {"NP",178}, {"NZ",183}, {"OM",164}, {"PA",192}, {"PE",187}, {"PH",201}, {"PK",190}, {"PL",191}, {"PR",202},
    {"PT",193}, {"PY",185}, {"QA",197}, {"RE",198}, {"RO",200}, {"RS",271}, {"RU",203}, {"RW",204}, {"SA",205},
    {"SE",221}, {"SG",215}, {"SI",212}, {"SK",143}, {"SN",210}, {"SO",216}, {"SV",72}, {"SY",222}, {"TH",227},
    {"TJ",228}, {"TM",238}, {"TN",234}, {"TR",235}, {"TT",225}, {"TW",237}, {"UA",241}, {"US",244}, {"UY",246},
    {"UZ",247}, {"VE",249}, {"VN",251}, {"YE",261}, {"ZA",209}, {"ZW",264},
};

static int32_t geo_of(const char *iso)
{
    for (size_t i = 0; i < sizeof nations / sizeof nations[0]; i++)
        if (!strcmp(nations[i].iso, iso)) return nations[i].geo;
    return GEOID_NOT_AVAILABLE;
}

/* The territory of a locale name ("ll_TT[.codeset][@modifier]") into iso; 0 when it names none. */
static int locale_territory(const char *locale, char iso[3])
{
    const char *u = locale ? strchr(locale, '_') : NULL;
    if (!u || !isalpha((unsigned char)u[1]) || !isalpha((unsigned char)u[2]) || (u[3] && !strchr(".@", u[3]))) return 0;
    iso[0] = toupper((unsigned char)u[1]);
    iso[1] = toupper((unsigned char)u[2]);
    iso[2] = 0;
    return 1;
}

/* The time zone's name ("Europe/Vienna"), or "" when none is set. */
static void zone_name(char *zone, size_t cap)
{
    const char *tz = getenv("TZ");
    char link[512];
    zone[0] = 0;
    if (tz && *tz) {
        snprintf(zone, cap, "%s", tz[0] == ':' ? tz + 1 : tz);
    } else {
        char *text = read_file("/etc/timezone");
        if (text) {
            snprintf(zone, cap, "%s", text);
            zone[strcspn(zone, " \t\r\n")] = 0;
            free(text);
        }
        ssize_t n;
        if (!zone[0] && (n = readlink("/etc/localtime", link, sizeof link - 1)) > 0) {
            link[n] = 0;
            const char *z = strstr(link, "zoneinfo/");
            if (z) snprintf(zone, cap, "%s", z + strlen("zoneinfo/"));
        }
    }
    if (!strncmp(zone, "/usr/share/zoneinfo/", 20)) memmove(zone, zone + 20, strlen(zone + 20) + 1);
}

/* The country zone.tab gives the zone ("CC<tab>coordinates<tab>zone..."); 0 when it gives none. */
static int zone_territory(char iso[3])
{
    char zone[256], line[1024];
    zone_name(zone, sizeof zone);
    if (!zone[0]) return 0;
    FILE *f = fopen("/usr/share/zoneinfo/zone.tab", "r");
    if (!f) return 0;
    int found = 0;
    while (!found && fgets(line, sizeof line, f)) {
        if (line[0] == '#') continue;
        char *coords = strchr(line, '\t'), *name = coords ? strchr(coords + 1, '\t') : NULL;
        if (!name || coords - line != 2) continue;
        name++;
        name[strcspn(name, "\t\r\n")] = 0;
        if (!strcmp(name, zone)) {
            iso[0] = line[0];
            iso[1] = line[1];
            iso[2] = 0;
            found = 1;
        }
    }
    fclose(f);
    return found;
}

EXPORT int32_t GetUserGeoID(int32_t geoClass)
{
    static const char *const vars[] = { "LC_ALL", "LC_ADDRESS", "LANG" };
    char iso[3];
    if (geoClass != GEOCLASS_NATION) return GEOID_NOT_AVAILABLE;
    for (size_t i = 0; i < sizeof vars / sizeof vars[0]; i++) {
        const char *v = getenv(vars[i]);
        if (v && *v) {
            if (locale_territory(v, iso)) return geo_of(iso);
            break;
        }
    }
    return zone_territory(iso) ? geo_of(iso) : GEOID_NOT_AVAILABLE;
}
