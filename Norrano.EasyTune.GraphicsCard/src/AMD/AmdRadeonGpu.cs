using System;
using System.Security;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Norrano.EasyTune.GraphicsCard.Language;
using Norrano.EasyTune.GraphicsCard.Utilities;

namespace Norrano.EasyTune.GraphicsCard.AMD
{
	/// <summary>
	/// This class represents AMD Radeon™ HD GPU.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public class AmdRadeonGpu : GraphicsHardware, IDisposable
	{
		#region Member Variables
		
		/// <summary>
		/// Wraps one ADL adapter index. Each reading or setting is sent to the Overdrive 5 or
		/// Overdrive 6 ADL calls according to OverdriveVersion. The language provider supplies the
		/// GUI titles, and the constructor creates it before any ADL query.
		/// </summary>
		Language.AmdLanduageProvider								m_languageProvider;

		#endregion
		#region Member Profiles

		/// <summary>
		/// Holds the value from ADL_Adapter_ID_Get, or 0 when that query fails. Every ADL call in
		/// this class uses AdapterIndex, never this value.
		/// </summary>
		public int AdapterID
		{
			get;
			protected set;
		}

		/// <summary>
		/// Scale factor passed to ConvertNumeric with every clock. It is used both when MHz inputs
		/// are converted for ADL (ToSavingFormat) and when ADL clocks are converted for display
		/// (ToDisplayFormat). Changing it shifts every clock range check and every clock reading
		/// together.
		/// </summary>
		public float Precision
		{
			get;
			protected set;
		}

		public string DisplayName
		{
			get;
			protected set;
		}

		public int DisplayType
		{
			get;
			protected set;
		}

		public int DisplayOutputType
		{
			get;
			protected set;
		}

		public int DisplayConnector
		{
			get;
			protected set;
		}

		public bool CrossfireXSupported
		{
			get;
			protected set;
		}
		
		public bool CrossfireXEnabled
		{
			get;
			protected set;
		}
		
		public bool CrossfireXMasterAdapter
		{
			get;
			protected set;
		}

		public bool OverdriveSupported
		{
			get;
			protected set;
		}

		public bool OverdriveEnabled
		{
			get;
			protected set;
		}

		/// <summary>
		/// Selects the ADL family used by every dispatcher below. Only 6 picks Overdrive 6; any
		/// other value, including the 0 left by a failed caps query, picks Overdrive 5.
		/// </summary>
		public int OverdriveVersion
		{
			get;
			protected set;
		}

		/// <summary>
		/// Only records that Dispose ran. No member checks it before calling ADL.
		/// </summary>
		public bool Disposed
		{
			get;
			protected set;
		}

		#endregion
		#region Member Method

		/// <summary>
		///	This function implements constructor of <see cref="AmdRadeonGpu"/> class.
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
		public AmdRadeonGpu(	string	name,
								int		adapterIndex,
								int		busNumber,
								int		deviceNumber,
								int		functionNumber) :
			base(name, adapterIndex, busNumber, deviceNumber, functionNumber)
		{

			// Every property first receives a neutral default. Each later step overwrites its
			// group only when its ADL query succeeds, so a failed query leaves that group at its
			// default rather than unset.
			int											statusCode								= 0;

			#region Local Variables Definition

			/// Retrieved adapter index.
			int											adapterID								= 0;
			
			bool										crossfireXMasterAdapter					= false;
			bool										crossfireXSupported						= false;
			bool										crossfireXEnabled						= false;

			bool										overdriveSupported						= false;
			bool										overdriveEnabled						= false;
			int											overdriveVersion						= 0;

			// The adapter display name
			string										displayName								= string.Empty;

			// The adapter dsplay type
			int											displayType								= 0;

			// The adapter dsplay output type
			int											displayOutputType						= 0;

			// The adapter display connector
			int											displayConnector						= 0;

			#endregion

			// These defaults must come before the try block. If a step throws, every property
			// already holds a defined value.
			this.Vendor												= GraphicsHardwareVendor.ATI;
			this.Supported											= true;
			this.Precision											= 100.00f;
			this.AdapterID											= 0;
			this.DisplayName										= displayName;
			this.DisplayType										= displayType;
			this.DisplayOutputType									= displayOutputType;
			this.DisplayConnector									= displayConnector;
			this.CrossfireXMasterAdapter							= crossfireXMasterAdapter;
			this.CrossfireXSupported								= crossfireXSupported;
			this.CrossfireXEnabled									= crossfireXEnabled;
			this.OverdriveSupported									= overdriveSupported;
			this.OverdriveEnabled									= overdriveEnabled;
			this.OverdriveVersion									= overdriveVersion;


			try
			{

				// 1. Initialize the language provider.

				this.m_languageProvider									= new Norrano.EasyTune.GraphicsCard.Language.AmdLanduageProvider();
			
				// 2. Attempt to retrieve adapter ID.
				
				statusCode												= ADL.ADL_Adapter_ID_Get(adapterIndex,
																								out adapterID);

				// On failure AdapterID stays 0 and construction continues.
				if (AmdAdlStatusCodes.ADL_OK == statusCode)
				{
					this.AdapterID										= adapterID;
				}

				// 3. Attempt to retrieve display information.

				statusCode												= this.RetrieveDisplayInfo(ref displayName,
																								ref displayType,
																								ref displayOutputType,
																								ref displayConnector);

				// A successful query that finds no connected and mapped display still returns
				// ADL_OK. In that case the display properties receive the empty name and zeros.
				if (AmdAdlStatusCodes.ADL_OK == statusCode)
				{
					this.DisplayName									= displayName;
					this.DisplayType									= displayType;
					this.DisplayOutputType								= displayOutputType;
					this.DisplayConnector								= displayConnector;
				}

				// 4. Attempt to retrieve Crossfire information.

				this.RetrieveCrossfireCaps(	ref crossfireXMasterAdapter,
											ref crossfireXSupported,
											ref crossfireXEnabled);

				// Assigned without a status check. RetrieveCrossfireCaps sets all three outputs to
				// false before any early return, so a failed query yields false here.
				this.CrossfireXMasterAdapter							= crossfireXMasterAdapter;
				this.CrossfireXSupported								= crossfireXSupported;
				this.CrossfireXEnabled									= crossfireXEnabled;


				// 5. Attempt to retrieve Overdrive information.

				statusCode												= this.RetrieveOverdriveCaps(	ref overdriveSupported,
																										ref overdriveEnabled,
																										ref overdriveVersion);
				// If this fails, OverdriveVersion stays 0, and every dispatcher then uses the
				// Overdrive 5 calls.
				if (AmdAdlStatusCodes.ADL_OK == statusCode)
				{
					this.OverdriveSupported								= overdriveSupported;
					this.OverdriveEnabled								= overdriveEnabled;
					this.OverdriveVersion								= overdriveVersion;
				}

	            UInt32 deviceId = 0;
	            UInt32 subSysId = 0;
	            UInt32 revId = 0;
	            UInt32 extDeviceId = 0;

				// Uses the PCI bus, device and function numbers given to the constructor. The four
				// ids are stored without any status check.
				this.RetrieveDeviceVendorId(busNumber, deviceNumber, functionNumber, out deviceId, out subSysId, out revId, out extDeviceId);

	            this.DeviceVendorId = deviceId;
	            this.SubSystemId = subSysId;
	            this.RevisionId = revId;
	            this.ExtDeviceId = extDeviceId;
            }
			catch
			{
				// Any exception from the steps above marks the adapter unsupported. It is then
				// rethrown unchanged; throw; keeps the original stack trace.
				this.Supported											= false;
				throw;
			}

		}


		/// <summary>
		/// This function retrieves adapter clock information.
		/// </summary>
		/// <param name="pAdapterClockInfo">
		/// <para>Keeps the information of adapter clock.</para>
		/// </param>
		public void GetClockInfo(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{
			// The ADL status is discarded. If a step fails, pAdapterClockInfo keeps whatever
			// earlier steps had written into it.
			this.RetrieveClockInfo(ref pAdapterClockInfo);
		}


		/// <summary>
		/// This function sets GPU core and memory clocks.
		/// </summary>
		/// <param name="engineClock">
		/// <para>
		/// The core clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>
		/// The memory clock, in megahertz (MHz).
		/// </para>
		/// </param>
		public void SetClock(float engineClock, float memoryClock)
		{
			#region Local Variable Definition

			int											statusCode								= 0;

			#endregion

			statusCode												= this.UpdateClockEx(	engineClock, memoryClock);

			// ADL_ERR_INVALID_PARAM becomes an ArgumentException. Every other failure, including
			// ADL_ERR_NOT_SUPPORTED and the -1 from the Overdrive 6 path, an InvalidOperationException.
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				if (AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM == statusCode)
				{
					throw new ArgumentException();
				}
				throw new InvalidOperationException();
			}

		}


		/// <summary>
		/// This function detects if power control features are supported.
		/// </summary>
		public bool IsPowerControlSupported()
		{
			return this.CheckPowerControlCap();
		}


		/// <summary>
		/// This function retrieves the set of power slider limits and trim values.
		/// </summary>
		/// <param name="pPowerControlInfo">
		/// <para>
		/// Keeps fields of <see cref="GraphicsPowerControlInfo"/> structure.
		/// </para>
		/// </param>
		public void GetPowerControlInfo(ref GraphicsPowerControlInfo pPowerControlInfo)
		{
			this.RetrievePowerControlInfo(ref pPowerControlInfo);
		}


		/// <summary>
		/// This function updates GPU power control value.
		/// </summary>
		/// <param name="newValue">
		/// <para>
		/// New power control value to set.
		/// </para>
		/// </param>
		public void SetPowerControl(float newValue)
		{
			this.UpdatePowerControl(newValue);
		}


		/// <summary>
		/// This function retrieves GPU temperature value.
		/// </summary>
		/// <param name="pCurrentTemperature">
		/// <para>
		/// Current temperature value, in degree celcius.
		/// </para>
		/// </param>
		public void GetTemperature(ref float pCurrentTemperature)
		{
			this.RetrieveTemperature(ref pCurrentTemperature);
		}


		/// <summary>
		/// This function retrives current GPU activity and status.
		/// </summary>
		/// <param name="pGraphicsPMActivity">
		/// <para>
		/// Current GPU activity and status, such as engine clock, memory clock, Vddc and GPU workload.
		/// </para>
		/// </param>
		public void GetCurrentActivity(ref GraphicsPowerManagementActivity pGraphicsPMActivity)
		{
			this.RetrieveCurrentActivity(ref pGraphicsPMActivity);
		}


		/// <summary>
		/// This function retrieves fan speed cells.
		/// </summary>
		/// <param name="pFanSpeedInfo">
		/// <para>
		/// FanInfo fields.
		/// </para>
		/// </param>
		public void GetFanSpeedInfo(ref GraphicsFanSpeedInfo pFanSpeedInfo)
		{
			this.RetrieveFanSpeedInfo(ref pFanSpeedInfo);
		}

		/// <summary>
		/// This function retrieves fan speed value.
		/// </summary>
		/// <param name="pFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pbFanCtrlFlagUserDefinedSpeed">
		/// <para>
		/// UserDefined value is set to true if the fan speed is from the manufacturer or OEM's custom BIOS or profile.
		/// </para>
		/// </param>
		public void GetFanSpeed(	ref float pFanSpeed,
									ref bool pbFanCtrlFlagUserDefinedSpeed,
									bool bSpeedTypeRpm)
		{
			this.RetrieveFanSpeed(ref pFanSpeed, ref pbFanCtrlFlagUserDefinedSpeed, bSpeedTypeRpm);
		}

		/// <summary>
		/// This function retrieves fan speed value and fan speed type.
		/// </summary>
		/// <param name="pFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pFanSpeedType">
		/// <para>
		/// The type of the retrieved fan speed value.
		/// </para>
		/// </param>
		public void GetFanSpeed(ref float pFanSpeed,
								ref FanSpeedType pFanSpeedType)
		{
			this.RetrieveFanSpeed(ref pFanSpeed, ref pFanSpeedType);
		}


		/// <summary>
		/// This function Modifies fan speed in percentage.
		/// </summary>
		public void SetFanSpeed(float workloadPercetage)
		{
			this.UpdateFanSpeed(workloadPercetage);
		}


		/// <summary>
		/// This function restores default fan speed.
		/// </summary>
		public void SetFanSpeedToDefault()
		{
			this.UpdateFanSpeedToDefault();
		}


		/// <summary>
		/// This function retrieves current adapt link table.
		/// </summary>
		/// <param name="pAdaptLinkTable">
		/// <para>Pointer to the (pre-allocated) adapter list.</para>
		/// </param>
		public void GetAdaptLink(ref List< int >                    pAdaptLinkTable)
		{
			#region Local Variables Definition
		
			bool														isMasterAdapter								= false;
			bool										                isSupported								    = false;
			bool												        isEnabled								    = false;

			#endregion

			// An unsupported adapter returns before the list is touched, so any entries the caller
			// left in it remain.
			if (false == this.Supported)
			{
				return;
			}

			this.RetrieveCrossfireCaps(	ref isMasterAdapter, 
										ref isSupported, 
										ref isEnabled, 
										ref pAdaptLinkTable);

			return;

		}


		/// <summary>
		/// This function specifies GUI title string.
		/// </summary>
		/// <param name="tunningFeature">
		/// <para>
		/// Radeon Overdrive features.
		/// </para>
		/// </param>
		/// <param name="pDisplayText">
		/// <para>
		/// Corresponding string for tunningFeature.
		/// </para>
		/// </param>
		public void GetTitle(	AmdRadeonTunningFeatures	tunningFeature,
								ref string 					pDisplayText)
		{
			// m_languageProvider is created in the first constructor step, so it exists for any
			// fully constructed instance.
			this.m_languageProvider.GetString(	tunningFeature, 
												ref pDisplayText);
		}

		/// <summary>
		/// This function specifies GUI title string.
		/// </summary>
		/// <param name="hardwareMonitorType">
		/// <para>
		/// Radeon Hardware Monitor features.
		/// </para>
		/// </param>
		/// <param name="pDisplayText">
		/// <para>
		/// Corresponding string for hardwareMonitorType.
		/// </para>
		/// </param>
		public void GetTitle(	AmdRadeonHardwareMonitorTypes	hardwareMonitorType,
								ref string 						pDisplayText)
		{
			this.m_languageProvider.GetString(	hardwareMonitorType, 
												ref pDisplayText);
		}


		public void Dispose()
		{
			// Dispose(bool) only sets the flag. Suppressing finalization keeps a later finalizer
			// run from repeating it.
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// This function is called for finalizing all native resource.
		/// </summary>
		/// <param name="disposing">
		/// <para>Boolean value that represents the status of disposing.</para>
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// A second call finds Disposed already true and does nothing.
			if (false == this.Disposed)
			{
				this.Disposed								= true;
			}
		} 

		#endregion
		#region Private Member Method

		#region Private Common Functions
		
		private bool CheckPowerControlCap()
		{
			#region Local Variable Definition

			int									    		statusCode												= 0;

			bool											isSupported											= false;

			int												overdriveParameterCode								= 0;

			#endregion

			// Like the dispatchers, only OverdriveVersion 6 uses the Overdrive 6 call.
			statusCode										= (6 == this.OverdriveVersion) ?
																ADL.ADL_Overdrive6_PowerControl_Caps(	this.AdapterIndex,
																						ref	overdriveParameterCode) :
																ADL.ADL_Overdrive5_PowerControl_Caps(	this.AdapterIndex,
																						ref	overdriveParameterCode);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return isSupported;
			}

			// Only an exact 1 counts as supported. Any other value, or a failed call, reports
			// false.
			isSupported										= (1 == overdriveParameterCode) ? true : false;

			return isSupported;
		}


		/// <summary>
		/// This function retrieves Crossfire capabilities.
		/// </summary>
		/// <param name="pbMasterAdapter">
		/// <para>Boolean value that indicates whether the adapter is a master graphics adapter in Crossfire configuration.</para>
		/// </param>
		/// <param name="pbSupported">
		/// <para>Boolean value that indicates whether Crossfire is supported. Only a Crossfire enabled driver and two or more Crossfire compatible cards in the system can determine the Crossfire support.</para>
		/// </param>
		/// <param name="pbEnabled">
		/// <para>Boolean value that indicates whether the Crossfire compatible cards are paired up and ready for Crossfire configuration.</para>
		/// </param>
		/// <remarks>
		/// <para>
		/// Crossfire enablement is from chipset and GPU point of view. ADL method gets CrossfireX support information from GPU driver and video bios.
		/// </para>
		/// </remarks>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveCrossfireCaps(ref bool pbMasterAdapter, ref bool pbSupported, ref bool pbEnabled)
		{

			#region Local Variables Definition

			int											statusCode							= 0;

			int											combinationCounts					= 0;
			int											combinationIndex					= 0;
			int											index								= 0;

			#endregion

			// The outputs are reset before any ADL call, so every early return leaves all three
			// false. The constructor relies on this because it ignores the returned status.
			pbMasterAdapter									= false;
			pbSupported										= false;
			pbEnabled										= false;

			try
			{

				index										= this.AdapterIndex;

				// 1. Attempt to retrive adapter count.

				statusCode									= ADL.ADL_Adapter_NumberOfCrossfireCaps_Get(	index,
																																ref combinationCounts);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}
            
				// The array length comes from the count query, so Crossfire_Caps has a slot for
				// every combination it reports.
				ADLCrossfireComb[]							combinations						= new ADLCrossfireComb[combinationCounts];

				// 2. Attempt to retrieve best combination information.

				statusCode									= ADL.ADL_Adapter_Crossfire_Caps(	index,
																													ref combinationIndex, 
																													ref combinationCounts,
																													combinations);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				// combinationIndex is written by Crossfire_Caps and selects one entry of the array
				// it filled. Only that combination is queried for its current state.
				ADLCrossfireComb							combination							= combinations[combinationIndex];
				ADLCrossfireInfo							currentInfo							= new ADLCrossfireInfo();
            
				// 3. Attempt to retrieve current Crossfire status information.

				statusCode									= ADL.ADL_Adapter_Crossfire_Get(	index, 
																													ref combination,
																													ref currentInfo);

				if ((AmdAdlStatusCodes.ADL_OK != statusCode) && (AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED != statusCode))
				{
					return statusCode;
				}

				// ADL_ERR_NOT_SUPPORTED from Crossfire_Get is not treated as a failure here. It
				// marks the adapter as not the master, and iSupported and iState are still read
				// from currentInfo.
				pbMasterAdapter								= (AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED == statusCode) ? false : true;
				// Supported needs an exact 1, while Enabled accepts any non-zero state. For
				// example, iSupported 2 gives false, but iState 2 gives true.
				pbSupported									= (	1 == currentInfo.iSupported) ? true : false;
				pbEnabled									= ( 0 != currentInfo.iState) ? true : false;
			}
			catch
			{
				throw;
			}

			return statusCode;

		}


		/// <summary>
		/// This function retrieves Crossfire capabilities.
		/// </summary>
		/// <param name="pbMasterAdapter">
		/// <para>Boolean value that indicates whether the adapter is a master graphics adapter in Crossfire configuration.</para>
		/// </param>
		/// <param name="pbSupported">
		/// <para>Boolean value that indicates whether Crossfire is supported. Only a Crossfire enabled driver and two or more Crossfire compatible cards in the system can determine the Crossfire support.</para>
		/// </param>
		/// <param name="pbEnabled">
		/// <para>Boolean value that indicates whether the Crossfire compatible cards are paired up and ready for Crossfire configuration.</para>
		/// </param>
		/// <param name="pAdaptLinkTable">
		/// <para>Pointer to the (pre-allocated) adapter link list.</para>
		/// </param>
		/// <remarks>
		/// <para>
		/// Crossfire enablement is from chipset and GPU point of view. ADL method gets CrossfireX support information from GPU driver and video bios.
		/// </para>
		/// </remarks>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveCrossfireCaps(	ref bool pbMasterAdapter,
											ref bool pbSupported,
											ref bool pbEnabled,
											ref List< int >	pAdaptLinkTable)
		{

			#region Local Variables Definition

			int											statusCode							= 0;

			int											combinationCounts					= 0;
			int											combinationIndex					= 0;
			int											index								= 0;

			#endregion

			pbMasterAdapter									= false;
			pbSupported										= false;
			pbEnabled										= false;

			// The list is cleared before querying so that entries from an earlier call cannot mix
			// with new ones. On any failure below the list ends up empty. The caller must pass a
			// non-null list, because Count is read before anything else.
			if (pAdaptLinkTable.Count > 0)
			{
				pAdaptLinkTable.Clear();
			}

			try
			{

				index										= this.AdapterIndex;

				// 1. Attempt to retrive adapter count.

				statusCode									= ADL.ADL_Adapter_NumberOfCrossfireCaps_Get(	index,
																																ref combinationCounts);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}
            
				ADLCrossfireComb[]							combinations						= new ADLCrossfireComb[combinationCounts];

				// 2. Attempt to retrieve best combination information.

				statusCode									= ADL.ADL_Adapter_Crossfire_Caps(	index,
																													ref combinationIndex,
																													ref combinationCounts,
																													combinations);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				ADLCrossfireComb							combination							= combinations[combinationIndex];
				ADLCrossfireInfo							currentInfo							= new ADLCrossfireInfo();
            
				// 3. Attempt to retrieve current Crossfire status information.

				statusCode									= ADL.ADL_Adapter_Crossfire_Get(	index,
																													ref combination,
																													ref currentInfo);

				if ((AmdAdlStatusCodes.ADL_OK != statusCode) && (AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED != statusCode))
				{
					return statusCode;
				}

				pbMasterAdapter								= (AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED == statusCode) ? false : true;
				pbSupported									= (	1 == currentInfo.iSupported) ? true : false;
				pbEnabled									= ( 0 != currentInfo.iState) ? true : false;

				// The loop is bounded by the adapter count that ADL reports for this combination,
				// not by the length of iAdaptLink.
				for (int i = 0; i < combination.iNumLinkAdapter; i++)
				{
					pAdaptLinkTable.Add(combination.iAdaptLink[i]);
				}


			}
			catch
			{
				throw;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves Overdrive capabilities.
		/// </summary>
		private int RetrieveOverdriveCaps(	ref bool		pbSupported,
											ref bool		pbEnabled,
											ref int			piVersion)
		{
			#region Local Variables Definition

			int												statusCode									= 0;

			int												index										= 0;

			// The initial 1 values are only inputs to the call. The outputs are written only on
			// ADL_OK, and only an exact 1 counts as supported or enabled.
			int												supported									= 1;
			int												enabled										= 1;
			int												version										= 0;

			#endregion

			pbSupported										= false;
			pbEnabled										= false;
			piVersion										= 0;

			index											= this.AdapterIndex;

			statusCode										= ADL.ADL_Overdrive_Caps(	index,
																											ref supported,
																											ref enabled,
																											ref version);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			pbSupported										= (	1 == supported) ? true : false;
			pbEnabled										= (	1 == enabled) ? true : false;
			piVersion										= version;

			return statusCode;
		}


		/// <summary>
		/// This function retrieves the minimum and maximum engine clock, memory clock and GPU Vddc limits.
		/// </summary>
		/// <param name="pAdapterClockInfo">
		/// <para>Pointer to <see cref="ADLAdapterODClockInfo"/> structure.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveClockInfo(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{

			#region Local Variables Definition

			// Call status code.
			int											statusCode							= 0;

			// Adapter clock information fields
			ADLAdapterODClockInfo						clockInfo;

			#endregion

			// 1. Validation checks.

			if (null == pAdapterClockInfo)
			{
				// A null destination returns ADL_ERR_INVALID_PARAM instead of throwing.
				statusCode									= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}

			try
			{

				// 2. Initial values for ADLAdapterODClockInfo.
				clockInfo									= new ADLAdapterODClockInfo();
				// ADL reads iSize to know the size of the structure it is given, so it must be set
				// before the call.
				clockInfo.iSize								= Marshal.SizeOf(typeof(ADLAdapterODClockInfo));
			
				statusCode									= ADL.ADL_Display_ODClockInfo_Get(this.AdapterIndex, ref clockInfo);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				// ODClockInfo values are written first. The AssignValue below then replaces only
				// Maximum and Minimum of both clocks with the Overdrive ranges, so Default,
				// Current, Requested and Step still come from ODClockInfo. Reversing the two calls
				// would let the ODClockInfo limits win.
				this.AssignValue(clockInfo, ref pAdapterClockInfo);

				GraphicsParameterRange						engineClockRange						= new GraphicsParameterRange();
				GraphicsParameterRange						memoryClockRange						= new GraphicsParameterRange();
				GraphicsParameterRange						vddcRange								= new GraphicsParameterRange();

				statusCode									= this.RetrieveODParameters(	ref engineClockRange, 
																							ref memoryClockRange, 
																							ref vddcRange);

				// On failure the ODClockInfo limits stay, rather than the zeroed ranges.
				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				this.AssignValue(	ref engineClockRange,
									ref memoryClockRange,
									ref pAdapterClockInfo);

			}
			catch (Exception e)
			{
				// The exception text goes to the console, and the exception is then rethrown
				// unchanged.
				System.Console.WriteLine(e.ToString());
				throw;
			}

			return statusCode;

		}


		/// <summary>
		/// This function modifies GPU core and memory clocks.
		/// </summary>
		/// <param name="engineClock">
		/// <para>The core clock in megahertz (MHz).</para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>The memory clock in megahertz (MHz).</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		/// <seealso cref="GetClockInfo"/>
		private int UpdateClock(	float	engineClock,
									float	memoryClock)
		{

			#region Local Variables Definition

			// Status code.
			int											statusCode							= 0;

			// ADLAdapterODClockInfo data structure.
			ADLAdapterODClockInfo						clockInfo;
			// Clock-config path: it reads the adapter limits, range-checks both clocks, sets them,
			// then flushes driver data. Nothing is written to the adapter unless both clocks pass.
			ADLAdapterODClockConfig						clockConfig;

			// Converted clock value from floating point to integer.
			int											maximumEngineClock					= 0;

			int											maximumMemoryClock					= 0;

			#endregion


			// 1. Validation checks.

			if (0.0 == engineClock)
			{
				// Exactly zero is rejected before any ADL call. Other out-of-range values are
				// caught below against the adapter's own limits.
				statusCode									= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}

			if (0.0 == memoryClock)
			{
				statusCode									= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}

			try
			{

				// 2. Initial values for ADLAdapterODClockInfo.
				clockInfo									= new ADLAdapterODClockInfo();
				clockInfo.iSize								= Marshal.SizeOf(typeof(ADLAdapterODClockInfo));

				// 2.1. Attempt to retrieve information about adapter clock.
				statusCode									= ADL.ADL_Display_ODClockInfo_Get(this.AdapterIndex, ref clockInfo);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				// 3. Validate value range.

				maximumEngineClock							= ConvertNumeric.ToSavingFormat(engineClock, this.Precision);
				maximumMemoryClock							= ConvertNumeric.ToSavingFormat(memoryClock, this.Precision);

				// Bounds are inclusive: a clock equal to iMinClock or iMaxClock passes. Both sides
				// use the ADL units produced with the same Precision, so inputs and limits are
				// compared on one scale.
				if (maximumEngineClock > clockInfo.sEngineClock.iMaxClock)
				{
					statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
					return statusCode;
				}
				
				if (maximumEngineClock < clockInfo.sEngineClock.iMinClock)
				{
					statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
					return statusCode;
				}

				if (maximumMemoryClock > clockInfo.sMemoryClock.iMaxClock)
				{
					statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
					return statusCode;
				}
				
				if (maximumMemoryClock < clockInfo.sMemoryClock.iMinClock)
				{
					statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
					return statusCode;
				}

				// 4. Initial values for ADLAdapterODClockConfig.
				clockConfig									= new ADLAdapterODClockConfig();
				clockConfig.iSize							= Marshal.SizeOf(typeof(ADLAdapterODClockConfig));
				// Up and down hysteresis flags for fan and graphics.
				clockConfig.iFlags							= 15;

				clockConfig.iEngineClock					= maximumEngineClock;
				clockConfig.iMemoryClock					= maximumMemoryClock;

				// 4.1. Attempt to modify adapter clock configuration.
				statusCode									= ADL.ADL_Display_ODClockConfig_Set(this.AdapterIndex, ref clockConfig);

				// A failed Set returns before the flush, so driver data is flushed only after an
				// accepted configuration.
				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

				// 4.2. Attempt to synchronous Overdrive clocks.
				statusCode									= ADL.ADL_Flush_Driver_Data(this.AdapterIndex);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.ToString());
				throw;
			}

			return statusCode;

		}


		/// <summary>
		/// This function retrieves adapter display information.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveDisplayInfo(ref string	pDisplayName, 
										ref int		pDisplayType, 
										ref int		pDisplayOutputType, 
										ref int		pDisplayConnector)
		{

			#region Local Variables Definition

			// Call status code.
			int											statusCode							= 0;

			// Adapter index.
			int											index								= 0;

			int											displayCounts						= 0;

			#endregion


			index											= this.AdapterIndex;
			
			// 1. Initial values.
			pDisplayName									= string.Empty;
			pDisplayType									= 0;
			pDisplayOutputType								= 0;
			pDisplayConnector								= 0;
			
			// 2. Attempt to retrieve adapter display information (forced update).
			ADLDisplayInfo[]								adapterDisplayInfos			= null;

			// The final argument 1 requests the forced update noted above. displayCounts is
			// written by the call and bounds the loop below.
			statusCode										= ADL.ADL_Display_DisplayInfo_Get(	index,
																													ref displayCounts,
																													out adapterDisplayInfos,
																													1);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// A null array still returns ADL_OK, with every output left at its initial empty or
			// zero value.
			if (null == adapterDisplayInfos)
			{
				return statusCode;
			}

			// 3. Validates output results; the display must be connected (1) and mapped (2).
			for (int i = 0; i < displayCounts; i++)
			{

				// Masking with 3 and comparing to 3 requires both bits to be set: a value of 3
				// passes, while 1 or 2 alone fails. The display must also belong to this logical
				// adapter, so displays of other adapters in the same list are skipped. The first
				// display that passes wins.
				if (	(	((1 | 2) & adapterDisplayInfos[i].DisplayInfoValue) == (1 | 2)	)
					&&
					(
							index == adapterDisplayInfos[i].DisplayID.DisplayLogicalAdapterIndex
					)
				)
				{
					// A null name from ADL is turned into string.Empty, so DisplayName is never
					// null.
					pDisplayName							= (	string.IsNullOrEmpty(adapterDisplayInfos[i].DisplayName)) ? string.Empty : adapterDisplayInfos[i].DisplayName;
					pDisplayType							= adapterDisplayInfos[i].DisplayType;
					pDisplayOutputType						= adapterDisplayInfos[i].DisplayOutputType;
					pDisplayConnector						= adapterDisplayInfos[i].DisplayConnector;
					break;
				}

			}

			return statusCode;

		}

		/// <summary>
		/// This function retrieves power control information.
		/// </summary>
		/// <param name="pPowerControlInfo">
		/// <para>Power control information table.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrievePowerControlInfo(ref GraphicsPowerControlInfo pPowerControlInfo)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			// Only OverdriveVersion 6 uses the Overdrive 6 call. Version 5, any other value, and
			// the 0 left by a failed caps query all fall to the Overdrive 5 call. The other
			// dispatchers below follow the same rule.
			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrievePowerControlInfo(ref pPowerControlInfo);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrievePowerControlInfo(ref pPowerControlInfo);
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function updates GPU power control value.
		/// </summary>
		/// <param name="newValue">
		/// <para>
		/// New power control value to set.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int UpdatePowerControl(float newValue)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_UpdatePowerControl(newValue);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_UpdatePowerControl(newValue);
				}

				break;
			}

			return statusCode;
		}

		
		/// <summary>
		/// This function retrieves GPU temperature value.
		/// </summary>
		/// <param name="pCurrentTemperature">
		/// <para>Current temperature value, in degree celcius.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveTemperature(ref float pCurrentTemperature)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveTemperature(ref pCurrentTemperature);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveTemperature(ref pCurrentTemperature);
				}
				break;
			}

			return statusCode;
		}


		
		/// <summary>
		/// This function retrives current fan speed information.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveFanSpeedInfo(ref GraphicsFanSpeedInfo pFanSpeedInfo)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveFanSpeedInfo(ref pFanSpeedInfo);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveFanSpeedInfo(ref pFanSpeedInfo);
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrives current GPU activity and status.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveCurrentActivity(ref GraphicsPowerManagementActivity pGraphicsPMActivity)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveCurrentActivity(ref pGraphicsPMActivity);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveCurrentActivity(ref pGraphicsPMActivity);
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves fan speed value.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveFanSpeed(ref float	pCurrentFanSpeed,
									ref bool	pbFanCtrlFlagUserDefinedSpeed,
									bool		  bSpeedTypeRpm)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveFanSpeed(ref pCurrentFanSpeed, 
                                                                                        ref pbFanCtrlFlagUserDefinedSpeed,
                                                                                        bSpeedTypeRpm);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveFanSpeed(	ref pCurrentFanSpeed, 
                                                                                        ref pbFanCtrlFlagUserDefinedSpeed,
                                                                                        bSpeedTypeRpm);
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves fan speed value and fan speed type.
		/// </summary>
		/// <param name="pFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pFanSpeedType">
		/// <para>
		/// The type of the retrieved fan speed value.
		/// </para>
		/// </param>
		private int RetrieveFanSpeed(ref float	pFanSpeed,
									ref FanSpeedType pFanSpeedType)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveFanSpeed(ref pFanSpeed, 
                                                                                        ref pFanSpeedType);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveFanSpeed(	ref pFanSpeed, 
                                                                                        ref pFanSpeedType);
				}
				break;
			}

			return statusCode;
		}

		
		/// <summary>
		/// This function Modifies fan speed in percentage.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int UpdateFanSpeed(float workloadPercetage)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_UpdateFanSpeed(workloadPercetage);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_UpdateFanSpeed(workloadPercetage);
				}
				break;
			}

			return statusCode;

		}


		/// <summary>
		/// This function restores default fan speed.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int UpdateFanSpeedToDefault()
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_UpdateFanSpeedToDefault();
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_UpdateFanSpeedToDefault();
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves minimum and maximum overdrive parameters and MUST be called before modifying engine and memory clocks.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveODParameters(ref GraphicsParameterRange pEngineClockRange, 
										ref GraphicsParameterRange pMemoryClockRange, 
										ref GraphicsParameterRange pVddcRange)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;
			float												engineClockValue										= 0.00f;
			float												memoryClockValue										= 0.00f;

			#endregion

			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrieveODParameters(	ref pEngineClockRange, 
                                                                                        					ref pMemoryClockRange, 
                                                                                        					ref pVddcRange);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrieveODParameters(	ref pEngineClockRange, 
                                                                                        					ref pMemoryClockRange, 
                                                                                        					ref pVddcRange);
				}
				break;
			}

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// The Overdrive range minimum is replaced by the clocks of the lowest performance
			// level. For example, a range starting at 100 MHz with level 0 at 300 MHz reports 300
			// as Minimum. Maximum and Step keep the range values. If this query fails, the range
			// minimum stays and that status is returned.
			statusCode												= this.RetrievePerformanceMinimumLevel(	out engineClockValue,
																									out memoryClockValue);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			pEngineClockRange.Minimum								= engineClockValue;
			pMemoryClockRange.Minimum								= memoryClockValue;

			return statusCode;
		}



		/// <summary>
		/// This function retrieves current engineclock and memoryclock level.
		/// </summary>
		/// <param name="pAdapterClockInfo">
		/// <para>Keeps the information of adapter clock.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrieveClockInfoEx(ref GraphicsAdapterClockInfo		pAdapterClockInfo)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion


			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrievePerformanceLevel(	ref pAdapterClockInfo);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrievePerformanceLevel(	ref pAdapterClockInfo);
				}
				break;
			}

			return statusCode;
		}


		/// <summary>
		/// This function modifies GPU core and memory clocks.
		/// </summary>
		/// <param name="engineClock">
		/// <para>The core clock, in megahertz (MHz).</para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>The memory clock, in megahertz (MHz).</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int UpdateClockEx(	float												engineClock,
									float												memoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion


			// The Overdrive 6 path checks both clocks against the adapter range before calling
			// ADL. On the Overdrive 5 path the clocks go to ADL unchecked, so whether SetClock
			// throws ArgumentException depends on the code ADL returns.
			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_UpdatePerformanceLevel(engineClock, memoryClock);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_UpdatePerformanceLevel(engineClock, memoryClock);
				}
				break;
			}

			return statusCode;

		}


		/// <summary>
		/// This function retrieves minimum engine clock and memory clock.
		/// </summary>
		/// <param name="piEngineClock">
		/// <para>Keeps the new minimum engine clock to tune up during performance duration.</para>
		/// </param>
		/// <param name="piMemoryClock">
		/// <para>Keeps the new minimum memory clock to tune up during performance duration.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int RetrievePerformanceMinimumLevel(	out float	piEngineClock,
													out	float	piMemoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion


			switch (this.OverdriveVersion)
			{

				case 6:
				{
					statusCode												= this.Overdrive6_RetrievePerformanceMinimumLevel(	out piEngineClock,
                                                                                                out piMemoryClock);
				}
				break;

				case 5:
				default:
				{
					statusCode												= this.Overdrive5_RetrievePerformanceMinimumLevel(	
                                                                                                out piEngineClock,
                                                                                                out piMemoryClock);
				}
				break;
			}

			return statusCode;

		}

		/// <summary>
		/// This function retrieves Overdrive 5 power control information.
		/// </summary>
		/// <param name="pPowerControlInfo">
		/// <para>
		/// Keeps fields of <see cref="GraphicsPowerControlInfo"/> structure.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrievePowerControlInfo(ref GraphicsPowerControlInfo pPowerControlInfo)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLPowerControlInfo								powerControlInfo;
      
			int												currentSetting											= 0;

			int												defaultSetting											= 0;

			#endregion
			
			if (null == pPowerControlInfo)
			{
				statusCode									= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}

			// All five fields are zeroed first. A failure in the first query leaves all of them 0.
			// A failure in the second leaves Maximum, Minimum and Step filled but Default and
			// Current at 0.
			pPowerControlInfo.Default						= 0.00f;
			pPowerControlInfo.Current						= 0.00f;
			pPowerControlInfo.Maximum						= 0.00f;
			pPowerControlInfo.Minimum						= 0.00f;
      		pPowerControlInfo.Step							= 0.00f;

			try
			{

				powerControlInfo						= new ADLPowerControlInfo();

				// 1. Attempt to retrieve minimum, maximum and step value of power control settings.

				statusCode								= ADL.ADL_Overdrive5_PowerControlInfo_Get(	this.AdapterIndex,
																														ref powerControlInfo);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					// Keep default value while exceptions raised.
					return statusCode;
				}

				pPowerControlInfo.Maximum				= powerControlInfo.iMaxValue;
				pPowerControlInfo.Minimum				= powerControlInfo.iMinValue;
				pPowerControlInfo.Step					= powerControlInfo.iStepValue;

				// 2. Attempt to retrieve current and default setting values.

				statusCode								= ADL.ADL_Overdrive5_PowerControl_Get(	this.AdapterIndex,
																														ref currentSetting,
																														ref defaultSetting);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					// Keep default value while exceptions raised.
					return statusCode;
				}

				pPowerControlInfo.Default				= defaultSetting;
				pPowerControlInfo.Current				= currentSetting;

			}
			catch
			{
				throw;
			}

			return statusCode;
		}



		/// <summary>
		/// This function updates GPU power control value.
		/// </summary>
		/// <param name="newValue">
		/// <para>
		/// New power control value to set.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_UpdatePowerControl(float newValue)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			int												powerControlValue										= 0;

			#endregion

			try
			{

				// Convert.ToInt32 rounds half to even, so 12.5 becomes 12 and 13.5 becomes 14. NaN
				// or a value outside the Int32 range throws OverflowException, which the catch
				// below rethrows.
				powerControlValue						= Convert.ToInt32(newValue);

				// Attempt to modify Power Control value.

				statusCode								= ADL.ADL_Overdrive5_PowerControl_Set(	this.AdapterIndex,
																													powerControlValue);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

			}
			catch
			{
				throw;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves GPU temperature value.
		/// </summary>
		/// <param name="pCurrentTemperature">
		/// <para>Current temperature value, in degree celcius.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveTemperature(ref float pCurrentTemperature)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;
			ADLTemperature									thermalTemperature;

			#endregion
			
			thermalTemperature							= new ADLTemperature();
			pCurrentTemperature							= 0.00f;
			
			// Reads thermal controller 0, the same controller index the Overdrive 5 fan calls use.
			statusCode									= ADL.ADL_Overdrive5_Temperature_Get(	this.AdapterIndex,
																											0,
																											ref thermalTemperature);

			// On failure the output stays at the 0 set above. A reading of 65500 gives 65.5 °C.
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Celsius = (value * 0.001)
			pCurrentTemperature							= 0.001f * thermalTemperature.Temperature;

			return statusCode;

		}


		
		/// <summary>
		/// This function retrives fan speed capability information.
		/// </summary>
		/// <param name="pFanSpeedInfo">
		/// <para>
		/// FanInfo Structure.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveFanSpeedInfo(ref GraphicsFanSpeedInfo pFanSpeedInfo)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLFanSpeedInfo									fanSpeedInfo;

			#endregion

			fanSpeedInfo								= new ADLFanSpeedInfo();
			// ADL reads Size to know the structure size, so it must be set before the call.
			fanSpeedInfo.Size							= Marshal.SizeOf(typeof(ADLFanSpeedInfo));

			statusCode									= ADL.ADL_Overdrive5_FanSpeedInfo_Get(this.AdapterIndex,
																												0,
																												ref fanSpeedInfo);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			this.AssignValue(	fanSpeedInfo, ref pFanSpeedInfo);
			return statusCode;
		}


		/// <summary>
		/// This function retrives current GPU activity and status.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveCurrentActivity(ref GraphicsPowerManagementActivity pGraphicsPMActivity)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLPMActivity									activityData;

			#endregion

			// A null destination returns the initial status of 0 without querying ADL. This
			// differs from the power control path, which returns ADL_ERR_INVALID_PARAM.
			if (null == pGraphicsPMActivity)
			{
				return statusCode;
			}

			pGraphicsPMActivity.EngineClock						= 0;
			pGraphicsPMActivity.MemoryClock						= 0;
			pGraphicsPMActivity.Vddc							= 0;
			pGraphicsPMActivity.ActivityPercent					= 0;
			pGraphicsPMActivity.CurrentPerformanceLevel			= 0;
			pGraphicsPMActivity.CurrentBusSpeed					= 0;
			pGraphicsPMActivity.CurrentBusLanes					= 0;
			pGraphicsPMActivity.MaximumBusLanes					= 0;

			activityData								= new ADLPMActivity();
			activityData.Size							= Marshal.SizeOf(typeof(ADLPMActivity));

			statusCode									= ADL.ADL_Overdrive5_CurrentActivity_Get(	this.AdapterIndex,
																												ref activityData);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			this.AssignValue(activityData, ref pGraphicsPMActivity);

			return statusCode;
		}


		/// <summary>
		/// This function retrieves fan speed value and fan speed type.
		/// </summary>
		/// <param name="pFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pFanSpeedType">
		/// <para>
		/// The type of the retrieved fan speed value.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveFanSpeed(ref float pFanSpeed,
												ref FanSpeedType pFanSpeedType)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			int												speedTypeOptions											= 0;

			ADLFanSpeedInfo									fanSpeedInfo;
			ADLFanSpeedValue								fanSpeedValue;

			int												fanCtrlFlag											= 0;

			#endregion

			// 1. Initialization.

			pFanSpeed									= 0.00f;
			pFanSpeedType								= FanSpeedType.Percent;

			fanSpeedInfo								= new ADLFanSpeedInfo();
			fanSpeedInfo.Size							= Marshal.SizeOf(typeof(ADLFanSpeedInfo));


			// 2. Attempt to retrieve fan speed capability.
			statusCode									= ADL.ADL_Overdrive5_FanSpeedInfo_Get(this.AdapterIndex,
																												0,
																												ref fanSpeedInfo);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// 3. Check attributes (1: percent, 2: RPM).

			speedTypeOptions							= (1 == (fanSpeedInfo.Flags & 1)) ? 1 : 2;

			// 4. Attempt to retrieve fan speed value.


			fanSpeedValue								= new ADLFanSpeedValue();
			// Requests the unit the controller supports: bit 0 of Flags set asks for percent (1),
			// otherwise RPM (2). For example, Flags 3 requests percent and Flags 2 requests RPM.
			fanSpeedValue.SpeedType						= speedTypeOptions;

			statusCode									= ADL.ADL_Overdrive5_FanSpeed_Get(	this.AdapterIndex,
																												0,
																												ref fanSpeedValue);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			pFanSpeed									= fanSpeedValue.FanSpeed;

			if (1 == (fanSpeedInfo.Flags & 1))
			{
				pFanSpeedType							= FanSpeedType.Percent;
			}
			else if (2 == speedTypeOptions)
			{
				pFanSpeedType							= FanSpeedType.RPM;
			}
			else
			{

				fanCtrlFlag								= fanSpeedValue.Flags & 1;

				if (1 == fanCtrlFlag)
				{
					pFanSpeedType						= FanSpeedType.UserDefined;
				}

			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves fan speed value.
		/// </summary>
		/// <param name="pCurrentFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pbFanCtrlFlagUserDefinedSpeed">
		/// <para>
		/// UserDefined value is set to true if the fan speed is from the manufacturer or OEM's custom BIOS or profile.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveFanSpeed(ref float pCurrentFanSpeed,
												ref bool pbFanCtrlFlagUserDefinedSpeed,
												bool      bSpeedTypeRpm)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLFanSpeedValue								fanSpeedValue;

			int												fanCtrlFlag												= 0;

			#endregion

			pCurrentFanSpeed							= 0.00f;
			pbFanCtrlFlagUserDefinedSpeed				= false;

			fanSpeedValue								= new ADLFanSpeedValue();
			// false requests percent (1) and true requests RPM (2). The value returned is in the
			// requested unit.
			fanSpeedValue.SpeedType						= (bSpeedTypeRpm == false) ? 1 : 2;

			statusCode									= ADL.ADL_Overdrive5_FanSpeed_Get(	this.AdapterIndex,
																												0,
																												ref fanSpeedValue);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			pCurrentFanSpeed							= fanSpeedValue.FanSpeed;

			// Bit 0 of the returned Flags marks a user-defined speed. For example, Flags 1 and
			// Flags 3 both report true.
			fanCtrlFlag									= fanSpeedValue.Flags & 1;
			pbFanCtrlFlagUserDefinedSpeed				= (1 == fanCtrlFlag) ? true : false;
 
			return statusCode;

		}


		/// <summary>
		/// This function Modifies fan speed in percentage.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_UpdateFanSpeed(float workloadPercetage)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLFanSpeedValue								fanSpeedValue;

			#endregion

			fanSpeedValue								= new ADLFanSpeedValue();
			// SpeedType 1 sends the value as a percentage. Flags 1 is the same bit that the
			// Overdrive 5 read treats as user-defined, so a later read reports this speed as
			// user-defined. Convert.ToInt32 rounds half to even: 55.5 becomes 56 and 54.5 becomes
			// 54.
			fanSpeedValue.SpeedType						= 1;
			fanSpeedValue.Flags							= 1;
			fanSpeedValue.FanSpeed						= Convert.ToInt32(workloadPercetage);        

			statusCode									= ADL.ADL_Overdrive5_FanSpeed_Set(	this.AdapterIndex,
																												0,
																												ref fanSpeedValue);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			return statusCode;

		}


		/// <summary>
		/// This function restores default fan speed.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_UpdateFanSpeedToDefault()
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion


			// Controller 0 is the one the Overdrive 5 fan setter and readers use.
			statusCode									= ADL.ADL_Overdrive5_FanSpeedToDefault_Set(	this.AdapterIndex,
																														0);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}
 
			return statusCode;

		}


		/// <summary>
		/// This function retrieves minimum and maximum overdrive parameters and MUST be called before modifying engine and memory clocks.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrieveODParameters(ref GraphicsParameterRange pEngineClockRange, 
										ref GraphicsParameterRange pMemoryClockRange, 
										ref GraphicsParameterRange pVddcRange)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLODParameters									overdriveParameters;

			#endregion

			// 1. Initial value.

			overdriveParameters							= new ADLODParameters();
			// ADL reads iSize to know the structure size, so it must be set before the call.
			overdriveParameters.iSize					= Marshal.SizeOf(typeof(ADLODParameters));


			// 2. Attemp to retrieve Overdrive parameters.
			statusCode									= ADL.ADL_Overdrive5_ODParameters_Get(	this.AdapterIndex,
																							ref overdriveParameters);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// The clock ranges are converted with Precision. The Vddc range is copied without
			// conversion.
			AssignValue(	overdriveParameters, 
							ref pEngineClockRange, 
							ref pMemoryClockRange, 
							ref pVddcRange);

			return statusCode;
		}


		/// <summary>
		/// This function modifies the value of GPU core and memory clocks.
		/// </summary>
		/// <param name="engineClock">
		/// <para>
		/// The core clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>
		/// The memory clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_UpdatePerformanceLevel(	float										engineClock,
														float										memoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLODParameters									overdriveParameters;
			ADLODPerformanceLevels							performanceLevels;

			int												performanceLevelsSize									= 0;
			int												levelsLength											= 0;


			#endregion

			// 1. Load ODParameters; need to check number of performance levels.

			overdriveParameters							= new ADLODParameters() ;
			overdriveParameters.iSize					= Marshal.SizeOf(typeof(ADLODParameters));

			statusCode									= ADL.ADL_Overdrive5_ODParameters_Get(	this.AdapterIndex,
																							ref overdriveParameters);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Zero levels leave no clock to write, which is reported as not supported.
			if (0 == overdriveParameters.iNumberOfPerformanceLevels)
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}

			// 2. Initial values for ADLODPerformanceLevels

				performanceLevelsSize					= Marshal.SizeOf(typeof(ADLODPerformanceLevels)) + 
															Marshal.SizeOf(typeof(ADLODPerformanceLevel)) * (overdriveParameters.iNumberOfPerformanceLevels - 1);

				// The size counts one ADLODPerformanceLevel as already included in
				// ADLODPerformanceLevels. With 3 levels, for example, it is
				// SizeOf(ADLODPerformanceLevels) + 2 × SizeOf(ADLODPerformanceLevel). aLevels is
				// sized to the full count so every level ADL returns has a slot.
				performanceLevels						= new ADLODPerformanceLevels();
				performanceLevels.iSize					= performanceLevelsSize;
				performanceLevels.aLevels				= new ADLODPerformanceLevel[overdriveParameters.iNumberOfPerformanceLevels];
			
			// 3. Attempt to retrieve current Overdrive options.
			statusCode									= ADL.ADL_Overdrive5_ODPerformanceLevels_Get(	this.AdapterIndex,
																								0, 
																								ref performanceLevels);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// The value of level would be the last data.
			levelsLength								= overdriveParameters.iNumberOfPerformanceLevels - 1;
			// Only the highest level changes. With 3 levels, index 2 receives the new clocks,
			// while levels 0 and 1 are written back exactly as read. This is why the Get must
			// succeed first: without it the Set would carry the zeroed levels of a fresh array.
			performanceLevels.aLevels[levelsLength].iEngineClock	= ConvertNumeric.ToSavingFormat(engineClock, this.Precision);
			performanceLevels.aLevels[levelsLength].iMemoryClock	= ConvertNumeric.ToSavingFormat(memoryClock, this.Precision);


			// 4. Attempt to update core and memory clocks.
			statusCode									= ADL.ADL_Overdrive5_ODPerformanceLevels_Set(	this.AdapterIndex,
																															ref performanceLevels);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}
          	
			return statusCode;
		}


		/// <summary>
		/// This function retrieves current engineclock and memoryclock level.
		/// </summary>
		/// <param name="pAdapterClockInfo">
		/// <para>
		/// Keeps the information of adapter clock.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrievePerformanceLevel(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLODParameters									overdriveParameters;
			ADLODPerformanceLevels							performanceLevels;

			int												performanceLevelsSize									= 0;

			#endregion

			// 1. Load ODParameters; need to check number of performance levels.

			overdriveParameters							= new ADLODParameters() ;
			overdriveParameters.iSize					= Marshal.SizeOf(typeof(ADLODParameters));

			statusCode									= ADL.ADL_Overdrive5_ODParameters_Get(	this.AdapterIndex,
																							ref overdriveParameters);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			if (0 == overdriveParameters.iNumberOfPerformanceLevels)
			{
				return statusCode;
			}

			// 2. Initial values for ADLODPerformanceLevels
			performanceLevelsSize					= Marshal.SizeOf(typeof(ADLODPerformanceLevels)) + 
														Marshal.SizeOf(typeof(ADLODPerformanceLevel)) * (overdriveParameters.iNumberOfPerformanceLevels - 1);
			performanceLevels						= new ADLODPerformanceLevels();
			performanceLevels.iSize					= performanceLevelsSize;
			performanceLevels.aLevels				= new ADLODPerformanceLevel[overdriveParameters.iNumberOfPerformanceLevels];
			
			// 3. Attempt to retrieve current Overdrive options.
			statusCode									= ADL.ADL_Overdrive5_ODPerformanceLevels_Get(	this.AdapterIndex, 
																								0, 
																								ref performanceLevels);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Current comes from the highest performance level, while Maximum, Minimum and Step
			// come from the Overdrive ranges.
			AssignValue(	ref overdriveParameters,
							ref performanceLevels,
							ref pAdapterClockInfo);

			return statusCode;
		}


		/// <summary>
		/// This function retrieves minimum engine clock and memory clock.
		/// </summary>
		/// <param name="pEngineClock">
		/// <para>
		/// Keeps the new minimum engine clock to tune up during performance duration.
		/// </para>
		/// </param>
		/// <param name="pMemoryClock">
		/// <para>
		/// Keeps the new minimum memory clock to tune up during performance duration.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive5_RetrievePerformanceMinimumLevel(	out float pEngineClock,
																out float pMemoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLODParameters									overdriveParameters;
			ADLODPerformanceLevels							performanceLevels;

			int												performanceLevelsSize									= 0;

			#endregion

			// The outputs are zeroed first. When the adapter reports zero levels the status is
			// still ADL_OK, so RetrieveODParameters then writes these zeros as the Minimum of both
			// clocks.
			pEngineClock											= 0.00f;
			pMemoryClock											= 0.00f;

			// 1. Load ODParameters; need to check number of performance levels.

			overdriveParameters							= new ADLODParameters() ;
			overdriveParameters.iSize					= Marshal.SizeOf(typeof(ADLODParameters));

			statusCode									= ADL.ADL_Overdrive5_ODParameters_Get(	this.AdapterIndex,
																							ref overdriveParameters);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			if (0 == overdriveParameters.iNumberOfPerformanceLevels)
			{
				return statusCode;
			}

			// 2. Initial values for ADLODPerformanceLevels
			performanceLevelsSize					= Marshal.SizeOf(typeof(ADLODPerformanceLevels)) + 
															Marshal.SizeOf(typeof(ADLODPerformanceLevel)) * (overdriveParameters.iNumberOfPerformanceLevels - 1);
			performanceLevels						= new ADLODPerformanceLevels();
			performanceLevels.iSize					= performanceLevelsSize;
			performanceLevels.aLevels				= new ADLODPerformanceLevel[overdriveParameters.iNumberOfPerformanceLevels];
			
			// 3. Attempt to retrieve current Overdrive options.
			statusCode									= ADL.ADL_Overdrive5_ODPerformanceLevels_Get(	this.AdapterIndex,
																								0, 
																								ref performanceLevels);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			this.AssignValue(	ref performanceLevels,
								out pEngineClock,
								out pMemoryClock);

			return statusCode;
		}


		/// <summary>
		/// This function retrieves Overdrive 6 power control information.
		/// </summary>
		/// <param name="pPowerControlInfo">
		/// <para>
		/// Keeps fields of <see cref="GraphicsPowerControlInfo"/> structure.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrievePowerControlInfo(ref GraphicsPowerControlInfo pPowerControlInfo)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6PowerControlInfo							powerControlInfo;
      
			int												currentSetting											= 0;

			int												defaultSetting											= 0;

			#endregion
			
			if (null == pPowerControlInfo)
			{
				statusCode									= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}

			// As on the Overdrive 5 path, the fields are zeroed first so that any failing step
			// leaves the fields it had not fetched at 0.
			pPowerControlInfo.Default						= 0.00f;
			pPowerControlInfo.Current						= 0.00f;
			pPowerControlInfo.Maximum						= 0.00f;
			pPowerControlInfo.Minimum						= 0.00f;
      		pPowerControlInfo.Step							= 0.00f;

			try
			{

				powerControlInfo						= new ADLOD6PowerControlInfo();

				// 1. Attempt to retrieve minimum, maximum and step value of power control settings.

				statusCode								= ADL.ADL_Overdrive6_PowerControlInfo_Get(	this.AdapterIndex,
																														ref powerControlInfo);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					// Keep default value while exceptions raised.
					return statusCode;
				}

				pPowerControlInfo.Maximum				= powerControlInfo.iMaxValue;
				pPowerControlInfo.Minimum				= powerControlInfo.iMinValue;
				pPowerControlInfo.Step					= powerControlInfo.iStepValue;

				// 2. Attempt to retrieve current and default setting values.

				statusCode								= ADL.ADL_Overdrive6_PowerControl_Get(	this.AdapterIndex,
																														ref currentSetting,
																														ref defaultSetting);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					// Keep default value while exceptions raised.
					return statusCode;
				}

				pPowerControlInfo.Default				= defaultSetting;
				pPowerControlInfo.Current				= currentSetting;

			}
			catch
			{
				throw;
			}

			return statusCode;
		}



		/// <summary>
		/// This function updates GPU power control value.
		/// </summary>
		/// <param name="newValue">
		/// <para>
		/// New power control value to set.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_UpdatePowerControl(float newValue)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			int												powerControlValue										= 0;

			#endregion

			try
			{

				// The same half-to-even rounding and OverflowException rules apply as on the
				// Overdrive 5 path.
				powerControlValue						= Convert.ToInt32(newValue);

				// Attempt to modify Power Control value.

				statusCode								= ADL.ADL_Overdrive6_PowerControl_Set(	this.AdapterIndex,
																													powerControlValue);

				if (AmdAdlStatusCodes.ADL_OK != statusCode)
				{
					return statusCode;
				}

			}
			catch
			{
				throw;
			}

			return statusCode;
		}


		/// <summary>
		/// This function retrieves GPU temperature value.
		/// </summary>
		/// <param name="pCurrentTemperature">
		/// <para>Current temperature value, in degree celcius.</para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveTemperature(ref float pCurrentTemperature)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			int												currentTemperature										= 0;

			float											temperatureResult										= 0.00f;

			#endregion
			
			pCurrentTemperature							= 0.00f;

			statusCode									= ADL.ADL_Overdrive6_Temperature_Get(	this.AdapterIndex,
																											ref currentTemperature);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// A zero reading returns ADL_OK with 0 and skips the conversion.
			if (0 == currentTemperature)
			{
				return statusCode;
			}

			temperatureResult							= 0.001f * currentTemperature;

			// The result is rounded to two decimals, with halves away from zero. For example, a
			// reading of 65437 gives 65.437, which becomes 65.44.
			pCurrentTemperature							= Convert.ToSingle(Math.Round(	temperatureResult,
																						2,
																						MidpointRounding.AwayFromZero));
			
			return statusCode;

		}


		/// <summary>
		/// This function retrives fan speed capability information.
		/// </summary>
		/// <param name="pFanSpeedInfo">
		/// <para>
		/// FanInfo Structure.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveFanSpeedInfo(ref GraphicsFanSpeedInfo pFanSpeedInfo)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6ThermalControllerCaps							fanSpeedInfo;

			#endregion

			fanSpeedInfo							= new ADLOD6ThermalControllerCaps();

			statusCode								= ADL.ADL_Overdrive6_ThermalController_Caps(this.AdapterIndex,
																														ref fanSpeedInfo);
			
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Flags is filled from the thermal controller iCapabilities here, but from
			// ADLFanSpeedInfo.Flags on Overdrive 5. Callers that read Flags must therefore know
			// the OverdriveVersion.
			AssignValue(	fanSpeedInfo, ref pFanSpeedInfo);

			return statusCode;
		}


		/// <summary>
		/// This function retrives current GPU activity and status.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveCurrentActivity(ref GraphicsPowerManagementActivity pGraphicsPMActivity)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6CurrentStatus								activityData;

			#endregion

			if (null == pGraphicsPMActivity)
			{
				return statusCode;
			}

			pGraphicsPMActivity.EngineClock						= 0;
			pGraphicsPMActivity.MemoryClock						= 0;
			pGraphicsPMActivity.Vddc							= 0;
			pGraphicsPMActivity.ActivityPercent					= 0;
			pGraphicsPMActivity.CurrentPerformanceLevel			= 0;
			pGraphicsPMActivity.CurrentBusSpeed					= 0;
			pGraphicsPMActivity.CurrentBusLanes					= 0;
			pGraphicsPMActivity.MaximumBusLanes					= 0;

			activityData								= new ADLOD6CurrentStatus();

			statusCode									= ADL.ADL_Overdrive6_CurrentStatus_Get(	this.AdapterIndex,
																												ref activityData);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			this.AssignValue(activityData, ref pGraphicsPMActivity);

			return statusCode;
		}


		/// <summary>
		/// This function retrieves fan speed value.
		/// </summary>
		/// <param name="pCurrentFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <param name="pbFanSpeedUserDefined">
		/// <para>
		/// UserDefined value is set to true if the fan speed is from the manufacturer or OEM's custom BIOS or profile.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveFanSpeed(ref float pCurrentFanSpeed,
												ref bool pbFanSpeedUserDefined,
												bool bSpeedTypeRpm)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6FanSpeedInfo								currentFanSpeed;

			int												fanCtrlFlag												= 0;

			#endregion

			pCurrentFanSpeed							= 0.00f;
			pbFanSpeedUserDefined						= false;

			currentFanSpeed								= new ADLOD6FanSpeedInfo();
			// true requests RPM (2) and false requests percent (1). The value below is taken from
			// the field for the requested unit.
			currentFanSpeed.iSpeedType					= (true == bSpeedTypeRpm) ? 2 : 1;
			
			statusCode									= ADL.ADL_Overdrive6_FanSpeed_Get(	this.AdapterIndex,
																												ref currentFanSpeed);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			pCurrentFanSpeed							= (true == bSpeedTypeRpm) ? currentFanSpeed.iFanSpeedRPM : currentFanSpeed.iFanSpeedPercent;

			// User exclusive flag (0x100).
			fanCtrlFlag									= currentFanSpeed.iSpeedType & 256;
			pbFanSpeedUserDefined						= ( 0 != fanCtrlFlag) ? true : false;

			return statusCode;

		}

		/// <summary>
		/// This function retrieves fan speed value and fan speed type.
		/// </summary>
		/// <param name="pFanSpeed">
		/// <para>
		/// Current fan rotation speed, in RPM or percent.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveFanSpeed(ref float pFanSpeed,
												ref FanSpeedType pFanSpeedType)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6FanSpeedInfo								fanSpeedInfo;

			#endregion

			pFanSpeed									= 0.00f;
			pFanSpeedType								= FanSpeedType.Percent;

			fanSpeedInfo								= new ADLOD6FanSpeedInfo();
			statusCode									= ADL.ADL_Overdrive6_FanSpeed_Get(	this.AdapterIndex,
																												ref fanSpeedInfo);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// The RPM bit is tested before the percent bit, so a speed type carrying both reports
			// RPM. UserDefined is reported only when neither unit bit is set, and then with speed
			// 0. For example, 3 gives RPM, 257 gives Percent, and 256 gives UserDefined.
			if ( 2 == (fanSpeedInfo.iSpeedType & 2))
			{
				pFanSpeedType							= FanSpeedType.RPM;
				pFanSpeed								= fanSpeedInfo.iFanSpeedRPM;
			}
			
			else if (1 == (fanSpeedInfo.iSpeedType & 1))
			{
				pFanSpeedType							= FanSpeedType.Percent;
				pFanSpeed								= fanSpeedInfo.iFanSpeedPercent;
			}
			else if (256 == (fanSpeedInfo.iSpeedType & 256))
			{
				pFanSpeedType							= FanSpeedType.UserDefined;
				pFanSpeed								= 0;
			}
			else
			{
				pFanSpeed								= 0;
			}
			
			return statusCode;
		}

		
		/// <summary>
		/// This function Modifies fan speed in percentage.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_UpdateFanSpeed(float workloadPercetage)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6FanSpeedValue								newFanSpeed;

			#endregion

			newFanSpeed									= new ADLOD6FanSpeedValue();
			// Type 1 sends the value as a percentage. Unlike the Overdrive 5 setter, no separate
			// user-defined flag is set here.
			newFanSpeed.iSpeedType						= 1;
			newFanSpeed.iFanSpeed						= Convert.ToInt32(workloadPercetage);        

			statusCode									= ADL.ADL_Overdrive6_FanSpeed_Set(	this.AdapterIndex,
																												ref newFanSpeed);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			return statusCode;

		}


		/// <summary>
		/// This function restores default fan speed.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_UpdateFanSpeedToDefault()
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion


			statusCode									= ADL.ADL_Overdrive6_FanSpeed_Reset(this.AdapterIndex);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}
 
			return statusCode;

		}


		/// <summary>
		/// This function retrieves minimum and maximum overdrive parameters and MUST be called before modifying engine and memory clocks.
		/// </summary>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrieveODParameters(ref GraphicsParameterRange pEngineClockRange, 
										ref GraphicsParameterRange pMemoryClockRange, 
										ref GraphicsParameterRange pVddcRange)
		{
			// The ranges are zeroed before any call, so every early return leaves zero ranges
			// rather than values from an earlier use of the same objects.
			pEngineClockRange.Maximum						= 0.00f;
			pEngineClockRange.Minimum						= 0.00f;
			pEngineClockRange.Step							= 0.00f;

			pMemoryClockRange.Maximum						= 0.00f;
			pMemoryClockRange.Minimum						= 0.00f;
			pMemoryClockRange.Step							= 0.00f;

			pVddcRange.Maximum								= 0.00f;
			pVddcRange.Minimum								= 0.00f;
			pVddcRange.Step									= 0.00f;
			
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6Capabilities								ODCapabilities;
			ADLOD6PowerControlInfo							powerControlInfo;
      
			int												powerControlCapabilities								= 0;

			#endregion

			// 1. Attemp to retrieve Overdrive parameters.
			ODCapabilities								= new ADLOD6Capabilities();
			statusCode									= ADL.ADL_Overdrive6_Capabilities_Get(	this.AdapterIndex,
																							ref ODCapabilities);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			AssignValue(	ODCapabilities, 
							ref pEngineClockRange, 
							ref pMemoryClockRange);


			statusCode								= ADL.ADL_Overdrive6_PowerControl_Caps(	this.AdapterIndex,
																													ref	powerControlCapabilities);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}
			else if (0 == powerControlCapabilities)
			{
				// When power control is not supported, the method returns ADL_OK with the Vddc
				// range left at zero.
				return AmdAdlStatusCodes.ADL_OK;
			}


			powerControlInfo							= new ADLOD6PowerControlInfo();

			statusCode								= ADL.ADL_Overdrive6_PowerControlInfo_Get(	this.AdapterIndex,
																													ref powerControlInfo);

			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// On Overdrive 6 this range is filled from the power control limits and is not scaled
			// by Precision.
			AssignValue(	powerControlInfo, 
							ref pVddcRange);

			return statusCode;
		}


		/// <summary>
		/// This function modifies the value of GPU core and memory clocks.
		/// </summary>
		/// <param name="engineClock">
		/// <para>
		/// The core clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>
		/// The memory clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_UpdatePerformanceLevel(	float										engineClock,
														float										memoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6Capabilities								od6Capabilities;
			ADLOD6StateInfo									overdriveStateInfo;

			int												requestType												= 0;

			const int										ODLevelID												= 1;

			int												maximumEngineClock										= 0;

			int												maximumMemoryClock										= 0;

			#endregion							
			
			// 1. Load ODCapabilities; need to check number of performance levels.

			od6Capabilities								= new ADLOD6Capabilities();

			statusCode									= ADL.ADL_Overdrive6_Capabilities_Get(	this.AdapterIndex,
																													ref od6Capabilities);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Expect two classes, the second class would be updated.
			if (2 != od6Capabilities.iNumberOfPerformanceLevels)
			{
				// Any count other than two is rejected with -1, a value not taken from
				// AmdAdlStatusCodes. SetClock raises InvalidOperationException for it.
				System.Console.WriteLine("Unexpected number of performance levels\n");
				statusCode								= -1;
				return statusCode;
			}


			// 2. Check flags for engine clock (1) and memory clock (2) control.
			if (1 != (od6Capabilities.iCapabilities & 1))
			{
				// Both engine and memory clock control are required. For example, iCapabilities 3
				// passes, while 1 or 2 alone returns ADL_ERR_NOT_SUPPORTED.
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}
			else if (2 != (od6Capabilities.iCapabilities & 2))
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}

			// 3. Attempt to validate bounds.

			maximumEngineClock						= ConvertNumeric.ToSavingFormat(engineClock, this.Precision);
			maximumMemoryClock						= ConvertNumeric.ToSavingFormat(memoryClock, this.Precision);

			// Bounds are inclusive, and they are compared in the ADL units produced with
			// Precision, the same units the ranges are reported in.
			if (maximumEngineClock < od6Capabilities.sEngineClockRange.iMin || 
				maximumEngineClock > od6Capabilities.sEngineClockRange.iMax)
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}
			
			if (maximumMemoryClock < od6Capabilities.sMemoryClockRange.iMin || 
				maximumMemoryClock > od6Capabilities.sMemoryClockRange.iMax)
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_INVALID_PARAM;
				return statusCode;
			}


			// 3. Retrieve current Overdrive options.

			overdriveStateInfo							= new ADLOD6StateInfo();
			// The request carries the level count from the capabilities, which the check above
			// fixed at 2.
			overdriveStateInfo.iNumberOfPerformanceLevels	= od6Capabilities.iNumberOfPerformanceLevels;

			requestType								= 4;


			statusCode								= ADL.ADL_Overdrive6_StateInfo_Get(	this.AdapterIndex, 
																													requestType, 
																													ref overdriveStateInfo);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			if (0 == overdriveStateInfo.aLevels.Length)
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}

			// ODLevelID 1 is the second of the two levels. Level 0 is written back as read by
			// StateInfo_Get, so only the upper level changes.
			overdriveStateInfo.aLevels[ODLevelID].iEngineClock	= maximumEngineClock;
			overdriveStateInfo.aLevels[ODLevelID].iMemoryClock	= maximumMemoryClock;

			requestType								= 1;

			// 4. Attempt to update core and memory clocks.

			statusCode								= ADL.ADL_Overdrive6_State_Set(	this.AdapterIndex,
																													requestType,
																													ref overdriveStateInfo);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			return statusCode;
		}



		/// <summary>
		/// This function retrieves extended Overdrive 6 capabilities and the current state.
		/// </summary>
		/// <param name="engineClock">
		/// <para>
		/// The core clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <param name="memoryClock">
		/// <para>
		/// The memory clock, in megahertz (MHz).
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_UpdatePerformanceLevelEx(	float										engineClock,
															float										memoryClock)
		{
			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6CapabilitiesEx							od6CapabilitiesEx;
			ADLOD6StateEx									currentState;

			const int										CurrentTypeID											= 1;
			
			#endregion		
			
			// 1. Load ODCapabilities.

			od6CapabilitiesEx							= new ADLOD6CapabilitiesEx();

			statusCode									= ADL.ADL_Overdrive6_CapabilitiesEx_Get(	this.AdapterIndex,
																													ref od6CapabilitiesEx);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			currentState								= new ADLOD6StateEx();

			statusCode									= ADL.ADL_Overdrive6_StateEx_Get(	this.AdapterIndex, 
																												CurrentTypeID, 
																												ref currentState);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}


			return statusCode;
		}



		/// <summary>
		/// This function retrieves current engineclock and memoryclock level.
		/// </summary>
		/// <param name="pAdapterClockInfo">
		/// <para>
		/// Keeps the information of adapter clock.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrievePerformanceLevel(ref GraphicsAdapterClockInfo pAdapterClockInfo)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			#endregion

			return statusCode;
		}



		/// <summary>
		/// This function retrieves minimum engine clock and memory clock.
		/// </summary>
		/// <param name="pEngineClock">
		/// <para>
		/// Keeps the new minimum engine clock to tune up during performance duration.
		/// </para>
		/// </param>
		/// <param name="pMemoryClock">
		/// <para>
		/// Keeps the new minimum memory clock to tune up during performance duration.
		/// </para>
		/// </param>
		/// <returns>
		/// <para>
		/// Returns AMD ADL status code.
		/// </para>
		/// </returns>
		private int Overdrive6_RetrievePerformanceMinimumLevel(	out float pEngineClock,
																out float pMemoryClock)
		{

			#region Local Variables Definition

			int									    		statusCode												= 0;

			ADLOD6Capabilities								ODCapabilities;
			ADLOD6StateInfo									stateInfo;

			int												currentType												= 0;

			#endregion

			pEngineClock											= 0.00f;
			pMemoryClock											= 0.00f;

			// 1. Attemp to retrieve Overdrive parameters.
			ODCapabilities								= new ADLOD6Capabilities();
			statusCode									= ADL.ADL_Overdrive6_Capabilities_Get(	this.AdapterIndex,
																							ref ODCapabilities);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			// Expect two classes, the second class would be updated.
			if (2 != ODCapabilities.iNumberOfPerformanceLevels)
			{
				System.Console.WriteLine("Unexpected number of performance levels\n");
				statusCode								= -1;
				return statusCode;
			}


			// 2. Check flags for engine clock (1) and memory clock (2) control.
			if (1 != (ODCapabilities.iCapabilities & 1))
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}
			else if (2 != (ODCapabilities.iCapabilities & 2))
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}


			// 3. Retrieve current Overdrive options.

			stateInfo									= new ADLOD6StateInfo();
			stateInfo.iNumberOfPerformanceLevels		= ODCapabilities.iNumberOfPerformanceLevels;

			currentType								= 4;


			statusCode								= ADL.ADL_Overdrive6_StateInfo_Get(	this.AdapterIndex, 
																													currentType, 
																													ref stateInfo);
			if (AmdAdlStatusCodes.ADL_OK != statusCode)
			{
				return statusCode;
			}

			if (0 == stateInfo.aLevels.Length)
			{
				statusCode								= AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED;
				return statusCode;
			}

			// Level 0 is the lower of the two levels, and its clocks become the minimum. If any
			// check above fails, RetrieveODParameters returns that status and the capability
			// minimum stays in place.
			this.AssignValue(ref stateInfo, out pEngineClock, out pMemoryClock);

			return statusCode;
		}

		#endregion


		private void AssignValue(	ADLAdapterODClockInfo			sourceInfo,
									ref GraphicsAdapterClockInfo	destinationInfo)
		{

			// A null destination is ignored without any status.
			if (null == destinationInfo)
			{
				return;
			}

			// Every clock field, Step included, is converted with the same Precision that
			// ToSavingFormat uses for inputs.
			destinationInfo.EngineClock.Default			= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iDefaultClock, this.Precision);
			destinationInfo.EngineClock.Current			= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iCurrentClock, this.Precision);

			destinationInfo.EngineClock.Maximum			= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iMaxClock, this.Precision);
			destinationInfo.EngineClock.Minimum			= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iMinClock, this.Precision);
			destinationInfo.EngineClock.Requested		= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iRequestedClock, this.Precision);
			destinationInfo.EngineClock.Step			= ConvertNumeric.ToDisplayFormat(sourceInfo.sEngineClock.iStepClock, this.Precision);


			destinationInfo.MemoryClock.Default			= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iDefaultClock, this.Precision);
			destinationInfo.MemoryClock.Current			= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iCurrentClock, this.Precision);

			destinationInfo.MemoryClock.Maximum			= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iMaxClock, this.Precision);
			destinationInfo.MemoryClock.Minimum			= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iMinClock, this.Precision);
			destinationInfo.MemoryClock.Requested		= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iRequestedClock, this.Precision);
			destinationInfo.MemoryClock.Step			= ConvertNumeric.ToDisplayFormat(sourceInfo.sMemoryClock.iStepClock, this.Precision);

		}


		private void AssignValue(	ref GraphicsParameterRange	engineClockRange, 
									ref GraphicsParameterRange	memoryClockRange, 
									ref GraphicsAdapterClockInfo	destinationInfo)
		{

			// Only Maximum and Minimum are copied. Step and the other fields keep their earlier
			// values.
			destinationInfo.EngineClock.Maximum			= engineClockRange.Maximum;
			destinationInfo.EngineClock.Minimum			= engineClockRange.Minimum;

			destinationInfo.MemoryClock.Maximum			= memoryClockRange.Maximum;
			destinationInfo.MemoryClock.Minimum			= memoryClockRange.Minimum;
		}


		private void AssignValue(	ADLPMActivity					sourceData,
									ref GraphicsPowerManagementActivity destinationData)
		{

			if (null == destinationData)
			{
				return;
			}

			// Clocks are converted with Precision and then rounded to int with half to even; for
			// example, 812.5 becomes 812. Vddc and the bus and activity fields are copied
			// unscaled.
			destinationData.EngineClock					= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(sourceData.EngineClock, this.Precision));
			destinationData.MemoryClock					= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(sourceData.MemoryClock, this.Precision));
			destinationData.Vddc						= sourceData.Vddc;
			destinationData.ActivityPercent				= sourceData.ActivityPercent;
			destinationData.CurrentPerformanceLevel		= sourceData.CurrentPerformanceLevel;
			destinationData.CurrentBusSpeed				= sourceData.CurrentBusSpeed;
			destinationData.CurrentBusLanes				= sourceData.CurrentBusLanes;
			destinationData.MaximumBusLanes				= sourceData.MaximumBusLanes;

		}


		private void AssignValue(	ADLOD6CurrentStatus				sourceData,
									ref GraphicsPowerManagementActivity destinationData)
		{

			if (null == destinationData)
			{
				return;
			}

			destinationData.EngineClock					= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(sourceData.iEngineClock, this.Precision));
			destinationData.MemoryClock					= Convert.ToInt32(ConvertNumeric.ToDisplayFormat(sourceData.iMemoryClock, this.Precision));
			// No Overdrive 6 status field is mapped to Vddc, so it is always reported as 0 on this
			// path.
			destinationData.Vddc						= 0;
			destinationData.ActivityPercent				= sourceData.iActivityPercent;
			destinationData.CurrentPerformanceLevel		= sourceData.iCurrentPerformanceLevel;
			destinationData.CurrentBusSpeed				= sourceData.iCurrentBusSpeed;
			destinationData.CurrentBusLanes				= sourceData.iCurrentBusLanes;
			destinationData.MaximumBusLanes				= sourceData.iMaximumBusLanes;

		}




		private void AssignValue(	ADLFanSpeedInfo					sourceData,
									ref GraphicsFanSpeedInfo		destinationData)
		{
			if (null == destinationData)
			{
				return;
			}

			destinationData.Flags						= sourceData.Flags;
			destinationData.MinPercent					= sourceData.MinPercent;
			destinationData.MaxPercent					= sourceData.MaxPercent;
			destinationData.MinRPM						= sourceData.MinRPM;
			destinationData.MaxRPM						= sourceData.MaxRPM;

		}


		private void AssignValue(	ADLOD6ThermalControllerCaps		sourceData,
									ref GraphicsFanSpeedInfo		destinationData)
		{
			if (null == destinationData)
			{
				return;
			}

			destinationData.Flags						= sourceData.iCapabilities;
			destinationData.MinPercent					= sourceData.iFanMinPercent;
			destinationData.MaxPercent					= sourceData.iFanMaxPercent;
			destinationData.MinRPM						= sourceData.iFanMinRPM;
			destinationData.MaxRPM						= sourceData.iFanMaxRPM;
		}


		private void AssignValue(	ADLODParameters					sourceData,
									ref GraphicsParameterRange			pEngineClockRange, 
									ref GraphicsParameterRange			pMemoryClockRange, 
									ref GraphicsParameterRange			pVddcRange)
		{

			pEngineClockRange.Maximum					= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClock.iMax, this.Precision);
			pEngineClockRange.Minimum					= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClock.iMin, this.Precision);
			pEngineClockRange.Step						= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClock.iStep, this.Precision);

			pMemoryClockRange.Maximum					= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClock.iMax, this.Precision);
			pMemoryClockRange.Minimum					= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClock.iMin, this.Precision);
			pMemoryClockRange.Step						= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClock.iStep, this.Precision);

			// Vddc limits are copied unscaled, unlike the clock ranges above.
			pVddcRange.Maximum							= sourceData.sVddc.iMax;
			pVddcRange.Minimum							= sourceData.sVddc.iMin;
			pVddcRange.Step								= sourceData.sVddc.iStep;

		}

		private void AssignValue(	ref ADLODParameters				sourceParameters,
									ref ADLODPerformanceLevels		sourcePerformanceLevels,
									ref GraphicsAdapterClockInfo		pDestinationData)
		{
			int											levelsLength								= 0;


			// The value of level would be the last data.
			levelsLength								= sourcePerformanceLevels.aLevels.Length - 1;	

			// Uses the last level, so aLevels must not be empty. The callers return earlier when
			// the level count is 0.
			pDestinationData.EngineClock.Maximum		= ConvertNumeric.ToDisplayFormat(sourceParameters.sEngineClock.iMax, this.Precision);
			pDestinationData.EngineClock.Minimum		= ConvertNumeric.ToDisplayFormat(sourceParameters.sEngineClock.iMin, this.Precision);
			pDestinationData.EngineClock.Step			= ConvertNumeric.ToDisplayFormat(sourceParameters.sEngineClock.iStep, this.Precision);
			pDestinationData.EngineClock.Current		= ConvertNumeric.ToDisplayFormat(sourcePerformanceLevels.aLevels[levelsLength].iEngineClock, this.Precision);

			pDestinationData.MemoryClock.Maximum		= ConvertNumeric.ToDisplayFormat(sourceParameters.sMemoryClock.iMax, this.Precision);
			pDestinationData.MemoryClock.Minimum		= ConvertNumeric.ToDisplayFormat(sourceParameters.sMemoryClock.iMin, this.Precision);
			pDestinationData.MemoryClock.Step			= ConvertNumeric.ToDisplayFormat(sourceParameters.sMemoryClock.iStep, this.Precision);
			pDestinationData.MemoryClock.Current		= ConvertNumeric.ToDisplayFormat(sourcePerformanceLevels.aLevels[levelsLength].iMemoryClock, this.Precision);

		}




		private void AssignValue(	ADLOD6Capabilities				sourceData,
									ref GraphicsParameterRange			pEngineClockRange, 
									ref GraphicsParameterRange			pMemoryClockRange)
		{

			pEngineClockRange.Maximum					= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClockRange.iMax, this.Precision);
			pEngineClockRange.Minimum					= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClockRange.iMin, this.Precision);
			pEngineClockRange.Step						= ConvertNumeric.ToDisplayFormat(sourceData.sEngineClockRange.iStep, this.Precision);

			pMemoryClockRange.Maximum					= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClockRange.iMax, this.Precision);
			pMemoryClockRange.Minimum					= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClockRange.iMin, this.Precision);
			pMemoryClockRange.Step						= ConvertNumeric.ToDisplayFormat(sourceData.sMemoryClockRange.iStep, this.Precision);

		}

		private void AssignValue(	ADLOD6PowerControlInfo			sourceData,
									ref GraphicsParameterRange			pVddcRange)
		{

			pVddcRange.Maximum							= sourceData.iMaxValue;
			pVddcRange.Minimum							= sourceData.iMinValue;
			pVddcRange.Step								= sourceData.iStepValue;

		}




		private void AssignValue(	ref ADLODPerformanceLevels			sourceData,
									out float 							pEngineClock,
									out float							pMemoryClock)
		{
			// Index 0 is the lowest performance level, so its clocks serve as the minimum. aLevels
			// must hold at least one entry.
			pEngineClock								= ConvertNumeric.ToDisplayFormat(sourceData.aLevels[0].iEngineClock, this.Precision);
			pMemoryClock								= ConvertNumeric.ToDisplayFormat(sourceData.aLevels[0].iMemoryClock, this.Precision);
		}

		private void AssignValue(	ref ADLOD6StateInfo					sourceData,
									out float 							pEngineClock,
									out float							pMemoryClock)
		{
			// Index 0 is the lower of the two Overdrive 6 levels. The caller has already returned
			// if aLevels is empty.
			pEngineClock								= ConvertNumeric.ToDisplayFormat(sourceData.aLevels[0].iEngineClock, this.Precision);
			pMemoryClock								= ConvertNumeric.ToDisplayFormat(sourceData.aLevels[0].iMemoryClock, this.Precision);
		}

		#endregion
	}
}
