/*
 * mpr.c - stand-in for the Windows library mpr.dll (multiple provider router: network
 * connections), built as libmpr.so and reached from C# through the <dllmap> of App.config.
 *
 * There is no network redirector here: a network connection is a local folder that
 * stands for the share.
 *
 * WNetAddConnection2W(NETRESOURCEW *nr, password /UTF-16/, username /UTF-16/, flags)
 *     NETRESOURCEW = { int dwScope, dwType, dwDisplayType, dwUsage;
 *                      uint16_t *lpLocalName, *lpRemoteName, *lpComment, *lpProvider; }
 *     (64-bit: ints at 0,4,8,12, pointers at 16,24,32,40; 48 bytes.)
 *     Creates the directory named exactly by lpRemoteName, converted to UTF-8 and used as
 *     the path as it is (relative to the working directory unless absolute; intermediate
 *     directories are created, splitting on '/'; a backslash is an ordinary character),
 *     and writes in it a file ".connection":
 *         remote <remote name>
 *         user <user name, empty when NULL>
 *         created <directory>       one line per directory this call created, in order
 *     The password is never written anywhere. flags, lpLocalName, lpComment and
 *     lpProvider are ignored. Returns 0 (NO_ERROR); 0 also when the same connection
 *     already exists with the same user; ERROR_SESSION_CREDENTIAL_CONFLICT (1219) when it
 *     exists with another user; ERROR_INVALID_PARAMETER (87) for a NULL nr;
 *     ERROR_BAD_NET_NAME (67) for a NULL/empty/too long name or a path that cannot be a
 *     folder; ERROR_ACCESS_DENIED (5) when the folder or file may not be created. On
 *     failure the directories already created are removed again.
 *
 * WNetCancelConnection2(name /UTF-8/, flags, fForce)
 *     Removes <name>/.connection and then, deepest first, the directories listed in its
 *     "created" lines when they are empty (a relative name must be given from the same
 *     working directory as at creation). Returns 0, or ERROR_NOT_CONNECTED (2250) when
 *     there is no such connection (ERROR_ACCESS_DENIED (5) if .connection may not be
 *     removed). flags and fForce are ignored (no open files to force).
 */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int BOOL;
typedef struct {
    int dwScope, dwType, dwDisplayType, dwUsage;
    uint16_t *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEW;

#define ERROR_ACCESS_DENIED 5
#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87
#define ERROR_SESSION_CREDENTIAL_CONFLICT 1219
#define ERROR_NOT_CONNECTED 2250
#define CONNECTION_FILE "/.connection"

/* UTF-16 -> malloc'd UTF-8 (lone surrogates become U+FFFD); NULL in -> "". */
static char *to_utf8(const uint16_t *s)
{
    size_t len = 0, n = 0;
    char *out;
    while (s && s[len])
        len++;
    out = malloc(len * 3 + 1);
    if (!out)
        return NULL;
    for (size_t i = 0; i < len; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c <= 0xDFFF)
            c = 0xFFFD;
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = '\0';
    return out;
}

static int win_error(int err)
{
    return (err == EACCES || err == EPERM || err == EROFS) ? ERROR_ACCESS_DENIED
                                                          : ERROR_BAD_NET_NAME;
}

/* Reads a whole small file into a malloc'd NUL-terminated string, NULL if it cannot. */
static char *read_file(const char *path)
{
    FILE *f = fopen(path, "r");
    char *buf = NULL;
    size_t n = 0, cap = 0, got;
    if (!f)
        return NULL;
    do {
        char *bigger = realloc(buf, cap += 4096);
        if (!bigger) { free(buf); fclose(f); return NULL; }
        buf = bigger;
        n += got = fread(buf + n, 1, cap - n - 1, f);
    } while (got > 0);
    buf[n] = '\0';
    fclose(f);
    return buf;
}

static int add_connection(char *path, const char *user)
{
    char file[PATH_MAX];
    size_t len = strlen(path), ends[PATH_MAX / 2 + 1];
    int created = 0, rc = 0;
    char *old;
    FILE *f;

    if (len == 0 || len + sizeof CONNECTION_FILE > PATH_MAX)
        return ERROR_BAD_NET_NAME;
    snprintf(file, sizeof file, "%s%s", path, CONNECTION_FILE);

    if ((old = read_file(file)) != NULL) {          /* already connected */
        char *line = strstr(old, "\nuser ");
        size_t ulen = strlen(user);
        rc = (line && strncmp(line + 6, user, ulen) == 0 && line[6 + ulen] == '\n')
                 ? 0 : ERROR_SESSION_CREDENTIAL_CONFLICT;
        free(old);
        return rc;
    }

    for (size_t i = 1; i <= len; i++) {             /* every prefix ending a component */
        if (i < len && path[i] != '/')
            continue;
        if (path[i - 1] == '/')                     /* empty component ("//") */
            continue;
        char keep = path[i];
        path[i] = '\0';
        if (mkdir(path, 0777) == 0)
            ends[created++] = i;
        else if (errno != EEXIST)
            rc = win_error(errno);
        path[i] = keep;
        if (rc)
            break;
    }

    if (!rc) {
        f = fopen(file, "wx");
        if (!f) {
            rc = win_error(errno);
        } else {
            fprintf(f, "remote %s\nuser %s\n", path, user);
            for (int k = 0; k < created; k++)
                fprintf(f, "created %.*s\n", (int)ends[k], path);
            if (fclose(f) != 0) {
                rc = win_error(errno);
                unlink(file);
            }
        }
    }
    if (rc)                                         /* undo what this call created */
        while (created > 0) {
            path[ends[--created]] = '\0';
            rmdir(path);
        }
    return rc;
}

int WNetAddConnection2W(const NETRESOURCEW *nr, const uint16_t *lpPassword,
                        const uint16_t *lpUserName, int dwFlags)
{
    char *remote, *user;
    int rc;
    (void)lpPassword; (void)dwFlags;
    if (!nr)
        return ERROR_INVALID_PARAMETER;
    remote = to_utf8(nr->lpRemoteName);
    user = to_utf8(lpUserName);
    rc = (remote && user) ? add_connection(remote, user) : ERROR_BAD_NET_NAME;
    free(remote);
    free(user);
    return rc;
}

int WNetCancelConnection2(const char *lpName, int dwFlags, BOOL fForce)
{
    char file[PATH_MAX], *text, *line, *dirs[PATH_MAX / 2 + 1];
    int n = 0;
    (void)dwFlags; (void)fForce;
    if (!lpName || !*lpName ||
        snprintf(file, sizeof file, "%s%s", lpName, CONNECTION_FILE) >= (int)sizeof file)
        return ERROR_NOT_CONNECTED;
    if ((text = read_file(file)) == NULL)
        return ERROR_NOT_CONNECTED;
    if (unlink(file) != 0) {
        int err = errno;
        free(text);
        return err == ENOENT ? ERROR_NOT_CONNECTED : win_error(err);
    }
    for (line = strtok(text, "\n"); line; line = strtok(NULL, "\n"))
        if (strncmp(line, "created ", 8) == 0 && n < (int)(sizeof dirs / sizeof *dirs))
            dirs[n++] = line + 8;
    while (n > 0)
        rmdir(dirs[--n]);                           /* fails, harmlessly, if not empty */
    free(text);
    return 0;
}
