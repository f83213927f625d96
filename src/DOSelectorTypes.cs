/*
 * Declares the browse-filter kinds and the drive-object type codes for this namespace, and two
 * callback signatures that build a name from an input and output address pair.
 */
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Browse Model Filter for Adapter Class
    /// </summary>
    public enum DOSelectorTypes
    {
        Auto = 0,
        TM = 1,
        ConnectedToDrive = 2,
        ProfidriveFixed = 3,
        MipTelegram39X = 4,  
        CamTimerDQ = 5, 
        MipTimerDI = 6, 
        EncodersFromDrive = 7,
        TorqueData = 8,
        AnyMip = 46, 
    }

    /// <summary>
    /// DO_TM is the value that CreateRawTelegram casts to int and stores in each telegram's DOType.
    /// </summary>
    public enum EnumDOType
    {
        DO_NO_TM = 0,
        DO_TM = 1,
        DO_ERROR = 2
    }
          
    public delegate string GetTelegramNameCallback(uint inputAddress, uint outputAddress, int telegramId, string hwcnName);
    public delegate string GetToNameCallback(uint inputAddress, uint outputAddress);
       
}
