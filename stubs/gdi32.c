/*
 * Stand-in for gdi32.dll under Mono (a renderer stand-in, not Windows GDI).
 * Mono's Graphics.GetHdc() hands out the libgdiplus Graphics and Bitmap.GetHbitmap() a
 * libgdiplus image, so a "DC" here is a GpGraphics and an "HBITMAP" a GpImage.
 * Only the functions ClassPlayExec calls: SelectObject, BitBlt, StretchBlt, DeleteObject.
 */
#include <pthread.h>
#include <stddef.h>

typedef void GpGraphics;
typedef void GpImage;
extern int GdipGetDC(GpGraphics *graphics, void **hdc);
extern int GdipReleaseDC(GpGraphics *graphics, void *hdc);
extern int GdipDrawImageRectRectI(GpGraphics *graphics, GpImage *image, int dstx, int dsty,
    int dstwidth, int dstheight, int srcx, int srcy, int srcwidth, int srcheight, int srcUnit,
    const void *imageAttributes, void *callback, void *callbackData);
extern int GdipDisposeImage(GpImage *image);

#define UnitPixel 2
#define MAX_DC 64

/* Which image each DC holds. */
static struct { void *hdc; void *obj; } selected[MAX_DC];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

void *SelectObject(void *hdc, void *obj)
{
    void *old = NULL;
    int i, free_slot = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_DC; i++) {
        if (selected[i].hdc == hdc) {
            break;
        }
        if (free_slot < 0 && selected[i].hdc == NULL) {
            free_slot = i;
        }
    }
    if (i == MAX_DC) {
        i = free_slot;
    }
    if (i >= 0) {
        old = selected[i].obj;
        /* Selecting nothing back (the DC's original object) forgets the DC. */
        selected[i].hdc = obj ? hdc : NULL;
        selected[i].obj = obj;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

static void *selected_image(void *hdc)
{
    void *obj = NULL;
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_DC; i++) {
        if (selected[i].hdc == hdc) {
            obj = selected[i].obj;
        }
    }
    pthread_mutex_unlock(&lock);
    return obj;
}

int StretchBlt(void *hdcDest, int x, int y, int w, int h, void *hdcSrc,
    int xs, int ys, int ws, int hs, unsigned int rop)
{
    void *image = selected_image(hdcSrc);
    void *dc = NULL;
    int status;
    (void)rop;
    if (image == NULL) {
        return 0;
    }
    /* The Graphics is busy while its DC is handed out: release it around the draw. */
    GdipReleaseDC(hdcDest, hdcDest);
    status = GdipDrawImageRectRectI(hdcDest, image, x, y, w, h, xs, ys, ws, hs, UnitPixel, NULL, NULL, NULL);
    GdipGetDC(hdcDest, &dc);
    return status == 0;
}

int BitBlt(void *hdc, int x, int y, int w, int h, void *hdcSrc, int xs, int ys, unsigned int rop)
{
    return StretchBlt(hdc, x, y, w, h, hdcSrc, xs, ys, w, h, rop);
}

int DeleteObject(void *obj)
{
    return obj != NULL && GdipDisposeImage(obj) == 0;
}
