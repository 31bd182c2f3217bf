/*
 * Stand-in for the phone's phone.dll, the Windows Mobile dialler.
 * PhoneMakeCall "dials" by writing the number it was given to standard output.
 * Built into libphone.so next to PrideZa.Mobile.exe; PrideZa.Mobile.exe.config maps phone.dll to it.
 */
#include <stdint.h>
#include <stdio.h>

/* The layout FrmShowAccount passes: six pointer-sized fields; pszDestAddress is UTF-16. */
typedef struct {
    intptr_t cbSize;
    intptr_t dwFlags;
    const uint16_t *pszDestAddress;
    const uint16_t *pszAppName;
    const uint16_t *pszCalledParty;
    const uint16_t *pszComment;
} PHONEMAKECALLINFO;

intptr_t PhoneMakeCall(PHONEMAKECALLINFO *ppmci)
{
    const uint16_t *c;

    if (ppmci == NULL || ppmci->pszDestAddress == NULL)
        return -1;

    /* UTF-16 to UTF-8 (characters of the basic plane are enough for a number) */
    for (c = ppmci->pszDestAddress; *c != 0; c++) {
        if (*c < 0x80) {
            putchar(*c);
        } else if (*c < 0x800) {
            putchar(0xC0 | (*c >> 6));
            putchar(0x80 | (*c & 0x3F));
        } else {
            putchar(0xE0 | (*c >> 12));
            putchar(0x80 | ((*c >> 6) & 0x3F));
            putchar(0x80 | (*c & 0x3F));
        }
    }
    putchar('\n');
    fflush(stdout);
    return 0;
}
