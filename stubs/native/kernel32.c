/* Stand-in for kernel32.dll: GetPrivateProfileString, a real INI lookup, and GetSystemPowerStatus,
   whose BatteryLifePercent comes from $STUB_STATE/battery (255, unknown, when missing). */
#include <ctype.h>
#include <string.h>
#include <strings.h>
#include "state.h"

static char *trim(char *s)
{
    char *end = s + strlen(s);
    while (isspace((unsigned char)*s))
        s++;
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

/* Section and key are case-insensitive, the value trimmed; a backslash in the path is read as '/'. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char file[4096], line[1024], *p, *eq;
    const char *value = def ? def : "";
    int in_section = 0;
    snprintf(file, sizeof file, "%s", path);
    for (p = file; *p; p++)
        if (*p == '\\')
            *p = '/';
    FILE *f = fopen(file, "r");
    while (f && fgets(line, sizeof line, f)) {
        p = trim(line);
        if (*p == '[' && strchr(p, ']')) {
            *strchr(p, ']') = 0;
            in_section = !strcasecmp(trim(p + 1), section);
        } else if (in_section && (eq = strchr(p, '='))) {
            *eq = 0;
            if (!strcasecmp(trim(p), key)) {
                value = trim(eq + 1);
                break;
            }
        }
    }
    snprintf(ret, size, "%s", value);
    if (f)
        fclose(f);
    return strlen(ret);
}

typedef struct {
    unsigned char ACLineStatus, BatteryFlag, BatteryLifePercent, SystemStatusFlag;
    int BatteryLifeTime, BatteryFullLifeTime;
} SYSTEM_POWER_STATUS;

int GetSystemPowerStatus(SYSTEM_POWER_STATUS *status)
{
    status->ACLineStatus = 255;
    status->BatteryFlag = 255;
    status->BatteryLifePercent = state_read("battery", 255);
    status->SystemStatusFlag = 0;
    status->BatteryLifeTime = status->BatteryFullLifeTime = -1;
    return 1;
}
