/*
 * Declares a factory building an IAdaptedObjects collection from the same root, telegram IDs and
 * callbacks the data providers expose.
 */
using Siemens.Automation.ObjectFrame ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IDOSelectorDlc {
IAdaptedObjects CreateAdaptedObjects ( ICoreObject root , int [ ] allowedTelegramIds ,
GetToNameCallback getToNameCallback , GetTelegramNameCallback getTelegramNameCallback ) ; } }
