/*
 * Stand-in for the native OS helper library the server loads as "Common"
 * (Service/OSManager.cs). It never shuts down or hibernates the machine:
 * OSShutdown/OSHibernate append "<YYYY-MM-DD HH:MM:SS> OSShutdown|OSHibernate" to the
 * record file $COMMONSTUB_RECORD (default ./OSRequests.log) and return 0.
 * HibernateSupport returns $COMMONSTUB_HIBERNATE (default 0 = not supported).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

static int record(const char *what)
{
    const char *path = getenv("COMMONSTUB_RECORD");
    FILE *f = fopen(path && *path ? path : "OSRequests.log", "a");
    char stamp[32];
    time_t now = time(NULL);
    if (!f) return -1;
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(f, "%s %s\n", stamp, what);
    fclose(f);
    return 0;
}

int32_t OSShutdown(void) { return record("OSShutdown"); }
int32_t OSHibernate(void) { return record("OSHibernate"); }

int32_t HibernateSupport(void)
{
    const char *v = getenv("COMMONSTUB_HIBERNATE");
    return v ? atoi(v) : 0;
}
