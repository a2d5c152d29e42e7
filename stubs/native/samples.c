/*
 * Stand-in for the GPU SDK's sample helper library zenrerio_samples: device queries for a
 * single plain device 0, image info release, GMLJP2 extraction and PGM/PPM saving.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "stub.h"

EXPORT fastStatus_t fastSamplesSetGpuDeviceId(int32_t deviceId)
{
    return deviceId == 0 ? FAST_OK : FAST_INVALID_DEVICE;
}

EXPORT fastStatus_t fastSamplesGetGpuCapability(int32_t deviceId, int32_t *major, int32_t *minor)
{
    if (deviceId != 0) return FAST_INVALID_DEVICE;
    *major = 5;
    *minor = 0;
    return FAST_OK;
}

EXPORT fastStatus_t fastSamplesGetCudaDriverVersion(int32_t *version)
{
    *version = 12010; /* 12.1 */
    return FAST_OK;
}

EXPORT int32_t fastSamplesGetCudaLastError(char *name, char *description)
{
    if (name) snprintf(name, 256, "%s", "Success");
    if (description) snprintf(description, 256, "%s", "no error");
    return 0;
}

EXPORT void fastSamplesFreeJ2kImageInfo(fastJ2kImageInfo_t *info)
{
    uint32_t i;
    if (!info) return;
    for (i = 0; i < info->asocBoxesCount && info->asocBoxes; i++)
        free(info->asocBoxes[i].data);
    free(info->asocBoxes);
    info->asocBoxes = NULL;
    info->asocBoxesCount = 0;
}

/* Writes every xml box found under p (nested asoc boxes included); returns how many. */
static int write_xml_boxes(FILE *f, const unsigned char *p, size_t len)
{
    size_t off = 0, plen;
    uint32_t type;
    const unsigned char *payload;
    int n = 0;
    while (next_box(p, len, &off, &type, &payload, &plen)) {
        if (type == BOX('x', 'm', 'l', ' ')) {
            fwrite(payload, 1, plen, f);
            n++;
        } else if (type == BOX('a', 's', 'o', 'c')) {
            n += write_xml_boxes(f, payload, plen);
        }
    }
    return n;
}

static int is_gml_data(const asoc_box_t *box)
{
    size_t off = 0, plen;
    uint32_t type;
    const unsigned char *payload;
    return next_box(box->data, box->size, &off, &type, &payload, &plen) && type == BOX('l', 'b', 'l', ' ') &&
           plen >= 8 && memcmp(payload, "gml.data", 8) == 0;
}

/* Writes the GML of a GMLJP2 file (the XML under its asoc box labelled gml.data); 0 on success. */
EXPORT int fastSamplesWriteJ2kGML(const char *filename, const fastJ2kImageInfo_t *info)
{
    uint32_t i;
    int n = 0;
    FILE *f;
    if (!info || !filename) return -1;
    for (i = 0; i < info->asocBoxesCount; i++)
        if (is_gml_data(&info->asocBoxes[i])) break;
    if (i == info->asocBoxesCount) return 1;
    f = fopen(filename, "wb");
    if (!f) return 2;
    for (; i < info->asocBoxesCount; i++)
        if (is_gml_data(&info->asocBoxes[i])) n += write_xml_boxes(f, info->asocBoxes[i].data, info->asocBoxes[i].size);
    return (fclose(f) == 0 && n > 0) ? 0 : 3;
}

/* Binary PGM (1 channel) or PPM (3 channels); samples deeper than 8 bits are 16-bit host words, written big-endian. */
EXPORT int fastSamplesSavePPM(const char *filename, const unsigned char *data, uint32_t w, uint32_t wPitch, uint32_t h,
                              int32_t bitsPerChannel, uint32_t channels)
{
    FILE *f;
    uint32_t x, y, bytes = bitsPerChannel > 8 ? 2 : 1;
    if (!data || (channels != 1 && channels != 3) || bitsPerChannel < 1 || bitsPerChannel > 16) return -1;
    f = fopen(filename, "wb");
    if (!f) return -1;
    fprintf(f, "%s\n%u %u\n%u\n", channels == 1 ? "P5" : "P6", w, h, (1u << bitsPerChannel) - 1);
    for (y = 0; y < h; y++) {
        const unsigned char *row = data + (size_t)y * wPitch;
        if (bytes == 1) {
            fwrite(row, 1, (size_t)w * channels, f);
        } else {
            for (x = 0; x < w * channels; x++) {
                uint16_t v;
                memcpy(&v, row + x * 2, 2);
                fputc(v >> 8, f);
                fputc(v & 0xFF, f);
            }
        }
    }
    return fclose(f) == 0 ? 0 : -1;
}
