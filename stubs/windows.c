/*
 * Stand-in for the parts of kernel32.dll, user32.dll and gdi32.dll that the project calls, for
 * running it outside Windows under Mono. It is not the real window system:
 * - MulDiv computes as Windows does.
 * - Drawing: under Mono an HDC from Graphics.GetHdc() is libgdiplus's GpGraphics and the HFONT
 *   from Font.ToHfont() is the Font's own GpFont, so SelectObject remembers the font per HDC,
 *   DeleteObject only forgets it (the Font still owns it), and DrawText draws with
 *   GdipDrawString on that graphics.
 * - Windows: a table of the windows made with CreateWindowEx (and of Mono controls given a parent
 *   with SetParent) answers the window functions; SendMessage answers only PSM_INDEXTOHWND on a
 *   sheet, and there is no message loop.
 * - comctl32: CreatePropertySheetPage keeps a copy of the PROPSHEETPAGE and returns its address.
 * - hhctrl.ocx: HtmlHelp writes the file it was asked to show to standard error.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "stubs.h"

typedef struct { int32_t left, top, right, bottom; } RECT;

int32_t MulDiv(int32_t number, int32_t numerator, int32_t denominator)
{
    int64_t product = (int64_t)number * numerator, result;
    if (denominator == 0)
        return -1;
    /* Rounded half away from zero. */
    result = (llabs(product) + llabs((int64_t)denominator) / 2) / llabs((int64_t)denominator);
    if ((product < 0) != (denominator < 0))
        result = -result;
    return result > INT32_MAX || result < INT32_MIN ? -1 : (int32_t)result;
}

/* ---- GDI ---- */

#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_WORDBREAK 0x10
#define DT_SINGLELINE 0x20
#define DT_END_ELLIPSIS 0x8000

typedef struct { void *hdc; void *font; uint32_t color; int bk_mode; } dc_t;
static dc_t dcs[64];

static dc_t *find_dc(void *hdc)
{
    int i;
    for (i = 0; i < 64; i++)
        if (dcs[i].hdc == hdc)
            return &dcs[i];
    for (i = 0; i < 64; i++)
        if (!dcs[i].hdc) {
            memset(&dcs[i], 0, sizeof dcs[i]);
            dcs[i].hdc = hdc;
            dcs[i].bk_mode = 2; /* OPAQUE */
            return &dcs[i];
        }
    return NULL;
}

void *SelectObject(void *hdc, void *object)
{
    dc_t *dc = find_dc(hdc);
    void *previous;
    if (!dc)
        return NULL;
    previous = dc->font;
    dc->font = object;
    return previous;
}

int32_t DeleteObject(void *object)
{
    int i;
    for (i = 0; i < 64; i++)
        if (dcs[i].font == object)
            dcs[i].font = NULL;
    return object != NULL;
}

int32_t SetBkMode(void *hdc, int32_t mode)
{
    dc_t *dc = find_dc(hdc);
    int32_t previous;
    if (!dc)
        return 0;
    previous = dc->bk_mode;
    dc->bk_mode = mode;
    return previous;
}

/* COLORREF is 0x00BBGGRR. */
uint32_t SetTextColor(void *hdc, uint32_t color)
{
    dc_t *dc = find_dc(hdc);
    uint32_t previous;
    if (!dc)
        return 0xFFFFFFFF;
    previous = dc->color;
    dc->color = color;
    return previous;
}

typedef struct { float x, y, width, height; } RectF;

/* The text arrives as UTF-8 (CharSet.Auto under Mono); count is in characters, -1 for all. */
int32_t DrawText(void *hdc, const char *text, int32_t count, RECT *rect, uint32_t format)
{
    /* libgdiplus and its functions are looked up once, at the first call. */
    static void *gdiplus;
    static int (*create_format)(int, int, void **), (*set_flags)(void *, int), (*set_align)(void *, int),
        (*set_line_align)(void *, int), (*set_trimming)(void *, int), (*create_brush)(uint32_t, void **),
        (*draw)(void *, const uint16_t *, int, void *, const RectF *, void *, void *), (*delete_brush)(void *),
        (*delete_format)(void *);
    dc_t *dc = find_dc(hdc);
    uint16_t wide[4096];
    int length;
    void *string_format = NULL, *brush = NULL;
    RectF layout;
    uint32_t c;
    if (!dc || !dc->font || !text || !rect)
        return 0;
    if (!gdiplus) {
        if (!(gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW)))
            return 0;
        create_format = dlsym(gdiplus, "GdipCreateStringFormat");
        set_flags = dlsym(gdiplus, "GdipSetStringFormatFlags");
        set_align = dlsym(gdiplus, "GdipSetStringFormatAlign");
        set_line_align = dlsym(gdiplus, "GdipSetStringFormatLineAlign");
        set_trimming = dlsym(gdiplus, "GdipSetStringFormatTrimming");
        create_brush = dlsym(gdiplus, "GdipCreateSolidFill");
        draw = dlsym(gdiplus, "GdipDrawString");
        delete_brush = dlsym(gdiplus, "GdipDeleteBrush");
        delete_format = dlsym(gdiplus, "GdipDeleteStringFormat");
    }
    if (!create_format || !set_flags || !set_align || !set_line_align || !set_trimming || !create_brush || !draw ||
        !delete_brush || !delete_format)
        return 0;

    length = utf8_to_utf16(text, wide, 4096);
    if (count >= 0 && count < length)
        length = count;
    create_format(0, 0, &string_format);
    /* StringFormatFlagsNoWrap unless the text may break at words. */
    set_flags(string_format, (format & DT_WORDBREAK) && !(format & DT_SINGLELINE) ? 0 : 0x1000);
    set_align(string_format, format & DT_CENTER ? 1 : format & DT_RIGHT ? 2 : 0);
    set_line_align(string_format, (format & DT_SINGLELINE) && (format & DT_VCENTER) ? 1 : 0);
    set_trimming(string_format, format & DT_END_ELLIPSIS ? 3 : 0);
    c = dc->color;
    create_brush(0xFF000000u | ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF), &brush);
    layout.x = (float)rect->left;
    layout.y = (float)rect->top;
    layout.width = (float)(rect->right - rect->left);
    layout.height = (float)(rect->bottom - rect->top);
    draw(hdc, wide, length, dc->font, &layout, string_format, brush);
    delete_brush(brush);
    delete_format(string_format);
    return rect->bottom - rect->top;
}

/* ---- Windows ---- */

#define GW_HWNDFIRST 0
#define GW_HWNDNEXT 2
#define GW_CHILD 5
#define PSM_INDEXTOHWND 0x482
#define PSP_USETITLE 0x8
#define MAX_WINDOWS 256
#define MAX_LONGS 8

typedef struct {
    intptr_t handle, parent;
    char cls[64], text[256];
    RECT rect;
    int32_t long_index[MAX_LONGS];
    intptr_t long_value[MAX_LONGS];
    int long_count;
} window_t;

static window_t windows[MAX_WINDOWS];
static int window_count;

static window_t *find_window(intptr_t handle)
{
    int i;
    for (i = 0; handle && i < window_count; i++)
        if (windows[i].handle == handle)
            return &windows[i];
    return NULL;
}

/* Handles of the table lie above the 29-bit X resource ids that Mono uses for its own windows. */
static window_t *add_window(intptr_t handle, intptr_t parent, const char *cls, const char *text)
{
    window_t *w;
    if (window_count >= MAX_WINDOWS)
        return NULL;
    w = &windows[window_count++];
    memset(w, 0, sizeof *w);
    w->handle = handle ? handle : 0x7FFF0000 + window_count;
    w->parent = parent;
    snprintf(w->cls, sizeof w->cls, "%s", cls ? cls : "");
    snprintf(w->text, sizeof w->text, "%s", text ? text : "");
    return w;
}

intptr_t CreateWindowEx(uint32_t ex_style, const char *cls, const char *text, uint32_t style, int32_t x, int32_t y,
                        int32_t width, int32_t height, intptr_t parent, intptr_t menu, void *instance, void *param)
{
    window_t *w;
    (void)ex_style; (void)style; (void)menu; (void)instance; (void)param;
    if (parent && !find_window(parent))
        return 0;
    if (!(w = add_window(0, parent, cls, text)))
        return 0;
    w->rect.left = x;
    w->rect.top = y;
    w->rect.right = x + width;
    w->rect.bottom = y + height;
    return w->handle;
}

intptr_t GetDesktopWindow(void)
{
    static intptr_t desktop;
    window_t *w;
    if (!desktop && (w = add_window(0, 0, "#32769", "")))
        desktop = w->handle;
    return desktop;
}

/* Top-level windows only; a NULL class or title matches any. */
intptr_t FindWindow(const char *cls, const char *title)
{
    int i;
    for (i = 0; i < window_count; i++)
        if (!windows[i].parent && (!cls || !strcmp(cls, windows[i].cls)) && (!title || !strcmp(title, windows[i].text)))
            return windows[i].handle;
    return 0;
}

/* The children of parent (0: top-level windows) after child. A NULL or empty title matches any,
   as the text of a combo box is its selection, not its window name. */
intptr_t FindWindowEx(intptr_t parent, intptr_t child, const char *cls, const char *title)
{
    int i = 0;
    if (child) {
        while (i < window_count && windows[i].handle != child)
            i++;
        i++;
    }
    for (; i < window_count; i++)
        if (windows[i].parent == parent && (!cls || !strcmp(cls, windows[i].cls)) &&
            (!title || !*title || !strcmp(title, windows[i].text)))
            return windows[i].handle;
    return 0;
}

intptr_t GetParent(intptr_t hwnd)
{
    window_t *w = find_window(hwnd);
    return w ? w->parent : 0;
}

/* A window that is not in the table yet (a Mono control) joins it here. */
intptr_t SetParent(intptr_t child, intptr_t parent)
{
    window_t *w = find_window(child);
    intptr_t previous;
    if (!find_window(parent) || (!w && !(w = add_window(child, 0, "", ""))))
        return 0;
    previous = w->parent;
    w->parent = parent;
    return previous;
}

intptr_t GetWindow(intptr_t hwnd, uint32_t cmd)
{
    window_t *w = find_window(hwnd);
    if (!w)
        return 0;
    switch (cmd) {
    case GW_CHILD:
        return FindWindowEx(hwnd, 0, NULL, NULL);
    case GW_HWNDFIRST:
        return FindWindowEx(w->parent, 0, NULL, NULL);
    case GW_HWNDNEXT:
        return FindWindowEx(w->parent, hwnd, NULL, NULL);
    }
    return 0;
}

int32_t GetWindowRect(intptr_t hwnd, RECT *rect)
{
    window_t *w = find_window(hwnd);
    if (!w || !rect)
        return 0;
    *rect = w->rect;
    return 1;
}

int32_t SetWindowText(intptr_t hwnd, const char *text)
{
    window_t *w = find_window(hwnd);
    if (!w)
        return 0;
    snprintf(w->text, sizeof w->text, "%s", text ? text : "");
    return 1;
}

int32_t GetWindowTextLength(intptr_t hwnd)
{
    uint16_t wide[256];
    window_t *w = find_window(hwnd);
    return w ? utf8_to_utf16(w->text, wide, 256) : 0;
}

/* The buffer is UTF-16 (the caller's LPWStr); at most max - 1 characters and a NUL go in. */
int32_t GetWindowText(intptr_t hwnd, uint16_t *buffer, int32_t max)
{
    window_t *w = find_window(hwnd);
    if (!w || !buffer || max <= 0)
        return 0;
    return utf8_to_utf16(w->text, buffer, max);
}

static intptr_t *window_long(window_t *w, int32_t index)
{
    int i;
    for (i = 0; i < w->long_count; i++)
        if (w->long_index[i] == index)
            return &w->long_value[i];
    if (w->long_count >= MAX_LONGS)
        return NULL;
    w->long_index[w->long_count] = index;
    w->long_value[w->long_count] = 0;
    return &w->long_value[w->long_count++];
}

intptr_t SetWindowLong(intptr_t hwnd, int32_t index, int32_t value)
{
    window_t *w = find_window(hwnd);
    intptr_t *slot, previous;
    if (!w || !(slot = window_long(w, index)))
        return 0;
    previous = *slot;
    *slot = value;
    return previous;
}

intptr_t GetWindowLong(intptr_t hwnd, int32_t index)
{
    window_t *w = find_window(hwnd);
    intptr_t *slot;
    return w && (slot = window_long(w, index)) ? *slot : 0;
}

/* A sheet answers PSM_INDEXTOHWND with its n-th page, its n-th child; nothing else answers. */
intptr_t SendMessage(intptr_t hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    intptr_t page = 0;
    int32_t n;
    (void)lparam;
    if (!find_window(hwnd) || msg != PSM_INDEXTOHWND)
        return 0;
    for (n = (int32_t)wparam, page = GetWindow(hwnd, GW_CHILD); page && n > 0; n--)
        page = GetWindow(page, GW_HWNDNEXT);
    return page;
}

/* There is no message loop: a post to a window of the table is accepted, to any other refused. */
int32_t PostMessage(intptr_t hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    (void)msg; (void)wparam; (void)lparam;
    return find_window(hwnd) != NULL;
}

int16_t GetKeyState(int32_t key)
{
    (void)key;
    return 0;
}

int32_t GetScrollPos(intptr_t hwnd, int32_t bar)
{
    (void)hwnd; (void)bar;
    return 0;
}

/* COMBOBOXINFO: cbSize, rcItem, rcButton, ...; the drop-down button is 17 pixels wide. */
int32_t GetComboBoxInfo(intptr_t hwnd, int32_t *info)
{
    RECT *button;
    (void)hwnd;
    if (!info || info[0] < (int32_t)(sizeof(int32_t) + 2 * sizeof(RECT)))
        return 0;
    button = (RECT *)(info + 5);
    button->left = 0;
    button->top = 0;
    button->right = 17;
    button->bottom = 0;
    return 1;
}

/* ---- comctl32: property sheet pages ---- */

typedef struct {
    int32_t dwSize;
    uint32_t dwFlags;
    void *hInstance, *pResource, *hIcon;
    uint16_t *pszTitle;
    void *pfnDlgProc;
    intptr_t lParam;
    void *pfnCallback;
} PROPSHEETPAGE_HEAD;

/* The page is a copy of the PROPSHEETPAGE, with its own copy of the title. */
void *CreatePropertySheetPage(const PROPSHEETPAGE_HEAD *psp)
{
    PROPSHEETPAGE_HEAD *page;
    size_t length = 0;
    if (!psp || psp->dwSize < (int32_t)sizeof(PROPSHEETPAGE_HEAD) || !(page = malloc(psp->dwSize)))
        return NULL;
    memcpy(page, psp, psp->dwSize);
    if ((page->dwFlags & PSP_USETITLE) && psp->pszTitle) {
        while (psp->pszTitle[length])
            length++;
        if ((page->pszTitle = malloc((length + 1) * 2)))
            memcpy(page->pszTitle, psp->pszTitle, (length + 1) * 2);
    } else
        page->pszTitle = NULL;
    return page;
}

int32_t DestroyPropertySheetPage(PROPSHEETPAGE_HEAD *page)
{
    if (!page)
        return 0;
    free(page->pszTitle);
    free(page);
    return 1;
}

/* ---- hhctrl.ocx: HTML Help ---- */

/* Shows nothing: it names the file it was asked to show on standard error. */
intptr_t HtmlHelp(intptr_t caller, const char *file, uint32_t command, uintptr_t data)
{
    window_t *w;
    (void)caller; (void)data;
    if (!file)
        return 0;
    fprintf(stderr, "HtmlHelp: %s (command %u)\n", file, command);
    fflush(stderr);
    return (w = add_window(0, 0, "HH Parent", file)) ? w->handle : 0;
}
