/*
 * Stand-in for the device installation functions of setupapi.dll and cfgmgr32.dll that the
 * service calls, for running it outside Windows. It is not the real library: the devices are a
 * table (setup class, instance id, enabled, enabled in the current hardware profile) in a plain
 * text file that the environment variable SPM_DEVICE_STORE names (default: devices.store beside
 * this library), seeded from devices.txt beside this library. The table is read at first use and
 * again when the device tree is re-enumerated (CM_Reenumerate_DevNode); DIF_PROPERTYCHANGE with
 * DICS_ENABLE or DICS_DISABLE changes a device, globally (DICS_FLAG_GLOBAL) or in the current
 * profile (DICS_FLAG_CONFIGSPECIFIC), and saves the table.
 *
 * File lines: <class guid> <instance id> <enabled 1/0> <enabled in the current profile 1/0>
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "stubs.h"

#define DIGCF_ALLCLASSES 0x4
#define DIF_PROPERTYCHANGE 0x12
#define DICS_ENABLE 1
#define DICS_DISABLE 2
#define DICS_FLAG_GLOBAL 1
#define DICS_FLAG_CONFIGSPECIFIC 2
#define CR_SUCCESS 0
#define CR_INVALID_POINTER 3
#define CR_NO_SUCH_DEVNODE 13
#define ROOT_DEVINST 1
#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define MAX_DEVICES 256

typedef struct { GUID cls; char id[200]; int enabled, profile_enabled; } device_t;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;
typedef struct { uint32_t cbSize, InstallFunction; } SP_CLASSINSTALL_HEADER;
typedef struct { SP_CLASSINSTALL_HEADER ClassInstallHeader; uint32_t StateChange, Scope, HwProfile; } SP_PROPCHANGE_PARAMS;

/* A device information set: indexes into the table, and the install params set for each. */
typedef struct {
    int count, members[MAX_DEVICES];
    SP_PROPCHANGE_PARAMS params[MAX_DEVICES];
    int has_params[MAX_DEVICES];
} devinfo_set_t;

static device_t devices[MAX_DEVICES];
static int device_count = -1;

static int load(void)
{
    char path[4096], line[512], cls[64];
    FILE *file;
    device_count = 0;
    stub_store_path(path, sizeof path, "SPM_DEVICE_STORE", "devices.store");
    if (!stub_seed(path, "devices.txt") || !(file = fopen(path, "r")))
        return 0;
    while (fgets(line, sizeof line, file) && device_count < MAX_DEVICES) {
        device_t *d = &devices[device_count];
        if (line[0] != '#' && sscanf(line, "%63s %199s %d %d", cls, d->id, &d->enabled, &d->profile_enabled) == 4 &&
            parse_guid(cls, &d->cls))
            device_count++;
    }
    fclose(file);
    return 1;
}

static int save(void)
{
    char path[4096], cls[40];
    FILE *file;
    int i;
    stub_store_path(path, sizeof path, "SPM_DEVICE_STORE", "devices.store");
    if (!(file = fopen(path, "w")))
        return 0;
    for (i = 0; i < device_count; i++) {
        format_guid(&devices[i].cls, cls);
        fprintf(file, "%s %s %d %d\n", cls, devices[i].id, devices[i].enabled, devices[i].profile_enabled);
    }
    return fclose(file) == 0;
}

static void fill(SP_DEVINFO_DATA *data, int index)
{
    data->ClassGuid = devices[index].cls;
    data->DevInst = (uint32_t)index + ROOT_DEVINST + 1;
    data->Reserved = 0;
}

/* The member of the set that data stands for, or -1. */
static int member(devinfo_set_t *set, const SP_DEVINFO_DATA *data)
{
    int i;
    if (!set || set == INVALID_HANDLE_VALUE || !data || data->cbSize != sizeof(SP_DEVINFO_DATA))
        return -1;
    for (i = 0; i < set->count; i++)
        if ((uint32_t)set->members[i] + ROOT_DEVINST + 1 == data->DevInst)
            return i;
    return -1;
}

void *SetupDiCreateDeviceInfoList(const GUID *cls, intptr_t parent)
{
    devinfo_set_t *set = calloc(1, sizeof *set);
    (void)cls; (void)parent;
    if (device_count < 0)
        load();
    return set ? set : INVALID_HANDLE_VALUE;
}

void *SetupDiGetClassDevs(const GUID *cls, const char *enumerator, intptr_t parent, uint32_t flags)
{
    devinfo_set_t *set;
    int i;
    (void)enumerator;
    if (!cls && !(flags & DIGCF_ALLCLASSES))
        return INVALID_HANDLE_VALUE;
    if ((set = SetupDiCreateDeviceInfoList(NULL, parent)) == INVALID_HANDLE_VALUE)
        return set;
    /* Every device of the table is present. */
    for (i = 0; i < device_count; i++)
        if ((flags & DIGCF_ALLCLASSES) || !memcmp(&devices[i].cls, cls, sizeof(GUID)))
            set->members[set->count++] = i;
    return set;
}

int32_t SetupDiEnumDeviceInfo(devinfo_set_t *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    if (!set || set == INVALID_HANDLE_VALUE || !data || data->cbSize != sizeof(SP_DEVINFO_DATA) ||
        index >= (uint32_t)set->count)
        return 0;
    fill(data, set->members[index]);
    return 1;
}

/* Instance ids compare without regard to case, as Windows compares them. */
int32_t SetupDiOpenDeviceInfo(devinfo_set_t *set, const char *id, intptr_t parent, uint32_t flags, SP_DEVINFO_DATA *data)
{
    int i;
    (void)parent; (void)flags;
    if (!set || set == INVALID_HANDLE_VALUE || !id || !data || data->cbSize != sizeof(SP_DEVINFO_DATA))
        return 0;
    for (i = 0; i < device_count; i++)
        if (!strcasecmp(devices[i].id, id)) {
            if (set->count < MAX_DEVICES)
                set->members[set->count++] = i;
            fill(data, i);
            return 1;
        }
    return 0;
}

int32_t SetupDiSetClassInstallParams(devinfo_set_t *set, SP_DEVINFO_DATA *data, const SP_PROPCHANGE_PARAMS *params,
                                     uint32_t size)
{
    int i = member(set, data);
    if (i < 0 || !params || size < sizeof(SP_PROPCHANGE_PARAMS) ||
        params->ClassInstallHeader.cbSize != sizeof(SP_CLASSINSTALL_HEADER) ||
        params->ClassInstallHeader.InstallFunction != DIF_PROPERTYCHANGE)
        return 0;
    set->params[i] = *params;
    set->has_params[i] = 1;
    return 1;
}

int32_t SetupDiCallClassInstaller(uint32_t function, devinfo_set_t *set, SP_DEVINFO_DATA *data)
{
    int i = member(set, data), enable;
    device_t *d;
    SP_PROPCHANGE_PARAMS *params;
    if (i < 0 || function != DIF_PROPERTYCHANGE || !set->has_params[i])
        return 0;
    params = &set->params[i];
    if (params->StateChange != DICS_ENABLE && params->StateChange != DICS_DISABLE)
        return 0;
    enable = params->StateChange == DICS_ENABLE;
    d = &devices[set->members[i]];
    if (params->Scope == DICS_FLAG_GLOBAL)
        d->enabled = enable;
    else if (params->Scope == DICS_FLAG_CONFIGSPECIFIC && params->HwProfile == 0)
        d->profile_enabled = enable;
    else
        return 0;
    return save();
}

int32_t SetupDiDestroyDeviceInfoList(devinfo_set_t *set)
{
    if (!set || set == INVALID_HANDLE_VALUE)
        return 0;
    free(set);
    return 1;
}

/* A NULL or empty id is the root of the device tree. */
uint32_t CM_Locate_DevNode(uint32_t *devinst, const char *id, uint32_t flags)
{
    int i;
    (void)flags;
    if (!devinst)
        return CR_INVALID_POINTER;
    if (!id || !*id) {
        *devinst = ROOT_DEVINST;
        return CR_SUCCESS;
    }
    if (device_count < 0)
        load();
    for (i = 0; i < device_count; i++)
        if (!strcasecmp(devices[i].id, id)) {
            *devinst = (uint32_t)i + ROOT_DEVINST + 1;
            return CR_SUCCESS;
        }
    return CR_NO_SUCH_DEVNODE;
}

/* Re-enumeration reads the table anew, so devices added to it appear. */
uint32_t CM_Reenumerate_DevNode(uint32_t devinst, uint32_t flags)
{
    (void)flags;
    if (devinst < ROOT_DEVINST || (device_count >= 0 && devinst > (uint32_t)device_count + ROOT_DEVINST))
        return CR_NO_SUCH_DEVNODE;
    return load() ? CR_SUCCESS : CR_NO_SUCH_DEVNODE;
}
