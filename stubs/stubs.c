/*
 * Shared helpers of the stand-in library libspmstubs.so (see stubs.h).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "stubs.h"

int parse_guid(const char *text, GUID *guid)
{
    unsigned int d[11];
    int i;
    if (sscanf(text, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d[0], &d[1], &d[2], &d[3], &d[4], &d[5], &d[6],
               &d[7], &d[8], &d[9], &d[10]) != 11 || strlen(text) != 36)
        return 0;
    guid->Data1 = d[0];
    guid->Data2 = (uint16_t)d[1];
    guid->Data3 = (uint16_t)d[2];
    for (i = 0; i < 8; i++)
        guid->Data4[i] = (uint8_t)d[3 + i];
    return 1;
}

void format_guid(const GUID *guid, char *text)
{
    const uint8_t *b = guid->Data4;
    sprintf(text, "%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x", guid->Data1, guid->Data2, guid->Data3, b[0], b[1],
            b[2], b[3], b[4], b[5], b[6], b[7]);
}

/* Characters past the Basic Multilingual Plane are not needed by the project's names. */
int utf8_to_utf16(const char *text, uint16_t *out, int size)
{
    const unsigned char *s = (const unsigned char *)text;
    int n = 0;
    while (*s && n < size - 1) {
        if (*s < 0x80)
            out[n++] = *s++;
        else if ((*s & 0xE0) == 0xC0 && s[1])
            out[n++] = (uint16_t)(((s[0] & 0x1F) << 6) | (s[1] & 0x3F)), s += 2;
        else if ((*s & 0xF0) == 0xE0 && s[1] && s[2])
            out[n++] = (uint16_t)(((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F)), s += 3;
        else
            s++;
    }
    out[n] = 0;
    return n;
}

void stub_file_path(char *path, size_t size, const char *name)
{
    Dl_info info;
    const char *slash;
    if (dladdr((void *)stub_file_path, &info) && info.dli_fname && (slash = strrchr(info.dli_fname, '/')))
        snprintf(path, size, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, name);
    else
        snprintf(path, size, "%s", name);
}

void stub_store_path(char *path, size_t size, const char *env, const char *name)
{
    const char *value = getenv(env);
    if (value && *value)
        snprintf(path, size, "%s", value);
    else
        stub_file_path(path, size, name);
}

int stub_seed(const char *path, const char *seed)
{
    char seed_path[4096], buffer[4096];
    FILE *from, *to;
    size_t n;
    if (access(path, F_OK) == 0)
        return 1;
    stub_file_path(seed_path, sizeof seed_path, seed);
    if (!(from = fopen(seed_path, "r")))
        return 0;
    if (!(to = fopen(path, "w"))) {
        fclose(from);
        return 0;
    }
    while ((n = fread(buffer, 1, sizeof buffer, from)) > 0)
        fwrite(buffer, 1, n, to);
    fclose(from);
    return fclose(to) == 0;
}
