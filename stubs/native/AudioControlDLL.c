/* Stand-in for the vendor's AudioControlDLL.dll: the master volume is $STUB_STATE/volume (0 when
   missing). */
#include "state.h"

int OpenAdu(void)
{
    return 1;
}

void CloseAdu(void)
{
}

int GetVolume(void)
{
    return state_read("volume", 0);
}

int SetVolume(int volume)
{
    state_write("volume", volume);
    return 1;
}
