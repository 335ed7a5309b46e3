/*
 * Stand-in for the port-I/O driver library behind gb_outpd and gb_inpd (NativeYcc.dll on
 * Windows, libNativeYcc.so here). It implements PCI configuration mechanism #1 over a
 * simulated configuration space: a dword written to port 0xCF8 selects enable bit, bus,
 * device, function and register, and a read of port 0xCFC returns that register. The space
 * holds the cards of the ADL stand-in: the two AMD cards and the non-AMD adapter. An absent
 * device reads as all ones, as on a real bus.
 */
#include <stdint.h>

typedef struct { int bus, dev, fn; uint32_t ids, class_rev, subsys; } Function;

/* Vendor and device id (0x00), class code and revision (0x08), subsystem (0x2C). */
static const Function functions[] = {
    { 3, 0, 0, 0x67191002, 0x03000002, 0x31601682 },
    { 4, 0, 0, 0x67981002, 0x03000000, 0x30001002 },
    { 0, 2, 0, 0x01628086, 0x03000009, 0x21F617AA },
};

static uint32_t config_address;

static uint32_t read_config(uint32_t address)
{
    int bus = (address >> 16) & 0xFF, dev = (address >> 11) & 0x1F, fn = (address >> 8) & 0x07, reg = address & 0xFC;
    if (!(address & 0x80000000u)) return 0xFFFFFFFFu;
    for (unsigned i = 0; i < sizeof functions / sizeof functions[0]; i++) {
        const Function *f = &functions[i];
        if (f->bus != bus || f->dev != dev || f->fn != fn) continue;
        switch (reg) {
            case 0x00: return f->ids;
            case 0x08: return f->class_rev;
            case 0x2C: return f->subsys;
            default: return 0;
        }
    }
    return 0xFFFFFFFFu;
}

void gb_outpd(uint16_t port, uint32_t dword)
{
    if (port == 0xCF8) config_address = dword;
}

uint32_t gb_inpd(uint16_t port)
{
    if (port == 0xCF8) return config_address;
    if (port == 0xCFC) return read_config(config_address);
    return 0xFFFFFFFFu;
}
