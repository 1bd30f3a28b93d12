/*
 * Stand-in for the map SD card device (card reader driver "nmnative.dll", the map update
 * module "MUM.dll" and the two kernel32 calls the program makes).  Built with gcc into
 * libnmnative.so.  The card is an image file of 512-byte sectors named by the environment
 * variable NMNATIVE_CARD; with no variable or no file, no card is inserted.  Every drive
 * character reaches that one card.  Return codes: 0 success, positive values errors.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <time.h>
#include <sys/stat.h>
#include <sys/types.h>

#define SECTOR_SIZE 512
#define SMD_SECTOR 800800      /* this stand-in keeps SMD key k at sector SMD_SECTOR + k */
#define SMD_SIZE 44
#define MPD_SECTOR 800775
#define ALLMAPID_SECTOR 800793
#define DIFMAPID_SECTOR 800795

enum { ERR_NO_CARD = 1, ERR_IO = 2, ERR_PARAM = 3, ERR_CANCEL = 4, ERR_STATE = 5 };

/* ---- the card image ---- */

static ino_t rejected_ino;
static struct timespec rejected_mtime;
static int rejected;

static const char *card_path(void)
{
    const char *path = getenv("NMNATIVE_CARD");
    struct stat st;
    if (path == NULL || *path == '\0' || stat(path, &st) != 0)
        return NULL;
    /* SdReject: the card stays removed until the image changes */
    if (rejected && st.st_ino == rejected_ino && st.st_mtim.tv_sec == rejected_mtime.tv_sec
        && st.st_mtim.tv_nsec == rejected_mtime.tv_nsec)
        return NULL;
    return path;
}

static int card_io(int write, int sector, int start, int size, unsigned char *buf)
{
    const char *path = card_path();
    FILE *f;
    size_t done;
    if (path == NULL)
        return ERR_NO_CARD;
    if (sector < 0 || start < 0 || size < 0 || start + size > SECTOR_SIZE || buf == NULL)
        return ERR_PARAM;
    f = fopen(path, write ? "r+b" : "rb");
    if (f == NULL)
        return ERR_IO;
    if (fseeko(f, (off_t)sector * SECTOR_SIZE + start, SEEK_SET) != 0) {
        fclose(f);
        return ERR_IO;
    }
    if (write) {
        done = fwrite(buf, 1, (size_t)size, f);
    } else {
        done = fread(buf, 1, (size_t)size, f);
        if (done < (size_t)size) {      /* past the end of a sparse image: zeros */
            memset(buf + done, 0, (size_t)size - done);
            done = (size_t)size;
        }
    }
    if (fclose(f) != 0 || done != (size_t)size)
        return ERR_IO;
    return 0;
}

/* div 0: the whole sector; div 1: size bytes at start */
int ReadSector(char drive, int div, int sector, int start, int size, unsigned char *buf)
{
    (void)drive;
    return div == 0 ? card_io(0, sector, 0, SECTOR_SIZE, buf) : card_io(0, sector, start, size, buf);
}

int WriteSector(char drive, int div, int sector, int start, int size, unsigned char *buf)
{
    (void)drive;
    return div == 0 ? card_io(1, sector, 0, SECTOR_SIZE, buf) : card_io(1, sector, start, size, buf);
}

/* PSEC_MPD: Type@0, Kind@4, Update@8; kept at sector 800775 bytes 16, 32 and 48 */
unsigned int UpdateMap(char drive, const uint32_t *mpd)
{
    int rc;
    (void)drive;
    if (mpd == NULL)
        return ERR_PARAM;
    rc = card_io(1, MPD_SECTOR, 16, 4, (unsigned char *)&mpd[0]);
    if (rc == 0) rc = card_io(1, MPD_SECTOR, 32, 4, (unsigned char *)&mpd[1]);
    if (rc == 0) rc = card_io(1, MPD_SECTOR, 48, 4, (unsigned char *)&mpd[2]);
    return (unsigned int)rc;
}

int SdReject(char drive)
{
    const char *path = card_path();
    struct stat st;
    (void)drive;
    if (path == NULL || stat(path, &st) != 0)
        return -1;
    rejected = 1;
    rejected_ino = st.st_ino;
    rejected_mtime = st.st_mtim;
    return 0;
}

unsigned int ReadSMD(char drive, unsigned char *smd, unsigned int key)
{
    (void)drive;
    return (unsigned int)card_io(0, SMD_SECTOR + (int)key, 0, SMD_SIZE, smd);
}

unsigned int WriteSMD(char drive, unsigned char *smd, unsigned int key)
{
    (void)drive;
    return (unsigned int)card_io(1, SMD_SECTOR + (int)key, 0, SMD_SIZE, smd);
}

/* ---- files on the card: Windows paths ("X:\DBDIR\") as this machine's paths ---- */

static void to_local_path(const char *in, char *out, size_t outsize)
{
    size_t i;
    for (i = 0; in[i] != '\0' && i + 1 < outsize; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = '\0';
}

static void make_dirs(char *path)
{
    char *p;
    for (p = path + 1; *p; p++) {
        if (*p == '/') {
            *p = '\0';
            mkdir(path, 0777);
            *p = '/';
        }
    }
}

unsigned int Map_CreateFile(const char *dbdir)
{
    char path[1024];
    FILE *f;
    if (dbdir == NULL)
        return ERR_PARAM;
    to_local_path(dbdir, path, sizeof path - 8);
    if (path[0] != '\0' && path[strlen(path) - 1] != '/')
        strcat(path, "/");
    strcat(path, "EDMMAP");
    make_dirs(path);
    f = fopen(path, "wb");
    if (f == NULL)
        return ERR_IO;
    fclose(f);
    return 0;
}

/* ---- the map update module ---- */

typedef struct { uint32_t status; int32_t progressNum; int32_t progressAllNum; } T_MUM_UPDSTATUS;
typedef int (*cancel_fn)(void);
typedef void (*progress_fn)(void *);

#pragma pack(push, 1)
typedef struct {
    char mapDirPath[256]; int32_t mapVersion; char naviId[12]; int32_t updDataNum;
    char cicDirPath[256]; char updDataDirPath[256]; char licenceKey[16];
} PREIN;
typedef struct {
    char cicDirPath[256]; char updDataDirPath[256]; char licenceKey[16];
    int32_t dataTypeIdNum; int32_t dataTypeIdList[10]; int32_t baseInfo; int32_t makeInfo;
} UPDIN;
typedef struct {
    uint32_t result; char id[16]; int32_t baseVer; int32_t updVer; int32_t updBbaseInfo; int32_t updMakeInfo;
} UPDOUT;
#pragma pack(pop)

static int mum_ready;
static cancel_fn mum_cancel;
static progress_fn mum_progress;
static T_MUM_UPDSTATUS mum_status;
static char mum_card_dir[256];      /* the card's map folder that Map_Pre was given */

static void report(uint32_t status, int done, int all)
{
    mum_status.status = status;
    mum_status.progressNum = done;
    mum_status.progressAllNum = all;
    if (mum_progress != NULL)
        mum_progress(&mum_status);
}

unsigned int Map_Init(int isErr, const char *tmpDir, cancel_fn cancel, progress_fn progress)
{
    (void)isErr;
    if (tmpDir == NULL || *tmpDir == '\0')
        return ERR_PARAM;
    mum_cancel = cancel;
    mum_progress = progress;
    memset(&mum_status, 0, sizeof mum_status);
    mum_ready = 1;
    return 0;
}

unsigned int MUM_Initialize(int isErr, const char *tmpDir, cancel_fn cancel, progress_fn progress)
{
    return Map_Init(isErr, tmpDir, cancel, progress);
}

unsigned int Map_Finalize(int isErr)
{
    (void)isErr;
    mum_ready = 0;
    mum_cancel = NULL;
    mum_progress = NULL;
    return 0;
}

static int field_set(const char *field, size_t size)
{
    size_t i;
    for (i = 0; i < size; i++)
        if (field[i] != '\0')
            return 1;
    return 0;
}

static int dir_exists(const char *winpath)
{
    char path[1024];
    struct stat st;
    to_local_path(winpath, path, sizeof path);
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

unsigned int Map_Pre(const PREIN *in, uint32_t *result)
{
    if (!mum_ready)
        return ERR_STATE;
    if (in == NULL || result == NULL || in->updDataNum < 1 || !field_set(in->naviId, 12)
        || !field_set(in->licenceKey, 16) || !dir_exists(in->cicDirPath) || !dir_exists(in->updDataDirPath))
        return ERR_PARAM;
    if (card_path() == NULL)
        return ERR_NO_CARD;
    memcpy(mum_card_dir, in->mapDirPath, sizeof mum_card_dir);
    report(1, 1, 1);
    *result = 0;
    return 0;
}

static void put_le32(unsigned char *p, uint32_t v)
{
    p[0] = (unsigned char)v; p[1] = (unsigned char)(v >> 8);
    p[2] = (unsigned char)(v >> 16); p[3] = (unsigned char)(v >> 24);
}

/* a map ID record: signature[8]@0, map ID[16]@16, checksum@32 = sum of the LE words 0..28 */
static int write_map_id(int sector, const char *signature, const char *id)
{
    unsigned char rec[SECTOR_SIZE];
    uint32_t sum = 0;
    int i;
    memset(rec, 0, sizeof rec);
    memcpy(rec, signature, 8);
    memcpy(rec + 16, id, 16);
    for (i = 0; i < 32; i += 4)
        sum += (uint32_t)rec[i] | (uint32_t)rec[i + 1] << 8 | (uint32_t)rec[i + 2] << 16 | (uint32_t)rec[i + 3] << 24;
    put_le32(rec + 32, sum);
    return card_io(1, sector, 0, SECTOR_SIZE, rec);
}

/* The update data folder is named after the map ID (16 characters; characters 11-13 "013" full,
 * "003" difference; characters 3-10 its date yyyymmdd).  The card is recorded as updated:
 * the map ID record and the SMD key 1 versions. */
unsigned int Map_Up(const UPDIN *in, UPDOUT *out)
{
    char path[256], id[17], date[9];
    const char *name;
    unsigned char smd[SMD_SIZE];
    int full, rc;
    if (!mum_ready || mum_card_dir[0] == '\0')
        return ERR_STATE;
    if (in == NULL || out == NULL || !field_set(in->licenceKey, 16) || in->dataTypeIdNum < 0
        || in->dataTypeIdNum > 10 || !dir_exists(in->updDataDirPath))
        return ERR_PARAM;
    to_local_path(in->updDataDirPath, path, sizeof path);
    while (strlen(path) > 1 && path[strlen(path) - 1] == '/')
        path[strlen(path) - 1] = '\0';
    name = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
    if (strlen(name) < 16)
        return ERR_PARAM;
    memcpy(id, name, 16);
    id[16] = '\0';
    full = strncmp(id + 10, "013", 3) == 0;
    if (!full && strncmp(id + 10, "003", 3) != 0)
        return ERR_PARAM;
    memcpy(date, id + 2, 8);
    date[8] = '\0';
    report(2, 0, 2);
    if (mum_cancel != NULL && mum_cancel())
        return ERR_CANCEL;

    rc = full ? write_map_id(ALLMAPID_SECTOR, "ALLMAPID", id) : write_map_id(DIFMAPID_SECTOR, "DIFMAPID", id);
    if (rc == 0)
        rc = (int)ReadSMD(0, smd, 1);
    if (rc != 0)
        return (unsigned int)rc;
    memcpy(smd + (full ? 24 : 32), date, 8);          /* byMapUpdateBase or byMapUpdate */
    if (in->makeInfo != 0)
        memcpy(smd + 16, date, 8);                     /* byMapOrg: the city map */
    rc = (int)WriteSMD(0, smd, 1);
    if (rc != 0)
        return (unsigned int)rc;

    memset(out, 0, sizeof *out);
    memcpy(out->id, id, 16);
    out->baseVer = atoi(date);
    out->updVer = atoi(date);
    out->updBbaseInfo = in->baseInfo;
    out->updMakeInfo = in->makeInfo;
    out->result = 0;
    report(2, 2, 2);
    return 0;
}

unsigned int Map_Get(const char *tmpDir, T_MUM_UPDSTATUS *status)
{
    (void)tmpDir;
    if (status == NULL)
        return ERR_PARAM;
    *status = mum_status;
    return 0;
}

unsigned int Map_Clear(const char *tmpDir)
{
    (void)tmpDir;
    memset(&mum_status, 0, sizeof mum_status);
    memset(mum_card_dir, 0, sizeof mum_card_dir);
    return 0;
}

/* ---- kernel32 ---- */

static unsigned int execution_state;
static unsigned int error_mode;

unsigned int SetThreadExecutionState(unsigned int state)
{
    unsigned int old = execution_state;
    execution_state = state;
    return old;
}

unsigned int SetErrorMode(unsigned int mode)
{
    unsigned int old = error_mode;
    error_mode = mode;
    return old;
}
