/*
 * Exposes an input address, an output address and an encoder count, all read-only.
 */
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
  public interface IActorInterfaceEncoderData
  {
    int InputAddress
    {
      get;
    }

    int OutputAddress
    {
      get;
    }

    int NrOfEncoders
    {
      get;
    }
  }
}
