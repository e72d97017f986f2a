/*
 * shell32.c - stand-in for the Windows library shell32.dll (the Windows shell), built as
 * libshell32.so and reached from C# through the <dllmap> of App.config.
 *
 * What the function does here, on Linux:
 *
 * CommandLineToArgvW(cmdLine /UTF-16/, int *pNumArgs)   Splits a command line with the
 *     Windows rules and returns ONE malloc'd block that holds the array of uint16_t*
 *     pointers (argc of them, then a NULL one) followed by the NUL-terminated UTF-16
 *     strings, so that LocalFree of libkernel32.so (free) releases all of it.
 *     Rules (space and tab are whitespace):
 *     - first argument (the program): up to the first whitespace outside quotes; quotes
 *       toggle quoting and are removed; backslashes are plain characters;
 *     - later arguments are separated by whitespace outside quotes;
 *       2n backslashes + '"'   -> n backslashes, and the '"' toggles quoting;
 *       2n+1 backslashes + '"' -> n backslashes and a literal '"';
 *       backslashes not followed by '"' are literal;
 *       '""' inside a quoted argument -> a literal '"', still quoted.
 *     An empty (or NULL) command line gives 0 arguments and a valid block holding only the
 *     NULL pointer: Windows would return the path of the running program instead.
 *     NULL (no block) only when pNumArgs is NULL or malloc fails.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>

#define IS_WS(c) ((c) == ' ' || (c) == '\t')

/* Parses s into d (when d is not NULL), strings back to back with their NULs.
 * Returns the number of uint16_t units written and sets *argc. */
static size_t parse(const uint16_t *s, uint16_t *d, int *argc)
{
    size_t n = 0;
    int inq = 0;
#define PUT(c) do { if (d) d[n] = (uint16_t)(c); n++; } while (0)
    *argc = 0;
    if (!s || !*s)
        return 0;

    for (; *s && (inq || !IS_WS(*s)); s++)   /* the program name */
        if (*s == '"')
            inq = !inq;
        else
            PUT(*s);
    PUT(0);
    (*argc)++;

    for (;;) {
        while (IS_WS(*s))
            s++;
        if (!*s)
            break;
        inq = 0;
        while (*s && (inq || !IS_WS(*s))) {
            if (*s == '\\') {
                size_t b = 0;
                while (*s == '\\') { s++; b++; }
                if (*s == '"') {
                    for (size_t k = 0; k < b / 2; k++)
                        PUT('\\');
                    if (b & 1) { PUT('"'); s++; }   /* else the '"' is handled below */
                } else {
                    for (size_t k = 0; k < b; k++)
                        PUT('\\');
                }
            } else if (*s == '"') {
                s++;
                if (inq && *s == '"') { PUT('"'); s++; }
                else inq = !inq;
            } else {
                PUT(*s);
                s++;
            }
        }
        PUT(0);
        (*argc)++;
    }
    return n;
#undef PUT
}

uint16_t **CommandLineToArgvW(const uint16_t *lpCmdLine, int *pNumArgs)
{
    int argc;
    size_t units;
    uint16_t **argv, *p;

    if (!pNumArgs)
        return NULL;
    units = parse(lpCmdLine, NULL, &argc);
    argv = malloc((argc + 1) * sizeof(uint16_t *) + units * sizeof(uint16_t));
    if (!argv)
        return NULL;
    p = (uint16_t *)(argv + argc + 1);
    parse(lpCmdLine, p, &argc);
    for (int i = 0; i < argc; i++) {
        argv[i] = p;
        while (*p++)
            ;
    }
    argv[argc] = NULL;
    *pNumArgs = argc;
    return argv;
}
