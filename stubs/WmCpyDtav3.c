/*
 * WmCpyDtav3.c - stand-in for WmCpyDtav3.dll, the shell extension's library that packs
 * and unpacks WM_COPYDATA messages, built as libWmCpyDtav3.so and reached from C# through
 * the <dllmap> of App.config. All strings are UTF-16 (CharSet.Unicode).
 *
 * Message layout read by WmCpyDta_GetMessage_sTagData (64-bit):
 *     lParam (a 32-bit int) is the address of a COPYDATASTRUCT, so the sender must place
 *     that structure below 2 GB:
 *         offset 0   uint64  dwData   must equal the message id (see SetMessageId),
 *                                     compared as an unsigned 32-bit value
 *         offset 8   uint32  cbData   size in bytes of the block at lpData
 *         offset 12  (4 bytes padding)
 *         offset 16  void*   lpData   any address
 *     lpData holds, within cbData bytes:  tag (UTF-16) 0x0000  data (UTF-16) 0x0000
 *     Messages are plain text: no encryption is done here, whatever SetEncrypt says.
 *
 * WmCpyDta_MaxTagLen()     64 characters, NUL included: the tag buffer to pass.
 * WmCpyDta_MaxDataLen()    2048 characters, NUL included: the data buffer to pass.
 * WmCpyDta_GetMessage_sTagData(hReceiver, hSender, lParam, tag, data)
 *     Copies tag and data into the caller's buffers, each cut to its maximum length
 *     (never splitting a surrogate pair) and NUL-terminated. TRUE on success; FALSE when
 *     lParam, lpData or a buffer is NULL, dwData differs from the message id, or either
 *     NUL is missing within cbData bytes. hReceiver and hSender are not used.
 * WmCpyDta_SetEncrypt(c)   Remembers the mode character only (see above).
 * WmCpyDta_BaseDefaultMsgId()   0x574D4344 ("WMCD" in ASCII), fixed for this stand-in.
 * WmCpyDta_SetMessageId(id)     Sets the id that dwData must carry; it starts as
 *     WmCpyDta_BaseDefaultMsgId().
 */
#include <stddef.h>
#include <stdint.h>

typedef int BOOL;
typedef struct { uintptr_t dwData; uint32_t cbData; void *lpData; } COPYDATASTRUCT;

#define MAX_TAG_LEN 64
#define MAX_DATA_LEN 2048
#define BASE_DEFAULT_MSG_ID 0x574D4344

static int message_id = BASE_DEFAULT_MSG_ID;
static uint16_t encrypt_mode;

int WmCpyDta_MaxTagLen(void) { return MAX_TAG_LEN; }
int WmCpyDta_MaxDataLen(void) { return MAX_DATA_LEN; }
int WmCpyDta_BaseDefaultMsgId(void) { return BASE_DEFAULT_MSG_ID; }
void WmCpyDta_SetMessageId(int iMsgId) { message_id = iMsgId; }
void WmCpyDta_SetEncrypt(uint16_t c) { encrypt_mode = c; }

/* Length of the string at s, or -1 if no NUL within avail units. */
static long str_len(const uint16_t *s, size_t avail)
{
    for (size_t i = 0; i < avail; i++)
        if (s[i] == 0)
            return (long)i;
    return -1;
}

static void copy_cut(uint16_t *dst, const uint16_t *src, long len, int max)
{
    if (len > max - 1)
        len = max - 1;
    if (len > 0 && src[len - 1] >= 0xD800 && src[len - 1] <= 0xDBFF)
        len--;                               /* do not keep half a surrogate pair */
    for (long i = 0; i < len; i++)
        dst[i] = src[i];
    dst[len] = 0;
}

BOOL WmCpyDta_GetMessage_sTagData(int hReceiver, int hSender, int lParam,
                                  uint16_t *lpTag, uint16_t *lpData)
{
    const COPYDATASTRUCT *cds = (const COPYDATASTRUCT *)(uintptr_t)(uint32_t)lParam;
    const uint16_t *text;
    size_t units;
    long tag_len, data_len;
    (void)hReceiver; (void)hSender;

    if (!cds || !lpTag || !lpData || !cds->lpData)
        return 0;
    if (cds->dwData != (uintptr_t)(uint32_t)message_id)
        return 0;
    text = cds->lpData;
    units = cds->cbData / sizeof(uint16_t);
    if ((tag_len = str_len(text, units)) < 0)
        return 0;
    if ((data_len = str_len(text + tag_len + 1, units - tag_len - 1)) < 0)
        return 0;
    copy_cut(lpTag, text, tag_len, MAX_TAG_LEN);
    copy_cut(lpData, text + tag_len + 1, data_len, MAX_DATA_LEN);
    return 1;
}
