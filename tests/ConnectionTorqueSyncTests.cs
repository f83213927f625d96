using System;
using System.ComponentModel;
using System.Linq;
using DOSelectorExample;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.CommonServices;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.ESDataAdaption;
using Xunit;

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// The connection kind, the torque telegram and the ToDo sync service.
    /// </summary>
    public class ConnectionTorqueSyncTests
    {
        /// <summary>
        /// A fresh configuration per test, since several tests plug telegrams or change head
        /// attributes.
        /// </summary>
        private readonly SampleConfiguration m_Configuration = new SampleConfiguration();

        private BlTorqueObject TorqueOf(MasterAdapter adapter)
        {
            return adapter["TorqueObject"].PropertyValue as BlTorqueObject;
        }

        /// <summary>
        /// A synchronous Invoke of an empty action acts as a barrier: work queued on the
        /// synchronizer earlier has run when it returns, given that the synchronizer runs its queue
        /// in order.
        /// </summary>
        private void WaitForSynchronizer()
        {
            ISynchronizeInvoke synchronizer = (ISynchronizeInvoke)m_Configuration.WorkingContext.DlcManager.Load("Siemens.Automation.Basics.Synchronizer.ThreadSynchronizer");
            synchronizer.Invoke(new Action(() => { }), null);
        }

        [Fact]
        public void ConnectionKindSwitchesTheAxisEditorAndConverter()
        {
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);
            MasterAdapter adapter = Host.MasterAdapterOf(objects);
            int changes = 0;
            objects.ObjectChanged += (s, e) => changes++;

            // Kind 1 gives the TM picker, and a converter that cannot turn the axis into a string;
            // the switch raises one change.
            objects["RadioButtons"].StringValue = "1";

            DOSelectorUITypeEditor editor = (DOSelectorUITypeEditor)adapter["Axis"].TypeEditor;
            Assert.IsType<DOSelectorContext4TM>(editor.ObjectPickerInterface.ObjectPickerContext);
            Assert.IsType<BlTypeConverter>(adapter["Axis"].TypeConverter);
            Assert.False(adapter["Axis"].TypeConverter.CanConvertTo(typeof(string)));
            Assert.Equal("1", objects["RadioButtons"].StringValue);
            Assert.Equal(1, changes);

            // Kind 2 has no picker: there is no editor and only a dummy converter.
            objects["RadioButtons"].StringValue = "2";

            Assert.Null(adapter["Axis"].TypeEditor);
            Assert.IsType<DummyTypeConverter>(adapter["Axis"].TypeConverter);

            // Kind 0 restores the drive picker context.
            objects["RadioButtons"].StringValue = "0";

            editor = (DOSelectorUITypeEditor)adapter["Axis"].TypeEditor;
            Assert.IsType<DOSelectorContext>(editor.ObjectPickerInterface.ObjectPickerContext);
        }

        [Fact]
        public void UploadProxyStateIsFixedAndUnknownKindsAreIgnored()
        {
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);

            // An unknown kind is ignored, and the field stays at its start value 0.
            objects["RadioButtons"].StringValue = "9";
            Assert.Equal("0", objects["RadioButtons"].StringValue);

            // Once the upload proxy kind 3 is set, a later switch to 1 is ignored.
            objects["RadioButtons"].StringValue = "3";
            objects["RadioButtons"].StringValue = "1";

            Assert.Equal("3", objects["RadioButtons"].StringValue);
        }

        [Fact]
        public void TorquePickerNamesTheTorqueTelegramAfterTheActorDrive()
        {
            MasterAdapter adapter = new MasterAdapter(new ActorDataProvider(m_Configuration, new[] { 750 }, 200, 200, 0));
            // Kind 8 is set first, so the input address is resolved as torque data for the actor
            // drive at 200.
            adapter["RadioButtons"].PropertyValue = "8";

            adapter["Input"].PropertyValue = "220";

            // The telegram at 220 is named after the actor drive, not after its module.
            Assert.Equal("Drive_2.Torque telegram 750", Host.AsString(adapter["Axis"]));
        }

        [Theory]
        [InlineData(200, "Drive_2", "TorqueNormModule")]
        [InlineData(300, "Drive_1 telegrams", "StartDriveDeviceTorquePN")]
        public void TorqueContextOffersTheTelegram750OfTheActorDrive(int actorAddress, string root, string device)
        {
            // Each actor address leads to a single TorqueTelegramParent named after the actor
            // drive, with a different device class below it.
            ObjectPickerContext context = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.TorqueData,
                new ActorDataProvider(m_Configuration, new[] { 750 }, actorAddress, actorAddress, 0));
            IBrowsable parent = context.RootObjectCollection.Cast<IBrowsable>().Single();
            Assert.IsType<TorqueTelegramParent>(parent);
            Assert.Equal(root, ObjectPickerControl.NameOf(parent));

            IGenericBrowser browser = (IGenericBrowser)m_Configuration.WorkingContext.DlcManager.Load("Siemens.Automation.CommonServices.GenericBrowser");
            browser.InitBrowser(context.TreeBrowsingContext.GenericBrowserId);
            browser.ResetViewScope();
            browser.DefineViewScope(context.GetGenericBrowserListViewScopes());
            // List-scope children of the parent are narrowed to the expected device class, and
            // their own children are the telegrams.
            DriveObject[] telegrams = browser.GetChildren(parent, context.NamedFilterValues, BrowsableCollectionBehavior.None).Cast<DriveObject>()
                .Where(x => x.GetType().Name == device)
                .SelectMany(x => browser.GetChildren(x, context.NamedFilterValues, BrowsableCollectionBehavior.None).Cast<DriveObject>()).ToArray();

            TelegramDrive telegram = Assert.IsType<TelegramDrive>(Assert.Single(telegrams));
            // The telegram's id getter, applied to its id core object, gives 750.
            Assert.Equal(750, telegram.Telegram.IdGetter(telegram.Telegram.IdCoreObject));
        }

        [Fact]
        public void TorqueTelegramPluggedBesideTheSelectedTelegramIsTakenThroughTheSynchronizer()
        {
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);
            // Input 260 selects a telegram that has no torque telegram beside it yet.
            objects["Input"].StringValue = "260";
            MasterAdapter adapter = Host.MasterAdapterOf(objects);
            Assert.Null(TorqueOf(adapter));

            CoreObject plugged = m_Configuration.PlugTorqueTelegram(m_Configuration.SecondDriveModule, 270, 270);
            // The plugged telegram is taken only through the synchronizer, so the test waits
            // before asserting.
            WaitForSynchronizer();

            Assert.Same(plugged, TorqueOf(adapter).CoreObject);
            Assert.Equal(270, TorqueOf(adapter).OutputAddress);
        }

        [Fact]
        public void WithoutRtAdaptionThePluggedTorqueTelegramIsTakenAtOnce()
        {
            // Set to 0 on the head before the objects are made, which per the test name turns the
            // RT adaption off, so the plug is taken at once without waiting.
            m_Configuration.Head.SetAttribute("MC_DriveConfiguration", 0u);
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);
            objects["Input"].StringValue = "260";

            CoreObject plugged = m_Configuration.PlugTorqueTelegram(m_Configuration.SecondDriveModule, 270, 270);

            Assert.Same(plugged, TorqueOf(Host.MasterAdapterOf(objects)).CoreObject);
        }

        [Fact]
        public void TorqueTelegramPluggedIntoAnotherModuleIsNotTaken()
        {
            m_Configuration.Head.SetAttribute("MC_DriveConfiguration", 0u);
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);
            objects["Input"].StringValue = "260";

            // Plugged into another module than the selected telegram's, so it is not taken, even
            // with no wait needed.
            m_Configuration.PlugTorqueTelegram(m_Configuration.Drive39xModule, 270, 270);

            Assert.Null(TorqueOf(Host.MasterAdapterOf(objects)));
        }

        [Fact]
        public void ToDoSyncServiceComesFromTheResponsibleProviderForTheSelectedDataSet()
        {
            // The same DLC instance that the selector loads, so drive objects added here decide
            // which selections get a service.
            ToDoSynchronServiceProvider provider = (ToDoSynchronServiceProvider)m_Configuration.WorkingContext.DlcManager.Load("Siemens.Welrator.Tech.Base.ESDataAdaption.ToDoSynchronServiceProvider");
            provider.AddDriveObject(m_Configuration.StartDriveTelegram105);
            provider.AddDriveObject(m_Configuration.TmPosInputSub);
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);
            MasterAdapter adapter = Host.MasterAdapterOf(objects);

            objects["Input"].StringValue = "300";
            ToDoSynchronServiceProvider.DataSetService service = (ToDoSynchronServiceProvider.DataSetService)adapter["ToDoSyncService"].PropertyValue;
            Assert.Same(m_Configuration.StartDriveTelegram105, service.DriveObject);
            // The start drive telegram at 300 gets data set 0.
            Assert.Equal(0u, service.DriveDataSet);

            // Cleared first, so the output address of the previous selection cannot stop 16 from
            // selecting a channel of another module.
            objects["Input"].StringValue = null;
            objects["Input"].StringValue = "16";
            service = (ToDoSynchronServiceProvider.DataSetService)adapter["ToDoSyncService"].PropertyValue;
            Assert.Same(m_Configuration.TmPosInputSub, service.DriveObject);
            // The TM channel at 16 gets data set 1.
            Assert.Equal(1u, service.DriveDataSet);

            objects["Input"].StringValue = null;
            objects["Input"].StringValue = "40";
            // For the selection at 40 the provider answers for no drive object, so no service is
            // given.
            Assert.Null(adapter["ToDoSyncService"].PropertyValue);
        }
    }
}
