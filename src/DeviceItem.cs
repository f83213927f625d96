/*
 * Wraps a hardware model object and exposes its attributes and relations as typed properties with
 * fallback values. Scalar getters read through AttributeLean or AttributeNoThrow with a default
 * such as -1, uint.MaxValue, an empty string or null. The drive configuration flags test single
 * bits of one attribute. Relation getters wrap each linked object in a new DeviceItem, so repeated
 * navigation yields fresh wrappers. Address lookup returns at most one registered input and one
 * registered output address, and the TM checks classify the item by exact Subtype strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.DomainModel;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants;
using AttributeValues = Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Welrator.HwConfiguration.Basics.Basics;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Class representing a DeviceItem from Tia
    /// </summary>
    class DeviceItem : HwcnObject
    {
        /// <summary>
        /// These are bit masks for the MC_DriveConfiguration attribute. Each is tested on its own,
        /// so several can be set in one value.
        /// </summary>
        [Flags]
        internal enum MC_DriveConfigurationAttributes : int
        {
            UsesTransferAreas = 0x01,
            UsesDOModel = 0x02,           
            SupportsRTAdaption = 0x1000,
            SinumerikInternalDrive = 0x0100

        }

        internal DeviceItem(ICoreObject o)
            : base(o)
        {

        }

        internal DeviceItem(IBrowsable o)
            : base(o)
        {

        }

        internal int ChannelIndex
        {
            // This reads through AttributeNoThrow, while IoType and most neighbours use
            // AttributeLean; in both cases -1 is the fallback passed in.
            get { return this.AttributeNoThrow<int>("ChannelIndex", -1); }
        }

        internal int IoType
        {
            // IoType, PositionNumber, MC_TelegramId and DriveTelegram all fall back to -1, a value
            // outside any index they hold.
            get { return AttributeLean<int>("IoType", -1); }
        }

        internal int PositionNumber
        {
            get { return AttributeLean<int>("PositionNumber", -1); }
        }

        internal int MC_TelegramId
        {
            get { return AttributeLean<int>("MC_TelegramId", -1); }
        }

        internal int DriveTelegram
        {
            get { return AttributeLean<int>("DriveTelegram", -1); }
        }

        internal int OperatingModeGeneralIndex
        {
            get { return this.AttributeNoThrow<int>("OperatingModeGeneralIndex", -1); }
        }

        internal uint PnSubmoduleIdentNumber
        {
            // The fallback is uint.MaxValue because an unsigned attribute cannot use -1.
            get { return AttributeLean<uint>("PnSubmoduleIdentNumber", uint.MaxValue); }
        }

        internal uint PnSubmoduleIdentNumber_NoLean
        {
            // This reads the same attribute as PnSubmoduleIdentNumber, but through
            // AttributeNoThrow instead of AttributeLean, with the same fallback.
            get { return this.AttributeNoThrow<uint>("PnSubmoduleIdentNumber", uint.MaxValue); }
        }

        internal uint PnAPI
        {
            get { return AttributeLean<uint>("PnAPI", uint.MaxValue); }
        }

        internal uint DriveProperty
        {
            get { return AttributeLean<uint>("DriveProperty", uint.MaxValue); }
        }

        internal bool MC_DriveConfiguration_UsesTransferArea
        {
            // The attribute is read with fallback 0, so every flag reads false when it gives no
            // value. For example, 0x1003 gives true here and for UsesDOModel and
            // SupportsRTAdaption, but false for SinumerikInternalDrive.
            get { return ((AttributeLean<uint>("MC_DriveConfiguration", 0) & (uint)MC_DriveConfigurationAttributes.UsesTransferAreas) == (uint)MC_DriveConfigurationAttributes.UsesTransferAreas); }
        }

        internal bool MC_DriveConfiguration_SupportsRTAdaption
        {
            get { return ((AttributeLean<uint>("MC_DriveConfiguration", 0) & (uint)MC_DriveConfigurationAttributes.SupportsRTAdaption) == (uint)MC_DriveConfigurationAttributes.SupportsRTAdaption); }
        }

        internal bool MC_DriveConfiguration_UsesDOModel
        {
            get { return ((AttributeLean<uint>("MC_DriveConfiguration", 0) & (uint)MC_DriveConfigurationAttributes.UsesDOModel) == (uint)MC_DriveConfigurationAttributes.UsesDOModel); }
        }

        internal bool MC_DriveConfiguration_SinumerikInternalDrive
        {
            get { return ((AttributeLean<uint>("MC_DriveConfiguration", 0) & (uint)MC_DriveConfigurationAttributes.SinumerikInternalDrive ) == (uint)MC_DriveConfigurationAttributes.SinumerikInternalDrive ); }
        }
        internal string ConfigObjectTypeName
        {
            get { return this.AttributeLean<string>("ConfigObjectTypeName", string.Empty); }
        }

        internal string U7T_PN_PARAM_TELEGRAM_XML_LB
        {
            // Long string attributes fall back to string.Empty rather than null.
            get { return this.AttributeNoThrow<string>("U7T_PN_PARAM_TELEGRAM_XML_LB", string.Empty); }
        }

        internal string U7T_TFIO_DEFINITION_LB
        {
            get { return this.AttributeNoThrow<string>("U7T_TFIO_DEFINITION_LB", string.Empty); }
        }

        internal CoreBlob ConfigIdentifier
        {
            // Blob attributes fall back to null, so callers must check before use.
            get { return this.AttributeNoThrow<CoreBlob>("ConfigIdentifier", null); }
        }

        internal CoreBlob ProducerData
        {
            get { return this.AttributeNoThrow<CoreBlob>("ProducerData", null); }
        }

        internal bool SupportsProfidriveTelegram3
        {
            get { return this.AttributeNoThrow<bool>("SupportsProfidriveTelegram3", false); }
        }

        // List of submodule items independent of I/O type
        internal List<DeviceItem> LinkedDeviceItems
        {
            // Each read queries the model again and builds a new list of new wrappers. Keep the
            // result if several lookups are needed.
            get { return Linked("Siemens.Automation.DomainModel.HWObjectData.DeviceItems"); }
        }

        internal List<DeviceItem> LinkedElements
        {
            get { return Linked("Siemens.Automation.DomainModel.HWObjectData.Elements"); }
        }

        internal List<DeviceItem> LinkedHeadModules
        {
            get { return Linked("Siemens.Welrator.HwConfiguration.Model.MastersystemData.HeadModules"); }
        }

        internal List<DeviceItem> LinkedVirtualSlave
        {
            get { return Linked("Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.VirtualSlave"); }
        }

        internal List<DeviceItem> LinkedHeads
        {
            get { return Linked("Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.Heads"); }
        }

        internal List<DeviceItem> LinkedMastersystems
        {
            get { return Linked("Siemens.Welrator.HwConfiguration.Model.ConfigDeviceData.Mastersystems"); }
        }

        // Simple Link target
        internal DeviceItem LinkedTarget
        {
            // Single-object relations return null when no object is linked, not an empty wrapper.
            get { return LinkedItem("Siemens.Automation.ObjectFrame.CoreObject.Target"); }
        }

        internal DeviceItem LinkedParent
        {
            get { return LinkedItem("Siemens.Automation.DomainModel.BaseDeviceItemData.Parent"); }
        }

        internal DeviceItem LinkedController
        {
            get { return LinkedItem("Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.Controller"); }
        }

        internal DeviceItem LinkedContainer
        {
            get { return LinkedItem("Siemens.Automation.DomainModel.BaseDeviceItemData.Container"); }
        }

        internal DeviceItem LinkedHeadModuleToMastersystem
        {
            get { return LinkedItem("Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.HeadModuleToMastersystem"); }
        }

        internal IArrayAccess<uint> OperatingModeGeneral
        {
            // This is an array attribute with fallback null. OperatingModeGeneralIndex is a
            // separate attribute and is not applied here.
            get { return this.AttributeLean<IArrayAccess<uint>>("OperatingModeGeneral", null); }
        }

        internal List<AddressObject> LinkedAddresses
        {
            get
            {
                // The result holds zero, one or two entries, with input always before output.
                var result = new List<AddressObject>();
                // The addresses of the wrapped object are fetched once and searched twice, once
                // per direction.
                IEnumerable<IPropertyContainer> addresses = AddressDataAccessService.GetAddresses(m_Object);

                // Only the first address whose IoType is Input is examined. If that one is not
                // registered, no input entry is added, even when a later input address is
                // registered.
                IPropertyContainer addressInput = addresses.FirstOrDefault(item => (AttributeValues.IoType)item["IoType"].PropertyValue == AttributeValues.IoType.Input);
                if (addressInput != null)
                {
                    if (AddressDataExtension.GetIsRegistered(addressInput))
                    {
                        result.Add(new AddressObject(addressInput, m_Object));
                    }
                }

                // The output address follows the same first-match and registration rule as the
                // input address.
                IPropertyContainer addressOutput = addresses.FirstOrDefault(item => (AttributeValues.IoType)item["IoType"].PropertyValue == AttributeValues.IoType.Output);
                if (addressOutput != null)
                {
                    if (AddressDataExtension.GetIsRegistered(addressOutput))
                    {
                        result.Add(new AddressObject(addressOutput, m_Object));
                    }
                }

                return result;
            }
        }

        internal DeviceItem FirstSubmodule
        {
            // This indexes the first linked device item. With no linked items, the List indexer
            // throws ArgumentOutOfRangeException.
            get { return LinkedDeviceItems[0]; }
        }

        private List<DeviceItem> Linked(string relation)
        {
            var result = new List<DeviceItem>();

            // Passes GetLinkedObjectsFlags.UnregisteredLinksOnly, the same flag LinkedItem uses,
            // so list and single relations follow links alike.
            foreach (ICoreObject o in m_Object.GetLinkedObjects(relation, GetLinkedObjectsFlags.UnregisteredLinksOnly))
            {
                result.Add(new DeviceItem(o));
            }

            return result;
        }

        private DeviceItem LinkedItem(string relation)
        {
            DeviceItem result = null;

            ICoreObject o = m_Object.GetLinkedObject(relation, GetLinkedObjectsFlags.UnregisteredLinksOnly);
            // A missing link leaves result null instead of wrapping a null object.
            if (o != null)
                result = new DeviceItem(o);

            return result;
        }


        // internal list of technological modules (ET200SP Tm's and S7-1500 CPU model 4xy)
        internal bool IsTm
        {
            get
            {
                bool returnValue = false;
                // Subtype is compared exactly against seven fixed strings. If the Subtype
                // attribute is missing, AttributeNotFoundException is caught and the item counts
                // as not a TM.
                try{ returnValue = this.Subtype == "S71500.TM.TMPosInput" ||
                    this.Subtype == "S71500.TM.TMC" ||
                    this.Subtype == "ET200SP.TM.TMPosInput" ||
                    this.Subtype == "ET200SP.TM.TMC" ||
                    this.Subtype == "S71500.CPU.OnboardHSC" ||
                    this.Subtype == "S71500.CPU.OnboardPulse" ||
                    this.Subtype == "S71500.TM.PTO" ;
                }
                catch (AttributeNotFoundException)
                {
                    // nop  - use default value
                }
                return returnValue;
            }
        }

        internal bool IsOnboardHSC
        {
            get
            {
                bool returnValue = false;
                try
                {
                    // This matches only the onboard HSC subtype, which is also one of the seven
                    // IsTm accepts.
                    returnValue = this.Subtype == "S71500.CPU.OnboardHSC";
                }
                catch (AttributeNotFoundException)
                {
                    // nop  - use default value
                }
                return returnValue;
            }
        }

        internal bool IsTmGaNDrive
        {
            get
            {
                // Unlike IsTm and IsOnboardHSC, this getter does not catch
                // AttributeNotFoundException, so a missing Subtype reaches the caller.
                return this.Subtype == "ET200SP.SM.TM.GaNDrive"; 
            }
        }

    }
}
