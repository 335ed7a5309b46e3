/*
 * Base type for a graphics adapter that holds its name and PCI location and can read
 * identification registers directly from PCI configuration space. RetrieveDeviceVendorId builds an
 * address for each register with TranslateAddress, writes it to port 0xCF8 and reads the selected
 * dword from port 0xCFC. Each write must come before its read, because the data port returns the
 * register chosen by the last address written.
 */
using System;

using Norrano.NativeAPI;

namespace Norrano.EasyTune.GraphicsCard
{
    public abstract class GraphicsHardware
    {
        #region Constructor

        /// <summary>
        /// The four ID properties start at zero, and Vendor and Supported are not assigned here, so
        /// they keep their defaults until a derived class sets them.
        /// </summary>
        public GraphicsHardware(string name, int adapterIndex, int busNumber, int deviceNumber, int functionNumber)
        {
            this.ProductName = name;
            this.AdapterIndex = adapterIndex;
            this.BusNumber = busNumber;
            this.DeviceNumber = deviceNumber;
            this.FunctionNumber = functionNumber;

            this.DeviceVendorId = 0;
            this.SubSystemId = 0;
            this.RevisionId = 0;
            this.ExtDeviceId = 0;
        }

        #endregion

        #region Properties

        public GraphicsHardwareVendor Vendor { get; protected set; }

        public string ProductName { get; protected set; }

        public int AdapterIndex { get; protected set; }

        public int BusNumber { get; protected set; }

        public int DeviceNumber { get; protected set; }

        public int FunctionNumber { get; protected set; }

        public bool Supported { get; protected set; }

        public uint DeviceVendorId { get; protected set; }

        public uint SubSystemId { get; protected set; }

        public uint RevisionId { get; protected set; }

        public uint ExtDeviceId { get; protected set; }

        #endregion

        #region Methods

        protected void RetrieveDeviceVendorId(int busNumber, int deviceNumber, int functionNumber, out uint pDeviceVendorId, out uint pSubsystemVendorId, out uint pRevisionId, out uint pExtDeviceId)
        {
            uint addr = 0x00000000;

            uint inBusNumber = 0;
            uint inDeviceNumber = 0;
            uint inFunctionNumber = 0;
            uint inOffset = 0;

            uint reg = 0;

            pDeviceVendorId = 0;
            pSubsystemVendorId = 0;
            pRevisionId = 0;
            pExtDeviceId = 0;

            try
            {
                // Convert.ToUInt32 throws OverflowException for a negative input, and the catch
                // passes it on to the caller.
                inBusNumber = Convert.ToUInt32(busNumber);
                inDeviceNumber = Convert.ToUInt32(deviceNumber);
                inFunctionNumber = Convert.ToUInt32(functionNumber);

                // Vendor ID for NVIDIA is 0x10de (register 0, 16 bits)
                // The vendor, device, subsystem, and revision id are all stored in double words, by adjusting offset we can read the correct data.
                // The PCI-SIG has designated NVIDIA 0x10de, AMD(ATI is an AMD company) as 0x1002, and Intel as 0x8086.
                inOffset = 0x00;
                addr = this.TranslateAddress(inBusNumber, inDeviceNumber, inFunctionNumber, inOffset);
                NativeYccMethods.gb_outpd(0x0CF8, addr);
                reg = NativeYccMethods.gb_inpd(0xCFC);

                // The dword at offset 0x00 holds the vendor ID in its low 16 bits and the device
                // ID in its high 16 bits, so pDeviceVendorId receives both and pExtDeviceId only
                // the device ID.
                pDeviceVendorId = reg;
                pExtDeviceId = reg >> 16;

                // Revison ID (register 2, low eight bits)
                inOffset = 0x08;
                addr = this.TranslateAddress(inBusNumber, inDeviceNumber, inFunctionNumber, inOffset);
                NativeYccMethods.gb_outpd(0x0CF8, addr);
                reg = NativeYccMethods.gb_inpd(0xCFC);

                pRevisionId = reg & 0x00FF;

                inOffset = 0x2C;
                addr = this.TranslateAddress(inBusNumber, inDeviceNumber, inFunctionNumber, inOffset);
                NativeYccMethods.gb_outpd(0x0CF8, addr);
                reg = NativeYccMethods.gb_inpd(0xCFC);

                // The whole dword at offset 0x2C is returned, with the subsystem vendor ID in the
                // low half and the subsystem ID in the high half.
                pSubsystemVendorId = reg;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Bit 31 enables the access, the bus starts at bit 16, the device is masked to five bits
        /// at bit 11, the function to three bits at bit 8, and the offset fills the low byte. For
        /// example, bus 1, device 0, function 0 and offset 0x2C give 0x8001002C.
        /// </summary>
        protected uint TranslateAddress(uint busNumber, uint deviceNumber, uint functionNumber, uint registerOffset)
        {
            uint retValue = 0;
            retValue = busNumber << 16;
            retValue = retValue | ((deviceNumber & 0x1f) << 11);
            retValue = retValue | ((functionNumber & 0x07) << 8);
            retValue = retValue | (registerOffset & 0xFF);
            retValue = retValue | 0x80000000;

            return retValue;
        }

        #endregion
    }
}
