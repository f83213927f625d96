/*
 * Contract for an object that wraps a core object, carries an editable string value and can be
 * attached to a control facade.
 */
namespace Siemens.Welrator.Tech.Base.DOSelector
{
  using Siemens.Automation.ObjectFrame;
  using Siemens.Automation.UI.Controls;

  public interface IAdaptedObject
  {
    string StringValue
    {
      get;
      set;
    }
    ICoreObject CoreObject
    {
      get;
    }
    void ConnectToFacade(IControlFacade facade);
  }
}
