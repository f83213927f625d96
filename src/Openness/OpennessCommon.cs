/*
 * Declares shared types for mapping between I/O addresses and browsable modules or channels, in
 * both directions, plus option enums for connecting and cam data formats.
 */
using Siemens.Automation.Basics.Browsing ;
namespace Siemens.Welrator.Tech.Base . DOSelector . Openness {
public enum ChannelIoType {
/// <summary>
/// Unknown is pinned to 255, leaving the values between Output and it unassigned.
/// </summary>
None , Input , Output , Unknown = 255 , }
internal interface IOpennessChannelHelper {
bool GetAddress ( ChannelIoType ioType , out int bitAddress ) ; int GetChannelNumber ( ) ; }
/// <summary>
/// Has no members, so it acts only as a type marker.
/// </summary>
internal interface IOpennessChannelRelevant { }
public interface IAddressResolver {
bool ResolveAddress ( IBrowsable moduleInOut , out int address ) ;
bool ResolveAddresses ( IBrowsable moduleIn , IBrowsable moduleOut , out int addressIn ,
out int addressOut ) ; bool ResolveAddress ( IBrowsable moduleIn , uint channelIndex , out int address ) ;
bool ResolveChannelAddress ( IBrowsable channel , ChannelIoType iotype , out int address ) ;
}
public interface IObjectResolver {
IBrowsable InputOutputModule ( int address ) ; IBrowsable InputModule ( int address ) ;
/// <summary>
/// Also outputs a channel index, the counterpart of the address resolver's channel-index overload.
/// </summary>
IBrowsable InputModule ( int address , out int channelIndex ) ; IBrowsable OutputModule ( int address ) ;
IBrowsable Channel ( bool bInput , int address ) ;
}
public enum ConnectOption { Default , AllowAllModules , }
/// <summary>
/// Explicit int values keep stored integers mapped to the same formats.
/// </summary>
public enum CamDataFormat : int { MCD = 0 , Scout = 1 , PointList = 2 , }
public enum CamDataFormatSeparator : int { Comma = 0 , Tab = 1 , }
}
