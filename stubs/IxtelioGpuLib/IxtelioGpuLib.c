/*
 * Stand-in for the NVIDIA native library "IxtelioGpuLib" that the GPU library binds through
 * Nvidia/NvApiWrapper.cs (IxtelioGpuLib.so on Unix). It exports the 31 entry points with the
 * wrapper's signatures (Cdecl) and simulates two NVIDIA cards, each with its own state. The set
 * calls change that state, the get calls read it back, and a refused call returns a nonzero
 * status whose text NvGetErrorMessage gives.
 *
 * Units: clocks in kHz (precision 1000 to MHz), voltages in microvolts (voltage precision 1000 to
 * mV), cooler level, power limits and utilization in percent, temperatures in degrees Celsius.
 *
 * The library hands out one instance. NvCreateInstance returns it and counts the users,
 * NvDisposeInstance drops one; once none is left, calls with it fail and the next
 * NvCreateInstance starts the cards again from their defaults.
 */
#include <string.h>

#define GDL_OK                   0
#define GDL_ERR_INVALID_INSTANCE -1
#define GDL_ERR_INVALID_ADAPTER  -2
#define GDL_ERR_OUT_OF_RANGE     -3
#define GDL_ERR_INVALID_POLICY   -4
#define GDL_ERR_BUFFER_TOO_SMALL -5

#define COOLER_POLICY_MANUAL                 1
#define COOLER_POLICY_TEMPERATURE_CONTINUOUS 8

#define CARD_COUNT 2

typedef struct { int iDefault, iCurrent, iMaximum, iMinimum, iStep; } GDLParameterSetting;
typedef struct { GDLParameterSetting sMemoryClock, sEngineClock; } GDLAdapterClockInfo;
typedef struct { int bSupported; int iCurrentPolicy; GDLParameterSetting sCooler; } GDLAdapterCoolerSetting;
typedef struct { int bSupported; GDLParameterSetting sEngineVoltage; } GDLAdapterCoreVoltageInfo;
typedef struct {
    int policyId, channelId;
    unsigned int limitMin, limitDefault, limitMax, limitCurrent;
} GDLClientPolicyInfo; /* same shape for the power and the thermal policy */
typedef struct { unsigned int IsPresent, Percentage; } Utilization;
typedef struct { int iEngineClock, iMemoryClock; Utilization UtilizationTable[8]; } GDLCurrentStatus;

typedef struct {
    const char *name;
    unsigned int deviceId, subSystemId, revisionId, extDeviceId;
    int busId;
    GDLAdapterClockInfo clock;
    GDLAdapterCoreVoltageInfo minVoltage, maxVoltage;
    int coolerPolicy;
    GDLParameterSetting cooler;
    int maxRpm;
    GDLClientPolicyInfo power, thermal;
    unsigned int utilization[4]; /* GPU, FB, VID, BUS */
} Card;

static const Card s_defaults[CARD_COUNT] = {
    { "NVIDIA GeForce GTX 1070", 0x1B8110DE, 0x37731458, 0xA1, 0x1B81, 1,
      { { 4004000, 4004000, 4504000, 4004000, 1000 }, { 1506000, 1506000, 1806000, 1306000, 1000 } },
      { 1, { 800000, 800000, 900000, 700000, 12500 } }, { 1, { 1050000, 1050000, 1093000, 1000000, 12500 } },
      COOLER_POLICY_TEMPERATURE_CONTINUOUS, { 40, 40, 100, 30, 1 }, 3200,
      { 0, 0, 50, 100, 112, 100 }, { 0, 0, 60, 83, 92, 83 },
      { 12, 8, 0, 2 } },
    { "NVIDIA GeForce GTX 1060 6GB", 0x1C0310DE, 0x37171458, 0xA1, 0x1C03, 2,
      { { 4004000, 4004000, 4404000, 3804000, 1000 }, { 1506000, 1506000, 1756000, 1306000, 1000 } },
      { 1, { 800000, 800000, 875000, 700000, 12500 } }, { 1, { 1043000, 1043000, 1093000, 1000000, 12500 } },
      COOLER_POLICY_TEMPERATURE_CONTINUOUS, { 35, 35, 100, 25, 1 }, 2900,
      { 0, 0, 60, 100, 116, 100 }, { 0, 0, 60, 83, 91, 83 },
      { 21, 14, 3, 4 } },
};

static Card s_cards[CARD_COUNT];
static int s_users;
static int s_instance; /* its address is the instance handed out */

static const struct { int code; const char *text; } s_messages[] = {
    { GDL_OK, "Success" },
    { GDL_ERR_INVALID_INSTANCE, "The instance is not the one handed out by NvCreateInstance" },
    { GDL_ERR_INVALID_ADAPTER, "No NVIDIA graphics card has this adapter index" },
    { GDL_ERR_OUT_OF_RANGE, "The value is outside the range the graphics card supports" },
    { GDL_ERR_INVALID_POLICY, "The graphics card has no such policy" },
    { GDL_ERR_BUFFER_TOO_SMALL, "The buffer is too small for the text" },
};

static int valid_instance(void *pInstance)
{
    return s_users > 0 && pInstance == &s_instance;
}

static Card *get_card(void *pInstance, int iAdapterIndex, int *pStatus)
{
    if (!valid_instance(pInstance)) { *pStatus = GDL_ERR_INVALID_INSTANCE; return NULL; }
    if (iAdapterIndex < 0 || iAdapterIndex >= CARD_COUNT) { *pStatus = GDL_ERR_INVALID_ADAPTER; return NULL; }
    *pStatus = GDL_OK;
    return &s_cards[iAdapterIndex];
}

#define CARD_OR_RETURN(ret) int status; Card *card = get_card(pInstance, iAdapterIndex, &status); if (!card) return ret

static int in_range(const GDLParameterSetting *s, int value)
{
    return value >= s->iMinimum && value <= s->iMaximum;
}

/* The present temperature follows the load and the engine clock, drops as the fan speeds up, and
 * is held at the thermal target. */
static int temperature_of(const Card *card)
{
    int t = 30 + (int)card->utilization[0] * 2 / 5
              + (card->clock.sEngineClock.iCurrent - card->clock.sEngineClock.iDefault) / 20000
              - (card->cooler.iCurrent - card->cooler.iDefault) / 5;
    if (t > (int)card->thermal.limitCurrent) t = (int)card->thermal.limitCurrent;
    return t < 20 ? 20 : t;
}

void *NvCreateInstance(void)
{
    if (s_users == 0)
        memcpy(s_cards, s_defaults, sizeof(s_cards));
    s_users++;
    return &s_instance;
}

int NvDisposeInstance(void *pInstance)
{
    if (!valid_instance(pInstance)) return GDL_ERR_INVALID_INSTANCE;
    s_users--;
    return GDL_OK;
}

int NvGetPhyGpuCount(void *pInstance) { return valid_instance(pInstance) ? CARD_COUNT : 0; }
int NvGetPrecision(void *pInstance) { return valid_instance(pInstance) ? 1000 : 0; }
int NvGetVoltagePrecision(void *pInstance) { return valid_instance(pInstance) ? 1000 : 0; }

/* *pszDescLength holds the buffer's size on entry and the length needed or written on return. */
int NvGetErrorMessage(void *pInstance, int nr, char *pszDesc, int *pszDescLength)
{
    const char *text = "Unknown status code";
    int length;
    unsigned int i;

    if (!valid_instance(pInstance)) return GDL_ERR_INVALID_INSTANCE;
    for (i = 0; i < sizeof(s_messages) / sizeof(s_messages[0]); i++)
        if (s_messages[i].code == nr) text = s_messages[i].text;
    length = (int)strlen(text);
    if (pszDesc == NULL || *pszDescLength <= length) {
        *pszDescLength = length + 1;
        return GDL_ERR_BUFFER_TOO_SMALL;
    }
    memcpy(pszDesc, text, length + 1);
    *pszDescLength = length;
    return GDL_OK;
}

int NvGetGpuName(void *pInstance, int iAdapterIndex, char *szName, int nBuffSize)
{
    CARD_OR_RETURN(status);
    if (nBuffSize <= (int)strlen(card->name)) return GDL_ERR_BUFFER_TOO_SMALL;
    strcpy(szName, card->name);
    return GDL_OK;
}

int NvGetGpuUsage(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(0);
    return (int)card->utilization[0];
}

int NvGetGpuTemperature(void *pInstance, int iAdapterIndex, int *nMin, int *nCurrent, int *nMax)
{
    CARD_OR_RETURN(0);
    *nMin = 20;
    *nCurrent = temperature_of(card);
    *nMax = (int)card->thermal.limitMax;
    return 1;
}

int NvGetClockInfo(void *pInstance, int iAdapterIndex, GDLAdapterClockInfo *psAdapterClockInfo)
{
    CARD_OR_RETURN(status);
    *psAdapterClockInfo = card->clock;
    return GDL_OK;
}

int NvSetClock(void *pInstance, int iAdapterIndex, int engineClock, int memoryClock)
{
    CARD_OR_RETURN(status);
    if (!in_range(&card->clock.sEngineClock, engineClock) || !in_range(&card->clock.sMemoryClock, memoryClock))
        return GDL_ERR_OUT_OF_RANGE;
    card->clock.sEngineClock.iCurrent = engineClock;
    card->clock.sMemoryClock.iCurrent = memoryClock;
    return GDL_OK;
}

static int set_voltage(GDLAdapterCoreVoltageInfo *info, int coreVoltage)
{
    if (!in_range(&info->sEngineVoltage, coreVoltage)) return GDL_ERR_OUT_OF_RANGE;
    info->sEngineVoltage.iCurrent = coreVoltage;
    return GDL_OK;
}

int NvGetMaximumCoreVoltageInfo(void *pInstance, int iAdapterIndex, GDLAdapterCoreVoltageInfo *psCoreVoltageInfo)
{
    CARD_OR_RETURN(status);
    *psCoreVoltageInfo = card->maxVoltage;
    return GDL_OK;
}

int NvSetMaximumCoreVoltage(void *pInstance, int iAdapterIndex, int coreVoltage)
{
    CARD_OR_RETURN(status);
    return set_voltage(&card->maxVoltage, coreVoltage);
}

int NvGetMinimumCoreVoltageInfo(void *pInstance, int iAdapterIndex, GDLAdapterCoreVoltageInfo *psCoreVoltageInfo)
{
    CARD_OR_RETURN(status);
    *psCoreVoltageInfo = card->minVoltage;
    return GDL_OK;
}

int NvSetMinimumCoreVoltage(void *pInstance, int iAdapterIndex, int coreVoltage)
{
    CARD_OR_RETURN(status);
    return set_voltage(&card->minVoltage, coreVoltage);
}

/* The core runs between the minimum and maximum core voltage, as far up as the GPU load. */
int NvGetVoltageStatus(void *pInstance, int iAdapterIndex, int *pCurrentVoltageuV)
{
    CARD_OR_RETURN(status);
    *pCurrentVoltageuV = card->minVoltage.sEngineVoltage.iCurrent
        + (card->maxVoltage.sEngineVoltage.iCurrent - card->minVoltage.sEngineVoltage.iCurrent) * (int)card->utilization[0] / 100;
    return GDL_OK;
}

int NvGetGpuCoolerLevels(void *pInstance, int iAdapterIndex, GDLAdapterCoolerSetting *psCoolerSetting)
{
    CARD_OR_RETURN(status);
    psCoolerSetting->bSupported = 1;
    psCoolerSetting->iCurrentPolicy = card->coolerPolicy;
    psCoolerSetting->sCooler = card->cooler;
    return GDL_OK;
}

int NvSetGpuCoolerLevels(void *pInstance, int iAdapterIndex, int currentLevel)
{
    CARD_OR_RETURN(status);
    if (!in_range(&card->cooler, currentLevel)) return GDL_ERR_OUT_OF_RANGE;
    card->coolerPolicy = COOLER_POLICY_MANUAL;
    card->cooler.iCurrent = currentLevel;
    return GDL_OK;
}

int NvRestoreCoolerSettings(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(status);
    card->coolerPolicy = COOLER_POLICY_TEMPERATURE_CONTINUOUS;
    card->cooler.iCurrent = card->cooler.iDefault;
    return GDL_OK;
}

int NvGetTachReading(void *pInstance, int iAdapterIndex, int *pFanSpeed)
{
    CARD_OR_RETURN(status);
    *pFanSpeed = card->maxRpm * card->cooler.iCurrent / 100;
    return GDL_OK;
}

static int set_policy(GDLClientPolicyInfo *policy, int policyId, unsigned int value)
{
    if (policyId != policy->policyId) return GDL_ERR_INVALID_POLICY;
    if (value < policy->limitMin || value > policy->limitMax) return GDL_ERR_OUT_OF_RANGE;
    policy->limitCurrent = value;
    return GDL_OK;
}

int NvIsSupportClientPowerPolicyInterfaces(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(0);
    return 1;
}

int NvGetInfo4ClientPowerPolicies(void *pInstance, int iAdapterIndex, GDLClientPolicyInfo *pInfo)
{
    CARD_OR_RETURN(status);
    *pInfo = card->power;
    return GDL_OK;
}

int NvSetPowerPolicy(void *pInstance, int iAdapterIndex, int policyId, unsigned int powerValue)
{
    CARD_OR_RETURN(status);
    return set_policy(&card->power, policyId, powerValue);
}

int NvIsSupportClientThermalPolicyInterfaces(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(0);
    return 1;
}

int NvGetInfo4ClientThermalPolicy(void *pInstance, int iAdapterIndex, GDLClientPolicyInfo *pInfo)
{
    CARD_OR_RETURN(status);
    *pInfo = card->thermal;
    return GDL_OK;
}

int NvSetThermalPolicy(void *pInstance, int iAdapterIndex, int policyId, unsigned int temperatureValue)
{
    CARD_OR_RETURN(status);
    return set_policy(&card->thermal, policyId, temperatureValue);
}

int NvGetCurrentStatus(void *pInstance, int iAdapterIndex, GDLCurrentStatus *psCurrentStatus)
{
    int i;
    CARD_OR_RETURN(status);
    memset(psCurrentStatus, 0, sizeof(*psCurrentStatus));
    psCurrentStatus->iEngineClock = card->clock.sEngineClock.iCurrent;
    psCurrentStatus->iMemoryClock = card->clock.sMemoryClock.iCurrent;
    for (i = 0; i < 4; i++) {
        psCurrentStatus->UtilizationTable[i].IsPresent = 1;
        psCurrentStatus->UtilizationTable[i].Percentage = card->utilization[i];
    }
    return GDL_OK;
}

int NvGetPCIIdentifiers(void *pInstance, int iAdapterIndex, unsigned int *pDeviceId, unsigned int *pSubSystemId,
                        unsigned int *pRevisionId, unsigned int *pExtDeviceId)
{
    CARD_OR_RETURN(status);
    *pDeviceId = card->deviceId;
    *pSubSystemId = card->subSystemId;
    *pRevisionId = card->revisionId;
    *pExtDeviceId = card->extDeviceId;
    return GDL_OK;
}

#define BUS_TYPE_PCI_EXPRESS 3

int NvGetBusType(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(status);
    return BUS_TYPE_PCI_EXPRESS;
}

int NvGetBusId(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(status);
    return card->busId;
}

int NvGetBusSlotId(void *pInstance, int iAdapterIndex)
{
    CARD_OR_RETURN(status);
    return 0;
}
