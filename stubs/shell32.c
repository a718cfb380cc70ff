/*
 * shell32.c - a stand-in for Windows' shell32.dll on Linux/Mono (built as libshell32.so).
 *
 * Provides SHGetFileInfo as FileIconHelper.cs calls it.  Mono passes the path as a UTF-8
 * char* and the SHFILEINFO struct with 1-byte ByValTStr fields (360 bytes on 64-bit).
 * The path is checked with stat() (after turning '\' into '/'); a missing path gives 0.
 * For an existing path the display name and type name are filled in and, with SHGFI_ICON,
 * IconHandle gets a new blank placeholder icon: a light grey square, 32x32 for
 * SHGFI_LARGEICON or 16x16 for SHGFI_SMALLICON.  That "icon" is a GpBitmap* made with
 * libgdiplus, which Mono's Icon.FromHandle accepts (it calls GdipCreateBitmapFromHICON).
 * As on Windows, the caller owns the returned icon.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define SHGFI_SMALLICON         0x1
#define SHGFI_USEFILEATTRIBUTES 0x10
#define SHGFI_ICON              0x100
#define SHGFI_DISPLAYNAME       0x200
#define SHGFI_TYPENAME          0x400
#define FILE_ATTRIBUTE_DIRECTORY 0x10

/* libgdiplus entry points, declared here instead of pulling in its headers */
typedef struct {
    uint32_t GdiplusVersion;
    void *DebugEventCallback;
    int SuppressBackgroundThread;
    int SuppressExternalCodecs;
} GdiplusStartupInput;
#define PixelFormat32bppARGB 0x26200A
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format,
                              unsigned char *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);

/* SHFILEINFO as marshalled by Mono from FileIconHelper.ShellFileInfo */
typedef struct {
    void *IconHandle;
    intptr_t IconIndex;
    uint32_t Attributes;
    char DisplayName[260];
    char TypeName[80];
} ShellFileInfo;

static pthread_once_t gdip_once = PTHREAD_ONCE_INIT;
static int gdip_ok;

static void gdip_start(void)
{
    uintptr_t token;
    GdiplusStartupInput in = { 1, NULL, 0, 0 };
    gdip_ok = GdiplusStartup(&token, &in, NULL) == 0;
}

/* A light grey square with a darker one-pixel border. */
static void *placeholder_icon(int size)
{
    void *bmp = NULL;
    int x, y;

    pthread_once(&gdip_once, gdip_start);
    if (!gdip_ok || GdipCreateBitmapFromScan0(size, size, 0, PixelFormat32bppARGB, NULL, &bmp) != 0)
        return NULL;
    for (y = 0; y < size; y++)
        for (x = 0; x < size; x++) {
            int edge = x == 0 || y == 0 || x == size - 1 || y == size - 1;
            GdipBitmapSetPixel(bmp, x, y, edge ? 0xFFA0A0A0 : 0xFFE8E8E8);
        }
    return bmp;
}

static void copy_str(char *dst, size_t cap, const char *src)
{
    snprintf(dst, cap, "%s", src);
}

uintptr_t SHGetFileInfo(const char *path, uint32_t attrs, ShellFileInfo *info,
                        uint32_t info_size, uint32_t flags)
{
    char *p, *name;
    struct stat st;
    int is_dir;

    if (!path || !info || info_size < sizeof *info)
        return 0;
    p = strdup(path);
    if (!p)
        return 0;
    for (name = p; *name; name++)
        if (*name == '\\')
            *name = '/';

    if (flags & SHGFI_USEFILEATTRIBUTES) {
        is_dir = (attrs & FILE_ATTRIBUTE_DIRECTORY) != 0;
    } else if (stat(p, &st) == 0) {
        is_dir = S_ISDIR(st.st_mode);
    } else {
        free(p);
        return 0;
    }

    memset(info, 0, sizeof *info);
    info->Attributes = is_dir ? FILE_ATTRIBUTE_DIRECTORY : 0;
    if (flags & SHGFI_DISPLAYNAME) {
        name = strrchr(p, '/');
        copy_str(info->DisplayName, sizeof info->DisplayName, name && name[1] ? name + 1 : p);
    }
    if (flags & SHGFI_TYPENAME)
        copy_str(info->TypeName, sizeof info->TypeName, is_dir ? "File folder" : "File");
    free(p);

    if (flags & SHGFI_ICON) {
        info->IconHandle = placeholder_icon((flags & SHGFI_SMALLICON) ? 16 : 32);
        if (!info->IconHandle)
            return 0;
    }
    return 1;
}

