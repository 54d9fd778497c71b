/*
 * Stand-in for the native UPS library the server loads through DllImport
 * (UPSLibDefine.cs). No real UPS is reached: it simulates UPS units in memory.
 *
 * - InitOmronUPSLib(cb) makes `units` simulated USB units (default 1) and starts a
 *   library thread which, once a second, re-reads the control file and sends:
 *   cb(handle, Connected=1, NULL) once per USB unit, then cb(handle, UpsData=60,
 *   malloc'd UPSOperatingDataFromLib) every 2 s, ACFail=3 / ACRecovery=4 when the
 *   mains change, BatteryLow=5 when the battery drains to the low-detection level,
 *   Testing=10, TestNormal=9, TestFinished=11 after FunctionTest, and OutletXOn/Off
 *   (18..23) after SetOutputOfOutletX switches an outlet.
 * - FinishOmronUPSLib sends cb(handle, Disconnected=2, NULL) for each connected USB unit,
 *   then frees every unit.
 * - OpenCOM(path) opens the serial path (e.g. a pty) and makes a unit bound to it
 *   that sends no Connected event; StartEventThreadForCOM starts its events.
 * - Set* refuse a value outside the setting's range (InvalidArgument), else store per unit;
 *   Get* return; Shutdown*, StopOutputOfOutlet*, BeepBuzzer
 *   and ShutdownCancel are recorded on stderr.
 * - Every returned string/int list/UpsData block is malloc'd (the caller frees it),
 *   except GetCOMList, whose result goes back to FreeCOMList.
 *
 * Control file: $UPSSTUB_CONTROL, default ./UPSStub.ctl, lines key=value:
 *   mains=on|off  (re-read every second; missing file = on)
 *   units=N       (USB units, read at InitOmronUPSLib; default 1)
 *   model=NAME    (model name, read at InitOmronUPSLib; default UPS-SIM1000)
 *   event=N       (UPS event code N sent once to every started unit each time the value changes)
 */
#include <ctype.h>
#include <fcntl.h>
#include <glob.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

enum { Success = 0, NotInited = 1, InvalidArgument = 2, Unsupported = 3, InvalidHandle = 4,
       NotDetectUPS = 6, NeedACNormal = 10 };
enum { EvConnected = 1, EvDisconnected = 2, EvACFail = 3, EvACRecovery = 4, EvBatteryLow = 5,
       EvTestNormal = 9, EvTesting = 10, EvTestFinished = 11, EvOutletAOn = 18, EvUpsData = 60 };

typedef struct {
    char InputVoltage[6]; char InputFrequency[5]; char OutputVoltage[6]; char OutputFrequency[5];
    char BatteryVoltage[5]; char OutputLoad[4]; char InternalTemperature[5];
} UPSOperatingData;
typedef struct { UPSOperatingData d; int32_t AcFail; } UPSOperatingDataFromLib;
typedef struct { int32_t UPS, EBM1, EBM2, EBM3; } TraceAbility;
typedef struct { char MaxTemperature[8]; char HeatSinkTemperature[8]; } EBMTemperature;
typedef void (*UPSLibCallback)(void *upsHandle, int32_t upsEvent, void *data);

/* Settings: name, default, range min, range max. Set<name>/Get<name>Setting for each. */
#define SETTINGS(X) \
    X(BackupTime, 0, 0, 600) X(MinimumBatteryLevelForPowerOn, 0, 0, 90) X(EnableAutoPowerOn, 1, 0, 1) \
    X(BatteryLowDetectionLevel, 30, 0, 50) X(Buzzer, 2, 0, 2) X(ParentOutputDelayTime, 0, 0, 600) \
    X(OutputDelayTimeOfOutletA, 0, 0, 600) X(OutputDelayTimeOfOutletB, 0, 0, 600) \
    X(OutputDelayTimeOfOutletC, 0, 0, 600) X(OutputOfOutletA, 1, 0, 1) X(OutputOfOutletB, 1, 0, 1) \
    X(OutputOfOutletC, 1, 0, 1) X(FourWeekTest, 1, 0, 1) X(ColdStart, 0, 0, 1) X(FunctionTest, 1, 0, 1) \
    X(AutoRebootModeForBS, 0, 0, 1) X(BSSignalGoIntoEffectTime, 0, 0, 30) \
    X(ShutdownDelayTimeByBSSignal, 60, 0, 600) X(BUSignalDelayTimeAfterACFail, 0, 0, 600) \
    X(BSSignalAcceptableMode, 0, 0, 1) X(BatteryLifeCounterEnable, 1, 0, 1) X(UPSLifeCounterEnable, 1, 0, 1) \
    X(OutputVoltage, 100, 100, 120) X(Sensitivity, 1, 1, 3) X(FrequencySynchronousMode, 0, 0, 1) \
    X(TransferSensitivity, 1, 1, 2) X(BMSFunction, 0, 0, 1) X(DCDCStart, 0, 0, 1) X(LCDLanguage, 0, 0, 1) \
    X(LCDAutoOff, 0, 0, 2)
#define ENUM(n, d, lo, hi) S_##n,
enum { SETTINGS(ENUM) NSET };

typedef struct Unit {
    struct Unit *next;
    int fd, started, connected, acfail, level, ticks, test, lowsent;
    int outlet[3], shown[3], dates[2][3], set[NSET];
    char serial[16];
} Unit;

static pthread_mutex_t mtx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static int running, stopping;
static UPSLibCallback callback;
static Unit *units;
static char model[64] = "UPS-SIM1000";
static int event_code, event_sent;

/* Reads the control file; mains/units/model/event are written only when present. */
static void read_control(int *mains, int *count, char *mdl)
{
    const char *path = getenv("UPSSTUB_CONTROL");
    FILE *f = fopen(path && *path ? path : "UPSStub.ctl", "r");
    char line[256];
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *v = strchr(line, '='), *e;
        if (!v) continue;
        *v++ = 0;
        for (e = v + strlen(v); e > v && isspace((unsigned char)e[-1]); ) *--e = 0;
        if (mains && !strcmp(line, "mains")) *mains = strcmp(v, "off") != 0;
        else if (count && !strcmp(line, "units")) *count = atoi(v);
        else if (mdl && !strcmp(line, "model") && *v) snprintf(mdl, 64, "%s", v);
        else if (!strcmp(line, "event")) event_code = atoi(v);
    }
    fclose(f);
}

static char *dupstr(const char *s) { char *p = malloc(strlen(s) + 1); return p ? strcpy(p, s) : NULL; }

static Unit *new_unit(int fd, const char *serial)
{
    Unit *u = calloc(1, sizeof *u);
#define DEF(n, d, lo, hi) u->set[S_##n] = d;
    SETTINGS(DEF)
    u->fd = fd;
    u->level = 100;
    for (int i = 0; i < 3; i++) u->outlet[i] = u->shown[i] = 1;
    snprintf(u->serial, sizeof u->serial, "%s", serial);
    u->next = units;
    units = u;
    return u;
}

/* Looks a handle up among the live units; call with mtx held. */
static Unit *find(void *h)
{
    for (Unit *u = units; u; u = u->next)
        if (u == h) return u;
    return NULL;
}

static void usb_serial(char *buf, int i) { sprintf(buf, "SU%07d", i + 1); }

static void com_serial(char *buf, const char *path)
{
    unsigned h = 5381;
    while (*path) h = h * 33 + (unsigned char)*path++;
    sprintf(buf, "SC%07u", h % 10000000u);
}

static void fill(UPSOperatingData *d, const Unit *u)
{
    char t[8];
#define FLD(f, fmt, v) (snprintf(t, sizeof t, fmt, v), memcpy(d->f, t, sizeof d->f - 1), d->f[sizeof d->f - 1] = 0)
    FLD(InputVoltage, "%05.1f", u->acfail ? 0.0 : (double)u->set[S_OutputVoltage]);
    FLD(InputFrequency, "%04.1f", u->acfail ? 0.0 : 50.0);
    FLD(OutputVoltage, "%05.1f", (double)u->set[S_OutputVoltage]);
    FLD(OutputFrequency, "%04.1f", 50.0);
    FLD(BatteryVoltage, "%04.1f", 24.0 + 3.0 * u->level / 100);
    FLD(OutputLoad, "%03d", 25);
    FLD(InternalTemperature, "%04.1f", 27.0);
}

typedef struct { void *h; int ev; void *data; } Pending;

/* One step of every started unit; events are queued under the lock and sent after it. */
static int step(int mains, Pending *q, int max)
{
    int n = 0, ev = event_code != event_sent ? event_code : 0;
    event_sent = event_code;
    for (Unit *u = units; u && n + 9 <= max; u = u->next) {
        int data;
        if (!u->started) continue;
        if (u->fd < 0 && !u->connected) { u->connected = 1; q[n++] = (Pending){u, EvConnected, NULL}; }
        data = u->ticks++ % 2 == 0;
        if (u->acfail == mains) {
            u->acfail = !mains;
            u->lowsent = 0;
            q[n++] = (Pending){u, u->acfail ? EvACFail : EvACRecovery, NULL};
            data = 1;
        }
        if (u->ticks % 5 == 0) {
            u->level += u->acfail ? -1 : 1;
            u->level = u->level < 0 ? 0 : u->level > 100 ? 100 : u->level;
        }
        if (ev > 0) q[n++] = (Pending){u, ev, NULL};
        if (u->acfail && !u->lowsent && u->level <= u->set[S_BatteryLowDetectionLevel]) {
            u->lowsent = 1;
            q[n++] = (Pending){u, EvBatteryLow, NULL};
        }
        for (int i = 0; i < 3; i++)
            if (u->shown[i] != u->outlet[i]) {
                u->shown[i] = u->outlet[i];
                q[n++] = (Pending){u, EvOutletAOn + 2 * i + !u->outlet[i], NULL};
            }
        if (u->test) {
            int t = u->test++;
            if (t == 1) q[n++] = (Pending){u, EvTesting, NULL};
            if (t == 4) q[n++] = (Pending){u, EvTestNormal, NULL};
            if (t == 5) { q[n++] = (Pending){u, EvTestFinished, NULL}; u->test = 0; }
        }
        if (data) {
            UPSOperatingDataFromLib *b = malloc(sizeof *b);
            fill(&b->d, u);
            b->AcFail = u->acfail;
            q[n++] = (Pending){u, EvUpsData, b};
        }
    }
    return n;
}

static void *run(void *arg)
{
    (void)arg;
    pthread_mutex_lock(&mtx);
    while (!stopping) {
        int mains = 1, n, count = 0;
        for (Unit *u = units; u; u = u->next) count++;
        Pending *q = malloc(sizeof *q * (count * 9 + 1));
        pthread_mutex_unlock(&mtx);
        read_control(&mains, NULL, NULL);
        pthread_mutex_lock(&mtx);
        n = step(mains, q, count * 9);
        UPSLibCallback cb = callback;
        pthread_mutex_unlock(&mtx);
        for (int i = 0; i < n; i++) cb(q[i].h, q[i].ev, q[i].data);
        free(q);
        pthread_mutex_lock(&mtx);
        struct timespec ts;
        clock_gettime(CLOCK_REALTIME, &ts);
        ts.tv_sec += 1;
        if (!stopping) pthread_cond_timedwait(&cond, &mtx, &ts);
    }
    pthread_mutex_unlock(&mtx);
    return NULL;
}

int32_t InitOmronUPSLib(UPSLibCallback cb)
{
    int count = 1;
    char serial[16];
    pthread_mutex_lock(&mtx);
    callback = cb;
    if (!running) {
        strcpy(model, "UPS-SIM1000");
        read_control(NULL, &count, model);
        for (int i = count < 0 ? 0 : count > 16 ? 16 : count; i-- > 0; ) {
            usb_serial(serial, i);
            new_unit(-1, serial)->started = 1;
        }
        stopping = 0;
        running = pthread_create(&worker, NULL, run, NULL) == 0;
    }
    pthread_mutex_unlock(&mtx);
    return Success;
}

void FinishOmronUPSLib(void)
{
    Unit *gone[16];
    int n = 0;
    pthread_mutex_lock(&mtx);
    int was = running;
    stopping = 1;
    running = 0;
    pthread_cond_broadcast(&cond);
    pthread_mutex_unlock(&mtx);
    if (was) {
        if (pthread_equal(worker, pthread_self())) pthread_detach(worker);
        else pthread_join(worker, NULL);
    }
    pthread_mutex_lock(&mtx);
    UPSLibCallback cb = callback;
    for (Unit *u = units; u && n < 16; u = u->next)
        if (u->connected) gone[n++] = u;
    pthread_mutex_unlock(&mtx);
    for (int i = 0; i < n; i++) cb(gone[i], EvDisconnected, NULL);
    pthread_mutex_lock(&mtx);
    while (units) {
        Unit *u = units;
        units = u->next;
        if (u->fd >= 0) close(u->fd);
        free(u);
    }
    pthread_mutex_unlock(&mtx);
}

/* Runs `body` with `u` bound to the live unit for handle h; unknown handles give InvalidHandle. */
#define WITH_UNIT(h, body) do { int r_ = Success; pthread_mutex_lock(&mtx); Unit *u = find(h); \
    if (!u) r_ = InvalidHandle; else { body; } pthread_mutex_unlock(&mtx); return r_; } while (0)
#define FAIL(code) r_ = (code)

static void record(const char *what, Unit *u, int a, int b)
{
    fprintf(stderr, "[upsstub] %s serial=%s arg1=%d arg2=%d\n", what, u->serial, a, b);
}

int32_t GetUPSList(void ***ppUpsList, int32_t *pCount)
{
    int n = 0;
    pthread_mutex_lock(&mtx);
    if (!running) { pthread_mutex_unlock(&mtx); return NotInited; }
    for (Unit *u = units; u; u = u->next) n += u->fd < 0;
    *ppUpsList = n ? malloc(sizeof(void *) * n) : NULL;
    *pCount = n;
    n = 0;
    for (Unit *u = units; u; u = u->next)
        if (u->fd < 0) (*ppUpsList)[n++] = u;
    pthread_mutex_unlock(&mtx);
    return Success;
}

int32_t GetCOMList(char ***ppComList, int32_t *pCount)
{
    glob_t g;
    int n = 0;
    memset(&g, 0, sizeof g);
    glob("/dev/ttyS*", 0, NULL, &g);
    glob("/dev/ttyUSB*", GLOB_APPEND, NULL, &g);
    glob("/dev/ttyACM*", GLOB_APPEND, NULL, &g);
    char **list = calloc(g.gl_pathc + 1, sizeof(char *));
    for (size_t i = 0; i < g.gl_pathc; i++) list[n++] = dupstr(g.gl_pathv[i]);
    globfree(&g);
    *ppComList = list;
    *pCount = n;
    return Success;
}

int32_t FreeCOMList(char **pComList)
{
    for (char **p = pComList; p && *p; p++) free(*p);
    free(pComList);
    return Success;
}

int32_t OpenCOM(const char *path, void **ppUpsHandle)
{
    char serial[16];
    if (!path || !ppUpsHandle) return InvalidArgument;
    int fd = open(path, O_RDWR | O_NOCTTY);
    if (fd < 0) return NotDetectUPS;
    com_serial(serial, path);
    pthread_mutex_lock(&mtx);
    *ppUpsHandle = new_unit(fd, serial);
    pthread_mutex_unlock(&mtx);
    return Success;
}

int32_t StartEventThreadForCOM(void *h)
{
    WITH_UNIT(h, if (!running) FAIL(NotInited); else u->started = 1);
}

int32_t CloseCOM(void *h)
{
    pthread_mutex_lock(&mtx);
    for (Unit **p = &units; *p; p = &(*p)->next) {
        Unit *u = *p;
        if (u == h && u->fd >= 0) {
            *p = u->next;
            close(u->fd);
            free(u);
            pthread_mutex_unlock(&mtx);
            return Success;
        }
    }
    pthread_mutex_unlock(&mtx);
    return InvalidHandle;
}

void EnumerateUPSByUSB(char ***serialNums, char ***modelNames, int32_t *count)
{
    int n = 1, i = 0;
    char serial[16];
    char mdl[64];
    pthread_mutex_lock(&mtx);
    snprintf(mdl, sizeof mdl, "%s", model);
    if (running) {
        n = 0;
        for (Unit *u = units; u; u = u->next) n += u->fd < 0;
    } else {
        read_control(NULL, &n, mdl);
    }
    n = n < 0 ? 0 : n > 16 ? 16 : n;
    *serialNums = malloc(sizeof(char *) * (n + 1));
    *modelNames = malloc(sizeof(char *) * (n + 1));
    if (running) {
        for (Unit *u = units; u; u = u->next)
            if (u->fd < 0) (*serialNums)[i++] = dupstr(u->serial);
    } else {
        for (; i < n; i++) { usb_serial(serial, i); (*serialNums)[i] = dupstr(serial); }
    }
    for (i = 0; i < n; i++) (*modelNames)[i] = dupstr(mdl);
    *count = n;
    pthread_mutex_unlock(&mtx);
}

int32_t DetectUPSByCOM(const char *com, char **serialNum, char **modelName)
{
    char serial[16];
    if (!com) return InvalidArgument;
    int fd = open(com, O_RDWR | O_NOCTTY);
    if (fd < 0) return NotDetectUPS;
    close(fd);
    com_serial(serial, com);
    pthread_mutex_lock(&mtx);
    *serialNum = dupstr(serial);
    *modelName = dupstr(model);
    pthread_mutex_unlock(&mtx);
    return Success;
}

int32_t GetOperatingData(void *h, UPSOperatingData *data) { WITH_UNIT(h, fill(data, u)); }
int32_t GetModelName(void *h, char **p) { WITH_UNIT(h, *p = dupstr(model)); }
int32_t GetSerialNumber(void *h, char **p) { WITH_UNIT(h, *p = dupstr(u->serial)); }
int32_t GetUPSFirmwareVersion(void *h, char **p) { WITH_UNIT(h, *p = dupstr("01.00")); }
int32_t GetCurrentBatteryLevel(void *h, int32_t *p) { WITH_UNIT(h, *p = u->level); }
int32_t GetRatedVoltage(void *h, int32_t *p) { WITH_UNIT(h, *p = 100); }
int32_t GetEstimatedRunTime(void *h, int32_t *p) { WITH_UNIT(h, *p = u->level * 30 / 100); }
int32_t GetFaultCode(void *h, int32_t *p) { WITH_UNIT(h, *p = 0); }

/* Setting an outlet's output also switches it; the library thread reports OutletXOn/Off. */
static void store(Unit *u, int s, int v)
{
    u->set[s] = v;
    if (s >= S_OutputOfOutletA && s <= S_OutputOfOutletC) u->outlet[s - S_OutputOfOutletA] = !!v;
}
#define SETGET(n, d, lo, hi) \
    int32_t Set##n(void *h, int32_t v) { WITH_UNIT(h, if (v < lo || v > hi) FAIL(InvalidArgument); else store(u, S_##n, v)); } \
    int32_t Get##n##Setting(void *h, int32_t *p) { WITH_UNIT(h, *p = u->set[S_##n]); }
SETTINGS(SETGET)

#define RANGE(name, lo, hi) \
    int32_t name(void *h, int32_t *pMin, int32_t *pMax) { WITH_UNIT(h, (*pMin = lo, *pMax = hi)); }
#define SRANGE(n, d, lo, hi) RANGE(Get##n##SettingRange, lo, hi)
SRANGE(BackupTime, 0, 0, 600) SRANGE(MinimumBatteryLevelForPowerOn, 0, 0, 90)
SRANGE(BatteryLowDetectionLevel, 30, 0, 50) SRANGE(ParentOutputDelayTime, 0, 0, 600)
SRANGE(OutputDelayTimeOfOutletA, 0, 0, 600) SRANGE(OutputDelayTimeOfOutletB, 0, 0, 600)
SRANGE(OutputDelayTimeOfOutletC, 0, 0, 600) SRANGE(ShutdownDelayTimeByBSSignal, 60, 0, 600)
RANGE(GetStopOutputOfOutletARange, 0, 600) RANGE(GetStopOutputOfOutletBRange, 0, 600)
RANGE(GetStopOutputOfOutletCRange, 0, 600) RANGE(ShutdownDelayTimeRange, 0, 600)
RANGE(ShutdownRebootTimeRange, 0, 600) RANGE(GetBUSignalDelayTimeRange, 0, 600)

static int intlist(int32_t **pp, int32_t *pc, int n, const int32_t *v)
{
    *pp = malloc(sizeof(int32_t) * n);
    memcpy(*pp, v, sizeof(int32_t) * n);
    *pc = n;
    return Success;
}
#define LIST(name, ...) int32_t name(void *h, int32_t **pp, int32_t *pc) { \
    static const int32_t v[] = {__VA_ARGS__}; WITH_UNIT(h, r_ = intlist(pp, pc, sizeof v / sizeof *v, v)); }
LIST(GetBuzzerSettingRange, 0, 1, 2)
LIST(GetBSSignalGoIntoEffectTimeRange, 0, 10, 30)
LIST(GetOutputVoltageSettingRange, 100, 110, 120)
LIST(GetSensitivitySettingRange, 1, 2, 3)

int32_t GetOutputStatusOfOutletA(void *h, int32_t *p) { WITH_UNIT(h, *p = u->outlet[0]); }
int32_t GetOutputStatusOfOutletB(void *h, int32_t *p) { WITH_UNIT(h, *p = u->outlet[1]); }
int32_t GetOutputStatusOfOutletC(void *h, int32_t *p) { WITH_UNIT(h, *p = u->outlet[2]); }
int32_t GetAllOutletsStatus(void *h, int32_t *a, int32_t *b, int32_t *c)
{ WITH_UNIT(h, (*a = u->outlet[0], *b = u->outlet[1], *c = u->outlet[2])); }
int32_t GetAllOutletsSetting(void *h, int32_t *a, int32_t *b, int32_t *c)
{ WITH_UNIT(h, (*a = u->set[S_OutputOfOutletA], *b = u->set[S_OutputOfOutletB], *c = u->set[S_OutputOfOutletC])); }
int32_t GetAllOutletsOutputDelayTime(void *h, int32_t *a, int32_t *b, int32_t *c)
{ WITH_UNIT(h, (*a = u->set[S_OutputDelayTimeOfOutletA], *b = u->set[S_OutputDelayTimeOfOutletB], *c = u->set[S_OutputDelayTimeOfOutletC])); }

int32_t SetDateOfUPSInstallation(void *h, int32_t y, int32_t m, int32_t d)
{ WITH_UNIT(h, (u->dates[0][0] = y, u->dates[0][1] = m, u->dates[0][2] = d)); }
int32_t GetDateOfUPSInstallationSetting(void *h, int32_t *y, int32_t *m, int32_t *d)
{ WITH_UNIT(h, (*y = u->dates[0][0], *m = u->dates[0][1], *d = u->dates[0][2])); }
int32_t SetDateOfBatteryReplacement(void *h, int32_t y, int32_t m, int32_t d)
{ WITH_UNIT(h, (u->dates[1][0] = y, u->dates[1][1] = m, u->dates[1][2] = d)); }
int32_t GetDateOfBatteryReplacementSetting(void *h, int32_t *y, int32_t *m, int32_t *d)
{ WITH_UNIT(h, (*y = u->dates[1][0], *m = u->dates[1][1], *d = u->dates[1][2])); }

/* Requests that a real unit would carry out: recorded on stderr. */
int32_t StopOutputOfOutletA(void *h, int32_t delay) { WITH_UNIT(h, record("StopOutputOfOutletA", u, delay, 0)); }
int32_t StopOutputOfOutletB(void *h, int32_t delay) { WITH_UNIT(h, record("StopOutputOfOutletB", u, delay, 0)); }
int32_t StopOutputOfOutletC(void *h, int32_t delay) { WITH_UNIT(h, record("StopOutputOfOutletC", u, delay, 0)); }
int32_t Shutdown(void *h, int32_t delay) { WITH_UNIT(h, record("Shutdown", u, delay, 0)); }
int32_t ShutdownManualReboot(void *h, int32_t delay) { WITH_UNIT(h, record("ShutdownManualReboot", u, delay, 0)); }
int32_t ShutdownAndReboot(void *h, int32_t delay, int32_t after) { WITH_UNIT(h, record("ShutdownAndReboot", u, delay, after)); }
int32_t ShutdownCancel(void *h) { WITH_UNIT(h, record("ShutdownCancel", u, 0, 0)); }
int32_t BeepBuzzer(void *h) { WITH_UNIT(h, record("BeepBuzzer", u, 0, 0)); }

int32_t FunctionTest(void *h) { WITH_UNIT(h, if (u->acfail) FAIL(NeedACNormal); else u->test = 1); }

int32_t SendCommand(void *h, const char *cmd, char **response)
{
    WITH_UNIT(h, if (!cmd || !*cmd) FAIL(InvalidArgument); else {
        *response = malloc(strlen(cmd) + strlen(u->serial) + 8);
        sprintf(*response, "(%s %s ACK", u->serial, cmd);
    });
}

int32_t IsMultiOutlet(void *h, int32_t *p) { WITH_UNIT(h, *p = 1); }
int32_t IsControllableA(void *h, int32_t *p) { WITH_UNIT(h, *p = 1); }
int32_t IsFrequencySupported(void *h, int32_t *p) { WITH_UNIT(h, *p = 1); }
int32_t IsNotSupportODOS(void *h, int32_t *p) { WITH_UNIT(h, *p = 0); }
int32_t IsBeepBuzzerSupported(void *h, int32_t *p) { WITH_UNIT(h, *p = 1); }
int32_t IsDoFunctionTestSupported(void *h, int32_t *p) { WITH_UNIT(h, *p = 1); }

/* No extended battery modules are attached: their queries report NotDetectUPS; the trace query
 * is Unsupported unless the model is a BV100RE one. */
int32_t GetOutputStatusOfTraceAbility(void *h, TraceAbility *t)
{ WITH_UNIT(h, if (!strstr(model, "BV100RE")) FAIL(Unsupported); else (t->UPS = 1, t->EBM1 = t->EBM2 = t->EBM3 = 0)); }
#define NOEBM(name, type) int32_t name(void *h, type p) { (void)p; WITH_UNIT(h, FAIL(NotDetectUPS)); }
NOEBM(GetEBM1SerialNumber, char **) NOEBM(GetEBM2SerialNumber, char **) NOEBM(GetEBM3SerialNumber, char **)
NOEBM(GetEBM1FirmwareVersion, char **) NOEBM(GetEBM2FirmwareVersion, char **) NOEBM(GetEBM3FirmwareVersion, char **)
NOEBM(GetEBM1Temperature, EBMTemperature *) NOEBM(GetEBM2Temperature, EBMTemperature *)
NOEBM(GetEBM3Temperature, EBMTemperature *)
