/*
 * Base for TM module entries. It reads a TM's first submodule and derives a channel count and a
 * telegram id from that submodule's PnSubmoduleIdentNumber, then wraps each channel in a
 * RawTelegram. Bits 8-15 of the ident number give the channel count and bits 0-7 give the telegram
 * code. GetBrowsables turns a module found by address into either a multi-channel TmModule or a
 * single TelegramDrive, and Children lists telegram drives under this entry.
 */
using System;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.Basics.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class TmModuleBase : AddressProvidingObject, Siemens.Welrator.Tech.Base.DOSelector.Openness.IOpennessChannelRelevant
    {
      /// <summary>
      /// Channel count of the last module inspected, written by GetSubmoduleInformation through
      /// out; it is 1 until then.
      /// </summary>
      protected uint _ChannelCount = 1;
      protected TmModuleBase()
        {
        }
        public TmModuleBase(DeviceItem item)
        : base(item)
      { }
      /// <summary>
      /// Maps the low byte of the ident number to a telegram id: 2 gives 81, 3 gives 83, and
      /// anything else gives -1. For example, 0x00000402 gives 81.
      /// </summary>
      protected static int GetTelegramId(ICoreObject sm)
      {
        DeviceItem dev = new DeviceItem(sm);
        switch (dev.PnSubmoduleIdentNumber & 0x000000FF)
        {
        case 2:
          return 81;
        case 3:
          return 83;
        default:
          return -1;
        }
      }
      /// <summary>
      /// Same mapping as GetTelegramId, but read from PnSubmoduleIdentNumber_NoLean.
      /// </summary>
      protected static int GetTelegramId_NoLean(ICoreObject sm)
      {
        DeviceItem dev = new DeviceItem(sm);
        switch (dev.PnSubmoduleIdentNumber_NoLean & 0x000000FF)
        {
          case 2:
            return 81;
          case 3:
            return 83;
          default:
            return -1;
        }
      }
      protected static uint GetTelegramIdBytes_NoLean(ICoreObject sm)
      {
        DeviceItem dev = new DeviceItem(sm);
        return dev.PnSubmoduleIdentNumber_NoLean & 0x000000FF;
      }
      protected static int GetTelegramIdPTO_NoLean(ICoreObject sm)
      {
        DeviceItem dev = new DeviceItem(sm);
        switch (dev.PnSubmoduleIdentNumber_NoLean & 0x000000FF)
        {
          case 1:
            return 3;
          default:
            return -1;
        }
      }
      /// <summary>
      /// The channel count is bits 8-15: 0x00000402 masked with 0x0000FF00 and shifted right by 8
      /// gives 4.
      /// </summary>
      internal static uint GetChannelCount_NoLean(ICoreObject obj)
      {
        DeviceItem dev = new DeviceItem(obj);
        uint count = (dev.PnSubmoduleIdentNumber_NoLean & 0x0000FF00) >> 8;
        return count;
      }
      internal static uint GetChannelCount(ICoreObject obj)
      {
        DeviceItem dev = new DeviceItem(obj);
        uint count = (dev.PnSubmoduleIdentNumber & 0x0000FF00) >> 8;
        return count;
      }

      /// <summary>
      /// Ignores the submodule and always returns 83; TmModule.GetCollection2 uses it for a module
      /// offered as a single telegram drive.
      /// </summary>
      protected static int GetTelegramIdSp(ICoreObject sm)
      {
        return 83;
      }
      /// <summary>
      /// Built anew on each read by a fresh TelegramDrive, with this entry as parent and no filter.
      /// </summary>
      internal override IBrowsableCollection Children
        {
            get
            {
                return (new TelegramDrive()).GetCollection2(this, null);
            }
        }
      protected virtual void GetSubmoduleInformation(DeviceItem item, out uint channelCount, out DeviceItem submodule, out RawTelegram.TelegramIdGetter getter, out RawTelegram.ChannelCountGetter chCountGetter)
      {
        try
        {
          // Unless the first OperatingModeGeneral value exists and equals 1, the module is
          // reported as having no submodule, except when _ShowAllModules is set.
          IArrayAccess<uint> val = item.OperatingModeGeneral;
          uint opMode;
          if ((val == null) || (1 > val.Length) || !val.TryGetValue(0, out opMode) || (opMode != 1))
          {
            if (!_ShowAllModules)
            {
              submodule = null;
              channelCount = 0;
              getter = null;
              chCountGetter = null;
              return;
            }
          }

          // These two subtypes go through GetSubmoduleInformationSp, which reads the first
          // submodule the same way as the other branch.
          if (item.Subtype == "ET200SP.TM.TMPosInput" || item.Subtype == "ET200SP.TM.TMC")
          {
            GetSubmoduleInformationSp(item, out channelCount, out submodule, out getter, out chCountGetter);
          }
          else
          {
            uint identNum = item.FirstSubmodule.PnSubmoduleIdentNumber;
            channelCount = (identNum & 0x0000FF00) >> 8;
            submodule = item.FirstSubmodule;
            getter = new RawTelegram.TelegramIdGetter(TmModuleBase.GetTelegramId);
            chCountGetter = new RawTelegram.ChannelCountGetter(TmModuleBase.GetChannelCount);
          }
        }
        catch (System.ArgumentOutOfRangeException)
        {
          // A missing index or attribute gives the same empty result as a rejected operating mode,
          // so callers see a null submodule instead of an exception.
          submodule = null;
          channelCount = 0;
          getter = null;
          chCountGetter = null;
        }
        catch (Siemens.Welrator.HwConfiguration.Basics.Basics.AttributeNotFoundException)
        {
          submodule = null;
          channelCount = 0;
          getter = null;
          chCountGetter = null;
        }

      }
      protected RawTelegram CreateRawTelegram(DeviceItem item, DeviceItem sm, int i, string name, RawTelegram.TelegramIdGetter getter, RawTelegram.ChannelCountGetter countGetter)
      {
        RawTelegram telegram = new RawTelegram();
        // Input and Output are the first input and output address objects linked to the submodule;
        // List.Find leaves either one null when there is none.
        telegram.Input = sm.LinkedAddresses.Find(AddressObject.IsInput);
        telegram.Output = sm.LinkedAddresses.Find(AddressObject.IsOutput);
        telegram.ChCountGetter = countGetter;
        telegram.Channel = (uint)i;
        telegram.Name = name;
        telegram.IdCoreObject = sm.CoreObject;
        telegram.IdGetter = getter;
        telegram.NamingDeviceItem = item;
        // Without a linked controller, the head naming object is the first linked head, so in that
        // case at least one head must be linked.
        if (item.LinkedController == null)
        {
            telegram.HeadNamingCoreObject = item.LinkedHeads[0].CoreObject;
        }
        else
        {
            telegram.HeadNamingCoreObject = item.LinkedController.CoreObject;
        }
        telegram.RadioButtonValue = "1";
        telegram.DOType = (int)EnumDOType.DO_TM;

        return telegram;
      }
      private void GetSubmoduleInformationSp(DeviceItem item, out uint channelCount, out DeviceItem submodule, out RawTelegram.TelegramIdGetter getter, out RawTelegram.ChannelCountGetter chCountGetter)
      { 
        uint identNum = item.FirstSubmodule.PnSubmoduleIdentNumber;
        channelCount = (identNum & 0x0000FF00) >> 8;
        submodule = item.FirstSubmodule;
            getter = new RawTelegram.TelegramIdGetter(TmModuleBase.GetTelegramId);
            chCountGetter = new RawTelegram.ChannelCountGetter(TmModuleBase.GetChannelCount);

      }
      /// <summary>
      /// The linked parent of module is checked as a TM, and its channel count decides the result.
      /// More than one channel gives a TmModule with one telegram per channel. Exactly one gives a
      /// TelegramDrive named after the module. Zero channels, or no submodule, gives an empty list.
      /// </summary>
      internal override BrowsableCollection GetBrowsables(DeviceItem module)
      {
        BrowsableCollection list = new BrowsableCollection();
        DeviceItem item = module.LinkedParent;

        if (item.IsTm)
        {
          DeviceItem submodule;
          RawTelegram.TelegramIdGetter getter;
          RawTelegram.ChannelCountGetter chCountGetter;

          if (item.Subtype == "S71500.TM.PTO")
          {
            // A PTO module is read by a separate TmPTOModule using the NoLean ident number, but
            // the channel count still lands in this instance's _ChannelCount.
            TmPTOModule tmModule = new TmPTOModule();
            tmModule.GetSubmoduleInformation(item, out this._ChannelCount, out submodule, out getter, out chCountGetter);
          }
          else
          {
            m_bShowAllModules = true;
            //other TF modules (SM)                              
            GetSubmoduleInformation(item, out this._ChannelCount, out submodule, out getter, out chCountGetter);
          }
          
          if (submodule == null)
            return list;

          if (this._ChannelCount > 1)
          {
            TmModule tmObject = TmModule.CreateTmModule(item);
            for (int loop = 0; loop < this._ChannelCount; loop++)
            {
              RawTelegram telegram = CreateRawTelegram(item, submodule, loop, "Channel " + loop.ToString(), getter, chCountGetter);
              tmObject.RawTelegrams.Add(telegram);
            }
            list.Add(tmObject);
          }
          else if (this._ChannelCount == 1)
          {
            RawTelegram telegram = CreateRawTelegram(item, submodule, 0, item.Name, getter, chCountGetter);

            Selectable telegramDrive = TelegramDrive.Create(telegram, null);
            if (telegramDrive != null)
              list.Add(telegramDrive);
          }

        }

        return list;
      }

    }
}
