/*
 * Stand-in for the AMD Display Library (ADL) of the AMD display driver: atiadlxx.dll on
 * Windows, libatiadlxx.so here. It exports the entry points that the ADL class declares, with
 * the SDK's signatures and structure layouts (Windows AdapterInfo).
 *
 * It simulates two AMD cards, one reporting Overdrive 5 and one Overdrive 6, each listed as
 * two logical adapters, plus one non-AMD adapter. The per-adapter calls answer for every
 * listed adapter from the state of its card; only the vendor id tells the non-AMD one apart.
 * Set calls change a card's state and Get calls read it back; values out of range answer
 * ADL_ERR_INVALID_PARAM, and the calls of one Overdrive version answer ADL_ERR_NOT_SUPPORTED
 * on a card of the other. Clocks are in 10 kHz, temperatures in millidegrees Celsius.
 */
#include <stdio.h>
#include <string.h>

#define ADL_OK                      0
#define ADL_ERR_NOT_INIT           -2
#define ADL_ERR_INVALID_PARAM      -3
#define ADL_ERR_INVALID_PARAM_SIZE -4
#define ADL_ERR_INVALID_ADL_IDX    -5
#define ADL_ERR_NOT_SUPPORTED      -8
#define ADL_MAX_PATH              256

typedef void *(*ADL_MAIN_MALLOC_CALLBACK)(int);

typedef struct { int iSize, iAdapterIndex; char strUDID[ADL_MAX_PATH]; int iBusNumber, iDeviceNumber, iFunctionNumber, iVendorID;
    char strAdapterName[ADL_MAX_PATH], strDisplayName[ADL_MAX_PATH]; int iPresent, iExist;
    char strDriverPath[ADL_MAX_PATH], strDriverPathExt[ADL_MAX_PATH], strPNPString[ADL_MAX_PATH]; int iOSDisplayIndex; } AdapterInfo;
typedef struct { int iDisplayLogicalIndex, iDisplayPhysicalIndex, iDisplayLogicalAdapterIndex, iDisplayPhysicalAdapterIndex; } ADLDisplayID;
typedef struct { ADLDisplayID displayID; int iDisplayControllerIndex; char strDisplayName[ADL_MAX_PATH], strDisplayManufacturerName[ADL_MAX_PATH];
    int iDisplayType, iDisplayOutputType, iDisplayConnector, iDisplayInfoMask, iDisplayInfoValue; } ADLDisplayInfo;
typedef struct { int iNumLinkAdapter, iAdaptLink[3]; } ADLCrossfireComb;
typedef struct { int iErrorCode, iState, iSupported; } ADLCrossfireInfo;
typedef struct { int iDefaultClock, iCurrentClock, iMaxClock, iMinClock, iRequestedClock, iStepClock; } ADLODClockSetting;
typedef struct { int iSize, iFlags; ADLODClockSetting sMemoryClock, sEngineClock; } ADLAdapterODClockInfo;
typedef struct { int iSize, iFlags, iMemoryClock, iEngineClock; } ADLAdapterODClockConfig;
typedef struct { int iSize, iTemperature; } ADLTemperature;
typedef struct { int iSize, iFlags, iMinPercent, iMaxPercent, iMinRPM, iMaxRPM; } ADLFanSpeedInfo;
typedef struct { int iSize, iSpeedType, iFanSpeed, iFlags; } ADLFanSpeedValue;
typedef struct { int iSize, iEngineClock, iMemoryClock, iVddc, iActivityPercent, iCurrentPerformanceLevel,
    iCurrentBusSpeed, iCurrentBusLanes, iMaximumBusLanes, iReserved; } ADLPMActivity;
typedef struct { int iMin, iMax, iStep; } ADLODParameterRange;
typedef struct { int iSize, iNumberOfPerformanceLevels, iActivityReportingSupported, iDiscretePerformanceLevels, iReserved;
    ADLODParameterRange sEngineClock, sMemoryClock, sVddc; } ADLODParameters;
typedef struct { int iEngineClock, iMemoryClock, iVddc; } ADLODPerformanceLevel;
typedef struct { int iSize, iReserved; ADLODPerformanceLevel aLevels[1]; } ADLODPerformanceLevels;
typedef struct { int iMinValue, iMaxValue, iStepValue; } ADLPowerControlInfo;
typedef struct { int iMinValue, iMaxValue, iStepValue, iExtValue, iExtMask; } ADLOD6PowerControlInfo;
typedef struct { int iCapabilities, iSupportedStates, iNumberOfPerformanceLevels; ADLODParameterRange sEngineClockRange, sMemoryClockRange;
    int iExtValue, iExtMask; } ADLOD6Capabilities;
typedef struct { int iCapabilities, iSupportedStates; ADLODParameterRange sEngineClockPercent, sMemoryClockPercent, sPowerControlPercent;
    int iExtValue, iExtMask; } ADLOD6CapabilitiesEx;
typedef struct { int iEngineClock, iMemoryClock; } ADLOD6PerformanceLevel;
typedef struct { int iNumberOfPerformanceLevels, iExtValue, iExtMask; ADLOD6PerformanceLevel aLevels[1]; } ADLOD6StateInfo;
typedef struct { int iEngineClockPercent, iMemoryClockPercent, iPowerControlPercent, iExtValue, iExtMask; } ADLOD6StateEx;
typedef struct { int iEngineClock, iMemoryClock, iActivityPercent, iCurrentPerformanceLevel, iCurrentBusSpeed, iCurrentBusLanes,
    iMaximumBusLanes, iExtValue, iExtMask; } ADLOD6CurrentStatus;
typedef struct { int iCapabilities, iFanMinPercent, iFanMaxPercent, iFanMinRPM, iFanMaxRPM, iExtValue, iExtMask; } ADLOD6ThermalControllerCaps;
typedef struct { int iSpeedType, iFanSpeedPercent, iFanSpeedRPM, iExtValue, iExtMask; } ADLOD6FanSpeedInfo;
typedef struct { int iSpeedType, iFanSpeed, iExtValue, iExtMask; } ADLOD6FanSpeedValue;

typedef struct {
    int vendor, device, subsys, rev, bus, dev, od;     /* PCI identity, Overdrive version */
    const char *name;
    int levels;                                        /* performance levels (Overdrive 6: 2) */
    ADLODPerformanceLevel def[3], cur[3];              /* default and current levels */
    ADLODParameterRange eng, mem, vddc, fan;           /* Overdrive ranges; fan in percent */
    int fan_def, fan_now, fan_user, fan_max_rpm;
    ADLPowerControlInfo power; int power_def, power_now;
    int activity, bus_speed, lanes, max_lanes;
    int xfire, xfire_on;                               /* CrossfireX: 0 none, 1 member, 2 master */
    int display_type, output_type, connector;          /* display on the card's first logical adapter */
} Card;

static Card cards[3] = {
    { 0x1002, 0x6719, 0x31601682, 0x02, 3, 0, 5, "AMD Radeon HD 6900 Series", 3,
      { { 25000, 15000, 900 }, { 50000, 125000, 1000 }, { 88000, 137500, 1175 } }, { { 0 } },
      { 15000, 95000, 500 }, { 10000, 150000, 500 }, { 900, 1175, 25 }, { 20, 100, 1 },
      35, 35, 0, 4800, { -20, 20, 1 }, 0, 0, 40, 5000, 16, 16, 2, 1, 3, 4, 2 },
    { 0x1002, 0x6798, 0x30001002, 0x00, 4, 0, 6, "AMD Radeon HD 7900 Series", 2,
      { { 30000, 15000, 0 }, { 92500, 137500, 0 } }, { { 0 } },
      { 15000, 120000, 500 }, { 10000, 157500, 500 }, { 0 }, { 20, 100, 1 },
      30, 30, 0, 3900, { -20, 20, 1 }, 0, 0, 65, 8000, 16, 16, 1, 1, 3, 4, 10 },
    { .vendor = 0x8086, .device = 0x0162, .subsys = 0x21F617AA, .rev = 0x09, .bus = 0, .dev = 2, .od = 5,
      .name = "Intel(R) HD Graphics 4000", .levels = 1 },
};

#define NROWS 5
static const int row_card[NROWS] = { 0, 0, 2, 1, 1 };     /* adapter index -> card */
static ADL_MAIN_MALLOC_CALLBACK g_alloc;

__attribute__((constructor)) static void power_on(void)
{
    for (int i = 0; i < 3; i++) memcpy(cards[i].cur, cards[i].def, sizeof cards[i].def);
}

static Card *card_of(int index) { return (index >= 0 && index < NROWS) ? &cards[row_card[index]] : NULL; }

static int first_row(const Card *c)
{
    int r = 0;
    while (card_of(r) != c) r++;
    return r;
}

#define CARD(version) Card *c = card_of(iAdapterIndex); \
    if (!c) return ADL_ERR_INVALID_ADL_IDX; \
    if ((version) && c->od != (version)) return ADL_ERR_NOT_SUPPORTED

static int in(int v, ADLODParameterRange r) { return v >= r.iMin && v <= r.iMax; }
static int top(const Card *c) { return c->levels - 1; }
static int level_now(const Card *c) { return (c->activity * (c->levels - 1) + 50) / 100; }
static int rpm(const Card *c, int percent) { return percent * c->fan_max_rpm / 100; }
static int percent_of(int v, int base) { return (v - base) * 100 / base; }

/* Load, overclock and power target heat the card; the fan cools it. */
static int temperature(const Card *c)
{
    return 30000 + 300 * c->activity + (c->cur[top(c)].iEngineClock - c->def[top(c)].iEngineClock) / 2
        + 200 * c->power_now - 150 * c->fan_now;
}

static int set_fan(Card *c, int type, int value, int user)
{
    int percent = (type == 2 && c->fan_max_rpm) ? value * 100 / c->fan_max_rpm : value;
    if ((type != 1 && type != 2) || !in(percent, c->fan)) return ADL_ERR_INVALID_PARAM;
    c->fan_now = percent;
    c->fan_user = user;
    return ADL_OK;
}

static int set_power(Card *c, int value)
{
    if (value < c->power.iMinValue || value > c->power.iMaxValue) return ADL_ERR_INVALID_PARAM;
    c->power_now = value;
    return ADL_OK;
}

/* Adapters */

int ADL_Main_Control_Create(ADL_MAIN_MALLOC_CALLBACK callback, int iEnumConnectedAdapters)
{
    if (!callback) return ADL_ERR_INVALID_PARAM;
    g_alloc = callback;
    return ADL_OK;
}

int ADL_Adapter_NumberOfAdapters_Get(int *lpNumAdapters) { *lpNumAdapters = NROWS; return ADL_OK; }

int ADL_Adapter_AdapterInfo_Get(AdapterInfo *lpInfo, int iInputSize)
{
    if (iInputSize < NROWS * (int)sizeof(AdapterInfo)) return ADL_ERR_INVALID_PARAM_SIZE;
    memset(lpInfo, 0, NROWS * sizeof(AdapterInfo));
    for (int i = 0; i < NROWS; i++) {
        const Card *c = card_of(i);
        AdapterInfo *a = &lpInfo[i];
        a->iSize = sizeof *a; a->iAdapterIndex = i; a->iBusNumber = c->bus; a->iDeviceNumber = c->dev;
        a->iVendorID = c->vendor; a->iPresent = a->iExist = 1; a->iOSDisplayIndex = i;
        snprintf(a->strUDID, ADL_MAX_PATH, "PCI_VEN_%04X&DEV_%04X&SUBSYS_%08X&REV_%02X_%d", c->vendor, c->device, c->subsys, c->rev, i);
        snprintf(a->strAdapterName, ADL_MAX_PATH, "%s", c->name);
        snprintf(a->strDisplayName, ADL_MAX_PATH, "\\\\.\\DISPLAY%d", i + 1);
    }
    return ADL_OK;
}

int ADL_Adapter_Active_Get(int iAdapterIndex, int *lpStatus) { CARD(0); *lpStatus = 1; return ADL_OK; }

int ADL_Adapter_ID_Get(int iAdapterIndex, int *lpAdapterID)
{
    CARD(0);
    *lpAdapterID = (c->vendor << 16) | (c->bus << 8) | (c->dev << 3);
    return ADL_OK;
}

int ADL_Overdrive_Caps(int iAdapterIndex, int *iSupported, int *iEnabled, int *iVersion)
{
    CARD(0);
    *iSupported = *iEnabled = (c->od != 0);
    *iVersion = c->od;
    return ADL_OK;
}

/* The one combination of a CrossfireX card links the other members of the chain. */
int ADL_Adapter_Crossfire_Caps(int iAdapterIndex, int *lpPreferred, int *lpNumComb, ADLCrossfireComb **ppCrossfireComb)
{
    CARD(0);
    *lpNumComb = 0;
    *ppCrossfireComb = NULL;
    if (!c->xfire) return ADL_ERR_NOT_SUPPORTED;
    if (!g_alloc) return ADL_ERR_NOT_INIT;
    ADLCrossfireComb *comb = g_alloc(sizeof *comb);
    memset(comb, 0, sizeof *comb);
    for (int i = 0; i < 3; i++)
        if (&cards[i] != c && cards[i].xfire && comb->iNumLinkAdapter < 3)
            comb->iAdaptLink[comb->iNumLinkAdapter++] = first_row(&cards[i]);
    *lpPreferred = 0;
    *lpNumComb = 1;
    *ppCrossfireComb = comb;
    return ADL_OK;
}

/* Answers ADL_ERR_NOT_SUPPORTED, with the chain's state filled in, for an adapter that is not the master. */
int ADL_Adapter_Crossfire_Get(int iAdapterIndex, ADLCrossfireComb *lpCrossfireComb, ADLCrossfireInfo *lpCrossfireInfo)
{
    CARD(0);
    if (lpCrossfireComb->iNumLinkAdapter < 1 || lpCrossfireComb->iNumLinkAdapter > 3) return ADL_ERR_INVALID_PARAM;
    for (int i = 0; i < lpCrossfireComb->iNumLinkAdapter; i++) {
        const Card *link = card_of(lpCrossfireComb->iAdaptLink[i]);
        if (!link || !link->xfire || link == c) return ADL_ERR_INVALID_PARAM;
    }
    lpCrossfireInfo->iErrorCode = 0;
    lpCrossfireInfo->iState = c->xfire_on;
    lpCrossfireInfo->iSupported = (c->xfire != 0);
    return (c->xfire == 2) ? ADL_OK : ADL_ERR_NOT_SUPPORTED;
}

/* One display per logical adapter of the card; only the first logical adapter's is mapped. */
int ADL_Display_DisplayInfo_Get(int iAdapterIndex, int *lpNumDisplays, ADLDisplayInfo **lppInfo, int iForceDetect)
{
    CARD(0);
    if (!g_alloc) return ADL_ERR_NOT_INIT;
    int n = 0, first = first_row(c);
    for (int r = 0; r < NROWS; r++) n += (card_of(r) == c);
    ADLDisplayInfo *list = g_alloc(n * sizeof *list);
    memset(list, 0, n * sizeof *list);
    for (int r = first, k = 0; k < n; r++) {
        if (card_of(r) != c) continue;
        ADLDisplayInfo *d = &list[k];
        d->displayID = (ADLDisplayID){ k, k, r, first };
        d->iDisplayControllerIndex = k;
        snprintf(d->strDisplayName, ADL_MAX_PATH, "DISPLAY%d", r + 1);
        snprintf(d->strDisplayManufacturerName, ADL_MAX_PATH, "%s", "Generic");
        d->iDisplayType = c->display_type; d->iDisplayOutputType = c->output_type; d->iDisplayConnector = c->connector;
        d->iDisplayInfoMask = 3;
        d->iDisplayInfoValue = (r == first) ? 3 : 1;
        k++;
    }
    *lpNumDisplays = n;
    *lppInfo = list;
    return ADL_OK;
}

/* Overdrive clock settings of the top performance level, for either Overdrive version. */
int ADL_Display_ODClockInfo_Get(int iAdapterIndex, ADLAdapterODClockInfo *lpOdClockInfo)
{
    CARD(0);
    if (lpOdClockInfo->iSize < (int)sizeof *lpOdClockInfo) return ADL_ERR_INVALID_PARAM_SIZE;
    const ADLODPerformanceLevel *d = &c->def[top(c)], *n = &c->cur[top(c)];
    lpOdClockInfo->iFlags = 0;
    lpOdClockInfo->sEngineClock = (ADLODClockSetting){ d->iEngineClock, n->iEngineClock, c->eng.iMax, c->eng.iMin, n->iEngineClock, c->eng.iStep };
    lpOdClockInfo->sMemoryClock = (ADLODClockSetting){ d->iMemoryClock, n->iMemoryClock, c->mem.iMax, c->mem.iMin, n->iMemoryClock, c->mem.iStep };
    return ADL_OK;
}

int ADL_Display_ODClockConfig_Set(int iAdapterIndex, ADLAdapterODClockConfig *lpOdClockConfig)
{
    CARD(0);
    if (lpOdClockConfig->iSize < (int)sizeof *lpOdClockConfig) return ADL_ERR_INVALID_PARAM_SIZE;
    if (!in(lpOdClockConfig->iEngineClock, c->eng) || !in(lpOdClockConfig->iMemoryClock, c->mem)) return ADL_ERR_INVALID_PARAM;
    c->cur[top(c)].iEngineClock = lpOdClockConfig->iEngineClock;
    c->cur[top(c)].iMemoryClock = lpOdClockConfig->iMemoryClock;
    return ADL_OK;
}

/* Settings take effect when set, so there is nothing left to flush. */
int ADL_Flush_Driver_Data(int iAdapterIndex) { CARD(0); return ADL_OK; }

/* Overdrive 5 */

int ADL_Overdrive5_CurrentActivity_Get(int iAdapterIndex, ADLPMActivity *lpActivity)
{
    CARD(5);
    int l = level_now(c);
    *lpActivity = (ADLPMActivity){ sizeof *lpActivity, c->cur[l].iEngineClock, c->cur[l].iMemoryClock, c->cur[l].iVddc,
        c->activity, l, c->bus_speed, c->lanes, c->max_lanes, 0 };
    return ADL_OK;
}

int ADL_Overdrive5_Temperature_Get(int iAdapterIndex, int iThermalControllerIndex, ADLTemperature *lpTemperature)
{
    CARD(5);
    if (iThermalControllerIndex != 0) return ADL_ERR_INVALID_PARAM;
    lpTemperature->iTemperature = temperature(c);
    return ADL_OK;
}

int ADL_Overdrive5_FanSpeedInfo_Get(int iAdapterIndex, int iThermalControllerIndex, ADLFanSpeedInfo *lpFanSpeedInfo)
{
    CARD(5);
    if (iThermalControllerIndex != 0) return ADL_ERR_INVALID_PARAM;
    /* Flags: percent read and write (1, 2), RPM read and write (4, 8). */
    *lpFanSpeedInfo = (ADLFanSpeedInfo){ sizeof *lpFanSpeedInfo, 1 | 2 | 4 | 8, c->fan.iMin, c->fan.iMax, rpm(c, c->fan.iMin), rpm(c, c->fan.iMax) };
    return ADL_OK;
}

/* Speed type 1 reads percent, 2 RPM; flag 1 marks a user-defined speed. */
int ADL_Overdrive5_FanSpeed_Get(int iAdapterIndex, int iThermalControllerIndex, ADLFanSpeedValue *lpFanSpeedValue)
{
    CARD(5);
    int type = lpFanSpeedValue->iSpeedType;
    if (iThermalControllerIndex != 0 || (type != 1 && type != 2)) return ADL_ERR_INVALID_PARAM;
    lpFanSpeedValue->iFanSpeed = (type == 1) ? c->fan_now : rpm(c, c->fan_now);
    lpFanSpeedValue->iFlags = c->fan_user;
    return ADL_OK;
}

int ADL_Overdrive5_FanSpeed_Set(int iAdapterIndex, int iThermalControllerIndex, ADLFanSpeedValue *lpFanSpeedValue)
{
    CARD(5);
    if (iThermalControllerIndex != 0) return ADL_ERR_INVALID_PARAM;
    return set_fan(c, lpFanSpeedValue->iSpeedType, lpFanSpeedValue->iFanSpeed, lpFanSpeedValue->iFlags & 1);
}

int ADL_Overdrive5_FanSpeedToDefault_Set(int iAdapterIndex, int iThermalControllerIndex)
{
    CARD(5);
    if (iThermalControllerIndex != 0) return ADL_ERR_INVALID_PARAM;
    return set_fan(c, 1, c->fan_def, 0);
}

int ADL_Overdrive5_ODParameters_Get(int iAdapterIndex, ADLODParameters *lpOdParameters)
{
    CARD(5);
    if (lpOdParameters->iSize < (int)sizeof *lpOdParameters) return ADL_ERR_INVALID_PARAM_SIZE;
    *lpOdParameters = (ADLODParameters){ sizeof *lpOdParameters, c->levels, 1, 1, 0, c->eng, c->mem, c->vddc };
    return ADL_OK;
}

/* iSize must cover every performance level of the card. */
static int levels_fit(const Card *c, const ADLODPerformanceLevels *p)
{
    return p->iSize >= (int)(sizeof *p + (c->levels - 1) * sizeof(ADLODPerformanceLevel));
}

int ADL_Overdrive5_ODPerformanceLevels_Get(int iAdapterIndex, int iDefault, ADLODPerformanceLevels *lpOdPerformanceLevels)
{
    CARD(5);
    if (!levels_fit(c, lpOdPerformanceLevels)) return ADL_ERR_INVALID_PARAM_SIZE;
    memcpy(lpOdPerformanceLevels->aLevels, iDefault ? c->def : c->cur, c->levels * sizeof(ADLODPerformanceLevel));
    return ADL_OK;
}

int ADL_Overdrive5_ODPerformanceLevels_Set(int iAdapterIndex, ADLODPerformanceLevels *lpOdPerformanceLevels)
{
    CARD(5);
    if (!levels_fit(c, lpOdPerformanceLevels)) return ADL_ERR_INVALID_PARAM_SIZE;
    for (int i = 0; i < c->levels; i++) {
        const ADLODPerformanceLevel *l = &lpOdPerformanceLevels->aLevels[i];
        if (!in(l->iEngineClock, c->eng) || !in(l->iMemoryClock, c->mem) || !in(l->iVddc, c->vddc)) return ADL_ERR_INVALID_PARAM;
    }
    memcpy(c->cur, lpOdPerformanceLevels->aLevels, c->levels * sizeof(ADLODPerformanceLevel));
    return ADL_OK;
}

int ADL_Overdrive5_PowerControl_Caps(int iAdapterIndex, int *lpSupported)
{
    CARD(5);
    *lpSupported = (c->power.iMaxValue > c->power.iMinValue);
    return ADL_OK;
}

int ADL_Overdrive5_PowerControlInfo_Get(int iAdapterIndex, ADLPowerControlInfo *lpPowerControlInfo) { CARD(5); *lpPowerControlInfo = c->power; return ADL_OK; }

int ADL_Overdrive5_PowerControl_Get(int iAdapterIndex, int *lpCurrentValue, int *lpDefaultValue)
{
    CARD(5);
    *lpCurrentValue = c->power_now;
    *lpDefaultValue = c->power_def;
    return ADL_OK;
}

int ADL_Overdrive5_PowerControl_Set(int iAdapterIndex, int iValue) { CARD(5); return set_power(c, iValue); }

/* Overdrive 6 */

int ADL_Overdrive6_Capabilities_Get(int iAdapterIndex, ADLOD6Capabilities *lpODCapabilities)
{
    CARD(6);
    /* Engine and memory clock control (1, 2), activity monitor (4), power control (8). */
    *lpODCapabilities = (ADLOD6Capabilities){ 1 | 2 | 4 | ((c->power.iMaxValue > c->power.iMinValue) ? 8 : 0), 1, c->levels, c->eng, c->mem, 0, 0 };
    return ADL_OK;
}

/* Ranges as percentages of the default top level. */
int ADL_Overdrive6_CapabilitiesEx_Get(int iAdapterIndex, ADLOD6CapabilitiesEx *lpODCapabilities)
{
    CARD(6);
    const ADLODPerformanceLevel *d = &c->def[top(c)];
    *lpODCapabilities = (ADLOD6CapabilitiesEx){ 1 | 2 | 4 | 8, 1,
        { percent_of(c->eng.iMin, d->iEngineClock), percent_of(c->eng.iMax, d->iEngineClock), 1 },
        { percent_of(c->mem.iMin, d->iMemoryClock), percent_of(c->mem.iMax, d->iMemoryClock), 1 },
        { c->power.iMinValue, c->power.iMaxValue, c->power.iStepValue }, 0, 0 };
    return ADL_OK;
}

/* State type 1 reads the default levels, 3 and 4 the current ones. */
int ADL_Overdrive6_StateInfo_Get(int iAdapterIndex, int iStateType, ADLOD6StateInfo *lpStateInfo)
{
    CARD(6);
    if (lpStateInfo->iNumberOfPerformanceLevels < c->levels || (iStateType != 1 && iStateType != 3 && iStateType != 4)) return ADL_ERR_INVALID_PARAM;
    const ADLODPerformanceLevel *from = (iStateType == 1) ? c->def : c->cur;
    lpStateInfo->iNumberOfPerformanceLevels = c->levels;
    for (int i = 0; i < c->levels; i++) lpStateInfo->aLevels[i] = (ADLOD6PerformanceLevel){ from[i].iEngineClock, from[i].iMemoryClock };
    return ADL_OK;
}

/* State type 1 (performance) is the only one that can be set. */
int ADL_Overdrive6_State_Set(int iAdapterIndex, int iStateType, ADLOD6StateInfo *lpStateInfo)
{
    CARD(6);
    if (iStateType != 1 || lpStateInfo->iNumberOfPerformanceLevels != c->levels) return ADL_ERR_INVALID_PARAM;
    for (int i = 0; i < c->levels; i++)
        if (!in(lpStateInfo->aLevels[i].iEngineClock, c->eng) || !in(lpStateInfo->aLevels[i].iMemoryClock, c->mem)) return ADL_ERR_INVALID_PARAM;
    for (int i = 0; i < c->levels; i++) {
        c->cur[i].iEngineClock = lpStateInfo->aLevels[i].iEngineClock;
        c->cur[i].iMemoryClock = lpStateInfo->aLevels[i].iMemoryClock;
    }
    return ADL_OK;
}

int ADL_Overdrive6_StateEx_Get(int iAdapterIndex, int iStateType, ADLOD6StateEx *lpODState)
{
    CARD(6);
    const ADLODPerformanceLevel *d = &c->def[top(c)], *n = (iStateType == 1) ? d : &c->cur[top(c)];
    *lpODState = (ADLOD6StateEx){ percent_of(n->iEngineClock, d->iEngineClock), percent_of(n->iMemoryClock, d->iMemoryClock),
        (iStateType == 1) ? c->power_def : c->power_now, 0, 0 };
    return ADL_OK;
}

int ADL_Overdrive6_CurrentStatus_Get(int iAdapterIndex, ADLOD6CurrentStatus *lpCurrentStatus)
{
    CARD(6);
    int l = level_now(c);
    *lpCurrentStatus = (ADLOD6CurrentStatus){ c->cur[l].iEngineClock, c->cur[l].iMemoryClock, c->activity, l,
        c->bus_speed, c->lanes, c->max_lanes, 0, 0 };
    return ADL_OK;
}

int ADL_Overdrive6_ThermalController_Caps(int iAdapterIndex, ADLOD6ThermalControllerCaps *lpThermalControllerCaps)
{
    CARD(6);
    /* Thermal controller (1), fan control (2), percent read and write (0x100, 0x200), RPM read and write (0x400, 0x800). */
    *lpThermalControllerCaps = (ADLOD6ThermalControllerCaps){ 1 | 2 | 0x100 | 0x200 | 0x400 | 0x800,
        c->fan.iMin, c->fan.iMax, rpm(c, c->fan.iMin), rpm(c, c->fan.iMax), 0, 0 };
    return ADL_OK;
}

/* Both readings are valid (percent 1, RPM 2); 0x100 marks a user-defined speed. */
int ADL_Overdrive6_FanSpeed_Get(int iAdapterIndex, ADLOD6FanSpeedInfo *lpFanSpeedInfo)
{
    CARD(6);
    *lpFanSpeedInfo = (ADLOD6FanSpeedInfo){ 1 | 2 | (c->fan_user ? 0x100 : 0), c->fan_now, rpm(c, c->fan_now), 0, 0 };
    return ADL_OK;
}

int ADL_Overdrive6_FanSpeed_Set(int iAdapterIndex, ADLOD6FanSpeedValue *lpFanSpeedValue)
{
    CARD(6);
    return set_fan(c, lpFanSpeedValue->iSpeedType & 3, lpFanSpeedValue->iFanSpeed, 1);
}

int ADL_Overdrive6_FanSpeed_Reset(int iAdapterIndex) { CARD(6); return set_fan(c, 1, c->fan_def, 0); }

int ADL_Overdrive6_Temperature_Get(int iAdapterIndex, int *lpTemperature) { CARD(6); *lpTemperature = temperature(c); return ADL_OK; }

int ADL_Overdrive6_PowerControl_Caps(int iAdapterIndex, int *lpSupported)
{
    CARD(6);
    *lpSupported = (c->power.iMaxValue > c->power.iMinValue);
    return ADL_OK;
}

int ADL_Overdrive6_PowerControlInfo_Get(int iAdapterIndex, ADLOD6PowerControlInfo *lpPowerControlInfo)
{
    CARD(6);
    *lpPowerControlInfo = (ADLOD6PowerControlInfo){ c->power.iMinValue, c->power.iMaxValue, c->power.iStepValue, 0, 0 };
    return ADL_OK;
}

int ADL_Overdrive6_PowerControl_Get(int iAdapterIndex, int *lpCurrentValue, int *lpDefaultValue)
{
    CARD(6);
    *lpCurrentValue = c->power_now;
    *lpDefaultValue = c->power_def;
    return ADL_OK;
}

int ADL_Overdrive6_PowerControl_Set(int iAdapterIndex, int iValue) { CARD(6); return set_power(c, iValue); }
