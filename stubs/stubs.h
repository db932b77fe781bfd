/*
 * Shared helpers of the stand-in library libspmstubs.so, which answers the Windows DLL calls
 * of the project outside Windows (see README.md, Stand-ins).
 */
#ifndef SPM_STUBS_H
#define SPM_STUBS_H
#include <stddef.h>
#include <stdint.h>

/* Laid out as the Windows GUID and as System.Guid. */
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

int parse_guid(const char *text, GUID *guid);
void format_guid(const GUID *guid, char *text);
int utf8_to_utf16(const char *text, uint16_t *out, int size);
/* The path of a file beside this library. */
void stub_file_path(char *path, size_t size, const char *name);
/* The file the environment variable env names, else the file name beside this library. */
void stub_store_path(char *path, size_t size, const char *env, const char *name);
/* Copies the seed file beside this library to path when path does not exist. */
int stub_seed(const char *path, const char *seed);
#endif
