/*
 * Represents the selected drive axis and derives everything else from its Selectable and that
 * selectable's telegram: the core object, DO type, naming objects, RT adaption support, proxy flag
 * and display text. Input arrives either as a picked DriveObject or as typed text.
 * ConvertFromString resolves typed text by browsing the controller for exactly one drive with that
 * name, then exactly one drive or TM below it, and a result pushes itself into the whole
 * container. While selected, the entry follows change events of the core and naming objects and
 * deletion of the core object, clearing itself on delete.
 */
using System;
using System.Linq;
using System.Text;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Automation.ObjectFrame.Events;
using System.Collections.Specialized;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class BlAxis : BlObject
    {
        string m_EncoderString;

        internal BlAxis(BlContainer blContainer, IDOSelectorDataProvider provider) : base("Axis", blContainer, provider)
        {
            this.ReadOnly = false;
            // A type editor is created here; UpdateFromAdapter does nothing while it is null.
            TypeEditor = new DOSelectorUITypeEditor(new DOSelectorContext(provider), provider.WorkingContext);
            PromptProvider = new PromtProvider();
        }

        public ICoreObject CoreObject
        {
            get
            {
                if (this.Selectable != null)
                {
                    return this.Selectable.CoreObject;
                }
                else
                {
                    return null;
                }
            }
        }

        public EnumDOType DOType
        {
            get
            {
                // Unknown codes, like a missing selection, map to DO_ERROR.
                if (this.Selectable == null) return EnumDOType.DO_ERROR;
                switch (this.Selectable.DOType)
                {
                    case (int)EnumDOType.DO_NO_TM: return EnumDOType.DO_NO_TM;
                    case (int)EnumDOType.DO_TM: return EnumDOType.DO_TM;
                    default: return EnumDOType.DO_ERROR;
                }
            }
        }

        public bool SupportsRTAdaption
        {
            get
            {
                // Without a telegram there is no head object, so RT adaption is reported as
                // unsupported.
                if (this.HeadNamingCoreObject == null)
                    return false;

                DeviceItem deviceItem = new DeviceItem(this.HeadNamingCoreObject);
                return deviceItem.MC_DriveConfiguration_SupportsRTAdaption;
            }
        }

        public bool CanEvaluateActivationTime
        {
            get
            {
                return this.SupportsRTAdaption;
            }
        }

        public bool IsProxy
        {
            get
            {
                if (this.NamingDeviceItem == null) return false;
                // The proxy check is a substring test on the naming device item's subtype.
                return NamingDeviceItem.Subtype.Contains("UploadProxy");
            }
        }

        public string DOName
        {
            get
            {
                // The result is the head naming object's name, followed by a dot and the naming
                // device item's name when one exists.
                HwcnObject namingHwcnObj = new HwcnObject(this.HeadNamingCoreObject);
                string name = namingHwcnObj.Name;
                if (this.NamingDeviceItem != null)
                {
                    name += ("." + NamingDeviceItem.Name);
                }
                return name;
            }
        }

        DeviceItem NamingDeviceItem
        {
            get
            {
                if (this.Telegram != null)
                {
                    return this.Telegram.NamingDeviceItem;
                }
                return null;
            }
        }

        ICoreObject HeadNamingCoreObject
        {
            get
            {
                if (this.Telegram != null)
                {
                    return this.Telegram.HeadNamingCoreObject;
                }
                return null;
            }
        }

        ICoreObject NamingCoreObject
        {
            get
            {
                if (this.NamingDeviceItem != null)
                {
                    return this.NamingDeviceItem.CoreObject;
                }
                return null;
            }
        }

        string EncoderString
        {
            get
            {
                // The localized text is read once and cached for later calls.
                if (m_EncoderString == null)
                {
                    m_EncoderString = (new MultiLanguageString("EncoderText", typeof(Properties.Resources))).ToString();
                }
                return m_EncoderString;
            }
        }

        string EncoderName
        {
            get
            {
                string name = null;
                object encoderNr = BlContainer.MasterAdapter["DriveEncoderNr"].PropertyValue;

                if (encoderNr != null)
                {
                    // The adapter value is unboxed as int, so it must hold an int when not null. A
                    // number above zero gives the encoder text with the number appended, so 2
                    // appends "2"; zero or less gives no name.
                    int i = (int)encoderNr;
                    name = (i > 0) ? EncoderString + i : null;
                }
                return name;
            }
        }

        internal override void UpdateFromAdapter(object o)
        {
            // Nothing is done without a type editor, for null input, or for any type other than
            // string or DriveObject.
            if (this.TypeEditor == null) { return; }
           
            if (o == null) { return; }

            if (o is string)
            {
                string text = o as string;
                if (text != "")
                {
                    object objectFromString = ConvertFromString(text, BlContainer.MasterAdapter.DataProvider.AllowedTelegramIds);
                    // Only a TelegramDrive counts as a hit; any other result, including null,
                    // clears the container and this entry.
                    if (objectFromString as TelegramDrive != null)
                    {
                        BlContainer.UpdateFromPicker(objectFromString);
                        base.UpdateFromAdapter(objectFromString);
                    }
                    else
                    {
                        BlContainer.UpdateFromPicker(null);
                        base.UpdateFromAdapter(null);
                    }
                }
                else
                {
                    BlContainer.UpdateFromPicker(null);
                    // Empty text clears the container and is passed on to the base as it is.
                    base.UpdateFromAdapter(o);
                }
            }
            else if (o is DriveObject)
            {
                BlContainer.UpdateFromPicker(o);
                base.UpdateFromAdapter(o);
            }
        }

        internal string AsString
        {
            get
            {
                string hwcnName = "";

                if (CoreObject == null)
                {
                    return hwcnName;
                }

                // Torque pickers put the actor's torque root naming item name, or else the
                // telegram name, in front of the core object's name.
                if (this.IsTorquePicker())
                {
                    var act = MasterAdapter.GetActorSelectable(Provider as IDOSelectorDataProvider3);
                    if (act != null && act.TorqueRootNamingDeviceItem != null)
                        hwcnName = act.TorqueRootNamingDeviceItem.Name + ".";
                    else if (this.Selectable != null && this.Selectable.Telegram != null)
                        hwcnName = this.Selectable.Telegram.Name + ".";

                    HwcnObject hwcnObject = new HwcnObject(CoreObject);
                    hwcnName += hwcnObject.Name;
                }
                else
                {
                    HwcnObject namingHwcnObj = new HwcnObject(HeadNamingCoreObject);
                    hwcnName = namingHwcnObj.Name + ".";
                    if (this.NamingDeviceItem != null)
                    {
                        // Example: head Drive_1, item Axis_1, 2 channels shown as 2, and encoder 1
                        // give Drive_1.Axis_1.2_ followed by the encoder text and 1. With one
                        // channel and no encoder, the result is just Drive_1.Axis_1.
                        hwcnName +=
                            NamingDeviceItem.Name +
                            ((this.ChannelCount != 1) ? ("." + this.ChannelDisplayString) : "") +
                            ((this.EncoderName != null) ? ("_" + this.EncoderName) : "");
                    }
                }

                return hwcnName;
            }
        }

        internal override void UpdateFromPicker(object o)
        {
            // Every subscription is removed while Selectable still points at the old object,
            // because the core, naming and head naming objects are all read through it. The new
            // set is subscribed after the swap.
            UnsubscribeDeleted(this.CoreObject);
            UnsubscribeChanged(this.NamingCoreObject);
            UnsubscribeChanged(this.HeadNamingCoreObject);
            UnsubscribeChanged(this.CoreObject);

            this.Selectable = o as Selectable;

            SubscribeChanged(this.CoreObject);
            SubscribeChanged(this.NamingCoreObject);
            SubscribeChanged(this.HeadNamingCoreObject);
            SubscribeDeleted(this.CoreObject);

            // The entry stores itself as the property value, which is what AdaptedObject unwraps
            // as BlAxis to reach the core object.
            this.PropertyValue = this;
        }

        internal object ConvertFromString(object o, int[] allowedTelegramIds)
        {
            StringDictionary filterParameters = new StringDictionary();
            StringBuilder sb = new StringBuilder("");
            string separator = "";

            // Allowed telegram IDs become one comma-separated filter value, so 1, 3 and 105 give
            // 1,3,105; an empty array gives an empty filter.
            foreach (int id in allowedTelegramIds)
            {
                sb.Append(separator);
                sb.Append(id);
                separator = ",";
            }
            filterParameters.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram.TelegramFilter", sb.ToString());

            string name = o as string;
            // Empty text short-circuits before any browsing.
            if (name != null && name == "")
            {
                return "";
            }

            BrowsableCollection namedDrives = new BrowsableCollection();
            S7ControllerTargetData s7ControllerTargetData = new S7ControllerTargetData(Provider.Root, null, null, null);
            // Drives are searched two levels below the root, and every child whose Name attribute
            // equals the text is collected.
            foreach (DriveObject driveObject in s7ControllerTargetData.GetBrowsedChildren(Provider, "DrivesOnly", filterParameters))
            {
                BrowsableCollection children = new BrowsableCollection();
                children.Add(driveObject.GetBrowsedChildren(Provider, "DrivesOnly", filterParameters), false);

                foreach (DriveObject drive in children)
                {
                    if (drive["Siemens.Automation.ObjectFrame.ICoreAttributes.Name"].PropertyValue as string == name)
                    {
                        namedDrives.Add(drive);
                    }
                }
            }
            try
            {
                // Exactly one drive must match; none or several ends in the catch below and a null
                // result.
                Utility.Verify(namedDrives.Count == 1);

                DriveObject firstDriveObject = namedDrives[0] as DriveObject;
                IBrowsableCollection browsableColl;

                // StartDrive DP or PN devices, and any device whose subtype is not one of the two
                // listed, are browsed for drives; the two listed subtypes are browsed for TMs
                // instead. Either way, exactly one child must remain.
                if ((firstDriveObject.CoreObject is StartDriveDpDevice) || (firstDriveObject.CoreObject is StartDrivePnDevice))
                {
                    browsableColl = firstDriveObject.GetBrowsedChildren(Provider, "DrivesOnly", filterParameters);
                }
                else
                {
                    string subType = firstDriveObject["Siemens.Welrator.Tech.Base.DOSelector.DriveObject.Subtype"].PropertyValue as string;
                    if (("S71500.IM.PN" == subType) || ("ET200SP.IM.PN" == subType))
                    {
                        browsableColl = firstDriveObject.GetBrowsedChildren(Provider, "TMsOnly", filterParameters);
                        Utility.Verify(browsableColl.Count == 1);
                    }
                    else
                    {
                        browsableColl = firstDriveObject.GetBrowsedChildren(Provider, "DrivesOnly", filterParameters);
                    }
                }
                Utility.Verify(browsableColl.Count == 1);
                return browsableColl[0];
            }
            catch (VerificationException)
            {
                return null;
            }
        }

        protected internal override void OnDelete(object sender, CoreObjectEventArgs e)
        {
            // Deletion is handled as empty input, which clears the whole container.
            UpdateFromAdapter("");
        }

        protected internal override void OnChange(object sender, CoreObjectEventArgs e)
        {
            SlaveAdapter adapter = (BlContainer.MasterAdapter[Name] as SlaveAdapter);
            // The original core object event is attached so listeners on the slave adapter can see
            // what changed.
            ExtendedPropertyAdapterUpdateEventArgs args = new ExtendedPropertyAdapterUpdateEventArgs();
            args.CoreObjectEventArgs = e;
            adapter.RaiseUpdateEvent(this, args);
        }
    }
}
