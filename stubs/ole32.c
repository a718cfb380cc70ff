/*
 * ole32.c - a stand-in for Windows' ole32.dll on Linux/Mono (built as libole32.so).
 *
 * Exports CoCreateInstance, which is all Mono's COM interop calls to create the
 * [ComImport] ShellLinkObject of ShortcutWriter.cs.  Only the shell link class
 * (CLSID 00021401-0000-0000-C000-000000000046) exists; other CLSIDs give
 * REGDB_E_CLASSNOTREG.  The object is a small reference-counted C struct with two
 * vtables:
 *   IShellLinkW  - setters keep a copy of each UTF-16 string, getters copy it back
 *                  (truncated to cch characters including the terminator); all give S_OK.
 *   IPersistFile - Save writes the link as a UTF-8 text file of "Key=Value" lines
 *                  (Target, Arguments, WorkingDirectory, Description, IconLocation,
 *                  Hotkey, ShowCmd); '\' in the file name is turned into '/'.
 * QueryInterface answers IUnknown, IShellLinkW, IPersist and IPersistFile; Release frees
 * the object when the count reaches 0 (Marshal.ReleaseComObject ends up there).
 * Strings arrive as UTF-16LE (LPWStr); COM methods use the normal C calling convention.
 */
#define _GNU_SOURCE
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK                0
#define S_FALSE             1
#define E_NOTIMPL           ((HRESULT)0x80004001)
#define E_NOINTERFACE       ((HRESULT)0x80004002)
#define E_POINTER           ((HRESULT)0x80004003)
#define E_FAIL              ((HRESULT)0x80004005)
#define E_OUTOFMEMORY       ((HRESULT)0x8007000E)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

#define COM_GUID(a, b, c) { a, b, c, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } }
static const GUID CLSID_ShellLink  = COM_GUID(0x00021401, 0, 0);
static const GUID IID_IUnknown     = COM_GUID(0x00000000, 0, 0);
static const GUID IID_IShellLinkW  = COM_GUID(0x000214F9, 0, 0);
static const GUID IID_IPersist     = COM_GUID(0x0000010C, 0, 0);
static const GUID IID_IPersistFile = COM_GUID(0x0000010B, 0, 0);

enum { PATH, ARGS, WORKDIR, DESC, ICON, RELPATH, CURFILE, NSTR };

typedef struct {
    void **link_vtbl;   /* the IUnknown / IShellLinkW interface pointer points here */
    void **file_vtbl;   /* the IPersist / IPersistFile interface pointer points here */
    int refs;
    WCHAR *str[NSTR];
    int icon_index, show_cmd, dirty;
    uint16_t hotkey;
} ShellLink;

/* Both interface pointers lead back to the object. */
static ShellLink *from_link(void *p) { return p; }
static ShellLink *from_file(void *p) { return (ShellLink *)((char *)p - offsetof(ShellLink, file_vtbl)); }

/* ---- UTF-16 string helpers ---- */

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static HRESULT set_str(ShellLink *o, int which, const WCHAR *s)
{
    WCHAR *copy = NULL;
    if (s) {
        size_t n = (wlen(s) + 1) * sizeof(WCHAR);
        if (!(copy = malloc(n)))
            return E_OUTOFMEMORY;
        memcpy(copy, s, n);
    }
    free(o->str[which]);
    o->str[which] = copy;
    o->dirty = 1;
    return S_OK;
}

static HRESULT get_str(ShellLink *o, int which, WCHAR *buf, int cch)
{
    size_t n = wlen(o->str[which]);
    if (!buf || cch <= 0)
        return S_OK;
    if (n > (size_t)cch - 1)
        n = cch - 1;
    if (n)
        memcpy(buf, o->str[which], n * sizeof(WCHAR));
    buf[n] = 0;
    return S_OK;
}

/* Writes s as UTF-8, joining surrogate pairs. */
static void put_utf8(FILE *f, const WCHAR *s)
{
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) {
            fputc(c, f);
        } else if (c < 0x800) {
            fputc(0xC0 | c >> 6, f);
            fputc(0x80 | (c & 0x3F), f);
        } else if (c < 0x10000) {
            fputc(0xE0 | c >> 12, f);
            fputc(0x80 | (c >> 6 & 0x3F), f);
            fputc(0x80 | (c & 0x3F), f);
        } else {
            fputc(0xF0 | c >> 18, f);
            fputc(0x80 | (c >> 12 & 0x3F), f);
            fputc(0x80 | (c >> 6 & 0x3F), f);
            fputc(0x80 | (c & 0x3F), f);
        }
    }
}

static void put_line(FILE *f, const char *key, const WCHAR *value)
{
    fprintf(f, "%s=", key);
    put_utf8(f, value);
    fputc('\n', f);
}

/* ---- IUnknown (shared by both interfaces) ---- */

static HRESULT query(ShellLink *o, const GUID *iid, void **out)
{
    if (!out)
        return E_POINTER;
    if (!memcmp(iid, &IID_IUnknown, sizeof *iid) || !memcmp(iid, &IID_IShellLinkW, sizeof *iid))
        *out = &o->link_vtbl;
    else if (!memcmp(iid, &IID_IPersistFile, sizeof *iid) || !memcmp(iid, &IID_IPersist, sizeof *iid))
        *out = &o->file_vtbl;
    else {
        *out = NULL;
        return E_NOINTERFACE;
    }
    __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
    return S_OK;
}

static uint32_t add_ref(ShellLink *o)
{
    return __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
}

static uint32_t release(ShellLink *o)
{
    int n = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST), i;
    if (n == 0) {
        for (i = 0; i < NSTR; i++)
            free(o->str[i]);
        free(o);
    }
    return n;
}

/* ---- IShellLinkW ---- */

static HRESULT L_QueryInterface(void *p, const GUID *iid, void **out) { return query(from_link(p), iid, out); }
static uint32_t L_AddRef(void *p) { return add_ref(from_link(p)); }
static uint32_t L_Release(void *p) { return release(from_link(p)); }

static HRESULT L_GetPath(void *p, WCHAR *buf, int cch, void *find_data, uint32_t flags)
{
    return get_str(from_link(p), PATH, buf, cch);
}
static HRESULT L_GetIDList(void *p, void **pidl) { if (pidl) *pidl = NULL; return S_OK; }
static HRESULT L_SetIDList(void *p, void *pidl) { return S_OK; }
static HRESULT L_GetDescription(void *p, WCHAR *buf, int cch) { return get_str(from_link(p), DESC, buf, cch); }
static HRESULT L_SetDescription(void *p, const WCHAR *s) { return set_str(from_link(p), DESC, s); }
static HRESULT L_GetWorkingDirectory(void *p, WCHAR *buf, int cch) { return get_str(from_link(p), WORKDIR, buf, cch); }
static HRESULT L_SetWorkingDirectory(void *p, const WCHAR *s) { return set_str(from_link(p), WORKDIR, s); }
static HRESULT L_GetArguments(void *p, WCHAR *buf, int cch) { return get_str(from_link(p), ARGS, buf, cch); }
static HRESULT L_SetArguments(void *p, const WCHAR *s) { return set_str(from_link(p), ARGS, s); }
static HRESULT L_GetHotkey(void *p, uint16_t *key) { if (key) *key = from_link(p)->hotkey; return S_OK; }
static HRESULT L_SetHotkey(void *p, uint16_t key) { from_link(p)->hotkey = key; from_link(p)->dirty = 1; return S_OK; }
static HRESULT L_GetShowCmd(void *p, int *cmd) { if (cmd) *cmd = from_link(p)->show_cmd; return S_OK; }
static HRESULT L_SetShowCmd(void *p, int cmd) { from_link(p)->show_cmd = cmd; from_link(p)->dirty = 1; return S_OK; }

static HRESULT L_GetIconLocation(void *p, WCHAR *buf, int cch, int *index)
{
    if (index)
        *index = from_link(p)->icon_index;
    return get_str(from_link(p), ICON, buf, cch);
}
static HRESULT L_SetIconLocation(void *p, const WCHAR *s, int index)
{
    from_link(p)->icon_index = index;
    return set_str(from_link(p), ICON, s);
}
static HRESULT L_SetRelativePath(void *p, const WCHAR *s, uint32_t reserved) { return set_str(from_link(p), RELPATH, s); }
static HRESULT L_Resolve(void *p, void *hwnd, uint32_t flags) { return S_OK; }
static HRESULT L_SetPath(void *p, const WCHAR *s) { return set_str(from_link(p), PATH, s); }

static void *link_vtbl[] = {
    L_QueryInterface, L_AddRef, L_Release,
    L_GetPath, L_GetIDList, L_SetIDList, L_GetDescription, L_SetDescription,
    L_GetWorkingDirectory, L_SetWorkingDirectory, L_GetArguments, L_SetArguments,
    L_GetHotkey, L_SetHotkey, L_GetShowCmd, L_SetShowCmd, L_GetIconLocation,
    L_SetIconLocation, L_SetRelativePath, L_Resolve, L_SetPath,
};

/* ---- IPersistFile ---- */

static HRESULT F_QueryInterface(void *p, const GUID *iid, void **out) { return query(from_file(p), iid, out); }
static uint32_t F_AddRef(void *p) { return add_ref(from_file(p)); }
static uint32_t F_Release(void *p) { return release(from_file(p)); }

static HRESULT F_GetClassID(void *p, GUID *clsid)
{
    if (!clsid)
        return E_POINTER;
    *clsid = CLSID_ShellLink;
    return S_OK;
}
static HRESULT F_IsDirty(void *p) { return from_file(p)->dirty ? S_OK : S_FALSE; }
static HRESULT F_Load(void *p, const WCHAR *name, uint32_t mode) { return E_NOTIMPL; }

static HRESULT F_Save(void *p, const WCHAR *name, int remember)
{
    ShellLink *o = from_file(p);
    char *path = NULL, *c;
    size_t size = 0;
    FILE *f, *mem;
    int ok;

    if (!name && !(name = o->str[CURFILE]))
        return E_FAIL;
    /* UTF-16 file name -> UTF-8 with '/' separators */
    if (!(mem = open_memstream(&path, &size)))
        return E_OUTOFMEMORY;
    put_utf8(mem, name);
    fclose(mem);
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';

    f = fopen(path, "w");
    free(path);
    if (!f)
        return E_FAIL;
    put_line(f, "Target", o->str[PATH]);
    put_line(f, "Arguments", o->str[ARGS]);
    put_line(f, "WorkingDirectory", o->str[WORKDIR]);
    put_line(f, "Description", o->str[DESC]);
    put_line(f, "IconLocation", o->str[ICON]);
    fprintf(f, "IconIndex=%d\nHotkey=%u\nShowCmd=%d\n", o->icon_index, o->hotkey, o->show_cmd);
    ok = !ferror(f);
    ok = (fclose(f) == 0) && ok;
    if (!ok)
        return E_FAIL;

    if (remember && name != o->str[CURFILE])
        set_str(o, CURFILE, name);
    o->dirty = 0;
    return S_OK;
}

static HRESULT F_SaveCompleted(void *p, const WCHAR *name) { return S_OK; }

static HRESULT F_GetCurFile(void *p, WCHAR **name)
{
    ShellLink *o = from_file(p);
    size_t n;
    if (!name)
        return E_POINTER;
    *name = NULL;
    if (!o->str[CURFILE])
        return S_FALSE;
    n = (wlen(o->str[CURFILE]) + 1) * sizeof(WCHAR);
    if (!(*name = malloc(n)))   /* Mono's Marshal.FreeCoTaskMem is free() */
        return E_OUTOFMEMORY;
    memcpy(*name, o->str[CURFILE], n);
    return S_OK;
}

static void *file_vtbl[] = {
    F_QueryInterface, F_AddRef, F_Release,
    F_GetClassID, F_IsDirty, F_Load, F_Save, F_SaveCompleted, F_GetCurFile,
};

/* ---- exported ---- */

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    ShellLink *o;
    HRESULT hr;

    if (!out || !clsid || !iid)
        return E_POINTER;
    *out = NULL;
    if (memcmp(clsid, &CLSID_ShellLink, sizeof *clsid))
        return REGDB_E_CLASSNOTREG;
    if (outer)
        return CLASS_E_NOAGGREGATION;
    if (!(o = calloc(1, sizeof *o)))
        return E_OUTOFMEMORY;
    o->link_vtbl = link_vtbl;
    o->file_vtbl = file_vtbl;
    o->refs = 1;
    o->show_cmd = 1;   /* SW_SHOWNORMAL */
    hr = query(o, iid, out);
    release(o);        /* leaves the reference taken by query, or frees o */
    return hr;
}
