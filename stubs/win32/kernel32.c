/*
 * Stand-in for the Windows kernel32.dll calls the three parts make (stubs/win32).
 * Built by gcc into libkernel32.so; Mono reaches it through the <dllmap> entries in
 * each assembly's .config file. Global atoms live in one file that every process on
 * this machine shares, locked while it is read or changed.
 */
#include <dlfcn.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

/* LoadLibrary and FreeLibrary: a DLL is found only if a library of that name loads. */
void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *handle)
{
    return handle != NULL && dlclose(handle) == 0;
}

/* Global atom table: lines of "atom count name" in ATOM_FILE; names match case-insensitively. */
#define ATOM_FILE_DEFAULT "/tmp/win32-global-atoms"
#define MAX_ATOMS 1024
#define MAX_NAME 256
#define FIRST_ATOM 0xC000

typedef struct { unsigned atom; unsigned count; char name[MAX_NAME]; } Atom;

static const char *atom_file(void)
{
    const char *path = getenv("WIN32_ATOM_FILE");
    return path != NULL && *path ? path : ATOM_FILE_DEFAULT;
}

static int open_table(Atom *table, int *n)
{
    int fd = open(atom_file(), O_RDWR | O_CREAT, 0666);
    FILE *f;
    char line[MAX_NAME + 32];
    if (fd < 0)
        return -1;
    flock(fd, LOCK_EX);
    *n = 0;
    f = fdopen(dup(fd), "r");
    while (f != NULL && *n < MAX_ATOMS && fgets(line, sizeof line, f) != NULL) {
        Atom *a = &table[*n];
        int used = 0;
        if (sscanf(line, "%u %u %n", &a->atom, &a->count, &used) >= 2 && used > 0) {
            strncpy(a->name, line + used, MAX_NAME - 1);
            a->name[MAX_NAME - 1] = 0;
            a->name[strcspn(a->name, "\n")] = 0;
            (*n)++;
        }
    }
    if (f != NULL)
        fclose(f);
    return fd;
}

static void close_table(int fd, const Atom *table, int n, int changed)
{
    if (changed) {
        FILE *f;
        int i;
        ftruncate(fd, 0);
        lseek(fd, 0, SEEK_SET);
        f = fdopen(dup(fd), "w");
        for (i = 0; f != NULL && i < n; i++)
            fprintf(f, "%u %u %s\n", table[i].atom, table[i].count, table[i].name);
        if (f != NULL)
            fclose(f);
    }
    flock(fd, LOCK_UN);
    close(fd);
}

/* UTF-16 (what CharSet.Unicode hands over) to UTF-8. */
static void to_utf8(const uint16_t *w, char *out, size_t size)
{
    size_t o = 0;
    for (; w != NULL && *w && o + 4 < size; w++) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[1] - 0xDC00);
            w++;
        }
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

static int find(const Atom *table, int n, const char *name)
{
    int i;
    for (i = 0; i < n; i++)
        if (strcasecmp(table[i].name, name) == 0)
            return i;
    return -1;
}

unsigned short GlobalFindAtomW(const uint16_t *wname)
{
    Atom table[MAX_ATOMS];
    char name[MAX_NAME];
    int n, i, fd = open_table(table, &n);
    unsigned short atom = 0;
    if (fd < 0)
        return 0;
    to_utf8(wname, name, sizeof name);
    i = find(table, n, name);
    if (i >= 0)
        atom = (unsigned short)table[i].atom;
    close_table(fd, table, n, 0);
    return atom;
}

unsigned short GlobalAddAtomW(const uint16_t *wname)
{
    Atom table[MAX_ATOMS];
    char name[MAX_NAME];
    int n, i, fd = open_table(table, &n);
    unsigned atom = FIRST_ATOM;
    if (fd < 0)
        return 0;
    to_utf8(wname, name, sizeof name);
    i = find(table, n, name);
    if (i >= 0) {
        table[i].count++;
    } else if (n < MAX_ATOMS && *name) {
        for (i = 0; i < n; i++)
            if (table[i].atom >= atom)
                atom = table[i].atom + 1;
        table[n].atom = atom;
        table[n].count = 1;
        strcpy(table[n].name, name);
        i = n++;
    } else {
        close_table(fd, table, n, 0);
        return 0;
    }
    atom = table[i].atom;
    close_table(fd, table, n, 1);
    return (unsigned short)atom;
}

/* Returns 0 on success, the atom itself when there was nothing to delete, as Windows does. */
unsigned short GlobalDeleteAtom(unsigned short atom)
{
    Atom table[MAX_ATOMS];
    int n, i, fd = open_table(table, &n);
    if (fd < 0)
        return atom;
    for (i = 0; i < n; i++) {
        if (table[i].atom == atom) {
            if (--table[i].count == 0) {
                memmove(&table[i], &table[i + 1], (n - i - 1) * sizeof(Atom));
                n--;
            }
            close_table(fd, table, n, 1);
            return 0;
        }
    }
    close_table(fd, table, n, 0);
    return atom;
}

/* SYSTEMTIME: eight 16-bit fields, DayOfWeek before Day. */
typedef struct {
    int16_t year, month, day_of_week, day, hour, minute, second, milliseconds;
} SYSTEMTIME;

static void fill(SYSTEMTIME *st, int local)
{
    struct timeval tv;
    struct tm tm;
    gettimeofday(&tv, NULL);
    if (local)
        localtime_r(&tv.tv_sec, &tm);
    else
        gmtime_r(&tv.tv_sec, &tm);
    st->year = tm.tm_year + 1900;
    st->month = tm.tm_mon + 1;
    st->day_of_week = tm.tm_wday;
    st->day = tm.tm_mday;
    st->hour = tm.tm_hour;
    st->minute = tm.tm_min;
    st->second = tm.tm_sec;
    st->milliseconds = tv.tv_usec / 1000;
}

void GetLocalTime(SYSTEMTIME *st) { fill(st, 1); }
void GetSystemTime(SYSTEMTIME *st) { fill(st, 0); }
