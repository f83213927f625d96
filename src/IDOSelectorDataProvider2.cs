/*
 * Adds settable naming callbacks for objects and telegrams, of the same types that
 * CreateAdaptedObjects accepts.
 */
using Siemens.Automation.Basics ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IDOSelectorDataProvider2 : IDOSelectorDataProvider , IWorkingContextProvider {
GetToNameCallback GetToNameCallback { get ; set ; } GetTelegramNameCallback
GetTelegramNameCallback { get ; set ; } } }
