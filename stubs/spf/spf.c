/* Stand-in for libspf.so, the telegram library that the Android head's SPF.ProtocolHelper imports: telegrams in a format of its own. */
/*
 * Telegram format (this stand-in's own; all lengths one byte):
 *
 *   request   kind, index low, index high, rd, n, data[n], check
 *               kind 1 = read table, 2 = write table; rd 1 = the reply carries data
 *               CreateRDTableTelegram: kind 1, rd 1, n 0
 *               CreateWRTableTelegram: kind 2, rd 0
 *               WR_RD_Table:           kind 2, rd as given (the data selects what is read back)
 *   reply     status, n, payload[n], check
 *               status 0 = done; else the device's error code, with n 0
 *   check     XOR of all bytes before it
 *
 * On the wire each telegram is COBS-coded (no 0x00 inside, one code byte more) and ended by one
 * 0x00. A reply is at least 3 bytes, so its frame is at least 4 bytes before the 0x00. Telegrams
 * stay under 250 bytes (the callers' buffers), so no COBS block reaches 254 bytes.
 *
 * ReadTelegram gives a reply's payload and its length (0 for a bare acknowledgement). A device
 * error comes back as the two bytes 0x00, code. A reply that is cut gives 0x00, 0x88 (data size)
 * and one with a wrong check 0x00, 0x81 (checksum): error replies to the app, never an empty
 * answer.
 *
 * ReadRequest and CreateReply are the device side, for the controller stand-in in stubs/TerminalIO.
 */
#include <stdint.h>
#include <string.h>

#define KIND_READ 1
#define KIND_WRITE 2
#define ERR_CHECKSUM 0x81
#define ERR_DATASIZE 0x88

/* Codes n bytes into out and ends them with 0x00; gives the frame's length with that 0x00. */
static int cobs_encode(const uint8_t *in, int n, uint8_t *out)
{
    int code_at = 0, o = 1;
    uint8_t code = 1;
    for (int i = 0; i < n; i++) {
        if (in[i] == 0) {
            out[code_at] = code;
            code_at = o++;
            code = 1;
        } else {
            out[o++] = in[i];
            code++;
        }
    }
    out[code_at] = code;
    out[o++] = 0;
    return o;
}

/* Decodes a frame (a 0x00 at its end is dropped); gives the length, or -1 if the frame is cut. */
static int cobs_decode(const uint8_t *in, int n, uint8_t *out)
{
    int o = 0, i = 0;
    if (n > 0 && in[n - 1] == 0)
        n--;
    while (i < n) {
        int code = in[i++];
        if (code == 0 || i + code - 1 > n)
            return -1;
        for (int k = 1; k < code; k++)
            out[o++] = in[i++];
        if (i < n)
            out[o++] = 0;
    }
    return o;
}

/* head, data and the check byte, coded into frame; gives the frame's length. */
static int telegram(const uint8_t *head, int head_n, const uint8_t *data, int n, uint8_t *frame)
{
    uint8_t raw[256];
    uint8_t check = 0;
    memcpy(raw, head, head_n);
    memcpy(raw + head_n, data, n);
    for (int i = 0; i < head_n + n; i++)
        check ^= raw[i];
    raw[head_n + n] = check;
    return cobs_encode(raw, head_n + n + 1, frame);
}

static void request(uint16_t index, uint8_t kind, uint8_t rd, const uint8_t *data, uint8_t n,
                    uint8_t *len_out, uint8_t *tel_out)
{
    uint8_t head[5] = { kind, index & 0xFF, index >> 8, rd, n };
    len_out[0] = (uint8_t)telegram(head, 5, data, n, tel_out);
}

/* Decodes frame into raw and checks its check byte: 0 if good, else the error code. */
static int decode(const uint8_t *flen, const uint8_t *frame, uint8_t *raw, int head_n, int *n)
{
    uint8_t check = 0;
    *n = cobs_decode(frame, flen[0], raw);
    if (*n < head_n + 1 || *n != raw[head_n - 1] + head_n + 1)
        return ERR_DATASIZE;
    for (int i = 0; i < *n; i++)
        check ^= raw[i];
    return check == 0 ? 0 : ERR_CHECKSUM;
}

void CreateRDTableTelegram(uint16_t index, uint8_t *len_out, uint8_t *tel_out)
{
    request(index, KIND_READ, 1, (const uint8_t *)"", 0, len_out, tel_out);
}

void CreateWRTableTelegram(uint16_t index, const uint8_t *dlen, const uint8_t *wdata,
                           uint8_t *len_out, uint8_t *tel_out)
{
    request(index, KIND_WRITE, 0, wdata, dlen[0], len_out, tel_out);
}

/* In place: buf holds len[0] bytes of data on entry and the telegram on return. */
void WR_RD_Table(uint16_t index, uint8_t rdfunk, uint8_t *len, uint8_t *buf)
{
    uint8_t data[256];
    memcpy(data, buf, len[0]);
    request(index, KIND_WRITE, rdfunk, data, len[0], len, buf);
}

void ReadTelegram(const uint8_t *flen, const uint8_t *frame, uint8_t *len_out, uint8_t *payload_out)
{
    uint8_t raw[256];
    int n;
    int error = decode(flen, frame, raw, 2, &n);
    if (error == 0 && raw[0] == 0) {
        memcpy(payload_out, raw + 2, raw[1]);
        len_out[0] = raw[1];
        return;
    }
    payload_out[0] = 0x00;
    payload_out[1] = error != 0 ? error : raw[0];
    len_out[0] = 2;
}

/* Device side: reads a request into head (kind, index low, index high, rd) and its data; 0 if refused. */
int ReadRequest(const uint8_t *flen, const uint8_t *frame, uint8_t *head, uint8_t *len_out, uint8_t *data_out)
{
    uint8_t raw[256];
    int n;
    if (decode(flen, frame, raw, 5, &n) != 0)
        return 0;
    memcpy(head, raw, 4);
    memcpy(data_out, raw + 5, raw[4]);
    len_out[0] = raw[4];
    return 1;
}

/* Device side: a reply with status (0 = done, else an error code) and dlen[0] bytes of data. */
void CreateReply(uint8_t status, const uint8_t *dlen, const uint8_t *data, uint8_t *len_out, uint8_t *tel_out)
{
    uint8_t head[2] = { status, dlen[0] };
    len_out[0] = (uint8_t)telegram(head, 2, data, dlen[0], tel_out);
}
