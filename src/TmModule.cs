/*
 * Builds the TM module entries shown under a head module or a local modules folder. It first finds
 * the CPU-side device item from the parent, then walks that item's linked TM device items and
 * creates one telegram per channel for each accepted module. A module rejected by the filter is
 * offered instead as a single telegram drive.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
  internal class TmModule : TmModuleBase
  {
    public TmModule()
      : base()
    {
    }
    protected TmModule(DeviceItem item)
      : base(item)
    {

    }

    /// <summary>
    /// Factory used by TmModuleBase.GetBrowsables, which cannot reach this class's protected
    /// constructor.
    /// </summary>
    internal static TmModule CreateTmModule(DeviceItem item)
    {
      return new TmModule(item);
    }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
      {
          BrowsableCollection list = new BrowsableCollection();
      ShowAllModulesSet(parent as DriveObject);
      DeviceItem cpu = null;
          LocalModulesFolder lf = parent as LocalModulesFolder;
          HeadModuleDevice headmd = parent as HeadModuleDevice;

          // The runtime type name of the core object is compared as a string to detect a head
          // device item; that item's parent is then taken as the CPU device item.
          if (headmd != null && headmd.CoreObject.GetType().ToString() ==
              "PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation")
          {
              HeadDeviceItem hdi = new HeadDeviceItem(headmd.CoreObject);
              cpu = new DeviceItem(hdi.Parent);
          }
          else if (parent.GetType().ToString() == 
              "PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation")
          {
              HeadDeviceItem hdi = new HeadDeviceItem(parent);
              cpu = new DeviceItem(hdi.Parent);
          }
          else if (lf != null)
          {
              // A folder with no FirstAncestor holds the CPU item directly; otherwise the CPU is
              // the parent of the head item behind the folder.
              if (lf.FirstAncestor == null)
              {
                  cpu = lf.DeviceItem;
              }
              else
              {
                  HeadDeviceItem hdi = new HeadDeviceItem(lf.DeviceItem.CoreObject);
                  cpu = new DeviceItem(hdi.Parent);
              }
          }
          else
          {
              return list;
          }

          if (cpu == null)
              return list;

          foreach (DeviceItem child in cpu.LinkedDeviceItems.FindAll((x) => x.IsTm))
          {
              DeviceItem submodule;
              RawTelegram.TelegramIdGetter getter;
              RawTelegram.ChannelCountGetter chCountGetter;
              // _ChannelCount is an instance field that is written through out for every child, so
              // after the loop it holds the last child's count.
              GetSubmoduleInformation(child, out this._ChannelCount, out submodule, out getter, out chCountGetter);
              if (submodule != null && chCountGetter != null && IsChannelCountAcceptable(this._ChannelCount))
              {
                  TmModule tmObject;
                  tmObject = new TmModule(child);
                  if (lf != null)
                      tmObject.FirstAncestor = lf.FirstAncestor;
                  else if (headmd != null)
                      tmObject.FirstAncestor = headmd.FirstAncestor;
                  for (int loop = 0; loop < this._ChannelCount; loop++)
                  {

                      RawTelegram telegram = CreateRawTelegram(child, submodule, loop, "Channel " + loop.ToString(), getter, chCountGetter);
                      tmObject.RawTelegrams.Add(telegram);
                  }
                  // A module the filter rejects is still offered as one telegram drive for channel
                  // 0. It is named after the child, uses GetTelegramIdSp, and is added only if
                  // TelegramDrive.Create returns one.
                  if (filter == null || filter.MatchesFilter(tmObject))
                  {
                      list.Add(tmObject);
                  }
                  else
                  {
                      Selectable telegramDrive = TelegramDrive.Create(CreateRawTelegram(child, submodule, 0, child.Name, new RawTelegram.TelegramIdGetter(TmModuleBase.GetTelegramIdSp), chCountGetter), filter);
                      if (telegramDrive != null)
                      {
                          if (headmd != null)
                              telegramDrive.FirstAncestor = headmd.FirstAncestor;
                          list.Add(telegramDrive);
                      }
                  }
              }
          }

          return list;
      }
        /// <summary>
        /// Requires more than one channel here, so GetCollection2 skips a one-channel module;
        /// TmPTOModule relaxes this.
        /// </summary>
        protected virtual bool IsChannelCountAcceptable(uint channelCount)
        {
            return channelCount > 1;
        }
    }
}
