/*
 * Stand-in for a VeldaNix PC/SC reader (the USB device behind the PC/SC service): a reader driver
 * (IFD handler) for pcsc-lite's pcscd that answers the escape commands MultiConf's ReaderPcsc
 * sends through SCardControl (version, VID/PID, serial number, register write/erase/read, soft
 * reset). A DEVICENAME containing "core" makes a SpringCore reader (PID 7261, 16-bit registers,
 * 5882/5881, reset 8E), any other a SpringProx reader (PID 72A1, 8-bit registers, 580D/580E,
 * reset 9FDEADDEAD). Its registers are kept in memory and written after every change to
 * "<DEVICENAME>.regs" ("XXXX=HEX" lines) so they can be read back.
 * A card lies on the reader while "<DEVICENAME>.card" exists: an NFC Forum Type 2 tag (NTAG-like),
 * one 4-byte page per line in hex, read and written through the PC/SC storage card commands
 * FF CA (UID), FF B0 (read binary) and FF D6 (update binary, whole pages).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <PCSC/ifdhandler.h>

#define MAX_READERS 16
#define MAX_REGS 1024
#define MAX_VALUE 256

struct reg { int id; int len; unsigned char value[MAX_VALUE]; };
struct reader { int used; DWORD lun; int core; char path[512]; int count; struct reg regs[MAX_REGS]; int resets; };
static struct reader readers[MAX_READERS];

/* the slot of a reader is found by its Lun; a new Lun takes a free slot */
static struct reader *R(DWORD Lun)
{
    for (int i = 0; i < MAX_READERS; i++) if (readers[i].used && readers[i].lun == Lun) return &readers[i];
    for (int i = 0; i < MAX_READERS; i++) if (!readers[i].used) { readers[i].lun = Lun; return &readers[i]; }
    return &readers[0];
}

static void save(struct reader *r)
{
    char name[600];
    snprintf(name, sizeof name, "%s.regs", r->path);
    FILE *f = fopen(name, "w");
    if (!f) return;
    fprintf(f, "# %s, resets=%d\n", r->core ? "SpringCore" : "SpringProx", r->resets);
    for (int i = 0; i < r->count; i++) {
        fprintf(f, r->core ? "%04X=" : "%02X=", r->regs[i].id);
        for (int j = 0; j < r->regs[i].len; j++) fprintf(f, "%02X", r->regs[i].value[j]);
        fprintf(f, "\n");
    }
    fclose(f);
}

static struct reg *find(struct reader *r, int id)
{
    for (int i = 0; i < r->count; i++) if (r->regs[i].id == id) return &r->regs[i];
    return NULL;
}

/* an empty value erases the register */
static int store(struct reader *r, int id, const unsigned char *v, int len)
{
    struct reg *g = find(r, id);
    if (len > MAX_VALUE) return 0;
    if (len == 0) {
        if (g) *g = r->regs[--r->count];
    } else {
        if (!g) {
            if (r->count >= MAX_REGS) return 0;
            g = &r->regs[r->count++];
            g->id = id;
        }
        memcpy(g->value, v, len);
        g->len = len;
    }
    save(r);
    return 1;
}

static DWORD text(PUCHAR rx, DWORD max, const char *s)
{
    DWORD n = strlen(s);
    if (n + 1 > max) return 0;
    rx[0] = 0;
    memcpy(rx + 1, s, n);
    return n + 1;
}

/* the card: pages of 4 bytes; returns the number of pages, -1 when there is no card */
#define MAX_PAGES 256
static int card_load(struct reader *r, unsigned char mem[MAX_PAGES * 4])
{
    char name[600], line[64];
    snprintf(name, sizeof name, "%s.card", r->path);
    FILE *f = fopen(name, "r");
    if (!f) return -1;
    int n = 0;
    while (n < MAX_PAGES && fgets(line, sizeof line, f)) {
        unsigned int b[4];
        if (sscanf(line, "%2x%2x%2x%2x", &b[0], &b[1], &b[2], &b[3]) != 4) continue;
        for (int i = 0; i < 4; i++) mem[n * 4 + i] = (unsigned char)b[i];
        n++;
    }
    fclose(f);
    return n;
}

static void card_save(struct reader *r, const unsigned char *mem, int pages)
{
    char name[600];
    snprintf(name, sizeof name, "%s.card", r->path);
    FILE *f = fopen(name, "w");
    if (!f) return;
    for (int p = 0; p < pages; p++) fprintf(f, "%02X%02X%02X%02X\n", mem[p * 4], mem[p * 4 + 1], mem[p * 4 + 2], mem[p * 4 + 3]);
    fclose(f);
}

/* a contactless storage card as PC/SC part 3 shows it, protocol T=1 */
static const unsigned char card_atr[] = { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03, 0x00, 0x03, 0x00, 0x00, 0x00, 0x00, 0x68 };

RESPONSECODE IFDHCreateChannelByName(DWORD Lun, LPSTR DeviceName)
{
    struct reader *r = R(Lun);
    memset(r, 0, sizeof *r);
    r->used = 1;
    r->lun = Lun;
    fprintf(stderr, "veldanix sim: reader %s on Lun %lX\n", DeviceName, (unsigned long)Lun);
    r->core = strstr(DeviceName, "core") != NULL;
    snprintf(r->path, sizeof r->path, "%s", DeviceName);
    save(r);
    return IFD_SUCCESS;
}

RESPONSECODE IFDHCreateChannel(DWORD Lun, DWORD Channel)
{
    return IFDHCreateChannelByName(Lun, "/tmp/veldanix-pcsc-reader");
}

RESPONSECODE IFDHCloseChannel(DWORD Lun) { R(Lun)->used = 0; return IFD_SUCCESS; }

RESPONSECODE IFDHGetCapabilities(DWORD Lun, DWORD Tag, PDWORD Length, PUCHAR Value)
{
    switch (Tag) {
    case TAG_IFD_SLOTS_NUMBER: case TAG_IFD_SIMULTANEOUS_ACCESS:
        if (*Length < 1) return IFD_ERROR_INSUFFICIENT_BUFFER;
        *Length = 1; Value[0] = 1; return IFD_SUCCESS;
    case TAG_IFD_ATR: {
        unsigned char mem[MAX_PAGES * 4];
        if (card_load(R(Lun), mem) < 0 || *Length < sizeof card_atr) { *Length = 0; return IFD_SUCCESS; }
        memcpy(Value, card_atr, sizeof card_atr); *Length = sizeof card_atr; return IFD_SUCCESS; }
    }
    return IFD_ERROR_TAG;
}

RESPONSECODE IFDHSetCapabilities(DWORD Lun, DWORD Tag, DWORD Length, PUCHAR Value) { return IFD_NOT_SUPPORTED; }
RESPONSECODE IFDHSetProtocolParameters(DWORD Lun, DWORD Protocol, UCHAR Flags, UCHAR PTS1, UCHAR PTS2, UCHAR PTS3) { return IFD_NOT_SUPPORTED; }
RESPONSECODE IFDHPowerICC(DWORD Lun, DWORD Action, PUCHAR Atr, PDWORD AtrLength)
{
    unsigned char mem[MAX_PAGES * 4];
    *AtrLength = 0;
    if (card_load(R(Lun), mem) < 0) return IFD_ERROR_POWER_ACTION;
    if (Action == IFD_POWER_DOWN) return IFD_SUCCESS;
    memcpy(Atr, card_atr, sizeof card_atr);
    *AtrLength = sizeof card_atr;
    return IFD_SUCCESS;
}

static DWORD sw(PUCHAR rx, DWORD n, unsigned char sw1, unsigned char sw2) { rx[n] = sw1; rx[n + 1] = sw2; return n + 2; }

RESPONSECODE IFDHTransmitToICC(DWORD Lun, SCARD_IO_HEADER SendPci, PUCHAR tx, DWORD txl, PUCHAR rx, PDWORD rxl, PSCARD_IO_HEADER RecvPci)
{
    struct reader *r = R(Lun);
    unsigned char mem[MAX_PAGES * 4];
    int pages = card_load(r, mem);
    DWORD max = *rxl;
    *rxl = 0;
    if (pages < 0) return IFD_ICC_NOT_PRESENT;
    if (max < 2 || txl < 4) { if (max >= 2) *rxl = sw(rx, 0, 0x67, 0x00); return IFD_SUCCESS; }
    if (tx[0] != 0xFF) { *rxl = sw(rx, 0, 0x6E, 0x00); return IFD_SUCCESS; }
    int page = tx[3];
    switch (tx[1]) {
    case 0xCA:                                   /* FF CA 00 00 Le: the 7-byte UID */
        if (max < 9) { *rxl = sw(rx, 0, 0x6C, 0x07); break; }
        memcpy(rx, mem, 3); memcpy(rx + 3, mem + 4, 4);
        *rxl = sw(rx, 7, 0x90, 0x00);
        break;
    case 0xB0: {                                 /* FF B0 00 pp Le: read from page pp */
        int len = txl >= 5 ? tx[4] : 16;
        if (len == 0) len = 256;
        if (page * 4 + len > pages * 4 || (DWORD)len + 2 > max) { *rxl = sw(rx, 0, 0x6B, 0x00); break; }
        memcpy(rx, mem + page * 4, len);
        *rxl = sw(rx, len, 0x90, 0x00);
        break; }
    case 0xD6: {                                 /* FF D6 00 pp Lc data: write whole pages */
        int len = txl >= 5 ? tx[4] : 0;
        if (len == 0 || len % 4 || txl != (DWORD)(5 + len) || page < 2 || page * 4 + len > pages * 4) { *rxl = sw(rx, 0, 0x6B, 0x00); break; }
        memcpy(mem + page * 4, tx + 5, len);
        card_save(r, mem, pages);
        *rxl = sw(rx, 0, 0x90, 0x00);
        break; }
    default:
        *rxl = sw(rx, 0, 0x6D, 0x00);
    }
    return IFD_SUCCESS;
}

RESPONSECODE IFDHICCPresence(DWORD Lun)
{
    unsigned char mem[MAX_PAGES * 4];
    return card_load(R(Lun), mem) < 0 ? IFD_ICC_NOT_PRESENT : IFD_ICC_PRESENT;
}

/* Every answer starts with a status byte: 00 done, 01 refused. */
RESPONSECODE IFDHControl(DWORD Lun, DWORD Code, PUCHAR tx, DWORD txl, PUCHAR rx, DWORD rxmax, LPDWORD rxl)
{
    struct reader *r = R(Lun);
    *rxl = 0;
    if (rxmax < 1) return IFD_ERROR_INSUFFICIENT_BUFFER;
    rx[0] = 1; *rxl = 1;

    if ((!r->core && txl == 5 && tx[0] == 0x9F && tx[1] == 0xDE && tx[2] == 0xAD && tx[3] == 0xDE && tx[4] == 0xAD) ||
        (r->core && txl == 1 && tx[0] == 0x8E)) {
        r->resets++; save(r); rx[0] = 0; return IFD_SUCCESS;
    }
    if (txl < 2 || tx[0] != 0x58) return IFD_SUCCESS;

    switch (tx[1]) {
    case 0x20:                                   /* 5820 ii: get info */
        if (txl != 3) break;
        if (tx[2] == 0x04) *rxl = text(rx, rxmax, r->core ? "1C347261" : "1C3472A1");
        else if (tx[2] == 0x05) *rxl = text(rx, rxmax, r->core ? "2.13" : "1.128");
        else if (tx[2] == 0x03) *rxl = text(rx, rxmax, r->core ? "SIMCORE01" : "SIMPROX01");
        if (*rxl == 0) { rx[0] = 1; *rxl = 1; }
        break;
    case 0x1E: case 0x1C:                        /* LED / buzzer settings */
        rx[0] = 0; break;
    case 0x0D:                                   /* 580D rr [value]: write/erase 8-bit register */
        if (!r->core && txl >= 3 && store(r, tx[2], tx + 3, txl - 3)) rx[0] = 0;
        break;
    case 0x0E:                                   /* 580E rr: read */
        if (!r->core && txl == 3) {
            struct reg *g = find(r, tx[2]);
            if (g && (DWORD)g->len + 1 <= rxmax) { rx[0] = 0; memcpy(rx + 1, g->value, g->len); *rxl = g->len + 1; }
        }
        break;
    case 0x82:                                   /* 5882 rrrr [value]: write/erase 16-bit register */
        if (r->core && txl >= 4 && store(r, (tx[2] << 8) | tx[3], tx + 4, txl - 4)) rx[0] = 0;
        break;
    case 0x81:                                   /* 5881 rrrr: read */
        if (r->core && txl == 4) {
            struct reg *g = find(r, (tx[2] << 8) | tx[3]);
            if (g && (DWORD)g->len + 1 <= rxmax) { rx[0] = 0; memcpy(rx + 1, g->value, g->len); *rxl = g->len + 1; }
        }
        break;
    }
    return IFD_SUCCESS;
}
