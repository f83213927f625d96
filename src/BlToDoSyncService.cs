/*
 * Finds the parameter synchronisation service for the drive object of the picked selectable and
 * publishes it as the property value. On each pick the DLC manager loads the components matching
 * the provider interface id. The first provider that is responsible for the drive object and
 * returns a per-DO service wins, and that service then yields the service for one drive data set.
 * ShowDoParameters writes a service's fingerprint and parameter values into a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;
using Siemens.Automation.UI.Controls;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    #region class BlToDoSyncService

    public class BlToDoSyncService : BlObject
    {
        private const String _ServiceId = "Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces.IToDoSynchronServiceProvider";

        internal BlToDoSyncService(BlContainer blContainer, IDOSelectorDataProvider provider) : base("ToDoSyncService", blContainer, provider)
        {
        }

        public IToDoParameterSynchronService ToDoSyncService { get; private set;}

        // + + + + + local properties + + + + +
        private ICoreObject CoreObject
        {
            get { return Selectable != null ? Selectable.CoreObject : null; }
        }

        internal override Type Type
        {
            get { return GetType(); }
        }
        // + + + + + local properties + + + + +

        // + + + + + inherited methods + + + + +
        internal override void UpdateFromPicker(object o)
        {
            // Cleared first, so a pick with no core object, or with no provider that delivers a
            // service, publishes null instead of the previous service.
            ToDoSyncService = null;
            Selectable = o as Selectable;

            if(CoreObject != null)
            {
                IDlcManager dlcs = Provider.WorkingContext.DlcManager;
 
                // find and load all ToDoSynchronService-Providers
                DlcLoadFilter filter = new DlcLoadFilter();
                filter.InterfaceIds = new string[]{_ServiceId};

                IEnumerable<IToDoSynchronServiceProvider> providers = dlcs.Load(filter).Select(x => x as IToDoSynchronServiceProvider);
                    
                foreach(IToDoSynchronServiceProvider provider in providers)
                {
                    if(provider.IsResponsibleForDriveObject(CoreObject))
                    {
                        IToDoDriveDataSetSynchronService svc = provider.GetServiceForDo(CoreObject);
                        // A responsible provider that returns no per-DO service does not end the
                        // search; the loop goes on to the next provider.
                        if(svc != null)
                        {
                            // TM Axis/Encoder has channels, get specific dds service
                            ToDoSyncService = svc.GetSynchronServiceForDDS(IsTM(Selectable) ? Selectable.Channel : 0);
                            // Only the first provider that delivers a service is used. A TM object
                            // uses its channel as the data set index and every other type uses 0,
                            // e.g. channel 2 on a TM calls GetSynchronServiceForDDS(2).
                            break;
                        }
                    }
                }

            }

            this.PropertyValue = ToDoSyncService;
        }

        private bool IsTM(Selectable sel)
        {
            return (int)EnumDOType.DO_TM == sel.DOType;
        }
        // + + + + + inherited methods + + + + +

        // + + + + + local methods + + + + +
        private void ShowDoParameters(IToDoParameterSynchronService service)
        {
            StringBuilder sb = new StringBuilder();
            if(service != null)
            {
                IDictionary<DOParameter, IDoParameter> dict = new Dictionary<DOParameter, IDoParameter>();
                Guid fingerprint = Guid.Empty;
                // Both arguments are passed by ref, so the service may replace the empty
                // fingerprint and the dictionary with its own.
                service.GetDoParamValues(ref fingerprint, ref dict);
                
                sb.Append("Fingerprint is: ").Append(fingerprint.ToString());
                sb.Append(Environment.NewLine);
                
                foreach(KeyValuePair<DOParameter, IDoParameter> kvp in dict)
                {
                    IDoParameter val = kvp.Value;

                    switch(val.Type)
                    {
                        case DoParameterType.Int:
                            sb.Append(kvp.Key.ToString()).Append(" : ").Append(((int)val.Value).ToString());
                            break;

                        case DoParameterType.Bool:
                            sb.Append(kvp.Key.ToString()).Append(" : ").Append(((bool)val.Value).ToString());
                            break;

                        // SuperBool entries, and any type without a case, add only a blank line,
                        // since nothing appends their key or value.
                        case DoParameterType.SuperBool:
                            break;
                    }
                    sb.Append(Environment.NewLine);
                }
            }

            // The box is also shown when service is null, then with empty text.
            MessageBox.Show(sb.ToString());
        }
        // + + + + + local methods + + + + +
    }

    #endregion

}
