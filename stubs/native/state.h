/* Shared by the native stand-ins: the machine's state lives in the folder $STUB_STATE (default
   /tmp/stub-state), one value a file as decimal text, or one line a call for the logs. */
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

static inline const char *state_path(const char *name)
{
    static __thread char path[4096];
    const char *dir = getenv("STUB_STATE");
    if (!dir || !*dir)
        dir = "/tmp/stub-state";
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return path;
}

static inline int state_read(const char *name, int missing)
{
    int value = missing;
    FILE *f = fopen(state_path(name), "r");
    if (f) {
        if (fscanf(f, "%d", &value) != 1)
            value = missing;
        fclose(f);
    }
    return value;
}

/* Written beside and renamed, so that a reader never sees the file empty. */
static inline void state_write(const char *name, int value)
{
    char tmp[4200];
    snprintf(tmp, sizeof tmp, "%s.tmp", state_path(name));
    FILE *f = fopen(tmp, "w");
    if (f) {
        fprintf(f, "%d\n", value);
        fclose(f);
        rename(tmp, state_path(name));
    }
}

static inline void state_append(const char *name, const char *line)
{
    FILE *f = fopen(state_path(name), "a");
    if (f) {
        fprintf(f, "%s\n", line);
        fclose(f);
    }
}
