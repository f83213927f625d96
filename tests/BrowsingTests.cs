/*
 * Builds object picker contexts from DOSelectorContextFactory over a provider rooted at the sample
 * controller, and walks them with the generic browser DLC the way the picker would. Browse goes
 * breadth first through the tree scopes and collects the list-scope children of every tree node.
 * Names and Column read the DriveObject properties, so the asserts compare sorted name lists.
 * Further tests call DriveObject.GetChildren and the browsing extension directly to check relation
 * filters, and use ActorDataProvider for the encoder context.
 */
using System.Collections.Generic;
using System.Linq;
using DOSelectorExample;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.CommonServices;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Xunit;

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// The axis by name, the picker contexts browsed through the generic browser, the encoders.
    /// </summary>
    public class BrowsingTests
    {
        /// <summary>
        /// Namespace prefix shared by the property ids, relation ids and the extension DLC id used
        /// below.
        /// </summary>
        private const string Prefix = "Siemens.Welrator.Tech.Base.DOSelector.";
        private readonly SampleConfiguration m_Configuration = new SampleConfiguration();
        /// <summary>
        /// One provider is shared by every context that a test creates, so a change to it, such as
        /// new allowed ids, reaches every context created after it.
        /// </summary>
        private readonly DefaultDOSelectorDataProvider m_Provider = new DefaultDOSelectorDataProvider();

        public BrowsingTests()
        {
            m_Provider.SetRoot(m_Configuration.Cpu);
            m_Provider.SetWorkingContext(m_Configuration.WorkingContext);
            m_Provider.SetAllowedTelegramIds(Host.AllowedTelegramIds);
            // The callbacks return recognisable text, so columns such as "TO at 300/300" and
            // "Telegram 105" prove which callback filled them and with which arguments.
            m_Provider.GetToNameCallback = (input, output) => "TO at " + input + "/" + output;
            m_Provider.GetTelegramNameCallback = (input, output, id, name) => "Telegram " + id;
        }

        /// <summary>
        /// When no provider is passed, the shared one is used; the cast gives access to scopes,
        /// filter values and options.
        /// </summary>
        private ObjectPickerContext Context(DOSelectorTypes type, IDOSelectorDataProvider provider = null)
        {
            return (ObjectPickerContext)DOSelectorContextFactory.CreateContext(type, provider ?? m_Provider);
        }

        private IBrowsableCollection Children(ObjectPickerContext context, IBrowsable parent, string[] scopes)
        {
            // The browser is reloaded, reset and given only the passed scopes on each call, so
            // tree scopes and list scopes never mix between calls.
            IGenericBrowser browser = (IGenericBrowser)m_Configuration.WorkingContext.DlcManager.Load("Siemens.Automation.CommonServices.GenericBrowser");
            browser.InitBrowser(context.TreeBrowsingContext.GenericBrowserId);
            browser.ResetViewScope();
            browser.DefineViewScope(scopes);
            // The context's named filter values go along, so the telegram and DiDq filters apply
            // to every level.
            return browser.GetChildren(parent, context.NamedFilterValues, BrowsableCollectionBehavior.None);
        }

        /// <summary>
        /// Every node of the tree scopes with the leaves of the list scopes below it.
        /// </summary>
        private List<IBrowsable> Browse(ObjectPickerContext context)
        {
            List<IBrowsable> result = new List<IBrowsable>();
            Queue<IBrowsable> nodes = new Queue<IBrowsable>(context.RootObjectCollection.Cast<IBrowsable>());
            while (nodes.Count > 0)
            {
                IBrowsable node = nodes.Dequeue();
                result.Add(node);
                result.AddRange(Children(context, node, context.GetGenericBrowserListViewScopes()).Cast<IBrowsable>());
                foreach (IBrowsable child in Children(context, node, context.TreeBrowsingContext.GetGenericBrowserViewScopes())) nodes.Enqueue(child);
            }
            return result;
        }

        private static string Column(IBrowsable browsable, string name)
        {
            // Fails for any browsable that is not a DriveObject, and gives null where the property
            // holds no string.
            return ((DriveObject)browsable)[Prefix + "DriveObject." + name].PropertyValue as string;
        }

        private static string Names(IEnumerable<IBrowsable> items)
        {
            // Ordinal sorting makes the joined text independent of browse order, for example
            // "TelegramDrive:Drive_2, TelegramDrive:Drive_4".
            return string.Join(", ", items.Select(x => x.GetType().Name + ":" + Column(x, "Name")).OrderBy(x => x, System.StringComparer.Ordinal));
        }

        [Fact]
        public void AxisByNameSelectsTheDriveThroughTheGenericBrowser()
        {
            IAdaptedObjects objects = Host.CreateAdaptedObjects(m_Configuration);

            // A plain name goes through the generic browser and lands on the drive's telegram,
            // which also fills the address and the telegram id.
            objects["Axis"].StringValue = "Drive_1";

            Assert.Equal("Drive_1.Standard telegram 105", objects["Axis"].StringValue);
            Assert.Same(m_Configuration.StartDriveTelegram105, objects["Axis"].CoreObject);
            Assert.Equal("300", objects["Input"].StringValue);
            Assert.Equal("105", objects["TelegramId"].StringValue);

            // An unknown name clears the axis and its core object.
            objects["Axis"].StringValue = "Drive_9";

            Assert.Equal("", objects["Axis"].StringValue);
            Assert.Null(objects["Axis"].CoreObject);
        }

        [Fact]
        public void EachTypeGetsItsContextScopesAndFilterValues()
        {
            // Columns: enum name, expected context class, tree scopes, list scopes and DiDq
            // filter. Null in the last column means neither filter is set, an empty string means
            // only the telegram filter, and any other value means both filters, with that DiDq id.
            string[][] expected =
            {
                new[] { "Auto", "DOSelectorContext", "DrivesOnly InTree", "DrivesOnly Connection", "" },
                new[] { "TM", "DOSelectorContext4TM", "TMsOnly InTree", "TMsOnly Connection", null },
                new[] { "MipTelegram39X", "DOSelectorContext4MipTlg39x", "Tlg39xOnly DiDqOnly InTree", "Tlg39xOnly DiDqOnly Connection", "65536" },
                new[] { "CamTimerDQ", "DOSelectorContext4TDiDq", "DiDqOnly InTree", "DiDqOnly Connection", "65537" },
                new[] { "MipTimerDI", "DOSelectorContext4MipTimerDI", "TimerOnly DiDqOnly InTree", "TimerOnly DiDqOnly Connection", "65536" },
                new[] { "EncodersFromDrive", "DOSelectorContext4TM_Drives", "TMsOnly DrivesOnly InTree", "TMsOnly DrivesOnly Connection", "" },
                new[] { "AnyMip", "DOSelectorContext4TDiDq", "DiDqOnly InTree", "DiDqOnly Connection", "65536" },
            };
            foreach (string[] row in expected)
            {
                ObjectPickerContext context = Context((DOSelectorTypes)System.Enum.Parse(typeof(DOSelectorTypes), row[0]));
                Assert.Equal(row[1], context.GetType().Name);
                Assert.Equal(row[2], string.Join(" ", context.TreeBrowsingContext.GetGenericBrowserViewScopes()));
                Assert.Equal(row[3], string.Join(" ", context.GetGenericBrowserListViewScopes()));
                // The telegram filter is the allowed id list of the Host.
                Assert.Equal(row[4] == null ? null : "1,3,81,83,105", context.NamedFilterValues[Prefix + "DriveTelegram.TelegramFilter"]);
                Assert.Equal(row[4] == "" ? null : row[4], context.NamedFilterValues[Prefix + "DriveTelegram.DiDqFilter"]);
                // Every context type has the controller as its first root.
                Assert.IsType<S7ControllerTargetData>(context.RootObjectCollection[0]);
            }
        }

        [Fact]
        public void DriveContextListsTheDrivesWithAllowedTelegramsAndTheirColumns()
        {
            List<IBrowsable> items = Browse(Context(DOSelectorTypes.Auto));

            List<IBrowsable> drives = items.Where(x => x is TelegramDrive).ToList();
            // Only drives whose telegrams are allowed are listed; the names are sorted, as Names
            // does.
            Assert.Equal("TelegramDrive:Drive_1 telegrams, TelegramDrive:Drive_2, TelegramDrive:Drive_4", Names(drives));
            IBrowsable startDrive = drives.Single(x => Column(x, "Name") == "Drive_1 telegrams");
            Assert.Equal("Telegram 105", Column(startDrive, "TypeName"));
            // Both addresses of the start drive reach the TO name callback, giving 300/300.
            Assert.Equal("TO at 300/300", Column(startDrive, "ConnectedToName"));
            Assert.Equal("S120.Telegram", Column(startDrive, "Subtype"));
            Assert.Equal("1", Column(drives.Single(x => Column(x, "Name") == "Drive_4"), "PositionNumber"));
            // The start drive's device node itself is also reached by the browse, beside its
            // telegram drive.
            Assert.Contains(items, x => x is StartDrivePnDevice && Column(x, "Name") == "Drive_1");
        }

        [Fact]
        public void ShowAllModulesSwitchesToTheAllModulesScopesAndListsEveryTelegram()
        {
            ObjectPickerContext context = Context(DOSelectorTypes.Auto);

            // The first checkable option toggles between the drives-only and all-modules scopes.
            context.GetCheckableOptions()[0].CheckedChangedCallBack(this, new CheckedChangedEventArgs(true));

            Assert.Equal("AllModules InTree", string.Join(" ", context.TreeBrowsingContext.GetGenericBrowserViewScopes()));
            Assert.Equal("AllModules Connection", string.Join(" ", context.GetGenericBrowserListViewScopes()));
            List<IBrowsable> items = Browse(context);
            // With all modules shown, every S120 telegram appears, not only the allowed ones.
            Assert.Equal(3, items.Count(x => x is InOutDrive && Column(x, "Subtype") == "S120.Telegram"));
            Assert.Contains(items, x => x is TmModule);

            context.GetCheckableOptions()[0].CheckedChangedCallBack(this, new CheckedChangedEventArgs(false));

            // Unchecking brings the drives-only list scope back.
            Assert.Equal("DrivesOnly Connection", string.Join(" ", context.GetGenericBrowserListViewScopes()));
        }

        [Fact]
        public void TmContextListsTheTmChannelsAndTheOnboardHsc()
        {
            List<IBrowsable> items = Browse(Context(DOSelectorTypes.TM));

            // The TM context lists TM channels, the TM Count module and the controller's onboard
            // HSC side by side.
            Assert.Equal("TelegramDrive:Channel 0, TelegramDrive:Channel 1, TelegramDrive:HSC_1, TelegramDrive:TM Count 1x24V_1",
                Names(items.Where(x => x is TelegramDrive)));
        }

        [Fact]
        public void DiDqContextsListTheChannelsOfTheirDirectionOnly()
        {
            // The DQ context shows only output channels, and the DI context only input channels.
            Assert.Equal("DiDqBit:Channel 3 (DQ_0.21), DiDqBit:Channel 8, DiDqBit:Channel 9",
                Names(Browse(Context(DOSelectorTypes.CamTimerDQ)).Where(x => x is DiDqBit)));
            Assert.Equal("DiDqBit:Channel 0, DiDqBit:Channel 1, DiDqBit:Channel 2 (DI_0.1)",
                Names(Browse(Context(DOSelectorTypes.MipTimerDI)).Where(x => x is DiDqBit)));
            // Changed on the shared provider before the telegram 39x context is created, so that
            // context allows only 391 and lists that telegram's probes.
            m_Provider.SetAllowedTelegramIds(new[] { 391 });
            Assert.Equal("DiDqBit:Probe_1 (X122.1), DiDqBit:Probe_2 (X122.2)",
                Names(Browse(Context(DOSelectorTypes.MipTelegram39X)).Where(x => x is DiDqBit)));
        }

        [Fact]
        public void Telegram39xRelationKeepsOnlyTheTelegramsTheFilterAllows()
        {
            string relation = Prefix + "Browsing.Slave.Tlg39xs";

            // The relation honours a telegram id filter: 391 keeps one telegram and 392 keeps
            // none.
            Assert.Single(DriveObject.GetChildren(relation, m_Configuration.Head, new EqualsFilter(Prefix + "Browsing.Extension.TelegramId", "391", false)));
            Assert.Empty(DriveObject.GetChildren(relation, m_Configuration.Head, new EqualsFilter(Prefix + "Browsing.Extension.TelegramId", "392", false)));
        }

        [Fact]
        public void BuiltinsFolderIsOfferedForADeviceThatIsNotTheController()
        {
            // The head is a device other than the controller, so a builtins folder is offered for
            // it.
            Assert.IsType<BuiltinsFolder>(Assert.Single(DriveObject.GetChildren(Prefix + "Browsing.PLC.Builtins", m_Configuration.Head, null)));
        }

        [Fact]
        public void LocalModulesFolderOfADeviceThatIsNotTheControllerKeepsTheFilter()
        {
            string relation = Prefix + "Browsing.PLC.Folder";

            // The folder relation applies the name filter itself: only "Local modules" passes.
            Assert.Single(DriveObject.GetChildren(relation, m_Configuration.Head, new EqualsFilter(Prefix + "DriveObject.Name", "Local modules", false)));
            Assert.Empty(DriveObject.GetChildren(relation, m_Configuration.Head, new EqualsFilter(Prefix + "DriveObject.Name", "Builtins", false)));
        }

        [Fact]
        public void ExtensionAnswersAQueryOfSeveralRelationsOnlyWhereItSaysItSupportsThem()
        {
            IGenericBrowserBrowsingExtension extension = (IGenericBrowserBrowsingExtension)m_Configuration.WorkingContext.DlcManager.Load(Prefix + "Extension");
            string[] relations = { Prefix + "Browsing.PLC.Folder", Prefix + "Browsing.PLC.Builtins" };

            // A query of several relations gives a non-null result exactly when
            // SupportsMultiRelationQuery is true, whichever value it has.
            Assert.Equal(extension.SupportsMultiRelationQuery, extension.GetChildren(m_Configuration.Head, relations, null, null, BrowsableCollectionBehavior.None) != null);
        }

        [Fact]
        public void SelectableCheckerAcceptsOnlyTheDriveObjectsThatCanBeConnected()
        {
            ObjectPickerContext context = Context(DOSelectorTypes.Auto);
            // All modules are shown, so TmModule nodes are browsed and the checker has to reject
            // them.
            context.GetCheckableOptions()[0].CheckedChangedCallBack(this, new CheckedChangedEventArgs(true));
            ISelectableChecker checker = (ISelectableChecker)context.GetService(typeof(ISelectableChecker));

            List<IBrowsable> items = Browse(context);

            // Of all browsed types, only these three are selectable; TmModule is browsed but not
            // selectable.
            Assert.Equal(new[] { "DiDqBit", "InOutDrive", "TelegramDrive" }, items.Where(checker.IsSelectable).Select(x => x.GetType().Name).Distinct().OrderBy(x => x));
            Assert.Contains(items, x => x is TmModule);
            // An encoder created outside any browse is selectable too, while a plain string is
            // not.
            Assert.True(checker.IsSelectable(new TelegramEncoder()));
            Assert.False(checker.IsSelectable("Drive_1"));
        }

        [Fact]
        public void TelegramFilterTakesTheNumbersOfTheListAndDiDqFilterItsId()
        {
            IList<int> ids = null;
            // The validator only records the id list it receives, so the asserts can see how the
            // filter text was parsed.
            ExpressionTreeGenerator.TelegramIdIsValid validator = (browsable, allowed) => { ids = allowed; return true; };

            ((IBrowsingFilter)new ExtendedEqualsFilter(Prefix + "Browsing.Extension.TelegramId", " 3,x,105 ", false, validator)).MatchesFilter(null);
            // " 3,x,105 " gives 3 and 105: spaces are trimmed and the entry that is not a number
            // is dropped.
            Assert.Equal(new[] { 3, 105 }, ids);

            ((IBrowsingFilter)new ExtendedEqualsFilter(Prefix + "Browsing.Extension.DiDqId", "65537", false, validator)).MatchesFilter(null);
            // A DiDq id filter passes its single id as a one-element list.
            Assert.Equal(new[] { 65537 }, ids);

            ids = null;
            // For any other property the validator is never called, and "Drive_1" does not match
            // an empty TelegramDrive.
            Assert.False(((IBrowsingFilter)new ExtendedEqualsFilter(Prefix + "DriveObject.Name", "Drive_1", false, validator)).MatchesFilter(new TelegramDrive()));
            Assert.Null(ids);
        }

        [Fact]
        public void EncodersOfTheActorDriveAreOfferedAndSetTheEncoderNumber()
        {
            // The actor drive sits at input and output 300; the last argument 2 gives two
            // encoders, and 0 gives none, as in the last test.
            ActorDataProvider provider = new ActorDataProvider(m_Configuration, Host.AllowedTelegramIds, 300, 300, 2);
            ObjectPickerContext context = Context(DOSelectorTypes.EncodersFromDrive, provider);
            IBrowsable folder = context.RootObjectCollection[0];
            Assert.IsType<DriveTelegramEncoderFolder>(folder);
            IBrowsableCollection encoders = Children(context, folder, context.GetGenericBrowserListViewScopes());
            // Encoder names carry their number, so the two entries differ.
            Assert.Equal("TelegramEncoder:No Encoder connected1, TelegramEncoder:No Encoder connected2", Names(encoders.Cast<IBrowsable>()));

            MasterAdapter adapter = new MasterAdapter(provider);
            // Choosing the second encoder sets DriveEncoderNr to 2 and appends the encoder name to
            // the axis text.
            adapter["Axis"].PropertyValue = encoders[1];

            Assert.Equal(2, adapter["DriveEncoderNr"].PropertyValue);
            Assert.Equal("Drive_1.Standard telegram 105_No Encoder connected2", Host.AsString(adapter["Axis"]));
        }

        [Fact]
        public void WithoutEncodersOnlyTheControllerIsARoot()
        {
            ActorDataProvider provider = new ActorDataProvider(m_Configuration, Host.AllowedTelegramIds, 300, 300, 0);

            ObjectPickerContext context = Context(DOSelectorTypes.EncodersFromDrive, provider);

            // With no encoders there is no encoder folder, so the controller is the only root.
            Assert.Equal(1, context.RootObjectCollection.Count);
            Assert.IsType<S7ControllerTargetData>(context.RootObjectCollection[0]);
        }
    }
}
