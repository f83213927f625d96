/*
 * Tests get the adapted objects the way the host does: the plug-in's DLC is loaded by type name
 * through the working context's DLC manager and asked for adapted objects for the sample CPU, with
 * a fixed list of allowed telegram ids and two naming callbacks. Helpers reach the master adapter
 * behind those objects and render a property adapter's value as text.
 */
using DOSelectorExample;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.Tech.Base.DOSelector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// What the host does in every test: load the plug-in's DLC by name and create the adapted objects.
    /// </summary>
    internal static class Host
    {
        internal static readonly int[] AllowedTelegramIds = { 1, 3, 81, 83, 105 };

        internal static IAdaptedObjects CreateAdaptedObjects(SampleConfiguration configuration)
        {
            IDOSelectorDlc dlc = (IDOSelectorDlc)configuration.WorkingContext.DlcManager.Load("Siemens.Welrator.Tech.Base.DOSelector.DOSelectorDlc");
            // The first callback builds a name from the input and output addresses, the second
            // from the telegram id alone, ignoring the name argument.
            return dlc.CreateAdaptedObjects(configuration.Cpu, AllowedTelegramIds,
                (input, output) => "TO at " + input + "/" + output,
                (input, output, id, name) => "Telegram " + id);
        }

        internal static MasterAdapter MasterAdapterOf(IAdaptedObjects objects)
        {
            // Throws InvalidCastException for any IAdaptedObjects other than AdaptedObjects.
            return ((AdaptedObjects)objects).MasterAdapter;
        }

        internal static string AsString(IPropertyAdapter adapter)
        {
            // Goes through the adapter's own TypeConverter, so the text is what the converter
            // produces, not the raw value's ToString.
            return adapter.TypeConverter.ConvertToString(new PETypeDescriptorContext(null, adapter), adapter.PropertyValue);
        }
    }
}
