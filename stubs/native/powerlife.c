/* Stand-in for the vendor's powerlife.dll: each power plan call appends a line to
   $STUB_STATE/powerplan; the AC light sensor is $STUB_STATE/lightsensor (0 when missing).
   Form1 calls two functions by ordinal, so they are exported under the symbols "#38" and "#55". */
#include "state.h"

static int plan(const char *name, int p1, int p2)
{
    char line[64];
    snprintf(line, sizeof line, "%s %d %d", name, p1, p2);
    state_append("powerplan", line);
    return 1;
}

int SetVideoTimeoutAC(int p1, int p2)
{
    return plan("SetVideoTimeoutAC", p1, p2);
}

int SetVideoDimAC(int p1, int p2)
{
    return plan("SetVideoDimAC", p1, p2);
}

int SetHDDTimeoutAC(int p1, int p2)
{
    return plan("SetHDDTimeoutAC", p1, p2);
}

unsigned char ReloadActivePowerPlan(void) __asm__("\"#38\"");
unsigned char ReloadActivePowerPlan(void)
{
    state_append("powerplan", "ReloadActivePowerPlan");
    return 1;
}

unsigned char GetACLightSensor(void) __asm__("\"#55\"");
unsigned char GetACLightSensor(void)
{
    return state_read("lightsensor", 0);
}
