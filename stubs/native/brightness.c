/* Stand-in for the vendor's brightness.dll: the screen brightness is $STUB_STATE/brightness
   (100 when missing). */
#include "state.h"

int GetBrightness(void)
{
    return state_read("brightness", 100);
}

int SetBrightness(int brightness)
{
    state_write("brightness", brightness);
    return 1;
}
