/*
 * Declares the inputs the selector reads: a root object, a browse-in-dialog flag, allowed telegram
 * IDs, two replaceable dialogs and a control facade.
 */
using Siemens.Automation.UI.Controls ; using Siemens.Automation.ObjectFrame ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IDOSelectorDataProvider : Automation.Basics . IWorkingContextProvider {
ICoreObject Root { get ; } bool BrowseInDialog { get ; } int [ ] AllowedTelegramIds { get ; }
IPickerDialog SimulatedPickerDialog { get ; } IPickerDialog SimulatedInputDialog { get ; }
IControlFacade DriveObjectControlFacade { get ; } } }
