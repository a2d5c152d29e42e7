/*
 * Stand-in for the GPU SDK's native libraries (draronia, zenrerio_decoder_j2k, zenrerio_samples).
 * There is no GPU here: "device" buffers are host memory and decoding is done by OpenJPEG.
 * The declarations mirror the C# ones in Zenrerio.SDK field for field (C# bool = 4-byte int).
 */
#ifndef STUB_H
#define STUB_H

#include <stddef.h>
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

typedef enum {
    FAST_OK = 0,
    FAST_TRIAL_PERIOD_EXPIRED = 1,
    FAST_INVALID_DEVICE = 2,
    FAST_INSUFFICIENT_HOST_MEMORY = 5,
    FAST_INVALID_HANDLE = 6,
    FAST_INVALID_VALUE = 7,
    FAST_INVALID_SIZE = 9,
    FAST_BITSTREAM_CORRUPT = 12,
    FAST_IO_ERROR = 15,
    FAST_INVALID_FORMAT = 16,
    FAST_UNSUPPORTED_SURFACE = 18
} fastStatus_t;

typedef enum {
    FAST_I8 = 0, FAST_I10, FAST_I12, FAST_I14, FAST_I16,
    FAST_RGB8, FAST_BGR8, FAST_BGRX8, FAST_RGB12, FAST_RGB16
} fastSurfaceFormat_t;

typedef enum { FAST_CONVERT_NONE = 0, FAST_CONVERT_BGR = 1 } fastConvertType_t;

typedef struct { fastConvertType_t convert; } fastExportParameters_t;

#define FAST_J2K_MAX_COMPONENTS 16

typedef struct {
    int bitDepth;
    int subsamplingX;
    int subsamplingY;
} fastJ2kComponentInfo_t;

/* One top-level asoc box of a JP2 file: its payload (the boxes it holds). */
typedef struct {
    unsigned char *data;
    size_t size;
} asoc_box_t;

typedef struct {
    uint32_t width, height, tileWidth, tileHeight, resolutionLevels, componentCount;
    fastJ2kComponentInfo_t components[FAST_J2K_MAX_COMPONENTS];
    int32_t paletteUsed, subsamplingUsed;
    uint64_t streamSize;
    int32_t capabilities;
    int32_t decoderSurfaceFmt;
    uint32_t asocBoxesCount;
    asoc_box_t *asocBoxes;
} fastJ2kImageInfo_t;

typedef struct {
    uint64_t maxMemoryAvailable, reserveMemorySize, maxStreamSize;
    uint32_t maxTileWidth, maxTileHeight, maxWindowWidth, maxWindowHeight;
    int32_t enableMemoryReallocation, sequentialTiles, enableROI, verboseLevel;
    fastJ2kImageInfo_t *imageInfo;
} fastDecoderJ2kStaticParameters_t;

typedef struct {
    int32_t surfaceFmt;
    int32_t useActualSurfaceFmt;
    uint32_t resolutionLevels;
    int32_t decodePasses, tier2Threads;
    float truncationRate;
    uint32_t truncationLength;
    int32_t truncationMode;
    uint32_t windowX0, windowY0, windowWidth, windowHeight;
} fastDecoderJ2kDynamicParameters_t;

typedef struct {
    int32_t width, height;
    uint64_t outStreamSize;
    int32_t dwtType, mctType, progressionType;
    int32_t resolutionLevels, cbX, cbY, tileCount, tilesX, tilesY;
} fastDecoderJ2kReport_t;

/* A "device" surface: host memory holding the last decoded image (curWidth x curHeight, rows of pitch bytes). */
typedef struct {
    int32_t fmt;
    uint32_t pitch;
    unsigned char *data;
    size_t size;
    uint32_t curWidth, curHeight;
} surface_t;

/* Channels of an 8-bit surface format the stand-in writes (FAST_I8 or 3-channel RGB/BGR). */
static inline unsigned surface_channels(int fmt)
{
    return fmt == FAST_I8 ? 1 : fmt == FAST_BGRX8 ? 4 : (fmt >= FAST_RGB8 ? 3 : 1);
}

static inline unsigned surface_bytes(int fmt)
{
    return (fmt == FAST_I8 || fmt == FAST_RGB8 || fmt == FAST_BGR8 || fmt == FAST_BGRX8) ? 1 : 2;
}


/* Walks the JP2 boxes in p[0..len): returns 1 with the next box's type and payload, 0 at the end or on a bad length. */
static inline int next_box(const unsigned char *p, size_t len, size_t *off, uint32_t *type,
                           const unsigned char **payload, size_t *plen)
{
    uint64_t l;
    size_t hl = 8;
    if (*off + 8 > len) return 0;
    p += *off;
    l = ((uint64_t)p[0] << 24) | (p[1] << 16) | (p[2] << 8) | p[3];
    *type = ((uint32_t)p[4] << 24) | (p[5] << 16) | (p[6] << 8) | p[7];
    if (l == 1) {
        int i;
        if (*off + 16 > len) return 0;
        for (l = 0, i = 8; i < 16; i++) l = (l << 8) | p[i];
        hl = 16;
    } else if (l == 0) {
        l = len - *off;
    }
    if (l < hl || l > len - *off) return 0;
    *payload = p + hl;
    *plen = (size_t)l - hl;
    *off += (size_t)l;
    return 1;
}

#define BOX(a, b, c, d) (((uint32_t)(a) << 24) | ((b) << 16) | ((c) << 8) | (d))

#endif
