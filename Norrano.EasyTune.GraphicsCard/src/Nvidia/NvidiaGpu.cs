using System;
using System.Security;
using System.Text;

using Norrano.EasyTune.GraphicsCard.Language;
using Norrano.EasyTune.GraphicsCard.Utilities;

namespace Norrano.EasyTune.GraphicsCard.Nvidia
{
	/// <summary>
	/// This class represents NVIDIA GPU.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public class NvidiaGpu : GraphicsHardware, IDisposable
	{
		#region Member Variables

		/// <summary>
		/// Wraps one adapter index of the native library. Every call passes the instance from
		/// NvCreateInstance, which the native side hands out once and shares with the finder.
		/// </summary>
		protected IntPtr												m_gpuHandler							= IntPtr.Zero;

		Language.NvidiaLanduageProvider									m_languageProvider;

		private const int												NV_OK									= 0;

		#endregion
		#region Member Profiles

		/// <summary>
		/// Scale factor passed to ConvertNumeric with every clock, from NvGetPrecision.
		/// </summary>
		public float Precision
		{
			get;
			protected set;
		}

		/// <summary>
		/// Scale factor passed to ConvertNumeric with every voltage, from NvGetVoltagePrecision.
		/// </summary>
		public float VoltagePrecision
		{
			get;
			protected set;
		}

		public int BusType
		{
			get;
			protected set;
		}

		/// <summary>
		/// Only records that Dispose ran. No member checks it before calling the native library.
		/// </summary>
		public bool Disposed
		{
			get;
			protected set;
		}

		#endregion
		#region Member Method

		/// <summary>
		///	This function implements constructor of <see cref="NvidiaGpu"/> class.
		/// </summary>
		/// <param name="name">
		/// <para>The name of the graphics adapter.</para>
		/// </param>
		/// <param name="adapterIndex">
		/// <para>The index of the graphics adapter.</para>
		/// </param>
		/// <param name="busNumber">
		/// <para>The PCI bus number.</para>
		/// </param>
		/// <param name="deviceNumber">
		/// <para>The PCI device number.</para>
		/// </param>
		/// <param name="functionNumber">
		/// <para>The PCI function number.</para>
		/// </param>
		public NvidiaGpu(	string	name,
							int		adapterIndex,
							int		busNumber,
							int		deviceNumber,
							int		functionNumber) :
			base(name, adapterIndex, busNumber, deviceNumber, functionNumber)
		{
			UInt32										deviceId								= 0;
			UInt32										subSysId								= 0;
			UInt32										revId									= 0;
			UInt32										extDeviceId								= 0;

			this.Vendor												= GraphicsHardwareVendor.NVIDIA;
			this.Supported											= true;
			this.Precision											= 0.00f;
			this.VoltagePrecision									= 0.00f;
			this.BusType											= 0;

			try
			{
				// 1. Initialize the language provider.

				this.m_languageProvider									= new Norrano.EasyTune.GraphicsCard.Language.NvidiaLanduageProvider();

				// 2. The native side hands out one instance, so this is the finder's instance.

				this.m_gpuHandler										= NvApiWrapper.NvCreateInstance();

				this.Precision											= NvApiWrapper.NvGetPrecision(this.m_gpuHandler);
				this.VoltagePrecision									= NvApiWrapper.NvGetVoltagePrecision(this.m_gpuHandler);

				// 3. The finder leaves the bus numbers 0; the library knows them.

				this.BusType											= NvApiWrapper.NvGetBusType(this.m_gpuHandler, adapterIndex);
				this.BusNumber											= NvApiWrapper.NvGetBusId(this.m_gpuHandler, adapterIndex);
				this.DeviceNumber										= NvApiWrapper.NvGetBusSlotId(this.m_gpuHandler, adapterIndex);

				// 4. PCI identifiers; on failure they stay 0.

				if (NV_OK == NvApiWrapper.NvGetPCIIdentifiers(this.m_gpuHandler, adapterIndex, ref deviceId, ref subSysId, ref revId, ref extDeviceId))
				{
					this.DeviceVendorId									= deviceId;
					this.SubSystemId									= subSysId;
					this.RevisionId										= revId;
					this.ExtDeviceId									= extDeviceId;
				}
			}
			catch
			{
				this.Supported											= false;
				throw;
			}
		}


		/// <summary>
		/// This function retrieves adapter clock information, in megahertz (MHz).
		/// </summary>
		public void GetClockInfo(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{
			this.RetrieveClockInfo(ref pAdapterClockInfo);
		}


		/// <summary>
		/// This function sets GPU core and memory clocks, in megahertz (MHz). A value the library
		/// refuses raises ArgumentException with the library's message.
		/// </summary>
		public void SetClock(float engineClock, float memoryClock)
		{
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvSetClock(	this.m_gpuHandler,
																								this.AdapterIndex,
																								ConvertNumeric.ToSavingFormat(engineClock, this.Precision),
																								ConvertNumeric.ToSavingFormat(memoryClock, this.Precision));
			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function retrieves the minimum core voltage setting, in millivolts (mV).
		/// </summary>
		public void GetMinimumCoreVoltageInfo(	ref bool						pbSupported,
												ref GraphicsParameterSetting	pCoreVoltage)
		{
			GDLAdapterCoreVoltageInfo					coreVoltageInfo							= new GDLAdapterCoreVoltageInfo();

			if (NV_OK != NvApiWrapper.NvGetMinimumCoreVoltageInfo(this.m_gpuHandler, this.AdapterIndex, ref coreVoltageInfo))
			{
				return;
			}

			this.AssignValue(coreVoltageInfo, ref pbSupported, ref pCoreVoltage);
		}


		/// <summary>
		/// This function sets the minimum core voltage, in millivolts (mV).
		/// </summary>
		public void SetMinimumCoreVoltage(float coreVoltage)
		{
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvSetMinimumCoreVoltage(	this.m_gpuHandler,
																											this.AdapterIndex,
																											ConvertNumeric.ToSavingFormat(coreVoltage, this.VoltagePrecision));
			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function retrieves the maximum core voltage setting, in millivolts (mV).
		/// </summary>
		public void GetMaximumCoreVoltageInfo(	ref bool						pbSupported,
												ref GraphicsParameterSetting	pCoreVoltage)
		{
			GDLAdapterCoreVoltageInfo					coreVoltageInfo							= new GDLAdapterCoreVoltageInfo();

			if (NV_OK != NvApiWrapper.NvGetMaximumCoreVoltageInfo(this.m_gpuHandler, this.AdapterIndex, ref coreVoltageInfo))
			{
				return;
			}

			this.AssignValue(coreVoltageInfo, ref pbSupported, ref pCoreVoltage);
		}


		/// <summary>
		/// This function sets the maximum core voltage, in millivolts (mV).
		/// </summary>
		public void SetMaximumCoreVoltage(float coreVoltage)
		{
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvSetMaximumCoreVoltage(	this.m_gpuHandler,
																											this.AdapterIndex,
																											ConvertNumeric.ToSavingFormat(coreVoltage, this.VoltagePrecision));
			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function retrieves the present core voltage, in millivolts (mV). The library
		/// reports microvolts.
		/// </summary>
		public void GetCurrentVoltage(ref float pCurrentVoltage)
		{
			int											currentVoltageuV						= 0;

			pCurrentVoltage											= 0.00f;

			if (NV_OK != NvApiWrapper.NvGetVoltageStatus(this.m_gpuHandler, this.AdapterIndex, ref currentVoltageuV))
			{
				return;
			}

			pCurrentVoltage											= ConvertNumeric.ToDisplayFormat(currentVoltageuV, this.VoltagePrecision);
		}


		/// <summary>
		/// This function retrieves the cooler setting, in percent. Manual is set when the cooler
		/// runs under the manual policy.
		/// </summary>
		public void GetCoolerSetting(ref GraphicsCoolerSetting pCoolerSetting)
		{
			GDLAdapterCoolerSetting						coolerSetting							= new GDLAdapterCoolerSetting();

			if (null == pCoolerSetting)
			{
				return;
			}

			if (NV_OK != NvApiWrapper.NvGetGpuCoolerLevels(this.m_gpuHandler, this.AdapterIndex, ref coolerSetting))
			{
				return;
			}

			pCoolerSetting.Support									= coolerSetting.bSupported;
			pCoolerSetting.Manual									= (NV_COOLER_POLICY.NVAPI_COOLER_POLICY_MANUAL == coolerSetting.iCurrentPolicy);
			this.AssignValue(coolerSetting.sCooler, 0.00f, pCoolerSetting.Config);
		}


		/// <summary>
		/// This function modifies fan speed in percentage.
		/// </summary>
		public void SetFanSpeed(float workloadPercentage)
		{
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvSetGpuCoolerLevels(	this.m_gpuHandler,
																										this.AdapterIndex,
																										Convert.ToInt32(workloadPercentage));
			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function restores default fan speed.
		/// </summary>
		public void SetFanSpeedToDefault()
		{
			this.CheckSetStatus(NvApiWrapper.NvRestoreCoolerSettings(this.m_gpuHandler, this.AdapterIndex));
		}


		/// <summary>
		/// This function retrieves fan speed value, in RPM.
		/// </summary>
		public void GetFanSpeed(ref float pFanSpeed)
		{
			int											fanSpeed								= 0;

			pFanSpeed												= 0.00f;

			if (NV_OK != NvApiWrapper.NvGetTachReading(this.m_gpuHandler, this.AdapterIndex, ref fanSpeed))
			{
				return;
			}

			pFanSpeed												= fanSpeed;
		}


		/// <summary>
		/// This function detects if power control features are supported.
		/// </summary>
		public bool IsPowerControlSupported()
		{
			return NvApiWrapper.NvIsSupportClientPowerPolicyInterfaces(this.m_gpuHandler, this.AdapterIndex);
		}


		/// <summary>
		/// This function retrieves the power target limits and setting, in percent.
		/// </summary>
		public void GetPowerControlInfo(ref GraphicsPowerControlInfo pPowerControlInfo)
		{
			GDLClientPowerPolicyInfo					powerPolicyInfo							= new GDLClientPowerPolicyInfo();

			if (null == pPowerControlInfo)
			{
				return;
			}

			if (NV_OK != NvApiWrapper.NvGetInfo4ClientPowerPolicies(this.m_gpuHandler, this.AdapterIndex, ref powerPolicyInfo))
			{
				return;
			}

			// The library gives no step; the target moves by whole percents.
			pPowerControlInfo.Default								= powerPolicyInfo.powerLimitDefault;
			pPowerControlInfo.Current								= powerPolicyInfo.powerLimitCurrent;
			pPowerControlInfo.Maximum								= powerPolicyInfo.powerLimitMax;
			pPowerControlInfo.Minimum								= powerPolicyInfo.powerLimitMin;
			pPowerControlInfo.Step									= 1.00f;
		}


		/// <summary>
		/// This function updates the power target, in percent, of the card's power policy.
		/// </summary>
		public void SetPowerControl(float newValue)
		{
			GDLClientPowerPolicyInfo					powerPolicyInfo							= new GDLClientPowerPolicyInfo();
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvGetInfo4ClientPowerPolicies(this.m_gpuHandler, this.AdapterIndex, ref powerPolicyInfo);
			if (NV_OK == statusCode)
			{
				statusCode											= NvApiWrapper.NvSetPowerPolicy(	this.m_gpuHandler,
																										this.AdapterIndex,
																										powerPolicyInfo.policyId,
																										Convert.ToUInt32(newValue));
			}

			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function detects if thermal control features are supported.
		/// </summary>
		public bool IsThermalControlSupported()
		{
			return NvApiWrapper.NvIsSupportClientThermalPolicyInterfaces(this.m_gpuHandler, this.AdapterIndex);
		}


		/// <summary>
		/// This function retrieves the thermal target limits and setting, in degree celcius.
		/// </summary>
		public void GetThermalControlInfo(ref GraphicsThermalControlInfo pThermalControlInfo)
		{
			GDLClientThermalPolicyInfo					thermalPolicyInfo						= new GDLClientThermalPolicyInfo();

			if (null == pThermalControlInfo)
			{
				return;
			}

			if (NV_OK != NvApiWrapper.NvGetInfo4ClientThermalPolicy(this.m_gpuHandler, this.AdapterIndex, ref thermalPolicyInfo))
			{
				return;
			}

			// The library gives no step; the target moves by whole degrees.
			pThermalControlInfo.Default								= thermalPolicyInfo.thermalLimitDefault;
			pThermalControlInfo.Current								= thermalPolicyInfo.thermalLimitCurrent;
			pThermalControlInfo.Maximum								= thermalPolicyInfo.thermalLimitMax;
			pThermalControlInfo.Minimum								= thermalPolicyInfo.thermalLimitMin;
			pThermalControlInfo.Step								= 1.00f;
		}


		/// <summary>
		/// This function updates the thermal target, in degree celcius, of the card's thermal
		/// policy.
		/// </summary>
		public void SetThermalControl(float newValue)
		{
			GDLClientThermalPolicyInfo					thermalPolicyInfo						= new GDLClientThermalPolicyInfo();
			int											statusCode								= 0;

			statusCode												= NvApiWrapper.NvGetInfo4ClientThermalPolicy(this.m_gpuHandler, this.AdapterIndex, ref thermalPolicyInfo);
			if (NV_OK == statusCode)
			{
				statusCode											= NvApiWrapper.NvSetThermalPolicy(	this.m_gpuHandler,
																										this.AdapterIndex,
																										thermalPolicyInfo.policyId,
																										Convert.ToUInt32(newValue));
			}

			this.CheckSetStatus(statusCode);
		}


		/// <summary>
		/// This function retrieves GPU temperature value, in degree celcius.
		/// </summary>
		public void GetTemperature(ref float pCurrentTemperature)
		{
			int											minTemperature							= 0;
			int											currentTemperature						= 0;
			int											maxTemperature							= 0;

			pCurrentTemperature										= 0.00f;

			if (!NvApiWrapper.NvGetGpuTemperature(this.m_gpuHandler, this.AdapterIndex, ref minTemperature, ref currentTemperature, ref maxTemperature))
			{
				return;
			}

			pCurrentTemperature										= currentTemperature;
		}


		/// <summary>
		/// This function retrives current GPU clocks, in megahertz (MHz), and the activity of the
		/// GPU, frame buffer, video engine and bus interface.
		/// </summary>
		public void GetCurrentActivity(ref GraphicsPowerManagementActivityEx pGraphicsPMActivity)
		{
			GDLCurrentStatus							currentStatus							= new GDLCurrentStatus();

			if (null == pGraphicsPMActivity)
			{
				return;
			}

			currentStatus.UtilizationTable							= new Utilization[8];

			if (NV_OK != NvApiWrapper.NvGetCurrentStatus(this.m_gpuHandler, this.AdapterIndex, ref currentStatus))
			{
				return;
			}

			pGraphicsPMActivity.EngineClock							= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(currentStatus.iEngineClock, this.Precision));
			pGraphicsPMActivity.MemoryClock							= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(currentStatus.iMemoryClock, this.Precision));
			this.AssignValue(currentStatus, NV_GPU_UTILIZATION_DOMAIN_ID.NVAPI_GPU_UTILIZATION_DOMAIN_GPU, pGraphicsPMActivity.EngineActivity);
			this.AssignValue(currentStatus, NV_GPU_UTILIZATION_DOMAIN_ID.NVAPI_GPU_UTILIZATION_DOMAIN_FB, pGraphicsPMActivity.FrameBufferActivity);
			this.AssignValue(currentStatus, NV_GPU_UTILIZATION_DOMAIN_ID.NVAPI_GPU_UTILIZATION_DOMAIN_VID, pGraphicsPMActivity.VideoEngineActivity);
			this.AssignValue(currentStatus, NV_GPU_UTILIZATION_DOMAIN_ID.NVAPI_GPU_UTILIZATION_DOMAIN_BUS, pGraphicsPMActivity.BusInterfaceActivity);
		}


		/// <summary>
		/// This function retrieves GPU usage, in percent.
		/// </summary>
		public void GetGpuUsage(ref int pGpuUsage)
		{
			pGpuUsage												= NvApiWrapper.NvGetGpuUsage(this.m_gpuHandler, this.AdapterIndex);
		}


		/// <summary>
		/// This function specifies GUI title string of a tuning feature.
		/// </summary>
		public void GetTitle(	NvidiaTunningFeatures		tunningFeature,
								ref string					pDisplayText)
		{
			this.m_languageProvider.GetString(	tunningFeature,
												ref pDisplayText);
		}

		/// <summary>
		/// This function specifies GUI title string of a hardware monitor reading.
		/// </summary>
		public void GetTitle(	NvidiaHardwareMonitorTypes	hardwareMonitorType,
								ref string					pDisplayText)
		{
			this.m_languageProvider.GetString(	hardwareMonitorType,
												ref pDisplayText);
		}

		/// <summary>
		/// This function specifies GUI title string of the thermal target, in ℃ or ℉.
		/// </summary>
		public void GetTitle(	bool						bCentigrade,
								ref string					pDisplayText)
		{
			this.m_languageProvider.GetString(	bCentigrade,
												ref pDisplayText);
		}


		public void Dispose()
		{
			// Dispose(bool) only sets the flag: the instance is shared with the finder.
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// This function is called for finalizing all native resource.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (false == this.Disposed)
			{
				this.Disposed										= true;
			}
		}

		#endregion
		#region Private Member Method

		private int RetrieveClockInfo(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{
			int											statusCode								= 0;
			GDLAdapterClockInfo							clockInfo								= new GDLAdapterClockInfo();

			if (null == pAdapterClockInfo)
			{
				return statusCode;
			}

			statusCode												= NvApiWrapper.NvGetClockInfo(this.m_gpuHandler, this.AdapterIndex, ref clockInfo);
			if (NV_OK != statusCode)
			{
				return statusCode;
			}

			this.AssignValue(clockInfo.sEngineClock, this.Precision, pAdapterClockInfo.EngineClock);
			this.AssignValue(clockInfo.sMemoryClock, this.Precision, pAdapterClockInfo.MemoryClock);

			return statusCode;
		}


		/// <summary>
		/// A refused set raises ArgumentException with the library's text for the status.
		/// </summary>
		private void CheckSetStatus(int statusCode)
		{
			if (NV_OK != statusCode)
			{
				throw new ArgumentException(this.RetrieveErrorMessage(statusCode));
			}
		}


		/// <summary>
		/// The first call asks for the length the text needs, the second fetches it.
		/// </summary>
		private string RetrieveErrorMessage(int statusCode)
		{
			int											descLength								= 0;
			StringBuilder								desc;

			NvApiWrapper.NvGetErrorMessage(this.m_gpuHandler, statusCode, null, ref descLength);

			desc													= new StringBuilder(descLength);
			if (NV_OK != NvApiWrapper.NvGetErrorMessage(this.m_gpuHandler, statusCode, desc, ref descLength))
			{
				return string.Empty;
			}

			return desc.ToString();
		}


		private void AssignValue(	GDLAdapterCoreVoltageInfo		sourceData,
									ref bool						pbSupported,
									ref GraphicsParameterSetting	pDestinationData)
		{
			pbSupported												= sourceData.bSupported;

			if (null == pDestinationData)
			{
				return;
			}

			this.AssignValue(sourceData.sEngineVoltage, this.VoltagePrecision, pDestinationData);
		}


		/// <summary>
		/// The library has no requested value, so Requested takes Current. A zero precision
		/// copies the values unscaled.
		/// </summary>
		private void AssignValue(	GDLParameterSetting				sourceData,
									float							precision,
									GraphicsParameterSetting		destinationData)
		{
			destinationData.Default									= ConvertNumeric.ToDisplayFormat(sourceData.iDefault, precision);
			destinationData.Current									= ConvertNumeric.ToDisplayFormat(sourceData.iCurrent, precision);
			destinationData.Maximum									= ConvertNumeric.ToDisplayFormat(sourceData.iMaximum, precision);
			destinationData.Minimum									= ConvertNumeric.ToDisplayFormat(sourceData.iMinimum, precision);
			destinationData.Requested								= destinationData.Current;
			destinationData.Step									= ConvertNumeric.ToDisplayFormat(sourceData.iStep, precision);
		}


		private void AssignValue(	GDLCurrentStatus				sourceData,
									NV_GPU_UTILIZATION_DOMAIN_ID	domainId,
									DomainUtilization				destinationData)
		{
			Utilization									utilization								= sourceData.UtilizationTable[(int)domainId];

			destinationData.bPresent								= (0 != utilization.IsPresent);
			destinationData.Percentage								= utilization.Percentage;
		}

		#endregion
	}
}
