/*
 * Runs the host side of a drive-object selector demonstration. It builds a SampleConfiguration,
 * loads the selector DLC through the working context's DLC manager and drives its adapted objects,
 * MasterAdapter, picker contexts and address resolver through nine console jobs, printing what
 * each lookup yields. Select writes one adapted value and then dumps the adapted objects that hold
 * something. PrintTree and Children walk a picker context through the generic browser, using the
 * context's own view scopes and named filters. With --ui the jobs are skipped, and
 * ShowUserInterface opens the Axis type editor and then a picker dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.CommonServices;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.Basics.Services.Openness;
using Siemens.Welrator.Tech.Base.DOSelector;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Siemens.Welrator.Tech.Base.ESDataAdaption;
using ChannelIoType = Siemens.Welrator.Tech.Base.DOSelector.Openness.ChannelIoType;

namespace DOSelectorExample
{
    /// <summary>
    /// Does the host's part: builds the sample configuration, loads the plug-in's DLC by name and runs each job.
    /// With --ui it shows the picker control (through the Axis type editor) and the picker dialog.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shared telegram ids for the adapted objects and for most ActorDataProvider instances;
        /// Job 5 and Job 8 pass their own lists instead.
        /// </summary>
        private static readonly int[] s_AllowedTelegramIds = { 1, 3, 81, 83, 105 };

        public static int Main(string[] args)
        {
            SampleConfiguration configuration = new SampleConfiguration();
            IWorkingContext workingContext = configuration.WorkingContext;
            // Load returns the object registered under that type name; the cast throws
            // InvalidCastException if it does not implement IDOSelectorDlc.
            IDOSelectorDlc dlc = (IDOSelectorDlc)workingContext.DlcManager.Load("Siemens.Welrator.Tech.Base.DOSelector.DOSelectorDlc");
            // The first callback names a technology object by its address pair. The second returns
            // the given name when the telegram id is negative, otherwise "Telegram " plus the id,
            // so id 105 gives "Telegram 105".
            IAdaptedObjects objects = dlc.CreateAdaptedObjects(configuration.Cpu, s_AllowedTelegramIds,
                (input, output) => "connected to " + input + "/" + output,
                (input, output, id, name) => id < 0 ? name : "Telegram " + id);
            // The counter is read only once, after Job 1, so the printed total covers every raise
            // caused by the writes up to that point, the null resets included.
            int changes = 0;
            objects.ObjectChanged += (s, e) => changes++;

            // The switch is checked after the adapted objects are built, so the UI path still
            // loads the DLC but runs none of the console jobs.
            if (args.Contains("--ui"))
            {
                return ShowUserInterface(configuration);
            }

            Title("Job 1: an I/O address selects the drive object");
            // These are byte addresses from SampleConfiguration: 0 and 16 both lie in TM
            // PosInput's 32-byte channel submodule, 40 is TM Count's submodule, 200 is Drive_2's
            // telegram 3, 300 is StartDrive telegram 105 and 1000 is the onboard HSC.
            foreach (string address in new[] { "0", "16", "40", "1000", "200", "300" })
            {
                // Input is cleared before each address, so each selection starts from an empty
                // value rather than from the previous result.
                objects["Input"].StringValue = null;
                Select(objects, "Input", address);
            }
            // Output 300 falls in StartDrive telegram 105's output range. Input 5000 lies outside
            // every range the configuration registers; the highest is the onboard DI/DQ at 1100
            // for 2 bytes.
            Select(objects, "Output", "300");
            Select(objects, "Input", "5000");
            Console.WriteLine("ObjectChanged was raised " + changes + " times");

            Title("Job 2: a bit address selects the DI/DQ channel");
            // A bit address is 8 × byte + bit. 481 is byte 60 bit 1, the timer's IB0.1 on base 60,
            // and 488 is byte 61 bit 0, its QB1.0. 8802 and 8803 are bits 2 and 3 of byte 1100 on
            // the onboard DI/DQ. 2753 is byte 344 bit 1, StartDrive telegram 391's IB4.1 on base
            // 340. 1945 and 1922 fall in Drive_3's telegram 391 at byte 240, which has no channel
            // definition.
            Select(objects, "BitAddressInput", "481");
            Select(objects, "BitAddressOutput", "488");
            Select(objects, "BitAddressInput", "8802");
            Select(objects, "BitAddressOutput", "8803");
            Select(objects, "BitAddressInput", "1945");
            Select(objects, "BitAddressInput", "2753");
            Select(objects, "BitAddressInput", "1922");

            Title("Job 3: the axis by name");
            // "Drive_1" is the name of the StartDrive object in SampleConfiguration; the second
            // value matches no object there.
            Select(objects, "Axis", "Drive_1");
            Select(objects, "Axis", "No such drive");

            Title("Job 4: the connection kind switches the Axis editor");
            // This provider carries -1 for both addresses and no encoders, so only the
            // RadioButtons value changes between rounds.
            MasterAdapter adapter = new MasterAdapter(new ActorDataProvider(configuration, s_AllowedTelegramIds, -1, -1, 0));
            foreach (string kind in new[] { "1", "2", "0", "8", "3", "1" })
            {
                // The state is read back rather than echoed, so the print shows what the adapter
                // kept after the write. The as-cast yields null, printed as "none", when the Axis
                // editor is not a DOSelectorUITypeEditor.
                adapter["RadioButtons"].PropertyValue = kind;
                DOSelectorUITypeEditor editor = adapter["Axis"].TypeEditor as DOSelectorUITypeEditor;
                Console.WriteLine("RadioButtons " + kind + " -> state " + adapter["RadioButtons"].PropertyValue
                    + ", editor: " + (editor == null ? "none" : editor.ObjectPickerInterface.ObjectPickerContext.GetType().Name)
                    + ", converter: " + adapter["Axis"].TypeConverter.GetType().Name);
            }

            Title("Job 5: picker contexts, browsed through the generic browser");
            // This is a separate default provider with the same root and working context. It
            // allows 391 in addition to the shared ids, and its telegram callback ignores the name
            // argument and always labels by id.
            DefaultDOSelectorDataProvider browsing = new DefaultDOSelectorDataProvider();
            browsing.SetRoot(configuration.Cpu);
            browsing.SetWorkingContext(workingContext);
            browsing.SetAllowedTelegramIds(new[] { 1, 3, 81, 83, 105, 391 });
            browsing.GetToNameCallback = (input, output) => "TO at " + input + "/" + output;
            browsing.GetTelegramNameCallback = (input, output, id, name) => "Telegram " + id;
            // One picker context is built for each DOSelectorTypes value. Each filter key is cut
            // to the text after its last dot; a key without a dot stays whole, because LastIndexOf
            // returns -1 and Substring then starts at 0.
            foreach (DOSelectorTypes type in Enum.GetValues(typeof(DOSelectorTypes)))
            {
                ObjectPickerContext context = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(type, browsing);
                Console.WriteLine(type + ": " + context.GetType().Name + ", tree [" + string.Join(" ", context.TreeBrowsingContext.GetGenericBrowserViewScopes())
                    + "], list [" + string.Join(" ", context.GetGenericBrowserListViewScopes()) + "], filters "
                    + string.Join(" ", context.NamedFilterValues.Keys.Cast<string>().Select(k => k.Substring(k.LastIndexOf('.') + 1) + "=" + context.NamedFilterValues[k])));
                PrintTree(workingContext, context);
            }
            // Calls the first checkable option's callback directly with checked = true. The tree
            // scopes printed next are read after this call, so they reflect it; an empty option
            // list would throw at index 0.
            ObjectPickerContext drives = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.Auto, browsing);
            drives.GetCheckableOptions()[0].CheckedChangedCallBack(null, new CheckedChangedEventArgs(true));
            Console.WriteLine("Show all modules: tree [" + string.Join(" ", drives.TreeBrowsingContext.GetGenericBrowserViewScopes()) + "]");
            PrintTree(workingContext, drives);

            Title("Job 6: the Openness address resolver");
            ResolveAddresses(configuration);

            Title("Job 7: the encoders of the actor drive");
            // The actor provider at 300/300 with 2 encoders points at StartDrive telegram 105. The
            // context's first root is a folder, and its second list child (index 1) becomes the
            // Axis value; fewer than two children would throw.
            ActorDataProvider provider = new ActorDataProvider(configuration, s_AllowedTelegramIds, 300, 300, 2);
            ObjectPickerContext encoders = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.EncodersFromDrive, provider);
            IBrowsable folder = encoders.RootObjectCollection[0];
            IBrowsable encoder = Children(workingContext, folder, encoders.GetGenericBrowserListViewScopes(), encoders)[1];
            MasterAdapter encoderAdapter = new MasterAdapter(provider);
            encoderAdapter["Axis"].PropertyValue = encoder;
            Console.WriteLine(Name(folder) + " -> " + Name(encoder) + ": DriveEncoderNr " + encoderAdapter["DriveEncoderNr"].PropertyValue
                + ", Axis \"" + AsString(encoderAdapter["Axis"]) + "\"");

            Title("Job 8: the torque telegram");
            // Only telegram 750 is allowed here, and 200/200 are the addresses of Drive_2's
            // telegram 3, which has a telegram 750 beside it at 220.
            ActorDataProvider torqueProvider = new ActorDataProvider(configuration, new[] { 750 }, 200, 200, 0);
            PrintTree(workingContext, (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.TorqueData, torqueProvider));
            // Built on the 300/300 actor provider. Each address is first cleared and then set, and
            // TorqueObject is read back. 200 is Drive_2's telegram 3 (750 at 220), 300 is
            // StartDrive telegram 105 (750 at 320), and 260 is Drive_4's telegram 1, which has no
            // 750 until the plug below.
            MasterAdapter torque = new MasterAdapter(provider);
            foreach (string address in new[] { "200", "300", "260" })
            {
                torque["Input"].PropertyValue = null;
                torque["Input"].PropertyValue = address;
                Console.WriteLine("Input " + address + ": TorqueObject " + TorqueOf(torque));
            }
            // Plugs a telegram-750 submodule at 270/270 into Drive_4. Invoke on the thread
            // synchronizer then returns only after the empty action has run on it, and the
            // TorqueObject read comes after that.
            CoreObject plugged = configuration.PlugTorqueTelegram(configuration.SecondDriveModule, 270, 270);
            ((ISynchronizeInvoke)workingContext.DlcManager.Load("Siemens.Automation.Basics.Synchronizer.ThreadSynchronizer")).Invoke(new Action(() => { }), null);
            Console.WriteLine("After plugging " + plugged.Name + " into " + configuration.SecondDriveModule.Name + ": TorqueObject " + TorqueOf(torque));

            Title("Job 9: the ToDo sync service of the selected drive object");
            ToDoSynchronServiceProvider syncProvider = (ToDoSynchronServiceProvider)workingContext.DlcManager.Load("Siemens.Welrator.Tech.Base.ESDataAdaption.ToDoSynchronServiceProvider");
            // Registers StartDrive telegram 105 and TM PosInput's channel submodule. TM Count is
            // not added, so input 40 selects a drive object that is not registered.
            syncProvider.AddDriveObject(configuration.StartDriveTelegram105);
            syncProvider.AddDriveObject(configuration.TmPosInputSub);
            foreach (string address in new[] { "300", "16", "40" })
            {
                torque["Input"].PropertyValue = null;
                torque["Input"].PropertyValue = address;
                // The as-cast gives null, printed as "no service", when the property holds
                // anything other than a DataSetService.
                ToDoSynchronServiceProvider.DataSetService service = torque["ToDoSyncService"].PropertyValue as ToDoSynchronServiceProvider.DataSetService;
                Console.WriteLine("Input " + address + ": " + (service == null ? "no service" : "service of " + service.DriveObject + ", data set " + service.DriveDataSet));
            }
            return 0;
        }

        private static void Title(string text)
        {
            Console.WriteLine();
            Console.WriteLine("== " + text);
        }

        /// <summary>
        /// Writes one adapted object's string value and then prints the adapted objects.
        /// RadioButtons is appended to ObjectNames, so it is always considered.
        /// </summary>
        private static void Select(IAdaptedObjects objects, string name, string value)
        {
            objects[name].StringValue = value;
            Console.WriteLine(name + " = " + value + ":");
            foreach (string objectName in objects.ObjectNames.Concat(new[] { "RadioButtons" }))
            {
                IAdaptedObject adapted = objects[objectName];
                string text = adapted.StringValue;
                // Skips only objects with an empty string and no core object; a null string still
                // passes, because only "" is compared.
                if (text != "" || adapted.CoreObject != null)
                {
                    // The name is padded to 16 columns, and the core object is appended in angle
                    // brackets only when present.
                    Console.WriteLine("    " + objectName.PadRight(16) + " \"" + text + "\"" + (adapted.CoreObject == null ? "" : "  <" + adapted.CoreObject + ">"));
                }
            }
        }

        private static string AsString(IPropertyAdapter adapter)
        {
            // Uses the property's own type converter with a descriptor context built on the
            // adapter, so the text comes from the same converter the Axis editor is paired with.
            return adapter.TypeConverter.ConvertToString(new PETypeDescriptorContext(null, adapter), adapter.PropertyValue);
        }

        private static string TorqueOf(MasterAdapter adapter)
        {
            // Prints "none" when the value is null or not a BlTorqueObject; otherwise the core
            // object and its input and output addresses.
            BlTorqueObject torque = adapter["TorqueObject"].PropertyValue as BlTorqueObject;
            return torque == null ? "none" : torque.CoreObject + " (I " + torque.InputAddress + ", Q " + torque.OutputAddress + ")";
        }

        private static string Name(IBrowsable browsable)
        {
            return ObjectPickerControl.NameOf(browsable);
        }

        private static IBrowsableCollection Children(IWorkingContext workingContext, IBrowsable parent, string[] scopes, IObjectPickerContext context)
        {
            // Loads a generic browser and initialises it with the context's browser id.
            // ResetViewScope runs before DefineViewScope, so the scopes are the given ones and not
            // those left by an earlier call. Children are filtered by the context's named filters.
            IGenericBrowser browser = (IGenericBrowser)workingContext.DlcManager.Load("Siemens.Automation.CommonServices.GenericBrowser");
            browser.InitBrowser(context.TreeBrowsingContext.GenericBrowserId);
            browser.ResetViewScope();
            browser.DefineViewScope(scopes);
            return browser.GetChildren(parent, context.NamedFilterValues, BrowsableCollectionBehavior.None);
        }

        /// <summary>
        /// Prints the tree of the context: each node with the leaves of its list, and the leaves' columns.
        /// </summary>
        private static void PrintTree(IWorkingContext workingContext, ObjectPickerContext context, IBrowsable node = null, string indent = "  ")
        {
            // The context's checker decides which list leaves get printed; unselectable leaves are
            // skipped.
            ISelectableChecker checker = (ISelectableChecker)context.GetService(typeof(ISelectableChecker));
            // The top call starts at the context's roots, and deeper calls browse a node with the
            // tree scopes. Each item's leaves are fetched with the list scopes, so tree and list
            // come from different view scopes of the same context.
            foreach (IBrowsable item in node == null ? context.RootObjectCollection : Children(workingContext, node, context.TreeBrowsingContext.GetGenericBrowserViewScopes(), context))
            {
                Console.WriteLine(indent + Name(item) + " (" + item.GetType().Name + ")");
                foreach (IBrowsable leaf in Children(workingContext, item, context.GetGenericBrowserListViewScopes(), context))
                {
                    if (!checker.IsSelectable(leaf)) continue;
                    // Each leaf must serve an IPropertyContainer; the four columns are read by
                    // their full property names.
                    IPropertyContainer columns = (IPropertyContainer)((IServiceProvider)leaf).GetService(typeof(IPropertyContainer));
                    Console.WriteLine(indent + "  - " + Name(leaf) + " (" + leaf.GetType().Name + ")"
                        + " | " + columns["Siemens.Welrator.Tech.Base.DOSelector.DriveObject.TypeName"].PropertyValue
                        + " | " + columns["Siemens.Welrator.Tech.Base.DOSelector.DriveObject.ConnectedToName"].PropertyValue
                        + " | subtype " + columns["Siemens.Welrator.Tech.Base.DOSelector.DriveObject.Subtype"].PropertyValue
                        + " | position " + columns["Siemens.Welrator.Tech.Base.DOSelector.DriveObject.PositionNumber"].PropertyValue);
                }
                // Recurses with a deeper indent; it stops where the tree scopes yield no children.
                PrintTree(workingContext, context, item, indent + "  ");
            }
        }

        private static void ResolveAddresses(SampleConfiguration configuration)
        {
            // The resolver comes from MasterAdapter for the CPU. The same object is cast to
            // IObjectResolver, and the cast throws if it lacks that interface.
            IAddressResolver resolver = MasterAdapter.GetAddressResolver(configuration.Cpu, configuration.WorkingContext);
            IObjectResolver objects = (IObjectResolver)resolver;
            IHwcnOpennessBrowsableSupport openness = (IHwcnOpennessBrowsableSupport)configuration.WorkingContext.DlcManager.Load("Siemens.Welrator.HwConfiguration.Basics.Services.Openness.HwcnOpennessBrowsableSupport");
            // Wraps three configuration items as Openness browsables: Drive_2's telegram 3, TM
            // PosInput's channel submodule and TM Timer's channel submodule.
            IBrowsable telegram = openness.GetOpennessDeviceItemBrowsable(configuration.DriveTelegram3);
            IBrowsable positionInput = openness.GetOpennessDeviceItemBrowsable(configuration.TmPosInputSub);
            IBrowsable timer = openness.GetOpennessDeviceItemBrowsable(configuration.TmTimerSub);
            int address, input, output;
            Console.WriteLine("ResolveAddress(" + telegram + "): " + resolver.ResolveAddress(telegram, out address) + " " + address);
            Console.WriteLine("ResolveAddresses(" + telegram + ", " + positionInput + "): " + resolver.ResolveAddresses(telegram, positionInput, out input, out output) + " " + input + "/" + output);
            Console.WriteLine("ResolveAddress(" + positionInput + ", 1): " + resolver.ResolveAddress(positionInput, 1, out address) + " bit " + address);
            // Channel 1 of the timer submodule's technology channels, resolved below to its input
            // bit address.
            IBrowsable channel = openness.GetOpennessChannelBrowsable(configuration.TmTimerSub, ChannelType.Technology, Siemens.Welrator.HwConfiguration.Basics.Services.Openness.ChannelIoType.Complex, 1);
            Console.WriteLine("ResolveChannelAddress(" + channel + ", Input): " + resolver.ResolveChannelAddress(channel, ChannelIoType.Input, out address) + " bit " + address);
            // Bit 1600 is byte 200, Drive_2's telegram 3, and bit 2400 is byte 300, where
            // StartDrive telegram 105 has both input and output.
            Console.WriteLine("InputModule(bit 1600): " + objects.InputModule(1600));
            Console.WriteLine("OutputModule(bit 1600): " + objects.OutputModule(1600));
            Console.WriteLine("InputOutputModule(bit 2400): " + objects.InputOutputModule(2400));
            int channelIndex;
            // Bit 128 is byte 16, inside TM PosInput's channel submodule at 0–31; the channel
            // index comes back through the out parameter.
            Console.WriteLine("InputModule(bit 128, out channel): " + objects.InputModule(128, out channelIndex) + " channel " + channelIndex);
            // Bit 481 is byte 60 bit 1, the timer's IB0.1; bit 489 is byte 61 bit 1, its QB1.1.
            Console.WriteLine("Channel(input, bit 481): " + objects.Channel(true, 481));
            Console.WriteLine("Channel(output, bit 489): " + objects.Channel(false, 489));
            // Bit 40000 is byte 5000, outside every registered range, so the result may be null;
            // ?. and ?? print "null" in that case.
            Console.WriteLine("InputModule(bit 40000): " + (objects.InputModule(40000)?.ToString() ?? "null"));
            // The timer's channel definition lists channels 0 to 3 only, so 7 asks for a channel
            // it does not declare.
            Console.WriteLine("ResolveAddress(" + timer + ", 7): " + resolver.ResolveAddress(timer, 7, out address) + " " + address);
        }

        /// <summary>
        /// Shows the picker control through the Axis type editor, then the picker dialog; prints what was picked.
        /// </summary>
        private static int ShowUserInterface(SampleConfiguration configuration)
        {
            // Starts from -1 addresses and no encoders. The editor runs with a null service
            // provider, EditValue's return value is discarded, and Axis is then read back from the
            // adapter.
            ActorDataProvider provider = new ActorDataProvider(configuration, s_AllowedTelegramIds, -1, -1, 0);
            MasterAdapter adapter = new MasterAdapter(provider);
            IPropertyAdapter axis = adapter["Axis"];
            ((System.Drawing.Design.UITypeEditor)axis.TypeEditor).EditValue(new PETypeDescriptorContext(null, axis), null, axis.PropertyValue);
            Console.WriteLine("Axis after the editor: \"" + AsString(axis) + "\"");

            // Type.GetType returns null when the assembly-qualified name cannot be resolved, and
            // Activator.CreateInstance then throws ArgumentNullException.
            IPickerDialog dialog = (IPickerDialog)Activator.CreateInstance(Type.GetType("Siemens.Welrator.Tech.Base.DOSelector.OriginalPickerDialog, Siemens.Welrator.Tech.Base.DOSelector"));
            // The context and working context are set before ShowDialog; the selection is read
            // after the dialog closes and may be null.
            dialog.PickerContext = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.TM, provider);
            dialog.WorkingContext = configuration.WorkingContext;
            DialogResult result = dialog.ShowDialog();
            Console.WriteLine("Dialog: " + result + ", selection " + (dialog.Selection == null ? "none" : Name(dialog.Selection)));
            return 0;
        }
    }
}
