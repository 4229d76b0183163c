/*
 * Stand-in for the board's native HAL, HifInterface.dll, which CommonInterface calls through
 * DllImport. There is no board here: target memory, IO space, interface memory and PCI
 * configuration space are separate byte stores that keep what is written (unwritten bytes read 0),
 * port 80 is IO byte 0x80, and every access fails while no interface is open.
 * The build compiles it with gcc into HifInterface.dll.so, the name .NET looks for on Linux.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define PAGE_SIZE 4096
#define BUCKETS 256
#define MAX_DEVICES 64

typedef struct page
{
    uint64_t base;
    struct page *next;
    unsigned char data[PAGE_SIZE];
} page;

typedef struct
{
    page *buckets[BUCKETS];
} store;

static store targetMemory, targetIO, interfaceMemory, pciConfig;
static int interfaceOpen;
static char deviceNames[MAX_DEVICES][256];
static int deviceCount;

static page *find_page(store *s, uint64_t base, int create)
{
    page **bucket = &s->buckets[(base / PAGE_SIZE) % BUCKETS];
    page *p;
    for (p = *bucket; p != NULL; p = p->next)
    {
        if (p->base == base)
            return p;
    }
    if (!create)
        return NULL;
    p = calloc(1, sizeof(page));
    if (p == NULL)
        return NULL;
    p->base = base;
    p->next = *bucket;
    *bucket = p;
    return p;
}

/* Copies size bytes between buffer and the store at address; returns 0 while closed. */
static int transfer(store *s, unsigned char *buffer, uint32_t size, uint64_t address, int write)
{
    uint32_t i;
    if (!interfaceOpen || buffer == NULL)
        return 0;
    for (i = 0; i < size; i++)
    {
        uint64_t a = address + i;
        page *p = find_page(s, a - a % PAGE_SIZE, write);
        if (write)
        {
            if (p == NULL)
                return 0;
            p->data[a % PAGE_SIZE] = buffer[i];
        }
        else
        {
            buffer[i] = p != NULL ? p->data[a % PAGE_SIZE] : 0;
        }
    }
    return 1;
}

static uint64_t pci_address(uint32_t bus, uint32_t device, uint32_t function, uint32_t offset)
{
    return ((uint64_t)bus << 20) + ((uint64_t)device << 15) + ((uint64_t)function << 12) + offset;
}

int OpenInterface(int interfaceNumber, char *pathToIni)
{
    (void)interfaceNumber;
    (void)pathToIni;
    interfaceOpen = 1;
    return 0;
}

void CloseInterface(void)
{
    interfaceOpen = 0;
}

int WriteTargetMemory(void *buffer, unsigned char unitMode, uint32_t size, uint64_t address, int verify)
{
    (void)unitMode;
    (void)verify;
    return transfer(&targetMemory, buffer, size, address, 1);
}

int ReadTargetMemory(void *buffer, unsigned char unitMode, uint32_t size, uint64_t address)
{
    (void)unitMode;
    return transfer(&targetMemory, buffer, size, address, 0);
}

int WriteTargetIO(void *buffer, unsigned char unitMode, uint32_t size, uint64_t address, int verify)
{
    (void)unitMode;
    (void)verify;
    return transfer(&targetIO, buffer, size, address, 1);
}

int ReadTargetIO(void *buffer, unsigned char unitMode, uint32_t size, uint64_t address)
{
    (void)unitMode;
    return transfer(&targetIO, buffer, size, address, 0);
}

int WriteInterfaceMemory(void *buffer, uint32_t size, uint64_t address)
{
    return transfer(&interfaceMemory, buffer, size, address, 1);
}

int ReadInterfaceMemory(void *buffer, uint32_t size, uint64_t address)
{
    return transfer(&interfaceMemory, buffer, size, address, 0);
}

int WritePciCfgMemory(void *buffer, uint32_t bus, uint32_t device, uint32_t function, uint32_t offset, uint32_t size)
{
    return transfer(&pciConfig, buffer, size, pci_address(bus, device, function, offset), 1);
}

int ReadPciCfgMemory(void *buffer, uint32_t bus, uint32_t device, uint32_t function, uint32_t offset, uint32_t size)
{
    return transfer(&pciConfig, buffer, size, pci_address(bus, device, function, offset), 0);
}

int WritePort80(unsigned char data)
{
    return transfer(&targetIO, &data, 1, 0x80, 1);
}

int ReadPort80(unsigned char *data)
{
    return transfer(&targetIO, data, 1, 0x80, 0);
}

/* "GetBaseAddress" gives each device name its own base address, the same one on every call. */
int InterfaceControl(char *command, char *device, uint64_t *value, uint32_t paramSize)
{
    int i;
    if (command == NULL || device == NULL || value == NULL || paramSize < sizeof(uint64_t) ||
        strcmp(command, "GetBaseAddress") != 0)
        return 0;
    for (i = 0; i < deviceCount; i++)
    {
        if (strcmp(deviceNames[i], device) == 0)
            break;
    }
    if (i == deviceCount)
    {
        if (deviceCount == MAX_DEVICES)
            return 0;
        strncpy(deviceNames[deviceCount], device, sizeof(deviceNames[0]) - 1);
        deviceCount++;
    }
    *value = 0xD0000000ULL + (uint64_t)i * 0x100000ULL;
    return 1;
}
