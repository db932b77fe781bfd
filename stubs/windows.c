/*
 * Stand-in for the parts of kernel32.dll, user32.dll and gdi32.dll that the project calls, for
 * running it outside Windows under Mono. It is not the real window system:
 * - MulDiv computes as Windows does.
 * - Drawing: under Mono an HDC from Graphics.GetHdc() is libgdiplus's GpGraphics and the HFONT
 *   from Font.ToHfont() is the Font's own GpFont, so SelectObject remembers the font per HDC,
 *   DeleteObject only forgets it (the Font still owns it), and DrawText draws with
 *   GdipDrawString on that graphics.
 * - Windows: a table of the windows made with CreateWindowEx answers FindWindow and PostMessage
 *   (there is no message loop: a post to a window of the table is accepted, to any other handle
 *   refused).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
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
    static void *gdiplus;
    int (*create_format)(int, int, void **), (*set_flags)(void *, int), (*set_align)(void *, int),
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
    if (!gdiplus && !(gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW)))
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

typedef struct {
    intptr_t handle, parent;
    char cls[64], text[256];
} window_t;

static window_t windows[256];
static int window_count;

static window_t *find_window(intptr_t handle)
{
    int i;
    for (i = 0; handle && i < window_count; i++)
        if (windows[i].handle == handle)
            return &windows[i];
    return NULL;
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

int32_t PostMessage(intptr_t hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
    (void)msg; (void)wparam; (void)lparam;
    return find_window(hwnd) != NULL;
}
