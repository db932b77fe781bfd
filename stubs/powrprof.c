/*
 * Stand-in for powrprof.dll, the Windows power scheme functions, for running the project
 * outside Windows. It is not the real library: it keeps the schemes, their friendly names and
 * the AC/DC value indexes of their settings in a plain text file, which the environment
 * variable SPM_POWER_STORE names (default: powerschemes.store beside this library). When that
 * file does not exist it is seeded from powerschemes.txt beside this library. Each call reads
 * the file anew and each write saves it, so every process sees the same schemes.
 *
 * File lines:  scheme <scheme guid> <friendly name>
 *              value <scheme guid> <subgroup guid> <setting guid> <ac index> <dc index>
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "stubs.h"

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ACCESS_SCHEME 16

#define MAX_SCHEMES 64
#define MAX_VALUES 1024

typedef struct { GUID guid; char name[256]; } scheme_t;
typedef struct { GUID scheme, subgroup, setting; uint32_t ac, dc; } value_t;

static scheme_t schemes[MAX_SCHEMES];
static value_t values[MAX_VALUES];
static int scheme_count, value_count;

/* Reads the store, seeding it first when it does not exist. */
static int load(void)
{
    char path[4096], line[1024];
    FILE *file;
    scheme_count = value_count = 0;
    stub_store_path(path, sizeof path, "SPM_POWER_STORE", "powerschemes.store");
    if (!stub_seed(path, "powerschemes.txt"))
        return 0;
    if (!(file = fopen(path, "r")))
        return 0;
    while (fgets(line, sizeof line, file)) {
        char a[64], b[64], c[64];
        int used = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (sscanf(line, "scheme %63s %n", a, &used) == 1 && used && scheme_count < MAX_SCHEMES &&
            parse_guid(a, &schemes[scheme_count].guid)) {
            snprintf(schemes[scheme_count].name, sizeof schemes[0].name, "%s", line + used);
            scheme_count++;
        } else if (value_count < MAX_VALUES) {
            value_t *v = &values[value_count];
            if (sscanf(line, "value %63s %63s %63s %u %u", a, b, c, &v->ac, &v->dc) == 5 &&
                parse_guid(a, &v->scheme) && parse_guid(b, &v->subgroup) && parse_guid(c, &v->setting))
                value_count++;
        }
    }
    fclose(file);
    return 1;
}

static int save(void)
{
    char path[4096], a[40], b[40], c[40];
    FILE *file;
    int i;
    stub_store_path(path, sizeof path, "SPM_POWER_STORE", "powerschemes.store");
    if (!(file = fopen(path, "w")))
        return 0;
    for (i = 0; i < scheme_count; i++) {
        format_guid(&schemes[i].guid, a);
        fprintf(file, "scheme %s %s\n", a, schemes[i].name);
    }
    for (i = 0; i < value_count; i++) {
        format_guid(&values[i].scheme, a);
        format_guid(&values[i].subgroup, b);
        format_guid(&values[i].setting, c);
        fprintf(file, "value %s %s %s %u %u\n", a, b, c, values[i].ac, values[i].dc);
    }
    return fclose(file) == 0;
}

static scheme_t *find_scheme(const GUID *guid)
{
    int i;
    for (i = 0; guid && i < scheme_count; i++)
        if (!memcmp(&schemes[i].guid, guid, sizeof(GUID)))
            return &schemes[i];
    return NULL;
}

static value_t *find_value(const GUID *scheme, const GUID *subgroup, const GUID *setting)
{
    int i;
    for (i = 0; i < value_count; i++)
        if (!memcmp(&values[i].scheme, scheme, sizeof(GUID)) && !memcmp(&values[i].subgroup, subgroup, sizeof(GUID)) &&
            !memcmp(&values[i].setting, setting, sizeof(GUID)))
            return &values[i];
    return NULL;
}

uint32_t PowerEnumerate(void *root, const GUID *scheme, const GUID *subgroup, uint32_t access, uint32_t index,
                        uint8_t *buffer, uint32_t *size)
{
    (void)root; (void)scheme; (void)subgroup;
    if (access != ACCESS_SCHEME || !size)
        return ERROR_INVALID_PARAMETER;
    if (!load() || index >= (uint32_t)scheme_count)
        return ERROR_NO_MORE_ITEMS;
    if (!buffer || *size < sizeof(GUID)) {
        *size = sizeof(GUID);
        return buffer ? ERROR_MORE_DATA : ERROR_SUCCESS;
    }
    memcpy(buffer, &schemes[index].guid, sizeof(GUID));
    *size = sizeof(GUID);
    return ERROR_SUCCESS;
}

/* Only schemes have names here; the name is handed out as UTF-16 with its terminating NUL. */
uint32_t PowerReadFriendlyName(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting,
                               uint8_t *buffer, uint32_t *size)
{
    scheme_t *found;
    uint16_t name[256];
    uint32_t bytes;
    (void)root;
    if (!size)
        return ERROR_INVALID_PARAMETER;
    if (!load() || subgroup || setting || !(found = find_scheme(scheme)))
        return ERROR_FILE_NOT_FOUND;
    bytes = (utf8_to_utf16(found->name, name, 256) + 1) * 2;
    if (!buffer || *size < bytes) {
        *size = bytes;
        return buffer ? ERROR_MORE_DATA : ERROR_SUCCESS;
    }
    memcpy(buffer, name, bytes);
    *size = bytes;
    return ERROR_SUCCESS;
}

static uint32_t read_index(const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t *index, int dc)
{
    value_t *found;
    if (!scheme || !subgroup || !setting || !index)
        return ERROR_INVALID_PARAMETER;
    if (!load() || !(found = find_value(scheme, subgroup, setting)))
        return ERROR_FILE_NOT_FOUND;
    *index = dc ? found->dc : found->ac;
    return ERROR_SUCCESS;
}

/* Writing a setting the scheme does not hold yet adds it; an unknown scheme fails. */
static uint32_t write_index(const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t index, int dc)
{
    value_t *found;
    if (!scheme || !subgroup || !setting)
        return ERROR_INVALID_PARAMETER;
    if (!load() || !find_scheme(scheme))
        return ERROR_FILE_NOT_FOUND;
    if (!(found = find_value(scheme, subgroup, setting))) {
        if (value_count >= MAX_VALUES)
            return ERROR_INVALID_PARAMETER;
        found = &values[value_count++];
        found->scheme = *scheme;
        found->subgroup = *subgroup;
        found->setting = *setting;
        found->ac = found->dc = 0;
    }
    if (dc)
        found->dc = index;
    else
        found->ac = index;
    return save() ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
}

uint32_t PowerReadACValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t *index)
{
    (void)root;
    return read_index(scheme, subgroup, setting, index, 0);
}

uint32_t PowerReadDCValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t *index)
{
    (void)root;
    return read_index(scheme, subgroup, setting, index, 1);
}

uint32_t PowerWriteACValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t index)
{
    (void)root;
    return write_index(scheme, subgroup, setting, index, 0);
}

uint32_t PowerWriteDCValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting, uint32_t index)
{
    (void)root;
    return write_index(scheme, subgroup, setting, index, 1);
}
