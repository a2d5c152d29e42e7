/*
 * Stand-in for the GPU SDK's core library draronia: SDK parameters, licence query, trace,
 * timer and the export-to-host adapter. No GPU: surfaces are host memory.
 * The licence query holds no licence and always refuses.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "stub.h"

static int sdk_parameters;
static FILE *trace_file;

EXPORT fastStatus_t fastGetSdkParametersHandle(void **handle)
{
    if (!handle) return FAST_INVALID_HANDLE;
    *handle = &sdk_parameters;
    return FAST_OK;
}

EXPORT fastStatus_t fastLicenseInfo(void *licenseInfo)
{
    (void)licenseInfo;
    return FAST_TRIAL_PERIOD_EXPIRED;
}

EXPORT fastStatus_t fastTraceCreate(const char *filename)
{
    if (trace_file) fclose(trace_file);
    trace_file = fopen(filename, "a");
    return trace_file ? FAST_OK : FAST_IO_ERROR;
}

EXPORT fastStatus_t fastTraceEnableLUTDump(int enable)
{
    if (trace_file) fprintf(trace_file, "LUT dump %s\n", enable ? "enabled" : "disabled");
    return FAST_OK;
}

EXPORT fastStatus_t fastTraceClose(void)
{
    if (trace_file) fclose(trace_file);
    trace_file = NULL;
    return FAST_OK;
}

typedef struct { double start, stop; } gpu_timer_t;

static double now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000.0 + ts.tv_nsec / 1e6;
}

EXPORT fastStatus_t fastGpuTimerCreate(void **handle)
{
    if (!handle) return FAST_INVALID_HANDLE;
    *handle = calloc(1, sizeof(gpu_timer_t));
    return *handle ? FAST_OK : FAST_INSUFFICIENT_HOST_MEMORY;
}

EXPORT fastStatus_t fastGpuTimerStart(gpu_timer_t *t)
{
    if (!t) return FAST_INVALID_HANDLE;
    t->start = t->stop = now_ms();
    return FAST_OK;
}

EXPORT fastStatus_t fastGpuTimerStop(gpu_timer_t *t)
{
    if (!t) return FAST_INVALID_HANDLE;
    t->stop = now_ms();
    return FAST_OK;
}

EXPORT fastStatus_t fastGpuTimerGetTime(gpu_timer_t *t, float *elapsed)
{
    if (!t || !elapsed) return FAST_INVALID_HANDLE;
    *elapsed = (float)(t->stop - t->start);
    return FAST_OK;
}

EXPORT fastStatus_t fastGpuTimerDestroy(gpu_timer_t *t)
{
    free(t);
    return FAST_OK;
}

EXPORT fastStatus_t fastDeviceSurfaceBufferStubCreate(int fmt, uint32_t maxWidth, uint32_t maxHeight, void **slot)
{
    surface_t *s;
    if (!slot) return FAST_INVALID_HANDLE;
    s = calloc(1, sizeof(surface_t));
    if (!s) return FAST_INSUFFICIENT_HOST_MEMORY;
    s->fmt = fmt;
    (void)maxWidth;
    (void)maxHeight;
    *slot = s;
    return FAST_OK;
}

EXPORT fastStatus_t fastDeviceSurfaceBufferStubDestroy(void **slot)
{
    if (!slot) return FAST_INVALID_HANDLE;
    free(*slot);
    *slot = NULL;
    return FAST_OK;
}

typedef struct { surface_t *src; } export_t;

EXPORT fastStatus_t fastExportToHostExclusiveCreate(void **slot, int32_t *surfaceFmt, surface_t *src)
{
    export_t *e;
    if (!slot || !src) return FAST_INVALID_HANDLE;
    e = calloc(1, sizeof(export_t));
    if (!e) return FAST_INSUFFICIENT_HOST_MEMORY;
    e->src = src;
    *surfaceFmt = src->fmt;
    *slot = e;
    return FAST_OK;
}

EXPORT fastStatus_t fastExportToHostChangeSrcBuffer(export_t *e, surface_t *src)
{
    if (!e || !src) return FAST_INVALID_HANDLE;
    e->src = src;
    return FAST_OK;
}

EXPORT fastStatus_t fastExportToHostGetAllocatedGpuMemorySize(export_t *e, uint64_t *size)
{
    if (!e) return FAST_INVALID_HANDLE;
    *size = 0; /* the adapter copies straight from the source surface */
    return FAST_OK;
}

EXPORT fastStatus_t fastExportToHostCopy(export_t *e, unsigned char *dst, uint32_t width, uint32_t pitch, uint32_t height,
                                         const fastExportParameters_t *params)
{
    const surface_t *s;
    unsigned ch;
    uint32_t x, y;
    if (!e || !e->src || !e->src->data || !dst) return FAST_INVALID_HANDLE;
    s = e->src;
    if (width > s->curWidth || height > s->curHeight) return FAST_INVALID_SIZE;
    ch = surface_channels(s->fmt);
    if (pitch < width * ch) return FAST_INVALID_SIZE;
    for (y = 0; y < height; y++) {
        const unsigned char *in = s->data + (size_t)y * s->pitch;
        unsigned char *out = dst + (size_t)y * pitch;
        memcpy(out, in, (size_t)width * ch);
        if (params && params->convert == FAST_CONVERT_BGR && ch >= 3)
            for (x = 0; x < width; x++) {
                unsigned char t = out[x * ch];
                out[x * ch] = out[x * ch + 2];
                out[x * ch + 2] = t;
            }
    }
    return FAST_OK;
}

EXPORT fastStatus_t fastExportToHostDestroy(export_t *e)
{
    free(e);
    return FAST_OK;
}
