/*
 * Writes a map SD card image for the card stand-in (libnmnative.so), with the records the
 * program reads (offsets and checksum rules as NmNativeIF.cs and NmMapSDInfo.cs read them).
 *
 * mkcard IMAGE MODEL SERIAL IDCODE PACKAGE [-p ID:VER]... [-i MAPID] [-a MAPID] [-d MAPID]
 *        [-s INIT,BASE,DIFF] [-m D1,D2,D3,D4,D5,D6] [-b]
 *   MODEL    8 characters: two letters, four digits, two letters (AB1234CD)
 *   SERIAL   8 digits (BCD), IDCODE 8 digits (BCD), PACKAGE 8 digits (BCD) or FFFFFFFF
 *   -p       a program module: 2-character ID and 3-character version (repeat, up to 30)
 *   -i/-a/-d the 16-character map IDs of the INITMPID/ALLMAPID/DIFMAPID records
 *   -s       SMD key 1 versions, yyyymmdd each (default 00000000)
 *   -m       the six MUIF dates (activate, free, paid, web, web admin, market start)
 *   -b       break the MINF checksum
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <unistd.h>

#define SECTOR_SIZE 512
static const int program_pos[30] = { 70, 124, 130, 136, 142, 148, 154, 160, 166, 172,
                                     178, 184, 190, 196, 202, 208, 214, 220, 226, 232,
                                     238, 244, 250, 256, 262, 268, 286, 304, 310, 328 };

static uint32_t le32(const unsigned char *p)
{
    return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

static void put_le32(unsigned char *p, uint32_t v)
{
    p[0] = (unsigned char)v; p[1] = (unsigned char)(v >> 8);
    p[2] = (unsigned char)(v >> 16); p[3] = (unsigned char)(v >> 24);
}

static void bcd(unsigned char *dst, const char *digits)
{
    int i;
    if (strlen(digits) != 8) {
        fprintf(stderr, "mkcard: '%s' must be 8 digits\n", digits);
        exit(2);
    }
    for (i = 0; i < 4; i++)
        dst[i] = (unsigned char)strtoul((char[]){ digits[2 * i], digits[2 * i + 1], 0 }, NULL, 16);
}

static void write_sector(FILE *f, int sector, const unsigned char *buf, int size)
{
    if (fseeko(f, (off_t)sector * SECTOR_SIZE, SEEK_SET) != 0 || fwrite(buf, 1, (size_t)size, f) != (size_t)size) {
        perror("mkcard");
        exit(1);
    }
}

static void map_id(FILE *f, int sector, const char *signature, const char *id)
{
    unsigned char rec[SECTOR_SIZE] = { 0 };
    uint32_t sum = 0;
    int i;
    if (strlen(id) != 16) {
        fprintf(stderr, "mkcard: map ID '%s' must be 16 characters\n", id);
        exit(2);
    }
    memcpy(rec, signature, 8);
    memcpy(rec + 16, id, 16);
    for (i = 0; i < 32; i += 4)
        sum += le32(rec + i);
    put_le32(rec + 32, sum);
    write_sector(f, sector, rec, SECTOR_SIZE);
}

int main(int argc, char **argv)
{
    unsigned char minf[SECTOR_SIZE] = { 0 }, mui[SECTOR_SIZE] = { 0 }, smd[44], sig[SECTOR_SIZE] = { 0 };
    const char *init = NULL, *all = NULL, *dif = NULL, *smdvers = "00000000,00000000,00000000";
    const char *dates = "20120101,20120101,20120101,20120101,20120101,20120101";
    int programs = 0, broken = 0, opt, i;
    uint32_t sum = 0;
    FILE *f;

    while ((opt = getopt(argc, argv, "p:i:a:d:s:m:b")) != -1) {
        switch (opt) {
        case 'p':
            if (programs == 30 || strlen(optarg) != 6 || optarg[2] != ':') {
                fprintf(stderr, "mkcard: -p takes ID:VER (2 and 3 characters), at most 30\n");
                return 2;
            }
            memcpy(minf + program_pos[programs], optarg, 2);
            memcpy(minf + program_pos[programs] + 2, optarg + 3, 3);
            programs++;
            break;
        case 'i': init = optarg; break;
        case 'a': all = optarg; break;
        case 'd': dif = optarg; break;
        case 's': smdvers = optarg; break;
        case 'm': dates = optarg; break;
        case 'b': broken = 1; break;
        default: return 2;
        }
    }
    if (argc - optind != 5 || strlen(argv[optind + 1]) != 8) {
        fprintf(stderr, "usage: mkcard IMAGE MODEL SERIAL IDCODE PACKAGE [options] (see the source's top)\n");
        return 2;
    }

    /* MINF: machine info at sector 800784 */
    memcpy(minf, "MINF", 4);
    memcpy(minf + 16, argv[optind + 1], 8);
    bcd(minf + 24, argv[optind + 2]);
    bcd(minf + 28, argv[optind + 3]);
    bcd(minf + 58, argv[optind + 4]);
    for (i = 0; i < 352; i += 4)
        if (i != 4)
            sum += le32(minf + i);
    put_le32(minf + 4, sum + (uint32_t)broken);

    /* MUIF: six dates, checksum@176 over words 0, 16-20, 32-36, ... 128-132 and 144-172 */
    memcpy(mui, "MUIF", 4);
    if (strlen(dates) != 53) {
        fprintf(stderr, "mkcard: -m takes six yyyymmdd dates separated by commas\n");
        return 2;
    }
    for (i = 0; i < 6; i++)
        memcpy(mui + 16 + 16 * i, dates + 9 * i, 8);
    sum = 0;
    for (i = 0; i < 176; i += 4)
        if (!((0 < i && i < 16) || (i < 144 && i % 16 >= 8)))
            sum += le32(mui + i);
    put_le32(mui + 176, sum);

    /* SMD key 1: bySearchBase, bySearchMake, byMapOrg, byMapUpdateBase, byMapUpdate, byCddb */
    if (strlen(smdvers) != 26) {
        fprintf(stderr, "mkcard: -s takes INIT,BASE,DIFF as yyyymmdd\n");
        return 2;
    }
    memset(smd, '0', sizeof smd);
    memcpy(smd + 16, smdvers, 8);
    memcpy(smd + 24, smdvers + 9, 8);
    memcpy(smd + 32, smdvers + 18, 8);

    f = fopen(argv[optind], "wb");
    if (f == NULL) {
        perror(argv[optind]);
        return 1;
    }
    memcpy(sig, "DRAMERIO ID", 11);
    write_sector(f, 2, sig, SECTOR_SIZE);
    write_sector(f, 800784, minf, SECTOR_SIZE);
    write_sector(f, 800788, mui, SECTOR_SIZE);
    write_sector(f, 800789, mui, SECTOR_SIZE);
    if (init) map_id(f, 800791, "INITMPID", init);
    if (all) map_id(f, 800793, "ALLMAPID", all);
    if (dif) map_id(f, 800795, "DIFMAPID", dif);
    write_sector(f, 800801, smd, sizeof smd);     /* the stand-in keeps SMD key k at 800800 + k */
    if (ftruncate(fileno(f), (off_t)800802 * SECTOR_SIZE) != 0 || fclose(f) != 0) {
        perror(argv[optind]);
        return 1;
    }
    return 0;
}
