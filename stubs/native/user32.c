/* Stand-in for user32.dll: RegisterWindowMessage gives the same id for the same string in every
   process, in 0xC000-0xFFFF; keybd_event appends "vk scan flags" in hex to $STUB_STATE/keys. */
#include "state.h"

int RegisterWindowMessage(const char *name)
{
    unsigned int hash = 5381;
    while (*name)
        hash = hash * 33 + (unsigned char)*name++;
    return 0xC000 + hash % 0x4000;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, unsigned int extra)
{
    char line[64];
    snprintf(line, sizeof line, "%X %X %X", vk, scan, flags);
    state_append("keys", line);
}
