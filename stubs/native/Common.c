/*
 * Stand-in for the native OS helper library the server loads as "Common"
 * (Service/OSManager.cs). It never shuts down or hibernates the machine:
 * OSShutdown/OSHibernate append "<YYYY-MM-DD HH:MM:SS> OSShutdown|OSHibernate" to the
 * record file $COMMONSTUB_RECORD (default ./OSRequests.log) and return 0.
 * HibernateSupport returns $COMMONSTUB_HIBERNATE (default 0 = not supported).
 * The child-process calls run /bin/sh with its stdin/stdout/stderr on pipes.
 */
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

typedef struct { int32_t count; char buf[1024]; } ProcessData;
typedef struct { pid_t pid; int out, in; pthread_t reader; int reading; void (*cb)(ProcessData *); } Child;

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

int32_t SetPrivilege(int32_t privilege) { (void)privilege; return 0; }

/* user/pass (UTF-16) are not used: the shell runs as the server's own user. */
int32_t CreateChildProcess(const void *user, const void *pass, void **process, void **write)
{
    int in[2], out[2];
    (void)user; (void)pass;
    if (pipe(in) || pipe(out)) return -1;
    pid_t pid = fork();
    if (pid < 0) return -1;
    if (pid == 0) {
        dup2(in[0], 0); dup2(out[1], 1); dup2(out[1], 2);
        close(in[0]); close(in[1]); close(out[0]); close(out[1]);
        execl("/bin/sh", "sh", (char *)NULL);
        _exit(127);
    }
    close(in[0]); close(out[1]);
    Child *c = calloc(1, sizeof *c);
    c->pid = pid; c->out = out[0]; c->in = in[1];
    *process = c;
    *write = c;
    return 0;
}

int32_t WriteProcess(void *write_, const char *buf, int32_t size)
{
    Child *c = write_;
    return c && write(c->in, buf, size) == size ? 0 : -1;
}

static void *reader(void *arg)
{
    Child *c = arg;
    ProcessData d;
    while ((d.count = read(c->out, d.buf, sizeof d.buf)) > 0) c->cb(&d);
    return NULL;
}

/* Calls rp with each chunk of the child's output until it ends. */
int32_t ReadThread(void *process, void (*rp)(ProcessData *))
{
    Child *c = process;
    if (!c || c->reading) return -1;
    c->cb = rp;
    c->reading = pthread_create(&c->reader, NULL, reader, c) == 0;
    return c->reading ? 0 : -1;
}

void DestoryProcess(void *process, void *write_)
{
    Child *c = process;
    (void)write_;
    if (!c) return;
    close(c->in);
    kill(c->pid, SIGTERM);
    waitpid(c->pid, NULL, 0);
    if (c->reading) pthread_join(c->reader, NULL);
    close(c->out);
    free(c);
}

/* Service host: runs init, then run; stop is called by PAServiceStop. */
static void (*service_stop)(void);
int32_t PAServiceStart(int32_t (*init)(void), void (*run)(void), void (*stop)(void), void (*rcv)(int32_t))
{
    (void)rcv;
    service_stop = stop;
    int32_t r = init ? init() : 0;
    if (r == 0 && run) run();
    return r;
}

void PAServiceStop(void)
{
    if (service_stop) service_stop();
}
