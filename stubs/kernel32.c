/*
 * kernel32.c - stand-in for the Windows library kernel32.dll (base system services),
 * built as libkernel32.so and reached from C# through the <dllmap> of App.config.
 *
 * What each function does here, on Linux:
 *
 * SetThreadExecutionState(flags)   Keeps the execution state and returns the previous one,
 *     with the ES_CONTINUOUS rule of Windows: with ES_CONTINUOUS (0x80000000) the flags
 *     become the stored state; without it they are a one-shot request and the stored state
 *     is unchanged. Either way the stored state as it was before the call is returned. It
 *     starts as ES_CONTINUOUS alone, as on Windows, so success is never 0. Keeping the
 *     machine or the display awake is a facility of the host's power manager, which does
 *     not exist here (no sleep to prevent under Xvfb): the state is only recorded.
 *
 * SetErrorMode(mode)               Stores the process error mode and returns the previous
 *     one. Linux never shows critical-error dialogs, so the mode has no other effect.
 *
 * GetVolumeInformation(root, volName, volSize, &serial, &maxComponent, &fsFlags,
 *                      fsName, fsSize)          (ANSI entry point: UTF-8 strings here)
 *     Real work: statvfs() on root (FALSE if it fails; NULL root means the current
 *     directory). serial = f_fsid truncated to 32 bits, maxComponent = f_namemax,
 *     fsName = the type of the mount whose mount point is the longest prefix of the
 *     resolved root, from /proc/self/mounts. fsFlags: FILE_CASE_SENSITIVE_SEARCH |
 *     FILE_CASE_PRESERVED_NAMES | FILE_UNICODE_ON_DISK (0x7), plus FILE_READ_ONLY_VOLUME
 *     (0x80000) when the mount is read-only. volName is always the empty string: Linux has
 *     no volume label reachable through these calls. Every output pointer may be NULL;
 *     FALSE when a name does not fit in its buffer (sizes in chars, NUL included).
 *
 * LocalFree(p)                     free() the block (CommandLineToArgvW of libshell32.so
 *     returns one malloc'd block) and return NULL.
 */
#define _DEFAULT_SOURCE
#include <limits.h>
#include <mntent.h>
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/statvfs.h>

typedef int BOOL;

#define ES_CONTINUOUS 0x80000000u
static uint32_t execution_state = ES_CONTINUOUS;
static int error_mode;

uint32_t SetThreadExecutionState(uint32_t esFlags)
{
    if (esFlags & ES_CONTINUOUS)
        return __atomic_exchange_n(&execution_state, esFlags, __ATOMIC_SEQ_CST);
    return __atomic_load_n(&execution_state, __ATOMIC_SEQ_CST);
}

int SetErrorMode(int uMode)
{
    return __atomic_exchange_n(&error_mode, uMode, __ATOMIC_SEQ_CST);
}

/* Copies s into buf of size chars; FALSE if it does not fit. A NULL buf is skipped. */
static BOOL put_string(char *buf, int size, const char *s)
{
    if (!buf)
        return 1;
    if (size <= 0 || strlen(s) >= (size_t)size)
        return 0;
    strcpy(buf, s);
    return 1;
}

BOOL GetVolumeInformation(const char *lpRootPathName, char *lpVolumeNameBuffer,
                          int nVolumeNameSize, int *lpVolumeSerialNumber,
                          int *lpMaximumComponentLength, int *lpFileSystemFlags,
                          char *lpFileSystemNameBuffer, int nFileSystemNameSize)
{
    const char *root = lpRootPathName ? lpRootPathName : ".";
    char path[PATH_MAX], fstype[256] = "";
    struct statvfs st;
    size_t best = 0;
    FILE *mounts;
    struct mntent *m;

    if (statvfs(root, &st) != 0 || !realpath(root, path))
        return 0;

    mounts = setmntent("/proc/self/mounts", "r");
    while (mounts && (m = getmntent(mounts)) != NULL) {
        size_t n = strlen(m->mnt_dir);
        int prefix = strncmp(path, m->mnt_dir, n) == 0 &&
                     (n == 1 || path[n] == '/' || path[n] == '\0');
        if (prefix && n >= best) {   /* >=: a later mount over the same point wins */
            best = n;
            strncpy(fstype, m->mnt_type, sizeof fstype - 1);
        }
    }
    if (mounts)
        endmntent(mounts);

    if (!put_string(lpVolumeNameBuffer, nVolumeNameSize, "") ||
        !put_string(lpFileSystemNameBuffer, nFileSystemNameSize, fstype))
        return 0;
    if (lpVolumeSerialNumber)
        *lpVolumeSerialNumber = (int)(uint32_t)st.f_fsid;
    if (lpMaximumComponentLength)
        *lpMaximumComponentLength = (int)st.f_namemax;
    if (lpFileSystemFlags)
        *lpFileSystemFlags = 0x7 | ((st.f_flag & ST_RDONLY) ? 0x80000 : 0);
    return 1;
}

void *LocalFree(void *hMem)
{
    free(hMem);
    return NULL;
}
