/* Stand-in for ControlCenter.exe, the suite's main program (not rebuilt): a native process, so that
   it is named ControlCenter, which notes each start in $STUB_STATE/ControlCenter and stays until it
   is ended. */
#include <unistd.h>
#include "state.h"

int main(void)
{
    state_append("ControlCenter", "started");
    for (;;)
        pause();
}
