/*
 * Declares a collection of adapted objects looked up by name, with a change event.
 */
using System ; using System . Collections . Generic ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IAdaptedObjects {
event EventHandler ObjectChanged ; IList < string > ObjectNames { get ; } IAdaptedObject this [ string name ] { get ; } } }
