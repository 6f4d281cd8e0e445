/* Stand-in for the two Windows shell32.dll calls that the launcher makes, built for Mono as
 * libshell32.so and libShell32.so. The app ID is printed, and the Recycle Bin is the user's
 * freedesktop trash. */
#define _XOPEN_SOURCE 500
#include <ftw.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

/* Prints the UTF-16 app ID as UTF-8 and returns S_OK. */
unsigned int SetCurrentProcessExplicitAppUserModelID(const uint16_t *id)
{
    size_t units = 0;
    while (id[units])
        units++;
    char text[4 * units + 1], *in = (char *)id, *out = text;
    size_t inLeft = 2 * units, outLeft = sizeof text - 1;
    iconv_t toUtf8 = iconv_open("UTF-8", "UTF-16LE");
    iconv(toUtf8, &in, &inLeft, &out, &outLeft);
    iconv_close(toUtf8);
    *out = '\0';
    printf("AppUserModelID: %s\n", text);
    fflush(stdout);
    return 0;
}

static int removeBelowTop(const char *path, const struct stat *info, int kind, struct FTW *walk)
{
    return walk->level > 0 ? remove(path) : 0;
}

/* Empties files/ and info/ of $XDG_DATA_HOME/Trash, else of $HOME/.local/share/Trash. */
unsigned int SHEmptyRecycleBin(void *window, const uint16_t *root, unsigned int flags)
{
    const char *data = getenv("XDG_DATA_HOME"), *home = getenv("HOME");
    const char *parts[] = { "files", "info" };
    char path[4096];
    for (int i = 0; i < 2; i++)
    {
        if (data && *data)
            snprintf(path, sizeof path, "%s/Trash/%s", data, parts[i]);
        else
            snprintf(path, sizeof path, "%s/.local/share/Trash/%s", home ? home : "", parts[i]);
        nftw(path, removeBelowTop, 16, FTW_DEPTH | FTW_PHYS);
    }
    return 0;
}
