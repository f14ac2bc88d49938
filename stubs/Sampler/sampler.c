/* Stands in for the native sampler plugin AudioPlugin_Juce4Unity_Sampler: keeps the loaded
 * instruments, the active one and the sounding notes of each channel (there is no audio device),
 * and lets a caller read them back through the samplerQuery* functions. */
#include <pthread.h>
#include <string.h>

#define MAX_INSTRUMENTS 64
#define MAX_PATH_LEN 4096
#define CHANNELS 17

typedef void (*MidiInputCallback)(int id, unsigned char command, unsigned char control, unsigned char value);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char loaded[MAX_INSTRUMENTS][MAX_PATH_LEN];
static int loaded_count;
static char active[MAX_PATH_LEN];
static float notes[CHANNELS][128];
static MidiInputCallback midi_callback;

static void copy_path(char *to, const char *from, int len)
{
    if (len < 0) len = 0;
    if (len >= MAX_PATH_LEN) len = MAX_PATH_LEN - 1;
    memcpy(to, from, (size_t)len);
    to[len] = '\0';
}

static int find_loaded(const char *path)
{
    for (int i = 0; i < loaded_count; i++)
        if (strcmp(loaded[i], path) == 0) return i;
    return -1;
}

static int valid(int channel, int midi) { return channel >= 0 && channel < CHANNELS && midi >= 0 && midi < 128; }

void midiDeviceManagerRegisterCallback(MidiInputCallback callback)
{
    pthread_mutex_lock(&lock);
    midi_callback = callback;
    pthread_mutex_unlock(&lock);
}

void samplerReset(void)
{
    pthread_mutex_lock(&lock);
    memset(notes, 0, sizeof notes);
    pthread_mutex_unlock(&lock);
}

void samplerLoadInstrument(const char *path, int len)
{
    char p[MAX_PATH_LEN];
    copy_path(p, path, len);
    pthread_mutex_lock(&lock);
    if (find_loaded(p) < 0 && loaded_count < MAX_INSTRUMENTS) strcpy(loaded[loaded_count++], p);
    pthread_mutex_unlock(&lock);
}

void samplerUnloadInstrument(const char *path, int len)
{
    char p[MAX_PATH_LEN];
    copy_path(p, path, len);
    pthread_mutex_lock(&lock);
    int i = find_loaded(p);
    if (i >= 0) {
        loaded_count--;
        if (i != loaded_count) memcpy(loaded[i], loaded[loaded_count], MAX_PATH_LEN);
    }
    if (strcmp(active, p) == 0) {
        active[0] = '\0';
        memset(notes, 0, sizeof notes);
    }
    pthread_mutex_unlock(&lock);
}

void samplerClearInstruments(void)
{
    pthread_mutex_lock(&lock);
    loaded_count = 0;
    active[0] = '\0';
    memset(notes, 0, sizeof notes);
    pthread_mutex_unlock(&lock);
}

void samplerSetInstrument(const char *path, int len)
{
    char p[MAX_PATH_LEN];
    copy_path(p, path, len);
    pthread_mutex_lock(&lock);
    strcpy(active, p);
    pthread_mutex_unlock(&lock);
}

void samplerNoteOn(int channel, int midi, float velocity)
{
    pthread_mutex_lock(&lock);
    if (valid(channel, midi)) notes[channel][midi] = velocity > 0 ? velocity : 0;
    pthread_mutex_unlock(&lock);
}

void samplerNoteOff(int channel, int midi)
{
    pthread_mutex_lock(&lock);
    if (valid(channel, midi)) notes[channel][midi] = 0;
    pthread_mutex_unlock(&lock);
}

void samplerAllNotesOff(int channel)
{
    pthread_mutex_lock(&lock);
    if (channel >= 0 && channel < CHANNELS) memset(notes[channel], 0, sizeof notes[channel]);
    pthread_mutex_unlock(&lock);
}

/* Queries for a caller (a test) to see the sampler's state. */

int samplerQueryLoadedCount(void)
{
    pthread_mutex_lock(&lock);
    int n = loaded_count;
    pthread_mutex_unlock(&lock);
    return n;
}

/* Copies the active instrument's path (UTF-8, NUL-terminated) into buffer; returns its length. */
int samplerQueryActiveInstrument(char *buffer, int capacity)
{
    pthread_mutex_lock(&lock);
    int n = (int)strlen(active);
    if (capacity > 0) {
        int c = n < capacity - 1 ? n : capacity - 1;
        memcpy(buffer, active, (size_t)c);
        buffer[c] = '\0';
    }
    pthread_mutex_unlock(&lock);
    return n;
}

/* The velocity of a sounding note, 0 when it is not sounding. */
float samplerQueryNote(int channel, int midi)
{
    pthread_mutex_lock(&lock);
    float v = valid(channel, midi) ? notes[channel][midi] : 0;
    pthread_mutex_unlock(&lock);
    return v;
}
