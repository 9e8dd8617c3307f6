/* Stands for the Windows kernel32 region calls (GetUserGeoID, GetGeoInfoW, GetUserDefaultLCID, GetUserDefaultUILanguage) on this machine.
   Mono sends DllImport("kernel32.dll") into its own process (/etc/mono/config maps it to __Internal), where these do
   not exist. The caller's <assembly>.dll.config (stubs/kernel32/kernel32.dll.config) maps kernel32.dll to this
   library, libkernel32.so, which stubs/System.Management/System.Management.csproj builds with cc and copies beside
   the program. The answers are the user's region settings in the machine description that the WMI stand-in reads
   (the file named by WMI_MACHINE_FILE, else machine.xml beside this library), read at each call:
     <user geoId="244" lcid="1033" />               the user's home location (a nation's geo id) and locale id
     <geo id="244" friendlyName="United States" />  a geographical location's name (UTF-8, XML entities) */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define GEOCLASS_NATION 16
#define GEO_FRIENDLYNAME 8
#define GEOID_NOT_AVAILABLE (-1)

/* The machine description with its comments blanked out, or NULL; the caller frees it. */
static char *load(void)
{
    char beside[4096];
    const char *path = getenv("WMI_MACHINE_FILE");
    if (!path || !*path) {
        Dl_info self;
        if (!dladdr((void *)load, &self) || !self.dli_fname || !strrchr(self.dli_fname, '/'))
            return NULL;
        snprintf(beside, sizeof beside, "%.*s/machine.xml", (int)(strrchr(self.dli_fname, '/') - self.dli_fname), self.dli_fname);
        path = beside;
    }
    FILE *file = fopen(path, "rb");
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    rewind(file);
    char *text = malloc(size + 1);
    if (text)
        text[fread(text, 1, size, file)] = 0;
    fclose(file);
    for (char *c = text; c && (c = strstr(c, "<!--"));) {
        char *end = strstr(c, "-->");
        end = end ? end + 3 : c + strlen(c);
        memset(c, ' ', end - c);
        c = end;
    }
    return text;
}

/* Copies the value of the attribute name of the element that starts at element into out; 0 if it has none. */
static int attribute(const char *element, const char *name, char *out, size_t size)
{
    const char *end = strchr(element, '>');
    size_t length = strlen(name);
    for (const char *p = element; (p = strstr(p + 1, name)) && p < end;) {
        const char *q = p + length;
        while (isspace((unsigned char)*q))
            q++;
        if (!isspace((unsigned char)p[-1]) || *q != '=')
            continue;
        do
            q++;
        while (isspace((unsigned char)*q));
        const char *close = (*q == '"' || *q == '\'') ? strchr(q + 1, *q) : NULL;
        if (!close)
            return 0;
        size_t n = (size_t)(close - q - 1) < size ? (size_t)(close - q - 1) : size - 1;
        memcpy(out, q + 1, n);
        out[n] = 0;
        return 1;
    }
    return 0;
}

/* The first element <tag ...> whose attribute key is value (any, if key is NULL). */
static const char *element(const char *text, const char *tag, const char *key, const char *value)
{
    char found[64];
    size_t length = strlen(tag);
    for (const char *p = text; text && (p = strchr(p, '<')); p++)
        if (!strncmp(p + 1, tag, length) && isspace((unsigned char)p[1 + length])
            && (!key || (attribute(p, key, found, sizeof found) && !strcmp(found, value))))
            return p;
    return NULL;
}

/* A number attribute of the first <tag>, or fallback. */
static long number(const char *tag, const char *name, long fallback)
{
    char value[32], *text = load();
    const char *found = element(text, tag, NULL, NULL);
    long result = found && attribute(found, name, value, sizeof value) ? strtol(value, NULL, 0) : fallback;
    free(text);
    return result;
}

/* UTF-8 with XML's five named entities into UTF-16 with a terminator; the number of units before it. */
static int utf16(const char *s, uint16_t *out)
{
    static const char *const entities[] = { "&amp;", "&lt;", "&gt;", "&quot;", "&apos;" };
    int n = 0;
    while (*s) {
        uint32_t c = (unsigned char)*s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= 0xFF >> (more ? more + 2 : 0);
        while (more-- > 0 && (*s & 0xC0) == 0x80)
            c = c << 6 | (*s++ & 0x3F);
        for (int i = 0; c == '&' && i < 5; i++)
            if (!strncmp(s - 1, entities[i], strlen(entities[i]))) {
                c = "&<>\"'"[i];
                s += strlen(entities[i]) - 1;
                break;
            }
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = 0xD800 | c >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
    return n;
}

int GetUserGeoID(int geoClass)
{
    return geoClass == GEOCLASS_NATION ? (int)number("user", "geoId", GEOID_NOT_AVAILABLE) : GEOID_NOT_AVAILABLE;
}

uint32_t GetUserDefaultLCID(void)
{
    return (uint32_t)number("user", "lcid", 0);
}

/* The user's UI language: the user's locale id. */
uint16_t GetUserDefaultUILanguage(void)
{
    return (uint16_t)number("user", "lcid", 0);
}

/* The friendly name of a geo id, in the one language the description gives (langId is not used).
   Returns the units written with the terminator; with cchData 0, the units needed; 0 if unknown or too small. */
int GetGeoInfoW(int geoId, int geoType, uint16_t *geoData, int cchData, uint16_t langId)
{
    char id[16], name[256];
    uint16_t wide[256];
    char *text = load();
    snprintf(id, sizeof id, "%d", geoId);
    const char *geo = geoType == GEO_FRIENDLYNAME ? element(text, "geo", "id", id) : NULL;
    int needed = geo && attribute(geo, "friendlyName", name, sizeof name) ? utf16(name, wide) + 1 : 0;
    free(text);
    if (needed == 0 || cchData == 0)
        return needed;
    if (cchData < needed)
        return 0;
    memcpy(geoData, wide, needed * sizeof *wide);
    return needed;
}
