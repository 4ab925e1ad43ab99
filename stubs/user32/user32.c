/* Stand-in for the four user32.dll calls of Library.NativeMethods, which Linux does not have.
   Built into libuser32.so, which Mono loads for "user32.dll". This host has no windows:
   FindWindow finds none, PostMessage fails and SwitchToThisWindow does nothing.
   Strings come as UTF-16, as CharSet.Unicode marshals them. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define FIRST_MESSAGE 0xC000
#define MESSAGE_COUNT 0x4000

static uint16_t *names[MESSAGE_COUNT];
static unsigned int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static size_t name_length(const uint16_t *name)
{
    size_t length = 0;
    while (name[length])
        length++;
    return length;
}

static int same_name(const uint16_t *first, const uint16_t *second)
{
    while (*first && *first == *second)
    {
        first++;
        second++;
    }
    return *first == *second;
}

unsigned int RegisterWindowMessage(const uint16_t *name)
{
    unsigned int id = 0;
    size_t size;
    unsigned int i;

    if (name == NULL || name[0] == 0)
        return 0;
    size = (name_length(name) + 1) * sizeof(uint16_t);
    pthread_mutex_lock(&lock);
    for (i = 0; i < count && id == 0; i++)
        if (same_name(names[i], name))
            id = FIRST_MESSAGE + i;
    if (id == 0 && count < MESSAGE_COUNT && (names[count] = malloc(size)) != NULL)
    {
        memcpy(names[count], name, size);
        id = FIRST_MESSAGE + count++;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

void *FindWindow(const uint16_t *class_name, const uint16_t *window_name)
{
    return NULL;
}

int PostMessage(void *window, unsigned int message, intptr_t wparam, intptr_t lparam)
{
    return 0;
}

void SwitchToThisWindow(void *window, int alt_tab)
{
}
