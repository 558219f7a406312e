/*
 * Stand-in for the reader template engine library (IWM2_DLL.dll, MultiConf.Classes.Iwm2OnPcsc):
 * it runs a reader's card templates on a card in a PC/SC reader, as the reader firmware would,
 * and reports the output line through the onRead callback (status 0: a template matched, 1: no
 * template matched, -1: no card / PC/SC error), every APDU as text through onTrace.
 * The configuration is the reader's registers (setConfig, loadConfigFile: "HH=HEX" lines);
 * template t (1..4) parameter p is register t*16+p, parameter 0 the LKL (group and value):
 *   FF any card, 01 ISO 14443-A: the card's UID. Parameter 1: bits 7-6 byte order (10, 11:
 *     reversed), bit 5 padding right, low nibble the format: hex 0F actual length, 01/03/05/02/
 *     04/06/08/09/0A/0B 4/5/7/8/10/11/16/20/24/32 bytes; decimal 0E actual, 00 10 digits from 4
 *     bytes, 0C/0D 12/13 digits from 5 bytes. Parameter 2 a prefix, parameter 3 bytes skipped.
 *   28 UltraLight / NTAG data: parameter 3 = page, byte offset; parameter 1 the format as above,
 *     or bits 7-6 = 01: text of (low nibble, 0 = 16) characters.
 * Build: gcc -shared -fPIC -I/usr/include/PCSC -o bin/libiwm2_engine.so iwm2_engine.c -lpcsclite
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <winscard.h>

typedef void (*cb_read)(short status, const char *line);
typedef void (*cb_trace)(unsigned char c);

static unsigned char cfg[256][256];
static int cfg_len[256];
static cb_read on_read;
static cb_trace on_trace;

void clearConfig(void) { memset(cfg_len, 0, sizeof cfg_len); }
void init(void) { clearConfig(); }
const char *getVersion(void) { return "IWM2 template engine stand-in 1.0"; }
void onRead(cb_read cb) { on_read = cb; }
void onTrace(cb_trace cb) { on_trace = cb; }

void setConfig(unsigned char addr, const unsigned char *value, unsigned char len)
{
    memcpy(cfg[addr], value, len);
    cfg_len[addr] = len;
}

void loadConfigFile(const char *path)
{
    FILE *f = fopen(path, "r");
    char line[1024];
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        unsigned int addr, b;
        char *p = strchr(line, '=');
        unsigned char v[256];
        int n = 0;
        if (!p || sscanf(line, "%x", &addr) != 1 || addr > 255) continue;
        for (p++; n < 255 && sscanf(p, "%2x", &b) == 1; p += 2) v[n++] = (unsigned char)b;
        setConfig((unsigned char)addr, v, (unsigned char)n);
    }
    fclose(f);
}

static void trace(const char *dir, const unsigned char *b, DWORD n)
{
    char text[600];
    int k = snprintf(text, sizeof text, "%s", dir);
    for (DWORD i = 0; i < n && k < 590; i++) k += snprintf(text + k, sizeof text - k, "%02X", b[i]);
    snprintf(text + k, sizeof text - k, "\n");
    if (on_trace) for (char *c = text; *c; c++) on_trace((unsigned char)*c);
}

static void report(short status, const char *line) { if (on_read) on_read(status, line); }

/* the data of the card's answer (status 9000), its length; -1 on failure */
static int apdu(SCARDHANDLE card, DWORD protocol, const unsigned char *cmd, DWORD len, unsigned char *out)
{
    unsigned char rx[258];
    DWORD rxl = sizeof rx;
    trace("> ", cmd, len);
    if (SCardTransmit(card, protocol == SCARD_PROTOCOL_T1 ? SCARD_PCI_T1 : SCARD_PCI_T0, cmd, len, NULL, rx, &rxl) != SCARD_S_SUCCESS) return -1;
    trace("< ", rx, rxl);
    if (rxl < 2 || rx[rxl - 2] != 0x90 || rx[rxl - 1] != 0x00) return -1;
    memcpy(out, rx, rxl - 2);
    return (int)rxl - 2;
}

/* data as the format nibble (and byte order / padding bits of fmt) says */
static void format(unsigned char fmt, const unsigned char *data, int n, char *out, size_t max)
{
    static const int hex_sizes[16] = { 0, 4, 8, 5, 10, 7, 11, -1, 16, 20, 24, 32, 0, 0, 0, -1 };
    unsigned char b[64];
    int code = fmt & 0x0F;
    if (n > 32) n = 32;
    for (int i = 0; i < n; i++) b[i] = (fmt & 0x80) ? data[n - 1 - i] : data[i];
    if (code == 0x00 || code == 0x0C || code == 0x0D || code == 0x0E) {
        int bytes = code == 0x00 ? 4 : code == 0x0E ? n : 5, digits = code == 0x00 ? 10 : code == 0x0C ? 12 : code == 0x0D ? 13 : 0;
        unsigned long long v = 0;
        if (bytes > 8) bytes = 8;
        for (int i = (n > bytes ? n - bytes : 0); i < n; i++) v = (v << 8) | b[i];
        snprintf(out, max, "%0*llu", digits, v);
        return;
    }
    int size = hex_sizes[code] > 0 ? hex_sizes[code] : n, k = 0;
    unsigned char p[64] = { 0 };
    if (size > 32) size = 32;
    int copy = n < size ? n : size;
    if (fmt & 0x20) memcpy(p, b, copy);                            /* padding right */
    else memcpy(p + size - copy, b + (n > size ? n - size : 0), copy);
    for (int i = 0; i < size && k + 3 < (int)max; i++) k += snprintf(out + k, max - k, "%02X", p[i]);
}

static int run_template(int t, SCARDHANDLE card, DWORD protocol, char *line, size_t max)
{
    unsigned char lkl = cfg_len[t * 16] ? cfg[t * 16][0] : 0, fmt = cfg_len[t * 16 + 1] ? cfg[t * 16 + 1][0] : 0;
    unsigned char data[64];
    char text[200];
    int n;
    if (lkl == 0xFF || lkl == 0x01) {
        static const unsigned char get_uid[] = { 0xFF, 0xCA, 0x00, 0x00, 0x00 };
        if ((n = apdu(card, protocol, get_uid, sizeof get_uid, data)) <= 0) return 0;
        int skip = cfg_len[t * 16 + 3] ? cfg[t * 16 + 3][0] : 0;
        if (skip >= n) return 0;
        format(fmt, data + skip, n - skip, text, sizeof text);
        snprintf(line, max, "%.*s%s", cfg_len[t * 16 + 2], (const char *)cfg[t * 16 + 2], text);
        return 1;
    }
    if (lkl == 0x28 && cfg_len[t * 16 + 3] >= 2) {
        unsigned char read[] = { 0xFF, 0xB0, 0x00, cfg[t * 16 + 3][0], 0x10 };
        int offset = cfg[t * 16 + 3][1];
        if ((n = apdu(card, protocol, read, sizeof read, data)) <= offset) return 0;
        if ((fmt & 0xC0) == 0x40) {
            int len = (fmt & 0x0F) ? (fmt & 0x0F) : 16;
            if (len > n - offset) len = n - offset;
            snprintf(line, max, "%.*s", len, (const char *)data + offset);
        } else {
            format(fmt, data + offset, n - offset, line, max);
        }
        return 1;
    }
    return 0;
}

void readCard(SCARDHANDLE card)
{
    DWORD protocol = 0, state, atr_len = 64, name_len = 0;
    unsigned char atr[64];
    char line[256];
    if (SCardStatus(card, NULL, &name_len, &state, &protocol, atr, &atr_len) != SCARD_S_SUCCESS) {
        report(-1, "No card");
        return;
    }
    for (int t = 1; t <= 4; t++)
        if (run_template(t, card, protocol, line, sizeof line)) {
            report(0, line);
            return;
        }
    report(1, "No template matches the card");
}

void readCardOnReader(const char *reader)
{
    SCARDCONTEXT ctx;
    SCARDHANDLE card;
    DWORD protocol;
    if (SCardEstablishContext(SCARD_SCOPE_SYSTEM, NULL, NULL, &ctx) != SCARD_S_SUCCESS) {
        report(-1, "No PC/SC service");
        return;
    }
    if (SCardConnect(ctx, reader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, &card, &protocol) != SCARD_S_SUCCESS)
        report(-1, "No card");
    else {
        readCard(card);
        SCardDisconnect(card, SCARD_LEAVE_CARD);
    }
    SCardReleaseContext(ctx);
}
