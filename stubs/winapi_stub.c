/*
 * Stand-in, not a driver: it takes the place of Windows' setupapi.dll, hid.dll and kernel32.dll
 * and of the USB boards behind them, so that the program's own device code (DeviceCollection,
 * Hid_3410collection, Hid_3210collection, HidInstance, Hid_3x10device) runs unchanged under Mono
 * on Linux. It exports only the calls that code makes.
 *
 * Four HID devices stand under the HID interface class GUID: two TUSB3410 bridge boards, an
 * ordinary HID keyboard that CreateFile refuses, and a TUSB3210 bridge board. Each bridge board
 * answers the HID I2C-bridge commands with a 32 KiB EEPROM (erased to FF) at I2C address 0xA0.
 * Disconnect and force firmware execution detach a board: it leaves the next enumeration and its
 * open handles fail. StubReplugAll (for tests only) plugs every board in again, erased.
 * Windows' last error is errno; strings are 8-bit. One line per command goes to stderr.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

typedef struct { DWORD cbSize; GUID InterfaceClassGuid; DWORD Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { DWORD cbSize; GUID ClassGuid; DWORD DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;
typedef struct {
    int16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength;
    int16_t Reserved[17];
    int16_t Counts[10];
} HIDP_CAPS;

#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define ERROR_TIMEOUT 1460
#define ERROR_INVALID_USER_BUFFER 1784
#define CR_SUCCESS 0x00
#define CR_NO_SUCH_DEVNODE 0x0D
#define CR_BUFFER_SMALL 0x1A
#define HIDP_STATUS_SUCCESS 0x00110000
#define HIDP_STATUS_INVALID_PREPARSED_DATA 0xC0110001
#define DIGCF_PRESENT 0x02
#define DIGCF_DEVICEINTERFACE 0x10
#define SPDRP_DEVICEDESC 0x00
#define SPDRP_CLASS 0x07
#define SPDRP_DRIVER 0x09

#define REPORT_LEN 65            /* report ID + 64 bytes, for input and output reports */
#define FEATURE_LEN 3
#define EEPROM_SIZE 0x8000
#define EEPROM_I2C_ADDRESS 0xA0
#define HANDLE_BASE 0x20000      /* far above any file descriptor Mono hands out */
#define PREPARSED_BASE 0x30000
#define MAX_HANDLES 4096

/* Device tree: HID interface 20+i -> USB device 10+i -> root hub 2 -> host controller 1. */
#define DEVINST_CONTROLLER 1
#define DEVINST_HUB 2
#define DEVINST_USB 10
#define DEVINST_HID 20

/* Commands and status codes of the I2C-bridge firmware, as Hid_3x10device sends and reads them. */
enum { CMD_FW_VERSION = 1, CMD_BUS_SPEED = 2, CMD_DISCONNECT = 7, CMD_FORCE_FW_EXEC = 8,
       CMD_READ_EEPROM = 0xA0, CMD_WRITE_EEPROM = 0xA1 };
enum { I2C_NO_ERROR = 0, I2C_RW_NEXT_DATA = 1, I2C_ADDR_ERROR = 3, I2C_RW_INVALID = 4 };

static const GUID HID_INTERFACE_GUID =
    { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
static const GUID HIDCLASS_SETUP_GUID =
    { 0x745A17A0, 0x74D3, 0x11D0, { 0xB6, 0xFE, 0x00, 0xA0, 0xC9, 0x0F, 0x57, 0xDA } };

static const char *CONTROLLER_ID = "PCI\\VEN_8086&DEV_A36D&SUBSYS_00000000&REV_10\\3&11583659&0&A0";
static const char *HUB_ID = "USB\\ROOT_HUB30\\4&2A5E1B8C&0&0";

struct board {
    const char *name, *path, *hid_id, *usb_id, *description, *driver;
    int bridge;                          /* 0: an ordinary HID device that CreateFile refuses */
    unsigned char feature[FEATURE_LEN];
    unsigned char fw_major, fw_minor;
    int attached, bus_400k;
    int op, remaining;                   /* EEPROM transfer under way: its command and bytes left */
    unsigned addr;
    unsigned char reply[REPORT_LEN];
    int reply_ready;
    unsigned char eeprom[EEPROM_SIZE];
};

static struct board boards[] = {
    { "TUSB3410 bridge 1", "\\\\?\\hid#vid_0451&pid_3410#6&2b7c5d1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
      "HID\\VID_0451&PID_3410\\6&2B7C5D1&0&0000", "USB\\VID_0451&PID_3410\\5&1D0E4F2&0&1",
      "USB Input Device", "{745a17a0-74d3-11d0-b6fe-00a0c90f57da}\\0000", 1, { 0x00, 0xEB, 0xEB }, 1, 0x05 },
    { "keyboard", "\\\\?\\hid#vid_046d&pid_c31c&mi_00#7&3a1f22c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
      "HID\\VID_046D&PID_C31C&MI_00\\7&3A1F22C&0&0000", "USB\\VID_046D&PID_C31C\\5&1D0E4F2&0&2",
      "HID Keyboard Device", "{745a17a0-74d3-11d0-b6fe-00a0c90f57da}\\0001", 0, { 0 }, 0, 0 },
    { "TUSB3410 bridge 2", "\\\\?\\hid#vid_0451&pid_3410#6&9e40a17&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
      "HID\\VID_0451&PID_3410\\6&9E40A17&0&0000", "USB\\VID_0451&PID_3410\\5&1D0E4F2&0&3",
      "USB Input Device", "{745a17a0-74d3-11d0-b6fe-00a0c90f57da}\\0002", 1, { 0x00, 0x21, 0x34 }, 1, 0x10 },
    { "TUSB3210 bridge", "\\\\?\\hid#vid_0451&pid_3210#6&51c3e02&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
      "HID\\VID_0451&PID_3210\\6&51C3E02&0&0000", "USB\\VID_0451&PID_3210\\5&1D0E4F2&0&4",
      "USB Input Device", "{745a17a0-74d3-11d0-b6fe-00a0c90f57da}\\0003", 1, { 0x00, 0xEB, 0x32 }, 2, 0x03 },
};
#define BOARD_COUNT ((int)(sizeof boards / sizeof boards[0]))

static int handle_board[MAX_HANDLES]; /* board index + 1 of each handle; 0 when it failed */
static int handle_count;
static int initialised;

struct device_set { int count; int board[BOARD_COUNT]; };

static void plug_in(struct board *b)
{
    b->attached = 1;
    b->bus_400k = 0;
    b->op = 0;
    b->reply_ready = 0;
    memset(b->eeprom, 0xFF, EEPROM_SIZE);
}

static void init(void)
{
    if (!initialised) {
        for (int i = 0; i < BOARD_COUNT; i++)
            plug_in(&boards[i]);
        initialised = 1;
    }
}

static BOOL fail(int error)
{
    errno = error;
    return 0;
}

/* The board behind an open handle, or NULL (with the last error set) for a dead one. */
static struct board *board_of(intptr_t handle)
{
    init();
    intptr_t slot = handle - HANDLE_BASE;
    if (slot < 0 || slot >= handle_count) {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    if (handle_board[slot] == 0) {
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return NULL;
    }
    return &boards[handle_board[slot] - 1];
}

static void detach(struct board *b)
{
    b->attached = 0;
    for (int i = 0; i < handle_count; i++)
        if (handle_board[i] == b - boards + 1)
            handle_board[i] = 0;
}

static int board_of_devinst(DWORD dev)
{
    init();
    int i = (int)dev - DEVINST_HID;
    return i >= 0 && i < BOARD_COUNT && boards[i].attached ? i : -1;
}

static int copy_string(const char *s, char *buf, DWORD size, DWORD *required)
{
    DWORD need = (DWORD)strlen(s) + 1;
    if (required)
        *required = need;
    if (buf == NULL || size < need)
        return 0;
    memcpy(buf, s, need);
    return 1;
}

/* ---- setupapi.dll ---- */

intptr_t SetupDiGetClassDevs(const GUID *guid, void *enumerator, void *parent, DWORD flags)
{
    init();
    if (!(flags & DIGCF_DEVICEINTERFACE) || guid == NULL) {
        errno = ERROR_INVALID_PARAMETER;
        return -1;
    }
    struct device_set *set = calloc(1, sizeof *set);
    if (memcmp(guid, &HID_INTERFACE_GUID, sizeof(GUID)) == 0)
        for (int i = 0; i < BOARD_COUNT; i++)
            if (boards[i].attached || !(flags & DIGCF_PRESENT))
                set->board[set->count++] = i;
    return (intptr_t)set;
}

BOOL SetupDiEnumDeviceInterfaces(intptr_t set_handle, void *info, const GUID *guid, DWORD index,
                                 SP_DEVICE_INTERFACE_DATA *data)
{
    struct device_set *set = (struct device_set *)set_handle;
    if (data->cbSize != sizeof *data)
        return fail(ERROR_INVALID_USER_BUFFER);
    if (memcmp(guid, &HID_INTERFACE_GUID, sizeof(GUID)) != 0 || index >= (DWORD)set->count)
        return fail(ERROR_NO_MORE_ITEMS);
    data->InterfaceClassGuid = HID_INTERFACE_GUID;
    data->Flags = 1;                                    /* SPINT_ACTIVE */
    data->Reserved = (uintptr_t)set->board[index] + 1;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetail(intptr_t set_handle, SP_DEVICE_INTERFACE_DATA *data, void *detail,
                                     DWORD size, DWORD *required, SP_DEVINFO_DATA *info)
{
    if (data->cbSize != sizeof *data || data->Reserved == 0)
        return fail(ERROR_INVALID_PARAMETER);
    const struct board *b = &boards[data->Reserved - 1];
    DWORD need = 4 + (DWORD)strlen(b->path) + 1;
    if (required)
        *required = need;
    if (info) {
        if (info->cbSize != sizeof *info)
            return fail(ERROR_INVALID_USER_BUFFER);
        info->ClassGuid = HIDCLASS_SETUP_GUID;
        info->DevInst = DEVINST_HID + (DWORD)(b - boards);
        info->Reserved = 0;
    }
    if (detail == NULL || size < need)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    /* cbSize is the fixed part of SP_DEVICE_INTERFACE_DETAIL_DATA_A: 5 on 32-bit, 8 on 64-bit. */
    if (*(DWORD *)detail != (sizeof(void *) == 4 ? 5 : 8))
        return fail(ERROR_INVALID_USER_BUFFER);
    strcpy((char *)detail + 4, b->path);
    return 1;
}

BOOL SetupDiGetDeviceRegistryProperty(intptr_t set_handle, SP_DEVINFO_DATA *info, DWORD property,
                                      DWORD *type, char *buffer, DWORD size, DWORD *required)
{
    int i = board_of_devinst(info->DevInst);
    if (i < 0)
        return fail(ERROR_INVALID_DATA);
    const char *value = property == SPDRP_DEVICEDESC ? boards[i].description
                      : property == SPDRP_CLASS ? "HIDClass"
                      : property == SPDRP_DRIVER ? boards[i].driver : NULL;
    if (value == NULL)
        return fail(ERROR_INVALID_DATA);               /* a property the device lacks */
    if (type)
        *type = 1;                                      /* REG_SZ */
    return copy_string(value, buffer, size, required) ? 1 : fail(ERROR_INSUFFICIENT_BUFFER);
}

DWORD CM_Get_Parent(DWORD *parent, DWORD dev, DWORD flags)
{
    init();
    *parent = 0;
    if (dev >= DEVINST_HID && board_of_devinst(dev) >= 0)
        *parent = dev - DEVINST_HID + DEVINST_USB;
    else if (dev >= DEVINST_USB && dev < DEVINST_USB + BOARD_COUNT && boards[dev - DEVINST_USB].attached)
        *parent = DEVINST_HUB;
    else if (dev == DEVINST_HUB)
        *parent = DEVINST_CONTROLLER;
    return *parent ? CR_SUCCESS : CR_NO_SUCH_DEVNODE;
}

DWORD CM_Get_Device_ID(DWORD dev, char *buffer, DWORD length, DWORD flags)
{
    init();
    const char *id = NULL;
    if (dev == DEVINST_CONTROLLER)
        id = CONTROLLER_ID;
    else if (dev == DEVINST_HUB)
        id = HUB_ID;
    else if (dev >= DEVINST_USB && dev < DEVINST_USB + BOARD_COUNT && boards[dev - DEVINST_USB].attached)
        id = boards[dev - DEVINST_USB].usb_id;
    else if (board_of_devinst(dev) >= 0)
        id = boards[dev - DEVINST_HID].hid_id;
    if (id == NULL)
        return CR_NO_SUCH_DEVNODE;
    return copy_string(id, buffer, length, NULL) ? CR_SUCCESS : CR_BUFFER_SMALL;
}

/* ---- the bridge firmware ---- */

/* One EEPROM report: the first carries the header (status I2C_RW_NEXT_DATA, I2C address, length,
 * big-endian address) and up to 58 bytes; each follow-up carries up to 62 bytes after command and
 * status. A read reply carries up to 62 bytes after command and status. */
static void eeprom_report(struct board *b, const unsigned char *r)
{
    unsigned char cmd = r[1];
    const unsigned char *data;
    int room;

    b->reply[2] = I2C_RW_INVALID;
    if (r[2] == I2C_RW_NEXT_DATA) {
        if (r[3] != EEPROM_I2C_ADDRESS) {
            b->op = 0;
            b->reply[2] = I2C_ADDR_ERROR;
            fprintf(stderr, "stub: %s: EEPROM %s at I2C address 0x%02X: no answer\n",
                    b->name, cmd == CMD_WRITE_EEPROM ? "write" : "read", r[3]);
            return;
        }
        b->op = cmd;
        b->remaining = r[4];
        b->addr = (unsigned)(r[5] << 8 | r[6]);
        data = r + 7;
        room = REPORT_LEN - 7;
    } else if (b->op == cmd) {
        data = r + 3;
        room = REPORT_LEN - 3;
    } else {
        fprintf(stderr, "stub: %s: EEPROM follow-up report with no transfer under way\n", b->name);
        return;
    }

    if (cmd == CMD_READ_EEPROM)
        room = REPORT_LEN - 3;                          /* the reply's room after command and status */
    int n = b->remaining < room ? b->remaining : room;
    if (cmd == CMD_WRITE_EEPROM) {
        for (int i = 0; i < n; i++)
            b->eeprom[(b->addr + i) % EEPROM_SIZE] = data[i];
    } else {
        for (int i = 0; i < n; i++)
            b->reply[3 + i] = b->eeprom[(b->addr + i) % EEPROM_SIZE];
    }
    fprintf(stderr, "stub: %s: EEPROM %s %d bytes at 0x%04X, %d left\n", b->name,
            cmd == CMD_WRITE_EEPROM ? "write" : "read", n, b->addr, b->remaining - n);
    b->addr += n;
    b->remaining -= n;
    b->reply[2] = b->remaining > 0 ? I2C_RW_NEXT_DATA : I2C_NO_ERROR;
    if (b->remaining == 0)
        b->op = 0;
}

static BOOL output_report(intptr_t handle, const unsigned char *r, DWORD length)
{
    struct board *b = board_of(handle);
    if (b == NULL)
        return 0;
    if (length != REPORT_LEN || r[0] != 0)
        return fail(ERROR_INVALID_PARAMETER);

    memset(b->reply, 0, REPORT_LEN);
    b->reply[1] = r[1];
    b->reply_ready = 0;
    switch (r[1]) {
    case CMD_FW_VERSION:
        b->reply[2] = b->fw_major;
        b->reply[3] = b->fw_minor;
        b->reply_ready = 1;
        fprintf(stderr, "stub: %s: firmware version %X.%02X\n", b->name, b->fw_major, b->fw_minor);
        break;
    case CMD_BUS_SPEED:
        b->bus_400k = r[2] == 1;
        fprintf(stderr, "stub: %s: I2C bus speed %s kHz\n", b->name, b->bus_400k ? "400" : "100");
        break;
    case CMD_READ_EEPROM:
    case CMD_WRITE_EEPROM:
        eeprom_report(b, r);
        b->reply_ready = 1;
        break;
    case CMD_DISCONNECT:
    case CMD_FORCE_FW_EXEC:
        fprintf(stderr, "stub: %s: %s, detached\n", b->name,
                r[1] == CMD_DISCONNECT ? "disconnect" : "force firmware execution");
        detach(b);
        break;
    default:
        fprintf(stderr, "stub: %s: unknown command 0x%02X ignored\n", b->name, r[1]);
        break;
    }
    return 1;
}

static BOOL input_report(intptr_t handle, unsigned char *r, DWORD length)
{
    struct board *b = board_of(handle);
    if (b == NULL)
        return 0;
    if (length < REPORT_LEN)
        return fail(ERROR_INVALID_USER_BUFFER);
    if (!b->reply_ready)
        return fail(ERROR_TIMEOUT);
    memcpy(r, b->reply, REPORT_LEN);
    b->reply_ready = 0;
    return 1;
}

/* ---- hid.dll ---- */

void HidD_GetHidGuid(GUID *guid)
{
    *guid = HID_INTERFACE_GUID;
}

BOOL HidD_GetPreparsedData(intptr_t handle, intptr_t *preparsed)
{
    struct board *b = board_of(handle);
    if (b == NULL)
        return 0;
    *preparsed = PREPARSED_BASE + (b - boards);
    return 1;
}

BOOL HidD_FreePreparsedData(intptr_t preparsed)
{
    return preparsed >= PREPARSED_BASE && preparsed < PREPARSED_BASE + BOARD_COUNT ? 1 : fail(ERROR_INVALID_PARAMETER);
}

DWORD HidP_GetCaps(intptr_t preparsed, HIDP_CAPS *caps)
{
    if (preparsed < PREPARSED_BASE || preparsed >= PREPARSED_BASE + BOARD_COUNT)
        return HIDP_STATUS_INVALID_PREPARSED_DATA;
    memset(caps, 0, sizeof *caps);
    caps->Usage = 1;
    caps->UsagePage = (int16_t)0xFF00;                  /* vendor defined */
    caps->InputReportByteLength = REPORT_LEN;
    caps->OutputReportByteLength = REPORT_LEN;
    caps->FeatureReportByteLength = FEATURE_LEN;
    return HIDP_STATUS_SUCCESS;
}

BOOL HidD_GetFeature(intptr_t handle, unsigned char *buffer, DWORD length)
{
    struct board *b = board_of(handle);
    if (b == NULL)
        return 0;
    if (length < FEATURE_LEN || buffer[0] != 0)
        return fail(ERROR_INVALID_PARAMETER);
    memcpy(buffer, b->feature, FEATURE_LEN);
    return 1;
}

BOOL HidD_SetOutputReport(intptr_t handle, const unsigned char *buffer, DWORD length)
{
    return output_report(handle, buffer, length);
}

BOOL HidD_GetInputReport(intptr_t handle, unsigned char *buffer, DWORD length)
{
    return input_report(handle, buffer, length);
}

/* ---- kernel32.dll ---- */

intptr_t CreateFile(const char *name, DWORD access, DWORD share, void *security, DWORD disposition,
                    DWORD flags, void *template_file)
{
    init();
    for (int i = 0; i < BOARD_COUNT; i++) {
        if (boards[i].attached && strcmp(name, boards[i].path) == 0) {
            if (!boards[i].bridge) {
                errno = ERROR_ACCESS_DENIED;            /* as Windows does for a keyboard */
                return -1;
            }
            if (handle_count == MAX_HANDLES) {
                errno = ERROR_INVALID_HANDLE;
                return -1;
            }
            handle_board[handle_count] = i + 1;
            return HANDLE_BASE + handle_count++;
        }
    }
    errno = 2;                                          /* ERROR_FILE_NOT_FOUND */
    return -1;
}

BOOL WriteFile(intptr_t handle, const unsigned char *buffer, DWORD length, DWORD *written, void *overlapped)
{
    *written = 0;
    if (!output_report(handle, buffer, length))
        return 0;
    *written = length;
    return 1;
}

BOOL ReadFile(intptr_t handle, unsigned char *buffer, DWORD length, DWORD *read, void *overlapped)
{
    *read = 0;
    if (!input_report(handle, buffer, length))
        return 0;
    *read = REPORT_LEN;
    return 1;
}

/* ---- for tests only ---- */

void StubReplugAll(void)
{
    init();
    for (int i = 0; i < BOARD_COUNT; i++)
        plug_in(&boards[i]);
    fprintf(stderr, "stub: every board plugged in again, EEPROMs erased\n");
}
