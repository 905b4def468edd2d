/* Stand-in for the native spatial-audio engine that LanroTix's bindings load. It keeps what it
 * is handed and pans and attenuates by distance; it is not the real renderer. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { float x, y, z; } TBVector;
typedef struct { int preset; } TBRoomProperties;

enum { E_ALREADY_INIT = 1, E_SUCCESS = 0, E_ENGINE_NOT_INIT = -3, E_LICENSE_INVALID = -1 };
enum { LOGARITHMIC = 1, LINEAR = 4, CUSTOM = 16 };

typedef struct Source {
    struct Source *next;
    int live, mute, mode, room, autoDetect, autoRoom, roomOn, doppler, roomPanner, panner;
    float min, max, factor, customGain, dopplerIntensity;
    TBVector pos;
} Source;

typedef struct { int id, used, preset; float diffuse; TBVector centre, forward, up, scale; } Room;

typedef struct { float *wx; unsigned length; float theta; } AmbiArray;

static int initialised, roomsOn;
static float worldScale = 1, speedOfSound;
static TBVector listenerPos, listenerForward = { 0, 0, 1 }, listenerUp = { 0, 1, 0 };
static Source *sources;
#define MAX_ROOMS 64
static Room rooms[MAX_ROOMS];

static TBVector sub(TBVector a, TBVector b) { TBVector v = { a.x - b.x, a.y - b.y, a.z - b.z }; return v; }
static float dot(TBVector a, TBVector b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

/* Engine */
int TBEngine_init(float sampleRate, unsigned maxBlockSize)
{
    if (initialised) return E_ALREADY_INIT;
    initialised = 1;
    return E_SUCCESS;
}
void TBEngine_destroy(void) { initialised = 0; }
void TBEngine_updateListener(TBVector position, TBVector forward, TBVector up)
{
    listenerPos = position;
    listenerForward = forward;
    listenerUp = up;
}
void TBEngine_setWorldScale(float scale) { worldScale = scale; }
void TBEngine_setSpeedOfSound(float speed) { speedOfSound = speed; }

/* The licence server is not here: every licence is refused. */
int TBEngine_enterLicense(const char *email, const char *license) { return E_LICENSE_INVALID; }
int TBEngine_getLicenseStatus(void) { return E_LICENSE_INVALID; }
int TBEngine_getLicenseType(void) { return E_LICENSE_INVALID; }

int TBEngine_getVersionMajor(void) { return 1; }
int TBEngine_getVersionMinor(void) { return 1; }
int TBEngine_getVersionPatch(void) { return 2; }
/* The build date, YYYYMMDD. */
int TBEngine_getVersionDate(void)
{
    static const char months[] = "JanFebMarAprMayJunJulAugSepOctNovDec";
    const char *date = __DATE__; /* "Mmm dd yyyy" */
    char month[4] = { date[0], date[1], date[2], 0 };
    return atoi(date + 7) * 10000 + (int)((strstr(months, month) - months) / 3 + 1) * 100 + atoi(date + 4);
}
/* FNV-1a of the version and date, in one buffer that the library keeps and the caller only reads. */
char *TBEngine_getVersionHash(void)
{
    static char hash[9];
    char text[32];
    unsigned h = 2166136261u;
    snprintf(text, sizeof text, "%d.%d.%d-%d", TBEngine_getVersionMajor(), TBEngine_getVersionMinor(),
             TBEngine_getVersionPatch(), TBEngine_getVersionDate());
    for (char *c = text; *c; c++) h = (h ^ (unsigned char)*c) * 16777619u;
    snprintf(hash, sizeof hash, "%08x", h);
    return hash;
}

/* Sources */
void *TBSource_new(void)
{
    Source *s = calloc(1, sizeof *s);
    s->min = 1; s->max = 1000; s->factor = 1; s->mode = LOGARITHMIC; s->customGain = 1;
    return s;
}
int TBSource_init(Source *s)
{
    if (!initialised) return E_ENGINE_NOT_INIT;
    if (!s->live) { s->live = 1; s->next = sources; sources = s; }
    return E_SUCCESS;
}
void TBSource_destroy(Source *s)
{
    for (Source **p = &sources; *p; p = &(*p)->next)
        if (*p == s) { *p = s->next; break; }
    free(s);
}
int TBSource_getNumberOfSources(void)
{
    int n = 0;
    for (Source *s = sources; s; s = s->next) n++;
    return n;
}
void TBSource_setRolloffParams(Source *s, float min, float max, float factor, int maxMute)
{
    s->min = min; s->max = max; s->factor = factor; s->mute = maxMute;
}
void TBSource_toggleRoom(Source *s, int toggle) { s->roomOn = toggle; }
void TBSource_toggleDoppler(Source *s, int toggle) { s->doppler = toggle; }
void TBSource_setDopplerIntensity(Source *s, float intensity) { s->dopplerIntensity = intensity; }
void TBSource_updatePosition(Source *s, TBVector position) { s->pos = position; }
void TBSource_toggleAutoDetectRoom(Source *s, int toggle) { s->autoDetect = toggle; }
void TBSource_assignRoom(Source *s, int roomId) { s->room = roomId; }
int TBSource_getAssignedRoomId(Source *s) { return s->room; }
int TBSource_getAutoDetectRoomId(Source *s) { return s->autoRoom; }
void TBSource_setRoomPannerType(Source *s, int type) { s->roomPanner = type; }
void TBSource_setSourcePannerType(Source *s, int type) { s->panner = type; }
void TBSource_setSourceAttenuationMode(Source *s, int mode) { s->mode = mode; }
void TBSource_setCustomRolloffGain(Source *s, float gain) { s->customGain = gain; }

/* Gain by distance from the listener, and pan on the listener's right. */
static void place(const Source *s, float *gain, float *pan)
{
    TBVector to = sub(s->pos, listenerPos);
    float d = sqrtf(dot(to, to)) * worldScale, g = 1;
    TBVector f = listenerForward, u = listenerUp;
    TBVector right = { u.y * f.z - u.z * f.y, u.z * f.x - u.x * f.z, u.x * f.y - u.y * f.x };
    float length = sqrtf(dot(right, right)) * sqrtf(dot(to, to));
    *pan = length > 0 ? dot(to, right) / length : 0;
    if (s->mute && d >= s->max) { *gain = 0; return; }
    if (d > s->max) d = s->max;
    if (d > s->min) {
        if (s->mode == LOGARITHMIC) g = s->min / (s->min + s->factor * (d - s->min));
        else if (s->mode == LINEAR) g = fmaxf(0, 1 - s->factor * (d - s->min) / (s->max - s->min));
        else if (s->mode == CUSTOM) g = s->customGain;
    }
    *gain = g;
}

static void pan(float m, float gain, float p, float *left, float *right)
{
    *left = m * gain * sqrtf((1 - p) / 2);
    *right = m * gain * sqrtf((1 + p) / 2);
}

void TBSource_processStereoAudio(Source *s, const float *in, float *out, unsigned length, int channel)
{
    float gain, p;
    place(s, &gain, &p);
    for (unsigned i = 0; i + 1 < length; i += 2) {
        float m = channel == 0 ? in[i] : channel == 1 ? in[i + 1] : (in[i] + in[i + 1]) / 2;
        pan(m, gain, p, &out[i], &out[i + 1]);
    }
}

void TBSource_processNChannel(Source *s, const float *in, float *out, unsigned length, unsigned channels, int channel)
{
    float gain, p;
    place(s, &gain, &p);
    for (unsigned i = 0; i + channels <= length; i += channels) {
        float m = 0;
        if ((unsigned)channel < channels) m = in[i + channel];
        else {
            for (unsigned c = 0; c < channels; c++) m += in[i + c];
            m /= channels;
        }
        for (unsigned c = 2; c < channels; c++) out[i + c] = 0;
        pan(m, gain, p, &out[i], &out[i + 1]);
    }
}

/* Rooms */
static Room *findRoom(int id)
{
    for (int i = 0; i < MAX_ROOMS; i++)
        if (rooms[i].used && rooms[i].id == id) return &rooms[i];
    return NULL;
}
void TBRoomMan_init(void) { memset(rooms, 0, sizeof rooms); roomsOn = 1; }
void TBRoomMan_addRoom(int id)
{
    for (int i = 0; i < MAX_ROOMS; i++)
        if (!rooms[i].used) { memset(&rooms[i], 0, sizeof rooms[i]); rooms[i].used = 1; rooms[i].id = id; return; }
}
void TBRoomMan_removeRoom(int id)
{
    Room *r = findRoom(id);
    if (r) r->used = 0;
}
void TBRoomMan_setRoomCentre(int id, TBVector centre, TBVector forward, TBVector up, TBVector scale)
{
    Room *r = findRoom(id);
    if (r) { r->centre = centre; r->forward = forward; r->up = up; r->scale = scale; }
}
void TBRoomMan_setRoomProperties(int id, TBRoomProperties properties)
{
    Room *r = findRoom(id);
    if (r) r->preset = properties.preset;
}
void TBRoomMan_setRoomDiffuseZone(int id, float size)
{
    Room *r = findRoom(id);
    if (r) r->diffuse = size;
}
/* Each auto-detecting source gets the first room whose box holds it, else 0. */
void TBRoomMan_update(void)
{
    if (!roomsOn) return;
    for (Source *s = sources; s; s = s->next) {
        if (!s->autoDetect) continue;
        s->autoRoom = 0;
        for (int i = 0; i < MAX_ROOMS && !s->autoRoom; i++) {
            Room *r = &rooms[i];
            if (r->used && fabsf(s->pos.x - r->centre.x) <= r->scale.x / 2 && fabsf(s->pos.y - r->centre.y) <= r->scale.y / 2
                && fabsf(s->pos.z - r->centre.z) <= r->scale.z / 2)
                s->autoRoom = r->id;
        }
    }
}

/* Ambisonic array: the WX block is kept, then rendered with the next YZ block. */
void *TBAmbiArray_new(void) { return calloc(1, sizeof(AmbiArray)); }
int TBAmbiArray_init(AmbiArray *a) { return initialised ? E_SUCCESS : E_ENGINE_NOT_INIT; }
void TBAmbiArray_destroy(AmbiArray *a)
{
    free(a->wx);
    free(a);
}
void TBAmbiArray_processWx(AmbiArray *a, float *wx, unsigned length)
{
    if (length > a->length) a->wx = realloc(a->wx, length * sizeof(float));
    memcpy(a->wx, wx, length * sizeof(float));
    a->length = length;
    memset(wx, 0, length * sizeof(float));
}
void TBAmbiArray_updateFieldOrientation(AmbiArray *a) { a->theta = atan2f(listenerForward.x, listenerForward.z); }
void TBAmbiArray_processYz(AmbiArray *a, const float *yz, float *out, unsigned length)
{
    float cosTheta = cosf(a->theta), sinTheta = sinf(a->theta);
    for (unsigned i = 0; i + 1 < length; i += 2) {
        float w = i + 1 < a->length ? a->wx[i] : 0, x = i + 1 < a->length ? a->wx[i + 1] : 0;
        float s = yz[i] * cosTheta + x * sinTheta;
        out[i] = 0.5f * (w + s);
        out[i + 1] = 0.5f * (w - s);
    }
}
