/*
 * Stand-in for the GPU SDK's JPEG 2000 decoder library zenrerio_decoder_j2k.
 * Headers and pixels are read by OpenJPEG on the CPU; the decoder's "device" output
 * buffer is host memory that the export adapter (draronia stand-in) copies from.
 */
#include <stdlib.h>
#include <string.h>
#include <openjpeg.h>
#include "stub.h"

typedef struct {
    const unsigned char *data;
    size_t size, pos;
} mem_stream_t;

static OPJ_SIZE_T mem_read(void *buffer, OPJ_SIZE_T n, void *user)
{
    mem_stream_t *m = user;
    if (m->pos >= m->size) return (OPJ_SIZE_T)-1;
    if (n > m->size - m->pos) n = m->size - m->pos;
    memcpy(buffer, m->data + m->pos, n);
    m->pos += n;
    return n;
}

static OPJ_OFF_T mem_skip(OPJ_OFF_T n, void *user)
{
    mem_stream_t *m = user;
    if (n < 0 && (size_t)-n > m->pos) n = -(OPJ_OFF_T)m->pos;
    if (n > 0 && (size_t)n > m->size - m->pos) n = (OPJ_OFF_T)(m->size - m->pos);
    m->pos += n;
    return n;
}

static OPJ_BOOL mem_seek(OPJ_OFF_T n, void *user)
{
    mem_stream_t *m = user;
    if (n < 0 || (size_t)n > m->size) return OPJ_FALSE;
    m->pos = (size_t)n;
    return OPJ_TRUE;
}

static void quiet(const char *msg, void *user) { (void)msg; (void)user; }

typedef struct {
    mem_stream_t mem;
    opj_stream_t *stream;
    opj_codec_t *codec;
    opj_image_t *image;
    opj_codestream_info_v2_t *cstr;
} j2k_reader_t;

static const unsigned char jp2_signature[12] = { 0, 0, 0, 12, 'j', 'P', ' ', ' ', 0x0D, 0x0A, 0x87, 0x0A };

static int is_jp2(const unsigned char *bytes, size_t size)
{
    return size >= 12 && memcmp(bytes, jp2_signature, 12) == 0;
}

static void close_reader(j2k_reader_t *r)
{
    if (r->cstr) opj_destroy_cstr_info(&r->cstr);
    if (r->image) opj_image_destroy(r->image);
    if (r->codec) opj_destroy_codec(r->codec);
    if (r->stream) opj_stream_destroy(r->stream);
    memset(r, 0, sizeof(*r));
}

/* Opens a JP2 file or raw codestream held in memory and reads its main header. */
static fastStatus_t open_reader(j2k_reader_t *r, const unsigned char *bytes, uint64_t size)
{
    opj_dparameters_t params;
    memset(r, 0, sizeof(*r));
    if (!bytes) return FAST_INVALID_VALUE;
    if (!is_jp2(bytes, size) && !(size >= 4 && bytes[0] == 0xFF && bytes[1] == 0x4F && bytes[2] == 0xFF && bytes[3] == 0x51))
        return FAST_INVALID_FORMAT;
    r->mem.data = bytes;
    r->mem.size = size;
    r->stream = opj_stream_default_create(OPJ_TRUE);
    opj_stream_set_read_function(r->stream, mem_read);
    opj_stream_set_skip_function(r->stream, mem_skip);
    opj_stream_set_seek_function(r->stream, mem_seek);
    opj_stream_set_user_data(r->stream, &r->mem, NULL);
    opj_stream_set_user_data_length(r->stream, size);
    r->codec = opj_create_decompress(is_jp2(bytes, size) ? OPJ_CODEC_JP2 : OPJ_CODEC_J2K);
    opj_set_error_handler(r->codec, quiet, NULL);
    opj_set_warning_handler(r->codec, quiet, NULL);
    opj_set_info_handler(r->codec, quiet, NULL);
    opj_set_default_decoder_parameters(&params);
    if (!opj_setup_decoder(r->codec, &params) || !opj_read_header(r->stream, r->codec, &r->image) ||
        !(r->cstr = opj_get_cstr_info(r->codec)) || !r->cstr->m_default_tile_info.tccp_info) {
        close_reader(r);
        return FAST_BITSTREAM_CORRUPT;
    }
    return FAST_OK;
}

/* The surface format for a bit depth and channel count, by the rules of Sample.IdentifySurface. */
static int identify_surface(int bits, int channels)
{
    if (bits <= 8) return channels != 1 ? FAST_RGB8 : FAST_I8;
    if (bits <= 10 && channels == 1) return FAST_I10;
    if (bits <= 12) return channels != 1 ? FAST_RGB12 : FAST_I12;
    if (bits <= 14 && channels == 1) return FAST_I14;
    if (bits <= 16) return channels != 1 ? FAST_RGB16 : FAST_I16;
    return FAST_I8;
}

/* Reads the JP2 boxes that OpenJPEG does not report: the palette and the asoc boxes; points at the codestream. */
static void read_boxes(fastJ2kImageInfo_t *info, const unsigned char *bytes, size_t size, const unsigned char **codestream)
{
    size_t off = 0, plen, hoff, hlen;
    uint32_t type, htype;
    const unsigned char *payload, *h;
    *codestream = bytes;
    if (!is_jp2(bytes, size)) return;
    while (next_box(bytes, size, &off, &type, &payload, &plen)) {
        if (type == BOX('j', 'p', '2', 'h')) {
            for (hoff = 0; next_box(payload, plen, &hoff, &htype, &h, &hlen);)
                if (htype == BOX('p', 'c', 'l', 'r')) info->paletteUsed = 1;
        } else if (type == BOX('a', 's', 'o', 'c')) {
            asoc_box_t *boxes = realloc(info->asocBoxes, (info->asocBoxesCount + 1) * sizeof(asoc_box_t));
            if (!boxes) continue;
            info->asocBoxes = boxes;
            boxes[info->asocBoxesCount].data = malloc(plen ? plen : 1);
            if (!boxes[info->asocBoxesCount].data) continue;
            memcpy(boxes[info->asocBoxesCount].data, payload, plen);
            boxes[info->asocBoxesCount++].size = plen;
        } else if (type == BOX('j', 'p', '2', 'c')) {
            *codestream = payload;
        }
    }
}

EXPORT fastStatus_t fastDecoderJ2kLibraryInit(void *sdkParameters)
{
    return sdkParameters ? FAST_OK : FAST_INVALID_HANDLE;
}

EXPORT fastStatus_t fastDecoderJ2kPredecode(fastJ2kImageInfo_t *info, const unsigned char *bytes, uint64_t size)
{
    j2k_reader_t r;
    const unsigned char *cs;
    uint32_t i, max_bits = 0;
    fastStatus_t status;
    memset(info, 0, sizeof(*info));
    status = open_reader(&r, bytes, size);
    if (status != FAST_OK) return status;
    info->width = r.image->x1 - r.image->x0;
    info->height = r.image->y1 - r.image->y0;
    info->tileWidth = r.cstr->tdx < info->width ? r.cstr->tdx : info->width;
    info->tileHeight = r.cstr->tdy < info->height ? r.cstr->tdy : info->height;
    info->resolutionLevels = r.cstr->m_default_tile_info.tccp_info[0].numresolutions;
    info->componentCount = r.image->numcomps;
    for (i = 0; i < r.image->numcomps && i < FAST_J2K_MAX_COMPONENTS; i++) {
        info->components[i].bitDepth = (int)r.image->comps[i].prec;
        info->components[i].subsamplingX = (int)r.image->comps[i].dx;
        info->components[i].subsamplingY = (int)r.image->comps[i].dy;
        if (r.image->comps[i].dx != 1 || r.image->comps[i].dy != 1) info->subsamplingUsed = 1;
        if (r.image->comps[i].prec > max_bits) max_bits = r.image->comps[i].prec;
    }
    info->streamSize = size;
    read_boxes(info, bytes, size, &cs);
    /* Rsiz follows SOC, the SIZ marker and its length */
    if (cs + 8 <= bytes + size) info->capabilities = (cs[6] << 8) | cs[7];
    info->decoderSurfaceFmt = identify_surface((int)max_bits, info->paletteUsed ? 3 : (int)r.image->numcomps);
    close_reader(&r);
    return FAST_OK;
}

typedef struct {
    surface_t out;
} decoder_t;

/* (Re)allocates the output surface for maxWidth x maxHeight in the image info's surface format. */
static fastStatus_t allocate_output(decoder_t *d, const fastDecoderJ2kStaticParameters_t *p, uint32_t maxWidth, uint32_t maxHeight, int *recreated)
{
    int fmt = p && p->imageInfo ? p->imageInfo->decoderSurfaceFmt : FAST_RGB8;
    size_t need = (size_t)maxWidth * maxHeight * surface_channels(fmt) * surface_bytes(fmt);
    *recreated = 0;
    if (need == 0) return FAST_INVALID_SIZE;
    if (need > d->out.size || fmt != d->out.fmt || !d->out.data) {
        unsigned char *data = realloc(d->out.data, need);
        if (!data) return FAST_INSUFFICIENT_HOST_MEMORY;
        d->out.data = data;
        d->out.size = need;
        *recreated = 1;
    }
    d->out.fmt = fmt;
    return FAST_OK;
}

EXPORT fastStatus_t fastDecoderJ2kCreate(void **slot, const fastDecoderJ2kStaticParameters_t *p, uint32_t maxWidth, uint32_t maxHeight,
                                         uint32_t maxBatchSize, void **dstBuffer)
{
    int recreated;
    fastStatus_t status;
    decoder_t *d;
    (void)maxBatchSize;
    if (!slot || !dstBuffer) return FAST_INVALID_HANDLE;
    d = calloc(1, sizeof(decoder_t));
    if (!d) return FAST_INSUFFICIENT_HOST_MEMORY;
    status = allocate_output(d, p, maxWidth, maxHeight, &recreated);
    if (status != FAST_OK) {
        free(d);
        return status;
    }
    *slot = d;
    *dstBuffer = &d->out;
    return FAST_OK;
}

EXPORT fastStatus_t fastDecoderJ2kReconfigure(decoder_t *d, const fastDecoderJ2kStaticParameters_t *p, uint32_t maxWidth, uint32_t maxHeight,
                                              uint32_t maxBatchSize, void **dstBuffer, int32_t *bufferRecreated)
{
    int recreated;
    fastStatus_t status;
    (void)maxBatchSize;
    if (!d || !dstBuffer) return FAST_INVALID_HANDLE;
    status = allocate_output(d, p, maxWidth, maxHeight, &recreated);
    *bufferRecreated = recreated;
    *dstBuffer = &d->out;
    return status;
}

EXPORT fastStatus_t fastDecoderJ2kIsInitialized(decoder_t *d, int32_t *value)
{
    *value = d && d->out.data;
    return FAST_OK;
}

EXPORT fastStatus_t fastDecoderJ2kGetAllocatedGpuMemorySize(decoder_t *d, uint64_t *value)
{
    if (!d) return FAST_INVALID_HANDLE;
    *value = d->out.size;
    return FAST_OK;
}

EXPORT fastStatus_t fastDecoderJ2kDestroy(decoder_t *d)
{
    if (!d) return FAST_INVALID_HANDLE;
    free(d->out.data);
    free(d);
    return FAST_OK;
}

/* One sample of component c at output pixel (x, y) of a w x h image, scaled to 8 bits. */
static unsigned char sample8(const opj_image_comp_t *c, uint32_t x, uint32_t y, uint32_t w, uint32_t h)
{
    uint32_t cx = (uint32_t)((uint64_t)x * c->w / w), cy = (uint32_t)((uint64_t)y * c->h / h);
    int64_t v = c->data[(size_t)cy * c->w + cx], max = (c->prec >= 31) ? 0x7FFFFFFF : ((int64_t)1 << c->prec) - 1;
    if (c->sgnd) v += (max + 1) / 2;
    if (c->prec != 8) v = v * 255 / (max ? max : 1);
    return (unsigned char)(v < 0 ? 0 : v > 255 ? 255 : v);
}

EXPORT fastStatus_t fastDecoderJ2kTransform(decoder_t *d, const fastDecoderJ2kDynamicParameters_t *dyn, const unsigned char *bytes,
                                            uint64_t size, int heredity, fastDecoderJ2kReport_t *report)
{
    j2k_reader_t r;
    fastStatus_t status;
    opj_tile_info_v2_t *tile;
    uint32_t numres, W, H, x0, y0, ww, wh, w, h, x, y, c, ch;
    int fmt;
    (void)heredity;
    memset(report, 0, sizeof(*report));
    if (!d || !dyn) return FAST_INVALID_HANDLE;
    fmt = dyn->surfaceFmt;
    if (fmt != FAST_I8 && fmt != FAST_RGB8 && fmt != FAST_BGR8) return FAST_UNSUPPORTED_SURFACE;
    status = open_reader(&r, bytes, size);
    if (status != FAST_OK) return status;
    tile = &r.cstr->m_default_tile_info;
    numres = tile->tccp_info[0].numresolutions;
    W = r.image->x1 - r.image->x0;
    H = r.image->y1 - r.image->y0;
    x0 = dyn->windowX0; y0 = dyn->windowY0; ww = dyn->windowWidth; wh = dyn->windowHeight;
    if (ww == 0 || wh == 0) {
        x0 = y0 = 0; ww = W; wh = H;
    }
    if (dyn->resolutionLevels < 1 || dyn->resolutionLevels > numres) status = FAST_INVALID_VALUE;
    else if (x0 >= W || y0 >= H || ww > W - x0 || wh > H - y0) status = FAST_INVALID_SIZE;
    else if (!opj_set_decoded_resolution_factor(r.codec, numres - dyn->resolutionLevels) ||
             !opj_set_decode_area(r.codec, r.image, (OPJ_INT32)(r.image->x0 + x0), (OPJ_INT32)(r.image->y0 + y0),
                                  (OPJ_INT32)(r.image->x0 + x0 + ww), (OPJ_INT32)(r.image->y0 + y0 + wh)) ||
             !opj_decode(r.codec, r.stream, r.image) || !opj_end_decompress(r.codec, r.stream) || r.image->numcomps == 0)
        status = FAST_BITSTREAM_CORRUPT;
    if (status != FAST_OK) {
        close_reader(&r);
        return status;
    }
    w = r.image->comps[0].w;
    h = r.image->comps[0].h;
    ch = surface_channels(fmt);
    if ((size_t)w * h * ch > d->out.size) {
        close_reader(&r);
        return FAST_INVALID_SIZE;
    }
    d->out.fmt = fmt;
    d->out.pitch = w * ch;
    d->out.curWidth = w;
    d->out.curHeight = h;
    for (y = 0; y < h; y++)
        for (x = 0; x < w; x++)
            for (c = 0; c < ch; c++) {
                /* a gray image asked for as colour copies its channel; BGR stores the channels reversed */
                uint32_t k = r.image->numcomps >= 3 ? (fmt == FAST_BGR8 ? 2 - c : c) : 0;
                d->out.data[((size_t)y * w + x) * ch + c] = sample8(&r.image->comps[k], x, y, w, h);
            }
    report->width = (int32_t)w;
    report->height = (int32_t)h;
    report->outStreamSize = (uint64_t)w * h * ch;
    report->dwtType = (int32_t)tile->tccp_info[0].qmfbid;
    report->mctType = tile->mct ? (tile->tccp_info[0].qmfbid == 1 ? 1 : 2) : 0;
    report->progressionType = tile->prg;
    report->resolutionLevels = (int32_t)numres;
    report->cbX = 1 << tile->tccp_info[0].cblkw;
    report->cbY = 1 << tile->tccp_info[0].cblkh;
    report->tilesX = (int32_t)r.cstr->tw;
    report->tilesY = (int32_t)r.cstr->th;
    report->tileCount = report->tilesX * report->tilesY;
    close_reader(&r);
    return FAST_OK;
}
