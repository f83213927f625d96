/*
 * Adds a method that supplies encoder data as IActorInterfaceEncoderData.
 */
using Siemens.Automation.Basics ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IDOSelectorDataProvider3 : IDOSelectorDataProvider , IWorkingContextProvider {
IActorInterfaceEncoderData GetEncoderData ( ) ; } }
